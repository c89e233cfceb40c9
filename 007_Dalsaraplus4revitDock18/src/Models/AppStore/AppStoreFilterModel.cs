using System.ComponentModel;

namespace Dalsara.plus4revitDock18.Models.AppStore
{
    /// <summary>
    /// Holds the app store filter state that a view can bind to: free search text plus three
    /// discipline toggles. It starts with empty text and all three toggles set to true, and each
    /// setter raises PropertyChanged with its own property name so bound controls update.
    /// </summary>
    public class AppStoreFilterModel : INotifyPropertyChanged
    {
        private string _filterText = "";
        private bool _structural = true;
        private bool _architectural = true;
        private bool _mep = true;

        public AppStoreFilterModel()
        {

        }

        public bool Structural
        {
            get { return _structural; }
            set
            {
                _structural = value;
                OnPropertyChanged("Structural");
            }
        }

        public bool Architectural
        {
            get { return _architectural; }
            set
            {
                _architectural = value;
                OnPropertyChanged("Architectural");
            }
        }

        public bool Mep
        {
            get { return _mep; }
            set
            {
                _mep = value;
                OnPropertyChanged("Mep");
            }
        }

        public string FilterText
        {
            get { return _filterText; }
            // There is no equality check, so this notifies even when the value is unchanged; the
            // toggles behave the same way.
            set { _filterText = value;
                OnPropertyChanged("FilterText");
            }
        }


        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Protected, so only this class or a subclass can raise the event.
        /// </summary>
        protected void OnPropertyChanged(string name)
        {
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }
}
