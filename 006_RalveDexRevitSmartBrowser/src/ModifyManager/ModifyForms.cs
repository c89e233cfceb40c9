/*
 * Small modal dialogs used by the family modifier. Each builds its controls in code and hands its
 * result to the caller through a property read after the dialog closes. DialogButtons.Add gives
 * each of them the same OK and Cancel panel, with OK and Cancel as the Enter and Esc buttons.
 * FormFormulaManager yields a formula string, FormNamingConfiguration the ticked parameters with
 * prefix and postfix, FormSharedParameterCreationSettings a settings object, and
 * SelectElementsForm the ticked parameters in grid order.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using RalveDex.ElementExtentions;
using RalveDex.Revit.SmartBrowser.Forms;
using RalveDex.Revit.SmartBrowser.XMLDataClases;

namespace RalveDex.Revit.SmartBrowser.ModifyManager
{
    /// <summary>OK and Cancel at the foot of a dialog.</summary>
    static class DialogButtons
    {
        /// <summary>
        /// Called after the form's own controls are added, so the panel is last in the collection,
        /// is docked first and takes the bottom strip before a Fill control claims the rest. Inside
        /// the panel Cancel is docked first, so it sits at the far right with OK to its left.
        /// </summary>
        public static void Add(Form form)
        {
            var ok = new Button { Text = Ac.Mui.Localization.GetString("buttonOK", "OK"), DialogResult = DialogResult.OK, Dock = DockStyle.Right, Name = "buttonOK" };
            var cancel = new Button { Text = Ac.Mui.Localization.GetString("buttonCancel", "Cancel"), DialogResult = DialogResult.Cancel, Dock = DockStyle.Right, Name = "buttonCancel" };
            var panel = new Panel { Dock = DockStyle.Bottom, Height = 28 };
            panel.Controls.AddRange(new Control[] { ok, cancel });
            form.Controls.Add(panel);
            form.AcceptButton = ok;
            form.CancelButton = cancel;
            form.StartPosition = FormStartPosition.CenterParent;
        }
    }

    /// <summary>Edits a formula: one of the selected cells' formulas or a new one, the parameters it may use listed to insert.</summary>
    public partial class FormFormulaManager : Form
    {
        public ComboBox comboBoxFormula = new ComboBox { Dock = DockStyle.Top };
        public ListBox listBoxParameters = new ListBox { Dock = DockStyle.Fill };

        /// <summary>
        /// The trimmed text of the editable combo box, so a formula typed by hand counts as well as
        /// one picked from the list.
        /// </summary>
        public string ResultFormula => comboBoxFormula.Text.Trim();

        public FormFormulaManager(string caption, List<string> formulas, ParameterData selectedParameter, List<ParameterData> parameters)
        {
            Text = caption + " - " + selectedParameter?.ParameterName;
            Width = 420;
            Height = 360;
            comboBoxFormula.Items.AddRange((formulas ?? new List<string>()).Cast<object>().ToArray());
            if (comboBoxFormula.Items.Count > 0) comboBoxFormula.SelectedIndex = 0;
            listBoxParameters.Items.AddRange((parameters ?? new List<ParameterData>()).Select(p => p.ParameterName).Distinct().Cast<object>().ToArray());
            // A double-click appends the parameter name to the end of the formula text, not at the
            // caret.
            listBoxParameters.DoubleClick += (s, e) => { if (listBoxParameters.SelectedItem != null) comboBoxFormula.Text += listBoxParameters.SelectedItem; };
            Controls.AddRange(new Control[] { listBoxParameters, comboBoxFormula });
            DialogButtons.Add(this);
            // OK with an empty formula keeps the dialog open, without a message.
            FormClosing += (s, e) => { if (DialogResult == DialogResult.OK && ResultFormula == "") e.Cancel = true; };
        }
    }

    /// <summary>Builds type names from parameters: each parameter ticked, in order, with a prefix and a postfix.</summary>
    public partial class FormNamingConfiguration : Form
    {
        public DataGridView dataGridViewParameters = new DataGridView { Dock = DockStyle.Fill, AllowUserToAddRows = false, AllowUserToDeleteRows = false };
        public List<ParameterInfoRename> AllParameters;
        /// <summary>
        /// Set only on an OK close; it stays null after Cancel.
        /// </summary>
        public List<ParameterInfoRename> SelectedParametersForNumbering { get; private set; }

        public FormNamingConfiguration()
        {
            Text = Ac.Mui.Localization.GetString("menuItemRenameTypeNameByConfiguration");
            Width = 460;
            Height = 400;
            Controls.Add(dataGridViewParameters);
            DialogButtons.Add(this);
            FormClosing += (s, e) =>
            {
                if (DialogResult != DialogResult.OK) return;
                // Commits the cell being edited, so a tick or prefix typed just before OK is read.
                dataGridViewParameters.EndEdit();
                // The columns are 0 tick, 1 name, 2 prefix and 3 postfix, and the row's Tag
                // supplies the ParameterInfo. A ticked Width row with prefix "W" and an empty
                // postfix yields ParameterInfoRename("W", "", Width's info).
                SelectedParametersForNumbering = dataGridViewParameters.Rows.Cast<DataGridViewRow>().Where(r => r.Cells[0].Value is bool b && b)
                    .Select(r => new ParameterInfoRename(r.Cells[2].Value as string ?? "", r.Cells[3].Value as string ?? "", ((ParameterInfoRename)r.Tag).ParameterInfo)).ToList();
            };
        }

        /// <summary>
        /// Needs AllParameters to be set first and adds the columns, so it runs once; rows follow
        /// the order of AllParameters, and null gives an empty grid.
        /// </summary>
        public void InitializeData()
        {
            dataGridViewParameters.Columns.Add(new DataGridViewCheckBoxColumn { HeaderText = "", Width = 30 });
            dataGridViewParameters.Columns.Add(new DataGridViewTextBoxColumn { HeaderText = Ac.Mui.Localization.GetString("globalCaptionParameterName"), ReadOnly = true, Width = 180 });
            dataGridViewParameters.Columns.Add(new DataGridViewTextBoxColumn { HeaderText = Ac.Mui.Localization.GetString("labelPrefix", "Prefix") });
            dataGridViewParameters.Columns.Add(new DataGridViewTextBoxColumn { HeaderText = Ac.Mui.Localization.GetString("labelPostfix", "Postfix") });
            foreach (var parameter in AllParameters ?? new List<ParameterInfoRename>())
            {
                var index = dataGridViewParameters.Rows.Add(false, parameter.ParameterInfo.Name, parameter.Prefix, parameter.Postfix);
                dataGridViewParameters.Rows[index].Tag = parameter;
            }
        }
    }

    /// <summary>How a parameter is replaced by a shared one: a new definition, or the one of that name in a shared parameter file.</summary>
    public partial class FormSharedParameterCreationSettings : Form
    {
        public RadioButton radioButtonDefault = new RadioButton { Dock = DockStyle.Top, Checked = true };
        public RadioButton radioButtonSelectFile = new RadioButton { Dock = DockStyle.Top };
        public TextBox textBoxFile = new TextBox { Dock = DockStyle.Top };
        public TextBox textBoxGroup = new TextBox { Dock = DockStyle.Top, Text = "SmartBrowser" };

        /// <summary>
        /// Built anew on each read. FromExistingFile is true only when the file option is ticked,
        /// while the file and group texts are passed either way.
        /// </summary>
        public SharedParametersSettings Settings => new SharedParametersSettings { FromExistingFile = radioButtonSelectFile.Checked, SharedParameterFile = textBoxFile.Text, GroupName = textBoxGroup.Text };

        public FormSharedParameterCreationSettings(Document document, ParameterInfo parameterInfo)
        {
            Width = 400;
            Height = 220;
            // Starts with the shared parameter file of the document's application; a null document
            // leaves the box empty.
            textBoxFile.Text = document?.Application.SharedParametersFilename;
            // Listed bottom-up for docking, so the parameter's name shows at the top and the group
            // box comes last above the buttons. The two radio buttons share the form, so ticking
            // one clears the other.
            Controls.AddRange(new Control[] { textBoxGroup, new Label { Text = Ac.Mui.Localization.GetString("globalCaptionGroup", "Group"), Dock = DockStyle.Top }, textBoxFile, radioButtonSelectFile, radioButtonDefault,
                new Label { Text = parameterInfo?.Name, Dock = DockStyle.Top } });
            DialogButtons.Add(this);
        }
    }

    /// <summary>Chooses the parameters shown as columns, in order: the ones ticked, the ones chosen before first.</summary>
    public partial class SelectElementsForm : Form
    {
        public CheckBox CheckBoxCommonParameters = new CheckBox { Dock = DockStyle.Top, Text = Ac.Mui.Localization.GetString("checkBoxCommonParameters", "Common parameters only") };
        public DataGridView dataGridViewParameters = new DataGridView { Dock = DockStyle.Fill, AllowUserToAddRows = false, AllowUserToDeleteRows = false };
        public bool ColorParameterCellsByType;
        public List<ParameterInfo> SelectedParameters { get; private set; }

        public SelectElementsForm(Dictionary<string, ParameterInfo> allParameters, Dictionary<string, ParameterInfo> commonParameters, List<ParameterInfo> selected)
        {
            Text = Ac.Mui.Localization.GetString("buttonSelectParameters");
            Width = 460;
            Height = 500;
            dataGridViewParameters.Columns.Add(new DataGridViewCheckBoxColumn { HeaderText = "", Width = 30 });
            dataGridViewParameters.Columns.Add(new DataGridViewTextBoxColumn { HeaderText = Ac.Mui.Localization.GetString("globalCaptionParameterName"), ReadOnly = true, Width = 200 });
            dataGridViewParameters.Columns.Add(new DataGridViewTextBoxColumn { HeaderText = Ac.Mui.Localization.GetString("globalCaptionParameterType"), ReadOnly = true });
            selected = selected ?? new List<ParameterInfo>();
            var all = allParameters ?? new Dictionary<string, ParameterInfo>();
            // Names already selected come first in their own order, then all names alphabetically,
            // and Distinct keeps the first occurrence. For example, selected [Width, Height] with
            // all {Area, Height, Width} gives the rows Width, Height, Area, with the first two
            // ticked. Selected names missing from allParameters are dropped.
            foreach (var name in selected.Select(p => p.Name).Where(all.ContainsKey).Concat(all.Keys.OrderBy(k => k)).Distinct())
            {
                var index = dataGridViewParameters.Rows.Add(selected.Any(p => p.Name == name), name, all[name].ParameterType.ToString());
                dataGridViewParameters.Rows[index].Tag = all[name];
            }
            dataGridViewParameters.DataBindingComplete += (s, e) => ColorRows();
            // The rows above are added directly, not by binding, so the Shown handler is what
            // colours them.
            Shown += (s, e) => ColorRows();
            Controls.AddRange(new Control[] { dataGridViewParameters, CheckBoxCommonParameters });
            DialogButtons.Add(this);
            FormClosing += (s, e) =>
            {
                // Runs on every close, Cancel included, so callers check DialogResult before
                // reading SelectedParameters; EndEdit first commits a tick still being edited.
                dataGridViewParameters.EndEdit();
                SelectedParameters = dataGridViewParameters.Rows.Cast<DataGridViewRow>().Where(r => r.Cells[0].Value is bool b && b).Select(r => (ParameterInfo)r.Tag).ToList();
            };
        }

        /// <summary>Shared parameters in the shared colour, type parameters in the type colour, when asked.</summary>
        void ColorRows()
        {
            // Only the name cell is coloured. A shared parameter takes the shared colour even when
            // it is a type parameter, and an instance parameter stays white.
            if (!ColorParameterCellsByType) return;
            foreach (DataGridViewRow row in dataGridViewParameters.Rows)
                row.Cells[1].Style.BackColor = ((ParameterInfo)row.Tag).IsShared ? GlobalConstants.Color_sharedParameter : ((ParameterInfo)row.Tag).Instance ? System.Drawing.Color.White : GlobalConstants.Color_typeParameter;
        }
    }
}
