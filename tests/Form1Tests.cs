using System.ComponentModel;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using WindowsFormsApplication1;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace FirmwareLoader.Tests
{
    public class Form1Tests
    {
        static T Field<T>(Form1 form, string name)
        {
            return (T)typeof(Form1).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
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
    }
}
