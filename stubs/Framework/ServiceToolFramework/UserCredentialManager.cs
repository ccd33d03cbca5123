// Replacement for the launcher framework's user credential manager. It keeps the proxy settings
// in the preferences and stands in for the sign-in service: the document at a server
// configuration's AuthenticationUrl lists the accepted "user:password" lines.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Xml;
using Nokia.CareSuite.Framework;
using Nokia.CareSuite.Framework.Model;
using Nokia.CareSuite.Framework.Preferences;
using Nokia.CareSuite.Framework.Service;
using Nokia.Enterprise.Repository;

namespace Nokia.CareSuite.ServiceToolFramework.UserCredentialManagement
{
    /// <summary>
    /// Checks and keeps user credentials and the proxy settings.
    /// </summary>
    public class UserCredentialManager : ServiceBase
    {
        private const string CredentialsFileName = "Credentials.xml";
        private readonly Dictionary<int, UserCredential> m_Credentials = new Dictionary<int, UserCredential>();

        #region Proxy

        /// <summary>
        /// Gets the proxy settings kept in the preferences.
        /// </summary>
        public ProxySettings GetProxySettingsFromFile()
        {
            ApplicationPreferencesManager preferences = Preferences;
            return new ProxySettings
            {
                ProxyMode = (ProxyMode)Enum.Parse(typeof(ProxyMode), preferences.GetPreference<string>("ProxyServer/Mode").Value, true),
                Address = preferences.GetPreference<string>("ProxyServer/Address").Value,
                Port = preferences.GetPreference<string>("ProxyServer/Port").Value,
                UserName = preferences.GetPreference<string>("ProxyServer/UserName").Value,
                Password = XOREncryptDecrypt.Decrypt(preferences.GetPreference<string>("ProxyServer/Password").Value)
            };
        }

        /// <summary>
        /// Keeps the proxy settings in the preferences and saves them at once.
        /// </summary>
        public void SetProxy(ProxySettings settings)
        {
            ApplicationPreferencesManager preferences = Preferences;
            Set(preferences, "ProxyServer/Mode", settings.ProxyMode.ToString());
            Set(preferences, "ProxyServer/Address", settings.Address);
            Set(preferences, "ProxyServer/Port", settings.Port);
            Set(preferences, "ProxyServer/UserName", settings.UserName);
            Set(preferences, "ProxyServer/Password", XOREncryptDecrypt.Encrypt(settings.Password));
            preferences.SavePreferences();
        }

        /// <summary>
        /// Gets the proxy of the settings: none, the system's, or the manual address and port with
        /// the user's credentials.
        /// </summary>
        public IWebProxy GetProxy()
        {
            ProxySettings settings = GetProxySettingsFromFile();
            switch (settings.ProxyMode)
            {
                case ProxyMode.InternetSettings:
                    return WebRequest.GetSystemWebProxy();
                case ProxyMode.Manual:
                    // The address may carry its http:// scheme, as the preferences editor accepts.
                    string address = settings.Address.StartsWith("http://") ? settings.Address : "http://" + settings.Address;
                    var proxy = new WebProxy(new UriBuilder(address) { Port = int.Parse(settings.Port, CultureInfo.InvariantCulture) }.Uri);
                    if (!string.IsNullOrEmpty(settings.UserName))
                    {
                        proxy.Credentials = new NetworkCredential(settings.UserName, settings.Password);
                    }
                    return proxy;
                default:
                    return new WebProxy();
            }
        }

        #endregion

        #region Credentials

        /// <summary>
        /// Checks the login and keeps it as the application's credentials; remembers it for the
        /// server configuration when asked.
        /// </summary>
        public void CheckAndAddCredentials(string userName, string password, ServerConfiguration serverConfiguration,
            string applicationName, string applicationVersion, int applicationId, bool remember, IWebProxy proxy)
        {
            CheckAndSaveCredential(userName, password, serverConfiguration, applicationName, applicationVersion, remember, proxy);
            lock (m_Credentials)
            {
                m_Credentials[applicationId] = new UserCredential(userName, password, serverConfiguration);
            }
        }

        /// <summary>
        /// Checks the login; remembers it for the server configuration when asked.
        /// </summary>
        /// <exception cref="UnauthorizedAccessException">The login is refused.</exception>
        /// <exception cref="WebException">The sign-in document cannot be read.</exception>
        public void CheckAndSaveCredential(string userName, string password, ServerConfiguration serverConfiguration,
            string applicationName, string applicationVersion, bool remember, IWebProxy proxy)
        {
            if (string.IsNullOrEmpty(userName))
            {
                throw new UnauthorizedAccessException("A user name is needed.");
            }
            string accepted;
            using (var client = new WebClient())
            {
                if (proxy != null)
                {
                    client.Proxy = proxy;
                }
                accepted = client.DownloadString(serverConfiguration.AuthenticationUrl);
            }
            string login = userName + ":" + password;
            bool found = false;
            foreach (string line in accepted.Split('\n'))
            {
                found |= line.Trim('\r') == login;
            }
            if (!found)
            {
                throw new UnauthorizedAccessException("The user name or the password is not correct.");
            }
            if (remember)
            {
                SaveCookie(new UserCredential(userName, password, serverConfiguration));
            }
        }

        /// <summary>
        /// Gets the credentials kept for the application, or null.
        /// </summary>
        public UserCredential GetCredentials(int applicationId)
        {
            lock (m_Credentials)
            {
                UserCredential credential;
                return m_Credentials.TryGetValue(applicationId, out credential) ? credential : null;
            }
        }

        /// <summary>
        /// Gets the credentials remembered for the server configuration, or null.
        /// </summary>
        public UserCredential ReadCookie(ServerConfiguration serverConfiguration)
        {
            XmlElement cookie = FindCookie(LoadCookies(), serverConfiguration.Name);
            return cookie == null
                ? null
                : new UserCredential(cookie.GetAttribute("Login"), XOREncryptDecrypt.Decrypt(cookie.GetAttribute("Password")), serverConfiguration);
        }

        /// <summary>
        /// Makes the credentials remembered for the server configuration the application's
        /// credentials.
        /// </summary>
        /// <returns>The credentials, or null when none are remembered.</returns>
        public UserCredential ReadCookieAndSave(ServerConfiguration serverConfiguration, int applicationId)
        {
            UserCredential credential = ReadCookie(serverConfiguration);
            if (credential != null)
            {
                lock (m_Credentials)
                {
                    m_Credentials[applicationId] = credential;
                }
            }
            return credential;
        }

        #endregion

        #region Private members

        private ApplicationPreferencesManager Preferences
        {
            get { return ServiceManager.GetService<ApplicationPreferencesManager>(); }
        }

        private static string CookieFile
        {
            get { return Path.Combine(PreferencesLocationPolicy.PreferencesLocationFolder, CredentialsFileName); }
        }

        private static void Set(ApplicationPreferencesManager preferences, string path, string value)
        {
            PreferenceEditObject<string> edit = preferences.RequestPreferenceForEditing(preferences.GetPreference<string>(path));
            edit.Preference.Value = value ?? string.Empty;
            edit.Commit();
        }

        private static XmlDocument LoadCookies()
        {
            var document = new XmlDocument();
            if (File.Exists(CookieFile))
            {
                document.Load(CookieFile);
            }
            else
            {
                document.AppendChild(document.CreateElement("Credentials"));
            }
            return document;
        }

        private static XmlElement FindCookie(XmlDocument document, string serverName)
        {
            foreach (XmlElement cookie in document.DocumentElement.ChildNodes)
            {
                if (cookie.GetAttribute("Server") == serverName)
                {
                    return cookie;
                }
            }
            return null;
        }

        private static void SaveCookie(UserCredential credential)
        {
            XmlDocument document = LoadCookies();
            XmlElement cookie = FindCookie(document, credential.ServerConfiguration.Name);
            if (cookie == null)
            {
                cookie = document.CreateElement("Credential");
                cookie.SetAttribute("Server", credential.ServerConfiguration.Name);
                document.DocumentElement.AppendChild(cookie);
            }
            cookie.SetAttribute("Login", credential.Login);
            cookie.SetAttribute("Password", XOREncryptDecrypt.Encrypt(credential.Password));
            Directory.CreateDirectory(Path.GetDirectoryName(CookieFile));
            document.Save(CookieFile);
        }

        #endregion
    }

    /// <summary>
    /// A login accepted for a server configuration.
    /// </summary>
    public class UserCredential
    {
        internal UserCredential(string login, string password, ServerConfiguration serverConfiguration)
        {
            Login = login;
            Password = password;
            ServerConfiguration = serverConfiguration;
        }

        public string Login { get; private set; }

        public string Password { get; private set; }

        public ServerConfiguration ServerConfiguration { get; private set; }
    }

    /// <summary>
    /// The proxy settings as edited.
    /// </summary>
    public class ProxySettings
    {
        public ProxyMode ProxyMode { get; set; }

        public string Address { get; set; }

        public string Port { get; set; }

        public string UserName { get; set; }

        public string Password { get; set; }
    }
}
