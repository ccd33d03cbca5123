using System;
using Nokia.Enterprise.Repository.InstallationPackets;

using Nokia.CareSuite.Properties;

namespace Nokia.CareSuite.ApplicationLauncher
{
    /// <summary>
    /// Provides data for application update events.
    /// </summary>
    public sealed class InstallationPacketFoundEventArgs : EventArgs
    {
        #region Constructors and Destructors

        /// <summary>
        /// Initializes a new instance of the InstallationPacketFoundEventArgs class.
        /// </summary>
        /// <param name="applicationInfo">The information of the application for which the installation packet was found.</param>
        /// <param name="installationPacket">The installation packet that was found.</param>
        public InstallationPacketFoundEventArgs( ApplicationInfo applicationInfo, InstallationPacket installationPacket )
        {
            // Both arguments are guaranteed non-null at construction. Subscribers can read
            // ApplicationInfo without checks.
            if ( applicationInfo == null )
            {
                throw new ArgumentNullException( "applicationInfo", Resources.ApplicationInfoCannotBeNull );
            }

            if ( installationPacket == null )
            {
                throw new ArgumentNullException( "installationPacket", Resources.InstallationPacketCannotBeNull );
            }

            m_ApplicationInfo = applicationInfo;
            m_InstallationPacket = installationPacket;
        }

        #endregion Constructors and Destructors

        #region Fields

        private ApplicationInfo m_ApplicationInfo;
        private InstallationPacket m_InstallationPacket;

        #endregion Fields

        #region Properties

        /// <summary>
        /// Gets the information of the application for which the installation packet was found.
        /// </summary>
        /// <value>The information of the application for which the installation packet was found.</value>
        public ApplicationInfo ApplicationInfo
        {
            get { return m_ApplicationInfo; }
        }

        /// <summary>
        /// Gets or sets the installation packet that was found.
        /// </summary>
        public InstallationPacket InstallationPacket
        {
            get { return m_InstallationPacket; }
            // The setter lets a subscriber replace the packet. It does not repeat the
            // constructor's null check.
            set { m_InstallationPacket = value; }
        }

        #endregion Properties
    }
}
