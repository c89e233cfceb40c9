using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Xml.Serialization;
using Microsoft.Deployment.WindowsInstaller;
using Selnotia.Dock.Api.Model.Apps;
using DockRelease = Dalsara.plus4revitDock18.Models.AppStore.Dock;

namespace Selnotia.MsiAppInstaller.Models
{
    /// <summary>
    /// The shop's catalogue file: the apps and dock releases per Revit version.
    /// </summary>
    [XmlRoot("AppStore")]
    public class AppStoreCatalogue
    {
        [XmlElement("AvailableApps")]
        public List<Dalsara.plus4revitDock18.Models.AppStore.AvailableApps> Versions { get; set; } = new List<Dalsara.plus4revitDock18.Models.AppStore.AvailableApps>();

        [XmlElement("Dock")]
        public List<DockRelease> Docks { get; set; } = new List<DockRelease>();
    }

    /// <summary>
    /// Reads the shop catalogue from SettingsModel.AppStoreUrl (a web or file address).
    /// </summary>
    public class AppStoreSource
    {
        private AppStoreCatalogue _catalogue;

        public static bool UseDefaultProxy { get; set; }

        /// <summary>
        /// Null when no catalogue address is set or it cannot be read.
        /// </summary>
        public static AppStoreSource CreateDefaultAndInit()
        {
            try
            {
                if (string.IsNullOrWhiteSpace(SettingsModel.AppStoreUrl)) return null;
                var source = new AppStoreSource();
                source._catalogue = Read(SettingsModel.AppStoreUrl);
                return source;
            }
            catch
            {
                return null;
            }
        }

        private static AppStoreCatalogue Read(string url)
        {
            using (var client = new WebClient())
            {
                if (UseDefaultProxy)
                {
                    client.Proxy = WebRequest.DefaultWebProxy;
                    client.Proxy.Credentials = CredentialCache.DefaultNetworkCredentials;
                }
                using (var stream = new MemoryStream(client.DownloadData(url)))
                {
                    var catalogue = (AppStoreCatalogue)new XmlSerializer(typeof(AppStoreCatalogue)).Deserialize(stream);
                    // Packages are named relative to the catalogue's own address.
                    catalogue.Versions.SelectMany(v => v.Apps).Where(a => !string.IsNullOrWhiteSpace(a.InstallerUrl)).ToList()
                        .ForEach(a => a.InstallerUrl = new Uri(new Uri(url), a.InstallerUrl).AbsoluteUri);
                    catalogue.Docks.Where(d => !string.IsNullOrWhiteSpace(d.InstallerUrl)).ToList()
                        .ForEach(d => d.InstallerUrl = new Uri(new Uri(url), d.InstallerUrl).AbsoluteUri);
                    return catalogue;
                }
            }
        }

        public Dalsara.plus4revitDock18.Models.AppStore.AvailableApps GetAvailableApps()
        {
            return _catalogue?.Versions.FirstOrDefault(v => v.RevitVersion == AppInstallConstants.CurrentRevitVersion);
        }

        public DockRelease GetLattestDock(string revitVersion)
        {
            return _catalogue?.Docks.Where(d => d.RevitVersion == revitVersion)
                .OrderByDescending(d => System.Version.TryParse(d.Version, out System.Version v) ? v : new System.Version())
                .FirstOrDefault();
        }

        /// <summary>
        /// The shop apps an install key names: the app of that short or full name, or the tools of
        /// the pack of that name. Null when the shop cannot be read.
        /// </summary>
        public static Services.AvailableApps GetAvailableAppsMerged(string revitVersion, string key, Session session)
        {
            var source = CreateDefaultAndInit();
            var shopApps = source?._catalogue?.Versions.FirstOrDefault(v => v.RevitVersion == revitVersion);
            if (shopApps == null)
            {
                session?.Log("TOOlS4BIM DOCK : App store could not be read");
                return null;
            }
            var result = new Services.AvailableApps() { RevitVersion = revitVersion };
            foreach (var app in shopApps.Apps.Where(a => string.Equals(a.AppShortName, key, StringComparison.OrdinalIgnoreCase) || string.Equals(a.AppName, key, StringComparison.OrdinalIgnoreCase)))
            {
                if (app is Pack pack)
                {
                    result.Apps.AddRange(pack.ToolsInPack.Select(shopApps.FindAppByFeatureName).Where(a => a != null));
                }
                else
                {
                    result.Apps.Add(app);
                }
            }
            return result;
        }
    }

    /// <summary>
    /// An installation configuration file beside the installer: the tool packages to install with
    /// it and the network licence server to use.
    /// </summary>
    public class InstallOptions
    {
        public string DistributorUrl { get; set; }
        public List<App> Apps { get; set; } = new List<App>();

        /// <summary>
        /// Package files are named relative to the configuration file's folder.
        /// </summary>
        public void ProceedOptions(Session session, string configFilePath)
        {
            if (!string.IsNullOrWhiteSpace(DistributorUrl))
            {
                Services.DistributorRepository.SaveWithoutCheck(DistributorUrl, session);
            }
            string folder = Path.GetDirectoryName(configFilePath);
            var apps = Apps.Where(a => !string.IsNullOrWhiteSpace(a.File)).ToList();
            apps.ForEach(a => a.FinalLocation = Path.Combine(folder, a.File));
            apps.RemoveAll(a => !File.Exists(a.FinalLocation));
            if (apps.Count > 0)
            {
                Services.AppInstallerFromConfig.InstallApps(SettingsModel.InstallAppsInProgramData, apps, new Services.RegisterAppToRegistryController(), session);
            }
        }
    }
}
