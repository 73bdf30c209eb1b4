/*
 * Computes amplitude spectral variables with the Nordenix power-based calculator over every row of
 * the first input, leaving the calculation itself to AmplitudeSpectralVariableEngineBase.
 */
namespace Nordenix.CoreUtils.CascadeProcessing.Engines
{
    #region using
    using System.Collections.Generic;
    using System.Linq;
    using Zalbezo.CascadeProcessing;
    using Zalbezo.CascadeProcessing.Engines.SignalProcessing;
    using Zalbezo.CoreUtils.Helpers;
    using Nordenix.CoreUtils.EEGProcessing;
    #endregion using

    public class NordenixAmplitudeSpectralVariableEngine : AmplitudeSpectralVariableEngineBase
    {
        #region variables
        private List<int> _rows;
        #endregion variables

        #region ctor
        public NordenixAmplitudeSpectralVariableEngine(ProcessingBlockSettingsBase settings) : base(settings)
        {
            AmpSpectralVariableCalculator = new NordenixPowerBasedSpectralVariableCalculator();
        }
        #endregion ctor

        #region private
        protected override double[,] DoProcessing(List<double[,]> inputData)
        {
            // The row list is built once, from the first call's row count; for example, 19 rows
            // gives 0 to 18. Later inputs with another row count still use it, and inputs after
            // the first are ignored.
            if (_rows == null)
            {
                _rows = ArrayHelpers.RangeInt(0, inputData[0].GetLength(0)).ToList();
            }
            return base.ProcessData(inputData[0], _rows);
        }
        #endregion private
    }
}
