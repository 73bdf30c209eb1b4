/*
 * Adapts a NordenixQ20API to the Q21 impedance device contract. Raw impedance reads and the switch
 * to measurement mode go straight to the API. The base class does the unit conversions.
 */
using System;
using System.Threading;

namespace Zalbezo.Common.Devices.Nordenix
{
    public class Q21ImpedanceDevice : Q21ImpedanceDeviceBase
    {
        readonly NordenixQ20API _eegAPI;

        public Q21ImpedanceDevice(NordenixQ20API eegAPI)
        {
            // A null API is rejected here, so the other members can call _eegAPI without checks.
            _eegAPI = eegAPI ?? throw new ArgumentNullException(nameof(eegAPI));
        }

        public override void Dispose()
        {
            // Receiving is stopped before the interface is released.
            _eegAPI.AbortReceivingEEG();

            _eegAPI.Release();
        }

        public override void Switch2ImpedanceMeasurementMode()
        {
            _eegAPI.Switch2ImpedanceMeasurementMode();
        }

        protected override double[] GetSingleImpedance(CancellationTokenSource cts)
        {
            return _eegAPI.ReceiveSingleImpedanceSample(cts);
        }
    }
}
