// Stand-in for the host program's API (Autodesk.Revit.DB): replacing a family parameter with a shared
// one and back, and locking the dimension-driving parameters (lengths and angles) of mass and curtain
// panel families.
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public partial class FamilyManager
    {
        readonly HashSet<FamilyParameter> _locked = new HashSet<FamilyParameter>();

        bool IsMassOrPanel()
        {
            var category = _doc.OwnerFamily?.FamilyCategory?.Id;
            return category == new ElementId(BuiltInCategory.OST_Mass) || category == new ElementId(BuiltInCategory.OST_CurtainWallPanels);
        }

        public bool IsParameterLockable(FamilyParameter parameter) =>
            IsMassOrPanel() && (parameter.Definition.ParameterType == ParameterType.Length || parameter.Definition.ParameterType == ParameterType.Angle);

        /// <summary>
        /// A null parameter gives false here, where Revit throws ArgumentNullException.
        /// </summary>
        public bool IsParameterLocked(FamilyParameter parameter)
        {
            if (!IsMassOrPanel()) throw new Exceptions.InvalidOperationException("The family is not a conceptual mass or curtain panel family.");
            return _locked.Contains(parameter);
        }

        public void SetParameterLocked(FamilyParameter parameter, bool locked)
        {
            CheckModifiable();
            if (!IsMassOrPanel()) throw new Exceptions.InvalidOperationException("The family is not a conceptual mass or curtain panel family.");
            if (!IsParameterLockable(parameter)) throw new Exceptions.ArgumentException("The parameter is not lockable.");
            if (locked) _locked.Add(parameter);
            else _locked.Remove(parameter);
        }

        /// <summary>Replaces a family parameter with the shared one; values and formula go over to it.</summary>
        public FamilyParameter ReplaceParameter(FamilyParameter currentParameter, ExternalDefinition familyDefinition, BuiltInParameterGroup parameterGroup, bool isInstance)
        {
            if (_parameters.Any(p => p != currentParameter && p.Definition.Name == familyDefinition.Name)) throw new Exceptions.ArgumentException("A parameter named " + familyDefinition.Name + " already exists.");
            familyDefinition.ParameterGroup = parameterGroup;
            return Replace(currentParameter, familyDefinition, isInstance);
        }

        /// <summary>Replaces a shared parameter with a new family parameter of that name; values and formula go over to it.</summary>
        public FamilyParameter ReplaceParameter(FamilyParameter currentParameter, string parameterName, BuiltInParameterGroup parameterGroup, bool isInstance)
        {
            if (!currentParameter.IsShared) throw new Exceptions.InvalidOperationException("The parameter is not shared.");
            if (get_Parameter(parameterName) != null) throw new Exceptions.ArgumentException("A parameter named " + parameterName + " already exists.");
            return Replace(currentParameter, new InternalDefinition(parameterName, BuiltInParameter.INVALID, currentParameter.Definition.ParameterType) { ParameterGroup = parameterGroup }, isInstance);
        }

        FamilyParameter Replace(FamilyParameter current, Definition definition, bool isInstance)
        {
            CheckModifiable();
            if ((current.Definition as InternalDefinition)?.BuiltInParameter is BuiltInParameter b && b != BuiltInParameter.INVALID) throw new Exceptions.InvalidOperationException("A built-in parameter cannot be replaced.");
            var replacement = new FamilyParameter(definition, isInstance) { Formula = current.Formula };
            _parameters[_parameters.IndexOf(current)] = replacement;
            foreach (var type in _types.Where(t => t.Values.ContainsKey(current)))
            {
                type.Values[replacement] = type.Values[current];
                type.Values.Remove(current);
            }
            return replacement;
        }
    }
}
