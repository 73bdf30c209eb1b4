/*
 * Maps frequency bands to FFT bin indices and finds each band's peak frequency per epoch. The
 * instance methods use a bin width of samplingRate / nFft and only the first nFft/2 bins. The
 * static overload accepts any frequency axis. The peak search reads amplitudes per bin and
 * converts the winning bin back to Hz.
 */
using System.Collections.Generic;
using System.Linq;
using Zalbezo.Common.DataTypes.Eeg;
using Zalbezo.CoreUtils.Helpers;

namespace Zalbezo.CoreUtils.SignalProcessing
{
    public class SpectrumHelper
    {
        private readonly int _NFFT;
        private readonly double _df;

        public SpectrumHelper(double samplingRate, int nFft)
        {
            _NFFT = nFft;
            _df = samplingRate/nFft;
        }

        /// <summary>
        /// Keeps bins with FMinHz &lt;= k*df &lt; FMaxHz, among the first nFFT/2 bins. For example,
        /// with df = 1 Hz a band of 8..12 gives bins 8..11.
        /// </summary>
        public List<int> CalcBandFreqIndices(BandDefinition bandDefinition)
        {
            var nFFT = _NFFT/2;
            var freqAxis = new double[nFFT];
            for (var iFreq = 0; iFreq < nFFT; iFreq++)            
                freqAxis[iFreq] = iFreq * _df;           
            var freqIndices = new List<int>();
            for (var nFreq = 0; nFreq < nFFT; nFreq++)
            {
                if (freqAxis[nFreq] >= bandDefinition.FMinHz && freqAxis[nFreq] < bandDefinition.FMaxHz)               
                    freqIndices.Add(nFreq);             
            }
            return freqIndices;
        }

        /// <summary>
        /// Unlike the instance overload, both edges are inclusive and the axis is taken as given. A
        /// band of 8..12 on a 1 Hz axis gives bins 8..12.
        /// </summary>
        public static List<int> CalcBandFreqIndices(BandDefinition bandDefinition, double[] freqAxis)
        {
            var nFreq = freqAxis.Length;
            var freqIndices = new List<int>();
            for (var iFreq = 0; iFreq < nFreq; iFreq++)
            {
                if (freqAxis[iFreq] >= bandDefinition.FMinHz && freqAxis[iFreq] <= bandDefinition.FMaxHz)
                    freqIndices.Add(iFreq);
            }
            return freqIndices;
        }

        public List<int>[] CalcBandFreqIndices(BandDefinitions bandDefinitions)
        {
            var nBand = bandDefinitions.Bands.Count;
            var bandFreqIndices = new List<int>[nBand];
            for (var iBand = 0; iBand < nBand; iBand++)
                bandFreqIndices[iBand] = CalcBandFreqIndices(bandDefinitions.Bands[iBand]);
            return bandFreqIndices;
        }

        /// <summary>
        /// Expects one amplitude array per epoch and returns peak frequencies per epoch and band,
        /// rounded to two decimals.
        /// </summary>
        public List<double[]> CalculatePeakFrequencies(List<double[]> amp, BandDefinitions bandDefinitions)
        {
            var iFreqIndices = CalcBandFreqIndices(bandDefinitions);
            var ampArray = ArrayHelpers.To2DArray(amp);
            var peakFreqArray = CalculatePeakFrequencies(ampArray, iFreqIndices);
            peakFreqArray.Round(2);
            return peakFreqArray.ToList();
        }

        /// <summary>
        /// Strict comparison keeps the lowest bin on ties. A band with no bins reports 0 Hz,
        /// because maxIndex starts at 0.
        /// </summary>
        private double[,] CalculatePeakFrequencies(double[,] amp, List<int>[] bandFreqIndices)
        {
            var nEpoch = amp.GetLength(0);
            var nBand = bandFreqIndices.Length;
            var peakFrequency = new double[nEpoch, nBand];
            for(var iEpoch=0; iEpoch<nEpoch; iEpoch++)
                for (var iBand = 0; iBand < nBand; iBand++)                
                {
                    var maxPower = -1.0;
                    var maxIndex = 0;
                    for (var iFreq = 0; iFreq < bandFreqIndices[iBand].Count; iFreq++)
                    {
                        var ifreq = bandFreqIndices[iBand][iFreq];
                        var spectrumCount = amp[iEpoch, ifreq];
                        if (spectrumCount > maxPower)
                        {
                            maxIndex = ifreq;
                            maxPower = spectrumCount;
                        }
                    }
                    peakFrequency[iEpoch,iBand] = maxIndex * _df;
                }
            return peakFrequency;
        }
    }
}
