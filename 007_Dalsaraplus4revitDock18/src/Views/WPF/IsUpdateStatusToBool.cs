/*
 * Yields true only when the bound AppStoreStatus is UpdatePending. The value is unboxed directly,
 * so null or a value of another type throws, and the conversion is one-way.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using Selnotia.Dock.Api.Model.Apps;

namespace Dalsara.plus4revitDock18.Views.WPF
{
    public class IsUpdateStatusToBool : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter,
                              CultureInfo culture)
        {
            return (((AppStoreStatus)value) == AppStoreStatus.UpdatePending);
        }
        public object ConvertBack(object value, Type targetType,
                                 object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
