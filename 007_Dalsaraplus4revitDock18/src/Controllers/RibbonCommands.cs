using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Dalsara.plus4revitDock18.Views;
using static Dalsara.plus4revitDock18.Views.Ribbon;

namespace Dalsara.plus4revitDock18.Controllers
{
    /// <summary>
    /// The ribbon's show/hide button: shows the dock pane when it is hidden and hides it when it
    /// is shown, then sets the button's text and icon to match.
    /// </summary>
    [Regeneration(RegenerationOption.Manual)]
    [Transaction(TransactionMode.ReadOnly)]
    public class DockVisibilityController : IExternalCommand
    {
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            DockController.DockablePane = commandData.Application.GetDockablePane(DockController.DockablePaneId);
            if (DockController.DockablePane.IsShown())
                DockController.DockablePane.Hide();
            else
                DockController.DockablePane.Show();
            ShowHideDock?.ToggleStatusDependentOnDockVisibility();
            return Result.Succeeded;
        }
    }

    /// <summary>
    /// The ribbon's about button: the modal about box.
    /// </summary>
    [Regeneration(RegenerationOption.Manual)]
    [Transaction(TransactionMode.ReadOnly)]
    public class AboutBoxVisibilityController : IExternalCommand
    {
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            using (var about = new FormAboutBox())
            {
                about.ShowDialog();
            }
            return Result.Succeeded;
        }
    }
}
