using Autodesk.Revit.DB;
using RalveDex.GeometryAnalyzer.GeometryParsers.BeamParsers.Interfaces;
using RalveDex.GeometryAnalyzer.Models;
using RalveDex.GeometryAnalyzer.ValueObjects;
using System.Collections.Generic;
using System.Linq;

namespace RalveDex.GeometryAnalyzer.GeometryParsers.BeamParsers.Implementations
{
    /// <summary>
    /// Runs the steps that are set, in order; a step left unset gives its plain default (no solids,
    /// no faces, bounding planes through the location line, no cuts, no markings). The beams joined
    /// to the beam are parsed with the same steps, without their own joined beams and markings.
    /// </summary>
    public class BeamParserOnlyPositionVectors : IBeamParser
    {
        public IPositionVectorsCalculator PositionVectorsCalculator { get; set; }
        public ISolidExtractor SolidsExtractor { get; set; }
        public IFaceCollector<FaceInfo, List<Solid>> BeamFacesCollector { get; set; }
        public IBoundingPlanesParser BoundaryPlanesParser { get; set; }
        public IBoundingFacesParser BoundaryFacesParser { get; set; }
        public ICutsPrecollector InitialCutsCollector { get; set; }
        public IMarkingInfoCollector MarkingCollector { get; set; }

        /// <summary>Null for a null beam, no position vectors calculator, or a beam without a location line.</summary>
        public IParsedBeam Parse(FamilyInstance beam, Transform t = null) => Parse(beam, t, true);

        IParsedBeam Parse(FamilyInstance beam, Transform t, bool withConnected)
        {
            var vectors = beam == null ? null : PositionVectorsCalculator?.Calculate(beam, t);
            if (vectors == null) return null;
            var parsed = new ParsedBeam { Beam = beam };
            var solids = SolidsExtractor?.ExtractSolids(beam, t) ?? new List<Solid>();
            parsed.Faces = BeamFacesCollector?.CollectFaces(solids) ?? new List<FaceInfo>();
            parsed.BP = BoundaryPlanesParser?.Parse(vectors, parsed.Faces) ?? new BoundingPlanes(vectors, null);
            parsed.LC_by_Solids = parsed.BP.Axis;
            parsed.BF = BoundaryFacesParser?.Parse(parsed.BP, parsed.Faces) ?? new BoundingFaces();
            if (withConnected && beam.Document != null)
                parsed.ConnectedBeams = JoinGeometryUtils.GetJoinedElements(beam.Document, beam)
                    .Select(id => beam.Document.GetElement(id) as FamilyInstance)
                    .Where(e => e?.Location is LocationCurve)
                    .Select(e => Parse(e, t, false)).Where(p => p != null).ToList();
            parsed.Cuts = InitialCutsCollector?.CollectCuts(parsed) ?? new List<CutInfo>();
            if (withConnected && MarkingCollector != null)
                parsed.Markings = MarkingCollector.CalculateBeamMarkings(parsed);
            return parsed;
        }
    }
}
