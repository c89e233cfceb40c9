/*
 * Search filter that matches items whose text form contains the criteria text anywhere, ignoring
 * case under the invariant culture.
 */
using RalveDex.Common.Filtering.Interfaces;
using RalveDex.Utilities.Extensions;
using System;

namespace RalveDex.Revit.SmartBrowserDock.Common.Searching
{
    public class ContainsSearchFilter : ISearchFilter<object>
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

            // The criteria must be a string; for example, item "Door Frame" matches "FRAME", and a
            // null item never matches.
            return item.ToString().Contains((string)criteria, StringComparison.InvariantCultureIgnoreCase);
        }
    }
}
