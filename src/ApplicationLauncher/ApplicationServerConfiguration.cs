using Nokia.Enterprise.Repository;

namespace Nokia.CareSuite.ApplicationLauncher
{
    /// <summary>
    /// Server configurations of an application.
    /// </summary>
    public class ApplicationServerConfiguration
    {
        /// <summary>
        /// Server configurations of the application.
        /// </summary>
        public ServerConfigurations ServerConfigurations { get; private set; }

        /// <summary>
        /// Information of the application.
        /// </summary>
        public ApplicationInfo ApplicationInfo { get; private set; }

        /// <summary>
        /// Creates an instance of the class.
        /// </summary>
        /// <param name="serverConfigurations">Server configurations of the application.</param>
        /// <param name="applicationInfo">Information of the application.</param>
        public ApplicationServerConfiguration(ServerConfigurations serverConfigurations, ApplicationInfo applicationInfo)
        {
            // Both values are stored as given, null included, and cannot change after
            // construction.
            ServerConfigurations = serverConfigurations;
            ApplicationInfo = applicationInfo;
        }
    }
}
