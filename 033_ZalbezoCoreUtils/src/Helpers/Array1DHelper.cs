/*
 * Copies one-dimensional arrays into newly allocated ones, either whole or as the joining of two
 * arrays. Both methods assign elements one by one, so reference-type elements end up shared with
 * the source arrays.
 */
namespace Zalbezo.CoreUtils.Helpers
{
    public static class Array1DHelper
    {
        public static T[] DeepCopy<T>(T[] arr)
        {
            T[] deepCopy = new T[arr.Length];
            for (int i = 0; i < arr.Length; i++)
            {
                deepCopy[i] = arr[i];
            }
            return deepCopy;
        }

        public static T[] Append<T>(this T[] arr1, T[] arr2)
        {
            T[] arr = new T[arr1.Length + arr2.Length];

            for (int i = 0; i < arr1.Length; i++)
            {
                arr[i] = arr1[i];
            }
            for (int i = 0; i < arr2.Length; i++)
            {
                arr[i + arr1.Length] = arr2[i];
            }

            return arr;
        }
    }
}
