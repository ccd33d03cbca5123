/*
 * Runs the check, download, install and launch steps for installed applications shown in the
 * launcher UI. ApplicationUpdateInfoDisplay objects raise check, download, install and login
 * requests, which reach the internal handlers here. Checks, downloads and installs run as
 * thread-pool work items that carry an UpdateStartWrapper or InstallStartWrapper; results go back
 * through the display and through the UpdateFound, InstallationFailed and InstallationFinished
 * events. When subscribed to a display, OnCheckForUpdatesFinished chains a finished check into a
 * download, and OnDownloadFinished chains a finished download into an install; a failure detaches
 * both handlers. The check, the temp-directory cleanup and the download's cancel flag share one
 * lock object.
 */
namespace Nokia.CareSuite.ApplicationLauncher
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Diagnostics;
    using System.Threading;
    using System.Windows.Forms;

    using Nokia.CareSuite.Framework;
    using Nokia.CareSuite.Framework.SystemOperations.ServiceContracts;
    using Nokia.CareSuite.ServiceToolFramework.UserCredentialManagement;
    using Nokia.CareSuite.UserControls.ApplicationLaunch;
    using Nokia.CareSuite.WinForms.Forms;
    using Nokia.CareSuite.WinForms.Model;
    using Nokia.Enterprise.Repository;
    using Nokia.RD.PlugIn.Attributes;
    using Nokia.CareSuite.Framework.Diagnostics;
    using Res = Nokia.CareSuite.Properties.Resources;

    /// <summary>
    /// Polls for updates and launches application that have updates
    /// </summary>
    [PlugIn(
        Name = "ApplicationInstallPlugIn Controller.",
        CreationMode = PlugInCreationMode.BackgroundSingleton,
        Visibility = PlugInVisibility.Invisible, 
        VisualStyle = PlugInVisualStyle.NoVisualStyle, 
        CanAutoStart = false)]
    public sealed class ApplicationUpdatePlugInController
    {
        /// <summary>
        /// The four services are fetched once in the constructor, and every later call goes through
        /// these references.
        /// </summary>
        private readonly ApplicationCore applicationCore;
        private readonly ApplicationInfoService applicationInfoService;
        private readonly ApplicationUpdateService applicationUpdateService;
        private readonly ApplicationInstallService applicationInstallService;
        private readonly UserCredentialManager userCredentialManager;
        /// <summary>
        /// Guarded by syncObject. RunStartDownload resets it to false before a download and reads
        /// it afterwards; completion is reported to the display only while it is still false.
        /// </summary>
        private bool m_CancelIsPending = false;
        /// <summary>
        /// Lock shared by CheckForUpdate, DeleteTempDirectory and the cancel-flag accesses in
        /// RunStartDownload, so these never overlap on different pool threads.
        /// </summary>
        private object syncObject = new object();

        /// <summary>
        /// Starts as an empty delegate, so it can be invoked without a null check even when nobody
        /// has subscribed.
        /// </summary>
        private EventHandler<UpdateUserOperationsEventArgs> searchForUpdateStarted =
            delegate { };

        /// <summary>
        /// Starts as an empty delegate, which is why CheckForUpdate raises it with no null check.
        /// </summary>
        private EventHandler<UpdateUserOperationsEventArgs> updateFound =
            delegate { };

        /// <summary>
        /// Resolves its services from the core's service manager and subscribes to the install
        /// service, so install results from that service are passed on as this controller's events.
        /// </summary>
        public ApplicationUpdatePlugInController(ApplicationCore applicationCore)
        {
            this.applicationCore = applicationCore;
            this.applicationInfoService = this.applicationCore.ServiceManager.GetService<ApplicationInfoService>();
            this.applicationUpdateService = this.applicationCore.ServiceManager.GetService<ApplicationUpdateService>();
            this.applicationInstallService = this.applicationCore.ServiceManager.GetService<ApplicationInstallService>();
            this.userCredentialManager = this.applicationCore.ServiceManager.GetService<UserCredentialManager>();

            // Relayed by OnInstallationFailed with no display attached, because the install
            // service's event args carry only the exception.
            this.applicationInstallService.InstallationFailed += this.OnInstallationFailed;
            this.applicationInstallService.InstallationFinished += this.OnInstallationFinished;
        }

        /// <summary>
        /// Notifies UI that search for update has started.
        /// </summary>
        public event EventHandler<UpdateUserOperationsEventArgs> SearchForUpdateStarted
        {
            add { this.searchForUpdateStarted += value; }
            remove { this.searchForUpdateStarted -= value; }
        }

        /// <summary>
        /// Notifies UI about founded updates.
        /// </summary>
        public event EventHandler<UpdateUserOperationsEventArgs> UpdateFound
        {
            add { this.updateFound += value; }
            remove { this.updateFound -= value; }
        }

        /// <summary>
        /// Unlike the two UI events above, it has no default delegate, so every raise site checks
        /// it for null first.
        /// </summary>
        private EventHandler<UpdateFailedEventArgs> installationFailed;
        internal event EventHandler<UpdateFailedEventArgs> InstallationFailed
        {
            add { this.installationFailed += value; }
            remove { this.installationFailed -= value; }
        }
        /// <summary>
        /// No default delegate; OnInstallationFinished checks it for null before raising.
        /// </summary>
        private EventHandler<InstallationEventArgs> installationFinished;
        public event EventHandler<InstallationEventArgs> InstallationFinished
        {
            add { this.installationFinished += value; }
            remove { this.installationFinished -= value; }
        }

        /// <summary>
        /// Live view of the update service's collection, searched by FindApplicationUpdateInfo when
        /// an application is launched.
        /// </summary>
        internal IEnumerable<ApplicationUpdateInfo> ApplicationUpdateInfos
        {
            get { return this.applicationUpdateService.ApplicationUpdateInfos; }
        }

        internal ReadOnlyCollection<ApplicationInfo> ApplicationInfos
        {
            get { return this.applicationInfoService.Applications; }
        }

        /// <summary>
        /// Name of the application that will be launched after update.
        /// If set to NULL or empty string, the application that is updated
        /// will be launched.
        /// </summary>
        public string ApplicationNameUpdateRunner { get; set; }

        /// <summary>
        /// Reads update information of all installed applications.
        /// </summary>
        public void InitializeUpdates()
        {
            // Needs to run before any launch or update, because LaunchApplication and the handlers
            // look up update infos that this call reads in.
            this.applicationUpdateService.ReadUpdateInfos(this.applicationInfoService.Applications);
        }

        public void LaunchApplication(ApplicationInfo application)
        {
            // Passes no update-failed flag and no replacement application.
            LaunchApplication(application, false);
        }

        /// <summary>
        /// Launch an application using the shortcut file.
        /// </summary>
        public void LaunchApplication(ApplicationInfo application, bool updateFailed)
        {
            // An empty application name means the application's own shortcut is started.
            LaunchApplication(application, updateFailed, string.Empty);
        }

        /// <summary>
        /// Checks run in order and stop at the first blocking problem: an invalid shortcut shows an
        /// error and returns; missing dependencies ask the user, where Yes continues and No
        /// returns; invalid user groups show an error and return. Only then is a shortcut started
        /// through the shell.
        /// </summary>
        public void LaunchApplication(ApplicationInfo application, bool updateFailed, string applicationName)
        {
            // The main frame is found only when the active form belongs to it. Otherwise it stays
            // null, the dialogs get no owner and the window is not minimized.
            ApplicationLauncherMainframe frame = null;
            if (Form.ActiveForm != null)
            {
                frame = Form.ActiveForm.TopLevelControl as ApplicationLauncherMainframe;
            }

            if (!application.IsShortcutValid)
            {
                string message = string.Format(ApplicationLaunchPlugInUIResources.InvalidShortCutError, application.FriendlyName);
                CareSuiteTracer<ApplicationUpdatePlugInController>.WriteWarning(message);

                var errorDialog = new ErrorDialog(
                    ApplicationLaunchPlugInUIResources.InvalidShortcutErrorTitle, message);

                if (frame != null)
                {
                    // Copies the frame's TopMost setting so the dialog is not hidden behind a
                    // top-most launcher window.
                    errorDialog.TopMost = frame.TopMost;
                }

                errorDialog.ShowDialog(frame);
                errorDialog.Dispose();
                return;
            }
            else if (!application.HasAllDependencies)
            {
                string message = string.Format(ApplicationLaunchPlugInUIResources.DependencyMissingError, application.FriendlyName);
                CareSuiteTracer<ApplicationUpdatePlugInController>.WriteWarning(message);

                var confirmDialog = new UserInteractionDialog(
                    UserInteractionDialog.DialogCode.OperationNotPossible,
                    UserInteractionDialog.DialogType.Information,
                    ApplicationLaunchPlugInUIResources.DependencyMissingErrorTitle,
                    message,
                    new List<string>(),
                    UserInteractionDialog.ChoiceSet.YesNo);

                if (frame != null)
                {
                    confirmDialog.TopMost = frame.TopMost;
                }

                // Only an explicit No stops the launch; any other result goes on as if the user
                // had accepted starting without the dependencies.
                if (confirmDialog.ShowDialog(frame) == UserInteractionDialog.ChoiceCode.No)
                {
                    return;
                }
            }

            var updateInfo = FindApplicationUpdateInfo(application);
            // The user-group check applies only to applications with a positive ApplicationId. An
            // application with no update info, or with id 0, skips it.
            if (updateInfo != null && updateInfo.ApplicationId > 0 && !updateInfo.UserGroupsValid)
            {
                string message = ApplicationLaunchPlugInUIResources.LoadingUserGroupsErrorMessage;
                CareSuiteTracer<ApplicationUpdatePlugInController>.WriteWarning(message);

                var errorDialog = new ErrorDialog(
                    ApplicationLaunchPlugInUIResources.LoadingUserGroupsErrorTitle, message);

                if (frame != null)
                {
                    errorDialog.TopMost = frame.TopMost;
                }

                errorDialog.ShowDialog(frame);
                errorDialog.Dispose();
                return;
            }
            
            var process = new Process();
            // Shell execution lets the shortcut file be opened the way the shell opens it, rather
            // than requiring an executable path.
            process.StartInfo.UseShellExecute = true;
            process.StartInfo.FileName = application.Shortcut;

            // Replaces the target with the shortcut of the first application whose FriendlyName
            // equals applicationName exactly, with a case-sensitive match. If no name matches, the
            // original application's shortcut is kept. For example, "Tool" does not match an
            // application named "tool".
            if (!string.IsNullOrEmpty(applicationName))
            {
                foreach (ApplicationInfo app in this.applicationInfoService.Applications)
                {
                    if (app.FriendlyName.Equals(applicationName))
                    {
                        process.StartInfo.FileName = app.Shortcut;
                        break;
                    }
                }
            }

            if (updateFailed)
            {
                // Tells the started program that its update did not succeed; this is the only
                // argument ever passed.
                process.StartInfo.Arguments = "-updateFailed";
            }

            process.Start();
            // Disposing releases this Process object only; the started program keeps running.
            process.Dispose();
            
            Preferences preferences = applicationCore.ServiceManager.GetService<Preferences>();
            // Minimizes only when the Preferences service exists, the option is on and a launcher
            // frame was found.
            if (preferences != null && preferences.MinimizeWhenApplicationIsLaunched && frame != null)
            {
                frame.WindowState = FormWindowState.Minimized;
            }
        }

        /// <summary>
        /// Returns the first update info whose ApplicationInfo == the given one, or null. With ==,
        /// this is reference identity unless ApplicationInfo overloads the operator.
        /// </summary>
        private ApplicationUpdateInfo FindApplicationUpdateInfo(ApplicationInfo application)
        {
            foreach (ApplicationUpdateInfo item in this.ApplicationUpdateInfos)
            {
                if (item.ApplicationInfo == application)
                {
                    return item;
                }
            }
            return null;
        }

        /// <summary>
        /// Only when InstallationFailed has subscribers, this detaches the check-finished and
        /// download-finished handlers from the display so the automatic chain stops, then raises
        /// the event. The display may be null, for example when the failure comes from the install
        /// service.
        /// </summary>
        private void FireUpdateFailedEvent(ApplicationUpdateInfoDisplay infoDisplay, System.Exception ex)
        {
            if (this.installationFailed != null)
            {
                if(infoDisplay!=null)
                { 
                    infoDisplay.CheckForUpdateFinished -= this.OnCheckForUpdatesFinished;
                    infoDisplay.DownloadFinished-=this.OnDownloadFinished;
                }
                this.installationFailed(this, new UpdateFailedEventArgs(infoDisplay, ex));
            }
        }

        /// <summary>
        /// Hands the download to a pool thread so the UI thread is not blocked. The catch covers
        /// only queueing; failures during the download are handled inside RunStartDownload.
        /// </summary>
        internal void DownloadStarted(object sender, UpdateUserOperationsEventArgs e)
        {
            try
            {
                CareSuiteTracer<ApplicationUpdatePlugInController>.WriteInformation("Starting download update.");
                ApplicationUpdateInfoDisplay applicationUpdateInfoDisplay = sender as ApplicationUpdateInfoDisplay;
                if (applicationUpdateInfoDisplay != null)
                {
                    // A non-display sender is ignored, since the wrapper needs the display as its
                    // status receiver.
                    var updateStartWrapper = new UpdateStartWrapper(this, applicationUpdateInfoDisplay.ApplicationUpdateInfo, applicationUpdateInfoDisplay);
                    ThreadPool.QueueUserWorkItem(this.RunStartDownload, updateStartWrapper);
                }
            }
            catch (System.Exception ex)
            {
                FireUpdateFailedEvent(sender as ApplicationUpdateInfoDisplay, ex);
                CareSuiteTracer<ApplicationUpdatePlugInController>.WriteError(ex, "StartUpdate");
            }
        }

        internal void InstallationStarted(object sender, UpdateUserOperationsEventArgs e)
        {
            try
            {
                CareSuiteTracer<ApplicationUpdatePlugInController>.WriteInformation("Starting installation.");
                ApplicationUpdateInfoDisplay applicationUpdateInfoDisplay = sender as ApplicationUpdateInfoDisplay;
                if (applicationUpdateInfoDisplay != null)
                {
                    // Uses the update info from the event args, not the one held by the display.
                    this.InstallUpdate(e.ApplicationUpdateInfo, applicationUpdateInfoDisplay);
                }
            }
            catch (System.Exception ex)
            {
                FireUpdateFailedEvent(sender as ApplicationUpdateInfoDisplay, ex);
                CareSuiteTracer<ApplicationUpdatePlugInController>.WriteError(ex, "StartUpdate");
            }
        }

        /// <summary>
        /// Pool-thread body of a download. It resets the cancel flag under the lock, runs the
        /// download outside the lock, then takes the lock again and reports completion to the
        /// display only if no cancel was flagged in the meantime.
        /// </summary>
        private void RunStartDownload(object stateInfo)
        {
            ApplicationUpdateInfoDisplay applicationUpdateInfoDisplay = null;
            try
            {
                // A pool thread keeps the name it was given for an earlier task, and a name can
                // be set only once.
                if (Thread.CurrentThread.Name == null)
                {
                    Thread.CurrentThread.Name = "StartApplicationUpdateThread";
                }
                var updateStartWrapper = stateInfo as UpdateStartWrapper;
                if (updateStartWrapper != null)
                {
                    // Controller is the instance that built the wrapper, so this locks the same
                    // syncObject used by CheckForUpdate and DeleteTempDirectory.
                    lock (updateStartWrapper.Controller.syncObject)
                    {
                        updateStartWrapper.Controller.m_CancelIsPending = false;
                    }
                    applicationUpdateInfoDisplay = updateStartWrapper.StatusReceiver as ApplicationUpdateInfoDisplay;
                    // Credentials are looked up by the update's ApplicationId, the same key used
                    // by the check and the cleanup.
                    this.applicationUpdateService.DownloadInstallationPacket(
                        updateStartWrapper.UpdateInfo,
                        updateStartWrapper.StatusReceiver,
                        userCredentialManager.GetCredentials(updateStartWrapper.UpdateInfo.ApplicationId));
                    lock (updateStartWrapper.Controller.syncObject)
                    {
                        if (!updateStartWrapper.Controller.m_CancelIsPending && applicationUpdateInfoDisplay != null)
                        {
                            applicationUpdateInfoDisplay.DownloadCompleted(updateStartWrapper.UpdateInfo);
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                // The display is set before the download starts, so a failure in the download can
                // still be reported against it.
                FireUpdateFailedEvent(applicationUpdateInfoDisplay, ex);
                CareSuiteTracer<ApplicationUpdatePlugInController>.WriteError(ex, "RunStartDownload ");
            }
        }

        /// <summary>
        /// Queues the install on a pool thread. Called both from InstallationStarted and from
        /// OnDownloadFinished, the automatic path after a download.
        /// </summary>
        private void InstallUpdate(ApplicationUpdateInfo updateInfo, ApplicationUpdateInfoDisplay infoDisplay)
        {
            try
            {
                    var installStartWrapper = new InstallStartWrapper(this, updateInfo, infoDisplay);
                    ThreadPool.QueueUserWorkItem(this.RunInstallUpdate, installStartWrapper);
            }
            catch (Exception ex)
            {
                FireUpdateFailedEvent(infoDisplay, ex);
                CareSuiteTracer<ApplicationUpdatePlugInController>.WriteError(ex, "InstallUpdate");
            }
        }

        /// <summary>
        /// Pool-thread body of an install. It resets the display's check command, stamps the
        /// follow-up application name on the update info, then asks the install service to install
        /// the packet.
        /// </summary>
        private void RunInstallUpdate(object stateInfo)
        {
            ApplicationUpdateInfoDisplay applicationUpdateInfoDisplay = null;
            try
            {
                // Same naming rule as in RunStartDownload: a pool thread keeps any name it already
                // has.
                if (Thread.CurrentThread.Name == null)
                {
                    Thread.CurrentThread.Name = "StartInstallationThread";
                }
                var installStartWrapper = stateInfo as InstallStartWrapper;
                if (installStartWrapper != null)
                {
                    applicationUpdateInfoDisplay = installStartWrapper.StatusReceiver as ApplicationUpdateInfoDisplay;
                    applicationUpdateInfoDisplay.InitializeCheckForUpdatesCommand();
                    if (installStartWrapper.UpdateInfo == null)
                    {
                        CareSuiteTracer<ApplicationUpdatePlugInController>.WriteWarning("InstallStartWrapper.UpdateInfo is null, cannot run installation", "RunInstallUpdate");
                        return;
                    }
                    // A null ApplicationNameUpdateRunner becomes an empty string, which stands for
                    // launching the updated application itself after the install.
                    installStartWrapper.UpdateInfo.ApplicationNameToRunAfterUpdate = ApplicationNameUpdateRunner != null ? ApplicationNameUpdateRunner : string.Empty;
                    if(this.applicationInstallService == null)
                    {
                        CareSuiteTracer<ApplicationUpdatePlugInController>.WriteWarning("applicationInstallService is null, cannot run installation", "RunInstallUpdate");
                        return;
                    }
                    // Completion or failure comes back through the install service's events, which
                    // the constructor subscribed to.
                    this.applicationInstallService.InstallPacket(installStartWrapper.UpdateInfo, installStartWrapper.StatusReceiver);
                }
            }
            catch (Exception ex)
            {
                FireUpdateFailedEvent(applicationUpdateInfoDisplay, ex);
                CareSuiteTracer<ApplicationUpdatePlugInController>.WriteError(ex, "RunInstallUpdate");
            }
        }

        /// <summary>
        /// Passes the install service's args through unchanged, but with this controller as the
        /// sender.
        /// </summary>
        private void OnInstallationFinished(object sender, InstallationEventArgs e)
        {
            if (this.installationFinished != null)
            {
                this.installationFinished(this, e);
            }
        }

        /// <summary>
        /// Queues the temp-directory cleanup and the check as separate work items. Both take
        /// syncObject, so they never run at the same time.
        /// </summary>
        internal void OnCheckForUpdatesStarted(object sender, UpdateUserOperationsEventArgs e)
        {
            ApplicationUpdateInfoDisplay applicationUpdateInfoDisplay = sender as ApplicationUpdateInfoDisplay;
            if (applicationUpdateInfoDisplay != null)
            {
                var updateStartWrapper = new UpdateStartWrapper(this, e.ApplicationUpdateInfo, applicationUpdateInfoDisplay);

                ThreadPool.QueueUserWorkItem(this.DeleteTempDirectory, updateStartWrapper);
                ThreadPool.QueueUserWorkItem(this.CheckForUpdate, updateStartWrapper);
            }
        }

        /// <summary>
        /// Unsubscribes before starting the download, so a later check finishing on the same
        /// display does not start another download unless the handler is attached again.
        /// </summary>
        internal void OnCheckForUpdatesFinished(object sender, UpdateUserOperationsEventArgs e)
        {
            ApplicationUpdateInfoDisplay applicationUpdateInfoDisplay = sender as ApplicationUpdateInfoDisplay;
            if (applicationUpdateInfoDisplay != null)
            {
                applicationUpdateInfoDisplay.CheckForUpdateFinished -= this.OnCheckForUpdatesFinished;
                applicationUpdateInfoDisplay.DownloadUpdate();
            }
        }
        /// <summary>
        /// Same pattern as OnCheckForUpdatesFinished: it detaches itself, then moves on to the
        /// install step.
        /// </summary>
        internal void OnDownloadFinished(object sender, UpdateUserOperationsEventArgs e)
        {
            ApplicationUpdateInfoDisplay applicationUpdateInfoDisplay = sender as ApplicationUpdateInfoDisplay;
            if (applicationUpdateInfoDisplay != null)
            {
                applicationUpdateInfoDisplay.DownloadFinished-=this.OnDownloadFinished;
                this.InstallUpdate(e.ApplicationUpdateInfo, applicationUpdateInfoDisplay);
            }
        }

        /// <summary>
        /// Shows a modal login dialog listing the update's user groups as servers. The FormClosing
        /// handler checks the entered credentials before the dialog may close, and afterwards the
        /// display is told whether credentials were stored.
        /// </summary>
        internal void LoginStarted(object sender, UpdateUserOperationsEventArgs e)
        {
            // Copies the user-group list into the array the login dialog constructor takes; an
            // empty list gives an empty array.
            ServerConfiguration[] servers
                = new ServerConfiguration[e.ApplicationUpdateInfo.UserGroups.Count];
            for (int index = 0; index < e.ApplicationUpdateInfo.UserGroups.Count; index++)
            {
                servers[index] = e.ApplicationUpdateInfo.UserGroups[index];
            }
            var loginDialog = new CareSuiteLoginDialog(
                servers,
                string.Empty,
                string.Empty,
                "Application Launcher",
                Res.ApplicationIcon);

            // Runs on every close attempt. Only an OK result is checked; any other result closes
            // the dialog at once. The dialog is disabled while credentials are checked and enabled
            // again whenever the close is cancelled.
            FormClosingEventHandler formClosing = delegate(object sender1, FormClosingEventArgs args)
                {
                    loginDialog.Enabled = false;

                    if (DialogResult.OK == loginDialog.DialogResult)
                    {
                        try
                        {
                            loginDialog.ErrorFieldVisible = false;

                            // With no server selected, the close is cancelled and the dialog stays
                            // open for the user to choose one.
                            if (loginDialog.SelectedServerConfiguration == null)
                            {
                                loginDialog.Enabled = true;
                                args.Cancel = true;
                                return;
                            }
                            LoginInfo loginInfo = loginDialog.GetLoginInfo();
                            // Any exception from this call counts as a failed login; the catch
                            // keeps the dialog open with an error text.
                            userCredentialManager.CheckAndAddCredentials(
                                loginInfo.UserName, 
                                loginInfo.Password, 
                                loginInfo.ServerConfiguration, 
                                e.ApplicationUpdateInfo.ApplicationInfo.FriendlyName,
                                e.ApplicationUpdateInfo.ApplicationInfo.Version,
                                e.ApplicationUpdateInfo.ApplicationId,
                                loginDialog.RememberCredentiials,
                                userCredentialManager.GetProxy());
                        }
                        catch (System.Exception ex)
                        {
                            string[] translatedMessages = CareSuiteLoginDialog.TranslateLoginException(ex);
                            // The translated array must have at least two entries; the second is
                            // the text shown in the error field.
                            loginDialog.ErrorFieldText = translatedMessages[1];
                            loginDialog.ErrorFieldVisible = true;
                            loginDialog.Enabled = true;
                            args.Cancel = true;
                        }
                    }
                };

            loginDialog.SelectedServerConfigurationChanged += this.LoginDialogSelectedServerConfigurationChanged;
            loginDialog.FormClosing += formClosing;
            // Called once by hand so the credential fields are filled for the server already
            // selected when the dialog opens, before any change event fires.
            this.LoginDialogSelectedServerConfigurationChanged(loginDialog, System.EventArgs.Empty);
            loginDialog.Text = "Login to " + e.ApplicationUpdateInfo.ApplicationInfo.InstallationPackageFriendlyName;
            loginDialog.ShowDialog();
            // Removes both handlers after the modal dialog returns, so the dialog no longer refers
            // to this controller.
            loginDialog.FormClosing -= formClosing;
            loginDialog.SelectedServerConfigurationChanged -= this.LoginDialogSelectedServerConfigurationChanged;

            ApplicationUpdateInfoDisplay applicationUpdateInfoDisplay = sender as ApplicationUpdateInfoDisplay;
            if (applicationUpdateInfoDisplay != null)
            {
                // OK can only be the final result when the credential check in the closing handler
                // did not cancel the close.
                applicationUpdateInfoDisplay.CredentialsStored = DialogResult.OK == loginDialog.DialogResult;
            }
            loginDialog.Dispose();
        }

        /// <summary>
        /// Takes the first user group whose name matches userGroup ignoring case (for example
        /// "emea" matches "EMEA") and returns whether a saved cookie could be read and saved for it
        /// under appId. Returns false when no group matches.
        /// </summary>
        internal bool CheckSavedCredentials(ApplicationUpdateInfoDisplay appUpdateDisplay, int appId, string userGroup)
        {
            foreach (ServerConfiguration server in appUpdateDisplay.ApplicationUpdateInfo.UserGroups)
            {
                if (string.Compare(server.Name, userGroup, System.StringComparison.OrdinalIgnoreCase) == 0)
                {
                    return userCredentialManager.ReadCookieAndSave(server, appId) != null;
                }
            }
            return false;
        }

        /// <summary>
        /// Fills the dialog with the saved login and password for the newly selected server, or
        /// clears both fields when none is saved. A null selection leaves the fields as they are.
        /// </summary>
        private void LoginDialogSelectedServerConfigurationChanged(object sender, System.EventArgs e)
        {
            CareSuiteLoginDialog caresuiteloginDialog = sender as CareSuiteLoginDialog;
            if (caresuiteloginDialog != null)
            {
                if (caresuiteloginDialog.SelectedServerConfiguration == null)
                {
                    return;
                }
                UserCredential credential = this.userCredentialManager.ReadCookie(caresuiteloginDialog.SelectedServerConfiguration);
                if (credential != null)
                {
                    caresuiteloginDialog.SetCredentials(credential.Login, credential.Password);
                }
                else
                {
                    caresuiteloginDialog.SetCredentials(string.Empty, string.Empty);
                }
            }
        }

        /// <summary>
        /// Pool-thread body of a check. Under syncObject it asks the update service to check, tells
        /// the display, and raises UpdateFound when the status is OutOfDate. A failure detaches the
        /// chain handlers and raises InstallationFailed.
        /// </summary>
        private void CheckForUpdate(object state)
        {
            var updateStartWrapper = state as UpdateStartWrapper;
            if (updateStartWrapper != null)
            {
                // The lock is held for the whole check, including the display callbacks and the
                // UpdateFound subscribers.
                lock (syncObject)
                {
                    ApplicationUpdateInfoDisplay statusReceiver = updateStartWrapper.StatusReceiver as ApplicationUpdateInfoDisplay;
                    try
                    {
                        this.applicationUpdateService.CheckForUpdates(updateStartWrapper.UpdateInfo, userCredentialManager.GetCredentials(updateStartWrapper.UpdateInfo.ApplicationId));
                        if (statusReceiver != null)
                        {
                            statusReceiver.CheckForUpdateCompleted(updateStartWrapper.UpdateInfo);

                            // Reads the status from the display's update info after
                            // CheckForUpdateCompleted has run, not from the wrapper's copy.
                            if (statusReceiver.ApplicationUpdateInfo.UpdateStatus == UpdateStatus.OutOfDate)
                            {
                                this.updateFound(this, new UpdateUserOperationsEventArgs(statusReceiver.ApplicationUpdateInfo));
                            }
                        }
                    }
                    catch(System.Exception ex)
                    {
                        CareSuiteTracer<ApplicationUpdatePlugInController>.WriteError(ex, "CheckForUpdate");
                        if (statusReceiver != null)
                        {
                            // Stops the automatic move to download and install after a failed
                            // check.
                            statusReceiver.CheckForUpdateFinished -= this.OnCheckForUpdatesFinished;
                            statusReceiver.DownloadFinished -= this.OnDownloadFinished;
                        }
                        // The subscriber shows the failure on the display.
                        if (this.installationFailed != null)
                        {
                            UpdateFailedEventArgs ufae = new UpdateFailedEventArgs(updateStartWrapper.StatusReceiver as ApplicationUpdateInfoDisplay, ex);
                            this.installationFailed(this, ufae);
                        }
                        
                    }
                }
            }
        }

        /// <summary>
        /// Clears the update service's temp directory for this update under the shared lock, so it
        /// never overlaps a check or a download's cancel-flag update.
        /// </summary>
        private void DeleteTempDirectory(object state)
        {
            var updateStartWrapper = state as UpdateStartWrapper;
            if (updateStartWrapper != null)
            {
                lock (syncObject)
                {
                    // Runs on a pool thread, where an unhandled exception would end the process;
                    // a failure is only logged, the check reports its own.
                    try
                    {
                        this.applicationUpdateService.DeleteTempDirectory(updateStartWrapper.UpdateInfo, userCredentialManager.GetCredentials(updateStartWrapper.UpdateInfo.ApplicationId));
                    }
                    catch (Exception ex)
                    {
                        CareSuiteTracer<ApplicationUpdatePlugInController>.WriteError(ex, "DeleteTempDirectory");
                    }
                }
            }
        }

        /// <summary>
        /// Passes a null display because the install service's event args carry only the exception.
        /// Exceptions thrown by subscribers are logged rather than passed back to the install
        /// service.
        /// </summary>
        private void OnInstallationFailed(object sender, InstallationFailedEventArgs e)
        {
            try
            {
                if (this.installationFailed != null)
                {
                    this.installationFailed(this, new UpdateFailedEventArgs(null, e.Exception));
                }
            }
            catch (Exception ex)
            {
                CareSuiteTracer<ApplicationUpdatePlugInController>.WriteError(ex, "OnInstallationFailed");
            }
        }

        /// <summary>
        /// True when the current OS user is an administrator or a system operator.
        /// </summary>
        internal bool IfUserCanInstall()
        {
            var currentUser = OsCurrentUser.Instance;
            return currentUser.IsAdministrator || currentUser.IsSystemOperator;
        }
    }
    /// <summary>
    /// Provides information when update is started.
    /// </summary>
    public sealed class UpdateUserOperationsEventArgs : System.EventArgs
    {
        /// <summary>
        /// Carries the update info the operation refers to; UI handlers and UpdateFound subscribers
        /// read it from here.
        /// </summary>
        public UpdateUserOperationsEventArgs(ApplicationUpdateInfo updateInfo)
        {
            this.ApplicationUpdateInfo = updateInfo;
        }

        public ApplicationUpdateInfo ApplicationUpdateInfo { get; private set; }
    }

    /// <summary>
    /// Wrapper class for thread function invocation.
    /// </summary>
    internal sealed class UpdateStartWrapper
    {
        /// <summary>
        /// Bundles the controller, the update info and the status receiver into the single state
        /// object that ThreadPool.QueueUserWorkItem passes to a work item.
        /// </summary>
        public UpdateStartWrapper(ApplicationUpdatePlugInController controller, ApplicationUpdateInfo updateInfo, IUpdateStatusNotifications statusReceiver)
        {
            this.Controller = controller;
            this.UpdateInfo = updateInfo;
            this.StatusReceiver = statusReceiver;
        }

        public ApplicationUpdatePlugInController Controller { get; private set; }
        public ApplicationUpdateInfo UpdateInfo { get; private set; }
        internal IUpdateStatusNotifications StatusReceiver { get; private set; }
    }
    /// <summary>
    /// Install-side version of UpdateStartWrapper, holding an install status receiver.
    /// RunInstallUpdate casts that receiver to ApplicationUpdateInfoDisplay.
    /// </summary>
    internal sealed class InstallStartWrapper
    {
        public InstallStartWrapper(ApplicationUpdatePlugInController controller, ApplicationUpdateInfo updateInfo, IInstallStatusNotifications statusReceiver)
        {
            this.Controller = controller;
            this.UpdateInfo = updateInfo;
            this.StatusReceiver = statusReceiver;
        }

        public ApplicationUpdatePlugInController Controller { get; private set; }
        public ApplicationUpdateInfo UpdateInfo { get; private set; }
        internal IInstallStatusNotifications StatusReceiver { get; private set; }
    }
}
