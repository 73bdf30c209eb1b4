/*
 * Declares a service that creates an FFT engine on request.
 */
using Zalbezo.CoreUtils.Interfaces;

namespace Zalbezo.Common.Features.Interfaces
{
    public interface ILargeFileBatchCalculationServices
    {
        IFFT CreateFFTEngine();
    }
}
