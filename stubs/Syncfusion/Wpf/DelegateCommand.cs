// Stand-in for Syncfusion.Windows.Shared.DelegateCommand<T>: a command that runs its action with the command parameter.
using System;
using System.Windows.Input;

namespace Syncfusion.Windows.Shared
{
    public class DelegateCommand<T> : ICommand
    {
        private readonly Action<T> _execute;

        public DelegateCommand(Action<T> execute) => _execute = execute;

        public event EventHandler CanExecuteChanged { add { } remove { } }

        public bool CanExecute(object parameter) => true;

        public void Execute(object parameter) => _execute((T)parameter);
    }
}
