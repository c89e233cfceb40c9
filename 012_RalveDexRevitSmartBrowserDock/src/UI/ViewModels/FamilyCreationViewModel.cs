/*
 * Lets the user choose the folder that holds family files and then starts reading them. Settings
 * come from the settings repository through DefaultSettingsFactory and are wrapped for binding.
 * Choosing a folder sets FamiliesLocation, and a change handler then re-evaluates whether
 * ReadFamiliesCommand can run. Running the command first asks the user to confirm when the
 * extra-files folder is missing, then publishes OptionViewCloseEvent and hands ReadFamilies to the
 * executor, which supplies the UIApplication. ReadFamilies builds a reader from the settings
 * model, either reads or reports an empty folder, and publishes RepositoryCreatedEvent in both
 * cases.
 */
namespace RalveDex.Revit.SmartBrowserDock.UI.ViewModels
{
    #region Imports

    using RalveDex.Repository.Data.Factory.Interfaces;
    using RalveDex.Repository.Repositories.Interfaces;
    using RalveDex.Revit.SmartBrowser.ParameterUtils;
    using RalveDex.Revit.SmartBrowserDock.BusinessLogic.Settings;
    using RalveDex.Revit.SmartBrowserDock.Common.Executer;
    using RalveDex.Revit.SmartBrowserDock.Common.Messaging;
    using RalveDex.Revit.SmartBrowserDock.UI.Base;
    using RalveDex.Revit.SmartBrowserDock.UI.Events;
    using RalveDex.Revit.SmartBrowserDock.UI.Factories;
    using RalveDex.Revit.SmartBrowserDock.UI.Wrappers;
    using Autodesk.Revit.UI;
    using Prism.Events;
    using System;
    using System.IO;
    using System.Windows.Forms;

    #endregion Imports

    public class FamilyCreationViewModel : ViewModelBase
    {
        private readonly IRepositoryWithMaybe<BrowseSettings> _settingsRepository;
        /// <summary>
        /// Builds a FamilyReader from the settings model paired with the UIApplication that the
        /// executor supplies, so a new reader is made for each read.
        /// </summary>
        private readonly IFactory<FamilyReader, Tuple<BrowseSettings, UIApplication>> _familyReaderFactory;
        private readonly IFactory<IRepositoryWithMaybe<string>, string> _repositoryFactory;
        private readonly IAsyncExecutor _asyncExecutor;
        private BrowseSettingsWrapper _settings;
        private IEventAggregator _eventAggregator;
        private IMessenger _messageService;

        #region Constructors

        public FamilyCreationViewModel(
            IEventAggregator eventAggregator,
            IRepositoryWithMaybe<BrowseSettings> settingsRepository,
            IFactory<FamilyReader, Tuple<BrowseSettings, UIApplication>> familyReaderFactory,
            IFactory<IRepositoryWithMaybe<string>, string> repositoryFactory,
            IAsyncExecutor asyncExecutor,
            IMessenger messageService)
        {
            this._eventAggregator = eventAggregator;
            this._settingsRepository = settingsRepository;
            this._familyReaderFactory = familyReaderFactory;
            this._repositoryFactory = repositoryFactory;
            this._asyncExecutor = asyncExecutor;
            this._messageService = messageService;
            // Runs after every field is assigned, because loading settings uses the settings
            // repository and the later steps need Settings to be set.
            Initialize();
        }

        #endregion Constructors

        #region Public Properties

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

        #endregion Public Properties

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

        #region Execution

        public void ExecuteBrowseCommand(Object parameter)
        {
            var folderBrowser = new FolderBrowserDialog();
            // Any result other than OK leaves FamiliesLocation unchanged. Setting it is the change
            // that the handler in InitializeHandlers listens for.
            var result = folderBrowser.ShowDialog();

            if (result == System.Windows.Forms.DialogResult.OK)
            {
                Settings.FamiliesLocation = folderBrowser.SelectedPath;
            }
        }

        private void ExecuteReadFamilies(Object obj)
        {
            // If the extra-files folder is missing and the user answers no, nothing is published
            // and the read never starts.
            if (!CanReadFamiles())
            {
                return;
            }

            this._eventAggregator.GetEvent<OptionViewCloseEvent>().Publish(true);

            // The options view is told to close before the read is handed off. ReadFamilies gets
            // its UIApplication from the executor, not from this class.
            this._asyncExecutor.Execute(new Action<UIApplication>(uiApp => ReadFamilies(uiApp)));
        }

        private bool CanExecuteReadFamilies(Object obj)
        {
            // Enables the read only when the families folder exists. The handler in
            // InitializeHandlers asks for this again whenever FamiliesLocation changes.
            return Directory.Exists(Settings.FamiliesLocation);
        }

        private void ReadFamilies(Autodesk.Revit.UI.UIApplication uiApp)
        {
            var familyReader = this._familyReaderFactory.Construct(new Tuple<BrowseSettings, UIApplication>(Settings.Model, uiApp));
            // An empty RfaFilePath list only shows a message, and ReadFamilies is not called on
            // the reader.
            if (familyReader.RfaFilePath.Count == 0)
            {
                this._messageService.ShowMessage("Families were not found in selected folder and in it's subfolders.");
            }
            else
            {
                familyReader.ReadFamilies();
            }

            // Published in both branches, so listeners receive the settings name even when no
            // families were read.
            this._eventAggregator.GetEvent<RepositoryCreatedEvent>().Publish(Settings.FullNameWithoutExtension);
        }

        private bool CanReadFamiles()
        {
            var isContinued = true;
            // Directory.Exists is false for a path that is empty, unset or does not exist, which
            // here only means thumbnails and 3D files are skipped.
            if (!Directory.Exists(Settings.ExtraFilesLocation))
            {
                isContinued = this._messageService.ShowYesNoMessage("Family thumbnails and 3D DWF files will not be created,\nbecause location which you provided doesn't exist.\nWould you like to continue?");
            }

            return isContinued;
        }

        #endregion Execution

        #region Initialize

        /// <summary>
        /// LoadSettings must come first, because InitializeHandlers subscribes to
        /// Settings.PropertyChanged and would throw a NullReferenceException if Settings were null.
        /// </summary>
        private void Initialize()
        {
            LoadSettings();
            InitializeHandlers();
            InitializeCommands();
        }

        private void InitializeHandlers()
        {
            // The handler is attached to the wrapper present at this point. It reaches
            // ReadFamiliesCommand only when it fires, so the command can still be created
            // afterwards in InitializeCommands.
            Settings.PropertyChanged += (s, e) =>
            {
                if (e.PropertyName.Equals("FamiliesLocation"))
                {
                    this.ReadFamiliesCommand.OnCanExecuteChanged();
                }
            };
        }

        private void InitializeCommands()
        {
            BrowseCommand = new RelayCommand(ExecuteBrowseCommand);
            ReadFamiliesCommand = new RelayCommand(ExecuteReadFamilies, CanExecuteReadFamilies);
        }

        private void LoadSettings()
        {
            // With no stored settings, as on a first run, default settings are built and saved.
            Settings = new BrowseSettingsWrapper(new DefaultSettingsFactory()
                .Construct(this._settingsRepository));
        }

        #endregion Initialize
    }
}
