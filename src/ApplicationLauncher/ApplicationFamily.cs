namespace Nokia.CareSuite.ApplicationLauncher
{
    /// <summary>
    /// Indicates whether an installed application is Nokia Care Suite or some external developed application    
    /// </summary>
    public enum ApplicationFamily
    {
        /// <summary>
        /// Nokia CareSuite is being used by default in ApplicationLauncher        
        /// </summary>
        NokiaCareSuite = 0,
        /// <summary>
        /// External is used when ApplicationLauncher includes other application dependency, for example: Window Mobile SDK 6.1
        /// </summary>
        External,
        /// <summary>
        /// Installation is used for applications whose installation packet icon lies beside the shortcut
        /// </summary>
        Installation,
    }
}
