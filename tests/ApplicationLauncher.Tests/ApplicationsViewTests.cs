using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using Nokia.CareSuite.Framework.Diagnostics;
using Nokia.CareSuite.WinForms.Controls;
using Nokia.CareSuite.WinForms.Forms;
using Xunit;

namespace Nokia.CareSuite.ApplicationLauncher.Tests
{
    /// <summary>
    /// The Applications view: listing, launching and dragging the shortcuts of the application folders.
    /// </summary>
    public class ApplicationsViewTests
    {
        /// <summary>
        /// Static and registered once by the static constructor, so this log collects the trace of
        /// every test in the class. Checks on it must therefore use Contains, not equality.
        /// </summary>
        private static readonly StringWriter Log = new StringWriter();

        static ApplicationsViewTests()
        {
            CareSuiteTraceManager.RegisterDiagnosticTrace(Log);
        }

        [Fact]
        public void ListShowsAdminThenUserShortcutsWithVersionMarksAndDescription()
        {
            using (var harness = new LauncherHarness())
            {
                MakeApplications(harness);
                string first = null;
                string[] names = null, versions = null;
                string description = null;
                harness.Run(mainframe =>
                {
                    // Flasher is the only shortcut in the admin folder, so being first shows admin
                    // shortcuts come ahead of user ones.
                    first = Tiles(mainframe)[0].ApplicationInfo.FriendlyName;
                    var tiles = new[] { "Flasher", "Broken", "Reader" }.Select(n => Tile(mainframe, n)).ToArray();
                    names = tiles.Select(t => TextOf(t, "lblApplicationName")).ToArray();
                    versions = tiles.Select(t => TextOf(t, "lblApplicationVersion")).ToArray();
                    // Entering Reader's version label must show Reader's description in the
                    // plug-in UI's shared description label.
                    Call(Child(tiles[2], "lblApplicationVersion"), "OnMouseEnter", EventArgs.Empty);
                    description = LauncherHarness.Field<Label>(LauncherHarness.Field<Control>(mainframe, "applicationLaunchPlugInUI"), "lblSelectedApplicationDescription").Text;
                });

                Assert.Equal("Flasher", first);
                Assert.Equal(new[] { "Application Name: Flasher", "Application Name: Broken", "Application Name: Reader" }, names);
                // Flasher's DisplayVersionInfo names the launcher assembly, so its version text
                // carries that file's FileVersion.
                Assert.Equal("Flasher version " + FileVersionInfo.GetVersionInfo(LauncherPath).FileVersion, versions[0]);
                // Broken's target, gone.sh, is never created.
                Assert.StartsWith("One or more shortcuts are not valid.", versions[1]);
                // Reader depends on Ids 12 and 77, and no shortcut has Id 77.
                Assert.StartsWith("The application cannot continue/start because there are some missing dependencies.", versions[2]);
                Assert.Equal("Reads phones", description);
            }
        }

        [Fact]
        public void DoubleClickStartsAValidShortcutWithItsArgumentsAndNotABrokenOrDeclinedOne()
        {
            using (var harness = new LauncherHarness())
            {
                MakeApplications(harness);
                string marker = Path.Combine(harness.Root, "launched");
                // Every dialog is answered the way Escape answers it.
                harness.OnDialog = dialog =>
                {
                    // Each dialog is recorded and answered only the first time it is reported. The
                    // handler returns true either way.
                    if (!harness.Dialogs.Contains(dialog))
                    {
                        harness.Dialogs.Add(dialog);
                        ((Button)dialog.CancelButton).PerformClick();
                    }
                    return true;
                };
                bool declinedStartedNothing = false;
                harness.Run(mainframe =>
                {
                    Call(Child(Tile(mainframe, "Broken"), "lblApplicationName"), "OnDoubleClick", EventArgs.Empty);
                    Call(Child(Tile(mainframe, "Reader"), "lblApplicationName"), "OnDoubleClick", EventArgs.Empty);
                    // Broken brings up an ErrorDialog and Reader a Yes/No dialog whose cancel
                    // button is No. If the marker appears within this second, a declined or broken
                    // shortcut was started.
                    declinedStartedNothing = !LauncherHarness.WaitFor(() => File.Exists(marker), 1000);
                    Call(Child(Tile(mainframe, "Flasher"), "lblApplicationName"), "OnDoubleClick", EventArgs.Empty);
                    // The script's redirection creates the file before echo writes to it, so
                    // waiting for a non-empty file avoids reading it empty.
                    LauncherHarness.WaitFor(() => File.Exists(marker) && new FileInfo(marker).Length > 0);
                });

                Assert.IsType<ErrorDialog>(harness.Dialogs[0]);
                Assert.IsType<UserInteractionDialog>(harness.Dialogs[1]);
                // Flasher starts without any dialog, so only the two earlier dialogs are recorded.
                Assert.Equal(2, harness.Dialogs.Count);
                Assert.True(declinedStartedNothing);
                // echo appends a newline after the arguments, which Trim drops.
                Assert.Equal("--flash all", File.ReadAllText(marker).Trim());
            }
        }

        [Fact]
        public void AnApplicationWithoutItsUserGroupsFileShowsTheErrorAndStartsNothing()
        {
            using (var harness = new LauncherHarness())
            {
                MakeApplications(harness);
                File.Delete(Path.Combine(harness.Root, "bin", "usergroupsconfiguration.cfg"));
                harness.Run(mainframe =>
                {
                    Call(Child(Tile(mainframe, "Flasher"), "lblApplicationName"), "OnDoubleClick", EventArgs.Empty);
                    // Always waits the full second, giving a start or a dialog time to appear.
                    LauncherHarness.WaitFor(() => false, 1000);
                });

                Assert.Equal("Error while loading User Group", Assert.IsType<ErrorDialog>(Assert.Single(harness.Dialogs)).Text);
                Assert.False(File.Exists(Path.Combine(harness.Root, "launched")));
            }
        }

        [Fact]
        public void DraggingATileHandsTheShortcutAsAVirtualFileToTheDropTarget()
        {
            using (var harness = new LauncherHarness())
            {
                MakeApplications(harness);
                IDataObject dropped = null;
                harness.Run(mainframe =>
                {
                    // The target covers 0,0 to 80,80 on screen, and the cursor is put at its
                    // centre, 40,40.
                    var target = new Form { StartPosition = FormStartPosition.Manual, Bounds = new System.Drawing.Rectangle(0, 0, 80, 80), AllowDrop = true, ShowInTaskbar = false };
                    target.DragEnter += (sender, e) => e.Effect = e.AllowedEffect;
                    target.DragDrop += (sender, e) => dropped = e.Data;
                    target.Show();
                    LauncherHarness.WaitFor(() => false, 1000);
                    Cursor.Position = new System.Drawing.Point(40, 40);

                    // The button is let go over the drop target once the drag has begun.
                    Control tile = Tile(mainframe, "Flasher");
                    // Started before the mouse-down, so the release is queued 300 ms later, while
                    // the drag begun by the move is under way.
                    var release = new Timer { Interval = 300 };
                    release.Tick += (sender, e) =>
                    {
                        release.Stop();
                        PostMessage(tile.Handle, 0x0202);
                    };
                    release.Start();
                    Control name = Child(tile, "lblApplicationName");
                    Call(name, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, 5, 5, 0));
                    Call(name, "OnMouseMove", new MouseEventArgs(MouseButtons.Left, 0, 40, 30, 0));
                    LauncherHarness.WaitFor(() => dropped != null, 3000);
                    target.Close();
                });

                Assert.NotNull(dropped);
                // The dropped contents must equal the shortcut file byte for byte.
                byte[] contents = ((MemoryStream)dropped.GetData("FileContents")).ToArray();
                Assert.Equal(File.ReadAllBytes(Path.Combine(harness.AdminFolder, "Flasher.lnk")), contents);
                // The W descriptor holds UTF-16 names, hence Encoding.Unicode.
                byte[] descriptor = ((MemoryStream)dropped.GetData("FileGroupDescriptorW")).ToArray();
                Assert.Contains("Flasher.lnk", Encoding.Unicode.GetString(descriptor));
            }
        }

        [Fact]
        public void DependenciesResolveAcrossBothFoldersAndAnInvalidShortcutCountsAsMissing()
        {
            using (var harness = new LauncherHarness())
            {
                MakeApplications(harness);
                string tool = Path.Combine(harness.Root, "bin", "tool.sh");
                // Writer needs 12 (Flasher, admin folder) and 13 (Reader, user folder), so both
                // folders are searched.
                LauncherHarness.MakeApplication(harness.AdminFolder, "Writer", tool, "", "<ApplicationId>15</ApplicationId><ApplicationDependenciesIds>12,13</ApplicationDependenciesIds>");
                // Eraser needs 14, which is Broken. Its target is missing, so Eraser lacks a
                // dependency.
                LauncherHarness.MakeApplication(harness.UserFolder, "Eraser", tool, "", "<ApplicationId>16</ApplicationId><ApplicationDependenciesIds>12,14</ApplicationDependenciesIds>");
                ApplicationInfo[] infos = null;
                harness.Run(mainframe => infos = Tiles(mainframe).Select(t => t.ApplicationInfo).ToArray());

                Assert.True(infos.Single(i => i.FriendlyName == "Writer").HasAllDependencies);
                Assert.False(infos.Single(i => i.FriendlyName == "Eraser").HasAllDependencies);
            }
        }

        [Fact]
        public void TheLaunchersOwnShortcutIsNotListed()
        {
            using (var harness = new LauncherHarness())
            {
                // A shortcut whose target is the launcher assembly itself.
                LauncherHarness.MakeApplication(harness.UserFolder, "Launcher", LauncherPath, "", null);
                int count = -1;
                harness.Run(mainframe => count = Tiles(mainframe).Length);

                Assert.Equal(0, count);
            }
        }

        [Fact]
        public void AShortcutWithABadInfoFileIsSkippedAndLogged()
        {
            using (var harness = new LauncherHarness())
            {
                MakeApplications(harness);
                // "perhaps" is not a boolean, so reading this info file fails.
                string shortcut = LauncherHarness.MakeApplication(harness.UserFolder, "Bad", Path.Combine(harness.Root, "bin", "tool.sh"), "", "<Updateable>perhaps</Updateable>");
                string[] names = null;
                harness.Run(mainframe => names = Tiles(mainframe).Select(t => t.ApplicationInfo.FriendlyName).ToArray());

                Assert.DoesNotContain("Bad", names);
                // The three shortcuts from MakeApplications remain.
                Assert.Equal(3, names.Length);
                Assert.Contains("reading information on the application with shortcut '" + shortcut + "'", Log.ToString());
            }
        }

        private static string LauncherPath
        {
            get { return typeof(ApplicationLauncher).Assembly.Location; }
        }

        /// <summary>
        /// Flasher in the admin folder; Reader, missing a dependency, and Broken, whose target is
        /// gone, in the user folder. Flasher and Reader start a script that writes its arguments
        /// to the file "launched".
        /// </summary>
        private static void MakeApplications(LauncherHarness harness)
        {
            string bin = Directory.CreateDirectory(Path.Combine(harness.Root, "bin")).FullName;
            string tool = Path.Combine(bin, "tool.sh");
            File.WriteAllText(tool, "#!/bin/sh\necho \"$@\" > '" + Path.Combine(harness.Root, "launched") + "'\n");
            // The script must be executable to be started, so these tests need a Unix system with
            // chmod.
            Process.Start("chmod", "+x '" + tool + "'").WaitForExit();
            // An empty list, but the file must exist. Without it a start fails with "Error while
            // loading User Group".
            File.WriteAllText(Path.Combine(bin, "usergroupsconfiguration.cfg"), "<ServerConfigurations />");
            LauncherHarness.MakeApplication(harness.AdminFolder, "Flasher", tool, "--flash all",
                "<ApplicationId>12</ApplicationId><Description>Flashes phones</Description><DisplayVersionInfo>" + LauncherPath + "</DisplayVersionInfo>");
            // Id 77 belongs to no shortcut, so Reader always lacks a dependency.
            LauncherHarness.MakeApplication(harness.UserFolder, "Reader", tool, "--read",
                "<ApplicationId>13</ApplicationId><ApplicationDependenciesIds>12,77</ApplicationDependenciesIds><Description>Reads phones</Description>");
            LauncherHarness.MakeApplication(harness.UserFolder, "Broken", Path.Combine(bin, "gone.sh"), "", "<ApplicationId>14</ApplicationId>");
        }

        private static ApplicationLaunchInfoDisplay[] Tiles(ApplicationLauncherMainframe mainframe)
        {
            // Reaches private fields by name, so renaming them in the mainframe or the plug-in UI
            // breaks these tests.
            var list = LauncherHarness.Field<UserControlList>(LauncherHarness.Field<Control>(mainframe, "applicationLaunchPlugInUI"), "userControlList1");
            return list.Items.Select(i => (ApplicationLaunchInfoDisplay)i.Control).ToArray();
        }

        private static ApplicationLaunchInfoDisplay Tile(ApplicationLauncherMainframe mainframe, string name)
        {
            return Tiles(mainframe).Single(t => t.ApplicationInfo.FriendlyName == name);
        }

        private static Control Child(Control tile, string name)
        {
            // Throws unless exactly one descendant has this name.
            return tile.Controls.Find(name, true).Single();
        }

        private static string TextOf(Control tile, string name)
        {
            return Child(tile, name).Text;
        }

        /// <summary>
        /// Calls a control's protected event raiser, as the window system does for a user's input.
        /// </summary>
        private static void Call(Control control, string method, EventArgs e)
        {
            // Matches on the exact runtime type of e. It must be the raiser's own argument type
            // (EventArgs for OnMouseEnter, MouseEventArgs for OnMouseDown), or no method is found
            // and Invoke is called on null.
            typeof(Control).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance, null, new[] { e.GetType() }, null).Invoke(control, new object[] { e });
        }

        /// <summary>
        /// Queues a window message (here the release of the left button) as Mono's window system
        /// does for real input.
        /// </summary>
        private static void PostMessage(IntPtr handle, int message)
        {
            // XplatUI and Msg are non-public types looked up by name, so this works only with
            // Mono's System.Windows.Forms.
            Assembly forms = typeof(Control).Assembly;
            forms.GetType("System.Windows.Forms.XplatUI")
                .GetMethod("PostMessage", BindingFlags.NonPublic | BindingFlags.Static, null, new[] { typeof(IntPtr), forms.GetType("System.Windows.Forms.Msg"), typeof(IntPtr), typeof(IntPtr) }, null)
                .Invoke(null, new object[] { handle, Enum.ToObject(forms.GetType("System.Windows.Forms.Msg"), message), IntPtr.Zero, IntPtr.Zero });
        }
    }
}
