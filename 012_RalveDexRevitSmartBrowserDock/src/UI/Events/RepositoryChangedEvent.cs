/*
 * Prism event that passes an IRepositoryWithMaybe of strings to its subscribers.
 */
using RalveDex.Repository.Repositories.Interfaces;
using Prism.Events;

namespace RalveDex.Revit.SmartBrowserDock.UI.Events
{
    public class RepositoryChangedEvent
        : PubSubEvent<IRepositoryWithMaybe<string>> { }
}
