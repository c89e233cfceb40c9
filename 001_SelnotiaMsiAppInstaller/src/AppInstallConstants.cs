using System;
using System.IO;

namespace Selnotia.MsiAppInstaller
{
    public static class AppInstallConstants
    {
        public const string CurrentRevitVersion = Ac.Dock.AppRemover.Model.RegistyConstants.RevitVersion;
        public static readonly string FolderDockTools = Path.Combine("TOOLS 4 BIM", "Dock Tools");
        public static readonly string FolderDockToolsAlternative = Path.Combine("Ixvira", "SmartRevit");

        /// <summary>
        /// ProgramData for installs for every user of the computer, else the user's AppData.
        /// </summary>
        public static string GetRooFolderForInstall(bool installAppsInProgramData, Environment.SpecialFolderOption option = Environment.SpecialFolderOption.None)
        {
            return Environment.GetFolderPath(installAppsInProgramData ? Environment.SpecialFolder.CommonApplicationData : Environment.SpecialFolder.ApplicationData, option);
        }
    }

    public enum UpdateAction
    {
        AutoInstall = 0,
        InformingOnly = 1,
        NoAction = 2
    }
}

namespace Selnotia.MsiAppInstaller.Services
{
    /// <summary>
    /// The shop catalogue as 001 names it.
    /// </summary>
    public class AvailableApps : Dalsara.plus4revitDock18.Models.AppStore.AvailableApps
    {
    }
}
