/*
 * Covers its hosted content with a progress area while work runs, driven either by the IsBusy,
 * Message, Percent and IsEnableCancel dependency properties or by direct calls. Going busy starts
 * a half-second timer whose single tick dims and disables the content and shows the progress area,
 * so work that finishes before the tick never shows it. SetFree stops that timer and restores the
 * content. The Cancel and Close buttons take turns: cancelling raises CancellationRequestedEvent
 * and offers Close, and Close frees the control and raises CloseButtonClickedEvent.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;
using System.Windows.Threading;

namespace Zalbezo.Common.WPF.Controls.Input.ProgressBars
{
	/// <summary>
	/// Interaction logic for BusyControl.xaml
	/// </summary>
	/// <remarks>
	/// Original Namespace:
	/// namespace Zalbezo.Common.WPF.Controls.Input.ProgressBars
	/// </remarks>
	public partial class BusyControl : UserControl
	{
		#region Dependency Properties

		public static readonly DependencyProperty ContentOneProperty = DependencyProperty.Register("ContentOne",
			typeof(object), typeof(BusyControl));

		public static readonly DependencyProperty IsBusyProperty = DependencyProperty.Register(nameof(IsBusy),
			typeof(bool), typeof(BusyControl), new PropertyMetadata(OnIsBusyChanged));

		public static readonly DependencyProperty IsEnableCancelProperty = DependencyProperty.Register("IsEnableCancel",
			typeof(bool), typeof(BusyControl), new PropertyMetadata(OnIsEnableCancelChanged));

		public static readonly DependencyProperty MessageProperty = DependencyProperty.Register(nameof(Message),
			typeof(string), typeof(BusyControl), new PropertyMetadata(OnMessageChanged));

		public static readonly DependencyProperty PercentProperty = DependencyProperty.Register(nameof(Percent),
			typeof(string), typeof(BusyControl), new PropertyMetadata(OnPercentageChanged));

		#endregion

		private static void OnIsEnableCancelChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			(d as BusyControl).SetCancelButton((bool)e.NewValue);
		}

		

		private static void OnPercentageChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			(d as BusyControl).ProgressBar.Value = Convert.ToDouble(e.NewValue);
		}

		/// <summary>
		/// A null Message clears the text.
		/// </summary>
		private static void OnMessageChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			(d as BusyControl).ProgressDescription.Text = e.NewValue?.ToString();
		}

		/// <summary>
		/// WPF calls this only when IsBusy really changes, so setting true twice starts the delay
		/// timer once.
		/// </summary>
		private static void OnIsBusyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			(d as BusyControl).ToggleBusiness();
		}

		#region Public Properties

		public bool IsBusy
		{
			get => (bool)GetValue(IsBusyProperty);
			set => SetValue(IsBusyProperty, value);
		}

		

		public bool IsEnableCancel
		{
			get => (bool)GetValue(IsEnableCancelProperty);
			set => SetValue(IsEnableCancelProperty, value);
		}

		public object ContentOne
		{
			get => GetValue(ContentOneProperty);
			set => SetValue(ContentOneProperty, value);
		}

		public string Message
		{
			get => (string)GetValue(MessageProperty);
			set => SetValue(MessageProperty, value);
		}

		public string Percent
		{
			get => (string)GetValue(PercentProperty);
			set => SetValue(PercentProperty, value);
		}

		#endregion

		public event CancelEventHandler CancellationRequestedEvent;

		public event EventHandler CloseButtonClickedEvent;

		public void ToggleBusiness()
		{
			if (IsBusy)
			{
				SetBusy();
			}
			else
			{
				SetFree();
			}
		}

		private object _busyLock = new();

		// Define a timer to wait some time before bubbling up BusyIndicator of the view
		DispatcherTimer timer;

		public BusyControl()
		{
			InitializeComponent();

			// Runs before IsEnableCancel can be set, so both buttons start hidden.
			UpdateButtonStatus();

			timer = new DispatcherTimer();
			timer.Interval = new TimeSpan(0, 0, 0, 0, 500); // This timer waits 0.5 seconds

			timer.Tick += Timer_Tick;
		}

		/// <summary>
		/// Stopping after the first tick makes the timer fire once per SetBusy.
		/// </summary>
		private void Timer_Tick(object? sender, EventArgs e)
		{
			_busy();
			timer.Stop();
		}

		void _busy()
		{
			ProgressArea.Visibility = Visibility.Visible;

			ContentPresenter.IsEnabled = false;
			ContentPresenter.Opacity = 0.5;
		}

		public void SetTitle(string title)
		{
			Header.Content = title;
		}

		public void SetDescription(string description)
		{
			ProgressDescription.Text = description;
		}

		/// <summary>
		/// Runs synchronously on the UI thread so background work can report progress. Omitting
		/// description clears the text.
		/// </summary>
		public void SetProgress(double progressValue, string? description = null)
		{
			Application.Current.Dispatcher.Invoke(
				new Action(() =>
				{
					ProgressBar.Value = progressValue;
					ProgressDescription.Text = description;
				}));
		}

		public void SetBusy(bool dontWait = false)
		{
			UpdateButtonStatus();
			// dontWait shows the overlay at once instead of after 500 ms.
			if (dontWait) _busy(); else timer.Start();
		}

		public void SetFree(bool waitForCloseButton = false)
		{
			// Stopping first cancels a pending delayed overlay, so a quick busy-then-free pair
			// shows nothing.
			timer.Stop();
				Application.Current.Dispatcher.Invoke(
					new Action(() =>
					{
						try
						{
							// Keeps the overlay up and offers Close instead of Cancel.
							// ClickedOnCloseButton then calls SetFree without the flag to dismiss
							// it.
							if (waitForCloseButton)
							{
								CloseButton.Visibility = Visibility.Visible;
								CancelButton.Visibility = Visibility.Collapsed;
							}
							else
							{
								// Dropping every cancel subscriber keeps handlers from one busy
								// session from firing in the next.
								CancellationRequestedEvent = null;

								ProgressArea.Visibility = Visibility.Collapsed;

								ContentPresenter.Opacity = 1;
								ContentPresenter.IsEnabled = true;
							}
						}
						catch (Exception e)
						{
							Console.WriteLine(e);
							throw;
						}
					}));
			
		}

		private void ClickedOnCloseButton(object sender, RoutedEventArgs e)
		{
			this.SetFree();

			if (this.CloseButtonClickedEvent != null)
			{
				this.CloseButtonClickedEvent(this, e);
			}
		}

		private void ClickedOnCancelButton(object sender, RoutedEventArgs e)
		{
			// After the request is raised the overlay stays and only the buttons swap, so it
			// remains until SetFree or Close.
			if (this.CancellationRequestedEvent != null)
			{
				this.CancellationRequestedEvent(this, new CancelEventArgs(true));
			}

			CloseButton.Visibility = Visibility.Visible;
			CancelButton.Visibility = Visibility.Collapsed;
		}

		public void SetCancelButton(bool isEnableCancel)
		{
			_isEnableCancel = isEnableCancel;
			UpdateButtonStatus();
		}

		/// <summary>
		/// Hides Close every time, which is why SetBusy calls it to start each session with only
		/// the Cancel setting applied.
		/// </summary>
		private void UpdateButtonStatus()
		{
			CloseButton.Visibility = Visibility.Collapsed;
			CancelButton.Visibility = _isEnableCancel ? Visibility.Visible : Visibility.Collapsed;
		}

		private bool _isEnableCancel;
	}
}
