/*
 * Applies a job's pending changes, recorded as ActionStatus values and state objects, to family
 * files on disk. OpenAndModifyFamilies picks the families with changes, deletes the files marked
 * for deletion and passes the others to ModifyFamily. ModifyFamily opens each document and, in one
 * transaction, works through its types, calling ModifyParameter for each changed parameter with
 * that type made current, then saves the file in place or under a new name. ModifyParameter finds
 * the family parameter by its new or old name and applies steps in a fixed order: delete, create,
 * replace, rename, instance and group, lock, formula, then value through SetValue.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using RalveDex.Revit.SmartBrowser.FailuresHandling;
using RalveDex.Revit.SmartBrowser.LoggerUtilities;
using RalveDex.Revit.SmartBrowser.ModifyManager;
using RalveDex.Revit.SmartBrowser.XMLDataClases;

namespace RalveDex.Revit.SmartBrowser.ParameterUtils
{
    public partial class FamilyUtility
    {
        /// <summary>Sets the current type's value of the parameter from its text (numbers in the display units
        /// given, internal units when none are).</summary>
        internal static void SetValue(Document document, FamilyParameter parameter, string text, DisplayUnitType units = DisplayUnitType.DUT_UNDEFINED)
        {
            // The value goes to the manager's current type, so callers must set CurrentType first.
            var manager = document.FamilyManager;
            switch (parameter.StorageType)
            {
                // Null text is stored as an empty string.
                case StorageType.String: manager.Set(parameter, text ?? ""); break;
                // Numbers are parsed with the invariant culture, so "1.5" parses and "1,5" throws.
                // Parse errors propagate up to the caller's log.
                case StorageType.Integer: manager.Set(parameter, int.Parse(text, CultureInfo.InvariantCulture)); break;
                // The parsed number is passed with the display units to MyUnit.CovertToAPI before
                // it is stored.
                case StorageType.Double: manager.Set(parameter, RalveDex.Revit.UnitUtilities.MyUnit.CovertToAPI(double.Parse(text, CultureInfo.InvariantCulture), units)); break;
                // The text is taken as the integer value of an element id. Storage types other
                // than these four are left unchanged.
                case StorageType.ElementId: manager.Set(parameter, new ElementId(int.Parse(text, CultureInfo.InvariantCulture))); break;
            }
        }

        /// <summary>
        /// Applies a job to the family files: for each family with pending changes it opens the
        /// file and, in one transaction, changes its category, adds, renames and deletes types,
        /// creates, replaces, renames, regroups, locks and deletes parameters, sets formulas and the values changed,
        /// creates the subcategories; then saves it (under the new name when renamed). Families set
        /// to be deleted lose their file. Failures are logged per family and the others go on.
        /// </summary>
        internal static void OpenAndModifyFamilies(Families families, Families originalFamilies, UIApplication uiApp, string jobFilePath, string originalFilePath)
        {
            // With no job nothing happens, and the dialog handler is never attached.
            if (families?.OFamily == null) return;
            // The handler stays attached for every document opened below; the finally block
            // detaches it even if a family's log write throws.
            uiApp.DialogBoxShowing += UpdateFamilyManager.Application_DialogBoxShowing;
            try
            {
                foreach (var family in families.OFamily.Where(HasChanges))
                {
                    try
                    {
                        // Deleted families are removed without being opened, and continue skips
                        // ModifyFamily for them.
                        if (family.FamilyStatus?.action == ActionStatus.DeleteFamily)
                        {
                            File.Delete(family.oPath);
                            LoggingUtilities.WriteToLogFileMessage("Deleted", family.oPath);
                            continue;
                        }
                        ModifyFamily(uiApp, family);
                        LoggingUtilities.WriteToLogFileMessage("Modified", family.oPath);
                    }
                    catch (Exception ex)
                    {
                        // A failing family is logged against its path, and the loop goes on with
                        // the next one.
                        LoggingUtilities.WriteToLogFileMessage(ex.Message, family.oPath);
                    }
                }
            }
            finally
            {
                uiApp.DialogBoxShowing -= UpdateFamilyManager.Application_DialogBoxShowing;
            }
        }

        /// <summary>
        /// Null lists count as empty. For example, a family with no status and one type holding a
        /// single parameter with a parameterState has changes.
        /// </summary>
        static bool HasChanges(oFamily family) =>
            family.FamilyStatus != null || family.SubCategoriesForCreation?.Subcategories?.Count > 0
            || (family.Types ?? new List<oType>()).Any(t => t.TypeStatus != null || (t.Parameters ?? new List<ParameterData>()).Any(p => p.parameterState != null));

        static void ModifyFamily(UIApplication uiApp, oFamily family)
        {
            var document = uiApp.Application.OpenDocumentFile(family.oPath);
            var manager = document.FamilyManager;
            // The FailureManager preprocessor is attached to this transaction before it starts, so
            // failures raised while it runs are routed to it.
            var transaction = new Transaction(document, "Modify family");
            var options = transaction.GetFailureHandlingOptions();
            options.SetFailuresPreprocessor(new FailureManager());
            transaction.SetFailureHandlingOptions(options);
            transaction.Start();
            try
            {
                // The stored category id is cast to BuiltInCategory to look up the new category.
                // This happens before the subcategories are created, which are made under the
                // current category.
                if (family.FamilyStatus?.ChangeCategory == true)
                    document.OwnerFamily.FamilyCategory = document.Settings.Categories[(BuiltInCategory)family.oCategoryID];

                // A snapshot of the types taken once: types added in the loop are not in it, and
                // Find matches a type by its job name or any of its old names.
                var types = manager.Types.Cast<FamilyType>().ToList();
                FamilyType Find(oType type) => types.FirstOrDefault(t => t.Name == type.TypeName || (type.TypeStatus?.OldTypeName?.Contains(t.Name) ?? false));
                foreach (var type in family.Types ?? new List<oType>())
                {
                    var familyType = Find(type);
                    switch (type.TypeStatus?.action)
                    {
                        // A deleted type gets no parameter changes.
                        case ActionStatus.DeleteType:
                            if (familyType != null) { manager.CurrentType = familyType; manager.DeleteCurrentType(); }
                            continue;
                        case ActionStatus.AddType:
                            // The first existing type is made current before NewType, so the new
                            // type starts from its values.
                            if (familyType == null) { manager.CurrentType = types.FirstOrDefault(); familyType = manager.NewType(type.TypeName); }
                            break;
                        case ActionStatus.RenameType:
                            // Renaming happens only when the names differ.
                            if (familyType != null && familyType.Name != type.TypeName) { manager.CurrentType = familyType; manager.RenameCurrentType(type.TypeName); }
                            break;
                    }
                    // Types neither found nor added are skipped.
                    if (familyType == null) continue;
                    // The current type decides which type the parameter values written below land
                    // in.
                    manager.CurrentType = familyType;
                    foreach (var parameter in type.Parameters ?? new List<ParameterData>())
                        if (parameter.parameterState != null) ModifyParameter(uiApp, document, parameter);
                }

                // Subcategories are created in the same transaction, after the types.
                CreateSubcategories(document, family.SubCategoriesForCreation?.Subcategories);
                transaction.Commit();
            }
            catch
            {
                // The transaction is rolled back only while it is still started, and the document
                // is closed unsaved. The rethrow lets OpenAndModifyFamilies log the family.
                if (transaction.GetStatus() == TransactionStatus.Started) transaction.RollBack();
                document.Close(false);
                throw;
            }

            // Saving happens after the commit, outside the transaction.
            if (family.FamilyStatus?.action == ActionStatus.RenameFamily)
            {
                // The same folder and extension with the new name: C:\Lib\Door.rfa renamed to
                // Door2 becomes C:\Lib\Door2.rfa.
                var newPath = Path.Combine(Path.GetDirectoryName(family.oPath), family.oFamilyName + Path.GetExtension(family.oPath));
                document.SaveAs(newPath);
                // a family renamed back to its file's name is saved in place and keeps its file
                if (!string.Equals(Path.GetFullPath(newPath), Path.GetFullPath(family.oPath), StringComparison.OrdinalIgnoreCase)) File.Delete(family.oPath);
                // Closed without saving, because SaveAs has already written the file.
                document.Close(false);
            }
            else
            {
                // Closing with true saves the changes to the original path.
                document.Close(true);
            }
        }

        /// <summary>Creates the subcategories the family's category lacks, with their line weights, line colour (a
        /// colour name or #RRGGBB) and material (one of the family's, by name), in an open transaction.</summary>
        internal static void CreateSubcategories(Document document, IEnumerable<SubcategoryInfo> subcategories)
        {
            // Subcategories go under the family's category as it stands now, after any category
            // change in ModifyFamily.
            var parent = document.OwnerFamily.FamilyCategory;
            foreach (var sub in subcategories ?? new List<SubcategoryInfo>())
            {
                // An existing subcategory of that name is skipped, not updated.
                if (parent.SubCategories.Contains(sub.SubCategoryName)) continue;
                var category = document.Settings.Categories.NewSubcategory(parent, sub.SubCategoryName);
                // Weights that are not integers leave the new subcategory's defaults.
                if (int.TryParse(sub.LineWeight, out var weight)) category.SetLineWeight(weight, GraphicsStyleType.Projection);
                if (int.TryParse(sub.LineWeightCut, out var cut)) category.SetLineWeight(cut, GraphicsStyleType.Cut);
                var color = ParseColor(sub.LineColor);
                // Only red, green and blue are copied; alpha is dropped.
                if (color != null) category.LineColor = new Color(color.Value.R, color.Value.G, color.Value.B);
                // The material must match a family material's name exactly; otherwise the default
                // stays.
                var material = new FilteredElementCollector(document).OfClass(typeof(Material)).Cast<Material>().FirstOrDefault(m => m.Name == sub.Material);
                if (material != null) category.Material = material;
            }
        }

        /// <summary>
        /// FromHtml reads colour names and "#RRGGBB", so "#FF0000" gives 255, 0, 0. Blank text and
        /// any parse exception give null.
        /// </summary>
        static System.Drawing.Color? ParseColor(string text)
        {
            try
            {
                return string.IsNullOrWhiteSpace(text) ? (System.Drawing.Color?)null : System.Drawing.ColorTranslator.FromHtml(text.Trim());
            }
            catch
            {
                return null;
            }
        }

        /// <summary>Applies a parameter's pending change to the family: created, replaced, renamed, locked, its formula or its value to the current type.</summary>
        static void ModifyParameter(UIApplication uiApp, Document document, ParameterData data)
        {
            var manager = document.FamilyManager;
            var state = data.parameterState;
            var oldName = state.oldParameterName?.FirstOrDefault();
            // The new name is looked up first, then the first old name: a job renaming Width to W
            // finds "Width" in the file when no "W" exists yet.
            var parameter = manager.get_Parameter(data.ParameterName) ?? (oldName != null ? manager.get_Parameter(oldName) : null);
            // Deletion returns before any other step.
            if (state.parameterStatus == ActionStatus.DeleteParameter)
            {
                if (parameter != null) manager.RemoveParameter(parameter);
                return;
            }
            // A family parameter is created only when none was found by either name.
            if (parameter == null && state.parameterStatus == ActionStatus.CreateFamilyParameter)
                parameter = manager.AddParameter(data.ParameterName, data.BuiltInParamGroup, data.BuiltInParameterType, data.ParameterIsInstance);
            // Points the application at the given shared parameter file, then returns the first
            // definition with the parameter's name found in any of its groups.
            ExternalDefinition SharedDefinition(string file)
            {
                uiApp.Application.SharedParametersFilename = file;
                return uiApp.Application.OpenSharedParameterFile()?.Groups.SelectMany(g => g.Definitions).OfType<ExternalDefinition>().FirstOrDefault(d => d.Name == data.ParameterName);
            }
            if (parameter == null && state.parameterStatus == ActionStatus.CreateShared)
            {
                var definition = SharedDefinition(state.sharedParameterFile);
                if (definition != null) parameter = manager.AddParameter(definition, data.BuiltInParamGroup, data.ParameterIsInstance);
            }
            // Every remaining step needs a parameter, so a missing one ends here.
            if (parameter == null) return;
            // Parameters that are already shared are not replaced again.
            if (state.parameterStatus == ActionStatus.ReplaceWithShared && !parameter.IsShared)
            {
                var settings = state.sharedParametersSettings;
                var definition = SharedDefinition(settings?.SharedParameterFile ?? uiApp.Application.SharedParametersFilename);
                // unless one from the file was asked for, a new shared parameter is made in the file's group
                if (definition == null && settings != null && !settings.FromExistingFile)
                {
                    var groups = uiApp.Application.OpenSharedParameterFile()?.Groups;
                    // The group is looked up by name and created when it is missing.
                    var group = groups == null ? null : groups[settings.GroupName] ?? groups.Create(settings.GroupName);
                    definition = group?.Definitions.Create(new ExternalDefinitionCreationOptions(data.ParameterName, parameter.Definition.ParameterType)) as ExternalDefinition;
                }
                // Without a definition, the parameter stays a family parameter.
                if (definition != null) parameter = manager.ReplaceParameter(parameter, definition, data.BuiltInParamGroup, data.ParameterIsInstance);
            }
            // the family parameter takes a free name, and its own below once the shared one is gone
            if (state.parameterStatus == ActionStatus.ReplaceWithFamily && parameter.IsShared)
                parameter = manager.ReplaceParameter(parameter, data.ParameterName + "_", data.BuiltInParamGroup, data.ParameterIsInstance);
            // Covers renamed parameters and the temporary name above: for example, Width replaced
            // as "Width_" is renamed back to "Width" here.
            if (parameter.Definition.Name != data.ParameterName) manager.RenameParameter(parameter, data.ParameterName);
            if (state.modified)
            {
                // Switches between instance and type only when the flag differs from the job's.
                if (parameter.IsInstance != data.ParameterIsInstance) { if (data.ParameterIsInstance) manager.MakeInstance(parameter); else manager.MakeType(parameter); }
                // The group can only be set through an InternalDefinition.
                if (parameter.Definition is InternalDefinition definition) definition.ParameterGroup = data.BuiltInParamGroup;
            }
            // Locking is skipped for parameters that cannot be locked.
            if (state.lockParameter && manager.IsParameterLockable(parameter)) manager.SetParameterLocked(parameter, state.lockParameterValue);
            // The formula is cleared when the job asks for it, or when the job has no formula but
            // the family parameter still has one.
            if (state.parameterStatus == ActionStatus.DeleteFormula || (!data.IsDeterminedByFormula && parameter.IsDeterminedByFormula))
                manager.SetFormula(parameter, null);
            // A formula with text takes precedence; a value is written only when there is none.
            if (data.IsDeterminedByFormula && !string.IsNullOrWhiteSpace(data.Formula))
                manager.SetFormula(parameter, data.Formula);
            else if (state.changedValue || state.newParameter)
            {
                // values without display units are kept as read: internal units as text
                var text = parameter.StorageType == StorageType.Double && data.DisplayUnitTypeParameter != DisplayUnitType.DUT_UNDEFINED
                    ? data.ParameterApiValue.ToString(CultureInfo.InvariantCulture) : data.ParameterValue;
                // Empty text is not written. SetValue gets no units here, so double text is taken
                // as internal units: an API value of 0.5 is written as "0.5".
                if (!string.IsNullOrEmpty(text)) SetValue(document, parameter, text);
            }
        }
    }
}
