/*
 * Wraps either a parameterless or a one-argument delegate as an ICommand that can always run, and
 * Execute calls whichever delegate the chosen constructor stored.
 */
using System;
using System.Windows.Input;

namespace Zalbezo.Common.ViewModels.Base
{
    public class RelayCommand : ICommand
    {
        #region Properties

        private readonly Action mAction;
        private readonly Action<object> parameterAction;

        #endregion

        #region Constructors

        public RelayCommand(Action action)
        {
            mAction = action;
        }

        public RelayCommand(Action<object> parameterAction)
        {
            this.parameterAction = parameterAction;
        }

        #endregion

        #region Methods

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public
        event EventHandler CanExecuteChanged = (sender, e) => { };

        /// <summary>
        /// The parameterless delegate wins and ignores the command parameter. If both delegates are
        /// null, nothing happens, because parameterAction is called through a null-conditional
        /// invoke.
        /// </summary>
        public void Execute(object parameter)
        {
            if (mAction != null)
                mAction();
            else
                parameterAction?.Invoke(parameter);
        }

        #endregion
    }
}
