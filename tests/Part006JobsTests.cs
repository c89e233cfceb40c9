/*
 * Runs three family jobs end to end against Revit documents the tests build themselves: copying a
 * project's length units into the family files under a folder, purging unused nested types and
 * families, and writing a type catalog beside the family. Each test builds its documents and calls
 * the command's ZALTEZAExecute entry with a host UIApplication. It then checks the documents, the
 * files in the sandbox folder and the last task dialog message. The last test shows that the
 * family-only commands cancel on a project document.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using RalveDex.Revit.SmartBrowser.ExternalCommands;
using Xunit;

namespace Tests
{
    /// <summary>006's family jobs (units, purge, type catalog), each through its command behind the licence check.</summary>
    [Collection("WinForms")]
    public class Part006JobsTests
    {
        /// <summary>
        /// Makes a family document whose PathName is a sandbox file and whose owner family is Self,
        /// and stores it in app.Files under that path so a command working from file paths reaches
        /// this same object.
        /// </summary>
        static Document Family(Part006Sandbox box, Autodesk.Revit.ApplicationServices.Application app, string name)
        {
            var path = box.File(name);
            var doc = new Document { IsFamilyDocument = true, PathName = path, OwnerFamily = new Family { Name = "Self" } };
            app.Files[path] = doc;
            return doc;
        }

        [Fact]
        public void TransferUnitsGivesTheProjectsUnitsToTheFamilyFilesOfThePickedFolder()
        {
            // PickingItsFolder is used because this command works on a folder of files rather than
            // on the active document.
            using (var box = Part006Sandbox.PickingItsFolder())
            {
                var message = "";
                var app = new Autodesk.Revit.ApplicationServices.Application();
                var project = new Document();
                project.GetUnits().SetFormatOptions(UnitType.UT_Length, new FormatOptions(DisplayUnitType.DUT_METERS));
                // A.rfa sits at the top, sub/B.rfa one folder down and A.0001.rfa carries a
                // backup-style number; the expected true, true, false means subfolders are
                // searched and the numbered copy is neither given metres nor saved and closed.
                var families = new[] { Family(box, app, "A.rfa"), Family(box, app, "sub/B.rfa"), Family(box, app, "A.0001.rfa") };
                // A file with no document behind it in app.Files; since the message starts with 2
                // and the sandbox logs no errors, it is neither counted nor reported.
                box.File("unknown.rfa");
                var host = new UIApplication(app) { ActiveUIDocument = new UIDocument(project) };
                Assert.Equal(Result.Succeeded, ExternalCommandTransferUnits.ZALTEZAExecute(host, ref message, new ElementSet(), "*.rfa"));
                Assert.Equal(new[] { true, true, false }, families.Select(f => f.IsClosed && f.GetUnits().GetFormatOptions(UnitType.UT_Length).DisplayUnits == DisplayUnitType.DUT_METERS));
                Assert.StartsWith("2 ", TaskDialog.LastMessage);
                Assert.Empty(box.Errors);
            }
        }

        [Fact]
        public void PurgeFamilyRemovesTheNestedTypesPlacedNowhereAndTheFamiliesLeftWithout()
        {
            using (var box = new Part006Sandbox())
            {
                var message = "";
                var app = new Autodesk.Revit.ApplicationServices.Application();
                var doc = Family(box, app, "A.rfa");
                var (used, unused) = (doc.Add(new Family { Name = "Used" }), doc.Add(new Family { Name = "Unused" }));
                var placed = doc.Add(new FamilySymbol { Name = "S1", Family = used });
                doc.Add(new FamilySymbol { Name = "S2", Family = used });
                doc.Add(new FamilySymbol { Name = "S3", Family = unused });
                // Only S1 is placed, so S2 of Used and S3 of Unused have no instances.
                doc.Add(new FamilyInstance { Symbol = placed });
                var host = new UIApplication(app) { ActiveUIDocument = new UIDocument(doc) };
                Assert.Equal(Result.Succeeded, ExternalCommandPurgeFamily.ZALTEZAExecute(host, ref message, new ElementSet()));
                Assert.Equal(new[] { "S1" }, new FilteredElementCollector(doc).OfClass(typeof(FamilySymbol)).Select(e => e.Name));
                Assert.Equal(new[] { "Used" }, new FilteredElementCollector(doc).OfClass(typeof(Family)).Select(e => e.Name));
                // The count 3 is the elements removed: the types S2 and S3, and the family Unused,
                // which has no types left once S3 goes.
                Assert.StartsWith("3 ", TaskDialog.LastMessage);
            }
        }

        [Fact]
        public void ExportFamilyToTypeCatalogWritesTheTypeParametersOfEachTypeBesideTheFamily()
        {
            using (var box = new Part006Sandbox())
            {
                var message = "";
                var app = new Autodesk.Revit.ApplicationServices.Application();
                var doc = Family(box, app, "Door.rfa");
                using (var t = new Transaction(doc, "make"))
                {
                    t.Start();
                    var manager = doc.FamilyManager;
                    var (width, angle, code) = (manager.AddParameter("Width", BuiltInParameterGroup.INVALID, ParameterType.Length, false),
                        manager.AddParameter("Swing", BuiltInParameterGroup.INVALID, ParameterType.Angle, false), manager.AddParameter("Code", BuiltInParameterGroup.INVALID, ParameterType.Text, false));
                    manager.AddParameter("Mark", BuiltInParameterGroup.INVALID, ParameterType.Text, true);
                    // Each NewType makes that type current, so the three Set calls that follow
                    // write T1's values and then T2's; Mark, added as an instance parameter, is
                    // set for neither.
                    foreach (var (type, value) in new[] { ("T1", 0.5), ("T2", 1.5) }) { manager.NewType(type); manager.Set(width, value); manager.Set(angle, Math.PI / 2); manager.Set(code, type + "c"); }
                    t.Commit();
                }
                var host = new UIApplication(app) { ActiveUIDocument = new UIDocument(doc) };
                Assert.Equal(Result.Succeeded, ExternalCommandExportFamilyToTypeCatalog.ZALTEZAExecute(host, ref message, new ElementSet()));
                // The header opens with an empty cell for the type name and gives each type
                // parameter as name##kind##unit. Width stays 0.5 and 1.5 in feet, Swing's π/2
                // radians is written as 90 degrees, Code has no unit, and the instance parameter
                // Mark is left out. The catalog takes the family's name with .txt in the family's
                // folder.
                Assert.Equal(new[] { ",Width##LENGTH##FEET,Swing##ANGLE##DEGREES,Code##OTHER##", "T1,0.5,90,T1c", "T2,1.5,90,T2c" }, File.ReadAllLines(Path.Combine(box.Folder, "Door.txt")));
            }
        }

        [Fact]
        public void TheFamilyJobsCancelInAProject()
        {
            using (var box = new Part006Sandbox())
            {
                var message = "";
                // The active document is a project with a path in the sandbox, not a family.
                var host = new UIApplication(new Autodesk.Revit.ApplicationServices.Application()) { ActiveUIDocument = new UIDocument(new Document { PathName = Path.Combine(box.Folder, "P.rvt") }) };
                Assert.Equal(Result.Cancelled, ExternalCommandExportFamilyToTypeCatalog.ZALTEZAExecute(host, ref message, new ElementSet()));
                Assert.Equal(Result.Cancelled, ExternalCommandPurgeFamily.ZALTEZAExecute(host, ref message, new ElementSet()));
                // Neither command writes anything into the folder when it cancels.
                Assert.Empty(Directory.GetFiles(box.Folder));
                Assert.Equal(2, box.Closed.Count);
            }
        }
    }
}
