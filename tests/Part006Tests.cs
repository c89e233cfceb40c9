/*
 * Exercises the family browser's library code. It covers writing and reading the family catalogue
 * XML, syncing it with .rfa files on disk, saved jobs and their backups, search, parameters common
 * to types, the sub-category CSV, formula and backup-name checks, and the family reader run
 * against a Revit family document built in memory. Family and Library build catalogue objects
 * without touching disk. Most tests keep their files in a Part006Sandbox, whose folder is removed
 * on dispose and is also handed to ConfigAppDomain as the application data folder.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using RalveDex.Revit.SmartBrowser;
using RalveDex.Revit.SmartBrowser.CommonFunctions;
using RalveDex.Revit.SmartBrowser.ParameterUtils;
using RalveDex.Revit.SmartBrowser.Search;
using RalveDex.Revit.SmartBrowser.SubCategoryManager;
using RalveDex.Revit.SmartBrowser.XMLDataClases;
using RalveDex.Utilities.AppDomainUtils;
using Xunit;

namespace Tests
{
    [Collection("WinForms")]
    public class Part006Tests
    {
        /// <summary>
        /// Triples are grouped by type name, so ("T1","W","1"),("T2","W","2") give two types with
        /// one W parameter each. The fourth ParameterData argument is whether the value parses as a
        /// double ("0.9" gives true). oDateModified is the file's write time as text when the file
        /// exists, else "", and the sync test below compares against it.
        /// </summary>
        static oFamily Family(string path, string name, string version, params (string type, string param, string value)[] types) => new oFamily
        {
            oPath = path, oFamilyName = name, oVersion = version, oRootFolder = Path.GetDirectoryName(path), oDateModified = File.Exists(path) ? File.GetLastWriteTime(path).ToString() : "",
            oPathPng = path + ".png", FamilyParameters = new List<ParameterData>(),
            Types = types.GroupBy(t => t.type).Select(g => new oType { TypeName = g.Key, Parameters = g.Select(t => new ParameterData(t.param, t.value, false, double.TryParse(t.value, out _))).ToList() }).ToList(),
        };

        /// <summary>
        /// The test below expects CheckIfXmlIsOldVersion to be false for this header, so version
        /// "2.0" counts as current.
        /// </summary>
        static Families Library(params oFamily[] families) => new Families { XmlInformation = new XMLInformation { Version = "2.0", CompanyName = "Co" }, OFamily = families.ToList() };

        /// <summary>
        /// Writes a two-family catalogue and reads it back. It then spoils one value so the regular
        /// read fails, and expects the fallback to still return the other family and the header.
        /// </summary>
        [Fact]
        public void LibraryXmlIsWrittenAndReadBackWithTheXDocumentFallbackForABrokenFile()
        {
            using (var box = new Part006Sandbox())
            {
                var path = Path.Combine(box.Folder, "lib.xml");
                // A has two types and B none; both keep the default category id that the edit
                // below searches for.
                ApplicationData.SerializeXmlWithPath(Library(Family("/l/A.rfa", "A", "2019", ("T1", "W", "1"), ("T2", "W", "2")), Family("/l/B.rfa", "B", "2020")), path);
                var read = Families.OpenFamiliesLibraryFromPath(path);
                Assert.Equal(new[] { "A", "B" }, read.OFamily.Select(f => f.oFamilyName));
                Assert.Equal(new[] { "T1", "T2" }, read.OFamily[0].Types.Select(t => t.TypeName));
                Assert.Equal("Co", read.XmlInformation.CompanyName);
                Assert.False(CommonFunctions.CheckIfXmlIsOldVersion(read.XmlInformation));

                // one family the serializer cannot read: the others still come through the fallback
                var text = File.ReadAllText(path);
                // The first "-1" category element belongs to A, which is written before B. Putting
                // "x" there gives a value that is not a number, and the assertions expect that to
                // drop A alone.
                var first = text.IndexOf("<oCategoryID>-1</oCategoryID>");
                File.WriteAllText(path, text.Substring(0, first) + "<oCategoryID>x</oCategoryID>" + text.Substring(first + "<oCategoryID>-1</oCategoryID>".Length));
                read = Families.OpenFamiliesLibraryFromPath(path);
                Assert.Equal(new[] { "B" }, read.OFamily.Select(f => f.oFamilyName));
                Assert.Equal("Co", read.XmlInformation.CompanyName);
                // A file that does not exist gives null rather than an exception.
                Assert.Null(Families.OpenFamiliesLibraryFromPath(Path.Combine(box.Folder, "none.xml")));
            }
        }

        /// <summary>
        /// Compares a catalogue with the lib folder. It expects one new file and one missing file,
        /// and a changed file only after A's write time moves.
        /// </summary>
        [Fact]
        public void SyncChecksFindNewRemovedAndChangedFamilies()
        {
            using (var box = new Part006Sandbox())
            {
                // New.0001.rfa has the backup-name form and archive/Old.rfa lies in a subfolder.
                // The collection checked at the end expects neither of them, only A.rfa and
                // New.rfa.
                var a = box.File("lib/A.rfa");
                box.File("lib/New.rfa");
                box.File("lib/New.0001.rfa");
                box.File("lib/archive/Old.rfa");
                // Gone.rfa is never created, so it must count as missing. New.rfa is not in the
                // catalogue, so it must count as added.
                var families = Library(Family(a, "A", "2019", ("T", "W", "1")), Family(Path.Combine(box.Folder, "lib", "Gone.rfa"), "Gone", "2019"));
                // Every family gets lib as its root folder, so the sync scans only that folder for
                // new files.
                families.OFamily.ForEach(f => f.oRootFolder = Path.Combine(box.Folder, "lib"));
                string last = null;
                bool update = false, add = false, missing = false;
                // The flags are ref outputs that start false; the call sets the ones it finds.
                Families.GetRootFoldersAndCheckForSynchronization(families, ref last, ref update, ref add, ref missing);
                Assert.True(add);
                Assert.True(missing);
                // A's stored date is its own current write time, taken when Family was called, so
                // nothing counts as changed yet.
                Assert.False(update);
                Assert.True(families.ContainsFamilyFile(a));
                // Both families share one root folder, so it is listed once.
                Assert.Equal(new[] { Path.Combine(box.Folder, "lib") }, families.GetPngDwfPaths());
                // The result is keyed by family path, then by type name, and each entry holds that
                // type's parameter list.
                Assert.Equal("W", Families.GetFamilyTypesParameterInfoForModify(families)[a]["T"][0].ParameterName);

                // A write time three days back no longer matches the stored date text, which is
                // what turns update on.
                File.SetLastWriteTime(a, DateTime.Now.AddDays(-3));
                Families.CheckFamiliesForSynchronization(families, ref update, ref missing);
                Assert.True(update);

                var paths = new HashSet<string>();
                var rootFolder = "";
                // Both arguments are ref; the call is expected to return true when it finds files
                // under the path.
                Assert.True(CommonFunctions.CollectRfaFilePathsFromRootPath(Path.Combine(box.Folder, "lib"), ref paths, ref rootFolder));
                Assert.Equal(new[] { "A.rfa", "New.rfa" }, paths.Select(Path.GetFileName).OrderBy(p => p));
            }
        }

        /// <summary>
        /// A saved job is registered, then its backups are listed. The newest file is expected to
        /// win over the job file, and deleting the job empties its folder.
        /// </summary>
        [Fact]
        public void SavedJobIsListedItsLatestBackupFoundAndDeleted()
        {
            using (var box = new Part006Sandbox())
            {
                var job = box.File("jobs/J1/J1.xml", "<x/>");
                var folder = Path.GetDirectoryName(job);
                SavedJobsData.SaveJobs("J1", job, "/lib/orig.xml");
                Assert.Equal("J1", SavedJobsData.GetExistingSavedJobs().SavedJobs.Single().JobName);
                // With no backups yet, the job's own J1.xml is its latest file.
                Assert.Equal(job, SavedJobsData.GetLatestFileofSavedJob(folder, "J1"));

                var older = box.File("jobs/J1/2020-01-01-10-00-00.xml");
                var latest = box.File("jobs/J1/2020-01-02-10-00-00.xml");
                // The older backup is older both by name and by write time, so the newer one is
                // expected whichever of the two the lookup uses.
                File.SetLastWriteTime(older, DateTime.Now.AddHours(-2));
                Assert.Equal(2, SavedJobsData.GetAllBackUpFiles(folder).Count);
                Assert.Equal(latest, SavedJobsData.GetLatestFileofSavedJob(folder, "J1"));

                // Afterwards the folder must hold no file at all, the job file included.
                SavedJobsData.DeleteAllFilesofSavedJob(folder, "J1");
                Assert.Empty(Directory.GetFiles(folder));
            }
        }

        /// <summary>
        /// Runs one query per search type and condition against two families with three types.
        /// </summary>
        [Fact]
        public void SearchMatchesEachConditionKind()
        {
            // A factory, so each query gets a fresh list: results carry trimmed Types lists, and
            // no query should see what an earlier one returned or changed.
            Func<List<oFamily>> lib = () => new List<oFamily>
            {
                Family("/l/Door.rfa", "Door", "2019", ("D900", "Width", "0.9"), ("D1200", "Width", "1.2")),
                Family("/l/Window.rfa", "Window", "2020", ("W600", "Height", "0.6")),
            };
            List<oFamily> Find(string type, string text, string condition, string and = null, string andCondition = null) =>
                new SearchManager(lib(), new SearchRequestManager { SearchType = type, SearchText = text, SearchCondition = condition, SearchTextAnd = and, SearchConditionAnd = andCondition }).Search();

            // "win" against "Window" expects a begins-with match that ignores case.
            Assert.Equal("Window", Find(GlobalConstants.FamilyName, "win", GlobalConstants.beginsWith).Single().oFamilyName);
            Assert.Equal(new[] { "D1200" }, Find(GlobalConstants.FamilyType, "12", GlobalConstants.contains).Single().Types.Select(t => t.TypeName));
            // Parameter Width combined with "greater than 1" keeps only D1200 (1.2), dropping D900
            // (0.9), and the family is returned with just that type.
            Assert.Equal(new[] { "D1200" }, Find(GlobalConstants.ParameterName, "Width", GlobalConstants.equals, "1", GlobalConstants.isGreaterThan).Single().Types.Select(t => t.TypeName));
            // Without the second condition, both Door types that have Width stay.
            Assert.Equal(2, Find(GlobalConstants.ParameterName, "Width", GlobalConstants.equals).Single().Types.Count);
            Assert.Equal("Door", Find(GlobalConstants.VersionValue, "2019", GlobalConstants.equals).Single().oFamilyName);
            // No match gives null, not an empty list.
            Assert.Null(Find(GlobalConstants.FamilyName, "Stair", GlobalConstants.equals));
        }

        /// <summary>
        /// Expects a parameter to count as common only when every type has it, including a type
        /// whose parameter list was never set.
        /// </summary>
        [Fact]
        public void ParametersCommonToAllTypesLeaveOutOneThatATypeWithoutParametersLacks()
        {
            var types = new List<oType>
            {
                new oType { TypeName = "D900", Parameters = new List<ParameterData> { new ParameterData("Width", "0.9", false, true) } },
                new oType { TypeName = "D1200" },
            };
            // D1200 has no parameter list, so Width is not common to all types.
            Assert.Empty(oType.GetAllParametersFromFamilyTypes(types, true));

            types[1].Parameters = new List<ParameterData> { new ParameterData("Width", "1.2", false, true) };
            // Once D1200 also has Width, it is the single common parameter.
            Assert.Equal(new[] { "Width" }, oType.GetAllParametersFromFamilyTypes(types, true).Select(p => p.ParameterName));
        }

        /// <summary>
        /// Reads a sub-category CSV into a table, edits one cell and saves a copy. It expects the
        /// same header and rows back, and rejects a header or row with too few columns.
        /// </summary>
        [Fact]
        public void SubCategoryCsvRoundTripsAndAWrongHeaderIsRefused()
        {
            using (var box = new Part006Sandbox())
            {
                // Each header cell is a column name, "##" and a code; the saved copy must repeat
                // this header exactly.
                var header = "Category##c,SubCategory##s,LineWeight##w,LineWeightCut##x,LineColor##l,Material##m,Selected##e";
                var path = box.File("sub.csv", header + "\nDoors,Frame,1,2,Red,Wood,1\nDoors,Panel,3,4,Blue,Glass,0\n");
                var data = new SubCategoryData(null, path);
                Assert.True(data.goodFormat);
                DataTable table = data.ToDataTable();
                // The Selected column's "1" comes back as a bool true in the table.
                Assert.Equal(true, table.Rows[0][GlobalConstants.txtSelected]);
                table.Rows[1][GlobalConstants.txtMaterial] = "Steel";
                var copy = Path.Combine(box.Folder, "copy.csv");
                data.SaveToFile(table, copy);
                // Only the edited Material cell differs, and the saved Selected values return as 1
                // and 0.
                Assert.Equal(new[] { header, "Doors,Frame,1,2,Red,Wood,1", "Doors,Panel,3,4,Blue,Steel,0" }, File.ReadAllLines(copy));

                // A header with only two of the seven columns is refused.
                Assert.False(new SubCategoryData(null, box.File("bad.csv", "Category##c,SubCategory##s\n")).goodFormat);
                // A full header with a two-field row is refused as well.
                Assert.False(new SubCategoryData(null, box.File("short.csv", header + "\nDoors,Frame\n")).goodFormat);
            }
        }

        /// <summary>
        /// A formula string must be quoted, with inner quotes backslash-escaped.
        /// </summary>
        [Fact]
        public void FormulaValidationAndBackupFileNames()
        {
            // "ab\"c" passes: the inner quote is escaped and the last quote closes the string.
            Assert.True(CommonFunctions.ValidateFormula("\"ab\\\"c\""));
            // An unescaped quote before the end fails.
            Assert.False(CommonFunctions.ValidateFormula("\"ab\"c\""));
            // "ab\" fails because its only closing quote is escaped, which leaves the string
            // unterminated.
            Assert.False(CommonFunctions.ValidateFormula("\"ab\\\""));
            Assert.False(CommonFunctions.ValidateFormula("\""));
            // A name ending in a dot, four digits and .rfa counts as a backup; "v2" in that place
            // does not.
            Assert.True(CommonFunctions.CheckIfFileIsBackupFile("Door.0003.rfa"));
            Assert.False(CommonFunctions.CheckIfFileIsBackupFile("Door.v2.rfa"));
        }

        /// <summary>
        /// Builds a family document with one Width length parameter and two types. The category is
        /// built with the name "Doors", and the reader test expects that name in the catalogue.
        /// </summary>
        static Document FamilyDocument(string typeA, string typeB)
        {
            var doc = new Document { IsFamilyDocument = true, OwnerFamily = new Family { FamilyCategory = new Category(BuiltInCategory.OST_Walls, "Doors") } };
            using (var t = new Transaction(doc, "make"))
            {
                t.Start();
                var fm = doc.FamilyManager;
                var width = fm.AddParameter("Width", BuiltInParameterGroup.INVALID, ParameterType.Length, false);
                // NewType makes the new type current and Set then writes Width for it, so typeA
                // gets 0.9 and typeB gets 1.2; both calls need the open transaction.
                foreach (var (name, value) in new[] { (typeA, 0.9), (typeB, 1.2) }) { fm.NewType(name); fm.Set(width, value); }
                t.Commit();
            }
            return doc;
        }

        /// <summary>
        /// Scans two .rfa paths into an empty catalogue, then syncs after deleting one, and expects
        /// the catalogue to follow the files.
        /// </summary>
        [Fact]
        public void FamilyReaderScansNewFamiliesIntoTheCatalogueAndDropsRemovedOnes()
        {
            using (var box = new Part006Sandbox())
            {
                var app = new Autodesk.Revit.ApplicationServices.Application();
                var door = box.File("lib/Door.rfa");
                var broken = box.File("lib/Broken.rfa");
                // Only Door.rfa is given a document, so Broken.rfa cannot be opened; ReadFamilies
                // is still expected to succeed and to list Door alone.
                app.Files[door] = FamilyDocument("D900", "D1200");
                var xml = Path.Combine(box.Folder, "lib.xml");
                ApplicationData.SerializeXmlWithPath(Library(), xml);

                // The reader writes into the catalogue at xml, which therefore must exist first;
                // that is why an empty Library was serialized there.
                var reader = new FamilyReader(new UIApplication(app), xml, new HashSet<string> { door, broken }, "lib", Path.Combine(box.Folder, "lib"), false, "");
                Assert.True(reader.ReadFamilies());
                var family = Families.OpenFamiliesLibraryFromPath(xml).OFamily.Single();
                Assert.Equal("Door", family.oFamilyName);
                Assert.Equal("Doors", family.oCategory);
                Assert.Equal(new[] { "D900", "D1200" }, family.Types.Select(t => t.TypeName));
                Assert.Equal("1.2", family.Types[1].Parameters.Single(p => p.ParameterName == "Width").ParameterValue);

                File.Delete(door);
                var terminated = false;
                // The second reader gets no paths; the sync alone must notice that Door.rfa is
                // gone and drop it from the catalogue.
                Assert.True(new FamilyReader(new UIApplication(app), xml, null, "", "", false, "").SynchriniseFamilies(ref terminated, false, false, true, false));
                Assert.Empty(Families.OpenFamiliesLibraryFromPath(xml).OFamily);
            }
        }
    }
}
