/*
 * Shows a library's families in a tree whose grouping comes from the saved tree configuration,
 * lists the families under the chosen node with their preview images, and loads or places a family
 * type in the active document. The constructor builds the layout, fills the search lists and the
 * parameter table, and builds the tree once. It then wires the events: a tree selection fills
 * _shownFamilies and the list view, and a list selection rebuilds _typesParameters, the type list
 * and the grid. The place button finds the chosen type in the document, or loads it, and posts it
 * for placement. Search runs on an XML-serialized clone of the families, so whatever the search
 * does to its input leaves alone the instance that the tree and double-click loading use.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using RalveDex.Revit.SmartBrowser.Search;
using RalveDex.Revit.SmartBrowser.XMLDataClases;

namespace RalveDex.Revit.SmartBrowser.Forms
{
    /// <summary>
    /// The family browser: the tree of a library's families grouped as configured (the
    /// CommonFunctions tree), the previews of the node chosen (ImageManager), and the family
    /// double-clicked loaded into the active document. A search (SearchManager) lists the families
    /// found; the family chosen shows its types and their parameters, and the type chosen is loaded
    /// (LoadFoundType) and handed to the host to place.
    /// </summary>
    public class FormFamilyBrowser : Form
    {
        public TreeView treeViewFamilies = new TreeView { Dock = DockStyle.Left, Width = 260 };
        public ListView listViewFiles = new ListView { Dock = DockStyle.Fill, View = System.Windows.Forms.View.LargeIcon };
        ImageList _images = new ImageList { ImageSize = new Size(128, 128), ColorDepth = ColorDepth.Depth32Bit };
        /// <summary>
        /// Maps each tree node to the families under it; UpdateTree fills it through ref, and
        /// AfterSelect reads it.
        /// </summary>
        Dictionary<TreeNode, List<oFamily>> _treeFamilies = new Dictionary<TreeNode, List<oFamily>>();
        readonly UIApplication _uiApp;
        public ComboBox comboBoxSearchType = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Width = 130 };
        public ComboBox comboBoxFilterTerm = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Width = 130 };
        public TextBox textBoxSearch = new TextBox { Width = 150 };
        public ComboBox comboBoxSearchTypeAnd = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Width = 130 };
        public ComboBox comboBoxFilterTermAnd = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Width = 130 };
        public TextBox textBoxSearchAnd = new TextBox { Width = 150 };
        public Button buttonSearch = new Button { Text = Ac.Mui.Localization.GetString("buttonSearch", "Search") };
        public ComboBox comboBoxType = new ComboBox { Dock = DockStyle.Top, DropDownStyle = ComboBoxStyle.DropDownList };
        public DataGridView dataGridViewParameters = new DataGridView { Dock = DockStyle.Fill, ReadOnly = true, AllowUserToAddRows = false };
        public Button buttonPlace = new Button { Dock = DockStyle.Bottom, Text = Ac.Mui.Localization.GetString("buttonPlace", "Place") };
        /// <summary>
        /// Created by InitializeParametersDT and refilled by PopulateDataGridView each time a type
        /// is chosen.
        /// </summary>
        DataTable _parametersDT;
        /// <summary>
        /// The families currently listed, whether from a tree node or from a search; ChosenFamily
        /// resolves the selected item against this list by name, so after a search a selection
        /// resolves only among the families found.
        /// </summary>
        List<oFamily> _shownFamilies = new List<oFamily>();
        /// <summary>
        /// Type name to parameter list for the chosen family; ShowTypes rebuilds it, its keys
        /// become the type list's items, and the grid is filled from it.
        /// </summary>
        Dictionary<string, List<ParameterData>> _typesParameters = new Dictionary<string, List<ParameterData>>();

        // the entries of the search lists, in the order PopulateSearchFields adds them
        static readonly string[] SearchTypes = { GlobalConstants.FamilyName, GlobalConstants.FamilyType, GlobalConstants.ParameterName, GlobalConstants.VersionValue };
        /// <summary>
        /// Search turns comboBoxFilterTerm.SelectedIndex into an entry here, so the first condition
        /// offers only the 8 text conditions.
        /// </summary>
        static readonly string[] FilterTerms = { GlobalConstants.contains, GlobalConstants.equals, GlobalConstants.doesNotEqual, GlobalConstants.doesNotContain,
            GlobalConstants.beginsWith, GlobalConstants.doesNotBeginWith, GlobalConstants.endsWith, GlobalConstants.doesNotEndWith };
        /// <summary>
        /// The second condition has 12 entries, adding the four greater/less comparisons to the
        /// text ones.
        /// </summary>
        static readonly string[] FilterTermsAnd = { GlobalConstants.contains, GlobalConstants.equals, GlobalConstants.doesNotEqual, GlobalConstants.isGreaterThan,
            GlobalConstants.isGreaterThanOrEqualsTo, GlobalConstants.isLessThan, GlobalConstants.isLessThanOrEqualsTo, GlobalConstants.doesNotContain,
            GlobalConstants.beginsWith, GlobalConstants.doesNotBeginWith, GlobalConstants.endsWith, GlobalConstants.doesNotEndWith };

        /// <summary>
        /// families is captured by the event lambdas, so double-click loading and every search use
        /// the library passed here.
        /// </summary>
        public FormFamilyBrowser(UIApplication uiApp, Families families)
        {
            _uiApp = uiApp;
            Text = Ac.Mui.Localization.GetString("FamilyBrowser");
            Width = 900;
            Height = 600;
            // The list view draws its previews from _images, which ImageManager refills for each
            // listing.
            listViewFiles.LargeImageList = _images;
            var searchPanel = new FlowLayoutPanel { Dock = DockStyle.Top, Height = 60 };
            searchPanel.Controls.AddRange(new Control[] { comboBoxSearchType, comboBoxFilterTerm, textBoxSearch, buttonSearch, comboBoxSearchTypeAnd, comboBoxFilterTermAnd, textBoxSearchAnd });
            var typePanel = new Panel { Dock = DockStyle.Right, Width = 320 };
            // Docking runs from the last control added to the first: buttonPlace takes the bottom,
            // then comboBoxType the top, and the grid fills what is left.
            typePanel.Controls.AddRange(new Control[] { dataGridViewParameters, comboBoxType, buttonPlace });
            // For the same reason searchPanel takes the top first, then the tree the left and
            // typePanel the right, and listViewFiles, added first, fills the centre.
            Controls.AddRange(new Control[] { listViewFiles, typePanel, treeViewFamilies, searchPanel });
            CommonFunctions.CommonFunctions.PopulateSearchFields(comboBoxFilterTerm, comboBoxSearchType, comboBoxFilterTermAnd, comboBoxSearchTypeAnd);
            // Passed by ref so the table is created straight into the field.
            CommonFunctions.CommonFunctions.InitializeParametersDT(ref _parametersDT);
            // pathIndex and parentNode are UpdateTree's recursion state; starting at 0 and null
            // with an empty path builds the tree from its root.
            int pathIndex = 0;
            TreeNode parentNode = null;
            CommonFunctions.CommonFunctions.UpdateTree(ref families, "", ref _treeFamilies, ref treeViewFamilies, ref pathIndex, ref parentNode,
                TreeViewFamiliesConfigurationManager.GetTreeViewFamiliesConfiguration(), true, uiApp.ActiveUIDocument.Document);
            if (Ac.Gui.Forms.Progress.IsShown) Ac.Gui.Forms.Progress.Hide();
            treeViewFamilies.AfterSelect += (s, e) =>
            {
                // A node that has no entry in the map leaves the current listing as it is.
                if (_treeFamilies.TryGetValue(e.Node, out var list)) ShowFamilies(list);
            };
            // Activation loads the family from the full library by its displayed name, not from
            // _shownFamilies.
            listViewFiles.ItemActivate += (s, e) => LoadFamily(families);
            // This also fires when the selection is cleared; ChosenFamily then returns null, and
            // ShowTypes empties the type list.
            listViewFiles.SelectedIndexChanged += (s, e) => ShowTypes();
            comboBoxType.SelectedIndexChanged += (s, e) => CommonFunctions.CommonFunctions.PopulateDataGridView(ref _parametersDT, comboBoxType, _typesParameters, dataGridViewParameters, false);
            buttonSearch.Click += (s, e) => Search(families);
            buttonPlace.Click += (s, e) => PlaceType();
        }

        void ShowFamilies(List<oFamily> list)
        {
            _shownFamilies = list;
            ImageManager.PopulateListView(ref _images, ref listViewFiles, list);
        }

        /// <summary>Lists the families found.</summary>
        void Search(Families families)
        {
            // Both filter conditions map their SelectedIndex through the arrays, and so does the
            // first search type; SearchTypeAnd takes the combo's displayed text instead.
            var request = new SearchRequestManager
            {
                SearchType = SearchTypes[comboBoxSearchType.SelectedIndex],
                SearchCondition = FilterTerms[comboBoxFilterTerm.SelectedIndex],
                SearchText = textBoxSearch.Text.Trim(),
                SearchTypeAnd = comboBoxSearchTypeAnd.Text,
                SearchConditionAnd = FilterTermsAnd[comboBoxFilterTermAnd.SelectedIndex],
                SearchTextAnd = textBoxSearchAnd.Text.Trim(),
            };
            var copy = RalveDex.Utilities.SerializationUtils.Serializer.CloneObjectByXmlSerialization(families);
            // A null result shows an empty listing.
            ShowFamilies(new SearchManager(copy.OFamily, request).Search() ?? new List<oFamily>());
        }

        oFamily ChosenFamily()
        {
            if (listViewFiles.SelectedItems.Count == 0) return null;
            // Matches on the item's text; if two listed families share a name, the first one wins.
            return _shownFamilies.FirstOrDefault(f => f.oFamilyName == listViewFiles.SelectedItems[0].Text);
        }

        /// <summary>The types of the family chosen, the first one's parameters in the grid.</summary>
        void ShowTypes()
        {
            // A new dictionary on each selection. A repeated type name keeps the last type's
            // parameters, and a null parameter list becomes empty so the grid can still be filled.
            _typesParameters = new Dictionary<string, List<ParameterData>>();
            foreach (var type in ChosenFamily()?.Types ?? new List<oType>())
                _typesParameters[type.TypeName] = type.Parameters ?? new List<ParameterData>();
            comboBoxType.Items.Clear();
            comboBoxType.Items.AddRange(_typesParameters.Keys.Cast<object>().ToArray());
            // Setting index 0 raises SelectedIndexChanged, which fills the grid; when there are no
            // types no event fires, so the grid is refilled directly from the empty dictionary.
            if (comboBoxType.Items.Count > 0) comboBoxType.SelectedIndex = 0;
            else CommonFunctions.CommonFunctions.PopulateDataGridView(ref _parametersDT, comboBoxType, _typesParameters, dataGridViewParameters, false);
        }

        /// <summary>Loads the type chosen (unless the document has it) and asks the host to place it once the browser closes.</summary>
        void PlaceType()
        {
            var family = ChosenFamily();
            var typeName = comboBoxType.SelectedItem as string;
            if (family == null || typeName == null) return;
            var uiDocument = _uiApp.ActiveUIDocument;
            var document = uiDocument.Document;
            // A type already in the document is placed without opening a transaction.
            var symbol = FindSymbol(document, family.oPath, typeName);
            if (symbol == null)
            {
                using (var transaction = new Transaction(document, Text))
                {
                    transaction.Start();
                    try
                    {
                        // The constructor does the load; any exception lands in the catch below.
                        new LoadFoundType(document, family.oPath, typeName);
                    }
                    catch (Exception ex)
                    {
                        // Rolled back before the return so no transaction is left open; the using
                        // block then disposes it.
                        transaction.RollBack();
                        MessageBox.Show(ex.Message, Text, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                        return;
                    }
                    transaction.Commit();
                }
                // Looked up again after the commit, because the loaded type is only found through
                // the collector.
                symbol = FindSymbol(document, family.oPath, typeName);
            }
            // Setting DialogResult closes the modal form, and the placement request is posted
            // after that.
            DialogResult = DialogResult.OK;
            uiDocument.PostRequestForElementTypePlacement(symbol);
        }

        static FamilySymbol FindSymbol(Document document, string path, string typeName)
        {
            // The loaded family is matched by its file name, for example "C:\lib\Door.rfa" gives
            // "Door", so this assumes the family's name equals its file name.
            var familyName = Path.GetFileNameWithoutExtension(path);
            return new FilteredElementCollector(document).OfClass(typeof(FamilySymbol)).Cast<FamilySymbol>().FirstOrDefault(s => s.Family?.Name == familyName && s.Name == typeName);
        }

        void LoadFamily(Families families)
        {
            // Looked up in the whole library, so a double-click after a search still finds the
            // family.
            var family = families.OFamily.FirstOrDefault(f => f.oFamilyName == listViewFiles.SelectedItems[0].Text);
            var document = _uiApp.ActiveUIDocument.Document;
            // A family document is left untouched.
            if (family == null || document.IsFamilyDocument) return;
            using (var transaction = new Transaction(document, Text))
            {
                transaction.Start();
                // Loads the whole family file with all its types, not a single type as PlaceType
                // does.
                document.LoadFamily(family.oPath);
                transaction.Commit();
            }
        }

        /// <summary>Shows the browser over the families; Cancelled when there are none.</summary>
        internal static Result Browse(UIApplication uiApp, Families families)
        {
            // A null library or an empty family list returns Cancelled without opening the form.
            if (families?.OFamily == null || families.OFamily.Count == 0) return Result.Cancelled;
            // Modal; Succeeded is returned however the form was closed.
            new FormFamilyBrowser(uiApp, families).ShowDialog();
            return Result.Succeeded;
        }
    }
}
