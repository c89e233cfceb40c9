// Stand-in for the host's ribbon API (RevitAPIUI): named tabs, panels in a tab, the push buttons made
// from their data, and command availability. The host records them; nothing is drawn.
using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace Autodesk.Revit.UI
{
    public interface IExternalCommandAvailability
    {
        bool IsCommandAvailable(UIApplication applicationData, CategorySet selectedCategories);
    }

    public partial class UIControlledApplication
    {
        public List<string> Tabs { get; } = new List<string>();

        /// <summary>Fails when the tab is already there, as the host does.</summary>
        public void CreateRibbonTab(string tabName)
        {
            if (Tabs.Contains(tabName)) throw new Exceptions.ArgumentException("The tab already exists.");
            Tabs.Add(tabName);
        }

        public RibbonPanel CreateRibbonPanel(string tabName, string panelName)
        {
            if (!Tabs.Contains(tabName)) throw new Exceptions.ArgumentException("The tab does not exist.");
            var panel = CreateRibbonPanel(panelName);
            panel.Tab = tabName;
            return panel;
        }

        /// <summary>The panels of the Add-Ins tab.</summary>
        public List<RibbonPanel> GetRibbonPanels() => Panels.FindAll(p => p.Tab == null);
    }

    public partial class RibbonPanel
    {
        public string Tab { get; set; }

        /// <summary>Makes the item the data describes (a push button for push button data).</summary>
        public RibbonItem AddItem(RibbonItemData item)
        {
            Items.Add(item);
            var created = item is PushButtonData data ? new PushButton(data) : new RibbonItem();
            created.Name = item.Name;
            created.ItemText = item.Text;
            return created;
        }
    }

    public partial class PushButtonData
    {
        public System.Windows.Media.ImageSource Image { get; set; }
        public string AvailabilityClassName { get; set; }
    }

    public partial class RibbonItem
    {
        public string Name { get; set; }
        public string ItemText { get; set; }
    }

    public partial class RibbonButton : RibbonItem
    {
        public System.Windows.Media.ImageSource LargeImage { get; set; }
        public System.Windows.Media.ImageSource Image { get; set; }
    }

    public partial class PushButton : RibbonButton
    {
        public PushButton(PushButtonData data)
        {
            ClassName = data.ClassName;
            AssemblyName = data.AssemblyName;
            AvailabilityClassName = data.AvailabilityClassName;
            LargeImage = data.LargeImage;
            Image = data.Image;
        }

        public string ClassName { get; }
        public string AssemblyName { get; }
        public string AvailabilityClassName { get; }
    }
}
