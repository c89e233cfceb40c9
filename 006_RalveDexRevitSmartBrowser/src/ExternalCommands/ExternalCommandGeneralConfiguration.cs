using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using RalveDex.Revit.SmartBrowser.CommonFunctions;
using RalveDex.Revit.SmartBrowser.Forms;

namespace RalveDex.Revit.SmartBrowser.ExternalCommands
{
    /// <summary>
    /// give the ability to open general configuration
    /// </summary>
    public class ExternalCommandGeneralConfiguration
    {
        /// <summary>
        /// Opens the general configuration.
        /// </summary>
        /// <param name="uiApp">The UI application.</param>
        /// <param name="message">The message.</param>
        /// <param name="elements">The elements.</param>
        /// <returns></returns>
        public static Result ZALTEZAExecute(UIApplication uiApp, ref string message, ElementSet elements)
        {
            // Closes the family browser and DWF viewer windows before the modal configuration
            // dialog opens. The command reports Succeeded whatever the dialog returns.
            Utilities.FamilyBrowserFormShutDown();
            Utilities.DWFViewerFormShutDown();
            GeneralConfigurationForm generalConfigurationForm = new GeneralConfigurationForm(uiApp);
            generalConfigurationForm.ShowDialog();
            return Result.Succeeded;
        }
    }
}
