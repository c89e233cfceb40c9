using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using RalveDex.Revit.SmartBrowser.Forms;
using System.Windows.Forms;

namespace RalveDex.Revit.SmartBrowser.ExternalCommands
{
    public class ExternalCommandSubCategoriesDataLoadConfiguration
    {
        /// <summary>
        /// Opens the load settings.
        /// </summary>
        /// <param name="uiApp">The UI application.</param>
        /// <param name="message">The message.</param>
        /// <param name="elements">The elements.</param>
        /// <returns></returns>
        internal static Result ZALTEZAExecute(UIApplication uiApp, ref string message, ElementSet elements)
        {
            // Reports Succeeded only when the load settings dialog closes with OK. Unlike the
            // other settings commands, it does not close the browser windows first.
            LoadSettingsForm loadSettingsForm = new LoadSettingsForm();
            if (loadSettingsForm.ShowDialog() == DialogResult.OK)
            {
                return Result.Succeeded;
            }
            return Result.Cancelled;
        }
    }
}
