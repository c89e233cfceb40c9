/*
 * Prism event that delivers a single FamilyModel to subscribers each time it is published.
 */
using RalveDex.Revit.SmartBrowserDock.BusinessLogic.Model.Data;
using Prism.Events;

namespace RalveDex.Revit.SmartBrowserDock.UI.Events
{
    public class FamilyChangedEvent
        : PubSubEvent<FamilyModel>
    {
    }
}
