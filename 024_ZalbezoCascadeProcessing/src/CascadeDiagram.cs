/*
 * Holds a processing diagram as block settings plus directed connections between block Ids. It
 * checks the diagram before a run and supplies the XML mapping that lets the mixed settings list
 * round-trip through XmlSerializer. CheckIntegrityBeforeRun first checks each block's inbound
 * ports and its own Validate, then requires more than one block. It then walks the graph from each
 * block that appears only as a connection source, asking each downstream block to accept its
 * upstream neighbour. The walk is a recursive depth-first search over a shared visited set, and
 * checking stops at the first failure, whose text goes back through the out message.
 */
using Zalbezo.CascadeProcessing.Settings.MathOperations;
using Zalbezo.CascadeProcessing.Settings.SignalManipulation;
using Zalbezo.CascadeProcessing.Settings.Sinks;
using Zalbezo.CascadeProcessing.Settings.Sources;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using Zalbezo.CascadeProcessing.Settings.SignalProcessing;

namespace Zalbezo.CascadeProcessing
{
    public class CascadeDiagram
    {
        public string DiagramName { get; set; }
        public string DataSavePath { get; set; }
        public string Description { get; set; }
        /// <summary>
        /// Connections refer to blocks by Id, and lookups take the first block with a matching Id,
        /// so Ids need to be unique.
        /// </summary>
        public List<ProcessingBlockSettingsBase> BlockSettings { get; set; }
        /// <summary>
        /// Each entry feeds SourceId's output into port SinkPortNo of SinkId; duplicate entries
        /// count as separate inbound links.
        /// </summary>
        public List<CascadeConnection> Connections { get; set; }

        /// <summary>
        /// Starts both lists empty, so checks and serialization can run on a fresh diagram.
        /// </summary>
        public CascadeDiagram()
        {
            Connections = new List<CascadeConnection>();
            BlockSettings = new List<ProcessingBlockSettingsBase>();
        }

        /// <summary>
        /// Performs no checks: it returns true with an empty message.
        /// </summary>
        public bool CheckIntegrityAfterLoad(out string msg)
        {
            msg = "";
            return true;
        }

        /// <summary>
        /// Returns false with a reason at the first problem found, or true with an empty message
        /// when every stage passes.
        /// </summary>
        public bool CheckIntegrityBeforeRun(out string msg)
        {

            //Check port count & connections                 
            foreach (ProcessingBlockSettingsBase block in BlockSettings)
            {
                // Only blocks that take input (MaxPortCount above zero) get port checks: their
                // configured port count must equal the number of connections ending at them.
                // Example: CurrPortCount 2 with three links into the block fails here.
                if (block.MaxPortCount > 0 && block.CurrPortCount != Connections.FindAll(x => x.SinkId == block.Id).Count)
                {
                    msg = $"Port count of Block with Tag '{block.Tag}' does not match its inbound connections.";
                    return false;
                }
                // Inbound port numbers must lie in 0..CurrPortCount-1. Example: two links into
                // ports 0 and 2 of a two-port block pass the count check above but fail here.
                if (block.MaxPortCount > 0 && Connections.Exists(x => x.SinkId == block.Id && x.SinkPortNo >= block.CurrPortCount))
                {
                    msg = $"Block with Tag '{block.Tag}' has port number larger than number of its inbound connections.";
                    return false;
                }

                // Validate's own message is wrapped with the block's Tag before returning.
                if (!block.Validate(out msg))
                {
                    msg = $"Block with Tag '{block.Tag}' has validation error: {msg}";
                    return false;
                }
            }

            //Check source sink
            if (BlockSettings.Count == 1 || Connections == null)
            {
                // A diagram with exactly one block fails here, after the per-block checks above
                // have already run.
                msg = "There must be at least two blocks in a diagram.";
                return false;
            }

            // Blocks that start a connection but never end one are the entry points for the walk;
            // blocks on a cycle with no such entry point are not walked.
            List<int> sourceIds = Connections.Select(x => x.SourceId).Distinct().ToList();
            List<int> sinkIds = Connections.Select(x => x.SinkId).Distinct().ToList();

            //Ensure that blocks with no inputs are source blocks that are supposed to generate data.
            foreach (int sourceId in sourceIds.Where(x => sinkIds.All(y => y != x)).ToList()) //Find source only blocks
            {
                // Each entry point starts its own walk with a fresh visited set, so a block
                // downstream of two sources is checked from both.
                var err = CheckConnectionValidity(sourceId);
                if (err.AnyError)
                {
                    msg = err.Message;
                    return false;
                }
            }

            msg = "";
            return true;
        }



        /// <summary>
        /// Depth-first walk from a source. Each sink is checked against its direct upstream block
        /// and then walked on its own. First throws if an Id in a connection has no block settings.
        /// A block already walked is not walked again, so a cycle ends the walk.
        /// </summary>
        private CascadeConnectionError CheckConnectionValidity(int sourceId)
        {
            return CheckConnectionValidity(sourceId, new HashSet<int>());
        }

        private CascadeConnectionError CheckConnectionValidity(int sourceId, HashSet<int> walkedIds)
        {
            // The block is marked before its outbound links are followed, so a link leading back
            // to it does not recurse into it again.
            walkedIds.Add(sourceId);
            ProcessingBlockSettingsBase source = BlockSettings.First(x => x.Id == sourceId);
            foreach (CascadeConnection item in Connections.Where(x => x.SourceId == sourceId))
            {
                ProcessingBlockSettingsBase sink = BlockSettings.First(x => x.Id == item.SinkId);
                // The downstream block decides whether it can take this upstream block's output;
                // the first error ends the whole walk and is returned unchanged.
                var err = sink.CheckConnectionValidity(source);
                if (err.AnyError)
                    return err;

                // A block reached along several paths has each inbound link checked; its own chain is walked once.
                if (walkedIds.Contains(item.SinkId))
                    continue;
                // Recursion depth grows with the length of the chain below this block.
                err = CheckConnectionValidity(item.SinkId, walkedIds); //Recursively check the processing chain
                if (err.AnyError)
                    return err;
            }
            // Reached only when every link checked from this block passed.
            return new CascadeConnectionError()
            {
                AnyError = false,
                Message = "",
            };
        }

        /// <summary>
        /// Pass this to XmlSerializer together with typeof(CascadeDiagram), so BlockSettings
        /// entries are written and read as elements named after their concrete settings type. Each
        /// get builds a new overrides object.
        /// </summary>
        public static XmlAttributeOverrides SettingsAttributes
        {
            get
            {
                XmlAttributeOverrides xOver = new XmlAttributeOverrides();
                // Only the BlockSettings member is overridden; the other members keep the default
                // XML mapping.
                xOver.Add(typeof(CascadeDiagram), "BlockSettings", BaseAttributes());
                return xOver;
            }
        }

        /// <summary>
        /// Maps each concrete settings type to an element name for the mixed settings list.
        /// XmlSerializer rejects list items whose type it was not told about, so a new settings
        /// type needs an entry here before diagrams holding it can be saved or loaded. Element
        /// names must stay unique and unchanged, because saved diagrams are read back by name.
        /// </summary>
        public static XmlAttributes BaseAttributes()
        {
            return new XmlAttributes()
            {
                XmlElements =
                {
                    new XmlElementAttribute()
                        {ElementName = "AbsoluteValueBlockSettings", Type = typeof(AbsoluteValueBlockSettings)},
                    new XmlElementAttribute()
                        {ElementName = "AveragerBlockSettings", Type = typeof(AveragerBlockSettings)},
                    new XmlElementAttribute()
                        {ElementName = "BinaryClassifierBlockSettings", Type = typeof(BinaryClassifierBlockSettings)},
                    new XmlElementAttribute()
                        {ElementName = "BasicFilteringBlockSettings", Type = typeof(Zalbezo.CascadeProcessing.Settings.BasicFilteringBlockSettings)},
                    new XmlElementAttribute()
                        {ElementName = "ColSumBlockSettings", Type = typeof(ColSumBlockSettings)},
                    new XmlElementAttribute()
                        {ElementName = "ChannelSelectorBlockSettings", Type = typeof(ChannelSelectorBlockSettings)},
                    new XmlElementAttribute()
                        {ElementName = "ColumnSelectorBlockSettings", Type = typeof(ColumnSelectorBlockSettings)},
                    new XmlElementAttribute()
                        {ElementName = "CombinerBlockSettings", Type = typeof(CombinerBlockSettings)},
                    new XmlElementAttribute()
                        {ElementName = "DataSaveBlockSettings", Type = typeof(DataSaveBlockSettings)},
                    new XmlElementAttribute()
                        {ElementName = "DifferenceBlockSettings", Type = typeof(DifferenceBlockSettings)},
                    new XmlElementAttribute()
                        {ElementName = "FilePlayerSourceBlockSettings", Type = typeof(FilePlayerSourceBlockSettings)},
                    new XmlElementAttribute()
                        {ElementName = "GeneralizedMatrixElementSelectorBlockSettings", Type = typeof(GeneralizedMatrixElementSelectorBlockSettings)},
                    new XmlElementAttribute()
                        {ElementName = "LabRecorderBlockSettings", Type = typeof(LabRecorderBlockSettings)},
                    new XmlElementAttribute()
                        {ElementName = "NordenixSourceSettings", Type = typeof(NordenixSourceSettings)},
                    new XmlElementAttribute()
                        {ElementName = "NetworkPublisherBlockSettings", Type = typeof(NetworkPublisherBlockSettings)},
                    new XmlElementAttribute()
                        {ElementName = "NormalizeBlockSettings", Type = typeof(NormalizeBlockSettings)},
                    new XmlElementAttribute()
                        {ElementName = "PolyGraphBlockSettings", Type = typeof(PolyGraphBlockSettings)},
                    new XmlElementAttribute()
                        {ElementName = "RowSumBlockSettings", Type = typeof(RowSumBlockSettings)},
                    new XmlElementAttribute()
                        {ElementName = "RunningAverageSettings", Type = typeof(RunningAverageSettings)},
                    new XmlElementAttribute()
                        {ElementName = "NumericalDisplayBlockSettings", Type = typeof(NumericalDisplayBlockSettings)},
                    new XmlElementAttribute()
                        {ElementName = "ScalarMultiplyBlockSettings", Type = typeof(ScalarMultiplyBlockSettings)},
                    new XmlElementAttribute()
                        {ElementName = "SinusoidalSourceSettings", Type = typeof(SinusoidalSourceSettings)},
                    new XmlElementAttribute()
                        {ElementName = "SourceStopWatchSettings", Type = typeof(SourceStopWatchSettings)},
                    new XmlElementAttribute()
                        {ElementName = "SpectrumBlockSettings", Type = typeof(SpectrumBlockSettings)},
                    new XmlElementAttribute()
                        {ElementName = "SumBlockSettings", Type = typeof(SumBlockSettings)},
                    new XmlElementAttribute()
                        {ElementName = "AlienFunctionSettings", Type = typeof(AlienFunctionSettings)},
                    new XmlElementAttribute()
                        {ElementName = "AmplitudeSpectralVariableSettings", Type = typeof(AmplitudeSpectralVariableSettings)},
                    new XmlElementAttribute()
                        {ElementName = "ArrayViewBlockSettings", Type = typeof(ArrayViewBlockSettings)},
                    new XmlElementAttribute()
                        {ElementName = "AudioRecorderBlockSettings", Type = typeof(AudioRecorderBlockSettings)},
                    new XmlElementAttribute()
                        {ElementName = "AveragedBinaryClassifierSettings", Type = typeof(AveragedBinaryClassifierSettings)},
                    new XmlElementAttribute()
                        {ElementName = "BufferBlockSettings", Type = typeof(BufferBlockSettings)},
                    new XmlElementAttribute()
                        {ElementName = "ChartBlockSettings", Type = typeof(ChartBlockSettings)},
                    new XmlElementAttribute()
                        {ElementName = "CorrelationSpectralVariableSettings", Type = typeof(CorrelationSpectralVariableSettings)},
                    new XmlElementAttribute()
                        {ElementName = "EEGLocationsToRectangleImageInterpolatorSettings", Type = typeof(EEGLocationsToRectangleImageInterpolatorSettings)},
                    new XmlElementAttribute()
                        {ElementName = "PagedData2ChanneledDataConverterBlockSettings", Type = typeof(PagedData2ChanneledDataConverterBlockSettings)},
                    new XmlElementAttribute()
                        {ElementName = "SimpleMarkerBlockSettings", Type = typeof(SimpleMarkerBlockSettings)},
                    new XmlElementAttribute()
                        {ElementName = "SpectrumBlockBaseSettings", Type = typeof(SpectrumBlockBaseSettings)},
                    new XmlElementAttribute()
                        {ElementName = "TransposeBlockSettings", Type = typeof(TransposeBlockSettings)}
                }
            };
        }
    }
}
