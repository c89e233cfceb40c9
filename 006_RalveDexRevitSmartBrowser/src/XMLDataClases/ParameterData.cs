/*
 * Holds parameter and material descriptions in a form XmlSerializer can read and write, and
 * compares them with live Revit parameters. MaterialInfo records a material by Id, UniqueId, name
 * and source document path, and later finds it again in the open documents. ParameterData carries
 * one parameter's definition (storage type, parameter type, group, built-in id, instance and
 * shared flags, GUID) together with its value as text and as an internal double. Its static
 * helpers convert lists to ParameterInfo, find parameters common to several families, skip
 * duplicates, and format values in a document's units. Mismatches found against a live Parameter
 * are recorded in the FamilyComparisionResult attached to the ParameterData.
 */
using RalveDex.ElementUtils;
using System;
using System.Linq;
using System.Xml.Serialization;
using System.Collections.Generic;
using Element = Autodesk.Revit.DB.Element;
using Document = Autodesk.Revit.DB.Document;
using Autodesk.Revit.DB;
using FormatOptions = Autodesk.Revit.DB.FormatOptions;
using RalveDex.ElementExtentions;
using RalveDex.Revit.SmartBrowser.ModifyManager;
using RalveDex.Utilities;
using RalveDex.ElementUtils.RevitUnitUtils;

namespace RalveDex.Revit.SmartBrowser.XMLDataClases
{
    /// <summary>
    /// Serializable reference to a Revit material that can be matched again later, by UniqueId, Id
    /// or name, in the current document or in another open one.
    /// </summary>
    public class MaterialInfo
    {
        /// <summary>
        /// Stays -1 unless Create filled it from the material's ElementId integer value.
        /// </summary>
        public int Id = -1;
        public string UID { get; set; }
        public string Name { get; set; }
        public string DocumentFromPath { get; set; }

        /// <summary>
        /// Public parameterless constructor that XmlSerializer needs to rebuild the object from
        /// XML.
        /// </summary>
        public MaterialInfo() { }

        /// <summary>
        /// Returns null when the material is null, when FileExists reports false for its document's
        /// PathName, or when any exception is thrown; otherwise it copies Id, UniqueId, name and
        /// document path.
        /// </summary>
        public static MaterialInfo Create(Material mat)
        {
            try
            {
                // A material whose document path is not an existing file produces no MaterialInfo,
                // so the result can always point back to a document on disk.
                if (mat != null && InputOutputUtilities.FileExists(mat.Document.PathName))
                {
                    return new MaterialInfo()
                    {
                        Id = mat.Id.IntegerValue,
                        UID = mat.UniqueId,
                        Name = mat.Name,
                        DocumentFromPath = mat.Document.PathName
                    };
                }
            }
            catch
            {
            }
            return null;
        }

        /// <summary>
        /// Looks in doc first; if nothing matches and the application has more than one open
        /// document, it tries each open document in turn and stops at the first hit. sourceDoc is
        /// only assigned when the match comes from that loop, so on a direct hit or a miss the
        /// caller's value stays unchanged. Any exception returns null.
        /// </summary>
        public Material GetMaterial(Document doc, ref Document sourceDoc)
        {
            try
            {
                Material mat = FindMaterialInDoc(doc);
                // The loop also visits doc itself again, because Application.Documents includes
                // it.
                if (mat == null && doc.Application.Documents.Size > 1)
                {
                    foreach (Document d in doc.Application.Documents)
                    {
                        // When doc is a project, every open document is searched; when doc is a
                        // family document, only other family documents are searched.
                        if (!doc.IsFamilyDocument || (doc.IsFamilyDocument && d.IsFamilyDocument))
                        {
                            mat = FindMaterialInDoc(d);
                            if (mat != null)
                            {
                                // Tells the caller which document the material came from, so it
                                // can be used from there.
                                sourceDoc = d;
                                break;
                            }
                        }
                    }
                }
                return mat;
            }
            catch { }
            return null;
        }

        /// <summary>
        /// Tries three lookups in order, and each must also match the stored Name: by UniqueId
        /// (skipped when UID is blank), then by integer Id, then by name alone over
        /// CollectorUtils.GetMaterials. Returns null when all three fail.
        /// </summary>
        private Material FindMaterialInDoc(Document doc)
        {
            Material mat = null;
            if (!string.IsNullOrWhiteSpace(UID))
            {
                mat = CollectorUtils.GetElement(doc, UID) as Material;
            }
            // A UniqueId hit whose name differs is thrown away, so a renamed or reused element
            // cannot stand in for the recorded material.
            if (mat != null && mat.Name != Name)
            {
                mat = null;
            }
            if (mat == null)
            {
                // With Id left at -1 the lookup is still made, and a hit only counts if its name
                // also matches.
                mat = CollectorUtils.GetElement(doc, Id) as Material;
                if (mat != null && mat.Name != Name)
                {
                    mat = null;
                }
            }
            if (mat == null)
            {
                // Last resort: the first material in the document whose name equals Name exactly,
                // including case.
                mat = CollectorUtils.GetMaterials(doc).Find(x => x.Name == Name);
            }
            return mat;
        }
    }

    /// <summary>
    /// One parameter as saved to XML, mostly as attributes: its definition, its value as display
    /// text (ParameterValue) and as an internal number (ParameterApiValue), an optional Material
    /// element, and the comparison state that the static comparison methods fill in.
    /// </summary>
    public class ParameterData
    {
        [XmlAttribute]
        public string ParameterName = string.Empty;
        [XmlAttribute]
        public string ParameterValue = string.Empty;

        [XmlAttribute]
        public string Formula = string.Empty;
        [XmlAttribute]
        public bool IsFamilyParameter;
        [XmlAttribute]
        public bool IsDeterminedByFormula;
        [XmlAttribute]
        public string ParameterUnits = string.Empty;

        /// <summary>
        /// Internal numeric value; GetParameterValueStringByProject formats it in a document's
        /// units when the unit type allows it.
        /// </summary>
        [XmlAttribute]
        public double ParameterApiValue;

        [XmlAttribute]
        public bool ParameterIsInstance;

        [XmlAttribute]
        public bool ParameterIsDouble;
        
        [XmlAttribute]
        public string ParameterGroup = string.Empty;
        [XmlAttribute]
        public string ParameterType = string.Empty;

        [XmlAttribute]
        public StorageType BuiltInStorageType;
        /// <summary>
        /// DUT_UNDEFINED by default, so a parameter that never had a display unit gets its value
        /// text back unchanged from GetParameterValueStringByProject.
        /// </summary>
        [XmlAttribute]
        public DisplayUnitType DisplayUnitTypeParameter = DisplayUnitType.DUT_UNDEFINED;

        /// <summary>
        /// Worked out from DisplayUnitTypeParameter through UnitTypeEnumerator each time it is
        /// read, and not written to XML because it can always be derived again.
        /// </summary>
        [XmlIgnore]
        public UnitType UnitTypeByDisplayUnitType
        {
            get { return UnitTypeEnumerator.GetUnitType(DisplayUnitTypeParameter); }
        }

        [XmlAttribute]
        public bool isShared;
        [XmlAttribute]
        public bool isReadOnly;

        [XmlAttribute]
        public BuiltInParameterGroup BuiltInParamGroup = BuiltInParameterGroup.INVALID;
        [XmlAttribute]
        public BuiltInParameter BuiltInParam = BuiltInParameter.INVALID;

        /// <summary>
        /// Kept in memory only; XmlIgnore keeps it out of the XML.
        /// </summary>
        [XmlIgnore]
        public string BuiltInParamStringValue = string.Empty;

        [XmlAttribute]
        public ParameterType BuiltInParameterType;
        /// <summary>
        /// Written as a nullable "Material" element; whether it appears at all depends on
        /// MaterialSpecified.
        /// </summary>
        [XmlElement(ElementName = "Material", IsNullable = true)]
        public MaterialInfo Material { get; set; }
        [XmlAttribute]
        public string Guid = string.Empty;

        /// <summary>
        /// Display label made of name and GUID, for example ParameterName "Width" and an empty Guid
        /// give "Width ()".
        /// </summary>
        [XmlIgnore]
        public string ParameterNameGuid
        {
            get { return ParameterName + " (" + Guid + ")"; }
        }

        public ParamInfoForModifyState parameterState;
        /// <summary>
        /// Null until one of the ComparaParameterToParameterData overloads finds a difference, and
        /// then created once and reused for every flag they set.
        /// </summary>
        public FamilyComparisionResult comparisionResult;

        /// <summary>
        /// Sets only name, value text and the instance and double flags; every other field keeps
        /// its default, such as BuiltInParam INVALID.
        /// </summary>
        public ParameterData(string ParameterName, string ParameterValue, bool ParameterIsInstance, bool ParameterIsDouble)
        {
            this.ParameterName = ParameterName;
            this.ParameterValue = ParameterValue;
            this.ParameterIsInstance = ParameterIsInstance;
            this.ParameterIsDouble = ParameterIsDouble;
        }

        /// <summary>
        /// Fills in the definition fields read from a Revit parameter; ParameterValue, Formula and
        /// ParameterApiValue stay empty or zero here.
        /// </summary>
        public ParameterData(string parameterName, StorageType storageType, DisplayUnitType displayUnitType, ParameterType parameterType,
                                  BuiltInParameterGroup builtInParamGroup, BuiltInParameter builtInParam,
                                  string groupName, bool isInstance, bool isShared, string guid, bool isReadOnly)
        {
            this.ParameterName = parameterName;
            this.BuiltInStorageType = storageType;
            this.DisplayUnitTypeParameter = displayUnitType;
            this.BuiltInParameterType = parameterType;
            this.BuiltInParamGroup = builtInParamGroup;
            this.BuiltInParam = builtInParam;
            this.ParameterGroup = groupName;
            this.ParameterIsInstance = isInstance;
            this.isShared = isShared;
            this.Guid = guid;
            this.isReadOnly = isReadOnly;
        }

        /// <summary>
        /// Parameterless constructor that XmlSerializer needs when reading XML.
        /// </summary>
        public ParameterData()
        {
        }

        /// <summary>
        /// Uses XmlSerializer's "Specified" convention: when Material is null this returns false
        /// and no Material element is written.
        /// </summary>
        [XmlIgnore]
        public bool MaterialSpecified
        {
            get
            {
                return this.Material != null;
            }
        }

        public override string ToString()
        {
            return ParameterName;
        }

        /// <summary>
        /// Matches on definition only: IsFamilyParameter, storage type, the ParameterType text,
        /// BuiltInParam, BuiltInParameterType, instance flag and shared flag, checked in that order
        /// and stopping at the first mismatch. Name, GUID and value are not compared, so two
        /// differently named parameters with the same definition are equal here. A null or
        /// non-ParameterData argument returns false. CheckIfParameterIsInAllFamilyTypes relies on
        /// this method.
        /// </summary>
        public override bool Equals(object obj)
        {
            bool isEqual = true;
            ParameterData pd = obj as ParameterData;
            if (pd != null)
            {
                try
                {
                    if (this.IsFamilyParameter != pd.IsFamilyParameter)
                    {
                        isEqual = false;
                    }
                    if (isEqual)
                    {
                        if (this.BuiltInStorageType != pd.BuiltInStorageType)
                        {
                            isEqual = false;
                        }
                        if (isEqual)
                        {
                            // This compares the ParameterType string field, not the
                            // BuiltInParameterType enum, which is checked separately further down.
                            if (this.ParameterType != pd.ParameterType)
                            {
                                isEqual = false;
                            }
                            if (isEqual)
                            {
                                if (this.BuiltInParam != pd.BuiltInParam)
                                {
                                    isEqual = false;
                                }
                                if (isEqual)
                                {
                                    if (this.BuiltInParameterType != pd.BuiltInParameterType)
                                    {
                                        isEqual = false;
                                    }
                                    if (isEqual)
                                    {
                                        if (this.ParameterIsInstance != pd.ParameterIsInstance)
                                        {
                                            isEqual = false;
                                        }
                                        if (isEqual)
                                        {
                                            if (this.isShared != pd.isShared)
                                            {
                                                isEqual = false;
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
                    // Any exception thrown while comparing counts as not equal.
                    isEqual = false;
                }
            }
            else
            {
                isEqual = false;
            }
            return isEqual;
        }

        /// <summary>
        /// Duplicate test used by AddIfNotContains and CollectCommonParameters: storage type,
        /// ParameterType text, instance flag, shared flag and then the exact name. Unlike Equals it
        /// includes the name but ignores IsFamilyParameter, BuiltInParam and BuiltInParameterType.
        /// Null returns false.
        /// </summary>
        public bool isEqual(ParameterData other)
        {
            bool isEqual = true;
            if (other != null)
            {
                try
                {
                    if (this.BuiltInStorageType != other.BuiltInStorageType)
                    {
                        isEqual = false;
                    }
                    if (isEqual)
                    {
                        if (this.ParameterType != other.ParameterType)
                        {
                            isEqual = false;
                        }
                        if (isEqual)
                        {
                            if (this.ParameterIsInstance != other.ParameterIsInstance)
                            {
                                isEqual = false;
                            }
                            if (isEqual)
                            {
                                if (this.isShared != other.isShared)
                                {
                                    isEqual = false;
                                }
                                // The name is compared last and exactly, including case, so
                                // "Width" and "width" are different parameters.
                                if (isEqual && this.ParameterName != other.ParameterName)
                                {
                                    isEqual = false;
                                }
                            }
                        }
                    }
                }
                catch
                {
                    isEqual = false;
                }
            }
            else
            {
                isEqual = false;
            }
            return isEqual;
        }

        /// <summary>
        /// Same test as the ParameterData overload, mapped onto ParameterInfo: StorageType,
        /// ParameterType, Instance, IsShared and Name.
        /// </summary>
        public bool isEqual(ParameterInfo other)
        {
            bool isEqual = true;
            if (other != null)
            {
                try
                {
                    if (this.BuiltInStorageType != other.StorageType)
                    {
                        isEqual = false;
                    }
                    if (isEqual)
                    {
                        // Here the enum BuiltInParameterType is compared with
                        // ParameterInfo.ParameterType, whereas the ParameterData overload compares
                        // the ParameterType string.
                        if (this.BuiltInParameterType != other.ParameterType)
                        {
                            isEqual = false;
                        }
                        if (isEqual)
                        {
                            if (this.ParameterIsInstance != other.Instance)
                            {
                                isEqual = false;
                            }
                            if (isEqual)
                            {
                                if (this.isShared != other.IsShared)
                                {
                                    isEqual = false;
                                }
                                if (isEqual && this.ParameterName != other.Name)
                                {
                                    isEqual = false;
                                }
                            }
                        }
                    }
                }
                catch
                {
                    isEqual = false;
                }
            }
            else
            {
                isEqual = false;
            }
            return isEqual;
        }

        /// <summary>
        /// Compares the stored data with a live Parameter on built-in id, parameter type, group,
        /// shared flag and instance flag. Each difference sets the matching ref flag and the
        /// matching flag on parameter.comparisionResult. The ref flags are only ever set to true,
        /// never reset, so a caller that passes the same variables for many parameters gets an OR
        /// over all of them and must start them at false. Each check has its own try, so one
        /// failing check does not skip the others.
        /// </summary>
        internal static void ComparaParameterToParameterData(ref bool differenceParameterGroup, ref bool differenceBuiltInParam,
            ref bool differenceParameterType, ref bool differenceParameterInstance, ref bool differenceParameterIsShared, Parameter p, ParameterData parameter, bool omitInstanceCheck = false)
        {
            if (parameter != null && p != null)
            {
                try
                {
                    // The cast to InternalDefinition throws if the definition is some other kind;
                    // the catch then skips only this check.
                    if (parameter.BuiltInParam != ((InternalDefinition)p.Definition).BuiltInParameter)
                    {
                        differenceBuiltInParam = true;
                        if (parameter.comparisionResult == null)
                            parameter.comparisionResult = new FamilyComparisionResult();
                        if (differenceBuiltInParam)
                            parameter.comparisionResult.differentBuiltInParameter = true;
                    }
                }
                catch
                {
                }
                try
                {
                    if (parameter.BuiltInParameterType != p.Definition.ParameterType)
                    {
                        differenceParameterType = true;
                        if (parameter.comparisionResult == null)
                            parameter.comparisionResult = new FamilyComparisionResult();
                        if (differenceParameterType)
                            parameter.comparisionResult.differentParameterType = true;
                    }
                }
                catch
                {
                }
                try
                {
                    if (parameter.BuiltInParamGroup != p.Definition.ParameterGroup)
                    {
                        differenceParameterGroup = true;
                        if (parameter.comparisionResult == null)
                            parameter.comparisionResult = new FamilyComparisionResult();
                        if (differenceParameterGroup)
                            parameter.comparisionResult.differentParameterGroup = true;
                    }
                }
                catch
                {
                }
                try
                {
                    if (p.IsShared != parameter.isShared)
                    {
                        differenceParameterIsShared = true;
                        if (parameter.comparisionResult == null)
                            parameter.comparisionResult = new FamilyComparisionResult();
                        if (differenceParameterIsShared)
                            parameter.comparisionResult.differentIsShared = true;
                    }
                }
                catch
                {
                }
                try
                {
                    // This check does not look at the live parameter: any stored instance
                    // parameter is flagged as different unless omitInstanceCheck is true.
                    if (!omitInstanceCheck && parameter.ParameterIsInstance)
                    {
                        differenceParameterInstance = true;
                        if (parameter.comparisionResult == null)
                            parameter.comparisionResult = new FamilyComparisionResult();
                        if (differenceParameterInstance)
                            parameter.comparisionResult.differentIsInstance = true;
                    }
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Same five checks as the ref overload, but the results go only to
        /// parameter.comparisionResult, with no flags returned to the caller.
        /// </summary>
        internal static void ComparaParameterToParameterData(Parameter p, ParameterData parameter, bool omitInstanceCheck = false)
        {
            if (parameter != null && p != null)
            {
                try
                {
                    if (parameter.BuiltInParam != ((InternalDefinition)p.Definition).BuiltInParameter)
                    {
                        if (parameter.comparisionResult == null)
                            parameter.comparisionResult = new FamilyComparisionResult();
                        parameter.comparisionResult.differentBuiltInParameter = true;
                    }
                }
                catch
                {
                }
                try
                {
                    if (parameter.BuiltInParameterType != p.Definition.ParameterType)
                    {
                        if (parameter.comparisionResult == null)
                            parameter.comparisionResult = new FamilyComparisionResult();
                        parameter.comparisionResult.differentParameterType = true;
                    }
                }
                catch
                {
                }
                try
                {
                    if (parameter.BuiltInParamGroup != p.Definition.ParameterGroup)
                    {
                        if (parameter.comparisionResult == null)
                            parameter.comparisionResult = new FamilyComparisionResult();
                        parameter.comparisionResult.differentParameterGroup = true;
                    }
                }
                catch
                {
                }
                try
                {
                    if (p.IsShared != parameter.isShared)
                    {
                        if (parameter.comparisionResult == null)
                            parameter.comparisionResult = new FamilyComparisionResult();
                        parameter.comparisionResult.differentIsShared = true;
                    }
                }
                catch
                {
                }
                try
                {
                    if (!omitInstanceCheck && parameter.ParameterIsInstance)
                    {
                        if (parameter.comparisionResult == null)
                            parameter.comparisionResult = new FamilyComparisionResult();
                        parameter.comparisionResult.differentIsInstance = true;
                    }
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Returns null, not an empty list, when the input is null or empty. Copies name, group,
        /// parameter type, storage type, instance, shared, GUID and read-only state; value,
        /// formula, unit and built-in id are left unset.
        /// </summary>
        internal static List<RalveDex.ElementExtentions.ParameterInfo> ConvertParameterDataToParameterInfo(List<ParameterData> parametersData)
        {
            if (parametersData != null && parametersData.Count > 0)
            {
                List<RalveDex.ElementExtentions.ParameterInfo> l_parametersInfo = new List<RalveDex.ElementExtentions.ParameterInfo>();
                foreach (ParameterData parameterData in parametersData)
                {
                    RalveDex.ElementExtentions.ParameterInfo parameterInfo = new RalveDex.ElementExtentions.ParameterInfo();
                    parameterInfo.Name = parameterData.ParameterName;
                    parameterInfo.Group = parameterData.ParameterGroup;
                    try { parameterInfo.ParameterType = parameterData.BuiltInParameterType; } catch { }
                    try { parameterInfo.StorageType = parameterData.BuiltInStorageType; } catch { }
                    try { parameterInfo.Instance = parameterData.ParameterIsInstance; } catch { }
                    parameterInfo.IsShared = parameterData.isShared;
                    parameterInfo.SharedGUID = parameterData.Guid;
                    parameterInfo.IsReadOnly = parameterData.isReadOnly;
                    l_parametersInfo.Add(parameterInfo);
                }
                return l_parametersInfo;
            }
            return null;
        }

        /// <summary>
        /// Same null rule as ConvertParameterDataToParameterInfo, but each entry goes through
        /// CreateParameterInfoFromParameterData, so values, formula, display unit and built-in data
        /// are copied as well.
        /// </summary>
        internal static List<RalveDex.ElementExtentions.ParameterInfo> ConvertParameterDataToParameterInfoFull(List<ParameterData> parametersData)
        {
            if (parametersData != null && parametersData.Count > 0)
            {
                List<RalveDex.ElementExtentions.ParameterInfo> l_parametersInfo = new List<RalveDex.ElementExtentions.ParameterInfo>();
                foreach (ParameterData parameterData in parametersData)
                {
                    RalveDex.ElementExtentions.ParameterInfo parameterInfo = CreateParameterInfoFromParameterData(parameterData);
                    if (parameterInfo != null)
                    {
                        l_parametersInfo.Add(parameterInfo);
                    }
                }
                return l_parametersInfo;
            }
            return null;
        }

        /// <summary>
        /// The argument must not be null, because ParameterName is read outside any try. Copies
        /// every definition field plus value text, API value, formula and display unit type into a
        /// new ParameterInfo.
        /// </summary>
        public static RalveDex.ElementExtentions.ParameterInfo CreateParameterInfoFromParameterData(ParameterData p)
        {
            RalveDex.ElementExtentions.ParameterInfo pInfo = new RalveDex.ElementExtentions.ParameterInfo();
            pInfo.Name = p.ParameterName;
            pInfo.Group = p.ParameterGroup;
            try { pInfo.ParameterType = p.BuiltInParameterType; } catch { }
            try { pInfo.StorageType = p.BuiltInStorageType; } catch { }
            try { pInfo.Instance = p.ParameterIsInstance; } catch { }
            pInfo.IsShared = p.isShared;
            pInfo.SharedGUID = p.Guid;
            pInfo.IsReadOnly = p.isReadOnly;
            try { pInfo.BuiltinParam = p.BuiltInParam; } catch { }
            try { pInfo.DisplayUnitType = p.DisplayUnitTypeParameter; } catch { }
            pInfo.IsDeterminedByFormula = p.IsDeterminedByFormula;
            pInfo.Formula = p.Formula;
            try { pInfo.ParameterGroup = p.BuiltInParamGroup; } catch { }
            pInfo.Value = p.ParameterValue;
            pInfo.ApiValueDouble = p.ParameterApiValue;
            return pInfo;
        }

        /// <summary>
        /// Keys map to parameter lists, one list per family. A parameter counts as common when
        /// every other key with a non-empty list holds an isEqual match for it. Example: {"A":
        /// [Width, Height], "B": [Width]} gives [Width], because Height is missing from B. Matches
        /// are added through AddIfNotContains, so each name and definition appears once, taken from
        /// the first key in enumeration order. An exception ends the scan and returns what was
        /// gathered so far.
        /// </summary>
        internal static List<ParameterData> CollectCommonParameters(Dictionary<string, List<ParameterData>> familyParametersDic)
        {
            List<ParameterData> common = new List<ParameterData>();
            try
            {
                if (familyParametersDic != null && familyParametersDic.Count > 0)
                {
                    foreach (KeyValuePair<string, List<ParameterData>> kvpParams in familyParametersDic)
                    {
                        if (kvpParams.Value != null && kvpParams.Value.Count > 0)
                        {
                            foreach (ParameterData p in kvpParams.Value)
                            {
                                if (p != null)
                                {
                                    bool commonParameter = true;
                                    foreach (KeyValuePair<string, List<ParameterData>> kvpParamsBis in familyParametersDic)
                                    {
                                        // The parameter's own family is skipped, otherwise it
                                        // would always match itself.
                                        if (kvpParamsBis.Key != kvpParams.Key)
                                        {
                                            // A family with a null or empty list does not veto
                                            // anything, so with only one populated family all of
                                            // its parameters count as common.
                                            if (kvpParamsBis.Value != null && kvpParamsBis.Value.Count > 0)
                                            {
                                                ParameterData foundP = kvpParamsBis.Value.Where(other => other.isEqual(p)).FirstOrDefault();
                                                if (foundP == null)
                                                {
                                                    commonParameter = false;
                                                    break;
                                                }
                                            }
                                        }
                                    }
                                    if (commonParameter)
                                    {
                                        // Without this step the same parameter would be added once
                                        // for each family that holds it.
                                        ParameterData.AddIfNotContains(p, common);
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
            return common;
        }

        /// <summary>
        /// Appends parameterData to the list unless an entry already matches it by isEqual (name,
        /// storage type, ParameterType text, instance and shared flags). A null parameterData is
        /// ignored and any exception is swallowed.
        /// </summary>
        internal static void AddIfNotContains(ParameterData parameterData, List<ParameterData> parametersDataList)
        {
            try
            {
                if (parameterData != null)
                {

                    if (parametersDataList == null)
                    {
                        parametersDataList = new List<ParameterData>();
                        parametersDataList.Add(parameterData);
                    }
                    else
                    {
                        bool canAdd = true;
                        foreach (ParameterData pd in parametersDataList)
                        {
                            if (pd.isEqual(parameterData))
                            {
                                canAdd = false;
                            }
                        }
                        if (canAdd)
                        {
                            parametersDataList.Add(parameterData);
                        }
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Returns an empty string when the document or data is null, or when formatting throws,
        /// for example on a null ParameterValue. For a known unit type that is not custom, the API
        /// value is formatted through MyUnit.ConvertFromApiToVisibleStringValue using the document;
        /// otherwise, or when that call clears its out flag, the stored value text is returned
        /// trimmed.
        /// </summary>
        internal static string GetParameterValueStringByProject(ParameterData parameterData, Document document, bool addUnitSymbol = true)
        {
            string valueWithUnit = string.Empty;
            if (document != null && parameterData != null)
            {
                try
                {
                    // UT_Undefined and UT_Custom carry no unit that can be applied to the number,
                    // so the text saved with the parameter is used as it is.
                    if (parameterData.UnitTypeByDisplayUnitType != UnitType.UT_Undefined && parameterData.UnitTypeByDisplayUnitType != UnitType.UT_Custom)
                    {
                        bool addSpecAsString = true;
                        string value = RalveDex.Revit.UnitUtilities.MyUnit.ConvertFromApiToVisibleStringValue(parameterData.ParameterApiValue, document, parameterData.UnitTypeByDisplayUnitType, out addSpecAsString, addUnitSymbol, null);
                        // The out flag decides whether the formatted text is used; if it is false,
                        // the formatted value is dropped.
                        if (addSpecAsString)
                        {
                            valueWithUnit = value;
                        }
                        else
                        {
                            valueWithUnit = parameterData.ParameterValue.Trim();
                        }
                    }
                    else
                    {
                        // For example DUT_UNDEFINED maps to a unit type that fails the test above,
                        // so " 12 " comes back as "12".
                        valueWithUnit = parameterData.ParameterValue.Trim();
                    }

                }
                catch { }
            }
            return valueWithUnit;
        }

    }
    
    /// <summary>
    /// Flags on a ParameterData or oType showing where it differed from what it was compared with.
    /// ComparaParameterToParameterData sets differentBuiltInParameter, differentParameterType,
    /// differentParameterGroup, differentIsShared and differentIsInstance.
    /// </summary>
    public class FamilyComparisionResult
    {
        public bool differentTypeParameterValue;
        public bool differentParameterType;
        public bool differentParameterGroup;
        public bool differentIsInstance;
        public bool differentIsShared;
        public bool differentBuiltInParameter;
        public bool differentParameterNotFound;
        public bool differentSymbolCount;
        public bool typeNotFound;
    }
}
