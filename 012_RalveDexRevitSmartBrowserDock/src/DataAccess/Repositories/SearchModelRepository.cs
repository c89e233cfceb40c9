/*
 * Builds a fixed, in-memory catalogue of search comparisons once, at construction. Each entry
 * pairs a localized display name with a factory that makes a new filter, plus a flag saying
 * whether it applies to text, numbers or both. Initialize fills a dictionary keyed by each entry's
 * ID, and the two Get overloads only read it. Negated options wrap a positive filter in
 * InverseSearchFilter. The "or equal to" options OR a strict comparison with numeric equality
 * through CompositeOrSearchFilter.
 */
#region Namespaces

using System; 
using System.Collections.Generic; 
using System.Linq; 
using RalveDex.CollectionExtensions;
using RalveDex.Common.Filtering.Implementations;
using RalveDex.Revit.SmartBrowserDock.BusinessLogic.Model.Display; 
using RalveDex.Revit.SmartBrowserDock.Common.Construction;
using RalveDex.Revit.SmartBrowserDock.Common.Searching;
using RalveDex.Revit.SmartBrowserDock.Common.Searching.Filters.CombinedFilters;
using RalveDex.Revit.SmartBrowserDock.Common.Searching.Filters.NumericFilters;
using RalveDex.Repository.Repositories.Interfaces;
using Ac.Mui;
using RalveDex.Common.Filtering.Interfaces;

#endregion

namespace RalveDex.Revit.SmartBrowserDock.DataAccess.Repositories
{
    /// <summary>
    /// Serves read-only lookups of filter factories; nothing outside Initialize writes to the
    /// catalogue.
    /// </summary>
    public class SearchModelRepository : IGetRepositoryWithMaybe<SearchFilterFactory>
    {
        /// <summary>
        /// Maps each factory's ID to the factory; assigned once by Initialize and never replaced
        /// afterwards.
        /// </summary>
        private IDictionary<Guid, SearchFilterFactory> _searchFilterModels;

        /// <summary>
        /// All entries are built here, so every instance holds its own separate set of factories
        /// with their own IDs.
        /// </summary>
        public SearchModelRepository()
        {
            // Must run before any Get, since both overloads read _searchFilterModels, which is
            // otherwise null.
            Initialize();

        }
        /// <summary>
        /// Returns every registered factory, twelve in total.
        /// </summary>
        public List<SearchFilterFactory> Get()
        {
            // ToList copies the values into a new list, so callers can change that list without
            // touching the dictionary; the order comes from Dictionary enumeration, which is not a
            // documented order.
            return _searchFilterModels.Values.ToList();
        }
        /// <summary>
        /// Finds one factory by the text form of its Guid ID, returning None instead of throwing
        /// when the key is absent.
        /// </summary>
        public Maybe<SearchFilterFactory> Get(string id)
        {
            // Guid.Parse throws on null or malformed text, so only a well-formed but unknown ID
            // reaches the None branch.
            var key = Guid.Parse(id);
            // ContainsKey followed by the indexer looks the key up twice; TryGetValue would find
            // the entry in one lookup with the same outcome.
            if (_searchFilterModels.ContainsKey(key))
            {
                // Wraps the stored instance itself, so a caller that changes it changes the
                // catalogue entry.
                return Maybe<SearchFilterFactory>.Some(_searchFilterModels[key]);
            }
            return Maybe<SearchFilterFactory>.None();
        }

        /// <summary>
        /// Builds the factory list and indexes it by ID; called only from the constructor.
        /// </summary>
        private void Initialize()
        {
            // Each factory lambda ignores its argument o and builds a fresh filter on every call,
            // so separate searches never share filter state. The Equals entries combine both
            // FilterType flags with a bitwise OR, so they apply to text and numeric values alike.
            var searchFilterFactories = new List<SearchFilterFactory>
         {
          
              new SearchFilterFactory()
             {
             // The first argument to GetString is a resource key and the second is the English
             // text for this option.
             Name= Localization.GetString("comboBoxItemSearchContains", "Contains"),
              Factory = new QuickFactory<ISearchFilter<object>, object>(o => new ContainsSearchFilter()),
              Type = SearchFilterFactory.FilterType.StringType,
             
             },
              new SearchFilterFactory()
             {
                Name= Localization.GetString("comboBoxItemSearchDoesNotContain", "Does not contain"),
              Factory = new QuickFactory<ISearchFilter<object>, object>(o => new InverseSearchFilter(new ContainsSearchFilter())),
              Type = SearchFilterFactory.FilterType.StringType,
             
             },
               new SearchFilterFactory()
             {
              Name= Localization.GetString("comboBoxItemSearchEquals", "Equals"),
              Factory = new QuickFactory<ISearchFilter<object>, object>
              (
                  o => new EqualTextOrNumericSearchFilter(new EqualTextSearchFilter(), new EqualNumericSearchFilter())),
              Type = SearchFilterFactory.FilterType.StringType | SearchFilterFactory.FilterType.NumericType
              
             
             },
               new SearchFilterFactory()
             {
                 Name= Localization.GetString("comboBoxItemSearchDoesNotEqual", "Is not equal"),
              Factory = new QuickFactory<ISearchFilter<object>, object>
                (o => new InverseSearchFilter(new EqualTextOrNumericSearchFilter(new EqualTextSearchFilter(),
                    new EqualNumericSearchFilter()))),
              Type = SearchFilterFactory.FilterType.StringType| SearchFilterFactory.FilterType.NumericType
             
             },
               new SearchFilterFactory()
             {
                Name= Localization.GetString("comboBoxItemSearchBeginsWith", "Begins with"),
              Factory = new QuickFactory<ISearchFilter<object>, object>(o => new BeginsWithSearchFilter()),
              Type = SearchFilterFactory.FilterType.StringType,
             
             },
               new SearchFilterFactory()
             {
                Name= Localization.GetString("comboBoxItemSearchDoesNotBeginWith", "Does not begin with"),
              Factory = new QuickFactory<ISearchFilter<object>, object>(o => new InverseSearchFilter(new BeginsWithSearchFilter())),
              Type = SearchFilterFactory.FilterType.StringType,
             
             },
                new SearchFilterFactory()
             {
                Name= Localization.GetString("comboBoxItemSearchEndsWith", "Ends with"),
              Factory = new QuickFactory<ISearchFilter<object>, object>(o => new EndsWithSearchFilter()),
              Type = SearchFilterFactory.FilterType.StringType,
             
              },
               new SearchFilterFactory()
             {
                Name= Localization.GetString("comboBoxItemSearchDoesNotEndWith", "Does not end with"),
              Factory = new QuickFactory<ISearchFilter<object>, object>(o => new InverseSearchFilter(new EndsWithSearchFilter())),
              Type = SearchFilterFactory.FilterType.StringType,
             
             },
              new SearchFilterFactory
              {
                  Name = Localization.GetString("comboBoxItemSearchIsGreaterThan", "Is greater than"),
                  Factory = new QuickFactory<ISearchFilter<object>, object>(o=> new GreaterThanSearchFilter()),
                  Type = SearchFilterFactory.FilterType.NumericType,
              },
               new SearchFilterFactory
               {
                   Name = Localization.GetString("comboBoxItemSearchIsGreaterThanOrEqualsTo", "Is greater than or equal to"),
                   Factory = new QuickFactory<ISearchFilter<object>, object>(o=> new CompositeOrSearchFilter(new ISearchFilter<object>[]
                       {
                       new GreaterThanSearchFilter(),
                       new EqualNumericSearchFilter()
                       })),
                   Type = SearchFilterFactory.FilterType.NumericType,
               },
              new SearchFilterFactory
              {
                  Name = Localization.GetString("comboBoxItemSearchIsLessThan", "Is less than"),
                  Factory = new QuickFactory<ISearchFilter<object>, object>(o=> new LessThanSearchFilter()),
                  Type = SearchFilterFactory.FilterType.NumericType,
              },
                new SearchFilterFactory
                {
                   Name = Localization.GetString("comboBoxItemSearchIsLessThanOrEqualsTo", "Is less than or equal to"),
                   Factory = new QuickFactory<ISearchFilter<object>, object>(o=> new CompositeOrSearchFilter(new ISearchFilter<object>[]
                       {
                       new LessThanSearchFilter(),
                       new EqualNumericSearchFilter()
                       })),
                   Type = SearchFilterFactory.FilterType.NumericType,
                },

         
         };
            // ToDictionary throws ArgumentException if two entries share an ID, so each
            // SearchFilterFactory needs a distinct ID by this point.
            _searchFilterModels = searchFilterFactories.ToDictionary(m => m.ID);



        }
    }
}
