using Autodesk.Revit.DB;
using RalveDex.Geometry;
using RalveDex.Geometry.Extensions;
using RalveDex.GeometryAnalyzer.Enums;
using RalveDex.GeometryAnalyzer.GeometryParsers.BeamParsers.Interfaces;
using RalveDex.GeometryAnalyzer.GeometryParsers.Cuts.CutTypes;
using RalveDex.GeometryAnalyzer.Models;
using System;
using System.Collections.Generic;
using System.Linq;

namespace RalveDex.GeometryAnalyzer.GeometryParsers.Cuts
{
    /// <summary>
    /// A parser giving one operation of its type measured on the cut's position plane (see
    /// CutParsingHelperUtils.MeasureOperation); the first planar cut face is the reference for the angles.
    /// Any fault gives an empty list.
    /// </summary>
    public abstract class MeasuredCutParser : ICutParser
    {
        protected abstract CutType Type(CutInfo cut);

        protected virtual CutPosition Position(IParsedBeam beam, CutInfo cut) => cut.Position;

        protected virtual FaceInfo ReferenceFace(IParsedBeam beam, CutInfo cut) => cut.CutFaces.FirstOrDefault(f => f.Normal != null);

        protected virtual MachineOperation Measure(IParsedBeam beam, CutInfo cut) =>
            CutParsingHelperUtils.MeasureOperation(beam, cut, Type(cut), Position(beam, cut), ReferenceFace(beam, cut));

        public virtual List<ICut> Calculate(IParsedBeam beam, CutInfo cut)
        {
            try
            {
                var op = Measure(beam, cut);
                if (op != null) return new List<ICut> { op };
            }
            catch
            { }
            return new List<ICut>();
        }
    }

    /// <summary>Start and end cuts keep their pre-collected type.</summary>
    public class CleanCutParserHundegger : MeasuredCutParser { protected override CutType Type(CutInfo cut) => cut.Type; }
    public class CleanCutParserWUP : MeasuredCutParser { protected override CutType Type(CutInfo cut) => cut.Type; }

    public class AlongSideCutParser : MeasuredCutParser { protected override CutType Type(CutInfo cut) => CutType.AlongSideCut; }
    public class AlongSideCutParserWUP : MeasuredCutParser { protected override CutType Type(CutInfo cut) => CutType.AlongSideCut; }

    public class HousingCutParserBTL : MeasuredCutParser { protected override CutType Type(CutInfo cut) => CutType.Housing; }
    public class HousingCutParserHundegger : MeasuredCutParser { protected override CutType Type(CutInfo cut) => CutType.Housing; }

    public class MortiseCutParserBTL : MeasuredCutParser { protected override CutType Type(CutInfo cut) => CutType.Mortise; }
    public class MortiseCutParserHundegger : MeasuredCutParser { protected override CutType Type(CutInfo cut) => CutType.Mortise; }

    public class VCutParserFrontBackBTLX : MeasuredCutParser { protected override CutType Type(CutInfo cut) => CutType.VCut; }
    public class VCutParserFrontBackHundegger : MeasuredCutParser { protected override CutType Type(CutInfo cut) => CutType.VCut; }
    public class VCutParserFrontBackWup : MeasuredCutParser { protected override CutType Type(CutInfo cut) => CutType.VCut; }

    public class RectCutoutOnEndParserWup : MeasuredCutParser { protected override CutType Type(CutInfo cut) => CutType.RectangularCutout; }

    public class SeatCutParserHundegger : MeasuredCutParser { protected override CutType Type(CutInfo cut) => CutType.SeatCut; }
    public class SeatCutParserWup : MeasuredCutParser { protected override CutType Type(CutInfo cut) => CutType.SeatCut; }
    public class RotatedSeatCutParserHundegger : MeasuredCutParser { protected override CutType Type(CutInfo cut) => CutType.SeatCut; }

    public class HipValleyOneSideBirdMouthCutHundegger : MeasuredCutParser { protected override CutType Type(CutInfo cut) => CutType.HipValleyBirdMouth; }

    public class HipValleyBirdMouthCutHundegger : MeasuredCutParser
    {
        protected override CutType Type(CutInfo cut) => CutType.HipValleyBirdMouth;

        /// <summary>Three or more planes away from the ends, with at least two ridges skewed to the axis.</summary>
        public static bool BirdMouthHipValleyPossible(IParsedBeam beam, CutInfo cut)
        {
            if (cut.CutFaces.Count < 3 || cut.CutFaces.Any(f => f.Normal == null) || CutParsingHelperUtils.TouchesEnd(beam, cut)) return false;
            var axis = beam.BP.Right.Normal;
            int skewed = 0;
            for (int i = 0; i < cut.CutFaces.Count; i++)
                for (int j = i + 1; j < cut.CutFaces.Count; j++)
                    skewed += cut.CutFaces[i].Edges.Count(e =>
                    {
                        var along = Math.Abs(CurveExtensions.Direction(e.AsCurve()).DotProduct(axis));
                        return along > 1e-6 && along < 1 - 1e-6 && cut.CutFaces[j].Edges.Any(x => FaceInfo.AreEdgesEqual(e, x));
                    });
            return skewed >= 2;
        }
    }

    /// <summary>
    /// A bird's mouth; with CorrectPosition (the default) it is measured on the long side its faces
    /// turn to, else on the pre-collected position.
    /// </summary>
    public abstract class BirdMouthCutParser : MeasuredCutParser
    {
        public bool CorrectPosition { get; set; } = true;

        protected override CutType Type(CutInfo cut) => CutType.BirdMouth;

        protected override CutPosition Position(IParsedBeam beam, CutInfo cut)
        {
            if (!CorrectPosition) return cut.Position;
            var sum = cut.CutFaces.Where(f => f.Normal != null).Aggregate(XYZ.Zero, (s, f) => s + f.Normal);
            var plane = beam.BP.FindSidePlaneBySmallestAngleToDir(sum);
            return plane == null ? cut.Position : beam.BP.FindPositionByNormal(plane.Normal);
        }
    }

    public class BirdMouthCutBTLx : BirdMouthCutParser { }
    public class BirdMouthCutHundegger : BirdMouthCutParser { }
    public class BirdMouthCutWUP : BirdMouthCutParser { }

    /// <summary>Openings: the loop on the main face is kept; a cut with a bottom is a hole, else an opening.</summary>
    public class RectHoleCutParserBTL : MeasuredCutParser
    {
        protected override CutType Type(CutInfo cut) =>
            cut.CutFaces.Any(f => f.Normal != null && cut.MainFace?.Normal != null && f.Normal.IsAlmostEqualTo(cut.MainFace.Normal, 1e-6)) ? CutType.RectangularHole : CutType.RectangularOpening;

        protected override FaceInfo ReferenceFace(IParsedBeam beam, CutInfo cut) => null;

        protected override MachineOperation Measure(IParsedBeam beam, CutInfo cut)
        {
            var op = base.Measure(beam, cut);
            if (op != null) op.CutEdgesOnCutPositionFace = CurveUtils.GetContiguosCurves(op.CutEdgesOnCutPositionFace);
            return op;
        }
    }

    public class RectHoleCutParserWUP : RectHoleCutParserBTL { }

    /// <summary>As the BTL opening, with Angle the turn of the opening's first edge from the axis on its face.</summary>
    public class RectHoleCutParserHundeggerWithAngle : RectHoleCutParserBTL
    {
        protected override MachineOperation Measure(IParsedBeam beam, CutInfo cut)
        {
            var op = base.Measure(beam, cut);
            if (op != null && op.CutEdgesOnCutPositionFace.Count > 0)
                op.Angle = CutParsingHelperUtils.Fold(AngleUtils.GetAngleOnPlane(beam.BP.Right.Normal, CurveExtensions.Direction(op.CutEdgesOnCutPositionFace[0]), op.CutPositionPlane.Normal));
            return op;
        }
    }

    /// <summary>
    /// A drilling read from its cylindrical face on any side: entered where the cylinder's axis meets the
    /// position plane, a hole when a planar bottom closes it, Angle the axis' slant from the plane's normal.
    /// </summary>
    public class RoundCutParserGeneral : MeasuredCutParser
    {
        protected override CutType Type(CutInfo cut) => cut.CutFaces.Any(f => f.F is PlanarFace) ? CutType.RoundHole : CutType.RoundOpening;

        protected override FaceInfo ReferenceFace(IParsedBeam beam, CutInfo cut) => null;

        protected override MachineOperation Measure(IParsedBeam beam, CutInfo cut)
        {
            var cylinder = cut.CutFaces.Select(f => f.F).OfType<CylindricalFace>().FirstOrDefault();
            var plane = beam.BP.GetBoundingPlaneByPosition(cut.Position);
            if (cylinder == null || plane == null) return null;
            var entry = IntersectionUtils.CurvePlaneIntersection(Line.CreateUnbound(cylinder.Origin, cylinder.Axis), plane, true);
            if (entry == null) return null;
            var op = CutParsingHelperUtils.MeasureOperation(beam, cut, Type(cut), cut.Position, null, entry);
            op.DepthPoint = entry - plane.Normal * op.Depth;
            op.Radius = cylinder.get_Radius(0).GetLength();
            op.Diameter = op.Radius * 2;
            op.Angle = CutParsingHelperUtils.Fold(cylinder.Axis.AngleTo(plane.Normal));
            return op;
        }
    }

    /// <summary>Round cuts on the long sides as RoundCutParserHundegger reads them, and on the ends (left, right) as RoundCutParserGeneral.</summary>
    public class RoundCutParserHundeggerWithLeftRight : ICutParser
    {
        public List<ICut> Calculate(IParsedBeam beam, CutInfo cut) =>
            cut.Position == CutPosition.Left || cut.Position == CutPosition.Right
                ? new RoundCutParserGeneral().Calculate(beam, cut)
                : new RoundCutParserHundegger().Calculate(beam, cut);
    }

    /// <summary>Ways to pick the face a seat cut is measured by.</summary>
    public static class GeneralSeatCutParser
    {
        /// <summary>Of the largest group of planar faces facing one way, the one nearest the plane.</summary>
        public static FaceInfo CenterFaceByGrouping(List<FaceInfo> faces, Plane plane) =>
            faces.Where(f => f.Normal != null)
                .GroupBy(f => faces.First(g => g.Normal != null && g.Normal.IsAlmostEqualTo(f.Normal, 1e-6)))
                .OrderByDescending(g => g.Count()).FirstOrDefault()?
                .OrderBy(f => CutParsingHelperUtils.DistanceFromStart(((PlanarFace)f.F).Origin, plane)).First();

        /// <summary>The planar face standing square to the plane, null when none does.</summary>
        public static FaceInfo CenterFaceByPerpendcularFace(List<FaceInfo> faces, Plane plane) =>
            faces.FirstOrDefault(f => f.Normal != null && Math.Abs(f.Normal.DotProduct(plane.Normal)) < 1e-6);
    }

    /// <summary>One seat cut for every cut face lying parallel to a long side of the beam, measured on that side.</summary>
    public class GeneralSeveralSimpleSeatCutsParser : ICutParser
    {
        public List<ICut> Calculate(IParsedBeam beam, CutInfo cut)
        {
            var cuts = new List<ICut>();
            foreach (var face in cut.CutFaces.Where(f => f.Normal != null))
            {
                var side = beam.BP.SidePlanes.FirstOrDefault(p => p.Normal.IsAlmostEqualTo(face.Normal, 1e-6));
                if (side == null) continue;
                var single = new CutInfo { Type = CutType.SeatCut, MainFace = cut.MainFace, CutFaces = new List<FaceInfo> { face }, CuttingElement = cut.CuttingElement, Position = beam.BP.FindPositionByNormal(side.Normal) };
                var op = CutParsingHelperUtils.MeasureOperation(beam, single, CutType.SeatCut, single.Position, face);
                if (op != null) cuts.Add(op);
            }
            return cuts;
        }
    }

    /// <summary>A seat cut measured by the face the given rule picks, or split into simple seat cuts.</summary>
    public class SeatCutParserBTL : MeasuredCutParser
    {
        readonly Func<List<FaceInfo>, Plane, FaceInfo> _centerFace;
        readonly GeneralSeveralSimpleSeatCutsParser _several;

        public SeatCutParserBTL(Func<List<FaceInfo>, Plane, FaceInfo> centerFace) { _centerFace = centerFace; }

        public SeatCutParserBTL(GeneralSeveralSimpleSeatCutsParser several) { _several = several; }

        protected override CutType Type(CutInfo cut) => CutType.SeatCut;

        protected override FaceInfo ReferenceFace(IParsedBeam beam, CutInfo cut) =>
            _centerFace(cut.CutFaces, beam.BP.GetBoundingPlaneByPosition(cut.Position));

        public override List<ICut> Calculate(IParsedBeam beam, CutInfo cut) =>
            _several != null ? _several.Calculate(beam, cut) : base.Calculate(beam, cut);
    }
}
