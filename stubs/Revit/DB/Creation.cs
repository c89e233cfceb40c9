// Stand-in for the host program's API (Autodesk.Revit.Creation): placing family instances. The stand-in has
// no family definitions, so a new instance takes a copy of its symbol's parameters as its own.
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;

namespace Autodesk.Revit.Creation
{
    public partial class Document
    {
        FamilyInstance Place(XYZ location, FamilySymbol symbol, Element host, XYZ referenceDirection)
        {
            if (symbol == null) throw new Exceptions.ArgumentException("The symbol is null.");
            if (!symbol.IsActive) throw new Exceptions.ArgumentException("The symbol is not active.");
            var instance = new FamilyInstance { Symbol = symbol, TypeId = symbol.Id, Category = symbol.Category, Name = symbol.Name, Host = host, Location = new LocationPoint { Point = location } };
            if (referenceDirection != null && !referenceDirection.IsZeroLength()) instance.HandOrientation = referenceDirection.Normalize();
            _doc.AddInTransaction(instance);
            foreach (Parameter p in symbol.Parameters)
                instance.AddParameter(new Parameter(p.Definition, p.StorageType == StorageType.Double ? (object)p.AsDouble() : p.StorageType == StorageType.Integer ? p.AsInteger() : p.StorageType == StorageType.String ? (object)p.AsString() : p.AsElementId()));
            return instance;
        }

        public FamilyInstance NewFamilyInstance(Face face, XYZ location, XYZ referenceDirection, FamilySymbol symbol) =>
            Place(location, symbol, _doc.GetElement(face?.Reference?.ElementId), referenceDirection);

        public FamilyInstance NewFamilyInstance(Reference reference, XYZ location, XYZ referenceDirection, FamilySymbol symbol) =>
            Place(location, symbol, _doc.GetElement(reference?.ElementId), referenceDirection);

        public FamilyInstance NewFamilyInstance(XYZ location, FamilySymbol symbol, Element host, Level level, StructuralType structuralType)
        {
            var instance = Place(location, symbol, host, null);
            if (level != null) instance.LevelId = level.Id;
            return instance;
        }

        /// <summary>
        /// The structural type is ignored in this stub, and in the overload above as well. Revit
        /// uses it to make the instance a structural beam, column, brace or footing.
        /// </summary>
        public FamilyInstance NewFamilyInstance(XYZ location, FamilySymbol symbol, StructuralType structuralType) => Place(location, symbol, null, null);
    }
}
