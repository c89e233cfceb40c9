namespace RalveDex.Revit.SmartBrowserDock.BusinessLogic.Data.DataRepositories
{
    public interface IRepositoryWithMaybe<T> : IGetRepositoryWithMaybe<T>
    {
        void Delete(T item);
        void Save(T item);
    }
}
