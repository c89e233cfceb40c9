// Stand-in for the host program's API (Autodesk.Revit.UI): the running session with its active
// document and the dialog-box event the host raises before showing a message.
using System;
using Autodesk.Revit.DB;

namespace Autodesk.Revit.UI
{
    public partial class UIApplication
    {
        public UIApplication(ApplicationServices.Application application) { Application = application; }

        public ApplicationServices.Application Application { get; }
        public UIDocument ActiveUIDocument { get; set; }

        public event EventHandler<Events.DialogBoxShowingEventArgs> DialogBoxShowing;

        /// <summary>Raised by the host before it shows a dialog box; true when a handler answered it.</summary>
        public bool RaiseDialogBoxShowing(Events.DialogBoxShowingEventArgs e)
        {
            DialogBoxShowing?.Invoke(this, e);
            return e.Result != 0;
        }
    }

    public partial class UIDocument
    {
        public UIDocument(Document document) { Document = document; }
        public Document Document { get; }
    }

    public enum TaskDialogResult { None = 0, Ok = 1, Cancel = 2, Yes = 6, No = 7, Close = 8 }

    /// <summary>The host's message box; here it records the last message and answers Close.</summary>
    public partial class TaskDialog
    {
        public static string LastMessage { get; private set; }

        public static TaskDialogResult Show(string title, string mainInstruction)
        {
            LastMessage = mainInstruction;
            return TaskDialogResult.Close;
        }
    }
}

namespace Autodesk.Revit.UI.Events
{
    public partial class DialogBoxShowingEventArgs : EventArgs
    {
        public DialogBoxShowingEventArgs(string dialogId) { DialogId = dialogId; }
        public string DialogId { get; }
        public int Result { get; private set; }
        public bool OverrideResult(int resultCode) { Result = resultCode; return true; }
    }

    public partial class TaskDialogShowingEventArgs : DialogBoxShowingEventArgs
    {
        public TaskDialogShowingEventArgs(string dialogId, string message) : base(dialogId) { Message = message; }
        public string Message { get; }
    }
}
