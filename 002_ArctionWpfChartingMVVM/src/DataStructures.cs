/*
 * Chains several IList objects into one sequence that can be walked forwards or, when Reverse is
 * set, backwards, without copying their items. GetEnumerator snapshots the current chain into an
 * array and hands it to a DataListEnumerator. That enumerator keeps a list index and an item index
 * and skips null or empty lists as it goes. The generic subclasses only add a typed Current that
 * casts each item to T. Clear empties every chained list and then the chain itself, and
 * DisposeItemsAndClear first disposes each item that implements IDisposable.
 */
namespace Arction.Wpf.ChartingMVVM
{
    using System;
    using System.Linq;
    using System.Collections;
    using System.Collections.Generic;

    // Access to internal DataList collection.
    internal class DataListCollection : IEnumerable, IDisposable
    {
        // Properties.
        protected bool m_bReverse = false;
        /// <summary>
        /// Gets or sets whether enumerations are performed downwards instead of upwards.
        /// </summary>
        public bool Reverse { get { return m_bReverse; } set { m_bReverse = value; } }
        /// <summary>
        /// The chained lists in insertion order. Add and AddRange skip a null argument, and the
        /// enumerator treats any null entry as an empty list.
        /// </summary>
        protected List<IList> m_lists = new List<IList>();


        // Constructor.
        public DataListCollection()
        {
        }

        // Constructor.
        public DataListCollection(IList list)
        {
            // Unlike Add, this constructor stores the argument even when it is null.
            m_lists.Add(list);
        }

        // Methods.
        public void Dispose()
        {
            Dispose(true);
        }


        // Adds data series object to internal list.
        public void Add(IList list)
        {
            if (list != null)
                m_lists.Add(list);
        }

        // Adds data series object to internal list.
        public void AddRange(IEnumerable<IList> lists)
        {
            // A null sequence is ignored, but null elements inside a non-null sequence are added
            // as they are.
            if (lists != null)
                m_lists.AddRange(lists);
        }



        /// <summary>
        /// Releases the internal list.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (disposing)
            {
                m_lists.Clear();
            }

            // Once this field is null, Clear returns immediately, and GetEnumerator must not be
            // called because it reads this field.
            m_lists = null;
        }

        /// <summary>
        /// Clears all the lists and removes them.
        /// </summary>
        public void Clear()
        {
            if (m_lists == null)
            {
                return;
            }

            // Clear empties the underlying lists themselves, so anything else holding those lists
            // sees them emptied too; only afterwards is the chain dropped.
            foreach (IList list in m_lists)
            {
                if (list != null)
                    list.Clear();
            }

            m_lists.Clear();
        }

        public void DisposeItemsAndClear()
        {
            // Items are visited in the current Reverse direction, and each one that implements
            // IDisposable is disposed before Clear empties the lists that held it.
            IEnumerator arrayEnumerator = GetEnumerator();

            while (arrayEnumerator.MoveNext())
            {
                object element = arrayEnumerator.Current;

                if (element is IDisposable)
                    (element as IDisposable).Dispose();
            }

            Clear();
        }

        public IEnumerator GetEnumerator()
        {
            // The array copy fixes which lists the enumerator walks, so lists added later are not
            // seen; each list's Count is read only when the enumerator reaches that list.
            return new DataListEnumerator(m_lists.ToArray(), m_bReverse);
        }

    }

    // Access to internal DataList collection.
    internal class DataListCollection<T> : DataListCollection, System.Collections.Generic.IEnumerable<T>
    {
        // Constructor.
        public DataListCollection() :
            base()
        {
        }

        // Constructor.
        public DataListCollection(IList list) :
            base(list)
        {
        }

        /// <summary>
        /// Explicit implementation, so a foreach over a DataListCollection&lt;T&gt; variable binds
        /// to the public non-generic GetEnumerator and yields object. This typed enumerator is
        /// reached only through an IEnumerable&lt;T&gt; reference, for example by LINQ.
        /// </summary>
        System.Collections.Generic.IEnumerator<T> System.Collections.Generic.IEnumerable<T>.GetEnumerator()
        {
            return new DataListEnumerator<T>(m_lists.ToArray(), m_bReverse);
        }
    }


    /// <summary>
    /// Walks an array of lists as one sequence. m_listIndex and m_itemIndex point at the current
    /// item, and m_itemCount holds the Count of the current list as read when it was entered.
    /// </summary>
    internal class DataListEnumerator : IEnumerator
    {
        protected IList[] m_lists = null; // Input.
        protected bool m_bDone = false; // Done.
        bool m_bReverse = false;

        /// <summary>
        /// A value of -1 in both indexes means no item has been reached yet; the reverse branch
        /// also uses a negative list index to start from the end.
        /// </summary>
        protected int m_listIndex = -1;
        protected int m_itemIndex = -1;
        int m_itemCount = -1;

        public DataListEnumerator(IList[] lists, bool reverse = false)
        {
            m_bReverse = reverse;
            m_lists = lists;
            // Reset sets m_bDone only when the array is null, so a null array ends enumeration on
            // the first MoveNext.
            Reset();
        }

        public DataListEnumerator(IList list, bool reverse = false)
        {
            m_bReverse = reverse;
            m_lists = new[] { list };
            Reset();
        }

        public void Dispose()
        {
            Dispose(true);
        }

        private void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Disposing resets the indexes and marks the enumerator done, so MoveNext then
                // returns false and Current throws.
                Reset();
            }

            m_lists = null;
            m_bDone = true;
        }

        public void Reset()
        {
            m_itemCount = -1;
            m_listIndex = -1;
            m_itemIndex = -1;
            m_bDone = (m_lists == null);
        }

        public bool MoveNext()
        {
            if (m_bDone)
            {
                return false;
            }
            else if (!m_bReverse)
            {
                // Forward step: stay in the current list while items remain. On the first call the
                // item index and count are both -1, so control falls to the else branch and enters
                // the first list.
                if ((m_itemIndex < (m_itemCount - 1)) && m_itemCount > 0)
                {
                    m_itemIndex++;
                }
                else
                {
                    m_itemIndex = 0;
                    m_itemCount = 0;

                    // Pre-increments the list index past null or empty lists. Example with lists
                    // [A(2), null, B(0), C(1)]: the calls yield A[0] and A[1], then indexes 1 and
                    // 2 are skipped and C[0] follows. The next call runs the index to 4 and
                    // enumeration ends.
                    while (m_itemCount <= 0 && ++m_listIndex < m_lists.Length)
                    {
                        m_itemCount = 0;
                        if (m_lists[m_listIndex] != null)
                        {
                            m_itemCount = m_lists[m_listIndex].Count;
                        }
                    }

                    // Reaching the end sets m_bDone, so every later MoveNext returns false until
                    // Reset.
                    if (m_itemCount <= 0 || m_listIndex >= m_lists.Length)
                    {
                        m_bDone = true;
                        return false;
                    }
                }
            }
            else
            {
                // Backward step: move down within the current list until index 0, then look for
                // the previous non-empty list.
                if (m_itemIndex > 0 && m_itemCount > 0)
                {
                    m_itemIndex--;
                }
                else
                {
                    // On the first reverse call the index is set one past the last list, so the
                    // pre-decrement below lands on the last list.
                    if (m_listIndex < 0)
                    {
                        m_listIndex = m_lists.Length;
                    }

                    m_itemCount = 0;

                    while (m_itemCount <= 0 && --m_listIndex >= 0)
                    {
                        m_itemCount = 0;
                        if (m_lists[m_listIndex] != null)
                        {
                            m_itemCount = m_lists[m_listIndex].Count;
                        }
                    }

                    if (m_itemCount <= 0)
                    {
                        m_bDone = true;
                        return false;
                    }

                    // Start at the last item of the list. Example with [A(2), B(3)]: the order is
                    // B[2], B[1], B[0], A[1], A[0], then the index drops to -1 and enumeration
                    // ends.
                    m_itemIndex = m_itemCount - 1;
                }
            }

            return true;
        }

        public object Current
        {
            get
            {
                if (m_bDone)
                {
                    throw new InvalidOperationException(ryehn.relyo(4493));
                }

                // Reads the item from the underlying list at the moment Current is read, not from
                // a copy.
                return m_lists[m_listIndex][m_itemIndex];
            }
        }


    }


    /// <summary>
    /// Typed enumerator. IEnumerator&lt;T&gt; also needs Dispose, which the base class's public
    /// Dispose supplies.
    /// </summary>
    internal class DataListEnumerator<T> : DataListEnumerator, System.Collections.Generic.IEnumerator<T>
    {
        // Constructor.
        public DataListEnumerator(IList[] lists, bool reverse = false) :
            base(lists, reverse)
        {
        }

        public DataListEnumerator(IList list, bool reverse = false) :
          base(list, reverse)
        {
        }

        /// <summary>
        /// Current series.
        /// </summary>
        public new T Current
        {
            get
            {
                if (m_bDone) throw new System.InvalidOperationException(ryehn.relyo(5728));
                // An item that is not a T makes this cast throw InvalidCastException.
                return (T)m_lists[m_listIndex][m_itemIndex];

            }
        }
    }
}
