namespace Nokia.CareSuite.ApplicationLauncher
{
    /// <summary>
    /// Represents a method that is used for updating status in the User Interface.
    /// </summary>
    /// <param name="updateStatus">New installation status.</param>
    /// <param name="progressPercentage">Progress of the installation in %.</param>
    internal delegate void OnInstallationStatusToUiHandler(UpdateStatus updateStatus, int progressPercentage);
}
