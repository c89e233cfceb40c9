/*
 * Holds a single boolean search setting and has no behaviour.
 */
namespace RalveDex.Revit.SmartBrowserDock.BusinessLogic.Settings
{
    public class SearchSettings
    {
        public bool SearchInAllCatalogs { get; set; }
    }
}
