using RalveDex.GeometryAnalyzer.Models;
using System.Collections.Generic;

namespace RalveDex.GeometryAnalyzer.ValueObjects
{
    /// <summary>The faces lying in the bounding planes; Left and Right are those on the start and end.</summary>
    public class BoundingFaces
    {
        public List<FaceInfo> AllBoundingFaces { get; set; } = new List<FaceInfo>();
        public List<FaceInfo> LeftFaces { get; set; } = new List<FaceInfo>();
        public List<FaceInfo> RightFaces { get; set; } = new List<FaceInfo>();
    }
}
