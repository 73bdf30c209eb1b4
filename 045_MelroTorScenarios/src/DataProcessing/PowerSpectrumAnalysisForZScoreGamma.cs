/*
 * Runs the same power analysis pipeline as the delta-beta variant, but with a 60 Hz notch and its
 * own band settings. Analyze asks the document adapter for montaged, filtered data and optionally
 * cuts a free-selection sample range out of it. It then passes the data on without resampling, so
 * the spectrum is computed at the document's own rate. The results stay in the inherited power
 * properties.
 */
using System.Collections.Generic;
using Zalbezo.CoreUtils.SignalProcessing.Filters.Contract;
using Nordenix.CoreUtils.DataProcessing;
using Nordenix.CoreUtils.PowerProcessing;
using MelroTor.Scenarios.Document;

namespace MelroTor.Scenarios.DataProcessing
{
    internal class PowerSpectrumAnalysisForZScoreGamma : PowerAnalysis
    {
        public void Analyze(NFXDocumentAdapter documentAdapter, ZScorePowerAnalysisSettings settings)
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
                FilteringOptions = new BasicFilteringOptions(NotchType.Notch60Hz, true, 20.0, 58.0, true, 3.0, false),
                MarkerLabelIndices = settings.CuttingInformation?.SelectedMarkerLabelIndices
            };
            SeazonedData seazonedData = documentAdapter.GetASpecialSeazonedData(seazonedDataOptions);

            List<double[]> allData;
            // Both null checks guard the FromIndex and ToIndex reads; without a free selection the
            // whole processed data set is analysed.
            if (settings.CuttingInformation != null && settings.CuttingInformation.FreeSelectionInformation != null)
            {
                allData = Zalbezo.CoreUtils.Recording.RecordingChunk.Cut(seazonedData.Data, settings.CuttingInformation.FreeSelectionInformation.FromIndex, settings.CuttingInformation.FreeSelectionInformation.ToIndex);
            }
            else
            {
                allData = seazonedData.Data;
            }

            SetDataOptions setDataOptions = new SetDataOptions
            {
                cancellationTokenSource = null,
                ChannelView = Nordenix.Common.CascadeProcessing.ChannelViewType.ViewA,
                SamplingRate = documentAdapter.SamplingRate,
                EpochLength = 2,
                OverLapPercent = 75,
                EEGData = allData,
                UseTimeDomainMethodForSpectrum = false,
                UseTimeDomainMethodForPowerCalculation = false
            };
            base.SetDataAndRunSpectrumAnalysis(setDataOptions);
        }
    }
}
