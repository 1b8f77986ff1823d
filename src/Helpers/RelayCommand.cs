/*
 * Wraps an execute delegate and an optional parameterless guard in a WPF ICommand for view-model
 * bindings.
 */
using System;
using System.Windows.Input;

namespace DorraRo.Helpers
{
    public class RelayCommand : ICommand
    {
        private readonly Action<object> _execute;

        /// <summary>
        /// The guard ignores the command parameter; with no guard CanExecute is always true.
        /// </summary>
        private readonly Func<bool> _canExecute;

        /// <summary>
        /// Raised only by RaiseCanExecuteChanged, so bound controls re-query CanExecute only when a
        /// caller invokes it after the guard's inputs change.
        /// </summary>
        public event EventHandler CanExecuteChanged;

        public RelayCommand(Action<object> execute):this(execute, null)
        {           
        }

        public RelayCommand(Action<object> execute, Func<bool> canExecute)
        {
            // A null execute delegate is rejected here, so Execute never has to check it.
            if (execute == null) throw new ArgumentNullException("execute");
            _execute = execute;
            _canExecute = canExecute;
        }

        public bool CanExecute(object parameter)
        {
            return _canExecute == null || _canExecute();
        }

        public void Execute(object parameter)
        {
            _execute(parameter);
        }

        /// <summary>
        /// Occurs when changes occur that affect whether or not the command should execute.
        /// </summary>
        public void RaiseCanExecuteChanged()
        {
            var handler = CanExecuteChanged;
            handler?.Invoke(this, EventArgs.Empty);
        }
    }
}
