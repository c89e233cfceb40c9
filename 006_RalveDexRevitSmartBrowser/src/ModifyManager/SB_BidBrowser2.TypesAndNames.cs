/*
 * Stages type deletions, type renames and family renames on the in-memory family list
 * UserFamilies, driven by the rows selected in dataGridView. Each handler follows the same path:
 * it resolves rows to oFamily objects by matching the FullPath cell against oPath, and sets
 * FamilyStatus or TypeStatus with an ActionStatus (keeping old names in lists). It then refreshes
 * the grid's rows through DataManager.UpdateDataTableEntries and appends a timestamped, localized
 * line to a duplicate of _xmlController.XmlInformation. That copy goes to ReininBrowserData as the
 * final step. When the shared steps counter is zero, the copied ModificationDescription is cleared
 * before the new line is appended.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RalveDex.Revit.Extentions.Common.Controls;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System.Windows.Forms;
using RalveDex.Revit.Extentions;
using RalveDex.Revit.Extentions.Utilities;
using RalveDex.Revit.SmartBrowser.CgTraderWeb;
using RalveDex.Revit.SmartBrowser.Forms;
using RalveDex.T4RAdds;
using Document = Autodesk.Revit.DB.Document;
using RalveDex.Revit.SmartBrowser.ModificationStatusManger;
using RalveDex.Utilities;
using Ac.Mui;
using Ac.Gui;
using Ac.Mui.IO;
using RalveDex.Common;
using RalveDex.Revit.SmartBrowser.CgTraderService;
using RalveDex.ElementExtentions;
using RalveDex.Utilities.Zip;
using RalveDex.Revit.SmartBrowser.Managers;
using System.Data;
using RalveDex.Revit.SmartBrowser.XMLDataClases;
using Ac.Config;

namespace RalveDex.Revit.SmartBrowser.ModifyManager
{
    public partial class SB_BidBrowser2 : BidBrowserModify2
    {
        /// <summary>
        /// Marks the selected types for deletion, but only in families where fewer than all of
        /// their types are selected. Any exception is swallowed, so a failure leaves the browser
        /// unchanged without notice.
        /// </summary>
        private void menuItemDeleteType_Click(object sender, EventArgs e)
        {
            try
            {
                // Nothing happens when no rows are selected.
                var familyTypeInfos = GetSelectedRows();
                if (familyTypeInfos != null && familyTypeInfos.Count > 0)
                {
                    // Keyed by family path; collects the type names selected for each family.
                    Dictionary<string, List<string>> typesForDelete = new Dictionary<string, List<string>>();
                    // Holds the first oFamily found for each path, so the second loop can compare
                    // selected counts with the family's type count.
                    Dictionary<string, oFamily> familyInfos = new Dictionary<string, oFamily>();


                    foreach (DataGridViewRow row in familyTypeInfos)
                    {
                        try
                        {
                            // A row whose FullPath cell is null, or whose type cell is not a
                            // FamilyTypeInfo, throws here or below and is skipped by the inner
                            // catch without affecting other rows.
                            var selectedFamilies = UserFamilies.OFamily.Where(f => f.oPath.Equals(row.Cells[GlobalConstants.ColumnName_FullPath].Value.ToString()));

                            if (selectedFamilies != null && selectedFamilies.Count() > 0)
                            {
                                // When several families share a path, only the first is used.
                                var selectedFamily = selectedFamilies.First();
                                // The first row of a family creates both dictionary entries, so
                                // later rows of the same family only append to the list.
                                if (!familyInfos.ContainsKey(selectedFamily.oPath))
                                {
                                    familyInfos.Add(selectedFamily.oPath, selectedFamily);
                                    typesForDelete.Add(selectedFamily.oPath, new List<string>());
                                }

                                // The type name comes from the FamilyTypeInfo object stored in the
                                // ZALTEZACurrentFamilyTypeInfo cell, not from the visible type
                                // name column.
                                typesForDelete[selectedFamily.oPath].Add(((FamilyTypeInfo)row.Cells[GlobalConstants.ColumnName_ZALTEZACurrentFamilyTypeInfo].Value).typeName);
                            }
                        }
                        catch
                        {
                            //Ignore It
                        }
                    }

                    // Set once the user has answered Yes to the all-types prompt; after that, no
                    // further prompt is shown for other families.
                    bool deletedItemsInFamily = false;
                    // Becomes true when at least one type of a partially selected family matches,
                    // which decides between marking types and showing the "nothing deleted"
                    // message.
                    bool deletedTypeForFamilyExist = false;
                    // Unique "Family -> Type" entries that feed the history text.
                    var deleteTypeInfostring = new List<string>();

                    foreach (var typesForDelete1 in typesForDelete)
                    {
                        #region Check if we always delete all types from a family

                        // Selecting every type of a family is detected only by count. For example,
                        // 3 selected of 3 types triggers the prompt, while 2 of 3 goes to the else
                        // branch. Families whose whole list is selected are never marked, whatever
                        // the answer.
                        if (typesForDelete1.Value.Count == familyInfos[typesForDelete1.Key].Types.Count && !deletedItemsInFamily)
                        {
                            // The answer only changes deletedItemsInFamily; it does not mark any
                            // type.
                            if (MessageBox.Show(
                                string.Format(Localization.GetString("messageCanNotDeleteAllTypes"),
                                    familyInfos[typesForDelete1.Key].oFamilyName),
                                CurrentComponent.Component.DisplayName, MessageBoxButtons.YesNo, MessageBoxIcon.Asterisk) == DialogResult.Yes)
                            {
                                deletedItemsInFamily = true;
                            }
                        }

                        #endregion

                        #region If not all types will be deleted than everything is ok

                        else if (typesForDelete1.Value.Count != familyInfos[typesForDelete1.Key].Types.Count)
                        {
                            // The family is looked up again by path rather than reusing
                            // familyInfos; the first match is taken, as in the first loop.
                            var selectedFamilies = UserFamilies.OFamily.Where(f => f.oPath.Equals(typesForDelete1.Key));

                            if (selectedFamilies != null && selectedFamilies.Count() > 0)
                            {
                                var selectedFamily = selectedFamilies.First();
                                foreach (string typeInfoValue in typesForDelete1.Value)
                                {
                                    foreach (var type in selectedFamily.Types)
                                    {
                                        if (type.TypeName.Equals(typeInfoValue))
                                        {
                                            // The pair is only recorded for the history text here;
                                            // marking happens in the second pass, after the
                                            // description is built.
                                            string resultValue = selectedFamily.oFamilyName + " -> " + type.TypeName;

                                            // Avoids a duplicate line when the same type name was
                                            // selected more than once or matches several types.
                                            if (!deleteTypeInfostring.Contains(resultValue))
                                            {
                                                deleteTypeInfostring.Add(resultValue);
                                            }

                                            if (!deletedTypeForFamilyExist)
                                            {
                                                deletedTypeForFamilyExist = true;
                                            }
                                        }
                                    }
                                }
                            }
                        }

                        #endregion
                    }

                    // Marking and refresh happen only when at least one type matched; otherwise
                    // the user is told that nothing was set as deleted.
                    if (deletedTypeForFamilyExist)
                    {
                        // Changes go into a copy of the current XML information, which is then
                        // handed to ReininBrowserData.
                        XMLInformation modXMLinformation = XMLInformation.DublicateXMLInformation(_xmlController.XmlInformation);

                        string actionValue = string.Empty;

                        // Joins the entries with "\n" and no trailing newline; for example, two
                        // entries give "A -> T1\nA -> T2".
                        for (int i = 0; i < deleteTypeInfostring.Count; i++)
                        {
                            if (i != deleteTypeInfostring.Count - 1)
                            {
                                actionValue = actionValue + deleteTypeInfostring[i] + "\n";
                            }
                            else
                            {
                                actionValue = actionValue + deleteTypeInfostring[i];
                            }
                        }

                        // The localized template receives the hours-and-minutes timestamp and the
                        // joined list as its two arguments.
                        string actionTextV1 = string.Format(Localization.GetString("messageDeletedTypes"),
                            Functions.GetTimestampWithHoursAndMinutes(DateTime.Now, false), actionValue);

                        // With steps at zero, the inherited description is discarded, so the new
                        // history starts with this action.
                        if (steps == 0)
                        {
                            modXMLinformation.ModificationDescription = string.Empty;
                        }
                        // Each action is separated from earlier text by a blank line; after a
                        // reset, the description therefore starts with "\n\n".
                        modXMLinformation.ModificationDescription = modXMLinformation.ModificationDescription + "\n\n" + actionTextV1;

                        // Second pass, with the same count filter as the first loop, so exactly
                        // the families listed in the history text are marked.
                        foreach (var typesForDelete1 in typesForDelete)
                        {
                            if (typesForDelete1.Value.Count != familyInfos[typesForDelete1.Key].Types.Count)
                            {
                                var selectedFamilies = UserFamilies.OFamily.Where(f => f.oPath.Equals(typesForDelete1.Key));

                                if (selectedFamilies != null && selectedFamilies.Count() > 0)
                                {
                                    var selectedFamily = selectedFamilies.First();

                                    foreach (string typeInfoValue in typesForDelete1.Value)
                                    {
                                        foreach (var type in selectedFamily.Types)
                                        {
                                            if (type.TypeName.Equals(typeInfoValue))
                                            {
                                                // A type without status gets a fresh
                                                // FamilyAndTypeInfo before its action is set.
                                                if (type.TypeStatus == null)
                                                {
                                                    type.TypeStatus = new FamilyAndTypeInfo();
                                                }

                                                // Only the action is set; the type stays in
                                                // selectedFamily.Types.
                                                type.TypeStatus.action = ActionStatus.DeleteType;

                                            }
                                        }
                                    }

                                    // Refreshes the table rows of this family, once per family,
                                    // after all its types are marked.
                                    DataManager.UpdateDataTableEntries(ref _dataTable, selectedFamily, _document, UserFamilies, ref _currentDataGridRows);
                                }
                            }
                        }

                        // Runs once after all families are marked.
                        ReininBrowserData(null, modXMLinformation, false, true, true);
                    }
                    else
                    {
                        // Shown when every selected family had all of its types selected, or when
                        // no selected name matched a type.
                        MessageBox.Show(Localization.GetString("messageNoTypeWasSetAsDeleted"),
                            CurrentComponent.Component.DisplayName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    }
                }
            }
            catch
            {
                //Ignore It
            }
        }

        /// <summary>
        /// Renames the selected types to a single name entered by the user. Exceptions are
        /// swallowed.
        /// </summary>
        private void menuItemRenameTypeName_Click(object sender, EventArgs e)
        {
            try
            {
                // The dialog is created once and reused on every pass of the loop below, so an
                // invalid entry is shown again for editing.
                FormGetValue form = new FormGetValue($"{Localization.GetString("menuItemRenameTypeName")}", typeof(string));
                // Pre-filled from the row of the first selected cell only, even when several rows
                // are selected.
                form.TexBoxValue.Text = dataGridView.SelectedCells[0].OwningRow.Cells[GlobalConstants.ColumnName_TypeName].Value.ToString();
                // The loop repeats only when the entered name fails validation; OK with a valid
                // name, or any other dialog result, ends it at the break below.
                while (true)
                {
                    form.ShowDialog();
                    if (form.DialogResult == DialogResult.OK)
                    {
                        // The trimmed text is checked together with the message keys for an empty
                        // name and for invalid symbols; a false result leads to continue and shows
                        // the dialog again.
                        if (FamilySymbolUtilities.CheckForValidName(form.TexBoxValue.Text.Trim(), true, Localization.GetString("messageEmptyName"), Localization.GetString("messageValidSymbols")))
                        {

                            // Every selected row is renamed to the same new name, each within its
                            // own family.
                            List<DataGridViewRow> familyTypeInfos = GetSelectedRows();
                            bool modifyType = false;

                            XMLInformation modXMLinformation = XMLInformation.DublicateXMLInformation(_xmlController.XmlInformation);

                            string actionValue = string.Empty;
                            // Tracks whether a family line has already been written, so later
                            // family names get a leading "\n" in the history text.
                            bool firstAction = false;

                            foreach (var row in familyTypeInfos)
                            {
                                // Reset per row; a false value skips the rename for that row only.
                                bool modification = true;
                                var selectedFamilies = UserFamilies.OFamily.Where(f => f.oPath.Equals(row.Cells[GlobalConstants.ColumnName_FullPath].Value.ToString()));
                                string familyName = string.Empty;

                                if (selectedFamilies != null && selectedFamilies.Count() > 0)
                                {
                                    List<oType> modificationTypeItems = new List<oType>();
                                    // Only the first family matching the path is examined, because
                                    // of the unconditional break at the end of the loop body.
                                    foreach (var selectedFamily in selectedFamilies)
                                    {
                                        // A family whose only type is named like the family itself
                                        // is left alone.
                                        if (selectedFamily.Types.Count == 1 && selectedFamily.Types[0].TypeName.Equals(selectedFamily.oFamilyName))
                                        {
                                            modification = false;
                                            break;
                                        }

                                        foreach (var type in selectedFamily.Types)
                                        {
                                            if (type.TypeName.Equals(row.Cells[GlobalConstants.ColumnName_TypeName].Value.ToString()))
                                            {
                                                // The name check covers every type in the family,
                                                // including the one being renamed. Entering a type's
                                                // current name therefore reports that the name
                                                // exists and skips the row.
                                                foreach (var innerType in selectedFamily.Types)
                                                {
                                                    // Comparison is exact and case-sensitive, as with
                                                    // string.Equals.
                                                    if (innerType.TypeName.Equals(form.TexBoxValue.Text.Trim()))
                                                    {
                                                        MessageBox.Show(string.Format(Localization.GetString("messageTypeNameExists"),
                                                            selectedFamily.oFamilyName, innerType.TypeName),
                                                            CurrentComponent.Component.DisplayName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                                                        modification = false;
                                                    }
                                                }

                                                if (modification)
                                                {
                                                    // familyName is set once per row. For example, a
                                                    // second row of family B gives "\nB", so its line
                                                    // starts on a new line.
                                                    if (string.IsNullOrWhiteSpace(familyName))
                                                    {
                                                        familyName = selectedFamily.oFamilyName;
                                                        // Only rows after the first that pass the checks get
                                                        // the "\n" prefix.
                                                        if (firstAction)
                                                        {
                                                            familyName = "\n" + selectedFamily.oFamilyName;
                                                        }

                                                        firstAction = true;
                                                    }

                                                    modificationTypeItems.Add(type);
                                                }
                                            }
                                        }

                                        // Stops after the first family with this path.
                                        break;
                                    }

                                    if (modification)
                                    {
                                        // Builds lines of the form "Family : Old->New". For
                                        // example, rows A/T1 and B/T2 renamed to X give "A :
                                        // T1->X" followed by "\nB : T2->X".
                                        for (int i = 0; i < modificationTypeItems.Count; i++)
                                        {
                                            if (i != modificationTypeItems.Count - 1)
                                            {
                                                actionValue = actionValue + familyName + " : " + modificationTypeItems[i].TypeName + "->" + form.TexBoxValue.Text.Trim() + "\n";
                                            }
                                            else
                                            {
                                                actionValue = actionValue + familyName + " : " + modificationTypeItems[i].TypeName + "->" + form.TexBoxValue.Text.Trim();
                                            }
                                        }

                                        // Again only the first matching family is changed, because
                                        // of the break after the refresh.
                                        foreach (var selectedFamily in selectedFamilies)
                                        {
                                            foreach (var type in selectedFamily.Types)
                                            {
                                                if (type.TypeName.Equals(row.Cells[GlobalConstants.ColumnName_TypeName].Value.ToString()))
                                                {
                                                    if (type.TypeStatus == null)
                                                    {
                                                        type.TypeStatus = new FamilyAndTypeInfo();
                                                    }

                                                    type.TypeStatus.action = ActionStatus.RenameType;

                                                    // OldTypeName is a list, so repeated renames of one
                                                    // type keep every earlier name in order.
                                                    if (type.TypeStatus.OldTypeName == null)
                                                    {
                                                        type.TypeStatus.OldTypeName = new List<string>();
                                                    }

                                                    // The current name is stored before it is
                                                    // overwritten on the next line.
                                                    type.TypeStatus.OldTypeName.Add(type.TypeName);
                                                    type.TypeName = form.TexBoxValue.Text.Trim();
                                                    modificationTypeItems.Add(type);
                                                }
                                            }

                                            // The table is refreshed for the changed family before
                                            // moving to the next selected row.
                                            DataManager.UpdateDataTableEntries(ref _dataTable, selectedFamily, _document, UserFamilies, ref _currentDataGridRows);
                                            modifyType = true;
                                            break;
                                        }
                                    }
                                }
                            }

                            // The history is written and the browser reloaded only when at least
                            // one row was renamed.
                            if (modifyType)
                            {
                                // Same rule as in the delete handler: with steps at zero, the
                                // copied description is cleared before appending.
                                if (steps == 0)
                                {
                                    modXMLinformation.ModificationDescription = string.Empty;
                                }
                                string actionTextV1 = string.Format(Localization.GetString("messageRenamedTypes"),
                                    Functions.GetTimestampWithHoursAndMinutes(DateTime.Now, false), actionValue);
                                modXMLinformation.ModificationDescription = modXMLinformation.ModificationDescription + "\n\n" + actionTextV1;
                                ReininBrowserData(null, modXMLinformation, false, true, true);
                            }

                            // The form is disposed only on this path, after a valid name was
                            // processed.
                            form.Dispose();
                        }
                        else
                        {
                            // Returns to the top of the loop and shows the same dialog again with
                            // the rejected text.
                            continue;
                        }
                    }

                    // Reached after a valid rename or when the dialog is not confirmed with OK.
                    break;
                }
            }
            catch (Exception)
            {
                //Ignore It
            }
        }

        /// <summary>
        /// Renames the selected types using names built from their parameter values, following a
        /// naming configuration the user picks from the parameters the selected families have in
        /// common. Errors are shown in a message box.
        /// </summary>
        private void menuItemRenameTypeNameByConfiguration_Click(object sender, EventArgs e)
        {
            if (dataGridView.SelectedCells != null && dataGridView.SelectedCells.Count > 0)
            {
                try
                {
                    // Maps each family path to the oType objects selected in the grid; an empty
                    // result ends the handler silently.
                    Dictionary<string, List<oType>> familyTypes = GetFamilyTypesFromSelectedCells();
                    Dictionary<string, List<ParameterData>> allFamilyTypeParameters = new Dictionary<string, List<ParameterData>>();

                    if (familyTypes != null && familyTypes.Count > 0)
                    {
                        foreach (var familyType in familyTypes)
                        {
                            if (familyType.Value != null && familyType.Value.Count > 0)
                            {
                                // All parameters of the selected types of one family are gathered
                                // with the flag set to true, then sorted by name.
                                var familyTypeParameters = oType.GetAllParametersFromFamilyTypes(familyType.Value, true);

                                if (familyTypeParameters != null)
                                {
                                    try
                                    {
                                        // A failure while sorting or adding leaves this family out
                                        // of the common-parameter set.
                                        familyTypeParameters = familyTypeParameters.OrderBy(x => x.ParameterName).ToList();
                                        allFamilyTypeParameters.Add(familyType.Key, familyTypeParameters);
                                    }
                                    catch
                                    {
                                        //Ignore this Exception
                                    }
                                }
                            }
                        }

                        List<ParameterData> parameterInfos = null;

                        // With two or more families, only the parameters they share are offered;
                        // with exactly one, its whole list is used; with none, parameterInfos
                        // stays null and the "no common parameters" message is shown.
                        if (allFamilyTypeParameters != null && allFamilyTypeParameters.Count > 1)
                        {
                            // The common list is sorted again by name before the conversion below,
                            // so the dialog sees a name-ordered list.
                            parameterInfos = ParameterData.CollectCommonParameters(allFamilyTypeParameters);
                        }
                        else if (allFamilyTypeParameters.Count == 1)
                        {
                            parameterInfos = allFamilyTypeParameters.ElementAt(0).Value;
                        }

                        if (parameterInfos != null && parameterInfos.Count > 0)
                        {
                            parameterInfos = parameterInfos.OrderBy(x => x.ParameterName).ToList();
                            // Converts to ParameterInfo for the naming dialog.
                            List<ParameterInfo> parameterInfosForNaming = ParameterData.ConvertParameterDataToParameterInfo(parameterInfos);


                            List<ParameterInfoRename> renameParameterInfos = new List<ParameterInfoRename>();

                            // Each parameter starts with empty prefix and postfix, which the
                            // dialog can then edit.
                            foreach (var item in parameterInfosForNaming)
                            {
                                renameParameterInfos.Add(new ParameterInfoRename("", "", item));
                            }

                            if (renameParameterInfos != null && renameParameterInfos.Count > 0)
                            {
                                FormNamingConfiguration form = new FormNamingConfiguration();
                                form.AllParameters = renameParameterInfos;
                                form.InitializeData();

                                // Cancelling, or confirming with no parameter selected, changes
                                // nothing.
                                if (form.ShowDialog() == DialogResult.OK && form.SelectedParametersForNumbering != null && form.SelectedParametersForNumbering.Count > 0)
                                {
                                    List<ParameterInfoRename> selectedParameterInfos = form.SelectedParametersForNumbering;

                                    XMLInformation modXMLinformation = XMLInformation.DublicateXMLInformation(_xmlController.XmlInformation);


                                    bool renamedTypeExist = false;

                                    string actionValue = string.Empty;

                                    foreach (KeyValuePair<string, List<oType>> familyTypesPair in familyTypes)
                                    {
                                        bool modifyFamily = false;
                                        // The family is found by exact path; a selected family no
                                        // longer in UserFamilies is skipped.
                                        var modifyfamily = UserFamilies.OFamily.Where(f => f.oPath == familyTypesPair.Key).FirstOrDefault();

                                        if(modifyfamily != null)
                                        {
                                            foreach (var familyType in familyTypesPair.Value)
                                            {
                                                if (familyType != null && familyType.Parameters != null && familyType.Parameters.Count > 0)
                                                {
                                                    foreach (var type in modifyfamily.Types)
                                                    {
                                                        // Values are read from the selected oType
                                                        // (familyType), while the rename is applied to the
                                                        // type of the same name in UserFamilies (type).
                                                        if (type != null && type.TypeName == familyType.TypeName && type.Parameters != null && type.Parameters.Count > 0)
                                                        {
                                                            string parameterValue = string.Empty;
                                                            // Segments are concatenated in the order returned by
                                                            // the dialog. For example, Width "900" with prefix
                                                            // "W" and Height "2100" with prefix "x" give
                                                            // "W900x2100".
                                                            foreach (var parameterInfoSort in selectedParameterInfos)
                                                            {
                                                                // Matching uses ParameterData.isEqual against the
                                                                // chosen parameter; a parameter the type lacks
                                                                // contributes nothing.
                                                                ParameterData parameterInfo = familyType.Parameters.Where(pI => pI.isEqual(parameterInfoSort.ParameterInfo)).FirstOrDefault();

                                                                if (parameterInfo != null && !string.IsNullOrWhiteSpace(parameterInfo.ParameterValue))
                                                                {
                                                                    // The appended value is the project-formatted string
                                                                    // from GetParameterValueStringByProject, while the
                                                                    // blank check above uses the raw ParameterValue.
                                                                    parameterValue = parameterValue + parameterInfoSort.Prefix + ParameterData.GetParameterValueStringByProject(parameterInfo, _document, false) + parameterInfoSort.Postfix;
                                                                }
                                                            }

                                                            if (!string.IsNullOrWhiteSpace(parameterValue))
                                                            {
                                                                // When the built name differs from the current one,
                                                                // it is passed by reference to
                                                                // CorrectNameByAddingNumber with the family's types,
                                                                // and the call can change it; an unchanged name is
                                                                // kept as is.
                                                                if (familyType.TypeName != parameterValue)
                                                                {
                                                                    // Because of the ref parameter, the possibly
                                                                    // adjusted name is what is logged and assigned
                                                                    // below.
                                                                    oType.CorrectNameByAddingNumber(ref parameterValue, modifyfamily.Types);
                                                                }

                                                                if(type.TypeStatus == null)
                                                                {
                                                                    type.TypeStatus = new FamilyAndTypeInfo();
                                                                }

                                                                type.TypeStatus.action = ActionStatus.RenameType;

                                                                if(type.TypeStatus.OldTypeName == null)
                                                                {
                                                                    type.TypeStatus.OldTypeName = new List<string>();
                                                                }

                                                                // Unlike the typed rename, every line here ends with
                                                                // "\n", including the last one.
                                                                actionValue = actionValue + modifyfamily.oFamilyName + " : " + type.TypeName + "->" + parameterValue + "\n";
                                                                // The old name is kept in the status list before the
                                                                // new one is assigned, as in the single rename.
                                                                type.TypeStatus.OldTypeName.Add(type.TypeName);
                                                                type.TypeName = parameterValue;
                                                                modifyFamily = true;
                                                                renamedTypeExist = true;

                                                            }
                                                        }

                                                    }
                                                }
                                            }

                                            if (modifyFamily)
                                            {
                                                // Each family's table rows are refreshed once, after
                                                // all of its types are renamed.
                                                DataManager.UpdateDataTableEntries(ref _dataTable, modifyfamily, _document, UserFamilies, ref _currentDataGridRows);
                                            }
                                        }

                                    }

                                    // If no type produced a non-blank name, no history entry is
                                    // written and the browser is not reloaded.
                                    if (renamedTypeExist)
                                    {
                                        if (steps == 0)
                                        {
                                            modXMLinformation.ModificationDescription = string.Empty;
                                        }
                                        string actionTextV1 = string.Format(Localization.GetString("messageRenamedTypes"),
                                            Functions.GetTimestampWithHoursAndMinutes(DateTime.Now, false), actionValue);
                                        modXMLinformation.ModificationDescription = modXMLinformation.ModificationDescription + "\n\n" + actionTextV1;
                                        ReininBrowserData(null, modXMLinformation, false, true, true);
                                    }

                                }
                            }
                        }
                        else
                        {
                            // Also reached when parameters were collected but
                            // CollectCommonParameters returned an empty or null list.
                            MessageBox.Show(Localization.GetString("messageNoCommonParameters"),
                                CurrentComponent.Component.DisplayName, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Only the exception message is shown; changes made before the failure are
                    // kept in UserFamilies.
                    MessageBox.Show(ex.Message, CurrentComponent.Component.DisplayName, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                }
            }
        }

        /// <summary>
        /// Renames the family of the first selected cell's row. Exceptions are swallowed.
        /// </summary>
        private void menuItemRenameFamilyName_Click(object sender, EventArgs e)
        {

            try
            {
                FormGetValue form = new FormGetValue($"{Localization.GetString("menuItemRenameFamilyName")}", typeof(string));
                // Pre-filled with the current family name from the row of the first selected cell.
                form.TexBoxValue.Text = dataGridView.SelectedCells[0].OwningRow.Cells[GlobalConstants.ColumnName_FamilyName].Value.ToString();

                while (true)
                {
                    form.ShowDialog();
                    // Cancelling or confirming a blank name ends the loop without changes.
                    if (form.DialogResult == DialogResult.OK && !string.IsNullOrEmpty(form.TexBoxValue.Text.Trim()))
                    {
                        // Confirming the unchanged name also exits without changes (the else
                        // branch breaks).
                        if (!dataGridView.SelectedCells[0].OwningRow.Cells[GlobalConstants.ColumnName_FamilyName].Value.ToString()
                            .Equals(form.TexBoxValue.Text.Trim()))
                        {
                            // An invalid name sends the dialog back with continue; a valid one is
                            // applied and the loop ends.
                            if (FamilySymbolUtilities.CheckForValidName(form.TexBoxValue.Text.Trim(), true, Localization.GetString("messageEmptyName"), Localization.GetString("messageValidSymbols")))
                            {

                                // Every family with the row's path is renamed, not just the first
                                // as in the type handlers.
                                var selectedFamily = UserFamilies.OFamily.Where(f => f.oPath.Equals(dataGridView.SelectedCells[0].OwningRow.Cells[GlobalConstants.ColumnName_FullPath].Value.ToString()));
                                if (selectedFamily != null && selectedFamily.Count() > 0)
                                {
                                    XMLInformation modXMLinformation = XMLInformation.DublicateXMLInformation(_xmlController.XmlInformation);

                                    // History text of the form "OldName->NewName", taken from the
                                    // grid cell before any change.
                                    string newFamilyName = dataGridView.SelectedCells[0].OwningRow.Cells[GlobalConstants.ColumnName_FamilyName].Value.ToString() + "->" + form.TexBoxValue.Text.Trim();
                                    string actionTextV1 = string.Format(Localization.GetString("messageFamilyRenamed"),
                                                                        Functions.GetTimestampWithHoursAndMinutes(DateTime.Now, false), newFamilyName);

                                    if (steps == 0)
                                    {
                                        modXMLinformation.ModificationDescription = string.Empty;
                                    }
                                    modXMLinformation.ModificationDescription = modXMLinformation.ModificationDescription + "\n\n" + actionTextV1;

                                    // Each matching family gets RenameFamily, keeps its former
                                    // name in OldFamilyName and is refreshed in the table.
                                    foreach (var item in selectedFamily)
                                    {
                                        if (item.FamilyStatus == null)
                                        {
                                            item.FamilyStatus = new FamilyAndTypeInfo();
                                        }

                                        item.FamilyStatus.action = ActionStatus.RenameFamily;

                                        if (item.FamilyStatus.OldFamilyName == null)
                                        {
                                            item.FamilyStatus.OldFamilyName = new List<string>();
                                        }

                                        // The list keeps every earlier name when a family is
                                        // renamed repeatedly.
                                        item.FamilyStatus.OldFamilyName.Add(item.oFamilyName);
                                        item.oFamilyName = form.TexBoxValue.Text.Trim();
                                        
                                        DataManager.UpdateDataTableEntries(ref _dataTable, item, _document, UserFamilies, ref _currentDataGridRows);
                                    }

                                    // Called even when several families share the path; runs once
                                    // after all of them are updated.
                                    ReininBrowserData(null, modXMLinformation, false, true, true);
                                }
                                // Disposed and the loop left whether or not a family matched the
                                // path.
                                form.Dispose();
                                break;
                            }
                            else
                            {
                                // Shows the dialog again with the rejected text.
                                continue;
                            }
                        }
                        else
                        {
                            // The entered name equals the current family name.
                            break;
                        }
                    }
                    else
                    {
                        // Cancelled or blank input.
                        break;
                    }
                }
            }
            catch (Exception)
            {
                //Ignore It
            }
        }

    }


}
