/*
 * Keeps a persisted queue of app GUIDs to remove later, and carries out the removal. The queue
 * lives in DelayedAppsForUninstall.xml under the install root, FolderDockTools and the current
 * Revit version folder. A lazy static instance loaded from that file is shared;
 * MarkAppForUninstall adds a GUID and saves at once. UninstallApps takes a snapshot of installed
 * apps, deletes each queued app's registry entries and then its folders, clears and saves the
 * queue, and reloads the app list. The installed-app loader checks IsAppMarkedForUninstall so
 * queued apps are not loaded in the meantime.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Ac.Dock.AppRemover.Controllers;
using Ac.Dock.AppRemover.Model;
using Ac.Dock.AppRemover.Utils;
using Ac.Mui;
using Selnotia.Dock.Api.Model.Apps;
using Selnotia.MsiAppInstaller;
using Selnotia.MsiAppInstaller.Models;
using Dalsara.plus4revitDock18.Models;
using Dalsara.plus4revitDock18.Utils;


namespace Dalsara.plus4revitDock18.Controllers.UninstallApp
{
    public class DelayedUninstallController
    {
        #region Properties

        /// <summary>
        /// The persisted state: GUID strings serialized with the object. Matching uses exact,
        /// case-sensitive string equality.
        /// </summary>
        public List<string> AppsToUninstall = new List<string>();

        #endregion Properties
        #region Private fields

        /// <summary>
        /// Set only by UninstallApps just before its loop; UninstallApp looks up apps in this
        /// snapshot.
        /// </summary>
        private List<SmartRevitAppModel> installedApps;

        private static DelayedUninstallController _singletonInstance;
        #endregion Private fields

        #region Public static methods and properties

        /// <summary>
        /// The first access runs Load, and later accesses return the same instance. Load never
        /// returns null, so the file is read only once.
        /// </summary>
        public static DelayedUninstallController DelayedAppsForUninstall
        {
            get
            {
                if (_singletonInstance == null)
                {
                    _singletonInstance = Load();
                }

                return _singletonInstance;
            }
        }

        #endregion Public static methods and properties

        #region Public methods

        public bool IsAppMarkedForUninstall(string appGuid)
        {
           // Null or whitespace GUIDs are never marked. The match is exact, so "ABC" and "abc"
           // differ.
           return !string.IsNullOrWhiteSpace(appGuid) && AppsToUninstall.Any(x => x == appGuid);
        }

        /// <summary>
        /// Gives the same result as IsAppMarkedForUninstall; no install check is made here.
        /// </summary>
        public bool IsAppInstalledAndMarkedForUninstall(string appGuid)
        {
            return this.IsAppMarkedForUninstall(appGuid);
        }

        /// <summary>
        /// Returns false when the GUID is already queued or the save fails. On a failed save the
        /// GUID is removed again, so the in-memory list matches the file.
        /// </summary>
        public bool MarkAppForUninstall(string appGuid)
        {
            try
            {
                if (!this.AppsToUninstall.Contains(appGuid))
                {
                    this.AppsToUninstall.Add(appGuid);
                    if (this.Save(true))
                    {
                        return true;
                    }
                    else
                    {
                        this.AppsToUninstall.RemoveAll(x => x == appGuid);
                    }
                }

            }
            catch { }

            return false;
        }

        /// <summary>
        /// Returns true only when the file was written. A permission failure and other failures
        /// show different messages, and only when showError is set.
        /// </summary>
        public bool Save(bool showError = false)
        {
            try
            {
                // SpecialFolderOption.Create asks for the special folder to be created if needed;
                // the target subfolder is created just below.
                var path = Path.Combine(Path.Combine(AppInstallConstants.GetRooFolderForInstall(SettingsModel.InstallAppsInProgramData, 
    System.Environment.SpecialFolderOption.Create), AppInstallConstants.FolderDockTools, AppInstallConstants.CurrentRevitVersion), "DelayedAppsForUninstall.xml");
                if (!Directory.Exists(Path.GetDirectoryName(path)))
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(path));
                }

                Selnotia.Utilities.XmlSerializerUtils.SerializeXml(this, path);
               
                return true;
            }
            catch (UnauthorizedAccessException)
            {
                if (showError)
                {
                    MessageBoxUtils.ShowErrorMessage(Ac.Mui.Localization.GetString("messageNoRightsToUninstall", "You have no permissions to uninstall applications.\nPlease run Revit as Administrator"));
                }

            }
            catch (Exception ex)
            {
                if (showError)
                {
                    MessageBoxUtils.ShowErrorMessage(string.Format(Ac.Mui.Localization.GetString(@"messageUnexpectedUninstallError", @"Unexpected error occurred:
{0}")
                        , ex.Message));
                }
            }

            return false;
        }

        /// <summary>
        /// A missing, unreadable or malformed file yields an empty queue instead of an exception.
        /// </summary>
        public static DelayedUninstallController Load()
        {
            var path = Path.Combine(Path.Combine(AppInstallConstants.GetRooFolderForInstall(SettingsModel.InstallAppsInProgramData, 
                System.Environment.SpecialFolderOption.Create), AppInstallConstants.FolderDockTools, AppInstallConstants.CurrentRevitVersion), "DelayedAppsForUninstall.xml");
            DelayedUninstallController appsForUninstall = null;
            try
            {
                appsForUninstall = Selnotia.Utilities.XmlSerializerUtils.DeserializeXmlFromPath(typeof(DelayedUninstallController), path) as DelayedUninstallController;
            }
            catch { }

            if(appsForUninstall == null)
            {
                appsForUninstall = new DelayedUninstallController();
            }        

            return appsForUninstall;
        }

        /// <summary>
        /// Does nothing when the queue is empty, so no registry scan or reload happens.
        /// </summary>
        public void UninstallApps()
        {
            try
            {
                if (this.AppsToUninstall != null && this.AppsToUninstall.Count > 0)
                {
                    // Installed apps are read once here, before the loop, so every UninstallApp
                    // call looks up the same snapshot.
                    installedApps = AppsController.InstalledAppReader.GetInstalledApps();

                    foreach(var appGuid in this.AppsToUninstall)
                    {
                        this.UninstallApp(appGuid);
                    }

                    // UninstallApp handles its own errors, so the loop always finishes. The queue
                    // is then cleared even for apps whose removal failed, and they are not
                    // retried.
                    this.AppsToUninstall.Clear();
                    this.Save();

                    // The reload runs after the queue is saved empty, so removed apps are no
                    // longer skipped or listed.
                    ApplicationControllers.ReloadMyAppsFull();
                }
            }
            catch { }
        }

        #endregion Public methods

        #region Private methods

        /// <summary>
        /// A GUID with no matching installed app is dropped without any message.
        /// </summary>
        private void UninstallApp(string appGuid)
        {

            SmartRevitAppModel appToUninstall = null;
            try
            {
                appToUninstall = this.installedApps.FirstOrDefault(x => x.AppGUID == appGuid);
                if (appToUninstall != null)
                {
                    // ProgramData installs check one folder. Per-user installs check two, for
                    // example AppName Foo and version V: <AppData>\FolderDockTools\V\Foo and
                    // <AppData>\FolderDockToolsAlternative\V\Foo V.
                    List<string> foldersToDelete = new List<string>();


                    //DEPENDS IS INSTALLED IN PROGRAMDATA OR NO!
                    if (SettingsModel.InstallAppsInProgramData == true)
                    {
                        var appdata = System.Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
                        string directoryPath = Path.Combine(appdata, AppInstallConstants.FolderDockTools, AppInstallConstants.CurrentRevitVersion, (appToUninstall as AppDescription).AppName);
                        if (Directory.Exists(directoryPath))
                        {
                            foldersToDelete.Add(directoryPath);
                        }

                    }
                    else
                    {
                        var appdata = System.Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
                        string directoryPath = Path.Combine(appdata, AppInstallConstants.FolderDockTools, AppInstallConstants.CurrentRevitVersion, (appToUninstall as AppDescription).AppName);
                        string directoryPath2 = Path.Combine(appdata, AppInstallConstants.FolderDockToolsAlternative, AppInstallConstants.CurrentRevitVersion, ((AppDescription)appToUninstall).AppName + " " + AppInstallConstants.CurrentRevitVersion);
                        if (Directory.Exists(directoryPath))
                        {
                            foldersToDelete.Add(directoryPath);
                        }
                        if (Directory.Exists(directoryPath2))
                        {
                            foldersToDelete.Add(directoryPath2);
                        }
                    }

                    string errorMessage = "";
                    // Only errorMessage is checked. Any text there aborts before registry entries
                    // or folders are touched.
                    var deletedRegistryBase = RegistryUtils.GetAppsRegistryKey(SettingsModel.GetRegistryHive(), (appToUninstall as AppDescription).RevitVersion, false, ref errorMessage);
                    if (!string.IsNullOrWhiteSpace(errorMessage))
                    {
                        if (!string.IsNullOrWhiteSpace(((AppDescription)appToUninstall).AppName))
                        {
                            MessageBoxUtils.ShowErrorMessage(string.Format(Ac.Mui.Localization.GetString(@"messageUninstallError", @"Unexpected app's {0} uninstall error occurred:
{1}"), ((AppDescription)appToUninstall).AppName, errorMessage));
                        }
                        else
                        {
                            MessageBoxUtils.ShowErrorMessage(string.Format(Ac.Mui.Localization.GetString(@"messageUnexpectedUninstallError", @"Unexpected app uninstall error occurred:
{0}"), errorMessage));
                        }
                        return;
                    }
                    UninstallAppController uninstallController = new UninstallAppController();

                    // Passes the GUID plus the key path segments Software, Owner, LauncherName,
                    // Apps and the app's Revit version.
                    List<string> appDescriptions = new List<string> { ((AppDescription)appToUninstall).AppGUID };
                    var registryKeysBases = new List<string> { RegistyConstants.Software, RegistyConstants.Owner, RegistyConstants.LauncherName, RegistyConstants.Apps, ((AppDescription)appToUninstall).RevitVersion };
                    // Folders are deleted only after registry removal reports Success, so a failed
                    // registry step leaves the files in place.
                    if (uninstallController.DeleteRegistryInformation(false, SettingsModel.InstallAppsInProgramData, appDescriptions, registryKeysBases) == InstallResult.Success)
                    {
                        this.DeleteFolders(foldersToDelete, true);
                    }

                }
            }
            catch (Exception ex)
            {
                if (appToUninstall != null && !string.IsNullOrWhiteSpace(((AppDescription)appToUninstall).AppName))
                {
                    MessageBoxUtils.ShowErrorMessage(string.Format(Ac.Mui.Localization.GetString(@"messageUninstallError", @"Unexpected app {0} uninstall error occurred:
{1}"), ((AppDescription)appToUninstall).AppName, ex.Message));
                }
                else
                {
                    MessageBoxUtils.ShowErrorMessage(string.Format(Ac.Mui.Localization.GetString(@"messageUnexpectedUninstallError", @"Unexpected app uninstall error occurred:
{0}"), ex.Message));
                }
            }
        }

        /// <summary>
        /// Deletes each existing folder recursively. There is no catch here: an exception stops the
        /// remaining deletions and reaches the caller, which in UninstallApp shows it as a message.
        /// </summary>
        public void DeleteFolders(List<string> foldersToDelete, bool showExceptionMessage)
        {
            if (foldersToDelete != null && foldersToDelete.Count > 0)
            {
                foreach (var folder in foldersToDelete)
                {

                    if (!string.IsNullOrWhiteSpace(folder) && Directory.Exists(folder))
                    {

                            Directory.Delete(folder, true);

                       
                    }
                }
            }
        }

        #endregion Private methods

      
    }
}
