/*
 * Plain data holder pairing a Revit built-in parameter with its parameter group, parameter type,
 * display unit, shared flag and GUID, plus text forms of the group, units and type. The
 * parameterless constructor leaves the enum fields at INVALID or DUT_UNDEFINED,
 * BuiltInParameterType at its default value and the strings empty.
 */
using System;
using Autodesk.Revit.DB;

namespace RalveDex.Revit.SmartBrowser.ParameterUtils
{
    public class BuiltInData
    {
        #region Properties
        public BuiltInParameter BuiltInParam = BuiltInParameter.INVALID;
        public ParameterType BuiltInParameterType;
        public BuiltInParameterGroup BuiltInParamGroup = BuiltInParameterGroup.INVALID;
        public DisplayUnitType DisplayUnitTypeParameter = DisplayUnitType.DUT_UNDEFINED;
        public Boolean isShared;
        public String Guid = String.Empty;
        public String ParameterGroup = String.Empty;
        public String ParameterUnits = String.Empty;
        public String ParameterType = String.Empty;
        #endregion

        #region Constructors
        public BuiltInData() { }

        /// <summary>
        /// The arguments run parameter, group, type, unit, so the group comes before the type,
        /// unlike the field order. Every value, null included, is stored as given.
        /// </summary>
        public BuiltInData(BuiltInParameter builtInParam, BuiltInParameterGroup builtInParamGroup, ParameterType builtInParameterType, DisplayUnitType displayUnitTypeParameter, Boolean isShared, String guid, String parameterGroup, String parameterUnits, String parameterType)
        {
            BuiltInParam = builtInParam;
            BuiltInParameterType = builtInParameterType;
            BuiltInParamGroup = builtInParamGroup;
            DisplayUnitTypeParameter = displayUnitTypeParameter;
            this.isShared = isShared;
            Guid = guid;
            ParameterGroup = parameterGroup;
            ParameterUnits = parameterUnits;
            ParameterType = parameterType;
        }
        #endregion
    }
}
