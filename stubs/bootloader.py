#!/usr/bin/env python3
"""Stand-in for the TinyTrak4's bootloader, used only where no device is connected.

It sits on the far side of a pseudo-terminal linked at PORT, where SerialPort.GetPortNames() finds
it, and answers the loader as the device does: '?' about once a second (the prompt at power-up)
until "b", then the banner; on "s" it erases and takes every byte that comes as the image; two
seconds after the last byte it writes the image to IMAGE and answers '*', or answers 'E' when the
image does not fit its flash. Then it prompts again, so a second update works.

    python3 stubs/bootloader.py PORT IMAGE [--flash-size BYTES]
"""
import argparse, os, select, signal, sys, time, tty

BANNER = b'\r\nTinyTrak4 v1.2b\r\n'

parser = argparse.ArgumentParser()
parser.add_argument('port')
parser.add_argument('image')
parser.add_argument('--flash-size', type=int, default=64 * 1024)
args = parser.parse_args()

master, slave = os.openpty()
tty.setraw(slave)
os.set_blocking(master, False)
os.symlink(os.ttyname(slave), args.port)
signal.signal(signal.SIGTERM, lambda *_: sys.exit(0))


def send(data):
    try:
        os.write(master, data)
    except BlockingIOError:  # nobody has the port open and its queue is full
        pass


try:
    print(f'bootloader ready on {args.port}', flush=True)
    state, image, last = 'prompt', bytearray(), 0.0
    while True:
        now = time.monotonic()
        if state == 'prompt' and now - last >= 1:
            send(b'?')
            last = now
        if state == 'receiving' and image and now - last >= 2:
            if len(image) > args.flash_size:
                send(b'E')
            else:
                with open(args.image, 'wb') as f:
                    f.write(image)
                send(b'*')
            state, last = 'prompt', now
        if not select.select([master], [], [], 0.1)[0]:
            continue
        data = os.read(master, 4096)
        if state == 'receiving':
            image += data
            last = time.monotonic()
        elif state == 'prompt' and b'b' in data:
            send(BANNER)
            state = 'banner'
        elif state == 'banner' and b's' in data:
            state, image = 'receiving', bytearray()
except KeyboardInterrupt:
    pass
finally:
    os.unlink(args.port)
