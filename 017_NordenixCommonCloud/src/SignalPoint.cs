/*
 * Holds Go and NoGo latency and amplitude for one measurement point and stores them as four
 * doubles.
 */
using Zalbezo.CoreUtils.Helpers;
using System.IO;

namespace Nordenix.Common.Cloud
{
    /// <summary>
    /// Represents a measurement point in a signal (e.g., ERP peak detection).
    /// </summary>
    public class SignalPoint : IExternalSerializable
    {
        public double GoLatency { get; set; }
        public double GoAmplitude { get; set; }
        public double NoGoLatency { get; set; }
        public double NoGoAmplitude { get; set; }

        /// <summary>
        /// The differences are computed on each read and never serialized. For example, GoLatency
        /// 320 and NoGoLatency 350 give -30.
        /// </summary>
        public double LatencyDifference => GoLatency - NoGoLatency;
        public double AmplitudeDifference => GoAmplitude - NoGoAmplitude;

        public void Serialize(BinaryWriter writer)
        {
            // The write order GoLatency, GoAmplitude, NoGoLatency, NoGoAmplitude must match
            // Deserialize exactly, because the stream carries no field names.
            writer.Write(GoLatency);
            writer.Write(GoAmplitude);
            writer.Write(NoGoLatency);
            writer.Write(NoGoAmplitude);
        }

        public void Deserialize(BinaryReader reader)
        {
            GoLatency = reader.ReadDouble();
            GoAmplitude = reader.ReadDouble();
            NoGoLatency = reader.ReadDouble();
            NoGoAmplitude = reader.ReadDouble();
        }
    }
}
