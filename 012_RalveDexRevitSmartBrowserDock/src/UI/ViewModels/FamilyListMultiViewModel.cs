/*
 * Keeps the list of families shown in the browser panel in step with events on a Prism event
 * aggregator. A repository-changed event swaps the repository used for ID lookups. A
 * collection-changed event replaces the current family set and rebuilds the displayed list. A
 * search event filters either that set or the whole repository. Selecting a family, or running the
 * open command, looks up the full model by ID in the current repository and publishes it. Until
 * events arrive, an empty searcher, an empty repository and an empty family set are used, so
 * lookups and searches still have something to run on.
 */
using RalveDex.Repository.Repositories.Implementations;
using RalveDex.Repository.Repositories.Interfaces;
using RalveDex.Revit.SmartBrowserDock.BusinessLogic.Model.Data;
using RalveDex.Revit.SmartBrowserDock.Common.Searching;
using RalveDex.Revit.SmartBrowserDock.UI.Base;
using RalveDex.Revit.SmartBrowserDock.UI.Events;
using RalveDex.Revit.SmartBrowserDock.UI.Mapping.DisplayMapping;
using RalveDex.Revit.SmartBrowserDock.UI.Models.DisplayModels;
using RalveDex.Revit.SmartBrowserDock.UI.ViewModels.Interfaces;
using Prism.Events;
using System.Collections.Generic;
using System.Linq;

namespace RalveDex.Revit.SmartBrowserDock.UI.ViewModels
{
    public class FamilyListMultiViewModel : ViewModelBase, IListViewModel<FamilyDisplayModel>
    {
        /// <summary>
        /// Key passed to the repository when the selection is cleared, so a FamilyChangedEvent is
        /// still published on deselect.
        /// </summary>
        private const string _emptyId = "";

        /// <summary>
        /// Used for ID lookups and for searches across all catalogs; ChangeRepository falls back to
        /// an empty repository, so this is never set to null.
        /// </summary>
        private IRepositoryWithMaybe<FamilyModel> _familyRepository;

        private IEventAggregator _eventAggregator;

        private FamilyDisplayModel _selected;
        public FamilyDisplayModel Selected
        {
            get => _selected;
            set
            {
                _selected = value;
                OnPropertyChanged("Selected");
            }
        }

        /// <summary>
        /// Last family set received from FamilyCollectionChangedEvent; searches that do not span
        /// all catalogs run over this set.
        /// </summary>
        private IEnumerable<FamilyModel> _filteredFamilyModels;
        /// <summary>
        /// Holds a deferred LINQ Select, so the mapper runs each time the view enumerates the
        /// sequence.
        /// </summary>
        public IEnumerable<FamilyDisplayModel> FilteredFamilies { get; set; }

        private IModelDisplayMapper<FamilyModel, FamilyDisplayModel> _displayMapper;

        /// <summary>
        /// Always an EmptySearcher; ChangeFamilies sends it out in a type search event.
        /// </summary>
        private ISearcher<FamilyTypeModel> _typesSeacher;

        private bool _isLoading;
        public bool IsLoading
        {
            get => _isLoading;
            set
            {
                _isLoading = value;
                OnPropertyChanged("IsLoading");
            }
        }

        public RelayCommand OpenFamilyCommand { get; private set; }
        public RelayCommand CloseAllViewsCommand { get; private set; }

        public FamilyListMultiViewModel(IEventAggregator eventAggregator, IModelDisplayMapper<FamilyModel, FamilyDisplayModel> displayMapper)
        {
            _eventAggregator = eventAggregator;
            _displayMapper = displayMapper;

            Initialize();
        }

        private void Initialize()
        {
            _typesSeacher = new EmptySearcher<FamilyTypeModel>();

            _filteredFamilyModels = Enumerable.Empty<FamilyModel>();

            _familyRepository = new EmptyRepository<FamilyModel>();

            InitializeHandlers();
            SubscribeEvents();
            InitializeCommands();
        }

        private void InitializeHandlers()
        {
            // Because this handler watches the view model's own PropertyChanged, every assignment
            // to Selected publishes a FamilyChangedEvent, including the reset in
            // FamilyLoadingStarted.
            this.PropertyChanged += (s, e) =>
            {
                switch (e.PropertyName)
                {
                    case (nameof(Selected)):
                        string selectedFamilyId = Selected == null ?
                        _emptyId :
                        Selected.ID.ToString();
                        // The display model carries only the ID, so the full FamilyModel is taken
                        // from the current repository.
                        _eventAggregator.GetEvent<FamilyChangedEvent>().Publish(_familyRepository.Get(selectedFamilyId).Value);
                        break;
                    default:
                        break;
                }
            };
        }

        private void SubscribeEvents()
        {
            _eventAggregator.GetEvent<FamilyRepositoryChangedEvent>()
                .Subscribe(ChangeRepository);

            _eventAggregator.GetEvent<FamilyCollectionChangedEvent>()
                .Subscribe(ChangeFamilies);

            _eventAggregator.GetEvent<FamilyLoadingStartedEvent>()
                .Subscribe(FamilyLoadingStarted);

            _eventAggregator.GetEvent<FamilyLoadingFinishedEvent>()
                .Subscribe(FamilyLoadingFinished);

            _eventAggregator.GetEvent<SearchEvent<FamilyModel>>()
                .Subscribe(SearchFamilies);
        }

        private void InitializeCommands()
        {
            OpenFamilyCommand = new RelayCommand(ExecuteOpenFamilyCommand);
            CloseAllViewsCommand = new RelayCommand(ExecuteCloseAllViewsCommand);
        }

        private void ExecuteOpenFamilyCommand(object familyDisplayModel)
        {
            // Direct cast: the bound command parameter has to be a FamilyDisplayModel.
            var selectedDisplayFamily = (FamilyDisplayModel)familyDisplayModel;

            _eventAggregator.GetEvent<OpenFamilyEvent>().Publish(_familyRepository.Get(selectedDisplayFamily.ID.ToString()).Value);
        }
        private void ExecuteCloseAllViewsCommand(object parameter)
        {
            _eventAggregator.GetEvent<CloseViewsEvent>().Publish();
        }

        private void ChangeRepository(IRepositoryWithMaybe<FamilyModel> repository)
        {
            // FamilyRepositoriesMultiViewModel publishes null when its selection is cleared; an
            // empty repository takes its place.
            _familyRepository = repository ?? new EmptyRepository<FamilyModel>();
        }

        private void ChangeFamilies(IEnumerable<FamilyModel> families)
        {
            _filteredFamilyModels = families;

            // Each new family set also publishes a type search that carries the empty type
            // searcher.
            _eventAggregator.GetEvent<SearchEvent<FamilyTypeModel>>().Publish(
                new BusinessLogic.Searching.DTOs.SearchData<FamilyTypeModel>(searcher: _typesSeacher));

            DisplayFilteredFamilyModels(families);
        }

        private void FamilyLoadingStarted()
        {
            IsLoading = true;
            // Clearing Selected goes through the handler and publishes a FamilyChangedEvent for
            // the empty ID.
            Selected = null;
        }

        private void FamilyLoadingFinished()
        {
            IsLoading = false;
        }

        private void SearchFamilies(BusinessLogic.Searching.DTOs.SearchData<FamilyModel> searchData)
        {
            ISearcher<FamilyModel> familySearcher = searchData.Searcher;

            // With SearchInAllCatalogs set, every family in the repository is searched; otherwise
            // only the last set from ChangeFamilies is searched.
            var models = !searchData.Settings.SearchInAllCatalogs ?
                _filteredFamilyModels :
                _familyRepository.Get();

            DisplayFilteredFamilyModels(familySearcher.Search(models));
        }

        private void DisplayFilteredFamilyModels(IEnumerable<FamilyModel> families)
        {
            FilteredFamilies = families.Select(f => _displayMapper.Map(f));
            OnPropertyChanged("FilteredFamilies");
        }
    }
}
