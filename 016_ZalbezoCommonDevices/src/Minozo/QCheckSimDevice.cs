/*
 * Returns fixed readings without hardware. Both methods return 21×1 arrays: contact voltages of
 * 2.5 and impedances of 850. The cancellation sources are ignored, and the mode switch and Dispose
 * do nothing.
 */
using System.Threading;
using Zalbezo.CascadeProcessing.Contracts;
using Zalbezo.CoreUtils.Helpers;

namespace Zalbezo.Common.Devices.Minozo
{
    public class QCheckSimDevice : INordenixImpedanceDevice
    {
        public double[,] GetContactVoltages(CancellationTokenSource cts)
        {
            var res = ArrayHelpers.Ones(21, 1);
            ArrayHelpers.ScalarMultiply(res, 2.5);
            return res;
        }

        public double[,] GetImpedance(CancellationTokenSource cts)
        {
            var res = ArrayHelpers.Ones(21, 1);
            ArrayHelpers.ScalarMultiply(res, 850);
            return res;
        }

        public void Dispose()
        {
        }

        public void Switch2ImpedanceMeasurementMode()
        {
        }
    }
}
