using System.Collections.Generic;

namespace Dalsara.plus4revitDock18.Views.Themes
{
    /// <summary>
    /// The values of the vendor theme in use (vendor, language, links, logos), by key.
    /// </summary>
    public static partial class ThemeManager
    {
        public static Dictionary<string, string> Values { get; } = new Dictionary<string, string>();

        public static string GetValue(string key) => Values.TryGetValue(key, out string value) ? value : null;

        public static string GetVendorValue() => GetValue("Vendor");

        public static string GetGettingStartedLink() => GetValue("GettingStartedLink");
    }
}

namespace Dalsara.plus4revitDock18.Views.Themes
{
    public static partial class ThemeManager
    {
        public static int GetValueInt(string key) => int.TryParse(GetValue(key), out int value) ? value : 0;

        /// <summary>
        /// Gives the element the resource dictionary of the theme in use, when one is set.
        /// </summary>
        public static System.Windows.ResourceDictionary CurrentTheme { get; set; }

        public static void ApplyCurrentTheme(System.Windows.FrameworkElement element)
        {
            if (CurrentTheme != null && !element.Resources.MergedDictionaries.Contains(CurrentTheme)) element.Resources.MergedDictionaries.Add(CurrentTheme);
        }
    }
}
