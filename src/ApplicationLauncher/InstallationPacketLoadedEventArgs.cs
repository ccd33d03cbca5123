using System;
using Nokia.CareSuite.ApplicationLauncher;
using Nokia.Enterprise.Repository.InstallationPackets;
using Nokia.CareSuite.Framework;
using Nokia.CareSuite.Framework.Diagnostics;

namespace Nokia.CareSuite.ApplicationLauncher
{    
    /// <summary>
    /// Downloads installation accomplished.
    /// </summary>
    public sealed class InstallationPacketLoadedEventArgs : EventArgs
    {/// <summary>
        /// Initializes a new instance of the <see cref="InstallationPacketLoadedEventArgs"/> class.
        /// </summary>
        /// <param name="installationPacket">The installation packet.</param>
        /// <param name="loadingCancelled">if set to <c>true</c> [loading cancelled].</param>
        public InstallationPacketLoadedEventArgs(InstallationPacket installationPacket, bool loadingCancelled)
        {
            // The packet is required even when loading was cancelled, so handlers can always read
            // InstallationPacket without a null check.
            if (null == installationPacket)
            {
                throw new ArgumentNullException("installationPacket", Properties.Resources.InstallationPacketCannotBeNull);
            }
            InstallationPacket = installationPacket;
            // The cancel flag is stored as given and is never changed after construction.
            LoadingWasCancelled = loadingCancelled;
        }

        /// <summary>
        /// Gets a value indicating whether [loading was cancelled].
        /// </summary>
        /// <value>
        /// 	<c>true</c> if [loading was cancelled]; otherwise, <c>false</c>.
        /// </value>
        public bool LoadingWasCancelled { get; private set;}

        /// <summary>
        /// Gets the installation packet.
        /// </summary>
        /// <value>The installation packet.</value>
        public InstallationPacket InstallationPacket { get; private set; }       
    }
}
