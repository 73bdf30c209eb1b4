/*
 * Point coloring and shaping arguments that add the PointLineSeriesBase series involved to the
 * base arguments.
 */
using System.Xml.Serialization;
using ArctionLineStyle = Arction.Wpf.ChartingMVVM.LineStyle;
namespace Arction.Wpf.ChartingMVVM.SeriesXY
{
    public class CustomLinePointColoringAndShapingEventArgs : CustomLinePointColoringAndShapingBaseEventArgs
    {
        public PointLineSeriesBase Series;
    }
}
