/*
 * Window code-behind bound to a FileInformationMultiViewModel that wires closing both ways. The
 * view model's Close event closes the window, and a user close first asks the view model's
 * CanClose.
 */
using System.Windows;
using RalveDex.Revit.SmartBrowserDock.UI.Base;
using RalveDex.Revit.SmartBrowserDock.UI.ViewModels;

namespace RalveDex.Revit.SmartBrowserDock.UI.Views
{
    public partial class FileInformationMultiView : Window
    {

        public FileInformationMultiView(FileInformationMultiViewModel viewModel)
        {




            InitializeComponent();
            DataContext = viewModel;
            Closing += ViewClosing;
            viewModel.Close += CloseView;


        }

        private void CloseView(bool result)
        {
            ViewModelBase viewModel = (ViewModelBase)DataContext;
            viewModel.Close -= CloseView;
            Closing -= ViewClosing;
            // ViewClosing is unhooked before Close, so a close started by the view model skips the
            // CanClose check and does not call back into the view model.
            Close();

        }

        private void ViewClosing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            var viewModel = (ViewModelBase)DataContext;

            if (!viewModel.CanClose(null))
            {
                e.Cancel = true;
                return;
            }

            // Unsubscribing before CloseView(true) means any Close event it raises will not reach
            // this window's CloseView.
            viewModel.Close -= CloseView;
            viewModel.CloseView(true);
        }
    }
}
