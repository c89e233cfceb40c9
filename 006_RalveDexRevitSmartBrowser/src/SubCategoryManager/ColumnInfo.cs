/*
 * Holds two public flags for a column, read-only and hidden, set either through the two-argument
 * constructor or directly on the fields.
 */
namespace RalveDex.Revit.SmartBrowser.SubCategoryManager
{
    public class ColumnInfo
    {
        public bool ReadOnly;
        public bool Hidden;

        public ColumnInfo()
        {

        }

        public ColumnInfo(bool readOnly, bool hidden)
        {
            this.ReadOnly = readOnly;
            this.Hidden = hidden;
        }

    }
}
