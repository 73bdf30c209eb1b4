/*
 * Builds a cascade diagram for the ERP task in the constructor. It puts fixed block ids into the
 * device's diagram settings, adds the source and recording group, then a montage converter,
 * filter, ERP task block, stop watch and polygraph, and wires them by id. Channel names come from
 * the source block's labels or from the configured LSL streams, depending on whether a network
 * publisher is required. One marker stream name, made at construction, is shared by the lab
 * recorder and the ERP task block. The diagram is validated and handed to an
 * ERPTimingProcController, and any failure throws from the constructor.
 */
using Zalbezo.CascadeProcessing;
using Zalbezo.CascadeProcessing.Contracts;
using Zalbezo.CascadeProcessing.Engines.Sources;
using Zalbezo.CascadeProcessing.Settings;
using Zalbezo.CascadeProcessing.Settings.Sinks;
using Zalbezo.CoreUtils.Helpers;
using Nordenix.CoreUtils.CascadeProcessing;
using Nordenix.CoreUtils.Devices;
using Zalbezo.CoreUtils.Lsl;
using Zalbezo.Common.DataTypes.Enums;
using Nordenix.Common.CascadeProcessing;
using Nordenix.Common.CascadeProcessing.Settings;
using System;
using System.Linq;
using Nordenix.Common.WPF.Interfaces;
using Nordenix.CoreUtils.ERPProcessing;
using System.Xml.Serialization;

namespace SelbeLor.CascadeProcessing
{

    /// <summary>
    /// Marked obsolete, so the compiler warns wherever this diagram is still constructed.
    /// </summary>
    [Obsolete("Replaced by Nordenix.CoreUtils.ERPProcessing.ERPTaskController.")]
    public class ERPTaskDiagram : ERPDiagramBase
    {
        public ERPTaskDiagram(ICascadeProcessingServices services, IIndicatorDataReceiver dataReceiver, ERPTaskSettings erpTaskDiagramSettings, ICommonSettingsService settingsService, IDeviceService deviceService) :
            base(services, dataReceiver)
        {

            //Setup diagram
            var settings = deviceService.GetNFDiagramSettings();
            // These ids share one numbering with the blocks added below, and blocks and
            // connections are found by id, so each value used must stay distinct.
            settings.IdSource = (int)ERPBlocks.EEGSource;
            settings.IdNetworkPublisher = (int)ERPBlocks.Publisher;
            settings.IdLabRecorder = (int)ERPBlocks.LabRecorder;

            settings.Save = erpTaskDiagramSettings.Save;

            // Joins the machine name, a fixed tag and the local time to the second
            // (yyyyMMddHHmmss, 14 digits). The same string later becomes the ERP task block's
            // ERPMarkerStreamUniqueName, so the recorder listens for exactly that marker stream.
            string uniqueMarkerName = Environment.MachineName + "ERPTaskMarker" + DateTime.Now.ToString("yyyyMMddHHmmss");
            settings.LabRecorderAdditionalStreamsToListen = new System.Collections.Generic.List<string>() { uniqueMarkerName };
            AddEEGSourceLSLAndRecordingGroup(settings);

            // Montage type, output view and heart-rate flag come from the task settings, and an
            // empty list is passed for excluded average-reference channels.
            var eeg1020MontageConverter = new EEG1020MontageConverterBlockSettings(services)
            {
                Id = (int)ERPBlocks.BasicFiltering,
                Tag = "Montage Converter",
                OutputMontageSetting = new MontageSetting
                {
                    MontageType = erpTaskDiagramSettings.MontageOptions.MontageType,
                    AverageReferenceExcludedChannels = new System.Collections.Generic.List<int>(),
                    OutputView = erpTaskDiagramSettings.MontageOptions.OutputSetting.OutputView,
                    IncludeHR = erpTaskDiagramSettings.MontageOptions.OutputSetting.IncludeHR
                }
            };
            AddBlock(eeg1020MontageConverter);
            
            var basicFiltering = new BasicFilteringBlockSettings()
            {
                FilterSettings = erpTaskDiagramSettings.DigitalFiltering,
                Tag = "Digital Filtering",
                Id = (int)ERPBlocks.StopWatch,
            };

            AddBlock(basicFiltering);
            // Most task parameters come from the per-run settings, but the oddball period and the
            // no-click threshold come from the shared settings service.
            var erpTaskBlock = new ERPTaskBlockSettings
            {
                Tag = "ERPTask",
                Id = (int)ERPBlocks.ERPTask,
                GoProbability = erpTaskDiagramSettings.GoProbability,
                VisualStimProbability = erpTaskDiagramSettings.VisualStimProbability,
                WarningOrStimTime = erpTaskDiagramSettings.StimDurationTime,
                StimulationEnables = erpTaskDiagramSettings.StimulationEnables,
                ERPTaskScheme = erpTaskDiagramSettings.ERPTaskScheme,
                OddBallPeriod = settingsService.StimulusPeriod,
                ERPMarkerStreamUniqueName = uniqueMarkerName,
                NoMouseClickThreshold = settingsService.NoMouseClickThreshold

            };
            AddBlock(erpTaskBlock);

            var stopWatch = new SourceStopWatchSettings
            {
                Tag = "Stop Watch",
                Id = (int)ERPBlocks.PolyGraph
            };
            AddBlock(stopWatch);


            var polyGraph = new PolyGraphBlockSettings
            {
                Id = (int)ERPBlocks.TaskPolyGraph,
                Tag = "PolyGraph",
                //Add the adorner which will cause the primitive to be drawn
                DisplayAdorner = true
            };
            AddBlock(polyGraph);

            ProcessingBlockLabels outputLabels;
            CascadeDiagram diagram;
            string reason;
            string errormsg;

            // With a network publisher, channel labels come from the source block. Otherwise they
            // are gathered from every configured stream device in order, and the channel map comes
            // from the LSL settings.
            if (settings.NetworkPublisherRequired)
            {
                // Reads the block registered under the source id, so it depends on that block
                // having been added earlier in this constructor.
                outputLabels = Blocks[IdMap[(int)ERPBlocks.EEGSource]].OutputLabels;
                eeg1020MontageConverter.ChannelMapInfo = NFChannelMapInfo.FromChannelNameList(outputLabels.GetRowLabelsAsChannelList());
            }
            else
            {
                // Flattens each stream's channel list into one array. For example, streams of 8
                // and 4 channels give 12 names.
                var channelNames = settings.StreamDevices.SelectMany(stream => stream.ChannelNames(), (stream, channel) => channel).ToArray();
                outputLabels = new ProcessingBlockLabels
                {
                    RowTitle = "Channels",
                    RowLabels = channelNames,
                    DataFormat = BlockOutputDataFormat.EachRowIsAChannel
                };
                eeg1020MontageConverter.ChannelMapInfo = settings.LSLChannelMapInfo.GetNFChannelMapInfo();
            }

            // The ids given above name other blocks here: BasicFiltering is the montage converter,
            // StopWatch the digital filter and PolyGraph the stop watch. The source feeds the stop
            // watch and the montage converter, which feeds the filter, which feeds the polygraph.
            AddConnection((int)ERPBlocks.EEGSource, (int)ERPBlocks.PolyGraph, 0);
            AddConnection((int)ERPBlocks.EEGSource, (int)ERPBlocks.BasicFiltering, 0);
            AddConnection((int)ERPBlocks.BasicFiltering, (int)ERPBlocks.StopWatch, 0);
            AddConnection((int)ERPBlocks.StopWatch, (int)ERPBlocks.TaskPolyGraph, 0);

            if (settings.NetworkPublisherRequired)
            {
                ChannelNames = Blocks[IdMap[(int)ERPBlocks.EEGSource]].OutputLabels.RowLabels;
            }
            else
            {
                // Unlike the map above, only streams whose Name equals StreamNameToPlot
                // contribute. If none matches, ChannelNames is an empty array.
                ChannelNames = settings.StreamDevices.Where(stream => stream.Name == settings.StreamNameToPlot)
                    .SelectMany(stream => stream.ChannelNames(), (stream, channel) => channel).ToArray();
            }


            diagram = new CascadeDiagram()
            {
                BlockSettings = Blocks,
                Connections = Connections,
                DiagramName = erpTaskDiagramSettings.SessionName
            };
            // The ERP task block is checked first, so a bad task setting is reported through the
            // exception helper before the whole-diagram integrity check runs.
            if (!erpTaskBlock.Validate(out reason))
            {
                throw ExceptionHelper.CreateNFException(reason);
            }
           

            if (!diagram.CheckIntegrityBeforeRun(out errormsg))
            {
                var exception = new Exception(errormsg);
                throw exception;
            }
            
            // Settings attribute overrides are passed so the diagram serialises the same way as
            // other Nordenix diagrams.
            Controller = new ERPTimingProcController(diagram, services, dataReceiver, NordenixDiagramSerializingHelper.SettingsAttributes);

        }
    }
}
