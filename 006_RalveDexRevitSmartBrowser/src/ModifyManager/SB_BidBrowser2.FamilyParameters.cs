/*
 * Handles three grid context-menu actions that edit the parameter data of the families held in
 * UserFamilies: renaming a parameter, creating one new parameter, and copying selected parameters
 * into other families. Each action finds families by matching the full paths from the selected
 * grid cells or rows against each family's oPath. It then changes the ParameterData lists on every
 * matching type and sets each parameter's parameterState. It hands each touched family to
 * DataManager.UpdateDataTableEntries together with _dataTable and _currentDataGridRows. Last, it
 * duplicates the controller's XMLInformation, adds a timestamped description to the copy, and
 * passes the copy with the affected parameters to ReininBrowserData.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Ac.Mui;
using Autodesk.Revit.DB;
using RalveDex.Revit.Extentions.Common;
using RalveDex.Revit.Extentions.Common.Controls;
using RalveDex.Revit.Extentions.Common.Interfaces;
using RalveDex.Revit.Extentions.Utilities;
using RalveDex.Revit.SmartBrowser.CgTraderWeb;
using RalveDex.Revit.SmartBrowser.XMLDataClases;


namespace RalveDex.Revit.SmartBrowser.ModifyManager
{
    public partial class SB_BidBrowser2 : BidBrowserModify2
    {
        #region menuItemRenameParameters_Click event

        /// <summary>
        /// Renames, in every family behind the selected cells, the parameter named by the first
        /// selected cell's column. A parameter matches when the column name equals either its
        /// ParameterName or its ParameterNameGuid. The dialog opens again only after a name that
        /// fails validation. Cancelling, keeping the old name, or going through a rename ends the
        /// loop. An exception from any step is shown in an error box.
        /// </summary>
        private void menuItemRenameParameters_Click(object sender, EventArgs e)
        {
            // With no selected cell there is no column to name the parameter, so the handler does
            // nothing.
            if (dataGridView.SelectedCells != null && dataGridView.SelectedCells.Count > 0)
            {
                //try to get the new name of the parameter
                try
                {
                    //Create the form with type of string for the value
                    FormGetValue getValue = new FormGetValue(Localization.GetString("menuItemRenameParameters"), typeof(string));
                    //Set the text value to the old name of the parameter;
                    getValue.TexBoxValue.Text = dataGridView.SelectedCells[0].OwningColumn.Name;
                    //Find if the new parameter name is correct
                    while (true)
                    {
                        // The value ShowDialog returns is not used; the form's DialogResult
                        // property is read after the dialog closes instead.
                        getValue.ShowDialog();
                        // Any result other than OK falls through to the break below and leaves
                        // without changes.
                        if (getValue.DialogResult == DialogResult.OK)
                        {
                            // Ако имената не съвпадат, значи може да има Rename
                            if (!dataGridView.SelectedCells[0].OwningColumn.Name.Equals(getValue.TexBoxValue.Text))
                            {
                                // The trimmed text is validated, and the two localized messages
                                // are passed for an empty name and for invalid symbols. A failed
                                // check reaches the continue below and reopens the dialog. The
                                // comparison above uses the untrimmed text, so typing "Width "
                                // over "Width" counts as a new name.
                                if (FamilySymbolUtilities.CheckForValidName(getValue.TexBoxValue.Text.Trim(),
                                    true,
                                    Localization.GetString("messageEmptyName"),
                                    Localization.GetString("messageValidSymbols")))
                                {
                                    // Several UserFamilies entries can share one oPath, so each
                                    // path below is expanded with Where rather than a single
                                    // lookup.
                                    List<string> familyPaths = GetFamilyPathsFromSelectedCells();
                                    // isContainsSearchedParameter records whether the first pass
                                    // found the parameter. allParametersWithTheSameName ends with
                                    // at most one item, the first match, which is the only
                                    // ParameterData later given to ReininBrowserData. families
                                    // collects "FamilyName -> oldName" lines for the description.
                                    bool isContainsSearchedParameter = false;
                                    List<ParameterData> allParametersWithTheSameName = new List<ParameterData>();
                                    List<string> families = new List<string>();

                                    //проверяваме дали избраните за rename параметри ги има някои от тези в избраните фамилии
                                    foreach (string familyPath in familyPaths)
                                    {
                                        // This first pass only checks that the parameter exists
                                        // and changes nothing. It stops at the first type, in any
                                        // family on any selected path, that holds the parameter.
                                        var verifyFamily = UserFamilies.OFamily
                                            .Where(f => f.oPath.Equals(familyPath));

                                        if (verifyFamily != null && verifyFamily.Count() > 0)
                                        {
                                            foreach (var fam in verifyFamily)
                                            {
                                                if (fam.Types != null)
                                                {
                                                    foreach (var oType in fam.Types)
                                                    {
                                                        if (oType.Parameters != null)
                                                        {
                                                            var isParameter = oType.Parameters.Find(p => p.ParameterName == dataGridView.SelectedCells[0].OwningColumn.Name
                                                                || p.ParameterNameGuid == dataGridView.SelectedCells[0].OwningColumn.Name);

                                                            if (isParameter != null)
                                                            {
                                                                if (allParametersWithTheSameName.Count == 0)
                                                                {
                                                                    allParametersWithTheSameName.Add(isParameter);
                                                                }
                                                                isContainsSearchedParameter = true;
                                                                break;
                                                            }
                                                        }
                                                    }
                                                    // Once a match is found, these breaks leave the
                                                    // type, family and path loops in turn.
                                                    if (isContainsSearchedParameter)
                                                    {
                                                        break;
                                                    }
                                                }
                                            }
                                        }
                                        if (isContainsSearchedParameter)
                                        {
                                            break;
                                        }
                                    }

                                    // If no selected family holds the parameter, the else branch
                                    // shows messageParametersWhereNotRenamed and no data is
                                    // touched.
                                    if (isContainsSearchedParameter)
                                    {
                                        // This second pass renames the parameter in every type of
                                        // every family that matches a selected path, not only in
                                        // the first type found above.
                                        foreach (string familyPath in familyPaths)
                                        {
                                            var verfiyFamily = UserFamilies.OFamily
                                                .Where(f => f.oPath.Equals(familyPath));
                                            if (verfiyFamily != null && verfiyFamily.Count() > 0)
                                            {

                                                foreach (var fam in verfiyFamily)
                                                {
                                                    // familyHistory ends as the old name from the last
                                                    // matching type of this family. It stays empty if no
                                                    // type matched, and it feeds the description line.
                                                    string familyHistory = string.Empty;

                                                    if (fam.Types != null)
                                                    {
                                                        foreach (var oType in fam.Types)
                                                        {
                                                            if (oType.Parameters != null)
                                                            {
                                                                var isParameter = oType.Parameters.Find(p => p.ParameterName == dataGridView.SelectedCells[0].OwningColumn.Name
                                                                    || p.ParameterNameGuid == dataGridView.SelectedCells[0].OwningColumn.Name);

                                                                if (isParameter != null)
                                                                {
                                                                    // A parameter without state gets a new one already
                                                                    // marked RenameParameter.
                                                                    if (isParameter.parameterState == null)
                                                                    {
                                                                        isParameter.parameterState = new ParamInfoForModifyState();
                                                                        isParameter.parameterState.parameterStatus = ActionStatus.RenameParameter;
                                                                    }

                                                                    // A parameter marked for deletion is turned back
                                                                    // into a rename and its missingParam flag is
                                                                    // cleared, so a rename overrides a pending delete.
                                                                    if (isParameter.parameterState.parameterStatus == ActionStatus.DeleteParameter)
                                                                    {
                                                                        isParameter.parameterState.missingParam = false;
                                                                        isParameter.parameterState.parameterStatus = ActionStatus.RenameParameter;
                                                                    }
                                                                    
                                                                    // Each rename appends the name held before that
                                                                    // rename. Renaming A to B and then B to C leaves the
                                                                    // list as A, B.
                                                                    if (isParameter.parameterState.oldParameterName == null)
                                                                    {
                                                                        isParameter.parameterState.oldParameterName = new List<string>();
                                                                    }
                                                                    isParameter.parameterState.oldParameterName.Add(isParameter.ParameterName);
                                                                    isParameter.parameterState.renamedParameter = true;

                                                                    // When the status is still CreateFamilyParameter or
                                                                    // CreateShared, renamedParameter is reset to false
                                                                    // and the status is kept. The parameter stays a
                                                                    // pending creation, now under the new name.
                                                                    if (isParameter.parameterState.parameterStatus == ActionStatus.CreateFamilyParameter
                                                                        || isParameter.parameterState.parameterStatus == ActionStatus.CreateShared)
                                                                    {
                                                                        isParameter.parameterState.renamedParameter = false;
                                                                    }

                                                                    familyHistory = isParameter.ParameterName;
                                                                    // The new name comes from the dialog's ReturnValue,
                                                                    // not from the trimmed text that was validated.
                                                                    isParameter.ParameterName = getValue.ReturnValue;
                                                                }
                                                            }
                                                        }
                                                    }
                                                    // Runs once for each matching family, even one with
                                                    // no matching type, with the table and current row
                                                    // list passed by reference.
                                                    DataManager.UpdateDataTableEntries(ref _dataTable, fam, _document, UserFamilies, ref _currentDataGridRows);
                                                    {
                                                        // Duplicate lines are skipped, so a family reached
                                                        // through several selected cells adds only one line.
                                                        string famWithParam = fam.oFamilyName + " -> " + familyHistory;
                                                        if (!families.Contains(famWithParam))
                                                        {
                                                            families.Add(famWithParam);
                                                        }
                                                    }
                                                }
                                            }
                                        }

                                        {
                                            // The description goes into a copy of the current XML
                                            // information, and the copy is what ReininBrowserData
                                            // receives.
                                            XMLInformation _newProperties = XMLInformation.DublicateXMLInformation(_xmlController.XmlInformation);

                                            string familiesString = String.Empty;
                                            // Each line gets "->" and the new name, with lines
                                            // joined by newlines. For example, "Door -> Width" and
                                            // "Window -> Width" renamed to "Span" give "Door ->
                                            // Width->Span\nWindow -> Width->Span", with no newline
                                            // after the last line.
                                            for (int i = 0; i < families.Count; i++)
                                            {
                                                if (i != families.Count - 1)
                                                {
                                                    familiesString = familiesString + families[i] + "->" + getValue.ReturnValue + "\n";
                                                }
                                                else
                                                {
                                                    familiesString = familiesString + families[i] + "->" + getValue.ReturnValue;
                                                }
                                            }
                                            string description = string.Format(Localization.GetString("messageRenamedParameters"), Functions.GetTimestampWithHoursAndMinutes(DateTime.Now, false), familiesString);

                                            // When steps is zero, the copied description is
                                            // cleared first, so it holds only this entry after two
                                            // newlines. Otherwise the entry is appended to the
                                            // text already there.
                                            if (steps == 0)
                                            {
                                                _newProperties.ModificationDescription = string.Empty;
                                            }
                                            _newProperties.ModificationDescription = _newProperties.ModificationDescription + "\n\n" + description;

                                            ReininBrowserData(allParametersWithTheSameName, _newProperties, false, true, true);
                                        }
                                    }
                                    else
                                    {
                                        MessageBox.Show(Localization.GetString("messageParametersWhereNotRenamed"),
                                            CurrentComponent.Component.DisplayName,
                                            MessageBoxButtons.OK,
                                            MessageBoxIcon.Asterisk);
                                    }
                                    // The dialog is disposed only on this path, after a valid new
                                    // name has been handled.
                                    getValue.Dispose();
                                }
                                else
                                {
                                    continue;
                                }
                            }
                        }
                        // Reached after Cancel, after an unchanged name, or after the rename. Only
                        // a failed name check skips it.
                        break;
                    }
                }
                catch (Exception exception)
                {
                    MessageBox.Show(exception.Message,
                                CurrentComponent.Component.DisplayName,
                                MessageBoxButtons.OK,
                                MessageBoxIcon.Error);
                }


            }
        }
        #endregion

        #region menuItemCreateFamilyParameters_Click event

        /// <summary>
        /// Adds one parameter, defined in FormAddParameter, to each type that lacks a parameter of
        /// that name in the families of the selected rows. A first pass only decides whether any
        /// type needs it and notes that family's name. A second pass adds copies, refreshes the
        /// table, and records the description. If no type needs the parameter, a message reports
        /// that nothing was added.
        /// </summary>
        private void menuItemCreateFamilyParameters_Click(object sender, EventArgs e)
        {
            _parameterNamesWithAllData = new Dictionary<string, List<ParameterData>>();
            // The catalog of existing parameter names is rebuilt on every click, so the form sees
            // parameters added by earlier actions.
            Families.GetAllParameterNamesWithAllParameterDataForThem(UserFamilies, ref _parameterNamesWithAllData, false);

            FormAddParameter _formAddParameter = new FormAddParameter(_parameterNamesWithAllData, _document);
            _formAddParameter.InitForParameterAdd();

            if (_formAddParameter.ShowDialog() == DialogResult.OK)
            {
                if (_formAddParameter.ParameterForCreation != null)
                {
                    // Families come from whole selected rows here, using each row's full path
                    // column, rather than from selected cells.
                    List<DataGridViewRow> _dataGridViewRowList = GetSelectedRows();
                    if (_dataGridViewRowList != null)
                    {
                        ParameterData newParameterData = _formAddParameter.ParameterForCreation;
                        // The single new parameter is wrapped in a list so it can go through the
                        // description loop and into ReininBrowserData.
                        List<ParameterData> parameterDatas = new List<ParameterData>() { newParameterData };

                        string firstFamilyName = string.Empty;
                        bool isAdded = false;

                        // The first pass stops at the first type whose parameter list is null or
                        // lacks the name. A null list counts as needing the parameter.
                        foreach (DataGridViewRow row in _dataGridViewRowList)
                        {
                            string familyPath = (string)row.Cells[GlobalConstants.ColumnName_FullPath].Value;

                            var verifyFamily = UserFamilies.OFamily
                                                    .Where(f => f.oPath.Equals(familyPath));

                            if (verifyFamily != null && verifyFamily.Count() > 0)
                            {
                                foreach (var fam in verifyFamily)
                                {
                                    if (fam.Types != null)
                                    {
                                        foreach (var oType in fam.Types)
                                        {
                                            bool isNeeded = true;
                                            if (oType.Parameters != null)
                                            {
                                                var param = oType.Parameters.Find(p => p.ParameterName == newParameterData.ParameterName);
                                                if (param != null)
                                                {
                                                    isNeeded = false;
                                                }
                                            }
                                            if (isNeeded)
                                            {
                                                isAdded = true;
                                                break;
                                            }
                                        }
                                    }

                                    if (isAdded)
                                    {
                                        // firstFamilyName is the only family named in the
                                        // description, even when several families receive the
                                        // parameter.
                                        firstFamilyName = fam.oFamilyName;
                                        break;
                                    }

                                }
                            }
                            if (isAdded)
                            {
                                break;
                            }

                        }
                        if (isAdded)
                        {
                            // The parameter is serialized once and deserialized per type below.
                            // Each type therefore gets its own ParameterData object instead of a
                            // shared reference.
                            string serializedPD = Serializer.SerializeXml(newParameterData);
                            XMLInformation _newProperties = XMLInformation.DublicateXMLInformation(_xmlController.XmlInformation);

                            string paramStr = string.Empty;
                            // With one parameter the loop yields a single line, for example "Door
                            // -> Width" for family Door and parameter Width.
                            for (int i = 0; i < parameterDatas.Count; i++)
                            {
                                if (i != parameterDatas.Count - 1)
                                {
                                    paramStr = paramStr + firstFamilyName + " -> " + parameterDatas[i].ParameterName + "\n";
                                }
                                else
                                {
                                    paramStr = paramStr + firstFamilyName + " -> " + parameterDatas[i].ParameterName;
                                }
                            }

                            string description = string.Format(Localization.GetString("messageAddedFamilyParameters"), Functions.GetTimestampWithHoursAndMinutes(DateTime.Now, false), paramStr);

                            // As in the rename handler, a zero steps count clears the copied
                            // description before this entry is appended.
                            if (steps == 0)
                            {
                                _newProperties.ModificationDescription = string.Empty;
                            }
                            _newProperties.ModificationDescription = _newProperties.ModificationDescription + "\n\n" + description;

                            //Най-напред създаваме един списък, който ще играе ролята на масив.
                            //Забелязали сме, че този метод множество пъти извършва действия над едни и същи фамилии.
                            //Тоест в този цикъл вземаме всеки ред от таблицата with foreach(DataGridViewRow row in _dataGridViewRowList).
                            //В под-цикъла започва търсене за фамилия с verifyFamily.
                            //Всеки път, когато от таблицата ни се връща DataGridViewRow и той не е идентичен с предните такива,
                            //го добавяме към динамичния ни масив.
                            //Ако, обаче е идентичен ще пропускаме тази итерация.

                            List<string> firstOperationInFamily = new List<string>();

                            foreach (DataGridViewRow row in _dataGridViewRowList)
                            {
                                string familyPath = (string)row.Cells[GlobalConstants.ColumnName_FullPath].Value;

                                if (!firstOperationInFamily.Contains(familyPath))
                                {
                                    firstOperationInFamily.Add(familyPath);

                                    var verifyFamily = UserFamilies.OFamily
                                            .Where(f => f.oPath.Equals(familyPath));

                                    if (verifyFamily != null && verifyFamily.Count() > 0)
                                    {
                                        foreach (var fam in verifyFamily)
                                        {
                                            if (fam.Types != null)
                                            {
                                                foreach (var oType in fam.Types)
                                                {
                                                    bool isNeeded = true;
                                                    // A type with no list gets an empty one and always
                                                    // receives the parameter. A type whose list already
                                                    // has the name is skipped.
                                                    if (oType.Parameters == null)
                                                    {
                                                        oType.Parameters = new List<ParameterData>();
                                                    }
                                                    else if (oType.Parameters != null)
                                                    {
                                                        var param = oType.Parameters.Where(p => p.ParameterName.Equals(newParameterData.ParameterName));
                                                        if (param != null && param.Count() > 0)
                                                        {
                                                            isNeeded = false;
                                                        }
                                                    }
                                                    if (isNeeded)
                                                    {
                                                        // If deserialization returns null, this type is
                                                        // skipped.
                                                        ParameterData newPD = (ParameterData)RalveDex.Utilities.SerializationUtils.Serializer.DeserializeXml(serializedPD, typeof(ParameterData));

                                                        if (newPD != null)
                                                        {
                                                            oType.Parameters.Add(newPD);

                                                            isAdded = true;
                                                        }
                                                    }
                                                }
                                            }

                                            // The table update runs for every family on a newly
                                            // seen path, whether or not any of its types changed.
                                            DataManager.UpdateDataTableEntries(ref _dataTable, fam, _document, UserFamilies, ref _currentDataGridRows);
                                        }
                                    }
                                }
                            }
                            // Called once, after every family has been updated.
                            ReininBrowserData(parameterDatas, _newProperties, false, true, true);
                        }

                        // Only the first pass can leave isAdded false. A null row list or a
                        // cancelled form skips this message.
                        if (!isAdded)
                        {
                            MessageBox.Show(Localization.GetString("messageParametersWhereNotAdded"),
                                    CurrentComponent.Component.DisplayName,
                                    MessageBoxButtons.OK,
                                    MessageBoxIcon.Asterisk);
                        }
                    }
                }
            };
        }
        #endregion

        #region menuItemAddSelectedParameters_Click event

        /// <summary>
        /// Copies the parameters of the selected columns into each type that lacks them, in the
        /// families of the selected rows. For each column name found in the catalog, the first
        /// ParameterData stored under it serves as a template. Each copy is reset to a pending
        /// creation before it is added. A description listing family, type and parameter is
        /// recorded only when at least one family changed.
        /// </summary>
        private void menuItemAddSelectedParameters_Click(object sender, EventArgs e)
        {
            try
            {
                if (dataGridView.SelectedCells != null && dataGridView.SelectedCells.Count > 0)
                {
                    // Selected columns whose names are not keys in the rebuilt catalog are dropped
                    // below.
                    List<DataGridViewColumn> columns = GetSelectedColumns();
                    
                    if (columns != null && columns.Count > 0)
                    {
                        _parameterNamesWithAllData = new Dictionary<string, List<ParameterData>>();
                        Families.GetAllParameterNamesWithAllParameterDataForThem(UserFamilies, ref _parameterNamesWithAllData, false);

                        // Keying by column name keeps each parameter once, even when several of
                        // its cells are selected.
                        Dictionary<string, List<ParameterData>> parameterNamesWithDataSelected = new Dictionary<string, List<ParameterData>>();
                        foreach (DataGridViewColumn column in columns)
                        {
                            if (_parameterNamesWithAllData.ContainsKey(column.Name))
                            {
                                if (!parameterNamesWithDataSelected.ContainsKey(column.Name))
                                {
                                    parameterNamesWithDataSelected.Add(column.Name, _parameterNamesWithAllData[column.Name]);
                                }
                            }
                        }

                        if (parameterNamesWithDataSelected != null && parameterNamesWithDataSelected.Count > 0)
                        {
                            Dictionary<string, string> parametersToAdd = new Dictionary<string, string>();

                            foreach (var p in parameterNamesWithDataSelected)
                            {
                                try
                                {
                                    // Only the first ParameterData for a name becomes the
                                    // template. If serializing it throws, that parameter is left
                                    // out.
                                    string serializedPData = Serializer.SerializeXml(p.Value[0]);
                                    parametersToAdd[p.Key] = serializedPData;
                                }
                                catch(Exception efse)
                                {
                                    continue;
                                }
                            }

                            if (parametersToAdd != null && parametersToAdd.Count > 0)
                            {
                                // isPLusShowed becomes true once any family receives at least one
                                // parameter, and it alone decides whether a description is
                                // recorded.
                                bool isPLusShowed = false;

                                List<DataGridViewRow> _dataGridViewRowList = GetSelectedRows();

                                #region Ние събираме всички фамилии в един филтриран списък,

                                // Paths are recorded so that each family is processed once, even
                                // when many of its rows are selected.
                                List<string> ownerFamilies = new List<string>();

                                #endregion
                                // addedParameters keeps the first copy made for each parameter
                                // name, and these copies go to ReininBrowserData. msg holds unique
                                // per-type lines for the description.
                                Dictionary<string, ParameterData> addedParameters = new Dictionary<string, ParameterData>();
                                List<string> msg = new List<string>();

                                foreach (DataGridViewRow row in _dataGridViewRowList)
                                {
                                    string familyPath = (string)row.Cells[GlobalConstants.ColumnName_FullPath].Value;
                                    if (!ownerFamilies.Contains(familyPath))
                                    {
                                        ownerFamilies.Add(familyPath);

                                        var verifyFamily = UserFamilies.OFamily
                                            .Where(f => f.oPath.Equals(familyPath));

                                        if (verifyFamily != null && verifyFamily.Count() > 0)
                                        {
                                            foreach (var fam in verifyFamily)
                                            {
                                                bool isFamilyToAdd = false;

                                                if (fam.Types != null)
                                                {
                                                   
                                                    foreach (var oType in fam.Types)
                                                    {
                                                        foreach (var parameterToAdd in parametersToAdd)
                                                        {
                                                            bool isNeeded = true;

                                                            // A null list is replaced by an empty one on the
                                                            // first template. With isNeeded still true, that
                                                            // type then receives the parameter.
                                                            if (oType.Parameters != null)
                                                            {
                                                                var param = oType.Parameters.Where(p => p.ParameterName.Equals(parameterToAdd.Key));

                                                                if (param != null && param.Count() > 0)
                                                                {
                                                                    isNeeded = false;
                                                                }
                                                            }
                                                            else
                                                            {
                                                                oType.Parameters = new List<ParameterData>();
                                                            }

                                                            if (isNeeded)
                                                            {
                                                                try
                                                                {
                                                                    // Each type gets a fresh copy built from the
                                                                    // template string.
                                                                    ParameterData newPD = (ParameterData)RalveDex.Utilities.SerializationUtils.Serializer.DeserializeXml(parameterToAdd.Value, typeof(ParameterData));
                                                                    string sharedParamerFile = string.Empty;

                                                                    // The template's shared parameter file is saved
                                                                    // before its state is replaced, then written into
                                                                    // the new state.
                                                                    if (newPD.parameterState != null && !String.IsNullOrEmpty(newPD.parameterState.sharedParameterFile))
                                                                    {
                                                                        sharedParamerFile = newPD.parameterState.sharedParameterFile;
                                                                    }

                                                                    // The new state marks the copy as new. Its status is
                                                                    // CreateShared for a shared template and
                                                                    // CreateFamilyParameter otherwise.
                                                                    newPD.parameterState = new ParamInfoForModifyState();
                                                                    newPD.parameterState.newParameter = true;
                                                                    newPD.parameterState.parameterStatus = newPD.isShared ? ActionStatus.CreateShared : ActionStatus.CreateFamilyParameter;
                                                                    newPD.parameterState.sharedParameterFile = sharedParamerFile;
                                                                    // The built-in link, API value and value are
                                                                    // cleared, so the copy does not carry the source
                                                                    // family's value.
                                                                    newPD.BuiltInParam = BuiltInParameter.INVALID;
                                                                    newPD.ParameterApiValue = 0;
                                                                    newPD.ParameterValue = "";

                                                                    if (!addedParameters.ContainsKey(parameterToAdd.Key))
                                                                    {
                                                                        addedParameters[parameterToAdd.Key] = newPD;
                                                                    }
                                                                    // For family Door, type 900 and parameter Width, the
                                                                    // line reads "Door:900 -  -> Width", with the double
                                                                    // space produced by the concatenation.
                                                                    string message = fam.oFamilyName + ":" + oType.TypeName + " - " + " -> " + parameterToAdd.Key;

                                                                    if (!msg.Contains(message))
                                                                    {
                                                                        msg.Add(message);
                                                                    }
                                                                    isFamilyToAdd = true;

                                                                    oType.Parameters.Add(newPD);

                                                                }
                                                                catch (Exception esef)
                                                                {
                                                                    // A failure here skips only this parameter for this
                                                                    // type; the remaining templates and types are still
                                                                    // processed.
                                                                    continue;
                                                                }
                                                            }

                                                        }
                                                    }
                                                }

                                                // Only families that received a parameter are
                                                // refreshed in the table.
                                                if (isFamilyToAdd)
                                                {
                                                    DataManager.UpdateDataTableEntries(ref _dataTable, fam, _document, UserFamilies, ref _currentDataGridRows);
                                                    isPLusShowed = true;
                                                }
                                            }
                                        }
                                    }
                                }
                                if (isPLusShowed)
                                {
                                    XMLInformation _newProperties = XMLInformation.DublicateXMLInformation(_xmlController.XmlInformation);
                                    string parameterNames = string.Empty;
                                    List<ParameterData> AddedParameters = new List<ParameterData>();

                                    #region Обработва името на параметъра, след като е добавен за описанието на модификацията

                                    // The counter i finds the last message, which gets no trailing
                                    // newline.
                                    int i = 0;

                                    foreach (string s in msg)
                                    {
                                        if (i != msg.Count - 1)
                                        {
                                            parameterNames = parameterNames + s + "\n";
                                        }
                                        else
                                        {
                                            parameterNames += s;
                                        }
                                        i++;
                                    }
                                    // One ParameterData per added name is passed on, not one per
                                    // type.
                                    AddedParameters = addedParameters.Values.ToList();
                                    #endregion

                                    string description = string.Format(Localization.GetString("messageAddedSelectedParameter"), Functions.GetTimestampWithHoursAndMinutes(DateTime.Now, false), parameterNames);

                                    // As in the other handlers, a zero steps count starts the
                                    // copied description empty before this entry is appended.
                                    if (steps == 0)
                                    {
                                        _newProperties.ModificationDescription = string.Empty;
                                    }
                                    _newProperties.ModificationDescription = _newProperties.ModificationDescription + "\n\n" + description;
                                    ReininBrowserData(AddedParameters, _newProperties, false, true, true);
                                }
                            }
                        }
                    }
                }
            }
            catch(Exception fse)
            { }
        }
        #endregion
    }
}
