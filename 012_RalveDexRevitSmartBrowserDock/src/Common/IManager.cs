/*
 * Contract to open or load an item, or load one of its types.
 */
namespace RalveDex.Revit.SmartBrowserDock.Common
{
    public interface IManager<T, Thelper>
    {
        void Open(T item);
        void Load(T item);
        void LoadType(T item, Thelper item2);
    }
}
