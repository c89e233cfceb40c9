namespace Dalsara.plus4revitDock18.Views
{
    /// <summary>
    /// The header of a tool's menu: its name, help and about.
    /// </summary>
    public partial class MenuHeader : System.Windows.Controls.UserControl
    {
        public MenuHeader()
        {
            InitializeComponent();
        }
    }
}
