/*
 * Declares three collection types, each a ChildObjectCollection specialised to one item type:
 * LineSeriesCursor, DigitalLineSeries or LiteLineSeries. None adds members; each parameterless
 * constructor only calls the base constructor.
 */
using System.Windows;
using System.Diagnostics.CodeAnalysis;

using Arction.RenderingDefinitions;
using Arction.RenderingEngine;
using Arction.Wpf.ChartingMVVM;
using Arction.Wpf.ChartingMVVM.SeriesXY;

namespace Arction.Wpf.ChartingMVVM.Views.ViewXY
{
	public class LineSeriesCursorCollection : ChildObjectCollection<LineSeriesCursor>
	{
		public LineSeriesCursorCollection() : base()
		{

		}
	}
	public class DigitalLineSeriesCollection : ChildObjectCollection<DigitalLineSeries>
	{
		public DigitalLineSeriesCollection() : base()
		{

		}
	}
	public class LiteLineSeriesCollection : ChildObjectCollection<LiteLineSeries>
	{
		public LiteLineSeriesCollection() : base()
		{

		}
	}
}
