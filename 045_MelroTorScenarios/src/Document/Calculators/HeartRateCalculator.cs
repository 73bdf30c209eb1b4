/*
 * Runs offline heart-rate processing over a slice of the model's heart channel and packs the
 * output into two matrices: heart-rate statistics and an HRV spectrum. Progress from the processor
 * is forwarded through OnProgressEvent. Null is returned when processing yields nothing or fewer
 * than ten heart-rate values.
 */
using System;
using Zalbezo.Common.DataTypes.Events;
using Zalbezo.CoreUtils.SignalProcessing.Filters.Contract;
using Nordenix.CoreUtils.HeartSignalProcessing;
using System.Threading;
using System.Linq;

namespace MelroTor.Scenarios.Document.Calculators;

public class HeartRateCalculator
{
    /************************* Private Members *******************************/
    private readonly HeartDataModel _model;
    public event EventHandler<ZalbezoProgressEventArgs> OnProgressEvent;

    /*********************** Public Methods *********************************/
    public HeartRateCalculator(HeartDataModel model)
    {
        _model = model;
    }

    /// <summary>
    /// The slice keeps indices from fromIndex on; a null or zero toIndex means no upper bound, a
    /// positive one keeps indices up to it inclusive, and a negative one keeps nothing. Example:
    /// from 100, to 0 keeps index 100 to the end.
    /// </summary>
    public Tuple<double[,], double[,]> Calculate(int fromIndex, int? toIndex, FilterIIRBase filter, CancellationTokenSource tokenSource)
    {
        //Select HR channel data
        double[] inputHeartData = _model.HRChannelData.Where((x, i) => { return i >= fromIndex && (!toIndex.HasValue || toIndex.Value == 0 || (toIndex.HasValue && toIndex.Value >= 0 && i <= toIndex.Value)); }).ToArray();
        OfflineHeartRateProcessor processor = new OfflineHeartRateProcessor(_model.SamplingRate, 0.3);
        // Removing before adding keeps at most one subscription of this handler on the processor.
        processor.OnProgress -= this.ProcessorOnOnProgress;
        processor.OnProgress += this.ProcessorOnOnProgress;
        // fromIndex is passed along with the already sliced data.
        var result = processor.TickWholeData(inputHeartData, fromIndex, filter, tokenSource);
        if (result == null)
        {
            return null;
        }

        int LOWEST_HZ_TO_CALC_POWER_VALUES = 10;
        // Fewer than ten heart-rate values give null instead of a partial result.
        if (result.HeartRate.Length < LOWEST_HZ_TO_CALC_POWER_VALUES)
        {
            return null;
        }

        //Fill Statistics
        double[,] statistics = new double[7, result.HeartRate.Length];
        // Rows 0 to 5 hold intensity, heart rate, ULF, VLF, LF and HF per heart-rate index; ULF
        // may be shorter, leaving its missing entries 0, while the other series are read at every
        // index.
        for (var i = 0; i < result.HeartRate.Length; i++)
        {
            statistics[0, i] = result.Intensity[i];
            statistics[1, i] = result.HeartRate[i];
            if (result.ULF.Length > i)
            {
                statistics[2, i] = result.ULF[i];
            }
            statistics[3, i] = result.VLF[i];
            statistics[4, i] = result.LF[i];
            statistics[5, i] = result.HF[i];
        }

        // Add row 7 for badsignal and rmssd and sdnn
        statistics[6, 0] = result.BadSignal ? 1 : 0;

        // Row 6 is not a series: only its columns 0 to 2 are filled, the rest stay 0; the
        // ten-value minimum guarantees these columns exist.
        statistics[6, 1] = result.RMSSD;
        statistics[6, 2] = result.SDNN;

        //Fill Spectrum
        var spectrumResult = processor.GetHRVFrequencyDomainStatistics(result.HeartRate);
        // Without a spectrum the statistics are still returned, with null in place of the spectrum
        // matrix.
        if (spectrumResult == null)
        {
            return new Tuple<double[,], double[,]>(statistics, null);
        }
        int dataLength = spectrumResult.PowerSpectralDensity.Length;
        // Row 0 is the frequency axis and row 1 the density; row 2 holds four peak frequencies in
        // columns 0 to 3 and four percentage powers in columns 4 to 7.
        double[,] spectrums = new double[3, dataLength];
        for (var i = 0; i < dataLength; i++)
        {
            spectrums[0, i] = spectrumResult.FrequencyAxis[i];
            spectrums[1, i] = spectrumResult.PowerSpectralDensity[i];
        }

        spectrums[2, 0] = spectrumResult.PeakFrequencies[0];
        spectrums[2, 1] = spectrumResult.PeakFrequencies[1];
        spectrums[2, 2] = spectrumResult.PeakFrequencies[2];
        spectrums[2, 3] = spectrumResult.PeakFrequencies[3];
        spectrums[2, 4] = spectrumResult.PercentagePowers[0];
        spectrums[2, 5] = spectrumResult.PercentagePowers[1];
        spectrums[2, 6] = spectrumResult.PercentagePowers[2];
        spectrums[2, 7] = spectrumResult.PercentagePowers[3];

        return new Tuple<double[,], double[,]>(statistics, spectrums);
    }

    /// <summary>
    /// Re-raises processor progress unchanged, keeping the processor as sender.
    /// </summary>
    private void ProcessorOnOnProgress(object sender, ZalbezoProgressEventArgs e)
    {
        this.OnProgressEvent?.Invoke(sender, e);
    }
}
