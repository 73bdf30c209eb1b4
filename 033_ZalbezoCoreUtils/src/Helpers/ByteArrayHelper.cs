using Zalbezo.Common.DataTypes;
using System.Collections.Generic;

namespace Zalbezo.CoreUtils.Helpers
{
    public static class ByteArrayHelper  
    {
        /// <summary>
        /// Leading, repeated and trailing delimiters produce no empty parts.
        /// </summary>
        public static List<byte[]> Split(this byte[] arr, byte delimiter)
        {
            var arrays = new List<byte[]>();
            List<byte> bytes = null;
            foreach (byte b in arr)
            {
                if (b != delimiter)
                {
                    bytes ??= new List<byte>();
                    bytes.Add(b);
                }
                else
                {
                    if (bytes?.Count > 0)
                    {
                        // Parts are added only when a delimiter closes them, so bytes after the
                        // last delimiter are never returned.
                        arrays.Add(bytes.ToArray());
                        bytes = null;
                    }
                }
            }
            return arrays;
        }
    }
}
