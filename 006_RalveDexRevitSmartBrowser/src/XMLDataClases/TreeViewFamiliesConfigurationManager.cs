/*
 * Loads, defaults, merges and saves the list of fields offered for arranging the families tree
 * view. Reading goes through GetTreeViewFamiliesConfiguration, which falls back to
 * InitDefaultConfiguration, and that method writes the defaults to the same file.
 * GetFieldsAndCombineWithTypeParameterNames builds on the loaded list: it adds any missing default
 * fields and syncs the type parameter fields with the names passed in, without saving. The
 * SerializeList overloads write an edited list back through Persist, which reports a failure in a
 * message box; the load and default paths ignore save errors.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Windows.Forms;
using System.Linq;
using Ac.Mui;
using RalveDex.Utilities;

namespace RalveDex.Revit.SmartBrowser.XMLDataClases
{
    public class TreeViewFamiliesConfigurationManager
    {
        public static TreeConfigurationSettings GetTreeViewFamiliesConfiguration()
        {
            TreeConfigurationSettings configSettings = new TreeConfigurationSettings();

            try
            {
                // The same file name and the same product and sub-product resources are passed
                // wherever this configuration is written, so reads and writes refer to one stored
                // file.
                configSettings = AppDomainUtils.ApplicationData.DeserializeXml(configSettings.GetType(),
                    Properties.Resources.Configutation_File,
                    Properties.Resources.ApplicationData_ProductLI,
                    Properties.Resources.ApplicationData_SubProductLI) as TreeConfigurationSettings;
            }
            catch
            {
                // A failed read is treated like an absent file. A loaded object whose list is null
                // passes through unchanged; GetFieldsAndCombineWithTypeParameterNames checks for
                // that case.
                configSettings = null;
            }

            if (configSettings == null)
                configSettings = InitDefaultConfiguration();
            return configSettings;
        }

        public static TreeConfigurationSettings InitDefaultConfiguration()
        {
            TreeConfigurationSettings configSettings = new TreeConfigurationSettings();
            configSettings.TreeConfigurationFields = new List<TreeViewConfigurationData>();

            // Only Category starts selected; the other five defaults are unselected.
            TreeViewConfigurationData category = new TreeViewConfigurationData(Localization.GetString("globalCaptionCategory"), "mlCategory", true, "Category");
            TreeViewConfigurationData folder = new TreeViewConfigurationData(Localization.GetString("globalCaptionFolder"), "mlFolder", false, "Folder");
            TreeViewConfigurationData insertType = new TreeViewConfigurationData(Localization.GetString("globalCaptionInsertType"), "mlInsertType", false, "Host Type");
            TreeViewConfigurationData unitSystem = new TreeViewConfigurationData(Localization.GetString("globalCaptionUnitSystem"), "mlUnitSystem", false, "Unit System");
            TreeViewConfigurationData omniClassTitle = new TreeViewConfigurationData(Localization.GetString("globalCaptionOmniClassTitle"), "mlOmniClassTitle", false, "OmniClass Title");
            TreeViewConfigurationData version = new TreeViewConfigurationData(Localization.GetString("globalCaptionVersion"), "mlVersion", false, "Version");

            configSettings.TreeConfigurationFields.Add(category);
            configSettings.TreeConfigurationFields.Add(folder);
            configSettings.TreeConfigurationFields.Add(insertType);
            configSettings.TreeConfigurationFields.Add(unitSystem);
            configSettings.TreeConfigurationFields.Add(omniClassTitle);
            configSettings.TreeConfigurationFields.Add(version);

            // Saving here means a missing or unreadable file is overwritten with the defaults. A
            // failed save is ignored and the defaults are still returned.
            try
            {
                AppDomainUtils.ApplicationData.SerializeXml(configSettings
                    , Properties.Resources.Configutation_File
                    , Properties.Resources.ApplicationData_ProductLI
                    , Properties.Resources.ApplicationData_SubProductLI);
            }
            catch
            {

            }

            return configSettings;
        }

        internal static List<TreeViewConfigurationData> GetFieldsAndCombineWithTypeParameterNames(List<string> oTypesParameters)
        {
            var cofigurationFields = GetTreeViewFamiliesConfiguration().TreeConfigurationFields;
            // A null or empty stored list is replaced by the defaults with every field unselected.
            // This differs from InitDefaultConfiguration, which selects Category, and this call
            // also writes the defaults to the file.
            if (CollectionUtils.IsNullOrEmptyIList(cofigurationFields))
            {
                cofigurationFields = InitDefaultConfiguration().TreeConfigurationFields;
                cofigurationFields.ForEach(x => x.FilterFieldSelected = false);
            }

            // Fields are matched on MlCode. Built-in fields missing from the stored file are
            // appended, unselected, at the end, while existing fields keep their order and saved
            // selection.
            foreach (var field in GetDefaultFields())
                if (!cofigurationFields.Any(x => x.MlCode == field.MlCode))
                    cofigurationFields.Add(field);


            // With a null or empty parameter list, the stored type parameter fields are left
            // untouched.
            if (!CollectionUtils.IsNullOrEmptyIList(oTypesParameters))
            {
                var parameters = TreeViewConfigurationData.ConvertToTreeViewConfiguration(oTypesParameters);

                // Syncs by FilterFieldName. Stored type parameter fields that are no longer in the
                // input are dropped. Input names already stored are discarded so the stored
                // entries keep their settings, and the rest are appended. Example: stored A, B
                // with input A, C gives A kept, B removed and C added last.
                cofigurationFields.RemoveAll(x => x.IsTypeParameter && !parameters.Any(p => p.FilterFieldName == x.FilterFieldName));
                parameters.RemoveAll(p => cofigurationFields.Any(x => x.IsTypeParameter && p.FilterFieldName == x.FilterFieldName));

                if (!CollectionUtils.IsNullOrEmptyIList(parameters))
                    cofigurationFields.AddRange(parameters);
            }

            return cofigurationFields;
        }

        public static List<TreeViewConfigurationData> GetDefaultFields()
        {
            return new List<TreeViewConfigurationData>()
            {   new TreeViewConfigurationData(Localization.GetString("globalCaptionCategory"), "mlCategory", false, "Category")
            ,   new TreeViewConfigurationData(Localization.GetString("globalCaptionFolder"), "mlFolder", false, "Folder")
            ,   new TreeViewConfigurationData(Localization.GetString("globalCaptionInsertType"), "mlInsertType", false, "Host Type")
            ,   new TreeViewConfigurationData(Localization.GetString("globalCaptionUnitSystem"), "mlUnitSystem", false, "Unit System")
            ,   new TreeViewConfigurationData(Localization.GetString("globalCaptionOmniClassTitle"), "mlOmniClassTitle", false, "OmniClass Title")
            ,   new TreeViewConfigurationData(Localization.GetString("globalCaptionVersion"), "mlVersion", false, "Version") };
        }

        /// <summary>
        /// Maps each of the six built-in ml codes to its localisation key; any other code, such as
        /// a type parameter, comes back unchanged. mlCode must not be null, since Equals is called
        /// on it.
        /// </summary>
        public static string GetGlobalCaptionForMlCode(string mlCode)
        {
            string globalCaptionForMlCode = mlCode;
            if (mlCode.Equals("mlCategory"))
            {
                globalCaptionForMlCode = "globalCaptionCategory";
            }
            else if (mlCode.Equals("mlFolder"))
            {
                globalCaptionForMlCode = "globalCaptionFolder";
            }
            else if (mlCode.Equals("mlInsertType"))
            {
                globalCaptionForMlCode = "globalCaptionInsertType";
            }
            else if (mlCode.Equals("mlUnitSystem"))
            {
                globalCaptionForMlCode = "globalCaptionUnitSystem";
            }
            else if (mlCode.Equals("mlOmniClassTitle"))
            {
                globalCaptionForMlCode = "globalCaptionOmniClassTitle";
            }
            else if (mlCode.Equals("mlVersion"))
            {
                globalCaptionForMlCode = "globalCaptionVersion";
            }
            return globalCaptionForMlCode;
        }

        public static void SerializeList(ListView listViewFields)
        {
            TreeConfigurationSettings configSettings = new TreeConfigurationSettings();
            configSettings.TreeConfigurationFields = new List<TreeViewConfigurationData>();

            int itemCount = listViewFields.Items.Count;
            for (int index = 0; index < itemCount; index++)
            {
                // Each item's Tag must hold a TreeViewConfigurationData, or the cast throws. The
                // tag object itself takes the check state and is stored, so the list view order
                // becomes the saved order.
                TreeViewConfigurationData viewConfigurationData = (TreeViewConfigurationData)listViewFields.Items[index].Tag;
                viewConfigurationData.FilterFieldSelected = listViewFields.Items[index].Checked;
                configSettings.TreeConfigurationFields.Add(viewConfigurationData);
            }
            Persist(configSettings);
        }

        public static void SerializeList(List<TreeViewConfigurationData> listViewFields)
        {
            // The given list is stored as passed, with no default fields merged in.
            Persist(new TreeConfigurationSettings() { TreeConfigurationFields = listViewFields });
        }

        private static void Persist(TreeConfigurationSettings configuration)
        {
            try
            {
                AppDomainUtils.ApplicationData.SerializeXml(configuration
                    , Properties.Resources.Configutation_File
                    , Properties.Resources.ApplicationData_ProductLI
                    , Properties.Resources.ApplicationData_SubProductLI);
            }
            catch (Exception ex)
            {
                // Unlike the other write paths in this class, a failure here is shown to the user.
                System.Windows.Forms.MessageBox.Show(ex.Message, AppDomainUtils.ConfigAppDomain.GetComponentDisplayName(), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
            }
        }
    }
}
