/*
 * Wraps an execute delegate and an optional can-execute predicate as a WPF ICommand, so an element
 * bound to the command calls Execute with its parameter and asks CanExecute whether to enable
 * itself. After the predicate's inputs change, callers must call RaiseCanExecuteChanged so bound
 * elements query CanExecute again.
 */
using System;
using System.Windows.Input;
using System.Runtime.CompilerServices;

namespace Arction.Wpf.ChartingMVVM.SeriesXY
{
    /// <summary>
    /// Provides API to bind commands directly to UI elements such as Button.
    /// </summary>
    public class DelegateCommand : ICommand
    {
        /// <summary>
        /// When this is null, CanExecute returns true for every parameter.
        /// </summary>
        private Predicate<object> canExecuteMethod;
        private Action<object> executeMethod;
        private EventHandler canExecuteChanged;
        /// <summary>
        /// This event is required by ICommand.
        /// </summary>
        public event EventHandler CanExecuteChanged
        {
            add
            {
                var eventHandler = canExecuteChanged;
                EventHandler eventAction;
                do
                {
                    // Combines the new handler into a snapshot and stores the result only if the
                    // field still holds that snapshot; if another thread changed it meanwhile, the
                    // loop retries with the newer list, so concurrent subscriptions are not lost.
                    eventAction = eventHandler;
                    EventHandler eventHandle = (EventHandler)Delegate.Combine(eventAction, value);
                    eventHandler = System.Threading.Interlocked.CompareExchange(ref canExecuteChanged, eventHandle, eventAction);
                } while (eventHandler != eventAction);
            }

            remove
            {
                var eventHandler = canExecuteChanged;
                EventHandler eventAction;
                do
                {
                    eventAction = eventHandler;
                    // Same retry loop as add; removing a handler that was never added leaves the
                    // list as it was.
                    EventHandler eventHandle = (EventHandler)Delegate.Remove(eventAction, value);
                    eventHandler = System.Threading.Interlocked.CompareExchange(ref canExecuteChanged, eventHandle, eventAction);
                } while (eventHandler != eventAction);
            }
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="execute">Method to execute by the command.</param>
        public DelegateCommand(Action<object> execute)
            : this(execute, null)
        {
        }

        public DelegateCommand(Action<object> execute, Predicate<object> canExecute)
        {
            this.canExecuteChanged = null;
            this.executeMethod = execute;
            this.canExecuteMethod = canExecute;
        }

        /// <summary>
        /// This method is required by ICommand.
        /// </summary>
        public bool CanExecute(object parameter)
        {
            if (this.canExecuteMethod == null)
                return true;

            // The parameter is passed straight to the predicate, which decides availability.
            return canExecuteMethod(parameter);
        }

        /// <summary>
        /// This method is required by ICommand.
        /// </summary>
        public void Execute(object parameter) => this.executeMethod(parameter);
        /// <summary>
        /// The null-conditional call makes raising with no subscribers do nothing.
        /// </summary>
        public void RaiseCanExecuteChanged() => canExecuteChanged?.Invoke(this, EventArgs.Empty);
    }
}
