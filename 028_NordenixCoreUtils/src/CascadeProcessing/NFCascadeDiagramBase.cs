/*
 * Builds a processing diagram as a list of block settings plus connections, with IdMap translating
 * each block Id to its position in Blocks. AddBlock assigns consecutive positions, RemoveBlock
 * closes the gap and drops the block's connections, and AddConnection copies output labels from
 * source to sink, so both ends must be added first. AddEEGSourceLSLAndRecordingGroup uses these
 * helpers to add a playback or Nordenix device source, a network publisher and a recorder, or, for
 * an LSL source, only the recorder.
 */
namespace Nordenix.CoreUtils.CascadeProcessing
{
    #region using
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Zalbezo.CascadeProcessing;
    using Zalbezo.CascadeProcessing.Settings.Sinks;
    using Zalbezo.CascadeProcessing.Settings.SignalManipulation;
    using Zalbezo.CascadeProcessing.Settings.SignalProcessing;
    using Zalbezo.CascadeProcessing.Settings.Sources;
    using Zalbezo.CoreUtils.Lsl;
    using Nordenix.CoreUtils.CascadeProcessing.Settings;
    using Nordenix.CoreUtils.Devices;
    using Zalbezo.CoreUtils.Helpers;
    using Zalbezo.CoreUtils.Recording;
    using Nordenix.Common.CascadeProcessing;
    #endregion using

    public class NFCascadeDiagramBase
    #region class NFCascadeDiagramBase
    {

        #region variables
        protected readonly Dictionary<int, int> IdMap;
        /// <summary>
        /// Position that the next added block receives.
        /// </summary>
        private int _currBlockIndex;
        protected readonly List<ProcessingBlockSettingsBase> Blocks;
        protected readonly List<CascadeConnection> Connections;
        #endregion variables

        #region ctor
        protected NFCascadeDiagramBase()
        {
            Blocks = new List<ProcessingBlockSettingsBase>();
            Connections = new List<CascadeConnection>();
            IdMap = new Dictionary<int, int>();
        }
        #endregion ctor


        protected void AddBlock(ProcessingBlockSettingsBase setting)
        {
            Blocks.Add(setting);
            // A repeated Id makes Dictionary.Add throw, so every block Id must be unique within
            // the diagram.
            IdMap.Add(setting.Id, _currBlockIndex);
            _currBlockIndex++;
        }

        /// <summary>
        /// The counter is stepped back and later indexes in IdMap are shifted down by one, so IdMap
        /// keeps pointing at the right positions.
        /// </summary>
        protected void RemoveBlock(ProcessingBlockSettingsBase setting)
        {
            int removedIndex;
            // For example, with A, B and C at positions 0, 1 and 2, removing B leaves A at 0 and
            // moves C's entry to 1.
            var found = IdMap.TryGetValue(setting.Id, out removedIndex);
            Blocks.Remove(setting);
            IdMap.Remove(setting.Id);
            _currBlockIndex--;
            if (found)
            {
                foreach (var key in IdMap.Keys.ToList())
                {
                    if (IdMap[key] > removedIndex)
                    {
                        IdMap[key]--;
                    }
                }
            }
            // Every connection that uses this block as source or sink is removed too.
            RemoveConnection(setting.Id);
        }

        protected void AddConnection(int source, int destination, int port = 0)
        {
            Connections.Add(new CascadeConnection { SourceId = source, SinkId = destination, SinkPortNo = port });
            // Both Ids must already be in IdMap, or the indexer throws KeyNotFoundException. The
            // sink's input labels on this port are replaced by the source's output labels.
            Blocks[IdMap[destination]].SetInputLabels(port, Blocks[IdMap[source]].OutputLabels, false);
        }

        protected void RemoveConnection(int settingId)
        {
            // Matches both directions, so a block's incoming and outgoing links are dropped
            // together.
            Connections.RemoveAll(c => c.SinkId == settingId || c.SourceId == settingId);
        }

        protected void AddEEGSourceLSLAndRecordingGroup(NFDiagramEEGSourceSettings settings)
        {
            #region source block
            // NoSelection is rejected first. After that, the branch depends on
            // NetworkPublisherRequired, which is false only for an LSL source.
            if (settings.EEGDeviceSelection == EEGDeviceSelectionType.NoSelection)
            {
                throw new Exception("No data source selected.");
            }

            if (!settings.NetworkPublisherRequired)
            {
                // An LSL source adds no source block here, but it needs at least one listed stream
                // device.
                if (settings.StreamDevices.Count <= 0)
                {
                    throw NFDiagramException.From(NFDiagramExceptionType.NoEEGDevice);
                }
            }
            else if (settings.EEGDeviceSelection == EEGDeviceSelectionType.Playback)
            {

                // The file loops at normal speed. ProcessFilePath loads the recording and throws
                // for a missing or unreadable file.
                var pl = new NFXFilePlayerSettings
                {
                    Loop = true,
                    PlayBackSpeed = 1.0,
                    FilePath = settings.PlaybackFilePath,
                    OptimizePerformance = settings.OptimizePerformance
                };
                pl.ProcessFilePath();
                pl.Id = settings.IdSource;
                AddBlock(pl);
            }
            else if (settings.EEGDeviceSelection == EEGDeviceSelectionType.Nordenix)
            {
                var devs = settings.Devices;
                if (devs == null)
                {
                    // A null device list and an empty one are reported as different errors.
                    throw NFDiagramException.From(NFDiagramExceptionType.NoPCANInterface);
                }
                if (devs.Count <= 0)
                {
                    throw NFDiagramException.From(NFDiagramExceptionType.NoEEGDevice);
                }
                var handles = new List<ushort>(devs.Count);
                foreach (var d in devs)
                {
                    handles.Add(d.InterfaceHandle);
                }
                // One PCAN handle is taken per device, in list order, and two or more devices turn
                // on the sync cable.
                AddBlock(new NordenixSourceSettings
                {
                    Id = settings.IdSource,
                    Tag = "Q21Source0",
                    PcanHandles = handles,
                    UseSyncCable = handles.Count >= 2
                });
            }

            var streamNames = new List<string>();
            // With a publisher, the recorder listens to the newly published stream and plots it.
            // For an LSL source, it listens to each device stream by name.
            if (settings.NetworkPublisherRequired)
            {
                // The name is made unique per machine and per start second, for example a machine
                // "LAB1" started at 14:05:09 gives "LAB1MelroTor" followed by the date and
                // "140509". This name also becomes the stream to plot.
                var streamName = Environment.MachineName + "MelroTor" + DateTime.Now.ToString("yyyyMMddHHmmss");
                var netPub = new NetworkPublisherBlockSettings
                {
                    Tag = "Publisher",
                    Id = settings.IdNetworkPublisher,
                    StreamName = streamName,
                    DataFormat = NetworkPublishDataFormat.Float32
                };
                AddBlock(netPub);
                streamNames.Add(streamName);
                settings.StreamNameToPlot = streamName;
            }
            else
            {
                foreach (var device in settings.StreamDevices)
                {
                    streamNames.Add(device.Name);
                }
            }
            // Extra stream names, if any, are appended after the ones above.
            if (settings.LabRecorderAdditionalStreamsToListen != null)
            {
                streamNames.AddRange(settings.LabRecorderAdditionalStreamsToListen);
            }
            var lRecorder = new LabRecorderBlockSettings
            {
                Tag = "Lab Recorder",
                Id = settings.IdLabRecorder,
                StreamNames = streamNames,
                StreamToPlot = settings.StreamNameToPlot,
                Save = settings.Save,
                WorkDuringPauseAllowed = true
            };
            AddBlock(lRecorder);
            #endregion source block


            ProcessingBlockLabels outputLabels;
            // The recorder's input labels come from the source block when there is one. The source
            // is linked to the publisher, but the recorder only gets labels and no connection.
            if (settings.NetworkPublisherRequired)
            {
                // This lookup expects a source block under IdSource, which the Playback and
                // Nordenix branches add.
                outputLabels = Blocks[IdMap[settings.IdSource]].OutputLabels;
                AddConnection(source: settings.IdSource, destination: settings.IdNetworkPublisher, port: 0);
            }
            else
            {
                // Channel names come from the stream whose name matches StreamNameToPlot, or from
                // the first stream device when none matches.
                var sourceLSL = settings.StreamDevices.Where(sd => sd.Name == settings.StreamNameToPlot).FirstOrDefault();
                outputLabels = new ProcessingBlockLabels
                {
                    RowTitle = "Channels",
                    RowLabels = (sourceLSL == null ? settings.StreamDevices[0].ChannelNames() : sourceLSL.ChannelNames()),
                    DataFormat = Zalbezo.Common.DataTypes.Enums.BlockOutputDataFormat.EachRowIsAChannel
                };
            }
            Blocks[IdMap[settings.IdLabRecorder]].SetInputLabels(0, outputLabels, false);
        }
    }
    #endregion class NFCascadeDiagramBase
}
