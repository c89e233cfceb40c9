/*
 * Converts images between their WPF and GDI+ forms and PNG bytes, and recolours bitmaps. ToBitmap
 * goes through a PNG held in memory, ToBytes writes one, and ChangeColor works pixel by pixel on a
 * copy, so the bitmap passed in is left as it was.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Media.Imaging;

namespace Selnotia.Common.Extensions
{
    public static class ImageExtensions
    {
        public static Bitmap ToBitmap(this BitmapImage image)
        {
            using (var stream = new MemoryStream())
            {
                var encoder = new PngBitmapEncoder();
                encoder.Frames.Add(BitmapFrame.Create(image));
                encoder.Save(stream);
                // The outer Bitmap copies the one read from the stream, because a GDI+ Bitmap
                // loaded from a stream stays tied to it, and this stream is disposed when the
                // using block ends.
                return new Bitmap(new Bitmap(stream));
            }
        }

        public static byte[] ToBytes(this Bitmap bitmap)
        {
            using (var stream = new MemoryStream())
            {
                bitmap.Save(stream, ImageFormat.Png);
                return stream.ToArray();
            }
        }

        /// <summary>
        /// A copy with every visible pixel in the brush's colour, keeping its transparency, except
        /// the colours to skip.
        /// </summary>
        public static Bitmap ChangeColor(this Bitmap bitmap, System.Windows.Media.SolidColorBrush brush, HashSet<Color> skipColors)
        {
            var to = brush.Color;
            var result = new Bitmap(bitmap);
            for (int x = 0; x < result.Width; x++)
            {
                for (int y = 0; y < result.Height; y++)
                {
                    var pixel = result.GetPixel(x, y);
                    // Fully transparent pixels are left alone, and a null skip set recolours every
                    // visible pixel.
                    if (pixel.A > 0 && (skipColors == null || !skipColors.Contains(pixel)))
                    {
                        // The pixel keeps its own alpha and the brush's alpha is not used: a
                        // half-transparent black pixel (128,0,0,0) with a red brush becomes
                        // (128,255,0,0).
                        result.SetPixel(x, y, Color.FromArgb(pixel.A, to.R, to.G, to.B));
                    }
                }
            }
            return result;
        }
    }
}
