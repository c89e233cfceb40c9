/*
 * Derives marking records on a parsed beam from the beams connected to it. For each connected beam
 * it takes the first boundary plane of the parsed beam that the connected beam's solid-based
 * centerline crosses. It projects that beam's four fence edge lines onto the plane to form a
 * closed four-sided footprint. It then splits the footprint's sides into those perpendicular and
 * those parallel to the parsed beam's centerline, and joins the midpoints of the two parallel
 * sides into a center curve. All records go into one list, which any exception replaces with an
 * empty one.
 */
using Autodesk.Revit.DB;
using RalveDex.Geometry;
using RalveDex.GeometryAnalyzer.GeometryParsers.BeamParsers.Interfaces;
using RalveDex.GeometryAnalyzer.Models;
using RalveDex.Utilities;
using System;
using System.Collections.Generic;

namespace RalveDex.GeometryAnalyzer.GeometryParsers.BeamParsers.Implementations
{
    public class MarkingInfoCollectorBoundaryPlanes : IMarkingInfoCollector
    {
        public List<MarkingInfo> CalculateBeamMarkings(IParsedBeam parsedBeam)
        {
            var lstMarkings = new List<MarkingInfo>();
            try
            {
                // A null or empty ConnectedBeams list gives an empty result.
                if (!CollectionUtils.IsNullOrEmptyIList(parsedBeam.ConnectedBeams))
                {
                    foreach (var connected in parsedBeam.ConnectedBeams)
                    {
                        // Find keeps the first plane in AllPlanes order whose bounded intersection
                        // with the connected centerline exists, so a centerline crossing several
                        // planes is marked on only one of them.
                        Plane pln = parsedBeam.BP.AllPlanes.Find(x => IntersectionUtils.CurvePlaneIntersection(connected.LC_by_Solids, x, infinity: false) != null);
                        if (pln != null)
                        {
                            XYZ intersection = IntersectionUtils.CurvePlaneIntersection(connected.LC_by_Solids, pln, infinity: false);
                            // The plane's normal picks its side of the beam; markings on the Left,
                            // Right or undefined sides are skipped by the check below.
                            CutPosition position = parsedBeam.BP.FindPositionByNormal(pln.Normal);
                            if (
                                intersection != null &&
                                position != CutPosition.Undefined &&
                                position != CutPosition.Left && position != CutPosition.Right

                                )
                            {
                                // Unbounded intersections are used for the edge lines so that
                                // corner points are found even where an edge stops short of the
                                // plane; if any corner is null, this connected beam is dropped.
                                XYZ pnt1 = IntersectionUtils.CurvePlaneIntersection(connected.BP.TableFenceL, pln, infinity: true);
                                XYZ pnt2 = IntersectionUtils.CurvePlaneIntersection(connected.BP.TableFenceOpositeL, pln, infinity: true);
                                XYZ pnt3 = IntersectionUtils.CurvePlaneIntersection(connected.BP.BoardTopFenceL, pln, infinity: true);
                                XYZ pnt4 = IntersectionUtils.CurvePlaneIntersection(connected.BP.BoardTopOpositeFenceL, pln, infinity: true);

                                if (
                                    pnt1 != null &&
                                    pnt2 != null &&
                                    pnt3 != null &&
                                    pnt4 != null)
                                {
                                    // The corners are visited as 1, 3, 4, 2, so consecutive lines
                                    // share endpoints and the fourth side closes back on pnt1.
                                    List<Curve> curves = new List<Curve>()
                                    {
                                        LineUtils.NewLineBound(pnt1, pnt3),
                                        LineUtils.NewLineBound(pnt3, pnt4),
                                        LineUtils.NewLineBound(pnt4, pnt2),
                                        LineUtils.NewLineBound(pnt2, pnt1),
                                    };

                                    // If no side is perpendicular to the parsed centerline, no
                                    // marking is added for this connected beam.
                                    var curvesPerpedToLc = curves.FindAll(x => LineUtils.IsLinesPerpendicular(x, parsedBeam.LC_by_Solids));
                                    if (!CollectionUtils.IsNullOrEmptyIList(curvesPerpedToLc))
                                    {
                                        curvesPerpedToLc = curvesPerpedToLc.OrderCurvesByDirection(parsedBeam.BP.Right.Normal);

                                        // Parallel sides are matched with a 0.01 tolerance and
                                        // then ordered along the fence-side normal.
                                        var curvesParralLel = curves.FindAll(x => x.AreParallel(parsedBeam.LC_by_Solids, 0.01));
                                        curvesParralLel = curvesParralLel.OrderCurvesByDirection(parsedBeam.BP.FenceSide.Normal);

                                        Curve centerCrvPerpToLc = null;

                                        // A center curve is built only when exactly two parallel
                                        // sides exist; otherwise CenterCurvePerpedicularToLc stays
                                        // null.
                                        if (!CollectionUtils.IsNullOrEmptyIList(curvesParralLel) && curvesParralLel.Count == 2)
                                        {
                                            var middleCrv0 = curvesParralLel[0].GetMiddlePointOfCurve();
                                            var middleCrv1 = curvesParralLel[1].GetMiddlePointOfCurve();
                                            // Midpoints closer together than the application's
                                            // short-curve tolerance would give a line too short
                                            // for Revit to accept, so in that case the center
                                            // curve is left null.
                                            if(DoubleUtilities.IsMoreOrEqual(middleCrv0.DistanceTo(middleCrv1), parsedBeam.Beam.Document.Application.ShortCurveTolerance))
                                            {
                                                centerCrvPerpToLc = LineUtils.NewLineBound(middleCrv0, middleCrv1);
                                            }
                                           
                                        }

                                        // Point is where the connected centerline crosses the
                                        // plane, not a loop corner; MarkedUID is the connected
                                        // beam's UniqueId.
                                        lstMarkings.Add(new MarkingInfo()
                                        {
                                            MarkedUID = connected.Beam.UniqueId,
                                            Beam = connected,
                                            Point = intersection,
                                            Position = position,
                                            Loop = curves,
                                            PerpedicularCurvesToLc = curvesPerpedToLc,
                                            ParallelCurvesToLc = curvesParralLel,
                                            CenterCurvePerpedicularToLc = centerCrvPerpToLc,
                                        });
                                    }

                                }

                            }
                        }

                    }
                }
            }
            catch (Exception)
            {
                // Replacing the list discards the markings already added for earlier connected
                // beams.
                lstMarkings = new List<MarkingInfo>();
            }


            return lstMarkings;
        }
    }
}
