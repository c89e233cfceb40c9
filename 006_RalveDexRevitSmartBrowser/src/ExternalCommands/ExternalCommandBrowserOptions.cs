/*
 * Opens the browser options dialog modally, after first closing the family browser and DWF viewer
 * forms. The dialog gets its general options and, unless StartUp.HideCompanyTab is set, its
 * company options before it is shown, and the command returns Succeeded once it closes.
 */
using RalveDex.Revit.SmartBrowser.Applications;
using RalveDex.Revit.SmartBrowser.CommonFunctions;
using RalveDex.Revit.SmartBrowser.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System.Windows.Forms;

namespace RalveDex.Revit.SmartBrowser.ExternalCommands
{
    /// <summary>
    /// Open Browser Options
    /// </summary>
    public class ExternalCommandBrowserOptions
    {

        public static Result ZALTEZAExecute(UIApplication uiApp, ref string message, ElementSet elements)
        {
            Utilities.FamilyBrowserFormShutDown();
            Utilities.DWFViewerFormShutDown();
            var progressForm = new FormBrowserOptions(uiApp);
            progressForm.InitializeBrowserOptions();

            if (!StartUp.HideCompanyTab)
            {
                progressForm.InitializeBrowserOptionsCompany();
            }
            progressForm.ShowDialog();
            return Result.Succeeded;
        }
    }
}
