/*
 * Registers an attached WPF dependency property that holds an ImageSource, so any element can
 * carry an image that styles or templates read back through the static get and set pair.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;

namespace RalveDex.Revit.SmartBrowserDock.UI.AttachedProperties
{
    public class ImageSourceProperties
    {
        public static DependencyProperty ImgSourceProperty;

        static ImageSourceProperties()
        {
            Type ownerType = typeof(ImageSourceProperties);

            // register the attached property "ImgSource" for the ownerType ImageSourceProperties with an ImageSource 
            ImgSourceProperty = DependencyProperty.RegisterAttached("ImgSource", typeof(ImageSource), ownerType);
        }

        public static ImageSource GetImgSource(DependencyObject obj)
        {
            return (ImageSource)obj.GetValue(ImageSourceProperties.ImgSourceProperty);
        }

        /// <summary>
        /// The value parameter is typed object, so a value that is not an ImageSource is rejected
        /// by SetValue at run time rather than at compile time.
        /// </summary>
        public static void SetImgSource(DependencyObject obj, object value)
        {
            obj.SetValue(ImageSourceProperties.ImgSourceProperty, value);
        }
    }
}
