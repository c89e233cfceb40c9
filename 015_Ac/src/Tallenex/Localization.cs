namespace Tallenex.Mui
{
    /// <summary>The same text table under the maker's older name.</summary>
    public static partial class Localization
    {
        public static string GetString(string key) => Ac.Mui.Localization.GetString(key);
    }
}
