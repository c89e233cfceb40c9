using Autodesk.Revit.DB;
using RalveDex.GeometryAnalyzer.Models;
using RalveDex.GeometryAnalyzer.ValueObjects;
using System.Collections.Generic;

namespace RalveDex.GeometryAnalyzer.GeometryParsers.BeamParsers.Interfaces
{
    /// <summary>
    /// A beam read by an IBeamParser: its centre line, bounding planes and faces, all faces, the beams
    /// joined to it, the cuts found on it and the markings where joined beams meet it.
    /// </summary>
    public interface IParsedBeam
    {
        FamilyInstance Beam { get; }
        Curve LC_by_Solids { get; }
        BoundingPlanes BP { get; }
        BoundingFaces BF { get; }
        List<FaceInfo> Faces { get; }
        List<IParsedBeam> ConnectedBeams { get; }
        List<CutInfo> Cuts { get; }
        List<MarkingInfo> Markings { get; }
    }
}
