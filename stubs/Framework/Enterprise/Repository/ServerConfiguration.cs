// Replacement for the enterprise library's server configurations (user groups): an XML list of
// ServerConfiguration elements.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Xml.Serialization;
using System.IO;

namespace Nokia.Enterprise.Repository
{
    /// <summary>
    /// How a server checks logins.
    /// </summary>
    public enum AuthenticationMethod
    {
        Caspian,
        Ctn,
        Gaia
    }

    /// <summary>
    /// One user group: where it signs in and where its repository is.
    /// </summary>
    public class ServerConfiguration
    {
        public string Name { get; set; }

        public string AuthenticationUrl { get; set; }

        public string RepositoryUrl { get; set; }

        public bool AuthenticationRequired { get; set; }

        public AuthenticationMethod AuthenticationMethod { get; set; }

        public override string ToString()
        {
            return Name;
        }
    }

    /// <summary>
    /// A list of user groups read from a file such as
    /// <c>&lt;ServerConfigurations&gt;&lt;ServerConfiguration&gt;&lt;Name&gt;...&lt;/Name&gt;...&lt;/ServerConfiguration&gt;&lt;/ServerConfigurations&gt;</c>.
    /// </summary>
    public class ServerConfigurations : Collection<ServerConfiguration>
    {
        private static readonly XmlSerializer Serializer =
            new XmlSerializer(typeof(List<ServerConfiguration>), new XmlRootAttribute("ServerConfigurations"));

        /// <summary>
        /// Adds the user groups of the file.
        /// </summary>
        public void LoadFromFile(string path)
        {
            using (var stream = File.OpenRead(path))
            {
                foreach (ServerConfiguration configuration in (List<ServerConfiguration>)Serializer.Deserialize(stream))
                {
                    Add(configuration);
                }
            }
        }
    }
}
