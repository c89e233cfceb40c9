using System.Collections.Generic;

namespace RalveDex.Revit.SmartBrowser.ModifyManager
{
    /// <summary>What a modification job does to a family, type or parameter.</summary>
    public enum ActionStatus
    {
        NONE, NA, ChangeValue, AddFormula, DeleteFormula, CreateShared, CreateFamilyParameter, ReplaceWithShared,
        ReplaceWithFamily, RenameParameter, DeleteParameter, AddType, RenameType, DeleteType, RenameFamily, DeleteFamily,
    }

    /// <summary>The pending change of a family or type in a job.</summary>
    public partial class FamilyAndTypeInfo
    {
        public ActionStatus action = ActionStatus.NONE;
        public List<string> OldFamilyName;
        public List<string> OldTypeName;
        public bool ChangeCategory;
    }

    /// <summary>The pending change of a parameter in a job.</summary>
    public partial class ParamInfoForModifyState
    {
        public ActionStatus parameterStatus = ActionStatus.NONE;
        public bool changedValue;
        public bool modified;
        public bool newParameter;
        public bool missingParam;
        public bool renamedParameter;
        public bool replaceParam;
        public bool lockParameter;
        public bool lockParameterValue;
        public List<string> oldParameterName;
        public string sharedParameterFile;
        public SharedParametersSettings sharedParametersSettings;
    }
}
