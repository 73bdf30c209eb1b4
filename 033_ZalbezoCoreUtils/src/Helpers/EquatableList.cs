/*
 * A List<T> subclass that adds element-by-element equality with another instance of the same type,
 * plus a copy method. Equals checks for null, then for the same reference, then the count, then
 * each pair by position using the element's own Equals, so order matters.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Zalbezo.CoreUtils.Helpers
{
    /// <summary>
    /// A List structure which supports deep copies
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class EquatableList<T> : List<T>, IEquatable<EquatableList<T>>
    {
        public EquatableList(IReadOnlyCollection<T> list)
            : base(list)
        { }
        public EquatableList() { }
        public EquatableList(Int32 count) : base(count) { }

        public bool Equals(EquatableList<T> other)
        {
            if (other == null)
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            if (Count != other.Count)
            {
                return false;
            }

            for (var i = 0; i < Count; i++)
            {
                if (!this[i].Equals(other[i]))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Builds a new list presized to Count and adds every element as is. The two lists are then
        /// independent, but reference-type elements are the same objects in both.
        /// </summary>
        public EquatableList<T> DeepCopy()
        {
            var ret = new EquatableList<T>(Count);
            for (var i = 0; i < Count; i++)
            {
                ret.Add(this[i]);
            }

            return ret;
        }
    }
}
