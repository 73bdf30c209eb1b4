/*
 * Provides a null-tolerant emptiness test for any sequence and predicate-based removal from an
 * ObservableCollection.
 */
using Zalbezo.Common.DataTypes;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Zalbezo.CoreUtils.Helpers
{
    public static class CollectionHelper
    {
        public static bool IsNullOrEmpty<T>(this IEnumerable<T> enumerable)
        {
            if (enumerable == null)
                return true;

            if (enumerable is ICollection<T> collection)
                return collection.Count < 1;

            // A sequence that is not a collection is tested with Any, which starts enumerating it.
            return !enumerable.Any();
        }

        public static void RemoveAll<T>(this ObservableCollection<T> collection, Func<T, bool> condition)
        {
            // Walking backwards keeps the indexes not yet visited valid after each RemoveAt; every
            // removal raises its own change notification.
            for (int i = collection.Count - 1; i >= 0; i--)
            {
                if (condition(collection[i]))
                {
                    collection.RemoveAt(i);
                }
            }
        }
    }
}
