using System.Linq;
using System.Windows.Forms;
using Nokia.CareSuite.ApplicationUI.Controls;
using Xunit;

namespace Nokia.CareSuite.ApplicationLauncher.Tests
{
    public class StartTests
    {
        [Fact]
        public void MainShowsTheNavigationMenusAndVersionLineAndEndsWithZero()
        {
            using (var harness = new LauncherHarness())
            {
                string[] items = null, fileMenu = null, helpMenu = null;
                string version = null;
                int code = harness.Run(mainframe =>
                {
                    var navigation = LauncherHarness.Field<NavigationControl>(mainframe, "navigationControl");
                    items = navigation.Tools.ToolItems.Select(i => i.Text).ToArray();
                    fileMenu = mainframe.MainMenuStrip.Items.OfType<ToolStripMenuItem>().First().DropDownItems.Cast<ToolStripItem>().Select(i => i.Text).ToArray();
                    helpMenu = mainframe.MainMenuStrip.Items.OfType<ToolStripMenuItem>().Last().DropDownItems.Cast<ToolStripItem>().Select(i => i.Text).ToArray();
                    version = LauncherHarness.Field<ToolStripStatusLabel>(mainframe, "toolStripStatusLabel1").Text;
                });

                Assert.Equal(0, code);
                Assert.Equal(new[] { "Applications", "Updates" }, items);
                Assert.Equal(new[] { "Preferences", "Display always on top", "Hide when minimized", "Minimize when application is launched", "Exit" }, fileMenu);
                Assert.Equal(new[] { "About" }, helpMenu);
                Assert.Matches(@"^© \d{4} ", version);
                Assert.Empty(harness.Dialogs);
            }
        }
    }
}
