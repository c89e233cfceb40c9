/*
 * Contract for anything that hands out an object of type T.
 */
namespace RalveDex.Revit.SmartBrowserDock.Common
{
    public interface IObjectProvider<T>
    {
        T Get();
    }
}
