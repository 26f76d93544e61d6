/*
 * xUnit tests that drive Form1 through reflection, reading its private controls and invoking its
 * private event handlers as if a user had acted. Device tests start a Python bootloader stub on a
 * port name of its own, load a random firmware file through the file-dialog handler, then press
 * the serial button and pump the message loop until the state label reports a result. Parallel
 * runs are disabled because every load writes the same temp file.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using WindowsFormsApplication1;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace FirmwareLoader.Tests
{
    public class Form1Tests
    {
        /// <summary>
        /// Matches private instance members, which is all the helpers need to reach Form1's
        /// controls and handlers.
        /// </summary>
        const BindingFlags Private = BindingFlags.NonPublic | BindingFlags.Instance;
        static int portCount;

        /// <summary>
        /// The value is cast to T, so the type argument must match the field's declared control
        /// type.
        /// </summary>
        static T Field<T>(Form1 form, string name)
        {
            return (T)typeof(Form1).GetField(name, Private).GetValue(form);
        }

        /// <summary>
        /// Event handlers take (sender, e); the form itself is passed as sender.
        /// </summary>
        static void Call(Form1 form, string name, EventArgs e)
        {
            typeof(Form1).GetMethod(name, Private).Invoke(form, new object[] { form, e });
        }

        // The device stand-in, stubs/bootloader.py, on a port of its own; stopped with SIGTERM so
        // that it removes its link.
        sealed class Bootloader : IDisposable
        {
            /// <summary>
            /// The process id plus a static counter gives each stub in a run a distinct path, e.g.
            /// "/dev/ttyUSB4321_0" and then "_1".
            /// </summary>
            public readonly string Port = "/dev/ttyUSB" + Process.GetCurrentProcess().Id + "_" + portCount++;
            /// <summary>
            /// GetTempFileName creates an empty file, so the constructor deletes it; a file at this
            /// path afterwards means the stub wrote an image.
            /// </summary>
            public readonly string Image = Path.GetTempFileName();
            readonly Process process;

            public Bootloader(int flashSize = 64 * 1024)
            {
                File.Delete(Image);
                // The script is found four directories above the test output directory.
                var script = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../stubs/bootloader.py");
                process = Process.Start(new ProcessStartInfo("python3", $"\"{script}\" {Port} \"{Image}\" --flash-size {flashSize}")
                {
                    UseShellExecute = false,
                    RedirectStandardOutput = true,
                });
                // Blocks until the stub's first output line, so the port exists before a test
                // lists ports.
                Assert.StartsWith("bootloader ready", process.StandardOutput.ReadLine());
            }

            public void Dispose()
            {
                // kill with no signal option sends SIGTERM, giving the stub the chance to remove
                // its port link before WaitForExit returns.
                if (!process.HasExited)
                    Process.Start("kill", process.Id.ToString()).WaitForExit();
                process.WaitForExit();
                File.Delete(Image);
            }
        }

        static byte[] Load(Form1 form, int length)
        {
            var file = Path.Combine(Path.GetTempPath(), "tracker-test.tt4");
            var data = new byte[length];
            // Seeding with the length makes the bytes repeatable for a given size.
            new Random(length).NextBytes(data);
            File.WriteAllBytes(file, data);
            Field<OpenFileDialog>(form, "openFileDialog1").FileName = file;
            // Calling the handler directly skips showing the dialog; it reads FileName set just
            // above.
            Call(form, "openFileDialog1_FileOk", new CancelEventArgs());
            return data;
        }

        static void Update(Form1 form, string port)
        {
            Field<ComboBox>(form, "comboBox1").SelectedItem = port;
            Call(form, "serialButton_Click", EventArgs.Empty);
            var stateText = Field<Label>(form, "stateText");
            // The loop ends on either outcome, since success and failure texts both begin with
            // "Firmware Upload"; after 30 seconds it returns quietly and the caller's assertions
            // fail.
            var deadline = DateTime.Now.AddSeconds(30);
            while (!stateText.Text.StartsWith("Firmware Upload") && DateTime.Now < deadline)
            {
                // Pumping messages lets the form's own UI work run on this thread while the test
                // waits.
                Application.DoEvents();
                Thread.Sleep(10);
            }
        }

        [Fact]
        public void StartShowsIconAndWaitsForFile()
        {
            using (var form = new Form1())
            {
                var icon = (Icon)new ComponentResourceManager(typeof(Form1)).GetObject("$this.Icon");
                Assert.Equal(icon.Size, form.Icon.Size);
                Assert.Equal("TinyTrak4 Firmware Loader", form.Text);
                Assert.Equal("Select Firmware File to Load", Field<Label>(form, "stateText").Text);
                Assert.False(Field<Button>(form, "serial_button").Enabled);
                Assert.False(Field<ComboBox>(form, "comboBox1").Enabled);
            }
        }

        [Fact]
        public void LoadReadsFileAndListsPorts()
        {
            using (var device = new Bootloader())
            using (var form = new Form1())
            {
                var data = Load(form, 1234);
                Assert.Equal(data.Length, Field<ProgressBar>(form, "progressBar1").Maximum);
                Assert.Contains(device.Port, Field<ComboBox>(form, "comboBox1").Items.Cast<string>());
                Assert.True(Field<Button>(form, "serial_button").Enabled);
                Assert.True(Field<ComboBox>(form, "comboBox1").Enabled);
            }
        }

        [Fact]
        public void UpdateUploadsWholeFile()
        {
            using (var device = new Bootloader())
            using (var form = new Form1())
            {
                var data = Load(form, 2 * 900 + 345);
                Update(form, device.Port);
                Assert.StartsWith("Firmware Upload Successful.", Field<Label>(form, "stateText").Text);
                Assert.Equal(data, File.ReadAllBytes(device.Image));
            }
        }

        [Fact]
        public void UpdateTooLargeForFlashFails()
        {
            // A flash of 1000 bytes with a 1001-byte file puts the image one byte over the limit.
            using (var device = new Bootloader(1000))
            using (var form = new Form1())
            {
                Load(form, 1001);
                Update(form, device.Port);
                Assert.Equal("Firmware Upload Failed.", Field<Label>(form, "stateText").Text);
                Assert.False(Field<ProgressBar>(form, "progressBar1").Visible);
                // The stub must not have written any image for the rejected upload.
                Assert.False(File.Exists(device.Image));
            }
        }

        [Fact]
        public void PortThatCannotOpenShowsMessageAndKeepsState()
        {
            using (var form = new Form1())
            {
                string port;
                // Disposing the stub before the click removes the port, so opening it fails.
                using (var device = new Bootloader())
                {
                    Load(form, 100);
                    port = device.Port;
                }
                var state = typeof(Form1).GetField("state", Private);
                var before = state.GetValue(form);
                // The expected text comes from opening the same port directly, so no
                // platform-specific message is written into the test.
                var expected = Assert.ThrowsAny<Exception>(() => new SerialPort(port).Open()).Message;
                Field<ComboBox>(form, "comboBox1").SelectedItem = port;
                Call(form, "serialButton_Click", EventArgs.Empty);
                Assert.Equal(expected, Field<Label>(form, "stateText").Text);
                // A failed open must leave the form's state field as it was after loading.
                Assert.Equal(before, state.GetValue(form));
            }
        }
    }
}
