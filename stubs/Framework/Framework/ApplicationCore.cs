// Replacement for the launcher framework's application core: owns the service manager and the
// application preferences manager.
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Xml;
using Nokia.CareSuite.Framework.Preferences;
using Nokia.CareSuite.Framework.Service.ServiceManagement;

namespace Nokia.CareSuite.Framework
{
    /// <summary>
    /// Holds the services of one application.
    /// </summary>
    public class ApplicationCore : IDisposable
    {
        /// <summary>
        /// The name of the user preferences file kept in the preferences folder.
        /// </summary>
        public const string UserPreferencesFileName = "UserPreferences.xml";

        /// <summary>
        /// Gets or sets the default preferences; later documents override earlier ones.
        /// </summary>
        public ReadOnlyCollection<XmlDocument> DefaultPreferences { get; set; }

        /// <summary>
        /// Gets the service manager, created by <see cref="Initialize"/>.
        /// </summary>
        public ServiceManager ServiceManager { get; private set; }

        /// <summary>
        /// Creates the service manager and registers the preferences manager, holding the defaults
        /// overlaid by the user file in the preferences folder.
        /// </summary>
        public void Initialize()
        {
            ServiceManager = new ServiceManager();
            string userFile = Path.Combine(PreferencesLocationPolicy.PreferencesLocationFolder, UserPreferencesFileName);
            ServiceManager.AddService(new ApplicationPreferencesManager(DefaultPreferences, userFile));
        }

        /// <summary>
        /// Stops the services.
        /// </summary>
        public void Dispose()
        {
            if (ServiceManager != null)
            {
                ServiceManager.StopServices();
            }
        }
    }
}
