/*
 * Computes absolute power at a single frequency, fixed at construction, for the given EEG data,
 * and turns it into one head map. Calculate1Hz must be called before GetSelected1HzHeadMapData,
 * since the head map reads the values Calculate1Hz stores. Each new Calculate1Hz call replaces
 * them. The head map generator is built once, for the channel view passed to the constructor.
 */
using System.Collections.Generic;
using Zalbezo.CoreUtils.SignalProcessing;
using Nordenix.CoreUtils.EEGProcessing;
using Nordenix.CoreUtils.HeadMap;
using Nordenix.Common.CascadeProcessing;

namespace Nordenix.CoreUtils.PowerProcessing
{
    public class SingleFrequencyPowerAnalysis
    {
        #region Fields
        
        private readonly SingleFrequencyPowerBasedSpectralVariableCalculator _singleFrequencyNf1HzSpectralVariableCalculator;
        private readonly NFHeadMapGenerator _headMapGenerator;

        #endregion

        #region Properties

        private double[] _absolutePowerSelected1Hz { get; set; }

        #endregion

        #region Constructor

        /// <summary>
        /// The frequency and channel view cannot be changed afterwards; a different choice needs a
        /// new instance.
        /// </summary>
        public SingleFrequencyPowerAnalysis(ChannelViewType channelViewType, double frequency)
        {
            _singleFrequencyNf1HzSpectralVariableCalculator = new SingleFrequencyPowerBasedSpectralVariableCalculator(frequency);
            _headMapGenerator = new NFHeadMapGenerator(channelViewType);
        }
        #endregion
        #region Methods

        public void Calculate1Hz(List<double[]> eegData, int samplingRate)
        {
            // Zero is passed as the second spectrum argument, and the options below always request
            // the time-domain route.
            _singleFrequencyNf1HzSpectralVariableCalculator.SetSpectrumInfo(samplingRate, 0);

            var powerBasedSpectralVariableCalculationOptions = new PowerBasedSpectralVariableCalculationOptions
            {
                UseTimeDomainDataForPowerCalculation = true,
                VariableType = Zalbezo.Common.DataTypes.Enums.PowerSpectralVariableType.AbsoluteBandPower,
                TimeDomainData = eegData
            };

            // Keeps only row 0 of the calculator's result, the single requested frequency.
            _absolutePowerSelected1Hz = _singleFrequencyNf1HzSpectralVariableCalculator.Calculate(powerBasedSpectralVariableCalculationOptions)[0];
        }

        /// <summary>
        /// Returns the stored values as channel data together with grid values made from the same
        /// array; the values are not copied.
        /// </summary>
        public HeadMapData GetSelected1HzHeadMapData()
        {
            var result = new HeadMapData
            {
                ChannelData = _absolutePowerSelected1Hz
            };

            var data = _headMapGenerator.GenerateHeadMapValues(_absolutePowerSelected1Hz);

            result.GridData = data;
            return result;
        }
        #endregion
    }
}
