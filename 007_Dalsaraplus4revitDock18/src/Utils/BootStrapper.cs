/*
 * Hands out one Prism event aggregator for the process, created on the first read of
 * EventAggregator and reused afterwards so publishers and subscribers share it.
 */
using Prism.Events;

namespace Dalsara.plus4revitDock18.Utils
{
    public class BootStrapper
    {
        private static IEventAggregator _eventAggregator;
        public static IEventAggregator EventAggregator
        {
            get
            {
                if (_eventAggregator == null)
                {
                    _eventAggregator = new EventAggregator();
                }
                return _eventAggregator;
            }
        }
    }
}
