using System;

namespace Nokia.CareSuite.ApplicationLauncher.Shell32.ShellLinkCreator
{
    /// <summary>
    /// Specifies options for the ShellLink.Resolve method.
    /// </summary>
    [Flags]
    public enum ResolveStyle
    {
        /// <summary>No dialog box is displayed.</summary>
        NoUI = 0x1,
        /// <summary>Ignore the state of the LastUpdate member of the LinkInfo structure, 
        /// silently resolve the shell link, and update the link information.</summary>
        Update = 0x4,
        /// <summary>Attempt the resolution as specified but do not update the 
        /// link even if the link has changed.</summary>
        NoUpdate = 0x8,
        /// <summary>Do not attempt to find the link target. This flag is not 
        /// applicable if the NoUI flag is also specified.</summary>
        NoSearch = 0x10,
        /// <summary>Do not use distributed link tracking.</summary>
        NoTrack = 0x20,
        /// <summary>Do not attempt any link tracking operation that uses information saved in the CidA structure.</summary>
        NoLinkInfo = 0x40,
        /// <summary>The InvokeMSI member of the lnkClientData structure (using the 
        /// format described in MS-SHLLINK SLDF_HAS_EXP_INFO) 
        /// contains the update information.</summary>
        InvokeMSI = 0x80
    }
}
