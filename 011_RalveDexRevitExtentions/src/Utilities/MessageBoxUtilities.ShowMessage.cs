using System.Windows.Forms;

namespace RalveDex.Revit.Extentions.Utilities
{
    public static partial class MessageBoxUtilities
    {
        /// <summary>Shows a message with the add-in's caption; isInFront keeps it above other windows.</summary>
        public static DialogResult ShowMessage1(string message, MessageBoxIcon icon, bool isInApp, bool isInFront)
        {
            var options = isInFront ? MessageBoxOptions.DefaultDesktopOnly : 0;
            return MessageBox.Show(message, RalveDex.Utilities.AppDomainUtils.ConfigAppDomain.GetComponentName(), MessageBoxButtons.OK, icon, MessageBoxDefaultButton.Button1, options);
        }
    }
}
