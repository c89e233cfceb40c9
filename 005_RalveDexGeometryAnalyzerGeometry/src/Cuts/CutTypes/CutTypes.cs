using Autodesk.Revit.DB;
using RalveDex.Common.CoordinationUtils;
using RalveDex.Common.UI.Utils;
using RalveDex.GeometryAnalyzer.Enums;
using RalveDex.GeometryAnalyzer.GeometryParsers.Cuts.FrontSlotCut;
using RalveDex.GeometryAnalyzer.Models;
using System.Collections.Generic;

namespace RalveDex.GeometryAnalyzer.GeometryParsers.Cuts.CutTypes
{
    /// <summary>A machining operation recognised on a beam.</summary>
    public interface ICut
    {
    }

    /// <summary>
    /// An operation measured on the cut's position plane: distances from the start and from the two
    /// crosswise side planes, depth into the beam, length along and width across the beam, angles of
    /// its reference face, and radius for a round cut.
    /// </summary>
    public class MachineOperation : ICut
    {
        public MachineOperation(CutInfo cut) { Cut = cut; }

        public CutInfo Cut { get; }
        public CutType Type { get; set; }
        public List<Curve> CutEdgesOnCutPositionFace { get; set; }
        public XYZ InsertionPoint { get; set; }
        public double DistanceFromStart { get; set; }
        public Plane CutPositionPlane { get; set; }
        public Plane crossMeasPlane1 { get; set; }
        public Plane crossMeasPlane2 { get; set; }
        public double CrossMeas1 { get; set; }
        public double CrossMeas2 { get; set; }
        public double Depth { get; set; }
        public XYZ DepthPoint { get; set; }
        public double Length { get; set; }
        public double Width { get; set; }
        public double Angle { get; set; }
        public double Bevel { get; set; }
        public double Radius { get; set; }
        public double Diameter { get; set; }
    }

    /// <summary>A slot cut into an end of the beam.</summary>
    public class EndSlotCut : ICut
    {
        public EndSlotCut(CutInfo cut) { Cut = cut; }

        public CutInfo Cut { get; }
        public CutType Type { get; set; }
        public XYZ InsertionPoint { get; set; }
        public double DistanceFromStart1 { get; set; }
        public double DistanceFromReferenceSide { get; set; }
        public double CutLenght { get; set; }
        public double CutWidth { get; set; }
        public double CutDepth { get; set; }
        public double Angle { get; set; }
        public double Bevel { get; set; }
        public double Rotation { get; set; }
        public Plane CutPositionPlane { get; set; }
        public Plane LeftSidePlane { get; set; }
        public Plane RightSidePlane { get; set; }
        public Line WidthCurve { get; set; }
        public SlotCutBoundingInfo SlotBoundig { get; set; }
        public CutPosition EndCutPosition { get; set; }
    }

    /// <summary>A dovetail tenon read from the dovetail family's CNC parameters.</summary>
    public class DovtailTenon : ICut
    {
        public VectorDirection Orientation { get; set; }
        public double DistanceFromStart { get; set; }
        public double Angle { get; set; }
        public CutPosition Position { get; set; }
        public int ReferenceSide { get; set; }
        public double Offset { get; set; }
        public double Rotation { get; set; }
        public double Width { get; set; }
        public double Cone { get; set; }
        public double Depth { get; set; }
        public double CrossMeas { get; set; }
        public double MiddlePlane { get; set; }
    }

    /// <summary>A dovetail mortise read from the dovetail family's CNC parameters.</summary>
    public class DovtailMortise : ICut
    {
        public double DistanceFromStart { get; set; }
        public CutPosition Position { get; set; }
        public int ReferenceSide { get; set; }
        public double Offset { get; set; }
        public double AddDepth { get; set; }
        public double Rotation { get; set; }
        public double Width { get; set; }
        public double Cone { get; set; }
        public double Depth { get; set; }
        public double MiddlePlane { get; set; }
        public string SplinterFree { get; set; }
        public ReferenceEnumerationType ReferenceEdge { get; set; }
    }
}
