/*
 * Lets the user choose the folder for extra files, which is the same setting
 * FamilyCreationViewModel checks before reading families. Settings are loaded from the settings
 * repository through DefaultSettingsFactory and wrapped for binding, and BrowseCommand writes the
 * chosen folder path into ExtraFilesLocation on that wrapper.
 */
namespace RalveDex.Revit.SmartBrowserDock.UI.ViewModels
{
    #region Imports

    using RalveDex.Repository.Repositories.Interfaces;
    using RalveDex.Revit.SmartBrowserDock.BusinessLogic.Settings;
    using RalveDex.Revit.SmartBrowserDock.UI.Base;
    using RalveDex.Revit.SmartBrowserDock.UI.Factories;
    using RalveDex.Revit.SmartBrowserDock.UI.Wrappers;
    using System;
    using System.Windows.Forms;

    #endregion Imports

    public class FamilyFilesLocationViewModel : ViewModelBase
    {
        private readonly IRepositoryWithMaybe<BrowseSettings> _settingsRepository;
        private BrowseSettingsWrapper _settings;

        #region Constructor

        public FamilyFilesLocationViewModel(IRepositoryWithMaybe<BrowseSettings> settingsRepository)
        {
            this._settingsRepository = settingsRepository;
            // Commands are created before settings load. BrowseCommand reads Settings only when it
            // runs, so this order causes no null access during construction.
            Initialize();
        }

        #endregion Constructor

        #region Properties

        public BrowseSettingsWrapper Settings
        {
            get
            {
                return this._settings;
            }
            set
            {
                this._settings = value;
                OnPropertyChanged("Settings");
            }
        }

        #endregion Properties

        #region Commands

        public RelayCommand BrowseCommand
        {
            get;
            private set;
        }

        public RelayCommand ReadFamiliesCommand
        {
            get;
            private set;
        }

        #endregion Commands

        #region Executed

        public void ExecuteBrowseCommand(Object parameter)
        {
            var folderBrowser = new FolderBrowserDialog();
            // ShowDialog blocks until the dialog closes, and any result other than OK leaves
            // ExtraFilesLocation unchanged.
            var result = folderBrowser.ShowDialog();

            if (result == System.Windows.Forms.DialogResult.OK)
            {
                // Only the wrapper changes here; nothing in this class writes the value back to
                // the repository.
                Settings.ExtraFilesLocation = folderBrowser.SelectedPath;
            }
        }

        #endregion Executed

        #region Initialize

        private void Initialize()
        {
            InitializeCommands();
            LoadSettings();
        }

        private void InitializeCommands()
        {
            BrowseCommand = new RelayCommand(ExecuteBrowseCommand);
        }

        private void LoadSettings()
        {
            // With no stored settings, as on a first run, default settings are built and saved.
            Settings = new BrowseSettingsWrapper(new DefaultSettingsFactory()
                .Construct(_settingsRepository));
        }

        #endregion Initialize
    }
}
