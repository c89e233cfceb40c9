/*
 * Drives one modal overlay. Each Show method hides the overlay, puts a new ModalContentModel
 * carrying a window type code and an optional message into modalContentPresenter, and then shows
 * the overlay again. Both presenter fields are per thread and must be assigned on the calling
 * thread before any Show call. The Task-returning dialogs complete through the model's Closed
 * event. CloseWindow hides the overlay after clearing the pending trial selection held in
 * ApplicationControllers.
 */
using Selnotia.Dock.Api.Model.Apps;
using Selnotia.ModalContentPresenter;
using Dalsara.plus4revitDock18.Controllers.AppStore;
using Dalsara.plus4revitDock18.Models;
using static Dalsara.plus4revitDock18.Models.ClientInfo;
using Dalsara.plus4revitDock18.Views.WPF;
using System;
using System.Threading.Tasks;
using System.Windows.Controls;

namespace Dalsara.plus4revitDock18.Utils
{
    public static class ModalContentMessageBoxUtils
    {
        /// <summary>
        /// ThreadStatic: each thread has its own copy, so a value assigned on one thread reads as
        /// null from any other thread.
        /// </summary>
        [ThreadStatic]
        public static ModalContentPresenter modalPresenter;
        [ThreadStatic]
        public static ContentControl modalContentPresenter;
        /// <summary>
        /// The four trial fields are cleared before hiding, so they are reset even if the presenter
        /// is unset and HideModalContent throws; that exception is swallowed.
        /// </summary>
        public static void CloseWindow()
        {
            try
            {
                ApplicationControllers.AppForTrial = null;
                ApplicationControllers.AppsForTrial = null;
                ApplicationControllers.AppsForTrialGroup = null;
                ApplicationControllers.AppsForTrialGroupName = null;
                modalPresenter.HideModalContent();
            }
            catch
            {
            }
        }
        public static Task<bool> ShowYesNoMessage(string message)
        {
            // Completed from the Closed handler with YesNoResult as it stands at that moment. If
            // Closed is never raised, the task never completes.
            var tcs = new TaskCompletionSource<bool>();
            ModalContentModel mcm = new ModalContentModel
            {
                Message = message,
                Code = ModalContentWindowType.YesNoMessage
            };
            // Unlike CloseWindow, hiding here leaves the ApplicationControllers trial fields
            // untouched.
            modalPresenter.HideModalContent();

            modalContentPresenter.Content = mcm;
            // Closed must be raised at most once per model, because a second SetResult on the same
            // source throws InvalidOperationException.
            mcm.Closed += () => tcs.SetResult(mcm.YesNoResult);

            modalPresenter.ShowModalContent();
            return tcs.Task;
        }

        /// <summary>
        /// Status screens such as this one carry no Message; only the window type code
        /// distinguishes them.
        /// </summary>
        public static void ShowProgressWaiting()
        {
            modalPresenter.HideModalContent();
            modalContentPresenter.Content = new ModalContentModel
            {
                Code = ModalContentWindowType.ProgressBarWaiting
            };
            modalPresenter.ShowModalContent();
        }

        public static void ShowMessage(string message)
        {
            ModalContentModel mcm = new ModalContentModel
            {
                Message = message,
                Code = ModalContentWindowType.Message
            };
            modalPresenter.HideModalContent();

            modalContentPresenter.Content = mcm;
            modalPresenter.ShowModalContent();
        }

        public static void ShowTrialForm()
        {
            modalPresenter.HideModalContent();
            modalContentPresenter.Content = new ModalContentModel
            {
                Code = ModalContentWindowType.TrialForm
            };
            modalPresenter.ShowModalContent();
        }

        public static void ShowManualActivationFormTemplate()
        {
            modalPresenter.HideModalContent();
            modalContentPresenter.Content = new ModalContentModel
            {
                Code = ModalContentWindowType.ManualActivationFormTemplate
            };
            modalPresenter.ShowModalContent();
        }

        public static Task<bool> ShowFreeToolClientInfo(string appName)
        {
            // The tool name is passed through ClientInfoSingleton rather than the model, which
            // carries only the window code.
            ClientInfoSingleton.FreeToolName = appName;
            modalPresenter.HideModalContent();
            //Form Content
            var tcs = new TaskCompletionSource<bool>();
            ModalContentModel mcm = new ModalContentModel
            {
                Code = ModalContentWindowType.FreeToolClientInfo
            };
            modalContentPresenter.Content = mcm;
            // Resolves with YesNoResult when the form's model closes, in the same way as
            // ShowYesNoMessage.
            mcm.Closed += () => tcs.SetResult(mcm.YesNoResult);
            modalPresenter.ShowModalContent();
            return tcs.Task;
        }

        public static void ShowTrialSubmitForm(string message)
        {
            modalPresenter.HideModalContent();
            modalContentPresenter.Content = new ModalContentModel
            {
                Message = message,
                Code = ModalContentWindowType.TrialMessage
            };
            modalPresenter.ShowModalContent();
        }

        public static void ShowDowloadProgressBar()
        {
            modalPresenter.HideModalContent();
            modalContentPresenter.Content = new ModalContentModel
            {
                Code = ModalContentWindowType.DownloadProgress
            };
            modalPresenter.ShowModalContent();
        }


        public static void ShowContactUsView()
        {


            modalPresenter.HideModalContent();
            modalContentPresenter.Content = new ModalContentModel
            {
                Code = ModalContentWindowType.ContactUs
            };
            modalPresenter.ShowModalContent();
        }

        public static void ShowLicensesRaportView()
        {
            modalPresenter.HideModalContent();
            modalContentPresenter.Content = new ModalContentModel
            {
                Code = ModalContentWindowType.LicensesRaport
            };
            modalPresenter.ShowModalContent();
        }

        /// <summary>
        /// Picks the message text by count. With count 1 or less, the text names only the app. With
        /// i = 2 and count = 3, the multi-app text is formatted with 2, 3 and the app name.
        /// </summary>
        public static Task<AppDescription> ShowDowloadAppProgressBar(AppDescription app, int i, int count)
        {
            string msg;
            msg = string.Format(Ac.Mui.Localization.GetString("messageDownloadingApp"), app.AppName);
            if (count > 1)
            {
                msg = string.Format(Ac.Mui.Localization.GetString("messageDownloadingApps"), i, count, app.AppName);
            }
            ModalContentModel mcm = new ModalContentModel
            {
                Message = msg,
                Code = ModalContentWindowType.DownloadAppProgress
            };
            modalPresenter.HideModalContent();
            modalContentPresenter.Content = mcm;
            // Unlike the other Show methods, this passes the app and the AppDownloader callback to
            // the presenter. The returned task is the presenter's own, not one completed by
            // Closed.
            return modalPresenter.ShowModalContent(app, AppDownloader.DownloadAppWitModalProgressStatic);
        }
    }
}
