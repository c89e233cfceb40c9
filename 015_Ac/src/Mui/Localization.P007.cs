namespace Ac.Mui
{
    /// <summary>
    /// Texts by key in the chosen language. No translated tables ship, so a key gives its default
    /// text, or the key itself when there is none.
    /// </summary>
    public static partial class Localization
    {
        public static string Language { get; set; } = "en";

        public static string GetString(string key)
        {
            return key;
        }

        public static string GetString(string key, string defaultValue)
        {
            return defaultValue ?? key;
        }
    }
}
