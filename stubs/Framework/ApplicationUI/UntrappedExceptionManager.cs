// Replacement for the launcher framework's handler of exceptions that nothing caught.
using System;
using System.Threading;
using Nokia.CareSuite.Framework.Diagnostics;
using Nokia.CareSuite.Framework.SystemInformationProvider;
using Nokia.CareSuite.WinForms.Forms;

namespace Nokia.CareSuite.ApplicationUI
{
    /// <summary>
    /// Logs exceptions that nothing caught, and shows those of the UI thread.
    /// </summary>
    public class UntrappedExceptionManager
    {
        private static readonly UntrappedExceptionManager s_Instance = new UntrappedExceptionManager();
        private SystemInformationController m_SystemInformationController;

        public static UntrappedExceptionManager Instance()
        {
            return s_Instance;
        }

        public void SetSystemInformationController(SystemInformationController controller)
        {
            m_SystemInformationController = controller;
        }

        /// <summary>
        /// Logs an exception of the UI thread and shows it in an exception dialog.
        /// </summary>
        public void ThreadExceptionHandler(object sender, ThreadExceptionEventArgs e)
        {
            CareSuiteTracer<UntrappedExceptionManager>.WriteError(e.Exception, "An unhandled exception occurred on the UI thread.");
            using (var dialog = new ExceptionDialog("Unexpected error", e.Exception.Message, e.Exception))
            {
                dialog.ShowDialog();
            }
        }

        /// <summary>
        /// Logs an exception that ends a thread other than the UI thread.
        /// </summary>
        public void AppDomainExceptionHandler(object sender, UnhandledExceptionEventArgs e)
        {
            CareSuiteTracer<UntrappedExceptionManager>.WriteError(e.ExceptionObject as Exception,
                "An unhandled exception occurred (terminating: {0}).", e.IsTerminating);
            if (e.IsTerminating && m_SystemInformationController != null)
            {
                m_SystemInformationController.Model.OnProcessExit(this, EventArgs.Empty);
            }
        }
    }
}
