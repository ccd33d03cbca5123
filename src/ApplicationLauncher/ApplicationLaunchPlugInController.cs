#region Imports

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;

using Microsoft.Win32;

using Nokia.CareSuite.Framework;
using Nokia.CareSuite.Framework.AssemblyScanning;
using Nokia.CareSuite.Framework.Diagnostics;
using Nokia.CareSuite.Framework.Services;
using Nokia.CareSuite.SystemInformationProvider;
using Nokia.CareSuite.UserControls.ApplicationLaunch;
using Nokia.CareSuite.WinForms.Forms;
using Nokia.CareSuite.WinForms.Model;
using Nokia.Enterprise.Repository;
using Nokia.RD.PlugIn.Attributes;

using Nokia.CareSuite.ServiceToolFramework.UserCredentialManagement;

#endregion

namespace Nokia.CareSuite.ApplicationLauncher
{
    /// <summary>
    /// Plugin Controller used to launch the downloaded Software Update Clients
    /// </summary>
    [PlugIn(
        CanAutoStart = false,
        CreationMode = PlugInCreationMode.OnDemand,
        Name = "ApplicationLaunchPlugIn Controller.",
        Visibility = PlugInVisibility.Named,
        VisualStyle = PlugInVisualStyle.Default)]
    public sealed class ApplicationLaunchPlugInController : IDisposable
    {
        /// <summary>
        /// new version available event.
        /// </summary>
        public event EventHandler<InstallationPacketFoundEventArgs> NewVersionAvailable;
        /// <summary>
        /// All Software Clients Searched.
        /// </summary>
        public event EventHandler<EventArgs> AllNewVersionsSearched;
        /// <summary>
        /// no new version available event.
        /// </summary>
        public event EventHandler<EventArgs> NewVersionNotAvailable;
        /// <summary>
        /// Raised when the last installation packet started its installation
        /// </summary>
        public event EventHandler<InstallationEventArgs> TheLastInstallationStarted { add { TheLastInstallationStartedInternal += value; } remove { TheLastInstallationStartedInternal -= value; } }

        /// <summary>
        /// Backing field for TheLastInstallationStarted. The public accessors forward add and
        /// remove here, and FireInstallationEvent raises it.
        /// </summary>
        private event EventHandler<InstallationEventArgs> TheLastInstallationStartedInternal;


        private readonly ApplicationCore applicationCore;                                   // Core class to get the services
        private readonly ApplicationInfoService applicationInfoService;                     // Service to get the application information
        private readonly ApplicationUpdateService applicationUpdateService;                 // Services to get the update information


        /// <summary>
        /// Created empty in the constructor and never replaced. ApplicationsWithUpdatesAvailable
        /// hands out copies of it, not this instance.
        /// </summary>
        private ApplicationInfoDictionary m_applicationsWithUpdates;                        //  Core List of applications associated with the update available
        private UserCredentialManager userCrdentialManager;                                 //  User credential manager to read the credentials

        #region Private Methods

        /// <summary>
        /// Fires the NewVersionAvailable event.
        /// </summary>
        /// <param name="e"></param>
        private void FireNewVersionAvailableEvent(InstallationPacketFoundEventArgs e)
        {
            try
            {
                // The delegate is copied to a local so a handler unsubscribing between the null
                // check and the call cannot cause a NullReferenceException.
                EventHandler<InstallationPacketFoundEventArgs> newVersionAvailableEvent = NewVersionAvailable;
                if (null != newVersionAvailableEvent)
                {
                    newVersionAvailableEvent(this, e);
                }
            }
            catch (Exception ex)
            {
                // A subscriber's exception is traced and swallowed, so it never reaches the
                // caller. Handlers later in the invocation list than the throwing one are not
                // called.
                CareSuiteTracer<ApplicationLaunchPlugInController>.WriteError(ex, "An error occurred while attempting to raise the NewVersionAvailable event.");
            }
        }

        /// <summary>
        /// Same copy, check and swallow pattern as FireNewVersionAvailableEvent.
        /// </summary>
        private void FireAllNewVersionsSearchedEvent(EventArgs e)
        {
            try
            {
                EventHandler<EventArgs> allNewVersionsSearchedEvent = AllNewVersionsSearched;
                if (null != allNewVersionsSearchedEvent)
                {
                    allNewVersionsSearchedEvent(this, e);
                }
            }
            catch (Exception ex)
            {
                CareSuiteTracer<ApplicationLaunchPlugInController>.WriteError(ex, "An error occurred while attempting to raise the FireAllNewVersionsSearchedEvent event.");
            }
        }

        /// <summary>
        /// Fires the NewVersionNotAvailable event.
        /// </summary>
        /// <param name="e"></param>
        private void FireNewVersionNotAvailableEvent(EventArgs e)
        {
            try
            {
                EventHandler<EventArgs> newVersionNotAvailableEvent = NewVersionNotAvailable;
                if (null != newVersionNotAvailableEvent)
                {
                    newVersionNotAvailableEvent(this, e);
                }
            }
            catch (Exception ex)
            {
                CareSuiteTracer<ApplicationLaunchPlugInController>.WriteError(ex, "An error occurred while attempting to raise the NewVersionNotAvailable event.");
            }
        }

        
        /// <summary>
        /// Fires the TheLastInstallationStarted event.
        /// </summary>
        /// <param name="e"></param>
        private void FireInstallationEvent(InstallationEventArgs e)
        {
            try
            {
                EventHandler<InstallationEventArgs> installationEvent = TheLastInstallationStartedInternal;
                if (null != installationEvent)
                {
                    installationEvent(this, e);
                }
            }
            catch (Exception ex)
            {
                CareSuiteTracer<ApplicationLaunchPlugInController>.WriteError(ex, "An error occurred while attempting to raise the TheLastInstallationStarted event.");
            }
        }

        #endregion Private Methods


        #region Public Methods

        /// <summary>
        /// Launches the Application launcher
        /// </summary>
        /// <param name="application">Application Information to be launched.</param>
        public void LaunchApplication(ApplicationInfo application)
        {
            // A null loginInfo means the process starts with no command-line arguments.
            LaunchApplication(application, null);
        }

        /// <summary>
        /// Launch application
        /// </summary>
        /// <param name="application">Application Information to be launched</param>
        /// <param name="loginInfo">Login credentials to be saved along with the configuration server information</param>
        public void LaunchApplication(ApplicationInfo application, LoginInfo loginInfo)
        {
            // mainForm stays null when no form is active or the active form's top level is not an
            // ApplicationLauncherMainframe. The error dialog then has no owner and the window is
            // never minimized.
            ApplicationLauncherMainframe mainForm = null;
            if (null != Form.ActiveForm)
            {
                mainForm = Form.ActiveForm.TopLevelControl as ApplicationLauncherMainframe;
            }

            // For an invalid shortcut an error is shown and the method returns without starting
            // any process.
            if (!application.IsShortcutValid)
            {
                string message = string.Format(UserControls.ApplicationLaunch.ApplicationLaunchPlugInUIResources.InvalidShortCutError, application.FriendlyName);

                // Trace error
                CareSuiteTracer<ApplicationLaunchPlugInController>.WriteError("Shortcut to application '{0}' is invalid.", application.FriendlyName);

                // Show error
                CareSuite.WinForms.Forms.ErrorDialog errorDialog = new CareSuite.WinForms.Forms.ErrorDialog(UserControls.ApplicationLaunch.ApplicationLaunchPlugInUIResources.InvalidShortcutErrorTitle, message);
                if (null != mainForm)
                {
                    // The dialog copies TopMost so it is not hidden behind a topmost main window.
                    errorDialog.TopMost = mainForm.TopMost;
                }
                // ShowDialog blocks until the user closes the dialog. A form shown modally is not
                // disposed on close, hence the explicit Dispose.
                errorDialog.ShowDialog(mainForm);
                errorDialog.Dispose();

                return;
            }

            // UseShellExecute lets Shortcut be a shortcut or document opened through its
            // associated handler, not only an executable.
            Process p = new Process
            {
                StartInfo =
                {
                    FileName = application.Shortcut,
                    UseShellExecute = true
                }
            };

            if (loginInfo != null)
            {
                p.StartInfo.Arguments = "\"" + XOREncryptDecrypt.Decrypt(loginInfo.UserName) + "\" \"" +
                                        XOREncryptDecrypt.Decrypt(loginInfo.Password) + "\" \"" +
                                        XOREncryptDecrypt.Decrypt(loginInfo.ServerConfiguration.AuthenticationUrl) +
                                        "\" \"" +
                                        XOREncryptDecrypt.Decrypt(loginInfo.ServerConfiguration.RepositoryUrl) + "\" \"" +
                                        XOREncryptDecrypt.Decrypt(loginInfo.ServerConfiguration.Name) + "\" \"" +
                                        XOREncryptDecrypt.Decrypt(loginInfo.ServerConfiguration.AuthenticationRequired.ToString()) +
                                        "\" \"" + XOREncryptDecrypt.Decrypt(loginInfo.ServerConfiguration.AuthenticationMethod.ToString()) + "\"";
            }

            p.Start();
            // This releases only this Process object's resources. The launched application keeps
            // running.
            p.Dispose();

            // The window is minimized only when the Preferences service exists, the preference is
            // set, and a main window was found.
            Preferences pref = applicationCore.ServiceManager.GetService<Preferences>();
            if (null != pref && pref.MinimizeWhenApplicationIsLaunched && null != mainForm)
                mainForm.WindowState = FormWindowState.Minimized;
        }

        /// <summary>
        /// Always returns an instance. It stays empty when no configuration file exists beside the
        /// application.
        /// </summary>
        private ServerConfigurations GetApplicationFiReServerConfiguration(ApplicationInfo applicationInfo)
        {
            var serverConfigurations = new ServerConfigurations();
            //
            //Check If we need to use a different Installation Repository
            //
            string assemblyFullPath = applicationInfo.FullName;
            // For example, FullName C:\Apps\Tool\Tool.exe gives
            // C:\Apps\Tool\UserGroupsConfiguration.cfg.
            string alternateServerConfigurationFileName = Path.GetDirectoryName(assemblyFullPath) + @"\UserGroupsConfiguration.cfg";
            if (File.Exists(alternateServerConfigurationFileName))
            {
                serverConfigurations.LoadFromFile(alternateServerConfigurationFileName);
            }
            else
            {
                // This is a case-sensitive match on the full path. For any other application a
                // missing file is silent.
                if (assemblyFullPath.Contains("Nokia Software Updater Pro"))
                {
                    // After the error dialog, the empty configuration is still returned.
                    CareSuiteTracer<ApplicationLaunchPlugInController>.WriteError("User group configuration file doesn't exist.");
                    var dialog = new ErrorDialog(ApplicationLaunchPlugInUIResources.LoadingUserGroupsErrorTitle, ApplicationLaunchPlugInUIResources.LoadingUserGroupsErrorMessage);
                    dialog.ShowDialog();
                }
            }

            return serverConfigurations;
        }

        #endregion Public Methods

        /// <summary>
        /// Gets an enumerable collection of all application information.
        /// </summary>
        public ReadOnlyCollection<ApplicationInfo> ApplicationInfos
        {
            get { return applicationInfoService.Applications; }
        }

        /// <summary>
        /// Gets an enumerable collection of all application informaiton that has updates available.
        /// </summary>
        public ReadOnlyCollection<ApplicationInfo> ApplicationsWithUpdatesAvailable
        {
            get
            {
                // A new list is built on each call, so callers get a snapshot that later changes
                // to the collection do not affect.
                return new List<ApplicationInfo>(m_applicationsWithUpdates).AsReadOnly();
            }
        }

        /// <summary>
        /// ApplicationLaunchPlugInController Constructor.
        /// </summary>
        /// <param name="applicationCore">The ApplicationCore to interact with. Can not be NULL.</param>
        public ApplicationLaunchPlugInController(ApplicationCore applicationCore)
        {
            // applicationCore must not be null, since the next line dereferences it and would
            // throw NullReferenceException.
            this.applicationCore = applicationCore;

            // Services are resolved once here and kept for the controller's lifetime.
            applicationInfoService = this.applicationCore.ServiceManager.GetService<ApplicationInfoService>();
            applicationUpdateService = this.applicationCore.ServiceManager.GetService<ApplicationUpdateService>();
            userCrdentialManager = this.applicationCore.ServiceManager.GetService<UserCredentialManager>();
            m_applicationsWithUpdates = new ApplicationInfoDictionary();
        }

        #region IDisposable Members

        /// <summary>
        ///     Implements IDisposable.Dispose() method by calling Dispose(true).
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
        }


        /// <summary>
        ///     Releases the resources held by this controller.
        /// </summary>
        /// <param name="disposing">
        ///     if we are disposing or not. basically 'true' means we just called dispose and 'false' means that
        ///     the garbage collector called dispose.
        /// </param>
        private void Dispose(bool disposing)
        {
        }

        #endregion
    }
}
