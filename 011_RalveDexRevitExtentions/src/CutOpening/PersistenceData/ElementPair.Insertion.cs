/*
 * Creates, deletes or updates the Revit opening instance held by an ElementPair, depending on the
 * pair's pending change state. When an opening is added, its parameters are filled in: offsets,
 * marking, shape, creation date, configuration name, user name, host and MEP system data, copied
 * host values and approval values. InsertUpdatePair is the entry point. AddOpening picks an
 * insertion routine by host type, and on success the setters run in a fixed order against
 * oElement. Most setters act only when oElement is in the Generic Model category, and only when
 * their target parameter exists with the expected storage type. Further helpers measure host
 * thickness, intersect the cutting line with the host, correct position and rotation, merge export
 * parameters across pairs and check an opening against a wall's location line.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using RalveDex.ElementExtentions;
using RalveDex.ElementUtils;
using RalveDex.ElementUtils.StorageClasses;
using System.Xml.Serialization;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using RalveDex.Geometry;
using RalveDex.Revit.Extentions.Common.Openings;
using RalveDex.Revit.Extentions.CutOpening.Interfaces;
using RalveDex.Revit.Extentions.Utilities;
using Ac.Mui;
using Autodesk.Revit.DB.Structure;
using RalveDex.Revit.Extentions.Common.Enums;
using RalveDex.Utilities;

namespace RalveDex.Revit.Extentions.CutOpening.PersistenceData
{
	public partial class ElementPair: IPair
	{
        /// <summary>
        /// Checks if the SINGLE OPENING is the same as the sub opening in the parammeter
        /// </summary>
        /// <returns>true if single is the same as the sub</returns>
        public static bool IsEqualSubOpening(ElementPair xmlOpening, ElementPair rvtOpening)
        {
            // Any exception during the comparison is swallowed and turns into false.
            try
            {
                if (xmlOpening != null && rvtOpening != null)
                {
                    // Only the sub pairs of rvtOpening are compared, never rvtOpening itself, so a
                    // pair with a null or empty sub list always gives false.
                    if (rvtOpening.SubElementPairs != null && rvtOpening.SubElementPairs.Count > 0)
                    {
                        foreach (ElementPair subOpening in rvtOpening.SubElementPairs)
                        {
                            // The first sub pair that matches ends the search with true; the rest
                            // are not visited.
                            if (IsEqualOrSubOpening(xmlOpening, subOpening))
                            {
                                return true;
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
            // Null arguments, an empty sub list, no match and any exception all end here with
            // false.
            return false;
        }
        public static bool IsOpening(Element element)
        {
            try
            {
                if (element != null)
                {
                    // Category alone decides: any element in the Generic Model category counts as
                    // an opening, whatever its family, and an element with no category does not.
                    if (element.Category != null && element.Category.Id.IntegerValue == (int)BuiltInCategory.OST_GenericModel)
                    {
                        return true;
                    }

                }
            }
            catch (Exception)
            {
            }
            return false;
        }
        public static bool IsOpening(ElementInfoCS elementInfo)
        {
            try
            {
                if (elementInfo != null)
                {
                    if (elementInfo.Element != null)
                    {
                        // Delegates to the Element overload, so the same category rule applies; a
                        // null wrapper or a wrapper with no element gives false.
                        return IsOpening(elementInfo.Element);

                    }
                }
            }
            catch (Exception)
            {
            }
            return false;
        }
        public static bool IsMepCurve(Element element)
        {
            try
            {
                if (element!=null)
                {
                    // The test is whether the element's category id is listed in
                    // GlobalParametersOpenings.StructuralOpeningCategories; a null category gives
                    // false.
                    if (element.Category != null && GlobalParametersOpenings.StructuralOpeningCategories.Contains(element.Category.Id.IntegerValue))
                    {
                        return true;
                    }
                }
            }
            catch (Exception)
            {
            }
            return false;
        }
        public static bool IsMepCurve(ElementInfoCS elementInfo)
        {
            try
            {
                if (elementInfo != null)
                {
                    if (elementInfo.Element != null)
                    {
                        // Delegates to the Element overload; a null wrapper or a wrapper without
                        // an element gives false.
                        return IsMepCurve(elementInfo.Element);
                    }
                }
            }
            catch (Exception)
            {
            }
            return false;
        }

        /// <summary>
        /// Returns true only when the pending change was carried out, and only then writes
        /// changeResult. On every false path the caller's changeResult is left as it was.
        /// </summary>
        public bool InsertUpdatePair(CutDocumentManager cutDocumentManager, bool undo,
            ref ElementChangeTypeResult changeResult, bool showMessage)
        {
            if (cutDocumentManager != null)
            {
                // None leaves the method at once, so a pair with no pending change never touches
                // the document.
                if (PairStateType != ElementChangeType.None)
                {
                    switch (PairStateType)
                    {
                        case ElementChangeType.Add:
                            {
                                // Success is judged only by oElement being non-null afterwards. A
                                // host type that AddOpening does not handle adds nothing.
                                AddOpening(cutDocumentManager.UiApp);
                                if (oElement != null)
                                {
                                    // The state is cleared to None before SetOffsets runs.
                                    // SetCutOffset depends on this to scale the offset of a round
                                    // opening placed in a rectangular cut.
                                    PairStateType = ElementChangeType.None;
                                    this.OpeningStatus = OpeningType.Added;
                                    // The new element's location, unique id, family and type name,
                                    // and integer id are recorded on the pair.
                                    this.InsertedPoint = new XYZPoint(LocationUtils.GetLocationPointPoint(this.oElement));
                                    this.GUID = oElement.UniqueId;
                                    this.FamilyAndType = oElement.GetFamilyAndTypeName(true);
                                    this.Id = oElement.Id.IntegerValue;
                                    // Offsets are set first, then marking, shape, date,
                                    // configuration, user, host and system values, and finally the
                                    // values copied from the host; every one of these writes goes
                                    // to oElement.
                                    SetOffsets();
                                    AssignMarkingValue(cutDocumentManager.UiApp);
                                    AssignShapeValue(cutDocumentManager.UiApp);
                                    AssignDateCreated(cutDocumentManager.UiApp);
                                    AssignConfigName(cutDocumentManager.UiApp);
                                    AssignUserName(cutDocumentManager.UiApp);
                                    AssignHostSharedParameter();
                                    AssignMepSystemDataParameters();
                                    this.CopyHostParameters();
                                    // Export parameters are filtered to approval names before
                                    // writing. The "##" prefix passed here is the one that name
                                    // matching strips with TrimStart('#').
                                    if (!CuttingElement.ExportParameters.IsNullOrEmptyIList())
                                    {
                                        // Only the export parameters named as approval values
                                        // (with or without the "##" prefix) are written.
                                        List<ParameterInfo> approvalParameters = CuttingElement.ExportParameters.FindAll(p => ExportedOpeningApproval.ApprovalParameterNames.Contains(p.Name.TrimStart('#').Trim()));
                                        if (!approvalParameters.IsNullOrEmptyIList())
                                        {
                                            ExportedOpeningApproval.AssignApprovalParameters(this.oElement, approvalParameters, "##");
                                        }
                                    }
                                    // All ParametersForCopy go through the same writer with the
                                    // same "##" prefix, without the approval-name filter, and
                                    // after the approval parameters.
                                    if (!CuttingElement.ParametersForCopy.IsNullOrEmptyIList())
                                    {
                                        ExportedOpeningApproval.AssignApprovalParameters(this.oElement, CuttingElement.ParametersForCopy, "##");
                                    }
                                    changeResult = ElementChangeTypeResult.Inserted;
                                    return true;

                                }
                                return false;
                            }
                        // A pair whose element is already gone still counts as done. The outcome
                        // is reported as Updated, since there is no separate deleted result.
                        case ElementChangeType.Delete:
                            {
                                if (oElement != null)
                                {
                                    DocumentUtils.DeleteElement(oElement);
                                }
                                changeResult = ElementChangeTypeResult.Updated;
                                return true;
                            }
                        case ElementChangeType.INVALID:
                            return false;
                        case ElementChangeType.None:
                            return false;
                        // Unjoin leaves the switch and falls through to the final false without
                        // changing anything.
                        case ElementChangeType.Unjoin:
                            break;
                        default:
                            {
                                // Every other state goes through UpdatePair, and success is judged
                                // by whether UpdatePair cleared the state to None.
                                UpdatePair(cutDocumentManager, undo, showMessage);
                                if (PairStateType == ElementChangeType.None)
                                {
                                    changeResult = ElementChangeTypeResult.Updated;            
                                    return true;
                                }
                                return false;
                            }
                    }
                }
            }
            // Reached with a null manager, or after Unjoin.
            return false;
        }

        public void CopyHostParameters()
        {
            // Copies the host's parameter values in the Model Properties group onto the opening
            // with a "#" prefix. HostElement and oElement must both be set, since nothing is
            // checked here.
            HostElement.oElement.CopyParameterValues(oElement, BuiltInParameterGroup.PG_ADSK_MODEL_PROPERTIES, "#");
        }
        /// <summary>
        /// Checks run in order and stop at the first match. A wall comes first, then Floor or
        /// CeilingAndFloor classes, then the ceiling and roof categories, then structural framing
        /// and columns; any other host inserts nothing.
        /// </summary>
        private void AddOpening(UIApplication uiApp)
        {
            if (HostElement.oElement is Wall)
            {
                this.AddOpeningInWall(uiApp);
                return;
            }
            if (HostElement.oElement is CeilingAndFloor || HostElement.oElement is Floor)
            {
                this.AddOpeningInFloorCeilingRoof(uiApp);
                return;
            }
            // Hosts not matched by class are tested by category id. Ceilings and roofs share the
            // floor routine.
            if (HostElement.oElement.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Ceilings || HostElement.oElement.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Roofs)
            {
                this.AddOpeningInFloorCeilingRoof(uiApp);
                return;
            }
            if (HostElement.oElement.Category.Id.IntegerValue == (int)BuiltInCategory.OST_StructuralFraming || HostElement.oElement.Category.Id.IntegerValue == (int)BuiltInCategory.OST_StructuralColumns)
            {
                this.AddOpeningInStructuralFraming(uiApp);
            }
        }
        /// <summary>
        /// Only rectangular and round openings are sized; any other shape leaves the instance
        /// untouched.
        /// </summary>
        public void SetInsertedDimmensions()
        {
            if (CurrentElementForm == OpeningShape.Rectangle)
            {
                Parameter wParameter = ParameterUtils.GetParameter(oElement, GlobalParametersOpenings.b_ParameterName);
                Parameter hParameter = ParameterUtils.GetParameter(oElement, GlobalParametersOpenings.h_ParameterName);
                // Both size parameters must exist, or neither is written. Height takes ActualDim1
                // and width takes Dim2.
                if (wParameter != null && hParameter != null)
                {
                    hParameter.Set(InsertedDimentions.ActualDim1);
                    wParameter.Set(InsertedDimentions.Dim2);
                }
            }
            else if (CurrentElementForm == OpeningShape.Round)
            {
                Parameter hParameter = ParameterUtils.GetParameter(oElement, GlobalParametersOpenings.D_ParameterName);
                if (hParameter != null)
                {
                    // A round opening takes ActualDim1 as its diameter.
                    hParameter.Set(InsertedDimentions.ActualDim1);
                }
            }
        }
        /// <summary>
        /// The three cut offsets are skipped for DefinedSize openings. The depth offset is always
        /// attempted, because it carries its own checks.
        /// </summary>
        public void SetOffsets()
        {
            if (IsOpening(this.oElement))
            {
                if (OpeningDimensionsType != OpeningSizeType.DefinedSize)
                {
                    SetCutOffset();
                    SetAdditionalTopCutOffset();
                    SetAdditionalBottomCutOffser();
                }

            }
            this.SetDepthOffset();
        }
        /// <summary>
        /// Re-checks the opening and size-type conditions itself, so it is also sound to call
        /// outside SetOffsets.
        /// </summary>
        public void SetCutOffset()
        {
            if (IsOpening(this.oElement))
            {
                if (OpeningDimensionsType != OpeningSizeType.DefinedSize)
                {
                    Parameter hParameter = ParameterUtils.GetMultiLanguageParameter(oElement, GlobalParametersOpenings.ParameterName_CutOffset);
                    if (hParameter != null && hParameter.StorageType == StorageType.Double)
                    {
                        double cutOffset = CutOffset;

                        if (ElementForm == OpeningShape.Rectangle && CurrentElementForm == OpeningShape.Round && PairStateType == ElementChangeType.None)
                        {
                            // A rectangular cut fitted with a round opening needs the offset along
                            // the diagonal, offset × √2, so the circle still clears the corners:
                            // 0.1 becomes √(0.01 + 0.01) ≈ 0.141. The grown value is written back
                            // to CutOffset, which the change checks compare with the opening. So
                            // only an insertion, whose state is already cleared to None, scales;
                            // updates and undo run with their change state and write the stored
                            // value as it is.
                            cutOffset = Math.Sqrt(Math.Pow(cutOffset, 2) + Math.Pow(cutOffset, 2));
                            CutOffset = cutOffset;
                        }

                        // Writes either the stored offset or the scaled one; a parameter that is
                        // not double-valued is left alone.
                        hParameter.Set(cutOffset);
                    }
                }

            }
        }
        /// <summary>
        /// Sets the offset from the limit of the wall
        /// </summary>
        public void SetDepthOffset()
        {
            // Any exception, such as a missing cutting element or category, is swallowed and the
            // depth offset stays unset.
            try
            {
                if (IsOpening(this.oElement))
                {
                    // The depth offset is written only when the cutting element's category id
                    // equals -2001320; for other categories the parameter is left untouched.
                    if (this.CuttingElement.Category.Id == -2001320)
                    {
                        Parameter hParameter = ParameterUtils.GetMultiLanguageParameter(oElement, GlobalParametersOpenings.ParameterName_DepthOffset);
                        if (hParameter != null && hParameter.StorageType == StorageType.Double)
                        {
                            hParameter.Set(DepthOffset);
                        }
                    }

                }
            }
            catch
            {
            }
        }
        /// <summary>
        /// Sets the offest of the top of the opening
        /// </summary>
        public void SetAdditionalTopCutOffset()
        {
            // Same conditions as SetCutOffset, but AdditionalTopCutOffset is written unchanged,
            // with no shape scaling.
            if (IsOpening(this.oElement))
            {
                if (OpeningDimensionsType != OpeningSizeType.DefinedSize)
                {
                    Parameter parameter = ParameterUtils.GetMultiLanguageParameter(oElement, GlobalParametersOpenings.ParameterName_Additional_Top_Cut_Offset);
                    if (parameter != null && parameter.StorageType == StorageType.Double)
                    {
                        parameter.Set(AdditionalTopCutOffset);
                    }
                }
            }
        }
        public void SetAdditionalBottomCutOffser()
        {
            if (IsOpening(this.oElement))
            {
                if (OpeningDimensionsType != OpeningSizeType.DefinedSize)
                {
                    // Mirrors the top offset, writing AdditionalBottomCutOffset under the same
                    // DefinedSize and double-storage conditions.
                    Parameter parameter = ParameterUtils.GetMultiLanguageParameter(oElement, GlobalParametersOpenings.ParameterName_Additional_Bottom_Cut_Offset);
                    if (parameter != null && parameter.StorageType == StorageType.Double)
                    {
                        parameter.Set(AdditionalBottomCutOffset);
                    }
                }
            }
        }
        public void AssignHostSharedParameter()
        {
            if (IsOpening(this.oElement))
            {
                // Writes the host element's Name through the shared-parameter lookup, where most
                // setters here use GetMultiLanguageParameter.
                this.AssignStringSharedParameter(GlobalParametersOpenings.ParameterName_Host, this.HostElement.oElement.Name);
            }
        }
        public void AssignMepSystemDataParameters()
        {
            if (ElementPair.IsOpening(this.oElement))
            {
                // The three system values are written independently, and each one is skipped if
                // its parameter is missing or not string-valued.
                this.AssignStringSharedParameter(GlobalParametersOpenings.ParameterName_SystemClassification, this.CuttingElement.SystemClassification);
                this.AssignStringSharedParameter(GlobalParametersOpenings.ParameterName_SystemName, this.CuttingElement.SystemName);
                this.AssignStringSharedParameter(GlobalParametersOpenings.ParameterName_SystemType, this.CuttingElement.SystemTypeName);
            }
        }
        /// <summary>
        /// Has no IsOpening check of its own, so the callers here check first. The value is passed
        /// as it stands, including null, and only string-storage parameters are set.
        /// </summary>
        public void AssignStringSharedParameter(string parameterName, string value)
        {
            Parameter stringParameter = ParameterUtils.GetMultiLanguageSharedParameter(oElement, parameterName);
            if (stringParameter != null && stringParameter.StorageType == StorageType.String)
            {
                stringParameter.Set(value);
            }
        }
        public void AssignMarkingValue(UIApplication uiApp)
        {
            if (IsOpening(this.oElement))
            {
                Parameter parameter = ParameterUtils.GetMultiLanguageParameter(oElement, GlobalParametersOpenings.ParameterName_OpeningMark);
                if (parameter != null)
                {
                    // There is no storage-type check here; the value is handed to
                    // SetParameterValue for whatever parameter was found.
                    ParameterUtils.SetParameterValue(parameter, MarkingValue);
                }
            }
        }
        public void AssignShapeValue(UIApplication uiApp)
        {
            if (IsOpening(this.oElement))
            {
                Parameter parameter = ParameterUtils.GetMultiLanguageParameter(oElement, GlobalParametersOpenings.ParameterName_OpeningShape);
                if (parameter != null)
                {
                    // The text comes from CurrentElementForm, the shape of the inserted opening,
                    // which can differ from ElementForm, the shape of the cut.
                    ParameterUtils.SetParameterValue(parameter, this.CurrentElementForm.GetDescription());
                }
            }
        }
        /// <summary>
        /// Returns the elevation read back from the opening after calculation, or 0 when the
        /// element is not an opening or has no elevation parameter. levelName starts empty, and the
        /// level that is found is written to the opening's level parameter.
        /// </summary>
        public double CalculateElevation(UIApplication uiApp, out string levelName)
        {
            double currentWallOpeningElevation = 0;
            levelName = string.Empty;
            if (ElementPair.IsOpening(this.oElement))
            {
                Parameter parameter = ParameterUtils.GetMultiLanguageParameter(oElement, GlobalParametersOpenings.ParameterName_OpeningElevation);
                if (parameter != null)
                {
                    string eCalc = this.ElevationCalculationCode;
                    List<Element> elements = new List<Element>();
                    elements.Add(this.oElement);
                    // The elevation routine runs on a one-element list. It is given
                    // ElevationCalculationCode and the parameter's own definition name, so it
                    // writes into that same parameter.
                    Common.Controls.Modify2MenuCommands.CalculateElevations.CalculateElevationss(eCalc, elements, parameter.Definition.Name, uiApp, false);
                    // The parameter is looked up again before reading, and the value that is read
                    // is the one the calculation stored.
                    parameter = ParameterUtils.GetMultiLanguageParameter(oElement, GlobalParametersOpenings.ParameterName_OpeningElevation);
                    if (parameter != null)
                    {
                        currentWallOpeningElevation = parameter.GetParameterValueAsDoubleNotNullable();
                    }
                }
                Parameter levelNameParameter = ParameterUtils.GetMultiLanguageParameter(oElement, GlobalParametersOpenings.ParameterName_OpeningLevel);
                if (levelNameParameter != null)
                {
                    Level level = null;
                    // The level is chosen by ElevationSystem. Level takes the opening's own level,
                    // Shared takes the level at the shared-coordinate elevation of the internal
                    // origin, and any other system takes the level at elevation 0.
                    if (this.ElevationSystem == CalculationSystem.Level)
                    {
                        level = ElementInfoCS.GetLevelByElementInfoCS(this.oElement);
                    }
                    else if (this.ElevationSystem == CalculationSystem.Shared)
                    {
                        // get_ProjectPosition at (0,0,0) gives the shared-coordinate position of
                        // the internal origin. Its Elevation is the offset used to find the level.
                        ProjectPosition pos = uiApp.ActiveUIDocument.Document.ActiveProjectLocation.get_ProjectPosition(new XYZ(0, 0, 0));
                        level = LevelUtils.GetLevelByElevation(pos.Elevation, true, uiApp.ActiveUIDocument.Document);
                    }
                    else
                    {
                        level = LevelUtils.GetLevelByElevation(0, true, uiApp.ActiveUIDocument.Document);
                    }
                    // When no level is found, the level parameter keeps its previous value.
                    if (level != null)
                    {
                        ParameterUtils.SetParameterValue(levelNameParameter, level.Name);
                    }
                }
            }
            return currentWallOpeningElevation;
        }
        public void AssignDateCreated(UIApplication uiApp)
        {
            if (IsOpening(this.oElement))
            {
                Parameter stringParameter = ParameterUtils.GetMultiLanguageParameter(oElement, GlobalParametersOpenings.ParameterName_DateCreated);
                if (stringParameter != null && stringParameter.StorageType == StorageType.String)
                {
                    // The date is taken at insertion time and formatted in the current short date
                    // format, so the stored text depends on the user's regional settings.
                    string dateString = RegionUtils.GetDateInCurrentShortDateFormate(DateTime.Now);
                    stringParameter.Set(dateString);
                }
            }
        }
        /// <summary>
        /// Assigns the name of the xml configuration where the opening has been proceeded
        /// </summary>
        public void AssignConfigName(UIApplication uiApp)
        {
            if (IsOpening(this.oElement))
            {
                Parameter stringParameter = ParameterUtils.GetMultiLanguageParameter(oElement, GlobalParametersOpenings.ParameterName_ConfigurationName);
                if (stringParameter != null && stringParameter.StorageType == StorageType.String)
                {
                    // Stores ProcessedByConfigName as it stands, and only into a string-valued
                    // parameter.
                    stringParameter.Set(ProcessedByConfigName);
                }
            }
        }
        public void AssignUserName(UIApplication uiApp)
        {
            try
            {
                if (IsOpening(this.oElement))
                {
                    Parameter stringParameter = ParameterUtils.GetMultiLanguageParameter(oElement, GlobalParametersOpenings.ParameterName_InsertedBy);
                    if (stringParameter != null && stringParameter.StorageType == StorageType.String)
                    {
                        // Writes the Revit session user name. Any exception is swallowed and the
                        // parameter stays unset.
                        stringParameter.Set(uiApp.Application.Username);
                    }
                }
            }
            catch
            {
            }
        }
        /// <summary>
        /// Looks up the parameter, and if it is missing, creates a shared definition and binds it
        /// to the opening's category, then looks it up again. The result is null when oElement is
        /// not an opening or creation did not make the parameter appear.
        /// </summary>
        private Parameter GetOrCreateSharedParameter(UIApplication uiApp, ParameterInfoBase prameterInfo)
        {
            if (ElementPair.IsOpening(this.oElement))
            {
                Parameter parameter = ParameterInfo.GetParameter(oElement, prameterInfo);
                if (parameter == null)
                {
                    Definition definition = prameterInfo.CreateSharedParameterDefinition(uiApp, true);
                    if (definition != null)
                    {
                        Element elementOpening = oElement;
                        SharedParameters.CreateSharedParameter(uiApp.ActiveUIDocument.Document, definition, true,
                            new List<Category> { elementOpening.Category });
                        parameter = ParameterInfo.GetParameter(oElement, prameterInfo);
                    }
                }
                return parameter;
            }
            return null;
        }

        /// <summary>
        /// Retrieves the thickness of the host object
        /// </summary>
        public double GetHostThickness(UIApplication uiApp)
        {
            // Sums compound layer widths for walls, ceilings and floors, reads the floor thickness
            // for structural foundations and reads the roof thickness parameter for roofs. It
            // returns 0 for any other host. Example: layers of 0.05, 0.6 and 0.1 give 0.75.
            double thickNess = 0;
            if (HostElement.oElement is Wall)
            {
                Wall wall = HostElement.oElement as Wall;

                // Every layer counts, structural or finish, so the total is the full wall type
                // thickness.
                foreach (CompoundStructureLayer compoundStructureLayer in wall.WallType.GetCompoundStructure().GetLayers())
                {
                    if (compoundStructureLayer != null)
                    {
                        thickNess = thickNess + compoundStructureLayer.Width;
                    }
                }
            }
            else
            {
                // A ceiling's type is fetched from the document by its type id and read as
                // HostObjAttributes to reach its compound structure.
                if (HostElement.oElement != null && HostElement.oElement.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Ceilings)
                {

                    Element element = HostElement.oElement;
                    if (element != null)
                    {
                        ElementId elementId = element.GetTypeId();
                        if (elementId != null)
                        {
                            ElementType elementType = ElementUtils.CollectorUtils.GetElement(uiApp.ActiveUIDocument.Document, elementId) as ElementType;
                            if (elementType != null)
                            {
                                HostObjAttributes hostObjAttributes = elementType as HostObjAttributes;
                                if (hostObjAttributes != null)
                                {
                                    if (hostObjAttributes.GetCompoundStructure() != null && hostObjAttributes.GetCompoundStructure().GetLayers() != null)
                                    {
                                        foreach (CompoundStructureLayer compoundStructureLayer in hostObjAttributes.GetCompoundStructure().GetLayers())
                                        {
                                            if (compoundStructureLayer != null)
                                            {
                                                thickNess = thickNess + compoundStructureLayer.Width;
                                            }
                                        }
                                    }
                                }

                            }
                        }
                    }
                }
                // For a ceiling this floor test fails and control passes to the else branch, where
                // the foundation and roof tests also fail, so the ceiling total is kept.
                if (HostElement.oElement != null && HostElement.oElement.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Floors)
                {
                    Floor floor = HostElement.oElement as Floor;
                    if (floor != null)
                    {
                        if (floor.FloorType != null && floor.FloorType.GetCompoundStructure() != null && floor.FloorType.GetCompoundStructure().GetLayers() != null)
                        {
                            foreach (CompoundStructureLayer compoundStructureLayer in floor.FloorType.GetCompoundStructure().GetLayers())
                            {
                                thickNess = thickNess + compoundStructureLayer.Width;
                            }
                        }
                    }
                }
                else
                {
                    if (HostElement.oElement != null && HostElement.oElement.Category.Id.IntegerValue == (int)BuiltInCategory.OST_StructuralFoundation)
                    {
                        try
                        {
                            // Any failure in the foundation read leaves the thickness at 0.
                            thickNess = (HostElement.oElement as Floor).GetFloorThickness();
                        }
                        catch { }
                    }
                    else
                    {
                        if (HostElement.oElement != null && HostElement.oElement is RoofBase)
                        {
                            thickNess = HostElement.oElement.GetParameterValueAsDoubleNotNullable(BuiltInParameter.ROOF_ATTR_THICKNESS_PARAM);
                        }
                    }
                }
            }
            return thickNess;
        }
        /// <summary>
        /// First intersects the cutting element's location line with the host. If fewer than two
        /// points come back, the line is lengthened and intersected again plane by plane. Both
        /// lists are replaced through their ref arguments.
        /// </summary>
        public void FindIntersectionPointAndFaces(UIApplication uiApp, ref List<Face> intersectingFaces, ref List<XYZ> intersectionPoints)
        {
            Line locationLine = this.CuttingElement.LocationLine.GetGeometryLine();
            intersectionPoints = IntersectionUtils.FindIntersectionsMethod(locationLine, HostElement.oElement, ref intersectingFaces, uiApp);

            if (intersectionPoints == null || (intersectionPoints != null && (intersectionPoints.Count == 0 || intersectionPoints.Count == 1)))
            {
                // The extension is twice the host thickness, falling back to 1 when the thickness
                // is 0. Example: a host 0.75 thick gives 1.5, which is passed as both end lengths
                // to LengthenLine.
                double twiceThick = this.GetHostThickness(uiApp) * 2;
                if (DoubleUtilities.IsDoublesEqual(0, twiceThick))
                {
                    twiceThick = 1;
                }
                locationLine = locationLine.LengthenLine(twiceThick, twiceThick);
                CommonForPROandSimple.FindIntersectionDataByPlanes(HostElement.oElement, ref intersectingFaces,
                    locationLine, ref intersectionPoints);
            }
        }
        /// <summary>
        /// Rotates the opening about the axis through its location point along facing × hand. The
        /// width vector takes priority: when it is set, hand is turned onto its negation; otherwise
        /// facing is turned onto the negated height vector. Any failure, such as an element that is
        /// not a point-based FamilyInstance, leaves the opening unrotated.
        /// </summary>
        public static void CorrectRotationForOpeningIfNeeded(ElementPair oElementPair)
        {
            try
            {
                if (oElementPair.WidthVector != null || oElementPair.HeightVector != null)
                {
                    FamilyInstance openingInstance = oElementPair.oElement as FamilyInstance;

                    XYZ original = ((openingInstance.Location as LocationPoint).Point);

                    XYZ hand = openingInstance.HandOrientation;
                    XYZ orientation = openingInstance.FacingOrientation;
                    // right
                    XYZ wptRightCheck = orientation.CrossProduct(hand);
                    // The axis runs from the location point to a point 3 units along facing ×
                    // hand, so the rotation direction follows that normal.
                    XYZ directionVector = wptRightCheck * 3 + original;
                    try
                    {
                        PlaneUtils.NewPlane(wptRightCheck.Normalize(), original);

                    }
                    catch
                    {
                    }
                    double rotationAngle = 0;
                    bool rotewidth = false;
                    if (oElementPair.WidthVector != null)
                    {
                        if (!rotewidth)
                        {
                            // AngleOnPlaneTo measures counterclockwise about wptRightCheck.
                            // Example: facing (0,-1,0) and hand (1,0,0) give the normal (0,0,1); a
                            // width vector of (0,-1,0) negates to (0,1,0), so the angle is π/2 and
                            // the rotation turns hand onto it.
                            rotationAngle = hand.AngleOnPlaneTo(oElementPair.WidthVector.GetXYZ().Normalize().Negate(), wptRightCheck);
                            rotewidth = true;
                        }
                    }
                    else if (oElementPair.HeightVector != null)
                    {
                        if (!rotewidth)
                        {
                            rotationAngle = orientation.AngleOnPlaneTo(oElementPair.HeightVector.GetXYZ().Normalize().Negate(), wptRightCheck);
                            rotewidth = true;
                        }
                    }
                    Line axis = LineUtils.NewLineBound(original, directionVector);
                    ElementTransformUtils.RotateElement(openingInstance.Document, openingInstance.Id, axis, rotationAngle);
                    // The document is regenerated so that later reads see the new orientation.
                    openingInstance.Document.Regenerate();
                }
            }
            catch { }
        }
        private void CorrectOpeningsPossition(UIApplication uiApp, XYZ transitionVector)
        {
            // The opening is moved first. Only rectangular openings then get a rotation check.
            this.CorrectInsertionPositionByTransitionVector(uiApp, this.oElement.Id, transitionVector);
            if (CurrentElementForm == OpeningShape.Rectangle)
            {
                ElementPair.CorrectRotationForOpeningIfNeeded(this);
            }
        }

        private void CorrectInsertionPositionByTransitionVector(UIApplication uiApp, ElementId openingId, XYZ transitionVector)
        {
            if (transitionVector != null)
            {
                ElementTransformUtils.MoveElement(uiApp.ActiveUIDocument.Document, openingId, transitionVector);
            }
            // Regeneration runs even when no vector is given, so the document is refreshed either
            // way.
            uiApp.ActiveUIDocument.Document.Regenerate();
        }

        /// <summary>
        /// Merges the export parameters of all pairs by name, keeping one clone per name so the
        /// pairs' own objects are not changed. Where a later value differs from the kept one,
        /// string and None storage become the localized "various" caption and other storage becomes
        /// an empty string. Example: 100 and 120 on a string parameter give "various". An exception
        /// returns the list built so far.
        /// </summary>
        public static List<ParameterInfo> GetCommonExportParameters(List<ElementPair> pairs)
        {
            List<ParameterInfo> commonParameters = new List<ParameterInfo>();
            try
            {
                if (!CollectionUtils.IsNullOrEmpty(pairs))
                {
                    foreach (ElementPair p in pairs)
                    {
                        if (p != null)
                        {
                            if (p.CuttingElement != null)
                            {
                                if (!CollectionUtils.IsNullOrEmpty(p.CuttingElement.ExportParameters))
                                {
                                    foreach (ParameterInfo pi in p.CuttingElement.ExportParameters)
                                    {
                                        if (pi != null)
                                        {
                                            Predicate<ParameterInfo> match = null;
                                            string piName = ParameterInfo.GetParameterInfoName(pi);
                                            // The first occurrence of a name is cloned into the
                                            // result; later occurrences are only compared with it.
                                            if (!commonParameters.Any(eee => ParameterInfo.GetParameterInfoName(eee) == piName))
                                            {
                                                ParameterInfo commonParameter = new ParameterInfo();
                                                pi.ClonePi(commonParameter);
                                                commonParameters.Add(commonParameter);
                                            }
                                            else
                                            {
                                                ParameterInfo foundPi = commonParameters.Find(match ?? (match = eee => ParameterInfo.GetParameterInfoName(eee) == piName));
                                                if (foundPi != null && foundPi.Value != pi.Value)
                                                {
                                                    switch (foundPi.StorageType)
                                                    {
                                                        case StorageType.None:
                                                            foundPi.Value = Localization.GetString("globalCaptionVarious");
                                                            break;
                                                        case StorageType.String:
                                                            foundPi.Value = Localization.GetString("globalCaptionVarious");
                                                            break;
                                                        default:
                                                            foundPi.Value = string.Empty;
                                                            break;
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
            {
            }
            return commonParameters;
        }

        /// <summary>
        /// Projects lpWindow onto the wall's location curve, keeping lpWindow's Z, and compares the
        /// result with the opening's location point. Example: a curve along y = 5, lpWindow
        /// (10,5.5,3) and an opening at (10,5.2,3) give the target (10,5,3), a translation of
        /// (0,-0.2,0) and false.
        /// </summary>
        public static bool IsValidPosition(Element opening, XYZ lpWindow, Wall wall, out XYZ translation)
        {
            translation = XYZ.Zero;
            if (CommonOpening.IsWallValid(wall))
            {
                LocationCurve lc = wall.GetLocationCurve();
                IntersectionResult ir = lc.Curve.Project(lpWindow);
                if (ir != null)
                {
                    if (ir.XYZPoint != null)
                    {
                        XYZ pos = new XYZ(ir.XYZPoint.X, ir.XYZPoint.Y, lpWindow.Z);
                        XYZ currentLocation = LocationUtils.GetLocationPointPoint(opening);
                        if (!pos.IsAlmostEqualTo(currentLocation))
                        {
                            double distanceBetween = pos.DistanceTo(currentLocation);
                            // A difference of 0.001 or less still counts as valid, with
                            // translation left at zero.
                            if (distanceBetween > 0.001)
                            {
                                translation = pos - currentLocation;
                                return false;
                            }
                            
                        }
                        else
                        {
                            return true;
                        }
                    }
                }
            }
            // An invalid wall or a failed projection is reported as valid, with a zero
            // translation.
            return true;
        }
	}
}
