using Autodesk.Revit.DB;

namespace RalveDex.GeometryAnalyzer.ValueObjects
{
    /// <summary>
    /// A beam's location line and its frame: Direction along the line, Up, and Front = Direction × Up.
    /// </summary>
    public class PositionVectors
    {
        public Line Axis { get; set; }
        public XYZ Direction { get; set; }
        public XYZ Up { get; set; }
        public XYZ Front { get; set; }
    }
}
