/*
 * Stores validation errors per property name and exposes them through INotifyDataErrorInfo, so
 * bound controls can show them. Derived classes fill the dictionary and then call OnErrorsChanged.
 * HasErrors stays true while any property key is present.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using RalveDex.CollectionExtensions;
using RalveDex.Utilities.Extensions;

namespace RalveDex.Revit.SmartBrowserDock.UI.Base
{
    public class DataErrorBase : ObservableObject, INotifyDataErrorInfo
    {

        #region Fields
        protected Dictionary<string, IEnumerable<string>> _errors;
        #endregion

        #region Constructors

        public DataErrorBase()
        {
            _errors = new Dictionary<string, IEnumerable<string>>();
        }
        #endregion

        #region Properties
        public bool HasErrors
        {
            get { return _errors.Count > 0; }
        }

        #endregion

        #region Methods

        public void ClearErrors()
        {
            // The keys are copied to an array first, because removing entries while enumerating
            // the live Keys collection would throw. Each removal raises ErrorsChanged so that
            // bound controls drop the old messages.
            _errors.Keys.ToArray().ForEach(p =>
            {
                _errors.Remove(p);
                OnErrorsChanged(p);
            });
        }

        public IEnumerable GetErrors(string propertyName)
        {
            // A null or empty name, which is how entity-level errors are requested, and any
            // unknown property both return an empty sequence rather than null.
            if (string.IsNullOrEmpty(propertyName) || !_errors.ContainsKey(propertyName))
                return Enumerable.Empty<string>();
            return _errors[propertyName];
        }

        public void OnErrorsChanged(string propertyName)
        {
            if (ErrorsChanged != null) ErrorsChanged(this, new DataErrorsChangedEventArgs(propertyName));
        }

        #endregion

        #region Events
        public event EventHandler<DataErrorsChangedEventArgs> ErrorsChanged;
        #endregion
    }
}
