using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using Nokia.CareSuite.UserControls.ApplicationUpdate;
using Nokia.CareSuite.WinForms.Controls;
using Xunit;

namespace Nokia.CareSuite.ApplicationLauncher.Tests
{
    public class InstallTests
    {
        [Fact]
        public void InstallOfADownloadedMsiShowsProgressToTheTotalEndsInstalledAndRemovesIt()
        {
            using (var harness = new LauncherHarness())
            {
                UpdateFixture.Create(harness, UpdateFixture.Packet("2014.1.0.0"));
                // The launcher's own assembly is copied in as a second executable, so the
                // Applications view gets a second tile.
                File.Copy(typeof(ApplicationLauncher).Assembly.Location, Path.Combine(harness.Root, "tool", "Other.exe"));
                LauncherHarness.MakeApplication(harness.AdminFolder, "Other", Path.Combine(harness.Root, "tool", "Other.exe"), string.Empty, null);
                var progress = new List<InstallationProgressEventArgs>();
                string status = null;
                bool left = true;
                string[] tiles = null;
                UpdateFixture.Run(harness, display =>
                {
                    UpdateFixture.Click(display);
                    UpdateFixture.Click(display);
                    // The handler is attached just before the third click, so only that click's
                    // events are recorded.
                    UpdateFixture.Service<ApplicationInstallService>(display).InstallationProgress += (sender, e) => progress.Add(e);
                    status = UpdateFixture.Click(display);
                    // This is read after the click returns, so the downloaded packet must already
                    // be gone by then.
                    left = File.Exists(UpdateFixture.DownloadedPacket);
                    // The condition never holds, so this waits the full timeout and lets pending
                    // UI work finish before the tiles are read.
                    LauncherHarness.WaitFor(() => false, 300);
                    var launchView = LauncherHarness.Field<ApplicationLaunchPlugInUI>(display.FindForm(), "applicationLaunchPlugInUI");
                    tiles = LauncherHarness.Field<UserControlList>(launchView, "userControlList1").Items.Select(item => item.Control.Text).OrderBy(text => text).ToArray();
                });

                Assert.Equal(ApplicationUpdatePlugInUIResources.InstallationComplete, status);
                InstallationProgressEventArgs last = progress.Last();
                // 4 << 20 is 4,194,304. The last event must report exactly this total, with SoFar
                // equal to it.
                Assert.Equal(4 << 20, last.Total);
                Assert.Equal(last.Total, last.SoFar);
                Assert.False(left);
                // The run's action starts, and its action data moves the progress on to the total.
                var run = progress.SkipWhile(e => e.Message != "Copying new files").Select(e => e.SoFar).ToList();
                Assert.True(run.Count > 2);
                // The run must equal its own distinct ascending sort, so SoFar strictly increases
                // with no repeated value.
                Assert.Equal(run.Distinct().OrderBy(soFar => soFar), run);
                // Each tile of the Applications view keeps its own application's name.
                Assert.Equal(new[] { "DemoTool (2013.7.2.0)", "Other (2013.7.2.0)" }, tiles);
            }
        }

        [Theory]
        [InlineData("0", 0, 30)]
        [InlineData("1", 100, 70)]
        public void ProgressRunsForwardFromZeroOrBackwardFromTheTotal(string backward, int afterReset, int afterStep)
        {
            var service = new ApplicationInstallService(null);
            MethodInfo handleProgress = typeof(ApplicationInstallService).GetMethod("HandleProgress", BindingFlags.NonPublic | BindingFlags.Instance);

            // Field 1 = 0 resets the progress with a total of 100. Field 3 picks the direction: 0
            // starts at 0, 1 starts at the total.
            handleProgress.Invoke(service, new object[] { MsiInstaller.INSTALLMESSAGE_PROGRESS, "1: 0 2: 100 3: " + backward + " 4: 0 " });
            int reset = LauncherHarness.Field<int>(service, "progress");
            // Field 1 = 2 steps the progress by 30 ticks, giving 0 + 30 = 30 forward or 100 - 30 =
            // 70 backward.
            handleProgress.Invoke(service, new object[] { MsiInstaller.INSTALLMESSAGE_PROGRESS, "1: 2 2: 30 3: 0 4: 0 " });

            Assert.Equal(afterReset, reset);
            Assert.Equal(afterStep, LauncherHarness.Field<int>(service, "progress"));
        }

        [Theory]
        [InlineData("REBOOT=Force", null, "Succes, but reboot of the host is required.")]
        [InlineData(null, "Database could not be opened.", null)]
        public void ARestartCountsAsSuccessAndAnUnopenablePackageFailsWithTheInstallersMessage(string package, string failure, string warning)
        {
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".msi");
            if (package != null)
            {
                File.WriteAllText(path, package);
            }
            else
            {
                // A pipe exists as a file but is no package the installer can open.
                Process.Start("mkfifo", path).WaitForExit();
            }
            var service = new ApplicationInstallService(null);
            string failed = null, warned = null;
            bool finished = false;
            service.InstallationProgress += (sender, e) => warned = e.Type == ProgressType.Warning ? e.Message : warned;
            service.InstallationFailed += (sender, e) => failed = e.Message;
            service.InstallationFinished += (sender, e) => finished = true;

            // Either way the package file must be deleted afterwards. Finished is raised only when
            // nothing failed.
            service.InstallPacket(new ApplicationUpdateInfo(new ApplicationInfo { FriendlyName = "Demo Tool" }, null) { InstallationExecutablePath = path }, null);

            Assert.Equal(failure, failed);
            Assert.Equal(warning, warned);
            Assert.Equal(failure == null, finished);
            Assert.False(File.Exists(path));
        }

        [Fact]
        public void AnUpdateWithoutInstallerPathIsRefused()
        {
            // An update with no InstallationExecutablePath is rejected with ArgumentNullException.
            Assert.Throws<ArgumentNullException>(() => new ApplicationInstallService(null).InstallPacket(new ApplicationUpdateInfo(new ApplicationInfo(), null), null));
        }
    }
}
