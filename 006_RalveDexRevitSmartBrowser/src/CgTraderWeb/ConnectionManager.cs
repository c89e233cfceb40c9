/*
 * Builds a Windows Forms tree of web families grouped by whichever configuration fields are
 * switched on, and keeps a static map from each tree node to the families filed under it.
 * UpdateTreeWithWeb sorts the families by folder path and builds the hierarchy in a hidden
 * TreeView. It finds or adds one node per selected field, using SearchForNode, which reports its
 * hit through the static _parentNode field. It then sorts the hidden tree and hands it to
 * CommonFunctions.DublicateNode to produce the node added to the visible tree. Last, it expands
 * that root and marks folder and field nodes with different images through SetImages.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using System.ServiceModel;
using System.ServiceModel.Description;
using System.ServiceModel.Channels;

namespace RalveDex.Revit.SmartBrowser.CgTraderWeb
{
    class ConnectionManager
    {
        DataTable dt;
        public XMLDataClases.Families _families = new XMLDataClases.Families();

        internal ConnectionManager()
        {

        }

        internal bool ConnectToDataBase()
        {
            
            return false;
        }

        internal bool DisconectFromDataBase()
        {
            return false;
        }

        internal DataTable GetFamiliesFromDataBase()
        {
            return dt;
        }

        internal DataTable GetFamiliesDataTable()
        {
            return null;
        }

        internal void FillFamiliesDataFromDataTable(System.Data.DataTable dataTable)
        {
        }

        List<XMLDataClases.oType> RetrieveTypesFromHtmlTable(string familyDescription)
        {
            List<XMLDataClases.oType> Types = new List<XMLDataClases.oType>();

            return Types;
        }

        /// <summary>
        /// Returns null when families is null or empty, and the visible tree is then left
        /// untouched. Otherwise the visible tree is wrapped in BeginUpdate/EndUpdate and the shared
        /// _treeFamiliesWeb map is rebuilt from scratch. The returned node is the first top-level
        /// node of the visible tree whose text equals the fixed root label; failing that, it is the
        /// root of the hidden tree.
        /// </summary>
        internal static TreeNode UpdateTreeWithWeb(XMLDataClases.Families families, TreeView treeViewFamilies, XMLDataClases.TreeConfigurationSettings _cofiguration)
        {
            int folderCount = 0;
            TreeNode resultNode = null;

            if (families != null && families.OFamily != null && families.OFamily.Count > 0)
            {
                if (families != null && families.OFamily.Count > 0)
                {
                    // Sorting by folder path and writing the result back into the caller's own
                    // list means the caller's families stay in this order after the call.
                    var sortList = families.OFamily.OrderBy(kv => kv.oFolderParentName).ToList();

                    if (sortList != null)
                    {
                        families.OFamily.Clear();
                        foreach (var item in sortList)
                        {
                            families.OFamily.Add(item);
                        }

                    }



                    if (families != null && families.OFamily.Count > 0)
                    {
                        // The map is static and shared with other code, so it is emptied rather
                        // than replaced while the hidden tree is built.
                        if (_treeFamiliesWeb != null)
                        {
                            _treeFamiliesWeb.Clear();
                        }
                        else
                        {
                            _treeFamiliesWeb = new Dictionary<TreeNode, List<XMLDataClases.oFamily>>();
                        }

                        treeViewFamilies.BeginUpdate();


                        // Nodes are first built in a hidden TreeView so that sorting and searching
                        // never touch the control the user sees.
                        TreeView tempTreeView = new TreeView();

                        resultNode = tempTreeView.Nodes.Add("CGTRADER Families");

                        int nfamiles = families.OFamily.Count;

                        for (int index = 0; index < nfamiles; index++)
                        {
                            XMLDataClases.oFamily f = families.OFamily[index];

                            TreeNode parentNode = resultNode;

                            // parentIndex and folderCount are reset for each family, so every
                            // family's folder path is walked from its first segment.
                            int parentIndex = 0;
                            folderCount = 0;

                            // Each selected field adds one tree level under parentNode, in
                            // configuration order. A folder field instead adds one level per path
                            // segment, because of the index step-back below.
                            for (int _configIndex = 0; _configIndex < _cofiguration.TreeConfigurationFields.Count; _configIndex++)
                            {

                                if (_cofiguration.TreeConfigurationFields[_configIndex].FilterFieldSelected)
                                {
                                    TreeNode currentNode = null;
                                    object value = XMLDataClases.oFamily.GetValueByFilterName(_cofiguration.TreeConfigurationFields[_configIndex].MlCode, f);



                                    // For a folder field, the value is the current segment of the
                                    // backslash-separated path rather than the field's own value.
                                    // For example, "A\B\C" gives folderCount 3 and takes "A" on
                                    // this pass.
                                    if (_cofiguration.TreeConfigurationFields[_configIndex].MlCode == "mlFolder")
                                    {
                                        string[] folders = f.oFolderParentName.Split('\\');
                                        folderCount = folders.Length;

                                        value = folders[parentIndex];
                                        parentIndex++;
                                    }

                                    // SearchForNode has no return value and only sets _parentNode
                                    // on a match, so it must be cleared first; otherwise a hit
                                    // from an earlier search would be reused.
                                    _parentNode = null;
                                    SearchForNode(value, _cofiguration.TreeConfigurationFields[_configIndex].MlCode, parentNode);

                                    if (_parentNode != null)
                                    {
                                        currentNode = _parentNode;
                                    }

                                    if (currentNode == null)
                                    {
                                        // Null or blank values share a single "<Empty>" node on
                                        // this level, and that node is reused when a search finds
                                        // it.
                                        if (value == null || string.IsNullOrEmpty(value.ToString()))
                                        {
                                            _parentNode = null;
                                            SearchForNode("<Empty>", _cofiguration.TreeConfigurationFields[_configIndex].MlCode, parentNode);

                                            if (_parentNode == null)
                                            {
                                                currentNode = parentNode.Nodes.Add("<Empty>");
                                            }
                                            else
                                            {
                                                currentNode = _parentNode;
                                            }

                                        }
                                        else
                                        {
                                            currentNode = parentNode.Nodes.Add(value.ToString());
                                        }


                                        // The Tag stores the field code so that later searches
                                        // only match nodes of the same field, and so that
                                        // SetImages can tell folder nodes apart.
                                        currentNode.Tag = _cofiguration.TreeConfigurationFields[_configIndex].MlCode;
                                    }

                                    parentNode = currentNode;

                                    // Stepping the index back makes the loop revisit the folder
                                    // field for the next segment. With "A\B\C", parentIndex goes
                                    // 1, 2, 3; the field is repeated while it is below 3, which
                                    // nests the nodes A, B and C.
                                    if (_cofiguration.TreeConfigurationFields[_configIndex].MlCode == "mlFolder" && parentIndex < folderCount)
                                    {
                                        _configIndex--;
                                    }
                                }
                            }


                            // parentNode is now the deepest node reached for this family, so
                            // families that end on the same leaf are collected in one list.
                            if (!_treeFamiliesWeb.ContainsKey(parentNode))
                            {
                                _treeFamiliesWeb.Add(parentNode, new List<XMLDataClases.oFamily>());
                            }

                            _treeFamiliesWeb[parentNode].Add(f);

                        }


                        if (tempTreeView != null && tempTreeView.Nodes != null && tempTreeView.Nodes.Count > 0)
                        {
                            tempTreeView.Sort();


                            Dictionary<TreeNode, List<XMLDataClases.oFamily>> treeFamiliesNew = new Dictionary<TreeNode, List<XMLDataClases.oFamily>>();

                            // The hidden root, the current node map and a new map are passed in.
                            // The new map replaces _treeFamiliesWeb only when a node comes back,
                            // and only then is that node added to the visible tree.
                            TreeNode tempNode = CommonFunctions.CommonFunctions.DublicateNode(tempTreeView.Nodes[0], _treeFamiliesWeb, ref treeFamiliesNew);

                            if (tempNode != null)
                            {
                                treeViewFamilies.Nodes.Add(tempNode);
                                _treeFamiliesWeb = treeFamiliesNew;
                            }

                            tempTreeView.Dispose();
                        }

                        treeViewFamilies.EndUpdate();

                        if (treeViewFamilies.Nodes != null && treeViewFamilies.Nodes.Count > 0)
                        {
                            foreach (TreeNode node in treeViewFamilies.Nodes)
                            {
                                if (node.Text == "CGTRADER Families")
                                {
                                    node.Expand();
                                    resultNode = node;
                                    SetImages(resultNode);
                                    break;
                                }
                            }


                        }
                    }
                }
            }

            return resultNode;
        }

        /// <summary>
        /// Holds the result of the latest SearchForNode call; it is shared by all callers because
        /// it is static.
        /// </summary>
        private static TreeNode _parentNode = null;
        public static Dictionary<TreeNode, List<XMLDataClases.oFamily>> _treeFamiliesWeb = new Dictionary<TreeNode, List<XMLDataClases.oFamily>>();

        /// <summary>
        /// Searches depth-first, visiting children before the node itself. It matches on both the
        /// text and the field code in Tag, anywhere in the subtree including the start node. When
        /// several nodes match, the last one visited wins, which is the start node itself if it
        /// matches.
        /// </summary>
        private static void SearchForNode(object value, string mlCode, TreeNode node)
        {
            foreach (TreeNode childNode in node.Nodes)
            {
                SearchForNode(value, mlCode, childNode);
            }

            if (value != null && value.Equals(node.Text) && mlCode.Equals(node.Tag))
            {
                _parentNode = node;
                return;
            }
        }

        /// <summary>
        /// Works bottom-up over the subtree. The root (no Tag) and folder-level nodes get image 0;
        /// every other field node gets image 1.
        /// </summary>
        private static void SetImages(TreeNode rootNode)
        {
            foreach (TreeNode node in rootNode.Nodes)
            {
                SetImages(node);
            }

            if (rootNode.Tag == null || (rootNode.Tag != null && rootNode.Tag.ToString().Equals("mlFolder")))
            {
                rootNode.ImageIndex = 0;
            }

            else if (rootNode.Tag != null && !rootNode.Tag.ToString().Equals("mlFolder"))
            {
                rootNode.ImageIndex = 1;
            }
        }
    }
}
