/*
 * Prism event carrying an IRepositoryWithMaybe of FamilyModel, so subscribers receive a repository
 * object rather than individual families.
 */
using RalveDex.Repository.Repositories.Interfaces;
using RalveDex.Revit.SmartBrowserDock.BusinessLogic.Model.Data;
using Prism.Events;

namespace RalveDex.Revit.SmartBrowserDock.UI.Events
{
    public class FamilyRepositoryChangedEvent
        : PubSubEvent<IRepositoryWithMaybe<FamilyModel>>
    {
    }
}
