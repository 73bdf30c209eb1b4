/*
 * Declares the numeric identifiers for processing block kinds, and the heart-rate processing
 * contract that the heart-rate calculator and heart spectrum metrics engines hand their analysis
 * to.
 */
namespace Nordenix.Common.CascadeProcessing
{
    public enum BlockType
    {
        EEGSource,
        PolyGraph,
        Publisher,
        LabRecorder,
        FFT,
        BasicFiltering,
        Spectrum,
        LORETAFilter,
        StopWatch,
        HeartChannelSelect,
        HeartSignalFilter,
        HeartRateCalculator,
        HeartSpectrumMetrics,
        HeartIntensitySelect,
        HeartIntensityNormalizer,
        LORETA,
        Brain3DIndicator,
        /// <summary>
        /// The explicit value 18 leaves 17 unassigned after Brain3DIndicator (16), and every member
        /// after it continues from 19.
        /// </summary>
        MontageConverter = 18,
        PowerMap,
        Buffer,
        SubLORETA,
        LoretaBuffer,
        AmplitudeSpectralVar,
        ViewAreaSpectralVars,
        MarkerPublisher,
        ERPTask
    }

    public interface IHeartRateProcessor
    {
        HRVTimeDomainStatistics TickBufferedData(double[] data, int timeIndex);
        HRVFrequencyDomainStatistics GetHRVFrequencyDomainStatistics(double[] heartRateData);
    }
}
