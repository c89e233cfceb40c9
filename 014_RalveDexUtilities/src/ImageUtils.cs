using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;

namespace RalveDex.Utilities
{
    public static partial class ImageUtils
    {
        /// <summary>The image of a file path, read without locking the file; null when there is none.</summary>
        public static Image GetImageFromUrl(string path)
        {
            if (!File.Exists(path)) return null;
            using (var stream = new MemoryStream(File.ReadAllBytes(path)))
                return new Bitmap(Image.FromStream(stream));
        }

        /// <summary>The image scaled to fit width x height, centred on a white background.</summary>
        public static Image ResizeImageWithColorFill(int width, int height, Image image)
        {
            var scale = System.Math.Min((double)width / image.Width, (double)height / image.Height);
            int w = (int)(image.Width * scale), h = (int)(image.Height * scale);
            var result = new Bitmap(width, height);
            using (var g = Graphics.FromImage(result))
            {
                g.Clear(Color.White);
                g.InterpolationMode = InterpolationMode.HighQualityBicubic;
                g.DrawImage(image, (width - w) / 2, (height - h) / 2, w, h);
            }
            return result;
        }

        /// <summary>A copy of the image with the text written in its lower right corner on a band of the back colour.</summary>
        public static Image AddTextWatermark(ref Image image, string text, Font font, Color textColor, Color backColor)
        {
            var result = new Bitmap(image);
            using (var g = Graphics.FromImage(result))
            {
                var size = g.MeasureString(text, font);
                var x = result.Width - size.Width - 2;
                var y = result.Height - size.Height - 2;
                using (var back = new SolidBrush(backColor)) g.FillRectangle(back, x, y, size.Width, size.Height);
                using (var fore = new SolidBrush(textColor)) g.DrawString(text, font, fore, x, y);
            }
            return result;
        }
    }
}
