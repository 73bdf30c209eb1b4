/*
 * Event arguments for dropping old data from XY series. The base holds DroppedBeforeX and
 * ExistingDataPointMinX, which stay NaN until assigned. Each of the nine subclasses adds only a
 * Series field typed to one series kind, so a handler gets a typed reference without casting.
 */
using System.Xml.Serialization;
using Arction.Wpf.ChartingMVVM.Annotations;
namespace Arction.Wpf.ChartingMVVM.SeriesXY
{
    /// <summary>
    /// Abstract, so only the typed subclasses can be created.
    /// </summary>
    public abstract class OldDataDroppedEventArgs : ChartEventArgs
    {
        public double DroppedBeforeX = double.NaN;
        public double ExistingDataPointMinX = double.NaN;
    }

    public class OldDataDroppedBarSeriesEventArgs : OldDataDroppedEventArgs
    {
        public BarSeries Series;
    }

    public class OldDataDroppedHighLowSeriesBaseEventArgs : OldDataDroppedEventArgs
    {
        public HighLowSeriesBase Series;
    }

    public class OldDataDroppedPointLineSeriesEventArgs : OldDataDroppedEventArgs
    {
        public PointLineSeries Series;
    }

    public class OldDataDroppedSampleDataSeriesEventArgs : OldDataDroppedEventArgs
    {
        public SampleDataSeries Series;
    }

    public class OldDataDroppedStockSeriesEventArgs : OldDataDroppedEventArgs
    {
        public StockSeries Series;
    }

    public class OldDataDroppedSampleDataBlockSeriesEventArgs : OldDataDroppedEventArgs
    {
        public SampleDataBlockSeries Series;
    }

    public class OldDataDroppedLiteLineSeriesEventArgs : OldDataDroppedEventArgs
    {
        public LiteLineSeries Series;
    }

    public class OldDataDroppedLiteFreeFormLineSeriesEventArgs : OldDataDroppedEventArgs
    {
        public LiteFreeformLineSeries Series;
    }

    public class OldDataDroppedDigitalLineSeriesEventArgs : OldDataDroppedEventArgs
    {
        public DigitalLineSeries Series;
    }
}
