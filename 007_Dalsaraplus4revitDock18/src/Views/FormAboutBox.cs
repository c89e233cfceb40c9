/*
 * Shows a fixed-size WinForms dialog, centred on screen, holding one label that fills it with the
 * dock's name, its maker and its version.
 */
using System.Reflection;
using System.Windows.Forms;

namespace Dalsara.plus4revitDock18.Views
{
    /// <summary>
    /// The dock's name, maker and version.
    /// </summary>
    public class FormAboutBox : Form
    {
        public FormAboutBox()
        {
            Text = Ac.Mui.Localization.GetString("FormAboutBox", "About");
            Width = 360;
            Height = 160;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterScreen;
            // The version is read from the executing assembly, which is this dock's own, so it
            // follows each build.
            Controls.Add(new Label
            {
                Dock = DockStyle.Fill,
                TextAlign = System.Drawing.ContentAlignment.MiddleCenter,
                Text = "TOOLS 4 BIM Dock\nPELRELIA\n" + Assembly.GetExecutingAssembly().GetName().Version
            });
        }
    }
}
