/*
 * Holds ParameterData items in ten public lists whose names give the kind of change: creation as
 * shared or family parameters, formula removal or addition, removal, value change, rename,
 * modification, replacement and locking. The class has no logic, and the parameterless constructor
 * leaves all ten lists null.
 */
using System.Collections.Generic;
using RalveDex.Revit.SmartBrowser.XMLDataClases;

namespace RalveDex.Revit.SmartBrowser.ParameterUtils
{
    public class FamilyParameterData
    {
        #region Properties
        public List<ParameterData> sharedParametersForCreation;
        public List<ParameterData> familyParametersForCreation;
        public List<ParameterData> parametersForFormulaRemove;
        public List<ParameterData> parametersForFormulaAdd;
        public List<ParameterData> parametersForRemove;
        public List<ParameterData> parametersChangedValue;
        public List<ParameterData> parametersForRename;
        public List<ParameterData> parametersForModification;
        public List<ParameterData> parametersForReplace;
        public List<ParameterData> parametersForLock;
        #endregion

        #region Constructors
        public FamilyParameterData() { }

        /// <summary>
        /// Each list is stored by reference, not copied, so the caller and this object share it. In
        /// the arguments, remove, changed value, rename and modification come before the two
        /// formula lists, which differs from the field order.
        /// </summary>
        public FamilyParameterData(List<ParameterData> sharedParametersForCreation, List<ParameterData> familyParametersForCreation, List<ParameterData> parametersForRemove, List<ParameterData> parametersChangedValue, List<ParameterData> parametersForRename, List<ParameterData> parametersForModification, List<ParameterData> parametersForFormulaRemove, List<ParameterData> parametersForFormulaAdd, List<ParameterData> parametersForReplace, List<ParameterData> parametersForLock)
        {
            this.sharedParametersForCreation = sharedParametersForCreation;
            this.familyParametersForCreation = familyParametersForCreation;
            this.parametersForRemove = parametersForRemove;
            this.parametersChangedValue = parametersChangedValue;
            this.parametersForRename = parametersForRename;
            this.parametersForModification = parametersForModification;
            this.parametersForFormulaRemove = parametersForFormulaRemove;
            this.parametersForFormulaAdd = parametersForFormulaAdd;
            this.parametersForReplace = parametersForReplace;
            this.parametersForLock = parametersForLock;
        }
        #endregion
    }
}
