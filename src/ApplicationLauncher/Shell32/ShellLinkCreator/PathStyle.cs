using System;

namespace Nokia.CareSuite.ApplicationLauncher.Shell32.ShellLinkCreator
{
    /// <summary>
    /// Specifies formatting options for the shell link target path.
    /// </summary>
    [Flags]
    public enum PathStyle
    {
        /// <summary>Short (8.3-formatted) file name.</summary>
        ShortPath = 0x1,
        /// <summary>Universal Naming Convention (UNC) name.</summary>
        UncPath = 0x2,
        /// <summary>Raw path name.</summary>
        RawPath = 0x4
    }
}
