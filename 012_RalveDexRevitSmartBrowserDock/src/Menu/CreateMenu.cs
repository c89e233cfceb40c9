/*
 * Sets up the add-in when Revit starts. It picks the UI language and keeps the current one if that
 * step fails. It records the template file path under the installed library's Metric folder, then
 * adds a large ribbon button whose command toggles the dock. Last, it registers the dockable pane.
 */
using RalveDex.Revit.Extentions.Utilities;
using RalveDex.Revit.SmartBrowser;
using RalveDex.Revit.SmartBrowserDock.Plugin.Services;
using RalveDex.Utilities.AppDomainUtils;
using RalveDex.Utilities.Extensions;
using RalveDex.Revit.SmartBrowserDock.Common.Extensions;
using Ac.Mui;
using Ac.Revit.Menu;
using Autodesk.Revit.UI;
using System.IO;
using System.Reflection;

namespace RalveDex.Revit.SmartBrowserDock.Menu
{
	public class CreateMenu
	{
		public static void Create(UIControlledApplication application)
		{
			try
			{
				Localization.Language = ConfigAppDomain.GetDesiredLanguage(CurrentPackage.InstalledPackage.Language);
			}
			catch
			{
			}
			string panelNameBySmartDock = ConfigAppDomain.GetPanelNameBySmartDock();
			CheckCurrentPackageAndSoftware.CheckIfInstalled = false;
			GlobalConstants.FilePath_RfaTemplate = Path.Combine(LibraryUtilities.GetInstalledLibraryLocation(CurrentComponent.InstalledComponent), "Metric", "tmpForLoading.rvt");
			ConfigAppDomain.SetComponentDisplayName("SmartBrowserDock");
			string location = Assembly.GetExecutingAssembly().Location;
			// The first argument is the button's internal name; Revit finds the command by its
			// full type name inside this assembly's file.
			PushButtonData item = new PushButtonData("09DF2316-032A-40AC-88AD-A30CB3BE14F0", Localization.GetString("labelSmartBrowserFree", "Smart Browser Free"), location, typeof(RalveDex.Revit.SmartBrowserDock.Plugin.Commands.ShowHideDockViewCommand).FullName)
			{
				LargeImage = Properties.Resources.SmartBrowser_32x32.ToSource()
			};
			Panel panel = new Panel(panelNameBySmartDock, panelNameBySmartDock);
			MenuCreator.Create(application, panel, panelNameBySmartDock);
			panel.CreatedPanel.AddItem(item);
			// The pane is registered here because ShowHide can only find a pane that was
			// registered at startup.
			DockViewService.CreateDock(application);
		}
	}
}
