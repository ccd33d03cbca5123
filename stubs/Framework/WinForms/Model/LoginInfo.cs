// Replacement for the launcher framework's login information.
using Nokia.Enterprise.Repository;

namespace Nokia.CareSuite.WinForms.Model
{
    /// <summary>
    /// The user name, password and server configuration given in the login dialog.
    /// </summary>
    public class LoginInfo
    {
        public LoginInfo()
        {
        }

        internal LoginInfo(string userName, string password, ServerConfiguration serverConfiguration)
        {
            UserName = userName;
            Password = password;
            ServerConfiguration = serverConfiguration;
        }

        public string UserName { get; private set; }

        public string Password { get; private set; }

        public ServerConfiguration ServerConfiguration { get; private set; }
    }
}
