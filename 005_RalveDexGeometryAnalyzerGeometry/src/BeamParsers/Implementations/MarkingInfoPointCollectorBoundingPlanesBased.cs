/*
 * For each connected beam, picks the parsed beam's side plane that the connected beam's location
 * curve crosses nearest its own midpoint, and records a marking there. The marking carries the
 * crossing point, the connected beam's UniqueId and a position looked up from that plane's normal.
 * A connected beam yields at most one marking, and none when it crosses no side plane.
 */
using RalveDex.Geometry;
using RalveDex.GeometryAnalyzer.GeometryParsers.BeamParsers.Interfaces;
using RalveDex.GeometryAnalyzer.Models;
using RalveDex.Utilities;
using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;
using System.Linq;

namespace RalveDex.GeometryAnalyzer.GeometryParsers.BeamParsers.Implementations
{
    public class MarkingInfoPointCollectorBoundingPlanesBased : IMarkingInfoCollector
    {
        public List<MarkingInfo> CalculateBeamMarkings(IParsedBeam parsedBeam)
        {
            // Stays empty and is returned as is when ConnectedBeams is reported null or empty.
            var markings = new List<MarkingInfo>();
            if (!CollectionUtils.IsNullOrEmptyIList(parsedBeam.ConnectedBeams))
            {
                foreach (var connected in parsedBeam.ConnectedBeams)
                {
                    // A side plane counts as crossed only when the curve-plane intersection is
                    // non-null, so connected beams that run parallel to or miss every side plane
                    // add no marking.
                    var intersectedPlanes = parsedBeam.BP.SidePlanes.FindAll(x => IntersectionUtils.CurvePlaneIntersection(connected.LC_by_Solids, x, false) != null);
                    if (!CollectionUtils.IsNullOrEmptyIList(intersectedPlanes))
                    {
                        List<Tuple<XYZ, Plane>> planesAndPoints = new List<Tuple<XYZ, Plane>>();
                        intersectedPlanes.ForEach(plane =>
                        {
                            // The intersection is computed again for each kept plane so that each
                            // crossing point stays paired with its plane for the ordering below.
                            planesAndPoints.Add(new Tuple<XYZ, Plane>(IntersectionUtils.CurvePlaneIntersection(connected.LC_by_Solids, plane, false), plane));
                        });
                        // The midpoint is the reference because a connected curve can cross
                        // several side planes; with crossings 0.2 and 1.5 from the midpoint, the
                        // 0.2 one and its plane are chosen.
                        var lcMid = CurveUtils.GetMiddlePointOfCurve(connected.LC_by_Solids);
                        //order by distance between intersection point and middle of connected LC
                        planesAndPoints = planesAndPoints.OrderBy(x => x.Item1.DistanceTo(lcMid)).ToList();

                        var closestPrPl = planesAndPoints.FirstOrDefault();
                        if (closestPrPl != null)
                        {
                            // The position comes only from the chosen plane's normal, not from the
                            // point.
                            var markingPosition = parsedBeam.BP.FindPositionByNormal(closestPrPl.Item2.Normal);
                            markings.Add(new MarkingInfo() { MarkedUID = connected.Beam.UniqueId, Point = closestPrPl.Item1, Position = markingPosition });
                        }
                    }
                }
            }
            return markings;
        }
    }
}
