/*
 * Stand-in for a real serial port's modem lines, used only where no device is connected and the
 * program talks to stubs/bootloader.py over a pseudo-terminal. Mono's SerialPort.Open() sets DTR
 * and RTS through ioctl TIOCMGET/TIOCMSET, which a pty refuses with ENOTTY. Loaded with LD_PRELOAD,
 * this ioctl passes every call on to the real one and, only where that fails with ENOTTY for a
 * modem-line request, answers success (TIOCMGET reporting no lines set).
 *
 * gcc -shared -fPIC -o stubs/ptyserial.so stubs/ptyserial.c -ldl
 */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <errno.h>
#include <stdarg.h>
#include <sys/ioctl.h>

int ioctl(int fd, unsigned long request, ...)
{
    static int (*real_ioctl)(int, unsigned long, ...);
    va_list args;
    void *arg;
    int result;

    va_start(args, request);
    arg = va_arg(args, void *);
    va_end(args);

    if (!real_ioctl)
        real_ioctl = (int (*)(int, unsigned long, ...))dlsym(RTLD_NEXT, "ioctl");
    result = real_ioctl(fd, request, arg);
    if (result == -1 && errno == ENOTTY &&
        (request == TIOCMGET || request == TIOCMSET || request == TIOCMBIS || request == TIOCMBIC)) {
        if (request == TIOCMGET)
            *(int *)arg = 0;
        return 0;
    }
    return result;
}
