/*
 * Wraps an inner BusyIndicator element and exposes IsBusy, Message, Percent and ContentOne as
 * dependency properties. Message defaults to "work is continuing" and Percent to "0". Only IsBusy
 * has a change callback, and it inverts the inner indicator's state rather than copying the new
 * value.
 */
using System.Windows;
using System.Windows.Controls;

namespace Zalbezo.Common.WPF.Controls.Input.ProgressBars
{
	/// <summary>
	/// Interaction logic for BusyIndicatorControl.xaml
	/// </summary>
	/// <remarks>
	/// Original Namespace:
	/// namespace Zalbezo.Common.WPF.Controls.Input.ProgressBars
	/// </remarks>
	public partial class BusyIndicatorControl : UserControl
	{
		#region Dependency Properties

		public static readonly DependencyProperty ContentOneProperty = DependencyProperty.Register("ContentOne",
			typeof(object), typeof(BusyIndicatorControl));
		
		public static readonly DependencyProperty IsBusyProperty = DependencyProperty.Register(nameof(IsBusy), typeof(bool),
			typeof(BusyIndicatorControl), new PropertyMetadata(OnIsBusyChanged));

		public static readonly DependencyProperty MessageProperty = DependencyProperty.Register(nameof(Message),
			typeof(string), typeof(BusyIndicatorControl), new PropertyMetadata("work is continuing"));

		public static readonly DependencyProperty PercentProperty = DependencyProperty.Register(nameof(Percent),
			typeof(string), typeof(BusyIndicatorControl), new PropertyMetadata("0"));

		#endregion

		private static void OnIsBusyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			(d as BusyIndicatorControl).ToggleBusiness();
		}

		#region Public Properties

		public bool IsBusy
		{
			get => (bool)GetValue(IsBusyProperty);
			set => SetValue(IsBusyProperty, value);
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

		/// <summary>
		/// Each real change of IsBusy flips the inner indicator once, so the two stay matched only
		/// while nothing else sets the inner state. Example: IsBusy going from false to true flips
		/// the inner indicator from false to true.
		/// </summary>
		public void ToggleBusiness()
		{
			this.BusyIndicator.IsBusy = !BusyIndicator.IsBusy;
		}

		public BusyIndicatorControl()
		{
			this.InitializeComponent();
		}
	}
}
