/*
 * Node of a display hierarchy of filters: each node keeps its filter, a link to its parent and a
 * list of child nodes. GetFromRoot walks the parent links to list the filters on the path from the
 * topmost ancestor down to this node.
 */
using System.Collections.Generic;

namespace RalveDex.Revit.SmartBrowserDock.Common.DataStructures.Filtering.Trees
{
    public class FilterTree<T>
    {
        public FilterTree(ITreeFilter<T> filter, FilterTree<T> parent)
        {
            Filter = filter;
            Parent = parent;
            InnerFilters = new List<FilterTree<T>>();
        }

        public ITreeFilter<T> Filter
        {
            get;
            private set;
        }

        public FilterTree<T> Parent
        {
            get;
            private set;
        }

        public List<FilterTree<T>> InnerFilters
        {
            get;
            private set;
        }

        public IEnumerable<ITreeFilter<T>> GetFromRoot()
        {
            // For example, in a chain A → B → C, C's path to the root is [C, B, A], which is
            // yielded reversed as A, B, C.
            var inversePath = GetPathToRoot();

            for (int i = 0; i < inversePath.Count; i++)
            {
                yield return inversePath[inversePath.Count - 1 - i];
            }
        }

        private IList<ITreeFilter<T>> GetPathToRoot()
        {
            var path = new List<ITreeFilter<T>>() { Filter };
            var parent = Parent;

            while(parent != null)
            {
                path.Add(parent.Filter);
                parent = parent.Parent;
            }

            return path;
        }
    }
}
