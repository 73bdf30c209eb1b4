/*
 * Extension helpers for lists: an in-place random shuffle, a position-by-position equality check,
 * a split into n sublists, and a reorder of double arrays by an index map. The only shared state
 * is the static Random used by the shuffle.
 */
using System.Collections.Generic;
using System.Collections.Concurrent;
using System;
using System.Linq;

namespace Zalbezo.CoreUtils.Helpers
{
    static public class ListHelper
    { 
        // Onliner base on https://stackoverflow.com/questions/273313/randomize-a-listt
        private static readonly Random Rng = new Random();
        /// <summary>
        /// Fisher–Yates shuffle: n walks down from the last index, and each slot is swapped with a
        /// random index in 0..n. Lists of zero or one element are left unchanged.
        /// </summary>
        public static void ShuffleList<T>(this IList<T> list)
        {
            int n = list.Count;
            while (n > 1)
            {
                n--;
                int k = Rng.Next(n + 1);
                var value = list[k];
                list[k] = list[n];
                list[n] = value;
            }
        }

        
        /// <summary>
        /// Returns false when either list is null, even when both are, or when the counts differ.
        /// Otherwise it compares each position with the default comparer, so the same items in
        /// another order give false.
        /// </summary>
        public static bool CompareTo<T>(this IList<T> list, IList<T> compareTo) where T : IEquatable<T>
        {
            if(list == null)
                return false;
            if(compareTo == null)
                return false;
            if(list.Count != compareTo.Count)
                return false;
            
            for (int i = 0; i < list.Count; i++) 
            {
                if(!EqualityComparer<T>.Default.Equals(list[i], compareTo[i])) 
                    return false;
            }

            return true;
        }


        // https://stackoverflow.com/questions/1349491/splitting-a-c-sharp-liststring-into-3-equally-sized-liststring-sub-lists
        public static List<T>[] Divide<T>(this List<T> list, int n)
        {
            // Example: 10 items with n = 3 give size 3, so the sublists take indices 0–2, 3–5 and
            // 6–8, and the Skip adds index 9 to the last one. With fewer items than n, every
            // sublist but the last is empty.
            int size = list.Count / n;          // edited. Will round down to the nearest integer.
            List<T>[] output = new List<T>[n];

            for (int counter = 0; counter < n; counter++) //till the number of divisions
            {
                List<T> sublist = new List<T>(size);
                for (int i = 0; i < size; i++) // moving on the main list till size
                {
                    sublist.Add(list[i + size * counter]);
                }
                if (counter == n - 1) // the last sublist also takes the remaining items
                    sublist.AddRange(list.Skip(size * n));
                output[counter] = sublist; //adding the list from the list
            }

            return output; // returning the group of sublists
        }


        public static List<double[]> GetMapped(this List<double[]> arr, int[] map)
        {
            List<double[]> mappedArr = new List<double[]>();
            for (int i = 0; i < map.Length; i++)
            {
                // Only references are copied, so the result shares each double[] with the source,
                // and a repeated map index puts the same array in several slots.
                mappedArr.Add(arr[map[i]]);
            }
            return mappedArr;
        }
    }
}
