/*
 * Main-process side of an EEG and impedance source. It decodes child messages by their first-byte
 * code. A Resolved message carries the sampling rate and channel count, sets the flag that both
 * Start methods wait on for up to 5 s, and raises Resolved. Each stream message holds one float32
 * per channel. These are gathered into a channels-by-samplesPerTick block, and each full block
 * goes out through NewEEGData or NewImpedanceData, depending on which Start ran last. Codes not
 * handled here go to the derived IPCEEGNewIncomingMessageFromChild.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Zalbezo.CascadeProcessing.Contracts;
using Zalbezo.CoreUtils.Helpers;

namespace Zalbezo.Common.IPC
{
    public abstract class IPCEEGSourceMainProcessBase : IPCMainProcessBase, IEEGDataSource, IImpedanceSource
    {
        private int _samplingRate;
        private int _channelCount;
        private int _samplesPerTick;
        private int _sampleIndex;
        private double[,] _samples;
        private readonly object _resolvedLock;
        private readonly int _updatePeriod;
        private bool _resolved;
        private bool _paused;
        private bool _impedanceMode;

        public event EventHandler<SourceDataEventArgs> NewEEGData;
        public event EventHandler<InletResolvedEventArgs> Resolved;
        public event EventHandler<SourceDataEventArgs> NewImpedanceData;
        public event EventHandler<MessageFromSourceEventArgs> MessageFromSource;

        public override void OnChildProcessExit(int exitCode)
        {
            // Exit code 0 counts as a normal end and raises nothing; any other code goes to
            // OnChildProcessErrorExit.
            if (exitCode == 0)
                return;

            OnChildProcessErrorExit(exitCode);
        }

        public override void IPCChannelOnTaskExceptionOccurred(object sender, TaskExceptionEventArgs taskExceptionEventArgs)
        {
            RaiseExceptionOccurred(taskExceptionEventArgs);
        }

        protected abstract void OnChildProcessErrorExit(int exitCode);

        protected override void IPCChannelNewIncomingMessage(object sender, IPCMsgReceivedEventArgs evtArgs)
        {
            var msg = evtArgs.Msg;
            var msgCode = (EEGSourceIPCMessageCodes)msg[0];
            switch (msgCode)
            {
                case EEGSourceIPCMessageCodes.Resolved:
                    // Layout is the code byte, then an Int32 sampling rate at bytes 1–4, then an
                    // Int32 channel count at bytes 5–8, read in host byte order.
                    _samplingRate = BitConverter.ToInt32(msg, 1);
                    _channelCount = BitConverter.ToInt32(msg, 5);
                    // The block width per tick comes from the sampling rate and the update period
                    // given to the constructor.
                    _samplesPerTick = TimingHelpers.CalcSamplesPerChunk(_samplingRate,
                        _updatePeriod, out double _);
                    lock (_resolvedLock)
                    {
                        _resolved = true;
                    }
                    var evtargs = new InletResolvedEventArgs()
                    {
                        Success = true,
                        ChannelCount = _channelCount,
                        SamplingRate = _samplingRate
                    };
                    Resolved?.Invoke(this, evtargs);
                    break;
                case EEGSourceIPCMessageCodes.LoginResult:
                    // The Int32 at offset 1 is either 0, meaning login failed, or a value reported
                    // as the firmware number.
                    var result = BitConverter.ToInt32(msg, 1);
                    var messageFromSourceEventArgs = new MessageFromSourceEventArgs
                    {
                        Message = result == 0 ? "Login Failed." : "Firmware Number: " + result
                    };
                    MessageFromSource?.Invoke(this, messageFromSourceEventArgs);
                    break;
                case EEGSourceIPCMessageCodes.EEGStream:
                case EEGSourceIPCMessageCodes.ImpedanceStream:
                    // Frames that arrive while paused are dropped, not buffered.
                    if (_paused)
                        break;
                    // Each value takes 4 bytes after the code byte. With 8 EEG channels a frame
                    // must be 1 + 8*4 = 33 bytes, and an impedance frame, with its fixed 19
                    // values, must be 77 bytes.
                    var expectedLength = (msgCode == EEGSourceIPCMessageCodes.EEGStream) ? _channelCount
                        : 19;
                    if (msg.Length != 1 + expectedLength*4)
                    {
                        RaiseExceptionOccurred(new TaskExceptionEventArgs
                        {
                            Ex = new Exception("Unexpected EEG data stream length.")
                        });
                        break;
                    }

                    var valueCount = (msg.Length-1)/4;

                    // The buffer is allocated on the first frame and again whenever the per-frame
                    // value count changes.
                    if (_samples == null || _samples.GetLength(0) != valueCount)
                        _samples = new double[valueCount, _samplesPerTick];

                    for (var channel = 0; channel < valueCount; channel++)
                    {
                        // Each frame fills one column of the [channel, sample] array.
                        _samples[channel, _sampleIndex] = BitConverter.ToSingle(msg, 1 + channel * 4);
                    }
                    _sampleIndex++;
                    // With _samplesPerTick = 25, the 25th frame fills column 24, the index reaches
                    // 25, and the block is emitted.
                    if (_sampleIndex < _samplesPerTick)
                        break;

                    // The target event depends on the last Start call, not on the frame's own
                    // code.
                    if (_impedanceMode)
                    {
                        var eventParam = new SourceDataEventArgs
                        {
                            Data = _samples
                        };
                        NewImpedanceData?.Invoke(this, eventParam);
                    }
                    else
                    {
                        var eventParam = new SourceDataEventArgs
                        {
                            Data = _samples
                        };
                        NewEEGData?.Invoke(this, eventParam);
                    }
                    // A fresh array is allocated after emitting, so the block a subscriber
                    // received is never overwritten by later frames.
                    _samples = new double[valueCount, _samplesPerTick];
                    _sampleIndex = 0;
                    break;
                default:
                    IPCEEGNewIncomingMessageFromChild(sender, evtArgs);
                    break;
            }

        }

        protected abstract void IPCEEGNewIncomingMessageFromChild(object sender, IPCMsgReceivedEventArgs evtArgs);

        protected IPCEEGSourceMainProcessBase(string childProcessName, string args, int updatePeriod) : 
            base(childProcessName, args)
        {
            _resolvedLock = new object();
            _updatePeriod = updatePeriod;
        }

        public override void Dispose()
        {
            // Pausing first makes the child stop streaming and makes this class drop frames before
            // base Dispose sends the exit byte and tears down the process and channel.
            Pause();
            base.Dispose();
        }

        /// <summary>
        /// Polls the resolved flag every 100 ms for at most 50 polls (5000 ms). A resolve that
        /// lands during the final sleep is no longer checked. Cancellation returns false without
        /// raising anything.
        /// </summary>
        private bool _waitForResolve(CancellationTokenSource ct)
        {
            var sleepDuration = 0;
            while (sleepDuration < 5000)
            {
                lock (_resolvedLock)
                {
                    if (_resolved)
                        break;
                }
                sleepDuration += 100;
                Thread.Sleep(100);
                if (ct != null && ct.IsCancellationRequested)
                    return false;
            }

            // sleepDuration is below 5000 only when the loop broke on the resolved flag.
            if (sleepDuration < 5000) 
                return true;

            //raise resolved event with isSuccess = false, if taking more than 5 seconds
            Task.Factory.StartNew(() =>
            {
                Resolved?.Invoke(this, new InletResolvedEventArgs()
                {
                    Success = false
                });
            });
            return false;
        }

        public void Pause()
        {
            SendMessageToChild(new[] { (byte)EEGSourceIPCMessageCodes.Pause });
            // The flag is set after the pause request, and Resume clears it before resuming, so
            // frames sent right after a resume are not dropped.
            _paused = true;
        }

        public void Resume()
        {
            _paused = false;
            SendMessageToChild(new[] { (byte)EEGSourceIPCMessageCodes.Resume });
        }

        public void StartImpedanceStream(CancellationTokenSource ct)
        {
            if(!_waitForResolve(ct))
                return;

            SendMessageToChild(new [] {(byte) EEGSourceIPCMessageCodes.StartImpedance});
            _impedanceMode = true;
        }

        public void StartEEGStream(CancellationTokenSource ct)
        {
            if (!_waitForResolve(ct))
                return;

            SendMessageToChild(new [] {(byte) EEGSourceIPCMessageCodes.Start});
            _impedanceMode = false;
        }
    }
}
