/*
 * Computes a power spectrum for each entry of the EEG data and derives absolute, relative, ratio,
 * peak-frequency and 1 Hz power tables from it. SetDataAndRunSpectrumAnalysis must run first: it
 * stores the options and builds the spectra, either with a time-domain single-Hz calculator or
 * from Hanning-windowed FFT epochs. It then fills the properties in a fixed order and sets
 * IsSpectrumComputed last. The head-map getters slice those stored tables by HeadMapType using the
 * stored channel view. GetTabularBandLabels supplies matching row labels without instance state.
 * Progress goes out through ProgressEventHandler.
 */
using Accord.Math;
using Zalbezo.Common.DataTypes.Eeg;
using Zalbezo.Common.DataTypes.Events;
using Zalbezo.Common.FFTAccord;
using Zalbezo.CoreUtils.Helpers;
using Zalbezo.CoreUtils.Interfaces;
using Zalbezo.CoreUtils.SignalProcessing;
using Nordenix.CoreUtils.EEGProcessing;
using Nordenix.CoreUtils.HeadMap;
using Nordenix.CoreUtils.ZScoreProcessing;
using System;
using System.Linq;
using System.Collections.Generic;
using Nordenix.Common.CascadeProcessing;
using Nordenix.Common.CascadeProcessing.Settings;
using Zalbezo.Common.DataTypes.Enums;
using Interfaces = Zalbezo.CoreUtils.Interfaces;

namespace Nordenix.CoreUtils.PowerProcessing
{
    public class PowerAnalysis : NordenixHeadMappedAnalysis
    {
        #region Fields

        /// <summary>
        /// Kept after the run because the head-map getters read ChannelView from it and Progress
        /// reads its cancellation source.
        /// </summary>
        private SetDataOptions _options;

        private readonly NordenixPowerBasedSpectralVariableCalculator _nfSpectralVariableCalculator;
        private readonly PowerBasedSpectralVariableCalculatorSingleHz _nfSingleHzSpectralVariableCalculator;

        /// <summary>
        /// One spectrum array per entry of the input list, in input order; GetSpectrum hands this
        /// same list out.
        /// </summary>
        private List<double[]> _allPowerSpectrums;
        private double[] _freqAxis;

        private double[][] _peakFrequencies;

        /// <summary>
        /// Number of 1 Hz rows built when 1 Hz powers are read from the existing spectrum: row i
        /// holds the value for i+1 Hz, so rows cover 1 to 64 Hz.
        /// </summary>
        private const int FMax = 64;

        #endregion

        #region Events

        /// <summary>
        /// Public delegate field; Progress raises it unless cancellation has been requested.
        /// </summary>
        public EventHandler<ZalbezoProgressEventArgs> ProgressEventHandler;

        #endregion

        #region Properties

        public bool IsSpectrumComputed { get; private set; }

        public double[][] AbsolutePower { get; private set; }
        public double[][] AbsolutePower1Hz { get; private set; }
        public double[][] RelativePower { get; private set; }
        public double[][] PowerRatios { get; private set; }

        #endregion

        #region Constructor

        public PowerAnalysis()
        {
            _nfSpectralVariableCalculator = new NordenixPowerBasedSpectralVariableCalculator();
            _nfSingleHzSpectralVariableCalculator = new PowerBasedSpectralVariableCalculatorSingleHz();
            
            BandDefinition.NordenixBandDefinitions();
        }

        #endregion

        #region Methods
        
        /// <summary>
        /// Must be called before any getter; each call overwrites every stored result.
        /// </summary>
        public void SetDataAndRunSpectrumAnalysis(SetDataOptions options)
        {
            // Must precede the first Progress call, which reads the cancellation source from
            // _options.
            _options = options;

            #region Spectrum Calculating

            Progress(0, "Power Spectrum Analysis Started.");

            if (options.UseTimeDomainMethodForSpectrum)
            {
                var spectralVariableCalculationOptions = new PowerBasedSpectralVariableCalculationOptions
                {
                    UseTimeDomainDataForPowerCalculation = options.UseTimeDomainMethodForPowerCalculation,
                    VariableType = PowerSpectralVariableType.AbsoluteBandPower,
                    TimeDomainData = options.EEGData
                };
                
                // Limits the time-domain spectrum to 0.5 Hz up to half a hertz below Nyquist; for
                // a 256 Hz rate that is 0.5 to 127.5 Hz.
                SingleHzPowerBasedSpectralVariableCalculator singleHzSpectralVariableCalculator = new SingleHzPowerBasedSpectralVariableCalculator(0.5, options.SamplingRate / 2.0 - 0.5);
                // The second argument is the product of sampling rate and epoch length, the same
                // value passed to every calculator's SetSpectrumInfo in this class.
                singleHzSpectralVariableCalculator.SetSpectrumInfo(options.SamplingRate, options.SamplingRate * options.EpochLength);
                double[][] spectrum = singleHzSpectralVariableCalculator.Calculate(spectralVariableCalculationOptions);
                // The calculator returns a jagged array that is turned into a list of its columns,
                // so it has the same list shape as the FFT branch output.
                _allPowerSpectrums = spectrum.GetAsListOfColumns();

                _freqAxis = singleHzSpectralVariableCalculator.FrequencyAxis;
            }
            else
            {
                var epochPowerSpectrumCalculator = new MultipleEpochPowerSpectrumCalculator(new AccordFFT());
                // The frequency axis comes back through the out parameter; the second out value is
                // discarded.
                _allPowerSpectrums = epochPowerSpectrumCalculator.GetPowerSpectrumMultipleEpochs(options.EEGData, options.SamplingRate,
                        new EpochPowerSpectrumCalculationSpecification {
                            EpochLength = options.EpochLength,
                            OverLapPercent = options.OverLapPercent,
                            PlotLogValues = false,
                            PlotNormalized = false,
                            WindowType = FFTWindowType.Hanning
                        }, out _freqAxis, out _);
            }
            
            Progress(50, "Spectrum Calculated.");

            #endregion

            #region Variables Calculation

            _nfSpectralVariableCalculator.SetSpectrumInfo(options.SamplingRate, options.SamplingRate * options.EpochLength);

            // Passes both the time-domain data and the spectrum just built, so the calculator can
            // use either according to the power-calculation flag.
            var powerBasedSpectralVariableCalculationOptions = new PowerBasedSpectralVariableCalculationOptions
            {
                UseTimeDomainDataForPowerCalculation = options.UseTimeDomainMethodForPowerCalculation,
                VariableType = PowerSpectralVariableType.AbsoluteBandPower,
                TimeDomainData = options.EEGData,
                PowerSpectrum = _allPowerSpectrums
            };
            
            AbsolutePower = _nfSpectralVariableCalculator.Calculate(powerBasedSpectralVariableCalculationOptions);

            Progress(75, "Band Absolute Powers Calculated.");

            // These calls are given only a variable type, so whatever they work on must come from
            // the Calculate call just above; keep them after it and before VariableType is
            // changed.
            RelativePower = _nfSpectralVariableCalculator.CalculateExpress(PowerSpectralVariableType.RelativeBandPower);
            PowerRatios = _nfSpectralVariableCalculator.CalculateExpress(PowerSpectralVariableType.PowerRatios);

            // Reuses the same options object with only the variable type switched, so peak
            // frequencies are drawn from the same inputs as absolute power.
            powerBasedSpectralVariableCalculationOptions.VariableType = PowerSpectralVariableType.PeakFrequency;
            _peakFrequencies = _nfSpectralVariableCalculator.Calculate(powerBasedSpectralVariableCalculationOptions);

            #endregion

            #region 1 Hz Powers

            // Exclusive-or: the separate single-Hz calculator is used only when exactly one of the
            // two time-domain flags is set. When both or neither are set, the 1 Hz values are read
            // straight from the stored spectrum below.
            if (options.UseTimeDomainMethodForPowerCalculation ^ options.UseTimeDomainMethodForSpectrum)
            {
                _nfSingleHzSpectralVariableCalculator.SetSpectrumInfo(options.SamplingRate, options.SamplingRate * options.EpochLength);
                var singleHzCalculationOptions = new PowerBasedSpectralVariableCalculationOptions
                {
                    UseTimeDomainDataForPowerCalculation = options.UseTimeDomainMethodForPowerCalculation,
                    VariableType = PowerSpectralVariableType.AbsoluteBandPower,
                    TimeDomainData = options.EEGData
                    
                };
                
                AbsolutePower1Hz = _nfSingleHzSpectralVariableCalculator.Calculate(singleHzCalculationOptions);
            }
            else
            {
                int epochCount = _allPowerSpectrums.Count;
                // Frequency-major layout: AbsolutePower1Hz[f][e] is the power at f+1 Hz for
                // spectrum entry e.
                AbsolutePower1Hz = new double[FMax][];
                for (int i = 0; i < FMax; i++)
                {
                    AbsolutePower1Hz[i] = new double[epochCount];
                }

                // Only the frequency step is used; the FFT length out value is discarded.
                double df = MultipleEpochPowerSpectrumCalculator.GetNfftAndDf(options.SamplingRate, options.EpochLength, out int _);
                for (int iHz = 1; iHz <= FMax; iHz++)
                {
                    // Maps a whole hertz to the nearest spectrum bin. With df = 0.5, 10 Hz reads
                    // bin 20; with df = 0.25, 10 Hz reads bin 40.
                    int iPower = (int)(Math.Round(iHz / df));
                    for (int iEpoch = 0; iEpoch < epochCount; iEpoch++)
                    {
                        // Frequencies past the end of a spectrum, for example above Nyquist, are
                        // stored as 0 instead of throwing.
                        AbsolutePower1Hz[iHz - 1][iEpoch] = iPower >= _allPowerSpectrums[iEpoch].Length
                            ? 0
                            : _allPowerSpectrums[iEpoch][iPower];
                    }
                }
            }

            // Both remaining progress steps are reported together, before the head-map step.
            Progress(90, "1 Hz Powers Calculated.");
            Progress(100, "Analysis Complete.");

            #endregion

            #region Head Map

            if (options.ChannelView != ChannelViewType.CustomHeadMap)
            {
                var headMapGenerator = new NFHeadMapGenerator(options.ChannelView);
            }

            #endregion

            // Set last, so the guarded getters reject calls until a full run has completed.
            IsSpectrumComputed = true;
        }

        /// <summary>
        /// These helpers pass the stored tables and the stored channel view to the base class
        /// generators; includeGridData is false when only channel values are wanted.
        /// </summary>
        private MultiHeadMapData _getRelativePowerHeadMaps(bool includeGridData = true)
            => GenerateBandedMultiHeadMapData(RelativePower, _options.ChannelView, includeGridData);

        private MultiHeadMapData _getPowerRatioHeadMaps(bool includeGridData = true)
            => GeneratePowerRatioMultiHeadMapData(PowerRatios, _options.ChannelView, includeGridData);

        public MultiHeadMapData GetAbsolutePowerHeadMaps(bool includeGridData = true)
            => GenerateBandedMultiHeadMapData(AbsolutePower, _options.ChannelView, includeGridData);
        
        /// <summary>
        /// iBlock selects a block of twelve 1 Hz rows of AbsolutePower1Hz.
        /// </summary>
        private MultiHeadMapData _getAbsolutePowerHzHeadMaps(int iBlock) 
            => Generate1HzMultiHeadMapData(AbsolutePower1Hz, iBlock, _options.ChannelView);
        
        /// <summary>
        /// Returns the same selections as GetMultiHeadMapData, but without grid data and without
        /// computing Min and Max.
        /// </summary>
        public MultiHeadMapData GetHeadMapOnlyChannelData(HeadMapType headMapType)
        {
            if (!IsSpectrumComputed)
                throw new Exception("Power Analysis has not been conducted yet.");

            // Builds twelve maps straight from AbsolutePower1Hz rows iBlock*12 to iBlock*12+11.
            // For iBlock 2 that is rows 24 to 35, titled F25 to F36. Rows 60 to 63 (61 to 64 Hz)
            // fall in no block.
            MultiHeadMapData getAbsolutePowerHzHeadMaps(int iBlock)
            {
                MultiHeadMapData result = new MultiHeadMapData(12);
                int startFor = iBlock * 12;
                for (int i = startFor, iEnd = (iBlock + 1) * 12; i < iEnd; i++)
                {
                    result.Add(new HeadMapData{ Title = "F" + (i + 1), ChannelData = AbsolutePower1Hz[i]});
                }
                return result;
            }

            MultiHeadMapData result_;
            switch (headMapType)
            {
                case HeadMapType.AbsolutePowerBand:
                    result_ = GetAbsolutePowerHeadMaps(false);
                    break;
                case HeadMapType.RelativePower:
                    result_ = _getRelativePowerHeadMaps(false);
                    break;
                case HeadMapType.PowerRatio:
                    result_ = _getPowerRatioHeadMaps(false);
                    break;
                case HeadMapType.AbsolutePowerHz0112:
                    result_ = getAbsolutePowerHzHeadMaps(0);
                    break;
                case HeadMapType.AbsolutePowerHz1324:
                    result_ = getAbsolutePowerHzHeadMaps(1);
                    break;
                case HeadMapType.AbsolutePowerHz2536:
                    result_ = getAbsolutePowerHzHeadMaps(2);
                    break;
                case HeadMapType.AbsolutePowerHz3748:
                    result_ = getAbsolutePowerHzHeadMaps(3);
                    break;
                case HeadMapType.AbsolutePowerHz4960:
                    result_ = getAbsolutePowerHzHeadMaps(4);
                    break;
                default:
                    // Any map type not listed here throws.
                    throw new NotImplementedException();
            }
            return result_;
        }
        
        /// <summary>
        /// Builds the full head maps, grid data included, for the chosen map type and then sets the
        /// common colour range.
        /// </summary>
        public MultiHeadMapData GetMultiHeadMapData(HeadMapType headMapType)
        {
            if (!IsSpectrumComputed)
                throw new Exception("Power Analysis has not been conducted yet.");

            MultiHeadMapData result;
            switch (headMapType)
            {
                case HeadMapType.AbsolutePowerBand:
                    result = GetAbsolutePowerHeadMaps();
                    break;
                case HeadMapType.RelativePower:
                    result = _getRelativePowerHeadMaps();
                    break;
                case HeadMapType.PowerRatio:
                    result = _getPowerRatioHeadMaps();
                    break;
                case HeadMapType.AbsolutePowerHz0112:
                    result = _getAbsolutePowerHzHeadMaps(0);
                    break;
                case HeadMapType.AbsolutePowerHz1324:
                    result = _getAbsolutePowerHzHeadMaps(1);
                    break;
                case HeadMapType.AbsolutePowerHz2536:
                    result = _getAbsolutePowerHzHeadMaps(2);
                    break;
                case HeadMapType.AbsolutePowerHz3748:
                    result = _getAbsolutePowerHzHeadMaps(3);
                    break;
                case HeadMapType.AbsolutePowerHz4960:
                    result = _getAbsolutePowerHzHeadMaps(4);
                    break;
                default:
                    throw new NotImplementedException();
            }

            // CalculateMinMaxFromData returns the minimum and gives the maximum through its out
            // parameter; both are stored on the result so all maps in the set share one scale.
            result.Min = result.CalculateMinMaxFromData(out double max);
            result.Max = max;

            return result;
        }

        public SpectrumData GetSpectrum()
        {
            if (!IsSpectrumComputed)
                throw new Exception("Power Analysis has not been conducted yet.");

            // Hands out the stored list and frequency axis themselves, so changes made by the
            // caller show up in this instance.
            return new SpectrumData
            {
                Powers = _allPowerSpectrums,
                FreqAxis = _freqAxis,
                ChannelView = _options.ChannelView,
                SamplingRate = _options.SamplingRate
            };
        }

        public List<double[]> GetPeakFrequencies()
        {
            // Same column conversion as applied to the time-domain spectrum.
            return _peakFrequencies.GetAsListOfColumns();
        }

        /// <summary>
        /// Gives the row labels that match the values of each map type; needs no completed
        /// analysis. Each Hz block passes its starting frequency and 12 to RangeInt and appends "
        /// Hz" to every number.
        /// </summary>
        public static List<string> GetTabularBandLabels(HeadMapType mapType)
        {
            switch (mapType)
            {
                case HeadMapType.AbsolutePowerBand:
                case HeadMapType.RelativePower:
                    return BandDefinition.NordenixBandDefinitions().Bands.Select(x => x.Label).ToList();
                case HeadMapType.PowerRatio:
                    // A fresh calculator is created only to read its ratio labels.
                    NordenixPowerBasedSpectralVariableCalculator nfCalc = new NordenixPowerBasedSpectralVariableCalculator();
                    return nfCalc.GetAllPowerRatioLabels();
                case HeadMapType.AbsolutePowerHz0112:
                    return ArrayHelpers.RangeInt(1, 12).Select(x => x.ToString() + " Hz").ToList();
                case HeadMapType.AbsolutePowerHz1324:
                    return ArrayHelpers.RangeInt(13, 12).Select(x => x.ToString() + " Hz").ToList();
                case HeadMapType.AbsolutePowerHz2536:
                    return ArrayHelpers.RangeInt(25, 12).Select(x => x.ToString() + " Hz").ToList();
                case HeadMapType.AbsolutePowerHz3748:
                    return ArrayHelpers.RangeInt(37, 12).Select(x => x.ToString() + " Hz").ToList();
                case HeadMapType.AbsolutePowerHz4960:
                    return ArrayHelpers.RangeInt(49, 12).Select(x => x.ToString() + " Hz").ToList();
                default:
                    throw new ArgumentException("not implemented.");
            }
        }

        #endregion

        #region Events
        
        /// <summary>
        /// Cancellation only silences progress reports; the analysis itself does not check the
        /// token and keeps running.
        /// </summary>
        private void Progress(int percent, string msg)
        {
            if (_options.cancellationTokenSource != null && _options.cancellationTokenSource.IsCancellationRequested)
            {
                return;
            }

            ProgressEventHandler?.Invoke(this, new ZalbezoProgressEventArgs
            {
                Percent = percent,
                Message = msg
            });
        }

        #endregion
    }
}
