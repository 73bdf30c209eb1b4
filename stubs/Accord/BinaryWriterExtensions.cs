// Stand-in for Accord.NET's binary-writer extension (namespace Accord): writes an array as its values.
using System.IO;

namespace Accord
{
    public static class BinaryWriterExtensions
    {
        /// <summary>
        /// Each value as an 8-byte double, in order, with no length before them.
        /// </summary>
        public static void Write(this BinaryWriter writer, double[] values)
        {
            foreach (var value in values)
                writer.Write(value);
        }
    }
}
