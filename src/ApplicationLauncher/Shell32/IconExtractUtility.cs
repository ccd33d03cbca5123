/*
 * Loads the shell icon for a file path at small or large size through SHGetFileInfo and returns a
 * managed copy of it. GetFileIcon fills an SHFILEINFO struct through NativeMethods, clones the
 * returned handle into an Icon, then destroys the native handle. Any exception makes it return
 * null. The class holds no state and cannot be instantiated.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Nokia.CareSuite.ApplicationLauncher.Shell32
{
    #region IconExtractUtility
    sealed internal class IconExtractUtility
    {
        private IconExtractUtility()
        {
        }

        public static Icon GetFileIcon(string fileName, IconSize iconSize)
        {
            Icon icon = null;

            try
            {
                SHFILEINFO fileInfo = new SHFILEINFO();
                // An iconSize other than Small or Large matches no case, so icon stays null and
                // null is returned.
                switch (iconSize)
                {
                    case IconSize.Small:
                        NativeMethods.SHGetFileInfo(fileName, 0,
                            ref fileInfo,
                            (uint)Marshal.SizeOf(fileInfo),
                            NativeMethods.SHGFI_ICON |
                            NativeMethods.SHGFI_SMALLICON);
                        // Icon.FromHandle does not take ownership of hIcon, so the icon is
                        // copied and the shell's handle destroyed.
                        icon = (Icon)System.Drawing.Icon.FromHandle(fileInfo.hIcon).Clone();
                        NativeMethods.DestroyIcon(fileInfo.hIcon);
                        break;
                    case IconSize.Large:
                        NativeMethods.SHGetFileInfo(fileName, 0,
                            ref fileInfo,
                            (uint)Marshal.SizeOf(fileInfo),
                            NativeMethods.SHGFI_ICON |
                            NativeMethods.SHGFI_LARGEICON);
                        icon = (Icon)Icon.FromHandle(fileInfo.hIcon).Clone();
                        NativeMethods.DestroyIcon(fileInfo.hIcon);
                        break;
                }
            }
            catch
            {
                // If SHGetFileInfo supplies no icon, hIcon stays zero and Icon.FromHandle throws,
                // so that case also ends up returning null.
                return null;
            }
            return icon;
        }

        /// <summary>
        /// Field order and the fixed string lengths of 260 and 80 must match the native structure,
        /// because Marshal.SizeOf of this struct is passed to SHGetFileInfo as cbSizeFileInfo.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct SHFILEINFO
        {
            public IntPtr hIcon;
            public IntPtr iIcon;
            public uint dwAttributes;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
            public string szDisplayName;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 80)]
            public string szTypeName;
        };

        private sealed class NativeMethods
        {
            public const uint SHGFI_ICON = 0x100;  // get icon
            /// <summary>
            /// Because this value is zero, OR-ing it into the flags adds nothing: a large icon is
            /// what SHGetFileInfo returns when SHGFI_SMALLICON is absent.
            /// </summary>
            public const uint SHGFI_LARGEICON = 0x0;  // get large icon
            public const uint SHGFI_SMALLICON = 0x1;  // get small icon

            [DllImport("shell32.dll")]
            public static extern IntPtr SHGetFileInfo(string pszPath,
                uint dwFileAttributes,
                ref SHFILEINFO psfi,
                uint cbSizeFileInfo,
                uint uFlags);

            [DllImport("shell32.dll")]
            public static extern uint ExtractIconEx(
            string szFileName,
            int nIconIndex,
            IntPtr[] phiconLarge,
            IntPtr[] phiconSmall,
            uint nIcons);

            [DllImport("user32.dll")]
            public static extern bool DestroyIcon(IntPtr hIcon);

            private NativeMethods()
            {
            }
        }
    }
    #endregion
}
