/*
 * Adds a Close event to the observable base so a view model can ask its view to close with a bool
 * result, raised only when someone has subscribed.
 */
using System;

using Dalsara.plus4revitDock18.ViewModels.Interfaces;

namespace Dalsara.plus4revitDock18.ViewModels.Base
{
    public class ViewModelBase : ObservableObject, IClosableViewModel
    {
        #region IClosableViewModel Members

        public event Action<bool> Close;

        public void CloseView( bool result )
        {
            if ( this.Close != null )
            {
                this.Close( result );
            }
        }

        #endregion
    }
}
