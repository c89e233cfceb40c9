using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.UI;
using RalveDex.Revit.SmartBrowser.XMLDataClases;

namespace RalveDex.Revit.SmartBrowser.ModifyManager
{
    /// <summary>
    /// The family modifier: above, the job's saved files (XMLController) and the saved grid
    /// configurations (ConfigController); below, the grid of the families' types and parameters.
    /// </summary>
    public partial class FormModifyFamilies : Form
    {
        /// <summary>The job open: its configuration folder (library\job), name and folder, and the file loaded.</summary>
        public static string TopFolder;
        public static string JobName;
        public static string JobDirectory;
        public static string OpendFileNameWithoutExtension;
        /// <summary>Set when the form is to close once the job is saved.</summary>
        public static bool Saving;
        /// <summary>The parameters of each type as the library holds them, by family path and type name.</summary>
        public static Dictionary<string, Dictionary<string, List<ParameterData>>> FamilyTypesAndParameters;

        public SB_BidBrowser2 bidBrowser = new SB_BidBrowser2 { Dock = DockStyle.Fill };
        public XMLController XmlController;
        public ConfigController ConfigController;
        public string OriginalFilePath;
        public XMLInformation XmlInformation;
        readonly TableLayoutPanel _top = new TableLayoutPanel { Dock = DockStyle.Top, Height = 95, ColumnCount = 2, RowCount = 1 };
        readonly Families _families;

        public FormModifyFamilies(UIApplication uiApp, string fileName, Families families)
        {
            Text = Ac.Mui.Localization.GetString("FormModifyFamilies");
            Width = 1200;
            Height = 750;
            StartPosition = FormStartPosition.CenterScreen;
            OpendFileNameWithoutExtension = fileName;
            _families = families;
            bidBrowser._uiApp = uiApp;
            bidBrowser._controler = new SB_CommonControlers();
            bidBrowser.UserFamilies = new Families { XmlInformation = families.XmlInformation, OFamily = new List<oFamily>() };
            bidBrowser.DataSourceChanged += (s, e) =>
            {
                bidBrowser.dataGridView.CellValidating -= bidBrowser.dataGridView_CellValidating;
                bidBrowser.dataGridView.CellValidating += bidBrowser.dataGridView_CellValidating;
            };
            Controls.Add(bidBrowser);
            Controls.Add(_top);
        }

        /// <summary>Sets up the job's files and configurations and shows its families.</summary>
        public void InitializeConfiguration()
        {
            SB_CommonControlers.selectedParametersFileName = GlobalConstants.Prefix__sp + OpendFileNameWithoutExtension + ".xml";
            SB_CommonControlers.groupingFileName = GlobalConstants.Prefix__sg + OpendFileNameWithoutExtension + ".xml";
            // until parameters are selected for the job, every parameter of its families is a column
            if (!File.Exists(RalveDex.Utilities.AppDomainUtils.ApplicationData.GetFileName(SB_CommonControlers.selectedParametersFileName)))
                RalveDex.Utilities.AppDomainUtils.ApplicationData.SerializeXml(oFamily.GetAllParameterAsParameterInfo(_families.OFamily, true).Values.ToList(), SB_CommonControlers.selectedParametersFileName);
            FamilyTypesAndParameters = Families.GetFamilyTypesParameterInfoForModify(Families.OpenFamiliesLibraryFromPath(OriginalFilePath, false));

            ConfigController = new ConfigController(bidBrowser) { InsertIntoGroupBox = true, GroupBoxHeaderText = Ac.Mui.Localization.GetString("groupBoxConfiguration", "Configuration") };
            ConfigController.Initialize(_top, 1, 0);
            ConfigController.SortFilterController = new SB_SortFilterContr(GlobalConstants.Folder_CurrentSortFilter);
            ConfigController.ComboBoxSavedConfiguration.Enabled = true;
            ConfigController.ButtonSaveAs.Enabled = true;

            XmlController = new XMLController(_top, 0, 0, ConfigController)
            {
                BidBrowser = bidBrowser,
                JobDirectory = JobDirectory,
                OriginalFilePath = Path.Combine(JobDirectory, JobName + ".xml"),
                XmlInformation = XmlInformation,
            };
            XmlController.TextBoxShortDescription.Text = XmlInformation?.ShortDescription;
            XmlController.FillComboBoxWithSavedBackUps();
            XmlController.ComboBoxSaved.Enabled = XmlController.ButtonDelete.Enabled = XmlController.ButtonShowEdit.Enabled = true;
            XmlController.DisableControl(false);

            bidBrowser.XmlController = XmlController;
            bidBrowser.ConfigurationController = ConfigController;
            bidBrowser.RefillData(_families.OFamily);
        }
    }
}
