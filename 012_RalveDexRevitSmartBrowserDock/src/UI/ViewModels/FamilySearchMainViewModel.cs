/*
 * Sets up the search dialog from two repositories, one of operators and one of searchable fields.
 * A wrapped SearchModel holds the chosen field, operator and text. The search command builds a
 * family searcher and a type searcher from that model with the two factories. It publishes each as
 * its own event together with the settings, then closes the dialog with a true result. Cancel
 * closes it with false and publishes nothing.
 */
using System.Collections.Generic;
using System.Linq;
using Prism.Events;
using RalveDex.Repository.Repositories.Interfaces;
using RalveDex.Revit.SmartBrowserDock.BusinessLogic.Model.Data;
using RalveDex.Revit.SmartBrowserDock.BusinessLogic.Model.Display;
using RalveDex.Revit.SmartBrowserDock.BusinessLogic.Searching;
using RalveDex.Revit.SmartBrowserDock.BusinessLogic.Searching.DTOs;
using RalveDex.Revit.SmartBrowserDock.BusinessLogic.Searching.Factory;
using RalveDex.Revit.SmartBrowserDock.BusinessLogic.Settings;
using RalveDex.Revit.SmartBrowserDock.UI.Base;
using RalveDex.Revit.SmartBrowserDock.UI.Events;
using RalveDex.Revit.SmartBrowserDock.UI.Wrappers;

namespace RalveDex.Revit.SmartBrowserDock.UI.ViewModels
{
    /// <summary>
    /// The search dialog: a field, an operator and a text (and, for a parameter name, the operator and
    /// text for its value); searching announces the family search and the matching type search.
    /// </summary>
    public class FamilySearchMainViewModel : ViewModelBase
    {
        private readonly IEventAggregator _eventAggregator;
        private readonly FamilyModelSearcherFactory _familySearcherFactory;
        private readonly FamilyTypeModelSearcherFactory _typeSearcherFactory;

        public FamilySearchMainViewModel(
            IEventAggregator eventAggregator,
            IGetRepositoryWithMaybe<FamilyValuesGetterFactory> valueGetterRepository,
            IGetRepositoryWithMaybe<SearchFilterFactory> searchFilterRepository,
            FamilyModelSearcherFactory familySearcherFactory,
            FamilyTypeModelSearcherFactory typeSearcherFactory,
            SearchSettings settings)
        {
            _eventAggregator = eventAggregator;
            _familySearcherFactory = familySearcherFactory;
            _typeSearcherFactory = typeSearcherFactory;
            Settings = settings;

            SearchFilterFactories = searchFilterRepository.Get();
            // SubGetter fields are left out because they only serve as another field's inner
            // search. At least one field must remain, since First below throws on an empty list.
            ValueGetterFactories = valueGetterRepository.Get()
                .Where(g => g.Type != FamilyValuesGetterFactory.ValueGetterType.SubGetter)
                .Select(g => new FamilyValuesGetterFactoryWrapper(g))
                .ToList();
            // FirstOrDefault leaves the operator null when the repository has none. The searcher
            // factories read it, so an operator must be chosen before searching.
            Search = new FamilySearchWrapper(new SearchModel
            {
                SearchCriteria = "",
                SearchFilterFactory = SearchFilterFactories.FirstOrDefault(),
                FamilyValueGetterFactory = ValueGetterFactories.First().Model
            });
            // The wrapper's field is also set, to the first entry of the list the dialog offers.
            // That entry wraps the same field the model was given.
            Search.FamilyValueGetterFactory = ValueGetterFactories.First();

            SearchCommand = new RelayCommand(ExecuteSearchCommand);
            CancelCommand = new RelayCommand(o => CloseView(false));
        }

        public List<SearchFilterFactory> SearchFilterFactories { get; }

        public List<FamilyValuesGetterFactoryWrapper> ValueGetterFactories { get; }

        public FamilySearchWrapper Search { get; }

        public SearchSettings Settings { get; }

        public RelayCommand SearchCommand { get; }

        public RelayCommand CancelCommand { get; }

        private void ExecuteSearchCommand(object parameter)
        {
            // Both searchers are built from the model as it stands at the moment of the search, so
            // they share one field, operator and text. Families are published before types, and
            // the settings object is passed to both.
            _eventAggregator.GetEvent<SearchEvent<FamilyModel>>().Publish(new SearchData<FamilyModel>(_familySearcherFactory.Construct(Search.Model), Settings));
            _eventAggregator.GetEvent<SearchEvent<FamilyTypeModel>>().Publish(new SearchData<FamilyTypeModel>(_typeSearcherFactory.Construct(Search.Model), Settings));
            // The dialog closes with a true result only after both events have been published.
            CloseView(true);
        }
    }
}
