/*
 * Hosts two plug-in panels, one for launching applications and one for updates, in a shared work
 * area, and lists them as tool items in a navigation control; picking an item leaves only its
 * panel visible. Construction builds the controls, binds the menu commands and sets renderers, and
 * Initialize must then receive an ApplicationLauncherMainframeController, whose preferences and
 * services the menu toggles and the login and preferences dialogs use. The Load handler adds the
 * tool items and records the indexes of the views named "Applications" and "Updates", which
 * SwitchApplicationToUpdateView and HandleInProcessMessage rely on. OnResize tracks window-state
 * changes to set taskbar visibility and to remember the state that Open restores.
 * AllowInstallation, EnableDisableNsuAndInt and ShowLoginDialog marshal to the UI thread with
 * Invoke when called from another thread.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using Nokia.CareSuite.ApplicationUI;
using Nokia.CareSuite.ApplicationUI.Controls;
using Nokia.CareSuite.Framework.Diagnostics;
using Nokia.CareSuite.Framework.Model;
using Nokia.CareSuite.Framework.Preferences;
using Nokia.CareSuite.PlugIns;
using Nokia.CareSuite.ServiceToolFramework.UserCredentialManagement;
using Nokia.CareSuite.WinForms.Controls;
using Nokia.CareSuite.WinForms.Forms;
using Nokia.CareSuite.WinForms.Model;
using Nokia.CareSuite.WinForms.Views;

namespace Nokia.CareSuite.ApplicationLauncher
{
    /// <summary>
    /// Application launcher mainframe.
    /// </summary>
    public sealed class ApplicationLauncherMainframe : Mainframe
    {
        /// <summary>
        /// Sentinel meaning "not found". The view indexes keep it until Load finds a matching item,
        /// and HandleInProcessMessage uses it as the value of an unparsed application id, so only
        /// ids of 0 or more pass its check.
        /// </summary>
        private const int None = -1;
        /// <summary>
        /// Compared with the plug-in name that PlugInInfoProvider reports, not with the control's
        /// Name, both here and in AllowInstallation through UpdatesViewName.
        /// </summary>
        private const string ApplicationsViewName = "Applications";
        private const string UpdatesViewName = "Updates";

        /// <summary>
        /// Holds the index for the 'Applications' view
        /// </summary>
        private int applicationsViewIndex = None;

        /// <summary>
        /// Holds the index for the 'Updates' view
        /// </summary>
        private int updatesViewIndex = None;

        /// <summary>
        /// Holds the view state.
        /// </summary>
        private FormWindowState m_prevState;
        /// <summary>
        /// Last window state other than Minimized, kept up to date by OnResize. Open restores this
        /// value, so a window minimized from Maximized comes back maximized. Before any state
        /// change it holds the enum default, Normal.
        /// </summary>
        private FormWindowState m_prevNonMinimizedState;

        /// <summary>
        /// Command binder for action 
        /// </summary>
        private CommandBinder m_commandBinder;

        /// <summary>
        /// Holds the command that determines whether the application can execute or not.
        /// </summary>
        private static CanExecuteDelegate canExecuteDelegateNoOp = delegate { return true; };

        /// <summary>
        /// Constructor. 
        /// </summary>
        public ApplicationLauncherMainframe()
        {
            // InitializeComponent has to run first, because the command triggers and renderers set
            // up next attach to menu items and strips that it creates.
            this.InitializeComponent();
            this.InitializeBasicCommands();
            this.InitializeRenderers();
        }

        /// <summary>
        /// Gets the mainframe controller casted as the Application Launcher Mainframe
        /// </summary>
        internal ApplicationLauncherMainframeController MainframeController
        {
            get
            {
                // The "as" cast yields null for any other controller type. Initialize rejects such
                // types, so members that dereference this property depend on Initialize having
                // succeeded.
                return base.MainframeController as ApplicationLauncherMainframeController;
            }
        }

        /// <summary>
        /// Returns whether updates are available for selected application
        /// </summary>
        /// <param name="applicationId"></param>
        /// <returns></returns>
        public bool AvailableUpdates(string applicationId)
        {
            // Forwards to the update panel, which holds the knowledge of pending updates per
            // application id.
            return this.applicationUpdatePlugInUI.UpdatesAvailable(applicationId);
        }


        /// <summary>
        /// Returns whether updates are available for any application
        /// </summary>
        /// <returns></returns>
        public bool AvailableUpdates()
        {
            return this.applicationUpdatePlugInUI.AnyUpdatesAvailable();
        }

        /// <summary>
        /// Sets the preferences for the main forms.
        /// </summary>
        public void SetMenuItemCheckBoxes()
        {
            // Copies three preference flags into the menu check marks and applies the
            // always-on-top flag to the form. The toggle methods further down invert the check
            // mark and write it back to the preference, so they stay aligned with the stored
            // preferences only after this sync has run.
            this.displayToolStripMenuItem.Checked = MainframeController.Preferences.DisplayAlwaysOnTop;
            this.hideWhenMinimizedToolStripMenuItem.Checked = MainframeController.Preferences.HideWhenMinimized;
            this.minimizeWhenApplicationLaunchedToolStripMenuItem.Checked = MainframeController.Preferences.MinimizeWhenApplicationIsLaunched;
            TopMost = MainframeController.Preferences.DisplayAlwaysOnTop;
        }

        /// <summary>
        /// Sets the application version.
        /// </summary>
        public void SetApplicationVersion()
        {
            this.toolStripStatusLabel1.Text = GetVersion();
        }

        /// <summary>
        /// Returns an application splash screen bitmap including current version.
        /// </summary>
        /// <returns>Application splash screen bitmap.</returns>
        private static Bitmap GetSplashScreenBitmap()
        {
            Bitmap bitmap = Properties.Resources.about_al;
            Graphics graphics = Graphics.FromImage(bitmap);
            PointF versionLocation = new PointF(16, bitmap.Size.Height - 20);
            graphics.DrawString(ApplicationLauncherMainframe.GetVersion(), new Font("Arial", 11F), Brushes.Silver, versionLocation);
            return bitmap;
        }

        /// <summary>
        /// Returns the application version.
        /// </summary>
        /// <returns></returns>
        private static string GetVersion()
        {
            // Takes the year from the executing assembly's file version by using its first
            // dot-separated part. For "2012.40.1.2" the year is "2012". A version with no dot,
            // such as "7", falls back to the current calendar year.
            string version = FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location).FileVersion;

            string year = version.Split('.').Length > 1
                ? version.Split('.')[0]
                : DateTime.Now.Year.ToString();

            return "© " + year + " Nokia";
        }


        /// <summary>
        /// Allows or disallows installation when in offline mode depending on policy.
        /// </summary>
        /// <param name="enabled">If installation should be enabled.</param>    
        public void AllowInstallation(bool enabled)
        {
            // Returns early when the tool list has not been created yet, so calls made before the
            // items are added change nothing.
            if (navigationControl.Tools.ToolItems == null)
            {
                return;
            }
            // AddPlugInNavigationItems takes the same lock while it adds items, so this
            // enumeration does not interleave with adding on threads that both take the lock.
            lock (this.navigationControl)
            {
                foreach (ToolItem item in navigationControl.Tools.ToolItems)
                {
                    if (!item.Text.Equals(UpdatesViewName))
                    {
                        continue;
                    }
                    // Invoke runs the setter on the UI thread and waits for it to finish, so the
                    // loop goes on only after the item has been updated.
                    if (this.InvokeRequired)
                    {
                        this.Invoke((MethodInvoker)delegate
                        {
                            item.Enabled = enabled;
                        });
                        continue;
                    }
                    // On a thread that needs no marshalling but before the window handle exists,
                    // the item is left unchanged.
                    if (!this.IsHandleCreated)
                    {
                        continue;
                    }
                    item.Enabled = enabled;
                }
            }
        }

        /// <summary>
        /// Performs the initialization.
        /// </summary>
        /// <param name="mainframeController">Mainframe controller.</param> 
        public override void Initialize(MainframeController mainframeController)
        {
            // The argument checks run outside the try block, so they surface as
            // ArgumentNullException or ArgumentException rather than being wrapped.
            if (mainframeController == null)
            {
                throw new ArgumentNullException(Properties.Resources.ControllerClassIsMissingInMainframeController);
            }

            if (!(mainframeController is ApplicationLauncherMainframeController))
            {
                throw new ArgumentException(Properties.Resources.ControllerHasWrongTypeInMainframeController, "mainframeController");
            }

            try
            {
                // Base initialization runs before the panels are set up, and both panels receive
                // the same ApplicationUpdatePlugInController and this form. Any exception from
                // these three calls is rethrown as InitializationException, with the cause kept as
                // the inner exception.
                base.Initialize(mainframeController);
                this.applicationLaunchPlugInUI.Initialize(this.MainframeController.ApplicationUpdatePlugInController, this);
                this.applicationUpdatePlugInUI.Initialize(this.MainframeController.ApplicationUpdatePlugInController, this);
            }
            catch (System.Exception exception)
            {
                throw new InitializationException(Properties.Resources.MainframeInitializationError, exception);
            }
        }

        /// <summary>
        /// On offline mode update installation is disabled.
        /// </summary>
        /// <param name="enable">If true update installation is automatically enable</param>
        public void EnableDisableUpdates(bool enable)
        {
            // Uses the fixed position 1, not updatesViewIndex. Because Load adds the launch panel
            // first and the update panel second, this is the update item, and the call needs at
            // least two items to be present.
            navigationControl.Tools.ToolItems[1].Enabled = enable;
        }

        /// <summary>
        /// Switch application view as an update or main view
        /// </summary>
        /// <param name="updateView"></param>
        public void SwitchApplicationToUpdateView(bool updateView)
        {
            // The update item is enabled only when switching to it, so returning to the
            // applications view also disables it. Both indexes must have been recorded by Load;
            // while one still holds None (-1), this indexing cannot find an item.
            navigationControl.Tools.ToolItems[updatesViewIndex].Enabled = updateView;

            if (updateView)
            {
                // Both branches re-enable the launch panel, which ShowLoginDialog disables once
                // its dialog closes.
                this.applicationLaunchPlugInUI.Enabled = true;
                this.navigationControl.Tools.SelectedItem = this.navigationControl.Tools.ToolItems[updatesViewIndex];
            }
            else
            {
                this.applicationLaunchPlugInUI.Enabled = true;
                this.navigationControl.Tools.SelectedItem = this.navigationControl.Tools.ToolItems[applicationsViewIndex];
            }

        }

        /// <summary>
        /// Enables/Disables the NSU and Install buttons
        /// </summary>
        /// <param name="enable">Enable or Disable</param>
        public void EnableDisableNsuAndInt(bool enable)
        {
            if (this.InvokeRequired)
            {
                // Calls itself again through Invoke, so the panel call always runs on the UI
                // thread.
                Invoke(new MethodInvoker(() => EnableDisableNsuAndInt(enable)));
            }
            else
            {
                this.applicationLaunchPlugInUI.EnableDisableNsuAndInt(enable);
            }
        }

        /// <summary>
        /// Show login dialog
        /// </summary>
        /// <param name="configurations"></param>
        /// <returns></returns>
        public LoginInfo ShowLoginDialog(ApplicationServerConfiguration configurations)
        {
            // handle invoke
            if (this.InvokeRequired)
            {
                // Invoke blocks until the delegate has run, so the captured loginInfo already
                // holds the dialog result when it is returned.
                LoginInfo loginInfo = null;
                this.Invoke((MethodInvoker)delegate { loginInfo = this.ShowLoginDialog(configurations); });
                return loginInfo;
            }

            var serverConfigurations = configurations.ServerConfigurations;

            // The last successful login's user name and group prefill the dialog, and these same
            // preferences are updated after each successful login.
            string userName = MainframeController.Preferences.PreviousLoginUserName;
            string userGroup = MainframeController.Preferences.PreviousLoginUserGroup;

            // Copies the configurations into an array because the dialog constructor takes one.
            var serverConfigs = new Nokia.Enterprise.Repository.ServerConfiguration[serverConfigurations.Count];
            for (int i = 0; i < serverConfigurations.Count; i++)
            {
                serverConfigs[i] = serverConfigurations[i];
            }

            UserCredentialManager userCredentialManager = MainframeController.ApplicationCore.ServiceManager.GetService<UserCredentialManager>();

            LoginInfo loginInformation = new LoginInfo();

            bool areCredentialsValid = false;

            // Each pass builds a fresh dialog. A successful save ends the loop, a cancel breaks
            // out of it, and any exception shows an error and leads to another pass, so the user
            // keeps being asked until they succeed or cancel.
            while (!areCredentialsValid)
            {
                CareSuiteLoginDialog loginDialog = null;
                try
                {
                    loginDialog = new CareSuiteLoginDialog(serverConfigs, userName, userGroup, "Application Launcher", Properties.Resources.ApplicationIcon);
                    loginDialog.SelectedServerConfigurationChanged += this.LoginDialogSelectedServerConfigurationChanged;
                    // Called once directly so that the stored credentials of the server selected
                    // at start fill the fields before the dialog is shown, since the event covers
                    // only later changes.
                    this.LoginDialogSelectedServerConfigurationChanged(loginDialog, EventArgs.Empty);
                    loginDialog.Icon = this.Icon;
                    loginDialog.TopMost = true;
                    loginDialog.Text = "Login to " + configurations.ApplicationInfo.FriendlyName;
                    loginInformation = loginDialog.ShowDialog(this);
                    // disable easy switch buttons
                    applicationLaunchPlugInUI.Enabled = false;

                    if (loginInformation != null)
                    {
                        Refresh();
                        // If this call returns without throwing, the following lines mark the
                        // login as valid. A thrown exception skips them and takes the catch path,
                        // so preferences are saved only for credentials that were accepted here.
                        userCredentialManager.CheckAndSaveCredential(loginInformation.UserName, loginInformation.Password, loginInformation.ServerConfiguration, configurations.ApplicationInfo.FriendlyName, configurations.ApplicationInfo.Version, loginDialog.RememberCredentiials, userCredentialManager.GetProxy());

                        areCredentialsValid = true;
                        MainframeController.Preferences.PreviousLoginUserName = loginInformation.UserName;
                        // Stores the name of the chosen server configuration as the user group,
                        // which is the value the next dialog receives as its group.
                        MainframeController.Preferences.PreviousLoginUserGroup = loginInformation.ServerConfiguration.Name;
                    }
                    else
                    {
                        // switch to normal screen
                        SwitchApplicationToUpdateView(false);
                        // Leaves the loop with loginInformation still null, so a cancel returns
                        // null to the caller.
                        break;
                    }
                }
                catch (Exception exception)
                {
                    // The translation gives a title and a message, and the first two elements are
                    // passed to the error dialog in that order.
                    string[] message = CareSuiteLoginDialog.TranslateLoginException(exception);
                    using (ErrorDialog errorDialog = new ErrorDialog(message[0], message[1]))
                    {
                        errorDialog.ShowDialog();
                    }
                }
                finally
                {
                    // Each dialog is released, with its subscription, before the next is shown.
                    if (loginDialog != null)
                    {
                        loginDialog.SelectedServerConfigurationChanged -= this.LoginDialogSelectedServerConfigurationChanged;
                        loginDialog.Dispose();
                    }
                }
            }

            // Non-null only after a successful save, and null after a cancel.
            return loginInformation;
        }

        /// <summary>
        /// Shows application about box.
        /// </summary>
        public override void ShowAbout()
        {
            // The about box copies TopMost so that it is not hidden behind an always-on-top main
            // window. The AboutDialog property refers to it only while it is shown.
            this.AboutDialog = new AboutDialog { TopMost = this.TopMost };
            this.AboutDialog.ShowDialog(this);
            this.AboutDialog.Dispose();
            this.AboutDialog = null;
        }

        /// <summary>
        /// Shows application preferences dialog.
        /// </summary>
        internal void ShowPreferencesDialog()
        {

            // The preferences dialog works on the manager taken from the service manager and is
            // disposed once its modal run ends. The form's icon is copied only when one is set.
            ApplicationPreferencesManager preferencesManager = MainframeController.ApplicationCore.ServiceManager.GetService<ApplicationPreferencesManager>();
            var preferencesDialog = new PreferencesDialog(preferencesManager);
            if (this.Icon != null)
            {
                preferencesDialog.Icon = this.Icon;
            }

            preferencesDialog.ShowDialog(this);
            preferencesDialog.Dispose();
        }

        /// <summary>
        /// Sets minimizing when application launched.
        /// </summary>
        internal void MinimizeWhenApplicationIsLaunched()
        {
            // The check mark is flipped first and the preference is then set from it, so the menu
            // and the stored flag always end up equal after this call.
            this.minimizeWhenApplicationLaunchedToolStripMenuItem.Checked = !this.minimizeWhenApplicationLaunchedToolStripMenuItem.Checked;
            MainframeController.Preferences.MinimizeWhenApplicationIsLaunched = this.minimizeWhenApplicationLaunchedToolStripMenuItem.Checked;
        }

        /// <summary>
        /// Sets hiding main form when minimezed.
        /// </summary>
        internal void SetHideWhenMinimized()
        {
            // Same flip-then-store pattern as above. HandleWindowStateChanged reads this
            // preference on the next minimize.
            this.hideWhenMinimizedToolStripMenuItem.Checked = !this.hideWhenMinimizedToolStripMenuItem.Checked;
            MainframeController.Preferences.HideWhenMinimized = this.hideWhenMinimizedToolStripMenuItem.Checked;
        }

        /// <summary>
        /// Sets display mode.
        /// </summary>
        internal void DisplayAlwaysOnTop()
        {
            // TopMost is the value that is flipped here, and both the check mark and the
            // preference are then derived from it.
            this.TopMost = !this.TopMost;
            this.displayToolStripMenuItem.Checked = this.TopMost;
            MainframeController.Preferences.DisplayAlwaysOnTop = this.TopMost;
        }

        /// <summary>
        /// Opens the mainframe
        /// </summary>
        internal void Open()
        {
            // Brings back a taskbar button that HandleWindowStateChanged may have hidden on
            // minimize.
            if (!ShowInTaskbar)
            {
                ShowInTaskbar = true;
            }

            this.Activate();
            // A window that is hidden but not minimized is made visible. A minimized one is
            // brought back by the state assignment below.
            if ((WindowState != FormWindowState.Minimized) && (!this.Visible))
            {
                this.Visible = true;
            }

            this.Activate();
            // Restoring m_prevNonMinimizedState rather than Normal returns a window that was
            // maximized before minimizing to Maximized.
            WindowState = this.m_prevNonMinimizedState;

            BringToFront();
        }

        /// <summary>
        /// Sets install plug in visible.
        /// </summary>
        internal void SetInstallPlugInVisible()
        {
            // Matches on the Tag, the panel instance, rather than on the text. If no item carries
            // the update panel, the selection stays unchanged.
            foreach (ToolItem tool in this.navigationControl.Tools.ToolItems)
            {
                if (tool.Tag == null || !tool.Tag.Equals(this.applicationUpdatePlugInUI))
                {
                    continue;
                }

                this.navigationControl.Tools.SelectedItem = tool;
                break;
            }
        }

        /// <summary>
        /// Initializes the com object and the external tool manager.
        /// </summary>
        protected override void InitializeBasicCommands()
        {
            // Each command is added to the repository and tied to its menu item. Only the
            // preferences command also gets a handler on the binder, under "File.Preferences",
            // with a can-execute delegate that always returns true. The other commands receive
            // this form in their constructors. Any failure is rethrown as InitializationException.
            try
            {
                // Basic initialization
                m_commandBinder = new CommandBinder(this);
                m_commandBinder.Name = "Application Launcher Main Frame Command Binder";

                // Menu File > Preferences
                Command prefCommand = new OpenPreferencesCommand();
                CommandRepository.AddCommand(prefCommand);
                prefCommand.CommandTriggers.Add(new ToolStripMenuItemCommandTrigger(this.preferencesToolStripMenuItem));
                m_commandBinder.RegisterHandler("File.Preferences", new CommandHandler(this.ShowPreferencesDialog, canExecuteDelegateNoOp));

                // Menu File > Display always on top
                prefCommand = new DisplayAlwaysOnTopCommand(this);
                CommandRepository.AddCommand(prefCommand);
                prefCommand.CommandTriggers.Add(new ToolStripMenuItemCommandTrigger(this.displayToolStripMenuItem));

                // Menu File > Hide when minimized
                prefCommand = new ToggleHideWhenMinimizedCommand(this);
                CommandRepository.AddCommand(prefCommand);
                prefCommand.CommandTriggers.Add(new ToolStripMenuItemCommandTrigger(this.hideWhenMinimizedToolStripMenuItem));

                // Menu File > Minimize when application is launched
                prefCommand = new MinimizeWhenApplicationIsLaunchedCommand(this);
                CommandRepository.AddCommand(prefCommand);
                prefCommand.CommandTriggers.Add(new ToolStripMenuItemCommandTrigger(this.minimizeWhenApplicationLaunchedToolStripMenuItem));

                // Menu File > Exit
                Command exitCommand = new ApplicationExitCommand(this);
                CommandRepository.AddCommand(exitCommand);
                exitCommand.CommandTriggers.Add(new ToolStripMenuItemCommandTrigger(this.exitToolStripMenuItem));

                // Menu About > About
                Command aboutCommand = new ApplicationAboutCommand(this);
                CommandRepository.AddCommand(aboutCommand);
                aboutCommand.CommandTriggers.Add(new ToolStripMenuItemCommandTrigger(this.aboutToolStripMenuItem));
            }
            catch (Exception exception)
            {
                throw new InitializationException(Properties.Resources.CommandInitializationError, exception);
            }
        }

        /// <summary>
        /// Handles incoming inprocess message.
        /// </summary>
        /// <param name="message">Inprocess message.</param>
        protected override void HandleInProcessMessage(string message)
        {
            // The message is "-update" followed by '|'-separated "key:value" fields. For
            // "-update|appid:12|appname: Tool |usergroup:EU:West" the result is id 12, name "Tool"
            // and group "EU:West". The group keeps everything after the first colon, while the
            // name takes only the part between the first and second colons, trimmed.
            if (message.StartsWith("-update"))
            {
                int applicationId = None;
                string applicationName = string.Empty;
                string selectedServerConfig = string.Empty;

                string[] values = message.Split('|');

                foreach (string value in values)
                {
                    // Keys are matched by prefix, and a later field with the same key overwrites
                    // an earlier one. A matching name or id field without any colon makes the [1]
                    // index throw.
                    if (value.StartsWith("appname"))
                    {
                        applicationName = value.Split(':')[1].Trim();
                    }
                    if (value.StartsWith("appid"))
                    {
                        if (!int.TryParse(value.Split(':')[1], out applicationId))
                        {
                            // TryParse sets the output to 0 when it fails, and 0 would pass the
                            // check below, so the value is reset to None to reject an unparsable
                            // id.
                            applicationId = None;
                        }
                    }
                    if (value.StartsWith("usergroup"))
                    {
                        selectedServerConfig = value.Substring(value.IndexOf(':') + 1);
                    }
                }

                // An update starts only with an id of 0 or more and a non-empty name. The update
                // view is selected first so that the update panel is showing when the update
                // begins.
                if (applicationId > None && !string.IsNullOrEmpty(applicationName))
                {
                    this.SwitchApplicationToUpdateView(true);

                    this.applicationUpdatePlugInUI.FireApplicationUpdate(applicationId, applicationName, selectedServerConfig);
                }
                else
                {
                    throw new ApplicationException(Properties.Resources.UpdateCannotBeStarted);
                }
            }
            else
            {
                // Any message that does not start with "-update" is rejected with the same
                // exception.
                throw new ApplicationException(Properties.Resources.UpdateCannotBeStarted);
            }
        }

        /// <summary>
        /// WndProc
        /// </summary>
        /// <param name="m"></param>
        protected override void WndProc(ref System.Windows.Forms.Message m)
        {
            // The base window procedure runs first. After a display-settings change, a maximized
            // window lays itself out again to fit the new screen.
            base.WndProc(ref m);

            if (m.Msg == (int)DisplayUtils.WindowMessage.WM_DISPLAYCHANGE &&
                WindowState == FormWindowState.Maximized)
            {
                PerformLayout();
            }
        }

        /// <summary>
        /// OnResize
        /// </summary>
        /// <param name="e"></param>
        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);

            // Resizes that keep the same state are ignored. For a change from Maximized to
            // Minimized, the handler may hide the taskbar button, m_prevState becomes Minimized,
            // and m_prevNonMinimizedState stays Maximized.
            if (this.WindowState != this.m_prevState)
            {
                HandleWindowStateChanged();
                // m_prevState is updated only after HandleWindowStateChanged has run, and that
                // handler reads the current WindowState, not this field.
                this.m_prevState = this.WindowState;
                if (this.m_prevState != FormWindowState.Minimized)
                {
                    this.m_prevNonMinimizedState = this.m_prevState;
                }
            }
        }

        /// <summary>
        /// Dispose
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            try
            {
                // Preferences are saved before the components are released. An exception from
                // saving is logged and not rethrown, and the components are released all the same.
                MainframeController.SaveUserPreferences();
            }
            catch (System.Exception exception)
            {
                CareSuiteTracer<ApplicationLauncherMainframe>.WriteError(exception, "An error occurred while disposing this instance.");
            }
            finally
            {
                if (disposing && (components != null))
                {
                    components.Dispose();
                }
                base.Dispose(disposing);
            }
        }

        /// <summary>
        /// Processes the Tab key.
        /// </summary>
        /// <param name="forward">If tabbing forward or not.</param>
        /// <returns>If key was processed or not.</returns>
        protected override bool ProcessTabKey(bool forward)
        {
            // From inside either panel, Tab moves focus to the selected tool item. From the
            // navigation control, it moves to the first element of the panel tied to the selected
            // item. Both cases ignore the direction and return true to mark the key as handled.
            if (applicationLaunchPlugInUI.ContainsFocus || applicationUpdatePlugInUI.ContainsFocus)
            {
                navigationControl.Tools.Select(navigationControl.Tools.SelectedItem);
                return true;
            }
            if (navigationControl.ContainsFocus)
            {
                if(navigationControl.Tools.SelectedItem.Tag == applicationLaunchPlugInUI)
                {
                    applicationLaunchPlugInUI.SelectFirst();
                }
                else if (navigationControl.Tools.SelectedItem.Tag == applicationUpdatePlugInUI)
                {
                    applicationUpdatePlugInUI.SelectFirst();
                }
                return true;
            }

            return base.ProcessTabKey(forward);
        }

        /// <summary>
        /// Initialize renderers.
        /// </summary>
        private void InitializeRenderers()
        {
            // Applies the custom renderers to the menu and status strips that InitializeComponent
            // created.
            applicationLauncherMenuStrip1.Renderer = new CareSuiteMenuStripRenderer();
            statusStrip1.Renderer = new CareSuiteStatusStripRenderer();
        }

        /// <summary>
        /// Adds plug-in navigation item.
        /// </summary>
        /// <param name="collection">Collection of plug-ins.</param>
        private void AddPlugInNavigationItems(IEnumerable<UserControl> collection)
        {
            // The handlers are attached once per call, and Load makes the only call shown.
            this.navigationControl.Tools.ToolItemClicked += this.OnToolItemClicked;
            this.navigationControl.Tools.SelectedIndexChanged += this.OnToolsSelectedIndexChanged;

            foreach (UserControl plugInUI in collection)
            {
                lock (this.navigationControl)
                {
                    // The item's text comes from the plug-in's reported name, while the control's
                    // Name is only passed to the constructor. The Tag stores the panel so that
                    // ViewTool and SetInstallPlugInVisible can find it.
                    var info = new PlugInInfoProvider(plugInUI.GetType());
                    var plugInInfo = info.GetPlugInInfo();
                    var toolItem = new ToolItem(plugInUI.Name)
                                       {
                                           Icon = plugInInfo.PlugInIcon,
                                           Tag = plugInUI,
                                           Text = plugInInfo.PlugInName,
                                           TabStop = false
                                       };
                    this.navigationControl.Tools.ToolItems.Add(toolItem);

                    switch (toolItem.Text)
                    {
                        case ApplicationsViewName:
                            this.navigationControl.Tools.SelectedItem = toolItem;
                            // Count - 1 right after Add is the new item's position. With the
                            // launch panel added first and the update panel second, these are 0
                            // and 1. The Applications item also becomes the initial selection.
                            applicationsViewIndex = navigationControl.Tools.ToolItems.Count - 1;
                            break;
                        case UpdatesViewName:
                            updatesViewIndex = navigationControl.Tools.ToolItems.Count - 1;
                            break;
                    }
                }
            }
        }

        private void LoginDialogSelectedServerConfigurationChanged(object sender, EventArgs e)
        {
            // Does nothing unless the sender is a login dialog with a server selected. Otherwise
            // it loads the stored cookie for that server into the fields, or clears them so that
            // another server's credentials are not left behind.
            CareSuiteLoginDialog loginDialog = sender as CareSuiteLoginDialog;
            if (loginDialog != null)
            {
                if (loginDialog.SelectedServerConfiguration == null)
                {
                    return;
                }
                UserCredentialManager userCredentialManager = MainframeController.ApplicationCore.ServiceManager.GetService<UserCredentialManager>();
                UserCredential cookie = userCredentialManager.ReadCookie(loginDialog.SelectedServerConfiguration);
                if (cookie != null)
                {
                    loginDialog.SetCredentials(cookie.Login, cookie.Password);
                }
                else
                {
                    loginDialog.SetCredentials(string.Empty, string.Empty);
                }
            }
        }

        /// <summary>
        /// Handles main form window states
        /// </summary>
        private void HandleWindowStateChanged()
        {
            // Minimizing hides the taskbar button only when the hide-when-minimized preference is
            // set. Any other state brings the button back.
            if (WindowState == FormWindowState.Minimized)
            {
                if (MainframeController.Preferences.HideWhenMinimized)
                {
                    ShowInTaskbar = false;
                }
            }
            else
            {
                if (!ShowInTaskbar)
                {
                    ShowInTaskbar = true;
                }
            }
        }

        /// <summary>
        /// Handles the ToolItemClicked event of the navigationControl control.
        /// </summary>
        /// <param name="sender">The descriptor of this method.</param>
        /// <param name="e">Provides event data.</param>
        private void OnToolItemClicked(object sender, ToolItemEventArgs e)
        {
            // Null event data is ignored, and the clicked item is shown in the same way as a
            // selection change.
            if (e == null)
            {
                return;
            }

            this.ViewTool(e.Item);
        }

        /// <summary>
        /// Handles the SelectedIndexChanged event of the navigationControl control.
        /// </summary>
        /// <param name="sender">The descriptor of this method.</param>
        /// <param name="e">Provides event data.</param>
        private void OnToolsSelectedIndexChanged(object sender, EventArgs e)
        {
            this.ViewTool(this.navigationControl.Tools.SelectedItem);
        }

        /// <summary>
        /// Views the specified tool.
        /// </summary>
        /// <param name="tool">The tool.</param>
        private void ViewTool(ToolItem tool)
        {
            if (tool == null)
            {
                return;
            }

            if (tool.Tag == null)
            {
                return;
            }

            // The chosen panel is brought to the front, and then every item's panel has Visible
            // set to whether it is the chosen one, so only that panel stays shown. Items whose Tag
            // is not a Control are skipped in the loop.
            var tag = (Control)tool.Tag;
            tag.BringToFront();

            foreach (ToolItem item in this.navigationControl.Tools.ToolItems)
            {
                var control = item.Tag as Control;
                if (control == null)
                {
                    continue;
                }

                control.Visible = (tag == control);
            }
        }

        /// <summary>
        /// Handles the Load event of the Mainframe control.
        /// </summary>
        /// <param name="sender">The descriptor of this method.</param>
        /// <param name="e">Event arguments.</param>
        private void ApplicationLauncherMainframe_Load(object sender, EventArgs e)
        {
            try
            {
                // The order of this list sets the order of the tool items and so their indexes,
                // including the fixed position 1 used by EnableDisableUpdates. Any failure is
                // rethrown as InitializationException.
                var collection = new List<UserControl>
                                     {
                                         this.applicationLaunchPlugInUI,
                                         this.applicationUpdatePlugInUI
                                     };

                this.AddPlugInNavigationItems(collection.AsReadOnly());
            }
            catch (Exception exception)
            {
                throw new InitializationException(Properties.Resources.MainframeInitializationError, exception);
            }
        }

        #region Windows Form Designer generated code

        private IContainer components;
        private NavigationControl navigationControl;
        private Panel workAreaContainer;
        /// <summary>
        /// Both plug-in panels live in workAreaContainer, and ViewTool switches their visibility.
        /// </summary>
        private ApplicationUpdatePlugInUI applicationUpdatePlugInUI;
        private ApplicationLaunchPlugInUI applicationLaunchPlugInUI;
        private ReflectionPictureBox reflectionPictureBox1;
        private MenuStrip applicationLauncherMenuStrip1;
        private ToolStripMenuItem fileToolStripMenuItem1;
        private ToolStripMenuItem aboutToolStripMenuItem2;
        private ToolStripMenuItem aboutToolStripMenuItem;
        private ToolStripMenuItem exitToolStripMenuItem;
        private ToolStripMenuItem displayToolStripMenuItem;
        private ToolStripMenuItem hideWhenMinimizedToolStripMenuItem;
        private ToolStripMenuItem minimizeWhenApplicationLaunchedToolStripMenuItem;
        private StatusStrip statusStrip1;
        private ToolStripStatusLabel toolStripStatusLabel1;
        private ToolStripStatusLabel toolStripStatusLabel2;
        private ToolStripMenuItem preferencesToolStripMenuItem;

        /// <summary>
        /// Required method for Designer support.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(ApplicationLauncherMainframe));
            this.navigationControl = new NavigationControl();
            this.reflectionPictureBox1 = new ReflectionPictureBox();
            this.workAreaContainer = new Panel();
            this.applicationLaunchPlugInUI = new ApplicationLaunchPlugInUI();
            this.applicationUpdatePlugInUI = new ApplicationUpdatePlugInUI();
            this.statusStrip1 = new StatusStrip();
            this.toolStripStatusLabel1 = new ToolStripStatusLabel();
            this.toolStripStatusLabel2 = new ToolStripStatusLabel();
            this.applicationLauncherMenuStrip1 = new MenuStrip();
            this.fileToolStripMenuItem1 = new ToolStripMenuItem();
            this.preferencesToolStripMenuItem = new ToolStripMenuItem();
            this.displayToolStripMenuItem = new ToolStripMenuItem();
            this.hideWhenMinimizedToolStripMenuItem = new ToolStripMenuItem();
            this.minimizeWhenApplicationLaunchedToolStripMenuItem = new ToolStripMenuItem();
            this.exitToolStripMenuItem = new ToolStripMenuItem();
            this.aboutToolStripMenuItem2 = new ToolStripMenuItem();
            this.aboutToolStripMenuItem = new ToolStripMenuItem();
            this.navigationControl.ContentPanel.SuspendLayout();
            this.navigationControl.SuspendLayout();
            this.workAreaContainer.SuspendLayout();
            this.statusStrip1.SuspendLayout();
            this.applicationLauncherMenuStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // navigationControl
            // 
            resources.ApplyResources(this.navigationControl, "navigationControl");
            this.navigationControl.BackColor = Color.FromArgb(59, 60, 60);
            // 
            // navigationControl.ContentPanel
            // 
            this.navigationControl.ContentPanel.BackColor = Color.FromArgb(89, 90, 90);
            this.navigationControl.ContentPanel.Controls.Add(this.reflectionPictureBox1);
            resources.ApplyResources(this.navigationControl.ContentPanel, "navigationControl.ContentPanel");
            this.navigationControl.ContentPanel.MinimumSize = new Size(134, 100);
            this.navigationControl.ContentPanel.Name = "ContentPanel";
            this.navigationControl.MinimumSize = new Size(169, 250);
            this.navigationControl.Name = "navigationControl";
            this.navigationControl.TabStop = false;
            // 
            // navigationControl.Tools
            // 
            this.navigationControl.Tools.AutoSize = (bool)resources.GetObject("navigationControl.Tools.AutoSize");
            this.navigationControl.Tools.AutoSizeMode = (AutoSizeMode)resources.GetObject("navigationControl.Tools.AutoSizeMode");
            this.navigationControl.Tools.BackColor = Color.Transparent;
            this.navigationControl.Tools.BackgroundImageLayout = (ImageLayout)resources.GetObject("navigationControl.Tools.BackgroundImageLayout");
            this.navigationControl.Tools.Dock = (DockStyle)resources.GetObject("navigationControl.Tools.Dock");
            this.navigationControl.Tools.Location = (Point)resources.GetObject("navigationControl.Tools.Location");
            this.navigationControl.Tools.Margin = (Padding)resources.GetObject("navigationControl.Tools.Margin");
            this.navigationControl.Tools.Name = "tools";
            this.navigationControl.Tools.SelectedItem = null;
            this.navigationControl.Tools.Size = (Size)resources.GetObject("navigationControl.Tools.Size");
            this.navigationControl.Tools.TabIndex = (int)resources.GetObject("navigationControl.Tools.TabIndex");
            this.navigationControl.Tools.TabStop = false;
            // 
            // reflectionPictureBox1
            // 
            this.reflectionPictureBox1.BackColor = Color.Transparent;
            resources.ApplyResources(this.reflectionPictureBox1, "reflectionPictureBox1");
            this.reflectionPictureBox1.Image = Properties.Resources.navigation_panel_logo;
            this.reflectionPictureBox1.Name = "reflectionPictureBox1";
            this.reflectionPictureBox1.TabStop = false;
            // 
            // workAreaContainer
            // 
            this.workAreaContainer.BackColor = Color.WhiteSmoke;
            this.workAreaContainer.Controls.Add(this.applicationLaunchPlugInUI);
            this.workAreaContainer.Controls.Add(this.applicationUpdatePlugInUI);
            resources.ApplyResources(this.workAreaContainer, "workAreaContainer");
            this.workAreaContainer.Name = "workAreaContainer";
            // 
            // applicationLaunchPlugInUI
            // 
            resources.ApplyResources(this.applicationLaunchPlugInUI, "applicationLaunchPlugInUI");
            this.applicationLaunchPlugInUI.BackColor = Color.WhiteSmoke;
            this.applicationLaunchPlugInUI.MinimumSize = new Size(200, 200);
            this.applicationLaunchPlugInUI.Name = "applicationLaunchPlugInUI";
            this.applicationLaunchPlugInUI.TabStop = false;
            // 
            // applicationUpdatePlugInUI
            // 
            resources.ApplyResources(this.applicationUpdatePlugInUI, "applicationUpdatePlugInUI");
            this.applicationUpdatePlugInUI.BackColor = Color.WhiteSmoke;
            this.applicationUpdatePlugInUI.MinimumSize = new Size(200, 200);
            this.applicationUpdatePlugInUI.Name = "applicationUpdatePlugInUI";
            this.applicationUpdatePlugInUI.TabStop = false;
            // 
            // statusStrip1
            // 
            this.statusStrip1.BackColor = Color.Transparent;
            this.statusStrip1.Items.AddRange(new ToolStripItem[] {
            this.toolStripStatusLabel1,
            this.toolStripStatusLabel2});
            resources.ApplyResources(this.statusStrip1, "statusStrip1");
            this.statusStrip1.MinimumSize = new Size(339, 29);
            this.statusStrip1.Name = "statusStrip1";
            // 
            // toolStripStatusLabel1
            // 
            this.toolStripStatusLabel1.ForeColor = Color.FromArgb(171, 171, 171);
            this.toolStripStatusLabel1.Name = "toolStripStatusLabel1";
            resources.ApplyResources(this.toolStripStatusLabel1, "toolStripStatusLabel1");
            this.toolStripStatusLabel1.Spring = true;
            // 
            // toolStripStatusLabel2
            // 
            this.toolStripStatusLabel2.Image = Properties.Resources.nokialogotransparent;
            resources.ApplyResources(this.toolStripStatusLabel2, "toolStripStatusLabel2");
            this.toolStripStatusLabel2.Name = "toolStripStatusLabel2";
            // 
            // applicationLauncherMenuStrip1
            // 
            this.applicationLauncherMenuStrip1.BackColor = Color.FromArgb(89, 90, 90);
            this.applicationLauncherMenuStrip1.Items.AddRange(new ToolStripItem[] {
            this.fileToolStripMenuItem1,
            this.aboutToolStripMenuItem2});
            resources.ApplyResources(this.applicationLauncherMenuStrip1, "applicationLauncherMenuStrip1");
            this.applicationLauncherMenuStrip1.Name = "applicationLauncherMenuStrip1";
            // 
            // fileToolStripMenuItem1
            // 
            this.fileToolStripMenuItem1.DropDownItems.AddRange(new ToolStripItem[] {
            this.preferencesToolStripMenuItem,
            this.displayToolStripMenuItem,
            this.hideWhenMinimizedToolStripMenuItem,
            this.minimizeWhenApplicationLaunchedToolStripMenuItem,
            this.exitToolStripMenuItem});
            this.fileToolStripMenuItem1.ForeColor = SystemColors.ControlText;
            this.fileToolStripMenuItem1.Name = "fileToolStripMenuItem1";
            resources.ApplyResources(this.fileToolStripMenuItem1, "fileToolStripMenuItem1");
            // 
            // preferencesToolStripMenuItem
            // 
            this.preferencesToolStripMenuItem.Name = "preferencesToolStripMenuItem";
            resources.ApplyResources(this.preferencesToolStripMenuItem, "preferencesToolStripMenuItem");
            // 
            // displayToolStripMenuItem
            // 
            this.displayToolStripMenuItem.Name = "displayToolStripMenuItem";
            resources.ApplyResources(this.displayToolStripMenuItem, "displayToolStripMenuItem");
            // 
            // hideWhenMinimizedToolStripMenuItem
            // 
            this.hideWhenMinimizedToolStripMenuItem.Name = "hideWhenMinimizedToolStripMenuItem";
            resources.ApplyResources(this.hideWhenMinimizedToolStripMenuItem, "hideWhenMinimizedToolStripMenuItem");
            // 
            // minimizeWhenApplicationLaunchedToolStripMenuItem
            // 
            this.minimizeWhenApplicationLaunchedToolStripMenuItem.Name = "minimizeWhenApplicationLaunchedToolStripMenuItem";
            resources.ApplyResources(this.minimizeWhenApplicationLaunchedToolStripMenuItem, "minimizeWhenApplicationLaunchedToolStripMenuItem");
            // 
            // exitToolStripMenuItem
            // 
            this.exitToolStripMenuItem.Name = "exitToolStripMenuItem";
            resources.ApplyResources(this.exitToolStripMenuItem, "exitToolStripMenuItem");
            // 
            // aboutToolStripMenuItem2
            // 
            this.aboutToolStripMenuItem2.DropDownItems.AddRange(new ToolStripItem[] {
            this.aboutToolStripMenuItem});
            this.aboutToolStripMenuItem2.ForeColor = SystemColors.ControlText;
            this.aboutToolStripMenuItem2.Name = "aboutToolStripMenuItem2";
            resources.ApplyResources(this.aboutToolStripMenuItem2, "aboutToolStripMenuItem2");
            // 
            // aboutToolStripMenuItem
            // 
            this.aboutToolStripMenuItem.Name = "aboutToolStripMenuItem";
            resources.ApplyResources(this.aboutToolStripMenuItem, "aboutToolStripMenuItem");
            // 
            // ApplicationLauncherMainframe
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.workAreaContainer);
            this.Controls.Add(this.statusStrip1);
            this.Controls.Add(this.navigationControl);
            this.Controls.Add(this.applicationLauncherMenuStrip1);
            this.IsSizeSaved = true;
            this.MainMenuStrip = this.applicationLauncherMenuStrip1;
            this.Name = "ApplicationLauncherMainframe";
            this.Load += new EventHandler(this.ApplicationLauncherMainframe_Load);
            this.navigationControl.ContentPanel.ResumeLayout(false);
            this.navigationControl.ResumeLayout(false);
            this.workAreaContainer.ResumeLayout(false);
            this.statusStrip1.ResumeLayout(false);
            this.statusStrip1.PerformLayout();
            this.applicationLauncherMenuStrip1.ResumeLayout(false);
            this.applicationLauncherMenuStrip1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
