/*
 * Public highlight contract: set, remove and query highlight state, hold a Highlight value, and
 * announce state changes through an event.
 */
using System.ComponentModel;

namespace Arction.Wpf.ChartingMVVM
{
	public interface IHighlightingItem
	{
		void SetHighlight();
		void RemoveHighlight();
		bool IsHighlighted();
		Highlight Highlight { get; set; }
		[Description("Item highlighted state is changed.")]
		event HighlightedStateEventHandler HighlightedStateChanged;
	}
}
