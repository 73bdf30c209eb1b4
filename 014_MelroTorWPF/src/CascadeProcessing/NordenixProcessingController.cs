/*
 * Rebuilds part of a running cascade diagram when its output montage changes, and reroutes two
 * kinds of block metadata. UpdateBlockSettings sends an "OutputMontageSetting" change through
 * _handleEngines and then _replaceMontageTree. A "ReplaceMontageTree" request goes to
 * _replaceMontageTree alone. _handleEngines writes the montage into the settings and adds or
 * removes engine blocks so Blocks matches the diagram's settings. _replaceMontageTree stops a
 * fixed list of blocks, rebuilds each from its settings, swaps the new blocks into Blocks and
 * Sinks, and restarts them. All of this works on Blocks, Sinks, _diagram and DelayedStart, which
 * are shared with the base controller.
 */
#region Legacy

using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using Nordenix.Common.CascadeProcessing;
using Nordenix.Common.CascadeProcessing.Settings;
using Nordenix.CoreUtils.CascadeProcessing;
using Zalbezo.CascadeProcessing;
using Zalbezo.CascadeProcessing.Contracts;
using Zalbezo.CascadeProcessing.Engines.Sinks;
using Zalbezo.CoreUtils.Helpers;

namespace MelroTor.WPF.CascadeProcessing
{
    [Obsolete("Replaced by MelroTor.Scenarios.Recording.EEGRecordingController.")]
    public class NordenixProcessingController : ProcessingController
    {
        public NordenixProcessingController(CascadeDiagram diagram, ICascadeProcessingServices services, IIndicatorDataReceiver indicatorDataReceiver, XmlAttributeOverrides attrOverrides = null)
            : base(diagram, services, indicatorDataReceiver, attrOverrides)
        {
        }

        /// <summary>
        /// Pause-time metadata is forwarded to input port 0 of the block whose settings Id is 25,
        /// or dropped if there is no such block. Save-path metadata goes to the indicator receiver
        /// under the sender's Id. Everything else falls back to the base handler.
        /// </summary>
        protected override void OnBlockOnMetaData(object sender, MetaDataEventArgs metaDataEventArgs)
        {
            if (metaDataEventArgs.ProcMetaData.MetaData is PauseTimeEventArgs)
            {
                var targetBlock = Blocks.FirstOrDefault(b => b.Settings.Id == 25);
                targetBlock?.IncomingMetaData(0, metaDataEventArgs);
            }
            else if (metaDataEventArgs.ProcMetaData.MetaData is SavePathEventArgs metaData)
            {
                // The sender must be a ProcessingBlockBase here, or this cast throws
                // InvalidCastException.
                var settings = ((ProcessingBlockBase)sender).Settings;
                _indicatorDataReceiver.MetaDataArrived(settings.Id, metaDataEventArgs.ProcMetaData);
            }
            else
            {
                base.OnBlockOnMetaData(sender, metaDataEventArgs);
            }
        }

        /// <summary>
        /// Replaces the live block for settingsId with a fresh one built from its settings, keeping
        /// its position in Blocks. Returns without change if either the settings or the live block
        /// is missing, though DelayedStart may already have been set by then.
        /// </summary>
        private void _replaceBlock(int settingsId)
        {
            var s = _diagram.BlockSettings.FirstOrDefault(bs => bs.Id == settingsId);
            if (s == null) return;
            if (s.StartDelay > 0)
            {
                DelayedStart = true;
            }
            // This is set before FromSettingsBase, so the rebuilt block is created with the flag
            // on.
            s.IgnoreDataIndexMismatch = true;
            var newBlock = s.FromSettingsBase(_services);
            var block = Blocks.FirstOrDefault(b => b.Settings.Id == settingsId);
            if (block == null) return;
            var blockIndex = Blocks.IndexOf(block);
            Blocks[blockIndex] = newBlock;

            newBlock.DataOutputReady += OnBlockDataOutputReady;
            newBlock.TaskExceptionOccurred += OnBlockTaskException;
            newBlock.MetaDataReady += OnBlockOnMetaData;
            newBlock.MessageForLogger += OnBlockLogMessage;

            // Adds one input port for each diagram connection that ends at this block. A negative
            // return from AddInputPort aborts the replacement with DiagramException.
            var portsCount = _diagram.Connections.Count(c => c.SinkId == newBlock.Settings.Id);
            for (var i = 0; i < portsCount; i++)
            {
                if (newBlock.AddInputPort() < 0)
                {
                    throw new DiagramException("Port Count Exceeded: " + newBlock);
                }
            }

            // The matches are collected with ToList before any assignment, so no Sinks list is
            // read while it is changing. Every source's sink entry that pointed at the old block
            // now points at the new one.
            foreach (var s1 in Sinks.SelectMany(sink => sink.Value, (sink, s) => new { sink, s }).Where(b => b.s.Sinkblock.Settings.Id == settingsId).Select(
                b => new
                {
                    Index1 = b.sink.Key,
                    Index2 = b.sink.Value.IndexOf(b.s)
                }).ToList())
            {
                Sinks[s1.Index1][s1.Index2].Sinkblock = newBlock;
            }
        }

        private void _replaceMontageTree()
        {
            // These are BlockType values cast to int, which the lookups match against settings Id.
            int[] refreshSettingIds =
            {
                (int) BlockType.EEGConsistentAnalysisBlock,
                (int) BlockType.TopomapBlock,
                (int) BlockType.NativeMontageStreamingBlock,
                (int) BlockType.AnalyzerEngineNativeMontage,
                (int) BlockType.SignalEngineNativeMontage,
                (int) BlockType.AnalyzerEngineEEGFiltered,
                (int) BlockType.SignalEngineEEGFiltered,
                (int) BlockType.MiniTopomapBlock,
                (int) BlockType.MontagedStreamingBlock,
                (int) BlockType.TopomapEEGMontageStreamingBlock,
                (int) BlockType.DSPBBlock,
                (int) BlockType.GroupInfoBlock,
                (int) BlockType.PreBiosignalConsistentBlock,
                (int) BlockType.FDTDAnalysisBlock
            };

            // Every listed block is stopped before any of them is rebuilt.
            foreach (var id in refreshSettingIds)
            {
                Blocks.FirstOrDefault(b => b.Settings.Id == id)?.StopTask();
            }

            foreach (var id in refreshSettingIds)
            {
                _replaceBlock(id);
            }

            // The match is on the exact type, so a subclass of LabRecorderEngine is not triggered.
            var labRecorderEngineBlock = Blocks.FirstOrDefault(b => b.GetType() == typeof(LabRecorderEngine));
            ((LabRecorderEngine)labRecorderEngineBlock)?.TriggerMetaData();

            // Blocks are restarted in reverse list order. If DelayedStart is true, the first pass
            // starts a 500 ms timer, runs its handler once at once and returns, so this loop
            // starts no blocks itself.
            for (var i = refreshSettingIds.Length - 1; i >= 0; i--)
            {
                var blockToStart = Blocks.FirstOrDefault(b => b.Settings.Id == refreshSettingIds[i]);
                if (DelayedStart)
                {
                    StartDelayTimer = _services.CreateTimer();
                    StartDelayTimer.Interval = 500;
                    StartDelayTimer.Elapsed += StartDelayTimerElapsed;
                    StartDelayTimer.Start();
                    StartDelayTimerElapsed(null, null);
                    return;
                }
                blockToStart?.StartTask();
            }
        }

        /// <summary>
        /// Writes the new montage into every NordenixMontagedBlockSettings, then brings each listed
        /// engine type into line with the diagram's current settings Ids.
        /// </summary>
        private void _handleEngines(MontageSetting montageSetting)
        {
            foreach (var settings in _diagram.BlockSettings)
            {
                if (settings is NordenixMontagedBlockSettings ndSettings)
                {
                    ndSettings.OutputMontageSetting = montageSetting;
                }
            }

            var connectedIds = _diagram.BlockSettings.Select(bs => bs.Id).ToList();
            var neededIds = new List<BlockType>
            {
                BlockType.SignalEngineNativeMontage,
                BlockType.MiniTopomapBlock,
                BlockType.MontagedStreamingBlock,
                BlockType.TopomapEEGMontageStreamingBlock,
                BlockType.DSPBBlock,
                BlockType.GroupInfoBlock,
                BlockType.PreBiosignalConsistentBlock,
                BlockType.FDTDAnalysisBlock
            };

            foreach (var neededId in neededIds)
            {
                _setEngine(neededId, connectedIds);
            }
        }

        /// <summary>
        /// Removes or creates the live block for blockType so that it exists only when settingIds
        /// contains its Id. For example, a MiniTopomapBlock still running after its settings left
        /// the diagram is stopped, unlinked from all sink lists and dropped from Blocks.
        /// </summary>
        private void _setEngine(BlockType blockType, List<int> settingIds)
        {
            var blockId = (int)blockType;
            var block = Blocks.FirstOrDefault(b => b.Settings.Id == blockId);

            if (block != null && !settingIds.Contains(blockId))
            {
                block.StopTask();
                Sinks.Remove(blockId);
                foreach (var sink in Sinks)
                {
                    sink.Value.RemoveAll(s => s.Sinkblock.Settings.Id == blockId);
                }

                Blocks.Remove(block);
            }
            else if(block == null && settingIds.Contains(blockId))
            {
                // This branch runs only when the settings are present, so FirstOrDefault finds
                // them here.
                var newBlock = _diagram.BlockSettings.FirstOrDefault(bs => bs.Id == blockId).FromSettingsBase(_services);
                Blocks.Add(newBlock);
                newBlock.DataOutputReady += OnBlockDataOutputReady;
                newBlock.TaskExceptionOccurred += OnBlockTaskException;
                newBlock.MetaDataReady += OnBlockOnMetaData;
                newBlock.MessageForLogger += OnBlockLogMessage;

                var portsCount = _diagram.Connections.Count(c => c.SinkId == blockId);
                for (var i = 0; i < portsCount; i++)
                {
                    // Unlike _replaceBlock, this ignores a failed AddInputPort.
                    newBlock.AddInputPort();
                }

                // Sinks.Add throws if the key is already there.
                Sinks.Add(blockId, new List<SinkListItem>());

                foreach (var connection in _diagram.Connections.FindAll(c => c.SinkId == _diagram.BlockSettings.FirstOrDefault(bs => bs.Id == blockId).Id))
                {
                    // This looks up the position of the new block in Blocks, so the order of the
                    // diagram's settings list does not matter.
                    var index = Blocks.IndexOf(newBlock);
                    // Throws KeyNotFoundException if the connection's source has no Sinks entry.
                    Sinks[connection.SourceId].Add(new SinkListItem
                    {
                        Sinkblock = Blocks[index],
                        PortNo = connection.SinkPortNo
                    });
                }
            }
        }
        /// <summary>
        /// _handleEngines runs first, so the rebuilt blocks are created from settings that already
        /// hold the new montage. A null propertyName throws at Equals.
        /// </summary>
        public override void UpdateBlockSettings(int blockId, string propertyName, object value)
        {
            if (propertyName.Equals("OutputMontageSetting"))
            {
                _handleEngines((MontageSetting)value);
                _replaceMontageTree();
            }
            else if (propertyName.Equals("ReplaceMontageTree"))
            {
                _replaceMontageTree();
            }
            else
            {
                base.UpdateBlockSettings(blockId, propertyName, value);
            }
        }
    }
}
#endregion
