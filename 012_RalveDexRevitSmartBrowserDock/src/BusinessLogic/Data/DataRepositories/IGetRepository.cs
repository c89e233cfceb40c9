/*
 * Read contract for repositories: load all items, or one by string id.
 */
using System.Collections.Generic;
using RalveDex.CollectionExtensions;

namespace RalveDex.Revit.SmartBrowserDock.BusinessLogic.Data.DataRepositories
{
    public interface IGetRepository<T>
    {
        List<T> Load();
        Maybe<T> Load(string id);
    }
}
