/*
 * Page whose constructor only loads its XAML-defined content and adds no logic.
 */
using System.Windows;
using System.Windows.Controls;

namespace Dalsara.plus4revitDock18.Views.Activation
{
    public partial class CurrentCheckoutPage : Page
    {
        public CurrentCheckoutPage()
        {
            InitializeComponent();
        }
    }
}
