/*
 * Lets a type write and read its own state through binary streams.
 */
using System.IO;

namespace Zalbezo.CoreUtils.Helpers
{
    public interface IExternalSerializable
    {
        void Serialize(BinaryWriter writer);
        void Deserialize(BinaryReader reader);
    }
}
