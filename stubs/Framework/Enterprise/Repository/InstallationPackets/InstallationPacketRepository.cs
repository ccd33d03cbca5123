// Replacement for the enterprise library's installation packet repository. A repository is a
// folder, reached through file:// or http://, holding packets.xml:
// <Packets><Packet><PacketId/><ApplicationId/><Version/><File/></Packet>...</Packets>
// with each packet's file beside it. A downloaded file is marked as a program, as any download
// is on Windows, so that an installer other than a Windows Installer package can be started.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Runtime.InteropServices;
using System.Xml.Serialization;

namespace Nokia.Enterprise.Repository.InstallationPackets
{
    /// <summary>
    /// One installation packet of an application.
    /// </summary>
    [XmlType("Packet")]
    public class InstallationPacket
    {
        public string PacketId { get; set; }

        public int ApplicationId { get; set; }

        public string Version { get; set; }

        /// <summary>
        /// Gets or sets the packet's file, relative to the repository.
        /// </summary>
        public string File { get; set; }
    }

    /// <summary>
    /// Finds and downloads the installation packets of a repository.
    /// </summary>
    public class InstallationPacketRepository
    {
        private const string PacketListName = "packets.xml";
        private const int ChunkSize = 16384;
        private static readonly XmlSerializer Serializer =
            new XmlSerializer(typeof(List<InstallationPacket>), new XmlRootAttribute("Packets"));

        public InstallationPacketRepository()
        {
            AccessProperties = new ServerAccessProperties();
        }

        public event EventHandler<FileDownloadStartedEventArgs> FileDownloadStarted;

        public event EventHandler<FileDownloadProgressEventArgs> FileDownloadProgress;

        public event EventHandler<FileDownloadCompletedEventArgs> FileDownloadCompleted;

        public event EventHandler<InstallationPacketDownloadStartedEventArgs> InstallationPacketDownloadStarted;

        public event EventHandler<DownloadProgressEventArgs> DownloadProgress;

        public event EventHandler<InstallationPacketDownloadCompletedEventArgs> InstallationPacketDownloadCompleted;

        /// <summary>
        /// Gets or sets the server, user and proxy of the requests.
        /// </summary>
        public ServerAccessProperties AccessProperties { get; set; }

        /// <summary>
        /// Finds the packet of the application with the highest version, or null.
        /// </summary>
        public InstallationPacket FindLatestPacket(int applicationId)
        {
            InstallationPacket latest = null;
            foreach (InstallationPacket packet in ReadPackets())
            {
                if (packet.ApplicationId == applicationId &&
                    (latest == null || CompareVersions(latest.Version, packet.Version) == VersionComparisonResult.VersionBisGreaterThanA))
                {
                    latest = packet;
                }
            }
            return latest;
        }

        /// <summary>
        /// Finds the latest packet of the application and compares the installed version (A) with
        /// the packet's (B).
        /// </summary>
        public InstallationPacket FindLatestPacket(int applicationId, string installedVersion, out VersionComparisonResult result)
        {
            InstallationPacket latest = FindLatestPacket(applicationId);
            result = latest == null ? VersionComparisonResult.VersionAisGreaterThanB : CompareVersions(installedVersion, latest.Version);
            return latest;
        }

        /// <summary>
        /// Copies the packet's file into the folder in chunks, raising the download events. A
        /// handler that sets Cancel on the progress arguments stops it: the partial file is
        /// removed and null is returned.
        /// </summary>
        /// <returns>The path of the downloaded file, or null when cancelled.</returns>
        public string DownloadPacket(string packetId, string targetDirectory)
        {
            InstallationPacket packet = ReadPackets().Find(p => p.PacketId == packetId);
            if (packet == null)
            {
                throw new ArgumentException("The repository has no packet '" + packetId + "'.", "packetId");
            }
            Raise(InstallationPacketDownloadStarted, new InstallationPacketDownloadStartedEventArgs());
            string target = Path.Combine(targetDirectory, Path.GetFileName(packet.File));
            bool cancelled = false;
            using (WebResponse response = CreateRequest(packet.File).GetResponse())
            using (Stream source = response.GetResponseStream())
            {
                long total = response.ContentLength;
                Raise(FileDownloadStarted, new FileDownloadStartedEventArgs());
                using (var output = new FileStream(target, FileMode.Create, FileAccess.Write))
                {
                    var buffer = new byte[ChunkSize];
                    long received = 0;
                    int read;
                    while ((read = source.Read(buffer, 0, buffer.Length)) > 0)
                    {
                        output.Write(buffer, 0, read);
                        received += read;
                        Raise(FileDownloadProgress, new FileDownloadProgressEventArgs());
                        var progress = new DownloadProgressEventArgs(total > 0 ? (int)(received * 100 / total) : 0);
                        Raise(DownloadProgress, progress);
                        if (progress.Cancel)
                        {
                            cancelled = true;
                            break;
                        }
                    }
                }
            }
            if (cancelled)
            {
                File.Delete(target);
            }
            Raise(FileDownloadCompleted, new FileDownloadCompletedEventArgs(cancelled));
            if (cancelled)
            {
                return null;
            }
            if (Environment.OSVersion.Platform == PlatformID.Unix)
            {
                // rwxr-xr-x
                chmod(target, 493);
            }
            Raise(InstallationPacketDownloadCompleted, new InstallationPacketDownloadCompletedEventArgs());
            return target;
        }

        /// <summary>
        /// Compares version A with version B part by part, numerically where both parts are numbers.
        /// </summary>
        private static VersionComparisonResult CompareVersions(string versionA, string versionB)
        {
            string[] a = (versionA ?? string.Empty).Split('.');
            string[] b = (versionB ?? string.Empty).Split('.');
            for (int i = 0; i < Math.Max(a.Length, b.Length); i++)
            {
                string partA = i < a.Length ? a[i] : "0";
                string partB = i < b.Length ? b[i] : "0";
                long numberA, numberB;
                int comparison = long.TryParse(partA, out numberA) && long.TryParse(partB, out numberB)
                    ? numberA.CompareTo(numberB)
                    : string.CompareOrdinal(partA, partB);
                if (comparison != 0)
                {
                    return comparison > 0 ? VersionComparisonResult.VersionAisGreaterThanB : VersionComparisonResult.VersionBisGreaterThanA;
                }
            }
            return VersionComparisonResult.Equal;
        }

        private List<InstallationPacket> ReadPackets()
        {
            using (WebResponse response = CreateRequest(PacketListName).GetResponse())
            using (Stream stream = response.GetResponseStream())
            {
                return (List<InstallationPacket>)Serializer.Deserialize(stream);
            }
        }

        private WebRequest CreateRequest(string relativePath)
        {
            string repository = AccessProperties.ServerConfiguration.RepositoryUrl;
            var baseUri = new Uri(repository.EndsWith("/") ? repository : repository + "/");
            WebRequest request = WebRequest.Create(new Uri(baseUri, relativePath));
            if (AccessProperties.Proxy != null)
            {
                request.Proxy = AccessProperties.Proxy;
            }
            if (!string.IsNullOrEmpty(AccessProperties.UserName))
            {
                request.Credentials = new NetworkCredential(AccessProperties.UserName, AccessProperties.Password);
            }
            if (AccessProperties.DownloadIdleTimeout > 0)
            {
                request.Timeout = AccessProperties.DownloadIdleTimeout;
            }
            return request;
        }

        [DllImport("libc", SetLastError = true)]
        private static extern int chmod(string path, uint mode);

        private void Raise<TArgs>(EventHandler<TArgs> handler, TArgs args) where TArgs : EventArgs
        {
            if (handler != null)
            {
                handler(this, args);
            }
        }
    }
}
