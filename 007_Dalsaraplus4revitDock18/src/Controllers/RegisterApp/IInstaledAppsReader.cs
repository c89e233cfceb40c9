/*
 * Contract for listing installed app models, with a separate void call to load them.
 */
using Dalsara.plus4revitDock18.Models;
using System.Collections.Generic;

namespace Dalsara.plus4revitDock18.Controllers.RegisterApp
{
    internal interface IInstaledAppsReader
    {
        List<SmartRevitAppModel> GetInstalledApps();
        void LoadInstalledAppsModel();
    }
}
