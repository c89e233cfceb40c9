using System.Linq;
using Autodesk.Revit.DB;
using RalveDex.Geometry;

namespace RalveDex.Revit.Extentions.IFC
{
    public static class ElementChecker
    {
        /// <summary>Whether elements imported from IFC may cut openings.</summary>
        public static bool ENABLE_IFC_ELEMENTS = true;
    }

    /// <summary>The axis and section of an imported element, taken in place of its location line.</summary>
    public class InsertElementData
    {
        public Line LocationLine;
        public double Width;
        public double Height;
    }

    public static class IfcGeometry
    {
        /// <summary>The element's axis along the longest side of its bounding box, with the two other sides as
        /// width and height; null without a box or when the box has no length.</summary>
        public static InsertElementData GetInsertElementData(Element element, BuiltInCategory category, bool useSolids, bool useBoundingBox)
        {
            var box = element.get_BoundingBox(null);
            if (box == null) return null;
            var size = box.Max - box.Min;
            var sides = new[] { size.X, size.Y, size.Z };
            var axis = sides.ToList().IndexOf(sides.Max());
            var direction = axis == 0 ? XYZ.BasisX : axis == 1 ? XYZ.BasisY : XYZ.BasisZ;
            var centre = PointUtils.GetMiddlePoint(box.Min, box.Max);
            var line = LineUtils.NewLineBound(centre - direction * (sides[axis] / 2), centre + direction * (sides[axis] / 2));
            if (line == null) return null;
            var rest = sides.Where((s, i) => i != axis).ToArray();
            return new InsertElementData { LocationLine = line, Width = rest[0], Height = rest[1] };
        }
    }
}
