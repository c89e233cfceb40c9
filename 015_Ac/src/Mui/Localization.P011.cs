namespace Ac.Mui
{
    /// <summary>
    /// The maker's user-interface text table. No language file ships with the project, so every key gives
    /// itself as its text. Never throws: captions are read in static initialisers.
    /// </summary>
    public static partial class Localization
    {
        public static string GetString(string key) => key ?? string.Empty;
    }
}
