/*
 * Shared static settings for opening cutting: category id sets, parameter names, edition flags and
 * storage schema identifiers. The static constructor fills most sets once, two cutting sets are
 * built lazily on first read, and the host-category method builds a new set on every call.
 * GetExcludeReasonMessage turns an exclusion reason into localized text. All members are public
 * and mutable, so a change made by any caller is seen by every other caller.
 */
using RalveDex.Revit.Extentions;
using Tallenex.Mui;
using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;
using System.Text;

namespace RalveDex.Revit.Extentions.Common.Openings
{
    public static class GlobalParametersOpenings
    {
        /// <summary>
        /// Runs once, before any static member is first used; the field initializers below,
        /// including the Localization.GetString calls, run before this body.
        /// </summary>
        static GlobalParametersOpenings()
        {
            predefinedAdditionalCategoriesCuttingforLIGHT = new HashSet<int>()
            {
                (int)BuiltInCategory.OST_StructuralFraming,
                (int)BuiltInCategory.OST_StructuralColumns,
                (int)BuiltInCategory.OST_Columns,
            };

            // Besides the linear runs (cable tray, duct, pipe, conduit), this set also holds duct
            // accessories.
            predefinedCategoriesCuttingWithDuckAccesories = new HashSet<int>()
            {
                (int)BuiltInCategory.OST_CableTray,
                (int)BuiltInCategory.OST_DuctCurves,
                (int)BuiltInCategory.OST_PipeCurves,
                (int)BuiltInCategory.OST_Conduit,
                (int)BuiltInCategory.OST_DuctAccessory
            };
            // Only duct curves count as cutters for dampers.
            predefinedCategoriesCuttingForDampers = new HashSet<int>()
            {
                (int)BuiltInCategory.OST_DuctCurves,
            };
            // A list holding the same four base hosts as PredefinedHostCategoriesToCut; unlike
            // that method, it is never extended with beams, columns or foundations.
            PredefinedHostCategoriesToCutList = new List<int>() {
            (int)BuiltInCategory.OST_Floors,
            (int)BuiltInCategory.OST_Roofs,
            (int)BuiltInCategory.OST_Ceilings,
            (int)BuiltInCategory.OST_Walls
            };

            openingCategories = new HashSet<int>()
            {
            (int)BuiltInCategory.OST_GenericModel
            };

            StructuralOpeningCategories = new HashSet<int>()
            {
                (int)BuiltInCategory.OST_Windows,
                (int)BuiltInCategory.OST_Doors
            };

            DamperCategories = new HashSet<int>()
            {
                (int)BuiltInCategory.OST_DuctAccessory
            };

            // The mark parameter followed by built-in parameters cast from raw integer values; the
            // order of entries is kept because this is a list.
            builtinForReadElements = new List<BuiltInParameter>
                    {
                        BuiltInParameter.ALL_MODEL_MARK,
                        (BuiltInParameter)(-1114240),
                        (BuiltInParameter)(-1140325),
                        (BuiltInParameter)(-1140324),
                        (BuiltInParameter)(-1140333),
                        (BuiltInParameter)(-1001405),
                        (BuiltInParameter)(-1002107),
                        (BuiltInParameter)(-1150431),
                        (BuiltInParameter)(-1150430),
                        (BuiltInParameter)(-1012100),
                    };
            // Walls are left out here, so this holds only the floor, roof and ceiling hosts.
            predefinedHorizontalHostCategotries = new HashSet<int>()
            {
                (int)BuiltInCategory.OST_Floors,
                (int)BuiltInCategory.OST_Roofs,
                (int)BuiltInCategory.OST_Ceilings,
            };

            // Identifiers for the mapping schema; the Guid constructor parses a fixed string, so a
            // malformed value would throw and fail the whole type initialization.
            Mapping_SchemaName = "CutOpeningMappingDataSchema";
            Mapping_FieldName = "CutOpeningMappingDataField";
            Mapping_Documentation = "Schema for CutOpening element types mapping";
            Mapping_Persistance_GUID = new Guid("A490E546-E9B4-4E22-98D1-7A069B7724C8");
            Mapping_CodeID = "E2D22849-8F60-47E6-906F-A97E8921A74A";

        }

        /// <summary>
        /// Looks up localized text by resource key for each known reason. Four reasons and any
        /// unlisted value return String.Empty, so callers must allow for an empty message.
        /// </summary>
        public static string GetExcludeReasonMessage(ExcludeReason excludeReason)
        {
            switch (excludeReason)
            {
                case ExcludeReason.HostIsNotIntersectHostToCut:
                    return Localization.GetString("messageNotSupportedHost");
                case ExcludeReason.IntersectionPointNotFoundForLocationLine:
                    return Localization.GetString("messageIntersectionNotFoundForLocationLine");
                case ExcludeReason.IntersectingCylindrical:
                    return Localization.GetString("messageIntersectingCylindrical");
                case ExcludeReason.ParallelToLocationLine:
                    return Localization.GetString("messageParallelToLocationLine");
                case ExcludeReason.HostIsFaceWall:
                    return Localization.GetString("messageHostIsFaceWall");
                case ExcludeReason.IntersectingIntersectingRuledFace:
                    return Localization.GetString("messageIntersectingIntersectingRuledFace");
                case ExcludeReason.IntersectingHorizontalHostNotVertical:
                    return Localization.GetString("messageIntersectingHorizontalHostNotVertical");
                case ExcludeReason.OpeningIsToSmallByConfiguration:
                    return Localization.GetString("messageOpeingIsToSmallByConfiguration");
                case ExcludeReason.NotSupportedCuttingElement:
                    return Localization.GetString("messageNotSupportedCuttingElement");
                case ExcludeReason.CutElementOffsetConfigNotFound:
                    return Localization.GetString("messageCutElementOffsetConfigNotFound");

                case ExcludeReason.DoesNotMeetInterferenceRequirements:
                    return Localization.GetString("messageDoesNotMeetInterferenceRequirements");
                case ExcludeReason.OffsetInterferenceJoinOpeningsSettingsNotFound:
                    return Localization.GetString("messageOffsetInterferenceJoinOpeningsSettingsNotFound");
                case ExcludeReason.NoInterferenceSettings:
                    return Localization.GetString("messageNoInterferenceSettings");
                case ExcludeReason.ElementNotFound:
                    return Localization.GetString("messageElementNotFound");
                // These four reasons have no text and return String.Empty.
                case ExcludeReason.AlreadyCutBySelectedSetting:
                    return String.Empty;
                case ExcludeReason.AlreadyCutBySelectedSettingButOpeningDoesNotIntersectHost:
                    return String.Empty;
                case ExcludeReason.OpeningExistsBetweenTwoInterferingElements:
                    return String.Empty;
                case ExcludeReason.GetHostError:
                    return String.Empty;
                case ExcludeReason.UnexpectedErrorWithErrorMessage:
                    return Localization.GetString("messageUnexpectedErrorWithErrorMessage");
                default:
                    return String.Empty;
            }
        }

        /// <summary>
        /// Edition and scope switches; IncludeBeamsAndColumns is read on each call of
        /// PredefinedHostCategoriesToCut, so a change takes effect on the next call.
        /// </summary>
        public static Boolean PRO = true;
        public static Boolean LIGHT = false;
        public static Boolean AppCutLT = false;
        public static Boolean IncludeBeamsAndColumns = true;

        public static string File_T4R_Cut_Opening_SharedParameters = "T4R_Cut_Opening_SharedParameters.txt";

        /// <summary>
        /// Each name lists the parameter's localized variants separated by semicolons, so lookups
        /// must split on ';'. Each variant must match the parameter name exactly.
        /// </summary>
        public static string ParameterName_CutOffset = "Cut Offset;Schnittversatz;Odsunięcie Wycięcia;Зазор;컷 옵셋";
        /// <summary>
        /// Unlike the semicolon lists, this holds a single name with no localized variants.
        /// </summary>
        public static string ParameterName_DepthOffset = "Depth Offset";

        public static string ParameterName_Host = "Host";
        public static string ParameterName_SystemClassification = "System Classification";
        public static string ParameterName_SystemType = "System Type";
        public static string ParameterName_SystemName = "System Name";

        public static string ParameterName_Additional_Top_Cut_Offset = "Additional Top Cut Offset";
        public static string ParameterName_Additional_Bottom_Cut_Offset = "Additional Bottom Cut Offset";

        /// <summary>
        /// Same convention as the cut offset name: splitting on ';' gives five variants, and one
        /// must match exactly.
        /// </summary>
        public static string ParameterName_Depth = "Depth;Tiefe;Głębokość;Глубина;깊이";
        public static string ParameterName_Height = "Height;Höhe;Wysokość;Высота;높이";
        public static string ParameterName_Width = "Width;Breite;Szerokość;Ширина;폭";

        public static string ChangeTypeOpeningFiledName = "ChangeTypeOpening";
        public static string ColumnName_DamperInfoWithChanges = "DamperInfoWithChanges";
        /// <summary>
        /// These are evaluated once during type initialization, so a later change of language does
        /// not update them.
        /// </summary>
        public static string D_ParameterName = Localization.GetString("D_ParameterName");
        public static string b_ParameterName = Localization.GetString("b_ParameterName");
        public static string h_ParameterName = Localization.GetString("h_ParameterName");

        /// <summary>
        /// Fixed parameter names with no localized variants, so they must match the parameter names
        /// exactly.
        /// </summary>
        public static string ParameterName_DateCreated = "Insertion Date";
        public static string ParameterName_ConfigurationName = "Insertion Configuration";
        public static string ParameterName_InsertedBy = "Inserted By";
        public static string ParameterName_OpeningMark = "Opening Mark";
        public static string ParameterName_OpeningShape = "Opening Shape";
        public static string ParameterName_OpeningElevation = "Opening Elevation";
        public static string ParameterName_OpeningLevel = "Opening Level";
        public static string ParameterName_Approved = "Approved";
        public static string ParameterName_Approved_by = "Approved by";
        public static string ParameterName_Approval_Comment = "Approval Comment";
        public static string ParameterName_Approval_Comment_Visible = "Approval Comment_Visible";
        public static string ParameterName_Comments_Visible = "Comments Visible";
        public static string ParameterName_Declined = "Declined";
        public static string ParameterName_Declined_by = "Declined by";
        public static string ParameterName_Decline_Reason = "Decline Reason";
        public static string ParameterName_Decline_Reason_Visible = "Decline Reason_Visible";


        public static HashSet<int> predefinedAdditionalCategoriesCuttingforLIGHT;
        private static HashSet<int> _predefinedCategoriesCutting = null;
        /// <summary>
        /// Built on first read; the same instance is then returned each time, so an item a caller
        /// adds or removes stays for all later reads. It holds four MEP run categories plus
        /// structural framing.
        /// </summary>
        public static HashSet<int> predefinedCategoriesCutting
        {
            get
            {
                if (_predefinedCategoriesCutting == null)
                {
                    _predefinedCategoriesCutting = new HashSet<int>()
                {
                    (int)BuiltInCategory.OST_CableTray,
                    (int)BuiltInCategory.OST_DuctCurves,
                    (int)BuiltInCategory.OST_PipeCurves,
                    (int)BuiltInCategory.OST_Conduit,
                    (int)BuiltInCategory.OST_StructuralFraming,
                };
                }
                return _predefinedCategoriesCutting;
            }
        }

        private static HashSet<int> _predefinedCuttingCategoriesWithInsulations = null;
        /// <summary>
        /// Lazily built like the set above: the same five categories plus duct and pipe
        /// insulations, seven in total.
        /// </summary>
        public static HashSet<int> predefinedCuttingCategoriesWithInsulations
        {
            get
            {
                if (_predefinedCuttingCategoriesWithInsulations == null)
                {
                    _predefinedCuttingCategoriesWithInsulations = new HashSet<int>()
                {
                    (int)BuiltInCategory.OST_CableTray,
                    (int)BuiltInCategory.OST_DuctCurves,
                    (int)BuiltInCategory.OST_PipeCurves,
                    (int)BuiltInCategory.OST_Conduit,
                    (int)BuiltInCategory.OST_DuctInsulations,
                    (int)BuiltInCategory.OST_PipeInsulations,
                    (int)BuiltInCategory.OST_StructuralFraming
                };
                }
                return _predefinedCuttingCategoriesWithInsulations;
            }
        }


        public static HashSet<int> predefinedCategoriesCuttingWithDuckAccesories;

        public static HashSet<int> predefinedCategoriesCuttingForDampers;
        public static List<int> PredefinedHostCategoriesToCutList;

        /// <summary>
        /// Returns a new set on each call, so callers may change it freely. Example: with
        /// IncludeBeamsAndColumns true, the four base hosts plus framing, columns and foundation
        /// give seven categories; with it false, only the four remain.
        /// </summary>
        public static HashSet<int> PredefinedHostCategoriesToCut()
        {
            HashSet<int> categories = new HashSet<int>() {
            (int)BuiltInCategory.OST_Floors,
            (int)BuiltInCategory.OST_Roofs,
            (int)BuiltInCategory.OST_Ceilings,
            (int)BuiltInCategory.OST_Walls
        };

            // The two column categories and the foundation are added only in this branch; adding a
            // duplicate to the HashSet has no effect.
            if (IncludeBeamsAndColumns)
            {
                var predefinedhostElementsTypes = predefinedColumnCategoriesToCut();
                foreach (var item in predefinedhostElementsTypes)
                {
                    categories.Add(item);
                }

                categories.Add((int)BuiltInCategory.OST_StructuralFoundation);
            }

            return categories;
        }
        /// <summary>
        /// A new set on each call, holding structural framing and structural columns.
        /// </summary>
        public static HashSet<int> predefinedColumnCategoriesToCut()
        {
            return new HashSet<int>()
            {
                (int)BuiltInCategory.OST_StructuralFraming,
                (int)BuiltInCategory.OST_StructuralColumns,
            };
        }


        /// <summary>
        /// Only the generic model category is counted as an opening.
        /// </summary>
        public static HashSet<int> openingCategories;


        /// <summary>
        /// Window and door categories, filled in by the static constructor.
        /// </summary>
        public static HashSet<int> StructuralOpeningCategories;

        public static HashSet<int> DamperCategories;

        public static List<BuiltInParameter> builtinForReadElements;


        public static HashSet<int> predefinedHorizontalHostCategotries;



        #region Mapping_Persistance_Entity

        public static string Mapping_SchemaName;
        public static string Mapping_FieldName;
        public static string Mapping_Documentation;
        public static Guid Mapping_Persistance_GUID;
        public static string Mapping_CodeID;

        #endregion

    }
}
