/*
 * Context-menu handlers that stage edits to the families listed in the browser grid: replacing a
 * parameter with a shared one, changing a parameter's instance flag and group, marking families
 * for deletion, adding subcategories, copying a value between columns of the same row, and adding
 * a new type. Most handlers read the grid selection, show a dialog, and change the in-memory
 * objects in UserFamilies by setting status objects or flags. They then call
 * DataManager.UpdateDataTableEntries so _dataTable and _currentDataGridRows show the change. The
 * logging handlers clone _xmlController.XmlInformation, append a timestamped description to its
 * ModificationDescription (cleared first when steps is 0), and pass the clone to
 * ReininBrowserData. The copy handler only writes grid cells, and the shared-parameter handler
 * hands its result to SetReplaceParamAction. Most handlers swallow exceptions silently; only the
 * type-and-group handler reports them.
 */
#region Namespaces
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Serialization;
using RalveDex.Revit.Extentions.Common.Controls;
using RalveDex.Revit.Extentions.Common.Forms;
using RalveDex.Revit.Extentions.Forms;
using RalveDex.Revit.Extentions.Utilities;
using RalveDex.Revit.SmartBrowser.CgTraderWeb;
using RalveDex.Revit.SmartBrowser.Classes.ModifyManager;
using RalveDex.Revit.SmartBrowser.MissingParameters;
using RalveDex.Revit.SmartBrowser.Renaming;
using RalveDex.Revit.SmartBrowser.SubCategoryManager;
using RalveDex.Revit.SmartBrowser.XMLDataClases;
using RalveDex.Utilities;
using RalveDex.Utilities.AppDomainUtils;
using Autodesk.Revit.DB;
using Ac.Mui;
#endregion

namespace RalveDex.Revit.SmartBrowser.ModifyManager
{
    public partial class SB_BidBrowser2 : BidBrowserModify2
    {
        #region Лототип Замена на параметр из общих
        /// <summary>
        /// Replaces a parameter with a shared one. All selected parameter rows must share one
        /// ParameterType; only the first of them is used to build the dialog input and is passed
        /// on.
        /// </summary>
        private void menuItemReplaceWithSharedParameter_Click(object sender, EventArgs e)
        {
            // Any exception here is swallowed with no message, so a failure looks like nothing
            // happened.
            try
            {
                // With an empty selection the handler does nothing and shows no message.
                var selectedRowParams = GetSelectedRowsParams();
                if (selectedRowParams.Count > 0)
                {
                    //проверяем, были выделены параметры одного и того же типа
                    var same = true;
                    // Checks each parameter against the whole list, so any single mismatch clears
                    // the flag. For example, types Text, Text, Number give false and lead to the
                    // information message.
                    selectedRowParams.ForEach(x =>
                    {
                        // The inner All scans the full list for every element, so the cost grows
                        // with the square of the selection size. The result is the same as
                        // comparing every item with the first.
                        if (!selectedRowParams.All(p => p.ParameterType == x.ParameterType))
                        {
                            // Once set to false the flag is never set back, so later matching
                            // elements cannot undo a mismatch.
                            same = false;
                        }
                    });

                    // Selections of mixed types go to the message box below, not to the dialog.
                    if (same)
                    {
                        // When no parameter info can be built (null), the dialog is never shown
                        // and no message explains why.
                        var parameterInfo = ParameterData.CreateParameterInfoFromParameterData(selectedRowParams[0]);
                        if (parameterInfo != null)
                        {
                            //отображаем диалоговое окно выбора параметра из ФОП
                            var form = new FormSharedParameterCreationSettings(_document, parameterInfo);

                            //стилизуем входящие параметры
                            form.Text = Localization.GetString("FormSharedParameterReplaceSettings");
                            // The creation dialog is reused. Its radio button texts are relabeled
                            // so the two options read as "new parameter" or "from an existing
                            // shared parameter file".
                            form.radioButtonDefault.Text = Localization.GetString("labelCreateNewParameter");
                            form.radioButtonSelectFile.Text = Localization.GetString("labelCreateFromExistingSharedFile");

                            //отображаем диалоговое окно
                            if (form.ShowDialog() == DialogResult.OK)
                            {
                                // Runs only on OK. form.Settings carries the user's choice
                                // together with the ReplaceWithShared action for the first
                                // selected parameter.
                                SetReplaceParamAction(selectedRowParams[0], ActionStatus.ReplaceWithShared, form.Settings);
                            }
                        }
                    }
                    else
                    {
                        //параметры разных типов
                        MessageBox.Show(Localization.GetString("messageSelectedRowsContainDifferentParameterTypes"),
                            ConfigAppDomain.GetComponentDisplayName(),
                            MessageBoxButtons.OK,
                            MessageBoxIcon.Information);
                    }
                }
            }
            catch { }
        }
        #endregion

        #region Перейменования

        /// <summary>
        /// Смена типа параметра и его группы
        /// </summary>
        private void menuItemChangeParameterTypeAndGroup_Click(object sender, EventArgs e)
        {
            // Errors in this handler are shown in a message box with the component's display name,
            // unlike the other handlers here, which ignore them.
            try
            {
                // These columns are used only to find the parameter that prefills the dialog. The
                // per-type lookup further down uses the first selected cell's column instead.
                var columns = GetSelectedColumns();

                ParameterData defaultParameterData = null;

                //перебираем выделенные ячейки
                foreach (DataGridViewCell cell in dataGridView.SelectedCells)
                {
                    // The row's FamilyTypeInfo is read from a hidden column. A value of another
                    // type, such as DBNull, makes the cast throw and ends in the error message
                    // box.
                    var typeInfo = (FamilyTypeInfo)cell.OwningRow.Cells[GlobalConstants.ColumnName_ZALTEZACurrentFamilyTypeInfo].Value;
                    // Only the first parameter found is kept. Once it is set, the remaining cells
                    // are still looped over but skipped.
                    if (defaultParameterData == null && typeInfo != null && typeInfo.typeParamsCurrent != null)
                    {
                        // ищем параметр с именем из выбранного столбца
                        foreach (var column in columns)
                        {
                            // A column can be matched through either the parameter name or its
                            // GUID string, because the grid column name may hold either.
                            defaultParameterData = typeInfo.typeParamsCurrent.Find(p => p.ParameterName == column.Name || p.ParameterNameGuid == column.Name);
                            if (defaultParameterData != null)
                            {
                                // Stops at the first selected column that resolves, so the order
                                // of GetSelectedColumns decides which parameter prefills the form.
                                break;
                            }
                        }
                    }
                }

                // If no selected cell resolves to a parameter, nothing is shown.
                if (defaultParameterData != null)
                {
                    //отображаем окно изменений, передавая его ссылку на метод обновления
                    var form = new FormAddParameter(_parameterNamesWithAllData, _document);
                    // Prefills the add-parameter form with the existing parameter so only its type
                    // (instance flag) and group need changing.
                    form.InitForParamerModification(defaultParameterData);

                    //устанавливаем название формы и стилизуем текст по умолчанию
                    form.Text = Localization.GetString("menuItemChangeParameterTypeAndGroup");

                    //отображаем форму настроек
                    if (form.ShowDialog() == DialogResult.OK && form.ParameterForCreation != null)
                    {
                        // Changes are applied only if the group or the instance flag differs from
                        // the prefilled parameter. If both are unchanged after OK, nothing is
                        // written or logged.
                        if (form.ParameterForCreation.ParameterGroup != defaultParameterData.ParameterGroup ||
                            form.ParameterForCreation.ParameterIsInstance != defaultParameterData.ParameterIsInstance)
                        {
                            // The name comes from the prefilled parameter and is used only in the
                            // log text "family -> parameter".
                            var parameterName = defaultParameterData.ParameterName;
                            //список для хранения обработанных моделей
                            var updatedFamilyNames = new List<string>();
                            //перебираем все выбранные ячейки
                            var paths = GetFamilyPathsFromSelectedCells();
                            // Becomes true after any family is updated. It gates both the log
                            // entry and the browser refresh.
                            var modified = false;
                            foreach (var familyPath in paths)
                            {
                                // Families are matched by exact, case-sensitive path equality.
                                // Only the first entry for a path is ever examined, because the
                                // loop below always breaks after one family.
                                var fams = UserFamilies.OFamily.Where(f => f.oPath.Equals(familyPath));
                                if (fams != null && fams.Count() > 0)
                                {
                                    // Both exits of this loop are breaks (the unchanged case and
                                    // the updated case), so at most one family per selected path
                                    // is processed.
                                    foreach (var family in fams)
                                    {
                                        //проверим была ли изменена эта модель
                                        var familyModified = false;
                                        // A family with null Types cannot be marked as modified
                                        // and ends the loop through the break below.
                                        if (family.Types != null)
                                        {
                                            // Every type of the family is checked, so a change in
                                            // any one of them marks the whole family as modified.
                                            foreach (var type in family.Types)
                                            {
                                                // Types with no parameter list are skipped.
                                                if (type.Parameters != null)
                                                {
                                                    // The parameter is looked up by the first selected
                                                    // cell's column, by name or GUID. With several
                                                    // columns selected, only that column's parameter is
                                                    // changed.
                                                    var existingParameterInType = type.Parameters.Find(p => p.ParameterName == dataGridView.SelectedCells[0].OwningColumn.Name || p.ParameterNameGuid == dataGridView.SelectedCells[0].OwningColumn.Name);
                                                    // Types that lack this parameter are left as they
                                                    // are.
                                                    if (existingParameterInType != null)
                                                    {
                                                        //проверим, отличался ли выбранный и существующий параметр
                                                        if (existingParameterInType.ParameterIsInstance != form.ParameterForCreation.ParameterIsInstance ||
                                                            existingParameterInType.BuiltInParamGroup != form.ParameterForCreation.BuiltInParamGroup)
                                                        {
                                                            // Copies the instance flag, the group and the
                                                            // built-in group from the form. The per-type check
                                                            // above compares BuiltInParamGroup, while the outer
                                                            // gate compares ParameterGroup.
                                                            existingParameterInType.ParameterIsInstance = form.ParameterForCreation.ParameterIsInstance;
                                                            existingParameterInType.ParameterGroup = form.ParameterForCreation.ParameterGroup;
                                                            existingParameterInType.BuiltInParamGroup = form.ParameterForCreation.BuiltInParamGroup;

                                                            //отмечаем параметр как измененный
                                                            if (existingParameterInType.parameterState == null)
                                                            {
                                                                // The state object is created on demand, so
                                                                // parameters that were never edited keep a null
                                                                // parameterState.
                                                                existingParameterInType.parameterState = new ParamInfoForModifyState();
                                                            }

                                                            // The modified flag marks the parameter as having a
                                                            // pending change.
                                                            existingParameterInType.parameterState.modified = true;

                                                            // Marks that at least one type of this family
                                                            // changed, so the family is logged and refreshed.
                                                            familyModified = true;
                                                        }
                                                    }
                                                }
                                            }
                                        }

                                        // If no type differed, the loop over families with this
                                        // path is left, and the family is neither logged nor
                                        // refreshed.
                                        if (!familyModified)
                                        {
                                            break;
                                        }

                                        //подготавливаем измененную модель
                                        if (!updatedFamilyNames.Contains(family.oFamilyName + " -> " + parameterName))
                                        {
                                            // Duplicate entries are skipped, so each "family ->
                                            // parameter" pair appears once in the description.
                                            updatedFamilyNames.Add(family.oFamilyName + " -> " + parameterName);
                                        }

                                        //обновляем записи в DataTable
                                        DataManager.UpdateDataTableEntries(ref _dataTable, family, _document, UserFamilies, ref _currentDataGridRows);

                                        // Set only after a family's data table rows were
                                        // refreshed.
                                        modified = true;
                                        // Ends processing for this path after the first family
                                        // that was updated.
                                        break;
                                    }
                                }
                            }

                            // When nothing actually changed, no log entry is made and
                            // ReininBrowserData is not called.
                            if (modified)
                            {
                                // The description is written to the object returned by
                                // DublicateXMLInformation, and that object is then handed to
                                // ReininBrowserData.
                                var clone = XMLInformation.DublicateXMLInformation(_xmlController.XmlInformation);

                                // Builds the family list for the message, one entry per line.
                                var modificationNames = string.Empty;
                                // Puts a newline after every item except the last. For example,
                                // ["A -> W", "B -> W"] becomes "A -> W\nB -> W".
                                for (int i = 0; i < updatedFamilyNames.Count; i++)
                                {
                                    // Tests for the last index so the joined text has no trailing
                                    // newline.
                                    if (i != updatedFamilyNames.Count - 1)
                                    {
                                        // Items before the last are followed by a newline.
                                        modificationNames += updatedFamilyNames[i] + "\n";
                                    }
                                    else
                                    {
                                        // The last item is added without a newline.
                                        modificationNames += updatedFamilyNames[i];
                                    }
                                }
                                //формируем описание изменения
                                var description = string.Format(
                                    Localization.GetString("messageModifiedParameters"),
                                    Functions.GetTimestampWithHoursAndMinutes(DateTime.Now, false),
                                    modificationNames);

                                //обнуляем старые данные в описании изменений
                                if (steps == 0)
                                {
                                    // When steps is 0 the earlier description is cleared before
                                    // appending. Otherwise descriptions pile up from one edit to
                                    // the next.
                                    clone.ModificationDescription = string.Empty;
                                }

                                // Always prefixed with two newlines, so even the first entry after
                                // a reset starts with a blank line.
                                clone.ModificationDescription += "\n\n" + description;

                                // Only the prefilled parameter is passed, even if more columns
                                // were selected.
                                var listParam = new List<ParameterData>() { defaultParameterData };
                                //обновляем браузер с записанными значениями
                                ReininBrowserData(listParam, clone, false, true, true);
                            }
                        }
                    }
                }
            }
            catch (Exception ee)
            {
                // Shows only the exception message, with no stack detail.
                MessageBox.Show(ee.Message, CurrentComponent.Component.DisplayName, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Marks the selected families for deletion by setting the DeleteFamily action on their
        /// status. The family files are not touched here.
        /// </summary>
        private void menuItemDeleteFamily_Click(object sender, EventArgs e)
        {
            // Exceptions outside the per-item try are swallowed silently.
            try
            {
                // An empty or null path list means nothing happens.
                var familiesForRemove = GetFamilyPathsFromSelectedCells();
                if (familiesForRemove != null && familiesForRemove.Count > 0)
                {
                    // Collects the file names of the families that were marked. It stays empty if
                    // no path matched a family.
                    var modificationNames = string.Empty;

                    // Uses the index so it can tell whether an item is the last one when joining
                    // the names.
                    for (int i = 0; i < familiesForRemove.Count; i++)
                    {
                        // Each path has its own try, so a failure on one path skips only that path
                        // and leaves it out of the log. The others are still processed.
                        try
                        {
                            // Matches are by exact path. Only the first family with that path is
                            // marked.
                            var fams = UserFamilies.OFamily.Where(f => f.oPath.Equals(familiesForRemove[i]));
                            // Paths with no matching family are skipped and are not named in the
                            // log.
                            if (fams != null && fams.Count() > 0)
                            {
                                // Other families with the same path keep their status.
                                var family = fams.First();

                                //если этот элемент еще не обрабатывался
                                if (family.FamilyStatus == null)
                                {
                                    // The status is created on demand. An existing status has its
                                    // action overwritten with DeleteFamily.
                                    family.FamilyStatus = new FamilyAndTypeInfo();
                                }

                                //моделируем статус Delete для доабвления ее в список удаления
                                family.FamilyStatus.action = ActionStatus.DeleteFamily;

                                //обновляем записи в DataTable
                                DataManager.UpdateDataTableEntries(ref _dataTable, family, _document, UserFamilies, ref _currentDataGridRows);

                                //если там не посление значение, добавим перевод на новую строку
                                if (i != familiesForRemove.Count - 1)
                                {
                                    // The log uses the file name without its extension. For
                                    // example, C:\lib\Door.rfa is logged as Door.
                                    modificationNames += Path.GetFileNameWithoutExtension(familiesForRemove[i]) + "\n";
                                }
                                else
                                {
                                    // No newline follows the last index. If the last path yields
                                    // no family, the text keeps the newline added after the
                                    // previous name.
                                    modificationNames += Path.GetFileNameWithoutExtension(familiesForRemove[i]);
                                }
                            }
                        }
                        catch { }
                    }

                    // If no path matched a family, no log entry is made and the browser is not
                    // refreshed.
                    if (!string.IsNullOrEmpty(modificationNames))
                    {
                        // The same clone, describe, reset-when-steps-is-0 and refresh sequence as
                        // in the other edit handlers.
                        var clone = XMLInformation.DublicateXMLInformation(_xmlController.XmlInformation);

                        //формируем описание изменения
                        var description = string.Format(
                            Localization.GetString("messageDeletedFamily"),
                            Functions.GetTimestampWithHoursAndMinutes(DateTime.Now, false),
                            modificationNames);

                        //обнуляем старые данные в описании изменений
                        if (steps == 0)
                        {
                            // Clears earlier text only when steps is 0.
                            clone.ModificationDescription = string.Empty;
                        }

                        // A new entry is always prefixed with a blank line.
                        clone.ModificationDescription += "\n\n" + description;

                        //обновляем браузер
                        ReininBrowserData(null, clone, false, true, true);
                    }
                }
            }
            catch { }
        }
        #endregion

        /// <summary>
        /// Происходит в случае выбора параметра. Открывается диалоговое окно выбора имени подкатегории
        /// </summary>
        private void menuItemAddSubCategories_Click(object sender, EventArgs e)
        {
            // Every failure in this handler is swallowed, including the form construction.
            try
            {
                //1. получаем все информацию о типах
                var typeInfos = GetFamilyTypeInfos();
                // With no selected type info, nothing happens.
                if (!CollectionUtils.IsNullOrEmptyIList(typeInfos))
                {
                    //2. все элементы из одной категории?
                    if (typeInfos.All(x => x.CategoryId == typeInfos[0].CategoryId))
                    {
                        //3. категория подкатегорий
                        var bic = (BuiltInCategory)typeInfos[0].CategoryId;
                        // The category id is cast straight to BuiltInCategory. INVALID, or a
                        // mixed-category selection checked above, ends the handler with no
                        // message.
                        if (bic != BuiltInCategory.INVALID)
                        {
                            //4. создаем форму
                            var form = new SubCategoryDataForm(base.UiApp, bic);
                            // Makes the form return only the rows the user selected, so
                            // SelectedRowsInformation holds just the chosen subcategories.
                            form.ReturnOnlySelectedRows = true;

                            //5. отображаем форму с результатом
                            if (form.ShowDialog() == DialogResult.OK)
                            {
                                //5. если найдены НОВЫЕ подкатегории, применим изменения
                                if (!CollectionUtils.IsNullOrEmptyIList(form.SelectedRowsInformation))
                                {
                                    //6. получение объектов для обработки
                                    var families = UserFamilies.OFamily.FindAll(f => typeInfos.Any(t => t.filePath == f.oPath));
                                    // Families are matched when any selected type's filePath
                                    // equals the family path. A family with several selected types
                                    // is therefore handled once.
                                    if (!CollectionUtils.IsNullOrEmptyIList(families))
                                    {
                                        //7. подготовка путей для журнала
                                        var clone = XMLInformation.DublicateXMLInformation(_xmlController.XmlInformation);

                                        // The family names and subcategory names are joined with
                                        // ", " in the description. For example, families Door and
                                        // Window with subcategory Frame log "Door, Window" and
                                        // "Frame".
                                        var familyNames = families.Select(x => x.oFamilyName).ToList();
                                        // SubCategoryName values are taken as they are, with no
                                        // removal of duplicates.
                                        var subcatNames = form.SelectedRowsInformation.Select(x => x.SubCategoryName).ToList();

                                        //формируем описание изменения
                                        var description = string.Format(
                                            Localization.GetString("messageAddSubcategoriesFor"),
                                            Functions.GetTimestampWithHoursAndMinutes(DateTime.Now, false),
                                            String.Join(", ", familyNames),
                                            String.Join(", ", subcatNames));

                                        //обнуляем старые данные в описании изменений
                                        if (steps == 0)
                                        {
                                            // Clears earlier text only when steps is 0.
                                            clone.ModificationDescription = string.Empty;
                                        }

                                        // The entry is appended with a leading blank line.
                                        clone.ModificationDescription += "\n\n" + description;

                                        //обрабатываем выбранные элементы
                                        foreach (var family in families)
                                        {
                                            // Replaces any subcategories already staged for this
                                            // family instead of merging with them.
                                            family.SubCategoriesForCreation = new SubcategoryCollection();
                                            // Starts with a new empty list before adding the
                                            // chosen rows.
                                            family.SubCategoriesForCreation.Subcategories = new List<SubcategoryInfo>();
                                            // Every family receives the same selected rows from
                                            // the form.
                                            family.SubCategoriesForCreation.Subcategories.AddRange(form.SelectedRowsInformation);

                                            //отображаем записи в DataTable
                                            DataManager.UpdateDataTableEntries(ref _dataTable, family, _document, UserFamilies, ref _currentDataGridRows);
                                        }

                                        //8. обновляем браузер
                                        ReininBrowserData(null, clone, false, true, true);
                                    }
                                }
                            }

                            //10. удаление формы
                            form.Dispose();
                        }
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// Обработка события "скопировать параметр из выделенной ячейки в выбранный из списка"
        /// </summary>
        private void menuItemCopyValue_Click(object sender, EventArgs e)
        {
            // Copies, in each selected row, the value from the first selected column into one
            // target column that the user picks. Any failure, such as an empty selection making
            // columns[0] throw, is swallowed.
            try
            {
                //1. получим выбранный столбец из первой выделенной ячейки
                var columns = GetSelectedColumns();
                // Each row supplies its own source value. The value is not taken from the first
                // selected cell alone.
                var rows = GetSelectedRows();
                //2. получим значение параметра из первой выделенной ячейки
                var firstSelectedCellValueColumn = columns[0].Name;

                //3. коллекция с параметрами, которые можно изменить
                var paramNamesAvailible = new List<DataGridViewColumn>();

                /*4.* проверим, если столбец доступный для изменения (не набор инстанс или типов), 
                 * то добавим его в список параметров для отображения */
                foreach (DataGridViewColumn c in dataGridView.Columns)
                {
                    // Offers only visible columns that are not group fields. The source column
                    // itself can appear in the list.
                    if (c.Visible && !GroupFields.Contains(c.Name))
                    {
                        // A string source column allows every eligible column as a target. Any
                        // other type allows only columns of the same ValueType. For example, an
                        // int source column offers only int columns.
                        if (columns[0].ValueType == typeof(string) || c.ValueType == columns[0].ValueType)
                        {
                            // These columns become the names in the picker list.
                            paramNamesAvailible.Add(c);
                        }
                    }
                }

                // With no eligible target column, no dialog is shown.
                if (paramNamesAvailible.Count > 0)
                {
                    //5. заполним  таблицу доступными для изменения ячейками
                    DataTable table = new DataTable();
                    // A single string column holds the candidate names. Its name is also used
                    // later to read the chosen row.
                    table.Columns.Add(GlobalConstants.ColumnName_ParametrName, typeof(string));
                    foreach (DataGridViewColumn c in paramNamesAvailible)
                    {
                        // Adds one row per candidate column name.
                        table.Rows.Add(new object[] { c.Name });
                    }

                    //отсортируем по имени параметра
                    table.DefaultView.Sort = GlobalConstants.ColumnName_ParametrName;

                    //6. отображаем имена найденных параметров

                    //get captions
                    string caption = Localization.GetString("globalCaptionSelectWhereToCopy");

                    // The picker shows one visible column, 300 wide, with the default view sorted
                    // by name.
                    FormShowData form = new FormShowData(
                        table.DefaultView, // headerTable
                        caption, // caption
                        DataGridViewSelectionMode.FullRowSelect, // selectionMode
                        new bool[] { true }, // columnVisiblity
                        new int[] { 300 }, // columnWidth
                        new string[] { Localization.GetString("globalCaptionParameterName") }, // columnNames
                        0 // gridHeight - autoSize
                    );
                    // A double-click handler from another class is attached to the picker.
                    form.ShowDataCellDoubleClick += RalveDex.Revit.Extentions.Common.Controls.SortMarkClasses.InstaceTextParametersGetter.FormShowData_CellDoubleClick;
                    // Single selection limits the picker to one target, though the loop below
                    // still walks SelectedRows.
                    form.dataGrid.MultiSelect = false;
                    // Cancelling the picker leaves the grid unchanged.
                    if (form.ShowDialog() == DialogResult.OK)
                    {
                        //7. обработаем ячейки с того же столбца выделеных ячеек
                        DataGridViewSelectedRowCollection selectedRowsToAdd = form.dataGrid.SelectedRows;
                        // Walks the rows chosen in the main grid.
                        foreach (DataGridViewRow row in rows)
                        {
                            //8. заполним ячейки
                            foreach (DataGridViewRow selectedRow in selectedRowsToAdd)
                            {
                                //проверка на КЭШИРОВАНИЕ ПАРАМЕТРА
                                if (!row.Cells[selectedRow.Cells[GlobalConstants.ColumnName_ParametrName].Value.ToString()].ReadOnly &&
                                    row.Cells[selectedRow.Cells[GlobalConstants.ColumnName_ParametrName].Value.ToString()].Style.BackColor != GlobalConstants.Color_noParameter &&
                                    row.Cells[selectedRow.Cells[GlobalConstants.ColumnName_ParametrName].Value.ToString()].Style.BackColor != GlobalConstants.Color_missingParameter)
                                {
                                    // A target cell is skipped if it is read-only or colored as a
                                    // missing parameter or no parameter. A DBNull source value is
                                    // also skipped, so empty values never overwrite the target.
                                    if (!(row.Cells[firstSelectedCellValueColumn].Value is System.DBNull))
                                    {
                                        //записываем результат
                                        try
                                        {
                                            // A failed assignment, such as a value the target
                                            // column cannot take, is ignored for that cell only.
                                            row.Cells[selectedRow.Cells[GlobalConstants.ColumnName_ParametrName].Value.ToString()].Value = row.Cells[firstSelectedCellValueColumn].Value;
                                        }
                                        catch
                                        {
                                            //ignore...
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch
            { }
        }

        #region Лоболтип Добавление нового типоразмера
        /// <summary>
        /// Добавление нового типоразмера. Работает только для не табличных семейств (т.е. с одним типом)
        /// </summary>
        private void menuItemAddNewType_Click(object sender, EventArgs e)
        {
            // Any failure in this handler is swallowed with no message.
            try
            {
                // The input dialog is created first and reused for every retry below.
                FormGetValue value = new FormGetValue(Localization.GetString("menuItemAddNewType"), typeof(string));
                //1. Получим все, что связано с типоразмером
                var typeInfo = (FamilyTypeInfo)dataGridView.SelectedCells[0].OwningRow.Cells[GlobalConstants.ColumnName_ZALTEZACurrentFamilyTypeInfo].Value;
                //2. Найдем что-тоже связанное с семейство
                var fams = UserFamilies.OFamily.Where(f => f.oPath.Equals(dataGridView.SelectedCells[0].OwningRow.Cells[GlobalConstants.ColumnName_FullPath].Value.ToString()));

                // The type info and the family come from the first selected cell's row, the family
                // being matched by the FullPath column. If either is missing, nothing happens.
                if (typeInfo != null && fams != null && fams.Count() > 0)
                {
                    // If several families share the path, only the first gets the new type.
                    var family = fams.First();
                    // Finds the smallest suffix i such that "typeName i" is not already a type
                    // name in this family. For example, with "Door 1" and "Door 2" present, i
                    // becomes 3.
                    int i = 1;
                    bool cycleNotFinished = true;
                    //3. Цикл для проверки уникальности нового имени
                    while (cycleNotFinished)
                    {
                        // The candidate name is the current type name plus a space and the
                        // counter.
                        var newTypeName = typeInfo.typeName + " " + i.ToString();
                        // Reset for each candidate and cleared when the name is already used.
                        bool IHaveFounderAPlace = true;

                        //ищем в загруженном файле ХМЛ
                        foreach (var t in family.Types)
                        {
                            // Comparison is exact and case-sensitive. A name that differs only in
                            // case counts as free.
                            if (t.TypeName.Equals(newTypeName))
                            {
                                // The name is taken, so the counter is increased and tried again.
                                IHaveFounderAPlace = false;
                                break;
                            }
                        }

                        // The first unused suffix ends the search.
                        if (IHaveFounderAPlace)
                        {
                            //условие выполнения цикла
                            cycleNotFinished = false;
                        }
                        else
                        {
                            // Moves on to the next suffix.
                            i++;
                        }
                    }
                    // The dialog is shown again only after an invalid name, through continue. A
                    // cancelled dialog, a duplicate name or a successful add all leave the loop
                    // through the break below.
                    do
                    {
                        //4. Значение по умолчанию
                        value.TexBoxValue.Text = typeInfo.typeName + " " + i.ToString();
                        //5. Отображение диалогового окна ввода
                        value.ShowDialog();

                        // Cancelling skips straight to the break, so nothing changes.
                        if (value.DialogResult == DialogResult.OK)
                        {
                            //6. Проверка корректности имени
                            if (FamilySymbolUtilities.CheckForValidName(value.TexBoxValue.Text.Trim(), true, Localization.GetString("messageEmptyName"), Localization.GetString("messageValidSymbols")))
                            {
                                //7. Имя не должно совпадать сразу во всех моделях, а только внутри!
                                var itemWithSameName = false;

                                //ищем в загруженном файле ХМЛ
                                foreach (var t in family.Types)
                                {
                                    // The duplicate check is limited to this family and uses the
                                    // trimmed input. A duplicate shows a message and ends without
                                    // asking again.
                                    if (t.TypeName.Equals(value.TexBoxValue.Text.Trim()))
                                    {
                                        //если нашлись типоразмеры с тем же именем
                                        MessageBox.Show(string.Format(Localization.GetString("messageTypeNameExists"), family.oFamilyName, t.TypeName),
                                            CurrentComponent.Component.DisplayName, MessageBoxButtons.OK, MessageBoxIcon.Information);
                                        // Blocks the add after the duplicate message.
                                        itemWithSameName = true;
                                        // One match is enough to stop searching.
                                        break;
                                    }
                                }

                                // Only a unique name goes on to be logged and added.
                                if (!itemWithSameName)
                                {
                                    //8. Клонируем модифицированный прежде XML
                                    var clone = XMLInformation.DublicateXMLInformation(_xmlController.XmlInformation);

                                    //9. Подробности модификации для одной модели
                                    var familyNameWithNewTypeName = family.oFamilyName + " -> " + value.TexBoxValue.Text.Trim();

                                    // The log line reads "family -> new type name" with a
                                    // timestamp.
                                    var description = string.Format(
                                        Localization.GetString("messageAddedTypes"),
                                        Functions.GetTimestampWithHoursAndMinutes(DateTime.Now, false),
                                        familyNameWithNewTypeName);

                                    //10. Обнуляем старые данные в описании изменений
                                    if (steps == 0)
                                    {
                                        // Clears earlier text only when steps is 0.
                                        clone.ModificationDescription = string.Empty;
                                    }

                                    // The entry is appended with a leading blank line.
                                    clone.ModificationDescription += "\n\n" + description;

                                    //11. Создаем новый объект
                                    var type = new oType();
                                    //12. Запись данных в новый объект
                                    type.TypeName = value.TexBoxValue.Text.Trim();
                                    // Gives the new type a status with the AddType action so it is
                                    // staged as an addition.
                                    type.TypeStatus = new FamilyAndTypeInfo();
                                    // The action marks the type as one to be added.
                                    type.TypeStatus.action = ActionStatus.AddType;

                                    //13. Добавление параметров
                                    if (family.Types[0].Parameters != null && family.Types[0].Parameters.Count > 0)
                                    {
                                        // Copies the first type's parameters through an XML
                                        // serialize and deserialize round trip. This gives the new
                                        // type its own ParameterData objects, so later edits do
                                        // not change the first type.
                                        foreach (var p in family.Types[0].Parameters)
                                        {
                                            // Each parameter is serialized on its own.
                                            var serialized = Serializer.SerializeXml(p);
                                            // A parameter that serializes to an empty string is
                                            // skipped.
                                            if (!String.IsNullOrEmpty(serialized))
                                            {
                                                // The deserialized copy is cast back to
                                                // ParameterData.
                                                var p2 = (ParameterData)RalveDex.Utilities.SerializationUtils.Serializer.DeserializeXml(serialized, typeof(ParameterData));
                                                // A failed deserialization (null) is skipped.
                                                if (p2 != null)
                                                {
                                                    // The list is created on demand. If the first type
                                                    // has no parameters, the new type's Parameters stays
                                                    // null.
                                                    if (type.Parameters == null)
                                                    {
                                                        // The list is created only when the first copy is
                                                        // added.
                                                        type.Parameters = new List<ParameterData>();
                                                    }
                                                    // Copies are added in the same order as the first
                                                    // type's parameters.
                                                    type.Parameters.Add(p2);
                                                }
                                            }
                                        }
                                    }
                                    //14. Добавление нового типоразмера в программный XML
                                    family.Types.Add(type);

                                    //15. Обновляем записи в DataTable
                                    DataManager.UpdateDataTableEntries(ref _dataTable, family, _document, UserFamilies, ref _currentDataGridRows);

                                    //16. Передача нового документа браузеру
                                    ReininBrowserData(null, clone, false, true, true);
                                }
                            }
                            else
                            {
                                // Goes back to the loop condition, which is always true, and shows
                                // the dialog again with the suggested name restored.
                                continue;
                            }
                        }
                        // Every path that does not continue ends here: after a cancel, a duplicate
                        // name or a completed add.
                        break;
                    } while (true);
                }
            }
            catch { }
        }
        #endregion
    }
}
