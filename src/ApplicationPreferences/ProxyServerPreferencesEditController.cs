using Nokia.CareSuite.Framework.Preferences;
using Nokia.CareSuite.Framework.Preferences.Editing;
using Nokia.CareSuite.ServiceToolFramework.UserCredentialManagement;
using Nokia.CareSuite.Framework.Service.ServiceManagement;

namespace Nokia.CareSuite.ApplicationPreferences
{
    /// <summary>
    /// Controller for proxy server preferences.
    /// </summary>
    public class ProxyServerPreferencesEditController : PreferenceEditViewController
    {
        #region Class constructors

        /// <summary>
        /// Creates an instance of the preference preference edit controller
        /// </summary>
        /// <param name="manager">
        /// ComponentPreferencesManager: CannotBeNull
        /// </param>
        /// <param name="serviceManager">
        /// ServiceManager CannotBeNull
        /// </param>
        public ProxyServerPreferencesEditController(ComponentPreferencesManager manager, ServiceManager serviceManager) :
            base(manager, serviceManager)
        {
            // ServiceManager is set by the base constructor. The model loads proxy settings at
            // once, so the credential manager service must be registered before this controller is
            // created.
            var credentialManager = ServiceManager.GetService<UserCredentialManager>();
            Model = new ProxyServerPreferencesEditModel(manager, credentialManager);
        }

        #endregion

        #region Properties

        /// <summary>
        /// Model used with the MVC pattern.
        /// </summary>
        public new ProxyServerPreferencesEditModel Model
        {
            // The as-cast yields null if the base model holds any other type. Only this class and
            // its subclasses can set it.
            get { return base.Model as ProxyServerPreferencesEditModel; }
            protected set { base.Model = value; }
        }

        #endregion
    }
}
