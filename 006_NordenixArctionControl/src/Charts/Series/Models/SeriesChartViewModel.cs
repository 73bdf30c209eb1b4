/*
 * Builds and drives a LightningChart that stacks one sample series per channel, with an optional
 * second "clean" set, inside a SeriesChartControl. Data arrives through FeedData. In recording
 * mode chunks are queued without locking and drawn on the dispatcher no sooner than 33 ms after
 * the previous draw. Otherwise the chart is rebuilt and every series' samples are replaced. Mouse
 * handlers and the cancelled BeforeZooming event turn drags into an analysis band, marker interval
 * or event bands, band erasure, or a wheel-driven division change, depending on a mode derived
 * from the selected marker. Most chart changes are posted to the chart's dispatcher and wrapped in
 * BeginUpdate/EndUpdate, so they run after the calling method returns.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using Arction.Wpf.Charting;
using Arction.Wpf.Charting.Annotations;
using Arction.Wpf.Charting.Axes;
using Arction.Wpf.Charting.SeriesXY;
using Arction.Wpf.Charting.Views;
using Arction.Wpf.Charting.Views.ViewXY;
using Nordenix.Arction.Control.Controls;
using Nordenix.Arction.Control.Helpers;
using Nordenix.Arction.Control.Markers;
using Nordenix.Arction.Control.Models;
using Nordenix.Arction.Control.Models.Dtos.ChartStyles;
using Nordenix.Arction.WPF.Helpers;
using Nordenix.Common.CascadeProcessing;
using Zalbezo.Common.DataTypes.Events;
using Zalbezo.Common.ViewModels.Base;
using Newtonsoft.Json;
using Zalbezo.CoreUtils.Helpers;

// ReSharper disable once InconsistentNaming

namespace Nordenix.Arction.Control.Charts.Series.Models;

/// <summary>
///     Yazili EEG ve Zaman araligi gosterimi yapan canli EEG sinyali iceren chart view Model Siniifi.
/// </summary>
public class SeriesChartViewModel : BaseViewModel
{
    #region Events

    /// <summary>
    /// Raised only when LightningChartHelper turns a chart message into non-null text.
    /// </summary>
    public event EventHandler<string> ChartMessageHandler;

    /// <summary>
    /// These are public delegate fields, not events, so besides subscribing with += any holder can
    /// replace or invoke them directly.
    /// </summary>
    public EventHandler<ZoomedXYEventArgs> ZoomChangedEvent;
    public EventHandler<RangeChangeInfo> SelectionEvent;
    public EventHandler<LightningChart> ChartCreatedEvent;
    public EventHandler<double> DragUpdatedEvent;
    public EventHandler<double> UpdatedDivision;
    public EventHandler<SampleDataSeries> SelectedDataSeriesEvent;
    public EventHandler DragStoppedEvent;
    public EventHandler<MarkerModel> AddNewAnnotation;
    public EventHandler<MarkerModel> RemoveAnnotation;
    public EventHandler OnLoadEvent;
    public EventHandler OnChartLoadEvent;
    public EventHandler<PredefinedMarkerPositionSelectedEventArgs> PredefinedMarkerPositionSelected;

    private SeriesChartControl _control;
    /// <summary>
    /// A 250 ms debounce timer: each resize or drag of the analysis band restarts it, so
    /// SelectionEvent is raised once, after the band has stopped moving.
    /// </summary>
    private DispatcherTimer timerSelectionChanging;

    #endregion

    #region ChartItems

    private ChartYAxis _yAxis;
    private ChartXAxis _xAxis;
    /// <summary>
    /// The analysis band that _analyzeSelectionMode created most recently; the debounce tick reads
    /// its current range.
    /// </summary>
    private ChartBand _selectionBandX;

    #endregion

    #region Fields

    /// <summary>
    /// The interval band under the last right click; the "Select Channels" item finds its marker by
    /// matching this band's begin and end exactly.
    /// </summary>
    private Band _rightClickedBand;
    private readonly ContextMenu _contextMenu;
    private readonly ContextMenu _predefinedMarkerContextMenu;
    /// <summary>
    /// Pixel position of the last right click, kept until a predefined marker item is picked and
    /// then converted to seconds on the X axis.
    /// </summary>
    private Point _predefinedMarkerRightClickPoint;
    private LightningChart _chart;
    /// <summary>
    /// JSON snapshot of the model as passed to the constructor; SetDefaultsAndReset deserializes it
    /// to get a fresh copy of the defaults.
    /// </summary>
    private readonly string _defaultModel;
    /// <summary>
    /// Remembered visibility for series whose name contains "HR", applied again whenever series are
    /// recreated.
    /// </summary>
    private bool _hrVisible = true;

    /// <summary>
    /// Producer threads enqueue raw chunks and DrawLiveData dequeues them on the UI thread, so
    /// appending needs no lock.
    /// </summary>
    private readonly ConcurrentQueue<double[,]> _liveChunks = new ConcurrentQueue<double[,]>();
    /// <summary>
    /// Guards _pendingXTime and _hasPendingX together, so a draw never reads a new time paired with
    /// a stale flag.
    /// </summary>
    private readonly object _liveXLock = new object();
    /// <summary>
    /// Minimum gap between the start of two live draws, which caps redraws at roughly 30 per
    /// second.
    /// </summary>
    private static readonly TimeSpan MinLiveDrawInterval = TimeSpan.FromMilliseconds(33);

    /// <summary>
    /// X position applied last; a forward jump of more than one second from it makes
    /// ApplyXAxisPosition reset every series' first timestamp.
    /// </summary>
    private double lastTime;
    /// <summary>
    /// Volatile because producer threads and queued dispatcher callbacks check it to stop work
    /// after Dispose.
    /// </summary>
    private volatile bool _isDisposed;
    private double _pendingXTime;
    private bool _hasPendingX;
    /// <summary>
    /// 0 or 1. QueueLiveDraw sets it with a compare-exchange, and DrawLiveData or a failure path
    /// sets it back to 0, so at most one draw is scheduled at a time.
    /// </summary>
    private int _liveDrawQueued;
    /// <summary>
    /// Stopwatch timestamp of the start of the last live draw, read with Interlocked.Read because a
    /// 64-bit read is not atomic on 32-bit runtimes.
    /// </summary>
    private long _lastLiveDrawTimestamp;
    /// <summary>
    /// Sign of the last mouse wheel step; the wheel branch of BeforeZooming uses it to decide
    /// whether the division grows or shrinks.
    /// </summary>
    private int _mouseWheelDelta;

    #endregion

    #region Properties

    public ICommand OnLoadedCommandDef { get; }

    /// <summary>
    /// Decides how a left drag is read in ViewXYOnBeforeZooming, and series can be dragged only
    /// while it is Free.
    /// </summary>
    private SeriesChartMode _seriesChartMode { get; set; }
    private SeriesChartControlModel _model;
    public List<ChannelInfo> Channels { get; set; }
    /// <summary>
    /// One more than the largest ChannelIndex, passed to CalculatePlotValue: channels with indexes
    /// 0, 2 and 5 give 6; a null list gives 0.
    /// </summary>
    private int _maxChannelIndex => Channels != null ? Channels.Max(c => c.ChannelIndex) + 1 : 0;
    private Dictionary<int, string> _allChannels;
    /// <summary>
    /// Index of the first clean series in SampleDataSeries, equal to Channels.Count when clean
    /// series are built; the visibility methods split the series list at this index.
    /// </summary>
    public int _cleanDataStartIndex;

    /// <summary>
    /// The last array passed to FeedData. It is kept even when the chart is not ready, so the
    /// loaded handler can replay it and a division or center change can recompute plot values from
    /// raw data.
    /// </summary>
    private double[,] LastLoadedData { get; set; }
    private double[,] LastLoadedCleanData { get; set; }
    /// <summary>
    /// The markers fed most recently; right-click handling maps bands back to these markers.
    /// </summary>
    private IList<MarkerModel> _annotations { get; set; }

    private SampleDataSeries _selectedDataSeries { get; set; }


    /// <summary>
    /// Keyed by channel name. It outlives chart rebuilds and is applied to new series in
    /// InitChannels.
    /// </summary>
    public Dictionary<string, bool> ChannelVisibilities { get; private set; }

    /// <summary>
    /// Kept in the model, and SetDefaultsAndReset copies it onto the restored model so the line
    /// width survives a reset.
    /// </summary>
    public double TraceThickness
    {
        get => _model.TraceThickness;
        set => _model.TraceThickness = value;
    }

    #endregion

    #region Constructor

    /// <summary>
    /// Starts in Free mode with one unnamed placeholder channel and an empty data array, so
    /// Channels and LastLoadedData are non-null before real data arrives. Both context menus are
    /// built here: a fixed "Select Channels" menu for interval bands and a menu with one item per
    /// predefined live marker definition.
    /// </summary>
    public SeriesChartViewModel(SeriesChartControlModel model)
    {
        _seriesChartMode = SeriesChartMode.Free;
        // Taken before any change to the model, so a later reset returns exactly to the state the
        // caller passed in.
        _defaultModel = JsonConvert.SerializeObject(model);
        _model = model;
        Channels = [new ChannelInfo { Name = String.Empty }];

        LastLoadedData = new double[0, 0];

        timerSelectionChanging = new DispatcherTimer { Interval = new TimeSpan(0, 0, 0, 0, 250) };
        timerSelectionChanging.Tick += TimerSelectionChangingOnTick;

        OnLoadedCommandDef = new RelayCommand<SeriesChartControl>(_onLoadedCommandHandler);
        ChannelVisibilities = new Dictionary<string, bool>();

        _contextMenu = new ContextMenu();
        var menuItem = new MenuItem { Header = "Select Channels", Tag = "ShowChannelSelection" };
        menuItem.Click += _selectChannels_Click;
        _contextMenu.Items.Add(menuItem);

        _predefinedMarkerContextMenu = new ContextMenu();

        // Each item carries its definition in Tag, and the click handler casts it back.
        foreach (var definition in PredefinedLiveMarkers.All)
        {
            var item = new MenuItem { Header = definition.Name, Tag = definition };
            item.Click += _predefinedMarkerMenuItem_Click;
            _predefinedMarkerContextMenu.Items.Add(item);
        }
    }

    #endregion

    private void _chartMessageHandler(ChartMessageInfo info)
    {
        var message = LightningChartHelper.GetChartMessageText(info);

        if (message != null) ChartMessageHandler?.Invoke(this, message);
    }

    /// <summary>
    /// Finds the marker whose range equals the right-clicked band and opens the modal channel
    /// dialog, with the marker's channels preselected. If the user confirms, it stores the chosen
    /// channel keys on the marker and rebuilds the band through the merge path of
    /// _updateIntervalAnnotation.
    /// </summary>
    private void _selectChannels_Click(object sender, RoutedEventArgs e)
    {
        if (_allChannels == null || !_allChannels.Any()) return;

        if (_rightClickedBand == null) return;

        // Exact double comparison: the band and the marker share the same Min/Max values, because
        // the band was created from them.
        var marker = _annotations.Where(a => a.Min == _rightClickedBand.ValueBegin && a.Max == _rightClickedBand.ValueEnd)
            .FirstOrDefault();

        if (marker == null) return;

        var EEGChannelSelectionWindowViewModel = new EEGChannelSelectionWindowViewModel();
        EEGChannelSelectionWindowViewModel.SetItems(_allChannels.Values.ToList());
        if (marker.Channels != null)
        {
            var channelList =
                _allChannels.Where(x => marker.Channels.Any(c => c.Equals(x.Key))).Select(x => x.Value).ToList();
            // When none of the marker's keys match a known channel, the dialog opens with every
            // channel selected.
            if (channelList.Count <= 0) channelList = _allChannels.Values.ToList();

            EEGChannelSelectionWindowViewModel.SelectItems(channelList);
        }

        var channelSelectionWindow = new EEGChannelSelectionWindow { DataContext = EEGChannelSelectionWindowViewModel };
        channelSelectionWindow.ShowDialog();

        if (!EEGChannelSelectionWindowViewModel.IsConfirmed) return;
        var selectedChannels = EEGChannelSelectionWindowViewModel.GetSelectedItems();

        // Maps the selected display names back to their channel keys in _allChannels.
        var selectedChannelIndices = _allChannels.Where(x => selectedChannels.Any(c => c.Equals(x.Value)))
            .Select(x => x.Key).ToList();
        // With 8 channels all ticked, the list is cleared, so the marker stores an empty list, the
        // same result as a dialog that opened with every channel preselected.
        if (selectedChannelIndices.Count == _allChannels.Count) selectedChannelIndices.Clear();

        marker.Channels = selectedChannelIndices;

        // Goes through the merge path, which drops the old band for this range and creates one
        // carrying the new channel list.
        _updateIntervalAnnotation(_rightClickedBand.ValueBegin, _rightClickedBand.ValueEnd, marker);
    }

    /// <summary>
    /// The marker is tracked only while it is selected; the chart mode is then derived again from
    /// it.
    /// </summary>
    public void UpdateSelectedMarker(MarkerModel marker, bool showOnlySelectedMarker)
    {
        _selectedMarker = marker.IsSelected ? marker : null;
        _updateSeriesChartSelectionMode(showOnlySelectedMarker);
    }

    /// <summary>
    /// Skips the update when not forced and there is no X axis yet, or when both axis ends and the
    /// model's XMin already match the request within 1e-6. A forced call always applies and records
    /// XAxisForceByRange.
    /// </summary>
    public void SetXAxisRange(double min, double max, bool force)
    {
        if (!force && (_xAxis is null || Math.Abs(_xAxis.Minimum - min) < 1e-6 && Math.Abs(max - _xAxis.Maximum) < 1e-6
            && Math.Abs(_model.XMin - min) < 1e-6)) return;
        _model.XAxisForceByRange = force;
        UpdateXAxisLength(min, max);
    }

    /// <summary>
    /// Changes only the model's timestamp, on the chart's thread inside an update block; the series
    /// keep their own FirstSampleTimeStamp.
    /// </summary>
    public void UpdateFirstSampleTimeStamp(double value)
    {
        _chart?.Dispatcher.InvokeAsync(() =>
        {
            _chart.BeginUpdate();
            _model.FirstSampleTimeStamp = value;
            _chart.EndUpdate();
        });
    }

    /// <summary>
    /// Stores the range in the model so a rebuild in CreateChart reuses it, then applies it with a
    /// blocking Invoke on the axis's dispatcher.
    /// </summary>
    public void UpdateXAxisLength(double min = 0, double max = 10)
    {
        if (_chart == null) return;

        _model.XMax = max;
        _model.XMin = min;
        _xAxis?.Dispatcher.Invoke(() => { _xAxis.SetRange(min, max); });
    }

    /// <summary>
    /// Mirrored from IsVisibleChanged into a volatile field, so other threads can read visibility
    /// without touching the WPF object.
    /// </summary>
    public bool IsChartVisible => _isChartVisible;
    private volatile bool _isChartVisible;

    /// <summary>
    /// Must run on the chart's thread inside BeginUpdate. It always moves Position and
    /// ScrollPosition. Series timestamps are reset only when forced, when the model has no
    /// timestamp, at time 0, or on a forward jump of more than one second: with lastTime 10, a time
    /// of 10.5 only scrolls, while 12 also sets every series' FirstSampleTimeStamp to 12.
    /// </summary>
    private void ApplyXAxisPosition(LightningChart chart, double time, bool force)
    {
        if (_model.FirstSampleTimeStamp <= 0 || force || time == 0 || time - lastTime > 1)
            chart.ViewXY.SampleDataSeries.ForEach(x => { x.FirstSampleTimeStamp = time; });
        chart.ViewXY.XAxes[0].Position = time;
        chart.ViewXY.XAxes[0].ScrollPosition = time;
        lastTime = time;
    }

    /// <summary>
    ///     Live recording path. The producer thread enqueues data into a lock-free queue and schedules a draw.
    ///     At most one <c>InvokeAsync</c> is in flight at a time, gated by an Interlocked CAS on
    ///     <see cref="_liveDrawQueued" />.
    /// </summary>
    private void EnqueueLiveData(double[,] data)
    {
        // With no chart yet the chunk is dropped, not queued, so data that arrives before the
        // chart is created is never drawn live.
        if (_chart == null) return;
        _liveChunks.Enqueue(data);
        QueueLiveDraw();
    }

    /// <summary>
    /// The compare-exchange lets only the first caller continue. Later callers return at once,
    /// because their chunk or pending X position is already stored where the scheduled draw will
    /// pick it up.
    /// </summary>
    private async void QueueLiveDraw()
    {
        if (_isDisposed || Interlocked.CompareExchange(ref _liveDrawQueued, 1, 0) != 0) return;

        try
        {
            // Waits out what remains of the 33 ms gap: if the last draw started 10 ms ago, it
            // waits 23 ms. Before the first draw the timestamp is 0, so the elapsed time is huge
            // and nothing waits.
            var remaining = MinLiveDrawInterval - Stopwatch.GetElapsedTime(Interlocked.Read(ref _lastLiveDrawTimestamp));
            if (remaining > TimeSpan.Zero) await Task.Delay(remaining);

            // Application.Current is null during shutdown; the flag is then cleared, so no draw
            // stays blocked.
            var dispatcher = Application.Current?.Dispatcher;
            if (dispatcher == null)
            {
                Interlocked.Exchange(ref _liveDrawQueued, 0);
                return;
            }

            // Not awaited. The flag stays set until DrawLiveData runs and clears it.
            dispatcher.InvokeAsync(DrawLiveData, DispatcherPriority.Render);
        }
        catch
        {
            // Any failure while waiting or posting clears the flag, so later chunks can still
            // schedule a draw.
            Interlocked.Exchange(ref _liveDrawQueued, 0);
        }
    }

    private void DrawLiveData()
    {
        // The flag and timestamp are reset before draining. A chunk enqueued during the drain
        // therefore schedules a new draw instead of waiting for one that has already passed.
        Interlocked.Exchange(ref _liveDrawQueued, 0);
        Interlocked.Exchange(ref _lastLiveDrawTimestamp, Stopwatch.GetTimestamp());

        var chart = _chart;
        if (_isDisposed || chart == null)
        {
            // Drain stale chunks so future feeds don't process them.
            while (_liveChunks.TryDequeue(out _)) { }
            return;
        }

        bool hasPendingX;
        double pendingX;
        // Copies and clears the pending X under the lock, so a position set during the draw is
        // kept for the next one.
        lock (_liveXLock)
        {
            hasPendingX = _hasPendingX;
            pendingX = _pendingXTime;
            _hasPendingX = false;
        }

        // Nothing queued and no pending scroll: the chart is left untouched, with no update block.
        if (_liveChunks.IsEmpty && !hasPendingX) return;

        var didAppend = false;
        // All chunks and the scroll share one update block, so the chart repaints once per draw.
        chart.BeginUpdate();
        try
        {
            while (_liveChunks.TryDequeue(out var chunk))
            {
                AddLiveChunk(chart, chunk);
                didAppend = true;
            }

            // The scroll is applied after the append, using the latest time passed to
            // SetXAxisPosition.
            if (hasPendingX)
                ApplyXAxisPosition(chart, pendingX, false);
        }
        finally
        {
            chart.EndUpdate();
        }

        // Set only when at least one chunk was appended, not for a scroll-only draw.
        if (didAppend) DataLoaded = true;
    }

    /// <summary>
    ///     Live variant of <see cref="FeedData(double[,])" /> — appends each chunk without clearing the series.
    /// </summary>
    private void AddLiveChunk(LightningChart chart, double[,] data)
    {
        // Rows of data are channels and columns are samples. Series i gets row i only when both
        // the chunk and Channels have that index, so series beyond those counts, such as clean
        // series, receive nothing. A null chunk throws in GetLength and is skipped.
        int series, samplesLength;
        try
        {
            series = data.GetLength(0);
            samplesLength = data.GetLength(1);
        }
        catch
        {
            return;
        }

        var channelCount = Channels.Count;
        for (var index = 0; index < chart.ViewXY.SampleDataSeries.Count; index++)
        {
            if (series <= index || channelCount <= index) continue;
            var sampleDataSeries = chart.ViewXY.SampleDataSeries[index];
            var channelInfo = Channels[index];
            var samples = new double[samplesLength];
            for (var x = 0; x < samplesLength; x++)
                samples[x] = SeriesChartHelper.CalculatePlotValue(data[index, x], channelInfo, _maxChannelIndex);
            sampleDataSeries.AddSamples(samples, false);
        }
    }

    /// <summary>
    /// In recording mode, a non-forced, non-zero time with a chart present is stored as pending and
    /// applied by the next throttled live draw; only the latest time is kept. All other calls apply
    /// the position directly on the chart's dispatcher.
    /// </summary>
    public void SetXAxisPosition(double time, bool force = false)
    {
        // The model timestamp is set only the first time, when forced, or for time 0; later calls
        // only scroll.
        if (_model.FirstSampleTimeStamp <= 0 || force || time == 0) _model.FirstSampleTimeStamp = time;

        if (_model.IsRecordingMode)
        {
            if (!force && time != 0 && _chart != null)
            {
                lock (_liveXLock)
                {
                    _pendingXTime = time;
                    _hasPendingX = true;
                }

                QueueLiveDraw();
                return;
            }

            lock (_liveXLock)
            {
                // Clears any pending time, so a live draw that is already queued cannot apply an
                // older position after this direct one.
                _hasPendingX = false;
            }
        }

        _chart?.Dispatcher.InvokeAsync(() =>
        {
            if (_isDisposed || _chart == null) return;

            _chart.BeginUpdate();
            ApplyXAxisPosition(_chart, time, force);
            _chart.EndUpdate();
        });
    }

    /// <summary>
    /// Passed to the Y axis on the chart's dispatcher; nothing happens until the Y axis exists.
    /// </summary>
    public void FitY(bool force = false, bool forceAvailable = false)
    {
        if (_yAxis != null) _chart?.Dispatcher.InvokeAsync(() => _yAxis.FitY(force, forceAvailable));
    }

    /// <summary>
    /// Saves each eligible channel's old center and copies its current division to OldDivision, so
    /// the later recalculation changes the offset only and keeps the scale.
    /// </summary>
    private void _updateCenter(int center, bool updateData)
    {
        var newCenter = center;
        _model.Center = newCenter;
        Channels.ForEach(x =>
        {
            if (x.IsAllowedCenterChange == false) return;

            x.OldCenter = x.Center;
            x.Center = newCenter;
            x.OldDivision = x.Division;
        });
        if (updateData) UpdateSeriesDivisionAndCenter("center");
    }

    /// <summary>
    /// The division is always applied and the data recalculated; the center is recalculated only
    /// when it differs from the model.
    /// </summary>
    public void UpdateDivisionAndCenter(double division, int center)
    {
        _updateDivision(division, true);
        if (center != _model.Center) _updateCenter(center, true);
    }

    private double _oldDivision { get; set; }

    /// <summary>
    /// Saves old center and division per eligible channel. If the new division equals the current
    /// one, _oldDivision falls back to the model's OldDivision: after a wheel step from 10 to 10.5,
    /// a call with 10.5 keeps 10 as the old value.
    /// </summary>
    private void _updateDivision(double division, bool updateData)
    {
        _oldDivision = _model.Division;
        var newDivision = division;
        if (Math.Abs(_oldDivision - newDivision) < 1e-6) _oldDivision = _model.OldDivision;
        _model.Division = newDivision;
        Channels.ForEach(x =>
        {
            if (x.IsAllowedDivisionChange == false) return;

            x.OldDivision = x.Division;
            x.Division = newDivision;
            x.OldCenter = x.Center;
        });
        if (updateData) UpdateSeriesDivisionAndCenter("division");
    }

    /// <summary>
    /// Runs on the chart's dispatcher. In recording mode the plotted values are converted in place
    /// from the old division and center to the new ones. Otherwise each series is rebuilt from
    /// LastLoadedData with CalculatePlotValue. calcType "center" limits the work to the first
    /// series.
    /// </summary>
    private void UpdateSeriesDivisionAndCenter(string calcType)
    {
        // No data loaded: nothing to rescale.
        if (LastLoadedData.Length == 0) return;
        _chart?.Dispatcher.InvokeAsync(() =>
        {
            _chart.BeginUpdate();
            _chart.ViewXY.SampleDataSeries.ForEach(series =>
            {
                var seriesIndex = _chart.ViewXY.SampleDataSeries.IndexOf(series);
                var channelCount = Channels.Count;
                if (seriesIndex >= channelCount) return;
                // A center change rescales only series 0, and only series 0 uses OldCenter below;
                // other series use their current center as the old one.
                if (calcType == "center" && seriesIndex != 0) return;
                var channel = Channels[seriesIndex];
                var division = channel.Division;
                var center = channel.Center;
                var oldCenter = seriesIndex == 0 ? channel.OldCenter : channel.Center;
                // An OldDivision of 0 is treated as unset, which makes the scale factor 1.
                var oldDivision = channel.OldDivision == 0 ? channel.Division : channel.OldDivision;
                if (channel.IsAllowedDivisionChange == false || seriesIndex >= LastLoadedData.GetLength(0)) return;
                if (_model.IsRecordingMode)
                    Parallel.For(0, series.SamplesDouble.Length, x =>
                    {
                        // Samples that are exactly 0 are left as they are.
                        if (series.SamplesDouble[x] == 0 || !series.SamplesDouble.Any()) return;
                        // Inverts the old mapping and applies the new one. With 4 channels, series
                        // 0, plotted value 3.5, old division 10, new division 20 and the same
                        // center: ((3.5 + 0 + 1 − 4) × 10) / 20 + 3 = 3.25, so the trace moves
                        // half as far from its row baseline of 3.
                        var value = ((series.SamplesDouble[x] + seriesIndex + 1 - channelCount) * oldDivision + oldCenter
                                     - center) / division + channelCount - 1 - seriesIndex;
                        series.SamplesDouble[x] = value;
                    });
                else
                {
                    // The loop bound is the shorter of the raw row and the series buffer, so
                    // indexing stays inside both arrays.
                    var i = LastLoadedData.GetLength(1) - 1;
                    if (i > series.SamplesDouble.Length - 1) i = series.SamplesDouble.Length - 1;
                    Parallel.For(0, i, x =>
                    {
                        if (LastLoadedData[seriesIndex, x] != 0 && series.SamplesDouble.Any())
                            series.SamplesDouble[x] =
                                SeriesChartHelper.CalculatePlotValue(LastLoadedData[seriesIndex, x], channel,
                                    _maxChannelIndex);
                    });
                }

                // Samples were changed in place, so the series must be told to redraw.
                series.InvalidateData();
            });
            _chart.EndUpdate();
        });
    }

    #region Actions

    /// <summary>
    /// Runs on the application dispatcher. The Init flag makes repeated calls no-ops until some
    /// caller sets Init back to false, which FeedData and RefreshChartAsync do to force a rebuild.
    /// </summary>
    private async Task InitChart()
    {
        await Application.Current.Dispatcher.InvokeAsync(() =>
        {
            if (_model.Init) return;

            CreateChart();
            UpdateStyle(_chartStyle);
            _model.Init = true;

            // Y ekseni grup isimleri chart'a atandiginda yeniden yerlestir.
            _yAxis?.FixSingleChannelNamePosition();
        });
    }

    private void CreateChart()
    {
        // Without channels no chart is created, and every method that checks _chart for null stays
        // inactive.
        if (Channels == null || !Channels.Any()) return;

        // The chart object and its mouse, zoom and visibility handlers are created only once;
        // every later call rebuilds axes, series and options on the same chart.
        if (_chart == null)
        {
            _chart = new LightningChart();
            _isChartVisible = _chart.IsVisible;
            _chart.IsVisibleChanged += (_, e) => _isChartVisible = (bool)e.NewValue;
            _chart.ChartMessage += _chartMessageHandler;
            // Removing before adding keeps exactly one subscription, even for handlers that are
            // attached again on every call.
            _chart.ViewXY.Zoomed -= ZoomedEventHandler;
            _chart.ViewXY.Zoomed += ZoomedEventHandler;
            _chart.ViewXY.BeforeZooming -= ViewXYOnBeforeZooming;
            _chart.ViewXY.BeforeZooming += ViewXYOnBeforeZooming;
            _chart.MouseDown += ChartOnMouseLeftButtonDown;
            _chart.MouseUp += ChartOnMouseLeftButtonUp;
            _chart.MouseMove += ChartOnMouseMove;
        }

        _chart.BeginUpdate();
        LightningChartHelper.SetChartDefaultRenderingOptions(_chart);

        _chart.Title.Visible = false;
        _chart.ViewXY.ChartEventMarkers.Clear();

        // In recording mode the chart may discard old series data and event markers as it scrolls.
        _chart.ViewXY.DropOldSeriesData = _model.IsRecordingMode;
        _chart.ViewXY.DropOldEventMarkers = _model.IsRecordingMode;
        // A new X axis is created on each rebuild, using the range stored in the model.
        _xAxis = new ChartXAxis(_model.XMin, _model.XMax, _model.ScrollMode);
        _chart.ViewXY.XAxes.Clear();
        _chart.ViewXY.XAxes.Add(_xAxis);
        _xAxis.SetRange(_model.XMin, _model.XMax);

        _chart.Title.Font = new WpfFont("Segoe UI", 20, true, false);
        _chart.Title.Align = ChartTitleAlignment.CenterTop;
        _chart.Title.Offset.SetValues(-10, 14);

        _chart.ViewXY.YAxes.Clear();
        InitChannels();
        _chart.ViewXY.AxisLayout.AutoAdjustMargins = true;
        _chart.ViewXY.AxisLayout.XAxisAutoPlacement = XAxisAutoPlacement.BottomOfAllViewportYAxes;
        _chart.ViewXY.AxisLayout.YAxisAutoPlacement = YAxisAutoPlacement.LeftOfAllViewportXAxes;
        _chart.ViewXY.AxisLayout.XAxisTitleAutoPlacement = true;
        _chart.ViewXY.AxisLayout.YAxisTitleAutoPlacement = false;
        _chart.ViewXY.AxisLayout.YAxesLayout = YAxesLayout.Stacked;
        _chart.ViewXY.AxisLayout.SegmentsGap = 1;

        _chart.ViewXY.ZoomPanOptions.CtrlEnabled = false;
        _chart.ViewXY.ZoomPanOptions.AltEnabled = false;
        _chart.ViewXY.ZoomPanOptions.ShiftEnabled = false;
        // Right-to-left drag behaviour for review; recording mode sets ZoomOut further down.
        _chart.ViewXY.ZoomPanOptions.RightToLeftZoomAction = RightToLeftZoomActionXY.RevertAxisRanges;
        _chart.ViewXY.ZoomPanOptions.DeviceSecondaryButtonAction = UserInteractiveDeviceButtonAction.Disabled;
        _chart.ViewXY.ZoomPanOptions.PanDirection = PanDirection.X;
        _chart.ViewXY.ZoomPanOptions.WheelZooming = WheelZooming.X;
        _chart.ViewXY.ZoomPanOptions.RectangleZoomMode = RectangleZoomMode.None;

        // Legend checkboxes drive ChannelVisibilities through LegendCheckBoxStateChangedHandler.
        _chart.ViewXY.LegendBoxes[0].CheckBoxStateChanged -= LegendCheckBoxStateChangedHandler;
        _chart.ViewXY.LegendBoxes[0].CheckBoxStateChanged += LegendCheckBoxStateChangedHandler;
        _chart.ViewXY.LegendBoxes[0].Visible = _model.ShowLegend;
        _chart.ViewXY.LegendBoxes[0].CategoryColor = Colors.DarkSlateGray;
        _chart.ViewXY.LegendBoxes[0].Position = LegendBoxPositionXY.RightBottom;
        _chart.ViewXY.LegendBoxes[0].Layout = LegendBoxLayout.Horizontal;
        _chart.ViewXY.LegendBoxes[0].Highlight = Highlight.Color;
        _chart.ViewXY.LegendBoxes[0].Categorization = LegendBoxCategorization.Series;
        _chart.ViewXY.LegendBoxes[0].Offset.SetValues(-10, 10);
        _chart.ViewXY.AutoSpaceLegendBoxes = false;

        _chart.PreviewMouseWheel -= ChartOnMouseWheel;
        _chart.PreviewMouseWheel += ChartOnMouseWheel;
        // Both click handlers are removed first, so exactly one is attached again, according to
        // the mode.
        _chart.MouseClick -= _predefinedMarkerRightClickHandler;
        _chart.MouseClick -= _chartMouseClick;

        if (_model.IsRecordingMode)
        {
            _chart.ViewXY.ZoomPanOptions.RightToLeftZoomAction = RightToLeftZoomActionXY.ZoomOut;
            _chart.ViewXY.ZoomPanOptions.AltEnabled = false;
            _chart.ViewXY.ZoomPanOptions.CtrlEnabled = false;
            _chart.ViewXY.ZoomPanOptions.ShiftEnabled = false;
            _chart.ViewXY.ZoomPanOptions.MultiTouchPanEnabled = false;
            _chart.ViewXY.ZoomPanOptions.MultiTouchZoomEnabled = false;
            _chart.ViewXY.ZoomPanOptions.AxisWheelAction = AxisWheelAction.DoScaling;
            _chart.ViewXY.ZoomPanOptions.RectangleZoomLimitInsideGraph = false;
            _chart.MouseClick += _predefinedMarkerRightClickHandler;
        }
        else
        {
            // Review mode adds the media time band and the band-aware right-click menu; recording
            // mode only offers the predefined marker menu.
            _addMediaTimeBand();
            _chart.MouseClick += _chartMouseClick;
        }

        _setChartStyle(_chartStyle);
        LightningChartHelper.SetChartDefaultRenderingOptions(_chart);
        _chart.EndUpdate();

        // Places the chart in the control's host panel, replacing any previous child.
        if (_control != null)
        {
            _control.chart.Children.Clear();
            _control.chart.Children.Add(_chart);
        }

        // Raised with a null sender here, but with this view model as sender after FeedData.
        ChartCreatedEvent?.Invoke(null, _chart);
    }

    /// <summary>
    /// On a right click, converts the X pixel to an axis value. If it falls inside a band whose
    /// marker is an interval, the channel menu opens for that band. Otherwise the predefined marker
    /// menu opens at the click point.
    /// </summary>
    private void _chartMouseClick(object sender, MouseButtonEventArgs e)
    {
        if (e.ChangedButton != MouseButton.Right) return;

        var viewXY = _chart.ViewXY;
        var clickPoint = e.GetPosition(_chart);
        var xValue = clickPoint.X;
        // A pixel outside the axis cannot be converted, so no menu opens.
        if (!viewXY.XAxes[0].CoordToValue((int)xValue, out var axisValue, true, true)) return;
        foreach (var band in viewXY.Bands)
        {
            if (axisValue < band.ValueBegin || axisValue > band.ValueEnd) continue;
            // The marker is matched on the band's end value only.
            var marker = _annotations.Where(a => a.Max == band.ValueEnd).FirstOrDefault();
            if (marker is not { MarkerType: MarkerType.Interval }) continue;
            _contextMenu.PlacementRectangle = new Rect(clickPoint, new Size());
            _rightClickedBand = band;
            _contextMenu.IsOpen = true;
            return;
        }

        _predefinedMarkerRightClickPoint = clickPoint;
        _predefinedMarkerContextMenu.PlacementRectangle = new Rect(clickPoint, new Size());
        _predefinedMarkerContextMenu.IsOpen = true;
    }

    /// <summary>
    /// Recording mode has no marker bands to select, so every right click opens the predefined
    /// marker menu.
    /// </summary>
    private void _predefinedMarkerRightClickHandler(object sender, MouseButtonEventArgs e)
    {
        if (e.ChangedButton != MouseButton.Right) return;

        _predefinedMarkerRightClickPoint = e.GetPosition(_chart);
        _predefinedMarkerContextMenu.PlacementRectangle = new Rect(_predefinedMarkerRightClickPoint, new Size());
        _predefinedMarkerContextMenu.IsOpen = true;
    }

    /// <summary>
    /// Converts the stored click pixel to seconds and reports how far behind the current scroll
    /// position it lies. With scroll position 120 and a click at 115, SecondsAgo is 5 and
    /// PositionSeconds 115; both are clamped to zero or more.
    /// </summary>
    private void _predefinedMarkerMenuItem_Click(object sender, RoutedEventArgs e)
    {
        var definition = (PredefinedLiveMarkerDefinition)((MenuItem)sender).Tag;
        var axis = _chart.ViewXY.XAxes[0];
        if (!axis.CoordToValue((int)_predefinedMarkerRightClickPoint.X, out var positionSeconds, true, true)) return;

        PredefinedMarkerPositionSelected?.Invoke(
            this,
            new PredefinedMarkerPositionSelectedEventArgs
            {
                Definition = definition,
                SecondsAgo = Math.Max(0, axis.ScrollPosition - positionSeconds),
                PositionSeconds = Math.Max(0, positionSeconds)
            });
    }

    /// <summary>
    /// Replaces any earlier media band with a 0.02 s red band at 0. The band is drawn behind the
    /// traces and can only be moved; MoveMediaBand later recentres it.
    /// </summary>
    private void _addMediaTimeBand()
    {
        var viewXY = _chart.ViewXY;

        viewXY.Bands.RemoveAll(b => b.Tag.Equals(_mediaTimeBandTag));


        // Bound to X, so the band spans the full height and only its begin and end along the time
        // axis matter.
        var mediaTimeBand = new Band(viewXY, viewXY.XAxes[0], viewXY.YAxes[0]) { Binding = AxisBinding.X };
        mediaTimeBand.ShowInLegendBox = false;
        mediaTimeBand.Fill.Color = Colors.Red;
        mediaTimeBand.Fill.GradientColor = Colors.Red;
        mediaTimeBand.Fill.GradientDirection = 0;
        mediaTimeBand.Fill.GradientFill = GradientFill.Solid;
        mediaTimeBand.Title.Visible = false;
        mediaTimeBand.AllowUserInteraction = false;
        mediaTimeBand.AllowResizeByUser = false;
        mediaTimeBand.AllowMoveByUser = true;
        mediaTimeBand.Title.Visible = false;
        mediaTimeBand.Visible = true;
        mediaTimeBand.ValueBegin = 0;
        mediaTimeBand.ValueEnd = 0.02;
        mediaTimeBand.Behind = true;
        mediaTimeBand.Tag = _mediaTimeBandTag;

        viewXY.Bands.Add(mediaTimeBand);
    }

    /// <summary>
    /// Only the sign is used later, in the wheel branch of BeforeZooming.
    /// </summary>
    private void ChartOnMouseWheel(object sender, MouseWheelEventArgs e)
    {
        _mouseWheelDelta = e.Delta;
    }

    /// <summary>
    /// Does nothing when there is no chart, or when there is neither a control nor a sampling
    /// frequency. It builds one shared Y axis, then one series per channel. With InitCleanChannels
    /// it adds a second set after the originals: green, hidden from the legend and tagged "Clean-"
    /// plus the name.
    /// </summary>
    private void InitChannels()
    {
        if (_chart == null || _control == null && _model.SamplingFrequency == 0) return;

        // Arayuzdeki chart channel lerini temizler
        _chart.ViewXY.SampleDataSeries.Clear();
        _chart.ViewXY.YAxes.Clear();
        // arayużde channel lere gosteream icin chart ayarlarini yapar
        _yAxis = new ChartYAxis(_chart.ViewXY, _model.IsAvailableGrid, Channels, _model.LabelAngle, true);
        // Every series, original or clean, is attached to this single Y axis.
        _chart.ViewXY.YAxes.Add(_yAxis);
        void _createSeries(List<ChannelInfo> channels, ChartYAxis yAxis, bool areCleanChannels)
        {
            foreach (var channelInfo in channels)
            {
                var sampleDataSeries = new SampleDataSeries(_chart.ViewXY, _xAxis, yAxis)
                    { SampleFormat = SampleFormat.DoubleArray };
                sampleDataSeries.LineStyle.Color = areCleanChannels ? Colors.Green : channelInfo.Color;
                sampleDataSeries.LineStyle.AntiAliasing = LineAntialias.None;
                sampleDataSeries.LineStyle.Width = TraceThickness;
                sampleDataSeries.PointStyle.Shape = Shape.Star5;
                sampleDataSeries.PointStyle.Angle = 45;
                sampleDataSeries.PointStyle.Color1 = Color.FromArgb(30, 255, 0, 0);
                sampleDataSeries.PointStyle.GradientFill = GradientFillPoint.Solid;
                sampleDataSeries.PointStyle.BorderWidth = 0;
                sampleDataSeries.PointStyle.Width = 0.5;
                sampleDataSeries.PointStyle.Height = 0.5;
                sampleDataSeries.PointsVisible = false;
                sampleDataSeries.AllowUserInteraction = true;
                sampleDataSeries.PointsOptimization = PointsRenderOptimization.Quality;
                sampleDataSeries.ScrollModePointsKeepLevel = 1;

                sampleDataSeries.ScrollingStabilizing = true;

                // The next line overwrites this value, so series start at the model's
                // FirstSampleTimeStamp.
                sampleDataSeries.FirstSampleTimeStamp = 1.0 / _model.SamplingFrequency;
                sampleDataSeries.FirstSampleTimeStamp = _model.FirstSampleTimeStamp;

                sampleDataSeries.SamplingFrequency = _model.SamplingFrequency;

                sampleDataSeries.Title.Color = channelInfo.Color;
                sampleDataSeries.Title.AutoPlacement = true;
                sampleDataSeries.Title.Text = channelInfo.Name;
                sampleDataSeries.Title.Visible = false;
                sampleDataSeries.Title.AllowDragging = true;
                sampleDataSeries.Title.HorizontalAlign = AlignmentHorizontal.Left;
                sampleDataSeries.Title.VerticalAlign = AlignmentVertical.Top;
                sampleDataSeries.AllowUserInteraction = true;

                sampleDataSeries.Highlight = Highlight.Color;
                // Clean series stay out of the legend, so legend checkboxes control only the
                // original channels.
                sampleDataSeries.ShowInLegendBox = !areCleanChannels;
                sampleDataSeries.DisableDragToAnotherAxis = true;
                // Matches any name containing "HR" and applies the remembered HR visibility.
                if (channelInfo.Name.Contains("HR")) sampleDataSeries.Visible = _hrVisible;
                // The tag identifies the series to ColorHelper and to the legend handler; the
                // clean prefix keeps the two sets apart.
                sampleDataSeries.Tag = areCleanChannels ? "Clean-" + channelInfo.Name : channelInfo.Name;
                sampleDataSeries.MouseDown -= LsOnMouseDown;
                sampleDataSeries.MouseDown += LsOnMouseDown;
                sampleDataSeries.MouseUp -= LsOnMouseUp;
                sampleDataSeries.MouseUp += LsOnMouseUp;

                // Recording mode turns off per-series interaction, so live traces cannot be picked
                // or dragged.
                if (_model.IsRecordingMode)
                {
                    sampleDataSeries.AllowUserInteraction = false;
                    sampleDataSeries.DisableDragToAnotherAxis = false;
                    sampleDataSeries.CursorTrackEnabled = false;
                }

                _chart.ViewXY.SampleDataSeries.Add(sampleDataSeries);

                // A known name gets its stored visibility; a new name is recorded as visible.
                // Clean series share their channel's name and therefore its entry.
                if (ChannelVisibilities.ContainsKey(channelInfo.Name))
                    sampleDataSeries.Visible = ChannelVisibilities[channelInfo.Name];
                else
                    ChannelVisibilities.Add(channelInfo.Name, true);
            }
        }

        _createSeries(Channels, _yAxis, false);

        if (_model.InitCleanChannels)
        {
            // Clean series start right after the originals: with 4 channels they are series 4 to
            // 7.
            _cleanDataStartIndex = Channels.Count;
            _createSeries(Channels, _yAxis, true);
        }
    }

    /// <summary>
    /// The clone is stored even when there is no chart, so CreateChart and later rebuilds apply the
    /// latest style. Series colours come from each series' tag, so clean series can be coloured
    /// separately.
    /// </summary>
    public void UpdateStyle(ChartStyleDto dto)
    {
        if (dto == null) return;
        // Cloned, so later changes the caller makes to its own object do not reach the chart.
        _chartStyle = dto.Clone();
        _chart?.Dispatcher.InvokeAsync(() =>
        {
            _chart.BeginUpdate();

            _chart.ViewXY.SampleDataSeries.ForEach(s =>
                s.LineStyle.Color = ColorHelper.GetColorForChannel(dto, s.Tag?.ToString()));
            _setChartStyle(dto);

            _chart.EndUpdate();
        });
    }

    private ChartStyleDto _chartStyle;

    /// <summary>
    ///     Grafigi ozellik belirterek degistirmemize yariyor normalde sabit kabul edip grafigi ilk yarattigimiz
    ///     style ile cizer ancak gerektiginde uyrguland'yabiliyor ustteki fonksiyon ile
    /// </summary>
    /// <param name="dto"></param>
    private void _setChartStyle(ChartStyleDto dto)
    {
        // Needs the X and Y axes from CreateChart; it is called only from paths that run after
        // them.
        if (_chart == null || dto == null) return;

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
        _yAxis.LabelsColor = dto.ChartViewStyle.YAxesLabelColor;
        _yAxis.MajorGrid.Color = dto.ChartViewStyle.YAxesGridColor;
        _yAxis.MinorGrid.Color = dto.ChartViewStyle.YAxesGridColor;

        _yAxis.CustomTicks?.ForEach(x => { x.Color = dto.ChartViewStyle.YAxesGridColor; });

        _xAxis.LabelsColor = dto.ChartViewStyle.XAxesLabelColor;
        _xAxis.MajorGrid.Color = dto.ChartViewStyle.XAxesGridColor;
        _xAxis.MinorGrid.Color = dto.ChartViewStyle.XAxesGridColor;
    }

    /// <summary>
    /// Every marker band, meaning any band that is neither the analysis band nor the media band,
    /// stays visible only if a marker whose Id equals the band's Tag has IsViewSelected set. The
    /// chart mode is then derived again without the show-only override.
    /// </summary>
    public void ShowOnlySelectedAnnotations(List<MarkerModel> markers)
    {
        if (_chart == null) return;

        _chart.ViewXY.Bands.Where(x => x.Tag.ToString() != _analyzeTag && x.Tag.ToString() != _mediaTimeBandTag)
            .ToList().ForEach(band =>
            {
                var marker = markers.FirstOrDefault(y => y.Id.Equals(band.Tag));
                if (marker != null && marker.IsViewSelected)
                {
                    band.Visible = true;
                    return;
                }

                band.Visible = false;
            });

        // Leaving an override mode this way also removes any analysis band once the mode is no
        // longer Free.
        _updateSeriesChartSelectionMode(false);
    }

    /// <summary>
    /// Tag of the analysis band and of its floating range label; marker bands use their marker Id
    /// as tag instead.
    /// </summary>
    private const string _analyzeTag = "Analyzing";
    private const string _mediaTimeBandTag = "MediaTimeBand";
    /// <summary>
    /// The marker the user is placing or editing; it drives the mode and is the target of interval
    /// add and erase gestures.
    /// </summary>
    private MarkerModel _selectedMarker;

    private void _removeSelectionAnnotation()
    {
        _chart.ViewXY.Annotations.RemoveAll(x => x.Tag.ToString() == _analyzeTag);
    }

    /// <summary>
    /// Tracks a left drag with a floating label. It runs only between mouse down and mouse up, and
    /// never while a series is being dragged. The first move creates the label at the pointer, and
    /// later moves update it with the dragged range.
    /// </summary>
    private void _moveAnnotation(double x, double y)
    {
        if (!_lastMouseLeftButtonDownXPositionAnnotation.HasValue || _selectedDataSeries != null ||
            _chart == null) return;
        var analyzeSelectionAnnot = _chart.ViewXY.Annotations.FirstOrDefault(a => a.Tag.ToString() == _analyzeTag);
        // Pixels are converted on the calling thread, and the dispatched block uses those captured
        // values.
        _chart.ViewXY.XAxes[0].CoordToValue((int)x, out var xValue, false, true);
        _chart.ViewXY.YAxes[0].CoordToValue((float)(int)y, out var yValue, false);
        _chart.Dispatcher.InvokeAsync(() =>
        {
            if (analyzeSelectionAnnot != null && _lastMouseLeftButtonDownXPosition.HasValue)
            {
                analyzeSelectionAnnot.TargetAxisValues.X = xValue;
                analyzeSelectionAnnot.TargetAxisValues.Y = yValue;

                // Orders the drag ends: pressing at 12.0 and moving to 10.5 gives min 10.5 and max
                // 12.0.
                var min = _lastMouseLeftButtonDownXPosition.Value < xValue
                    ? _lastMouseLeftButtonDownXPosition.Value
                    : xValue;
                var max = _lastMouseLeftButtonDownXPosition.Value > xValue
                    ? _lastMouseLeftButtonDownXPosition.Value
                    : xValue;

                // Once an analysis band exists, the label shows the band's range instead of the
                // pointer range.
                var band = _chart.ViewXY.Bands.FirstOrDefault(b => b.Tag.ToString() == _analyzeTag);
                if (band != null)
                {
                    min = band.ValueBegin;
                    max = band.ValueEnd;
                }

                // Each end is shown in _secondsToElapsedFormat; the selected marker's name is
                // appended on a second line.
                var newText = _secondsToElapsedFormat(min) + " - " + _secondsToElapsedFormat(max);
                if (_selectedMarker is { IsSelected: true }) newText += "\n" + _selectedMarker.Name;
                analyzeSelectionAnnot.Text = newText;
            }
            else
            {
                analyzeSelectionAnnot = new AnnotationXY(null, _xAxis, null)
                {
                    Style = AnnotationStyle.BackgroundOnly,
                    Behind = false,
                    TextStyle =
                    {
                        Color = Colors.Black,
                        Font =
                        {
                            Bold = true,
                            Size = 14
                        }
                    },
                    LocationCoordinateSystem = CoordinateSystem.Graph,
                    TargetAxisValues =
                    {
                        X = xValue,
                        Y = yValue
                    },
                    AllowDragging = false,
                    AllowResize = false,
                    AllowRotate = false,
                    AllowAnchorAdjust = false,
                    AllowTargetMove = false,
                    AllowUserInteraction = false,
                    Tag = _analyzeTag
                };

                _chart.ViewXY.Annotations.Add(analyzeSelectionAnnot);
            }
        });
    }

    /// <summary>
    /// Removes every marker band and keeps the analysis band and the media band. When there are
    /// none, no removal is dispatched.
    /// </summary>
    private void _removeAnnotations()
    {
        if (_chart == null) return;
        if (!_chart.ViewXY.Bands.Any(x => x.Tag.ToString() != _analyzeTag && x.Tag.ToString() != _mediaTimeBandTag))
            return;
        _chart.Dispatcher.InvokeAsync(() =>
        {
            _chart.ViewXY.Bands.RemoveAll(x => x.Tag.ToString() != _analyzeTag && x.Tag.ToString() != _mediaTimeBandTag);
        });
    }

    /// <summary>
    /// Unless checkSelectedMarkerNull is false, nothing is added while the tracked _selectedMarker
    /// is an event marker. With combineIntersections, bands of the same marker that intersect the
    /// new range are merged into it: an existing 5 to 8 plus a new 7 to 10 gives one band from 5 to
    /// 10, and RemoveAnnotation is raised for 5 to 8.
    /// </summary>
    private void _addIntervalAnnotation(double min, double max, MarkerModel selectedMarker,
        bool combineIntersections = false, bool checkSelectedMarkerNull = true)
    {
        if (selectedMarker == null) return;
        if (checkSelectedMarkerNull && _selectedMarker.MarkerType == MarkerType.Event) return;
        var removedBands = new List<Band>();
        var bestMin = min;
        var bestMax = max;

        _chart.Dispatcher.InvokeAsync(() =>
        {
            _chart.BeginUpdate();
            // Merging looks only at bands tagged with this marker's Id, so different markers may
            // overlap freely.
            if (combineIntersections)
            {
                (bestMin, bestMax, removedBands) = IntervalHelper.MergeIntersecting(
                    _chart.ViewXY.Bands.Where(x => x.Tag.ToString() == selectedMarker.Id).ToList(), min, max,
                    b => b.ValueBegin, b => b.ValueEnd);
                removedBands.ForEach(b => b.Visible = false);
            }

            // Each absorbed band is removed from the chart and reported with its own old range.
            removedBands.ForEach(x =>
            {
                _chart.ViewXY.Bands.Remove(x);
                RemoveAnnotation?.Invoke(this,
                    new MarkerModel(_model.SamplingFrequency)
                    {
                        MarkerType = selectedMarker.MarkerType, Min = x.ValueBegin, Max = x.ValueEnd,
                        Name = selectedMarker.Name
                    });
            });
            // Called from inside the dispatched block, this posts another dispatcher operation, so
            // the merged band is created after this update block closes.
            _addAnnotationToSelectedPosition(selectedMarker, bestMin, bestMax);
            _chart.EndUpdate();
        });
    }

    /// <summary>
    /// Used after editing channels: the edited range is merged, and the event-marker check is
    /// skipped.
    /// </summary>
    private void _updateIntervalAnnotation(double min, double max, MarkerModel selectedMarker)
    {
        _addIntervalAnnotation(min, max, selectedMarker, true, false);
    }

    /// <summary>
    /// The band ends at the chosen position and extends durationSeconds before it, clamped at zero:
    /// position 1.5 with the default 2 gives 0 to 1.5.
    /// </summary>
    public void AddPredefinedMarkerAnnotation(MarkerModel marker, double positionSeconds, double durationSeconds = 2)
    {
        _addIntervalAnnotation(Math.Max(0, positionSeconds - durationSeconds), positionSeconds, marker, true, false);
    }

    /// <summary>
    /// An event is a zero-width band at a single time.
    /// </summary>
    private void _addEventAnnotation(double min, MarkerModel selectedMarker)
    {
        if (selectedMarker == null) return;
        _addAnnotationToSelectedPosition(selectedMarker, min, min);
    }

    /// <summary>
    /// Places a 0.05 s band at the current scroll position; for event markers it collapses to that
    /// single time.
    /// </summary>
    public void AddAnnotationToCurrentPosition(MarkerModel marker)
    {
        _addAnnotationToSelectedPosition(marker, _chart.ViewXY.XAxes[0].ScrollPosition,
            _chart.ViewXY.XAxes[0].ScrollPosition + 0.05);
    }

    /// <summary>
    /// The band is drawn on the dispatcher while Min and Max are set on the calling thread right
    /// away, so the dispatched code sets this call's range on the marker again before creating the
    /// band.
    /// </summary>
    private void _addAnnotationToSelectedPosition(MarkerModel marker, double xMin, double xMax)
    {
        _chart.Dispatcher.InvokeAsync(() =>
        {
            _chart.BeginUpdate();
            marker.Min = xMin;
            marker.Max = marker.MarkerType == MarkerType.Event ? xMin : xMax;
            // EventCounter goes up once for every band drawn this way.
            _model.EventCounter++;
            LightningChartHelper.CreateBand(_chart, marker, _yAxis, _allChannels);
            _chart.EndUpdate();
        });

        marker.Min = xMin;
        marker.Max = xMax;
        if (marker.MarkerType == MarkerType.Event) marker.Max = xMin;
        // Subscribers hear about the marker before its band appears on the chart.
        AddNewAnnotation?.Invoke(this, marker);
    }

    /// <summary>
    /// X axis values of the last left press and release; the erase gesture compares them to tell a
    /// right-to-left drag.
    /// </summary>
    private double? _lastMouseLeftButtonDownXPosition;
    private double? _lastMouseLeftButtonUpXPosition;
    /// <summary>
    /// Same value as the press position, but cleared on release; _moveAnnotation uses it to know a
    /// drag is in progress.
    /// </summary>
    private double? _lastMouseLeftButtonDownXPositionAnnotation;

    /// <summary>
    /// Erases the range from the selected marker's bands. A band fully inside the range is removed.
    /// For interval markers, a band covering the whole range is split (2 to 10 erased over 4 to 6
    /// becomes 2 to 4 and 6 to 10), and a band crossing one end is trimmed. Each removed band
    /// raises RemoveAnnotation.
    /// </summary>
    private void _removeAnnotationInGivenRange(double min, double max)
    {
        // Press and release are cleared first, so the next gesture is not read as another
        // right-to-left drag.
        _lastMouseLeftButtonDownXPosition = null;

        _lastMouseLeftButtonUpXPosition = null;

        if (_selectedMarker == null) return;
        _chart.Dispatcher.InvokeAsync(() =>
        {
            var removedBands = new List<Band>();
            _chart.ViewXY.Bands.Where(band => band.Tag.ToString() != _analyzeTag).ToList()
                .ForEach(band =>
                {
                    // Only bands belonging to the selected marker are touched.
                    if (!band.Tag.Equals(_selectedMarker.Id)) return;

                    if (band.ValueBegin > min && band.ValueEnd < max)
                    {
                        removedBands.Add(band);
                        band.Visible = false;
                        return;
                    }

                    if (_selectedMarker.MarkerType == MarkerType.Interval)
                    {
                        if (band.ValueBegin < min && band.ValueEnd > max)
                        {
                            _addIntervalAnnotation(band.ValueBegin, min, _selectedMarker, false, true);

                            _addIntervalAnnotation(max, band.ValueEnd, _selectedMarker, false, true);

                            band.Visible = false;
                        }
                        else if (band.ValueEnd < max && band.ValueBegin < min && band.ValueEnd > min)
                        {
                            // The band crosses the start of the range, so only its part before min
                            // is kept.
                            _addIntervalAnnotation(band.ValueBegin, min, _selectedMarker, false, true);
                            band.Visible = false;
                        }
                        else if (band.ValueBegin > min && band.ValueEnd > max && band.ValueBegin < max)
                        {
                            // The band crosses the end of the range, so only its part after max is
                            // kept.
                            _addIntervalAnnotation(max, band.ValueEnd, _selectedMarker, false, true);
                            band.Visible = false;
                        }
                        else if (band.ValueBegin > min && band.ValueEnd < max)
                        {
                            _addIntervalAnnotation(min, max, _selectedMarker, false, true);
                            band.Visible = false;
                        }

                        // Hidden bands are collected here and removed after the loop, because the
                        // band collection is being enumerated.
                        if (!band.Visible) removedBands.Add(band);
                    }
                });
            removedBands.ForEach(x =>
            {
                _chart.ViewXY.Bands.Remove(x);
                RemoveAnnotation?.Invoke(this,
                    new MarkerModel(_model.SamplingFrequency)
                    {
                        MarkerType = _selectedMarker.MarkerType, Min = x.ValueBegin, Max = x.ValueEnd,
                        Name = _selectedMarker.Name
                    });
            });
        });
    }

    /// <summary>
    /// Keeps the drag label up to date. While a series is selected, it also converts the vertical
    /// move into axis units. Example: height 500 leaves 470 px after the 6% bottom strip; with an
    /// axis of −1 to 9 the span is 10, so 47 px per unit, and moving up 47 px gives +1.
    /// </summary>
    private void ChartOnMouseMove(object sender, MouseEventArgs e)
    {
        var pos = e.GetPosition(_chart);
        _moveAnnotation(pos.X, pos.Y);


        if (_selectedDataSeries == null) return;
        var chartHeight = ((Canvas)_chart.Content).ActualHeight;
        const double bottomY = 0.06;
        // Axis span is Maximum plus |Minimum|, so the conversion assumes the axis runs from a
        // non-positive minimum to a positive maximum.
        var draggedValue = (_lastY - pos.Y) / ((chartHeight - chartHeight * bottomY) /
                                               (_yAxis.Maximum + Math.Abs(_yAxis.Minimum)));
        _lastY = pos.Y;

        // Only a real move is reported; the subscriber decides whether the series is shifted.
        if (draggedValue != 0 && _selectedDataSeries != null) DragUpdatedEvent?.Invoke(sender, draggedValue);
    }

    /// <summary>
    /// Records the release point and ends the drag label. In MarkerSelection mode, a click without
    /// horizontal movement adds an event marker there. Releasing a dragged series reverses its
    /// whole drag.
    /// </summary>
    private void ChartOnMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
    {
        // Press and release count as the same click when their X values differ by less than 1e-6.
        bool upDownSame()
        {
            if (!_lastMouseLeftButtonDownXPosition.HasValue) return false;
            if (!_lastMouseLeftButtonUpXPosition.HasValue) return false;

            return Math.Abs(_lastMouseLeftButtonDownXPosition.Value - _lastMouseLeftButtonUpXPosition.Value) < 1e-6;
        }

        var pos = e.GetPosition(_chart);
        _chart.ViewXY.XAxes[0].CoordToValue((int)pos.X, out var xValue, false, true);
        _lastMouseLeftButtonUpXPosition = xValue;
        _lastMouseLeftButtonDownXPositionAnnotation = null;
        _removeSelectionAnnotation();
        if (_seriesChartMode == SeriesChartMode.MarkerSelection && upDownSame())
            _addEventAnnotation(xValue, _selectedMarker);

        // Passing the accumulated total makes ResetDraggedSeries shift the series back by the same
        // amount.
        if (_selectedDataSeries != null) ResetDraggedSeries(_sumOfDraggedValue, true);
    }

    /// <summary>
    /// Records the press position for the drag label, the click test and the erase test, and clears
    /// the release so a new gesture starts.
    /// </summary>
    private void ChartOnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
        var pos = e.GetPosition(_chart);
        _chart.ViewXY.XAxes[0].CoordToValue((int)pos.X, out var xValue, false, true);
        _lastMouseLeftButtonDownXPosition = xValue;
        _lastMouseLeftButtonDownXPositionAnnotation = xValue;
        _lastMouseLeftButtonUpXPosition = null;
    }

    private double _lastY;
    private double _sumOfDraggedValue;


    private void LsOnMouseUp(object sender, MouseEventArgs e)
    {
    }

    /// <summary>
    ///     Cizgiye tikladiktan sonra cursor surukleyip cizginin degerlerini degistiriyor.
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void LsOnMouseDown(object sender, MouseEventArgs e)
    {
        if (_seriesChartMode != SeriesChartMode.Free) return;
        var selectedDataSeries = (SampleDataSeries)sender;
        _selectedDataSeries?.RemoveHighlight();

        SelectedDataSeriesEvent?.Invoke(sender, null);

        // Clicking the series that is already selected deselects it.
        if (selectedDataSeries == _selectedDataSeries)
        {
            _selectedDataSeries = null;
            return;
        }

        var pos = e.GetPosition(_chart);
        _lastY = pos.Y;
        // Subscribers first receive null, then the newly picked series.
        SelectedDataSeriesEvent?.Invoke(sender, selectedDataSeries);

        _selectedDataSeries = selectedDataSeries;
    }

    /// <summary>
    /// Shifts the series by minus the total drag, which brings it back to where it started and
    /// returns the running sum to zero: a total of +1.5 is undone by −1.5. It then restores the
    /// highlight, drops the selection and raises DragStoppedEvent.
    /// </summary>
    public void ResetDraggedSeries(double sumOfDraggedValue, bool cancel = false)
    {
        if (_selectedDataSeries == null) return;
        if (_seriesChartMode != SeriesChartMode.Free) return;

        DragSelectedSeries(sumOfDraggedValue * -1, true);
        _selectedDataSeries.Highlight = Highlight.Color;
        _selectedDataSeries = null;
        DragStoppedEvent?.Invoke(null, EventArgs.Empty);
    }

    /// <summary>
    /// Adds val to every sample of the selected series in place and keeps a running total, so
    /// ResetDraggedSeries can undo the whole drag.
    /// </summary>
    public void DragSelectedSeries(double val, bool cancel = false)
    {
        if (_selectedDataSeries == null) return;
        // The highlight is removed before the mode check, so in non-Free modes the series loses it
        // even though nothing moves.
        _selectedDataSeries.Highlight = Highlight.None;
        if (_seriesChartMode != SeriesChartMode.Free) return;
        _sumOfDraggedValue += val;
        for (var i = 0; i < _selectedDataSeries.SamplesDouble.Length; i++)
            _selectedDataSeries.SamplesDouble[i] += val;

        if (cancel) _selectedDataSeries.RemoveHighlight();

        _selectedDataSeries.InvalidateData();
    }

    /// <summary>
    /// Resets scroll position and range to 0 to XLen, then empties every series. It does nothing
    /// until some data has been loaded.
    /// </summary>
    private void _clearChannelData()
    {
        if (LastLoadedData == null || LastLoadedData.Length == 0) return;
        _chart.ViewXY.XAxes[0].ScrollPosition = 0;
        _chart.ViewXY.XAxes[0].SetRange(0, _model.XLen);
        foreach (var series in _chart.ViewXY.SampleDataSeries)
        {
            series.Clear();
            series.FirstSampleTimeStamp = 0;
            series.InvalidateData();
        }
    }

    /// <summary>
    /// Hours, minutes, seconds and milliseconds; milliseconds use at least two digits, so 10.5 s
    /// becomes 00:00:10:500 and 12 s becomes 00:00:12:00.
    /// </summary>
    private string _secondsToElapsedFormat(double second)
    {
        var t = TimeSpan.FromSeconds(second);
        return $"{t.Hours:D2}:{t.Minutes:D2}:{t.Seconds:D2}:{t.Milliseconds:D2}";
    }

    /// <summary>
    /// Also called with null arguments when the mode leaves Free. Subscribers receive a 0 to 0
    /// range, meaning no selection.
    /// </summary>
    private void RemoveAnalyzingSelectionBandHandler(object sender, MouseEventArgs e)
    {
        _removeAnalyzingBand();
        SelectionEvent?.Invoke(sender,
            new RangeChangeInfo
            {
                NewMin = 0,
                NewMax = 0
            });
    }

    /// <summary>
    ///     Grafik uzerinde analiz icin secim yapilan surekli olarak annotation alani gozukuyor ve bu alana tiklayinca
    ///     analiz alanini temizliyor sinyalin x boyutundaki hareketlerin hepsi ResizedAnalyzingSelectionBandHandler tarafından
    ///     algilaniyor
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void _analyzeSelectionMode(object sender, BeforeZoomingXYEventArgs e)
    {
        // Runs only in Free mode. It replaces any earlier analysis band with one spanning the zoom
        // range and wires the debounced resize and drag reports and the double-click removal.
        if (_seriesChartMode != SeriesChartMode.Free) return;
        _removeAnalyzingBand();
        _chart?.Dispatcher.InvokeAsync(() =>
        {
            var viewXy = _chart.ViewXY;
            // The zoom event args are captured by the lambda, and the band is built from their
            // first X range when the dispatcher runs.
            _selectionBandX = new ChartBand(viewXy, viewXy.XAxes[0], _yAxis, e.XRanges[0].NewMin, e.XRanges[0].NewMax);
            _selectionBandX.Tag = _analyzeTag;
            _selectionBandX.AllowResizeByUser = true;
            _selectionBandX.ResizedByUser += ResizedAnalyzingSelectionBandHandler;
            _selectionBandX.MouseDoubleClick += RemoveAnalyzingSelectionBandHandler;
            _selectionBandX.DraggedByUser += SelectionBandXOnDraggedByUser;
            viewXy.Bands.Add(_selectionBandX);
        });
        // Subscribers receive the range at once, before the band is on the chart.
        SelectionEvent?.Invoke(sender, e.XRanges[0]);
    }

    /// <summary>
    /// Each resize step restarts the 250 ms wait.
    /// </summary>
    private void ResizedAnalyzingSelectionBandHandler(object sender, BandResizedByUserEventArgs e)
    {
        timerSelectionChanging.Stop();
        timerSelectionChanging.Start();
    }

    /// <summary>
    /// Fires once after the band has settled and reports its final range.
    /// </summary>
    private void TimerSelectionChangingOnTick(object sender, EventArgs e)
    {
        SelectionEvent?.Invoke(sender,
            new RangeChangeInfo
            {
                NewMin = _selectionBandX.ValueBegin,
                NewMax = _selectionBandX.ValueEnd
            });
        timerSelectionChanging.Stop();
    }

    private void SelectionBandXOnDraggedByUser(object sender, EventArgs e)
    {
        timerSelectionChanging.Stop();
        timerSelectionChanging.Start();
    }

    /// <summary>
    /// Removal is dispatched only when an analysis band is present.
    /// </summary>
    private void _removeAnalyzingBand()
    {
        if (_chart == null) return;

        if (_chart.ViewXY.Bands.Any(x => (string)x.Tag == _analyzeTag))
            _chart.Dispatcher.InvokeAsync(() => { _chart.ViewXY.Bands.RemoveAll(x => (string)x.Tag == _analyzeTag); });
    }

    /// <summary>
    /// Stores the new X range in the model, so later rebuilds keep the zoom, and forwards the
    /// event.
    /// </summary>
    private void ZoomedEventHandler(object sender, ZoomedXYEventArgs e)
    {
        if (!e.XRanges.Any()) return;
        UpdateXAxisLength(e.XRanges[0].CurrentMin, e.XRanges[0].CurrentMax);
        ZoomChangedEvent?.Invoke(sender, e);
    }

    /// <summary>
    /// Cancels every built-in zoom and reads the gesture itself. A left drag in review mode with
    /// Selection on either erases the selected marker's range (when pressed right of the release
    /// point), creates an analysis band in Free mode, or adds a merged interval band in
    /// MarkerIntervalSelection. A wheel step changes the division instead.
    /// </summary>
    private void ViewXYOnBeforeZooming(object sender, BeforeZoomingXYEventArgs e)
    {
        e.Cancel = true;
        // Invoke blocks until the handling finishes on the chart's thread.
        _chart?.Dispatcher.Invoke(() =>
        {
            if (e.XRanges.Any() && !_model.IsRecordingMode && _model.Selection && !e.ByWheel)
            {
                // A nullable comparison is false when either side is null, so a missing release
                // position never counts as right-to-left.
                if (_lastMouseLeftButtonDownXPosition > _lastMouseLeftButtonUpXPosition)
                    _removeAnnotationInGivenRange(e.XRanges[0].NewMin, e.XRanges[0].NewMax);
                else if (_seriesChartMode == SeriesChartMode.Free)
                    _analyzeSelectionMode(sender, e);
                else if (_seriesChartMode == SeriesChartMode.MarkerIntervalSelection)
                    _addIntervalAnnotation(e.XRanges[0].NewMin, e.XRanges[0].NewMax, _selectedMarker, true, true);
            }
            else if (e.XRanges.Any() && e.ByWheel)
            {
                if (!_model.IsEnabledDivision) return;
                _model.OldDivision = _model.Division;
                // ±5% of the current division: with 20, a wheel step up gives 21 and a step down
                // gives 19, then clamped to MaxDivision and MinDivision.
                var y = _mouseWheelDelta > 0 ? _model.Division + (_model.Division * .05) :
                    _model.Division - (_model.Division * .05);

                if (_model.MaxDivision <= y) y = _model.MaxDivision;

                if (_model.MinDivision >= y) y = _model.MinDivision;

                // Only the model and UpdatedDivision subscribers get the new value; the series are
                // not rescaled here.
                _model.Division = y;
                UpdatedDivision?.Invoke(this, y);
            }
        });
    }

    /// <summary>
    ///     Eger interval veya event secilmis ise doga analizi ile ilgili secenekleri devre disi birakir
    /// </summary>
    private void _updateSeriesChartSelectionMode(bool showOnlySelectedMarker)
    {
        // No marker, or a deselected one, gives Free; an interval marker gives
        // MarkerIntervalSelection; an event marker gives MarkerSelection.
        var seriesChartMode = SeriesChartMode.Free;

        if (_selectedMarker != null && !_selectedMarker.IsSelected)
        {
            seriesChartMode = SeriesChartMode.Free;
        }
        else if (_selectedMarker != null && _selectedMarker.MarkerType == MarkerType.Interval)
        {
            seriesChartMode = SeriesChartMode.MarkerIntervalSelection;
        }
        else if (_selectedMarker != null && _selectedMarker.MarkerType == MarkerType.Event)
        {
            seriesChartMode = SeriesChartMode.MarkerSelection;
        }

        // The show-only flag overrides whatever the marker implied.
        if (showOnlySelectedMarker) seriesChartMode = SeriesChartMode.ShowOnlySelectedMarkers;

        if (_seriesChartMode != seriesChartMode) _seriesChartMode = seriesChartMode;

        // Leaving Free removes the analysis band and reports an empty selection.
        if (seriesChartMode != SeriesChartMode.Free) RemoveAnalyzingSelectionBandHandler(null, null);
    }

    #endregion

    #region ModelActions

    /// <summary>
    /// Restores the model from the constructor snapshot but keeps the current sampling frequency,
    /// XMax and trace thickness. It then removes analysis and marker bands, and optionally rebuilds
    /// the chart and clears its samples.
    /// </summary>
    public async void SetDefaultsAndReset(bool initChart = false, bool clearData = false)
    {
        var samplingRate = _model.SamplingFrequency;
        var maxX = _model.XMax;
        // The restored model's Init comes from the snapshot, so whether InitChart rebuilds depends
        // on what that snapshot held.
        var defaultModel = JsonConvert.DeserializeObject<SeriesChartControlModel>(_defaultModel);
        if (defaultModel != null)
        {
            defaultModel.TraceThickness = TraceThickness;
            _model = defaultModel;
            _model.XMax = maxX;
            _model.SamplingFrequency = samplingRate;
        }

        _removeAnalyzingBand();
        _removeAnnotations();
        // Both awaits finish before the method continues, but being async void, its caller cannot
        // wait for them.
        if (initChart) await InitChart();
        if (clearData && _chart != null) await _chart.Dispatcher.InvokeAsync(_clearChannelData);
    }

    public void UpdateMetaData(double dataRate, object metaData = null)
    {
        // Init is cleared even when the rate is unchanged, so the next InitChart rebuilds.
        _model.Init = false;
        // The rate is truncated: 250.7 becomes 250.
        var value = (int)dataRate;
        if (_model.SamplingFrequency == value) return;
        _model.SamplingFrequency = value;
        if (_chart != null)
            _chart.Dispatcher.InvokeAsync(() =>
            {
                _chart.BeginUpdate();
                foreach (var series in _chart.ViewXY.SampleDataSeries)
                    series.SamplingFrequency = _model.SamplingFrequency;
                _chart.EndUpdate();
            });
    }

    /// <summary>
    ///     Her seferinde UI yi gunceller (eksensayi, cizgi dinamigi ve gelen x, y degerlerine gore cizim yapar)
    /// </summary>
    /// <param name="data"> [ chanel 1 cizgi degerleri, channel 2 cizgi degrilers] seklinde Y eksenindeki degerler</param>
    public async Task FeedData(double[,] data)
    {
        // Stored before any check, so data that arrives before the control is loaded can be
        // replayed by _onLoadedCommandHandler.
        LastLoadedData = data;
        if (_control == null || Application.Current == null || data == null) return;
        if (data.Length == 0) return;

        // Live recording: data is just appended; we never rebuild the visual tree nor re-init the chart per chunk.
        if (_model.IsRecordingMode)
        {
            // Recording mode only appends: no rebuild, no clearing, and the draw is throttled.
            EnqueueLiveData(data);
            return;
        }

        if (!_model.IsRecordingMode)
        {
            _model.Init = false;
            await InitChart();
        }

        if (_chart == null) return;

        // Send priority puts this ahead of other queued dispatcher work, and awaiting it means
        // DataLoaded is set when FeedData completes.
        await _chart.Dispatcher.InvokeAsync(() =>
        {
            if (_isDisposed || _chart == null) return;

            int axisLength, channelLength;
            try
            {
                axisLength = data.GetLength(0);
                channelLength = data.GetLength(1);
            }
            catch
            {
                return;
            }

            _chart.BeginUpdate();
            var inputChannelCount = Channels.Count;

            for (var index = 0; index < _chart.ViewXY.SampleDataSeries.Count; index++)
            {
                var sampleDataSeries = _chart.ViewXY.SampleDataSeries[index];
                // Series beyond the data rows or the channel list are skipped, so clean series are
                // left untouched by this overload.
                if (axisLength <= index || inputChannelCount <= index) continue;

                if (!_model.IsRecordingMode)
                    sampleDataSeries.Clear();
                var channelInfo = Channels[index];
                var samples = new double[channelLength];
                for (var stepIndex = 0; stepIndex < channelLength; stepIndex++)
                    samples[stepIndex] = SeriesChartHelper.CalculatePlotValue(
                        data[index, stepIndex], channelInfo, _maxChannelIndex);
                sampleDataSeries.AddSamples(samples, false);
            }

            _chart.EndUpdate();

            DataLoaded = true;
        }, DispatcherPriority.Send);

        // In review mode subscribers receive the rebuilt chart after every feed.
        if (!_model.IsRecordingMode) ChartCreatedEvent?.Invoke(this, _chart);
    }

    /// <summary>
    /// Same flow as the single-array overload, without the live path. Original rows fill the first
    /// Channels.Count series; clean rows fill the series from _cleanDataStartIndex on. With 3
    /// channels, series 4 takes clean row 1.
    /// </summary>
    public async Task FeedData(double[,] data, double[,] cleanData)
    {
        LastLoadedData = data;
        LastLoadedCleanData = cleanData;
        // Both arrays are stored first, so the loaded handler can replay them later.
        if (_control == null || Application.Current == null || data == null) return;
        if (data.Length == 0) return;


        if (!_model.IsRecordingMode)
        {
            _model.Init = false;
            await InitChart();
        }

        if (_chart == null) return;

        await _chart.Dispatcher.InvokeAsync(() =>
        {
            if (_isDisposed || _chart == null) return;

            int channelLength, cleanAxisLength, cleanChannelLength;
            try
            {
                data.GetLength(0);
                channelLength = data.GetLength(1);
            }
            catch
            {
                return;
            }

            _chart.BeginUpdate();
            var inputChannelCount = Channels.Count;
            var sampleDataSeriesLength = _chart.ViewXY.SampleDataSeries.Count;

            // The loop stops at the first channel without a data row.
            for (var index = 0; index < inputChannelCount; index++)
            {
                if (data.GetLength(0) <= index) break;
                var sampleDataSeries = _chart.ViewXY.SampleDataSeries[index];
                if (!_model.IsRecordingMode)
                    sampleDataSeries.Clear();
                var channelInfo = Channels[index];
                var samples = new double[channelLength];
                for (var stepIndex = 0; stepIndex < channelLength; stepIndex++)
                    samples[stepIndex] = SeriesChartHelper.CalculatePlotValue(
                        data[index, stepIndex], channelInfo, _maxChannelIndex);
                sampleDataSeries.AddSamples(samples, false);
            }

            if (_model.InitCleanChannels)
            {
                try
                {
                    // A null clean array throws here and leaves only the original traces drawn.
                    cleanAxisLength = cleanData.GetLength(0);
                    cleanChannelLength = cleanData.GetLength(1);
                }
                catch
                {
                    // Without usable clean data the update is closed with only the original data.
                    _chart.EndUpdate();
                    DataLoaded = true;
                    return;
                }

                for (var index = _cleanDataStartIndex; index < sampleDataSeriesLength; index++)
                {
                    var sampleDataSeries = _chart.ViewXY.SampleDataSeries[index];

                    // Each clean series is cleared before the bounds check, so the first one
                    // without a matching clean row is left empty.
                    if (!_model.IsRecordingMode)
                        sampleDataSeries.Clear();

                    if (cleanAxisLength <= index - _cleanDataStartIndex ||
                        inputChannelCount <= index - _cleanDataStartIndex)
                        break;

                    // Equals index minus _cleanDataStartIndex while clean series begin at
                    // Channels.Count, as InitChannels arranges.
                    var dataIndex = index - inputChannelCount;
                    var channelInfo = Channels[dataIndex];
                    var cleanSamples = new double[cleanChannelLength];
                    for (var stepIndex = 0; stepIndex < cleanChannelLength; stepIndex++)
                        cleanSamples[stepIndex] = SeriesChartHelper.CalculatePlotValue(
                            cleanData[dataIndex, stepIndex], channelInfo, _maxChannelIndex);
                    sampleDataSeries.AddSamples(cleanSamples, false);
                }
            }

            _chart.EndUpdate();

            DataLoaded = true;
        }, DispatcherPriority.Send);

        if (!_model.IsRecordingMode) ChartCreatedEvent?.Invoke(this, _chart);
    }

    /// <summary>
    /// Set by each completed draw and cleared by ResetReport.
    /// </summary>
    public bool DataLoaded { get; set; }

    /// <summary>
    /// Set by SaveImage after a capture and cleared by ResetReport.
    /// </summary>
    public bool IsSavedImage { get; set; }

    /// <summary>
    ///     Grafikde aninda band hareketi yapan code <see cref="SeriesChartViewModel._analyzeSelectionMode" />
    /// </summary>
    /// <param name="markers"></param>
    public void FeedBoundaryAnnotation(IList<MarkerModel> markers)
    {
        // A null list becomes empty. Existing marker bands are removed, then one band is created
        // per marker. Both steps are posted to the same dispatcher at normal priority, so the
        // removal runs first.
        _annotations = markers ?? new List<MarkerModel>();
        _removeAnnotations();
        if (_control == null || Application.Current == null || _annotations.Count == 0) return;
        _chart?.Dispatcher.InvokeAsync(() =>
        {
            _chart.BeginUpdate();
            _model.EventCounter++;
            LightningChartHelper.CreateBands(_chart, _annotations, _yAxis, _allChannels);
            _chart.EndUpdate();
        });
    }

    public void FeedAnnotation(IList<MarkerModel> markers)
    {
        // Same steps as FeedBoundaryAnnotation: the stored list is replaced and every marker band
        // is rebuilt from it.
        _annotations = markers ?? new List<MarkerModel>();
        _removeAnnotations();
        if (_control == null || Application.Current == null || _annotations.Count == 0) return;
        _chart?.Dispatcher.InvokeAsync(() =>
        {
            _chart.BeginUpdate();
            _model.EventCounter++;
            LightningChartHelper.CreateBands(_chart, _annotations, _yAxis, _allChannels);
            _chart.EndUpdate();
        });
    }

    /// <summary>
    ///     bu fonksiyonu cagirinca asagidaki yontemle grafik sanki yeniden yuklenmis gibi yanit veriyor
    /// </summary>
    public async void RefreshChart()
    {
        // Fire-and-forget wrapper around RefreshChartAsync.
        await RefreshChartAsync();
    }

    /// <summary>
    ///     Async variant — awaitable. Behaviour identical to <see cref="RefreshChart" /> except the
    ///     caller knows precisely when the chart has finished rebuilding.
    /// </summary>
    public async System.Threading.Tasks.Task RefreshChartAsync()
    {
        // Forces a full rebuild. The series are recreated without samples, so data has to be fed
        // again to appear.
        _model.Init = false;
        await InitChart();
    }

    /// <summary>
    /// Stored in the model, so rebuilt series use it too; existing series are updated on the
    /// chart's dispatcher.
    /// </summary>
    public void SetChannelThickness(int val)
    {
        TraceThickness = val;
        _chart?.Dispatcher?.InvokeAsync(() =>
        {
            foreach (var series in _chart.ViewXY.SampleDataSeries)
                series.LineStyle.Width = val;
        });
    }

    /// <summary>
    /// Compares the lists by position, using name and colour code. An empty list is always ignored,
    /// and an unchanged list is ignored unless force is set. Renaming or recolouring any channel
    /// replaces the list.
    /// </summary>
    public void SetChannels(List<ChannelInfo> newChannels, bool force = false)
    {
        var same = true;
        if (newChannels.Count == Channels.Count)
            foreach (var newChannel in newChannels)
            {
                var index = newChannels.IndexOf(newChannel);
                var oldChannel = Channels[index];
                same = oldChannel.Name == newChannel.Name && oldChannel.ColorCode == newChannel.ColorCode;
                if (!same) break;
            }
        else
            same = false;

        // Only the tick labels and style change here; the series follow the new list at the next
        // rebuild.
        if (newChannels.Count == 0 || (!force && same)) return;
        Channels = newChannels;

        _chart?.Dispatcher.InvokeAsync(() =>
        {
            _chart.BeginUpdate();
            _yAxis?.InitCustomTicksWithName(newChannels);
            // UpdateStyle posts its own dispatcher operation, so styling runs after this update
            // block closes.
            UpdateStyle(_chartStyle);
            _chart.EndUpdate();
        });
    }

    #endregion

    #region Private Methods

    /// <summary>
    /// On the first load it binds the control, builds the chart, replays data and annotations that
    /// arrived earlier, applies the style and fits the Y axis. Later loads find _control set and
    /// only raise OnLoadEvent.
    /// </summary>
    private async void _onLoadedCommandHandler(SeriesChartControl control)
    {
        //control NULL olmayanlar daha once cizilmis olan seriesControl ler o yuzden bu bloga girmez
        if (_control == null)
        {
            _control = control;

            // Not awaited, so OnLoadEvent below can fire before the chart is built;
            // OnChartLoadEvent marks the end of the build.
            Application.Current.Dispatcher.InvokeAsync(async () =>
            {
                CreateChart();

                // Initial chart needs the data + annotations that arrived before the widget mounted.
                // In recording mode the live path takes over entirely.
                if (!_model.IsRecordingMode)
                {
                    // Recording mode skips the replay; live chunks start once the chart exists.
                    await FeedData(LastLoadedData, LastLoadedCleanData);
                    FeedAnnotation(_annotations);
                }

                UpdateStyle(_chartStyle);
                _yAxis?.FitY(false, _model.ForceFitOnLoad);
                OnChartLoadEvent?.Invoke(null, EventArgs.Empty);
            });
        }

        OnLoadEvent?.Invoke(null, EventArgs.Empty);
    }

    private void LegendCheckBoxStateChangedHandler(object sender, CheckBoxStateChangedEventArgs e)
    {
        var series = e.Series as SampleDataSeries;
        if (series == null) return;

        // Keyed by the series tag, so a clean series writes its own "Clean-" entry, separate from
        // the plain names InitChannels adds.
        ChannelVisibilities[series.Tag.ToString()] = e.IsChecked;

        // Any tag containing "HR" updates the remembered HR visibility applied on rebuild.
        if (series.Tag.ToString().Contains("HR")) _hrVisible = e.IsChecked;

        ChannelVisibilitiesChangedEvent?.Invoke(this, new ChannelVisibilityEventArgs
        {
            ChannelName = series.Tag.ToString(), Visible = e.IsChecked
        });
    }

    public int GetXLen()
    {
        return _model.XLen;
    }

    /// <summary>
    /// Sets the disposed flag first, so queued live draws and feed callbacks return early. It then
    /// drains the chunk queue, stops and unhooks the timer, and passes the chart to
    /// LightningChartHelper.DisposeWhenIdle.
    /// </summary>
    public override void Dispose()
    {
        _isDisposed = true;
        // Drain pending live chunks so nothing references them after dispose.
        while (_liveChunks.TryDequeue(out _)) { }
        if (timerSelectionChanging != null)
        {
            timerSelectionChanging.Tick -= TimerSelectionChangingOnTick;
            timerSelectionChanging.Stop();
            timerSelectionChanging = null;
        }

        LightningChartHelper.DisposeWhenIdle(_chart, null);
        _control = null;
    }

    /// <summary>
    /// True only when the chart has at least one series and every series, clean ones included,
    /// holds samples.
    /// </summary>
    public bool IsAllLoaded()
    {
        if (_chart == null) return false;
        if (_chart.ViewXY.SampleDataSeries.Any())
            return _chart.ViewXY.SampleDataSeries.All(x => x.SamplesDouble.Length != 0);

        return false;
    }

    /// <summary>
    /// Reads and changes the chart directly, so it must run on the chart's thread. It switches to
    /// capture colours, waits for rendering, captures and saves the image, then restores the
    /// previous ColorTheme.
    /// </summary>
    public void SaveImage(string fileName)
    {
        // pass chart data and take image screenshot
        var originalTheme = _chart.ColorTheme;
        _chart.BeginUpdate();
        LightningChartHelper.SetSaveImageColors(_chart);
        _chart.EndUpdate();

        // wait for the chart to render before capturing
        LightningChartHelper.TriggerAndWaitForRendering(_chart);

        // Captured only after the render wait, so the image shows the capture colours.
        var bitmapByte = LightningChartHelper.NFChartCaptureToByteArray(_chart);
        if (bitmapByte == null) throw new Exception("Chart screenshot failed");

        bitmapByte.Save(fileName);

        // The original theme is restored in its own update block, after the file is written.
        _chart.BeginUpdate();
        _chart.ColorTheme = originalTheme;
        _chart.EndUpdate();

        // chart generation of EEG raw trace chart has been done
        IsSavedImage = true;
    }

    /// <summary>
    /// Clears both report flags, shows the legend again and reapplies the stored style.
    /// </summary>
    public void ResetReport()
    {
        IsSavedImage = false;
        DataLoaded = false;
        _chart?.Dispatcher.InvokeAsync(() => { _chart.ViewXY.LegendBoxes[0].Visible = true; });
        if (_chart != null && _chartStyle != null) UpdateStyle(_chartStyle);
    }

    /// <summary>
    /// If any series is hidden, every series is shown; otherwise every series is hidden. The
    /// entries are keyed by series title.
    /// </summary>
    public void SelectDeselectAllChannels()
    {
        var checkedValue = false;

        if (_chart.ViewXY.SampleDataSeries.Any(sds => sds.Visible == false))
            checkedValue = true;

        foreach (var sds in _chart.ViewXY.SampleDataSeries)
            if (ChannelVisibilities.ContainsKey(sds.Title.Text))
                ChannelVisibilities[sds.Title.Text] = checkedValue;
            else
                ChannelVisibilities.Add(sds.Title.Text, checkedValue);

        ChannelVisibilitiesChangedEvent?.Invoke(this,
            new ChannelVisibilityEventArgs
            {
                Visible = checkedValue,
                ChannelVisibilities = ChannelVisibilities
            });

        // A null argument makes SetChannelVisibilities apply the whole dictionary to the chart.
        SetChannelVisibilities(null);
    }

    /// <summary>
    /// Takes three forms: null applies the stored dictionary, a non-empty dictionary replaces it
    /// and is applied, and a single channel name changes only that channel.
    /// </summary>
    public void SetChannelVisibilities(ChannelVisibilityEventArgs channelVisibilityEventArgs)
    {
        if (channelVisibilityEventArgs == null)
        {
            _setChannelVisibilities();
            return;
        }

        //data visibility ile gelirse
        if (channelVisibilityEventArgs.ChannelVisibilities != null &&
            channelVisibilityEventArgs.ChannelVisibilities.Count > 0)
        {
            ChannelVisibilities = channelVisibilityEventArgs.ChannelVisibilities;
            _setChannelVisibilities();
            return;
        }

        //single channel ile gelirse
        if (string.IsNullOrEmpty(channelVisibilityEventArgs.ChannelName)) return;
        // An empty channel name is ignored.
        _setChannelVisibility(channelVisibilityEventArgs.ChannelName, channelVisibilityEventArgs.Visible);
    }

    /// <summary>
    /// Shows only series before _cleanDataStartIndex when isVisible is true and hides the rest.
    /// With 4 channels plus clean copies, series 0 to 3 show and 4 to 7 hide; false hides
    /// everything.
    /// </summary>
    public void SetOriginalChannelsVisible(bool isVisible)
    {
        _chart?.Dispatcher.InvokeAsync(() =>
        {
            _chart.BeginUpdate();
            var numberOfSeries = _chart.ViewXY.SampleDataSeries.Count;
            for (var i = 0; i < numberOfSeries; i++)
                _chart.ViewXY.SampleDataSeries[i].Visible = i < _cleanDataStartIndex && isVisible;
            _chart.EndUpdate();
        });
    }

    /// <summary>
    /// Mirror of SetOriginalChannelsVisible: only series from _cleanDataStartIndex on can be shown.
    /// </summary>
    public void SetCleanChannelsVisible(bool isVisible)
    {
        _chart?.Dispatcher.InvokeAsync(() =>
        {
            _chart.BeginUpdate();
            var numberOfSeries = _chart.ViewXY.SampleDataSeries.Count;
            for (var i = 0; i < numberOfSeries; i++)
                _chart.ViewXY.SampleDataSeries[i].Visible = i >= _cleanDataStartIndex && isVisible;
            _chart.EndUpdate();
        });
    }

    /// <summary>
    /// Applies one visibility to every series, original and clean.
    /// </summary>
    public void SetOriginalAndCleanChannelsVisible(bool isVisible)
    {
        _chart?.Dispatcher.InvokeAsync(() =>
        {
            _chart.BeginUpdate();
            var numberOfSeries = _chart.ViewXY.SampleDataSeries.Count;
            for (var i = 0; i < numberOfSeries; i++) _chart.ViewXY.SampleDataSeries[i].Visible = isVisible;
            _chart.EndUpdate();
        });
    }

    /// <summary>
    /// Unknown names are ignored. Only the first series with that title changes, so a clean copy
    /// with the same title keeps its state.
    /// </summary>
    private void _setChannelVisibility(string channelName, bool visible)
    {
        if (!ChannelVisibilities.ContainsKey(channelName)) return;
        ChannelVisibilities[channelName] = visible;
        if (_chart == null) return;
        if (_chart.ViewXY == null) return;
        if (_chart.ViewXY.SampleDataSeries == null) return;
        var series = _chart.ViewXY.SampleDataSeries
            .Where(sds => sds.Title.Text == channelName).FirstOrDefault();
        if (series == null) return;
        series.Visible = visible;
    }

    private void _setChannelVisibilities()
    {
        if (_chart == null) return;
        if (_chart.ViewXY == null) return;
        if (_chart.ViewXY.SampleDataSeries == null) return;
        // Series without an entry keep their current visibility; an exact "HR" title also updates
        // the remembered HR flag.
        foreach (var series in _chart.ViewXY.SampleDataSeries)
            if (ChannelVisibilities.ContainsKey(series.Title.Text))
            {
                series.Visible = ChannelVisibilities[series.Title.Text];
                if (series.Title.Text.Equals("HR")) _hrVisible = ChannelVisibilities[series.Title.Text];
            }
    }

    /// <summary>
    /// Recentres the media band as a 0.02 s strip: position 30 gives 29.99 to 30.01. Without a
    /// media band nothing moves.
    /// </summary>
    public void MoveMediaBand(double position)
    {
        _chart.Dispatcher.InvokeAsync(() =>
        {
            _chart.BeginUpdate();
            var band = _chart.ViewXY.Bands.Where(b => b.Tag.Equals(_mediaTimeBandTag)).FirstOrDefault();

            // Without a media band the update opened by BeginUpdate is closed and nothing moves.
            if (band == null)
            {
                _chart.EndUpdate();
                return;
            }
            band.ValueBegin = position - 0.01;
            band.ValueEnd = position + 0.01;
            _chart.EndUpdate();
        });
    }

    /// <summary>
    /// Stored unrounded in the model, then pushed to every series at Send priority through the
    /// application dispatcher.
    /// </summary>
    public void SetSamplingFrequency(double samplingRate)
    {
        _model.SamplingFrequency = samplingRate;

        if (_chart == null) return;
        Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Send, (ThreadStart)(() =>
        {
            foreach (var ds in _chart.ViewXY.SampleDataSeries)
                ds.SamplingFrequency = samplingRate;
        }));
    }

    /// <summary>
    /// Reads the chart directly, so it must be called on the chart's thread; it checks series 0 up
    /// to _cleanDataStartIndex.
    /// </summary>
    public bool AreAllOriginalChannelsVisible()
    {
        for (var i = 0; i < _cleanDataStartIndex; i++)
            if (!_chart.ViewXY.SampleDataSeries[i].Visible)
                return false;

        return true;
    }

    /// <summary>
    /// Checks the series from _cleanDataStartIndex to the end; with no clean series it returns
    /// true.
    /// </summary>
    public bool AreAllCleanChannelsVisible()
    {
        var length = _chart.ViewXY.SampleDataSeries.Count;
        for (var i = _cleanDataStartIndex; i < length; i++)
            if (!_chart.ViewXY.SampleDataSeries[i].Visible)
                return false;

        return true;
    }

    /// <summary>
    /// True only when every series, original and clean, is visible.
    /// </summary>
    public bool AreAllOriginalAndCleanChannelsVisible()
    {
        var length = _chart.ViewXY.SampleDataSeries.Count;
        for (var i = 0; i < length; i++)
            if (!_chart.ViewXY.SampleDataSeries[i].Visible)
                return false;

        return true;
    }

    /// <summary>
    /// Key-to-name map of all channels; the channel dialog and band creation use it to turn marker
    /// channel keys into names.
    /// </summary>
    public void SetRawChannels(Dictionary<int, string> dictionary)
    {
        _allChannels = dictionary;
    }

    #endregion
}
