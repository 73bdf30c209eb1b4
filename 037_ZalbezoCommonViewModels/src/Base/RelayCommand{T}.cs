/*
 * Adapts a typed action and an optional typed predicate to ICommand, casting the untyped command
 * parameter to T before calling either one.
 */
using System;
using System.Windows.Input;

namespace Zalbezo.Common.ViewModels.Base;

public class RelayCommand<T> : ICommand
{
    readonly Predicate<T> _canExecute;
    readonly Action<T> _execute;

    public RelayCommand(Action<T> execute) : this(execute, null)
    {
        _execute = execute ?? throw new ArgumentNullException("execute");
    }

    public RelayCommand(Action<T> execute, Predicate<T> canExecute)
    {
	    _execute    = execute    ?? throw new ArgumentNullException("execute");
	    _canExecute = canExecute;
    }

    /// <summary>
    /// With no predicate the command can always run. A parameter of another type makes the cast to
    /// T throw.
    /// </summary>
    public bool CanExecute(object parameter) => _canExecute == null || _canExecute((T)parameter);

    public void Execute(object parameter) => _execute((T)parameter);

    public event EventHandler CanExecuteChanged;
}
