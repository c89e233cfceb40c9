using System.Linq;
using Autodesk.Revit.DB;
using RalveDex.MepUtils;

namespace RalveDex.Revit.Extentions.MEP.Common
{
    public static class HangersManager
    {
        /// <summary>The section shape of a duct, pipe, tray or conduit, by its connectors; without connectors, by
        /// its sizes when useSizes is set. Invalid when neither tells.</summary>
        public static ConnectorProfileType GetShape(Element element, bool useSizes = true)
        {
            var connector = ConnectorUtils.GetConnectors(element).FirstOrDefault();
            if (connector != null) return connector.Shape;
            if (useSizes && element is MEPCurve curve)
            {
                if (curve.Width > 0) return ConnectorProfileType.Rectangular;
                if (curve.Diameter > 0) return ConnectorProfileType.Round;
            }
            return ConnectorProfileType.Invalid;
        }
    }
}
