/*
 * Passes the given window to the application's static BindPopupToMainWindow and returns.
 */
using System.Windows;
using Nordenix.Common.WPF.Interfaces;

namespace SelbeLor.Services
{
    public class ERPAppService : IAppService
    {
        public void BindPopupToMainWindow(Window window)
        {
            App.BindPopupToMainWindow(window);
        }
    }
}
