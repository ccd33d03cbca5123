namespace Nokia.CareSuite.Properties
{
    /// <summary>
    /// The names of the launcher's own menu commands.
    /// </summary>
    internal static class CommandStrings
    {
        /// <summary>
        /// Gets the name of the File > Display always on top command.
        /// </summary>
        internal static string DisplayAlwaysOnTop
        {
            get { return "File.DisplayAlwaysOnTop"; }
        }

        /// <summary>
        /// Gets the name of the File > Minimize when application is launched command.
        /// </summary>
        internal static string MinimizeWhenApplicationIsLaunched
        {
            get { return "File.MinimizeWhenApplicationIsLaunched"; }
        }

        /// <summary>
        /// Gets the name of the File > Hide when minimized command.
        /// </summary>
        internal static string ToggleHideWhenMinimized
        {
            get { return "File.ToggleHideWhenMinimized"; }
        }
    }
}
