using System.Collections.ObjectModel;
using System.Collections.Specialized;

namespace Selnotia.Utilities
{
    public class ObservableCollectionWithItemChangeEvent<T> : ObservableCollection<T>
    {
        /// <summary>
        /// Tells bindings the whole collection changed, e.g. after its items changed state.
        /// </summary>
        public void RaiseOnCollectionChanged()
        {
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }
    }
}
