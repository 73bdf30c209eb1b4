/*
 * Runs a timed go/no-go task: a timer drives a state machine through warning, optional delay,
 * stimulus and rest phases, presents cues through IStim and timestamps each event on a string LSL
 * marker stream. Each trial's outcome is kept in an ERPModalityInfo that both the timer path and
 * PlayTimePropertyChanged fill in, and PlayTimePropertyChanged is where subject responses arrive.
 * Each finished trial is added to a list and announced through the data output, and the whole list
 * is published as metadata on cancellation. TaskLoopInitialWork must run first, because it creates
 * the outlet, subscribes the handler and starts the initial 6000 ms delay.
 */
using System;
using System.Collections.Generic;
using Nordenix.Common.CascadeProcessing.ERP;
using Nordenix.Common.CascadeProcessing.Settings;
using Zalbezo.CascadeProcessing;
using Zalbezo.CascadeProcessing.Contracts;
using Zalbezo.Common.DataTypes.Enums;
using Zalbezo.CoreUtils.Helpers;
using Zalbezo.CoreUtils.Interfaces;
using static Zalbezo.CoreUtils.Lsl.liblsl;

namespace Nordenix.Common.CascadeProcessing.Engines
{
    public class ERPTaskEngine : ProcessingBlockBase
    {
        /// <summary>
        /// Phases of one trial. Non-oddball trials go from Warning to Wait4Stim (only when
        /// WarningOrStimTime is under 1000 ms), then Stim, then Wait4TheNextWarning, then back to
        /// Warning. The oddball scheme goes from Stim to Wait4TheNextWarning and back to Stim.
        /// </summary>
        private enum ERPState
        {
            Initial,
            Warning,
            Wait4TheNextWarning,
            Wait4Stim,
            Stim
        }

        /// <summary>
        /// Stimulus marker labels that _ExecuteStim pushes, one for each combination of modality
        /// and go/no-go; they are written to the marker stream exactly as given.
        /// </summary>
        public const string MarkerLabelAuditoryGo = "AudStimGO22";
        public const string MarkerLabelAuditoryNoGo = "AudStimNO23";
        public const string MarkerLabelVisualGo = "VisStimGO32";
        public const string MarkerLabelVisualNoGo = "VisStimNO33";

        private StreamOutlet _markerOutlet;
        private readonly Random _rnd;
        private readonly IZalbezoTimer _timer;
        private readonly IStim _stim;
        private ERPState _state;
        /// <summary>
        /// Delay in ms between the end of the warning and the stimulus, or 0 when the warning lasts
        /// 1000 ms or more; the rest period subtracts it so non-oddball trials keep a 3000 ms
        /// cycle.
        /// </summary>
        private int _tGoTime;
        private readonly List<ERPModalityInfo> _modalityResults;
        private ERPModalityInfo _currentModality;
        /// <summary>
        /// Each map lists the indices of enabled stimuli for one modality and role and is built
        /// once by GenerateStimulationMap; selections index into them at a random position, so
        /// every map that gets used needs at least one entry.
        /// </summary>
        private readonly int[] _waitStimulationMapAudio;
        private readonly int[] _goStimulationMapAudio;
        private readonly int[] _noGoStimulationMapAudio;
        private readonly int[] _waitStimulationMapVisual;
        private readonly int[] _goStimulationMapVisual;
        private readonly int[] _noGoStimulationMapVisual;
        /// <summary>
        /// Position in the wait map chosen for the current warning; the non-oddball schemes reuse
        /// it so that a go stimulus repeats the warning stimulus and a no-go stimulus picks a
        /// different one.
        /// </summary>
        private int _warningMapIndex;
        /// <summary>
        /// Number of trials finished while the timer was still running; it is compared with
        /// NoMouseClickThreshold.
        /// </summary>
        private int _counter;
        /// <summary>
        /// Set on the first SubjectClicked change and never cleared, so the no-click abort only
        /// fires if no click at all has arrived in the session.
        /// </summary>
        private bool _responseReceived;
        private bool _isCurrentStimVisual;

        private int OddBallPeriod { get; }

        public ERPTaskEngine(ERPTaskBlockSettings settings, IZalbezoTimer timer, IStim stim) : base(settings)
        {
            _rnd = new Random();
            _modalityResults = new List<ERPModalityInfo>();
            _timer = timer;
            _stim = stim;
            _counter = 0;
            OddBallPeriod = settings.OddBallPeriod;

            _waitStimulationMapAudio = GenerateStimulationMap(settings.StimulationEnables.AudioTaskStimEnable.EnabledWaitStimulations);
            _goStimulationMapAudio = GenerateStimulationMap(settings.StimulationEnables.AudioTaskStimEnable.EnabledGoStimulations);
            _noGoStimulationMapAudio = GenerateStimulationMap(settings.StimulationEnables.AudioTaskStimEnable.EnabledNoGoStimulations);

            _waitStimulationMapVisual = GenerateStimulationMap(settings.StimulationEnables.VisualStimEnable.EnabledWaitStimulations);
            _goStimulationMapVisual = GenerateStimulationMap(settings.StimulationEnables.VisualStimEnable.EnabledGoStimulations);
            _noGoStimulationMapVisual = GenerateStimulationMap(settings.StimulationEnables.VisualStimEnable.EnabledNoGoStimulations);
        }

        /// <summary>
        /// Turns a sequence of enable flags into the positions of the true ones; for example, flags
        /// true, false, true, true give the map 0, 2, 3, and all-false flags give an empty map.
        /// </summary>
        private static int[] GenerateStimulationMap(IEnumerable<bool> enableStimulations)
        {
            var map = new List<int>(4);
            var i = 0;
            foreach (var enableStimulation in enableStimulations)
            {
                if (enableStimulation)
                    map.Add(i);
                ++i;
            }
            return map.ToArray();
        }

        protected override bool TaskLoopInitialWork()
        {
            var settings = (ERPTaskBlockSettings)Settings;
            // Creates a single-channel string stream of type Events with nominal rate 0
            // (irregular), using the unique name as both the stream name and the source id.
            var info = new StreamInfo(settings.ERPMarkerStreamUniqueName, "Events", 1, 0, channel_format_t.cf_string, settings.ERPMarkerStreamUniqueName);
            _markerOutlet = new StreamOutlet(info);

            _state = ERPState.Initial;
            _timer.Resolution = 0;
            // The first trial begins 6000 ms after the task loop starts; later intervals are set
            // per phase by the timer handler.
            _timer.Interval = 6000;
            _timer.Elapsed += _timerElapsed;

            // The stimulus device is initialised before the timer starts, so it is ready when the
            // first warning or stimulus is sent.
            _stim.Initialize();
            _timer.Start();

            return true;
        }

        /// <summary>
        /// Any name containing marker only pushes a plain marker, and every other name is handled
        /// as a response to the current trial. A response counts only once the stimulus has begun
        /// (Stim or Wait4TheNextWarning), and only the first one per trial is kept; it scores
        /// Correct on a go trial and False on a no-go trial.
        /// </summary>
        public override void PlayTimePropertyChanged(string propertyName, object value)
        {
            if (propertyName.Contains("marker"))
            {
                _sendMarker("marker", local_clock());
                return;
            }

            if (propertyName.Contains("SubjectClicked"))
                _responseReceived = true;
            
            switch (_state)
            {
                case ERPState.Wait4TheNextWarning:
                case ERPState.Stim:
                    // A positive ResponseTime means this trial already has its response stored.
                    if (_currentModality.ResponseTime > 0)
                        return;

                    var t = local_clock();
                    _currentModality.ResponseTime = t;
                    _currentModality.Result = _currentModality.Go ? ERPModalityResult.Correct : ERPModalityResult.False;

                    if (_isCurrentStimVisual)
                        _sendMarker(_currentModality.Go ? "VisCorrect34" : "VisFalse35", t);
                    else
                        _sendMarker(_currentModality.Go ? "AudCorrect24" : "AudFalse25", t);

                    break;
                case ERPState.Initial:
                case ERPState.Warning:
                case ERPState.Wait4Stim:
                    return;
                default:
                    throw new ArgumentOutOfRangeException();
            }

        }

        /// <summary>
        /// Publishes every collected trial result as metadata with DataRate -1, then stops and
        /// disposes the timer. Nulling the outlet turns any later _sendMarker call into a no-op,
        /// and failures are reported through RaiseExceptionEvt instead of being thrown.
        /// </summary>
        protected override void TaskCancelled()
        {
            try
            {
                OnMetaDataReady(new MetaDataEventArgs()
                {
                    ProcMetaData = new BlockMetaData()
                    {
                        DataRate = -1,
                        MetaData = new ERPTaskMetaData() { ModalityResults = _modalityResults }
                    }
                });

                _timer.Stop();
                _timer?.Dispose();
                _markerOutlet = null;
            }
            catch (Exception ex)
            {
                RaiseExceptionEvt(new TaskExceptionEventArgs() { Ex = ex });
            }
        }

        private void _ExecuteWarning()
        {
            // Picks visual with probability VisualStimProbability, since NextDouble lies in [0,
            // 1): a probability of 1 always gives visual, and 0 gives auditory unless NextDouble
            // returns exactly 0.
            _isCurrentStimVisual = _rnd.NextDouble() <= ((ERPTaskBlockSettings)Settings).VisualStimProbability;
            var randomPos = _rnd.NextDouble() * (_isCurrentStimVisual ? _waitStimulationMapVisual.Length : _waitStimulationMapAudio.Length);
            // Flooring a value in [0, length) gives a valid index; for a three-entry map, 0.7 × 3
            // = 2.1 selects index 2.
            _warningMapIndex = (int)Math.Floor(randomPos);
            var warningStim = _isCurrentStimVisual ? _waitStimulationMapVisual[_warningMapIndex] : _waitStimulationMapAudio[_warningMapIndex];
            _stim.SendWarning(_isCurrentStimVisual, warningStim);
            // Restarting with WarningOrStimTime makes the next tick end the warning.
            _timer.Stop();
            _timer.Interval = ((ERPTaskBlockSettings)Settings).WarningOrStimTime;
            _timer.Start();
            var t = local_clock();
            // Each non-oddball trial starts a fresh record here; the stimulus and response steps
            // fill in the rest.
            _currentModality = new ERPModalityInfo()
            {
                WarningTime = t,
                IsStimVisual = _isCurrentStimVisual
            };
            _sendMarker(_isCurrentStimVisual ? "VisWarning31" : "AudWarning21", t);
            _state = ERPState.Warning;
        }

        private void _ExecuteStim()
        {
            var erpTaskBlockSettings = (ERPTaskBlockSettings)Settings;
            // Go with probability GoProbability, drawn the same way as the modality.
            var go = _rnd.NextDouble() <= erpTaskBlockSettings.GoProbability;
            _currentModality.Go = go;
            int stim;
            // These two schemes draw from separate go and no-go maps; the other schemes draw both
            // kinds from the wait map relative to the warning stimulus.
            if (erpTaskBlockSettings.ERPTaskScheme == ERPTaskScheme.FixedTimingAuditory3x2 || erpTaskBlockSettings.ERPTaskScheme == ERPTaskScheme.OddballVisual2)
            {
                if (go)
                {
                    var randomPos = (int)Math.Floor(_rnd.NextDouble() * (_isCurrentStimVisual ? _goStimulationMapVisual.Length : _goStimulationMapAudio.Length));
                    stim = _isCurrentStimVisual ? _goStimulationMapVisual[randomPos] : _goStimulationMapAudio[randomPos];
                }
                else
                {
                    var randomPos = (int)Math.Floor(_rnd.NextDouble() * (_isCurrentStimVisual ? _noGoStimulationMapVisual.Length : _noGoStimulationMapAudio.Length));
                    stim = _isCurrentStimVisual ? _noGoStimulationMapVisual[randomPos] : _noGoStimulationMapAudio[randomPos];
                }
            }
            else
            {
                if (go)
                {
                    stim = _isCurrentStimVisual ? _waitStimulationMapVisual[_warningMapIndex] : _waitStimulationMapAudio[_warningMapIndex];
                }
                else
                {
                    // Chooses evenly among the wait entries other than the warning one. With four
                    // entries and warning index 2, randomPos falls in 0 to 2 and the increment
                    // moves 2 to 3, giving 0, 1 or 3.
                    var len = _isCurrentStimVisual ? _waitStimulationMapVisual.Length - 1 : _waitStimulationMapAudio.Length - 1;
                    var randomPos = (int)Math.Floor(_rnd.NextDouble() * len);
                    if (randomPos >= _warningMapIndex)
                        ++randomPos;
                    stim = _isCurrentStimVisual ? _waitStimulationMapVisual[randomPos] : _waitStimulationMapAudio[randomPos];
                }
            }
            _stim.SendStim(go, _isCurrentStimVisual, stim);
            _timer.Stop();
            _timer.Interval = erpTaskBlockSettings.WarningOrStimTime;
            _timer.Start();
            var t = local_clock();
            _currentModality.StimTime = t;
            // Selects one of the four public labels, first by modality, then by go or no-go.
            _sendMarker(_isCurrentStimVisual ? go ? MarkerLabelVisualGo : MarkerLabelVisualNoGo : go ? MarkerLabelAuditoryGo : MarkerLabelAuditoryNoGo, t);
            _state = ERPState.Stim;
        }

        /// <summary>
        /// Advances the trial state machine on each tick; exceptions, including the no-click abort,
        /// are caught and reported through RaiseExceptionEvt. While paused, ticks return without
        /// changing state, so the current phase continues once ticks are handled again.
        /// </summary>
        private void _timerElapsed(object sender, EventArgs eventArgs)
        {
            try
            {
                if (Paused)
                    return;

                var erpTaskBlockSettings = (ERPTaskBlockSettings)Settings;
                switch (_state)
                {
                    case ERPState.Initial:
                        // The oddball scheme has no warning: it creates the record itself with
                        // WarningTime -1 and goes straight to the stimulus.
                        if (erpTaskBlockSettings.ERPTaskScheme == ERPTaskScheme.OddballVisual2)
                        {
                            _isCurrentStimVisual = _rnd.NextDouble() <= ((ERPTaskBlockSettings)Settings).VisualStimProbability;
                            _currentModality = new ERPModalityInfo()
                            {
                                WarningTime = -1,
                                IsStimVisual = _isCurrentStimVisual
                            };
                            _ExecuteStim();
                        }
                        else
                        {
                            _ExecuteWarning();
                        }
                        break;
                    case ERPState.Warning:
                        _stim.CeaseWarningOrStim();
                        // With warnings of 1000 ms or longer the stimulus follows at once;
                        // otherwise a random delay of at least 50 ms is spent in Wait4Stim first.
                        if (erpTaskBlockSettings.WarningOrStimTime >= 1000)
                        {
                            _tGoTime = 0;
                            _ExecuteStim();
                        }
                        else
                        {
                            _timer.Stop();
                            _tGoTime = _generateGoTime_ms();
                            if (_tGoTime <= 50) _tGoTime = 50;
                            _timer.Interval = _tGoTime;
                            _timer.Start();
                            _state = ERPState.Wait4Stim;
                        }
                        break;
                    case ERPState.Wait4Stim:
                        _ExecuteStim();
                        break;
                    case ERPState.Stim:
                        _stim.CeaseWarningOrStim();
                        _timer.Stop();
                        if (erpTaskBlockSettings.ERPTaskScheme == ERPTaskScheme.OddballVisual2)
                        {
                            // Rest that spaces stimulus onsets OddBallPeriod apart, with a 10 ms
                            // floor; for example, a period of 1500 and a stimulus of 200 give 1300
                            // ms.
                            var t = OddBallPeriod - erpTaskBlockSettings.WarningOrStimTime;
                            if (t <= 10) t = 10;
                            _timer.Interval = t;
                            _timer.Start();
                            _state = ERPState.Wait4TheNextWarning;
                        }
                        else
                        {
                            // Rest that completes a 3000 ms trial: with WarningOrStimTime 200 and
                            // _tGoTime 400, 200 + 400 + 200 + 2200 = 3000. At 1000 ms _tGoTime is
                            // 0 and the rest is 1000 ms, and results under 10 ms are raised to 10.
                            var t = 3000 - 2 * erpTaskBlockSettings.WarningOrStimTime - _tGoTime;
                            if (t <= 10) t = 10;
                            _timer.Interval = t;
                            _timer.Start();
                            _state = ERPState.Wait4TheNextWarning;
                        }
                        break;
                    case ERPState.Wait4TheNextWarning:
                        {
                            // Without a response, a withheld no-go trial scores Correct and a go
                            // trial scores Missed.
                            if (_currentModality.ResponseTime <= 0)
                                _currentModality.Result = _currentModality.Go ? ERPModalityResult.Missed : ERPModalityResult.Correct;
                            _modalityResults.Add(_currentModality);
                            // Each finished trial emits a 1×1 block holding its zero-based
                            // position in the result list, and that position is also used as the
                            // index.
                            var dataCount = _modalityResults.Count - 1;
                            base.OnDataOutputReady(new DataOutputReadyEventArgs()
                            {
                                ProcResult = new DataFlow()
                                {
                                    Index = dataCount,
                                    Data = new double[1, 1] { { dataCount } }
                                }
                            });
                            // The next trial starts only while the timer reports running, so a
                            // timer stopped by TaskCancelled ends the loop here.
                            if (_timer.IsRunning)
                            {
                                _counter++;
                                // Aborts once more than NoMouseClickThreshold trials have finished
                                // without any click; the outer catch turns the exception into a
                                // task exception event.
                                if (!_responseReceived && _counter > erpTaskBlockSettings.NoMouseClickThreshold)
                                {
                                    throw new Exception("Task cancelled. No mouse clicks detected. Please check the mouse connection.");
                                }

                                if (erpTaskBlockSettings.ERPTaskScheme == ERPTaskScheme.OddballVisual2)
                                {
                                    _isCurrentStimVisual = _rnd.NextDouble() <= ((ERPTaskBlockSettings)Settings).VisualStimProbability;
                                    _currentModality = new ERPModalityInfo()
                                    {
                                        WarningTime = -1,
                                        IsStimVisual = _isCurrentStimVisual
                                    };
                                    _ExecuteStim();
                                }
                                else
                                {
                                    _ExecuteWarning();
                                }
                            }
                            break;
                        }
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
            catch (Exception ex)
            {
                RaiseExceptionEvt(new TaskExceptionEventArgs() { Ex = ex });
            }
        }

        /// <summary>
        /// Draws a delay in ms evenly from 0 to 1000 minus WarningOrStimTime and rounds it; with a
        /// 300 ms warning it falls in 0 to 700, so warning plus delay stays within 1000 ms.
        /// </summary>
        private int _generateGoTime_ms()
        {
            var warningTime = ((ERPTaskBlockSettings)Settings).WarningOrStimTime;
            return (int)Math.Round(_rnd.NextDouble() * (1000 - warningTime));
        }

        /// <summary>
        /// Pushes one string sample with an explicit LSL timestamp taken when the event was
        /// handled; it does nothing once the outlet is null.
        /// </summary>
        private void _sendMarker(string msg, double t)
        {
            _markerOutlet?.push_sample(new[] { msg }, t);
        }
    }

}
