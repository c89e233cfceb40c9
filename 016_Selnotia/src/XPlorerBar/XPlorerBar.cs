using System.Windows;
using System.Windows.Controls;

namespace Selnotia.XPlorerBar.Library.Implementation
{
    /// <summary>
    /// A side bar of expandable sections, one open at a time unless AllowMultipleExpands.
    /// </summary>
    public class XPlorerBar : ItemsControl
    {
        public bool AllowMultipleExpands { get; set; } = true;

        public XPlorerBar()
        {
            AddHandler(Expander.ExpandedEvent, new RoutedEventHandler((s, e) =>
            {
                if (AllowMultipleExpands) return;
                foreach (var item in Items)
                {
                    if (item is XPlorerSection section && section != e.OriginalSource) section.IsExpanded = false;
                }
            }));
        }
    }

    public class XPlorerSection : Expander
    {
    }

    /// <summary>
    /// A menu line of a section.
    /// </summary>
    public class XPlorerItem : Button
    {
        public string AppName { get; set; }

        public string ItemText
        {
            get => Content as string;
            set => Content = value;
        }
    }

    public static class ThemeManager
    {
        /// <summary>
        /// Only the bar's own look ships; every theme name gives it.
        /// </summary>
        public static void SetTheme(XPlorerBar bar, string themeName)
        {
        }
    }
}
