namespace RalveDex.Revit.SmartBrowserDock.BusinessLogic.Data.DataRepositories
{
    using Common;
    using System.Collections.Generic;

    public class EmptyRepository<T> : IRepositoryWithMaybe<T>
    {

        public void Save(T item)
        {
        }

        public void Delete(T item)
        {
        }

        public List<T> Load()
        {
            return new List<T>();
        }

        public Maybe<T> Load(string id)
        {
            return Maybe<T>.None();
        }
    }
}
