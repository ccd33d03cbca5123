namespace Nokia.CareSuite.UserControls.ApplicationLaunch {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "2.0.0.0")]
    internal class ApplicationLaunchPlugInUIResources {
        private static global::System.Resources.ResourceManager resourceMan;
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal ApplicationLaunchPlugInUIResources() {
        }
        
        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Nokia.CareSuite.UserControls.ApplicationLaunch.ApplicationLaunchPlugInUIResourc" +
                            "es", typeof(ApplicationLaunchPlugInUIResources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Overrides the current thread's CurrentUICulture property for all
        ///   resource lookups using this strongly typed resource class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to NOTE!  The Application&apos;s dependency file xxx.dep cannot be found from the installation folder.  This will prevent the application from being launched.
        /// </summary>
        internal static string DependencyMissingError {
            get {
                return ResourceManager.GetString("DependencyMissingError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Dependency Defination Resource Missing.
        /// </summary>
        internal static string DependencyMissingErrorTitle {
            get {
                return ResourceManager.GetString("DependencyMissingErrorTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to  Unable to load User Groups from .cfg file.
        /// </summary>
        internal static string ErrorMessage {
            get {
                return ResourceManager.GetString("ErrorMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Error while loading User Group.
        /// </summary>
        internal static string ErrorTitle {
            get {
                return ResourceManager.GetString("ErrorTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to File could not be found.
        /// </summary>
        internal static string FileCouldNotBeFound {
            get {
                return ResourceManager.GetString("FileCouldNotBeFound", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to NOTE!  The Application&apos;s shortcut xxx.lnk cannot be found from the installation folder.  This will prevent the application from being launched.
        /// </summary>
        internal static string InvalidShortCutError {
            get {
                return ResourceManager.GetString("InvalidShortCutError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Shortcut file Missing.
        /// </summary>
        internal static string InvalidShortcutErrorTitle {
            get {
                return ResourceManager.GetString("InvalidShortcutErrorTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to  View User Groups, their installed Applications and versions.
        /// </summary>
        internal static string LoadingUserGroupsErrorMessage {
            get {
                return ResourceManager.GetString("LoadingUserGroupsErrorMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Error while loading User Group.
        /// </summary>
        internal static string LoadingUserGroupsErrorTitle {
            get {
                return ResourceManager.GetString("LoadingUserGroupsErrorTitle", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to {Application} new version is available for installing.
        /// </summary>
        internal static string NewVersionAvailable {
            get {
                return ResourceManager.GetString("NewVersionAvailable", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap transparent {
            get {
                object obj = ResourceManager.GetObject("transparent", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
    }
}
