/*
 * Event arguments that pair an array of stock data items with integer arrays for bar and candle up
 * and down colors, gradient colors and item widths.
 */
using System.Xml.Serialization;
using Arction.Wpf.ChartingMVVM.Annotations;
namespace Arction.Wpf.ChartingMVVM.SeriesXY
{
    public class CustomStockDataAppearanceEventArgs : ChartEventArgs
    {
        public int[] BarUpColors;
        public int[] BarDownColors;
        public int[] ItemWidths;
        public int[] CandleFillUpColors;
        public int[] CandleFillUpGradientColors;
        public int[] CandleFillDownColors;
        public int[] CandleFillDownGradientColors;
        public StockSeriesData[] Data;
    }
}
