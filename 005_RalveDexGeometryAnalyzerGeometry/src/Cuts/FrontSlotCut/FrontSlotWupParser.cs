/*
 * Turns one slot cut at a beam end into an EndSlotCutout record, taking every measurement from the
 * slot bounding provider's planes, center line and face intersection points. Depth, width and
 * length come first, then the insertion point and a default width curve, then angle, bevel and
 * rotation. Angle and rotation are each folded by subtracting π when they exceed π. When angle and
 * rotation are both non-zero, the rotation is dropped and the width curve may move to the other
 * edge. An empty list is returned when the provider gives null or a step throws.
 */
using RalveDex.ElementExtentions;
using RalveDex.Geometry;
using RalveDex.Geometry.Extensions;
using RalveDex.GeometryAnalyzer.Enums;
using RalveDex.GeometryAnalyzer.GeometryParsers.BeamParsers.Interfaces;
using RalveDex.GeometryAnalyzer.GeometryParsers.Cuts.CutTypes;
using RalveDex.GeometryAnalyzer.Models;
using RalveDex.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;

namespace RalveDex.GeometryAnalyzer.GeometryParsers.Cuts.FrontSlotCut
{
    public class FrontSlotWupParser : ICutParser
    {
        private DocumentContainer _docH;
        private ISlotCutBoundingProvider _slotCutBoundingProvider;

        public FrontSlotWupParser(DocumentContainer docH, ISlotCutBoundingProvider slotCutBoundingProvider)
        {
            _docH = docH;
            _slotCutBoundingProvider = slotCutBoundingProvider;
        }

        #region Main

        public List<ICut> Calculate(IParsedBeam beamM, CutInfo cut)
        {
            try
            {
                var slotCutBoundingInfo = _slotCutBoundingProvider.Provide(new SlotBoundingProviderArgs { BeamM = beamM, Cut = cut });
                if (slotCutBoundingInfo != null)
                {
                    var eslotCut = new EndSlotCut(cut);
                    eslotCut.Type = CutType.EndSlotCutout;
                    // Here the center line length becomes the depth, and the shortest line to the
                    // end side becomes the length.
                    eslotCut.CutDepth = slotCutBoundingInfo.CenterLine.ApproximateLength;
                    eslotCut.CutWidth = PlaneUtils.GetDistanceBetweenPlanes(slotCutBoundingInfo.LeftPlane, slotCutBoundingInfo.RightPlane);
                    // If LinesToEndSide is empty, FirstOrDefault yields null, the property access
                    // throws, and the catch leads to an empty list.
                    eslotCut.CutLenght = slotCutBoundingInfo.FacesPlanesInterectiosnInfo.LinesToEndSide.OrderBy(x => x.ApproximateLength).FirstOrDefault().ApproximateLength;

                    // Despite their names, cplspLine and ocplspLine are points: the midpoints of
                    // the edges Cplsp–Cplep and Ocplsp–Ocplep, later compared by distance to the
                    // end side plane.
                    var cplspLine = PointUtils.GetMiddlePoint(slotCutBoundingInfo.FacesPlanesInterectiosnInfo.Cplsp, slotCutBoundingInfo.FacesPlanesInterectiosnInfo.Cplep);
                    var ocplspLine = PointUtils.GetMiddlePoint(slotCutBoundingInfo.FacesPlanesInterectiosnInfo.Ocplsp, slotCutBoundingInfo.FacesPlanesInterectiosnInfo.Ocplep);
                    eslotCut.WidthCurve = LineUtils.NewLineBound(slotCutBoundingInfo.FacesPlanesInterectiosnInfo.Ocplsp, slotCutBoundingInfo.FacesPlanesInterectiosnInfo.Ocplep);
                    // The start point of the edge whose midpoint is nearer the end side plane
                    // becomes the insertion point; on a tie, Ocplsp wins.
                    eslotCut.InsertionPoint = cplspLine.DistanceTo(slotCutBoundingInfo.SlotBoundigMainInfo.ESP) < ocplspLine.DistanceTo(slotCutBoundingInfo.SlotBoundigMainInfo.ESP) ? slotCutBoundingInfo.FacesPlanesInterectiosnInfo.Cplsp : slotCutBoundingInfo.FacesPlanesInterectiosnInfo.Ocplsp;

                    var angle = AngleUtils.GetAngleOnPlane(VectorExtentions.GetVector(slotCutBoundingInfo.FacesPlanesInterectiosnInfo.OcplepOnEnd, slotCutBoundingInfo.FacesPlanesInterectiosnInfo.CplepOnEnd), slotCutBoundingInfo.SlotBoundigMainInfo.CPP.Normal, slotCutBoundingInfo.EndPlane.Normal);
                    eslotCut.Angle = angle;

                    // Folding by π maps, for example, 4π/3 to π/3.
                    if (eslotCut.Angle > Math.PI)
                        eslotCut.Angle = eslotCut.Angle - Math.PI;


                    // For a Left end position the bevel reference switches at π/2. Up to π/2 the
                    // bevel runs from the edge direction to the LSP normal; beyond it, from the
                    // RSP normal to the edge direction.
                    if (slotCutBoundingInfo.SlotBoundigMainInfo.EndCutPosition == CutPosition.Left)
                    {
                        if (DoubleUtilities.IsLessOrEqual(eslotCut.Angle, Math.PI / 2))
                            eslotCut.Bevel = AngleUtils.GetAngleOnPlane(slotCutBoundingInfo.FacesPlanesInterectiosnInfo.LfcplToEnd.Direction, slotCutBoundingInfo.SlotBoundigMainInfo.LSP.Normal, slotCutBoundingInfo.SlotBoundigMainInfo.CPP.Normal);
                        else
                            eslotCut.Bevel = AngleUtils.GetAngleOnPlane(slotCutBoundingInfo.SlotBoundigMainInfo.RSP.Normal, slotCutBoundingInfo.FacesPlanesInterectiosnInfo.LfcplToEnd.Direction, slotCutBoundingInfo.SlotBoundigMainInfo.CPP.Normal);


                    }
                    else
                    {
                        // Other positions always measure from the LSP normal to the edge
                        // direction.
                        eslotCut.Bevel = AngleUtils.GetAngleOnPlane(slotCutBoundingInfo.SlotBoundigMainInfo.LSP.Normal, slotCutBoundingInfo.FacesPlanesInterectiosnInfo.LfcplToEnd.Direction, slotCutBoundingInfo.SlotBoundigMainInfo.CPP.Normal);
                    }

                    // Rotation compares CutDirToEndSidePlane with the ESP normal about the RSP
                    // normal, with the operand order swapped between Left and other positions.
                    if (slotCutBoundingInfo.SlotBoundigMainInfo.EndCutPosition == CutPosition.Left)
                        eslotCut.Rotation = AngleUtils.GetAngleOnPlane(slotCutBoundingInfo.CutDirToEndSidePlane, slotCutBoundingInfo.SlotBoundigMainInfo.ESP.Normal, slotCutBoundingInfo.SlotBoundigMainInfo.RSP.Normal);
                    else
                        eslotCut.Rotation = AngleUtils.GetAngleOnPlane(slotCutBoundingInfo.SlotBoundigMainInfo.ESP.Normal, slotCutBoundingInfo.CutDirToEndSidePlane, slotCutBoundingInfo.SlotBoundigMainInfo.RSP.Normal);
                    if (eslotCut.Rotation > Math.PI)
                        eslotCut.Rotation = eslotCut.Rotation - Math.PI;

                    // When both angle and rotation are non-zero under the tolerance check,
                    // rotation is cleared; for example, angle π/6 with rotation π/12 ends as angle
                    // π/6 and rotation 0.
                    if (!DoubleUtilities.IsDoublesEqual(eslotCut.Angle, 0.0) && !DoubleUtilities.IsDoublesEqual(eslotCut.Rotation, 0.0))
                    {
                        eslotCut.Rotation = 0;

                        // If the Cplsp edge is the farther one, the insertion point was Ocplsp, so
                        // the width curve switches to the Cplsp–Cplep edge projected onto the cut
                        // position plane. Apart from an exact tie, the width curve in this case
                        // therefore always lies on the edge opposite the insertion point.
                        if (cplspLine.DistanceTo(slotCutBoundingInfo.SlotBoundigMainInfo.ESP) > ocplspLine.DistanceTo(slotCutBoundingInfo.SlotBoundigMainInfo.ESP))
                        {

                            Autodesk.Revit.DB.Line repLine = LineUtils.NewLineBound(slotCutBoundingInfo.FacesPlanesInterectiosnInfo.Cplsp, slotCutBoundingInfo.FacesPlanesInterectiosnInfo.Cplep);
                            repLine = slotCutBoundingInfo.SlotBoundigMainInfo.CPP.Project(repLine);
                            eslotCut.WidthCurve = repLine;


                        }


                    }

                    eslotCut.CutPositionPlane = slotCutBoundingInfo.SlotBoundigMainInfo.CPP;
                    eslotCut.LeftSidePlane = slotCutBoundingInfo.SlotBoundigMainInfo.LSP;
                    eslotCut.RightSidePlane = slotCutBoundingInfo.SlotBoundigMainInfo.RSP;
                    eslotCut.SlotBoundig = slotCutBoundingInfo;
                    eslotCut.EndCutPosition = slotCutBoundingInfo.SlotBoundigMainInfo.EndCutPosition;
                    return new List<ICut>() { eslotCut };
                }
                return new List<ICut>();
            }
            catch (Exception ex)
            {

            }
            // This line is reached only when an exception is caught.
            return new List<ICut>();
        }

        #endregion
    }
}
