using System;
using System.IO;
using Nokia.Enterprise.Repository;
using Nokia.Enterprise.Repository.InstallationPackets;

namespace Nokia.CareSuite.ApplicationLauncher
{
    /// <summary>
    /// The purpose of this class is to glue together ApplicationInfo class and InstallationPacket class. The idea of
    /// having two classes is that the ApplicationInfo class is in the API part of Nokia.Enterprise.Launcher project
    /// which is used by the Call Centre Service Tool and by the Application Launcher. Hence, the ApplicationInfo class
    /// itself cannot carry any user interface related information that the Application Launcher needs, such as download
    /// progress. Likewise, the InstallationPacket class (see Nokia.Enterprise.Launcher project) is part of the Updater
    /// API, which the Application Launcher itself does not use.
    /// </summary>
    public sealed class ApplicationUpdateInfo
    {
        private const string UserGroupsFileName = @"usergroupsconfiguration.cfg";

        /// <summary>
        /// Constructs a new <see cref="ApplicationUpdateInfo"/> instance with the given parameters.
        /// </summary>
        /// <param name="applicationInfo">The application info that is associated with this update package.</param>
        /// <param name="installationPacket">The installation packet that containst the files that are used to update
        /// the associated application.</param>
        public ApplicationUpdateInfo(ApplicationInfo applicationInfo, InstallationPacket installationPacket)
        {
            // Both references are stored before the early return, so an instance built with a null
            // or pathless ApplicationInfo still carries them.
            this.ApplicationInfo = applicationInfo;
            this.InstallationPacket = installationPacket;

            // Without a full path there is no folder to look in: UserGroups stays null,
            // UserGroupsValid stays false and Updateable stays false.
            if (applicationInfo == null || string.IsNullOrEmpty(applicationInfo.FullName))
            {
                return;
            }

            // UserGroups is created even when no configuration file exists, so it is then empty,
            // not null, and AuthenticationRequired returns false.
            UserGroups = new ServerConfigurations();

            string filePath = Path.Combine(Path.GetDirectoryName(applicationInfo.FullName), UserGroupsFileName);
            if (string.IsNullOrEmpty(filePath) == false && File.Exists(filePath) == true)
            {
                UserGroups.LoadFromFile(filePath);
                // Set only after LoadFromFile returns; if loading throws, the exception leaves the
                // constructor.
                UserGroupsValid = true;
            }

            Updateable = applicationInfo.Updateable;
        }

        /// <summary>
        /// Returns the application id of the application that is associated with this
        /// update package.
        /// </summary>
        public int ApplicationId
        {
            get
            {
                int applicationId;

                // The identifier is parsed with invariant culture, and a null info or an
                // unparsable identifier gives 0.
                if (this.ApplicationInfo != null &&
                    int.TryParse(this.ApplicationInfo.ApplicationId, System.Globalization.NumberStyles.Number, 
                    System.Globalization.NumberFormatInfo.InvariantInfo, out applicationId) == true)
                {
                    return applicationId;
                }

                return 0;
            }
        }

        /// <summary>
        /// Returns the name of the application that is associated with this
        /// update package.
        /// </summary>
        public string ApplicationName
        {
            get
            {
                if (this.ApplicationInfo == null)
                {
                    return string.Empty;
                }

                return this.ApplicationInfo.FriendlyName;
            }
        }

        /// <summary>
        /// Returns the application that is associated with this installation package.
        /// </summary>
        public ApplicationInfo ApplicationInfo { get; private set; }

        /// <summary>
        /// Returns the installation packet that comes along with this update info.
        /// </summary>
        public InstallationPacket InstallationPacket { get; set; }

        /// <summary>
        /// When installation is completed successfully, specifies which should be
        /// launched next. This property should only be used when the user has
        /// selected "Update and Launch {application}" in the Check for Update window.
        /// </summary>
        public string ApplicationNameToRunAfterUpdate { get; set; }

        /// <summary>
        /// A property that can be used to get the full path of the installation
        /// program that has been downloaded.
        /// </summary>
        public string InstallationExecutablePath { get; set; }

        /// <summary>
        /// Returns true if the current application requires authentication (=login) before it
        /// can launch other applications or updates. This is a convenience method for checking
        /// whether the user needs to login or not.
        /// </summary>
        public bool AuthenticationRequired
        {
            get
            {
                if (this.UserGroups == null || this.UserGroups.Count == 0)
                {
                    return false;
                }

                // With more than one user group, authentication is always required. With exactly
                // one, that group's own setting decides.
                return this.UserGroups.Count > 1 || this.UserGroups[0].AuthenticationRequired;
            }
        }

        public UpdateStatus UpdateStatus { get; set; }

        /// <summary>
        /// Returns user groups if they could be loaded from the application folder. Note that
        /// the cached application info does not work for this purpose, because it does not store
        /// the user groups.
        /// </summary>
        public ServerConfigurations UserGroups { get; private set; }

        /// <summary>
        /// Get a flag telling if user groups loaded from the hard disk. If the flag is
        /// false, please don't rely on the user groups.
        /// </summary>
        public bool UserGroupsValid { get; private set; }

        /// <summary>
        /// Returns a flag telling whether the current application can be updated or not. 
        /// </summary>
        public bool Updateable { get; private set; }
    }
}
