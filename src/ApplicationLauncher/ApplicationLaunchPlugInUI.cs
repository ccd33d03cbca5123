/*
 * Lists launchable applications and shows a banner with the update-check status above them.
 * Initialize stores the controller and mainframe, subscribes to the controller's UpdateFound and
 * InstallationFinished events, and builds one list item per ApplicationInfo. Mouse, click, key and
 * focus handlers on each item either show that application's description or launch it through the
 * controller. Controller events may be raised off the UI thread, so they are marshalled with
 * Invoke or BeginInvoke before any control is touched. SetUpdatesAvailableState sets the banner's
 * look and the m_UpdatesAvailable flag, and that flag decides whether a banner click opens the
 * install view on the mainframe.
 */
namespace Nokia.CareSuite.ApplicationLauncher
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Diagnostics.CodeAnalysis;
    using System.Drawing;
    using System.IO;
    using System.Reflection;
    using System.Windows.Forms;
    using Nokia.CareSuite.Framework.Diagnostics;
    using Nokia.CareSuite.WinForms.Controls;
    using Nokia.CareSuite.WinForms.Forms;
    using Nokia.CareSuite.WinForms.Model;
    using Nokia.RD.PlugIn.Attributes;

    [PlugIn("ApplicationLaunchPlugIn", "", "", CreationMode = PlugInCreationMode.OncePerAppInstance, CanAutoStart = false, Visibility = PlugInVisibility.Visible, VisualStyle = PlugInVisualStyle.Standalone)]
    [CareSuiteUI("Nokia.CareSuite.Properties.Resources", NameResourceName = "ApplicationLaunchPlugInName", IconResourceName = "ApplicationLaunchPlugInIcon")]
    public sealed partial class ApplicationLaunchPlugInUI : UserControl
    {
        /// <summary>
        /// Banner states handled by SetUpdatesAvailableState, from hidden (None) through searching
        /// and no result to updates found.
        /// </summary>
        public enum UpdatesAvailable
        {
            None,
            SearchingUpdates,
            NoUpdatesFound,
            UpdatesFound
        }

        /// <summary>
        /// Stays null until Initialize runs, so EnableDisableNsuAndInt and the event handlers that
        /// read it need Initialize to have been called first.
        /// </summary>
        private ApplicationUpdatePlugInController controller;
        /// <summary>
        /// True only while the UpdatesFound state is shown; pnlNewVersionAvailableClick reads it to
        /// decide whether a banner click does anything.
        /// </summary>
        private bool m_UpdatesAvailable;
        private ApplicationLauncherMainframe applicationLauncherMainframe;

        /// <summary>
        /// The setter goes through InvokeVisibilityToControl, so it can be called from a worker
        /// thread, while the getter reads the control directly.
        /// </summary>
        private bool NewVersionInfoVisible
        {
            get { return tblNewVersionAvailable.Visible; }
            set { this.InvokeVisibilityToControl(this.tblNewVersionAvailable, value); }
        }

        private string NewVersionInfoText
        {
            get { return lblNewVersionAvailable.Text; }
            set { this.InvokeTextToControl(this.lblNewVersionAvailable, value); }
        }

        private string ApplicationDescription
        {
            get { return lblSelectedApplicationDescription.Text; }
            set { this.InvokeTextToControl(this.lblSelectedApplicationDescription, value); }
        }

        /// <summary>
        /// The constructor starts in the None state, so the banner stays hidden until an update
        /// search reports something.
        /// </summary>
        public ApplicationLaunchPlugInUI()
        {
            this.InitializeComponent();
            this.SetUpdatesAvailableState(UpdatesAvailable.None);
        }

        /// <summary>
        /// There is no unsubscribe or list clearing here, so a second call would attach the
        /// handlers again and append a second full set of items.
        /// </summary>
        public void Initialize(ApplicationUpdatePlugInController controller, ApplicationLauncherMainframe applicationLauncherMainframe)
        {
            this.controller = controller;
            this.applicationLauncherMainframe = applicationLauncherMainframe;
            this.controller.UpdateFound += UpdateFound;
            this.controller.InstallationFinished += OnInstallationFinished;
            this.SetApplicationLaunchInfoDisplaysToUi(this.controller.ApplicationInfos);
        }

        /// <summary>
        /// Index i is used for both ApplicationInfos and the list items; the two line up because
        /// SetApplicationLaunchInfoDisplaysToUi adds exactly one item per info, in the same order.
        /// Only items whose ApplicationId equals one of the three resource IDs change.
        /// </summary>
        public void EnableDisableNsuAndInt(bool enable)
        {
            for (int i = 0; i < this.controller.ApplicationInfos.Count; i++)
            {
                if (this.controller.ApplicationInfos[i].ApplicationId == global::Nokia.CareSuite.Properties.Resources.NsuProFiReID ||
                    this.controller.ApplicationInfos[i].ApplicationId == global::Nokia.CareSuite.Properties.Resources.PstInternalVersionId ||
                    this.controller.ApplicationInfos[i].ApplicationId == global::Nokia.CareSuite.Properties.Resources.MsuInternalVersionId)
                {
                    this.userControlList1.Items[i].Control.Enabled = enable;
                }
            }
        }

        /// <summary>
        /// BeginInvoke queues the call on the UI thread and returns at once, so the raising thread
        /// does not wait for the list refresh.
        /// </summary>
        private void OnInstallationFinished(object sender, InstallationEventArgs e)
        {
            if (this.InvokeRequired)
            {
                MethodInvoker del = delegate { this.OnInstallationFinished(sender, e); };
                this.BeginInvoke(del);
            }
            else
            {
                // Resets the banner to hidden and clears m_UpdatesAvailable, so later banner
                // clicks do nothing.
                this.SetUpdatesAvailableState(UpdatesAvailable.None);
                // Every item is refreshed from its own application info.
                DoForEach(this.userControlList1.Items, ((UserControlListItem ucli) =>
                {
                    ApplicationLaunchInfoDisplay control = ((ApplicationLaunchInfoDisplayUserControlListItem)ucli).Control;
                    // Text and version are rebuilt from the item's ApplicationInfo, so the list
                    // shows any version that changed during installation.
                    control.Text = control.ApplicationInfo.ToString();
                    control.UpdateApplicationVersion();
                }));
            }
        }

        /// <summary>
        /// Runs action once for each element in the enumeration's order; with an empty sequence it
        /// does nothing.
        /// </summary>
        public static void DoForEach<T>(IEnumerable<T> items, Action<T> action)
        {
            foreach (T item in items)
            {
                action(item);
            }
        }

        /// <summary>
        /// A value outside the four cases matches no branch and leaves the banner unchanged. For
        /// example, SearchingUpdates shows the banner with a white-to-grey gradient, grey text and
        /// the image hidden.
        /// </summary>
        public void SetUpdatesAvailableState(UpdatesAvailable updatesAvailable)
        {
            switch (updatesAvailable)
            {
                case UpdatesAvailable.None:
                    this.NewVersionInfoVisible = false;
                    tblNewVersionAvailable.BackColor = Color.White;
                    m_UpdatesAvailable = false;
                    break;
                case UpdatesAvailable.SearchingUpdates:
                    this.NewVersionInfoVisible = true;
                    tblNewVersionAvailable.BackColorGradientEnd = Color.FromArgb(226, 227, 226);
                    tblNewVersionAvailable.BackColorGradientStart = Color.FromArgb(255, 255, 255);
                    pnlNewVersionAvailableImage.Visible = false;
                    this.NewVersionInfoText = global::Nokia.CareSuite.Properties.Resources.Searching_For_Updates;
                    lblNewVersionAvailable.ForeColor = Color.FromArgb(089, 090, 090);
                    pnlNewVersionAvailableImage.Visible = false;
                    m_UpdatesAvailable = false;
                    break;
                case UpdatesAvailable.NoUpdatesFound:
                    this.NewVersionInfoVisible = true;
                    tblNewVersionAvailable.BackColorGradientEnd = Color.FromArgb(226, 227, 226);
                    tblNewVersionAvailable.BackColorGradientStart = Color.FromArgb(255, 255, 255);
                    this.NewVersionInfoText = global::Nokia.CareSuite.Properties.Resources.No_Updates_Found;
                    lblNewVersionAvailable.ForeColor = Color.FromArgb(089, 090, 090);
                    pnlNewVersionAvailableImage.Visible = false;
                    m_UpdatesAvailable = false;
                    break;
                // Switches to a pink-to-red gradient with white text and shows the image panel;
                // this is the only case that sets m_UpdatesAvailable to true.
                case UpdatesAvailable.UpdatesFound:
                    this.NewVersionInfoVisible = true;
                    this.NewVersionInfoText = global::Nokia.CareSuite.Properties.Resources.UpdatesAvailableTitle;
                    tblNewVersionAvailable.BackColorGradientEnd = Color.FromArgb(206, 068, 068);
                    tblNewVersionAvailable.BackColorGradientEndSelected = Color.White;
                    tblNewVersionAvailable.BackColorGradientStart = Color.FromArgb(238, 158, 158);
                    tblNewVersionAvailable.BackColorGradientStartSelected = Color.White;
                    tblNewVersionAvailable.BorderColor = Color.Black;
                    lblNewVersionAvailable.ForeColor = Color.White;
                    pnlNewVersionAvailableImage.Visible = true;
                    this.UpdateNewVersionAvailable();
                    m_UpdatesAvailable = true;
                    break;
            }
        }

        /// <summary>
        /// On an empty list this does nothing instead of failing on Items[0].
        /// </summary>
        public void SelectFirst()
        {
            if (this.userControlList1.Items.Count > 0)
            {
                this.userControlList1.Items[0].Control.Select();
            }
        }

        /// <summary>
        /// Invoke is synchronous, so the thread raising UpdateFound blocks until the banner and any
        /// disabling have finished on the UI thread.
        /// </summary>
        private void UpdateFound(object sender, UpdateUserOperationsEventArgs e)
        {
            if (this.InvokeRequired)
            {
                MethodInvoker del = delegate { this.InvokeUpdateStatusToUi(e.ApplicationUpdateInfo); };
                this.Invoke(del);
            }
            else
            {
                this.InvokeUpdateStatusToUi(e.ApplicationUpdateInfo);
            }
        }

        /// <summary>
        /// Disables related control if a specific one is set to force update.
        /// </summary>
        private void DisableReletedControl(string applicationId, string currentDisablingApplicationName)
        {
            // The loop stops at the first info with the same ApplicationId but a different
            // FriendlyName, so at most one related item is disabled per call.
            foreach (ApplicationInfo info in controller.ApplicationInfos)
            {
                if (info.ApplicationId == applicationId &&
                    info.FriendlyName != currentDisablingApplicationName)
                {
                    this.DisableControl(info);
                    break;
                }
            }
        }

        /// <summary>
        /// A forced update disables the reported application and one sibling with the same id; the
        /// banner moves to UpdatesFound whether or not the update is forced.
        /// </summary>
        private void InvokeUpdateStatusToUi(ApplicationUpdateInfo info)
        {
            if (info.ApplicationInfo.ForceUpdate)
            {
                this.DisableControl(info.ApplicationInfo);
                this.DisableReletedControl(info.ApplicationInfo.ApplicationId, info.ApplicationInfo.FriendlyName);
            }
            this.SetUpdatesAvailableState(UpdatesAvailable.UpdatesFound);
        }

        /// <summary>
        /// Each item's control is cast directly, so a non-ApplicationLaunchInfoDisplay control
        /// would throw; every item matching info is disabled, not only the first.
        /// </summary>
        private void DisableControl(ApplicationInfo info)
        {
            foreach (UserControlListItem controlListItem in this.userControlList1.Items)
            {
                if (((ApplicationLaunchInfoDisplay)controlListItem.Control).ApplicationInfo == info)
                {
                    controlListItem.Control.Enabled = false;
                }
            }
        }

        #region Invoker methods

        /// <summary>
        /// Invoke waits until the UI thread has assigned the text, so the caller continues only
        /// after the control has changed.
        /// </summary>
        private void InvokeTextToControl(Control control, string text)
        {
            if (this.InvokeRequired)
            {
                MethodInvoker del = delegate { control.Text = text; };
                this.Invoke(del);
            }
            else
            {
                control.Text = text;
            }
        }

        private void InvokeVisibilityToControl(Control control, bool newStatus)
        {
            if (this.InvokeRequired)
            {
                MethodInvoker del = delegate { control.Visible = newStatus; };
                this.Invoke(del);
            }
            else
            {
                control.Visible = newStatus;
            }
        }
        #endregion

        /// <summary>
        /// TabStop is turned off on each item's control; the display's Enter event covers focus
        /// changes, while the item's MouseEnter and MouseLeave cover the mouse.
        /// </summary>
        private void SetApplicationLaunchInfoDisplaysToUi(IEnumerable<ApplicationInfo> applicationInfos)
        {
            foreach (ApplicationInfo info in applicationInfos)
            {
                ApplicationLaunchInfoDisplay display = new ApplicationLaunchInfoDisplay(info);
                ApplicationLaunchInfoDisplayUserControlListItem userControlListItem = new
ApplicationLaunchInfoDisplayUserControlListItem(display);
                userControlListItem.MouseEnter += OnApplicationLaunchInfoDisplayMouseEnter;
                userControlListItem.MouseLeave += OnApplicationLaunchInfoDisplayMouseLeave;
                userControlListItem.Click += this.OnApplicationLaunchInfoDisplayClick;
                userControlListItem.DoubleClick += this.OnApplicationLaunchInfoDisplayDoubleClick;
                userControlListItem.KeyDown += this.OnApplicationLaunchInfoDisplayKeyDown;
                userControlListItem.Control.TabStop = false;
                display.Enter += OnApplicationLaunchInfoDisplayEnter;
                this.userControlList1.Items.Add(userControlListItem);
            }
        }

        private void UpdateNewVersionAvailable()
        {
        }

        #region OnApplicationLaunchInfoDisplay events

        /// <summary>
        /// Selecting the control gives it focus, which fires the display's Enter handler and so
        /// shows its description.
        /// </summary>
        private void OnApplicationLaunchInfoDisplayClick(object sender, EventArgs e)
        {
            try
            {
                var item = sender as UserControlListItem;

                if (item != null)
                {
                    item.Control.Select();
                }
            }
            catch (Exception ex)
            {
                CareSuiteTracer<ApplicationLaunchPlugInUI>.WriteError(ex, "An error occured while handing the ApplicationLaunchInfoDisplay.Click event.");
            }
        }
        private void OnApplicationLaunchInfoDisplayDoubleClick(object sender, EventArgs e)
        {
            this.RunProperApplication(sender);
        }

        /// <summary>
        /// Only Return and Space launch the application; setting Handled stops further processing
        /// of that key.
        /// </summary>
        private void OnApplicationLaunchInfoDisplayKeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode != Keys.Return && e.KeyCode != Keys.Space)
            {
                return;
            }
            this.RunProperApplication(sender);
            e.Handled = true;
        }

        /// <summary>
        /// The wait cursor is shown before launching and reset in finally, even on error. A missing
        /// file gets a dialog, other exceptions are only traced, and a sender that is not a
        /// UserControlListItem is ignored.
        /// </summary>
        private void RunProperApplication(object sender)
        {
            try
            {
                UserControlListItem userControlListItem = sender as UserControlListItem;

                if (userControlListItem != null)
                {
                    ApplicationLaunchInfoDisplay alid = userControlListItem.Control as ApplicationLaunchInfoDisplay;

                    this.Cursor = Cursors.WaitCursor;
                    if (alid != null)
                    {
                        controller.LaunchApplication(alid.ApplicationInfo);
                    }
                }
            }
            catch (FileNotFoundException fnfEx)
            {
                CareSuiteTracer<ApplicationLaunchPlugInUI>.WriteError(fnfEx, "An error occured while attempting to run an application.");
                ShowUserInformationWhenFileNotFound(fnfEx.Message);
            }
            catch (Exception ex)
            {
                CareSuiteTracer<ApplicationLaunchPlugInUI>.WriteError(ex, "An error occured while attempting to run an application.");
            }
            finally
            {
                this.Cursor = Cursors.Default;
            }
        }

        /// <summary>
        /// Loads the main module of every running process as an assembly and returns the first
        /// whose Location equals the display's FullName. Processes whose module cannot be read or
        /// loaded are skipped by the empty catch, and null is returned when none match.
        /// </summary>
        private Assembly GetMatchingToALIDAssemblyOfWorkingProcess(ApplicationLaunchInfoDisplay alid)
        {
            if (alid == null)
            {
                throw new ArgumentNullException();
            }
            Process[] procList = Process.GetProcesses();
            foreach (Process p in procList)
            {
                try
                {
                    Assembly current = Assembly.LoadFrom(p.MainModule.FileName);
                    if (alid.ApplicationInfo.FullName == current.Location)
                        return current;
                }
                catch
                {
                }
            }
            return null;
        }

        /// <summary>
        /// From a worker thread the dialog is posted to the UI thread, and WaitOne blocks the
        /// caller until it returns. The message is the resource error text, a blank line, then
        /// additionalInfo.
        /// </summary>
        private void ShowUserInformationWhenFileNotFound(string additionalInfo)
        {
            if (this.InvokeRequired)
            {
                MethodInvoker del = delegate { this.ShowUserInformationWhenFileNotFound(additionalInfo); };
                this.BeginInvoke(del).AsyncWaitHandle.WaitOne();
            }
            else
            {
                // The format puts two newlines between the fixed error text and additionalInfo.
                string message = string.Format("{0}\n\n{1}", global::Nokia.CareSuite.UserControls.ApplicationLaunch.ApplicationLaunchPlugInUIResources.ErrorMessage, additionalInfo);
                var dialog = new UserInteractionDialog(UserInteractionDialog.DialogCode.OkConfirmationNeeded, UserInteractionDialog.DialogType.Error, global::Nokia.CareSuite.UserControls.ApplicationLaunch.ApplicationLaunchPlugInUIResources.ErrorTitle, message, new List<string>(), UserInteractionDialog.ChoiceSet.None) { TopMost = true };
                dialog.ShowDialog();
            }
        }
        /// <summary>
        /// The direct cast throws for a sender that is not a UserControlListItem; that exception is
        /// caught and traced, not passed on.
        /// </summary>
        private void OnApplicationLaunchInfoDisplayMouseLeave(object sender, EventArgs e)
        {
            try
            {
                UserControlListItem item = (UserControlListItem)sender;
                var alid = item.Control as ApplicationLaunchInfoDisplay;

                if (alid != null && alid.ApplicationInfo != null)
                {
                    this.ApplicationDescription = string.Empty;
                }
            }
            catch (Exception ex)
            {
                CareSuiteTracer<ApplicationLaunchPlugInUI>.WriteError(ex, "An");
            }
        }

        /// <summary>
        /// The description shown is the item's ApplicationInfo.Description; items without an
        /// ApplicationInfo leave the label unchanged.
        /// </summary>
        private void OnApplicationLaunchInfoDisplayMouseEnter(object sender, EventArgs e)
        {
            try
            {
                UserControlListItem item = (UserControlListItem)sender;
                var alid = item.Control as ApplicationLaunchInfoDisplay;

                if (alid != null && alid.ApplicationInfo != null)
                {
                    this.ApplicationDescription = alid.ApplicationInfo.Description;
                }
            }
            catch (Exception ex)
            {
                CareSuiteTracer<ApplicationLaunchPlugInUI>.WriteError(ex, "An error has occured while handing the ApplicationLaunchInfoDisplayUserControlListItem.MouseEnter event.");
            }
        }

        /// <summary>
        /// Here the sender is the display itself, not the list item, so it comes from the display's
        /// Enter subscription made when the list is built.
        /// </summary>
        private void OnApplicationLaunchInfoDisplayEnter(object sender, EventArgs e)
        {
            try
            {
                ApplicationLaunchInfoDisplay alid = sender as ApplicationLaunchInfoDisplay;

                if (alid != null && alid.ApplicationInfo != null)
                {
                    this.ApplicationDescription = alid.ApplicationInfo.Description;
                }
            }
            catch (Exception ex)
            {
                CareSuiteTracer<ApplicationLaunchPlugInUI>.WriteError(ex, "An error has occured while handing the ApplicationLaunchInfoDisplayUserControlListItem.Enter event.");
            }
        }

        /// <summary>
        /// The designer wires this handler to the banner table, its label and its image panel, so a
        /// click on any of them opens the install view only while updates are found and a mainframe
        /// is set.
        /// </summary>
        private void pnlNewVersionAvailableClick(object sender, EventArgs e)
        {
            if (this.m_UpdatesAvailable && this.applicationLauncherMainframe != null)
            {
                this.applicationLauncherMainframe.SetInstallPlugInVisible();
            }
        }

        #endregion
    }
}
