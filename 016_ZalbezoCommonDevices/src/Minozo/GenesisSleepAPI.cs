/*
 * Drives a stimulator over a PCAN interface and reports its peak output current. Connect must run
 * first: it creates _api and picks hardware or software waveform generation from the FPGA
 * revision. Start then selects the device mode and starts a 100 ms timer, SetLevel changes the
 * amplitude, and Stop disables the output and discards the timer. Each tick stores the output
 * current in a 40-entry ring buffer and, once the buffer is full, raises NewStimValueEvt with the
 * largest absolute value. In software mode every tenth tick moves a four-step cycle forward: off,
 * positive level, off, negative level.
 */
using System;
using System.Threading.Tasks;
using System.Timers;
using Zalbezo.Common.Devices.Nordenix;
using Zalbezo.Common.DataTypes;
using Zalbezo.Common.DataTypes.Devices.Nordenix;
using Zalbezo.CascadeProcessing.Contracts;

namespace Zalbezo.Common.Devices.Minozo
{
    public class GenesisSleepAPI : NObject, IGenesisSleepAPI, IGenesisSleep
    {
        private GenesisAPI _api;
        private Timer _timer;
        private int _timerCounter;
        /// <summary>
        /// The ring buffer holds 40 readings, which covers 4 s at one reading per 100 ms tick.
        /// </summary>
        private const int CURR_BUF_SIZE = 40;
        private double[] _currentBuffer;
        private int _currentBufferIndex;
        /// <summary>
        /// This flag is set the first time the index wraps. Until then no event is raised, so the
        /// unfilled zeros in a new buffer never count toward the peak.
        /// </summary>
        private bool _bufferFull;

        /// <summary>
        /// Phase of the software cycle, from 0 to 3. Any other value throws inside the tick.
        /// </summary>
        private int _state;

        public double HWMethodDcLevelMilliAmps { get; set; }
        /// <summary>
        /// SetLevel only stores this value in software mode, so a new level takes effect at the
        /// next positive or negative step.
        /// </summary>
        private double _swMethodDcLevelMilliAmps;

        private enum WaveformGenerationMethod
        {
            UsingSoftware = 0,
            UsingHardware = 1
        }

        private WaveformGenerationMethod _waveformGenerationMethod;

        public void SetLevel(double newLevelmA)
        {
            SafeCall(() =>
            {
                switch (_waveformGenerationMethod)
                {
                    case WaveformGenerationMethod.UsingSoftware:
                        _swMethodDcLevelMilliAmps = newLevelmA;
                        break;
                    default:
                        HWMethodDcLevelMilliAmps = newLevelmA; // NOT USED
                        // In hardware mode the amplitude is written, the output is disabled, and
                        // the DDS outputs are enabled again. Resetting the index and _bufferFull
                        // means no event is raised until 40 readings taken after the change have
                        // filled the buffer.
                        _setHWBiphasicWaveformLevel(newLevelmA);
                        _api.EnableOutput(false);
                        _api.EnableDDSWaveformGeneratorsOutput();
                        _currentBufferIndex = 0;
                        _bufferFull = false;
                        break;
                }
            });
        }

        /// <summary>
        /// Converts mA to an amplitude code from 0 to 128. The level is clamped to 0.001–2.5 mA,
        /// then divided by 2.5 and by 1/128. For example, 1.0 mA gives 1.0/2.5*128 = 51.2, stored
        /// as 51. A level of 2.5 mA gives 128, and the 0.001 mA floor gives 0.0512, which truncates
        /// to 0.
        /// </summary>
        private void _setHWBiphasicWaveformLevel(double newLevelMilliAmps)
        {
            const double I_MAX = 2.5;                   // max current in mA
            const double DAC_STEP_SIZE = 1.0 / 128;
            const double OUTPUT_SCALE = I_MAX;

            if (newLevelMilliAmps < 0.001) newLevelMilliAmps = 0.001;
            if (newLevelMilliAmps > I_MAX) newLevelMilliAmps = I_MAX;
            var levelByte 
                = (byte)(newLevelMilliAmps / OUTPUT_SCALE / DAC_STEP_SIZE);
            if (levelByte > 128) levelByte = 128;
            _api.SetAmplitude(levelByte);
        }

        /// <summary>
        /// Tries each online PCAN interface in turn and keeps the first one that answers
        /// GetFPGARevision. An exception whose message contains "Invalid Message Type received"
        /// moves on to the next interface, and any other exception propagates. Returns null if no
        /// interface answered.
        /// </summary>
        public async Task<NordenixDevice> Connect()
        {
            NordenixDevice res = null;

            var intfs = NordenixCANBUSApiBase.GetOnlinePcanInterfaces();
            foreach (var chan in intfs)
            {
                try
                {
                    _api = new GenesisAPI(chan);
                    var fpgainfo = await _api.GetFPGARevision(0);
                    // FPGA revision 6 selects hardware generation. Every other revision uses the
                    // software cycle.
                    _waveformGenerationMethod =
                        fpgainfo == 6
                            ? WaveformGenerationMethod.UsingHardware
                            : WaveformGenerationMethod.UsingSoftware;
                    res = _api.ConnectedRequestedDevices[0];
                    break;
                }
                catch (Exception e)
                {
                    if (!e.Message.Contains("Invalid Message Type received"))
                        throw;
                    else
                    {
                        continue;
                    }
                }
            }

            return res;
        }

        /// <summary>
        /// Requires _api from Connect. Calling Start again first runs Stop, so only one timer is
        /// ever subscribed.
        /// </summary>
        public void Start()
        {
            if (_timer != null)
            {
                Stop();
            }
            _currentBuffer = new double[CURR_BUF_SIZE];
            _api.EnableOutput(false);
            if (_waveformGenerationMethod == WaveformGenerationMethod.UsingHardware)
            {
                _api.SelectMode(GenesisAPI.TDCSMode.SleepBiphasic);
                _api.EnableDDSWaveformGeneratorsOutput();
            }
            else
            {
                _api.SelectMode(GenesisAPI.TDCSMode.ContinuousDcValue);
            }
            // With AutoReset the timer fires every 100 ms, so ten ticks make the 1 s software
            // step.
            _timer = new Timer(100.0); // milliseconds
            _timer.Elapsed += TimerOnElapsed;
            _timer.AutoReset = true;
            _timer.Enabled = true;
        }

        private void TimerOnElapsed(object sender, ElapsedEventArgs e)
        {
            // A tick can arrive after Stop has nulled or disabled the timer, and these checks make
            // such a tick do nothing.
            if (_timer == null) return;
            if (!_timer.Enabled) return;

            async Task DoWork()
            {
                var out_curr = await _api.GetOutputCurrent();
                _currentBuffer[_currentBufferIndex] = out_curr;
                _currentBufferIndex++;
                if (_currentBufferIndex >= CURR_BUF_SIZE)
                {
                    _currentBufferIndex = 0;
                    _bufferFull = true;
                }
                if (_bufferFull)
                {
                    double maxAbsCurrentmA = 0.0;
                    for (int i = 0; i < CURR_BUF_SIZE; i++)
                    {
                        var absCurrentmA = Math.Abs(_currentBuffer[i]);
                        if (absCurrentmA > maxAbsCurrentmA) maxAbsCurrentmA = absCurrentmA;
                    }

                    NewStimValueEvt?.Invoke(this, maxAbsCurrentmA);
                }

                _timerCounter++;
                // Hardware mode returns here. In software mode the code below runs only when the
                // counter is a multiple of 10.
                if (_waveformGenerationMethod != WaveformGenerationMethod.UsingSoftware ||
                    _timerCounter % 10 != 0) return; // 1 s

                double current = 0.0;
                switch (_state)
                {
                    case 0:
                        break;
                    case 1:
                        current = _swMethodDcLevelMilliAmps;
                        break;
                    case 2:
                        break;
                    case 3:
                        current = -_swMethodDcLevelMilliAmps;
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }

                // The output is disabled at every step, so the off phases simply leave it
                // disabled. The on phases write the DC level and then enable the output again.
                _api.EnableOutput(false);
                if (current != 0)
                {
                    _api.UpdateDCLevel(current); // mA
                    _api.EnableDDSWaveformGeneratorsOutput();
                }

                _state++;
                if (_state >= 4)
                    _state = 0;
            }

            SafeCall<Task>(DoWork);
        }

        /// <summary>
        /// Stop unsubscribes the handler and nulls _timer, so late ticks return early. The output
        /// is disabled even when no timer was running, which requires _api to be set.
        /// </summary>
        public void Stop()
        {
            SafeCall(() =>
            {
                if (_timer != null)
                {
                    _timer.Elapsed -= TimerOnElapsed;
                    _timer.Enabled = false;
                    _timer.Dispose();
                    _timer = null;
                }
                _api.EnableOutput(false);
            });
        }

        public event EventHandler<double> NewStimValueEvt;

        /// <summary>
        /// Runs Release on a task. It does nothing if Connect never created _api.
        /// </summary>
        public async Task Disconnect()
        {
            await Task.Factory.StartNew(() =>
            {
                _api?.Release();
            });
        }

        /// <summary>
        /// Releases the device synchronously before the base disposal.
        /// </summary>
        public override void Dispose()
        {
            _api?.Release();

            base.Dispose();
        }
    }
}
