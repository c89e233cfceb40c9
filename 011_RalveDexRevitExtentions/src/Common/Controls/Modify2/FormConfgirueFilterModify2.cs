/*
 * A user control lets the user check groups of fields, then check and order the fields, and a
 * dialog hosts it and saves the result. Fill loads both lists with _isLoaded off, so rebuilding
 * the lists does not call back into RefreshFieldData. After loading, checking a group rebuilds the
 * field list from the fields of the checked groups and keeps the current checks and order. The
 * arrow buttons move the single selected field. GetSelected reads the checked items in list order,
 * and that order is what the form stores on OK.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using RalveDex.Revit.Extentions.Common.Controls.DataSerializations;

namespace RalveDex.Revit.Extentions.Common.Controls.Modify2
{
    /// <summary>Choosing the grouping fields: the groups of fields offered, and the fields, checked and in order.</summary>
    public class ElementFilterControlModify2 : UserControl
    {
        public ListView listViewGroups = new ListView { Dock = DockStyle.Top, Height = 80, View = View.List, CheckBoxes = true };
        public ListView listViewFields = new ListView { Dock = DockStyle.Fill, View = View.List, CheckBoxes = true, MultiSelect = false, HideSelection = false };
        public Button buttonUp = new Button { Text = "▲", Dock = DockStyle.Top, Enabled = false };
        public Button buttonDown = new Button { Text = "▼", Dock = DockStyle.Top, Enabled = false };
        public bool _isLoaded;
        public ElementFilter _filter;
        public ElementFilterSelected _filterSelected;

        public ElementFilterControlModify2()
        {
            var moves = new Panel { Dock = DockStyle.Right, Width = 40 };
            moves.Controls.AddRange(new Control[] { buttonDown, buttonUp });
            Controls.AddRange(new Control[] { listViewFields, moves, listViewGroups });
            listViewFields.ItemCheck += (s, e) => listViewFields_ItemCheck(s, e);
            listViewFields.ItemSelectionChanged += (s, e) => listViewFields_ItemSelectionChanged(s, e);
            listViewGroups.ItemChecked += (s, e) => listViewGroups_ItemChecked(s, e);
            buttonUp.Click += (s, e) => Move(-1);
            buttonDown.Click += (s, e) => Move(1);
        }

        /// <summary>Lists the groups (checked as chosen) and their fields.</summary>
        public void Fill(ElementFilter filter, ElementFilterSelected filterSelected)
        {
            // While this is false, listViewGroups_ItemChecked does not call RefreshFieldData as
            // items are added; it turns true only at the end of Fill.
            _isLoaded = false;
            _filter = filter;
            // A null choice becomes an empty one, so the Contains checks and the later assignment
            // to its Fields still work.
            _filterSelected = filterSelected ?? new ElementFilterSelected();
            listViewGroups.Items.Clear();
            // A group starts checked when it is stored as chosen, or when it is the filter's only
            // group.
            foreach (var group in filter.Groups)
                listViewGroups.Items.Add(new ListViewItem(Ac.Mui.Localization.GetString(group.mlCode, group.Name)) { Tag = group.Name, Checked = _filterSelected.Groups.Contains(group.Name) || filter.Groups.Count == 1 });
            listViewFields.Items.Clear();
            // Here every field of the filter is listed, whichever groups are checked; the list is
            // narrowed by group only in RefreshFieldData.
            FillFieldsListView(filter, _filterSelected);
            _isLoaded = true;
        }

        /// <summary>The chosen fields in their order, and the checked groups.</summary>
        public ElementFilterSelected GetSelected() => new ElementFilterSelected
        {
            Fields = listViewFields.Items.Cast<ListViewItem>().Where(i => i.Checked).Select(i => (string)i.Tag).ToList(),
            Groups = listViewGroups.Items.Cast<ListViewItem>().Where(i => i.Checked).Select(i => (string)i.Tag).ToList(),
            ConfigurationName = _filterSelected?.ConfigurationName,
        };

        public virtual void listViewFields_ItemCheck(object sender, ItemCheckEventArgs e) { }

        public virtual void listViewFields_ItemSelectionChanged(object sender, ListViewItemSelectionChangedEventArgs e) => SetMoveButtons();

        public virtual void listViewGroups_ItemChecked(object sender, ItemCheckedEventArgs e)
        {
            if (_isLoaded) RefreshFieldData(e.Item);
        }

        /// <summary>The chosen fields first, in their order, then the others.</summary>
        public virtual void FillFieldsListView(ElementFilter filter, ElementFilterSelected filterSelected)
        {
            // Stored names come first, in stored order. A name the filter lacks makes GetField
            // return null, so it is skipped.
            foreach (var name in filterSelected.Fields)
                if (filter.GetField(name) is Field field) AddFieldEPP2(field);
            // Then all fields follow in filter order, and ones already listed are skipped. For
            // example, fields A, B and C with stored [C, A] give C and A checked, then B
            // unchecked.
            foreach (var field in filter.Fields) AddFieldEPP2(field);
        }

        public virtual void AddFieldEPP2(Field field)
        {
            if (!ContainsField(field.Name)) AddNewField(field, _filterSelected.Fields.Contains(field.Name));
        }

        public bool ContainsField(string name) => listViewFields.Items.Cast<ListViewItem>().Any(i => (string)i.Tag == name);

        public void AddNewField(Field field, bool isChecked) =>
            listViewFields.Items.Add(new ListViewItem(Ac.Mui.Localization.GetString(field.mlCode, field.Name)) { Tag = field.Name, Checked = isChecked });

        /// <summary>Lists again the fields of the checked groups (all when the filter has no groups), keeping the checks.</summary>
        public void RefreshFieldData(ListViewItem groupItem)
        {
            // Before the list is cleared, the checked fields are saved in their current order, so
            // both the checks and the order survive the rebuild.
            var selected = GetSelected();
            _filterSelected.Fields = selected.Fields;
            var groups = selected.Groups;
            listViewFields.Items.Clear();
            // A field is kept when the filter has no groups, or when one of its GroupCollection
            // names equals a checked group's Name. A checked field whose groups are all unchecked
            // is no longer listed, so the next GetSelected drops it.
            var visible = new ElementFilter { Fields = _filter.Fields.Where(f => _filter.Groups.Count == 0 || f.GroupCollection.Any(groups.Contains)).ToList(), Groups = _filter.Groups };
            FillFieldsListView(visible, _filterSelected);
        }

        public void SetMoveButtons()
        {
            var index = listViewFields.SelectedIndices.Count == 1 ? listViewFields.SelectedIndices[0] : -1;
            buttonUp.Enabled = index > 0;
            // With three items and index 2 selected, Up is enabled and Down is not; with nothing
            // selected, both are off.
            buttonDown.Enabled = index >= 0 && index < listViewFields.Items.Count - 1;
        }

        void Move(int step)
        {
            if (listViewFields.SelectedItems.Count != 1) return;
            var item = listViewFields.SelectedItems[0];
            // The target index is taken before removal, and the buttons are disabled at the ends,
            // so it stays inside the list. For example, moving index 1 down in three items removes
            // it and inserts it at 2, the end.
            var index = item.Index + step;
            listViewFields.Items.Remove(item);
            listViewFields.Items.Insert(index, item);
            // Reselecting keeps the moved item as the target of the next click; SetMoveButtons
            // then reflects its new position.
            item.Selected = true;
            SetMoveButtons();
        }
    }
}

namespace RalveDex.Revit.Extentions.Common.Controls
{
    using RalveDex.Revit.Extentions.Common.Controls.Modify2;

    /// <summary>The grouping dialog: on OK the chosen fields are stored for the filter.</summary>
    public class FormConfgirueFilterModify2 : Form
    {
        public ElementFilterControlModify2 FilterControl = new ElementFilterControlModify2 { Dock = DockStyle.Fill };
        public Button buttonOK = new Button { Text = Ac.Mui.Localization.GetString("buttonOK", "OK"), DialogResult = DialogResult.OK, Dock = DockStyle.Right };
        public Button buttonCancel = new Button { Text = Ac.Mui.Localization.GetString("buttonCancel", "Cancel"), DialogResult = DialogResult.Cancel, Dock = DockStyle.Right };
        readonly ElementFilter _filter;

        public FormConfgirueFilterModify2(ElementFilter filter, ElementFilterSelected filterSelected, string caption)
        {
            _filter = filter;
            Text = caption;
            Width = 360;
            Height = 420;
            var buttons = new Panel { Dock = DockStyle.Bottom, Height = 30 };
            buttons.Controls.AddRange(new Control[] { buttonOK, buttonCancel });
            Controls.AddRange(new Control[] { FilterControl, buttons });
            // Enter and Esc act as OK and Cancel, and each button's DialogResult closes the form.
            AcceptButton = buttonOK;
            CancelButton = buttonCancel;
            FilterControl.Fill(filter, filterSelected);
            // Only OK stores the choice, under the filter's SerializationName; Cancel leaves the
            // stored choice as it was.
            buttonOK.Click += (s, e) => _filter.SerializeSelected(FilterControl.GetSelected());
        }
    }
}
