/*
 * Contract for showing plain and error messages, each with text and caption.
 */
namespace Dalsara.plus4revitDock18.Services
{
    public interface IMessageService
    {
        void ShowMessage(string text, string caption);

        void ShowError(string text, string caption);
    }
}
