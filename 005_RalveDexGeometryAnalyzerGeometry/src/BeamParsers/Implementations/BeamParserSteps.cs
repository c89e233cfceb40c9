using Autodesk.Revit.DB;
using RalveDex.Geometry;
using RalveDex.GeometryAnalyzer.Enums;
using RalveDex.GeometryAnalyzer.GeometryParsers.BeamParsers.Interfaces;
using RalveDex.GeometryAnalyzer.GeometryParsers.Cuts;
using RalveDex.GeometryAnalyzer.Models;
using RalveDex.GeometryAnalyzer.Utils;
using RalveDex.GeometryAnalyzer.ValueObjects;
using System;
using System.Collections.Generic;
using System.Linq;

namespace RalveDex.GeometryAnalyzer.GeometryParsers.BeamParsers.Implementations
{
    /// <summary>
    /// The frame of the beam's location line (moved by the transform when given): Up is the vertical
    /// turned square to the line (the facing direction for a vertical member).
    /// </summary>
    public class BeamPositionVectorsCalculator : IPositionVectorsCalculator
    {
        public PositionVectors Calculate(FamilyInstance beam, Transform t)
        {
            var line = (beam?.Location as LocationCurve)?.Curve as Line;
            if (line == null) return null;
            if (t != null) line = (Line)line.CreateTransformed(t);
            var d = line.Direction;
            var up = XYZ.BasisZ - d * d.Z;
            if (up.IsZeroLength()) up = t == null ? beam.FacingOrientation : t.OfVector(beam.FacingOrientation);
            up = up.Normalize();
            return new PositionVectors { Axis = line, Direction = d, Up = up, Front = d.CrossProduct(up) };
        }
    }

    /// <summary>
    /// The solids of the beam's geometry as the model shows them, that is after joins and cuts, moved by the transform when given.
    /// </summary>
    public class JoinedSolidExtractor : ISolidExtractor
    {
        public List<Solid> ExtractSolids(FamilyInstance beam, Transform t)
        {
            var geometry = beam.get_Geometry(new Options());
            if (geometry == null) return new List<Solid>();
            var solids = geometry.OfType<Solid>().Where(s => s.Faces.Size > 0).ToList();
            return t == null ? solids : solids.Select(s => SolidUtils.CreateTransformed(s, t)).ToList();
        }
    }

    /// <summary>Every face of the (joined) solids, each with a new id.</summary>
    public class FaceInfoCollectorWithJoinedFacesCollector : IFaceCollector<FaceInfo, List<Solid>>
    {
        public List<FaceInfo> CollectFaces(List<Solid> element) =>
            element.SelectMany(s => s.Faces.Cast<Face>()).Select(f => new FaceInfo { GUID = Guid.NewGuid().ToString(), F = f }).ToList();
    }

    public class BoundingPlanesParser : IBoundingPlanesParser
    {
        public BoundingPlanes Parse(PositionVectors vectors, List<FaceInfo> faces) =>
            new BoundingPlanes(vectors, EdgeUtils.GetPoints(faces.SelectMany(f => f.Edges).ToList()));
    }

    public class BoundingFacesParser : IBoundingFacesParser
    {
        public BoundingFaces Parse(BoundingPlanes planes, List<FaceInfo> faces) => new BoundingFaces
        {
            AllBoundingFaces = faces.FindAll(f => planes.AllPlanes.Any(p => FaceInfo.IsOnPlane(f, p, false))),
            LeftFaces = faces.FindAll(f => FaceInfo.IsOnPlane(f, planes.Left, false)),
            RightFaces = faces.FindAll(f => FaceInfo.IsOnPlane(f, planes.Right, false)),
        };
    }

    /// <summary>
    /// Groups the faces that are no bounding faces into cuts (faces sharing an edge are one cut). The main
    /// face, giving the position, is the face the cut is made from: of the bounding faces sharing edges with
    /// the cut, the one turned most as the cut faces together turn (the side the cut opens to), then the one
    /// sharing most edges (as for a drilling through, whose faces turn no way). The first type:
    /// a dovetail element's cut is a tenon where it reaches an end, else a mortise; a single plane square
    /// to the sides is an along-side cut, any other single plane a start or end cut.
    /// </summary>
    public class CutsPrecollector : ICutsPrecollector
    {
        public List<CutInfo> CollectCuts(IParsedBeam beam)
        {
            var rest = beam.Faces.FindAll(f => !beam.BF.AllBoundingFaces.Any(b => b.GUID == f.GUID));
            var cuts = new List<CutInfo>();
            while (rest.Count > 0)
            {
                var group = new List<FaceInfo> { rest[0] };
                rest.RemoveAt(0);
                for (int i = 0; i < group.Count; i++)
                {
                    var joined = rest.FindAll(f => f.SharesEdgeWith(group[i]));
                    group.AddRange(joined);
                    rest.RemoveAll(joined.Contains);
                }
                cuts.Add(CreateCut(beam, group));
            }
            return cuts;
        }

        static CutInfo CreateCut(IParsedBeam beam, List<FaceInfo> group)
        {
            var cut = new CutInfo { CutFaces = group };
            var opening = group.Where(f => f.Normal != null).Aggregate(XYZ.Zero, (s, f) => s + f.Normal);
            cut.MainFace = beam.BF.AllBoundingFaces.Select(b => new { b, n = FaceInfo.ExtractEagesOnFace(b, group).Count })
                .Where(x => x.n > 0).OrderBy(x => opening.IsZeroLength() ? 0 : Math.Round(x.b.Normal.AngleTo(opening), 6))
                .ThenByDescending(x => x.n).FirstOrDefault()?.b;
            var centre = EdgeUtils.GetPoints(group.SelectMany(f => f.Edges).ToList()).GetMeanPoint();
            cut.Position = beam.BP.FindPositionByNormal(cut.MainFace?.Normal ?? beam.BP.FindNearestPlaneToPoint(centre).Normal);
            cut.CuttingElement = group.SelectMany(f => beam.Beam.GetGeneratingElementIds(f.F)).Where(id => id != beam.Beam.Id)
                .Select(id => beam.Beam.Document?.GetElement(id)).FirstOrDefault(e => e != null);

            if (ElementFilteringUtils.IsDovtailElement(cut.CuttingElement as FamilyInstance))
                cut.Type = CutParsingHelperUtils.TouchesEnd(beam, cut) ? CutType.DovtailTenon : CutType.DovtailMortise;
            else if (group.Count == 1 && group[0].Normal != null)
            {
                if (Math.Abs(group[0].Normal.DotProduct(beam.BP.Right.Normal)) < 1e-6)
                    cut.Type = CutType.AlongSideCut;
                else
                {
                    bool start = beam.BP.Left.Origin.DistanceTo(centre) < beam.BP.Right.Origin.DistanceTo(centre);
                    cut.Type = start ? CutType.StartCut : CutType.EndCut;
                    cut.Position = start ? CutPosition.Left : CutPosition.Right;
                }
            }
            return cut;
        }
    }
}
