namespace Nokia.CareSuite.ApplicationLauncher
{
    /// <summary>
    /// Installation Status for a specifics .Net library.
    /// </summary>
    public enum UpdateStatus
    {
        /// <summary>
        /// NotStarted is zero, so a default UpdateStatus means NotStarted; values are implicit and
        /// depend on declaration order.
        /// </summary>
        NotStarted = 0,
        Downloading,
        ErrorInDownload,
        Downloaded,
        Cancelling,
        Cancelled,
        Resuming,
        Installing,
        Installed,
        ErrorInInstall,
        UpToDate,
        OutOfDate,
        NotAvailable,
    }
}
