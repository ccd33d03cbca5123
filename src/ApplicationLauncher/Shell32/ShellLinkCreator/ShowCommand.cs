namespace Nokia.CareSuite.ApplicationLauncher.Shell32.ShellLinkCreator
{
    /// <summary>
    /// Specifies the possible values that can be specified in the nShow member of the ShellLinkInfo structure.
    /// </summary>
    public enum ShowCommand
    {
        /// <summary>Not applicable.</summary>
        None = 0x0,
        /// <summary>Activates and displays a window. If the window is minimized or maximized, the system restores it to its original size and position.</summary>
        Normal = 0x1,
        /// <summary>Activates a window and displays it as a maximized window.</summary>
        Maximized = 0x3,
        /// <summary>Activates a window and displays it as a minimized window.</summary>
        Minimized = 0x7
    }
}
