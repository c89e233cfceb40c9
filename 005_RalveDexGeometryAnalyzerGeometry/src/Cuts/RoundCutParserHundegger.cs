/*
 * Derives one machining operation for a round opening or round hole that enters a beam through its
 * top, bottom, front or back face. Calculate classifies the cut from its faces and checks that the
 * cut walls stand perpendicular to the entry face. It then finds the opening's centre on that
 * face. That centre is measured against the beam axis, against two side planes for cross measures,
 * and against either a face of the cut or the opposite beam face for depth. The result is a
 * MachineOperation in a one-element list. Each rejected case and any exception give an empty list.
 */
using RalveDex.GeometryAnalyzer.GeometryParsers.BeamParsers.Interfaces;
using RalveDex.GeometryAnalyzer.GeometryParsers.Cuts.CutTypes;
using RalveDex.GeometryAnalyzer.Models;
using RalveDex.Geometry;
using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;
using RalveDex.Utilities;
using RalveDex.GeometryAnalyzer.Enums;

namespace RalveDex.GeometryAnalyzer.GeometryParsers.Cuts
{
    public class RoundCutParserHundegger : ICutParser
    {
        public List<ICut> Calculate(IParsedBeam BeamData, CutInfo cut)
        {
            try
            {
                // Any other position, such as Left or None, falls through to the empty list.
                if (cut.Position == CutPosition.Bottom
                || cut.Position == CutPosition.Top 
                || cut.Position == CutPosition.Back 
                || cut.Position == CutPosition.Front)
                {
                    Document doc = BeamData.Beam.Document;

                    // The opening type is read from the shape of the cut faces. None means the
                    // faces form no recognised opening.
                    CutType type = CutInfo.DefinePosibleOpeningCutTypeByFaces(cut);
                    if (type != CutType.None)
                    {
                        List<Edge> cutEdges = FaceInfo.ExtractEagesOnFace(cut.MainFace, cut.CutFaces);
                        // startPlane is the beam face the cut enters through. The centre is
                        // projected onto it, and the depth line runs along its reversed normal.
                        Plane startPlane = BeamData.BP.GetBoundingPlaneByPosition(cut.Position);

                        // Cuts whose wall faces are not perpendicular to the entry face are not
                        // handled here.
                        if (CutParsingHelperUtils.CheckIfFacesOfEdgesArePerpendicularToPositionPlane(cutEdges, cut.CutFaces, startPlane))
                        {
                            List<Curve> outerEdges = EdgeUtils.GetEdgesAsCurves(cutEdges);
                            List<Curve> cutEdgesOnThisFace = null;
                            if (!CollectionUtils.IsNullOrEmptyIList(outerEdges))
                            {
                                // Only rectangular openings need one contiguous rectangular
                                // outline. For round openings cutEdgesOnThisFace stays null.
                                if (type == CutType.RectangularOpening)
                                {
                                    cutEdgesOnThisFace = CurveUtils.GetContiguosCurves(outerEdges);
                                    // A rectangular opening whose edges do not form one contiguous
                                    // rectangle gives no operation.
                                    if (CollectionUtils.IsNullOrEmptyIList(cutEdgesOnThisFace) || !CurveUtils.IsRectangular(cutEdgesOnThisFace))
                                        return new List<ICut>();
                                }


                                CutPosition oposistPos = CutPosition.None;
                                // The plane opposite the entry face sets the default depth when no
                                // face of the cut is hit.
                                Plane finishPlane = CutParsingHelperUtils.GetOpositePlane(BeamData, cut.Position, ref oposistPos);
                                if (finishPlane != null)
                                {
                                    Plane cpattr2 = null;
                                    // cpattr1 and cpattr2 are the side planes used for the two
                                    // cross measures; only cpattr1 is required to exist.
                                    Plane cpattr1 = CutParsingHelperUtils.GetPlaneForOpeningCenterDistanceFromSide(BeamData, cut.Position, ref cpattr2);

                                    if (cpattr1 != null)
                                    {
                                        XYZ location = null;
                                        // For a closed loop of edges on the entry face, the centre
                                        // is the mean of the edge points. Otherwise only a round
                                        // opening gets a centre, from the first arc edge. If there
                                        // is no arc edge, Find returns null, the AsCurve call
                                        // throws, and the catch returns an empty list.
                                        if (FaceInfo.IsClosedLoopOnMainFace(cut.MainFace, cut.CutFaces))
                                        {
                                            location = EdgeUtils.GetPoints(cutEdges).GetMeanPoint();
                                        }
                                        else 
                                        {
                                            if (type == CutType.RoundOpening)
                                            {
                                                Arc arc = cutEdges.Find(c => c.AsCurve() as Arc != null).AsCurve() as Arc;
                                                if (arc != default(Arc))
                                                {
                                                    location = arc.Center;
                                                }
                                            }
                                        }

                                        if (location != null)
                                        {
                                            // Projecting onto startPlane keeps the centre on the
                                            // entry face even if the edge points lie off it.
                                            location = ProjectionUtils.PointProjectionOnPlane(startPlane, location);
                                            XYZ locationOnFinishFace = ProjectionUtils.PointProjectionOnPlane(cpattr1, location);
                                            XYZ locationOnFinishFace2 = ProjectionUtils.PointProjectionOnPlane(cpattr2, location);

                                            if (locationOnFinishFace != null)
                                            {
                                                // startLoc is the foot of the perpendicular from the
                                                // centre to the unbounded beam axis. InsertionPoint
                                                // is set to it but later overwritten by location, so
                                                // only DistanceFromStart keeps this axis point.
                                                XYZ startLoc = ProjectionUtils.GetPointProjectedWith90Deg((BeamData.LC_by_Solids as Line).MakeLineUnbound(), location);
                                              
                                                if (startLoc != null)
                                                {
                                                    // The probe line reaches 1000 units into the beam
                                                    // from the entry face; hits beyond that length are
                                                    // not found.
                                                    XYZ endPoint = location + startPlane.Normal.Negate() * 1000;
                                                    Line depthLine = LineUtils.NewLine(location, endPoint, true);

                                                    XYZ depthLocation = ProjectionUtils.PointProjectionOnPlane(finishPlane, location);
                                                    double distance = location.DistanceTo(depthLocation);
                                                    bool isBoundingParallelToPerpendicularestSide = true;
                             
                                                    // The first cut face that the probe line meets
                                                    // exactly once replaces the default depth and marks
                                                    // the cut as blind. For a through hole the line runs
                                                    // down the cylinder's centre and meets no wall, so
                                                    // the depth is the full distance to the opposite
                                                    // face. For a blind hole whose flat bottom lies 80
                                                    // units in, the depth becomes 80. A face whose
                                                    // intersection throws is skipped.
                                                    foreach (var face in cut.CutFaces)
                                                    {
                                                        try
                                                        {
                                                            var points = IntersectionUtils.FindIntersectionMethod(depthLine, face.F);
                                                            if (!CollectionUtils.IsNullOrEmptyIList(points) && points.Count == 1)
                                                            {
                                                                depthLocation = points[0];
                                                                distance = location.DistanceTo(points[0]);
                                                                isBoundingParallelToPerpendicularestSide = false;
                                                                break;
                                                            }
                                                        }
                                                        catch { }
                                                    }

                                                    MachineOperation opening = new MachineOperation(cut);
                                                    opening.CutEdgesOnCutPositionFace = cutEdgesOnThisFace;
                                                    opening.Type = type;
                                                    opening.InsertionPoint = startLoc;
                                                    opening.DistanceFromStart = CutParsingHelperUtils.DistanceFromStart(startLoc, BeamData.BP.StartPlaneForDistance);
                                                    opening.CutPositionPlane = startPlane;
                                                    opening.crossMeasPlane1 = cpattr1;
                                                    opening.crossMeasPlane2 = cpattr2;
                                                    // Each cross measure is the perpendicular distance
                                                    // from the centre to its side plane.
                                                    opening.CrossMeas1 = location.DistanceTo(locationOnFinishFace);
                                                    opening.CrossMeas2 = location.DistanceTo(locationOnFinishFace2);
                                                    opening.Depth = distance;
                                                    opening.InsertionPoint = location;
                                                    opening.DepthPoint = depthLocation;
                                                  
                                                    // Only round types return a result here. For any
                                                    // other type, including a rectangular opening, the
                                                    // operation is not returned and the method ends with
                                                    // an empty list.
                                                    if (type == CutType.RoundOpening)
                                                    {
                                                        if (!isBoundingParallelToPerpendicularestSide)
                                                        {
                                                            // A blind round opening is reported as RoundHole; a
                                                            // through opening keeps RoundOpening.
                                                            opening.Type = CutType.RoundHole;
                                                        }

                                                        // Uses the first cylindrical cut face; without one
                                                        // the access throws, and the catch turns that into
                                                        // an empty list.
                                                        CylindricalFace cylFace = null;
                                                        foreach (var cutFace in cut.CutFaces)
                                                        {
                                                            if (cutFace.F is CylindricalFace)
                                                            {
                                                                cylFace = (CylindricalFace)cutFace.F;
                                                                break;
                                                            }
                                                        }
                                                        // get_Radius(0) gives a vector whose length is the
                                                        // radius. Its length is taken as the distance from
                                                        // location to location plus that vector, and the
                                                        // diameter is twice that value.
                                                        XYZ radius = cylFace.get_Radius(0);
                                                        opening.Radius = location.DistanceTo(location + radius);
                                                        opening.Diameter = opening.Radius * 2;
                                                        return new List<ICut>() { opening };
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch
            { }
            return new List<ICut>();
        }
    }
}
