using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;
using Nokia.CareSuite.ApplicationUI;
using Nokia.CareSuite.ApplicationUI.Controls;
using Nokia.CareSuite.Framework;
using Nokia.CareSuite.Properties;
using Nokia.CareSuite.UserControls.ApplicationUpdate;
using Nokia.CareSuite.ServiceToolFramework.UserCredentialManagement;
using Nokia.CareSuite.WinForms.Controls;
using Nokia.CareSuite.WinForms.Forms;
using Xunit;

namespace Nokia.CareSuite.ApplicationLauncher.Tests
{
    /// <summary>
    /// Single instance and the -update message, About, Exit, untrapped exceptions.
    /// </summary>
    public class InstanceTests
    {
        [Fact]
        public void SecondStartHandsItsUpdateMessageToTheRunningLauncherAndEndsWithZero()
        {
            using (var harness = new LauncherHarness())
            {
                // MinValue keeps an unset code from passing as 0.
                int secondCode = int.MinValue;
                string view = null;
                harness.Run(mainframe =>
                {
                    // The path and the whole message are quoted so each reaches the second process
                    // as one argument.
                    var start = new ProcessStartInfo("mono", "\"" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ApplicationLauncher.exe") + "\" \"-update|appid:42|appname:Tool|usergroup:Main\"") { UseShellExecute = false };
                    using (Process second = Process.Start(start))
                    {
                        // A hung second instance is killed after 30 seconds. Its exit code is
                        // still read, so the assertion below fails rather than the test hanging.
                        if (!second.WaitForExit(30000))
                        {
                            second.Kill();
                        }
                        secondCode = second.ExitCode;
                    }
                    // The first instance shows its dialog only after handling the message, so this
                    // waits for it before reading the view.
                    LauncherHarness.WaitFor(() => harness.Dialogs.Count > 0);
                    view = SelectedView(mainframe);
                });

                // No application 42 is installed, so the update view reports it cannot be found.
                Assert.Equal(0, secondCode);
                Assert.Equal("Updates", view);
                Assert.Equal(ApplicationUpdatePlugInUIResources.AppUpdateInfoCannotBeFound, Assert.IsType<ErrorDialog>(Assert.Single(harness.Dialogs)).MessageLabel.Text);
            }
        }

        [Fact]
        public void ASecondUpdateMessageForTheSameApplicationInstallsItOnce()
        {
            using (var harness = new LauncherHarness())
            {
                UpdateFixture.Create(harness, UpdateFixture.Packet("2013.7.2.0"));
                int installs = 0;
                string status = null;
                harness.Run(mainframe =>
                {
                    var updates = LauncherHarness.Field<ApplicationUpdatePlugInUI>(mainframe, "applicationUpdatePlugInUI");
                    var display = (ApplicationUpdateInfoDisplay)LauncherHarness.Field<UserControlList>(updates, "userControlList1").Items.Single().Control;
                    UpdateFixture.Service<ApplicationInstallService>(display).InstallationStarted += (sender, e) => installs++;
                    // The first message finds the application up to date, the second a new version.
                    Receive(mainframe, "-update|appid:42|appname:Demo Tool|usergroup:Main");
                    // The first check must release UpdateLock before the repository changes, or
                    // the second message would meet a check still running.
                    LauncherHarness.WaitFor(() => !display.UpdateLock);
                    // A newer version in packets.xml makes the second check find an update.
                    File.WriteAllText(Path.Combine(harness.Root, "repo", "packets.xml"), UpdateFixture.Packet("2014.1.0.0"));
                    Receive(mainframe, "-update|appid:42|appname:Demo Tool|usergroup:Main");
                    LauncherHarness.WaitFor(() => UpdateFixture.Status(display) == ApplicationUpdatePlugInUIResources.InstallationComplete);
                    // This waits the full second after completion, so a duplicate install would
                    // have time to start and be counted.
                    LauncherHarness.WaitFor(() => false, 1000);
                    status = UpdateFixture.Status(display);
                });

                Assert.Equal(1, installs);
                Assert.Equal(ApplicationUpdatePlugInUIResources.InstallationComplete, status);
            }
        }

        /// <summary>
        /// An unknown command and a non-numeric id both leave the Applications view selected with a
        /// single error.
        /// </summary>
        [Theory]
        [InlineData("-install|appid:42|appname:Tool")]
        [InlineData("-update|appid:4x2|appname:Tool")]
        public void MalformedMessageShowsUpdateCannotBeStarted(string message)
        {
            using (var harness = new LauncherHarness())
            {
                string view = null;
                harness.Run(mainframe =>
                {
                    Receive(mainframe, message);
                    view = SelectedView(mainframe);
                });

                Assert.Equal("Applications", view);
                Assert.Equal(Resources.UpdateCannotBeStarted, Assert.IsType<ErrorDialog>(Assert.Single(harness.Dialogs)).MessageLabel.Text);
            }
        }

        [Fact]
        public void UserGroupWithColonsIsKeptWhole()
        {
            using (var harness = new LauncherHarness())
            {
                string target = Path.Combine(harness.Root, "tool", "tool");
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                // The shortcut is written as a shell script that runs the target.
                File.WriteAllText(Path.Combine(harness.AdminFolder, "Tool.lnk"), "#!/bin/sh\nexec '" + target + "' \"$@\"\n");
                File.WriteAllText(Path.Combine(harness.AdminFolder, "Tool.info"), "<ApplicationInfo><Updateable>true</Updateable><ApplicationId>42</ApplicationId></ApplicationInfo>");
                File.WriteAllText(Path.Combine(Path.GetDirectoryName(target), "usergroupsconfiguration.cfg"),
                    "<ServerConfigurations><ServerConfiguration><Name>Eng:Main</Name><AuthenticationRequired>true</AuthenticationRequired></ServerConfiguration></ServerConfigurations>");
                // The credentials remembered for the group.
                Directory.CreateDirectory(Path.Combine(harness.DataFolder, "ApplicationLauncher"));
                File.WriteAllText(Path.Combine(harness.DataFolder, "ApplicationLauncher", "Credentials.xml"), "<Credentials><Credential Server=\"Eng:Main\" Login=\"user\" Password=\"\" /></Credentials>");
                UserCredential credential = null;
                harness.Run(mainframe =>
                {
                    // Everything after "usergroup:" must stay one group name, "Eng:Main", not be
                    // cut at the next colon.
                    Receive(mainframe, "-update|appid:42|appname:Tool|usergroup:Eng:Main");
                    credential = mainframe.MainframeController.ApplicationCore.ServiceManager.GetService<UserCredentialManager>().GetCredentials(42);
                });

                // The null-conditional makes a missing credential fail the comparison instead of
                // throwing.
                Assert.Equal("Eng:Main", credential?.ServerConfiguration.Name);
            }
        }

        [Fact]
        public void AboutShowsNameVersionsAndCopyrightOverThePicture()
        {
            using (var harness = new LauncherHarness())
            {
                string[] texts = null;
                bool picture = false;
                // Returning false leaves the dialog counted in harness.Dialogs, which the Single
                // check below relies on.
                harness.OnDialog = dialog =>
                {
                    texts = new[] { "applicationNameLabel", "versionLabel", "copyrightLabel" }.Select(name => dialog.Controls.Find(name, true).Single().Text).ToArray();
                    picture = dialog.BackgroundImage != null;
                    return false;
                };
                harness.Run(mainframe => LauncherHarness.Field<ToolStripMenuItem>(mainframe, "aboutToolStripMenuItem").PerformClick());

                Assert.IsType<AboutDialog>(Assert.Single(harness.Dialogs));
                Assert.Equal(new[] { "Application Launcher", "7.2.0 (2013.7.2)", "Copyright © 2013" }, texts);
                Assert.True(picture);
            }
        }

        [Fact]
        public void FileExitSavesThePreferencesAndMainReturnsZero()
        {
            using (var harness = new LauncherHarness())
            {
                int code = harness.Run(mainframe =>
                {
                    // The click must turn HideWhenMinimized on, and Exit must write that to the
                    // preferences file.
                    LauncherHarness.Field<ToolStripMenuItem>(mainframe, "hideWhenMinimizedToolStripMenuItem").PerformClick();
                    LauncherHarness.Field<ToolStripMenuItem>(mainframe, "exitToolStripMenuItem").PerformClick();
                    // Exit disposes the mainframe before Run returns.
                    Assert.True(mainframe.IsDisposed);
                });

                var saved = new XmlDocument();
                saved.Load(Path.Combine(harness.DataFolder, "ApplicationLauncher", ApplicationCore.UserPreferencesFileName));
                Assert.Equal(0, code);
                Assert.Equal("true", saved.SelectSingleNode("//HideWhenMinimized").InnerText, ignoreCase: true);
            }
        }

        [Fact]
        public void UntrappedExceptionOnTheUIThreadIsShown()
        {
            using (var harness = new LauncherHarness())
            {
                bool thrown = false;
                harness.Run(mainframe =>
                {
                    mainframe.Paint += (sender, e) =>
                    {
                        // The exception is thrown only on the first paint, so repaints behind the
                        // dialog do not throw again.
                        if (!thrown)
                        {
                            thrown = true;
                            throw new InvalidOperationException("untrapped");
                        }
                    };
                    // Refresh paints at once, so the exception is raised on the UI thread inside
                    // this run.
                    mainframe.Refresh();
                });

                // Under Mono every Main run of this test process adds a handler, so each shows one.
                Assert.All(harness.Dialogs, dialog => Assert.Equal("untrapped", Assert.IsType<ExceptionDialog>(dialog).MessageLabel.Text));
                // All passes on an empty list, so at least one dialog has to be checked for
                // separately.
                Assert.NotEmpty(harness.Dialogs);
            }
        }

        /// <summary>
        /// Hands a message to the launcher as the single instance listener does.
        /// </summary>
        private static void Receive(Mainframe mainframe, string message)
        {
            // The method is not public, so it is reached by reflection.
            typeof(Mainframe).GetMethod("ReceiveInProcessMessage", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(mainframe, new object[] { message });
        }

        private static string SelectedView(ApplicationLauncherMainframe mainframe)
        {
            // The text of the selected navigation item names the view shown.
            return LauncherHarness.Field<NavigationControl>(mainframe, "navigationControl").Tools.SelectedItem.Text;
        }
    }
}
