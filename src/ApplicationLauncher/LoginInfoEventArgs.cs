using System;
using Nokia.CareSuite.WinForms.Model;

namespace Nokia.CareSuite.ApplicationLauncher
{
    /// <summary>
    /// Class provides user authentication information.
    /// </summary>
    public class LoginInfoEventArgs : EventArgs
    {
        /// <summary>
        /// Stays null when the parameterless constructor is used, and the constructor below stores
        /// null as given. Readers of LoginInfo must allow for null.
        /// </summary>
        readonly LoginInfo _loginInfo;

        /// <summary>
        /// Sets the empty LoginInfoEventArgs
        /// </summary>
        public LoginInfoEventArgs()
        {
        }

        /// <summary>
        /// Creates an instance of <see cref="LoginInfo"/>
        /// </summary>
        /// <param name="loginInfo">
        /// <see cref="LoginInfo"/> object which contains the user information.
        /// </param>
        public LoginInfoEventArgs(LoginInfo loginInfo)
        {
            _loginInfo = loginInfo;
        }

        /// <summary>
        /// User login information.
        /// </summary>
        public LoginInfo LoginInfo
        {
            get { return _loginInfo; }
        }
    }
}
