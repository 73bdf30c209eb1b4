/*
 * Settings for one profiler run, serialized one way to a binary stream for an external process;
 * deserializing is not supported. Serialize writes a fixed sequence of strings, integers, flags,
 * the evaluation profile and the diagnoses, and the reader must take them in exactly that order.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Zalbezo.CoreUtils.Helpers;
using Zalbezo.CoreUtils.Interfaces;
using Zalbezo.Common.DataTypes.Enums;

namespace NordeNix.Common.ML2Wrapper.MagicProfiler
{
    public class NordenixMagicProfilerInputData : MagicSettingsBase, IExternalSerializable
    {
        /// <summary>
        ///     Dump debugger plots at the end of processing.
        /// </summary>
        public bool DumpPlots { get; init; }

        /// <summary>
        ///     Directory to which debugger plots will be dumped (if enabled)
        /// </summary>
        public string ReportDirectory { get; init; }
        public string EyesClosedFilePath { get; init; }
        public string EyesOpenFilePath { get; init; }
        public string ERPAudioTaskFilePath { get; init; }
        public int AudioTaskScheme { get; init; }
        public int VisualTaskScheme { get; init; }
        public int MixedTaskScheme { get; init; }
        public string ERPVisualTaskFilePath { get; init; }
        public string ERPMixedTaskFilePath { get; init; }
        public int ERPAge { get; init; }
        public string WorkingDirectory { get; init; }
        public List<string> Diagnoses { get; set; }
        public bool EpilepsyOrSeizureHistory { get; set; }
        public TBIPhase TBIPhase { get; set; }

        public void Serialize(BinaryWriter writer)
        {
            // Local shorthand so that every string goes through the same helper encoding.
            void SSerialize(string str) => ExternalSerializationHelper.SerializeString(writer, str);

            SSerialize(EyesClosedFilePath);
            SSerialize(EyesOpenFilePath);
            SSerialize(ERPAudioTaskFilePath);
            // Each ERP task path is followed directly by its scheme integer, in the order audio,
            // visual, mixed.
            writer.Write(AudioTaskScheme);
            SSerialize(ERPVisualTaskFilePath);
            writer.Write(VisualTaskScheme);
            SSerialize(ERPMixedTaskFilePath);
            writer.Write(MixedTaskScheme);
            writer.Write(ERPAge);
            SSerialize(WorkingDirectory);
            SSerialize(ReportDirectory);
            // Booleans are written as 32-bit integers 1 or 0, not as single bytes.
            writer.Write(DumpPlots ? 1 : 0);
            // EvaluateProfile and IncludeZScores are inherited from MagicSettingsBase.
            BinaryFileHelper.Write(writer, EvaluateProfile.ToArray());
            writer.Write(IncludeZScores ? 1 : 0);
            BinaryFileHelper.WriteASCIIListOfStrings(writer, Diagnoses);
            writer.Write(EpilepsyOrSeizureHistory ? 1 : 0);
            // The phase is written as its underlying integer, so the reader receives its numeric
            // value rather than its name.
            writer.Write((int)TBIPhase);
        }

        public void Deserialize(BinaryReader reader)
        {
            throw new NotSupportedException();
        }
    }
}
