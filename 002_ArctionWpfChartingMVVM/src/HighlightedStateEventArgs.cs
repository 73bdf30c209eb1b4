/*
 * Event data carrying a highlighting item, whether it is now highlighted and the source of the
 * state change; only code in this assembly can construct it.
 */
namespace Arction.Wpf.ChartingMVVM
{
    public class HighlightedStateEventArgs : ChartEventArgs
    {
        private IHighlightingItem m_item;
        public bool IsHighlighted;
        public HighlightStateSource SourceType;

        internal HighlightedStateEventArgs(IHighlightingItem item, HighlightStateSource sourceType, bool isHighlighted)
        {
            this.m_item = item;
            this.SourceType = sourceType;
            this.IsHighlighted = isHighlighted;
        }
    }
}
