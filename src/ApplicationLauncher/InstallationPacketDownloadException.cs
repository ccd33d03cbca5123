using System;

namespace Nokia.CareSuite.ApplicationLauncher
{
    /// <summary>
    /// The exception that is thrown when an InstallationPacket download fails
    /// </summary>
    [Serializable]
    public sealed class InstallationPacketDownloadException : Exception
    {
        #region [ Constructors ]
        /// <summary>
        /// Initializes a new instance of the InstallationPacketDownloadException class
        /// </summary>
        public InstallationPacketDownloadException()
        {
        }

        /// <summary>
        /// Initialzies a new instance pof the InstallationPacketDownloadException with a 
        /// specfied error message. 
        /// </summary>
        /// <param name="message">The message that describes the error</param>
        public InstallationPacketDownloadException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Initialzies a new instance pof the InstallationPacketDownloadException with a 
        /// specfied error message and inner exception. 
        /// </summary>
        /// <param name="message">The message that describes the error</param>
        /// <param name="inner"></param>
        public InstallationPacketDownloadException(string message, Exception inner)
            : base(message, inner)
        {
        }

        #endregion // Constructors
    }
}
