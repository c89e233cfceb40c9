/*
 * Contracts for the beam parser's steps, run in order: position vectors, solids, bounding planes
 * from faces, bounding faces from those planes, then pre-collected cuts and markings, both read
 * from the parsed beam.
 */
using Autodesk.Revit.DB;
using RalveDex.GeometryAnalyzer.Models;
using RalveDex.GeometryAnalyzer.ValueObjects;
using System.Collections.Generic;

namespace RalveDex.GeometryAnalyzer.GeometryParsers.BeamParsers.Interfaces
{
    public interface IPositionVectorsCalculator
    {
        /// <summary>Null when the beam has no location line.</summary>
        PositionVectors Calculate(FamilyInstance beam, Transform t);
    }

    public interface ISolidExtractor
    {
        List<Solid> ExtractSolids(FamilyInstance beam, Transform t);
    }

    public interface IBoundingPlanesParser
    {
        /// <summary>
        /// The vectors come from IPositionVectorsCalculator, and the faces from the collector run
        /// over the extracted solids.
        /// </summary>
        BoundingPlanes Parse(PositionVectors vectors, List<FaceInfo> faces);
    }

    public interface IBoundingFacesParser
    {
        BoundingFaces Parse(BoundingPlanes planes, List<FaceInfo> faces);
    }

    public interface ICutsPrecollector
    {
        List<CutInfo> CollectCuts(IParsedBeam beam);
    }

    public interface IMarkingInfoCollector
    {
        List<MarkingInfo> CalculateBeamMarkings(IParsedBeam parsedBeam);
    }
}
