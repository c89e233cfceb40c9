/*
 * Builds, sizes and orients the opening family instance that an ElementPair places where a cutting
 * element passes through a host, and exposes the pair's stored and displayed data.
 * AddOpeningInWall finds the intersection points and faces, derives an insertion point and
 * half-sizes, creates the instance, then calls SetOpeningDimmensionsAndParametersInWall and
 * CalculateAndSetDepthForNotFullInterference on it. The floor variant writes the same b, h, D and
 * depth parameters from its own formula. When OpeningStatus is Exported, the stored InsertedPoint
 * and InsertedDimentions are reused instead of recomputed values. In the other cases each computed
 * size is written back into InsertedDimentions. oElement, FullIntersect and CalculatedInsertPoint
 * are instance state shared across these steps, and the rest of the file is property accessors
 * used for XML persistence and for tree-list display columns.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using Ac.Mui;
using RalveDex.ElementUtils;
using RalveDex.ElementUtils.StorageClasses;
using RalveDex.ElementUtils.CreateElementUtils;
using RalveDex.Geometry;
using RalveDex.Utilities;
using RalveDex.Revit.Extentions.Utilities;
using RalveDex.Revit.UnitUtilities;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using RalveDex.Revit.Extentions.CutOpening.Interfaces;
using RalveDex.Revit.Extentions.Common.Openings;
using RalveDex.Revit.Extentions.InsertElements.InsertElements;
namespace RalveDex.Revit.Extentions.CutOpening.PersistenceData
{
    public partial class ElementPair : IPair
    {
        #region Private and Public Functions

        /// <summary>
        /// Set full dimmensions and parameters of opening in mlcurve
        /// </summary>
        /// <param name="object_width">Width of the FamilyInstance given by user or calculated</param>
        /// <param name="object_height">Height of the FamilyInstance given by user or calculated</param>
        /// <param name="horizontal_delta">Линейка по ширине отверстия. 0 - если нет</param>
        /// <param name="hostThicness">Толщина перекрытия</param>
        private void SetOpeningDimmensionsAndParametersInFloorCeilingRoof(
            double object_width,
            double object_height,
            double horizontal_delta,
            double hostThicness)
        {
            #region For Location curve

            // CurrentElementForm selects the shape of the opening being written, while ElementForm
            // is checked separately inside each case to handle a shape that differs from it; any
            // other shape value skips straight to the depth parameter.
            OpeningShape shapeForDia = CurrentElementForm;
            switch (shapeForDia)
            {
                    #region Circle 

                case OpeningShape.Round:
                    #region Diameter

                    Parameter parD = ParameterUtils.GetParameter(oElement, GlobalParametersOpenings.D_ParameterName);
                    if (parD != null
                        && parD.StorageType == StorageType.Double)
                    {
                        // An exported opening takes its diameter from InsertedDimentions.Dim1
                        // unchanged, so this branch relies on InsertedDimentions having been
                        // filled before.
                        if (OpeningStatus == OpeningType.Exported)
                            parD.Set(InsertedDimentions.Dim1);
                        else
                        {
                            double Diameter = 0;
                            // A rectangular element inside a round opening gets twice the larger
                            // input as its diameter; for example widths 0.3 and 0.2 give Max(0.3,
                            // 0.2) * 2 = 0.6.
                            if (ElementForm == OpeningShape.Rectangle)
                                Diameter = Math.Max(object_width, object_height) * 2;
                            else
                                Diameter = Dimentions.ActualDim1;
                             // The computed diameter is also stored in Dim1, the same slot the
                             // Exported branch reads, so a later exported pass reproduces it.
                             parD.Set(Diameter);
                            if (InsertedDimentions == null)
                                InsertedDimentions = new DimensionsInfo();
                            InsertedDimentions.Dim1 = Diameter;
                        }
                    }

                    #endregion
                    break;

                    #endregion

                    #region Rectangle 
                case OpeningShape.Rectangle:
                    #region Proverka
                    // A round element in a rectangular opening uses the height input for both
                    // sides, giving a square.
                    if (ElementForm == OpeningShape.Round)
                        object_width = object_height;
                    #endregion //Proverka

                    #region ДЛИНА

                    // b is written only when it is a writable double parameter; otherwise neither
                    // the family nor InsertedDimentions.Dim2 changes.
                    Parameter parb = ParameterUtils.GetParameter(oElement, GlobalParametersOpenings.b_ParameterName);
                    if (parb != null
                        && parb.StorageType == StorageType.Double
                        && !parb.IsReadOnly)
                    {
                        if (OpeningStatus == OpeningType.Exported)
                            parb.Set(InsertedDimentions.Dim2);
                        else
                        {
                            double length = 0;
                           
                            // The width is doubled and the delta added; for example object_width
                            // 0.25 and horizontal_delta 0.1 give 0.25 * 2 + 0.1 = 0.6.
                            length = (object_width * 2 + horizontal_delta);
                             parb.Set(length);

                            if (InsertedDimentions == null)
                                InsertedDimentions = new DimensionsInfo();
                            InsertedDimentions.Dim2 = length;
                        }
                    }

                    #endregion

                    #region Высота h

                    Parameter parh = ParameterUtils.GetParameter(oElement, GlobalParametersOpenings.h_ParameterName);
                    if (parh != null
                        && parh.StorageType == StorageType.Double
                        && !parh.IsReadOnly)
                    {
                        // For rectangles, h pairs with Dim1 and b with Dim2, matching the slots
                        // filled in the non-exported branches.
                        if (OpeningStatus == OpeningType.Exported)
                            parh.Set(InsertedDimentions.Dim1);
                        else
                        {
                            double heigth = 0;
                           
                            // The same horizontal_delta is added to the height as to the width, so
                            // both sides grow by the same amount.
                            heigth = (object_height * 2 + horizontal_delta);
                            parh.Set(heigth);

                            if (InsertedDimentions == null)
                                InsertedDimentions = new DimensionsInfo();
                            InsertedDimentions.Dim1 = heigth;
                        }
                    }

                    #endregion

                    break;
                    #endregion
            }

            #endregion
            // Depth is set to the host thickness whatever the shape, and only when the parameter
            // is found under one of its language names.
            Parameter parDepth = ParameterUtils.GetMultiLanguageParameter(oElement, GlobalParametersOpenings.ParameterName_Depth);
            if (parDepth != null)
                parDepth.Set(hostThicness);
        }

        /// <summary>
        /// Set family instance rotate parameter
        /// </summary>
        /// <param name="oElementPair">ElementPair instance</param>
        /// <param name="faceNormal">Face normal of the intersecting face</param>
        public static void SetRotateParameter(ElementPair oElementPair, XYZ faceNormal)
        {
            // Every failure in this method is swallowed, so a missing parameter or a failed angle
            // calculation leaves the instance as it was without reporting anything.
            try
            {
                if (oElementPair != null && oElementPair.oElement != null)
                {
                  //Slope
                    try
                    {
                        // SetSlope writes the slope parameter and returns the angle. Only a
                        // non-zero slope leads to the rotate parameter being computed here.
                        double slope = SetSlope(oElementPair.oElement, faceNormal);
                        if (!DoubleUtilities.IsDoublesEqual(slope, 0))
                        {
                            #region For ducts

                            // Stored width and height vectors take precedence. The cutting
                            // element's curve is only asked for its own vectors when either stored
                            // vector is missing.
                            if (oElementPair.WidthVector != null && oElementPair.HeightVector != null)
                            {
                                try
                                {
                                    double rotateAngle = 0;
                                    rotateAngle = CommonForPROandSimple.GetFamilyRotateAngle(
                                    oElementPair.WidthVector.GetXYZ(),
                                    oElementPair.oElement as FamilyInstance);
                                    //Rotate angle
                                    ParameterUtils.SetParameterValue(oElementPair.oElement,
                                     Constants.ParameterName_Rotate, rotateAngle);
                                }
                                catch
                                {
                                }
                            }

                            #endregion //FOr ducts
                            else if (oElementPair.CuttingElement.oElement != null &&
                               oElementPair.CuttingElement.oElement is MEPCurve)
                            {
                                MEPCurve mepCurve = oElementPair.CuttingElement.oElement as MEPCurve;
                                RalveDex.Revit.Extentions.InsertElements.InsertElements.MepCurveWHVectors vectorsWH =
                                    MepCurveWidthHeightVectors.GetMepCurveWHVectors(mepCurve);

                                // If no vectors can be derived from the MEP curve, the rotate
                                // parameter is left untouched.
                                if (vectorsWH != null)
                                {
                                    double rotateAngle =
                                        CommonForPROandSimple.GetFamilyRotateAngle(
                                            vectorsWH,
                                            oElementPair.oElement as FamilyInstance);
                                    //Rotate angle
                                    ParameterUtils.SetParameterValue(oElementPair.oElement,
                                        Constants.ParameterName_Rotate, rotateAngle);
                                }
                            }
                        }
                        else
                        {
                            // With zero slope the rotate parameter is not computed here; the
                            // decision is handed to CorrectRotationForOpeningIfNeeded.
                            CorrectRotationForOpeningIfNeeded(oElementPair);
                        }

                        // The document is regenerated after the slope and rotation parameters
                        // change, so that any later read of the instance geometry reflects them.
                        oElementPair.oElement.Document.Regenerate();
                    }
                    catch
                    {
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Sets the slope parameter of the element from the angle between the face normal and the Z axis
        /// </summary>
        /// <param name="element">Element to set the slope parameter on</param>
        /// <param name="faceNormal">Face normal of the intersecting face</param>
        public static double SetSlope(Element element, XYZ faceNormal)
        {
            // AngleTo yields a value between 0 and π. The following Abs and modulo only alter the
            // result when it equals π, mapping it to 0. For example a normal (0,0,-1) gives π,
            // which becomes 0, the same as (0,0,1), while (1,0,0) gives π/2.
            double slopeRad = faceNormal.AngleTo(XYZ.BasisZ);

            slopeRad = Math.Abs(slopeRad);

            slopeRad = slopeRad % (Math.PI);

            //set in the cylinder slope parameter the slope angle in rad
            ParameterUtils.SetParameterValue(element, Constants.ParameterName_Slope, slopeRad);
            // The returned angle is what SetRotateParameter compares against zero to pick its
            // branch.
            return slopeRad;
        }

        #region 
        
        /// <summary>
        /// Обновление и создание информации об 1 отверстии в М Линии
        /// </summary>
        /// <param name="uiApp">Revit UIApplication</param>
        private void AddOpeningInWall(UIApplication uiApp)
        {
            // Both lists are filled by FindIntersectionPointAndFaces, and each point has its
            // matching face at the same index.
            List<Face> intersectingFaces = new List<Face>();
            List<XYZ> intersectingPoints = new List<XYZ>();
            
            FindIntersectionPointAndFaces(uiApp, ref intersectingFaces, ref intersectingPoints);

            #region Size and marker

            // An exported opening also goes ahead with more than two intersection points. The code
            // below indexes intersectingFaces[0] and intersectingPoints[0] and [1] (each point comes
            // with its face), so with fewer than two points no opening is made and the insertion
            // reports false.
            if (intersectingPoints != null && (intersectingPoints.Count == 2 ||
                (OpeningStatus == OpeningType.Exported && intersectingPoints.Count > 2)))
            {
                //1. Получение размеров на основе точек
                double hostThicness = GetHostThickness(uiApp);

                XYZ insertionPoint = null;
                // The first intersecting face is the default host face. The recalculation below
                // may replace it with the face that holds the on-axis point.
                Face insertionFace = intersectingFaces[0];

                // An exported opening is placed at the stored InsertedPoint, so its position does
                // not follow the current intersection.
                if (OpeningStatus == OpeningType.Exported)
                    insertionPoint = InsertedPoint.GetXYZ();
                else
                {
                    // A new opening starts at the midpoint of the first two intersection points.
                    // RecalculateInsertionPointAndFaceForNotFullIntersection may then move it and
                    // sets FullIntersect, which CalculateAndSetDepthForNotFullInterference reads
                    // later.
                    insertionPoint = (intersectingPoints[0] + intersectingPoints[1])/2;

                    //check partial intersection for beams
                    FullIntersect =
                        RecalculateInsertionPointAndFaceForNotFullIntersection(
                            intersectingFaces, intersectingPoints, ref insertionPoint, ref insertionFace);
                }

                // Z is dropped here so that widthOpeningXY is the plan distance between the two
                // intersection points.
                XYZ beginXY = new XYZ(intersectingPoints[0].X, intersectingPoints[0].Y, 0);
                XYZ endXY = new XYZ(intersectingPoints[1].X, intersectingPoints[1].Y, 0);
                double widthOpeningXY = beginXY.DistanceTo(endXY);
                // The X and Y parts are zeroed so that distance_z is only the vertical separation
                // of the two points.
                beginXY = new XYZ(0, 0, intersectingPoints[0].Z);
                endXY = new XYZ(0, 0, intersectingPoints[1].Z);
                double distance_z = beginXY.DistanceTo(endXY);
                double width_without_draftorframe = 0; //Width of the opening without plaster&drywall or frame parameters
                // When the plan run through the wall exceeds the thickness, the extra horizontal
                // offset comes from Pythagoras. For example a run of 0.5 in a 0.3 wall gives
                // sqrt(0.25 - 0.09) = 0.4. A crossing within 0.001 of the thickness, or shorter,
                // keeps 0.
                if ((widthOpeningXY - hostThicness) > 0.001)
                {
                    width_without_draftorframe = Math.Sqrt(Math.Pow(widthOpeningXY, 2) - Math.Pow(hostThicness, 2));
                }

                // These are half-sizes: start_width is taken from ActualDim1 and start_height from
                // Dim2.
                double start_width = Dimentions.ActualDim1/2;
                double start_height = Dimentions.Dim2/2;

                // A round opening uses ActualDim1 for both half-sizes.
                if (CurrentElementForm == OpeningShape.Round)
                    start_height = Dimentions.ActualDim1/2;

                if (ElementForm == OpeningShape.Rectangle && CurrentElementForm == OpeningShape.Round)
                {
                    // A rectangular element in a round opening gets the half-diagonal of its
                    // section as the radius. For example Dim 0.6 by 0.8 gives sqrt(0.09 + 0.16) =
                    // 0.5 for both values.
                    start_height = (Math.Sqrt(Math.Pow(Dimentions.ActualDim1/2, 2) + Math.Pow(Dimentions.Dim2/2, 2)));
                    start_width = start_height;
                }
                // Fixed user sizes replace all derived values. For rectangles, start_width takes
                // the height constant and start_height the width constant.
                if (OpeningDimensionsType == OpeningSizeType.DefinedSize)
                {
                    if (CurrentElementForm == OpeningShape.Round)
                    {
                        start_width = OpeningDiameterConst/2;
                        start_height = OpeningDiameterConst/2;
                    }
                    else
                    {
                        start_width = OpeningHeightConst/2;
                        start_height = OpeningWidthConst/2;
                    }
                }

                // If no opening symbol exists for the shape, the method returns before any element
                // is created or CalculatedInsertPoint is recorded.
                FamilySymbol oFamSym = CutDocumentManager.GetOpeningSymbolByOpeningShape(uiApp.ActiveUIDocument.Document, CurrentElementForm);

                if (oFamSym == null)
                    return;

                // CalculatedInsertPoint records the point actually used, including the stored
                // point for exported openings.
                CalculatedInsertPoint = new XYZPoint(insertionPoint);
                
               //Create new Opening in Wall
                XYZ v0 = new XYZ(0, 0, 0);
                // The face normal is captured now and passed to the partial-intersection depth
                // step after creation.
                XYZ faceNormal = FaceUtils.GetNormal(insertionFace);
              

                // A creation failure is swallowed and leaves oElement null, so no parameters are
                // written.
                try
                {
                    oElement = CreateFamilyInstanceUtils.NewFamilyInstance(
                        uiApp.ActiveUIDocument.Document, insertionFace, insertionPoint,
                        v0, oFamSym);
                }
                catch
                {
                    oElement = null;
                }
                if (oElement != null)
                {
                    // The document is regenerated before parameters are set on the new instance.
                    DocumentRefreshUtils.RegenerateDocument(uiApp);
                    // Arguments are passed crosswise: start_height goes in as object_width and
                    // start_width as object_height. The oblique plan offset becomes
                    // horizontal_delta and distance_z becomes vertical_d.
                    SetOpeningDimmensionsAndParametersInWall(
                        oElement as FamilyInstance,
                        start_height,
                        start_width,
                        width_without_draftorframe,
                        distance_z, 
                        hostThicness);

                    // This runs after the host-thickness depth has been set, so for partially
                    // intersecting beams it can overwrite that value.
                    CalculateAndSetDepthForNotFullInterference(insertionPoint, faceNormal);
                }
            }

            #endregion
        }

        private void CalculateAndSetDepthForNotFullInterference(XYZ insertionPoint, XYZ insertionFaceNormal)
        {
            // The depth is only recomputed for a beam that was found not to cross the host fully,
            // and only when both section vectors are known.
            if (!FullIntersect && CuttingElement.ElementCategory == ElementCategory.Beams &&
                HeightVector != null && WidthVector != null)
            {
                var axis = CuttingElement.LocationLine.GetGeometryLine();

                // The beam axis point nearest the insertion point becomes the centre of the
                // section probe.
                XYZ axisPoint = PointUtils.GetNearestPoint(axis, insertionPoint);

                if (axisPoint != null)
                {

                    // Nine probe points are built from that centre: the centre itself, the four
                    // side midpoints, and the four corners of a Dim2-wide by Dim1-high section,
                    // offset by half sizes along HeightVector and WidthVector.
                    var axisPoint_heightDim_up = PointUtils.OffsetPoint(axisPoint,
                        Dimentions.Dim1/2, HeightVector.GetXYZ());
                    var axisPoint_heightDim_down = PointUtils.OffsetPoint(axisPoint,
                        Dimentions.Dim1/2, HeightVector.GetXYZ().Negate());

                    var axisPoint_widthDim_right = PointUtils.OffsetPoint(axisPoint,
                        Dimentions.Dim2/2, WidthVector.GetXYZ());
                    var axisPoint_widthDim_left = PointUtils.OffsetPoint(axisPoint,
                        Dimentions.Dim2/2, WidthVector.GetXYZ().Negate());

                    var axisPoint_up_right = PointUtils.OffsetPoint(axisPoint_heightDim_up,
                        Dimentions.Dim2/2, WidthVector.GetXYZ());
                    var axisPoint_up_left = PointUtils.OffsetPoint(axisPoint_heightDim_up,
                        Dimentions.Dim2/2, WidthVector.GetXYZ().Negate());

                    var axisPoint_down_right = PointUtils.OffsetPoint(axisPoint_heightDim_down,
                        Dimentions.Dim2/2, WidthVector.GetXYZ());
                    var axisPoint_down_left = PointUtils.OffsetPoint(axisPoint_heightDim_down,
                        Dimentions.Dim2/2, WidthVector.GetXYZ().Negate());

                    List<XYZ> pointsToProject = new List<XYZ>()
                {
                  axisPoint, axisPoint_heightDim_up, axisPoint_heightDim_down,
                  axisPoint_widthDim_right, axisPoint_widthDim_left, axisPoint_up_right,
                  axisPoint_up_left, axisPoint_down_right, axisPoint_down_left
                };
                    // The reference plane passes through the insertion point and lies on the host
                    // face, since its normal is the face normal.
                    var insertionPlane = PlaneUtils.NewPlane(insertionFaceNormal, insertionPoint);
                    // Probe points farther than Constants.PipeDefaultWidth from the plane origin
                    // are discarded before measuring.
                    pointsToProject.RemoveAll(point => point.DistanceTo(insertionPlane.Origin) > Constants.PipeDefaultWidth);
                    if (!CollectionUtils.IsNullOrEmptyIList(pointsToProject))
                    {
                        // The depth becomes the largest distance of any remaining probe point from
                        // the face plane.
                        double maxDistanceFromInsertFace = double.MinValue;
                        foreach (XYZ xyz in pointsToProject)
                        {
                            double distance = xyz.DistanceTo(ProjectionUtils.PointProjectionOnPlane(insertionPlane, xyz));
                            if (DoubleUtilities.IsMoreOrEqual(distance, maxDistanceFromInsertFace))
                                maxDistanceFromInsertFace = distance;
                        }

                        // Only a positive depth is written. If every point lies on the plane, or
                        // none remain after filtering, the host-thickness depth stays.
                        if (maxDistanceFromInsertFace > 0)
                        {
                            Parameter parDepth = ParameterUtils.GetMultiLanguageParameter(oElement,
                                GlobalParametersOpenings.ParameterName_Depth);
                            if (parDepth != null)
                                parDepth.Set(maxDistanceFromInsertFace);
                        }
                    }
                }
            }
        }

        private bool RecalculateInsertionPointAndFaceForNotFullIntersection(List<Face> intersectingFaces,
            List<XYZ> intersectingPoints, ref XYZ insertionPoint, ref Face insertionFace)
        {
            // The cutting element's location line is the reference that every intersection point
            // is tested against.
            var oLine = CuttingElement.LocationLine.GetGeometryLine();

            // An intersection counts as partial only when some, but not all, of the points lie on
            // the axis within 0.001. When all or none do, the midpoint and first face stay and
            // true is returned.
            if (!intersectingPoints.All(point => CurveUtils.IsOnCurve(oLine, point, 0.001)) &&
                intersectingPoints.Any(point => CurveUtils.IsOnCurve(oLine, point, 0.001)))
            {
                // Only the first two points are examined, and the one lying on the axis becomes
                // the insertion point.
                XYZ insertionPointTmp = !CurveUtils.IsOnCurve(oLine, intersectingPoints[0], 0.001) ? intersectingPoints[1] : intersectingPoints[0];

                // The insertion face becomes the face that projects that point onto itself within
                // 0.0001. List.Find yields null when no face qualifies.
                insertionFace = intersectingFaces.Find(face => insertionPointTmp.DistanceTo(face.Project(insertionPointTmp).XYZPoint) < 0.0001);

                insertionPoint = insertionPointTmp;
                // False is stored in FullIntersect by the caller, which enables the depth
                // recalculation for beams.
                return false;
            }
            return true;
        }

       

        /// <summary>
        /// Set full dimmensions and parameters of opening in wall
        /// </summary>
        /// <param name="oFamilyInstance">Family instance created in wall or floor</param>
        /// <param name="object_width">Width of the FamilyInstance given by user or calculated</param>
        /// <param name="object_height">Height of the FamilyInstance given by user or calculated</param>
        /// <param name="horizontal_delta">Width of the opening without plaster&amp;drywall or frame parameters</param>
        /// <param name="hostThickness">Host Thicness</param>
        public void SetOpeningDimmensionsAndParametersInWall(
            FamilyInstance oFamilyInstance,
            double object_width,
            double object_height,
            double horizontal_delta,
           double vertical_d,
            double hostThickness)
        {
            // Any exception here is swallowed, so parameters written before the failure stay set
            // and the remaining ones are skipped.
            try
            {
                #region For Wall

                OpeningShape shapeForDia = CurrentElementForm;
                switch (shapeForDia)
                {
                        #region Circle 

                    case OpeningShape.Round:
                        #region Diamater

                        Parameter parD = ParameterUtils.GetParameter(oFamilyInstance, GlobalParametersOpenings.D_ParameterName);
                        if (parD != null
                            && parD.StorageType == StorageType.Double)
                        {
                            if (OpeningStatus == OpeningType.Exported)
                                parD.Set(InsertedDimentions.Dim1);
                            else
                            {
                                double Diameter = 0;

                                // GetWHRecalculated turns the half-sizes and crossing offsets into
                                // full sizes, and the diameter is the larger of the two.
                                double object_width_tmp;
                                double object_height_tmp;
                                GetWHRecalculated(object_width, object_height, horizontal_delta, vertical_d,
                                    hostThickness,
                                    out object_width_tmp,
                                    out object_height_tmp);

                                Diameter = Math.Max(object_width_tmp, object_height_tmp);
                                parD.Set(Diameter);

                                if (InsertedDimentions == null)
                                    InsertedDimentions = new DimensionsInfo();
                                InsertedDimentions.Dim1 = Diameter;
                            }
                        }

                        #endregion
                        break;

                        #endregion

                        #region Rectangle 
                    case OpeningShape.Rectangle:
                        #region Proverka
                        // As in the floor variant, a round element in a rectangular opening
                        // becomes square by using the height input for both sides.
                        if (ElementForm == OpeningShape.Round)
                            object_width = object_height;
                        #endregion//Proverka

                        #region cathethusRad
                        // The half-width is scaled by the offset-to-thickness ratio and combined
                        // by Pythagoras. For example width 0.3, delta 0.4 and thickness 0.3 give
                        // 0.4, then a hypotenuse of 0.5, and b becomes 0.5 * 2 + 0.4 = 1.4.
                        double cathethusStart = (object_width * horizontal_delta) / hostThickness;
                        double hypotenuseStart = Math.Sqrt(Math.Pow(object_width, 2) + Math.Pow(cathethusStart, 2));
                        double height = 0;
                        double vert_recalc = (object_height * vertical_d) / hostThickness;
                        // The vertical correction applies only when the vertical offset exceeds
                        // 0.01 or the opening is exported; otherwise the half-height is used
                        // unchanged.
                        if (vertical_d > 0.01 ||
                            OpeningStatus == OpeningType.Exported)
                        {
                            height = Math.Sqrt(Math.Pow((object_height), 2) + Math.Pow((vert_recalc), 2));
                        }
                        else
                            height = object_height;
                        #endregion //Cath

                        #region Ширина b

                        Parameter parb = ParameterUtils.GetParameter(oFamilyInstance, GlobalParametersOpenings.b_ParameterName);
                        if (parb != null
                            && parb.StorageType == StorageType.Double)
                        {
                            // Exported openings take b from Dim2 rather than from the recalculated
                            // width.
                            if (OpeningStatus == OpeningType.Exported)
                                parb.Set(InsertedDimentions.Dim2);
                            else
                            {
                                double length = 0;
                                length = (hypotenuseStart * 2 + horizontal_delta);
                                parb.Set(length);

                                if (InsertedDimentions == null)
                                    InsertedDimentions = new DimensionsInfo();
                                InsertedDimentions.Dim2 = length;
                            }
                        }

                        #endregion

                        #region Высота h

                        Parameter parh = ParameterUtils.GetParameter(oFamilyInstance, GlobalParametersOpenings.h_ParameterName);


                        // Unlike b, h is first checked only for existence. Its double storage type
                        // is checked inside the non-exported branch, so an exported value is
                        // written regardless of storage type.
                        if (parh != null)
                        {
                            if (OpeningStatus == OpeningType.Exported)
                                parh.Set(InsertedDimentions.Dim1);
                            else
                            {
                                double heightTotal = 0;
                                if (parh.StorageType == StorageType.Double)
                                {
                                    // Total height is twice the corrected half-height plus the
                                    // vertical offset, mirroring how b is built from the width.
                                    heightTotal = (height * 2 + vertical_d);
                                    parh.Set(heightTotal);

                                    if (InsertedDimentions == null)
                                        InsertedDimentions = new DimensionsInfo();
                                    InsertedDimentions.Dim1 = heightTotal;
                                }
                            }
                        }

                        #endregion

                        break;
                        #endregion
                }

                #endregion
                #region Параметры задние и боковые грани

                // Depth is set to the host thickness here. For partially intersecting beams,
                // AddOpeningInWall may replace it afterwards.
                Parameter parDepth = ParameterUtils.GetMultiLanguageParameter(oFamilyInstance, GlobalParametersOpenings.ParameterName_Depth);
                if (parDepth != null)
                    parDepth.Set(hostThickness);

                #endregion
            }
            catch
            {
            }
        }

        /// <summary>
        /// Recalculate WH due to use intersection hypotenuse elsewhere
        /// </summary>
        public static void GetWHRecalculated(double width, double height, double horizontal_delta, double vertical_delta, double hostThickness, out double widthRecalculated, out double heightRecalculated)
        {
            // This applies the same width and height formulas as the rectangular branch of the
            // wall method, but has no Exported exception to the 0.01 vertical threshold. For
            // example width 0.2, height 0.15 and zero deltas give 0.4 and 0.3.
            double cathethusStart = (width * horizontal_delta) / hostThickness;
            double hypotenuseStart = Math.Sqrt(Math.Pow(width, 2) + Math.Pow(cathethusStart, 2));
            double height1 = 0;
            double vert_recalc = (height * vertical_delta) / hostThickness;
            if (vertical_delta > 0.01)
            {
                height1 = Math.Sqrt(Math.Pow((height), 2) + Math.Pow((vert_recalc), 2));
            }
            else
                height1 = height;
            widthRecalculated = hypotenuseStart * 2 + horizontal_delta;
            heightRecalculated = height1 * 2 + vertical_delta;
        }

        #endregion //Private Functions.
        #endregion

        #region Interface implementation and properties

        /// <summary>
        /// Selection state is excluded from XML and is not persisted with the pair.
        /// </summary>
        [XmlIgnore]
        public bool IsSelected
        {
            get { return _isSelected; }
            set { _isSelected = value; }
        }

        public string GUID { get; set; }

        public int Id
        {
            get { return _id; }
            set { _id = value; }
        }

        /// <summary>
        /// AR_ОтверстиеОкруглое 600x600mm
        /// </summary>
        [XmlAttribute]
        public string FamilyAndType { get; set; }

        /// <summary>
        /// Exported status switches the sizing and placement code to the stored InsertedDimentions
        /// and InsertedPoint.
        /// </summary>
        public OpeningType OpeningStatus
        {
            get { return _openingStatus; }
            set { _openingStatus = value; }
        }

        /// <summary>
        /// The getter creates an empty list on first use, so callers never receive null from it.
        /// </summary>
        public List<ElementChangeType> ChangeTypes
        {
            get
            {
                if (_changeTypes == null)
                    _changeTypes = new List<ElementChangeType>();
                return _changeTypes;
            }
            set { _changeTypes = value; }
        }

        /// <summary>
        /// The pair state is the first change type. A null or empty list is replaced by a single
        /// Add, and setting the state discards every other recorded change.
        /// </summary>
        [XmlIgnore]
        public ElementChangeType PairStateType
        {
            get
            {
                if (CollectionUtils.IsNullOrEmptyIList(_changeTypes))
                    _changeTypes = new List<ElementChangeType>() { ElementChangeType.Add };
                return _changeTypes[0];
            }
            set
            {
                _changeTypes = new List<ElementChangeType>(){value};
            }
        }

        /// <summary>
        /// Only the thirteen listed change kinds require the opening to be updated. Add, the
        /// default state, and any unlisted kind return false.
        /// </summary>
        [XmlIgnore]
        public bool UpdateRequiredForOpening
        {
            get
            {
                if (PairStateType == ElementChangeType.ChangeCutOffset ||
                        PairStateType == ElementChangeType.ChangeDimension ||
                        PairStateType == ElementChangeType.ChangedType ||
                        PairStateType == ElementChangeType.ChangeForm ||
                        PairStateType == ElementChangeType.ChangeHost ||
                        PairStateType == ElementChangeType.ChangeInsulationThickness ||
                        PairStateType == ElementChangeType.ChangePosition ||
                        PairStateType == ElementChangeType.ChangePositionSize ||
                        PairStateType == ElementChangeType.ChangePositionType ||
                        PairStateType == ElementChangeType.ChangedOpeningType ||
                        PairStateType == ElementChangeType.ChangedSystemClassification ||
                        PairStateType == ElementChangeType.ChangedSystemName ||
                        PairStateType == ElementChangeType.ChangedSystemType)
                    return true;

                return false;
            }
        }

        public string ProcessedByConfigName { get; set; }
       
     
        /// <summary>
        /// Код расположения и типа отметки
        /// </summary>
        [XmlIgnore]
        public string ElevationCalculationCode
        {
            // The code joins two single letters, each the upper-cased first character of the enum
            // member name.
            get { return ElevationSystemString + ElevationPositionString; }
        }

        /// <summary>
        /// Строка с типом системы отметки
        /// </summary>
        [XmlIgnore]
        public string ElevationSystemString
        {
            get { return Enum.GetName(typeof(CalculationSystem), ElevationSystem).Substring(0, 1).ToUpper(); }
        }

        /// <summary>
        /// Строка с типом расположения отметки
        /// </summary>
        [XmlIgnore]
        public string ElevationPositionString
        {
            get { return Enum.GetName(typeof(CalculationType), ElevationPosition).Substring(0, 1).ToUpper(); }
        }

        /// <summary>
        /// Last insertion point used in repairs
        /// </summary>
        public XYZPoint InsertedPoint
        {
            // This point is serialized with the pair and used as the placement point when the
            // opening is exported.
            get { return _insertedPoint; }
            set { _insertedPoint = value; }
        }

        /// <summary>
        /// Last calculated insertion point
        /// </summary>
        [XmlIgnore]
        public XYZPoint CalculatedInsertPoint
        {
            // AddOpeningInWall sets this on each placement, and it is not written to XML.
            get { return _calculatedInsertPoint; }
            set { _calculatedInsertPoint = value; }
        }

        public List<CuttingElement> CuttingElements
        {
            get
            {
                // Like ChangeTypes, the getter creates an empty list on first access rather than
                // returning null.
                if (_cuttingElements == null)
                    _cuttingElements = new List<CuttingElement>();
                return _cuttingElements;
            }
            set
            {
                _cuttingElements = value;
            }
        }

        /// <summary>
        /// NOT XML. To get full data from existed pair elements
        /// </summary>
        [XmlIgnore]
        public CuttingElement CuttingElement
        {
            // Only the first cutting element is exposed here, and null is returned when the list
            // is null or empty. Setting it replaces the whole list with that one element.
            get
            {
                if (CollectionUtils.IsNullOrEmptyIList(_cuttingElements))
                    return null;
               
                return _cuttingElements[0];
            }
            set
            {
                _cuttingElements = new List<CuttingElement>(){value};
            }
        }

        /// <summary>
        /// This pair is joined with other pairs of Cutting and Host Elements
        /// </summary>
        public List<ElementPair> SubElementPairs
        {
            // This list may be null; IsJoined treats null and empty as not joined.
            get { return _subPairs; }
            set { _subPairs = value; }
        }

        public bool IsJoined
        {
            get { return !CollectionUtils.IsNullOrEmptyIList(SubElementPairs); }
        }

        /// <summary>
        /// BoundingBox элемента отверстия для расчета фильтров
        /// </summary>
        [XmlIgnore]
        public Outline BBoxOutline
        {
            // Null is returned when there is no opening element or when reading its bounding box
            // throws.
            get
            {
                try
                {
                    if (oElement != null)
                    {

                        return BoundingBoxUtils.GetOutline(BoundingBoxUtils.GetBoundingBox(oElement));
                    }
                }
                catch
                {
                }
                return null;
            }
        }

        [XmlIgnore]
        public string CuttingElementCategoryName
        {
            // A live cutting element's category wins, then a name set explicitly, and finally the
            // localized text for None.
            get
            {
                if (CuttingElement != null &&
                    CuttingElement.ElementCategory != ElementCategory.None)
                    return CuttingElement.ElementCategory.GetMultilanguageString();

                if (!string.IsNullOrWhiteSpace(_cuttingElementCategoryName))
                    return _cuttingElementCategoryName;

                return ElementCategory.None.GetMultilanguageString();

            }
            set { _cuttingElementCategoryName = value; }
        }

        [XmlIgnore]
        public bool IsNotExcluded
        {
            // A pair counts as not excluded only when both the exclusion category and the reason
            // are at their none values.
            get { return _excludeCategory == ExcludeCategory.None && _excludeReason == ExcludeReason.NotExcluded; }
        }
        [XmlIgnore]
        public ExcludeCategory ExcludeCategory
        {
            get { return _excludeCategory; }
            set { _excludeCategory = value; }
        }

        [XmlIgnore]
        public ExcludeReason ExcludeReason
        {
            get { return _excludeReason; }
            set { _excludeReason = value; }
        }

        /// <summary>
        /// Фраза на языке интерфейса проги (Не от точки, где проги вызвана, а через RevitCommon)
        /// </summary>
        [XmlIgnore]
        public string ExcludeReasonMui { get { return ExcludeReason.GetMultilanguageString(); } }

        /// <summary>
        /// Html cut string used in reports as an element data or reason of exclusion
        /// </summary>
        [XmlIgnore]
        public string HtmlCutElementReportString
        {
            get { return _htmlCutElementReportString; }
            set { _htmlCutElementReportString = value; }
        }

        /// <summary>
        /// Html host string used in reports as an element data or reason of exclusion
        /// </summary>
        [XmlIgnore]
        public string HtmlHostElementReportString
        {
            get { return _htmlHostElementReportString; }
            set { _htmlHostElementReportString = value; }
        }
        #region TreeListView

        [XmlIgnore]
        public string CuttingElementSize
        {
            get
            {
                // The size text comes from Revit's calculated-size parameter of the cutting
                // element. The localized empty caption is used when the element is not loaded.
                if (CuttingElement != null && CuttingElement.oElement != null)
                {
                    return ParameterUtils.GetParameterValueString(CuttingElement.oElement,
                        BuiltInParameter.RBS_CALCULATED_SIZE);
                }
                else
                    return Localization.GetString("globalCaptionEmptyPlus");
            }
        }

        /// <summary>
        /// Дополнительный флаг если нвдо определять исключения запуская плагин
        /// </summary>
        [XmlIgnore]
        public string ExcludeErrorMessage { get; set; }

        [XmlIgnore]
        public string InsulationThicnessValue
        {
            get
            {
                if (CuttingElement != null && 
                    CuttingElement.oElement != null)
                {
                    // Insulation thickness is converted from internal units into the display units
                    // of the cutting element's document.
                    return MyUnit.ConvertFromApiToVisibleStringValue(CuttingElement.InsulationThickness, CuttingElement.oElement.Document);
                }
                else
                    return Localization.GetString("globalCaptionEmptyPlus");
            }
        }

        [XmlIgnore]
        public string CuttingElementId
        {
            get
            {
                // The loaded element's id takes precedence over the stored Id. With no cutting
                // element at all, the text of InvalidElementId is returned.
                if (CuttingElement != null)
                {
                    if (CuttingElement.oElement != null)
                        return CuttingElement.oElement.Id.IntegerValue.ToString();
                    else
                        return CuttingElement.Id.ToString();
                }
                return ElementId.InvalidElementId.ToString();
            }
        }

        [XmlIgnore]
        public string CuttingElementFamilyAndType
        {
            get
            {
                if (CuttingElement != null && CuttingElement.oElement != null)
                {
                    // The text reads "family : type" when a family name exists, and just the
                    // element name otherwise.
                    string famName = ElementInfoUtils.GetFamilyName(CuttingElement.oElement);
                    if (!string.IsNullOrWhiteSpace(famName))
                    {
                        famName += " : " +
                                   CuttingElement.oElement.Name;
                    }
                    else
                    {
                        famName = CuttingElement.oElement.Name;
                    }
                    return famName;
                }
                else
                    return Localization.GetString("globalCaptionEmptyPlus");
            }
        }

        [XmlIgnore]
        public string HostElementId
        {
            get
            {
                // Same precedence as CuttingElementId: the loaded host element's id, then the
                // stored Id, then InvalidElementId.
                if (HostElement != null)
                {
                    if (HostElement.oElement != null)
                        return HostElement.oElement.Id.IntegerValue.ToString();
                    else
                        return HostElement.Id.ToString();
                }
                return ElementId.InvalidElementId.ToString();
            }
        }

        [XmlIgnore]
        public string HostFamilyName
        {
            get
            {
                // Only the family name is returned here. The type name is shown separately by
                // HostTypeName.
                if (HostElement != null && HostElement.oElement != null)
                {
                    string famName = ElementInfoUtils.GetFamilyName(HostElement.oElement);

                    return  famName;
                }
                else
                    return Localization.GetString("globalCaptionEmptyPlus");
            }
        }
        [XmlIgnore]
        public string HostTypeName
        {
            get
            {
                if (HostElement != null && HostElement.oElement != null)
                {
                   string typeName = HostElement.oElement.Name;

                    return  typeName;
                }
                else
                    return Localization.GetString("globalCaptionEmptyPlus");
            }
        }

        [XmlIgnore]
        public string HostCategoryName
        {
            get
            {
                // The category name is read from the loaded host element, and the empty caption is
                // used when the host is not loaded.
                if (HostElement != null && HostElement.oElement != null)
                {
                   string categName = HostElement.oElement.Category.Name;

                    return  categName;
                }
                else
                    return Localization.GetString("globalCaptionEmptyPlus");
            }
        }

        #endregion //TreeListView

        #endregion
    }
}
