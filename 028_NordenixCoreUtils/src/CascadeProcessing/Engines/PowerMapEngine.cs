/*
 * Turns EEG time-domain data on port 0 and its spectrum on port 1 into one map per band or band
 * ratio, with optional head-map grids, and publishes them as metadata instead of block output.
 * GenerateMetaData must run first, because it stores the data rate and builds the calculator from
 * the second input's FFT metadata. Each DoProcessing call computes the maps, applies a shared
 * min/max range that only widens, and raises OnMetaDataReady. PlayTimePropertyChanged resets that
 * range when the map type changes.
 */
namespace Nordenix.CoreUtils.CascadeProcessing.Engines
{
    #region using
    using System.Collections.Generic;
    using System.Linq;
    using Zalbezo.Common.DataTypes.Eeg;
    using Zalbezo.CascadeProcessing;
    using Nordenix.CoreUtils.CascadeProcessing.Settings;
    using Nordenix.CoreUtils.EEGProcessing;
    using Nordenix.CoreUtils.PowerProcessing;
    using Zalbezo.CoreUtils.Helpers;
    using Zalbezo.CascadeProcessing.Engines.SignalProcessing;
    using Nordenix.CoreUtils.HeadMap;
    using Zalbezo.Common.DataTypes.Enums;
    using Nordenix.Common.CascadeProcessing;
    using Zalbezo.CoreUtils.SignalProcessing;
    #endregion using

    public class PowerMapEngine : ProcessingBlockBase
    {
        #region variables

        private double _dataRate;
        /// <summary>
        /// Created in GenerateMetaData only when a second input is connected, so DoProcessing
        /// depends on that call having run with both ports.
        /// </summary>
        private NordenixPowerBasedSpectralVariableCalculator _powerBasedSpectralVariableCalculator;
        private readonly BandDefinitions _bands;
        private readonly NFHeadMapGenerator _headMapGenerator;
        /// <summary>
        /// Running min and max applied to every published set. A negative _rangeMax, which is set
        /// to NegativeInfinity here and after a map-type change, makes DoProcessing take the range
        /// afresh from the next frame.
        /// </summary>
        private double _rangeMin, _rangeMax;
        /// <summary>
        /// Counts frames since the range was last allowed to widen.
        /// </summary>
        private int _rangeUpdateCounter;

        private readonly List<int> _eegRows;
        #endregion variables

        #region ctor
        public PowerMapEngine(PowerMapEngineSettings settings) : base(settings)
        {
            _bands = BandDefinition.NordenixBandDefinitions();
            _headMapGenerator = new NFHeadMapGenerator(settings.OutputMontageSetting.OutputView);
            _rangeMax = double.NegativeInfinity;

            // The number of EEG rows taken from the time-domain input depends on the montage view.
            // For example, ViewAAndB takes rows 0 to 36.
            switch (settings.OutputMontageSetting.OutputView)
            {
                case ChannelViewType.ViewA:
                    _eegRows = ArrayHelpers.RangeInt(0, 19).ToList();
                    break;
                case ChannelViewType.ViewB:
                    _eegRows = ArrayHelpers.RangeInt(0, 18).ToList();
                    break;
                case ChannelViewType.ViewAAndB:
                    _eegRows = ArrayHelpers.RangeInt(0, 37).ToList();
                    break;
                default:
                    throw new System.ArgumentOutOfRangeException();
            }
        }
        #endregion ctor

        #region private
        protected override double[,] DoProcessing(List<double[,]> inputData)
        {
            // Cancellation is checked before and after the calculation, inside each map loop and
            // before publishing. Every exit returns null with nothing published.
            if (TaskCancelTokSrc.IsCancellationRequested == true) { return null; }

            var set = (PowerMapEngineSettings)Settings;
            // The spectrum on port 1 is split using half its row count minus one; for example, 514
            // rows gives 256.
            var sp = ArrayHelpers.ToSubRowArrays(inputData[1], inputData[1].GetLength(0) / 2 - 1);
            var opts = new PowerBasedSpectralVariableCalculationOptions
            {
                UseTimeDomainDataForPowerCalculation = true,
                VariableType = set.PowerMapType,
                TimeDomainData = ArrayHelpers.GetRowsAsList(inputData[0], _eegRows),
                PowerSpectrum = sp
            };
            var powerMaps = _powerBasedSpectralVariableCalculator.Calculate(opts);
            if (TaskCancelTokSrc.IsCancellationRequested == true) { return null; }

            MultiHeadMapData mhmd;
            // Ratio maps take their count and titles from the calculator, and every other type
            // uses one map per Nordenix band, titled by the band's label. In both cases powerMaps
            // must hold at least as many entries as the loop reads.
            if (set.PowerMapType == PowerSpectralVariableType.PowerRatios)
            {
                var ratioCount = _powerBasedSpectralVariableCalculator.NBandRatio;
                mhmd = new MultiHeadMapData(ratioCount);
                for (var i = 0; i < ratioCount; i++)
                {
                    if (TaskCancelTokSrc.IsCancellationRequested == true) { return null; }
                    // Grid values are generated only when IncludeHeadMaps is set, which keeps that
                    // work off frames that only need channel values.
                    mhmd.Add(new HeadMapData
                    {
                        Title = _powerBasedSpectralVariableCalculator.GetPowerRatioLabel(i),
                        ChannelData = powerMaps[i],
                        GridData = set.IncludeHeadMaps ? _headMapGenerator.GenerateHeadMapValues(powerMaps[i]) : null
                    });
                }
            }
            else
            {
                var n = _bands.Bands.Count;
                mhmd = new MultiHeadMapData(n);
                for (var i = 0; i < n; i++)
                {
                    if (TaskCancelTokSrc.IsCancellationRequested == true) { return null; }
                    mhmd.Add(new HeadMapData
                    {
                        Title = _bands.Bands[i].Label,
                        ChannelData = powerMaps[i],
                        GridData = set.IncludeHeadMaps ? _headMapGenerator.GenerateHeadMapValues(powerMaps[i]) : null
                    });

                }
            }
            // The first frame after a reset sets min and max outright. Frames 2 to 4 then raise
            // the counter to 3, and frame 5 widens the range and resets it, so frames 5, 9, 13 and
            // so on update. The range never shrinks until a reset.
            if (_rangeMax < 0d)
            {
                _rangeMin = mhmd.CalculateMinMaxFromData(out var max);
                _rangeMax = max;
            }
            else if (_rangeUpdateCounter >= 3)
            {
                var min = mhmd.CalculateMinMaxFromData(out var max);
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

            mhmd.Min = _rangeMin;
            mhmd.Max = _rangeMax;

            if (TaskCancelTokSrc.IsCancellationRequested == true) { return null; }
            // Results leave only through this event, and the return value is always null, which
            // matches HasOutput being false in PowerMapEngineSettings.
            OnMetaDataReady(new MetaDataEventArgs { ProcMetaData = new BlockMetaData { DataRate = _dataRate, MetaData = mhmd } });
            return null;
        }


        protected override MetaDataEventArgs GenerateMetaData()
        {

            _dataRate = InputMetaData[0].ProcMetaData.DataRate;
            if (InputMetaData.Count > 1)
            {
                // The cast assumes port 1 carries SpectrumMetaData. Its sampling rate and FFT size
                // configure a new calculator each time metadata is regenerated.
                var fftMeta = (Zalbezo.CascadeProcessing.Engines.SignalProcessing.SpectrumMetaData)InputMetaData[1].ProcMetaData.MetaData;
                _powerBasedSpectralVariableCalculator = new NordenixPowerBasedSpectralVariableCalculator();
                _powerBasedSpectralVariableCalculator.SetSpectrumInfo(fftMeta.TimeDomainSamplingRate, fftMeta.Nfft);
            }
            return new MetaDataEventArgs { ProcMetaData = new BlockMetaData { DataRate = _dataRate, MetaData = null } };
        }

        public override void PlayTimePropertyChanged(string propertyName, object value)
        {

            // The old type is read before the base call is passed the new value, so the comparison
            // afterwards detects a real change. Only a changed PowerMapType resets the range, and
            // the frame counter is left as it is.
            var set = (PowerMapEngineSettings)Settings;
            var variableType = set.PowerMapType;

            base.PlayTimePropertyChanged(propertyName, value);

            lock (Settings)
            {
                if (!propertyName.Equals("PowerMapType")) return;
                if (set.PowerMapType == variableType) return;
                _rangeMax = double.NegativeInfinity;
            }
        }


        #endregion private
    }
}
