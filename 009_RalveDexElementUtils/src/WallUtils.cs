/*
 * Static helpers around Revit's wall orientation lookup and the Wall.Create overloads; each
 * swallows any exception and returns null instead, so callers must check the result.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using RalveDex.Utilities;
using RalveDex.Revit.UnitUtilities;

namespace RalveDex.ElementUtils
{
    public class WallUtils
    {
        /// <summary>
        /// Returns the wall's Orientation as Revit reports it; a null wall or any exception while
        /// reading yields null.
        /// </summary>
        public static XYZ GetRealWallOrientation(Wall wall)
        {
            try
            {
                if (wall != null)
                {
                    bool isFlipped = wall.Flipped;
                    return wall.Orientation;
                }
            }
            catch
            { }

            return null;
        }


        /// <summary>
        /// Creates a profile wall from the curves in curveArray, with normal passed to Revit as the
        /// profile's normal vector.
        /// </summary>
        public static Wall NewWall(Document document, CurveArray curveArray, WallType wallType, Level level, bool structural, XYZ normal)
        {
            Wall wall = null;

            try
            {
                // Any exception, including null arguments or an invalid curve loop, yields null;
                // ConvertToList is a RalveDex.Utilities extension.
                wall = Wall.Create(document, curveArray.ConvertToList(), wallType.Id, level.Id, structural, normal);
            }
            catch
            { }

            return wall;
        }


        public static Wall NewWall(Document document, Curve curve, WallType wallType, Level level, double height, double offset, bool flip, bool structural)
        {
            Wall wall = null;

            try
            {
                // Creates a wall along one curve on the level, with the given height and base
                // offset; any failure leaves wall null.
                wall = Wall.Create(document, curve, wallType.Id, level.Id, height, offset, flip, structural);
            }
            catch
            { }

            return wall;
        }
    }
}
