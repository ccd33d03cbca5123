using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Serialization;
using Nokia.CareSuite.ApplicationLauncher.Shell32.ShellLinkCreator;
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
                UpdateFixture.Create(harness, UpdateFixture.Packet("2014.1.0.0"));
                bool bannerBefore = true, bannerAfter = false;
                string status = null;
                harness.Run(mainframe =>
                {
                    var launchView = LauncherHarness.Field<ApplicationLaunchPlugInUI>(mainframe, "applicationLaunchPlugInUI");
                    bannerBefore = LauncherHarness.Field<bool>(launchView, "m_UpdatesAvailable");
                    ApplicationUpdateInfoDisplay display = UpdateFixture.ShowDisplay(mainframe);
                    UpdateFixture.Click(display);
                    LauncherHarness.WaitFor(() => !display.UpdateLock);
                    status = UpdateFixture.Status(display);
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
                string downloadedStatus = null, cancelledStatus = null;
                int progress = 0;
                bool downloaded = false, leftAfterCancel = true;
                harness.Run(mainframe =>
                {
                    ApplicationUpdateInfoDisplay display = UpdateFixture.ShowDisplay(mainframe);
                    UpdateFixture.CheckThenClick(display);
                    LauncherHarness.WaitFor(() => !display.UpdateLock);
                    downloadedStatus = UpdateFixture.Status(display);
                    progress = LauncherHarness.Field<ProgressBar>(display, "progressBar").Value;
                    downloaded = File.Exists(UpdateFixture.DownloadedPacket);

                    // The Cancel the download offers is taken before the first chunk arrives.
                    display.CheckForUpdates();
                    LauncherHarness.WaitFor(() => !display.UpdateLock);
                    UpdateFixture.Click(display);
                    UpdateFixture.Click(display);
                    LauncherHarness.WaitFor(() => !display.UpdateLock);
                    LauncherHarness.WaitFor(() => false, 500);
                    cancelledStatus = UpdateFixture.Status(display);
                    leftAfterCancel = File.Exists(UpdateFixture.DownloadedPacket);
                });

                Assert.Equal(ApplicationUpdatePlugInUIResources.DownloadedText, downloadedStatus);
                Assert.Equal(100, progress);
                Assert.True(downloaded);
                Assert.Equal(ApplicationUpdatePlugInUIResources.CancelledText, cancelledStatus);
                Assert.False(leftAfterCancel);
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
                // "other" lists a packet of another application only; null leaves the repository
                // without its packet list.
                UpdateFixture.Create(harness, version == null ? null : version == "other"
                    ? UpdateFixture.Packet("2014.1.0.0").Replace(">42<", ">43<")
                    : UpdateFixture.Packet(version));
                string status = null;
                harness.Run(mainframe =>
                {
                    ApplicationUpdateInfoDisplay display = UpdateFixture.ShowDisplay(mainframe);
                    UpdateFixture.Click(display);
                    LauncherHarness.WaitFor(() => !display.UpdateLock);
                    status = UpdateFixture.Status(display);
                });

                Assert.Equal(ApplicationUpdatePlugInUIResources.ResourceManager.GetString(expected), status);
            }
        }
    }

    /// <summary>
    /// An application "DemoTool" (id 42, a copy of the launcher, so version 2013.7.2.0) in the
    /// harness's admin folder, whose one user group points at a file:// repository in the
    /// harness's folder.
    /// </summary>
    internal static class UpdateFixture
    {
        /// <summary>
        /// Gets where a download of the fixture's packet lands.
        /// </summary>
        public static string DownloadedPacket
        {
            get { return Path.Combine(Path.GetTempPath(), "42", "demo.msi"); }
        }

        public static string Packet(string version)
        {
            return "<Packets><Packet><PacketId>demo</PacketId><ApplicationId>42</ApplicationId><Version>" + version +
                "</Version><File>demo.msi</File></Packet></Packets>";
        }

        /// <summary>
        /// Creates the application and the repository with the packet list (none if null) and a
        /// 4 MB packet file; the user groups (by default one, "Main") need a login from the
        /// accepted lines if given.
        /// </summary>
        public static void Create(LauncherHarness harness, string packets, string acceptedLogins = null, params string[] groups)
        {
            string tool = Directory.CreateDirectory(Path.Combine(harness.Root, "tool")).FullName;
            string repository = Directory.CreateDirectory(Path.Combine(harness.Root, "repo")).FullName;
            File.Copy(typeof(ApplicationLauncher).Assembly.Location, Path.Combine(tool, "DemoTool.exe"));
            if (packets != null)
            {
                File.WriteAllText(Path.Combine(repository, "packets.xml"), packets);
            }
            using (var packet = File.Create(Path.Combine(repository, "demo.msi")))
            {
                packet.SetLength(4 << 20);
            }
            string accepted = Path.Combine(harness.Root, "accepted.txt");
            File.WriteAllText(accepted, acceptedLogins ?? string.Empty);
            File.WriteAllText(Path.Combine(tool, "usergroupsconfiguration.cfg"),
                "<ServerConfigurations>" + string.Concat((groups.Length > 0 ? groups : new[] { "Main" }).Select(group =>
                    "<ServerConfiguration><Name>" + group + "</Name>" +
                    "<AuthenticationUrl>" + new System.Uri(accepted) + "</AuthenticationUrl>" +
                    "<RepositoryUrl>" + new System.Uri(repository + "/") + "</RepositoryUrl>" +
                    "<AuthenticationRequired>" + (acceptedLogins != null ? "true" : "false") + "</AuthenticationRequired>" +
                    "</ServerConfiguration>")) + "</ServerConfigurations>");
            using (var link = new ShellLink())
            {
                link.Path = Path.Combine(tool, "DemoTool.exe");
                link.Save(Path.Combine(harness.AdminFolder, "DemoTool.lnk"));
            }
            using (var info = File.Create(Path.Combine(harness.AdminFolder, "DemoTool.info")))
            {
                new XmlSerializer(typeof(ApplicationInfo)).Serialize(info, new ApplicationInfo
                {
                    ApplicationId = "42",
                    InstallationPackageFriendlyName = "Demo Tool"
                });
            }
        }

        /// <summary>
        /// Opens the Updates view and gets the application's tile.
        /// </summary>
        public static ApplicationUpdateInfoDisplay ShowDisplay(ApplicationLauncherMainframe mainframe)
        {
            mainframe.SetInstallPlugInVisible();
            var updates = LauncherHarness.Field<ApplicationUpdatePlugInUI>(mainframe, "applicationUpdatePlugInUI");
            var display = (ApplicationUpdateInfoDisplay)LauncherHarness.Field<UserControlList>(updates, "userControlList1").Items.Single().Control;
            LauncherHarness.WaitFor(() => display.Visible);
            return display;
        }

        /// <summary>
        /// Clicks the tile's action button.
        /// </summary>
        public static void Click(ApplicationUpdateInfoDisplay display)
        {
            LauncherHarness.Field<Button>(display, "btnAction").PerformClick();
        }

        /// <summary>
        /// Checks for updates, waits for the result and clicks the action it offers.
        /// </summary>
        public static void CheckThenClick(ApplicationUpdateInfoDisplay display)
        {
            Click(display);
            LauncherHarness.WaitFor(() => !display.UpdateLock);
            Click(display);
        }

        public static string Status(ApplicationUpdateInfoDisplay display)
        {
            return LauncherHarness.Field<CareSuiteLabel>(display, "lblUpdateStatus").Text;
        }
    }
}
