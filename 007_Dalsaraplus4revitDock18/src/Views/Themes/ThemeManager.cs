using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows;

namespace Dalsara.plus4revitDock18.Views.Themes
{
    /// <summary>
    /// The values of the vendor theme in use (vendor, language, links, logos), by key. This dock is
    /// DALSARA's plus4revit build, so its theme is DALSARA's.
    /// </summary>
    public static partial class ThemeManager
    {
        public static readonly Uri CurrentThemeUri = new Uri("/Dalsara.plus4revitDock18;component/Views/Themes/DALSARA/DALSARA.xaml", UriKind.Relative);

        public static Dictionary<string, string> Values { get; } = new Dictionary<string, string>();

        public static string GetValue(string key) => Values.TryGetValue(key, out string value) ? value : null;

        public static string GetVendorValue() => GetValue("Vendor");

        public static string GetGettingStartedLink() => GetValue("GettingStartedLink");

        public static int GetValueInt(string key) => int.TryParse(GetValue(key), out int value) ? value : 0;

        /// <summary>
        /// Reads the theme dictionary's string values into Values.
        /// </summary>
        public static void LoadCurrentTheme()
        {
            foreach (DictionaryEntry entry in (ResourceDictionary)Application.LoadComponent(CurrentThemeUri))
            {
                if (entry.Value is string value) Values[entry.Key.ToString()] = value;
            }
        }

        /// <summary>
        /// Merges the theme's dictionary (its styles and templates) into the element's.
        /// </summary>
        public static void ApplyCurrentTheme(FrameworkElement element)
        {
            element.Resources.MergedDictionaries.Add((ResourceDictionary)Application.LoadComponent(CurrentThemeUri));
        }
    }
}
