/*
 * Contract for attaching a popup window to the application's main window.
 */
using System.Windows;

namespace Nordenix.Common.WPF.Interfaces
{
    public interface IAppService
    {
        void BindPopupToMainWindow(Window window);
    }
}
