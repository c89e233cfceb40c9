using System.Collections.Generic;
using System.Linq;

namespace RalveDex.Revit.SmartBrowserDock.Common.DataStructures.Filtering
{
    /// <summary>
    /// Chain of responsibility implemented by using a list.
    /// </summary>
    /// <typeparam name="T">Type of the item to perform the filtering with.</typeparam>
    public class FilterFactoryChain<T>
    {
        /// <summary>
        /// Constructs a new instance of <see cref="FilterFactoryChain{T}"/>.
        /// </summary>
        /// <param name="filterFactories"></param>
        public FilterFactoryChain(IEnumerable<IFilterFactory<T>> filterFactories)
        {
            List<IFilterFactory<T>> otherFilterFactories = new List<IFilterFactory<T>>();

            // An empty sequence, or one whose first element is null, ends the chain with Current
            // and Next left null; that null link marks the end of the chain.
            if (filterFactories.FirstOrDefault() == null) return;

            IFilterFactory<T> currentFilterFactory = filterFactories.First();
            Current = currentFilterFactory;

            // The remaining factories are copied into a list first, so each level reads a fixed
            // list and not the caller's sequence again.
            otherFilterFactories.AddRange(filterFactories.Skip(1));

            // Builds one link per factory, so three factories give three links plus an empty end
            // link.
            Next = new FilterFactoryChain<T>(otherFilterFactories);
        }

        /// <summary>
        /// Get the current filter factory.
        /// </summary>
        public IFilterFactory<T> Current { get; private set; }

        /// <summary>
        /// Get the next filter factory.
        /// </summary>
        public FilterFactoryChain<T> Next { get; private set; }
    }
}
