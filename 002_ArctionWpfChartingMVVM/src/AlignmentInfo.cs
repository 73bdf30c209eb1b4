/*
 * Holds a horizontal and vertical alignment plus a position point, and the position field is
 * marked NonSerialized.
 */
using Arction.Wpf.ChartingMVVM.Views;
using System;

namespace Arction.Wpf.ChartingMVVM
{
    class AlignmentInfo
    {
        public Alignment HorizontalAlignment;
        public Alignment VerticalAlignment;
        [NonSerialized]
        public RenderingDefinitions.PointFloat Position;
        public AlignmentInfo() { }
    }
}
