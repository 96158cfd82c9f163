/*
 * ICommand built from delegates. Execute runs the action only when CanExecute allows it, and
 * CanExecute is true whenever no predicate was given.
 */
using System;
using System.Windows.Input;

namespace LanvoNor.ViewModel.Helpers
{
    internal class GenericCommand<T> : ICommand
    {
        private readonly Action<T> _execute=null;
        private readonly Predicate<T> _canExecute=null;

        public GenericCommand(Action<T> execute) : this(execute,null)
        {
        }

        public GenericCommand(Action<T> execute,Predicate<T> canExecute)
        {
            _execute=execute;
            _canExecute=canExecute;
        }

        public void Execute(object parameter)
        {
            if ((_execute!=null)&&CanExecute(parameter))
            {
                // The parameter is cast to T, so a value of another type throws
                // InvalidCastException.
                _execute((T)parameter);
            }
        }

        public bool CanExecute(object parameter)
        {
            return _canExecute==null || _canExecute((T)parameter);
        }

        public event EventHandler CanExecuteChanged
        {
            // Without a predicate the command is always executable, so no handlers are attached
            // and the event never fires.
            add
            {
                if (_canExecute!=null)
                {
                    CommandManager.RequerySuggested+=value;
                }
            }
            remove
            {
                if (_canExecute!=null)
                {
                    CommandManager.RequerySuggested-=value;
                }
            }

        }
    }
}
