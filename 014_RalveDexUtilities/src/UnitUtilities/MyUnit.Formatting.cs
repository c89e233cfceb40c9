using System.Globalization;
using Autodesk.Revit.DB;

namespace RalveDex.Revit.UnitUtilities
{
    public static partial class MyUnit
    {
        /// <summary>
        /// A value in the host's internal units (feet) as the document shows it: lengths in the
        /// document's display unit with its symbol when asked; other unit types unconverted.
        /// </summary>
        public static string ConvertFromApiToVisibleStringValue(double apiValue, Document document, UnitType unitType, out bool addSpecAsString, bool addUnitSymbol, FormatOptions formatOptions)
        {
            addSpecAsString = true;
            var unit = (formatOptions ?? document.GetUnits().GetFormatOptions(unitType)).DisplayUnits;
            double factor = 1;
            string symbol = "";
            if (unitType == UnitType.UT_Length)
            {
                switch (unit)
                {
                    case DisplayUnitType.DUT_METERS: factor = 0.3048; symbol = " m"; break;
                    case DisplayUnitType.DUT_CENTIMETERS: factor = 30.48; symbol = " cm"; break;
                    case DisplayUnitType.DUT_MILLIMETERS: factor = 304.8; symbol = " mm"; break;
                    case DisplayUnitType.DUT_DECIMAL_INCHES: case DisplayUnitType.DUT_FRACTIONAL_INCHES: factor = 12; symbol = "\""; break;
                    default: symbol = "'"; break;
                }
            }
            return (apiValue * factor).ToString("0.###", CultureInfo.InvariantCulture) + (addUnitSymbol ? symbol : "");
        }
    }
}
