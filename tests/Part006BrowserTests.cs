/*
 * Drives the family browser, the general configuration form, the shared-parameter form, the sale
 * picture and the library sync through their command entry points, then checks the effect on
 * in-memory project and family documents. Each test builds a Part006Sandbox whose queued steps
 * script the forms as they appear. A test writes a library XML and makes it current through the
 * load-configuration file, runs the command, and asserts on the documents, the values captured
 * inside the scripts, and the sandbox's Errors and Closed lists. The static helpers build held
 * families, library entries, item activation and searches that the tests share.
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
using RalveDex.Revit.SmartBrowser.Forms;
using RalveDex.Revit.SmartBrowser.ModifyManager;
using RalveDex.Revit.SmartBrowser.ParameterUtils;
using RalveDex.Revit.SmartBrowser.SharedParameterCreationManager;
using RalveDex.Revit.SmartBrowser.XMLDataClases;
using RalveDex.Utilities.AppDomainUtils;
using Xunit;

namespace Tests
{
    /// <summary>006's family browser search and placement, configuration, shared-parameter values, sale picture and library sync, from the commands as the dispatcher calls them.</summary>
    [Collection("WinForms")]
    public class Part006BrowserTests
    {
        /// <summary>A family document (Doors, a Width per type) held by the host at a file in the sandbox.</summary>
        static Document HeldFamily(Part006Sandbox box, Autodesk.Revit.ApplicationServices.Application app, string name, params string[] types) =>
            RevitDocuments.HeldFamily(app, box.File(name + ".rfa"), BuiltInCategory.OST_Doors, types.Select(t => (t, 1.0)).ToArray());

        /// <summary>A project open in the host's session.</summary>
        static Document Project(Autodesk.Revit.ApplicationServices.Application app)
        {
            // Registering an empty Document under this path in app.Files is what lets
            // OpenDocumentFile on the next line find and open it.
            app.Files["/project.rvt"] = new Document();
            return app.OpenDocumentFile("/project.rvt");
        }

        /// <summary>
        /// Builds a library entry whose family name is the file name without its extension, in
        /// category Doors, with one type per name given. Each type carries a single Width parameter
        /// whose value is "1", which is why the grid and the tree levels in the tests show only
        /// Width and "1".
        /// </summary>
        static oFamily Entry(string path, params string[] types) => new oFamily
        {
            oPath = path, oFamilyName = Path.GetFileNameWithoutExtension(path), oCategory = "Doors", oPathPng = "", FamilyParameters = new List<ParameterData>(),
            Types = types.Select(t => new oType { TypeName = t, Parameters = new List<ParameterData> { new ParameterData("Width", "1", false, true) } }).ToList(),
        };

        /// <summary>The library of the entries, made the current one.</summary>
        static string CurrentLibrary(Part006Sandbox box, params oFamily[] entries)
        {
            // The library sits in the sandbox folder, so Dispose deletes it with everything else.
            var library = Path.Combine(box.Folder, "lib.xml");
            // The XML_Version resource value is written into XmlInformation next to the entries,
            // which are stored in the order given.
            ApplicationData.SerializeXmlWithPath(new Families { XmlInformation = new XMLInformation { Version = RalveDex.Revit.SmartBrowser.Properties.Resources.XML_Version }, OFamily = entries.ToList() }, library);
            // Writing XMLDataLoadConfiguration.xml into the application data folder, which the
            // sandbox constructor points at its own folder, makes this library both the selected
            // Path and the only entry in Paths.
            ApplicationData.SerializeXml(new DataLoadConfigurationFields { Path = library, Paths = { library } }, "XMLDataLoadConfiguration.xml", "RalveDex", "SmartBrowser");
            return library;
        }

        /// <summary>
        /// Acts like a double-click on a listed family. It selects the one item with that text, and
        /// Single throws if there is none or more than one.
        /// </summary>
        static void Activate(ListView list, string name)
        {
            list.Items.Cast<ListViewItem>().Single(i => i.Text == name).Selected = true;
            // ListView has no public way to raise ItemActivate, so the protected OnItemActivate is
            // invoked through reflection.
            typeof(ListView).GetMethod("OnItemActivate", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(list, new object[] { EventArgs.Empty });
        }

        /// <summary>Searches by family name (contains); the names listed.</summary>
        static string[] Search(FormFamilyBrowser f, string text)
        {
            // Both combo indexes are set back to 0 before every search, so repeated calls search
            // the same way whatever an earlier step chose.
            f.comboBoxSearchType.SelectedIndex = 0;
            f.comboBoxFilterTerm.SelectedIndex = 0;
            f.textBoxSearch.Text = text;
            // PerformClick raises the Click handler on this thread, and the list is read straight
            // afterwards.
            f.buttonSearch.PerformClick();
            return f.listViewFiles.Items.Cast<ListViewItem>().Select(i => i.Text).ToArray();
        }

        [Fact]
        public void BrowserSearchesAndPlacesTheTypeChosen()
        {
            // Results are collected inside the form script and asserted only after the command
            // returns. An assertion thrown inside a step would be caught into box.Errors instead
            // of failing the test.
            var found = new List<string[]>();
            using (var box = new Part006Sandbox((typeof(FormFamilyBrowser), form =>
            {
                var browser = (FormFamilyBrowser)form;
                // found[0] must be exactly Gong, so "go" matches "Gong" whatever the case, while
                // "A" and "Door" are left out. "zzz" must list nothing.
                found.Add(Search(browser, "go"));
                found.Add(Search(browser, "zzz"));
                // Searching "A" narrows the list so that the single item named A can be selected.
                // Its type combo then offers A-900 and A-1200.
                Search(browser, "A");
                browser.listViewFiles.Items.Cast<ListViewItem>().Single(i => i.Text == "A").Selected = true;
                // Choosing A-1200 instead of the first type lets the name of the placed symbol
                // show that the choice was used.
                browser.comboBoxType.SelectedItem = "A-1200";
                // found[2] is the parameter grid of the chosen type: one row, Width.
                found.Add(browser.dataGridViewParameters.Rows.Cast<DataGridViewRow>().Select(r => (string)r.Cells["tdParameterName"].Value).ToArray());
                browser.buttonPlace.PerformClick();
            })))
            {
                var message = "";
                var app = new Autodesk.Revit.ApplicationServices.Application();
                // Only A is a real family document. Gong.rfa and Door.rfa are empty files written
                // by box.File, so they can be listed and searched but never placed.
                var a = HeldFamily(box, app, "A", "A-900", "A-1200");
                CurrentLibrary(box, Entry(a.PathName, "A-900", "A-1200"), Entry(box.File("Gong.rfa"), "G1"), Entry(box.File("Door.rfa"), "D1"));
                var project = Project(app);
                var host = new UIApplication(app) { ActiveUIDocument = new UIDocument(project) };

                // The call blocks while the browser is shown modally. The sandbox timer scripts
                // the form during that time, and the assertions read its captures after it closes.
                Assert.Equal(Result.Succeeded, new ExternalCommandFamilyBrowser().ZALTEZAExecute(host, ref message, new ElementSet()));
                Assert.Equal(new[] { "Gong" }, found[0]);
                Assert.Empty(found[1]);
                Assert.Equal(new[] { "Width" }, found[2]);
                // Single shows that placing loaded only the chosen type into the project.
                // Activating the family in the next test loads both types.
                var symbol = new FilteredElementCollector(project).OfClass(typeof(FamilySymbol)).Cast<FamilySymbol>().Single();
                Assert.Equal(("A", "A-1200"), (symbol.Family.Name, symbol.Name));
                Assert.Same(symbol, host.ActiveUIDocument.PostedPlacement);
                Assert.Empty(box.Errors);
            }
        }

        [Fact]
        public void AFamilyLoadsWithItsTypesOnceOnly()
        {
            using (var box = new Part006Sandbox(
                (typeof(FormFamilyBrowser), form =>
                {
                    var browser = (FormFamilyBrowser)form;
                    Search(browser, "A");
                    // Activating A twice must load it only once: the project still holds a single
                    // Family, with its two types in file order.
                    Activate(browser.listViewFiles, "A");
                    Activate(browser.listViewFiles, "A");
                    form.Close();
                })))
            {
                var message = "";
                var app = new Autodesk.Revit.ApplicationServices.Application();
                var a = HeldFamily(box, app, "A", "A-900", "A-1200");
                CurrentLibrary(box, Entry(a.PathName, "A-900", "A-1200"));
                var project = Project(app);
                var host = new UIApplication(app) { ActiveUIDocument = new UIDocument(project) };

                Assert.Equal(Result.Succeeded, new ExternalCommandFamilyBrowser().ZALTEZAExecute(host, ref message, new ElementSet()));
                Assert.Single(new FilteredElementCollector(project).OfClass(typeof(Family)));
                Assert.Equal(new[] { "A-900", "A-1200" }, new FilteredElementCollector(project).OfClass(typeof(FamilySymbol)).Select(s => s.Name));
                // Loading the same file directly inside a transaction returns false, so the host
                // already treats the family as loaded.
                using (var t = new Transaction(project, "again"))
                {
                    t.Start();
                    Assert.False(project.LoadFamily(a.PathName));
                    t.Commit();
                }
                Assert.Empty(box.Errors);
            }
        }

        [Fact]
        public void GeneralConfigurationOffersTheLibrarysTypeParameters()
        {
            // Both arrays are filled inside the form scripts. They stay null if a form never
            // appears, and then the later asserts fail.
            string[] offered = null;
            string[] levels = null;
            using (var box = new Part006Sandbox((typeof(GeneralConfigurationForm), form =>
            {
                var list = ((GeneralConfigurationForm)form).listViewFields;
                offered = list.Items.Cast<ListViewItem>().Select(i => i.Text).ToArray();
                // Only Width is left checked, so the browser tree is grouped by that one field.
                foreach (ListViewItem item in list.Items) item.Checked = item.Text == "Width";
                ((Button)form.AcceptButton).PerformClick();
            }), (typeof(FormFamilyBrowser), form =>
            {
                // The children of the first tree node are the grouping values. The one library
                // entry has Width "1", so exactly one child is expected.
                levels = ((FormFamilyBrowser)form).treeViewFamilies.Nodes[0].Nodes.Cast<TreeNode>().Select(n => n.Text).ToArray();
                form.Close();
            })))
            {
                try
                {
                    var message = "";
                    var app = new Autodesk.Revit.ApplicationServices.Application();
                    var a = HeldFamily(box, app, "A", "A-900");
                    CurrentLibrary(box, Entry(a.PathName, "A-900"));
                    var host = new UIApplication(app) { ActiveUIDocument = new UIDocument(Project(app)) };
                    Assert.Equal(Result.Succeeded, ExternalCommandGeneralConfiguration.ZALTEZAExecute(host, ref message, new ElementSet()));
                    // The form must offer exactly seven fields for this one-entry library.
                    Assert.Equal(7, offered.Length);
                    Assert.Equal(Result.Succeeded, new ExternalCommandFamilyBrowser().ZALTEZAExecute(host, ref message, new ElementSet()));
                    Assert.Equal(new[] { "1" }, levels);
                    Assert.Empty(box.Errors);
                }
                finally
                {
                    // Restoring the defaults in finally undoes the Width-only choice even when an
                    // assert fails, so later tests start from the default tree levels.
                    TreeViewFamiliesConfigurationManager.InitDefaultConfiguration();
                }
            }
        }

        [Fact]
        public void SharedParameterValuesAreTakenInTheShownUnitsAndNonNumbersRefused()
        {
            // fill builds a script that ticks the first shared parameter, enters the value and
            // presses OK. When cancel is set it also presses Cancel, because a refused value
            // leaves the form open.
            Action<Form> fill(string value, bool cancel) => form =>
            {
                var grid = ((SharedParameterCreationManagerForm)form).bidBrowser.dataGridView;
                grid.Rows[0].Cells["Select"].Value = true;
                grid.Rows[0].Cells["ParameterValue"].Value = value;
                ((Button)form.AcceptButton).PerformClick();
                if (cancel) ((Button)form.CancelButton).PerformClick();
            };
            // The steps are consumed in order: the first run gets "wide" and is cancelled, and the
            // second gets "250" and is accepted.
            using (var box = new Part006Sandbox((typeof(SharedParameterCreationManagerForm), fill("wide", true)), (typeof(SharedParameterCreationManagerForm), fill("250", false))))
            {
                var message = "";
                var app = new Autodesk.Revit.ApplicationServices.Application();
                var doc = HeldFamily(box, app, "A", "A-900");
                var host = new UIApplication(app) { ActiveUIDocument = new UIDocument(doc) };
                // Depth is defined as a Length, so the value typed in the form is read in the
                // displayed length units.
                app.SharedParameterFiles["/shared.txt"] = new DefinitionFile { Groups = { new DefinitionGroup { Name = "G", Definitions = { new ExternalDefinition("Depth", Guid.NewGuid(), ParameterType.Length) } } } };
                app.SharedParametersFilename = "/shared.txt";

                // The refused run creates nothing, and exactly one window is closed by the sandbox
                // while it runs.
                Assert.Equal(Result.Cancelled, ExternalCommandCreateSharedParameters.ZALTEZAExecute(host, ref message, new ElementSet()));
                Assert.Null(doc.FamilyManager.get_Parameter("Depth"));
                Assert.Single(box.Closed);
                Assert.Equal(Result.Succeeded, ExternalCommandCreateSharedParameters.ZALTEZAExecute(host, ref message, new ElementSet()));
                // 250 entered in millimetres is stored in feet: 250 / 304.8 ≈ 0.8202, compared to
                // nine decimal places.
                Assert.Equal(250 / 304.8, doc.FamilyManager.CurrentType.AsDouble(doc.FamilyManager.get_Parameter("Depth")).Value, 9);
                Assert.Empty(box.Errors);
            }
        }

        [Fact]
        public void ExportImageForSaleSavesThePictureBesideTheFamily()
        {
            using (var box = new Part006Sandbox())
            {
                var message = "";
                var app = new Autodesk.Revit.ApplicationServices.Application();
                var doc = HeldFamily(box, app, "A", "A-900");
                // The command writes a PNG next to the family by swapping the .rfa extension for
                // .png. It must be 128 pixels wide.
                Assert.Equal(Result.Succeeded, ExternalCommandExportImageForSell.ZALTEZAExecute(new UIApplication(app) { ActiveUIDocument = new UIDocument(doc) }, ref message, new ElementSet()));
                // The image is disposed at once, which releases the file before the sandbox
                // deletes its folder.
                using (var image = System.Drawing.Image.FromFile(Path.ChangeExtension(doc.PathName, ".png")))
                    Assert.Equal(128, image.Width);
            }
        }

        [Fact]
        public void SyncDropsDeletedFamiliesAndRereadsOnesChangedLaterTheSameDay()
        {
            using (var box = new Part006Sandbox())
            {
                var app = new Autodesk.Revit.ApplicationServices.Application();
                var door = HeldFamily(box, app, "Door", "D900", "D1200").PathName;
                // The same time is written as the door file's last-write time and as the entry's
                // oDateModified, so the first sync sees the door as unchanged.
                var noon = new DateTime(2024, 5, 1, 12, 0, 0);
                File.SetLastWriteTime(door, noon);
                // The entry lists only D900 while the file holds D900 and D1200, so a reread shows
                // up as an added type.
                var entry = Entry(door, "D900");
                entry.oDateModified = noon.ToString();
                var library = CurrentLibrary(box, entry, Entry(box.File("Window.rfa"), "W1"));
                // Window.rfa stays listed in the library but is removed from disk, so the sync
                // must drop its entry.
                File.Delete(Path.Combine(box.Folder, "Window.rfa"));
                bool Sync()
                {
                    var terminated = false;
                    // Each call builds a new FamilyReader over the same library path and runs
                    // SynchriniseFamilies with every flag false. terminated is a fresh local that
                    // is not read afterwards.
                    return new FamilyReader(new UIApplication(app), library, null, "", "", false, "").SynchriniseFamilies(ref terminated, false, false, false, false, false);
                }

                // First sync: Window is dropped, and Door is kept as stored with only D900 because
                // its times match.
                Assert.True(Sync());
                var kept = Families.OpenFamiliesLibraryFromPath(library).OFamily.Single();
                Assert.Equal(new[] { "D900" }, kept.Types.Select(t => t.TypeName));

                // One hour later on the same day is a change that a comparison by date alone would
                // miss. Both types being reread shows that the time of day is compared as well.
                File.SetLastWriteTime(door, noon.AddHours(1));
                Assert.True(Sync());
                Assert.Equal(new[] { "D900", "D1200" }, Families.OpenFamiliesLibraryFromPath(library).OFamily.Single().Types.Select(t => t.TypeName));
            }
        }
    }
}
