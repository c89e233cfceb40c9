/*
 * Holds three settings dialogs that share one pattern: each one is handed to
 * ModifyManager.DialogButtons.Add and saves in FormClosing only when DialogResult is OK, so
 * closing any other way discards the edits. LoadSettingsForm keeps a single path as the whole text
 * of a file in the application data folder. GeneralConfigurationForm lists the tree's grouping
 * fields, adding the type parameter names found in the current library, and serializes the list
 * view as it stands. FormBrowserOptions edits two DataLoadConfigurationFields, user and company,
 * each written to its own XML file. InitializeBrowserOptions and InitializeBrowserOptionsCompany
 * each add their tab; a side whose initializer is not called keeps a null field, and Save skips
 * it.
 */
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.UI;
using RalveDex.Revit.SmartBrowser.XMLDataClases;
using RalveDex.Utilities.AppDomainUtils;

namespace RalveDex.Revit.SmartBrowser.Forms
{
    /// <summary>Where the subcategory file (CSV of categories, subcategories and their graphics) is read from.</summary>
    public partial class LoadSettingsForm : Form
    {
        /// <summary>
        /// A file in the application data folder whose entire content is the chosen path.
        /// </summary>
        const string SettingsFile = "SubCategoryDataFile.txt";
        public TextBox textBoxFilePath = new TextBox { Dock = DockStyle.Top };
        public Button buttonBrowse = new Button { Dock = DockStyle.Top, Text = Ac.Mui.Localization.GetString("buttonBrowse", "Browse") };

        /// <summary>The subcategory file set; empty when none is.</summary>
        public static string SubCategoryFilePath
        {
            // Trim drops any trailing newline or spaces; when the file is missing the result is
            // "".
            get { var file = ApplicationData.GetFileName(SettingsFile); return File.Exists(file) ? File.ReadAllText(file).Trim() : ""; }
            // Overwrites the file; a null value is written as empty.
            set { File.WriteAllText(ApplicationData.GetFileName(SettingsFile), value ?? ""); }
        }

        public LoadSettingsForm()
        {
            Text = Ac.Mui.Localization.GetString("CommandSubCategoriesDataLoadConfiguration");
            Width = 460;
            Height = 130;
            textBoxFilePath.Text = SubCategoryFilePath;
            buttonBrowse.Click += (s, e) =>
            {
                // The dialog opens on the current path.
                using (var dialog = new OpenFileDialog { Filter = "CSV|*.csv;*.txt", FileName = textBoxFilePath.Text })
                    if (dialog.ShowDialog() == DialogResult.OK) textBoxFilePath.Text = dialog.FileName;
            };
            // Both controls dock to the top and the last one added docks first, so the text box
            // sits above the button.
            Controls.AddRange(new Control[] { buttonBrowse, textBoxFilePath });
            ModifyManager.DialogButtons.Add(this);
            // Trimmed before it is stored, and stored only on OK.
            FormClosing += (s, e) => { if (DialogResult == DialogResult.OK) SubCategoryFilePath = textBoxFilePath.Text.Trim(); };
        }
    }

    /// <summary>The levels the family browser's tree groups the families by (built-in fields and the current library's type parameters), ticked and in order.</summary>
    public partial class GeneralConfigurationForm : Form
    {
        /// <summary>
        /// Each item's Tag holds its field object and Checked holds its selection; SerializeList
        /// reads them back together with the item order.
        /// </summary>
        public ListView listViewFields = new ListView { Dock = DockStyle.Fill, View = View.List, CheckBoxes = true };

        public GeneralConfigurationForm(UIApplication uiApp)
        {
            Text = Ac.Mui.Localization.GetString("CommandGeneralConfiguration");
            Width = 360;
            Height = 400;
            // A library that cannot be read gives null, and an empty family list is used in its
            // place.
            var library = Families.OpenFamiliesLibraryFromPath(CommonFunctions.CommonFunctions.GetCurrentXMLFilePath(), false);
            foreach (var field in TreeViewFamiliesConfigurationManager.GetFieldsAndCombineWithTypeParameterNames(oFamily.ExtractAllTypeParameterNames(library?.OFamily ?? new System.Collections.Generic.List<oFamily>())))
                listViewFields.Items.Add(new ListViewItem(field.FilterFieldCaption) { Tag = field, Checked = field.FilterFieldSelected });
            Controls.Add(listViewFields);
            ModifyManager.DialogButtons.Add(this);
            FormClosing += (s, e) => { if (DialogResult == DialogResult.OK) TreeViewFamiliesConfigurationManager.SerializeList(listViewFields); };
        }
    }

    /// <summary>The family libraries (XML files) the browser reads, the current one and DWFX export; the company's on their own tab.</summary>
    public partial class FormBrowserOptions : Form
    {
        /// <summary>
        /// The user's libraries; the company list is kept in its own file so each one is read and
        /// saved separately.
        /// </summary>
        const string UserFile = "XMLDataLoadConfiguration.xml";
        const string CompanyFile = "XMLCompanyDataLoadConfiguration.xml";
        public TabControl tabControl = new TabControl { Dock = DockStyle.Fill };
        public ListBox listBoxUser = new ListBox { Dock = DockStyle.Fill };
        public ListBox listBoxCompany = new ListBox { Dock = DockStyle.Fill };
        public CheckBox checkBoxExportDWFX = new CheckBox { Dock = DockStyle.Bottom, Text = Ac.Mui.Localization.GetString("checkBoxExportDWFX", "Export DWFX") };
        /// <summary>
        /// Stay null until the matching Initialize method runs.
        /// </summary>
        DataLoadConfigurationFields _user, _company;

        public FormBrowserOptions(UIApplication uiApp)
        {
            Text = Ac.Mui.Localization.GetString("XMLManager");
            Width = 520;
            Height = 360;
            Controls.Add(tabControl);
            ModifyManager.DialogButtons.Add(this);
            FormClosing += (s, e) =>
            {
                // Both sides are saved on OK; Save returns at once for a side that was never
                // initialized.
                if (DialogResult != DialogResult.OK) return;
                Save(_user, listBoxUser, UserFile);
                Save(_company, listBoxCompany, CompanyFile);
            };
        }

        public void InitializeBrowserOptions()
        {
            _user = CommonFunctions.CommonFunctions.GetXMLConfiguration();
            // Only the user configuration carries the DWFX flag, so its check box goes on the user
            // tab alone.
            checkBoxExportDWFX.Checked = _user.exportDWFX;
            AddTab(Ac.Mui.Localization.GetString("tabPageUser", "User"), listBoxUser, _user, checkBoxExportDWFX);
        }

        public void InitializeBrowserOptionsCompany()
        {
            _company = CommonFunctions.CommonFunctions.GetXMLConfigurationCompany();
            // A null extra control leaves the company tab without a check box.
            AddTab(Ac.Mui.Localization.GetString("tabPageCompany", "Company"), listBoxCompany, _company, null);
        }

        /// <summary>A tab listing the libraries, the current one selected, with buttons to add (browse) and remove.</summary>
        void AddTab(string caption, ListBox list, DataLoadConfigurationFields fields, Control extra)
        {
            // A null path list gives an empty list box.
            list.Items.AddRange((fields.Paths ?? new System.Collections.Generic.List<string>()).Cast<object>().ToArray());
            // If the current path is not among the items, nothing is selected.
            list.SelectedItem = fields.Path;
            var add = new Button { Text = Ac.Mui.Localization.GetString("buttonAdd", "Add"), Dock = DockStyle.Left };
            var remove = new Button { Text = Ac.Mui.Localization.GetString("buttonDelete", "Delete"), Dock = DockStyle.Left };
            add.Click += (s, e) =>
            {
                // A file already listed is ignored; a new one is added and selected.
                using (var dialog = new OpenFileDialog { Filter = "XML|*.xml" })
                    if (dialog.ShowDialog() == DialogResult.OK && !list.Items.Contains(dialog.FileName)) list.SelectedIndex = list.Items.Add(dialog.FileName);
            };
            // Removing the selected item leaves nothing selected, so Save falls back to the first
            // path.
            remove.Click += (s, e) => { if (list.SelectedItem != null) list.Items.Remove(list.SelectedItem); };
            var buttons = new Panel { Dock = DockStyle.Bottom, Height = 28 };
            // Both dock left, and the last one added docks first, so Add sits to the left of
            // Delete.
            buttons.Controls.AddRange(new Control[] { remove, add });
            var page = new TabPage(caption);
            page.Controls.Add(list);
            if (extra != null) page.Controls.Add(extra);
            // Added last, the button panel docks first at the bottom, any extra control docks
            // above it, and the list fills the rest.
            page.Controls.Add(buttons);
            tabControl.TabPages.Add(page);
        }

        void Save(DataLoadConfigurationFields fields, ListBox list, string file)
        {
            if (fields == null) return;
            fields.Paths = list.Items.Cast<string>().ToList();
            // The current path is the selected item, then the first path, then "". For example,
            // with [a.xml, b.xml] listed and nothing selected it becomes a.xml.
            fields.Path = list.SelectedItem as string ?? fields.Paths.FirstOrDefault() ?? "";
            // A reference comparison, so only the user object takes the check box's state.
            if (fields == _user) fields.exportDWFX = checkBoxExportDWFX.Checked;
            ApplicationData.SerializeXml(fields, file, Properties.Resources.ApplicationData_ProductLI, Properties.Resources.ApplicationData_SubProductLI);
        }
    }
}
