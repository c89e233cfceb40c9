using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using RalveDex.Revit.UnitUtilities;

namespace RalveDex.ElementUtils
{
    public static partial class SelectionUtils
    {
        /// <summary>What the user picks of the type; null when the pick is cancelled.</summary>
        public static Reference PromptUserToSelectAndGetReference(UIApplication uiApp, ObjectType objectType, string prompt)
        {
            try { return uiApp.ActiveUIDocument.Selection.PickObject(objectType, prompt); }
            catch (Autodesk.Revit.Exceptions.OperationCanceledException) { return null; }
        }
    }

    public static partial class DocumentUtils
    {
        /// <summary>The document already open at the path, else the file opened (newlyOpened set).</summary>
        public static Document FindOrOpenDocument(string path, Autodesk.Revit.ApplicationServices.Application application, out bool newlyOpened)
        {
            var open = application.Documents.Cast<Document>().FirstOrDefault(d => d.PathName == path);
            newlyOpened = open == null;
            return open ?? application.OpenDocumentFile(path);
        }
    }

    public static partial class ParameterUtils
    {
        /// <summary>The host's parameter groups with their labels.</summary>
        public static Dictionary<BuiltInParameterGroup, string> GetListOfStandardGroupes() =>
            Enum.GetValues(typeof(BuiltInParameterGroup)).Cast<BuiltInParameterGroup>().Distinct().ToDictionary(g => g, g => LabelUtils.GetLabelFor(g));

        /// <summary>The group whose label or name is the text; the default when none is.</summary>
        public static BuiltInParameterGroup FindParameterBuiltInGroup(Dictionary<BuiltInParameterGroup, string> groups, string text, BuiltInParameterGroup defaultGroup)
        {
            foreach (var group in groups)
                if (group.Value == text || group.Key.ToString() == text) return group.Key;
            return defaultGroup;
        }

        /// <summary>
        /// Whether the text can be a value of a parameter of the storage: a number (in the
        /// project's units for unit types) for doubles, a whole number for integers (0 or 1 for
        /// yes/no), anything for text.
        /// </summary>
        public static bool ValidateValue(Document document, bool isDouble, StorageType storageType, ParameterType parameterType, UnitType unitType, string text)
        {
            if (string.IsNullOrWhiteSpace(text)) return true;
            if (isDouble || storageType == StorageType.Double)
            {
                var converted = false;
                if (MyUnit.IsValidUnitType(unitType)) MyUnit.ConvertToApiFromVisibleStringValue(text, document, unitType, ref converted);
                return converted || double.TryParse(text, out _);
            }
            if (storageType == StorageType.Integer)
                return int.TryParse(text, out var i) && (parameterType != ParameterType.YesNo || i == 0 || i == 1);
            return true;
        }
    }
}

namespace RalveDex.ElementUtils.RevitUnitUtils
{
    public static partial class UnitTypeEnumerator
    {
        /// <summary>The group whose label or name is the text; null when none is.</summary>
        public static BuiltInParameterGroup? GetParameterGroup(string text)
        {
            foreach (BuiltInParameterGroup group in Enum.GetValues(typeof(BuiltInParameterGroup)))
                if (LabelUtils.GetLabelFor(group) == text || group.ToString() == text) return group;
            return null;
        }
    }
}
