/*
 * A draggable message window that may close only when its PopupMessageBoxViewModel reports
 * CanClose.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using Zalbezo.Common.ViewModels.Controls.Popups;

namespace Zalbezo.Common.WPF.Controls.Popups;

public partial class PopupMessageBox
{
    public PopupMessageBox()
    {
        InitializeComponent();
    }

    /// <summary>
    /// Allows to drag
    /// </summary>
    private void Title_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
        DragMove();
    }

    private void Window_Closing(object sender, CancelEventArgs e)
    {
        // DataContext must be a PopupMessageBoxViewModel, or this cast throws when the window
        // closes.
        e.Cancel = !((PopupMessageBoxViewModel)DataContext).CanClose;
    }
}
