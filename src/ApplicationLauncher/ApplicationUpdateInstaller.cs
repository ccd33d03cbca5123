/*
 * Downloads installation packets from a repository into a per-application folder under the system
 * temp path, and starts a downloaded installer as a separate process. During a download it
 * attaches handlers to the repository's progress events and re-raises each one as its own event
 * with itself as sender. A finally block detaches those handlers again, so they do not pile up
 * across calls. It also watches NetworkStatusChecker during the download, so that a WebException
 * can be reported either as a lost connection or as a general connection problem. A dictionary
 * keyed by application id holds server access properties, seeded at construction with the
 * repository's own properties under "default".
 */
using System;

using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using Nokia.CareSuite.Framework.Diagnostics;
using Nokia.CareSuite.Framework.Model;
using Nokia.CareSuite.Properties;
using Nokia.CareSuite.WinForms.Model;
using Nokia.Enterprise.Repository;
using Nokia.Enterprise.Repository.InstallationPackets;

namespace Nokia.CareSuite.ApplicationLauncher
{

    /// <summary>
    /// Gets updates from the repository and installs them.
    /// </summary>
    public sealed class ApplicationUpdateInstaller
    {
        #region [ Private members ]

        /// <summary>
        /// Maps an application id to the server access properties built for it, plus the "default"
        /// entry taken from the repository at construction; no member of this class removes
        /// entries.
        /// </summary>
        private readonly Dictionary<string, ServerAccessProperties> infosDictionary;

        private readonly InstallationPacketRepository installationPacketRepository;

        /// <summary>
        /// Network availability at the start of the current download, cleared by the
        /// network-changed handler if the connection drops; it is read only when a WebException is
        /// caught, to choose the extra message text.
        /// </summary>
        bool m_WasNetworkAvailableDuringDownload;

        #endregion // Private members

        #region [ Constructors ]

        /// <summary>
        /// Initializes a new instance of the <see cref="ApplicationUpdateInstaller"/> class.
        /// </summary>
        /// <param name="installationPacketRepository">The installation packet repository.</param>
        public ApplicationUpdateInstaller(InstallationPacketRepository installationPacketRepository)
        {
            infosDictionary = new Dictionary<string, ServerAccessProperties>();
            this.installationPacketRepository = installationPacketRepository;
            // Keeps the repository's original properties under "default" so
            // ChangeAccessPropertiesToDefault can restore them; a null repository makes this line
            // throw NullReferenceException.
            this.infosDictionary["default"] = installationPacketRepository.AccessProperties;
        }

        #endregion // Constructors

        #region [ Public events ]
        /// <summary>
        /// Occurs when file downlaod has started.
        /// </summary>
        public event EventHandler<FileDownloadStartedEventArgs> FileDownloadStarted;

        /// <summary>
        /// Occurs while the downloading of a file is in progress.
        /// </summary>
        public event EventHandler<FileDownloadProgressEventArgs> FileDownloadProgress;

        /// <summary>
        /// Occurs when the downloading of a file has completed, either successfully or unsuccessfully.
        /// </summary>
        public event EventHandler<FileDownloadCompletedEventArgs> FileDownloadCompleted;

        /// <summary>
        /// Occurs when ApplicationPacket downloading has completed, either successfully or unsuccessfully.
        /// </summary>
        public event EventHandler<InstallationPacketDownloadCompletedEventArgs> InstallationPacketDownloadCompleted;

        /// <summary>
        /// Occurs when ApplicationPacket downloading has started.
        /// </summary>
        public event EventHandler<InstallationPacketDownloadStartedEventArgs> InstallationPacketDownloadStarted;

        /// <summary>
        /// Occurs when the installation has started.
        /// </summary>
        public event EventHandler<InstallationEventArgs> InstallationStarted;

        /// <summary>
        /// Occurs when the download progres changes.
        /// </summary>
        public event EventHandler<DownloadProgressEventArgs> DownloadProgress;

        /// <summary>
        /// Occurs when the downloading of a file has been canceled.
        /// </summary>
        public event EventHandler<FileDownloadCompletedEventArgs> FileDownloadCanceled;
        #endregion // Public events

        #region [ Public properties ]

        /// <summary>
        /// Gets the InstallationPacketRepository.
        /// </summary>
        public InstallationPacketRepository InstallationPacketRepository
        {
            // Returns the same repository instance given to the constructor; callers changing its
            // AccessProperties affect every later download made through this installer.
            get { return installationPacketRepository; }
        }

        #endregion // Public properties

        #region [ Public methods ]

        /// <summary>
        /// Installs the packed specified
        /// </summary>
        /// <param name="applicationUpdateInfo">Object containing needed information to perform the installation.</param>
        public void InstallPacket(ApplicationUpdateInfo applicationUpdateInfo)
        {
            // The validation checks sit inside the try, so the catch blocks below decide which
            // exceptions pass through unchanged and which get wrapped.
            try
            {
                if (applicationUpdateInfo == null)
                    throw new ArgumentNullException("applicationUpdateInfo", Resources.ApplicationUpdateInfoCannotBeNull);

                if (string.IsNullOrEmpty(applicationUpdateInfo.InstallationExecutablePath))
                    throw new ArgumentNullException("applicationUpdateInfo", Resources.InstallationExecutablePathCannotBeNull);

                if (!File.Exists(applicationUpdateInfo.InstallationExecutablePath))
                    throw new ArgumentException(Resources.InstallationExecutablePathTargetDoesNotExist, "applicationUpdateInfo");

                // Only a file name is set, so the installer gets no arguments; Dispose releases
                // this Process object but does not stop the started installer, and nothing here
                // waits for it or reads its exit code.
                Process installationProcess = new Process() { StartInfo = { FileName = applicationUpdateInfo.InstallationExecutablePath } };
                installationProcess.Start();
                installationProcess.Dispose();
                // Fires only after Start returns, so handlers see an installer that has already
                // been launched; handler exceptions are logged inside FireInstallationStartedEvent
                // and never reach the catch blocks below.
                FireInstallationStartedEvent(applicationUpdateInfo);

            }
            catch (ArgumentNullException)
            {
                // Validation failures from the checks above are rethrown as they are, so callers
                // can tell bad input from a failed launch.
                throw;
            }
            catch (ArgumentException)
            {
                // ArgumentNullException derives from ArgumentException, so this catch would also
                // handle it; either way the original exception keeps its stack trace.
                throw;
            }
            catch (Exception ex)
            {
                // Any other failure, for example the process failing to start, is wrapped in
                // InstallationPacketInstallException with the original as the inner exception.
                throw new InstallationPacketInstallException(Resources.InstallationPacketInstallException, ex);
            }
        }

        /// <summary>
        /// Downloads an installation packet and returns the local path where the installation packet has been downlaoded
        /// </summary>
        /// <param name="installationPacket">The installation packet that should be downloaded</param>
        /// <returns></returns>
        public string DownloadInstallationPacket(InstallationPacket installationPacket)
        {
            // Checked before the try so a null packet surfaces as ArgumentNullException rather
            // than being wrapped as a download failure.
            if (installationPacket == null)
            {
                throw new ArgumentNullException("installationPacket", Resources.InstallationPacketCannotBeNull);
            }

            try
            {
                // Reset for each download, so a network drop during an earlier download does not
                // affect this one's error message.
                this.m_WasNetworkAvailableDuringDownload = NetworkStatusChecker.IsNetworkAvailable;
                this.SubscribeToNetworkStatusCheckerEvents();

                // The folder is named after the application id, so repeated downloads of the same
                // application reuse one folder; for an id "42" the path is the temp path followed
                // by "42".
                DirectoryInfo temporaryDirectory = GetTemporaryDirectory(installationPacket.ApplicationId.ToString());
                // Subscriptions are meant to last only for the DownloadPacket call below; the
                // finally block removes them even if this line or the download throws.
                this.SubscribeToInstallationPacketRepositoryEvents();
                // Repository events raised during this call reach the On... handlers below and are
                // re-raised to this installer's subscribers.
                string localPackPath = this.installationPacketRepository.DownloadPacket(installationPacket.PacketId, temporaryDirectory.FullName);
                return localPackPath;
            }
            catch (System.Net.WebException webEx)
            {
                string exceptionMessageToRaise = Resources.InstallationPacketDownloadException;
                // Example: the network is up at the start and then drops, so the handler clears
                // the flag and the message gets the "not available" text; if it stayed up
                // throughout, the message asks the user to check the connection.
                if (!this.m_WasNetworkAvailableDuringDownload)
                {
                    exceptionMessageToRaise += " " + Resources.InstallationPacketDownload_NetworkConnectionNotAvailable;
                }
                else
                {
                    exceptionMessageToRaise += " " + Resources.InstallationPacketDownload_CheckNetworkConnection;
                }
                throw new InstallationPacketDownloadException(exceptionMessageToRaise, webEx);
            }
            catch (Exception ex)
            {
                // Any non-web failure, including one from creating the temp folder, always gets
                // the check-connection text.
                string exceptionMessageToRaise = Resources.InstallationPacketDownloadException;
                exceptionMessageToRaise += " " + Resources.InstallationPacketDownload_CheckNetworkConnection;
                throw new InstallationPacketDownloadException(exceptionMessageToRaise, ex);
            }
            finally
            {
                // A separate try, so a failure while removing handlers is only logged and does not
                // replace the exception or the returned path of the outer block.
                try
                {
                    this.UnsubscribeFromNetworkStatusCheckerEvents();
                    this.UnsubscribeToInstallationPacketRepositoryEvents();
                }
                catch (Exception ex)
                {
                    CareSuiteTracer<ApplicationUpdateInstaller>.WriteError(
                        ex,
                        "An error occurred while attempting to remove event handlers for InstallationPacketRepository events.");
                }
            }
        }

        /// <summary>
        /// NetworkAvailableChanged is reached through the type name, so while subscribed it holds a
        /// reference to this instance; each subscribe must be paired with this call.
        /// </summary>
        void UnsubscribeFromNetworkStatusCheckerEvents()
        {
            NetworkStatusChecker.NetworkAvailableChanged -= this.OnNetworkStatusCheckerNetworkAvailableChanged;
        }

        void SubscribeToNetworkStatusCheckerEvents()
        {
            NetworkStatusChecker.NetworkAvailableChanged += this.OnNetworkStatusCheckerNetworkAvailableChanged;
        }

        /// <summary>
        /// Each call adds one handler per event, so a second call without unsubscribing would
        /// forward every repository event twice; DownloadInstallationPacket pairs it with exactly
        /// one unsubscribe.
        /// </summary>
        void SubscribeToInstallationPacketRepositoryEvents()
        {
            this.installationPacketRepository.FileDownloadStarted += this.OnFileDownloadStarted;
            this.installationPacketRepository.FileDownloadProgress += this.OnFileDownloadProgress;
            this.installationPacketRepository.FileDownloadCompleted += this.OnFileDownloadCompleted;
            this.installationPacketRepository.InstallationPacketDownloadStarted += this.OnInstallationPacketDownloadStarted;
            this.installationPacketRepository.DownloadProgress += this.OnDownloadProgress;
            this.installationPacketRepository.InstallationPacketDownloadCompleted += this.OnInstallationPacketDownloadCompleted;
        }

        void UnsubscribeToInstallationPacketRepositoryEvents()
        {
            this.installationPacketRepository.FileDownloadStarted -= this.OnFileDownloadStarted;
            this.installationPacketRepository.FileDownloadProgress -= this.OnFileDownloadProgress;
            this.installationPacketRepository.FileDownloadCompleted -= this.OnFileDownloadCompleted;
            this.installationPacketRepository.InstallationPacketDownloadStarted -= this.OnInstallationPacketDownloadStarted;
            this.installationPacketRepository.DownloadProgress -= this.OnDownloadProgress;
            this.installationPacketRepository.InstallationPacketDownloadCompleted -= this.OnInstallationPacketDownloadCompleted;
        }

        /// <summary>
        /// The argument is used directly as a subfolder name of the temp path; an existing folder
        /// is returned as it is, with whatever files it already holds.
        /// </summary>
        private static DirectoryInfo GetTemporaryDirectory(string randomDirectoryPrefix)
        {
            string tempPath = Path.GetTempPath();
            string temporaryDirectoryPath = Path.Combine(tempPath, randomDirectoryPrefix);
            DirectoryInfo temporaryDirectory = new DirectoryInfo(temporaryDirectoryPath);

            if (!temporaryDirectory.Exists)
            {
                temporaryDirectory.Create();
            }

            return temporaryDirectory;
        }

        /// <summary>
        /// Copying the delegate to a local first means a handler removed on another thread between
        /// the null check and the call cannot cause a NullReferenceException.
        /// </summary>
        void FireInstallationStartedEvent(ApplicationUpdateInfo applicationUpdateInfo)
        {
            try
            {
                EventHandler<InstallationEventArgs> localInstallationStarted = this.InstallationStarted;
                if (localInstallationStarted != null)
                {
                    localInstallationStarted(this, new InstallationEventArgs(applicationUpdateInfo));
                }
            }
            catch (Exception ex)
            {
                CareSuiteTracer<ApplicationUpdateInstaller>.WriteError(
                    ex,
                    "An error occurred while attempting to raise the InstallationStarted event.");
            }
        }

        /// <summary>
        /// Adds a new entry in the dictionary for the specified application if it does not exist
        /// </summary>
        /// <param name="loginInfo"></param>
        /// <param name="info"></param>
        public void LoginInfoReceived(LoginInfo loginInfo, ApplicationInfo info)
        {
            // The first login for an application id wins and later ones are ignored; a null info
            // with a non-null loginInfo throws NullReferenceException, and a null ApplicationId
            // makes ContainsKey throw ArgumentNullException.
            if (loginInfo != null && !this.infosDictionary.ContainsKey(info.ApplicationId))
            {
                ServerAccessProperties serverAccessProperties = new ServerAccessProperties
                {
                    ApplicationName = info.FriendlyName,
                    ApplicationVersion = info.Version,
                    Password = loginInfo.Password,
                    ServerConfiguration = loginInfo.ServerConfiguration,
                    UserName = loginInfo.UserName
                };
                // ApplicationVersion is taken from info.Version, which reads the file version from
                // disk at this moment and is null if that file is missing.
                this.infosDictionary[info.ApplicationId] = serverAccessProperties;
            }
        }

        /// <summary>
        /// Changes the access properties in the InstallationPacketRepository to application default access properties
        /// </summary>
        private void ChangeAccessPropertiesToDefault()
        {
            // The "default" key is set in the constructor, so this lookup cannot miss; it puts
            // back the properties the repository had when the installer was created.
            this.installationPacketRepository.AccessProperties = this.infosDictionary["default"];
        }

        /// <summary>
        /// Deletes the temporary directory with the specified identifier.
        /// </summary>
        /// <param name="directoryPrefix">The directory prefix</param>
        internal void DeleteTempDirectory(string directoryPrefix)
        {
            // Only IOException is caught and logged; other failures, such as an access denial,
            // propagate to the caller.
            try
            {
                DirectoryInfo temporaryDirectory = GetTemporaryDirectory(directoryPrefix);
                if (temporaryDirectory.Exists)
                {
                    // The recursive delete removes the folder together with every downloaded
                    // packet inside it.
                    temporaryDirectory.Delete(true);
                    CareSuiteTracer<ApplicationUpdateInstaller>.WriteInformation(string.Format("Temp directory: \"{0}\" removed", temporaryDirectory.FullName));
                }
            }
            catch (IOException ex)
            {
                CareSuiteTracer<ApplicationUpdateInstaller>.WriteWarning(ex, "Exception while removing temp directory.");
            }
        }

        #endregion // Public methods

        #region [ Private methods ]

        /// <summary>
        /// Only drops are recorded: a later recovery does not set the flag back, so a drop at any
        /// point during the download selects the "not available" text.
        /// </summary>
        void OnNetworkStatusCheckerNetworkAvailableChanged(object sender, EventArgs e)
        {
            if (!NetworkStatusChecker.IsNetworkAvailable)
            {
                this.m_WasNetworkAvailableDuringDownload = false;
            }
        }

        /// <summary>
        /// Each forwarding handler raises the event with this installer as sender and passes the
        /// repository's event args on unchanged; subscriber exceptions are logged instead of
        /// flowing back into the repository.
        /// </summary>
        void OnFileDownloadStarted(object sender, FileDownloadStartedEventArgs e)
        {
            try
            {
                EventHandler<FileDownloadStartedEventArgs> localDownloadStarted = this.FileDownloadStarted;

                if (localDownloadStarted != null)
                {
                    localDownloadStarted(this, e);
                }
            }
            catch (Exception ex)
            {
                CareSuiteTracer<ApplicationUpdateInstaller>.WriteError(
                    ex,
                    "An error occured while attempting to raise the FileDownloadStarted events.");
            }
        }

        void OnFileDownloadProgress(object sender, FileDownloadProgressEventArgs e)
        {
            try
            {
                EventHandler<FileDownloadProgressEventArgs> localDownloadProgress = this.FileDownloadProgress;

                if (localDownloadProgress != null)
                {
                    localDownloadProgress(this, e);
                }
            }
            catch (Exception ex)
            {
                CareSuiteTracer<ApplicationUpdateInstaller>.WriteError(
                    ex,
                    "An error occured while attempting to raise the FileDownloadProgress events.");
            }
        }

        void OnFileDownloadCompleted(object sender, FileDownloadCompletedEventArgs e)
        {
            try
            {
                EventHandler<FileDownloadCompletedEventArgs> localDownloadCompleted = this.FileDownloadCompleted;

                if (localDownloadCompleted != null)
                {
                    localDownloadCompleted(this, e);
                }
                // A cancelled download raises FileDownloadCompleted first and then
                // FileDownloadCanceled with the same args; because both share one try, an
                // exception from a completed handler skips the canceled event.
                if (e.Cancelled)
                {
                    //Raise cancel event
                    EventHandler<FileDownloadCompletedEventArgs> localDownloadCanceledCompleted = this.FileDownloadCanceled;

                    if (localDownloadCanceledCompleted != null)
                    {
                        localDownloadCanceledCompleted(this, e);
                    }
                }

            }
            catch (Exception ex)
            {
                CareSuiteTracer<ApplicationUpdateInstaller>.WriteError(
                    ex,
                    "An error occured while handling the FileDownloadCompleted event.");
            }

        }

        void OnInstallationPacketDownloadStarted(
            object sender,
            InstallationPacketDownloadStartedEventArgs e)
        {
            try
            {
                EventHandler<InstallationPacketDownloadStartedEventArgs> localInstallationPacketDownloadStarted = this.InstallationPacketDownloadStarted;

                if (localInstallationPacketDownloadStarted != null)
                {
                    localInstallationPacketDownloadStarted(this, e);
                }
            }
            catch (Exception ex)
            {
                CareSuiteTracer<ApplicationUpdateInstaller>.WriteError(ex, "An error occured while attempting to raise the InstallationPacketDownloadStarted event.");
            }
        }

        /// <summary>
        /// Re-raised to subscribers with this installer as sender; errors thrown by them are logged
        /// only.
        /// </summary>
        void OnInstallationPacketDownloadCompleted(
            object sender,
            InstallationPacketDownloadCompletedEventArgs e)
        {
            try
            {
                EventHandler<InstallationPacketDownloadCompletedEventArgs> localInstallationPacketDownloadCompleted = this.InstallationPacketDownloadCompleted;

                if (localInstallationPacketDownloadCompleted != null)
                {
                    localInstallationPacketDownloadCompleted(this, e);
                }
            }
            catch (Exception ex)
            {
                CareSuiteTracer<ApplicationUpdateInstaller>.WriteError(
                    ex,
                    "An error occured while attempting to raise the InstallationPacketDownloadCompleted");
            }
        }

        /// <summary>
        /// Forwards the repository's overall progress unchanged; handler exceptions are logged so
        /// they cannot interrupt the running download.
        /// </summary>
        void OnDownloadProgress(object sender, DownloadProgressEventArgs e)
        {
            try
            {
                EventHandler<DownloadProgressEventArgs> localDownloadProgress = this.DownloadProgress;

                if (localDownloadProgress != null)
                {
                    localDownloadProgress(this, e);
                }
            }
            catch (Exception ex)
            {
                CareSuiteTracer<ApplicationUpdateInstaller>.WriteError(ex, "An error has occured while attempting to raise the DownloadProgress event.");
            }
        }
        #endregion // Private methods
    }
}
