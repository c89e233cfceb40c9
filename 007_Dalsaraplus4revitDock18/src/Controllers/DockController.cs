using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Dalsara.plus4revitDock18.Models;
using Dalsara.plus4revitDock18.Views;

namespace Dalsara.plus4revitDock18.Controllers
{
    /// <summary>
    /// The dock pane shown in the host.
    /// </summary>
    public static class DockController
    {
        public static readonly DockablePaneId DockablePaneId = new DockablePaneId(new System.Guid("{6A1F3C52-8E1B-4C57-9D2E-3F4B5A6C7D81}"));

        // Held as object so the controller loads where WPF does not (Mono).
        private static object _smartRevitDock;

        public static SmartRevitDock SmartRevitDock { get => (SmartRevitDock)_smartRevitDock; set => _smartRevitDock = value; }

        /// <summary>
        /// The host's pane, once it has been created (after start).
        /// </summary>
        public static DockablePane DockablePane { get; set; }

        /// <summary>
        /// Selects the elements in the active document again.
        /// </summary>
        public static void SetSelection(ICollection<ElementId> ids)
        {
            UIApplicationModel.UIApplication?.ActiveUIDocument?.Selection.SetElementIds(ids);
        }
    }

    /// <summary>
    /// Runs the queued work in the host's API context when the host calls the external event.
    /// </summary>
    public class ExternalEventsController : IExternalEventHandler
    {
        public static ExternalEvent SimplyEvent { get; set; }

        public void Execute(UIApplication app)
        {
            while (CommandQueueController.Tasks.TryDequeue(out System.Action task))
            {
                try
                {
                    task();
                }
                catch
                {
                }
            }
        }

        public string GetName() => "TOOLS 4 BIM Dock";

        public static void RaiseSimplyEvent()
        {
            SimplyEvent?.Raise();
        }

        /// <summary>
        /// Hands the keyboard back to the host's ribbon.
        /// </summary>
        public static void GiveFocusToRevitWindow()
        {
            Autodesk.Windows.ComponentManager.Ribbon.Focus();
        }
    }
}
