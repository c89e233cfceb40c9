/*
 * Defines three code-behind classes: a user control that only loads its XAML, and two windows.
 * Each window takes a view model, gives it CloseReport as its CloseParent callback, and uses a
 * view model as its DataContext.
 */
using System.Windows;
using System.Windows.Controls;

namespace Dalsara.plus4revitDock18.Views.Themes.General.Templates
{
    /// <summary>
    /// Interaction logic for UserInfoView.xaml
    /// </summary>
    public partial class UserInfoView : UserControl
    {
        public UserInfoView()
        {
            InitializeComponent();

        }
    }
    public partial class LicensesRaportView : Window
    {
        public LicensesRaportView(ViewModels.LicensesRaportViewModel viewModel)
        {
            // Wiring the callback lets the view model close this window by invoking it. A null
            // viewModel throws here, before the window is built.
            viewModel.UserInfoViewModel.CloseParent = CloseReport;
            InitializeComponent();
            this.DataContext = viewModel;
        }
        private void SendEnquiry(object sender, RoutedEventArgs e)
        {
            
        }
        public void CloseReport()
        {
            this.Close();
        }
    }
    public partial class ContactUsView : Window
    {
        public ContactUsView(ViewModels.UserInfoViewModel viewModel)
        {
            // Here the view model passed in is itself the DataContext whose CloseParent closes
            // this window.
            viewModel.CloseParent = CloseReport;
            InitializeComponent();
            this.DataContext = viewModel;
        }
        public void CloseReport()
        {
            this.Close();
        }
    }
}
