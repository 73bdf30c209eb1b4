// Stand-in for the LightningChart WPF XY series (Arction.Wpf.Charting.SeriesXY): hold the data and settings that
// the callers give them; nothing is drawn.
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using Arction.Wpf.Charting.Axes;
using Arction.Wpf.Charting.EventMarkers;
using Arction.Wpf.Charting.Titles;
using Arction.Wpf.Charting.Views.ViewXY;

namespace Arction.Wpf.Charting.SeriesXY
{
    public abstract class SeriesBaseXY : DependencyObject, IDisposable
    {
        protected SeriesBaseXY() { }

        protected SeriesBaseXY(ViewXY owner, AxisX axisX, AxisY axisY)
        {
            if (owner != null)
            {
                AssignXAxisIndex = Math.Max(0, owner.XAxes.IndexOf(axisX));
                AssignYAxisIndex = Math.Max(0, owner.YAxes.IndexOf(axisY));
            }
        }

        /// <summary>
        /// Neither mouse event is raised in this stub; LightningChart raises them when the user
        /// presses or releases a button over the series.
        /// </summary>
        public event MouseButtonEventHandler MouseDown;
        public event MouseButtonEventHandler MouseUp;

        public object Tag { get; set; }
        public bool Visible { get; set; } = true;
        public bool ShowInLegendBox { get; set; } = true;
        public bool AllowUserInteraction { get; set; } = true;
        public bool IncludeInAutoFit { get; set; } = true;
        public SeriesTitle Title { get; } = new SeriesTitle();
        public Highlight Highlight { get; set; }
        public int LegendBoxIndex { get; set; }
        internal int AssignXAxisIndex { get; set; }
        public int AssignYAxisIndex { get; set; }

        public void Dispose() { }
    }

    public abstract class PointLineSeriesBase : SeriesBaseXY
    {
        protected PointLineSeriesBase() { }
        protected PointLineSeriesBase(ViewXY owner, AxisX axisX, AxisY axisY) : base(owner, axisX, axisY) { }

        public LineStyle LineStyle { get; } = new LineStyle();
        public PointShapeStyle PointStyle { get; } = new PointShapeStyle();
        public bool LineVisible { get; set; } = true;
        public bool PointsVisible { get; set; }
        public List<SeriesEventMarker> SeriesEventMarkers { get; } = new List<SeriesEventMarker>();
    }

    public class SampleDataSeries : PointLineSeriesBase
    {
        public SampleDataSeries() { }
        public SampleDataSeries(ViewXY owner, AxisX axisX, AxisY axisY) : base(owner, axisX, axisY) { }

        public SampleFormat SampleFormat { get; set; }
        public double SamplingFrequency { get; set; } = 1;
        public double FirstSampleTimeStamp { get; set; }
        public double[] SamplesDouble { get; set; } = Array.Empty<double>();
        public bool CursorTrackEnabled { get; set; } = true;
        public bool DisableDragToAnotherAxis { get; set; }
        public PointsRenderOptimization PointsOptimization { get; set; }
        public int ScrollModePointsKeepLevel { get; set; }
        public bool ScrollingStabilizing { get; set; }

        /// <summary>
        /// Empty in this stub: nothing is redrawn when the data changes.
        /// </summary>
        public void InvalidateData() { }

        /// <summary>
        /// Ignores invalidateChart and redraws nothing; each call copies the stored samples and the
        /// new ones into a fresh array, so 3 stored plus 2 added gives 5.
        /// </summary>
        public void AddSamples(double[] samples, bool invalidateChart)
        {
            var all = new double[SamplesDouble.Length + samples.Length];
            SamplesDouble.CopyTo(all, 0);
            samples.CopyTo(all, SamplesDouble.Length);
            SamplesDouble = all;
        }

        public void Clear() => SamplesDouble = Array.Empty<double>();
        public void RemoveHighlight() => Highlight = Highlight.None;
    }

    public class PointLineSeries : PointLineSeriesBase
    {
        public PointLineSeries() { }
        public PointLineSeries(ViewXY owner, AxisX axisX, AxisY axisY) : base(owner, axisX, axisY) { }

        public SeriesPoint[] Points { get; set; } = Array.Empty<SeriesPoint>();

        /// <summary>The data point nearest to <paramref name="xValue"/> along X.</summary>
        public LineSeriesValueSolveResult SolveYValueAtXValue(double xValue)
        {
            if (Points.Length == 0)
                return new LineSeriesValueSolveResult { SolveStatus = LineSeriesSolveStatus.NoData };
            int nearest = 0;
            // Only the nearest point's index is found, and this stub solves no Y value; a tie goes
            // to the earlier point because the test is strict, so points at X 1 and 3 with xValue
            // 2 give index 0.
            for (int i = 1; i < Points.Length; i++)
                if (Math.Abs(Points[i].X - xValue) < Math.Abs(Points[nearest].X - xValue))
                    nearest = i;
            return new LineSeriesValueSolveResult { SolveStatus = LineSeriesSolveStatus.Success, NearestDataPointIndex = nearest };
        }
    }

    public struct LineSeriesValueSolveResult
    {
        public LineSeriesSolveStatus SolveStatus { get; set; }
        public int NearestDataPointIndex { get; set; }
    }

    public class FreeformPointLineSeries : PointLineSeriesBase
    {
        public FreeformPointLineSeries() { }
        public FreeformPointLineSeries(ViewXY owner, AxisX axisX, AxisY axisY) : base(owner, axisX, axisY) { }

        public SeriesPoint[] Points { get; set; } = Array.Empty<SeriesPoint>();
    }

    public class AreaSeries : SeriesBaseXY
    {
        public AreaSeries() { }
        public AreaSeries(ViewXY owner, AxisX axisX, AxisY axisY) : base(owner, axisX, axisY) { }

        public AreaSeriesPoint[] Points { get; set; } = Array.Empty<AreaSeriesPoint>();
        public System.Windows.Media.Color SimpleHighlightColor { get; set; }

        public void AddValues(AreaSeriesPoint[] points)
        {
            var all = new AreaSeriesPoint[Points.Length + points.Length];
            Points.CopyTo(all, 0);
            points.CopyTo(all, Points.Length);
            Points = all;
        }

        public void Clear() => Points = Array.Empty<AreaSeriesPoint>();
        public Fill Fill { get; } = new Fill();
        public LineStyle LineStyle { get; } = new LineStyle();
    }

    public class BarSeries : SeriesBaseXY
    {
        public BarSeries() { }
        public BarSeries(ViewXY owner, AxisX axisX, AxisY axisY) : base(owner, axisX, axisY) { }

        /// <summary>
        /// Never raised in this stub; LightningChart raises them as the mouse moves onto and off a
        /// bar.
        /// </summary>
        public event MouseEventHandler MouseOverOn;
        public event MouseEventHandler MouseOverOff;

        public BarSeriesValue[] Values { get; set; } = Array.Empty<BarSeriesValue>();
        public double BarThickness { get; set; }
        public BarLabelStyle LabelStyle { get; } = new BarLabelStyle();
        public Fill Fill { get; } = new Fill();
    }

    public class IntensityGridSeries : SeriesBaseXY
    {
        public IntensityGridSeries(ViewXY owner, AxisX axisX, AxisY axisY) : base(owner, axisX, axisY) { }

        public double[,] Data { get; set; }
        public ValueRangePalette ValueRangePalette { get; set; }
        private double _rangeMinX, _rangeMaxX, _rangeMinY, _rangeMaxY;

        public void SetRangesXY(double minX, double maxX, double minY, double maxY)
        {
            _rangeMinX = minX; _rangeMaxX = maxX; _rangeMinY = minY; _rangeMaxY = maxY;
        }
    }

    public class PolygonSeries : SeriesBaseXY
    {
        public PolygonSeries(ViewXY owner, AxisX axisX, AxisY axisY) : base(owner, axisX, axisY) { }

        public PointDoubleXY[] Points { get; set; } = Array.Empty<PointDoubleXY>();
        public Fill Fill { get; } = new Fill();
        public LineStyle Border { get; } = new LineStyle();
    }

    public struct BarSeriesValue
    {
        public double Location { get; set; }
        public double Value { get; set; }
        public string Text { get; set; }
        public object Tag { get; set; }
    }

    public class BarLabelStyle
    {
        public double Angle { get; set; }
        public BarsTitleHorizontalAlign HorizAlign { get; set; }
        public BarsTitleVerticalAlign VerticalAlign { get; set; }
        public bool Outside { get; set; }
    }

    public class SeriesTitle : TitleBase
    {
        public bool AllowDragging { get; set; }
        public bool AutoPlacement { get; set; }
        public double Angle { get; set; }
        public AlignmentHorizontal HorizontalAlign { get; set; }
        public AlignmentVertical VerticalAlign { get; set; }
    }

    public class Band : DependencyObject
    {
        private double _valueBegin;
        private double _valueEnd;

        public Band() { }
        public Band(ViewXY owner, AxisX axisX, AxisY axisY) { }

        public event EventHandler<ValuesChangedEventArgs> ValuesChanged;
        /// <summary>
        /// None of these three user events is raised in this stub, since nothing can be dragged,
        /// resized or clicked; only ValuesChanged fires, and only from SetValues.
        /// </summary>
        public event MouseEventHandler DraggedByUser;
        public event EventHandler<BandResizedByUserEventArgs> ResizedByUser;
        public event MouseButtonEventHandler MouseDoubleClick;

        public double ValueBegin
        {
            get => _valueBegin;
            set => SetValues(value, _valueEnd);
        }

        public double ValueEnd
        {
            get => _valueEnd;
            set => SetValues(_valueBegin, value);
        }

        public void SetValues(double valueBegin, double valueEnd)
        {
            if (UseLimits)
            {
                valueBegin = Math.Clamp(valueBegin, MinLimit, MaxLimit);
                valueEnd = Math.Clamp(valueEnd, MinLimit, MaxLimit);
            }
            if (valueBegin == _valueBegin && valueEnd == _valueEnd)
                return;
            _valueBegin = valueBegin;
            _valueEnd = valueEnd;
            ValuesChanged?.Invoke(this, new ValuesChangedEventArgs(valueBegin, valueEnd));
        }

        public object Tag { get; set; }
        public bool Visible { get; set; } = true;
        public bool Behind { get; set; }
        public AxisBinding Binding { get; set; }
        public Fill Fill { get; } = new Fill();
        public Color BorderColor { get; set; }
        public SeriesTitle Title { get; } = new SeriesTitle();
        public bool ShowInLegendBox { get; set; } = true;
        public bool AllowUserInteraction { get; set; } = true;
        public bool AllowMoveByUser { get; set; } = true;
        public bool AllowResizeByUser { get; set; } = true;
        public bool DisableDragToAnotherAxis { get; set; }
        public bool UseLimits { get; set; }
        public double MinLimit { get; set; }
        public double MaxLimit { get; set; }
    }

    public class BandResizedByUserEventArgs : EventArgs { }

    public class ValuesChangedEventArgs : EventArgs
    {
        public ValuesChangedEventArgs(double newBeginValue, double newEndValue)
        {
            NewBeginValue = newBeginValue; NewEndValue = newEndValue;
        }
        public double NewBeginValue { get; }
        public double NewEndValue { get; }
    }

}
