/*
 * Streams EEG from one or more devices as a single source. Each loop pass reads one sample per
 * device, aligns the samples by timestamp, scales them by device type, and writes them into one
 * column of a channel-by-sample block. NewEEGData is raised once the block holds _samplesPerTick
 * columns. The constructor fixes the device list and scale factors, StartEEGStream sets the clock
 * source, starts reception and runs the loop on a task, Pause and Resume gate the copying, and
 * Dispose ends the loop and aborts reception. Separate locks guard the pause flag, the end flag,
 * and the device APIs.
 */
using System.Threading;
using Zalbezo.Common.DataTypes.Devices.Nordenix;
using System;
using System.Collections.Generic;
using Zalbezo.CascadeProcessing.Contracts;
using Zalbezo.CascadeProcessing.Engines.Sources;
using Zalbezo.CoreUtils.Helpers;
using System.Linq;
using System.Threading.Tasks;

namespace Zalbezo.Common.Devices.Minozo
{
    /// <summary>
    /// An EEG data source that uses NordenixAPI/Minozo package
    /// </summary>
    public class NFEEGSource : IEEGDataSource
    {
        public event EventHandler<InletResolvedEventArgs> Resolved;
        public event EventHandler<SourceDataEventArgs> NewEEGData;
        public event EventHandler<MessageFromSourceEventArgs> MessageFromSource;
        public event EventHandler<TaskExceptionEventArgs> ExceptionOccurred; 

        /// <summary>
        /// Each device owns 20 consecutive rows: device i fills rows i*20 through i*20+19.
        /// </summary>
        private const int NChannels = 20;
        private const double KarmaChannelScaler = 0.040233115106831;
        private const double ProtonChannelScaler = 0.044703483581543;
        private const double ElektaChannelScaler = 0.020873221905779;

        private Task _eegStreamTask;
        private readonly List<INordenixApi> _nordenixApis;
        private readonly bool _useSyncCable, _clockSyncPossible;
        private readonly int _nDevice;
        private readonly int _samplesPerTick;
        private bool _streamTaskEndRequest;
        private bool _isPaused;
        private readonly object _pauseLock, _streamTaskEndRequestLock, _apiLock;
        /// <summary>
        /// Set to -1 before any sample arrives. After that it is the column to write next in the
        /// current block.
        /// </summary>
        private int _sampleIndex;
        /// <summary>
        /// A new array is allocated at the start of each block, so an array already handed to
        /// NewEEGData is never written again.
        /// </summary>
        double[,] _dataArr;
        private readonly List<double> _scaleFactors;

        /// <summary>
        /// Reads one sample from every device. Any device whose timestamp trails the newest by more
        /// than 2153 is read again until it catches up. For example, with timestamps 10000 and 7000
        /// the gap is 3000, so the second device is re-read. A null read throws, which faults the
        /// stream task.
        /// </summary>
        private List<int[]> _receiveSingleSample()
        {
            var dataList = new List<int[]>(_nDevice);
            var tsList = new ulong[_nDevice];
            for (var i = 0; i < _nDevice; i++)
            {
                var data = _nordenixApis[i].ReceiveSingleEEGDataSample(out var ts);
                if (data == null) 
                    throw new Exception("Data read timeout");
                dataList.Add(data);
                tsList[i] = ts;
            }
            var maxTs = tsList.Max();
            for (var i = 0; i < _nordenixApis.Count; i++)
            {
                while (maxTs - tsList[i] > 2153UL)
                {
                    var data = _nordenixApis[i].ReceiveSingleEEGDataSample(out var ts);
                    if (data == null) 
                        throw new Exception("Data read timeout");
                    // A re-read timestamp beyond maxTs is clamped to maxTs. That sets the gap to
                    // 0, so the loop for this device ends.
                    if (ts > maxTs) ts = maxTs;
                    tsList[i] = ts;
                    dataList[i] = data;
                }
            }
            return dataList;
        }

        /// <param name="nordenixApis">List of interfaces using which EEG has to be streamed. The streams are synced</param>
        /// <param name="useSyncCable">If true, the clocksource of the slave devices will be set to "external SMA cable". This will not work on pre-Proton RX devices. The master interfaces clock source is always "internal onboard crystal", regardless of this setting.</param>
        public NFEEGSource(List<INordenixApi> nordenixApis, bool useSyncCable)
        {
            // A null list and an empty list both throw ArgumentNullException.
            if (CollectionHelper.IsNullOrEmpty(nordenixApis))
            {
                throw new ArgumentNullException(nameof(nordenixApis));
            }
            _useSyncCable = useSyncCable;
            // Whether clock sync is possible is decided once here, from the devices in the list.
            _clockSyncPossible = NordenixApiHelper.ClockSyncAvailable(
                    nordenixApis.Select(api => api.GetEEGDevice()).ToList());
            _pauseLock = new object();
            _streamTaskEndRequestLock = new object();
            _apiLock = new object();
            lock (_apiLock)
            {
                _nordenixApis = nordenixApis;
                _nDevice = nordenixApis.Count;
            }

            // The chunk size computed from 256 and 50 sets the number of columns in each block,
            // and so how often NewEEGData fires.
            _samplesPerTick = 
                TimingHelpers.CalcSamplesPerChunk(256, 50, out _);

            _sampleIndex = -1;
            
            // One scale factor per device, in the same order as _nordenixApis; unknown device
            // types use the Elekta factor.
            _scaleFactors = new List<double>(_nDevice);
            lock (_apiLock)
            {
                foreach (var nApi in _nordenixApis)
                {
                    var type = nApi.GetEEGDeviceType();
                    switch (type)
                    {
                        case NordenixDeviceType.KarmaRx:
                            _scaleFactors.Add(KarmaChannelScaler);
                            break;
                        case NordenixDeviceType.KarmaRxProton:
                        case NordenixDeviceType.KarmaRprotonCog:
                            _scaleFactors.Add(ProtonChannelScaler);
                            break;
                        default:
                            _scaleFactors.Add(ElektaChannelScaler);
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// The token may be null. If it is already cancelled, nothing is started.
        /// </summary>
        public void StartEEGStream(CancellationTokenSource ct)
        {
            if (ct is { IsCancellationRequested: true })
                return;
            lock (_apiLock)
            {
                // The ADC clock source is set before any device starts receiving.
                NordenixApiHelper.SetADCClockSource(_nordenixApis,
                    _clockSyncPossible, _useSyncCable);

                foreach (var nApi in _nordenixApis)
                {
                    nApi.StartReceivingEEG();
                }
            } //ReceiveSingleEEGDataSample() blocks for a while, so locks are released before the blocking function call
            
            // If cancellation arrives while reception is starting, every device's reception is
            // aborted.
            if (ct is { IsCancellationRequested: true })
            {
                lock (_apiLock)
                {
                    foreach (var nApi in _nordenixApis)
                    {
                        nApi.AbortReceivingEEG();
                    }
                }
            }

            _eegStreamTask = Task.Factory.StartNew(() =>
            {
                while (true)
                {
                    bool taskEndRequest;
                    List<int[]> rawData;
                    bool isPaused;
                    int channelsTotal;
                    // The end flag is checked only between samples, so a blocking read delays the
                    // exit.
                    lock (_streamTaskEndRequestLock)
                        taskEndRequest = _streamTaskEndRequest;
                    if (taskEndRequest)
                        break;
                    lock (_apiLock)
                    {
                        // The read holds _apiLock, so any other code that takes this lock waits
                        // until the read finishes.
                        rawData = _receiveSingleSample();
                    }
                    // The first sample moves the index from -1 to 0, which triggers the block
                    // allocation below.
                    if (_sampleIndex < 0)
                        _sampleIndex = 0;
                    lock (_pauseLock)
                        isPaused = _isPaused;
                    // While paused, samples are still read from the devices and then dropped. The
                    // partly filled block keeps its column position for when streaming resumes.
                    if (isPaused) continue;
                    channelsTotal = _nDevice * NChannels;
                    if (_sampleIndex == 0)
                        _dataArr = new double[channelsTotal, 
                            _samplesPerTick];
                    for (var i = 0; i < _nDevice; i++)
                    {
                        for (var j = 0; j < NChannels; j++)
                        {
                            // Each device fills its own block of 20 rows, and NordenixCANBUSMap
                            // reorders the raw CAN channel indices.
                            _dataArr[i * NChannels + j, 
                                _sampleIndex] = rawData[i]
                                    [NordenixSourceConstants.NordenixCANBUSMap[j]] 
                                      * _scaleFactors[i];
                        }
                    }
                    _sampleIndex++;
                    // For example, with 5 samples per tick, columns 0 to 4 are filled, the fifth
                    // sample raises the event, and the next sample allocates a new block.
                    if (_sampleIndex >= _samplesPerTick)
                    {
                        NewEEGData?.Invoke(this, new SourceDataEventArgs
                            {Data = _dataArr});
                        _sampleIndex = 0;
                    }
                }
            });
            // If the loop faults, for example on a read timeout, its AggregateException is passed
            // to ExceptionOccurred.
            _eegStreamTask.ContinueWith(t =>
            {
                ExceptionOccurred?.Invoke(this, new TaskExceptionEventArgs() { Ex = t.Exception });
            }, TaskContinuationOptions.OnlyOnFaulted);
        }


        public void Pause()
        {
            lock (_pauseLock)
            {
                _isPaused = true;
            }
        }

        public void Resume()
        {
            lock (_pauseLock)
            {
                _isPaused = false;
            }
        }

        /// <summary>
        /// The end flag is signalled only if the task is Running. Dispose waits up to 1 s and
        /// throws if the loop has not ended; in that case reception is not aborted.
        /// </summary>
        public void Dispose()
        {
            if (_eegStreamTask != null && _eegStreamTask.Status ==
                TaskStatus.Running)
            {
                lock (_streamTaskEndRequestLock)
                    _streamTaskEndRequest = true;
                if (_eegStreamTask.Wait(1000))
                {
                    _eegStreamTask.Dispose();
                }
                else
                {
                    throw new Exception("eeg stream task stuck.");
                }
            }
            lock (_apiLock)
            {
                foreach (var nApi in _nordenixApis)
                {
                    nApi.AbortReceivingEEG();
                }
            }
        }
    }
}
