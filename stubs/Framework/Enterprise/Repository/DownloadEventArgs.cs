// Replacement for the enterprise library's download event arguments.
using System;

namespace Nokia.Enterprise.Repository
{
    public class FileDownloadStartedEventArgs : EventArgs
    {
    }

    public class FileDownloadProgressEventArgs : EventArgs
    {
    }

    public class FileDownloadCompletedEventArgs : EventArgs
    {
        public FileDownloadCompletedEventArgs(bool cancelled)
        {
            Cancelled = cancelled;
        }

        /// <summary>
        /// Gets whether the download was cancelled.
        /// </summary>
        public bool Cancelled { get; private set; }
    }

    /// <summary>
    /// The progress of a packet download; a handler may cancel it.
    /// </summary>
    public class DownloadProgressEventArgs : EventArgs
    {
        public DownloadProgressEventArgs(int progressPercentage)
        {
            ProgressPercentage = progressPercentage;
        }

        public int ProgressPercentage { get; private set; }

        /// <summary>
        /// Gets or sets whether the download stops.
        /// </summary>
        public bool Cancel { get; set; }
    }
}

namespace Nokia.Enterprise.Repository.InstallationPackets
{
    public class InstallationPacketDownloadStartedEventArgs : EventArgs
    {
    }

    public class InstallationPacketDownloadCompletedEventArgs : EventArgs
    {
    }
}
