using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using RalveDex.ElementExtentions;
using RalveDex.ElementUtils;
using RalveDex.Geometry;

namespace RalveDex.Revit.Extentions.Common.Controls.Modify2MenuCommands
{
    public static class CalculateElevations
    {
        /// <summary>Writes each element's elevation into its parameter of that name. The code's first letter is
        /// the zero (P project, S shared, L the element's level), the second the point (B bottom, C centre,
        /// T top of its bounding box; the location point without a box).</summary>
        public static void CalculateElevationss(string code, List<Element> elements, string parameterName, UIApplication uiApp, bool showMessage)
        {
            foreach (var element in elements)
            {
                var box = element.get_BoundingBox(null);
                var z = box == null ? element.GetLocationPointPoint()?.Z ?? 0
                    : code.Length > 1 && code[1] == 'T' ? box.Max.Z
                    : code.Length > 1 && code[1] == 'C' ? (box.Min.Z + box.Max.Z) / 2 : box.Min.Z;
                if (code.StartsWith("S")) z += element.Document.ActiveProjectLocation.get_ProjectPosition(XYZ.Zero).Elevation;
                else if (code.StartsWith("L")) z -= element.GetLevel()?.Elevation ?? 0;
                ParameterUtils.SetParameterValue(ParameterUtils.GetParameter(element, parameterName), z);
            }
        }
    }
}
