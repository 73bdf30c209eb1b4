using System;
using System.Diagnostics;
using System.Linq;
using Nordenix.CoreUtils.DataProcessing;
using Nordenix.CoreUtils.EEGProcessing;
using Nordenix.CoreUtils.InverseProcessing;
using Nordenix.CoreUtils.LiveRecording;
using Zalbezo.CoreUtils.Services.Interfaces;
using Zalbezo.Common.DataTypes.Enums;
using Zalbezo.Common.Inverse.CascadeProcessing.Settings;
using Zalbezo.Common.Inverse.SourceModel;
using Zalbezo.Common.Inverse.SourceModel.Loreta2394Model;
using Zalbezo.CoreUtils.Helpers;
using Nordenix.CoreUtils.HeartSignalProcessing;
using Nordenix.CoreUtils.HeadMap;
using Nordenix.CoreUtils.PowerProcessing;
using Zalbezo.CoreUtils.SignalProcessing;
using Zalbezo.CoreUtils.SignalProcessing.Filters.Contract;
using Nordenix.Common.CascadeProcessing;
using Nordenix.Common.CascadeProcessing.Settings;
using Zalbezo.CascadeProcessing.Contracts;
using Zalbezo.Common.DataTypes.Eeg;
using Nordenix.Common.Scenarios.DataProcessing;
using MelroTor.Scenarios.DataProcessing;

namespace MelroTor.Scenarios.Recording
{
    /// <summary>
    /// Runs the live pipeline for each chunk: montage and filtering first, then spectrum and power
    /// maps, then source estimation and heart rate. Every result is handed to RaiseLater, so
    /// subscribers receive it after the chunk's processing rather than from inside it.
    /// </summary>
    public class EEGRecordingController : LiveRecordingControllerBase
    {
        private readonly IDSPServices _dspServices;
        private readonly EEGRecordingControllerSettings _settings;

        private MontageOptions _montageOptions;
        private BasicFilteringOptions _filteringOptions;
        private PowerSpectralVariableType _powerMapType;
        private int _selectedAreaIndex;
        private bool _includePowerMaps;

        private MontageFilterProcessor _montageFilterProcessor;
        private SpectrumProcessor _spectrumProcessor;
        private PowerMapProcessor _powerMapProcessor;
        private LoretaProcessor _loretaProcessor;
        /// <summary>
        /// Set only in the constructor, so heart-rate analysis cannot be switched on or off after
        /// construction, unlike LORETA.
        /// </summary>
        private readonly HeartRateProcessor _heartRateProcessor;

        /// <summary>
        /// (power [μV²/Hz], axis info)
        /// </summary>
        public EventHandler<SpectrumUpdateArgs> SpectrumUpdate;

        /// <summary>
        /// (head maps, axis info)
        /// </summary>
        public EventHandler<PowerMapUpdateArgs> PowerMapUpdate;

        /// <summary>
        /// (voxel values)
        /// </summary>
        public EventHandler<BrainUpdateArgs> BrainUpdate;

        /// <summary>
        /// (area activity band values)
        /// </summary>
        public EventHandler<AreaActivityUpdateArgs> AreaActivityUpdate;

        /// <summary>
        /// (data rate, heart rate time domain statistics)
        /// </summary>
        public EventHandler<HeartRateUpdateArgs> HeartRateUpdate;

        /// <summary>
        /// (spectrum update index, (frequency, power))
        /// </summary>
        public EventHandler<HeartSpectrumUpdateArgs> HeartSpectrumUpdate;

        /// <summary>
        /// Raised when the rendered channel names change (e.g. montage switch)
        /// so dependent UI elements can refresh.
        /// </summary>
        public EventHandler<ChannelsChangedArgs> ChannelsChanged;

        /// <summary>
        /// Channel names rendered in the latest <see cref="LiveRecordingControllerBase.SignalUpdate"/>.
        /// </summary>
        public string[] ChannelNames { get; private set; }

        private const string HeartChannelLabel = "HR";

        /// <summary>
        /// Samples per second of the data produced by <see cref="HeartRateProcessor"/>.
        /// </summary>
        public static double HeartRateDataRate => HeartRateProcessor.DataRate;
        /// <summary>
        /// Returns the channel names rendered in the latest <see cref="LiveRecordingControllerBase.SignalUpdate"/>.
        /// When <paramref name="includeHR"/> is false the synthetic <see cref="HeartChannelLabel"/> channel is dropped.
        /// </summary>
        public string[] GetChannelNames(bool includeHR)
        {
            // Returns the same array reference as ChannelNames when includeHR is true, so callers
            // that modify it also change the controller's copy.
            var all = ChannelNames;
            if (includeHR)
            {
                return all;
            }
            // The match ignores case, so a channel labelled "hr" or "Hr" is dropped as well.
            return all.Where(name => !string.Equals(name, HeartChannelLabel, StringComparison.OrdinalIgnoreCase)).ToArray();
        }

        public EEGRecordingController(IEEGDataSource source, EEGRecordingControllerSettings settings, IDSPServices dspServices) : base(source, settings)
        {
            _dspServices = dspServices;
            _settings = settings;

            // Deep copies keep later edits to the caller's settings objects from silently changing
            // the running pipeline. Changes only take effect through the Update methods.
            _montageOptions = settings.MontageOptions.DeepCopy();
            _filteringOptions = settings.FilteringOptions.DeepCopy();
            _powerMapType = settings.PowerMapOptions.Type;
            _selectedAreaIndex = settings.SubLoretaOptions.SelectedAreaIndex;
            _includePowerMaps = settings.IncludePowerMaps;

            // Must run before the LORETA and heart-rate processors are created, because they read
            // _filteringOptions, which was set just above.
            _buildSignalProcessors();

            if (settings.IncludeLORETA)
            {
                _loretaProcessor = _createLoretaProcessor();
            }

            if (settings.IncludeHeartRate)
            {
                _heartRateProcessor = new HeartRateProcessor(dspServices, settings.SamplingRate, _filteringOptions.NotchType, settings.HRChannelIndex);
            }
        }

        /// <summary>
        /// Updates the filtering options at run-time. The signal processors are only rebuilt when the settings differ.
        /// </summary>
        public void UpdateFilteringOptions(BasicFilteringOptions filteringOptions)
        {
            SafeCallAndRaise(() =>
            {
                // ByPassFiltering is compared separately because Equals on the options may not
                // cover it. A toggle of bypass alone must still rebuild the processors.
                if (filteringOptions.Equals(_filteringOptions) && filteringOptions.ByPassFiltering == _filteringOptions.ByPassFiltering)
                {
                    return;
                }

                _filteringOptions = filteringOptions.DeepCopy();
                _buildSignalProcessors();
            });
        }

        /// <summary>
        /// Updates the montage at run-time. All montage dependent processors are rebuilt when the setting differs.
        /// </summary>
        public void UpdateMontage(MontageOptions montageOptions, bool includePowerMaps, bool includeLoreta)
        {
            SafeCallAndRaise(() =>
            {
                // Only the montage type and the output view count as a change. Calls that differ
                // in nothing else are ignored completely, including any new includePowerMaps or
                // includeLoreta values.
                bool changed = montageOptions.MontageType != _montageOptions.MontageType ||
                               montageOptions.OutputSetting.OutputView != _montageOptions.OutputSetting.OutputView;
                if (!changed)
                {
                    return;
                }

                _montageOptions = montageOptions.DeepCopy();
                _includePowerMaps = includePowerMaps;
                // The rebuild resets the spectrum and power-map processors, so the first spectrum
                // under the new montage appears only after a full new analysis window.
                _buildSignalProcessors();

                if (!includeLoreta)
                {
                    // Dropping the processor discards its warm-up state. Enabling LORETA again
                    // creates a new processor started at the current RecordedTime, so its start-up
                    // delays apply from scratch.
                    _loretaProcessor = null;
                }
                else if (_loretaProcessor == null)
                {
                    _loretaProcessor = _createLoretaProcessor();
                }

                ChannelsChangedArgs args = new ChannelsChangedArgs()
                {
                    ChannelNames = ChannelNames
                };
                // The arguments capture ChannelNames now, so the event reports the names from this
                // rebuild even if another rebuild happens before it is raised.
                RaiseLater(() => ChannelsChanged?.Invoke(this, args));
            });
        }

        /// <summary>
        /// Updates the spectral power variable type of the power maps at run-time.
        /// </summary>
        public void UpdatePowerMapType(PowerSpectralVariableType powerMapType)
        {
            SafeCallAndRaise(() =>
            {
                _powerMapType = powerMapType;
                // The type is also kept in _powerMapType, so a power-map processor that is created
                // lazily later still uses the latest choice.
                _powerMapProcessor?.SetPowerMapType(powerMapType);
            });
        }

        /// <summary>
        /// Updates the sub-LORETA selected area at run-time.
        /// </summary>
        public void UpdateSelectedArea(int selectedAreaIndex)
        {
            SafeCallAndRaise(() =>
            {
                _selectedAreaIndex = selectedAreaIndex;
                _loretaProcessor?.SetSelectedArea(selectedAreaIndex);
            });
        }

        /// <summary>
        /// Called from the constructor and from both run-time update methods. The caller must have
        /// set _montageOptions and _filteringOptions first.
        /// </summary>
        private void _buildSignalProcessors()
        {
            _montageFilterProcessor = new MontageFilterProcessor(
                _dspServices,
                _settings.SamplingRate,
                _settings.ChannelMapInfo,
                _montageOptions.MontageType,
                null,
                _montageOptions.OutputSetting,
                _filteringOptions,
                _filteringOptions.ByPassFiltering);

            // In the ViewRaw view the configured raw labels are shown. Every other view uses the
            // labels produced by the montage processor.
            ChannelNames = _montageOptions.OutputSetting.OutputView == ChannelViewType.ViewRaw
                ? _settings.ChannelLabels.ToArray()
                : _montageFilterProcessor.OutputLabels;

            // Spectrum and power map processors depend on the row count and get (re)built lazily.
            _spectrumProcessor = null;
            _powerMapProcessor = null;
        }

        private LoretaProcessor _createLoretaProcessor()
        {
            // RecordedTime serves as the processor's time origin, so all of its staged start-up
            // delays count from the moment of creation, not from the start of the recording.
            return new LoretaProcessor(_dspServices, _settings.SamplingRate, _filteringOptions.NotchType, _selectedAreaIndex, RecordedTime);
        }

        protected override void ProcessChunk(SignalChunk chunk)
        {
            // LORETA and heart rate below read chunk.Data directly, so the montage and filter
            // settings never affect them.
            double[,] montageData = _montageFilterProcessor.Process(chunk.Data);
            RaiseSignalUpdate(chunk, montageData);

            // The processors are rebuilt when the row count of the montage output changes as well
            // as after a reset. This keeps the FFT buffers sized to the current channel count.
            if (_spectrumProcessor == null || _spectrumProcessor.ChannelCount != montageData.GetLength(0))
            {
                _spectrumProcessor = new SpectrumProcessor(_settings.SamplingRate, montageData.GetLength(0));
                bool hasHeadMap = MontageHelper.IsAvailableHeadMap(_montageOptions.OutputSetting.OutputView, _montageOptions.MontageType);
                // The power-map processor must share the spectrum processor's Nfft, so both are
                // always created together.
                _powerMapProcessor = _includePowerMaps && hasHeadMap
                    ? new PowerMapProcessor(_settings.SamplingRate, _spectrumProcessor.Nfft, _montageOptions.OutputSetting.OutputView, _powerMapType)
                    : null;
            }

            // Returns null until a full analysis window has accumulated. fftWindow is the
            // time-domain window that matches this spectrum.
            double[,] power = _spectrumProcessor.Feed(montageData, out double[,] fftWindow);
            if (power != null)
            {
                // Every update records the montage it was computed with, so subscribers can use
                // IsCalculatedWith to discard updates that arrive after a montage switch.
                MontageOptions montage = _montageOptions;
                SpectrumUpdateArgs spectrumArgs = new SpectrumUpdateArgs()
                {
                    Axis = _spectrumProcessor.Axis,
                    Power = power,
                    Montage = montage
                };
                RaiseLater(() => SpectrumUpdate?.Invoke(this, spectrumArgs));

                if (_powerMapProcessor != null)
                {
                    PowerMapUpdateArgs powerMapArgs = new PowerMapUpdateArgs()
                    {
                        HeadMaps = _powerMapProcessor.Calculate(fftWindow, power),
                        Montage = montage
                    };
                    RaiseLater(() => PowerMapUpdate?.Invoke(this, powerMapArgs));
                }
            }

            if (_loretaProcessor != null)
            {
                // The time passed here is measured on the same clock as the start time given when
                // the processor was created.
                _loretaProcessor.Process(chunk.Data, RecordedTime, out double[,] cortexValues, out double[] areaActivity);

                if (cortexValues != null)
                {
                    BrainUpdateArgs brainArgs = new BrainUpdateArgs()
                    {
                        VoxelValues = cortexValues
                    };
                    RaiseLater(() => BrainUpdate?.Invoke(this, brainArgs));
                }

                if (areaActivity != null)
                {
                    AreaActivityUpdateArgs areaArgs = new AreaActivityUpdateArgs()
                    {
                        BandValues = areaActivity
                    };
                    RaiseLater(() => AreaActivityUpdate?.Invoke(this, areaArgs));
                }
            }

            if (_heartRateProcessor != null)
            {
                _heartRateProcessor.Process(chunk.Data, out double[,] heartStatistics, out double[,] heartSpectrum, out int heartSpectrumIndex);

                if (heartStatistics != null)
                {
                    HeartRateUpdateArgs heartRateArgs = new HeartRateUpdateArgs()
                    {
                        DataRate = HeartRateProcessor.DataRate,
                        Data = heartStatistics
                    };
                    RaiseLater(() => HeartRateUpdate?.Invoke(this, heartRateArgs));
                }

                if (heartSpectrum != null)
                {
                    HeartSpectrumUpdateArgs heartSpectrumArgs = new HeartSpectrumUpdateArgs()
                    {
                        Index = heartSpectrumIndex,
                        Data = heartSpectrum
                    };
                    RaiseLater(() => HeartSpectrumUpdate?.Invoke(this, heartSpectrumArgs));
                }
            }
        }
    }

    /// <summary>
    /// The channel-map, montage, filtering, power-map and sub-LORETA option objects are
    /// dereferenced in the controller's constructor, so they must be non-null.
    /// </summary>
    public class EEGRecordingControllerSettings : LiveRecordingSettings
    {
        public NFChannelMapInfo ChannelMapInfo { get; set; }

        public MontageOptions MontageOptions { get; set; }
        public BasicFilteringOptions FilteringOptions { get; set; }
        public PowerMapOptions PowerMapOptions { get; set; }
        public SubLoretaOptions SubLoretaOptions { get; set; }
        public bool IncludePowerMaps { get; set; }
        public bool IncludeLORETA { get; set; }
        public bool IncludeHeartRate { get; set; }
        /// <summary>
        /// Index of the heart-rate channel within the raw signal chunk.
        /// </summary>
        public int HRChannelIndex { get; set; }
    }

    public class SpectrumUpdateArgs : EventArgs
    {
        /// <summary>
        /// The montage the spectrum was calculated with. Updates calculated with an obsolete montage are discarded.
        /// </summary>
        public MontageOptions Montage { get; set; }

        /// <summary>
        /// True only when the spectrum was calculated with an identical montage; otherwise the update belongs to an older montage and should be ignored.
        /// </summary>
        public bool IsCalculatedWith(MontageOptions montage) => MontageMatcher.IsSame(Montage, montage);
        public SpectrumAxisInfo Axis { get; set; }

        /// <summary>
        /// Power spectrum in the unit of μV²/Hz
        /// </summary>
        public double[,] Power { get; set; }
    }

    public class PowerMapUpdateArgs : EventArgs
    {
        /// <summary>
        /// The montage the power maps were calculated with. Updates calculated with an obsolete montage are discarded.
        /// </summary>
        public MontageOptions Montage { get; set; }

        /// <summary>
        /// True only when the power maps were calculated with an identical montage; otherwise the update belongs to an older montage and should be ignored.
        /// </summary>
        public bool IsCalculatedWith(MontageOptions montage) => MontageMatcher.IsSame(Montage, montage);
        public MultiHeadMapData HeadMaps { get; set; }
    }

    public class BrainUpdateArgs : EventArgs
    {
        public double[,] VoxelValues { get; set; }
    }

    public class AreaActivityUpdateArgs : EventArgs
    {
        public double[] BandValues { get; set; }
    }

    public class HeartRateUpdateArgs : EventArgs
    {
        public double DataRate { get; set; }
        /// <summary>
        /// Rows of intensity, heart rate, ULF, VLF, LF and HF values followed by a row of bad signal flag, RMSSD and SDNN.
        /// </summary>
        public double[,] Data { get; set; }
    }

    public class HeartSpectrumUpdateArgs : EventArgs
    {
        public int Index { get; set; }
        /// <summary>
        /// Frequency row, power spectral density row and a row of peak frequencies followed by percentage powers.
        /// </summary>
        public double[,] Data { get; set; }
    }

    public class ChannelsChangedArgs : EventArgs
    {
        public string[] ChannelNames { get; set; }
    }

    /// <summary>
    /// Compares derived display data against the montage settings currently applied by the controller.
    /// Updates that were calculated with a different montage must not be rendered for the current selection.
    /// </summary>
    internal static class MontageMatcher
    {
        /// <summary>
        /// When either side is null, the match is treated as true so the update is still rendered
        /// rather than dropped.
        /// </summary>
        public static bool IsSame(MontageOptions a, MontageOptions b)
        {
            if (a is null || b is null)
            {
                return true;
            }
            return a.MontageType == b.MontageType && a.OutputSetting.OutputView == b.OutputSetting.OutputView;
        }
    }
}
