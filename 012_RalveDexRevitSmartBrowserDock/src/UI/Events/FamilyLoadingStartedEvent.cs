/*
 * Prism event with no payload, subscribed to separately from the loading-finished event.
 */
using Prism.Events;

namespace RalveDex.Revit.SmartBrowserDock.UI.Events
{
    public class FamilyLoadingStartedEvent
        : PubSubEvent
    {
    }
}
