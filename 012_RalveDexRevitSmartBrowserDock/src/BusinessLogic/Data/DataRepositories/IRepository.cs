namespace RalveDex.Revit.SmartBrowserDock.BusinessLogic.Data.DataRepositories
{
    public interface IRepository<T>
    {
        void Save(T item);
        T Load();
        void Delete();
    }
}
