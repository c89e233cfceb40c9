/*
 * Maps a bound bool to one of two strings set as properties in XAML, image paths in one converter
 * and display text in the other. Neither converter supports binding back.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Dalsara.plus4revitDock18.Views.WPF
{
    /// <summary>
    /// Boolean to image converter
    /// </summary>
    public class BoolToImage : IValueConverter
    {
        public string FalseImage { get; set; }

        public string TrueImage { get; set; }


        public object Convert(object value, Type targetType,
            object parameter, CultureInfo culture)
        {
            try
            {
                // A null or non-bool value makes the cast throw, and the catch then returns
                // FalseImage.
                return (bool)value
                    ? TrueImage : FalseImage;
            }
            catch
            {
            }
            return FalseImage;
        }

        public object ConvertBack(object value, Type targetType,
            object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    /// <summary>
    /// Boolean to text converter
    /// </summary>
    public class BoolToText : IValueConverter
    {
        public string FalseText { get; set; }

        public string TrueText { get; set; }


        public object Convert(object value, Type targetType,
            object parameter, CultureInfo culture)
        {
            // Unlike BoolToImage there is no try, so a null or non-bool value throws into the
            // binding instead of falling back to FalseText.
            return (bool)value
                ? TrueText : FalseText;
        }

        public object ConvertBack(object value, Type targetType,
            object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
