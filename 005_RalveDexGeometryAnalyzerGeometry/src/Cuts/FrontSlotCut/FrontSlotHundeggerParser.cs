/*
 * Turns one slot cut into a single rectangular-hole record. The slot bounding provider supplies
 * the slot's planes, center line and face intersection points, and Calculate reads the insertion
 * point, length, width, depth and three angles off them. The result is a one-element list, or an
 * empty list when the provider gives null or any step throws.
 */
using RalveDex.ElementExtentions;
using RalveDex.Geometry.Extensions;
using RalveDex.GeometryAnalyzer.Enums;
using RalveDex.GeometryAnalyzer.GeometryParsers.BeamParsers.Interfaces;
using RalveDex.GeometryAnalyzer.GeometryParsers.Cuts.CutTypes;
using RalveDex.GeometryAnalyzer.Models;
using RalveDex.Utilities;

using System;
using System.Collections.Generic;

namespace RalveDex.GeometryAnalyzer.GeometryParsers.Cuts.FrontSlotCut
{
    public class FrontSlotHundeggerParser : ICutParser
    {
        private DocumentContainer _docH;
        /// <summary>
        /// Source of every plane, line and point that Calculate measures.
        /// </summary>
        private ISlotCutBoundingProvider _slotCutBoundingProvider;

        public FrontSlotHundeggerParser(DocumentContainer docH, ISlotCutBoundingProvider slotCutBoundingProvider)
        {
            _docH = docH;
            _slotCutBoundingProvider = slotCutBoundingProvider;
        }

        #region Main

        public List<ICut> Calculate(IParsedBeam beamM, CutInfo cut)
        {
            try
            {
                var slotCutBoundigInfo = _slotCutBoundingProvider.Provide(new SlotBoundingProviderArgs { BeamM = beamM, Cut = cut });
                // With no bounding info there is nothing to measure, so the empty list at the end
                // of this block is returned.
                if (slotCutBoundigInfo != null)
                {
                    var ret = new EndSlotCut(cut);
                    // The record is an EndSlotCut, but its Type is set to RectangularHole, and
                    // that Type is what callers see.
                    ret.Type = CutType.RectangularHole;
                    // Projecting the center line onto the bottom plane puts the insertion point,
                    // which is the projection's midpoint, on the slot floor. The depth below is
                    // measured from that same point to the cut position plane.
                    var proj = slotCutBoundigInfo.BottomPlane.Project(slotCutBoundigInfo.CenterLine as Autodesk.Revit.DB.Line);
                    ret.InsertionPoint = proj.MiddlePoint();
                    ret.DistanceFromStart1 = CutParsingHelperUtils.DistanceFromStart(ret.InsertionPoint, beamM.BP.StartPlaneForDistance);
                    ret.DistanceFromReferenceSide = ret.InsertionPoint.DistanceTo(slotCutBoundigInfo.SlotBoundigMainInfo.RSP);
                    ret.CutLenght = slotCutBoundigInfo.CenterLine.ApproximateLength;
                    ret.CutWidth = Geometry.PlaneUtils.GetDistanceBetweenPlanes(slotCutBoundigInfo.LeftPlane, slotCutBoundigInfo.RightPlane);
                    ret.CutDepth = proj.MiddlePoint().DistanceTo(slotCutBoundigInfo.SlotBoundigMainInfo.CPP);
                    var vAngle = CurveExtensions.Direction(slotCutBoundigInfo.FacesPlanesInterectiosnInfo.LfcplToEnd);
                    // The edge direction is flipped to face the beam's right plane, so the angle
                    // comes out the same whichever end the edge line was drawn from.
                    if (!vAngle.IsVectorPointingToPlaneDirection(beamM.BP.Right))
                        vAngle = vAngle.Negate();
                    ret.Angle = vAngle.GetAngleOnPlane(slotCutBoundigInfo.SlotBoundigMainInfo.LSP.Normal, slotCutBoundigInfo.SlotBoundigMainInfo.CPP);



                    var vBevel = CurveExtensions.Direction(slotCutBoundigInfo.FacesPlanesInterectiosnInfo.LfcplToEnd);
                    // For the bevel, the same edge direction is flipped toward the left plane
                    // instead and measured against the vector from OcplepOnEnd to CplepOnEnd.
                    if (!vBevel.IsVectorPointingToPlaneDirection(beamM.BP.Left))
                        vBevel = vBevel.Negate();
                    var ccc = VectorExtentions.GetVector(slotCutBoundigInfo.FacesPlanesInterectiosnInfo.OcplepOnEnd, slotCutBoundigInfo.FacesPlanesInterectiosnInfo.CplepOnEnd);
                    ret.Bevel = slotCutBoundigInfo.SlotBoundigMainInfo.CPP.Normal.GetAngleOnPlane(ccc, vBevel);
                    // Results above π are shifted down by 2π so the bevel lands in (-π, π]; for
                    // example, 3π/2 becomes -π/2.
                    if (ret.Bevel > Math.PI)
                        ret.Bevel = ret.Bevel - 2 * Math.PI;

                    var vRotation = slotCutBoundigInfo.SlotBoundigMainInfo.LSFP.Normal;
                    // The LSFP normal is turned toward the right side plane and serves as the
                    // reference for measuring rotation between the reversed BottomLeft direction
                    // and the edge direction.
                    if (!vRotation.IsVectorPointingToPlaneDirection(slotCutBoundigInfo.SlotBoundigMainInfo.RSP))
                        vRotation = vRotation.Negate();


                    ret.Rotation = CurveExtensions.Direction(slotCutBoundigInfo.BottomLeft).Negate().GetAngleOnPlane(CurveExtensions.Direction(slotCutBoundigInfo.FacesPlanesInterectiosnInfo.LfcplToEnd), vRotation);
                    // The same shift as for the bevel applies; for example, 5π/3 becomes -π/3.
                    if (ret.Rotation > Math.PI)
                        ret.Rotation = ret.Rotation - 2 * Math.PI;

                    // The planes and the whole bounding info stay on the record, so later steps
                    // can read them without asking the provider again.
                    ret.CutPositionPlane = slotCutBoundigInfo.SlotBoundigMainInfo.CPP;
                    ret.LeftSidePlane = slotCutBoundigInfo.SlotBoundigMainInfo.LSP;
                    ret.RightSidePlane = slotCutBoundigInfo.SlotBoundigMainInfo.RSP;
                    ret.SlotBoundig = slotCutBoundigInfo;
                    ret.EndCutPosition = slotCutBoundigInfo.SlotBoundigMainInfo.EndCutPosition;
                    return new List<ICut> { ret };
                }
                return new List<ICut> { };




            }
            catch (Exception ex)
            {

            }
            // This line is reached only after an exception is caught, so a failed measurement
            // yields an empty list instead of propagating.
            return new List<ICut>();
        }

        #endregion
    }
}
