/*
 * Implements grid context actions that edit parameter values and formulas of the family types
 * shown in the browser grid. The uniformat and section-shape pickers write the chosen value
 * straight into each editable selected cell. The three formula actions work differently: they
 * resolve the selected cells to family paths, type names and columns, then edit the matching
 * ParameterData objects in UserFamilies. After that they refresh the data table rows of each
 * changed family and rebuild the browser from a duplicated XMLInformation whose
 * ModificationDescription carries one timestamped message per edited parameter. Removing a formula
 * can consult the library at _originalFilePath, loaded lazily into _originalFamilies, to bring
 * back the value the parameter held before. Most actions catch their own exceptions, so a failure
 * ends that action rather than propagating to the caller.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Serialization;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure.StructuralSections;
using RalveDex.Revit.Extentions;
using RalveDex.Revit.Extentions.Common;
using RalveDex.Revit.Extentions.Common.Controls;
using RalveDex.Revit.SmartBrowser;
using RalveDex.Revit.SmartBrowser.CgTraderWeb;
using RalveDex.Revit.SmartBrowser.XMLDataClases;
using RalveDex.ElementUtils;
using RalveDex.Revit.Extentions.UniformatClasificationReader;
using RalveDex.Revit.Extentions.UniformatClasificationReader.WPF;
using RalveDex.Repository;
using Ac.Mui;
using RalveDex.Utilities.AppDomainUtils;

namespace RalveDex.Revit.SmartBrowser.ModifyManager
{
    public partial class SB_BidBrowser2 : BidBrowserModify2
    {
        /// <summary>
        /// Change the assembly uniformat code.
        /// </summary>
        private void ChangeAssemblyUniformatCode()
        {
            // Category value of the row holding the first selected cell, passed to the dialog as
            // its starting point. It stays empty when nothing is selected or the cell holds a
            // non-string such as DBNull, because the index or cast exception is swallowed.
            string firstValue = "";
            try
            {
                firstValue = (string)this.dataGridView.SelectedCells[0].OwningRow.Cells[GlobalConstants.ColumnName_Category].Value;
            }
            catch { }
            AssemblyUniformatCodeTreeWindow frmUniformatCode = new AssemblyUniformatCodeTreeWindow(_document, firstValue);

            // The WPF dialog returns a nullable bool, so only an explicit true counts as
            // acceptance; false or null leaves the grid untouched.
            if (frmUniformatCode.ShowDialog() == true)
            {
                // The chosen entry is duplicated before the window reference is dropped, and only
                // its Key is written, so every editable selected cell receives the same code while
                // read-only cells are skipped without notice.
                UniformatEntry entry = frmUniformatCode.SelectedPropertyValue.Dublicate();
                frmUniformatCode = null;
                foreach (DataGridViewCell cell in this.dataGridView.SelectedCells)
                {
                    if (!cell.ReadOnly) cell.Value = entry.Key;
                }

                buttonExport2Excel.Focus();
            }
        }


        /// <summary>
        /// Change the structural section shape
        /// </summary>
        /// <param name="info"></param>
        private void ChangeStructuralSectionShape(ParameterData info)
        {
            // Every failure in this method, from parsing through dialog setup, is swallowed, so a
            // problem leaves the cells unchanged and shows no message.
            try
            {

                StructuralSectionShape curentShape = 0;
                // Enum.TryParse accepts either a member name or a numeric string, so a value such
                // as "3" also resolves. Anything else falls back to unboxing the API value as an
                // int, and if that throws the shape becomes 0.
                if (!Enum.TryParse(info.ParameterValue, out curentShape))
                {
                    try
                    {
                        curentShape = (StructuralSectionShape)((int)info.ParameterApiValue);
                    }
                    catch
                    {
                        curentShape = 0;
                    }
                }

                FormGetValueComboBox frmModify = new FormGetValueComboBox(Localization.GetString("menuItemChangeValue"),typeof(string));


                // One row per StructuralSectionShape member: Key holds the enum value and Value
                // its localized label from LabelUtils. Members whose label lookup throws are left
                // out of the list.
                DataTable newTable = new DataTable();
                newTable.Columns.Add("Key");
                newTable.Columns.Add("Value");
                foreach (StructuralSectionShape enumValue in Enum.GetValues(typeof(StructuralSectionShape)))
                {
                    try
                    {
                        newTable.Rows.Add(enumValue, LabelUtils.GetStructuralSectionShapeName(enumValue));
                    }
                    catch { }
                }

                // The combo shows the labels but uses Key as its selected value, which is how the
                // current shape is preselected below.
                frmModify.comboBoxValues.DataSource = newTable.DefaultView;
                frmModify.comboBoxValues.DisplayMember = "Value";
                frmModify.comboBoxValues.ValueMember = "Key";

                frmModify.comboBoxValues.SelectedValue = curentShape;
                frmModify.Width = 250;
                frmModify.FormBorderStyle = FormBorderStyle.FixedSingle;

                // The form is reduced to a drop-down picker: the free-text box, the checkbox and
                // the value label are hidden, and the height is fixed to fit only the combo.
                frmModify.labelValue.Text = "Value";
                frmModify.labelValueSelectComboBox.Text = "";
                frmModify.labelValue.Visible = false;
                frmModify.tbValue.Visible = false;
                frmModify.checkBoxValue.Visible = false;

                frmModify.Height = 123;
                frmModify.ShowDialog();

                if (frmModify.DialogResult == DialogResult.OK)
                {
                    foreach (DataGridViewCell cell in this.dataGridView.SelectedCells)
                    {
                        // Text is the displayed label, not the enum Key, so the cells receive the
                        // localized shape name rather than the enum value.
                        if (!cell.ReadOnly) cell.Value = frmModify.comboBoxValues.Text;
                    }

                    buttonExport2Excel.Focus();
                }
            }
            catch { }
        }

        /// <summary>
        /// Adds one formula, chosen in FormFormulaManager, to the parameters under every selected
        /// column for every selected family type. The dialog is offered parameters of the selected
        /// families that share the selected parameter's storage type and have a different name; for
        /// a type parameter, instance parameters are excluded as well. Edits go to the in-memory
        /// UserFamilies objects, are tracked in parameterState, and are logged into a duplicated
        /// XMLInformation before the browser is rebuilt.
        /// </summary>
        private void menuItemAddFormula_Click(object sender, EventArgs e)
        {
            try
            {
                ParameterData selectedParameter = null;
                // selectedParameter is filled through the ref argument by the lookup over the
                // selected cells, and both candidate filters below read its storage type, name and
                // instance flag.
                List<string> availableFormulas = GetAvailableValuesInFromSelectedCellsAssFormulas(ref selectedParameter);
                List<ParameterData> availableParamsList = GetParametersFromSelectedFamilies();

                List<ParameterData> availableParamsForFormula = availableParamsList.Where(p => p.BuiltInStorageType == selectedParameter.BuiltInStorageType && p.ParameterName != selectedParameter.ParameterName).ToList();
                if (!selectedParameter.ParameterIsInstance)
                    availableParamsForFormula = availableParamsList.Where(p => p.BuiltInStorageType == selectedParameter.BuiltInStorageType && !p.ParameterIsInstance && p.ParameterName != selectedParameter.ParameterName).ToList();

                FormFormulaManager frmFormulas = new FormFormulaManager(Localization.GetString("menuItemChangeFormula"), availableFormulas, selectedParameter,
                    availableParamsForFormula);
                if (frmFormulas.ShowDialog() == DialogResult.OK)
                {
                    // Keys are family paths and values are the type names selected for that path;
                    // the selected columns supply the parameter names or GUIDs to edit.
                    Dictionary<string, List<string>> familyPathTypes = GetFamilyPathsAndTypeNamesFromSelectedCells();
                    List<DataGridViewColumn> gridCulumns = GetSelectedColumns();
                    bool dataChanged = false;
                    // The current XMLInformation is duplicated so its description can be extended
                    // and passed to ReininBrowserData as the new state, and a single timestamp is
                    // shared by every message of this action.
                    XMLInformation newModificationInfo = XMLInformation.DublicateXMLInformation(_xmlController.XmlInformation);
                    List<string> messages = new List<string>();
                    string timeStamp = Functions.GetTimestampWithHoursAndMinutes(DateTime.Now);
                    foreach (KeyValuePair<string, List<string>> familyPathTypes1 in familyPathTypes)
                    {
                        if (familyPathTypes1.Value != null)
                        {
                            // Several families may share a path, but the break statements below
                            // mean only the first one in UserFamilies order is edited for each
                            // path.
                            var oFamilies = UserFamilies.OFamily.Where(f => f.oPath.Equals(familyPathTypes1.Key));
                            if (oFamilies != null && oFamilies.Count() > 0)
                            {
                                foreach (oFamily oFam in oFamilies)
                                {
                                    // isTypeRename records whether any parameter of this family
                                    // was edited, which decides whether its data table rows are
                                    // refreshed.
                                    bool isTypeRename = false;
                                    if (oFam.Types != null)
                                    {
                                        foreach (string oTypeNameProp in familyPathTypes1.Value)
                                        {
                                            foreach (oType typename in oFam.Types)
                                            {
                                                if (typename.TypeName == oTypeNameProp)
                                                {
                                                    //modify formulas
                                                    foreach (DataGridViewColumn gridCulumn in gridCulumns)
                                                    {
                                                        try
                                                        {
                                                            // A column matches a parameter by either its name or
                                                            // its GUID string; a type that lacks the parameter
                                                            // is skipped, and an exception for one column does
                                                            // not stop the others.
                                                            var parameterData1 = typename.Parameters.Find(p => p.ParameterName == gridCulumn.Name || p.ParameterNameGuid == gridCulumn.Name);
                                                            if (parameterData1 != null)
                                                            {
                                                                parameterData1.IsDeterminedByFormula = true;
                                                                parameterData1.Formula = frmFormulas.ResultFormula;

                                                                // A parameter with no prior state is marked
                                                                // AddFormula, so later steps know the formula was
                                                                // added in this session. One that already carries a
                                                                // state keeps its status and is only flagged as
                                                                // changed.
                                                                if (parameterData1.parameterState == null)
                                                                {
                                                                    parameterData1.parameterState = new ParamInfoForModifyState();
                                                                    parameterData1.parameterState.parameterStatus = ActionStatus.AddFormula;
                                                                }
                                                                else
                                                                    parameterData1.parameterState.changedValue = true;

                                                                // For family Beam, type B1 and parameter Length
                                                                // given the formula Width * 2, the change text is
                                                                // "Beam:B1 -  -> Length -> Width * 2", which is
                                                                // inserted with the timestamp into the localized
                                                                // template.
                                                                string familyPath = oFam.oFamilyName + ":" + typename.TypeName + " - ";
                                                                string valuePath = parameterData1.ParameterName + " -> " + frmFormulas.ResultFormula;
                                                                string changeMessage = familyPath + " -> " + valuePath;
                                                                messages.Add(String.Format(Localization.GetString("messageParametersFormulaAdded"), timeStamp, changeMessage));
                                                                isTypeRename = true;
                                                            }
                                                        }
                                                        catch { }
                                                    }

                                                }
                                            }
                                        }
                                        if (!isTypeRename) break;//if at least one parameter was not updated, than the family does not have this type and we skip the family update
                                        // Rows of the data table belonging to this family are
                                        // rebuilt from its edited objects, and
                                        // _currentDataGridRows is updated through the ref
                                        // argument.
                                        DataManager.UpdateDataTableEntries(ref _dataTable, oFam, _document, UserFamilies, ref _currentDataGridRows);
                                        dataChanged = true;
                                        break;
                                    }
                                }
                            }
                        }
                    }
                    if (dataChanged)
                    {
                        // When steps is zero the duplicated description is cleared first, so the
                        // new messages replace it instead of being appended to it.
                        if (steps == 0) newModificationInfo.ModificationDescription = string.Empty;
                        if (messages != null && messages.Count > 0)
                        {
                            //Concut message for short msnage view
                            for (int i = 0; i < messages.Count; i++)
                            {
                                // Each message is preceded by two newlines, so consecutive
                                // messages are separated by a blank line.
                                newModificationInfo.ModificationDescription += "\n\n" + messages[i];
                            }
                        }
                        // Reached only when at least one family changed, so cancelling the dialog
                        // or matching no parameter rebuilds nothing.
                        ReininBrowserData(null, newModificationInfo, false, true, true);
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception that escapes the loops is reported to the user, with the
                // component's display name as the caption.
                MessageBox.Show(ex.Message, CurrentComponent.Component.DisplayName, MessageBoxButtons.OK,
                        MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Collects the distinct parameters of the families behind the selected cells, keyed by
        /// ParameterName so the first occurrence across families and types wins. For each path only
        /// the first family with that path is read. Returns null, not an empty list, when no paths
        /// are selected, none of them yields parameters, or an exception occurs.
        /// </summary>
        private List<ParameterData> GetParametersFromSelectedFamilies()
        {
            List<ParameterData> parametersList = null;
            try
            {
                List<string> familyPaths = GetFamilyPathsFromSelectedCells();

                if (familyPaths != null && familyPaths.Count > 0)
                {
                    Dictionary<string, ParameterData> parmsDict = new Dictionary<string, ParameterData>();

                    foreach (string familyPath in familyPaths)
                    {
                        var family = UserFamilies.OFamily.Where(f => f.oPath == familyPath).FirstOrDefault();
                        if (family != null && family.Types != null && family.Types.Count > 0)
                        {
                            foreach (oType type in family.Types)
                            {
                                if (type != null && type.Parameters != null)
                                {
                                    foreach (ParameterData para in type.Parameters)
                                    {
                                        // If types T1 and T2 both define Height, the ParameterData
                                        // from T1 is kept and the one from T2 is ignored, even
                                        // when their storage types differ.
                                        if (!parmsDict.ContainsKey(para.ParameterName))
                                        {
                                            parmsDict.Add(para.ParameterName, para);
                                        }
                                    }
                                }
                            }
                        }
                    }
                    if (parmsDict != null && parmsDict.Count > 0)
                        parametersList = parmsDict.Values.ToList();
                }
            }
            catch { }
            return parametersList;
        }

        /// <summary>
        /// Wraps GetFormulasFromSelectedCells so callers always get a list, empty instead of null,
        /// while selectedParameter is passed through by reference.
        /// </summary>
        private List<string> GetAvailableValuesInFromSelectedCellsAssFormulas(ref ParameterData selectedParameter)
        {
            List<string> formulas = GetFormulasFromSelectedCells(ref selectedParameter);
            if (formulas == null) formulas = new List<string>();
            return formulas;
        }
        

        /// <summary>
        /// Restore the values from last loaded library form
        /// </summary>
        /// <param name="family"></param>
        /// <param name="type"></param>
        /// <param name="paramData"></param>
        private bool RestoreValueFromOriginal(oFamily family, oType type, ref ParameterData paramData)
        {
            // Looks up the same family path, type name and parameter name in the original library,
            // taking the first match at each level, and copies only ParameterValue back; the
            // formula and state are left to the caller. Returns false when any level is missing or
            // an exception occurs. The paramData reference itself is never reassigned.
            bool isRestore = false;
            try
            {
                LoadOriginalFamilies();

                if (_originalFamilies != null && _originalFamilies.OFamily != null)
                {
                    var oFamilies = _originalFamilies.OFamily.Where(oF => oF.oPath == family.oPath);
                    if (oFamilies != null && oFamilies.Count() > 0)
                    {
                        // Only the first family with that path is searched; if its Types list is
                        // null, the Where call throws, the exception is caught and the method
                        // returns false.
                        var oTypes = oFamilies.FirstOrDefault().Types.Where(oT => oT.TypeName == type.TypeName);
                        if (oTypes != null && oTypes.Count() > 0)
                        {
                            string paraName = paramData.ParameterName;
                            var param = oTypes.FirstOrDefault().Parameters.Where(oP => paraName == oP.ParameterName);
                            if (param != null && param.Count() > 0)
                            {
                                paramData.ParameterValue = param.FirstOrDefault().ParameterValue;
                                isRestore = true;
                            }

                        }
                    }
                }
            }
            catch { }
            return isRestore;
        }

        /// <summary>
        /// Loads the original library from _originalFilePath the first time it is needed and keeps
        /// it in _originalFamilies. Later calls reuse it, and a null result is tried again on the
        /// next call.
        /// </summary>
        private void LoadOriginalFamilies()
        {
            if (_originalFamilies == null)
            {
                _originalFamilies = Families.OpenFamiliesLibraryFromPath(_originalFilePath, false);
            }
        }

        /// <summary>
        /// Replaces the formula of the parameters under the selected columns for the selected
        /// family types, using the same candidate filters, traversal and logging as the add action.
        /// Unlike adding, it also writes the formula text into ParameterValue and leaves
        /// IsDeterminedByFormula as it is. It also sets no status on a newly created
        /// parameterState, only the changedValue flag.
        /// </summary>
        private void menuItemChangeFormula_Click(object sender, EventArgs e)
        {
            try
            {
                ParameterData selectedParameter = null;
                List<string> availableFormulas = GetAvailableValuesInFromSelectedCellsAssFormulas(ref selectedParameter);
                List<ParameterData> availableParamsList = GetParametersFromSelectedFamilies();

                List<ParameterData> availableParamsForFormula = availableParamsList.Where(p => p.BuiltInStorageType == selectedParameter.BuiltInStorageType && p.ParameterName!=selectedParameter.ParameterName).ToList();
                if (!selectedParameter.ParameterIsInstance)
                    availableParamsForFormula = availableParamsList.Where(p => p.BuiltInStorageType == selectedParameter.BuiltInStorageType &&  !p.ParameterIsInstance && p.ParameterName != selectedParameter.ParameterName).ToList();

                FormFormulaManager frmFormulas = new FormFormulaManager(Localization.GetString("menuItemChangeFormula")
                    , availableFormulas, selectedParameter, availableParamsForFormula);

                if (frmFormulas.ShowDialog() == DialogResult.OK)
                {
                    Dictionary<string, List<string>> familyPathTypes = GetFamilyPathsAndTypeNamesFromSelectedCells();
                    List<DataGridViewColumn> gridCulumns = GetSelectedColumns();
                    bool dataChanged = false;
                    XMLInformation newModificationInfo = XMLInformation.DublicateXMLInformation(_xmlController.XmlInformation);
                    List<string> messages = new List<string>();
                    string timeStamp = Functions.GetTimestampWithHoursAndMinutes(DateTime.Now);
                    foreach (KeyValuePair<string, List<string>> familyPathTypes1 in familyPathTypes)
                    {
                        if (familyPathTypes1.Value != null)
                        {
                            var oFamilies = UserFamilies.OFamily.Where(f => f.oPath.Equals(familyPathTypes1.Key));
                            if (oFamilies != null && oFamilies.Count() > 0)
                            {
                                foreach (oFamily oFam in oFamilies)
                                {
                                    bool isTypeRename = false;
                                    if (oFam.Types != null)
                                    {
                                        foreach (string oTypeNameProp in familyPathTypes1.Value)
                                        {
                                            foreach (oType typename in oFam.Types)
                                            {
                                                if (typename.TypeName == oTypeNameProp)
                                                {
                                                    //modify formulas
                                                    foreach (DataGridViewColumn gridCulumn in gridCulumns)
                                                    {
                                                        try
                                                        {
                                                            var parameterData1 = typename.Parameters.Find(p => p.ParameterName == gridCulumn.Name || p.ParameterNameGuid == gridCulumn.Name);
                                                            if (parameterData1 != null)
                                                            {
                                                                // The message is built before the assignments so it
                                                                // can show the old formula followed by the new one,
                                                                // for example "Length -> Width * 2->Width * 3".
                                                                string familyPath = oFam.oFamilyName + ":" + typename.TypeName + " - ";
                                                                string valuePath = parameterData1.ParameterName + " -> " + parameterData1.Formula+ "->" +frmFormulas.ResultFormula;
                                                                string changeMessage = familyPath + " -> " + valuePath;
                                                                parameterData1.Formula = frmFormulas.ResultFormula;
                                                                parameterData1.ParameterValue = frmFormulas.ResultFormula;

                                                                if (parameterData1.parameterState == null)
                                                                    parameterData1.parameterState = new ParamInfoForModifyState();

                                                                // changedValue is set whether the state is new or
                                                                // existing. An existing status such as AddFormula is
                                                                // kept, so a formula added and then changed in one
                                                                // session still counts as an addition.
                                                                parameterData1.parameterState.changedValue = true;

                                                                messages.Add(String.Format(Localization.GetString("messageParametersFormulaChanged"), timeStamp, changeMessage));
                                                                isTypeRename = true;
                                                            }
                                                        }
                                                        catch { }
                                                    }

                                                }
                                            }
                                        }
                                        if (!isTypeRename) break;//if at least one parameter was not updated, than the family does not have this type and we skip the family update
                                        DataManager.UpdateDataTableEntries(ref _dataTable, oFam, _document, UserFamilies, ref _currentDataGridRows);
                                        dataChanged = true;
                                        break;
                                    }
                                }
                            }
                        }
                    }
                    if (dataChanged)
                    {
                        // Same description handling as the add action: cleared when steps is zero,
                        // then one message per edited parameter, each separated by a blank line.
                        if (steps == 0) newModificationInfo.ModificationDescription = string.Empty;
                        if (messages != null && messages.Count > 0)
                        {
                            //Concut message for short msnage view
                            for (int i = 0; i < messages.Count; i++)
                            {
                                newModificationInfo.ModificationDescription += "\n\n" + messages[i];
                            }
                        }
                        ReininBrowserData(null, newModificationInfo, false, true, true);
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, CurrentComponent.Component.DisplayName, MessageBoxButtons.OK,
                        MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Clears the formulas of the parameters under the selected columns for the selected family
        /// types after the user confirms. _formulaDelete stays true for the whole action and is
        /// reset after the catch block, so it is false again both on success and after a reported
        /// failure.
        /// </summary>
        private void menuItemRemoveFormula_Click(object sender, EventArgs e)
        {
            _formulaDelete = true;
            try
            {
                if (MessageBox.Show(Localization.GetString("messageAreYourSureYouWantToClearFormulas"), Localization.GetString("menuItemRemoveFormula"), MessageBoxButtons.OKCancel,
                    MessageBoxIcon.Question) == DialogResult.OK)
                {
                    // Same traversal as the add action: the first family per path, each selected
                    // type name, then each selected column.
                    Dictionary<string, List<string>> familyPathTypes = GetFamilyPathsAndTypeNamesFromSelectedCells();
                    List<DataGridViewColumn> gridCulumns = GetSelectedColumns();
                    bool dataChanged = false;
                    XMLInformation newModificationInfo = XMLInformation.DublicateXMLInformation(_xmlController.XmlInformation);
                    List<string> messages = new List<string>();
                    string timeStamp = Functions.GetTimestampWithHoursAndMinutes(DateTime.Now);
                    foreach (KeyValuePair<string, List<string>> familyPathTypes1 in familyPathTypes)
                    {
                        if (familyPathTypes1.Value != null)
                        {
                            var oFamilies = UserFamilies.OFamily.Where(f => f.oPath.Equals(familyPathTypes1.Key));
                            if (oFamilies != null && oFamilies.Count() > 0)
                            {
                                foreach (oFamily oFam in oFamilies)
                                {
                                    bool isTypeRename = false;
                                    if (oFam.Types != null)
                                    {
                                        foreach (string oTypeNameProp in familyPathTypes1.Value)
                                        {
                                            foreach (oType typename in oFam.Types)
                                            {
                                                if (typename.TypeName == oTypeNameProp)
                                                {
                                                    foreach (DataGridViewColumn gridCulumn in gridCulumns)
                                                    {
                                                        try
                                                        {
                                                            var parameterData1 = typename.Parameters.Find(p => p.ParameterName == gridCulumn.Name || p.ParameterNameGuid == gridCulumn.Name);
                                                            if (parameterData1 != null)
                                                            {
                                                                // The change message is built while the old formula
                                                                // is still present, so the log shows which formula
                                                                // was removed.
                                                                parameterData1.IsDeterminedByFormula = false;
                                                                
                                                                string familyPath = oFam.oFamilyName + ":" + typename.TypeName + " - ";
                                                                string valuePath = parameterData1.ParameterName + " -> " + parameterData1.Formula;
                                                                string changeMessage = familyPath + " -> " + valuePath;
                                                                
                                                                parameterData1.Formula = string.Empty;

                                                                if (parameterData1.parameterState == null)
                                                                    parameterData1.parameterState = new ParamInfoForModifyState();

                                                                // A value found in the original library is restored
                                                                // without setting changedValue here. Otherwise the
                                                                // value is emptied and flagged as changed.
                                                                if (!RestoreValueFromOriginal(oFam, typename, ref parameterData1))
                                                                {
                                                                    parameterData1.ParameterValue = string.Empty;
                                                                    parameterData1.parameterState.changedValue = true;
                                                                }

                                                                //changed the action status to delete formula
                                                                if (parameterData1.parameterState.parameterStatus == ActionStatus.AddFormula)
                                                                {
                                                                    parameterData1.parameterState.parameterStatus = ActionStatus.NA;
                                                                    
                                                                }
                                                                else
                                                                    parameterData1.parameterState.parameterStatus = ActionStatus.DeleteFormula;

                                                                messages.Add(String.Format(Localization.GetString("messageParametersFormulaRemoved"), timeStamp, changeMessage));
                                                                isTypeRename = true;
                                                            }
                                                        }
                                                        catch { }
                                                    }      
                                                }
                                            }
                                        }
                                        if (!isTypeRename) break;//if at least one parameter was not updated, than the family does not have this type and we skip the family update
                                        DataManager.UpdateDataTableEntries(ref _dataTable, oFam, _document, UserFamilies, ref _currentDataGridRows);
                                        dataChanged = true;
                                        break;
                                    }
                                }
                            }
                        }
                    }
                    if (dataChanged)
                    {
                        if (steps==0) newModificationInfo.ModificationDescription = string.Empty;
                        if (messages != null && messages.Count > 0)
                        {
                            //Concut message for short msnage view
                            for (int i = 0; i < messages.Count; i++)
                            {
                                newModificationInfo.ModificationDescription += "\n\n" + messages[i];
                            }
                        }
                        ReininBrowserData(null, newModificationInfo, false, true, true);
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, CurrentComponent.Component.DisplayName, MessageBoxButtons.OK,
                        MessageBoxIcon.Error);
            }
            _formulaDelete = false;
        }

        /// <summary>
        /// Asks a yes/no question and, on yes, marks only the first parameter returned for the
        /// selected rows with ReplaceWithFamily; any further parameters in the list are ignored.
        /// Exceptions are swallowed without a message.
        /// </summary>
        private void menuItemReplaceWithFamilyParameter_Click(object sender, EventArgs e)
        {
            try
            {
                if (MessageBox.Show(Localization.GetString("messageQuestionReplaceWithFamilyParameter"), ConfigAppDomain.GetComponentDisplayName(),
                MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                {
                    List<ParameterData> paramDataList = GetSelectedRowsParams();
                    if (paramDataList.Count > 0) 
                        SetReplaceParamAction(paramDataList[0], ActionStatus.ReplaceWithFamily, null);

                }
            }
            catch { }
        }


    }
}
