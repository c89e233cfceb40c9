/*
 * Writes a DataTable, header row first, to a semicolon-separated UTF-8 CSV file the user chooses
 * in a save dialog.
 */
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;

namespace RalveDex.Revit.Extentions.Export
{
    public static class Excel
    {
        /// <summary>Writes the table, with a header row, to the spreadsheet file (CSV) the user names.</summary>
        public static void ExportToExcel(DataTable table)
        {
            using (var dialog = new SaveFileDialog { Filter = "CSV|*.csv", FileName = (table.TableName ?? "") + ".csv" })
            {
                if (dialog.ShowDialog() != DialogResult.OK) return;
                // Each cell is quoted with inner quotes doubled, and null becomes empty. For
                // example, He said "hi" is written as "He said ""hi""".
                string Cell(object v) => "\"" + (v?.ToString() ?? "").Replace("\"", "\"\"") + "\"";
                var lines = new[] { string.Join(";", table.Columns.Cast<DataColumn>().Select(c => Cell(c.ColumnName))) }
                    .Concat(table.Rows.Cast<DataRow>().Select(r => string.Join(";", r.ItemArray.Select(Cell))));
                File.WriteAllLines(dialog.FileName, lines, Encoding.UTF8);
            }
        }
    }
}
