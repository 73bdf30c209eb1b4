/*
 * Shows per-channel spectrum or sample data in a LightningChart that is placed inside the host
 * Spectrum control's grid, and keeps two draggable cursor bands that read out each channel's value
 * under them. The chart is built by _createSpectrumChart once OnLoadedCommand supplies the
 * control. After that, FeedData passes one value array per channel to FillSpectrumChartOnUiThread,
 * which rebuilds the visible area or sample-data series and one hidden PointLineSeries per
 * channel. UpdateNearestValue uses those hidden series to snap a band to the nearest data point
 * and to fill its annotation text. Style, line cursors, title and ChannelVisibilities are kept in
 * fields so that a rebuilt chart gets them again. Most chart edits are queued on the chart's
 * dispatcher and wrapped in BeginUpdate/EndUpdate.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Shapes;
using System.Windows.Media;
using Arction.Wpf.Charting;
using Arction.Wpf.Charting.Annotations;
using Arction.Wpf.Charting.Axes;
using Arction.Wpf.Charting.EventMarkers;
using Arction.Wpf.Charting.SeriesXY;
using Arction.Wpf.Charting.Titles;
using Arction.Wpf.Charting.Views;
using Arction.Wpf.Charting.Views.ViewXY;
using Zalbezo.Common.DataTypes.Events;
using Zalbezo.Common.ViewModels.Base;
using Nordenix.Arction.Control.Helpers;
using Nordenix.Arction.Control.Models.Dtos.ChartStyles;
using Nordenix.Arction.WPF.Helpers;
using Nordenix.CoreUtils.DataProcessing;
using Syncfusion.Data.Extensions;
namespace Nordenix.Arction.Control.RealtimeSpectrum
{
	/// <summary>
	/// One instance owns at most one chart at a time. _chartSpectrum is replaced on every rebuild
	/// and cleared only through DisposeWhenIdle.
	/// </summary>
	public class SpectrumViewModel  : BaseViewModel
    {
        /// <summary>
        /// Keyed by channel name: the area series tag in OnCheckBoxStateChanged, the series title
        /// text elsewhere. True means shown. SetChannelVisibilities can replace the whole
        /// dictionary with the caller's instance.
        /// </summary>
        public Dictionary<string, bool> ChannelVisibilities { get; private set; }
        /// <summary>
        /// Set only once, by OnLoadedCommand, and cleared by Dispose. While it is null,
        /// _createSpectrumChart returns without building anything.
        /// </summary>
        private Spectrum _control;
        private LightningChart _chartSpectrum;
        private ContextMenu _contextMenu;
        /// <summary>
        /// In recording mode no hidden PointLineSeries are built, cursor tracking calls are
        /// ignored, Y zoom is off and FeedData does not keep the last data.
        /// </summary>
        private bool _isRecordingMode;
        /// <summary>
        /// Holds the last non-null data fed outside recording mode, so that OnLoadedCommand can
        /// replay it into a chart built after the data arrived.
        /// </summary>
        private List<double[]> _listValues;
        /// <summary>
        /// Chart-relative position of the right-click that last opened the context menu.
        /// ShowHeadMap_Click turns its X into an axis value.
        /// </summary>
        private Point _rightClickPoint;
        /// <summary>
        /// Set only at the end of SaveImage and exposed as IsLoaded.
        /// </summary>
        private bool _loaded;
        /// <summary>
        /// Set when a zoom changes a Y range and cleared by a double-click. Y autofit after new
        /// data is skipped only when this and _saveImage are both true.
        /// </summary>
        private bool _zoomChanged = false;
        /// <summary>
        /// Controls whether the bands, their annotations and the series markers are visible, and
        /// whether dragging a band refreshes the readout.
        /// </summary>
        private bool _isEnableCursorTracking;
        private bool _isFillArea = false;
        private readonly bool _showLegendBox;
        private readonly bool _scaleXAxis;
        private readonly bool _xAxisAllowUserInteraction;
        private readonly bool _scaleYAxisMaxValue;
        private readonly bool _cursorTrackingSetMaxMin;
        /// <summary>
        /// Chooses AreaSeries (readout in Hz, vertical wheel zoom outside recording) or
        /// SampleDataSeries (readout in ms, no wheel zoom).
        /// </summary>
        private bool _useAreaSeries;
        private string[] _channelNames;

        public bool IsLoaded => _loaded;

        public bool DataLoaded => _dataLoaded;

        public int Row { get; set; }

        public int RowSpan { get; set; }

        public int Column { get; set; }

        public int ColumnSpan { get; set; }

        public void SetPosition(Nordenix.CoreUtils.EEGProcessing.Montage.SubPlotCoordinate coordinate)
        {
            Row = coordinate.Row;
            RowSpan = coordinate.RowSpan;
            Column = coordinate.Column;
            ColumnSpan = coordinate.ColumnSpan;
        }

        /// <summary>
        /// False before the first chart is built and after Dispose. FillSpectrumChart drops data
        /// while this is false.
        /// </summary>
        public bool IsReady => _chartSpectrum != null && !_isDisposed;
        public bool IsChartVisible => _isChartVisible;
        public bool UpdateChannelColors { get; }
        public string[] ChannelNames
        {
            get => _channelNames;
            set
            {
                // The new set counts as unchanged when it holds the same names in the same order,
                // and then nothing is rebuilt. A null value throws here as soon as a previous set
                // exists.
                if (_channelNames != null && _channelNames.Length == value.Length &&
                    value.Length != default && value.SequenceEqual(_channelNames))
                {
                    return;
                }

                _channelNames = value;

                // A title is derived only when none is set. With the legend box off and exactly
                // one channel, the channel name becomes the title; otherwise it becomes empty and
                // is derived again on the next change. Example: names {"Cz"} give "Cz", names
                // {"Cz","Pz"} give "".
                if (String.IsNullOrEmpty(_title))
                {
                    _title = !_showLegendBox && ChannelNames.Length == 1 ? ChannelNames[0] : String.Empty;
                }

                if (!String.IsNullOrEmpty(_title))
                {
                    // Queued on the chart's dispatcher. Before a chart exists nothing is sent, and
                    // _createSpectrumChart picks _title up later.
                    _chartSpectrum?.Dispatcher.InvokeAsync(() =>
                    {
                        _chartSpectrum.BeginUpdate();
                        _chartSpectrum.Title.Text = _title;
                        _chartSpectrum.EndUpdate();
                    });
                }

                // Does nothing until a chart exists. This holds for the call made from the
                // constructor through SetDefaultProps.
                InitChannels(_channelNames);
            }
        }

        /// <summary>
        /// Axis settings read each time channels are initialised or data is filled. _deltaX is the
        /// X step between consecutive values.
        /// </summary>
        private double _xMax { get; set; }
        private double _xMin { get; set; }
        private double _deltaX { get; set; }
        private double _yMin { get; set; }
        private double _yMax { get; set; }
        private string _xUnit { get; set; }

        private bool _isLoaded = false;
        /// <summary>
        /// Reset before every fill and given each point when band definitions are enabled; its
        /// answer decides whether that point counts for min and max.
        /// </summary>
        private readonly BandDefinitionModel _definitions;
        public double TraceThickness { get; set; }
        /// <summary>
        /// The same tag is put on a band, on its annotation and on one series event marker per
        /// channel, so that UpdateNearestValue can find all three by tag.
        /// </summary>
        private readonly string _blueBand = "BlueBand";
        private readonly string _redBand = "RedBand";
        private readonly bool _isEnabledBandDefinition;
        private string _title = null;

        public ICommand OnLoadedCommandDef { get; set; }
        public event EventHandler<string> ChartMessageHandler;
        /// <summary>
        /// Raised after each fill with the largest value counted. That value is never below zero,
        /// because the running maximum starts at 0.
        /// </summary>
        public EventHandler<double> MaxYEvent { get; set; }
        /// <summary>
        /// Raised with the X axis value at the right-click position, rounded to one decimal.
        /// </summary>
        public EventHandler<double> MouseRightClickEvent { get; set; }
        public EventHandler<double> MousePositionChangedEvent { get; set; }
        public EventHandler DataLoadedEvent { get; set; }
		public bool ShowContextMenu { get; set; }

		/// <summary>
		/// Set by SetReportingMode and cleared at the end of SaveImage. While it is set,
		/// double-click autofit is skipped, and autofit after data is skipped if a zoom happened.
		/// </summary>
		private bool _saveImage = false;
		private bool _dataLoaded = false;
		/// <summary>
		/// A clone of the last style given, so that a chart rebuilt later can be styled the same
		/// way.
		/// </summary>
		private ChartStyleDto _chartStyle = null;
        /// <summary>
        /// Filled by AddLineSeriesCursor and handed to each chart as it is built.
        /// </summary>
        private List<LineSeriesCursor> _lineSeriesCursors = null;
        /// <summary>
        /// Volatile because these flags are written on the UI thread and read from callers of
        /// FillSpectrumChart and IsReady on other threads.
        /// </summary>
        private volatile bool _isDisposed = false;
        private volatile bool _isChartVisible = false;

        /// <summary>
        /// SetDefaultProps runs before the other readonly fields are set. Its ChannelNames
        /// assignment therefore sees _showLegendBox still false and no chart. With the single empty
        /// name the title stays empty and InitChannels does nothing.
        /// </summary>
        public SpectrumViewModel(bool isRecordingMode, bool updateChannelColors, bool useAreaSeries,
        bool isEnabledBandDefinition = true, BandDefinitionModel bandDefinitionModel = null,
        int yMax = 100, double traceThickness = 2, int yMin = 0, int xMax = 10, int xMin = 0,
        bool showLegendBox = false, bool scaleXAxis = true, bool xAxisAllowUserInteraction = true,
        bool scaleYAxisMaxValue = false, bool cursorTrackingSetMaxMin = false)
        {
            SetDefaultProps(isRecordingMode, yMax, yMin, xMax, xMin);
            TraceThickness = traceThickness;
            _xAxisAllowUserInteraction = xAxisAllowUserInteraction;
            _isEnabledBandDefinition = isEnabledBandDefinition;
            _showLegendBox = showLegendBox;
            _scaleXAxis = scaleXAxis;
            _scaleYAxisMaxValue = scaleYAxisMaxValue;
            _cursorTrackingSetMaxMin = cursorTrackingSetMaxMin;
            // The view binds its loaded event to this command, which is how the chart gets its
            // host control.
            OnLoadedCommandDef = new RelayCommand<Spectrum>(OnLoadedCommand);
            // With no model given, an empty BandDefinitionModel is used, so later Reset and
            // SetValues calls always have a target.
            _definitions = bandDefinitionModel ?? new BandDefinitionModel();
            UpdateChannelColors = updateChannelColors;
            ChannelVisibilities = new Dictionary<string, bool>();
            _useAreaSeries = useAreaSeries;
        }

        /// <summary>
        /// Forwards the chart's own messages as plain text; messages whose text is null are
        /// dropped.
        /// </summary>
        private void _chartMessageHandler(ChartMessageInfo info)
        {
            var message = info.GetChartMessageText();
            if (message != null)
                ChartMessageHandler?.Invoke(this, message);
		}

		/// <summary>
		/// Copies the axis settings and builds the chart on the first call only. Later calls change
		/// the fields, and the new values take effect at the next InitChannels or fill. XMax is not
		/// read here. Any exception is written to the console and swallowed.
		/// </summary>
		public void UpdateAxis(SpectrumAxisInfo axis)
        {
            try
            {
                _xMin = axis.XMin;
                _yMin = axis.YMin;
                _yMax = axis.YMax;
                _deltaX = axis.DeltaX;
                _xUnit = axis.XUnit;
                Init();
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
            }
        }

        /// <summary>
        /// _isLoaded is set even when _createSpectrumChart returned early because no control was
        /// set yet, so later UpdateAxis calls will not try again. OnLoadedCommand builds the chart
        /// in that case.
        /// </summary>
        private void Init()
        {
            if (_isLoaded)
            {
                return;
            }
            // Runs synchronously on the application dispatcher, so the chart exists when this
            // returns, provided the control was already set.
            Application.Current.Dispatcher.Invoke(_createSpectrumChart);
            _isLoaded = true;
        }

        /// <summary>
        /// Writes to the chart directly, so the chart must already exist and the call must come
        /// from its thread. The same holds for the next two methods.
        /// </summary>
        public void UpdateMaxY(double yValue)
        {
            _chartSpectrum.ViewXY.YAxes[0].SetRange(0, yValue);
        }

        /// <summary>
        /// Gives a range symmetric about zero; for example, 50 sets -50..50.
        /// </summary>
        public void UpdateYRange(double yValue)
        {
            _chartSpectrum.ViewXY.YAxes[0].SetRange(-yValue, yValue);
        }

        public void UpdateYAxesRange(double minYValue, double maxYValue)
        {
            _chartSpectrum.ViewXY.YAxes[0].SetRange(minYValue, maxYValue);
        }

        /// <summary>
        /// Sets X to the fixed range 1..60. Y is autofitted unless in recording mode, or unless a
        /// zoom has happened while reporting mode is on.
        /// </summary>
        public void ResetMaxY()
        {
            if (_chartSpectrum == null)
            {
                return;
            }
            _chartSpectrum.ViewXY.XAxes[0].SetRange(1, 60);
            if (!_isRecordingMode)
            {
                if (!_zoomChanged || !_saveImage)
                {
                    _chartSpectrum.ViewXY.YAxes[0].Fit(1, out _, true, true);
                }
            }
        }

        /// <summary>
        /// Null data clears the current series of the active kind asynchronously. Non-null data is
        /// plotted through FillSpectrumChart, either inline or queued, depending on isOnUiThread.
        /// </summary>
        public void FeedData(List<double[]> data, bool isOnUiThread = false)
        {
            // Kept before any readiness check, so that data arriving before the chart is built can
            // be replayed by OnLoadedCommand.
            if (!_isRecordingMode && data != null)
            {
                _listValues = data;
            }
            // Reached with null data, or with no running Application; the second case returns
            // before any clearing is queued.
            if (Application.Current == null || data == null)
            {
                if (_chartSpectrum == null)
                {
                    return;
                }
                if (Application.Current == null)
                {
                    return;
                }
                if (_useAreaSeries)
                {
                    Application.Current.Dispatcher.InvokeAsync(() => 
                    {
                        _chartSpectrum.BeginUpdate();
                        _chartSpectrum.ViewXY.AreaSeries.ForEach(a => a.Clear());
                        _chartSpectrum.EndUpdate();
                    });
                    return;
                }

                Application.Current.Dispatcher.InvokeAsync(() =>
                {
                    _chartSpectrum.BeginUpdate();
                    _chartSpectrum.ViewXY.SampleDataSeries.ForEach(a => a.Clear());
                    _chartSpectrum.EndUpdate();
                });
                return;
            }
            FillSpectrumChart(data, isOnUiThread);
        }

        /// <summary>
        /// Runs only for the first control passed in. The order subscribes to Unloaded, builds the
        /// chart, replays the last data outside recording mode, and then reapplies the stored
        /// style.
        /// </summary>
        public void OnLoadedCommand(Spectrum control)
        {
            if (_control == null)
            {
                _control = control;
                InitEventAndDependencies(true);
                _createSpectrumChart();
                if (!_isRecordingMode)
                {
                    FeedData(_listValues);
                }
                UpdateChartStyle(_chartStyle);
            }
        }

        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// The handler is always removed first, so repeated initialisation never subscribes twice;
        /// passing false only unsubscribes.
        /// </summary>
        private void InitEventAndDependencies(bool init)
        {
            if (_control == null)
            {
                return;
            }

            _control.Unloaded -= OnUnloaded;

            if (init)
            {
                _control.Unloaded += OnUnloaded;
            }
        }

        /// <summary>
        /// Default X step 0.5 and an empty unit. The single empty channel name gives the chart one
        /// channel until real names are set.
        /// </summary>
        private void SetDefaultProps(bool isRecordingMode, int yMax, int yMin, int xMax, int xMin)
        {
            _isRecordingMode = isRecordingMode;
            _yMax = yMax;
            _yMin = yMin;
            _xMax = xMax;
            _xMin = xMin;
            _deltaX = 0.5;
            _xUnit = String.Empty;
            ChannelNames = new[] { String.Empty };
        }

        /// <summary>
        /// Builds a new chart and disposes the previous one. It then wires the handlers, rebuilds
        /// the channels, bands and style from the stored fields, and puts the chart into the
        /// control's grid.
        /// </summary>
        private void _createSpectrumChart()
        {
            // Needs the host control and at least one channel name; otherwise no chart is built
            // and _chartSpectrum keeps its old value.
            if (_control == null || ChannelNames == null || ChannelNames.Length == 0)
            {
                return;
            }

            _chartSpectrum?.Dispose();

            _chartSpectrum = new LightningChart();
            // The sender check ignores visibility changes from a chart that has since been
            // replaced.
            _isChartVisible = _chartSpectrum.IsVisible;
            _chartSpectrum.IsVisibleChanged += (sender, e) =>
            {
                if (sender == _chartSpectrum)
                {
                    _isChartVisible = (bool)e.NewValue;
                }
            };
            _chartSpectrum.ChartMessage += _chartMessageHandler;
            // Every setting up to EndUpdate is applied as one batch.
            _chartSpectrum.BeginUpdate();
            _chartSpectrum.SetChartDefaultRenderingOptions();
            SpectrumChartHelper.SetChartProperties(_chartSpectrum, _title ?? string.Empty,
                _showLegendBox, _xMin, _xMax, _yMin, _yMax);
            _chartSpectrum.ViewXY.LegendBoxes[0].CheckBoxStateChanged += OnCheckBoxStateChanged;
            _chartSpectrum.ViewXY.XAxes[0].AllowUserInteraction = _xAxisAllowUserInteraction;
            // The Y axis cannot be dragged or scrolled. Y zoom comes only from the wheel, and only
            // outside recording mode with area series.
            _chartSpectrum.ViewXY.YAxes[0].AllowUserInteraction = false;
            _chartSpectrum.ViewXY.YAxes[0].AllowSeriesDragDrop = false;
            _chartSpectrum.ViewXY.YAxes[0].ZoomingEnabled = !_isRecordingMode;
            _chartSpectrum.ViewXY.YAxes[0].AllowScrolling = false;
            // Right-to-left drag zoom and secondary-button actions are switched off, and panning
            // is limited to the vertical direction.
            _chartSpectrum.ViewXY.ZoomPanOptions.RightToLeftZoomAction = RightToLeftZoomActionXY.None;
            _chartSpectrum.ViewXY.ZoomPanOptions.DeviceSecondaryButtonAction = UserInteractiveDeviceButtonAction.None;
            _chartSpectrum.ViewXY.ZoomPanOptions.PanDirection = PanDirection.Vertical;
            _chartSpectrum.ViewXY.ZoomPanOptions.WheelZooming = !_isRecordingMode && _useAreaSeries
                ? WheelZooming.Vertical
                : WheelZooming.Off;
            _chartSpectrum.ViewXY.ZoomPanOptions.AltEnabled = false;
            _chartSpectrum.ViewXY.ZoomPanOptions.CtrlEnabled = false;
            _chartSpectrum.ViewXY.ZoomPanOptions.ShiftEnabled = false;
            _chartSpectrum.MouseDoubleClick += ChartSpectrumOnMouseDoubleClick;
            _chartSpectrum.MouseClick += _chartSpectrum_MouseClick;
            _chartSpectrum.MouseMove += _chartSpectrum_MouseMove;
            _chartSpectrum.ViewXY.BeforeZooming += ViewXYOnBeforeZooming;
            _chartSpectrum.ViewXY.Zoomed += ViewXYOnZoomed;
            // Cursors collected by AddLineSeriesCursor before this build are attached to the new
            // chart.
            if (_lineSeriesCursors != null)
            {
                _chartSpectrum.ViewXY.LineSeriesCursors = _lineSeriesCursors;
            }
            // This runs on the dispatcher thread, so the Dispatcher.Invoke inside InitChannels
            // executes inline within this update batch.
            InitChannels(ChannelNames);
            // The blue band is added first, so it is Bands[0] and Annotations[0], and the red band
            // is Bands[1] and Annotations[1]. SetCursorTracking and FillSpectrumChartOnUiThread
            // rely on these indexes.
            AddBand(_blueBand, Colors.DarkBlue, false);
            AddBand(_redBand, Colors.DarkRed, false);
            _setChartStyle(_chartStyle);
            _chartSpectrum.EndUpdate();
            // Removes the previous chart from the grid, so the grid only ever holds the current
            // one.
            _control.gridChartSpectrum.Children.Clear();
            _control.gridChartSpectrum.Children.Add(_chartSpectrum);
            // A fresh menu is built with each chart. It holds one entry, which reports the
            // right-clicked X value through MouseRightClickEvent.
            _contextMenu = new ContextMenu();

            var mi = new MenuItem { Tag = "ShowHeadMap", Header = "Show Head Map" };
            mi.Click += ShowHeadMap_Click;
            _contextMenu.Items.Add(mi);
        }

        /// <summary>
        /// The cursors are stored and attached only when _createSpectrumChart next runs. Adding
        /// them after the chart exists does not show them until the chart is rebuilt.
        /// </summary>
        public void AddLineSeriesCursor(double valueAtXAxis)
        {
            var lineCursors = SpectrumChartHelper.GetLineSeriesCursors(valueAtXAxis);
            if (_lineSeriesCursors == null)
            {
                _lineSeriesCursors = new List<LineSeriesCursor>();
            }
            foreach (var lineCursor in lineCursors)
            {
                lineCursor.LineStyle.Color = Colors.Gray;
                _lineSeriesCursors.Add(lineCursor);
            }
        }

        /// <summary>
        /// The menu opens only for the right button while ShowContextMenu is true, anchored at a
        /// zero-size rectangle at the pointer.
        /// </summary>
        private void _chartSpectrum_MouseClick(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Right && ShowContextMenu)
            {
                Point mousePosition = e.GetPosition(_chartSpectrum);
                _contextMenu.PlacementRectangle = new Rect(mousePosition, new Size()); // Set the popup position
                _contextMenu.IsOpen = true; // Open the popup
                _rightClickPoint = mousePosition;
            }
        }

        private void ShowHeadMap_Click(object sender, RoutedEventArgs e)
        {
            // Converts the stored pixel X to an axis value and rounds it; for example, 12.347
            // becomes 12.3.
            _chartSpectrum.ViewXY.XAxes[0].CoordToValue((int)_rightClickPoint.X, out double axisValue, false, true);
            axisValue = Math.Round(axisValue, 1);
            MouseRightClickEvent?.Invoke(this, axisValue);
        }

        /// <summary>
        /// Rebuilds the channels with the reset flag. The stored style is reapplied only if a chart
        /// and a style both exist.
        /// </summary>
        public void Reset()
        {
            InitChannels(_channelNames, true);
            if (_chartSpectrum != null && _chartStyle != null)
            {
                UpdateChartStyle(_chartStyle);
            }
        }

        /// <summary>
        /// Runs synchronously on the chart's dispatcher, so the channels exist when this returns.
        /// The sampling frequency passed is 1/_deltaX: an X step of 0.5 gives 2. _xMin is passed as
        /// the first X value.
        /// </summary>
        private void InitChannels(string[] channels, bool reset = false)
        {
            _chartSpectrum?.Dispatcher.Invoke(() =>
            {
                SpectrumChartHelper.InitChannels(_chartSpectrum, channels, _definitions, _isEnabledBandDefinition,
                    _useAreaSeries, _isFillArea, TraceThickness, _chartStyle, ChannelVisibilities, reset, 1 / _deltaX,
                    _xMin);
            });
        }

        /// <summary>
        /// Each per-channel PointLineSeries gets one marker per band, tagged like that band.
        /// UpdateNearestValue moves a marker to the nearest data point and replaces the start
        /// position set here.
        /// </summary>
        private void AddValueMarker(PointLineSeries pointLineSeries)      
        {
            SeriesEventMarker CreateMarker(string tag)
            {
                return new SeriesEventMarker
                {
                    Tag = tag,
                    Symbol =
                    {
                        BorderColor = Colors.White,
                        BorderWidth = 1,
                        Shape = SeriesMarkerPointShape.Vertical,
                        GradientFill = GradientFillPoint.NoGradient,
                        Color2 = Colors.Transparent,
                        Color3 = Colors.Transparent,
                        Color1 = Colors.Transparent,
                        Width = 7,
                        Height = 7
                    },
                    AllowUserInteraction = false,
                    Label = {Visible = false},
                    Visible = _isEnableCursorTracking,
                    XValue = 15,
                    YValue = 25
                };
            }

            // Clearing first keeps exactly two markers on the series even if this is called again
            // for it.
            pointLineSeries.SeriesEventMarkers.Clear();
            pointLineSeries.SeriesEventMarkers.Add(CreateMarker(_blueBand));
            pointLineSeries.SeriesEventMarkers.Add(CreateMarker(_redBand));
        }

        public void SetCursorTracking(bool value)
        {
            SetCursorTracking(value, false);
        }

        /// <summary>
        /// With findMaxMinValues and value both true, the visible sample-data series are scanned
        /// for the overall peak and trough. The blue band moves to the peak's X, the red band to
        /// the trough's X, and the two labels are pushed apart. Otherwise each band is solved again
        /// at its current position with the new visibility.
        /// </summary>
        public void SetCursorTracking(bool value, bool findMaxMinValues)
        {
            // Recording mode ignores the call completely, and the tracking flag keeps its old
            // value.
            if (_isRecordingMode)
            {
                return;
            }
            _isEnableCursorTracking = value;
            // With no visible series the method returns after storing the flag, so the bands are
            // not updated.
            if (findMaxMinValues & value)
            {
                var values = new List<double>();
                var series = _chartSpectrum.ViewXY.SampleDataSeries.Where(series => series.Visible);
                if (series == null || series.Count() <= 0)
                {
                    return;
                }
                // Both extremes start at 0, so only positive values can set maxX and only negative
                // values can set minX. With all-positive data, minX stays 0.
                double maxX = 0, minX = 0, max = 0, min = 0;
                foreach (var serie in series)
                {

                    double currentMax = serie.SamplesDouble.Max();
                    double currentMin = serie.SamplesDouble.Min();
                    if (currentMax > max)
                    {
                        max = currentMax;
                        // X is the first timestamp plus the sample index over the sampling
                        // frequency. With timestamp 0, index 20 and frequency 2 this gives 10.
                        // IndexOf returns the first occurrence of equal values.
                        maxX = serie.FirstSampleTimeStamp + (serie.SamplesDouble.IndexOf(max) * (1.0 / serie.SamplingFrequency));

                    }
                    if (min > currentMin)
                    {
                        min = currentMin;
                        minX = serie.FirstSampleTimeStamp + (serie.SamplesDouble.IndexOf(min) * (1.0 / serie.SamplingFrequency));
                    }
                }
                values.Add(maxX);
                values.Add(minX);
                _chartSpectrum.Dispatcher.InvokeAsync(() =>
                {
                    // values[0] (peak X) goes to Bands[0] and values[1] (trough X) goes to
                    // Bands[1], each as a window of ±0.1.
                    for (int i = 0; i < _chartSpectrum?.ViewXY.Bands.Count; i++)
                    {
                        var band = _chartSpectrum.ViewXY.Bands[i];
                        _chartSpectrum.BeginUpdate();
                        UpdateNearestValue(new PointDoubleXY(values[i] - 0.1, values[i] + 0.1),
                        value, band);
                        _chartSpectrum.EndUpdate();
                    }
                    var min = _chartSpectrum.ViewXY.Annotations[0];
                    var max = _chartSpectrum.ViewXY.Annotations[1];
                    _chartSpectrum.BeginUpdate();
                    // The annotation that is further right moves 200 axis units further right and
                    // the other moves 200 further left. Annotations at X 10 and 30 end at -190 and
                    // 230.
                    if (min.LocationAxisValues.X > max.LocationAxisValues.X)
                    {
                        min.LocationAxisValues.X += 200;
                        max.LocationAxisValues.X -= 200;
                    }
                    else
                    {
                        min.LocationAxisValues.X -= 200;
                        max.LocationAxisValues.X += 200;
                    }
                    _chartSpectrum.EndUpdate();
                });
                return;
            }

            // Each band is solved again at its left edge and shown or hidden according to the new
            // value.
            _chartSpectrum.Dispatcher.InvokeAsync(() =>
            {
                foreach (var band in _chartSpectrum?.ViewXY.Bands)
                {
                    _chartSpectrum.BeginUpdate();
                    UpdateNearestValue(new PointDoubleXY(band.ValueBegin, band.ValueEnd),
                        value, band);
                    _chartSpectrum.EndUpdate();
                }
            });
        }

        /// <summary>
        /// Null or empty titles are ignored. The title reaches the chart only when it is next built
        /// or when ChannelNames changes.
        /// </summary>
        public void SetTitle(string title)
        {
            if (!String.IsNullOrEmpty(title))
            {
                _title = title;
            }
        }

        /// <summary>
        /// The flag is used by later InitChannels calls. Existing area series are filled with their
        /// own line colour, or their fill is cleared.
        /// </summary>
        public void SetFillArea(bool value)
        {
            _isFillArea = value;
            _chartSpectrum?.Dispatcher?.InvokeAsync(() =>
            {
                foreach (var serie in _chartSpectrum.ViewXY.AreaSeries)
                {
                    serie.Fill.Style = value ? RectFillStyle.ColorOnly : RectFillStyle.None;
                    serie.Fill.Color = value ? serie.LineStyle.Color : Colors.Transparent;
                }
            });
        }

        /// <summary>
        /// Reports the X axis value under the pointer on every mouse move, whether or not tracking
        /// is on.
        /// </summary>
        private void _chartSpectrum_MouseMove(object sender, MouseEventArgs e)
        {
            Point mousePosition = e.GetPosition(_chartSpectrum);
            _chartSpectrum.ViewXY.XAxes[0].CoordToValue((int)mousePosition.X, out var axisValue, false, true);
            MousePositionChangedEvent?.Invoke(this, axisValue);
        }

        /// <summary>
        /// Handles a band drag by tag. The pointer's X is clamped to [_xMin + 0.5, last data X -
        /// 0.5], the band is recentred there if clamped, and then the band is snapped to the
        /// nearest data. Example: _xMin 0, last X 60, band width 0.2, drag to 0.3 gives axis value
        /// 0.5 and a band of 0.4..0.6.
        /// </summary>
        private void _chartSpectrum_MouseMove(string bandTag, MouseEventArgs e)
        {
            if (_isEnableCursorTracking)
            {
                _chartSpectrum.Dispatcher.InvokeAsync(() =>
                {
                    _chartSpectrum.BeginUpdate();
                    if (_chartSpectrum.ViewXY.PointLineSeries.Any()
                        && _chartSpectrum.ViewXY.PointLineSeries[0] != null
                        && _chartSpectrum.ViewXY.Bands.Any())
                    {
                        var band =
                            _chartSpectrum.ViewXY.Bands.FirstOrDefault(x1 => x1.Tag == bandTag);

                        if (band == null)
                        {
                            return;
                        }

                        Point mousePosition = e.GetPosition(_chartSpectrum);
                        _chartSpectrum.ViewXY.XAxes[0].CoordToValue((int)mousePosition.X, out var axisValue, false, true);
                        var minValue = _xMin + 0.5;
                        var maxValue = _chartSpectrum.ViewXY.PointLineSeries[0].Points.LastOrDefault().X - 0.5;
                        var delta = band.ValueEnd - band.ValueBegin;
                        if (axisValue <= minValue)
                        {
                            axisValue = minValue;
                            band.ValueBegin = minValue - delta/2;
                            band.ValueEnd = minValue + delta / 2;
                        }
                        else if (axisValue >= maxValue)
                        {
                            axisValue = maxValue;
                            band.ValueBegin = maxValue - delta / 2;
                            band.ValueEnd = maxValue + delta / 2;
                        }
                        UpdateNearestValue(new PointDoubleXY(axisValue, mousePosition.Y), true, band);
                    }
                    _chartSpectrum.EndUpdate();
                });
            }
        }

        /// <summary>
        /// For each per-channel PointLineSeries, solves the value at position.X, moves that
        /// channel's marker for this band to the nearest point and adds a "tag:value" line. The
        /// band is then snapped to the first channel's nearest X and its annotation is filled in.
        /// position.Y is not used.
        /// </summary>
        private void UpdateNearestValue(PointDoubleXY position, bool visible, Band band)
        {
            List<PointDoubleXY> result = new List<PointDoubleXY>();

            #region Formatting

            var text = String.Empty;


            // The label column is the longest series tag plus one, with a minimum of 4. Tags "Fp1"
            // and "Cz" give 4, so the header starts "Freq:" or "Time:".
            var maxLength = 6;
            if (_chartSpectrum.ViewXY.PointLineSeries != null &&
                _chartSpectrum.ViewXY.PointLineSeries.Count > 0)
            {
                maxLength = _chartSpectrum.ViewXY.PointLineSeries.Max(m => m.Tag.ToString().Length) + 1;
            }

            if (maxLength < 4)
            {
                maxLength = 4;
            }

            var formattedTime = String.Empty;
            var formattedUnit = String.Empty;
            if (_useAreaSeries)
            {
                formattedTime = "Freq".PadRight(maxLength) + ":";
                formattedUnit = "Hz";
                // Widened only after the header is built, so in area mode the channel lines are
                // padded 2 wider than the header, for example "Fp1   :3.142".
                maxLength += 2;
            }
            else
            {
                formattedTime = "Time".PadRight(maxLength) + ":";
                formattedUnit = "ms";
            }
            #endregion

            foreach (var viewXYPointLineSeries in _chartSpectrum.ViewXY.PointLineSeries)
            {
                // Every series starts out visible. Without band definitions, a series is hidden
                // and skipped when its channel's area or sample series is missing or hidden; with
                // band definitions, every channel is read.
                viewXYPointLineSeries.Visible = true;
                if (!_isEnabledBandDefinition)
                {
                    if (_useAreaSeries)
                    {
                        var areaSeries = _chartSpectrum.ViewXY.AreaSeries.FirstOrDefault(x => x.Tag == viewXYPointLineSeries.Tag);
                        if (areaSeries != null && areaSeries.Visible)
                        {
                            // fall through
                        }
                        else
                        {
                            viewXYPointLineSeries.Visible = false;
                            continue;
                        }
                    }
                    else
                    {
                        var series = _chartSpectrum.ViewXY.SampleDataSeries.FirstOrDefault(x => x.Tag == viewXYPointLineSeries.Tag);
                        if (series != null && series.Visible)
                        {
                            // fall through
                        }
                        else
                        {
                            viewXYPointLineSeries.Visible = false;
                            continue;
                        }
                    }
                }

                var mark = viewXYPointLineSeries.SeriesEventMarkers.FirstOrDefault(x => x.Tag == band.Tag);
                LineSeriesValueSolveResult v = viewXYPointLineSeries.SolveYValueAtXValue(position.X);
                if (v.SolveStatus == LineSeriesSolveStatus.Success)
                {
                    double nearX = viewXYPointLineSeries.Points[v.NearestDataPointIndex].X;
                    double nearY = viewXYPointLineSeries.Points[v.NearestDataPointIndex].Y;

                    result.Add(new PointDoubleXY(nearX, nearY));

                    var tag = viewXYPointLineSeries.Tag.ToString();
                    // Each channel value is rounded to three decimals.
                    text += $"\n{tag.PadRight(maxLength)}:{Math.Round(nearY, 3)}";
                    if (mark != null)
                    {
                        mark.Visible = visible;
                        mark.XValue = nearX;
                        mark.YValue = nearY;
                    }
                }
                else
                {
                    if (mark != null)
                    {
                        mark.Visible = false;
                    }

                    // Hides the band when a channel cannot be solved. If any channel succeeds, the
                    // band is shown again below with the requested visibility.
                    band.Visible = false;
                }
            }

            // With no solved channel the band stays hidden and the annotation is left as it was.
            if (!result.Any())
            {
                return;
            }

            // The first solved channel fixes the band's X. Other channels only add their own
            // nearest values to the text.
            var frequency = result[0];

            // The annotation is placed at the vertical middle of the current Y range; for example,
            // 0..100 gives 50.
            var xRange = _chartSpectrum.ViewXY.XAxes[0].Maximum - _chartSpectrum.ViewXY.XAxes[0].Minimum;
            var yCentre = (_chartSpectrum.ViewXY.YAxes[0].Maximum - _chartSpectrum.ViewXY.YAxes[0].Minimum) / 2 +
                          _chartSpectrum.ViewXY.YAxes[0].Minimum;
            var xCentre = xRange / 2 + _chartSpectrum.ViewXY.XAxes[0].Minimum;

            #region Set text

            // The header shows the snapped X with two decimals and the unit, for example "Freq:
            // 12.35 Hz".
            formattedTime += $"{frequency.X:0.00} ";
            formattedTime += formattedUnit;

            band.ValueBegin = frequency.X - 0.1;
            band.ValueEnd = frequency.X + 0.1;
            band.Visible = visible;

            double annX;

            // Sample mode puts the label at the band. Area mode shifts it 3 units toward the
            // centre of the X range: with range 0..60 a band at 40 gets 37, and a band at 10 gets
            // 13.
            if (!_useAreaSeries)
            {
                annX = frequency.X;
            }
            else if (xCentre < frequency.X)
            {
                annX = frequency.X - 3;
            }
            else
            {
                annX = frequency.X + 3;
            }

            // Every band made by AddBand has an annotation with the same tag, so this lookup finds
            // one for those bands.
            var annotation = _chartSpectrum.ViewXY.Annotations.FirstOrDefault(x => x.Tag == band.Tag);
            annotation.LocationAxisValues = new PointDoubleXY(annX, yCentre);
            annotation.Visible = visible;
            annotation.Text = formattedTime + " " + text;

            #endregion
        }

        /// <summary>
        /// Adds a draggable, non-resizable band of width 0.2 centred at 15 for the blue tag and at
        /// 50 for any other tag, plus an annotation with the same tag. Both start hidden unless
        /// tracking is on.
        /// </summary>
        public void AddBand(string tag, Color color, bool showInLegendBox)
        {
            var viewXy = _chartSpectrum.ViewXY;
            var band = new Band(viewXy, viewXy.XAxes[0], viewXy.YAxes[0])
            {
                Behind = true,
                Binding = AxisBinding.Edges
            };
            var value = tag == _blueBand ? 15 : 50;

            band.ShowInLegendBox = showInLegendBox;
            band.Fill.Color = color;
            band.Fill.GradientColor = color;
            band.Fill.GradientDirection = 0;
            band.Fill.GradientFill = GradientFill.Solid;
            band.Title.Visible = true;
            band.AllowUserInteraction = true;
            band.AllowResizeByUser = false;
            // Dragging routes through the tag-based mouse handler, so the band snaps to data and
            // its readout is refreshed.
            band.DraggedByUser += BandXOnDraggedByUser;
            band.AllowMoveByUser = true;
            band.Title.Visible = false;
            band.Visible = _isEnableCursorTracking;
            band.Tag = tag;
            band.ValueBegin = value - 0.1;
            band.ValueEnd = value + 0.1;
            band.Behind = false;
            viewXy.Bands.Add(band);

            var annotation =
                new AnnotationXY(_chartSpectrum.ViewXY, _chartSpectrum.ViewXY.XAxes[0], _chartSpectrum.ViewXY.YAxes[0])
                {
                    Text = null,
                    Tag = tag,
                    LocationCoordinateSystem = CoordinateSystem.RelativeCoordinatesToTarget,
                    Style = AnnotationStyle.LabelOnlyBoxCallout,
                    AllowUserInteraction = false,
                    Visible = _isEnableCursorTracking
                };

            // Starts the label at the band's X and Y 5, in axis values, with a transparent box and
            // no border or shadow.
            annotation.LocationAxisValues = new PointDoubleXY(value, 5);
            annotation.LocationCoordinateSystem = CoordinateSystem.AxisValues;
            annotation.Style = AnnotationStyle.None;
            annotation.Fill.GradientColor = Colors.Transparent;
            annotation.Fill.Color = Colors.Transparent;
            annotation.Fill.GradientFill = GradientFill.Solid;
            annotation.BorderVisible = false;
            annotation.Visible = _isEnableCursorTracking;
            annotation.Shadow.Visible = false;

            _chartSpectrum.ViewXY.Annotations.Add(annotation);
        }

        /// <summary>
        /// Passes the dragged band's tag on, so only that band and its annotation are updated.
        /// </summary>
        private void BandXOnDraggedByUser(object sender, EventArgs e)
        {
            Band band = sender as Band;
            _chartSpectrum_MouseMove(band.Tag.ToString(), e as MouseEventArgs);
        }

        private void ViewXYOnZoomed(object sender, ZoomedXYEventArgs e)
        {
        }

        /// <summary>
        /// Only zooms that change a Y range are handled. Unless _scaleYAxisMaxValue is set, the Y
        /// axis is pinned to start at 0 with the new maximum. Tracking is refreshed so the labels
        /// recentre in the new range.
        /// </summary>
        private void ViewXYOnBeforeZooming(object sender, BeforeZoomingXYEventArgs e)
        {
            if (!e.YRanges.Any())
            {
                return;
            }

            _zoomChanged = true;
            if (!_scaleYAxisMaxValue)
            {
                _chartSpectrum.ViewXY.YAxes[0].SetRange(0, e.YRanges[0].NewMax);
            }
            if (_isEnableCursorTracking)
            {
                SetCursorTracking(_isEnableCursorTracking);
            }
        }

        /// <summary>
        /// Clears the zoom flag. Y is autofitted again unless the max value is fixed, or the chart
        /// is in recording or reporting mode.
        /// </summary>
        private void ChartSpectrumOnMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            _zoomChanged = false;
            if (!_scaleYAxisMaxValue && !_isRecordingMode && !_saveImage)
            {
                _chartSpectrum.ViewXY.YAxes[0].Fit(1, out _, true, true);
            }
        }

        /// <summary>
        /// The thickness is stored for later InitChannels calls and applied now to area series
        /// only.
        /// </summary>
        public void SetChannelThickness(int val)
        {
            TraceThickness = val;
            _chartSpectrum?.Dispatcher?.InvokeAsync(() =>
            {
                foreach (var seriesPoints in _chartSpectrum.ViewXY.AreaSeries)
                {
                    seriesPoints.LineStyle.Width = val;
                }
            });
        }

        /// <summary>
        /// Data is dropped when the chart is missing or disposed, although FeedData has already
        /// kept a copy outside recording mode. Callers already on the UI thread avoid the queue by
        /// passing true.
        /// </summary>
        private void FillSpectrumChart(List<double[]> values, bool isOnUiThread)
        {
            if (!IsReady)
            {
                return;
            }

            if (isOnUiThread)
            {
                FillSpectrumChartOnUiThread(values);
            }
            else
            {
                Application.Current.Dispatcher.InvokeAsync(() => FillSpectrumChartOnUiThread(values));
            }
        }

        private void FillSpectrumChartOnUiThread(List<double[]> values)
        {
            // Checked again because a queued fill can run after Dispose or before a new chart
            // exists.
            if (_isDisposed || _chartSpectrum == null)
            {
                return;
            }

            _chartSpectrum.BeginUpdate();
            if (_isEnabledBandDefinition)
            {
                _definitions.Reset();
            }
            // Extremes start at 0 for the whole fill, across all channels, so maxX and minX stay 0
            // unless some value is above or below zero.
            double max = 0, min = 0, maxX = 0, minX = 0;
            if (!_isRecordingMode)
            {
                // The hidden lookup series are rebuilt on every fill, so they always match the
                // latest data.
                _chartSpectrum.ViewXY.PointLineSeries.Clear();
            }
            // One array is read per channel name, so values must hold at least ChannelNames.Length
            // arrays. Extra arrays are ignored.
            for (var channelIndex = 0; channelIndex < ChannelNames.Length; channelIndex++)
            {
                var lineValues = values[channelIndex];
                var valuesCount = lineValues.Length;

                var xValue = _deltaX;
                var points = _isRecordingMode ? null : new SeriesPoint[valuesCount];
                var areaPoints = (_useAreaSeries && !_isEnabledBandDefinition)
                    ? new AreaSeriesPoint[valuesCount]
                    : null;

                for (var i = 0; i < valuesCount; i++)
                {
                    // The X value is the index times the step plus the start; with step 0.5 and
                    // start 0, index 3 gives 1.5.
                    var x = i * xValue + _xMin;
                    var y = lineValues[i];
                    points?.SetValue(new SeriesPoint(x, y), i);
                    var point = new AreaSeriesPoint(x, y);
                    areaPoints?.SetValue(point, i);
                    var result = true;
                    // With band definitions, only points that the model accepts count toward the
                    // extremes; without them, every point counts.
                    if (_isEnabledBandDefinition)
                    {
                        result = _definitions.SetValues(point);
                    }

                    if (y > max & result)
                    {
                        max = y;
                        maxX = x;
                    }

                    if (y < min & result)
                    {
                        min = y;
                        minX = x;
                    }
                }

                if (_useAreaSeries)
                {
                    SpectrumChartHelper.AddAreaSeries(_chartSpectrum, channelIndex, areaPoints, _isEnabledBandDefinition, _definitions);
                }
                else
                {
                    SpectrumChartHelper.AddSampleDataSeries(_chartSpectrum, _isEnabledBandDefinition, channelIndex, lineValues);
                }

                if (_isRecordingMode)
                {
                    continue;
                }

                // Hidden and left out of autofit. It exists only to be searched by tag in
                // UpdateNearestValue, and it carries the two band markers.
                var pls = new PointLineSeries
                {
                    AllowUserInteraction = false,
                    Points = points,
                    Visible = true,
                    IncludeInAutoFit = false,
                    LineVisible = false,
                    PointsVisible = false,
                    LineStyle = { Width = 1, Color = Colors.Red, AntiAliasing = LineAntialias.None },
                    ShowInLegendBox = false,
                    Tag = ChannelNames[channelIndex]
                };
                AddValueMarker(pls);
                _chartSpectrum.ViewXY.PointLineSeries.Add(pls);
            }

            MaxYEvent?.Invoke(this, max);
            // X is reset to 1..60 after each fill unless scaling is turned off.
            if (_scaleXAxis)
            {
                _chartSpectrum.ViewXY.XAxes[0].SetRange(1, 60);
            }
            if (!_isRecordingMode)
            {
                // Y is refitted after each fill unless a zoom has happened while reporting mode is
                // on.
                if (!_zoomChanged || !_saveImage)
                {
                    _chartSpectrum.ViewXY.YAxes[0].Fit(1, out _, true, true);
                }
            }

            if (_cursorTrackingSetMaxMin)
            {
                // Here the blue band goes to the trough's X and the red band to the peak's X, each
                // with a width of 0.2.
                _chartSpectrum.ViewXY.Bands[0].ValueBegin = minX - 0.1;
                _chartSpectrum.ViewXY.Bands[0].ValueEnd = minX + 0.1;
                _chartSpectrum.ViewXY.Bands[1].ValueBegin = maxX - 0.1;
                _chartSpectrum.ViewXY.Bands[1].ValueEnd = maxX + 0.1;
            }

            _chartSpectrum.EndUpdate();
            // Set and announced only after a fill has actually run on a live chart.
            _dataLoaded = true;
            DataLoadedEvent?.Invoke(this, null);
        }

        /// <summary>
        /// True once a chart exists; it does not check whether data has been loaded.
        /// </summary>
        public bool IsReadyImageData()
        {
            if (_chartSpectrum == null)
            {
                return false;
            }
            return true;
        }

        public void SaveImage(string fileName)
        {
            // The theme is captured so it can be restored after the export colours are used for
            // the capture.
            var currentTheme = _chartSpectrum.ColorTheme;
            // The export colours leave the area series untouched, so the area colours captured
            // here are the chart's own, which the loop below puts back after the theme.
            _chartSpectrum.BeginUpdate();
            SpectrumChartHelper.SetSpectrumSaveImageColors(_chartSpectrum);
            var listFrom = _chartSpectrum.ViewXY.AreaSeries.Select(x => x.Fill.Color).ToList();
            var listColorFrom = _chartSpectrum.ViewXY.AreaSeries.Select(x => x.LineStyle.Color).ToList();
            _chartSpectrum.EndUpdate();
            var image = LightningChartHelper.NFChartCaptureToByteArray(_chartSpectrum);
            // A failed capture breaks into an attached debugger and then throws, so the file is
            // not written.
            if (image is null)
            {
                Debugger.Break();
                throw new Exception("spectrum screenshot failed");
            }

            image.Save(fileName);
            // After saving, the theme is restored, then the area colours by index, and then the
            // annotations are restyled with white text and tracking visibility.
            _chartSpectrum.ColorTheme = currentTheme;
            for (var i = 0; i < _chartSpectrum.ViewXY.AreaSeries.Count; i++)
            {
                _chartSpectrum.ViewXY.AreaSeries[i].Fill.Color = listFrom[i];
                _chartSpectrum.ViewXY.AreaSeries[i].LineStyle.Color = listColorFrom[i];
            }

            foreach (var annotation in _chartSpectrum.ViewXY.Annotations)
            {
                annotation.Style = AnnotationStyle.None;
                annotation.Fill.GradientColor = Colors.Transparent;
                annotation.Fill.Color = Colors.Transparent;
                annotation.Fill.GradientFill = GradientFill.Solid;
                annotation.BorderVisible = false;
                annotation.TextStyle.Color = Colors.White;
                annotation.Visible = _isEnableCursorTracking;
                annotation.Shadow.Visible = false;
            }
            _loaded = true;
            _saveImage = false;
        }

        /// <summary>
        /// The cursor readout is refreshed asynchronously so that the channels the user hides drop
        /// out of it. Only area series changes are recorded in ChannelVisibilities and announced.
        /// </summary>
        private void OnCheckBoxStateChanged(object sender, CheckBoxStateChangedEventArgs e)
        {
			if (!_isRecordingMode)
			{
				_chartSpectrum?.Dispatcher.InvokeAsync(() =>
				{
					SetCursorTracking(_isEnableCursorTracking);
				});
			}

			if (!(e.Series is AreaSeries areaSeries))
            {
                return;
            }

            ChannelVisibilities[areaSeries.Tag.ToString()] = e.IsChecked;
            ChannelVisibilitiesChangedEvent?.Invoke(this,
                new ChannelVisibilityEventArgs
                {
                    ChannelName = areaSeries.Tag.ToString(),
                    Visible = e.IsChecked
                });
        }

        /// <summary>
        /// The definition with this label is found, and its index is also used as the area series
        /// index. The series' visibility follows the definition's IsEnabled rather than flipping
        /// its current state. The colour is parsed from the definition's string.
        /// </summary>
        public void ToggleSeriesVisible(string label)
        {
            _chartSpectrum?.Dispatcher.InvokeAsync(() =>
            {
                _chartSpectrum.BeginUpdate();
                var index = _definitions.BandDefinitionInfos.FindIndex(x => x.Label == label);
                var bandDefinition = _definitions.BandDefinitionInfos[index];
                var color = (Color) ColorConverter.ConvertFromString(bandDefinition.Color);
                if (_chartSpectrum.ViewXY.AreaSeries.Count > index)
                {
                    _chartSpectrum.ViewXY.AreaSeries[index]
                        .Visible = bandDefinition.IsEnabled;
                    _chartSpectrum.ViewXY.AreaSeries[index]
                        .Fill.Color = color;
                    _chartSpectrum.ViewXY.AreaSeries[index].LineStyle.Color = color;
                }

                _chartSpectrum.EndUpdate();
            });
        }

        /// <summary>
        /// Unsubscribes, takes the chart out of the grid, drops the control and marks the view
        /// model disposed so queued fills stop. The chart is freed when idle, and the field is
        /// cleared only if no newer chart has replaced it in the meantime.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();

            InitEventAndDependencies(false);
            _control?.gridChartSpectrum?.Children?.Clear();
            _control = null;
            _isDisposed = true;

            var chart = _chartSpectrum;
            chart.DisposeWhenIdle(() =>
            {
                if (_chartSpectrum == chart)
                {
                    _chartSpectrum = null;
                }
            });
        }

        /// <summary>
        /// Switches on the reporting behaviour used by autofit and double-click until SaveImage
        /// finishes.
        /// </summary>
        public void SetReportingMode()
        {
            _saveImage = true;
        }

        /// <summary>
        /// A clone is stored so a chart built later gets the same style. The style is applied to
        /// the current chart asynchronously, and channel colours change only when
        /// UpdateChannelColors is set.
        /// </summary>
        public void UpdateChartStyle(ChartStyleDto dto)
        {
            if (dto == null)
            {
                return;
            }
            _chartStyle = dto.Clone();
            _chartSpectrum?.Dispatcher.InvokeAsync(() =>
            {
                _chartSpectrum.BeginUpdate();
                if (UpdateChannelColors)
                {
                    _setChannelColors(dto);
                }
                _setChartStyle(dto);
                _chartSpectrum.EndUpdate();
            });
        }

        /// <summary>
        /// Each area series' line colour is looked up from the style by its tag.
        /// </summary>
        private void _setChannelColors(ChartStyleDto dto)
        {
            if (dto == null)
            {
                return;
            }
            _chartStyle = dto.Clone();
            if (_chartSpectrum == null)
            {
                return;
            }
            _chartSpectrum.ViewXY.AreaSeries.ForEach(s =>
                s.LineStyle.Color = ColorHelper.GetColorForChannel(dto, s.Tag?.ToString()));
        }

        /// <summary>
        /// The same fill is used for the plot area and the outer chart background, and the grid
        /// colours come from the style.
        /// </summary>
        private void _setChartStyle(ChartStyleDto dto)
        {
            if (_chartSpectrum == null || dto == null)
            {
                return;
            }
            _chartSpectrum.ViewXY.GraphBackground.Color = dto.ChartViewStyle.Color;
            _chartSpectrum.ViewXY.GraphBackground.GradientColor = dto.ChartViewStyle.GradientColor;
            _chartSpectrum.ViewXY.GraphBackground.Style = dto.ChartViewStyle.Style;
            _chartSpectrum.ViewXY.GraphBackground.GradientFill = dto.ChartViewStyle.GradientFillType;
            _chartSpectrum.ViewXY.GraphBackground.GradientDirection = dto.ChartViewStyle.GradientDirection;
            _chartSpectrum.ChartBackground.Color = dto.ChartViewStyle.Color;
            _chartSpectrum.ChartBackground.GradientColor = dto.ChartViewStyle.GradientColor;
            _chartSpectrum.ChartBackground.Style = dto.ChartViewStyle.Style;
            _chartSpectrum.ChartBackground.GradientFill = dto.ChartViewStyle.GradientFillType;
            _chartSpectrum.ChartBackground.GradientDirection = dto.ChartViewStyle.GradientDirection;
            _chartSpectrum.ViewXY.YAxes[0].LabelsColor = dto.ChartViewStyle.XAxesLabelColor;
            _chartSpectrum.ViewXY.XAxes[0].LabelsColor = dto.ChartViewStyle.YAxesLabelColor;
            _chartSpectrum.ViewXY.YAxes[0].MajorGrid.Color = dto.ChartViewStyle.YAxesGridColor;
            _chartSpectrum.ViewXY.YAxes[0].MinorGrid.Color = dto.ChartViewStyle.YAxesGridColor;
            _chartSpectrum.ViewXY.XAxes[0].MajorGrid.Color = dto.ChartViewStyle.XAxesGridColor;
            _chartSpectrum.ViewXY.XAxes[0].MinorGrid.Color = dto.ChartViewStyle.XAxesGridColor;
            var backColor = dto.ChartViewStyle.Color;
            var r = backColor.R;
            var g = backColor.G;
            var b = backColor.B;

            _chartSpectrum.ViewXY.Annotations.ForEach(a =>
            {
                // Annotation text uses the inverse of the background colour; a background of
                // (30,30,30) gives text of (225,225,225).
                a.TextStyle.Color = Color.FromArgb(255, (byte)(255 - r), (byte)(255 - g), (byte)(255 - b));
            });
        }

        /// <summary>
        /// If any area series is hidden, all channels are set visible; otherwise all are set
        /// hidden. The new state is stored by series title, announced with the whole dictionary,
        /// and then applied to the chart.
        /// </summary>
        public void SelectDeselectAllChannels()
        {
            if (_chartSpectrum?.ViewXY?.AreaSeries == null || _chartSpectrum.ViewXY.AreaSeries.Count == 0)
            {
                return;
            }

            var result = false;

            if (_chartSpectrum.ViewXY.AreaSeries.Any(a => !a.Visible))
            {
                result = true;
            }

            foreach (var areaSeries in _chartSpectrum.ViewXY.AreaSeries)
            {
                if (ChannelVisibilities.ContainsKey(areaSeries.Title.Text))
                {
                    ChannelVisibilities[areaSeries.Title.Text] = result;
                }
                else
                {
                    ChannelVisibilities.Add(areaSeries.Title.Text, result);
                }
            }

            ChannelVisibilitiesChangedEvent?.Invoke(this,
                new ChannelVisibilityEventArgs
                {
                    Visible = result,
                    ChannelVisibilities = ChannelVisibilities
                });
            SetChannelVisibilities(null);
        }

        /// <summary>
        /// Null reapplies the stored dictionary. A non-empty dictionary replaces it with the
        /// caller's instance and is then applied. Otherwise a single named channel is set, and an
        /// empty dictionary with no name does nothing.
        /// </summary>
        public void SetChannelVisibilities(ChannelVisibilityEventArgs channelVisibilityEventArgs)
        {
            if (channelVisibilityEventArgs == null)
            {
                _setChannelVisibilities();
            }
            else if (channelVisibilityEventArgs.ChannelVisibilities != null && channelVisibilityEventArgs.ChannelVisibilities.Count > 0)
            {
                ChannelVisibilities = channelVisibilityEventArgs.ChannelVisibilities;
                _setChannelVisibilities();
            }
            else if (!String.IsNullOrEmpty(channelVisibilityEventArgs.ChannelName))
            {
                _setChannelVisibility(channelVisibilityEventArgs.ChannelName, channelVisibilityEventArgs.Visible);
            }
        }

        /// <summary>
        /// The wanted state is recorded even when no series has this title. The series is changed
        /// on the calling thread, so this must run on the chart's thread.
        /// </summary>
        private void _setChannelVisibility(string channelName, bool visible)
        {
            if (!ChannelVisibilities.ContainsKey(channelName))
            {
                ChannelVisibilities.Add(channelName, visible);
            }
            else
            {
                ChannelVisibilities[channelName] = visible;
            }

            var areaSeries = _chartSpectrum?.ViewXY.AreaSeries.Where(sds => sds.Title.Text == channelName).FirstOrDefault();
            if (areaSeries == null)
            {
                return;
            }
            areaSeries.Visible = visible;
        }

        /// <summary>
        /// Series whose title is not in the dictionary keep their current visibility.
        /// </summary>
        private void _setChannelVisibilities()
        {
            _chartSpectrum?.Dispatcher.InvokeAsync(() =>
            {
                foreach (var areaSeries in _chartSpectrum.ViewXY.AreaSeries)
                {
                    if (ChannelVisibilities.ContainsKey(areaSeries.Title.Text))
                    {
                        areaSeries.Visible = ChannelVisibilities[areaSeries.Title.Text];
                    }
                }
            });
        }

        /// <summary>
        /// Flips the sample-data series at this index; an index past the end is ignored.
        /// </summary>
        public void SetSampleDataSeriesChannelVisibility(int indexOfChannel)
        {
            _chartSpectrum?.Dispatcher.InvokeAsync(() =>
            {
                if (_chartSpectrum.ViewXY.SampleDataSeries == null)
                {
                    return;
                }
                if (_chartSpectrum.ViewXY.SampleDataSeries.Count <= indexOfChannel)
                {
                    return;
                }
                var viewXySampleDataSeries = _chartSpectrum.ViewXY.SampleDataSeries[indexOfChannel];
                viewXySampleDataSeries.Visible = !viewXySampleDataSeries.Visible;
            });
        }
    }
}
