/*
 * Adapts delegates to ICommand so view models can expose bindable actions. CanExecute and Execute
 * pass the command parameter straight to the stored predicate and action.
 */
using System;
using System.Windows.Input;

namespace RalveDex.Revit.SmartBrowserDock.UI.Base
{
    public class RelayCommand : ICommand
    {
        #region Fields

        private readonly Predicate<object> _canExecute;
        private readonly Action<object> _execute;

        #endregion // Fields

        #region Constructors

        /// <summary>
        /// With no predicate given, the command always reports that it can run.
        /// </summary>
        public RelayCommand(Action<object> execute)
            : this(execute, o => true)
        {
        }

        public RelayCommand(Action<object> execute, Predicate<object> canExecute)
        {
            _execute = execute;
            _canExecute = canExecute;
        }

        #endregion // Constructors

        #region ICommand Members

        public event EventHandler CanExecuteChanged;

        /// <summary>
        /// Bound controls re-query CanExecute only when this event fires. Call it after any state
        /// change that affects the predicate.
        /// </summary>
        public void OnCanExecuteChanged()
        {
            if (CanExecuteChanged != null) CanExecuteChanged(this, new EventArgs());
        }

        public bool CanExecute(object parameter)
        {
            return _canExecute(parameter);
        }

        public void Execute(object parameter)
        {
            _execute(parameter);
        }
        #endregion
    }
}
