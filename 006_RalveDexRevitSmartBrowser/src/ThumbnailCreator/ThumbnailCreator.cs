using System;
using System.Drawing;

namespace RalveDex.Revit.SmartBrowser.ThumbnailCreator
{
    /// <summary>
    /// Thumbnails of files of the given size. The system's thumbnail service is not here: every
    /// thumbnail is a blank placeholder image.
    /// </summary>
    public class ThumbnailCreator : IDisposable
    {
        readonly int _width, _height;

        public ThumbnailCreator(int width, int height)
        {
            _width = width;
            _height = height;
        }

        public Bitmap GetThumbNail(string fileName) => new Bitmap(_width, _height);

        public void Dispose() { }
    }
}
