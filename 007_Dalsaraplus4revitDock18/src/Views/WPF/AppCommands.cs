/*
 * Exposes the dock's user actions as static WPF commands that XAML can bind to. Each command
 * property creates its RelayCommand on first read, caches it in a static field, and sends the
 * command parameter to one handler. Handlers receive the parameter as an untyped object, usually
 * an app GUID string or an AppDescription. They turn it into calls on the installed-app model, the
 * registry visibility setting, the delayed-uninstall list, link launching or dialogs. Store clicks
 * and trial requests are not handled here: they are forwarded through the AppClicked delegate and
 * the GetTrial events, so they do nothing until other code subscribes. Most handlers swallow every
 * exception, so a failed action leaves no sign beyond what it had already changed.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Input;
using System.Windows.Threading;
using Ac.Gui;
using Ac.Mui;
using Selnotia.Dock.Api.Model.Apps;
using Selnotia.MsiAppInstaller.Services;
using Selnotia.Utilities;
using Dalsara.plus4revitDock18.Controllers.UninstallApp;
using Dalsara.plus4revitDock18.Models;
using Dalsara.plus4revitDock18.Models.Activation;
using Dalsara.plus4revitDock18.Services;
using Dalsara.plus4revitDock18.Services.WebServices;
using Dalsara.plus4revitDock18.Utils;
using Dalsara.plus4revitDock18.ViewModels;
using Dalsara.plus4revitDock18.Views.Themes;
using Dalsara.plus4revitDock18.Views.Themes.General.Templates;
using Path = System.IO.Path;

namespace Dalsara.plus4revitDock18.Views.WPF
{
    public class AppCommands
    {
        /// <summary>
        /// Backing fields for the command properties below. Each one stays null until its getter
        /// first runs, and the matching property setter can replace the command for all later
        /// reads.
        /// </summary>
        private static ICommand _uninstallApp;
        private static ICommand _uninstallApps;
        private static ICommand _hideApp;
        private static ICommand _hideAppToolWindow;
        private static ICommand _unhideApp;
        private static ICommand _AppStoreAppClick;
        private static ICommand _openLink;
        private static ICommand _openLinkifNotEmpty;
        private static ICommand _sendSupportMail;
        private static ICommand _getTrial;
        private static ICommand _getTrialGroup;
        private static ICommand _closeTrialWindow;
        private static ICommand _downloadAndRunFile;
        private static ICommand _showContactUs;
        private static ICommand _showLicensesRaport;
        private static ICommand _updateApp;
        private static ICommand _openGettingStartedLink;
        /// <summary>
        /// Invoked by AppClick with the clicked AppDescription. Because this is a public delegate
        /// field, assigning to it replaces any earlier handler, and only += combines handlers.
        /// </summary>
        public static Action<AppDescription> AppClicked;

        public static Dispatcher AppstoreDispatcher { get; set; }

        /// <summary>
        /// Raised by GetTrialClick and GetTrialGroupClick. With no subscriber, the ?.Invoke calls
        /// do nothing.
        /// </summary>
        public static event Action<AppDescription> GetTrialRequested;
        public static event Action GetTrialGroupRequested;


        /// <summary>
        /// Every command property here follows the same pattern: the getter builds the RelayCommand
        /// once and returns that same instance on later reads, and the setter lets other code swap
        /// in a different command.
        /// </summary>
        public static ICommand CloseTrialWindow
        {
            get
            {
                if (_closeTrialWindow == null)
                {
                    _closeTrialWindow = new RelayCommand(param => CloseTrialWindowNow(param));
                }
                return _closeTrialWindow;
            }
            set
            {
                _closeTrialWindow = value;
            }
        }

        public static ICommand GetTrial
        {
            get
            {
                if (_getTrial == null)
                {
                    _getTrial = new RelayCommand(param => GetTrialClick(param));
                }
                return _getTrial;
            }
            set
            {
                _getTrial = value;
            }
        }

        public static ICommand GetTrialGroup
        {
            get
            {
                if (_getTrialGroup == null)
                {
                    _getTrialGroup = new RelayCommand(param => GetTrialGroupClick(param));
                }
                return _getTrialGroup;
            }
            set
            {
                _getTrialGroup = value;
            }
        }

        public static ICommand AppStoreAppClick
        {
            get
            {
                if (_AppStoreAppClick == null)
                {
                    _AppStoreAppClick = new RelayCommand(param => AppClick(param));
                }
                return _AppStoreAppClick;
            }
            set
            {
                _AppStoreAppClick = value;
            }
        }

        public static ICommand OpenLink
        {
            get
            {
                if (_openLink == null)
                {
                    _openLink = new RelayCommand(param => OpenUrl(param));
                }
                return _openLink;
            }
            set
            {
                _openLink = value;
            }
        }

        public static ICommand OpenLinkIfNotEmpty
        {
            get
            {
                if (_openLinkifNotEmpty == null)
                {
                    _openLinkifNotEmpty = new RelayCommand(param => OpenUrlIfNotEmpty(param));
                }
                return _openLinkifNotEmpty;
            }
            set
            {
                _openLinkifNotEmpty = value;
            }
        }

        public static ICommand SupportMailWithLicenses
        {
            get
            {
                if (_sendSupportMail == null)
                {
                    _sendSupportMail = new RelayCommand(param => SendSupportMailWithLicenses(param));
                }
                return _sendSupportMail;
            }
            set
            {
                _sendSupportMail = value;
            }
        }

        public static ICommand OpenGettingStartedLink
        {
            get
            {
                if (_openGettingStartedLink == null)
                {
                    _openGettingStartedLink = new RelayCommand(
                        delegate(object param)
                        {
                            // The command parameter is ignored and the link comes from the theme.
                            // If that link is empty, OpenUrl falls back to the theme's
                            // LogoResourceToolTip value.
                            OpenUrl(ThemeManager.GetGettingStartedLink());
                        });
                }
                return _openGettingStartedLink;
            }
            set
            {
                _openGettingStartedLink = value;
            }
        }


        public static ICommand UninstallApp
        {
            get
            {
                if (_uninstallApp == null)
                {
                    _uninstallApp = new RelayCommand(param => UninstallApplication(param));
                }
                return _uninstallApp;
            }
            set
            {
                _uninstallApp = value;
            }
        }

        public static ICommand UninstallApps
        {
            get
            {
                if (_uninstallApps == null)
                {
                    _uninstallApps = new RelayCommand(param => UninstallApplications(param));
                }
                return _uninstallApps;
            }
            set
            {
                _uninstallApps = value;
            }
        }

        public static ICommand HideAppToolWindow
        {
            get
            {
                if (_hideAppToolWindow == null)
                {
                    // Both hide commands share HideApplication. Only this one passes true, which
                    // adds the hint on how to bring the tool back.
                    _hideAppToolWindow = new RelayCommand(param => HideApplication(param, true));
                }

                return _hideAppToolWindow;
            }
            set
            {
                _hideAppToolWindow = value;
            }
        }

        public static ICommand HideApp
        {
            get
            {
                if (_hideApp == null)
                {
                    _hideApp = new RelayCommand(param => HideApplication(param, false));
                }

                return _hideApp;
            }
            set
            {
                _hideApp = value;
            }
        }

        public static ICommand DownloadAndRunFile
        {
            get
            {
                if (_downloadAndRunFile == null)
                {
                    _downloadAndRunFile = new RelayCommand(param => DownloadAndLaunch(param));
                }
                return _downloadAndRunFile;
            }
            set
            {
                _downloadAndRunFile = value;
            }
        }

        public static ICommand UnhideApp
        {
            get
            {
                if (_unhideApp == null)
                {
                    _unhideApp = new RelayCommand(param => UnhideApplication(param));
                }
                return _unhideApp;
            }
            set
            {
                _unhideApp = value;
            }
        }

        public static ICommand ShowContactUs
        {
            get
            {
                if (_showContactUs == null)
                {
                    _showContactUs = new RelayCommand(ShowContactUsView);
                }
                return _showContactUs;
            }
            set
            {
                _showContactUs = value;
            }
        }

        public static ICommand ShowLicensesRaport
        {
            get
            {
                if (_showLicensesRaport == null)
                {
                    _showLicensesRaport = new RelayCommand(ShowLicensesRaportView);
                }
                return _showLicensesRaport;
            }
            set
            {
                _showLicensesRaport = value;
            }
        }

        public static ICommand UpdateApp
        {
            get
            {
                if (_updateApp == null)
                {
                    _updateApp = new RelayCommand(UpdateApplication);
                }
                return _updateApp;
            }
            set
            {
                _updateApp = value;
            }
        }


        /// <summary>
        /// Hide application from Apps window
        /// </summary>
        /// <param name="parameters">AppGUID</param>
        public static void HideApplication(object parameters, bool isFrommToolWindow = false)
        {
            // The parameter is expected to carry the app GUID, and only its ToString text is used.
            // A null, blank or unknown GUID ends the command without any change.
            try
            {
                if (parameters != null && !String.IsNullOrWhiteSpace(parameters.ToString()))
                {
                    string appGuid = parameters.ToString();

                    SmartRevitAppModel foundApp = InstalledAppsModel.FindApp(appGuid);

                    if (foundApp == null) return;

                    //Store value to setting
                    foundApp.IsVisibleInAppWindow = false;

                    //Set To Registry
                    RegisterAppToRegistryController.SetAppVisibility(foundApp);

                    // The hint is shown only after the hidden state has been saved to the
                    // registry, so a failing dialog does not undo the hide.
                    if (isFrommToolWindow)
                    {
                        string hideToolMessage = Localization.GetString("messageHintHowToUnhideThisTool", "To unhide this tool, go to Store -> My Tools");
                        ModalContentMessageBoxUtils.ShowMessage(hideToolMessage);
                    }
                }
            }
            catch
            {

            }
        }


        /// <summary>
        /// Flips the stored visibility instead of setting it to true, so running this on a visible
        /// app hides it. The toolbar is then created or hidden to match the new state.
        /// </summary>
        public static void UnhideApplication(object parameters)
        {
            try
            {
                if (parameters != null && !String.IsNullOrWhiteSpace(parameters.ToString()))
                {
                    string appGuid = parameters.ToString();

                    SmartRevitAppModel foundApp = InstalledAppsModel.FindApp(appGuid);

                    if (foundApp == null) return;

                    //Store value to setting
                    foundApp.IsVisibleInAppWindow = !foundApp.IsVisibleInAppWindow;

                    //Set To Registry
                    RegisterAppToRegistryController.SetAppVisibility(foundApp);

                    // The toolbar step has its own try, so a failure here is swallowed after the
                    // new visibility is already in the registry. A toolbar is created only when
                    // the app has just become visible and has no Menu yet. Becoming hidden always
                    // hides the toolbar.
                    try
                    {
                        // the below will create or hide the toolbar
                        if (foundApp.IsVisibleInAppWindow && foundApp.Menu == null)
                        {
                            // initiating Tabs and Panels via Revit
                            foundApp.ToolbarManager.CreateToolbar(foundApp);
                        }
                        else if (!foundApp.IsVisibleInAppWindow)
                        {
                            foundApp.ToolbarManager.HideToolbar(foundApp);
                        }
                    }
                    catch
                    {
                    }
                }
            }
            catch
            {

            }

        }

        /// <summary>
        /// This is async void, so callers cannot await it, and the outer try also catches
        /// exceptions thrown after the await. It takes the first loaded app whose AppGUID equals
        /// the parameter text exactly (case-sensitive) and asks for confirmation. It then only
        /// marks the app for delayed uninstall, which is why the success text asks for a Revit
        /// restart.
        /// </summary>
        public static async void UninstallApplication(object parameters)
        {
            try
            {
                if (parameters != null && !String.IsNullOrWhiteSpace(parameters.ToString()))
                {

                    String appGuid = parameters.ToString();
                    SmartRevitAppModel foundApp = null;

                    foreach (SmartRevitAppModel app in InstalledAppsModel.LoadedApps)
                    {
                        if (app.AppGUID == appGuid)
                        {
                            foundApp = app;
                            break;
                        }
                    }

                    if (foundApp != null)
                    {

                        // A false answer ends the command with nothing marked.
                        if (await ModalContentMessageBoxUtils.ShowYesNoMessage(string.Format(Localization.GetString("messageQuestionAreYouSureToUninstallTool", "Are you sure you want to uninstall \"{0}\"?"), foundApp.AppName)))
                        {
                            {
                                try
                                {
                                    // Every branch below ends in ShowMessage or CloseWindow, so
                                    // this waiting indicator is followed by another dialog call on
                                    // success, on refusal and on exception.
                                    ModalContentMessageBoxUtils.ShowProgressWaiting();
                                    if (Controllers.UninstallApp.DelayedUninstallController.DelayedAppsForUninstall.MarkAppForUninstall(foundApp.AppGUID))
                                    {
                                        // The app list is reloaded before AfterUninstall receives
                                        // the GUID, so subscribers run after the refresh.
                                        ApplicationControllers.ReloadMyAppsLite();
                                        if (ApplicationControllers.AfterUninstall != null)
                                            ApplicationControllers.AfterUninstall(foundApp.AppGUID);
                                        string msg = string.Format(Localization.GetString("messageToolUninstalledSuccessfully", "\"{0}\" was uninstalled successfully.\n\nTo completely remove, restart Revit."), foundApp.AppName, foundApp.GetDisplayVersion());
                                        ModalContentMessageBoxUtils.ShowMessage(msg);
                                    }
                                    else
                                        ModalContentMessageBoxUtils.CloseWindow();
                                }
                                catch (Exception e)
                                {

                                    ModalContentMessageBoxUtils.CloseWindow();
                                }
                            }

                        }
                    }
                }
            }
            catch
            {

            }
        }


        /// <summary>
        /// Runs the same steps as UninstallApplication: single-GUID lookup, confirmation and
        /// delayed-uninstall marking. The parameter is still one GUID string, not a list.
        /// </summary>
        public static async void UninstallApplications(object parameters)
        {
            try
            {
                if (parameters != null && !String.IsNullOrWhiteSpace(parameters.ToString()))
                {

                    String appGuid = parameters.ToString();
                    SmartRevitAppModel foundApp = null;

                    foreach (SmartRevitAppModel app in InstalledAppsModel.LoadedApps)
                    {
                        if (app.AppGUID == appGuid)
                        {
                            foundApp = app;
                            break;
                        }
                    }

                    if (foundApp != null)
                    {

                        if (await ModalContentMessageBoxUtils.ShowYesNoMessage(string.Format(Localization.GetString("messageQuestionAreYouSureToUninstallTool", "Are you sure you want to uninstall \"{0}\"?"), foundApp.AppName)))
                        {
                            {
                                try
                                {
                                    ModalContentMessageBoxUtils.ShowProgressWaiting();
                                    if (Controllers.UninstallApp.DelayedUninstallController.DelayedAppsForUninstall.MarkAppForUninstall(foundApp.AppGUID))
                                    {
                                        ApplicationControllers.ReloadMyAppsLite();
                                        if (ApplicationControllers.AfterUninstall != null)
                                            ApplicationControllers.AfterUninstall(foundApp.AppGUID);
                                        string msg = string.Format(Localization.GetString("messageToolUninstalledSuccessfully", "\"{0}\" was uninstalled successfully.\n\nTo completely remove, restart Revit."), foundApp.AppName, foundApp.GetDisplayVersion());
                                        ModalContentMessageBoxUtils.ShowMessage(msg);
                                    }
                                    else
                                        ModalContentMessageBoxUtils.CloseWindow();
                                }
                                catch (Exception e)
                                {

                                    ModalContentMessageBoxUtils.CloseWindow();
                                }
                            }

                        }
                    }
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// Only AppDescription parameters are forwarded to AppClicked. Any other type, or a null
        /// delegate, is ignored.
        /// </summary>
        public static void AppClick(object parameters)
        {
            try
            {
                if (parameters != null)
                {
                    var model = parameters as AppDescription;
                    if (model != null)
                        if (AppClicked != null)
                            AppClicked(model);
                }
            }
            catch
            {
            }
        }


        /// <summary>
        /// A parameter that is not an AppDescription raises nothing.
        /// </summary>
        public static void GetTrialClick(object parameters)
        {
            try
            {
                if (parameters != null)
                {
                    var model = parameters as AppDescription;
                    if (model != null)
                        GetTrialRequested?.Invoke(model);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// The parameter is not used, and the group request carries no app.
        /// </summary>
        public static void GetTrialGroupClick(object parameters)
        {
            try
            {
                GetTrialGroupRequested?.Invoke();
            }
            catch
            {
            }
        }

        /// <summary>
        /// Each call builds a new view model with fresh email and message services. The
        /// SupportRequest theme value is passed as a delegate, so it is read only when the view
        /// model invokes it. ShowDialog blocks until the window closes.
        /// </summary>
        public static void ShowContactUsView(object parameters)
        {
            ContactUsView contactUsView = new ContactUsView(new UserInfoViewModel(new SupportEmailService(), new MessageService(), () => ThemeManager.GetValue("SupportRequest")));
            contactUsView.ShowDialog();
        }

        /// <summary>
        /// Uses the same pattern as the contact view. The license list is also wired to the shared
        /// BootStrapper.EventAggregator.
        /// </summary>
        static void ShowLicensesRaportView(object obj)
        {
            LicensesRaportView licensesRaportView = new LicensesRaportView(new LicensesRaportViewModel(new LicenseListModel(BootStrapper.EventAggregator), new UserInfoViewModel(new SupportEmailService(), new MessageService(), () => ThemeManager.GetValue("SupportRequest"))));
            licensesRaportView.ShowDialog();
        }

        static void OpenUrl(object param)
        {
            try
            {
                // An XmlNode parameter is replaced by its inner text, so both XML nodes and plain
                // strings can be bound.
                if (param is System.Xml.XmlNode)
                {
                    System.Xml.XmlNode node = (System.Xml.XmlNode)param;
                    param = node.InnerText;
                }
                // Null, empty or whitespace text opens the theme's LogoResourceToolTip value
                // instead. If that value is null too, the ToString below throws and the catch ends
                // the command silently.
                if (param == null || (param != null && string.IsNullOrWhiteSpace(param.ToString()))) param = ThemeManager.GetValue("LogoResourceToolTip");
                string url = param.ToString();
                HttpLinkLauncher.OpenLink(url);
            }
            catch
            {
                //Failed to open link
            }
        }

        /// <summary>
        /// Works like OpenUrl but has no fallback: null, empty or whitespace-only text opens
        /// nothing.
        /// </summary>
        static void OpenUrlIfNotEmpty(object param)
        {
            try
            {
                if (param is System.Xml.XmlNode)
                {
                    System.Xml.XmlNode node = (System.Xml.XmlNode)param;
                    param = node.InnerText;
                }
                if (param != null && !string.IsNullOrWhiteSpace(param.ToString()))
                {
                    string url = param.ToString();
                    HttpLinkLauncher.OpenLink(url);
                }
            }
            catch
            {
                //Failed to open link
            }
        }

        static void SendSupportMailWithLicenses(object param)
        {
            try
            {
                if (param is System.Xml.XmlNode)
                {
                    System.Xml.XmlNode node = (System.Xml.XmlNode)param;
                    param = node.InnerText;
                }
                if (param != null && !string.IsNullOrWhiteSpace(param.ToString()))
                {
                    string url = param.ToString();
                    // This prefix test is case-sensitive. Text starting with "mailto:" goes to the
                    // support-email helper, while "MAILTO:" or a web link is opened as a plain
                    // link.
                    if (url.StartsWith("mailto"))
                        Themes.General.ItemStylesGeneral.SendZaltezaSupportEmail(url);
                    else
                        HttpLinkLauncher.OpenLink(url);
                }
            }
            catch
            {
                //Failed to send support mail
            }
        }

        /// <summary>
        /// The parameter is ignored, and the modal window is closed through
        /// ModalContentMessageBoxUtils.
        /// </summary>
        static void CloseTrialWindowNow(object param)
        {
            ModalContentMessageBoxUtils.CloseWindow();
        }

        static void DownloadAndLaunch(object url)
        {
            try
            {
                // Path.GetFileName takes the text after the last slash. A URL ending in
                // "/dir/setup.msi" gives "setup.msi" and goes to the downloader, while one ending
                // in "/dir/" gives "" and is opened as a link. A null url throws here, and the
                // catch swallows it.
                string fileName = Path.GetFileName(url.ToString());
                if (!String.IsNullOrWhiteSpace(fileName))
                {
                    DockFileDowloader software = new DockFileDowloader(url.ToString());
                }
                else
                {
                    OpenUrl(url);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Parameters that are not an AppDescription are ignored. There is no try here, so an
        /// exception from UpdateApp reaches the command's caller.
        /// </summary>
        static void UpdateApplication(object parameter)
        {
            var app = parameter as AppDescription;
            if (app != null)
                ApplicationControllers.UpdateApp(app);
        }
    }
}
