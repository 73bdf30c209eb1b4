/*
 * Keeps a small overview chart with a draggable band in step with the main chart's visible X
 * range, measured in seconds of a recording. When the hosting control loads, it subscribes to key,
 * button and chart-created events. Once the main chart exists, the zoom bar chart is built on the
 * dispatcher and restored to a saved position. Band edits from dragging, double-clicking, arrow
 * keys or buttons go through SetRangeToChart. That pushes the range to the main chart, moves the
 * knobs and, through _notifyXAxisLen, copies the window into the media service's current interval
 * and raises XAxisChangedEvent. Range changes on the main chart's axis are recorded in _min/_max,
 * which seed the band when the zoom bar is built.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Arction.Wpf.Charting;
using Arction.Wpf.Charting.Axes;
using Arction.Wpf.Charting.EventMarkers;
using Arction.Wpf.Charting.SeriesXY;
using Nordenix.Arction.Control.Models;
using MelroTor.Presenter.Interfaces;
using Zalbezo.Common.ViewModels;
using Zalbezo.Common.ViewModels.Base;
using MelroTor.Presenter;
using Color = System.Windows.Media.Color;
using Point = System.Windows.Point;
using System.Globalization;
using System.Windows.Threading;

namespace Nordenix.Arction.Control.Feedback.File
{
    public class FeedbackGraphFileViewModel : FeedbackGraphBaseViewModel
    {
        #region public properties
        public event EventHandler XAxisChangedEvent;
        public event EventHandler FlipDataEvent;
        public event EventHandler Loaded;

        public string DataLenghtSummary
        {
            get
            {
                // A selection counts as present when either bound is non-zero. Example: NewMin 10
                // and NewMax 75 give 65 s, shown as "Selected Data Length: 00:01:05".
                if (_rangeChangeInfo.NewMin != 0 || _rangeChangeInfo.NewMax != 0)
                    return "Selected Data Length: " + SecondsToElapsedFormat(_rangeChangeInfo.NewMax - _rangeChangeInfo.NewMin);
                else
                    return "Total Recording Length: " + SecondsToElapsedFormat(_totalTimeLength);
            }
        }
        public int MinXLen { get; set; }
        public double SumDraggedValue { get; set; }
        public double SumDraggedValueSlider { get; set; }
        public bool ResetVisible { get; set; }
        public int MaxXLen { get; set; }
        public EEGScrollTypeOptions ScrollOptions { get; set; }
        public double TraceThickness { get; set; }
        public Common.CascadeProcessing.ChannelViewType SelectedChannelViewType { get; set; }
        /// <summary>
        /// Gives the band width in seconds, rounded. Example: a band from 12.4 to 42.9 is 30.5
        /// wide, and Math.Round rounds half to even, so it reads 30.
        /// </summary>
        public int XAxisLen
        {
            get
            {
                // Before the zoom bar is built, the default length stands in for the band width.
                if (_zoomBarChart == null)
                    return DefaultXLen;

                return (int)Math.Round(_zoomBarChart.ViewXY.Bands[0].ValueEnd - _zoomBarChart.ViewXY.Bands[0].ValueBegin);
            }
            // The setter keeps the band's start and changes only its width. The change runs later
            // on the dispatcher, so reading the getter right after setting can still return the
            // old width.
            set
            {
                SetZoomBarSelectionRange(value);
            }
        }
        /// <summary>
        /// The icon paths are built from the process working directory.
        /// </summary>
        public string LeftButtonIcon { get; set; } = Path.Combine(Environment.CurrentDirectory, "Content", "left-arrow.png");
        public string RightButtonIcon { get; set; } = Path.Combine(Environment.CurrentDirectory, "Content", "right-arrow.png");

        #endregion
        #region private and backing fields

        private readonly IMediaService _mediaService;
        private FeedbackGraphFileControl _control;
        private LightningChart _mainChart = null;
        private LightningChart _zoomBarChart = null;
        /// <summary>
        /// _min and _max hold the last X range reported by the main axis or passed to
        /// SetXAxisRange. CreateZoomBarChart uses them as the initial band and knob positions.
        /// </summary>
        private double _min;
        private double _max;
        /// <summary>
        /// Recording length in seconds. It bounds the zoom bar axis, the band limits and every
        /// shift and clamp below.
        /// </summary>
        private double _totalTimeLength;
        private RangeChangeInfo _rangeChangeInfo = new RangeChangeInfo();
        /// <summary>
        /// Saved offset in seconds. _setZoombarFromPosition replays it once the zoom bar exists.
        /// </summary>
        private double _zoomBarPosition;
        private bool _zoomBarChangeFromMediaPage = false;
        #endregion
        public FeedbackGraphFileViewModel(IMediaService mediaService, FeedbackControlModel model) : base(model)
        {
            _mediaService = mediaService;
            ScrollOptions = model.ScrollTypeOptions;
            MinXLen = (int)model.XMin;

            // The zoom bar does not exist yet, so the reset only raises property notifications.
            // MaxXLen stays 10 until SetRecordingInformation runs.
            SetDefaults();

            OnLoadedCommandDef = new RelayCommand<FeedbackGraphFileControl>(_onLoadedCommandHandler);
        }

        private void ChartCreatedEventHandler(object sender, LightningChart e)
        {
            _mainChart = e;

            // Building the zoom bar is queued on the UI dispatcher rather than done inside the
            // chart-created callback. The position is restored only after creation, because
            // ShiftZoomBar dereferences the zoom bar chart and its band.
            Application.Current.Dispatcher.InvokeAsync(() =>
            {
                CreateZoomBarChart();

                _setZoombarFromPosition();

            });
        }
        private void _onLoadedCommandHandler(FeedbackGraphFileControl control)
        {
            // Only the first control is kept, so repeated load commands do not subscribe the
            // handlers a second time.
            if (_control == null)
            {
                _control = control;
                InitEventAndDependencies(true);
            }
        }

        private void _zoomBarChart_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            Point pos = e.GetPosition(_zoomBarChart);
            double doubleClickPosition=0;

            // Converts the clicked pixel column into a seconds value on the zoom bar axis.
            _zoomBarChart.ViewXY.XAxes[0].CoordToValue((int)pos.X, out doubleClickPosition, true, true);

            double newRangeMin = 0, newRangeMax = 0;
            // Picks a window of XAxisLen seconds around the click. If the window is longer than
            // the recording, or the click is near the start, it is pinned to the start. If the
            // click is near the end, it is pinned to the end; otherwise it is centred. Example:
            // length 30, total 600, click at 100 gives 85 to 115. XAxisLen/2 is integer division,
            // so a length of 31 gives the same 85 to 115.
            if (XAxisLen > _totalTimeLength)
            {
                newRangeMax = XAxisLen;
            }
            else if (doubleClickPosition < XAxisLen/2)
            {
                newRangeMax = XAxisLen;
            }
            else if ((doubleClickPosition + XAxisLen/2) > _totalTimeLength)
            {
                newRangeMin = _totalTimeLength - XAxisLen;
                newRangeMax = _totalTimeLength;
            }
            else
            {
                newRangeMax = doubleClickPosition + XAxisLen/2;
                newRangeMin = doubleClickPosition - XAxisLen/2;
            }

            SetRangeToChart(newRangeMin, newRangeMax);
        }

        public bool SkipInvokeXAxisChangedEvent { get; set; }


        private void ExampleZoomBar_ValuesChanged(object sender, global::Arction.Wpf.Charting.SeriesXY.ValuesChangedEventArgs e)
        {
            double start = e.NewBeginValue;
            double end = e.NewEndValue;

            // Keeps at least MinXLen seconds between the start and the recording end, and keeps
            // the end at or above MinXLen. Example: MinXLen 5, total 100, new begin 97 gives a
            // start of 95. Each bound is clamped on its own, not against the other.
            if (start + MinXLen > _totalTimeLength)
            {
                start = _totalTimeLength - MinXLen;
            }
            if (end - MinXLen < 0)
            {
                end = MinXLen;
            }

            SetRangeToChart(start, end);
        }
        private void _notifyXAxisLen()
        {
            // Bindings are refreshed on every call, even when nothing is synchronised afterwards.
            OnPropertyChanged(nameof(XAxisLen));
            OnPropertyChanged(nameof(IsEnableXLenReset));

            if (_zoomBarChart == null)
                return;

            // If the media interval already equals the band, nothing is copied or raised, so a
            // window that is already in sync does not trigger XAxisChangedEvent again.
            if (_mediaService.CurrentInterval.Start == _zoomBarChart.ViewXY.Bands[0].ValueBegin && _mediaService.CurrentInterval.End == _zoomBarChart.ViewXY.Bands[0].ValueEnd)
                return;

            // Callers can set SkipInvokeXAxisChangedEvent to move the window without updating the
            // media interval or raising the event.
            if (SkipInvokeXAxisChangedEvent)
                return;

            _mediaService.CurrentInterval.Start = _zoomBarChart.ViewXY.Bands[0].ValueBegin;
            _mediaService.CurrentInterval.End = _zoomBarChart.ViewXY.Bands[0].ValueEnd;

            XAxisChangedEvent?.Invoke(this, null);
        }


        public void SetRangeToChart(double newBeginValue, double newEndValue)
        {
            var chart = _mainChart;
            var barChart = _zoomBarChart;
            if (chart != null)
            {
                // The RangeChanged handler is detached while the main axis is set, so this
                // programmatic change does not overwrite _min/_max. It is attached again at the
                // end.
                chart.ViewXY.XAxes[0].RangeChanged -= ExampleZoomBar_RangeChanged;
                // The main axis always gets min below max. The zoom bar band and knobs below take
                // the values in the order given.
                chart.ViewXY.XAxes[0].SetRange(Math.Min(newBeginValue, newEndValue), Math.Max(newBeginValue, newEndValue));

                // Only the marker count is checked, but the code always uses index 0 for the start
                // knob and index 1 for the end knob. It also assumes that Bands[0] exists.
                // CreateZoomBarChart adds the band and both knobs together; before it runs there
                // is no zoom bar to update.
                if (barChart != null && barChart.ViewXY.ChartEventMarkers.Count > 0)
                {
                    barChart.BeginUpdate();
                    barChart.ViewXY.ChartEventMarkers[0].XValue = newBeginValue;
                    barChart.ViewXY.ChartEventMarkers[1].XValue = newEndValue;

                    barChart.ViewXY.ChartEventMarkers[0].Label.Text = newBeginValue.ToString("0");
                    barChart.ViewXY.ChartEventMarkers[0].Label.VerticalAlign = AlignmentVertical.Top;
                    barChart.ViewXY.ChartEventMarkers[0].Label.HorizontalAlign = AlignmentHorizontal.Right;


                    barChart.ViewXY.ChartEventMarkers[1].Label.Text = newEndValue.ToString("0");
                    barChart.ViewXY.ChartEventMarkers[1].Label.VerticalAlign = AlignmentVertical.Top;
                    barChart.ViewXY.ChartEventMarkers[1].Label.HorizontalAlign = AlignmentHorizontal.Left;

                    barChart.ViewXY.Bands[0].Title.Text = $"{XAxisLen}s";
                    barChart.ViewXY.Bands[0].Title.Visible = true;
                    barChart.ViewXY.Bands[0].Title.AutoPlacement = true;
                    barChart.ViewXY.Bands[0].Title.Visible = true;
                    barChart.ViewXY.Bands[0].Title.HorizontalAlign = AlignmentHorizontal.Center;
                    barChart.ViewXY.Bands[0].Title.VerticalAlign = AlignmentVertical.Top;

                    barChart.ViewXY.Bands[0].ValueBegin = newBeginValue;
                    barChart.ViewXY.Bands[0].ValueEnd = newEndValue;

                    barChart.EndUpdate();
                }

                // This runs after EndUpdate, so it reads the band values just written when it
                // syncs the media interval.
                _notifyXAxisLen();

                chart.ViewXY.XAxes[0].RangeChanged += ExampleZoomBar_RangeChanged;
            }
        }
        /// <summary>
        /// Shows only the hours, minutes and whole seconds parts of the TimeSpan. Example: 3725.7 s
        /// becomes "01:02:05".
        /// </summary>
        public string SecondsToElapsedFormat(double second)
        {

            TimeSpan t = TimeSpan.FromSeconds(second);

            string result = string.Format("{0:D2}:{1:D2}:{2:D2}",
                                            t.Hours,
                                            t.Minutes,
                                            t.Seconds);
            return result;
        }

        /// <summary>
        /// Records the main chart's new visible range. While the zoom bar exists, this is what the
        /// next zoom bar creation starts from.
        /// </summary>
        private void ExampleZoomBar_RangeChanged(object sender, RangeChangedEventArgs e)
        {
            var barChart = _zoomBarChart;
            if (barChart != null && barChart.ViewXY.Bands.Count > 0)
            {
                barChart.ViewXY.Bands[0].ValuesChanged -= ExampleZoomBar_ValuesChanged;
                _min = e.NewMin;
                _max = e.NewMax;
                barChart.ViewXY.Bands[0].ValuesChanged += ExampleZoomBar_ValuesChanged;
            }
        }

        private void KnobMovedByMouse(object? sender, MouseEventArgs e)
        {
            var chart = _zoomBarChart;
            if (chart == null || chart.ViewXY.Bands.Count <= 0)
                return;

            // Deferred to the zoom bar's dispatcher. Inside, the band is kept at least MinXLen
            // wide by pushing the opposite edge when needed.
            chart.Dispatcher.InvokeAsync(() =>
            {
                chart.BeginUpdate();

                // The dragged marker is identified by reference: index 0 is the start knob and
                // index 1 is the end knob, the order CreateZoomBarChart adds them. Example:
                // MinXLen 5 and band end 40; dragging the start knob to 38 makes the band 38 to
                // 43.
                if (sender == chart.ViewXY.ChartEventMarkers[0])
                {
                    var max = chart.ViewXY.Bands[0].ValueEnd;
                    var value = ((ChartEventMarker)sender).XValue;
                    if (value + MinXLen > max)
                    {
                        chart.ViewXY.Bands[0].SetValues(value, value + MinXLen);
                    }
                    else
                    {
                        chart.ViewXY.Bands[0].ValueBegin = value;
                    }
                }
                else if (sender == chart.ViewXY.ChartEventMarkers[1])
                {
                    var min = chart.ViewXY.Bands[0].ValueBegin;
                    var value = ((ChartEventMarker)sender).XValue;
                    // Mirror of the start-knob case. Example: MinXLen 5 and band begin 20;
                    // dragging the end knob to 22 makes the band 17 to 22.
                    if (value - MinXLen < min)
                    {
                        chart.ViewXY.Bands[0].SetValues(value - MinXLen, value);
                    }
                    else
                    {
                        chart.ViewXY.Bands[0].ValueEnd = value;
                    }
                }

                ((ChartEventMarker)sender).ResetLocation();
                chart.EndUpdate();
            });
        }

        /// <summary>
        /// Stores the range, forwards it to the chart view model, and then sets the band to the
        /// same window. Example: (20, 50) gives a width of 30 starting at 20.
        /// </summary>
        public void SetXAxisRange(double min, double max, bool force)
        {
            _min = min;
            _max = max;
            FeedbackChartViewModel.SetXAxisRange(min, max, force);
            FeedbackChartViewModel.UpdateXAxisLength(min, max);
            SetZoomBarSelectionRange(max-min,min);
        }

        public void SetRecordingInformation(double totalTimeLength)
        {
            _totalTimeLength = totalTimeLength;

            // Rounded up, so 125.2 s allows a maximum length of 126.
            MaxXLen = (int)Math.Ceiling(totalTimeLength);

            // The band's MaxLimit is not changed here. It is refreshed on the next
            // SetZoomBarSelectionRange or when the zoom bar is rebuilt.
            _zoomBarChart?.ViewXY.XAxes[0].SetRange(0, _totalTimeLength);
            OnPropertyChanged(nameof(DataLenghtSummary));
            OnPropertyChanged(nameof(MaxXLen));
        }

        public (double? min,double? max) GetRange()
        {
            // The zoom bar is only built together with its band, so a non-null chart is expected
            // to have Bands[0].
            if(_zoomBarChart==null)
                return (null,null);

            return (_zoomBarChart.ViewXY.Bands[0].ValueBegin, _zoomBarChart.ViewXY.Bands[0].ValueEnd);
        }

        public void SetDefaults()
        {
            ResetXLen();
            MaxXLen = 10;
        }

        public void SetZoomBarPosition(double position)
        {
            _zoomBarPosition = position;
        }

        private void _setZoombarFromPosition()
        {
            // The zoom bar is restored from the saved position by whole steps to the right, each
            // as long as the one ShiftZoomBar makes. Example: with a position of 25 and 10 s
            // steps, it shifts twice and the remainder is dropped.
            var shiftLen = _shiftLength;
            int shiftCount = (int)(_zoomBarPosition / shiftLen);
            for (int i = 0; i < shiftCount; i++)
            {
                ShiftZoomBar(Key.Right);
            }
        }

        /// <summary>
        /// Sets the band to range seconds starting at min, or at the current band start when min is
        /// null. Example: range 30, no min, current begin 12 gives 12 to 42. The axis scroll
        /// position is then set to the midpoint, 27. The work is deferred to the dispatcher and
        /// does nothing before the zoom bar exists.
        /// </summary>
        public void SetZoomBarSelectionRange(double range, double? min = null)
        {
            if (_zoomBarChart != null && _zoomBarChart.ViewXY.Bands.Count > 0)
            {
                _zoomBarChart.Dispatcher.InvokeAsync(() =>
                {
                    _zoomBarChart.BeginUpdate();
                    // The limit is refreshed on each call so a recording length set after creation
                    // applies before the new values are written.
                    _zoomBarChart.ViewXY.Bands[0].MaxLimit = _totalTimeLength;

                    var selectionStart = min ?? _zoomBarChart.ViewXY.Bands[0].ValueBegin;
                    if(min!=null)
                        _zoomBarChart.ViewXY.Bands[0].ValueBegin = selectionStart;
                    else
                        selectionStart = _zoomBarChart.ViewXY.Bands[0].ValueBegin;

                    var selectionEnd = selectionStart + range;
                    
                    
                    _zoomBarChart.ViewXY.Bands[0].ValueEnd = selectionEnd;
                    _zoomBarChart.ViewXY.Bands[0].SetValues(selectionStart, selectionEnd);

                    _zoomBarChart.ViewXY.ChartEventMarkers[0].XValue = selectionStart;
                    _zoomBarChart.ViewXY.ChartEventMarkers[0].Label.Text = selectionStart.ToString("0");

                    _zoomBarChart.ViewXY.ChartEventMarkers[1].XValue = selectionEnd;
                    _zoomBarChart.ViewXY.ChartEventMarkers[1].Label.Text = selectionEnd.ToString("0");

                    // Puts the axis scroll position at the middle of the selection.
                    _zoomBarChart.ViewXY.XAxes[0].ScrollPosition = (selectionStart) + (selectionEnd - selectionStart) / 2;
                    _zoomBarChart.EndUpdate();
                    // Called after EndUpdate so the media interval is synced from the band values
                    // just set.
                    _notifyXAxisLen();
                });
            }

        }
        /// <summary>
        /// Handlers are always detached first, so calling again does not double-subscribe them.
        /// With init false it only detaches them, as Dispose does. With init true, _control must
        /// already be set.
        /// </summary>
        private void InitEventAndDependencies(bool init)
        {
            if (_control != null)
            {
                _control.KeyUp -= ControlOnKeyUp;
                _control.btnLeft.Click -= BtnLeftOnClick;
                _control.btnRight.Click -= BtnRightOnClick;
                FeedbackChartViewModel.ChartCreatedEvent -= ChartCreatedEventHandler;
            }
            if (init)
            {
                _control.KeyUp += ControlOnKeyUp;
                _control.btnLeft.Click += BtnLeftOnClick;
                _control.btnRight.Click += BtnRightOnClick;
                FeedbackChartViewModel.ChartCreatedEvent += ChartCreatedEventHandler;
            }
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

        public void GoToNextInterval()
        {
            ShiftZoomBar(Key.Right,true);
        }
        private void ShiftZoomBar(Key key)
        {
            ShiftZoomBar(key, false);
        }

        /// <summary>
        /// One page moves by the current window width. Otherwise it moves by the configured step,
        /// or by 3 s when the step is not positive.
        /// </summary>
        private int _shiftLength => ScrollOptions.ScrollType == EEGScrollType.OnePageAtATime ? XAxisLen : ScrollOptions.StepLength > 0 ? ScrollOptions.StepLength : 3;

        /// <summary>
        /// Expects the zoom bar and its band to exist; it is reached from keys, buttons,
        /// GoToNextInterval and position restore. Near the edges the band is pinned: to 0 through
        /// shiftLen on the left, and to total minus shiftLen through total on the right.
        /// </summary>
        private void ShiftZoomBar(Key key, bool fromMediaPage)
        {
            _zoomBarChangeFromMediaPage = fromMediaPage;
            var zoomBarMin = _zoomBarChart.ViewXY.Bands[0].ValueBegin;
            var zoomBarMax = _zoomBarChart.ViewXY.Bands[0].ValueEnd;

            var shiftLen = _shiftLength;

            if (key == Key.Left)
            {
                if (zoomBarMin - shiftLen <= 0)
                {
                    _zoomBarChart.ViewXY.Bands[0].ValueBegin = 0;
                    _zoomBarChart.ViewXY.Bands[0].ValueEnd = shiftLen;
                }
                else
                {
                    _zoomBarChart.ViewXY.Bands[0].ValueBegin = zoomBarMin - shiftLen;
                    _zoomBarChart.ViewXY.Bands[0].ValueEnd = zoomBarMax - shiftLen;
                }
            }

            if (key == Key.Right)
            {
                if (zoomBarMax + shiftLen >= _totalTimeLength)
                {
                    _zoomBarChart.ViewXY.Bands[0].ValueBegin = _totalTimeLength - shiftLen;
                    _zoomBarChart.ViewXY.Bands[0].ValueEnd = _totalTimeLength;
                }
                else
                {
                    _zoomBarChart.ViewXY.Bands[0].ValueBegin = zoomBarMin + shiftLen;
                    _zoomBarChart.ViewXY.Bands[0].ValueEnd = zoomBarMax + shiftLen;
                }
            }

            _zoomBarChangeFromMediaPage= false;
        }

        private void ControlOnKeyUp(object sender, KeyEventArgs e)
        {
            // Only the left and right arrow keys shift the window; every other key is ignored.
            if (e.Key != Key.Left && e.Key != Key.Right)
                return;

            ShiftZoomBar(e.Key);
        }

        private void CreateZoomBarChart()
        {
            // The zoom bar needs the loaded control's grid to host it, so nothing is built before
            // the control is known.
            if (_control == null)
                return;

            // Any earlier zoom bar is disposed before being replaced, for example when the main
            // chart is created again.
            _zoomBarChart?.Dispose();

            _zoomBarChart = new LightningChart()
            {
                Name = "Zoom"
            };

            _zoomBarChart.BeginUpdate();

            LightningChartHelper.SetChartDefaultRenderingOptions(_zoomBarChart);

            _zoomBarChart.ViewXY.Margins = new Thickness(80, 10, 30, 26);
            _zoomBarChart.Title.Align = ChartTitleAlignment.Center;
            _zoomBarChart.Title.Font.Size = 15;
            _zoomBarChart.Title.Visible = false;

            _zoomBarChart.ViewXY.XAxes[0].ZoomingEnabled = false;
            _zoomBarChart.ViewXY.XAxes[0].ValueType = AxisValueType.Number;

            _zoomBarChart.ViewXY.XAxes[0].Title.Visible = false;
            _zoomBarChart.ViewXY.XAxes[0].AllowUserInteraction = false;

            _zoomBarChart.ViewXY.XAxes[0].SetRange(0, _totalTimeLength);
            _zoomBarChart.ViewXY.YAxes[0].Visible = false;

            var zoomBarBand = new Band();
            zoomBarBand.Fill.Color = Color.FromArgb(130, 0, 255, 0);
            zoomBarBand.Fill.GradientColor = Color.FromArgb(130, 0, 255, 0);
            // With UseLimits set, the band range is bounded by 0 and the recording length. The
            // start and end come from the last recorded main-chart range.
            zoomBarBand.MinLimit = 0;
            zoomBarBand.MaxLimit = _totalTimeLength;
            zoomBarBand.ValueBegin = _min;
            zoomBarBand.ValueEnd = _max;
            zoomBarBand.UseLimits = true;
            zoomBarBand.Title.Text = Math.Round(_max - _min).ToString("0") + "s";
            zoomBarBand.Title.Visible = true;
            zoomBarBand.Title.AutoPlacement = true;
            zoomBarBand.Title.Visible = true;
            zoomBarBand.ValuesChanged += ExampleZoomBar_ValuesChanged;
            _zoomBarChart.ViewXY.Bands.Add(zoomBarBand);
            _zoomBarChart.MouseDoubleClick += _zoomBarChart_MouseDoubleClick;

            int knobWidth = 20;
            int knobHeight = 75;

            var startKnob = new ChartEventMarker();
            startKnob.VerticalPosition = ChartEventMarkerVerticalPosition.Top;

            // The image file is loaded with System.Drawing and re-encoded as PNG into a memory
            // stream for WPF. BitmapCacheOption.OnLoad decodes it fully right away, which is why
            // the stream can be disposed on the next lines.
            var bitmapStart = new Bitmap(Path.Combine(Environment.CurrentDirectory, "Content", "arrow.png"));
            var ms = new MemoryStream();
            bitmapStart.Save(ms, ImageFormat.Png);
            ms.Position = 0;
            startKnob.Symbol.BitmapImage = BitmapFrame.Create(ms, BitmapCreateOptions.None, BitmapCacheOption.OnLoad);
            ms.Dispose();
            ms = null;

            startKnob.XValue = _min;
            startKnob.Symbol.BitmapAlphaLevel = 200;
            startKnob.Symbol.BitmapImageTintColor = Color.FromArgb(255, 150, 255, 150);
            startKnob.Highlight = Highlight.Bold;
            startKnob.Symbol.Shape = Shape.VerticalDoubleArrow;
            startKnob.Symbol.Width = knobWidth;
            startKnob.Symbol.Height = knobHeight;
            // Shifts the start symbol half its width (10 px) to the left, and the end symbol the
            // same amount to the right, so the knobs sit just outside the band edges.
            startKnob.Offset.X = -knobWidth / 2;
            startKnob.Label.Shadow.Style = TextShadowStyle.Thick;
            startKnob.Label.HorizontalAlign = AlignmentHorizontal.Center;
            startKnob.DraggedByUser += KnobMovedByMouse;
            startKnob.Label.Text = Math.Round(_min, 0).ToString(CultureInfo.InvariantCulture);
            startKnob.Label.VerticalAlign = AlignmentVertical.Top;
            startKnob.Label.HorizontalAlign = AlignmentHorizontal.Right;

            // The start knob must be added first so it sits at index 0; the rest of the class uses
            // index 0 for the start and index 1 for the end.
            _zoomBarChart.ViewXY.ChartEventMarkers.Add(startKnob);


            var endKnob = new ChartEventMarker();
            endKnob.VerticalPosition = ChartEventMarkerVerticalPosition.Top;

            ms = new MemoryStream();
            bitmapStart.Save(ms, ImageFormat.Png);
            ms.Position = 0;
            endKnob.Symbol.BitmapImage = BitmapFrame.Create(ms, BitmapCreateOptions.None, BitmapCacheOption.OnLoad);
            ms.Dispose();

            endKnob.XValue = _max;
            endKnob.Symbol.BitmapAlphaLevel = 200;
            endKnob.Symbol.BitmapImageTintColor = Color.FromArgb(255, 150, 255, 150);
            endKnob.Highlight = Highlight.Bold;
            endKnob.Symbol.Shape = Shape.VerticalDoubleArrow;
            // The end knob uses the same image turned 180 degrees.
            endKnob.Symbol.Angle = 180;
            endKnob.Symbol.Width = knobWidth;
            endKnob.Symbol.Height = knobHeight;
            endKnob.Offset.X = knobWidth / 2;
            endKnob.Label.Shadow.Style = TextShadowStyle.Thick;
            endKnob.DraggedByUser += KnobMovedByMouse;
            endKnob.Label.Text = Math.Round(_max, 0).ToString(CultureInfo.InvariantCulture);
            endKnob.Label.VerticalAlign = AlignmentVertical.Top;
            endKnob.Label.HorizontalAlign = AlignmentHorizontal.Left;

            _zoomBarChart.ViewXY.ChartEventMarkers.Add(endKnob);

            _zoomBarChart.ViewXY.LegendBoxes[0].Visible = false;

            // The grid is cleared so it hosts only the newly built zoom bar.
            _control.gridZoomBarChart.Children.Clear();
            _control.gridZoomBarChart.Children.Add(_zoomBarChart);
            _zoomBarChart.EndUpdate();
        }
        public override void Dispose()
        {
            // Event handlers are detached before the charts are disposed.
            InitEventAndDependencies(false);

            _zoomBarChart?.Dispose();
            _zoomBarChart = null;

            _mainChart?.Dispose();
            _mainChart = null;

            base.Dispose();
        }

        public void ResetXLen()
        {
            // The width goes back to DefaultXLen and the start is kept. The immediate notification
            // refreshes bindings now; the deferred update notifies again once the band has
            // changed.
            SetZoomBarSelectionRange(DefaultXLen);
            _notifyXAxisLen();
        }

        public void UpdateFirstSampleTimeStamp(int v)
        {
            FeedbackChartViewModel.UpdateFirstSampleTimeStamp(v);
        }

        /// <summary>
        /// Compares the rounded band width, so a width of 30.4 with a default of 30 disables reset.
        /// </summary>
        public bool IsEnableXLenReset => XAxisLen != DefaultXLen;
    }
}
