/*
 * Contract for a list view model that exposes its selected item.
 */
namespace RalveDex.Revit.SmartBrowserDock.UI.ViewModels.Interfaces
{
    public interface IListViewModel<T>
    {
        T Selected { get; }
    }
}
