using System;

namespace Nokia.CareSuite.ApplicationLauncher
{
    /// <summary>
    /// Event arguments for ApplicationUpdateInstaller continuation events.
    /// </summary>
    public sealed class InstallationEventArgs : EventArgs
    {
        /// <summary>
        /// Gets the application update info.
        /// </summary>
        /// <value>The application update info.</value>
        public ApplicationUpdateInfo ApplicationUpdateInfo { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="InstallationEventArgs"/> class.
        /// </summary>
        /// <param name="applicationUpdateInfo">The application update info.</param>
        public InstallationEventArgs(ApplicationUpdateInfo applicationUpdateInfo)
        {
            // Null is rejected so handlers can always rely on ApplicationUpdateInfo being set.
            if (applicationUpdateInfo == null)
            {
                throw new ArgumentNullException("applicationUpdateInfo", Properties.Resources.ApplicationUpdateInfoCannotBeNull);
            }

            this.ApplicationUpdateInfo = applicationUpdateInfo;
        }
    }
}
