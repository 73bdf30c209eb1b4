/*
 * Forwards popup binding requests to the application's static helper, so shared code can reach the
 * main window.
 */
using System.Windows;
using Nordenix.Common.WPF.Interfaces;


namespace Nordenix.Suite.WPF.Services
{
    public class SuiteAppService : IAppService
    {

        public void BindPopupToMainWindow(Window window)
        {
            App.BindPopupToMainWindow(window);
        }
    }
}
