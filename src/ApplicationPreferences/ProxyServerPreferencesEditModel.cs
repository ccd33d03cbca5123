/*
 * Holds editable proxy settings loaded from the credential manager and fires a data-changed event
 * when a property actually changes value. Validate checks the fields only in Manual mode and
 * reports the first problem it finds through a validation-failed event. SavePreferences writes the
 * current values back through the credential manager, and CancelChanges reloads the stored values.
 */
using System;
using System.Globalization;
using Nokia.CareSuite.Framework.Preferences;
using Nokia.CareSuite.Framework.Preferences.Editing;
using Nokia.CareSuite.ServiceToolFramework.UserCredentialManagement;
using Nokia.CareSuite.Properties;
using Nokia.CareSuite.Framework.Model;

namespace Nokia.CareSuite.ApplicationPreferences
{
    /// <summary>
    /// Model for proxy server settings.
    /// </summary>
    public class ProxyServerPreferencesEditModel : PreferenceEditViewModel
    {
        #region Fields

        /// <summary>
        /// Used both to load the settings (constructor and CancelChanges) and to save them
        /// (SavePreferences).
        /// </summary>
        private readonly UserCredentialManager credentialManager;
        private ProxyMode proxyMode;
        private string address = string.Empty;
        /// <summary>
        /// Starts as null, unlike the other strings, until LoadPreferences assigns it in the
        /// constructor.
        /// </summary>
        private string port;
        private string userName = string.Empty;
        private string password = string.Empty;

        #endregion

        #region Class constructors

        /// <summary>
        /// Creates an instance of the model.
        /// </summary>
        /// <param name="componentPreferencesManager">
        /// Component preferences manager: CannotBeNull
        /// </param>
        /// <param name="userCredentialManager">
        /// User credential manager service
        /// </param>
        /// <exception cref="ArgumentNullException">
        /// The manager parameter cannot be the null reference.
        /// </exception>
        /// <exception cref="InitializationException">
        /// The initialization of the model fails.
        /// </exception>
        public ProxyServerPreferencesEditModel(ComponentPreferencesManager componentPreferencesManager,
                                                UserCredentialManager userCredentialManager)
            : base(componentPreferencesManager)
        {
            credentialManager = userCredentialManager;
            // LoadPreferences writes the fields directly rather than the properties, so loading
            // fires no data-changed events.
            LoadPreferences();
        }

        #endregion

        #region Properties

        /// <summary>
        /// Proxy mode.
        /// </summary>
        internal ProxyMode ProxyMode
        {
            get { return proxyMode; }
            set
            {
                // Assigning the current value again is silent; the event fires only on a real
                // change.
                if (proxyMode != value)
                {
                    proxyMode = value;
                    FireDataChangedEvent();
                }
            }
        }

        /// <summary>
        /// URI address for proxy.
        /// </summary>
        internal string Address
        {
            get { return address; }
            set
            {
                // String != compares by value, so an equal string assigned again does not fire the
                // event.
                if (address != value)
                {
                    address = value;
                    FireDataChangedEvent();
                }
            }
        }

        /// <summary>
        /// Port number for proxy server.
        /// </summary>
        internal string Port
        {
            get { return port; }
            set
            {
                if (port != value)
                {
                    port = value;
                    FireDataChangedEvent();
                }
            }
        }

        /// <summary>
        /// User name for proxy server.
        /// </summary>
        internal string UserName
        {
            get { return userName; }
            set
            {
                if (userName != value)
                {
                    userName = value;
                    FireDataChangedEvent();
                }
            }
        }

        /// <summary>
        /// Password for proxy server.
        /// </summary>
        internal string Password
        {
            get { return password; }
            set
            {
                if (password != value)
                {
                    password = value;
                    FireDataChangedEvent();
                }
            }
        }

        #endregion
        
        #region Public methods

        /// <summary>
        /// Saves the proxy server preferences.
        /// </summary>
        public override void SavePreferences()
        {
            // The current property values are saved as they are; SavePreferences does not call
            // Validate itself.
            var proxySettings = new ProxySettings
                                    {
                                        ProxyMode = ProxyMode,
                                        Address = Address,
                                        Port = Port,
                                        UserName = UserName,
                                        Password = Password
                                    };

            // Set the proxy settings
            credentialManager.SetProxy(proxySettings);
        }

        /// <summary>
        /// Cancels the proxy server preferences changes.
        /// </summary>
        public override void CancelChanges()
        {
            // restore the saved values
            LoadPreferences();
        }

        /// <summary>
        /// Validates the user entered or changed data.
        /// </summary>
        /// <returns>
        /// Ture if the data is valid, otherwise false.
        /// </returns>
        public override bool Validate()
        {
            // Only Manual mode is checked. Any other mode returns true at the end, even with an
            // empty address or port.
            if (ProxyMode == ProxyMode.Manual)
            {
                if (string.IsNullOrEmpty(address))
                {
                    FireValidationFailedEvent(new PreferenceDataValidationErrorEventArgs(Resources.PreferencesValidation_ProxyServerAddress));
                    return false;
                }

                if (string.IsNullOrEmpty(port))
                {
                    FireValidationFailedEvent(new PreferenceDataValidationErrorEventArgs(Resources.PreferencesValidation_ProxyServerPort));
                    return false;
                }

                // TryParse into ushort limits the port to 0–65535. "8080" passes, while "70000"
                // and "-1" fail and report the port message.
                ushort portNumber;
                if (!ushort.TryParse(Port, NumberStyles.Number, CultureInfo.InvariantCulture, out portNumber))
                {
                    FireValidationFailedEvent(new PreferenceDataValidationErrorEventArgs(Resources.PreferencesValidation_ProxyServerPort));
                    return false;
                }

                if (!ValidAddress())
                {
                    FireValidationFailedEvent(new PreferenceDataValidationErrorEventArgs(Resources.PreferencesValidation_ProxyUriNotValid));
                    return false;
                }

                // A password without a user name is rejected; a user name without a password is
                // accepted.
                if (!string.IsNullOrEmpty(Password) && string.IsNullOrEmpty(UserName))
                {
                    FireValidationFailedEvent(new PreferenceDataValidationErrorEventArgs(Resources.PreferencesValidation_UsernameMissing));
                    return false;
                }

                return true;
            }

            return true;
        }

        #endregion

        /// <summary>
        /// Reads the stored settings and overwrites all five fields, so unsaved edits are
        /// discarded.
        /// </summary>
        private void LoadPreferences()
        {
            var proxySettings = credentialManager.GetProxySettingsFromFile();

            proxyMode = proxySettings.ProxyMode;
            address = proxySettings.Address;
            port = proxySettings.Port;
            userName = proxySettings.UserName;
            password = proxySettings.Password;
        }

        private bool ValidAddress()
        {
            var uri = address.StartsWith("http://") ? address : "http://" + address;

            try
            {
                // Either an unparsable URI or a port that Convert.ToInt32 cannot read throws here.
                // The catch turns that into false.
                var uriBuilder = new UriBuilder(new Uri(uri))
                {
                    Port = Convert.ToInt32(port)
                };

                // The resulting string is discarded; only whether building the Uri throws matters.
                uriBuilder.Uri.ToString();

                return true;
            }
            catch { return false; }
        }
    }
}
