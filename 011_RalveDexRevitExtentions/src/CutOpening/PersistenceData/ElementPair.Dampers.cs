/*
 * Checks a damper (oElement) against its saved state and its structural host, and applies the
 * changes it finds. FindDamperChanges and DefineDamperChange find the two MEP curves at the
 * damper's connectors and then run four checks in a fixed order: connected curves, type, position
 * and size. A check either records its result in ChangeTypes or sets a final PairStateType and
 * stops the evaluation. UpdateType, UpdateDamperSize and UpdatePosition each apply one recorded
 * change inside a SubTransaction, remove that entry from ChangeTypes, and set PairStateType to
 * None once the list is empty; on failure they mark the pair invalid and roll back. Revit only
 * lets a SubTransaction start inside an open Transaction, so callers of these methods need one
 * open.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RalveDex.ElementUtils;
using RalveDex.ElementUtils.StorageClasses;
using RalveDex.Geometry;
using RalveDex.MepUtils;
using RalveDex.Revit.Extentions.CutOpening.Interfaces;
using RalveDex.Revit.Extentions.Common.Openings;
using RalveDex.Revit.Extentions.MappingUtilities.Persistance;
using RalveDex.Revit.Extentions.MEP.Common;
using RalveDex.Utilities;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.UI;
using DuctAccesoryUtilities = RalveDex.Revit.Extentions.MEP.DuctAccesories.Utilities;

namespace RalveDex.Revit.Extentions.CutOpening.PersistenceData
{
    public partial class ElementPair : IPair
    {
        /// <summary>
        /// Is Host Valid
        /// </summary>
        /// <param name="element">The element.</param>
        /// <param name="host">The host.</param>
        /// <returns></returns>
        private static bool IsHostValid(FamilyInstance element, Element host)
        {
            // Returns true only when the instance has a host and that host's Id matches the given
            // host's Id; any exception thrown while reading these, for example when host is null,
            // gives false.
            try
            {
                if (element.Host != null && element.Host.Id == host.Id)
                {
                    return true;
                }
            }
            catch
            {

                return false;
            }
            return false;
        }

        /// <summary>
        /// Finds the damper changes. Checks insertedPoint, family type. Saves in elementPair object all changes. Checks if the damper
        /// is connected with two mepCurves if not than this change type will be NotConnected
        /// </summary>
        /// <param name="docManager">The doc manager.</param>
        /// <param name="mappingConfig">The mapping configuration.</param>
        public void FindDamperChanges(CutDocumentManager docManager, MappingInfo mappingConfig)
        {
            // A null docManager leaves the pair unchanged. A pair whose damper no longer exists is
            // marked Delete without running any check.
            if (docManager != null)
            {
                if (oElement == null)
                {
                    PairStateType = ElementChangeType.Delete;
                    return;
                }
                DefineDamperChange(docManager, mappingConfig);
            }
        }

        /// <summary>
        /// Defines the damper change.
        /// </summary>
        /// <param name="docManager">The doc manager.</param>
        /// <param name="mappingConfig">The mapping configuration.</param>
        public void DefineDamperChange(CutDocumentManager docManager, MappingInfo mappingConfig)
        {
            try
            {
                if (oElement != null)
                {
                    // The later checks compare both neighbouring curves, so the damper must sit
                    // between exactly two MEP curves; none, one or three curves all lead to
                    // NotConnected.
                    List<MEPCurve> connectedElements = DamperUtils.GetStartAndEndMepCurvesForElementWith2Connectors(oElement);
                    if (CollectionUtils.IsNullOrEmptyIList(connectedElements) || connectedElements.Count != 2)
                    {
                        PairStateType = ElementChangeType.NotConnected;
                    }
                    else
                    {
                        // CheckType and the position checks read HostElement.oElement, so a
                        // missing host stops the evaluation here.
                        if (HostElement == null || HostElement.oElement == null)
                        {
                            PairStateType = ElementChangeType.NotFoundStructuralHost;
                            return;
                        }

                        // None lets the checks continue. INVALID and NotConnected end the
                        // evaluation with that state. Any other result, for example
                        // ChangedConnectedElements, is recorded and the checks continue.
                        ElementChangeType mepCurveChangeType = CheckIfDamperIsConnectedToSameMEPCurves(connectedElements);
                        switch (mepCurveChangeType)
                        {
                            case ElementChangeType.None:
                                break;

                            case ElementChangeType.INVALID:
                            case ElementChangeType.NotConnected:
                                {
                                    PairStateType = mepCurveChangeType;

                                    return;
                                }
                            default:
                                ChangeTypes.Add(mepCurveChangeType);
                                break;
                        }

                        FamilySymbol newType = null;
                        // CheckType returns InvalidChangeType when the mapping has no type for the
                        // host and shape, and Delete when it throws; both end the evaluation.
                        ElementChangeType checkTypeChange = CheckType(docManager.CurrentProjectDocument, mappingConfig, connectedElements, ref newType);
                        if (checkTypeChange != ElementChangeType.None)
                        {
                            if (checkTypeChange == ElementChangeType.InvalidChangeType || checkTypeChange == ElementChangeType.Delete)
                            {
                                PairStateType = checkTypeChange;
                                return;
                            }
                            else
                            {
                                // Any other result from CheckType is kept as one change among
                                // several.
                                ChangeTypes.Add(checkTypeChange);
                            }

                        }

                        // INVALID means the host intersection could not be worked out, so no later
                        // state would be reliable.
                        ElementChangeType changePosition = CheckDamperPosition(docManager);
                        if (changePosition != ElementChangeType.None)
                        {
                            if (changePosition == ElementChangeType.INVALID)
                            {
                                PairStateType = changePosition;
                                return;
                            }
                            ChangeTypes.Add(changePosition);
                        }

                        // CheckForDamperSizeChange returns Delete when the damper has no
                        // connectors or the check throws.
                        ElementChangeType damperSizeChange = CheckForDamperSizeChange(connectedElements);
                        if (damperSizeChange != ElementChangeType.None)
                        {
                            if (damperSizeChange == ElementChangeType.Delete)
                            {
                                PairStateType = ElementChangeType.Delete;
                                return;
                            }

                            ChangeTypes.Add(damperSizeChange);
                        }

                        // A Delete already present in ChangeTypes overrides every other recorded
                        // change.
                        if (ChangeTypes.Any((type) => type == ElementChangeType.Delete))
                        {
                            PairStateType = ElementChangeType.Delete;
                        }
                        else
                        {
                            // None entries are only stripped when there is more than one entry. If
                            // two or more remain, they are reordered. Example: [None, ChangedType,
                            // ChangePosition] becomes [ChangedType, ChangePosition], and the
                            // reorder then gives [ChangePosition, ChangedType].
                            if (ChangeTypes.Count > 1)
                            {
                                ChangeTypes.RemoveAll((type) => type == ElementChangeType.None);
                                if(ChangeTypes.Count > 1)
                                {
                                    ReorderChangeTypes();
                                }

                            }
                        }
                    }

                }
                else
                {
                    PairStateType = ElementChangeType.Delete;
                }
            }
            catch
            {
                // Any exception during the checks marks the pair for deletion.
                PairStateType = ElementChangeType.Delete;
            }
        }

        /// <summary>
        /// Moves a single change kind to the front, chosen by the priority ChangePosition, then
        /// ChangedType, then ChangeDimension. All copies of that kind collapse into one entry, and
        /// the rest keep their order. Example: [ChangeDimension, ChangedType] becomes [ChangedType,
        /// ChangeDimension]. [ChangedType, ChangeDimension, ChangePosition] becomes
        /// [ChangePosition, ChangedType, ChangeDimension].
        /// </summary>
        private void ReorderChangeTypes()
        {
            List<ElementChangeType> reordered = new List<ElementChangeType>();
            if (ChangeTypes.Contains(ElementChangeType.ChangePosition))
            {
                reordered.Add(ElementChangeType.ChangePosition);
                ChangeTypes.RemoveAll((type) => type == ElementChangeType.ChangePosition);
            }
            else if (ChangeTypes.Contains(ElementChangeType.ChangedType))
            {
                reordered.Add(ElementChangeType.ChangedType);
                ChangeTypes.RemoveAll((type) => type == ElementChangeType.ChangedType);
            }
            else if (ChangeTypes.Contains(ElementChangeType.ChangeDimension))
            {
                reordered.Add(ElementChangeType.ChangeDimension);
                ChangeTypes.RemoveAll((type) => type == ElementChangeType.ChangeDimension);
            }
            if (ChangeTypes.Count != 0)
            {
                reordered.AddRange(ChangeTypes);
            }

            ChangeTypes = reordered;
        }

        /// <summary>
        /// Tests whether both curves are still among the curves recorded as CuttingElements. A
        /// match compares the stored integer HostElement.Id with each curve's IntegerValue.
        /// </summary>
        public ElementChangeType CheckIfDamperIsConnectedToSameMEPCurves(List<MEPCurve> connectedCurves)
        {
            ElementChangeType returnValue = ElementChangeType.None;
            try
            {
                if (!CollectionUtils.IsNullOrEmptyIList(connectedCurves) && connectedCurves.Count == 2)
                {
                    foreach (var element in connectedCurves)
                    {
                        // A curve with no matching cutting element sets ChangedConnectedElements.
                        // Later curves never reset this, so one missing curve is enough.
                        if (!CuttingElements.Any((collisio) => collisio.HostElement.Id == element.Id.IntegerValue))
                        {
                            returnValue = ElementChangeType.ChangedConnectedElements;
                        }

                    }
                }
                else
                {
                    // A null or empty list gives NotConnected, and any count other than two gives
                    // INVALID. An exception returns whatever value had been reached so far.
                    if (CollectionUtils.IsNullOrEmptyIList(connectedCurves))
                    {
                        returnValue = ElementChangeType.NotConnected;
                    }
                    else
                    {
                        returnValue = ElementChangeType.INVALID;
                    }

                }
            }
            catch
            {
            }
            return returnValue;
        }

        /// <summary>
        /// Picks a FamilySymbol for the damper from the mapping config, based on the host and each
        /// curve's profile shape. The chosen symbol is returned through newFamilySymbol.
        /// </summary>
        private ElementChangeType CheckType(Document doc, MappingInfo mappingConfig, List<MEPCurve> connectedElements, ref FamilySymbol newFamilySymbol)
        {
            ElementChangeType rValue = ElementChangeType.None;
            try
            {
                if (!CollectionUtils.IsNullOrEmptyIList(connectedElements))
                {
                    foreach (var connectedElement in connectedElements)
                    {
                        // Every entry is already an MEPCurve, so this test only skips null
                        // entries.
                        if (connectedElement is MEPCurve)
                        {
                            int shape = (int)HangersManager.GetShape(connectedElement);
                            // The shape comes back as an enum value and is compared as an int with
                            // the profile shape stored for the cutting element.
                            if (shape != CuttingElement.ProfileShape) // shape is different than hosts so it should be changed. 
                            {
                                // With a changed shape, the first curve decides the result. A
                                // mapped symbol gives ChangedType and an unmapped shape gives
                                // InvalidChangeType, and the loop stops either way.
                                var newType = mappingConfig.GetFamilySymbolByConfig(doc, HostElement.oElement, shape);
                                if (newType != null)
                                {
                                    rValue = ElementChangeType.ChangedType;
                                    newFamilySymbol = newType;
                                    break;
                                }
                                else
                                {
                                    rValue = ElementChangeType.InvalidChangeType;
                                    break;
                                }

                            }
                            else
                            {
                                // With an unchanged shape, the config symbol is compared with the
                                // current symbol by type name and family name; either name
                                // differing gives ChangedType. The loop goes on, so a later curve
                                // with no mapped symbol can overwrite ChangedType with
                                // InvalidChangeType. A matching symbol leaves the result
                                // unchanged.
                                var configType = mappingConfig.GetFamilySymbolByConfig(doc, HostElement.oElement, shape);
                                if (configType != null && (configType.Name != (oElement as FamilyInstance).Symbol.Name || configType.Family.Name != (oElement as FamilyInstance).Symbol.Family.Name))
                                {
                                    rValue = ElementChangeType.ChangedType;
                                    newFamilySymbol = configType;
                                    continue;
                                }
                                if (configType == null)
                                {
                                    rValue = ElementChangeType.InvalidChangeType;
                                }
                            }
                        }
                    }
                }
            }
            catch
            {
                // An exception while resolving shapes or symbols returns Delete.
                rValue = ElementChangeType.Delete;
            }
            return rValue;
        }

        /// <summary>
        /// Applies the type found by CheckType. Nothing happens unless the damper still has exactly
        /// two curves.
        /// </summary>
        public void UpdateType(MappingInfo mappingInfo)
        {
            SubTransaction subTransaction = null;
            try
            {
                List<MEPCurve> connectedElements = DamperUtils.GetStartAndEndMepCurvesForElementWith2Connectors(oElement);
                if (!CollectionUtils.IsNullOrEmptyIList(connectedElements) && connectedElements.Count == 2)
                {
                    List<MEPCurve> connectedPipes = DamperUtils.GetStartAndEndMepCurvesForElementWith2Connectors(oElement);

                    FamilySymbol newType = null;
                    ElementChangeType checkTypeChange = CheckType(oElement.Document, mappingInfo, connectedElements, ref newType);
                    // Before the swap, a trial instance of the new type is placed and then rolled
                    // back, to test that it fits between the same curves. A failed fit test marks
                    // the pair InvalidChangeType without changing the damper.
                    if (checkTypeChange == ElementChangeType.InvalidChangeType || !CheckIfNewTypeDamperWillFitInSamePlace(oElement.Document, newType, oElement, connectedPipes))
                    {
                        PairStateType = ElementChangeType.InvalidChangeType;
                    }
                    else
                    {
                        subTransaction = new SubTransaction(oElement.Document);
                        subTransaction.Start();
                        bool moded = false;
                        // ChangeTypeId takes oElement by ref, so oElement may point to a different
                        // element afterwards. The swap only counts when moded stays false and a
                        // valid id comes back.
                        ElementId newElementId = ElementInfoUtils.ChangeTypeId(ref oElement, newType.Id, ref moded);
                        if (!moded && !(newElementId == null || newElementId == ElementId.InvalidElementId))
                        {
                            if (ChangeTypes.Contains(ElementChangeType.ChangedType))
                            {
                                ChangeTypes.Remove(ElementChangeType.ChangedType);
                            }
                            // The stored GUID, family/type name and Id are re-read from the
                            // element after the swap, so the saved state matches the current
                            // damper.
                            GUID = oElement.UniqueId;
                            FamilyAndType = ElementInfoUtils.GetFamilyAndTypeName(oElement);
                            Id = oElement.Id.IntegerValue;
                            // PairStateType only returns to None when no other recorded change is
                            // still waiting.
                            if (CollectionUtils.IsNullOrEmptyIList(ChangeTypes))
                            {
                                PairStateType = ElementChangeType.None;
                            }
                            subTransaction.Commit();
                        }
                        else
                        {
                            PairStateType = ElementChangeType.InvalidChangeType;
                            subTransaction.RollBack();
                        }
                    }
                }
            }
            catch
            {
                // A rollback is only attempted when the subtransaction was actually started,
                // because it may not exist yet or may already be committed or rolled back.
                if (subTransaction != null && subTransaction.GetStatus() == TransactionStatus.Started)
                {
                    subTransaction.RollBack();
                }
                PairStateType = ElementChangeType.InvalidChangeType;

            }
        }

        /// <summary>
        /// Compares the largest connector size found on the two curves with the damper's own
        /// connectors.
        /// </summary>
        private ElementChangeType CheckForDamperSizeChange(List<MEPCurve> connectedElements)
        {
            ElementChangeType returnValue = ElementChangeType.None;
            try
            {
                var connector = ConnectorUtils.GetBiggestConnectorForSizeFromMepCurves(connectedElements);
                // When neither curve gives a connector, the size check is skipped and None is
                // returned. A damper with no connectors of its own gives Delete.
                if (connector != null)
                {
                    List<Connector> connectors = ConnectorUtils.GetConnectors(oElement);
                    if (!CollectionUtils.IsNullOrEmptyIList(connectors))
                    {
                        if (!ConnectorUtils.AreDimentionsEqualByMepCurveConnector(connector, connectors))
                        {
                            returnValue = ElementChangeType.ChangeDimension;
                        }
                    }
                    else
                    {
                        returnValue = ElementChangeType.Delete;
                    }
                }

            }
            catch
            {
                returnValue = ElementChangeType.Delete;
            }
            return returnValue;
        }

        /// <summary>
        /// Resizes the damper's connectors to match the largest connector on its curves. The
        /// subtransaction starts before any work, so every exit below either commits or rolls it
        /// back.
        /// </summary>
        public void UpdateDamperSize(Document doc)
        {
            bool sizeChanged = false;
            SubTransaction subTransaction = null;
            if (doc != null)
            {
                subTransaction = new SubTransaction(doc);
                subTransaction.Start();
                try
                {
                    List<MEPCurve> connectedElements = DamperUtils.GetStartAndEndMepCurvesForElementWith2Connectors(oElement);
                    // Any missing curves, connectors or size source leaves sizeChanged false.
                    // Exceptions are swallowed at both levels with the same result.
                    if (!CollectionUtils.IsNullOrEmptyIList(connectedElements))
                    {
                        List<Connector> connectors = ConnectorUtils.GetConnectors(oElement);
                        if (!CollectionUtils.IsNullOrEmptyIList(connectors))
                        {
                            var connector = ConnectorUtils.GetBiggestConnectorForSizeFromMepCurves(connectedElements);
                            if (connector != null)
                            {
                                try
                                {
                                    // Only a successful resize removes ChangeDimension from the
                                    // pending changes.
                                    if (ConnectorUtils.SetDimmensionsByMepCurveConnector(connector, connectors))
                                    {
                                        sizeChanged = true;
                                        if (ChangeTypes.Contains(ElementChangeType.ChangeDimension))
                                        {
                                            ChangeTypes.Remove(ElementChangeType.ChangeDimension);
                                        }

                                    }
                                }
                                catch
                                {
                                }

                            }
                        }

                    }
                }
                catch
                {
                }
            }
            // A null document also arrives here with no subtransaction, and is marked INVALID like
            // any failed resize.
            if (!sizeChanged)
            {
                PairStateType = ElementChangeType.INVALID;
                if (subTransaction != null && subTransaction.GetStatus() == TransactionStatus.Started)
                {
                    subTransaction.RollBack();
                }
            }
            else
            {
                // When the resize succeeds, PairStateType only returns to None when no other
                // change is still pending. The commit keeps the resize.
                if (CollectionUtils.IsNullOrEmptyIList(ChangeTypes))
                {
                    PairStateType = ElementChangeType.None;
                }

                if (subTransaction != null && subTransaction.GetStatus() == TransactionStatus.Started)
                {
                    subTransaction.Commit();
                }

            }

        }

        /// <summary>
        /// Detects a moved damper in two stages. First the damper's location point is compared with
        /// the saved InsertedPoint. If they are still equal, the host may have moved instead, so a
        /// new crossing point is computed and compared with InsertedPoint.
        /// </summary>
        public ElementChangeType CheckDamperPosition(CutDocumentManager docManager)
        {
            ElementChangeType elementType = ElementChangeType.None;
            try
            {
                if (oElement != null)
                {
                    XYZ elementPoint = LocationUtils.GetLocationPointPoint(oElement);
                    if (!PointUtils.IsTwoPointsEqual(elementPoint, InsertedPoint.GetXYZ()))
                    {
                        elementType = ElementChangeType.ChangePosition;
                    }
                    else
                    {
                        // The line through the damper's two connectors is lengthened by 1000 at
                        // each end, so that it crosses the host. The mean of the points where it
                        // intersects the host's planes is taken as the expected insertion point.
                        Line connectedLine = ConnectorUtils.GetLineBetweenTwoConnector(oElement);
                        if (connectedLine != null)
                        {
                            Line longLine = LineUtils.LengthenLine(connectedLine, 1000, 1000);
                            var lineIntersection = new List<XYZ>();
                            CommonForPROandSimple.FindIntersectionDataByPlanes(docManager.UiApp, HostElement.oElement, longLine, ref lineIntersection);
                            XYZ intersectionPoint = PointUtils.GetMeanPoint(lineIntersection);
                            // A crossing point different from InsertedPoint gives ChangePosition.
                            // No crossing point at all gives INVALID. A missing connector line or
                            // an exception also gives INVALID.
                            if (intersectionPoint != null && !PointUtils.IsTwoPointsEqual(intersectionPoint, InsertedPoint.GetXYZ()))
                            {
                                elementType = ElementChangeType.ChangePosition;
                            }
                            else if (intersectionPoint == null)
                            {
                                elementType = ElementChangeType.INVALID;
                            }
                        }
                        else
                        {
                            elementType = ElementChangeType.INVALID;
                        }
                    }
                }
            }
            catch
            {
                elementType = ElementChangeType.INVALID;
            }
            return elementType;

        }

        /// <summary>
        /// Moves the damper to where its connector line now crosses the host, using the same
        /// lengthened line and mean intersection as CheckDamperPosition. It works in the active
        /// document of uiApp.
        /// </summary>
        public void UpdatePosition(UIApplication uiApp)
        {
            bool isMoved = false;
            SubTransaction subTransaction = null;
            try
            {
                subTransaction = new SubTransaction(uiApp.ActiveUIDocument.Document);
                subTransaction.Start();
                if (oElement != null && oElement.Id != ElementId.InvalidElementId)
                {
                    Line connectedLine = ConnectorUtils.GetLineBetweenTwoConnector(oElement);
                    if (connectedLine != null)
                    {
                        Line longLine = LineUtils.LengthenLine(connectedLine, 1000, 1000);
                        var lineIntersection = new List<XYZ>();
                        CommonForPROandSimple.FindIntersectionDataByPlanes(uiApp, HostElement.oElement, longLine, ref lineIntersection);
                        XYZ intersectionPoint = PointUtils.GetMeanPoint(lineIntersection);
                        XYZ elementPoint = LocationUtils.GetLocationPointPoint(oElement);

                        // The gap between the crossing point and the damper's location decides the
                        // path. A gap of at least the application's short curve tolerance leads to
                        // a move. A smaller gap counts as already in place, so only InsertedPoint
                        // is refreshed. A null crossing point throws here and ends as INVALID.
                        double tolerance = intersectionPoint.DistanceTo(elementPoint);
                        if (tolerance > uiApp.Application.ShortCurveTolerance || DoubleUtilities.IsDoublesEqual(tolerance, uiApp.Application.ShortCurveTolerance))
                        {
                            List<Connector> connectors = ConnectorUtils.GetConnectors(oElement);
                            if (!CollectionUtils.IsNullOrEmptyIList(connectors))
                            {
                                // The connector nearest the crossing point gives the side the
                                // damper moves toward. The move is only allowed when the crossing
                                // point lies on that side's curve, with the curve's location
                                // lengthened by 1000 at each end.
                                Connector nearestConnector = ConnectorUtils.GetConnectorNearest(connectors, intersectionPoint);
                                if (nearestConnector != null)
                                {
                                    List<Element> elems = DamperUtils.GetMepCurveAndIntermediateFittingForConnector(nearestConnector);
                                    if (!CollectionUtils.IsNullOrEmptyIList(elems))
                                    {
                                        if (elems.Any((el) => el is MEPCurve))
                                        {
                                            Element mepCurve = elems.Find((el) => el is MEPCurve);
                                            if (mepCurve != null)
                                            {
                                                Line mepCurveLocation = LocationUtils.GetLocationCurveLine(mepCurve);
                                                Line longLocation = LineUtils.LengthenLine(mepCurveLocation, 1000, 1000);
                                                if (mepCurveLocation != null && CurveUtils.IsOnCurve(longLocation, intersectionPoint))
                                                {
                                                    XYZ move = intersectionPoint - elementPoint;
                                                    var direction = (intersectionPoint - elementPoint).Normalize();
                                                    double lengthFiting = 0;
                                                    // When the first element found on that side is a
                                                    // fitting instance, the length of its connector line
                                                    // is added to the room the damper needs.
                                                    if (elems[0] is FamilyInstance)
                                                    {
                                                        Line fitingsLine = ConnectorUtils.GetLineBetweenTwoConnector(elems[0]);
                                                        if (fitingsLine != null && fitingsLine.IsBound)
                                                        {
                                                            lengthFiting = fitingsLine.Length;
                                                        }
                                                    }
                                                    // The damper's half-length is half the distance
                                                    // between its first two connector origins, plus the
                                                    // fitting length. Example: connector origins 2.0
                                                    // apart and a fitting 0.5 long give 1.0 + 0.5 = 1.5.
                                                    double dumperHalfLength = (connectors[0].Origin.DistanceTo(connectors[1].Origin) / 2) + lengthFiting;
                                                    // The move only happens when the curve keeps some
                                                    // length beyond the moved damper. When it succeeds,
                                                    // InsertedPoint takes the crossing point and
                                                    // ChangePosition is removed from the pending
                                                    // changes.
                                                    if (DuctAccesoryUtilities.CheckIfPipeWillStillHaveSomeDistanceAfterDamperMove(mepCurveLocation, intersectionPoint, direction, dumperHalfLength))
                                                    {
                                                        ElementTransformUtils.MoveElement(oElement.Document, oElement.Id, move);
                                                        InsertedPoint = new XYZPoint(intersectionPoint);
                                                        if (ChangeTypes.Contains(ElementChangeType.ChangePosition))
                                                        {
                                                            ChangeTypes.Remove(ElementChangeType.ChangePosition);
                                                        }
                                                        isMoved = true;
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            // The damper is within tolerance of the crossing point, so its own
                            // location becomes the saved point and the position change is treated
                            // as done.
                            InsertedPoint = new XYZPoint(elementPoint);
                            if (ChangeTypes.Contains(ElementChangeType.ChangePosition))
                            {
                                ChangeTypes.Remove(ElementChangeType.ChangePosition);
                            }
                            isMoved = true;
                        }
                    }
                }
            }
            catch
            {
                isMoved = false;
            }
            // Any failed condition, or an exception, leaves isMoved false, so the move is rolled
            // back and the pair is marked INVALID.
            if (!isMoved)
            {
                PairStateType = ElementChangeType.INVALID;
                if (subTransaction != null && subTransaction.GetStatus() == TransactionStatus.Started)
                {
                    subTransaction.RollBack();
                }
            }
            else
            {
                if (CollectionUtils.IsNullOrEmptyIList(ChangeTypes))
                {
                    PairStateType = ElementChangeType.None;
                }

                if (subTransaction != null && subTransaction.GetStatus() == TransactionStatus.Started)
                {
                    subTransaction.Commit();
                }

            }
        }

        /// <summary>
        /// Places a trial instance of the new type at the damper's location, orients and sizes it
        /// to the curves, and tests its fit. The subtransaction is rolled back in every case, so
        /// the trial leaves no trace in the document.
        /// </summary>
        private bool CheckIfNewTypeDamperWillFitInSamePlace(Document doc, FamilySymbol newDamperType, Element damperWithChange, List<MEPCurve> connectedPipes)
        {
            bool isSuccessful = true;
            SubTransaction subtransaction = new SubTransaction(doc);
            subtransaction.Start();
            try
            {
                // The general line runs between the two most distant curve endpoints. The
                // width/height vectors are taken from the first curve, and both set the trial
                // instance's rotation.
                Line generalLine = GetLineFromMepCurves(connectedPipes);
                var mepWhVectors = InsertElements.InsertElements.MepCurveWidthHeightVectors.GetMepCurveWHVectorsByPositiveDirection(connectedPipes[0]);
                XYZ location = LocationUtils.GetLocationPointPoint(damperWithChange);
                var newFamInstance = RalveDex.ElementUtils.CreateElementUtils.CreateFamilyInstanceUtils.NewFamilyInstance(doc, location, newDamperType, StructuralType.NonStructural);
                // Regenerating before CorrectPosition and the rotation makes the new instance's
                // location and connectors current before they are adjusted.
                doc.Regenerate();

                // The trial instance is moved to the damper's location, rotated to match the
                // width/height vectors of the first curve along the general line, and sized to the
                // curve's connector. This puts its connectors where the real swap would put them.
                DuctAccesoryUtilities.CorrectPosition(doc, newFamInstance, location);
                DuctAccesoryUtilities.RotateAccesoryByMepCurveVectors(doc, newFamInstance, location, mepWhVectors,
                    generalLine.Direction);
                ConnectorUtils.SetDimentionsByMepCurveConnector(newFamInstance, mepWhVectors.Connector);
                // Any exception while placing or adjusting the trial instance reports that the new
                // type does not fit.
                if (!ChekIfNewDamperWillFitBetweenCurrentPipes(newFamInstance, generalLine))
                {
                    isSuccessful = false;
                }
            }
            catch
            {
                isSuccessful = false;
            }

            if (subtransaction != null && subtransaction.GetStatus() == TransactionStatus.Started)
            {
                subtransaction.RollBack();
            }

            return isSuccessful;
        }

        /// <summary>
        /// The new damper fits only when each of its connector origins lies on the general line and
        /// is at least 0.001 from both ends of it. An exception leaves the initial true result.
        /// </summary>
        private bool ChekIfNewDamperWillFitBetweenCurrentPipes(FamilyInstance damperElement, Line generalLine)
        {
            bool isSuccessful = true;
            try
            {
                var damperConnectors = ConnectorUtils.GetConnectors(damperElement);
                foreach (var con in damperConnectors)
                {
                    // A connector sitting on an end of the line, within 0.001, means the damper
                    // would reach the end of its curves and leave no length there.
                    if (!CurveUtils.IsOnCurve(generalLine, con.Origin) || (con.Origin.DistanceTo(CurveUtils.GetEndPoint(generalLine, 0)) < 0.001 || con.Origin.DistanceTo(CurveUtils.GetEndPoint(generalLine, 1)) < 0.001))
                    {
                        isSuccessful = false;
                        break;
                    }
                }
            }
            catch
            {
            }
            return isSuccessful;
        }

        /// <summary>
        /// Builds one line spanning all the curves. It collects every curve endpoint, takes the
        /// point farthest from the first endpoint, and then the point farthest from that one.
        /// </summary>
        private Line GetLineFromMepCurves(List<MEPCurve> connectedPipes)
        {
            Line generalLine = null;
            try
            {
                List<XYZ> points = new List<XYZ>();
                foreach (var pipe in connectedPipes)
                {
                    Curve curve = LocationUtils.GetLocationCurveCurve(pipe);
                    if (curve != null)
                    {
                        points.Add(CurveUtils.GetEndPoint(curve, 0));
                        points.Add(CurveUtils.GetEndPoint(curve, 1));
                    }
                }
                if (points.Count > 0)
                {
                    // Example: collinear curves with endpoints at x = 0, 4, 5 and 9. The farthest
                    // point from 0 is 9, and the farthest from 9 is 0, so the line runs from 9 to
                    // 0.
                    var firstPoint = PointUtils.GetMostDistantPoint(points, points[0]);
                    if (firstPoint != null)
                    {
                        var secondPoint = PointUtils.GetMostDistantPoint(points, firstPoint);
                        if (secondPoint != null)
                        {
                            generalLine = LineUtils.NewLineBound(firstPoint, secondPoint);
                        }
                    }
                }

            }
            catch
            {
            }
            // The result is null when no curve has a location curve, when a farthest point is not
            // found, or when an exception occurs.
            return generalLine;
        }
    }
}
