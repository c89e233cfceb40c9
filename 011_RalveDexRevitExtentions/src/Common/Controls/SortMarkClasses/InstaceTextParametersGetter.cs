using System.Windows.Forms;

namespace RalveDex.Revit.Extentions.Common.Controls.SortMarkClasses
{
    public static class InstaceTextParametersGetter
    {
        /// <summary>A double-click on a row chooses it: the form closes with OK.</summary>
        public static void FormShowData_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            if (e.RowIndex < 0 || !(sender is DataGridView grid)) return;
            var form = grid.FindForm();
            form.DialogResult = DialogResult.OK;
        }
    }
}
