// Replacement for the launcher framework's network status checker.
using System;
using System.Net.NetworkInformation;

namespace Nokia.CareSuite.Framework.Model
{
    /// <summary>
    /// Tells whether a network is available and when that changes.
    /// </summary>
    public static class NetworkStatusChecker
    {
        private static EventHandler s_NetworkAvailableChanged;

        /// <summary>
        /// Gets whether any network interface is up.
        /// </summary>
        public static bool IsNetworkAvailable
        {
            get
            {
                try
                {
                    return NetworkInterface.GetIsNetworkAvailable();
                }
                catch (NetworkInformationException)
                {
                    return true;
                }
            }
        }

        /// <summary>
        /// Raised when the network availability changes.
        /// </summary>
        public static event EventHandler NetworkAvailableChanged
        {
            add
            {
                if (s_NetworkAvailableChanged == null)
                {
                    NetworkChange.NetworkAvailabilityChanged += OnNetworkAvailabilityChanged;
                }
                s_NetworkAvailableChanged += value;
            }
            remove
            {
                s_NetworkAvailableChanged -= value;
                if (s_NetworkAvailableChanged == null)
                {
                    NetworkChange.NetworkAvailabilityChanged -= OnNetworkAvailabilityChanged;
                }
            }
        }

        private static void OnNetworkAvailabilityChanged(object sender, NetworkAvailabilityEventArgs e)
        {
            EventHandler handler = s_NetworkAvailableChanged;
            if (handler != null)
            {
                handler(null, EventArgs.Empty);
            }
        }
    }
}
