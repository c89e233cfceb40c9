/*
 * Prism event with no payload; subscribers receive no data, only the notification.
 */
using Prism.Events;

namespace RalveDex.Revit.SmartBrowserDock.UI.Events
{
    public class OptionViewOpenEvent: PubSubEvent
    {
    }
}
