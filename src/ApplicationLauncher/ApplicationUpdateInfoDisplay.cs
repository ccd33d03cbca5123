using System;
using System.ComponentModel;
using System.Windows.Forms;
using Nokia.CareSuite.Framework.Diagnostics;
using Nokia.CareSuite.WinForms.Views;
using Nokia.Enterprise.Repository;
using Nokia.Enterprise.Repository.InstallationPackets;

using Nokia.CareSuite.Properties;
using Nokia.CareSuite.UserControls.ApplicationLaunch;
using Nokia.CareSuite.UserControls.ApplicationUpdate;

namespace Nokia.CareSuite.ApplicationLauncher
{
    /// <summary>
    /// User control view, that is used in the update information list in the Updates category
    /// view. It shows the update state of one application and offers the next update action on
    /// its action button.
    /// </summary>
    public sealed partial class ApplicationUpdateInfoDisplay : UserControlView, IUpdateStatusNotifications, IInstallStatusNotifications
    {
        #region Member variables

        /// <summary>
        /// The texts of the action button and of the version and status details.
        /// </summary>
        private static readonly ComponentResourceManager texts = new ComponentResourceManager(typeof(ApplicationUpdateInfoDisplay));

        private CommandBinder commandBinder;

        /// <summary>
        /// The names of the commands that ApplicationUpdatePlugInUI registered for this
        /// application.
        /// </summary>
        private readonly string checkForUpdatesCommandName;
        private readonly string loginCommandName;
        private readonly string downloadCommandName;
        private readonly string cancelCommandName;
        private readonly string resumeCommandName;
        private readonly string installCommandName;

        /// <summary>
        /// The command the action button runs.
        /// </summary>
        private string currentCommandName;

        /// <summary>
        /// Set by the Cancel command; the next download progress notification stops the download.
        /// </summary>
        private volatile bool cancelRequested;

        /// <summary>
        /// Set when the repository reported the download cancelled, so the DownloadCompleted that
        /// follows is ignored.
        /// </summary>
        private volatile bool downloadCancelled;

        /// <summary>
        /// The last download percentage shown, so that only changes are sent to the UI thread.
        /// </summary>
        private int lastDownloadPercentage;

        #endregion

        #region De-/constructors

        /// <summary>
        /// Creates the display of an application's update state.
        /// </summary>
        /// <param name="info">The update information of the application.</param>
        /// <param name="restrictedUser">True if the user may not install updates; the display
        /// then offers no action.</param>
        /// <exception cref="ArgumentNullException">Thrown if info is null.</exception>
        public ApplicationUpdateInfoDisplay(ApplicationUpdateInfo info, bool restrictedUser)
        {
            InitializeComponent();

            if (info == null)
            {
                throw new ArgumentNullException(Resources.ApplicationUpdateInfoCannotBeNull);
            }

            this.ApplicationUpdateInfo = info;
            this.RestrictedUser = restrictedUser;

            string id = info.ApplicationId.ToString();
            this.checkForUpdatesCommandName = new CheckForUpdatesCommand(id).Name;
            this.loginCommandName = new LoginCommand(id).Name;
            this.downloadCommandName = new DownloadCommand(id).Name;
            this.cancelCommandName = new CancelCommand(id).Name;
            this.resumeCommandName = new ResumeCommand(id).Name;
            this.installCommandName = new InstallCommand(id).Name;

            SetApplicationUpdateInfoToUi();

            InitializeCommands();
        }

        #endregion

        #region Events

        /// <summary>
        /// Raised on the UI thread when a check for updates starts.
        /// </summary>
        public event EventHandler<UpdateUserOperationsEventArgs> CheckForUpdateStarted;

        /// <summary>
        /// Raised on the UI thread when the user is to log in; a handler sets CredentialsStored
        /// before it returns.
        /// </summary>
        public event EventHandler<UpdateUserOperationsEventArgs> LoginStarted;

        /// <summary>
        /// Raised on the UI thread when the download of a newer version starts.
        /// </summary>
        public event EventHandler<UpdateUserOperationsEventArgs> DownloadStarted;

        /// <summary>
        /// Raised on the UI thread when the installation of the downloaded update starts.
        /// </summary>
        public event EventHandler<UpdateUserOperationsEventArgs> InstallStarted;

        /// <summary>
        /// Raised on the UI thread once the result of a check is shown.
        /// </summary>
        public event EventHandler<UpdateUserOperationsEventArgs> CheckForUpdateFinished;

        /// <summary>
        /// Raised on the UI thread once a finished download is shown; not raised after a cancel.
        /// </summary>
        public event EventHandler<UpdateUserOperationsEventArgs> DownloadFinished;

        #endregion

        #region Public properties

        /// <summary>
        /// The update information that was passed in the constructor.
        /// </summary>
        public ApplicationUpdateInfo ApplicationUpdateInfo { get; private set; }

        /// <summary>
        /// True while a check, download or installation runs.
        /// </summary>
        public bool UpdateLock { get; private set; }

        /// <summary>
        /// True if the user may not install updates.
        /// </summary>
        public bool RestrictedUser { get; private set; }

        /// <summary>
        /// True once the user has logged in for this application.
        /// </summary>
        public bool CredentialsStored { get; set; }

        #endregion

        #region Public methods

        /// <summary>
        /// Starts a check for updates, unless an operation runs.
        /// </summary>
        public void CheckForUpdates()
        {
            if (this.UpdateLock || this.RestrictedUser)
            {
                return;
            }

            this.UpdateLock = true;
            this.btnAction.Enabled = false;
            this.progressBar.Visible = false;
            this.lblUpdateStatus.Text = ApplicationUpdatePlugInUIResources.CheckingForUpdates;
            RaiseEvent(this.CheckForUpdateStarted);
        }

        /// <summary>
        /// Lets the user log in; once the credentials are stored, checks for updates.
        /// </summary>
        public void LoginToApplication()
        {
            if (this.UpdateLock || this.RestrictedUser)
            {
                return;
            }

            // The handler shows the login dialog modally and sets CredentialsStored before it
            // returns.
            RaiseEvent(this.LoginStarted);
            if (this.CredentialsStored)
            {
                InitializeCheckForUpdatesCommand();
                CheckForUpdates();
            }
        }

        /// <summary>
        /// Starts the download of the update, if the last check found a newer version.
        /// </summary>
        public void DownloadUpdate()
        {
            if (this.UpdateLock || this.ApplicationUpdateInfo.UpdateStatus != UpdateStatus.OutOfDate)
            {
                return;
            }

            this.cancelRequested = false;
            this.downloadCancelled = false;
            this.lastDownloadPercentage = 0;
            SetUpdateStatusToUi(UpdateStatus.Downloading, 0, null);
            RaiseEvent(this.DownloadStarted);
        }

        /// <summary>
        /// Makes the action button check for updates again, or ask for a login first where the
        /// user groups need one and none was given. Can be called from any thread.
        /// </summary>
        public void InitializeCheckForUpdatesCommand()
        {
            if (this.InvokeRequired)
            {
                this.BeginInvoke(new MethodInvoker(this.InitializeCheckForUpdatesCommand));
                return;
            }

            if (this.ApplicationUpdateInfo.AuthenticationRequired && !this.CredentialsStored)
            {
                SetCommand(this.loginCommandName, "LoginText");
            }
            else
            {
                SetCommand(this.checkForUpdatesCommandName, "CheckForUpdatesText");
            }
        }

        /// <summary>
        /// Shows the result of a check for updates and raises CheckForUpdateFinished. Called from
        /// a worker thread.
        /// </summary>
        /// <param name="info">The checked update information.</param>
        public void CheckForUpdateCompleted(ApplicationUpdateInfo info)
        {
            if (this.InvokeRequired)
            {
                this.BeginInvoke(new MethodInvoker(() => this.CheckForUpdateCompleted(info)));
                return;
            }

            SetUpdateStatusToUi(info.UpdateStatus, 0, null);
            RaiseEvent(this.CheckForUpdateFinished);
        }

        /// <summary>
        /// Shows a finished download and raises DownloadFinished; ignored after a cancel. Called
        /// from a worker thread.
        /// </summary>
        /// <param name="info">The update information of the downloaded packet.</param>
        public void DownloadCompleted(ApplicationUpdateInfo info)
        {
            if (this.downloadCancelled)
            {
                return;
            }

            if (this.InvokeRequired)
            {
                this.BeginInvoke(new MethodInvoker(() => this.DownloadCompleted(info)));
                return;
            }

            SetUpdateStatusToUi(UpdateStatus.Downloaded, this.progressBar.Value, null);
            RaiseEvent(this.DownloadFinished);
        }

        /// <summary>
        /// Shows the status and the progress. Can be called from any thread.
        /// </summary>
        /// <param name="status">The status to show.</param>
        /// <param name="progressPercentage">The progress in percent.</param>
        public void InvokeUpdateStatus(UpdateStatus status, int progressPercentage)
        {
            if (this.InvokeRequired)
            {
                this.BeginInvoke(new OnInstallationStatusToUiHandler(this.InvokeUpdateStatus), status, progressPercentage);
                return;
            }

            SetUpdateStatusToUi(status, progressPercentage, null);
        }

        /// <summary>
        /// Enables or disables the action button. Can be called from any thread.
        /// </summary>
        /// <param name="enable">True to enable the button.</param>
        public void EnableStartOrCancel(bool enable)
        {
            if (this.InvokeRequired)
            {
                this.BeginInvoke(new OnEnableStatusToUiHandler(this.EnableStartOrCancel), enable);
                return;
            }

            this.btnAction.Enabled = enable && !this.RestrictedUser;
        }

        #endregion

        #region IUpdateStatusNotifications

        /// <summary>
        /// Shows that the download started.
        /// </summary>
        public void OnInstallationPacketDownloadStarted(object sender, InstallationPacketDownloadStartedEventArgs e)
        {
            InvokeUpdateStatus(UpdateStatus.Downloading, 0);
        }

        /// <summary>
        /// Shows the download progress, or stops the download when the user cancelled it.
        /// </summary>
        public void OnDownloadProgress(object sender, DownloadProgressEventArgs e)
        {
            if (this.cancelRequested)
            {
                e.Cancel = true;
                return;
            }

            // A chunk rarely moves the percentage, so only changes are sent to the UI thread.
            if (e.ProgressPercentage != this.lastDownloadPercentage)
            {
                this.lastDownloadPercentage = e.ProgressPercentage;
                InvokeUpdateStatus(UpdateStatus.Downloading, e.ProgressPercentage);
            }
        }

        /// <summary>
        /// Logs the end of the download; DownloadCompleted shows it.
        /// </summary>
        public void OnInstallationPacketDownloadCompleted(object sender, InstallationPacketDownloadCompletedEventArgs e)
        {
            CareSuiteTracer<ApplicationUpdateInfoDisplay>.WriteInformation("Installation packet downloaded.");
        }

        /// <summary>
        /// Shows the cancelled download, which the Resume command downloads again.
        /// </summary>
        public void OnFileDownloadCanceled(object sender, FileDownloadCompletedEventArgs e)
        {
            this.downloadCancelled = true;
            InvokeUpdateStatus(UpdateStatus.Cancelled, 0);
        }

        /// <summary>
        /// Shows the failed download.
        /// </summary>
        public void OnInstallationPacketDownloadFailed(object sender, DownloadFailedEventArgs e)
        {
            CareSuiteTracer<ApplicationUpdateInfoDisplay>.WriteError(e.Exception, "The download of the update failed.");
            InvokeUpdateStatus(UpdateStatus.ErrorInDownload, 0);
        }

        #endregion

        #region IInstallStatusNotifications

        /// <summary>
        /// Shows that the installation started.
        /// </summary>
        public void OnInstallationStarted(object sender, InstallationEventArgs e)
        {
            InvokeUpdateStatus(UpdateStatus.Installing, 0);
        }

        /// <summary>
        /// Shows the installation progress; a warning that asks for a restart of the installation
        /// is shown with the Install command offered again.
        /// </summary>
        public void OnInstallationProgress(object sender, InstallationProgressEventArgs e)
        {
            if (this.InvokeRequired)
            {
                this.BeginInvoke(new MethodInvoker(() => this.OnInstallationProgress(sender, e)));
                return;
            }

            if (e.Restart)
            {
                SetUpdateStatusToUi(UpdateStatus.Downloaded, 0, null);
                // The status line has room for one line of the message.
                lblUpdateStatus.Text = string.Format(texts.GetString("StatusWithDetailText"), ApplicationUpdatePlugInUIResources.ErrorWarning, e.Message.Replace('\n', ' '));
                return;
            }

            SetUpdateStatusToUi(UpdateStatus.Installing, e.Total > 0 ? (int)(e.SoFar * 100L / e.Total) : 0, null);
        }

        /// <summary>
        /// Shows the finished installation.
        /// </summary>
        public void OnInstallationFinished(object sender, InstallationEventArgs e)
        {
            InvokeUpdateStatus(UpdateStatus.Installed, 100);
        }

        /// <summary>
        /// Shows the failed installation with the installer's message.
        /// </summary>
        public void OnInstallationFailed(object sender, InstallationFailedEventArgs e)
        {
            if (this.InvokeRequired)
            {
                this.BeginInvoke(new MethodInvoker(() => this.OnInstallationFailed(sender, e)));
                return;
            }

            SetUpdateStatusToUi(UpdateStatus.ErrorInInstall, 0, e.Message);
        }

        #endregion

        #region Event handlers

        /// <summary>
        /// Runs the current command.
        /// </summary>
        private void OnActionButtonClick(object sender, EventArgs e)
        {
            try
            {
                CommandRepository.GetCommand(this.currentCommandName).Execute();
            }
            catch (System.Exception ex)
            {
                CareSuiteTracer<ApplicationUpdateInfoDisplay>.WriteError(ex, "An error occured when running the command '{0}'.", this.currentCommandName);
            }
        }

        /// <summary>
        /// Change selection state to selected when our child controls receive focus
        /// </summary>
        /// <param name="e">For details, see the MSDN documentation for <see cref="System.Windows.Forms.Control"></see>.</param>
        protected override void OnEnter(EventArgs e)
        {
            tblRoot.Selected = true;
            base.OnEnter(e);
        }

        /// <summary>
        /// Change selection state to non-selected when our child controls lost focus
        /// </summary>
        /// <param name="e">For details, see the MSDN documentation for <see cref="System.Windows.Forms.Control"></see>.</param>
        protected override void OnLeave(EventArgs e)
        {
            tblRoot.Selected = false;
            base.OnLeave(e);
        }

        #endregion

        #region Private methods

        private void InitializeCommands()
        {
            commandBinder = new CommandBinder(this);
            commandBinder.Name = "Application Launcher Application Update Command Binder";

            // A restricted user gets no handlers, so the commands of this application do nothing.
            if (this.RestrictedUser)
            {
                return;
            }

            commandBinder.RegisterHandler(this.checkForUpdatesCommandName, new CommandHandler(this.CheckForUpdates, null));
            commandBinder.RegisterHandler(this.loginCommandName, new CommandHandler(this.LoginToApplication, null));
            commandBinder.RegisterHandler(this.downloadCommandName, new CommandHandler(this.DownloadUpdate, null));
            commandBinder.RegisterHandler(this.cancelCommandName, new CommandHandler(this.CancelDownload, null));
            commandBinder.RegisterHandler(this.resumeCommandName, new CommandHandler(this.DownloadUpdate, null));
            commandBinder.RegisterHandler(this.installCommandName, new CommandHandler(this.InstallUpdate, null));
        }

        /// <summary>
        /// Set the properties of the update info to the user interface components of the control.
        /// </summary>
        private void SetApplicationUpdateInfoToUi()
        {
            ApplicationInfo applicationInfo = this.ApplicationUpdateInfo.ApplicationInfo;

            // The installation packet's icon and name come first, the application's own
            // otherwise.
            if (applicationInfo.InstallationPacketIcon != null)
            {
                picApplicationIcon.BackgroundImage = applicationInfo.InstallationPacketIcon;
            }
            else if (applicationInfo.Icon != null)
            {
                picApplicationIcon.BackgroundImage = applicationInfo.Icon;
            }
            else
            {
                picApplicationIcon.BackgroundImage = ApplicationLaunchPlugInUIResources.transparent;
            }
            picApplicationIcon.BackgroundImageLayout = ImageLayout.Center;

            lblApplicationName.Text = string.Format(Resources.ApplicationNamePlaceHolder, this.DisplayName);
            lblApplicationVersion.Text = string.Format(texts.GetString("InstalledVersionText"), applicationInfo.Version);
            this.Text = lblApplicationName.Text;

            if (this.RestrictedUser)
            {
                lblUpdateStatus.Text = ApplicationUpdatePlugInUIResources.RestrictedUserInfo;
                btnAction.Visible = false;
                return;
            }

            InitializeCheckForUpdatesCommand();
        }

        /// <summary>
        /// The installation package's name, else the application's name.
        /// </summary>
        private string DisplayName
        {
            get
            {
                string name = this.ApplicationUpdateInfo.ApplicationInfo.InstallationPackageFriendlyName;
                return string.IsNullOrEmpty(name) ? this.ApplicationUpdateInfo.ApplicationName : name;
            }
        }

        /// <summary>
        /// Asks the running download to stop.
        /// </summary>
        private void CancelDownload()
        {
            this.cancelRequested = true;
            SetUpdateStatusToUi(UpdateStatus.Cancelling, this.progressBar.Value, null);
        }

        /// <summary>
        /// Starts the installation of the downloaded update.
        /// </summary>
        private void InstallUpdate()
        {
            if (this.UpdateLock)
            {
                return;
            }

            SetUpdateStatusToUi(UpdateStatus.Installing, 0, null);
            RaiseEvent(this.InstallStarted);
        }

        /// <summary>
        /// Shows the status, the progress and the command the status leads to, and sets
        /// UpdateLock while an operation runs.
        /// </summary>
        private void SetUpdateStatusToUi(UpdateStatus status, int progressPercentage, string detail)
        {
            string text;
            bool running = false;
            bool showProgress = false;

            switch (status)
            {
                case UpdateStatus.Downloading:
                case UpdateStatus.Resuming:
                    text = ApplicationUpdatePlugInUIResources.DownloadingText;
                    running = showProgress = true;
                    SetCommand(this.cancelCommandName, "CancelText");
                    break;
                case UpdateStatus.Cancelling:
                    text = ApplicationUpdatePlugInUIResources.CancellingText;
                    running = showProgress = true;
                    break;
                case UpdateStatus.Cancelled:
                    text = ApplicationUpdatePlugInUIResources.CancelledText;
                    SetCommand(this.resumeCommandName, "ResumeText");
                    break;
                case UpdateStatus.Downloaded:
                    text = ApplicationUpdatePlugInUIResources.DownloadedText;
                    showProgress = true;
                    SetCommand(this.installCommandName, "InstallText");
                    break;
                case UpdateStatus.Installing:
                    text = Resources.InstallationInProgress;
                    running = showProgress = true;
                    break;
                case UpdateStatus.Installed:
                    text = ApplicationUpdatePlugInUIResources.InstallationComplete;
                    showProgress = true;
                    InitializeCheckForUpdatesCommand();
                    break;
                case UpdateStatus.ErrorInDownload:
                    text = ApplicationUpdatePlugInUIResources.ErrorText;
                    InitializeCheckForUpdatesCommand();
                    break;
                case UpdateStatus.ErrorInInstall:
                    text = ApplicationUpdatePlugInUIResources.ErrorInstall;
                    InitializeCheckForUpdatesCommand();
                    break;
                case UpdateStatus.UpToDate:
                    text = ApplicationUpdatePlugInUIResources.UpToDate;
                    InitializeCheckForUpdatesCommand();
                    break;
                case UpdateStatus.OutOfDate:
                    text = ApplicationUpdatePlugInUIResources.NewVersionFound.Replace("{Application}", this.DisplayName);
                    detail = this.ApplicationUpdateInfo.InstallationPacket.Version;
                    SetCommand(this.downloadCommandName, "DownloadText");
                    break;
                case UpdateStatus.NotAvailable:
                    text = ApplicationUpdatePlugInUIResources.NotAvailable;
                    InitializeCheckForUpdatesCommand();
                    break;
                default:
                    text = string.Empty;
                    InitializeCheckForUpdatesCommand();
                    break;
            }

            if (!string.IsNullOrEmpty(detail))
            {
                text = string.Format(texts.GetString("StatusWithDetailText"), text, detail);
            }

            this.UpdateLock = running;
            lblUpdateStatus.Text = text;
            progressBar.Visible = showProgress;
            progressBar.Value = Math.Max(progressBar.Minimum, Math.Min(progressBar.Maximum, progressPercentage));
            // While running, only a download can be cancelled.
            btnAction.Enabled = !running || this.currentCommandName == this.cancelCommandName && status != UpdateStatus.Cancelling;
        }

        /// <summary>
        /// Makes the action button run the command, with the text of the resource name.
        /// </summary>
        private void SetCommand(string commandName, string textResourceName)
        {
            this.currentCommandName = commandName;
            btnAction.Text = texts.GetString(textResourceName);
        }

        private void RaiseEvent(EventHandler<UpdateUserOperationsEventArgs> handler)
        {
            if (handler != null)
            {
                handler(this, new UpdateUserOperationsEventArgs(this.ApplicationUpdateInfo));
            }
        }

        #endregion

        #region Dispose

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">
        /// true if managed resources should be disposed; otherwise, false.
        /// </param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        #endregion
    }
}
