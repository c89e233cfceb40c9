/*
 * Collects one family parameter definition in a modal dialog and, on OK, turns it into a
 * ParameterData in ParameterForCreation. The caller builds the form with the parameters already
 * present, calls InitForParameterAdd or InitForParamerModification, and then shows it. That call
 * sets _modified, which decides whether Accept checks the name and whether an existing parameter's
 * value and state are carried over. Closing with OK runs Accept, and the dialog stays open while
 * Accept returns false.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using RalveDex.Revit.Extentions.Utilities;
using RalveDex.Revit.SmartBrowser.XMLDataClases;

namespace RalveDex.Revit.SmartBrowser.ModifyManager
{
    /// <summary>
    /// Defines a family parameter to add (name, type, group, instance or type) or, for a parameter
    /// shown, its group and instance setting; ParameterForCreation holds the result.
    /// </summary>
    public partial class FormAddParameter : Form
    {
        public TextBox textBoxName = new TextBox { Dock = DockStyle.Top };
        public ComboBox comboBoxType = new ComboBox { Dock = DockStyle.Top, DropDownStyle = ComboBoxStyle.DropDownList };
        public ComboBox comboBoxGroup = new ComboBox { Dock = DockStyle.Top, DropDownStyle = ComboBoxStyle.DropDownList };
        public CheckBox checkBoxInstance = new CheckBox { Dock = DockStyle.Top, Text = Ac.Mui.Localization.GetString("labelInstance", "Instance") };
        public Button buttonOK = new Button { Text = Ac.Mui.Localization.GetString("buttonOK", "OK"), DialogResult = DialogResult.OK, Dock = DockStyle.Right };
        public Button buttonCancel = new Button { Text = Ac.Mui.Localization.GetString("buttonCancel", "Cancel"), DialogResult = DialogResult.Cancel, Dock = DockStyle.Right };
        /// <summary>
        /// Keyed by parameter name; only the keys are read, to refuse a new name that is already
        /// taken.
        /// </summary>
        readonly Dictionary<string, List<ParameterData>> _existing;
        readonly Document _document;
        /// <summary>
        /// Null when adding, the parameter shown when modifying.
        /// </summary>
        ParameterData _modified;

        public ParameterData ParameterForCreation { get; private set; }

        public FormAddParameter(Dictionary<string, List<ParameterData>> existingParameters, Document document)
        {
            // A null dictionary becomes empty, so every new name passes the duplicate check.
            _existing = existingParameters ?? new Dictionary<string, List<ParameterData>>();
            _document = document;
            Width = 360;
            Height = 230;
            StartPosition = FormStartPosition.CenterParent;
            // Types are offered without Invalid and groups are offered in full; the boxes then
            // start on Text and PG_DATA.
            foreach (ParameterType type in Enum.GetValues(typeof(ParameterType))) if (type != ParameterType.Invalid) comboBoxType.Items.Add(type);
            foreach (BuiltInParameterGroup group in Enum.GetValues(typeof(BuiltInParameterGroup))) comboBoxGroup.Items.Add(group);
            comboBoxType.SelectedItem = ParameterType.Text;
            comboBoxGroup.SelectedItem = BuiltInParameterGroup.PG_DATA;
            var buttons = new Panel { Dock = DockStyle.Bottom, Height = 28 };
            buttons.Controls.AddRange(new Control[] { buttonOK, buttonCancel });
            // Top-docked controls are listed bottom-up because WinForms docks the last control in
            // the collection first, so the Name label ends at the top and the instance box sits
            // just above the button panel.
            Controls.AddRange(new Control[] { buttons, checkBoxInstance, comboBoxGroup, new Label { Text = Ac.Mui.Localization.GetString("labelParameterGroup", "Group"), Dock = DockStyle.Top },
                comboBoxType, new Label { Text = Ac.Mui.Localization.GetString("labelParameterType", "Type"), Dock = DockStyle.Top },
                textBoxName, new Label { Text = Ac.Mui.Localization.GetString("labelParameterName", "Name"), Dock = DockStyle.Top } });
            AcceptButton = buttonOK;
            CancelButton = buttonCancel;
            // Only an OK close is checked; Cancel or the close box skip Accept and leave
            // ParameterForCreation as it was.
            FormClosing += (s, e) => { if (DialogResult == DialogResult.OK) e.Cancel = !Accept(); };
        }

        public void InitForParameterAdd()
        {
            _modified = null;
            Text = Ac.Mui.Localization.GetString("menuItemCreateFamilyParameters");
        }

        /// <summary>Shows the parameter: only its group and instance setting can change.</summary>
        public void InitForParamerModification(ParameterData parameter)
        {
            _modified = parameter;
            textBoxName.Text = parameter.ParameterName;
            textBoxName.Enabled = comboBoxType.Enabled = false;
            comboBoxType.SelectedItem = parameter.BuiltInParameterType;
            comboBoxGroup.SelectedItem = parameter.BuiltInParamGroup;
            checkBoxInstance.Checked = parameter.ParameterIsInstance;
        }

        /// <summary>
        /// Builds ParameterForCreation from the boxes, or returns false to keep the dialog open. A
        /// new name must pass CheckForValidName and must not be a key of _existing. A modified
        /// parameter skips both checks, since its name box is disabled.
        /// </summary>
        bool Accept()
        {
            var name = textBoxName.Text.Trim();
            if (_modified == null)
            {
                if (!FamilySymbolUtilities.CheckForValidName(name, true, Ac.Mui.Localization.GetString("messageEmptyName"), Ac.Mui.Localization.GetString("messageValidSymbols"))) return false;
                if (_existing.ContainsKey(name))
                {
                    MessageBox.Show(string.Format(Ac.Mui.Localization.GetString("messageParameterExists", "{0} exists."), name), Text, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    return false;
                }
            }
            var type = (ParameterType)comboBoxType.SelectedItem;
            var group = (BuiltInParameterGroup)comboBoxGroup.SelectedItem;
            var storage = DataManager.StorageTypeOf(type);
            // Storage decides ParameterIsDouble. Modifying keeps the old value and state: a
            // parameter holding "2.5" comes back with "2.5" and its state, but with the dialog's
            // group and instance flag. Adding gives an empty value and a state marked as a new
            // CreateFamilyParameter.
            ParameterForCreation = new ParameterData(name, storage, DisplayUnitType.DUT_UNDEFINED, type, group, BuiltInParameter.INVALID, LabelUtils.GetLabelFor(group), checkBoxInstance.Checked, false, "", false)
            {
                ParameterIsDouble = storage == StorageType.Double,
                ParameterType = LabelUtils.GetLabelFor(type),
                ParameterValue = _modified?.ParameterValue ?? "",
                parameterState = _modified?.parameterState ?? new ParamInfoForModifyState { newParameter = true, parameterStatus = ActionStatus.CreateFamilyParameter },
            };
            return true;
        }
    }
}
