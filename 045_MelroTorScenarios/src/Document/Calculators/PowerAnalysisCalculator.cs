/*
 * Runs and caches EEG power analysis for a document in two slots: one for the whole recording and
 * one shared by free selections and selected markers. Calculate builds options from the adapter's
 * current seazoned data settings and the selection, skips work when the matching slot already
 * holds a computed spectrum for equal options, and otherwise cuts the data if needed, runs z-score
 * spectrum analysis for supported montages and starts the power spectrum run.
 * _latestAnalysisIsWholeData then decides which slot the getters read, so they reflect the most
 * recent Calculate call. ResetCalculation drops both slots.
 */
using Zalbezo.Common.DataTypes.Enums;
using Zalbezo.Common.DataTypes.Events;
using Nordenix.Common.CascadeProcessing;
using Nordenix.Common.CascadeProcessing.Settings;
using Zalbezo.CoreUtils.Helpers;
using Zalbezo.CoreUtils.Recording;
using Zalbezo.CoreUtils.Services.Interfaces;
using Nordenix.CoreUtils.EEGProcessing;
using Nordenix.CoreUtils.HeadMap;
using Nordenix.CoreUtils.PowerProcessing;
using System;
using System.Collections.Generic;
using Nordenix.CoreUtils.DataProcessing;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Accord.IO;
using MelroTor.Scenarios.DataProcessing;


namespace MelroTor.Scenarios.Document.Calculators;

public class PowerAnalysisCalculator
{
    public event EventHandler<ZalbezoProgressEventArgs> OnProgressEvent;
    /// <summary>
    /// A new Guid per instance, shown in the status report that GetSpectrum puts in its exception.
    /// </summary>
    public Guid UniqueID { get; }
    private readonly NFXDocumentAdapter _documentAdapter;

    /// <summary>
    /// Chooses which cached pair the getters return; it is set on every Calculate call, including
    /// cache hits.
    /// </summary>
    private bool _latestAnalysisIsWholeData;

    /// <summary>
    /// Whole-data and free-or-marker results sit side by side, so switching back to an earlier time
    /// type can reuse its result without recomputing.
    /// </summary>
    private PowerAnalysis _freeOrMarkerPowerAnalysis;
    private SpectrumsForZScore _freeOrMarkerZScoreSpectrums;
    private PowerAnalysis _wholeDataPowerAnalysis;
    private SpectrumsForZScore _wholeDataZScoreSpectrums;

    /// <summary>
    /// Options of the last run per slot; _alreadyComputed compares new options against them, and
    /// ResetCalculation nulls them.
    /// </summary>
    private PowerAnalysisOptions _latestOptionsForWholeRecording;
    private PowerAnalysisOptions _latestOptionsFreeOrMarker;

    public PowerAnalysisCalculator(NFXDocumentAdapter documentAdapter)
    {
        _documentAdapter = documentAdapter;
        _freeOrMarkerPowerAnalysis = new PowerAnalysis();
        _freeOrMarkerZScoreSpectrums = new SpectrumsForZScore();
        _wholeDataPowerAnalysis = new PowerAnalysis();
        _wholeDataZScoreSpectrums = new SpectrumsForZScore();
        UniqueID = Guid.NewGuid();
    }


    /// <summary>
    /// Can return null after ResetCalculation, until Calculate runs again.
    /// </summary>
    private PowerAnalysis _getLatestAnalysis()
    {
        return _latestAnalysisIsWholeData == false ? _freeOrMarkerPowerAnalysis : _wholeDataPowerAnalysis;
    }

    private SpectrumsForZScore _getLatestZScoreSpectrums()
    {
        return _latestAnalysisIsWholeData == false ? _freeOrMarkerZScoreSpectrums : _wholeDataZScoreSpectrums;
    }

    /// <summary>
    /// Builds diagnostic text with the id, the slot flag and both analyses serialized to JSON, or
    /// Null for a missing one.
    /// </summary>
    private string ReportLatestAnalysisStatus()
    {
        var sb = new StringBuilder("Power Analysis Status:", 1000);
        sb.Append($"My id is: {UniqueID.ToString()}\n");
        sb.Append($"_latestAnalysisIsWholeData: {_latestAnalysisIsWholeData.ToString()}\n.");
        sb.Append("Whole Data Power Analysis:\n");
        sb.Append(_wholeDataPowerAnalysis == null ? "Null\n" : JsonConvert.SerializeObject(_wholeDataPowerAnalysis) + "\n");
        sb.Append("Free Or Marker Power Analysis:\n");
        sb.Append(_freeOrMarkerPowerAnalysis == null ? "Null\n" : JsonConvert.SerializeObject(_freeOrMarkerPowerAnalysis) + "\n");
        return sb.ToString();
    }


    private PowerAnalysisOptions _getLatestAnalysisOptions()
    {
        return _latestAnalysisIsWholeData == false ? _latestOptionsFreeOrMarker : _latestOptionsForWholeRecording;
    }

    /// <summary>
    /// Throws when the selected slot has no computed spectrum, putting the status report into the
    /// message.
    /// </summary>
    public SpectrumData GetSpectrum()
    {
        var analysis = _getLatestAnalysis();
        if (analysis.IsSpectrumComputed == false)
        {
            throw new Exception($"Power Analysis has not been conducted:\n{ReportLatestAnalysisStatus()}");
        }

        return analysis.GetSpectrum();
    }

    /// <summary>
    /// The plain getters pass the selected analysis arrays through DeepClone; the z-score getters
    /// use ?. and so return null when the z-score slot is null, for example after ResetCalculation.
    /// </summary>
    public double[][] GetAbsolutePower()
    {
        return (_getLatestAnalysis().AbsolutePower).DeepClone();
    }

    public double[][] GetAbsolutePowerForZScores()
    {
        return _getLatestZScoreSpectrums()?.GetAbsolutePowerForZScores();
    }

    public double[][] GetRelativePower()
    {
        return (_getLatestAnalysis().RelativePower).DeepClone();
    }

    public double[][] GetRelativePowerForZScores()
    {
        return _getLatestZScoreSpectrums()?.GetRelativePowerForZScores();
    }

    public double[][] GetAbsolutePower1Hz()
    {
        return (_getLatestAnalysis().AbsolutePower1Hz).DeepClone();
    }

    public double[][] GetAbsolutePower1HzForZScores()
    {
        return _getLatestZScoreSpectrums()?.GetAbsolutePower1HzForZScores();
    }

    public double[][] GetPowerRatios()
    {
        return (_getLatestAnalysis().PowerRatios).DeepClone();
    }

    public double[][] GetPowerRatiosForZScore()
    {
        return _getLatestZScoreSpectrums()?.GetPowerRatios();
    }

    public List<double[]> GetPeakFrequencies()
    {
        var analysis = _getLatestAnalysis();
        return analysis.GetPeakFrequencies();
    }

    /// <summary>
    /// includeGridData false asks the analysis for channel values only; true gets the full multi
    /// head map data.
    /// </summary>
    public MultiHeadMapData GetMultiHeadMapData(HeadMapType headMapType, bool includeGridData)
    {
        var analysis = _getLatestAnalysis();
        if (includeGridData == false)
        {
            return analysis.GetHeadMapOnlyChannelData(headMapType);
        }

        return analysis.GetMultiHeadMapData(headMapType);
    }

    public MultiHeadMapData GetMultiHeadMapData(HeadMapType headMapType)
    {
        // The short overload always includes grid data.
        return GetMultiHeadMapData(headMapType, true);
    }


    /// <summary>
    /// The bin width is taken from the first two axis points and the frequency is divided by it and
    /// rounded to pick a bin; each Powers row's value at that bin becomes ChannelData. Example:
    /// bins 0.5 apart and frequency 10.2 give index Math.Round(20.4) = 20.
    /// </summary>
    public HeadMapData GetHeadMap(double frequency)
    {
        var spectrum = _getLatestAnalysis().GetSpectrum();
        double frequencyBinSize = spectrum.FreqAxis[1] - spectrum.FreqAxis[0];
        int frequencyIndex = (int)Math.Round(frequency / frequencyBinSize, 0);
        var recordLength = spectrum.Powers.Count;
        double[] channelDataArray = new double[recordLength];

        for (var i = 0; i < recordLength; i++)
        {
            channelDataArray[i] = spectrum.Powers[i][frequencyIndex];
        }

        var headMapData = new HeadMapData
        {
            ChannelData = channelDataArray
        };
        // Grid values come from a generator built for the spectrum's channel view, fed the same
        // channel values.
        var mapper = new NFHeadMapGenerator(spectrum.ChannelView);
        var frequencyData = mapper.GenerateHeadMapValues(channelDataArray);
        headMapData.GridData = frequencyData;

        return headMapData;
    }

    /// <summary>
    /// A run can be skipped only when the slot for the new time type has stored options, a non-null
    /// analysis with a computed spectrum, and options equal to the new ones; free selections and
    /// markers share one slot, so alternating between them recomputes.
    /// </summary>
    private bool _alreadyComputed(PowerAnalysisOptions newOptions)
    {
        switch (newOptions.AnalysisTimeType)
        {
            case AnalysisTimeType.WholeData:
                {
                    if (_latestOptionsForWholeRecording == null) return false;
                    if (_wholeDataPowerAnalysis == null) return false;
                    if (_wholeDataPowerAnalysis.IsSpectrumComputed == false) return false;
                    if (_latestOptionsForWholeRecording.Equals(newOptions) == true) return true;
                    break;
                }
            default:
                {
                    if (_latestOptionsFreeOrMarker == null) return false;
                    if (_freeOrMarkerPowerAnalysis == null) return false;
                    if (_freeOrMarkerPowerAnalysis.IsSpectrumComputed == false) return false;
                    if (_latestOptionsFreeOrMarker.Equals(newOptions) == true) return true;
                    break;
                }
        }

        return false;
    }

    public void Calculate(FreeSelectionInformation selectionInformation, IDSPServices dspService, CancellationTokenSource cancellationTokenSource)
    {
        // Returns at once when cancellation was already requested, leaving the slot flag and
        // caches unchanged.
        if (cancellationTokenSource.IsCancellationRequested)
        {
            return;
        }

        var seazonedDataOpt = _documentAdapter.GetLatestSeazonedDataOptions();
        var newOptions = new PowerAnalysisOptions()
        {
            FreeSelectionInfo = selectionInformation,
            SeazonedDataOpt = seazonedDataOpt
        };

        // On a cache hit a 100 percent progress event is still raised and the slot flag switched,
        // so the getters read the cached result.
        if (_alreadyComputed(newOptions))
        {
            ProgressEventHandler(null, new ZalbezoProgressEventArgs { Percent = 100 });
            _latestAnalysisIsWholeData = newOptions.AnalysisTimeType == AnalysisTimeType.WholeData;
            return;
        }

        // Heart-rate data is kept only for the raw channel view.
        var seazonedData = _documentAdapter.GetSeazonedData(includeHR: seazonedDataOpt.MontageSettings.OutputSetting.OutputView == ChannelViewType.ViewRaw);

        PowerAnalysis powerAnalysis;
        SpectrumsForZScore zscoreSpectrums;
        if (newOptions.AnalysisTimeType == AnalysisTimeType.WholeData)
        {
            // ??= recreates slots nulled by ResetCalculation; the whole-data run uses the uncut
            // recording.
            _wholeDataPowerAnalysis ??= new PowerAnalysis();
            _wholeDataZScoreSpectrums ??= new SpectrumsForZScore();

            powerAnalysis = _wholeDataPowerAnalysis;
            zscoreSpectrums = _wholeDataZScoreSpectrums;
            _latestOptionsForWholeRecording = newOptions;
        }
        else
        {
            // Only a free selection cuts the data here; for selected markers the data is used as
            // the adapter returns it.
            if (newOptions.AnalysisTimeType == AnalysisTimeType.FreeSelection)
            {
                seazonedData = RecordingChunk.Cut(seazonedData, newOptions.FreeSelectionInfo.FromIndex,
                    newOptions.FreeSelectionInfo.ToIndex);
            }

            _freeOrMarkerPowerAnalysis ??= new PowerAnalysis();
            _freeOrMarkerZScoreSpectrums ??= new SpectrumsForZScore();
            powerAnalysis = _freeOrMarkerPowerAnalysis;
            zscoreSpectrums = _freeOrMarkerZScoreSpectrums;
            _latestOptionsFreeOrMarker = newOptions; // keep the options so that next time we do not re-calculate.
        }

        // The flag is switched before the run starts, so getters read the slot being recomputed.
        _latestAnalysisIsWholeData = newOptions.AnalysisTimeType == AnalysisTimeType.WholeData;


        // Removing before adding keeps a single subscription; ProgressEventHandler removes it
        // again from both slots once progress reaches 100.
        powerAnalysis.ProgressEventHandler -= this.ProgressEventHandler;
        powerAnalysis.ProgressEventHandler += this.ProgressEventHandler;

        // Fixed epoch and overlap settings with both time-domain options off; the cancellation
        // source is handed down to the run.
        var powerSettings = new SetDataOptions()
        {
            cancellationTokenSource = cancellationTokenSource,
            ChannelView = _documentAdapter.GetSeazonedDataType(),
            SamplingRate = _documentAdapter.SamplingRate,
            EpochLength = 2,
            OverLapPercent = 75,
            EEGData = seazonedData,
            UseTimeDomainMethodForSpectrum = false,
            UseTimeDomainMethodForPowerCalculation = false

        };
        // Z-score spectra are computed before the power run and only for montages MontageHelper
        // accepts; otherwise the z-score slot is left untouched.
        if (MontageHelper.IsZScoresAvailableForThisMontage(seazonedDataOpt.MontageSettings.OutputSetting.OutputView, seazonedDataOpt.MontageSettings.MontageType))
        {
            var settings = new ZScorePowerAnalysisSettings
            {
                CuttingInformation = new CuttingInformation
                {
                    FreeSelectionInformation = selectionInformation,
                    SelectedMarkerLabelIndices = seazonedDataOpt.MarkerLabelIndices
                },
                MontageType = seazonedDataOpt.MontageSettings.MontageType
            };
            zscoreSpectrums.Analyze(_documentAdapter, settings, dspService);
        }
        powerAnalysis.SetDataAndRunSpectrumAnalysis(powerSettings);
    }

    /// <summary>
    /// Forwards every progress event; at 100 or more it unsubscribes from both analyses, so each
    /// later run must subscribe again, as Calculate does.
    /// </summary>
    private void ProgressEventHandler(object sender, ZalbezoProgressEventArgs e)
    {
        OnProgressEvent?.Invoke(sender, e);
        if (e.Percent < 100)
            return;

        if (_wholeDataPowerAnalysis != null)
        {
            _wholeDataPowerAnalysis.ProgressEventHandler -= this.ProgressEventHandler;
        }

        if (_freeOrMarkerPowerAnalysis != null)
        {
            _freeOrMarkerPowerAnalysis.ProgressEventHandler -= this.ProgressEventHandler;
        }
    }

    /// <summary>
    /// Nulls both slots and their stored options; Calculate recreates the slots with ??= on its
    /// next run.
    /// </summary>
    public void ResetCalculation()
    {
        /* Whole Record data */
        _wholeDataPowerAnalysis = null;
        _wholeDataZScoreSpectrums = null;
        _latestOptionsForWholeRecording = null;

        /* Free Or Marker data */
        _freeOrMarkerPowerAnalysis = null;
        _freeOrMarkerZScoreSpectrums = null;
        _latestOptionsFreeOrMarker = null;

        _latestOptionsForWholeRecording = null;
        _freeOrMarkerPowerAnalysis = null;
        _latestOptionsFreeOrMarker = null;
    }

    /// <summary>
    /// False when the selected slot or its options are null; otherwise true only when the spectrum
    /// is computed and the channel view it ran with equals the adapter's current one.
    /// </summary>
    public bool IsLatestAnalysisSpectrumComputed()
    {
        var analysis = _getLatestAnalysis();
        var analysisOptions = _getLatestAnalysisOptions();
        if (analysis == null || analysisOptions == null)
            return false;
        return analysis.IsSpectrumComputed
               && analysisOptions.SeazonedDataOpt.MontageSettings.OutputSetting.OutputView == _documentAdapter.GetSeazonedDataType();
    }
    /// <summary>
    /// Cache key for a run: the selection plus the seazoned data options read at Calculate time.
    /// </summary>
    private class PowerAnalysisOptions : IEquatable<PowerAnalysisOptions>
    {
        public required FreeSelectionInformation FreeSelectionInfo { get; init; }

        public required SeazonedDataOptions SeazonedDataOpt { get; init; }

        /// <summary>
        /// No selection means selected markers when marker indices exist, else whole data; a 0 to 0
        /// selection or a negative start throws, and anything else is a free selection. Example:
        /// from 0 to 500 is a free selection, from -1 to 500 throws.
        /// </summary>
        public AnalysisTimeType AnalysisTimeType
        {
            get
            {
                if (FreeSelectionInfo == null)
                {
                    return SeazonedDataOpt.MarkerLabelIndices.IsNullOrEmpty() == false ? AnalysisTimeType.SelectedMarkers : AnalysisTimeType.WholeData;
                }

                if (FreeSelectionInfo.FromIndex == 0 && FreeSelectionInfo.ToIndex == 0)
                {
                    throw new Exception("selection not valid.");
                }

                if (FreeSelectionInfo.FromIndex < 0)
                {
                    throw new Exception("selection not valid.");
                }

                return AnalysisTimeType.FreeSelection;
            }
        }
        /// <summary>
        /// Comparison depth follows this side's time type: whole data compares only montage and
        /// filtering settings, markers compare the full seazoned options, and a free selection also
        /// compares the index range. Reading the time type can throw for an invalid selection.
        /// </summary>
        public bool Equals(PowerAnalysisOptions other)
        {
            if (other == null) return false;
            if (ReferenceEquals(this, other)) return true;

            if (this.AnalysisTimeType == AnalysisTimeType.WholeData)
            {
                return
                this.SeazonedDataOpt.MontageSettings.Equals(other.SeazonedDataOpt.MontageSettings)
                && this.SeazonedDataOpt.FilteringOptions.Equals(other.SeazonedDataOpt.FilteringOptions);
            }
            else if (this.AnalysisTimeType == AnalysisTimeType.SelectedMarkers)
            {
                return
                this.SeazonedDataOpt.Equals(other.SeazonedDataOpt);
            }

            return
                this.SeazonedDataOpt.Equals(other.SeazonedDataOpt) &&
                this.FreeSelectionInfo.Equals(other.FreeSelectionInfo);
        }

        public override bool Equals(object obj) => this.Equals(obj as PowerAnalysisOptions);
        public override int GetHashCode() => HashCode.Combine(FreeSelectionInfo, SeazonedDataOpt);
    }
}
