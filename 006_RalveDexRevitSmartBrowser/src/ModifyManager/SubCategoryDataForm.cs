/*
 * Shows the subcategory file's rows for one category in an editable grid and, when the dialog
 * closes with OK, turns the table's rows into SubcategoryInfo objects. The table is read from
 * LoadSettingsForm.SubCategoryFilePath. When that file is missing or not well formed, the grid
 * shows an empty table and nothing is returned. Callers set ReturnOnlySelectedRows before showing
 * the dialog and read SelectedRowsInformation after it closes.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using RalveDex.Revit.Extentions.Common.Controls;
using RalveDex.Revit.SmartBrowser.Forms;
using RalveDex.Revit.SmartBrowser.SubCategoryManager;
using RalveDex.Utilities;

namespace RalveDex.Revit.SmartBrowser.ModifyManager
{
    /// <summary>The subcategories of the subcategory file (LoadSettingsForm) for a category, to tick the ones wanted.</summary>
    public partial class SubCategoryDataForm : Form
    {
        /// <summary>
        /// Public so the caller can reach the grid; it fills the form.
        /// </summary>
        public BidBrowserModify2 bidBrowser = new BidBrowserModify2 { Dock = DockStyle.Fill };
        public bool ReturnOnlySelectedRows;
        readonly DataTable _table;

        /// <summary>The rows ticked (all rows when ReturnOnlySelectedRows is off) once OK is pressed.</summary>
        public List<SubcategoryInfo> SelectedRowsInformation { get; private set; } = new List<SubcategoryInfo>();

        public SubCategoryDataForm(UIApplication uiApp, BuiltInCategory category)
        {
            Text = Ac.Mui.Localization.GetString("menuItemAddSubCategories");
            Width = 700;
            Height = 450;
            Controls.Add(bidBrowser);
            DialogButtons.Add(this);
            // The category's display name, compared below with the text of each row's category
            // column.
            var categoryName = uiApp.ActiveUIDocument.Document.Settings.Categories[category].Name;
            var path = LoadSettingsForm.SubCategoryFilePath;
            var data = System.IO.File.Exists(path) ? new SubCategoryData(uiApp, path) : null;
            _table = data != null && data.goodFormat ? data.ToDataTable() : new DataTable();
            // Rows of other categories are collected into a list before removal, because removing
            // rows while enumerating Rows would fail.
            if (_table.Columns.Contains(GlobalConstants.txtCategoryName))
                foreach (var row in _table.Rows.Cast<DataRow>().Where(r => r[GlobalConstants.txtCategoryName].ToString() != categoryName).ToList()) _table.Rows.Remove(row);
            // The "guid" column stays in the table but is left out of the columns passed to the
            // grid.
            var columns = _table.Columns.Cast<DataColumn>().Select(c => c.ColumnName).Where(c => c != "guid").ToList();
            bidBrowser.Init(uiApp, _table, columns, new SubCategoryFormControler());
            FormClosing += (s, e) =>
            {
                // Cancelling, or a table without a selection column, leaves
                // SelectedRowsInformation as the empty list it started with.
                if (DialogResult != DialogResult.OK || !_table.Columns.Contains(GlobalConstants.txtSelected)) return;
                // Commits a tick still being edited in the grid so the DataRow holds it before the
                // rows are read.
                bidBrowser.dataGridView.EndEdit();
                // Each field is read by column name and turned to text, so the table must have all
                // six columns.
                SelectedRowsInformation = _table.Rows.Cast<DataRow>().Where(r => !ReturnOnlySelectedRows || r.GetValueBool(GlobalConstants.txtSelected)).Select(r => new SubcategoryInfo
                {
                    CategoryName = r[GlobalConstants.txtCategoryName].ToString(), SubCategoryName = r[GlobalConstants.txtSubCategoryName].ToString(),
                    LineWeight = r[GlobalConstants.txtLineWeight].ToString(), LineWeightCut = r[GlobalConstants.txtLineWeightForCut].ToString(),
                    LineColor = r[GlobalConstants.txtLineColor].ToString(), Material = r[GlobalConstants.txtMaterial].ToString(),
                }).ToList();
            };
        }
    }
}
