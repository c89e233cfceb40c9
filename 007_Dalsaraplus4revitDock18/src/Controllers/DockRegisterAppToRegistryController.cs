/*
 * Reads and writes per-app settings kept in the registry, and builds the list of installed Revit
 * apps from it. GetInstalledApps enumerates the subkeys under the apps path. It keeps only entries
 * whose configured folder holds the named assembly file, and fills a SmartRevitAppModel from their
 * values. LoadInstalledAppsModel takes that list and skips apps queued for delayed uninstall. For
 * each remaining app it loads the assembly and menus, restores the toolbar state through
 * GetAppToolbarCreated, registers the app in InstalledAppsModel.LoadedApps and, under set
 * conditions, creates its Revit toolbar. SetAppToolbarCreated writes the toolbar state back, and
 * CheckAppsBaseRegistryKeyByCreatingEntry makes sure the parent key chain exists.
 */
using Ac.AppApi.Models.Menu;
using Ac.Dock.AppRemover.Controllers;
using Ac.Dock.AppRemover.Model;
using Selnotia.Dock.Api.Model.Apps;
using System.Collections.Generic;
using System.Windows;
using System;
using Ac.Dock.AppRemover.Utils;
using Dalsara.plus4revitDock18.Models.Revit;
using Microsoft.Win32;
using System.IO;
using System.Xml.Serialization;
using System.Reflection;
using Selnotia.MsiAppInstaller;
using Selnotia.Utilities;
using Selnotia.MsiAppInstaller.Models;
using Selnotia.MsiAppInstaller.Services;
using System.Linq;
using Dalsara.plus4revitDock18.Models;
using Dalsara.plus4revitDock18.Utils;
using Dalsara.plus4revitDock18.Controllers.UninstallApp;

namespace Dalsara.plus4revitDock18.Controllers
{
    /// <summary>
    /// Static members persist toolbar state per app; the instance methods build and load the
    /// installed-app list.
    /// </summary>
    public class DockRegisterAppToRegistryController : RegisterApp.IInstaledAppsReader
    {
        public DockRegisterAppToRegistryController()
        {
        }

  
        /// <summary>
        /// Stores the flag as bool.ToString() ("True"/"False"), which GetAppToolbarCreated and
        /// GetInstalledApps read back with bool.TryParse. Any exception is swallowed, so the caller
        /// gets no signal that nothing was written.
        /// </summary>
        public static void SetAppToolbarCreated(SmartRevitAppModel app)
        {
            try
            {
                var key = GetAppRegistryKey(app);
                RegistryUtils.CreateUpdateValueKey(key, "RevitToolbarIsVisible", app.IsCreateRevitToolbar.ToString());
                // Panel and tab names are written only when a toolbar manager exists; otherwise
                // any earlier values stay in the key.
                if (app.ToolbarManager != null)
                {
                    RegistryUtils.CreateUpdateValueKey(key, "RevitToolbarPanelName", app.ToolbarManager.CreatedPanelName);
                    RegistryUtils.CreateUpdateValueKey(key, "RevitToolbarTabName", app.ToolbarManager.CreatedTabName);
                }
            }
            catch
            {

            }
          


        }

        /// <summary>
        /// Reverse of SetAppToolbarCreated. It must run after ToolbarManager is assigned, or the
        /// names land on no manager and are not restored.
        /// </summary>
        public static void GetAppToolbarCreated(SmartRevitAppModel app)
        {
            try
            {
                var key = GetAppRegistryKey(app);

                bool isCreatedrevitToolbar = false;
                // A missing or unparsable value leaves IsCreateRevitToolbar unchanged instead of
                // forcing false.
                if (bool.TryParse(RegistryUtils.RetrieveRegisterValue(key, "RevitToolbarIsVisible"), out isCreatedrevitToolbar))
                {
                    app.IsCreateRevitToolbar = isCreatedrevitToolbar;
                }

                if (app.ToolbarManager != null)
                {
                    // Names are assigned as read, without any check, so earlier in-memory names
                    // are overwritten.
                    app.ToolbarManager.CreatedPanelName = RegistryUtils.RetrieveRegisterValue(key, "RevitToolbarPanelName");
                    app.ToolbarManager.CreatedTabName = RegistryUtils.RetrieveRegisterValue(key, "RevitToolbarTabName");
                }
            }
            catch
            {

            }


        }

      

       

        /// <summary>
        /// Always resolves the key in the current-user hive, by Revit version and GUID string.
        /// GetInstalledApps and CheckAppsBaseRegistryKeyByCreatingEntry instead use the hive from
        /// SettingsModel.GetRegistryHive.
        /// </summary>
        private static RegistryKey GetAppRegistryKey(SmartRevitAppBase app)
        {
            return RegistryUtils.GetAppRegistryKey(Microsoft.Win32.RegistryHive.CurrentUser, app.RevitVersion, app.AppGUID.ToString(), true);

        }

        /// <summary>
        /// Returns true only when the Apps key at the end of the chain could be opened or created.
        /// Any failure shows a message and returns false.
        /// </summary>
        public static bool CheckAppsBaseRegistryKeyByCreatingEntry()
        {
            try
            {

                string errorMessage = "";
                RegistryKey appsRegistryKey = null;
                //DO NOT EXPECT IT WILL BE FOUND....WE NEED IT CREATED!
                var registyBase = RegistryUtils.GetBaseRegisterKey(SettingsModel.GetRegistryHive());
                // Each level (Software, Owner, LauncherName, Apps) is attempted only if its parent
                // was obtained, so the first failing level leaves appsRegistryKey null.
                if (registyBase != null)
                {
                    var registryKey_software = RegistryUtils.RetrieveCreateRegisterKey(registyBase, Ac.Dock.AppRemover.Model.RegistyConstants.Software, true, ref errorMessage);
                    if (registryKey_software != null)
                    {
                        var registryKey_ownerLauncher = RegistryUtils.RetrieveCreateRegisterKey(registryKey_software, Ac.Dock.AppRemover.Model.RegistyConstants.Owner, true, ref errorMessage);
                        if (registryKey_ownerLauncher != null)
                        {
                            var registryKey_ownerLauncherName = RegistryUtils.RetrieveCreateRegisterKey(registryKey_ownerLauncher, Ac.Dock.AppRemover.Model.RegistyConstants.LauncherName, true, ref errorMessage);
                            if (registryKey_ownerLauncherName != null)
                            {
                                appsRegistryKey = RegistryUtils.RetrieveCreateRegisterKey(registryKey_ownerLauncherName, Ac.Dock.AppRemover.Model.RegistyConstants.Apps, true, ref errorMessage);

                            }
                        }
                    }
                }


                // Null here covers a missing base key as well as any level that could not be
                // created.
                if (appsRegistryKey == null)
                {
                    ModalContentMessageBoxUtils.ShowMessage(Ac.Mui.Localization.GetString("messageCanNotRegisterApp", "Apps cannot be registred.\nPlease make sure You have permissions to modify Registry keys"));
                    return false;
                }
            }
            catch (Exception ex)
            {
                ModalContentMessageBoxUtils.ShowMessage(string.Format(Ac.Mui.Localization.GetString(@"messageUnexpectedError", @"Unexpected error occurred:
{0}"), ex.Message));
                return false;


            }
            return true;
        }

        /// <summary>
        /// Returns an empty list when the apps path does not exist or has no subkeys.
        /// </summary>
        public List<SmartRevitAppModel> GetInstalledApps()
        {
            var installedApps = new List<SmartRevitAppModel>();

            //base of registry key
            var registyBase = RegistryUtils.GetBaseRegisterKey(SettingsModel.GetRegistryHive());

            //path to apps registry key
            var registryKey = registyBase.OpenSubKey(RegistyConstants.PathToKeys);
            // A missing apps path is not an error; the method just returns the empty list.
            if (registryKey != null)
            {
                //get all subkeys
                var subkeys = registryKey.GetSubKeyNames();
                if (subkeys != null && subkeys.Length > 0)
                {
                    foreach (var subkey in subkeys)
                    {
                        //open subkey
                        try
                        {
                            // Each subkey is handled inside its own try, so one unreadable entry
                            // is skipped without stopping the scan.
                            var appKey = registryKey.OpenSubKey(subkey);

                            //get IsVisibleInAppWindow property in registry base
                            SmartRevitAppModel newApp = new SmartRevitAppModel();

                            newApp.AppConfigLocation = RegistryUtils.RetrieveRegisterValue(appKey, "AppConfiguration");
                            newApp.AssemblyName = RegistryUtils.RetrieveRegisterValue(appKey, "AssemblyName");
                            //control if app (manualy e.g.) has not been removed from program fules folder, but still stay in registry
                            if (!string.IsNullOrWhiteSpace(newApp.AppConfigLocation) && !string.IsNullOrWhiteSpace(newApp.AssemblyName) && File.Exists(Path.Combine(newApp.AppConfigLocation, newApp.AssemblyName)))
                            {
                                // The local default is never used on its own; the model's value
                                // changes only when parsing succeeds.
                                bool isVisibleInAppWindow = true;
                                AppGroup group;
                                if (Enum.TryParse<AppGroup>(RegistryUtils.RetrieveRegisterValue(appKey, "Groups"), out group))
                                    newApp.AppGroups = group;
                                if (bool.TryParse(RegistryUtils.RetrieveRegisterValue(appKey, "IsVisibleInAppWindow"), out isVisibleInAppWindow))
                                    newApp.IsVisibleInAppWindow = isVisibleInAppWindow;
                                bool isCreatedrevitToolbar = false;
                                if (bool.TryParse(RegistryUtils.RetrieveRegisterValue(appKey, "RevitToolbarIsVisible"), out isCreatedrevitToolbar))
                                    newApp.IsCreateRevitToolbar = isCreatedrevitToolbar;

                                // This parameterless manager only carries the stored names.
                                // LoadInstalledAppsModel later replaces it with one built from the
                                // loaded assembly.
                                newApp.ToolbarManager = new AppRevitToolbarManager();
                                newApp.ToolbarManager.CreatedPanelName = RegistryUtils.RetrieveRegisterValue(appKey, "RevitToolbarPanelName");
                                newApp.ToolbarManager.CreatedTabName= RegistryUtils.RetrieveRegisterValue(appKey, "RevitToolbarTabName");

                                newApp.HelpUrl = RegistryUtils.RetrieveRegisterValue(appKey, "EHelpUrl");
                                newApp.Description = RegistryUtils.RetrieveRegisterValue(appKey, "Description");
                                // Commerce type uses TryParse, so an unknown name is ignored and
                                // the app is still returned.
                                try
                                {
                                    var commerceType = RegistryUtils.RetrieveRegisterValue(appKey, "AppCommerceType");
                                    if (!string.IsNullOrWhiteSpace(commerceType))
                                    {
                                        AppCommercialType appType;
                                        if(Enum.TryParse<AppCommercialType>(commerceType, out appType))
                                        {
                                            newApp.AppCommerceType = appType;
                                        }
                                       
                                    }
                                }
                                catch { }

                                // ToolGroup uses Enum.Parse, which throws on an unknown name; the
                                // inner catch leaves ToolGroup at its default and keeps the app.
                                try
                                {
                                    var toolGroup = RegistryUtils.RetrieveRegisterValue(appKey, "ToolGroup");
                                    if(!string.IsNullOrWhiteSpace(toolGroup))
                                    {
                                        newApp.ToolGroup = (Selnotia.Dock.Api.Model.Apps.ToolGroup)Enum.Parse(typeof(Selnotia.Dock.Api.Model.Apps.ToolGroup), toolGroup);
                                    }
                                }
                                catch { }

                                // Reads further app data from the full assembly path, after all
                                // registry values have been applied.
                                var reader = new ReadAppFromDtxController();
                                reader.ReadApp(newApp, Path.Combine(newApp.AppConfigLocation, newApp.AssemblyName));


                                installedApps.Add(newApp);
                            }
                        }
                        catch
                        {

                        }
                    }
                }
            }

            return installedApps;
        }



        /// <summary>
        /// Exceptions for a single app are swallowed, so one failing app does not stop the others
        /// from loading.
        /// </summary>
        public void LoadInstalledAppsModel()
        {
            try
            {
                var appsFromRegistry = this.GetInstalledApps();
                foreach (var appModel in appsFromRegistry)
                {

                  
                             // Apps queued for delayed uninstall are not loaded. A null model or
                             // GUID gives false here and the app is processed.
                             if (DelayedUninstallController.DelayedAppsForUninstall.IsAppMarkedForUninstall(appModel?.AppGUID))
                                continue;

                        try
                        {
                            // Apps whose assembly comes back null are not added to LoadedApps.
                            appModel.Assembly = RegisterAppToRegistryController.LoadAssembly(appModel.AssemblyLocation);
                            if (appModel?.Assembly != null)
                            {
                                var menu = DocableMenuLoader.LoadMenus(appModel);

                                // The manager must be created before GetAppToolbarCreated, which
                                // then copies the stored flag and panel/tab names onto it.
                                appModel.ToolbarManager = new Models.Revit.AppRevitToolbarManager(appModel.Assembly);
                                GetAppToolbarCreated(appModel);


                                InstalledAppsModel.LoadedApps.Add(appModel);

                                // A toolbar is built in the start phase when the flag is set, or
                                // at any time when no menu was loaded and the app is visible. For
                                // example, a null menu with IsVisibleInAppWindow true creates it
                                // even outside the start phase.
                                if ((Start.IsApplicationInOnStartPhase && appModel.IsCreateRevitToolbar) 
                                    || ( menu == null && appModel.IsVisibleInAppWindow))
                                {
                                Models.Revit.AppRevitToolbarManager.Create(appModel);
                                }
                            }
                        }
                        catch { }
                    }
              
            }
            catch
            {

            }

        }
    }
}
