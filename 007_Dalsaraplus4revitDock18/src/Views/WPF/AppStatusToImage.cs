/*
 * Chooses the status badge for an app tile. A pending restart outranks the install status.
 * Otherwise installable apps get the download icon, pending updates and corrupted components get
 * the update icon, and installed apps get the installed icon when trial or activation holds, or
 * the lock icon when not. Other statuses give null. A value that is not an AppDescription, or any
 * exception, returns the bound value unchanged.
 */
using System;
using System.Windows.Data;
using Selnotia.Dock.Api.Model.Apps;

namespace Dalsara.plus4revitDock18.Views.WPF
{
    [ValueConversion(typeof(AppStoreStatus), typeof(string))]
    public class AppStatusToImage : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                var app = value as AppDescription;
                if (app != null)
                {
                    // This check runs first, so an app awaiting restart shows the restart icon
                    // whatever its install status.
                    if (ApplicationControllers.IsAppInRestartState(app.AppGUID))
                    {
                        return "/Dalsara.plus4revitDock18;component/Resources/restart.png";
                    }

                    switch (app.AppInstallStatus)
                    {
                        case AppStoreStatus.AppInstallable:
                            return "/Dalsara.plus4revitDock18;component/Resources/download.png";
                        case AppStoreStatus.UpdatePending:
                        case AppStoreStatus.CorruptedComponents:
                            return "/Dalsara.plus4revitDock18;component/Resources/update.png";
                        case AppStoreStatus.AppInstalled:
                            if (app.IsAppTrialOrActivated())
                            {
                                return "/Dalsara.plus4revitDock18;component/Resources/installed.png";
                            }
                            else
                            {
                                return "/Dalsara.plus4revitDock18;component/Resources/lock.png";
                            }
                        default:
                            return null;
                    }
                }
            }
            catch
            {
            }
            return (value);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
