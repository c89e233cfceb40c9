/*
 * Wraps the WPF MessageBox so every dialog carries the same localized title, which is read once
 * when the class is initialized. ShowYesNoMessage returns true only when Yes is chosen.
 */
using System.Windows;

namespace Dalsara.plus4revitDock18.Utils
{
    public static class MessageBoxUtils
    {
        public static string Title = Ac.Mui.Localization.GetString("labelTOOLS4BIMDock", "TOOLS 4 BIM Dock");
        public static bool ShowYesNoMessage(string message)
        {
            return MessageBox.Show(message, Title, MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes;
        }

        public static void ShowInfoMessage(string message)
        {
            MessageBox.Show(message, Title, MessageBoxButton.OK, MessageBoxImage.Information);
        }

        public static void ShowErrorMessage(string message)
        {
            MessageBox.Show(message, Title, MessageBoxButton.OK, MessageBoxImage.Error);
        }
    }
}
