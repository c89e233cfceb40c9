/*
 * Groups the child view models that make up the main browser panel and exposes a command that
 * opens the options dialog. The constructor only stores the children it is given;
 * MainViewModelProvider creates them and connects them through a shared event aggregator. The
 * options dialog is built on the stored options view model each time the command runs.
 */
using RalveDex.Revit.SmartBrowserDock.BusinessLogic.Model.Data;
using RalveDex.Revit.SmartBrowserDock.UI.Base;
using RalveDex.Revit.SmartBrowserDock.UI.Views;

namespace RalveDex.Revit.SmartBrowserDock.UI.ViewModels
{
    public class MainMultiViewModel : ViewModelBase
    {
        #region Properties

        public FamilyListMultiViewModel FamilyListViewModel { get; private set; }

        public FamilyRepositoriesMultiViewModel FamilyRepositoriesViewModel { get; private set; }

        public FamilyTypesViewModel FamilyTypesViewModel { get; private set; }

        /// <summary>
        /// Holds the type parameters view model under a family-parameters name.
        /// </summary>
        public TypeParametersViewModel FamilyParametersViewModel { get; private set; }

        public FamilyFiltersViewModel FamilyFiltersViewModel { get; private set; }

        public OptionsMainViewMultiModel OptionsMainViewModel { get; private set; }

        public FamilyControlViewModel FamilyControlViewModel { get; private set; }

        #endregion Properties

        #region Commands

        public RelayCommand ShowOptionsCommand { get; private set; }

        #endregion Commands

        #region Constructor

        public MainMultiViewModel(FamilyListMultiViewModel familyListViewModel,
            FamilyControlViewModel familyControlViewModel,
            FamilyRepositoriesMultiViewModel familyCollectionViewModel,
            FamilyTypesViewModel familyTypesViewModel,
            TypeParametersViewModel familyParametersViewModel,
            FamilyFiltersViewModel familyFiltersViewModel,
            OptionsMainViewMultiModel optionsMainViewModel)
        {
            this.FamilyListViewModel = familyListViewModel;
            this.FamilyControlViewModel = familyControlViewModel;
            // The constructor's familyCollectionViewModel argument is stored here.
            this.FamilyRepositoriesViewModel = familyCollectionViewModel;
            this.FamilyTypesViewModel = familyTypesViewModel;
            this.FamilyParametersViewModel = familyParametersViewModel;
            this.FamilyFiltersViewModel = familyFiltersViewModel;
            this.OptionsMainViewModel = optionsMainViewModel;

            Initialize();
        }

        #endregion Constructor

        #region Initialization

        private void Initialize()
        {
            InitializeCommands();
        }

        private void InitializeCommands()
        {
            ShowOptionsCommand = new RelayCommand(ExecuteShowOptionsCommand);
        }

        private void ExecuteShowOptionsCommand(object obj)
        {
            // Each run creates a new window over the same options view model, so state kept in
            // that view model carries over between openings; ShowDialog blocks until the window
            // closes.
            OptionsMultiMainView view = new OptionsMultiMainView(OptionsMainViewModel);
            view.ShowDialog();
        }

        #endregion Initialization
    }
}
