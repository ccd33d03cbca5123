// Replacement for the enterprise library's server access properties.
using System.Net;

namespace Nokia.Enterprise.Repository
{
    /// <summary>
    /// What a repository request sends: the application, the user, the server and the proxy.
    /// </summary>
    public class ServerAccessProperties
    {
        public string ApplicationName { get; set; }

        public string ApplicationVersion { get; set; }

        public string ApplicationVendor { get; set; }

        public string UserName { get; set; }

        public string Password { get; set; }

        public ServerConfiguration ServerConfiguration { get; set; }

        /// <summary>
        /// Gets or sets how long, in milliseconds, a download may wait for data.
        /// </summary>
        public int DownloadIdleTimeout { get; set; }

        public IWebProxy Proxy { get; set; }
    }
}
