// Stand-in for the host program's API (Autodesk.Revit.UI, .Attributes, .UI.Events): the add-in interfaces,
// the application that records ribbon buttons and dockable panes and raises Idling when the host ticks it
// (RaiseIdling), and the document view that records placement requests. No window is shown.
using System;
using System.Collections.Generic;
using System.Windows;
using Autodesk.Revit.DB;

namespace Autodesk.Revit.Attributes
{
    public enum RegenerationOption { Automatic, Manual }

    [AttributeUsage(AttributeTargets.Class)]
    public partial class RegenerationAttribute : Attribute
    {
        public RegenerationAttribute(RegenerationOption option) { Option = option; }
        public RegenerationOption Option { get; }
    }
}

namespace Autodesk.Revit.UI.Events
{
    public partial class IdlingEventArgs : EventArgs { }
}

namespace Autodesk.Revit.UI
{
    using Autodesk.Revit.UI.Events;

    public enum Result { Failed = -1, Succeeded = 0, Cancelled = 1 }

    public interface IExternalApplication
    {
        Result OnStartup(UIControlledApplication application);
        Result OnShutdown(UIControlledApplication application);
    }

    public interface IExternalCommand
    {
        Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements);
    }

    public partial class ExternalCommandData
    {
        public UIApplication Application { get; set; }
    }

    public partial class UIControlledApplication
    {
        public UIControlledApplication(UIApplication application) { Application = application; }

        /// <summary>The running session behind the start-up application (stand-in only).</summary>
        public UIApplication Application { get; }
        public List<RibbonPanel> Panels { get; } = new List<RibbonPanel>();

        public event EventHandler<IdlingEventArgs> Idling
        {
            add { Application.Idling += value; }
            remove { Application.Idling -= value; }
        }

        /// <summary>
        /// This stub adds a panel even when one of the same name is already in the list, while the
        /// host throws for a duplicate panel name.
        /// </summary>
        public RibbonPanel CreateRibbonPanel(string panelName)
        {
            var panel = new RibbonPanel { Name = panelName };
            Panels.Add(panel);
            return panel;
        }

        /// <summary>
        /// This stub calls SetupDockablePane at once, and a second registration under the same Guid
        /// replaces the first, while the host refuses a pane id that is already registered.
        /// </summary>
        public void RegisterDockablePane(DockablePaneId id, string title, IDockablePaneProvider provider)
        {
            var data = new DockablePaneProviderData();
            provider.SetupDockablePane(data);
            DockablePane.Registered[id.Guid] = new DockablePane(id) { Title = title, Provider = provider, Data = data };
        }
    }

    public partial class UIApplication
    {
        public UIApplication() : this(new ApplicationServices.Application()) { }

        public event EventHandler<IdlingEventArgs> Idling;

        /// <summary>The host's idle tick (stand-in only): raises Idling with this application as sender.</summary>
        public void RaiseIdling() => Idling?.Invoke(this, new IdlingEventArgs());

        /// <summary>
        /// Only panes passed to RegisterDockablePane are found, so a built-in id such as
        /// PropertiesPalette throws in this stub, while the host hands back its built-in panes.
        /// </summary>
        public DockablePane GetDockablePane(DockablePaneId id) =>
            DockablePane.Registered.TryGetValue(id.Guid, out var pane) ? pane : throw new Exceptions.InvalidOperationException("The pane is not registered.");

        /// <summary>Opens the document the host holds at the path, or else the file as a new active document
        /// holding no elements (no file format).</summary>
        public UIDocument OpenAndActivateDocument(string fileName)
        {
            if (Application.Files.ContainsKey(fileName)) return ActiveUIDocument = new UIDocument(Application.OpenDocumentFile(fileName));
            if (!System.IO.File.Exists(fileName)) throw new Exceptions.ArgumentException("The file does not exist.");
            ActiveUIDocument = new UIDocument(new Document { PathName = fileName, Title = System.IO.Path.GetFileName(fileName), IsFamilyDocument = fileName.EndsWith(".rfa", StringComparison.OrdinalIgnoreCase) });
            return ActiveUIDocument;
        }

        /// <summary>The files last handed to the host's drag and drop (stand-in only).</summary>
        public static ICollection<string> DraggedFiles { get; private set; }
        public static void DoDragDrop(ICollection<string> files) { DraggedFiles = files; }
    }

    public partial class UIDocument
    {
        /// <summary>The type last posted for placement (stand-in only).</summary>
        public ElementType PostedPlacement { get; private set; }

        public void PostRequestForElementTypePlacement(ElementType elementType)
        {
            if (elementType == null || elementType.Document != Document) throw new Exceptions.ArgumentException("The type is not in this document.");
            PostedPlacement = elementType;
        }
    }

    public partial class RibbonPanel
    {
        public string Name { get; set; }
        public List<RibbonItemData> Items { get; } = new List<RibbonItemData>();
    }

    public abstract partial class RibbonItemData
    {
        protected RibbonItemData(string name) { Name = name; }
        public string Name { get; }
        public string Text { get; set; }
    }

    public partial class PushButtonData : RibbonItemData
    {
        public PushButtonData(string name, string text, string assemblyName, string className) : base(name)
        {
            Text = text; AssemblyName = assemblyName; ClassName = className;
        }
        public string AssemblyName { get; }
        public string ClassName { get; }
        public System.Windows.Media.ImageSource LargeImage { get; set; }
    }

    public partial class DockablePaneId
    {
        public DockablePaneId(Guid guid) { Guid = guid; }
        public Guid Guid { get; }
    }

    public enum DockPosition { Top = 56320, Left = 59420, Right = 59422, Bottom = 59423, Floating = 59424, Tabbed = 59425 }

    public partial class DockablePaneState
    {
        public DockPosition DockPosition { get; set; }
        public DockablePaneId TabBehind { get; set; }
    }

    public partial class DockablePaneProviderData
    {
        // Held as object so the class loads where WPF does not (Mono).
        object _frameworkElement;
        public FrameworkElement FrameworkElement { get => (FrameworkElement)_frameworkElement; set => _frameworkElement = value; }
        public DockablePaneState InitialState { get; set; }
    }

    public interface IDockablePaneProvider
    {
        void SetupDockablePane(DockablePaneProviderData data);
    }

    public partial class DockablePanes
    {
        public partial class BuiltInDockablePanes
        {
            public static DockablePaneId PropertiesPalette { get; } = new DockablePaneId(new Guid("{B2E7B45B-1E0F-4D5F-A6C1-9D8A11A0D9F1}"));
        }
    }

    public partial class DockablePane
    {
        internal static readonly Dictionary<Guid, DockablePane> Registered = new Dictionary<Guid, DockablePane>();
        bool _shown;

        internal DockablePane(DockablePaneId id) { Id = id; }
        public DockablePaneId Id { get; }
        public string Title { get; internal set; }
        public IDockablePaneProvider Provider { get; internal set; }
        public DockablePaneProviderData Data { get; internal set; }

        public static bool PaneIsRegistered(DockablePaneId id) => Registered.ContainsKey(id.Guid);
        /// <summary>
        /// This stub makes the same test as PaneIsRegistered, while the host's PaneExists is also
        /// true for built-in panes.
        /// </summary>
        public static bool PaneExists(DockablePaneId id) => Registered.ContainsKey(id.Guid);
        public bool IsShown() => _shown;
        public void Show() { _shown = true; }
        public void Hide() { _shown = false; }
    }

    public interface IDropHandler
    {
        void Execute(UIDocument document, object data);
    }
}

namespace Autodesk.Revit.ApplicationServices
{
    public partial class Application { }
}
