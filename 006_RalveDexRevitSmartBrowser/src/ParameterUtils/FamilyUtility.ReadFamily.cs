/*
 * Builds a catalogue entry (oFamily) from one family file. AnalizeFamily opens the document or
 * reuses an open one, reads path-derived fields, version, category, host type and each type's
 * parameter values, and optionally writes png and dwfx previews. It does this inside a transaction
 * that is always rolled back, so the file is never changed. UpdateFamily decides whether a stored
 * entry is stale, reads it again through AnalizeFamily and carries over the hand-entered fields.
 * The thumbnail creator is made on the first png request and reused across calls until
 * DisposeThumCreator.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using RalveDex.Revit.Extentions.MEP.Global;
using RalveDex.Revit.SmartBrowser.FailuresHandling;
using RalveDex.Revit.SmartBrowser.LoggerUtilities;
using RalveDex.Revit.SmartBrowser.XMLDataClases;
using RalveDex.Utilities;
using RalveDex.Utilities.AppDomainUtils;

namespace RalveDex.Revit.SmartBrowser.ParameterUtils
{
    /// <summary>
    /// Reads one family file at a time into a catalogue entry, as CollectDataParameters does for a
    /// whole set, for FamilyReader's scan and synchronisation.
    /// </summary>
    public partial class FamilyUtility
    {
        readonly UIApplication _uiApp;
        /// <summary>
        /// Made on the first createPng request and shared by every later call on this instance.
        /// </summary>
        ThumbnailCreator.ThumbnailCreator _thumbnailCreator;

        /// <summary>
        /// Passed on to the logging and preview helpers with each file.
        /// </summary>
        public int Count { get; set; }
        /// <summary>
        /// The folder name where oFolderParentName starts.
        /// </summary>
        public string RootFolder { get; set; }
        public string RootPath { get; set; }
        /// <summary>Folder for the png and dwfx previews; empty keeps them beside the family.</summary>
        public string PngDwfxLocation { get; set; }

        public FamilyUtility(UIApplication uiApp)
        {
            _uiApp = uiApp;
        }

        /// <summary>
        /// The catalogue entry of a family file: folders, version, category, host type, preview and
        /// the parameter values of each type. Null (and failed set) when the file does not open or
        /// read. An already opened document is read in place and left open when keepOpen is set.
        /// </summary>
        public oFamily AnalizeFamily(string filePath, ref bool failed, bool exportDwfx, Document openedDocument, bool keepOpen,
            string pngPath, string dwfxPath, bool createPng, bool readTypesOnly, bool readFamilyParameters)
        {
            // When a document is passed in, it is not opened here, and the catch below never
            // closes it.
            Document familyDocument = openedDocument;
            Transaction transaction = null;
            try
            {
                if (familyDocument == null) familyDocument = _uiApp.Application.OpenDocumentFile(filePath);
                var family = new oFamily { oPath = filePath, oFamilyName = Path.GetFileNameWithoutExtension(filePath), Types = new List<oType>() };
                family.oFolderName = Path.GetFileName(Path.GetDirectoryName(filePath));
                family.oRootFolder = RootPath;
                // For C:\Lib\Doors\Single\a.rfa with RootFolder "Lib", the parent name is
                // "Lib\Doors\Single". Without an exact match, only "Single" is kept.
                var folders = Path.GetDirectoryName(filePath).Split('\\', '/');
                var rootIndex = Array.IndexOf(folders, RootFolder);
                family.oFolderParentName = string.Join(@"\", folders.Skip(rootIndex < 0 ? folders.Length - 1 : rootIndex));
                // Local time as current-culture text; UpdateFamily parses it back.
                family.oDateModified = File.GetLastWriteTime(filePath).ToString();
                family.oCategory = familyDocument.OwnerFamily.FamilyCategory.Name;
                family.oCategoryID = familyDocument.OwnerFamily.FamilyCategory.Id.IntegerValue;
                family.oUnitType = familyDocument.DisplayUnitSystem.ToString();
                family.oHostType = HostTypeManager.GetFamilyHostType(familyDocument, familyDocument.FamilyManager, true).ToString() + Ac.Mui.Localization.GetString("messageBased");

                if (!readTypesOnly)
                {
                    var folder = string.IsNullOrEmpty(PngDwfxLocation) ? Path.GetDirectoryName(filePath) : PngDwfxLocation;
                    // The png name keeps the family's extension: a.rfa gives a.rfa.png.
                    family.oPathPng = string.IsNullOrEmpty(pngPath) ? Path.Combine(folder, Path.GetFileName(filePath) + ".png") : pngPath;
                    string version = string.Empty;
                    var pngCreated = CommonFunctions.CommonFunctions.CreatePngFromOleStorage(filePath, family.oPathPng, false, ref version, false);
                    // A version read from the file is kept only when it starts with "20", such as
                    // "2019". Otherwise the year of the file's last write is used.
                    family.oVersion = !string.IsNullOrEmpty(version) && version.StartsWith("20") ? version : File.GetLastWriteTime(filePath).Year.ToString();
                    if (createPng)
                    {
                        // 128 by 128 pixels, made only once per instance.
                        if (_thumbnailCreator == null) _thumbnailCreator = new ThumbnailCreator.ThumbnailCreator(128, 128);
                        CommonFunctions.CommonFunctions.CreatePngWithThumbnailCreator(_thumbnailCreator, filePath, family.oPathPng, pngCreated, Count);
                    }
                }

                // The transaction wraps the dwfx export and the reading, and is rolled back below
                // so nothing stays in the document.
                transaction = new Transaction(familyDocument);
                var options = transaction.GetFailureHandlingOptions();
                options.SetFailuresPreprocessor(new FailureManager());
                options.SetClearAfterRollback(true);
                transaction.SetFailureHandlingOptions(options);
                transaction.Start(ConfigAppDomain.GetComponentDisplayName());
                if (exportDwfx)
                    CommonFunctions.CommonFunctions.ExportDWFXFileForFamily(family, familyDocument, transaction, filePath, Path.GetFileName(filePath), Path.GetDirectoryName(filePath) + "\\", Count, dwfxPath);

                var types = familyDocument.FamilyManager.Types;
                foreach (FamilyType familyType in types)
                {
                    // As in CollectDataParameters: nameless types are skipped unless the family has only one.
                    if (types.Size > 1 && string.IsNullOrEmpty(familyType.Name.Trim())) continue;
                    // A blank name is kept only when the family has a single type, and that type
                    // takes the family's name.
                    var type = new oType { TypeName = string.IsNullOrEmpty(familyType.Name.Trim()) ? family.oFamilyName : familyType.Name, Parameters = new List<ParameterData>() };
                    foreach (FamilyParameter fp in familyDocument.FamilyManager.Parameters)
                    {
                        // Parameters without a name are skipped.
                        if (string.IsNullOrEmpty(fp.Definition.Name)) continue;
                        var data = new ParameterData(fp.Definition.Name, fp.StorageType, fp.DisplayUnitType, fp.Definition.ParameterType, fp.Definition.ParameterGroup,
                            (fp.Definition as InternalDefinition)?.BuiltInParameter ?? BuiltInParameter.INVALID, fp.Definition.ParameterGroup.ToString(),
                            fp.IsInstance, fp.IsShared, fp.IsShared ? fp.GUID.ToString() : string.Empty, fp.IsReadOnly);
                        // The parameter named GlobalDiffusersParameters.chartReaderConfiguration
                        // is read as empty text.
                        data.ParameterValue = fp.Definition.Name.Trim().Equals(GlobalDiffusersParameters.chartReaderConfiguration) ? string.Empty : GetFamilyParameters.GetParameterValueAsString(familyDocument, familyType, fp);
                        data.ParameterIsDouble = fp.StorageType == StorageType.Double;
                        // Values that AsDouble does not return are stored as 0.
                        data.ParameterApiValue = familyType.AsDouble(fp) ?? 0;
                        data.Formula = fp.Formula ?? string.Empty;
                        data.IsDeterminedByFormula = fp.IsDeterminedByFormula;
                        type.Parameters.Add(data);
                    }
                    family.Types.Add(type);
                }
                // Read only on request; UpdateFamily always asks, which fills entries that have no
                // family parameters yet.
                if (readFamilyParameters)
                {
                    family.FamilyParameters = new List<ParameterData>();
                    foreach (Parameter p in familyDocument.OwnerFamily.Parameters)
                        family.FamilyParameters.Add(new ParameterData(p.Definition.Name, p.AsValueString() ?? string.Empty, false, p.StorageType == StorageType.Double) { IsFamilyParameter = true });
                }
                // Rolling back discards whatever the reading and export changed.
                transaction.RollBack();
                if (!keepOpen) familyDocument.Close(false);
                return family;
            }
            catch (Exception ex)
            {
                // Errors while writing the log are swallowed so the cleanup below still runs.
                failed = true;
                try { LoggingUtilities.WriteToLogFile(ex.Message, filePath, Count); } catch { }
                if (transaction != null && transaction.GetStatus() == TransactionStatus.Started) transaction.RollBack();
                // Only a document opened here is closed; errors while closing are ignored.
                if (familyDocument != null && openedDocument == null) try { familyDocument.Close(false); } catch { }
                return null;
            }
        }

        /// <summary>
        /// Reads a catalogued family again when its file changed since, it has no family
        /// parameters yet, the catalogue is of an older version or thumbnails are to be renewed;
        /// true when the entry was replaced.
        /// </summary>
        public bool UpdateFamily(ref oFamily family, bool exportDwfx, bool isXmlOldVersion, bool updateThumbnails)
        {
            // the stored time is kept to the second
            var changed = !DateTime.TryParse(family.oDateModified, out var stored) || (File.GetLastWriteTime(family.oPath) - stored).Duration() >= TimeSpan.FromSeconds(1);
            // For example, a stored time of 10:00:00 and a file time of 10:00:00.6 differ by less
            // than a second, so the entry counts as unchanged. An unreadable stored time always
            // counts as changed.
            if (!changed && !isXmlOldVersion && !updateThumbnails && family.FamilyParameters != null) return false;
            // The old png is removed so the read below creates it again.
            if (updateThumbnails) InputOutputUtilities.DeleteFile(family.oPathPng);
            bool failed = false;
            // The stored png path is reused, a png is created, family parameters are read and the
            // document is always closed.
            var read = AnalizeFamily(family.oPath, ref failed, exportDwfx, null, false, family.oPathPng, string.Empty, true, false, true);
            // A failed read leaves the stored entry unchanged.
            if (read == null) return false;
            read.XMLVersion = Properties.Resources.XML_Version;
            read.oManufacturer = family.oManufacturer;
            read.oAdditionalDesc = family.oAdditionalDesc;
            read.OmniClassTitle = family.OmniClassTitle;
            // The new entry replaces the caller's reference, keeping the manufacturer, description
            // and OmniClass title from the old one.
            family = read;
            return true;
        }

        /// <summary>Deletes the host's numbered backups of a family file (Name.0001.rfa).</summary>
        public static void DeleteBackupFiles(string familyPath)
        {
            var folder = Path.GetDirectoryName(familyPath);
            // A missing folder means there is nothing to delete.
            if (!Directory.Exists(folder)) return;
            // The pattern "Name.*.rfa" also matches files that are not backups, so each match must
            // pass CheckIfFileIsBackupFile before it is deleted.
            foreach (var file in Directory.GetFiles(folder, Path.GetFileNameWithoutExtension(familyPath) + ".*.rfa"))
                if (CommonFunctions.CommonFunctions.CheckIfFileIsBackupFile(file))
                    InputOutputUtilities.DeleteFile(file);
        }

        public void DisposeThumCreator()
        {
            _thumbnailCreator?.Dispose();
            // Clearing the field lets the next png request create a new thumbnail creator.
            _thumbnailCreator = null;
        }
    }
}
