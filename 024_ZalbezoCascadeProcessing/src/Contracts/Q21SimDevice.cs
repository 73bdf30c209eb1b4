/*
 * Simulated Q21 device behind INordenixApi that produces synthetic cosine EEG. StartReceivingEEG
 * marks streaming as active and records the start time. Each ReceiveSingleEEGDataSample call then
 * advances a virtual clock by 4 ms, sleeping when called faster than that, and returns 20 channel
 * values computed at that virtual time. After AbortReceivingEEG, sample reads throw, and the clock
 * source and release calls do nothing.
 */
using System;
using System.Threading;
using Zalbezo.CoreUtils.Lsl;
using Zalbezo.CascadeProcessing.Engines.Sources;
using Zalbezo.Common.DataTypes.Devices.Nordenix;
using Zalbezo.Common.DataTypes.Enums;

namespace Zalbezo.CascadeProcessing.Contracts
{
    public class Q21SimDevice : INordenixApi
    {
        /// <summary>
        /// Set by StartReceivingEEG and cleared by AbortReceivingEEG; sample reads throw while it
        /// is false.
        /// </summary>
        private bool _streaming;
        /// <summary>
        /// Virtual time of the last returned sample. It is advanced by 4 ms per read rather than
        /// taken from the real clock.
        /// </summary>
        private DateTime _lastDataTime;

        private readonly TimeSpan _ms4;
        private readonly NordenixCapConnector _capConnector;
        private readonly int[] _canbusMap;

        public Q21SimDevice(NordenixCapConnector capConnector)
        {
            _capConnector = capConnector;

            _ms4 = TimeSpan.FromMilliseconds(4);
            // Maps each simulated channel index to its position in the returned array.
            _canbusMap = NordenixSourceConstants.NordenixCANBUSMap;
        }

        /// <summary>
        /// No-op, because the simulator has no ADC clock to configure.
        /// </summary>
        public void SetADCClockSource(ClockSyncType syncType)
        {

        }

        public void AbortReceivingEEG()
        {
            _streaming = false;
        }

        /// <summary>
        /// Reports Q21New rather than Q21_50_Hz, so NordenixApiHelper never counts it as
        /// sync-capable and never sets it to StandAlone.
        /// </summary>
        public NordenixDeviceType GetEEGDeviceType()
        {
            return NordenixDeviceType.Q21New;
        }

        public NordenixDevice GetEEGDevice()
        {
            var device = new NordenixDevice
            {
	            Type = NordenixDeviceType.Q21New,
	            Serial = 1,
	            FirmwareVersion = "100"
            };

            return device;
        }

        public int[] ReceiveSingleEEGDataSample(out ulong time)
        {
            if (!_streaming)
	            throw new Exception("EEG not started.");

            var delta = DateTime.Now - _lastDataTime;
            // The thread sleeps only when the virtual clock is less than 4 ms behind real time;
            // the fixed 4 ms sleep acts as a throttle rather than an exact wait.
            if (delta  < _ms4)
            {
                Thread.Sleep(4);
            }

            // Virtual time moves exactly 4 ms per sample, giving 250 samples per second. When the
            // caller lags, delta stays above 4 ms and reads return without sleeping until the
            // virtual clock catches up.
            _lastDataTime = _lastDataTime.Add(_ms4);

            // Timestamp in microseconds of the virtual time of day. For example, 00:00:01.004
            // gives 1004 ms, times 1000, which is 1,004,000.
            time = (UInt64)(_lastDataTime.TimeOfDay.TotalMilliseconds * 1000);

            return _sinusSignal();
        }

        private int[] _sinusSignal()
        {
            // Twenty channels are written through _canbusMap, so simulated channel i lands at its
            // mapped position. Any position the map never names stays zero, and an index of 20 or
            // more throws.
            var signal = new int[20];
            var tt = _lastDataTime.TimeOfDay.TotalSeconds;

            var amp = 223.6962133333332;

            // With the Front10_10 cap, all channels share one amplitude and channel i runs at 40 -
            // 2i Hz, that is 40, 38, and so on down to 2 Hz.
            if (_capConnector == NordenixCapConnector.Front10_10)
            {
                for (var i = 0; i < 20; i++)
                {
                    signal[_canbusMap[i]] = (int)(amp * Math.Cos(2 * Math.PI * (40 - 2 * i) * tt));
                }
            }
            else
            {
                // With other caps, channel i runs at 20 - i Hz, from 20 down to 1 Hz, with
                // amplitude (i+21)/20 times amp. For example, i=0 gives 1.05 amp and i=19 gives 2
                // amp; the int cast truncates toward zero.
                for (var i = 0; i < 20; i++)
                {
                    signal[_canbusMap[i]] = (int)((i+21) * amp / 20 * Math.Cos(2 * Math.PI * (20 - i) * tt));
                }
            }

                return signal;
        }

        public void Release()
        {
        }

        public double StartReceivingEEG()
        {
            _streaming = true;
            _lastDataTime = DateTime.Now;

            // Returns the LSL local clock reading taken when streaming starts.
            return liblsl.local_clock();
        }
    }
}
