using System;
using System.Collections.Generic;
using Zalbezo.CoreUtils.SignalProcessing;
using Zalbezo.Common.DataTypes.Eeg;

namespace Nordenix.CoreUtils.EEGProcessing
{
    [Obsolete]
    public class SingleHzPowerBasedSpectralVariableCalculator : PowerBasedSpectralVariableCalculator
    {
        private static int _getNOfFrequencies(double df, double fMax)
        {
            // For df=0.5 and fMax=2 this gives 5 frequencies: 0, 0.5, 1, 1.5, 2.
            return (int)Math.Floor(fMax / df) + 1;
        }

        private static BandDefinitions _getBandDefinitions(double df, double fMax)
        {
            var bands = new List<BandDefinition>(_getNOfFrequencies(df, fMax))
            {
                // Even though it is, technically, not a spectral variable on the [df,fmax] spectrum, we must always calculate
                // Constant function because it requires the values requied for cubic interpolation which uses constant at the first
                // and last data.
                new BandDefinition
                {
                    FMinHz = 0,
                    FMaxHz = 0,
                    Label = "F0.0"
                }
            };

            // Each frequency is taken from its index, as in FrequencyAxis, so the band count
            // matches _getNOfFrequencies and FrequencyAxis.
            var nOfFrequencies = _getNOfFrequencies(df, fMax);
            for (var i = 1; i < nOfFrequencies; i++)
            {
                var f = i * df;
                bands.Add(new BandDefinition
                {
                    FMinHz = (f >= 0.5) ? (f - 0.5) : 0,
                    FMaxHz = f + 0.5,
                    Label = "F" + f.ToString()
                });
            }

            return new BandDefinitions()
            {
                Bands = bands
            };
        }

        public double[] FrequencyAxis { get; }
        [Obsolete]
        public SingleHzPowerBasedSpectralVariableCalculator(double df, double fMax) : base(_getBandDefinitions(df, fMax))
        {
            // The axis starts with the 0 Hz constant band and then steps by df, lined up with the
            // band list.
            var nBands = _getNOfFrequencies(df, fMax);
            FrequencyAxis = new double[nBands];
            for (var i = 0; i < nBands; i++)
            {
                FrequencyAxis[i] = i * df;
            }
        }
    }
}
