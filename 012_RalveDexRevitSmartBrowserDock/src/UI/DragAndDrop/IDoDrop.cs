/*
 * Contract for an object that handles a drop with an untyped parameter.
 */
namespace RalveDex.Revit.SmartBrowserDock.UI.DragAndDrop
{
    public interface IDoDrop
    {
        void Drop(object parameter);
    }
}
