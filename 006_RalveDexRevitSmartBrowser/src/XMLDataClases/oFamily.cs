using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using RalveDex.ElementExtentions;
using RalveDex.Revit.SmartBrowser.ModifyManager;

namespace RalveDex.Revit.SmartBrowser.XMLDataClases
{
    /// <summary>One family of the library XML; the elements keep the order FamiliesReaderByRead reads them in.</summary>
    [XmlRoot("Family")]
    public partial class oFamily
    {
        /// <summary>Subcategories to create in the family when the job is run.</summary>
        public ModifyManager.SubcategoryCollection SubCategoriesForCreation;
        [XmlElement("FolderName")] public string oFolderName;
        [XmlElement("ParentFolderName")] public string oFolderParentName;
        [XmlElement("RootFolder")] public string oRootFolder;
        [XmlElement("UnitType")] public string oUnitType;
        [XmlElement("FamilyName")] public string oFamilyName;
        [XmlElement("Manufacturer")] public string oManufacturer;
        [XmlElement("OmniclassTitle")] public string OmniClassTitle;
        [XmlElement("AdditionalDesc")] public string oAdditionalDesc;
        [XmlElement("Version")] public string oVersion;
        [XmlElement("Category")] public string oCategory;
        [XmlElement("HostType")] public string oHostType;
        [XmlElement("DateModified")] public string oDateModified;
        [XmlElement("Path")] public string oPath;
        [XmlElement("PNGPath")] public string oPathPng;
        [XmlElement("DWFXPath")] public string oPathDWFX;
        public List<oType> Types;
        public List<ParameterData> FamilyParameters;
        public List<string> DWFXFiles;
        public string XMLVersion;
        public int oCategoryID = -1;
        public double oPrice;
        public string WEBID;
        public string oUserName;
        public string oUserStatus;
        public string oUserProfileUrl;
        public string oUserProductsUrl;
        public bool fromWeb;
        [XmlElement(IsNullable = true)] public FamilyAndTypeInfo FamilyStatus;

        /// <summary>A copy with the same field values; giving the copy other Types leaves this family's Types as they are.</summary>
        public oFamily ShallowCopy()
        {
            return (oFamily)MemberwiseClone();
        }

        /// <summary>The value a tree level (by its MlCode) shows for a family; null for other codes.</summary>
        public static object GetValueByFilterName(string mlCode, oFamily family)
        {
            switch (mlCode)
            {
                case "mlCategory": return family.oCategory;
                case "mlFolder": return family.oFolderName;
                case "mlInsertType": return family.oHostType;
                case "mlUnitSystem": return family.oUnitType;
                case "mlOmniClassTitle": return family.OmniClassTitle;
                case "mlVersion": return family.oVersion;
                default: return null;
            }
        }

        static IEnumerable<ParameterData> AllParameters(List<oFamily> families) =>
            families.Where(f => f?.Types != null).SelectMany(f => f.Types).Where(t => t?.Parameters != null).SelectMany(t => t.Parameters)
                .Concat(families.Where(f => f?.FamilyParameters != null).SelectMany(f => f.FamilyParameters));

        /// <summary>The distinct names of the types' parameters.</summary>
        public static List<string> ExtractAllTypeParameterNames(List<oFamily> families) =>
            families.Where(f => f?.Types != null).SelectMany(f => f.Types).Where(t => t?.Parameters != null)
                .SelectMany(t => t.Parameters).Select(p => p.ParameterName).Distinct().ToList();

        /// <summary>Every parameter data by name (by name and GUID when the GUIDs differ and that is asked).</summary>
        public static void GetAllParameterNamesWithAllParameterDataForThem(List<oFamily> families, ref Dictionary<string, List<ParameterData>> parameterNames, bool addParamNameIfGuidIsDifferent = false)
        {
            if (parameterNames == null) parameterNames = new Dictionary<string, List<ParameterData>>();
            foreach (var p in AllParameters(families))
            {
                var key = p.ParameterName;
                if (addParamNameIfGuidIsDifferent && parameterNames.TryGetValue(key, out var known) && known.Count > 0 && known[0].Guid != p.Guid)
                    key = p.ParameterNameGuid;
                if (!parameterNames.ContainsKey(key)) parameterNames.Add(key, new List<ParameterData>());
                parameterNames[key].Add(p);
            }
        }

        /// <summary>One ParameterInfo per parameter name (per name and GUID when asked), by that name.</summary>
        public static Dictionary<string, ParameterInfo> GetAllParameterAsParameterInfo(List<oFamily> families, bool addParamNameIfGuidIsDifferent)
        {
            var byName = new Dictionary<string, List<ParameterData>>();
            GetAllParameterNamesWithAllParameterDataForThem(families, ref byName, addParamNameIfGuidIsDifferent);
            var infos = new Dictionary<string, ParameterInfo>();
            foreach (var entry in byName)
            {
                var info = ParameterData.ConvertParameterDataToParameterInfo(new List<ParameterData> { entry.Value[0] })[0];
                info.Name = entry.Key;
                infos.Add(entry.Key, info);
            }
            return infos;
        }
    }
}
