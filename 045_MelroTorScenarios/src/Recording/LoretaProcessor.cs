/*
 * Estimates cortical sources from the first nineteen raw channels in two branches sharing one
 * filtered chunk: an area branch that averages the selected atlas area over all time points,
 * windows it and converts it to band powers, and a cortex branch that computes all voxels from one
 * sample once per samplingRate samples. Both branches start in stages measured from the
 * construction time, so filter, buffer and calculators warm up before anything is emitted at 11 s.
 * SetSelectedArea may be called at any time; it resets only the area calculator, and the area
 * buffer adapts to a new row count on the next feed.
 */
using System.Collections.Generic;
using System.Linq;
using Nordenix.CoreUtils.EEGProcessing;
using Nordenix.CoreUtils.InverseProcessing;
using Zalbezo.CoreUtils.Services.Interfaces;
using Zalbezo.Common.DataTypes.Enums;
using Zalbezo.Common.Inverse.CascadeProcessing.Settings;
using Zalbezo.Common.Inverse.SourceModel;
using Zalbezo.Common.Inverse.SourceModel.Loreta2394Model;
using Zalbezo.CoreUtils.Helpers;
using Zalbezo.CoreUtils.SignalProcessing;
using Zalbezo.CoreUtils.SignalProcessing.Filters.Contract;

namespace MelroTor.Scenarios.Recording
{
    /// <summary>
    /// Estimates the cortical source activity from the 19 EEG channels and provides it
    /// either as voxel values (cortex view) or as area band activities (area view).
    /// </summary>
    internal class LoretaProcessor
    {
        /// <summary>
        /// Chunks with fewer rows are skipped entirely, and the filter is built for exactly this
        /// many channels.
        /// </summary>
        private const int NLoretaChannel = 19;
        private const int BrodmannAtlasIndex = 2;

        /// <summary>
        /// Stage thresholds in seconds after _startTime: filtering from 3 s, area sources from 5 s,
        /// area buffering from 7 s, band powers and cortex sources from 9 s, outputs from 11 s. The
        /// gaps let each stage run on settled input before its result is used.
        /// </summary>
        private const double FilterStartTime = 3;
        private const double AreaSourceStartTime = 5;
        private const double AreaBufferStartTime = 7;
        private const double SourceStartTime = 9;
        private const double OutputStartTime = 11;

        /// <summary>
        /// A 4000 ms window with 3000 ms overlap advances by 1000 ms, so the area window moves on
        /// by one second of data each time.
        /// </summary>
        private const int AreaWindowLengthMs = 4000;
        private const int AreaWindowOverlapMs = 3000;
        private const double AreaActivityScale = 1000;

        private readonly int _samplingRate;
        private readonly double _startTime;
        /// <summary>
        /// Samples counted since the last cortex calculation; the remainder carries over between
        /// chunks.
        /// </summary>
        private int _skip;

        private readonly MultiChannelIIRFilterBase _filter;
        private readonly Loreta2394Calculator _cortexCalculator;
        private readonly Loreta2394Calculator _areaCalculator;
        private readonly NordenixPowerBasedSpectralVariableCalculator _areaPowerCalculator;
        private MultiChannelDoubleBuffer _areaBuffer;
        private int _areaBufferChannelCount;

        public LoretaProcessor(IDSPServices dspServices, int samplingRate, NotchType notchType, int selectedAreaIndex, double startTime)
        {
            _samplingRate = samplingRate;
            _startTime = startTime;

            _filter = dspServices.CreateMultiChannelIIRFilter(InverseSolutionHelper.GetLORETAFilterSettings(notchType), NLoretaChannel, samplingRate);

            _cortexCalculator = new Loreta2394Calculator();
            _cortexCalculator.Reset(new SourceCalculationSettings()
            {
                VoxelOutput = VoxelOutputType.AllVoxels,
                TimeOutput = TimeOutputType.SingleTime
            });

            _areaCalculator = new Loreta2394Calculator();
            SetSelectedArea(selectedAreaIndex);

            _areaPowerCalculator = new NordenixPowerBasedSpectralVariableCalculator();
            _areaPowerCalculator.SetSpectrumInfo(samplingRate, 0);
        }

        /// <summary>
        /// Updates the displayed brain area at run-time; -1 shows no area.
        /// </summary>
        public void SetSelectedArea(int selectedAreaIndex)
        {
            // Reset replaces the whole area setup; with -1 the selection list is empty, and
            // AllTimes asks for every time point of the chunk, unlike the single time used by the
            // cortex calculator.
            _areaCalculator.Reset(new SourceCalculationSettings()
            {
                VoxelOutput = VoxelOutputType.SelectedArea,
                OutputSelections = selectedAreaIndex != -1
                    ? new List<LORETAOutputSelection>()
                    {
                        new LORETAOutputSelection()
                        {
                            AtlasIndex = BrodmannAtlasIndex,
                            AreaIndex = selectedAreaIndex,
                            CalculationType = VoxelCalculationType.Average
                        }
                    }
                    : new List<LORETAOutputSelection>(),
                TimeOutput = TimeOutputType.AllTimes
            });
        }

        /// <param name="rawData">Raw (unfiltered) signal; the first nineteen channels are used regardless of the montage.</param>
        public void Process(double[,] rawData, double time, out double[,] cortexValues, out double[] areaActivity)
        {
            cortexValues = null;
            areaActivity = null;

            // dt is seconds since construction, from the recorded time the controller passes in;
            // before 3 s nothing is filtered, so the filter state starts with later data.
            double dt = time - _startTime;
            if (dt < FilterStartTime || rawData.GetLength(0) < NLoretaChannel)
            {
                return;
            }

            int nSample = rawData.GetLength(1);
            double[,] filteredData = _filter.Filter(_getRows(rawData, NLoretaChannel, nSample));

            // Each nested check gates the next stage, so a null result or an early time stops the
            // area branch without affecting the cortex branch below.
            if (dt >= AreaSourceStartTime)
            {
                _areaCalculator.CalcSourceMagnitudes(filteredData, false);
                double[,] areaSources = _areaCalculator.GetSourceMagnitudes();
                if (areaSources != null && dt >= AreaBufferStartTime)
                {
                    double[,] areaWindow = _feedAreaBuffer(areaSources);
                    if (areaWindow != null && dt >= SourceStartTime)
                    {
                        double[][] bandPowers = _areaPowerCalculator.Calculate(new Zalbezo.CoreUtils.SignalProcessing.PowerBasedSpectralVariableCalculationOptions()
                        {
                            VariableType = PowerSpectralVariableType.AbsoluteBandPower,
                            UseTimeDomainDataForPowerCalculation = true,
                            TimeDomainData = ArrayHelpers.GetRowsAsList(areaWindow, Enumerable.Range(0, areaWindow.GetLength(0)).ToList())
                        });

                        if (dt >= OutputStartTime)
                        {
                            // Takes the first entry of each array returned by the calculator and
                            // multiplies it by 1000.
                            areaActivity = bandPowers.Select(band => band[0] * AreaActivityScale).ToArray();
                        }
                    }
                }
            }

            if (dt < SourceStartTime)
            {
                return;
            }

            // Example at 256 Hz with 32-sample chunks: the eighth chunk brings _skip to 256, one
            // cortex calculation runs and _skip returns to 0; with 100-sample chunks the third
            // chunk runs it and leaves a remainder of 44.
            _skip += nSample;
            if (_skip < _samplingRate)
            {
                return;
            }
            _skip -= _samplingRate;

            // Only the first sample of the filtered chunk is used for the cortex estimate.
            _cortexCalculator.CalcSourceMagnitudes(_getRows(filteredData, NLoretaChannel, 1), false);
            double[,] sources = _cortexCalculator.GetSourceMagnitudes();
            if (dt >= OutputStartTime)
            {
                cortexValues = sources;
            }
        }

        private double[,] _feedAreaBuffer(double[,] areaSources)
        {
            int channelCount = areaSources.GetLength(0);
            // Rebuilt when the area calculator's row count changes, for example after
            // SetSelectedArea; the rebuild discards any buffered samples.
            if (_areaBuffer == null || _areaBufferChannelCount != channelCount)
            {
                // Milliseconds become samples by dividing by 1000: at 256 Hz the buffer holds
                // ceil(256 × 4000 / 1000) = 1024 samples and shifts by 256.
                int bufferSize = (int)System.Math.Ceiling(_samplingRate * AreaWindowLengthMs / AreaActivityScale);
                int windowShift = (int)System.Math.Ceiling(_samplingRate * (AreaWindowLengthMs - AreaWindowOverlapMs) / AreaActivityScale);
                _areaBuffer = new MultiChannelDoubleBuffer(channelCount, bufferSize, windowShift);
                _areaBufferChannelCount = channelCount;
            }
            return _areaBuffer.FeedNewSamples(areaSources);
        }

        /// <summary>
        /// Copies the top-left nRow × nColumn block; the source must have at least that many rows
        /// and columns.
        /// </summary>
        private static double[,] _getRows(double[,] data, int nRow, int nColumn)
        {
            double[,] result = new double[nRow, nColumn];
            for (int row = 0; row < nRow; row++)
            {
                for (int col = 0; col < nColumn; col++)
                {
                    result[row, col] = data[row, col];
                }
            }
            return result;
        }
    }
}
