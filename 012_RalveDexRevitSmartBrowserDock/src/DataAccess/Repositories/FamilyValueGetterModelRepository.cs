/*
 * Holds a fixed catalogue of six search-field definitions, each pairing a localized display name
 * with factories that build value getters over families and, for some entries, over family types.
 * The constructor fills a dictionary keyed by each entry's ID once, and both Get overloads only
 * read from it. Lookups by string ID return a Maybe instead of throwing when the key is absent.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using RalveDex.CollectionExtensions;
using RalveDex.Repository.Data.Factory.Interfaces;
using RalveDex.Repository.Repositories.Interfaces;
using RalveDex.Revit.SmartBrowserDock.BusinessLogic.Model.ModelValueGetters;
using RalveDex.Revit.SmartBrowserDock.BusinessLogic.Model.Data;
using RalveDex.Revit.SmartBrowserDock.BusinessLogic.Model.Display;
using RalveDex.Revit.SmartBrowserDock.BusinessLogic.Searching;

namespace RalveDex.Revit.SmartBrowserDock.DataAccess.Repositories
{
    public class FamilyValueGetterModelRepository : IGetRepositoryWithMaybe<FamilyValuesGetterFactory>
    {
        /// <summary>
        /// Filled only in Initialize and never changed afterwards, so both Get overloads see the
        /// same six entries for the lifetime of the repository.
        /// </summary>
        private IDictionary<Guid, FamilyValuesGetterFactory> _familyValueGetterModels;

        public FamilyValueGetterModelRepository()
        {
            Initialize();
        }

        public List<FamilyValuesGetterFactory> Get()
        {
            // ToList builds a new list on each call, so callers can change the returned list
            // without touching the dictionary.
            return this._familyValueGetterModels.Values.ToList();
        }

        public Maybe<FamilyValuesGetterFactory> Get(string id)
        {
            // A string that is not a GUID throws here rather than yielding None, so only
            // well-formed but unknown IDs reach the None branch.
            var guid = Guid.Parse(id);

            if (this._familyValueGetterModels.ContainsKey(guid)) return Maybe<FamilyValuesGetterFactory>.Some(this._familyValueGetterModels[guid]);
            else return Maybe<FamilyValuesGetterFactory>.None();
        }

        private void Initialize ()
        {
            // This single getter instance is shared by the Family Type entry's family-level and
            // type-level factories, so both read the same type Name value.
            var familyTypeNameGetter = new ValueGetter<FamilyTypeModel>(t => t.Name);

            // The factory argument o supplies the parameter name through o.ToString(), so o =
            // "Width" builds getters that read the parameter named "Width". The same instance
            // serves as the inner search of the Parameter Name entry and is also listed on its own
            // at the end.
            var typeIdParamFactory = new FamilyValuesGetterFactory
            {
                Name = Ac.Mui.Localization.GetString("comboBoxItemSearchParameterValue", "Parameter Value"),
                FamilyValueGetterFactory = new Common.Construction.QuickFactory<IManyFactory<object, FamilyModel>, object>(o => new FamilyTypeParameterValueGetter(new TypeParameterValueGetter(o.ToString()), o.ToString())),
                TypeValueGetterFactory = new Common.Construction.QuickFactory<IManyFactory<object, FamilyTypeModel>, object>(o => new TypeParameterValueGetter(o.ToString())),
                Type = FamilyValuesGetterFactory.ValueGetterType.SubGetter
            };
            
            var modelValueGetters = new List<FamilyValuesGetterFactory>
            {
                new FamilyValuesGetterFactory
                {
                    // The factories for the Family Name, Family Type, Parameter Name and Version
                    // entries ignore their argument o. The Price entry ignores it as well and
                    // always reads the fixed parameter name "price".
                    Name = Ac.Mui.Localization.GetString("comboBoxItemSearchFamilyName", "Family Name"),
                    FamilyValueGetterFactory = new Common.Construction.QuickFactory<IManyFactory<object, FamilyModel>, object>(o => new ValueGetter<FamilyModel>(f => f.FamilyName))
                },
                new FamilyValuesGetterFactory
                {
                    Name = Ac.Mui.Localization.GetString("comboBoxItemSearchFamilyType", "Family Type"),
                    FamilyValueGetterFactory = new Common.Construction.QuickFactory<IManyFactory<object, FamilyModel>, object>(o => new FamilyTypeValuesGetter(familyTypeNameGetter)),
                    TypeValueGetterFactory = new Common.Construction.QuickFactory<IManyFactory<object, FamilyTypeModel>, object>(o => familyTypeNameGetter)
                },
                new FamilyValuesGetterFactory
                {
                    Name = Ac.Mui.Localization.GetString("comboBoxItemSearchParameterName", "Parameter Name"),
                    FamilyValueGetterFactory = new Common.Construction.QuickFactory<IManyFactory<object, FamilyModel>, object>(o => new FamilyTypeParameterValuesGetter(p => p.ParameterName)),
                    InnerSearch = new SearchModel
                    {
                        SearchCriteria = "",
                        FamilyValueGetterFactory = typeIdParamFactory
                    }
                },
                new FamilyValuesGetterFactory
                {
                    Name = Ac.Mui.Localization.GetString("comboBoxItemSearchPrice", "Price"),
                    FamilyValueGetterFactory = new Common.Construction.QuickFactory<IManyFactory<object, FamilyModel>, object>(o => new FamilyTypeParameterValueGetter(new TypeParameterValueGetter("price"), "price"))
                },
                new FamilyValuesGetterFactory
                {
                    Name = Ac.Mui.Localization.GetString("globalCaptionVersion", "Version"),
                    FamilyValueGetterFactory = new Common.Construction.QuickFactory<IManyFactory<object, FamilyModel>, object>(o => new ValueGetter<FamilyModel>(f => f.Version))
                },
                typeIdParamFactory
            };
            // ToDictionary throws if two entries share an ID. The shared typeIdParamFactory is
            // listed only once, so it adds one key.
            _familyValueGetterModels = modelValueGetters.ToDictionary(m => m.ID, m => m);
        }
    }
}
