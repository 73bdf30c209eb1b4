/*
 * Options read once by the SelectionAdorner constructor. A null PenBrush means LightSlateGray is
 * used.
 */
using System.Windows.Media;

namespace Zalbezo.Common.WPF.Adorners
{
    public class SelectionAdornerOptions
    {
        public bool IsFreeFormSelection { get; set; } = false;
        public bool IsLineDrawnForRectangularSelection { get; set; }
        public SolidColorBrush PenBrush { get; set; } = null;
    }
}
