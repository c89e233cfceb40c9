using System.Collections.Generic;
using Ac.Dock.AppRemover.Model;
using Ac.Dock.AppRemover.Utils;
using Microsoft.Win32;
using Selnotia.MsiAppInstaller.Models;

namespace Selnotia.MsiAppInstaller.Controllers
{
    public static class OptionsController
    {
        public const string DockSettingsPath = RegistyConstants.Software + "\\" + RegistyConstants.Owner + "\\" + RegistyConstants.LauncherName + "\\" + AppInstallConstants.CurrentRevitVersion + "\\Dock";

        /// <summary>
        /// The dock settings key of the hive; writable opens it for writing and creates it. Null
        /// when it is absent or not to be had, with the reason added to errors when given.
        /// </summary>
        public static RegistryKey GetDockSettingsKey(bool writable, RegistryHive hive, List<string> errors)
        {
            try
            {
                var baseKey = RegistryUtils.GetBaseRegisterKey(hive);
                return writable ? baseKey.CreateSubKey(DockSettingsPath) : baseKey.OpenSubKey(DockSettingsPath);
            }
            catch (System.Exception ex)
            {
                errors?.Add(ex.Message);
                return null;
            }
        }

        /// <summary>
        /// Stores the options of SettingsModel in the key of the hive it names.
        /// </summary>
        public static bool WriteOptionsToRegister()
        {
            using (var key = GetDockSettingsKey(true, SettingsModel.GetRegistryHive(), null))
            {
                if (key == null) return false;
                key.SetValue(nameof(SettingsModel.InstallAppsInProgramData), SettingsModel.InstallAppsInProgramData.ToString());
                key.SetValue(nameof(SettingsModel.RunDockOnRevitStartup), SettingsModel.RunDockOnRevitStartup.ToString());
                key.SetValue(nameof(SettingsModel.UseNetworkLicences), SettingsModel.UseNetworkLicences.ToString());
                key.SetValue(nameof(SettingsModel.StoreTabVisible), SettingsModel.StoreTabVisible.ToString());
                key.SetValue(nameof(SettingsModel.UpdateActionSetting), SettingsModel.UpdateActionSetting.ToString());
                return true;
            }
        }
    }
}
