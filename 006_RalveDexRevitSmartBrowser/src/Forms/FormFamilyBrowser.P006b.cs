using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using RalveDex.Revit.SmartBrowser.XMLDataClases;

namespace RalveDex.Revit.SmartBrowser.Forms
{
    /// <summary>
    /// The family browser: the tree of a library's families grouped as configured (the
    /// CommonFunctions tree), the previews of the node chosen (ImageManager), and the family
    /// double-clicked loaded into the active document.
    /// </summary>
    public class FormFamilyBrowser : Form
    {
        public TreeView treeViewFamilies = new TreeView { Dock = DockStyle.Left, Width = 260 };
        public ListView listViewFiles = new ListView { Dock = DockStyle.Fill, View = System.Windows.Forms.View.LargeIcon };
        ImageList _images = new ImageList { ImageSize = new Size(128, 128), ColorDepth = ColorDepth.Depth32Bit };
        Dictionary<TreeNode, List<oFamily>> _treeFamilies = new Dictionary<TreeNode, List<oFamily>>();
        readonly UIApplication _uiApp;

        public FormFamilyBrowser(UIApplication uiApp, Families families)
        {
            _uiApp = uiApp;
            Text = Ac.Mui.Localization.GetString("FamilyBrowser");
            Width = 900;
            Height = 600;
            listViewFiles.LargeImageList = _images;
            Controls.AddRange(new Control[] { listViewFiles, treeViewFamilies });
            int pathIndex = 0;
            TreeNode parentNode = null;
            CommonFunctions.CommonFunctions.UpdateTree(ref families, "", ref _treeFamilies, ref treeViewFamilies, ref pathIndex, ref parentNode,
                TreeViewFamiliesConfigurationManager.GetTreeViewFamiliesConfiguration(), true, uiApp.ActiveUIDocument.Document);
            if (Ac.Gui.Forms.Progress.IsShown) Ac.Gui.Forms.Progress.Hide();
            treeViewFamilies.AfterSelect += (s, e) =>
            {
                if (_treeFamilies.TryGetValue(e.Node, out var list)) ImageManager.PopulateListView(ref _images, ref listViewFiles, list);
            };
            listViewFiles.ItemActivate += (s, e) => LoadFamily(families);
        }

        void LoadFamily(Families families)
        {
            var family = families.OFamily.FirstOrDefault(f => f.oFamilyName == listViewFiles.SelectedItems[0].Text);
            var document = _uiApp.ActiveUIDocument.Document;
            if (family == null || document.IsFamilyDocument) return;
            using (var transaction = new Transaction(document, Text))
            {
                transaction.Start();
                document.LoadFamily(family.oPath);
                transaction.Commit();
            }
        }

        /// <summary>Shows the browser over the families; Cancelled when there are none.</summary>
        internal static Result Browse(UIApplication uiApp, Families families)
        {
            if (families?.OFamily == null || families.OFamily.Count == 0) return Result.Cancelled;
            new FormFamilyBrowser(uiApp, families).ShowDialog();
            return Result.Succeeded;
        }
    }
}
