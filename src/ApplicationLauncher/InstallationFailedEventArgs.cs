using System;

using Nokia.CareSuite.Properties;

namespace Nokia.CareSuite.ApplicationLauncher
{

    /// <summary>
    /// Provides access to the installation failed event arguments.
    /// </summary>
    public sealed class InstallationFailedEventArgs : EventArgs
    {
        /// <summary>
        /// Gets the message.
        /// </summary>
        public string Message { get; private set; }

        /// <summary>
        /// Gets the error code as returned by the installation process.
        /// </summary>
        public int ErrorCode { get; private set; }

        /// <summary>
        /// Gets the exception associated with the installation failed event occurence
        /// </summary>
        public Exception Exception { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="InstallationFailedEventArgs"/> class.
        /// </summary>
        /// <param name="message">
        /// The message.
        /// </param>
        /// <param name="code">
        /// The code.
        /// </param>
        public InstallationFailedEventArgs(string message, int code)
        {
            // An empty message is rejected too, with ArgumentNullException.
            if (string.IsNullOrEmpty(message))
            {
                throw new ArgumentNullException("message");
            }

            this.Message = message;
            // The code comes from the installation process. The exception-based constructor always
            // uses -1.
            this.ErrorCode = code;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="InstallationFailedEventArgs"/> class.
        /// </summary>
        /// <param name="exception">
        /// The exception.
        /// </param>
        public InstallationFailedEventArgs(Exception exception)
            : this(exception.Message, -1)
        {
            // The message is taken from exception.Message in the chained call. A null exception
            // therefore fails before this body runs.
            this.Exception = exception;
        }
    }}
