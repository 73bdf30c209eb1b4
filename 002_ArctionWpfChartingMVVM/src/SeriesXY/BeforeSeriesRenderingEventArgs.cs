/*
 * Event arguments that name the XY series about to render and carry a CancelSeriesRendering flag
 * that handlers can set.
 */
using System.Xml.Serialization;
using Arction.Wpf.ChartingMVVM.Annotations;
using ArctionLineStyle = Arction.Wpf.ChartingMVVM.LineStyle;
namespace Arction.Wpf.ChartingMVVM.SeriesXY
{
    public class BeforeSeriesRenderingEventArgs : ChartEventArgs
    {
        public SeriesBaseXY Series;
        public bool CancelSeriesRendering;
    }

}
