/*
 * Code-behind for an activation key text box that starts activation once the entered key is well
 * formed, on each text change or when Return is pressed. Each constructor call creates an
 * ActivationModel, stores it in a static field and makes it the data context, so the static
 * methods act on the model of the most recently built instance. Activation persists client info
 * when it has no errors and then runs the model's activation command. If client info has errors,
 * the manual activation form is shown instead.
 */
using System;
using System.Windows.Controls;
using System.Windows.Input;
using Dalsara.plus4revitDock18.Models.Activation;
using static Dalsara.plus4revitDock18.Models.ClientInfo;
using Dalsara.plus4revitDock18.Utils;
using Sp.Agent;

namespace Dalsara.plus4revitDock18.Views.Activation
{
    public partial class ActivationTextBox
    {
        public bool AllGroupFeatures { get; set; }
        /// <summary>
        /// Static, so it is shared by all instances and by the static activation methods; each new
        /// instance overwrites it.
        /// </summary>
        private static ActivationModel _activationModel {get;set;}

        public ActivationTextBox()
        {
            _activationModel = new ActivationModel(BootStrapper.EventAggregator, this.Dispatcher);
            this.DataContext = _activationModel;


            InitializeComponent();


        }



        /// <summary>
        /// TextChanged fires on every edit, so activation starts on the edit that completes a
        /// well-formed key; any exception is swallowed.
        /// </summary>
        private void activationTextBox_TextChanged_1(object sender, TextChangedEventArgs e)
        {
            try 
            {
                CheckEnteredKeyAndActivate();
            }
            catch {}
        }

        private void CheckEnteredKeyAndActivate()
        {
            var key = activationTextBox.Text;

            // Maps em dash, en dash, Unicode hyphen and macron to an ASCII hyphen, so keys pasted
            // from formatted text still pass the check. The normalized key is used only for the
            // check, and the text box keeps the text as typed.
            try {
                key = key.Replace("—", "-");
                key = key.Replace("–", "-");
                key = key.Replace("‐", "-");
                key = key.Replace("¯", "-");
            }
            catch { }

            if (SpAgent.Product.Activation.IsWellFormedKey(key))
            {
                // Re-reads the model from DataContext, so the static methods use this instance's
                // model if the context was replaced.
                _activationModel = this.DataContext as ActivationModel;
                if (_activationModel !=null)
                {
                    ActivateToolAndSendInformation();
                }
            }
        }

        private static void ActivateToolAndSendInformation()
        {
            try
            {
                if (_activationModel != null)
                {
                    if (!ClientInfoSingleton.HasErrors())
                    {
                        ActivateApplication();
                    }
                    else {
                        ModalContentMessageBoxUtils.ShowManualActivationFormTemplate();
                    }
                }
            }
            catch (Exception ex)
            {
                ModalContentMessageBoxUtils.ShowMessage(ex.Message);
            }
        }

        /// <summary>
        /// Internal, so other code in the assembly can trigger activation on the current static
        /// model; failures appear as a message box showing the exception text.
        /// </summary>
        internal static void ActivateApplication()
        {
            try
            {
                if (_activationModel != null)
                {
                    if (!ClientInfoSingleton.HasErrors())
                    {
                        ClientInfoSingleton.Persist();
                    }

                    if (_activationModel.ActivationCommand.CanExecute(null))
                    {
                        _activationModel.ActivationCommand.Execute(null);
                    }
                }
            }
            catch (Exception ex)
            {
                ModalContentMessageBoxUtils.ShowMessage(ex.Message);
            }
        }

        /// <summary>
        /// Return re-runs the same check, so activation can be retried without editing the key.
        /// </summary>
        private void activationTextBox_KeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                if (e.Key == Key.Return)
                {
                    CheckEnteredKeyAndActivate();
                }
            }
            catch {}
        }
    }
}
