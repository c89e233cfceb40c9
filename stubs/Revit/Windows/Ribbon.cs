// Stands in for the host's ribbon control library (AdWindows, Autodesk.Windows): a ribbon of
// tabs, panels and items that keep their state; nothing is drawn.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;

namespace Autodesk.Windows
{
    public static partial class ComponentManager
    {
        public static RibbonControl Ribbon { get; } = new RibbonControl();
    }

    public partial class RibbonControl
    {
        private int _floatingGroups;

        public ObservableCollection<RibbonTab> Tabs { get; } = new ObservableCollection<RibbonTab>();
        public RibbonTab ActiveTab { get; set; }

        /// <summary>
        /// This stub's body is empty, while the host's ribbon is a WPF control whose Focus tries to
        /// move keyboard focus to it.
        /// </summary>
        public void Focus()
        {
        }

        internal void SuspendPanelUpdate()
        {
        }

        internal void ResumePanelUpdate(bool update)
        {
        }

        internal int GetNewFloatingGroup() => ++_floatingGroups;
    }

    public partial class RibbonTab
    {
        public string Id { get; set; }
        public string Title { get; set; }
        public string Name { get; set; }
        public bool IsVisible { get; set; } = true;
        public RibbonControl RibbonControl { get; set; }
        public ObservableCollection<RibbonPanel> Panels { get; } = new ObservableCollection<RibbonPanel>();
    }

    public partial class RibbonPanel
    {
        public RibbonPanelSource Source { get; set; } = new RibbonPanelSource();
        public bool IsVisible { get; set; } = true;
        public bool IsFloating { get; set; }
        public Point InitialFloatingLocation { get; set; }
        public int FloatingGroup { get; set; }
    }

    public partial class RibbonItem
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string Text { get; set; }
        public bool IsVisible { get; set; } = true;
    }

    public partial class RibbonItemCollection : ObservableCollection<RibbonItem>
    {
    }

    public partial class RibbonPanelSource : RibbonItem
    {
        public string Title { get; set; }
        public RibbonItemCollection Items { get; } = new RibbonItemCollection();
    }

    public partial class RibbonListButton : RibbonItem
    {
        public RibbonItemCollection Items { get; } = new RibbonItemCollection();
    }

    public partial class RibbonRowPanel : RibbonItem
    {
        public RibbonItemCollection Items { get; } = new RibbonItemCollection();
    }
}
