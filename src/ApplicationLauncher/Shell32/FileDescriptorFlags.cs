using System;
using Nokia.CareSuite.ApplicationLauncher.Shell32.ShellLinkCreator;

namespace Nokia.CareSuite.ApplicationLauncher.Shell32
{
    /// <summary>
    /// Describes the contents of a FILEDESCRIPTOR structure [MSDN].
    /// </summary>
    [Flags]
    public enum FileDescriptorFlags : uint
    {
        /// <summary>
        /// None.
        /// </summary>
        None = 0x00000000,
        /// <summary>
        /// The structure contains a class identifier.
        /// </summary>
        Clsid = 0x00000001,
        /// <summary>
        /// The structure contains point information.
        /// </summary>
        SizePoint = 0x00000002,
        /// <summary>
        /// The attributes specified in the dwFileAttributes member should be used.
        /// </summary>
        Attributes = 0x00000004,
        /// <summary>
        ///  The createTime member should be used.
        /// </summary>
        CreateTime = 0x00000008,
        /// <summary>
        /// The accessTime member should be used.
        /// </summary>
        AccessTime = 0x00000010,
        /// <summary>
        /// The writeTime member should be used.
        /// </summary>
        WriteTime = 0x00000020,
        /// <summary>
        /// The nFileSizeHigh and nFileSizeLow members should be used.
        /// </summary>
        FileSize = 0x00000040,
        /// <summary>
        /// Show a progress dialog.
        /// </summary>
        ProgressUI = 0x00004000,
        /// <summary>
        /// Create a Web Site shortcut in the Temporary Internet Files folder. 
        /// This flag is the same as FD_FILESIZE in versions prior to Microsoft Internet Explorer 4.0.
        /// </summary>
        LinkUI = 0x00008000
    }
}
