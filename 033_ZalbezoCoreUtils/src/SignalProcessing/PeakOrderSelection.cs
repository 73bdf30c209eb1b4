namespace Zalbezo.CoreUtils.SignalProcessing
{
    /// <summary>
    /// Peak order selection definition.
    /// </summary>
    public class PeakOrderSelection
    {
        /// <summary>
        /// Peak order selection option.
        /// </summary>
        public PeakOrderBy OrderBy { get; set; }
        /// <summary>
        /// Data to pass with the order selection. Data is cast based on the given <see cref="OrderBy"/> enum.
        /// </summary>
        public object Data { get; set; }
    }
}
