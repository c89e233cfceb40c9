/*
 * Contract for plain messages, yes/no questions with a boolean answer, and errors.
 */
namespace RalveDex.Revit.SmartBrowserDock.Common.Messaging
{
    public interface IMessenger
    {
        void ShowMessage(string text);
        bool ShowYesNoMessage(string question);
        void ShowError(string text);
    }
}
