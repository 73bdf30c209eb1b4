/*
 * Drives a WPF chart with three stacked bands and three side gauges that show neurofeedback
 * protocol statistics. The absolute band shows one selected measure with its range lines, the
 * normalized band shows a value and range lines per feedback, and the feedback band shows
 * unsmoothed and smoothed traces. When the hosting control loads, the chart, its segmented Y axes
 * and one sample series per plotted quantity are built on the UI dispatcher from the protocol
 * given to SetNFBProtocol. FeedData then appends one sample per series in the same fixed order the
 * series were created, so the index lists kept here must stay in step with that order. Legend
 * checkboxes and the selected measure toggle series visibility through those index lists, and the
 * absolute axis is rescaled from ranges held on the shared model. In recording mode, chart renders
 * and resizes create and position the gauges, and each single statistics update moves their
 * pointers.
 */
using Arction.Wpf.Charting;
using Arction.Wpf.Charting.Axes;
using Arction.Wpf.Charting.SeriesXY;
using Arction.Wpf.Charting.Views;
using Arction.Wpf.Charting.Views.ViewXY;
using Zalbezo.Common.ViewModels.Base;
using Nordenix.Arction.Control.Models;
using Nordenix.Arction.Control.Models.Dtos.ChartStyles;
using Nordenix.Arction.WPF.Helpers;
using Nordenix.CoreUtils.Neurofeedback;
using Nordenix.CoreUtils.Neurofeedback.Protocol;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Nordenix.CoreUtils;
using Syncfusion.UI.Xaml.Gauges;
using System.Windows.Threading;
using Arction.Wpf.Charting.Titles;
using Nordenix.Arction.Control.Models.Dtos;
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Nordenix.Arction.Control;

namespace Nordenix.Arction.Control.Charts.Series.Feedback {
    public class FeedbackSeriesChartViewModel : BaseViewModel
    {
        public ICommand OnLoadedCommandDef { get; }
        private FeedbackSeriesChartControl _control;
        private ChartStyleDto _chartStyle;
        /// <summary>
        /// Null until CreateViewChart runs, and null again after the idle callback in Dispose. Most
        /// public methods return early while it is null; FeedData with a list caches the list for
        /// replay instead.
        /// </summary>
        private LightningChart _chart { get; set; }

        public double SamplingRate => _model.SamplingFrequency;

        public event EventHandler<string> ChartMessageHandler;
        /// <summary>
        /// Raised with a null sender when a chart is built, and outside recording mode after each
        /// FeedData call with this view model as sender.
        /// </summary>
        public EventHandler<LightningChart> ChartCreatedEvent;
        private readonly FeedbackControlModel _model;

        /// <summary>
        /// Single X axis shared by every series. _setChartStyle dereferences it without a check, so
        /// styling relies on CreateViewChart having created it first.
        /// </summary>
        private ChartXAxis _xAxis;
        /// <summary>
        /// Once created it holds exactly three axes in the order absolute, normalized, feedback.
        /// Series, segments and gauges refer to them by the positions 0, 1 and 2.
        /// </summary>
        private List<AxisY> _yAxisList;

        /// <summary>
        /// Created by _addBarsNextToAxes, which runs only in recording mode. Until then these are
        /// null, and every method that touches the gauges checks _gaugesCreated or null first.
        /// </summary>
        SfLinearGauge _absoluteGauge;
        SfLinearGauge _normalizedGauge;
        SfLinearGauge _feedbackGauge;

        /// <summary>
        /// Position of the selected measure within the selected feedback's measure list. Together
        /// with _selectedFeedbackIndex it picks the visible absolute series, the ProtocolRanges
        /// entry that scales the absolute axis, and the statistics shown on the absolute gauge.
        /// </summary>
        private int _selectedMeasureIndex;

        private int _selectedFeedbackIndex;

        /// <summary>
        /// The axis titles also serve as axis tags, which is how the absolute axis is found again
        /// later.
        /// </summary>
        private const string _absoluteAxisTitle = "Absolute";
        private const string _normalizedAxisTitle = "Normalized";
        private const string _feedbackAxisTitle = "Feedback";

        //axisTitle
        private const string _unsmoothedTitleText = "Unsmoothed";
        private const string _smoothedTitleText = "Smoothed";
        /// <summary>
        /// Global switches for all unsmoothed traces and all smoothed traces. Each is combined with
        /// the feedback's own legend state.
        /// </summary>
        private bool _unsmoothedVisible = true;
        private bool _smoothedVisible = true;
        
        /// <summary>
        /// Gates every normalized max/min line, on top of each feedback's own checkbox.
        /// </summary>
        private bool _normalizedRangesVisible = true;
        /// <summary>
        /// Holds the series index of each feedback's normalized value, in protocol order; that
        /// feedback's range max and min follow at +1 and +2. The dictionary is keyed by the same
        /// indexes and stores the feedback's legend checkbox state.
        /// </summary>
        private List<int> _normalizedIndexes = new List<int>();
        private Dictionary<int, bool> _normalizedVisibilities = new Dictionary<int, bool>();

        /// <summary>
        /// Holds the series index of each feedback's unsmoothed trace, with the smoothed trace at
        /// +1. The dictionary holds the per-feedback legend state under that index.
        /// </summary>
        private List<int> _feedbackIndexes = new List<int>();
        private Dictionary<int, bool> _feedbackVisibilities = new Dictionary<int, bool>();

        /// <summary>
        /// Gates the selected measure's absolute max/min lines.
        /// </summary>
        private bool _absoluteRangesVisible = true;
        /// <summary>
        /// One inner list per feedback, holding the series index of each measure's absolute value
        /// in measure order; that measure's range max and min sit at +1 and +2. For example,
        /// feedbacks with 2 and 1 measures give [[0,3],[11]].
        /// </summary>
        private List<List<int>> _measureFeedbackAbsoluteIndexes = new List<List<int>>();


        private NFBProtocol _nfbProtocol;

        /// <summary>
        /// Statistics handed to FeedData before the chart existed. Outside recording mode the load
        /// handler replays them once the chart is built.
        /// </summary>
        protected List<ProtocolStatistics> LastLoadedProtocolStatisticsList { get; private set; } = new List<ProtocolStatistics>();

        protected ChartStyleDto ChartStyle { get; private set; }

        public int DefaultXLen { get; set; }
        public bool SeriesCreated { get; private set; } = false;


        /// <summary>
        /// Filled by SetMeasures with one entry per non-null measure of every feedback. Each entry
        /// carries both its measure position and its feedback position.
        /// </summary>
        public ObservableCollection<SelectMeasureModel> Measures { get; set; } = new ObservableCollection<SelectMeasureModel>();

        public SelectMeasureModel SelectedMeasure
        {
            get => _selectedMeasure;
            set
            {
                // Null is ignored, so the previous selection and the visible absolute series stay
                // as they were.
                if (value == null)
                {
                    return;
                }

                _selectedMeasure = value;
                // The indices and the absolute series visibility are updated before listeners are
                // notified of the new selection.
                SetSelectedMeasureIndex(value.FeedbackIndex, value.MeasureIndex);
                OnPropertyChanged(nameof(SelectedMeasure));
            }
        }

        private SelectMeasureModel _selectedMeasure;

        /// <summary>
        /// Ensures the gauges are built only once per protocol. SetNFBProtocol clears it, so the
        /// next render rebuilds the gauges with the new feedback count as pointer count; gauge
        /// styling and gauge updates are skipped while it is false.
        /// </summary>
        private bool _gaugesCreated;

        private Color _rangeColor => Colors.Red;
        private Color _smoothedColor => Colors.Aqua;
        private Color _unsmoothedColor => Colors.Yellow;


        /// <summary>
        /// Copies the model's X length as the default and binds the load command. Nothing is drawn
        /// until that command fires with the hosting control.
        /// </summary>
        public FeedbackSeriesChartViewModel(FeedbackControlModel model)
        {
            _model = model;
            DefaultXLen = model.XLen;
            OnLoadedCommandDef = new RelayCommand<FeedbackSeriesChartControl>(_onLoadedCommandHandler);
        }

        /// <summary>
        /// Acts only on the first control it receives; later loads keep the existing control and
        /// chart. Chart creation is queued on the application dispatcher. Inside it, CreateSeries
        /// queues series generation at Send priority before FeedData queues its own work at the
        /// same priority, so a replay lands on the new series when a protocol was set.
        /// </summary>
        private async void _onLoadedCommandHandler(FeedbackSeriesChartControl control)
        {

            if (_control == null)
            {
                _control = control;

                Application.Current.Dispatcher.InvokeAsync(async () =>
                {
                    CreateViewChart();

                    // Outside recording mode the chart shows stored data, so any statistics cached
                    // before the chart existed are drawn now.
                    if (!_model.IsRecordingMode)
                    {
                        await FeedData(LastLoadedProtocolStatisticsList);
                    }
                });
            }
        }

        /// <summary>
        /// Keeps a clone of the style even when no chart exists, so later chart builds and
        /// SetNFBProtocol reuse it. With a chart, each series gets its color from the style by its
        /// Tag, such as AbsoluteValue, NormalizedRange or Smoothed0. Backgrounds and axes are
        /// styled next, then gauge colors are refreshed, all synchronously on the application
        /// dispatcher.
        /// </summary>
        public void UpdateStyle(ChartStyleDto dto)
        {
            if (dto == null)
            {
                return;
            }

            _chartStyle = dto.Clone();

            if (_chart == null)
            {
                return;
            }


            Application.Current.Dispatcher.Invoke(() =>
            {
                _chart.BeginUpdate();
                _chart.ViewXY.SampleDataSeries.ForEach(s =>
                {
                    s.LineStyle.Color = ColorHelper.GetColorForChannel(dto, s.Tag?.ToString());
                });
                _setChartStyle(_chartStyle);
                _chart.EndUpdate();

                _setGaugeStyle();
            });
        }

        /// <summary>
        /// Stores the protocol, marks the gauges for rebuilding and refreshes the measure list and
        /// styling. It does not build series, so CreateSeries is needed afterwards when a chart
        /// already exists. A null protocol leaves the current one in place.
        /// </summary>
        public void SetNFBProtocol(NFBProtocol nfbProtocol)
        {
            if (nfbProtocol == null)
            {
                return;
            }

            _nfbProtocol = nfbProtocol;

            _gaugesCreated = false;
            SetMeasures(nfbProtocol);
            UpdateStyle(_chartStyle);
        }

        /// <summary>
        /// Queued at Send priority so the bound collection changes on the UI thread. The list is
        /// rebuilt from scratch, skipping null feedback measure lists and null measures. The first
        /// entry, if any, is then selected, which through the SelectedMeasure setter also updates
        /// the visible absolute series.
        /// </summary>
        protected void SetMeasures(NFBProtocol nfbProtocol)
        {
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Send, () =>
            {
                Measures.Clear();
                var feeds = nfbProtocol.Feedbacks;
                if (feeds == null)
                {
                    return;
                }

                for (int i = 0; i < feeds.Count; i++)
                {
                    var auds = feeds[i].Measures;
                    if (auds == null)
                    {
                        continue;
                    }
                    for (int j = 0; j < auds.Count; j++)
                    {
                        var aud = auds[j];
                        if (aud == null)
                        {
                            continue;
                        }
                        // j and i are positions in the protocol's lists, the same positions that
                        // the series layout and ProtocolRanges use.
                        Measures.Add(new SelectMeasureModel(aud.Name, j, i));
                    }
                }
                if (Measures.Any())
                {
                    SelectedMeasure = Measures.FirstOrDefault();
                }
            });
        }

        /// <summary>
        /// Forwards chart library messages to listeners as text. Messages for which the helper
        /// returns null are dropped.
        /// </summary>
        private void _chartMessageHandler(ChartMessageInfo info)
        {
            var messageText = LightningChartHelper.GetChartMessageText(info);

            if (messageText != null)
            {
                ChartMessageHandler?.Invoke(this, messageText);
            }
        }

        /// <summary>
        /// Needs both a chart and a protocol. The series, legends and index lists are rebuilt
        /// inside one BeginUpdate/EndUpdate pair. Colors are then reapplied, because the new series
        /// have not yet received style colors, and only the selected measure's absolute series are
        /// left visible.
        /// </summary>
        public void CreateSeries()
        {
            if (_chart == null || _nfbProtocol == null)
            {
                return;
            }

            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Send, () =>
            {

                _chart.BeginUpdate();
                _generateSampleDataSeriesList(_nfbProtocol);
                UpdateStyle(_chartStyle);

                _updateSelectedAbsoluteMeasureVisibility();

                SeriesCreated = true;

                _chart.EndUpdate();
            });
        }

        /// <summary>
        /// Without force, the call is ignored when there is no X axis, or when both axis bounds and
        /// the model's XMin already match the request within 1e-6. Otherwise only the model's
        /// XAxisForceByRange flag is set to force; min and max are not written to the axis or model
        /// here.
        /// </summary>
        public virtual void SetXAxisRange(double min, double max, bool force)
        {
            if (force == false)
            {
                if (
                    _xAxis == null ||
                    (Math.Abs(_xAxis.Minimum - min) < 1e-6 &&
                     Math.Abs(max - _xAxis.Maximum) < 1e-6 &&
                     Math.Abs(_model.XMin - min) < 1e-6)
                )
                {
                    return;
                }
            }

            _model.XAxisForceByRange = force;
        }
        /// <summary>
        /// Writes the new bounds to the model first, so a chart rebuilt later keeps them. It then
        /// sets the axis range on the axis's own dispatcher. The default arguments give a 0 to 10
        /// window.
        /// </summary>
        public void UpdateXAxisLength(double min = 0, double max = 10)
        {
            if (_chart == null)
            {
                return;
            }
            _model.XMax = max;
            _model.XMin = min;
            _xAxis?.Dispatcher.Invoke(() =>
            {
                _xAxis.SetRange(min, max);
            });
        }


        public void UpdateFirstSampleTimeStamp(double value)
        {
            _model.FirstSampleTimeStamp = value;
        }


        /// <summary>
        /// Scales the absolute axis to the selected measure's range from the model, indexed
        /// [feedback][measure]. When no ranges are known yet it uses 0..20. The stored ranges must
        /// cover the selected indices, or the lookup throws.
        /// </summary>
        private void _setAbsoluteYRange()
        {
            if (_chart == null) { return; }

            double defaultYMin = 0;
            double defaultYMax = 20;

            var absoluteAxis = _yAxisList.Where(axis => axis.Tag?.ToString().Equals(_absoluteAxisTitle) == true).FirstOrDefault();

            if (_model.ProtocolRanges != null)
            {
                var range = _model.ProtocolRanges[_selectedFeedbackIndex][_selectedMeasureIndex];
                defaultYMin = range.Min;
                defaultYMax = range.Max;
            }
            _setAbsoluteYRange(absoluteAxis, defaultYMin, defaultYMax);
        }


        /// <summary>
        /// Adds a quarter of the range's span on each side and rounds to two decimals. Example:
        /// 10..20 has span 10 and becomes 7.5..22.5; the 0..20 default becomes -5..25.
        /// </summary>
        private void _setAbsoluteYRange(AxisY axisY, double absoluteRangeYMin, double absoluteRangeYMax)
        {
            if (axisY == null)
            {
                return;
            }

            var padding = absoluteRangeYMax - absoluteRangeYMin;
            var paddedYMin = Math.Round(absoluteRangeYMin - padding / 4, 2);
            var paddedYMax = Math.Round(absoluteRangeYMax + padding / 4, 2);

            axisY.SetRange(paddedYMin, paddedYMax);
        }

        /// <summary>
        /// Replaces any existing chart with a new one and must run on the UI thread after _control
        /// is set, since the chart is placed into the control's container at the end. Three Y axes
        /// are stacked in three equal-height segments: absolute, scaled from protocol ranges;
        /// normalized, fixed at 0..100; and feedback, fixed at 0..1. Zooming is off and the mouse
        /// wheel pans. ChartCreatedEvent fires before the chart is inserted into the control.
        /// </summary>
        protected virtual void CreateViewChart()
        {
            _chart?.Dispose();

            _chart = new LightningChart();
            _chart.ChartMessage += _chartMessageHandler;

            // Gauges exist only in recording mode, where render and resize events drive their
            // creation and placement.
            if (_model.IsRecordingMode)
            {
                _subscribeGaugeUpdates();
            }

            _chart.BeginUpdate();

            _chart.Title.Visible = false;
            // Only in recording mode is the chart allowed to drop old series data and event
            // markers; for stored data everything is kept.
            _chart.ViewXY.DropOldSeriesData = _model.IsRecordingMode;
            _chart.ViewXY.DropOldEventMarkers = _model.IsRecordingMode;

            _xAxis = new ChartXAxis(_model.XMin, _model.XMax, _model.ScrollMode);

            _chart.ViewXY.XAxes.Clear();
            _chart.ViewXY.XAxes.Add(_xAxis);
            _xAxis.SetRange(_model.XMin, _model.XMax);

            _chart.ViewXY.AxisLayout = new AxisLayout
            {
                AutoAdjustAxisGap = 0,
                YAxesLayout = YAxesLayout.AlwaysVisible,
                YAxisAutoPlacement = YAxisAutoPlacement.Segmented
            };

            //generate Axis
            var axisCount = 3;
            var axisNames = new List<string> {
                _absoluteAxisTitle, _normalizedAxisTitle, _feedbackAxisTitle
            };

            _yAxisList = _generateYAxes(axisCount, axisNames);

            _setAbsoluteYRange();


            _yAxisList[1].SetRange(0, 100);
            _yAxisList[2].SetRange(0, 1);

            _chart.ViewXY.YAxes = _yAxisList;

            // Placement is switched to non-segmented after the axes are assigned. The explicit
            // segments and SegmentIndex values below then put one axis in each segment.
            _chart.ViewXY.AxisLayout.YAxisAutoPlacement = YAxisAutoPlacement.NonSegmented;

            // CreateSeries only queues its work, so the series are built after this method
            // returns, against the axes configured here.
            CreateSeries();
            _chart.ViewXY.AxisLayout.Segments.Clear();
            _chart.ViewXY.AxisLayout.Segments.Add(new YAxisSegment(_chart.ViewXY.AxisLayout) { Height = 1 });
            _chart.ViewXY.AxisLayout.Segments.Add(new YAxisSegment(_chart.ViewXY.AxisLayout) { Height = 1});
            _chart.ViewXY.AxisLayout.Segments.Add(new YAxisSegment(_chart.ViewXY.AxisLayout) { Height = 1 });

            _chart.ViewXY.YAxes[0].SegmentIndex = 0;
            _chart.ViewXY.YAxes[1].SegmentIndex = 1;
            _chart.ViewXY.YAxes[2].SegmentIndex = 2;

            _chart.ViewXY.YAxes[0].ZoomingEnabled = false;
            _chart.ViewXY.YAxes[1].ZoomingEnabled = false;
            _chart.ViewXY.YAxes[2].ZoomingEnabled = false;

            _chart.ViewXY.ZoomPanOptions.RightToLeftZoomAction = RightToLeftZoomActionXY.None;
            _chart.ViewXY.ZoomPanOptions.AltEnabled = false;
            _chart.ViewXY.ZoomPanOptions.CtrlEnabled = false;
            _chart.ViewXY.ZoomPanOptions.ShiftEnabled = false;
            _chart.ViewXY.ZoomPanOptions.MultiTouchPanEnabled = false;
            _chart.ViewXY.ZoomPanOptions.MultiTouchZoomEnabled = false;
            _chart.ViewXY.ZoomPanOptions.AxisWheelAction = AxisWheelAction.Pan;
            _chart.ViewXY.ZoomPanOptions.WheelZooming = WheelZooming.None;
            _chart.ViewXY.ZoomPanOptions.RectangleZoomLimitInsideGraph = false;

            _setChartStyle(ChartStyle);
            // The absolute axis cannot be panned; its range is set from the selected measure
            // instead.
            _chart.ViewXY.YAxes[0].PanningEnabled = false;

            _chart.EndUpdate();

            ChartCreatedEvent?.Invoke(default, _chart);
            _control.chart.Children.Clear();
            _control.chart.Children.Add(_chart);
        }

        /// <summary>
        /// Builds the three side gauges once per protocol, each sized from its Y axis's current
        /// range. The absolute gauge has one pointer, while the normalized and feedback gauges have
        /// one pointer per feedback, matching the per-feedback loop in _feedGaugesData. Does
        /// nothing until a protocol and the chart's Y axes exist.
        /// </summary>
        private void _addBarsNextToAxes()
        {
            // Makes a vertical gauge 60 units wide with hidden labels and ticks, one range bar and
            // pointerCount symbol pointers, each a sixth of the width. Their colors are replaced
            // later by _setGaugeStyle.
            SfLinearGauge _createGauge(int yAxisIndex, int pointerCount)
            {
                double barWidth = 60;

                AxisY yAxis = _chart.ViewXY.YAxes[yAxisIndex];
                SfLinearGauge gauge = new SfLinearGauge
                {
                    Orientation = System.Windows.Controls.Orientation.Vertical,
                    Background = Brushes.Transparent,
                    Width = barWidth,
                };

                double absoluteMin = yAxis.Minimum;
                double absoluteMax = yAxis.Maximum;

                LinearScale mainScale = new LinearScale
                {
                    LabelVisibility = Visibility.Collapsed,
                    MajorTickStrokeThickness = 0,
                    Minimum = absoluteMin,
                    Maximum = absoluteMax,
                    ScaleDirection = LinearScaleDirection.Backward,
                    RangePosition = LinearRangesPosition.Inside,
                    ScaleBarSize = 0,
                    Padding = new Thickness(0),
                    Margin = new Thickness(-20, 0, 0, 0),
                };

                mainScale.Ranges.Add(new LinearRange
                {
                    StartWidth = barWidth / 6,
                    EndWidth = barWidth / 6,
                    RangeStroke = Brushes.Aqua,
                });

                // add pointers
                for (int i = 0; i < pointerCount; i++)
                {
                    mainScale.Pointers.Add(new LinearPointer
                    {
                        PointerType = LinearPointerType.SymbolPointer,
                        SymbolPointerStroke = Brushes.PaleVioletRed,
                        SymbolPointerPosition = LinearSymbolPointersPosition.Outside,
                        SymbolPointerWidth = barWidth / 6,
                        SymbolPointerHeight = barWidth / 6,
                        Margin = new Thickness(barWidth / 6, 0, 0, 0),
                    });
                }
                gauge.MainScale = mainScale;
                return gauge;
            }

            if (_nfbProtocol == null || _gaugesCreated)
            {
                return;
            }

            if (_chart?.ViewXY?.YAxes == null || _chart.ViewXY.YAxes.Count == 0)
            {
                return;
            }

            // Old gauges are removed first, so a rebuild after a protocol change does not stack
            // new gauges on top of old ones.
            _control.barContainer.Children.Clear();
            //0 absolute
            _absoluteGauge = _createGauge(0, 1);
            _control.barContainer.Children.Add(_absoluteGauge);
            //1 normalize
            _normalizedGauge = _createGauge(1, _nfbProtocol.Feedbacks.Count);
            _control.barContainer.Children.Add(_normalizedGauge);
            //2 feedback
            _feedbackGauge = _createGauge(2, _nfbProtocol.Feedbacks.Count);
            _control.barContainer.Children.Add(_feedbackGauge);

            _gaugesCreated = true;
            _setGaugeStyle();
        }

        /// <summary>
        /// Removing each handler before adding it keeps exactly one subscription when the chart is
        /// rebuilt in recording mode. Requires _control, whose chart container raises the size
        /// events.
        /// </summary>
        private void _subscribeGaugeUpdates()
        {
            if (_chart == null)
            {
                return;
            }

            _chart.AfterRendering -= Chart_AfterRendering;
            _chart.AfterRendering += Chart_AfterRendering;
            _control.chart.SizeChanged -= Chart_SizeChanged;
            _control.chart.SizeChanged += Chart_SizeChanged;
        }
        /// <summary>
        /// Each render queues, at Render priority, a gauge creation attempt and a repositioning
        /// pass, so the gauges are placed after the chart has rendered its axes. The creation
        /// attempt does nothing once the gauges exist.
        /// </summary>
        private void Chart_AfterRendering(object sender, EventArgs e)
        {
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                _addBarsNextToAxes();
                _updateGaugePositions_UsingActiveAxisArea();
            }), DispatcherPriority.Render);
        }
        /// <summary>
        /// Resizing only repositions the gauges; their creation waits for the next render.
        /// </summary>
        private void Chart_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                _updateGaugePositions_UsingActiveAxisArea();
            }), DispatcherPriority.Render);
        }

        private void _updateGaugePositions_UsingActiveAxisArea()
        {
            if (!_gaugesCreated) { return; }
            if (_chart?.ViewXY == null || _control?.barContainer == null)
            {
                return;
            }
            UpdateGauge(_absoluteGauge, 0);
            UpdateGauge(_normalizedGauge, 1);
            UpdateGauge(_feedbackGauge, 2);
        }

        /// <summary>
        /// Aligns a gauge with its Y axis. Math.Min and Math.Max order the two end coordinates
        /// whichever way the axis runs, and dividing by the DPI scale converts pixels into WPF
        /// layout units. The gauge then reaches 17.5 percent of the height above the axis and 16.5
        /// percent below it. Example at scale 1: an axis from 100 to 300 gives height 200, so top
        /// becomes 65 and height 268.
        /// </summary>
        void UpdateGauge(SfLinearGauge gauge, int yAxisIndex)
        {
            if (gauge == null || _chart.ViewXY.YAxes.Count <= yAxisIndex)
            {
                return;
            }

            var axis = _chart.ViewXY.YAxes[yAxisIndex];
            double max = axis.ValueToCoord(axis.Minimum, false);
            double min = axis.ValueToCoord(axis.Maximum, false);
            double top = Math.Min(min, max);
            double bottom = Math.Max(min, max);
            var dpi = VisualTreeHelper.GetDpi(_chart);
            var dpiScaleY = dpi.DpiScaleY;
            top = top / dpiScaleY;
            bottom = bottom / dpiScaleY;

            double height = bottom - top;

            top = top - height * 0.175;
            height = height * 1.34;

            Canvas.SetTop(gauge, top);
            Canvas.SetLeft(gauge, 0);

            gauge.Height = height;

            // The scale range is kept equal to the axis range so pointer values line up with the
            // plotted values.
            if (gauge.MainScale != null)
            {
                gauge.MainScale.Minimum = axis.Minimum;
                gauge.MainScale.Maximum = axis.Maximum;
            }
        }

        /// <summary>
        /// Colors come from the stored style under the same keys the series use, so each pointer
        /// matches its series color. The feedback gauge's range bar uses a TrimRange key that no
        /// series carries.
        /// </summary>
        void _setGaugeStyle()
        {
            if (!_gaugesCreated) { return; }
            if (_absoluteGauge == null || _normalizedGauge == null || _feedbackGauge == null)
            {
                return;
            }

            //absolute
            _absoluteGauge.MainScale.Ranges[0].RangeStroke = new SolidColorBrush(ColorHelper.GetColorForChannel(_chartStyle, "AbsoluteRange"));
            _absoluteGauge.MainScale.Pointers[0].SymbolPointerStroke = new SolidColorBrush(ColorHelper.GetColorForChannel(_chartStyle, "AbsoluteValue"));

            //normalized
            _normalizedGauge.MainScale.Ranges[0].RangeStroke = new SolidColorBrush(ColorHelper.GetColorForChannel(_chartStyle, "NormalizedRange"));

            //feedback
            _feedbackGauge.MainScale.Ranges[0].RangeStroke = new SolidColorBrush(ColorHelper.GetColorForChannel(_chartStyle, "TrimRange"));

            //individual pointers
            for (int i = 0; i < _normalizedGauge.MainScale.Pointers.Count; i++)
            {
                // Both per-feedback gauges were created with the same pointer count, so one index
                // serves both.
                _normalizedGauge.MainScale.Pointers[i].SymbolPointerStroke = new SolidColorBrush(ColorHelper.GetColorForChannel(_chartStyle, $"Normalized{i}"));
                _feedbackGauge.MainScale.Pointers[i].SymbolPointerStroke = new SolidColorBrush(ColorHelper.GetColorForChannel(_chartStyle, $"Smoothed{i}"));
            }
        }

        /// <summary>
        /// Creates count yellow Y axes, tagged and titled with the matching name so they can be
        /// found by tag later. User interaction, scrolling and series drag-drop are off. Throws
        /// when there are fewer names than axes.
        /// </summary>
        private List<AxisY> _generateYAxes(int count, List<string> axisNames)
        {
            if (count > axisNames.Count)
            {
                throw new Exception("Not Enough Axis Name");
            }
            var AxisList = new List<AxisY>(count);
            for (var i = 0; i < count; i++)
            {

                var axis = new AxisY(_chart.ViewXY)
                {
                    Tag = axisNames[i],
                    AxisColor = Colors.Yellow,
                };

                axis.Title.Text = axisNames[i];
                axis.Title.Color = axis.AxisColor;

                axis.AllowUserInteraction = false;
                axis.AllowScrolling = false;
                axis.AllowSeriesDragDrop = false;
                AxisList.Add(axis);
            }
            return AxisList;
        }


        /// <summary>
        /// The graph and the whole chart get the same background fill settings. All Y axes share
        /// one label and grid color, custom ticks included, while the X axis has its own pair.
        /// Returns early without a chart or style.
        /// </summary>
        private void _setChartStyle(ChartStyleDto dto)
        {
            if (_chart == null || dto == null)
            {
                return;
            }
            _chart.ViewXY.GraphBackground.Color = dto.ChartViewStyle.Color;
            _chart.ViewXY.GraphBackground.GradientColor = dto.ChartViewStyle.GradientColor;
            _chart.ViewXY.GraphBackground.Style = dto.ChartViewStyle.Style;
            _chart.ViewXY.GraphBackground.GradientFill = dto.ChartViewStyle.GradientFillType;
            _chart.ViewXY.GraphBackground.GradientDirection = dto.ChartViewStyle.GradientDirection;

            _chart.ChartBackground.Color = dto.ChartViewStyle.Color;
            _chart.ChartBackground.GradientColor = dto.ChartViewStyle.GradientColor;
            _chart.ChartBackground.Style = dto.ChartViewStyle.Style;
            _chart.ChartBackground.GradientFill = dto.ChartViewStyle.GradientFillType;
            _chart.ChartBackground.GradientDirection = dto.ChartViewStyle.GradientDirection;

            if (_yAxisList != null)
            {
                foreach (var axis in _yAxisList)
                {
                    axis.LabelsColor = dto.ChartViewStyle.YAxesLabelColor;
                    axis.MajorGrid.Color = dto.ChartViewStyle.YAxesGridColor;
                    axis.MinorGrid.Color = dto.ChartViewStyle.YAxesGridColor;

                    // Set custom tick colors, if any exist
                    axis.CustomTicks?.ForEach(x => x.Color = dto.ChartViewStyle.YAxesGridColor);
                }

            }

            _xAxis.LabelsColor = dto.ChartViewStyle.XAxesLabelColor;
            _xAxis.MajorGrid.Color = dto.ChartViewStyle.XAxesGridColor;
            _xAxis.MinorGrid.Color = dto.ChartViewStyle.XAxesGridColor;
        }

        /// <summary>
        /// Adds the legend boxes in a fixed order that series refer to by LegendBoxIndex: 0
        /// absolute range in segment 0; 1 normalized range and 2 normalized measures in segment 1;
        /// 3 feedbacks in segment 2. Every box shows checkboxes, and each box's handler updates one
        /// set of visibility state.
        /// </summary>
        public void _generateLegendBoxes(NFBProtocol nfbProtocol)
        {
            _chart.ViewXY.LegendBoxes.Clear();

            var absoluteLegend = new LegendBoxXY(_chart.ViewXY) { Tag = "Absolute Range", ShowCheckboxes = true };
            absoluteLegend.Position = LegendBoxPositionXY.RightTop;
            absoluteLegend.SegmentIndex = 0;
            absoluteLegend.Layout = LegendBoxLayout.Horizontal;
            absoluteLegend.AllowResize = false;
            absoluteLegend.AllowDragging = false;
            _chart.ViewXY.LegendBoxes.Add(absoluteLegend);
            absoluteLegend.CheckBoxStateChanged += _absoluteLegend_SeriesTitleMouseClick;

            var normalizedRangeLegend = new LegendBoxXY(_chart.ViewXY) { Tag = "Normalized Range", ShowCheckboxes = true };
            normalizedRangeLegend.Position = LegendBoxPositionXY.RightTop;
            normalizedRangeLegend.SegmentIndex = 1;
            normalizedRangeLegend.Layout = LegendBoxLayout.Horizontal;
            normalizedRangeLegend.AllowResize = false;
            normalizedRangeLegend.AllowDragging = false;
            _chart.ViewXY.LegendBoxes.Add(normalizedRangeLegend);
            normalizedRangeLegend.CheckBoxStateChanged += _normalizedRangeLegend_SeriesTitleMouseClick;

            var normalizedLegend = new LegendBoxXY(_chart.ViewXY) { Tag = "Normalized Measures", ShowCheckboxes = true };
            normalizedLegend.Position = LegendBoxPositionXY.RightBottom;
            normalizedLegend.SegmentIndex = 1;
            normalizedLegend.Layout = LegendBoxLayout.Vertical;
            normalizedLegend.AllowResize = false;
            normalizedLegend.AllowDragging = false;
            _chart.ViewXY.LegendBoxes.Add(normalizedLegend);
            normalizedLegend.CheckBoxStateChanged += _normalizedLegend_SeriesTitleMouseClick;

            var feedbackLegend = new LegendBoxXY(_chart.ViewXY) { Tag = "Feedbacks", ShowCheckboxes = true };
            feedbackLegend.Position = LegendBoxPositionXY.RightTop;
            feedbackLegend.SegmentIndex = 2;
            feedbackLegend.Layout = LegendBoxLayout.Horizontal;
            feedbackLegend.AllowResize = false;
            feedbackLegend.AllowDragging = false;
            _chart.ViewXY.LegendBoxes.Add(feedbackLegend);
            feedbackLegend.CheckBoxStateChanged += _feedbackLegend_SeriesTitleMouseClick;

            _addDummySeriesToLegendBoxes();
        }
        /// <summary>
        /// Two empty point-line series whose only job is to put a checkbox entry into legend boxes
        /// 0 and 1. Toggling them flips _absoluteRangesVisible or _normalizedRangesVisible.
        /// </summary>
        private void _addDummySeriesToLegendBoxes()
        {
            var absoluteRangeText = "Absolute Range";
            var normalizedRangeText = "Normalized Range";

            var absoluteRange = new PointLineSeries { AssignYAxisIndex = 0 };
            absoluteRange.Title.Text = absoluteRangeText;
            absoluteRange.LegendBoxIndex = 0;
            absoluteRange.LineStyle.Color = Colors.Black;
            _chart.ViewXY.PointLineSeries.Add(absoluteRange);

            var normalizedRange = new PointLineSeries { AssignYAxisIndex = 1 };
            normalizedRange.Title.Text = normalizedRangeText;
            normalizedRange.LegendBoxIndex = 1;
            normalizedRange.LineStyle.Color = Colors.Black;
            _chart.ViewXY.PointLineSeries.Add(normalizedRange);
        }

        /// <summary>
        /// Queued at Send priority. Shows only the absolute value series of the selected feedback
        /// and measure; its range lines also need _absoluteRangesVisible. The absolute axis is then
        /// rescaled. Example with feedbacks of 2 and 1 measures and selection (0,1): series 3 is
        /// shown, 4 and 5 follow the range checkbox, and 0-2 and 11-13 are hidden.
        /// </summary>
        private void _updateSelectedAbsoluteMeasureVisibility()
        {
            if (_chart == null)
            {
                return;
            }

            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Send, () =>
            {
                for (int i = 0; i < _measureFeedbackAbsoluteIndexes.Count; i++)
                {
                    var _measuredIndexes = _measureFeedbackAbsoluteIndexes[i];
                    for (int j = 0; j < _measuredIndexes.Count; j++)
                    {
                        var index = _measuredIndexes[j];

                        var show = _selectedFeedbackIndex == i && _selectedMeasureIndex == j;

                        //absoluteValue
                        _chart.ViewXY.SampleDataSeries[index + 0].Visible = show;
                        //AbsoluteRange
                        _chart.ViewXY.SampleDataSeries[index + 1].Visible = show && _absoluteRangesVisible;
                        _chart.ViewXY.SampleDataSeries[index + 2].Visible = show && _absoluteRangesVisible;
                    }
                }



                _setAbsoluteYRange();
            });
        }

        /// <summary>
        /// Checkbox of the absolute range entry in legend box 0.
        /// </summary>
        private void _absoluteLegend_SeriesTitleMouseClick(object sender, CheckBoxStateChangedEventArgs e)
        {
            if (_chart == null)
            {
                return;
            }

            _absoluteRangesVisible = e.IsChecked;
            _updateSelectedAbsoluteMeasureVisibility();
        }


        /// <summary>
        /// Checkbox of the normalized range entry in legend box 1; it affects the max/min lines of
        /// every feedback at once.
        /// </summary>
        private void _normalizedRangeLegend_SeriesTitleMouseClick(object sender, CheckBoxStateChangedEventArgs e)
        {
            _normalizedRangesVisible = e.IsChecked;
            _setNormalizedGraphVisibilities();
        }

        /// <summary>
        /// Tags other than the two titles leave both flags unchanged, but the visibilities are
        /// still reapplied.
        /// </summary>
        private void _feedbackSmoothLegend_SeriesTitleMouseClick(object sender, CheckBoxStateChangedEventArgs e)
        {
            var tag = e.Series.Tag;

            if (tag.Equals(_unsmoothedTitleText))
            {
                _unsmoothedVisible = e.IsChecked;
            }

            else if (tag.Equals(_smoothedTitleText))
            {
                _smoothedVisible = e.IsChecked;

            }
            _setFeedbackGraphVisibilities();
        }


        /// <summary>
        /// A trace is visible only when both its kind (unsmoothed or smoothed) and its feedback are
        /// switched on. The bounds check skips indexes beyond the current series list.
        /// </summary>
        private void _setFeedbackGraphVisibilities()
        {
            if (_chart == null)
            {
                return;
            }

            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Send, () =>
            {
                foreach (var index in _feedbackIndexes)
                {
                    if (index + 1 < _chart.ViewXY.SampleDataSeries.Count)
                    {
                        _chart.ViewXY.SampleDataSeries[index + 0].Visible = _unsmoothedVisible && _feedbackVisibilities[index]; //unsmoothed
                        _chart.ViewXY.SampleDataSeries[index + 1].Visible = _smoothedVisible && _feedbackVisibilities[index]; //smoothed
                    }
                }
            });
        }


        /// <summary>
        /// The normalized value follows only its feedback's checkbox, while its max and min lines
        /// also need _normalizedRangesVisible.
        /// </summary>
        private void _setNormalizedGraphVisibilities()
        {
            if (_chart == null)
            {
                return;
            }
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Send, () =>
            {
                foreach (var index in _normalizedIndexes)
                {
                    if (index + 2 < _chart.ViewXY.SampleDataSeries.Count)
                    {
                        _chart.ViewXY.SampleDataSeries[index + 0].Visible = _normalizedVisibilities[index];
                        _chart.ViewXY.SampleDataSeries[index + 1].Visible = _normalizedRangesVisible && _normalizedVisibilities[index];
                        _chart.ViewXY.SampleDataSeries[index + 2].Visible = _normalizedRangesVisible && _normalizedVisibilities[index];
                    }
                }
            });
        }

        /// <summary>
        /// The legend series Tag holds the feedback position i, which selects the i-th dictionary
        /// entry. Entries were added per feedback in order, so in the worked layout Tag 1 maps to
        /// series 14. Tags that do not parse as an integer are ignored.
        /// </summary>
        private void _normalizedLegend_SeriesTitleMouseClick(object sender, CheckBoxStateChangedEventArgs e)
        {
            if (!int.TryParse(e.Series.Tag.ToString(), out var index))
            {
                return;
            }

            var kvp = _normalizedVisibilities.ElementAt(index);
            _normalizedVisibilities[kvp.Key] = e.IsChecked;

            _setNormalizedGraphVisibilities();
        }

        /// <summary>
        /// Uses the same lookup for the feedback legend: the i-th entry holds that feedback's
        /// unsmoothed series index, which is 17 for Tag 1 in the worked layout. Tags that do not
        /// parse as an integer change nothing.
        /// </summary>
        private void _feedbackLegend_SeriesTitleMouseClick(object sender, CheckBoxStateChangedEventArgs e)
        {
            if (!int.TryParse(e.Series.Tag.ToString(), out var index))
            {
                return;
            }

            var kvp = _feedbackVisibilities.ElementAt(index);
            _feedbackVisibilities[kvp.Key] = e.IsChecked;
            _setFeedbackGraphVisibilities();
        }





        /// <summary>
        /// Rebuilds every sample series, legend box and index list for the protocol. For each
        /// feedback it adds three series per measure on axis 0 (absolute value, range max, range
        /// min), then normalized value, max and min on axis 1, then unsmoothed and smoothed on axis
        /// 2. A feedback with m measures therefore takes 3m + 5 slots, and _feedData writes samples
        /// in exactly this order. Feedbacks with no measure list get no series.
        /// </summary>
        private void _generateSampleDataSeriesList(NFBProtocol nfbProtocol)
        {
            var sampleRate = _model.SamplingFrequency;
            var FirstSampleTimeStamp = _model.FirstSampleTimeStamp;

            var seriesList = new List<SampleDataSeries>();

            if (nfbProtocol == null || nfbProtocol.Feedbacks == null)
            {
                return;
            }

            // The point-line series are cleared too, since the legend placeholders and
            // per-feedback legend entries are added again below.
            _chart.ViewXY.PointLineSeries.Clear();
            _chart.ViewXY.SampleDataSeries.Clear();
            _generateLegendBoxes(nfbProtocol);

            _measureFeedbackAbsoluteIndexes.Clear();
            _normalizedIndexes.Clear();
            _normalizedVisibilities.Clear();
            _feedbackIndexes.Clear();
            _feedbackVisibilities.Clear();

            if (nfbProtocol.Feedbacks != null)
            {
                for (int i = 0; i < nfbProtocol.Feedbacks.Count; i++)
                {
                    var fb = nfbProtocol.Feedbacks[i];
                    if (fb.Measures != null)
                    {
                        var _absoluteIndexes = new List<int>();
                        for (var j = 0; j < fb.Measures.Count; j++)
                        {
                            var md = fb.Measures[j];

                            //add absoluteValue
                            {
                                // Every series takes its sampling rate and first timestamp from
                                // the model at this point, so SetSamplingFrequency or
                                // UpdateFirstSampleTimeStamp called before generation is reflected
                                // here.
                                var absoluteValue = new SampleDataSeries(_chart.ViewXY, _xAxis, _yAxisList[0])
                                {
                                    AssignYAxisIndex = 0,
                                    AllowUserInteraction = false,
                                    SamplingFrequency = sampleRate,
                                    FirstSampleTimeStamp = FirstSampleTimeStamp,
                                    ShowInLegendBox = false,
                                    Tag = $"AbsoluteValue",
                                    Title = { Text = md.Name },
                                };

                                var absoluteMax = new SampleDataSeries(_chart.ViewXY, _xAxis, _yAxisList[0])
                                {
                                    AssignYAxisIndex = 0,
                                    AllowUserInteraction = false,
                                    SamplingFrequency = sampleRate,
                                    FirstSampleTimeStamp = FirstSampleTimeStamp,
                                    ShowInLegendBox = false,
                                    Tag = $"AbsoluteRange",
                                    Title = { Text = $"AbsoluteRangeMax_{i}_{j}" },
                                };
                                var absoluteMin = new SampleDataSeries(_chart.ViewXY, _xAxis, _yAxisList[0])
                                {
                                    AssignYAxisIndex = 0,
                                    AllowUserInteraction = false,
                                    SamplingFrequency = sampleRate,
                                    FirstSampleTimeStamp = FirstSampleTimeStamp,
                                    ShowInLegendBox = false,
                                    Tag = $"AbsoluteRange",
                                    Title = { Text = $"AbsoluteRangeMin_{i}_{j}" },
                                };

                                seriesList.Add(absoluteValue);
                                // Only the value's index is stored; the range max and min are
                                // found at +1 and +2.
                                _absoluteIndexes.Add(seriesList.Count - 1);
                                seriesList.Add(absoluteMax);
                                seriesList.Add(absoluteMin);
                            }
                        }
                        {
                            var normalizedValue = new SampleDataSeries(_chart.ViewXY, _xAxis, _yAxisList[1])
                            {
                                AllowUserInteraction = false,
                                SamplingFrequency = sampleRate,
                                FirstSampleTimeStamp = FirstSampleTimeStamp,
                                ShowInLegendBox = false,
                                Tag = $"Normalized{i}",
                                Title = { Text = $"F{i + 1}_Normalized" },
                            };

                            var normalizedMax = new SampleDataSeries(_chart.ViewXY, _xAxis, _yAxisList[1])
                            {
                                AllowUserInteraction = false,
                                SamplingFrequency = sampleRate,
                                FirstSampleTimeStamp = FirstSampleTimeStamp,
                                ShowInLegendBox = false,
                                Tag = $"NormalizedRange",
                                Title = { Text = $"NormalizedRangeMax_{i}" },
                            };
                            var normalizedMin = new SampleDataSeries(_chart.ViewXY, _xAxis, _yAxisList[1])
                            {
                                AllowUserInteraction = false,
                                SamplingFrequency = sampleRate,
                                FirstSampleTimeStamp = FirstSampleTimeStamp,
                                ShowInLegendBox = false,
                                Tag = $"NormalizedRange",
                                Title = { Text = $"NormalizedRangeMin_{i}" },
                            };

                            // Its offset is what _feedbackIndexes stores.
                            var unsmoothed = new SampleDataSeries(_chart.ViewXY, _xAxis, _yAxisList[2])
                            {
                                AllowUserInteraction = false,
                                SamplingFrequency = sampleRate,
                                FirstSampleTimeStamp = FirstSampleTimeStamp,
                                LegendBoxIndex = 3,
                                Tag = $"Unsmoothed{i}",
                                Title = { Text = $"F{i + 1}_Unsmoothed" },
                            };
                            var smoothed = new SampleDataSeries(_chart.ViewXY, _xAxis, _yAxisList[2])
                            {
                                AllowUserInteraction = false,
                                SamplingFrequency = sampleRate,
                                FirstSampleTimeStamp = FirstSampleTimeStamp,
                                LegendBoxIndex = 3,
                                Tag = $"Smoothed{i}",
                                Title = { Text = $"F{i + 1}_Smoothed" },
                            };

                            seriesList.Add(normalizedValue);
                            var normalizedIndex = seriesList.Count - 1;
                            _normalizedIndexes.Add(normalizedIndex);
                            _normalizedVisibilities.Add(normalizedIndex, true);
                            seriesList.Add(normalizedMax);
                            seriesList.Add(normalizedMin);

                            seriesList.Add(unsmoothed);
                            var feedbackIndex = seriesList.Count - 1;
                            _feedbackIndexes.Add(feedbackIndex);
                            _feedbackVisibilities.Add(feedbackIndex, true);
                            seriesList.Add(smoothed);


                            _measureFeedbackAbsoluteIndexes.Add(_absoluteIndexes);

                            // An empty point-line series per feedback supplies the checkbox in
                            // legend box 2. Its Tag is the feedback position, which the normalized
                            // legend handler reads back.
                            var legend = "N_" + fb.Name;
                            var legendSeries = new PointLineSeries(_chart.ViewXY, _xAxis, _yAxisList[1])
                            {
                                Title = { Text = legend },
                                Tag = i,
                                LegendBoxIndex = 2,
                                LineStyle = { Color = Colors.Black },
                            };
                            _chart.ViewXY.PointLineSeries.Add(legendSeries);
                        }
                    }
                }
            }
            // The whole list is assigned in one step at the end.
            _chart.ViewXY.SampleDataSeries = seriesList;
        }

        /// <summary>
        /// Time given to the previous SetXAxisPosition call, used to detect jumps of more than 1.
        /// ClearChannelData resets it to 0.
        /// </summary>
        private double _lastTime;

        //handle minor gap in xAxis timing
        public void SetXAxisPosition(double time, bool force = false)
        {
            // The model timestamp restarts at time when it is unset, when forced, or when time is
            // 0. On the chart's dispatcher every series' first timestamp also moves to time in
            // those cases, or when time is more than 1 past the previous call; smaller advances
            // only move the axis. Example: after 5.0, a time of 5.5 only scrolls, while 6.5
            // restarts all series at 6.5.
            if (_model.FirstSampleTimeStamp <= 0 | force || time == 0)
            {
                _model.FirstSampleTimeStamp = time;
            }

            _chart?.Dispatcher.InvokeAsync(new Action(() =>
            {
                _chart.BeginUpdate();
                if (_model.FirstSampleTimeStamp <= 0 | force || time == 0 || time - _lastTime > 1)
                {
                    _chart.ViewXY.SampleDataSeries.ForEach(x =>
                    {
                        x.FirstSampleTimeStamp = time;
                    });
                }

                // Both the axis position and the scroll position follow time on every call.
                _chart.ViewXY.XAxes[0].Position = time;
                _chart.ViewXY.XAxes[0].ScrollPosition = time;

                _chart.EndUpdate();
                _lastTime = time;
            }));
        }

        /// <summary>
        /// Without a chart the list is only cached for the load handler. Otherwise each entry is
        /// plotted in order, and its per-measure min and max widen the model's stored ranges, which
        /// must have the same feedback and measure shape; for example, stored 10..20 and new 8..18
        /// give 8..20. The absolute axis is rescaled once at the end.
        /// </summary>
        public async Task FeedData(List<ProtocolStatistics> protocolStatisticsList)
        {
            if (protocolStatisticsList == null)
            {
                return;
            }

            if (_chart == null)
            {
                LastLoadedProtocolStatisticsList = protocolStatisticsList;
                return;
            }

            await Application.Current.Dispatcher.InvokeAsync(() =>
            {
                _chart.BeginUpdate();

                foreach (var protocolStatistics in protocolStatisticsList)
                {
                    var protocolRanges = _feedData(protocolStatistics);
                    if (_model.ProtocolRanges == null)
                    {
                        // The first set of ranges is stored as returned; later entries only widen
                        // it.
                        _model.ProtocolRanges = protocolRanges;
                    }
                    else if (protocolRanges != null)
                    {
                        // update the full protocol range, if there are new max and min found
                        for (int i = 0; i < _model.ProtocolRanges.Count; i++)
                        {
                            var feedbackRange = _model.ProtocolRanges[i];
                            for (int j = 0; j < feedbackRange.Count; j++)
                            {
                                var measureRange = feedbackRange[j];
                                var newMeasureRange = protocolRanges[i][j];
                                if (measureRange.Max < newMeasureRange.Max)
                                {
                                    // update max
                                    measureRange.Max = newMeasureRange.Max;
                                }
                                if (measureRange.Min > newMeasureRange.Min)
                                {
                                    // update min
                                    measureRange.Min = newMeasureRange.Min;
                                }
                            }
                        }
                    }
                }

                _setAbsoluteYRange();

                _chart.EndUpdate();
            }, DispatcherPriority.Send);

            
            if (!_model.IsRecordingMode)
            {
                ChartCreatedEvent?.Invoke(this, _chart);
            }
        }

        /// <summary>
        /// Plots one statistics entry and replaces, rather than widens, the model's ranges with
        /// that entry's ranges, so the absolute axis follows the latest range. Gauges are updated
        /// inside the same dispatcher call. A null entry makes _feedData return null, which clears
        /// the stored ranges, and the axis falls back to 0..20.
        /// </summary>
        public async Task FeedData(ProtocolStatistics protocolStatistics)
        {
            if (_chart == null)
            {
                return;
            }

            await Application.Current.Dispatcher.InvokeAsync(() =>
            {
                _chart.BeginUpdate();

                var protocolRanges = _feedData(protocolStatistics);

                // simply reads with the current protocol range as it is
                _model.ProtocolRanges = protocolRanges;
                _setAbsoluteYRange();
                _chart.EndUpdate();
                _feedGaugesData(protocolStatistics);
            }, DispatcherPriority.Send);

            
            if (!_model.IsRecordingMode)
            {
                ChartCreatedEvent?.Invoke(this, _chart);
            }
        }

        /// <summary>
        /// The absolute gauge shows the selected measure's value and its Absolute2NormalizeRange,
        /// on a scale matched to the absolute axis. The normalized gauge's range bar shows the
        /// selected feedback's Norm2FeedbackRange. Pointer i on the per-feedback gauges shows
        /// feedback i's CombinedNormalized and Feedback.Item2, the value plotted as the smoothed
        /// trace. The statistics therefore may not hold more feedbacks than the gauges have
        /// pointers.
        /// </summary>
        private void _feedGaugesData(ProtocolStatistics protocolStatistics)
        {
            if (protocolStatistics == null || protocolStatistics.Count == 0)
            {
                return;
            }

            if (!_gaugesCreated)
            {
                return;
            }


            var selectedFeedbackIndex = _selectedFeedbackIndex;

            var absoluteAxis = _yAxisList.Where(axis => axis.Tag?.ToString().Equals(_absoluteAxisTitle) == true).FirstOrDefault();

            var gaugeMaxAbsolute = absoluteAxis.Maximum;
            var gaugeMinAbsolute = absoluteAxis.Minimum;

            var stat = protocolStatistics[_selectedFeedbackIndex].MeasureStats[_selectedMeasureIndex];

            var start = stat.Absolute2NormalizeRange.Item1;
            var end = stat.Absolute2NormalizeRange.Item2;

            //absolute
            {
                _absoluteGauge.MainScale.Maximum = gaugeMaxAbsolute;
                _absoluteGauge.MainScale.Minimum = gaugeMinAbsolute;

                _absoluteGauge.MainScale.Ranges[0].StartValue = start;
                _absoluteGauge.MainScale.Ranges[0].EndValue = end;
                _absoluteGauge.MainScale.Pointers[0].Value = stat.Absolute;
            }

            //normalized
            {
                _normalizedGauge.MainScale.Ranges[0].StartValue = protocolStatistics[selectedFeedbackIndex].Norm2FeedbackRange.Item1;
                _normalizedGauge.MainScale.Ranges[0].EndValue = protocolStatistics[selectedFeedbackIndex].Norm2FeedbackRange.Item2;

                for (int i = 0; i < protocolStatistics.Count; i++)
                {
                    _normalizedGauge.MainScale.Pointers[i].Value = protocolStatistics[i].CombinedNormalized;
                    _feedbackGauge.MainScale.Pointers[i].Value = protocolStatistics[i].Feedback.Item2;
                }
            }
        }

        /// <summary>
        /// Sets the feedback gauge's range bar, writing each end only when it changed. The work is
        /// queued without waiting, so the method returns before the gauge updates.
        /// </summary>
        public void FeedFeedbackTrimRangeData(double start, double end)
        {
            if (_feedbackGauge == null)
            {
                return;
            }

            Application.Current.Dispatcher.InvokeAsync(() =>
            {
                if (_feedbackGauge.MainScale.Ranges[0].StartValue != start)
                {
                    _feedbackGauge.MainScale.Ranges[0].StartValue = start;
                }

                if (_feedbackGauge.MainScale.Ranges[0].EndValue != end)
                {
                    _feedbackGauge.MainScale.Ranges[0].EndValue = end;
                }
            });
        }

        /// <summary>
        /// Appends one sample to every series by walking a running index through the layout built
        /// by _generateSampleDataSeriesList. The statistics must therefore list feedbacks and
        /// measures in the protocol's order and counts; otherwise samples land in the wrong series
        /// or the index runs past the list. Returns each measure's Absolute2NormalizeRange as
        /// [feedback][measure] ranges, or null when there are no statistics or no series yet.
        /// </summary>
        private ProtocolRanges _feedData(ProtocolStatistics protocolStatistics)
        {
            if (protocolStatistics == null)
            {
                return null;
            }
            var index = 0;

            if(!_chart.ViewXY.SampleDataSeries.Any())
            {
                return null;
            }

            ProtocolRanges ranges = null;
            var feedbackCount = protocolStatistics.Count;
            ranges = new ProtocolRanges(feedbackCount);
            for (int i = 0; i < feedbackCount; i++)
            {
                var fbStat = protocolStatistics[i];

                var measureCount = fbStat.MeasureStats.Count;
                var measureRanges = new FeedbackRanges(measureCount);
                for (int j = 0; j < measureCount; j++)
                {
                    var mdStat = fbStat.MeasureStats[j];

                    #region set measure details

                    var start = mdStat.Absolute2NormalizeRange.Item1;
                    var end = mdStat.Absolute2NormalizeRange.Item2;

                    measureRanges.Add(new MeasureRange()
                    {
                        Min = start,
                        Max = end,
                    });

                    _chart.ViewXY.SampleDataSeries[index++].AddSamples(new[] { mdStat.Absolute }, false);
                    // The range's end goes to the max series and its start to the min series,
                    // matching the creation order value, max, min.
                    _chart.ViewXY.SampleDataSeries[index++].AddSamples(new[] { end }, false);
                    _chart.ViewXY.SampleDataSeries[index++].AddSamples(new[] { start }, false);

                    #endregion
                }

                #region set feedback details

                _chart.ViewXY.SampleDataSeries[index++].AddSamples(new[] { fbStat.CombinedNormalized }, false);
                _chart.ViewXY.SampleDataSeries[index++].AddSamples(new[] { fbStat.Norm2FeedbackRange.Item2 }, false);
                _chart.ViewXY.SampleDataSeries[index++].AddSamples(new[] { fbStat.Norm2FeedbackRange.Item1 }, false);

                // Feedback.Item1 feeds the unsmoothed trace and Item2 the smoothed one.
                _chart.ViewXY.SampleDataSeries[index++].AddSamples(new[] { fbStat.Feedback.Item1 }, false);
                _chart.ViewXY.SampleDataSeries[index++].AddSamples(new[] { fbStat.Feedback.Item2 }, false);
                #endregion

                ranges.Add(measureRanges);
            }

            return ranges;
        }

        /// <summary>
        /// Resets the model timestamp at once. On the chart's dispatcher it then rewinds the X axis
        /// to 0..XLen, empties every series and resets each series' first timestamp, so the next
        /// SetXAxisPosition takes its restart branch.
        /// </summary>
        public void ClearChannelData()
        {
            _model.FirstSampleTimeStamp = 0;
            _chart?.Dispatcher.InvokeAsync(new Action(() =>
            {
                _lastTime = 0;
                _chart.ViewXY.XAxes[0].ScrollPosition = 0;
                _chart.ViewXY.XAxes[0].SetRange(0, _model.XLen);

                foreach (var x in _chart.ViewXY.SampleDataSeries)
                {
                    x.Clear();
                    x.FirstSampleTimeStamp = 0;
                    x.InvalidateData();
                }
            }));

        }

        /// <summary>
        /// The indices are not checked here. They must exist in ProtocolRanges whenever ranges are
        /// set, since the absolute axis rescale indexes into them.
        /// </summary>
        public void SetSelectedMeasureIndex(int feedbackIndex, int measureIndex)
        {
            _selectedFeedbackIndex = feedbackIndex;
            _selectedMeasureIndex = measureIndex;

            _updateSelectedAbsoluteMeasureVisibility();
        }

        /// <summary>
        /// Replaces the ranges, then reapplies visibility, which ends by rescaling the absolute
        /// axis to the selected measure's new range.
        /// </summary>
        public void SetProtocolRanges(ProtocolRanges protocolRanges)
        {
            if (_model == null)
            {
                return;
            }

            _model.ProtocolRanges = protocolRanges;

            _updateSelectedAbsoluteMeasureVisibility();
        }

        /// <summary>
        /// The model is updated even without a chart, so series generated later use the new rate.
        /// Existing series are updated on the UI thread.
        /// </summary>
        public void SetSamplingFrequency(double samplingRate)
        {
            _model.SamplingFrequency = samplingRate;

            if (_chart == null)
            {
                return;
            }

            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Send, () =>
            {
                foreach (var series in _chart.ViewXY.SampleDataSeries)
                {
                    series.SamplingFrequency = samplingRate;
                }
            });
        }

        /// <summary>
        /// Hands the current chart to the helper to be disposed when idle. The callback clears the
        /// field only if it still points to that chart, so a chart created in the meantime is kept.
        /// </summary>
        public override void Dispose()
        {
            var chart = _chart;
            LightningChartHelper.DisposeWhenIdle(chart, () =>
            {
                if (ReferenceEquals(_chart, chart))
                {
                    _chart = null;
                }
            });
        }


        /// <summary>
        /// Converts through screen coordinates, so a point local to the chart maps into the bar
        /// container's own coordinate space.
        /// </summary>
        private Point _chartPointToBarContainer(Point chartLocalPoint)
        {
            Point screenPt = _chart.PointToScreen(chartLocalPoint);
            Point canvasLocalPt = _control.barContainer.PointFromScreen(screenPt);

            return canvasLocalPt;
        }

    }
}
