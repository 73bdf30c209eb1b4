/*
 * Holds a frequency band as a minimum and a maximum frequency. It is written to a binary stream as
 * two doubles and compared by exact equality of both bounds.
 */
using System;
using System.IO;

namespace Nordenix.CoreUtils.Neurofeedback.Protocol
{
    [Serializable]
    public class ProtocolBand : IEquatable<ProtocolBand>
    {

        public ProtocolBand()
        {
        }
        public ProtocolBand(double minFrequency, double maxFrequency)
        {
            FMin = minFrequency;
            FMax = maxFrequency;
        }

        public double FMin { get; set; }
        public double FMax { get; set; }

        public void Serialize(BinaryWriter writer)
        {
            writer.Write(FMin);
            writer.Write(FMax);
        }

        #region IEquatable
        public bool Equals(ProtocolBand other)
        {
            if (other == null) return false;
            if (ReferenceEquals(this, other)) return true;
            // Uses ==, so bounds of 8.0 and 8.0000001 count as different bands.
            return FMin == other.FMin && FMax == other.FMax;
        }
        #endregion
    }
}
