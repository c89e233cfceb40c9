using System.Windows;
using Dalsara.plus4revitDock18.Models.NLM;

namespace Dalsara.plus4revitDock18.Views.Activation
{
    /// <summary>
    /// The network licences borrowed from the distributor (the licence client's features).
    /// </summary>
    public partial class CheckoutDialog : Window
    {
        public CheckoutDialog()
        {
            InitializeComponent();
            DataContext = new CurrentCheckoutModel();
        }
    }
}
