/*
 * Runs when the ribbon button is pressed. It refreshes the UI language, ignoring any failure, then
 * toggles the dock pane and returns Succeeded in every case.
 */
using RalveDex.Revit.SmartBrowserDock.Plugin.Services;
using RalveDex.Utilities.AppDomainUtils;
using Ac.Mui;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace RalveDex.Revit.SmartBrowserDock.Plugin.Commands
{
	[Transaction(TransactionMode.Manual)]
	[Regeneration(RegenerationOption.Manual)]
	public class ShowHideDockViewCommand : IExternalCommand
	{
		public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
		{
			try
			{
				Localization.Language = ConfigAppDomain.GetDesiredLanguage(CurrentPackage.InstalledPackage.Language);
			}
			catch
			{
			}
			// A new service per call is enough, since the pane id and the view are static.
			DockViewService dockViewService = new DockViewService(commandData.Application);
			dockViewService.ShowHide();
			return Result.Succeeded;
		}
	}
}
