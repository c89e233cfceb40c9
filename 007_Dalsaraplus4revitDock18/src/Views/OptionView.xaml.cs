/*
 * Code-behind for a WPF options window bound to an OptionViewModel. The constructor throws
 * ArgumentNullException for a null view model, loads the XAML, sets the view model as data context
 * and hooks Closed. As a result, every close of the window calls CloseView(true) on that view
 * model.
 */
using Dalsara.plus4revitDock18.Utils;
using System;
using System.Resources;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;

namespace Dalsara.plus4revitDock18.Views
{
    /// <summary>
    /// Interaction logic for OptionView.xaml
    /// </summary>
    public partial class OptionView : System.Windows.Window
    {
        public OptionView(ViewModels.OptionViewModel viewModel)
        {
            if( viewModel == null )
            {
                throw new System.ArgumentNullException( "viewModel" );
            }

            InitializeComponent();
            this.Closed += this.OptionView_Closed;
            this.DataContext = viewModel;
            this.Loaded += OptionView_Loaded;
        }

        private void OptionView_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
        }

        private void OptionView_Closed( object sender, EventArgs e )
        {
            (this.DataContext as ViewModels.OptionViewModel).CloseView(true);
        }
    }
}
