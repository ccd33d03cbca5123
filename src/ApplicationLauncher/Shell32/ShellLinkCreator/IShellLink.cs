using System;
using System.Runtime.InteropServices;
using System.Text;

namespace Nokia.CareSuite.ApplicationLauncher.Shell32.ShellLinkCreator
{
    /// <summary>
    /// The shell's IShellLinkW interface. The methods are declared in the order of the native
    /// vtable, so the ones ShellLink does not call are kept to hold their slots.
    /// </summary>
    [ComImport]
    [Guid("000214F9-0000-0000-C000-000000000046")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    internal interface IShellLink
    {
        /// <summary>Retrieves the path and file name of the link target.</summary>
        void GetPath([Out, MarshalAs(UnmanagedType.LPWStr)] StringBuilder pszFile, int cchMaxPath, out WIN32_FIND_DATA pfd, PathStyle fFlags);

        /// <summary>Retrieves the item identifier list of the link target.</summary>
        void GetIDList(out IntPtr ppidl);

        /// <summary>Sets the item identifier list of the link target.</summary>
        void SetIDList(IntPtr pidl);

        /// <summary>Retrieves the description of the link.</summary>
        void GetDescription([Out, MarshalAs(UnmanagedType.LPWStr)] StringBuilder pszName, int cchMaxName);

        /// <summary>Sets the description of the link.</summary>
        void SetDescription([MarshalAs(UnmanagedType.LPWStr)] string pszName);

        /// <summary>Retrieves the working directory of the link target.</summary>
        void GetWorkingDirectory([Out, MarshalAs(UnmanagedType.LPWStr)] StringBuilder pszDir, int cchMaxPath);

        /// <summary>Sets the working directory of the link target.</summary>
        void SetWorkingDirectory([MarshalAs(UnmanagedType.LPWStr)] string pszDir);

        /// <summary>Retrieves the command-line arguments of the link.</summary>
        void GetArguments([Out, MarshalAs(UnmanagedType.LPWStr)] StringBuilder pszArgs, int cchMaxPath);

        /// <summary>Sets the command-line arguments of the link.</summary>
        void SetArguments([MarshalAs(UnmanagedType.LPWStr)] string pszArgs);

        /// <summary>Retrieves the hotkey: virtual key code in the low byte, modifiers in the high byte.</summary>
        void GetHotkey(out short pwHotkey);

        /// <summary>Sets the hotkey: virtual key code in the low byte, modifiers in the high byte.</summary>
        void SetHotkey(short wHotkey);

        /// <summary>Retrieves the show command of the link target's window.</summary>
        void GetShowCmd(out ShowCommand piShowCmd);

        /// <summary>Sets the show command of the link target's window.</summary>
        void SetShowCmd(ShowCommand iShowCmd);

        /// <summary>Retrieves the icon path and index of the link.</summary>
        void GetIconLocation([Out, MarshalAs(UnmanagedType.LPWStr)] StringBuilder pszIconPath, int cchIconPath, out int piIcon);

        /// <summary>Sets the icon path and index of the link.</summary>
        void SetIconLocation([MarshalAs(UnmanagedType.LPWStr)] string pszIconPath, int iIcon);

        /// <summary>Sets the relative path of the link target.</summary>
        void SetRelativePath([MarshalAs(UnmanagedType.LPWStr)] string pszPathRel, int dwReserved);

        /// <summary>Looks for the link target, even if it has been moved or renamed.</summary>
        void Resolve(IntPtr hwnd, ResolveStyle fFlags);

        /// <summary>Sets the path and file name of the link target.</summary>
        void SetPath([MarshalAs(UnmanagedType.LPWStr)] string pszFile);
    }
}
