/*
 * Tracks the current position of each active touch pointer by its id. A dictionary gives lookup by
 * id, and a parallel id list records the order in which pointers were first added. GetAllPointers
 * returns positions in that order. Adds, updates, removals and clears keep both structures in
 * step.
 */
using Arction.RenderingDefinitions;

namespace Arction.Wpf.ChartingMVVM
{
    /// <exclude/>
    class TouchPointerCollection
    {
        [System.NonSerialized]
        private System.Collections.Generic.Dictionary<uint, Arction.RenderingDefinitions.PointFloat> m_touchPointers;
        private System.Collections.Generic.List<uint> m_touchPointerIds;

        /// <exclude/>
        public int PointerCount
        {
            get
            {
                return m_touchPointers.Count;
            }
        }

        /// <exclude/>
        public TouchPointerCollection(int num = 2)
        {
            // num is only the initial capacity, two by default, and more pointers can still be
            // added.
            m_touchPointers = new System.Collections.Generic.Dictionary<uint, Arction.RenderingDefinitions.PointFloat>(num);
            m_touchPointerIds = new System.Collections.Generic.List<uint>(num);
        }

        /// <exclude/>
        public bool AddOrUpdateToPointerCollection(uint pointerId, Arction.RenderingDefinitions.PointFloat position)
        {
            // Returns true when an existing pointer was updated and false when a new one was
            // added. An update keeps the pointer's place in the order list. Both branches log the
            // id and position through ryedg.fjdev.
            if (m_touchPointers.ContainsKey(pointerId))
            {
                ryedg.fjdev(string.Format(ryehn.relyo(8105), pointerId, position));

                m_touchPointers[pointerId] = position;
                return true;
            }
            else
            {
                ryedg.fjdev(string.Format(ryehn.relyo(8095), pointerId, position));

                m_touchPointers.Add(pointerId, position);
                m_touchPointerIds.Add(pointerId);
                return false;
            }
        }

        /// <exclude/>
        /// <summary>
        /// Remove pointer from dictionary, if the pointer exists
        /// </summary>
        public bool RemoveFromPointerCollection(uint pointerId)
        {
            if (m_touchPointers.ContainsKey(pointerId))
            {
                m_touchPointers.Remove(pointerId);
                // Removing the id from the list shifts later pointers up one place in the order.
                m_touchPointerIds.Remove(pointerId);
                return true;
            }
            else
                return false;
        }

        /// <exclude/>
        /// <summary>
        /// Retrieves a pointer from the collection
        /// </summary>
        public bool RetrievePointer(uint pointerId, ref Arction.RenderingDefinitions.PointFloat position)
        {
            // For an unknown id, position stays as the caller passed it and false is returned.
            if (m_touchPointers.ContainsKey(pointerId))
            {
                position = m_touchPointers[pointerId];
                return true;
            }

            return false;
        }

        /// <exclude/>
        /// <summary>
        /// Return all recorded pointers as an array
        /// </summary>
        public Arction.RenderingDefinitions.PointFloat[] GetAllPointers()
        {
            // For example, adding id 7, then id 3, then updating 7 returns the updated position of
            // 7 followed by that of 3.
            var retVal = new Arction.RenderingDefinitions.PointFloat[m_touchPointerIds.Count];
            for (var i = 0; i < m_touchPointerIds.Count; ++i)
            {
                retVal[i] = m_touchPointers[m_touchPointerIds[i]];
            }
            return retVal;
        }

        /// <exclude/>
        /// <summary>
        /// Clear everything
        /// </summary>
        public void ClearPointerCollection()
        {
            // Logs a message with the current local time, then empties both structures.
            ryedg.fjdey(ryehn.relyo(7288), new object[] { System.DateTime.Now.ToString(ryehn.relyo(7200)) });
            m_touchPointers.Clear();
            m_touchPointerIds.Clear();
        }
    }
}
