/*
 * Builds and runs a block-based EEG processing diagram for a recording session, and adjusts its
 * blocks while it runs when the receiver's options change. The constructor fixes ids for the
 * source, network publisher and lab recorder, then adds blocks for a stopwatch, a marker
 * publisher, the montage converter, filtering, the polygraph and the spectrum. It also adds the
 * optional LORETA, heart-rate and power-map groups, wires them by block id and checks the
 * diagram's integrity before creating the controller. The Update methods compare the receiver's
 * current options with private deep-copied snapshots and push only the affected block settings
 * through that controller, so the constructor must run first.
 */
using Nordenix.CoreUtils.CascadeProcessing;
using Nordenix.CoreUtils.DataProcessing;
using Nordenix.Common.CascadeProcessing;
using Nordenix.Common.CascadeProcessing.Settings;
using Nordenix.Common.Scenarios.DataProcessing;
using Nordenix.Common.WPF.Services;
using Nordenix.Common.WPF.ViewModels.CascadeDiagramControl;
using MelroTor.Scenarios.DataProcessing;
using MelroTor.Scenarios.Recording;
using MelroTor.WPF.Core.Common.CascadeDiagram;
using MelroTor.WPF.Helpers;
using MelroTor.WPF.Interfaces;
using MelroTor.WPF.Scenarios.Helpers;
using Zalbezo.CascadeProcessing;
using Zalbezo.CascadeProcessing.Contracts;
using Zalbezo.CascadeProcessing.Settings;
using Zalbezo.CascadeProcessing.Settings.Sinks;
using Zalbezo.CascadeProcessing.Settings.SignalManipulation;
using Zalbezo.CascadeProcessing.Settings.SignalProcessing;
using Zalbezo.Common.DataTypes;
using Zalbezo.Common.Inverse.CascadeProcessing.Settings;
using Zalbezo.Common.Inverse.SourceModel;
using Zalbezo.CoreUtils.SignalProcessing.Filters.Contract;
using System;
using System.Collections.Generic;
using System.Linq;

namespace MelroTor.WPF.CascadeProcessing
{
    /// <summary>
    /// Diagram whose blocks are addressed throughout by fixed integer ids; the Update methods reuse
    /// ids 5, 7, 15, 16, 18, 19 and 21 to 24 and must stay in step with the ids chosen in the
    /// constructor.
    /// </summary>
    [Obsolete("Replaced by MelroTor.Scenarios.Recording.EEGRecordingController.")]
    public class RecordingNordenixDiagram : NordenixDiagramBase, INordenixDiagram
    {       
        /// <summary>
        /// Snapshot of the receiver's filtering options, compared with the live options in
        /// UpdateFilteringOptions to decide which settings of block 5 to push.
        /// </summary>
        private BasicFilteringOptions _filteringOptions;
        /// <summary>
        /// Snapshot of the montage options; UpdateMontageOptions returns early when montage type
        /// and output view match it.
        /// </summary>
        private MontageOptions _montageOptions;
        /// <summary>
        /// Snapshot of the LORETA area selection; its SelectedAreaIndex of -1 means no area is
        /// selected.
        /// </summary>
        private SubLoretaOptions _subLoretaOptions;
        /// <summary>
        /// Snapshot of the power map options; only its Type is compared in UpdatePowerMapOptions.
        /// </summary>
        private PowerMapOptions _powerMapOptions;

        /// <summary>
        /// Kept as a field so the constructor can set its channel map after the block has been
        /// added and PullDataFromDiagramControl can read its output labels.
        /// </summary>
        private readonly EEG1020MontageConverterBlockSettings _montageBlockSettings;

        /// <summary>
        /// Sets up the whole diagram: fixes the settings ids, adds blocks in groups chosen by the
        /// settings flags, connects them, validates the result and only then assigns Controller.
        /// </summary>
        public RecordingNordenixDiagram(ICascadeProcessingServices services, MelroTor.Scenarios.CascadeProcessing.IProcessor dataReceiver, NFEEGDiagramSettings settings)
            : base(dataReceiver)
        {
            // Deep copies keep the snapshots separate from the receiver's objects, so later edits
            // on the receiver show up as differences in the Update methods.
            _filteringOptions = dataReceiver.FilteringOptions.DeepCopy();
            _montageOptions = dataReceiver.MontageOptions.DeepCopy();
            _powerMapOptions = dataReceiver.PowerMapOptions.DeepCopy();

            _subLoretaOptions = dataReceiver.SubLoretaOptions.DeepCopy();

            // Machine name plus a 14-digit timestamp down to the second, so two diagrams started
            // on the same machine in different seconds get different stream names.
            var markerStreamName = Environment.MachineName + "MarkerPublisher" + DateTime.Now.ToString("yyyyMMddHHmmss");

            // Ids 0, 2 and 3 are fixed here because the connections below start at 3 (the lab
            // recorder) and the channel labels are read from the block with id 0.
            settings.Save = true;
            settings.IdSource = 0;
            settings.IdNetworkPublisher = 2;
            settings.IdLabRecorder = 3;
            // The list is created only when null, then the marker stream name is added so the lab
            // recorder also listens to the stream published by block 25.
            settings.LabRecorderAdditionalStreamsToListen ??= new List<string>();
            settings.LabRecorderAdditionalStreamsToListen.Add(markerStreamName);

            // The source, publisher and recorder blocks come from the settings ids set above, so
            // this call must follow those assignments.
            AddEEGSourceLSLAndRecordingGroup(settings);

            var stopWatch = new SourceStopWatchSettings
            {
                Tag = "StopWatch",
                Id = 8
            };
            AddBlock(stopWatch);

            var marker = new Nordenix.Common.CascadeProcessing.Settings.MarkerPublisherBlockSettings
            {
                Id = 25,
                Tag = "Publish Marker",
                StreamName = markerStreamName,
            };
            AddBlock(marker);

            // Output montage starts from the snapshot's montage type, view and heart-rate flag
            // with no channels excluded from the average reference; its channel map is filled in
            // further down.
            _montageBlockSettings = new EEG1020MontageConverterBlockSettings(services)
            {
                Id = 18,
                Tag = "Montage Converter",
                OutputMontageSetting = new MontageSetting
                {
                    MontageType = _montageOptions.MontageType,
                    AverageReferenceExcludedChannels = new List<int>(),
                    OutputView = _montageOptions.OutputSetting.OutputView,
                    IncludeHR = _montageOptions.OutputSetting.IncludeHR
                }
            };
            AddBlock(_montageBlockSettings);

            var polyGraph = new PolyGraphBlockSettings
            {
                Id = 1,
                Tag = "PolyGraph",
                DisplayAdorner = true
            };
            AddBlock(polyGraph);

            // FFT length of 4000 ms matches the 4000 ms window of buffer 20, which feeds this
            // block.
            var spectrum = new SpectrumBlockBaseSettings
            {
                Id = 4,
                FFTLengthMs = 4000, Scaling = 1
            };
            AddBlock(spectrum);

            // Block 5 is the main filter; UpdateFilteringOptions addresses it by this id, and
            // bypassing follows the snapshot's ByPassFiltering flag.
            var filter = new BasicFilteringBlockSettings
            {
                Id = 5, 
                FilterSettings = _filteringOptions,
                ByPassThisBlock = _filteringOptions.ByPassFiltering,
                Tag = "Basic Filter"
            };
            AddBlock(filter);

            var specView = new SpectrumViewBlockSettings 
            { 
                Id = 6, 
                Tag = "Spectrum View" 
            };
            AddBlock(specView);

            // The LORETA group uses ids 7, 15, 16 and 21 to 24; UpdateMontageOptions removes and
            // rebuilds exactly this set.
            if (settings.IncludeLORETA)
            {
                // The LORETA filter is derived only from the notch type of the filtering options,
                // not from the rest of them.
                var loretaFilterSettings = Nordenix.CoreUtils.InverseProcessing.InverseSolutionHelper.GetLORETAFilterSettings(_filteringOptions.NotchType);
                // Start delays in this group rise along each chain (7 at 3000 ms, 21 at 5000, 22
                // at 7000, 15 and 23 at 9000, 16 and 24 at 11000), so no block starts before the
                // block that feeds it.
                var loretaFilter = new BasicFilteringBlockSettings
                {
                    Id = 7,
                    FilterSettings = loretaFilterSettings,
                    Tag = "LORETA Filter",
                    StartDelay = 3000
                };
                AddBlock(loretaFilter);

                var loreta = new LORETABlockSettings
                {
                    Id = 15,
                    Tag = "LORETA",
                    StartDelay = 9000,
                    CalculationSettings = new SourceCalculationSettings
                    {
                        VoxelOutput = VoxelOutputType.None,
                        TimeOutput = TimeOutputType.PowerSpectrom
                    }
                };
                AddBlock(loreta);

                // Scales incoming values into 0 to 100 over a 1000 ms normalization buffer using a
                // shared range.
                var brain3d = new Brain3DIndicatorSettings
                {
                    Id = 16,
                    Tag = "3D Brain",
                    StartDelay = 11000,
                    CommonRange = true,
                    Normalize = true,
                    NormalizeMin = 0.0,
                    NormalizeMax = 100.0,
                    NormalizationBufferLengthms = 1000,
                    Scheme = CombineScheme.MaxNormalize
                };
                AddBlock(brain3d);

                // With SelectedAreaIndex -1 the selection list is empty; any other index yields
                // one selection that averages the voxels of that area in atlas 2.
                var loretaPow = new LORETABlockSettings
                {
                    Id = 21,
                    Tag = "Loreta for source power calculation",
                    StartDelay = 5000,

                    CalculationSettings = new SourceCalculationSettings
                    {
                        VoxelOutput = VoxelOutputType.PowerSpectrum,

                        OutputSelections = _subLoretaOptions.SelectedAreaIndex != -1
                                   ? new List<LORETAOutputSelection>() { new LORETAOutputSelection { AtlasIndex = 2, AreaIndex = _subLoretaOptions.SelectedAreaIndex, CalculationType = VoxelCalculationType.Average } }
                                   : new List<LORETAOutputSelection>(),

                        TimeOutput = TimeOutputType.None,
                    }
                };
                AddBlock(loretaPow);

                // A 4000 ms window with 3000 ms overlap advances 1000 ms per output.
                var buffer22 = new BufferBlockSettings
                {
                    Id = 22,
                    Tag = "Data Buffer for loreta Output",
                    StartDelay = 7000,
                    BufferLengthMs = 4000,
                    BufferOverlapMs = 3000
                };
                AddBlock(buffer22);

                var specVar = new Nordenix.CoreUtils.CascadeProcessing.Settings.NordenixAmplitudeSpectralVariableEngineSettings
                {
                    Id = 23,
                    Tag = "AmplitudeSpectralVar",
                    StartDelay = 9000,
                    UseTimeDomainData = true,
                };
                AddBlock(specVar);

                var viewSpecVar = new ArrayViewBlockSettings
                {
                    Id = 24,
                    Tag = "View Cortex Area Spectral Variables",
                    StartDelay = 11000,
                    Scale = 1000
                };
                AddBlock(viewSpecVar);
            }

            // Heart-rate chain: channel 19 is selected, filtered, turned into a heart rate, then
            // fed both to spectrum metrics and to an intensity normalizer.
            if (settings.IncludeHeartRateProcessing)
            {
                var channelSelectHR = new ChannelSelectorBlockSettings
                {
                    Tag = "HeartChannelSelect",
                    Id = 9,
                    SelectedChannels = new List<int>() { 19 },
                };
                AddBlock(channelSelectHR);

                var hrvFilterSettings = Nordenix.Common.CascadeProcessing.Q20HeartRateHelper.GetHRVFilterSettings(_filteringOptions.NotchType);
                // As with LORETA, the heart-rate filter depends only on the notch type.
                var hrFilter = new BasicFilteringBlockSettings
                {
                    Id = 10,
                    Tag = "Filter for the heart rate calculation",
                    FilterSettings = hrvFilterSettings,
                };
                AddBlock(hrFilter);

                // Channel index 0 because the selector before this block leaves only one channel,
                // the former channel 19.
                var hrCalc = new HeartRateCalculatorSettings
                {
                    Id = 11,
                    Tag = "Heart Rate Calculator",
                    HeartChannelNo = 0,
                };
                AddBlock(hrCalc);

                var hrMetric = new HeartSpectrumMetricsSettings
                {
                    Id = 12,
                    Tag = "HeartSpectrumMetrics"
                };
                AddBlock(hrMetric);

                var channelSelectIntensity = new ChannelSelectorBlockSettings
                {
                    Tag = "HeartIntensitySelect",
                    Id = 13,
                    SelectedChannels = new List<int>() { 0 },
                };
                AddBlock(channelSelectIntensity);

                // Normalizes into 0 to 1 against a 60000 ms buffer.
                var intensity = new CombinerBlockSettings
                {
                    Id = 14,
                    Tag = "HeartIntensityNormalizer",
                    NormalizationBufferLengthms = 60000,
                    Normalize = true,
                    NormalizeMax = 1.0,
                    NormalizeMin = 0.0,
                    Scheme = CombineScheme.MaxNormalize
                };
                AddBlock(intensity);
            }

            if (settings.IncludePowerMaps)
            {
                // Two input ports, matching the two connections made below: port 0 for buffered
                // source data and port 1 for the spectrum.
                var powercalc = new Nordenix.CoreUtils.CascadeProcessing.Settings.PowerMapEngineSettings
                {
                    Id = 19,
                    Tag = "Power Maps",
                    PowerMapType = PowerSpectralVariableType.Relative,
                    CurrPortCount = 2,
                    IncludeHeadMaps = true,
                    OutputMontageSetting = new MontageSetting
                    {
                        MontageType = _montageOptions.MontageType,
                        OutputView = _montageOptions.OutputSetting.OutputView,
                        IncludeHR = _montageOptions.OutputSetting.IncludeHR
                    }
                };
                AddBlock(powercalc);
            }

            // A 4000 ms window with 3500 ms overlap advances 500 ms per output and feeds both the
            // spectrum and the power maps.
            var buffer = new BufferBlockSettings
            {
                Id = 20,
                Tag = "Data Buffer for FFT and Power maps",
                BufferLengthMs = 4000,
                BufferOverlapMs = 3500
            };
            AddBlock(buffer);

            ProcessingBlockLabels lbl;
            // With a network publisher, channel names come from the output labels of the block
            // with id 0; otherwise they are the stream devices' channel names flattened in stream
            // order.
            if (settings.NetworkPublisherRequired)
            {
                lbl = Blocks[IdMap[0]].OutputLabels;
                _montageBlockSettings.ChannelMapInfo = NFChannelMapInfo.FromChannelNameList(lbl.GetRowLabelsAsChannelList(), false);
            }
            else
            {
                // For example, streams with channels {Fp1, Fp2} and {ECG} give ["Fp1", "Fp2",
                // "ECG"].
                string[] labels = settings.StreamDevices.SelectMany(stream => stream.ChannelNames(), (stream, channel) => channel).ToArray();
                lbl = new ProcessingBlockLabels()
                {
                    RowTitle = "Channels",
                    RowLabels = labels,
                    DataFormat = BlockOutputDataFormat.Original_EEG,
                };
                // In this branch the montage converter's channel map comes from the settings' own
                // map rather than from the labels.
                _montageBlockSettings.ChannelMapInfo = settings.LSLChannelMapInfo.GetNFChannelMapInfo();
            }

            // Main path: recorder 3 to stopwatch 8 and to montage converter 18, then filter 5,
            // which feeds the polygraph 1.
            AddConnection(3, 8);
            AddConnection(3, 18);
            AddConnection(18, 5);
            AddConnection(5, 1);

	        // FFT Calculation
            AddConnection(5, 20);
            AddConnection(20, 4);
            AddConnection(4, 6);

            // Power Maps
            if (settings.IncludePowerMaps)
            {
                // The third argument picks the input port of block 19, matching its CurrPortCount
                // of 2.
                AddConnection(20, 19, 0); //Send source data also to power map calculator
                AddConnection(4, 19, 1); // Then, send power info
            }
            // HR Calculation
            if (settings.IncludeHeartRateProcessing)
            {
                AddConnection(3, 9);
                AddConnection(9, 10);
                AddConnection(10, 11);
                AddConnection(11, 12);
                AddConnection(11, 13);
                AddConnection(13, 14);
            }
            // LORETA Calculation
            if (settings.IncludeLORETA)
            {
                // LORETA fans out from filter 7 into a 3D brain view (15, 16) and an area power
                // chain (21 to 24).
                AddConnection(3, 7);
                AddConnection(7, 15);
                AddConnection(15, 16);

                AddConnection(7, 21);
                AddConnection(21, 22);
                AddConnection(22, 23);
                AddConnection(23, 24);
            }

            var diagram = new CascadeDiagram
            {
                BlockSettings = Blocks,
                Connections = Connections,
                DiagramName = "Hello"
            };
            // A failed check throws with the checker's message wrapped, and Controller is never
            // assigned.
            if (!diagram.CheckIntegrityBeforeRun(out string returnMsg))
            {
                throw NFDiagramException.From(NFDiagramExceptionType.BadDiagramConfiguration, new Exception(returnMsg));
            }

            Controller = new NordenixProcessingController(diagram, 
                                                            services, 
                                                            dataReceiver, 
                                                            NordenixDiagramSerializingHelper.SettingsAttributes);
        }

        /// <summary>
        /// Answers two keys from the montage converter's output labels and returns null for any
        /// other key.
        /// </summary>
        public override object PullDataFromDiagramControl(string key)
        {
            if (key == "ChannelNames")
            {
                return _montageBlockSettings.OutputLabels.RowLabels;
            }
            else if (key == "ChannelNamesWithoutHR")
            {
                // Drops the last label, e.g. 20 labels give the first 19; an empty label array
                // gives an empty result.
                return _montageBlockSettings.OutputLabels.RowLabels.Take(_montageBlockSettings.OutputLabels.RowLabels.Length - 1).ToArray();
            }
            else return null;
        }

        /// <summary>
        /// Pushes changes in the receiver's filtering options to block 5, then replaces the
        /// snapshot.
        /// </summary>
        public void UpdateFilteringOptions()
        {            
            BasicFilteringOptions newOptions = ((MelroTor.Scenarios.CascadeProcessing.IProcessor)DataReceiver).FilteringOptions;
            
            // Comparisons must run before the snapshot is replaced at the end, or no change would
            // be seen.
            if(newOptions.ByPassFiltering != this._filteringOptions.ByPassFiltering)            
                Controller.UpdateBlockSettings(5, nameof(BasicFilteringBlockSettings.ByPassThisBlock), newOptions.ByPassFiltering);

            if (!newOptions.Equals(this._filteringOptions))
                Controller.UpdateBlockSettings(5, nameof(BasicFilteringBlockSettings.FilterSettings), newOptions);

            // Sent on every call, whether or not anything above changed.
            Controller.UpdateBlockSettings(5, "ReplaceMontageTree", null);

            // Copied again so later edits to the receiver's object are still seen as changes.
            _filteringOptions = newOptions.DeepCopy();
        }

        /// <summary>
        /// Always pushes a rebuilt calculation setting to block 21 without comparing it with the
        /// old snapshot; the selection rule is the same as in the constructor.
        /// </summary>
        public void UpdateSubLoretaOptions()
        {
            var newOptions = ((MelroTor.Scenarios.CascadeProcessing.IProcessor)DataReceiver).SubLoretaOptions;
            _subLoretaOptions = newOptions.DeepCopy();         

            var settings = new SourceCalculationSettings
            {
                VoxelOutput = VoxelOutputType.PowerSpectrum,

                OutputSelections = _subLoretaOptions.SelectedAreaIndex != -1
                ? new List<LORETAOutputSelection>() { new LORETAOutputSelection { AtlasIndex = 2, AreaIndex = _subLoretaOptions.SelectedAreaIndex, CalculationType = VoxelCalculationType.Average } }
                : new List<LORETAOutputSelection>(),
            };
            Controller.UpdateBlockSettings(21, nameof(LORETABlockSettings.CalculationSettings), settings);
        }

        /// <summary>
        /// Rebuilds montage-dependent blocks when the montage type or output view changes, then
        /// updates the montage converter.
        /// </summary>
        public void UpdateMontageOptions()
        {
            var newOptions = ((MelroTor.Scenarios.CascadeProcessing.IProcessor)DataReceiver).MontageOptions;

            // A change only in IncludeHR does not pass this check, so it is not pushed.
            if (newOptions.MontageType == _montageOptions.MontageType &&
                newOptions.OutputSetting.OutputView == _montageOptions.OutputSetting.OutputView)
                return;

            // Updated before the power map block is rebuilt, since that block reads its montage
            // setting from this snapshot.
            _montageOptions = newOptions.DeepCopy();

            // Blocks are added or removed only for the kinds of live processing flagged here,
            // independent of the flags the constructor was given.
            var required = EEGLiveProcessingHelper.GetRequiredLiveProcessing();
            // At most one of the two inner branches acts: block 19 is removed when no head map
            // exists for the new view and montage, or added and reconnected when one exists and
            // the block is absent.
            if (required.HasFlag(EEGLiveProcessing.PowerMaps))
            {
                if (!MontageHelper.IsAvailableHeadMap(newOptions.OutputSetting.OutputView, newOptions.MontageType))
                {
                    if (Blocks.Any(x => x.Id == 19))
                        RemoveBlock(Blocks.FirstOrDefault(x => x.Id == 19));
                }
                if (MontageHelper.IsAvailableHeadMap(newOptions.OutputSetting.OutputView, newOptions.MontageType))
                {
                    if (Blocks.All(x => x.Id != 19))
                    {
                        var powercalc = new Nordenix.CoreUtils.CascadeProcessing.Settings.PowerMapEngineSettings
                        {
                            Id = 19,
                            Tag = "Power Maps",
                            PowerMapType = PowerSpectralVariableType.Relative,
                            CurrPortCount = 2,
                            IncludeHeadMaps = true,
                            OutputMontageSetting = new MontageSetting 
                            {
                                MontageType = _montageOptions.MontageType,
                                OutputView = _montageOptions.OutputSetting.OutputView,
                                IncludeHR = _montageOptions.OutputSetting.IncludeHR
                            }
                        };
                        AddBlock(powercalc);

                        AddConnection(20, 19, 0); //Send source data also to power map calculator
                        AddConnection(4, 19, 1); // Then, send power info
                    }
                }
            }

            // Block 16 marks whether the LORETA group is present: all seven blocks are removed
            // together, or all are rebuilt with the constructor's settings and reconnected.
            if(required.HasFlag(EEGLiveProcessing.Loreta))
            {
                if (!MontageHelper.IsAvailableHeadMap(newOptions.OutputSetting.OutputView, newOptions.MontageType))
                {
                    if (Blocks.Any(x => x.Id == 16))
                    {
                        RemoveBlock(Blocks.FirstOrDefault(x => x.Id == 16));
                        RemoveBlock(Blocks.FirstOrDefault(x => x.Id == 15));
                        RemoveBlock(Blocks.FirstOrDefault(x => x.Id == 7));
                        RemoveBlock(Blocks.FirstOrDefault(x => x.Id == 21));
                        RemoveBlock(Blocks.FirstOrDefault(x => x.Id == 22));
                        RemoveBlock(Blocks.FirstOrDefault(x => x.Id == 23));
                        RemoveBlock(Blocks.FirstOrDefault(x => x.Id == 24));
                    }
                }
                if (MontageHelper.IsAvailableHeadMap(newOptions.OutputSetting.OutputView, newOptions.MontageType))
                {
                    if (Blocks.All(x => x.Id != 16))
                    {                        
                        // Built from the current filtering snapshot's notch type and the current
                        // area selection, so a rebuilt group reflects earlier updates.
                        var loretaFilterSettings = Nordenix.CoreUtils.InverseProcessing.InverseSolutionHelper.GetLORETAFilterSettings(_filteringOptions.NotchType);
                        var loretaFilter = new BasicFilteringBlockSettings
                        {
                            Id = 7,
                            FilterSettings = loretaFilterSettings,
                            Tag = "LORETA Filter",
                            StartDelay = 3000
                        };
                        AddBlock(loretaFilter);

                        var loreta = new LORETABlockSettings
                        {
                            Id = 15,
                            Tag = "LORETA",
                            StartDelay = 9000,
                            CalculationSettings = new SourceCalculationSettings
                            {
                                VoxelOutput = VoxelOutputType.None,
                                TimeOutput = TimeOutputType.PowerSpectrom
                            }
                        };
                        AddBlock(loreta);

                        var brain3d = new Brain3DIndicatorSettings
                        {
                            Id = 16,
                            Tag = "3D Brain",
                            StartDelay = 11000,
                            CommonRange = true,
                            Normalize = true,
                            NormalizeMin = 0.0,
                            NormalizeMax = 100.0,
                            NormalizationBufferLengthms = 1000,
                            Scheme = CombineScheme.MaxNormalize
                        };
                        AddBlock(brain3d);

                        var loretaPow = new LORETABlockSettings
                        {
                            Id = 21,
                            Tag = "Loreta for source power calculation",
                            StartDelay = 5000,

                            CalculationSettings = new SourceCalculationSettings
                            {
                                VoxelOutput = VoxelOutputType.PowerSpectrum,

                                OutputSelections = _subLoretaOptions.SelectedAreaIndex != -1
                                           ? new List<LORETAOutputSelection>() { new LORETAOutputSelection { AtlasIndex = 2, AreaIndex = _subLoretaOptions.SelectedAreaIndex, CalculationType = VoxelCalculationType.Average } }
                                           : new List<LORETAOutputSelection>(),

                                TimeOutput = TimeOutputType.None,
                            }
                        };
                        AddBlock(loretaPow);

                        var buffer22 = new BufferBlockSettings
                        {
                            Id = 22,
                            Tag = "Data Buffer for loreta Output",
                            StartDelay = 7000,
                            BufferLengthMs = 4000,
                            BufferOverlapMs = 3000
                        };
                        AddBlock(buffer22);

                        var specVar = new Nordenix.CoreUtils.CascadeProcessing.Settings.NordenixAmplitudeSpectralVariableEngineSettings
                        {
                            Id = 23,
                            Tag = "AmplitudeSpectralVar",
                            StartDelay = 9000,
                            UseTimeDomainData = true,
                        };
                        AddBlock(specVar);

                        var viewSpecVar = new ArrayViewBlockSettings
                        {
                            Id = 24,
                            Tag = "View Cortex Area Spectral Variables",
                            StartDelay = 11000,
                            Scale = 1000
                        };
                        AddBlock(viewSpecVar);

                        AddConnection(3, 7);
                        AddConnection(7, 15);
                        AddConnection(15, 16);

                        AddConnection(7, 21);
                        AddConnection(21, 22);
                        AddConnection(22, 23);
                        AddConnection(23, 24);
                    }
                }
            }

            // Sent on every call that passes the early return, using the new options directly.
            Controller.UpdateBlockSettings(18, 
                nameof(Nordenix.Common.CascadeProcessing.Settings.EEG1020MontageConverterBlockSettings.OutputMontageSetting),
                new MontageSetting
                {
                    MontageType = newOptions.MontageType,
                    OutputView = newOptions.OutputSetting.OutputView,
                    IncludeHR = newOptions.OutputSetting.IncludeHR
                });

            _montageOptions = newOptions.DeepCopy();
        }

        /// <summary>
        /// Pushes the power map type to block 19 only when it differs from the snapshot, then
        /// replaces the snapshot.
        /// </summary>
        public void UpdatePowerMapOptions()
        {
            var newOptions = ((MelroTor.Scenarios.CascadeProcessing.IProcessor)DataReceiver).PowerMapOptions;
            if (newOptions.Type != this._powerMapOptions.Type)
                Controller.UpdateBlockSettings(19, nameof(Nordenix.CoreUtils.CascadeProcessing.Settings.PowerMapEngineSettings.PowerMapType), newOptions.Type);

            _powerMapOptions = newOptions.DeepCopy();
        }
    }
}
