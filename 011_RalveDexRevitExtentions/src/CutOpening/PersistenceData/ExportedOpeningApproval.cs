/*
 * Holds the approval and decline state of an exported opening as XML-serializable properties, and
 * writes approval values from a list of parameter descriptions onto a Revit element. The static
 * constructor fills ApprovalParameterNames with the nine global opening parameter names, in the
 * same order as the instance properties are declared. AssignApprovalParameters looks each
 * parameter up on the element and sets Yes/No parameters from a parsed boolean and Text parameters
 * from the raw string.
 */
using System;
using System.Collections.Generic;
using RalveDex.Revit.Extentions.Common.Openings;
using RalveDex.ElementExtentions;
using RalveDex.ElementUtils;
using Autodesk.Revit.DB;

namespace RalveDex.Revit.Extentions.CutOpening.PersistenceData
{
    public class ExportedOpeningApproval
    {
       

        [System.Xml.Serialization.XmlIgnore()]
        public static List<string> ApprovalParameterNames;

        public bool Approved
        {
            get;
            set;
        }

        public string Approved_by
        {
            get;
            set;
        }

        public string Approval_Comment
        {
            get;
            set;
        }



        public bool Approval_Comment_Visible
        {
            get;
            set;
        }

        public bool Comments_Visible
        {
            get;
            set;
        }

        public bool Declined
        {
            get;
            set;
        }

        public string Declined_by
        {
            get;
            set;
        }

        public string Decline_Reason
        {
            get;
            set;
        }

        public bool Decline_Reason_Visible
        {
            get;
            set;
        }



        #region static members

        /// <summary>
        /// Each entry is handled independently: a lookup or set that throws skips only that entry,
        /// and parameters of any type other than Yes/No or Text are left untouched.
        /// </summary>
        internal static void AssignApprovalParameters(Element oElement, List<ParameterInfo> approvalParams, string startsWithSymbol = "##")
        {
            foreach (ParameterInfo approvalParam in approvalParams)
            {
                string originPiName = approvalParam.Name;
                try
                {
                    Parameter oParam = ParameterInfo.GetParameter(oElement, approvalParam);
                    // When the name as given is not found, a name starting with the marker is
                    // retried with its first two characters removed and the rest trimmed. With the
                    // default "##", "## Approved" is retried as "Approved".
                    if (oParam == null)
                    {
                        if (approvalParam.Name.StartsWith(startsWithSymbol))
                        {
                            approvalParam.Name = approvalParam.Name.Substring(2).Trim();
                            oParam = ParameterInfo.GetParameter(oElement, approvalParam);
                        }
                    }
                    if (oParam != null)
                    {
                        if (oParam.Definition.ParameterType == ParameterType.YesNo)
                        {
                            bool boolValue = false;
                            // bool.TryParse accepts "True" or "false" in any letter case; a value
                            // such as "yes" or "1" fails to parse and the parameter keeps its
                            // current value.
                            if (bool.TryParse(approvalParam.Value, out boolValue))
                            {
                                // Revit stores Yes/No parameters as integers, so true is written
                                // as 1 and false as 0.
                                oParam.Set((boolValue) ? 1 : 0);
                            }
                        }
                        else if (oParam.Definition.ParameterType == ParameterType.Text)
                        {
                            oParam.Set(approvalParam.Value);
                        }
                    }
                }
                catch { }
                // The original name is restored after the catch, so the caller's ParameterInfo
                // objects come back unchanged even when the stripped-name retry was used or an
                // exception occurred.
                approvalParam.Name = originPiName;
            }
        }
        #endregion
        static ExportedOpeningApproval()
        {
            ApprovalParameterNames = new List<string>
            {
                GlobalParametersOpenings.ParameterName_Approved,
                GlobalParametersOpenings.ParameterName_Approved_by,
                GlobalParametersOpenings.ParameterName_Approval_Comment,
                GlobalParametersOpenings.ParameterName_Approval_Comment_Visible,
                GlobalParametersOpenings.ParameterName_Comments_Visible,
                GlobalParametersOpenings.ParameterName_Declined,
                GlobalParametersOpenings.ParameterName_Declined_by,
                GlobalParametersOpenings.ParameterName_Decline_Reason,
                GlobalParametersOpenings.ParameterName_Decline_Reason_Visible
            };
        }
    }

}
