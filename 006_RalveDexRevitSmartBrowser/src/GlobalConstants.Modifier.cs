/*
 * Holds the modifier's constants. The grid column names are used by DataManager as DataTable
 * column names: seven text columns, plus four object columns that carry a row's FamilyTypeInfo,
 * its type, the family parameters and the original parameters. Colour values mark parameter and
 * value states in the grid, alongside job-list and saved-configuration column names, folder names,
 * file prefixes and a temporary file name. Folder_CurrentMultiConfig and Folder_CurrentSortFilter
 * are mutable statics, shared by all code in the process. Their defaults are the constant folder
 * names. InitialDirectory is recomputed under the application data folder on each read.
 */
using System.Drawing;
using System.IO;
using RalveDex.Utilities.AppDomainUtils;

namespace RalveDex.Revit.SmartBrowser
{
    /// <summary>The modifier's grid columns and colours, its jobs' folders and its configuration files.</summary>
    public static partial class GlobalConstants
    {
        // columns of the modifier's grid (the ZALTEZA/AGA ones hold the row's objects and stay hidden)
        public const string ColumnName_TypeName = "Type Name";
        /// <summary>
        /// DataManager adds these as string columns before any parameter columns.
        /// </summary>
        public const string ColumnName_FamilyName = "Family Name";
        public const string ColumnName_Category = "Category";
        /// <summary>
        /// Despite its name, DataManager fills this column with the path and type name joined by
        /// "|", for example "C:\f\Door.rfa|900x2100", and adds that key to the shown rows.
        /// </summary>
        public const string ColumnName_GUID = "GUID";
        /// <summary>
        /// DataManager finds a family's rows by this column when it replaces them.
        /// </summary>
        public const string ColumnName_FullPath = "Full Path";
        public const string ColumnName_PngPath = "PNG Path";
        public const string ColumnName_DwfxPath = "DWFX Path";
        /// <summary>
        /// Created with type object; filled only when the originals map has both the family path
        /// and the type name.
        /// </summary>
        public const string ColumnName_ZALTEZAOriginalFamily = "ZALTEZAOriginalFamily";
        /// <summary>
        /// Holds the row's FamilyTypeInfo, whose parameter list is the type's own list.
        /// </summary>
        public const string ColumnName_ZALTEZACurrentFamilyTypeInfo = "ZALTEZACurrentFamilyTypeInfo";
        /// <summary>
        /// Holds the type object itself.
        /// </summary>
        public const string ColumnName_AGAoType = "AGAoType";
        /// <summary>
        /// Holds the family's parameter list, shared by every row of that family.
        /// </summary>
        public const string ColumnName_ZALTEZAFamilyParameters = "ZALTEZAFamilyParameters";
        public const string ColumnName_ParametrName = "Parameter Name";

        // columns of the job lists
        public const string ColumnName_SavedJob = "SavedJob";
        /// <summary>
        /// The names below head the columns of the job lists.
        /// </summary>
        public const string ColumnName_JobFolder = "Job Folder";
        public const string ColumnName_OriginailFilePath = "Original File Path";
        public const string ColumnName_Select = "Select";
        public const string ColumnName_OriginalFileName = "Original File Name";
        public const string ColumnName_JobName = "Job Name";
        public const string ColumnName_Name = "Name";
        public const string ColumnName_Date = "Date";
        public const string ColumnName_ModificationRunDate = "Modification Run Date";

        // columns of the saved configurations list
        public const string ColumnName_FullPathSort = "FullPath";
        /// <summary>
        /// The names below head the columns of the saved configurations list.
        /// </summary>
        public const string ColumnName_FilesSort = "Files";
        public const string ColumnName_ValueSort = "Value";
        public const string variable_IsDefault = "IsDefault";

        /// <summary>
        /// Colour values, not compile-time constants, so they are static readonly.
        /// </summary>
        public static readonly Color Color_typeParameter = Color.White;
        public static readonly Color Color_FamilyParameter = Color.LightYellow;
        public static readonly Color Color_newParameter = Color.LightSkyBlue;
        public static readonly Color Color_newSharedParameter = Color.MediumAquamarine;
        public static readonly Color Color_modifiedParameter = Color.Khaki;
        public static readonly Color Color_noParameter = Color.Gainsboro;
        public static readonly Color Color_definedByFormula = Color.Lavender;
        public static readonly Color Color_CreateSubCategories = Color.Wheat;
        public static readonly Color Color_changedValue = Color.Red;
        public static readonly Color Color_readOnlyValue = Color.Gray;
        public static readonly Color Color_changedInstanceType = Color.Plum;
        public static readonly Color Color_changedGroup = Color.PeachPuff;
        public static readonly Color Color_changedParameterType = Color.LightCoral;
        public static readonly Color Color_changedBuiltInParameter = Color.Orange;
        public static readonly Color Color_changedIsShared = Color.PaleGreen;

        /// <summary>
        /// The constant folder name; Folder_CurrentSortFilter starts from it.
        /// </summary>
        public const string Folder_SortFilter = "SortFilter";
        /// <summary>The configuration folders of the job (or backup) open in the modifier.</summary>
        public static string Folder_CurrentMultiConfig = Folder_MultiConfig;
        /// <summary>
        /// Defaults to the constant folder name and can be reassigned like
        /// Folder_CurrentMultiConfig.
        /// </summary>
        public static string Folder_CurrentSortFilter = Folder_SortFilter;
        /// <summary>Saved configurations are pairs of files: selected parameters (sp_) and grouping (sg_).</summary>
        public const string Prefix_sp_ = "sp_";
        public const string Prefix_sg_ = "sg_";
        /// <summary>
        /// A third file prefix, next to the sp_ and sg_ pair.
        /// </summary>
        public const string Prefix_grouping_ = "grouping_";
        /// <summary>
        /// The file name of the temporary selected-parameters XML.
        /// </summary>
        public const string File_SelectedParametersTMP = "SelectedParametersTMP.xml";

        /// <summary>The folder the modifier's jobs are kept in.</summary>
        public static string InitialDirectory => Path.Combine(ApplicationData.GetFolderPath(), "Jobs");
    }
}
