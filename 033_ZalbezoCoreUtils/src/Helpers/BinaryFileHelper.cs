/*
 * Provides extension methods for a length-prefixed binary format: a list is an int count followed
 * by its strings, and a string is an int length followed by its characters. Readers must consume
 * fields in exactly the order the writers produced them, because nothing in the stream marks a
 * field's type or boundary.
 */
using Zalbezo.Common.DataTypes;
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text;

namespace Zalbezo.CoreUtils.Helpers
{
    public static class BinaryFileHelper
    {
        /// <summary>
        /// Writes only the elements and no count, so the reader must already know how many to read.
        /// </summary>
        public static void Write(this BinaryWriter writer, int[] arr)
        {
            foreach (int v in arr)
            {
                writer.Write(v);
            }
        }

        public static void WriteASCIIListOfStrings(this BinaryWriter writer, List<string> strings)
        {
            // A null list and an empty list both become a zero count, and ReadASCIIListOfStrings
            // turns a zero count back into null rather than an empty list.
            if (strings.IsNullOrEmpty())
            {
                writer.Write(0);
                return;
            }

            writer.Write(strings.Count);

            foreach (string str in strings)
            {
                writer.WriteASCIIString(str);
            }
        }

        public static List<string> ReadASCIIListOfStrings(this BinaryReader reader)
        {
            int count = reader.ReadInt32();
            if (count > 0)
            {
                var strings = new List<string>(count);
                for (var i = 0; i < count; i++)
                {
                    strings.Add(reader.ReadASCIIString());
                }
                return strings;
            }

            return null;
        }

        public static void WriteASCIIString(this BinaryWriter writer, string str)
        {
            // A null string is written as length zero and reads back through ReadASCIIString as an
            // empty string.
            if (str.IsNullOrEmpty())
            {
                writer.Write(0);
                return;
            }

            writer.Write(str.Length);
            writer.Write(Encoding.ASCII.GetBytes(str));
        }

        public static string ReadASCIIString(this BinaryReader reader)
        {
            int length = reader.ReadInt32();
            return new string(reader.ReadChars(length));
        }

        /// <summary>
        /// Expects channel-major data (all samples of channel 0, then all of channel 1, and so on)
        /// and reads nChannel times nSamples four-byte floats.
        /// </summary>
        public static List<float[]> ReadFloatChannelDataFromByteArray(BinaryReader reader, int nChannel, int nSamples)
        {
            List<float[]> channels = new List<float[]>(nChannel);
            for (var i = 0; i < nChannel; i++)
            {
                var chanData = new float[nSamples];
                for (var j = 0; j < nSamples; j++)
                {
                    chanData[j] = reader.ReadSingle();
                }
                channels.Add(chanData);
            }

            return channels;
        }
    }
}
