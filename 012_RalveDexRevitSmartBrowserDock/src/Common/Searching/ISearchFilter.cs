namespace RalveDex.Revit.SmartBrowserDock.Common.Searching
{
    public interface ISearchFilter<T>
    {
        /// <summary>
        /// Reports whether item matches criteria.
        /// </summary>
        bool Belongs(T item, T criteria);
    }
}
