/*
 * Turns one analysis window and its spectrum into one head map per band and attaches a display
 * range kept across calls. The controller creates it only for views whose head map is available
 * and calls Calculate whenever a new spectrum is produced. Band values come from the
 * spectral-variable calculator using the selected rows of the window and the spectrum rows; each
 * band's values are rendered to a grid by the head-map generator. The range is taken from the
 * first result, afterwards only widens, and is checked every fourth call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Nordenix.CoreUtils.EEGProcessing;
using Nordenix.CoreUtils.HeadMap;
using Nordenix.CoreUtils.PowerProcessing;
using Nordenix.Common.CascadeProcessing;
using Zalbezo.Common.DataTypes.Enums;
using Zalbezo.Common.DataTypes.Eeg;
using Zalbezo.CoreUtils.Helpers;
using Zalbezo.CoreUtils.SignalProcessing;

namespace MelroTor.Scenarios.Recording
{
    /// <summary>
    /// Calculates the band power maps (head maps) from the analysis window
    /// and the power spectrum matching that window.
    /// The intensity range is tracked as the minimum / maximum over the session,
    /// re-evaluated periodically.
    /// </summary>
    internal class PowerMapProcessor
    {
        /// <summary>
        /// The counter runs 0 to 3 across calls, so after the first result calls 2 to 4 only count,
        /// call 5 compares and resets the counter, and so on.
        /// </summary>
        private const int RangeUpdatePeriod = 3;

        private readonly NordenixPowerBasedSpectralVariableCalculator _calculator;
        private readonly BandDefinitions _bands;
        private readonly NFHeadMapGenerator _headMapGenerator;
        private readonly List<int> _eegRows;

        private double _rangeMin;
        private double _rangeMax;
        private int _rangeUpdateCounter;

        public PowerSpectralVariableType PowerMapType { get; private set; }

        public PowerMapProcessor(int samplingRate, int nfft, ChannelViewType outputView, PowerSpectralVariableType powerMapType)
        {
            PowerMapType = powerMapType;

            _bands = BandDefinition.NordenixBandDefinitions();
            _headMapGenerator = new NFHeadMapGenerator(outputView);

            _calculator = new NordenixPowerBasedSpectralVariableCalculator();
            _calculator.SetSpectrumInfo(samplingRate, nfft);

            // Row counts per view: 19 for ViewA, 18 for ViewB and 37 for both; any other view
            // throws, so the caller must check head-map availability first.
            switch (outputView)
            {
                case ChannelViewType.ViewA:
                    _eegRows = Enumerable.Range(0, 19).ToList();
                    break;
                case ChannelViewType.ViewB:
                    _eegRows = Enumerable.Range(0, 18).ToList();
                    break;
                case ChannelViewType.ViewAAndB:
                    _eegRows = Enumerable.Range(0, 37).ToList();
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(outputView), outputView, "Head maps are not available for this view.");
            }

            _resetRange();
        }

        public void SetPowerMapType(PowerSpectralVariableType powerMapType)
        {
            // Setting the same type keeps the current range; a new type makes the next Calculate
            // take the range afresh.
            if (powerMapType == PowerMapType)
            {
                return;
            }

            PowerMapType = powerMapType;
            _resetRange();
        }

        private void _resetRange()
        {
            // Negative infinity marks the range as unset; Calculate tests for any negative
            // maximum.
            _rangeMax = double.NegativeInfinity;
        }

        /// <param name="window">Montage-filtered signal of the last completed analysis window.</param>
        /// <param name="power">Per-channel power spectrum of that window, received with the matching <see cref="SpectrumUpdateArgs"/>.</param>
        public MultiHeadMapData Calculate(double[,] window, double[,] power)
        {
            // The spectrum rows are split into separate arrays, passing the row count minus one to
            // the helper.
            double[][] powers = ArrayHelpers.ToSubRowArrays(power, power.GetLength(0) - 1);
            double[][] bandPowers = _calculator.Calculate(new PowerBasedSpectralVariableCalculationOptions()
            {
                VariableType = PowerMapType,
                UseTimeDomainDataForPowerCalculation = true,
                TimeDomainData = ArrayHelpers.GetRowsAsList(window, _eegRows),
                PowerSpectrum = powers.ToList()
            });

            int bandCount = _bands.Bands.Count;
            MultiHeadMapData multiHeadMapData = new MultiHeadMapData(bandCount);
            // bandPowers is indexed in band order, so the calculator must return at least one
            // array per band definition.
            for (int i = 0; i < bandCount; i++)
            {
                multiHeadMapData.Add(new HeadMapData()
                {
                    Title = _bands.Bands[i].Label,
                    ChannelData = bandPowers[i],
                    GridData = _headMapGenerator.GenerateHeadMapValues(bandPowers[i])
                });
            }

            // First result after construction or a type change: the range is taken directly from
            // this data.
            if (_rangeMax < 0)
            {
                _rangeMin = multiHeadMapData.CalculateMinMaxFromData(out double maxFromData);
                _rangeMax = maxFromData;
            }
            else if (_rangeUpdateCounter >= RangeUpdatePeriod)
            {
                double min = multiHeadMapData.CalculateMinMaxFromData(out double max);
                // The range only widens; a later quieter signal keeps the larger earlier bounds.
                if (min < _rangeMin)
                {
                    _rangeMin = min;
                }
                if (max > _rangeMax)
                {
                    _rangeMax = max;
                }
                _rangeUpdateCounter = 0;
            }
            else
            {
                _rangeUpdateCounter++;
            }

            // Every returned map set carries the tracked range rather than its own min and max, so
            // successive results report the same bounds until the range widens.
            multiHeadMapData.Min = _rangeMin;
            multiHeadMapData.Max = _rangeMax;
            return multiHeadMapData;
        }
    }
}
