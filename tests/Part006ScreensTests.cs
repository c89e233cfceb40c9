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
    [Collection("WinForms")]
    public class Part006ScreensTests
    {
        static ParameterData Width(string value) => new ParameterData("Width", value, false, true) { BuiltInStorageType = StorageType.Double, BuiltInParameterType = ParameterType.Length };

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
            ApplicationData.SerializeXml(new RalveDex.Revit.SmartBrowser.Forms.DataLoadConfigurationFields { Path = path, Paths = { path } }, "XMLDataLoadConfiguration.xml", "RalveDex", "SmartBrowser");
            return path;
        }

        static UIApplication Host() => new UIApplication(new Autodesk.Revit.ApplicationServices.Application()) { ActiveUIDocument = new UIDocument(new Document()) };

        static void PickFirstRow(Form form)
        {
            var select = (FormSelectItem)form;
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
            var accepted = grid.EndEdit();
            if (!accepted) grid.CancelEdit();
            return accepted;
        }

        static void Click(SB_BidBrowser2 grid, string item) => ((ToolStripMenuItem)grid.cmGrid.Items[item]).PerformClick();

        [Fact]
        public void ModifyFamiliesEditsAValueRenamesATypeAndSavesTheJob()
        {
            bool? rejected = null;
            int rows = 0;
            using (var box = new Part006Sandbox(
                (typeof(FormSelectItem), PickFirstRow),
                (typeof(FormModifyFamilies), form =>
                {
                    var grid = ((FormModifyFamilies)form).bidBrowser;
                    rows = grid.dataGridView.Rows.Count;
                    Type(grid.dataGridView, Row(grid, "A", "T1").Cells["Width"], "1.5");
                    rejected = !Type(grid.dataGridView, Row(grid, "B", "T1").Cells["Width"], "wide");
                    grid.dataGridView.CurrentCell = Row(grid, "A", "T2").Cells[GlobalConstants.ColumnName_TypeName];
                    Click(grid, "menuItemRenameTypeName");
                    ((FormModifyFamilies)form).XmlController.ButtonSaveAs.PerformClick();
                    form.Close();
                }),
                (typeof(FormGetValue), form => { ((FormGetValue)form).TexBoxValue.Text = "T2b"; ((FormGetValue)form).buttonOK.PerformClick(); }),
                (typeof(FormXMLInformation), form => { ((FormXMLInformation)form).TextBoxShortDescription.Text = "first"; ((FormXMLInformation)form).ButtonOK.PerformClick(); })))
            {
                Library(box);
                var message = "";
                Assert.Equal(Result.Cancelled, ExternalCommandModifyFamilies.ModifyFamilies(Host(), ref message, new ElementSet()));
                Assert.Empty(box.Errors);
                Assert.Equal(4, rows);
                Assert.True(rejected);

                var job = SavedJobsData.GetExistingSavedJobs().SavedJobs.Single();
                var saved = Families.OpenFamiliesLibraryFromPath(SavedJobsData.GetLatestFileofSavedJob(Path.GetDirectoryName(job.JobOriginalFilePath), "lib"));
                Assert.Equal("first", saved.XmlInformation.ShortDescription);
                var a = saved.OFamily.Single(f => f.oFamilyName == "A");
                Assert.Equal("1.5", a.Types[0].Parameters[0].ParameterValue);
                Assert.Equal(new[] { "T1", "T2b" }, a.Types.Select(t => t.TypeName));
                Assert.Equal(ActionStatus.RenameType, a.Types[1].TypeStatus.action);
                Assert.Equal("0.9", saved.OFamily.Single(f => f.oFamilyName == "B").Types[0].Parameters[0].ParameterValue);
            }
        }
    }
}
