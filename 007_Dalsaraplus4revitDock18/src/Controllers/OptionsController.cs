/*
 * Sets the ribbon's show/hide dock toggle from the startup setting: Off when the dock runs on
 * Revit startup, and On otherwise.
 */
using Selnotia.Dock.Api.Model;
using Selnotia.MsiAppInstaller.Models;
using static Dalsara.plus4revitDock18.Views.Ribbon;

namespace Dalsara.plus4revitDock18.Controllers
{
    class OptionsController
    {
        internal static void SetDockPanelVisibility()
        {
            if (SettingsModel.RunDockOnRevitStartup)
            {
                ShowHideDock.ToggleStatus = ToggleStatus.Off;
            }
            else
            {
                ShowHideDock.ToggleStatus = ToggleStatus.On;
            }
        }
    }
}
