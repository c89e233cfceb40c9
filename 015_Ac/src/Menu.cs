// Stands in for Ac.Revit.Menu (the maker's ribbon helper, not available): a named panel created once on
// the host's ribbon.
using System.Linq;
using Autodesk.Revit.UI;

namespace Ac.Revit.Menu
{
    public partial class Panel
    {
        public Panel(string name, string title) { Name = name; Title = title; }
        public string Name { get; }
        public string Title { get; }
        public RibbonPanel CreatedPanel { get; internal set; }
    }

    public static partial class MenuCreator
    {
        /// <summary>Reuses a panel of the same name that another add-in already made.</summary>
        public static void Create(UIControlledApplication application, Panel panel, string panelName)
        {
            panel.CreatedPanel = application.GetRibbonPanels().FirstOrDefault(p => p.Name == panelName) ?? application.CreateRibbonPanel(panelName);
        }
    }
}
