using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using RalveDex.Repository.Data.Factory.Interfaces;
using RalveDex.Revit.SmartBrowserDock.BusinessLogic.Model.Data;
using RalveDex.Revit.SmartBrowserDock.BusinessLogic.Model.Display;
using RalveDex.Revit.SmartBrowserDock.Common.Searching;
using RalveDex.Revit.SmartBrowserDock.Common.Searching.Composition;

namespace RalveDex.Revit.SmartBrowserDock.BusinessLogic.Searching.Factory
{
    /// <summary>
    /// Builds the family search of a search model; a field with an inner search (parameter name, then
    /// that parameter's value) must match both.
    /// </summary>
    public class FamilyModelSearcherFactory : IFactory<ISearcher<FamilyModel>, SearchModel>
    {
        public ISearcher<FamilyModel> Construct(SearchModel search)
        {
            var getters = search.FamilyValueGetterFactory;
            ISearcher<FamilyModel> searcher = Searcher(getters.FamilyValueGetterFactory.Construct(search.SearchCriteria), search);
            var inner = getters.InnerSearch;
            if (inner?.SearchFilterFactory == null || inner.FamilyValueGetterFactory == null)
            {
                return searcher;
            }

            // The inner field's getter is built from the outer criteria, which names the parameter.
            return new CompositeSearcher<FamilyModel>(new[]
            {
                searcher,
                Searcher(inner.FamilyValueGetterFactory.FamilyValueGetterFactory.Construct(search.SearchCriteria), inner)
            });
        }

        private static ISearcher<FamilyModel> Searcher(IManyFactory<object, FamilyModel> values, SearchModel search)
        {
            return new FamilyModelSearcher(SearchValues.Of(values, search), search.SearchFilterFactory.Factory.Construct(null), SearchValues.Criteria(search));
        }
    }

    /// <summary>
    /// Builds the type search of a search model from the fields that have type values (the field and its
    /// inner search); with none, every type is kept.
    /// </summary>
    public class FamilyTypeModelSearcherFactory : IFactory<ISearcher<FamilyTypeModel>, SearchModel>
    {
        public ISearcher<FamilyTypeModel> Construct(SearchModel search)
        {
            var searchers = new List<ISearcher<FamilyTypeModel>>();
            var inner = search.FamilyValueGetterFactory.InnerSearch;
            foreach (var part in new[] { search, inner?.SearchFilterFactory == null ? null : inner })
            {
                var typeValues = part?.FamilyValueGetterFactory?.TypeValueGetterFactory;
                if (typeValues != null)
                {
                    searchers.Add(new FamilyTypeModelSearcher(SearchValues.Of(typeValues.Construct(search.SearchCriteria), part), part.SearchFilterFactory.Factory.Construct(null), SearchValues.Criteria(part)));
                }
            }

            return searchers.Count == 0 ? new EmptySearcher<FamilyTypeModel>() : (ISearcher<FamilyTypeModel>)new CompositeSearcher<FamilyTypeModel>(searchers);
        }
    }

    /// <summary>
    /// Number operators compare numbers only: their criteria is read as a number and text values are
    /// skipped.
    /// </summary>
    internal class SearchValues<T> : IManyFactory<object, T>
    {
        private readonly IManyFactory<object, T> _values;

        public SearchValues(IManyFactory<object, T> values)
        {
            _values = values;
        }

        public IEnumerable<object> Construct(T item) => _values.Construct(item).Where(v => v is double);
    }

    internal static class SearchValues
    {
        public static IManyFactory<object, T> Of<T>(IManyFactory<object, T> values, SearchModel search) =>
            search.SearchFilterFactory.Type == SearchFilterFactory.FilterType.NumericType ? new SearchValues<T>(values) : values;

        public static object Criteria(SearchModel search)
        {
            if (search.SearchFilterFactory.Type.HasFlag(SearchFilterFactory.FilterType.NumericType)
                && double.TryParse(search.SearchCriteria, NumberStyles.Float, CultureInfo.InvariantCulture, out var number))
            {
                return number;
            }

            // A number operator gets a number: a text that is no number gives NaN, which no value passes.
            return search.SearchFilterFactory.Type == SearchFilterFactory.FilterType.NumericType ? double.NaN : (object)(search.SearchCriteria ?? "");
        }
    }
}
