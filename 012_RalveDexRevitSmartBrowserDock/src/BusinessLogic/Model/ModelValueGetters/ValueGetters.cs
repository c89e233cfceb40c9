using System;
using System.Collections.Generic;
using System.Linq;
using RalveDex.Repository.Data.Factory.Interfaces;
using RalveDex.Revit.SmartBrowserDock.BusinessLogic.Model.Data;

namespace RalveDex.Revit.SmartBrowserDock.BusinessLogic.Model.ModelValueGetters
{
    /// <summary>
    /// One value read from the item.
    /// </summary>
    public class ValueGetter<T> : IManyFactory<object, T>
    {
        private readonly Func<T, object> _getValue;

        public ValueGetter(Func<T, object> getValue)
        {
            _getValue = getValue;
        }

        public IEnumerable<object> Construct(T item)
        {
            yield return _getValue(item);
        }
    }

    /// <summary>
    /// The values of every type of the family.
    /// </summary>
    public class FamilyTypeValuesGetter : IManyFactory<object, FamilyModel>
    {
        private readonly IManyFactory<object, FamilyTypeModel> _typeValuesGetter;

        public FamilyTypeValuesGetter(IManyFactory<object, FamilyTypeModel> typeValuesGetter)
        {
            _typeValuesGetter = typeValuesGetter;
        }

        public IEnumerable<object> Construct(FamilyModel family)
        {
            return family.Types.SelectMany(t => _typeValuesGetter.Construct(t));
        }
    }

    /// <summary>
    /// The values of the type's parameters of that name (case ignored).
    /// </summary>
    public class TypeParameterValueGetter : IManyFactory<object, FamilyTypeModel>
    {
        public TypeParameterValueGetter(string parameterName)
        {
            ParameterName = parameterName;
        }

        public string ParameterName { get; }

        public IEnumerable<object> Construct(FamilyTypeModel type)
        {
            return type.Parameters
                .Where(p => string.Equals(p.ParameterName, ParameterName, StringComparison.InvariantCultureIgnoreCase))
                .Select(p => p.Value);
        }
    }

    /// <summary>
    /// The values of one named parameter over every type of the family.
    /// </summary>
    public class FamilyTypeParameterValueGetter : FamilyTypeValuesGetter
    {
        public FamilyTypeParameterValueGetter(TypeParameterValueGetter typeParameterValueGetter, string parameterName) : base(typeParameterValueGetter)
        {
            ParameterName = parameterName;
        }

        public string ParameterName { get; }
    }

    /// <summary>
    /// One value from each parameter of each type of the family.
    /// </summary>
    public class FamilyTypeParameterValuesGetter : IManyFactory<object, FamilyModel>
    {
        private readonly Func<ParameterModel, object> _getValue;

        public FamilyTypeParameterValuesGetter(Func<ParameterModel, object> getValue)
        {
            _getValue = getValue;
        }

        public IEnumerable<object> Construct(FamilyModel family)
        {
            return family.Types.SelectMany(t => t.Parameters).Select(_getValue);
        }
    }
}
