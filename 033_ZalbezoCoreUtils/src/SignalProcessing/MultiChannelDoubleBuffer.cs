/*
 * Returns a channels-by-samples copy of the sliding buffer each time the base class's skip counter
 * triggers processing.
 */
namespace Zalbezo.CoreUtils.SignalProcessing
{
    public class MultiChannelDoubleBuffer : MultiChannelBuffer<double[,]>
    {
        public MultiChannelDoubleBuffer(int nChannel, int bufferSize, int nSkip) : base(nChannel, bufferSize, nSkip) { }

        /// <inheritdoc/>
        protected override double[,] ProcessBuffer()
        {
            return GetBufferAsArray();
        }
    }
}
