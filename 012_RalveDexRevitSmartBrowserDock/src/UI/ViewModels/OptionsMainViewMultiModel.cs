/*
 * Backs the options dialog for family libraries. Create validates the entered paths, checks for a
 * library of the same name, closes the dialog and queues the reading of families on the executor.
 * Synchronize also closes the dialog and queues its work. Delete runs at once after a
 * confirmation. Each operation loads settings again, saves them, reloads Libraries and then
 * publishes an event. Synchronize and Delete are enabled only while a library is selected.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using Autodesk.Revit.UI;
using Prism.Events;
using RalveDex.Repository.Data.Factory.Interfaces;
using RalveDex.Repository.Repositories.Interfaces;
using RalveDex.Revit.SmartBrowser.ParameterUtils;
using RalveDex.Revit.SmartBrowserDock.BusinessLogic.Settings;
using RalveDex.Revit.SmartBrowserDock.Common.Executer;
using RalveDex.Revit.SmartBrowserDock.Common.Messaging;
using RalveDex.Revit.SmartBrowserDock.UI.Base;
using RalveDex.Revit.SmartBrowserDock.UI.Events;
using RalveDex.Revit.SmartBrowserDock.UI.Views;

namespace RalveDex.Revit.SmartBrowserDock.UI.ViewModels
{
    /// <summary>
    /// The options dialog: creates a library from a folder of families, synchronises or deletes the
    /// chosen library, and opens the active library's file information. Reading families needs the host,
    /// so it is queued on the executor after the dialog closes.
    /// </summary>
    public class OptionsMainViewMultiModel : ViewModelBase
    {
        private readonly IMessenger _messenger;
        private readonly IRepository<BrowseSettingsv2> _settingsRepository;
        private readonly IFactory<IRepositoryWithMaybe<string>, string> _repositoryFactory;
        private readonly IEventAggregator _eventAggregator;
        private readonly IAsyncExecutor _asyncExecutor;
        private readonly IFactory<FamilyReader, Tuple<BrowseSettingsv2, FamiliesLibraryLocation, UIApplication>> _familyReaderFactory;
        /// <summary>
        /// A second reader factory used only by Synchronize; Create uses _familyReaderFactory.
        /// </summary>
        private readonly IFactory<FamilyReader, Tuple<BrowseSettingsv2, FamiliesLibraryLocation, UIApplication>> _familyReaderForSyncFactory;
        private ObservableCollection<FamiliesLibraryLocation> _libraries;

        public OptionsMainViewMultiModel(
            FileInformationMultiViewModel fileInformationViewModel,
            IMessenger messenger,
            IRepository<BrowseSettingsv2> settingsRepository,
            IFactory<IRepositoryWithMaybe<string>, string> repositoryFactory,
            IEventAggregator eventAggregator,
            IAsyncExecutor asyncExecutor,
            IFactory<FamilyReader, Tuple<BrowseSettingsv2, FamiliesLibraryLocation, UIApplication>> familyReaderFactory,
            IFactory<FamilyReader, Tuple<BrowseSettingsv2, FamiliesLibraryLocation, UIApplication>> familyReaderForSyncFactory)
        {
            FileInformationViewModel = fileInformationViewModel;
            _messenger = messenger;
            _settingsRepository = settingsRepository;
            _repositoryFactory = repositoryFactory;
            _eventAggregator = eventAggregator;
            _asyncExecutor = asyncExecutor;
            _familyReaderFactory = familyReaderFactory;
            _familyReaderForSyncFactory = familyReaderForSyncFactory;

            CreateCommand = new RelayCommand(ExecuteCreateCommand);
            SynchronizeCommand = new RelayCommand(ExecuteSynchronizeCommand, o => SelectedLibrary != null);
            DeleteCommand = new RelayCommand(ExecuteDeleteCommand, o => SelectedLibrary != null);
            FileInformationCommand = new RelayCommand(o => new FileInformationMultiView(FileInformationViewModel).ShowDialog());
            CloseCommand = new RelayCommand(o => CloseView(true));
            // SetProperty on SelectedLibrary raises PropertyChanged. Without this handler, the
            // enabled state of the two commands would stay as it was at construction.
            PropertyChanged += (s, e) =>
            {
                if (e.PropertyName == nameof(SelectedLibrary))
                {
                    SynchronizeCommand.OnCanExecuteChanged();
                    DeleteCommand.OnCanExecuteChanged();
                }
            };
            // Runs after the handler above is attached, so the initial selection updates the
            // enabled state of the commands.
            LoadLibraries();
        }

        public FileInformationMultiViewModel FileInformationViewModel { get; }

        public ObservableCollection<FamiliesLibraryLocation> Libraries
        {
            get => _libraries;
            set => SetProperty(ref _libraries, value);
        }

        private FamiliesLibraryLocation _selectedLibrary;
        public FamiliesLibraryLocation SelectedLibrary
        {
            get => _selectedLibrary;
            set => SetProperty(ref _selectedLibrary, value);
        }

        /// <summary>The library file to create (.xml).</summary>
        public string NewStorageLocation { get; set; }

        public string NewFamiliesLocation { get; set; }

        public string NewExtraFilesLocation { get; set; }

        public RelayCommand CreateCommand { get; }
        public RelayCommand SynchronizeCommand { get; }
        public RelayCommand DeleteCommand { get; }
        public RelayCommand FileInformationCommand { get; }
        public RelayCommand CloseCommand { get; }

        private void LoadLibraries()
        {
            var settings = _settingsRepository.Load();
            Libraries = new ObservableCollection<FamiliesLibraryLocation>(settings.AvailableLibraries);
            SelectedLibrary = settings.ActiveLibrary();
        }

        private void ExecuteCreateCommand(object parameter)
        {
            // A library file name and an existing families folder are required. The extra files
            // folder is optional.
            if (string.IsNullOrWhiteSpace(NewStorageLocation) || !Directory.Exists(NewFamiliesLocation))
            {
                _messenger.ShowError("Choose the library file and an existing folder of families.");
                return;
            }

            // The lookup is by directory and file name without extension. For example,
            // "C:\Libs\Doors.xml" gives the repository for "C:\Libs" and the key "Doors".
            if (_repositoryFactory.Construct(Path.GetDirectoryName(NewStorageLocation)).Get(Path.GetFileNameWithoutExtension(NewStorageLocation)).HasValue)
            {
                _messenger.ShowError("A library with this name already exists.");
                return;
            }

            // ChangeExtension forces the .xml extension: "Doors.lib" and "Doors" both become
            // "Doors.xml".
            var location = new FamiliesLibraryLocation(Path.ChangeExtension(NewStorageLocation, ".xml"));
            location.FamiliesLocations.Add(NewFamiliesLocation);
            if (!string.IsNullOrWhiteSpace(NewExtraFilesLocation))
            {
                location.ExtraFilesLocation.Add(NewExtraFilesLocation);
            }

            // The dialog closes first. The reading runs later, when the executor supplies the
            // UIApplication.
            CloseView(true);
            _asyncExecutor.Execute(uiApp => CreateLibrary(uiApp, location));
        }

        private void CreateLibrary(UIApplication uiApp, FamiliesLibraryLocation location)
        {
            // Settings are loaded again inside the queued job instead of reusing a copy held by
            // the dialog.
            var settings = _settingsRepository.Load();
            var familyReader = _familyReaderFactory.Construct(Tuple.Create(settings, location, uiApp));
            // With no family files found, the user is told and nothing is saved.
            if (familyReader.RfaFilePath.Count == 0)
            {
                _messenger.ShowMessage("Families were not found in selected folder and in it's subfolders.");
                return;
            }

            // If reading fails, the method returns without adding the library or publishing
            // anything.
            if (!familyReader.ReadFamilies())
            {
                return;
            }

            settings.AvailableLibraries.Add(location);
            // The new library becomes the active one, and is saved before the created event is
            // published.
            settings.ActiveLibraryID = location.ID;
            _settingsRepository.Save(settings);
            LoadLibraries();
            _eventAggregator.GetEvent<FamiliesLibraryLocationCreatedEvent>().Publish(location);
        }

        private void ExecuteSynchronizeCommand(object parameter)
        {
            // SelectedLibrary is captured before the dialog closes, so the queued job uses this
            // library.
            var location = SelectedLibrary;
            CloseView(true);
            _asyncExecutor.Execute(uiApp =>
            {
                var settings = _settingsRepository.Load();
                var wasTerminated = false;
                // Only a true result from the synchronisation publishes
                // FamiliesLibraryLocationChangedEvent.
                if (_familyReaderForSyncFactory.Construct(Tuple.Create(settings, location, uiApp))
                    .SynchriniseFamilies(ref wasTerminated, settings.DeleteBackupsOnSynchronization, false, false, false))
                {
                    _eventAggregator.GetEvent<FamiliesLibraryLocationChangedEvent>().Publish(location);
                }
            });
        }

        /// <summary>
        /// Removes the library from the settings and deletes its file; the first remaining library
        /// becomes active.
        /// </summary>
        private void ExecuteDeleteCommand(object parameter)
        {
            var location = SelectedLibrary;
            if (!_messenger.ShowYesNoMessage($"Delete the library '{location.StorageName}' and its file?"))
            {
                return;
            }

            var settings = _settingsRepository.Load();
            // Every entry with the same ID is removed.
            settings.AvailableLibraries.RemoveAll(l => l.ID == location.ID);
            // The first remaining library becomes active, or none if the list is now empty.
            settings.ActiveLibraryID = settings.AvailableLibraries.FirstOrDefault()?.ID;
            _settingsRepository.Save(settings);
            // The library file is deleted only after the settings without it have been saved.
            _repositoryFactory.Construct(location.StorageDirectory).Delete(location.StorageName);
            // Reloading moves the selection to the newly active library, which is null when none
            // remain.
            LoadLibraries();

            if (SelectedLibrary == null)
            {
                _eventAggregator.GetEvent<FamiliesLibraryLocationNullChangedEvent>().Publish();
            }

            // Publishes the deleted ID together with the library that is now selected, which may
            // be null.
            _eventAggregator.GetEvent<RepositoryDeletedAndSetActiveEvent>().Publish(Tuple.Create(location.ID, SelectedLibrary));
        }
    }
}
