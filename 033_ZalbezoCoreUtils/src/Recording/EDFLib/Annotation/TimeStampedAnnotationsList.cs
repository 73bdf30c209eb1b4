/*
 * Parses one timestamped annotation list from bytes into an onset, an optional duration and its
 * annotation texts, and maps it onto epoch indices. Byte 21 separates onset from duration, and
 * byte 20 ends the onset or duration and each text. RecordTALList runs IsValidTalByteArray on each
 * piece before calling FromByteArray.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using Zalbezo.CoreUtils.Helpers;

namespace Zalbezo.CoreUtils.Recording.EDFLib.Annotation
{
    public class TimeStampedAnnotationsList
    {
        public double Onset { get; set; }
        public double Duration { get; set; }
        public List<string> Annotations { get; set; }

        /// <summary>
        /// Accepts only arrays of at least four bytes that start with '+' or '-' and hold at least
        /// two bytes of value 20. The numbers themselves are not checked.
        /// </summary>
        public static bool IsValidTalByteArray(byte[] arr)
        {
            if(arr == null || arr.Length == 0)
                return false;

            if (arr[0] != '+' && arr[0]!= '-')
                return false;

            if(arr.Count(el=>el== 20)<2)
                return false;

            if(arr.Length<4)
                return false;

            return true;
        }

        public static TimeStampedAnnotationsList FromByteArray(byte[] arr)
        {
            double onSet;
            double duration=0;
            int firstLineFeed;
            // A byte 21 means a duration is present: onset comes from index 0 through sign − 1,
            // and duration from sign + 1 up to the byte before the next 20. Without it, duration
            // stays 0, and a missing 20 returns null. Numbers use the invariant culture, and
            // non-numeric text throws FormatException.
            var sign = VectorHelper.FindIndexOf(arr, Convert.ToByte('\x15'));
            if (sign >= 0)
            {
                    var onSetArr = VectorHelper.GetSubVector(arr, 0, sign - 1);
                    onSet = double.Parse(Encoding.Default.GetString(onSetArr), CultureInfo.InvariantCulture);
                    firstLineFeed = VectorHelper.FindIndexOf(arr, Convert.ToByte('\x14'), sign + 1);
                    var durationArr = VectorHelper.GetSubVector(arr, sign + 1, firstLineFeed - 1);
                    duration = double.Parse(Encoding.Default.GetString(durationArr), CultureInfo.InvariantCulture);
            }
            else
            {
                firstLineFeed = VectorHelper.FindIndexOf(arr, Convert.ToByte('\x14'));
                if (firstLineFeed < 0)
                    return null;
                var onSetArr = VectorHelper.GetSubVector(arr, 0, firstLineFeed - 1);
                onSet = double.Parse(Encoding.Default.GetString(onSetArr), CultureInfo.InvariantCulture);
            }

            List<string> annotations = null;
            var currentLineFeed = firstLineFeed;
            //Looping for annotations
            while (true)
            {
                // Each text lies between two consecutive 20 bytes. Adjacent 20s are skipped as
                // empty, bytes after the last 20 are ignored, and Annotations stays null when no
                // text is found.
                var nextLineFeed = VectorHelper.FindIndexOf(arr, Convert.ToByte('\x14'), currentLineFeed + 1);
                if (nextLineFeed < 0)
                    break;
                if (nextLineFeed == currentLineFeed + 1)
                {
                    currentLineFeed = nextLineFeed;
                    continue;
                }
                var annotationArr = VectorHelper.GetSubVector(arr, currentLineFeed + 1, nextLineFeed - 1);
                var annotation = Encoding.Default.GetString(annotationArr);
                if(annotations==null)
                    annotations=new List<string>();
                annotations.Add(annotation);
                currentLineFeed = nextLineFeed;
            }

            return new TimeStampedAnnotationsList()
            {
                Duration = duration,
                Onset = onSet,
                Annotations = annotations
            };

        }

        public List<int> GetEpochIndices(int epochLength)
        {
            // The start is the epoch whose half-open window holds the onset, e.g. Onset 50 with
            // epochLength 30 gives start 1. Math.Round rounds halves to even, so Duration 45 gives
            // a count of 2.
            var numberOfEpochs = System.Math.Max(1, (int) System.Math.Round(Duration/epochLength));
            return ArrayHelpers
                .RangeInt((int) System.Math.Floor(Onset/epochLength), numberOfEpochs)
                .ToList();
        }


    }
}
