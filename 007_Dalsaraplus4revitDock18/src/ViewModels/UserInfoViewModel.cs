/*
 * Collects a support message together with the shared client details and emails it through
 * injected services. The constructor checks both services, takes the ClientInfo singleton, and
 * then builds the send command before wiring the change handlers. The command stays enabled only
 * while every client field and the message are filled and a newsletter choice is set. Edits to
 * Message or to any ClientInfo property make the command re-check that. On an OK response the view
 * model shows the server's text or a default text and then asks the parent to close; any other
 * outcome shows an error.
 */
using System;
using System.Net;

using Dalsara.plus4revitDock18.Models;
using Dalsara.plus4revitDock18.Models.Activation;
using Dalsara.plus4revitDock18.Services;
using Dalsara.plus4revitDock18.Services.WebServices;
using Dalsara.plus4revitDock18.ViewModels.Base;
using Dalsara.plus4revitDock18.Views.WPF.Base;

namespace Dalsara.plus4revitDock18.ViewModels
{
    public class UserInfoViewModel : ViewModelBase
    {
        private ClientInfo _clientInfo;
        private string _message;

        private IEmailService _emailService;
        private IMessageService _messageService;
        /// <summary>
        /// Called on every send to get the address the request goes to.
        /// </summary>
        private Func<string> _supportRequestProvider;

        /// <summary>
        /// Optional; it is invoked only after a successful send.
        /// </summary>
        public Action CloseParent { get; set; }

        public UserInfoViewModel( IEmailService emailService, IMessageService messageService, Func<string> supportRequestProvider )
        {
            if ( emailService == null )
            {
                throw new ArgumentNullException( nameof( emailService ) );
            }

            if ( messageService == null )
            {
                throw new ArgumentNullException( nameof( messageService ) );
            }

            _emailService = emailService;
            _messageService = messageService;
            _supportRequestProvider = supportRequestProvider;

            // Shares the singleton, so details entered here show wherever else that instance is
            // used.
            ClientInfo = ClientInfo.ClientInfoSingleton;

            Initialize();
        }

        #region Initialisation

        public void InitializeCommands()
        {
            this.SendRequestCommand = new RelayCommand( this.ExecuteSendRequestCommand, this.CanExecuteSendRequestCommand );
        }

        public void InitializeHandlers()
        {
            // Of this object's own properties, only Message affects validity; other notifications
            // are ignored here.
            this.PropertyChanged += ( s, e ) =>
            {
                if ( e.PropertyName == "Message" )
                {
                    this.SendRequestCommand.OnCanExecuteChanged(); 
                }
            };

            // Any client property change refreshes the command, whatever its name, since those
            // fields feed IsValidState.
            this.ClientInfo.PropertyChanged += ( s, e ) =>
            {
                this.SendRequestCommand.OnCanExecuteChanged(); 
            };
        }

        #endregion

        #region Properties

        public ClientInfo ClientInfo
        {
            get { return _clientInfo; }
            set
            {
                _clientInfo = value;
                OnPropertyChanged( "ClientInfo" );
            }
        }

        public string Message
        {
            get { return _message; }
            set
            {
                _message = value;
                OnPropertyChanged( "Message" );
            }
        }

        #endregion

        #region Commands

        public RelayCommand SendRequestCommand { get; private set; }

        private void ExecuteSendRequestCommand( object obj )
        {
            // Snapshots the current client details and message into the request body.
            SupportRequestModel requestModel = new SupportRequestModel( this.ClientInfo, this.Message );

            string title = Ac.Mui.Localization.GetString( "labelTOOLS4BIMDock", "TOOLS 4 BIM Dock" );
            string successfulMessage = Ac.Mui.Localization.GetString( "messageEmailSent", "Email was succesfully sent." );
            string errorMessage = Ac.Mui.Localization.GetString( "messageEmailError", "Something went wrong.\nCould not send email." );

            // The address is fetched at send time, not at construction.
            string supportEmailAdress = _supportRequestProvider();

            // The response is disposed after use; a null response counts as a failure.
            using ( HttpWebResponse response = _emailService.SendEmail( supportEmailAdress, requestModel.GetRequestFormat() ) )
            {
                if ( response == null )
                {
                    _messageService.ShowMessage( errorMessage, title );
                }
                else if ( response.StatusCode == HttpStatusCode.OK )
                {
                    // A non-blank server reply replaces the default success text; an empty or
                    // whitespace reply keeps the default.
                    string message = ActivationModel.ReadResponseMessage( response );

                    if ( !string.IsNullOrWhiteSpace( message ) )
                    {
                        successfulMessage = message;
                    }

                    _messageService.ShowMessage( successfulMessage, title );

                    // Closing happens only on success, so after an error the typed message stays
                    // for a retry.
                    if ( CloseParent != null )
                    {
                        CloseParent();
                    }
                }
                else
                {
                    _messageService.ShowMessage( errorMessage, title );
                }
            }
        }

        private bool CanExecuteSendRequestCommand( object arg )
        {
            return this.IsValidState();
        }

        #endregion Commands

        /// <summary>
        /// Whitespace-only text counts as missing. For example, if every field is filled but
        /// Newsletter is null, the result is false and sending stays disabled.
        /// </summary>
        private bool IsValidState()
        {
            return
                !string.IsNullOrWhiteSpace( ClientInfo.Firstname ) &&
                !string.IsNullOrWhiteSpace( ClientInfo.Surname ) &&
                !string.IsNullOrWhiteSpace( ClientInfo.Email ) &&
                !string.IsNullOrWhiteSpace( ClientInfo.Company ) &&
                !string.IsNullOrWhiteSpace( ClientInfo.JobTitle ) &&
                !string.IsNullOrWhiteSpace( ClientInfo.Phone ) &&
                !string.IsNullOrWhiteSpace( this.Message ) &&
                ClientInfo.Newsletter.HasValue;
        }

        private void Initialize()
        {
            // Commands must exist first because the handlers call SendRequestCommand.
            this.InitializeCommands();
            this.InitializeHandlers();
        }
    }
}
