/*
 * Holds constants shared by the browser and the modifier. The search types and conditions are the
 * strings FormFamilyBrowser puts into SearchRequestManager, and the subcategory column names label
 * a file row's category, subcategory and graphics. The rest are parameter names, colours,
 * prefixes, folders and file names. logFile and fullPathTemplateToCopy are expression-bodied, so
 * they resolve a path under the application data folder each time they are read.
 * FilePath_RfaTemplate is settable and defaults to Template.rfa beside the assembly.
 */
using System.Drawing;
using System.IO;
using RalveDex.Utilities.AppDomainUtils;

namespace RalveDex.Revit.SmartBrowser
{
    /// <summary>Names, colours, search conditions, files and folders shared by the browser and the modifier.</summary>
    public static partial class GlobalConstants
    {
        // search types
        public const string FamilyName = "Family Name";
        /// <summary>
        /// These exact strings travel as SearchType, so changing one changes what SearchManager
        /// receives.
        /// </summary>
        public const string FamilyType = "Family Type";
        public const string ParameterName = "Parameter Name";
        public const string VersionValue = "Version";

        // search conditions
        public const string equals = "equals";
        /// <summary>
        /// Sent as SearchCondition or SearchConditionAnd.
        /// </summary>
        public const string doesNotEqual = "does not equal";
        public const string contains = "contains";
        public const string doesNotContain = "does not contain";
        public const string beginsWith = "begins with";
        public const string doesNotBeginWith = "does not begin with";
        public const string endsWith = "ends with";
        public const string doesNotEndWith = "does not end with";
        /// <summary>
        /// The four comparisons appear only in the second condition's list.
        /// </summary>
        public const string isGreaterThan = "is greater than";
        public const string isGreaterThanOrEqualsTo = "is greater than or equal to";
        public const string isLessThan = "is less than";
        public const string isLessThanOrEqualsTo = "is less than or equal to";

        // subcategory file columns
        public const string txtCategoryName = "Category";
        public const string txtSubCategoryName = "SubCategory";
        public const string txtLineWeight = "LineWeight";
        public const string txtLineWeightForCut = "LineWeightCut";
        public const string txtLineColor = "LineColor";
        public const string txtMaterial = "Material";
        public const string txtSelected = "Selected";

        // family parameters written on update
        public const string ParameterName_Version = "Version";
        /// <summary>
        /// The version value is kept as a string, "1".
        /// </summary>
        public const string ParameterValue_Version = "1";
        public const string ParameterName_UpdateDate = "UpdateDate";

        /// <summary>
        /// Colour values are not compile-time constants, hence static readonly rather than const.
        /// </summary>
        public static readonly Color Color_sharedParameter = Color.LightGreen;
        public static readonly Color Color_missingParameter = Color.LightGray;

        public const string treeRootFamilies = "Families";
        /// <summary>
        /// Distinct from the modifier's "sp_" and "sg_" prefixes, which put the underscore after
        /// the letters.
        /// </summary>
        public const string Prefix__sp = "_sp";
        public const string Prefix__sg = "_sg";
        public const string Folder_History = "History";
        public const string Folder_MultiConfig = "MultiConfig";
        public const string File_SavedJobs = "SavedJobs.xml";
        public const string File_temporarySharedParametersFile = "TemporarySharedParameters.txt";

        /// <summary>
        /// Recomputed on each read, so it follows the current application data folder.
        /// </summary>
        public static string logFile => ApplicationData.GetFileName("SmartBrowserLog.txt");
        /// <summary>
        /// Settable at run time; until set, it points to Template.rfa in the assembly's own folder.
        /// </summary>
        public static string FilePath_RfaTemplate { get; set; } = Path.Combine(Path.GetDirectoryName(typeof(GlobalConstants).Assembly.Location), "Template.rfa");
        /// <summary>
        /// Also resolved on each read, under the application data folder.
        /// </summary>
        public static string fullPathTemplateToCopy => ApplicationData.GetFileName("TemplateCopy.rfa");
    }
}
