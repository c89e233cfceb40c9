/*
 * Search filter that matches items whose text form equals the text form of the criteria, ignoring
 * case.
 */
using System;
using RalveDex.Common.Filtering.Interfaces;

namespace RalveDex.Revit.SmartBrowserDock.Common.Searching
{
    public class EqualTextSearchFilter : ISearchFilter<object>
    {
        /// <inheritdoc/>
        public string Name { get; set; }

        /// <inheritdoc/>
        public string Guid { get; set; }

        /// <inheritdoc/>
        public bool Belongs(object item, object criteria)
        {
            // Unlike the other text filters, a null criteria here gives no match instead of
            // reaching a cast.
            if (criteria == null || item == null)
            {
                return false;
            }

            // Both sides go through ToString, so a criteria of 3.0 matches an item "3".
            return criteria.ToString().Equals(item.ToString(), StringComparison.InvariantCultureIgnoreCase);
        }
    }
}
