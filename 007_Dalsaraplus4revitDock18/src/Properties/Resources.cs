using System.Drawing;

namespace Dalsara.plus4revitDock18.Properties
{
    /// <summary>
    /// The ribbon button images; the first commit ships none, so they are blank 32x32 placeholders.
    /// </summary>
    internal static class Resources
    {
        internal static Bitmap not_show__32x32_ => new Bitmap(32, 32);
        internal static Bitmap show__32x32_ => new Bitmap(32, 32);
        internal static Bitmap Options_32x32_ => new Bitmap(32, 32);
        internal static Bitmap About_32x32_ => new Bitmap(32, 32);
    }
}
