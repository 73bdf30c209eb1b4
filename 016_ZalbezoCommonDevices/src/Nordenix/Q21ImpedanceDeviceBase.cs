/*
 * A common base for Q21 impedance devices. Subclasses supply one raw impedance array, and the two
 * public methods turn it into an n×1 result: contact voltages, or impedances divided by 1000. Each
 * public call does a fresh read through GetSingleImpedance.
 */
using System.Threading;
using Zalbezo.CascadeProcessing.Contracts;

namespace Zalbezo.Common.Devices.Nordenix
{
    public abstract class Q21ImpedanceDeviceBase :  INordenixImpedanceDevice
    {
        public abstract void Dispose();
        protected abstract double[] GetSingleImpedance(CancellationTokenSource cts);
        public abstract void Switch2ImpedanceMeasurementMode();

        public double[,] GetContactVoltages(CancellationTokenSource cts)
        {
            const double ImpedanceOffset = 12_000;
            const double VoltageFactor = 0.000006;
            var impedanceValues = GetSingleImpedance(cts);
            var voltageValues = new double[impedanceValues.Length, 1];
            for (var i = 0; i < impedanceValues.Length; i++)
            {
                // Adds 12000 and scales by 6 µ. For example, a raw 10000 gives (10000 + 12000) ×
                // 0.000006 = 0.132.
                voltageValues[i, 0] = (impedanceValues[i] + ImpedanceOffset) * VoltageFactor;
            }

            return voltageValues;
        }

        public double[,] GetImpedance(CancellationTokenSource cts)
        {
            var impedanceValues = GetSingleImpedance(cts);
            var resultImpedanceValues = new double[impedanceValues.Length, 1];
            for (var i = 0; i < impedanceValues.Length; i++)
            {
                // Divides by 1000, so a raw 10000 becomes 10.
                resultImpedanceValues[i, 0] = impedanceValues[i] / 1000;
            }

            return resultImpedanceValues;
        }
    }
}
