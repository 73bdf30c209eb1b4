/*
 * Device contract that switches into impedance measurement mode and reads contact voltage and
 * impedance matrices, each read taking a cancellation source.
 */
using System.Threading;

namespace Zalbezo.CascadeProcessing.Contracts
{
    public interface INordenixImpedanceDevice
    {
        double[,] GetContactVoltages(CancellationTokenSource cts);
        double[,] GetImpedance(CancellationTokenSource cts);
        void Switch2ImpedanceMeasurementMode();
        void Dispose();
    }
}
