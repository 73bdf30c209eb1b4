/*
 * A modal busy window whose Closing handler cancels every close until SetFree allows it. SetBusy
 * dims the main window and shows the dialog. SetFree can be called from any thread: it clears
 * cancel subscribers and closes the window, and the Closing handler then restores the main
 * window's opacity.
 */
using System.ComponentModel;
using System.Windows;

namespace Zalbezo.Common.WPF.Controls.Popups;

public partial class BusyIndicator
{
    public BusyIndicator(string description, bool cancellable = false)
    {
        InitializeComponent();

        this.canClose = false;
        busyIndicator.Header = description;

        CancelButton.Visibility = cancellable ? Visibility.Visible : Visibility.Collapsed;

        _busyLocker = new object();
    }

    private bool canClose;

    public event CancelEventHandler CancellationRequestedEvent;

    private object _busyLocker;

    private void ClickedOnCancelButton(object sender, RoutedEventArgs e)
    {
        // Only reports the request to subscribers; the window stays open until SetFree is called.
        CancellationRequestedEvent?.Invoke(this, new CancelEventArgs(true));
    }

    public void SetFree()
    {
        Dispatcher.Invoke(() =>
        {
            lock (_busyLocker)
            {
                // Makes repeated SetFree calls harmless, because once IsBusy is false the window
                // has already been closed.
                if (!busyIndicator.IsBusy)
                {
                    return;
                }

                CancellationRequestedEvent = null;
                this.canClose = true;
                busyIndicator.IsBusy = false;
                Close();
            }
        });
    }

    public void SetBusy()
    {
        lock (_busyLocker)
        {
            Application.Current.MainWindow.Opacity = 0.5;

            this.canClose = false;
            busyIndicator.IsBusy = true;
            // ShowDialog blocks here with the lock held. SetFree can still enter the lock because
            // its Invoke runs on this same UI thread, and lock is reentrant.
            ShowDialog();
        }
    }

    private void Window_Closing(object sender, CancelEventArgs e)
    {
        e.Cancel = !canClose;

        if (canClose)
        {
            Application.Current.MainWindow.Opacity = 1;
        }
    }
}
