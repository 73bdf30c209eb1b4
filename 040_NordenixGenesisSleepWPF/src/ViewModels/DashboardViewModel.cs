/*
 * Drives the dashboard for a stimulation device: it finds the device, starts and stops a timed
 * session, and lets the user adjust a level while a session runs. Commands call
 * GenesisSleepController, whose NewStateEvt and StimUpdateEvt report the session state and the
 * measured current back here. CurrentStimState and IsRefreshing together decide which buttons are
 * enabled. After each state change, _updateButtonStates re-raises those flags. A DispatcherTimer
 * started by _start counts elapsed seconds until _stop runs or the state moves from ExecutingStim
 * to Done. Dispose passes on to the controller.
 */
using Zalbezo.CascadeProcessing.Contracts;
using Zalbezo.CoreUtils.Services.Interfaces;
using Nordenix.Common.Scenarios.Helpers;
using Nordenix.Common.Scenarios.Interfaces;
using Nordenix.Common.WPF.ViewModels.Base;
using Nordenix.CoreUtils.Stim;
using Nordenix.GenesisSleep.WPF.Interfaces;
using Nordenix.GenesisSleep.WPF.Views;
using Prism.Commands;
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;

namespace Nordenix.GenesisSleep.WPF.ViewModels
{
    public class DashboardViewModel : NordenixDockingComponentBase
    {
        private IMessageBoxService _messageBoxService;
        private IGenesisSleepSettingsService _genesisSleepSettingsService;
        private GenesisSleepController _genesisSleepController;
        /// <summary>
        /// A new timer is made on each start by _setTimer; it stays unset until the first start.
        /// </summary>
        private DispatcherTimer dispatcherTimer;

        /// <summary>
        /// Half-width of the band around Level shown as ThresholdLow and ThresholdHigh; it is also
        /// the starting Level.
        /// </summary>
        private const double _currentTolerance = 0.1;
        /// <summary>
        /// Step used by the increment and decrement commands.
        /// </summary>
        private const double _levelIncrement = .01;

        private StimState _currentStimState;
        private double _current;
        private double _thresholdHigh;
        private double _thresholdLow;
        private string _deviceType;
        private string _serialNumber;
        private int _allocatedTime;
        private string _currentStateText;
        private bool _isRefreshing;
        private double _level;
        private int _secondsPassed;
        /// <summary>
        /// Wall-clock time of the last start; every tick measures from it.
        /// </summary>
        private DateTime _startTime;

        public override string Header
        {
            get{ return "Dashboard"; }
        }

        public DelegateCommand ShowInfoCommand { get; }

        public DelegateCommand OnLoadedCommand { get; }
        public DelegateCommand RefreshCommand { get; }
        public DelegateCommand StartCommand { get; }
        public DelegateCommand StopCommand { get; }

        public DelegateCommand IncrementLevelCommand { get; }
        public DelegateCommand DecrementLevelCommand { get; }

        public string Version { get; }

        public StimState CurrentStimState
        {
            get { return _currentStimState; }
            // No change is raised for CurrentStimState itself; the text copy raises
            // CurrentStateText, and the state handler raises the derived flags through
            // _updateButtonStates.
            set 
            { 
                _currentStimState = value;
                CurrentStateText = value.ToString();
            }
        }

        public double Current
        {
            get { return _current; }
            set 
            {
                _current = value;
                RaisePropertyChanged("Current");
            }
        }
        public double ThresholdHigh
        {
            get { return _thresholdHigh; }
            set 
            {
                _thresholdHigh = value;
                RaisePropertyChanged("ThresholdHigh");
            }
        }
        public double ThresholdLow
        {
            get { return _thresholdLow; }
            set 
            {
                _thresholdLow = value;
                RaisePropertyChanged("ThresholdLow");
            }
        }

        public string DeviceType
        {
            get { return _deviceType; }
            set 
            { 
                _deviceType = value;
                RaisePropertyChanged("DeviceType");
            }
        }

        public string SerialNumber
        {
            get { return _serialNumber; }
            set 
            { 
                _serialNumber = value;
                RaisePropertyChanged("SerialNumber");
            }
        }

        public int AllocatedTime
        {
            get { return _allocatedTime; }
            set 
            { 
                _allocatedTime = value;
                RaisePropertyChanged("AllocatedTime");
            }
        }

        public string CurrentStateText
        {
            get { return _currentStateText; }
            set 
            { 
                _currentStateText = value;
                RaisePropertyChanged("CurrentStateText");
            }
        }

        public bool IsRefreshing
        {
            get { return _isRefreshing; }
            // Raises the two flags that read IsRefreshing instead of IsRefreshing itself, so the
            // Refresh and Start buttons update when a refresh starts and ends.
            private set 
            { 
                _isRefreshing = value;
                RaisePropertyChanged("IsRefreshEnabled");
                RaisePropertyChanged("IsEnablePlay");
            }
        }

        public double LevelMin => 0;
        public double LevelMax => 1;

        public double Level
        {
            get { return _level; }
            set 
            {
                if (value > LevelMax)
                {
                    _level = LevelMax;
                }
                else if (value < LevelMin)
                {
                    _level = LevelMin;
                }
                else
                {
                    _level = value;
                }
                // The band follows the clamped level and is not clamped itself. With Level 0.5 it
                // runs from 0.4 to 0.6; at Level 0, ThresholdLow becomes -0.1.
                ThresholdHigh = _level + _currentTolerance;
                ThresholdLow = _level - _currentTolerance;

                // Sent to the device only while ExecutingStim, so changes made when idle are not sent
                // until the next start.
                _updateValue();

                RaisePropertyChanged("Level");
            }
        }

        private int SecondsPassed
        {
            get { return _secondsPassed; }
            set
            {
                _secondsPassed = value;
                RaisePropertyChanged("SecondsPassed");
                RaisePropertyChanged("ElapsedTime");
            }
        }

        public string ElapsedTime
        {
            // Formats whole seconds as a TimeSpan; for example, 75 gives 00:01:15.
            get { return TimeSpan.FromSeconds(SecondsPassed).ToString(); }
        }

        /// <summary>
        /// Refresh is allowed only when no refresh is running and no session is active:
        /// Idle, NoConnection, ReadyForStim or Done.
        /// </summary>
        public bool IsRefreshEnabled
        {
            get
            {
                var isRefreshEnabled = !IsRefreshing;
                if (isRefreshEnabled)
                {
                    switch (CurrentStimState)
                    {
                        case StimState.Idle:
                        case StimState.NoConnection:
                        case StimState.ReadyForStim:
                        case StimState.Done:
                            isRefreshEnabled = true;
                            break;
                        default:
                            isRefreshEnabled = false;
                            break;
                    }
                }
                return isRefreshEnabled;
            }
        }

        public bool IsPlaying
        {
            get
            {
                return CurrentStimState == StimState.ExecutingStim;
            }
        }

        /// <summary>
        /// Start needs a found device that is idle; Idle and NoConnection are left out here, unlike in
        /// IsRefreshEnabled.
        /// </summary>
        public bool IsEnablePlay
        {
            get
            {
                var isEnablePlay = !IsRefreshing;
                if (isEnablePlay)
                {
                    if (CurrentStimState == StimState.ReadyForStim || CurrentStimState == StimState.Done)
                    {
                        isEnablePlay = true;
                    }
                    else
                    {
                        isEnablePlay = false;
                    }
                }
                return isEnablePlay;
            }
        }

        /// <summary>
        /// Uses the same states as IsRefreshEnabled but ignores IsRefreshing, so the time stays
        /// editable during a refresh.
        /// </summary>
        public bool IsAllocatedTimeEnabled
        {
            get
            {
                switch (CurrentStimState)
                {
                    case StimState.Idle:
                    case StimState.NoConnection:
                    case StimState.ReadyForStim:
                    case StimState.Done:
                        return true;
                    default:
                        return false;
                }
            }
        }

        /// <summary>
        /// The level can be changed only while a session is ExecutingStim.
        /// </summary>
        public bool IsLevelEnabled
        {
            get
            {
                return IsPlaying;
            }
        }

        public DashboardViewModel
        (
            IMessageBoxService messageBoxService,
            IGenesisSleepAPI genesisSleep,
            IGenesisSleepSettingsService genesisSleepSettingsService,
            IVersionService versionService
        )
        {
            _messageBoxService = messageBoxService;
            _genesisSleepSettingsService = genesisSleepSettingsService;

            ShowInfoCommand = new DelegateCommand
                (
                    new Action(_showInfoCommandHandler)
                );

            // DelegateCommand takes an Action, so each async lambda becomes async void; the
            // awaited methods catch their own errors.
            RefreshCommand = new DelegateCommand
            (
                    new Action(async () => 
                        {
                            await _refreshDevice();
                        }
                    )
            );

            StartCommand = new DelegateCommand
            (
                    new Action(async () => 
                    {
                        await _start();
                    }
                    )
            );

            StopCommand = new DelegateCommand
            (
                    new Action(async () => 
                        {
                            await _stop();
                        }
                    )
            );

            OnLoadedCommand = new DelegateCommand
            (
                new Action( async () => 
                    {
                        await _onLoadedCommandHandler();
                    }
                )
            );

            IncrementLevelCommand = new DelegateCommand
            (
                new Action(() => 
                {
                    // Rounding to two places keeps repeated steps on the 0.01 grid: 0.1 + 0.01
                    // gives 0.11000000000000001 as a double and rounds to 0.11. At 1, a step up
                    // gives 1.01, which the Level setter clamps back to 1.
                    Level = Math.Round(Level + _levelIncrement, 2);
                })
            );

            DecrementLevelCommand = new DelegateCommand
            (
                new Action(() => 
                {
                    Level = Math.Round(Level - _levelIncrement, 2);
                })
            );

            // This runs before the controller exists, so _updateValue returns at its null check.
            // Level starts at 0.1, with ThresholdLow 0.0 and ThresholdHigh 0.2.
            Level = _currentTolerance;

            Version = "v." + versionService.VersionNumber;
            // Version is get-only, so its change is raised by hand once it is assigned.
            RaisePropertyChanged("Version");
            // Copied once from the settings service; the public setter lets the view change it
            // before each start.
            AllocatedTime = _genesisSleepSettingsService.AllocatedTime;

            // The controller made here receives every later refresh, start, stop and level call.
            _genesisSleepController = new GenesisSleepController(genesisSleep);
            _genesisSleepController.NewStateEvt += _newStateEventHandler;
            _genesisSleepController.StimUpdateEvt += _stimUpdateEventHandler;
        }

        /// <summary>
        /// Sends Level to the device only when a controller exists and a session is ExecutingStim;
        /// otherwise it does nothing.
        /// </summary>
        private void _updateValue()
        {
            if (_genesisSleepController == null)
            {
                return;
            }
            if (_currentStimState != StimState.ExecutingStim)
            {
                return;
            }

            _genesisSleepController.UpdateValue(Level);
        }

        private void _stimUpdateEventHandler(object? sender, double eventArgs)
        {
            // Runs for each current reading the controller reports; only Current changes, and the
            // thresholds stay tied to Level.
            Current = eventArgs;
        }

        /// <summary>
        /// A session that runs out moves from ExecutingStim to Done and stops the timer here; a user
        /// stop stops it in _stop instead.
        /// </summary>
        private void _newStateEventHandler(object? sender, NewStimStateArgs eventArgs)
        {
            CurrentStimState = eventArgs.NewState;
            if (eventArgs.OldState == StimState.ExecutingStim && eventArgs.NewState == StimState.Done)
            {
                _stopTimer();
            }

            _updateButtonStates();
        }

        private void _updateButtonStates()
        {
            RaisePropertyChanged("IsEnablePlay");
            RaisePropertyChanged("IsPlaying");
            RaisePropertyChanged("IsAllocatedTimeEnabled");
            RaisePropertyChanged("IsRefreshEnabled");
            RaisePropertyChanged("IsLevelEnabled");
        }

        private async Task _onLoadedCommandHandler()
        {
            await _refreshDevice();
        }

        private void _clearDeviceInfo()
        {
            _setDeviceInfo(null);
        }

        /// <summary>
        /// A null device clears both fields to empty strings.
        /// </summary>
        private void _setDeviceInfo(Zalbezo.Common.DataTypes.Devices.Nordenix.NordenixDevice? device)
        {
            string type = string.Empty;
            string serial = string.Empty;
            if (device != null)
            {
                type = device.Type.ToString();
                serial = device.Serial.ToString();
            }
            DeviceType = type;
            SerialNumber = serial;
        }

        private async Task _refreshDevice()
        {
            // This text stays until the result below or a later state event replaces it.
            CurrentStateText = "Connecting...";
            // Disables Refresh and Start for the whole lookup; the finally block turns them back
            // on even when the lookup throws.
            IsRefreshing = true;
            try
            {
                Zalbezo.Common.DataTypes.Devices.Nordenix.NordenixDevice? device = await _genesisSleepController.RefreshDevice();
                // A missing device is not treated as an error: the info is cleared and the text
                // says so, with no dialog.
                if (device == null)
                {
                    CurrentStateText = "Device not found";
                    _clearDeviceInfo();
                    return;
                }

                _setDeviceInfo(device);
            }
            catch (Exception ex)
            {
                CurrentStateText = "Refresh Failed";
                _clearDeviceInfo();
                NordenixLogHelper.LogForDiagnosticsAsync(ex, "GenesisSleepController RefreshDevice Error");
                MessageBoxService.ShowError(ex.Message, "Refresh Error");
            }
            finally
            {
                IsRefreshing = false;
            }
        }


        /// <summary>
        /// The level is pushed right after StartStim so the device gets the current Level at once;
        /// errors are shown and logged and go no further, as thrown out of the async void command
        /// they would end the program.
        /// </summary>
        private async Task _start()
        {
            try
            {
                _genesisSleepController.StartStim(AllocatedTime);
                _updateValue();
                // The timer starts only if StartStim and the level push did not throw, so a failed
                // start leaves the elapsed time unchanged.
                _setTimer();
            }
            catch(Exception ex)
            {
                MessageBoxService.ShowError(ex.Message, "Start Error");
                await NordenixLogHelper.LogForDiagnosticsAsync(ex, "Genesis Sleep Start Error");
            }
        }

        private void _setTimer()
        {
            dispatcherTimer = new DispatcherTimer();
            // Ticks five times a second, so the whole-second display trails real time by about 200
            // ms at most.
            dispatcherTimer.Interval = TimeSpan.FromMilliseconds(200);
            dispatcherTimer.Tick += _dispatcherTimer_Tick;

            _startTime = DateTime.Now;
            dispatcherTimer.Start();
        }

        private void _stopTimer()
        {
            dispatcherTimer.Stop();
            // Unhooking the handler means the stopped timer no longer points back to this view
            // model once the next start replaces it.
            dispatcherTimer.Tick -= _dispatcherTimer_Tick;
            // Resetting to zero clears the display whenever a session ends.
            SecondsPassed = 0;
        }

        private void _dispatcherTimer_Tick(object? sender, EventArgs e)
        {
            // Computed from the start time rather than by counting ticks, so late ticks add no
            // drift; 2.9 seconds truncates to 2.
            SecondsPassed = (int)(DateTime.Now - _startTime).TotalSeconds;
        }

        private async Task _stop()
        {
            try
            {
                // The timer stops before StopStim, so the display resets even if the device call
                // throws.
                _stopTimer();
                _genesisSleepController.StopStim();
            }
            catch(Exception ex)
            {
                MessageBoxService.ShowError(ex.Message, "Stop Error");
                await NordenixLogHelper.LogForDiagnosticsAsync(ex, "Genesis Sleep Stop Error");
            }
        }

        private void _showInfoCommandHandler()
        {
            // Setting the main window as Owner keeps the dialog above it; ShowDialog blocks until
            // the dialog closes.
            var infoWindow = new InfoWindow
            {
                Owner = Application.Current.MainWindow
            };
            infoWindow.ShowDialog();
        }

        public override void Dispose()
        {
            base.Dispose();
            // Releases the controller after the base cleanup; MainWindowViewModel calls this when
            // the window closes.
            _genesisSleepController?.Dispose();
        }
    }
}
