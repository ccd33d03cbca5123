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

        public InitializationException(string message, Exception innerException) : base(message, innerException) { }
    }
}
