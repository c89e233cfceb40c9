/*
 * Search filter that matches items whose text form ends with the criteria text, compared without
 * case under the invariant culture.
 */
using RalveDex.Common.Filtering.Interfaces;
using System;

namespace RalveDex.Revit.SmartBrowserDock.Common.Searching
{
    public class EndsWithSearchFilter : ISearchFilter<object>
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

            // For example, "Level 1.rfa" matches "RFA"; the criteria is cast to string, so it must
            // be one.
            return item.ToString().EndsWith((string)criteria, StringComparison.InvariantCultureIgnoreCase);
        }
    }
}
