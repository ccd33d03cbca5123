/*
 * Event data holding the ApplicationUpdateInfoDisplay whose update failed and the exception
 * thrown; both are set only in the constructor.
 */
namespace Nokia.CareSuite.ApplicationLauncher
{
    using System;

    internal sealed class UpdateFailedEventArgs : EventArgs
    {
        public ApplicationUpdateInfoDisplay InfoDisplay { get; private set; }

        public Exception Exception { get; private set; }

        public UpdateFailedEventArgs(ApplicationUpdateInfoDisplay infoDisplay, Exception exception)
        {
            this.InfoDisplay = infoDisplay;
            this.Exception = exception;
        }
    }
}
