using System.Windows;
using System.Windows.Media;

namespace Selnotia.Utilities
{
    public static class VisualTreeUtils
    {
        /// <summary>
        /// The element itself or its nearest visual parent of type T, or null.
        /// </summary>
        public static T FindAncestor<T>(DependencyObject current) where T : DependencyObject
        {
            while (current != null)
            {
                if (current is T found) return found;
                current = VisualTreeHelper.GetParent(current);
            }
            return null;
        }
    }
}
