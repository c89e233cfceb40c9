/*
 * Keeps a saved list of app GUIDs whose older installed versions are to be removed after a newer
 * version goes in. The list lives in one shared instance that is loaded on first use from an XML
 * file in the tools folder for the current Revit version. Marking an app adds its GUID and saves
 * at once. ClearOlderAppVersions later matches the marked GUIDs against the installed apps,
 * deletes older-version folders for each match, then empties the list and saves it. Most file and
 * folder errors are caught and ignored.
 */
using Ac.Dock.AppRemover.Controllers;
using Selnotia.Dock.Api.Model.Apps;
using Selnotia.MsiAppInstaller;
using Selnotia.MsiAppInstaller.Models;
using Selnotia.Utilities;
using Dalsara.plus4revitDock18.Models;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Dalsara.plus4revitDock18.Controllers.UpdateApp {

    public class DelayedClearOlderAppVersionsController {
        #region instance of this class

        /// <summary>
        /// Stays null until DelayedAppsForUpdate is first read.
        /// </summary>
        private static DelayedClearOlderAppVersionsController _singletonInstance;

        /// <summary>
        /// This is the list that Save writes out and Load reads back.
        /// MarkAppForClearOlderAfterInstall keeps it free of duplicates.
        /// </summary>
        public List<string> AppsToClearOlderAfterInstall = new List<string>();

        public DelayedClearOlderAppVersionsController() {
        }

        /// <summary>
        /// The first access loads from disk. Later accesses return the same object, so every caller
        /// sees its changes.
        /// </summary>
        public static DelayedClearOlderAppVersionsController DelayedAppsForUpdate {
            get {
                if (_singletonInstance == null) {
                    _singletonInstance = Load();
                }
                return _singletonInstance;
            }
        }

        /// <summary>
        /// Compares GUIDs as exact, case-sensitive strings.
        /// </summary>
        public bool IsAppMarkedForUpdate(string appGuid) {
            return AppsToClearOlderAfterInstall.Any(x => x == appGuid);
        }

        /// <summary>
        /// Gives the same answer as IsAppMarkedForUpdate, because it only checks whether the GUID
        /// is in the list.
        /// </summary>
        public bool IsAppInstalledAndMarkedForUninstall(string appGuid) {
            return IsAppMarkedForUpdate(appGuid);
        }

        /// <summary>
        /// Adding a GUID that is already listed does nothing and skips the save. Any exception,
        /// including one from Save, is ignored.
        /// </summary>
        public void MarkAppForClearOlderAfterInstall(string appGuid) {
            try {
                if (!AppsToClearOlderAfterInstall.Contains(appGuid)) {
                    AppsToClearOlderAfterInstall.Add(appGuid);
                    Save();
                }
            }
            catch {
            }
        }

        public void Save() {
            try {
                // Load builds the path the same way, so both methods use one file and must be
                // changed together.
                var rootInstallFolder = AppInstallConstants.GetRooFolderForInstall(SettingsModel.InstallAppsInProgramData, Environment.SpecialFolderOption.Create);
                var toolsInstallFolder = Path.Combine(rootInstallFolder, AppInstallConstants.FolderDockTools, AppInstallConstants.CurrentRevitVersion);
                string file = Path.Combine(toolsInstallFolder, "DelayedAppsForClearAfterUpdate.xml");
                // Creates the per-version tools folder the first time Save runs.
                if (!Directory.Exists(Path.GetDirectoryName(file))) {
                    Directory.CreateDirectory(Path.GetDirectoryName(file));
                }

                XmlSerializerUtils.SerializeXml(this, file);
            }
            catch {
            }
        }

        public static DelayedClearOlderAppVersionsController Load() {
            // The path is built outside the try, so an exception here leaves both Load and the
            // DelayedAppsForUpdate getter.
            var rootInstallFolder = AppInstallConstants.GetRooFolderForInstall(SettingsModel.InstallAppsInProgramData, Environment.SpecialFolderOption.Create);
            var toolsInstallFolder = Path.Combine(rootInstallFolder, AppInstallConstants.FolderDockTools, AppInstallConstants.CurrentRevitVersion);
            string file = Path.Combine(toolsInstallFolder, "DelayedAppsForClearAfterUpdate.xml");

            DelayedClearOlderAppVersionsController delayedAppsForUpdate = null;

            try {
                delayedAppsForUpdate = XmlSerializerUtils.DeserializeXmlFromPath(typeof(DelayedClearOlderAppVersionsController), file) as DelayedClearOlderAppVersionsController;
            }
            catch {
            }

            // A file that is missing, unreadable or of the wrong type gives a fresh empty instance
            // instead of null.
            if (delayedAppsForUpdate == null) {
                delayedAppsForUpdate = new DelayedClearOlderAppVersionsController();
            }

            return delayedAppsForUpdate;
        }

        public void ClearOlderAppVersions() {
            try {
                // With an empty list this returns without reading installed apps or saving.
                if (this.AppsToClearOlderAfterInstall != null && AppsToClearOlderAfterInstall.Count > 0) {
                    List<SmartRevitAppModel> allInstalledApps = AppsController.InstalledAppReader.GetInstalledApps();
                    if (!CollectionUtils.IsNullOrEmptyIList(allInstalledApps)) {
                        // A GUID with no matching installed app is skipped, but the Clear below
                        // still removes it.
                        foreach (var appGuid in this.AppsToClearOlderAfterInstall) {
                            var foundApp = allInstalledApps.FirstOrDefault(x => x.AppGUID == appGuid);
                            if (foundApp != null) {
                                ClearOlderAppVersions(foundApp);
                            }
                        }
                    }
                    // Runs even when no installed apps were found, so each mark gets only one
                    // attempt. If an exception is thrown earlier, the list stays in memory
                    // unchanged and is not saved.
                    AppsToClearOlderAfterInstall.Clear();

                    Save();
                }
            }
            catch {
            }
        }

        private void ClearOlderAppVersions(SmartRevitAppModel app) {
            try {
                // Apps without a name or version are left untouched, because both values are
                // needed to find their folders.
                if (app != null && !String.IsNullOrWhiteSpace(app.AppName) && !String.IsNullOrWhiteSpace(app.Version)) {
                    // The base folder follows the install-location setting, while the cleanup
                    // below always looks under roaming application data.
                    var programDatafolderApp = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
                    if (SettingsModel.InstallAppsInProgramData) {
                        programDatafolderApp = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
                    }

                    UninstallAppController.GetOlderVersionFoldersAndRemove(programDatafolderApp, AppInstallConstants.FolderDockTools, AppInstallConstants.CurrentRevitVersion, app.AppName, app.Version, AppInstallConstants.FolderDockToolsAlternative);

                    //old versions
                    try {
                        // If the Revit version were "2018", an app named "Tool" would map to the
                        // folder "Tool 2018". That folder name carries no app version, so the
                        // whole folder is deleted recursively.
                        var appPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
                            AppInstallConstants.FolderDockToolsAlternative,
                            AppInstallConstants.CurrentRevitVersion,
                            app.AppName + " " + AppInstallConstants.CurrentRevitVersion);
                        if (!String.IsNullOrWhiteSpace(appPath) && Directory.Exists(appPath)) {
                            Directory.Delete(appPath, true);
                        }
                    }
                    catch {
                    }
                }
            }
            catch {
            }
        }

        #endregion instance of this class
    }
}
