namespace RalveDex.Revit.SmartBrowserDock.Common.Extensions
{
    using System;
    using System.Windows.Interop;
    using Drawing = System.Drawing;
    using Media = System.Windows.Media;

    public static class BitmapExtensions
    {
        public static Media.Imaging.BitmapSource ToSource(this Drawing.Bitmap Image)
        {
            // The GDI bitmap handle from GetHbitmap is passed straight in and not deleted here, so
            // each call leaves that handle open.
            return Imaging.CreateBitmapSourceFromHBitmap(Image.GetHbitmap(), IntPtr.Zero, System.Windows.Int32Rect.Empty, Media.Imaging.BitmapSizeOptions.FromEmptyOptions());
        }
    }
}
