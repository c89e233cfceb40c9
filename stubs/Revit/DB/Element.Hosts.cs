// Stand-in for the host program's API (Autodesk.Revit.DB): the element kinds part 011 reads (hosts and their
// layers, curves, storage, links) and the element services it calls. Values are plain records set by callers.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public partial class Element
    {
        readonly Dictionary<Guid, ExtensibleStorage.Entity> _entities = new Dictionary<Guid, ExtensibleStorage.Entity>();

        /// <summary>The element's box; set by callers, since there is no geometry to measure.</summary>
        public BoundingBoxXYZ BoundingBox { get; set; }
        /// <summary>
        /// The view is ignored and the box set by callers is returned. Revit gives the element's
        /// box as seen in that view when a view is passed.
        /// </summary>
        public BoundingBoxXYZ get_BoundingBox(View view) => BoundingBox;

        public ExtensibleStorage.Entity GetEntity(ExtensibleStorage.Schema schema) =>
            schema != null && _entities.TryGetValue(schema.GUID, out var e) ? e : new ExtensibleStorage.Entity();

        public void SetEntity(ExtensibleStorage.Entity entity)
        {
            if (Document != null && !Document.IsModifiable) throw new Exceptions.ModificationOutsideTransactionException();
            _entities[entity.SchemaGUID] = entity;
        }

        /// <summary>
        /// No open transaction is needed here, unlike SetEntity above and unlike Revit, where
        /// deleting an entity modifies the model.
        /// </summary>
        public bool DeleteEntity(ExtensibleStorage.Schema schema) => _entities.Remove(schema.GUID);

        /// <summary>The type changes in place: no new element, so the invalid id.</summary>
        public ElementId ChangeTypeId(ElementId typeId)
        {
            if (this is FamilyInstance fi && Document?.GetElement(typeId) is FamilySymbol fs) fi.Symbol = fs;
            TypeId = typeId;
            return ElementId.InvalidElementId;
        }
    }

    public partial class Document
    {
        public bool IsLinked { get; set; }
        public ProjectLocation ActiveProjectLocation { get; set; } = new ProjectLocation();
        public int RegenerateCount { get; private set; }
        /// <summary>
        /// Regenerate only counts the calls. Revit recomputes the model's geometry and dependent
        /// values.
        /// </summary>
        public void Regenerate() { RegenerateCount++; }
    }


    public partial class ProjectLocation : Element
    {
        public ProjectPosition Position { get; set; } = new ProjectPosition();
        /// <summary>
        /// The point is ignored, so every point gets the same position. Revit computes the position
        /// for the given point.
        /// </summary>
        public ProjectPosition get_ProjectPosition(XYZ point) => Position;
    }

    public partial class ProjectPosition
    {
        public double EastWest { get; set; }
        public double NorthSouth { get; set; }
        public double Elevation { get; set; }
        public double Angle { get; set; }
    }

    public partial class RevitLinkInstance : Instance
    {
        public Document LinkDocument { get; set; }
        public Document GetLinkDocument() => LinkDocument;
    }

    public partial class DirectShape : Element { }

    public partial class Material : Element { }

    public partial class CurveElement : Element
    {
        public Curve GeometryCurve { get; set; }
    }

    public partial class ModelCurve : CurveElement { }

    public partial class Part : Element { }

    public partial class DataStorage : Element
    {
        public static DataStorage Create(Document document) => document.AddInTransaction(new DataStorage());
    }

    public enum MaterialFunctionAssignment { None = 0, Structure = 1, Substrate = 2, Insulation = 3, Finish1 = 4, Finish2 = 5, Membrane = 100, StructuralDeck = 200 }

    public partial class CompoundStructureLayer
    {
        public CompoundStructureLayer() { }
        public CompoundStructureLayer(double width, MaterialFunctionAssignment function, ElementId materialId) { Width = width; Function = function; MaterialId = materialId; }
        public double Width { get; set; }
        public MaterialFunctionAssignment Function { get; set; }
        public ElementId MaterialId { get; set; } = ElementId.InvalidElementId;
        public int LayerId { get; set; }
    }

    public partial class CompoundStructure
    {
        readonly List<CompoundStructureLayer> _layers;
        public CompoundStructure(IList<CompoundStructureLayer> layers) { _layers = layers.ToList(); for (var i = 0; i < _layers.Count; i++) _layers[i].LayerId = i; }
        public IList<CompoundStructureLayer> GetLayers() => _layers.ToList();
        public int LayerCount => _layers.Count;
        public double GetWidth() => _layers.Sum(l => l.Width);
        public double GetLayerWidth(int layerIdx) => _layers[layerIdx].Width;
        public MaterialFunctionAssignment GetLayerFunction(int layerIdx) => _layers[layerIdx].Function;
        public int GetFirstCoreLayerIndex() => FirstCoreLayerIndex;
        public int GetLastCoreLayerIndex() => LastCoreLayerIndex < 0 ? _layers.Count - 1 : LastCoreLayerIndex;
        public int FirstCoreLayerIndex { get; set; }
        public int LastCoreLayerIndex { get; set; } = -1;
        public int GetNumberOfShellLayers(ShellLayerType shellLayerType) =>
            shellLayerType == ShellLayerType.Exterior ? GetFirstCoreLayerIndex() : _layers.Count - 1 - GetLastCoreLayerIndex();
        /// <summary>
        /// These are fixed answers: never vertically compound, and no segments or adjacent regions,
        /// whatever the layers. Revit reports the structure's actual regions and segments.
        /// </summary>
        public bool IsVerticallyCompound => false;
        public bool IsCoreLayer(int layerIdx) => layerIdx >= GetFirstCoreLayerIndex() && layerIdx <= GetLastCoreLayerIndex();
        public IList<int> GetRegionsAssociatedToLayer(int layerIdx) => new List<int> { layerIdx };
        public IList<int> GetAdjacentRegions(int segmentId) => new List<int>();
        public IList<int> GetSegmentIds() => new List<int>();
        public RectangularGridSegmentOrientation GetSegmentOrientation(int segmentId) => RectangularGridSegmentOrientation.Horizontal;
    }

    public enum ShellLayerType { Exterior = 0, Interior = 1 }
    public enum RectangularGridSegmentOrientation { Horizontal = 0, Vertical = 1 }

    public partial class HostObjAttributes
    {
        public CompoundStructure CompoundStructure { get; set; }
        public CompoundStructure GetCompoundStructure() => CompoundStructure;
    }

    public partial class WallType
    {
        public WallKind Kind { get; set; } = WallKind.Basic;
    }

    public enum WallKind { Unknown = -1, Basic = 0, Curtain = 1, Stacked = 2 }

    public partial class FloorType : HostObjAttributes { }
    public partial class CeilingType : HostObjAttributes { }
    public partial class RoofType : HostObjAttributes { }

    public partial class HostObject
    {
        /// <summary>
        /// The four flags are ignored, and only family instances hosted by this element are
        /// returned. Revit also returns openings, shadows and embedded walls as the flags ask.
        /// </summary>
        public IList<ElementId> FindInserts(bool addRectOpenings, bool includeShadows, bool includeEmbeddedWalls, bool includeSharedEmbeddedInserts) =>
            Document == null ? new List<ElementId>() : new FilteredElementCollector(Document).OfClass(typeof(FamilyInstance)).Cast<FamilyInstance>().Where(f => f.Host == this).Select(f => f.Id).ToList();
    }

    public partial class CeilingAndFloor : HostObject { }

    public partial class Floor : CeilingAndFloor
    {
        public FloorType FloorType => Document?.GetElement(TypeId) as FloorType;
    }

    public partial class Ceiling : CeilingAndFloor { }

    public partial class RoofBase : HostObject
    {
        public RoofType RoofType => Document?.GetElement(TypeId) as RoofType;
    }

    public partial class FootPrintRoof : RoofBase { }

    public partial class Wall
    {
        public double Width => WallType?.Width ?? 0;
        public CurtainGrid CurtainGrid => WallType?.Kind == WallKind.Curtain ? new CurtainGrid() : null;
    }

    public partial class CurtainGrid { }

    public partial class FamilyInstance
    {
        public bool CanFlipFacing { get; set; } = true;
        public bool FacingFlipped { get; private set; }
        public bool flipFacing() { FacingFlipped = !FacingFlipped; FacingOrientation = FacingOrientation.Negate(); return true; }
        public MEPModel MEPModel { get; set; }
    }

    public partial class FamilySymbol
    {
        public ElementType Duplicate(string name)
        {
            var copy = new FamilySymbol { Name = name, Family = Family, Category = Category, FamilyName = FamilyName };
            // There is no check that the name is unused. Revit rejects a name that another type
            // already has.
            foreach (Parameter p in Parameters) copy.AddParameter(new Parameter(p.Definition, p.HasValue ? ParameterValue(p) : null));
            Document.AddInTransaction(copy);
            return copy;
        }

        static object ParameterValue(Parameter p)
        {
            switch (p.StorageType)
            {
                case StorageType.Double: return p.AsDouble();
                case StorageType.Integer: return p.AsInteger();
                case StorageType.String: return p.AsString();
                case StorageType.ElementId: return p.AsElementId();
                default: return null;
            }
        }
    }

    public partial class Family
    {
        public ISet<ElementId> GetFamilySymbolIds() => Document == null ? new HashSet<ElementId>()
            : new HashSet<ElementId>(new FilteredElementCollector(Document).OfClass(typeof(FamilySymbol)).Cast<FamilySymbol>().Where(s => s.Family == this).Select(s => s.Id));
    }

    public partial class MEPModel
    {
        public ConnectorManager ConnectorManager { get; set; }
    }

    public static partial class ElementTransformUtils
    {
        public static void MoveElement(Document document, ElementId elementToMove, XYZ translation)
        {
            if (!document.IsModifiable) throw new Exceptions.ModificationOutsideTransactionException();
            var e = document.GetElement(elementToMove);
            if (e?.Location is LocationPoint lp) lp.Point = lp.Point + translation;
            else if (e?.Location is LocationCurve lc) lc.Curve = lc.Curve.CreateTransformed(Transform.CreateTranslation(translation));
        }

        public static void RotateElement(Document document, ElementId elementToRotate, Line axis, double angle)
        {
            if (!document.IsModifiable) throw new Exceptions.ModificationOutsideTransactionException();
            var e = document.GetElement(elementToRotate);
            var rotation = Transform.CreateRotationAtPoint(axis.Direction, angle, axis.Origin);
            if (e is FamilyInstance fi)
            {
                fi.HandOrientation = rotation.OfVector(fi.HandOrientation);
                fi.FacingOrientation = rotation.OfVector(fi.FacingOrientation);
            }
            if (e?.Location is LocationPoint lp) { lp.Point = rotation.OfPoint(lp.Point); lp.Rotation += angle; }
            else if (e?.Location is LocationCurve lc) lc.Curve = lc.Curve.CreateTransformed(rotation);
        }
    }

    public partial class Transform
    {
        /// <summary>Rotation about an axis through a point (Rodrigues' formula).</summary>
        public static Transform CreateRotationAtPoint(XYZ axis, double angle, XYZ origin)
        {
            var k = axis.Normalize();
            Func<XYZ, XYZ> rot = v => v * Math.Cos(angle) + k.CrossProduct(v) * Math.Sin(angle) + k * (k.DotProduct(v) * (1 - Math.Cos(angle)));
            var t = new Transform { BasisX = rot(XYZ.BasisX), BasisY = rot(XYZ.BasisY), BasisZ = rot(XYZ.BasisZ) };
            t.Origin = origin - t.OfVector(origin);
            return t;
        }

        public static Transform CreateRotation(XYZ axis, double angle) => CreateRotationAtPoint(axis, angle, XYZ.Zero);
    }

    public static partial class LabelUtils
    {
        /// <summary>
        /// This gives the enum member's name. Revit gives the user-visible, localized label.
        /// </summary>
        public static string GetLabelFor(BuiltInParameter parameter) => parameter.ToString();
    }

    public partial class SubTransaction : IDisposable
    {
        readonly Document _doc;
        TransactionStatus _status = TransactionStatus.Uninitialized;
        public SubTransaction(Document doc) { _doc = doc; }
        public TransactionStatus Start() => _status = _doc.IsModifiable ? TransactionStatus.Started : throw new Exceptions.InvalidOperationException("No transaction is open.");
        /// <summary>
        /// Commit and RollBack only record the status, and nothing done since Start is undone.
        /// Revit's sub-transaction rollback discards those changes.
        /// </summary>
        public TransactionStatus Commit() => _status = TransactionStatus.Committed;
        public TransactionStatus RollBack() => _status = TransactionStatus.RolledBack;
        public TransactionStatus GetStatus() => _status;
        public void Dispose() { }
    }
}

namespace Autodesk.Revit.DB.ExtensibleStorage
{
    public partial class Schema
    {
        static readonly Dictionary<Guid, Schema> _schemas = new Dictionary<Guid, Schema>();
        internal Schema(Guid guid, string name, string documentation) { GUID = guid; SchemaName = name; Documentation = documentation; }
        public Guid GUID { get; }
        public string SchemaName { get; }
        public string Documentation { get; }
        internal List<string> Fields { get; } = new List<string>();
        public static Schema Lookup(Guid guid) => _schemas.TryGetValue(guid, out var s) ? s : null;
        internal static void Register(Schema schema) { _schemas[schema.GUID] = schema; }
    }

    public partial class SchemaBuilder
    {
        readonly Schema _schema;
        public SchemaBuilder(Guid guid) { _schema = new Schema(guid, "", ""); }
        string _name, _doc;
        public SchemaBuilder SetSchemaName(string name) { _name = name; return this; }
        public SchemaBuilder SetDocumentation(string documentation) { _doc = documentation; return this; }
        public SchemaBuilder SetReadAccessLevel(AccessLevel level) => this;
        public SchemaBuilder SetWriteAccessLevel(AccessLevel level) => this;
        /// <summary>
        /// The field type is ignored, and the access levels above are not kept. Revit validates the
        /// field type and enforces the access levels.
        /// </summary>
        public FieldBuilder AddSimpleField(string fieldName, Type fieldType) { _schema.Fields.Add(fieldName); return new FieldBuilder(); }
        public Schema Finish()
        {
            var s = new Schema(_schema.GUID, _name, _doc);
            s.Fields.AddRange(_schema.Fields);
            Schema.Register(s);
            return s;
        }
    }

    public partial class FieldBuilder
    {
        public FieldBuilder SetDocumentation(string documentation) => this;
    }

    public enum AccessLevel { Public = 1, Vendor = 2, Application = 3 }

    public partial class Entity
    {
        readonly Dictionary<string, object> _values = new Dictionary<string, object>();
        public Entity() { }
        public Entity(Schema schema) { Schema = schema; }
        public Schema Schema { get; }
        public Guid SchemaGUID => Schema?.GUID ?? Guid.Empty;
        public bool IsValid() => Schema != null;
        public void Set<T>(string fieldName, T value) { _values[fieldName] = value; }
        /// <summary>
        /// A field the entity does not hold gives the default value, and Set accepts any name.
        /// Revit throws for a field that is not in the entity's schema.
        /// </summary>
        public T Get<T>(string fieldName) => _values.TryGetValue(fieldName, out var v) ? (T)v : default(T);
    }
}
