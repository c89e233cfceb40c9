/*
 * Adds a Close event that a hosting view can subscribe to. CloseView raises it with the dialog
 * result and does nothing when nothing has subscribed.
 */
using System;
using RalveDex.Revit.SmartBrowserDock.UI.Interfaces;

namespace RalveDex.Revit.SmartBrowserDock.UI.Base
{
    public class ViewModelBase : ObservableObject, IClosableViewModel
    {
        #region Events
        public event Action<bool> Close;
        #endregion

        #region Methods
        public virtual void ViewLoaded() { }

        public virtual bool CanClose(object parameter)
        {
            return true;
        }

        public void CloseView(bool result)
        {
            if (Close != null)
            {
                Close(result);
            }
        }
        #endregion
    }
}
