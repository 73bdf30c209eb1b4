/*
 * Lets shared WPF code bind a popup window to the main window by passing the window on to App.
 */
using Nordenix.Common.WPF.Interfaces;
using System.Windows;

namespace Nordenix.GenesisSleep.WPF.Services
{
    public class GenesisSleepAppService : IAppService
    {
        public void BindPopupToMainWindow(Window window)
        {
            App.BindPopupToMainWindow(window);
        }
    }
}
