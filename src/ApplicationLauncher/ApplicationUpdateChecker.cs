using System;
using System.IO;
using Nokia.Enterprise;
using Nokia.Enterprise.Repository;
using Nokia.Enterprise.Repository.InstallationPackets;
using Nokia.CareSuite.Framework;
using Nokia.CareSuite.Framework.Diagnostics;
using Nokia.CareSuite.Properties;

using Nokia.CareSuite.WinForms.Services;
using Nokia.CareSuite.WinForms.Model;
using Nokia.CareSuite.Framework.Model;
using Nokia.CareSuite.Framework.Controller;
using Nokia.CareSuite.WinForms;

namespace Nokia.CareSuite.ApplicationLauncher
{
    /// <summary>
    /// Provides facilities for checking if installation packets are available in the repository.
    /// </summary>
    public sealed class ApplicationUpdateChecker
    {
        #region Constructors and Destructors

        /// <summary>
        /// Initializes a new instance of the ApplicationUpdateChecker class.
        /// </summary>
        /// <param name="installationPacketRepository"></param>
        public ApplicationUpdateChecker( InstallationPacketRepository installationPacketRepository )
        {
            // The checker keeps this repository until ChangeServerConfigurationForApplication
            // swaps it out.
            m_InstallationPacketRepository = installationPacketRepository;
            m_TempInstallationPacketRepository = null;
            CancelLogin = false;
        }

        #endregion Constructors and Destructors

        #region Public Events

        /// <summary>
        /// Occurs when new installation packet has been found for an application.
        /// </summary>
        public event EventHandler<InstallationPacketFoundEventArgs> InstallationPacketFound;

        /// <summary>
        /// Raised to indicate that all the latest packets of several applications have been found.
        /// </summary>
        public event EventHandler<EventArgs> AllInstallationPacketsFound;

        /// <summary>
        /// Raised to indicate that not a single package was found.
        /// </summary>
        public event EventHandler<EventArgs> InstallationPacketNotFound;

        /// <summary>
        /// Raised to indicate an authentication is required.
        /// </summary>
        public event EventHandler<EventArgs<ApplicationServerConfiguration>> AuthenticationRequired;

        #endregion Public Events

        #region Public Methods

        /// <summary>
        /// Finds the latest installation packet for an application.
        /// </summary>
        /// <param name="applicationInfo">The location from where to fetch the application files.</param>
        /// <returns>The latest installation packet.</returns>
        /// <exception cref="ArgumentNullException"/>
        /// <exception cref="FileNotFoundException"/>
        /// <exception cref="InstallationPacketFindException"/>
        public InstallationPacket FindLatestInstallationPacket( ApplicationInfo applicationInfo )
        {
            // Both null and empty ids are reported as ArgumentNullException. This lets the catch
            // block below rethrow them unwrapped.
            if ( applicationInfo == null )
            {
                throw new ArgumentNullException( "applicationInfo", Resources.ApplicationInfoCannotBeNull );
            }

            if ( string.IsNullOrEmpty( applicationInfo.ApplicationId ) )
            {
                throw new ArgumentNullException( "applicationInfo", Resources.ApplicationIdCannotBeNull );
            }

            try
            {
                VersionComparisonResult comparisonResult;
                InstallationPacket packet;
                // CancelLogin is a one-shot flag. A cancelled login skips one search and resets
                // it, so the next call searches normally.
                if ( !CancelLogin )
                {
                    if ( applicationInfo.Version == null )
                    {
                        // With no installed version, any latest packet counts as an update and no
                        // comparison is made.
                        packet = m_InstallationPacketRepository.FindLatestPacket( Convert.ToInt32( applicationInfo.ApplicationId ) );
                    }
                    else
                    {
                        // Convert.ToInt32 throws FormatException or OverflowException for an id
                        // like "abc" or "99999999999". Those are wrapped in
                        // InstallationPacketFindException below.
                        packet = m_InstallationPacketRepository.FindLatestPacket( Convert.ToInt32( applicationInfo.ApplicationId ), applicationInfo.Version, out comparisonResult );

                        //Check that the found packet is newer than our.
                        if ( comparisonResult != VersionComparisonResult.VersionBisGreaterThanA )
                        {
                            // An equal or older packet is reported as null, the same as "nothing
                            // found", and no event is raised.
                            return null;
                        }
                    }

                    if ( packet != null )
                    {
                        FireInstallationPacketFoundEvent( applicationInfo, packet );
                    }

                    return packet;
                }
                else
                {
                    CancelLogin = false;
                    return null;
                }
            }
            catch ( ArgumentNullException )
            {
                throw;
            }
            catch ( FileNotFoundException )
            {
                throw;
            }
            catch ( Exception exception )
            {
                throw new InstallationPacketFindException( Resources.InstallationPacketFindException, exception );
            }
        }

        /// <summary>
        /// Finds the latest installation packet for an application.
        /// </summary>
        /// <param name="applicationInfo">The location from where to fetch the application files.</param>
        /// <param name="serverConfigurations">The server configurations which define from where to fetch the files.</param>
        /// <returns>The lastest version for the application</returns>
        public InstallationPacket FindLatestInstallationPacket( ApplicationInfo applicationInfo, ServerConfigurations serverConfigurations )
        {
            if ( applicationInfo == null )
            {
                throw new ArgumentNullException( "applicationInfo", Resources.ApplicationInfoCannotBeNull );
            }

            if ( String.IsNullOrEmpty( applicationInfo.ApplicationId ) )
            {
                throw new ArgumentNullException( "applicationInfo", Resources.ApplicationIdCannotBeNull );
            }

            try
            {
                // An empty configuration list returns null before any prompt or search.
                if ( serverConfigurations.Count == 0 )
                {
                    return null;
                }

                // && binds tighter than ||. A prompt is raised when the single server needs
                // authentication, or whenever there are two or more servers.
                if ( serverConfigurations.Count == 1 && serverConfigurations[0].AuthenticationRequired || serverConfigurations.Count > 1 )
                {
                    // The handler is copied to a local first. An unsubscription between the null
                    // check and the call then cannot cause a null call.
                    EventHandler<EventArgs<ApplicationServerConfiguration>> eAuthenticationRequired = AuthenticationRequired;

                    if ( eAuthenticationRequired != null )
                    {
                        // The event is raised synchronously. A handler is expected to call
                        // LoginInfoReceived before returning, and passing null sets CancelLogin,
                        // which the next check reads.
                        eAuthenticationRequired( this, new EventArgs<ApplicationServerConfiguration>( new ApplicationServerConfiguration( serverConfigurations, applicationInfo ) ) );
                    }
                }

                if ( !CancelLogin )
                {
                    InstallationPacket packet;

                    if ( applicationInfo.Version == null )
                    {
                        packet = m_InstallationPacketRepository.FindLatestPacket( Convert.ToInt32( applicationInfo.ApplicationId ) );
                    }
                    else
                    {
                        VersionComparisonResult comparisonResult;
                        packet = m_InstallationPacketRepository.FindLatestPacket( Convert.ToInt32( applicationInfo.ApplicationId ), applicationInfo.Version, out comparisonResult );
                        //Check that the found packet is newer than our.
                        if ( comparisonResult != VersionComparisonResult.VersionBisGreaterThanA )
                        {
                            return null;
                        }
                    }

                    if ( packet != null )
                    {
                        FireInstallationPacketFoundEvent( applicationInfo, packet );
                    }

                    return packet;
                }
                else
                {
                    CancelLogin = false;
                    return null;
                }
            }
            catch ( ArgumentNullException )
            {
                throw;
            }
            catch ( FileNotFoundException )
            {
                throw;
            }
            catch ( Exception exception )
            {
                throw new InstallationPacketFindException( Resources.InstallationPacketFindException, exception );
            }
        }

        /// <summary>
        /// Finds the latest binary for the application if one is available.
        /// </summary>
        /// <param name="applicationInfo">The information of the application to check.</param>
        /// <param name="serverAccess">The server access properties to use to access the repository.</param>
        /// <returns>An installation packet if one is found; otherwise null.</returns>
        public InstallationPacket FindInstallationPacket( ApplicationInfo applicationInfo, ServerAccessProperties serverAccess )
        {
            // A throwaway repository is built from the given access properties and does not touch
            // the checker's own repository or the swap state.
            InstallationPacketRepository repository = new InstallationPacketRepository()
            {
                AccessProperties = serverAccess
            };

            VersionComparisonResult compareResult;
            // Unlike the overloads above, nothing here is validated or wrapped. A null
            // applicationInfo or non-numeric id throws straight to the caller.
            InstallationPacket installationPacket = repository.FindLatestPacket( Int32.Parse( applicationInfo.ApplicationId ), applicationInfo.Version, out compareResult );

            // Only a strictly newer packet is returned. A missing packet or equal or older version
            // gives null.
            if ( installationPacket != null && compareResult == VersionComparisonResult.VersionBisGreaterThanA )
            {
                return installationPacket;
            }

            return null;
        }

        /// <summary>
        /// Called when login info is received from the user.
        /// </summary>
        /// <param name="loginInfo">The login information received from the user.</param>
        public void LoginInfoReceived( LoginInfo loginInfo )
        {
            // Credentials go into the access properties of whichever repository is current. After
            // ChangeServerConfigurationForApplication, that is the per-application one.
            if ( loginInfo != null )
            {
                m_InstallationPacketRepository.AccessProperties.ServerConfiguration = loginInfo.ServerConfiguration;
                m_InstallationPacketRepository.AccessProperties.Password = loginInfo.Password;
                m_InstallationPacketRepository.AccessProperties.UserName = loginInfo.UserName;
            }
            else
            {
                // A null loginInfo means the user cancelled. The next search is skipped once.
                CancelLogin = true;
            }
        }

        /// <summary>
        /// Temporarily change the access properties of the repository to the server configuration given as parameter.
        /// </summary>
        /// <param name="serverConfiguration">The server configuration to use when accessing the repository.</param>
        public void ChangeServerConfigurationForApplication(
            ServerConfiguration serverConfiguration,
            String applicationName,
            String applicationVersion)
        {
            // The first call keeps the default repository in the temp slot and builds a
            // per-application one. That new repository reuses the default's proxy.
            if ( m_TempInstallationPacketRepository == null )
            {
                m_TempInstallationPacketRepository = m_InstallationPacketRepository;

                m_InstallationPacketRepository = new InstallationPacketRepository()
                {
                    AccessProperties = new ServerAccessProperties()
                        {
                            ApplicationName = applicationName,
                            ApplicationVersion = applicationVersion,
                            ServerConfiguration = serverConfiguration,
                            Proxy = m_TempInstallationPacketRepository.AccessProperties.Proxy
                        }
                };
            }
            else
            {
                // Later calls swap the per-application repository back in and give it this
                // application's parameters.
                InstallationPacketRepository temp = m_TempInstallationPacketRepository;
                m_TempInstallationPacketRepository = m_InstallationPacketRepository;
                m_InstallationPacketRepository = temp;
                m_InstallationPacketRepository.AccessProperties.ApplicationName = applicationName;
                m_InstallationPacketRepository.AccessProperties.ApplicationVersion = applicationVersion;
                m_InstallationPacketRepository.AccessProperties.ServerConfiguration = serverConfiguration;
            }
        }

        /// <summary>
        /// Change the access properties of the repository back to what is was before calling ChangeServerConfigurationForApplication.
        /// </summary>
        public void ChangeServerConfigurationForDefault()
        {
            // This swap restores the default only after ChangeServerConfigurationForApplication
            // has run. Called first, it leaves the current repository null. Calling it twice in a
            // row switches back to the per-application repository.
            InstallationPacketRepository temp = m_TempInstallationPacketRepository;
            m_TempInstallationPacketRepository = m_InstallationPacketRepository;
            m_InstallationPacketRepository = temp;
        }

        #endregion Public Methods

        #region Internal Methods

        /// <summary>
        /// Indicate to listeners that all the latest packets of several applications have been found.
        /// </summary>
        internal void IndicateAllInstallationPacketsFound()
        {
            // The Fire method already catches and traces handler exceptions. This wrapper only
            // converts failures outside those calls.
            try
            {
                FireAllInstallationPacketsFoundEvent();
            }
            catch ( Exception exception )
            {
                throw new InstallationPacketFindException( Resources.InstallationPacketFindException, exception );
            }
        }

        /// <summary>
        /// Indicate that not a single package was found.
        /// </summary>
        internal void IndicateNoInstallationPackagesFound()
        {
            try
            {
                FireInstallationPacketNotFoundEvent();
            }
            catch ( Exception exception )
            {
                throw new InstallationPacketFindException( Resources.InstallationPacketFindException, exception );
            }
        }
        #endregion Internal Methods

        #region Private Methods

        /// <summary>
        /// Fires the <see cref="InstallationPacketFound" /> event.
        /// </summary>
        /// <param name="applicationInfo">The information of the application for which the installation packet was found.</param>
        /// <param name="installationPacket">The installation packet that was found.</param>
        private void FireInstallationPacketFoundEvent( ApplicationInfo applicationInfo, InstallationPacket installationPacket )
        {
            try
            {
                // The handler is copied locally for the same race reason as the authentication
                // event.
                EventHandler<InstallationPacketFoundEventArgs> eInstallationPacketFound = InstallationPacketFound;
                if ( eInstallationPacketFound != null )
                {
                    eInstallationPacketFound( this, new InstallationPacketFoundEventArgs( applicationInfo, installationPacket ) );
                }
            }
            catch ( Exception e )
            {
                // Handler exceptions are traced and swallowed, so one failing subscriber cannot
                // abort the search that found the packet.
                CareSuiteTracer<ApplicationInfoService>.WriteError( e, "An error occurred while attempting to raise the InstallationPacketFound event. " );
            }
        }

        /// <summary>
        /// Fires the <see cref="AllInstallationPacketsFound" /> event.
        /// </summary>
        private void FireAllInstallationPacketsFoundEvent()
        {
            try
            {
                EventHandler<EventArgs> eAllInstallationPacketsFound = AllInstallationPacketsFound;
                if ( eAllInstallationPacketsFound != null )
                {
                    eAllInstallationPacketsFound( this, EventArgs.Empty );
                }
            }
            catch ( Exception exception )
            {
                CareSuiteTracer<ApplicationUpdateChecker>.WriteError( exception, "An error occurred while attempting to raise the AllInstallationPacketsFound event." );
            }
        }

        /// <summary>
        /// Fires the <see cref="InstallationPacketNotFound" /> event.
        /// </summary>
        private void FireInstallationPacketNotFoundEvent()
        {
            try
            {
                EventHandler<EventArgs> eInstallationPacketNotFound = InstallationPacketNotFound;
                if ( eInstallationPacketNotFound != null )
                {
                    eInstallationPacketNotFound( this, EventArgs.Empty );
                }
            }
            catch ( Exception exception )
            {
                CareSuiteTracer<ApplicationUpdateChecker>.WriteError( exception, "An error occurred while attempting to raise the InstallationPacketNotFound event." );
            }
        }

        #endregion Private Methods

        #region Fields

        private InstallationPacketRepository m_InstallationPacketRepository;
        private InstallationPacketRepository m_TempInstallationPacketRepository;

        #endregion Fields

        #region Properties

        /// <summary>
        /// Gets or sets a value indicating whether to cancel login.
        /// </summary>
        /// <value><c>true</c> if to cancel login; otherwise, <c>false</c>.</value>
        private bool CancelLogin { get; set; }

        #endregion Properties
    }
}
