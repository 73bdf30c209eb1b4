/*
 * Serializes length-prefixed strings, and objects implementing IExternalSerializable behind an int
 * presence flag. Each reader must consume exactly what its matching writer produced, in the same
 * order.
 */
using System.IO;
using System.Collections.Generic;
using Zalbezo.Common.DataTypes;

namespace Zalbezo.CoreUtils.Helpers
{
    public static class ExternalSerializationHelper
    {
        public static string DeserializeString(BinaryReader reader)
        {
            int length = reader.ReadInt32();
            // A zero or negative length reads as null, so a string that SerializeString wrote as
            // empty comes back as null.
            if (length > 0)
            {
                return new string(reader.ReadChars(length));
            }

            return null;
        }

        public static List<string> DeserializeStringList(this BinaryReader reader)
        {
            int numStrings = reader.ReadInt32();
            // A negative count makes the List constructor throw; a zero count gives an empty list,
            // not null.
            var strings = new List<string>(numStrings);

            for (var i = 0; i < numStrings; i++)
            {
                strings.Add(DeserializeString(reader));
            }
            return strings;
        }

        public static void SerializeString(this BinaryWriter writer, string str)
        {
            if (str.IsNullOrEmpty())
            {
                writer.Write(0);
                return;
            }

            // The prefix is the character count, and the characters go through the writer's
            // encoding, which matches ReadChars on a reader using the same encoding.
            writer.Write(str.Length);
            writer.Write(str.ToCharArray());
        }

        public static void Serialize(IExternalSerializable obj, BinaryWriter writer)
        {
            if (obj == null)
            {
                writer.Write(0);
                return;
            }

            writer.Write(1);
            obj.Serialize(writer);
        }

        public static T Deserialize<T>(this BinaryReader reader) where T : class, IExternalSerializable, new()
        {
            int isNull = reader.ReadInt32();
            if (isNull <= 0)
            {
                return null;
            }

            var obj = new T();
            obj.Deserialize(reader);
            return obj;
        }
    }
}
