/*
 * A dialog shows a read-only grid bound to a DataView, with a message label and OK and Cancel
 * buttons, and opens at the cursor by default. Each time binding completes, column visibility,
 * width and header text are set by column index. Cell double-clicks are passed on through
 * ShowDataCellDoubleClick for the caller to handle.
 */
using System;
using System.Data;
using System.Drawing;
using System.Windows.Forms;

namespace RalveDex.Revit.Extentions.Common.Forms
{
    /// <summary>Shows a table to choose rows from: its columns visible, sized and captioned as given; OK and Cancel.</summary>
    public class FormShowData : Form
    {
        public DataGridView dataGrid = new DataGridView { Dock = DockStyle.Fill, ReadOnly = true, AllowUserToAddRows = false, AllowUserToDeleteRows = false, Name = "dataGrid" };
        public TableLayoutPanel TableLayoutPanel1 = new TableLayoutPanel { Dock = DockStyle.Bottom, AutoSize = true, ColumnCount = 2, RowCount = 1 };
        public Button buttonOK = new Button { Text = Ac.Mui.Localization.GetString("buttonOK", "OK"), DialogResult = DialogResult.OK, AutoSize = true };
        public Button buttonCancel = new Button { Text = Ac.Mui.Localization.GetString("buttonCancel", "Cancel"), DialogResult = DialogResult.Cancel, AutoSize = true };
        public Label _msg = new Label { Dock = DockStyle.Top, AutoSize = true };
        /// <summary>Set once the form is shown.</summary>
        public bool _isLoded;
        public bool SetFormLocationByMouse { get; set; } = true;
        public event DataGridViewCellEventHandler ShowDataCellDoubleClick;

        public FormShowData(DataView dataView, string caption, DataGridViewSelectionMode selectionMode, bool[] columnsVisibility, int[] columnsWidths, string[] columnsHeaderTexts, int gridHeight)
        {
            Text = caption;
            Width = 400;
            // The extra height leaves room for the label and buttons. For example, gridHeight 300
            // gives 390, and zero or less gives 400.
            Height = gridHeight > 0 ? gridHeight + 90 : 400;
            TableLayoutPanel1.Controls.Add(buttonOK, 0, 0);
            TableLayoutPanel1.Controls.Add(buttonCancel, 1, 0);
            Controls.AddRange(new Control[] { dataGrid, _msg, TableLayoutPanel1 });
            AcceptButton = buttonOK;
            CancelButton = buttonCancel;
            dataGrid.SelectionMode = selectionMode;
            // With no subscriber, a double-click does nothing; a handler may set the form's
            // DialogResult to close it with OK.
            dataGrid.CellDoubleClick += (s, e) => ShowDataCellDoubleClick?.Invoke(s, e);
            dataGrid.DataBindingComplete += (s, e) =>
            {
                // Columns are generated from the bound data, so the settings wait for binding.
                // Columns past the end of an array keep their generated values.
                for (var i = 0; i < dataGrid.Columns.Count; i++)
                {
                    if (i < columnsVisibility.Length) dataGrid.Columns[i].Visible = columnsVisibility[i];
                    if (i < columnsWidths.Length) dataGrid.Columns[i].Width = columnsWidths[i];
                    if (i < columnsHeaderTexts.Length) dataGrid.Columns[i].HeaderText = columnsHeaderTexts[i];
                }
            };
            // The data is bound after the handler is attached, so the first binding already gets
            // the column settings.
            dataGrid.DataSource = dataView;
            Shown += (s, e) => _isLoded = true;
            // Unless SetFormLocationByMouse is cleared before the form is shown, its top-left
            // corner is placed at the cursor.
            Load += (s, e) => { if (SetFormLocationByMouse) { StartPosition = FormStartPosition.Manual; Location = Cursor.Position; } };
        }

        /// <summary>As above, the grid sized to its rows.</summary>
        public FormShowData(DataView dataView, string caption, DataGridViewSelectionMode selectionMode, bool[] columnsVisibility, int[] columnsWidths, string[] columnsHeaderTexts, bool autoSize)
            : this(dataView, caption, selectionMode, columnsVisibility, columnsWidths, columnsHeaderTexts, 0) { }
    }
}
