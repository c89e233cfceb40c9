/*
 * Adapts delegates to WPF's ICommand: Execute calls the action and CanExecute calls the optional
 * predicate. A null predicate means the command is always enabled. CanExecuteChanged fires only
 * when OnCanExecuteChanged is called. The derived class of the same name lets code in the WPF
 * namespace use the command unqualified.
 */
using System;
using System.Windows.Input;

namespace Dalsara.plus4revitDock18.Views.WPF.Base
{
    public class RelayCommand : ICommand
    {
        private readonly Action<object> _execute;
        private readonly Predicate<object> _canExecute;

        public RelayCommand(Action<object> execute, Predicate<object> canExecute = null)
        {
            // A null action fails at construction rather than at first execution.
            _execute = execute ?? throw new ArgumentNullException(nameof(execute));
            _canExecute = canExecute;
        }

        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter) => _canExecute == null || _canExecute(parameter);

        public void Execute(object parameter) => _execute(parameter);

        public void OnCanExecuteChanged() => CanExecuteChanged?.Invoke(this, EventArgs.Empty);
    }
}

namespace Dalsara.plus4revitDock18.Views.WPF
{
    public class RelayCommand : Base.RelayCommand
    {
        public RelayCommand(Action<object> execute, Predicate<object> canExecute = null) : base(execute, canExecute)
        {
        }
    }
}
