/*
 * Loads every item as a list, or one item by id as a Maybe.
 */
namespace RalveDex.Revit.SmartBrowserDock.BusinessLogic.Data.DataRepositories
{
    using System.Collections.Generic;
    using Common;

    public interface IGetRepositoryWithMaybe<T>
    {
        List<T> Load();
        Maybe<T> Load(string id);
    }
}
