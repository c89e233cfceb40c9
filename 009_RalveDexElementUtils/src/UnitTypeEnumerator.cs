/*
 * Maps a parameter type or a display unit to the unit type it measures, falling back to
 * UT_Undefined for anything not listed. Only five parameter types and seven length display units
 * are recognized, so, for example, DUT_SQUARE_METERS gives UT_Undefined. ValidateValue-style
 * callers that pass that result on get no unit conversion for such types.
 */
using Autodesk.Revit.DB;

namespace RalveDex.ElementUtils.RevitUnitUtils
{
    /// <summary>The unit type measured by a parameter type or a display unit.</summary>
    public static partial class UnitTypeEnumerator
    {
        public static UnitType GetUnitType(ParameterType parameterType)
        {
            switch (parameterType)
            {
                case ParameterType.Length: return UnitType.UT_Length;
                case ParameterType.Area: return UnitType.UT_Area;
                case ParameterType.Volume: return UnitType.UT_Volume;
                case ParameterType.Angle: return UnitType.UT_Angle;
                case ParameterType.Number: return UnitType.UT_Number;
                default: return UnitType.UT_Undefined;
            }
        }

        public static UnitType GetUnitType(DisplayUnitType displayUnitType)
        {
            switch (displayUnitType)
            {
                case DisplayUnitType.DUT_METERS: case DisplayUnitType.DUT_CENTIMETERS: case DisplayUnitType.DUT_MILLIMETERS:
                case DisplayUnitType.DUT_DECIMAL_FEET: case DisplayUnitType.DUT_FEET_FRACTIONAL_INCHES:
                case DisplayUnitType.DUT_FRACTIONAL_INCHES: case DisplayUnitType.DUT_DECIMAL_INCHES:
                    return UnitType.UT_Length;
                default: return UnitType.UT_Undefined;
            }
        }
    }
}
