using System;
using System.Runtime.Serialization;

namespace Nokia.CareSuite.ApplicationLauncher
{
    /// <summary>
    /// Represents errors that occur during finding of an installation packet.
    /// </summary>
    [Serializable]
    public sealed class InstallationPacketFindException : Exception
    {
        /// <summary>
        /// Initializes a new instance of the InstallationPacketFindException class.
        /// </summary>
        public InstallationPacketFindException()
        {
        }

        /// <summary>
        /// Initializes a new instance of the InstallationPacketFindException class with a specified error message.
        /// </summary>
        /// <param name="message">The message that describes the error.</param>
        public InstallationPacketFindException( string message )
            : base( message )
        {
        }

        /// <summary>
        /// Initializes a new instance of the InstallationPacketFindException class.
        /// </summary>
        /// <param name="message">The error message that explains the reason for the exception.</param>
        /// <param name="inner">The exception that is the cause of the current exception, or a null reference (Nothing in Visual Basic) if no inner exception is specified.</param>
        public InstallationPacketFindException( string message, Exception inner )
            : base( message, inner )
        {
        }

        /// <summary>
        /// Initializes a new instance of the InstallationPacketFindException class with serialized data.
        /// </summary>
        /// <param name="info">The System.Runtime.Serialization.SerializationInfo that holds the serialized object data about the exception being thrown.</param>
        /// <param name="context">The System.Runtime.Serialization.StreamingContext that contains contextual information about the source or destination.</param>
        private InstallationPacketFindException( SerializationInfo info, StreamingContext context )
            : base( info, context )
        {
        }
    }
}
