namespace Zalbezo.CascadeProcessing.Contracts
{
    /// <summary>
    /// Defines a class as a device that can stimulate a brain.
    /// </summary>
    public interface IVulcanStimulation : IGenericEEGDevice
    {
        /// <summary>
        /// Stimulates one side of a brain with a specified frequency.
        /// </summary>
        /// <param name="right">true = Right brain.  false = left brain.</param>
        /// <param name="freq">Frequency to stimulate in HZ.</param>
        void SetPhoticFrequency(bool right, double freq);
        /// <summary>
        /// Reads the frequency the device is stimulating.
        /// </summary>
        /// <param name="right">true = Right brain.  false = left brain.</param>
        /// <returns>Frequency the device is stimulating.</returns>
        double ReadPhoticFrequency(bool right);
    }
}
