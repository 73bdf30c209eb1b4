/*
 * Configures the base power calculator with sixty 1 Hz-wide bands centred on the whole frequencies
 * 1 to 60, so each band power is the power around one integer frequency.
 */
using System.Collections.Generic;
using Zalbezo.CoreUtils.SignalProcessing;
using Zalbezo.Common.DataTypes.Eeg;

namespace Nordenix.CoreUtils.EEGProcessing
{
    public class PowerBasedSpectralVariableCalculatorSingleHz : PowerBasedSpectralVariableCalculator
    {
        private static BandDefinitions _get1HzBandDefinitions()
        {
            var bands = new List<BandDefinition>(60);
            for (var i = 1; i <= 60; i++)
            {
                // Band i spans i - 0.5 to i + 0.5 Hz and is labelled F followed by i; for example,
                // i = 10 gives 9.5 to 10.5 Hz and F10.
                bands.Add(new BandDefinition
                {
                    FMinHz = i - 0.5,
                    FMaxHz = i + 0.5,
                    Label = "F" + i.ToString()
                });
            }

            return new BandDefinitions()
            {
                Bands = bands
            };
        }

        public PowerBasedSpectralVariableCalculatorSingleHz() : base(_get1HzBandDefinitions())
        {
        }
    }
}
