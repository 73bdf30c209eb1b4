/*
 * Internal highlight hooks: raise the state-changed event for a given source, and apply or release
 * highlight.
 */
namespace Arction.Wpf.ChartingMVVM
{
	interface IHighlightingItemInt
	{
		bool InvokeHighlightedStateChangedEvent(HighlightStateSource source);
		void ApplyHighlight(bool value);
		void ReleaseHighlight(bool value);
	}
}
