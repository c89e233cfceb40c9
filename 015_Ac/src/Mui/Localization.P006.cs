// The maker's localisation library (Ac.Mui): the texts are looked up by key; with no language
// resources here, a key stands for its own text unless a default is given.
namespace Ac.Mui
{
    public static partial class Localization
    {
        public static string GetString(string key) => key ?? string.Empty;
        public static string GetString(string key, string defaultValue) => defaultValue ?? key;
    }
}
