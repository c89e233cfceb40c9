/*
 * Picks the show or hide icon for an app's visibility flag. The bound value is cast to bool, and a
 * converter parameter of "OnHover" swaps the icon. Without the parameter a visible tool shows the
 * show icon; with it, the hide icon; a hidden tool gets the reverse. A null or non-bool value
 * falls back to the hide icon.
 */
using System;
using System.Windows.Data;
using Selnotia.Dock.Api.Model.Apps;

namespace Dalsara.plus4revitDock18.Views.WPF
{
    [ValueConversion(typeof(SmartRevitAppBase), typeof(string))]
    public class AppHiddenStatusToImage : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                if (value != null)
                {
                    var visibility = (bool)value;
                    // Comparing the parameter's ToString text lets a plain string set in XAML
                    // switch the hover variant.
                    var OnHover = parameter != null && parameter.ToString() == "OnHover";
                    if (visibility)
                    {
                        if (OnHover)
                        {
                            return "/Dalsara.plus4revitDock18;component/Resources/hide_16x16.png";
                        }
                        return "/Dalsara.plus4revitDock18;component/Resources/show_16x16.png";
                    }
                    else
                    {
                        if (OnHover)
                        {
                            return "/Dalsara.plus4revitDock18;component/Resources/show_16x16.png";
                        }
                        return "/Dalsara.plus4revitDock18;component/Resources/hide_16x16.png";
                    }
                }
            }
            catch
            {
            }
            return "/Dalsara.plus4revitDock18;component/Resources/hide_16x16.png";
        }

        /// <summary>
        /// The conversion is one-way only, so binding back throws.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
