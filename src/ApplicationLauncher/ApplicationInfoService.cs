/*
 * Scans two shortcut folders for .lnk files and turns each into an ApplicationInfo. Each entry is
 * read from a same-named .info XML file when one exists, or built from the link target otherwise,
 * and gets an icon from a same-named .ico file or from the shortcut itself. StartService runs the
 * scan once and marks the service started or malfunctioned; StopService empties the list so the
 * next start scans again. Each read of Applications recomputes the dependency flag of every entry
 * against the whole list before returning a read-only view.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Xml;
using System.Xml.Serialization;
using Nokia.CareSuite.Framework.Diagnostics;
using Nokia.CareSuite.Framework.Model;
using Nokia.CareSuite.Framework.Service;
using Nokia.CareSuite.ApplicationLauncher.Shell32;
using ShellLinkCreator = Nokia.CareSuite.ApplicationLauncher.Shell32.ShellLinkCreator;
using Nokia.CareSuite.Properties;

namespace Nokia.CareSuite.ApplicationLauncher
{
    /// <summary>
    /// Provides information of the applications CareSuite reads from the shortcuts.
    /// </summary>
    public sealed class ApplicationInfoService : ServiceBase
    {
        #region Fields

        /// <summary>
        /// Filled by ScanApplications during StartService and cleared by StopService. Applications
        /// returns a read-only wrapper over this same list, not a copy.
        /// </summary>
        private readonly List<ApplicationInfo> _applicationInfos = new List<ApplicationInfo>();

        #endregion

        #region Properties

        /// <summary>
        /// Gets a list of application infos which shortcut path is valid.
        /// </summary>
        public ReadOnlyCollection<ApplicationInfo> Applications
        {
            // The flags are reset and rebuilt on every read, so they follow the current list. For
            // example, ApplicationDependenciesIds "A,,B" splits into "A" and "B"; if B is absent
            // or its shortcut is not valid, HasAllDependencies becomes false. Ids are split on
            // commas only and not trimmed, so " B" does not match "B".
            get
            {
                ThrowExceptionIfServiceIsNotUsable();

                foreach (var applicationInfo in _applicationInfos)
                {
                    // Set to true first, so an entry with no dependency ids always counts as
                    // complete.
                    applicationInfo.HasAllDependencies = true;

                    if (!string.IsNullOrEmpty(applicationInfo.ApplicationDependenciesIds))
                    {
                        var dependencyIds = applicationInfo.ApplicationDependenciesIds.Split(new[] {","}, StringSplitOptions.RemoveEmptyEntries);

                        foreach (var dependencyId in dependencyIds)
                        {
                            var dependency = _applicationInfos.Find(i => i.ApplicationId == dependencyId);

                            if (dependency == null || !dependency.IsShortcutValid)
                            {
                                applicationInfo.HasAllDependencies = false;
                                CareSuiteTracer<ApplicationInfoService>.WriteInformation(
                                    "Dependency missing for application '{0}', dependency '{1}'.", 
                                    applicationInfo.FriendlyName, 
                                    dependency != null? dependency.FriendlyName : dependencyId);
                            }
                        }
                    }
                }
                return _applicationInfos.AsReadOnly();
            }
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Starts the ApplicationInfo service.
        /// </summary>
        /// <remarks>
        /// Scans the filesystem for shortcuts and parses needed information from them.
        /// </remarks>
        /// <exception cref="ServiceAlreadyStartedException">
        /// ApplicationInfo is already started.
        /// </exception>
        /// <exception cref="ServiceMalfunctionedException">
        /// ApplicationInfo service operation failed and has now stopped.
        /// </exception>
        public override void StartService()
        {
            // A second start is refused before the scan, and the running service stays started.
            if (ServiceState == ServiceState.Started)
            {
                throw new ServiceAlreadyStartedException(Resources.ApplicationInfoAlreadyStarted);
            }

            // Any exception from the scan, including directory listing failures, ends up in the
            // catch below. Errors for a single shortcut are logged inside HandleDirectory and
            // never reach it.
            try
            {
                ScanApplications();

                // Mark service as started
                ServiceState = ServiceState.Started;
                CareSuiteTracer<ApplicationInfoService>.WriteInformation("ApplicationInfoService service has started.");
            }
            catch (Exception e)
            {
                // The state is set before the wrapped exception is thrown, so callers that catch
                // it see a Malfunctioned service.
                ServiceState = ServiceState.Malfunctioned;
                throw new ServiceMalfunctionedException(Resources.ApplicationInfoStartingFailed, e);
            }
        }

        /// <summary>
        /// Stops the service.
        /// </summary>
        public override void StopService()
        {
            base.StopService();
            // The next start scans the folders again.
            _applicationInfos.Clear();
            CareSuiteTracer<ApplicationInfoService>.WriteInformation("ApplicationInfoService service has stopped.");
        }

        #endregion

        internal ApplicationInfo HandleUserSpecifiedApplication(string executable)
        {
            throw new NotImplementedException(Resources.NotImplementedWaitingForDragAndDrop);
        }

        #region Private methods

        /// <summary>
        /// The admin folder is scanned before the user folder, so admin entries come first in the
        /// list. A folder that does not exist is skipped without error.
        /// </summary>
        private void ScanApplications()
        {
            if (Directory.Exists(ApplicationShortcutsLocator.AdminApplicationsLocation))
            {
                // The .info and .ico listings are used only to check whether a shortcut has
                // matching files.
                var shortcuts = Directory.GetFiles(ApplicationShortcutsLocator.AdminApplicationsLocation, "*.lnk");
                var infoFiles = Directory.GetFiles(ApplicationShortcutsLocator.AdminApplicationsLocation, "*.info");
                var icons = Directory.GetFiles(ApplicationShortcutsLocator.AdminApplicationsLocation, "*.ico");
                HandleDirectory(shortcuts, infoFiles, icons);
            }

            if (Directory.Exists(ApplicationShortcutsLocator.UserApplicationsLocation))
            {
                var shortcuts = Directory.GetFiles(ApplicationShortcutsLocator.UserApplicationsLocation, "*.lnk");
                var infoFiles = Directory.GetFiles(ApplicationShortcutsLocator.UserApplicationsLocation, "*.info");
                var icons = Directory.GetFiles(ApplicationShortcutsLocator.UserApplicationsLocation, "*.ico");
                HandleDirectory(shortcuts, infoFiles, icons);
            }
        }

        /// <summary>
        /// Looks for an icon named by InstallationPackageIconName in the shortcut's folder. For
        /// example, the name "Pkg" with shortcut C:\Apps\Tool.lnk gives C:\Apps\Pkg.ico. If the
        /// name is empty or the file is missing, InstallationPacketIcon is left unset.
        /// </summary>
        private void FindInstallationPacketIcon(ApplicationInfo appInfo)
        {
            try
            {
                if (string.IsNullOrEmpty(appInfo.InstallationPackageIconName))
                {
                    return;
                }

                var iconName = appInfo.InstallationPackageIconName;
                if (!string.IsNullOrEmpty(appInfo.Shortcut))
                {
                    var folder = Path.GetDirectoryName(appInfo.Shortcut);
                    var iconFile = Path.Combine(folder, iconName + ".ico");
                    if (File.Exists(iconFile))
                    {
                        // The 48x48 size selects the nearest image in the .ico file. ToBitmap
                        // makes a new bitmap, so the Icon can be disposed right away.
                        using (var icon = new Icon(iconFile, new Size(48, 48)))
                        {
                            appInfo.InstallationPacketIcon = icon.ToBitmap();
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                // The caller's per-shortcut catch logs this exception. Because it is thrown before
                // the Add, that application is left out of the list.
                throw new InitializationException(Resources.UnableToDefineInstallationPacketIcon, ex);
            }
        }

        private void HandleDirectory(string[] appShortcuts, string[] appInfoFiles, string[] appIcons)
        {
            // The listings are copied into StringCollections for their Contains checks. These are
            // exact, case-sensitive string matches against the paths built below.
            StringCollection shortcuts = new StringCollection();
            shortcuts.AddRange(appShortcuts);
            StringCollection infoFiles = new StringCollection();
            infoFiles.AddRange(appInfoFiles);
            StringCollection icons = new StringCollection();
            icons.AddRange(appIcons);

            // One serializer is created per folder and reused for every .info file in it.
            var serializer = new XmlSerializer(typeof (ApplicationInfo));
            var locationOfLauncher = Assembly.GetExecutingAssembly().Location;

            foreach (var shortcut in shortcuts)
            {
                try
                {
                    // The extension is stripped to find companion files. For example,
                    // C:\Apps\Tool.lnk yields C:\Apps\Tool.info and C:\Apps\Tool.ico.
                    var file = Path.Combine(Path.GetDirectoryName(shortcut), Path.GetFileNameWithoutExtension(shortcut));
                    var appInfoFile = file + ".info";
                    var iconFile = file + ".ico";
                    using (var link = new ShellLinkCreator.ShellLink())
                    {
                        // link.Path, the shortcut's target, becomes FullName below and is compared
                        // with the launcher's own location.
                        link.Load(shortcut);

                        ApplicationInfo appInfo;
                        if (infoFiles.Contains(appInfoFile))
                        {
                            using (var streamReader = new StreamReader(appInfoFile))
                            using (var xmlReader = XmlReader.Create(streamReader))
                            {
                                appInfo = (ApplicationInfo)serializer.Deserialize(xmlReader);
                            }
                            // The link target replaces any FullName read from the .info file.
                            appInfo.FullName = link.Path;
                        }
                        else
                        {
                             appInfo = new ApplicationInfo(link.Path);
                        }
                       
                        // The shortcut's file name always sets FriendlyName, replacing any value
                        // deserialized from the .info file.
                        appInfo.FriendlyName = Path.GetFileNameWithoutExtension(shortcut);
                        appInfo.Shortcut = shortcut;

                        //this will hit in the scenario that launcher has itself shortcut, so launcher don't needed in appInfo
                        if (link.Path.Equals(locationOfLauncher))
                        {
                            // The entry is dropped before any icon work. This comparison is an
                            // exact, case-sensitive string match.
                            continue;                        
                        }

                        // A custom .ico is used only for Installation-family entries that have a
                        // same-named icon file. Every other entry takes the shortcut's large icon.
                        if (appInfo.ApplicationFamily == ApplicationFamily.Installation && icons.Contains(iconFile))
                        {
                            using (var icon = new Icon(iconFile, new Size(48, 48)))
                            {
                                appInfo.Icon = icon.ToBitmap();
                            }
                        }
                        else //MainframeApplication
                        {
                            using (var icon = IconExtractUtility.GetFileIcon(shortcut, IconSize.Large))
                            {
                                appInfo.Icon = icon.ToBitmap();
                            }
                        }

                        FindInstallationPacketIcon(appInfo);
                        // The entry is added only after every earlier step has succeeded, so a
                        // failure anywhere leaves no partial entry.
                        _applicationInfos.Add(appInfo);
                    }
                }
                catch (Exception ex)
                {
                    // The error is logged and the loop goes on, so one bad shortcut does not stop
                    // the scan or the service start.
                    CareSuiteTracer<ApplicationInfoService>.WriteError(ex,
                        "An error occured while reading information on the application with shortcut '{0}'.", shortcut);
                }
            }
        }

        #endregion
    }
}
