using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using RalveDex.ElementUtils;
using RalveDex.Geometry;
using RalveDex.Revit.Extentions.InsertElements.InsertElements;
using RalveDex.Revit.UnitUtilities;
using RalveDex.Utilities;

namespace RalveDex.Revit.Extentions.Common.Openings
{
    /// <summary>Sizes, types and placement checks shared by wall, window and door openings. Sizes of windows
    /// and openings are given in the project's display units; parameters hold internal units.</summary>
    public static class CommonOpening
    {
        static double ToDisplay(double apiValue, Document doc) => apiValue / MyUnit.CovertToAPI(1, doc, UnitType.UT_Length);

        static double Size(Element element, BuiltInParameter parameter)
        {
            var p = element.get_Parameter(parameter) ?? element.Document?.GetElement(element.GetTypeId())?.get_Parameter(parameter);
            return p?.AsDouble() ?? 0;
        }

        /// <summary>The width and height of a window, door or opening (instance value, else type value).</summary>
        public static void GetDimensions(Element element, ref double width, ref double height, Document doc)
        {
            width = ToDisplay(Size(element, BuiltInParameter.FAMILY_WIDTH_PARAM), doc);
            height = ToDisplay(Size(element, BuiltInParameter.FAMILY_HEIGHT_PARAM), doc);
        }

        /// <summary>True when the symbol holds its size as type parameters, so each size needs its own type.</summary>
        public static bool IsDimensionsTypeParam(FamilySymbol symbol) =>
            symbol?.get_Parameter(BuiltInParameter.FAMILY_WIDTH_PARAM) != null && symbol.get_Parameter(BuiltInParameter.FAMILY_HEIGHT_PARAM) != null;

        public static bool IsDimensionsEqual(FamilySymbol symbol, Element window)
        {
            double w = 0, h = 0, sw = 0, sh = 0;
            GetDimensions(window, ref w, ref h, symbol.Document);
            GetDimensions(symbol, ref sw, ref sh, symbol.Document);
            return DoubleUtilities.IsDoublesEqual(w, sw) && DoubleUtilities.IsDoublesEqual(h, sh);
        }

        /// <summary>The family's type of that width and height; null when it has none.</summary>
        public static FamilySymbol FindFamilySymbolInFamily(Family family, double width, double height, Document doc)
        {
            foreach (var symbol in family.GetFamilySymbolIds().Select(doc.GetElement).OfType<FamilySymbol>())
            {
                double sw = 0, sh = 0;
                GetDimensions(symbol, ref sw, ref sh, doc);
                if (DoubleUtilities.IsDoublesEqual(width, sw) && DoubleUtilities.IsDoublesEqual(height, sh)) return symbol;
            }
            return null;
        }

        /// <summary>Makes a type of the symbol's family with the given size, named "width x height"; newSymbol
        /// and lastSymbol take it.</summary>
        public static void CreateNewType(Document doc, FamilySymbol symbol, UIApplication uiApp, ref string lastSymbol, Element window, double width, double height, ref FamilySymbol newSymbol)
        {
            try
            {
                var name = Math.Round(width, 2) + " x " + Math.Round(height, 2);
                newSymbol = symbol.Duplicate(name) as FamilySymbol;
                ParameterUtils.SetParameterValue(newSymbol, BuiltInParameter.FAMILY_WIDTH_PARAM, MyUnit.CovertToAPI(width, doc, UnitType.UT_Length));
                ParameterUtils.SetParameterValue(newSymbol, BuiltInParameter.FAMILY_HEIGHT_PARAM, MyUnit.CovertToAPI(height, doc, UnitType.UT_Length));
                lastSymbol = name;
            }
            catch { newSymbol = null; }
        }

        /// <summary>True when one of the openings already has the window's size.</summary>
        public static bool CheckIfExistsGoodOpening(Element window, List<Element> openings)
        {
            double w = 0, h = 0;
            GetDimensions(window, ref w, ref h, window.Document);
            foreach (var opening in openings.Where(o => o != null))
            {
                double ow = 0, oh = 0;
                GetDimensions(opening, ref ow, ref oh, opening.Document);
                if (DoubleUtilities.IsDoublesEqual(w, ow) && DoubleUtilities.IsDoublesEqual(h, oh)) return true;
            }
            return false;
        }

        /// <summary>Turns the opening to face the same way as the wall.</summary>
        public static void FlipFacingIfNeeded(FamilyInstance opening, Wall wall)
        {
            var normal = wall?.Orientation;
            if (normal != null && opening.CanFlipFacing && opening.FacingOrientation.DotProduct(normal) < 0) opening.flipFacing();
        }

        /// <summary>A wall with a straight location line and a thickness.</summary>
        public static bool IsWallValid(Wall wall) => wall?.Location is LocationCurve lc && lc.Curve is Line && wall.Width > 0;

        /// <summary>The insulation thickness of a duct or pipe in internal units; 0 when it has none.</summary>
        public static void GetInsullationThicknessApiUnits(Element element, out double thickness) =>
            thickness = element?.get_Parameter(BuiltInParameter.RBS_REFERENCE_INSULATION_THICKNESS)?.AsDouble() ?? 0;
    }

    /// <summary>Placement maths shared by the full and the simple cut-opening editions.</summary>
    public static class CommonForPROandSimple
    {
        /// <summary>Where the line crosses the planes of the host's faces; the faces crossed are put in faces.</summary>
        public static void FindIntersectionDataByPlanes(Element host, ref List<Face> faces, Line line, ref List<XYZ> points)
        {
            faces = new List<Face>();
            points = IntersectionUtils.FindIntersectionsMethod(line, host, ref faces, null);
        }

        public static void FindIntersectionDataByPlanes(UIApplication uiApp, Element host, Line line, ref List<XYZ> points)
        {
            var faces = new List<Face>();
            FindIntersectionDataByPlanes(host, ref faces, line, ref points);
        }

        /// <summary>The angle from the opening's hand direction to the width vector, about its facing direction.</summary>
        public static double GetFamilyRotateAngle(XYZ widthVector, FamilyInstance opening) =>
            opening.HandOrientation.AngleOnPlaneTo(widthVector.Normalize(), opening.FacingOrientation);

        public static double GetFamilyRotateAngle(MepCurveWHVectors vectors, FamilyInstance opening) => GetFamilyRotateAngle(vectors.WidthVector, opening);

        public static void GetWHRecalculated(double width, double height, double horizontalDelta, double verticalDelta, double hostThickness, out double widthRecalculated, out double heightRecalculated) =>
            CutOpening.PersistenceData.ElementPair.GetWHRecalculated(width, height, horizontalDelta, verticalDelta, hostThickness, out widthRecalculated, out heightRecalculated);

        /// <summary>The top face of a floor or roof (its normal points most upward) and, in insertPoint, the
        /// crossing point that lies on it.</summary>
        public static Face GetPointAndFaceForRoofFloor(List<Face> faces, List<XYZ> points, ref XYZ insertPoint)
        {
            Face top = null;
            for (var i = 0; i < faces.Count && i < points.Count; i++)
                if (top == null || faces[i].ComputeNormal(new UV(0, 0)).Z > top.ComputeNormal(new UV(0, 0)).Z)
                {
                    top = faces[i];
                    insertPoint = points[i];
                }
            return top;
        }

        /// <summary>The normal of the first planar face and the origins of the top and bottom planar faces.</summary>
        public static void ExtractTopBottomFacesForPlaneCreation(List<Tuple<Face, Transform>> faces, ref XYZ firstFaceNormal, ref XYZ topOrigin, ref XYZ bottomOrigin)
        {
            var planar = faces.Select(f => f.Item1).OfType<PlanarFace>().ToList();
            if (planar.Count == 0) return;
            firstFaceNormal = planar[0].FaceNormal;
            topOrigin = planar.OrderByDescending(f => f.Origin.Z).First().Origin;
            bottomOrigin = planar.OrderBy(f => f.Origin.Z).First().Origin;
        }
    }
}
