using System.Runtime.InteropServices;

namespace Nokia.CareSuite.ApplicationLauncher.Shell32.ShellLinkCreator
{
    /// <summary>
    /// The shell's ShellLink coclass. Creating an instance asks COM for the class, whose object
    /// implements IShellLink, IPersistFile and IPersistStream.
    /// </summary>
    [ComImport]
    [Guid("00021401-0000-0000-C000-000000000046")]
    [ClassInterface(ClassInterfaceType.None)]
    internal class ShellLinkNative
    {
    }
}
