using System.Drawing;
using System.Windows.Forms;

namespace Nokia.CareSuite.ApplicationLauncher.Shell32
{
    /// <summary>
    /// Icon size specifiers.
    /// </summary>
    public enum IconSize
    {
        /// <summary>
        /// Small icon size specifier.
        /// </summary>
        Small = 0,
        /// <summary>
        /// Large icon size specifier.
        /// </summary>
        Large = 1
    }
}
