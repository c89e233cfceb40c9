/*
 * Compares an opening pair's stored state with the current Revit model and reports one
 * ElementChangeType per aspect: cut offsets, opening and cutting-element dimensions, position, the
 * cutting element's intersection with the host, host and shape. For structural openings in
 * window/door categories, it also classifies changes and inserts or updates the opening family
 * instance. Each check starts from None and copies the current values into its ref parameters so
 * the caller can apply them. Any exception is swallowed, and the method returns whatever result it
 * reached before the failure. FindStructuralChanges stores DefineStructuralChange's verdict in
 * PairStateType, which InsertUpdateStructuralOpening then switches on.
 */
using RalveDex.DebugUtilities;
using RalveDex.Revit.Extentions.CutOpening.Interfaces;
using RalveDex.Revit.Extentions.CutOpening.ModelAnylyzerForElementPair;
using RalveDex.Revit.Extentions.Common.Openings;
using RalveDex.ElementExtentions;
using RalveDex.ElementUtils;
using RalveDex.ElementUtils.CreateElementUtils;
using RalveDex.ElementUtils.StorageClasses;
using RalveDex.Geometry;
using RalveDex.MepUtils;
using RalveDex.Utilities;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using System;
using System.Collections.Generic;
using System.Linq;

namespace RalveDex.Revit.Extentions.CutOpening.PersistenceData
{
    public partial class ElementPair : IPair
    {
        /// <summary>
        /// Reads four offset parameters from the opening in a fixed order: cut offset, additional
        /// top, additional bottom and depth. It stops at the first one that signals a change. Every
        /// one of them reports the same ChangeCutOffset value, so the result does not say which
        /// offset moved.
        /// </summary>
        public RalveDex.Revit.Extentions.Common.Openings.ElementChangeType CheckForCutOffset(ref double newCutOffset, ref double newCutAdditionalTopOffset, ref double newCutAdditionalBottomOffset, ref double newDepthOffset)
        {
            var result = ElementChangeType.None;
            try
            {
                if (oElement != null)
                {
                    Parameter parameterCutOffset = ParameterUtils.GetMultiLanguageParameter(oElement, GlobalParametersOpenings.ParameterName_CutOffset);

                    // Only Double-stored parameters are read. If the parameter is missing or
                    // stored another way, newCutOffset keeps the caller's incoming value and this
                    // step reports nothing.
                    if (parameterCutOffset != null && parameterCutOffset.StorageType == StorageType.Double)
                    {
                        newCutOffset = ParameterUtils.GetParameterValueAsDoubleNotNullable(parameterCutOffset);

                        // For sizes other than DefinedSize, a change means the value differs from
                        // the stored CutOffset within DoubleUtilities tolerance. For DefinedSize
                        // the stored value is ignored and any nonzero offset counts as a change.
                        // Example: a DefinedSize opening with stored 0.1 and current 0.1 gives
                        // ChangeCutOffset because 0.1 is not 0, while the same values on another
                        // size type give None.
                        if (!DoubleUtilities.IsDoublesEqual(CutOffset, newCutOffset)
                             && OpeningDimensionsType != OpeningSizeType.DefinedSize)
                        {
                            result = ElementChangeType.ChangeCutOffset;
                        }
                        else if (OpeningDimensionsType == OpeningSizeType.DefinedSize
                            && !DoubleUtilities.IsDoublesEqual(0, newCutOffset))
                        {
                            result = ElementChangeType.ChangeCutOffset;
                        }
                    }

                    // Each later parameter is read only while result is still None. Once a change
                    // is found, the remaining ref outputs keep the values the caller passed in.
                    if (result == ElementChangeType.None)
                    {
                        Parameter parameterAdditionalTopCutOffset = ParameterUtils.GetMultiLanguageParameter(oElement, GlobalParametersOpenings.ParameterName_Additional_Top_Cut_Offset);

                        if (parameterAdditionalTopCutOffset != null && parameterAdditionalTopCutOffset.StorageType == StorageType.Double)
                        {
                            newCutAdditionalTopOffset = ParameterUtils.GetParameterValueAsDoubleNotNullable(parameterAdditionalTopCutOffset);

                            // The same two rules apply to the additional top offset, compared
                            // against AdditionalTopCutOffset.
                            if (!DoubleUtilities.IsDoublesEqual(AdditionalTopCutOffset, newCutAdditionalTopOffset)
                                 && OpeningDimensionsType != OpeningSizeType.DefinedSize)
                            {
                                result = ElementChangeType.ChangeCutOffset;
                            }
                            else if (OpeningDimensionsType == OpeningSizeType.DefinedSize
                                       && !DoubleUtilities.IsDoublesEqual(0, newCutAdditionalTopOffset))
                            {
                                result = ElementChangeType.ChangeCutOffset;
                            }
                        }
                    }

                    if (result == ElementChangeType.None)
                    {
                        Parameter parameterAdditionalBottomCutOffset = ParameterUtils.GetMultiLanguageParameter(oElement, GlobalParametersOpenings.ParameterName_Additional_Bottom_Cut_Offset);

                        if (parameterAdditionalBottomCutOffset != null && parameterAdditionalBottomCutOffset.StorageType == StorageType.Double)
                        {
                            newCutAdditionalBottomOffset = ParameterUtils.GetParameterValueAsDoubleNotNullable(parameterAdditionalBottomCutOffset);

                            // The same two rules apply to the additional bottom offset, compared
                            // against AdditionalBottomCutOffset.
                            if (!DoubleUtilities.IsDoublesEqual(AdditionalBottomCutOffset, newCutAdditionalBottomOffset)
                                 && OpeningDimensionsType != OpeningSizeType.DefinedSize)
                            {
                                result = ElementChangeType.ChangeCutOffset;
                            }
                            else if (OpeningDimensionsType == OpeningSizeType.DefinedSize
                                      && !DoubleUtilities.IsDoublesEqual(0, newCutAdditionalBottomOffset))
                            {
                                result = ElementChangeType.ChangeCutOffset;
                            }
                        }
                    }

                    if (result == ElementChangeType.None)
                    {
                        Parameter parameterDepthOffset = ParameterUtils.GetMultiLanguageParameter(oElement, GlobalParametersOpenings.ParameterName_DepthOffset);

                        if (parameterDepthOffset != null && parameterDepthOffset.StorageType == StorageType.Double)
                        {
                            newDepthOffset = ParameterUtils.GetParameterValueAsDoubleNotNullable(parameterDepthOffset);

                            // The depth test lists its conditions in the opposite order but keeps
                            // the same rule: difference from DepthOffset for ordinary sizes,
                            // nonzero for DefinedSize.
                            if (OpeningDimensionsType != OpeningSizeType.DefinedSize
                                    && !DoubleUtilities.IsDoublesEqual(DepthOffset, newDepthOffset))
                            {
                                result = ElementChangeType.ChangeCutOffset;
                            }
                            else if (OpeningDimensionsType == OpeningSizeType.DefinedSize
                                       && !DoubleUtilities.IsDoublesEqual(0, newDepthOffset))
                            {
                                result = ElementChangeType.ChangeCutOffset;
                            }
                        }
                    }
                }
            }
            catch { }

            return result;
        }

        /// <summary>
        /// Detects size changes in two stages. First the opening's own size parameters are compared
        /// with the inserted dimensions. Then, only if nothing changed there, the cutting element's
        /// insulation and size are compared. The result value shows which side changed:
        /// ChangeDimension for the opening or insulation, CuttingElementChangedDimensions for the
        /// cutting element's size.
        /// </summary>
        public RalveDex.Revit.Extentions.Common.Openings.ElementChangeType CheckDimenisons(ref double newWidthOrInnerDiameter, ref double newHeightOrOuterDiameter, ref double newInsulationThickness, ref DimensionsInfo newDimInfo)
        {
            var result = ElementChangeType.None;
            try
            {
                if (oElement != null)
                {
                    if (CurrentElementForm == OpeningShape.Rectangle)
                    {
                        // The b and h parameters are fetched with plain GetParameter, not the
                        // multi-language lookup used for the offsets.
                        Parameter parameterWidthOrInnerDiameter = ParameterUtils.GetParameter(oElement, GlobalParametersOpenings.b_ParameterName);
                        Parameter parameterHeightOrOuterDiameter = ParameterUtils.GetParameter(oElement, GlobalParametersOpenings.h_ParameterName);

                        if (parameterWidthOrInnerDiameter != null && parameterWidthOrInnerDiameter.StorageType == StorageType.Double)
                        {
                            newWidthOrInnerDiameter = ParameterUtils.GetParameterValueAsDoubleNotNullable(parameterWidthOrInnerDiameter);
                        }

                        if (parameterHeightOrOuterDiameter != null && parameterHeightOrOuterDiameter.StorageType == StorageType.Double)
                        {
                            newHeightOrOuterDiameter = ParameterUtils.GetParameterValueAsDoubleNotNullable(parameterHeightOrOuterDiameter);
                        }

                        // Width is compared with InsertedDimentions.Dim2 and height with Dim1, and
                        // either mismatch is enough. If a parameter is missing, the caller's
                        // incoming ref value takes part in the comparison instead.
                        if (!DoubleUtilities.IsDoublesEqual(newWidthOrInnerDiameter, InsertedDimentions.Dim2)
                            || !DoubleUtilities.IsDoublesEqual(newHeightOrOuterDiameter, InsertedDimentions.Dim1))
                        {
                            result = ElementChangeType.ChangeDimension;
                        }
                    }
                    else if (CurrentElementForm == OpeningShape.Round)
                    {
                        Parameter parameterHeightOrOuterDiameter = ParameterUtils.GetParameter(oElement, GlobalParametersOpenings.D_ParameterName);

                        if (parameterHeightOrOuterDiameter != null && parameterHeightOrOuterDiameter.StorageType == StorageType.Double)
                        {
                            newHeightOrOuterDiameter = ParameterUtils.GetParameterValueAsDoubleNotNullable(parameterHeightOrOuterDiameter);
                        }

                        // Round openings compare the D parameter with ActualDim1 rather than Dim1.
                        if (!DoubleUtilities.IsDoublesEqual(newHeightOrOuterDiameter, InsertedDimentions.ActualDim1))
                        {
                            result = ElementChangeType.ChangeDimension;
                        }
                    }
                }

                // This block sits outside the oElement test. So the cutting element is still
                // checked when the opening element is gone, as long as no opening change was
                // found.
                if (result == ElementChangeType.None && CuttingElement.oElement != null)
                {
                    CommonOpening.GetInsullationThicknessApiUnits(CuttingElement.oElement, out newInsulationThickness);

                    // A changed insulation thickness on the cutting element is reported as
                    // ChangeDimension, the same value as an edited opening size.
                    if (!DoubleUtilities.IsDoublesEqual(newInsulationThickness, CuttingElement.InsulationThickness))
                    {
                        result = ElementChangeType.ChangeDimension;
                    }
                    else
                    {
                        // newDimInfo is filled only when insulation is unchanged. It is then
                        // compared with the stored Dimentions by size.
                        newDimInfo = DimensionsInfo.GetDimmensions(CuttingElement);

                        if (!Dimentions.AreEqualBySizes(newDimInfo))
                        {
                            result = ElementChangeType.CuttingElementChangedDimensions;
                        }
                    }
                }
            }
            catch { }

            return result;
        }

        /// <summary>
        /// Compares the opening's current location point with the stored InsertedPoint using a
        /// 0.0001 tolerance. In revision mode it also checks whether the cutting element's line has
        /// moved relative to the host.
        /// </summary>
        public RalveDex.Revit.Extentions.Common.Openings.ElementChangeType CheckPosition(CutDocumentManager docManager, ref XYZ newLocationPoint, bool revision, ref Curve newLocationCurve)
        {
            var result = ElementChangeType.None;
            try
            {
                if (oElement != null)
                {
                    newLocationPoint = LocationUtils.GetLocationPointPoint(oElement);

                    if (!PointUtils.IsTwoPointsEqualByDoubleComparison(newLocationPoint, InsertedPoint.GetXYZ(), 0.0001))
                    {
                        result = ElementChangeType.ChangePosition;
                    }

                    // The intersection check always runs in revision mode, even after a move was
                    // found, so it can still rewrite newLocationPoint, newLocationCurve and
                    // sub-pair states. Its result is used only when the opening itself did not
                    // move.
                    if (revision)
                    {
                        ElementChangeType intersectionResult = CheckMepCurveIntersections(docManager, ref newLocationPoint, ref newLocationCurve);

                        if (result == ElementChangeType.None)
                        {
                            result = intersectionResult;
                        }
                    }
                }
            }
            catch { }

            return result;
        }

        /// <summary>
        /// For a joined pair, re-evaluates every live sub-pair and reports Unjoin if any of them is
        /// no longer None. For a single pair, it returns this pair's own intersection comparison
        /// directly.
        /// </summary>
        public RalveDex.Revit.Extentions.Common.Openings.ElementChangeType CheckMepCurveIntersections(CutDocumentManager docManager, ref XYZ newLocationPoint, ref Curve newLocationCurve)
        {
            var result = ElementChangeType.None;
            try
            {
                if (IsJoined)
                {
                    foreach (var item in SubElementPairs)
                    {
                        // Sub-pairs already marked Delete are not re-evaluated, yet they still
                        // count in the Any test below. Their presence alone therefore gives
                        // Unjoin.
                        if (item != null && item.PairStateType != ElementChangeType.Delete)
                        {
                            // Each sub-pair gets a throwaway curve, so newLocationCurve is left
                            // untouched for joined pairs. newLocationPoint is shared, though, and
                            // ends up holding the point from the last sub-pair whose cutting
                            // element moved.
                            Curve c = null;
                            item.PairStateType = CompareCuttingElemntLocationLineIntersectionToCurrentLocationLineIntersection(docManager, item, ref newLocationPoint, ref c);
                        }
                    }

                    if (SubElementPairs.Any(subPair => subPair.PairStateType != ElementChangeType.None))
                    {
                        // Any non-None sub-pair state, whether a move or a delete, splits the
                        // joined pair instead of updating it as a whole.
                        return ElementChangeType.Unjoin;
                    }
                }
                else
                {
                    return CompareCuttingElemntLocationLineIntersectionToCurrentLocationLineIntersection(docManager, this, ref newLocationPoint, ref newLocationCurve);
                }
            }
            catch { }

            return result;
        }

        /// <summary>
        /// Decides whether the cutting element of elementPair has moved across the host, still
        /// crosses it in the same place, or no longer crosses it. On a move it returns
        /// CuttingElementChangedPosition together with the new intersection point and line. It
        /// returns Delete when the relation is lost.
        /// </summary>
        public ElementChangeType CompareCuttingElemntLocationLineIntersectionToCurrentLocationLineIntersection(CutDocumentManager docManager, ElementPair elementPair, ref XYZ newLocationPoint, ref Curve newLocationCurve)
        {
            var result = ElementChangeType.None;
            try
            {
                Line insertedCuttingLocationLine = elementPair.CuttingElement.LocationLine.GetGeometryLine();
                // The as Line cast turns any non-line location curve into null, which leads to
                // Delete below.
                Line cuttingLocationLine = docManager.GetLocationCurveForCuttingElement(elementPair.CuttingElement.oElement) as Line;

                // If the stored and current lines match in either direction within 0.0001, nothing
                // changed and the method returns None at once.
                if (cuttingLocationLine != null && insertedCuttingLocationLine != null && CurveUtils.IsCurvesEqualAnyDirection(insertedCuttingLocationLine, cuttingLocationLine, 0.0001))
                {
                    return result;
                }

                if (cuttingLocationLine != null && insertedCuttingLocationLine != null)
                {
                    List<XYZ> list_Points_1 = new List<XYZ>();
                    // Both lines are intersected with the host element's planes. Each list
                    // collects the intersection points, which are averaged below into one point
                    // per line.
                    CommonForPROandSimple.FindIntersectionDataByPlanes(docManager.UiApp, elementPair.HostElement.oElement, insertedCuttingLocationLine, ref list_Points_1);
                    List<XYZ> list_Points_2 = new List<XYZ>();
                    CommonForPROandSimple.FindIntersectionDataByPlanes(docManager.UiApp, elementPair.HostElement.oElement, cuttingLocationLine, ref list_Points_2);

                    if (!CollectionUtils.IsNullOrEmptyIList(list_Points_1) && !CollectionUtils.IsNullOrEmptyIList(list_Points_2))
                    {
                        XYZ insertedInterection_1 = PointUtils.GetMeanPoint(list_Points_1);
                        XYZ cutterIntersection_1 = PointUtils.GetMeanPoint(list_Points_2);

                        if (cutterIntersection_1 != null && insertedInterection_1 != null)
                        {
                            // A move is reported only if the mean points differ and the old
                            // intersection lies off the new line by more than 0.001. Example: a
                            // line shifted 0.5 sideways gives a new mean point and an old point
                            // off the line, so the result is CuttingElementChangedPosition. A line
                            // only lengthened along its axis keeps the old point on it, so the
                            // result stays None.
                            if (!PointUtils.EqualsXYZ(cutterIntersection_1, insertedInterection_1) && !CurveUtils.IsOnCurve(cuttingLocationLine, insertedInterection_1, 0.001))
                            {
                                newLocationPoint = cutterIntersection_1;
                                newLocationCurve = cuttingLocationLine;
                                result = ElementChangeType.CuttingElementChangedPosition;
                            }
                        }
                        else
                        {
                            result = ElementChangeType.Delete;
                        }
                    }
                    else if (!CurveUtils.IsOnCurve(cuttingLocationLine, InsertedPoint.GetXYZ(), 0.001))
                    {
                        result = ElementChangeType.Delete;
                    }
                }
                else
                {
                    // A missing stored or current line counts as a deleted cutting element.
                    result = ElementChangeType.Delete;
                }
            }
            catch { }

            return result;
        }

        /// <summary>
        /// Reads the opening's current host through GetHostData and compares it with the stored
        /// HostElement. A different host gives ChangeHost. Finding no host gives
        /// NotFoundStructuralHost, but only when the stored host or its element is also gone.
        /// </summary>
        public RalveDex.Revit.Extentions.Common.Openings.ElementChangeType CheckHost(ref ElementInfoCS newHostData)
        {
            var result = ElementChangeType.None;
            try
            {
                if (oElement != null)
                {
                    newHostData = ElementInfoCS.GetHostData(oElement);

                    if (newHostData != null && newHostData.HostElement != null)
                    {
                        // Hosts are matched by the stored GUID against the new host's UniqueId. If
                        // no host was stored, a found host gives None.
                        if (HostElement != null && HostElement.GUID != newHostData.HostElement.UniqueId)
                        {
                            result = ElementChangeType.ChangeHost;
                        }
                    }
                    else if (HostElement == null || HostElement.oElement == null)
                    {
                        // If no host is found while the stored host element still exists, the
                        // result stays None.
                        result = ElementChangeType.NotFoundStructuralHost;
                    }
                }
            }
            catch { }

            return result;
        }

        /// <summary>
        /// Infers the shape from which parameters the opening has. A rectangle missing b or h is
        /// reported as Round, and a round opening missing D is reported as Rectangle. It does not
        /// check that the other shape's parameters exist.
        /// </summary>
        public RalveDex.Revit.Extentions.Common.Openings.ElementChangeType CheckForm(ref OpeningShape openingShape)
        {
            var result = ElementChangeType.None;
            try
            {
                if (oElement != null)
                {
                    if (CurrentElementForm == OpeningShape.Rectangle)
                    {
                        var widthParam = ParameterUtils.GetParameter(oElement, GlobalParametersOpenings.b_ParameterName);
                        var heightParam = ParameterUtils.GetParameter(oElement, GlobalParametersOpenings.h_ParameterName);

                        if (widthParam == null || heightParam == null)
                        {
                            openingShape = OpeningShape.Round;
                            result = ElementChangeType.ChangeForm;
                        }
                    }
                    else if (CurrentElementForm == OpeningShape.Round)
                    {
                        var diamtersParam = ParameterUtils.GetParameter(oElement, GlobalParametersOpenings.D_ParameterName);

                        if (diamtersParam == null)
                        {
                            openingShape = OpeningShape.Rectangle;
                            result = ElementChangeType.ChangeForm;
                        }
                    }
                }
            }
            catch { }

            return result;
        }

        #region Structural Opening

        /// <summary>
        /// Returns false for a null info or element, and otherwise defers to the Element overload.
        /// </summary>
        public static bool IsWindowDoor(ElementInfoCS elementInfo)
        {
            try
            {
                if (elementInfo != null && elementInfo.Element != null)
                {
                    return IsWindowDoor(elementInfo.Element);
                }
            }
            catch { }

            return false;
        }

        public static bool IsWindowDoor(Element element)
        {
            try
            {
                // An element counts as a window or door when its category id is in
                // StructuralOpeningCategories. Elements without a category give false.
                if (element != null && element.Category != null && GlobalParametersOpenings.StructuralOpeningCategories.Contains(element.Category.Id.IntegerValue))
                {
                    return true;
                }
            }
            catch { }

            return false;
        }

        /// <summary>
        /// Pairs in the Add state are skipped, so a pending insertion is not overwritten by a
        /// change verdict. A null manager leaves the state as it is.
        /// </summary>
        public void FindStructuralChanges(CutDocumentManager docManager)
        {
            if (docManager != null && PairStateType != ElementChangeType.Add)
            {
                PairStateType = DefineStructuralChange(docManager);
            }
        }

        /// <summary>
        /// Classifies a structural opening in a fixed order: link instance, cutting element,
        /// opening validity, then host and position. Early returns cover a removed link instance or
        /// a missing cutting element. Later verdicts can override ChangeDimension: a host change or
        /// Delete replaces it, and a failed position check merges with it into ChangePositionSize.
        /// </summary>
        public ElementChangeType DefineStructuralChange(CutDocumentManager docManager)
        {
            var result = ElementChangeType.None;
            try
            {
                if (oElement != null)
                {
                    Instance linkedProjectInstance = null;

                    // The link instance is required only when the cutting element comes from a
                    // linked document.
                    if (!string.IsNullOrWhiteSpace(CuttingElement.LinkedDocInstancesGUID))
                    {
                        linkedProjectInstance = docManager.GetRVTInstanceForCuttingElement(this) as Instance;

                        if (linkedProjectInstance == null)
                        {
                            return ElementChangeType.DeletedLinkedFileInstance;
                        }
                    }

                    var cuttingElement = CuttingElement.oElement;

                    if (cuttingElement == null)
                    {
                        return ElementChangeType.DeletedLinkedWindow;
                    }

                    List<Element> openingsFromOlderRevision = new List<Element>();
                    openingsFromOlderRevision.Add(oElement);
                    // The current opening is passed as a one-element list. If it is no longer a
                    // valid opening for the cutting element, the size is treated as changed.
                    bool foundValidOldElement = CommonOpening.CheckIfExistsGoodOpening(cuttingElement, openingsFromOlderRevision);

                    if (!foundValidOldElement)
                    {
                        result = ElementChangeType.ChangeDimension;
                    }

                    if (HostElement.oElement != null)
                    {
                        ElementInfoCS ele = ElementInfoCS.GetHostData(oElement);

                        // Host UniqueIds are compared case-insensitively. ChangeHost replaces any
                        // ChangeDimension found above.
                        if (ele != null && ele.HostElement != null && HostElement.oElement != null && ele.HostElement.UniqueId.ToLower() != HostElement.oElement.UniqueId.ToLower())
                        {
                            result = ElementChangeType.ChangeHost;
                        }
                        else
                        {
                            XYZ location = LocationUtils.GetLocationPointPoint(CuttingElement.oElement);

                            // For a linked cutting element, its location is mapped through the
                            // link instance's transform into the current document's coordinates
                            // before the position test.
                            XYZ newPoint = linkedProjectInstance != null ? linkedProjectInstance.GetTransform().OfPoint(location) : location;

                            XYZ inserterPoint;
                            if (!IsValidPosition(oElement, newPoint, HostElement.oElement as Wall, out inserterPoint))
                            {
                                // When IsValidPosition rejects the opening at that point, a size
                                // change already found is combined into ChangePositionSize.
                                // Otherwise the result is ChangePosition.
                                if (result == ElementChangeType.ChangeDimension)
                                {
                                    result = ElementChangeType.ChangePositionSize;
                                }
                                else
                                {
                                    result = ElementChangeType.ChangePosition;
                                }
                            }
                        }
                    }
                    else
                    {
                        // With no stored host element, the pair is re-hosted if any wall still
                        // fits the cutting element. If none fits, the pair is deleted, overriding
                        // ChangeDimension.
                        var validOldHosts = ModelDataAnalyzer.FindValidWallsForCuttingWindow(docManager.CurrentProjectDocument, CuttingElement.oElement, linkedProjectInstance);

                        if (!CollectionUtils.IsNullOrEmptyIList(validOldHosts))
                        {
                            result = ElementChangeType.ChangeHost;
                        }
                        else
                        {
                            result = ElementChangeType.Delete;
                        }
                    }
                }
            }
            catch { }

            return result;
        }

        /// <summary>
        /// Applies PairStateType. Add inserts a new opening and resets the state to None, reporting
        /// Inserted. Every other non-None state goes through UpdateStructuralPair and reports
        /// Updated. It returns true when something was applied, and false for None, INVALID, a null
        /// manager, a category mismatch or a failed insertion.
        /// </summary>
        public bool InsertUpdateStructuralOpening(CutDocumentManager cutDocumentManager, FamilySymbol openingFs, ref ElementChangeTypeResult changeResult)
        {
            if (cutDocumentManager != null && PairStateType != ElementChangeType.None)
            {
                switch (PairStateType)
                {
                    case ElementChangeType.INVALID:
                    case ElementChangeType.None:
                        return false;
                    case ElementChangeType.Add:
                        #region Add
                        try
                        {
                            // The family symbol's category must match the cutting element's
                            // category id. An exception in this check is ignored and insertion
                            // goes ahead.
                            if (openingFs != null && openingFs.Category.Id.IntegerValue != CuttingElement.Category.Id)
                            {
                                return false;
                            }
                        }
                        catch { }

                        AddStructuralOpening(cutDocumentManager, openingFs);

                        // oElement is the field that AddStructuralOpening assigns the new instance
                        // to.
                        if (oElement != null)
                        {
                            PairStateType = ElementChangeType.None;
                            changeResult = ElementChangeTypeResult.Inserted;

                            // The pair's identity fields are refreshed from the new instance so
                            // later checks find it again.
                            GUID = oElement.UniqueId;
                            FamilyAndType = ElementInfoUtils.GetFamilyAndTypeName(oElement, true);
                            Id = oElement.Id.IntegerValue;
                            return true;
                        }
                        else
                        {
                            return false;
                        }
                    #endregion
                    // Delete and every other state take the same update path.
                    case ElementChangeType.Delete:
                        UpdateStructuralPair(cutDocumentManager);
                        changeResult = ElementChangeTypeResult.Updated;
                        return true;
                    default:
                        UpdateStructuralPair(cutDocumentManager);
                        changeResult = ElementChangeTypeResult.Updated;
                        return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Stores the inserted instance in oElement, which becomes null when insertion fails. A
        /// null symbol leaves oElement unchanged. The symbol name from the insertion helper is
        /// discarded.
        /// </summary>
        public void AddStructuralOpening(CutDocumentManager cutDocumentManager, FamilySymbol openingFs)
        {
            try
            {
                if (openingFs != null)
                {
                    string lastSymbol = "";
                    oElement = InsertStructuralOpening(cutDocumentManager, openingFs, ref lastSymbol);
                }
            }
            catch { }
        }

        /// <summary>
        /// Places an opening family instance in each wall that ModelDataAnalyzer finds valid for
        /// the cutting element. For each wall it picks or creates a symbol that matches the cutting
        /// element's thickness and height. It sets the location, orientation and size parameters.
        /// Returns null if the symbol is null, a required link instance is missing, or no wall
        /// qualifies.
        /// </summary>
        public FamilyInstance InsertStructuralOpening(CutDocumentManager cutDocumentManager, FamilySymbol openingFs, ref string lastSymbol)
        {
            if (openingFs != null)
            {
                FamilyInstance currentFamilyInstance = null;

                try
                {
                    Instance linkedProjectInstance = null;

                    if (!string.IsNullOrWhiteSpace(CuttingElement.LinkedDocInstancesGUID))
                    {
                        linkedProjectInstance = cutDocumentManager.GetRVTInstanceForCuttingElement(this) as Instance;

                        if (linkedProjectInstance == null)
                        {
                            return null;
                        }
                    }

                    var validHosts = ModelDataAnalyzer.FindValidWallsForCuttingWindow(cutDocumentManager.CurrentProjectDocument, CuttingElement.oElement, linkedProjectInstance);

                    if (!CollectionUtils.IsNullOrEmptyIList(validHosts))
                    {
                        // Both values start at 1 and are passed by ref to GetDimensions, which
                        // reads them from the cutting element in its own document.
                        double thickness = 1;
                        double height = 1;

                        CommonOpening.GetDimensions(CuttingElement.oElement, ref thickness, ref height, CuttingElement.oElement.Document);

                        foreach (var item in validHosts)
                        {
                            try
                            {
                                FamilySymbol fs = null;

                                // Symbol choice: the given symbol is used when its type has no
                                // dimension parameters or its dimensions already match the cutting
                                // element. Otherwise a type with the same thickness and height is
                                // searched for in its family, and as a last resort a new type is
                                // created.
                                if (!CommonOpening.IsDimensionsTypeParam(openingFs))
                                {
                                    fs = openingFs;
                                }
                                else if (CommonOpening.IsDimensionsEqual(openingFs, CuttingElement.oElement))
                                {
                                    fs = openingFs;
                                }
                                else
                                {
                                    fs = CommonOpening.FindFamilySymbolInFamily(openingFs.Family, thickness, height, cutDocumentManager.CurrentProjectDocument);
                                }

                                if (fs == null)
                                {
                                    CommonOpening.CreateNewType(cutDocumentManager.CurrentProjectDocument, openingFs, null, ref lastSymbol,  CuttingElement.oElement, thickness, height, ref fs);
                                }

                                if (fs != null)
                                {
                                    // XY comes from the host item's point and Z from its
                                    // AdditionalData. If AdditionalData is not an XYZ, the as-cast
                                    // gives null, and the per-host catch skips this wall.
                                    XYZ temp = new XYZ(item.Point.X, item.Point.Y, ((item.AdditionalData as XYZ).Z));

                                    try
                                    {
                                        // A Revit SubTransaction can only start inside a
                                        // Transaction already open on this document, so the caller
                                        // must hold one.
                                        SubTransaction createElement = new SubTransaction(cutDocumentManager.CurrentProjectDocument);
                                        createElement.Start();
                                        try
                                        {
                                            currentFamilyInstance = CreateFamilyInstanceUtils.NewFamilyInstance(cutDocumentManager.CurrentProjectDocument, temp, fs, item.Element, LevelUtils.Level(item.Element), StructuralType.NonStructural);
                                            try
                                            {
                                                currentFamilyInstance.MoveElement(XYZ.Zero, true);
                                                (currentFamilyInstance.Location as LocationPoint).Point = temp; // positioning to cutting element location mark point
                                                createElement.Commit();
                                            }
                                            catch { currentFamilyInstance = null; createElement.RollBack(); }
                                        }
                                        catch
                                        {
                                            // Rollback is attempted only while the subtransaction
                                            // is still Started. Calling it in any other state
                                            // would throw.
                                            if (createElement.GetStatus() == TransactionStatus.Started)
                                            {
                                                createElement.RollBack();
                                            }
                                        }

                                        if (currentFamilyInstance != null)
                                        {
                                            try
                                            {
                                                currentFamilyInstance.MoveElement(XYZ.Zero, true);
                                                cutDocumentManager.RegenerateDocument();
                                                // Two flips leave the facing as it was.
                                                // FlipFacingIfNeeded then decides against the host
                                                // wall whether one real flip is due.
                                                currentFamilyInstance.flipFacing();
                                                currentFamilyInstance.flipFacing();
                                                CommonOpening.FlipFacingIfNeeded(currentFamilyInstance, item.Element as Wall);
                                            }
                                            catch { }

                                            // Thickness and height are converted from document
                                            // units to API length units. Thickness is written to
                                            // the width and rough width parameters, and height to
                                            // the height and rough height parameters.
                                            double width_ = RalveDex.Revit.UnitUtilities.MyUnit.CovertToAPI(thickness, cutDocumentManager.CurrentProjectDocument, Autodesk.Revit.DB.UnitType.UT_Length);
                                            double height_ = RalveDex.Revit.UnitUtilities.MyUnit.CovertToAPI(height, cutDocumentManager.CurrentProjectDocument, Autodesk.Revit.DB.UnitType.UT_Length);
                                            ParameterUtils.SetParameterValue(currentFamilyInstance, Autodesk.Revit.DB.BuiltInParameter.FAMILY_HEIGHT_PARAM, height_);
                                            ParameterUtils.SetParameterValue(currentFamilyInstance, Autodesk.Revit.DB.BuiltInParameter.FAMILY_WIDTH_PARAM, width_);
                                            ParameterUtils.SetParameterValue(currentFamilyInstance, Autodesk.Revit.DB.BuiltInParameter.FAMILY_ROUGH_HEIGHT_PARAM, height_);
                                            ParameterUtils.SetParameterValue(currentFamilyInstance, Autodesk.Revit.DB.BuiltInParameter.FAMILY_ROUGH_WIDTH_PARAM, width_);
                                            try
                                            {
                                                currentFamilyInstance.MoveElement(XYZ.Zero, true);
                                            }
                                            catch { }
                                        }
                                    }
                                    catch { }
                                }
                            }
                            catch { }
                            }
                        }
                    }
                catch (Exception exc) { DebugUtils.WriteLine(exc); }

                // currentFamilyInstance is shared across all hosts. The method returns whatever
                // instance the loop last assigned.
                return currentFamilyInstance;
            }

            return null;
        }
        #endregion
    }
}
