/*
 * Plain data holder that pairs a description and a tooltip with selected and disabled flags.
 */
namespace Zalbezo.Common.WPF.Models
{
	public class SelectableEnumValue
	{
		public string ToolTip { get; set; }
		public string Description { get; set; }
		public bool IsSelected { get; set; }
		public bool IsDisabled { get; set; }
	}
}
