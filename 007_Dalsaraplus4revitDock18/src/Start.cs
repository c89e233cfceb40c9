using System;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Events;
using Dalsara.plus4revitDock18.Controllers;
using Dalsara.plus4revitDock18.Controllers.UninstallApp;
using Dalsara.plus4revitDock18.Controllers.UpdateApp;
using Dalsara.plus4revitDock18.Models;
using Dalsara.plus4revitDock18.Utils;
using Dalsara.plus4revitDock18.Views;
using Dalsara.plus4revitDock18.Views.Themes;
using Selnotia.MsiAppInstaller;
using Selnotia.MsiAppInstaller.Models;

namespace Dalsara.plus4revitDock18
{
    /// <summary>
    /// The add-in the host starts (named in the .addin manifest): the ribbon, the dock pane, the
    /// installed tools and the external event the tools run through.
    /// </summary>
    public partial class Start : IExternalApplication
    {
        /// <summary>
        /// Downloads go through the system proxy.
        /// </summary>
        public static bool UseDefaultProxy { get; set; }

        /// <summary>
        /// True while the host runs the add-in's start.
        /// </summary>
        public static bool IsApplicationInOnStartPhase { get; set; }

        /// <summary>
        /// Apps queued for removal or clean-up in the last session are handled before any of them
        /// is loaded; the installed tools are loaded after the ribbon and controllers, while their own
        /// toolbars may still be created.
        /// </summary>
        public Result OnStartup(UIControlledApplication application)
        {
            IsApplicationInOnStartPhase = true;
            try
            {
                UIApplicationModel.ControlledApplication = application;
                ConstantsModel.AssemblyPath = CurrentAssemblyUtils.GetAssemblyPath();
                ConstantsModel.InstallFolder = CurrentAssemblyUtils.GetInstallLocation();
                ExternalEventsController.SimplyEvent = ExternalEvent.Create(new ExternalEventsController());

                DelayedUninstallController.DelayedAppsForUninstall.UninstallApps();
                DelayedClearOlderAppVersionsController.DelayedAppsForUpdate.ClearOlderAppVersions();

                CreateRibbon(application);
                LoadInstalledApps();
                RegisterDock(application);
                application.Idling += OnFirstIdling;
            }
            finally
            {
                IsApplicationInOnStartPhase = false;
            }
            return Result.Succeeded;
        }

        /// <summary>
        /// The theme gives the language and vendor the ribbon's texts follow.
        /// </summary>
        private static void CreateRibbon(UIControlledApplication application)
        {
            ThemeManager.LoadCurrentTheme();
            ApplicationControllers.SetAcMuiLanguage();
            ApplicationControllers.SetDockVendorDomainValue();
            new Ribbon().CreateRibbon(application);
        }

        private static void LoadInstalledApps()
        {
            new ApplicationControllers(true);
            ApplicationControllers.ReloadMyAppsFull();
            InstalledAppsModel.LoadedApps.ForEach(TryToCallOnStartupForLoadedApp);
        }

        private static void RegisterDock(UIControlledApplication application)
        {
            DockController.SmartRevitDock = new SmartRevitDock();
            application.RegisterDockablePane(DockController.DockablePaneId, Ac.Mui.Localization.GetString("labelTOOLS4BIMDock", "TOOLS 4 BIM"), DockController.SmartRevitDock);
        }

        public Result OnShutdown(UIControlledApplication application)
        {
            return Result.Succeeded;
        }

        /// <summary>
        /// The pane exists once the host idles: it is shown or hidden as the options say, with the
        /// ribbon's toggle to match, and the update action runs.
        /// </summary>
        internal static void OnFirstIdling(object sender, IdlingEventArgs e)
        {
            UIApplicationModel.ControlledApplication.Idling -= OnFirstIdling;
            UIApplicationModel.UIApplication = sender as UIApplication;
            DockController.DockablePane = UIApplicationModel.UIApplication.GetDockablePane(DockController.DockablePaneId);
            if (SettingsModel.RunDockOnRevitStartup)
                DockController.DockablePane.Show();
            else
                DockController.DockablePane.Hide();
            OptionsController.SetDockPanelVisibility();

            if (SettingsModel.UpdateActionSetting == UpdateAction.AutoInstall)
                ApplicationControllers.AutoUpdateAllAps();
        }

        /// <summary>
        /// Calls the tool's own start, where its assembly has an application class the host
        /// would call (OnStartup of an IExternalApplication); its failure stays with the tool.
        /// </summary>
        public static void TryToCallOnStartupForLoadedApp(SmartRevitAppModel app)
        {
            try
            {
                var type = Selnotia.Utilities.ReflectionUtils.GetInterfaceImplementations<IExternalApplication>(app.Assembly);
                if (type != null && UIApplicationModel.ControlledApplication != null)
                {
                    ((IExternalApplication)Activator.CreateInstance(type)).OnStartup(UIApplicationModel.ControlledApplication);
                }
            }
            catch
            {
            }
        }
    }
}
