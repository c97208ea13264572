/*
 * Two ICommand types that run a delegate on Execute. CanExecute always returns true, and
 * CanExecuteChanged hands subscribers to CommandManager.RequerySuggested, so WPF requeries these
 * commands along with its own.
 */
using System;
using System.Windows.Input;

namespace GalveVel.ModelHelper
{
    /// <summary>
    /// A command that runs CommandAction; it can always run.
    /// </summary>
    public class DelegateCommand : ICommand
    {
        /// <summary>
        /// May be replaced at any time; while null, Execute does nothing.
        /// </summary>
        public Action CommandAction { get; set; }

        public void Execute(object parameter)
        {
            CommandAction?.Invoke();
        }

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }
    }

    /// <summary>
    /// A command that runs an action with its parameter, cast to T.
    /// </summary>
    public class DelegateCommand<T> : ICommand
    {
        private readonly Action<T> execute;

        public DelegateCommand(Action<T> execute)
        {
            this.execute = execute;
        }

        public void Execute(object parameter)
        {
            // A parameter not of type T, null included, becomes default(T); e.g. the string "5"
            // given to DelegateCommand<int> arrives as 0.
            execute?.Invoke(parameter is T ? (T)parameter : default(T));
        }

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }
    }
}
