using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Nokia.CareSuite.ApplicationUI.Controls;
using Nokia.CareSuite.Framework.Service;
using Nokia.CareSuite.WinForms.Forms;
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
                // The action only collects values; they are asserted after Run returns, together
                // with the exit code.
                string[] items = null, fileMenu = null, helpMenu = null;
                string version = null;
                int code = harness.Run(mainframe =>
                {
                    var navigation = LauncherHarness.Field<NavigationControl>(mainframe, "navigationControl");
                    items = navigation.Tools.ToolItems.Select(i => i.Text).ToArray();
                    // The first top-level menu is taken as File and the last as Help, so these
                    // assertions depend on the menu order.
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
                // The log sits at a fixed path under the common application data folder and holds
                // other lines too, so only the presence of this line is checked.
                string log = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
                    "Nokia", "Nokia Care Suite", "Logs", "Diagnostic", "ApplicationLauncher.log");
                Assert.Contains("Running an instance of ApplicationLauncher application.", File.ReadAllText(log));
            }
        }

        [Fact]
        public void AStartFailureShowsTheExceptionDialogAndReturnsMinusOne()
        {
            using (var harness = new LauncherHarness())
            {
                string preferences = Path.Combine(harness.DataFolder, "ApplicationLauncher", "UserPreferences.xml");
                Directory.CreateDirectory(Path.GetDirectoryName(preferences));
                // The unclosed element makes reading the preferences fail during start. The
                // parser's message reaches the dialog text checked below.
                File.WriteAllText(preferences, "<Preferences><unclosed>");

                int code = harness.Run(mainframe => { });

                Assert.Equal(-1, code);
                var dialog = Assert.IsType<ExceptionDialog>(Assert.Single(harness.Dialogs));
                Assert.StartsWith("Launching application failed because Application launching failed", dialog.MessageLabel.Text);
                Assert.Contains("Error: Unexpected end of file", dialog.MessageLabel.Text);
                // A literal "{0}" would mean the message format was shown without its argument
                // filled in.
                Assert.DoesNotContain("{0}", dialog.MessageLabel.Text);
            }
        }

        [Fact]
        public void ASecondStartOfTheApplicationInfoServiceIsRefused()
        {
            var service = new ApplicationInfoService();
            service.StartService();

            // A refused second start must leave the service in the Started state.
            Assert.Throws<ServiceAlreadyStartedException>(() => service.StartService());
            Assert.Equal(ServiceState.Started, service.ServiceState);
        }
    }
}
