/*
 * Prism event that delivers a single string payload to its subscribers.
 */
using Prism.Events;

namespace RalveDex.Revit.SmartBrowserDock.UI.Events
{
    public class RepositoryDeletedEvent
        : PubSubEvent<string> { }
}
