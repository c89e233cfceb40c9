/*
 * Prism event whose payload is a single bool supplied by the publisher.
 */
using Prism.Events;

namespace RalveDex.Revit.SmartBrowserDock.UI.Events
{
    public class OptionViewCloseEvent : PubSubEvent<bool>
    {
    }
}
