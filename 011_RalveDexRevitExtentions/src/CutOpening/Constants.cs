/*
 * Holds shared names and defaults for the opening, structural-opening and damper tools: column
 * keys, form names, settings file names, menu command keys and localized tree-view captions. It
 * also has builders that return a new list or dictionary on every call, so callers may change the
 * result freely. The column builders are layered: AdditionalRevisionOpeningColumns starts from
 * AdditionalModelOpeningColumns, which starts from AdditionalHtmlOpeningColumns, so a key added to
 * the base list reaches both derived lists unless it is removed again. Other methods map a cutting
 * element to an ElementCategory, then that category to the opening shapes it allows. EnumTryParse
 * matches text against enum names or descriptions.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Autodesk.Revit.DB;
using RalveDex.ElementExtentions;
using RalveDex.Revit.Extentions.Common.Enums;
using RalveDex.Revit.Extentions.Common.Controls;
using RalveDex.Revit.Extentions.CutOpening.PersistenceData;
using RalveDex.Revit.Extentions.MEP.Common;
using RalveDex.MepUtils;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Plumbing;

namespace RalveDex.Revit.Extentions.CutOpening
{
    /// <summary>
    /// All members are static or const, so the class carries no per-instance state; it is
    /// referenced through its type name.
    /// </summary>
    public class Constants
    {
        /// <summary>
        /// These keys are the building blocks of the column-list builders further down; a key added
        /// here shows up in a grid only once one of those builders adds it.
        /// </summary>
        public const string ColumnName_CutOffset = "globalCaptionCutOffset";
        public const string ColumnName_DepthOffset = "globalCaptionDepthOffset";
        public const string ColumnName_AdditionalTopCutOffset = "globalCaptionAdditionalTopCutOffset";
        public const string ColumnName_AdditionalBottomCutOffset = "globalCaptionAdditionalBottomCutOffset";
        public const string ColumnName_OpeningDimensionsType = "globalCaptionOpeningDimensionsType";
        public const string ColumnName_OpeningDiameter = "globalCaptionDiameterConstant";
        public const string ColumnName_OpeningWidth = "globalCaptionOpeningWidth";
        public const string ColumnName_OpeningHeight = "globalCaptionOpeningHeight";
        public const string ColumnName_Marking = "globalCaptionMarking";
        public const string ColumnName_ElevationCalculationSystem = "globalElevationCalculationType";
        public const string ColumnName_ElevationCalculationPosition = "globalElevationCalculationPosition";
        public const string ColumnName_CalculatedElevation = "globalCalculatedElevation";
        public const string ColumnName_OpeningShape = "globalCaptionOpeningShape";
        public const string ColumnName_OpeningLevel = "globalCaptionOpeningLevel";

        /// <summary>
        /// Unlike the const keys above, these are mutable public statics, so an assignment anywhere
        /// changes the value seen by every later reader.
        /// </summary>
        public static string CutOpeningXMLVersion = "1.0";
        public static bool ShowOpeninghostByDefault = true;

        /// <summary>
        /// Paired by shape with the _SymbolName values below; when the names for one shape change,
        /// change both pairs together.
        /// </summary>
        public static string Rectangular_Face_Opening_RFA = "M_Rectangular Face Opening";
        public static string Round_Face_Opening_RFA = "M_Round Face Opening";

        public static string Rectangular_Face_Opening_SymbolName = "Rectangular Face Opening";
        public static string Round_Face_Opening_SymbolName = "Round Face Opening";

        /// <summary>
        /// Form identifiers; each form except the reader form has a matching sp_ and grouping_ file
        /// name below.
        /// </summary>
        public static string FormName_ReadElementsModless = "FormHtmlReader";
        public static string FormName_InsertModifyOpenings = "FormInsertModifyOpenings";
        public static string FormName_InsertModifyStructuralOpenings = "FormInsertModifyStructuralOpenings";
        public static string FormName_DampersConfiguration = "FormDampersConfiguration";
        public static string FormName_InsertModifyDampers = "FormInsertModifyDampers";

        /// <summary>
        /// One sp_ file and one grouping_ file per form: insert/modify openings, structural
        /// openings, damper configuration and insert/modify dampers.
        /// </summary>
        public static string File_sp_ParameterInsertModifyOpenings = "sp_InsertModifyOpenings.xml";
        public static string File_grouping_InsertModifyOpenings = "grouping_InsertModifyOpenings.xml";
        public static string File_sp_StructuralOpenings = "sp_StructuralOpenings.xml";
        public static string File_grouping_StructuralOpenings = "grouping_StructuralOpenings.xml";
        public static string File_sp_ParameterDampersConfiguration = "sp_DampersConfiguration.xml";
        public static string File_grouping_DampersConfiguration = "grouping_DampersConfiguration.xml";
        public static string File_sp_ParameterInsertModifyDampers = "sp_InsertModifyDampers.xml";
        public static string File_grouping_InsertModifyDampers = "grouping_InsertModifyDampers.xml";

        /// <summary>
        /// Command keys placed into the context-menu orders built by
        /// GetInsertModifyOpeningCommandOrder and GetInsertModifyStructuralOpeningCommandOrder.
        /// </summary>
        public static string menuItemJoinOpenings = "commandJoinOpenings";
        public static string menuItemUnjoinOpenings = "commandUnjoinOpenings";
        public static string menuItemInsertUpdate = "menuItemInsertUpdate";
        public static string menuItemRecheckChanges = "menuItemRecheckChanges";

        public static string ColumnName_PairGuid = "columnPairGuid";

        /// <summary>
        /// Static field initializers run once, when the class is first used, so these captions keep
        /// the language active at that moment and do not follow a later language switch.
        /// </summary>
        public static string TreeViewElement_Opening = Ac.Mui.Localization.GetString("treeViewElementOpening");
        public static string TreeViewElement_New_Opening = Ac.Mui.Localization.GetString("treeViewElementNewOpening");
        public static string TreeViewElement_New_Window_Opening = Ac.Mui.Localization.GetString("treeViewElementNewWindowOpening");
        public static string TreeViewElement_Damper = Ac.Mui.Localization.GetString("treeViewElementDamper");
        public static string TreeViewElement_New_Damper = Ac.Mui.Localization.GetString("treeViewElementNewDamper");

        /// <summary>
        /// Built-in parameters are given as raw integer casts; -1150431 and -1150430 are also the
        /// two defaults in DefaultInitialOpeningsParameters, so the reader's predefined set
        /// includes them.
        /// </summary>
        public static List<BuiltInParameter> ReadElementsPredefinedParameters = new List<BuiltInParameter>()
        {
            (BuiltInParameter) (-1001203),
            (BuiltInParameter) (-1114240),
            (BuiltInParameter) (-1140325),
            (BuiltInParameter) (-1140324),
            (BuiltInParameter) (-1140333),
            (BuiltInParameter) (-1001405),
            (BuiltInParameter) (-1002107),
            (BuiltInParameter) (-1150431),
            (BuiltInParameter) (-1150430),
            (BuiltInParameter) (-1012100),
        };

        /// <summary>
        /// The width assumed for a pipe, in feet.
        /// </summary>
        public static double PipeDefaultWidth = 1.0;

        /// <summary>
        /// Parameter names looked up by text, so they have to match the parameter name exactly as
        /// the element exposes it.
        /// </summary>
        public static string ParameterName_Slope = "Slope";
        public static string ParameterName_Rotate = "Rotate";

        /// <summary>
        /// Takes the shared command order, treats a null result as an empty list, and puts the
        /// opening commands in front. For example, a shared order of [A, B] gives
        /// [AgreeWithChanges, UndoChanges, separator, Join, Unjoin, separator, A, B]. InsertRange
        /// modifies the list that the shared call returned.
        /// </summary>
        public static List<string> GetMainElementCommandsOrderWithElementViewControl()
        {
            var tmp = BIDGUI.GlobalConstants.GetMainElementCommandsOrderWithElementViewControl();
            if (tmp == null)
                tmp = new List<string>();
            tmp.InsertRange(0,GetInsertModifyOpeningCommandOrder());
            return tmp;
        }

        /// <summary>
        /// Same as GetMainElementCommandsOrderWithElementViewControl, but with the structural
        /// prefix: a shared order of [A] gives [InsertUpdate, separator, RecheckChanges, separator,
        /// A].
        /// </summary>
        public static List<string> GetMainElementCommandsOrderForStructuralOpeningsWithElementViewControl()
        {
            var tmp = BIDGUI.GlobalConstants.GetMainElementCommandsOrderWithElementViewControl();
            if (tmp == null)
                tmp = new List<string>();
            tmp.InsertRange(0,GetInsertModifyStructuralOpeningCommandOrder());
            return tmp;
        }

        /// <summary>
        /// The list ends with a separator so the prefix stays visually apart from the shared
        /// commands that the caller appends after it.
        /// </summary>
        public static List<string> GetInsertModifyStructuralOpeningCommandOrder()
        {
            var tmp = new List<string>();

            tmp.Add(menuItemInsertUpdate);
            tmp.Add(BIDGUI.GlobalConstants.menuItem_Separator);
            tmp.Add(menuItemRecheckChanges);
            tmp.Add(BIDGUI.GlobalConstants.menuItem_Separator);

            return tmp;
        }

        /// <summary>
        /// Two groups, accept/undo changes and join/unjoin, each closed by a separator. The
        /// trailing separator divides this prefix from the shared commands.
        /// </summary>
        public static List<string> GetInsertModifyOpeningCommandOrder()
        {
            var tmp = new List<string>();

            tmp.Add(BIDGUI.GlobalConstants.menuItemAgreeWithChanges4TreeView);
            tmp.Add(BIDGUI.GlobalConstants.menuItemUndoChanges4TreeView);
            tmp.Add(BIDGUI.GlobalConstants.menuItem_Separator);

            tmp.Add(menuItemJoinOpenings);
            tmp.Add(menuItemUnjoinOpenings);
            tmp.Add(BIDGUI.GlobalConstants.menuItem_Separator);

            return tmp;
        }

        /// <summary>
        /// Full set of twelve opening columns: the offset columns and the fixed-size columns
        /// (diameter, width, height) together. It is also the base for
        /// AdditionalModelOpeningColumns.
        /// </summary>
        public static List<string> AdditionalHtmlOpeningColumns()
        {
            var tmp = new List<string>();
            tmp.Add(ColumnName_CutOffset);
            tmp.Add(ColumnName_DepthOffset);
            tmp.Add(ColumnName_OpeningShape);
            tmp.Add(ColumnName_AdditionalTopCutOffset);
            tmp.Add(ColumnName_AdditionalBottomCutOffset);
            tmp.Add(ColumnName_Marking);
            tmp.Add(ColumnName_ElevationCalculationSystem);
            tmp.Add(ColumnName_ElevationCalculationPosition);
            tmp.Add(ColumnName_OpeningDimensionsType);
            tmp.Add(ColumnName_OpeningDiameter);
            tmp.Add(ColumnName_OpeningWidth);
            tmp.Add(ColumnName_OpeningHeight);
            return tmp;
        }

        /// <summary>
        /// The first nine keys of AdditionalHtmlOpeningColumns in the same order: the offset-driven
        /// layout, without the diameter, width and height columns.
        /// </summary>
        public static List<string> AdditionalHtmlOpeningColumnsByOffset()
        {
            var tmp = new List<string>();
            tmp.Add(ColumnName_CutOffset);
            tmp.Add(ColumnName_DepthOffset);
            tmp.Add(ColumnName_OpeningShape);
            tmp.Add(ColumnName_AdditionalTopCutOffset);
            tmp.Add(ColumnName_AdditionalBottomCutOffset);
            tmp.Add(ColumnName_Marking);
            tmp.Add(ColumnName_ElevationCalculationSystem);
            tmp.Add(ColumnName_ElevationCalculationPosition);
            tmp.Add(ColumnName_OpeningDimensionsType);
            return tmp;
        }

        /// <summary>
        /// The fixed-size layout: drops the cut offset and the additional top and bottom cut
        /// offsets, but keeps diameter, width and height, for nine keys in all.
        /// </summary>
        public static List<string> AdditionalHtmlOpeningColumnsDefinedSize()
        {
            var tmp = new List<string>();
            tmp.Add(ColumnName_DepthOffset);
            tmp.Add(ColumnName_OpeningShape);
            tmp.Add(ColumnName_Marking);
            tmp.Add(ColumnName_ElevationCalculationSystem);
            tmp.Add(ColumnName_ElevationCalculationPosition);
            tmp.Add(ColumnName_OpeningDimensionsType);
            tmp.Add(ColumnName_OpeningDiameter);
            tmp.Add(ColumnName_OpeningWidth);
            tmp.Add(ColumnName_OpeningHeight);
            return tmp;
        }

        /// <summary>
        /// Appends calculated elevation and opening level to the twelve HTML columns, giving
        /// fourteen keys.
        /// </summary>
        public static List<string> AdditionalModelOpeningColumns()
        {
            var tmp = AdditionalHtmlOpeningColumns();
            tmp.Add(ColumnName_CalculatedElevation);
            tmp.Add(ColumnName_OpeningLevel);
            return tmp;
        }

        /// <summary>
        /// Starts from the fourteen model columns and removes the three size keys, leaving eleven.
        /// RemoveAll deletes every occurrence, so a key that appeared twice would also disappear
        /// completely.
        /// </summary>
        public static List<string> AdditionalRevisionOpeningColumns()
        {
            var tmp = AdditionalModelOpeningColumns();
            tmp.RemoveAll(x => x == ColumnName_OpeningDiameter);
            tmp.RemoveAll(x => x == ColumnName_OpeningWidth);
            tmp.RemoveAll(x => x == ColumnName_OpeningHeight);

            return tmp;
        }

        /// <summary>
        /// Six keys, all of which also appear in AdditionalModelOpeningColumns, so every read-only
        /// column is one the model grid actually shows.
        /// </summary>
        public static List<string> ReadOnlyModelOpeningColumns()
        {
            var tmp = new List<string>();
            tmp.Add(ColumnName_OpeningShape);
            tmp.Add(ColumnName_OpeningDimensionsType);
            tmp.Add(ColumnName_ElevationCalculationSystem);
            tmp.Add(ColumnName_ElevationCalculationPosition);
            tmp.Add(ColumnName_CalculatedElevation);
            tmp.Add(ColumnName_OpeningLevel);
            return tmp;
        }

        /// <summary>
        /// A single group named Common with four entries; it differs from the structural grouping
        /// only in putting Category ahead of Level.
        /// </summary>
        public static Dictionary<string, List<string>> DefaultInitialGrouping()
        {
            var tmp = new Dictionary<string, List<string>>();
            tmp.Add("Common", new List<string>());
            tmp["Common"].Add("Category");
            tmp["Common"].Add("Level");
            tmp["Common"].Add("Family");
            tmp["Common"].Add("Type");
            return tmp;
        }

        /// <summary>
        /// Same four entries as DefaultInitialGrouping, but Level comes first.
        /// </summary>
        public static Dictionary<string, List<string>> DefaultInitialStructuralGrouping()
        {
            var tmp = new Dictionary<string, List<string>>();
            tmp.Add("Common", new List<string>());
            tmp["Common"].Add("Level");
            tmp["Common"].Add("Category");
            tmp["Common"].Add("Family");
            tmp["Common"].Add("Type");
            return tmp;
        }

        /// <summary>
        /// Builds two default parameters that share parameter group -5000188: -1150431 stored as a
        /// double and -1150430 stored as a string. Only the group-label lookups are wrapped, so if
        /// a label lookup fails, the entry is still added with Group left unset. A failure in a
        /// parameter-label lookup is not caught and propagates to the caller.
        /// </summary>
        public static List<ParameterInfo> DefaultInitialOpeningsParameters()
        {
            var tmp = new List<ParameterInfo>();
            var info = new ParameterInfo(LabelUtils.GetLabelFor((BuiltInParameter) (-1150431)),
                StorageType.Double);
            info.ParameterId = -1150431;
            info.BuiltinParam = (BuiltInParameter) (-1150431);
            info.ParameterGroup = (BuiltInParameterGroup) (-5000188);
            try
            {
                // Runs after ParameterGroup is already set, so a failed label lookup leaves only
                // the display text missing.
                info.Group = LabelUtils.GetLabelFor((BuiltInParameterGroup) (-5000188));
            }
            catch (Exception ex)
            {
            }
            tmp.Add(info);
            var info2 = new ParameterInfo(LabelUtils.GetLabelFor((BuiltInParameter) (-1150430)),
                StorageType.String);
            info2.ParameterId = -1150430;
            info2.BuiltinParam = (BuiltInParameter) (-1150430);
            info2.ParameterGroup = (BuiltInParameterGroup) (-5000188);
            try
            {
                info2.Group = LabelUtils.GetLabelFor((BuiltInParameterGroup) (-5000188));
            }
            catch (Exception ex)
            {
            }
            tmp.Add(info2);
            return tmp;
        }

        /// <summary>
        /// The only structural default is the mark parameter, built by ParameterInfo itself.
        /// </summary>
        public static List<ParameterInfo> DefaultInitialStructuralOpeningsParameters()
        {
            var tmp = new List<ParameterInfo>();
            tmp.Add(ParameterInfo.GetMarkParameterInfo());
            return tmp;
        }

        /// <summary>
        /// One string parameter, -1150434. Group label text is set here but ParameterGroup is not,
        /// and neither label lookup is wrapped, so a lookup failure propagates to the caller.
        /// </summary>
        public static List<ParameterInfo> DefaultInitialDampersParameters()
        {
            var tmp = new List<ParameterInfo>();

            var info = new ParameterInfo(LabelUtils.GetLabelFor((BuiltInParameter) (-1150434)),
                StorageType.String);
            info.ParameterId = -1150434;
            info.BuiltinParam = (BuiltInParameter) (-1150434);
            info.Group = LabelUtils.GetLabelFor((BuiltInParameterGroup) (-5000188));
            tmp.Add(info);
            return tmp;
        }

        public static Dictionary<string, List<string>> DefaultInitialDampersConfigurationGrouping()
        {
            var tmp = new Dictionary<string, List<string>>();
            tmp.Add("Common", new List<string>());
            tmp["Common"].Add("Category");
            tmp["Common"].Add("Family");
            tmp["Common"].Add("Type");
            return tmp;
        }

        /// <summary>
        /// One string parameter, -1001206, labelled with group -5000100. As with the damper
        /// defaults, ParameterGroup is left unset.
        /// </summary>
        public static List<ParameterInfo> DefaultInitialDampersConfigurationParameters()
        {
            var tmp = new List<ParameterInfo>();

            var info = new ParameterInfo(LabelUtils.GetLabelFor((BuiltInParameter) (-1001206)),
                StorageType.String);
            info.BuiltinParam = (BuiltInParameter) (-1001206);
            info.ParameterId = -1001206;
            info.Group = LabelUtils.GetLabelFor((BuiltInParameterGroup) (-5000100));
            tmp.Add(info);
            return tmp;
        }

        /// <summary>
        /// Several pipe systems collapse into one category. Supply and return hydronic give
        /// PipesHydronic, Vent gives PipesSanitary like Sanitary, and UndefinedSystemType, Fitting
        /// and Global give PipesOther like OtherPipe. Any value not listed gives None.
        /// </summary>
        public static ElementCategory GetElementCategoryEnumByPipingSystemType(PipeSystemType pipeSystemType)
        {
            switch (pipeSystemType)
            {
                case PipeSystemType.SupplyHydronic:
                case PipeSystemType.ReturnHydronic:
                    return ElementCategory.PipesHydronic;
                case PipeSystemType.Sanitary:
                case PipeSystemType.Vent:
                    return ElementCategory.PipesSanitary;
                case PipeSystemType.DomesticHotWater:
                case PipeSystemType.DomesticColdWater:
                    return ElementCategory.PipesPlumbing;
                case PipeSystemType.OtherPipe:
                    return ElementCategory.PipesOther;
                case PipeSystemType.FireProtectWet:
                case PipeSystemType.FireProtectDry:
                case PipeSystemType.FireProtectPreaction:
                case PipeSystemType.FireProtectOther:
                    return ElementCategory.PipesFireProtection;
                case PipeSystemType.UndefinedSystemType:
                case PipeSystemType.Fitting:
                case PipeSystemType.Global:
                    return ElementCategory.PipesOther;
                default:
                    return ElementCategory.None;
            }
        }

        /// <summary>
        /// Returns None when the cutting element has no underlying element. Otherwise the tests run
        /// in this order: pipe, duct, cable tray, conduit, beam, and the first match wins. Each
        /// test passes on the runtime type or the category id, except the beam test, which needs
        /// both a FamilyInstance and the structural framing category.
        /// </summary>
        public static ElementCategory GetElementCategoryEnumByPelreLiaCutElement(ElementPair element)
        {
            if (element.CuttingElement.oElement != null)
            {
                // Stays -1 if reading the category throws, so the later checks then rely only on
                // the runtime type.
                int intCatId = -1;
                try
                {
                    intCatId = element.CuttingElement.oElement.Category.Id.IntegerValue;
                }
                catch
                {
                }
                
                if (element.CuttingElement.oElement is Pipe || intCatId == (int)BuiltInCategory.OST_PipeCurves)
                {
                    // Pipes are further split by system type, so two pipes can map to different
                    // categories, for example sanitary versus plumbing.
                    PipeSystemType pipeSystemType = MepSystemUtils.GetPipeSystemType(element.CuttingElement.oElement);
                    return GetElementCategoryEnumByPipingSystemType(pipeSystemType);
                }

                if (element.CuttingElement.oElement is Duct || intCatId == (int)BuiltInCategory.OST_DuctCurves)
                {
                    try
                    {
                        // ProfileShape is cast to the connector profile type. Invalid, or an
                        // exception during the cast, falls through to the ElementForm check below.
                        ConnectorProfileType shape = (ConnectorProfileType)element.CuttingElement.ProfileShape;
                        if (shape != ConnectorProfileType.Invalid)
                        {
                            switch (shape)
                            {
                                case ConnectorProfileType.Round:
                                    return ElementCategory.RoundDuct;
                                case ConnectorProfileType.Rectangular:
                                    return ElementCategory.RectangularDuct;
                                case ConnectorProfileType.Oval:
                                    return ElementCategory.OvalDuct;
                                default:
                                    return ElementCategory.RectangularDuct;
                            }
                        }
                    }
                    catch
                    {
                    }
                    // Fallback when the duct profile is unusable: a Rectangle form gives
                    // RectangularDuct, and any other form gives RoundDuct. For example, Invalid
                    // profile plus a Round form gives RoundDuct.
                    if (element.ElementForm == OpeningShape.Rectangle)
                    {
                        return ElementCategory.RectangularDuct;
                    }
                    return ElementCategory.RoundDuct;
                }

                if (element.CuttingElement.oElement is Autodesk.Revit.DB.Electrical.CableTray || intCatId == (int)BuiltInCategory.OST_CableTray)
                {
                    return ElementCategory.CableTrays;
                }

                if (element.CuttingElement.oElement is Autodesk.Revit.DB.Electrical.Conduit || intCatId == (int)BuiltInCategory.OST_Conduit)
                {
                    return ElementCategory.Conduits;
                }

                if (element.CuttingElement.oElement is FamilyInstance && intCatId == (int)BuiltInCategory.OST_StructuralFraming)
                {
                    return ElementCategory.Beams;
                }
            }
            return ElementCategory.None;
        }

        /// <summary>
        /// Categories whose cross-section can be round get [Round, Rectangle], with Round listed
        /// first. All other categories, None included, get [Rectangle]. A new list is returned on
        /// each call.
        /// </summary>
        public static List<OpeningShape> GetAvailableShapesForElementCategory(ElementCategory category)
        {
            try
            {
                switch (category)
                {
                    case ElementCategory.RoundDuct:
                    case ElementCategory.PipesHydronic:
                    case ElementCategory.PipesSanitary:
                    case ElementCategory.PipesFireProtection:
                    case ElementCategory.PipesPlumbing:
                    case ElementCategory.PipesOther:
                    case ElementCategory.Conduits:
                        {
                            List<OpeningShape> res = new List<OpeningShape>();
                            res.Add(OpeningShape.Round);
                            res.Add(OpeningShape.Rectangle);
                            return res;
                        }
                    case ElementCategory.RectangularDuct:
                    case ElementCategory.OvalDuct:
                    case ElementCategory.CableTrays:
                    case ElementCategory.Beams:
                        return new List<OpeningShape>() { OpeningShape.Rectangle };
                    default:
                        return new List<OpeningShape>() { OpeningShape.Rectangle };
                }
            }
            catch
            {
            }

            return new List<OpeningShape>() { OpeningShape.Rectangle };
        }

        /// <summary>
        /// Four legend rows in display order: add, delete, changed position and changed dimension,
        /// each with a localized caption and an empty third argument.
        /// </summary>
        public static List<ColorValue> LegendColorValues()
        {
            var tmp = new List<ColorValue>();
            tmp.Add(new ColorValue(GlobalColorValues.VirtualRowColor, Ac.Mui.Localization.GetString("buttonAdd"), ""));
            tmp.Add(new ColorValue(GlobalColorValues.Red, Ac.Mui.Localization.GetString("globalCaptionDelete"), ""));
            tmp.Add(new ColorValue(GlobalColorValues.Changed, Ac.Mui.Localization.GetString("globalCaptionChangePosition"), ""));
            tmp.Add(new ColorValue(GlobalColorValues.SoftBlue, Ac.Mui.Localization.GetString("globalCaptionChangeDimension"), ""));
            return tmp;
        }

        /// <summary>
        /// Round profiles give a Round opening. Rectangular, oval and every other profile value
        /// give a Rectangle opening, so oval ducts are cut rectangular.
        /// </summary>
        public static OpeningShape GetMepCurveOpeningShape(Element element)
        {
            ConnectorProfileType shape = HangersManager.GetShape(element, false);
            switch (shape)
            {
                case ConnectorProfileType.Round:
                    return OpeningShape.Round;
                case ConnectorProfileType.Rectangular:
                case ConnectorProfileType.Oval:
                    return OpeningShape.Rectangle;
                default:
                    return OpeningShape.Rectangle;
            }
        }

        /// <summary>
        /// T must be an enum type, because Enum.GetValues is called outside the try. Values are
        /// checked in Enum.GetValues order, and the first whose name or description equals the
        /// input (case-sensitive) wins. A value whose check throws is skipped. With no match the
        /// method returns false and theEnum stays default(T), which is the zero value of the enum.
        /// </summary>
        public static bool EnumTryParse<T>(string input, out T theEnum)
        {
            theEnum = default(T);
            foreach (System.Enum enumValue in Enum.GetValues(typeof(T)))
            {
                try
                {
                    if (enumValue.ToString() == input || EnumHelper.GetDescription(enumValue) == input)
                    {
                        theEnum = (T)Convert.ChangeType(enumValue, typeof(T));
                        return true;
                    }
                }
                catch
                {
                }
            }
            return false;
        }
    }
}
