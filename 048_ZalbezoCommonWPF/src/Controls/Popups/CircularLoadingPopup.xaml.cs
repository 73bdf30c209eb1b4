/*
 * A loading window around loadingControl that refuses to close until a cancellation or
 * StopProgress allows it. The show methods dim the main window, subscribe to the control's cancel
 * event and show the window, modally or not. A cancellation is forwarded to
 * CancellationRequestedEvent subscribers. StopProgress clears those subscribers and closes the
 * window on the dispatcher.
 */
using System.ComponentModel;
using System.Windows;

namespace Zalbezo.Common.WPF.Controls.Popups;

public partial class CircularLoadingPopup
{
    public CircularLoadingPopup(string title, string message, bool cancellable = false, double? scale = null)
    {
        InitializeComponent();

        Title = title;
        loadingControl.InitializeDefaults(message, cancellable);

        // Both dimensions are multiplied by the same factor; for example, 1.5 turns a 200 by 100
        // window into 300 by 150.
        if (scale.HasValue)
        {
            Height *= (double)scale;
            Width *= (double)scale;
        }
    }

    bool canClose;

    public event CancelEventHandler CancellationRequestedEvent;

    private void ProgressBarControl_CancellationRequestedEvent(object sender, CancelEventArgs e)
    {
        // Set before forwarding, so a subscriber that closes the window in response is not blocked
        // by Window_Closing.
        canClose = true;
        CancellationRequestedEvent?.Invoke(this, new CancelEventArgs(true));
    }

    private void Window_Closing(object sender, CancelEventArgs e)
    {
        e.Cancel = !canClose;

        if (canClose)
        {
            Application.Current.MainWindow.Opacity = 100;
        }
    }

    public void ShowProgress(bool show = true)
    {
        if (show)
        {
            Application.Current.MainWindow.Opacity = 0.5;
        }
        else
        {
            // With show set to false the dialog is still modal but fully transparent, and the main
            // window is not dimmed.
            AllowsTransparency = true;
            this.Opacity = 0;
        }

        loadingControl.CancellationRequestedEvent += ProgressBarControl_CancellationRequestedEvent;
        canClose = false;
        ShowDialog();
    }

    public void ShowProgressDoNotBlockThread()
    {
        Application.Current.MainWindow.Opacity = 0.5;

        loadingControl.CancellationRequestedEvent += ProgressBarControl_CancellationRequestedEvent;
        canClose = false;
        // Show returns at once, so the window stays open until StopProgress or a cancellation lets
        // it close.
        Show();
    }

    public void StopProgress()
    {
        CancellationRequestedEvent = null;

        Application.Current.Dispatcher.Invoke(() =>
        {
            loadingControl.CancellationRequestedEvent -= ProgressBarControl_CancellationRequestedEvent;
            canClose = true;
            Close();
        });
    }
}
