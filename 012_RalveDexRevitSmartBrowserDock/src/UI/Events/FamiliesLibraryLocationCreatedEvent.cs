/*
 * Prism event with a FamiliesLibraryLocation payload; it is its own type, so it is subscribed to
 * separately from the changed event.
 */
using RalveDex.Revit.SmartBrowserDock.BusinessLogic.Model.Data;
using RalveDex.Revit.SmartBrowserDock.BusinessLogic.Settings;
using Prism.Events;

namespace RalveDex.Revit.SmartBrowserDock.UI.Events
{
    public class FamiliesLibraryLocationCreatedEvent: PubSubEvent<FamiliesLibraryLocation>
    {
    }
}
