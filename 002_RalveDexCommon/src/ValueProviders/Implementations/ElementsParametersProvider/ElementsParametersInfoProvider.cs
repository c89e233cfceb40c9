/*
 * Gathers a de-duplicated list of parameter descriptions from a set of Revit elements. Provide
 * keeps one element per key from the injected key provider. It also adds the first element in an
 * assembly and the first element in a group. For each of these it collects instance, then type,
 * then family parameters. CollectParameters turns every parameter into a ParamInfo through
 * ConstructParamInfo. Each entry gets a getter/setter from the injected factory and a lookup
 * provider from GetParameterProvider. An entry whose composite key is already in the result is
 * dropped, so earlier elements and earlier sources win.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using RalveDex.Common.ValueProviders.Implementations.Parameters;
using RalveDex.Common.ValueProviders.Interfaces;
using RalveDex.Repository.Data.Factory.Interfaces;
using RalveDex.Revit.UnitUtilities;
using RalveDex.Utilities;

namespace RalveDex.Common.ValueProviders.Implementations.ElementsParametersProvider
{
	/// <summary>
	/// Each shared variant sits directly after its base value; ConstructParamInfo depends on this
	/// order when it adds one for shared parameters, e.g. Type becomes TypeShared.
	/// </summary>
	public enum ParameterSource
	{
		NotDefined,
		Instance,
		InstanceShared,
		Type,
		TypeShared,
		Family,
		FamilyShared
	}

	public class ElementsParametersInfoProvider : IValueProvider<List<Element>, List<ParamInfo>>
	{
		IValueProvider<Element, string> _elementGuidProvider;
		IFactory<IValueGeterAndSetter<Element, object>, Parameter> _parameterValueProviderFactory;
		public ElementsParametersInfoProvider(IValueProvider<Element, string> elementGuidProvider,
			IFactory<IValueGeterAndSetter<Element, object>, Parameter> parameterValueProviderFactory)
		{
			_elementGuidProvider = elementGuidProvider;
			_parameterValueProviderFactory = parameterValueProviderFactory;
		}
		public List<ParamInfo> Provide(List<Element> elements)
		{
			var paramInfos = new List<ParamInfo>();
			var distinctCategoryManufacturerList =
				elements?.DistinctBy(x => _elementGuidProvider.Provide(x))?.ToList();
			// These two elements may already be among the representatives; processing one twice is
			// harmless because entries are filtered by key below.
			var firstAssemblyInstance = elements?.Find(x => x.AssemblyInstanceId != ElementId.InvalidElementId);
			var firstGroups = elements?.Find(x => x.GroupId != ElementId.InvalidElementId);
			if (firstAssemblyInstance != null) distinctCategoryManufacturerList?.Add(firstAssemblyInstance);
			if (firstGroups != null) distinctCategoryManufacturerList?.Add(firstGroups);
			if (!distinctCategoryManufacturerList.IsNullOrEmptyIList())
				foreach (var element in distinctCategoryManufacturerList)
				{
					if (element == null) continue;

					var instanceParameters = CollectParameters(element, ParameterSource.Instance);

					// FindAll runs before AddRange, so an entry is added only if no earlier
					// element or source produced the same key.
					if (!instanceParameters.IsNullOrEmptyIList())
						paramInfos.AddRange(instanceParameters
							.FindAll(pI => paramInfos.All(x => x.Guid != pI.Guid)));

					var typeElement = element.Document.GetElement(element.GetTypeId());
					if (typeElement != null)
					{
						var typeParameters = CollectParameters(typeElement, ParameterSource.Type);
						if (!typeParameters.IsNullOrEmptyIList())
							paramInfos.AddRange(typeParameters
								.FindAll(pI => paramInfos.All(x => x.Guid != pI.Guid)));
					}

					// Only family instances have a family, so other elements skip this step.
					var family = (element as FamilyInstance)?.Symbol?.Family;
					if (family != null)
					{
						var familyParameters = CollectParameters(family, ParameterSource.Family);
						if (!familyParameters.IsNullOrEmptyIList())
							paramInfos.AddRange(familyParameters
								.FindAll(pI => paramInfos.All(x => x.Guid != pI.Guid)));
					}
				}

			return paramInfos;
		}

		List<ParamInfo> CollectParameters(Element e, ParameterSource source)
		{
			var paramInfos = new List<ParamInfo>();
			if (e != null)
				foreach (Parameter p in e.Parameters)
				{
					var pI = ConstructParamInfo(p, source);
					// A parameter whose info could not be built is skipped, as is a later
					// parameter on the same element with a repeated key.
					if (pI != null && paramInfos.All(x => x.Guid != pI.Guid))
					{
						// The getter/setter receives a provider that finds the matching parameter
						// again on another element, chosen by source and built-in id.
						pI.ParameterProvider = _parameterValueProviderFactory.Construct(p);
						pI.ParameterProvider.ParameterProvider = GetParameterProvider(p, pI.Source, pI.BiP);
						paramInfos.Add(pI);
					}
				}

			return paramInfos;
		}

		ParamInfo ConstructParamInfo(Parameter p, ParameterSource parameterSource)
		{
			ParamInfo res = null;
			try
			{
				// Example: a shared parameter read as Instance is stored as InstanceShared.
				parameterSource = p.IsShared ? parameterSource + 1 : parameterSource;
				var biP = GetBuiltInParameterEnum(p);
				res = new ParamInfo
				{
					P = p,
					Name = p.Definition.Name,
					Source = parameterSource,
					Guid = ConstructParameterGuid(p, parameterSource, biP),
					BiP = biP
				};
				// Units are optional: if reading them throws, the entry is still returned with
				// undefined units, and display units are read only for types MyUnit accepts.
				try
				{
					res.UT = p.Definition.UnitType;
					if (MyUnit.IsValidUnitType(p.Definition.UnitType)) res.DUT = p.DisplayUnitType;
				}
				catch { }
			}
			catch
			{
				// Any failure while building the core fields drops the parameter entirely.
				res = null;
			}

			return res;
		}

		public static BuiltInParameter GetBuiltInParameterEnum(Parameter p)
		{
			var bip = BuiltInParameter.INVALID;
			try
			{
				// A non-internal definition passes null, which makes IsEnumDefined throw, so the
				// catch yields INVALID; internal ids outside the enum also stay INVALID.
				if (typeof(BuiltInParameter).IsEnumDefined((p.Definition as InternalDefinition)?.BuiltInParameter))
					bip = (p.Definition as InternalDefinition).BuiltInParameter;
			}
			catch
			{
				bip = BuiltInParameter.INVALID;
			}

			return bip;
		}

		string ConstructParameterGuid(Parameter p, ParameterSource parameterSource, BuiltInParameter bip)
		{
			// Example: a non-shared instance parameter "Width" with no built-in id gives
			// "Width-Instance--1--1", since INVALID is -1.
			var guid = p.IsShared ? p.GUID.ToString() : "-1";
			return $"{p.Definition.Name}-{parameterSource.ToString()}-{guid}-{((int) bip).ToString()}";
		}

		static IValueProvider<Element, Parameter> GetParameterProvider(Parameter p, ParameterSource source,
			BuiltInParameter bip)
		{
			IValueProvider<Element, Parameter> ipro = new EmptyParameterProvider();
			// Built-in parameters are found by id: Type and Family get their own providers, and
			// every other source uses the instance provider.
			if (bip != BuiltInParameter.INVALID)
			{
				if (source == ParameterSource.Type)
					ipro = new ParameterByTypeBuiltInProvider(bip);
				else if (source == ParameterSource.Family)
					ipro = new ParameterByFamilyBuiltInProvider(bip);
				else ipro = new ParameterByBuiltInProvider(bip);
			}
			else if ((source == ParameterSource.Type) || (source == ParameterSource.TypeShared))
			{
				ipro = new ParameterByTypeParameterNameProviderAndSharedOrNot(p.Definition.Name,
					source == ParameterSource.TypeShared);
			}
			else if ((source == ParameterSource.Family) || (source == ParameterSource.FamilyShared))
			{
				ipro = new ParameterByFamilyParameterNameProvider(p.Definition.Name,
					source == ParameterSource.FamilyShared);
			}
			else
			{
				ipro = new ParameterByParameterNameProviderAndSharedOrNot(p.Definition.Name,
					source == ParameterSource.InstanceShared);
			}

			return ipro;
		}
	}
}
