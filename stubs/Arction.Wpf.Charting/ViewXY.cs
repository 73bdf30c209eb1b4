// Stand-in for the LightningChart WPF XY view (Arction.Wpf.Charting.Views.ViewXY): the lists of axes, series,
// bands, annotations, legend boxes and cursors that the callers fill and read back; nothing is drawn.
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using Arction.Wpf.Charting.Annotations;
using Arction.Wpf.Charting.Axes;
using Arction.Wpf.Charting.EventMarkers;
using Arction.Wpf.Charting.SeriesXY;
using Arction.Wpf.Charting.Titles;

namespace Arction.Wpf.Charting.Views.ViewXY
{
    public class ViewXY
    {
        public ViewXY(LightningChart owner)
        {
            XAxes.Add(new AxisX(this));
            YAxes.Add(new AxisY(this));
            LegendBoxes.Add(new LegendBoxXY(this));
        }

        public event EventHandler<BeforeZoomingXYEventArgs> BeforeZooming;
        public event EventHandler<ZoomedXYEventArgs> Zoomed;

        public List<AxisX> XAxes { get; } = new List<AxisX>();
        public List<AxisY> YAxes { get; set; } = new List<AxisY>();
        public List<SampleDataSeries> SampleDataSeries { get; set; } = new List<SampleDataSeries>();
        public List<PointLineSeries> PointLineSeries { get; } = new List<PointLineSeries>();
        public List<FreeformPointLineSeries> FreeformPointLineSeries { get; } = new List<FreeformPointLineSeries>();
        public List<AreaSeries> AreaSeries { get; } = new List<AreaSeries>();
        public List<BarSeries> BarSeries { get; } = new List<BarSeries>();
        public List<Band> Bands { get; } = new List<Band>();
        public List<AnnotationXY> Annotations { get; } = new List<AnnotationXY>();
        public List<LegendBoxXY> LegendBoxes { get; } = new List<LegendBoxXY>();
        public List<LineSeriesCursor> LineSeriesCursors { get; set; } = new List<LineSeriesCursor>();
        public List<ChartEventMarker> ChartEventMarkers { get; } = new List<ChartEventMarker>();
        public AxisLayout AxisLayout { get; set; } = new AxisLayout();
        public ZoomPanOptions ZoomPanOptions { get; } = new ZoomPanOptions();
        public Fill GraphBackground { get; } = new Fill();
        public List<IntensityGridSeries> IntensityGridSeries { get; } = new List<IntensityGridSeries>();
        public List<PolygonSeries> PolygonSeries { get; } = new List<PolygonSeries>();
        public BarViewOptions BarViewOptions { get; } = new BarViewOptions();
        public GraphBorder Border { get; } = new GraphBorder();
        public Thickness Margins { get; set; }
        public bool AutoSpaceLegendBoxes { get; set; } = true;
        public bool DropOldSeriesData { get; set; }
        public bool DropOldEventMarkers { get; set; }

        /// <summary>Fits every X axis to the span of the sample data series assigned to it.</summary>
        public void ZoomToFit()
        {
            // Only SampleDataSeries and only X axes are fitted here, unlike LightningChart, whose
            // ZoomToFit also fits the Y axes to the data of every series type. A series with first
            // time stamp 2 and 1001 samples at 100 Hz gives the X range 2 to 2 + 1000 / 100 = 12.
            foreach (var series in SampleDataSeries)
            {
                if (series.AssignXAxisIndex >= XAxes.Count || series.SamplesDouble.Length == 0)
                    continue;
                double end = series.FirstSampleTimeStamp + (series.SamplesDouble.Length - 1) / series.SamplingFrequency;
                XAxes[series.AssignXAxisIndex].SetRange(series.FirstSampleTimeStamp, end);
            }
            // In this stub, Zoomed carries an empty XRanges list and BeforeZooming is never
            // raised. In LightningChart, the zoom events report the axes' new ranges.
            Zoomed?.Invoke(this, new ZoomedXYEventArgs());
        }
    }

    public class AxisLayout
    {
        public bool AutoAdjustMargins { get; set; }
        public XAxisAutoPlacement XAxisAutoPlacement { get; set; }
        public YAxisAutoPlacement YAxisAutoPlacement { get; set; }
        public bool XAxisTitleAutoPlacement { get; set; }
        public bool YAxisTitleAutoPlacement { get; set; }
        public YAxesLayout YAxesLayout { get; set; }
        public double SegmentsGap { get; set; }
        public double AutoAdjustAxisGap { get; set; }
        public XYAxisGridStrips AxisGridStrips { get; set; }
        public List<YAxisSegment> Segments { get; } = new List<YAxisSegment>();
    }

    public class BarViewOptions
    {
        public BarsGrouping Grouping { get; set; }
        public BarsOrientation Orientation { get; set; }
        public double BarSpacing { get; set; }
    }

    public class GraphBorder
    {
        public Color Color { get; set; }
        public bool RenderBehindSeries { get; set; }
    }

    public class YAxisSegment
    {
        public YAxisSegment(AxisLayout owner) { }
        public double Height { get; set; } = 1;
    }

    public class ZoomPanOptions
    {
        public WheelZooming WheelZooming { get; set; }
        public bool ShiftEnabled { get; set; }
        public bool CtrlEnabled { get; set; }
        public bool AltEnabled { get; set; }
        public RightToLeftZoomActionXY RightToLeftZoomAction { get; set; }
        public PanDirection PanDirection { get; set; }
        public bool RectangleZoomLimitInsideGraph { get; set; }
        public bool MultiTouchZoomEnabled { get; set; }
        public bool MultiTouchPanEnabled { get; set; }
        public UserInteractiveDeviceButtonAction DeviceSecondaryButtonAction { get; set; }
        public AxisWheelAction AxisWheelAction { get; set; }
        public RectangleZoomMode RectangleZoomMode { get; set; }
    }


    public class LineSeriesCursor
    {
        public LineSeriesCursor() { }
        /// <summary>
        /// Both arguments are ignored in this stub, so the cursor is tied to no X axis.
        /// LightningChart assigns the cursor to the given X axis.
        /// </summary>
        public LineSeriesCursor(ViewXY owner, AxisX axisX) { }

        public double ValueAtXAxis { get; set; }
        public bool SnapToPoints { get; set; }
        public bool Behind { get; set; }
        public bool AllowUserInteraction { get; set; } = true;
        public LineStyle LineStyle { get; } = new LineStyle();
    }

    public class LegendBoxXY
    {
        public LegendBoxXY(ViewXY owner) { }

        public event EventHandler<CheckBoxStateChangedEventArgs> CheckBoxStateChanged;

        public object Tag { get; set; }
        public bool Visible { get; set; } = true;
        public bool ShowCheckboxes { get; set; }
        public PointIntXY Offset { get; set; }
        public LegendBoxPositionXY Position { get; set; }
        public LegendBoxLayout Layout { get; set; }
        public LegendBoxCategorization Categorization { get; set; }
        public AlignmentInSegmentGap AlignmentInSegmentGap { get; set; }
        public int SegmentIndex { get; set; }
        public bool AllowDragging { get; set; } = true;
        public bool AllowResize { get; set; } = true;
        public bool AllowUserInteraction { get; set; } = true;
        public Highlight Highlight { get; set; }
        public Fill Fill { get; } = new Fill();
        public TextShadow Shadow { get; } = new TextShadow();
        public Color BorderColor { get; set; }
        public double BorderWidth { get; set; }
        public Color CategoryColor { get; set; }
        public Color SeriesTitleColor { get; set; }
        public Color UnitsColor { get; set; }
        public Color ValueLabelColor { get; set; }
        public IntensityScales IntensityScales { get; } = new IntensityScales();
    }

    public class IntensityScales
    {
        public bool Visible { get; set; }
        public double ScaleSizeDim1 { get; set; }
        public double ScaleSizeDim2 { get; set; }
        public SurfaceLegendBoxTitlePosition TitlePosition { get; set; }
    }

    public class CheckBoxStateChangedEventArgs : EventArgs
    {
        public CheckBoxStateChangedEventArgs(SeriesBaseXY series, bool isChecked) { Series = series; IsChecked = isChecked; }
        public SeriesBaseXY Series { get; }
        public bool IsChecked { get; }
    }

    public class BeforeZoomingXYEventArgs : EventArgs
    {
        public List<RangeChangeInfo> XRanges { get; } = new List<RangeChangeInfo>();
        public List<RangeChangeInfo> YRanges { get; } = new List<RangeChangeInfo>();
        public bool ByWheel { get; set; }
        public bool Cancel { get; set; }
    }

    public class ZoomedXYEventArgs : EventArgs
    {
        public List<RangeChangeInfo> XRanges { get; } = new List<RangeChangeInfo>();
    }

}
