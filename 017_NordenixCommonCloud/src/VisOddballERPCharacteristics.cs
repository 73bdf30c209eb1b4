using Zalbezo.CoreUtils.Helpers;
using System.IO;

namespace Nordenix.Common.Cloud
{
    public class VisOddballERPCharacteristics : IExternalSerializable
    {
        /// <summary>
        /// P300 measurement point.
        /// </summary>
        public SignalPoint P300 { get; set; }

        /// <summary>
        /// MMN (Mismatch Negativity) measurement point.
        /// </summary>
        public SignalPoint MMN { get; set; }

        /// <summary>
        /// Serializes the ERP characteristics to a binary stream.
        /// </summary>
        /// <param name="writer">Binary writer with the underlying stream.</param>
        public void Serialize(BinaryWriter writer)
        {
            // P300 is written before MMN; Deserialize reads them in the same order.
            ExternalSerializationHelper.Serialize(P300, writer);
            ExternalSerializationHelper.Serialize(MMN, writer);
        }

        /// <summary>
        /// Deserializes the ERP characteristics from a binary stream.
        /// </summary>
        /// <param name="reader">Binary reader with the underlying stream.</param>
        public void Deserialize(BinaryReader reader)
        {
            // The order must match Serialize, because each SignalPoint is read only by position.
            P300 = ExternalSerializationHelper.Deserialize<SignalPoint>(reader);
            MMN = ExternalSerializationHelper.Deserialize<SignalPoint>(reader);
        }
    }
}
