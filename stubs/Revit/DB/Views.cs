// Stand-in for the host program's API (Autodesk.Revit.DB): views, sketch planes, model curves and the
// export calls. There is no renderer: a DWFX export writes an empty file, an image export a blank image.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public partial class View
    {
        public bool CanBePrinted { get; set; } = true;
    }

    public partial class View3D : View { }

    public partial class ViewSet : IEnumerable
    {
        readonly List<View> _items = new List<View>();
        public int Size => _items.Count;
        public bool Insert(View view) { if (_items.Contains(view)) return false; _items.Add(view); return true; }
        public IEnumerator GetEnumerator() => _items.GetEnumerator();
    }

    public enum DWFImageQuality { Default, Low, Medium, High }
    public enum ExportRange { CurrentView, VisibleRegionOfCurrentView, SetOfViews }
    public enum ZoomFitType { FitToPage, Zoom }
    public enum ImageResolution { DPI_72, DPI_150, DPI_300, DPI_600 }
    public enum ImageFileType { BMP, JPEGLossless, JPEGMedium, JPEGSmallest, PNG, TARGA, TIFF }

    public partial class DWFXExportOptions
    {
        public bool MergedViews { get; set; }
        public DWFImageQuality ImageQuality { get; set; }
    }

    public partial class ImageExportOptions : IDisposable
    {
        public string FilePath { get; set; }
        public ExportRange ExportRange { get; set; }
        public ZoomFitType ZoomType { get; set; }
        public ImageResolution ImageResolution { get; set; }
        public ImageFileType ShadowViewsFileType { get; set; }
        public ImageFileType HLRandWFViewsFileType { get; set; }
        public int PixelSize { get; set; }
        public void Dispose() { }
    }

    public partial class SaveAsOptions
    {
        public ElementId PreviewViewId { get; set; }
        public bool OverwriteExistingFile { get; set; }
        public int MaximumBackups { get; set; }
    }

    public partial class SketchPlane : Element
    {
        public Plane Plane { get; internal set; }
        public static SketchPlane Create(Document document, Plane plane) => document.AddInTransaction(new SketchPlane { Plane = plane });
    }

    public partial class ModelCurve : CurveElement
    {
        public SketchPlane SketchPlane { get; internal set; }
    }

    public abstract partial class Face : GeometryObject { }

    public partial class Document
    {
        public event EventHandler<Events.DocumentSavedAsEventArgs> DocumentSavedAs;

        public Creation.FamilyItemFactory FamilyCreate => IsFamilyDocument ? new Creation.FamilyItemFactory(this) : null;

        /// <summary>
        /// The views and options are ignored and the result is always true. Revit renders the given
        /// views into the file.
        /// </summary>
        public bool Export(string folder, string name, ViewSet views, DWFXExportOptions options)
        {
            File.WriteAllBytes(Path.Combine(folder, name + ".dwfx"), new byte[0]);
            return true;
        }

        /// <summary>A blank (white) square image of the asked pixel size, in the asked format, at the file path.</summary>
        public void ExportImage(ImageExportOptions options)
        {
            using (var image = new System.Drawing.Bitmap(options.PixelSize, options.PixelSize))
            {
                using (var graphics = System.Drawing.Graphics.FromImage(image)) graphics.Clear(System.Drawing.Color.White);
                // Only this option picks the format. TARGA is written as PNG data, and every JPEG
                // choice as default-quality JPEG. Revit writes TARGA as Targa, and it also honours
                // resolution, range and zoom, which are ignored here.
                var type = options.HLRandWFViewsFileType;
                image.Save(options.FilePath, type == ImageFileType.BMP ? System.Drawing.Imaging.ImageFormat.Bmp : type == ImageFileType.TIFF ? System.Drawing.Imaging.ImageFormat.Tiff
                    : type == ImageFileType.PNG || type == ImageFileType.TARGA ? System.Drawing.Imaging.ImageFormat.Png : System.Drawing.Imaging.ImageFormat.Jpeg);
            }
        }

        public void SaveAs(string path, SaveAsOptions options)
        {
            if (File.Exists(path) && !options.OverwriteExistingFile) throw new Exceptions.InvalidOperationException("The file already exists.");
            SaveAs(path);
            DocumentSavedAs?.Invoke(this, new Events.DocumentSavedAsEventArgs { Document = this });
        }

        /// <summary>Loads the family document the host holds at the path into this document, with its types;
        /// true when the host holds it, with a null family when a family of that name is already loaded.</summary>
        bool LoadFamilyDocument(string path, out Family family)
        {
            family = null;
            var source = Application.Files.ContainsKey(path) ? Application.OpenDocumentFile(path) : null;
            if (source?.OwnerFamily == null) return false;
            if (FindFamily(path) != null) return true;
            family = AddHeldFamily(path, source);
            foreach (FamilyType type in source.FamilyManager.Types) Add(new FamilySymbol { Name = type.Name, Family = family, FamilyName = family.Name, Category = family.FamilyCategory });
            return true;
        }

        Family AddHeldFamily(string path, Document source)
        {
            var family = Add(new Family { Name = Path.GetFileNameWithoutExtension(path), FamilyCategory = source.OwnerFamily.FamilyCategory });
            LoadedFamilies[family.Id.IntegerValue] = source;
            return family;
        }

        /// <summary>Loads one type of the family document the host holds at the path; false when it has no
        /// such type or the type is already loaded.</summary>
        public bool LoadFamilySymbol(string path, string typeName)
        {
            var source = Application?.OpenDocumentFile(path);
            if (source?.FamilyManager == null || !source.FamilyManager.Types.Cast<FamilyType>().Any(t => t.Name == typeName)) return false;
            var family = FindFamily(path);
            if (family != null && AllElements.OfType<FamilySymbol>().Any(s => s.Family == family && s.Name == typeName)) return false;
            family = family ?? AddHeldFamily(path, source);
            Add(new FamilySymbol { Name = typeName, Family = family, FamilyName = family.Name, Category = family.FamilyCategory });
            return true;
        }

        internal readonly Dictionary<int, Document> LoadedFamilies = new Dictionary<int, Document>();

        /// <summary>The family document of a family loaded in this document.</summary>
        public Document EditFamily(Family family) =>
            LoadedFamilies.TryGetValue(family.Id.IntegerValue, out var doc) ? doc : throw new Exceptions.ArgumentException("The family is not editable.");
    }

    public partial class FilteredElementCollector : IDisposable
    {
        /// <summary>
        /// The stub drops views and keeps view-specific elements. Revit keeps elements with no
        /// owner view, which include views themselves and exclude view-specific elements.
        /// </summary>
        public FilteredElementCollector WhereElementIsViewIndependent() { _items = _items.Where(e => !(e is View)).ToList(); return this; }
        public void Dispose() { }
    }

    public partial class DocumentSet : IEnumerable
    {
        internal readonly List<Document> Items = new List<Document>();
        public int Size => Items.Count;
        public IEnumerator GetEnumerator() => Items.GetEnumerator();
    }

    /// <summary>What the host reads from a file's header without opening it; the stand-in reads no headers, so Extract fails as on an unreadable file.</summary>
    public partial class BasicFileInfo
    {
        public string SavedInVersion { get; set; }
        public static BasicFileInfo Extract(string path) => throw new Exceptions.InvalidOperationException("The file header cannot be read: " + path);
    }

    public static partial class LabelUtils
    {
        /// <summary>
        /// These labels are enum names. Revit returns localized user-visible labels, for example
        /// "Dimensions" for a group whose enum name differs.
        /// </summary>
        public static string GetLabelFor(ParameterType parameterType) => parameterType.ToString();
        public static string GetLabelFor(UnitType unitType) => unitType.ToString().Replace("UT_", "");
        public static string GetLabelFor(BuiltInParameterGroup group) => group.ToString();
    }
}

namespace Autodesk.Revit.Creation
{
    using Autodesk.Revit.DB;

    public partial class FamilyItemFactory
    {
        readonly DB.Document _doc;
        internal FamilyItemFactory(DB.Document doc) { _doc = doc; }

        public ModelCurve NewModelCurve(Curve curve, SketchPlane sketchPlane) =>
            _doc.AddInTransaction(new ModelCurve { GeometryCurve = curve, SketchPlane = sketchPlane });
    }

    public partial class Application { }
}

namespace Autodesk.Revit.ApplicationServices
{
    public partial class Application
    {
        public Creation.Application Create { get; } = new Creation.Application();

        /// <summary>The documents open in the session: those opened from Files and not closed.</summary>
        public DB.DocumentSet Documents
        {
            get
            {
                var set = new DB.DocumentSet();
                set.Items.AddRange(System.Linq.Enumerable.Where(Files.Values, d => d.Application == this && !d.IsClosed));
                return set;
            }
        }
    }
}

namespace Autodesk.Revit.Exceptions
{
    public partial class ObjectAccessException : ApplicationException
    {
        public ObjectAccessException(string message) : base(message) { }
    }
}
