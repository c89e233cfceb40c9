using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Forms;
using System.Xml.Serialization;
using RalveDex.ElementExtentions;
using RalveDex.ElementUtils;
using RalveDex.ElementUtils.StorageClasses;
using RalveDex.Geometry;
using RalveDex.MepUtils;
using RalveDex.Revit.Extentions;
using RalveDex.Revit.Extentions.CutOpening.HelperClasses;
using RalveDex.Revit.Extentions.CutOpening.Interfaces;
using RalveDex.Revit.Extentions.Common.Openings;
using RalveDex.Revit.Extentions.Utilities;
using RalveDex.Utilities;
using Autodesk.Revit.DB;
using RalveDex.Revit.UnitUtilities;

namespace RalveDex.Revit.Extentions.CutOpening.PersistenceData {
    /// <summary>
    /// Class represents pair of cutting element and its opening.
    /// </summary>
    public partial class ElementPair : IPair {

        /// <summary>
        /// Determines if the pair is selected.
        /// </summary>
        private bool _isSelected;

        /// <summary>
        /// Element that is cutted.
        /// </summary>
        [XmlIgnore]
        public Element oElement;

        /// <summary>
        /// Bool that determines if the opening is changed in the session.
        /// </summary>
        [XmlIgnore]
        public bool changedInSession;

        /// <summary>
        /// Gets or sets the opening status.
        /// </summary>
        /// <value>The opening status.</value>
        private OpeningType _openingStatus;

        /// <summary>
        /// Gets or sets the _change types.
        /// </summary>
        /// <value>The _change types.</value>
        private List<ElementChangeType> _changeTypes;

        /// <summary>
        /// Locks the opening shape.
        /// </summary>
        public bool LockOpeningShape = false;

        /// <summary>
        /// Information about marking parameter.
        /// </summary>
        [XmlIgnore]
        public ParameterInfoBase MarkingParameter;

        /// <summary>
        /// Information about elevation parameter.
        /// </summary>
        [XmlIgnore]
        public ParameterInfoBase ElevationParameter;

        /// <summary>
        /// Information about shape parameter.
        /// </summary>
        [XmlIgnore]
        public ParameterInfoBase ShapeParameter;

        /// <summary>
        /// Gets or sets the size of the opening dimensions.
        /// </summary>
        /// <value>The size of the opening dimensions.</value>
        public OpeningSizeType OpeningDimensionsType;

        /// <summary>
        /// Gets or sets the cut offset.
        /// </summary>
        /// <value>The cut offset.</value>
        public double CutOffset;

        /// <summary>
        /// Gets or sets the depth offset.
        /// </summary>
        /// <value>The depth offset.</value>
        public double DepthOffset;

        /// <summary>
        /// Gets or sets the additional top cut offset.
        /// </summary>
        /// <value>The additional top cut offset.</value>
        public double AdditionalTopCutOffset;

        /// <summary>
        /// Gets or sets the additional bottom cut offset.
        /// </summary>
        /// <value>The additional bottom cut offset.</value>
        public double AdditionalBottomCutOffset;

        /// <summary>
        /// Constant diameter.
        /// </summary>
        /// <value>The diameter of the opening constant.</value>
        public double OpeningDiameterConst;

        /// <summary>
        /// Constant width.
        /// </summary>
        /// <value>The width of the opening constant.</value>
        public double OpeningWidthConst;

        /// <summary>
        /// Constant height.
        /// </summary>
        /// <value>The height of the opening constant.</value>
        public double OpeningHeightConst;

        /// <summary>
        /// Origin position.
        /// </summary>
        /// <value>The origin position.</value>
        private XYZPoint _insertedPoint;

        /// <summary>
        /// Dimensions of the cutting element.
        /// </summary>
        public DimensionsInfo Dimentions;

        /// <summary>
        /// Inserted dimmensions.
        /// </summary>
        public DimensionsInfo InsertedDimentions;

        /// <summary>
        /// Calculated point.
        /// </summary>
        private XYZPoint _calculatedInsertPoint;

        /// <summary>
        /// Vector that points to width in XYZ.
        /// </summary>
        public XYZPoint WidthVector;

        /// <summary>
        /// Vector that points to height in XYZ.
        /// </summary>
        public XYZPoint HeightVector;

        /// <summary>
        /// Level name.
        /// </summary>
        public string LevelName;

        /// <summary>
        /// Level elevetion.
        /// </summary>
        public double LevelElementElevetion;

        /// <summary>
        /// Unique element pair ID.
        /// </summary>
        public string PairGuid;

        /// <summary>
        /// The host element.
        /// </summary>
        public HostElement HostElement;

        /// <summary>
        /// List of cutting elements.
        /// </summary>
        private List<CuttingElement> _cuttingElements;

        /// <summary>
        /// List of sub element pairs.
        /// </summary>
        private List<ElementPair> _subPairs;

        /// <summary>
        /// Settings for joineries.
        /// </summary>
        [XmlIgnore]
        public JoineryData JoinerySettings;

        /// <summary>
        /// The opening outline for join.
        /// </summary>
        [XmlIgnore]
        public Outline OpeningOutlineForJoin;

        /// <summary>
        /// Gets or sets the excludeCategory.
        /// </summary>
        /// <value>Category of the exclude.</value>
        private ExcludeCategory _excludeCategory;

        /// <summary>
        /// Gets or sets the excludeReason.
        /// </summary>
        /// <value>Exclude info.</value>
        private ExcludeReason _excludeReason;

        /// <summary>
        /// Updates the pair.
        /// </summary>
        /// <param name="cutDocumentManager">The document manager.</param>
        /// <param name="undo">Flag for undo operation.</param>
        private void UpdatePair(CutDocumentManager cutDocumentManager, bool undo, bool showMessage) {
            // Order matters: the family is handled before position and size, because changing the
            // type can reset the instance's location and parameters.
            try {
                // check for mep system change
                ElementChangeType systemClassificationChange = ElementChangeType.None, systemNameChange = ElementChangeType.None, systemTypeNameChange = ElementChangeType.None;

                // check if there is a change in mep data
                CheckForMepSystemChange(ref systemClassificationChange, ref systemNameChange, ref systemTypeNameChange, !undo);
                
                // check for family change (type change)
                ElementChangeType openingSymbolChange = FamilyAndType == ElementInfoUtils.GetFamilyAndTypeName(oElement, true) ? ElementChangeType.None : ElementChangeType.ChangeFamily;
                OpeningShape oForm = CurrentElementForm;
                ElementChangeType formChange = CheckForm(ref oForm);

                // A form change and a family change are handled together: undo restores the stored
                // symbol, while accept overwrites the stored family name and form with what the
                // model now has.
                if(formChange != ElementChangeType.None || openingSymbolChange != ElementChangeType.None) {
                    // undo means restoring the opening to the stored data; otherwise the model's
                    // current state is taken over into the stored data.
                    if(undo) {
                        // try first by string
                        FamilySymbol familySymbolOfRevitModel = null;
                        // FamilyAndType is expected as "Family:Type"; any other split count skips
                        // the lookup by name and falls back to finding a symbol by shape.
                        if(!string.IsNullOrWhiteSpace(FamilyAndType)) {
                            string[] familyAndTypeSplit = FamilyAndType.Split(new string[] { ":" }, StringSplitOptions.None);
                            if(familyAndTypeSplit != null && familyAndTypeSplit.Length == 2) {
                                List<Element> collectorOfAllOpSymbols = CollectorUtils.GetFamilySymbolsOfCategory(oElement.Document, BuiltInCategory.OST_GenericModel);
                                if(!CollectionUtils.IsNullOrEmpty(collectorOfAllOpSymbols)) {
                                    familySymbolOfRevitModel = CollectorUtils.GetFamilySymbolByNameAndFamilyName(familyAndTypeSplit[1].Trim(), familyAndTypeSplit[0].Trim(), collectorOfAllOpSymbols, true);
                                }
                            }

                        }
                        // Fallback uses the stored form, so undo can still restore a
                        // shape-matching symbol when the named one was renamed or deleted.
                        if (familySymbolOfRevitModel == null) {
                            // try it by geometric data
                            familySymbolOfRevitModel = CutDocumentManager.GetOpeningSymbolByOpeningShape(cutDocumentManager.CurrentProjectDocument, CurrentElementForm);
                            }
                        if(familySymbolOfRevitModel != null) {
                            oElement.ChangeTypeId(familySymbolOfRevitModel.Id);
                        } else {
                            // When no symbol can be found the rest of the update is skipped, so
                            // position, size, offsets and host stay unrestored and PairStateType
                            // keeps its change state.
                            if (showMessage && !string.IsNullOrWhiteSpace(FamilyAndType)) {
                                MessageBoxUtilities.ShowMessage1(string.Format(Ac.Mui.Localization.GetString("messageCouldNotFindPreviousFamilySymbol"), FamilyAndType), MessageBoxIcon.Warning, true, false);
                            }
                            return;
                        }
                        
                    } else {
                        FamilyAndType = ElementInfoUtils.GetFamilyAndTypeName(oElement, true);
                        ElementForm = oForm;
                        CurrentElementForm = oForm;
                    }
                }

                // check for position change
                Autodesk.Revit.DB.XYZ position = new Autodesk.Revit.DB.XYZ();
                Autodesk.Revit.DB.Curve locationLine = null;

                // for graphical check possibllity select position type if the opening is graphically changed
                ElementChangeType positionChange = CheckPosition(cutDocumentManager, ref position, (PairStateType == ElementChangeType.ChangePosition || PairStateType == ElementChangeType.CuttingElementChangedPosition), ref locationLine);

                // if position is changed from revit model or from app
                if(positionChange == ElementChangeType.ChangePosition) {
                    // undo mode
                    if(undo) {
                        ((oElement.Location as LocationPoint).Point) = InsertedPoint.GetXYZ();
                    } else {
                        ((LocationPoint)oElement.Location).Point = position;
                        // Assigning Location.Point alone may leave the element's graphics stale; a
                        // zero move forces Revit to regenerate it at the new point before
                        // InsertedPoint is read back from the model.
                        ElementTransformUtils.MoveElement(oElement.Document, oElement.Id, XYZ.Zero);
                        InsertedPoint = new XYZPoint(((LocationPoint)oElement.Location).Point);
                        CuttingElement.LocationLine = new LinePoints(locationLine);
                    }
                }

                // if there is no graphical change in position and hosting class position is changed - change it to insert point of the revit element
                if(!undo && positionChange == ElementChangeType.CuttingElementChangedPosition) {
                    ((LocationPoint)oElement.Location).Point = position;
                    // Same zero move as the graphical branch, so the stored InsertedPoint is read
                    // from the regenerated location rather than from the computed position.
                    ElementTransformUtils.MoveElement(oElement.Document, oElement.Id, XYZ.Zero);
                    InsertedPoint = new XYZPoint(((LocationPoint)oElement.Location).Point);
                    CuttingElement.LocationLine = new LinePoints(locationLine);
                }

                // check for dimension change
                double newDimWidth = 0, newDimHeight = 0, newDimIns = 0;
                DimensionsInfo tempDims = null;

                // The method returns ChangeDimension when the opening itself was resized; any
                // other non-None value comes from the cutting element and is taken over even in
                // undo.
                ElementChangeType dimensionCange = CheckDimenisons(ref newDimWidth, ref newDimHeight, ref newDimIns, ref tempDims);
                if(dimensionCange != ElementChangeType.None) {
                    // Only a direct resize of the opening is reverted; a size change of the pipe
                    // or duct is always accepted, because the opening must follow the element it
                    // cuts.
                    if(undo && dimensionCange == ElementChangeType.ChangeDimension) {
                        SetInsertedDimmensions();
                    } else {
                        // Diameter and height both take newDimHeight, because a round opening
                        // stores its diameter in the height slot.
                        OpeningDiameterConst = newDimHeight;
                        OpeningHeightConst = newDimHeight;
                        OpeningWidthConst = newDimWidth;
                        InsertedDimentions.Dim1 = newDimHeight;
                        InsertedDimentions.Dim2 = newDimWidth;
                        CuttingElement.InsulationThickness = newDimIns;
                        #region Set dimensions in graphical appearance

                        // When the cutting element still exists its measured size replaces the
                        // stored one and the opening switches to ByOffset, so the size is rebuilt
                        // as element size plus cut offset instead of the fixed values set just
                        // above.
                        if(CuttingElement.oElement != null && tempDims != null) {
                            Dimentions.Dim1 = tempDims.Dim1;
                            Dimentions.Dim2 = tempDims.Dim2;
                            Dimentions.DimOD = tempDims.DimOD;

                            InsertedDimentions.Dim1 = tempDims.Dim1;
                            InsertedDimentions.Dim2 = tempDims.Dim2;
                            InsertedDimentions.DimOD = tempDims.DimOD;
                            OpeningDimensionsType = OpeningSizeType.ByOffset;
                            SetInsertedDimmensions();
                            SetCutOffset();
                        }

                        #endregion
                    }
                }

                // check for offset change
                double cutOffset = 0, additionalTopCutOffset = 0, additionalBottomCutOffset = 0, depthOffset = 0;

                ElementChangeType offsetChange = CheckForCutOffset(ref cutOffset, ref additionalTopCutOffset, ref additionalBottomCutOffset, ref depthOffset);                
                if(offsetChange != ElementChangeType.None) {
                    // For DefinedSize the offsets are zeroed and written through ByOffset mode so
                    // the opening parameters drop any added offset, then the mode is set back so
                    // the fixed size stays in force.
                    if (undo) {
                        if(OpeningDimensionsType == OpeningSizeType.DefinedSize){
                            CutOffset = 0;
                            AdditionalTopCutOffset = 0;
                            AdditionalBottomCutOffset = 0;
                            OpeningDimensionsType = OpeningSizeType.ByOffset;
                            SetOffsets();
                            OpeningDimensionsType = OpeningSizeType.DefinedSize;
                        } else {
                            SetOffsets();
                        }
                    } else {
                        // Accepting a changed offset always switches to ByOffset, since a fixed
                        // size cannot hold the new offsets.
                        OpeningDimensionsType = OpeningSizeType.ByOffset;
                        CutOffset = cutOffset;
                        AdditionalTopCutOffset = additionalTopCutOffset;
                        AdditionalBottomCutOffset = additionalBottomCutOffset;
                        DepthOffset = depthOffset;
                    }
                }

                // check host
                ElementInfoCS host = null;
                ElementChangeType hostChange = CheckHost(ref host);
                // host is only read when a change is reported, so CheckHost is relied on to set it
                // whenever it returns a value other than None.
                if(hostChange != ElementChangeType.None) {
                    HostElement = new HostElement(host.Element);
                    AssignHostSharedParameter();
                }

                // reset hiding symbol transformations if made unhide operation
                ElementTransformUtils.MoveElement(oElement.Document, oElement.Id, XYZ.Zero);

                // change state to none
                PairStateType = ElementChangeType.None;
            } catch(Exception ex) {

            }
        }

        /// <summary>
        /// When update is false this only reports differences and writes nothing. For a joined
        /// opening the flags hold the result of the last sub pair checked, or of the first sub pair
        /// found changed when update is false, because the loop breaks there.
        /// </summary>
        private void CheckForMepSystemChange(ref ElementChangeType systemClassificationChange, ref ElementChangeType systemNameChange, ref ElementChangeType systemTypeNameChange, bool update) {
            if (IsJoined) {
                bool changeOccured1 = false;
                foreach(ElementPair item in SubElementPairs) {
                    if(item.CuttingElement.oElement != null) {
                        systemClassificationChange = item.CuttingElement.SystemClassification == MepSystemUtils.GetSystemClassification(item.CuttingElement.oElement) ? ElementChangeType.None : ElementChangeType.ChangeMepSystemClassification;
                        systemNameChange = item.CuttingElement.SystemName == MepSystemUtils.GetSystemName(item.CuttingElement.oElement) ? ElementChangeType.None : ElementChangeType.CHangeMepSystemName;
                        systemTypeNameChange = item.CuttingElement.SystemTypeName == MepSystemUtils.GetSystemTypeName(item.CuttingElement.oElement) ? ElementChangeType.None : ElementChangeType.ChangeMepSystemTypeName;
                    }
                    // In report-only mode the first changed sub pair stops the scan so its flags
                    // are the ones returned; without the break a later unchanged sub pair would
                    // overwrite them with None.
                    if((update == false && (systemClassificationChange != ElementChangeType.None || systemNameChange != ElementChangeType.None || systemTypeNameChange != ElementChangeType.None))) {
                        // exit loop to settings fo the flags and return
                        break;
                    }
                    // In update mode every changed sub pair refreshes its own system data; the
                    // joined opening's parameters are rebuilt once after the loop from all sub
                    // pairs.
                    if (update) {
                        if ((systemClassificationChange != ElementChangeType.None || systemNameChange != ElementChangeType.None || systemTypeNameChange != ElementChangeType.None)) {
                            changeOccured1 = true;
                            item.CuttingElement.AssignMepSystemData();
                        }
                    }
                }
                // Collecting system data from the sub pairs must come before writing parameters,
                // otherwise the joined opening's parameters would still carry the old values.
                if (changeOccured1) {
                    JoineryUtils.CollectMepSystemsData(SubElementPairs, this);
                    AssignMepSystemDataParameters();
                }
            } else {
                // A deleted cutting element leaves all three flags at their incoming values,
                // normally None, so no system change is reported for it.
                if ((this.CuttingElement.oElement != null)) {
                    systemClassificationChange = this.CuttingElement.SystemClassification == MepSystemUtils.GetSystemClassification(this.CuttingElement.oElement) ? ElementChangeType.None : ElementChangeType.ChangeMepSystemClassification;
                    systemNameChange = this.CuttingElement.SystemName == MepSystemUtils.GetSystemName(this.CuttingElement.oElement) ? ElementChangeType.None : ElementChangeType.CHangeMepSystemName;
                    systemTypeNameChange = this.CuttingElement.SystemTypeName == MepSystemUtils.GetSystemTypeName(this.CuttingElement.oElement) ? ElementChangeType.None : ElementChangeType.ChangeMepSystemTypeName;
                }
                if ((update && (systemClassificationChange != ElementChangeType.None || systemNameChange != ElementChangeType.None || systemTypeNameChange != ElementChangeType.None))) {
                    this.CuttingElement.AssignMepSystemData();
                    AssignMepSystemDataParameters();
                }
            }
        }

        /// <summary>
        /// Finds the changes.
        /// </summary>
        /// <param name="docManager">The document manager.</param>
        /// <param name="revision">Bool that determens model check.</param>
        public void FindChanges(CutDocumentManager docManager, bool revision) {
            // With no document manager the state is left as it was. A missing opening element is
            // reported as Add, so it will be placed again.
            if(docManager != null) {
                if(oElement == null) {
                    PairStateType = ElementChangeType.Add;
                } else {
                    PairStateType = DefineChange(docManager, revision);
                }
            }
        }

        /// <summary>
        /// Changes the detection.
        /// </summary>
        /// <param name="docManager">The document manager.</param>
        /// <param name="revision">Revision bool value that determens model check.</param>
        /// <returns>ElementChangeType.</returns>
        public ElementChangeType DefineChange(CutDocumentManager docManager, bool revision) {
            ElementChangeType result = ElementChangeType.None;
            try {
                if(oElement != null) {
                    // Only a revision run checks whether the cutting elements were deleted;
                    // otherwise those cases go on to the detailed comparison.
                    if (revision) {
                        if (IsJoined) {
                            ElementChangeType unjoinOrDelete = DefineIfUnjoinOrDeleteForJoinedOpening();
                            
                            if(unjoinOrDelete == ElementChangeType.Delete || unjoinOrDelete == ElementChangeType.Unjoin) {
                                return unjoinOrDelete;
                            }
                        } else if(this.CuttingElement.oElement == null) {
                            return ElementChangeType.Delete;
                        }
                    }

                    // An empty stored family name counts as no family change, so pairs saved
                    // without one are not flagged.
                    ElementChangeType formChange = string.IsNullOrWhiteSpace(FamilyAndType) || FamilyAndType == ElementInfoUtils.GetFamilyAndTypeName(oElement, true) ? ElementChangeType.None : ElementChangeType.ChangeFamily;

                    // check mep system changes
                    ElementChangeType systemClassificationChange = ElementChangeType.None, systemNameChange = ElementChangeType.None, systemTypeNameChange = ElementChangeType.None;
                    CheckForMepSystemChange(ref systemClassificationChange, ref systemNameChange, ref systemTypeNameChange, false);

                    double additionalTopCutOffset = 0, additionalBottomCutOffset = 0, cutOffset = 0, depthOffset = 0;
                    ElementChangeType offsetChange = CheckForCutOffset(ref cutOffset, ref additionalTopCutOffset, ref additionalBottomCutOffset, ref depthOffset);

                    // Declaration of variables for dimension check method
                    double newDimWidth = 0, newDimHeight = 0, newDimInsulation = 0;
                    DimensionsInfo tempDims = null;

                    ElementChangeType dimensionChange = CheckDimenisons(ref newDimWidth, ref newDimHeight, ref newDimInsulation, ref tempDims);

                    // perform position check
                    Autodesk.Revit.DB.XYZ position = new Autodesk.Revit.DB.XYZ();
                    Autodesk.Revit.DB.Curve locationLine = null;

                    ElementChangeType positionChange = CheckPosition(docManager, ref position, revision, ref locationLine);

                    // check host
                    ElementInfoCS host = null;
                    ElementChangeType hostChange = CheckHost(ref host);

                    // check for form change
                    OpeningShape oForm;
                    ElementChangeType formChange2 = ElementChangeType.None;
                    // Form is compared only for single openings; a joined opening's shape comes
                    // from the joined outline, not from one cutting element.
                    if (!IsJoined) {
                        oForm = CurrentElementForm;
                        formChange2 = CheckForm(ref oForm);
                    }

                    // assign found results to result value
                    if(formChange != ElementChangeType.None ||
                        systemClassificationChange != ElementChangeType.None ||
                        systemNameChange != ElementChangeType.None ||
                        systemTypeNameChange != ElementChangeType.None ||
                        offsetChange != ElementChangeType.None ||
                        dimensionChange != ElementChangeType.None ||
                        positionChange != ElementChangeType.None ||
                        hostChange != ElementChangeType.None ||
                        formChange2 != ElementChangeType.None) {
                        // Several changes can be found at once, but only the one with the highest
                        // priority is stored in the pair state.
                        result = DefineChangeTypeByPriority(formChange, systemClassificationChange, systemNameChange, systemTypeNameChange, offsetChange, dimensionChange, positionChange, hostChange, formChange2);
                    }
                } else {
                    // With no opening element, a joined pair left with only some of its cutting
                    // elements is reported as Unjoin. If none of them are gone it returns None.
                    if (IsJoined) {
                        ElementChangeType unjoinOrDelete = DefineIfUnjoinOrDeleteForJoinedOpening();

                        if(unjoinOrDelete == ElementChangeType.Delete || unjoinOrDelete == ElementChangeType.Unjoin) {
                            return unjoinOrDelete;
                        }
                    } else {
                        return ElementChangeType.Delete;
                    }
                }
            } catch {
                throw;
            }
            return result;
        }

        /// <summary>
        /// Determines whether to unjoin all or delete all.
        /// </summary>
        /// <returns>ElementChangeType.</returns>
        public ElementChangeType DefineIfUnjoinOrDeleteForJoinedOpening() {
            if (IsJoined) {
                // All sub elements deleted means the whole joined opening goes. If only some are
                // gone, the pair is split: deleted parts are marked Delete and the remaining ones
                // Add, so each gets its own opening.
                if (SubElementPairs.All(e => e.CuttingElement.oElement == null)) {
                    return ElementChangeType.Delete;
                }

                if (SubElementPairs.Any(e => e.CuttingElement.oElement == null)) {
                    foreach (ElementPair item in SubElementPairs) {
                        if (item.CuttingElement.oElement == null) {
                            item.PairStateType = ElementChangeType.Delete;
                        } else {
                            item.PairStateType = ElementChangeType.Add;
                        }
                    }
                    return ElementChangeType.Unjoin;
                }
            }
            return ElementChangeType.None;
        }

       
        /// <summary>
        /// Defines the change type by priority.
        /// </summary>
        /// <param name="openingSymbolChange">The opening symbol change.</param>
        /// <param name="systemClassificationChange">The system classification change.</param>
        /// <param name="systemNameChange">Name of the system change.</param>
        /// <param name="systemTypeNameChange">Name of the system type change.</param>
        /// <param name="offsetChange">The offset change.</param>
        /// <param name="dimmensionChange">The dimmension change.</param>
        /// <param name="positionChange">The position change.</param>
        /// <param name="hostChange">The host change.</param>
        /// <param name="formChange">The form change.</param>
        /// <returns>ElementChangeType.</returns>
        public static ElementChangeType DefineChangeTypeByPriority(ElementChangeType openingSymbolChange, ElementChangeType systemClassificationChange, ElementChangeType systemNameChange, ElementChangeType systemTypeNameChange, ElementChangeType offsetChange, ElementChangeType dimmensionChange, ElementChangeType positionChange, ElementChangeType hostChange, ElementChangeType formChange) {
            // Order of priority: family, size with position (ChangePositionSize), size alone,
            // position, host, form, offset, system type name, system name, classification. For
            // example, a moved and resized pipe with a renamed system yields ChangePositionSize.
            ElementChangeType result = ElementChangeType.None;

            if (openingSymbolChange != ElementChangeType.None) {
                result = openingSymbolChange;
            }

            if (result == ElementChangeType.None) {
                if (dimmensionChange != ElementChangeType.None) {
                    if (positionChange != ElementChangeType.None) {
                        result = ElementChangeType.ChangePositionSize;
                    } else {
                        result = dimmensionChange;
                    }
                }
                if (result == ElementChangeType.None) {
                    if (positionChange != ElementChangeType.None) {
                        result = positionChange;
                    }
                    if (result == ElementChangeType.None) {
                        if (hostChange != ElementChangeType.None) {
                            result = hostChange;
                        }
                        if (result == ElementChangeType.None) {
                            if (dimmensionChange != ElementChangeType.None) {
                                result = dimmensionChange;
                            }
                            if (result == ElementChangeType.None) {
                                if (formChange != ElementChangeType.None) {
                                    result = formChange;
                                }
                                if (result == ElementChangeType.None) {
                                    if (formChange != ElementChangeType.None) {
                                        result = formChange;
                                    }
                                    if (result == ElementChangeType.None) {
                                        if (offsetChange != ElementChangeType.None) {
                                            result = offsetChange;
                                        }
                                        if (result == ElementChangeType.None) {
                                            if (systemTypeNameChange != ElementChangeType.None) {
                                                result = systemTypeNameChange;
                                            }
                                            if (result == ElementChangeType.None) {
                                                if (systemNameChange != ElementChangeType.None) {
                                                    result = systemNameChange;
                                                }
                                                if (result == ElementChangeType.None) {
                                                    if (systemClassificationChange != ElementChangeType.None) {
                                                        result = systemClassificationChange;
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
            return result;
        }
       
    }
}
