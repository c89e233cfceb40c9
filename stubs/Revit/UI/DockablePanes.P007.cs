// Stands in for the host's dockable pane API (RevitAPIUI): what a pane provider fills in.
using System;

namespace Autodesk.Revit.UI
{
    public enum DockPosition
    {
        Top = 56,
        Bottom = 57,
        Tabbed = 58,
        Left = 59,
        Right = 60,
        Floating = 61
    }

    public partial class DockablePaneId
    {
        public DockablePaneId(Guid guid)
        {
            Guid = guid;
        }

        public Guid Guid { get; }
    }

    public static partial class DockablePanes
    {
        public static partial class BuiltInDockablePanes
        {
            public static DockablePaneId PropertiesPalette { get; } = new DockablePaneId(new Guid("B1F8E2D0-0000-4000-8000-000000000001"));
        }
    }

    public partial class DockablePaneState
    {
        public DockPosition DockPosition { get; set; } = DockPosition.Floating;
        public DockablePaneId TabBehind { get; set; }
    }

    public partial class DockablePaneProviderData
    {
        public System.Windows.FrameworkElement FrameworkElement { get; set; }
        public DockablePaneState InitialState { get; set; }
    }

    public interface IDockablePaneProvider
    {
        void SetupDockablePane(DockablePaneProviderData data);
    }
}
