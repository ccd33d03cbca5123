// Replacement for the launcher framework's current user rights check.
using System;
using System.Security.Principal;

namespace Nokia.CareSuite.Framework.SystemOperations.ServiceContracts
{
    /// <summary>
    /// The rights of the user running the process.
    /// </summary>
    public class OsCurrentUser
    {
        private static readonly OsCurrentUser s_Instance = new OsCurrentUser();

        public static OsCurrentUser Instance
        {
            get { return s_Instance; }
        }

        /// <summary>
        /// Gets whether the user is an administrator (root where there are no Windows roles).
        /// </summary>
        public bool IsAdministrator
        {
            get
            {
                if (Environment.OSVersion.Platform == PlatformID.Unix)
                {
                    return Environment.UserName == "root";
                }
                return new WindowsPrincipal(WindowsIdentity.GetCurrent()).IsInRole(WindowsBuiltInRole.Administrator);
            }
        }

        /// <summary>
        /// Gets whether the user is a system operator.
        /// </summary>
        public bool IsSystemOperator
        {
            get
            {
                if (Environment.OSVersion.Platform == PlatformID.Unix)
                {
                    return false;
                }
                return new WindowsPrincipal(WindowsIdentity.GetCurrent()).IsInRole(WindowsBuiltInRole.SystemOperator);
            }
        }
    }
}
