using Zalbezo.CoreUtils.Interfaces;

namespace Zalbezo.Common.Features.SingleChannel.BatchCalculators.WithFFT
{
    /// <summary>
    /// Creates platform-specific FFT implementations
    /// </summary>
    public interface IFFTFactory
    {
        /// <summary>
        /// Returns an FFT engine for the current platform.
        /// </summary>
        IFFT CreateFFT();
    }
}
