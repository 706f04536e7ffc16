/*
 * Shows the main window in the test process, finds its list views by control name, and checks two
 * things. The converter list must match the supported plug-ins exactly. A message logged on
 * another thread must reach the log list once the UI thread pumps its messages.
 */
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using TagConverterDll.Interfaces;
using Xunit;

namespace TagConverter.Tests.Main
{
    /// <summary>
    /// The main window under Xvfb: its converter list and its message log.
    /// </summary>
    public class MainFormTests
    {
        [Fact]
        public void ListsTheConvertersOfTheSupportedPlugins()
        {
            // Expected names come from the supported plug-ins in registry order, each converter's
            // name in turn, so the list must match in both content and order.
            string[] expected = TagConverterDll.Application.Instance.Plugins.PluginInfos
                .Where(p => p.IsSupported).SelectMany(p => p.ConverterInfos).Select(c => c.Name).ToArray();
            using (frmMainForm form = new frmMainForm())
            {
                form.Show();
                // Find with searchAll true also searches nested controls; Single fails the test if
                // the name is missing or appears twice.
                ListView list = (ListView)form.Controls.Find("lvConverters", true).Single();
                Assert.Equal(expected, list.Items.Cast<ListViewItem>().Select(i => i.Text).ToArray());
            }
        }

        [Fact]
        public void ShowsAMessageLoggedOnAnotherThread()
        {
            using (frmMainForm form = new frmMainForm())
            {
                form.Show();
                ListView log = (ListView)form.Controls.Find("lvLog", true).Single();
                // Wait makes sure Log has returned on the worker thread before polling starts.
                Task.Run(() => TagConverterDll.Application.Instance.MessageLog.Log(MessageStateEnum.Warning, "tag skipped")).Wait();
                // Pumps messages with DoEvents for at most 200 rounds of 10 ms, about two seconds,
                // and stops as soon as an item appears.
                for (int i = 0; i < 200 && log.Items.Count == 0; i++)
                {
                    System.Windows.Forms.Application.DoEvents();
                    System.Threading.Thread.Sleep(10);
                }
                ListViewItem item = log.Items.Cast<ListViewItem>().Single();
                // Column 1 carries the message text, and the item's ImageKey carries the state's
                // name.
                Assert.Equal("tag skipped", item.SubItems[1].Text);
                Assert.Equal("Warning", item.ImageKey);
            }
        }
    }
}
