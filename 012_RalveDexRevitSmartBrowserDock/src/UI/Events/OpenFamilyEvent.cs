/*
 * Prism event that delivers one FamilyModel to each subscriber when it is published.
 */
using RalveDex.Revit.SmartBrowserDock.BusinessLogic.Model.Data;
using Prism.Events;

namespace RalveDex.Revit.SmartBrowserDock.UI.Events
{
    public class OpenFamilyEvent
        : PubSubEvent<FamilyModel>
    {
    }
}
