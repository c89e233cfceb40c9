using System.Collections.Generic;

namespace RalveDex.Revit.SmartBrowser.SubCategoryManager
{
    /// <summary>One data line of a subcategory file, its fields read by column name.</summary>
    public partial class FamilyDataRow
    {
        readonly string[] _values;
        readonly Dictionary<string, int> _index;

        public FamilyDataRow(string[] values, Dictionary<string, int> index)
        {
            _values = values;
            _index = index;
        }

        public string this[string column] => _values[_index[column]];
    }
}
