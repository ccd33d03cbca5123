using System;
using System.Windows.Forms;
using Nokia.CareSuite.Framework.Diagnostics;
using Nokia.CareSuite.Properties;
using Nokia.CareSuite.WinForms.Forms;

namespace Nokia.CareSuite.ApplicationLauncher
{
    /// <summary>
    /// This class represents the 'CareSuite ApplicationLauncher' entry in the Windows System tray.
    /// </summary>
    /// <remarks>
    /// This class is a wrapper around the <see cref="System.Windows.Forms.NotifyIcon"/> class.
    /// </remarks>
    internal sealed class ApplicationLauncherSystemTrayItem : IDisposable
    {
        #region Fields
            
        /// <summary>
        /// Items are added in the constructor in display order, Open above Exit.
        /// </summary>
        private ContextMenu _contextMenu = new ContextMenu();
        private Form _mainForm;
        private NotifyIcon _trayItem;
        private ApplicationUpdateService _updateService;

        #endregion

        #region Constructors
        /// <summary>
        /// Creates a new instance of <see cref="ApplicationLauncherSystemTrayItem"/>.
        /// </summary>
        /// <param name="mainForm">The managed <see cref="System.Windows.Forms.Form"/>.</param>
        /// <param name="core">The reference to the <see cref="Nokia.CareSuite.Framework.ApplicationCore"/>.</param>
        /// <remarks>
        /// The parameter <paramref name="mainForm"/> accepts only ApplicationLauncherMainfrom type instance, which is the main form
        /// of the ApplicationLauncher application.
        /// <br />
        /// The parameters cannot be null.
        /// </remarks>
        internal ApplicationLauncherSystemTrayItem(Form mainForm, Nokia.CareSuite.Framework.ApplicationCore core)
        {
            if(mainForm == null)
            {
                throw new ArgumentNullException("mainForm", Resources.TrayItem_InvalidMainForm_ErrorText);
            }

            if (core == null)
            {
                throw new ArgumentNullException("core", Resources.TrayItem_InvalidApplicationCore_ErrorText);
            }

            _mainForm = mainForm;
            
            // The update service is looked up here, but no handler on it is attached in this
            // class, so OnUpdateInstallationPacketFound shows a balloon only if something else
            // wires it.
            _updateService = core.ServiceManager.GetService<ApplicationUpdateService>();

            // Add items to the context menu.
            _contextMenu.MenuItems.Add(new MenuItem(Resources.TrayItemMenu_Open, Open_Click));
            _contextMenu.MenuItems.Add(new MenuItem(Resources.TrayItemMenu_Exit, Exit_Click));

            // The icon is visible as soon as it is constructed; its tooltip copies the form title
            // at this moment and does not follow later title changes.
            _trayItem = new NotifyIcon
            {
                ContextMenu = _contextMenu,
                Icon = Resources.ApplicationIcon,
                Text = _mainForm.Text,
                Visible = true
            };

            // Attach event handlers.
            _trayItem.MouseClick += OnTrayItemMouseClick;
            // Clicking the balloon reveals the install page before opening the form, so the form
            // shows up on that page.
            _trayItem.BalloonTipClicked += OnBalloonTipClicked;
            // However the main form closes, the icon goes with it.
            _mainForm.FormClosed += OnMainFormClosed;
        }
        #endregion

        #region Properties
        /// <summary>
        /// Gets/Sets the visibility of the item.
        /// </summary>
        internal bool Visible
        {
            get
            {
                return _trayItem.Visible;
            }
            set
            {
                _trayItem.Visible = value;
            }
        }
        #endregion

        #region IDisposable methods
        /// <summary>
        /// Releases all resources used by this instance.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Releases all resources used by this instance.
        /// </summary>
        /// <param name="disposing">True if releasing managed resources.</param>
        internal void Dispose(bool disposing)
        {
            // _trayItem is cleared after disposing, which makes repeated Dispose calls do nothing.
            if (disposing && _trayItem != null)
            {
                try
                {
                    _trayItem.Dispose();
                    _trayItem = null;
                }
                catch (Exception ex)
                {
                    CareSuiteTracer<ApplicationLauncherMainframe>.WriteError(ex, "An error occured while disposing the NotifyIcon.");
                }
            }
        }

        /// <summary>
        /// Handles the form closed.
        /// </summary>
        /// <param name="sender">Sender of the form closed event.</param>
        /// <param name="e">Form closed event arguments</param>
        private void OnMainFormClosed(object sender, FormClosedEventArgs e)
        {
            try
            {
                Dispose();
            }
            catch (Exception ex)
            {
                CareSuiteTracer<ApplicationLauncherMainframe>.WriteError(ex, "An error occured while disposing this instance.");

                // The dialog is modal, so the closing path blocks until the user dismisses it.
                ExceptionDialog dlg = new ExceptionDialog(Resources.TrayItemClosingErrorTitle, ex.ToString(), ex);
                dlg.ShowDialog();
            }
        }
        #endregion

        #region Private methods
        /// <summary>
        /// Handles the tray item's balloon tip clicked event.
        /// </summary>
        /// <param name="sender">Sender of the balloon tip clicked event.</param>
        /// <param name="e">Balloon tip clicked event arguments</param>
        private void OnBalloonTipClicked(object sender, EventArgs e)
        {
            ((ApplicationLauncherMainframe)_mainForm).SetInstallPlugInVisible();
            // The main form is cast to ApplicationLauncherMainframe; the constructor's contract
            // requires that type, and any other form throws InvalidCastException here.
            Open_Click(this, EventArgs.Empty);
        }

        /// <summary>
        /// Handles the update installation packet found event.
        /// </summary>
        /// <param name="sender">Sender of update installation packet found event.</param>
        /// <param name="e">Update packet found event arguments.</param>
        private void OnUpdateInstallationPacketFound(object sender, InstallationPacketFoundEventArgs e)
        {
            try
            {
                if (e != null && e.ApplicationInfo != null)
                {
                    _trayItem.BalloonTipTitle = string.Format(Resources.TrayItem_ToolTip_UpdatesAvailableTitle, e.ApplicationInfo.InstallationPackageFriendlyName);    
                }
                else
                {
                    // When the event carries no application info, the product name is used as the
                    // fallback in the title.
                    _trayItem.BalloonTipTitle = string.Format(Resources.TrayItem_ToolTip_UpdatesAvailableTitle, "Nokia Care Suite");
                }
                _trayItem.BalloonTipText = Resources.TrayItem_ToolTip_UpdatesAvailableText;
                _trayItem.BalloonTipIcon = ToolTipIcon.Info;
                // The timeout is in milliseconds, here 60000 ms = 60 s; Windows may clamp it to
                // its own minimum and maximum.
                _trayItem.ShowBalloonTip(60000);
            }
            catch (Exception ex)
            {
                CareSuiteTracer<ApplicationLauncherMainframe>.WriteError(ex, "An error occured while handling the InstallationPacketFound event.");
            }
        }

        /// <summary>
        /// Handles the tray item's mouse click event.
        /// </summary>
        /// <param name="sender">Sender of the tray item's mouse click event.</param>
        /// <param name="e">Tray item's mouse click event arguments.</param>
        private void OnTrayItemMouseClick(object sender, MouseEventArgs e)
        {
            try
            {
                // Only left clicks open the form, because the right click is left to show the
                // context menu.
                if (e != null && e.Button == MouseButtons.Left)
                {
                    Open_Click(this, EventArgs.Empty);
                }
            }
            catch (Exception ex)
            {
                CareSuiteTracer<ApplicationLauncherMainframe>.WriteError(ex, "An error occured while handling the NotifyIcon.MouseClick event.");

                ExceptionDialog dlg = new ExceptionDialog(Resources.TrayItemClickErrorTitle, ex.ToString(), ex);
                dlg.ShowDialog();
            }
        }

        /// <summary>
        /// Handles the tray item's context menu Open menu click.
        /// </summary>
        /// <param name="sender">Sender of the tray item's context menu Open menu click.</param>
        /// <param name="e">Tray item's context menu Open menu click arguments.</param>
        private void Open_Click(object sender, EventArgs e)
        {
            try
            {
                ((ApplicationLauncherMainframe)_mainForm).Open();
            }
            catch (Exception ex)
            {
                CareSuiteTracer<ApplicationLauncherMainframe>.WriteError(ex, "An error occured while handling a command to open the main form.");

                ExceptionDialog dlg = new ExceptionDialog(Resources.TrayItemOpenClickErrorTitle, ex.ToString(), ex);
                dlg.ShowDialog();
            }
        }

        /// <summary>
        /// Handles the tray item's context menu Exit menu click.
        /// </summary>
        /// <param name="sender">Sender of the tray item's context menu Exit menu click.</param>
        /// <param name="e">Tray item's context menu Exit menu click arguments.</param>
        private void Exit_Click(object sender, EventArgs e)
        {
            // The icon is disposed before exiting so it does not stay in the tray until the mouse
            // moves over it.
            Dispose();
            Application.Exit();
        }
        #endregion
    }
}
