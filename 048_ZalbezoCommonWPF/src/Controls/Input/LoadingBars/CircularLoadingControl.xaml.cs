/*
 * Shows a message with an optional cancel button. InitializeDefaults fills in the text and sets
 * whether the button appears, and a click raises CancellationRequestedEvent with Cancel set to
 * true. The control stops nothing itself, so subscribers must act on the request.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Application = System.Windows.Application;
using System.ComponentModel;

namespace Zalbezo.Common.WPF.Controls.Input.LoadingBars
{
	/// <summary>
	/// Interaction logic for CircularLoadingControl.xaml
	/// </summary>
	/// <remarks>
	/// Original Namespace:
	/// namespace Zalbezo.Common.WPF.Controls.Input.LoadingBars
	/// </remarks>
	public partial class CircularLoadingControl : UserControl
	{
		public event CancelEventHandler CancellationRequestedEvent;

		public CircularLoadingControl()
		{
			InitializeComponent();
		}

		public void InitializeDefaults(String message, bool cancellable)
		{
			progressMessage.Text = message;
			this.CancelButton.Visibility = cancellable ? Visibility.Visible : Visibility.Collapsed;
		}

		private void ClickedOnCancelButton(object sender, RoutedEventArgs e)
		{
			// Nothing is raised when no handler is attached.
			if (this.CancellationRequestedEvent != null)
			{
				this.CancellationRequestedEvent(this, new CancelEventArgs(true));
			}
		}
	}
}
