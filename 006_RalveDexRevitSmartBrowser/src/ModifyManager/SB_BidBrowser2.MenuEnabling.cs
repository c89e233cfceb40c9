/*
 * Each Manage… method sets one context-menu item's Enabled flag from the current selection: the
 * selected rows, the selected columns, or the parameters behind the selected cells.
 * SelectedCellParameters collects those parameters through ExtractParameterDataFromCell. Before
 * the browser reconfigures, the GUIDs of the current rows are collected into _currentDataGridRows;
 * after it reconfigures, FilterRowsByCollectedGUIDS filters by that list and empties it, so the
 * pair only works in that order.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using RalveDex.Revit.Extentions.Common.Controls;
using RalveDex.Revit.SmartBrowser.XMLDataClases;

namespace RalveDex.Revit.SmartBrowser.ModifyManager
{
    /// <summary>
    /// The pieces of the modifier's grid no revision holds: its designer part, the handlers it
    /// shares with SB_Reload_BidBrowser2, and the context menu's enabling (each item by what it acts on).
    /// </summary>
    public partial class SB_BidBrowser2 : BidBrowserModify2
    {
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            AutoScaleMode = AutoScaleMode.Font;
            Name = "SB_BidBrowser2";
        }

        protected override void Dispose(bool disposing)
        {
            // The designer container is disposed only on an explicit Dispose; the base call runs
            // in both cases.
            if (disposing && components != null) components.Dispose();
            base.Dispose(disposing);
        }

        // As in SB_Reload_BidBrowser2: colours follow the rows after sorting; the rows shown before
        // regrouping are shown again after it.
        private void dataGridView_Sorted(object sender, EventArgs e) => ColorCels();

        /// <summary>
        /// Runs before reconfiguration; the list it fills is the one FilterRowsByCollectedGUIDS
        /// reads afterwards.
        /// </summary>
        private void bidBrowser_BeforeConfigure(object sender, EventArgs e) => CollectCurrentGridRowsGUIDS();

        private void bidBrowser_AfterConfigure(object sender, EventArgs e) => FilterRowsByCollectedGUIDS();

        public void FilterRowsByCollectedGUIDS()
        {
            // A null or empty list leaves the grid's rows as the reconfiguration left them.
            if (_currentDataGridRows != null && _currentDataGridRows.Count > 0)
            {
                // The predicate receives each row as an object and reads its GUID column from the
                // DataRow; only rows whose GUID is in the collected list stay shown.
                FilterRows(row => _currentDataGridRows.Contains((string)((DataRow)row)[GlobalConstants.ColumnName_GUID]));
                // Emptying the list makes a second call without a new collection a no-op.
                _currentDataGridRows.Clear();
            }
        }

        /// <summary>
        /// The null check lets every Manage… method run even when its menu item was not created.
        /// </summary>
        static void Enable(ToolStripMenuItem item, bool enabled) { if (item != null) item.Enabled = enabled; }

        /// <summary>Columns of parameters (not grouping or hidden ones).</summary>
        bool AreParameterColumns(List<DataGridViewColumn> columns) =>
            columns != null && columns.Count > 0 && columns.All(c => c.Visible && !GroupFields.Contains(c.Name) && !_hiddenColumns.Contains(c.Name)
                && c.Name != GlobalConstants.ColumnName_TypeName && c.Name != GlobalConstants.ColumnName_FamilyName && c.Name != GlobalConstants.ColumnName_Category);

        /// <summary>
        /// Counts distinct FullPath values, so two types of Door.rfa plus one type of Window.rfa
        /// count as 2. Null rows give 0.
        /// </summary>
        int SelectedFamilyCount(List<DataGridViewRow> rows) =>
            rows?.Select(r => r.Cells[GlobalConstants.ColumnName_FullPath].Value as string).Distinct().Count() ?? 0;

        /// <summary>The selected cells' parameters (of the types or the families).</summary>
        List<ParameterData> SelectedCellParameters()
        {
            var parameters = new List<ParameterData>();
            foreach (DataGridViewCell cell in dataGridView.SelectedCells)
            {
                // Each cell starts with a fresh null info, and the info filled in is not kept.
                FamilyTypeInfo info = null;
                var p = ExtractParameterDataFromCell(cell, ref info);
                // Cells without parameter data are skipped, so the list can be shorter than the
                // selection; ManageRemoveFormulaMenuItem relies on that.
                if (p != null) parameters.Add(p);
            }
            return parameters;
        }

        /// <summary>
        /// Renaming needs every selected row to come from a single family file.
        /// </summary>
        void MangeRenameFamilyMenuItem(List<DataGridViewRow> rows) => Enable(menuItemRenameFamilyName, SelectedFamilyCount(rows) == 1);

        void ManageDeleteFamilyMenuItem() => Enable(menuItemDeleteFamily, dataGridView.SelectedCells.Count > 0);

        void ManageAddSubcategoriesMenuItem() => Enable(menuItemAddSubCategories, dataGridView.SelectedCells.Count > 0);

        /// <summary>
        /// A new type is added from exactly one selected row.
        /// </summary>
        void ManageAddNewTypeMenuItem(List<DataGridViewRow> rows) => Enable(menuItemAddNewType, rows != null && rows.Count == 1);

        void ManageRenameTypeAndDeleteTypeMenuItems(List<DataGridViewRow> rows) => Enable(menuItemRenameTypeName, rows != null && rows.Count > 0);

        void ManageRenameTypeByConfiguration(List<DataGridViewColumn> columns) => Enable(menuItemRenameTypeNameByConfiguration, dataGridView.SelectedCells.Count > 0);

        void ManageDeleteTypeMenuItem(List<DataGridViewRow> rows) => Enable(menuItemDeleteType, rows != null && rows.Count > 0);

        void ManageCreateSharedParametersMenuItem() => Enable(menuItemCreateSharedParameters, dataGridView.SelectedCells.Count > 0);

        void ManageCreateFamilyParametersMenuItem() => Enable(menuItemCreateFamilyParameters, dataGridView.SelectedCells.Count > 0);

        void ManageAddSelectedParametersMenuItem() => Enable(menuItemAddSelectedParameters, AreParameterColumns(GetSelectedColumns()));

        void ManageRenameParametersMenuItem()
        {
            var columns = GetSelectedColumns();
            // Renaming needs exactly one parameter column, and every parameter behind the selected
            // cells must be neither shared, family-level nor built-in. All() is true on an empty
            // list, so cells that resolve to no parameter do not block it.
            Enable(menuItemRenameParameters, columns.Count == 1 && AreParameterColumns(columns) && SelectedCellParameters().All(p => !p.isShared && !p.IsFamilyParameter && p.BuiltInParam == Autodesk.Revit.DB.BuiltInParameter.INVALID));
        }

        /// <summary>
        /// Unlike renaming, changing the type and group also allows shared parameters.
        /// </summary>
        void ManageModifyParameterMenuItem(List<DataGridViewColumn> columns) =>
            Enable(menuItemChangeParameterTypeAndGroup, columns != null && columns.Count == 1 && AreParameterColumns(columns) && SelectedCellParameters().All(p => !p.IsFamilyParameter && p.BuiltInParam == Autodesk.Revit.DB.BuiltInParameter.INVALID));

        /// <summary>
        /// Deleting allows several parameter columns at once.
        /// </summary>
        void ManageDeleteParameterMenuItem(List<DataGridViewRow> rows, List<DataGridViewColumn> columns) =>
            Enable(menuItemDeleteParameter, AreParameterColumns(columns) && SelectedCellParameters().All(p => !p.IsFamilyParameter && p.BuiltInParam == Autodesk.Revit.DB.BuiltInParameter.INVALID));

        void ManageReplaceParameterMenuItems(List<DataGridViewRow> rows, List<DataGridViewColumn> columns)
        {
            var parameters = SelectedCellParameters();
            // At least one parameter must resolve, and all of them must be shared, before
            // replacing with a family parameter.
            Enable(menuItemReplaceWithFamily, columns != null && columns.Count == 1 && parameters.Count > 0 && parameters.All(p => p.isShared));
        }

        void ManageCopyValueMenuItem(List<DataGridViewColumn> columns) => Enable(menuItemCopyValue, columns != null && columns.Count == 1);

        void ManageRemoveFormulaMenuItem(List<DataGridViewRow> rows, List<DataGridViewColumn> columns)
        {
            var parameters = SelectedCellParameters();
            // Comparing the counts requires every selected cell to resolve to a parameter: with 3
            // cells selected and 2 parameters found, the item stays disabled.
            Enable(menuItemRemoveFormula, AreParameterColumns(columns) && parameters.Count == dataGridView.SelectedCells.Count && parameters.All(p => p.IsDeterminedByFormula));
        }
    }
}
