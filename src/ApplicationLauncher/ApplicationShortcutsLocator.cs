using Nokia.CareSuite.Framework.Model;


namespace Nokia.CareSuite.ApplicationLauncher
{
    /// <summary>
    /// This class only keeps the constant variables
    /// which are used to locate application shortcuts.
    /// </summary>
    internal static class ApplicationShortcutsLocator
    {
        /// <summary>
        /// Gets expanded value of administrator application location.
        /// </summary>
        /// <value>The admin applications location.</value>
        internal static string AdminApplicationsLocation
        {
            get
            {
                // The location is expanded on every read and never cached, so each access reflects
                // the current value.
                return EnvironmentVariableExpander.Expand("$(AdminApplicationLocation)");
            }
        }

        /// <summary>
        /// Gets expanded value of user application location
        /// </summary>
        /// <value>The user applications location.</value>
        internal static string UserApplicationsLocation
        {
            get
            {
                return EnvironmentVariableExpander.Expand("$(UserApplicationLocation)");
            }
        }
    }
}
