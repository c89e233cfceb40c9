/*
 * Prism event whose payload is a single string passed to subscribers.
 */
using Prism.Events;

namespace RalveDex.Revit.SmartBrowserDock.UI.Events
{
    public class RepositoryCreatedEvent
        : PubSubEvent<string> { }
}
