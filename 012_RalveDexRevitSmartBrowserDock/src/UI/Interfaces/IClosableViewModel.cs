/*
 * View model contract: raises Close with a flag and reports whether closing is allowed.
 */
using System;

namespace RalveDex.Revit.SmartBrowserDock.UI.Interfaces
{
    public interface IClosableViewModel
    {
        event Action<bool> Close;

        bool CanClose(object parameter);
    }
}
