/*
 * Pairs a license list model with a user info view model. The constructor sets both once, and
 * their private setters let callers read them but not replace them. The class raises no change
 * notifications of its own.
 */
using Dalsara.plus4revitDock18.Models.Activation;
using System.Windows;
using System.Windows.Interop;
using Ac.Mui;
using Dalsara.plus4revitDock18.Properties;
using Dalsara.plus4revitDock18.Utils;
using System.Windows.Controls;
using System.Printing;
using System.Xaml;

namespace Dalsara.plus4revitDock18.ViewModels
{
    public class LicensesRaportViewModel
    {
        public LicensesRaportViewModel(LicenseListModel licensesListModel, UserInfoViewModel userInfoViewModel)
        {
            LicensesListModel = licensesListModel;
            UserInfoViewModel = userInfoViewModel;
        }

        public LicenseListModel LicensesListModel { get; private set; }
        public UserInfoViewModel UserInfoViewModel { get; private set; }
    }
}
