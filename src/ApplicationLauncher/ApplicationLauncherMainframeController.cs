using System;
using Nokia.CareSuite.ApplicationUI;
using Nokia.CareSuite.Framework;
using Nokia.CareSuite.Framework.Diagnostics;
using Nokia.CareSuite.Framework.Model;
using Nokia.CareSuite.Properties;

namespace Nokia.CareSuite.ApplicationLauncher
{
    /// <summary>
    /// Controller for Mainframe View and Model
    /// </summary>
    internal sealed class ApplicationLauncherMainframeController : MainframeController
    {
        /// <summary>
        /// Both properties hold separate ApplicationUpdatePlugInController instances built from the
        /// same ApplicationCore. Both stay null until Initialize has run.
        /// </summary>
        internal ApplicationUpdatePlugInController ApplicationLaunchPlugInController { get; private set; }

        internal ApplicationUpdatePlugInController ApplicationUpdatePlugInController { get; private set; }

        internal Nokia.CareSuite.WinForms.Model.LoginInfo LastLoginInfo { get; set; }

        public Preferences Preferences { get; set; }

        #region Class constructors

        /// <summary>
        /// Creates an instance of the class.
        /// </summary>
        internal ApplicationLauncherMainframeController() { }

        #endregion

        /// <summary>
        /// Performs explort-specific application controller initializations.
        /// </summary>
        /// <remarks>
        /// <see cref="MainframeController.ApplicationCore"/> object can be used after calling
        /// this method, which will set the value of the ApplicationCore.
        /// </remarks>
        /// <param name="applicationCore">
        /// ApplicationCore which provides service manager for this controller: 
        /// <see cref="Nokia.CareSuite.Framework.ApplicationCore"/>. CannotBeNull
        /// </param>
        /// <exception cref="ArgumentNullException">
        /// If <paramref name="applicationCore"/> is the null reference.
        /// </exception>
        /// <exception cref="InitializationException">
        /// If the initialization fails.
        /// </exception>
        public override void Initialize(ApplicationCore applicationCore)
        {
            try
            {
                // The null check sits inside the try so the catch below can rethrow it unchanged
                // instead of wrapping it.
                if (applicationCore == null)
                {
                    throw new ArgumentNullException("applicationCore", Resources.MissingApplicationCore);
                }

                // ApplicationCore is set before the plug-in controllers are built. If one of their
                // constructors throws, ApplicationCore stays assigned.
                ApplicationCore = applicationCore;
                ApplicationLaunchPlugInController = new ApplicationUpdatePlugInController(ApplicationCore);
                ApplicationUpdatePlugInController = new ApplicationUpdatePlugInController(ApplicationCore);
            }
            catch (ArgumentNullException)
            {
                // ArgumentNullException passes through as is. Any other failure is wrapped in
                // InitializationException.
                throw;
            }
            catch (Exception e)
            {
                throw new InitializationException(Resources.ApplicationLauncherMainFrameControllerInitializationFailed, e);
            }
        }

        internal void SaveUserPreferences()
        {
            // Reads the Preferences service from the service manager, not the Preferences
            // property. This needs Initialize to have set ApplicationCore.
            var preferences = ApplicationCore.ServiceManager.GetService<Preferences>();
            preferences.SavePreferences();
        }
    }
}
