/*
 * User control whose constructor only loads its XAML-defined content and adds no behavior in code.
 */
using Dalsara.plus4revitDock18.Models.Activation;
using Dalsara.plus4revitDock18.Utils;
using System.Windows.Controls;

namespace Dalsara.plus4revitDock18.Views.Activation
{
    public partial class UserControl1 : UserControl
    {
        public UserControl1()
        {
            InitializeComponent();
        }
    }
}
