/*
 * Prepares a private, initially empty map from string keys to byte arrays, created once by the
 * static constructor when the type is first used.
 */
using System.Collections.Generic;

namespace Dalsara.plus4revitDock18.Utils
{
    public static class ImageFactory
    {
        static ImageFactory()
        {
            _convertedImages = new Dictionary<string, byte[]>();
        }

        private static Dictionary<string, byte[]> _convertedImages;
    }
}
