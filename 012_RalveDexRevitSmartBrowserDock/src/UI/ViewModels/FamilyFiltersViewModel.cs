/*
 * Builds a tree of filters over the family models of the current repository and publishes the
 * families under whichever filter the user selects. A repository or filter-factory change runs
 * FilterFamilies. It clears the search, filters on a background thread between loading-started and
 * loading-finished events, and drops results that a newer run has superseded. It then sets Filters
 * from the searcher and selects the first filter. PropertyChanged handlers chain the rest: a new
 * selection publishes FamilyCollectionChangedEvent, non-null search text rebuilds the searcher and
 * Filters, and new Filters raises FiltersFound.
 */
namespace RalveDex.Revit.SmartBrowserDock.UI.ViewModels
{
    #region Imports

    using RalveDex.Repository.Data.Factory.Interfaces;
    using RalveDex.Repository.Repositories.Interfaces;
    using RalveDex.Revit.SmartBrowserDock.BusinessLogic.Model.Data;
    using RalveDex.Revit.SmartBrowserDock.Common.DataStructures;
    using RalveDex.Revit.SmartBrowserDock.Common.DataStructures.Filtering.Collections;
    using RalveDex.Revit.SmartBrowserDock.Common.DataStructures.Filtering.Trees;
    using RalveDex.Revit.SmartBrowserDock.Common.Searching;
    using RalveDex.Revit.SmartBrowserDock.UI.Base;
    using RalveDex.Revit.SmartBrowserDock.UI.Events;
    using RalveDex.Revit.SmartBrowserDock.UI.Views;
    using Prism.Events;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;

    #endregion Imports

    public class FamilyFiltersViewModel : ViewModelBase
    {
        private string _searchCriteria;
        private bool _isViewOpened;
        private readonly IEventAggregator _eventAggregator;
        private IRepositoryWithMaybe<FamilyModel> _familyRepository;
        private IEnumerable<ITreeFilter<FamilyModel>> _selectedFilter;
        private IEnumerable<IFilterFactory<FamilyModel>> _filterFactories;
        private FilterFactoryListViewModel _filterFactoryListViewModel;
        /// <summary>
        /// Replaced on each FilterFamilies run. Its identity tells an awaiting run whether its
        /// result is still current.
        /// </summary>
        private FilterableCollection<FamilyModel> _filteredModels;
        /// <summary>
        /// Turns the filtered collection into the displayed filter trees. It is an EmptySearcher
        /// until the first search or reset.
        /// </summary>
        private ISearcher<FilterTree<FamilyModel>> _searcher;
        private IEnumerable<FilterTree<FamilyModel>> _filters;
        private readonly IFactory<ISearcher<FilterTree<FamilyModel>>, string> _filterSearcherFactory;
        private readonly Func<IEnumerable<IFilterFactory<FamilyModel>>> _initialFilterProvider;

        #region Constructors

        public FamilyFiltersViewModel(
            FilterFactoryListViewModel filterFactoryListViewModel,
            IEventAggregator eventAggregator,
            IEnumerable<IFilterFactory<FamilyModel>> defaultFilterFactories,
            IFactory<ISearcher<FilterTree<FamilyModel>>, string> filterSearcherFactory,
            Func<IEnumerable<IFilterFactory<FamilyModel>>> initialFilterProvider)
        {
            this._eventAggregator = eventAggregator;
            this._filterFactories = defaultFilterFactories;
            this._filterFactoryListViewModel = filterFactoryListViewModel;
            this._filterSearcherFactory = filterSearcherFactory;
            this._initialFilterProvider = initialFilterProvider;
            Initialize();
        }

        #endregion Constructors

        #region Properties

        public IEnumerable<ITreeFilter<FamilyModel>> SelectedFilters
        {
            get
            {
                return this._selectedFilter;
            }
            set
            {
                this._selectedFilter = value;
                OnPropertyChanged("SelectedFilters");
            }
        }

        public IEnumerable<FilterTree<FamilyModel>> Filters
        {
            get
            {
                return this._filters;
            }
            set
            {
                this._filters = value;
                OnPropertyChanged("Filters");
            }
        }

        public Boolean FiltersFound
        {
            get
            {
                // False until both the trees and the filtered collection exist.
                if (Filters == null || _filteredModels == null)
                {
                    return false;
                }

                // True only when no tree is shown while the filtered collection yields a non-null
                // first element. For example, families were filtered but the searcher returned no
                // trees.
                return Filters.FirstOrDefault() == null && this._filteredModels.FirstOrDefault() != null;
            }
        }

        public String SearchCriteria
        {
            get
            {
                return this._searchCriteria;
            }
            set
            {
                this._searchCriteria = value;
                OnPropertyChanged("SearchCriteria");
            }
        }

        public Boolean IsViewOpened
        {
            get
            {
                return this._isViewOpened;
            }
            set
            {
                this._isViewOpened = value;
                OnPropertyChanged("IsViewOpened");
            }
        }

        #endregion Properties

        #region Commands

        public RelayCommand ShowFiltersFactoriesCommand
        {
            get;
            private set;
        }

        public RelayCommand ChangeFilterCommand
        {
            get;
            private set;
        }

        public RelayCommand SearchFilterCommand
        {
            get;
            private set;
        }

        #endregion Commands

        #region Execution Logic

        private void ExecuteShowFilterFactoriesCommand(Object obj)
        {
            var filterFactoryView = new FilterFactoryListView(this._filterFactoryListViewModel);
            filterFactoryView.ShowDialog();
        }

        private void ExecuteChangeFilterCommand(object selectedFilter)
        {
            // A null parameter leaves filters null, which the SelectedFilters handler turns into
            // publishing an empty family array.
            IEnumerable<ITreeFilter<FamilyModel>> filters = null;
            if (selectedFilter != null)
            {
                // The parameter is cast to a FilterTree node. The result of GetFromRoot is copied
                // into a list, so later enumerations do not re-run that query.
                filters = ((FilterTree<FamilyModel>)selectedFilter)
                    .GetFromRoot()
                    .ToList();
            }

            SelectedFilters = filters;
        }

        private void ExecuteSearchFilterCommand(Object obj)
        {
            SearchTree();
        }

        #endregion Execution Logic

        #region Business Logic

        private void ChangeRepository(IRepositoryWithMaybe<FamilyModel> familyRepository)
        {
            // Keeps the current filter factories and re-filters over the new repository.
            this._familyRepository = familyRepository;
            FilterFamilies(_filterFactories);
        }

        private void ChangeFilterFactory(IEnumerable<IFilterFactory<FamilyModel>> filterFactories)
        {
            this._filterFactories = filterFactories;
            FilterFamilies(filterFactories);
        }

        private async void FilterFamilies(IEnumerable<IFilterFactory<FamilyModel>> filterFactories)
        {
            // Sets SearchCriteria to null, which its handler ignores, so no search runs against
            // the collection that is about to be replaced.
            ResetSearch();
            var filteredModels = new FilterableCollection<FamilyModel>();
            // Stored before awaiting, so a later call replaces it and this run can detect that
            // after the await.
            this._filteredModels = filteredModels;

            this._eventAggregator.GetEvent<FamilyLoadingStartedEvent>().Publish();
            // LoadFamilies also runs inside the task, so the repository's Get is called off the
            // calling thread along with the filtering.
            await Task.Run(() => filteredModels.Filter(LoadFamilies(), filterFactories));
            // Published before the staleness check, so a superseded run still reports that it
            // finished.
            this._eventAggregator.GetEvent<FamilyLoadingFinishedEvent>().Publish();
            // Example: the repository changes twice in quick succession. If the first run's
            // filtering ends after the second run stored its collection, the first run returns
            // here and only the second sets Filters.
            if (!ReferenceEquals(filteredModels, this._filteredModels))
            {
                return;
            }

            Filters = SearchTree(_filteredModels, this._searcher);
            // Takes the collection's first filter, or an empty sequence if there is none. The
            // SelectedFilters handler then publishes the matching families.
            SelectedFilters = _filteredModels.Filters.Take(1);
        }

        private IList<FamilyModel> LoadFamilies()
        {
            if (this._familyRepository == null)
            {
                // Before any FamilyRepositoryChangedEvent there is no repository, so filtering
                // runs over zero families.
                return new FamilyModel[0];
            }

            return this._familyRepository.Get();
        }

        private IEnumerable<FilterTree<FamilyModel>> SearchTree(FilterableCollection<FamilyModel> collection, ISearcher<FilterTree<FamilyModel>> searcher)
        {
            return searcher.Search(collection);
        }

        private void SearchTree()
        {
            // A null criterion is passed to the factory as an empty string. The new searcher is
            // kept until the next search or reset.
            this._searcher = _filterSearcherFactory.Construct(SearchCriteria ?? String.Empty);
            Filters = SearchTree(_filteredModels, _searcher);
        }

        private void ResetSearch()
        {
            // Set through the property so PropertyChanged is raised; the SearchCriteria handler
            // returns early on null.
            SearchCriteria = null;
            // Unlike SearchTree(), this passes the null criterion to the factory unchanged.
            this._searcher = _filterSearcherFactory.Construct(SearchCriteria);
        }

        private void CloseView()
        {
            // Subscribed to CloseViewsEvent. After CloseView(true), it clears IsViewOpened.
            CloseView(true);
            IsViewOpened = false;
        }
        #endregion Business Logic

        #region Initialize

        private void Initialize()
        {
            // Fields are set directly, so no PropertyChanged fires before the handlers exist.
            _searchCriteria = String.Empty;
            this._filteredModels = new FilterableCollection<FamilyModel>();
            this._searcher = new EmptySearcher<FilterTree<FamilyModel>>();
            // Replaces the defaultFilterFactories stored by the constructor.
            this._filterFactories = _initialFilterProvider();

            // Handlers are attached before events are subscribed, so a published repository or
            // factory change finds them in place.
            InitializeCommands();
            InitializeHandlers();
            SubscribeEvents();
        }

        private void InitializeHandlers()
        {
            this.PropertyChanged += (s, e) =>
            {
                if (e.PropertyName != "SelectedFilters")
                {
                    return;
                }

                _eventAggregator
                    .GetEvent<FamilyCollectionChangedEvent>()
                    .Publish(SelectedFilters == null ? new FamilyModel[0] : _filteredModels.GetFiltered(SelectedFilters));
            };

            this.PropertyChanged += (s, e) =>
            {
                if (e.PropertyName != "SearchCriteria")
                {
                    return;
                }

                // Null is skipped so that ResetSearch triggers no search, while an empty string
                // still runs one.
                if (SearchCriteria == null)
                {
                    return;
                }

                SearchTree();
            };

            this.PropertyChanged += (s, e) =>
            {
                if (e.PropertyName != "Filters")
                {
                    return;
                }

                // FiltersFound has no setter, so its change is announced each time Filters is
                // replaced.
                OnPropertyChanged("FiltersFound");
            };
        }

        private void SubscribeEvents()
        {
            this._eventAggregator
                .GetEvent<FamilyRepositoryChangedEvent>()
                .Subscribe(ChangeRepository);

            this._eventAggregator
                .GetEvent<FilterFactoryChangedEvent>()
                .Subscribe(ChangeFilterFactory);

            _eventAggregator
                .GetEvent<CloseViewsEvent>()
                .Subscribe(CloseView);
        }

        private void InitializeCommands()
        {
            ShowFiltersFactoriesCommand = new RelayCommand(ExecuteShowFilterFactoriesCommand);
            ChangeFilterCommand = new RelayCommand(ExecuteChangeFilterCommand);
            SearchFilterCommand = new RelayCommand(ExecuteSearchFilterCommand);
        }

        #endregion Initialize
    }
}
