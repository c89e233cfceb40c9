// Stands in for the host's UI document, selection and external events (RevitAPIUI).
using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace Autodesk.Revit.UI
{
    public partial class UIDocument
    {
        public Autodesk.Revit.UI.Selection.Selection Selection { get; } = new Autodesk.Revit.UI.Selection.Selection();
    }

    public interface IExternalEventHandler
    {
        void Execute(UIApplication app);
        string GetName();
    }

    /// <summary>
    /// Raise runs the handler at once with the application it was created for.
    /// </summary>
    public partial class ExternalEvent
    {
        private readonly IExternalEventHandler _handler;

        private ExternalEvent(IExternalEventHandler handler)
        {
            _handler = handler;
        }

        public static UIApplication Application { get; set; }

        public static ExternalEvent Create(IExternalEventHandler handler) => new ExternalEvent(handler);

        public void Raise() => _handler.Execute(Application);
    }
}

namespace Autodesk.Revit.UI.Selection
{
    public partial class Selection
    {
        private ICollection<ElementId> _ids = new List<ElementId>();

        public ICollection<ElementId> GetElementIds() => new List<ElementId>(_ids);

        public void SetElementIds(ICollection<ElementId> ids) => _ids = new List<ElementId>(ids);
    }
}
