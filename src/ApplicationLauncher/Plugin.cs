namespace Nokia.CareSuite.ApplicationLauncher
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.Linq;
    using System.Windows.Forms;

    using Nokia.CareSuite.UserControls.ApplicationUpdate;
    using Nokia.CareSuite.WinForms.Extensions;
    using Nokia.CareSuite.WinForms;
    using Nokia.CareSuite.WinForms.Controls;
    using Nokia.CareSuite.WinForms.Forms;
    using Nokia.CareSuite.WinForms.Model;
    using Nokia.CareSuite.WinForms.Views;
    using Nokia.RD.PlugIn.Attributes;

    using Framework.Diagnostics;

    using Properties;

    /// <summary>
    /// An update plugin UI.
    /// </summary>
    [CareSuiteUI(
        "Nokia.CareSuite.Properties.Resources",
        NameResourceName = "ApplicationUpdatePlugInName",
        IconResourceName = "ApplicationUpdatePlugInIcon")]
    [PlugIn(
        Name = "ApplicationUpdatePlugIn",
        Description = "",
        MenuText = "",
        VisualStyle = PlugInVisualStyle.Fixed,
        CanAutoStart = false,
        Visibility = PlugInVisibility.Hidden,
        CreationMode = PlugInCreationMode.SingleInstance)]
    public sealed class ApplicationUpdatePlugInUI : UserControlView
    {
        #region Fields

        /// <summary>
        /// The ApplicationUpdatePlugIn controller.
        /// </summary>
        private ApplicationUpdatePlugInController controller;

        /// <summary>
        /// The dock window, which contains the ApplicationUpdatePlugInUI.
        /// </summary>
        private ApplicationLauncherMainframe applicationLauncherMainframe;

        /// <summary>
        /// The name of application that asks for the update will displayed in notification message
        /// </summary>
        private String applicationNameSendByInProcessMessage;

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// The root layout table.
        /// </summary>
        private TableLayoutPanel rootTable;

        /// <summary>
        /// The list of update displays.
        /// </summary>
        private UserControlList userControlList1;
        #endregion Fields 

        #region Constructors 

        /// <summary>
        /// Initializes a new instance of the ApplicationUpdatePlugInUI class.
        /// </summary>
        public ApplicationUpdatePlugInUI()
        {
            InitializeComponent();
            this.applicationNameSendByInProcessMessage = String.Empty;
        }

        #endregion Constructors 

        #region Methods 

        /// <summary>
        /// Initializes the ApplicationUpdatePlugInUI.
        /// </summary>
        /// <param name="applicationUpdatePlugInController">
        /// The ApplicationUpdatePlugIn controller.
        /// </param>
        /// <param name="applicationLauncherMainframe">
        /// The dock window, which contains this UI.
        /// </param>
        public void Initialize(ApplicationUpdatePlugInController applicationUpdatePlugInController, ApplicationLauncherMainframe applicationLauncherMainframe)
        {
            this.controller = applicationUpdatePlugInController;
            // The controller's update infos are prepared before the commands and displays are
            // built from them.
            this.controller.InitializeUpdates();
            this.applicationLauncherMainframe = applicationLauncherMainframe;
            // Handlers are attached once here; calling Initialize again would attach them a second
            // time.
            this.controller.SearchForUpdateStarted += this.SearchForUpdates;
            this.controller.InstallationFailed += OnInstallationFailed;
            this.InitializeCommands();
            this.SetApplicationUpdateInfoDisplaysToUi(applicationUpdatePlugInController.ApplicationUpdateInfos);
        }

        
        /// <summary>
        /// First item in UserControlList will be selected.
        /// </summary>
        public void SelectFirst()
        {
            // An empty list is left without a selection.
            if (this.userControlList1.Items.Count > 0)
            {
                this.userControlList1.Items[0].Control.Select();
            }
        }

        /// <summary>
        /// Handles a SearchForUpdateStarted event.
        /// </summary>
        /// <param name="sender">
        /// The event sender.
        /// </param>
        /// <param name="e">
        /// The event data.
        /// </param>
        private void SearchForUpdates(object sender, UpdateUserOperationsEventArgs e)
        {
            foreach(var item in userControlList1.Items)
            {
                ApplicationUpdateInfoDisplay display = item.Control as ApplicationUpdateInfoDisplay;
                // A display matches only when both the application id and the name agree, so two
                // entries with the same id but different names are told apart.
                if(display != null && display.ApplicationUpdateInfo.ApplicationId == e.ApplicationUpdateInfo.ApplicationId && display.ApplicationUpdateInfo.ApplicationName == e.ApplicationUpdateInfo.ApplicationName)
                {
                    // The launcher is switched to the update view before the check starts, so the
                    // user sees its progress.
                    this.applicationLauncherMainframe.SwitchApplicationToUpdateView(true);
                    display.CheckForUpdates();
                    // Only the first matching display is checked.
                    break;
                }
            }
        }

        /// <summary>
        /// Add one ApplicationUpdateInfoDisplay for each ApplicationInfo which can be updated.
        /// </summary>
        /// <param name="applicationUpdateInfos">
        /// List with all ApplicationUpdateInfos.
        /// </param>
        private void SetApplicationUpdateInfoDisplaysToUi(IEnumerable<ApplicationUpdateInfo> applicationUpdateInfos)
        {
            // The permission is read once, so every display built here shares the same install
            // rights until the list is rebuilt.
            bool adminUser = this.controller.IfUserCanInstall();
            foreach (ApplicationUpdateInfo info in applicationUpdateInfos)
            {
                // Applications that cannot be updated get no display, which keeps them out of
                // AnyUpdatesAvailable and FireApplicationUpdate as well.
                if (!info.Updateable)
                {
                    continue;
                }

                // Add ApplicatioUpdateInfoDisplay for each ApplicationInfo
                // which is updateable.
                ApplicationUpdateInfoDisplay display = new ApplicationUpdateInfoDisplay(info, !adminUser);
                display.TabStop = false;
                // Displays for users who cannot install are created restricted and have no
                // handlers, so their buttons do not reach the controller.
                if (adminUser)
                {
                    // assign operations to the events
                    display.CheckForUpdateStarted += this.controller.OnCheckForUpdatesStarted;
                    display.LoginStarted += this.controller.LoginStarted;
                    display.DownloadStarted += this.controller.DownloadStarted;
                    display.InstallStarted += this.controller.InstallationStarted;
                }

                UserControlListItem item = new UserControlListItem(display);
                this.userControlList1.Items.Add(item);
            }
        }

        /// <summary>
        /// Initializes all commands.
        /// </summary>
        private void InitializeCommands()
        {
            // Commands are registered for every application, including those that are not
            // updateable, and each command name is the command type followed by the application
            // id, for example "LoginCommand42".
            foreach(var info in controller.ApplicationUpdateInfos)
            {
                CommandRepository.AddCommand(new CheckForUpdatesCommand(info.ApplicationId.ToString()));
                CommandRepository.AddCommand(new LoginCommand(info.ApplicationId.ToString()));
                CommandRepository.AddCommand(new DownloadCommand(info.ApplicationId.ToString()));
                CommandRepository.AddCommand(new CancelCommand(info.ApplicationId.ToString()));
                CommandRepository.AddCommand(new ResumeCommand(info.ApplicationId.ToString()));
                CommandRepository.AddCommand(new InstallCommand(info.ApplicationId.ToString()));
            }
        }

        /// <summary>
        /// Gets the NSUPro ApplicationUpdateInfo, which can be updated.
        /// </summary>
        /// <param name="sender">
        /// The event sender, which should be the ApplicationUpdatePlugInController.
        /// </param>
        /// <returns>
        /// A ApplicationUpdateInfo object, which represents the NSUPro event, otherwise a null object.
        /// </returns>
        private ApplicationUpdateInfo GetNSUProUpdateApplicationInfo(object sender)
        {
            ApplicationUpdatePlugInController controller = sender as ApplicationUpdatePlugInController;
            if (controller == null)
            {
                return null;
            }

            foreach (ApplicationUpdateInfo info in controller.ApplicationUpdateInfos)
            {
                // The first info whose id equals the resource value is returned; null is returned
                // when none matches or the sender is not the controller.
                if (info.ApplicationInfo.ApplicationId.Equals(Resources.NsuProFiReID))
                {
                    return info;
                }
            }

            return null;
        }

        private void ShowUserInformationWhenUpdateFailed(object sender, UpdateFailedEventArgs args, string applicationName)
        {
            // The failure can be raised off the UI thread, and the dialog must be created and
            // shown on the thread that owns this control, so the call is marshalled back and the
            // original call returns.
            if (this.InvokeRequired)
            {
                MethodInvoker method = () => this.ShowUserInformationWhenUpdateFailed(sender, args, applicationName);
                this.Invoke(method);
                return;
            }
            // The exception message is appended after a space only when one exists, for example
            // "ErrorMessage Timeout", and the exception itself is passed on to the dialog only
            // when it is not null.
            string exceptionText = args != null && args.Exception != null ? " " + args.Exception.Message : string.Empty;

            string tryToStartText = string.Empty;
            // Without a name from a requesting application, the prompt names the application whose
            // update failed, taken from its display.
            if (string.IsNullOrEmpty(applicationName))
            {
                tryToStartText = string.Format(ApplicationUpdatePlugInUIResources.StartPreviousVersion, args.InfoDisplay.ApplicationUpdateInfo.ApplicationName);
            }
            else
            {
                tryToStartText = string.Format(ApplicationUpdatePlugInUIResources.StartPreviousVersion, applicationName);
            }
            string resultDescription = string.Format(
                "{0}\n\n{1}",
                ApplicationUpdatePlugInUIResources.ErrorMessage + exceptionText,
                tryToStartText);

            Exception exception = args != null && args.Exception != null ? args.Exception : null;

            using (ExceptionDialog ed = new ExceptionDialog(ApplicationUpdatePlugInUIResources.ErrorTitle, resultDescription, exception))
            {
                ed.ShowDialog();
            }
        }

        private void OnInstallationFailed(object sender, UpdateFailedEventArgs e)
        {
            try
            {
                ApplicationUpdateInfoDisplay display = e.InfoDisplay;
                if (display != null && display.ApplicationUpdateInfo.ApplicationInfo.ForceUpdate)
                {
                    // A failed mandatory update is reported to the user first, because ShowDialog
                    // blocks until the dialog is closed, so the previous version starts only after
                    // the user has read the error.
                    ShowUserInformationWhenUpdateFailed(sender, e, applicationNameSendByInProcessMessage);
                    e.InfoDisplay.InvokeUpdateStatus(UpdateStatus.ErrorInDownload, 0);
                    // An empty name means the update was started from this panel rather than by
                    // another application, so the previous version is launched without the
                    // requesting application's name.
                    if (String.IsNullOrEmpty(applicationNameSendByInProcessMessage))
                    {
                        controller.LaunchApplication(display.ApplicationUpdateInfo.ApplicationInfo, true);
                    }
                    else
                    {
                        controller.LaunchApplication(display.ApplicationUpdateInfo.ApplicationInfo, true, applicationNameSendByInProcessMessage);
                        // The requester's name is cleared once it has been used, so a later
                        // failure of an update started from this panel does not report or launch
                        // under that name.
                        applicationNameSendByInProcessMessage = String.Empty;
                    }
                }
                else if (e.Exception != null)
                {
                    e.InfoDisplay.InvokeUpdateStatus(UpdateStatus.ErrorInDownload, 0);
                }

            }
            catch (Exception ex)
            {
                CareSuiteTracer<ApplicationUpdatePlugInUI>.WriteError(ex, "An error occured while handing the UpdateFailed event.");
            }

        }

        /// <summary>
        /// Checks if updates for applications are available.
        /// </summary>
        /// <param name="applicationId">
        /// The application id.
        /// </param>
        /// <returns>
        /// Always false.
        /// </returns>
        public bool UpdatesAvailable(string applicationId)
        {
            // This always returns false, whatever id is given.
            return false;
        }

        /// <summary>
        /// Gets a value indicating whether updates for applications are available.
        /// </summary>
        /// <returns>
        /// True, if at least one update in the list is available, otherwise false.
        /// </returns>
        public bool AnyUpdatesAvailable()
        {
            // This counts displays rather than pending updates, so any updateable application
            // makes it return true.
            return this.userControlList1.Items.Count > 0;
        }

        /// <summary>
        /// Adapts all view elements.
        /// </summary>
        /// <param name="activeDisplay">
        /// The ApplicationUpdateInfoDisplay which startet action.
        /// </param>
        /// <param name="stateChangedToStarted">
        /// True if action was started, otherwise false.
        /// </param>
        private void AdaptUpdateInfoDisplays(
            ApplicationUpdateInfoDisplay activeDisplay,
            bool stateChangedToStarted)
        {
            // enable or disable all buttons, except "activeDisplay".
            foreach (UserControlListItem listItem in this.userControlList1.Items)
            {
                ApplicationUpdateInfoDisplay display = listItem.Control as ApplicationUpdateInfoDisplay;
                // Every other display has its start or cancel button turned off while an action
                // runs and turned back on when it ends; the active display is left alone.
                if (display != null && display != activeDisplay)
                {
                    display.EnableStartOrCancel(!stateChangedToStarted);
                }
            }
        }

        /// <summary>
        /// Dispose managed resources.
        /// </summary>
        /// <param name="disposing">
        /// Indicates whether managed resources should be disposed.
        /// </param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Fire update via Incoming Messages.
        /// </summary>
        /// <param name="applicationId">AppId of Application which updates should be fired.</param>
        /// <param name="applicationName">Name of Application which updates should be fired.</param>
        /// <param name="userGroup">User group of application FWR_ENGINEERING or SWTR_ENGINEERING</param>
        public void FireApplicationUpdate(int applicationId, string applicationName, string userGroup)
        {
            // The name is stored before the search, so it stays set even when no matching display
            // is found and the exception below is thrown; a later failure of a mandatory update
            // then uses it.
            this.applicationNameSendByInProcessMessage = applicationName;
            bool found = false;
            ApplicationUpdateInfoDisplay display = null;
            foreach (UserControlListItem item in this.userControlList1.Items)
            {
                display = item.Control as ApplicationUpdateInfoDisplay;
                if (display != null && display.ApplicationUpdateInfo.ApplicationId == applicationId)
                {
                    found = true;
                    break;
                }
            }

            if (found)
            {
                // Nothing happens for a display that is locked or shown to a restricted user, and
                // the caller is not told.
                if (!display.UpdateLock && !display.RestrictedUser)
                {
                    // Handlers left from an earlier request are detached first, so each finish
                    // event reaches the controller once.
                    display.CheckForUpdateFinished -= this.controller.OnCheckForUpdatesFinished;
                    display.DownloadFinished -= this.controller.OnDownloadFinished;
                    display.CheckForUpdateFinished += this.controller.OnCheckForUpdatesFinished;
                    display.DownloadFinished += this.controller.OnDownloadFinished;
                    this.controller.ApplicationNameUpdateRunner = applicationName;
                    if (display.ApplicationUpdateInfo.AuthenticationRequired)
                    {
                        // When saved credentials are not accepted, the user is asked to log in and
                        // the update check is not started from here.
                        if (!this.controller.CheckSavedCredentials(display, applicationId, userGroup))
                        {
                            display.LoginToApplication();
                            return;
                        }
                    }

                    display.CheckForUpdates();

                }
            }
            else
            {
                // Only an application id that has no display in the list is rejected; that
                // includes applications whose info is not updateable, because they never get a
                // display.
                throw new ApplicationException(ApplicationUpdatePlugInUIResources.AppUpdateInfoCannotBeFound);
            }


        }

        /// <summary>
        /// Required method for Designer support.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ApplicationUpdatePlugInUI));
            this.rootTable = new TableLayoutPanel();
            this.userControlList1 = new UserControlList();
            this.rootTable.SuspendLayout();
            this.SuspendLayout();
            // 
            // rootTable
            // 
            this.rootTable.BackColor = Color.WhiteSmoke;
            resources.ApplyResources(this.rootTable, "rootTable");
            this.rootTable.Controls.Add(this.userControlList1, 0, 0);
            this.rootTable.Name = "rootTable";
            this.rootTable.TabStop = false;
            // 
            // userControlList1
            // 
            resources.ApplyResources(this.userControlList1, "userControlList1");
            this.userControlList1.BackColor = Color.White;
            this.userControlList1.Name = "userControlList1";
            this.userControlList1.TabStop = false;
            // 
            // ApplicationUpdatePlugInUI
            // 
            this.AutoScaleMode = AutoScaleMode.None;
            resources.ApplyResources(this, "$this");
            this.BackColor = Color.WhiteSmoke;
            this.Controls.Add(this.rootTable);
            this.MinimumSize = new Size(200, 200);
            this.Name = "ApplicationUpdatePlugInUI";
            this.rootTable.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion Methods 
    }

    #region Commands
    /// <summary>
    /// A command for invoking a check for Updates method.
    /// </summary>
    public class CheckForUpdatesCommand : Command
    {
        #region Constructors (1) 

        /// <summary>
        /// Initializes a new instance of the CheckForUpdatesCommand class.
        /// </summary>
        /// <param name="id">
        /// The id.
        /// </param>
        public CheckForUpdatesCommand(string id)
            : base("CheckForUpdatesCommand" + id, false)
        { }

        #endregion Constructors 
    }

    /// <summary>
    /// A command for invoking a login method.
    /// </summary>
    public class LoginCommand : Command
    {
        #region Constructors (1) 

        /// <summary>
        /// Initializes a new instance of the LoginCommand class.
        /// </summary>
        /// <param name="id">
        /// The id.
        /// </param>
        public LoginCommand(string id)
            : base("LoginCommand" + id, false)
        { }

        #endregion Constructors 
    }

    /// <summary>
    /// A command for invoking a download method.
    /// </summary>
    public class DownloadCommand : Command
    {
        #region Constructors (1) 

        /// <summary>
        /// Initializes a new instance of the DownloadCommand class.
        /// </summary>
        /// <param name="id">
        /// The id.
        /// </param>
        public DownloadCommand(string id)
            : base("DownloadCommand" + id, false)
        { }

        #endregion Constructors 
    }

    /// <summary>
    /// A command for invoking a cancel Download method.
    /// </summary>
    public class CancelCommand : Command
    {
        #region Constructors (1) 

        /// <summary>
        /// Initializes a new instance of the CancelCommand class.
        /// </summary>
        /// <param name="id">
        /// The id.
        /// </param>
        public CancelCommand(string id)
            : base("CancelCommand" + id, false)
        { }

        #endregion Constructors 
    }

    /// <summary>
    /// A command for invoking a Resume Download method.
    /// </summary>
    public class ResumeCommand : Command
    {
        #region Constructors (1) 

        /// <summary>
        /// Initializes a new instance of the ResumeCommand class.
        /// </summary>
        /// <param name="id">
        /// The id.
        /// </param>
        public ResumeCommand(string id) : base("ResumeCommand" + id, false)
        { }

        #endregion Constructors 
    }

    /// <summary>
    /// A command for invoking a Install Method.
    /// </summary>
    public class InstallCommand : Command
    {
        #region Constructors (1) 

        /// <summary>
        /// Initializes a new instance of the InstallCommand class.
        /// </summary>
        /// <param name="id">
        /// The id.
        /// </param>
        public InstallCommand(string id) : base("InstallCommand" + id, false)
        { }

        #endregion Constructors 
    }
    #endregion
}
