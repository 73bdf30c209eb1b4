/*
 * Drives a live EEG chart: it builds a SeriesChartViewModel from the constructor settings,
 * forwards that chart's creation, zoom, division, channel-visibility and marker events, and
 * exposes X-axis length and scroll mode for binding. The view hands its EEGGraphControl in through
 * the loaded command, and keyboard shortcuts, division validation and unload handling are then
 * wired from that control. Letter keys that match a predefined live marker raise
 * PredefinedMarkerShortcutPressed. ShowMarkerConfirmation shows a pending-marker banner that a
 * three-second DispatcherTimer hides again. Dispose detaches the control handlers, stops the timer
 * and disposes the chart view model.
 */
using Arction.Wpf.Charting;
using Arction.Wpf.Charting.Views.ViewXY;
using Zalbezo.Common.ViewModels.Base;
using Nordenix.Arction.Control.Charts.Series.Models;
using Nordenix.Arction.Control.Markers;
using Nordenix.Common.CascadeProcessing;
using System;
using System.Linq;
using System.Windows.Input;
using System.Windows.Threading;

namespace Nordenix.Arction.Control.PolyGraph
{
    public class EEGGraphViewModel : BaseEEGGraphViewModel
    {
        #region private fields

        private EEGGraphControl _control;
        /// <summary>
        /// Runs on the dispatcher thread, so its Tick handler can set bound properties directly;
        /// each ShowMarkerConfirmation call restarts the three-second interval.
        /// </summary>
        private readonly DispatcherTimer _markerConfirmationTimer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(3.0) };
        private string _pendingMarkerConfirmationText;
        private string _pendingMarkerConfirmationColor;
        private bool _isPendingMarkerConfirmationVisible;
        private bool _isPendingMarkerCancelVisible;

        #endregion

        #region public properties

        public ICommand XLenChangedCommand { get; set; }

        /// <summary>
        /// Exposes the scroll mode as an int for binding; the value is the enum's underlying
        /// number, cast directly in both directions.
        /// </summary>
        public int ScrollMode
        {
            get { return (int)_scrollMode; }
            set { _scrollMode = (XAxisScrollMode)value; }
        }

        private XAxisScrollMode _scrollMode { get; set; }

        /// <summary>
        /// True whenever the current length differs from DefaultXLen; the XLen setter raises this
        /// property's change notification, so a bound reset control updates with it.
        /// </summary>
        public bool IsEnableXLenReset
        {
            get { return !(this.XLen == DefaultXLen); }
        }

        /// <summary>
        /// Reads the length from the chart and falls back to DefaultXLen when no chart view model
        /// exists; in that case setting the length is ignored and no change notification is raised.
        /// </summary>
        public int XLen
        {
            get
            {
                return this.ChartViewModel?.GetXLen() ?? DefaultXLen;
            }
            set
            {
                if (this.ChartViewModel == null)
                {
                    return;
                }
                // Passes 0.0 with the new length to the chart; IsEnableXLenReset is notified as
                // well because it is computed from XLen.
                this.ChartViewModel.UpdateXAxisLength(0.0, value);
                OnPropertyChanged("XLen");
                OnPropertyChanged("IsEnableXLenReset");
            }
        }

        public event EventHandler<PredefinedLiveMarkerDefinition> PredefinedMarkerShortcutPressed;
        public event EventHandler<PredefinedMarkerPositionSelectedEventArgs> PredefinedMarkerPositionSelected;
        public event EventHandler PredefinedMarkerCancelRequested;

        public string PendingMarkerConfirmationText
        {
            get { return _pendingMarkerConfirmationText; }
            private set { _pendingMarkerConfirmationText = value; OnPropertyChanged("PendingMarkerConfirmationText"); }
        }

        public string PendingMarkerConfirmationColor
        {
            get { return _pendingMarkerConfirmationColor; }
            private set { _pendingMarkerConfirmationColor = value; OnPropertyChanged("PendingMarkerConfirmationColor"); }
        }

        public bool IsPendingMarkerConfirmationVisible
        {
            get { return _isPendingMarkerConfirmationVisible; }
            private set { _isPendingMarkerConfirmationVisible = value; OnPropertyChanged("IsPendingMarkerConfirmationVisible"); }
        }

        public bool IsPendingMarkerCancelVisible
        {
            get { return _isPendingMarkerCancelVisible; }
            private set { _isPendingMarkerCancelVisible = value; OnPropertyChanged("IsPendingMarkerCancelVisible"); }
        }

        public ICommand CancelPendingMarkerCommand { get; }

        #endregion

        #region constructor
        public EEGGraphViewModel(double division, double xlen, int srate, double traceThickness, bool initCleanChannels)
        {
            Division = division;
            DefaultXLen = (int)xlen;

            // SetDefaults runs before ChartViewModel is assigned below, so its XLen assignment
            // only reaches a chart view model that already exists; the XLen passed into the
            // settings goes through the same getter fallback.
            SetDefaults();
            this._scrollMode = XAxisScrollMode.Sweeping;
            var settings = new SeriesChartControlModel(_scrollMode, true, traceThickness, 0, 0, 0, XLen, false, true, false, Center, Division, true, MaxDivision, MinDivision, 10, true, false, srate, true, initCleanChannels);
            ChartViewModel = new SeriesChartViewModel(settings);
            ChartViewModel.ChartMessageHandler += _chartMessageHandler;
            ChartViewModel.UpdatedDivision += UpdateDivisionHandler;
            ChartViewModel.AddNewAnnotation += AddNewMarkerHandler;
            ChartViewModel.RemoveAnnotation += RemoveMarkerHandler;
            ChartViewModel.PredefinedMarkerPositionSelected += _predefinedMarkerPositionSelectedHandler;
            ChartViewModel.ChannelVisibilitiesChangedEvent += _channelVisibilitiesChangedEvent;
            ChartViewModel.ChartCreatedEvent += _chartCreatedEventHandler;
            // initialize commands
            OnLoadedCommandDef = new RelayCommand<EEGGraphControl>(this.OnLoadedCommand);
            MarkerButtonCommand = new RelayCommand(this.AddMarkerToCurrentPosition);
            FitButtonCommand = new RelayCommand(this.FitY);
            XLenChangedCommand = new Microsoft.Xaml.Behaviors.Core.ActionCommand(this.XLenChagedEvent);
            _markerConfirmationTimer.Tick += _markerConfirmationTimerElapsed;
            CancelPendingMarkerCommand = new RelayCommand(_cancelPendingMarker);
            // ZoomChangedEvent is attached here and UpdatedDivision above;
            // InitEventAndDependencies removes one of each before adding it again, so a single
            // handler of each stays attached.
            ChartViewModel.ZoomChangedEvent += this.ZoomedEventHandler;
        }

        private void _chartCreatedEventHandler(object sender, LightningChart e)
        {
            this.RaiseChartLoaded();
        }

        private void _channelVisibilitiesChangedEvent(object sender, Zalbezo.Common.DataTypes.Events.ChannelVisibilityEventArgs e)
        {
            ChannelVisibilitiesChangedEvent?.Invoke(sender, e);
        }

        private void ZoomedEventHandler(object sender, ZoomedXYEventArgs e)
        {
            // Turns the zoomed X range into a whole-number length. For example, 12.3 to 22.8 gives
            // 10.5, which Math.Round's default round-half-to-even turns into 10; the setter then
            // pushes that length back to the chart.
            this.XLen = (int)(Math.Round( e.XRanges[0].CurrentMax - e.XRanges[0].CurrentMin) );
        }

        private void _predefinedMarkerPositionSelectedHandler(object sender, PredefinedMarkerPositionSelectedEventArgs e)
        {
            PredefinedMarkerPositionSelected?.Invoke(this, e);
        }

        private void XLenChagedEvent(object b)
        {
            // The command parameter is parsed from its string form; anything that is not an
            // integer leaves XLen unchanged.
            if(Int32.TryParse(b.ToString(), out int xLen))
            {
                this.XLen = xLen;
            }
        }

        /// <summary>
        /// Only the first control is stored and wired; later loads are ignored while a control is
        /// held.
        /// </summary>
        public void OnLoadedCommand(EEGGraphControl control)
        {
            if (this._control == null)
            {
                this._control = control;
                InitEventAndDependencies(true);
            }
        }

        private void OnUnloaded(object sender, System.Windows.RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Removes each handler before adding it, so repeated calls never stack duplicates; with
        /// init false it only detaches, which Dispose relies on.
        /// </summary>
        private void InitEventAndDependencies(bool init)
        {
            if (this._control != null)
            {
                this._control.Unloaded -= this.OnUnloaded;
                this._control.Division.InputValidationError -= this.DivisionValidationHandler;
                this._control.KeyUp -= ControlOnKeyUp;
                // disconect chartViewModel so chart could be GCed
            }
            ChartViewModel.ZoomChangedEvent -= this.ZoomedEventHandler;
            ChartViewModel.UpdatedDivision -= this.UpdateDivisionHandler;

            if (init)
            {
                ChartViewModel.ZoomChangedEvent += this.ZoomedEventHandler;
                ChartViewModel.UpdatedDivision += this.UpdateDivisionHandler;
                if (this._control != null)
                {
                    this._control.Division.InputValidationError += this.DivisionValidationHandler;
                    this._control.Unloaded += this.OnUnloaded;
                    this._control.KeyUp += ControlOnKeyUp;
                }
            }
        }

        private void ControlOnKeyUp(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // Auto-repeated keys and keys pressed with Ctrl, Shift or Alt never trigger a marker
            // shortcut.
            if (e.IsRepeat)
            {
                return;
            }
            if (System.Windows.Input.Keyboard.Modifiers != System.Windows.Input.ModifierKeys.None)
            {
                return;
            }

            var keyName = e.Key.ToString();
            // Only keys whose WPF name is a single character, the letters A to Z, get through;
            // digit keys are named like D1 and are skipped.
            if (keyName.Length != 1)
            {
                return;
            }

            var shortcutKey = keyName[0];
            // The first predefined marker whose Shortcut equals the uppercase key letter is used;
            // no match means no event.
            var match = PredefinedLiveMarkers.All.FirstOrDefault((PredefinedLiveMarkerDefinition m) => m.Shortcut == shortcutKey);
            if (match == null)
            {
                return;
            }

            PredefinedMarkerShortcutPressed?.Invoke(this, match);
        }

        private void DivisionValidationHandler(object sender, Xceed.Wpf.Toolkit.Core.Input.InputValidationErrorEventArgs e)
        {
            // If the validation exception text contains MaxDivision, the input is treated as
            // exceeding the maximum and the control is clamped to MaxDivision; other errors are
            // left to the control.
            if (e.Exception.ToString().Contains(MaxDivision.ToString()))
            {
                this._control.Division.Value = MaxDivision;
            }
        }

        private void _markerConfirmationTimerElapsed(object sender, EventArgs e)
        {
            // Hides only the confirmation banner; the cancel flag keeps its last value until the
            // next ShowMarkerConfirmation or cancel.
            _markerConfirmationTimer.Stop();
            IsPendingMarkerConfirmationVisible = false;
        }

        private void _cancelPendingMarker()
        {
            // Stopping the timer keeps a pending tick from firing after the cancel; listeners are
            // notified only after the banner and cancel button are hidden.
            _markerConfirmationTimer.Stop();
            IsPendingMarkerConfirmationVisible = false;
            IsPendingMarkerCancelVisible = false;
            PredefinedMarkerCancelRequested?.Invoke(this, EventArgs.Empty);
        }

        public void ShowMarkerConfirmation(string text, string colorHex, bool canCancel = true)
        {
            PendingMarkerConfirmationText = text;
            PendingMarkerConfirmationColor = colorHex;
            IsPendingMarkerCancelVisible = canCancel;
            IsPendingMarkerConfirmationVisible = true;
            // Calling Stop and then Start restarts the countdown, so a newer confirmation stays
            // visible for the full three seconds.
            _markerConfirmationTimer.Stop();
            _markerConfirmationTimer.Start();
        }
        #endregion
        

        public override void SetDefaults()
        {
            this.XLen = DefaultXLen;
            base.SetDefaults();
        }

        public override void Dispose()
        {
            // ChartViewModel is disposed last because InitEventAndDependencies still unsubscribes
            // from its events.
            base.Dispose();
            InitEventAndDependencies(false);
            this._control = null;
            _markerConfirmationTimer.Stop();
            _markerConfirmationTimer.Tick -= _markerConfirmationTimerElapsed;
            ChartViewModel.Dispose();
        }

        public void ResetXLen()
        {
            XLen = DefaultXLen;
        }

        /// <summary>
        /// Forwards the rate unchanged to the chart view model.
        /// </summary>
        public void SetSamplingRate(double e)
        {
            ChartViewModel.SetSamplingFrequency(e);
        }
        
    }
}
