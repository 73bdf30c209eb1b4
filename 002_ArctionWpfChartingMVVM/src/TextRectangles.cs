/*
 * Pairs Text with a list of RectangleRD; copying the struct shares one list rather than
 * duplicating it.
 */
using System.Collections.Generic;
using sysdrw2d = System.Drawing.Drawing2D;

using Arction.Wpf.ChartingMVVM;

namespace Arction.Wpf.ChartingMVVM
{
    internal struct TextRectangles
    {
        public string Text;
        public List<Arction.RenderingDefinitions.RectangleRD> Rectangles;
    }
}
