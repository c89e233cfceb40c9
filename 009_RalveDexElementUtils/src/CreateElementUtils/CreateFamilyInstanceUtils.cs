/*
 * Wraps the document's creation calls for placing family instances on a face, on a face reference,
 * at a point with host and level, or at a point alone. Every overload passes the symbol through a
 * helper that activates it first. Revit refuses to place an instance of a symbol that is not yet
 * active.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;

namespace RalveDex.ElementUtils.CreateElementUtils
{
    /// <summary>Places family instances, activating the symbol first.</summary>
    public static partial class CreateFamilyInstanceUtils
    {
        /// <summary>
        /// Activating changes the document, so callers must already have a transaction open. A null
        /// or already active symbol is passed on unchanged.
        /// </summary>
        static FamilySymbol Active(FamilySymbol symbol) { if (symbol != null && !symbol.IsActive) symbol.Activate(); return symbol; }

        public static FamilyInstance NewFamilyInstance(Document document, Face face, XYZ location, XYZ referenceDirection, FamilySymbol symbol) =>
            document.Create.NewFamilyInstance(face, location, referenceDirection, Active(symbol));

        public static FamilyInstance NewFamilyInstance(Document document, Reference face, XYZ location, XYZ referenceDirection, FamilySymbol symbol) =>
            document.Create.NewFamilyInstance(face, location, referenceDirection, Active(symbol));

        public static FamilyInstance NewFamilyInstance(Document document, XYZ location, FamilySymbol symbol, Element host, Level level, StructuralType structuralType) =>
            document.Create.NewFamilyInstance(location, Active(symbol), host, level, structuralType);

        public static FamilyInstance NewFamilyInstance(Document document, XYZ location, FamilySymbol symbol, StructuralType structuralType) =>
            document.Create.NewFamilyInstance(location, Active(symbol), structuralType);
    }
}
