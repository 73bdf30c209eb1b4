/*
 * Drives an ERP stimulus task as a state machine stepped by timer ticks. After an initial wait,
 * each trial runs Warning, optionally Wait4Stim, then Stim and Wait4TheNextWarning; the Oddball
 * scheme skips the warning and starts at the stimulus. Each step drives the stimulus presenter,
 * reprograms the timer and sends a timestamped marker through the constructor's callback. Clicks
 * are scored against the current trial, and finished trials go into the list Stop returns. An
 * exception in a tick stops the timer and is reported asynchronously through ExceptionOccurred.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Zalbezo.Common.DataTypes.Enums;
using Zalbezo.CoreUtils.Interfaces;
using Zalbezo.CoreUtils.Lsl;
using Nordenix.Common.CascadeProcessing.ERP;
using Nordenix.Common.CascadeProcessing.Settings;

namespace Nordenix.CoreUtils.ERPProcessing
{
    public class ERPTaskRunner
    {
        private readonly ERPTaskRunnerSettings _settings;
        private readonly IZalbezoTimer _timer;
        private readonly IERPStimulusPresenter _stim;
        private readonly Action<string,double> _sendMarker;

        private readonly Random _rnd = new Random();
        /// <summary>
        /// Stage of the current trial. It is set only by Start and the timer-driven steps, and
        /// SubjectClicked reads it to decide whether a click is scored.
        /// </summary>
        private enum ERPState { Initial, Warning, Wait4TheNextWarning, Wait4Stim, Stim }

        private ERPState _state;
        /// <summary>
        /// Volatile, so a tick sees the latest value written by Pause or Resume.
        /// </summary>
        private volatile bool _paused;
        /// <summary>
        /// The random delay between the end of the warning and the stimulus, or 0 when the stimulus
        /// follows at once. It is subtracted from the post-stimulus delay so that trials keep a
        /// fixed length.
        /// </summary>
        private int _tGoTime;
        private ERPModalityInfo _currentModality;
        private bool _isCurrentStimVisual;

        /// <summary>
        /// Each map lists, in order, the indices of the enabled stimuli of one kind; random picks
        /// choose a position in a map and send the index stored there.
        /// </summary>
        private readonly int[] _waitStimulationMapAudio;
        private readonly int[] _goStimulationMapAudio;
        private readonly int[] _noGoStimulationMapAudio;
        private readonly int[] _waitStimulationMapVisual;
        private readonly int[] _goStimulationMapVisual;
        private readonly int[] _noGoStimulationMapVisual;
        /// <summary>
        /// Position in the wait map chosen by the last warning. It is kept so the cued scheme's
        /// stimulus can reuse or avoid that stimulus.
        /// </summary>
        private int _warningMapIndex;
        /// <summary>
        /// Count of finished trials, used for the no-click check. _responseReceived stays true once
        /// any click arrives, so that check only fires when no click at all has come.
        /// </summary>
        private int _counter;
        private bool _responseReceived;
        private const int InitialWaitTime = 6000;
        private const int ModalityPeriod = 3000;
        private readonly List<ERPModalityInfo> _modalityResults = new List<ERPModalityInfo>();
        public EventHandler<ERPModalityFinishedArgs> ModalityFinished;
        public EventHandler<Exception> ExceptionOccurred;

        /// <summary>
        /// Keeps the positions of the true entries, so [true, false, true, true] gives [0, 2, 3].
        /// </summary>
        private static int[] _generateStimulationMap(IEnumerable<bool> enableStimulations)
        {
            var map = new List<int>(4);
            var index = 0;
            foreach (var stimulationEnabled in enableStimulations)
            {
                if(stimulationEnabled)
                    map.Add(index);
                ++index;
            }
            return map.ToArray();
        }

        public ERPTaskRunner(ERPTaskRunnerSettings settings, IZalbezoTimer timer, IERPStimulusPresenter stim, Action<string,double> sendMarker)
        {
            _settings = settings;
            _timer = timer;
            _stim = stim;
            _sendMarker = sendMarker;
            _waitStimulationMapAudio = _generateStimulationMap(settings.StimulationEnables.AudioTaskStimEnable.EnabledWaitStimulations);
            _goStimulationMapAudio = _generateStimulationMap(settings.StimulationEnables.AudioTaskStimEnable.EnabledGoStimulations);
            _noGoStimulationMapAudio = _generateStimulationMap(settings.StimulationEnables.AudioTaskStimEnable.EnabledNoGoStimulations);
            _waitStimulationMapVisual = _generateStimulationMap(settings.StimulationEnables.VisualStimEnable.EnabledWaitStimulations);
            _goStimulationMapVisual = _generateStimulationMap(settings.StimulationEnables.VisualStimEnable.EnabledGoStimulations);
            _noGoStimulationMapVisual = _generateStimulationMap(settings.StimulationEnables.VisualStimEnable.EnabledNoGoStimulations);
        }

        /// <summary>
        /// Sets the first tick 6000 ms out and subscribes the tick handler. The presenter is
        /// initialized before the timer starts.
        /// </summary>
        public void Start()
        {
            _state = ERPState.Initial;
            _timer.Resolution = 0;
            _timer.Interval = InitialWaitTime; //ms
            _timer.Elapsed += _timerElapsed;
            _stim.Initialize();
            _timer.Start();
        }

        public void Pause() => _paused = true;
        public void Resume() => _paused = false;

        /// <summary>
        /// Stops and disposes the injected timer and returns the runner's own results list, not a
        /// copy.
        /// </summary>
        public List<ERPModalityInfo> Stop()
        {
            _timer.Stop();
            _timer.Elapsed -= _timerElapsed;
            _timer.Dispose();
            return _modalityResults;
        }

        /// <summary>
        /// Any click, in any state, sets _responseReceived. Only the first click after a stimulus
        /// is scored, in Stim or Wait4TheNextWarning, and a positive ResponseTime marks that click
        /// as taken. A click is scored Correct on a go trial and False on a no-go trial, and the
        /// matching marker is sent with the LSL clock time.
        /// </summary>
        public void SubjectClicked()
        {
            _responseReceived = true;
            switch (_state)
            {
                case ERPState.Wait4TheNextWarning:
                case ERPState.Stim:
                    if (_currentModality.ResponseTime > 0)
                        return;
                    var time = liblsl.local_clock();
                    _currentModality.ResponseTime = time;
                    _currentModality.Result = _currentModality.Go ? ERPModalityResult.Correct : ERPModalityResult.False;
                    if (_isCurrentStimVisual)
                        _sendMarker(_currentModality.Go ? "VisCorrect34" : "VisFalse35", time);
                    else
                        _sendMarker(_currentModality.Go ? "AudCorrect24" : "AudFalse25", time);
                    break;
                case ERPState.Initial:
                case ERPState.Warning:
                case ERPState.Wait4Stim:
                    // ignore mouse clicks
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        public void SendTestMarker()
        {
            _sendMarker("marker", liblsl.local_clock());
        }

        private void _executeWarning()
        {
            // NextDouble lies in [0, 1). With a probability of 0.3, a draw of 0.25 picks visual,
            // and a draw of 0.3 or above picks auditory.
            _isCurrentStimVisual = _rnd.NextDouble() <= _settings.VisualStimProbability;
            var randomWarningMapIndex = _rnd.NextDouble() * (_isCurrentStimVisual ? _waitStimulationMapVisual.Length : _waitStimulationMapAudio.Length);
            // Scaling and flooring gives a uniform position in the chosen map. A map of length 3
            // and a draw of 0.5 give position 1, and that position's map entry is the index sent
            // to the presenter.
            _warningMapIndex = (int)Math.Floor(randomWarningMapIndex);
            var warningMapIndex = _isCurrentStimVisual ? _waitStimulationMapVisual[_warningMapIndex] : _waitStimulationMapAudio[_warningMapIndex];
            _stim.SendWarning(_isCurrentStimVisual, warningMapIndex);
            // The timer is stopped before the interval changes, so the warning lasts a full
            // WarningOrStimTime from this point.
            _timer.Stop();
            _timer.Interval = _settings.WarningOrStimTime;
            _timer.Start();
            var time = liblsl.local_clock();
            _currentModality = new ERPModalityInfo
            {
                WarningTime =  time,
                IsStimVisual = _isCurrentStimVisual
            };
            _sendMarker(_isCurrentStimVisual ? "VisWarning31" : "AudWarning21", time);
            _state = ERPState.Warning;
        }

        public const string MarkerLabelAuditoryGo = "AudStimGO22";  //_stimulation and GO"
        public const string MarkerLabelAuditoryNoGo = "AudStimNO23";//_stimulation and NOGO"
        public const string MarkerLabelVisualGo = "VisStimGO32";  //_stimulation and GO"
        public const string MarkerLabelVisualNoGo = "VisStimNO33";//_stimulation and NOGO"


        private void _executeStim()
        {
            // Go is drawn with GoProbability and stored on the trial, because later scoring reads
            // it.
            var isGo = _rnd.NextDouble() <= _settings.GoProbability;
            _currentModality.Go = isGo;
            int stimulationIndex;
            var usesStimulationMapOnlyOnStimulation = _settings.ERPTaskScheme == ERPTaskScheme.SimpleGoNoGo ||
                                                      _settings.ERPTaskScheme == ERPTaskScheme.Oddball;
            // Simple go/no-go and oddball pick from the dedicated go or no-go map. Every other
            // scheme picks from the wait map relative to the warning.
            if (usesStimulationMapOnlyOnStimulation)
            {
                if (isGo)
                {
                    var stimIndex = (int)Math.Floor(_rnd.NextDouble() * (_isCurrentStimVisual
                        ? _goStimulationMapVisual.Length
                        : _goStimulationMapAudio.Length));
                    stimulationIndex = _isCurrentStimVisual ? _goStimulationMapVisual[stimIndex] : _goStimulationMapAudio[stimIndex];
                }
                else
                {
                    var stimIndex = (int)Math.Floor(_rnd.NextDouble() * (_isCurrentStimVisual
                        ? _noGoStimulationMapVisual.Length
                        : _noGoStimulationMapAudio.Length));
                    stimulationIndex = _isCurrentStimVisual ? _noGoStimulationMapVisual[stimIndex] : _noGoStimulationMapAudio[stimIndex];
                }
            }
            else
            {
                // Here a go stimulus repeats the warning's own wait stimulus.
                if (isGo)
                    stimulationIndex = _isCurrentStimVisual ? _waitStimulationMapVisual[_warningMapIndex] : _waitStimulationMapAudio[_warningMapIndex];
                else
                {
                    // pick randomly outside warning index
                    var stimMapSize = (_isCurrentStimVisual ? _waitStimulationMapVisual.Length : _waitStimulationMapAudio.Length) -
                                      1;
                    // Draws from one fewer position and shifts past the warning's position, so the
                    // no-go stimulus always differs from the warning. With a map of length 4 and
                    // warning position 1, draws 0, 1 and 2 map to 0, 2 and 3. This needs at least
                    // two enabled wait stimuli, which Validate requires for the cued scheme.
                    var warningLocIndex = (int)Math.Floor(_rnd.NextDouble() * stimMapSize);
                    if (warningLocIndex >= _warningMapIndex)
                        warningLocIndex++;
                    stimulationIndex = _isCurrentStimVisual ? _waitStimulationMapVisual[warningLocIndex] : _waitStimulationMapAudio[warningLocIndex];
                }
            }
            _stim.SendStim(isGo, _isCurrentStimVisual, stimulationIndex);
            _timer.Stop();
            _timer.Interval = _settings.WarningOrStimTime;
            _timer.Start();
            var t = liblsl.local_clock();
            _currentModality.StimTime = t;
            _sendMarker(_isCurrentStimVisual ? (isGo ? MarkerLabelVisualGo : MarkerLabelVisualNoGo) : (isGo ? MarkerLabelAuditoryGo : MarkerLabelAuditoryNoGo), t);
            _state = ERPState.Stim;
        }

        private void _startOddballModality()
        {
            _isCurrentStimVisual = _rnd.NextDouble() <= _settings.VisualStimProbability;
            // Oddball trials have no warning, so WarningTime is -1 and the trial goes straight to
            // the stimulus.
            _currentModality = new ERPModalityInfo
            {
                WarningTime = -1,
                IsStimVisual = _isCurrentStimVisual
            };
            _executeStim();
        }

        private void _timerElapsed(object sender, EventArgs eventArgs)
        {
            try
            {
                // A paused tick changes nothing, so the pending step waits for a later tick after
                // Resume.
                if (_paused)
                    return;
                switch (_state)
                {
                    case ERPState.Initial:
                        if (_settings.ERPTaskScheme == ERPTaskScheme.Oddball)
                            _startOddballModality();
                        else
                            _executeWarning();
                        break;
                    case ERPState.Warning:
                        _stim.CeaseWarningOrStim();
                        // Validate caps WarningOrStimTime at 1000, so this branch is taken only at
                        // exactly 1000, and the stimulus then follows the warning at once.
                        if (_settings.WarningOrStimTime >= 1000)
                        {
                            _tGoTime = 0;
                            _executeStim();
                            // directly go to stim
                        }
                        else
                        {
                            _timer.Stop();
                            // The go time is uniform up to 1000 - WarningOrStimTime and never
                            // below 50 ms. With 200 ms stimuli it lies in 50..800.
                            _tGoTime = _generateGoTime_ms();
                            if (_tGoTime <= 50)
                                _tGoTime = 50;
                            _timer.Interval = _tGoTime;
                            _timer.Start();
                            _state = ERPState.Wait4Stim;
                        }
                        break;
                    case ERPState.Wait4Stim:
                        _executeStim();
                        break;
                    case ERPState.Stim:
                        _stim.CeaseWarningOrStim();
                        _timer.Stop();
                        // Pads the trial to a fixed length. With a 200 ms warning and stimulus and
                        // a 500 ms go time, 3000 - 400 - 500 = 2100 ms, for 3000 ms in all.
                        // Oddball pads to OddBallPeriod, for example 1500 - 200 = 1300. Any result
                        // at or below 10 ms becomes 10.
                        var delayDuration = _settings.ERPTaskScheme == ERPTaskScheme.Oddball ? (_settings.OddBallPeriod - _settings.WarningOrStimTime) : ModalityPeriod - 2 * _settings.WarningOrStimTime - _tGoTime;
                        if (delayDuration <= 10)
                            delayDuration = 10;
                        _timer.Interval = delayDuration;
                        _timer.Start();
                        _state = ERPState.Wait4TheNextWarning;
                        break;
                    case ERPState.Wait4TheNextWarning:
                        // No click by the end of the trial: a missed go becomes Missed, and a
                        // withheld no-go becomes Correct.
                        if (_currentModality.ResponseTime <= 0)
                        {
                            _currentModality.Result = _currentModality.Go ? ERPModalityResult.Missed : ERPModalityResult.Correct;
                        }
                        // The Index in ModalityFinished is this trial's position in the list Stop
                        // returns.
                        _modalityResults.Add(_currentModality);
                        ModalityFinished?.Invoke(this, new ERPModalityFinishedArgs()
                        {
                            Index =  _modalityResults.Count -1,
                        });
                        // If the timer was stopped in the meantime, for instance by Stop, no
                        // further trial is started or counted.
                        if (!_timer.IsRunning)
                            return;
                        _counter++;


                        // With a threshold of 5 and no click so far, the sixth finished trial
                        // throws, and the catch below turns that into ExceptionOccurred.
                        if (!_responseReceived && _counter > _settings.NoMouseClickThreshold)
                        {
                            throw new Exception("Task cancelled. No mouse clicks detected. Please check the mouse connection.");
                        }
                       if (_settings.ERPTaskScheme == ERPTaskScheme.Oddball)
                            _startOddballModality();
                        else
                            _executeWarning();
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
            catch (Exception ex)
            {
                // The timer stops first so no further tick runs. The handler is raised on a
                // thread-pool task rather than inside the tick.
                _timer.Stop();
                Task.Run(() =>
                {
                    ExceptionOccurred?.Invoke(this, ex);
                });
            }
        }
        private int _generateGoTime_ms()
        {
            var result =_rnd.NextDouble() * (1000 - _settings.WarningOrStimTime);
            return (int) (Math.Round(result));
        }
    }

    public class ERPTaskRunnerSettings 
    {
        public ERPTaskScheme ERPTaskScheme { get; set; }
        public StimulationEnable StimulationEnables { get; set; }
        public double GoProbability { get; set; }
        public double VisualStimProbability { get; set; }
        public int WarningOrStimTime { get; set; }
        public int OddBallPeriod { get; set; }
        public int NoMouseClickThreshold { get; set; }

        /// <summary>
        /// Checks, in order: GoProbability in [0,1], WarningOrStimTime in 100..1000 ms, the
        /// stimulation enables' own check, and, for the cued scheme, at least two enabled wait
        /// stimuli per modality. The first failure sets msg and returns false; on success msg is
        /// empty.
        /// </summary>
        public bool Validate(out string msg)
        {
            if (this.GoProbability < 0 || this.GoProbability > 1)
            {
                msg = "Go-Stimulus Probability must be between [0,1]";
                return false;
            }

            if (this.WarningOrStimTime < 100 || this.WarningOrStimTime > 1000)
            {
                msg = "Stimulus Time must be between [100-1000] ms.";
                return false;
            }

            string stimEnableMsg;
            if (!this.StimulationEnables.Validate(out stimEnableMsg))
            {
                msg = stimEnableMsg;
                return false;
            }

            if (this.ERPTaskScheme == ERPTaskScheme.CuedGoNoGo)
            {
                if (this.StimulationEnables.AudioTaskStimEnable.EnabledWaitStimulations.Count(x => x) <= 1)
                {
                    msg = "Enable at least two audio wait stimulations for cued scheme.";
                    return false;
                }
                if (this.StimulationEnables.VisualStimEnable.EnabledWaitStimulations.Count(x => x) <= 1)
                {
                    msg = "Enable at least two visual wait stimulations for cued scheme.";
                    return false;
                }
            }

            msg = "";
            return true;
        }
    }
}
