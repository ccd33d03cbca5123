using System;
using System.Runtime.Serialization;

namespace Nokia.CareSuite.ApplicationLauncher
{
    /// <summary>
    /// This exception can be thrown when the Application Launcher tries to install an update,
    /// but the said update does not contain everything that the updater wants it to contain.
    /// </summary>
    [Serializable]
    public sealed class InstallationPacketInstallException : Exception
    {
        /// <summary>
        /// Default constructor for this class. There's no custom logic, the only purpose of
        /// the class is be service at it base class's constructor.
        /// </summary>
        public InstallationPacketInstallException()
        {
        }

        /// <summary>
        /// Message containing constructor for this class. There's no custom logic, the only purpose of
        /// the class is be service at it base class's constructor.
        /// </summary>
        /// <param name="message">Exception message.</param>
        public InstallationPacketInstallException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Message and inner exception containing constructor for this class. There's no custom logic,
        /// the only purpose of the class is be service at it base class's constructor.
        /// </summary>
        /// <param name="message">Exception message.</param>
        /// <param name="inner">Innerlying exceptions.</param>
        public InstallationPacketInstallException(string message, Exception inner)
            : base(message, inner)
        {
        }

        /// <summary>
        /// Serialization constructor for this class. There's no custom logic,
        /// the only purpose of the class is be service at it base class's constructor.
        /// </summary>
        /// <param name="info">Serialization info.</param>
        /// <param name="context">Streaming context.</param>
        private InstallationPacketInstallException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
