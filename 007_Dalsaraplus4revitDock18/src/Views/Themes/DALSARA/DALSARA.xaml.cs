/*
 * Opens any clicked hyperlink in this resource dictionary by passing its NavigateUri to the shell
 * through Process.Start, with no special handling for mail links.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;

namespace Dalsara.plus4revitDock18.Views.Themes.DALSARA
{
    /// <summary>
    /// Interaction logic for DALSARA.xaml
    /// </summary>
    public partial class DALSARA : ResourceDictionary
    {
        private void Hyperlink_MouseLeftButtonDown(object sender, MouseEventArgs e)
        {
            Hyperlink link = (Hyperlink)sender;
            System.Diagnostics.Process.Start(link.NavigateUri.ToString());
        }
    }
}
