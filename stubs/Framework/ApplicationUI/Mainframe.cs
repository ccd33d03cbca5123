// Replacement for the launcher framework's main window base.
using System;
using System.Windows.Forms;
using Nokia.CareSuite.Framework;
using Nokia.CareSuite.WinForms.Forms;

namespace Nokia.CareSuite.ApplicationUI
{
    /// <summary>
    /// Base of the application's main window.
    /// </summary>
    public class Mainframe : Form
    {
        /// <summary>
        /// Gets the controller given to <see cref="Initialize"/>.
        /// </summary>
        public MainframeController MainframeController { get; private set; }

        /// <summary>
        /// Gets or sets the about dialog while it is shown.
        /// </summary>
        public AboutDialog AboutDialog { get; set; }

        /// <summary>
        /// Gets or sets whether the window size is kept.
        /// </summary>
        public bool IsSizeSaved { get; set; }

        /// <summary>
        /// Initializes the mainframe with its controller.
        /// </summary>
        public virtual void Initialize(MainframeController mainframeController)
        {
            MainframeController = mainframeController;
        }

        /// <summary>
        /// Shows the about dialog.
        /// </summary>
        public virtual void ShowAbout()
        {
            using (var about = new AboutDialog())
            {
                about.ShowDialog(this);
            }
        }

        /// <summary>
        /// Sets up the menu commands.
        /// </summary>
        protected virtual void InitializeBasicCommands()
        {
        }

        /// <summary>
        /// Handles a message sent by another start of the application.
        /// </summary>
        protected virtual void HandleInProcessMessage(string message)
        {
        }

        /// <summary>
        /// Brings the window forward and hands a non-empty message to
        /// <see cref="HandleInProcessMessage"/>, showing any exception from it.
        /// </summary>
        internal void ReceiveInProcessMessage(string message)
        {
            if (!Visible)
            {
                Show();
            }
            if (WindowState == FormWindowState.Minimized)
            {
                WindowState = FormWindowState.Normal;
            }
            ShowInTaskbar = true;
            Activate();
            if (string.IsNullOrEmpty(message))
            {
                return;
            }
            try
            {
                HandleInProcessMessage(message);
            }
            catch (Exception exception)
            {
                using (var errorDialog = new ErrorDialog(Text, exception.Message))
                {
                    errorDialog.ShowDialog(this);
                }
            }
        }
    }

    /// <summary>
    /// Base of the mainframe's controller.
    /// </summary>
    public abstract class MainframeController
    {
        /// <summary>
        /// Gets the application core.
        /// </summary>
        public ApplicationCore ApplicationCore { get; protected set; }

        /// <summary>
        /// Initializes the controller with the core.
        /// </summary>
        public virtual void Initialize(ApplicationCore applicationCore)
        {
            ApplicationCore = applicationCore;
        }
    }
}
