/*
 * Tests the geometry analyzer on beams from Part005Beams: the parsed beam's axis, bounding planes,
 * faces and cuts; the markings left where joined beams meet; the chains of cut parsers that turn
 * cuts into machine operations; and the filter that picks out dovetail elements. Most tests parse
 * one beam with BeamParserHundeggerProvider and pass the result to a chain from one of the factory
 * methods. They then check the single result against the numbers the beam was built from. Each
 * test makes its own Document, so no geometry is shared between tests.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using RalveDex.Common.UI.Utils;
using RalveDex.ElementExtentions;
using RalveDex.GeometryAnalyzer.Enums;
using RalveDex.GeometryAnalyzer.GeometryParsers.BeamParsers;
using RalveDex.GeometryAnalyzer.GeometryParsers.BeamParsers.Implementations;
using RalveDex.GeometryAnalyzer.GeometryParsers.BeamParsers.Interfaces;
using RalveDex.GeometryAnalyzer.GeometryParsers.Cuts;
using RalveDex.GeometryAnalyzer.GeometryParsers.Cuts.CutsParser;
using RalveDex.GeometryAnalyzer.GeometryParsers.Cuts.CutsRecognizer;
using RalveDex.GeometryAnalyzer.GeometryParsers.Cuts.CutTypes;
using RalveDex.GeometryAnalyzer.GeometryParsers.Cuts.FrontSlotCut;
using RalveDex.GeometryAnalyzer.Models;
using RalveDex.GeometryAnalyzer.Utils;
using Xunit;
using static Tests.Part005Beams;
using NewWup = RalveDex.GeometryAnalyzer.GeometryParsers.Cuts.Parsers.MachineCutsParsers.WupCutsParser;

namespace Tests
{
    public class GeometryAnalyzerBeamParserTests
    {
        /// <summary>
        /// Construct builds the parser, and Parse turns the instance into an IParsedBeam. It
        /// returns null for an element without a location line, as the next test shows.
        /// </summary>
        static IParsedBeam Parse(FamilyInstance beam) => new BeamParserHundeggerProvider().Construct().Parse(beam);

        [Fact]
        public void HundeggerParserReadsAxisBoundingFacesAndTheCut()
        {
            var parsed = Parse(Drilled(new Document(), true));
            // The axis taken from the solids ends at the centre of the x = L end, (4, 0, 0.5).
            Assert.True(parsed.LC_by_Solids.GetEndPoint(1).IsAlmostEqualTo(P(L, 0, H / 2)));
            Assert.Equal(H, parsed.BP.Top.Origin.Z, 9);
            // Seven faces are the six box faces plus the drilling's cylinder; only the six count
            // as bounding faces.
            Assert.Equal(7, parsed.Faces.Count);
            Assert.Equal(6, parsed.BF.AllBoundingFaces.Count);
            var cut = Assert.Single(parsed.Cuts);
            // The hole opens in the top face, so the cut is placed at Top and consists of the
            // cylindrical face alone.
            Assert.Equal(CutPosition.Top, cut.Position);
            Assert.IsType<CylindricalFace>(Assert.Single(cut.CutFaces).F);
        }

        [Fact]
        public void ParserGivesNullForAnElementWithoutLocationLine() =>
            Assert.Null(Parse(new Document().Add(new FamilyInstance { Location = new LocationPoint { Point = XYZ.Zero } })));

        [Fact]
        public void PositionVectorsParserMarksOnlyJoinedBeamsEndingOnTheAxis()
        {
            var doc = new Document();
            // These beams have no faces, so this parser works from location lines alone.
            var main = Beam(doc, P(0, 0, 0.5), P(10, 0, 0.5), new Face[0]);
            JoinGeometryUtils.JoinGeometry(doc, main, Beam(doc, P(5, 0, 0.5), P(5, 3, 0.5), new Face[0]));
            // The first joined beam starts on the main axis at x = 5. This one starts at (7, 1),
            // one unit off the axis, so it is joined but gives no marking.
            JoinGeometryUtils.JoinGeometry(doc, main, Beam(doc, P(7, 1, 0.5), P(7, 3, 0.5), new Face[0]));
            var parsed = new BeamParserOnlyPositionVectorsProvider().Construct().Parse(main);
            Assert.Equal(2, parsed.ConnectedBeams.Count);
            var marking = Assert.Single(parsed.Markings);
            Assert.Equal(CutPosition.Back, marking.Position);
            // The marking point is where the first joined beam starts on the main axis. It is on
            // the back side, the side the joined beam runs towards (+Y).
            Assert.True(marking.Point.IsAlmostEqualTo(P(5, 0, 0.5)));
        }
    }

    public class GeometryAnalyzerMarkingTests
    {
        /// <summary>A beam along X with a second beam along Y butting on its back face at x = 5.</summary>
        static IParsedBeam JoinedPair()
        {
            var doc = new Document();
            // The main beam spans y −0.25..0.25. The joined beam starts at y = 0.25, exactly on
            // the main beam's back face, and is 0.2 wide around x = 5.
            var main = Beam(doc, P(0, 0, 0.5), P(10, 0, 0.5), Box(P(0, -0.25, 0), P(10, 0.25, 1)));
            var joined = Beam(doc, P(5, 0.25, 0.5), P(5, 3, 0.5), Box(P(4.9, 0.25, 0), P(5.1, 3, 1)));
            JoinGeometryUtils.JoinGeometry(doc, main, joined);
            return new BeamParserHundeggerProvider().Construct().Parse(main);
        }

        [Fact]
        public void BoundingPlanesBasedMarksTheCrossedSidePlane()
        {
            var marking = Assert.Single(new MarkingInfoPointCollectorBoundingPlanesBased().CalculateBeamMarkings(JoinedPair()));
            Assert.Equal(CutPosition.Back, marking.Position);
            // This collector puts the point on the back plane at (5, 0.25, 0.5), not on the main
            // axis as the position-vector parser does.
            Assert.True(marking.Point.IsAlmostEqualTo(P(5, 0.25, 0.5)));
        }

        [Fact]
        public void BoundaryPlanesGivesTheOutlineTheJoinedBeamLeaves()
        {
            var marking = Assert.Single(new MarkingInfoCollectorBoundaryPlanes().CalculateBeamMarkings(JoinedPair()));
            // The loop is the four-sided end of the joined beam lying on the back face. Its two
            // vertical edges are the ones perpendicular to the axis, and the centre curve between
            // them spans the full height of 1.
            Assert.Equal(4, marking.Loop.Count);
            Assert.Equal(2, marking.PerpedicularCurvesToLc.Count);
            Assert.Equal(1, marking.CenterCurvePerpedicularToLc.Length, 9);
        }

        [Fact]
        public void FaceInfoBasedMarksOnlyTheEndFaceLyingOnThisBeam()
        {
            var marking = Assert.Single(new MarkingInfoPointCollectorFaceInfoBased().CalculateBeamMarkings(JoinedPair()));
            Assert.Equal(CutPosition.Back, marking.Position);
            Assert.True(marking.Point.IsAlmostEqualTo(P(5, 0.25, 0.5)));
        }
    }

    public class GeometryAnalyzerCutChainTests
    {
        /// <summary>
        /// Every chain gets a beam parsed by the same provider, so only the chain differs between
        /// tests.
        /// </summary>
        static List<ICut> Analyze(IChainedCutsParser chain, FamilyInstance beam) =>
            chain.AnalyzeBeamForCuts(new BeamParserHundeggerProvider().Construct().Parse(beam));

        [Fact]
        public void HundeggerChainReadsADrillingThroughTheBeam()
        {
            var op = (MachineOperation)Assert.Single(Analyze(HundeggerCutsParser.CreateHundeggerCutsParser(), Drilled(new Document(), true)));
            Assert.Equal(CutType.RoundOpening, op.Type);
            Assert.Equal(H, op.Depth, 9);
            Assert.Equal(R, op.Radius, 9);
            // DistanceFromStart 2 is the drilling's x. CrossMeas1 equals W/2 = 0.25, the distance
            // from either side face to the hole's centre at y = 0.
            Assert.Equal(2, op.DistanceFromStart, 9);
            Assert.Equal(W / 2, op.CrossMeas1, 9);
        }

        [Fact]
        public void OlderWupChainReadsABlindDrillingAsAHole()
        {
            // The blind drilling, 0.3 deep, is a RoundHole here, while the through drilling above
            // is a RoundOpening.
            var op = (MachineOperation)Assert.Single(Analyze(RalveDex.GeometryAnalyzer.GeometryParsers.Cuts.CutsParser.WupCutsParser.CreateWupCutsParser(), Drilled(new Document(), false)));
            Assert.Equal(CutType.RoundHole, op.Type);
            Assert.Equal(0.3, op.Depth, 9);
        }

        [Fact]
        public void OlderWupChainReadsACrossLapFromTheTopAsAHousing()
        {
            // Read counter-clockwise, the profile drops from the top between x = 1.5 and x = 2
            // down to z = 0.7. That is a lap 0.5 long and 0.3 deep across the full width.
            var op = (MachineOperation)Assert.Single(Analyze(RalveDex.GeometryAnalyzer.GeometryParsers.Cuts.CutsParser.WupCutsParser.CreateWupCutsParser(), Profiled(new Document(), 0, 0, L, 0, L, H, 2, H, 2, 0.7, 1.5, 0.7, 1.5, H, 0, H)));
            Assert.Equal(CutType.Housing, op.Type);
            Assert.Equal(0.3, op.Depth, 9);
        }

        [Fact]
        public void BtlxChainReadsABlindDrillingWhoseBottomFaceComesFirst()
        {
            var beam = Drilled(new Document(), false);
            // The solid's faces are copied to a list so their order can be changed and a new
            // geometry built from them.
            var faces = ((Solid)beam.Geometry.Single()).Faces.Cast<Face>().ToList();
            // The planar bottom is listed before the cylinder.
            faces.Reverse(faces.Count - 2, 2);
            beam.Geometry = new GeometryElement(new[] { new Solid(faces) });
            var op = (MachineOperation)Assert.Single(Analyze(BTLXCutsParser.CreateBTLXCutsParser(), beam));
            Assert.Equal(CutType.RoundHole, op.Type);
            Assert.Equal(R, op.Radius, 9);
        }

        [Fact]
        public void ShortWupChainReadsTheDrillingByItsCylinder()
        {
            var op = (MachineOperation)Assert.Single(Analyze(NewWup.CreateWupCutsParser1(), Drilled(new Document(), false)));
            Assert.Equal(CutType.RoundHole, op.Type);
            Assert.Equal(0.3, op.Depth, 9);
            // Diameter is twice R, 0.2.
            Assert.Equal(2 * R, op.Diameter, 9);
        }

        [Fact]
        public void WupChainReadsTheEndSlot()
        {
            var doc = new Document();
            // This chain is built with a DocumentContainer, unlike the one from
            // CreateWupCutsParser1.
            var slot = (EndSlotCut)Assert.Single(Analyze(NewWup.CreateWupCutsParser(new DocumentContainer()), Slotted(doc)));
            Assert.Equal(CutType.EndSlotCutout, slot.Type);
            // The slot lies in the end x = L and is reported as Right. Its depth 0.6 runs along
            // the axis, its width 0.2 across it, and its length H through the height.
            Assert.Equal(CutPosition.Right, slot.EndCutPosition);
            Assert.Equal(0.6, slot.CutDepth, 9);
            Assert.Equal(0.2, slot.CutWidth, 9);
            Assert.Equal(H, slot.CutLenght, 9);
        }

        [Fact]
        public void BtlxChainReadsTheDovetailMortiseFromItsFamily()
        {
            var doc = new Document();
            // The dovetail sits on the back face at x = 2, mid-height, facing up; the pocket
            // tagged with it spans x 1.5..2.5.
            var dovetail = Dovetail(doc, P(2, W / 2, 0.5), XYZ.BasisZ);
            var mortise = (DovtailMortise)Assert.Single(Analyze(BTLXCutsParser.CreateBTLXCutsParser(), Pocketed(doc, dovetail)));
            Assert.Equal(CutPosition.Back, mortise.Position);
            Assert.Equal(ReferenceEnumerationType.TopEdge, mortise.ReferenceEdge);
            // The width matches the family's CNC Width of 0.3, not the pocket's length of 1.
            Assert.Equal(0.3, mortise.Width, 9);
            Assert.Equal(2, mortise.DistanceFromStart, 9);
        }

        [Fact]
        public void HundeggerChainReadsTheDovetailTenonAtTheEnd()
        {
            var doc = new Document();
            // This dovetail sits at the end x = L, 0.1 below the top, facing −X into the beam.
            var dovetail = Dovetail(doc, P(L, 0, H - 0.1), XYZ.BasisX.Negate());
            var tenon = (DovtailTenon)Assert.Single(Analyze(HundeggerCutsParser.CreateHundeggerCutsParser(), Stepped(doc, dovetail)));
            Assert.Equal(CutPosition.Right, tenon.Position);
            Assert.Equal(L, tenon.DistanceFromStart, 9);
            // CrossMeas 0.1 matches the distance from the top at z = H down to the family's point
            // at z = 0.9.
            Assert.Equal(0.1, tenon.CrossMeas, 9);
        }

        [Fact]
        public void AVNotchInTheUndersideIsABirdsMouthReadFromTheBottom()
        {
            // The underside rises from x = 1.85 to a peak at (2, 0.15) and falls back at x = 2.15.
            // That is a V 0.3 long and 0.15 deep cut from the bottom.
            var beam = new BeamParserHundeggerProvider().Construct().Parse(Profiled(new Document(), 0, 0, 1.85, 0, 2, 0.15, 2.15, 0, L, 0, L, H, 0, H));
            var op = (MachineOperation)Assert.Single(HundeggerCutsParser.CreateHundeggerCutsParser().AnalyzeBeamForCuts(beam));
            Assert.Equal(CutType.BirdMouth, op.Type);
            // Assert.Same requires the operation to hold the parsed beam's own bottom plane
            // object, not an equal copy.
            Assert.Same(beam.BP.Bottom, op.CutPositionPlane);
            Assert.Equal(0.15, op.Depth, 9);
            Assert.Equal(0.3, op.Length, 9);
            Assert.Equal(2, op.DistanceFromStart, 9);
            var front = beam.BF.AllBoundingFaces.First(f => f.Normal.IsAlmostEqualTo(XYZ.BasisY.Negate()));
            // Paired with the front face as main face, the same cut faces are not a possible birds
            // mouth on that edge.
            Assert.False(CutsRecognizeUtils.IsPossibleBirdMouthOnEdge(beam, new CutInfo { MainFace = front, CutFaces = op.Cut.CutFaces }));
        }

        [Fact]
        public void ACrossLapFromTheTopIsAHousingInHundeggerAndBtlx()
        {
            foreach (var chain in new[] { HundeggerCutsParser.CreateHundeggerCutsParser(), BTLXCutsParser.CreateBTLXCutsParser() })
            {
                // Both chains must agree on a top housing 0.3 deep, 0.5 long and W wide, with
                // DistanceFromStart 1.75, the middle of x 1.5..2.
                var op = (MachineOperation)Assert.Single(Analyze(chain, Profiled(new Document(), 0, 0, L, 0, L, H, 2, H, 2, 0.7, 1.5, 0.7, 1.5, H, 0, H)));
                Assert.Equal(CutType.Housing, op.Type);
                Assert.Equal(CutPosition.Top, op.Cut.Position);
                Assert.Equal(0.3, op.Depth, 9);
                Assert.Equal(0.5, op.Length, 9);
                Assert.Equal(W, op.Width, 9);
                Assert.Equal(1.75, op.DistanceFromStart, 9);
            }
        }

        [Fact]
        public void RoundParserGivesNoOperationForAnOpenRectangularCut()
        {
            // This is a one-rule chain: the predicate accepts every cut, the round parser handles
            // it, and VoidParser ends the chain.
            var chain = new ChainedCutsParser { ParserRules = new ChainedParser { Predicate = (b, c) => true, CutParser = new RoundCutParserHundegger(), Next = new VoidParser() } };
            // The notch has only flat walls, so the round parser yields nothing and the chain
            // returns an empty list.
            Assert.Empty(Analyze(chain, Notched(new Document())));
        }

        [Fact]
        public void HundeggerSlotParserReadsTheEndSlotAsARectangularHole()
        {
            var beam = new BeamParserHundeggerProvider().Construct().Parse(Slotted(new Document()));
            var parser = new FrontSlotHundeggerParser(new DocumentContainer(), new SlotBoundingProvider(new DocumentContainer()));
            // The slot parser is called directly on the parsed beam's single cut, without a chain.
            var slot = (EndSlotCut)Assert.Single(parser.Calculate(beam, beam.Cuts.Single()));
            Assert.Equal(CutType.RectangularHole, slot.Type);
            Assert.Equal(0.6, slot.CutLenght, 9);
            Assert.Equal(H, slot.CutDepth, 9);
            // DistanceFromStart1 is L − 0.3 = 3.7, the middle of the slot's run from x = 3.4 to L.
            Assert.Equal(L - 0.3, slot.DistanceFromStart1, 9);
        }
    }

    public class GeometryAnalyzerElementFilteringTests
    {
        [Fact]
        public void OnlyBvxDovetailMortiseFamiliesAreDovetails()
        {
            var doc = new Document();
            var dovetail = Dovetail(doc, XYZ.Zero, XYZ.BasisZ);
            var other = doc.Add(new FamilyInstance { Symbol = doc.Add(new FamilySymbol()) });
            Assert.True(ElementFilteringUtils.IsDovtailElement(dovetail));
            Assert.False(ElementFilteringUtils.IsDovtailElement(other));
            // From a mixed list the filter keeps only the dovetail, dropping the instance whose
            // symbol has no parameters and the view. Assert.Same checks that the element itself is
            // returned.
            Assert.Same(dovetail, Assert.Single(ElementFilteringUtils.FileterOutNotDovtailMortise(new List<Element> { other, dovetail, doc.Add(new View()) })));
        }
    }
}
