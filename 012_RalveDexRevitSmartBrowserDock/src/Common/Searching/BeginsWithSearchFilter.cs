/*
 * Search filter that matches items whose text form starts with the criteria text, ignoring case
 * under the invariant culture.
 */
using RalveDex.Common.Filtering.Interfaces;
using System;

namespace RalveDex.Revit.SmartBrowserDock.Common.Searching
{
    public class BeginsWithSearchFilter : ISearchFilter<object>
    {
        /// <inheritdoc/>
        public string Name { get; set; }

        /// <inheritdoc/>
        public string Guid { get; set; }

        /// <inheritdoc/>
        public bool Belongs(object item, object criteria)
        {
            if (item == null)
            {
                return false;
            }

            // The criteria must be a string because it is cast; for example, item "Wall-01"
            // matches criteria "wall".
            return item.ToString().StartsWith((string)criteria, StringComparison.InvariantCultureIgnoreCase);
        }
    }
}
