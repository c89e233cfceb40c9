/*
 * Enum of eleven members, implicitly numbered from 0 (TrialForm) to 10 (DownloadAppProgress), so
 * reordering them changes their values.
 */
namespace Dalsara.plus4revitDock18.Views.WPF
{
  public enum ModalContentWindowType
  {
    TrialForm,
    Message,
    TrialMessage,
    ProgressBarWaiting,
    YesNoMessage,
    DownloadProgress,
    ManualActivationFormTemplate,
    FreeToolClientInfo,
    ContactUs,
    LicensesRaport,
    DownloadAppProgress
  }
}
