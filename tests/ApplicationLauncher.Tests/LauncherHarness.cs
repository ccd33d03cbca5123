using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Nokia.CareSuite.ApplicationLauncher.Shell32.ShellLinkCreator;

// The launcher's windows and its single-instance port are one per process, so tests run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Nokia.CareSuite.ApplicationLauncher.Tests
{
    /// <summary>
    /// Starts the launcher through its Main, on a UI thread of its own, with its application and
    /// preferences folders in a temporary folder.
    /// </summary>
    internal sealed class LauncherHarness : IDisposable
    {
        private static readonly object StartLock = new object();

        public LauncherHarness()
        {
            Root = Path.Combine(Path.GetTempPath(), "launcher-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(AdminFolder);
            Directory.CreateDirectory(UserFolder);
            Dialogs = new List<Form>();
        }

        public string Root { get; private set; }

        public string AdminFolder { get { return Path.Combine(Root, "admin"); } }

        public string UserFolder { get { return Path.Combine(Root, "user"); } }

        /// <summary>
        /// Gets the per-user data folder the launcher keeps its preferences under.
        /// </summary>
        public string DataFolder { get { return Path.Combine(Root, "data"); } }

        /// <summary>
        /// Gets the dialogs that were shown and closed while the launcher ran.
        /// </summary>
        public List<Form> Dialogs { get; private set; }

        /// <summary>
        /// Decides what to do with a dialog that shows up; returns true when it handled it. By
        /// default a dialog is recorded and closed.
        /// </summary>
        public Func<Form, bool> OnDialog { get; set; }

        /// <summary>
        /// Runs Main with the arguments; calls whileRunning on the UI thread once the main window
        /// shows, then closes the window (unless whileRunning did), and returns Main's exit code.
        /// </summary>
        public int Run(Action<ApplicationLauncherMainframe> whileRunning, params string[] args)
        {
            lock (StartLock)
            {
                Environment.SetEnvironmentVariable("AdminApplicationLocation", AdminFolder);
                Environment.SetEnvironmentVariable("UserApplicationLocation", UserFolder);
                Environment.SetEnvironmentVariable("XDG_DATA_HOME", DataFolder);
                MethodInfo main = typeof(ApplicationLauncher).GetMethod("Main", BindingFlags.NonPublic | BindingFlags.Static);
                int code = int.MinValue;
                Exception failure = null;
                var thread = new Thread(() =>
                {
                    bool done = false;
                    EventHandler closeDialogs = (sender, e) =>
                    {
                        foreach (Form dialog in Application.OpenForms.Cast<Form>().Where(f => f.Modal && f.Visible && f.DialogResult == DialogResult.None).ToList())
                        {
                            if (OnDialog != null && OnDialog(dialog))
                            {
                                continue;
                            }
                            Dialogs.Add(dialog);
                            dialog.DialogResult = DialogResult.Cancel;
                        }
                    };
                    EventHandler onIdle = (sender, e) =>
                    {
                        closeDialogs(sender, e);
                        var mainframe = Application.OpenForms.OfType<ApplicationLauncherMainframe>().FirstOrDefault();
                        if (done || mainframe == null || !mainframe.Visible || Application.OpenForms.Cast<Form>().Any(f => f.Modal))
                        {
                            return;
                        }
                        done = true;
                        try
                        {
                            whileRunning(mainframe);
                        }
                        catch (Exception exception)
                        {
                            failure = exception;
                        }
                        if (!mainframe.IsDisposed)
                        {
                            mainframe.Close();
                        }
                    };
                    // Mono raises Application.Idle for every thread's loop, so the handler goes
                    // with this run.
                    Application.Idle += onIdle;
                    // Mono raises no Idle while Application.DoEvents runs, so a dialog that shows
                    // up while WaitFor pumps is closed by a timer.
                    var timer = new System.Windows.Forms.Timer { Interval = 100 };
                    timer.Tick += closeDialogs;
                    timer.Start();
                    try
                    {
                        code = (int)main.Invoke(null, new object[] { args });
                    }
                    finally
                    {
                        Application.Idle -= onIdle;
                        timer.Dispose();
                    }
                });
                thread.SetApartmentState(ApartmentState.STA);
                thread.Start();
                if (!thread.Join(TimeSpan.FromSeconds(60)))
                {
                    throw new TimeoutException("The launcher did not end.");
                }
                if (failure != null)
                {
                    throw new Exception("The check while the launcher ran failed.", failure);
                }
                return code;
            }
        }

        /// <summary>
        /// Pumps the UI thread's messages until the condition holds or the time is up.
        /// </summary>
        public static bool WaitFor(Func<bool> condition, int milliseconds = 15000)
        {
            DateTime end = DateTime.Now.AddMilliseconds(milliseconds);
            while (!condition())
            {
                if (DateTime.Now > end)
                {
                    return false;
                }
                Application.DoEvents();
                Thread.Sleep(20);
            }
            return true;
        }

        /// <summary>
        /// Reads a private field of the launcher's code.
        /// </summary>
        public static T Field<T>(object owner, string name)
        {
            return (T)owner.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);
        }

        /// <summary>
        /// Makes the shortcut name.lnk to the target and, given its elements, name.info.
        /// </summary>
        public static string MakeApplication(string folder, string name, string target, string arguments, string info)
        {
            string shortcut = Path.Combine(folder, name + ".lnk");
            using (var link = new ShellLink())
            {
                link.Path = target;
                link.Arguments = arguments;
                link.Save(shortcut);
            }
            if (info != null)
            {
                File.WriteAllText(Path.Combine(folder, name + ".info"), "<?xml version=\"1.0\"?><ApplicationInfo>" + info + "</ApplicationInfo>");
            }
            return shortcut;
        }

        public void Dispose()
        {
            try
            {
                Directory.Delete(Root, true);
            }
            catch (IOException)
            {
            }
        }
    }
}
