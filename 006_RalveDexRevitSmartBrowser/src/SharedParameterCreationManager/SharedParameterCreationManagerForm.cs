/*
 * Lists every definition in the shared parameter file as one table row, shows the rows in an
 * editable grid, and creates the ticked ones in the active document when the dialog closes with
 * OK. The constructor fills the table and hooks FormClosing. ReturnOnlySelectedRows and
 * CategoriesForParameterCreation have to be set before the form closes, because the closing
 * handler reads them. ValueFits runs on every ticked row before CreateParameters changes the
 * document, so one bad value means nothing is created.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using RalveDex.Revit.Extentions.Common.Controls;
using RalveDex.Revit.SmartBrowser.ModifyManager;
using RalveDex.Utilities;

namespace RalveDex.Revit.SmartBrowser.SharedParameterCreationManager
{
    /// <summary>Columns of the shared parameter list (the first five are the ones its controller offers).</summary>
    public static class SharedCreationManagerConstants
    {
        /// <summary>
        /// Each value names a DataTable column, and rows are read back by these names, so changing
        /// one here changes every lookup with it.
        /// </summary>
        public const string column_FilePath = "globalCaptionFileName";
        public const string column_Group = "globalCaptionGroup";
        public const string column_ParameterName = "globalCaptionParameterName";
        public const string column_ParameterType = "globalCaptionParameterType";
        public const string column_ParameterGroup = "globalCaptionParameterGroup";
        public const string column_Select = "Select";
        public const string column_IsInstance = "IsInstance";
        public const string column_ParameterValue = "ParameterValue";
        public const string column_ParameterFormula = "ParameterFormula";
        public const string column_ParameterDefinition = "ParameterDefinition";
        public const string column_BuiltInStorageType = "BuiltInStorageType";
        public const string column_BuiltInUnits = "BuiltInUnits";
    }

    /// <summary>
    /// The definitions of the host's shared parameter file, to tick the ones wanted (instance or
    /// type, group, value, formula); on OK they are added to the family, or bound to the categories
    /// given in a project, unless only the rows ticked are asked for.
    /// </summary>
    public partial class SharedParameterCreationManagerForm : Form
    {
        public BidBrowserModify2 bidBrowser = new BidBrowserModify2 { Dock = DockStyle.Fill };
        /// <summary>
        /// When true, closing with OK neither checks nor creates anything, and the caller reads
        /// GetSelectedRowsForCreation itself.
        /// </summary>
        public bool ReturnOnlySelectedRows;
        /// <summary>
        /// Read only for a project document; left null, the parameters are bound with an empty
        /// category list.
        /// </summary>
        public List<Category> CategoriesForParameterCreation;
        readonly UIApplication _uiApp;
        readonly DataTable _table = new DataTable();

        /// <summary>
        /// Built again on each read, so it shows the grid's edits once they are committed.
        /// </summary>
        public List<DataRow> GetSelectedRowsForCreation => _table.Rows.Cast<DataRow>().Where(r => r.GetValueBool(SharedCreationManagerConstants.column_Select)).ToList();

        public SharedParameterCreationManagerForm(UIApplication uiApp)
        {
            _uiApp = uiApp;
            Text = Ac.Mui.Localization.GetString("CreateSharedParameters");
            Width = 800;
            Height = 500;
            // Taken when the form opens and used later by the closing handler, so parameters go to
            // this document even if another becomes active.
            var document = uiApp.ActiveUIDocument.Document;
            // Rows.Add below gives its values by column position, so the order of these seven text
            // columns and the five that follow must stay in step with it.
            foreach (var name in new[] { SharedCreationManagerConstants.column_FilePath, SharedCreationManagerConstants.column_Group, SharedCreationManagerConstants.column_ParameterName, SharedCreationManagerConstants.column_ParameterType, SharedCreationManagerConstants.column_ParameterGroup, SharedCreationManagerConstants.column_ParameterValue, SharedCreationManagerConstants.column_ParameterFormula })
                _table.Columns.Add(name, typeof(string));
            _table.Columns.Add(SharedCreationManagerConstants.column_Select, typeof(bool));
            _table.Columns.Add(SharedCreationManagerConstants.column_IsInstance, typeof(bool));
            _table.Columns.Add(SharedCreationManagerConstants.column_ParameterDefinition, typeof(object));
            _table.Columns.Add(SharedCreationManagerConstants.column_BuiltInStorageType, typeof(object));
            _table.Columns.Add(SharedCreationManagerConstants.column_BuiltInUnits, typeof(object));
            // A null file is treated as having no groups, which leaves the list empty.
            var file = uiApp.Application.OpenSharedParameterFile();
            foreach (var group in file?.Groups ?? Enumerable.Empty<DefinitionGroup>())
                foreach (var definition in group.Definitions)
                {
                    // Only a length definition gets the document's display units for length; every
                    // other row gets DUT_UNDEFINED, which CreateParameters passes on when it sets
                    // a value.
                    var unitType = RalveDex.ElementUtils.RevitUnitUtils.UnitTypeEnumerator.GetUnitType(definition.ParameterType);
                    // A definition with an INVALID group is shown under PG_DATA's label, so the
                    // group column always holds a label that can be mapped back later.
                    _table.Rows.Add(uiApp.Application.SharedParametersFilename, group.Name, definition.Name, LabelUtils.GetLabelFor(definition.ParameterType), LabelUtils.GetLabelFor(definition.ParameterGroup == BuiltInParameterGroup.INVALID ? BuiltInParameterGroup.PG_DATA : definition.ParameterGroup),
                        null, null, false, false, definition, DataManager.StorageTypeOf(definition.ParameterType),
                        unitType == UnitType.UT_Length ? document.GetUnits().GetFormatOptions(unitType).DisplayUnits : DisplayUnitType.DUT_UNDEFINED);
                }
            Controls.Add(bidBrowser);
            DialogButtons.Add(this);
            // The grid gets these seven columns to show; the definition, storage type and units
            // stay in the table as data for closing.
            bidBrowser.Init(uiApp, _table, new List<string> { SharedCreationManagerConstants.column_Select, SharedCreationManagerConstants.column_ParameterName, SharedCreationManagerConstants.column_ParameterType,
                SharedCreationManagerConstants.column_IsInstance, SharedCreationManagerConstants.column_ParameterGroup, SharedCreationManagerConstants.column_ParameterValue, SharedCreationManagerConstants.column_ParameterFormula },
                new SharedParameterCreationManagerFormControler());
            FormClosing += (s, e) =>
            {
                // Commits the cell being edited, so a value or tick typed just before OK is in the
                // table when it is read.
                bidBrowser.dataGridView.EndEdit();
                // Cancel, or a caller that only wants the selection, skips both the check and the
                // creation.
                if (DialogResult != DialogResult.OK || ReturnOnlySelectedRows) return;
                // a value that is no number keeps the list open, before anything is created
                var wrong = GetSelectedRowsForCreation.FirstOrDefault(r => !ValueFits(r));
                if (wrong != null)
                {
                    MessageBox.Show(string.Format(Ac.Mui.Localization.GetString("messageValueIsNotNumber", "The value of {0} is not a number."), wrong[SharedCreationManagerConstants.column_ParameterName]), Text, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    // Cancelling the close keeps the form open with its edits, so the value can be
                    // corrected; nothing has been created yet.
                    e.Cancel = true;
                    return;
                }
                CreateParameters(document);
            };
        }

        /// <summary>True unless the row gives a value (and no formula) that its numeric parameter can't take.</summary>
        static bool ValueFits(DataRow row)
        {
            // An unedited cell holds null or DBNull, and the as cast turns both into null.
            var value = row[SharedCreationManagerConstants.column_ParameterValue] as string;
            // An empty value gives nothing to set, and a formula replaces the value in
            // CreateParameters, so neither case is checked.
            if (string.IsNullOrEmpty(value) || !string.IsNullOrWhiteSpace(row[SharedCreationManagerConstants.column_ParameterFormula] as string)) return true;
            // The column holds the boxed StorageType from StorageTypeOf; anything else gives null
            // and falls to default.
            switch (row[SharedCreationManagerConstants.column_BuiltInStorageType] as StorageType?)
            {
                // Invariant culture means "2.5" and "1e3" pass while "2,5" and "1,000" fail,
                // whatever the user's locale.
                case StorageType.Double: return double.TryParse(value, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out _);
                // Element id values must be whole numbers within int range: "42" passes, and "4.2"
                // or "3000000000" fails.
                case StorageType.Integer: case StorageType.ElementId: return int.TryParse(value, System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.InvariantCulture, out _);
                default: return true;
            }
        }

        /// <summary>Adds the ticked definitions to the family (with value and formula) or binds them to the categories.</summary>
        void CreateParameters(Document document)
        {
            // Fetched once and reused to map each row's group label back to a built-in group.
            var groups = RalveDex.ElementUtils.ParameterUtils.GetListOfStandardGroupes();
            foreach (var row in GetSelectedRowsForCreation)
            {
                var definition = (ExternalDefinition)row[SharedCreationManagerConstants.column_ParameterDefinition];
                var isInstance = row.GetValueBool(SharedCreationManagerConstants.column_IsInstance);
                // In a project each ticked row is bound through the shared helper; the row's
                // group, value and formula are not used there.
                if (!document.IsFamilyDocument)
                {
                    RalveDex.Revit.Extentions.Utilities.SharedParameters.CreateSharedParameter(document, definition, isInstance, CategoriesForParameterCreation ?? new List<Category>());
                    continue;
                }
                var manager = document.FamilyManager;
                // A family parameter that already has this name makes the row be skipped, so a
                // second run adds no duplicate.
                if (manager.get_Parameter(definition.Name) != null) continue;
                // The label from the group column is turned back into a built-in group, with
                // INVALID given as the fallback.
                var group = RalveDex.ElementUtils.ParameterUtils.FindParameterBuiltInGroup(groups, row[SharedCreationManagerConstants.column_ParameterGroup].ToString(), BuiltInParameterGroup.INVALID);
                var parameter = manager.AddParameter(definition, group, isInstance);
                var formula = row[SharedCreationManagerConstants.column_ParameterFormula] as string;
                // A formula wins over a value, and a value is set only when the family has a
                // current type to hold it.
                if (!string.IsNullOrWhiteSpace(formula)) manager.SetFormula(parameter, formula);
                else if (row[SharedCreationManagerConstants.column_ParameterValue] is string value && value != "" && manager.CurrentType != null)
                    ParameterUtils.FamilyUtility.SetValue(document, parameter, value, (DisplayUnitType)row[SharedCreationManagerConstants.column_BuiltInUnits]);
            }
        }
    }
}
