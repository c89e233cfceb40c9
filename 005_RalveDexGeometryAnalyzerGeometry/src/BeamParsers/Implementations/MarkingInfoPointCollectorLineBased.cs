/*
 * Marks connected beams that touch the parsed beam end-on. A connected beam qualifies when one end
 * of its location curve lies on the parsed beam's location curve within 0.001. The direction from
 * that end toward the other end selects the parsed beam's side plane at the smallest angle. The
 * marking position then comes from that plane's normal. Markings whose position is Unknown, Left
 * or Right are discarded.
 */
using RalveDex.Geometry;
using RalveDex.GeometryAnalyzer.Enums;
using RalveDex.GeometryAnalyzer.GeometryParsers.BeamParsers.Interfaces;
using RalveDex.GeometryAnalyzer.Models;
using RalveDex.Utilities;
using Autodesk.Revit.DB;
using System.Collections.Generic;
using IntersectionUtils = RalveDex.Geometry.IntersectionUtils;

namespace RalveDex.GeometryAnalyzer.GeometryParsers.BeamParsers.Implementations
{
    public class MarkingInfoPointCollectorLineBased : IMarkingInfoCollector
    {
        public List<MarkingInfo> CalculateBeamMarkings(IParsedBeam parsedBeam)
        {
            var markings = new List<MarkingInfo>();
            if (!CollectionUtils.IsNullOrEmptyIList(parsedBeam.ConnectedBeams))
            {
                var myLocationCurve = parsedBeam.LC_by_Solids;

                foreach (var connected in parsedBeam.ConnectedBeams)
                {
                    var otherLocationCurve = connected.LC_by_Solids;
                    var beginOfLocationCurve = CurveUtils.GetEndPoint(otherLocationCurve, 0);
                    var endOfLocationCurve = CurveUtils.GetEndPoint(otherLocationCurve, 1);
                    XYZ point = null;
                    Plane p = null;
                    // The start point is tested first, so when both ends lie on the curve, the
                    // start end is the one used.
                    if (CurveUtils.IsOnCurve(myLocationCurve, beginOfLocationCurve, 0.001))
                    {
                        point = beginOfLocationCurve;
                        // The vector is built with the touching end first, so it follows the
                        // connected beam away from the contact point.
                        var dirVector = VectorUtils.GetVector(beginOfLocationCurve, endOfLocationCurve);
                        p = parsedBeam.BP.FindSidePlaneBySmallestAngleToDir(dirVector);
                    }
                    else if (CurveUtils.IsOnCurve(myLocationCurve, endOfLocationCurve, 0.001))
                    {
                        point = endOfLocationCurve;
                        var dirVector = VectorUtils.GetVector(endOfLocationCurve, beginOfLocationCurve);
                        p = parsedBeam.BP.FindSidePlaneBySmallestAngleToDir(dirVector);
                    }
                    // Both stay null when neither end lies on the curve within tolerance, and that
                    // connected beam is skipped.
                    if (point != null && p != null)
                    {
                        var pos = parsedBeam.BP.FindPositionByNormal(p.Normal);
                        // Of the possible positions, Unknown, Left and Right never produce a
                        // marking here. Any other position is kept, with the touching end point as
                        // its location.
                        if (pos != CutPosition.Unknown && pos != CutPosition.Left && pos != CutPosition.Right)
                        {
                            markings.Add(new MarkingInfo()
                            {
                                MarkedUID = connected.Beam.UniqueId,
                                Point = point,
                                Position = pos
                            });
                        }
                    }
                }
            }
            return markings;
        }
    }
}
