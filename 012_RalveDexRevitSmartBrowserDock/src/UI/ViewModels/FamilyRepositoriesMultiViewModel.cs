/*
 * Holds the family libraries the user can pick from and tells the rest of the panel which one is
 * chosen. Each library location is wrapped in a display model whose repository reads an XML file
 * at the location's storage path, through a cached family repository keyed by family ID. Events
 * for created, changed, deleted or cleared locations rebuild the collection or change the
 * selection. Each change of SelectedFamilyRepository saves the chosen library ID through the
 * config provider and publishes FamilyRepositoryChangedEvent with that library's repository, or
 * null. The first entry is selected once the view reports that it has loaded.
 */
using RalveDex.Repository.Data.Xml.Implemantations;
using RalveDex.Repository.Repositories.Implementations;
using RalveDex.Repository.Repositories.Interfaces;
using RalveDex.Revit.SmartBrowserDock.BusinessLogic.Model.Data;
using RalveDex.Revit.SmartBrowserDock.BusinessLogic.Settings;
using RalveDex.Revit.SmartBrowserDock.DataAccess.Repositories;
using RalveDex.Revit.SmartBrowserDock.UI.Base;
using RalveDex.Revit.SmartBrowserDock.UI.Events;
using RalveDex.Revit.SmartBrowserDock.UI.Models.DisplayModels;
using Prism.Events;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace RalveDex.Revit.SmartBrowserDock.UI.ViewModels
{
    public class FamilyRepositoriesMultiViewModel : ViewModelBase
    {
        private IEventAggregator _eventAggregator;
        /// <summary>
        /// Read and written on each selection with a non-blank library ID; only ActiveLibraryID is
        /// changed.
        /// </summary>
        private IRepository<BrowseSettingsv2> _configProvider { get; set; }
        /// <summary>
        /// Initial locations; LoadCollections reads them once, at construction.
        /// </summary>
        private List<FamiliesLibraryLocation> _availableFamilyRepositories;
        private RepositoryDisplayModel<FamilyModel> _selectedFamilyRepository;
        public RepositoryDisplayModel<FamilyModel> SelectedFamilyRepository
        {
            get => _selectedFamilyRepository;
            set
            {
                _selectedFamilyRepository = value;
                OnPropertyChanged("SelectedFamilyRepository");
            }
        }

        private ObservableCollection<RepositoryDisplayModel<FamilyModel>> _familyRepositories;
        public ObservableCollection<RepositoryDisplayModel<FamilyModel>> FamilyRepositories
        {
            get => _familyRepositories;
            set
            {
                SetProperty(ref _familyRepositories, value);
                OnPropertyChanged("FamilyRepositories");
            }
        }

        public FamilyRepositoriesMultiViewModel(IEventAggregator eventAggregator, IRepository<BrowseSettingsv2> configProvider, List<FamiliesLibraryLocation> availableFamilyRepositories)
        {
            _eventAggregator = eventAggregator;
            _configProvider = configProvider;
            _availableFamilyRepositories = availableFamilyRepositories;

            Initialize();
        }

        private void Initialize()
        {
            // LoadCollections only adds entries and never sets the selection, so no repository
            // change is published during construction.
            SubscribeEvents();
            InitializeHandlers();

            LoadCollections(_availableFamilyRepositories);
        }

        private void SubscribeEvents()
        {
            _eventAggregator.GetEvent<FamiliesLibraryLocationNullChangedEvent>()
                .Subscribe(SetNullRepository);

            _eventAggregator.GetEvent<FamiliesLibraryLocationChangedEvent>()
                .Subscribe(ChangeRepository);

            _eventAggregator.GetEvent<RepositoryDeletedAndSetActiveEvent>()
                .Subscribe(DeleteRepositoryAndSetActive);

            _eventAggregator.GetEvent<FamiliesLibraryLocationCreatedEvent>()
                .Subscribe(LoadRepository);
        }

        private void InitializeHandlers()
        {
            this.PropertyChanged += (s, e) =>
            {
                switch (e.PropertyName)
                {
                    case nameof(SelectedFamilyRepository):
                        // A blank or missing ID skips saving settings, but the repository change
                        // below is still published.
                        if (!String.IsNullOrWhiteSpace(_selectedFamilyRepository?.LibrarySorageLocation.ID))
                        {
                            SetActiveLibraryID(_selectedFamilyRepository?.LibrarySorageLocation.ID);
                        }
                        _eventAggregator.GetEvent<FamilyRepositoryChangedEvent>()
                            .Publish(_selectedFamilyRepository == null ? null : _selectedFamilyRepository.Repository);
                        break;
                    default:
                        break;
                }
            };
        }

        private void SetActiveLibraryID(string id)
        {
            // Load, modify and save: the whole settings object is read and written back with only
            // the active ID changed.
            BrowseSettingsv2 browseSettings = _configProvider?.Load();
            browseSettings.ActiveLibraryID = id;
            _configProvider.Save(browseSettings);
        }

        private void LoadCollections(List<FamiliesLibraryLocation> availableFamilyRepositories)
        {
            FamilyRepositories = new ObservableCollection<RepositoryDisplayModel<FamilyModel>>();
            availableFamilyRepositories.ForEach(r =>
            {
                AddRepositoryToCollection(r);
            });
        }

        private void SetNullRepository()
        {
            SelectedFamilyRepository = null;
        }
        private void ChangeRepository(FamiliesLibraryLocation repository)
        {
            LoadCollection(repository);
        }

        private void LoadCollection(FamiliesLibraryLocation librarySorageLocation)
        {
            // Works on a copy, so removal and insertion are finished before the bound collection
            // is replaced.
            List<RepositoryDisplayModel<FamilyModel>> repositories = FamilyRepositories.ToList();

            // Any entry with the same ID is dropped, so a changed location replaces its old entry
            // instead of being listed twice. Example: entries A, B, C with B changed become B', A,
            // C, and B' is then selected.
            repositories.RemoveAll(x => x.LibrarySorageLocation.ID == librarySorageLocation.ID);

            var newDisplayRepository = CreateFamilyModelRepository(librarySorageLocation);

            repositories.Insert(0, newDisplayRepository);

            // Assigning null before the rebuilt collection raises two change notifications, so
            // bindings see the collection go away and then the new one.
            FamilyRepositories = null;

            FamilyRepositories = new ObservableCollection<RepositoryDisplayModel<FamilyModel>>(repositories);

            // The first entry is the one just inserted; selecting it saves its ID and publishes
            // its repository through the handler.
            SelectedFamilyRepository = FamilyRepositories.FirstOrDefault();
        }

        private void DeleteRepositoryAndSetActive(Tuple<string, FamiliesLibraryLocation> deleteAndSet)
        {
            List<RepositoryDisplayModel<FamilyModel>> repositories = FamilyRepositories.ToList();

            // Item1 is the ID to remove; Item2 is the location to make active, or null.
            repositories.RemoveAll(x => x.LibrarySorageLocation.ID == deleteAndSet.Item1);

            FamilyRepositories = null;

            FamilyRepositories = new ObservableCollection<RepositoryDisplayModel<FamilyModel>>(repositories);

            if (deleteAndSet.Item2 != null)
            {
                // Matched by ID in the rebuilt list; if no entry matches, FirstOrDefault returns
                // null and the selection is cleared.
                SelectedFamilyRepository = _familyRepositories.FirstOrDefault(x => x.LibrarySorageLocation.ID == deleteAndSet.Item2.ID);
            }
            else
            {
                SelectedFamilyRepository = null;
            }
        }

        private void LoadRepository(FamiliesLibraryLocation repository)
        {
            // Created and changed locations take the same path: replace by ID, insert at the top,
            // select.
            LoadCollection(repository);
        }

        private void AddRepositoryToCollection(FamiliesLibraryLocation librarySorageLocation)
        {
            FamilyRepositories.Add(CreateFamilyModelRepository(librarySorageLocation));
        }

        private RepositoryDisplayModel<FamilyModel> CreateFamilyModelRepository(FamiliesLibraryLocation librarySorageLocation)
        {
            // Each call builds a new CachedRepository instance. It is keyed by f.ID.ToString(),
            // the same ID string that the list view model passes to Get.
            return new RepositoryDisplayModel<FamilyModel>
            {
                LibrarySorageLocation = librarySorageLocation,
                Repository = new CachedRepository<FamilyModel>(
                            new FamilyRepository(
                                new XmlFileRepositoryWithMaybe<Families>(librarySorageLocation.StorageLocation,
                                                                         new XmlFullReaderWithMaybe<Families>(librarySorageLocation.StorageLocation))),
                                                                         f => f.ID.ToString())
            };
        }

        public override void ViewLoaded()
        {
            // Starts the selection handler; with no entries, the selection is null and a null
            // repository is published.
            SelectedFamilyRepository = FamilyRepositories.FirstOrDefault();
        }
    }
}
