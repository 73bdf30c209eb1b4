/*
 * Keeps a small overview chart that mirrors the series of a main LightningChart and lets the user
 * set the main chart's visible X range with a translucent band and two draggable handle markers.
 * The main chart and a ZoomBarOptions object are stored first. InitializeInternalChart then builds
 * the inner chart and copies each series kind the options enable, and mapRanges places the band,
 * the handles and the range rectangle. This order makes Bands[0], Annotations[0] and
 * ChartEventMarkers[0] and [1] exist before any handler indexes them. Band moves write the main
 * chart's first X axis, that axis's RangeChanged moves the band back, and each side detaches the
 * other's handler while it writes so the two do not trigger each other. Option changes and the
 * public Invalidate and AddData methods rebuild or extend the copies, and autoFitToCharts rescales
 * the inner axes.
 */
#pragma warning disable IDE0019
#pragma warning disable CS0108
#pragma warning disable CS0114


using System;

using System.Linq;
using System.Windows;
using Arction.Wpf.ChartingMVVM;
using Arction.Wpf.ChartingMVVM.Annotations;
using Arction.Wpf.ChartingMVVM.Axes;
using System.Windows.Media;
using Arction.Wpf.ChartingMVVM.CustomControls;
using Arction.Wpf.ChartingMVVM.SeriesXY;
using Arction.Wpf.ChartingMVVM.Views.ViewXY;
using System.Windows.Controls;
using Image = System.Drawing.Image;
using Color = System.Windows.Media.Color;
using System.Windows.Media.Imaging;
using System.Windows.Input;
using System.IO;
using Arction.Wpf.ChartingMVVM.EventMarkers;

namespace Arction.Wpf.ChartingMVVM.CustomControls
{
    /// <summary>
    /// Interaction logic for ZoomBar.xaml
    /// </summary>
    public partial class ZoomBar : UserControl,IDisposable {
        /// <summary>
        /// The main chart whose series are copied and whose first X axis follows the band. Dispose
        /// only drops this reference and does not dispose the chart.
        /// </summary>
        private LightningChart outerChart;
        /// <summary>
        /// The overview chart. InitializeInternalChart creates it, and UpdateReference and Dispose
        /// dispose it. Handlers reach its band, annotation and handle markers by the fixed indexes
        /// Bands[0], Annotations[0] and ChartEventMarkers[0] and [1], so those items must keep
        /// those positions.
        /// </summary>
        private LightningChart innerChart;
        /// <summary>
        /// Chooses which series kinds are copied and how they look, and holds the wheel step
        /// divisor, the auto-fit switches and the Y-range rectangle switch. Its PropertyChanged
        /// events, and those of its four per-series groups, drive the *_PropertyChanged handlers
        /// below.
        /// </summary>
        private ZoomBarOptions zoomBarOptions;
        /// <summary>
        /// When true and AutoFitForAllData is off, the next autoFitToCharts copies the main chart's
        /// axis ranges once and then clears this flag. UpdateReference and DoAutoScale set it back
        /// to true.
        /// </summary>
        private bool isFirstEntry = true;

        /// <summary>
        /// Undoes addEventHandlers and also detaches the inner chart's band, wheel and handle
        /// handlers and the main chart's axis handlers. In C#, removing a delegate that is not
        /// attached does nothing, so calling this more than once is harmless. When innerChart is
        /// set, the band and both handle markers must already exist, because they are reached by
        /// index.
        /// </summary>
        private void removeEventHandlers() {
            if (zoomBarOptions != null) {
                zoomBarOptions.SeriesToUse.PointlineSeries.PropertyChanged -= PointlineSeries_PropertyChanged;
                zoomBarOptions.SeriesToUse.FreeformPointlineSeries.PropertyChanged -= FreeformPointlineSeries_PropertyChanged;
                zoomBarOptions.SeriesToUse.AreaSeries.PropertyChanged -= AreaSeries_PropertyChanged;
                zoomBarOptions.SeriesToUse.HighlowSeries.PropertyChanged -= HighlowSeries_PropertyChanged;
                zoomBarOptions.PropertyChanged -= ZoomBarOptions_PropertyChanged;
            }
            // Inner-chart handlers are detached only while the chart exists. After Dispose or
            // before the first build there is nothing to detach.
            if (innerChart != null) {
                innerChart.ViewXY.Bands[0].ValuesChanged -= Band_ValuesChanged;
                innerChart.PreviewMouseWheel -= innerChart_PreviewMouseWheel;
                innerChart.ViewXY.ChartEventMarkers[0].DraggedByUser -= ChartEventMarker_DraggedByUser;
                innerChart.ViewXY.ChartEventMarkers[1].DraggedByUser -= ChartEventMarker_DraggedByUser;
            }
            // Both main-chart axis handlers are removed even when only one was attached. A removal
            // that matches nothing is a no-op.
            if(outerChart!=null) {
                if (outerChart.ViewXY != null) {
                    outerChart.ViewXY.YAxes[0].RangeChanged -= YAxis_RangeChanged;
                }
                if (outerChart.ViewXY != null) {
                    outerChart.ViewXY.XAxes[0].RangeChanged -= XAxis_RangeChanged;
                }
            }
        }

        public ZoomBarOptions ZoomBarOptions {
            get {
                return zoomBarOptions;
            }
            set {
                // Detaching before the swap keeps the old options object from calling back into
                // this control. Attaching again afterwards subscribes to the new object's events.
                removeEventHandlers();
                zoomBarOptions = value;
                addEventHandlers();
                // removeEventHandlers also took the inner band, wheel and handle handlers off, so
                // they are put back here. The setter does not copy the series again, so any
                // series-kind change in the new options applies only at the next Invalidate or
                // UpdateReference.
                if (innerChart != null) {
                    innerChart.ViewXY.Bands[0].ValuesChanged += Band_ValuesChanged;
                    innerChart.PreviewMouseWheel += innerChart_PreviewMouseWheel;
                    innerChart.ViewXY.ChartEventMarkers[0].DraggedByUser += ChartEventMarker_DraggedByUser;
                    innerChart.ViewXY.ChartEventMarkers[1].DraggedByUser += ChartEventMarker_DraggedByUser;
                    if (outerChart != null && outerChart.ViewXY != null) {
                        outerChart.ViewXY.XAxes[0].RangeChanged += XAxis_RangeChanged;
                        // The main chart's Y-axis handler only matters while the range rectangle
                        // is shown, so it is attached only in that case.
                        if (innerChart.ViewXY.Annotations[0].Visible) {
                            outerChart.ViewXY.YAxes[0].RangeChanged += YAxis_RangeChanged;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Only two option changes act here. ShowYAxisRange shows or hides the rectangle, and
        /// AutoFit reruns autoFitToCharts. Other property kinds only open and close an empty update
        /// batch.
        /// </summary>
        private void ZoomBarOptions_PropertyChanged(object sender, ZoomBarOptions.PropertyChangedInOptions e) {
            innerChart.BeginUpdate();
            if (e.propertyToChange == PropertyToChange.ShowYAxisRange) {
                innerChart.ViewXY.Annotations[0].Visible = zoomBarOptions.ShowYAxisRange;
            }
            if (e.propertyToChange == PropertyToChange.AutoFit) {
                autoFitToCharts();
            }
            innerChart.EndUpdate();
        }
        
        /// <summary>
        /// Subscribes to the options object and its four per-series groups. With null options it
        /// does nothing. Each call adds one more delegate to each event, so it has to be paired
        /// with removeEventHandlers before being called again on the same object.
        /// </summary>
        private void addEventHandlers() {
            if (zoomBarOptions!=null) {
                zoomBarOptions.SeriesToUse.PointlineSeries.PropertyChanged += PointlineSeries_PropertyChanged;
                zoomBarOptions.SeriesToUse.FreeformPointlineSeries.PropertyChanged += FreeformPointlineSeries_PropertyChanged;
                zoomBarOptions.SeriesToUse.AreaSeries.PropertyChanged += AreaSeries_PropertyChanged;
                zoomBarOptions.SeriesToUse.HighlowSeries.PropertyChanged += HighlowSeries_PropertyChanged;
                 zoomBarOptions.PropertyChanged += ZoomBarOptions_PropertyChanged;
            }
        }

        /// <summary>
        /// Runs when a high-low toggle in the options changes. If the inner and main charts hold
        /// different numbers of high-low series, all copies are rebuilt first so that index i
        /// matches on both charts. The one toggle named in the event is then applied to every copy,
        /// and both the high and low sides follow a single option.
        /// </summary>
        private void HighlowSeries_PropertyChanged(object sender, ZoomBarOptions.AreaSeriesBased.PropertyChangedInOptions e) {
            innerChart.BeginUpdate();
            if (innerChart.ViewXY.HighLowSeries.Count != outerChart.ViewXY.HighLowSeries.Count) {
                addHighLowSeriesesToZoombar();
            }
            for (int i = 0; i < outerChart.ViewXY.HighLowSeries.Count; i++) {
                if (e.propertyOfTheSeries == PropertyToChange.Line) {
                    innerChart.ViewXY.HighLowSeries[i].LineVisibleHigh = this.ZoomBarOptions.SeriesToUse.HighlowSeries.LineVisible;
                    innerChart.ViewXY.HighLowSeries[i].LineVisibleLow = this.ZoomBarOptions.SeriesToUse.HighlowSeries.LineVisible;
                }
                else if (e.propertyOfTheSeries == PropertyToChange.Points) {
                    innerChart.ViewXY.HighLowSeries[i].PointsVisibleHigh = this.ZoomBarOptions.SeriesToUse.HighlowSeries.PointsVisible;
                    innerChart.ViewXY.HighLowSeries[i].PointsVisibleLow = this.ZoomBarOptions.SeriesToUse.HighlowSeries.PointsVisible;
                }
                else if (e.propertyOfTheSeries == PropertyToChange.Fill) {
                    // A hidden fill is made by setting both colours to Transparent rather than by
                    // removing the fill. Turning the option back on reads the main series' colours
                    // again, so any colour changes made in between are picked up.
                    innerChart.ViewXY.HighLowSeries[i].Fill.GradientColor = zoomBarOptions.SeriesToUse.HighlowSeries.FillVisible ? outerChart.ViewXY.HighLowSeries[i].Fill.GradientColor : System.Windows.Media.Colors.Transparent;
                    innerChart.ViewXY.HighLowSeries[i].Fill.Color = zoomBarOptions.SeriesToUse.HighlowSeries.FillVisible ? outerChart.ViewXY.HighLowSeries[i].Fill.Color : System.Windows.Media.Colors.Transparent;
                    innerChart.ViewXY.HighLowSeries[i].ReverseFill.GradientColor = zoomBarOptions.SeriesToUse.HighlowSeries.FillVisible ? outerChart.ViewXY.HighLowSeries[i].ReverseFill.GradientColor : System.Windows.Media.Colors.Transparent;
                    innerChart.ViewXY.HighLowSeries[i].ReverseFill.Color = zoomBarOptions.SeriesToUse.HighlowSeries.FillVisible ? outerChart.ViewXY.HighLowSeries[i].ReverseFill.Color : System.Windows.Media.Colors.Transparent;
                }
            }
            innerChart.EndUpdate();
        }

        /// <summary>
        /// Same pattern as the high-low handler, for area series. The count check rebuilds the
        /// copies if the main chart gained or lost series, and the loop then applies the changed
        /// toggle. Area series have a single fill, so no reverse fill is touched.
        /// </summary>
        private void AreaSeries_PropertyChanged(object sender, ZoomBarOptions.AreaSeriesBased.PropertyChangedInOptions e) {
            innerChart.BeginUpdate();
            if (innerChart.ViewXY.AreaSeries.Count != outerChart.ViewXY.AreaSeries.Count) {
                addAreaSeriesesToZoombar();
            }
            for (int i = 0; i < outerChart.ViewXY.AreaSeries.Count; i++) {
                if (e.propertyOfTheSeries == PropertyToChange.Line) {
                    innerChart.ViewXY.AreaSeries[i].LineVisible = this.ZoomBarOptions.SeriesToUse.AreaSeries.LineVisible;
                }
                else if (e.propertyOfTheSeries == PropertyToChange.Points) {
                    innerChart.ViewXY.AreaSeries[i].PointsVisible = this.ZoomBarOptions.SeriesToUse.AreaSeries.PointsVisible;
                }
                else if (e.propertyOfTheSeries == PropertyToChange.Fill) {
                    innerChart.ViewXY.AreaSeries[i].Fill.GradientColor = zoomBarOptions.SeriesToUse.AreaSeries.FillVisible ? outerChart.ViewXY.AreaSeries[i].Fill.GradientColor : System.Windows.Media.Colors.Transparent;
                    innerChart.ViewXY.AreaSeries[i].Fill.Color = zoomBarOptions.SeriesToUse.AreaSeries.FillVisible ? outerChart.ViewXY.AreaSeries[i].Fill.Color : System.Windows.Media.Colors.Transparent;
                }
            }
            innerChart.EndUpdate();
        }
        /// <summary>
        /// Freeform point-line series have no fill option, so only the Line and Points toggles are
        /// applied. Any other property kind passes through the loop without effect.
        /// </summary>
        private void FreeformPointlineSeries_PropertyChanged(object sender, ZoomBarOptions.PointsAndLines.PropertyChangedInOptions e) {
            innerChart.BeginUpdate();
            if (innerChart.ViewXY.FreeformPointLineSeries.Count != outerChart.ViewXY.FreeformPointLineSeries.Count) {
                addFreeformPointLineSeriesesToZoombar();
            }
            for (int i = 0; i < outerChart.ViewXY.FreeformPointLineSeries.Count; i++) {
                if (e.propertyOfTheSeries == PropertyToChange.Line) {
                    innerChart.ViewXY.FreeformPointLineSeries[i].LineVisible = this.ZoomBarOptions.SeriesToUse.FreeformPointlineSeries.LineVisible;
                }
                else if (e.propertyOfTheSeries == PropertyToChange.Points) {
                    innerChart.ViewXY.FreeformPointLineSeries[i].PointsVisible = this.ZoomBarOptions.SeriesToUse.FreeformPointlineSeries.PointsVisible;
                }
            }
            innerChart.EndUpdate();
        }

        /// <summary>
        /// Point-line version of the same handler. A rebuild on a count mismatch already sets the
        /// current line and points visibility, so the loop that follows repeats those values.
        /// </summary>
        private void PointlineSeries_PropertyChanged(object sender, ZoomBarOptions.PointsAndLines.PropertyChangedInOptions e) {
            innerChart.BeginUpdate();
            if (innerChart.ViewXY.PointLineSeries.Count != outerChart.ViewXY.PointLineSeries.Count) {
                addPointLineSeriesesToZoombar();
            }
            for (int i = 0; i < outerChart.ViewXY.PointLineSeries.Count; i++) {
                if (e.propertyOfTheSeries == PropertyToChange.Line) {
                    innerChart.ViewXY.PointLineSeries[i].LineVisible = this.ZoomBarOptions.SeriesToUse.PointlineSeries.LineVisible;
                }
                else if (e.propertyOfTheSeries == PropertyToChange.Points) {
                    innerChart.ViewXY.PointLineSeries[i].PointsVisible = this.ZoomBarOptions.SeriesToUse.PointlineSeries.PointsVisible;
                }
            }
            innerChart.EndUpdate();
        }
        /// <summary>
        /// Updates the reference of the reference ChartXY
        /// </summary>
        /// <param name="chart"></param>
        public void UpdateReference(ref LightningChart chart) {
            // Tears down an existing overview before switching to the new main chart. The inner
            // chart is detached, taken out of the grid and disposed. This overload then starts
            // over with default options, and isFirstEntry is reset so that the first auto-fit
            // copies the new chart's axis ranges.
            if (innerChart != null) {
                removeEventHandlers();
                chartGrid.Children.Remove(innerChart);
                innerChart.Dispose();
                innerChart = null;
            }
            outerChart = chart;
            zoomBarOptions = new ZoomBarOptions();
            isFirstEntry = true;
            addEventHandlers();
            InitializeInternalChart();
            // Unlike the constructors, which select the middle third, this overload puts the band
            // over the main chart's whole current X range.
            mapRanges(outerChart.ViewXY.XAxes[0].Minimum,outerChart.ViewXY.XAxes[0].Maximum);
            chartGrid.Children.Add(innerChart);
        }
        /// <summary>
        /// Updates the reference of the reference ChartXY along with the options
        /// </summary>
        /// <param name="chart"></param>
        /// <param name="options"></param>
        public void UpdateReference(ref LightningChart chart , ZoomBarOptions options) {
            // Same teardown and rebuild as the other overload, but it uses the caller's options.
            // The options object is not copied, so later changes made through the caller's
            // reference still raise the events this control listens to.
            if (innerChart != null) {
                removeEventHandlers();
                chartGrid.Children.Remove(innerChart);
                innerChart.Dispose();
                innerChart = null;
            }
            outerChart = chart;
            zoomBarOptions = options;
            isFirstEntry = true;
            addEventHandlers();
            InitializeInternalChart();
            mapRanges(outerChart.ViewXY.XAxes[0].Minimum, outerChart.ViewXY.XAxes[0].Maximum);
            chartGrid.Children.Add(innerChart);
        }

        /// <summary>
        /// Disposes all of the members of the zoombar.
        /// </summary>
        public void Dispose() {
            // Handlers are removed while innerChart is still set, so the inner-chart and axis
            // subscriptions are dropped together with the option subscriptions. After this the
            // fields are null and any public method that reads them will fail.
            if(zoomBarOptions!=null) {
                removeEventHandlers();
                zoomBarOptions = null;
            }
            if(innerChart!=null) {
                innerChart.Dispose();
                innerChart = null;
            }
            // The main chart belongs to the caller, so it is only released here and not disposed.
            if(outerChart!=null) {
                outerChart = null;
            }
        }
      
        private void InitializeInternalChart() {
            // Requires outerChart and zoomBarOptions to be set, because the X value type and the
            // options are read below. The field is assigned before InvalidateYAxis runs because
            // that method works through innerChart rather than through the local variable.
            LightningChart chart = new LightningChart();
            this.innerChart = chart;
            chart.ChartName = "";
            chart.BeginUpdate();
            chart.ChartBackground.GradientFill = GradientFill.Solid;
            chart.ChartBackground.Color = Colors.Black;
            chart.ViewXY.XAxes.Add(new AxisX());
            chart.ViewXY.YAxes.Add(new AxisY());
            chart.ViewXY.LegendBoxes.Add(new LegendBoxXY());
            chart.ViewXY.GraphBackground.GradientFill = GradientFill.Solid;
            chart.ViewXY.GraphBackground.Color = Colors.Black;
            chart.ViewXY.XAxes[0].MajorGrid.Visible = false;
            chart.ViewXY.XAxes[0].MinorGrid.Visible = false;
            chart.ViewXY.YAxes[0].MajorGrid.Visible = false;
            chart.ViewXY.YAxes[0].MinorGrid.Visible = false;
            // WPF Thickness takes left, top, right, bottom. The 80-pixel left margin leaves room
            // for the Y axis area next to a short graph strip.
            chart.ViewXY.Margins = new Thickness(80, 10, 30, 26);
            // Built-in zoom and pan are switched off on the axes and the mouse buttons. The band,
            // the handle markers and the wheel handler are then the only ways the user can change
            // the selection.
            chart.ViewXY.ZoomPanOptions.AltEnabled = false;
            chart.ViewXY.ZoomPanOptions.DevicePrimaryButtonAction = UserInteractiveDeviceButtonAction.None;
            chart.ViewXY.ZoomPanOptions.DeviceSecondaryButtonAction = UserInteractiveDeviceButtonAction.None;
            chart.ViewXY.YAxes[0].ZoomingEnabled = false;
            chart.ViewXY.XAxes[0].ZoomingEnabled = false;
            // The X value type is copied so the DateTime and Time checks in the label code treat
            // the inner axis the same way as the main one.
            chart.ViewXY.XAxes[0].ValueType = outerChart.ViewXY.XAxes[0].ValueType;
            chart.ViewXY.YAxes[0].PanningEnabled = false;
            chart.ViewXY.XAxes[0].PanningEnabled = false;
            chart.Title.Align = ChartTitleAlignment.TopLeftMargin;
            chart.Title.Text = "Zoom Bar";
            // Run once the single X and Y axes exist, so that extra segments and Y axes of the
            // main chart are mirrored before any series is assigned to them. No annotation exists
            // yet at this point, so its annotation branch is skipped.
            InvalidateYAxis();
            SeriesXY.Band band = new SeriesXY.Band();
            // Alpha 50 of 255 makes the band translucent, so the copied series stay visible
            // underneath it.
            band.Fill.Color = System.Windows.Media.Color.FromArgb(50, 199, 121, 8);
            band.Fill.GradientColor = System.Windows.Media.Color.FromArgb(50, 199, 121, 8);
            // These subscriptions are made on the new objects directly, so they are in place
            // before the ZoomBarOptions setter or removeEventHandlers can reach them through
            // innerChart.
            chart.PreviewMouseWheel += innerChart_PreviewMouseWheel;
            band.ValuesChanged += Band_ValuesChanged;
            chart.ViewXY.Bands.Add(band);
            // A rectangle placed in axis values. Band_ValuesChanged and mapRanges keep its X edges
            // on the band and its Y edges on the main chart's first Y-axis range. It draws behind
            // the series and ignores the mouse.
            AnnotationXY annotation = new AnnotationXY(innerChart.ViewXY, innerChart.ViewXY.XAxes[0], innerChart.ViewXY.YAxes[0]);
            annotation.AllowUserInteraction = false;
            annotation.TargetCoordinateSystem = AnnotationTargetCoordinates.AxisValues;
            annotation.Fill.Color = System.Windows.Media.Color.FromArgb(30, 199, 121, 8);
            annotation.BorderLineStyle.Color = Colors.Red;
            annotation.BorderLineStyle.Width = 1;
            annotation.BorderLineStyle.AntiAliasing = LineAntialias.None;
            annotation.BorderVisible = true;
            annotation.Style = AnnotationStyle.Rectangle;
            annotation.Sizing = AnnotationXYSizing.AxisValuesBoundaries;
            annotation.Shadow.Visible = false;
            annotation.Fill.Style = RectFillStyle.ColorOnly;
            annotation.Fill.GradientFill = GradientFill.Solid;
            annotation.TextStyle.Visible = false;
            annotation.Behind = true;
            chart.ViewXY.Annotations.Add(annotation);
            // The rectangle is only useful when the main chart has a single Y axis, so it is shown
            // only when the inner chart also has one Y axis and the option asks for it.
            if (chart.ViewXY.YAxes.Count == 1 && zoomBarOptions.ShowYAxisRange) {
                chart.ViewXY.Annotations[0].Visible = true;
                outerChart.ViewXY.YAxes[0].RangeChanged += YAxis_RangeChanged;
            }
            else {
                chart.ViewXY.Annotations[0].Visible = false;
            }
            {
                // Each series kind is copied only when the options ask for it. For kinds with
                // line, points or fill switches, one switch turned on is enough to copy the
                // series, and the switches then set visibility on each copy.
                if (zoomBarOptions.SeriesToUse.PointlineSeries.PointsVisible || zoomBarOptions.SeriesToUse.PointlineSeries.LineVisible) {
                    addPointLineSeriesesToZoombar();
                }
                if (zoomBarOptions.SeriesToUse.FreeformPointlineSeries.PointsVisible || zoomBarOptions.SeriesToUse.FreeformPointlineSeries.LineVisible) {
                    addFreeformPointLineSeriesesToZoombar();
                }
                if (zoomBarOptions.SeriesToUse.AreaSeries.LineVisible || zoomBarOptions.SeriesToUse.AreaSeries.PointsVisible || zoomBarOptions.SeriesToUse.AreaSeries.FillVisible) {
                    addAreaSeriesesToZoombar();
                }
                if (zoomBarOptions.SeriesToUse.HighlowSeries.LineVisible || zoomBarOptions.SeriesToUse.HighlowSeries.PointsVisible || zoomBarOptions.SeriesToUse.HighlowSeries.FillVisible) {
                    addHighLowSeriesesToZoombar();
                }
                // When the main chart has no event markers, the counts match and
                // addChartEventMarkersToZoombar does nothing, so the handles are created by the
                // count check further down.
                if (zoomBarOptions.SeriesToUse.ChartEventMarkers) {
                    addChartEventMarkersToZoombar();
                }
                if (zoomBarOptions.SeriesToUse.LineCollections) {
                    addLineCollectionsToZoombar();
                }
                if (zoomBarOptions.SeriesToUse.SampleDataBlockSeries) {
                    addSampleDataBlockSeriesToZoombar();
                }
                if (zoomBarOptions.SeriesToUse.DigitalLineSeries) {
                    addDigitalLineSeriesToZoombar();
                }
                if (zoomBarOptions.SeriesToUse.SampleDataSeries) {
                    addSampleDataSeriesToZoombar();
                }
                if (zoomBarOptions.SeriesToUse.StockSeries) {
                    addStockSeriesToZoombar();
                }
                if (zoomBarOptions.SeriesToUse.BarSeries) {
                    addBarSeriesToZoombar();
                }
                if (zoomBarOptions.SeriesToUse.IntensityGridSeries) {
                    addIntensityGridSeriesToZoombar();
                }
                if (zoomBarOptions.SeriesToUse.IntensityMeshSeries) {
                    addIntensityMeshSeriesToZoombar();
                }
                if (zoomBarOptions.SeriesToUse.PolygonSeries) {
                    addPolygonSeriesToZoombar();
                }
                if (zoomBarOptions.SeriesToUse.LiteFreeFormLineSeries) {
                    addLiteFreeFormLineSeriesesToZoombar();
                }
                if (zoomBarOptions.SeriesToUse.LiteLineSeries) {
                    addLiteLineSeriesesToZoombar();
                }

                // Runs after all series are copied so ZoomToFit sees their data. The handles
                // created below take the band's values as they stand here, and the constructors
                // then move them with mapRanges.
                autoFitToCharts();
                // addChartEventMarkersToZoombar may already have created the two handles. The
                // count check stops a second pair from being added.
                if (chart.ViewXY.ChartEventMarkers.Count == 0) {
                    doFirstImageForChartEventMarkers();
                }
                chart.ViewXY.LegendBoxes[0].Visible = false;
            }
            chart.EndUpdate();
        }

        /// <summary>
        /// Builds the two handle markers and adds them as ChartEventMarkers[0] for the band start
        /// and [1] for the band end. That order is what the drag handler, mapRanges and
        /// Band_ValuesChanged rely on, so other markers must be added after these two.
        /// </summary>
        private void doFirstImageForChartEventMarkers() {
            innerChart.BeginUpdate();
            
            // Handle bitmap size in pixels. The offsets below are half the width in integer
            // division: -11/2 is -5 and 11/2 is 5, which shifts each handle toward its own edge of
            // the band.
            int imageSizeH = 11, imageSizeV = 15;

            ChartEventMarker eventMarker1 = new ChartEventMarker {VerticalPosition = ChartEventMarkerVerticalPosition.GraphCenter };
            // The System.Drawing image is written to PNG in memory and read back as a WPF
            // BitmapFrame. Rewinding to position 0 lets the decoder read from the start, and
            // OnLoad decodes at once so the stream can be disposed when the using block ends.
            using (MemoryStream memory = new MemoryStream()) {
                
                doImageFromResources().Save(memory, System.Drawing.Imaging.ImageFormat.Png);
                memory.Position = 0;
                eventMarker1.Symbol.BitmapImage = BitmapFrame.Create(memory, BitmapCreateOptions.None, BitmapCacheOption.OnLoad);
            }
            // Alpha 200 of 255 leaves the handle slightly see-through. The tint uses the same RGB
            // as the band with full alpha.
            eventMarker1.Symbol.BitmapAlphaLevel = 200;
            eventMarker1.Symbol.BitmapImageTintColor = Color.FromArgb(255,199,121,8);
            eventMarker1.Highlight = Highlight.Simple;
            eventMarker1.Symbol.Shape = Shape.Bitmap;
            eventMarker1.Symbol.Width = imageSizeH;
            eventMarker1.Symbol.Height = imageSizeV;
            eventMarker1.Offset.X = -imageSizeH / 2;
            eventMarker1.Label.Shadow.Style = TextShadowStyle.DropShadow;
            eventMarker1.Label.HorizontalAlign = AlignmentHorizontal.Center;
            eventMarker1.DraggedByUser += ChartEventMarker_DraggedByUser;
            eventMarker1.XValue = innerChart.ViewXY.Bands[0].ValueBegin;
            innerChart.ViewXY.ChartEventMarkers.Add(eventMarker1);
            ChartEventMarker eventMarker2 = new ChartEventMarker {VerticalPosition = ChartEventMarkerVerticalPosition.GraphCenter};
            using (MemoryStream memory = new MemoryStream()) {
                doImageFromResources().Save(memory, System.Drawing.Imaging.ImageFormat.Png);
                memory.Position = 0;
                eventMarker2.Symbol.BitmapImage = BitmapFrame.Create(memory, BitmapCreateOptions.None, BitmapCacheOption.OnLoad);
            }
            eventMarker2.Symbol.BitmapAlphaLevel = 200;
            eventMarker2.Symbol.BitmapImageTintColor = Color.FromArgb(255,199,121,8);
            eventMarker2.Highlight = Highlight.Simple;
            eventMarker2.Symbol.Shape = Shape.Bitmap;
            // The second handle uses the same bitmap rotated 180 degrees, so it faces the other
            // way from the first.
            eventMarker2.Symbol.Angle = 180;
            eventMarker2.Symbol.Width = imageSizeH;
            eventMarker2.Symbol.Height = imageSizeV;
            eventMarker2.Offset.X = imageSizeH/2;
            eventMarker2.Label.Shadow.Style = TextShadowStyle.DropShadow;
            eventMarker2.DraggedByUser += ChartEventMarker_DraggedByUser;
            eventMarker2.Label.HorizontalAlign = AlignmentHorizontal.Center;
            eventMarker2.XValue = innerChart.ViewXY.Bands[0].ValueEnd;
            innerChart.ViewXY.ChartEventMarkers.Add(eventMarker2);
            // Both handles were just added, so the count is at least two here. Labels then show
            // the band edges: numeric axes use the main X axis's label format, and DateTime or
            // Time axes convert the value with AxisValueToDateTime and use the default DateTime
            // text.
            if (innerChart.ViewXY.ChartEventMarkers.Count > 0) {
                innerChart.ViewXY.ChartEventMarkers[0].XValue = innerChart.ViewXY.Bands[0].ValueBegin;
                innerChart.ViewXY.ChartEventMarkers[1].XValue = innerChart.ViewXY.Bands[0].ValueEnd;
                if (innerChart.ViewXY.XAxes[0].ValueType != AxisValueType.DateTime && innerChart.ViewXY.XAxes[0].ValueType != AxisValueType.Time) {
                    innerChart.ViewXY.ChartEventMarkers[0].Label.Text = innerChart.ViewXY.Bands[0].ValueBegin.ToString(outerChart.ViewXY.XAxes[0].GetLabelsFormat());
                    innerChart.ViewXY.ChartEventMarkers[1].Label.Text = innerChart.ViewXY.Bands[0].ValueEnd.ToString(outerChart.ViewXY.XAxes[0].GetLabelsFormat());
                }
                else {
                    innerChart.ViewXY.ChartEventMarkers[0].Label.Text = innerChart.ViewXY.XAxes[0].AxisValueToDateTime(innerChart.ViewXY.Bands[0].ValueBegin).ToString();
                    innerChart.ViewXY.ChartEventMarkers[1].Label.Text = innerChart.ViewXY.XAxes[0].AxisValueToDateTime(innerChart.ViewXY.Bands[0].ValueEnd).ToString();
                }
            }
            innerChart.EndUpdate();
        }

        /// <summary>
        /// Use this function to invalidate the yAxis of the inner chart if the outer chart's yAxis is modified.
        /// </summary>
        public void InvalidateYAxis() {
            // Public so callers can re-mirror after changing the main chart's Y axes or segments.
            // innerChart and outerChart must both be set. Titles and mouse interaction are turned
            // off on the inner axes, and AutoDivSeparationPercent controls how far apart the
            // divisions of the first inner Y axis are spaced.
            innerChart.ViewXY.XAxes[0].Title.Visible = false;
            innerChart.ViewXY.XAxes[0].AllowUserInteraction = false;
            innerChart.ViewXY.YAxes[0].Title.Visible = false;
            innerChart.ViewXY.YAxes[0].AllowUserInteraction = false;
            innerChart.ViewXY.YAxes[0].AutoDivSeparationPercent = 5;
            // The overview already has one segment and one Y axis, so only the main chart's
            // entries from index 1 on are added. Calling this again adds only the segments and
            // axes that are still missing.
            if (outerChart.ViewXY.AxisLayout.Segments.Count > 1) {
                for (int i = innerChart.ViewXY.AxisLayout.Segments.Count; i < outerChart.ViewXY.AxisLayout.Segments.Count; i++) {
                    innerChart.ViewXY.AxisLayout.Segments.Add(new YAxisSegment() { Height = outerChart.ViewXY.AxisLayout.Segments[i].Height });
                }
                // The gap and the first segment's height are copied so the inner segments divide
                // the graph height in the same way as the main chart.
                innerChart.ViewXY.AxisLayout.SegmentsGap = outerChart.ViewXY.AxisLayout.SegmentsGap;
                innerChart.ViewXY.AxisLayout.Segments[0].Height = outerChart.ViewXY.AxisLayout.Segments[0].Height;
            }
            // With several main Y axes, a hidden inner axis is added for each one still missing,
            // on the same segment index as its counterpart, so copied series can be assigned by
            // their Y-axis index. SegmentsGap is then set to 1, which replaces the gap copied in
            // the block above when both blocks run.
            if (outerChart.ViewXY.YAxes.Count > 1) {
                for (int i = innerChart.ViewXY.YAxes.Count; i < outerChart.ViewXY.YAxes.Count; i++) {
                    innerChart.ViewXY.YAxes.Add(new AxisY() { Title = new Arction.Wpf.ChartingMVVM.Titles.AxisYTitle() { Visible = false }, AllowUserInteraction = false, SegmentIndex = outerChart.ViewXY.YAxes[i].SegmentIndex, PanningEnabled = false, ZoomingEnabled = false, LabelsVisible = false, MajorGrid = new GridOptions() { Visible = false }, MinorGrid = new GridOptions() { Visible = false } });
                }
                innerChart.ViewXY.YAxes[0].SegmentIndex = outerChart.ViewXY.YAxes[0].SegmentIndex;
                innerChart.ViewXY.YAxes[0].LabelsVisible = false;
                innerChart.ViewXY.AxisLayout.YAxesLayout = outerChart.ViewXY.AxisLayout.YAxesLayout;
                innerChart.ViewXY.AxisLayout.SegmentsGap = 1;
                innerChart.ViewXY.AxisLayout.YAxisAutoPlacement = outerChart.ViewXY.AxisLayout.YAxisAutoPlacement;
            }
            // The rectangle tracks only one Y axis, so it is shown only when the main chart has
            // exactly one. Removing the handler before adding it means repeated calls leave a
            // single subscription and not several.
            if (innerChart.ViewXY.Annotations.Count == 1 && outerChart.ViewXY.YAxes.Count == 1 && zoomBarOptions.ShowYAxisRange) {
                innerChart.ViewXY.Annotations[0].Visible = true;
                outerChart.ViewXY.YAxes[0].RangeChanged -= YAxis_RangeChanged;
                outerChart.ViewXY.YAxes[0].RangeChanged += YAxis_RangeChanged;
            }
            else if (innerChart.ViewXY.Annotations.Count == 1) {
                innerChart.ViewXY.Annotations[0].Visible = false;
                outerChart.ViewXY.YAxes[0].RangeChanged -= YAxis_RangeChanged;
            }
        }

        /// <summary>
        /// Keeps the rectangle's vertical edges on the main chart's first Y-axis range whenever
        /// that range changes.
        /// </summary>
        private void YAxis_RangeChanged(object sender, RangeChangedEventArgs e) {
            innerChart.BeginUpdate();
            innerChart.ViewXY.Annotations[0].AxisValuesBoundaries.YMin = e.NewMin;
            innerChart.ViewXY.Annotations[0].AxisValuesBoundaries.YMax = e.NewMax;
            innerChart.EndUpdate();
        }

        /// <summary>
        /// Two modes. With AutoFitForAllData, the inner chart fits all its data and every Y axis is
        /// then widened by 10% of the first Y axis's maximum on both sides. Example: a fitted first
        /// axis of 0..50 gives a pad of 5, so each axis grows by 5 at each end and the first
        /// becomes -5..55. Otherwise, on the first call after the flag is reset, the inner X and Y
        /// ranges are copied from the main chart index by index.
        /// </summary>
        private void autoFitToCharts() {
            if (zoomBarOptions.AutoFitForAllData) {
                innerChart.ViewXY.ZoomToFit();
                double max = innerChart.ViewXY.YAxes[0].Maximum * 0.1;
                for(int i=0;i<innerChart.ViewXY.YAxes.Count;i++) {
                    innerChart.ViewXY.YAxes[i].Maximum += max;
                    innerChart.ViewXY.YAxes[i].Minimum -= max;
                }
            }
            else if(isFirstEntry) {
                innerChart.ViewXY.XAxes[0].Minimum = outerChart.ViewXY.XAxes[0].Minimum;
                innerChart.ViewXY.XAxes[0].Maximum = outerChart.ViewXY.XAxes[0].Maximum;
                // Y axes are matched by index. InvalidateYAxis adds inner Y axes only up to the
                // main chart's count, so each inner index has a counterpart.
                for(int i=0;i<innerChart.ViewXY.YAxes.Count;i++) {
                    innerChart.ViewXY.YAxes[i].Maximum = outerChart.ViewXY.YAxes[i].Maximum;
                    innerChart.ViewXY.YAxes[i].Minimum = outerChart.ViewXY.YAxes[i].Minimum;
                }
                // Clearing the flag means later data additions leave the ranges alone in this mode
                // until DoAutoScale or UpdateReference sets it again.
                isFirstEntry = false;
            }
        }
        /// <summary>
        /// Use this function to manually autoscale.
        /// </summary>
        public void DoAutoScale() {
            // Forces the range copy in the non-fit mode. With AutoFitForAllData on, the flag has
            // no effect and this behaves like any other auto-fit.
            isFirstEntry = true;
            autoFitToCharts();
        }

        /// <summary>
        /// Copies each line collection with a new LineStyle and a fresh array of segments. Existing
        /// copies are cleared first.
        /// </summary>
        private void addLineCollectionsToZoombar() {
            if (innerChart.ViewXY.LineCollections.Count > 0) {
                ExtensionsClass.DisposeAllAndClear(innerChart.ViewXY.LineCollections);
            }
            for (int i = 0; i < outerChart.ViewXY.LineCollections.Count; i++) {
                Arction.Wpf.ChartingMVVM.SeriesXY.LineCollection lineCollection = new Arction.Wpf.ChartingMVVM.SeriesXY.LineCollection(innerChart.ViewXY, innerChart.ViewXY.XAxes[0], innerChart.ViewXY.YAxes[0])
                {
                    AllowUserInteraction = false,
                    AssignYAxisIndex = outerChart.ViewXY.LineCollections[i].AssignYAxisIndex,
                    LineStyle = getLineStyle(outerChart.ViewXY.LineCollections[i].LineStyle),
                };
                // A new segment array is filled field by field, so the copy does not share its
                // array with the main collection. AddDataToLineCollections later replaces the
                // copy's array when it grows.
                SegmentLine[] lines = new SegmentLine[outerChart.ViewXY.LineCollections[i].Lines.Length];
                for (int p = 0; p < outerChart.ViewXY.LineCollections[i].Lines.Length; p++) {
                    lines[p].AX = outerChart.ViewXY.LineCollections[i].Lines[p].AX;
                    lines[p].AY = outerChart.ViewXY.LineCollections[i].Lines[p].AY;
                    lines[p].BX = outerChart.ViewXY.LineCollections[i].Lines[p].BX;
                    lines[p].BY = outerChart.ViewXY.LineCollections[i].Lines[p].BY;
                }
                lineCollection.Lines = lines;
                lineCollection.SetClipAreas(outerChart.ViewXY.LineCollections[i].GetClipAreas());
                innerChart.ViewXY.LineCollections.Add(lineCollection);
            }
        }

        /// <summary>
        /// Acts only when the inner and main marker counts differ. Then the old handles are
        /// detached, all inner markers are disposed and a new pair of handles is made, so indexes 0
        /// and 1 stay the handles.
        /// </summary>
        private void addChartEventMarkersToZoombar() {
            if (outerChart.ViewXY.ChartEventMarkers.Count != innerChart.ViewXY.ChartEventMarkers.Count) {
                if (innerChart.ViewXY.ChartEventMarkers.Count > 1) {
                    innerChart.ViewXY.ChartEventMarkers[0].DraggedByUser -= ChartEventMarker_DraggedByUser;
                    innerChart.ViewXY.ChartEventMarkers[1].DraggedByUser -= ChartEventMarker_DraggedByUser;
                }
                ExtensionsClass.DisposeAllAndClear(innerChart.ViewXY.ChartEventMarkers);
                doFirstImageForChartEventMarkers();
            }
            // Copying starts at the current inner count, which is 2 once the handles exist. Main
            // markers at indexes below that count are not copied.
            for (int i = innerChart.ViewXY.ChartEventMarkers.Count; i < outerChart.ViewXY.ChartEventMarkers.Count; i++) {
                // Each copy gets a new symbol style built from the main marker's symbol, plus the
                // main marker's vertical position, axis binding, X value and offset, and a hidden
                // title. It is placed on the inner X axis. User interaction is turned off so that
                // only the two handles can be dragged.
                Arction.Wpf.ChartingMVVM.EventMarkers.ChartEventMarker mark = new ChartEventMarker(outerChart.ViewXY, getPointShapeStyle(outerChart.ViewXY.ChartEventMarkers[i].m_symbol), outerChart.ViewXY.ChartEventMarkers[i].m_enumVertPosition, outerChart.ViewXY.ChartEventMarkers[i].m_bBindToXAxis, innerChart.ViewXY.XAxes[0], outerChart.ViewXY.ChartEventMarkers[i].m_dXValue, new Arction.Wpf.ChartingMVVM.Titles.EventMarkerTitle { Visible = false }, new Arction.Wpf.ChartingMVVM.PointInt { X = outerChart.ViewXY.ChartEventMarkers[i].m_offset.X, Y = outerChart.ViewXY.ChartEventMarkers[i].m_offset.Y });
                mark.AllowUserInteraction = false;
                innerChart.ViewXY.ChartEventMarkers.Add(mark);
            }
        }
        /// <summary>
        /// Disposes the existing copies and builds one new high-low series per main series.
        /// Visibility comes from the options, while colours, limits, styles and the Y-axis index
        /// come from the main series. Styles are rebuilt by the helper functions so the two charts
        /// do not share style objects.
        /// </summary>
        private void addHighLowSeriesesToZoombar() {
            if (innerChart.ViewXY.HighLowSeries.Count > 0) {
                ExtensionsClass.DisposeAllAndClear(innerChart.ViewXY.HighLowSeries);
            }
            for (int i = 0; i < outerChart.ViewXY.HighLowSeries.Count; i++) {
                Arction.Wpf.ChartingMVVM.SeriesXY.HighLowSeries highlow = new Arction.Wpf.ChartingMVVM.SeriesXY.HighLowSeries(innerChart.ViewXY, innerChart.ViewXY.XAxes[0], innerChart.ViewXY.YAxes[0])
                {
                    AllowUserInteraction = false,
                    ExceedColor = outerChart.ViewXY.HighLowSeries[i].ExceedColor,
                    DeceedColor = outerChart.ViewXY.HighLowSeries[i].DeceedColor,
                    ExceedLimit = outerChart.ViewXY.HighLowSeries[i].ExceedLimit,
                    DeceedLimit = outerChart.ViewXY.HighLowSeries[i].DeceedLimit,
                    LineVisible = zoomBarOptions.SeriesToUse.HighlowSeries.LineVisible,
                    LineVisibleHigh = zoomBarOptions.SeriesToUse.HighlowSeries.LineVisible,
                    LineVisibleLow = zoomBarOptions.SeriesToUse.HighlowSeries.LineVisible,
                    AssignYAxisIndex = outerChart.ViewXY.HighLowSeries[i].AssignYAxisIndex,
                    PointsVisibleHigh = zoomBarOptions.SeriesToUse.HighlowSeries.PointsVisible,
                    PointsVisibleLow = zoomBarOptions.SeriesToUse.HighlowSeries.PointsVisible,
                    PointStyleHigh = getPointShapeStyle(outerChart.ViewXY.HighLowSeries[i].PointStyleHigh),
                    PointStyleLow = getPointShapeStyle(outerChart.ViewXY.HighLowSeries[i].PointStyleLow),
                    Fill = new Fill
                    {
                        GradientColor = zoomBarOptions.SeriesToUse.HighlowSeries.FillVisible ? outerChart.ViewXY.HighLowSeries[i].Fill.GradientColor : System.Windows.Media.Colors.Transparent,
                        GradientFill = outerChart.ViewXY.HighLowSeries[i].Fill.GradientFill,
                        Color = zoomBarOptions.SeriesToUse.HighlowSeries.FillVisible ? outerChart.ViewXY.HighLowSeries[i].Fill.Color : System.Windows.Media.Colors.Transparent,
                    },
                    ReverseFill = new Fill
                    {
                        GradientColor = zoomBarOptions.SeriesToUse.HighlowSeries.FillVisible ? outerChart.ViewXY.HighLowSeries[i].ReverseFill.GradientColor : System.Windows.Media.Colors.Transparent,
                        GradientFill = outerChart.ViewXY.HighLowSeries[i].ReverseFill.GradientFill,
                        Color = zoomBarOptions.SeriesToUse.HighlowSeries.FillVisible ? outerChart.ViewXY.HighLowSeries[i].ReverseFill.Color : System.Windows.Media.Colors.Transparent,
                    },
                    LineStyleHigh = getLineStyle(outerChart.ViewXY.HighLowSeries[i].LineStyleHigh),
                    LineStyleLow = getLineStyle(outerChart.ViewXY.HighLowSeries[i].LineStyleLow)
                };
                // The high and low points are copied into a new array sized by the main series'
                // PointCount, and that array is then added to the copy.
                HighLowSeriesPoint[] points = new HighLowSeriesPoint[outerChart.ViewXY.HighLowSeries[i].PointCount];
                for (int p = 0; p < outerChart.ViewXY.HighLowSeries[i].PointCount; p++) {
                    points[p].X = outerChart.ViewXY.HighLowSeries[i].Points[p].X;
                    points[p].YHigh = outerChart.ViewXY.HighLowSeries[i].Points[p].YHigh;
                    points[p].YLow = outerChart.ViewXY.HighLowSeries[i].Points[p].YLow;
                }
                highlow.AddValues(points);
                highlow.SetClipAreas(outerChart.ViewXY.HighLowSeries[i].GetClipAreas());
                innerChart.ViewXY.HighLowSeries.Add(highlow);

            }
        }

        /// <summary>
        /// Rebuilds the area copies the same way. A fill switched off in the options is made
        /// transparent, but its gradient type is still taken from the main series, so turning the
        /// fill on later only needs the two colours.
        /// </summary>
        private void addAreaSeriesesToZoombar() {
            if (innerChart.ViewXY.AreaSeries.Count > 0) {
                ExtensionsClass.DisposeAllAndClear(innerChart.ViewXY.AreaSeries);
            }
            for (int i = 0; i < outerChart.ViewXY.AreaSeries.Count; i++) {
                Arction.Wpf.ChartingMVVM.SeriesXY.AreaSeries area = new Arction.Wpf.ChartingMVVM.SeriesXY.AreaSeries(innerChart.ViewXY, innerChart.ViewXY.XAxes[0], innerChart.ViewXY.YAxes[0])
                {
                    AllowUserInteraction = false,
                    LineVisible = zoomBarOptions.SeriesToUse.AreaSeries.LineVisible,
                    PointsVisible = zoomBarOptions.SeriesToUse.AreaSeries.PointsVisible,
                    AssignYAxisIndex = outerChart.ViewXY.AreaSeries[i].AssignYAxisIndex,
                    Fill = new Fill
                    {
                        GradientColor = zoomBarOptions.SeriesToUse.AreaSeries.FillVisible ? outerChart.ViewXY.AreaSeries[i].Fill.GradientColor : System.Windows.Media.Colors.Transparent,
                        Color = zoomBarOptions.SeriesToUse.AreaSeries.FillVisible ? outerChart.ViewXY.AreaSeries[i].Fill.Color : System.Windows.Media.Colors.Transparent,
                        GradientFill = outerChart.ViewXY.AreaSeries[i].Fill.GradientFill,
                    },
                    LineStyle = getLineStyle(outerChart.ViewXY.AreaSeries[i].LineStyle),
                    PointStyle = getPointShapeStyle(outerChart.ViewXY.AreaSeries[i].PointStyle)
                };
                AreaSeriesPoint[] points = new AreaSeriesPoint[outerChart.ViewXY.AreaSeries[i].PointCount];
                for (int p = 0; p < outerChart.ViewXY.AreaSeries[i].PointCount; p++) {
                    points[p].X = outerChart.ViewXY.AreaSeries[i].Points[p].X;
                    points[p].Y = outerChart.ViewXY.AreaSeries[i].Points[p].Y;
                }
                area.AddValues(points);
                area.SetClipAreas(outerChart.ViewXY.AreaSeries[i].GetClipAreas());
                innerChart.ViewXY.AreaSeries.Add(area);
            }
        }
        /// <summary>
        /// Rebuilds the freeform point-line copies. The points are copied into a new array and
        /// assigned through Points instead of being appended.
        /// </summary>
        private void addFreeformPointLineSeriesesToZoombar() {
            if (innerChart.ViewXY.FreeformPointLineSeries.Count > 0) {
                ExtensionsClass.DisposeAllAndClear(innerChart.ViewXY.FreeformPointLineSeries);
            }
            for (int i = 0; i < outerChart.ViewXY.FreeformPointLineSeries.Count; i++) {
                Arction.Wpf.ChartingMVVM.SeriesXY.FreeformPointLineSeries freeform = new Arction.Wpf.ChartingMVVM.SeriesXY.FreeformPointLineSeries(innerChart.ViewXY, innerChart.ViewXY.XAxes[0], innerChart.ViewXY.YAxes[0])
                {
                    AllowUserInteraction = false,
                    LineVisible = zoomBarOptions.SeriesToUse.FreeformPointlineSeries.LineVisible,
                    PointsVisible = zoomBarOptions.SeriesToUse.FreeformPointlineSeries.PointsVisible,
                    AssignYAxisIndex = outerChart.ViewXY.FreeformPointLineSeries[i].AssignYAxisIndex,
                    LineStyle = getLineStyle(outerChart.ViewXY.FreeformPointLineSeries[i].LineStyle),
                    PointStyle = getPointShapeStyle(outerChart.ViewXY.FreeformPointLineSeries[i].PointStyle)
                };
                SeriesPoint[] points = new SeriesPoint[outerChart.ViewXY.FreeformPointLineSeries[i].PointCount];
                for (int p = 0; p < outerChart.ViewXY.FreeformPointLineSeries[i].PointCount; p++) {
                    points[p].X = outerChart.ViewXY.FreeformPointLineSeries[i].Points[p].X;
                    points[p].Y = outerChart.ViewXY.FreeformPointLineSeries[i].Points[p].Y;
                }
                freeform.Points = points;
                freeform.SetClipAreas(outerChart.ViewXY.FreeformPointLineSeries[i].GetClipAreas());
                innerChart.ViewXY.FreeformPointLineSeries.Add(freeform);
            }
        }

        /// <summary>
        /// Builds a new PointShapeStyle from the source style's stored fields, so a copied series
        /// never holds the main chart's style object and later changes on one chart do not show on
        /// the other.
        /// </summary>
        private PointShapeStyle getPointShapeStyle(PointShapeStyle m_style) {
            PointShapeStyle actualStyle = new PointShapeStyle()
            {
                Shape = m_style.m_enumShape,
                Width = m_style.m_dWidth,
                Height = m_style.m_dHeight,
                Color1 = m_style.m_color1UI,
                Color2 = m_style.m_color2UI,
                Color3 = m_style.m_color3UI,
                GradientFill = m_style.m_enumGradientFill,
                LinearGradientDirection = m_style.m_enumLinearGradientDirection,
                Angle = m_style.m_dAngle,
                Antialiasing = m_style.m_bAntialiasing,
                BodyThickness = m_style.m_dBodyThickness,
                BorderColor = m_style.m_colorBorderUI,
                BorderWidth = m_style.m_dBorderWidth
            };
            return actualStyle;
        }
        /// <summary>
        /// Same approach for line styles: a new LineStyle is filled with the source's colour,
        /// antialiasing, pattern, pattern scale and width.
        /// </summary>
        private LineStyle getLineStyle(LineStyle m_line) {
            LineStyle actualStyle = new LineStyle()
            {
                Color = m_line.m_colorUI,
                AntiAliasing = m_line.m_enumAntiAliasing,
                Pattern = m_line.m_enumPattern,
                PatternScale = m_line.m_iPatternScale,
                Width = m_line.m_dWidth
            };
            return actualStyle;
        }

        /// <summary>
        /// Rebuilds the point-line copies. Styles go through the helpers and the points are copied
        /// into a new array.
        /// </summary>
        private void addPointLineSeriesesToZoombar() {
            if (innerChart.ViewXY.PointLineSeries.Count > 0) {

                ExtensionsClass.DisposeAllAndClear(innerChart.ViewXY.PointLineSeries);
            }
            for (int i = 0; i < outerChart.ViewXY.PointLineSeries.Count; i++) {
                Arction.Wpf.ChartingMVVM.SeriesXY.PointLineSeries pointline = new Arction.Wpf.ChartingMVVM.SeriesXY.PointLineSeries(innerChart.ViewXY, innerChart.ViewXY.XAxes[0], innerChart.ViewXY.YAxes[0])
                {
                    AllowUserInteraction = false,
                    LineVisible = zoomBarOptions.SeriesToUse.PointlineSeries.LineVisible,
                    PointsVisible = zoomBarOptions.SeriesToUse.PointlineSeries.PointsVisible,
                    AssignYAxisIndex = outerChart.ViewXY.PointLineSeries[i].AssignYAxisIndex,
                    PointStyle = getPointShapeStyle(outerChart.ViewXY.PointLineSeries[i].PointStyle),
                    LineStyle = getLineStyle(outerChart.ViewXY.PointLineSeries[i].LineStyle)
                };
                SeriesPoint[] points = new SeriesPoint[outerChart.ViewXY.PointLineSeries[i].PointCount];
                for (int p = 0; p < outerChart.ViewXY.PointLineSeries[i].PointCount; p++) {
                    points[p].X = outerChart.ViewXY.PointLineSeries[i].Points[p].X;
                    points[p].Y = outerChart.ViewXY.PointLineSeries[i].Points[p].Y;
                }
                pointline.Points = points;
                pointline.SetClipAreas(outerChart.ViewXY.PointLineSeries[i].GetClipAreas());
                innerChart.ViewXY.PointLineSeries.Add(pointline);
            }
        }

        /// <summary>
        /// The constructor takes the inner Y axis with the same index as the main series' axis, so
        /// InvalidateYAxis must already have created it. Samples are read one at a time with
        /// GetSampleAtIndex, up to ActualPointCount, into a float array.
        /// </summary>
        private void addSampleDataBlockSeriesToZoombar() {
            if (innerChart.ViewXY.SampleDataBlockSeries.Count > 0) {

                ExtensionsClass.DisposeAllAndClear(innerChart.ViewXY.SampleDataBlockSeries);
            }
            for (int i = 0; i < outerChart.ViewXY.SampleDataBlockSeries.Count; i++) {
                Arction.Wpf.ChartingMVVM.SeriesXY.SampleDataBlockSeries series = new Arction.Wpf.ChartingMVVM.SeriesXY.SampleDataBlockSeries(innerChart.ViewXY, innerChart.ViewXY.XAxes[0], innerChart.ViewXY.YAxes[outerChart.ViewXY.SampleDataBlockSeries[i].m_iAssignYAxisIndex])
                {
                    AllowUserInteraction = false,
                    AssignYAxisIndex = outerChart.ViewXY.SampleDataBlockSeries[i].AssignYAxisIndex,
                    SamplingFrequency = outerChart.ViewXY.SampleDataBlockSeries[i].SamplingFrequency,
                    Color = outerChart.ViewXY.SampleDataBlockSeries[i].Color,
                    Width = outerChart.ViewXY.SampleDataBlockSeries[i].Width
                };
                int count = outerChart.ViewXY.SampleDataBlockSeries[i].ActualPointCount();
                float[] array = new float[count];
                for (int p = 0; p < count; p++) {
                    array[p] = outerChart.ViewXY.SampleDataBlockSeries[i].GetSampleAtIndex(p);
                }
                series.AddSamples(array, false);
                series.SetClipAreas(outerChart.ViewXY.SampleDataBlockSeries[i].GetClipAreas());
                innerChart.ViewXY.SampleDataBlockSeries.Add(series);
            }
        }
        /// <summary>
        /// Rebuilds the digital line copies. Boolean samples from the main series are read one by
        /// one and packed into 32-bit words for AddBits.
        /// </summary>
        private void addDigitalLineSeriesToZoombar() {
            if (innerChart.ViewXY.DigitalLineSeries.Count > 0) {

                ExtensionsClass.DisposeAllAndClear(innerChart.ViewXY.DigitalLineSeries);
            }
            for (int i = 0; i < outerChart.ViewXY.DigitalLineSeries.Count; i++) {
                Arction.Wpf.ChartingMVVM.SeriesXY.DigitalLineSeries series = new Arction.Wpf.ChartingMVVM.SeriesXY.DigitalLineSeries(innerChart.ViewXY, innerChart.ViewXY.XAxes[0], innerChart.ViewXY.YAxes[outerChart.ViewXY.DigitalLineSeries[i].m_iAssignYAxisIndex])
                {
                    AllowUserInteraction = false,
                    AssignYAxisIndex = outerChart.ViewXY.DigitalLineSeries[i].AssignYAxisIndex,
                    SamplingFrequency = outerChart.ViewXY.DigitalLineSeries[i].SamplingFrequency,
                    Color = outerChart.ViewXY.DigitalLineSeries[i].Color,
                    Width = outerChart.ViewXY.DigitalLineSeries[i].Width
                };
                long count = outerChart.ViewXY.DigitalLineSeries[i].TotalSampleCount;
                uint[] array = new uint[count / 32];
                int sub = 0;
                uint k = 0;
                int inc = 0;
                // Sample p sets bit number sub, starting from the lowest bit. Example: samples
                // true, false, true give k = 1 | 4 = 5. When sub reaches 32 the word is stored and
                // k and sub start over, so 64 samples fill exactly the two words allocated for
                // count / 32.
                for (long p = 0; p < count; p++) {
                    if (outerChart.ViewXY.DigitalLineSeries[i].GetSampleAtIndex(p)) {
                        k |= ((uint)1 << sub);
                    }
                    if (++sub == 32) {
                        sub = 0;
                        array[inc++] = k;
                        k = 0;
                    }
                }
                series.AddBits(array, false);
                series.SetClipAreas(outerChart.ViewXY.DigitalLineSeries[i].GetClipAreas());

                innerChart.ViewXY.DigitalLineSeries.Add(series);

            }
        }
        /// <summary>
        /// Function to update the array data of the SampleDataBlockSeries. Index passed determines the target series to add the data to.
        /// </summary>
        /// <param name="index"></param>
        /// <param name="data"></param>
        public void AddDataToSampleDataBlockSeries(int index, float[] data) {
            // Each AddDataTo method follows this pattern. If the counts differ, that series kind
            // is rebuilt from the main chart, and the rebuild already includes the main chart's
            // current data. New data is then appended to the inner series at index. An index at or
            // past the count is ignored, and auto-fit runs only when the options ask for it.
            if (outerChart.ViewXY.SampleDataBlockSeries.Count != innerChart.ViewXY.SampleDataBlockSeries.Count) {
                Invalidate(InvalidateSeries.SampleDataBlockSeries);
            }
            if (innerChart.ViewXY.SampleDataBlockSeries.Count > index) {
                innerChart.ViewXY.SampleDataBlockSeries[index].AddSamples(data, false);
                if (zoomBarOptions.AutoScaleForDataAdding) {
                    autoFitToCharts();
                }
            }
        }

        /// <summary>
        /// Function to update the array data of the PointLineSeries. Index passed determines the target series to add the data to.
        /// </summary>
        /// <param name="index"></param>
        /// <param name="data"></param>
        public void AddDataToPointLineSeries(int index, SeriesPoint[] data) {
            // Appends points to the inner point-line copy. Calling this after the main chart
            // already holds the same points, with the counts differing, makes the rebuild copy
            // them and this append add them a second time.
            if (outerChart.ViewXY.PointLineSeries.Count != innerChart.ViewXY.PointLineSeries.Count) {
                Invalidate(InvalidateSeries.PointlineSeries);
            }
            if (innerChart.ViewXY.PointLineSeries.Count > index) {
                innerChart.ViewXY.PointLineSeries[index].AddPoints(data, false);
                if (zoomBarOptions.AutoScaleForDataAdding) {
                    autoFitToCharts();
                }
            }
        }

        /// <summary>
        /// Function to update the array data of the FreeformPointLineSeries. Index passed determines the target series to add the data to.
        /// </summary>
        /// <param name="index"></param>
        /// <param name="dataX"></param>
        /// <param name="dataY"></param>
        public void AddDataToFreeformPointLineSeries(int index, double[] dataX, double[] dataY) {
            // The X and Y arrays are handed to AddPoints as a pair, so matching entries form one
            // point.
            if (outerChart.ViewXY.FreeformPointLineSeries.Count != innerChart.ViewXY.FreeformPointLineSeries.Count) {
                Invalidate(InvalidateSeries.FreeformPointlineSeries);
            }
            if (innerChart.ViewXY.FreeformPointLineSeries.Count > index) {
                innerChart.ViewXY.FreeformPointLineSeries[index].AddPoints(dataX, dataY, false);
                if (zoomBarOptions.AutoScaleForDataAdding) {
                    autoFitToCharts();
                }
            }
        }

        /// <summary>
        /// Function to update the array data of the AreaSeries. Index passed determines the target series to add the data to.
        /// </summary>
        /// <param name="index"></param>
        /// <param name="data"></param>
        public void AddDataToAreaSeries(int index, AreaSeriesPoint[] data) {
            // Appends area points to the matching inner copy.
            if (outerChart.ViewXY.AreaSeries.Count != innerChart.ViewXY.AreaSeries.Count) {
                Invalidate(InvalidateSeries.AreaSeries);
            }
            if (innerChart.ViewXY.AreaSeries.Count > index) {
                innerChart.ViewXY.AreaSeries[index].AddDataPoints(data, false);
                if (zoomBarOptions.AutoScaleForDataAdding) {
                    autoFitToCharts();
                }
            }
        }
        /// <summary>
        /// Function to update the array data of the HighLowSeries. Index passed determines the target series to add the data to.
        /// </summary>
        /// <param name="index"></param>
        /// <param name="data"></param>
        public void AddDataToHighLowSeries(int index, HighLowSeriesPoint[] data) {
            // Appends high-low points to the matching inner copy.
            if (outerChart.ViewXY.HighLowSeries.Count != innerChart.ViewXY.HighLowSeries.Count) {
                Invalidate(InvalidateSeries.HighlowSeries);
            }
            if (innerChart.ViewXY.HighLowSeries.Count > index) {
                innerChart.ViewXY.HighLowSeries[index].AddValues(data, false);
                if (zoomBarOptions.AutoScaleForDataAdding) {
                    autoFitToCharts();
                }
            }
        }

        /// <summary>
        /// Function to update the array data of the ChartEventMarkers.
        /// </summary>
        /// <param name="data"></param>
        public void AddDataToChartEventMarkers(Arction.Wpf.ChartingMVVM.EventMarkers.ChartEventMarker data) {
            // No index is used here: the marker is added to the inner chart's marker list directly
            // and keeps its own settings. The handles stay at indexes 0 and 1 because this only
            // appends.
            if (outerChart.ViewXY.ChartEventMarkers.Count != innerChart.ViewXY.ChartEventMarkers.Count) {
                Invalidate(InvalidateSeries.ChartEventMarker);
            }
            innerChart.ViewXY.ChartEventMarkers.Add(data);
            if (zoomBarOptions.AutoScaleForDataAdding) {
                autoFitToCharts();
            }
        }

        /// <summary>
        /// Function to update the array data of the LineCollections. Index passed determines the target series to add the data to.
        /// </summary>
        /// <param name="index"></param>
        /// <param name="data"></param>
        public void AddDataToLineCollections(int index, SegmentLine[] data) {
            if (outerChart.ViewXY.LineCollections.Count != innerChart.ViewXY.LineCollections.Count) {
                Invalidate(InvalidateSeries.LineCollections);
            }
            if (innerChart.ViewXY.LineCollections.Count > index) {
                // LineCollection has no append method here, so the array is grown by copying.
                // Example: 3 existing lines plus 2 new ones gives a 5-element array with the new
                // lines at 3 and 4, which then replaces the old array.
                int preSize = innerChart.ViewXY.LineCollections[index].Lines.Length;
                SegmentLine[] newArray = new SegmentLine[preSize + data.Length];
                for (int i = 0; i < preSize; i++) {
                    newArray[i] = innerChart.ViewXY.LineCollections[index].Lines[i];
                }
                for (int i = 0; i < data.Length; i++) {
                    newArray[preSize + i] = data[i];
                }
                innerChart.ViewXY.LineCollections[index].Lines = newArray;
                if (zoomBarOptions.AutoScaleForDataAdding) {
                    autoFitToCharts();
                }
            }
        }
        /// <summary>
        /// Function to update the array data of the SampleDataSeries. Index passed determines the target series to add the data to.
        /// </summary>
        /// <param name="index"></param>
        /// <param name="data"></param>
        public void AddDataToSampleDataSeries(int index, float[] data) {
            // Appends float samples to the matching inner sample-data copy.
            if (outerChart.ViewXY.SampleDataSeries.Count != innerChart.ViewXY.SampleDataSeries.Count) {
                Invalidate(InvalidateSeries.SampleDataSeries);
            }
            if (innerChart.ViewXY.SampleDataSeries.Count > index) {
                innerChart.ViewXY.SampleDataSeries[index].AddSamples(data, false);
                if (zoomBarOptions.AutoScaleForDataAdding) {
                    autoFitToCharts();
                }
            }
        }
        /// <summary>
        /// Function to update the array data of the SampleData series. Index passed determines the target series to change the data to.
        /// </summary>
        /// <param name="index"></param>
        /// <param name="data"></param>
        /// <param name="FirstIndex"></param>
        public void UpdateDataToSampleDataSeries(int index, float[] data , int FirstIndex) {
            if (outerChart.ViewXY.SampleDataSeries.Count != innerChart.ViewXY.SampleDataSeries.Count) {
                Invalidate(InvalidateSeries.SampleDataSeries);
            }
            // Overwrites samples in place instead of appending: data[i] goes to position
            // FirstIndex + i. Example: FirstIndex 10 with three values writes positions 10, 11 and
            // 12. The positions must already exist in the copy's SamplesSingle array.
            if (innerChart.ViewXY.SampleDataSeries.Count > index) {
                for (int i = 0; i < data.Length; i++) {
                    innerChart.ViewXY.SampleDataSeries[index].SamplesSingle[FirstIndex + i] = data[i];
                }
                if (zoomBarOptions.AutoScaleForDataAdding) {
                    autoFitToCharts();
                }
            }
        }

        /// <summary>
        /// Function to update the array data of the SampleData series. Index passed determines the target series to change the data to.
        /// </summary>
        /// <param name="index"></param>
        /// <param name="data"></param>
        /// <param name="FirstIndex"></param>
        public void UpdateDataToSampleDataSeries(int index, double[] data , int FirstIndex) {
            if (outerChart.ViewXY.SampleDataSeries.Count != innerChart.ViewXY.SampleDataSeries.Count) {
                Invalidate(InvalidateSeries.SampleDataSeries);
            }
            // Double version of the overwrite above. It writes into SamplesDouble, so it suits
            // copies that hold double samples.
            if (innerChart.ViewXY.SampleDataSeries.Count > index) {
                for (int i = 0; i < data.Length; i++) {
                    innerChart.ViewXY.SampleDataSeries[index].SamplesDouble[FirstIndex + i] = data[i];
                }
                if (zoomBarOptions.AutoScaleForDataAdding) {
                    autoFitToCharts();
                }
            }
        }
        /// <summary>
        /// Function to update the array data of the SampleData series. Index passed determines the target series to add the data to.
        /// </summary>
        /// <param name="index"></param>
        /// <param name="data"></param>
        public void AddDataToSampleDataSeries(int index, double[] data) {
            if (outerChart.ViewXY.SampleDataSeries.Count != innerChart.ViewXY.SampleDataSeries.Count) {
                Invalidate(InvalidateSeries.SampleDataSeries);
            }
            // Appends double samples to the matching inner sample-data copy.
            if (innerChart.ViewXY.SampleDataSeries.Count > index) {
                innerChart.ViewXY.SampleDataSeries[index].AddSamples(data, false);
                if (zoomBarOptions.AutoScaleForDataAdding) {
                    autoFitToCharts();
                }
            }
        }
        /// <summary>
        /// Function to update the array data of the LiteLineSeries. Index passed determines the target series to add the data to.
        /// </summary>
        /// <param name="index"></param>
        /// <param name="data"></param>
        public void AddDataToLiteLineSeries(int index, double[,] data) {
            if (outerChart.ViewXY.LiteLineSeries.Count != innerChart.ViewXY.LiteLineSeries.Count) {
                Invalidate(InvalidateSeries.LiteLineSeries);
            }
            // Appends to a lite line copy. The 2D array is handed over as given, and the copies
            // built in this file put X in column 0 and Y in column 1.
            if (innerChart.ViewXY.LiteLineSeries.Count > index) {
                innerChart.ViewXY.LiteLineSeries[index].AddPoints(data, false);
                if (zoomBarOptions.AutoScaleForDataAdding) {
                    autoFitToCharts();
                }
            }
        }

        /// <summary>
        /// Function to update the array data of the LiteFreeFormLineSeries. Index passed determines the target series to add the data to.
        /// </summary>
        /// <param name="index"></param>
        /// <param name="data"></param>
        public void AddDataToLiteFreeFormLineSeries(int index, double[,] data) {
            if (outerChart.ViewXY.LiteFreeformLineSeries.Count != innerChart.ViewXY.LiteFreeformLineSeries.Count) {
                Invalidate(InvalidateSeries.LiteFreeFormLineSeries);
            }
            // Appends to a lite freeform line copy, with the same array layout as the lite line
            // method.
            if (innerChart.ViewXY.LiteFreeformLineSeries.Count > index) {
                innerChart.ViewXY.LiteFreeformLineSeries[index].AddPoints(data, false);
                if (zoomBarOptions.AutoScaleForDataAdding) {
                    autoFitToCharts();
                }
            }
        }
        /// <summary>
        /// Function to update the array data of the Stock Series. Index passed determines the target series to add the data to.
        /// </summary>
        /// <param name="index"></param>
        /// <param name="data"></param>
        public void AddDataToStockSeries(int index, StockSeriesData[] data) {
            if (outerChart.ViewXY.StockSeries.Count != innerChart.ViewXY.StockSeries.Count) {
                Invalidate(InvalidateSeries.StockSeries);
            }
            // Appends stock data points to the matching inner copy.
            if (innerChart.ViewXY.StockSeries.Count > index) {
                innerChart.ViewXY.StockSeries[index].AddPoints(data, false);
                if (zoomBarOptions.AutoScaleForDataAdding) {
                    autoFitToCharts();
                }
            }
        }
        /// <summary>
        /// Function to update the array data of the BarSeries. Index passed determines the target series to add the data to.
        /// </summary>
        /// <param name="index"></param>
        /// <param name="xval"></param>
        /// <param name="yval"></param>
        /// <param name="text"></param>
        public void AddDataToBarSeries(int index, double xval, double yval, string text) {
            if (outerChart.ViewXY.BarSeries.Count != innerChart.ViewXY.BarSeries.Count) {
                Invalidate(InvalidateSeries.BarSeries);
            }
            // Appends one bar value with its label text to the matching inner bar copy.
            if (innerChart.ViewXY.BarSeries.Count > index) {
                innerChart.ViewXY.BarSeries[index].AddValue(xval, yval, text, false);
                if (zoomBarOptions.AutoScaleForDataAdding) {
                    autoFitToCharts();
                }
            }
        }

        /// <summary>
        /// Function to update the array data of the DigitalLineSeries. Index passed determines the target series to add the data to.
        /// </summary>
        /// <param name="index"></param>
        /// <param name="data"></param>
        public void AddDataToDigitalLineSeries(int index, uint[] data) {
            if (outerChart.ViewXY.DigitalLineSeries.Count != innerChart.ViewXY.DigitalLineSeries.Count) {
                Invalidate(InvalidateSeries.DigitallineSeries);
            }
            // Appends packed bit words. Unlike the other AddData methods, the auto-fit check below
            // runs whether or not the index was in range.
            if (innerChart.ViewXY.DigitalLineSeries.Count > index) {
                innerChart.ViewXY.DigitalLineSeries[index].AddBits(data, false);
            }
            if (zoomBarOptions.AutoScaleForDataAdding) {
                autoFitToCharts();
            }
        }
        /// <summary>
        /// The wheel step is the inner X span divided by Zoomlevel. Wheel up narrows the band by
        /// one step at each end, but only if begin would still be below end. Example: X axis 0..100
        /// with Zoomlevel 10 gives a step of 10. A band of 20..80 becomes 30..70, while 40..60
        /// stays as it is because 50 &lt; 50 is false. Wheel down widens the band with no such
        /// check.
        /// </summary>
        private void innerChart_PreviewMouseWheel(object sender, MouseWheelEventArgs e) {
            innerChart.BeginUpdate();
            if (e.Delta > 0 && innerChart.ViewXY.Bands[0].m_dValueBegin + (innerChart.ViewXY.XAxes[0].Maximum - innerChart.ViewXY.XAxes[0].Minimum) / zoomBarOptions.Zoomlevel < innerChart.ViewXY.Bands[0].m_dValueEnd - (innerChart.ViewXY.XAxes[0].Maximum - innerChart.ViewXY.XAxes[0].Minimum) / zoomBarOptions.Zoomlevel) {
                // Each band setter raises ValuesChanged, so Band_ValuesChanged moves the main
                // chart's X axis and the handles. BeginUpdate batches the redraw of both changes.
                innerChart.ViewXY.Bands[0].ValueBegin += (innerChart.ViewXY.XAxes[0].Maximum - innerChart.ViewXY.XAxes[0].Minimum) / zoomBarOptions.Zoomlevel;
                innerChart.ViewXY.Bands[0].ValueEnd -= (innerChart.ViewXY.XAxes[0].Maximum - innerChart.ViewXY.XAxes[0].Minimum) / zoomBarOptions.Zoomlevel;
            }
            else if (e.Delta < 0) {
                innerChart.ViewXY.Bands[0].ValueBegin -= (innerChart.ViewXY.XAxes[0].Maximum - innerChart.ViewXY.XAxes[0].Minimum) / zoomBarOptions.Zoomlevel;
                innerChart.ViewXY.Bands[0].ValueEnd += (innerChart.ViewXY.XAxes[0].Maximum - innerChart.ViewXY.XAxes[0].Minimum) / zoomBarOptions.Zoomlevel;
            }
            innerChart.EndUpdate();
        }

        /// <summary>
        /// Loads the handle bitmap from the first manifest resource whose name contains the given
        /// marker. The bitmap is copied into a new Bitmap before the stream and source are
        /// disposed, so the result does not depend on the closed stream.
        /// </summary>
        private Image doImageFromResources() {
            System.Reflection.Assembly assembly = System.Reflection.Assembly.GetExecutingAssembly();
            string resourceName = "";
            foreach (string strName in assembly.GetManifestResourceNames()) {
                if (strName.Contains(".DoubleEnded.")) {
                    resourceName = strName; //assign matching resource name to string variable
                    break;
                }
            }
            using (System.IO.Stream stream = assembly.GetManifestResourceStream(resourceName)) {
                using (System.Drawing.Bitmap source = new System.Drawing.Bitmap(stream)) {
                    return new System.Drawing.Bitmap(source);
                }
            }
        }

        /// <summary>
        /// Use updated when updating data on the root chart to the zoom bar. This starts the update process of the zoom bar chart.
        /// </summary>
        public void BeginUpdate() {
            // Wraps the inner chart's update batch so a caller feeding many AddData calls can
            // redraw the overview once. It must be paired with EndUpdate.
            innerChart.BeginUpdate();
        }
        /// <summary>
        /// Use to mark the ending of data updation on the root chart.
        /// </summary>
        public void EndUpdate() {
            // Ends the batch opened by BeginUpdate.
            innerChart.EndUpdate();
        }
        /// <summary>
        /// Places the band, both handles, their labels and the rectangle at begin..end, with the
        /// rectangle's Y edges taken from the main chart's first Y axis. The band and the handle
        /// markers must already exist. Setting the band raises ValuesChanged, so callers detach
        /// Band_ValuesChanged first to keep the main axis from being written back.
        /// </summary>
        private void mapRanges(double begin , double end) {
            LightningChart chart = innerChart;
            if (chart != null) {
                if (chart.ViewXY.Bands.Count > 0) {
                    chart.BeginUpdate();
                    chart.ViewXY.Bands[0].ValueBegin = begin;
                    chart.ViewXY.Bands[0].ValueEnd = end;
                    chart.ViewXY.ChartEventMarkers[0].XValue = begin;
                    chart.ViewXY.ChartEventMarkers[1].XValue = end;
                    if (chart.ViewXY.XAxes[0].ValueType != AxisValueType.DateTime && chart.ViewXY.XAxes[0].ValueType != AxisValueType.Time) {
                        chart.ViewXY.ChartEventMarkers[0].Label.Text = begin.ToString(outerChart.ViewXY.XAxes[0].GetLabelsFormat());
                        chart.ViewXY.ChartEventMarkers[1].Label.Text = end.ToString(outerChart.ViewXY.XAxes[0].GetLabelsFormat());
                    }
                    else {
                        chart.ViewXY.ChartEventMarkers[0].Label.Text = chart.ViewXY.XAxes[0].AxisValueToDateTime(begin).ToString();
                        chart.ViewXY.ChartEventMarkers[1].Label.Text = chart.ViewXY.XAxes[0].AxisValueToDateTime(end).ToString();
                    }
                    chart.ViewXY.Annotations[0].AxisValuesBoundaries.XMin = begin;
                    chart.ViewXY.Annotations[0].AxisValuesBoundaries.XMax = end;
                    chart.ViewXY.Annotations[0].AxisValuesBoundaries.YMin = outerChart.ViewXY.YAxes[0].m_dMinimum;
                    chart.ViewXY.Annotations[0].AxisValuesBoundaries.YMax = outerChart.ViewXY.YAxes[0].m_dMaximum;
                    chart.EndUpdate();
                }
            }
        }

        /// <summary>
        /// After a handle is dragged, the band edge that handle owns is moved to the handle's X
        /// value: marker 0 moves the start and marker 1 moves the end. The band change then goes
        /// through Band_ValuesChanged, which sets the main X range and places both handles and
        /// their labels again.
        /// </summary>
        private void ChartEventMarker_DraggedByUser(object sender, System.Windows.Input.MouseEventArgs e) {
            LightningChart chart = innerChart;
            if (chart != null) {
                if (chart.ViewXY.Bands.Count > 0) {
                    chart.BeginUpdate();
                    if (sender == chart.ViewXY.ChartEventMarkers[0]) {
                        chart.ViewXY.Bands[0].ValueBegin = ((Arction.Wpf.ChartingMVVM.EventMarkers.ChartEventMarker)sender).XValue;
                    }
                    else if (sender == chart.ViewXY.ChartEventMarkers[1]) {
                        chart.ViewXY.Bands[0].ValueEnd = ((Arction.Wpf.ChartingMVVM.EventMarkers.ChartEventMarker)sender).XValue;
                    }
                    ((Arction.Wpf.ChartingMVVM.EventMarkers.ChartEventMarker)sender).ResetLocation();
                    chart.EndUpdate();
                }
            }
        }
        /// <summary>
        /// Carries band changes to the main chart. XAxis_RangeChanged is detached while the main X
        /// axis is written, so its RangeChanged does not run mapRanges and move the band back
        /// during the same change.
        /// </summary>
        private void Band_ValuesChanged(object sender, ValuesChangedEventArgs e) {
            double begin = e.NewBeginValue;
            double end = e.NewEndValue;
            if (outerChart != null) {
                outerChart.BeginUpdate();
                innerChart.BeginUpdate();
                outerChart.ViewXY.XAxes[0].RangeChanged -= XAxis_RangeChanged;
                // Min and Max let the band be dragged past itself and still give a valid range.
                // Example: begin 70 and end 30 set the main axis to 30..70, while the handles keep
                // the raw values, so handle 0 sits at 70.
                outerChart.ViewXY.XAxes[0].Minimum = Math.Min(begin, end);
                outerChart.ViewXY.XAxes[0].Maximum = Math.Max(begin, end);
                innerChart.ViewXY.Annotations[0].AxisValuesBoundaries.XMin = Math.Min(begin, end);
                innerChart.ViewXY.Annotations[0].AxisValuesBoundaries.XMax = Math.Max(begin, end);
                // The rectangle's Y edges are refreshed from the main chart's first Y axis on each
                // band move, so they stay current even when the Y-axis handler is not attached.
                innerChart.ViewXY.Annotations[0].AxisValuesBoundaries.YMin = outerChart.ViewXY.YAxes[0].m_dMinimum;
                innerChart.ViewXY.Annotations[0].AxisValuesBoundaries.YMax = outerChart.ViewXY.YAxes[0].m_dMaximum;
                if (innerChart.ViewXY.ChartEventMarkers.Count > 0) {
                    innerChart.ViewXY.ChartEventMarkers[0].XValue = begin;
                    innerChart.ViewXY.ChartEventMarkers[1].XValue = end;
                    if (innerChart.ViewXY.XAxes[0].ValueType != AxisValueType.DateTime && innerChart.ViewXY.XAxes[0].ValueType != AxisValueType.Time) {
                        innerChart.ViewXY.ChartEventMarkers[0].Label.Text = begin.ToString(outerChart.ViewXY.XAxes[0].GetLabelsFormat());
                        innerChart.ViewXY.ChartEventMarkers[1].Label.Text = end.ToString(outerChart.ViewXY.XAxes[0].GetLabelsFormat());
                    }
                    else {
                        innerChart.ViewXY.ChartEventMarkers[0].Label.Text = innerChart.ViewXY.XAxes[0].AxisValueToDateTime(begin).ToString();
                        innerChart.ViewXY.ChartEventMarkers[1].Label.Text = innerChart.ViewXY.XAxes[0].AxisValueToDateTime(end).ToString();
                    }
                }
                innerChart.EndUpdate();
                outerChart.EndUpdate();
                // The handler is attached again only after both update batches end, so the writes
                // made above are not passed back to the band.
                outerChart.ViewXY.XAxes[0].RangeChanged += XAxis_RangeChanged;
            }
        }
        /// <summary>
        /// Returns the mirrored chart
        /// </summary>
        /// <returns></returns>
        public LightningChart GetInnerChart() {
            // Returns the overview chart itself, not a copy. Changes made through this reference
            // act on the chart this control uses, and it becomes invalid after UpdateReference or
            // Dispose.
            return innerChart;
        }
        /// <summary>
        /// Carries main X-axis changes to the band. The band handler is detached during mapRanges
        /// so moving the band does not write the same range back to the main axis.
        /// </summary>
        private void XAxis_RangeChanged(object sender, RangeChangedEventArgs e) {
            if (innerChart != null) {
                if (innerChart.ViewXY.Bands.Count > 0) {
                    innerChart.ViewXY.Bands[0].ValuesChanged -= Band_ValuesChanged;
                    mapRanges(e.NewMin,e.NewMax);
                    innerChart.ViewXY.Bands[0].ValuesChanged += Band_ValuesChanged;
                }
            }
        }
        /// <summary>
        /// Section of the zoombar which has to be updated everytime when the chart is modified. 
        /// </summary>
        /// <param name="IS"></param>
        public void Invalidate(InvalidateSeries IS) {
            // Rebuilds the chosen series kind, or all kinds for AllSeries, from the main chart
            // inside one update batch and then auto-fits. Unlike InitializeInternalChart, this
            // does not check the options' series switches, so a kind that was turned off is still
            // copied here.
            innerChart.BeginUpdate();
            switch (IS) {
                case InvalidateSeries.PointlineSeries:
                    addPointLineSeriesesToZoombar();
                    break;
                case InvalidateSeries.AreaSeries:
                    addAreaSeriesesToZoombar();
                    break;
                case InvalidateSeries.HighlowSeries:
                    addHighLowSeriesesToZoombar();
                    break;
                case InvalidateSeries.FreeformPointlineSeries:
                    addFreeformPointLineSeriesesToZoombar();
                    break;
                case InvalidateSeries.ChartEventMarker:
                    addChartEventMarkersToZoombar();
                    break;
                case InvalidateSeries.LineCollections:
                    addLineCollectionsToZoombar();
                    break;
                case InvalidateSeries.SampleDataBlockSeries:
                    addSampleDataBlockSeriesToZoombar();
                    break;
                case InvalidateSeries.SampleDataSeries:
                    addSampleDataSeriesToZoombar();
                    break;
                case InvalidateSeries.StockSeries:
                    addStockSeriesToZoombar();
                    break;
                case InvalidateSeries.DigitallineSeries:
                    addDigitalLineSeriesToZoombar();
                    break;
                case InvalidateSeries.BarSeries:
                    addBarSeriesToZoombar();
                    break;
                case InvalidateSeries.IntensityGridSeries:
                    addIntensityGridSeriesToZoombar();
                    break;
                case InvalidateSeries.IntensityMeshSeries:
                    addIntensityMeshSeriesToZoombar();
                    break;
                case InvalidateSeries.PolygonSeries:
                    addPolygonSeriesToZoombar();
                    break;
                case InvalidateSeries.LiteFreeFormLineSeries:
                    addLiteFreeFormLineSeriesesToZoombar();
                    break;
                case InvalidateSeries.LiteLineSeries:
                    addLiteLineSeriesesToZoombar();
                    break;
                case InvalidateSeries.AllSeries:
                    addPointLineSeriesesToZoombar();
                    addAreaSeriesesToZoombar();
                    addHighLowSeriesesToZoombar();
                    addFreeformPointLineSeriesesToZoombar();
                    addChartEventMarkersToZoombar();
                    addLineCollectionsToZoombar();
                    addSampleDataBlockSeriesToZoombar();
                    addSampleDataSeriesToZoombar();
                    addStockSeriesToZoombar();
                    addDigitalLineSeriesToZoombar();
                    addBarSeriesToZoombar();
                    addIntensityGridSeriesToZoombar();
                    addIntensityMeshSeriesToZoombar();
                    addPolygonSeriesToZoombar();
                    addLiteFreeFormLineSeriesesToZoombar();
                    addLiteLineSeriesesToZoombar();
                    break;
            }
            autoFitToCharts();
            innerChart.EndUpdate();
        }
        private void addLiteLineSeriesesToZoombar() {
            // Rebuilds the lite line copies. The inner copies are cleared only when the main chart
            // has at least one lite line series, and each copy is placed on the inner Y axis with
            // the same index as its source.
            if (outerChart.ViewXY.LiteLineSeries.Count > 0) {
                ExtensionsClass.DisposeAllAndClear(innerChart.ViewXY.LiteLineSeries);
            }
            for (int i = 0; i < outerChart.ViewXY.LiteLineSeries.Count; i++) {
                Arction.Wpf.ChartingMVVM.SeriesXY.LiteLineSeries series = new Arction.Wpf.ChartingMVVM.SeriesXY.LiteLineSeries(innerChart.ViewXY, innerChart.ViewXY.XAxes[0], innerChart.ViewXY.YAxes[outerChart.ViewXY.LiteLineSeries[i].AssignYAxisIndex])
                {
                    Color = outerChart.ViewXY.LiteLineSeries[i].Color,
                    Width = outerChart.ViewXY.LiteLineSeries[i].Width,
                    Visible = outerChart.ViewXY.LiteLineSeries[i].Visible,
                    OffsetY = outerChart.ViewXY.LiteLineSeries[i].OffsetY,
                    AllowUserInteraction = false
                };
                // Points are read one at a time into an n-by-2 array with X in column 0 and Y in
                // column 1, which is the layout AddPoints takes here.
                double[,] myPoints = new double[outerChart.ViewXY.LiteLineSeries[i].PointCount, 2];
                for (int p = 0; p < outerChart.ViewXY.LiteLineSeries[i].PointCount; p++) {
                    Arction.Wpf.ChartingMVVM.PointDouble2D singlePoint = outerChart.ViewXY.LiteLineSeries[i].GetPointAtIndex(p);
                    myPoints[p, 1] = singlePoint.Y;
                    myPoints[p, 0] = singlePoint.X;
                }
                series.AddPoints(myPoints, false);
                innerChart.ViewXY.LiteLineSeries.Add(series);

            }
        }

        private void addLiteFreeFormLineSeriesesToZoombar() {
            // Same rebuild for lite freeform lines, which also copies the point count limit and
            // whether that limit is on.
            if (outerChart.ViewXY.LiteFreeformLineSeries.Count > 0) {
                ExtensionsClass.DisposeAllAndClear(innerChart.ViewXY.LiteFreeformLineSeries);
            }
            for (int i = 0; i < outerChart.ViewXY.LiteFreeformLineSeries.Count; i++) {
                Arction.Wpf.ChartingMVVM.SeriesXY.LiteFreeformLineSeries series = new Arction.Wpf.ChartingMVVM.SeriesXY.LiteFreeformLineSeries(innerChart.ViewXY, innerChart.ViewXY.XAxes[0], innerChart.ViewXY.YAxes[outerChart.ViewXY.LiteFreeformLineSeries[i].AssignYAxisIndex])
                {
                    Color = outerChart.ViewXY.LiteFreeformLineSeries[i].Color,
                    Width = outerChart.ViewXY.LiteFreeformLineSeries[i].Width,
                    Visible = outerChart.ViewXY.LiteFreeformLineSeries[i].Visible,
                    OffsetY = outerChart.ViewXY.LiteFreeformLineSeries[i].OffsetY,
                    PointCountLimit = outerChart.ViewXY.LiteFreeformLineSeries[i].PointCountLimit,
                    PointCountLimitEnabled = outerChart.ViewXY.LiteFreeformLineSeries[i].PointCountLimitEnabled,
                    AllowUserInteraction = false
                };
                double[,] myPoints = new double[outerChart.ViewXY.LiteFreeformLineSeries[i].PointCount, 2];
                for (int p = 0; p < outerChart.ViewXY.LiteFreeformLineSeries[i].PointCount; p++) {
                    Arction.Wpf.ChartingMVVM.PointDouble2D singlePoint = outerChart.ViewXY.LiteFreeformLineSeries[i].GetPointAtIndex(p);
                    myPoints[p, 1] = singlePoint.Y;
                    myPoints[p, 0] = singlePoint.X;
                }
                series.AddPoints(myPoints, false);
                innerChart.ViewXY.LiteFreeformLineSeries.Add(series);
            }
        }
        private void addPolygonSeriesToZoombar() {
            // Rebuilds polygon copies. Each one is built without a view, placed on X axis 0
            // because the inner chart has a single X axis, and given its Y-axis index from the
            // source. The border and fill are rebuilt from the source's values, and Points is
            // assigned straight from the source series.
            if (outerChart.ViewXY.PolygonSeries.Count > 0) {
                ExtensionsClass.DisposeAllAndClear(innerChart.ViewXY.PolygonSeries);
            }
            for (int i = 0; i < outerChart.ViewXY.PolygonSeries.Count; i++) {
                Arction.Wpf.ChartingMVVM.SeriesXY.PolygonSeries series = new Arction.Wpf.ChartingMVVM.SeriesXY.PolygonSeries();
                series.AllowUserInteraction = false;
                series.Points = outerChart.ViewXY.PolygonSeries[i].Points;
                series.Visible = outerChart.ViewXY.PolygonSeries[i].Visible;
                series.Antialias = outerChart.ViewXY.PolygonSeries[i].Antialias;
                series.AssignXAxisIndex = 0;
                series.AssignYAxisIndex = outerChart.ViewXY.PolygonSeries[i].m_iAssignYAxisIndex;
                series.Behind = outerChart.ViewXY.PolygonSeries[i].Behind;
                series.Border = new LineStyle
                {
                    AntiAliasing = outerChart.ViewXY.PolygonSeries[i].Border.AntiAliasing,
                    Color = outerChart.ViewXY.PolygonSeries[i].Border.Color,
                    Pattern = outerChart.ViewXY.PolygonSeries[i].Border.m_enumPattern,
                    PatternScale = outerChart.ViewXY.PolygonSeries[i].Border.m_iPatternScale,
                    Width = outerChart.ViewXY.PolygonSeries[i].Border.Width
                };
                series.Fill = new Fill
                {
                    Color = outerChart.ViewXY.PolygonSeries[i].Fill.m_colorUI,
                    GradientColor = outerChart.ViewXY.PolygonSeries[i].Fill.m_colorGradientUI,
                    GradientDirection = outerChart.ViewXY.PolygonSeries[i].Fill.m_dGradientDirection,
                    Style = outerChart.ViewXY.PolygonSeries[i].Fill.m_enumStyle,
                    GradientFill = outerChart.ViewXY.PolygonSeries[i].Fill.m_enumGradientFillType
                };
                series.IntersectionsAllowed = outerChart.ViewXY.PolygonSeries[i].IntersectionsAllowed;
                innerChart.ViewXY.PolygonSeries.Add(series);
            }
        }
        private void addIntensityMeshSeriesToZoombar() {
            // Rebuilds intensity mesh copies with wireframe, contours and nodes switched off, so
            // only the coloured mesh shows in the overview. Fill, interpolation, sizes and
            // optimization come from the main series.
            if (outerChart.ViewXY.IntensityMeshSeries.Count > 0) {
                ExtensionsClass.DisposeAllAndClear(innerChart.ViewXY.IntensityMeshSeries);
            }
            for (int i = 0; i < outerChart.ViewXY.IntensityMeshSeries.Count; i++) {
                Arction.Wpf.ChartingMVVM.SeriesXY.IntensityMeshSeries series = new Arction.Wpf.ChartingMVVM.SeriesXY.IntensityMeshSeries(innerChart.ViewXY, innerChart.ViewXY.XAxes[0], innerChart.ViewXY.YAxes[outerChart.ViewXY.IntensityMeshSeries[i].m_iAssignYAxisIndex])
                {
                    AllowUserInteraction = false,
                    WireframeType = SurfaceWireframeType.None,
                    ContourLineType = ContourLineTypeXY.None,
                    Fill = outerChart.ViewXY.IntensityMeshSeries[i].Fill,
                    FullInterpolation = outerChart.ViewXY.IntensityMeshSeries[i].FullInterpolation,
                    ShowNodes = false,
                    AssignYAxisIndex = outerChart.ViewXY.IntensityMeshSeries[i].AssignYAxisIndex,
                    SizeX = outerChart.ViewXY.IntensityMeshSeries[i].SizeX,
                    SizeY = outerChart.ViewXY.IntensityMeshSeries[i].SizeY,
                    Optimization = outerChart.ViewXY.IntensityMeshSeries[i].Optimization
                };
                // A new palette is used. Its default steps are cleared first, and then each main
                // step's colour and maximum value are added in order, so the copy colours values
                // the same way as the source.
                ValueRangePalette palette = new ValueRangePalette();
                ExtensionsClass.DisposeAllAndClear(palette.Steps);
                palette.MinValue = outerChart.ViewXY.IntensityMeshSeries[i].ValueRangePalette.MinValue;
                for (int p = 0; p < outerChart.ViewXY.IntensityMeshSeries[i].ValueRangePalette.Steps.Count; p++) {
                    palette.Steps.Add(new PaletteStep { Color = outerChart.ViewXY.IntensityMeshSeries[i].ValueRangePalette.Steps[p].Color, MaxValue = outerChart.ViewXY.IntensityMeshSeries[i].ValueRangePalette.Steps[p].MaxValue });
                }
                series.ValueRangePalette = palette;
                // The source's data is assigned to the copy, and InvalidateData then makes the
                // copy take the newly assigned data into account.
                var arr = outerChart.ViewXY.IntensityMeshSeries[i].Data;
                series.Data = arr;
                series.InvalidateData();
                series.SetClipAreas(outerChart.ViewXY.IntensityMeshSeries[i].GetClipAreas());
                innerChart.ViewXY.IntensityMeshSeries.Add(series);
            }
        }
        private void addIntensityGridSeriesToZoombar() {
            // Rebuilds intensity grid copies. Unlike the mesh copies, they keep the source's
            // wireframe type and node visibility, and they also copy its X and Y value ranges and
            // pixel rendering. Contours stay off.
            if (outerChart.ViewXY.IntensityGridSeries.Count > 0) {
                ExtensionsClass.DisposeAllAndClear(innerChart.ViewXY.IntensityGridSeries);
            }
            for (int i = 0; i < outerChart.ViewXY.IntensityGridSeries.Count; i++) {
                Arction.Wpf.ChartingMVVM.SeriesXY.IntensityGridSeries series = new Arction.Wpf.ChartingMVVM.SeriesXY.IntensityGridSeries(innerChart.ViewXY, innerChart.ViewXY.XAxes[0], innerChart.ViewXY.YAxes[outerChart.ViewXY.IntensityGridSeries[i].m_iAssignYAxisIndex])
                {
                    AllowUserInteraction = false,
                    WireframeType = outerChart.ViewXY.IntensityGridSeries[i].WireframeType,
                    ContourLineType = ContourLineTypeXY.None,
                    Fill = outerChart.ViewXY.IntensityGridSeries[i].Fill,
                    FullInterpolation = outerChart.ViewXY.IntensityGridSeries[i].FullInterpolation,
                    ShowNodes = outerChart.ViewXY.IntensityGridSeries[i].ShowNodes,
                    AssignYAxisIndex = outerChart.ViewXY.IntensityGridSeries[i].AssignYAxisIndex,
                    RangeMaxX = outerChart.ViewXY.IntensityGridSeries[i].RangeMaxX,
                    RangeMaxY = outerChart.ViewXY.IntensityGridSeries[i].RangeMaxY,
                    RangeMinX = outerChart.ViewXY.IntensityGridSeries[i].RangeMinX,
                    RangeMinY = outerChart.ViewXY.IntensityGridSeries[i].RangeMinY,
                    SizeX = outerChart.ViewXY.IntensityGridSeries[i].SizeX,
                    SizeY = outerChart.ViewXY.IntensityGridSeries[i].SizeY,
                    PixelRendering = outerChart.ViewXY.IntensityGridSeries[i].m_bPixelRendering

                };
                // The palette is rebuilt the same way as for the mesh copies.
                ValueRangePalette palette = new ValueRangePalette();
                ExtensionsClass.DisposeAllAndClear(palette.Steps);
                palette.MinValue = outerChart.ViewXY.IntensityGridSeries[i].ValueRangePalette.MinValue;
                for (int p = 0; p < outerChart.ViewXY.IntensityGridSeries[i].ValueRangePalette.Steps.Count; p++) {
                    palette.Steps.Add(new PaletteStep { Color = outerChart.ViewXY.IntensityGridSeries[i].ValueRangePalette.Steps[p].Color, MaxValue = outerChart.ViewXY.IntensityGridSeries[i].ValueRangePalette.Steps[p].MaxValue });
                }
                series.ValueRangePalette = palette;
                var arr = outerChart.ViewXY.IntensityGridSeries[i].m_data;
                series.Data = arr;
                series.InvalidateData();
                series.SetClipAreas(outerChart.ViewXY.IntensityGridSeries[i].GetClipAreas());
                innerChart.ViewXY.IntensityGridSeries.Add(series);
            }
        }
        private void addBarSeriesToZoombar() {
            // Rebuilds bar copies from the source's base level, thickness and values. The
            // chart-wide bar view options are copied on each pass of the loop, and they are the
            // same values each time.
            if (outerChart.ViewXY.BarSeries.Count > 0) {
                ExtensionsClass.DisposeAllAndClear(innerChart.ViewXY.BarSeries);
            }
            for (int i = 0; i < outerChart.ViewXY.BarSeries.Count; i++) {
                Arction.Wpf.ChartingMVVM.SeriesXY.BarSeries series = new Arction.Wpf.ChartingMVVM.SeriesXY.BarSeries(innerChart.ViewXY, innerChart.ViewXY.XAxes[0], innerChart.ViewXY.YAxes[outerChart.ViewXY.BarSeries[i].m_iAssignYAxisIndex])
                {
                    AllowUserInteraction = false,
                    BaseLevel = outerChart.ViewXY.BarSeries[i].BaseLevel,
                    BarThickness = outerChart.ViewXY.BarSeries[i].BarThickness
                };
                innerChart.ViewXY.BarViewOptions.BarSpacing = outerChart.ViewXY.BarViewOptions.BarSpacing;
                innerChart.ViewXY.BarViewOptions.Grouping = outerChart.ViewXY.BarViewOptions.Grouping;
                innerChart.ViewXY.BarViewOptions.IndexGroupingFitGroupDistance = outerChart.ViewXY.BarViewOptions.IndexGroupingFitGroupDistance;
                innerChart.ViewXY.BarViewOptions.IndexGroupingFitSideMargins = outerChart.ViewXY.BarViewOptions.IndexGroupingFitSideMargins;
                innerChart.ViewXY.BarViewOptions.Orientation = outerChart.ViewXY.BarViewOptions.Orientation;
                innerChart.ViewXY.BarViewOptions.Stacking = outerChart.ViewXY.BarViewOptions.Stacking;
                innerChart.ViewXY.BarViewOptions.StackSum = outerChart.ViewXY.BarViewOptions.StackSum;
                var arr = outerChart.ViewXY.BarSeries[i].Values;
                series.Values = arr;
                series.InvalidateData();
                series.SetClipAreas(outerChart.ViewXY.BarSeries[i].GetClipAreas());
                innerChart.ViewXY.BarSeries.Add(series);
            }
        }
        private void addStockSeriesToZoombar() {
            // Rebuilds stock copies. Each copy is placed on the matching inner Y axis and takes
            // the source's DataPoints through AddPoints.
            if (outerChart.ViewXY.StockSeries.Count > 0) {
                ExtensionsClass.DisposeAllAndClear(innerChart.ViewXY.StockSeries);
            }
            for (int i = 0; i < outerChart.ViewXY.StockSeries.Count; i++) {
                Arction.Wpf.ChartingMVVM.SeriesXY.StockSeries series = new Arction.Wpf.ChartingMVVM.SeriesXY.StockSeries(innerChart.ViewXY, innerChart.ViewXY.XAxes[0], innerChart.ViewXY.YAxes[outerChart.ViewXY.StockSeries[i].m_iAssignYAxisIndex])
                {
                    AllowUserInteraction = false,
                    AssignYAxisIndex = outerChart.ViewXY.StockSeries[i].AssignYAxisIndex
                };
                series.AddPoints(outerChart.ViewXY.StockSeries[i].DataPoints, false);
                series.SetClipAreas(outerChart.ViewXY.StockSeries[i].GetClipAreas());
                innerChart.ViewXY.StockSeries.Add(series);
            }
        }
        private void addSampleDataSeriesToZoombar() {
            // Rebuilds sample-data copies. The sample format decides whether the float or the
            // double sample array is read, and PointCount samples are copied into a new array of
            // that type.
            if (outerChart.ViewXY.SampleDataSeries.Count > 0) {
                ExtensionsClass.DisposeAllAndClear(innerChart.ViewXY.SampleDataSeries);
            }
            for (int i = 0; i < outerChart.ViewXY.SampleDataSeries.Count; i++) {
                Arction.Wpf.ChartingMVVM.SeriesXY.SampleDataSeries series = new Arction.Wpf.ChartingMVVM.SeriesXY.SampleDataSeries(innerChart.ViewXY, innerChart.ViewXY.XAxes[0], innerChart.ViewXY.YAxes[outerChart.ViewXY.SampleDataSeries[i].m_iAssignYAxisIndex])
                {
                    AllowUserInteraction = false,
                    AssignYAxisIndex = outerChart.ViewXY.SampleDataSeries[i].AssignYAxisIndex,
                    SamplingFrequency = outerChart.ViewXY.SampleDataSeries[i].SamplingFrequency,
                    LineStyle = getLineStyle(outerChart.ViewXY.SampleDataSeries[i].LineStyle),
                    SampleFormat = outerChart.ViewXY.SampleDataSeries[i].SampleFormat,
                    FirstSampleTimeStamp = outerChart.ViewXY.SampleDataSeries[i].FirstSampleTimeStamp
                };
                int count = outerChart.ViewXY.SampleDataSeries[i].PointCount;
                if (outerChart.ViewXY.SampleDataSeries[i].SampleFormat == Arction.Wpf.ChartingMVVM.SeriesXY.SampleFormat.Single) {
                    float[] data = new float[count];
                    for (int p = 0; p < count; p++) {
                        data[p] = outerChart.ViewXY.SampleDataSeries[i].m_aSamplesSingle[p];
                    }
                    series.AddSamples(data, false);
                }
                else {
                    double[] data = new double[count];
                    for (int p = 0; p < count; p++) {
                        data[p] = outerChart.ViewXY.SampleDataSeries[i].m_aSamplesDouble[p];
                    }
                    series.AddSamples(data, false);
                }
                series.SetClipAreas(outerChart.ViewXY.SampleDataSeries[i].GetClipAreas());
                innerChart.ViewXY.SampleDataSeries.Add(series);
            }
        }

        /// <summary>
        /// Order matters here. The fields are set before the inner chart is built because
        /// InitializeInternalChart reads them, and InitializeComponent must run before chartGrid is
        /// used. The band starts on the middle third of the main X range: a range of 0..90 gives
        /// 30..60.
        /// </summary>
        public ZoomBar(ref LightningChart chart) {
            outerChart = chart;
            zoomBarOptions = new ZoomBarOptions();
            addEventHandlers();
            InitializeComponent();
            InitializeInternalChart();
            mapRanges(outerChart.ViewXY.XAxes[0].Minimum + (outerChart.ViewXY.XAxes[0].Maximum - outerChart.ViewXY.XAxes[0].Minimum) / 3, outerChart.ViewXY.XAxes[0].Maximum - (outerChart.ViewXY.XAxes[0].Maximum - outerChart.ViewXY.XAxes[0].Minimum) / 3);
            chartGrid.Children.Add(innerChart);
        }

        /// <summary>
        /// At this point outerChart is still null, so initializeWithReference returns at once. No
        /// inner chart or options exist until UpdateReference is called.
        /// </summary>
        public ZoomBar() {
            InitializeComponent();
            initializeWithReference();
        }

        /// <summary>
        /// Builds the overview only when a main chart is already set, with the same steps and
        /// middle-third band as the other constructors.
        /// </summary>
        private void initializeWithReference() {
            if (outerChart == null) {
                return;
            }
            addEventHandlers();
            InitializeInternalChart();
            mapRanges(outerChart.ViewXY.XAxes[0].Minimum + (outerChart.ViewXY.XAxes[0].Maximum - outerChart.ViewXY.XAxes[0].Minimum) / 3, outerChart.ViewXY.XAxes[0].Maximum - (outerChart.ViewXY.XAxes[0].Maximum - outerChart.ViewXY.XAxes[0].Minimum) / 3);
            chartGrid.Children.Add(innerChart);
        }

        /// <summary>
        /// Like the first constructor, but it uses the caller's options instead of defaults. The
        /// options must not be null, because addEventHandlers skips null but
        /// InitializeInternalChart reads the options directly.
        /// </summary>
        public ZoomBar(ref LightningChart chart, ZoomBarOptions zoom) {
            zoomBarOptions = zoom;
            outerChart = chart;
            addEventHandlers();
            InitializeComponent();
            InitializeInternalChart();
            mapRanges(outerChart.ViewXY.XAxes[0].Minimum + (outerChart.ViewXY.XAxes[0].Maximum - outerChart.ViewXY.XAxes[0].Minimum) / 3, outerChart.ViewXY.XAxes[0].Maximum - (outerChart.ViewXY.XAxes[0].Maximum - outerChart.ViewXY.XAxes[0].Minimum) / 3);
            chartGrid.Children.Add(innerChart);
        }
    }
}
