using System;
using System.Diagnostics;

using System.Drawing;
using System.IO;
using System.Xml.Serialization;
using Nokia.CareSuite.Properties;

namespace Nokia.CareSuite.ApplicationLauncher
{

    /// <summary>
    /// Contains information related to an acquired application
    /// </summary>
    public sealed class ApplicationInfo : IComparable<ApplicationInfo>, IEquatable<ApplicationInfo>
    {
        #region [ Constructors ]

        /// <summary>
        /// Parameterless constructor, with FullName left null, so XmlSerializer can create
        /// instances when reading the serialized properties.
        /// </summary>
        public ApplicationInfo()
            : this(null)
        {
        }

        public ApplicationInfo(string fullName)
        {
            FullName = fullName;
            // An instance starts with no update known; only SetUpdateInformation turns HasUpdates
            // on.
            HasUpdates = false;
            Updateable = true;
            // New instances count as updateable external applications until the caller or the XML
            // data says otherwise.
            ApplicationFamily = ApplicationFamily.External;
        }

        #endregion // Constructors

        #region [ Public properties ]

        /// <summary>
        /// Gets or sets the installation package icon (image) to show in the UI. If not set, 
        /// a default icon will be used.
        /// </summary>
        [XmlIgnore]
        public Image InstallationPacketIcon { get; set; }

        /// <summary>
        /// Gets or sets the application Icon (image) to show in the UI. If not set, 
        /// a default icon will be used.
        /// </summary>
        [XmlIgnore]
        public Image Icon { get; set; }

        /// <summary>
        /// Gets or sets the complete application path.
        /// </summary>
        [XmlIgnore]
        public string FullName { get; set; }

        /// <summary>
        /// Gets or sets the application friendly name.
        /// </summary>
        [XmlIgnore]
        public string FriendlyName { get; set; }

        /// <summary>
        /// Gets the installed application version number.
        /// </summary>
        [XmlIgnore]
        public string Version
        {
            get
            {
                string fileName;

                // DisplayVersionInfo, when set, replaces FullName as the file whose version is
                // read. The "[COMMONFILES]" token becomes the Common Program Files folder, so
                // "[COMMONFILES]\x.dll" points to x.dll in that folder.
                if (this.DisplayVersionInfo != null)
                {
                    fileName = this.DisplayVersionInfo.Replace("[COMMONFILES]", Environment.GetFolderPath(Environment.SpecialFolder.CommonProgramFiles));
                }
                else
                {
                    fileName = FullName;
                }

                // The file is read on every get, so the value follows what is on disk now. A
                // missing file gives null.
                return GetFileVersion(fileName);
            }
        }

        /// <summary>
        /// Gets or sets the path to the shortcut used to launch the application (if the case).
        /// </summary>
        [XmlIgnore]
        public string Shortcut { get; set; }

        /// <summary>
        /// Gets a value indicating whether the path to the shortcut needed to launch the application is valid.
        /// </summary>
        [XmlIgnore]
        public bool IsShortcutValid
        {
            get
            {
                // Validity is judged by the FullName path after expanding environment variables
                // such as %ProgramFiles%.
                if (File.Exists(Environment.ExpandEnvironmentVariables(FullName)))
                    return true;

                return false;
            }
        }

        /// <summary>
        /// Gets the new available version (in case of updateable applications)
        /// </summary>
        [XmlIgnore]
        public string NewVersion { get; private set; }

        /// <summary>
        /// Gets a flag that indicates whether the target application has updates available.
        /// </summary>
        [XmlIgnore]
        public bool HasUpdates { get; private set; }

        /// <summary>
        /// Determines whether the application can be updated by the normal updater mechanism.
        /// </summary>
        public bool Updateable { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the application and all its dependencies has been acquired.
        /// </summary>
        [XmlIgnore]
        public bool HasAllDependencies { get; set; }

        /// <summary>
        /// Gets or sets the app identifier
        /// </summary>
        public string ApplicationId { get; set; }

        /// <summary>
        /// Gets or sets the app dependencies identifiers separated by commas
        /// </summary>
        public string ApplicationDependenciesIds { get; set; }

        /// <summary>
        /// Gets or sets the friendly name of the application installation package (installation executable)
        /// </summary>
        public string InstallationPackageFriendlyName { get; set; }

        /// <summary>
        /// Gets or sets the name of the installation package icon
        /// </summary>
        public string InstallationPackageIconName { get; set; }
        /// <summary>
        /// Gets or sets the application family
        /// </summary>
        public ApplicationFamily ApplicationFamily { get; set; }

        /// <summary>
        /// Gets or sets the app description
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// Gets or sets the value whether the app should be forced to update if present on the client
        /// </summary>
        public bool ForceUpdate { get; set; }
        /// <summary>
        /// DisplayVersionInfo has no XmlIgnore, so unlike the path and icon properties it is part
        /// of the serialized data.
        /// </summary>
        string m_DisplayVersionInfo;

        /// <summary>
        /// Gets or sets a custom path to check the application version info version.
        /// </summary>
        public string DisplayVersionInfo
        {
            get { return m_DisplayVersionInfo; }
            set { m_DisplayVersionInfo = value; }
        }

        #endregion // Public properties

        #region [ Public methods ]

        public int CompareTo(ApplicationInfo other)
        {
            // Sorting is by FriendlyName only and is culture-sensitive; a null name sorts before
            // any other name.
            return string.Compare(FriendlyName, other.FriendlyName);
        }

        public bool Equals(ApplicationInfo other)
        {
            if (other == null)
                return false;
            // Identity is FullName plus ApplicationId plus the version read from disk. Two
            // instances can stop being equal after the file on disk changes.
            return string.Compare(FullName, other.FullName) == 0 &&
                string.Compare(ApplicationId, other.ApplicationId) == 0 &&
                string.Compare(Version, other.Version) == 0;
        }

        public override string ToString()
        {
            if (!string.IsNullOrEmpty(FriendlyName) && !string.IsNullOrEmpty(Version))
                return string.Format("{0} ({1})", FriendlyName, Version);

            return string.Empty;
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            // An argument of another type throws instead of returning false; only null returns
            // false.
            if (!(obj is ApplicationInfo))
            {
                throw new ArgumentException(Resources.TypeComparisonMismatch);
            }

            return this.Equals((ApplicationInfo)obj);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        #endregion // Public methods

        #region [ Internal methods ]

        internal void SetUpdateInformation(string newVersion)
        {
            // A null or empty version leaves the earlier state alone. Once set, HasUpdates is
            // never cleared here.
            if (!string.IsNullOrEmpty(newVersion))
            {
                this.HasUpdates = true;
                NewVersion = newVersion;
            }
        }

        #endregion // Internal methods

        #region [ Private methods ]

        private string GetFileVersion(string filePath)
        {
            // A missing file gives null. Environment variables are expanded for both the existence
            // check and the read.
            if (File.Exists(Environment.ExpandEnvironmentVariables(filePath)))
                return FileVersionInfo.GetVersionInfo(Environment.ExpandEnvironmentVariables(filePath)).FileVersion;
            return null;
        }

        #endregion // Private methods
    }
}
