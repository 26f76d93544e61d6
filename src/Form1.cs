/*
 * Loads a firmware file into memory and uploads it over a serial port at 19200 baud to a device
 * bootloader, driven by a 500 ms UI timer instead of serial events. The state field carries the
 * sequence: choosing a file fills the buffer and port list, the button opens the port, and each
 * tick calls Process_Serial, which reads incoming characters to advance the handshake and writes
 * the next chunk of the file. The erase step is a timed wait counted in ticks, and the upload ends
 * when the device replies with a success or failure character.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using System.IO.Ports;

namespace WindowsFormsApplication1
{
    public partial class Form1 : Form
    {
        /// <summary>
        /// Milliseconds allowed for erasing, turned into a tick count by dividing by the timer
        /// interval: 2500 / 500 gives 5.
        /// </summary>
        private const int ERASE_TIME = 2500;

        /// <summary>
        /// Each tick acts on the current state; pressing the button again restarts the sequence at
        /// STATE_LOOKING_FOR_QUESTION_MARK from any state.
        /// </summary>
        public enum eState
        {
                STATE_WAITING_FOR_FILE,
                STATE_WAITING_FOR_START,
                STATE_LOOKING_FOR_QUESTION_MARK,
                STATE_LOOKING_FOR_TINYTRAK4,
                STATE_ERASING,
                STATE_SENDING_FILE,
                STATE_SENDING_SUCCESSFUL,
                STATE_SENDING_FAILED
        };

        private string debugOut;
        /// <summary>
        /// Text received during the handshake and upload; cleared when the port opens so the banner
        /// search only sees text received after that.
        /// </summary>
        private string incomingSerial;
        private byte[] fileBuffer;
        /// <summary>
        /// Bytes actually read from the file, which bounds the upload and sets the progress
        /// maximum.
        /// </summary>
        private int fileBufferSize;
        /// <summary>
        /// Index of the next byte to hand to the port, so it counts bytes queued rather than bytes
        /// already transmitted.
        /// </summary>
        private int fileBuffer_offset;
        /// <summary>
        /// Remaining ticks of the erase wait.
        /// </summary>
        private int sleepCount;
        private eState state;

        /// <summary>
        /// The timer runs for the life of the form, even before a port is open; the port controls
        /// stay disabled until a file is loaded.
        /// </summary>
        public Form1()
        {
            InitializeComponent();
            timer1.Interval = 500;
            timer1.Start();
            progressBar1.Value = 0;
            progressBar1.Visible = false;
            serial_button.Enabled = false;
            comboBox1.Enabled = false;
            state = eState.STATE_WAITING_FOR_FILE;
            stateText.Text = "Select Firmware File to Load";
        }

        private void selectFile_Click(object sender, EventArgs e)
        {
            openFileDialog1.FileName = "tracker.tt4";
            openFileDialog1.Filter = "TinyTrak4 Firmware files (*.tt4)|*.tt4";
            openFileDialog1.ShowDialog();
        }

        private void openFileDialog1_FileOk(object sender, System.ComponentModel.CancelEventArgs e)
        {
            System.IO.Stream fileStream;

            fileStream = openFileDialog1.OpenFile();

            int fileSize;
            fileSize = (int) fileStream.Length;

            fileBuffer = new byte[fileSize];

            // fileBufferSize takes the count that Read returned, not the file length, so the
            // upload never goes past what was filled.
            fileBufferSize = fileStream.Read(fileBuffer, 0, fileSize);
            fileStream.Close();

            progressBar1.Minimum = 0;
            progressBar1.Maximum = fileBufferSize;
            progressBar1.Step = 20;
            progressBar1.Value = 0;
            progressBar1.Visible = false;

            state = eState.STATE_WAITING_FOR_START;

            comboBox1.Items.Clear();
            String[] portNames = SerialPort.GetPortNames();
            if (portNames.Length > 0) // if we have any serial ports
            {
                for (int i = 0; i < portNames.Length; i++)
                {
                    comboBox1.Items.Add(portNames[i]);
                }
                serial_button.Enabled = true;
                comboBox1.Enabled = true;
                stateText.Text = "Connect TT4 to serial port with F-F null modem,\n\rremove power from TinyTrak4, \n\rSelect COM port and press Start";
            }
            else
            {
                comboBox1.Items.Add("No COM ports found");
                serial_button.Enabled = false;
                comboBox1.Enabled = false;
                stateText.Text = "No usable COM ports found.";
            }

            // Both branches add at least one item, so index 0 always exists.
            comboBox1.SelectedIndex = 0;
        }

        private void serialButton_Click(object sender, EventArgs e)
        {
            if (serialPort1.IsOpen)
                serialPort1.Close();

            try
            {
                serialPort1.PortName = comboBox1.SelectedItem.ToString();
                serialPort1.BaudRate = 19200;
                serialPort1.Open();
                state = eState.STATE_LOOKING_FOR_QUESTION_MARK;
                stateText.Text = "Apply/Cycle Power on the TT4";
                incomingSerial = "";
                // Dropping bytes received before this point keeps a stale '?' from starting the
                // handshake.
                serialPort1.DiscardInBuffer();
            }
            catch (Exception ex)
            {
                stateText.Text = ex.Message;
            }
        }

        private void timer1_Tick(object sender, EventArgs e)
        {
            if (state == eState.STATE_ERASING)
            {
                // Post-decrement means that a count of 5 succeeds on the sixth tick, roughly 3
                // seconds after the erase command.
                if (sleepCount-- <= 0)
                {
                    state = eState.STATE_SENDING_FILE;
                    stateText.Text = "Uploading firmware..";
                    progressBar1.Visible = true;
                    // The wait is checked before Process_Serial, so the first chunk goes out in
                    // the same tick that the wait ends.
                    fileBuffer_offset = 0; // start sending at the beginning of the file
                }
            }

            if (serialPort1.IsOpen)
                Process_Serial();

            switch (state)
            {
                case eState.STATE_SENDING_FILE:
                    // Bytes handed to the port minus bytes still queued gives bytes sent: an
                    // offset of 900 with 300 queued shows 600.
                    progressBar1.Value = fileBuffer_offset - serialPort1.BytesToWrite;
                    break;

                case eState.STATE_LOOKING_FOR_TINYTRAK4:
                    break;

                case eState.STATE_ERASING:
                    break;
                case eState.STATE_SENDING_SUCCESSFUL:
                    break;
                case eState.STATE_SENDING_FAILED:
                    break;
            }

            System.Threading.Thread.Sleep(1);
        }

        private void Process_Serial()
        {
            int i;

            if (state == eState.STATE_SENDING_FILE)
            {
                if (fileBuffer_offset < fileBufferSize)
                {
                    // A new chunk is written only once the output queue has nearly drained. At
                    // 19200 baud with the default 8N1 framing, about 1920 bytes go out per second,
                    // so a 900-byte chunk clears in roughly one tick. A 2000-byte file goes as
                    // 900, 900 and 200.
                    if (serialPort1.BytesToWrite < 10)
                    {
                        i = fileBufferSize - fileBuffer_offset; // bytes left to send
                        if (i > 900) // max a 1KB serial buffer can hold
                            i = 900;

                        serialPort1.Write(fileBuffer, fileBuffer_offset, i);

                        fileBuffer_offset += i;
                    }
                }
            }

            // Only the bytes present now are read; anything arriving during the loop waits for the
            // next tick.
            i = serialPort1.BytesToRead;
            while (i-- > 0)
            {
                char c = (char) serialPort1.ReadChar();
                debugOut += c;

                switch (state)
                {
                    case eState.STATE_LOOKING_FOR_QUESTION_MARK:
                        // now we sit and wait for a "?"
                        if (c == '?')
                        {
                            state = eState.STATE_LOOKING_FOR_TINYTRAK4;
                            stateText.Text = "Entering Bootloader...";
                            // The "b" reply to the device's '?' prompt leads to the banner checked
                            // in the next state.
                            serialPort1.Write("b"); // send "b" command
                        }
                        break;

                    case eState.STATE_LOOKING_FOR_TINYTRAK4:
                        incomingSerial += c;
                        // Searching the accumulated text lets the banner arrive split across
                        // several ticks.
                        if (incomingSerial.Contains("TinyTrak4 v1.2b"))
                        {
                            state = eState.STATE_ERASING;
                            // "s" is sent when the banner is seen, and the upload then waits out
                            // ERASE_TIME before sending the file.
                            serialPort1.Write("s");
                            sleepCount = ERASE_TIME / timer1.Interval;
                            stateText.Text = "Erasing old firmware...";
                        }
                        break;

                    case eState.STATE_ERASING:
                        incomingSerial += c;
                        break;

                    case eState.STATE_SENDING_FILE:
                        incomingSerial += c;
                        if (c == '*')
                        {
                            // success code
                            state = eState.STATE_SENDING_SUCCESSFUL;
                            stateText.Text = "Firmware Upload Successful.\r\nCycle Power to Run New Firmware.";
                        }
                        // In both end states no case matches, so later characters are ignored.
                        if ((c == 'E') || (c == '?'))
                        {
                            // failure code
                            state = eState.STATE_SENDING_FAILED;
                            stateText.Text = "Firmware Upload Failed.";
                            progressBar1.Visible = false;
                        }
                        break;
                }
            }
        }

        private void Form1_Load(object sender, EventArgs e)
        {

        }
    }
}
