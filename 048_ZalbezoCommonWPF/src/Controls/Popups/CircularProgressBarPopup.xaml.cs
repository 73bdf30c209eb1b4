/*
 * A progress window around progressBarControl that refuses to close until a cancellation or
 * StopProgress allows it. SetProgress and SetMessage pass straight through to the control. The
 * show methods dim the main window and subscribe to the control's cancel event, which is forwarded
 * to CancellationRequestedEvent. StopProgress clears subscribers and closes the window on the
 * dispatcher.
 */
using System.ComponentModel;
using System.Windows;

namespace Zalbezo.Common.WPF.Controls.Popups;

public partial class CircularProgressBarPopup
{
    public CircularProgressBarPopup(string title, string message, bool cancellable = false, double? scale = null)
    {
        InitializeComponent();

        Title = title;
        progressBarControl.InitializeDefaults(message, cancellable);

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
        // Lets Window_Closing accept a close that a subscriber triggers while handling the
        // cancellation.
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

    public void SetProgress(double percent)
    {
        progressBarControl.SetProgress(percent);
    }

    /// <summary>
    /// Both overloads forward unchanged, so callers can pass a whole or a fractional percentage
    /// without casting.
    /// </summary>
    public void SetProgress(int percent)
    {
        progressBarControl.SetProgress(percent);
    }

    public void SetMessage(string message)
    {
        progressBarControl.SetMessage(message);
    }

    public void ShowProgress(bool show = true)
    {
        if (show)
        {
            Application.Current.MainWindow.Opacity = 0.5;
        }
        else
        {
            AllowsTransparency = true;
            this.Opacity = 0;
        }

        // Paired with the removal in StopProgress. Each show call adds one more subscription, and
        // StopProgress removes only one.
        progressBarControl.CancellationRequestedEvent += ProgressBarControl_CancellationRequestedEvent;
        canClose = false;
        ShowDialog();
    }

    public void ShowProgressDoNotBlockThread()
    {
        Application.Current.MainWindow.Opacity = 0.5;

        progressBarControl.CancellationRequestedEvent += ProgressBarControl_CancellationRequestedEvent;
        canClose = false;
        // Show returns at once, so the caller's thread continues and StopProgress is what closes
        // the window.
        Show();
    }

    public void StopProgress()
    {
        CancellationRequestedEvent = null;

        Application.Current.Dispatcher.Invoke(() =>
        {
            progressBarControl.CancellationRequestedEvent -= ProgressBarControl_CancellationRequestedEvent;
            canClose = true;
            Close();
        });
    }
}
