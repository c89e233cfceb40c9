/*
 * Shows the text in an OK-only message box with the given icon, captioned with the component's
 * display name.
 */
using System.Windows.Forms;

namespace RalveDex.Revit.Extentions.Utilities
{
    public static partial class MessageBoxUtilities
    {
        public static DialogResult ShowText(string text, MessageBoxIcon icon) =>
            MessageBox.Show(text, RalveDex.Utilities.AppDomainUtils.ConfigAppDomain.GetComponentDisplayName(), MessageBoxButtons.OK, icon);
    }
}
