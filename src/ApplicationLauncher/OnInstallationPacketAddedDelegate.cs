using System.Collections.Generic;
namespace Nokia.CareSuite.ApplicationLauncher
{
    /// <summary>
    /// Represents the method that is called OnInstallationPacketAdded.
    /// </summary>
    /// <param name="sender">An object that broadcasts the event (Applications Update List).</param>
    /// <param name="e">InstallationPacketFoundEventArgs object that represents a Installation Package</param>
    public delegate void OnInstallationPacketAddedDelegate(object sender, InstallationPacketFoundEventArgs e);
}
