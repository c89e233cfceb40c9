/*
 * A WinForms control that shows a DataTable in a grid beside a tree grouping its rows. Init takes
 * the table and a controller whose GetFilter supplies the grouping fields. Rebind wraps the table
 * in a DataView, and UpdateTree adds the grid columns and rebuilds the tree, with each node's Tag
 * holding a DataView row-filter expression for its path. Selecting a node sets RowFilter, the
 * Filter button sets RowFilterGrid, and ApplyFilter joins both into the view's RowFilter.
 * CollectUiData and SetUiData carry expansion, selection, filters and sort across a rebuild, with
 * _settingUi keeping code-driven selection from refiltering.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using RalveDex.Revit.Extentions.Common.Controls.DataSerializations;
using RalveDex.Revit.Extentions.Common.Controls.Modify2;
using RalveDex.Revit.Extentions.Utilities;

namespace RalveDex.Revit.Extentions.Common.Controls
{
    /// <summary>Gives a browser the fields it can group by and the choice stored for it.</summary>
    public class BidBrowserControler
    {
        /// <summary>
        /// The browser reads filterSelected.Fields as its grouping fields, so this default gives
        /// whatever fields a new ElementFilterSelected holds.
        /// </summary>
        public virtual void GetFilter(out ElementFilter filter, out ElementFilterSelected filterSelected)
        {
            filter = new ElementFilter();
            filterSelected = new ElementFilterSelected();
        }
    }

    /// <summary>
    /// A table browser: a tree groups the rows by the chosen fields (one level per field), the grid
    /// shows the visible columns of the rows under the selected node, filtered further by the
    /// filter expression typed above it and sorted by its column headers.
    /// </summary>
    public class BidBrowserModify2 : UserControl
    {
        public TreeView treeView = new TreeView { Dock = DockStyle.Fill, HideSelection = false, Name = "treeView" };
        /// <summary>
        /// With column generation off, only AddColumns decides which columns exist and in what
        /// order.
        /// </summary>
        public DataGridView dataGridView = new DataGridView { Dock = DockStyle.Fill, AutoGenerateColumns = false, AllowUserToAddRows = false, AllowUserToDeleteRows = false, Name = "dataGridView" };
        public ContextMenuStrip cmGrid = new ContextMenuStrip();
        public ToolStripMenuItem menuItemChangeValue = new ToolStripMenuItem { Name = "menuItemChangeValue", Text = Ac.Mui.Localization.GetString("menuItemChangeValue") };
        public ToolStripMenuItem menuItemDeleteRows = new ToolStripMenuItem { Name = "menuItemDeleteRows", Text = Ac.Mui.Localization.GetString("menuItemDeleteRows") };
        public Button GenericButton = new Button { Name = "buttonSelectParameters", Text = Ac.Mui.Localization.GetString("buttonSelectParameters"), AutoSize = true };
        public Button buttonConfigureGrouping = new Button { Name = "buttonConfigureGrouping", Text = Ac.Mui.Localization.GetString("buttonConfigureGrouping"), AutoSize = true };
        public Button buttonExport2Excel = new Button { Name = "buttonExport2Excel", Text = Ac.Mui.Localization.GetString("buttonExport2Excel"), AutoSize = true };
        public Button buttonDrawTable = new Button { Name = "buttonDrawTable", Text = Ac.Mui.Localization.GetString("buttonDrawTable"), AutoSize = true };
        public TextBox textBoxFilter = new TextBox { Name = "textBoxFilter", Width = 300 };
        public Button buttonFilter = new Button { Name = "buttonFilter", Text = Ac.Mui.Localization.GetString("buttonFilter", "Filter"), AutoSize = true };

        public DataTable _dataTable;
        public BidBrowserControler _controler;
        public UIApplication _uiApp;
        public Document _document;
        public ElementFilter _filter;
        public ElementFilterSelected _filterSelected;
        /// <summary>
        /// The order of the grouping fields is the tree's level order: the first field is the top
        /// level under the root.
        /// </summary>
        public List<string> _groupFields = new List<string>();
        public List<string> _visibleColumns = new List<string>();
        /// <summary>The rows under each tree node.</summary>
        public Dictionary<TreeNode, List<DataRow>> _treeRows = new Dictionary<TreeNode, List<DataRow>>();

        public EventHandler BeforeConfigure;
        public EventHandler AfterConfigure;
        public EventHandler AfterConfigureQuantity;
        /// <summary>Raised with the grid as sender once the grid shows a new table.</summary>
        public EventHandler DataSourceChanged;
        /// <summary>Raised when the user picks a node, which filters the rows.</summary>
        public EventHandler SetRowFilterEvent;
        /// <summary>
        /// Reset at the start of each grouping click and set only after the dialog is confirmed and
        /// the tree rebuilt.
        /// </summary>
        public bool ConfigureGroupingOK;

        /// <summary>
        /// The view over _dataTable bound to the grid; sorting and both filters act on it, and it
        /// is null until a table is bound.
        /// </summary>
        DataView _view;
        string _sort = "", _rowFilter = "", _rowFilterGrid = "";
        Dictionary<string, TreeState> _uiTreeStates;
        /// <summary>
        /// True while selection or tree state is set from code, so AfterSelect neither refilters
        /// nor raises SetRowFilterEvent.
        /// </summary>
        bool _settingUi;

        public UIApplication UiApp => _uiApp;
        public TreeView TreeView => treeView;
        public List<string> GroupFields => _groupFields;

        /// <summary>Sort expression of the grid (as its column headers sort).</summary>
        public string Sort { get => _sort; set => _sort = value ?? ""; }
        /// <summary>Filter of the selected tree node.</summary>
        public string RowFilter { get => _rowFilter; set => _rowFilter = value ?? ""; }
        /// <summary>Filter expression typed above the grid.</summary>
        public string RowFilterGrid { get => _rowFilterGrid; set => _rowFilterGrid = value ?? ""; }

        public BidBrowserModify2()
        {
            cmGrid.Items.AddRange(new ToolStripItem[] { menuItemChangeValue, new ToolStripSeparator(), menuItemDeleteRows });
            menuItemChangeValue.Click += (s, e) => miChangeValue_Click(s, e);
            // Delete marks each row deleted in the table, and a DataView hides deleted rows by
            // default, so they leave the grid at once.
            menuItemDeleteRows.Click += (s, e) => { foreach (DataGridViewRow row in dataGridView.SelectedRows) if (row.DataBoundItem is DataRowView v) v.Row.Delete(); };
            dataGridView.ContextMenuStrip = cmGrid;
            buttonConfigureGrouping.Click += (s, e) => buttonConfigureGrouping_Click(s, e);
            buttonExport2Excel.Click += (s, e) => buttonExport2Excel_Click(s, e);
            buttonDrawTable.Click += (s, e) => buttonDrawTable_Click(s, e);
            // Typed text becomes RowFilterGrid only on the button click; typing alone changes
            // nothing.
            buttonFilter.Click += (s, e) => { _rowFilterGrid = textBoxFilter.Text; ApplyFilter(); };
            treeView.AfterSelect += (s, e) =>
            {
                if (_settingUi) return;
                // A node's Tag is its filter expression, and the root's is "", so selecting the
                // root clears the tree filter.
                _rowFilter = e.Node?.Tag as string ?? "";
                ApplyFilter();
                SetRowFilterEvent?.Invoke(this, EventArgs.Empty);
            };
            // Header-click sorting writes the view's Sort; copying it lets SetUiData restore it
            // later.
            dataGridView.Sorted += (s, e) => { if (_view != null) _sort = _view.Sort; };

            var tools = new FlowLayoutPanel { Dock = DockStyle.Top, AutoSize = true };
            tools.Controls.AddRange(new Control[] { GenericButton, buttonConfigureGrouping, new Label { Text = Ac.Mui.Localization.GetString("labelFilter"), AutoSize = true }, textBoxFilter, buttonFilter, buttonExport2Excel, buttonDrawTable });
            var right = new Panel { Dock = DockStyle.Fill };
            // The grid is added before the toolbar, so with backward docking the toolbar takes the
            // top and the grid fills the rest.
            right.Controls.AddRange(new Control[] { dataGridView, tools });
            var split = new SplitContainer { Dock = DockStyle.Fill, SplitterDistance = 60 };
            split.Panel1.Controls.Add(treeView);
            split.Panel2.Controls.Add(right);
            Controls.Add(split);
        }

        /// <summary>
        /// Reuses the current visible columns, so a repeated Init keeps the columns set before.
        /// </summary>
        public void Init(UIApplication uiApp, DataTable dataTable, BidBrowserControler controler) => Init(uiApp, dataTable, _visibleColumns, controler);

        /// <summary>Shows the table: the grouping fields and the visible columns, the tree of its rows, the stored grouping.</summary>
        public void Init(UIApplication uiApp, DataTable dataTable, List<string> visibleColumns, BidBrowserControler controler)
        {
            _uiApp = uiApp;
            _document = uiApp?.ActiveUIDocument?.Document;
            _dataTable = dataTable;
            _controler = controler;
            _visibleColumns = visibleColumns ?? new List<string>();
            // With a null controller the filter fields keep their earlier values, and the grouping
            // comes from the old selection or is empty.
            _controler?.GetFilter(out _filter, out _filterSelected);
            _groupFields = _filterSelected?.Fields ?? new List<string>();
            Rebind();
        }

        void Rebind()
        {
            // Unbinding and clearing first keeps a previous table's columns from lingering; with a
            // null table the grid stays empty, the tree is not rebuilt and no event is raised.
            dataGridView.DataSource = null;
            dataGridView.Columns.Clear();
            if (_dataTable == null) return;
            _view = new DataView(_dataTable);
            dataGridView.DataSource = _view;
            UpdateTree();
            DataSourceChanged?.Invoke(dataGridView, EventArgs.Empty);
        }

        /// <summary>Gives the grid a column for each grouping field (read-only, first) and visible column it lacks.</summary>
        void AddColumns()
        {
            var index = 0;
            // Grouping fields come first, then visible columns, each name once, and names missing
            // from the table are skipped. For example, groups [Level] and visible [Name, Level,
            // Width] give Level, Name, Width.
            foreach (var name in _groupFields.Concat(_visibleColumns).Distinct().Where(n => _dataTable.Columns.Contains(n)))
            {
                // An existing column keeps its place and only gains read-only when it is now
                // grouped; the |= never clears it. The index step keeps new columns inserted after
                // it.
                if (dataGridView.Columns.Contains(name)) { dataGridView.Columns[name].ReadOnly |= _groupFields.Contains(name); index++; continue; }
                var type = _dataTable.Columns[name].DataType;
                var column = type == typeof(bool) ? new DataGridViewCheckBoxColumn() : (DataGridViewColumn)new DataGridViewTextBoxColumn();
                column.Name = column.DataPropertyName = column.HeaderText = name;
                column.ValueType = type;
                column.SortMode = DataGridViewColumnSortMode.Automatic;
                // Only non-grouping string, double, int and bool columns are editable; any other
                // data type is shown read-only.
                column.ReadOnly = _groupFields.Contains(name) || !(type == typeof(string) || type == typeof(double) || type == typeof(int) || type == typeof(bool));
                dataGridView.Columns.Insert(index++, column);
            }
        }

        /// <summary>
        /// Doubles embedded quotes for DataView expressions, so it's becomes 'it''s'.
        /// </summary>
        static string Literal(object value) => "'" + value.ToString().Replace("'", "''") + "'";
        /// <summary>
        /// Brackets the name and escapes backslash and ], so Width [mm] becomes [Width [mm\]].
        /// </summary>
        static string Column(string name) => "[" + name.Replace("\\", "\\\\").Replace("]", "\\]") + "]";

        /// <summary>Builds the tree (one level per grouping field, each node filtering the rows of its path) and the grid's columns.</summary>
        public void UpdateTree()
        {
            // Columns are set up before the tree, so the grid shows the grouping fields whichever
            // node is then selected.
            if (_dataTable != null) AddColumns();
            treeView.BeginUpdate();
            treeView.Nodes.Clear();
            _treeRows.Clear();
            if (_dataTable != null)
            {
                var root = new TreeNode(Ac.Mui.Localization.GetString("globalCaptionAll", "All")) { Tag = "" };
                treeView.Nodes.Add(root);
                _treeRows[root] = _dataTable.Rows.Cast<DataRow>().ToList();
                AddLevel(root, _treeRows[root], 0, "");
                root.Expand();
            }
            treeView.EndUpdate();
            // Reselects the node whose expression equals RowFilter, so a rebuild with the same
            // grouping keeps the user on the same group.
            SelectFilterNode();
            ApplyFilter();
        }

        /// <summary>Selects the node of RowFilter; the root (and no tree filter) when there is none.</summary>
        void SelectFilterNode()
        {
            // Nodes are matched by exact filter text; after regrouping, the path expressions
            // differ and the root is usually chosen.
            var node = _treeRows.Keys.FirstOrDefault(n => (n.Tag as string) == _rowFilter);
            // Clearing the filter keeps ApplyFilter from applying a filter no node shows.
            if (node == null) _rowFilter = "";
            _settingUi = true;
            treeView.SelectedNode = node ?? treeView.Nodes.Cast<TreeNode>().FirstOrDefault();
            _settingUi = false;
        }

        void AddLevel(TreeNode parent, List<DataRow> rows, int level, string filter)
        {
            // Stops after the last field, and also at a field missing from the table, so every
            // deeper field is ignored too.
            if (level >= _groupFields.Count || !_dataTable.Columns.Contains(_groupFields[level])) return;
            var field = _groupFields[level];
            // DBNull and empty text share one "" group; keys sort as text with the default string
            // comparer, so "10" comes before "9".
            foreach (var group in rows.GroupBy(r => r[field] is DBNull ? "" : r[field].ToString()).OrderBy(g => g.Key))
            {
                // For example, Level "L1" gives [Level] = 'L1', and a blank Mark under it adds AND
                // ([Mark] IS NULL OR [Mark] = '').
                var condition = string.IsNullOrEmpty(group.Key) ? "(" + Column(field) + " IS NULL OR " + Column(field) + " = '')" : Column(field) + " = " + Literal(group.Key);
                var nodeFilter = string.IsNullOrEmpty(filter) ? condition : filter + " AND " + condition;
                var node = new TreeNode(group.Key) { Tag = nodeFilter };
                parent.Nodes.Add(node);
                // The rows of each node are kept for callers that need a group's rows without
                // filtering the view.
                _treeRows[node] = group.ToList();
                AddLevel(node, _treeRows[node], level + 1, nodeFilter);
            }
        }

        void ApplyFilter()
        {
            if (_view == null) return;
            // Each non-empty filter is wrapped in parentheses before the AND, so an OR in typed
            // text stays inside it: "([A] = '1') AND (B > 2 OR C = 3)".
            var filters = new[] { _rowFilter, _rowFilterGrid }.Where(f => !string.IsNullOrWhiteSpace(f)).Select(f => "(" + f + ")");
            // A bad expression shows its message and leaves the view's previous RowFilter in
            // place, while RowFilterGrid keeps the rejected text.
            try { _view.RowFilter = string.Join(" AND ", filters); }
            catch (Exception e) when (e is EvaluateException || e is SyntaxErrorException) { MessageBoxUtilities.ShowText(e.Message, MessageBoxIcon.Exclamation); }
        }

        /// <summary>Keeps the tree's expanded nodes, to be shown again by SetUiData.</summary>
        public void CollectUiData() => _uiTreeStates = TreeViewUtilities.SaveTreeState(treeView);

        /// <summary>Shows Sort, RowFilter (selecting its node) and RowFilterGrid, and the tree as collected.</summary>
        public void SetUiData()
        {
            _settingUi = true;
            // The flag stays set during the restore, so select events raised by it do not
            // refilter.
            if (_uiTreeStates != null) TreeViewUtilities.RestoreTreeState(treeView, _uiTreeStates);
            _settingUi = false;
            SelectFilterNode();
            textBoxFilter.Text = _rowFilterGrid;
            ApplyFilter();
            // A sort naming a column the table no longer has throws IndexOutOfRangeException; the
            // view's current sort is then kept as Sort.
            if (_view != null) try { _view.Sort = _sort; } catch (IndexOutOfRangeException) { _sort = _view.Sort; }
        }

        /// <summary>
        /// The columns of the selected cells, each once, in the order their cells are listed.
        /// </summary>
        public List<DataGridViewColumn> GetSelectedColumns() =>
            dataGridView.SelectedCells.Cast<DataGridViewCell>().Select(c => c.OwningColumn).Distinct().ToList();

        /// <summary>Hides the grid rows whose data row fails the test (until the grid is shown anew).</summary>
        public void FilterRows(Predicate<object> keep)
        {
            // Binding is suspended because the grid cannot hide the current row while bound; a row
            // that still throws keeps its visibility.
            var manager = BindingContext[dataGridView.DataSource] as CurrencyManager;
            manager?.SuspendBinding();
            foreach (DataGridViewRow row in dataGridView.Rows)
                if (row.DataBoundItem is DataRowView view)
                    try { row.Visible = keep(view.Row); } catch (InvalidOperationException) { }
            manager?.ResumeBinding();
        }

        public virtual void miChangeValue_Click(object sender, EventArgs e) { }

        protected virtual void buttonConfigureGrouping_Click(object sender, EventArgs e)
        {
            ConfigureGroupingOK = false;
            // Re-reads the controller each time, so the dialog opens on its stored state.
            _controler.GetFilter(out _filter, out _filterSelected);
            var form = new FormConfgirueFilterModify2(_filter, _filterSelected, ((Button)sender).Text);
            if (form.ShowDialog() != DialogResult.OK) return;
            // The UI state is collected before the tree is rebuilt and restored by SetUiData at
            // the end.
            CollectUiData();
            // The new grouping comes from the filter's deserialized selection, not from
            // _filterSelected.
            _groupFields = _filter.DeserializeSelected().Fields;
            UpdateTree();
            ConfigureGroupingOK = true;
            // Raised after the tree is rebuilt but before the saved UI state is restored.
            AfterConfigure?.Invoke(sender, e);
            SetUiData();
        }

        public virtual void buttonDrawTable_Click(object sender, EventArgs e) { }

        public virtual void buttonExport2Excel_Click(object sender, EventArgs e) { }
    }
}
