/*
 * For each connected beam, tries to build up to two position markings, one from its LeftFaces and
 * one from its RightFaces. Each side first tries the plane-based generator against the parsed
 * beam's BF, BP and LC_by_Solids. When that returns null, it falls back to a face-on-face
 * generator over the parsed beam's own faces that are not bounding faces. A marking is kept only
 * if it has a CenterCurvePerpedicularToLc, and it is then linked back to the connected beam. Both
 * generators use the application's ShortCurveTolerance.
 */
using RalveDex.Geometry;
using RalveDex.GeometryAnalyzer.GeometryParsers.BeamParsers.Interfaces;
using RalveDex.GeometryAnalyzer.GeometryParsers.Cuts.CutTypes;
using RalveDex.GeometryAnalyzer.Models;
using RalveDex.GeometryAnalyzer.ValueObjects;
using RalveDex.Utilities;
using Autodesk.Revit.DB;
using System.Collections.Generic;
using System.Linq;

namespace RalveDex.GeometryAnalyzer.GeometryParsers.BeamParsers.Implementations
{
    public class MarkingInfoPointCollectorFaceInfoBased : IMarkingInfoCollector
    {
        public List<MarkingInfo> CalculateBeamMarkings(IParsedBeam parsedBeam)
        {
            var markings = new List<MarkingInfo>();

            if (!CollectionUtils.IsNullOrEmptyIList(parsedBeam.ConnectedBeams))
            {
                var bp = parsedBeam.BP;
                var bf = parsedBeam.BF;
                // Computed once before the loop because it depends only on the parsed beam; with
                // Faces having GUIDs A, B and C and bounding faces holding A, this keeps B and C.
                var myDirectFacesInfo = parsedBeam.Faces.FindAll(x => !bf.AllBoundingFaces.Any(b => b.GUID == x.GUID));

                foreach (var connected in parsedBeam.ConnectedBeams)
                {
                    //Left Side
                    var sMarking1 = MarkingInfo.GeneratePositionMarkingForFaceByPlanes(
                        connected.Beam.UniqueId,
                        bf, bp, parsedBeam.LC_by_Solids,
                        connected.BF.LeftFaces, parsedBeam.Beam.Document.Application.ShortCurveTolerance);
                    if (sMarking1 == null) //not on side plane, but on face itself
                    {
                        // The as cast passes null when the location curve is not a Line.
                        sMarking1 = MarkingInfo.GeneratePositionMarkingForFaceByFaceOnFace(
                            connected.Beam.UniqueId,
                            myDirectFacesInfo,
                            bp,
                            parsedBeam.LC_by_Solids as Line,
                            connected.BF.LeftFaces, parsedBeam.Beam.Document.Application.ShortCurveTolerance);
                    }
                    // A marking without a perpendicular center curve is dropped even when a
                    // generator returned one.
                    if (sMarking1 != null && sMarking1.CenterCurvePerpedicularToLc != null)
                    {
                        // Ties the marking to the connected parsed beam, which the plane-based and
                        // face-based generators receive only as a UniqueId.
                        sMarking1.Beam = connected;
                        markings.Add(sMarking1);
                    }

                    //Right Side
                    var sMarking2 = MarkingInfo.GeneratePositionMarkingForFaceByPlanes(
                        connected.Beam.UniqueId,
                        bf, bp, parsedBeam.LC_by_Solids,
                        connected.BF.RightFaces, parsedBeam.Beam.Document.Application.ShortCurveTolerance);
                    if (sMarking2 == null) //not on side plane, but on face itself
                    {
                        sMarking2 = MarkingInfo.GeneratePositionMarkingForFaceByFaceOnFace(
                            connected.Beam.UniqueId,
                            myDirectFacesInfo,
                            bp,
                            parsedBeam.LC_by_Solids as Line,
                            connected.BF.RightFaces, parsedBeam.Beam.Document.Application.ShortCurveTolerance);
                    }
                    // The right side is judged on its own, so a connected beam can add zero, one
                    // or two markings.
                    if (sMarking2 != null && sMarking2.CenterCurvePerpedicularToLc != null)
                    {
                        sMarking2.Beam = connected;
                        markings.Add(sMarking2);
                    }
                }
            }
            return markings;
        }
    }
}
