using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.DB;

namespace RalveDex.Utilities
{
    public static partial class CollectionUtils
    {
        public static bool IsEmpty(ICollection collection) => collection == null || collection.Count == 0;
    }

    public static partial class RegionUtils
    {
        /// <summary>The two-letter language of the current UI culture, as the language is set by.</summary>
        public static string GetCurrentCultureInfoTwoLettersForLanguageSet() => CultureInfo.CurrentUICulture.TwoLetterISOLanguageName;
    }

    /// <summary>Rows of a data grid view.</summary>
    public static partial class DgvUtils
    {
        public static IEnumerable<DataGridViewRow> GetDataGridViewRows(DataGridView grid) => grid.Rows.Cast<DataGridViewRow>();

        /// <summary>The rows of the selected cells, each once, in selection order.</summary>
        public static List<DataGridViewRow> GetSelectedRows(DataGridView grid) =>
            grid.SelectedCells.Cast<DataGridViewCell>().Select(c => c.OwningRow).Distinct().ToList();
    }

    /// <summary>Positions of separators in a menu.</summary>
    public static partial class GuiControlUtils
    {
        public static int GetFirstMenuSeparatorIndex(this ToolStripItemCollection items) =>
            items.Cast<ToolStripItem>().ToList().FindIndex(i => i is ToolStripSeparator);

        public static int GetLastMenuSeparatorIndex(this ToolStripItemCollection items) =>
            items.Cast<ToolStripItem>().ToList().FindLastIndex(i => i is ToolStripSeparator);
    }

    public static partial class FileNameUtils
    {
        /// <summary>A non-empty name without characters a file name cannot hold.</summary>
        public static bool IsFileNameValid(string name) =>
            !string.IsNullOrWhiteSpace(name) && name.IndexOfAny(Path.GetInvalidFileNameChars().Concat(new[] { '\\', '/', ':', '*', '?', '"', '<', '>', '|' }).ToArray()) < 0;
    }

    public static partial class DataExtensions
    {
        /// <summary>The cell of the named column, the name matched with or without case.</summary>
        public static DataGridViewCell Cell(this DataGridViewCellCollection cells, string columnName, bool ignoreCase) =>
            cells.Cast<DataGridViewCell>().First(c => string.Equals(c.OwningColumn.Name, columnName, ignoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal));

        /// <summary>False for a missing column, DBNull or a value that is not a bool.</summary>
        public static bool GetValueBool(this DataRow row, string column) =>
            row.Table.Columns.Contains(column) && row[column] is bool value && value;
    }
}

namespace RalveDex.Revit.UnitUtilities
{
    public static partial class MyUnit
    {
        static double FeetPer(DisplayUnitType unit)
        {
            switch (unit)
            {
                case DisplayUnitType.DUT_METERS: return 0.3048;
                case DisplayUnitType.DUT_CENTIMETERS: return 30.48;
                case DisplayUnitType.DUT_MILLIMETERS: return 304.8;
                case DisplayUnitType.DUT_DECIMAL_INCHES: case DisplayUnitType.DUT_FRACTIONAL_INCHES: return 12;
                default: return 1;
            }
        }

        /// <summary>A value in the display unit as the host's internal feet (other units unchanged).</summary>
        public static double CovertToAPI(double value, DisplayUnitType displayUnitType) => value / FeetPer(displayUnitType);

        /// <summary>
        /// Text as the project shows a value (number, optionally with its unit symbol) as the host's
        /// internal value; hasConverted is false when the text is no number.
        /// </summary>
        public static double ConvertToApiFromVisibleStringValue(string text, Document document, UnitType unitType, ref bool hasConverted)
        {
            var number = (text ?? "").Trim().TrimEnd('\'', '"').Replace(" mm", "").Replace(" cm", "").Replace(" m", "").Trim();
            hasConverted = double.TryParse(number, NumberStyles.Float, CultureInfo.InvariantCulture, out var value);
            if (!hasConverted) return 0;
            return unitType == UnitType.UT_Length ? CovertToAPI(value, document.GetUnits().GetFormatOptions(unitType).DisplayUnits) : value;
        }

        /// <summary>An internal value as the number the project shows (its display unit, no symbol).</summary>
        public static string ConvertFromApiToVisibleStringValue(double apiValue, Document document, UnitType unitType) =>
            ConvertFromApiToVisibleStringValue(apiValue, document, unitType, out _, false, null);
    }
}

namespace RalveDex.Utilities.AppDomainUtils
{
    public static partial class ConfigAppDomain
    {
        /// <summary>As the three-value form, with the tool's help page and the name it shows.</summary>
        public static void InitAppDomain(string language, string productLi, string subProductLi, string helpUrl, string componentDisplayName)
        {
            InitAppDomain(language, productLi, subProductLi);
            SetValue("HelpUrl", helpUrl);
            SetComponentDisplayName(componentDisplayName);
        }
    }
}
