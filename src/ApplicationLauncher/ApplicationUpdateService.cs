using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;

using Nokia.CareSuite.Framework;
using Nokia.CareSuite.Framework.Service;
using Nokia.Enterprise.Repository.InstallationPackets;

using Nokia.CareSuite.Framework.Diagnostics;
using Nokia.CareSuite.Framework.Model;
using Nokia.CareSuite.Framework.Resources;
using Nokia.CareSuite.ServiceToolFramework.UserCredentialManagement;

namespace Nokia.CareSuite.ApplicationLauncher
{
    /// <summary>
    /// Represents a class for checking application updates of RD service tools.
    /// </summary>
    public sealed class ApplicationUpdateService : ServiceBase
    {
        #region Private member fields

        /// <summary>
        /// The reference to application core.
        /// </summary>
        private readonly ApplicationCore applicationCore;
        
        /// <summary>
        /// The update informations of updatable applications.
        /// </summary>
        private List<ApplicationUpdateInfo> updateInfos;
        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="ApplicationUpdateService"/> class.
        /// </summary>
        /// <param name="applicationCore">The application core which has started this service.</param>
        public ApplicationUpdateService(ApplicationCore applicationCore)
        {
            // The core is checked here so a missing one fails at construction rather than on a
            // later call.
            if (applicationCore == null)
            {
                throw new ArgumentNullException("applicationCore");
            }

            this.applicationCore = applicationCore;

            // The list starts empty, so ApplicationUpdateInfos yields nothing until
            // ReadUpdateInfos has run.
            updateInfos = new List<ApplicationUpdateInfo>();
        }

        #endregion

        #region Properties
        /// <summary>
        /// Gets update informations of updatable applications.
        /// </summary>
        /// <value>The application update infos.</value>
        public IEnumerable<ApplicationUpdateInfo> ApplicationUpdateInfos
        {
            get
            {
              // The lock covers only the usability check and the read of the reference. The caller
              // gets the live list, not a copy, and enumerates it outside the lock.
              lock (updateInfosProtector)
                {
                    ThrowExceptionIfServiceIsNotUsable();
                    return updateInfos;
                }
            }
        }
        
        /// <summary>
        /// This object protects unordered property from multithreading issues.
        /// </summary>
        private object updateInfosProtector = new object();

        #endregion

        #region Public Methods

        /// <summary>
        /// Checks if there is a newer version of application available for a application info item.
        /// </summary>
        /// <param name="info">The application info.</param>
        /// <param name="userCredential">The user credential.</param>
        public void CheckForUpdates(ApplicationUpdateInfo info, UserCredential userCredential)
        {

            // A null info is ignored, and no status is changed.
            if (info != null)
            {
                Nokia.Enterprise.Repository.ServerAccessProperties accessProps = GetServerAccessProperties(info, userCredential);

                bool newerVersionAvailable;
                // The packet can come back null when the server has nothing for this application,
                // and the out flag is set either way.
                info.InstallationPacket = this.FindInstallationPacket(info.ApplicationInfo, accessProps, out newerVersionAvailable);

                if (info.InstallationPacket != null)
                {
                    // There are three outcomes: a packet and a newer version gives OutOfDate, a
                    // packet that is not newer gives UpToDate, and no packet gives
                    // NotAvailable.
                    info.UpdateStatus = newerVersionAvailable ? UpdateStatus.OutOfDate : UpdateStatus.UpToDate;
                }
                else
                {
                    info.UpdateStatus = UpdateStatus.NotAvailable;
                }
            }
        }

        /// <summary>
        /// Starts this service.
        /// </summary>
        public override void StartService()
        {
            base.StartService();
            CareSuiteTracer<ApplicationUpdateService>.WriteInformation("ApplicationUpdateService service has started.");

        }

        /// <summary>
        /// Stops this service.
        /// </summary>
        public override void StopService()
        {

            base.StopService();
            CareSuiteTracer<ApplicationUpdateService>.WriteInformation("ApplicationUpdateService service has stopped.");
        }

        #endregion

        #region Internal methods

        /// <summary>
        /// Downloads the installation packet.
        /// </summary>
        /// <param name="applicationUpdateInfo">The application update info.</param>
        /// <param name="userCredential">The user credential.</param>
        /// <param name="statusReceiver">The status receiver.</param>
        internal void DownloadInstallationPacket(ApplicationUpdateInfo applicationUpdateInfo, IUpdateStatusNotifications statusReceiver, UserCredential userCredential)
        {
            Nokia.Enterprise.Repository.InstallationPackets.InstallationPacketRepository repository = new Nokia.Enterprise.Repository.InstallationPackets.InstallationPacketRepository();
            // Access properties are rebuilt for every download, so the current credential and
            // proxy are always used.
            repository.AccessProperties = GetServerAccessProperties(applicationUpdateInfo,userCredential);

            ApplicationUpdateInstaller installer = new ApplicationUpdateInstaller(repository);         

            try
            {
                CareSuiteTracer<ApplicationUpdateService>.WriteInformation("Downloading application update.");
                // Handlers are attached only for this download and detached in the finally block,
                // whether the download succeeds or throws.
                installer.DownloadProgress += statusReceiver.OnDownloadProgress;
                installer.InstallationPacketDownloadCompleted += statusReceiver.OnInstallationPacketDownloadCompleted;
                installer.FileDownloadCanceled += statusReceiver.OnFileDownloadCanceled;

                // The executable path is stored only when the download returns without throwing.
                applicationUpdateInfo.InstallationExecutablePath = installer.DownloadInstallationPacket(applicationUpdateInfo.InstallationPacket);
            }
            catch(Exception ex)
            {
                // On failure the receiver is notified with a null sender and the exception is then
                // rethrown. Callers therefore get both the notification and the exception.
                DownloadFailedEventArgs downloadFailedArgs = new DownloadFailedEventArgs(ex);
                statusReceiver.OnInstallationPacketDownloadFailed(null, downloadFailedArgs);
                throw;
            }
            finally
            {
                installer.DownloadProgress -= statusReceiver.OnDownloadProgress;
                installer.InstallationPacketDownloadCompleted -= statusReceiver.OnInstallationPacketDownloadCompleted;
                installer.FileDownloadCanceled -= statusReceiver.OnFileDownloadCanceled;
            }
        }

        /// <summary>
        /// Reads the update infos.
        /// </summary>
        /// <param name="applicationInfos">The application info collection.</param>
        internal void ReadUpdateInfos(ReadOnlyCollection<ApplicationInfo> applicationInfos)
        {
            foreach (ApplicationInfo info in applicationInfos)
            {
                // Entries with a null or empty id are skipped. Ids already in the list are skipped
                // too, so repeated calls add only new applications and never update or remove
                // existing entries.
                if (!string.IsNullOrEmpty(info.ApplicationId))
                {
                    if (updateInfos.Find(i => info.ApplicationId == i.ApplicationInfo.ApplicationId) == null)
                    {
                        updateInfos.Add(new ApplicationUpdateInfo(info, null));
                    }
                }
            }
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Constructs the server access configuration.
        /// </summary>
        /// <param name="userCredential">The user server configuration.</param>
        /// <returns></returns>
        private Nokia.Enterprise.Repository.ServerAccessProperties GetServerAccessProperties(ApplicationUpdateInfo info,UserCredential userCredential)
        {
            Nokia.Enterprise.Repository.ServerAccessProperties accessProperties = new Nokia.Enterprise.Repository.ServerAccessProperties();
            accessProperties.ApplicationName = info.ApplicationInfo.FriendlyName;
            accessProperties.ApplicationVersion = info.ApplicationInfo.Version;
            accessProperties.ApplicationVendor = "Nokia";
            // With a credential, the server configuration and login come from it. Without one, the
            // first UserGroups entry is used, so UserGroups must hold at least one item or the
            // index throws.
            if (userCredential != null)
            {
                accessProperties.ServerConfiguration = userCredential.ServerConfiguration;
                accessProperties.UserName = userCredential.Login;
                accessProperties.Password = userCredential.Password;
                accessProperties.DownloadIdleTimeout = 60000;//1 min default
            }
            else
            {
                accessProperties.ServerConfiguration = info.UserGroups[0];//when there is no user login get serverconfiguration from application update info
                // Both branches set the same idle timeout of 60000.
                accessProperties.DownloadIdleTimeout = 60000;
            }
            UserCredentialManager userCredentialManager = ServiceManager.GetService<UserCredentialManager>();
            // The proxy is fetched on every call, so a changed proxy preference applies to the
            // next request. UserCredentialManager must already be registered, which
            // InitializeApplicationCore does before this service is created.
            accessProperties.Proxy = userCredentialManager.GetProxy();

            return accessProperties;
        }

        /// <summary>
        /// Finds the installation packet.
        /// </summary>
        /// <param name="applicationInfo">The application info.</param>
        /// <param name="serverAccess">The server access.</param>
        /// <param name="newerVersionAvailable">if set to <c>true</c> [newer version available].</param>
        /// <returns></returns>
        private InstallationPacket FindInstallationPacket(ApplicationInfo applicationInfo, Nokia.Enterprise.Repository.ServerAccessProperties serverAccess, out bool newerVersionAvailable)
        {
            Nokia.Enterprise.Repository.InstallationPackets.InstallationPacketRepository installationPacketRepository = new Nokia.Enterprise.Repository.InstallationPackets.InstallationPacketRepository();

            installationPacketRepository.AccessProperties = serverAccess;
            Nokia.Enterprise.VersionComparisonResult compResult;
            // ApplicationId must parse as an Int32, so "42" becomes 42. A non-numeric id throws
            // FormatException and one out of range throws OverflowException, and ReadUpdateInfos
            // rejects only empty ids.
            InstallationPacket installationPacket = installationPacketRepository.FindLatestPacket(int.Parse(applicationInfo.ApplicationId),
                applicationInfo.Version, out compResult);

            // Any comparison result other than a greater packet version B, including an equal
            // version, counts as not newer.
            newerVersionAvailable = compResult == Nokia.Enterprise.VersionComparisonResult.VersionBisGreaterThanA;

            return installationPacket;
        }

        /// <summary>
        /// delete temp directory
        /// </summary>
        /// <param name="applicationUpdateInfo"></param>
        /// <param name="userCredential"></param>
        internal void DeleteTempDirectory(ApplicationUpdateInfo applicationUpdateInfo, UserCredential userCredential)
        {
            Nokia.Enterprise.Repository.InstallationPackets.InstallationPacketRepository repository = new Nokia.Enterprise.Repository.InstallationPackets.InstallationPacketRepository();
            // The same access properties as a download are built here, so a null credential still
            // needs a UserGroups entry.
            repository.AccessProperties = GetServerAccessProperties(applicationUpdateInfo, userCredential);

            ApplicationUpdateInstaller installer = new ApplicationUpdateInstaller(repository);         

            // The temp directory is named by the application id in its string form.
            installer.DeleteTempDirectory(applicationUpdateInfo.ApplicationId.ToString());
        }

        #endregion
    }
}
