using System.Globalization;
using Autodesk.Revit.DB;

namespace RalveDex.Revit.UnitUtilities
{
    public static partial class MyUnit
    {
        const double MillimetresPerFoot = 304.8;

        /// <summary>A length shown in the project's units (millimetres in a metric project, feet in an imperial
        /// one) as the host's internal feet; other unit types pass unchanged.</summary>
        public static double CovertToAPI(double value, Document document, UnitType unitType) =>
            unitType == UnitType.UT_Length && document?.DisplayUnitSystem == DisplayUnit.METRIC ? value / MillimetresPerFoot : value;

        /// <summary>An internal length as text in the project's units.</summary>
        public static string ConvertFromApiToVisibleStringValue(double value, Document document) =>
            (document?.DisplayUnitSystem == DisplayUnit.METRIC ? value * MillimetresPerFoot : value).ToString("0.##", CultureInfo.CurrentCulture);
    }
}
