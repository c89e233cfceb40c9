using Autodesk.Revit.DB;

namespace RalveDex.Revit.UnitUtilities
{
    public static partial class MyUnit
    {
        /// <summary>
        /// A unit type is usable for display units when it is neither undefined nor custom.
        /// </summary>
        public static bool IsValidUnitType(UnitType unitType) =>
            unitType != UnitType.UT_Undefined && unitType != UnitType.UT_Custom;
    }
}
