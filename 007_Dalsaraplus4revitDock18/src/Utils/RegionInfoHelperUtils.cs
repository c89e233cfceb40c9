using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Dalsara.plus4revitDock18.Utils
{
    public static class RegionInfoHelperUtils
    {
        /// <summary>
        /// The English names of the countries the system knows, sorted.
        /// </summary>
        public static List<string> CountryNames => CultureInfo.GetCultures(CultureTypes.SpecificCultures)
            .Select(c => { try { return new RegionInfo(c.Name).EnglishName; } catch { return null; } })
            .Where(n => n != null).Distinct().OrderBy(n => n).ToList();
    }
}
