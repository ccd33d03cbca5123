using System;
using System.Runtime.InteropServices;

namespace Nokia.CareSuite.ApplicationLauncher.Shell32.ShellLinkCreator
{
    /// <summary>
    /// The Unicode WIN32_FIND_DATAW structure that IShellLink.GetPath fills with the link
    /// target's file information.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    internal struct WIN32_FIND_DATA
    {
        private const int MAX_PATH = 260;

        public uint dwFileAttributes;
        public System.Runtime.InteropServices.ComTypes.FILETIME ftCreationTime;
        public System.Runtime.InteropServices.ComTypes.FILETIME ftLastAccessTime;
        public System.Runtime.InteropServices.ComTypes.FILETIME ftLastWriteTime;
        public uint nFileSizeHigh;
        public uint nFileSizeLow;
        public uint dwReserved0;
        public uint dwReserved1;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = MAX_PATH)]
        public string cFileName;
        /// <summary>The 8.3 form of the file name: 14 characters with the terminating null.</summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 14)]
        public string cAlternateFileName;
    }
}
