/*
 * Prism event with no payload; subscribers receive only the notification itself.
 */
using Prism.Events;

namespace RalveDex.Revit.SmartBrowserDock.UI.Events
{
    public class FamilyLoadingFinishedEvent
        : PubSubEvent
    {
    }
}
