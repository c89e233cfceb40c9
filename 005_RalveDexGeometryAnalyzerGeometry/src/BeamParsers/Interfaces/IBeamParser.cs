/*
 * Describes a beam parser assembled from replaceable parts: position vectors, solid extraction,
 * face collection, bounding planes and faces, initial cuts and markings. Parse turns a
 * FamilyInstance into an IParsedBeam, and its Transform is optional with a null default.
 */
using RalveDex.GeometryAnalyzer.GeometryParsers.Cuts.CutTypes;
using RalveDex.GeometryAnalyzer.Models;
using RalveDex.GeometryAnalyzer.ValueObjects;
using Autodesk.Revit.DB;
using System.Collections.Generic;

namespace RalveDex.GeometryAnalyzer.GeometryParsers.BeamParsers.Interfaces
{
    public interface IBeamParser
    {
        IPositionVectorsCalculator PositionVectorsCalculator { get; set; }
        ISolidExtractor SolidsExtractor { get; set; }
        IFaceCollector<FaceInfo, List<Solid>> BeamFacesCollector { get; set; }
        IBoundingPlanesParser BoundaryPlanesParser { get; set; }
        IBoundingFacesParser BoundaryFacesParser { get; set; }
        ICutsPrecollector InitialCutsCollector { get; set; }
        /// <summary>
        /// Any of the three marking collectors above can be assigned here.
        /// </summary>
        IMarkingInfoCollector MarkingCollector { get; set; }

        IParsedBeam Parse(FamilyInstance beam, Transform t = null);
    }
}
