using System;

using Nokia.CareSuite.Properties;

namespace Nokia.CareSuite.ApplicationLauncher
{

    /// <summary>
    /// Provides access to the installation failed event arguments.
    /// </summary>
    public sealed class DownloadFailedEventArgs : EventArgs
    {
        #region [Constructors]

        /// <summary>
        /// Initializes a new instance of the <see cref="DownloadFailedEventArgs"/> class.
        /// </summary>
        /// <param name="exception">
        /// The exception.
        /// </param>
        public DownloadFailedEventArgs(Exception exception)
        {
            // The exception is stored as given; null is not rejected.
            Exception = exception;
        }

        #endregion // Constructors

        #region [Properties]

        /// <summary>
        /// Gets the exception associated with the installation failed event occurence
        /// </summary>
        public Exception Exception { get; private set; }

        #endregion // Properties
    }
}
