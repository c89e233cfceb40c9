/*
 * Exercises the family modifier and three commands on family documents held in a sandbox folder.
 * FamilyUtility.OpenAndModifyFamilies takes a Families job of oFamily entries, each pointing by
 * oPath at a held family, and applies its renames, parameter locks and parameter replacements. The
 * tests then read the saved family files or the FamilyManager state. The remaining tests check
 * that purge keeps types named by family type parameters as well as the owner family, that the
 * type catalog writes material names, and that upgrading projects removes only the project
 * backups.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using RalveDex.Revit.SmartBrowser;
using RalveDex.Revit.SmartBrowser.ExternalCommands;
using RalveDex.Revit.SmartBrowser.ModifyManager;
using RalveDex.Revit.SmartBrowser.ParameterUtils;
using RalveDex.Revit.SmartBrowser.XMLDataClases;
using Xunit;

namespace Tests
{
    /// <summary>006's modifier jobs: a renamed family, purge, type catalog materials, project backups, locked and replaced parameters.</summary>
    [Collection("WinForms")]
    public class Part006ModifierJobsTests
    {
        /// <summary>A family file on disk, held by the host, with a type T1 and a length Width.</summary>
        static (UIApplication host, Document doc) Family(Part006Sandbox box, string name, BuiltInCategory category = BuiltInCategory.OST_Doors)
        {
            // The sandbox file starts with the text old, so any other content read later shows
            // what the modifier saved.
            var app = new Autodesk.Revit.ApplicationServices.Application();
            var doc = RevitDocuments.HeldFamily(app, box.File(name, "old"), category, ("T1", 0.9));
            return (new UIApplication(app) { ActiveUIDocument = new UIDocument(doc) }, doc);
        }

        /// <summary>
        /// Wraps one oFamily in the Families job that OpenAndModifyFamilies expects.
        /// </summary>
        static Families Job(oFamily family) => new Families { OFamily = new List<oFamily> { family } };

        [Fact]
        public void ARenamedFamilyIsSavedWithItsChangesUnderTheNewNameOnly()
        {
            using (var box = new Part006Sandbox())
            {
                var (host, doc) = Family(box, "A.rfa");
                // A is renamed to B, with OldFamilyName giving the name it had, and its type T1
                // becomes T1b.
                var family = new oFamily
                {
                    oPath = doc.PathName, oFamilyName = "B", FamilyStatus = new FamilyAndTypeInfo { action = ActionStatus.RenameFamily, OldFamilyName = new List<string> { "A" } },
                    Types = new List<oType> { new oType { TypeName = "T1b", TypeStatus = new FamilyAndTypeInfo { action = ActionStatus.RenameType, OldTypeName = new List<string> { "T1" } }, Parameters = new List<ParameterData>() } },
                };
                // C renamed to X and back again keeps its file
                var c = RevitDocuments.HeldFamily(host.Application, box.File("C.rfa", "old"), BuiltInCategory.OST_Doors, ("T1", 0.9));
                // The new name C equals the file's current name, so the expected result is the
                // same file rewritten in place rather than moved.
                var back = new oFamily
                {
                    oPath = c.PathName, oFamilyName = "C", FamilyStatus = new FamilyAndTypeInfo { action = ActionStatus.RenameFamily, OldFamilyName = new List<string> { "C", "X" } },
                    Types = new List<oType> { new oType { TypeName = "T1c", TypeStatus = new FamilyAndTypeInfo { action = ActionStatus.RenameType, OldTypeName = new List<string> { "T1" } }, Parameters = new List<ParameterData>() } },
                };
                // Both families go through one job; the remaining arguments are null.
                FamilyUtility.OpenAndModifyFamilies(new Families { OFamily = new List<oFamily> { family, back } }, null, host, null, null);
                // A.rfa is gone and B.rfa holds the family name followed by its type names, so the
                // family rename and the type rename were saved together in the new file.
                Assert.False(File.Exists(Path.Combine(box.Folder, "A.rfa")));
                Assert.Equal(new[] { "B", "T1b" }, File.ReadAllLines(Path.Combine(box.Folder, "B.rfa")));
                Assert.Equal(new[] { "C", "T1c" }, File.ReadAllLines(c.PathName));
            }
        }

        [Fact]
        public void PurgeFamilyKeepsTheTypesThatFamilyTypeParametersNameAndTheOwnerFamily()
        {
            using (var box = new Part006Sandbox())
            {
                var message = "";
                var app = new Autodesk.Revit.ApplicationServices.Application();
                // The family document contains a Family named Door of its own.
                var doc = new Document { IsFamilyDocument = true, PathName = box.File("Door.rfa") };
                doc.Add(new Family { Name = "Door" });
                // the host hands out a new object for the owner family each call: the same id, another object
                doc.OwnerFamily = new Document().Add(new Family { Name = "Door" });
                // Panel has two types and no placed instances; P1 is referenced only as the value
                // of a family type parameter.
                var panels = doc.Add(new Family { Name = "Panel" });
                var chosen = doc.Add(new FamilySymbol { Name = "P1", Family = panels });
                doc.Add(new FamilySymbol { Name = "P2", Family = panels });
                using (var t = new Transaction(doc, "make"))
                {
                    t.Start();
                    // A FamilyType parameter whose value for type T1 is the element id of P1.
                    var panel = doc.FamilyManager.AddParameter("Door Panel", BuiltInParameterGroup.INVALID, ParameterType.FamilyType, false);
                    doc.FamilyManager.NewType("T1");
                    doc.FamilyManager.Set(panel, chosen.Id);
                    t.Commit();
                }
                Assert.Equal(Result.Succeeded, ExternalCommandPurgeFamily.ZALTEZAExecute(new UIApplication(app) { ActiveUIDocument = new UIDocument(doc) }, ref message, new ElementSet()));
                // P1 stays because the Door Panel parameter names it, and P2 goes.
                Assert.Equal(new[] { "P1" }, new FilteredElementCollector(doc).OfClass(typeof(FamilySymbol)).Select(e => e.Name));
                // Door stays although nothing places it, because it is the owner family; the
                // object from OwnerFamily differs from the one in the document, so purge has to
                // match it by id. Panel stays because it still has P1.
                Assert.Equal(new[] { "Door", "Panel" }, new FilteredElementCollector(doc).OfClass(typeof(Family)).Select(e => e.Name));
            }
        }

        [Fact]
        public void TheTypeCatalogNamesTheMaterials()
        {
            using (var box = new Part006Sandbox())
            {
                var message = "";
                var (host, doc) = Family(box, "Door.rfa");
                var oak = doc.Add(new Material { Name = "Oak" });
                using (var t = new Transaction(doc, "make"))
                {
                    t.Start();
                    // The Finish material parameter stores Oak's element id.
                    doc.FamilyManager.Set(doc.FamilyManager.AddParameter("Finish", BuiltInParameterGroup.INVALID, ParameterType.Material, false), oak.Id);
                    t.Commit();
                }
                Assert.Equal(Result.Succeeded, ExternalCommandExportFamilyToTypeCatalog.ZALTEZAExecute(host, ref message, new ElementSet()));
                // Row 0 is the header; row 1 gives T1 with its width 0.9 and Finish written as the
                // material's name, Oak, not as its id.
                Assert.Equal("T1,0.9,Oak", File.ReadAllLines(Path.Combine(box.Folder, "Door.txt"))[1]);
            }
        }

        [Fact]
        public void UpgradingProjectsDeletesTheProjectBackupsAndLogsNoFamilyTypes()
        {
            using (var box = Part006Sandbox.PickingItsFolder())
            {
                var message = "";
                var app = new Autodesk.Revit.ApplicationServices.Application();
                // Only P.rvt has a document in app.Files; the two numbered files exist only on
                // disk.
                var project = box.File("P.rvt");
                app.Files[project] = new Document { PathName = project };
                var (backup, familyBackup) = (box.File("P.0001.rvt"), box.File("A.0001.rfa"));
                var host = new UIApplication(app) { ActiveUIDocument = new UIDocument(new Document()) };
                Assert.Equal(Result.Succeeded, ExternalCommandUpgradeFamilies.ZALTEZAExecute(host, ref message, new ElementSet(), "*.rvt"));
                // The project stays, its backup P.0001.rvt is deleted, and the family backup
                // A.0001.rfa is kept because it does not match *.rvt.
                Assert.Equal(new[] { true, false, true }, new[] { project, backup, familyBackup }.Select(File.Exists));
                // A missing log file counts as empty text, so the check also passes when nothing
                // was logged; a project has no family types to report.
                Assert.DoesNotContain("any type", File.Exists(GlobalConstants.logFile) ? File.ReadAllText(GlobalConstants.logFile) : "");
            }
        }

        [Fact]
        public void LockedAndReplacedParametersAreAppliedToTheFamily()
        {
            using (var box = new Part006Sandbox())
            {
                var (host, doc) = Family(box, "M.rfa", BuiltInCategory.OST_Mass);
                var manager = doc.FamilyManager;
                var markDefinition = new ExternalDefinition("Mark", Guid.NewGuid(), ParameterType.Text);
                // Group G of /shared.txt already defines Mark.
                host.Application.SharedParameterFiles["/shared.txt"] = new DefinitionFile { Groups = { new DefinitionGroup { Name = "G", Definitions = { markDefinition } } } };
                using (var t = new Transaction(doc, "make"))
                {
                    t.Start();
                    manager.Set(manager.AddParameter("Mark", BuiltInParameterGroup.INVALID, ParameterType.Text, false), "m1");
                    manager.Set(manager.AddParameter("Note", BuiltInParameterGroup.INVALID, ParameterType.Text, false), "n1");
                    // Code starts as a shared parameter, from an external definition that is not
                    // in /shared.txt.
                    manager.Set(manager.AddParameter(new ExternalDefinition("Code", Guid.NewGuid(), ParameterType.Text), BuiltInParameterGroup.INVALID, false), "c1");
                    t.Commit();
                }
                // Builds a parameter entry with an empty value whose only content for the modifier
                // is its modify state.
                ParameterData Changed(string name, ParamInfoForModifyState state) => new ParameterData(name, "", false, true) { parameterState = state };
                // Four changes on type T1: lock Width and its value, replace Mark with the Mark
                // already in /shared.txt, replace Note with a new shared definition in group New
                // of that file, and turn the shared Code back into a family parameter.
                var family = new oFamily
                {
                    oPath = doc.PathName, oFamilyName = "M",
                    Types = new List<oType> { new oType { TypeName = "T1", Parameters = new List<ParameterData> {
                        Changed("Width", new ParamInfoForModifyState { lockParameter = true, lockParameterValue = true }),
                        Changed("Mark", new ParamInfoForModifyState { replaceParam = true, parameterStatus = ActionStatus.ReplaceWithShared, sharedParametersSettings = new SharedParametersSettings { FromExistingFile = true, SharedParameterFile = "/shared.txt" } }),
                        Changed("Note", new ParamInfoForModifyState { replaceParam = true, parameterStatus = ActionStatus.ReplaceWithShared, sharedParametersSettings = new SharedParametersSettings { SharedParameterFile = "/shared.txt", GroupName = "New" } }),
                        Changed("Code", new ParamInfoForModifyState { replaceParam = true, parameterStatus = ActionStatus.ReplaceWithFamily }) } } },
                };
                FamilyUtility.OpenAndModifyFamilies(Job(family), null, host, null, null);
                // The family has the single type T1, so Single reads its values.
                var type = manager.Types.Cast<FamilyType>().Single();
                Assert.True(manager.IsParameterLocked(manager.get_Parameter("Width")));
                // Mark now carries the GUID of the definition in group G and keeps its value m1.
                Assert.Equal((markDefinition.GUID, "m1"), (manager.get_Parameter("Mark").GUID, type.AsString(manager.get_Parameter("Mark"))));
                // Note had no definition before; reading it back from group New shows the modifier
                // wrote it into the shared file, and its GUID ties the family parameter to it.
                var note = host.Application.SharedParameterFiles["/shared.txt"].Groups["New"].Definitions["Note"];
                Assert.Equal((((ExternalDefinition)note).GUID, "n1"), (manager.get_Parameter("Note").GUID, type.AsString(manager.get_Parameter("Note"))));
                // Code is no longer shared and keeps c1.
                Assert.Equal((false, "c1"), (manager.get_Parameter("Code").IsShared, type.AsString(manager.get_Parameter("Code"))));
            }
        }
    }
}
