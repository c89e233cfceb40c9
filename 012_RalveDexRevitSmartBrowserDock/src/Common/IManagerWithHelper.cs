/*
 * Generic contract for opening or loading a single item of type T.
 */
namespace RalveDex.Revit.SmartBrowserDock.Common
{
    public interface IManager<T>
    {
        void Open(T item);
        void Load(T item);
    }

}
