namespace Nokia.CareSuite.ApplicationLauncher
{
    /// <summary>
    /// Represents a method that is used for updating status in the User Interface.
    /// </summary>
    /// <param name="enable">
    /// True - enable
    /// False - disable
    /// </param>
    internal delegate void OnEnableStatusToUiHandler(bool enable);
}
