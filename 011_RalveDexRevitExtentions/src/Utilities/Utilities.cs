using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace RalveDex.Revit.Extentions.Utilities
{
    /// <summary>Whether a tree node was expanded.</summary>
    public class TreeState
    {
        public bool IsExpanded;
    }

    public static class TreeViewUtilities
    {
        static IEnumerable<TreeNode> All(TreeNodeCollection nodes) => nodes.Cast<TreeNode>().SelectMany(n => new[] { n }.Concat(All(n.Nodes)));

        /// <summary>The state of each node, by its path.</summary>
        public static Dictionary<string, TreeState> SaveTreeState(TreeView tree)
        {
            var states = new Dictionary<string, TreeState>();
            foreach (var node in All(tree.Nodes)) states[node.FullPath] = new TreeState { IsExpanded = node.IsExpanded };
            return states;
        }

        /// <summary>Expands or collapses the nodes found at the paths saved.</summary>
        public static void RestoreTreeState(TreeView tree, Dictionary<string, TreeState> states)
        {
            if (states == null) return;
            foreach (var node in All(tree.Nodes).ToList())
                if (states.TryGetValue(node.FullPath, out var state))
                {
                    if (state.IsExpanded) node.Expand(); else node.Collapse();
                }
        }
    }

    /// <summary>The progress window (Ac.Gui.Forms.Progress) with a counter.</summary>
    public static class ProgressUtilities
    {
        public static void Show(string caption, bool showCancel) => Ac.Gui.Forms.Progress.Show(caption, showCancel);
        public static void InitCounter(int count, bool refresh) => Ac.Gui.Forms.Progress.ProgressInit(count);
        public static void SetStatus(string status) => Ac.Gui.Forms.Progress.SetStatus(status);
        public static void SetComment(string comment, bool refresh) => Ac.Gui.Forms.Progress.SetComment(comment);
        public static void IncrementProgressCounter(bool refresh) => Ac.Gui.Forms.Progress.ProgressNext();
        public static void Hide() { if (Ac.Gui.Forms.Progress.IsShown) Ac.Gui.Forms.Progress.Hide(); }
    }

    public static class FamilySymbolUtilities
    {
        /// <summary>Characters the host does not take in family, type and parameter names.</summary>
        const string Prohibited = "\\:{}[]|;<>?`~";

        /// <summary>A name the host takes: not empty (when required) and without prohibited characters; the message given is shown otherwise.</summary>
        public static bool CheckForValidName(string name, bool showMessage, string messageEmpty, string messageSymbols)
        {
            string message = null;
            if (string.IsNullOrWhiteSpace(name)) message = messageEmpty;
            else if (name.IndexOfAny(Prohibited.ToCharArray()) >= 0) message = messageSymbols + " " + Prohibited;
            if (message != null && showMessage) MessageBoxUtilities.ShowText(message, MessageBoxIcon.Exclamation);
            return message == null;
        }
    }

    public static class BrowseUtilities
    {
        /// <summary>The file the user opens (starting at the path given); null when cancelled.</summary>
        public static string BrowseForFilePath(string initialPath, string filter)
        {
            using (var dialog = new OpenFileDialog { Filter = filter, FileName = initialPath })
                return dialog.ShowDialog() == DialogResult.OK ? dialog.FileName : null;
        }
    }

    public static class GlobalErrorHandler
    {
        /// <summary>Errors reported by the tools of the session that stop further work; none are kept here.</summary>
        public static bool HaveGlobalErrors() => false;
    }
}
