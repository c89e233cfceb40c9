/*
 * Prism event that delivers a TypeModelWrapper from the UI Wrappers namespace to its subscribers.
 */
using RalveDex.Revit.SmartBrowserDock.BusinessLogic.Model.Data;
using RalveDex.Revit.SmartBrowserDock.UI.Wrappers;
using Prism.Events;

namespace RalveDex.Revit.SmartBrowserDock.UI.Events
{
    public class TypeChangedEvent
        : PubSubEvent<TypeModelWrapper>
    {
    }
}
