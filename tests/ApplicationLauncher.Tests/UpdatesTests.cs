using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Nokia.CareSuite.UserControls.ApplicationUpdate;
using Nokia.CareSuite.WinForms.Controls;
using Xunit;

namespace Nokia.CareSuite.ApplicationLauncher.Tests
{
    public class UpdatesTests
    {
        [Fact]
        public void CheckFindsTheNewerPacketAndTurnsTheBannerToUpdatesFound()
        {
            using (var harness = new LauncherHarness())
            {
                // DemoTool is a copy of the launcher at 2013.7.2.0, so 2014.1.0.0 counts as newer.
                UpdateFixture.Create(harness, UpdateFixture.Packet("2014.1.0.0"));
                bool bannerBefore = true, bannerAfter = false;
                string status = null;
                UpdateFixture.Run(harness, display =>
                {
                    var launchView = LauncherHarness.Field<ApplicationLaunchPlugInUI>(display.FindForm(), "applicationLaunchPlugInUI");
                    bannerBefore = LauncherHarness.Field<bool>(launchView, "m_UpdatesAvailable");
                    status = UpdateFixture.Click(display);
                    bannerAfter = LauncherHarness.Field<bool>(launchView, "m_UpdatesAvailable");
                });

                Assert.Equal("Demo Tool new version available: 2014.1.0.0", status);
                Assert.False(bannerBefore);
                Assert.True(bannerAfter);
            }
        }

        [Fact]
        public void DownloadLandsThePacketWithProgressTo100AndCancelLeavesNoFile()
        {
            using (var harness = new LauncherHarness())
            {
                UpdateFixture.Create(harness, UpdateFixture.Packet("2014.1.0.0"));
                string downloaded = null, cancelled = null;
                int progress = 0;
                bool landed = false, left = true;
                UpdateFixture.Run(harness, display =>
                {
                    UpdateFixture.Click(display);
                    // The same button first checks and then downloads. The packet lands under the
                    // temp folder in a folder named after application id 42.
                    downloaded = UpdateFixture.Click(display);
                    progress = LauncherHarness.Field<ProgressBar>(display, "progressBar").Value;
                    landed = File.Exists(UpdateFixture.DownloadedPacket);

                    display.CheckForUpdates();
                    LauncherHarness.WaitFor(() => !display.UpdateLock);
                    // The download waits for the controller's lock, so Cancel comes before its first chunk.
                    lock (LauncherHarness.Field<object>(UpdateFixture.Controller(display), "syncObject"))
                    {
                        // These clicks do not wait. The download cannot end while this thread
                        // holds the controller's lock, so waiting here would not finish. The first
                        // click starts the download and the second cancels it.
                        UpdateFixture.Click(display, false);
                        UpdateFixture.Click(display, false);
                    }
                    LauncherHarness.WaitFor(() => !display.UpdateLock);
                    // The condition is never true, so this is a fixed pause that gives the
                    // cancelled download time to remove its file.
                    LauncherHarness.WaitFor(() => false, 500);
                    cancelled = UpdateFixture.Status(display);
                    left = File.Exists(UpdateFixture.DownloadedPacket);
                });

                Assert.Equal(ApplicationUpdatePlugInUIResources.DownloadedText, downloaded);
                Assert.Equal(100, progress);
                Assert.True(landed);
                Assert.Equal(ApplicationUpdatePlugInUIResources.CancelledText, cancelled);
                Assert.False(left);
            }
        }

        [Theory]
        [InlineData("2013.7.2.0", "UpToDate")]
        [InlineData("other", "NotAvailable")]
        [InlineData(null, "ErrorText")]
        public void CheckShowsUpToDateNotAvailableOrErrorForAnUnreadableRepository(string version, string expected)
        {
            using (var harness = new LauncherHarness())
            {
                // "other" lists another application's packet only; null leaves out the packet list.
                UpdateFixture.Create(harness, version == null ? null : version == "other"
                    ? UpdateFixture.Packet("2014.1.0.0").Replace(">42<", ">43<") : UpdateFixture.Packet(version));
                string status = null;
                UpdateFixture.Run(harness, display => status = UpdateFixture.Click(display));

                // expected is a resource key, so the status is compared with the resource text and
                // not with a literal.
                Assert.Equal(ApplicationUpdatePlugInUIResources.ResourceManager.GetString(expected), status);
            }
        }
    }

    /// <summary>
    /// An application DemoTool (id 42, a copy of the launcher, so version 2013.7.2.0) whose user
    /// groups point at a file:// repository with a 4 MB packet demo.msi.
    /// </summary>
    internal static class UpdateFixture
    {
        public static string DownloadedPacket
        {
            get { return Path.Combine(Path.GetTempPath(), "42", "demo.msi"); }
        }

        public static string Packet(string version)
        {
            // The version is inserted without escaping. The Replace of ">42<" in the theory relies
            // on 42 occurring only as the ApplicationId.
            return "<Packets><Packet><PacketId>demo</PacketId><ApplicationId>42</ApplicationId><Version>" + version +
                "</Version><File>demo.msi</File></Packet></Packets>";
        }

        /// <summary>
        /// Creates the application with the packet list (none if null) and the user groups (by
        /// default "Main"), which need a login from the accepted lines if given.
        /// </summary>
        public static void Create(LauncherHarness harness, string packets, string acceptedLogins = null, params string[] groups)
        {
            string tool = Directory.CreateDirectory(Path.Combine(harness.Root, "tool")).FullName;
            string repository = Directory.CreateDirectory(Path.Combine(harness.Root, "repo")).FullName;
            string accepted = Path.Combine(harness.Root, "accepted.txt");
            // The launcher's own assembly is copied, so DemoTool's version is the launcher's.
            File.Copy(typeof(ApplicationLauncher).Assembly.Location, Path.Combine(tool, "DemoTool.exe"));
            if (packets != null)
            {
                File.WriteAllText(Path.Combine(repository, "packets.xml"), packets);
            }
            using (var packet = File.Create(Path.Combine(repository, "demo.msi")))
            {
                // 4 << 20 is 4,194,304 bytes. Only the size matters; the content is never written.
                packet.SetLength(4 << 20);
            }
            // The file is always written, even without logins, because every configuration points
            // its AuthenticationUrl at it. Authentication is required only when logins are given.
            File.WriteAllText(accepted, acceptedLogins ?? string.Empty);
            // Each group gets its own configuration. The trailing slash makes the repository URI a
            // directory, so relative names such as packets.xml resolve inside it.
            File.WriteAllText(Path.Combine(tool, "usergroupsconfiguration.cfg"), "<ServerConfigurations>" +
                string.Concat((groups.Length > 0 ? groups : new[] { "Main" }).Select(group =>
                    "<ServerConfiguration><Name>" + group + "</Name><AuthenticationUrl>" + new Uri(accepted) +
                    "</AuthenticationUrl><RepositoryUrl>" + new Uri(repository + "/") + "</RepositoryUrl><AuthenticationRequired>" +
                    (acceptedLogins != null).ToString().ToLower() + "</AuthenticationRequired></ServerConfiguration>")) +
                "</ServerConfigurations>");
            // The friendly name "Demo Tool" is what appears in the "new version available" status.
            // Id 42 must match the packet's ApplicationId.
            LauncherHarness.MakeApplication(harness.AdminFolder, "DemoTool", Path.Combine(tool, "DemoTool.exe"), string.Empty,
                "<ApplicationId>42</ApplicationId><InstallationPackageFriendlyName>Demo Tool</InstallationPackageFriendlyName>");
        }

        /// <summary>
        /// Runs the launcher and, on the UI thread, the action with the application's tile in the
        /// Updates view.
        /// </summary>
        public static void Run(LauncherHarness harness, Action<ApplicationUpdateInfoDisplay> action)
        {
            harness.Run(mainframe =>
            {
                // The Updates view is shown first. Single() then requires exactly one tile, the
                // DemoTool's.
                mainframe.SetInstallPlugInVisible();
                var updates = LauncherHarness.Field<ApplicationUpdatePlugInUI>(mainframe, "applicationUpdatePlugInUI");
                var display = (ApplicationUpdateInfoDisplay)LauncherHarness.Field<UserControlList>(updates, "userControlList1").Items.Single().Control;
                LauncherHarness.WaitFor(() => display.Visible);
                action(display);
            });
        }

        /// <summary>
        /// Clicks the tile's action button, if asked waits until the action has ended, and gives
        /// the status line.
        /// </summary>
        public static string Click(ApplicationUpdateInfoDisplay display, bool wait = true)
        {
            LauncherHarness.Field<Button>(display, "btnAction").PerformClick();
            // When wait is false the condition is true at once and no waiting happens.
            LauncherHarness.WaitFor(() => !wait || !display.UpdateLock);
            return Status(display);
        }

        public static ApplicationUpdatePlugInController Controller(ApplicationUpdateInfoDisplay display)
        {
            var updates = LauncherHarness.Field<ApplicationUpdatePlugInUI>(display.FindForm(), "applicationUpdatePlugInUI");
            return LauncherHarness.Field<ApplicationUpdatePlugInController>(updates, "controller");
        }

        public static T Service<T>(ApplicationUpdateInfoDisplay display) where T : class
        {
            return ((ApplicationLauncherMainframe)display.FindForm()).MainframeController.ApplicationCore.ServiceManager.GetService<T>();
        }

        public static string Status(ApplicationUpdateInfoDisplay display)
        {
            return LauncherHarness.Field<CareSuiteLabel>(display, "lblUpdateStatus").Text;
        }
    }
}
