/*
 * Computes per-band spectral variables for many channels or epochs: absolute band power, relative
 * band power in percent, and peak frequency. Input is either power spectra or time-domain data.
 * SetSpectrumInfo must run first, because it stores the sampling rate, the bin width and the
 * per-band bin index lists that every spectrum-based method reads. Calculate caches absolute band
 * power in Power, so CalculateExpress can return it or derive relative power without recomputing.
 * SetSpectrumInfo clears that cache. Results are indexed [band][channel or epoch].
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Zalbezo.Common.DataTypes.Eeg;
using Zalbezo.Common.DataTypes.Enums;
using Zalbezo.CoreUtils.Helpers;
using Zalbezo.CoreUtils.SignalProcessing.Filters.SecondOrder;

namespace Zalbezo.CoreUtils.SignalProcessing
{
    public class PowerBasedSpectralVariableCalculationOptions
    {
        public PowerSpectralVariableType VariableType { get; set; }        
        
        /// <summary>
        /// One sample array per epoch, used when UseTimeDomainDataForPowerCalculation is true.
        /// </summary>
        public IReadOnlyList<double[]> TimeDomainData { get; set; }

        /// <summary>
        /// One spectrum per channel or epoch, indexed by frequency bin.
        /// </summary>
        public IReadOnlyList<double[]> PowerSpectrum { get; set; }

        /// <summary>
        /// Whether to calculate Power in Time domain (true) or freq domain (false)
        /// </summary>
        public bool UseTimeDomainDataForPowerCalculation { get; set; }
    }

    public class PowerBasedSpectralVariableCalculator
    {        
        /// <summary>
        /// Hz per bin; bin indices are multiplied by it to give frequencies.
        /// </summary>
        private double _dF;
        private readonly int _nBand;
        private double _samplingRate;
        protected readonly BandDefinitions BandsDefinition;

        /// <summary>
        /// Ascending bin indices for each band, set by SetSpectrumInfo; FindPeaks, the
        /// peak-frequency search and frequency-domain band power all read it.
        /// </summary>
        private List<int>[] _bandFreqIndices;
        /// <summary>
        /// Uses the static helper, which keeps bins with both band edges inclusive.
        /// </summary>
        protected virtual List<int>[] CalculateBandFrequencyIndices(double[] freqAxis)
        {
            var nBand = BandsDefinition.Bands.Count;
            var bandFreqIndices = new List<int>[nBand];
            for (var iBand = 0; iBand < nBand; iBand++)            
                bandFreqIndices[iBand] = SpectrumHelper.CalcBandFreqIndices(BandsDefinition.Bands[iBand], freqAxis);
            return bandFreqIndices;            
        }

        public PowerBasedSpectralVariableCalculator(BandDefinitions bandDefinitions)
        {
            BandsDefinition = bandDefinitions;
            _nBand = bandDefinitions.Bands.Count;
        }

        /// <summary>
        /// Assumes an evenly spaced axis with at least two entries, since bin width is taken from
        /// the first two.
        /// </summary>
        public void SetSpectrumInfo(double samplingRate, double[] freqAxis)
        {
            _samplingRate = samplingRate;
            _dF = freqAxis[1] - freqAxis[0];
            _bandFreqIndices = CalculateBandFrequencyIndices(freqAxis);
            Power = null;
        }

        /// <summary>
        /// Bin width is samplingRate / nFFT, for example 256 / 512 = 0.5 Hz. Unlike the other
        /// overload, bins here stop below nFFT/2 and exclude each band's upper edge.
        /// </summary>
        public void SetSpectrumInfo(double samplingRate, int nFFT)
        {
            _samplingRate = samplingRate;
            _dF = samplingRate / nFFT;
            var spectrumHelper = new SpectrumHelper(samplingRate, nFFT);

            _bandFreqIndices = new List<int>[_nBand];
            for (var iBand = 0; iBand < _nBand; iBand++)          
                _bandFreqIndices[iBand] = spectrumHelper.CalcBandFreqIndices(BandsDefinition.Bands[iBand]);

            Power = null;
        }

        /// <summary>
        /// Absolute band power from the last Calculate that produced it, or null after
        /// SetSpectrumInfo.
        /// </summary>
        protected double[][] Power;
        /// <summary>
        /// Only RelativeBandPower and the absolute/default branch overwrite Power; PeakFrequency
        /// leaves it unchanged.
        /// </summary>
        public virtual double[][] Calculate(PowerBasedSpectralVariableCalculationOptions options)
        {
            switch (options.VariableType)
            {
                case PowerSpectralVariableType.RelativeBandPower:
                    Power = _calcAbsoluteBandPower(options);
                    // Relative power is derived from the absolute power just stored.
                    return _calculateRelativePower();
                case PowerSpectralVariableType.PeakFrequency:
                    if (options.PowerSpectrum == null) throw new Exception("PKF can not be calculated w/o spectrum data");
                    return _calcPKF(options.PowerSpectrum);
                case PowerSpectralVariableType.MTDX:
                    throw new Exception("Not implemented in the base class.");

                case PowerSpectralVariableType.AbsoluteBandPower:
                default:                    
                    return Power = _calcAbsoluteBandPower(options);
            }            
        }

        /// <summary>
        /// Returns one value per epoch for a 1 Hz band (time domain) or a single bin (frequency
        /// domain) at the given frequency.
        /// </summary>
        public virtual double[] Calculate1HzMagV(PowerBasedSpectralVariableCalculationOptions options, double frequency)
        {
            return _calcAbsoluteBandPower(options, frequency);
        }

        /// <summary>
        /// Reuses Power from an earlier Calculate without any new input, and throws if none exists.
        /// </summary>
        public virtual double[][] CalculateExpress(PowerSpectralVariableType variableType)
        {
            switch (variableType)
            {
                case PowerSpectralVariableType.RelativeBandPower:
                    if (Power == null)                    
                        throw new Exception("calculate MagV first");                  
                    return _calculateRelativePower();
                case PowerSpectralVariableType.PeakFrequency:
                    throw new Exception("Can not express calculate PKF");                    
                case PowerSpectralVariableType.MTDX:
                    throw new Exception("Not implemented in the base class.");
                default:
                    if (Power == null)                    
                        throw new Exception("calculate Band Power first");                    
                    return Power;
            }

        }

        /// <summary>
        /// Searches only between the band's first and last bin, then converts bins to Hz. For
        /// example, bin 20 with 0.5 Hz bins becomes 10 Hz. A band starting at bin 0 is searched
        /// from bin 1.
        /// </summary>
        public List<List<KeyValuePair<double, double>>> FindPeaks(IReadOnlyList<double[]> powerSpectrum, int iBand,
            PeakOrderSelection orderSelection)
        {
            var nChannel = powerSpectrum.Count;
            var iStart = _bandFreqIndices[iBand][0];
            var iEnd = _bandFreqIndices[iBand][_bandFreqIndices[iBand].Count - 1];
            var peakFreqencies =
                new List<List<KeyValuePair<double, double>>>(nChannel);
            for (var iChannel = 0; iChannel < nChannel; iChannel++)
            {
                var pairs = powerSpectrum[iChannel].FindPeaks(iStart, iEnd, orderSelection);
                var peakFrequency = new List<KeyValuePair<double, double>>(pairs.Count);
                foreach(var pair in pairs)
                    peakFrequency.Add(new KeyValuePair<double, double>(pair.Key * _dF, pair.Value));
                peakFreqencies.Add(peakFrequency);
            }
            return peakFreqencies;
        }

        /// <summary>
        /// For each band and channel, picks the bin with the highest power. Because the comparison
        /// is strict, ties keep the lowest bin. An empty band yields 0 Hz, since maxIndex starts at
        /// 0.
        /// </summary>
        private double[][] _calcPKF(IReadOnlyList<double[]> powerSpectrum)
        {
            var nChannel = powerSpectrum.Count;
            var peakFrequency = new double[_nBand][];
            for (var iBand = 0; iBand < _nBand; iBand++)
            {
                var bandpeakFrequency = new double[nChannel];
                for (var iChannel = 0; iChannel < nChannel; iChannel++)
                {
                    var maxPower = -1.0;
                    var maxIndex = 0;
                    for (var iFreq = 0; iFreq < _bandFreqIndices[iBand].Count; iFreq++)
                    {
                        var ifreq = _bandFreqIndices[iBand][iFreq];
                        var spectrumCount = powerSpectrum[iChannel][ifreq];
                        if (spectrumCount > maxPower)
                        {
                            maxIndex = ifreq;
                            maxPower = spectrumCount;
                        }
                    }
                    bandpeakFrequency[iChannel] = maxIndex * _dF;
                }
                peakFrequency[iBand] = bandpeakFrequency;
            }
            return peakFrequency;
        }

        /// <summary>
        /// Each band's power as a percent of the sum over all bands for the same channel or epoch.
        /// For example, powers 2 and 6 give 25 and 75. A zero sum gives NaN.
        /// </summary>
        private double[][] _calculateRelativePower()
        {
            if (Power == null)            
                throw new Exception("Power is null");
            
            var nBand = Power.Length;
            var nData = Power[0].Length;
            var relativePower = new double[nBand][];
            for (var iBand = 0; iBand < nBand; iBand++)
            {                
                relativePower[iBand] = new double[nData];
            }

            for (var iElem = 0; iElem < nData; iElem++)
            {
                double sum = 0;
                for (var iBand = 0; iBand < nBand; iBand++)
                {
                    sum += Power[iBand][iElem];
                }

                for (var iBand = 0; iBand < nBand; iBand++)
                {
                    relativePower[iBand][iElem] = 100.0 * Power[iBand][iElem] / sum;
                }
            }

            return relativePower;
        }

        /// <summary>
        /// Band-passes each epoch with one second-order IIR filter per band and takes the RMS of
        /// the output. The filters are rebuilt for every epoch, so each epoch starts with freshly
        /// constructed filters.
        /// </summary>
        private double[][] _calcMagVTimeDomain(IReadOnlyList<double[]> timeDomainData)
        {
            var nEpoch = timeDomainData.Count;
            var nBand = BandsDefinition.Bands.Count;

            var magV = new double[nBand][];
            for (var iBand = 0; iBand < nBand; iBand++)
                magV[iBand] = new double[nEpoch];

            for (var iEpoch = 0; iEpoch < nEpoch; iEpoch++)
            {
                var filters = FilterIIR2ndOrder.BPFFactory(_samplingRate, BandsDefinition);
                for (var iBand = 0; iBand < nBand; iBand++)
                {
                    var filteredSignal = filters[iBand].Filter(timeDomainData[iEpoch]);
                    magV[iBand][iEpoch] = ArrayHelpers.Rms(filteredSignal);
                }
            }
            return magV;
        }

        /// <summary>
        /// Clamps the centre to [0.5, Nyquist - 0.5] so the 1 Hz band fits in range. For example,
        /// at 256 Hz a request for 200 Hz becomes 127.5, filtered over 127..128.
        /// </summary>
        private double[] _calc1HzMagVTimeDomain(IReadOnlyList<double[]> timeDomainData, double frequency)
        {
            if (frequency> (_samplingRate/2-0.5))
                frequency = _samplingRate/2-0.5;
            if (frequency < 0.5)
                frequency = 0.5;
            var fStart = frequency - 0.5;
            var fEnd = frequency + 0.5;
            var nEpoch = timeDomainData.Count;
            var magV = new double[nEpoch];
            for (var iEpoch = 0; iEpoch < nEpoch; iEpoch++)
            {
                var filters = FilterIIR2ndOrder.BPFFactory(_samplingRate, fStart, fEnd);
                var filteredSignal = filters.Filter(timeDomainData[iEpoch]);
                magV[iEpoch] = ArrayHelpers.Rms(filteredSignal);
            }

            return magV;
        }

        /// <summary>
        /// Sums the power over each band's bins; null or empty input yields null.
        /// </summary>
        private double[][] _calculateAbsoluteBandPowerFreqDomain(IReadOnlyList<double[]> powerSpectrum)
        {
            if (powerSpectrum.IsNullOrEmpty())            
                return null;
            
            var nChan = powerSpectrum.Count;

            var power = new double[_nBand][];
            for (var iBand = 0; iBand < _nBand; iBand++)
            {
                var bandPower = new double[nChan];
                for(var iChan=0; iChan<nChan; iChan++)                
                bandPower[iChan] = _bandFreqIndices[iBand].Sum(element => powerSpectrum[iChan][element]);
                
                power[iBand] = bandPower;
            }

            return power;
        }

        private double[][] _calcAbsoluteBandPower(PowerBasedSpectralVariableCalculationOptions options)
        {            
            if (!options.UseTimeDomainDataForPowerCalculation)
            {
                return _calculateAbsoluteBandPowerFreqDomain(options.PowerSpectrum);
            }

            return _calcMagVTimeDomain(options.TimeDomainData);
        }

        /// <summary>
        /// In the frequency domain this reads one bin, floor(frequency / _dF), without summing over
        /// 1 Hz. For example, 10.3 Hz with 0.5 Hz bins reads bin 20.
        /// </summary>
        private double[] _calcAbsoluteBandPower(PowerBasedSpectralVariableCalculationOptions options, double frequency)
        {
            if (options.UseTimeDomainDataForPowerCalculation)            
                return _calc1HzMagVTimeDomain(options.TimeDomainData, frequency);
            var spectrum = options.PowerSpectrum;
            var nEpoch = spectrum.Count; 
            var freqInd = (int) (frequency/_dF);
            var result = new double[nEpoch];
            for (var i=0; i<nEpoch; i++)            
                result[i] = spectrum[i][freqInd];
            return result;
        }
    }
} 
