namespace Nokia.CareSuite.ApplicationLauncher
{
    /// <summary>
    /// Interface for installation notifications.
    /// Class implementing this interface has to implement all methods here.
    /// Implement this interface if you want to receive notifications about installation events.
    /// </summary>
    public interface IInstallStatusNotifications
    {
        /// <summary>
        /// Notification received when client receives information that new 
        /// installation started without any error.
        /// </summary>
        /// <param name="sender">An object that broadcasts the event (CaresuiteFramework).</param>
        /// <param name="e">Event information.</param>
        void OnInstallationStarted(object sender, InstallationEventArgs e);

        /// <summary>
        /// Notification received when client receives information that 
        /// installation is making progress.
        /// </summary>
        /// <param name="sender">An object that broadcasts the event (CaresuiteFramework).</param>
        /// <param name="e">Event information.</param>
        void OnInstallationProgress(object sender, InstallationProgressEventArgs e);

        /// <summary>
        /// Notification received when client receives information that  
        /// installation finished without any error.
        /// </summary>
        /// <param name="sender">An object that broadcasts the event (CaresuiteFramework).</param>
        /// <param name="e">Event information.</param>
        void OnInstallationFinished(object sender, InstallationEventArgs e);

        /// <summary>
        /// Notification received when client receives information that 
        /// download or installation failed.
        /// </summary>
        /// <param name="sender">An object that broadcasts the event (CaresuiteFramework).</param>
        /// <param name="e">Event information. e.FailureCode value indicates cause of the failure.</param>
        void OnInstallationFailed(object sender, InstallationFailedEventArgs e);
    }
}
