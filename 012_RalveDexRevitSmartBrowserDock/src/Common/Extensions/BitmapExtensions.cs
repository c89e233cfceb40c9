/*
 * Converts a System.Drawing bitmap to a WPF BitmapSource for display, going through a GDI bitmap
 * handle that is freed once the conversion is done.
 */
namespace RalveDex.Revit.SmartBrowserDock.Common.Extensions
{
    using System;
    using System.Runtime.InteropServices;
    using System.Windows.Interop;
    using Drawing = System.Drawing;
    using Media = System.Windows.Media;

    public static class BitmapExtensions
    {
        /// <summary>
        /// Imported from GDI to free the HBITMAP made by GetHbitmap, which the garbage collector
        /// does not track.
        /// </summary>
        [DllImport("gdi32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        private static extern bool DeleteObject(IntPtr hObject);

        public static Media.Imaging.BitmapSource ToSource(this Drawing.Bitmap Image)
        {
            // The GDI bitmap handle from GetHbitmap is deleted once the source has been created.
            var hBitmap = Image.GetHbitmap();
            try
            {
                // No palette, an empty rect that stands for the whole image, and default size
                // options give a full-size source.
                return Imaging.CreateBitmapSourceFromHBitmap(hBitmap, IntPtr.Zero, System.Windows.Int32Rect.Empty, Media.Imaging.BitmapSizeOptions.FromEmptyOptions());
            }
            finally
            {
                DeleteObject(hBitmap);
            }
        }
    }
}
