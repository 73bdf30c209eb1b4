/*
 * Extends the base factory with Nordenix-specific parts: Q21 and QCheck impedance devices, a heart
 * rate processor, a montage converter and a DSP service. When the simulation flag from the
 * constructor is set, the impedance methods return simulated devices. Otherwise they open
 * hardware, and the Q21 path goes through the base CreateQ20API.
 */
#nullable disable
using System;
using System.Collections.Generic;
using Zalbezo.CascadeProcessing.Contracts;
using Zalbezo.CoreUtils.Services.Interfaces;
using Nordenix.CoreUtils.EEGProcessing.Montage;
using Nordenix.Common.CascadeProcessing;
using Nordenix.CoreUtils.HeartSignalProcessing;
using Nordenix.Common.CascadeProcessing.Settings;
using Zalbezo.Common.DataTypes.Devices.Nordenix;
using Zalbezo.Common.Devices.Nordenix;
using Zalbezo.CascadeProcessing.Settings;
using Zalbezo.Common.Services.DSP;
using Zalbezo.Common.Devices.Minozo;

namespace Nordenix.CascadeProcessingServices
{
    public class NordenixProcessingServices : NFProcessingServicesBase, INordenixCascadeProcessingServices
    {
        public NordenixProcessingServices(
            CascadeProcessingCommonSettings commonSettings,
            IStim stim,
            bool simulateNFDevices)
            : base(commonSettings, stim, simulateNFDevices)
        { }

        /// <summary>
        /// Only the first connected EEG device on the chain is checked for impedance capability,
        /// and a Q21ImpedanceDevice is built only when that device reports it.
        /// </summary>
        public INordenixImpedanceDevice CreateQ21Impedance(ushort pcanHandle)
        {
            if (SimulateNFDevices)
                return new Q21ImpedanceSimDevice();

            var api = CreateQ20API(pcanHandle);
            if (!api.ConnectedEEGDevices[0].ImpedanceCapable)
                throw new Exception("This device does not support Impedance Measurement.");

            return new Q21ImpedanceDevice(api);
        }

        /// <summary>
        /// No pcan handle is involved; the first QCheck chain found is used.
        /// </summary>
        public INordenixImpedanceDevice CreateQCheck()
        {
            if (SimulateNFDevices)
                return new QCheckSimDevice();

            // The cast assumes the returned collection is a List of NordenixDeviceChain; anything
            // else throws InvalidCastException.
            var devices = (List<NordenixDeviceChain>)QCheckDevice.GetConnectedQCheckDevices();

            if (devices == null)
                throw new Exception("Can not create QCheck device, because there are no QCheck devices connected to the system.");

            return new QCheckDevice(devices[0].InterfaceHandle);
        }

        public IHeartRateProcessor CreateHeartRateProcessor()
        {
            return new RealTimeHeartRateProcessor(256, 0.3);
        }

        public IMontageConverter CreateMontageConverter(MontageType montageType, NFChannelMapInfo channelMapInfo,
            List<int> averageReferenceExcludedChannels)
        {
            // The static Factory picks the converter for the montage type, and the excluded
            // channel list is passed through to it unchanged.
            return NFLinkedEarsMontageConverterBase.Factory(montageType, channelMapInfo, averageReferenceExcludedChannels);
        }

        public IDSPServices CreateDspService()
        {
            return new ADSPService();
        }
    }
}
