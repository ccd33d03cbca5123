/*
 * Starts the launcher process, builds its application core, services and main window, and runs the
 * Windows Forms message loop until the main form closes. Main sets up diagnostic logging and
 * handlers for exceptions nothing else catches, then reserves a single instance and calls Run. Run
 * checks that the account is not a Guest, then calls InitializeApplicationCore to register the
 * preferences, credential, info, update and install services. It then calls InitializeMainframe,
 * which builds the view, its controller and the tray item on top of that core. Failures during
 * setup are wrapped in InitializationException, shown in a dialog, and turn into exit code -1.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Reflection;
using System.Security.Principal;
using System.Threading;
using System.Windows.Forms;
using System.Xml;

using Microsoft.Win32;

using Nokia.CareSuite.Framework;
using Nokia.CareSuite.Framework.Diagnostics;
using Nokia.CareSuite.Framework.Model;
using Nokia.CareSuite.Framework.Preferences;
using Nokia.CareSuite.Framework.Service;
using Nokia.CareSuite.Framework.SystemInformationProvider;
using Nokia.CareSuite.ApplicationPreferences;
using Nokia.CareSuite.ApplicationUI;
using Nokia.CareSuite.WinForms.Forms;

using Nokia.CareSuite.ServiceToolFramework.UserCredentialManagement;
using Nokia.CareSuite.Properties;


namespace Nokia.CareSuite.ApplicationLauncher
{
    /// <summary>
    /// Represents an application for launching the CRT-H applications.
    /// </summary>
    internal sealed class ApplicationLauncher: CareSuiteApplication
    {
        /// <summary>
        /// Main window view; it is created in InitializeMainframe and becomes the context's
        /// Mainframe and MainForm.
        /// </summary>
        private ApplicationLauncherMainframe m_ApplicationLauncherMainframe;
        /// <summary>
        /// Controller for the main window; it is initialized with the application core before the
        /// view receives it, and Run gives it the loaded preferences.
        /// </summary>
        private ApplicationLauncherMainframeController m_ApplicationLauncherMainframeController;
        private ApplicationInfoService m_ApplicationInfoService;
        private ApplicationUpdateService m_ApplicationUpdateService;
        /// <summary>
        /// Tray item; it stays null until InitializeMainframe succeeds, which is why the catch in
        /// Run checks it before disposing it.
        /// </summary>
        private ApplicationLauncherSystemTrayItem m_TrayItem;
        /// <summary>
        /// Set only by LoadUserPreferences during core initialization; Run passes it to the
        /// controller afterwards.
        /// </summary>
        private Preferences m_Preferences;

        /// <summary>
        /// Loads the user preferences.
        /// </summary>
        public void LoadUserPreferences()
        {
            try
            {
                m_Preferences = new Preferences();
                // The core is attached before the service is registered and started, so
                // StartService runs with the core already set.
                m_Preferences.ApplicationCore = ApplicationContext.ApplicationCore;
                ApplicationContext.ApplicationCore.ServiceManager.AddService<Preferences>(m_Preferences);
                m_Preferences.StartService();

            }
            catch (Exception ex)
            {
                // InitializeApplicationCore wraps this again in an InitializationException, so
                // callers see two levels of inner exceptions.
                throw new Exception(Resources.UserPreferencesLoadingFailed, ex);
            }
        }


        #region Protected methods

        /// <summary>
        /// Executes the application.
        /// </summary>
        /// <param name="args">The application execution parameters.</param>
        /// <returns>Returns application return code.</returns>
        protected override int Run(string[] args)
        {
            try
            {
                // The base run comes first, before ApplicationContext and its CoreServicesSettings
                // are read on the next line.
                base.Run(args);
                // The storage folder must be set before LoadUserPreferences runs inside
                // InitializeApplicationCore, or preferences would not load from this location.
                PreferencesLocationPolicy.SetPreferencesLocationFolder(ApplicationContext.CoreServicesSettings.ApplicationPreferenceStorageFolder);
                SetApplicationResources(ApplicationContext);

                CareSuiteTracer<ApplicationLauncher>.WriteInformation("Checking user account rights.");
                WindowsPrincipal principal = new WindowsPrincipal(WindowsIdentity.GetCurrent());
                // Guest accounts only see the rights dialog, and the method still returns 0; every
                // other account goes on to the full start.
                if (!principal.IsInRole(WindowsBuiltInRole.Guest))
                {
                    // The core must come first: InitializeMainframe reads
                    // ApplicationContext.ApplicationCore.ServiceManager, and the controller needs
                    // m_Preferences from core initialization.
                    InitializeApplicationCore(ApplicationContext);
                    InitializeMainframe();

                    m_ApplicationLauncherMainframeController.Preferences = m_Preferences;
                    m_ApplicationLauncherMainframe.SetMenuItemCheckBoxes();
                    m_ApplicationLauncherMainframe.SetApplicationVersion();

                    // Application.Run takes a Windows Forms ApplicationContext, so setting
                    // MainForm makes the message loop end when this form closes.
                    ApplicationContext.MainForm = ApplicationContext.Mainframe;
                    SystemInformationController systemInformationController =
                        SystemInformationController.Instance();
                    systemInformationController.ServiceLayerType = ServiceLayerType;
                    systemInformationController.ProductSupportToolName = ProductSupportToolName;
                    // The system information file is written once, before the message loop starts.
                    systemInformationController.CreateSystemInfoFile();

                    // This blocks until the message loop ends. The disposal below runs on a normal
                    // exit; an exception skips it and goes to the catch, which disposes too.
                    Application.Run(ApplicationContext);

                    // Only reached after the message loop ends normally.
                    CareSuiteTracer<ApplicationLauncher>.WriteInformation("Disposing an instance of ApplicationLauncher application.");
                    

                    // The tray item is released before the core because it was built with a
                    // reference to that core.
                    m_TrayItem.Dispose();
                    ApplicationContext.ApplicationCore.Dispose();
                }
                else
                {
                    CareSuiteTracer<ApplicationLauncher>.WriteInformation("User account does not have sufficient rights.");

                    using(UserInteractionDialog userInteractionDialog = new UserInteractionDialog(UserInteractionDialog.DialogCode.OK, 
                        UserInteractionDialog.DialogType.OK, Resources.StartUpErrorTitle,
                        Resources.NotSufficientRightsMessage, new List<string>(), UserInteractionDialog.ChoiceSet.None))
                    { 
                        userInteractionDialog.Icon = Resources.ApplicationIcon;
                        userInteractionDialog.ShowDialog();
                    }
                }
                // Returned both after a normal exit and after the Guest dialog.
                return 0;
            }
            catch (Exception ex)
            {
                CareSuiteTracer<ApplicationLauncher>.WriteError(ex, "An exception occured while running the application.");
                // The tray item and the core with its started services are released here too.
                if (m_TrayItem != null)
                {
                    m_TrayItem.Dispose();
                }
                // Setup can fail before a core exists, for example in base.Run or while reading
                // the account, so both references are checked.
                if (ApplicationContext != null && ApplicationContext.ApplicationCore != null)
                {
                    ApplicationContext.ApplicationCore.Dispose();
                }

                // The exception message goes into the formatted startup error text, and the full
                // exception goes to the dialog.
                ExceptionDialog exceptionDialog = new ExceptionDialog(Resources.StartUpErrorTitle, string.Format(Resources.StartUpErrorMessage, ex.Message), ex);
                exceptionDialog.ShowDialog();
                // Main returns this value as the process exit code.
                return -1;
            }
        }

        /// <summary>
        /// Sets mainframe resources.
        /// </summary>
        /// <param name="mainframe">The main frame.</param>
        protected override void SetMainframeResources(Mainframe mainframe)
        {
            // Links the window to SingleInstanceProvider, whose reservation Main makes by assembly
            // full name.
            SingleInstanceProvider.InitializeInstanceSwitching(mainframe);

            mainframe.Icon = Resources.ApplicationIcon;
        }



        /// <summary>
        /// Sets the about dialog.
        /// </summary>
        /// <param name="mainFrame">The main frame.</param>
        protected override void SetAboutDialog(Mainframe mainFrame)
        {
            // The result is the parsed product version followed by the parsed file version in
            // parentheses, such as "P (F)". Both values come from the launcher assembly file's
            // version resource, which is read twice.
            AboutDialog.VersionInfo = AboutDialog.ParseVersion((FileVersionInfo.GetVersionInfo(typeof(ApplicationLauncher).Assembly.Location).ProductVersion)) + " (" + AboutDialog.ParseVersion((FileVersionInfo.GetVersionInfo(typeof(ApplicationLauncher).Assembly.Location).FileVersion)) + ")";
            // GetAssemblyTitle returns the product attribute, not the title attribute, and gives
            // an empty string if it is missing.
            AboutDialog.ApplicationName = GetAssemblyTitle(Assembly.GetExecutingAssembly());
            
            //about background
            AboutDialog.BackgroundBitmap = Resources.about_al;
            AboutDialog.ShortCopyrightText = GetAssemblyCopyright(Assembly.GetExecutingAssembly());
        }

        /// <summary>
        /// Stores the application resources into the parameter.
        /// </summary>
        /// <param name="appContext">The application context.</param>
        protected override void SetApplicationResources(CareSuiteApplicationContext appContext)
        {
            //Do nothing.Application resources cannot be set,since application resource manager is null for custom assemblies.
        }

        /// <summary>
        /// Loads the application preferences.
        /// </summary>
        /// <returns>Returns application environment settings.</returns>
        protected override ReadOnlyCollection<XmlDocument> LoadDefaultPreferences()
        {
            XmlDocument doc = new XmlDocument();
            // The default preferences come from XML embedded as a resource. If that XML is
            // malformed, LoadXml throws, and InitializeApplicationCore wraps the error as an
            // initialization failure.
            doc.LoadXml(Resources.DefaultUserPreferences);
            // Always exactly one document.
            List<XmlDocument> list = new List<XmlDocument>() { doc };
            ReadOnlyCollection<XmlDocument> docCollection = list.AsReadOnly();
            return docCollection;
        }

        /// <summary>
        /// Initializes the application core.
        /// </summary>
        /// <param name="appContext">The application context.</param>
        protected override void InitializeApplicationCore(CareSuiteApplicationContext appContext)
        {
            
            try
            {
                // Defaults are set through the initializer, so they are in place before Initialize
                // runs.
                appContext.ApplicationCore = new ApplicationCore() { DefaultPreferences = LoadDefaultPreferences() };
                appContext.ApplicationCore.Initialize();
                if (ApplicationContext.ApplicationCore.ServiceManager == null)
                {
                    // Every later step registers a service with ServiceManager, so a null value is
                    // reported here rather than as a null reference further on.
                    throw new InitializationException("The ApplicationCore.ServiceManager was null. the ApplicationCore initialization appears to have failed.");
                }
                // Services are registered in this order: preferences, credential manager, info,
                // update, install. The update service later looks up UserCredentialManager through
                // the service manager when it builds server access settings.
                LoadUserPreferences();
                InitializeUserCredentialManagetService();
                InitializeApplicationInfoService();
                InitializeApplicationUpdateService();
                InitializeApplicationInstallService();
            }
            catch (InitializationException)
            {
                // Rethrown unchanged so an InitializationException is not wrapped twice.
                throw;
            }
            catch (Exception ex)
            {
                // Any other failure, including the one from LoadUserPreferences, is wrapped with
                // the core failure message.
                throw new InitializationException(Resources.InitializationFailureApplicationCore, ex);
            }
           

        }

     

        /// <summary>
        /// Gets an object of actual assembly title.
        /// </summary>
        /// <param name="assembly">The assembly.</param>
        /// <returns>Returns assembly title.</returns>
        private static string GetAssemblyTitle(Assembly assembly)
        {
            AssemblyProductAttribute title = null;
            try
            {
                // Any error during the attribute lookup is swallowed and leaves title null, which
                // produces an empty string.
                title = (AssemblyProductAttribute)Attribute.GetCustomAttribute(assembly, typeof(AssemblyProductAttribute));
            }
            catch
            {
            }

            if (title != null)
            {
                return title.Product;
            }
            else
            {
                return string.Empty;
            }
        }

        #endregion

        #region Entry point
        /// <summary>
        /// Represents the main entry point of the ApplicationLauncher application.
        /// </summary>
        /// <param name="args">Application execution parameters.</param>
        /// <returns>Returns application return code.</returns>
        [STAThread]
        private static int Main(string[] args)
        {
            // Logs go under the common application data folder, in one shared location for all
            // users of the machine.
            DiagnosticLogTextWriter diagnosticTracer = new DiagnosticLogTextWriter(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\Nokia\\Nokia Care Suite\\Logs\\Diagnostic\\", "ApplicationLauncher");
            // Registered before the first trace write, so the lines that follow reach the log
            // file.
            CareSuiteTraceManager.RegisterDiagnosticTrace(diagnosticTracer);
            CareSuiteTracer<ApplicationLauncher>.WriteInformation("Executing Assembly Full Name: {0}", Assembly.GetExecutingAssembly().GetName().FullName);
            CareSuiteTracer<ApplicationLauncher>.WriteInformation("OS Version: {0}", Environment.OSVersion.ToString());
            CareSuiteTracer<ApplicationLauncher>.WriteInformation("Current Directory: {0}", Environment.CurrentDirectory);

            // Stays 0 when another instance already holds the reservation.
            int code = 0;

            // Disables the 100-continue handshake for HTTP posts.
            ServicePointManager.Expect100Continue = false;
            
            // Add the event handler for handling UI exceptions.
            Application.SetUnhandledExceptionMode(UnhandledExceptionMode.Automatic);
            // SetUnhandledExceptionMode has to run before any window is created, and these
            // handlers cover exceptions that Run's own catch never sees.
            Application.ThreadException += new ThreadExceptionEventHandler(UntrappedExceptionManager.Instance().ThreadExceptionHandler);

            // Add the event handler for handling non-UI exceptions.
            AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(UntrappedExceptionManager.Instance().AppDomainExceptionHandler);

            SystemInformationController systemInformationController =
                SystemInformationController.Instance();
            // The exception manager gets the same singleton that Run later configures and uses to
            // write the system info file.
            UntrappedExceptionManager.Instance().SetSystemInformationController(systemInformationController);
            // The system info model is notified when the process exits, whichever path led there.
            AppDomain.CurrentDomain.ProcessExit += systemInformationController.Model.OnProcessExit;

            // A thread name can be set only once, and setting it a second time throws, so an
            // existing name is kept.
            if (Thread.CurrentThread.Name == null)
            {
                Thread.CurrentThread.Name = "ApplicationLauncherThread";
            }
            Application.EnableVisualStyles();
            // Like the call above, this must happen before the first window is created, or Windows
            // Forms throws.
            Application.SetCompatibleTextRenderingDefault(false);
            // Returns false when another process holds the reservation for this assembly's full
            // name; in that case no application object is created.
            if (SingleInstanceProvider.ReserveApplicationInstance(Assembly.GetExecutingAssembly().FullName))
            {
                CareSuiteTracer<ApplicationLauncher>.WriteInformation("Creating a new instance of ApplicationLauncher application.");

                ApplicationLauncher applicationLauncher = new ApplicationLauncher();

                CareSuiteTracer<ApplicationLauncher>.WriteInformation("Running an instance of ApplicationLauncher application.");

                // Run catches the exceptions from its own startup work and returns -1, so the
                // release below also follows a failed start.
                code = applicationLauncher.Run(args);
                SingleInstanceProvider.ReleaseApplicationInstance();

                CareSuiteTracer<ApplicationLauncher>.WriteInformation("An instance of ApplicationLauncher application has been disposed.");
            }
            else
            {
                CareSuiteTracer<ApplicationLauncher>.WriteInformation("An instance of ApplicationLauncher application has already been created. New instance has not been created.");
            }
            CareSuiteTracer<ApplicationLauncher>.WriteInformation("Process is closing with return code " + code + ".");
            return code;
        }

        #endregion
        #region initialsiation

        /// <summary>
        /// The info service is started before it is registered with the service manager.
        /// </summary>
        private void InitializeApplicationInfoService()
        {
            m_ApplicationInfoService = new ApplicationInfoService();
            m_ApplicationInfoService.StartService();
            ApplicationContext.ApplicationCore.ServiceManager.AddService<ApplicationInfoService>(m_ApplicationInfoService);
        }

        private void InitializeApplicationUpdateService()
        {
            // The update service keeps the core; its constructor throws if the core is null.
            m_ApplicationUpdateService = new ApplicationUpdateService(ApplicationContext.ApplicationCore);
            m_ApplicationUpdateService.StartService();
            ApplicationContext.ApplicationCore.ServiceManager.AddService<ApplicationUpdateService>(m_ApplicationUpdateService);
        }

        private void InitializeApplicationInstallService()
        {
            ApplicationInstallService applicationInstallService = new ApplicationInstallService(ApplicationContext.ApplicationCore);
            applicationInstallService.StartService();
            ApplicationContext.ApplicationCore.ServiceManager.AddService<ApplicationInstallService>(applicationInstallService);
        }

        private void InitializeUserCredentialManagetService()
        {
            // Registered without a StartService call, unlike the other services here.
            UserCredentialManager userCredentialManager = new UserCredentialManager();
            ApplicationContext.ApplicationCore.ServiceManager.AddService<UserCredentialManager>(userCredentialManager);
        }

        /// <summary>
        /// Initializes application user interface object
        /// </summary>
        private void InitializeMainframe()
        {
            try
            {
                // Checked because everything below reads the context and its core.
                if (ApplicationContext == null)
                {
                    throw new ArgumentException(Resources.ApplicationContextNullInMainUIFrame);
                }

                m_ApplicationLauncherMainframeController = new ApplicationLauncherMainframeController();
                m_ApplicationLauncherMainframe = new ApplicationLauncherMainframe();

                // Icon, instance switching and about box data are set before the view is
                // initialized.
                SetMainframeResources(m_ApplicationLauncherMainframe);
                SetAboutDialog(m_ApplicationLauncherMainframe);

                // A static service manager is set before editors are added, so editor instances
                // created later can be built with it.
                PreferenceEditViewInstantiator.ServiceManager = ApplicationContext.ApplicationCore.ServiceManager;

                CareSuitePreferencesAttribute[] applicationPreferenceEditors = GetApplicationPreferenceEditors();
                foreach (CareSuitePreferencesAttribute applicationPreferenceEditor in applicationPreferenceEditors)
                {
                    PreferenceEditViewInstantiator.AddApplicationPreferenceEditorAttributes(applicationPreferenceEditor);
                }

                // The controller is initialized against the core before the view that takes it.
                m_ApplicationLauncherMainframeController.Initialize(ApplicationContext.ApplicationCore);
                m_ApplicationLauncherMainframe.Initialize(m_ApplicationLauncherMainframeController);
                // Created only after the view is initialized; Run disposes it on both exit paths.
                m_TrayItem = new ApplicationLauncherSystemTrayItem(m_ApplicationLauncherMainframe,ApplicationContext.ApplicationCore);
                // Run copies this into MainForm, which ties the message loop's lifetime to this
                // window.
                ApplicationContext.Mainframe = m_ApplicationLauncherMainframe;
            }
            catch (Exception ex)
            {
                // Every failure is wrapped here, including the ArgumentException above and any
                // InitializationException from inside.
                throw new InitializationException(Resources.InitializationFailureMainframe, ex);
            }
        }

        /// <summary>
        /// Gets application editors.
        /// </summary>
        /// <returns>Returns list of CareSuitePreferencesAttribute classes.</returns>
        private CareSuitePreferencesAttribute[] GetApplicationPreferenceEditors()
        {
            // Only the proxy server editor is registered; ConstructWithServiceManager asks for the
            // editor to be built with the service manager set above.
            CareSuitePreferencesAttribute proxyServerEditor = new CareSuitePreferencesAttribute()
            {
                ControllerType = typeof(ProxyServerPreferencesEditController),
                ViewType = typeof(ProxyServerPreferencesEditView),
                ConstructWithServiceManager = true
            };
            return new CareSuitePreferencesAttribute[] { proxyServerEditor };
        }

        #endregion

       
    }
}
