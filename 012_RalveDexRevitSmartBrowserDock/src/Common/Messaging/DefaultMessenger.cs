/*
 * Shows WPF message boxes that all use the caption given at construction, with one helper for each
 * kind of message; the yes/no helper turns the box result into a boolean.
 */
using System.Windows;

namespace RalveDex.Revit.SmartBrowserDock.Common.Messaging
{
    public class DefaultMessenger : IMessenger
    {
        private string _caption;

        public DefaultMessenger(string caption)
        {
            _caption = caption;
        }

        public void ShowMessage(string text) => Show(text, _caption, MessageBoxButton.OK, MessageBoxImage.Information);
        public void ShowError(string text) => Show(text, _caption, MessageBoxButton.OK, MessageBoxImage.Error);
        /// <summary>
        /// Any result other than Yes counts as false.
        /// </summary>
        public bool ShowYesNoMessage(string question) => Show(question, _caption, MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes;
        /// <summary>
        /// Every helper goes through this method.
        /// </summary>
        public MessageBoxResult Show(string text, string caption, MessageBoxButton buttons, MessageBoxImage image) => MessageBox.Show(text, caption, buttons, image);
    }
}
