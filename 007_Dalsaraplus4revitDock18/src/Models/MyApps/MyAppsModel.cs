/*
 * Builds the list of apps shown to the user by merging the locally installed apps with the app
 * store catalogue. ReLoadMyApps is the entry point: it reloads installed apps, swaps in an empty
 * collection and calls LoadMyApps. LoadMyApps creates the store source, adds installed apps with
 * store details copied onto them, then adds store apps it has not seen, or copies status and URLs
 * onto the existing entry with the same GUID. The setters for AppSource, AppUpdateCount and MyApps
 * raise PropertyChanged, and AppUpdateCount is recomputed after every load.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.ComponentModel;
using System.Xml.Serialization;
using Dalsara.plus4revitDock18.Models.AppStore;
using Dalsara.plus4revitDock18.Views.WPF;
using Dalsara.plus4revitDock18.Models.Activation;
using System.Net;
using System.IO;
using Selnotia.Utilities;
using Dalsara.plus4revitDock18.Controllers;
using Dalsara.plus4revitDock18.Views.Themes;
using Selnotia.MsiAppInstaller.Models;

namespace Dalsara.plus4revitDock18.Models.MyApps
{
    public class MyAppsModel : INotifyPropertyChanged
    {
        AppStoreFilterModel appStoreFilter = new AppStoreFilterModel();
        ObservableCollectionWithItemChangeEvent<Selnotia.Dock.Api.Model.Apps.AppDescription> myApps = new ObservableCollectionWithItemChangeEvent<Selnotia.Dock.Api.Model.Apps.AppDescription>();
        AppStoreSource appSource;
        int appUpdateCount;

        /// <summary>
        /// Short names of apps that are always marked OnlyCommercial; each is matched against
        /// AppShortName by exact, case-sensitive equality.
        /// </summary>
        List<string> _specificAppsWithoutTrial = new List<string>() { "FABWindow" };
        public event PropertyChangedEventHandler PropertyChanged;


        /// <summary>
        /// Left out of XML serialization, and unlike the other public properties its setter raises
        /// no PropertyChanged.
        /// </summary>
        [XmlIgnore]
        public AppStoreFilterModel AppStoreFilter
        {
            get
            {
                return appStoreFilter;
            }

            set
            {
                appStoreFilter = value;
            }
        }

        public AppStoreSource AppSource
        {
            get
            {
                return appSource;
            }

            set
            {
                appSource = value;
                OnPropertyChanged("AppSource");
            }
        }

        public int AppUpdateCount
        {
            get { return appUpdateCount; }
            set
            {
                appUpdateCount = value;
                OnPropertyChanged("AppUpdateCount");
            }
        }

        public ObservableCollectionWithItemChangeEvent<Selnotia.Dock.Api.Model.Apps.AppDescription> MyApps
        {
            get
            {
                return myApps;
            }

            set
            {
                myApps = value;
                OnPropertyChanged("MyApps");
            }
        }

        /// <summary>
        /// MyApps starts empty; nothing is loaded until ReLoadMyApps is called.
        /// </summary>
        public MyAppsModel()
        {
            AppStoreFilter = new AppStoreFilterModel();
        }
        /// <summary>
        /// Errors are shown through the exception handler instead of being rethrown.
        /// </summary>
        public void ReadLicences()
        {
            try
            {
                ActivatedAppsController.ValidLicencesSingleton.ReadLicences();
            }
            catch(System.Exception ex)
            {
                Ac.Gui.Forms.ExceptionHandler.Show(ex);
            }
        }
        void LoadMyApps()
        {
            // Cleared first so that a successful connection leaves no stale message from an
            // earlier load.
            ApplicationControllers.ErrorMessageOnConnection = "";
            AppSource = AppStoreSource.CreateDefaultAndInit();
            // The error is reported only when a store URL is configured; with a blank URL a
            // missing source passes silently.
            if (AppSource == null && !string.IsNullOrWhiteSpace(SettingsModel.AppStoreUrl))
            {
                ApplicationControllers.ErrorMessageOnConnection = Ac.Mui.Localization.GetString("messageUnexpectedConnectionErrorNoInternet", "The store could not be reached. Please check your internet connection.");
            }
            // Null when AppSource is null, and then every store-based step below is skipped.
            AvailableApps shopApps = GetAvailableShopApps();
            string vendor = ThemeManager.GetValue("Vendor");
            // Installed apps are added before store apps, so for a shared GUID the installed
            // object is the one kept in MyApps and the store entry only updates it; among
            // installed apps with the same GUID only the first is added.
            foreach (SmartRevitAppModel app in InstalledAppsModel.LoadedApps)
            {
                if (app != null)
                {
                    // This can later become DOWNLOADABLE_UPDATE when the store pass copies its
                    // computed status onto this entry.
                    app.AppInstallStatus = Selnotia.Dock.Api.Model.Apps.AppStoreStatus.DOWNLOADED;
                    FillAppActivationStatus(app);
                    if (FindApp(app.AppGUID) == null)
                    {
                        this.MyApps.Add(app);
                    }
                    if (shopApps != null)
                    {
                        UpdateInstalledHelpURL(shopApps, app, vendor);
                    }
                    // Runs after UpdateInstalledHelpURL, which overwrites OnlyCommercial with the
                    // store value, so listed apps are forced back to OnlyCommercial = true.
                    SetOnlyCommerceIfSpecific(app);
                }
            }

            if(shopApps!=null)
            foreach (Selnotia.Dock.Api.Model.Apps.AppDescription app in shopApps.Apps)
            {
                SetOnlyCommerceIfSpecific(app);

                    FillAppActivationStatus(app);
                    // The install status is found by short name, while the merge below matches by
                    // GUID.
                    FillAppInstallStatus(app);
                    if (FindApp(app.AppGUID) == null)
                {
                    this.MyApps.Add(app);
                }
                else
                {
                    // Unlike UpdateInstalledHelpURL, these copies overwrite even with blank store
                    // values; OnlyCommercial is not copied here.
                    try
                    {
                        //update the status
                        Selnotia.Dock.Api.Model.Apps.AppDescription appInUse = FindApp(app.AppGUID);
                        appInUse.ActivationStatus= app.ActivationStatus;
                        appInUse.AppInstallStatus = app.AppInstallStatus;
                        appInUse.AppCommerceType = app.AppCommerceType;
                        appInUse.IconUrl = app.IconUrl;
                        appInUse.InstallerUrl = app.InstallerUrl;
                        appInUse.WhatsNewUrl = app.WhatsNewUrl;
                        appInUse.BuyAppUrl = app.BuyAppUrl;
                    }
                    catch { }
                }
                    
                }

            // For example, five entries of which two are DOWNLOADABLE_UPDATE give a count of 2.
            AppUpdateCount = myApps.Count(x => x.AppInstallStatus == Selnotia.Dock.Api.Model.Apps.AppStoreStatus.DOWNLOADABLE_UPDATE);
        }

        /// <summary>
        /// The store-description overload; the compiler picks the SmartRevitAppModel overload when
        /// the static type is that class. Any exception, such as a null app, is ignored.
        /// </summary>
        private void SetOnlyCommerceIfSpecific(Selnotia.Dock.Api.Model.Apps.AppDescription app)
        {
            try
            {
                if (_specificAppsWithoutTrial.Any(x => app.AppShortName == x))
                    app.OnlyCommercial = true;
            }
            catch { }
        }

        private void SetOnlyCommerceIfSpecific(SmartRevitAppModel app)
        {
            try
            {
                if (_specificAppsWithoutTrial.Any(x => app.AppShortName == x))
                    app.OnlyCommercial = true;
            }
            catch { }
        }

        /// <summary>
        /// HelpUrl and, for vendor "ZALTEZA", the store links replace local values only when the store
        /// value is non-blank. OnlyCommercial, Description, ToolGroup and AppCommerceType are
        /// always overwritten, even with empty values.
        /// </summary>
        private void UpdateInstalledHelpURL(AvailableApps shopApps, SmartRevitAppModel installedApp, string vendor)
        {
            // Nothing changes when the installed app has a blank GUID or the store has no app with
            // that GUID.
            if (shopApps != null && installedApp != null && !string.IsNullOrWhiteSpace(installedApp.AppGUID))
            {
                Selnotia.Dock.Api.Model.Apps.AppDescription appbyguid = shopApps.FindApp(installedApp.AppGUID);
                if (appbyguid != null)
                {



                    if (!string.IsNullOrWhiteSpace(appbyguid.HelpUrl) && appbyguid.HelpUrl!=installedApp.HelpUrl)
                    {
                        installedApp.HelpUrl = appbyguid.HelpUrl;
                    }

                    installedApp.OnlyCommercial = appbyguid.OnlyCommercial;
                    installedApp.Description = appbyguid.Description;
                    installedApp.ToolGroup = appbyguid.ToolGroup;
                    installedApp.AppCommerceType = appbyguid.AppCommerceType;
                    if (vendor == "ZALTEZA")
                    {
                        if (!string.IsNullOrWhiteSpace(appbyguid.AboutProductUrl) && appbyguid.AboutProductUrl != installedApp.AboutProductUrl)
                        {
                            installedApp.AboutProductUrl = appbyguid.AboutProductUrl;
                        }

                        if (!string.IsNullOrWhiteSpace(appbyguid.BuyAppUrl) && appbyguid.BuyAppUrl != installedApp.BuyAppUrl)
                        {
                            installedApp.BuyAppUrl = appbyguid.BuyAppUrl;
                        }

                        if (!string.IsNullOrWhiteSpace(appbyguid.WhatsNewUrl) && appbyguid.WhatsNewUrl != installedApp.WhatsNewUrl)
                        {
                            installedApp.WhatsNewUrl = appbyguid.WhatsNewUrl;
                        }

                        if (!string.IsNullOrWhiteSpace(appbyguid.InstallerUrl) && appbyguid.InstallerUrl != installedApp.InstallerUrl)
                        {
                            installedApp.InstallerUrl = appbyguid.InstallerUrl;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Only SmartRevitAppModel instances are handled. The icon is downloaded to the temp folder
        /// once and reused afterwards, and IconLocation is changed only if the file exists when the
        /// step ends. Download or proxy failures are swallowed and leave IconLocation as it was.
        /// </summary>
        public void UpdateIconLocationTemp(Selnotia.Dock.Api.Model.Apps.AppDescription existing, Selnotia.Dock.Api.Model.Apps.AppDescription appInStore)
        {
            try
            {
                SmartRevitAppModel smApp = existing as SmartRevitAppModel;
                if (smApp != null)
                {                   
                    // The cache key is only the file name in IconUrl, so two apps whose icons
                    // share a file name share one cached file.
                    string tempPath = InputOutputUtils.GetTemporaryPath() + Path.GetFileName(appInStore.IconUrl);
                    string oldImageUrl = smApp.IconLocation;
                    if (!File.Exists(tempPath))
                    {
                        using (WebClient client = new WebClient())
                        {
                            try
                            {
                                // A proxy is set only when the default proxy maps the icon URL to
                                // a different address, meaning the URL is not bypassed. A failure
                                // while setting it up is ignored and the download goes ahead
                                // without it.
                                if (Start.UseDefaultProxy)
                                {
                                    if (!object.Equals(WebRequest.DefaultWebProxy.GetProxy(new Uri(appInStore.IconUrl)), new Uri(appInStore.IconUrl)))
                                    {
                                        var proxyUrl = WebRequest.DefaultWebProxy.GetProxy(new Uri(appInStore.IconUrl));
                                        WebProxy proxy = new WebProxy(proxyUrl, false);
                                        proxy.Credentials = CredentialCache.DefaultNetworkCredentials;
                                        client.Proxy = proxy;
                                    }
                                }
                            }
                            catch { }
                        client.DownloadFile(appInStore.IconUrl, tempPath);
                        }
                    }
                    if (File.Exists(tempPath))
                    {
                        smApp.IconLocation = tempPath;
                    }

                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Exact, case-sensitive GUID match that returns the first hit, or null when none is found.
        /// </summary>
        public Selnotia.Dock.Api.Model.Apps.AppDescription FindApp(string appGuid)
        {
            Selnotia.Dock.Api.Model.Apps.AppDescription app = this.MyApps.FirstOrDefault(x => x.AppGUID == appGuid);
            return app;
        }

        void FillAppInstallStatus(Selnotia.Dock.Api.Model.Apps.AppDescription app)
        {
            try
            {
                if (app != null)
                {
                    SmartRevitAppModel smApp = InstalledAppsModel.FindAppByShortName(app.AppShortName);
                    if (smApp != null)
                    {               
                        app.AppInstallStatus = Selnotia.Dock.Api.Model.Apps.AppStoreStatus.DOWNLOADED;

                        // With any other update setting the app stays DOWNLOADED even if the store
                        // has a newer version. Version compares parts numerically, so installed
                        // 1.2.0 against store 1.10.0 gives 2 < 10 and marks an update. If either
                        // version fails to parse, the status stays DOWNLOADED.
                        if (SettingsModel.UpdateActionSetting == Selnotia.MsiAppInstaller.UpdateAction.AutoInstall || SettingsModel.UpdateActionSetting == Selnotia.MsiAppInstaller.UpdateAction.InformingOnly)
                        {
                            Version installedVersion = null;
                            Version availableVersion = null;
                            if (Version.TryParse(smApp.Version, out installedVersion) && Version.TryParse(app.Version, out availableVersion))
                            {
                                //if the availableVersion is higher than the installedVersion make DOWNLOADABLE_UPDATE
                                if (installedVersion.CompareTo(availableVersion) < 0)
                                {
                                    app.AppInstallStatus = Selnotia.Dock.Api.Model.Apps.AppStoreStatus.DOWNLOADABLE_UPDATE;
                                }
                            }
                        }
                    }
                }
            }
            catch { }
        }

        void FillAppActivationStatus(Selnotia.Dock.Api.Model.Apps.AppDescription app)
        {
            try
            {
                if (app != null)
                {
                    // If the licence lookup throws, the previous ActivationStatus is kept.
                    app.ActivationStatus = ActivatedAppsController.ValidLicencesSingleton.GetActivationStatus(app);
                }
            }
            catch { }
        }

        /// <summary>
        /// Installed apps are reloaded first. The collection is then set to null and to a new empty
        /// one, raising PropertyChanged twice, so LoadMyApps builds from scratch instead of merging
        /// into old entries.
        /// </summary>
        public void ReLoadMyApps()
        {
            Dalsara.plus4revitDock18.Controllers.AppsController.ReloadInstalledApps();
            this.MyApps = null;
            this.MyApps = new ObservableCollectionWithItemChangeEvent<Selnotia.Dock.Api.Model.Apps.AppDescription>();
            LoadMyApps();
        }

        protected void OnPropertyChanged(string propertyName = null)
        {
            // The handler is copied to a local so that an unsubscribe between the null check and
            // the call cannot cause a null call.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Returns null when there is no store source, so callers must check the result.
        /// </summary>
        public AvailableApps GetAvailableShopApps()
        {
            if (AppSource != null)
            {
                return AppSource.GetAvailableApps();
            }
            return null;
        }

        public Dock GetLattestDockFromShop()
        {
            if (AppSource != null)
            {
                // Asks the store for the latest dock matching the current Revit version constant.
                return AppSource.GetLattestDock(Selnotia.MsiAppInstaller.AppInstallConstants.CurrentRevitVersion);
            }
            return null;
        }

        /// <summary>
        /// Uses the store of ApplicationControllers.MyApps, not this instance's AppSource. Each
        /// feature name maps to its app name, or stays as it is when nothing matches, so order and
        /// length are kept: ["A","B"] with only A matching app "X" gives ["X","B"]. Without a store
        /// the same list instance is returned.
        /// </summary>
        public List<string> GetAppNamesFromShopByFeatures(List<string> features)
        {
            AvailableApps shopApps = ApplicationControllers.MyApps.GetAvailableShopApps();
            if (shopApps != null)
            {
                List<string> found = new List<string>();
                foreach (string str in features)
                {
                    Selnotia.Dock.Api.Model.Apps.AppDescription description = shopApps.FindAppByFeatureName(str);
                    if (description != null)
                    {
                        found.Add(description.AppName);
                    }
                    else
                    {
                        found.Add(str);
                    }
                }
                return found;
            }
            else
                return features;
        }


    }
}
