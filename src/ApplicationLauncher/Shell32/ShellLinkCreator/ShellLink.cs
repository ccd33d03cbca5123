using System;
using System.Runtime.InteropServices;
using System.ComponentModel;
using System.Text;
using System.Windows.Forms;

namespace Nokia.CareSuite.ApplicationLauncher.Shell32.ShellLinkCreator
{
    /// <summary>
    /// Wrapper around the shell's IShellLink interface allowing manipulation of shell links.
    /// </summary>
    public sealed class ShellLink : IDisposable
    {
        /// <summary>
        /// Buffer sizes are in characters and count the terminating null.
        /// </summary>
        private const int INFOTIPSIZE = 1024; //Maximum tooltip size on Windows2000 and later
        private const int MAX_PATH = 260;    //Maximum path size on Win98

        /// <summary>
        /// Dispose releases this and sets it to null. Every member below dereferences it, so none
        /// of them may be used after Dispose.
        /// </summary>
        private IShellLink _shellLink = null;   //.NET representation of IShellLinkW
        private bool? _Win2kOrlater = null;	//Stores whether we are running Windows 2000 or later for tooltip size

        /// <summary>
        /// Creates a new instance of the ShellLink class.
        /// </summary>
        public ShellLink()
        {
            //Create instance of internal class
            _shellLink = (IShellLink)new ShellLinkNative();
        }

        /// <summary>
        /// Saves the shell link to a file on disk using the IPersistFile 
        /// interface on the internal object.
        /// </summary>
        public void Save(string fileName)
        {
            //Save the object to disk
            System.Runtime.InteropServices.ComTypes.IPersistFile persistFile = (System.Runtime.InteropServices.ComTypes.IPersistFile)_shellLink;
            // true makes the saved file the object's current file.
            persistFile.Save(fileName, true);
        }

        /// <summary>
        /// Loads the shell link from a file on disk using the IPersistFile 
        /// interface on the internal object.
        /// </summary>
        public void Load(string fileName)
        {
            //Load the object from disk
            System.Runtime.InteropServices.ComTypes.IPersistFile persistFile = (System.Runtime.InteropServices.ComTypes.IPersistFile)_shellLink;
            // Mode 0 opens the file for reading only.
            persistFile.Load(fileName, 0);
        }

        /// <summary>
        /// Saves the shell link to a stream using the IPersistStream interface 
        /// on the internal object.
        /// </summary>
        public void Save(System.Runtime.InteropServices.ComTypes.IStream stream)
        {
            //Save the object to the stream
            IPersistStream persistStream = (IPersistStream)_shellLink;
            // true clears the object's dirty flag after saving.
            persistStream.Save(stream, true);
        }

        /// <summary>
        /// Loads the shell link from a stream using the IPersistStream interface 
        /// on the internal object.
        /// </summary>
        public void Load(System.Runtime.InteropServices.ComTypes.IStream stream)
        {
            //Load the object from the stream
            IPersistStream persistStream = (IPersistStream)_shellLink;
            persistStream.Load(stream);
        }

        /// <summary>
        /// Gets or sets the arguments to be passed to the targetfile.
        /// </summary>
        public string Arguments
        {
            get
            {
                //Maximum size for arguments is 1024 for W2K or later, 260 for earlier OS
                int size = IsW2kOrLater ? (INFOTIPSIZE) : MAX_PATH;

                // The capacity passed to GetArguments is the buffer size and includes the
                // terminating null.
                StringBuilder arguments = new StringBuilder(size);

                //Get the information from the object;
                _shellLink.GetArguments(arguments, arguments.Capacity);

                return arguments.ToString();
            }
            set 
            {
                if (value != null)
                {
                    // Rejecting Length >= maxLength leaves room for the terminating null, so the
                    // longest accepted value is 1023 characters on Windows 2000 or later and 259
                    // before. A null value is ignored and keeps the current arguments.
                    int maxLength = IsW2kOrLater ? (INFOTIPSIZE) : MAX_PATH;

                    //Perform check on length 
                    if (value.Length >= maxLength)
                    {
                        throw new ArgumentException(string.Format(System.Threading.Thread.CurrentThread.CurrentCulture, Nokia.CareSuite.Properties.Resources.MaxSizeOfArgumentsIsNCharacters, (maxLength - 1)));
                    }

                    //Set the information on the object
                    _shellLink.SetArguments(value);
                }

            }
        }

        /// <summary>
        /// Gets or sets the current target path of the shell link.  
        /// This may not be the targetpath passed to the shell link, 
        /// it might have been resolved by the system.
        /// </summary>
        public string Path
        {
            //Only valid for Shell link to file
            get
            {
                //Stack based struct, usage for compatibility so can be null
                WIN32_FIND_DATA findData = new WIN32_FIND_DATA();

                //Maximum path size for the OS
                StringBuilder targetPath = new StringBuilder(MAX_PATH);

                //Get the information from the object
                _shellLink.GetPath(targetPath, targetPath.Capacity, out findData, PathStyle.RawPath);

                return targetPath.ToString();
            }
            set
            {
                // There is no length check here; the value goes to the link unchanged.
                _shellLink.SetPath(value);
            }

        }

        /// <summary>
        /// Gets or sets the description of the target file.
        /// </summary>
        public string Description
        {
            get
            {
                //Maximum size for description is 1024 for W2K or later, 260 for earlier OS
                int size = IsW2kOrLater ? (INFOTIPSIZE) : MAX_PATH;
                StringBuilder description = new StringBuilder(size);

                //Get the information from the object;
                _shellLink.GetDescription(description, description.Capacity);

                return description.ToString();
            }
            set
            {
                if (value != null)
                {
                    // Same limit as Arguments: 1023 or 259 characters. A null value leaves the
                    // description unchanged.
                    int maxLength = IsW2kOrLater ? (INFOTIPSIZE) : MAX_PATH;

                    //Perform check on length 
                    if (value.Length >= maxLength)
                    {
                        throw new ArgumentException(string.Format(System.Threading.Thread.CurrentThread.CurrentCulture, Nokia.CareSuite.Properties.Resources.MaxSizeOfDescriptionIsNCharacters, (maxLength - 1)));
                    }

                    //Set the information on the object
                    _shellLink.SetDescription(value);
                }
            }
        }

        /// <summary>
        /// Gets or sets the target path's working directory.
        /// </summary>
        public string WorkingDirectory
        {
            get
            {
                //Maximum path size for the OS
                StringBuilder workingDirectory = new StringBuilder(MAX_PATH);

                //Get the information from the object;
                _shellLink.GetWorkingDirectory(workingDirectory, workingDirectory.Capacity);

                return workingDirectory.ToString();

            }
            set
            {
                if (value != null)
                {
                    // Same limit as Arguments. A null value leaves the working directory
                    // unchanged.
                    int maxLength = IsW2kOrLater ? (INFOTIPSIZE) : MAX_PATH;

                    //Perform check on length 
                    if (value.Length >= maxLength)
                    {
                        throw new ArgumentException(string.Format(System.Threading.Thread.CurrentThread.CurrentCulture, Nokia.CareSuite.Properties.Resources.MaxSizeOfWorkingDirectoryIsNCharacters, (maxLength - 1)));
                    }

                    //Set the information on the object
                    _shellLink.SetWorkingDirectory(value);
                }
            }

        }

        /// <summary>
        /// Gets or sets the file pointed to by the current shell link is to be run in a minimized,
        /// maximized or normal window.
        /// </summary>
        public ShowCommand ShowCommand
        {
            get
            {
                ShowCommand showCommand = ShowCommand.None;

                //Get the information from the object;
                _shellLink.GetShowCmd(out showCommand);
                return showCommand;
            }
            set
            {
                //Set the information on the object
                _shellLink.SetShowCmd(value);
            }
        }

        /// <summary>
        /// Gets or sets the hotkey value for the shell link in question.
        /// </summary>
        public Keys Hotkey
        {
            get
            {
                short hotkey = 0;
                int hotKeyCode = 0;

                // The low byte holds the virtual key code and the high byte the modifier flags
                // (shift 1, control 2, alt 4).
                _shellLink.GetHotkey(out hotkey);

                //Convert hotkey to Keys enum: the modifier flags are in the high byte of the word
                //and the virtual key code in the low byte, so the modifiers are shifted up
                hotKeyCode = ((hotkey & 0xFF00) << 8) | (hotkey & 0x00FF);

                // For example, 0x0241 becomes 0x20041, which is Keys.Control | Keys.A.
                return (Keys)hotKeyCode;
            }
            set
            {
                // Keys keeps modifiers from bit 16 up (Shift 0x10000, Control 0x20000, Alt
                // 0x40000). Shifting right by 8 moves them into the high byte, so Keys.Control |
                // Keys.A (0x20041) becomes 0x0241.
                short interopKeyCode = 0;

                //Check HotkeyModifiers, we must have a modifier, otherwise it is
                //no valid for a hotkey
                if ((value & Keys.Modifiers) == 0)
                {
                    throw new ArgumentException(Nokia.CareSuite.Properties.Resources.HotkeyMusHaveModifier);
                }

                //Convert .NET Keys value to flags used by IShellLink
                //Modifiers go to the high byte of the word, the key code stays in the low byte
                interopKeyCode =  (short) ((((int)value) & 0xffff0000) >> 8 | ((int)value) & 0x0000ffff);

                //Set hotkey
                _shellLink.SetHotkey(interopKeyCode);
            }
        }

        /// <summary>
        /// Gets or sets the icon path associated with the shell link.
        /// </summary>
        public string IconPath
        {
            get
            {
                //Declarations
                int iconIndex = 0;              //Unused, out parameter only, for now
                StringBuilder iconPath = new StringBuilder(MAX_PATH);

                //Get the information from the object;
                _shellLink.GetIconLocation(iconPath, iconPath.Capacity, out iconIndex);

                return iconPath.ToString();
            }
            set
            {
                // The current icon index is read back and reused, so setting the path alone does
                // not reset the index.
                _shellLink.SetIconLocation(value, IconIndex);
            }
        }

        /// <summary>
        /// Gets or sets the icon index associated with the shell link.
        /// </summary>
        public int IconIndex
        {
            get
            {
                //Declarations
                int iconIndex = 0;              //Unused, out parameter only, for now
                StringBuilder iconPath = new StringBuilder(MAX_PATH);

                //Get the information from the object;
                _shellLink.GetIconLocation(iconPath, iconPath.Capacity, out iconIndex);
                return iconIndex;
            }
            set
            {
                // The current icon path is kept, so path and index can be set in either order.
                _shellLink.SetIconLocation(IconPath, value);
            }

        }

        /// <summary>
        /// Determines whether we are running Windows 2000 or later.
        /// </summary>
        private bool IsW2kOrLater
        {
            get
            {
                // The check runs once and the result is cached for the life of the object.
                if (!_Win2kOrlater.HasValue)
                {
                    _Win2kOrlater = false;
                    
                    OperatingSystem systemInfo = Environment.OSVersion;

                    // Windows 2000 is NT version 5.0, so any NT-family system at 5 or above gets
                    // the 1024-character limits.
                    if ((systemInfo.Platform == PlatformID.Win32NT) && (systemInfo.Version.Major >= 5))
                    {
                        _Win2kOrlater = true;
                    }
                }

                return _Win2kOrlater.Value;
            }
        }

        #region IDisposable Members

        public void Dispose()
        {
            if (_shellLink!=null)
            {
                // This releases the COM object now instead of at finalization. Setting the field
                // to null makes a second Dispose do nothing.
                System.Runtime.InteropServices.Marshal.ReleaseComObject(_shellLink);
                _shellLink = null;
            }
        }

        #endregion
    }
}
