using System;
using Nokia.CareSuite.Framework;
using Nokia.CareSuite.Framework.Diagnostics;
using Nokia.CareSuite.Framework.Model;
using Nokia.CareSuite.Framework.Preferences;
using Nokia.CareSuite.Framework.Service;
using Nokia.Enterprise.Repository;

namespace Nokia.CareSuite.ApplicationLauncher
{
    /// <summary>
    /// Preferences handling for whole application launcher.
    /// </summary>
    public sealed class Preferences : ServiceBase
    {
        #region Member variables

        // Services used.
        private ApplicationCore m_ApplicationCore;
        /// <summary>
        /// Set only in StartService, so every property and SavePreferences depends on StartService
        /// having run first; before that this field is null.
        /// </summary>
        private ApplicationPreferencesManager m_PreferencesManager;

        #endregion

        #region IService implementation

        /// <summary>
        /// StartService method initializes service's started state
        /// and gets the preferences manager used by this service.
        /// </summary>
        public override void StartService()
        {
            // The manager is fetched before base.StartService so that the service never reports
            // itself started without a preferences manager to serve from.
            m_PreferencesManager =
                m_ApplicationCore.ServiceManager.GetService<ApplicationPreferencesManager>();

            base.StartService();

            CareSuiteTracer<Preferences>.WriteInformation("Preferences service has started.");
        }

        /// <summary>
        /// StopService method uninitializes service's started state.
        /// </summary>
        public override void StopService()
        {
            base.StopService();

            CareSuiteTracer<Preferences>.WriteInformation("Preferences service has stopped.");
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Save the preference changes to disk.
        /// </summary>
        public void SavePreferences()
        {
            // Refuses to save when the service is not in a usable state, instead of failing later
            // inside the manager.
            ThrowExceptionIfServiceIsNotUsable();

            m_PreferencesManager.SavePreferences();
        }

        #endregion

        #region Public properties

        /// <summary>
        /// A reference to the application core.
        /// </summary>
        public ApplicationCore ApplicationCore
        {
            get { return m_ApplicationCore; }
            set { m_ApplicationCore = value; }
        }

        /// <summary>
        /// Get or set the preference HideWhenMinimized. If true, the
        /// window will be hidden when the minimize button is clicked.
        /// </summary>
        public bool HideWhenMinimized
        {
            get
            {
                Preference<bool> preference =
                    m_PreferencesManager.GetPreference<bool>("HideWhenMinimized");

                return preference.Value;
            }
            set
            {
                Preference<bool> preference =
                    m_PreferencesManager.GetPreference<bool>("HideWhenMinimized");

                // Every setter follows the same order: read the preference, request an edit object
                // for it, assign the value, then commit. Assigning without Commit leaves the edit
                // uncommitted.
                PreferenceEditObject<bool> editObject =
                    m_PreferencesManager.RequestPreferenceForEditing<bool>(preference);

                editObject.Preference.Value = value;

                // Commit applies the change in memory only; nothing reaches disk until
                // SavePreferences is called.
                editObject.Commit();
            }
        }

        /// <summary>
        /// Get or set the preference MinimizeWhenApplicationIsLaunched.
        /// If true, the window is minimized when any application is
        /// launched.
        /// </summary>
        public bool MinimizeWhenApplicationIsLaunched
        {
            get
            {
                Preference<bool> preference =
                    m_PreferencesManager.GetPreference<bool>("MinimizeWhenApplicationIsLaunched");

                return preference.Value;
            }
            set
            {
                Preference<bool> preference =
                    m_PreferencesManager.GetPreference<bool>("MinimizeWhenApplicationIsLaunched");

                PreferenceEditObject<bool> editObject =
                    m_PreferencesManager.RequestPreferenceForEditing<bool>(preference);

                editObject.Preference.Value = value;

                editObject.Commit();
            }
        }

        /// <summary>
        /// Get or set the preference DisplayAlwaysOnTop. If true, the
        /// window is always on top of other windows. The preference is
        /// currently presented only through code. It's not visible in
        /// the Options window.
        /// </summary>
        public bool DisplayAlwaysOnTop
        {
            get
            {
                Preference<bool> preference =
                    m_PreferencesManager.GetPreference<bool>("DisplayAlwaysOnTop");

                return preference.Value;
            }
            set
            {
                Preference<bool> preference =
                    m_PreferencesManager.GetPreference<bool>("DisplayAlwaysOnTop");

                PreferenceEditObject<bool> editObject =
                    m_PreferencesManager.RequestPreferenceForEditing<bool>(preference);

                editObject.Preference.Value = value;

                editObject.Commit();
            }
        }

        /// <summary>
        /// Get the preference UpdateServerConfigurationName.
        /// The preference is readonly. The user isn't allowed
        /// to change it.
        /// </summary>
        public string ServerConfigurationName
        {
            get
            {
                Preference<string> preference =
                    m_PreferencesManager.GetPreference<string>("ServerConfiguration/ServerName");

                return preference.Value;
            }
        }

        /// <summary>
        /// Get the preference ServerConfigurationAuthenticationUrl.
        /// The preference is readonly. The user isn't allowed
        /// to change it.
        /// </summary>
        public string ServerConfigurationAuthenticationUrl
        {
            get
            {
                Preference<string> preference =
                    m_PreferencesManager.GetPreference<string>("ServerConfiguration/AuthenticationUrl");

                return preference.Value;
            }
        }

        /// <summary>
        /// Get the preference ServerConfigurationRepositoryUrl.
        /// The preference is readonly. The user isn't allowed
        /// to change it.
        /// </summary>
        public string ServerConfigurationRepositoryUrl
        {
            get
            {
                Preference<string> preference =
                    m_PreferencesManager.GetPreference<string>("ServerConfiguration/RepositoryUrl");

                return preference.Value;
            }
        }

        /// <summary>
        /// Get the preference ServerConfigurationAuthenticationMethod.
        /// The preference is readonly. The user isn't allowed
        /// to change it.
        /// </summary>
        public AuthenticationMethod ServerConfigurationAuthenticationMethod
        {
            get
            {
                Preference<string> preference =
                    m_PreferencesManager.GetPreference<string>("ServerConfiguration/AuthenticationMethod");

                string value = preference.Value;
                // Caspian is the fallback: any stored value other than the exact, case-sensitive
                // names Ctn or Gaia, including null or empty, maps to Caspian.
                AuthenticationMethod configAuthMethod = AuthenticationMethod.Caspian;
                if (value == AuthenticationMethod.Ctn.ToString())
                {
                    configAuthMethod = AuthenticationMethod.Ctn;
                }
                else if (value == AuthenticationMethod.Gaia.ToString())
                {
                    configAuthMethod = AuthenticationMethod.Gaia;
                }

                return configAuthMethod;
            }
        }

        /// <summary>
        /// Get the preference ServerConfigurationAuthenticationRequired.
        /// The preference is readonly. The user isn't allowed
        /// to change it.
        /// </summary>
        public bool ServerConfigurationAuthenticationRequired
        {
            get
            {
                Preference<bool> preference =
                    m_PreferencesManager.GetPreference<bool>("ServerConfiguration/AuthenticationRequired");

                return preference.Value;
            }
        }

        /// <summary>
        /// Get the preference UpdateServerConfigurationName for NSU Pro.
        /// The preference is readonly. The user isn't allowed
        /// to change it.
        /// </summary>
        public string NsuProServerConfigurationName
        {
            get
            {
                Preference<string> preference =
                    m_PreferencesManager.GetPreference<string>("NsuProServerConfiguration/ServerName");

                return preference.Value;
            }
        }

        /// <summary>
        /// Get the preference ServerConfigurationAuthenticationUrl for NSU Pro.
        /// The preference is readonly. The user isn't allowed
        /// to change it.
        /// </summary>
        public string NsuProServerConfigurationAuthenticationUrl
        {
            get
            {
                Preference<string> preference =
                    m_PreferencesManager.GetPreference<string>("NsuProServerConfiguration/AuthenticationUrl");

                return preference.Value;
            }
        }

        /// <summary>
        /// Get the preference ServerConfigurationRepositoryUrl for NSU Pro.
        /// The preference is readonly. The user isn't allowed
        /// to change it.
        /// </summary>
        public string NsuProServerConfigurationRepositoryUrl
        {
            get
            {
                Preference<string> preference =
                    m_PreferencesManager.GetPreference<string>("NsuProServerConfiguration/RepositoryUrl");

                return preference.Value;
            }
        }

        /// <summary>
        /// Get the preference ServerConfigurationAuthenticationMethod for NSU Pro.
        /// The preference is readonly. The user isn't allowed
        /// to change it.
        /// </summary>
        public AuthenticationMethod NsuProServerConfigurationAuthenticationMethod
        {
            get
            {
                Preference<string> preference =
                    m_PreferencesManager.GetPreference<string>("NsuProServerConfiguration/AuthenticationMethod");

                string value = preference.Value;
                // Same mapping as the main server configuration: anything other than an exact Ctn
                // or Gaia name gives Caspian.
                AuthenticationMethod configAuthMethod = AuthenticationMethod.Caspian;
                if (value == AuthenticationMethod.Ctn.ToString())
                {
                    configAuthMethod = AuthenticationMethod.Ctn;
                }
                else if (value == AuthenticationMethod.Gaia.ToString())
                {
                    configAuthMethod = AuthenticationMethod.Gaia;
                }

                return configAuthMethod;
            }
        }

        /// <summary>
        /// Get the preference ServerConfigurationAuthenticationRequired for NSU Pro.
        /// The preference is readonly. The user isn't allowed
        /// to change it.
        /// </summary>
        public bool NsuProServerConfigurationAuthenticationRequired
        {
            get
            {
                Preference<bool> preference =
                    m_PreferencesManager.GetPreference<bool>("NsuProServerConfiguration/AuthenticationRequired");

                return preference.Value;
            }
        }
        
        /// <summary>
        /// Get or set the preference PreviousLoginUserName.
        /// </summary>
        public string PreviousLoginUserName
        {
            get
            {
                Preference<string> preference =
                    m_PreferencesManager.GetPreference<string>("PreviousLoginData/PreviousLoginUserName");

                return preference.Value;
            }

            set
            {
                Preference<string> preference =
                    m_PreferencesManager.GetPreference<string>("PreviousLoginData/PreviousLoginUserName");

                PreferenceEditObject<string> editObject =
                    m_PreferencesManager.RequestPreferenceForEditing<string>(preference);

                editObject.Preference.Value = value;

                editObject.Commit();
            }
        }
        
        /// <summary>
        /// Get or set the preference PreviousLoginUserGroup.
        /// </summary>
        public string PreviousLoginUserGroup
        {
            get
            {
                Preference<string> preference =
                    m_PreferencesManager.GetPreference<string>("PreviousLoginData/PreviousLoginUserGroup");

                return preference.Value;
            }

            set
            {
                Preference<string> preference =
                    m_PreferencesManager.GetPreference<string>("PreviousLoginData/PreviousLoginUserGroup");

                PreferenceEditObject<string> editObject =
                    m_PreferencesManager.RequestPreferenceForEditing<string>(preference);

                editObject.Preference.Value = value;

                editObject.Commit();
            }
        }
        
        /// <summary>
        /// Get the user selected proxy mode. 
        /// </summary>
        public ProxyMode ProxyMode
        {
            get
            {
                Preference<string> preference =
                    m_PreferencesManager.GetPreference<string>("ProxyServer/Mode");

                string preferenceString = preference.Value;

                // An empty or whitespace value throws ArgumentException here, rather than letting
                // Enum.Parse raise its own error.
                if (preferenceString == null || preferenceString.Trim() == string.Empty)
                {
                    throw new ArgumentException();
                }

                // The parse ignores case, so "manual" and "Manual" both match; a name that is not
                // a ProxyMode member still throws ArgumentException.
                ProxyMode resultingEnum =
                    (ProxyMode)Enum.Parse(typeof(ProxyMode), preferenceString, true);

                return resultingEnum;
            }
        }

        /// <summary>
        /// Get the user defined proxy server address.
        /// </summary>
        public string ProxyServerAddress
        {
            get
            {
                Preference<string> preference =
                    m_PreferencesManager.GetPreference<string>("ProxyServer/Address");

                return preference.Value;
            }
        }

        /// <summary>
        /// Get the user defined proxy server port.
        /// </summary>
        public int ProxyServerPort
        {
            get
            {
                Preference<string> preference =
                    m_PreferencesManager.GetPreference<string>("ProxyServer/Port");

                string value = preference.Value;

                // The port is stored as a string; a null, empty or non-numeric value makes
                // Int32.Parse throw, and parsing uses the current culture.
                return Int32.Parse(value);
            }
        }

        /// <summary>
        /// Get the user defined username for proxy server.
        /// </summary>
        public string ProxyServerUsername
        {
            get
            {
                Preference<string> preference =
                    m_PreferencesManager.GetPreference<string>("ProxyServer/UserName");

                return preference.Value;
            }
        }

        /// <summary>
        /// Get the user defined password for proxy server.
        /// </summary>
        public string ProxyServerPassword
        {
            get
            {
                Preference<string> preference =
                    m_PreferencesManager.GetPreference<string>("ProxyServer/Password");

                // The stored value is kept encoded and is decoded on every read, so callers always
                // receive the decoded form.
                return XOREncryptDecrypt.Decrypt(preference.Value);
            }
        }
        #endregion
    }
}
