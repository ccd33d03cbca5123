using System;
using System.Collections.Generic;

namespace Nokia.CareSuite.ApplicationLauncher
{
    /// <summary>
    /// Represents the method that is called OnNoNewVersionAvailable.
    /// </summary>
    /// <param name="sender">An object that broadcasts the event (Applications Update List).</param>
    /// <param name="e">Event information.</param>
    public delegate void OnNoNewVersionAvailable(object sender, EventArgs e);
}
