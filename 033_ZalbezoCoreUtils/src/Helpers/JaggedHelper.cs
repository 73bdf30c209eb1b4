/*
 * Concatenates the rows of a jagged array, in order, into one array.
 */
namespace Zalbezo.CoreUtils.Helpers
{
    public static class JaggedHelper
    {
        /// <summary>
        /// The first pass sizes the result and the second copies the elements: [[1, 2], [], [3]]
        /// gives [1, 2, 3].
        /// </summary>
        public static T[] Flatten<T>(this T[][] arr)
        {
            int sum = 0;
            int l = arr.Length;
            for (int i = 0; i < l; i++)
            {
                sum += arr[i].Length;
            }

            T[] results = new T[sum];
            var n = 0;
            for (int i = 0; i < l; i++)
            {
                for (int j = 0; j < arr[i].Length; j++)
                {
                    results[n] = arr[i][j];
                    n++;
                }
            }

            return results;
        }
    }
}
