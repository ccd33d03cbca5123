using Nokia.Enterprise.Repository.InstallationPackets;
using Nokia.Enterprise.Repository;

namespace Nokia.CareSuite.ApplicationLauncher
{
    /// <summary>
    /// Interface for updates notifications.
    /// Class implementing this interface has to implement all methods here.
    /// Implement this interface if you want to receive notifications about updates events.
    /// After each download/install finished/Canceled event ApplicationLauncher (Care) will be notified 
    /// for finishing the download/install or refresh the UI
    /// </summary>
    internal interface IUpdateStatusNotifications
    {
        /// <summary>
        /// Notification received when client receives information  
        /// download started.
        /// </summary>
        /// <param name="sender">An object that broadcasts the event (CaresuiteFramework).</param>
        /// <param name="e">Event information.</param>
        void OnInstallationPacketDownloadStarted(object sender, InstallationPacketDownloadStartedEventArgs e);

        /// <summary>
        /// Notification received when client receives information  
        /// download is making progress.
        /// </summary>
        /// <param name="sender">An object that broadcasts the event (CaresuiteFramework).</param>
        /// <param name="e">Event information.</param>
        void OnDownloadProgress(object sender, DownloadProgressEventArgs e);

        /// <summary>
        /// Notification received when client receives information that  
        /// download finished .
        /// </summary>
        /// <param name="sender">An object that broadcasts the event (CaresuiteFramework).</param>
        /// <param name="e">Event information.</param>
        void OnInstallationPacketDownloadCompleted(object sender, InstallationPacketDownloadCompletedEventArgs e);

        /// <summary>
        ///When take place Cancelation of download then receive OnDownloadCanceled event and the 
        ///the last step on is receiving downloadStatusChangedEvent
        /// </summary>
        /// <param name="sender">An object that broadcasts the event (CaresuiteFramework).</param>
        /// <param name="e">Event information.</param>
        void OnFileDownloadCanceled(object sender, FileDownloadCompletedEventArgs e);

        /// <summary>
        /// Notification received when client receives information that 
        /// download or download or cancel failed.
        /// </summary>
        /// <param name="sender">An object that broadcasts the event (CaresuiteFramework).</param>
        /// <param name="e">Event information. e.FailureCode value indicates cause of the failure.</param>
        void OnInstallationPacketDownloadFailed(object sender, DownloadFailedEventArgs e);
    }
}
