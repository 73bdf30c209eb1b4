/*
 * Converts between a BitArray and an int array of 0s and 1s, index for index.
 */
using Zalbezo.Common.DataTypes;
using System.Collections;

namespace Zalbezo.CoreUtils.Helpers
{
    public static class BitArrayHelper
    {
        public static int[] ToIntArray(this BitArray bitArray)
        {
            int length = bitArray.Count;
            var intArray = new int[length];
            for (var i = 0; i < length; i++)
            {
                intArray[i] = bitArray[i] ? 1 : 0;
            }
            return intArray;
        }

        public static BitArray ToBitArray(this int[] intArray)
        {
            int length = intArray.Length;
            var bitArray = new BitArray(length);
            for (var i = 0; i < length; i++)
            {
                // Only positive values become true, so [2, 0, -1] maps to true, false, false and
                // converts back as [1, 0, 0].
                bitArray[i] = intArray[i] > 0;
            }
            return bitArray;
        }
    }
}
