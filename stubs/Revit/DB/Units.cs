// Stand-in for the host program's API (Autodesk.Revit.DB): materials, a project's units, its
// categories and project information, and the document events.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public partial class Material : Element { }

    public partial class FormatOptions
    {
        public FormatOptions(DisplayUnitType displayUnits) { DisplayUnits = displayUnits; }
        public DisplayUnitType DisplayUnits { get; set; }
        public double Accuracy { get; set; } = 0.01;
    }

    /// <summary>Display units per unit type; lengths in millimetres unless set.</summary>
    public partial class Units
    {
        readonly Dictionary<UnitType, FormatOptions> _options = new Dictionary<UnitType, FormatOptions>();
        public FormatOptions GetFormatOptions(UnitType unitType) =>
            _options.TryGetValue(unitType, out var o) ? o : new FormatOptions(unitType == UnitType.UT_Length ? DisplayUnitType.DUT_MILLIMETERS : DisplayUnitType.DUT_UNDEFINED);
        public void SetFormatOptions(UnitType unitType, FormatOptions options) => _options[unitType] = options;
    }

    public partial class CategorySet : IEnumerable
    {
        readonly List<Category> _items = new List<Category>();
        public int Size => _items.Count;
        public bool Insert(Category category) { if (category == null || Contains(category)) return false; _items.Add(category); return true; }
        public bool Contains(Category category) => _items.Any(c => c.Id == category.Id);
        public IEnumerator GetEnumerator() => _items.GetEnumerator();
    }

    /// <summary>The categories of a document; one is made for each built-in category asked for.</summary>
    public partial class Categories : IEnumerable
    {
        readonly Dictionary<BuiltInCategory, Category> _items = new Dictionary<BuiltInCategory, Category>();
        /// <summary>
        /// Names are the enum names without "OST_", such as "ProjectInformation". Revit gives
        /// localized display names, such as "Project Information".
        /// </summary>
        public Category this[BuiltInCategory category] => _items.TryGetValue(category, out var c) ? c : _items[category] = new Category(category, category.ToString().Replace("OST_", ""));
        /// <summary>
        /// Only categories already made through the indexer are enumerated, while Revit lists all
        /// of the document's categories.
        /// </summary>
        public IEnumerator GetEnumerator() => _items.Values.GetEnumerator();
    }

    public partial class Settings
    {
        public Categories Categories { get; } = new Categories();
    }

    public partial class ProjectInfo : Element { }

    public partial class Document
    {
        Units _units;
        ProjectInfo _projectInformation;
        public Units GetUnits() => _units ?? (_units = new Units());
        public void SetUnits(Units units) { _units = units; }
        public Settings Settings { get; } = new Settings();
        public ProjectInfo ProjectInformation => _projectInformation ?? (_projectInformation = Add(new ProjectInfo { Category = Settings.Categories[BuiltInCategory.OST_ProjectInformation] }));
    }
}

namespace Autodesk.Revit.DB.Events
{
    public partial class DocumentSavingEventArgs : EventArgs
    {
        public Document Document { get; internal set; }
    }

    public partial class DocumentSavedAsEventArgs : EventArgs
    {
        public Document Document { get; internal set; }
    }
}
