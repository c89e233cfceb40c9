/*
 * Code-behind for the dockable pane control. The view model is either passed in directly or
 * fetched from a provider when the control first loads. The pane registers docked on the left,
 * tabbed behind the Properties palette and 600 units wide, and on load the family repositories
 * view model is told the view is ready.
 */
using RalveDex.Revit.SmartBrowserDock.UI.ViewModels;
using Autodesk.Revit.UI;
using System.Windows;
using System.Windows.Controls;
using RalveDex.Common.ValueProviders.Interfaces;

namespace RalveDex.Revit.SmartBrowserDock.UI.Views
{
    public partial class MainMultiView : UserControl, IDockablePaneProvider
    {
        private IProvider<MainMultiViewModel> _mainViewModelProvider;

        public MainMultiView(MainMultiViewModel viewModel)
        {
            InitializeComponent();
            DataContext = viewModel;
            Loaded += MainView_Loaded;
        }

       

        public MainMultiView(IProvider<MainMultiViewModel> mainViewModelProvider)
        {
            _mainViewModelProvider = mainViewModelProvider;
            InitializeComponent();
            Loaded += MainView_Loaded;
        }

        private void MainView_Loaded(object sender, RoutedEventArgs e)
        {
            // With the provider constructor, DataContext is set only here. The handler then
            // unhooks itself, so the setup runs on the first Loaded alone, because WPF can raise
            // Loaded again when the control is re-parented.
            if (_mainViewModelProvider != null)
                DataContext = _mainViewModelProvider.Provide();
            ((MainMultiViewModel)DataContext).FamilyRepositoriesViewModel.ViewLoaded();
            Loaded -= MainView_Loaded;
        }

        public void SetupDockablePane(DockablePaneProviderData data)
        {
            data.FrameworkElement = this as FrameworkElement;
            data.InitialState = new DockablePaneState();
            data.InitialState.DockPosition = DockPosition.Left;
            data.InitialState.TabBehind = DockablePanes.BuiltInDockablePanes.PropertiesPalette;
            data.FrameworkElement.Width = 600;
        }
    }
}
