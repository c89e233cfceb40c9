/*
 * Runs the add-in's commands through their ZALTEZAExecute entry points against in-memory families
 * and projects, and checks the resulting parameters, types, subcategories, files and stored
 * settings. The licence check is reached through the host-facing Execute instead. Family builds a
 * Doors family with types T1 and T2 that the host holds, and Ok wraps a form script so the accept
 * button is pressed after it. Forms are answered by a Part006Sandbox, whose steps are consumed in
 * the order the commands show their windows. Its Errors list holds what a script threw, and its
 * Closed list holds the other modal windows it shut.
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
using RalveDex.Revit.SmartBrowser.SharedParameterCreationManager;
using RalveDex.Revit.SmartBrowser.XMLDataClases;
using RalveDex.Utilities.AppDomainUtils;
using Xunit;

namespace Tests
{
    /// <summary>006's commands other than the modifier, each from its command method to its result on the stand-in host.</summary>
    [Collection("WinForms")]
    public class Part006CommandsTests
    {
        /// <summary>
        /// Pairs a form type with a script that casts the form, runs fill and then presses
        /// AcceptButton. If AcceptButton is not a Button the cast throws, and the sandbox records
        /// that in Errors.
        /// </summary>
        static (Type, Action<Form>) Ok<T>(Action<T> fill) where T : Form => (typeof(T), form => { fill((T)form); ((Button)form.AcceptButton).PerformClick(); });

        /// <summary>A family (category Doors) on disk and open in the host: types T1, T2 with a width.</summary>
        static (UIApplication host, Document family) Family(Part006Sandbox box, string name = "A")
        {
            var app = new Autodesk.Revit.ApplicationServices.Application();
            // T1 and T2 get widths 0.9 and 1.2, the same values the job entries in the modify test
            // repeat.
            var doc = RevitDocuments.HeldFamily(app, box.File(name + ".rfa"), BuiltInCategory.OST_Doors, ("T1", 0.9), ("T2", 1.2));
            return (new UIApplication(app) { ActiveUIDocument = new UIDocument(doc) }, doc);
        }

        static void AddSharedParameterFile(UIApplication host)
        {
            // Registers a shared-parameter file with one definition, Code, of type Text, and makes
            // it the current file. The form therefore has a single row, Rows[0].
            host.Application.SharedParameterFiles["/shared.txt"] = new DefinitionFile { Groups = { new DefinitionGroup { Name = "G", Definitions = { new ExternalDefinition("Code", Guid.NewGuid(), ParameterType.Text) } } } };
            host.Application.SharedParametersFilename = "/shared.txt";
        }

        static double Width(Document doc, string type)
        {
            var manager = doc.FamilyManager;
            // Single throws if the type is missing or appears twice. The nullable result's Value
            // throws when the type has no Width value.
            return manager.Types.Cast<FamilyType>().Single(t => t.Name == type).AsDouble(manager.get_Parameter("Width")).Value;
        }

        [Fact]
        public void TheHostsCommandsEndAtTheLicenceRefusal()
        {
            using (var box = new Part006Sandbox())
            {
                var message = "";
                var host = Family(box).host;
                // The host-facing Execute goes through the licence check, which returns Cancelled
                // and leaves "not licensed" in the task dialog.
                Assert.Equal(Result.Cancelled, new RalveDex.Revit.SmartBrowser.Commands.CommandModifyFamilies().Execute(new ExternalCommandData { Application = host }, ref message, new ElementSet()));
                Assert.Contains("not licensed", TaskDialog.LastMessage);
                // The same refusal stops CreateSharedParameters before any form opens, so the
                // sandbox closes nothing.
                Assert.Equal(Result.Cancelled, new RalveDex.Revit.SmartBrowser.Commands.CreateSharedParameters().Execute(new ExternalCommandData { Application = host }, ref message, new ElementSet()));
                Assert.Empty(box.Closed);
            }
        }

        [Fact]
        public void OpenAndModifyFamiliesAppliesTheLatestJobFileToTheFamilies()
        {
            // The job picker is answered by ticking the Select cell of the first row and pressing
            // OK. Only one job is saved below.
            using (var box = new Part006Sandbox((typeof(FormSelectItem), form => { ((FormSelectItem)form).dataGrid.Rows[0].Cells[GlobalConstants.ColumnName_Select].Value = true; ((FormSelectItem)form).buttonOK.PerformClick(); })))
            {
                var (host, doc) = Family(box);
                // Entry builds a new object on each call, so the library, the job copy and the
                // changed backup share no lists.
                oFamily Entry() => new oFamily
                {
                    oPath = doc.PathName, oFamilyName = "A", oCategory = "Doors", FamilyParameters = new List<ParameterData>(),
                    Types = new List<oType> { new oType { TypeName = "T1", Parameters = new List<ParameterData> { new ParameterData("Width", "0.9", false, true) } }, new oType { TypeName = "T2", Parameters = new List<ParameterData> { new ParameterData("Width", "1.2", false, true) } } },
                };
                var library = Path.Combine(box.Folder, "lib.xml");
                ApplicationData.SerializeXmlWithPath(new Families { OFamily = new List<oFamily> { Entry() } }, library);
                var jobFolder = Path.Combine(GlobalConstants.InitialDirectory, "lib", "lib");
                var job = Path.Combine(jobFolder, "lib.xml");
                ApplicationData.SerializeXmlWithPath(new Families { OFamily = new List<oFamily> { Entry() } }, job);
                // Records the job under the name "lib", pairing the job file with the library
                // path.
                SavedJobsData.SaveJobs("lib", job, library);

                // changed carries every edit: T1's Width becomes 1.5 and is flagged as changed, T2
                // is renamed to T2b, T3 is added, a Depth family parameter of 0.3 is created on
                // T1, and a Frame subcategory with line weight 3 is requested.
                var changed = Entry();
                changed.Types[0].Parameters[0].ParameterValue = "1.5";
                changed.Types[0].Parameters[0].parameterState = new ParamInfoForModifyState { changedValue = true };
                // OldTypeName keeps T2 so that the rename can find the existing type after
                // TypeName becomes T2b.
                changed.Types[1].TypeStatus = new FamilyAndTypeInfo { action = ActionStatus.RenameType, OldTypeName = new List<string> { "T2" } };
                changed.Types[1].TypeName = "T2b";
                changed.Types.Add(new oType { TypeName = "T3", TypeStatus = new FamilyAndTypeInfo { action = ActionStatus.AddType }, Parameters = new List<ParameterData>() });
                changed.Types[0].Parameters.Add(new ParameterData("Depth", StorageType.Double, DisplayUnitType.DUT_UNDEFINED, ParameterType.Length, BuiltInParameterGroup.PG_DATA, BuiltInParameter.INVALID, "", false, false, "", false)
                { ParameterValue = "0.3", parameterState = new ParamInfoForModifyState { newParameter = true, parameterStatus = ActionStatus.CreateFamilyParameter } });
                changed.SubCategoriesForCreation = new SubcategoryCollection { Subcategories = { new SubcategoryInfo { SubCategoryName = "Frame", LineWeight = "3" } } };
                // The edits are written as a timestamp-named file in the job folder, which the
                // command applies.
                var backup = Path.Combine(jobFolder, "2024-01-02-03-04-05.xml");
                ApplicationData.SerializeXmlWithPath(new Families { OFamily = new List<oFamily> { changed } }, backup);

                var message = "";
                ExternalCommandOpenAndModifyFamilies.ZALTEZAExecute(host, ref message, new ElementSet());
                Assert.Empty(box.Errors);
                // The order T1, T2b, T3 shows that the renamed type kept T2's place and the added
                // type came last.
                Assert.Equal(new[] { "T1", "T2b", "T3" }, doc.FamilyManager.Types.Cast<FamilyType>().Select(t => t.Name));
                Assert.Equal(1.5, Width(doc, "T1"));
                // Depth is read on the first type, T1, the type whose entry carried the new
                // parameter.
                Assert.Equal(0.3, doc.FamilyManager.Types.Cast<FamilyType>().First().AsDouble(doc.FamilyManager.get_Parameter("Depth")));
                Assert.Equal(3, doc.OwnerFamily.FamilyCategory.SubCategories.Cast<Category>().Single(c => c.Name == "Frame").GetLineWeight(GraphicsStyleType.Projection));
                // After the run the backup is no longer in the job folder but under Folder_History
                // with the same name.
                Assert.False(File.Exists(backup));
                Assert.True(File.Exists(Path.Combine(jobFolder, GlobalConstants.Folder_History, "2024-01-02-03-04-05.xml")));
                // The single saved job now has a modification run date.
                Assert.NotEmpty(SavedJobsData.GetExistingSavedJobs().SavedJobs.Single().ModificationRunDate);
            }
        }

        [Fact]
        public void OpenAndModifyFamiliesWithoutSavedJobsStopsAtTheMessage()
        {
            using (var box = new Part006Sandbox())
            {
                var message = "";
                // With no saved job the command shows a message and returns Cancelled. That
                // message is the one window the sandbox closes.
                Assert.Equal(Result.Cancelled, ExternalCommandOpenAndModifyFamilies.ZALTEZAExecute(Family(box).host, ref message, new ElementSet()));
                Assert.Single(box.Closed);
            }
        }

        [Fact]
        public void SettingsFormsStoreTheTreeLevelsTheLibrariesAndTheSubcategoryFile()
        {
            // A path in the system temp folder, outside the sandbox and never created, is added as
            // a user library.
            var other = Path.Combine(Path.GetTempPath(), "other.xml");
            int tabs = 0;
            // The three scripts are consumed in order by the three commands run below.
            using (var box = new Part006Sandbox(
                Ok<GeneralConfigurationForm>(f => f.listViewFields.Items.Cast<ListViewItem>().Single(i => ((TreeViewConfigurationData)i.Tag).MlCode == "mlVersion").Checked = true),
                Ok<FormBrowserOptions>(f => { tabs = f.tabControl.TabPages.Count; f.listBoxUser.SelectedIndex = f.listBoxUser.Items.Add(other); f.checkBoxExportDWFX.Checked = true; }),
                Ok<LoadSettingsForm>(f => f.textBoxFilePath.Text = "/data/sub.csv")))
            {
                var message = "";
                var host = Family(box).host;
                Assert.Equal(Result.Succeeded, ExternalCommandGeneralConfiguration.ZALTEZAExecute(host, ref message, new ElementSet()));
                // The field is found by MlCode, so the check holds whatever text the list shows
                // for it.
                Assert.True(TreeViewFamiliesConfigurationManager.GetTreeViewFamiliesConfiguration().TreeConfigurationFields.Single(f => f.MlCode == "mlVersion").FilterFieldSelected);
                Assert.Equal(Result.Succeeded, ExternalCommandBrowserOptions.ZALTEZAExecute(host, ref message, new ElementSet()));
                Assert.Equal(2, tabs);
                var fields = RalveDex.Revit.SmartBrowser.CommonFunctions.CommonFunctions.GetXMLConfiguration();
                // Adding other and selecting it in the user list makes it the stored
                // configuration's current Path.
                Assert.Equal(other, fields.Path);
                Assert.True(fields.exportDWFX);
                Assert.Equal(Result.Succeeded, ExternalCommandSubCategoriesDataLoadConfiguration.ZALTEZAExecute(host, ref message, new ElementSet()));
                // SubCategoryFilePath is static, so the path typed in the form can be read right
                // after the command.
                Assert.Equal("/data/sub.csv", LoadSettingsForm.SubCategoryFilePath);
                Assert.Empty(box.Errors);
            }
        }

        [Fact]
        public void SharedParametersAreAddedToTheFamilyOrBoundToTheCategoriesChosen()
        {
            // In a project the category list, a plain Form holding one ListView, opens before the
            // parameter form. The queue therefore runs: family form, then Walls checked, then
            // project form. The third run finds no step left, so its category window is closed
            // unanswered.
            using (var box = new Part006Sandbox(
                Ok<SharedParameterCreationManagerForm>(f => { f.bidBrowser.dataGridView.Rows[0].Cells["Select"].Value = true; f.bidBrowser.dataGridView.Rows[0].Cells["IsInstance"].Value = true; }),
                (typeof(Form), form => { form.Controls.OfType<ListView>().Single().Items.Cast<ListViewItem>().Single(i => i.Text == "Walls").Checked = true; ((Button)form.AcceptButton).PerformClick(); }),
                Ok<SharedParameterCreationManagerForm>(f => { f.bidBrowser.dataGridView.Rows[0].Cells["Select"].Value = true; f.bidBrowser.dataGridView.Rows[0].Cells["IsInstance"].Value = true; })))
            {
                var message = "";
                var (host, doc) = Family(box);
                AddSharedParameterFile(host);
                Assert.Equal(Result.Succeeded, ExternalCommandCreateSharedParameters.ZALTEZAExecute(host, ref message, new ElementSet()));
                // Ticking IsInstance makes Code an instance parameter of the family.
                Assert.True(doc.FamilyManager.get_Parameter("Code").IsInstance);

                var project = new Document();
                // A wall already in the project shows the binding: once Code is bound to Walls,
                // this wall exposes it.
                var wall = project.Add(new Wall { Category = project.Settings.Categories[BuiltInCategory.OST_Walls] });
                host.ActiveUIDocument = new UIDocument(project);
                Assert.Equal(Result.Succeeded, ExternalCommandCreateSharedParameters.ZALTEZAExecute(host, ref message, new ElementSet()));
                Assert.NotNull(wall.LookupParameter("Code"));
                // no category chosen: nothing is created
                Assert.Equal(Result.Cancelled, ExternalCommandCreateSharedParameters.ZALTEZAExecute(host, ref message, new ElementSet()));
                Assert.Empty(box.Errors);
            }
        }

        [Fact]
        public void EveryParameterTypeIsAddedOnceAndAgainInLowerCase()
        {
            using (var box = new Part006Sandbox())
            {
                var message = "";
                var (host, doc) = Family(box);
                // Three runs: the first adds one parameter per ParameterType name, the second adds
                // each again in lower case, and the third adds nothing new.
                ExternalCommandModifyFamilies.CreateAllParameterTypesInFamily(host, ref message, new ElementSet());
                ExternalCommandModifyFamilies.CreateAllParameterTypesInFamily(host, ref message, new ElementSet());
                ExternalCommandModifyFamilies.CreateAllParameterTypesInFamily(host, ref message, new ElementSet());
                var names = doc.FamilyManager.Parameters.Cast<FamilyParameter>().Select(p => p.Definition.Name).ToList();
                var types = Enum.GetNames(typeof(ParameterType));
                // The one extra parameter is the family's own Width, so the total is 1 plus 2 per
                // ParameterType name, for example Length and length.
                Assert.Equal(1 + 2 * types.Length, names.Count);
                Assert.Contains("Length", names);
                Assert.Contains("length", names);
            }
        }

        [Fact]
        public void ImportDwfxPlacesADuctConnectorOnThePickedFaceOfAFamilyOnly()
        {
            using (var box = new Part006Sandbox())
            {
                var (host, doc) = Family(box);
                var core = new RalveDex.Revit.SmartBrowser.Core.Core();
                // ImportDwfx is private on Core, so it is called through reflection with the host,
                // an empty message and an element set.
                var import = typeof(RalveDex.Revit.SmartBrowser.Core.Core).GetMethod("ImportDwfx", BindingFlags.NonPublic | BindingFlags.Instance);
                // The one queued pick answers the face selection the method asks for.
                host.ActiveUIDocument.Selection.Picks.Enqueue(new Reference());
                Assert.Equal(Result.Succeeded, import.Invoke(core, new object[] { host, "", new ElementSet() }));
                Assert.Equal(Autodesk.Revit.DB.Mechanical.DuctSystemType.SupplyAir, new FilteredElementCollector(doc).OfClass(typeof(ConnectorElement)).Cast<ConnectorElement>().Single().SystemType);
                // In a new document that is not a family, the method returns Cancelled, and the
                // one window it shows is closed by the sandbox.
                host.ActiveUIDocument = new UIDocument(new Document());
                Assert.Equal(Result.Cancelled, import.Invoke(core, new object[] { host, "", new ElementSet() }));
                Assert.Single(box.Closed);
            }
        }

        [Fact]
        public void BrowserLoadsAFamilyAndTheFamilyCommandsUpdateItAndCreateItsSubcategories()
        {
            using (var box = new Part006Sandbox(
                (typeof(FormFamilyBrowser), form =>
                {
                    var browser = (FormFamilyBrowser)form;
                    // Selecting the first grouping node fills the file list with that group's
                    // families, here only A, which the next lines activate.
                    browser.treeViewFamilies.SelectedNode = browser.treeViewFamilies.Nodes[0].Nodes[0];
                    browser.listViewFiles.Items[0].Selected = true;
                    // Raising OnItemActivate through reflection loads the family the way a
                    // double-click would.
                    typeof(ListView).GetMethod("OnItemActivate", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(browser.listViewFiles, new object[] { EventArgs.Empty });
                    form.Close();
                }),
                Ok<SubCategoryDataForm>(f => { })))
            {
                var message = "";
                var (host, doc) = Family(box);
                var library = Path.Combine(box.Folder, "lib.xml");
                ApplicationData.SerializeXmlWithPath(new Families { OFamily = new List<oFamily> { new oFamily { oPath = doc.PathName, oFamilyName = "A", oCategory = "Doors", oPathPng = "", Types = new List<oType> { new oType { TypeName = "T1", Parameters = new List<ParameterData>() } } } } }, library);
                ApplicationData.SerializeXml(new DataLoadConfigurationFields { Path = library, Paths = { library } }, "XMLDataLoadConfiguration.xml", "RalveDex", "SmartBrowser");
                var project = new Document();
                host.ActiveUIDocument = new UIDocument(project);
                Assert.Equal(Result.Succeeded, new ExternalCommandFamilyBrowser().ZALTEZAExecute(host, ref message, new ElementSet()));
                Assert.Equal("A", new FilteredElementCollector(project).OfClass(typeof(Family)).Single().Name);

                host.ActiveUIDocument = new UIDocument(doc);
                // The update command adds the parameter named by
                // GlobalConstants.ParameterName_Version to the active family.
                Assert.Equal(Result.Succeeded, ExternalCommandUpdateFamilyWithParameter.ZALTEZAExecute(host, ref message, new ElementSet()));
                Assert.NotNull(doc.FamilyManager.get_Parameter(GlobalConstants.ParameterName_Version));

                var glass = doc.Add(new Material { Name = "Glass" });
                // Each header tags its column after ##. Frame has Selected 1 and Leaf has 0, so
                // only Frame is created. Its colour #FF8000 splits into 255, 128 and 0, and its
                // material name Glass matches the material added above.
                LoadSettingsForm.SubCategoryFilePath = box.File("sub.csv", "Category##c,SubCategory##s,LineWeight##w,LineWeightCut##x,LineColor##l,Material##m,Selected##e\nDoors,Frame,1,2,#FF8000,Glass,1\nDoors,Leaf,1,2,0,Wood,0\n");
                Assert.Equal(Result.Succeeded, ExternalCommandCreateSubCategory.ZALTEZAExecute(host, ref message, new ElementSet()));
                var frame = doc.OwnerFamily.FamilyCategory.SubCategories.Cast<Category>().Single();
                Assert.Equal(("Frame", 255, 128, 0), (frame.Name, frame.LineColor.Red, frame.LineColor.Green, frame.LineColor.Blue));
                // The subcategory must point at the same Material object that was added to the
                // family, not at a copy.
                Assert.Same(glass, frame.Material);

                Assert.Empty(box.Errors);
            }
        }
    }
}
