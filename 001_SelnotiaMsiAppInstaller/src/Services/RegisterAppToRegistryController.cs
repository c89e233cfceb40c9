using System.Reflection;
using Ac.Dock.AppRemover.Utils;
using Microsoft.Deployment.WindowsInstaller;
using Selnotia.Dock.Api.Interfaces;
using Selnotia.Dock.Api.Model.Apps;
using Selnotia.MsiAppInstaller.Models;
using Selnotia.MsiAppInstaller.Utils;

namespace Selnotia.MsiAppInstaller.Services
{
    /// <summary>
    /// Registers a tool under Software\Owner\LauncherName\Apps\RevitVersion\AppGUID, in the hive
    /// SettingsModel names, with the values the dock reads at start.
    /// </summary>
    public class RegisterAppToRegistryController : IRegisterApp
    {
        public Session session;

        public void RegisterApp(SmartRevitAppBase app)
        {
            using (var key = RegistryUtils.GetAppRegistryKey(SettingsModel.GetRegistryHive(), app.RevitVersion ?? AppInstallConstants.CurrentRevitVersion, app.AppGUID, true))
            {
                RegistryUtils.CreateUpdateValueKey(key, "AppConfiguration", app.AppConfigLocation);
                RegistryUtils.CreateUpdateValueKey(key, "AssemblyName", app.AssemblyName);
                RegistryUtils.CreateUpdateValueKey(key, "Groups", app.AppGroups.ToString());
                RegistryUtils.CreateUpdateValueKey(key, "IsVisibleInAppWindow", app.IsVisibleInAppWindow.ToString());
                RegistryUtils.CreateUpdateValueKey(key, "RevitToolbarIsVisible", app.IsVisibleInRevitRibbon.ToString());
                RegistryUtils.CreateUpdateValueKey(key, "EHelpUrl", app.HelpUrl);
                RegistryUtils.CreateUpdateValueKey(key, "Description", app.Description);
                RegistryUtils.CreateUpdateValueKey(key, "AppCommerceType", app.AppCommerceType.ToString());
                RegistryUtils.CreateUpdateValueKey(key, "ToolGroup", app.ToolGroup.ToString());
            }
            session?.Log(string.Format("TOOlS4BIM DOCK : App {0} registered", app.AppName));
        }

        public static void SetAppVisibility(SmartRevitAppBase app)
        {
            using (var key = RegistryUtils.GetAppRegistryKey(SettingsModel.GetRegistryHive(), app.RevitVersion, app.AppGUID, true))
            {
                RegistryUtils.CreateUpdateValueKey(key, "IsVisibleInAppWindow", app.IsVisibleInAppWindow.ToString());
            }
        }

        /// <summary>
        /// Null when the assembly cannot be loaded.
        /// </summary>
        public static Assembly LoadAssembly(string path)
        {
            try
            {
                return Assembly.LoadFrom(path);
            }
            catch
            {
                return null;
            }
        }
    }

    /// <summary>
    /// Fills an app's identity and location from the description beside its assembly.
    /// </summary>
    public class ReadAppFromDtxController : IReadAppFromDisk
    {
        /// <summary>
        /// Gives the read description when app is null, else app filled from it; null when there
        /// is no description.
        /// </summary>
        public SmartRevitAppBase ReadApp(SmartRevitAppBase app, string assemblyPath)
        {
            var read = PackageReadUtils.ReadAppForDeployment(assemblyPath, null);
            if (read == null || app == null) return read;
            app.AppGUID = read.AppGUID;
            app.AppName = read.AppName;
            app.AppShortName = read.AppShortName;
            app.Version = read.Version;
            app.RevitVersion = read.RevitVersion;
            app.AppConfigLocation = read.AppConfigLocation;
            app.AssemblyName = read.AssemblyName;
            return app;
        }
    }
}
