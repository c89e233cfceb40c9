/*
 * Owns the dockable pane that hosts the browser view. CreateDock runs with the startup
 * application: it builds the view with its view model provider and executor, then registers the
 * pane under a fixed id. ShowHide later looks up that pane by the same id and toggles it, or asks
 * the user to restart Revit when it is missing. The ids and the view are static, so every service
 * instance shares them. Both methods ignore any exception.
 */
using RalveDex.Common.ValueProviders.Interfaces;
using RalveDex.Revit.Extentions.Utilities;
using RalveDex.Revit.SmartBrowserDock.BusinessLogic.Services;
using RalveDex.Revit.SmartBrowserDock.UI.Views;
using RalveDex.Revit.SmartBrowserDock.UI.ViewModels;
using Ac.Mui;
using Autodesk.Revit.UI;
using System;

namespace RalveDex.Revit.SmartBrowserDock.Plugin.Services
{
	public class DockViewService
	{
		internal static Guid SmartBrowserDockPaneId = new Guid("{16E123BE-FE4D-4F68-9B42-7D180D716DE9}");

		internal static DockablePaneId SmartBrowserDockDockablePaneId = new DockablePaneId(SmartBrowserDockPaneId);

		internal static MainMultiView SmartBrowserDockView;

		private UIApplication _uiApp;

		public DockViewService(UIApplication uiApp)
		{
			_uiApp = uiApp;
		}

		public void ShowHide()
		{
			try
			{
				if (DockablePane.PaneIsRegistered(SmartBrowserDockDockablePaneId) && DockablePane.PaneExists(SmartBrowserDockDockablePaneId))
				{
					DockablePane dockablePane = _uiApp.GetDockablePane(SmartBrowserDockDockablePaneId);
					if (dockablePane.IsShown())
					{
						dockablePane.Hide();
					}
					else
					{
						dockablePane.Show();
					}
				}
				else
				{
					// A missing pane here means registration at startup failed or did not run.
					MessageBoxUtilities.ShowMessage1(Localization.GetString("messagePleaseRestartRevitForProperInitialization"), System.Windows.Forms.MessageBoxIcon.Asterisk, true, false);
				}
			}
			catch
			{
			}
		}

		public static void CreateDock(UIControlledApplication application)
		{
			try
			{
				DockablePaneProviderData dockablePaneProviderData = new DockablePaneProviderData();
				SmartBrowserDockView = new MainMultiView(new MainViewModelProvider(new AsyncExecutor(application)));
				SmartBrowserDockView.MinWidth = 245.0;
				SmartBrowserDockView.Width = 245.0;
				dockablePaneProviderData.FrameworkElement = SmartBrowserDockView;
				dockablePaneProviderData.InitialState = new DockablePaneState();
				dockablePaneProviderData.InitialState.DockPosition = DockPosition.Left;
				dockablePaneProviderData.FrameworkElement.MinWidth = 245.0;
				// FrameworkElement is the same view object, so this width of 700 replaces the 245
				// set just after construction, while the minimum stays 245.
				dockablePaneProviderData.FrameworkElement.Width = 700.0;
				application.RegisterDockablePane(SmartBrowserDockDockablePaneId, Localization.GetString("labelSmartBrowserFree", "Smart Browser Free"), SmartBrowserDockView);
			}
			catch
			{
			}
		}
	}
}
