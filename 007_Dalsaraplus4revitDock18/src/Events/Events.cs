/*
 * Declares the Prism pub-sub events that let filter and licence code signal one another without
 * direct references. The events are: one filter changed, the whole filter set changed, a filter
 * was reordered, and a licence was activated or removed. The reorder event carries an immutable
 * payload naming the moved filter, its neighbour and the side.
 */
using System.Collections.Generic;
using Dalsara.plus4revitDock18.Events.DTOs;
using Dalsara.plus4revitDock18.Models.Filters;
using Prism.Events;

namespace Dalsara.plus4revitDock18.Events
{
    public class FilterChanged : PubSubEvent<AppFilter>
    {
    }

    public class FiltersChanged : PubSubEvent<IEnumerable<AppFilter>>
    {
    }

    public class FilterOrderChanged : PubSubEvent<FilterOrderChange>
    {
    }

    public class LicenseActivatedEvent : PubSubEvent
    {
    }

    public class LicenseRemovedEvent : PubSubEvent
    {
    }
}

namespace Dalsara.plus4revitDock18.Events.DTOs
{
    /// <summary>
    /// A filter moved beside another: before it (-1) or after it (1).
    /// </summary>
    public class FilterOrderChange
    {
        public FilterOrderChange(int movedID, int neighbourID, int addDirection)
        {
            MovedID = movedID;
            NeighbourID = neighbourID;
            // Nothing checks that the direction is -1 or 1.
            AddDirection = addDirection;
        }

        public int MovedID { get; }
        public int NeighbourID { get; }
        public int AddDirection { get; }
    }
}
