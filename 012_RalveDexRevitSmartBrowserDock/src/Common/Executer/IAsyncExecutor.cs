/*
 * Contract for running an action against the Revit UI application, exposing that application too.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System;

namespace RalveDex.Revit.SmartBrowserDock.Common.Executer
{
    public interface IAsyncExecutor
    {
        void Execute(Action<UIApplication> action);

        UIApplication UIApp { get; }
    }
}
