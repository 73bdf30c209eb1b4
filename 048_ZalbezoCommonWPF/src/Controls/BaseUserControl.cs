/*
 * Generic user control base that holds one view model of type VM and makes it the control's
 * DataContext. Assigning a different instance to ViewModel updates DataContext first and then
 * raises the protected ViewModelChanged event, so derived controls react with the new context
 * already in place.
 */
using Zalbezo.Common.ViewModels.Base;

namespace Zalbezo.Common.WPF.Controls
{
    public class BaseUserControl<VM> : System.Windows.Controls.UserControl where VM : BaseViewModel, new()
    {
        #region Protected Delegates
        protected delegate void ViewModelChangedEventHandler();
        #endregion

        #region Protected Events
        protected event ViewModelChangedEventHandler ViewModelChanged;
        #endregion

        #region Backing Fields
        private VM mViewModel;
        #endregion

        #region Public Properties

        #region ViewModel
        public VM ViewModel
        {
            get { return mViewModel; }
            set
            {
                // Reference comparison means assigning the same instance again neither resets
                // DataContext nor raises ViewModelChanged.
                if (ReferenceEquals(mViewModel, value))
                {
                    return;
                }

                mViewModel = value;
                DataContext = mViewModel;
                ViewModelChanged?.Invoke();
            }
        }
        #endregion

        #endregion
    }
}
