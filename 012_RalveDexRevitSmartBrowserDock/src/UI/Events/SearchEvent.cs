using RalveDex.Revit.SmartBrowserDock.BusinessLogic.Searching.DTOs;
using RalveDex.Revit.SmartBrowserDock.Common.DataStructures;
using Prism.Events;

namespace RalveDex.Revit.SmartBrowserDock.UI.Events
{
    /// <summary>
    /// Event that gets called to make custom search for species filters 
    /// </summary>
    public class SearchEvent<T>: PubSubEvent<SearchData<T>>
    {
    }
}
