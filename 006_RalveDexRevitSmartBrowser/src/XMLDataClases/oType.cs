/*
 * Models one family type for XML: its name, its ParameterData list and an optional status element.
 * The static helpers work across a list of types: GetAllParametersFromFamilyTypes keeps the
 * parameters that every type has, checking each one with CheckIfParameterIsInAllFamilyTypes and
 * removing repeats through ParameterData.AddIfNotContains. CorrectNameByAddingNumber adds a
 * numeric suffix to a name until no type in the list uses it.
 */
using System;
using System.Linq;
using System.Xml.Serialization;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using RalveDex.Revit.SmartBrowser.ModifyManager;

namespace RalveDex.Revit.SmartBrowser.XMLDataClases
{
    /// <summary>
    /// XML form of one family type; the Name, Parameters and TypeStatus properties wrap the private
    /// fields below.
    /// </summary>
    public class oType
    {
        private FamilyAndTypeInfo typeStatus;
        private List<ParameterData> parameters;
        /// <summary>
        /// Comparison flags for this type, null until a comparison fills it in.
        /// </summary>
        public FamilyComparisionResult comparisionResult;

        private string typeName = string.Empty;
        [XmlElement(ElementName = "Name")]       
        public string TypeName
        {
            get { return typeName; }
            set { typeName = value; }
        }

        [XmlElement(ElementName = "Parameters")]
        public List<ParameterData> Parameters
        {
            get { return parameters; }
            set { parameters = value; }
        }

        [XmlElement(ElementName = "TypeStatus", IsNullable = true)]
        public FamilyAndTypeInfo TypeStatus
        {
            get { return typeStatus; }
            set { typeStatus = value; }
        }

        /// <summary>
        /// Uses XmlSerializer's "Specified" convention, so the TypeStatus element is left out
        /// whenever TypeStatus is null.
        /// </summary>
        [XmlIgnore]
        public bool TypeStatusSpecified
        {
            get
            {
                return this.TypeStatus != null;
            }
        }

        public oType()
        {
        }

        /// <summary>
        /// Kept in memory only and never written to XML.
        /// </summary>
        [XmlIgnore]
        public string FamilyPath { get; set; }
        
        /// <summary>
        /// Collects parameters present in every type. With checkIfNotEmpty they must also have
        /// non-blank values in every type, including the one being scanned. Each type's Parameters
        /// list is replaced by a copy sorted by name as a side effect. Presence is tested with
        /// Equals, which ignores names, while repeats are removed with isEqual, which checks names.
        /// An exception returns the list gathered so far.
        /// </summary>
        internal static List<ParameterData> GetAllParametersFromFamilyTypes(List<oType> types, bool checkIfNotEmpty = true)
        {
            List<ParameterData> common = new List<ParameterData>();
            try
            {
                if (types != null && types.Count > 0)
                {
                    foreach (oType fType in types)
                    {
                        if (fType.Parameters != null && fType.Parameters.Count > 0)
                        {
                            // Sorting before the scan makes the result list come out in name order
                            // within each type.
                            fType.Parameters = fType.parameters.OrderBy(x => x.ParameterName).ToList();
                            foreach (ParameterData parameterData in fType.parameters)
                            {
                                if (CheckIfParameterIsInAllFamilyTypes(types, parameterData, checkIfNotEmpty))
                                {
                                    if (!checkIfNotEmpty || (checkIfNotEmpty && !string.IsNullOrWhiteSpace(parameterData.ParameterValue)))
                                    {
                                        ParameterData.AddIfNotContains(parameterData, common);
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
        /// Returns false when the list is null or empty, when any type has no Parameters, or when
        /// any type lacks a parameter that Equals matches. With checkIfNotEmpty it also returns
        /// false when the match in any type has a blank value. Only the first match per type is
        /// looked at.
        /// </summary>
        internal static bool CheckIfParameterIsInAllFamilyTypes(List<oType> types, ParameterData parameterData, bool checkIfNotEmpty)
        {
            bool includeParameter = true;
            try
            {
                if (types != null && types.Count > 0)
                {
                    foreach (oType oType in types)
                    {
                        ParameterData findParameter = oType.Parameters == null ? null : oType.Parameters.Where(p => p.Equals(parameterData)).FirstOrDefault();
                        if (findParameter == null)
                        {
                            includeParameter = false;
                            break;
                        }
                        else if (findParameter != null && checkIfNotEmpty && string.IsNullOrWhiteSpace(findParameter.ParameterValue))
                        {
                            includeParameter = false;
                            break;
                        }
                    }
                }
                else
                {
                    includeParameter = false;
                }
            }
            catch 
            {
            }
            return includeParameter;
        }

        /// <summary>
        /// Leaves name as it is when no type uses it; otherwise it tries the original name plus "
        /// (1)", " (2)" and so on until a free one is found. Example: with types "Door" and "Door
        /// (1)", "Door" becomes "Door (2)". The suffix always goes on the original name, not on the
        /// last candidate, and types must not be null.
        /// </summary>
        internal static void CorrectNameByAddingNumber(ref string name, List<oType> types)
        {
            int num = 1;
            bool flag = true;
            string _name = name;
            while (flag)
            {
                bool flag2 = true;
                foreach (oType oType in types)
                {
                    if (oType.TypeName == name)
                    {
                        flag2 = false;
                        break;
                    }
                }
                if (flag2)
                {
                    flag = false;
                }
                else
                {
                    // Built from _name, the value saved before the loop, so suffixes never stack
                    // up like "Door (1) (2)".
                    name = _name + " (" + num.ToString() + ")";
                    num++;
                }
            }
        }
    }
}
