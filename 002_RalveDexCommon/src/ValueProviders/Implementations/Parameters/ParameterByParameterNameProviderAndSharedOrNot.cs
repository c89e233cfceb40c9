using System.Linq;
using Autodesk.Revit.DB;
using RalveDex.Common.ValueProviders.Interfaces;

namespace RalveDex.Common.ValueProviders.Implementations.Parameters
{
	/// <summary>
	/// The first parameter of the element with the given name that is shared, or not, as asked.
	/// </summary>
	public class ParameterByParameterNameProviderAndSharedOrNot : IValueProvider<Element, Parameter>
	{
		readonly string _name;
		readonly bool _shared;

		public ParameterByParameterNameProviderAndSharedOrNot(string name, bool shared)
		{
			_name = name;
			_shared = shared;
		}

		public virtual Parameter Provide(Element item) =>
			item?.GetParameters(_name).FirstOrDefault(p => p.IsShared == _shared);
	}

	/// <summary>
	/// The named parameter of the element's type.
	/// </summary>
	public class ParameterByTypeParameterNameProviderAndSharedOrNot : ParameterByParameterNameProviderAndSharedOrNot
	{
		public ParameterByTypeParameterNameProviderAndSharedOrNot(string name, bool shared) : base(name, shared) { }

		public override Parameter Provide(Element item) => base.Provide(ElementOwners.TypeOf(item));
	}

	/// <summary>
	/// The named parameter of the family of a family instance.
	/// </summary>
	public class ParameterByFamilyParameterNameProvider : ParameterByParameterNameProviderAndSharedOrNot
	{
		public ParameterByFamilyParameterNameProvider(string name, bool shared) : base(name, shared) { }

		public override Parameter Provide(Element item) => base.Provide(ElementOwners.FamilyOf(item));
	}
}
