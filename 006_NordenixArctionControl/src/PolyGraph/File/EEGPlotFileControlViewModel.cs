/*
 * Drives an EEG file view made of a main chart, held by the wrapped chart view model, and a
 * zoombar chart whose green band marks the visible time window in seconds. The zoombar is built
 * only after two things have happened: OnLoadedCommand has supplied the control, and the chart
 * view model has reported its chart as created. Double-clicks, Home/End, the full-view toggle and
 * the band's ValuesChanged handler apply a window through SetRangeToChart. That method moves the
 * main axis, the band and its two arrow markers, then calls _notifyXAxisLen, which copies the
 * window into the media service interval and raises XAxisChangedEvent. Annotations are also drawn
 * on the zoombar as thin coloured bands.
 */
using Arction.Wpf.Charting;
using Arction.Wpf.Charting.EventMarkers;
using Arction.Wpf.Charting.Markers;
using Arction.Wpf.Charting.SeriesXY;
using Arction.Wpf.Charting.Views.ViewXY;

using Nordenix.Arction.Control.Charts.Series.Models;
using Nordenix.Arction.Control.Models;
using Nordenix.Common.CascadeProcessing;
using Zalbezo.Common.ViewModels.Base;
using MelroTor.Presenter.Interfaces;

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using AxisBinding = Arction.Wpf.Charting.AxisBinding;
using ChartViewModel = Nordenix.Arction.Control.Charts.Series.Models.SeriesChartViewModel;
using Color = System.Windows.Media.Color;

namespace Nordenix.Arction.Control.PolyGraph.File
{
    public class EEGPlotFileControlViewModel : BaseEEGGraphViewModel
    {
        /// <summary>
        /// Raised by SelectionEventHandler with the chart's range info, after the stored range and
        /// DataLenghtSummary have been updated.
        /// </summary>
        public event EventHandler<RangeChangeInfo> SelectionChangedEvent;
        /// <summary>
        /// Raised from _notifyXAxisLen only when the zoombar window differs from the media
        /// interval, SkipInvokeXAxisChangedEvent is off and the change did not come from a
        /// media-page shift.
        /// </summary>
        public event EventHandler XAxisChangedEvent;
        public event EventHandler FlipDataEvent;
        public event EventHandler Loaded;
        public event EventHandler SelectOnlyCleanMarkersRequested;

        public event EventHandler<PredefinedMarkerPositionSelectedEventArgs> PredefinedMarkerPositionSelected;

        private readonly IMediaService _mediaService;
        private EEGGraphFileControl _control;
        private LightningChart _mainChart;
        private LightningChart _zoomBarChart;
        /// <summary>
        /// Last known main x range, written by SetXAxisRange and by the main axis RangeChanged
        /// handler; CreateZoomBarChart places the band and markers here and ViewXYOnBeforeZooming
        /// clamps with it.
        /// </summary>
        private double _min;
        private double _max;
        /// <summary>
        /// Recording length in seconds, zero until SetRecordingInformation is called; it bounds
        /// every band move, keyboard jump and the full view.
        /// </summary>
        private double _totalTimeLength;
        /// <summary>
        /// Starts with NewMin and NewMax both zero, which DataLenghtSummary treats as "nothing
        /// selected".
        /// </summary>
        private RangeChangeInfo _rangeChangeInfo = new RangeChangeInfo();

        /// <summary>
        /// Tag written on the <see cref="SeriesXY.Band"/>s added on the zoombar by <see cref="Markers.MarkerModel">Markers.</see>
        /// </summary>
        private const string TimelineMarkerTag = "TimelineMarker";

        /// <summary>
        /// Minimum zoombar timeline marker width expressed as a fraction of <see cref="_totalTimeLength"/>. In number of seconds, this value changes according to the loaded data.
        /// </summary>
        private const double TimelineMarkerMinWidthRatio = 0.002;

        /// <summary>
        /// With a selection from 10 to 70 this reads "Selected Data Length: 00:01:00"; a selection
        /// whose ends are both exactly zero falls back to the total length.
        /// </summary>
        public string DataLenghtSummary
        {
            get
            {
                if (_rangeChangeInfo.NewMin != 0 || _rangeChangeInfo.NewMax != 0)
                {
                    return "Selected Data Length: " + SecondsToElapsedFormat(_rangeChangeInfo.NewMax - _rangeChangeInfo.NewMin);
                }

                return "Total Recording Length: " + SecondsToElapsedFormat(_totalTimeLength);
            }
        }

        /// <summary>
        /// Minimum band width in seconds, applied when the band or its arrow markers are moved; the
        /// constructor truncates the given length, so 4.9 becomes 4.
        /// </summary>
        public int MinXLen { get; set; }
        public double SumDraggedValue { get; set; }
        public double SumDraggedValueSlider { get; set; }
        public bool ResetVisible { get; set; }
        /// <summary>
        /// Set to the recording length rounded up by SetRecordingInformation, for example 123.4 s
        /// gives 124; SetDefaults starts it at 10.
        /// </summary>
        public int MaxXLen { get; set; }
        public string SelectedChannelName { get; set; }
        public bool IsSelectedChannel { get; set; }
        public EEGScrollTypeOptions ScrollOptions { get; set; }
        public double TraceThickness { get; set; }
        public ChannelViewType SelectedChannelViewType { get; set; }
        /// <summary>
        /// Both icon paths are resolved from the process's current directory, not from the assembly
        /// location.
        /// </summary>
        public string LeftButtonIcon { get; set; } = Path.Combine(Environment.CurrentDirectory, "Content", "left-arrow.png");
        public string RightButtonIcon { get; set; } = Path.Combine(Environment.CurrentDirectory, "Content", "right-arrow.png");

        /// <summary>
        /// Width of the zoombar window in whole seconds, read from the selection band, which is
        /// always Bands[0]; a band from 12.3 to 42.9 gives 30.6, rounded to 31. Before the zoombar
        /// exists it reports DefaultXLen.
        /// </summary>
        public int XAxisLen
        {
            get
            {
                if (_zoomBarChart == null)
                {
                    return DefaultXLen;
                }

                return (int)Math.Round(_zoomBarChart.ViewXY.Bands[0].ValueEnd - _zoomBarChart.ViewXY.Bands[0].ValueBegin);
            }

            // Setting the length keeps the current band start and only moves the end, and the
            // update runs later on the zoombar's dispatcher.
            set => SetZoomBarSelectionRange(value);
        }

        public bool _isDataFlipped = false;

        /// <summary>
        /// Current data polarity, True if flipped.
        /// </summary>
        public bool IsDataFlipped
        {
            get => _isDataFlipped;
            set
            {
                _isDataFlipped = value;
                OnPropertyChanged(nameof(IsDataFlipped));
            }
        }

        /// <summary>
        /// Lengths are truncated to int, so an xLength of 10.9 gives a DefaultXLen of 10.
        /// SetDefaults must run after DefaultXLen is set because it resets the window to that
        /// length. The chart model is then built with XAxisLen, which still returns DefaultXLen
        /// because no zoombar exists yet.
        /// </summary>
        public EEGPlotFileControlViewModel(IMediaService mediaService, double division, double xLengthMin, double xLength, int sRate, EEGScrollTypeOptions scrollOptions, double traceThickness,
            bool initCleanChannels)
        {
            _mediaService = mediaService;
            ScrollOptions = scrollOptions;
            TraceThickness = traceThickness;
            MinXLen = (int)xLengthMin;
            Division = division;
            DefaultXLen = (int)xLength;

            SetDefaults();

            ChartViewModel = new ChartViewModel(
                new SeriesChartControlModel(XAxisScrollMode.None, isRecordingMode: false, traceThickness: TraceThickness, minCenter: 0, maxCenter: 0, 0d, XAxisLen, isEnabledAutoFitY: false, isTitleVisible: true, xAxisForceByRange: false, center: Center, Division, true, maxDivision: MaxDivision, minDivision: MinDivision, divisionStep: 10, isEnabledDivision: true, forceFitOnLoad: false, sRate, true, initCleanChannels));
            // These subscriptions are all made once here; InitEventAndDependencies later removes
            // and re-adds the ones it lists, so each handler ends up attached once.
            ChartViewModel.ChartMessageHandler += _chartMessageHandler;
            ChartViewModel.AddNewAnnotation += AddNewMarkerHandler;
            ChartViewModel.RemoveAnnotation += RemoveMarkerHandler;
            ChartViewModel.UpdatedDivision += UpdateDivisionHandler;
            ChartViewModel.SelectionEvent += SelectionEventHandler;
            ChartViewModel.ZoomChangedEvent += ZoomedEventHandler;
            ChartViewModel.ChartCreatedEvent += ChartCreatedEventHandler;
            ChartViewModel.SelectedDataSeriesEvent += SelectedDataSeriesEventHandler;
            ChartViewModel.DragUpdatedEvent += DragUpdatedEventHandler;
            ChartViewModel.ChannelVisibilitiesChangedEvent += _channelVisibilitiesChangedEvent;
            ChartViewModel.PredefinedMarkerPositionSelected += _predefinedMarkerPositionSelectedHandler;

            OnLoadedCommandDef = new RelayCommand<EEGGraphFileControl>(OnLoadedCommand);
            MarkerButtonCommand = new RelayCommand(AddMarkerToCurrentPosition);
            FitButtonCommand = new RelayCommand(FitY);
        }

        /// <summary>
        /// Passes the original sender through unchanged, unlike the marker forwarder below, which
        /// substitutes this view model as sender.
        /// </summary>
        private void _channelVisibilitiesChangedEvent(object sender, Zalbezo.Common.DataTypes.Events.ChannelVisibilityEventArgs e)
        {
            ChannelVisibilitiesChangedEvent?.Invoke(sender, e);
        }

        private void _predefinedMarkerPositionSelectedHandler(object sender, PredefinedMarkerPositionSelectedEventArgs e)
        {
            PredefinedMarkerPositionSelected?.Invoke(this, e);
        }

        /// <summary>
        /// Adds the specified marker using a fixed position, duration and boundaryMinDuration.
        /// </summary>
        /// <param name="marker">The marker.</param>
        /// <param name="positionSeconds">Position at which to insert this marker, centered.</param>
        public void AddPredefinedMarkerAnnotation(Markers.MarkerModel marker, double positionSeconds)
        {
            ChartViewModel.AddPredefinedMarkerAnnotation(marker, positionSeconds: positionSeconds, durationSeconds: 2d);
        }

        /// <summary>
        /// Stores the range before raising PropertyChanged, so bindings that read DataLenghtSummary
        /// already see the new selection.
        /// </summary>
        private void SelectionEventHandler(object sender, RangeChangeInfo e)
        {
             _rangeChangeInfo = e;
             OnPropertyChanged(nameof(DataLenghtSummary));
             SelectionChangedEvent?.Invoke(sender, e);

        }

        /// <summary>
        /// Called when <see cref="LightningChart"/> underneath <see cref="ChartViewModel"/> has been created.
        /// </summary>
        private void ChartCreatedEventHandler(object sender, LightningChart e)
        {
            _mainChart = e;

            RaiseChartLoaded();

            Application.Current.Dispatcher.InvokeAsync(() =>
            {
                CreateZoomBarChart();

                _setZoombarFromPosition();
            });
        }

        /// <summary>
        /// Only the first control is kept and wired, so later calls with another control do not
        /// rewire anything. Loaded is raised on every call.
        /// </summary>
        public void OnLoadedCommand(EEGGraphFileControl control)
        {
            if (_control == null)
            {
                _control = control;
                InitEventAndDependencies(true);
            }

            Loaded(this, null);
        }

        /// <summary>
        /// Centres the window on the double-clicked time and keeps it inside the recording. With
        /// XAxisLen 30 and a 300 s recording, a click at 10 s gives 0–30, a click at 290 s gives
        /// 270–300, and a click at 100 s gives 85–115. XAxisLen / 2 is integer division, so a 31 s
        /// window centred at 100 s becomes 85–115, 30 s wide. When the window is longer than the
        /// recording, it is set to 0–XAxisLen.
        /// </summary>
        private void _zoomBarChart_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            System.Windows.Point p = e.GetPosition(_zoomBarChart);
            _zoomBarChart.ViewXY.XAxes[0].CoordToValue((int)p.X, out double pos, true, true);

            double begin = 0;
            double end = 0;
            if (XAxisLen > _totalTimeLength)
            {
                end = XAxisLen;
            }
            else
            {
                if (pos < XAxisLen / 2)
                {
                    end = XAxisLen;
                }
                else if (pos + XAxisLen / 2 > _totalTimeLength)
                {
                    begin = _totalTimeLength - XAxisLen;
                    end = _totalTimeLength;
                }
                else
                {
                    end = pos + XAxisLen / 2;
                    begin = pos - XAxisLen / 2;
                }
            }

            SetRangeToChart(begin, end);
        }

        /// <summary>
        /// Keeps at least MinXLen seconds between each end and the recording bounds. With MinXLen 5
        /// and 300 s of data, a begin of 298 becomes 295 and an end of 3 becomes 5.
        /// </summary>
        private void ExampleZoomBar_ValuesChanged(object sender, ValuesChangedEventArgs e)
        {
            double begin = e.NewBeginValue;
            double end = e.NewEndValue;

            if (begin + MinXLen > _totalTimeLength)
            {
                begin = _totalTimeLength - MinXLen;
            }

            if (end - MinXLen < 0)
            {
                end = MinXLen;
            }

            SetRangeToChart(begin, end);
        }

        /// <summary>
        /// Applies a window to the main chart and mirrors it on the zoombar. The main axis receives
        /// the two values in ascending order, while the markers and band receive them as passed.
        /// Index 0 of the event markers is the begin arrow and index 1 is the end arrow, matching
        /// the order CreateZoomBarChart adds them.
        /// </summary>
        public void SetRangeToChart(double newBeginValue, double newEndValue)
        {
            var chart = _mainChart;
            LightningChart zoomBar = _zoomBarChart;

            if (chart == null)
            {
                return;
            }

            // The RangeChanged handler is detached while the range is set, so this call does not
            // overwrite _min and _max through it. It is attached again at the end, which is also
            // the first point at which it is attached at all.
            chart.ViewXY.XAxes[0].RangeChanged -= ExampleZoomBar_RangeChanged;
            chart.ViewXY.XAxes[0].SetRange(Math.Min(newBeginValue, newEndValue), Math.Max(newBeginValue, newEndValue));

            // Skipped until CreateZoomBarChart has added the two markers; the main chart is still
            // moved.
            if (zoomBar != null && zoomBar.ViewXY.ChartEventMarkers.Count > 0)
            {
                zoomBar.BeginUpdate();

                zoomBar.ViewXY.ChartEventMarkers[0].XValue = newBeginValue;
                zoomBar.ViewXY.ChartEventMarkers[1].XValue = newEndValue;
                zoomBar.ViewXY.ChartEventMarkers[0].Label.Text = newBeginValue.ToString("0");
                zoomBar.ViewXY.ChartEventMarkers[0].Label.VerticalAlign = AlignmentVertical.Bottom;
                zoomBar.ViewXY.ChartEventMarkers[0].Label.HorizontalAlign = AlignmentHorizontal.Left;
                zoomBar.ViewXY.ChartEventMarkers[1].Label.Text = newEndValue.ToString("0");
                zoomBar.ViewXY.ChartEventMarkers[1].Label.VerticalAlign = AlignmentVertical.Bottom;
                zoomBar.ViewXY.ChartEventMarkers[1].Label.HorizontalAlign = AlignmentHorizontal.Right;

                // XAxisLen is read from the band before the band's new values are written below,
                // so the title shows the window width from before this call.
                zoomBar.ViewXY.Bands[0].Title.Text = $"{XAxisLen}s";
                zoomBar.ViewXY.Bands[0].Title.Visible = true;
                zoomBar.ViewXY.Bands[0].Title.AutoPlacement = true;
                zoomBar.ViewXY.Bands[0].Title.Visible = true;
                zoomBar.ViewXY.Bands[0].Title.HorizontalAlign = AlignmentHorizontal.Center;
                zoomBar.ViewXY.Bands[0].Title.VerticalAlign = AlignmentVertical.Bottom;

                zoomBar.ViewXY.Bands[0].ValueBegin = newBeginValue;
                zoomBar.ViewXY.Bands[0].ValueEnd = newEndValue;

                zoomBar.EndUpdate();
            }

            // Runs whether or not the zoombar was updated, so the media interval check and
            // XAxisChangedEvent follow every applied range.
            _notifyXAxisLen();

            chart.ViewXY.XAxes[0].RangeChanged += ExampleZoomBar_RangeChanged;
        }

        /// <summary>
        /// Only hours, minutes and whole seconds are printed: 59.9 s gives 00:00:59, and days are
        /// not shown, so 90000 s gives 01:00:00.
        /// </summary>
        public string SecondsToElapsedFormat(double second)
        {
            TimeSpan t = TimeSpan.FromSeconds(second);
            return string.Format("{0:D2}:{1:D2}:{2:D2}", t.Hours, t.Minutes, t.Seconds);
        }

        /// <summary>
        /// Records the main chart's new x range in _min and _max. The band's ValuesChanged handler
        /// is detached around the two assignments.
        /// </summary>
        private void ExampleZoomBar_RangeChanged(object sender, global::Arction.Wpf.Charting.Axes.RangeChangedEventArgs e)
        {            
            LightningChart zoomBar = _zoomBarChart;
            
            if (zoomBar != null && zoomBar.ViewXY.Bands.Count > 0)
            {
                zoomBar.ViewXY.Bands[0].ValuesChanged -= ExampleZoomBar_ValuesChanged;
                _min = e.NewMin;
                _max = e.NewMax;
                zoomBar.ViewXY.Bands[0].ValuesChanged += ExampleZoomBar_ValuesChanged;
            }
        }

        /// <summary>
        /// Runs after an arrow marker is dragged, on the zoombar's dispatcher. It keeps the band at
        /// least MinXLen wide by pushing the opposite edge. With MinXLen 5 and the band ending at
        /// 40, dragging the begin arrow to 37 gives a band of 37–42. Dragging the end arrow to 12
        /// while the band begins at 10 gives 7–12. The dragged marker is then reset with
        /// ResetLocation.
        /// </summary>
        private void KnobMovedByMouse(object sender, MouseEventArgs e)
        {
            var chart = _zoomBarChart;
            if (chart != null && chart.ViewXY.Bands.Count > 0)
            {
                chart.Dispatcher.InvokeAsync(() =>
                {
                    chart.BeginUpdate();

                    if (sender == chart.ViewXY.ChartEventMarkers[0])
                    {
                        var end = chart.ViewXY.Bands[0].ValueEnd;
                        var curr = ((ChartEventMarker)sender).XValue;
                        if (curr + MinXLen > end)
                        {
                            chart.ViewXY.Bands[0].SetValues(curr, curr + MinXLen);
                        }
                        else
                        {
                            chart.ViewXY.Bands[0].ValueBegin = curr;
                        }
                    }
                    else if (sender == chart.ViewXY.ChartEventMarkers[1])
                    {
                        var begin = chart.ViewXY.Bands[0].ValueBegin;
                        var curr = ((ChartEventMarker)sender).XValue;
                        if (curr - MinXLen < begin)
                        {
                            chart.ViewXY.Bands[0].SetValues(curr - MinXLen, curr);
                        }
                        else
                        {
                            chart.ViewXY.Bands[0].ValueEnd = curr;
                        }
                    }

                    ((ChartEventMarker)sender).ResetLocation();

                    chart.EndUpdate();
                });
            }
        }

        private void ZoomedEventHandler(object sender, ZoomedXYEventArgs e)
        {
        }

        /// <summary>
        /// Also stores min and max, so a zoombar created after this call starts from this window.
        /// The band width becomes max − min, starting at min.
        /// </summary>
        public void SetXAxisRange(double min, double max, bool force)
        {
            _min = min;
            _max = max;
            ChartViewModel.SetXAxisRange(min, max, force);
            SetZoomBarSelectionRange(max - min, min);
        }

        public void UpdateFirstSampleTimeStamp(double val)
        {
            ChartViewModel.UpdateFirstSampleTimeStamp(val);
        }

        /// <summary>
        /// Sets the zoombar axis to the whole recording when the zoombar already exists; otherwise
        /// CreateZoomBarChart uses the stored length later.
        /// </summary>
        public void SetRecordingInformation(double totalTimeLength)
        {
            _totalTimeLength = totalTimeLength;
            MaxXLen = (int)Math.Ceiling(totalTimeLength);
            _zoomBarChart?.ViewXY.XAxes[0].SetRange(0, _totalTimeLength);
            OnPropertyChanged(nameof(DataLenghtSummary));
            OnPropertyChanged(nameof(MaxXLen));
        }

        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Both values are null until the zoombar exists; after that they are the selection band's
        /// current begin and end.
        /// </summary>
        public (double? start, double? end) GetRange()
        {
            if (_zoomBarChart == null)
            {
                return (null, null);
            }

            return (_zoomBarChart.ViewXY.Bands[0].ValueBegin, _zoomBarChart.ViewXY.Bands[0].ValueEnd);
        }

        /// <summary>
        /// ResetXLen runs while no zoombar exists during construction, so it only raises property
        /// notifications at that point.
        /// </summary>
        public override void SetDefaults()
        {
            ResetXLen();
            MaxXLen = 10;
            base.SetDefaults();
        }

        /// <summary>
        /// Stored here and applied only once, when the zoombar is created in
        /// ChartCreatedEventHandler.
        /// </summary>
        private double _zoomBarPosition = default;
        public void SetZoomBarPosition(double position)
        {
            _zoomBarPosition = position;
        }

        /// <summary>
        /// The stored position is reached by stepping right a whole number of times. With a 10 s
        /// step and a position of 35 s, there are 3 steps. Each step uses the current scroll
        /// options, so the count is taken from the same step length that each step moves by.
        /// </summary>
        private void _setZoombarFromPosition()
        {
            int stepLength = _shiftLength;
            var stepCount = (int)(_zoomBarPosition / stepLength);

            for (var i = 0; i < stepCount; i++)
            {
                ShiftZoomBar(Key.Right);
            }
        }

        /// <summary>
        /// Queued on the zoombar's dispatcher, so callers return before the band moves. With a null
        /// min, the band keeps its current begin and only its width changes. The band's MaxLimit is
        /// refreshed to the recording length first. The axis ScrollPosition is set to the band's
        /// centre; for 10–40 that is 25.
        /// </summary>
        public void SetZoomBarSelectionRange(double range, double? min = null)
        {
            if (_zoomBarChart != null && _zoomBarChart.ViewXY.Bands.Count > 0)
            {
                _zoomBarChart.Dispatcher.InvokeAsync(() =>
                    {
                        _zoomBarChart.BeginUpdate();
                        _zoomBarChart.ViewXY.Bands[0].MaxLimit = _totalTimeLength;
                        var begin = min ?? _zoomBarChart.ViewXY.Bands[0].ValueBegin;
                        if (min != null)
                        {
                            _zoomBarChart.ViewXY.Bands[0].ValueBegin = (double)min;
                        }
                        var end = begin + range;
                        _zoomBarChart.ViewXY.Bands[0].ValueEnd = end;
                    _zoomBarChart.ViewXY.Bands[0].SetValues(begin, end);

                        _zoomBarChart.ViewXY.ChartEventMarkers[0].XValue = begin;
                        _zoomBarChart.ViewXY.ChartEventMarkers[0].Label.Text = begin.ToString("0");
                        _zoomBarChart.ViewXY.ChartEventMarkers[1].XValue = end;
                        _zoomBarChart.ViewXY.ChartEventMarkers[1].Label.Text = end.ToString("0");
                        _zoomBarChart.ViewXY.XAxes[0].ScrollPosition = begin + (end - begin) / 2;

                        _zoomBarChart.EndUpdate();

                        _notifyXAxisLen();
                    }
                );
            }
        }

        /// <summary>
        /// With init false, every listed handler is only removed; Dispose uses this. With true,
        /// each handler is removed and added again, so repeated calls leave exactly one
        /// subscription. The true branch needs _control to be set.
        /// </summary>
        private void InitEventAndDependencies(bool init)
        {
            // for gui 
            if (_control != null)
            {
                _control.XLen.ValueChanged -= XLenOnValueChanged;
                _control.Unloaded -= OnUnloaded;
                _control.KeyUp -= ControlOnKeyUp;
                _control.btnLeft.Click -= BtnLeftOnClick;
                _control.btnRight.Click -= BtnRightOnClick;
            }


            // for view model
            ChartViewModel.UpdatedDivision -= UpdateDivisionHandler;
            ChartViewModel.SelectionEvent -= SelectionEventHandler;
            ChartViewModel.ZoomChangedEvent -= ZoomedEventHandler;
            ChartViewModel.ChartCreatedEvent -= ChartCreatedEventHandler;
            ChartViewModel.SelectedDataSeriesEvent -= SelectedDataSeriesEventHandler;
            ChartViewModel.DragUpdatedEvent -= DragUpdatedEventHandler;
            ChartViewModel.DragStoppedEvent -= DragStoppedEventHandler;



            if (init)
            {
                // for gui 
                _control.XLen.ValueChanged += XLenOnValueChanged;
                _control.KeyUp += ControlOnKeyUp;
                _control.btnLeft.Click += BtnLeftOnClick;
                _control.btnRight.Click += BtnRightOnClick;

                // for view model
                ChartViewModel.UpdatedDivision += UpdateDivisionHandler;
                ChartViewModel.SelectionEvent += SelectionEventHandler;
                ChartViewModel.ZoomChangedEvent += ZoomedEventHandler;
                ChartViewModel.ChartCreatedEvent += ChartCreatedEventHandler;
                ChartViewModel.SelectedDataSeriesEvent += SelectedDataSeriesEventHandler;
                ChartViewModel.DragUpdatedEvent += DragUpdatedEventHandler;
                ChartViewModel.DragStoppedEvent += DragStoppedEventHandler;

                _control.Unloaded += OnUnloaded;
            }
        }

        /// <summary>
        /// Ending a drag resets the accumulated vertical offset of the dragged series.
        /// </summary>
        private void DragStoppedEventHandler(object sender, EventArgs e)
        {
            DragResetButtonOnClick(null, null);
        }

        private void XLenOnValueChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
        }

        private void BtnRightOnClick(object sender, RoutedEventArgs e)
        {
            ShiftZoomBar(Key.Right);
        }

        private void BtnLeftOnClick(object sender, RoutedEventArgs e)
        {
            ShiftZoomBar(Key.Left);
        }

        public void SetScrollOptions(EEGScrollTypeOptions options)
        {
            ScrollOptions = options;
        }

        public void MoveMediaTimeBand(double position)
        {
            ChartViewModel.MoveMediaBand(position);
        }

        public void GoToNextInterval()
        {
            ShiftZoomBar(Key.Right, true);
        }

        private void ShiftZoomBar(Key key)
        {
            ShiftZoomBar(key, false);
        }

        private bool _zoomBarChangeFromMediaPage;

        /// <summary>
        /// Step size in seconds for arrow keys and buttons. In one-page-at-a-time mode it is the
        /// current window width; otherwise it is the configured StepLength, or 3 when that is zero
        /// or negative.
        /// </summary>
        private int _shiftLength => ScrollOptions.ScrollType == EEGScrollType.OnePageAtATime ? XAxisLen : (ScrollOptions.StepLength > 0 ? ScrollOptions.StepLength : 3);

        /// <summary>
        /// Moves the band by one step and stops at the recording edges. With a step of 10, a left
        /// shift from a begin of 5 snaps to 0–XAxisLen. With 300 s of data, a right shift from an
        /// end of 295 snaps to (300 − XAxisLen)–300. The media-page flag is set only while this
        /// method runs.
        /// </summary>
        private void ShiftZoomBar(Key key, bool fromMediaPage)
        {
            _zoomBarChangeFromMediaPage = fromMediaPage;

            double begin = _zoomBarChart.ViewXY.Bands[0].ValueBegin;
            double end = _zoomBarChart.ViewXY.Bands[0].ValueEnd;
            int shiftAmount = _shiftLength;
            if (key == Key.Left)
            {
                // The left branch assigns ValueEnd before ValueBegin; the right branch uses the
                // opposite order.
                if (begin - shiftAmount <= 0)
                {
                    _zoomBarChart.ViewXY.Bands[0].ValueEnd = XAxisLen;
                    _zoomBarChart.ViewXY.Bands[0].ValueBegin = 0;
                }
                else
                {
                    _zoomBarChart.ViewXY.Bands[0].ValueEnd = end - shiftAmount;
                    _zoomBarChart.ViewXY.Bands[0].ValueBegin = begin - shiftAmount;
                }
            }

            if (key == Key.Right)
            {
                if (end + shiftAmount >= _totalTimeLength)
                {
                    _zoomBarChart.ViewXY.Bands[0].ValueBegin =  _totalTimeLength - XAxisLen;
                    _zoomBarChart.ViewXY.Bands[0].ValueEnd = _totalTimeLength;
                }
                else
                {
                    _zoomBarChart.ViewXY.Bands[0].ValueBegin = begin + shiftAmount;
                    _zoomBarChart.ViewXY.Bands[0].ValueEnd = end + shiftAmount;
                }
            }

            // after update
            _zoomBarChangeFromMediaPage = false;
        }

        /// <summary>
        /// Left and Right step the window. Home and End jump to the start or end of the recording.
        /// Ctrl+A toggles the full view. Ctrl+Shift+C asks listeners to select clean markers. The
        /// modifier checks use equality, so Ctrl+Shift+A does not toggle the view.
        /// </summary>
        private void ControlOnKeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Left || e.Key == Key.Right)
            {
                ShiftZoomBar(e.Key);
            }
            else if (e.Key == Key.Home)
            {
                SetRangeToChart(0, Math.Min(XAxisLen, _totalTimeLength));
            }
            else if (e.Key == Key.End)
            {
                SetRangeToChart(Math.Max(0, _totalTimeLength - XAxisLen), _totalTimeLength);
            }
            else if (Keyboard.Modifiers == ModifierKeys.Control && e.Key == Key.A)
            {
                ToggleFullRecordingView();
            }
            else if (Keyboard.Modifiers == (ModifierKeys.Control | ModifierKeys.Shift) && e.Key == Key.C)
            {
                SelectOnlyCleanMarkersRequested?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Keeps track of xAxis range values before being set to max, is null if not in full view
        /// </summary>
        private (double start, double end)? _preFullViewRange;

        /// <summary>
        /// Switches between viewing the entire graph and viewing the previously set x Range
        /// </summary>
        public void ToggleFullRecordingView()
        {
            // A saved range means full view is showing, so the saved range is restored and
            // cleared.
            if (_preFullViewRange.HasValue)
            {
                (double begin, double end) = _preFullViewRange.Value;
                SetRangeToChart(begin, end);
                _preFullViewRange = null;
            }
            else
            {
                (double? begin, double? end) = GetRange();
                _preFullViewRange = (begin ?? 0, end ?? _totalTimeLength);
                SetRangeToChart(0, _totalTimeLength);
            }
        }

        /// <summary>
        /// Forwards each drag step to UpdateDrag, which adds it to the running total.
        /// </summary>
        private void DragUpdatedEventHandler(object sender, double e)
        {
            UpdateDrag(e, false);
        }

        /// <summary>
        /// A null series means the selection was cleared; this also resets any dragged offset.
        /// Otherwise the series Tag's text becomes the displayed channel name.
        /// </summary>
        private void SelectedDataSeriesEventHandler(object sender, SampleDataSeries e)
        {
            if (e == null)
            {
                DragResetButtonOnClick(null, null);
                IsSelectedChannel = false;
            }
            else
            {
                IsSelectedChannel = true;
                SelectedChannelName = ((object)e.Tag).ToString();
            }

            OnPropertyChanged(nameof(IsSelectedChannel));
            OnPropertyChanged(nameof(SelectedChannelName));
        }

        /// <summary>
        /// The accumulated offset is passed to the chart view model before it is zeroed, so the
        /// view model receives the total offset applied so far.
        /// </summary>
        private void DragResetButtonOnClick(object sender, RoutedEventArgs e)
        {
            ChartViewModel.ResetDraggedSeries(SumDraggedValue, true);
            SumDraggedValue = 0;
            IsSelectedChannel = false;
            SumDraggedValueSlider = 0;
            OnPropertyChanged(nameof(IsSelectedChannel));
            OnPropertyChanged(nameof(SelectedChannelName));
            OnPropertyChanged(nameof(SumDraggedValue));
            OnPropertyChanged(nameof(SumDraggedValueSlider));
        }

        /// <summary>
        /// Steps are summed, so +2 followed by −2 returns the total to 0 and hides the reset
        /// control. Each step is also applied directly to the selected series.
        /// </summary>
        private void UpdateDrag(double upUnitValue, bool sliderChange)
        {
            SumDraggedValue += upUnitValue;
            ResetVisible = (SumDraggedValue!=0);
            SumDraggedValueSlider = SumDraggedValue;
            OnPropertyChanged(nameof(SumDraggedValue));
            OnPropertyChanged(nameof(ResetVisible));
            ChartViewModel.DragSelectedSeries(upUnitValue, false);
        }

        /// <summary>
        /// Handles only a single x range. On a later dispatcher pass, the zoombar axis is limited
        /// to the overlap of the requested range and the stored _min–_max.
        /// </summary>
        private void ViewXYOnBeforeZooming(object sender, BeforeZoomingXYEventArgs e)
        {
            Application.Current.Dispatcher.InvokeAsync(() =>
            {
                if (e.XRanges.Count != 1)
                {
                    return;
                }

                var xRange = e.XRanges[0];
                var begin = xRange.NewMin;
                var end = xRange.NewMax;
                _zoomBarChart.ViewXY.XAxes[0].Minimum = _min > begin ? _min : begin;
                _zoomBarChart.ViewXY.XAxes[0].Maximum = _max < end ? _max : end;
            });
        }

        /// <summary>
        /// Builds the zoombar, disposing any previous one, and puts it into the control's grid. The
        /// selection band is added first so it sits at Bands[0], before the timeline marker bands;
        /// other methods index it there. The begin and end arrows are added as event markers 0 and
        /// 1, which SetRangeToChart, KnobMovedByMouse and SetZoomBarSelectionRange rely on.
        /// </summary>
        private void CreateZoomBarChart()
        {
            if (_control == null)
            {
                return;
            }

            _zoomBarChart?.Dispose();

            _zoomBarChart = new LightningChart { Name = "Zoom" };
            _zoomBarChart.BeginUpdate();

            LightningChartHelper.SetChartDefaultRenderingOptions(_zoomBarChart);

            _zoomBarChart.ViewXY.Margins = new Thickness(80, 10, 30, 26);
            _zoomBarChart.Title.Align = ChartTitleAlignment.Center;
            _zoomBarChart.Title.Font.Size = 15;
            _zoomBarChart.Title.Visible = false;

            _zoomBarChart.ViewXY.BeforeZooming -= ViewXYOnBeforeZooming;
            _zoomBarChart.ViewXY.BeforeZooming += ViewXYOnBeforeZooming;

            _zoomBarChart.ViewXY.XAxes[0].ZoomingEnabled = false;
            _zoomBarChart.ViewXY.XAxes[0].ValueType = AxisValueType.Number;
            _zoomBarChart.ViewXY.XAxes[0].Title.Visible = false;
            _zoomBarChart.ViewXY.XAxes[0].AllowUserInteraction = false;

            _zoomBarChart.ViewXY.XAxes[0].SetRange(0, _totalTimeLength);
            _zoomBarChart.ViewXY.YAxes[0].Visible = false;

            // The band's limits keep dragging inside 0 to the recording length, and its first
            // values come from the stored main range.
            var band = new Band
            {
                Fill =
                {
                    Color = Color.FromArgb(130, 0, 255, 0),
                    GradientColor = Color.FromArgb(130, 0, 255, 0),
                },
                MinLimit = 0d,
                MaxLimit = _totalTimeLength,
                ValueBegin = _min,
                ValueEnd = _max,
                UseLimits = true
            };

            band.Title.Text = Math.Round(_max - _min).ToString("0") + "s";
            band.Title.Visible = true;
            band.Title.AutoPlacement = true;
            band.Title.Visible = true;

            band.ValuesChanged += ExampleZoomBar_ValuesChanged;
            _zoomBarChart.ViewXY.Bands.Add(band);

            _addTimelineMarkerBands();

            _zoomBarChart.MouseDoubleClick += _zoomBarChart_MouseDoubleClick;

            // Each arrow is 20 by 75, and the offsets shift it half its width: −10 for the begin
            // arrow and +10 for the mirrored end arrow. The end arrow is rotated by 180°.
            const int width = 20;
            const int height = 75;

            var markerBegin = new ChartEventMarker { VerticalPosition = ChartEventMarkerVerticalPosition.Bottom };


            // Each marker gets its own stream of the same PNG. BitmapCacheOption.OnLoad reads the
            // whole image when the frame is created, which is why each stream can be disposed
            // right afterwards.
            Bitmap image = new Bitmap(Path.Combine(Environment.CurrentDirectory, "Content", "arrow.png"));
            MemoryStream ms = new MemoryStream();
            image.Save(ms, ImageFormat.Png);
            ms.Position = 0;
            markerBegin.Symbol.BitmapImage = BitmapFrame.Create(ms, BitmapCreateOptions.None, BitmapCacheOption.OnLoad);
            ms.Dispose();
            ms = null;
            markerBegin.XValue = _min;
            markerBegin.Symbol.BitmapAlphaLevel = 200;
            markerBegin.Symbol.BitmapImageTintColor = Color.FromArgb(255, 150, 255, 150);
            markerBegin.Highlight = Highlight.Color;
            markerBegin.Symbol.Shape = Shape.Quadrilateral;
            markerBegin.Symbol.Width = width;
            markerBegin.Symbol.Height = height;
            markerBegin.Offset.X = -width / 2;
            markerBegin.Label.Shadow.Style = TextShadowStyle.Smooth;
            markerBegin.Label.HorizontalAlign = AlignmentHorizontal.Center;
            markerBegin.DraggedByUser += KnobMovedByMouse;
            markerBegin.Label.Text = Math.Round(_min, 0).ToString(System.Globalization.CultureInfo.InvariantCulture);
            markerBegin.Label.VerticalAlign = AlignmentVertical.Bottom;
            markerBegin.Label.HorizontalAlign = AlignmentHorizontal.Left;

            _zoomBarChart.ViewXY.ChartEventMarkers.Add(markerBegin);

            var markerEnd = new ChartEventMarker { VerticalPosition = ChartEventMarkerVerticalPosition.Bottom };

            ms = new MemoryStream();
            image.Save(ms, ImageFormat.Png);
            ms.Position = 0;

            markerEnd.Symbol.BitmapImage = BitmapFrame.Create(ms, BitmapCreateOptions.None, BitmapCacheOption.OnLoad);
            ms.Dispose();
            markerEnd.XValue = _max;
            markerEnd.Symbol.BitmapAlphaLevel = 200;
            markerEnd.Symbol.BitmapImageTintColor = Color.FromArgb(255, 150, 255, 150);
            markerEnd.Highlight = Highlight.Color;
            markerEnd.Symbol.Shape = Shape.Quadrilateral;
            markerEnd.Symbol.Angle = 180;
            markerEnd.Symbol.Width = width;
            markerEnd.Symbol.Height = height;
            markerEnd.Offset.X = width / 2;
            markerEnd.Label.Shadow.Style = TextShadowStyle.Smooth;
            markerEnd.DraggedByUser += KnobMovedByMouse;
            markerEnd.Label.Text = Math.Round(_max).ToString(System.Globalization.CultureInfo.InvariantCulture);
            markerEnd.Label.VerticalAlign = AlignmentVertical.Bottom;
            markerEnd.Label.HorizontalAlign = AlignmentHorizontal.Right;

            _zoomBarChart.ViewXY.ChartEventMarkers.Add(markerEnd);

            _zoomBarChart.ViewXY.LegendBoxes[0].Visible = false;

            _control.gridZoomBarChart.Children.Clear();
            _control.gridZoomBarChart.Children.Add(_zoomBarChart);
            _zoomBarChart.EndUpdate();
        }

        /// <summary>
        /// Event handlers are removed before the charts are disposed. The chart view model is
        /// disposed last, after the local chart references have been cleared.
        /// </summary>
        public override void Dispose()
        {
            InitEventAndDependencies(false);
            if (_zoomBarChart != null)
            {
                _zoomBarChart.Dispose();
                _zoomBarChart = null;
            }

            if (_mainChart != null)
            {
                _mainChart.Dispose();
                _mainChart = null;
            }

            _control = null;

            ChartViewModel.Dispose();
        }

        /// <summary>
        /// Each call replaces the whole timeline marker list, so after FeedAnnotation and
        /// FeedBoundaryAnnotation the zoombar shows only the later list.
        /// </summary>
        public void FeedAnnotation(IList<Markers.MarkerModel> annotations)
        {
            ChartViewModel.FeedAnnotation(annotations);

            _setTimelineMarkers(annotations);
        }

        public void FeedBoundaryAnnotation(IList<Markers.MarkerModel> annotations)
        {
            ChartViewModel.FeedBoundaryAnnotation(annotations);

            _setTimelineMarkers(annotations);
        }

        /// <summary>
        /// Each timeline marker is matched by Id against the given list and takes that model's
        /// IsViewSelected; markers missing from the list become unselected and are not drawn.
        /// </summary>
        public override void ShowOnlySelectedMarkers(List<Markers.MarkerModel> markers)
        {
            base.ShowOnlySelectedMarkers(markers);

            _timelineMarkers = _timelineMarkers
                .Select(x => new { marker = x, model = markers.FirstOrDefault(y => y.Id.Equals(x.marker.Id)) })
                .Select(x => (x.marker.marker, x.model?.IsViewSelected ?? false))
                .ToList();

            _refreshTimelineMarkers();
        }

        /// <summary>
        /// Markers displayed on the zoombar timeline. False displayed as transparent.
        /// </summary>
        private List<(Markers.MarkerModel marker, bool selected)> _timelineMarkers = new List<(Markers.MarkerModel, bool)>();

        /// <summary>
        /// A null list is treated as empty, which removes every timeline marker band on the next
        /// refresh.
        /// </summary>
        private void _setTimelineMarkers(IList<Markers.MarkerModel> annotations)
        {
            _timelineMarkers = (annotations ?? new List<Markers.MarkerModel>())
                .Select(x => (x, x.IsViewSelected))
                .ToList();

            _refreshTimelineMarkers();
        }

        /// <summary>
        /// Only bands tagged as timeline markers are removed, so the selection band stays at
        /// Bands[0]. Without a zoombar nothing is queued; CreateZoomBarChart draws the stored list
        /// later.
        /// </summary>
        private void _refreshTimelineMarkers()
        {
            _zoomBarChart?.Dispatcher?.InvokeAsync(() =>
            {
                if (_zoomBarChart == null)
                    return;

                _zoomBarChart.BeginUpdate();

                _zoomBarChart.ViewXY.Bands.RemoveAll(x => TimelineMarkerTag.Equals(x.Tag));
                _addTimelineMarkerBands();

                _zoomBarChart.EndUpdate();
            });
        }

        /// <summary>
        /// Draws one background band per selected marker, in the marker's colour. A band narrower
        /// than 0.2% of the recording is widened around its centre. For 1000 s of data the minimum
        /// is 2 s, so a marker from 100 to 100.5 becomes 99.25–101.25.
        /// </summary>
        private void _addTimelineMarkerBands()
        {
            var view = _zoomBarChart.ViewXY;
            var minWidth = _totalTimeLength * TimelineMarkerMinWidthRatio;

            foreach ((Markers.MarkerModel marker, var selected) in _timelineMarkers)
            {
                if (!selected)
                    continue;

                Color color = System.Drawing.ColorTranslator.FromHtml(marker.GetOriginalColor()).ToPublicColor();

                // Default minimum & maximum
                var min = marker.Min;
                // An Event marker has zero length and uses Min for both ends, so it always gets
                // widened to the minimum width.
                var max = marker.MarkerType == Markers.MarkerType.Event ? marker.Min : marker.Max;
                // Band minimum & maximum
                if (max - min < minWidth)
                {
                    var mid = (min + max) / 2;
                    min = mid - minWidth / 2;
                    max = mid + minWidth / 2;
                }

                var band = new Band(view, view.XAxes[0], view.YAxes[0])
                {
                    ValueBegin = min,
                    ValueEnd = max,
                    Behind = true,
                    Binding = AxisBinding.Both,
                    AllowUserInteraction = false,
                    Tag = TimelineMarkerTag,
                    Fill =
                    {
                        Style = RectFillStyle.Color,
                        Color = color
                    },
                    BorderColor = color,
                };
                band.Title.Visible = false;

                view.Bands.Add(band);
            }
        }

        /// <summary>
        /// The window change is queued on the zoombar's dispatcher, while the notification here
        /// runs at once and reads the old band. The queued update notifies again once the band has
        /// moved.
        /// </summary>
        public void ResetXLen()
        {
            SetZoomBarSelectionRange(DefaultXLen);
            _notifyXAxisLen();
        }

        public bool SkipInvokeXAxisChangedEvent { get; set; } = false;
        /// <summary>
        /// Always raises the XAxisLen and IsEnableXLenReset notifications. The rest needs a
        /// zoombar. Nothing more happens when the band already matches the media interval or when
        /// SkipInvokeXAxisChangedEvent is set. Otherwise the media interval takes the band's
        /// values, and XAxisChangedEvent is raised unless ShiftZoomBar was called from the media
        /// page.
        /// </summary>
        private void _notifyXAxisLen()
        {
            OnPropertyChanged(nameof(XAxisLen));
            OnPropertyChanged(nameof(IsEnableXLenReset));    
            if(_zoomBarChart == null)
            {
                return;
            }
            if (_mediaService.CurrentInterval.Start == _zoomBarChart.ViewXY.Bands[0].ValueBegin &&
                _mediaService.CurrentInterval.End == _zoomBarChart.ViewXY.Bands[0].ValueEnd)
            {
                // Values are the same, not changed.
                return;
            }

            if (SkipInvokeXAxisChangedEvent)
            {
                return;
            }

            // Update scroll options. When using zoombar after data changed through media.
            _mediaService.CurrentInterval.Start = _zoomBarChart.ViewXY.Bands[0].ValueBegin;
            _mediaService.CurrentInterval.End = _zoomBarChart.ViewXY.Bands[0].ValueEnd;

            // Block invocation if event is the result of changes on the media page.
            if (_zoomBarChangeFromMediaPage)
            {
                return;
            }

            // Notify view controllers
            XAxisChangedEvent?.Invoke(this, null);
        }

        /// <summary>
        /// True whenever the rounded window width differs from the default, for example 31 against
        /// a default of 30.
        /// </summary>
        public bool IsEnableXLenReset => XAxisLen != DefaultXLen;

        public bool DataLoaded => ChartViewModel.DataLoaded;

        public bool IsImageSaved => ChartViewModel.IsSavedImage;

        public void ResetReport()
        {
            ChartViewModel.ResetReport();
        }

        public bool IsAllLoaded()
        {
            return ChartViewModel.IsAllLoaded();
        }

        public void SaveImage(string fileName)
        {
            ChartViewModel.SaveImage(fileName);
        }

        /// <summary>
        /// Flips the polarity of the graph and all preview graphs
        /// </summary>
        public void FlipPolarity()
        {
            FlipDataEvent?.Invoke(null, null);
            IsDataFlipped = !IsDataFlipped;
        }

        public void SetSamplingFrequency(double samplingRate)
        {
            ChartViewModel.SetSamplingFrequency(samplingRate);
        }

        /// <summary>
        /// Sets the displayed channel names for raw channels.
        /// </summary>
        public void SetRawChannels(Dictionary<int, string> dictionary)
        {
            ChartViewModel.SetRawChannels(dictionary);
        }
    }
}
