/*
 * Base class for view models that raise property change notifications. OnPropertyChanged fills in
 * the calling member's name when no name is passed.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Dalsara.plus4revitDock18.ViewModels.Base
{
    public class ObservableObject : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
