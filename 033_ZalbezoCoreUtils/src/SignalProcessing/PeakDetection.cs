/*
 * Finds local maxima in a sample array and returns them as index/value pairs, sorted by a chosen
 * rule. The search range is first checked and clamped so every candidate has a neighbour on each
 * side. The scan then keeps each point that rises strictly from its left neighbour and is not
 * lower than its right one. The list is sorted by amplitude, by height above the median of a
 * surrounding window, or by distance from a target index.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Zalbezo.CoreUtils.Helpers;

namespace Zalbezo.CoreUtils.SignalProcessing
{
    public static class PeakDetection
    {
        /// <summary>
        /// An iEnd of -1 means up to the last interior index; an iEnd or iStart on the array edge
        /// is moved one step inward. For example, length 10 with defaults scans indices 1..8.
        /// </summary>
        public static List<KeyValuePair<int, double>> FindPeaks(this double[] data, int iStart = 1, int iEnd = -1, PeakOrderSelection orderSelection = null)
        {
            if (data.IsNullOrEmpty())
                throw new ArgumentException("data is null or empty, I can't find peaks.", nameof(data));
            if (data.Length < 3)
                throw new ArgumentException("data length is less than 3, I can't find peaks.", nameof(data));
            if (iEnd < 0)
                iEnd = data.Length - 2;
            if (iEnd >= data.Length)
                throw new ArgumentException("End index past data length: iEnd=" + iEnd + ", data length: " + data.Length, nameof(iEnd));
            if (iEnd == data.Length - 1)
                iEnd = data.Length - 2;
            if (iStart == 0)
                iStart = 1;
            if (iEnd < iStart)
                throw new ArgumentException("after edge correction, iEnd is less than iStart, iStart: " + iStart + ", iEnd: " + iEnd, nameof(iEnd));
            if (orderSelection == null)
                orderSelection = new PeakOrderSelection { OrderBy = PeakOrderBy.Amplitude };

            var peaks = new List<KeyValuePair<int, double>>();
            for(var i=iStart; i<=iEnd; i++)
            {
                // On a plateau only the left edge counts: in [1,3,3,1] index 1 is a peak and index
                // 2 is not, because 3 < 3 is false.
                if ((data[i - 1] < data[i]) && (data[i + 1] <= data[i]))
                    peaks.Add(new KeyValuePair<int, double>(i, data[i]));
            }

            if (orderSelection.OrderBy == PeakOrderBy.Amplitude)
                return peaks.OrderByDescending(pair => pair.Value).ToList();
            if (orderSelection.OrderBy == PeakOrderBy.ProminenceRelativeToLocalMedian)
            {
                // Data holds the window length here. With Data = 5, half = 2, so the window covers
                // Key-2..Key+2, clipped to the array bounds.
                var half = (int)orderSelection.Data / 2;
                return peaks.OrderByDescending(pair =>
                {
                    var lo = Math.Max(0, pair.Key - half);
                    var window = data.Skip(lo).Take(Math.Min(data.Length - 1, pair.Key + half) - lo + 1).OrderBy(v => v).ToArray();
                    // The median is the middle of the sorted window, which is the upper middle one
                    // for an even count.
                    return pair.Value - window[window.Length / 2];
                }).ToList();
            }
            else
                return peaks.OrderBy(pair => Math.Abs(pair.Key - (int)orderSelection.Data)).ToList();
        }
    }
}
