using System;
using System.CodeDom.Compiler;
using System.Configuration;
using System.Diagnostics;

namespace Nokia.CareSuite.Properties
{
    /// <summary>
    /// Application settings of the launcher.
    /// </summary>
    [GeneratedCode("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "9.0.0.0")]
    internal sealed class Settings : ApplicationSettingsBase
    {
        private static Settings defaultInstance = (Settings)SettingsBase.Synchronized(new Settings());

        /// <summary>
        /// Gets the default settings instance.
        /// </summary>
        public static Settings Default
        {
            get
            {
                return defaultInstance;
            }
        }

        /// <summary>
        /// Gets the application identifier.
        /// </summary>
        [DebuggerNonUserCode]
        [ApplicationScopedSetting]
        [DefaultSettingValue("0a6dd963-beb4-4b5d-ada7-b8e5f6b9d1f7")]
        public Guid ApplicationID
        {
            get
            {
                return (Guid)this["ApplicationID"];
            }
        }

        /// <summary>
        /// Gets the application preferences path.
        /// </summary>
        [DebuggerNonUserCode]
        [ApplicationScopedSetting]
        [DefaultSettingValue("..\\config")]
        public string ApplicationPreferencesPath
        {
            get
            {
                return (string)this["ApplicationPreferencesPath"];
            }
        }
    }
}
