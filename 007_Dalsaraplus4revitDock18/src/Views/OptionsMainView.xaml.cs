/*
 * Options dialog that copies the stored settings from SettingsModel into its own properties on
 * construction, lets the XAML edit them, and writes them back only when Save gets through its
 * checks. Save first asks the view model to save. When network licences are enabled, it then
 * validates the distributor address through diagnostics and asks the user to confirm on failure
 * before saving that configuration. Choosing to install apps for the whole computer adds one more
 * confirmation. Cancel and the licence buttons only close the window or open further dialogs, and
 * closing without Save notifies the view model through CloseView(true).
 */
using System;
using System.Runtime.Serialization.Json;
using System.Text;
using DocControl = Dalsara.plus4revitDock18.Views.Controls;
using System.Windows;
using System.Windows.Controls;
using Autodesk.Revit.UI;
using System.Web.Script.Serialization;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Dalsara.plus4revitDock18.Models.NLM;
using Dalsara.plus4revitDock18.Utils;
using Selnotia.MsiAppInstaller;
using Selnotia.MsiAppInstaller.Controllers;
using Selnotia.MsiAppInstaller.Models;

namespace Dalsara.plus4revitDock18.Views
{
    /// <summary>
    /// Interaction logic for OptionsMainView.xaml
    /// </summary>
    public partial class OptionsMainView : Window
    {
        public bool LocalMachineRegistriesEnabled { get; set; }
        public UpdateAction UpdateSettingsValue { get; set; }
        public bool RunOnStartUp { get; set; }
        public bool UseNetworkLicences { get; set; }
        private bool _storeTabVisible;
        public bool StoreTabVisible
        {
            get { return _storeTabVisible; }
            set { _storeTabVisible = value; }
        }
        private bool _installAppsInProgramData;
        public bool InstallAppsInProgramData
        {
            get { return _installAppsInProgramData; }
            set { _installAppsInProgramData = value; }
        }
        public OptionsMainView(ViewModels.OptionViewModel viewModel)
        {
            if (viewModel == null)
            {
                throw new System.ArgumentNullException("viewModel");
            }

            this.Closed += this.OptionView_Closed;
            this.DataContext = viewModel;
            // The stored values are copied into the properties before InitializeComponent, so they
            // are already set when the XAML loads; nothing is written back until Save.
            RunOnStartUp = SettingsModel.RunDockOnRevitStartup;
            UseNetworkLicences = SettingsModel.UseNetworkLicences;

            _installAppsInProgramData = SettingsModel.InstallAppsInProgramData;


            // True only if the controller finds the dock settings key under HKEY_LOCAL_MACHINE; a
            // null result means the key is absent.
            LocalMachineRegistriesEnabled =
                OptionsController.GetDockSettingsKey(true, Microsoft.Win32.RegistryHive.LocalMachine, null) != null;

            UpdateSettingsValue = SettingsModel.UpdateActionSetting;
            _storeTabVisible = SettingsModel.StoreTabVisible;


            InitializeComponent();
        }

        private void OptionView_Closed(object sender, EventArgs e)
        {
            (this.DataContext as ViewModels.OptionViewModel).CloseView(true);
        }

        /// <summary>
        /// Returns true only when the user picks Yes in the Yes/No box.
        /// </summary>
        public bool Warn(string message)
        {
            return MessageBox.Show(message.ToString(), Ac.Mui.Localization.GetString("messagePleaseConfirm", "Please confirm"), MessageBoxButton.YesNo) == MessageBoxResult.Yes;
        }

        private void buttonSave_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Starts true and is cleared when the user answers No to a confirmation; that
                // skips the distributor save, the ProgramData question and the registry write.
                var closeFormWindow = true;
                (this.DataContext as ViewModels.OptionViewModel).Save();
                // Unhooked after the view model has saved, so the Close at the end does not also
                // call CloseView(true); if Save throws, the handler stays attached.
                this.Closed -= this.OptionView_Closed;
                try
                {
                    var distConfigModel = distributorConfigurationPanel.DataContext as ConfigurationModel;

                    // Distributor settings are checked and stored only when network licences are
                    // enabled and the panel's data context is a ConfigurationModel.
                    if (distConfigModel != null && UseNetworkLicences)
                    {
                       
                        if (distConfigModel.HasValidDistributorUrl())
                        {
                            // Runs the diagnostics against the configured URL; when any check
                            // fails, all messages are joined and shown with a question whether to
                            // save anyway.
                            var diagRes  = DistributorDiagnosticsHelper.GetDiagnosticsInformation(
                                new Uri(distConfigModel.DistributorUrl));
                            if (!diagRes.AllVerificationsPassed)
                            {
                                
                                var warningMessage =diagRes.GetAllMessagesAsString()+"\n\n"+  Ac.Mui.Localization.GetString("messageDoYouWantToSaveConfigAnyway", "Do you want to save this configuration anyway?");
                                if (!Warn(warningMessage))
                                {
                                    closeFormWindow = false;
                                }
                            }

                        }
                        else
                        {
                            // An address that fails HasValidDistributorUrl skips diagnostics and
                            // goes straight to the same save-anyway question.
                            if (!Warn(
                                    Ac.Mui.Localization.GetString("messageNetworkLicenseAdressIsInvalid", "Network licence server adress is invalid.")
                                        + "\n\n" + Ac.Mui.Localization.GetString("messageDoYouWantToSaveConfigAnyway",
                                            "Do you want to save this configuration anyway?")))
                            {
                                closeFormWindow = false;
                            }


                        }

                        if (closeFormWindow)
                        {

                            DistributorConfigurationRepository.Save(distConfigModel);
                        }
                        
                        
                        
                    }

                }
                catch { }


                // Errors in the distributor block are swallowed by the empty catch above, so
                // execution reaches here either way; the ProgramData warning appears only when
                // that option is set and nothing has been declined yet.
                if (closeFormWindow && InstallAppsInProgramData)
                {
                    // Its result replaces closeFormWindow, so answering No here leaves the
                    // registry unchanged.
                    closeFormWindow = MessageBoxUtils.ShowYesNoMessage(Ac.Mui.Localization.GetString(
                        "messageInstallingAppsForLocalMachineQuestion", 
                        "Please note that by choosing option:\nInstall applications for current computer,\nonly users with Administrator rights will be able to install/unistall applications\nand change this option back to default.\nAlso in order to properly install/uninstall applications - Revit must by run in Administrator mode"));
                }

                if (closeFormWindow)
                {
                    // All five settings are copied back and then persisted together by a single
                    // registry write.
                    SettingsModel.RunDockOnRevitStartup = RunOnStartUp;
                    SettingsModel.UseNetworkLicences = UseNetworkLicences;
                    SettingsModel.InstallAppsInProgramData = InstallAppsInProgramData;
                    SettingsModel.UpdateActionSetting = UpdateSettingsValue;
                    SettingsModel.StoreTabVisible = StoreTabVisible;
                    OptionsController.WriteOptionsToRegister();
                }


            }
            catch
            {
                // Any exception from the view model save, the ProgramData question or the registry
                // write ends here with DialogResult false, and the rest of the handler is skipped.
                this.DialogResult = false;
                return;
            }

            // This runs on every path that does not throw, so the dialog closes with DialogResult
            // true even when a question was answered No.
            this.DialogResult = true;
            this.Close();
        }

        private void buttonCancel_Click(object sender, RoutedEventArgs e)
        {
            // Closed is still hooked at this point, so cancelling calls CloseView(true) on the
            // view model without writing any settings.
            this.Close();
        }


        private void ButtonLocalLicences_Click(object sender, RoutedEventArgs e)
        {
            try
            {

                // Opens the licence list modally with the shared event aggregator; any exception
                // is swallowed and the options window stays open.
                var view = new Activation.LicenseListPage(new Models.Activation.LicenseListModel(BootStrapper.EventAggregator));
                view.ShowDialog();
            }
            catch { }
        }
        private void OptionForm_Closed(object sender, EventArgs e)
        {
            ApplicationControllers.ReloadMyAppsFull();
        }

        private void LicenceBorrowing_Click_1(object sender, RoutedEventArgs e)
        {
            try
            {
                var CanConnect = false;

                try
                {
                    // Checks whether the configured distributor base URI can be reached; an
                    // exception leaves CanConnect false, which shows the set-address message
                    // instead of the checkout dialog.
                    CanConnect = Sp.Agent.SpAgent.Distributors.CanConnect(Sp.Agent.SpAgent.Configuration.DistributorBaseUri);
                }
                catch
                {
                }

                if (CanConnect == true)
                {
                    var Toolsview2 = new Views.Activation.CheckoutDialog();
                    Toolsview2.ShowDialog();
                }
                else
                {
                    MessageBoxUtils.ShowInfoMessage(Ac.Mui.Localization.GetString("messageSetNLMAdressFirst", "Set NLM adress first.")); 
                }

            }
            catch
            {
            }

        }

        private void buttonReleaseLicenses_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Check-in runs only when the current checkout model lists at least one feature;
                // with none, or on any error, nothing is released.
                var CurrentBorrowingControler = new CurrentCheckoutModel();

                if (CurrentBorrowingControler != null)
                {
                    if (CurrentBorrowingControler.Features != null)
                    {
                        if (CurrentBorrowingControler.Features.Count > 0)
                        {
                            CurrentBorrowingControler.JustCheckin();
                        }
                    }
                }
            }
            catch
            {
            }
            // Closes the window on every path, and because Closed is still hooked, this also calls
            // CloseView(true).
            Close();
        }
    }
}
