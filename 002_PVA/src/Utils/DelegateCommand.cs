/*
 * ICommand that forwards Execute and CanExecute to delegates supplied at construction.
 * CanExecuteChanged is raised only when a CanExecute call returns a different value from the
 * previous call.
 */
using System;
using System.Windows.Input;

namespace PVA.Utils
{

    public class DelegateCommand : ICommand
    {
        /// <summary>
        /// The empty handler keeps the event non-null, so it can be raised without a check.
        /// </summary>
        public event EventHandler CanExecuteChanged = delegate { };

        public DelegateCommand(Action<object> executeAction, Func<object, bool> canExecute)
        {
            _executeAction = executeAction;
            _canExecute = canExecute;
        }

        private Func<object, bool> _canExecute;
        private Action<object> _executeAction;
        /// <summary>
        /// Starts false, so the first true result raises CanExecuteChanged.
        /// </summary>
        private bool _canExecuteCache;

        public bool CanExecute(object parameter)
        {
            bool result = _canExecute(parameter);
            if (_canExecuteCache != result)
            {
                _canExecuteCache = result;
                CanExecuteChanged(this, new EventArgs());
            }
            return _canExecuteCache;
        }

        public void Execute(object parameter)
        {
            _executeAction(parameter);
        }
    }
}
