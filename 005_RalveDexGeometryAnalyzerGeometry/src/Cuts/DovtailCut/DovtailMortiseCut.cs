/*
 * Turns a dovetail family instance that cuts a beam into a DovtailMortise record for machining.
 * Calculate first checks the element's CNC parameters. CreateDovtailTenonFromElement then places
 * the element against the beam's bounding planes. The plane nearest the element's location point
 * is the end plane, and the plane whose direction best matches the element's facing orientation is
 * the side plane. The side plane must be one of the end plane's two side planes, and which one it
 * matches sets the reference edge. Each failure path ends in null or an empty list.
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
    public class DovtailMortiseCut : ICutParser
    {
        public List<ICut> Calculate(IParsedBeam beam, CutInfo cut)
        {
            try
            {
                // Only the dovetail test is applied here; cut.Type is checked separately in
                // IsPossibleDovtailMortiseCuts. A null record, a cutting element that is not a
                // family instance, or any exception gives an empty list.
                if (cut != null && cut.CuttingElement != null && ElementFilteringUtils.IsDovtailElement(cut.CuttingElement as FamilyInstance))
                {
                    List<ICut> list = new List<ICut>();
                    DovtailMortise tenon = CreateDovtailTenonFromElement(beam, cut.CuttingElement as FamilyInstance);
                    if (tenon != null)
                    {
                        list.Add(tenon);
                    }

                    return list;
                }
            }
            catch
            { }
            return new List<ICut>();
        }

        /// <summary>
        /// Returns null unless the element has a location point, a nearest beam plane exists, and
        /// the side plane found from FacingOrientation is a valid position other than the end
        /// plane's.
        /// </summary>
        public static DovtailMortise CreateDovtailTenonFromElement(IParsedBeam beamM, FamilyInstance tenon)
        {
            try
            {
                if (beamM != null && tenon != null)
                {
                    XYZ location = LocationUtils.GetLocationPointPoint(tenon);
                    if (location != null)
                    {
                        Plane endPlane = beamM.BP.FindNearestPlaneToPoint(location);
                        if(endPlane != null)
                        {
                            CutPosition endPlanePos = beamM.BP.FindPositionByNormal(endPlane.Normal);
                            CutPosition cutPosition = CutPosition.None;
                            // The side plane is the one with the smallest angle to the element's
                            // facing direction; cutPosition reports where that plane lies, and
                            // None means no plane was found.
                            Plane sidePlane = beamM.BP.FindPlaneBySmallestAngleToDirInRegardsOfRightPlane(tenon.FacingOrientation, out cutPosition);
                            // The facing direction must select a face other than the end face
                            // itself.
                            if (cutPosition != CutPosition.None && cutPosition != endPlanePos && sidePlane != null)
                            {
                                Plane cpattr1 = null, cpattr2 = null;
                                // cpattr1 and cpattr2 are the two side planes next to the end
                                // plane. The side plane's normal must equal one of their normals
                                // within a tolerance of 0.0001.
                                beamM.BP.FindLeftRightSidePlanesForCutPossition(endPlane, ref cpattr1, ref cpattr2);

                                if (cpattr1 != null && cpattr2 != null)
                                {
                                    if (sidePlane.Normal.IsTwoPointsEqualByDoubleComparison(cpattr1.Normal, 0.0001) 
                                        || sidePlane.Normal.IsTwoPointsEqualByDoubleComparison(cpattr2.Normal, 0.0001))
                                    {
                                        // ReferenceEdge is BottomEdge when the side plane matches
                                        // cpattr1 and TopEdge when it matches cpattr2. Reference
                                        // side is read from the instance with -1 as the default,
                                        // and every other parameter from its type (Symbol).
                                        // DistanceFromStart is measured from the location point to
                                        // the beam's StartPlaneForDistance.
                                        return  new DovtailMortise()
                                        {
                                            DistanceFromStart = CutParsingHelperUtils.DistanceFromStart(LocationUtils.GetLocationPointPoint(tenon), beamM.BP.StartPlaneForDistance),


                                            Position = endPlanePos,
                                            ReferenceSide = ParameterUtils.GetParameterValueAsInteger(tenon, "CNC Reference side", -1),

                                            Offset = ParameterUtils.GetParameterValueAsDoubleNotNullable(tenon.Symbol, "CNC Offset"),
                                            AddDepth = ParameterUtils.GetParameterValueAsDoubleNotNullable(tenon.Symbol, "CNC Add. depth"),
                                            Rotation = ParameterUtils.GetParameterValueAsDoubleNotNullable(tenon.Symbol, "CNC Rotation"),
                                            Width = ParameterUtils.GetParameterValueAsDoubleNotNullable(tenon.Symbol, "CNC Width"),
                                            Cone = ParameterUtils.GetParameterValueAsDoubleNotNullable(tenon.Symbol, "CNC Cone"),
                                            Depth = ParameterUtils.GetParameterValueAsDoubleNotNullable(tenon.Symbol, "CNC Depth"),
                                            MiddlePlane = ParameterUtils.GetParameterValueAsDoubleNotNullable(tenon.Symbol, "CNC Center run"),

                                            SplinterFree = ParameterUtils.GetParameterValueString(tenon.Symbol, "CNC Splinter free"),
                                            ReferenceEdge = sidePlane.Normal.IsTwoPointsEqualByDoubleComparison(cpattr1.Normal, 0.0001) ? ReferenceEnumerationType.BottomEdge : ReferenceEnumerationType.TopEdge,
                                        };
                                    }
                                }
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
        /// True only when the cut is a dovetail element and was also classified as DovtailMortise.
        /// </summary>
        public static bool IsPossibleDovtailMortiseCuts(IParsedBeam beam, CutInfo cut)
        {
            return (cut != null && cut.CuttingElement != null && ElementFilteringUtils.IsDovtailElement(cut.CuttingElement as FamilyInstance) 
                && cut.Type == CutType.DovtailMortise);
        }
    }
}
