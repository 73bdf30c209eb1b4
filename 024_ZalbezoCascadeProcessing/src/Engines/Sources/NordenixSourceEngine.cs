/*
 * Acquires EEG from one or more Nordenix devices, one sample per device on each DoIdleWork call,
 * and collects the samples into chunks whose length TimingHelpers derives from the 256 Hz rate and
 * 40 ms. With several devices the samples are first aligned by device time stamps. Channels are
 * reordered through a fixed map and multiplied by a per-device-type factor, and each device fills
 * its own block of 20 rows. The first sample publishes the rate and a local-clock start time, and
 * each finished chunk queues a local-clock stamp with the optional network publisher. Pause aborts
 * reception on every device; resume resets the publisher's stamp queue, sets the ADC clock source
 * and restarts reception.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Zalbezo.CascadeProcessing.Contracts;
using Zalbezo.CascadeProcessing.Settings.Sources;
using Zalbezo.Common.DataTypes.Devices.Nordenix;
using Zalbezo.CoreUtils.Helpers;
using Zalbezo.CoreUtils.Lsl;

namespace Zalbezo.CascadeProcessing.Engines.Sources
{

    public static class NordenixSourceConstants
    {
        /// <summary>
        /// Used as the rate for every device: it is published as DataRate, sets the chunk length
        /// and gives the one-sample offset of T0.
        /// </summary>
        public const double NordenixSamplingRate = 256.0;

        /// <summary>
        /// Each device fills this many consecutive output rows whatever its type, so device d
        /// occupies rows d*20 to d*20+19.
        /// </summary>
        public const int Q21ChannelCount = 20;

        public const ulong TsMargin = 2153UL; // maximum sample delay of two eeg data samples

        /// <summary>
        /// Output channel i reads raw entry NordenixCANBUSMap[i]; e.g. output 0 reads raw entry 17
        /// and output 10 reads raw entry 0. The 20 entries match Q21ChannelCount, so every raw
        /// sample must have at least 20 values.
        /// </summary>
        public static readonly int[] NordenixCANBUSMap =
        {
            17,
            18,
            8,
            16,
            10,
            9,
            12,
            11,
            14,
            13,
            0,
            15,
            1,
            2,
            3,
            4,
            6,
            5,
            7,
            19
        };
    }

    /// <summary>
    /// Local-clock start time of the first sample, sent once when acquisition begins.
    /// </summary>
    public class LocalTimeMetaData
    {
        public double T0 { get; set; }
    }
    public class NordenixSourceEngine:ProcessingBlockBase,IPeakCrossing
    {
        /// <summary>
        /// Columns per output chunk; DoIdleWork returns data only after this many samples.
        /// </summary>
        private readonly int _samplesPerTick;

        private readonly List<INordenixApi> _apis;

        private readonly INetworkPublisher _networkPublisher;

        /// <summary>
        /// A fresh array is allocated at the start of every chunk, so an array already returned is
        /// never written again.
        /// </summary>
        private double[,] _dataArr;
        private List<double> _scaleFactors;

        /// <summary>
        /// -1 before the first sample; afterwards the column of _dataArr to write next.
        /// </summary>
        private int _sampleIndex;

        /// <summary>
        /// The last two raw values of entry 0 of the first device; starting at {1, 1} means the
        /// first sample cannot trigger a peak.
        /// </summary>
        private readonly double[] _oldSample;

        /// <summary>
        /// Computed once at construction and passed to the ADC clock setup on every start.
        /// </summary>
        private readonly bool _clockSyncPossible;

        public NordenixSourceEngine(NordenixSourceSettings settings,List<INordenixApi> nordenixApis,INetworkPublisher networkPublisher) : base(settings)
        {
            _oldSample = new[] {1d, 1d};
            _apis = nordenixApis;
            _clockSyncPossible = NordenixApiHelper.ClockSyncAvailable(_apis.Select(api => api.GetEEGDevice()).ToList()); // this works begause api are already resolved
            _networkPublisher = networkPublisher;
            _samplesPerTick = TimingHelpers.CalcSamplesPerChunk((int) NordenixSourceConstants.NordenixSamplingRate, 40, out var _);
            // Because the handler is async, resume returns to the raiser at the first await, so
            // the raiser does not wait for the devices to start.
            PlayPause += async (_,  args) =>
                         {
                             if (args.Paused)
                             {
                                
                                     _abort();
                             } else
                             {
                                 await _startEEG();
                             }
                         };

            
        }

        
        private async Task _startEEG()
        {
            _networkPublisher?.ResetTimeStampQueue(); // Otherwise the time info gets confused/out of sync

            var thisSettings = (NordenixSourceSettings) Settings;
             
            // The clock source is set for all devices before any of them starts receiving.
            await NordenixApiHelper.SetADCClockSource(_apis, _clockSyncPossible, thisSettings.UseSyncCable);

            foreach (var api in _apis)
            {
                api.StartReceivingEEG();
            }
            
          
        }

        private void _abort()
        {
            foreach (var api in _apis)
            {
                api.AbortReceivingEEG();
            }
            
        }

        /// <summary>
        /// Reads one sample from each device in order; with several devices, any device whose stamp
        /// trails the newest by more than TsMargin is read forward, discarding samples. Returns one
        /// raw array per device, in device order.
        /// </summary>
        private List<int[]> _receiveSingleSample()
        {

            var result = new List<int[]>(_apis.Count);
            var tss =new UInt64[_apis.Count]; // time stamps
            for (var devIndex = 0; devIndex < _apis.Count; devIndex++)
            {
                var data =_apis[devIndex].ReceiveSingleEEGDataSample(out var ts);
                // A null sample means the read timed out; it aborts the whole read, including
                // samples already taken from earlier devices.
                if (data == null)
                {
                    throw new Exception("Data read timeout");
                }
                result.Add(data);
                tss[devIndex] = ts;
            }

            // If we have more than one device, we have to wait until they are synchronized
            // once this is achieved, the sample indexes (which we have no way of controlling otherwise)
            // will be the same for each device during transmission

            //first find the maximum (ts are in the order of ms)
            var maxTs = tss.Max();

            for (var devIndex = 0; devIndex < _apis.Count; devIndex++)
            {
                // Since maxTs is the largest stamp, this unsigned difference cannot wrap. E.g.
                // with stamps 10000 and 5000 the second device is 5000 behind, more than 2153, so
                // it is read until its stamp is within 2153 of 10000. A single device never enters
                // the loop.
                while (maxTs - tss[devIndex] > NordenixSourceConstants.TsMargin)
                {
                    var dataTmp = _apis[devIndex].ReceiveSingleEEGDataSample(out var tsTmp);
                    if (dataTmp == null)
                    {
                        throw new Exception("Data read timeout");
                    }
                    // Clamping a newer stamp to maxTs ends the loop for this device and keeps
                    // maxTs fixed for the others.
                    if (tsTmp > maxTs)
                    {
                        tsTmp = maxTs;
                    }

                    tss[devIndex] = tsTmp;
                    result[devIndex] = dataTmp;

                }

            }

           
            return result;
        }
        public event EventHandler<PeakXingEvtArgs> PeakCrossing;
        /// <summary>
        /// Stops and releases every device, then disposes the network publisher if there is one.
        /// </summary>
        protected override void TaskCancelled()
        {
            foreach (var t in _apis)
            {
                t.AbortReceivingEEG();
                t.Release();
            }

            _networkPublisher?.Dispose();
        }

        protected override bool TaskLoopInitialWork()
        {
            // -1 marks the next sample as the first, which triggers the start-time metadata.
            _sampleIndex = -1;
            _scaleFactors = new List<double>(_apis.Count);

            foreach (var api in _apis)
            {
                var type = api.GetEEGDeviceType();

                // Raw integer readings are multiplied by the factor chosen here; every type other
                // than the three listed shares the last factor.
                switch (type)
                {
                    case NordenixDeviceType.Q21:
                        _scaleFactors.Add(0.040233115106831);
                        break;
                    case NordenixDeviceType.qeeg8rev1M:
                    case NordenixDeviceType.qeeg8rev1L:
                        _scaleFactors.Add(0.044703483581543);
                        break;
                    default:
                        _scaleFactors.Add(0.020873221905779);
                        break;
                }
            }

            // Blocks the task loop until the devices have started; a failure there surfaces from
            // Wait as an AggregateException.
            _startEEG().Wait();


            return true;
        }


        protected override double[,] DoIdleWork()
        {
            var thisSettings = (NordenixSourceSettings)Settings;
            var data = _receiveSingleSample();

            if (_sampleIndex < 0)
            {
                //receiving the first sample
                var t0 = liblsl.local_clock();
                // T0 is one sample period (1/256 s, about 3.9 ms) before the clock reading taken
                // when the first sample arrives.
                OnMetaDataReady(new MetaDataEventArgs
                {
                    ProcMetaData = new BlockMetaData
                    {
                        DataRate = NordenixSourceConstants.NordenixSamplingRate,
                        MetaData = new LocalTimeMetaData() { T0 = t0 - (1.0 / NordenixSourceConstants.NordenixSamplingRate) }
                    }
                });
                _sampleIndex = 0;
            }

            // Uses raw entry 0 of the first device before mapping and scaling. It fires when the
            // middle of three consecutive values is above both of its neighbours; e.g. 3, 5, 4
            // fires but 3, 5, 5 does not.
            if (thisSettings.EnablePeakCrossingEvent)
            {
                var newSample = data[0][0];
                if (_oldSample[0] < _oldSample[1] && newSample < _oldSample[1])
                {
                    PeakCrossing?.Invoke(this, new PeakXingEvtArgs());
                }
                _oldSample[0] = _oldSample[1];
                _oldSample[1] = newSample;
            }

            // Rows are allocated at 20 per device for every device type, e.g. two devices give 40
            // rows.
            var nch = _apis.Count * NordenixSourceConstants.Q21ChannelCount;



            if (_sampleIndex == 0)
            {
                _dataArr = new double[nch, _samplesPerTick];
            }

            for (var iDevice = 0; iDevice < _apis.Count; iDevice++)
            {
                
                for (var iCh = 0; iCh < NordenixSourceConstants.Q21ChannelCount; iCh++)
                {
                    // Output row d*20+i gets raw entry NordenixCANBUSMap[i] of device d times that
                    // device's factor; e.g. device 1 with i = 0 writes row 20 from raw entry 17.
                    _dataArr[iDevice * NordenixSourceConstants.Q21ChannelCount + iCh, _sampleIndex] =  
                        data[iDevice][NordenixSourceConstants.NordenixCANBUSMap[iCh]] // reordering channels
                    * _scaleFactors[iDevice]; // scaling
                }
            }

            _sampleIndex++;

            // Null means no chunk this call; only every _samplesPerTick-th call returns data.
            if (_sampleIndex < _samplesPerTick)
            {
                return null;
            }

            _sampleIndex = 0;

            // One local-clock stamp is queued for each returned chunk, taken when the chunk is
            // complete.
            _networkPublisher?.FeedTimeStamp(liblsl.local_clock());
            
           
            return _dataArr;
        }

    }
}
