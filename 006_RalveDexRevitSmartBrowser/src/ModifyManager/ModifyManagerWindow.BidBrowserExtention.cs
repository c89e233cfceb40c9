/*
 * Adds family, type, parameter and formula commands to the browser grid's context menu and handles
 * the edits that change category, lock state, material and classification values. Edits made
 * through the menu start from the grid selection, which is resolved into family paths with their
 * type names or type objects. Each path is matched to an oFamily in UserFamilies, and the change
 * is written onto that family's state objects. The family's rows are then refreshed through
 * DataManager.UpdateDataTableEntries, which shares _dataTable and _currentDataGridRows. Finally, a
 * duplicated XMLInformation carrying timestamped change messages is passed to ReininBrowserData.
 * Double-clicking a cell and the Change Value command both send classification codes, section
 * shape and material parameters to dedicated pickers; Change Value also falls back to a typed
 * value prompt.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Data;
using System.Windows.Forms;
using Ac.Mui;
using Ac.Gui;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using RalveDex.Revit.Extentions;
using RalveDex.Utilities;
using RalveDex.Revit.SmartBrowser;
using RalveDex.Revit.SmartBrowser.XMLDataClases;
using RalveDex.Revit.Extentions.Common.Controls;
using RalveDex.Revit.SmartBrowser.CgTraderWeb;
using RalveDex.Revit.Extentions.UniformatClasificationReader;

namespace RalveDex.Revit.SmartBrowser.ModifyManager
{
    public partial class SB_BidBrowser2 : RalveDex.Revit.Extentions.Common.Controls.BidBrowserModify2
    {
        #region Methods
        /// <summary>
        /// Builds the extra context menu commands and places them around the first separator of
        /// cmGrid. indexSep is a running cursor: after each insert it moves forward by one, so the
        /// items keep the order they are written in. It does nothing when cmGrid is null, so it has
        /// to run after the menu has been created.
        /// </summary>
        private void AddNewMenuItems()
        {
            if (this.cmGrid != null)
            {
                // Any exception ends the insertion without a message, and items already inserted
                // stay in the menu. For example, a separator found at index 0 makes the first
                // Insert use -1, which throws, so no item is added.
                try
                {
                    // The index of the first separator is the anchor for every later insert.
                    int indexSep = GuiControlUtils.GetFirstMenuSeparatorIndex(this.cmGrid.Items);

                    menuItemCopyValue = new ToolStripMenuItem();
                    menuItemCopyValue.Name = "menuItemCopyValue";
                    menuItemCopyValue.Size = new System.Drawing.Size(203, 22);
                    menuItemCopyValue.Text = Localization.GetString("menuItemCopyValue");
                    menuItemCopyValue.Click += new EventHandler(menuItemCopyValue_Click);
                    // Copy Value goes one slot before the anchor, which pushes the item that stood
                    // there and the original separator down by one. Example: with a separator at
                    // 3, Copy Value lands at 2, the old item at 2 moves to 4 and the old separator
                    // moves to 5.
                    this.cmGrid.Items.Insert(indexSep - 1, menuItemCopyValue);
                    // A new separator is placed right after Copy Value, at the anchor. The
                    // previous neighbour of the separator is pushed one further down.
                    this.cmGrid.Items.Insert(indexSep, new ToolStripSeparator());
                    // From here on, the cursor points just past the new separator. Each later item
                    // goes in front of the item that was pushed down, so the whole new block sits
                    // between Copy Value's separator and that original item.
                    indexSep = indexSep + 1;

                    menuItemRenameFamilyName = new ToolStripMenuItem();
                    menuItemRenameFamilyName.Name = "menuItemRenameFamilyName";
                    menuItemRenameFamilyName.Size = new System.Drawing.Size(203, 22);
                    menuItemRenameFamilyName.Text = Localization.GetString("menuItemRenameFamilyName");
                    menuItemRenameFamilyName.Click += new EventHandler(menuItemRenameFamilyName_Click);
                    this.cmGrid.Items.Insert(indexSep, menuItemRenameFamilyName);
                    indexSep = indexSep + 1;

                    menuItemModifyCategory = new ToolStripMenuItem();
                    menuItemModifyCategory.Name = "menuItemModifyCategory";
                    menuItemModifyCategory.Size = new System.Drawing.Size(203, 22);
                    menuItemModifyCategory.Text = Localization.GetString("menuItemModifyCategory");
                    menuItemModifyCategory.Click += new EventHandler(menuItemModifyCategory_Click);
                    this.cmGrid.Items.Insert(indexSep, menuItemModifyCategory);
                    indexSep = indexSep + 1;

                    menuItemDeleteFamily = new ToolStripMenuItem();
                    menuItemDeleteFamily.Name = "menuItemDeleteFamily";
                    menuItemDeleteFamily.Size = new System.Drawing.Size(203, 22);
                    menuItemDeleteFamily.Text = Localization.GetString("menuItemDeleteFamily");
                    menuItemDeleteFamily.Click += new EventHandler(menuItemDeleteFamily_Click);
                    this.cmGrid.Items.Insert(indexSep, menuItemDeleteFamily);
                    indexSep = indexSep + 1;

                    // Separators split the commands into groups: family-level, subcategory,
                    // type-level, parameter, replace, formula and lock.
                    this.cmGrid.Items.Insert(indexSep, new ToolStripSeparator());
                    indexSep = indexSep + 1;

                    menuItemAddSubCategories = new ToolStripMenuItem();
                    menuItemAddSubCategories.Name = "menuItemAddSubCategories";
                    menuItemAddSubCategories.Size = new System.Drawing.Size(203, 22);
                    menuItemAddSubCategories.Text = Localization.GetString("menuItemAddSubCategories");
                    menuItemAddSubCategories.Click += new EventHandler(menuItemAddSubCategories_Click);
                    this.cmGrid.Items.Insert(indexSep, menuItemAddSubCategories);
                    indexSep = indexSep + 1;

                    this.cmGrid.Items.Insert(indexSep, new ToolStripSeparator());
                    indexSep = indexSep + 1;

                    menuItemAddNewType = new ToolStripMenuItem();
                    menuItemAddNewType.Name = "menuItemAddNewType";
                    menuItemAddNewType.Size = new System.Drawing.Size(203, 22);
                    menuItemAddNewType.Text = Localization.GetString("menuItemAddNewType");
                    menuItemAddNewType.Click += new EventHandler(menuItemAddNewType_Click);
                    this.cmGrid.Items.Insert(indexSep, menuItemAddNewType);
                    indexSep = indexSep + 1;

                    menuItemRenameTypeName = new ToolStripMenuItem();
                    menuItemRenameTypeName.Name = "menuItemRenameTypeName";
                    menuItemRenameTypeName.Size = new System.Drawing.Size(203, 22);
                    menuItemRenameTypeName.Text = Localization.GetString("menuItemRenameTypeName");
                    menuItemRenameTypeName.Click += new EventHandler(menuItemRenameTypeName_Click);
                    this.cmGrid.Items.Insert(indexSep, menuItemRenameTypeName);
                    indexSep = indexSep + 1;

                    menuItemRenameTypeNameByConfiguration = new ToolStripMenuItem();
                    menuItemRenameTypeNameByConfiguration.Name = "menuItemRenameTypeNameByConfiguration";
                    menuItemRenameTypeNameByConfiguration.Size = new System.Drawing.Size(203, 22);
                    menuItemRenameTypeNameByConfiguration.Text = Localization.GetString("menuItemRenameTypeNameByConfiguration");
                    menuItemRenameTypeNameByConfiguration.Click += new EventHandler(menuItemRenameTypeNameByConfiguration_Click);
                    this.cmGrid.Items.Insert(indexSep, menuItemRenameTypeNameByConfiguration);
                    indexSep = indexSep + 1;

                    menuItemDeleteType = new ToolStripMenuItem();
                    menuItemDeleteType.Name = "menuItemDeleteType";
                    menuItemDeleteType.Size = new System.Drawing.Size(203, 22);
                    menuItemDeleteType.Text = Localization.GetString("menuItemDeleteType");
                    menuItemDeleteType.Click += new EventHandler(menuItemDeleteType_Click);
                    this.cmGrid.Items.Insert(indexSep, menuItemDeleteType);
                    indexSep = indexSep + 1;

                    this.cmGrid.Items.Insert(indexSep, new ToolStripSeparator());
                    indexSep = indexSep + 1;

                    menuItemCreateSharedParameters = new ToolStripMenuItem();
                    menuItemCreateSharedParameters.Name = "menuItemCreateSharedParameters";
                    menuItemCreateSharedParameters.Size = new System.Drawing.Size(203, 22);
                    menuItemCreateSharedParameters.Text = Localization.GetString("menuItemCreateSharedParameters");
                    menuItemCreateSharedParameters.Click += new EventHandler(menuItemCreateSharedParameters_Click);
                    this.cmGrid.Items.Insert(indexSep, menuItemCreateSharedParameters);
                    indexSep = indexSep + 1;

                    menuItemCreateFamilyParameters = new ToolStripMenuItem();
                    menuItemCreateFamilyParameters.Name = "menuItemCreateFamilyParameters";
                    menuItemCreateFamilyParameters.Size = new System.Drawing.Size(203, 22);
                    menuItemCreateFamilyParameters.Text = Localization.GetString("menuItemCreateFamilyParameters");
                    menuItemCreateFamilyParameters.Click += new EventHandler(menuItemCreateFamilyParameters_Click);
                    this.cmGrid.Items.Insert(indexSep, menuItemCreateFamilyParameters);
                    indexSep = indexSep + 1;

                    menuItemAddSelectedParameters = new ToolStripMenuItem();
                    menuItemAddSelectedParameters.Name = "menuItemAddSelectedParameters";
                    menuItemAddSelectedParameters.Size = new System.Drawing.Size(203, 22);
                    menuItemAddSelectedParameters.Text = Localization.GetString("menuItemAddSelectedParameters");
                    menuItemAddSelectedParameters.Click += new EventHandler(menuItemAddSelectedParameters_Click);
                    this.cmGrid.Items.Insert(indexSep, menuItemAddSelectedParameters);
                    indexSep = indexSep + 1;
                    //menuItemRenameParameters
                    menuItemRenameParameters = new ToolStripMenuItem();
                    menuItemRenameParameters.Name = "menuItemRenameParameters";
                    menuItemRenameParameters.Size = new System.Drawing.Size(203, 22);
                    menuItemRenameParameters.Text = Localization.GetString("menuItemRenameParameters");
                    menuItemRenameParameters.Click += new EventHandler(menuItemRenameParameters_Click);
                    this.cmGrid.Items.Insert(indexSep, menuItemRenameParameters);
                    indexSep = indexSep + 1;
                    //menuItemChangeParameterTypeAndGroup
                    menuItemChangeParameterTypeAndGroup = new ToolStripMenuItem();
                    menuItemChangeParameterTypeAndGroup.Name = "menuItemChangeParameterTypeAndGroup";
                    menuItemChangeParameterTypeAndGroup.Size = new System.Drawing.Size(203, 22);
                    menuItemChangeParameterTypeAndGroup.Text = Localization.GetString("menuItemChangeParameterTypeAndGroup");
                    menuItemChangeParameterTypeAndGroup.Click += new EventHandler(menuItemChangeParameterTypeAndGroup_Click);
                    this.cmGrid.Items.Insert(indexSep, menuItemChangeParameterTypeAndGroup);
                    indexSep = indexSep + 1;

                    menuItemDeleteParameter = new ToolStripMenuItem();
                    menuItemDeleteParameter.Name = "menuItemDeleteParameter";
                    menuItemDeleteParameter.Size = new System.Drawing.Size(203, 22);
                    menuItemDeleteParameter.Text = Localization.GetString("menuItemDeleteParameter");
                    menuItemDeleteParameter.Click += new EventHandler(menuItemDeleteParameter_Click);
                    this.cmGrid.Items.Insert(indexSep, menuItemDeleteParameter);
                    indexSep = indexSep + 1;

                    this.cmGrid.Items.Insert(indexSep, new ToolStripSeparator());
                    indexSep = indexSep + 1;

                    //menuItemReplaceWithFamily
                    menuItemReplaceWithFamily = new ToolStripMenuItem();
                    menuItemReplaceWithFamily.Name = "menuItemReplaceWithFamily";
                    menuItemReplaceWithFamily.Size = new System.Drawing.Size(203, 22);
                    menuItemReplaceWithFamily.Text = Localization.GetString("menuItemReplaceWithFamily");
                    menuItemReplaceWithFamily.Click += new EventHandler(menuItemReplaceWithFamilyParameter_Click);
                    this.cmGrid.Items.Insert(indexSep, menuItemReplaceWithFamily);
                    indexSep = indexSep + 1;

                    this.cmGrid.Items.Insert(indexSep, new ToolStripSeparator());
                    indexSep = indexSep + 1;

                    //menuItemAddFormula
                    menuItemAddFormula = new ToolStripMenuItem();
                    menuItemAddFormula.Name = "menuItemAddFormula";
                    menuItemAddFormula.Size = new System.Drawing.Size(203, 22);
                    menuItemAddFormula.Text = Localization.GetString("menuItemAddFormula");
                    menuItemAddFormula.Click += new EventHandler(menuItemAddFormula_Click);
                    this.cmGrid.Items.Insert(indexSep, menuItemAddFormula);
                    indexSep = indexSep + 1;

                    menuItemChangeFormula = new ToolStripMenuItem();
                    menuItemChangeFormula.Name = "menuItemChangeFormula";
                    menuItemChangeFormula.Size = new System.Drawing.Size(203, 22);
                    menuItemChangeFormula.Text = Localization.GetString("menuItemChangeFormula");
                    menuItemChangeFormula.Click += new EventHandler(menuItemChangeFormula_Click);
                    this.cmGrid.Items.Insert(indexSep, menuItemChangeFormula);
                    indexSep = indexSep + 1;
                    //menuItemRemoveFormula
                    menuItemRemoveFormula = new ToolStripMenuItem();
                    menuItemRemoveFormula.Name = "menuItemRemoveFormula";
                    menuItemRemoveFormula.Size = new System.Drawing.Size(203, 22);
                    menuItemRemoveFormula.Text = Localization.GetString("menuItemRemoveFormula");
                    menuItemRemoveFormula.Click += new EventHandler(menuItemRemoveFormula_Click);
                    this.cmGrid.Items.Insert(indexSep, menuItemRemoveFormula);
                    indexSep = indexSep + 1;

                    this.cmGrid.Items.Insert(indexSep, new ToolStripSeparator());
                    indexSep = indexSep + 1;

                    menuItemLockParameter = new ToolStripMenuItem();
                    menuItemLockParameter.Name = "menuItemLockParameter";
                    menuItemLockParameter.Size = new System.Drawing.Size(203, 22);
                    menuItemLockParameter.Text = Localization.GetString("menuItemLockParameter");
                    menuItemLockParameter.Click += new EventHandler(menuItemLockParameter_Click);
                    // This is the last inserted item, so the cursor is not advanced again.
                    this.cmGrid.Items.Insert(indexSep, menuItemLockParameter);
                }
                catch
                { }
            }
        }

        /// <summary>
        /// Lets the user pick one category and assigns it to every selected family whose category
        /// differs. Changed families are marked and their grid rows refreshed. Then a single
        /// browser reload records one message per family.
        /// </summary>
        private void menuItemModifyCategory_Click(object sender, EventArgs e)
        {
            try
            {
                Dictionary<string, List<string>> familyPathsAndTypeNames = GetFamilyPathsAndTypeNamesFromSelectedCells();
                if (CollectionUtils.IsEmpty(familyPathsAndTypeNames) == false)
                {
                    // The category dialog is limited to a single choice and is told not to check
                    // the model for elements of that category.
                    RalveDex.Revit.Extentions.BID.ModifyElementsCategories changeCategoryOfElements = new RalveDex.Revit.Extentions.BID.ModifyElementsCategories(this._document);
                    changeCategoryOfElements.MultiSelect = false;
                    changeCategoryOfElements.DoNotCheckForElementsInModel = true;
                    // The dialog returns true only when a category was accepted. Cancelling leaves
                    // every family untouched.
                    bool categoryIsChanged = changeCategoryOfElements.PromptSelectCategoryWithCategoryGroupingTabs(null);
                    if (categoryIsChanged)
                    {
                        // The progress display is hidden before the family loop and again at the
                        // end of the method, so it is closed whether the work succeeds or fails.
                        RalveDex.Revit.Extentions.Utilities.ProgressUtilities.Hide();
                        // Although the dialog runs in single-select mode, the selection is a
                        // collection, so the first entry is used. An empty selection ends the
                        // method without changes.
                        Category newCategory = changeCategoryOfElements.SelectedCategories.FirstOrDefault();
                        if (newCategory != null)
                        {
                            bool saveInfo = false;

                            // The current XML information is duplicated so that the change
                            // messages are built on a copy. That copy is handed to
                            // ReininBrowserData.
                            XMLInformation newXMLInformation = XMLInformation.DublicateXMLInformation(this._xmlController.XmlInformation);
                            List<string> userMessages = new List<string>();
                            // One timestamp is taken before the loop, so every message from this
                            // run carries the same hours-and-minutes stamp.
                            string timeStampSt = Functions.GetTimestampWithHoursAndMinutes(DateTime.Now, false);
                            foreach (KeyValuePair<string, List<string>> familyPathTypes in familyPathsAndTypeNames)
                            {
                                // Paths whose type list is null are skipped.
                                if (familyPathTypes.Value != null)
                                {
                                    // Find returns only the first family with this path.
                                    oFamily ofam = this.UserFamilies.OFamily.Find(f => f.oPath == familyPathTypes.Key);
                                    if (ofam != null)
                                    {
                                        // Both the ID test and the name test must pass. Example: a
                                        // family with ID 5 named "Doors" is skipped when the new
                                        // category has ID 7 but the same name "Doors"; it is
                                        // changed only if the name differs too.
                                        if (ofam.oCategoryID == -1 || ofam.oCategoryID != newCategory.Id.IntegerValue)
                                        {
                                            if (ofam.oCategory != newCategory.Name)
                                            {
                                                // FamilyStatus is created on demand, and the
                                                // ChangeCategory flag stays set on the family object
                                                // for later processing.
                                                if (ofam.FamilyStatus == null) ofam.FamilyStatus = new FamilyAndTypeInfo();
                                                ofam.FamilyStatus.ChangeCategory = true;
                                                // The message is built from the old category name
                                                // before oCategory is overwritten on the next lines.
                                                userMessages.Add(string.Format(Localization.GetString("messageFamilyCategoryChanged"), timeStampSt, ofam.oFamilyName, ofam.oCategory, newCategory.Name));
                                                ofam.oCategoryID = newCategory.Id.IntegerValue;
                                                ofam.oCategory = newCategory.Name;
                                                // Only this family's entries in the data table and
                                                // the cached grid rows are rebuilt, not the whole
                                                // table.
                                                DataManager.UpdateDataTableEntries(ref _dataTable, ofam, this._document, this.UserFamilies, ref _currentDataGridRows);
                                                saveInfo = true;
                                            }
                                        }
                                    }
                                }
                            }

                            // The browser is reloaded only when at least one family actually
                            // changed.
                            if (saveInfo)
                            {
                                // When steps is 0, the copied description is cleared first.
                                // Otherwise, the new messages are appended to the description that
                                // is already there.
                                if (steps == 0) newXMLInformation.ModificationDescription = string.Empty;
                                if (userMessages != null && userMessages.Count > 0)
                                {
                                    for (int mi = 0; mi < userMessages.Count; mi++)
                                    {
                                        // Each message is appended after a blank line, so the
                                        // description grows as one block per changed family.
                                        newXMLInformation.ModificationDescription += "\n\n" + userMessages[mi];
                                    }
                                }
                                ReininBrowserData(null, newXMLInformation, false, true, true);
                            }
                        }
                    }
                }
            }
            catch (Exception exp)
            {
                // Any failure in the dialog, the loop or the reload is shown in a message box
                // titled with the component's display name.
                MessageBox.Show(exp.Message, CurrentComponent.Component.DisplayName, MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
            RalveDex.Revit.Extentions.Utilities.ProgressUtilities.Hide();
        }

        /// <summary>
        /// Sets or clears a lock on each parameter in the selected columns, for the selected types
        /// of the selected families. A single true/false prompt decides between lock and unlock,
        /// and the changes are recorded through a browser reload.
        /// </summary>
        private void menuItemLockParameter_Click(object sender, EventArgs e)
        {
            try
            {
                Dictionary<string, List<string>> familyPathsAndTypeNames = GetFamilyPathsAndTypeNamesFromSelectedCells();
                if (CollectionUtils.IsEmpty(familyPathsAndTypeNames) == false)
                {
                    // The prompt is created with typeof(bool), and its checkbox state becomes the
                    // lock value for every matched parameter.
                    FormGetValue getValue = new FormGetValue(Localization.GetString("menuItemLockParameter"), typeof(bool));
                    getValue.ShowDialog();
                    if (getValue.DialogResult == DialogResult.OK)
                    {
                        // The columns are read once; each selected column name is then matched
                        // against the parameters of every selected type.
                        List<DataGridViewColumn> selectedColumns = base.GetSelectedColumns();
                        bool doWork = false;
                        XMLInformation newXMLInformation = XMLInformation.DublicateXMLInformation(this._xmlController.XmlInformation);
                        if (steps == 0) newXMLInformation.ModificationDescription = string.Empty;
                        List<string> userMessages = new List<string>();
                        string timeStampSt = Functions.GetTimestampWithHoursAndMinutes(DateTime.Now, false);
                        foreach (KeyValuePair<string, List<string>> familyPathTypes in familyPathsAndTypeNames)
                        {
                            if (familyPathTypes.Value != null)
                            {
                                // A query is used here instead of Find, so every family sharing
                                // the path is considered. The break statements below stop after
                                // the first one whose Types list is not null.
                                IEnumerable<oFamily> ofams = from f in this.UserFamilies.OFamily where f.oPath.Equals(familyPathTypes.Key) select f;
                                if (ofams != null && ofams.Count() > 0)
                                {
                                    foreach (oFamily ofam in ofams)
                                    {
                                        bool ofamModified = false;
                                        // Families with a null Types list are passed over, and the
                                        // loop moves on to the next family with the same path.
                                        if (ofam.Types != null)
                                        {
                                            foreach (string typeName in familyPathTypes.Value)
                                            {
                                                foreach (RalveDex.Revit.SmartBrowser.XMLDataClases.oType otype in ofam.Types)
                                                {
                                                    if (otype.TypeName == typeName)
                                                    {
                                                        foreach (DataGridViewColumn gridCol in selectedColumns)
                                                        {
                                                            // A failure on one column is swallowed, so the other
                                                            // columns and types still get processed.
                                                            try
                                                            {
                                                                // A column can match a parameter either by its
                                                                // display name or by its GUID-based name.
                                                                RalveDex.Revit.SmartBrowser.XMLDataClases.ParameterData param = otype.Parameters.Find(p => p.ParameterName == gridCol.Name || p.ParameterNameGuid == gridCol.Name);
                                                                if (param != null)
                                                                {
                                                                    if (param.parameterState == null) param.parameterState = new ParamInfoForModifyState();
                                                                    // lockParameter marks that a lock change is pending.
                                                                    // lockParameterValue holds its direction: true locks
                                                                    // the parameter and false unlocks it.
                                                                    param.parameterState.lockParameter = true;
                                                                    param.parameterState.lockParameterValue = getValue.checkBoxValue.Checked;
                                                                    // The message text is "family:parameter - " followed
                                                                    // by the localized lock or unlock label. It is
                                                                    // wrapped in a format that adds the run's timestamp.
                                                                    string msg = ofam.oFamilyName + ":" + param.ParameterName + " - " + (param.parameterState.lockParameterValue ? Localization.GetString("labelLock") : Localization.GetString("labelUnLock"));
                                                                    userMessages.Add(string.Format(Localization.GetString("messageParametersFormulaAdded"), timeStampSt, msg));
                                                                    ofamModified = true;
                                                                }
                                                            }
                                                            catch
                                                            {
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                            // Either way, the loop over families with this path
                                            // ends here. A family with no matched parameter is not
                                            // refreshed, and one with a match is refreshed once,
                                            // after all its types are processed.
                                            if (ofamModified == false) break;
                                            DataManager.UpdateDataTableEntries(ref _dataTable, ofam, this._document, this.UserFamilies, ref _currentDataGridRows);
                                            doWork = true;
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                        if (doWork)
                        {
                            // This repeats the clearing done when the copy was created. The
                            // messages are then appended after blank lines, as in the category
                            // handler.
                            if (steps == 0) newXMLInformation.ModificationDescription = string.Empty;
                            if (userMessages != null && userMessages.Count > 0)
                            {
                                for (int mi = 0; mi < userMessages.Count; mi++)
                                {
                                    newXMLInformation.ModificationDescription += "\n\n" + userMessages[mi];
                                }
                            }
                            ReininBrowserData(null, newXMLInformation, false, true, true);
                        }
                    }
                }
            }
            catch (Exception exp)
            {
                MessageBox.Show(exp.Message, CurrentComponent.Component.DisplayName, MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
        }
        /// <summary>
        /// Gives the material parameter named like initialParam the same material, in every
        /// selected type. Types whose value already equals the new material name are left alone.
        /// Any exception ends the method without a message.
        /// </summary>
        private void ChangeMaterial(XMLDataClases.ParameterData initialParam)
        {
            try
            {
                // The selection is resolved into family paths mapped to their oType objects, not
                // to type names. An empty or null result ends the method.
                Dictionary<string, List<oType>> familyTypes = this.GetFamilyTypesFromSelectedCells();
                if (familyTypes != null && familyTypes.Count > 0)
                {

                    // The material window gets the document, the selected family paths and the
                    // current value of the clicked parameter. That current value is presumably
                    // what the window starts from.
                    MaterialSelectionWindowByFamilies materialsWindow = new MaterialSelectionWindowByFamilies(this._document, familyTypes.Keys.ToList(), initialParam.ParameterValue);
                    var dialogRes = materialsWindow.ShowDialog();
                    // The method goes on only if the dialog returned true and a material was
                    // chosen. Closing the window or accepting without a material changes nothing.
                    if (dialogRes.HasValue && dialogRes.Value == true && materialsWindow.SelectedMat != null)
                    {
                        bool doWork = false;
                        List<string> changedFamTypes = new List<string>();
                        foreach (KeyValuePair<string, List<oType>> familyTypesPair in familyTypes)
                        {
                            oFamily ofam = this.UserFamilies.OFamily.Find(f => f.oPath == familyTypesPair.Key);
                            if (ofam != null)
                            {
                                bool ofamModify = false;
                                foreach (oType otype in familyTypesPair.Value)
                                {
                                    if (otype != null)
                                    {
                                        // The parameter must be both of Material type and have the
                                        // same name as the one that was clicked.
                                        RalveDex.Revit.SmartBrowser.XMLDataClases.ParameterData param = otype.Parameters.Find(p => p.BuiltInParameterType == ParameterType.Material && p.ParameterName == initialParam.ParameterName);
                                        if (param != null)
                                        {
                                            // The comparison is by name, so a type that already
                                            // shows the chosen material name is neither changed
                                            // nor reported.
                                            if (param.ParameterValue != materialsWindow.SelectedMat.Name)
                                            {
                                                // The change line records old and new values.
                                                // Example: a type "900x2100" of family "Door" with
                                                // "Finish" set to "Oak" and "Walnut" chosen gives
                                                // "Door:900x2100 - Finish: Oak -> Walnut".
                                                changedFamTypes.Add(ofam.oFamilyName + ":" + otype.TypeName + " - " + param.ParameterName + ": " + param.ParameterValue + " -> " + materialsWindow.SelectedMat.Name);
                                                if (param.parameterState == null) param.parameterState = new ParamInfoForModifyState();
                                                param.ParameterValue = materialsWindow.SelectedMat.Name;
                                                param.parameterState.changedValue = true;
                                                param.Material = materialsWindow.SelectedMat;
                                                // The value and changedValue are set before this
                                                // check. The family is flagged for refresh and
                                                // reload only when Material reads back non-null.
                                                if (param.Material != null)
                                                {
                                                    ofamModify = true;
                                                    doWork = true;
                                                }
                                            }
                                        }
                                    }
                                }
                                // Each modified family is refreshed once, after all its types are
                                // processed.
                                if (ofamModify) DataManager.UpdateDataTableEntries(ref _dataTable, ofam, this._document, this.UserFamilies, ref _currentDataGridRows);
                            }
                        }

                        if (doWork)
                        {
                            XMLInformation newXMLInformation = XMLInformation.DublicateXMLInformation(this._xmlController.XmlInformation);
                            if (steps == 0) newXMLInformation.ModificationDescription = string.Empty;
                            // All change lines are joined with ",\n" into one timestamped message,
                            // not one message per type.
                            newXMLInformation.ModificationDescription += "\n\n" + string.Format(Localization.GetString("messageParametersValuesChanged"), Functions.GetTimestampWithHoursAndMinutes(DateTime.Now, false), string.Join(",\n", changedFamTypes));
                            ReininBrowserData(null, newXMLInformation, false, true, true);
                        }
                    }
                }
            }
            catch
            { }
        }

        /// <summary>
        /// Opens a dedicated editor when a cell of certain built-in parameters or any material
        /// parameter is double-clicked. Other parameters do nothing here. The parameter is taken
        /// from the first selected cell, not from the event's row and column.
        /// </summary>
        private void dataGridView_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            if (dataGridView.SelectedCells.Count > 0)
            {
                // The row must hold a FamilyTypeInfo in the hidden column. The parameter is looked
                // up in its typeParamsCurrent list by the column's name or GUID-based name. This
                // handler has no try block, so a failed lookup or cast propagates.
                RalveDex.Revit.SmartBrowser.XMLDataClases.ParameterData param = ((FamilyTypeInfo)dataGridView.SelectedCells[0].OwningRow.Cells[GlobalConstants.ColumnName_ZALTEZACurrentFamilyTypeInfo].Value).typeParamsCurrent.Find(p => p.ParameterName == dataGridView.SelectedCells[0].OwningColumn.Name || p.ParameterNameGuid == dataGridView.SelectedCells[0].OwningColumn.Name);
                if (param != null)
                {
                    // The built-in parameter enum is compared as a raw integer. These three codes
                    // send the edit to the OmniClass, assembly Uniformat and section shape
                    // editors.
                    if ((int)param.BuiltInParam == -1002502)
                    {
                        ChangeOmniClass();
                    }
                    else if ((int)param.BuiltInParam == -1002500)
                    {
                        // Uniformat Code
                        ChangeAssemblyUniformatCode();
                    }
                    else if ((int)param.BuiltInParam == -1005501)// Structural Section Shape
                    {
                        ChangeStructuralSectionShape(param);
                    }
                    else
                    {
                        // Outside the three codes, only Material parameters open an editor,
                        // through the same ChangeMaterial path used by Change Value.
                        if (param.BuiltInParameterType == ParameterType.Material)
                        {
                            ChangeMaterial(param);
                        }

                    }
                }
            }
        }

        /// <summary>
        /// Shows the OmniClass tree for the selected row's category and writes the chosen entry's
        /// key into every editable selected cell. The grid's own cell handling takes it from there;
        /// no family objects are changed here.
        /// </summary>
        private void ChangeOmniClass()
        {
            string category = "";
            try
            {
                // If the category cell cannot be read as a string, the failure is ignored and the
                // tree opens with an empty category.
                category = (string)dataGridView.SelectedCells[0].OwningRow.Cells[GlobalConstants.ColumnName_Category].Value;
            }
            catch
            { }
            RalveDex.Revit.Extentions.UniformatClasificationReader.WPF.OmniClassTreeWindow tw = new RalveDex.Revit.Extentions.UniformatClasificationReader.WPF.OmniClassTreeWindow(this._document, category);
            var rz = tw.ShowDialog();
            // Only an explicit true result applies the choice. False or null leaves the cells
            // unchanged.
            if (rz.HasValue)
            {
                if (rz == true)
                {
                    // The chosen entry is copied before the window reference is dropped, so its
                    // Key stays available for the loop.
                    UniformatEntry omnijEntry = tw.SelectedPropertyValue.Dublicate();
                    tw = null;
                    // All selected cells are written, not only those in the clicked column.
                    // Read-only cells are skipped.
                    foreach (DataGridViewCell selCell in dataGridView.SelectedCells)
                    {
                        if (selCell.ReadOnly == false)
                        {
                            selCell.Value = omnijEntry.Key;
                        }
                    }
                    // Makes the object calculated real time here
                    this.buttonExport2Excel.Focus();
                }
            }
        }
        /// <summary>
        /// Overrides the base Change Value command. Special parameters are sent to their dedicated
        /// editors first. Anything else gets a value prompt typed from the first selected cell's
        /// parameter, and the result is written into every editable selected cell.
        /// </summary>
        public override void miChangeValue_Click(object sender, EventArgs e)
        {
            if (dataGridView.SelectedCells.Count > 0)
            {
                FamilyTypeInfo actualFamilyTypeInfo = null;
                // The parameter comes from the first selected cell. The FamilyTypeInfo filled in
                // by reference is not used further here.
                XMLDataClases.ParameterData initialParam = ExtractParameterDataFromCell(dataGridView.SelectedCells[0], ref actualFamilyTypeInfo);
                if (initialParam != null)
                {
                    // This is the same code dispatch as on double-click. Here each branch returns,
                    // so the generic prompt below is reached only for other parameters.
                    if ((int)initialParam.BuiltInParam == -1002502)
                    {
                        ChangeOmniClass();
                        return;
                    }
                    else if ((int)initialParam.BuiltInParam == -1002500)
                    {
                        ChangeAssemblyUniformatCode();
                        return;
                    }
                    else if ((int)initialParam.BuiltInParam == -1005501)// Structural Section Shape
                    {
                        ChangeStructuralSectionShape(initialParam);
                        return;
                    }
                    else if (initialParam.BuiltInParameterType == ParameterType.Material)
                    {
                        ChangeMaterial(initialParam);
                        return;
                    }

                    // string is the default, so storage types not listed in the switch below, such
                    // as ElementId, are edited as text.
                    Type parameterType = typeof(string);
                    // Double parameters are checked first, whatever their storage type.
                    if (initialParam.ParameterIsDouble)
                    {
                        parameterType = typeof(double);
                    }
                    else
                    {
                        switch (initialParam.BuiltInStorageType)
                        {
                            case StorageType.String:
                                parameterType = typeof(string);
                                break;
                            case StorageType.Integer:
                                // Integer storage is split by parameter type. Example: a YesNo
                                // parameter gets a checkbox prompt (bool), while any other integer
                                // parameter gets an int prompt.
                                if (initialParam.BuiltInParameterType == ParameterType.YesNo)
                                {
                                    parameterType = typeof(bool);
                                }
                                else
                                {
                                    parameterType = typeof(int);
                                }
                                break;
                        }
                    }

                    // The prompt type comes from the first selected cell only, and the same
                    // returned value is applied to every selected cell.
                    FormGetValue getValue = new FormGetValue(Localization.GetString("menuItemChangeValue"), parameterType);
                    getValue.ShowDialog();
                    if (getValue.DialogResult == DialogResult.OK)
                    {
                        // Read-only cells are skipped. Every other selected cell takes the value,
                        // whatever column it is in.
                        foreach (DataGridViewCell selCell in dataGridView.SelectedCells)
                        {
                            if (selCell.ReadOnly == false)
                            {
                                selCell.Value = getValue.ReturnValue;
                            }
                        }
                        // As in ChangeOmniClass, focus leaves the grid once the values are
                        // written.
                        this.buttonExport2Excel.Focus();
                    }
                }

            }
        }
        #endregion
    }
}
