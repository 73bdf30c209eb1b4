/*
 * Turns one EEG epoch into a fixed feature vector mixing spectral and time-domain measures. The
 * constructor maps each band's Hz edges to inclusive indices into the single-sided magnitude
 * spectrum and records the lowest and highest index over all bands. CalculateEpochFeatures then
 * reads the magnitudes from the base FFT calculator and fills a float array whose positions follow
 * the title list built once at construction. The static helpers and FractalExponent each reduce
 * the raw samples to one number.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Accord.Math;
using MathNet.Numerics;
using MathNet.Numerics.LinearRegression;
using Zalbezo.Common.Features.SingleChannel.BatchCalculators.WithFFT;
using Zalbezo.CoreUtils.Helpers;
using Zalbezo.CoreUtils.Recording;
using Accord.Statistics;

namespace Zalbezo.Common.Features.SingleChannel.BatchCalculators.EEG
{
    /// <summary>
    /// Band edges as inclusive indices into the single-sided magnitude array, clamped to the last
    /// index below half the FFT length.
    /// </summary>
    public class FFTBandInformation
    {
        public DataTypes.Eeg.BandDefinition BandDefinition { get; set; }
        public int FMinIndex { get; set; }
        public int FMaxIndex { get; set; }
    }

    /// <summary>
    /// Shared frequency layout: bin width in Hz, band count, FFT length, per-band indices, and the
    /// inclusive index span covering every band.
    /// </summary>
    public class FrequencyResolutionInformation
    {
        public double DeltaF { get; set; }
        public int NBand { get; set; }
        public int FFTLength { get; set; }
        public int FGlobalMinIndex { get; set; }
        public int FGlobalMaxIndex { get; set; }

        public List<FFTBandInformation> BandInfos { get; set; }
    }
    public class EpochEEGClassification : EpochFFTSpecification
    {
        public List<DataTypes.Eeg.BandDefinition> BandDefinitions { get; set; }
    }

    public class EpochEEGFeaturesCalculator : EpochFFTCalculator
    {
        /// <summary>
        /// Computed once; its count sets the length of every feature array returned.
        /// </summary>
        readonly List<string> _featureTitles;

        protected readonly FrequencyResolutionInformation FreqResolutionInfo;

        public EpochEEGFeaturesCalculator(ImportedChannelDefinition channelDefinition, EpochEEGClassification specification) : base(channelDefinition, specification)
        {
            // Runs before the band loop but needs only Specification, which the base constructor
            // has already set.
            _featureTitles = _getFeatureTitles();

            var nbands = specification.BandDefinitions.Count;
            var bandInfos = new List<FFTBandInformation>(nbands);

            var fftLength = specification.Nfft;
            // Hz per FFT bin; e.g. 256 Hz with Nfft 1024 gives 0.25 Hz.
            var deltaFreq = channelDefinition.SamplingRate / (double) (specification.Nfft);
            var fglobalMaxIndex = 0;
            // These start inverted so the first band sets both; with no bands they stay inverted
            // and the total-power loop runs zero times.
            var fglobalMinIndex = fftLength - 1;
            var nyquistIndex = fftLength/2 - 1; // The FFT calculator returns only single sided

            for (var iband = 0; iband < nbands; iband++)
            {
                // Flooring maps a Hz edge to the bin at or below it; at 0.25 Hz per bin a 12 Hz
                // edge gives index 48.
                var fulMaxIndex = (int)Math.Floor(specification.BandDefinitions[iband].FMaxHz / deltaFreq);
                // if above Nyquist frequency, use entire spectrum
                if (fulMaxIndex > nyquistIndex)
                    fulMaxIndex = nyquistIndex;
                // Rollover
                if (fulMaxIndex >= fglobalMaxIndex)
                    fglobalMaxIndex = fulMaxIndex;

                var fulMinIndex = (int)Math.Floor(specification.BandDefinitions[iband].FMinHz / deltaFreq);
                // if above Nyquist frequency, use entire spectrum
                if (fulMinIndex >= nyquistIndex)
                    fulMinIndex = nyquistIndex;
                // Rollover
                if (fulMinIndex < fglobalMinIndex)
                    fglobalMinIndex = fulMinIndex;

                bandInfos.Add(new FFTBandInformation { BandDefinition = specification.BandDefinitions[iband], FMinIndex = fulMinIndex, FMaxIndex = fulMaxIndex });
            }

            FreqResolutionInfo = new FrequencyResolutionInformation { NBand = nbands, DeltaF = deltaFreq, FFTLength = fftLength, BandInfos = bandInfos, FGlobalMinIndex = fglobalMinIndex, FGlobalMaxIndex = fglobalMaxIndex };
        }

        List<string> _getFeatureTitles()
        {
            var spec = (EpochEEGClassification) Specification;

            var nbands = spec.BandDefinitions.Count;

            // The capacity equals the exact title count, 16 + 4n + n(n-1); with four bands that is
            // 44.
            var titles = new List<string>(16 + 4 * nbands + nbands * (nbands - 1)) { "Average Total Power" };
            for (var i = 0; i < nbands; i++)
            {
                titles.Add($"Average {spec.BandDefinitions[i].Label} Power");
            }

            for (var i = 0; i < nbands; i++)
            {
                titles.Add($"Relative {spec.BandDefinitions[i].Label} Power");
            }

            // Its position, 2n + 1, must match where CalculateEpochFeatures writes the global peak.
            titles.Add("Peak Frequency");
            for (var i = 0; i < nbands; i++)
            {
                titles.Add($"Peak {spec.BandDefinitions[i].Label} Frequency");
            }

            // Ordered pairs with i outer and j inner, skipping i == j; CalculateEpochFeatures
            // fills the ratios in this same order.
            for (var i = 0; i < nbands; i++)
            {
                for (var j = 0; j < nbands; j++)
                {
                    if (i == j)
                    {
                        continue;
                    }
                    titles.Add($"Ratio {spec.BandDefinitions[i].Label}/{spec.BandDefinitions[j].Label}");
                }
            }
            
            // From here to the end, the order must match the sequence of index increments in
            // CalculateEpochFeatures.
            titles.Add("Spectral SD");
            for (var i = 0; i < nbands; i++)
            {
                titles.Add($"Spectral SD {spec.BandDefinitions[i].Label}");
            }

            // raw time-domain features
            titles.Add("Absolute Extreme Raw Value");
            titles.Add("Raw Mean");
            titles.Add("Sum of Values");
            titles.Add("Sum of Absolute Values");
            titles.Add("RMS");
            titles.Add("Mean-Crossing Rate");
            titles.Add("Longest Flat Signal");
            titles.Add("Raw SD");
            titles.Add("Maximum Sample to Sample Excursion");
            titles.Add("Spectral Kurtosis");
            titles.Add("Raw Kurtosis");
            titles.Add("Skewness");
            titles.Add("Fractal Component");

            return titles;
        }

        public override List<string> GetFeatureTitles()
        {
            return _featureTitles;
        }

        /// <summary>
        /// Layout for n bands: 0 is the total, 1..n are band sums, n+1..2n are relative powers and
        /// 2n+1 is the peak. Then come the band peaks at 2n+2..3n+1, the n(n-1) ratios, one
        /// spectral SD, n per-band SDs and 13 time-domain values.
        /// </summary>
        public override float[] CalculateEpochFeatures(double[] epochData)
        {
            var mag = base.CalculateEpochFeatures(epochData);

            var spec = (EpochEEGClassification) Specification;

            // The double version feeds the whole-spectrum SD and kurtosis.
            var dmag = ArrayHelpers.ToDouble(mag, false);

            var featureValues = new float[_featureTitles.Count];

            var bandInfos = FreqResolutionInfo.BandInfos;
            var nbands = spec.BandDefinitions.Count;

            var totalPower = 0f;
            var peakIndex = 0;
            var peakIValue = float.NegativeInfinity;

            // Sums magnitudes over the span covering all bands; because the comparison is strict,
            // the first bin wins when two bins tie for the peak.
            for (var i = FreqResolutionInfo.FGlobalMinIndex; i <= FreqResolutionInfo.FGlobalMaxIndex; i++)
            {
                var dVal = mag[i];
                totalPower += dVal;

                if (dVal <= peakIValue)
                {
                    continue;
                }

                peakIValue = dVal;
                peakIndex = i;
            }

            featureValues[0] = totalPower;
            // Peak bin times bin width; e.g. index 40 at 0.25 Hz gives 10 Hz.
            featureValues[1 + 2 * nbands] = (float)(peakIndex * FreqResolutionInfo.DeltaF);

            var bandPowers = new float[nbands];
            var allBands = new double[nbands][];

            for (var i = 0; i < nbands; i++)
            {
                // A band whose FMinIndex exceeds FMaxIndex by one gets an empty array and zero
                // power, with its peak left at FMinIndex; a larger gap makes the array length
                // negative and throws.
                var iBandStart = bandInfos[i].FMinIndex;
                var iBandEnd = bandInfos[i].FMaxIndex;

                var bandpeakIndex = iBandStart;
                var bandpeakIValue = float.NegativeInfinity;

                // Both edges are inclusive, as in the total power above, so a band whose edges
                // fall in the same bin still holds that bin.
                allBands[i] = new double[iBandEnd - iBandStart + 1];

                for (var ff = iBandStart; ff <= iBandEnd; ff++)
                {
                    var dVal = mag[ff];
                    allBands[i][ff - iBandStart] = dVal;
                    bandPowers[i] += dVal;

                    if (dVal <= bandpeakIValue)
                    {
                        continue;
                    }

                    bandpeakIValue = dVal;
                    bandpeakIndex = ff;
                }

                featureValues[1 + i] = bandPowers[i];                               // Average Band Power
                // Relative power is 0 when the total is at or below double.Epsilon, as for an
                // all-zero epoch whose spectrum the base returns as zeros.
                featureValues[1 + nbands + i] = totalPower <= double.Epsilon ? 0f : bandPowers[i] / totalPower;   // Relative Band Power
                featureValues[2 + 2 * nbands + i] = (float)(bandpeakIndex * FreqResolutionInfo.DeltaF);   // Band Peak Frequency
            }

            var count = 0;
            for (var i = 0; i < nbands; i++)
            {
                 for (var j = 0; j < nbands; j++)
                 {
                     if (i == j)
                         continue;
                     // When the denominator band is at or below double.Epsilon, the ratio falls
                     // back to the numerator's power instead of dividing.
                     featureValues[2 + 3 * nbands + count] = bandPowers[j] <= double.Epsilon ? bandPowers[i] : bandPowers[i] / bandPowers[j]; // Ratios of Band Powers
                     count++;
                 }   
            }



            // Covers the whole single-sided spectrum, not only the band span.
            var spectralSd = dmag.StandardDeviation(true);
            featureValues[2 +  3 * nbands + (nbands * (nbands - 1))] = (float)spectralSd;  // spectral SD

            var index = 3 + 3 * nbands + (nbands*(nbands - 1));

            for (var i = 0; i < nbands; i++, index++)
            {
                // Bands of one bin or none get 0 instead of a sample SD.
                featureValues[index] = allBands[i].Length > 1 ? (float)allBands[i].StandardDeviation(true) : 0;         // Spectral SD per band
            }

            // Time Domain Features
            var absExtremeRaw = epochData.Abs().Max();
            featureValues[index] = (float) (absExtremeRaw);
            index++;
            var meanRaw = epochData.Mean();
            featureValues[index] = (float)(meanRaw);
            index++;
            var sumRaw = epochData.Sum();
            featureValues[index] = (float)(sumRaw);
            index++;
            var sumAbsRaw = epochData.Abs().Sum();
            featureValues[index] = (float)(sumAbsRaw);
            index++;
            featureValues[index] = (float) epochData.Rms();
            index++;
            // The threshold is the epoch mean, so this counts crossings of the mean.
            featureValues[index] = (float) CrossingRate(epochData, meanRaw) ;        
            var flatLength = MaxFlatLength(epochData);
            index++;
            // Converts the count to seconds; e.g. 512 samples at 256 Hz gives 2.
            featureValues[index] = flatLength / (float)ChannelDefinition.SamplingRate;
            index++;
            featureValues[index] = (float) epochData.StandardDeviation(true);
            index++;
            featureValues[index] = (float) MaxExcursion(epochData);

            index++;
            var specKurt = (float) dmag.Kurtosis(true);
            // NaN results here and below are stored as 0.
            featureValues[index] = float.IsNaN(specKurt) ? 0 : specKurt;

            index++;
            var kurt = (float) epochData.Kurtosis(true);
            featureValues[index] = float.IsNaN(kurt) ? 0 : kurt;

            index++;
            var skew = (float) epochData.Skewness(true);
            featureValues[index] = float.IsNaN(skew) ? 0 : skew;

            index++;
            var frac = (float) FractalExponent(epochData);
            featureValues[index] = float.IsNaN(frac) ? 0 : frac;
            return featureValues;
        }

        /// <summary>
        /// Counts changes of side relative to threshold, with equal values on the upper side, then
        /// divides by the sample count rather than the number of pairs; e.g. [0,2,0,2] with
        /// threshold 1 gives 3/4. An empty array throws.
        /// </summary>
        public static double CrossingRate(double[] epochData, double threshold)
        {
            var positive = epochData[0] >= threshold;
            var count = 0;

            var length = epochData.Length;
            for (var i = 1; i < length; i++)
            {
                var positivei = epochData[i] >= threshold;
                if (positive != positivei)
                {
                    count++;
                }
                positive = positivei;
            }

            return count / (double) length;
        }

        /// <summary>
        /// Largest absolute difference between neighbouring samples; e.g. [0,3,1] gives 3, and a
        /// single sample gives 0.
        /// </summary>
        public static double MaxExcursion(double[] epochData)
        {
            double maxExcursion = 0;
            var prevVal = epochData[0];
            for (var i = 1; i < epochData.Length; i++)
            {
                var val = epochData[i];
                var dExcursion = Math.Abs(val - prevVal);
                if (dExcursion > maxExcursion)
                    maxExcursion = dExcursion;
                prevVal = val;
            }

            return maxExcursion;
        }

        /// <summary>
        /// Returns the highest occurrence count of any one value over the whole array, adjacent or
        /// not; e.g. [1,2,1,3,1] gives 3. If no value repeats, the result is 0, not 1.
        /// </summary>
        public static int MaxFlatLength(double[] arr)
        {
            var hashTable = new System.Collections.Hashtable();
            var maxOccurCount = 0;

            foreach (var el in arr)
            {
                if (!hashTable.ContainsKey(el))
                    hashTable.Add(el, 1);
                else
                {
                    var count = (int)hashTable[el];
                    count++;
                    // Hashtable values are boxed, so the incremented count is put back by removing
                    // and re-adding the key.
                    hashTable.Remove(el);
                    hashTable.Add(el, count);
                    if (maxOccurCount < count)
                    {
                        maxOccurCount = count;
                    }
                }
            }
            
            return maxOccurCount;
        }

        /// <summary>
        /// Return estimate of fractal exponent
        /// </summary>
        public double FractalExponent(double[] arr)
        {
            // Fills a 5x5 table of curve lengths for scales 1 to 5 and offsets 1 to scale, then
            // fits a line to their logs against log(1/scale).
            var t = arr.Length;
            var lvalues = new double[5,5];

            for (var kt = 1; kt <= 5; kt++)
            {
                for (var firstIndex = 1; firstIndex <= kt; firstIndex++)
                {
                    double fractal = 0;
                    // Number of whole steps of size kt from offset firstIndex; it is zero for some
                    // offsets when the array has fewer than 10 samples, and the normalisation
                    // below then divides by zero.
                    var scaledK = (int)Math.Floor((t - (double)firstIndex) / kt);
                    for (var k = 1; k <= scaledK; k++)
                    {
                        // Offsets are one-based, hence the -1; with kt 2 and firstIndex 1 this
                        // sums |arr[2]-arr[0]|, |arr[4]-arr[2]|, and so on.
                        fractal += Math.Abs(arr[firstIndex + k*kt - 1] - arr[firstIndex + (k-1)*kt - 1]);
                    }

                    var normFactor = (t - 1.0)/(scaledK*kt); // for time base normalization
                    lvalues[firstIndex - 1, kt - 1] = (fractal*normFactor)/kt;
                }
            }

            var yvals = new double[5];
            var xvals = new double[5];

            for (var i = 0; i < 5; i++)
            {
                // Column i has i+1 filled entries, one per offset, which is why the sum is divided
                // by i+1.
                yvals[i] = Math.Log(ArrayHelpers.Sum(lvalues, 0, i, i,i)/(i+1));
                xvals[i]  = Math.Log( 1.0 / (i+1));
            }

            // Linear fit of log length against log(1/k); its slope p[1] is the exponent.
            var p = Fit.Polynomial(xvals, yvals, 1);

            return p[1];
        }
 
    }
}
