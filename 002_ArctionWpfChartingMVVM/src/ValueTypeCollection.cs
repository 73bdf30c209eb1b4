using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;

namespace Arction.Wpf.ChartingMVVM
{
    using ryehn=Arction.Wpf.ChartingMVVM.rlj2ryj;using EuropaIpsum.EuropaLorem;
    /// <summary>
    /// Collection for value types.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class ValueTypeCollection<T> : ObservableCollection<T> where T : struct
    {
        /// <summary>
        /// The owner is held weakly so this collection does not keep its owner alive.
        /// </summary>
        internal WeakReference m_ownerReference = new WeakReference(null);

        #region Constructors
        /// <summary>
        /// Creates an empty ValueTypeCollection<T>.
        /// </summary>
        public ValueTypeCollection()
        {

        }

        /// <summary>
        /// Creates a ValueTypeCollection<T> from the given collection data.
        /// </summary>
        /// <param name="collection"></param>
        public ValueTypeCollection(IEnumerable<T> collection) : base(collection)
        {

        }

        /// <summary>
        /// Creates a ValueTypeCollection<T> from the given list data.
        /// </summary>
        /// <param name="list"></param>
        public ValueTypeCollection(List<T> list) : base(list)
        {

        }
        #endregion

       
        /// <summary>
        /// Long type indexer
        /// </summary>
        /// <param name="index"></param>
        public T this[long index]
        {
            get
            {
                // The range check makes the narrowing cast lossless. Any index still outside
                // 0..Count-1 fails in the base indexer.
                if (index > Int32.MaxValue || index < Int32.MinValue) throw new IndexOutOfRangeException(ryehn.relyo(7472));
                return base[(int)index];
            }
        }

        /// <summary> Gets the item at the specified index.
        /// </summary>
        /// <param name="index">The zero-based index of the field in the array.</param>        
        public new T this[int index]
        {
            get
            {
                if (index > Int32.MaxValue || index < Int32.MinValue) throw new IndexOutOfRangeException(ryehn.relyo(7668));
                return base[index];
            }
        }

        #region Public methods

        /// <summary>
        /// Adds the specified range of values to the end of this collection.
        /// </summary>
        /// <param name="points">List of points to add.</param>
        public void AddRange(IList<T> points)
        {
            // A null or empty input raises no CollectionChanged event.
            if (points == null) return;
            if (points.Count < 1) return;

            ((Items as List<T>)).AddRange(points);

            // One Add notification covers the whole batch. Points must implement IList for the
            // event arguments to carry the items.
            NotifyCollectionChangedEventArgs change = new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, points as System.Collections.IList);
            OnCollectionChanged(change);
        }

        /// <summary>
        /// Removes specified number of values starting from the given index.
        /// </summary>
        /// <param name="startIndex">The zero-based starting index of the range of elements to remove.</param>
        /// <param name="count">The number of elements to remove.</param>
        public void RemoveRange(int startIndex, int count)
        {
            // Checked in order: a negative start, a negative count, then a range past the end. A
            // zero count is accepted after validation and changes nothing.
            if (startIndex < 0) throw new ArgumentOutOfRangeException(ryehn.relyo(7592), ryehn.relyo(7613));
            if (count < 0) throw new ArgumentOutOfRangeException(ryehn.relyo(7575), ryehn.relyo(7613));
            if ((startIndex + count) > Count) throw new ArgumentException(ryehn.relyo(7569));

            if (count == 0) return;

            // The removed values are copied first because the Remove notification has to carry the
            // items and their start index.
            T[] deletedValues = new T[count];
           List<T> list = (Items as List<T>);
            //Copy values which will be deleted
            for (int i = startIndex, k = 0; i < startIndex + count; i++, k++)
            {
                deletedValues[k] = list[i];
            }
            //Delete values
           list.RemoveRange(startIndex, count);

            //Signal event
             NotifyCollectionChangedEventArgs change = new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, deletedValues, startIndex);
            OnCollectionChanged(change);
        }

        /// <summary>
        /// Removes all values before the given index.
        /// </summary>
        public void RemoveAllBefore(int index)
        {
            // For example, index 3 removes items 0, 1 and 2. An index greater than Count fails in
            // RemoveRange.
            if (index < 0) throw new ArgumentOutOfRangeException(ryehn.relyo(8787), ryehn.relyo(8797));
            if (index == 0)
                return;

            this.RemoveRange(0, index);
        }
        #endregion
    }
}
