/*
 * Shows a circular progress bar with a message, a numeric label and an optional cancel button.
 * InitializeDefaults resets it, and the SetProgress overloads and SetMessage update it through the
 * application dispatcher so background threads can call them. The cancel button raises
 * CancellationRequestedEvent.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Application = System.Windows.Application;
using System.ComponentModel;

namespace Zalbezo.Common.WPF.Controls.Input.ProgressBars
{
	/// <summary>
	/// Interaction logic for CircularProgressBarControl.xaml
	/// </summary>
	/// <remarks>
	/// Original Namespace:
	/// namespace Zalbezo.Common.WPF.Controls.Input.ProgressBars
	/// </remarks>
	public partial class CircularProgressBarControl : UserControl
	{
		public event CancelEventHandler CancellationRequestedEvent;

		public CircularProgressBarControl()
		{
			InitializeComponent();
		}

		public void InitializeDefaults(String message, bool cancellable)
		{
			progressMessage.Text = message;
			progressText.Text = "...";

			// Resetting to zero with a placeholder label keeps a reused control from showing the
			// previous value.
			progressBar.Value = 0;

			this.CancelButton.Visibility = cancellable ? Visibility.Visible : Visibility.Collapsed;
		}

		private void ClickedOnCancelButton(object sender, RoutedEventArgs e)
		{
			if (this.CancellationRequestedEvent != null)
			{
				this.CancellationRequestedEvent(this, new CancelEventArgs(true));
			}
		}

		public void SetProgress(double percent)
		{
			Application.Current.Dispatcher.Invoke(
				new Action(() =>
				{
					progressText.Visibility = Visibility.Visible;
					// Only the top is clamped: with Maximum 100, a percent of 130 shows 100 on
					// both bar and label, while a negative value passes through unchanged.
					progressBar.Value = Math.Min(percent, progressBar.Maximum);
					progressText.Text = Math.Min(percent, progressBar.Maximum).ToString();
				}));
		}

		public void SetProgress(int percent)
		{
			Application.Current.Dispatcher.Invoke(
				new Action(() =>
				{
					progressText.Visibility = Visibility.Visible;
					progressBar.Value = Math.Min(percent, progressBar.Maximum);
					progressText.Text = Math.Min(percent, progressBar.Maximum).ToString();
				}));
		}

		public void SetMessage(string message)
		{
			Application.Current.Dispatcher.Invoke(
				new Action(() =>
				{
					progressMessage.Text = message;
				}));
		}
	
}
}
