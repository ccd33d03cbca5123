using System;
using System.Runtime.InteropServices;
using System.Security.Permissions;
using Nokia.CareSuite.Framework.Model;

namespace Nokia.CareSuite.ApplicationLauncher
{
    /// <summary>
    /// Msi installer class, wraps the Microsoft.Msi.Installer DLL calls.
    /// </summary>
    internal sealed class MsiInstaller
    {
        /// <summary>
        /// Each constant carries an MsiErrorCode attribute whose code must equal the constant's
        /// value. Lookups use the attribute's key and text, not the constant itself.
        /// </summary>
        internal class MsiInstallerErrors : AttributesDictionary
        {
            /// <summary>
            /// Generic error
            /// </summary>
            [MsiErrorCode(-1, "Generic error")]
            public const int ERROR_GENERIC = -1;

            /// <summary>
            /// Success (action completed successfully)
            /// </summary>
            [MsiErrorCode(0, "Succes")]
            public const int ERROR_SUCCESS = 0;

            /// <summary>
            /// Reboot is required to complete the install.  This error is only returned with the passive UI level
            /// </summary>
            [MsiErrorCode(3010, "Succes, but reboot of the host is required.")]
            public const int ERROR_SUCCESS_REBOOT_REQUIRED = 3010;

            /// <summary>
            /// Reboot has been initiated
            /// </summary>
            [MsiErrorCode(1641, "Succes and reboot of the host was started (initiated).")]
            public const int ERROR_SUCCESS_REBOOT_INITIATED = 1641;

            /// <summary>
            /// One of the parameters was invalid
            /// </summary>
            [MsiErrorCode(87, "The parameter is incorrect.")]
            public const int ERROR_INVALID_PARAMETER = 87;

            /// <summary>
            /// Only valid to set once
            /// </summary>
            [MsiErrorCode(1247, "The installer is already initialized.")]
            public const int ERROR_ALREADY_INITIALIZED = 1247;

            /// <summary>
            /// Timeout or other error contacting Install Service
            /// </summary>
            [MsiErrorCode(1601, "Install server could not be accessed.")]
            public const int ERROR_INSTALL_SERVICE_FAILUR = 1601;

            /// <summary>
            /// Fatal error during installation
            /// </summary>
            [MsiErrorCode(1603, "Fatal error during installation.")]
            public const int ERROR_INSTALL_FAILURE = 1603;

            /// <summary>
            /// Configuration data is corrupt
            /// </summary>
            [MsiErrorCode(1610, "Configuration data is corrupt.")]
            public const int ERROR_BAD_CONFIGURATION = 1610;

            /// <summary>
            /// Installer version does not support database format
            /// </summary>
            [MsiErrorCode(1613, "Installer version does not support database format.")]
            public const int ERROR_INSTALL_PACKAGE_VERSION = 1613;

            /// <summary>
            /// Overlapping installations are not allowed
            /// </summary>
            [MsiErrorCode(1618, "An installation is already in progress.")]
            public const int ERROR_INSTALL_ALREADY_RUNNING = 1618;

            /// <summary>
            /// Package missing or unavailable
            /// </summary>
            [MsiErrorCode(1619, "Database could not be opened.")]
            public const int ERROR_INSTALL_PACKAGE_OPEN_FAILED = 1619;

            /// <summary>
            /// The database is bad
            /// </summary>
            [MsiErrorCode(1620, "Incompatible database.")]
            public const int ERROR_INSTALL_PACKAGE_INVALID = 1620;

            /// <summary>
            /// Cannot initialize internal UI
            /// </summary>
            [MsiErrorCode(1621, "Could not initialize handler interface.")]
            public const int ERROR_INSTALL_UI_FAILURE = 1621;

            /// <summary>
            /// Could not open the log file in the requested mode
            /// </summary>
            [MsiErrorCode(1622, "Could not open log file in requested mode.")]
            public const int ERROR_INSTALL_LOG_FAILURE = 1622;

            /// <summary>
            /// No acceptable language could be found
            /// </summary>
            [MsiErrorCode(1623, "No acceptable language could be found.")]
            public const int ERROR_INSTALL_LANGUAGE_UNSUPPORTED = 1623;

            /// <summary>
            /// An error occured while applying a transformation
            /// </summary>
            [MsiErrorCode(1624, "Database transform failed to merge.")]
            public const int ERROR_INSTALL_TRANSFORM_FAILURE = 1624;

            /// <summary>
            /// The installation is forbidden by system policy
            /// </summary>
            [MsiErrorCode(1625, "This installation is forbidden by system policy. Contact your system administrator.")]
            public const int ERROR_INSTALL_PACKAGE_REJECTED = 1625;

            /// <summary>
            /// The platform of the package is not supported
            /// </summary>
            [MsiErrorCode(1633, "The platform specified by the Template Summary property is not supported.")]
            public const int ERROR_INSTALL_PLATFORM_UNSUPPORTED = 1633;

            /// <summary>
            /// Patch package could not be opened
            /// </summary>
            [MsiErrorCode(1635, "Patch package could not be opened.")]
            public const int ERROR_PATCH_PACKAGE_OPEN_FAILED = 1635;

            /// <summary>
            /// Patch package has an invalid format
            /// </summary>
            [MsiErrorCode(1636, "Patch package invalid.")]
            public const int ERROR_PATCH_PACKAGE_INVALID = 1636;

            /// <summary>
            /// Patch package is not supported by this version of Windows Installer
            /// </summary>
            [MsiErrorCode(1637, "Patch package unsupported.")]
            public const int ERROR_PATCH_PACKAGE_UNSUPPORTED = 1637;

            /// <summary>
            /// Another version of this product is already installed. Installation of this version cannot continue.
            /// </summary>
            [MsiErrorCode(1638, "Another version of this product is already installed. Installation of this version cannot continue.")]
            public const int ERROR_PRODUCT_VERSION = 1638;

            /// <summary>
            /// Invalid command line argument
            /// </summary>
            [MsiErrorCode(1639, "Invalid command line argument.")]
            public const int ERROR_INVALID_COMMAND_LINE = 1639;

            /// <summary>
            /// The Terminal Server mode configuration does not allow applications that have any per user data 
            /// or configuration stored outside the user's profile directory to be installed on Terminal 
            /// Server sessions. Contact the administrator to get the application packaged for Terminal Server
            /// install mode.
            /// </summary>
            [MsiErrorCode(1640, "Installation from a Terminal Services client session not permitted for current user.")]
            public const int ERROR_INSTALL_REMOTE_DISALLOWED = 1640;

            /// <summary>
            /// The installer cannot install the upgrade patch because the program being upgraded may be missing, 
            /// or the upgrade patch updates a different version of the program. Verify that the program to be 
            /// upgraded exists on your computer and that you have the correct update.
            /// </summary>
            [MsiErrorCode(1642, "The installer cannot install the upgrade patch because the program being upgraded may be missing or the upgrade patch updates a different version of the program. Verify that the program to be upgraded exists on your computer and that you have the correct upgrade patch.")]
            public const int ERROR_PATCH_TARGET_NOT_FOUND = 1642;

            /// <summary>
            /// The constructor is protected so the static instance below stays the only one. The
            /// static lookups run against it.
            /// </summary>
            protected MsiInstallerErrors()
            {
            }

            /// <summary>
            /// Returns the error message pointed to by the error code in the parameter.
            /// </summary>
            /// <param name="key">Key to the attribute, exception code.</param>
            /// <returns>String message if key was found; otherwise, empty string.</returns>
            public static string FindMessage(int key)
            {
                // An unknown code yields an empty string, never null.
                string text = string.Empty;
                // The direct cast assumes every entry in this dictionary is an
                // MsiErrorCodeAttribute.
                MsiErrorCodeAttribute result = (MsiErrorCodeAttribute)instance.FindByKey(key);

                if (result != null)
                {
                    text = result.Text;
                }

                return text;
            }

            /// <summary>
            /// Gets the collection of all the error entrys.
            /// </summary>
            /// <returns>ICollection of attributes.</returns>
            public static System.Collections.Generic.ICollection<object> GetAll()
            {
                // Entries come back typed as object, so callers must cast each one to
                // MsiErrorCodeAttribute.
                return instance.GetAllEntries();
            }

            /// <summary>Unique singleton instance of the class.</summary>
            static MsiInstallerErrors instance = new MsiInstallerErrors();
        }

        /// <summary>
        /// Values 0 to 5 select a UI level for MsiSetInternalUI. 32, 64, 128 and 0x100 are flags
        /// combined with a level by bitwise OR. For example, INSTALLUILEVEL_BASIC |
        /// INSTALLUILEVEL_HIDECANCEL = 3 | 32 = 35.
        /// </summary>
        internal const int INSTALLUILEVEL_NOCHANGE = 0;    // UI level is unchanged
        internal const int INSTALLUILEVEL_DEFAULT = 1;     // default UI is used
        internal const int INSTALLUILEVEL_NONE = 2;        // completely silent installation
        internal const int INSTALLUILEVEL_BASIC = 3;       // simple progress and error handling
        internal const int INSTALLUILEVEL_REDUCED = 4;     // authored UI, wizard dialogs suppressed
        internal const int INSTALLUILEVEL_FULL = 5;        // authored UI with wizards, progress, errors
        internal const int INSTALLUILEVEL_ENDDIALOG = 128; // display success/failure dialog at end of install
        internal const int INSTALLUILEVEL_PROGRESSONLY = 64; // display only progress dialog
        internal const int INSTALLUILEVEL_HIDECANCEL = 32; // do not display the cancel button in basic UI
        internal const int INSTALLUILEVEL_SOURCERESONLY = 0x100; // display only Source resolution dialog

        /// <summary>
        /// The message type sits in the top byte of the value passed to a UI handler, and lower
        /// bits may carry button and icon flags. Compare after masking with 0xFF000000. FATALEXIT
        /// is 0, so it cannot be tested with a bitwise AND.
        /// </summary>
        internal const uint INSTALLMESSAGE_FATALEXIT = 0x00000000; // premature termination, possibly fatal OOM
        internal const uint INSTALLMESSAGE_ERROR = 0x01000000; // formatted error message, user ALWAYS sees
        internal const uint INSTALLMESSAGE_WARNING = 0x02000000; // formatted warning message
        internal const uint INSTALLMESSAGE_USER = 0x03000000; // user request message, sent to UI handler only
        internal const uint INSTALLMESSAGE_INFO = 0x04000000; // informative message for log
        internal const uint INSTALLMESSAGE_FILESINUSE = 0x05000000; // List of files in use that need to be replaced
        internal const uint INSTALLMESSAGE_RESOLVESOURCE = 0x06000000; // Request to determine a valid source location
        internal const uint INSTALLMESSAGE_OUTOFDISKSPACE = 0x07000000; // Insufficient disk space message
        internal const uint INSTALLMESSAGE_ACTIONSTART = 0x08000000; // Action start message, sent to UI handler
        internal const uint INSTALLMESSAGE_ACTIONDATA = 0x09000000; // Formatted data related to progress messages
        internal const uint INSTALLMESSAGE_PROGRESS = 0x0A000000; // UI progress message
        internal const uint INSTALLMESSAGE_COMMONDATA = 0x0B000000; // data for UI display.
        internal const uint INSTALLMESSAGE_INITIALIZE = 0x0C000000; // Sent prior to UI initialization, no string data
        internal const uint INSTALLMESSAGE_TERMINATE = 0x0D000000; // Sent after UI termination, no string data
        internal const uint INSTALLMESSAGE_SHOWDIALOG = 0x0E000000; // Sent prior to display or authored dialog or wizard

        /// <summary>
        /// These are single bits combined by OR, for example ERROR | WARNING = 0x0006. The bit for
        /// a message type is 1 shifted left by the type's top byte. For example, ACTIONSTART
        /// 0x08000000 gives 1 &lt;&lt; 8 = 0x0100. MsiEnableLog takes an int, so these uint values
        /// need a cast.
        /// </summary>
        internal const uint INSTALLLOGMODE_FATALEXIT = 0x0001; // Fatal exit (no string data, severity--)
        internal const uint INSTALLLOGMODE_ERROR = 0x0002; // Error (severity 3, typically fatal)
        internal const uint INSTALLLOGMODE_WARNING = 0x0004; // Warning (severity 2, nonfatal)
        internal const uint INSTALLLOGMODE_USER = 0x0008; // User request syncronization (no string data)
        internal const uint INSTALLLOGMODE_INFO = 0x0010; // Status (0) or auditing (-)
        internal const uint INSTALLLOGMODE_FILESINUSE = 0x0020; // List of files in use that need to be replaced
        internal const uint INSTALLLOGMODE_RESOLVESOURCE = 0x0040; // Request to determine a valid source location
        internal const uint INSTALLLOGMODE_OUTOFDISKSPACE = 0x0080; // Insufficient disk space
        internal const uint INSTALLLOGMODE_ACTIONSTART = 0x0100; // Start of action logging  (+)
        internal const uint INSTALLLOGMODE_ACTIONDATA = 0x0200; // Additional data for the progress framework (++)
        internal const uint INSTALLLOGMODE_COMMONDATA = 0x0800; // Data for UI display
        /// <summary>
        /// Some bits are shared: 0x0400, 0x1000 and 0x2000 each appear twice. Which meaning applies
        /// depends on whether the value goes to MsiEnableLog or serves as an external UI message
        /// filter.
        /// </summary>
        internal const uint INSTALLLOGMODE_PROPERTYDUMP = 0x0400; // Internal: last gasp message data dump (Fatal)
        internal const uint INSTALLLOGMODE_VERBOSE = 0x1000; // Enables logging verbosity of 3 above default
        internal const uint INSTALLLOGMODE_EXTRADEBUG = 0x2000; // NT only: Enables extra debug logging of 3 above default
        internal const uint INSTALLLOGMODE_PROGRESS = 0x0400; // Progress: internal Installer use only
        internal const uint INSTALLLOGMODE_INITIALIZE = 0x1000; // Initialize: internal Installer use only
        internal const uint INSTALLLOGMODE_TERMINATE = 0x2000; // Terminate: always written
        internal const uint INSTALLLOGMODE_SHOWDIALOG = 0x4000; // Show: always written

        /// <summary>
        /// The INSTALLMESSAGE_xxx message types as an enum.
        /// </summary>
        internal enum INSTALLMESSAGE : uint
        {
            FATALEXIT = INSTALLMESSAGE_FATALEXIT,
            ERROR = INSTALLMESSAGE_ERROR,
            WARNING = INSTALLMESSAGE_WARNING,
            FILESINUSE = INSTALLMESSAGE_FILESINUSE,
            OUTOFDISKSPACE = INSTALLMESSAGE_OUTOFDISKSPACE,
            ACTIONSTART = INSTALLMESSAGE_ACTIONSTART,
            ACTIONDATA = INSTALLMESSAGE_ACTIONDATA,
            PROGRESS = INSTALLMESSAGE_PROGRESS,
            COMMONDATA = INSTALLMESSAGE_COMMONDATA
        }

        /// <summary>
        /// The INSTALLUILEVEL_xxx levels as an enum.
        /// </summary>
        internal enum INSTALLUILEVEL
        {
            NONE = INSTALLUILEVEL_NONE
        }

        /// <summary>
        /// The INSTALLLOGMODE_xxx flags as an enum; NONE is no flag.
        /// </summary>
        [Flags]
        internal enum INSTALLLOGMODE : uint
        {
            NONE = 0,
            FATALEXIT = INSTALLLOGMODE_FATALEXIT,
            ERROR = INSTALLLOGMODE_ERROR,
            WARNING = INSTALLLOGMODE_WARNING,
            FILESINUSE = INSTALLLOGMODE_FILESINUSE,
            OUTOFDISKSPACE = INSTALLLOGMODE_OUTOFDISKSPACE,
            ACTIONSTART = INSTALLLOGMODE_ACTIONSTART,
            ACTIONDATA = INSTALLLOGMODE_ACTIONDATA,
            PROGRESS = INSTALLLOGMODE_PROGRESS
        }

        /// <summary>
        /// Enables logging.
        /// </summary>
        /// <remarks>
        /// Calling this method causes the installer DLL to start writing the log.
        /// </remarks>
        /// <param name="dwLogMode">
        /// Flags to indicate what type of installer messages will be sent to the log file. An installer API can be given permission to send only specified messages to the log file.
        /// </param>
        /// <param name="szLogFile">
        /// Name and location of the log file. If this parameter file cannot be opened, the installer function returns ERROR_INVALID_PARAMETER.
        /// </param>
        /// <param name="deLogAttributes">
        /// Flag to indicate optional logging algorithms.
        /// </param>
        [DllImport("msi.dll", CharSet = CharSet.Auto, SetLastError = true)]
        public static extern uint MsiEnableLog(int dwLogMode, string szLogFile, int deLogAttributes);

        /// <summary>
        /// Executes a full installation of a product.
        /// </summary>
        /// <remarks>
        /// The user interface, if a UI handler has been set, will be fully completed when
        /// the function returns. This function does not return until the installation has
        /// finished and the UI has returned to the idle state.
        /// </remarks>
        /// <param name="packagePath">
        /// Path to the Windows Installer package database, .msi file. 
        /// </param>
        /// <param name="commandLine">
        /// Command line value for setting public properties. The syntax is "PROPERTY=Value".
        /// </param>
        [DllImport("msi.dll", CharSet = CharSet.Auto, SetLastError = true)]
        public static extern uint MsiInstallProduct(string packagePath, string commandLine);

        /// <summary>
        /// Enables an installation package library’s internal user interface mode.
        /// </summary>
        /// <param name="dwUILevel">
        /// Indicates severity levels of user interface (UI) messages displayed to the user.
        /// </param>
        /// <param name="phWnd">
        /// If you are following the recommended practice of setting the parent window explicitly by
        /// means of the PARENTWINDOW property, that is more robust than the following method. To
        /// use the following method, set this parameter to a nonzero pointer to the parent window.
        /// To use the system default UI, set this parameter to NULL. You may also select the
        /// system default UI by specifying zero, but selecting the system default UI in this way is
        /// not recommended because future versions of the installer may use this parameter for
        /// other purposes.
        /// </param>
        /// <remarks>
        /// The three levels of user interface available from the installer are full, basic and silent.
        /// Full UI is the standard user interface displayed for running an installation package.
        /// Basic UI requires the author of the package to provide progress information to the user.
        /// Silent UI mode displays no UI to the user.
        /// Every file in use during an installation can cause a dialog to be displayed,
        /// so full UI can be used during installation no matter what the UI level is set to.
        /// If the installation is initiated as an advertisement, or elevated privileges are required
        /// to perform the installation, the elevated installation will run in silent.
        /// </remarks>
        /// <returns>
        /// Returns the previous internal UI setting.
        /// <para>
        /// If no user interface is available, returns INSTALLUILEVEL_NONE.
        /// Returns INSTALLUILEVEL_UNCHANGED if an error occurs. To get extended error information,
        /// call the GetLastError function.
        /// </para>
        /// </returns>
        [DllImport("msi.dll", SetLastError = true)]
        public static extern int MsiSetInternalUI(int dwUILevel, ref IntPtr phWnd);

        /// <summary>
        /// A handler return of 0 leaves the message to the installer's own handling. A delegate
        /// passed to MsiSetExternalUI must stay referenced from managed code while it is installed.
        /// The function pointer alone does not keep it from being garbage collected.
        /// </summary>
        internal delegate int MsiInstallUIHandler(IntPtr context, uint messageType, string message);

        /// <summary>
        /// Returns the previously installed handler, which can be restored afterwards.
        /// dwMessageFilter takes INSTALLLOGMODE bits, not INSTALLMESSAGE values. pvContext reaches
        /// the handler unchanged as its context argument.
        /// </summary>
        [DllImport("msi.dll")]
        public static extern MsiInstallUIHandler MsiSetExternalUI(
            [MarshalAs(UnmanagedType.FunctionPtr)] MsiInstallUIHandler puiHandler,
            uint dwMessageFilter, IntPtr pvContext);
    }
}
