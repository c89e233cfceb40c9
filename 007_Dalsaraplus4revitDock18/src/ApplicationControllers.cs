/*
 * Static hub that ties app downloads, MSI installs and licence state to the dock UI. Constructing
 * it with the bool overload subscribes the install handlers to the downloader and installer events
 * and binds the store command callbacks, so it must run before any click handler uses
 * AppsDownloader or MyApps. A click goes from AppStoreButtonClick into AppClicked, which chooses
 * download, update or activation from the app's status. Each download path checks the temp folder
 * and the registry key, then hands off to AppsDownloader, whose completion events lead back into
 * AppInstalled, AppsInstalled or AppsInstalledUpdate. Those handlers reload MyApps, raise
 * AppsReloaded and record updated GUIDs in AppsUpdatedInThisRevitSession, which
 * IsAppInRestartState reads to block further actions until Revit restarts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using Ac;
using Ac.Mui;
using Localization = Ac.Mui.Localization;
using Selnotia.Dock.Api.Model.Apps;
using Selnotia.Utilities;
using Dalsara.plus4revitDock18.Controllers;
using Dalsara.plus4revitDock18.Controllers.AppStore;
using Dalsara.plus4revitDock18.Controllers.UninstallApp;
using Dalsara.plus4revitDock18.Controllers.UpdateApp;
using Dalsara.plus4revitDock18.Models;
using Dalsara.plus4revitDock18.Models.Activation;
using Dalsara.plus4revitDock18.Models.AppStore;
using Dalsara.plus4revitDock18.Models.MyApps;
using Dalsara.plus4revitDock18.Utils;
using Dalsara.plus4revitDock18.Views;
using Dalsara.plus4revitDock18.Views.WPF;
using System.Threading.Tasks;
using Dalsara.plus4revitDock18.Views.Themes;

namespace Dalsara.plus4revitDock18
{
	public class ApplicationControllers
	{
		/// <summary>
		/// Trial request state read by the trial form: GetTrialClicked sets AppForTrial and clears
		/// AppsForTrial, GetTrialGroupClicked does the reverse, and both fill the group and its
		/// name from the dock's selected filter.
		/// </summary>
		public static string AppsForTrialGroup;
		public static string AppsForTrialGroupName;
		public static AppDescription AppForTrial;
		public static List<AppDescription> AppsForTrial;
		public static Action<string> AfterUninstall;

		private static MyAppsModel _myApps;
		private static UpdateCheckController _dockUpdateChecker;
		private static Action<AppDescription> activateAppClick;

		public static UserControl MainFrame;

		/// <summary>
		/// Marked ThreadStatic, so each thread has its own field: only the thread that ran the init
		/// constructor has a downloader, and on any other thread the field is null.
		/// </summary>
		[ThreadStatic]
		public static AppDownloader AppsDownloader;

		public static event Action AppsReloaded;

		/// <summary>
		/// Keeps at most one handler. Adding a handler that is not yet in the list first drops all
		/// current ones, so with A registered, adding B leaves only B, while adding A again leaves
		/// A unchanged.
		/// </summary>
		public static event Action<AppDescription> ActivateAppClick
		{
			add {
				if ( activateAppClick == null || activateAppClick.GetInvocationList ().Contains (value) == false ) {
					activateAppClick = null;
					activateAppClick += value;
				}
			}
			remove {
				activateAppClick -= value;
			}
		}

		public static string ErrorMessageOnConnection { get; set; }
		/// <summary>
		/// GUIDs of apps updated since Revit started. AppUpdated adds each one at most once and
		/// nothing here removes them, so an updated app stays in restart state for the rest of the
		/// session.
		/// </summary>
		public static List<string> AppsUpdatedInThisRevitSession = new List<string>();
		public static DocVendor Vendor = DocVendor.ZALTEZA;
		public static bool OpenMyTools = false;

		public static MyAppsModel MyApps
		{
			get { return _myApps; }
			set { _myApps = value; }
		}

		public static UpdateCheckController DockUpdateChecker
		{
			get { return _dockUpdateChecker; }
			set { _dockUpdateChecker = value; }
		}

		public ApplicationControllers ()
		{
		}

		/// <summary>
		/// Sets up the shared static state. Building it a second time replaces the downloader and
		/// MyApps and adds another subscription to each installer event.
		/// </summary>
		public ApplicationControllers (bool init)
			: this()
		{
			AppsDownloader = new AppDownloader();
			// Download completion goes to the MSI installer, whose own install events, subscribed
			// below, lead back into this class.
			AppsDownloader.AppDownloaded += DockMsiAppInstaller.InstallApp;
			AppsDownloader.AppsDownloaded += DockMsiAppInstaller.InstallApps;
			AppsDownloader.AppsDownloadedForUpdate += DockMsiAppInstaller.InstallAppsForUpdate;

			DockMsiAppInstaller.AppInstalled += AppInstalled;
			DockMsiAppInstaller.AppsInstalled += AppsInstalled;
			DockMsiAppInstaller.AppsUpdateInstalled += AppsInstalledUpdate;

			_myApps = new MyAppsModel ();

			// AppClicked is assigned with =, so it replaces any earlier callback, while the trial
			// requests are added with +=.
			AppCommands.AppClicked = AppStoreButtonClick;
			AppCommands.GetTrialRequested += GetTrialClicked;
			AppCommands.GetTrialGroupRequested += GetTrialGroupClicked;
		}

		/// <summary>
		/// Rereads licences before rebuilding the app list so that statuses reflect the current
		/// activation. The update checker is built only on the first call, from the latest dock
		/// version in the shop.
		/// </summary>
		public static void ReloadMyAppsFull ()
		{
			MyApps.ReadLicences ();
			MyApps.ReLoadMyApps ();

			if ( _dockUpdateChecker == null ) {
				_dockUpdateChecker = new UpdateCheckController (MyApps.GetLattestDockFromShop ());
			}

			if ( AppsReloaded != null ) {
				AppsReloaded ();
			}
		}

		/// <summary>
		/// Rebuilds the list without rereading licences. Any exception, including one from MyApps
		/// being null, is caught, and AppsReloaded is then not raised.
		/// </summary>
		public static void ReloadMyAppsLite ()
		{
			try {
				MyApps.ReLoadMyApps ();

				if ( AppsReloaded != null ) {
					AppsReloaded ();
				}
			}
			catch ( Exception exc ) {
			}
		}

		public static void ActivationCompleted (TaskScheduler uiContext)
		{
			ActivatedAppsController.ValidLicencesSingleton.ReadLicences();
		}

		/// <summary>
		/// Refreshes activation status on both the shop list and the user's list, then raises a
		/// collection change so bound views redraw. Only that last step is inside the catch.
		/// </summary>
		public static void RefreshActivationInShop ()
		{
			AvailableApps availableShopApps = MyApps.GetAvailableShopApps ();
			ActivatedAppsController.RefreshStatusOfActivatedApps (availableShopApps);
			ActivatedAppsController.RefreshStatusOfActivatedApps (MyApps.MyApps);

			try {
				MyApps.MyApps.RaiseOnCollectionChanged ();
			}
			catch ( Exception exc ) {
			}
		}

		/// <summary>
		/// True when at least one of the user's apps has a short name listed in activatedApps and
		/// can be installed. Null or empty input, a missing model or any exception gives false.
		/// </summary>
		internal static bool CheckIfAnyAppCouldBeInstalledAfterActivation (List<string> activatedApps)
		{
			var result = false;
			try {
			  if ( CollectionUtils.IsNullOrEmptyIList (activatedApps) == false && MyApps != null && MyApps.MyApps != null && MyApps.MyApps.Count > 0 ) {
				  result = MyApps.MyApps.ToList().Any (x => activatedApps.Any (app => app == x.AppShortName && x.CanBeInstalled ()));
			  }
			}
			catch ( Exception exc ) {
			}
			return result;
		}

		/// <summary>
		/// Unlike the check above, this also skips apps waiting for a restart, and it passes all
		/// matches as one batch to InstallAppsClicked.
		/// </summary>
		internal static bool InstallAllAfterActivation (List<string> activatedApps)
		{
			try {
			  if ( CollectionUtils.IsNullOrEmptyIList (activatedApps) == false && MyApps != null && MyApps.MyApps != null && MyApps.MyApps.Count > 0 ) {
				  var toInstall = MyApps.MyApps.ToList().FindAll (x => {
					  return activatedApps.Any (app => app == x.AppShortName && x.CanBeInstalled () && IsAppInRestartState (x.AppGUID) == false);
				  });

				  if ( CollectionUtils.IsNullOrEmptyIList (toInstall) == false ) {
						InstallAppsClicked (toInstall);
				  }
			  }
			}
			catch ( Exception exc ) {
			}
			return false;
		}

		public static void AppClicked (AppDescription app)
		{
			try {
				// An app that is pending uninstall or was updated this session gets only an
				// explanation and no action until Revit restarts.
				if ( IsAppInRestartState (app.AppGUID) == true ) {
					if ( DelayedUninstallController.DelayedAppsForUninstall.IsAppInstalledAndMarkedForUninstall (app.AppGUID) == true ){
						ModalContentMessageBoxUtils.ShowMessage (string.Format (Localization.GetString ("messageAppMarkedForUninstalInSessionPleaseRestartReviToComplete", "\"{0}\" was marked for uninstall in this Revit session.\n\nPlease restart Revit to complete the uninstall first."), app.AppName));
					}
					else if ( IsAppUpdatedInThisRevitSession (app.AppGUID) == true ) {
						ModalContentMessageBoxUtils.ShowMessage (string.Format (Localization.GetString ("messageAppWasUpdatedInSessionPleaseRestartRevit", "\"{0}\" was updated in this Revit session.\n\nPlease restart Revit to start using the updated version."), app.AppName));
					}
					return;
				}

				// An app with no installer URL cannot be downloaded, so the method returns before
				// the status switch.
				if ( string.IsNullOrWhiteSpace (app.InstallerUrl) == true ) {
					ModalContentMessageBoxUtils.ShowMessage (string.Format (Localization.GetString ("messageAppIsNotAvailableInStore", "App \"{0}\" is not available at this moment. Please contact provider for detailed information."), app.AppName));
					return;
				}

				switch ( app.AppInstallStatus ) {
					case AppStoreStatus.NotInstalled:
						// For a pack, each named tool is looked up in the shop list and downloaded
						// separately, and tools that are already installed are skipped.
						if ( app is Pack ) {
							Pack pack = app as Pack;
							AvailableApps availableApps = MyApps.GetAvailableShopApps ();

							foreach ( string appNameInPack in pack.ToolsInPack ) {
								AppDescription appInPack = availableApps.FindApp(appNameInPack);

								if ( appInPack.IsAppInstalled () == false ) {
									DownloadAndInstallApp (appInPack);
								}
							}
						}
						else {
							DownloadAndInstallApp (app);
						}
						break;
					case AppStoreStatus.Installed:
						// An installed commercial app with no trial or activation goes to the
						// registered activation handler. Any other installed app needs nothing
						// here.
						if ( app.AppCommerceType == AppCommercialType.Commercial && app.IsAppTrialOrActivated () == false ) {
							if ( activateAppClick != null ) {
								activateAppClick (app);
							}
							return;
						}
						break;
					case AppStoreStatus.UpdateAvailable:
						UpdateApp (app);
						break;
				}
			}
			catch ( Exception exc ) {
			}
		}

		/// <summary>
		/// Checks write access to the temp folder and the registry base key before downloading. A
		/// failed registry check ends the method without a message, while a failed folder check
		/// shows the path and the error.
		/// </summary>
		public static void InstallAppsClicked (List<AppDescription> apps)
		{
			try {
				string tempPath = InputOutputUtils.GetTemporaryPath ();
				string errorMsg = "";
				if ( PermissionsChecker.CheckPermissionsInFolder (tempPath, ref errorMsg, true) == true ) {
					if ( DockRegisterAppToRegistryController.CheckAppsBaseRegistryKeyByCreatingEntry () == true ) {
						if ( CollectionUtils.IsNullOrEmptyIList (apps) == false ) {
							// Apps with a pending update are labelled Updating. The install
							// handlers later compare State with this same localized text to tell
							// an update from a fresh install.
							apps.ForEach (x => {
								if (x.AppInstallStatus == AppStoreStatus.UpdateAvailable) {
									x.State = Localization.GetString("messageUpdating", "Updating");
								}
							});

							AppsDownloader.DownloadAppsWithModalConternPresenter (apps);
						}
					}
				}
				else {
					ModalContentMessageBoxUtils.ShowMessage (string.Format (Localization.GetString ("messagageErrorOnAccesingPath", "Could not access path {0},\nError message:\n{1}"), tempPath, errorMsg));
				}
			}
			catch ( Exception exc ) {
			}
		}

		public static bool IsAppUpdatedInThisRevitSession (string appGuid)
		{
			try {
				return AppsUpdatedInThisRevitSession.Contains (appGuid);
			}
			catch ( Exception exc ) {
			}
			return false;
		}

		/// <summary>
		/// Single-app counterpart with the same folder and registry checks, but it does not set
		/// State to Updating.
		/// </summary>
		public static void UpdateApp (AppDescription app)
		{
			string tempPath = InputOutputUtils.GetTemporaryPath ();
			string errorMsg = "";
			if ( PermissionsChecker.CheckPermissionsInFolder (tempPath, ref errorMsg, true) == true ) {
				if ( DockRegisterAppToRegistryController.CheckAppsBaseRegistryKeyByCreatingEntry () == true ) {
					AppsDownloader.DownloadAppWitModalProgress (app);
				}
			}
			else {
				ModalContentMessageBoxUtils.ShowMessage (string.Format (Localization.GetString ("messagageErrorOnAccesingPath", "Could not access path {0},\nError message:\n{1}"), tempPath, errorMsg));
			}
		}

		public static void DownloadAndInstallApp (AppDescription app)
		{
			string tempPath = InputOutputUtils.GetTemporaryPath ();
			string errorMsg = "";
			if ( PermissionsChecker.CheckPermissionsInFolder (tempPath, ref errorMsg, true) == true ) {
				if ( DockRegisterAppToRegistryController.CheckAppsBaseRegistryKeyByCreatingEntry () == true ) {
					AppsDownloader.DownloadApp (app);
				}
			}
			else {
				ModalContentMessageBoxUtils.ShowMessage (string.Format (Localization.GetString ("messagageErrorOnAccesingPath", "Could not access path {0},\nError message:\n{1}"), tempPath, errorMsg));
			}
		}

		/// <summary>
		/// Handles one finished install. It reloads the list, and only if the reloaded entry now
		/// shows as installed does it mark older versions for cleanup and report success.
		/// </summary>
		public static void AppInstalled (AppDescription app)
		{
			try {
				if ( app != null ) {
					MyApps.ReLoadMyApps ();

					if ( AppsReloaded != null ) {
						AppsReloaded ();
					}

					AppDescription updatedApp = MyApps.FindApp(app.AppGUID);
					if ( updatedApp != null && updatedApp.AppInstallStatus != AppStoreStatus.NotInstalled ) {
						DelayedClearOlderAppVersionsController.DelayedAppsForUpdate.MarkAppForClearOlderAfterInstall (app.AppGUID);

						string appMsg = string.Format (Localization.GetString ("messageSucessfullyInstalled", "\"{0}\" was sucessfully installed"), app.AppName);
						// Either the Updating label or a pending update status counts as an
						// update: the app is flagged for restart and recorded for the session. A
						// fresh install has its startup hook called right away instead.
						if ( (app.State != null && app.State.ToString() == Localization.GetString("messageUpdating", "Updating")) || app.AppInstallStatus == AppStoreStatus.UpdateAvailable ) {
							app.NeedsRestart = true;
							AppUpdated (app.AppGUID);
							appMsg = string.Format (Localization.GetString ("messageSucessfullyUpdated", "\"{0}\" was sucessfully updated to version {1}"), app.AppName, app.GetDisplayVersion (true)) + Environment.NewLine + Environment.NewLine + Localization.GetString ("messageRestartRevitToCompleUpdate", "Restart Revit to start using the updated version.");
						}
						else {
							TryCallInstalledAppsOnStartup (app.AppGUID);
						}

						ModalContentMessageBoxUtils.ShowMessage (appMsg);
					}
				}
			}
			catch ( Exception exc ) {
			}
		}

		/// <summary>
		/// Runs the startup call of a newly installed app found in InstalledAppsModel so it works
		/// without a restart. Apps that are not found are skipped.
		/// </summary>
		private static void TryCallInstalledAppsOnStartup (string appGuid)
		{
			try {
				SmartRevitAppModel app = InstalledAppsModel.FindApp(appGuid);
				if ( app != null ) {
					Start.TryToCallOnStartupForLoadedApp (app);
				}
			}
			catch ( Exception exc ) {
			}
		}

		/// <summary>
		/// Batch form of AppInstalled that shows one combined message at the end instead of one per
		/// app.
		/// </summary>
		public static void AppsInstalled (List<AppDescription> apps)
		{
			try {
				if ( CollectionUtils.IsNullOrEmptyIList (apps) == false ) {
					MyApps.ReLoadMyApps ();

					if ( AppsReloaded != null ) {
						AppsReloaded ();
					}

					string sumUpMsg = "";
					foreach ( AppDescription app in apps ) {
						AppDescription updatedApp = MyApps.FindApp(app.AppGUID);
						if ( updatedApp != null && updatedApp.AppInstallStatus != AppStoreStatus.NotInstalled ) {
							DelayedClearOlderAppVersionsController.DelayedAppsForUpdate.MarkAppForClearOlderAfterInstall (app.AppGUID);

							string appMsg = string.Format (Localization.GetString ("messageSucessfullyInstalled", "\"{0}\" was sucessfully installed"), app.AppName);
							if ( (app.State != null && app.State.ToString() == Localization.GetString("messageUpdating", "Updating")) || app.AppInstallStatus == AppStoreStatus.UpdateAvailable ) {
								app.NeedsRestart = true;
								AppUpdated (app.AppGUID);
								appMsg = string.Format (Localization.GetString ("messageSucessfullyUpdated", "\"{0}\" was sucessfully updated to version {1}"), app.AppName, app.GetDisplayVersion (true)) + Environment.NewLine + Localization.GetString ("messageRestartRevitToCompleUpdate", "Restart Revit to start using the updated version.");
							}
							else {
								TryCallInstalledAppsOnStartup (app.AppGUID);
							}

							// Messages are joined with a blank line: for apps A and B the text is
							// A, two newlines, then B. Apps that did not install add nothing, and
							// if none succeeded no message appears.
							if ( string.IsNullOrWhiteSpace (sumUpMsg) == true ) {
								sumUpMsg += appMsg;
							}
							else {
								sumUpMsg += Environment.NewLine + Environment.NewLine + appMsg;
							}
						}
					}
					if ( string.IsNullOrWhiteSpace (sumUpMsg) == false ) {
						ModalContentMessageBoxUtils.ShowMessage (sumUpMsg);
					}
				}
			}
			catch ( Exception exc ) {
			}
		}

		/// <summary>
		/// Handler for the update batch. Unlike AppsInstalled it does not reload MyApps first, and
		/// it reports through a WinForms message box after hiding any progress window that is
		/// shown.
		/// </summary>
		public static void AppsInstalledUpdate (List<SmartRevitAppBase> apps)
		{
			try {
				if ( CollectionUtils.IsNullOrEmptyIList (apps) == false ) {
					string sumUpMsg = "";
					foreach ( AppDescription app in apps ) {
						AppDescription updatedApp = MyApps.FindApp(app.AppGUID);
						if ( updatedApp != null && updatedApp.AppInstallStatus != AppStoreStatus.NotInstalled ) {
							DelayedClearOlderAppVersionsController.DelayedAppsForUpdate.MarkAppForClearOlderAfterInstall (app.AppGUID);

							string appMsg = string.Format (Localization.GetString ("messageSucessfullyInstalled", "\"{0}\" was sucessfully installed"), app.AppName);
							if ( (app.State != null && app.State.ToString() == Localization.GetString("messageUpdating", "Updating")) || app.AppInstallStatus == AppStoreStatus.UpdateAvailable ) {
								app.NeedsRestart = true;
								AppUpdated (app.AppGUID);
								appMsg = string.Format (Localization.GetString ("messageSucessfullyUpdated", "\"{0}\" was sucessfully updated to version {1}"), app.AppName, app.GetDisplayVersion (true)) + Environment.NewLine + Localization.GetString ("messageRestartRevitToCompleUpdate", "Restart Revit to start using the updated version.");
							}
							else {
								TryCallInstalledAppsOnStartup (app.AppGUID);
							}

							if ( string.IsNullOrWhiteSpace (sumUpMsg) == true ) {
								sumUpMsg += appMsg;
							}
							else {
								sumUpMsg += Environment.NewLine + Environment.NewLine + appMsg;
							}
						}
					}
					if ( string.IsNullOrWhiteSpace (sumUpMsg) == false ) {
						if ( Ac.Gui.Forms.Progress.IsShown == true ) {
							Ac.Gui.Forms.Progress.Hide ();
						}

						System.Windows.Forms.MessageBox.Show (sumUpMsg, Localization.GetString ("labelTOOLS4BIMDock"), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Asterisk);
					}
				}
			}
			catch ( Exception exc ) {
			}
		}

		/// <summary>
		/// Store command callback set in the constructor. It ignores a null app before passing the
		/// app to AppClicked.
		/// </summary>
		public static void AppStoreButtonClick (AppDescription app)
		{
			try {
				if ( app != null ) {
					AppClicked (app);
				}
			}
			catch ( Exception exc ) {
			}
		}

		public static void GetTrialClicked (AppDescription app)
		{
			try {
				if ( app != null ) {
					// The dock is found as an ancestor of MainFrame. If MainFrame is not inside a
					// SmartRevitDock, nothing happens.
					SmartRevitDock dock = VisualTreeUtils.FindAncestor<UserControl> (MainFrame) as SmartRevitDock;

					if ( dock != null ) {
						AppsForTrial = null;
						AppForTrial = app;
						AppsForTrialGroup = dock.SelectedFilter.Value.Group.ToString();
						AppsForTrialGroupName = dock.SelectedFilter.Value.Name;
						ModalContentMessageBoxUtils.ShowTrialForm ();
					}
				}
			}
			catch ( Exception exc ) {
			}
		}

		/// <summary>
		/// Group trial: clears the single-app field and collects every app in the selected filter
		/// group for the trial form.
		/// </summary>
		public static void GetTrialGroupClicked ()
		{
			try {
				SmartRevitDock dock = VisualTreeUtils.FindAncestor<UserControl> (MainFrame) as SmartRevitDock;

				if ( dock != null ) {
					AppForTrial = null;
					AppsForTrialGroup = dock.SelectedFilter.Value.Group.ToString();
					AppsForTrialGroupName = dock.SelectedFilter.Value.Name;
					AppsForTrial = SmartRevitDock.GetFilteredApps (dock.SelectedFilter.Value.Group).ToList();
					ModalContentMessageBoxUtils.ShowTrialForm ();
				}
			}
			catch ( Exception exc ) {
			}
		}

		public static void AppUpdated (string appGuid)
		{
			try {
				if ( AppsUpdatedInThisRevitSession.Contains (appGuid) == false ) {
					AppsUpdatedInThisRevitSession.Add (appGuid);
				}
			}
			catch ( Exception exc ) {
			}
		}

		/// <summary>
		/// Restart state means the app is pending uninstall or was updated in this session.
		/// AppClicked and InstallAllAfterActivation use it to skip such apps.
		/// </summary>
		public static bool IsAppInRestartState (string appGuid)
		{
			return (DelayedUninstallController.DelayedAppsForUninstall.IsAppInstalledAndMarkedForUninstall (appGuid) == true) || (AppsUpdatedInThisRevitSession.Contains (appGuid) == true);
		}

		/// <summary>
		/// Invokes the activation handler directly. With no handler registered, the exception is
		/// caught and nothing happens.
		/// </summary>
		public static void RaiseActivateAppClick (AppDescription app)
		{
			try {
				activateAppClick (app);
			}
			catch ( Exception exc ) {
			}
		}

		/// <summary>
		/// Reads the two-letter language from the theme, falls back to "en" when it is blank, and
		/// applies it to both the app domain config and Ac.Mui localization.
		/// </summary>
		public static void SetAcMuiLanguage ()
		{
			try {
				string language = ThemeManager.GetValue ("LanguageTwoLetters");

				if ( string.IsNullOrWhiteSpace (language) == true ) {
					language = "en";
				}

				ConfigAppDomain.SetDesiredLanguage (language);
				Ac.Mui.Localization.Language = language;
			}
			catch ( Exception exc ) {
			}
		}

		/// <summary>
		/// Copies the theme's vendor value into the app domain configuration, and any failure is
		/// ignored.
		/// </summary>
		public static void SetDockVendorDomainValue ()
		{
			try {
				string vendorValue = ThemeManager.GetVendorValue ();

				ConfigAppDomain.SetDockVendorDomainValue (vendorValue);
			}
			catch ( Exception exc ) {
			}
		}

		/// <summary>
		/// Collects every app with an update available, but only when the model reports a nonzero
		/// update count, and shows a progress window for the batch.
		/// </summary>
		internal static void AutoUpdateAllAps ()
		{
			try {
				var updateApp = new List<AppDescription>();

				if ( CollectionUtils.IsNullOrEmptyIList (MyApps.MyApps) == false && MyApps.AppUpdateCount > 0 ) {
					foreach ( AppDescription app in MyApps.MyApps ) {
						if ( app != null && app.AppInstallStatus == AppStoreStatus.UpdateAvailable ) {
							updateApp.Add (app);
						}
					}
				}
				if ( CollectionUtils.IsNullOrEmptyIList (updateApp) == false ) {
					Ac.Gui.Forms.Progress.Show (Localization.GetString("messageAutoUpdatingTools4BimApps", "Updating Dock applications"), true);
					UpdateAppsClicked(updateApp.ToList());
				}
			}
			catch ( Exception exc ) {
			}

			// Placed after the try so the progress window is hidden even when an exception was
			// caught.
			Ac.Gui.Forms.Progress.Hide ();
		}

		/// <summary>
		/// Like InstallAppsClicked, but it calls DownloadAppsForUpdate, whose completion event is
		/// wired to InstallAppsForUpdate. It reports folder errors in a WinForms box after closing
		/// any progress window.
		/// </summary>
		public static void UpdateAppsClicked (List<AppDescription> apps)
		{
			try {
				string tempPath = InputOutputUtils.GetTemporaryPath ();
				string errorMsg = "";
				if ( PermissionsChecker.CheckPermissionsInFolder (tempPath, ref errorMsg, true) == true ) {
					if ( DockRegisterAppToRegistryController.CheckAppsBaseRegistryKeyByCreatingEntry () == true ) {
						if ( CollectionUtils.IsNullOrEmptyIList (apps) == false ) {
							apps.ForEach (x => {
								if (x.AppInstallStatus == AppStoreStatus.UpdateAvailable) {
									x.State = Localization.GetString("messageUpdating", "Updating");
								}
							});

							AppsDownloader.DownloadAppsForUpdate (apps);
						}
					}
				}
				else {
					if ( Ac.Gui.Forms.Progress.IsShown == true ) {
						Ac.Gui.Forms.Progress.Hide ();
					}

					System.Windows.Forms.MessageBox.Show (string.Format (Localization.GetString ("messagageErrorOnAccesingPath", "Could not access path {0},\nError message:\n{1}"), tempPath, errorMsg), Localization.GetString("labelTOOLS4BIMDock"), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand);
				}
			}
			catch ( Exception exc ) {
			}
		}
	}
}
