using System;

namespace Nokia.CareSuite.ApplicationLauncher
{
    /// <summary>
    /// Enum specifying the type of the 2 progress functions currently implemented
    /// </summary>
    public enum ProgressType
    {
        /// <summary>
        /// Info is zero, so a default ProgressType value means Info.
        /// </summary>
        Info = 0,
        Warning,
    }
}
