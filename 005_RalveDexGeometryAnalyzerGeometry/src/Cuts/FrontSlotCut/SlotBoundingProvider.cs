using Autodesk.Revit.DB;
using RalveDex.ElementExtentions;
using RalveDex.Geometry;
using RalveDex.GeometryAnalyzer.GeometryParsers.BeamParsers.Interfaces;
using RalveDex.GeometryAnalyzer.Models;
using System.Collections.Generic;
using System.Linq;

namespace RalveDex.GeometryAnalyzer.GeometryParsers.Cuts.FrontSlotCut
{
    public class SlotBoundingProviderArgs
    {
        public IParsedBeam BeamM { get; set; }
        public CutInfo Cut { get; set; }
    }

    public interface ISlotCutBoundingProvider
    {
        SlotCutBoundingInfo Provide(SlotBoundingProviderArgs args);
    }

    /// <summary>The beam planes a slot is measured from.</summary>
    public class SlotBoundingMainInfo
    {
        /// <summary>Cut position plane: the long side the slot is entered from.</summary>
        public Plane CPP { get; set; }
        /// <summary>Left and right side planes of the beam for that side.</summary>
        public Plane LSP { get; set; }
        public Plane RSP { get; set; }
        /// <summary>Plane of the slot's left wall.</summary>
        public Plane LSFP { get; set; }
        /// <summary>The end plane the slot opens on.</summary>
        public Plane ESP { get; set; }
        public CutPosition EndCutPosition { get; set; }
    }

    /// <summary>
    /// Where the slot's left wall meets the cut position plane (Cplsp at the slot bottom, Cplep at the end)
    /// and the plane across (Ocplsp, Ocplep), with the end points on the end plane and the slot's lines on it.
    /// </summary>
    public class FacesPlanesIntersectionsInfo
    {
        public Line LfcplToEnd { get; set; }
        public XYZ Cplsp { get; set; }
        public XYZ Cplep { get; set; }
        public XYZ Ocplsp { get; set; }
        public XYZ Ocplep { get; set; }
        public XYZ CplepOnEnd { get; set; }
        public XYZ OcplepOnEnd { get; set; }
        public IEnumerable<Curve> LinesToEndSide { get; set; }
    }

    public class SlotCutBoundingInfo
    {
        public Plane BottomPlane { get; set; }
        public Plane LeftPlane { get; set; }
        public Plane RightPlane { get; set; }
        public Plane EndPlane { get; set; }
        public Curve CenterLine { get; set; }
        public Curve BottomLeft { get; set; }
        public XYZ CutDirToEndSidePlane { get; set; }
        public SlotBoundingMainInfo SlotBoundigMainInfo { get; set; }
        public FacesPlanesIntersectionsInfo FacesPlanesInterectiosnInfo { get; set; }
    }

    /// <summary>
    /// Reads a slot in a beam end from its three faces (two walls facing each other and the slot bottom):
    /// null when the cut is no such slot.
    /// </summary>
    public class SlotBoundingProvider : ISlotCutBoundingProvider
    {
        private DocumentContainer _docH;

        public SlotBoundingProvider(DocumentContainer docH)
        {
            _docH = docH;
        }

        public SlotCutBoundingInfo Provide(SlotBoundingProviderArgs args)
        {
            var beam = args.BeamM;
            var faces = args.Cut.CutFaces;
            if (faces.Count != 3 || faces.Any(f => f.Normal == null)) return null;
            var walls = faces.Where(a => faces.Any(b => a.Normal.IsAlmostEqualTo(b.Normal.Negate(), 1e-6))).ToList();
            if (walls.Count != 2) return null;
            var bottom = faces.Except(walls).First();
            // the end the slot opens on lies ahead of its bottom face
            bool onRight = bottom.Normal.DotProduct(beam.BP.Right.Normal) > 0;
            var esp = onRight ? beam.BP.Right : beam.BP.Left;
            var cpp = beam.BP.GetBoundingPlaneByPosition(args.Cut.Position);
            if (cpp == null || !beam.BP.SidePlanes.Contains(cpp) || System.Math.Abs(cpp.Normal.DotProduct(walls[0].Normal)) > 1e-6)
                cpp = beam.BP.SidePlanes.FirstOrDefault(p => System.Math.Abs(p.Normal.DotProduct(walls[0].Normal)) < 1e-6);
            if (cpp == null) return null;
            CutPosition oposite = CutPosition.None;
            var ocpp = CutParsingHelperUtils.GetOpositePlane(beam, beam.BP.FindPositionByNormal(cpp.Normal), ref oposite);
            Plane lsp = null, rsp = null;
            beam.BP.FindLeftRightSidePlanesForCutPossition(cpp, ref lsp, ref rsp);

            Plane PlaneOf(FaceInfo f) => Plane.CreateByNormalAndOrigin(f.Normal, ((PlanarFace)f.F).Origin);
            // the left wall is the one nearer the left side plane
            var ordered = walls.OrderBy(w => CutParsingHelperUtils.DistanceFromStart(((PlanarFace)w.F).Origin, lsp)).ToList();
            Plane left = PlaneOf(ordered[0]), right = PlaneOf(ordered[1]), slotBottom = PlaneOf(bottom);

            XYZ cplsp = Meet(left, cpp, slotBottom), cplep = Meet(left, cpp, esp);
            XYZ ocplsp = Meet(left, ocpp, slotBottom), ocplep = Meet(left, ocpp, esp);
            XYZ rcplsp = Meet(right, cpp, slotBottom), rcplep = Meet(right, cpp, esp), rocplep = Meet(right, ocpp, esp);
            return new SlotCutBoundingInfo
            {
                BottomPlane = ocpp,
                LeftPlane = left,
                RightPlane = right,
                EndPlane = esp,
                CenterLine = LineUtils.NewLineBound(PointUtils.GetMiddlePoint(cplsp, rcplsp), PointUtils.GetMiddlePoint(cplep, rcplep)),
                BottomLeft = LineUtils.NewLineBound(ocplep, ocplsp),
                CutDirToEndSidePlane = VectorUtils.GetVector(cplsp, cplep),
                SlotBoundigMainInfo = new SlotBoundingMainInfo { CPP = cpp, LSP = lsp, RSP = rsp, LSFP = left, ESP = esp, EndCutPosition = onRight ? CutPosition.Right : CutPosition.Left },
                FacesPlanesInterectiosnInfo = new FacesPlanesIntersectionsInfo
                {
                    LfcplToEnd = LineUtils.NewLineBound(cplsp, cplep),
                    Cplsp = cplsp, Cplep = cplep, Ocplsp = ocplsp, Ocplep = ocplep,
                    CplepOnEnd = cplep, OcplepOnEnd = ocplep,
                    LinesToEndSide = new List<Curve> { LineUtils.NewLineBound(cplep, ocplep), LineUtils.NewLineBound(rcplep, rocplep) },
                },
            };
        }

        /// <summary>The point common to three planes.</summary>
        static XYZ Meet(Plane a, Plane b, Plane c)
        {
            double da = a.Normal.DotProduct(a.Origin), db = b.Normal.DotProduct(b.Origin), dc = c.Normal.DotProduct(c.Origin);
            return (b.Normal.CrossProduct(c.Normal) * da + c.Normal.CrossProduct(a.Normal) * db + a.Normal.CrossProduct(b.Normal) * dc)
                / a.Normal.DotProduct(b.Normal.CrossProduct(c.Normal));
        }
    }
}
