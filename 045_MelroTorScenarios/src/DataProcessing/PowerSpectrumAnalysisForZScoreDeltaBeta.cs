/*
 * Runs the inherited power analysis on montaged, filtered data that has been brought to a fixed
 * 128 Hz rate. Analyze builds montage and filter options and asks the document adapter for the
 * processed data. It optionally cuts a sample range out of that data, resamples the result, then
 * hands it to SetDataAndRunSpectrumAnalysis. The results stay in the inherited power properties,
 * where SpectrumsForZScore reads them.
 */
using System.Collections.Generic;
using Accord.Math;
using Zalbezo.CoreUtils.Helpers;
using Zalbezo.CoreUtils.Services.Interfaces;
using Zalbezo.CoreUtils.SignalProcessing.Filters.Contract;
using Nordenix.CoreUtils.DataProcessing;
using Nordenix.CoreUtils.PowerProcessing;
using MelroTor.Scenarios.Document;

namespace MelroTor.Scenarios.DataProcessing
{
    internal class PowerSpectrumAnalysisForZScoreDeltaBeta : PowerAnalysis
    {
        /// <summary>
        /// Target rate for all data fed to the analysis; SetDataOptions.SamplingRate below reuses
        /// it, so the declared rate matches the resampled data.
        /// </summary>
        private static int ZScoreSRate => 128;
        private List<double[]> _resample(List<double[]> allData, int sRate)
        {
            List<double[]> result;
            // Rates of exactly 8, 4 or 2 times the target are subsampled by that factor; for
            // example, 512 Hz input is subsampled by 4 to give 128 Hz.
            if (sRate == ZScoreSRate * 8)
            {
                result = ArrayHelpers.SimpleSubSample(allData, 8);
            }
            else if (sRate == ZScoreSRate * 4)
            {
                result = ArrayHelpers.SimpleSubSample(allData, 4);
            }
            else if (sRate == ZScoreSRate * 2)
            {
                result = ArrayHelpers.SimpleSubSample(allData, 2);
            }
            else if (sRate == ZScoreSRate)
            {
                // Already at the target rate: the same list is returned, not a copy.
                result = allData;
            }
            else
            {
                // Any other rate, such as 250 Hz, goes to ResamplerX with the source and target
                // rates.
                result = new Zalbezo.Common.Audio2.ResamplerX().Resample(allData, sRate, ZScoreSRate);
            }

            return result;
        }
        public void Analyze(NFXDocumentAdapter documentAdapter, ZScorePowerAnalysisSettings settings, IDSPServices dspService)
        {
            var seazonedDataOptions = new SeazonedDataOptions
            {
                MontageSettings = new MontageOptions
                {
                    MontageType = settings.MontageType,
                    OutputSetting = new Nordenix.Common.CascadeProcessing.MontageOutputSetting()
                    {
                        OutputView = Nordenix.Common.CascadeProcessing.ChannelViewType.ViewA,
                        IncludeHR = false
                    }
                },
                FilteringOptions = new BasicFilteringOptions(NotchType.Notch50Hz, true, 1.0, 40.0, true, 3.0, false),
                MarkerLabelIndices = settings.CuttingInformation?.SelectedMarkerLabelIndices
            };
            SeazonedData seazonedData = documentAdapter.GetASpecialSeazonedData(seazonedDataOptions);

            List<double[]> allData;
            // Both null checks are needed before reading FromIndex and ToIndex; without a free
            // selection the whole processed data is used.
            if (settings.CuttingInformation != null && settings.CuttingInformation.FreeSelectionInformation != null)
            {
                allData = Zalbezo.CoreUtils.Recording.RecordingChunk.Cut(seazonedData.Data, settings.CuttingInformation.FreeSelectionInformation.FromIndex, settings.CuttingInformation.FreeSelectionInformation.ToIndex);
            }
            else
            {
                allData = seazonedData.Data;
            }
            // The document's rate must describe the cut data, because resampling happens after the
            // cut.
            List<double[]> resampleData = _resample(allData, documentAdapter.SamplingRate);

            SetDataOptions setDataOptions = new SetDataOptions
            {
                cancellationTokenSource = null,
                ChannelView = Nordenix.Common.CascadeProcessing.ChannelViewType.ViewA,
                SamplingRate = ZScoreSRate,
                EpochLength = 2,
                OverLapPercent = 75,
                EEGData = resampleData,
                UseTimeDomainMethodForSpectrum = false,
                UseTimeDomainMethodForPowerCalculation = false
            };
            base.SetDataAndRunSpectrumAnalysis(setDataOptions);
        }
    }
}
