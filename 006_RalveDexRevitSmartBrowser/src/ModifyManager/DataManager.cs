using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Autodesk.Revit.DB;
using RalveDex.Revit.SmartBrowser.XMLDataClases;

namespace RalveDex.Revit.SmartBrowser.ModifyManager
{
    /// <summary>A row of the modifier: one type of a family, its current parameters and what was changed.</summary>
    public class FamilyTypeInfo
    {
        public string familyName;
        public string typeName;
        public string filePath;
        public int CategoryId = -1;
        /// <summary>The type's own parameter list, so edits reach the family.</summary>
        public List<ParameterData> typeParamsCurrent = new List<ParameterData>();
        public bool renamedFamily;
        public bool renamedType;
        public bool changeCategory;
        public bool createSubcategories;

        /// <summary>The parameter shown in the column of that name (by name or by name and GUID).</summary>
        public ParameterData this[string columnName] => typeParamsCurrent.Find(p => p.ParameterName == columnName || p.ParameterNameGuid == columnName);
    }

    /// <summary>How a family parameter is replaced by a shared one: a new definition or one from a shared parameter file.</summary>
    public class SharedParametersSettings
    {
        public bool FromExistingFile;
        public string SharedParameterFile;
        public string GroupName;
    }

    /// <summary>Subcategories to create in a family.</summary>
    public class SubcategoryCollection
    {
        public List<SubcategoryInfo> Subcategories = new List<SubcategoryInfo>();
    }

    /// <summary>A row of the subcategory file: category, subcategory and its graphics.</summary>
    public class SubcategoryInfo
    {
        public string CategoryName;
        public string SubCategoryName;
        public string LineWeight;
        public string LineWeightCut;
        public string LineColor;
        public string Material;
    }

    /// <summary>Builds the modifier's table: a row per type of each family (deleted ones left out), a column per parameter.</summary>
    public static class DataManager
    {
        static readonly string[] ObjectColumns = { GlobalConstants.ColumnName_ZALTEZAOriginalFamily, GlobalConstants.ColumnName_ZALTEZACurrentFamilyTypeInfo, GlobalConstants.ColumnName_AGAoType, GlobalConstants.ColumnName_ZALTEZAFamilyParameters };
        static readonly string[] TextColumns = { GlobalConstants.ColumnName_Category, GlobalConstants.ColumnName_FamilyName, GlobalConstants.ColumnName_TypeName, GlobalConstants.ColumnName_GUID, GlobalConstants.ColumnName_FullPath, GlobalConstants.ColumnName_PngPath, GlobalConstants.ColumnName_DwfxPath };

        /// <summary>The table of the families; originals (by path and type) are kept in the hidden original column.</summary>
        public static DataTable BuildDataTableWithoutWorker(Families families, Dictionary<string, List<ParameterData>> parametersByName, Document document, Dictionary<string, Dictionary<string, List<ParameterData>>> originals)
        {
            var table = new DataTable("Families");
            foreach (var name in TextColumns) table.Columns.Add(name, typeof(string));
            foreach (var name in ObjectColumns) table.Columns.Add(name, typeof(object));
            foreach (var name in parametersByName?.Keys ?? Enumerable.Empty<string>())
                if (!table.Columns.Contains(name)) table.Columns.Add(name, typeof(string));
            table.ExtendedProperties["originals"] = originals;
            var rows = new HashSet<string>();
            foreach (var family in families.OFamily ?? new List<oFamily>()) AddRows(table, family, rows);
            return table;
        }

        /// <summary>Replaces the rows of the family by rows of its current types; their keys are added to the rows kept shown.</summary>
        public static void UpdateDataTableEntries(ref DataTable table, oFamily family, Document document, Families families, ref HashSet<string> shownRows)
        {
            foreach (var row in table.Rows.Cast<DataRow>().Where(r => r.RowState != DataRowState.Deleted && r[GlobalConstants.ColumnName_FullPath] as string == family.oPath).ToList())
                table.Rows.Remove(row);
            AddRows(table, family, shownRows ?? new HashSet<string>());
        }

        /// <summary>How the host stores values of a parameter type.</summary>
        internal static StorageType StorageTypeOf(ParameterType type) =>
            type == ParameterType.Text || type == ParameterType.URL ? StorageType.String
            : type == ParameterType.Integer || type == ParameterType.YesNo ? StorageType.Integer
            : type == ParameterType.Material || type == ParameterType.FamilyType ? StorageType.ElementId
            : type == ParameterType.Invalid ? StorageType.None : StorageType.Double;

        static void AddRows(DataTable table, oFamily family, HashSet<string> shownRows)
        {
            if (family.Types == null || family.FamilyStatus?.action == ActionStatus.DeleteFamily) return;
            var originals = table.ExtendedProperties["originals"] as Dictionary<string, Dictionary<string, List<ParameterData>>>;
            foreach (var type in family.Types.Where(t => t?.TypeStatus?.action != ActionStatus.DeleteType))
            {
                if (type.Parameters == null) type.Parameters = new List<ParameterData>();
                var info = new FamilyTypeInfo
                {
                    familyName = family.oFamilyName, typeName = type.TypeName, filePath = family.oPath, CategoryId = family.oCategoryID,
                    typeParamsCurrent = type.Parameters,
                    renamedFamily = family.FamilyStatus?.action == ActionStatus.RenameFamily,
                    renamedType = type.TypeStatus?.action == ActionStatus.RenameType,
                    changeCategory = family.FamilyStatus?.ChangeCategory == true,
                    createSubcategories = family.SubCategoriesForCreation?.Subcategories?.Count > 0,
                };
                var row = table.NewRow();
                row[GlobalConstants.ColumnName_Category] = family.oCategory;
                row[GlobalConstants.ColumnName_FamilyName] = family.oFamilyName;
                row[GlobalConstants.ColumnName_TypeName] = type.TypeName;
                row[GlobalConstants.ColumnName_GUID] = family.oPath + "|" + type.TypeName;
                row[GlobalConstants.ColumnName_FullPath] = family.oPath;
                row[GlobalConstants.ColumnName_PngPath] = family.oPathPng;
                row[GlobalConstants.ColumnName_DwfxPath] = family.oPathDWFX;
                row[GlobalConstants.ColumnName_ZALTEZACurrentFamilyTypeInfo] = info;
                row[GlobalConstants.ColumnName_AGAoType] = type;
                row[GlobalConstants.ColumnName_ZALTEZAFamilyParameters] = family.FamilyParameters;
                if (originals != null && originals.TryGetValue(family.oPath, out var types) && types.TryGetValue(type.TypeName, out var original))
                    row[GlobalConstants.ColumnName_ZALTEZAOriginalFamily] = original;
                foreach (var p in type.Parameters.Concat(family.FamilyParameters ?? new List<ParameterData>()))
                {
                    var column = table.Columns.Contains(p.ParameterNameGuid) ? p.ParameterNameGuid : p.ParameterName;
                    if (!table.Columns.Contains(column)) table.Columns.Add(column, typeof(string));
                    if (row[column] is DBNull) row[column] = p.ParameterValue;
                }
                table.Rows.Add(row);
                shownRows.Add((string)row[GlobalConstants.ColumnName_GUID]);
            }
        }
    }
}
