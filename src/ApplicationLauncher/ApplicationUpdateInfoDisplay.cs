using System;
using Nokia.CareSuite.WinForms.Views;
using Nokia.Enterprise.Repository;

namespace Nokia.CareSuite.ApplicationLauncher
{
    /// <summary>
    /// Shows the update state of one application and offers its update actions.
    /// </summary>
    public sealed class ApplicationUpdateInfoDisplay : UserControlView, IUpdateStatusNotifications, IInstallStatusNotifications
    {
        #region De-/constructors

        public ApplicationUpdateInfoDisplay(ApplicationUpdateInfo info, bool restrictedUser)
        {
            ApplicationUpdateInfo = info;
            RestrictedUser = restrictedUser;
        }

        #endregion

        #region Events

        public event EventHandler<UpdateUserOperationsEventArgs> CheckForUpdateStarted;
        public event EventHandler<UpdateUserOperationsEventArgs> LoginStarted;
        public event EventHandler<UpdateUserOperationsEventArgs> DownloadStarted;
        public event EventHandler<UpdateUserOperationsEventArgs> InstallStarted;
        public event EventHandler<UpdateUserOperationsEventArgs> CheckForUpdateFinished;
        public event EventHandler<UpdateUserOperationsEventArgs> DownloadFinished;

        #endregion

        #region Public properties

        public ApplicationUpdateInfo ApplicationUpdateInfo { get; private set; }

        public bool UpdateLock { get; private set; }

        public bool RestrictedUser { get; private set; }

        public bool CredentialsStored { get; set; }

        #endregion

        #region Public methods

        public void CheckForUpdates() { throw new NotImplementedException(); }

        public void LoginToApplication() { throw new NotImplementedException(); }

        public void DownloadUpdate() { throw new NotImplementedException(); }

        public void InitializeCheckForUpdatesCommand() { throw new NotImplementedException(); }

        public void CheckForUpdateCompleted(ApplicationUpdateInfo info) { throw new NotImplementedException(); }

        public void DownloadCompleted(ApplicationUpdateInfo info) { throw new NotImplementedException(); }

        public void InvokeUpdateStatus(UpdateStatus status, int progressPercentage) { throw new NotImplementedException(); }

        public void EnableStartOrCancel(bool enable) { throw new NotImplementedException(); }

        #endregion

        #region IUpdateStatusNotifications, IInstallStatusNotifications

        public void OnInstallationPacketDownloadStarted(object sender, Nokia.Enterprise.Repository.InstallationPackets.InstallationPacketDownloadStartedEventArgs e) { throw new NotImplementedException(); }
        public void OnDownloadProgress(object sender, DownloadProgressEventArgs e) { throw new NotImplementedException(); }
        public void OnInstallationPacketDownloadCompleted(object sender, Nokia.Enterprise.Repository.InstallationPackets.InstallationPacketDownloadCompletedEventArgs e) { throw new NotImplementedException(); }
        public void OnFileDownloadCanceled(object sender, FileDownloadCompletedEventArgs e) { throw new NotImplementedException(); }
        public void OnInstallationPacketDownloadFailed(object sender, DownloadFailedEventArgs e) { throw new NotImplementedException(); }
        public void OnInstallationStarted(object sender, InstallationEventArgs e) { throw new NotImplementedException(); }
        public void OnInstallationProgress(object sender, InstallationProgressEventArgs e) { throw new NotImplementedException(); }
        public void OnInstallationFinished(object sender, InstallationEventArgs e) { throw new NotImplementedException(); }
        public void OnInstallationFailed(object sender, InstallationFailedEventArgs e) { throw new NotImplementedException(); }

        #endregion
    }
}
