/*
 * Loads a comma-separated text file of sub-category settings, checks its header, and keeps each
 * data line as a FamilyDataRow, both in file order and keyed by the raw line text. The constructor
 * runs ReadFile at once and stores the outcome in goodFormat; every rejection is reported in a
 * message box rather than thrown. ToDataTable turns the rows into a DataTable for grid binding,
 * adding a bool column for the selected field and a fresh guid per row. SaveToFile writes such a
 * table back under the original header line and drops the guid column. columns and firstLine are
 * set only during reading, so goodFormat should be checked before the other members are used.
 */
using Autodesk.Revit.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.Data;
using RalveDex.Revit.NetworkLicense;
using System.Windows.Forms;
using RalveDex.Utilities.AppDomainUtils;


namespace RalveDex.Revit.SmartBrowser.SubCategoryManager
{
    public class SubCategoryData
    {
        /// <summary>
        /// Maps each column name to its position in the header; the same dictionary is handed to
        /// every FamilyDataRow built from a data line.
        /// </summary>
        private Dictionary<string, int> parameterIndex;
        /// <summary>
        /// Keyed by the full text of a data line, so two identical lines give the same key and only
        /// the first one is kept.
        /// </summary>
        private Dictionary<string, FamilyDataRow> rowIndex;
        private List<FamilyDataRow> rows;
        private List<string> columns;
        /// <summary>
        /// Header line kept verbatim so SaveToFile can write it back unchanged.
        /// </summary>
        private string firstLine;
        /// <summary>
        /// True only when ReadFile reached its final return.
        /// </summary>
        public bool goodFormat;
        private UIApplication uiApp;

        public SubCategoryData(UIApplication uiApp, string txtFileName)
        {
            this.uiApp = uiApp;
            // Reading happens inside the constructor, so a rejected file still yields an object,
            // with goodFormat set to false.
            goodFormat = ReadFile(txtFileName);

        }

        /// <summary>
        /// Returns an array of column names for this file.
        /// </summary>
        public string[] Columns
        {
            // Builds a new array copy on each access; columns is null if the header was rejected
            // before the seven-field check passed.
            get { return columns.ToArray(); }
        }

        /// <summary>
        /// Returns an array of data rows.
        /// </summary>
        public FamilyDataRow[] Rows
        {
            get { return rows.ToArray(); }
        }

        /// <summary>
        /// Return the data row associated with this unique data line.
        /// </summary>
        public FamilyDataRow this[string key]
        {
            // The key is an entire original data line, not a column value; an unknown key throws
            // KeyNotFoundException.
            get { return (FamilyDataRow)rowIndex[key]; }
        }

        /// <summary>
        /// Read a text file and split up it's data into columns.
        /// If the file structure is wrong, return false.
        /// </summary>
        private bool ReadFile(string fileName)
        {
            parameterIndex = new Dictionary<string, int>();
            rowIndex = new Dictionary<string, FamilyDataRow>();
            rows = new List<FamilyDataRow>(100);
            // The file is read with the system default code page.
            using (StreamReader sr = new StreamReader(fileName, Encoding.Default))
            {
                firstLine = sr.ReadLine();
                // An empty file has no header and is rejected.
                if (firstLine == null)
                {
                    MessageBox.Show(string.Format(Ac.Mui.Localization.GetString("messageNotSameType"), fileName),
                        CurrentPackage.Package.DisplayName, MessageBoxButtons.OK, MessageBoxIcon.Information);
                    return false;
                }

                string[] names = firstLine.Split(',');

                // The header must have exactly seven comma-separated fields.
                if (names.Length != 7)
                {
                    MessageBox.Show(
                        string.Format(Ac.Mui.Localization.GetString("messageWrongFileStructure"), fileName),
                        CurrentPackage.Package.DisplayName, MessageBoxButtons.OK, MessageBoxIcon.Information);
                    return false;
                }


                columns = new List<string>(names.Length);
                bool canWork = true;
                for (int i = 0; i < names.Length; i++)
                {

                    // Each pass overwrites canWork, so after the loop it reflects only whether the
                    // last header field contains "##".
                    if (names[i].IndexOf("##") >= 0)
                    {
                        canWork = true;
                    }
                    else
                    {
                        canWork = false;
                    }
                }

                // Each of the six constants must appear somewhere in the header line as a
                // substring; their position does not matter.
                if (!firstLine.Contains(GlobalConstants.txtLineColor) ||
                   !firstLine.Contains(GlobalConstants.txtLineWeight) ||
                   !firstLine.Contains(GlobalConstants.txtMaterial) ||
                   !firstLine.Contains(GlobalConstants.txtSelected) ||
                   !firstLine.Contains(GlobalConstants.txtSubCategoryName) ||
                   !firstLine.Contains(GlobalConstants.txtLineWeightForCut))
                canWork = false;
                if (!canWork)
                {
                    MessageBox.Show(
                        string.Format(Ac.Mui.Localization.GetString("messageNotSameType"), fileName),
                        CurrentPackage.Package.DisplayName, MessageBoxButtons.OK, MessageBoxIcon.Information);
                    return false;
                }

                for (int i = 0; i < names.Length; i++)
                {
                    // The column name is the text before the first "##"; a field without "##" is
                    // used whole.
                    string[] parts = names[i].Split(new string[] { "##" }, StringSplitOptions.None);
                    // The first column is always named with the category-name constant, whatever
                    // the header says.
                    if (i == 0)
                        parts[0] = GlobalConstants.txtCategoryName;
                    // Two header fields that give the same name reject the whole file.
                    if (!parameterIndex.ContainsKey(parts[0]))
                    {
                        parameterIndex.Add(parts[0], i);
                    }
                    else
                    {
                        MessageBox.Show(
                            string.Format(Ac.Mui.Localization.GetString("messageDataFileContainsDublicatedNames"), parts[0]),
                            ConfigAppDomain.GetComponentDisplayName(), MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        return false;
                    }
                    columns.Add(parts[0]);
                }
                // An extra "guid" column is added, so columns ends with eight entries while data
                // lines carry seven values.
                columns.Add("guid");

                string line;

                while ((line = sr.ReadLine()) != null)
                {
                    // An exception thrown while building or storing a row, such as a duplicate
                    // line key, skips only that line.
                    try
                    {
                        string[] tokens = line.Split(',');
                        // Example: "a,b,c,d,e,f,g" gives 7 tokens and 7 + 1 = 8 matches; a blank
                        // line gives 1 token and rejects the whole file.
                        if (tokens.Count() + 1 != columns.Count)
                        {
                            MessageBox.Show(
                                string.Format(Ac.Mui.Localization.GetString("messageWrongFileStructure"), fileName),
                               CurrentPackage.Package.DisplayName, MessageBoxButtons.OK, MessageBoxIcon.Information);
                            return false;
                        }

                        FamilyDataRow pd = new FamilyDataRow(tokens, parameterIndex);
                        rowIndex.Add(line, pd);
                        rows.Add(pd);

                    }
                    catch
                    {

                    }
                }

            }
            // Reached only when the header passed and no data line had the wrong field count.
            return true;
        }




        /// <summary>
        /// Writes the stored header, then one line per table row with values joined by commas in
        /// table column order. Values are written as they are, without quoting, so a value
        /// containing a comma turns into an extra field when the file is read again.
        /// </summary>
        public void SaveToFile(DataTable dataTable, string fileName)
        {
            StreamWriter sw = null;
            try
            {
                // The false argument overwrites any existing file; output is UTF-8.
                using (sw = new StreamWriter(fileName, false, System.Text.Encoding.UTF8))
                {
                    sw.WriteLine(firstLine);
                    foreach (DataRow dtr in dataTable.Rows)
                    {
                        string tempString = "";
                        foreach (DataColumn column in dataTable.Columns)
                        {
                            // The guid column is matched case-insensitively and never written.
                            if (!column.ColumnName.ToLower().Equals("guid"))
                            {
                                // Puts a comma before every value except the first one.
                                if (tempString != "")
                                    tempString += ",";
                                // Booleans are written as 1 or 0, and a DBNull boolean is written
                                // as 0, matching what GetAsBool reads back.
                                if (column.DataType.Equals(typeof(bool)))
                                {
                                    if (dtr[column] != DBNull.Value)
                                    {
                                        if ((bool)dtr[column])
                                        {
                                            tempString += "1";
                                        }
                                        else
                                        {
                                            tempString += "0";
                                        }
                                    }
                                    else
                                    {
                                        tempString += "0";
                                    }
                                }
                                else
                                {
                                    // DBNull in a non-boolean column becomes an empty string.
                                    tempString += dtr[column].ToString();
                                }
                            }
                        }
                        sw.WriteLine(tempString);
                    }
                }
            }
            catch (UnauthorizedAccessException ex)
            {
                if (sw != null)
                    sw.Close();
                MessageBox.Show(
                      ex.Message,
                      ConfigAppDomain.GetComponentDisplayName(), MessageBoxButtons.OK, MessageBoxIcon.Stop);
            }
        }

        /// <summary>
        /// Convert a FamilyDataRow class structure into a Datatable.
        /// This can be bound to a DataGrid.
        /// </summary>
        public DataTable ToDataTable()
        {
            // Every column is typed string except the selected column, which is typed bool and
            // matched case-insensitively.
            DataTable dataTable = new DataTable();
            foreach (string col in columns)
            {
                if (col.ToLower().Equals(GlobalConstants.txtSelected.ToLower()))
                {
                    dataTable.Columns.Add(col, typeof(bool));
                }
                else
                {
                    dataTable.Columns.Add(col);
                }
            }
            foreach (FamilyDataRow pd in rows)
            {
                // A row that throws while being filled is left out of the table.
                try
                {
                    DataRow dr = dataTable.NewRow();
                    foreach (string col in columns)
                    {
                        if (col.ToLower().Equals(GlobalConstants.txtSelected.ToLower()))
                        {
                            dr[col] = GetAsBool(pd[col]);
                        }
                        else if (col.ToLower().Equals("guid"))
                        {
                            // A new guid is made on every call, so the guid of a row differs
                            // between two tables built from the same data.
                            dr[col] = Guid.NewGuid();
                        }
                        else
                            dr[col] = pd[col];
                    }
                    dataTable.Rows.Add(dr);
                }
                catch
                {
                }
            }
            return dataTable;
        }

        /// <summary>
        /// Maps "1" to true and every other text to false; for example "true" gives false. A null
        /// value throws.
        /// </summary>
        public bool GetAsBool(string value)
        {
            if (value.ToLower().Equals("0"))
                return false;
            if (value.ToLower().Equals("1"))
                return true;
            return false;
        }
    }
}
