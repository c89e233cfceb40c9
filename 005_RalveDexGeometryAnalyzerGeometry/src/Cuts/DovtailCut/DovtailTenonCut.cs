/*
 * Builds a DovtailTenon record from a dovetail family instance attached to a beam. Calculate uses
 * a horizontal orientation for cuts at the Left position and vertical for all others.
 * CreateDovtailTenonFromElement then picks the beam face whose direction is closest to the reverse
 * of the element's facing orientation and finds that face's two neighbouring side planes. It fills
 * the record from the element's CNC parameters and from the element's distance to the second side
 * plane.
 */
using RalveDex.GeometryAnalyzer.GeometryParsers.BeamParsers.Interfaces;
using RalveDex.GeometryAnalyzer.GeometryParsers.Cuts.CutTypes;
using RalveDex.GeometryAnalyzer.Models;
using RalveDex.ElementUtils;
using RalveDex.ElementExtentions;
using RalveDex.Utilities;
using RalveDex.Geometry;
using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;
using RalveDex.GeometryAnalyzer.Utils;
using RalveDex.GeometryAnalyzer.Enums;
using RalveDex.Common.CoordinationUtils;
using RalveDex.Common.UI.Utils;

namespace RalveDex.GeometryAnalyzer.GeometryParsers.Cuts.DovtailCut
{
    public class DovtailTenonCut : ICutParser
    {
        public List<ICut> Calculate(IParsedBeam beam, CutInfo cut)
        {
            try
            {
                List<ICut> list = new List<ICut>();
                // cut itself is not null-checked, so a null record throws and the catch returns an
                // empty list. This is the same IsDovtailElement test the mortise parser uses; only
                // cut.Type in IsPossibleDovtailTenonCuts tells the two apart.
                if (cut.CuttingElement != null && ElementFilteringUtils.IsDovtailElement(cut.CuttingElement as FamilyInstance))
                {
                    DovtailTenon tenon = CreateDovtailTenonFromElement(beam, cut.CuttingElement as FamilyInstance, cut.Position == CutPosition.Left ? VectorDirection.Horizontal : VectorDirection.Vertical );
                    if (tenon != null)
                    {
                        list.Add(tenon);
                    }
                }
                return list;
            }
            catch
            { }
            return new List<ICut>();
        }

        public static DovtailTenon CreateDovtailTenonFromElement(IParsedBeam beamM, FamilyInstance tenon, VectorDirection orientation)
        {
            try
            {
                if (beamM != null && tenon != null)
                {

                    XYZ location = LocationUtils.GetLocationPointPoint(tenon);
                    if (location != null)
                    {
                        CutPosition cutPosition = CutPosition.None;
                        // The facing orientation is negated here, so the chosen plane is the one
                        // whose direction is closest to the opposite of the facing. Unlike the
                        // mortise parser, no end plane is compared.
                        Plane sidePlane = beamM.BP.FindPlaneBySmallestAngleToDirInRegardsOfRightPlane(tenon.FacingOrientation.Negate(), out cutPosition);
                        if(cutPosition != CutPosition.None && sidePlane != null)
                        {
                            Plane cpattr1 = null, cpattr2 = null;
                            beamM.BP.FindLeftRightSidePlanesForCutPossition(sidePlane, ref cpattr1, ref cpattr2);
                            if (cpattr1 != null && cpattr2 != null)
                            {
                                // Angle is fixed at a right angle (PI/2). CrossMeas is the
                                // perpendicular distance from the location point to cpattr2, taken
                                // as the length to its projection on that plane; a point 40 units
                                // from that side gives 40.
                                return new DovtailTenon()
                                {
                                    Orientation = orientation,
                                    DistanceFromStart = CutParsingHelperUtils.DistanceFromStart(LocationUtils.GetLocationPointPoint(tenon), beamM.BP.StartPlaneForDistance),
                                    Angle = Math.PI / 2,
                                    Position = cutPosition,
                                    ReferenceSide = ParameterUtils.GetParameterValueAsInteger(tenon, "CNC Reference side", -1),

                                    Offset = ParameterUtils.GetParameterValueAsDoubleNotNullable(tenon.Symbol, "CNC Offset"),
                                    Rotation = ParameterUtils.GetParameterValueAsDoubleNotNullable(tenon.Symbol, "CNC Rotation"),
                                    Width = ParameterUtils.GetParameterValueAsDoubleNotNullable(tenon.Symbol, "CNC Width"),
                                    Cone = ParameterUtils.GetParameterValueAsDoubleNotNullable(tenon.Symbol, "CNC Cone"),
                                    Depth = ParameterUtils.GetParameterValueAsDoubleNotNullable(tenon.Symbol, "CNC Depth"),
                                    CrossMeas = location.DistanceTo(ProjectionUtils.PointProjectionOnPlane(cpattr2, location)),
                                    MiddlePlane = ParameterUtils.GetParameterValueAsDoubleNotNullable(tenon.Symbol, "CNC Center run"),
                                };
                            }
                        }
                    }
                }
            }
            catch
            { }
            return null;
        }

        /// <summary>
        /// True only for a dovetail element whose cut was classified as DovtailTenon.
        /// </summary>
        public static bool IsPossibleDovtailTenonCuts(IParsedBeam beam, CutInfo cut)
        {
            return (cut != null && cut.CuttingElement != null && ElementFilteringUtils.IsDovtailElement(cut.CuttingElement as FamilyInstance)
                && cut.Type == CutType.DovtailTenon);
        }
    }
}
