/*
 * Window bound to its view model. It closes when the view model raises Close, and detaches that
 * handler once closed.
 */
using System.Windows;
using RalveDex.Revit.SmartBrowserDock.UI.ViewModels;

namespace RalveDex.Revit.SmartBrowserDock.UI.Views
{
    public partial class OptionsMultiMainView : Window
    {
        public OptionsMultiMainView(OptionsMainViewMultiModel viewModel)
        {
            InitializeComponent();
            DataContext = viewModel;
            System.Action<bool> close = result => Close();
            viewModel.Close += close;
            Closed += (s, e) => viewModel.Close -= close;
        }
    }
}
