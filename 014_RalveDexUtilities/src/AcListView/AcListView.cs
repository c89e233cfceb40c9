using System.Collections.Generic;
using System.Windows.Forms;

namespace RalveDex.Revit.AcListView
{
    /// <summary>The maker's list view of family thumbnails.</summary>
    public partial class AcListView : ListView
    {
    }

    /// <summary>A list view item that keeps the file it shows and named texts for its details.</summary>
    public partial class AcListViewItem : ListViewItem
    {
        public string FileName { get; set; }
        public Dictionary<string, string> subItemsTexts = new Dictionary<string, string>();

        public AcListViewItem(string fileName, string text) : base(text)
        {
            FileName = fileName;
        }
    }
}

namespace RalveDex.Revit.AcListView
{
    /// <summary>Thumbnails of image files.</summary>
    public static partial class ThumbnailExtractor
    {
        /// <summary>The image of the file fitted into the size; null when the file holds no image.</summary>
        public static System.Drawing.Image ImageFromFile(string fileName, System.Drawing.Size size)
        {
            try
            {
                var image = RalveDex.Utilities.ImageUtils.GetImageFromUrl(fileName);
                return image == null ? null : RalveDex.Utilities.ImageUtils.ResizeImageWithColorFill(size.Width, size.Height, image);
            }
            catch { return null; }
        }
    }
}
