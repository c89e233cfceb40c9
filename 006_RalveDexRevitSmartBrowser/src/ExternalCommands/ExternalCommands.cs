using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using RalveDex.Revit.SmartBrowser.Forms;
using RalveDex.Revit.SmartBrowser.LoggerUtilities;
using RalveDex.Revit.SmartBrowser.ModifyManager;
using RalveDex.Revit.SmartBrowser.ParameterUtils;
using RalveDex.Revit.SmartBrowser.XMLDataClases;
using RalveDex.Utilities.AppDomainUtils;

namespace RalveDex.Revit.SmartBrowser.ExternalCommands
{
    /// <summary>Browses the families of the current library (tree and previews) and loads the one double-clicked.</summary>
    public class ExternalCommandFamilyBrowser
    {
        public Result ZALTEZAExecute(UIApplication uiApp, ref string message, ElementSet elements) =>
            FormFamilyBrowser.Browse(uiApp, Families.OpenFamiliesLibraryFromPath(CommonFunctions.CommonFunctions.GetCurrentXMLFilePath(), true));
    }

    /// <summary>Browses the company's library; work for the host from browsers is queued here.</summary>
    public class ExternalCommandInternalFamilyBrowser
    {
        public Result ZALTEZAExecute(UIApplication uiApp, ref string message, ElementSet elements) =>
            FormFamilyBrowser.Browse(uiApp, Families.OpenFamiliesLibraryFromPath(CommonFunctions.CommonFunctions.GetCurrentXMLFilePathCompany(), true));

        /// <summary>Work a browser asks of the host; the browsers are shown modal here, so it runs at once.</summary>
        public static void EnqueueTask(Action task) => task();
    }

    /// <summary>Browses the families of the current library that the project has loaded.</summary>
    public class ExternalCommandProjectFamilyBrowser
    {
        public static Result ZALTEZAExecute(UIApplication uiApp, ref string message, ElementSet elements)
        {
            var families = Families.OpenFamiliesLibraryFromPath(CommonFunctions.CommonFunctions.GetCurrentXMLFilePath(), true);
            var loaded = new FilteredElementCollector(uiApp.ActiveUIDocument.Document).OfClass(typeof(Family)).Select(f => f.Name).ToList();
            families?.OFamily?.RemoveAll(f => !loaded.Contains(f.oFamilyName));
            return FormFamilyBrowser.Browse(uiApp, families);
        }
    }

    /// <summary>Resaves the current library's families with version parameters, and deletes their backups.</summary>
    public class ExternalCommandUpdateFamiliesFromLibrary
    {
        public Result ZALTEZAExecute(UIApplication uiApp, ref string message, ElementSet elements) =>
            Update(uiApp, Families.OpenFamiliesLibraryFromPath(CommonFunctions.CommonFunctions.GetCurrentXMLFilePath(), true));

        internal static Result Update(UIApplication uiApp, Families families)
        {
            var paths = new HashSet<string>(families?.OFamily?.Where(f => File.Exists(f.oPath)).Select(f => f.oPath) ?? new string[0]);
            if (paths.Count == 0) return Result.Cancelled;
            new UpdateFamilyManager(uiApp, paths, true, families.OFamily.Select(f => f.oRootFolder).FirstOrDefault(Directory.Exists) ?? Path.GetDirectoryName(paths.First()));
            return Result.Succeeded;
        }
    }

    /// <summary>Resaves with version parameters the families of a saved modifier job (its latest file).</summary>
    public class ExternalCommandUpdateFamiliesFromModifyForm
    {
        public static Result ZALTEZAExecute(UIApplication uiApp, ref string message, ElementSet elements)
        {
            var jobs = FormSelectItem.FormDataTableForSavedJobsForFormSelectItem(SavedJobsData.GetExistingSavedJobs());
            if (jobs == null || jobs.Rows.Count == 0) return Result.Cancelled;
            var form = new FormSelectItem(new Dictionary<string, System.Data.DataTable> { { Ac.Mui.Localization.GetString("globalCaptionSavedJobs"), jobs } }, jobs.Copy().DefaultView,
                Ac.Mui.Localization.GetString("FormSelectItem"), DataGridViewSelectionMode.FullRowSelect,
                new[] { false, false, false, false, true, true, true, true, true }, new[] { 10, 10, 10, 10, 50, 160, 120, 120, 180 },
                jobs.Columns.Cast<System.Data.DataColumn>().Select(c => c.ColumnName).ToArray());
            if (form.ShowDialog() != DialogResult.OK) return Result.Cancelled;
            var row = RalveDex.Utilities.DgvUtils.GetDataGridViewRows(form.dataGrid).FirstOrDefault(r => (bool)r.Cells[GlobalConstants.ColumnName_Select].Value);
            if (row == null) return Result.Cancelled;
            var latest = SavedJobsData.GetLatestFileofSavedJob((string)row.Cells[GlobalConstants.ColumnName_JobFolder].Value, (string)row.Cells[GlobalConstants.ColumnName_JobName].Value);
            return ExternalCommandUpdateFamiliesFromLibrary.Update(uiApp, Families.OpenFamiliesLibraryFromPath(latest, true));
        }
    }

    /// <summary>Resaves (upgrades) with version parameters every file of the pattern in a folder the user picks, and deletes the backups.</summary>
    public class ExternalCommandUpgradeFamilies
    {
        public static Result ZALTEZAExecute(UIApplication uiApp, ref string message, ElementSet elements, string pattern)
        {
            using (var dialog = new FolderBrowserDialog())
            {
                if (dialog.ShowDialog() != DialogResult.OK) return Result.Cancelled;
                var files = new HashSet<string>(Directory.GetFiles(dialog.SelectedPath, pattern, SearchOption.AllDirectories).Where(f => !CommonFunctions.CommonFunctions.CheckIfFileIsBackupFile(f)));
                if (files.Count == 0) return Result.Cancelled;
                new UpdateFamilyManager(uiApp, files, true, dialog.SelectedPath, pattern);
                return Result.Succeeded;
            }
        }
    }

    /// <summary>Resaves the active family with version parameters.</summary>
    public class ExternalCommandUpdateFamilyWithParameter
    {
        public static Result ZALTEZAExecute(UIApplication uiApp, ref string message, ElementSet elements)
        {
            var document = uiApp.ActiveUIDocument.Document;
            if (!document.IsFamilyDocument || !File.Exists(document.PathName))
            {
                MessageBox.Show(Ac.Mui.Localization.GetString("message002"), ConfigAppDomain.GetComponentDisplayName(), MessageBoxButtons.OK, MessageBoxIcon.Information);
                return Result.Cancelled;
            }
            return new UpdateFamilyManager().UpdateFamily(uiApp, document.PathName, 1, false) ? Result.Succeeded : Result.Failed;
        }
    }

    /// <summary>Exports the active family's view as the picture (PNG beside the family) offered with it for sale.</summary>
    public class ExternalCommandExportImageForSell
    {
        public static Result ZALTEZAExecute(UIApplication uiApp, ref string message, ElementSet elements)
        {
            var document = uiApp.ActiveUIDocument.Document;
            if (!document.IsFamilyDocument || string.IsNullOrEmpty(document.PathName)) return Result.Cancelled;
            using (var image = CommonFunctions.CommonFunctions.ExportImageWithApi(document, 1024))
            {
                if (image == null) return Result.Failed;
                image.Save(Path.ChangeExtension(document.PathName, ".png"), System.Drawing.Imaging.ImageFormat.Png);
            }
            return Result.Succeeded;
        }
    }

    /// <summary>Creates in the active family the subcategories ticked in the subcategory file's list for its category.</summary>
    public class ExternalCommandCreateSubCategory
    {
        public static Result ZALTEZAExecute(UIApplication uiApp, ref string message, ElementSet elements)
        {
            var document = uiApp.ActiveUIDocument.Document;
            if (!document.IsFamilyDocument) return Result.Cancelled;
            var form = new SubCategoryDataForm(uiApp, (BuiltInCategory)document.OwnerFamily.FamilyCategory.Id.IntegerValue) { ReturnOnlySelectedRows = true };
            if (form.ShowDialog() != DialogResult.OK || form.SelectedRowsInformation.Count == 0) return Result.Cancelled;
            using (var transaction = new Transaction(document, Ac.Mui.Localization.GetString("CreateSubCategory")))
            {
                transaction.Start();
                FamilyUtility.CreateSubcategories(document, form.SelectedRowsInformation);
                transaction.Commit();
            }
            return Result.Succeeded;
        }
    }

    /// <summary>Gives every file of the pattern in a folder the user picks the active document's units: each is opened, changed, saved and closed.</summary>
    public class ExternalCommandTransferUnits
    {
        public static Result ZALTEZAExecute(UIApplication uiApp, ref string message, ElementSet elements, string pattern)
        {
            var units = uiApp.ActiveUIDocument?.Document.GetUnits();
            if (units == null) return Result.Cancelled;
            using (var dialog = new FolderBrowserDialog())
            {
                if (dialog.ShowDialog() != DialogResult.OK) return Result.Cancelled;
                var changed = 0;
                foreach (var file in Directory.GetFiles(dialog.SelectedPath, pattern, SearchOption.AllDirectories).Where(f => !CommonFunctions.CommonFunctions.CheckIfFileIsBackupFile(f)))
                {
                    try
                    {
                        var document = uiApp.Application.OpenDocumentFile(file);
                        using (var transaction = new Transaction(document, Ac.Mui.Localization.GetString("CommandTransferUnits")))
                        {
                            transaction.Start();
                            document.SetUnits(units);
                            transaction.Commit();
                        }
                        document.Close(true);
                        changed++;
                    }
                    catch (Exception ex)
                    {
                        LoggingUtilities.WriteToLogFileMessage(ex.Message, file);
                    }
                }
                TaskDialog.Show(ConfigAppDomain.GetComponentDisplayName(), string.Format(Ac.Mui.Localization.GetString("messageUnitsTransferred", "{0} families were given the project's units."), changed));
                return changed > 0 ? Result.Succeeded : Result.Cancelled;
            }
        }
    }

    /// <summary>Purges the active family: the nested family types placed nowhere in it and named by no family type's parameter, then the nested families left without types.</summary>
    public class ExternalCommandPurgeFamily
    {
        public static Result ZALTEZAExecute(UIApplication uiApp, ref string message, ElementSet elements)
        {
            var document = uiApp.ActiveUIDocument.Document;
            if (!document.IsFamilyDocument)
            {
                MessageBox.Show(Ac.Mui.Localization.GetString("message002"), ConfigAppDomain.GetComponentDisplayName(), MessageBoxButtons.OK, MessageBoxIcon.Information);
                return Result.Cancelled;
            }
            var placed = new HashSet<int>(new FilteredElementCollector(document).OfClass(typeof(FamilyInstance)).Select(i => i.GetTypeId().IntegerValue));
            // a type chosen by a family-type parameter of any type is used too
            foreach (FamilyType type in document.FamilyManager.Types)
                foreach (FamilyParameter parameter in document.FamilyManager.Parameters)
                    if (parameter.StorageType == StorageType.ElementId && type.AsElementId(parameter) != null) placed.Add(type.AsElementId(parameter).IntegerValue);
            var removed = 0;
            using (var transaction = new Transaction(document, Ac.Mui.Localization.GetString("PurgeFamily")))
            {
                transaction.Start();
                foreach (var symbol in new FilteredElementCollector(document).OfClass(typeof(FamilySymbol)).Where(s => !placed.Contains(s.Id.IntegerValue)).ToList())
                    removed += document.Delete(symbol.Id).Count;
                foreach (var family in new FilteredElementCollector(document).OfClass(typeof(Family)).Cast<Family>().Where(f => f.Id != document.OwnerFamily.Id && f.GetFamilySymbolIds().Count == 0).ToList())
                    removed += document.Delete(family.Id).Count;
                transaction.Commit();
            }
            TaskDialog.Show(ConfigAppDomain.GetComponentDisplayName(), string.Format(Ac.Mui.Localization.GetString("messagePurged", "{0} unused items were removed."), removed));
            return Result.Succeeded;
        }
    }

    /// <summary>
    /// Writes the active family's type catalog beside it (its name, .txt): a header of its type
    /// parameters with their kinds and units, then a row per type. Numbers stay in internal units
    /// (feet), angles in degrees, materials by name.
    /// </summary>
    public class ExternalCommandExportFamilyToTypeCatalog
    {
        public static Result ZALTEZAExecute(UIApplication uiApp, ref string message, ElementSet elements)
        {
            var document = uiApp.ActiveUIDocument.Document;
            if (!document.IsFamilyDocument || string.IsNullOrEmpty(document.PathName))
            {
                MessageBox.Show(Ac.Mui.Localization.GetString("message002"), ConfigAppDomain.GetComponentDisplayName(), MessageBoxButtons.OK, MessageBoxIcon.Information);
                return Result.Cancelled;
            }
            var manager = document.FamilyManager;
            var parameters = manager.Parameters.Cast<FamilyParameter>().Where(p => !p.IsInstance).ToList();
            var lines = new List<string> { "," + string.Join(",", parameters.Select(p => p.Definition.Name + "##" + CatalogUnits(p.Definition.ParameterType))) };
            foreach (FamilyType type in manager.Types)
                lines.Add(type.Name + "," + string.Join(",", parameters.Select(p => p.Definition.ParameterType == ParameterType.Angle && type.HasValue(p)
                    ? (type.AsDouble(p).Value * 180 / Math.PI).ToString(System.Globalization.CultureInfo.InvariantCulture)
                    : p.Definition.ParameterType == ParameterType.Material && type.HasValue(p) ? document.GetElement(type.AsElementId(p))?.Name ?? ""
                    : GetFamilyParameters.GetParameterValueAsString(document, type, p))));
            File.WriteAllLines(Path.ChangeExtension(document.PathName, ".txt"), lines, System.Text.Encoding.Unicode);
            return Result.Succeeded;
        }

        static string CatalogUnits(ParameterType type)
        {
            switch (type)
            {
                case ParameterType.Length: return "LENGTH##FEET";
                case ParameterType.Area: return "AREA##SQUARE_FEET";
                case ParameterType.Volume: return "VOLUME##CUBIC_FEET";
                case ParameterType.Angle: return "ANGLE##DEGREES";
                default: return "OTHER##";
            }
        }
    }
}
