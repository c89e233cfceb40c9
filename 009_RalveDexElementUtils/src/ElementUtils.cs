/*
 * Static helpers over the host model API, grouped in partial classes: reading and writing
 * parameters by name or built-in id, finding family symbols and levels, naming, retyping, moving
 * and deleting elements, and reading bounding boxes, face normals and beam location lines. The
 * name and built-in setters resolve the parameter and pass it to the core SetParameterValue, which
 * converts the value to the parameter's own storage type. Many helpers turn a null input into
 * null, "" or 0. The setting, retyping, deleting and moving helpers catch exceptions and report
 * failure instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using RalveDex.Geometry;

namespace RalveDex.ElementUtils
{
    public static partial class ParameterUtils
    {

        /// <summary>The first parameter found under any of the names, given as "name;Name in another language;...".</summary>
        public static Parameter GetMultiLanguageParameter(Element element, string names) =>
            element == null || names == null ? null
                : names.Split(';').Select(n => n.Trim()).Where(n => n.Length > 0).Select(element.LookupParameter).FirstOrDefault(p => p != null);

        /// <summary>Like GetMultiLanguageParameter, but only shared parameters count.</summary>
        public static Parameter GetMultiLanguageSharedParameter(Element element, string names) =>
            element == null || names == null ? null
                : names.Split(';').Select(n => n.Trim()).Where(n => n.Length > 0).SelectMany(element.GetParameters).FirstOrDefault(p => p.IsShared);

        /// <summary>
        /// A missing parameter gives 0 rather than null, so callers can do arithmetic on the result
        /// without a check.
        /// </summary>
        public static double GetParameterValueAsDoubleNotNullable(this Parameter parameter) => parameter == null ? 0 : parameter.AsDouble();

        /// <summary>
        /// Goes through the not-nullable getter, so a null element or missing parameter yields "",
        /// unlike the by-name overload, which returns null.
        /// </summary>
        public static string GetParameterValueString(Element element, BuiltInParameter parameter) =>
            GetParameter(element, parameter).GetParameterValueAsStringNotNullable();

        /// <summary>
        /// Both overloads resolve the parameter first; a missing one reaches the core overload as
        /// null and gives false.
        /// </summary>
        public static bool SetParameterValue(Element element, string name, object value) => SetParameterValue(GetParameter(element, name), value);
        public static bool SetParameterValue(Element element, BuiltInParameter parameter, object value) => SetParameterValue(GetParameter(element, parameter), value);

        /// <summary>Sets the value in the parameter's own storage type; false when it is missing, read-only or the
        /// value does not convert.</summary>
        public static bool SetParameterValue(Parameter parameter, object value)
        {
            // The read-only and null checks come before any conversion, so no exception is needed
            // for these cases.
            if (parameter == null || parameter.IsReadOnly || value == null) return false;
            // Conversion failures such as FormatException or OverflowException, and exceptions
            // from Set, fall to the empty catch and give false.
            try
            {
                switch (parameter.StorageType)
                {
                    case StorageType.String: return parameter.Set(value.ToString());
                    // The invariant culture makes "2.5" parse as 2.5 whatever the user's regional
                    // settings are.
                    case StorageType.Double: return parameter.Set(Convert.ToDouble(value, System.Globalization.CultureInfo.InvariantCulture));
                    // A bool becomes 1 or 0 for yes/no parameters; any other value goes through
                    // Convert.ToInt32, which rounds a double to the nearest even whole number, so
                    // 3.6 becomes 4 and 2.5 becomes 2.
                    case StorageType.Integer: return parameter.Set(value is bool b ? (b ? 1 : 0) : Convert.ToInt32(value, System.Globalization.CultureInfo.InvariantCulture));
                    // Only an ElementId object is accepted; any other value gives false without
                    // calling Set.
                    case StorageType.ElementId: return value is ElementId id && parameter.Set(id);
                }
            }
            catch { }
            // Reached after a caught exception and for storage types the switch does not list.
            return false;
        }
    }

    public static partial class CollectorUtils
    {

        /// <summary>
        /// Returns plain Elements; GetFamilySymbolByNameAndFamilyName filters them back to
        /// FamilySymbol.
        /// </summary>
        public static List<Element> GetFamilySymbolsOfCategory(Document document, BuiltInCategory category) =>
            new FilteredElementCollector(document).OfClass(typeof(FamilySymbol)).OfCategory(category).ToElements().ToList();

        public static FamilySymbol GetFamilySymbolByNameAndFamilyName(string symbolName, string familyName, List<Element> symbols, bool ignoreCase)
        {
            var comparison = ignoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal;
            // The first symbol matching both names wins. The family name falls back to FamilyName
            // when Family is null, and a null list gives null.
            return symbols?.OfType<FamilySymbol>().FirstOrDefault(s => string.Equals(s.Name, symbolName, comparison)
                && string.Equals(s.Family?.Name ?? s.FamilyName, familyName, comparison));
        }
    }

    public static partial class ElementInfoUtils
    {
        /// <summary>
        /// Instances use their symbol's family, other elements use their type element's FamilyName,
        /// and "" is returned when neither is found.
        /// </summary>
        public static string GetFamilyName(Element element) =>
            (element as FamilyInstance)?.Symbol?.Family?.Name ?? (element?.Document?.GetElement(element.GetTypeId()) as ElementType)?.FamilyName ?? string.Empty;

        public static string GetFamilyAndTypeName(this Element element) => GetFamilyAndTypeName(element, false);

        /// <summary>"Family:Type" of the element, or " : " between them when spaced is set.</summary>
        public static string GetFamilyAndTypeName(this Element element, bool spaced)
        {
            if (element == null) return string.Empty;
            // Elements without a type element fall back to their own name. For example, family
            // "Door" with type "900 x 2100" gives "Door:900 x 2100", or "Door : 900 x 2100" when
            // spaced.
            var typeName = element.Document?.GetElement(element.GetTypeId())?.Name ?? element.Name;
            return GetFamilyName(element) + (spaced ? " : " : ":") + typeName;
        }

        /// <summary>Gives the element the new type; failed tells that it could not be given. Where the host makes a new
        /// element for the type, element becomes that one.</summary>
        public static ElementId ChangeTypeId(ref Element element, ElementId typeId, ref bool failed)
        {
            try
            {
                // The host returns a new id only when it replaced the element; otherwise the id is
                // InvalidElementId and element keeps pointing at the original.
                var newId = element.ChangeTypeId(typeId);
                if (newId != ElementId.InvalidElementId) element = element.Document.GetElement(newId);
                failed = false;
            }
            catch
            {
                // failed is written on both paths, so its incoming value does not matter; on
                // failure element is unchanged and its id is returned.
                failed = true;
            }
            return element?.Id;
        }
    }

    public static partial class DocumentUtils
    {
        public static bool DeleteElement(Element element)
        {
            // Delete returns the ids of every removed element, dependents included, so a count
            // above zero means something was deleted.
            try { return element != null && element.Document.Delete(element.Id).Count > 0; }
            catch { return false; }
        }

        /// <summary>
        /// An element from a linked model belongs to the link's document, so comparing the owning
        /// document with the current one tells the two apart.
        /// </summary>
        public static bool IsElementLinked(Element element, Document currentDocument) => element.Document != currentDocument;
    }

    public static partial class DocumentRefreshUtils
    {
        public static void RegenerateDocument(Document document) => document?.Regenerate();
        public static void RegenerateDocument(UIApplication uiApp) => RegenerateDocument(uiApp?.ActiveUIDocument?.Document);
    }

    public static partial class LevelUtils
    {
        /// <summary>
        /// The level is found through LevelId; an element without a level gets null because no
        /// Level sits at that id.
        /// </summary>
        public static Level Level(Element element) => element?.Document?.GetElement(element.LevelId) as Level;

        /// <summary>The level at the elevation; with nearest set, the closest level when none is there.</summary>
        public static Level GetLevelByElevation(double elevation, bool nearest, Document document)
        {
            var levels = new FilteredElementCollector(document).OfClass(typeof(Level)).Cast<Level>().ToList();
            // The tolerance is 1e-6 in internal units. For example, with levels at 0 and 3.0 and
            // an elevation of 2.0, there is no exact match, and nearest picks 3.0 because its
            // distance is 1 against 2.
            var exact = levels.FirstOrDefault(l => Math.Abs(l.Elevation - elevation) < 1e-6);
            return exact ?? (nearest ? levels.OrderBy(l => Math.Abs(l.Elevation - elevation)).FirstOrDefault() : null);
        }
    }

    public static partial class BoundingBoxUtils
    {
        /// <summary>
        /// With a null view the model bounding box is returned.
        /// </summary>
        public static BoundingBoxXYZ GetBoundingBox(Element element) => element?.get_BoundingBox(null);
        /// <summary>
        /// The Outline takes Min and Max as stored; the box's Transform is not applied.
        /// </summary>
        public static Outline GetOutline(BoundingBoxXYZ box) => box == null ? null : new Outline(box.Min, box.Max);
    }

    public static partial class FaceUtils
    {
        /// <summary>
        /// The normal is evaluated at UV (0.5, 0.5); on curved faces the result depends on that
        /// point.
        /// </summary>
        public static XYZ GetNormal(Face face) => face?.ComputeNormal(new UV(0.5, 0.5));
    }

    public static partial class TransformationUtils
    {
        /// <summary>Moves the element by the vector; regenerates the document when asked. False when it fails.</summary>
        public static bool MoveElement(this Element element, XYZ translation, bool regenerate)
        {
            try
            {
                ElementTransformUtils.MoveElement(element.Document, element.Id, translation);
                // Regenerating after the move makes later geometry and location reads see the new
                // position.
                if (regenerate) element.Document.Regenerate();
                return true;
            }
            catch { return false; }
        }
    }

    public static partial class BeamUtils
    {
        public static XYZ GetBeamLocationLineVector(Element beam)
        {
            var line = beam.GetLocationCurveLine();
            // Gives a unit vector from start to end; for example, (0,0,0) to (10,0,0) gives
            // (1,0,0).
            return line == null ? null : (line.GetEndPoint(1) - line.GetEndPoint(0)).Normalize();
        }

        public static bool CheckLocationLineColinearityWithBeamLocationLine(Line line, Element beam)
        {
            var beamVector = GetBeamLocationLineVector(beam);
            // Compares directions only: |dot| is 1 for the same or opposite direction, so a line
            // along (-1,0,0) matches a beam along (1,0,0).
            return beamVector != null && line != null && Math.Abs(Math.Abs(line.Direction.DotProduct(beamVector)) - 1) < 1e-6;
        }

        /// <summary>The points where the line crosses the beam's faces, with those faces and the beam's transform.</summary>
        public static void GetOuterIntersectionDataFromBeam(UIApplication uiApp, Element beam, Line line, ref List<XYZ> points, ref List<Tuple<Face, Transform>> faces)
        {
            var crossed = new List<Face>();
            points = IntersectionUtils.FindIntersectionsMethod(line, beam, ref crossed, uiApp);
            // Every crossed face is paired with the same transform: the instance transform for
            // instance beams, identity otherwise.
            var transform = (beam as Instance)?.GetTransform() ?? Transform.Identity;
            faces = crossed.Select(f => Tuple.Create(f, transform)).ToList();
        }
    }
}
