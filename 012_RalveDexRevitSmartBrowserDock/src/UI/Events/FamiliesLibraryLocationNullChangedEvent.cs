/*
 * Prism event with no payload; subscribers get the notification but no location value.
 */
using Prism.Events;

namespace RalveDex.Revit.SmartBrowserDock.UI.Events
{
    public class FamiliesLibraryLocationNullChangedEvent: PubSubEvent
    {

    }
}
