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
        /// Merges the theme's resource dictionary (the "ThemeSource" value) into the element's.
        /// </summary>
        public static void ApplyCurrentTheme(System.Windows.FrameworkElement element)
        {
            string source = GetValue("ThemeSource");
            if (!string.IsNullOrWhiteSpace(source)) element.Resources.MergedDictionaries.Add(new System.Windows.ResourceDictionary { Source = new System.Uri(source, System.UriKind.RelativeOrAbsolute) });
        }
    }
}
