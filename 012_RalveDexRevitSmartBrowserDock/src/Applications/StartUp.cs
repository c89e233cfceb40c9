/*
 * Registers this add-in as a Revit external application. On startup it builds the ribbon menu
 * through CreateMenu.Create and reports success; shutdown does nothing and also reports success.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.UI;
using RalveDex.Revit.SmartBrowserDock.Menu;

namespace RalveDex.Revit.SmartBrowserDock.Applications
{
    [Transaction(TransactionMode.Manual)]
    [Regeneration(RegenerationOption.Manual)]
    public class StartUp : IExternalApplication
    {
        public Result OnStartup(UIControlledApplication application)
        {
            CreateMenu.Create(application);
            return Result.Succeeded;
        }

        public Result OnShutdown(UIControlledApplication application)
        {
            return Result.Succeeded;
        }
    }
}
