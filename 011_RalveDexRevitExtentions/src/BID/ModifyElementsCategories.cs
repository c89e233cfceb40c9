/*
 * A modal category picker. The caller sets CategoryIds, MultiSelect and
 * DoNotCheckForElementsInModel, then calls the prompt, which fills SelectedCategories and returns
 * whether any were chosen. The candidates are the built-in category enum values resolved against
 * the document's category settings, narrowed by those options and sorted by name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.DB;

namespace RalveDex.Revit.Extentions.BID
{
    /// <summary>Asks for one or more of the document's categories.</summary>
    public class ModifyElementsCategories
    {
        readonly Document _document;
        public List<ElementId> CategoryIds;
        public bool MultiSelect;
        public bool retrieveCategoriesWichOnlyAllowParameterBinding;
        public bool DoNotCheckForElementsInModel;
        public List<Category> SelectedCategories = new List<Category>();

        public ModifyElementsCategories(Document document) { _document = document; }

        public bool PromptSelectCategoryWithCategoryGroupingTabs() => PromptSelectCategoryWithCategoryGroupingTabs(null);

        /// <summary>
        /// Lists the categories (those of CategoryIds when given; else the model categories, only
        /// those holding elements unless DoNotCheckForElementsInModel; model categories all take
        /// parameter bindings); true when the user chose some.
        /// </summary>
        public bool PromptSelectCategoryWithCategoryGroupingTabs(string caption)
        {
            // Every enum value except INVALID and project information is looked up in the
            // document's settings. It is kept only if it is in CategoryIds (when given) and,
            // unless the check is switched off, if some element of the model carries it.
            var categories = Enum.GetValues(typeof(BuiltInCategory)).Cast<BuiltInCategory>().Where(c => c != BuiltInCategory.INVALID && c != BuiltInCategory.OST_ProjectInformation)
                .Select(c => _document.Settings.Categories[c])
                .Where(c => CategoryIds == null || CategoryIds.Contains(c.Id))
                .Where(c => DoNotCheckForElementsInModel || new FilteredElementCollector(_document).ToElements().Any(e => e.Category?.Id == c.Id))
                .OrderBy(c => c.Name).ToList();
            // Check boxes appear only in multi-select mode, where checked items are read; single
            // mode reads the selected item, and HideSelection off keeps it visible after focus
            // leaves.
            var list = new ListView { Dock = DockStyle.Fill, View = System.Windows.Forms.View.List, CheckBoxes = MultiSelect, MultiSelect = MultiSelect, HideSelection = false };
            foreach (var category in categories) list.Items.Add(new ListViewItem(category.Name) { Tag = category });
            var ok = new Button { Text = Ac.Mui.Localization.GetString("buttonOK", "OK"), DialogResult = DialogResult.OK, Dock = DockStyle.Bottom };
            using (var form = new Form { Text = caption ?? Ac.Mui.Localization.GetString("FormSelectCategories", "Categories"), Width = 320, Height = 420, AcceptButton = ok })
            {
                // The list is added before the button, and WinForms docks from the end of the
                // collection backwards, so the button takes the bottom strip and the list fills
                // the rest.
                form.Controls.AddRange(new Control[] { list, ok });
                // Cancelling or closing the form leaves SelectedCategories as it was and returns
                // false.
                if (form.ShowDialog() != DialogResult.OK) return false;
                var chosen = MultiSelect ? list.CheckedItems.Cast<ListViewItem>() : list.SelectedItems.Cast<ListViewItem>();
                SelectedCategories = chosen.Select(i => (Category)i.Tag).ToList();
            }
            // Confirming with nothing chosen empties SelectedCategories and returns false.
            return SelectedCategories.Count > 0;
        }
    }
}
