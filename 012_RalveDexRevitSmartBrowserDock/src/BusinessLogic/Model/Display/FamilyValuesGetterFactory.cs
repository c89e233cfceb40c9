using System;
using RalveDex.Common.Filtering.Interfaces;
using RalveDex.Repository.Data.Factory.Interfaces;
using RalveDex.Revit.SmartBrowserDock.BusinessLogic.Model.Data;
using RalveDex.Revit.SmartBrowserDock.BusinessLogic.Searching;

namespace RalveDex.Revit.SmartBrowserDock.BusinessLogic.Model.Display
{
    /// <summary>
    /// A searchable field: builds the getters of its values from families and from types. A SubGetter
    /// serves only as the inner search of another field.
    /// </summary>
    public class FamilyValuesGetterFactory
    {
        public enum ValueGetterType { Main, SubGetter }

        public Guid ID { get; } = Guid.NewGuid();
        public string Name { get; set; }
        public IFactory<IManyFactory<object, FamilyModel>, object> FamilyValueGetterFactory { get; set; }
        public IFactory<IManyFactory<object, FamilyTypeModel>, object> TypeValueGetterFactory { get; set; }
        public ValueGetterType Type { get; set; }
        public SearchModel InnerSearch { get; set; }
    }

    /// <summary>
    /// A search operator and the kinds of value it compares.
    /// </summary>
    public class SearchFilterFactory
    {
        [Flags]
        public enum FilterType { StringType = 1, NumericType = 2 }

        public Guid ID { get; } = Guid.NewGuid();
        public string Name { get; set; }
        public IFactory<ISearchFilter<object>, object> Factory { get; set; }
        public FilterType Type { get; set; }
    }
}
