using Autodesk.Revit.DB;
using RalveDex.GeometryAnalyzer.GeometryParsers.BeamParsers.Interfaces;
using RalveDex.GeometryAnalyzer.ValueObjects;
using System.Collections.Generic;

namespace RalveDex.GeometryAnalyzer.Models
{
    public class ParsedBeam : IParsedBeam
    {
        public FamilyInstance Beam { get; set; }
        public Curve LC_by_Solids { get; set; }
        public BoundingPlanes BP { get; set; }
        public BoundingFaces BF { get; set; }
        public List<FaceInfo> Faces { get; set; } = new List<FaceInfo>();
        public List<IParsedBeam> ConnectedBeams { get; set; } = new List<IParsedBeam>();
        public List<CutInfo> Cuts { get; set; } = new List<CutInfo>();
        public List<MarkingInfo> Markings { get; set; } = new List<MarkingInfo>();
    }
}
