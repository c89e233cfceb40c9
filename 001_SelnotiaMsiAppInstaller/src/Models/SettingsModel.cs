using Microsoft.Win32;
using Selnotia.MsiAppInstaller.Controllers;

namespace Selnotia.MsiAppInstaller.Models
{
    /// <summary>
    /// The dock's options, read once from the dock settings key (the machine's, if it has one,
    /// else the user's); OptionsController.WriteOptionsToRegister stores them.
    /// </summary>
    public static class SettingsModel
    {
        public static bool InstallAppsInProgramData { get; set; }
        public static bool RunDockOnRevitStartup { get; set; } = true;
        public static bool UseNetworkLicences { get; set; }
        public static UpdateAction UpdateActionSetting { get; set; } = UpdateAction.InformingOnly;
        public static bool StoreTabVisible { get; set; } = true;

        /// <summary>
        /// Where the shop catalogue is read from; none means offline.
        /// </summary>
        public static string AppStoreUrl { get; set; }

        static SettingsModel()
        {
            try
            {
                using (var key = OptionsController.GetDockSettingsKey(false, RegistryHive.LocalMachine, null) ?? OptionsController.GetDockSettingsKey(false, RegistryHive.CurrentUser, null))
                {
                    if (key == null) return;
                    InstallAppsInProgramData = Read(key, nameof(InstallAppsInProgramData), InstallAppsInProgramData);
                    RunDockOnRevitStartup = Read(key, nameof(RunDockOnRevitStartup), RunDockOnRevitStartup);
                    UseNetworkLicences = Read(key, nameof(UseNetworkLicences), UseNetworkLicences);
                    StoreTabVisible = Read(key, nameof(StoreTabVisible), StoreTabVisible);
                    if (System.Enum.TryParse(key.GetValue(nameof(UpdateActionSetting))?.ToString(), out UpdateAction action)) UpdateActionSetting = action;
                    AppStoreUrl = key.GetValue(nameof(AppStoreUrl))?.ToString();
                }
            }
            catch
            {
            }
        }

        private static bool Read(RegistryKey key, string name, bool defaultValue)
        {
            return bool.TryParse(key.GetValue(name)?.ToString(), out bool value) ? value : defaultValue;
        }

        public static RegistryHive GetRegistryHive()
        {
            return InstallAppsInProgramData ? RegistryHive.LocalMachine : RegistryHive.CurrentUser;
        }
    }
}
