/*
 * Edits a library's descriptive fields in a two-column table of captions and boxes.
 * AssignInitialData copies XmlInformation into the boxes. OK, by click or Enter, replaces
 * XmlInformation with a new object built from the boxes, so it holds the edits when the dialog
 * returns. InitializeHistoryControl shows a drop-down of named entries and reloads the boxes from
 * the one picked.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using RalveDex.Revit.SmartBrowser.XMLDataClases;

namespace RalveDex.Revit.SmartBrowser.ModifyManager
{
    /// <summary>
    /// Shows and edits a library's information (company, authors, dates, descriptions); as a job
    /// history it lists the backups and shows the information of the one chosen.
    /// </summary>
    public partial class FormXMLInformation : Form
    {
        public Button ButtonOK = new Button { Text = "OK", DialogResult = DialogResult.OK };
        public TextBox TextBoxCompanyName = new TextBox();
        public TextBox TextBoxPersonCreated = new TextBox();
        public TextBox TextBoxPersonModified = new TextBox();
        public TextBox TextBoxDateCreated = new TextBox();
        public TextBox TextBoxDateModified = new TextBox();
        public TextBox TextBoxShortDescription = new TextBox();
        public RichTextBox RichTextBoxDescription = new RichTextBox { Height = 80 };
        /// <summary>
        /// Hidden unless InitializeHistoryControl is called, but it still takes the first table
        /// row.
        /// </summary>
        readonly ComboBox _history = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Visible = false };
        readonly TableLayoutPanel _layout = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 2, AutoSize = true };

        public XMLInformation XmlInformation { get; set; }
        public bool ShowEdit { get; set; }
        public bool CreatingNewXML { get; set; }

        public FormXMLInformation()
        {
            Width = 460;
            Height = 420;
            AcceptButton = ButtonOK;
            AddRow("", _history);
            AddRow("Company", TextBoxCompanyName);
            AddRow("Created by", TextBoxPersonCreated);
            AddRow("Modified by", TextBoxPersonModified);
            AddRow("Created", TextBoxDateCreated);
            AddRow("Modified", TextBoxDateModified);
            AddRow("Short description", TextBoxShortDescription);
            AddRow("Description", RichTextBoxDescription);
            AddRow("", ButtonOK);
            Controls.Add(_layout);
            // The version is kept from the previous XmlInformation, or taken from the resource
            // default when there was none; every other field is read from the boxes, and empty
            // boxes give empty strings.
            ButtonOK.Click += (s, e) => XmlInformation = new XMLInformation
            {
                Version = XmlInformation?.Version ?? Properties.Resources.XML_Version,
                CompanyName = TextBoxCompanyName.Text,
                PersonCreated = TextBoxPersonCreated.Text,
                PersonModified = TextBoxPersonModified.Text,
                DateCreated = TextBoxDateCreated.Text,
                DateModified = TextBoxDateModified.Text,
                ShortDescription = TextBoxShortDescription.Text,
                ModificationDescription = RichTextBoxDescription.Text,
            };
        }

        /// <summary>
        /// The table has two columns, so each label and control pair added in turn fills one row.
        /// </summary>
        void AddRow(string caption, Control control)
        {
            control.Dock = DockStyle.Fill;
            _layout.Controls.Add(new Label { Text = caption, AutoSize = true });
            _layout.Controls.Add(control);
        }

        /// <summary>Fills the boxes from XmlInformation.</summary>
        public void AssignInitialData()
        {
            // When XmlInformation is null each box gets null, which a TextBox shows as empty.
            TextBoxCompanyName.Text = XmlInformation?.CompanyName;
            TextBoxPersonCreated.Text = XmlInformation?.PersonCreated;
            TextBoxPersonModified.Text = XmlInformation?.PersonModified;
            TextBoxDateCreated.Text = XmlInformation?.DateCreated;
            TextBoxDateModified.Text = XmlInformation?.DateModified;
            TextBoxShortDescription.Text = XmlInformation?.ShortDescription;
            RichTextBoxDescription.Text = XmlInformation?.ModificationDescription;
        }

        /// <summary>Lists a job's backups (by name) and shows the information of the one chosen.</summary>
        public void InitializeHistoryControl(string jobName, Dictionary<string, XMLInformation> history)
        {
            Text = jobName;
            _history.Visible = true;
            // The handler is attached before the items are added, so selecting index 0 below
            // already fills the boxes from the first entry. Each call attaches another handler and
            // adds the keys again.
            _history.SelectedIndexChanged += (s, e) => { XmlInformation = history[(string)_history.SelectedItem]; AssignInitialData(); };
            foreach (var name in history.Keys) _history.Items.Add(name);
            // An empty history leaves nothing selected and the boxes as they were.
            if (_history.Items.Count > 0) _history.SelectedIndex = 0;
        }
    }
}
