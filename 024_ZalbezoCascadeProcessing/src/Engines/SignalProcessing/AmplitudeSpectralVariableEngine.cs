/*
 * Computes amplitude spectral variables from the first input matrix. It uses the base class's
 * ProcessData with a power-based calculator built from the configured band definitions. The EEG
 * row list is fixed at construction, so it does not follow the row count of the data that actually
 * arrives.
 */
using System.Collections.Generic;
using System.Linq;

using Zalbezo.CascadeProcessing.Settings.SignalProcessing;
using Zalbezo.Common.DataTypes.Eeg;
using Zalbezo.CoreUtils.Helpers;
using Zalbezo.CoreUtils.SignalProcessing;

namespace Zalbezo.CascadeProcessing.Engines.SignalProcessing
{
    public class AmplitudeSpectralVariableEngine : AmplitudeSpectralVariableEngineBase
    {
        private readonly List<int> _eegRows;

        public AmplitudeSpectralVariableEngine(AmplitudeSpectralVariableSettings settings) :
            base(settings)
        {
            AmpSpectralVariableCalculator = new PowerBasedSpectralVariableCalculator(new BandDefinitions
            {
                Bands = settings.BandDefinitions
            });

            // The row list comes from ArrayHelpers.RangeInt(0, 19) and is built once here. Every
            // call uses the same rows, whatever the size of the input.
            _eegRows = ArrayHelpers.RangeInt(0, 19).ToList();
        }

        #region Overrides of ProcessingBlockBase

        protected override double[,] DoProcessing(List<double[,]> inputData)
        {
            // Only the first input matrix is processed. Any further inputs are ignored.
            return ProcessData(inputData[0], _eegRows);
        }

        #endregion

    }
}
