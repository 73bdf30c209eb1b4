/*
 * Configures the base power calculator with a single 1 Hz-wide band centred on the given
 * frequency.
 */
using System.Collections.Generic;
using Zalbezo.CoreUtils.SignalProcessing;
using Zalbezo.Common.DataTypes.Eeg;

namespace Nordenix.CoreUtils.EEGProcessing
{
    public class SingleFrequencyPowerBasedSpectralVariableCalculator : PowerBasedSpectralVariableCalculator
    {
        public SingleFrequencyPowerBasedSpectralVariableCalculator(double f) :
            base(new BandDefinitions
            {
                Bands = new List<BandDefinition>
                {
                    new BandDefinition
                    {
                        // f = 10 gives 9.5 to 10.5 Hz labelled F10. The label uses current-culture
                        // formatting, so a fractional f may print with a comma.
                        FMinHz = f - 0.5,
                        FMaxHz = f + 0.5,
                        Label = "F" + f.ToString()
                    }
                }
            })
        {

        }
    }
}
