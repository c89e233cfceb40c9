/*
 * Edits the information record of a library and saves it back to the library's storage location.
 * The record is loaded on the first read of FileInformation: settings are reread, a repository is
 * built for the active library's location, and the first record is wrapped for change and error
 * tracking. OK stamps the modification time when there are edits and then saves. Cancel asks for
 * confirmation before discarding edits. The Close handler clears the cached wrapper, so the next
 * read loads the record again.
 */
using System;
using RalveDex.Revit.SmartBrowserDock.BusinessLogic.Settings;
using RalveDex.Revit.SmartBrowserDock.UI.Base;
using RalveDex.Revit.SmartBrowserDock.UI.Wrappers;
using System.Linq;

using RalveDex.Repository.Repositories.Implementations;
using RalveDex.Repository.Repositories.Interfaces;
using RalveDex.Repository.Data.Xml.Implemantations;
using RalveDex.Repository.Data.Factory.Interfaces;
using RalveDex.Revit.SmartBrowserDock.BusinessLogic.Model.Data;
using RalveDex.Revit.SmartBrowserDock.Common.Messaging;

namespace RalveDex.Revit.SmartBrowserDock.UI.ViewModels
{
    /// <summary>
    /// Edits the information file of the active library; the settings are read again each time the
    /// information is loaded, so each opening shows the library active then.
    /// </summary>
    public class FileInformationMultiViewModel : ViewModelBase
    {
        private IFactory<IRepositoryWithMaybe<XmlInformation>, string> _fileInformationRepositoryFactory;
        private IRepository<BrowseSettingsv2> _settingsRepository;
        private IMessenger _messageService;

        /// <summary>
        /// Cached wrapper; null means the next read of FileInformation loads it again.
        /// </summary>
        private XmlInformationWrapper _fileInformation;
        /// <summary>
        /// Chosen during the load, so OK saves to the library that was active when the record was
        /// read. The FileInformation read just before the save guarantees the load has happened.
        /// </summary>
        private IRepositoryWithMaybe<XmlInformation> _fileInfoRepository;

        public XmlInformationWrapper FileInformation
        {
            get
            {
                if (_fileInformation == null)
                {
                    _fileInformation = LoadFileInformation();
                }
                return _fileInformation;
            }
        }
        public BrowseSettingsv2 Settings { get; private set; }

        public RelayCommand OkCommand { get; private set; }
        public RelayCommand CancelCommand { get; private set; }

        public FileInformationMultiViewModel(IFactory<IRepositoryWithMaybe<XmlInformation>, string> fileInformationRepositoryFactory,
            IRepository<BrowseSettingsv2> configProvider,
            IMessenger messageService)
        {
            this._fileInformationRepositoryFactory = fileInformationRepositoryFactory;
            this._settingsRepository = configProvider;
            this._messageService = messageService;

            Initialize();
        }

        #region Private methods

        private void ExecuteOkCommand(object obj)
        {
            if (FileInformation.HasChanges)
            {
                // The stamp is recorded to the minute in 24-hour form and is set only when edits
                // exist, although the save below runs either way.
                FileInformation.DateModified = DateTime.Now.ToString("yyyy-MM-dd HH:mm");
            }
            FileInformation.AcceptChanges();
            this._fileInfoRepository.Save(FileInformation.Model);
            this.CloseView(true);
        }

        private bool CanExecuteOkCommand(object obj)
        {
            return !FileInformation.HasErrors;
        }

        private void ExecuteCancelCommand(object obj)
        {
            // Asks for confirmation only when there are unsaved edits.
            if (CanClose(null))
                this.CloseView(true);
        }

        public override bool CanClose(object parameter)
        {
            // Short-circuits, so the question is shown only when there are unsaved edits;
            // otherwise closing is allowed at once.
            return !FileInformation.HasChanges
                || this._messageService.ShowYesNoMessage("Are you sure you want to cancel all changes?");
        }

        private XmlInformationWrapper LoadFileInformation()
        {
            // Reloaded here rather than relying on the constructor's read, so a change of active
            // library since construction is picked up.
            LoadSettings();
            this._fileInfoRepository = this._fileInformationRepositoryFactory.Construct(Settings.ActiveLibrary().StorageLocation);
            // Takes the first stored record, or a new empty XmlInformation when the repository
            // holds none.
            XmlInformationWrapper fileInformation = _fileInfoRepository.Get()
                .Select(m => new XmlInformationWrapper(m))
                .FirstOrDefault()
                ?? new XmlInformationWrapper(new XmlInformation());

            InitializeFileInformation(fileInformation);
            return fileInformation;
        }

        #endregion

        #region Initialization

        private void Initialize()
        {
            LoadSettings();
            InitializeCommands();
            InitializeHandlers();
        }

        private void LoadSettings()
        {
            Settings = this._settingsRepository.Load();
        }

        private void InitializeCommands()
        {
            OkCommand = new RelayCommand(ExecuteOkCommand, CanExecuteOkCommand);
            CancelCommand = new RelayCommand(ExecuteCancelCommand);
        }

        private void InitializeHandlers()
        {
            // Dropping the cache discards any unsaved wrapper and forces a fresh load on the next
            // read.
            this.Close += b => this._fileInformation = null;
        }

        private void InitializeFileInformation(XmlInformationWrapper fileInformation)
        {
            // Attached to each new wrapper, because every load creates a new one; errors appearing
            // or clearing update OK's availability.
            fileInformation.ErrorsChanged += (s, e) => OkCommand.OnCanExecuteChanged();
        }
        #endregion
    }
}
