/*
 * Tracks the family and type chosen elsewhere in the UI, and exposes commands that load the
 * family, load one of its types, open it or open a search dialog. Choices arrive as
 * event-aggregator events and are written through the Family and FamilyType setters. Each setter
 * raises PropertyChanged, and the handler set up in InitializeHandlers reacts by refreshing
 * command availability and the two selection flags. Every call to the family manager is preceded
 * by a check that the family file still exists on disk; a missing file produces an error through
 * the messenger instead.
 */
using RalveDex.Revit.SmartBrowserDock.BusinessLogic.Managers;
using RalveDex.Revit.SmartBrowserDock.BusinessLogic.Model.Data;
using RalveDex.Revit.SmartBrowserDock.UI.Base;
using RalveDex.Revit.SmartBrowserDock.UI.Events;
using RalveDex.Revit.SmartBrowserDock.Common.Messaging;
using RalveDex.Revit.SmartBrowserDock.UI.Wrappers;
using Prism.Events;
using System.IO;
using RalveDex.Revit.SmartBrowserDock.UI.Views;

namespace RalveDex.Revit.SmartBrowserDock.UI.ViewModels
{
    public class FamilyControlViewModel : ViewModelBase
    {
        #region Init

        private IEventAggregator _eventAggregator;
        private IFamilyManager _familyManager;
        /// <summary>
        /// Each search dialog opened by SearchCommand is given this same instance.
        /// </summary>
        private FamilySearchMainViewModel _familySearchMainViewModel;
        private IMessenger _messenger;
        private FamilyModel _family;
        private TypeModelWrapper _familyType;

        public FamilyModel Family
        {
            get => _family;
            set
            {
                _family = value;
                OnPropertyChanged(nameof(Family));
            }
        }

        /// <summary>
        /// Read-only and computed, so the handler raises its change notification whenever Family
        /// changes.
        /// </summary>
        public bool IsFamilySelected => Family != null;
        public bool IsFamilyTypeSelected => FamilyType != null;

        public TypeModelWrapper FamilyType
        {
            get => _familyType;
            set
            {
                _familyType = value;
                OnPropertyChanged(nameof(FamilyType));
            }
        }

        #endregion Init

        #region Commands

        public RelayCommand LoadCommand { get; private set; }
        public RelayCommand LoadTypeCommand { get; private set; }
        public RelayCommand OpenCommand { get; private set; }
        public RelayCommand SearchCommand { get; private set; }

        #endregion Commands

        #region Constructor

        public FamilyControlViewModel(
            IEventAggregator eventAggregator,
            FamilySearchMainViewModel familySearchMainViewModel,
            IFamilyManager familyManager,
            IMessenger messenger)
        {
            this._eventAggregator = eventAggregator;
            this._familySearchMainViewModel = familySearchMainViewModel;
            this._familyManager = familyManager;
            this._messenger = messenger;

            Initialize();
        }

        #endregion Constructor

        #region Initialization

        /// <summary>
        /// The handler set up first reads the command properties, which stay null until
        /// InitializeCommands runs, so neither property may change before construction finishes.
        /// </summary>
        private void Initialize()
        {
            InitializeHandlers();
            SubscribeEvents();
            InitializeCommands();
        }

        private void InitializeHandlers()
        {
            // LoadTypeCommand is refreshed for both properties, while Load and Open depend only on
            // Family.
            PropertyChanged += (s, e) =>
            {
                if (e.PropertyName == nameof(Family))
                {
                    LoadTypeCommand.OnCanExecuteChanged();
                    LoadCommand.OnCanExecuteChanged();
                    OpenCommand.OnCanExecuteChanged();

                    OnPropertyChanged(nameof(IsFamilySelected));
                }

                if (e.PropertyName == nameof(FamilyType))
                {
                    LoadTypeCommand.OnCanExecuteChanged();
                    OnPropertyChanged(nameof(IsFamilyTypeSelected));
                }
            };
        }

        private void SubscribeEvents()
        {
            _eventAggregator.GetEvent<FamilyChangedEvent>().Subscribe(ChangeFamily);
            _eventAggregator.GetEvent<TypeChangedEvent>().Subscribe(ChangedType);
            // Lets other views open a family directly with their own model, without passing
            // through OpenCommand's can-execute check.
            _eventAggregator.GetEvent<OpenFamilyEvent>().Subscribe(OpenFamily);
        }

        private void InitializeCommands()
        {
            // Availability checks only the type; the family is checked when the command runs.
            LoadTypeCommand = new RelayCommand(
            ExecuteLoadTypeCommand,
            IsFammilyTypeSelected);

            LoadCommand = new RelayCommand(
            ExecuteLoadCommand,
            IsFammilySelected);

            OpenCommand = new RelayCommand(
            ExecuteOpenCommand,
            IsFammilySelected);

            SearchCommand = new RelayCommand(
            ExecuteSearchCommand);
        }

        #endregion Initialization

        #region Methods

        public void ExecuteLoadCommand(object parameter)
        {
            if (!ValidateFamily(_family))
                return;
            _familyManager.Load(_family);
        }

        public void ExecuteLoadTypeCommand(object parameter)
        {
            // The family is checked first, so a missing file shows its message; a type with a
            // blank name then returns silently, without a message.
            if (!ValidateFamily(_family) || !ValidateFamilyType(_familyType))
                return;

            _familyManager.LoadType(_family, _familyType);
        }

        public void ExecuteOpenCommand(object parameter)
        {
            // Routed through OpenFamily so the command and the OpenFamilyEvent path share the same
            // validation.
            OpenFamily(_family);
        }

        public void ExecuteSearchCommand(object parameter)
        {
            FamilySearchMainView view = new FamilySearchMainView(_familySearchMainViewModel);
            // ShowDialog blocks until the user closes the search window.
            view.ShowDialog();
        }

        /// <summary>
        /// Same test as IsFamilySelected, in the signature RelayCommand expects for a can-execute
        /// check; the parameter is ignored.
        /// </summary>
        public bool IsFammilySelected(object parameter)
        {
            return Family != null;
        }

        public bool IsFammilyTypeSelected(object parameter)
        {
            return FamilyType != null;
        }

        public void OpenFamily(FamilyModel family)
        {
            if (!ValidateFamily(family))
                return;
            _familyManager.Open(family);
        }

        private void ChangeFamily(FamilyModel family)
        {
            Family = family;
        }

        private void ChangedType(TypeModelWrapper familyType)
        {
            FamilyType = familyType;
        }

        private bool ValidateFamily(FamilyModel model)
        {
            // Called with a family the can-execute checks did not gate in OpenFamily, so a null
            // model shows the message as well.
            if (!File.Exists(model?.Path))
            {
                _messenger.ShowError("Family file doesn't exist anymore.");
                return false;
            }

            return true;
        }

        private bool ValidateFamilyType(TypeModelWrapper model)
        {
            // False for a null wrapper or a null, empty or whitespace-only name, for example "  ".
            return !string.IsNullOrWhiteSpace(model?.Name);
        }

        #endregion Methods
    }
}
