/*
 * Reloads the registered tools. It empties the shared LoadedApps list and then has the reader,
 * which can be replaced inside the assembly, load them again, so a reload does not keep the old
 * entries.
 */
using Dalsara.plus4revitDock18.Controllers.RegisterApp;
using Dalsara.plus4revitDock18.Models;

namespace Dalsara.plus4revitDock18.Controllers
{
    public static class AppsController
    {
        internal static IInstaledAppsReader InstalledAppReader { get; set; } = new DockRegisterAppToRegistryController();

        /// <summary>
        /// Reads the registered tools again into InstalledAppsModel.LoadedApps.
        /// </summary>
        public static void ReloadInstalledApps()
        {
            InstalledAppsModel.LoadedApps.Clear();
            InstalledAppReader.LoadInstalledAppsModel();
        }
    }
}
