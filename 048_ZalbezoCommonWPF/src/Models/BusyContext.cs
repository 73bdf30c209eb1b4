/*
 * Holds a busy flag, a progress value, a header, a description and two button flags.
 */
using System.Windows;

namespace Zalbezo.Common.WPF.Models
{
	public class BusyContext
	{
		public bool IsBusy { get; set; } = false;
		public double ProgressValue { get; set; }
		public string Description { get; set; }
		public string Header { get; set; }
		public bool IsCancelButton { get; set; } = false;
		public bool IsEnableCloseButton { get; set; }

		/// <summary>
		/// The copy takes IsBusy, Description, Header and ProgressValue. Both button flags keep
		/// their false defaults in the copy.
		/// </summary>
		public BusyContext DeepCopy()
		{
			BusyContext busyContext = new()
			{
				IsBusy = IsBusy,
				Description = Description,
				Header = Header,
				ProgressValue = ProgressValue
			};

			return busyContext;
		}
	}
}
