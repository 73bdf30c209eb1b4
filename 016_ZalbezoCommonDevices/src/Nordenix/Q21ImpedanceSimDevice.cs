/*
 * A hardware-free Q21 device. It returns 20 channels that all hold 10000, so the base class
 * reports 10 per channel for impedance and 0.132 for contact voltage. Dispose and mode switching
 * do nothing.
 */
using System.Threading;

namespace Zalbezo.Common.Devices.Nordenix
{
    public class Q21ImpedanceSimDevice : Q21ImpedanceDeviceBase
    {
        public override void Dispose()
        {
        }

        public override void Switch2ImpedanceMeasurementMode()
        {
        }

        protected override double[] GetSingleImpedance(CancellationTokenSource cts)
        {
            const double simValue = 10000d;
            const int amountChannels = 20;

            var impedance = new double[amountChannels];
            for (var i = 0; i < amountChannels; i++)
            {
                impedance[i] = simValue;
            }

            return impedance;
        }
    }
}
