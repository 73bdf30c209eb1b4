/*
 * Declares the argument classes for series events as plain public fields that the raising code
 * fills in and may read back. Value fields start at NaN, so a value the raiser never set stays
 * NaN. ConstantLine.SetValue reads ValueChangedEventArgs.CancelRendering back after the handlers
 * run. Each OldDataDropped subclass adds a typed Series field to the shared dropped-range fields.
 */
using System.Windows.Forms;
using Arction.RenderingDefinitions;
using Arction.WinForms.Charting.Axes;
using Arction.RenderingEngine;
using System.Diagnostics.CodeAnalysis;
using Arction.WinForms.Charting.Titles;
using Arction.WinForms.Charting.Views.ViewXY;

namespace Arction.WinForms.Charting.SeriesXY
{
	public class BandResizedByUserEventArgs : ChartEventArgs
	{
		public Band Band;
		/// <summary>
		/// Both band edges start at NaN until they are filled in.
		/// </summary>
		public double ValueBegin = double.NaN;
		public double ValueEnd = double.NaN;
		public bool CancelRendering;
	}
	public class ValuesChangedEventArgs : ChartEventArgs
	{
		public bool CancelRendering;
		public Band Band;
		public double NewBeginValue = double.NaN;
		public double NewEndValue = double.NaN;
	}
	/// <summary>
	/// ConstantLine.SetValue sets NewValue, ConstantLine and a false CancelRendering, then reads
	/// CancelRendering back after the handlers run.
	/// </summary>
	public class ValueChangedEventArgs : ChartEventArgs
	{
		public bool CancelRendering;
		public ConstantLine ConstantLine;
		public double NewValue = double.NaN;
	}
	public class CustomLinePointColoringAndShapingEventArgs : CustomLinePointColoringAndShapingBaseEventArgs
	{
		public PointLineSeriesBase Series;
	}
	/// <summary>
	/// The series being rendered travels with a cancel flag a handler can set.
	/// </summary>
	public class BeforeSeriesRenderingEventArgs : ChartEventArgs
	{
		public bool CancelSeriesRendering;
		public SeriesBaseXY Series;
	}
	public class CustomStockDataAppearanceEventArgs : ChartEventArgs
	{
		public int[] BarDownColors;
		public int[] BarUpColors;
		public int[] CandleFillDownColors;
		public int[] CandleFillDownGradientColors;
		public int[] CandleFillUpColors;
		public int[] CandleFillUpGradientColors;
		public StockSeriesData[] Data;
		public int[] ItemWidths;
	}
	/// <summary>
	/// Abstract base, so only the typed subclasses below are created. Both X fields default to NaN.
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
