/*
 * Modal dialogs that ask for one value. FormGetValue shows a text box, or a check box when the
 * value type is bool, and refuses an OK close while a double or int entry does not parse; the
 * caller then reads ReturnValue. FormGetValueComboBox adds a drop-down list above it, and the
 * caller fills and reads that list itself.
 */
using System;
using System.Globalization;
using System.Windows.Forms;

namespace RalveDex.Revit.SmartBrowser.ModifyManager
{
    /// <summary>Asks for one value of a type: text and numbers in the text box, yes/no in the check box.</summary>
    public partial class FormGetValue : Form
    {
        public Label labelValue = new Label { AutoSize = true, Dock = DockStyle.Top };
        public TextBox tbValue = new TextBox { Dock = DockStyle.Top };
        public CheckBox checkBoxValue = new CheckBox { Dock = DockStyle.Top, Visible = false };
        public Button buttonOK = new Button { Text = Ac.Mui.Localization.GetString("buttonOK", "OK"), DialogResult = DialogResult.OK, Dock = DockStyle.Right };
        public Button buttonCancel = new Button { Text = Ac.Mui.Localization.GetString("buttonCancel", "Cancel"), DialogResult = DialogResult.Cancel, Dock = DockStyle.Right };
        protected readonly Panel Buttons = new Panel { Dock = DockStyle.Bottom, Height = 28 };
        /// <summary>
        /// Decides which input is shown, how ReturnValue is formed and which parse IsValid applies.
        /// </summary>
        readonly Type _valueType;

        public TextBox TexBoxValue => tbValue;

        /// <summary>The value entered as text: yes/no as 1 or 0.</summary>
        public string ReturnValue => _valueType == typeof(bool) ? (checkBoxValue.Checked ? "1" : "0") : tbValue.Text.Trim();

        public FormGetValue(string caption, Type valueType) : this(caption, valueType, "") { }

        public FormGetValue(string caption, Type valueType, string message)
        {
            _valueType = valueType;
            Text = caption;
            Width = 360;
            Height = 140;
            StartPosition = FormStartPosition.CenterParent;
            labelValue.Text = message;
            checkBoxValue.Text = caption;
            // Only one of the two inputs is visible, so a bool value is never typed.
            tbValue.Visible = valueType != typeof(bool);
            checkBoxValue.Visible = valueType == typeof(bool);
            Buttons.Controls.AddRange(new Control[] { buttonOK, buttonCancel });
            // Listed bottom-up for docking: the message label ends at the top, the input sits
            // under it and the buttons are at the foot.
            Controls.AddRange(new Control[] { Buttons, checkBoxValue, tbValue, labelValue });
            AcceptButton = buttonOK;
            CancelButton = buttonCancel;
            FormClosing += (s, e) =>
            {
                // a number is asked for: the dialog stays open until the text is one
                if (DialogResult == DialogResult.OK && !IsValid())
                {
                    MessageBox.Show(Ac.Mui.Localization.GetString("messageValueIsNotValid", "The value is not valid."), Text, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    e.Cancel = true;
                }
            };
        }

        /// <summary>
        /// A double is parsed with the current culture and NumberStyles.Float, so "1,5" passes
        /// under a culture with a decimal comma and "1 000" fails. An int uses the int.TryParse
        /// defaults. Any other type, string included, is always valid.
        /// </summary>
        bool IsValid()
        {
            if (_valueType == typeof(double)) return double.TryParse(tbValue.Text, NumberStyles.Float, CultureInfo.CurrentCulture, out _);
            if (_valueType == typeof(int)) return int.TryParse(tbValue.Text, out _);
            return true;
        }
    }

    /// <summary>Asks for a value chosen from a list (comboBoxValues, its data set by the caller).</summary>
    public partial class FormGetValueComboBox : FormGetValue
    {
        public Label labelValueSelectComboBox = new Label { AutoSize = true, Dock = DockStyle.Top };
        public ComboBox comboBoxValues = new ComboBox { Dock = DockStyle.Top, DropDownStyle = ComboBoxStyle.DropDownList };

        public FormGetValueComboBox(string caption, Type valueType) : base(caption, valueType)
        {
            // Added after the base controls, the combo box and its label are docked first and so
            // sit above the message label.
            Controls.Add(comboBoxValues);
            Controls.Add(labelValueSelectComboBox);
            // Moves the panel to the end of the controls collection, so it is docked first and
            // keeps the bottom strip.
            Buttons.SendToBack();
        }
    }
}
