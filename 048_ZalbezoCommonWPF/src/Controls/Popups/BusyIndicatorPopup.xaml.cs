/*
 * Wraps an inner BusyIndicator control in a modal window that appears after a 100 ms
 * DispatcherTimer delay, unless it is shown immediately. SetFree stops the timer and either closes
 * at once or waits for the inner control's close button. Only CloseWindow sets canClose, and that
 * flag is what lets the Closing handler accept a close.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Threading;

namespace Zalbezo.Common.WPF.Controls.Popups;

public partial class BusyIndicatorPopup
{
    public BusyIndicatorPopup(bool cancellable = false)
    {
        InitializeComponent();

        canClose = false;
        BusyIndicator.CancellationRequestedEvent += BusyIndicator_CancellationRequestedEvent;
        BusyIndicator.CloseButtonClickedEvent += BusyIndicator_CloseButtonClickedEvent;
        BusyIndicator.SetCancelButton(cancellable);

        _timer = new DispatcherTimer() { Interval = new TimeSpan(0, 0, 0, 0, 100) };
        _timer.Tick += Timer_Tick;
    }

    bool canClose;

    public event CancelEventHandler CancellationRequestedEvent;

    private readonly DispatcherTimer _timer;

    private void Timer_Tick(object sender, EventArgs e)
    {
        if (Application.Current.MainWindow != null)
        {
            Application.Current.MainWindow.Opacity = 0.5;
        }

        canClose = false;
        // The timer is stopped before ShowDialog, which blocks this handler until the window
        // closes, so the tick does not repeat behind the open dialog.
        _timer.Stop();
        BusyIndicator.SetBusy(true);
        ShowDialog();
    }

    private void BusyIndicator_CloseButtonClickedEvent(object sender, EventArgs e)
    {
        CloseWindow();
    }

    private void BusyIndicator_CancellationRequestedEvent(object sender, CancelEventArgs e)
    {
        CancellationRequestedEvent?.Invoke(this, new CancelEventArgs(true));
    }

    public void SetFree(bool waitForCloseButton = false)
    {
        // Because the timer is stopped first, a SetFree within 100 ms of SetBusy means the dialog
        // is never shown.
        _timer.Stop();
        BusyIndicator.SetFree(waitForCloseButton);

        // With waitForCloseButton set, the window stays open until the inner control's
        // CloseButtonClickedEvent closes it.
        if (!waitForCloseButton)
        {
            CloseWindow();
        }
    }

    private void CloseWindow()
    {
        // Runs on the application dispatcher, so SetFree can be called from a worker thread.
        Application.Current.Dispatcher.Invoke(()=>
        {
            CancellationRequestedEvent = null;
            canClose = true;
            _timer.Stop();
            Close();
        }); 
    }

    public void SetBusy(bool immediately = false)
    {
        if (immediately)
        {
            Timer_Tick(null, null);
            return;
        }

        _timer.Start();
    }

    public void SetProgress(double progressValue, string description)
    {
        BusyIndicator.SetProgress(progressValue, description);
    }

    public void SetDescription(string description)
    {
        BusyIndicator.SetDescription(description);
    }

    public void SetTitle(string title)
    {
        BusyIndicator.SetTitle(title);
    }

    private void Window_Closing(object sender, CancelEventArgs e)
    {
        e.Cancel = !canClose;

        if (!canClose)
        {
            return;
        }

        if (Application.Current.MainWindow != null)
        {
            Application.Current.MainWindow.Opacity = 1;
        }
    }
}
