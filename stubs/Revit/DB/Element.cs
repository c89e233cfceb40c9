// Stand-in for the host program's API (Autodesk.Revit.DB): elements as plain records held by a Document.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public partial class ElementId : IComparable<ElementId>
    {
        public ElementId(int id) { IntegerValue = id; }
        public ElementId(BuiltInCategory category) : this((int)category) { }
        public ElementId(BuiltInParameter parameter) : this((int)parameter) { }
        public int IntegerValue { get; }
        public static ElementId InvalidElementId => new ElementId(-1);
        public int CompareTo(ElementId other) => IntegerValue.CompareTo(other.IntegerValue);
        public override bool Equals(object obj) => obj is ElementId o && o.IntegerValue == IntegerValue;
        public override int GetHashCode() => IntegerValue;
        public override string ToString() => IntegerValue.ToString();
        public static bool operator ==(ElementId a, ElementId b) => a is null ? b is null : a.Equals(b);
        public static bool operator !=(ElementId a, ElementId b) => !(a == b);
    }

    public partial class Category
    {
        public Category(BuiltInCategory category, string name) { Id = new ElementId(category); Name = name; }
        public ElementId Id { get; }
        public string Name { get; set; }
    }

    public partial class Element
    {
        readonly List<Parameter> _parameters = new List<Parameter>();

        public ElementId Id { get; internal set; } = ElementId.InvalidElementId;
        public string UniqueId { get; set; }
        public Document Document { get; internal set; }
        public virtual string Name { get; set; } = "";
        public Category Category { get; set; }
        public ElementId TypeId { get; set; } = ElementId.InvalidElementId;
        public ElementId AssemblyInstanceId { get; set; } = ElementId.InvalidElementId;
        public ElementId GroupId { get; set; } = ElementId.InvalidElementId;
        public ElementId LevelId { get; set; } = ElementId.InvalidElementId;
        public Location Location { get; set; }
        public bool IsValidObject => Document != null && Document.GetElement(Id) == this;

        public virtual ElementId GetTypeId() => TypeId;

        public ParameterSet Parameters => new ParameterSet(_parameters);

        /// <summary>Gives the element a parameter, as a family or project definition would.</summary>
        public Parameter AddParameter(Parameter parameter)
        {
            parameter.Element = this;
            _parameters.Add(parameter);
            return parameter;
        }

        public Parameter get_Parameter(BuiltInParameter parameterId) =>
            _parameters.FirstOrDefault(p => (p.Definition as InternalDefinition)?.BuiltInParameter == parameterId && parameterId != BuiltInParameter.INVALID);

        public Parameter get_Parameter(Guid guid) => _parameters.FirstOrDefault(p => p.IsShared && p.GUID == guid);

        public Parameter LookupParameter(string name) => _parameters.FirstOrDefault(p => p.Definition.Name == name);

        public IList<Parameter> GetParameters(string name) => _parameters.Where(p => p.Definition.Name == name).ToList();
    }

    public partial class ElementType : Element
    {
        public string FamilyName { get; set; } = "";
    }

    public abstract partial class Location { }

    public partial class LocationPoint : Location
    {
        public XYZ Point { get; set; }
        public double Rotation { get; set; }
    }

    public partial class LocationCurve : Location
    {
        public Curve Curve { get; set; }
    }

    public partial class Family : Element
    {
        public Category FamilyCategory { get; set; }
        public bool IsEditable { get; set; } = true;
    }

    public partial class FamilySymbol : ElementType
    {
        public Family Family { get; set; }
        public bool IsActive { get; set; }
        public void Activate() { IsActive = true; }
    }

    public partial class Instance : Element
    {
        public Transform Transform { get; set; } = Transform.Identity;
        public Transform GetTransform() => Transform;
    }

    public partial class FamilyInstance : Instance
    {
        public FamilySymbol Symbol { get; set; }
        public override ElementId GetTypeId() => Symbol?.Id ?? TypeId;
        public XYZ FacingOrientation { get; set; } = XYZ.BasisY;
        public XYZ HandOrientation { get; set; } = XYZ.BasisX;
        public Element Host { get; set; }
    }

    public partial class Level : Element
    {
        public double Elevation { get; set; }
    }

    public partial class View : Element
    {
    }

    public partial class ReferencePlane : Element
    {
        public XYZ BubbleEnd { get; set; }
        public XYZ FreeEnd { get; set; }
        public XYZ CutVector { get; set; }
        public XYZ Direction => (FreeEnd - BubbleEnd).Normalize();
        public XYZ Normal => Direction.CrossProduct(CutVector).Normalize();
    }

    public partial class HostObjAttributes : ElementType { }

    public partial class WallType : HostObjAttributes
    {
        public double Width { get; set; }
    }

    public partial class HostObject : Element { }

    public partial class Wall : HostObject
    {
        public bool Flipped { get; private set; }
        public XYZ Orientation
        {
            get
            {
                var curve = (Location as LocationCurve)?.Curve as Line;
                if (curve == null) return null;
                var normal = curve.Direction.CrossProduct(XYZ.BasisZ).Negate();
                return Flipped ? normal.Negate() : normal;
            }
        }
        public WallType WallType => Document?.GetElement(TypeId) as WallType;
        public void Flip() { Flipped = !Flipped; }

        public static Wall Create(Document document, IList<Curve> profile, ElementId wallTypeId, ElementId levelId, bool structural, XYZ normal)
        {
            // The normal argument is ignored here and the profile becomes a straight wall along
            // its lowest curve, with height from the highest end point minus that curve's start Z,
            // whereas Revit builds a wall with the profile's own shape.
            if (profile == null || profile.Count < 3) throw new Exceptions.ArgumentException("The profile must hold a closed loop of at least three curves.");
            for (var i = 0; i < profile.Count; i++)
                if (!profile[i].GetEndPoint(1).IsAlmostEqualTo(profile[(i + 1) % profile.Count].GetEndPoint(0), 1e-6))
                    throw new Exceptions.ArgumentException("The profile curves do not form a closed loop.");
            var bottom = profile.OrderBy(c => Math.Min(c.GetEndPoint(0).Z, c.GetEndPoint(1).Z)).First();
            return Create(document, bottom, wallTypeId, levelId, profile.Max(c => Math.Max(c.GetEndPoint(0).Z, c.GetEndPoint(1).Z)) - bottom.GetEndPoint(0).Z, 0, false, structural);
        }

        public static Wall Create(Document document, Curve curve, ElementId wallTypeId, ElementId levelId, double height, double offset, bool flip, bool structural)
        {
            if (!(document.GetElement(wallTypeId) is WallType)) throw new Exceptions.ArgumentException("wallTypeId is not a wall type.");
            if (!(document.GetElement(levelId) is Level)) throw new Exceptions.ArgumentException("levelId is not a level.");
            var wall = new Wall { TypeId = wallTypeId, LevelId = levelId, Location = new LocationCurve { Curve = curve }, Category = new Category(BuiltInCategory.OST_Walls, "Walls") };
            if (flip) wall.Flip();
            document.AddInTransaction(wall);
            // The new wall carries only these three parameters, unlike a Revit wall, which has
            // many more.
            wall.AddParameter(new Parameter(new InternalDefinition("Unconnected Height", BuiltInParameter.WALL_USER_HEIGHT_PARAM, ParameterType.Length), height));
            wall.AddParameter(new Parameter(new InternalDefinition("Base Offset", BuiltInParameter.WALL_BASE_OFFSET, ParameterType.Length), offset));
            wall.AddParameter(new Parameter(new InternalDefinition("Structural", BuiltInParameter.WALL_STRUCTURAL_SIGNIFICANT, ParameterType.YesNo), structural ? 1 : 0));
            return wall;
        }
    }
}
