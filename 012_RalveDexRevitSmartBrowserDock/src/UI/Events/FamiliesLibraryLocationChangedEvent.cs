/*
 * Prism event carrying one FamiliesLibraryLocation from each Publish call to every subscriber of
 * this event type.
 */
using RalveDex.Revit.SmartBrowserDock.BusinessLogic.Model.Data;
using RalveDex.Revit.SmartBrowserDock.BusinessLogic.Settings;
using Prism.Events;

namespace RalveDex.Revit.SmartBrowserDock.UI.Events
{
    public class FamiliesLibraryLocationChangedEvent: PubSubEvent<FamiliesLibraryLocation>
    {
    }
}
