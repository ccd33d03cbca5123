// Replacement for the launcher framework's initialization exception.
using System;

namespace Nokia.CareSuite.Framework.Model
{
    /// <summary>
    /// Thrown when a part of the application cannot be initialized.
    /// </summary>
    public class InitializationException : Exception
    {
        public InitializationException(string message) : base(message) { }

        /// <summary>
        /// The message's {0}, where it has one, takes the inner exception's message.
        /// </summary>
        public InitializationException(string message, Exception innerException)
            : base(message == null || innerException == null ? message : message.Replace("{0}", innerException.Message), innerException) { }
    }
}
