/*
 * Returns the localized tooltip that matches AppHiddenStatusToImage for the same visibility flag
 * and OnHover parameter. A visible tool shows "Show tool", or "Hide tool" under the pointer, and a
 * hidden tool gets the reverse.
 */
using System;
using System.Text;
using System.Windows.Data;
using Ac.Mui;
using Selnotia.Dock.Api.Model.Apps;

namespace Dalsara.plus4revitDock18.Views.WPF
{
    public class AppHiddenStatusToTooltip : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                if (value != null)
                {
                    // A non-bool value makes this cast throw. The catch then falls through to the
                    // "Hide tool" text, which a null value also gets.
                    var visibility = (bool)value;
                    var OnHover = parameter != null && parameter.ToString() == "OnHover";
                    if (visibility)
                    {
                        if (OnHover)
                        {
                            return Localization.GetString("toolTipHideTool", "Hide tool");
                        }
                        return Localization.GetString("toolTipShowTool", "Show tool");
                    }
                    else
                    {
                        if (OnHover)
                        {
                            return Localization.GetString("toolTipShowTool", "Show tool");
                        }
                        return Localization.GetString("toolTipHideTool", "Hide tool");
                    }
                }
            }
            catch
            {
            }
            return Localization.GetString("toolTipHideTool", "Hide tool");
        }

        /// <summary>
        /// The conversion is one-way only.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
