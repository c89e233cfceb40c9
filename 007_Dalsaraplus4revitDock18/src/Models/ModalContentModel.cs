/*
 * Holds the state and commands of a modal window: its kind (Code), text, a yes/no answer, install
 * progress and a downloaded app description. YesNoCommand and SendInfoCommand both parse the
 * button's parameter as a bool into YesNoResult, close the window through
 * ModalContentMessageBoxUtils, and then raise Closed so that the caller can read the answer.
 * SendInfoCommand first forces validation of the shared ClientInfo. Only if that passes does it
 * save the client info and send it together with a free licence item. InstalProgress is the only
 * property whose setter raises PropertyChanged.
 */
using Dalsara.plus4revitDock18.Utils;
using Dalsara.plus4revitDock18.Views.WPF;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Input;

namespace Dalsara.plus4revitDock18.Models
{
    public class ModalContentModel : INotifyPropertyChanged
    {
        private ModalContentWindowType code = ModalContentWindowType.Message;
        private string message = "";
        private bool yesNoResult = false;
        private int instalProgress = 0;
        private Selnotia.Dock.Api.Model.Apps.AppDescription downloadedAppDescription = null;

        public int InstalProgress
        {
            get
            {
                return instalProgress;
            }
            set
            {
                this.instalProgress = value;
                OnPropertyChanged("InstalProgress");
            }
        }

        public bool YesNoResult
        {
            get
            {
                return yesNoResult;
            }
            set
            {
                yesNoResult = value;
            }
        }

        public Selnotia.Dock.Api.Model.Apps.AppDescription DownloadedAppDescription
        {
            get
            {
                return downloadedAppDescription;
            }
            set
            {
                downloadedAppDescription = value;
            }
        }

        public ModalContentWindowType Code
        {
            get
            {
                return code;
            }

            set
            {
                code = value;
            }
        }

        public String Message
        {
            get
            {
                return message;
            }

            set
            {
                message = value;
            }
        }

        /// <summary>
        /// Each command is created on its first get and cached after that; the setters let a caller
        /// replace it.
        /// </summary>
        private ICommand yesNoCommand = null;

        private ICommand sendInfoCommand = null;
        private ICommand closeWindowCommand = null;

        public ICommand YesNoCommand
        {
            get
            {
                if (yesNoCommand == null)
                    yesNoCommand = new RelayCommand(param => YesNoClicked(param));

                return yesNoCommand;
            }
            set
            {
                yesNoCommand = value;
            }
        }
        public ICommand SendInfoCommand
        {
            get
            {
                if (sendInfoCommand == null)
                    sendInfoCommand = new RelayCommand(param => SendInfoClicked(param));

                return sendInfoCommand;
            }
            set
            {
                sendInfoCommand = value;
            }
        }
        public ICommand CloseWindowCommand
        {
            get
            {
                if (closeWindowCommand == null)
                    closeWindowCommand = new RelayCommand(param => CloseWindow());

                return closeWindowCommand;
            }
            set
            {
                closeWindowCommand = value;
            }
        }
        /// <summary>
        /// The parameter must be text that bool.Parse accepts ("True" or "False", in any case);
        /// anything else throws FormatException. YesNoResult is set before Closed is raised, so
        /// handlers see the answer.
        /// </summary>
        private void YesNoClicked(Object param)
        {
            YesNoResult = bool.Parse(param.ToString());
            CloseWindow();
            Closed.Invoke();
        }
        private void SendInfoClicked(Object param)
        {
            // Turning suppression off makes the indexer return real messages. Raising
            // PropertyChanged with an empty name tells bindings that every property changed, so
            // each bound field is validated again and the errors map is filled before HasErrors
            // reads it.
            ClientInfo.ClientInfoSingleton.SupressErrors = false;
            ClientInfo.ClientInfoSingleton.OnPropertyChanged(string.Empty);
            // If any field fails, nothing is saved or sent and the window stays open with the
            // messages shown.
            if (!ClientInfo.ClientInfoSingleton.HasErrors())
            {
                // The tool name is copied into the list before it is cleared on the shared
                // instance, so the send still carries it.
                var freeToolNames = new List<string>() { ClientInfo.ClientInfoSingleton.FreeToolName };
                ClientInfo.ClientInfoSingleton.FreeToolName = null;
                ClientInfo.ClientInfoSingleton.Persist();

                var licenseItemModel = new Models.Activation.LicenseItemModel();
                // Together these settings describe a permanent free licence: it never expires and
                // is not a trial, a subscription or a network licence.
                licenseItemModel.ValidUntil = DateTime.MaxValue;
                licenseItemModel.IsTrial = false;
                licenseItemModel.IsSubscription = false;
                licenseItemModel.IsNetworkLicence = false;
                Models.Activation.ActivationModel.SendClientInfo(freeToolNames, "Free", licenseItemModel);

                YesNoResult = bool.Parse(param.ToString());
                CloseWindow();
                Closed.Invoke();
            };
        }
        public event Action Closed;
        /// <summary>
        /// The model holds no window reference; closing is handed off to the utility class.
        /// </summary>
        private void CloseWindow()
        {
            Utils.ModalContentMessageBoxUtils.CloseWindow();
        }

        #region PropertyChanged
        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion

    }

}
