using System;
using System.Windows.Forms;
using System.Drawing;
using Nokia.CareSuite.Framework.Diagnostics;
using Nokia.CareSuite.WinForms.Views;

using Nokia.CareSuite.Properties;
using Nokia.CareSuite.UserControls.ApplicationLaunch;

namespace Nokia.CareSuite.ApplicationLauncher
{
    /// <summary>
    /// User control view, that is used in the application information list
    /// in the Insall Applications category view.
    /// </summary>
    public sealed partial class ApplicationLaunchInfoDisplay : UserControlView
    {
        #region Member variables

        // The application info to be displayed in UI.
        private readonly ApplicationInfo applicationInfo;

        /// <summary>
        /// Selected-state gradient colours used when the tile is flagged for a missing shortcut or
        /// dependency.
        /// </summary>
        private readonly Color errorGradientStartColor;
        private readonly Color errorGradientEndColor;

        /// <summary>
        /// Selected-state gradient colours of a tile without faults, as the designer sets them.
        /// </summary>
        private readonly Color normalGradientStartColor;
        private readonly Color normalGradientEndColor;

        private CommandBinder commandBinder;

        #endregion

        #region De-/constructors

        /// <summary>
        /// The default constructor for the class.
        /// All necessary initalizations are done here.
        /// </summary>
        /// <param name="applicationInfo">
        /// Information of the application that is to be displayed in the control.
        /// </param>
        /// <exception cref="ArgumentNullException">
        /// Thrown if application info passed to the constructor is null.
        /// </exception>
        public ApplicationLaunchInfoDisplay(ApplicationInfo applicationInfo)
        {
            // Child controls must exist before SetApplicationInfoToUi writes to the labels and the
            // icon panel.
            InitializeComponent();

            errorGradientStartColor = Color.FromArgb(253, 217, 217);
            errorGradientEndColor = Color.FromArgb(244, 189, 189);
            normalGradientStartColor = tblRoot.BackColorGradientStartSelected;
            normalGradientEndColor = tblRoot.BackColorGradientEndSelected;

            // Double buffer and some other style
            base.SetStyle(
                ControlStyles.UserPaint |ControlStyles.AllPaintingInWmPaint | 
                ControlStyles.OptimizedDoubleBuffer,
                true);

            // The null check comes after InitializeComponent, so the designer controls have
            // already been built when it throws.
            if (applicationInfo == null)
            {
                throw new ArgumentNullException(
                    Nokia.CareSuite.Properties.Resources.ApplicationInfoCannotBeNull);
            }

            this.Text = applicationInfo.ToString();

            this.applicationInfo = applicationInfo;

            // Requires the applicationInfo field to be set, because SetApplicationInfoToUi and
            // UpdateApplicationVersion read it.
            SetApplicationInfoToUi();

            InitializeCommands();
        }

        #endregion

        #region Public properties

        /// <summary>
        /// ApplicationInfo property. Read only property.
        /// This is the ApplicationInfo instance that was passed
        /// in the constructor.
        /// </summary>
        public ApplicationInfo ApplicationInfo
        {
            get { return applicationInfo; }
        }

        
        #endregion

        #region Event handlers

        /// <summary>
        /// Prevent Windows.Forms from repainting the background, because we do it ourselves
        /// </summary>
        /// <param name="e">The arguments for the event.</param>
        protected override void OnPaintBackground(PaintEventArgs e)
        {
            //// Do nothing, do not call base implementation
        }

        /// <summary>
        /// Change selection state to selected when our child controls receive focus
        /// </summary>
        /// <param name="e">For details, see the MSDN documentation for <see cref="System.Windows.Forms.Control"></see>.</param>
        protected override void OnEnter(EventArgs e)
        {
            // Exceptions are logged rather than rethrown so that a focus change can never bring
            // down the launcher window.
            try
            {
                // Change selected state and call base implementation
                tblRoot.Selected = true;
                base.OnEnter(e);
            }
            catch (System.Exception ex)
            {
                CareSuiteTracer<ApplicationLaunchInfoDisplay>.WriteError(ex, "An error occured when this control was entered.");

            }

        }

        /// <summary>
        /// Change selection state to non-selected when our child controls lost focus
        /// </summary>
        /// <param name="e">For details, see the MSDN documentation for <see cref="System.Windows.Forms.Control"></see>.</param>
        protected override void OnLeave(EventArgs e)
        {
            try
            {
                // Change selected state and call base implementation
                tblRoot.Selected = false;
                base.OnLeave(e);

            }
            catch (System.Exception ex)
            {
                CareSuiteTracer<ApplicationLaunchInfoDisplay>.WriteError(ex, "An error occured when this control was left.");
            }

        }

        #endregion

        #region Private methods

        private void InitializeCommands()
        {
            commandBinder = new CommandBinder(this);
            commandBinder.Name = "Application Launcher Application Launch Command Binder";
        }

        /// <summary>
        /// Set the properties of the ApplicationInfo instance to the user interface components of the control.
        /// </summary>
        private void SetApplicationInfoToUi()
        {
            // Falls back to a transparent bitmap so the icon cell keeps its layout when the
            // application has no icon.
            if (applicationInfo.Icon != null)
            {
                picApplicationIcon.BackgroundImage = applicationInfo.Icon;
            }
            else
            {
                picApplicationIcon.BackgroundImage =
                    ApplicationLaunchPlugInUIResources.transparent;
            }
            picApplicationIcon.BackgroundImageLayout = ImageLayout.Center;
            lblApplicationName.Text = string.Format(
                  Nokia.CareSuite.Properties.Resources.ApplicationNamePlaceHolder,
                  applicationInfo.FriendlyName);

            UpdateApplicationVersion();
        }

        /// <summary>
        /// Update Application Version information
        /// </summary>
        public void UpdateApplicationVersion()
        {
            // The shortcut check comes first; a dependency problem is shown only when the shortcut
            // is valid, and an invalid shortcut hides the version entirely.
            if (applicationInfo.IsShortcutValid)
            {
                lblApplicationVersion.Text = string.Format(
                    Nokia.CareSuite.Properties.Resources.ApplicationVersionPlaceHolder,
                    applicationInfo.FriendlyName, applicationInfo.Version);

                // A missing dependency replaces the version text that was just set and switches
                // the selected gradient to the error colours.
                if (!applicationInfo.HasAllDependencies)
                {
                    lblApplicationVersion.Text =
                        Nokia.CareSuite.Properties.Resources.ApplicationInfo_DependencyNotFound;
                    // Only the selected-state colours change, so the error shading shows only
                    // while the tile is selected.
                    tblRoot.BackColorGradientStartSelected = errorGradientStartColor;
                    tblRoot.BackColorGradientEndSelected = errorGradientEndColor;
                }
                else
                {
                    tblRoot.BackColorGradientStartSelected = normalGradientStartColor;
                    tblRoot.BackColorGradientEndSelected = normalGradientEndColor;
                }
            }
            else
            {
                lblApplicationVersion.Text =
                        Nokia.CareSuite.Properties.Resources.ApplicationInfo_ShortcutNotValid;
                tblRoot.BackColorGradientStartSelected = errorGradientStartColor;
                tblRoot.BackColorGradientEndSelected = errorGradientEndColor;
            }
        }
        #endregion

        #region Dispose

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">
        /// true if managed resources should be disposed; otherwise, false.
        /// </param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        #endregion

        
    }

    
}
