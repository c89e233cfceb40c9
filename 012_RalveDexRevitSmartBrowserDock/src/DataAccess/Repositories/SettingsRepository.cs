/*
 * Class holding only an empty parameterless constructor, with no state or behavior.
 */
using Autodesk.Revit.UI;

namespace RalveDex.Revit.SmartBrowserDock.DataAccess.Repositories
{
    public class SettingsRepository
    {
        public SettingsRepository()
        {
            
        }
    }
}
