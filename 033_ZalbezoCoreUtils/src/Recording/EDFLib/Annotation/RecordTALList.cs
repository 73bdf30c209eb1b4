/*
 * Parses one record's raw annotation bytes into a list of timestamped annotations. The bytes are
 * split at zero bytes through ByteArrayHelper.Split, and the first piece loses its first byte 20.
 * Each piece that passes IsValidTalByteArray and parses to a non-null result is added, in order.
 */
using System.Collections.Generic;
using Zalbezo.CoreUtils.Helpers;

namespace Zalbezo.CoreUtils.Recording.EDFLib.Annotation
{
    public class RecordTALList : List<TimeStampedAnnotationsList>
    {
        /// <summary>
        /// Copies the array without its first byte 20, so the input must contain one. Otherwise the
        /// loop writes past the one-shorter array and throws IndexOutOfRangeException.
        /// </summary>
        private static byte[] AdjustFirstTAL(byte[] firstTal)
        {
            var newArr = new byte[firstTal.Length - 1];
            bool removedFirst = false;
            int ptr = 0;
            for (int i = 0; i < firstTal.Length; i++)
            {
                if (!removedFirst && firstTal[i] == 20)
                {
                    removedFirst = true;
                    continue;
                }
                newArr[ptr] = firstTal[i];
                ptr++;
            }
            return newArr;
        }

        public static RecordTALList FromRecordRawData(byte[] annotationsRaw)
        {
            var result = new RecordTALList();
            var talByteArrays = ByteArrayHelper.Split(annotationsRaw, 0);
            for (int i = 0; i < talByteArrays.Count; i++)
            {
                var talArr = i == 0 ? AdjustFirstTAL(talByteArrays[0]) : talByteArrays[i];
                if (TimeStampedAnnotationsList.IsValidTalByteArray(talArr))
                {
                    var tal = TimeStampedAnnotationsList.FromByteArray(talArr);
                    if (tal != null)
                        result.Add(tal);
                }
            }
            return result;
        }

    }
}
