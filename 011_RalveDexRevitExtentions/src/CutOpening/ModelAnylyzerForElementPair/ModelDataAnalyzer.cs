using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using RalveDex.Geometry;
using RalveDex.Revit.Extentions.Common.Openings;
using RalveDex.Revit.Extentions.CutOpening.HelperClasses;
using RalveDex.Revit.Extentions.CutOpening.PersistenceData;

namespace RalveDex.Revit.Extentions.CutOpening.ModelAnylyzerForElementPair
{
    /// <summary>A wall that a window or door stands in: the point on its location line and the window's point.</summary>
    public class ValidHostInfo
    {
        public Element Element;
        public XYZ Point;
        public object AdditionalData;
    }

    public static class ModelDataAnalyzer
    {
        /// <summary>Records the cutting element's insulation thickness on the pair.</summary>
        public static void FillInsulationThicness(ElementPair pair, Element cuttingElement)
        {
            CommonOpening.GetInsullationThicknessApiUnits(cuttingElement, out double thickness);
            if (pair.JoinerySettings == null) pair.JoinerySettings = new JoineryData();
            pair.JoinerySettings.InsulationThicknessByConfig = thickness;
            if (pair.CuttingElement != null) pair.CuttingElement.InsulationThickness = thickness;
        }

        /// <summary>The project's walls whose thickness holds the window's location point (in project coordinates
        /// when the window is in a linked document).</summary>
        public static List<ValidHostInfo> FindValidWallsForCuttingWindow(Document doc, Element window, Instance linkInstance)
        {
            var result = new List<ValidHostInfo>();
            var location = window.GetLocationPointPoint();
            if (location == null) return result;
            if (linkInstance != null) location = linkInstance.GetTransform().OfPoint(location);
            foreach (var wall in new FilteredElementCollector(doc).OfClass(typeof(Wall)).Cast<Wall>().Where(CommonOpening.IsWallValid))
            {
                var line = (Line)wall.GetLocationCurveCurve();
                var flat = new XYZ(location.X, location.Y, line.GetEndPoint(0).Z);
                var onLine = line.Project(flat).XYZPoint;
                if (onLine.DistanceTo(flat) <= wall.Width / 2 + 1e-9)
                    result.Add(new ValidHostInfo { Element = wall, Point = onLine, AdditionalData = location });
            }
            return result;
        }
    }
}
