using System;
using System.Diagnostics;
using System.Text.RegularExpressions;
using Nokia.CareSuite.Framework.Diagnostics;
using Nokia.CareSuite.Framework.Platform;
using Nokia.CareSuite.Framework.Service;
using Nokia.CareSuite.Properties;
using Nokia.CareSuite.ApplicationLauncher;
using System.IO;
using System.Windows.Forms;
using System.Threading;

namespace Nokia.CareSuite.ApplicationLauncher
{
    /// <summary>
    /// This class implements the service to download and install specified applications.
    /// </summary>
    public sealed class ApplicationInstallService : ServiceBase
    {
        #region Private fields

        private Nokia.CareSuite.Framework.ApplicationCore applicationCore;
        private ApplicationUpdateInfo currentAppUpdateInfo;      
        private IInstallStatusNotifications currentStatusReceiver;
        /// <summary>
        /// The progress state fields are updated only by the Windows Installer callback and are
        /// never reset between installs except by a type-0 progress message.
        /// </summary>
        private bool enableActionData = false;
        private int progressTotal = 0;
        private bool forwardProgress = false;
        private int progress = 0;
        private int progressStep = 0;
        private bool scriptInProgress = false;
        
        /// <summary>
        /// Handle for the last installation error that occured.
        /// </summary>
        private bool installationFailed;

        /// <summary>
        /// Saves the Reference to the original method for displaying info dialogs to the user during installation
        /// </summary>
        private MsiInstaller.MsiInstallUIHandler oldHandler;
        
        /// <summary>
        /// Saves the Reference to new method for displaying info dialogs to the user during installation
        /// </summary>
        private MsiInstaller.MsiInstallUIHandler newHandler;
     
        #endregion

        #region Construction
        /// <summary>
        /// Constructs an instance of the application installation service.
        /// </summary>
        public ApplicationInstallService(Nokia.CareSuite.Framework.ApplicationCore applicationCore)
        {
            currentAppUpdateInfo = null;
            this.applicationCore = applicationCore;
            scriptInProgress = false;

            // Set defaults.
            installationFailed = false;
        }
        #endregion

        #region Synchronisation
        object syncRoot = new object();
        #region manual reset event
        /// <summary>
        /// Flag to determine if the installation is already in progress.
        /// </summary>
        ManualResetEvent installationInProgrss = new ManualResetEvent(false);
        #endregion
        #region Reference to current installtion process sequence
        /// <summary>
        /// Incremented on every callback that arrives during an install, outside the lock.
        /// </summary>
        int sequenceID = -1;
        #endregion
        #endregion

        #region Events
        /// <summary>
        /// Installation started event.
        /// </summary>
        public event EventHandler<InstallationEventArgs> InstallationStarted;
        /// <summary>
        /// Installation progress update event.
        /// </summary>
        public event EventHandler<InstallationProgressEventArgs> InstallationProgress;
        /// <summary>
        /// Installation finished notification event.
        /// </summary>
        public event EventHandler<InstallationEventArgs> InstallationFinished;
        /// <summary>
        /// Installation failed notification event.
        /// </summary>
        public event EventHandler<InstallationFailedEventArgs> InstallationFailed;
        #endregion

        #region Public methods
        #region Install packet
        /// <summary>
        /// Installs the specified update.
        /// </summary>
        /// <param name="applicationUpdateInfo">Information about the packet that needs to be installed.</param>
        /// <param name="statusReceiver">An implementation of the <see cref="Nokia.CareSuite.ApplicationLauncher.IInstallStatusNotifications"/>
        /// interface, if this parameter is null, the install service will try to use the already registered instance.
        /// If the parameter is null and there is no already registered instance the exception will be thrown.</param>
        /// <exception cref="System.ArgumentNullException">The <paramref name="applicationUpdateInfo"/> parameter is null - OR
        /// The <see cref="Nokia.CareSuite.ApplicationLauncher.ApplicationUpdateInfo.InstallationExecutablePath"/> parameter in the
        /// <paramref name="applicationUpdateInfo"/> parameter is null.</exception>
        /// <exception cref="Nokia.CareSuite.ApplicationLauncher.InstallationPacketInstallException">The attempt to install the packet
        /// has failed, see the inner exception for more details.</exception>
        public void InstallPacket(ApplicationUpdateInfo applicationUpdateInfo, IInstallStatusNotifications statusReceiver)
        {

            if (applicationUpdateInfo == null)
            {
                // The parameter is not valid.
                throw new ArgumentNullException("applicationUpdateInfo", Resources.ApplicationUpdateInfoCannotBeNull);
            }

            // A null or empty path throws ArgumentNullException even for the empty case, matching
            // the documented contract.
            if (string.IsNullOrEmpty(applicationUpdateInfo.InstallationExecutablePath))
            {
                // The parameter is not valid.
                throw new ArgumentNullException("applicationUpdateInfo", Resources.InstallationExecutablePathCannotBeNull);
            }

            if (!File.Exists( applicationUpdateInfo.InstallationExecutablePath))
            {
                // The parameter is not valid.
                throw new ArgumentException(Resources.InstallationExecutablePathTargetDoesNotExist, "applicationUpdateInfo");
            }

            // A null receiver keeps the previously registered one instead of clearing it.
            if (statusReceiver != null)
            {
                // Save the current event receiver.
                currentStatusReceiver = statusReceiver;
            }

            try
            {
                currentAppUpdateInfo = applicationUpdateInfo;
                // The application must not be running while it is being updated.
                if (ApplicationIsRunning())
                {
                    string displayMessageBox = string.Format("Installation cannot be continue.\nPlease close '{0}' and try again.",
                        currentAppUpdateInfo.ApplicationName);
                    // A running target aborts the install with only a warning progress event and
                    // the restart flag; no failure event is raised and no exception is thrown.
                    FireInstallationProgressEvent(displayMessageBox, 0, 0, ProgressType.Warning, true);
                    
                }
                else
                {
                    // The failure flag is reset before each attempt because progress forwarding to
                    // the receiver is suppressed while it is set.
                    installationFailed = false;
                    if (IsMsiInstaller(applicationUpdateInfo.InstallationExecutablePath))
                    {
                        FireInstallationStartedEvent(applicationUpdateInfo);

                        HandleMsiInstallation(applicationUpdateInfo, currentAppUpdateInfo.InstallationExecutablePath);
                    }
                    else
                    {
                        FireInstallationStartedEvent(applicationUpdateInfo);
                        HandleNoneMsiInstallation(currentAppUpdateInfo);
                        FireInstallationFinishedEvent(applicationUpdateInfo);
                        // Any non-MSI install exits the launcher right after starting the
                        // installer, so the finished event only means the installer was launched.
                        Application.Exit();        // Avoids conflicts between updatable applications.
                    }
                    
                }
            }
            catch (Exception exception)
            {
                Trace.TraceError("An error occured while installing a packet.\n" + exception);
                FireInstallationFailedEvent(exception);
                // Every failure is reported to subscribers first and then rethrown wrapped, so
                // callers get both an event and an exception.
                throw new InstallationPacketInstallException(Resources.InstallationPacketInstallException, exception);
            }
        }
        #endregion
        #endregion

        #region Protected methods

        /// <summary>
        /// Starts the installation packet install service.
        /// </summary>
        public override void StartService()
        {
            base.StartService();
            Trace.TraceInformation("ApplicationInstallService service has started.");
        }

        /// <summary>
        /// Stops the installation packet installation service.
        /// </summary>
        public override void StopService()
        {
            base.StopService();
            Trace.TraceInformation("ApplicationInstallService service has stopped.");
        }
        #endregion

        #region Private methods
        #region fire events
        private void FireInstallationStartedEvent(ApplicationUpdateInfo applicationUpdateInfo)
        {
       
            try
            {
                InstallationEventArgs args = new InstallationEventArgs(applicationUpdateInfo);
                EventHandler<InstallationEventArgs> handler = InstallationStarted;
                if (handler != null)
                {
                    handler(this, args);
                }
                if (currentStatusReceiver != null)
                {
                    currentStatusReceiver.OnInstallationStarted(this, args);
                }
            }
            catch (Exception ex)
            {
                Trace.TraceError("An error occurred while attempting to raise the InstallationStarted event\n." + ex);
            }
        }

        private void FireInstallationProgressEvent(string message, int partial, int total, ProgressType type)
        {
            // Progress beyond the total is dropped rather than reported; restart defaults to
            // false.
            if (partial <= total) FireInstallationProgressEvent(message, partial, total, type, false);
        }
        private void FireInstallationProgressEvent(string message, int partial, int total, ProgressType type, bool restart)
        {
            try
            {
                InstallationProgressEventArgs args = new InstallationProgressEventArgs(message, partial, total, type, restart);
                EventHandler<InstallationProgressEventArgs> handler = InstallationProgress;
                if (handler != null)
                {
                    handler(this, args);
                }
                // Once an error is recorded the receiver stops getting progress, while event
                // subscribers still get it.
                if (currentStatusReceiver != null && !installationFailed)
                {
                    currentStatusReceiver.OnInstallationProgress(this, args);
                }
            }
            catch (Exception ex)
            {
                Trace.TraceError("An error occurred while attempting to raise the InstallationProgress event.\n" + ex);
            }
        }

        private void FireInstallationFinishedEvent(ApplicationUpdateInfo applicationUpdateInfo)
        {
            try
            {
                EventHandler<InstallationEventArgs> handler = InstallationFinished;
                if (handler != null)
                {
                    handler(this, new InstallationEventArgs(applicationUpdateInfo));
                }
                if (currentStatusReceiver != null)
                {
                    currentStatusReceiver.OnInstallationFinished(this, new InstallationEventArgs(applicationUpdateInfo));
                }
            }
            catch (Exception ex)
            {
                Trace.TraceError("An error occurred while attempting to raise the InstallationFinished event.\n" + ex);
            }
        }

        private void FireInstallationFailedEvent(string message, int errorCode)
        {
            try
            {
                InstallationFailedEventArgs args = new InstallationFailedEventArgs(message, errorCode);
                EventHandler<InstallationFailedEventArgs> handler = InstallationFailed;
                if (handler != null)
                {
                    handler(this, args);
                }
                if (currentStatusReceiver != null)
                {
                    currentStatusReceiver.OnInstallationFailed(this, args);
                }
            }
            catch (Exception ex)
            {
                Trace.TraceError("An error occurred while attempting to raise the InstallationFailed event.\n" + ex);
            }
        }

        private void FireInstallationFailedEvent(Exception exception)
        {
            try
            {
                InstallationFailedEventArgs args = new InstallationFailedEventArgs(exception);
                EventHandler<InstallationFailedEventArgs> handler = InstallationFailed;
                if (handler != null)
                {
                    handler(this, args);
                }
                if (currentStatusReceiver != null)
                {
                    currentStatusReceiver.OnInstallationFailed(this, args);
                }
            }
            catch (Exception ex)
            {
                Trace.TraceError(" An error occurred while attempting to raise the InstallationFailed event.\n" + ex);
            }
        }
        #endregion

        #region MSI message parsing methods
        /// <summary>
        /// The expected input has the form "1: Field1 2: Field2", but the pattern requires no space
        /// after the colon.
        /// </summary>
        private string[] ParseCommonData(string s)
        {
            // result is an array of strings. String has the format: "1: Field1 2: Field2 3: Field3"
            string[] result = new string[3];

            // Extract to MatchCollection all [ PARAM: parameter ] pairs.
            Regex r = new Regex(@"\d:\w+\s");

            // The array holds 3 items, and the limit check stops only once i reaches 4, so a
            // fourth match writes past the end and throws IndexOutOfRangeException.
            int i = 0;
            // Parse all [ PARAM: parameter ] pairs.
            foreach (Match m in r.Matches(s))
            {
                // Too mach values, parsed no result.
                if (i > 3)
                {
                    return null;
                }

                // Save data.
                result[i++] = m.Value.Substring(m.Value.IndexOf(":") + 1).Trim();
            }

            // Return result.
            return result;
        }

        private string[] ParseProgressString(string s)
        {
            string[] result = new string[4];

            // Each match is one "N: value " pair; Substring skips the colon and the space, so "1:
            // 250 " yields "250".
            Regex r = new Regex(@"\d:\s\d+\s");


            int i = 0;
            foreach (Match m in r.Matches(s))
            {
                // The array holds 4 items, and the limit check stops only once i reaches 5, so a
                // fifth match throws IndexOutOfRangeException.
                if (i > 4)
                {
                    return null;
                }

                result[i++] = m.Value.Substring(m.Value.IndexOf(":") + 2).Trim();
            }

            return result;
        }

        private string ParseActionStartString(string s)
        {
            // Result
            string result = string.Empty;

            // Specify the regular expression to parse the string.
            Regex r = new Regex(@"(Action )(\d{2}:){3}( .*)(\.)[^\.](?<Action>.*)");
            // Pars results into a match collection
            foreach (Match m in r.Matches(s))
            {
                // With several matches the last one wins; with none the result is empty.
                if (m.Groups["Action"].Success)
                {
                    result = m.Groups["Action"].Value;
                }
            }

            // Return result
            return result;
        }
        #endregion

        #region MSI handlers
        #region Error and information handlers
        /// <summary>
        /// Every error-class message marks the install failed and returns OK, so Windows Installer
        /// never waits on a dialog.
        /// </summary>
        private DialogResult HandleError(uint msg, string message, string msgTag)
        {
            // Log message
            Trace.TraceInformation("Message '{0}' has been received from the MSI installer, msg: {1:D}, message: '{2}'.", msgTag, msg, message);

            // Update installation fail status.
            installationFailed = true;

            // Fire finished event.
            FireInstallationFailedEvent(message, Convert.ToInt32(msg));

            // Return
            return DialogResult.OK;
        }

        private DialogResult HandleInfo(uint msg, string message)
        {
            FireInstallationProgressEvent(message, progress, progressTotal, ProgressType.Info);
            // Return
            return DialogResult.OK;
        }

        private DialogResult HandleWarning(uint msg, string message)
        {
            // Log message
            Trace.TraceInformation("Message 'INSTALLMESSAGE_WARNING' has been received from the MSI installer, msg: {0:D}, message: '{1}'.", msg, message);

            // Fire update confirm event.
            FireInstallationProgressEvent(message,progress, progressTotal, ProgressType.Warning);

            // Return
            return DialogResult.OK;
        }

        private DialogResult HandleGeneric(uint msg, string message, string msgTag)
        {
            // Return
            return DialogResult.OK;
        }
        #endregion
        #region Action and Progress handlers
        private DialogResult HandleActionStart(uint msg, string message)
        {
            // Clean extra text from the string.
            message = ParseActionStartString(message);

            // Fire update confirm event.
            if (!installationFailed)
            {
                FireInstallationProgressEvent(message, progress, progressTotal, ProgressType.Info);
            }

            return DialogResult.OK;
        }

        private DialogResult HandleActionData(uint msg, string message)
        {
            // Action data moves progress by the step of the last type-1 progress message; the
            // installer's own text is discarded, and nothing is sent before a total is known.
            if (progressTotal > 0 && enableActionData)
            {
                message = string.Empty;
                progress += forwardProgress ? progressStep : -progressStep;
                // Fire update confirm event.
                FireInstallationProgressEvent(message, progress, progressTotal, ProgressType.Info);
            }

            return DialogResult.OK;
        }

        private DialogResult HandleProgress(uint msg, string message)
        {

            string[] paramArray = ParseProgressString(message);
            if ((paramArray != null) && (paramArray[0] != null))
            {
                // Field 1 is the progress message subtype: 0 resets the totals, 1 sets the ticks
                // per action data message, and 2 adds ticks.
                switch (paramArray[0][0])
                {
                    case '0': // Progress total message
                        // Field 3 equal to 0 means the bar moves forward; otherwise it runs
                        // backward from the total down toward 0.
                        progressTotal = int.Parse(paramArray[1]);
                        forwardProgress = false;
                        if (int.Parse(paramArray[2]) == 0)
                        {
                            forwardProgress = true;
                        }
                        
                        progress = 0;
                        if (!forwardProgress)
                        {
                            progress = progressTotal;
                        }

                        scriptInProgress = false;
                        // Field 4 equal to 1 means the installer is generating its script, and
                        // while it is true each callback reports a generic "in progress" message.
                        if (int.Parse(paramArray[3]) == 1)
                        {
                            scriptInProgress = true;
                        }
                        break;

                    case '1': // Notification if ActionData messages are sent.
                        if (int.Parse(paramArray[2]) == 0)
                        {
                            enableActionData = false;
                        }
                        else
                        {
                            // Field 2 is the step that each action data message adds.
                            progressStep = int.Parse(paramArray[1]);
                            enableActionData = true;
                        }
                        break;

                    case '2': // Progress update message
                        // With no known total, updates are ignored so progress cannot advance
                        // against a zero denominator.
                        if (progressTotal > 0)
                        {
                            if (forwardProgress)
                            {
                                progress += int.Parse(paramArray[1]);
                            }
                            else
                            {
                                progress -= int.Parse(paramArray[1]);
                            }

                            enableActionData = true;
                        }
                        else
                        {
                            enableActionData = false;
                        }
                        break;

                    default:
                        // Unknown message format, no actions needs to be taken.
                        break;
                }
            }

            // Return
            return DialogResult.OK;
        }

        private DialogResult HandleCommonData(uint msg, string message)
        {
            string[] paramArray = ParseCommonData(message);
            if ((paramArray != null) && (paramArray[0] != null))
            {
                switch (paramArray[0][0])
                {
                    // Common data is actually telling that input field is sent to the GUI, we can simply send OK and nothing else 
                    // is required from the UI (because it is not shown).
                    case '0': 
                        break;

                    case '1': 
                        break;

                    case '2': // Common data is telling the UI what to show. Not used at the moment.
                        break;

                    default:
                        // Unknown message format, no actions needs to be taken.
                        break;
                }
            }

            // Return
            return DialogResult.OK;
        }
        #endregion
        /// <summary>
        /// This callabck function is responsible for handling the messages and letting
        /// the developer to perform the actions according to the message received from
        /// Windows Install.
        /// </summary>
        /// <param name="context">Context</param>
        /// <param name="messageType">Message Type</param>
        /// <param name="message">Message</param>
        /// <returns>The result code returned to the installer.</returns>
        private int OnExternalUi(IntPtr context, uint messageType, string message)
        {
            // Callbacks arriving outside an MsiInstallProduct call return 0, and no message is
            // handled.
            if (!installationInProgrss.WaitOne(0))
            {
                System.Diagnostics.Trace.WriteLine("Installation NOT in progress.");
                return 0;
            }
            sequenceID++;
            
            lock (syncRoot)
            {
                //get the MsgTag from the mesg
                uint msg = messageType & 0xFF000000;

                // Fire update confirm event.
                if ((progressTotal > 0) && scriptInProgress)
                {
                    FireInstallationProgressEvent(Resources.InstallationInProgress, progress, progressTotal, ProgressType.Info);
                }

                // Default returncode is OK.
                DialogResult result = DialogResult.OK;

                // If message exists, handle it.
                if (message != null)
                {
                    try
                    {
                        switch (msg)
                        {
                            // Error messages.
                            case ((uint)MsiInstaller.INSTALLMESSAGE.FATALEXIT):
                                result = HandleError(msg, message, "INSTALLMESSAGE_FATALEXIT");
                                break;
                            case ((uint)MsiInstaller.INSTALLMESSAGE.ERROR):
                                result = HandleError(msg, message, "INSTALLMESSAGE_ERROR");
                                break;
                            case ((uint)MsiInstaller.INSTALLMESSAGE.WARNING):
                                result = HandleWarning(msg, message);
                                break;
                            case ((uint)MsiInstaller.INSTALLMESSAGE.FILESINUSE):
                                result = HandleError(msg, message, "INSTALLMESSAGE_FILESINUSE");
                                break;
                            case ((uint)MsiInstaller.INSTALLMESSAGE.OUTOFDISKSPACE):
                                result = HandleError(msg, message, "INSTALLMESSAGE_OUTOFDISKSPACE");
                                break;

                            // Information messages.
                            case ((uint)MsiInstaller.INSTALLMESSAGE.ACTIONSTART):
                                result = HandleActionStart(msg, message);
                                break;
                            case ((uint)MsiInstaller.INSTALLMESSAGE.ACTIONDATA):
                                result = HandleActionData(msg, message);
                                break;
                            case ((uint)MsiInstaller.INSTALLMESSAGE.PROGRESS):
                                result = HandleProgress(msg, message);
                                break;

                            // The next messages are handled with OK response without any additional actions.
                            case ((uint)MsiInstaller.INSTALLMESSAGE.COMMONDATA):
                                result = HandleCommonData(msg, message);
                                break;
                        }
                        // A message type without a case still returns OK, which lets the installer
                        // continue.
                        return Convert.ToInt32(result);
                    }
                    catch (Exception ex)
                    {
                        Trace.WriteLine(ex + "An error occured while handling a message from the installer.");
                    }
                }
                // Returning 0 tells Windows Installer the message was not handled, so it applies
                // its own default.
                return 0;
            }
        }
        #endregion

        #region Installation methods
        private void HandleMsiInstallation(ApplicationUpdateInfo applicationUpdateInfo, string msiPackagePath)
        {
            Trace.TraceInformation("Installing MSI package '{0}'.", msiPackagePath);

            // Hide the UI                        
            IntPtr windowHandle = IntPtr.Zero;
            // The internal UI is set to none so that only the external handler reports to the
            // user; the previous level is restored in finally.
            int previousInternalUILevel = MsiInstaller.MsiSetInternalUI((int)MsiInstaller.INSTALLUILEVEL.NONE, ref windowHandle);

            try
            {
                // Tell Windows Installer to use the callback function for our custom UI.
                newHandler = OnExternalUi;
                // Every message type handled in OnExternalUi but common data is requested.
                oldHandler = MsiInstaller.MsiSetExternalUI(newHandler,
                (uint)(MsiInstaller.INSTALLLOGMODE.PROGRESS |
                MsiInstaller.INSTALLLOGMODE.ACTIONSTART |
                MsiInstaller.INSTALLLOGMODE.ACTIONDATA |
                MsiInstaller.INSTALLLOGMODE.WARNING |
                MsiInstaller.INSTALLLOGMODE.FILESINUSE |
                MsiInstaller.INSTALLLOGMODE.OUTOFDISKSPACE |
                MsiInstaller.INSTALLLOGMODE.ERROR |
                MsiInstaller.INSTALLLOGMODE.FATALEXIT), IntPtr.Zero);

                // The event brackets the install call, so OnExternalUi ignores stray callbacks
                // before and after it.
                installationInProgrss.Set();
                //Install the MSI package.
                uint installationResult = MsiInstaller.MsiInstallProduct(msiPackagePath, "REBOOT=ReallySuppress");
                installationInProgrss.Reset();

                if (installationResult != MsiInstaller.MsiInstallerErrors.ERROR_SUCCESS)
                {
                    Trace.TraceError("Installation has been finished!, Error code {0}", installationResult);
                    // Installation error occurred, get also error messages.
                    string messageString = MsiInstaller.MsiInstallerErrors.FindMessage(Convert.ToInt32(installationResult));

                    // Codes 3010 and 1641 mean a restart is needed or was started, so they count
                    // as success and raise the finished event.
                    if ((installationResult == MsiInstaller.MsiInstallerErrors.ERROR_SUCCESS_REBOOT_REQUIRED) || (installationResult == MsiInstaller.MsiInstallerErrors.ERROR_SUCCESS_REBOOT_INITIATED))
                    {
                        // Reboot required.
                        Trace.TraceInformation("MSI package '{0}' has installed successfully, but reboot is required.", msiPackagePath);

                        // Installation was successful, reboot required.
                        installationFailed = false;

                        // Show some extra information to the user.
                        FireInstallationProgressEvent(messageString, progressTotal, progressTotal, ProgressType.Warning);

                        // Notify subscribers.
                        FireInstallationFinishedEvent(applicationUpdateInfo);
                    }
                    else
                    {
                        if (!String.IsNullOrEmpty(messageString))
                        {
                            Trace.TraceInformation("An error occurred while installing MSI package '{0}', error code: {1:D}, error message: '{2}'.", msiPackagePath, installationResult, messageString);
                        }
                        else
                        {
                            Trace.TraceInformation("An error occurred while installing MSI package '{0}', error code: {1:D}.", msiPackagePath, installationResult);
                        }

                        // A failure already reported by an error callback is not reported again.
                        if (!installationFailed)
                        {
                            // Mark the installation as failed.
                            installationFailed = true;

                            // Notify subscribers.
                            FireInstallationFailedEvent(messageString, Convert.ToInt32(installationResult));
                        }
                    }
                }
                else
                {
                    // Installation successful!
                    Trace.TraceInformation("MSI package '{0}' installed successfully.", msiPackagePath);
                    // Notify subscribers.
                    FireInstallationFinishedEvent(applicationUpdateInfo);
                }
            }
            catch (Exception exception)
            {
                Trace.TraceError("An error occurred while installing MSI package\n" + exception);
                throw;
            }
            finally
            {
                if (oldHandler != null)
                {
                    MsiInstaller.MsiSetExternalUI(oldHandler, (uint)MsiInstaller.INSTALLLOGMODE.NONE, IntPtr.Zero);
                }
                newHandler = null;
                // Restore old UI.
                MsiInstaller.MsiSetInternalUI(previousInternalUILevel, ref windowHandle);

                Trace.TraceInformation("Removing MSI package file from '{0}'", msiPackagePath);
                // The package is deleted whether the install succeeded or failed, and a failed
                // delete is only logged.
                DeleteMsiInstallerFile(msiPackagePath);
            }
        }

        private void HandleNoneMsiInstallation(ApplicationUpdateInfo updateInfo)
        {
            // The launch program value is 1 by default and becomes 3 only for the NsuProFiReID
            // application when the name to run contains "Multi".
            int programToLaunch = 1; //Home Updates /Single model solution
            if (updateInfo.ApplicationInfo.ApplicationId  == Resources.NsuProFiReID && updateInfo.ApplicationNameToRunAfterUpdate.Contains("Multi"))
                programToLaunch = 3; //Business updates /Multi model solution
            System.Diagnostics.Process proc = new System.Diagnostics.Process();
            proc.StartInfo.FileName = updateInfo.InstallationExecutablePath;
            // The /V switch passes the quoted text on to the inner installer, giving a basic UI
            // with no cancel button and a completion message.
            proc.StartInfo.Arguments = @"/V""/qb!+ LAUNCHPROGRAM=" + programToLaunch.ToString() + @"""";
            proc.Start(); 
            proc.Dispose();
        }

        private bool IsMsiInstaller(string installerPath)
        {
            return String.Compare(
                Path.GetExtension(installerPath), 
                ".msi", 
                StringComparison.OrdinalIgnoreCase) == 0;
        }

        private void DeleteMsiInstallerFile(string msiPackagePath)
        {
            try
            {
                File.Delete(msiPackagePath);
            }
            catch (Exception ex)
            {
                CareSuiteTracer<ApplicationInstallService>.WriteWarning(ex, "AplicationInstallService was unable to remove MSI file.");
            }
        }

        /// <summary>
        /// Checks if the application is running or not.
        /// </summary>
        /// <returns>True if application is running, only one instance is allowed.</returns>
        private bool ApplicationIsRunning()
        {
            bool applicationIsRunning = false;
            // Get all processes running on local machine.
            System.Diagnostics.Process[] localAll = System.Diagnostics.Process.GetProcesses();
            // Trim whitespaces from the name. 
            string processName = currentAppUpdateInfo.ApplicationName.Trim();
            // Remove the whitespaces, so that we can get the name of the process. 
            processName = String.Join(String.Empty, processName.Split(' '));
            // Check if the process is already running, only one instance should be allowed.
            foreach (System.Diagnostics.Process p in localAll)
            {
                try
                {
                    if (p.ProcessName == processName)
                    {
                        applicationIsRunning = true;
                        break;
                    }
                }
                catch (InvalidOperationException)
                {
                    // The process ended after the list was taken, and its name can no longer be read.
                }
            }
            return applicationIsRunning;
        }
        #endregion
        #endregion
    }
}
