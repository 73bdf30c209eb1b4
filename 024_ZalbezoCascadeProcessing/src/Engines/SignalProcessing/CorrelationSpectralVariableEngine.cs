/*
 * Computes channel-by-channel matrices from a stacked power-over-phase spectrum, limited to the
 * frequency bins of one chosen band. GenerateMetaData turns that band into bin indices using the
 * upstream SpectrumMetaData. DoProcessing then splits the input and, depending on the variable
 * type, returns an SCC, phase (PH) or asymmetry matrix of channels × channels. The output rate
 * equals the input block's rate.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Zalbezo.CoreUtils.Helpers;
using Zalbezo.CoreUtils.SignalProcessing;
using Zalbezo.CascadeProcessing.Settings.SignalProcessing;
using Zalbezo.Common.DataTypes.Enums;
using Zalbezo.Common.DataTypes.Eeg;

namespace Zalbezo.CascadeProcessing.Engines.SignalProcessing
{
    public class CorrelationSpectralVariableEngine:ProcessingBlockBase
    {
        private SpectrumMetaData _spectrumInfo;
        private List<int> _bandFreqIndices;

        public CorrelationSpectralVariableEngine(ProcessingBlockSettingsBase settings) : base(settings)
        {
            
        }

        protected override double[,] DoProcessing(List<double[,]> inputdata)
        {
            double[,] data = inputdata[0];
            // The top half of the rows is power and the bottom half is phase. Example: 16 rows
            // give 8 channels.
            int nChan = data.GetLength(0) / 2;
            var content = (CorrelationSpectralVariableSettings) Settings;
            double[,] dummy;
            double[,] powers = data.SplitVertical(nChan, out dummy);

            switch (content.VariableType)
            {
                    case CorrelationSpectralVariableType.SCC:
                        return calcSCC(powers);
                    case CorrelationSpectralVariableType.PH:
                    double[,] phases = dummy;
                        return calcPH(powers, phases);
                    case CorrelationSpectralVariableType.Asymmetry:
                        return calcAsymmetry(powers);
                    default:
                    throw new ArgumentOutOfRangeException();
            }
        }



        /// <summary>
        /// For each row channel i, picks the band bin with the most power. For every column j, it
        /// takes phase of j minus phase of i at that bin, adds 2π while the difference is negative,
        /// and scales so 2π maps to 100. Example: a difference of −π/2 becomes 3π/2, which gives
        /// 75. Each row uses its own channel's bin, so the matrix is generally not symmetric.
        /// </summary>
        private double[,] calcPH(double[,] amp, double[,] phase)
        {
            int nChan = phase.GetLength(0);
            var output = new double[nChan, nChan];

            var freqBinSelectedPerChannel = new int[nChan];
            for (int iChan = 0; iChan < nChan; iChan++)
            {
                // Starting at -1 lets a zero-power bin still be chosen. With an empty band the
                // chosen bin stays 0.
                double maxPower = -1;
                foreach (int freqIndex in _bandFreqIndices)
                {
                    if (amp[iChan, freqIndex] > maxPower)
                    {
                        freqBinSelectedPerChannel[iChan] = freqIndex;
                        maxPower = amp[iChan, freqIndex];
                    }
                }
            }



            for (int i = 0; i < nChan; i++)
            {
                for (int j = 0; j < nChan; j++)
                {
                    int freqIndex = freqBinSelectedPerChannel[i];

                    double phaseDiff = phase[j, freqIndex] - phase[i, freqIndex];
                    while (phaseDiff < 0)
                        phaseDiff += 2 * Math.PI;
                    output[i, j] = 50 * phaseDiff / Math.PI;
                }
            }

            return output;
        }

        /// <summary>
        /// Sums band power per channel. For each ordered pair it gives 100*(xi−xj)/(xi+xj).
        /// Example: 30 and 10 give 50 one way and −50 the other. The diagonal and pairs whose sum
        /// is not positive stay 0.
        /// </summary>
        private double[,] calcAsymmetry(double[,] amp)
        {
            int nChan = amp.GetLength(0);
            double[] x = new double[nChan];

            int i = 0;
            while(i < nChan)
            {
                // Sum runs immediately, so the lambda reads the current value of i.
                x[i] = _bandFreqIndices.Sum(element => amp[i, element]);
                i++;
            }
                
            
            var output = new double[nChan, nChan];
            for (i = 0; i < nChan; i++)
            {
                double x1 = x[i];
                for (int j = 0; j < nChan; j++)
                {
                    if(i==j)
                        continue;
                    double x2 = x[j];
                    double denom = x1 + x2;
                    if (denom <= 0) continue;
                    output[i, j] = 100*(x1-x2)/denom;
                }
            }

            return output;
        }

        /// <summary>
        /// Squared correlation of two channels' band amplitudes, as a percentage: 100*(Σ ai·aj)² /
        /// (Σai² · Σaj²). Example: a=(1,2) and b=(2,4) give 100*10²/(5*20) = 100. Pairs where
        /// either channel has no band power stay 0.
        /// </summary>
        private double[,] calcSCC(double[,] amp)
        {
            int nChan = amp.GetLength(0);
            var output = new double[nChan, nChan];

            double[] sumOfSquares = calcSumofSquaresofAmps(amp);


            // ReSharper disable once PossibleNullReferenceException
            int iChan = 0;
            while (iChan < nChan)
            {
                int jChan = 0;
                while (jChan < nChan)
                {
                    var denom = sumOfSquares[iChan] * sumOfSquares[jChan];
                    if (denom>0)
                    {
                        double numCross = _bandFreqIndices.Sum(i => amp[iChan, i] * amp[jChan, i]);
                        output[iChan, jChan] = 100 * numCross * numCross / denom;
                    }
                    jChan++;
                }
                iChan++;
            }

            return output;
        }

        
        /// <summary>
        /// Per-channel sum of squared amplitudes over the band bins. These are the two factors of
        /// the SCC denominator.
        /// </summary>
        private double[] calcSumofSquaresofAmps(double[,] amp)
        {
            int nChan = amp.GetLength(0);
            var output = new double[nChan];

            for (int iChan = 0; iChan < nChan; iChan++)
            {
                foreach (int freqIndex in _bandFreqIndices)
                {
                    double a = amp[iChan, freqIndex];
                    output[iChan] += a * a; 
                }
            }

            return output;
        }


        protected override MetaDataEventArgs GenerateMetaData()
        {
            double timeDomainSamplingRate = InputMetaData[0].ProcMetaData.DataRate;
            // The direct cast throws if the upstream metadata is of another type.
            _spectrumInfo = (SpectrumMetaData)InputMetaData[0].ProcMetaData.MetaData;
            var settings = (CorrelationSpectralVariableSettings)Settings;
            // SelectedBandIndex chooses which entry of BandDefinitions is turned into bin indices.
            BandDefinition bd = settings.BandDefinitions[settings.SelectedBandIndex];
            var helper = new SpectrumHelper(_spectrumInfo.TimeDomainSamplingRate, _spectrumInfo.Nfft);
            _bandFreqIndices = helper.CalcBandFreqIndices(bd);

            return new MetaDataEventArgs()
            {
                ProcMetaData = new BlockMetaData()
                {
                    DataRate = timeDomainSamplingRate
                }
            };
        }
    }
}
