// Stands in for Ac.Mui (the maker's localisation library, not available): no translation tables, so a
// text is its given default, or its key when none is given.
namespace Ac.Mui
{
    public static partial class Localization
    {
        public static string Language { get; set; } = "en";

        public static string GetString(string key) => key ?? string.Empty;

        public static string GetString(string key, string defaultValue) => defaultValue ?? key;
    }
}
