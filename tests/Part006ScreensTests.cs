/*
 * Drives the family modifier window through its dialogs, with a sandbox that answers each form as
 * it opens. Each test gives the sandbox its (form type, action) steps and writes a library of
 * families A and B, each with types T1 and T2 and a Width. It points the data load configuration
 * at that library and runs ExternalCommandModifyFamilies.ModifyFamilies against a blank project.
 * The steps pick the library in FormSelectItem, act on the FormModifyFamilies grid through cell
 * edits and its context menu, fill the dialogs those actions open, and close the window. Values
 * captured inside the steps are checked after the command returns. The tests cover value edits,
 * type and family changes, parameter changes, saved jobs and their backups, saved grid
 * configurations, and changes to several cells at once in display units.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using RalveDex.Revit.SmartBrowser;
using RalveDex.Revit.SmartBrowser.ExternalCommands;
using RalveDex.Revit.SmartBrowser.ModifyManager;
using RalveDex.Revit.SmartBrowser.XMLDataClases;
using RalveDex.Utilities.AppDomainUtils;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Sharing the WinForms collection makes xUnit run these window tests one after another, not in
    /// parallel.
    /// </summary>
    [Collection("WinForms")]
    public class Part006ScreensTests
    {
        /// <summary>
        /// A Width entry whose double, length-typed value is held as text, such as "0.9".
        /// </summary>
        static ParameterData Width(string value) => new ParameterData("Width", value, false, true) { BuiltInStorageType = StorageType.Double, BuiltInParameterType = ParameterType.Length };

        /// <summary>
        /// Each family sits at folder/name.rfa in the Doors category with T1 at width 0.9 and T2 at
        /// 1.2, so the two families make four grid rows.
        /// </summary>
        static oFamily Family(string folder, string name) => new oFamily
        {
            oPath = Path.Combine(folder, name + ".rfa"), oFamilyName = name, oCategory = "Doors", oCategoryID = (int)BuiltInCategory.OST_Doors, oVersion = "2020", FamilyParameters = new List<ParameterData>(),
            Types = new List<oType> { new oType { TypeName = "T1", Parameters = new List<ParameterData> { Width("0.9") } }, new oType { TypeName = "T2", Parameters = new List<ParameterData> { Width("1.2") } } },
        };

        /// <summary>A library of families A and B (types T1, T2 with a width) that the browser options list.</summary>
        static string Library(Part006Sandbox box)
        {
            var path = Path.Combine(box.Folder, "lib.xml");
            ApplicationData.SerializeXmlWithPath(new Families { XmlInformation = new XMLInformation { Version = "2.0", CompanyName = "Co" }, OFamily = new List<oFamily> { Family(box.Folder, "A"), Family(box.Folder, "B") } }, path);
            // Writes the load configuration with this library as both the current path and the
            // only listed one, so the first row that PickFirstRow ticks is this library.
            ApplicationData.SerializeXml(new RalveDex.Revit.SmartBrowser.Forms.DataLoadConfigurationFields { Path = path, Paths = { path } }, "XMLDataLoadConfiguration.xml", "RalveDex", "SmartBrowser");
            return path;
        }

        /// <summary>
        /// A host whose active document is a new project document.
        /// </summary>
        static UIApplication Host() => new UIApplication(new Autodesk.Revit.ApplicationServices.Application()) { ActiveUIDocument = new UIDocument(new Document()) };

        static void PickFirstRow(Form form)
        {
            var select = (FormSelectItem)form;
            // Ticks the Select cell of row 0 and confirms the dialog.
            select.dataGrid.Rows[0].Cells[GlobalConstants.ColumnName_Select].Value = true;
            select.buttonOK.PerformClick();
        }

        static DataGridViewRow Row(SB_BidBrowser2 grid, string family, string type) =>
            grid.dataGridView.Rows.Cast<DataGridViewRow>().First(r => (string)r.Cells[GlobalConstants.ColumnName_FamilyName].Value == family && (string)r.Cells[GlobalConstants.ColumnName_TypeName].Value == type);

        /// <summary>Types the text into the cell as the user does; false when the grid keeps the cell in edit (the value refused).</summary>
        static bool Type(DataGridView grid, DataGridViewCell cell, string text)
        {
            grid.CurrentCell = cell;
            grid.BeginEdit(true);
            grid.EditingControl.Text = text;
            // EndEdit returns false when the grid's validation refuses the text; CancelEdit then
            // drops that text and leaves edit mode, so later steps can still move the current
            // cell.
            var accepted = grid.EndEdit();
            if (!accepted) grid.CancelEdit();
            return accepted;
        }

        /// <summary>
        /// Clicks a context menu item found by its name, without the menu being shown.
        /// </summary>
        static void Click(SB_BidBrowser2 grid, string item) => ((ToolStripMenuItem)grid.cmGrid.Items[item]).PerformClick();

        [Fact]
        public void ModifyFamiliesEditsAValueRenamesATypeAndSavesTheJob()
        {
            // Filled inside the modifier step and checked after the command returns, when the
            // window is already closed.
            bool? rejected = null;
            int rows = 0;
            // Each pair tells the sandbox how to answer a form of that type: T2b goes to the
            // rename of A's T2, and FormXMLInformation supplies the description that Save As asks
            // for.
            using (var box = new Part006Sandbox(
                (typeof(FormSelectItem), PickFirstRow),
                (typeof(FormModifyFamilies), form =>
                {
                    var grid = ((FormModifyFamilies)form).bidBrowser;
                    rows = grid.dataGridView.Rows.Count;
                    Type(grid.dataGridView, Row(grid, "A", "T1").Cells["Width"], "1.5");
                    // "wide" is not a length, so the cell is refused and B's T1 keeps 0.9.
                    rejected = !Type(grid.dataGridView, Row(grid, "B", "T1").Cells["Width"], "wide");
                    grid.dataGridView.CurrentCell = Row(grid, "A", "T2").Cells[GlobalConstants.ColumnName_TypeName];
                    Click(grid, "menuItemRenameTypeName");
                    ((FormModifyFamilies)form).XmlController.ButtonSaveAs.PerformClick();
                    // Closing the window ends ModifyFamilies, which then reports Cancelled.
                    form.Close();
                }),
                (typeof(FormGetValue), form => { ((FormGetValue)form).TexBoxValue.Text = "T2b"; ((FormGetValue)form).buttonOK.PerformClick(); }),
                (typeof(FormXMLInformation), form => { ((FormXMLInformation)form).TextBoxShortDescription.Text = "first"; ((FormXMLInformation)form).ButtonOK.PerformClick(); })))
            {
                Library(box);
                var message = "";
                Assert.Equal(Result.Cancelled, ExternalCommandModifyFamilies.ModifyFamilies(Host(), ref message, new ElementSet()));
                Assert.Empty(box.Errors);
                // Two families with two types each give four rows.
                Assert.Equal(4, rows);
                Assert.True(rejected);

                // The Save As created exactly one saved job; its newest file for the library lib
                // is opened to see what was written.
                var job = SavedJobsData.GetExistingSavedJobs().SavedJobs.Single();
                var saved = Families.OpenFamiliesLibraryFromPath(SavedJobsData.GetLatestFileofSavedJob(Path.GetDirectoryName(job.JobOriginalFilePath), "lib"));
                Assert.Equal("first", saved.XmlInformation.ShortDescription);
                var a = saved.OFamily.Single(f => f.oFamilyName == "A");
                Assert.Equal("1.5", a.Types[0].Parameters[0].ParameterValue);
                Assert.Equal(new[] { "T1", "T2b" }, a.Types.Select(t => t.TypeName));
                Assert.Equal(ActionStatus.RenameType, a.Types[1].TypeStatus.action);
                // B's width is still 0.9, so the refused edit never reached the saved job.
                Assert.Equal("0.9", saved.OFamily.Single(f => f.oFamilyName == "B").Types[0].Parameters[0].ParameterValue);
            }
        }
    

        /// <summary>Opens the modifier on the library (first use of it as a job) and acts on it; the dialogs it opens meet the steps given.</summary>
        static void Modify(Part006Sandbox box, UIApplication host = null)
        {
            var message = "";
            // The command's result is not checked; these tests go by the values their steps
            // capture and by an empty error list.
            ExternalCommandModifyFamilies.ModifyFamilies(host ?? Host(), ref message, new ElementSet());
            Assert.Empty(box.Errors);
        }

        /// <summary>
        /// Pairs an action on the modifier window with closing it, so the command returns once the
        /// action is done.
        /// </summary>
        static (Type, Action<Form>) Modifier(Action<FormModifyFamilies> act) => (typeof(FormModifyFamilies), form => { act((FormModifyFamilies)form); form.Close(); });

        /// <summary>
        /// Answers a FormGetValue with the given text and OK.
        /// </summary>
        static (Type, Action<Form>) Answer(string text) => (typeof(FormGetValue), form => { ((FormGetValue)form).TexBoxValue.Text = text; ((FormGetValue)form).buttonOK.PerformClick(); });

        [Fact]
        public void ContextMenuAddsDeletesAndRenamesTypesAndFamiliesAndChangesTheCategory()
        {
            List<oFamily> families = null;
            using (var box = new Part006Sandbox(
                (typeof(FormSelectItem), PickFirstRow),
                Modifier(form =>
                {
                    // Each menu item acts on the current cell's row: a new type beside A's T1,
                    // deleting B's T2, renaming family B and changing A's category.
                    var grid = form.bidBrowser;
                    grid.dataGridView.CurrentCell = Row(grid, "A", "T1").Cells[GlobalConstants.ColumnName_TypeName];
                    Click(grid, "menuItemAddNewType");
                    grid.dataGridView.CurrentCell = Row(grid, "B", "T2").Cells[GlobalConstants.ColumnName_TypeName];
                    Click(grid, "menuItemDeleteType");
                    grid.dataGridView.CurrentCell = Row(grid, "B", "T1").Cells[GlobalConstants.ColumnName_FamilyName];
                    Click(grid, "menuItemRenameFamilyName");
                    grid.dataGridView.CurrentCell = Row(grid, "A", "T1").Cells[GlobalConstants.ColumnName_Category];
                    Click(grid, "menuItemModifyCategory");
                    families = grid.UserFamilies.OFamily;
                }),
                Answer("T3"),
                Answer("B2"),
                (typeof(Form), form =>
                {
                    // The category picker is a plain Form with one ListView; selecting Walls and
                    // pressing its accept button picks that category.
                    var list = form.Controls.OfType<ListView>().Single();
                    list.Items.Cast<ListViewItem>().Single(i => i.Text == "Walls").Selected = true;
                    ((Button)form.AcceptButton).PerformClick();
                })))
            {
                Library(box);
                Modify(box);
                // The families are found by path because B has a new name by now.
                var a = families.Single(f => f.oPath.EndsWith("A.rfa"));
                var b = families.Single(f => f.oPath.EndsWith("B.rfa"));
                // The two FormGetValue answers meet the dialogs in the order they open: T3 for the
                // new type and B2 for the family.
                Assert.Equal(new[] { "T1", "T2", "T3" }, a.Types.Select(t => t.TypeName));
                Assert.Equal(ActionStatus.AddType, a.Types[2].TypeStatus.action);
                // The new type T3 copies the width 0.9 of T1, the row it was added from.
                Assert.Equal("0.9", a.Types[2].Parameters.Single().ParameterValue);
                // Deleting only marks B's T2 with DeleteType; the type stays in the list.
                Assert.Equal(ActionStatus.DeleteType, b.Types[1].TypeStatus.action);
                Assert.Equal("B2", b.oFamilyName);
                Assert.Equal(new[] { "B" }, b.FamilyStatus.OldFamilyName);
                Assert.Equal("Walls", a.oCategory);
                Assert.True(a.FamilyStatus.ChangeCategory);
            }
        }
    

        /// <summary>
        /// Fills a form of type T and presses its AcceptButton, which the form must have set.
        /// </summary>
        static (Type, Action<Form>) Ok<T>(Action<T> fill) where T : Form => (typeof(T), form => { fill((T)form); ((Button)form.AcceptButton).PerformClick(); });

        /// <summary>
        /// Makes the cell at the given family, type and column current, then clicks the menu item
        /// on it.
        /// </summary>
        static void Select(SB_BidBrowser2 grid, string family, string type, string column, string item)
        {
            grid.dataGridView.CurrentCell = Row(grid, family, type).Cells[column];
            Click(grid, item);
        }

        [Fact]
        public void ContextMenuCreatesRenamesLocksCopiesAndDeletesParametersAndAddsSubcategories()
        {
            List<oFamily> families = null;
            using (var box = new Part006Sandbox(
                (typeof(FormSelectItem), PickFirstRow),
                Modifier(form =>
                {
                    var grid = form.bidBrowser;
                    // Depth is created first, so the formula on Width, the copy into Depth and the
                    // Depth column used for the delete can all refer to it; the dialogs below
                    // answer these actions in the order they open.
                    Select(grid, "A", "T1", "Width", "menuItemCreateFamilyParameters");
                    Select(grid, "A", "T1", "Width", "menuItemAddFormula");
                    Select(grid, "B", "T1", "Width", "menuItemLockParameter");
                    // Renaming B's Width to W2 covers both of B's types, as the old name on T2
                    // shows, and the lock set just before is read under the new name.
                    Select(grid, "B", "T1", "Width", "menuItemRenameParameters");
                    Select(grid, "A", "T1", "Width", "menuItemCopyValue");
                    // The delete is made from A's T2 yet marks Depth as deleted in every type of
                    // A.
                    Select(grid, "A", "T2", "Depth", "menuItemDeleteParameter");
                    Select(grid, "A", "T1", "Width", "menuItemChangeParameterTypeAndGroup");
                    Select(grid, "A", "T1", "Width", "menuItemCreateSharedParameters");
                    Select(grid, "A", "T1", "Width", "menuItemAddSubCategories");
                    families = grid.UserFamilies.OFamily;
                }),
                Ok<FormAddParameter>(f => { f.textBoxName.Text = "Depth"; f.comboBoxType.SelectedItem = ParameterType.Length; }),
                Ok<FormFormulaManager>(f => f.comboBoxFormula.Text = "Depth * 2"),
                Ok<FormGetValue>(f => f.checkBoxValue.Checked = true),
                Answer("W2"),
                Ok<RalveDex.Revit.Extentions.Common.Forms.FormShowData>(f => f.dataGrid.Rows.Cast<DataGridViewRow>().Single(r => (string)r.Cells[0].Value == "Depth").Selected = true),
                Ok<FormXMLInformation>(f => f.TextBoxShortDescription.Text = "fifth change"),
                Ok<FormAddParameter>(f => f.checkBoxInstance.Checked = true),
                Ok<RalveDex.Revit.SmartBrowser.SharedParameterCreationManager.SharedParameterCreationManagerForm>(f => f.bidBrowser.dataGridView.Rows[0].Cells["Select"].Value = true),
                Ok<SubCategoryDataForm>(f => { })))
            {
                Library(box);
                // Of the three subcategory rows, only Doors/Frame is both in the family's category
                // and marked selected: Leaf is unselected and Core belongs to Walls, so Frame is
                // the only subcategory expected.
                RalveDex.Revit.SmartBrowser.Forms.LoadSettingsForm.SubCategoryFilePath = box.File("sub.csv",
                    "Category##c,SubCategory##s,LineWeight##w,LineWeightCut##x,LineColor##l,Material##m,Selected##e\nDoors,Frame,1,2,0,Glass,1\nDoors,Leaf,1,2,0,Wood,0\nWalls,Core,1,2,0,Brick,1\n");
                var host = Host();
                // The shared file defines Code in group G and becomes the current shared parameter
                // file, so the creation form lists Code in its first row.
                host.Application.SharedParameterFiles["/shared.txt"] = new DefinitionFile { Groups = { new DefinitionGroup { Name = "G", Definitions = { new ExternalDefinition("Code", Guid.NewGuid(), ParameterType.Text) } } } };
                host.Application.SharedParametersFilename = "/shared.txt";
                Modify(box, host);

                var a = families.Single(f => f.oFamilyName == "A");
                var b = families.Single(f => f.oFamilyName == "B");
                ParameterData Of(oType type, string name) => type.Parameters.Single(p => p.ParameterName == name);
                Assert.True(Of(a.Types[0], "Depth").parameterState.newParameter);
                Assert.Equal("Depth * 2", Of(a.Types[0], "Width").Formula);
                Assert.True(Of(b.Types[0], "W2").parameterState.lockParameterValue);
                Assert.Equal(new[] { "Width" }, Of(b.Types[1], "W2").parameterState.oldParameterName);
                Assert.All(a.Types, t => Assert.Equal(ActionStatus.DeleteParameter, Of(t, "Depth").parameterState.parameterStatus));
                Assert.Equal(Of(a.Types[0], "Width").ParameterValue, Of(a.Types[0], "Depth").ParameterValue);
                // The change to an instance parameter, made on T1, shows on T2 as well, so it
                // applies to the whole family.
                Assert.True(Of(a.Types[1], "Width").ParameterIsInstance);
                Assert.Equal(ActionStatus.CreateShared, Of(a.Types[1], "Code").parameterState.parameterStatus);
                // Shared Code is created in A only; B gets no entry for it.
                Assert.Null(b.Types[0].Parameters.Find(p => p.ParameterName == "Code"));
                Assert.Equal(new[] { "Frame" }, a.SubCategoriesForCreation.Subcategories.Select(c => c.SubCategoryName));
            }
        }
    

        /// <summary>
        /// Polls the condition every 50 ms for up to five seconds while pumping window messages
        /// with DoEvents; on timeout it returns without error and leaves a later assertion to fail.
        /// </summary>
        static void WaitFor(Func<bool> condition)
        {
            var until = DateTime.Now.AddSeconds(5);
            while (!condition() && DateTime.Now < until) { Application.DoEvents(); System.Threading.Thread.Sleep(50); }
        }

        [Fact]
        public void SaveReplacesTheBackupAndTheJobsFilesAreOpenedAndDeleted()
        {
            string[] afterSave = null, afterDelete = null;
            string saved = null, original = null, backup = null;
            using (var box = new Part006Sandbox(
                (typeof(FormSelectItem), PickFirstRow),
                Modifier(form =>
                {
                    var grid = form.bidBrowser;
                    var files = form.XmlController;
                    Type(grid.dataGridView, Row(grid, "A", "T1").Cells["Width"], "1.5");
                    files.ButtonSaveAs.PerformClick();
                    // Save only becomes enabled once Save As has set up the job, so the wait lets
                    // that finish before Save is clicked.
                    WaitFor(() => files.ButtonSave.Enabled);
                    Type(grid.dataGridView, Row(grid, "A", "T1").Cells["Width"], "1.7");
                    // Saving again replaces the single backup, so afterSave holds one file, and
                    // that file has 1.7.
                    files.ButtonSave.PerformClick();
                    afterSave = SavedJobsData.GetAllBackUpFiles(FormModifyFamilies.JobDirectory).ToArray();
                    saved = Families.OpenFamiliesLibraryFromPath(afterSave.Single()).OFamily[0].Types[0].Parameters[0].ParameterValue;
                    // Entry 0 of the saved list is the original library and entry 1 the backup, as
                    // their widths 0.9 and 1.7 show.
                    files.ComboBoxSaved.SelectedIndex = 0;
                    original = (string)Row(grid, "A", "T1").Cells["Width"].Value;
                    files.ComboBoxSaved.SelectedIndex = 1;
                    backup = (string)Row(grid, "A", "T1").Cells["Width"].Value;
                    // Deleting removes the backup, leaving no backup files.
                    files.ButtonDelete.PerformClick();
                    afterDelete = SavedJobsData.GetAllBackUpFiles(FormModifyFamilies.JobDirectory).ToArray();
                }),
                Ok<FormXMLInformation>(f => f.TextBoxShortDescription.Text = "first")))
            {
                Library(box);
                Modify(box);
                Assert.Single(afterSave);
                Assert.Equal("1.7", saved);
                Assert.Equal("0.9", original);
                Assert.Equal("1.7", backup);
                Assert.Empty(afterDelete);
            }
        }

        [Fact]
        public void ASavedConfigurationBringsBackItsColumnsSortAndFilter()
        {
            int shown = 0, shownAgain = 0;
            bool widthHidden = false, widthAgain = false;
            string firstType = null;
            using (var box = new Part006Sandbox(
                (typeof(FormSelectItem), PickFirstRow),
                Modifier(form =>
                {
                    var grid = form.bidBrowser;
                    var configurations = form.ConfigController;
                    int Shown() => grid.dataGridView.Rows.Cast<DataGridViewRow>().Count(r => r.Visible);
                    // Sorting type names in descending order puts T2 above T1; the filter then
                    // leaves only B's two rows.
                    grid.dataGridView.Sort(grid.dataGridView.Columns[GlobalConstants.ColumnName_TypeName], System.ComponentModel.ListSortDirection.Descending);
                    grid.textBoxFilter.Text = "[Family Name] = 'B'";
                    grid.buttonFilter.PerformClick();
                    shown = Shown();
                    configurations.ButtonSaveAs.PerformClick();
                    // Switching to entry 0, clearing the filter and unticking every parameter in
                    // SelectElementsForm hides Width, so the restore that follows has something to
                    // bring back.
                    configurations.ComboBoxSavedConfiguration.SelectedIndex = 0;
                    grid.textBoxFilter.Text = "";
                    grid.buttonFilter.PerformClick();
                    grid.GenericButton.PerformClick();
                    widthHidden = !grid.dataGridView.Columns.Contains("Width");
                    // Entry 1, the configuration saved as mine, brings back the filter with its
                    // two rows, the Width column and the descending sort, so T2 comes first.
                    configurations.ComboBoxSavedConfiguration.SelectedIndex = 1;
                    shownAgain = Shown();
                    widthAgain = grid.dataGridView.Columns.Contains("Width");
                    firstType = (string)grid.dataGridView.Rows[0].Cells[GlobalConstants.ColumnName_TypeName].Value;
                }),
                Answer("mine"),
                Ok<SelectElementsForm>(f => { foreach (DataGridViewRow row in f.dataGridViewParameters.Rows) row.Cells[0].Value = false; })))
            {
                Library(box);
                Modify(box);
                Assert.Equal(2, shown);
                Assert.True(widthHidden);
                Assert.Equal(2, shownAgain);
                Assert.True(widthAgain);
                Assert.Equal("T2", firstType);
            }
        }

        [Fact]
        public void RenamingAConfigurationToAnotherOnesNameKeepsBoth()
        {
            // Path of a saved configuration by its name, under the current multi-config folder
            // with the sp_ prefix, resolved through ApplicationData.GetFileName.
            string Saved(string name) => ApplicationData.GetFileName(Path.Combine(GlobalConstants.Folder_CurrentMultiConfig, GlobalConstants.Prefix_sp_ + name + ".xml"));
            string saved = null, afterRename = null;
            using (var box = new Part006Sandbox(
                (typeof(FormSelectItem), PickFirstRow),
                Modifier(form =>
                {
                    var configurations = form.ConfigController;
                    // Saved as one with every column; the second save, named two, has every
                    // parameter unticked, so the two files differ.
                    configurations.ButtonSaveAs.PerformClick();
                    saved = File.ReadAllText(Saved("one"));
                    configurations.ComboBoxSavedConfiguration.SelectedIndex = 0;
                    form.bidBrowser.GenericButton.PerformClick();
                    configurations.ButtonSaveAs.PerformClick();
                    // Renaming two to the existing name one has to leave one's content unchanged
                    // and keep two's file.
                    configurations.RenameClick();
                    afterRename = File.ReadAllText(Saved("one"));
                }),
                Answer("one"),
                Ok<SelectElementsForm>(f => { foreach (DataGridViewRow row in f.dataGridViewParameters.Rows) row.Cells[0].Value = false; }),
                Answer("two"),
                Answer("one")))
            {
                Library(box);
                Modify(box);
                Assert.Equal(saved, afterRename);
                Assert.True(File.Exists(Saved("two")));
            }
        }

        [Fact]
        public void ChangingSeveralValuesWithUnitsAtOnceLogsOneChange()
        {
            int steps = 0;
            string description = null;
            using (var box = new Part006Sandbox(
                (typeof(FormSelectItem), PickFirstRow),
                Modifier(form =>
                {
                    var grid = form.bidBrowser;
                    grid.dataGridView.CurrentCell = Row(grid, "A", "T1").Cells["Width"];
                    // A second cell joins the selection while A's T1 width stays current, so one
                    // change covers both cells.
                    Row(grid, "B", "T1").Cells["Width"].Selected = true;
                    Click(grid, "menuItemChangeValue");
                    steps = grid.steps;
                    description = form.XmlController.XmlInformation.ModificationDescription;
                }),
                Answer("1500")))
            {
                var path = Library(box);
                var library = Families.OpenFamiliesLibraryFromPath(path);
                // Every parameter is set to display in millimetres before the library is written
                // back, so the answer 1500 is read in millimetres.
                foreach (var p in library.OFamily.SelectMany(f => f.Types).SelectMany(t => t.Parameters)) p.DisplayUnitTypeParameter = DisplayUnitType.DUT_MILLIMETERS;
                ApplicationData.SerializeXmlWithPath(library, path);
                Modify(box);
                Assert.Equal(1, steps);
                // Blocks in the description are split on blank lines; a single block and one step
                // mean that two cells changed in one action are logged as one change.
                Assert.Single(description.Split(new[] { "\n\n" }, StringSplitOptions.RemoveEmptyEntries));
            }
        }
    }
}
