using Autodesk.Revit.DB;
using RalveDex.GeometryAnalyzer.Enums;
using RalveDex.GeometryAnalyzer.GeometryParsers.BeamParsers.Interfaces;
using RalveDex.GeometryAnalyzer.Models;
using System;
using System.Collections.Generic;
using System.Linq;

namespace RalveDex.GeometryAnalyzer.GeometryParsers.Cuts.CutsRecognizer
{
    /// <summary>
    /// Predicates that tell a cut's kind from its faces: how many, whether planar, whether they leave a
    /// closed loop on the main face, whether one is a bottom (facing as the main face), whether the cut
    /// reaches an end of the beam, and how the edges between cut faces (ridges) lie to the beam's axis.
    /// </summary>
    public static class CutsRecognizeUtils
    {
        public static bool IsPosibleRoundOpening(IParsedBeam beam, CutInfo cut) =>
            cut.MainFace != null && CutInfo.DefinePosibleOpeningCutTypeByFaces(cut) == CutType.RoundOpening;

        /// <summary>Planar walls closing a loop on a long side, with no bottom: through the beam.</summary>
        public static bool IsPosibleRectangularOpening(IParsedBeam beam, CutInfo cut) =>
            !End(beam, cut) && CutInfo.DefinePosibleOpeningCutTypeByFaces(cut) == CutType.RectangularOpening && Closed(cut) && !HasBottom(cut);

        /// <summary>A pocket with a bottom and at least two walls, open on a side or, as a cross lap, on two.</summary>
        public static bool IsPosibleHousingCutTypeByFaces(IParsedBeam beam, CutInfo cut) =>
            !End(beam, cut) && Planar(cut) && HasBottom(cut) && !Closed(cut) && cut.CutFaces.Count >= 3;

        /// <summary>A closed pocket with a bottom.</summary>
        public static bool IsPosibleMortise(IParsedBeam beam, CutInfo cut) =>
            !End(beam, cut) && Planar(cut) && HasBottom(cut) && Closed(cut);

        /// <summary>Two planes meeting in a ridge at an end, both slanting to the axis.</summary>
        public static bool IsPossibleVEndCut(IParsedBeam beam, CutInfo cut) =>
            End(beam, cut) && Planar(cut) && cut.CutFaces.Count == 2 && Ridges(cut).Count == 1
            && cut.CutFaces.All(f => !Square(f.Normal, Axis(beam)) && !Along(f.Normal, Axis(beam)));

        /// <summary>Two planes at an end, one square to the axis and one along it: a step.</summary>
        public static bool IsPosibleCutoutOnEndWup(IParsedBeam beam, CutInfo cut) =>
            End(beam, cut) && Planar(cut) && cut.CutFaces.Count == 2
            && cut.CutFaces.Count(f => Along(f.Normal, Axis(beam))) == 1 && cut.CutFaces.Count(f => Square(f.Normal, Axis(beam))) == 1;

        /// <summary>Three planes at an end: two walls facing each other and a slot bottom between them.</summary>
        public static bool IsPosibleRotatedAndBeveldFrontSlotOnEndCutTypeByFaces(IParsedBeam beam, CutInfo cut)
        {
            if (!End(beam, cut) || !Planar(cut) || cut.CutFaces.Count != 3) return false;
            var walls = cut.CutFaces.Where(a => cut.CutFaces.Any(b => a.Normal.IsAlmostEqualTo(b.Normal.Negate(), 1e-6))).ToList();
            return walls.Count == 2 && !Along(cut.CutFaces.Except(walls).First().Normal, walls[0].Normal);
        }

        /// <summary>Two planes whose ridge is skewed to the axis, one of them square to the main face.</summary>
        public static bool IsPossibleOneSidedBirdMouthHipValleyCut(IParsedBeam beam, CutInfo cut) =>
            TwoWithRidge(beam, cut) && Skewed(Ridges(cut)[0], Axis(beam)) && cut.CutFaces.Count(f => Square(f.Normal, cut.MainFace.Normal)) == 1;

        /// <summary>Two planes whose ridge is skewed to the axis, neither square to the main face.</summary>
        public static bool IsPosibleRotatedSeatCut(IParsedBeam beam, CutInfo cut) =>
            TwoWithRidge(beam, cut) && Skewed(Ridges(cut)[0], Axis(beam)) && cut.CutFaces.All(f => !Square(f.Normal, cut.MainFace.Normal));

        /// <summary>Two planes whose ridge runs straight across the main face.</summary>
        public static bool IsPosibleLapOrBirdCutTypeByFaces(IParsedBeam beam, CutInfo cut) =>
            TwoWithRidge(beam, cut) && Square(Ridges(cut)[0], Axis(beam)) && Square(Ridges(cut)[0], cut.MainFace.Normal);

        /// <summary>Two planes whose ridge is square to the axis but runs across the section aslant: a notch on an arris.</summary>
        public static bool IsPossibleBirdMouthOnEdge(IParsedBeam beam, CutInfo cut) =>
            TwoWithRidge(beam, cut) && Square(Ridges(cut)[0], Axis(beam)) && Skewed(Ridges(cut)[0], cut.MainFace.Normal);

        public static bool IsPossibleTwoBirdCuts(IParsedBeam beam, CutInfo cut) =>
            (cut.CutFaces.Count == 3 || cut.CutFaces.Count == 4) && SeveralBirdCuts(beam, cut);

        public static bool IsPossibleSeveralBirdCuts(IParsedBeam beam, CutInfo cut) => cut.CutFaces.Count > 4 && SeveralBirdCuts(beam, cut);

        /// <summary>A cut with curved faces that is no round opening.</summary>
        public static bool IsPosibleProfileOpening(IParsedBeam beam, CutInfo cut) =>
            cut.MainFace != null && cut.CutFaces.Any(f => !(f.F is PlanarFace)) && CutInfo.DefinePosibleOpeningCutTypeByFaces(cut) != CutType.RoundOpening;

        static bool SeveralBirdCuts(IParsedBeam beam, CutInfo cut)
        {
            if (End(beam, cut) || !Planar(cut) || cut.MainFace == null || HasBottom(cut)) return false;
            var ridges = Ridges(cut);
            return ridges.Count >= 2 && ridges.All(r => Square(r, Axis(beam)) && Square(r, cut.MainFace.Normal));
        }

        static bool TwoWithRidge(IParsedBeam beam, CutInfo cut) =>
            !End(beam, cut) && Planar(cut) && cut.MainFace != null && cut.CutFaces.Count == 2 && Ridges(cut).Count == 1;

        static XYZ Axis(IParsedBeam beam) => beam.BP.Right.Normal;
        static bool End(IParsedBeam beam, CutInfo cut) => CutParsingHelperUtils.TouchesEnd(beam, cut);
        static bool Planar(CutInfo cut) => cut.CutFaces.Count > 0 && cut.CutFaces.All(f => f.F is PlanarFace);
        static bool Closed(CutInfo cut) => cut.MainFace != null && FaceInfo.IsClosedLoopOnMainFace(cut.MainFace, cut.CutFaces);
        static bool HasBottom(CutInfo cut) => cut.MainFace?.Normal != null && cut.CutFaces.Any(f => f.Normal != null && f.Normal.IsAlmostEqualTo(cut.MainFace.Normal, 1e-6));
        static bool Square(XYZ a, XYZ b) => Math.Abs(a.Normalize().DotProduct(b)) < 1e-6;
        static bool Along(XYZ a, XYZ b) => Math.Abs(Math.Abs(a.Normalize().DotProduct(b.Normalize())) - 1) < 1e-6;
        static bool Skewed(XYZ a, XYZ b) => !Square(a, b) && !Along(a, b);

        /// <summary>Directions of the edges shared by two cut faces.</summary>
        static List<XYZ> Ridges(CutInfo cut)
        {
            var ridges = new List<XYZ>();
            for (int i = 0; i < cut.CutFaces.Count; i++)
                for (int j = i + 1; j < cut.CutFaces.Count; j++)
                    foreach (var e in cut.CutFaces[i].Edges.Where(e => cut.CutFaces[j].Edges.Any(x => FaceInfo.AreEdgesEqual(e, x))))
                        ridges.Add((e.AsCurve().GetEndPoint(1) - e.AsCurve().GetEndPoint(0)).Normalize());
            return ridges;
        }
    }
}
