/*
 * Lets byte arrays such as hashes serve as dictionary or set keys, compared by content rather than
 * by reference.
 */
using System.Collections.Generic;
using System.Linq;

namespace Zalbezo.CoreUtils.Helpers
{
    public class HashEqualityComparer : IEqualityComparer<byte[]>
    {
        #region IEqualityComparer Members

        /// <summary>
        /// The same reference, including both null, is equal; exactly one null is not. Otherwise
        /// the lengths and then every byte must match.
        /// </summary>
        public bool Equals(byte[] x, byte[] y)
        {
            if (x == y)
            {
                return true;
            }
            // ReSharper disable once ConditionIsAlwaysTrueOrFalse
            if (x == null || y == null)
            {
                return false;
            }
            // ReSharper disable once UnreachableCode
            if (x.Length != y.Length)
            {
                return false;
            }
            return !x.Where((t, i) => t != y[i]).Any();
        }

        /// <summary>
        /// Uses the sum of the byte values. Equal arrays get equal codes, but reordered ones
        /// collide: {1, 2} and {2, 1} both give 3.
        /// </summary>
        public int GetHashCode(byte[] obj)
        {
            return obj.Aggregate(0, (current, b) => current + b);
        }

        #endregion
    }
}
