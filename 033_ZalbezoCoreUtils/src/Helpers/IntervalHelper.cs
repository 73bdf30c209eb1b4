/*
 * Integer intervals with inclusive ends, plus helpers to count their elements, merge overlapping
 * ones, and widen a real-valued range to take in every candidate that touches it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Zalbezo.CoreUtils.Helpers
{
    public class Interval
    {
        public int Start;
        public int End;

        public Interval(int start, int end)
        {
            Start = start;
            End = end;
        }

        /// <summary>
        /// Both ends count, so [3, 5] has length 3.
        /// </summary>
        public int Length => End - Start + 1;
    }

    public static class IntervalHelper
    {
        /// <summary>
        /// Overlapping intervals are counted twice; merge them first to get a count of distinct
        /// elements.
        /// </summary>
        public static int GetNumberOfElements(this Interval[] intervals)
        {
            return intervals.Sum(interval => interval.Length);
        }

        /// <summary>
        /// Orders by Start, then by End.
        /// </summary>
        private class SortHelper : IComparer
        {
            int IComparer.Compare(object a, object b)
            {
                Interval c = (Interval)a;
                Interval d = (Interval)b;
                if (c.Start == d.Start)
                {
                    return c.End - d.End;
                }

                return c.Start - d.Start;
            }
        }

        /// <summary>
        /// Sorts the caller's array in place and lengthens the End of the Interval objects in it,
        /// so the inputs are changed. Intervals that share a point merge, but [1, 3] and [4, 5]
        /// stay apart. For example, [5,7], [1,3], [2,4] sorts to [1,3], [2,4], [5,7] and gives
        /// [1,4], [5,7].
        /// </summary>
        public static Interval[] MergeIntervals(this Interval[] arr)
        {
            if (arr.Length == 0)
            {
                return arr;
            }

            Array.Sort(arr, new SortHelper());

            Stack<Interval> s = new Stack<Interval>();
            s.Push(arr[0]);

            for (int i = 1; i < arr.Length; i++)
            {
                Interval top = s.Peek();

                if (top.End < arr[i].Start)
                {
                    s.Push(arr[i]);
                }
                else if (top.End < arr[i].End)
                {
                    top.End = arr[i].End;
                    s.Pop();
                    s.Push(top);
                }
            }

            // The stack yields the newest interval first; reversing restores ascending order.
            return s.ToArray().Reverse().ToArray();
        }

        /// <summary>
        /// Makes one pass: keeps the candidates that overlap the closed range [min, max] and widens
        /// the range to cover them. With [10, 20] and candidates [5, 12], [18, 25] and [0, 6], the
        /// first two are kept and the range becomes (5, 25). [0, 6] touches only the widened range,
        /// so it is not included.
        /// </summary>
        public static (double min, double max, List<T> left) MergeIntersecting<T>(
            IEnumerable<T> candidates,
            double min,
            double max,
            Func<T, double> start,
            Func<T, double> end)
        {
            var left = candidates.Where(c => start(c) <= max && end(c) >= min).ToList();

            foreach (var c in left)
            {
                min = Math.Min(min, start(c));
                max = Math.Max(max, end(c));
            }

            return (min, max, left);
        }
    }
}
