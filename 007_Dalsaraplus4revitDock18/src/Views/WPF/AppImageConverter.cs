/*
 * Turns an AppDescription into PNG bytes for an app icon. The two converters differ only in where
 * the picture comes from: the first loads a resource named after the app from this assembly and
 * falls back to a default icon, while the second downloads the app's IconUrl. Both keep a static
 * per-class cache keyed by icon path plus installed flag. They store installed apps' images
 * unchanged and not-installed ones recolored with ToColor, and return null on any failure. As
 * markup extensions they return themselves, so XAML can use them inline without declaring a
 * resource.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Data;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Selnotia.Common.Extensions;
using Selnotia.Dock.Api.Model.Apps;

namespace Dalsara.plus4revitDock18.Views.WPF
{
    public class AppImageConverter : MarkupExtension, IValueConverter
    {
        /// <summary>
        /// The cache is shared by all instances of this class. An entry recolored with one
        /// instance's ToColor is therefore returned to every other instance asking for the same
        /// path and flag.
        /// </summary>
        private static Dictionary<string, byte[]> _imageMap = new Dictionary<string, byte[]>();
        private static Assembly _assemmbly = Assembly.GetExecutingAssembly();
        private static string _assemmblyName = _assemmbly.GetName().Name;
        public SolidColorBrush ToColor { get; set; }
        /// <summary>
        /// Resource name used when the app's own icon cannot be opened.
        /// </summary>
        private const string defaultImageName = "T4R";

        static readonly HashSet<System.Drawing.Color> _skipColors = new HashSet<System.Drawing.Color>();


        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                if (value == null)
                    return null;
                // The resource name is the app name plus ".png", so an app named Foo maps to
                // Content/AppImages/Installed/Foo.png. A value that is not an AppDescription
                // throws on the cast, and the method returns null via the catch.
                var image = ((AppDescription)value).AppName.ToString() + ".png";
                var uri = GetImageUri(_assemmblyName, image);
                return GetImage(uri, ((AppDescription)value).IsAppInstalled());

            }
            catch
            {
            }
            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return this;
        }

        private Uri GetImageUri(string assemmblyName, string imageName)
        {
            return new Uri("pack://application:,,,/" + assemmblyName + ";component/" + "Content/AppImages/Installed/" + imageName, UriKind.RelativeOrAbsolute);
        }

        private byte[] GetImage(Uri imageUri, bool isInstalled)
        {
            try
            {

                // The key is LocalPath followed by "True" or "False", so the installed and
                // recolored forms of one icon are cached separately.
                if (_imageMap.ContainsKey(imageUri.LocalPath + isInstalled.ToString()))
                {
                    return _imageMap[imageUri.LocalPath + isInstalled.ToString()];
                }


                BitmapImage bitmapImage;

                try
                {
                    // Only an IOException, such as a missing pack resource, switches to the
                    // default icon URI. Any other failure ends in the outer catch and returns
                    // null.
                    bitmapImage = new BitmapImage(imageUri);
                }
                catch (IOException)
                {
                    //In case of failure load a Default icon
                    return GetImage(GetImageUri(_assemmblyName, (defaultImageName + ".png")), isInstalled);
                }

                var bmp = bitmapImage?.ToBitmap();

                if (bmp != null)
                {
                    // After the entry is stored, the recursive call finds the new key and returns
                    // the cached bytes, so every caller receives the same array instance.
                    _imageMap.Add(imageUri.LocalPath + isInstalled.ToString(), isInstalled ? (bmp.ToBytes()) : (bmp.ChangeColor(ToColor, _skipColors).ToBytes()));
                    return GetImage(imageUri, isInstalled);

                }

            }
            catch
            {

            }
            return null;
        }
    }

    public class AppImageConverterAsync : MarkupExtension, IValueConverter
    {
        private static Dictionary<string, byte[]> _imageMap = new Dictionary<string, byte[]>();
        private static Assembly _assemmbly = Assembly.GetExecutingAssembly();
        private static string _assemmblyName = _assemmbly.GetName().Name;
        public SolidColorBrush ToColor { get; set; }
        private const string defaultImageName = "T4R";

        static readonly HashSet<System.Drawing.Color> _skipColors = new HashSet<System.Drawing.Color>();

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return this;
        }


        /// <summary>
        /// There is no default icon here, so a relative, malformed or unreachable IconUrl yields
        /// null through the catch. A value that is not an AppDescription throws at app.IconUrl and
        /// also ends in null.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                var app = value as AppDescription;
                if (value == null)
                    return null;
                var uri = new Uri(app.IconUrl);
                return GetImage(uri, app.IsAppInstalled());

            }
            catch
            {
            }
            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        private byte[] GetImage(Uri imageUri, bool isInstalled)
        {
            try
            {

                if (_imageMap.ContainsKey(imageUri.LocalPath + isInstalled.ToString()))
                {
                    return _imageMap[imageUri.LocalPath + isInstalled.ToString()];
                }

                // The download runs synchronously inside Convert, so the calling thread waits for
                // it on the first request for each key.
                var bmp = GetImageFromStream(imageUri);

                _imageMap.Add(imageUri.LocalPath + isInstalled.ToString(), isInstalled ? (bmp.ToBytes()) : (bmp.ChangeColor(ToColor, _skipColors).ToBytes()));
                return GetImage(imageUri, isInstalled);

            }
            catch
            {

            }
            return null;
        }

        private Bitmap GetImageFromStream(Uri uri)
        {
            var request = System.Net.WebRequest.Create(uri);
            using (System.Net.WebResponse response = request.GetResponse())
            {
                using (var stream = response.GetResponseStream())
                {
                    using (var image = System.Drawing.Image.FromStream(stream))
                    {
                        // Copying into a new Bitmap detaches the pixels from the stream, which an
                        // Image from FromStream otherwise needs to stay open. That lets the using
                        // blocks dispose the stream and response safely.
                        return new Bitmap(image);
                    }
                }
            }
        }
    }
}
