/*
 * Controls one Octavia through OctaviaCANAPI. The constructor finds the first chain with an
 * OctaviaV6p5 on any interface and opens the API on that chain's handle. Start programs each
 * enabled channel, then enables those channels and turns the output on. Stop disables all four
 * channels, turns the output off, and zeroes their gains.
 */
using System;
using Zalbezo.Common.Devices.Nordenix;
using Zalbezo.CoreUtils.Helpers;
using Zalbezo.Common.DataTypes.Devices.Nordenix;

namespace Zalbezo.Common.Devices.Minozo.Octavia
{
    public class SingleOctaviaAPI:OctaviaBase,ISingleOctavia
    {
        private readonly OctaviaCANAPI _api;
        private readonly NordenixDeviceChain _pcanChain;

        public SingleOctaviaAPI()
        {
            NordenixDeviceChainList devices;
            try
            {
                devices =
                    NordenixDeviceAPIBase.GetConnectedRequestedDevicesOnAllInterfaces(1, new(){NordenixDeviceType.OctaviaV6p5});
            }
            catch (Exception e)
            {
                // A failed device lookup and an empty result both end in ApplicationException "No
                // Device found."
                throw new ApplicationException("No Device found", e);
            }
            if (CollectionHelper.IsNullOrEmpty(devices)) 
                throw new ApplicationException("No Device found");
            _pcanChain = devices[0];
            _api = new OctaviaCANAPI(_pcanChain.InterfaceHandle);
        }

        public ushort GetInterface()
        {
            CheckDisposed();
            return _pcanChain.InterfaceHandle;
        }

        public void Start(OctaviaChannelSettings channelSettings)
        {
            CheckDisposed();
            Start();
            for (var i = 0; i < channelSettings.Count; i++)
            {
                var channelSetting = channelSettings[i];
                if (!channelSetting.Enabled) continue;
                // The waveform is sent before and after the frequency, and each send leaves the
                // channel disabled. SendGain comes after the waveform so that it picks the ratio
                // for this channel's waveform.
                _api.SendWaveform(i, channelSetting.Waveform);
                _api.SendFrequency(i, channelSetting.Frequency);
                _api.SendWaveform(i, channelSetting.Waveform);
                _api.SendPhase(i);
                _api.SendGain(i, channelSetting.Level);
            }

            // Channels are enabled in a second pass, after every channel has been configured. The
            // output port is turned on last.
            for (var i = 0; i < channelSettings.Count; i++)
            {
                if (!channelSettings[i].Enabled) continue;
                _api.EnableOutput(i);
            }
           _api.TurnOn();
        }

        /// <summary>
        /// Disposal is checked by StopBase. All four channels are disabled, whatever the last
        /// settings were.
        /// </summary>
        public void Stop()
        {
            StopBase();
            for (var i = 0; i < 4; i++)
            {
                _api.DisableOutput(i);
            }
            _api.TurnOff();
            for (var i = 0; i < 4; i++)
            {
                _api.SendGain(i, 0);
            }
        }

        /// <summary>
        /// Releases the CAN API and then marks the object disposed, so later calls to Start, Stop
        /// and GetInterface throw.
        /// </summary>
        public void Dispose()
        {
            _api.Release();
            DisposeBase();
        }
    }
}
