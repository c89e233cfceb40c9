/*
 * Holds this component's identifier as a compile-time string constant.
 */
namespace RalveDex.Revit.SmartBrowserDock
{
    static class CurrentComponentId
    {
        /// <summary>
        /// RalveDex.Revit.SmartBrowserDock
        /// </summary>
        public const string Id = "LI";
    }
}
