using System.Collections.Generic;
using Zalbezo.CascadeProcessing.Contracts;
using Zalbezo.CascadeProcessing.Engines.Sinks;

namespace Zalbezo.CascadeProcessing.Settings.Sinks
{
    /// <summary>
    /// LabRecorder allows to record streams on the lab network (or a subset) into a single file, with time synchronization between streams.
    /// The file format used by the LabRecorderEngine is XDF.
    /// XDF is a open general-purpose format that was designed concurrently with Lab Streaming Layer and supports all features of LSL streams.
    /// </summary>
    public class LabRecorderBlockSettings : ProcessingBlockSettingsBase
    {
        /// <exclude />
        public override string Description => "LabRecorder allows to record streams on the lab network (or a subset) into a single file, with time synchronization between streams.\n" +
            "The file format used by the LabRecorderEngine is XDF.\n" +
            "XDF is a open general-purpose format that was designed concurrently with Lab Streaming Layer and supports all features of LSL streams.";

        /// <exclude />
        public override bool HasIndicator => true;

        /// <exclude />
        public override int MaxPortCount => 0;

        /// <exclude />
        public override bool HasOutput => true;

        /// <exclude />
        public override ProcessingBlockBase FromSettings(ICascadeProcessingServices services) => new LabRecorderEngine(this);

        /// <exclude />
        public override bool Validate(out string msg)
        {
            msg = "";
            return true;
        }

        /// <exclude />
        public override void SetDefaults()
        {
            // Starts with a single stream name in the list to record.
            StreamNames = new List<string>() { "Norvinor EEG" };
        }

        /// <summary>
        /// List of all the  available stream names.
        /// </summary>
        public List<string> StreamNames { get; set; }

        /// <exclude />
        public override bool SetInputLabels(int portNo, ProcessingBlockLabels labels, bool reset = true)
        {
            // Stores a copy of the incoming labels as the only entry, replacing any earlier ones;
            // null clears the list. The port number and reset flag are not used.
            InputLabels = labels != null ? new List<ProcessingBlockLabels> { new ProcessingBlockLabels(labels) } : new List<ProcessingBlockLabels>();
            // Always returns false, whatever labels were given.
            return false;
        }
        public bool Save { get; set; }
        public string StreamToPlot { get; set; }
    }
}
