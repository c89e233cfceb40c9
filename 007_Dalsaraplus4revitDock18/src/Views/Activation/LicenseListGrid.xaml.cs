/*
 * User control hosting the license grid, with a wheel handler that scrolls two lines per wheel
 * event.
 */
using System.Windows.Controls;
using System.Windows.Input;

namespace Dalsara.plus4revitDock18.Views.Activation
{
    public partial class LicenseListGrid : UserControl
    {
        public LicenseListGrid()
        {
            InitializeComponent();
        }

        private void ScrollViewer_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            ScrollViewer scrollViewer = sender as ScrollViewer;
            // Only the sign of Delta is used, so a larger wheel delta still moves two lines.
            if (e.Delta > 0)
            {
                scrollViewer.LineUp();
                scrollViewer.LineUp();
            }
            else
            {
                scrollViewer.LineDown();
                scrollViewer.LineDown();
            }

            // Marking the event handled stops the default wheel scrolling, so only the two-line
            // step applies.
            e.Handled = true;
        }
    }

}
