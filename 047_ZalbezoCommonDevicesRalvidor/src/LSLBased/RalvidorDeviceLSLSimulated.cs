/*
 * Simulates an EEG amplifier behind the IRalvidorLSL contract, so callers can connect, start and
 * stop without hardware. Connect fills a fixed set of device properties and marks the device
 * connected. Start launches a background loop that calls _acquireData every 40 ms until it sees
 * the stop signal. Each tick either raises ImpedanceEvent with random per-channel values or pushes
 * a chunk of random samples to an LSL outlet that is built on first use, then raises
 * DataAcquiredEvent. StopAndDisconnect raises the stop signal, waits for the loop to clear the
 * started flag and disposes the outlet; Disconnect stops first if needed and then drops the
 * connection marker.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Zalbezo.Common.DataTypes.Devices.Ralvidor;

namespace Zalbezo.Common.Devices.Ralvidor.LSLBased
{
    /// <summary>
    /// Selects what each acquisition tick produces: Impedance raises impedance values, and the
    /// other two modes stream random samples.
    /// </summary>
    public enum RalvidorMode
    {
        EEG,
        TestSignal,
        Impedance
    }

    /// <summary>
    /// Lifecycle contract: Connect, then Start, then StopAndDisconnect or Disconnect; AddMessage
    /// receives status text.
    /// </summary>
    public interface IRalvidorLSL
    {
        bool Connect(bool verbose, out RalvidorDeviceProperties deviceProperties);
        void Start(RalvidorMode ralvidorMode, double samplingFreq, ReferenceMode referenceMode);
        void StopAndDisconnect();
        void Disconnect();
        void AddMessage(string message);
    }

    public abstract class RalvidorDeviceLSLSimulated : RalvidorDeviceLSLBase, IRalvidorLSL
    {
        /// <summary>
        /// Plain object used only as a connected marker: null means not connected, and Start and
        /// StopAndDisconnect refuse to run while it is null.
        /// </summary>
        private object _deviceSimulated;

        /// <summary>
        /// Thirty-four labels whose order fixes both the channel count and the column order of
        /// every pushed chunk.
        /// </summary>
        private static string[] RalvidorChannels = new string[]
        {
            "FP1", "FP2", "F7", "F3", "FZ", "F4", "F8", "T3", "C3", "CZ", "C4", "T4", "T5", "P3", "PZ", "P4", "T6", "O1", "O2",
            "FPZ", "OZ", "PG1", "PG2", "NZ", "BIO1", "BIO2", "BIO3", "BIO4", "BIO5", "BIO6", "BIO7", "BIO8", "AADIF", "EVENT"
        };

        public bool Connect(bool verbose, out RalvidorDeviceProperties deviceProperties)
        {
            deviceProperties = new RalvidorDeviceProperties();

            // The marker is set before the started check, so a refused call still leaves the
            // device marked as connected.
            _deviceSimulated = new object();

            if (StartedFlag)
            {
                AddMessage("Already started. Stop and disconnect first.");
                return false;
            }

            Thread.Sleep(500);

            Thread.Sleep(500);

            // Simulated device specific
            deviceProperties.Version = 1;
            deviceProperties.SerialNumber = 1.ToString();
            deviceProperties.Firmware = ("1.1");

            if (verbose)
            {
                AddMessage("Version: " + deviceProperties.Version + ", Serial: " + deviceProperties.SerialNumber
                    + ", Firmware: " + deviceProperties.Firmware);
                AddMessage("Supported referents: " + ReferenceMode.LinkedElectrodes);
            }

            deviceProperties.SupportedReferenceTypes = new List<ReferenceMode>
            {
                ReferenceMode.LinkedElectrodes,
                ReferenceMode.Joined
            };
            deviceProperties.DefaultReferenceType = ReferenceMode.LinkedElectrodes;

            List<double> freqArr = new List<double>
            {
                250.0,
                500.0
            };

            if (verbose)
            {
                AddMessage("Supported frequencies: ");
                foreach (double t in freqArr)
                    AddMessage(t + " ");
            }
            deviceProperties.SupportedSamplingRates = freqArr;
            // The first list entry becomes the default, so 250 Hz is used unless the caller picks
            // 500.
            deviceProperties.DefaultSamplingRate = freqArr[0];

            return true;
        }


        public void Start(RalvidorMode ralvidorMode, double samplingFreq, ReferenceMode referenceMode)
        {
            if (_deviceSimulated == null)
            {
                AddMessage("Connect first.");
                return;
            }

            if (StartedFlag)
            {
                AddMessage("Already started.");
                return;
            }

            // _acquireData reads Mode and SamplingRate on every tick, so they must be set before
            // the loop starts.
            Mode = ralvidorMode;
            SamplingRate = samplingFreq;

            Task.Factory.StartNew(() =>
            {
                while (true)
                {
                    // The loop resets StopSignal itself before exiting, so the next Start begins
                    // with the flag clear.
                    if (StopSignal)
                    {
                        StopSignal = false;
                        break;
                    }

                    _acquireData();

                    Thread.Sleep(40);
                }

                AddMessage("Acquisition ended.");
                // Clearing StartedFlag here is what StopAndDisconnect polls for to learn that the
                // loop has ended.
                StartedFlag = false;
            });

            StartedFlag = true;
        }


        private readonly Random _random = new Random();
        private bool _acquireData()
        {
            // One chunk per 40 ms tick: at 250 Hz this gives 250/25 = 10 rows, and at 500 Hz it
            // gives 20 rows, which is 40 ms of samples in each case.
            int frameSize = (int)Math.Round(SamplingRate / 25); // don't exactly know what delay to take so we just set 25 hz.
            int channelCount = RalvidorChannels.Length;

            // create data samples and impedances
            double[,] buff_ch_data = new double[frameSize, channelCount];
            List<Tuple<string, double>> impedeances = new List<Tuple<string, double>>(channelCount);
            for (int i = 0; i < channelCount; i++)
            {
                // In Impedance mode the sample buffer is never filled, and only one random value
                // per channel is produced.
                if (Mode == RalvidorMode.Impedance) // add fake impedance values
                {
                    double impedance = _random.NextDouble() * 100; // 0 to 100 ohm
                    impedeances.Add(new Tuple<string, double>(RalvidorChannels[i], impedance));
                }
                else
                {
                    for (long j = 0; j < frameSize; j++)
                    {
                        // Random samples are uniform in the range -10 to 10.
                        buff_ch_data[j, i] = (_random.NextDouble() * 20) - 10;
                    }
                }
            }


            if (Mode == RalvidorMode.Impedance)
            {
                ImpedanceEvent?.Invoke(this, impedeances);
            }
            else
            {

                // stream to lab recorder
                if (Outlet == null)
                {
                    Zalbezo.CoreUtils.Lsl.liblsl.StreamInfo info = new Zalbezo.CoreUtils.Lsl.liblsl.StreamInfo("Ralvidor LSL", "EEG", channelCount,
                        SamplingRate, Zalbezo.CoreUtils.Lsl.liblsl.channel_format_t.cf_double64, "NFSuite_" + Dns.GetHostName());

                    // channel info 
                    Zalbezo.CoreUtils.Lsl.MetaData.EEGChannel[] metaDataChannels = new Zalbezo.CoreUtils.Lsl.MetaData.EEGChannel[channelCount];
                    int channelIdx = 0;
                    // The labels are in the same order as the columns of buff_ch_data, so column i
                    // carries the label RalvidorChannels[i].
                    foreach (string eegChannel in RalvidorChannels)
                    {
                        metaDataChannels[channelIdx] = new Zalbezo.CoreUtils.Lsl.MetaData.EEGChannel { Label = eegChannel, Unit = "microvolts" };
                        channelIdx++;
                    }

                    Zalbezo.CoreUtils.Lsl.MetaData.LSLEEGMetaData metaData = new Zalbezo.CoreUtils.Lsl.MetaData.LSLEEGMetaData
                    {
                        Reference = new Zalbezo.CoreUtils.Lsl.MetaData.Reference { Label = "A1A2", CommonAverage = "No", Substracted = "Yes" },
                        Acquisition = new Zalbezo.CoreUtils.Lsl.MetaData.Acquisition { Manufacturer = "Ralvidor", Model = "EEG201BT", Precision = 16, CompensatedLag = 0 },
                        Channels = metaDataChannels
                    };
                    // The metadata is written into the stream description before the outlet is
                    // created from that description.
                    metaData.Write2OutletDesc(info.desc());

                    Outlet = new Zalbezo.CoreUtils.Lsl.liblsl.StreamOutlet(info);
                }

                Outlet.push_chunk(buff_ch_data);
            }

            // The event is raised on every tick in both modes, with null event data.
            DataAcquiredEvent?.Invoke(this, null);

            return true;
        }

        public void StopAndDisconnect()
        {
            if (_deviceSimulated == null)
            {
                AddMessage("connect first.");
                return;
            }

            // StopSignal is raised only if the loop is running; the wait loop then polls up to 60
            // times at 50 ms each, about 3 seconds at most, until the loop clears the flag.
            StopSignal = StartedFlag;
            for (int i = 0; StopSignal && i < 60; i++) // wait max 60 times each for 50ms
                Thread.Sleep(50);

            // If the loop is still running after the wait, the outlet is kept and the method
            // returns.
            if (StartedFlag)
            {
                AddMessage("Stop FAIL.");
                return;
            }

            Outlet?.Dispose();
            Outlet = null;
        }

        public void Disconnect()
        {
            if (_deviceSimulated == null)
            {
                AddMessage("Already disconnected?.");
                return;
            }

            if (StartedFlag)
            {
                // The connection marker is cleared after this call whatever the stop outcome, so
                // later Start and StopAndDisconnect calls report that no connection exists.
                StopAndDisconnect();
            }
            
            _deviceSimulated = null;
        }
    }
}
