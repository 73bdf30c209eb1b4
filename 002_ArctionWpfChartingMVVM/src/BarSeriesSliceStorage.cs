/*
 * Keeps per-slice data for one bar series in parallel lists, where index i in each list describes
 * the same slice. AddStorageSlice appends to every list at once, Clear empties them, and Dispose
 * empties them and then drops them. The storage owns the Fill objects it receives and disposes
 * each of them on Clear and on Dispose.
 */
using System;
using System.Collections.Generic;

namespace Arction.Wpf.ChartingMVVM
{
    ///<exclude/>
    // Stores the slice data of a bar series.
    class BarSeriesSliceStorage : IDisposable
    {

#region --- Members ---
        /// <summary>
        /// The owner passed to the constructor is only stored here.
        /// </summary>
        SeriesXY.BarSeries m_bar_series;

        /// <summary>
        /// The rectangle list is excluded from serialization. After deserialization OnDeserialized
        /// recreates it empty, while the other lists keep their deserialized contents.
        /// </summary>
        [System.NonSerialized]
        internal System.Collections.Generic.List<Arction.RenderingDefinitions.RectangleRD> m_boundingRectangles = new List<Arction.RenderingDefinitions.RectangleRD>();
        internal System.Collections.Generic.List<double> m_values = new List<double>();
        internal System.Collections.Generic.List<Fill> m_fills = new List<Fill>();

        internal System.Collections.Generic.List<int> m_storageOptimizationIndexes = new List<int>();

#endregion 

#region --- Constructor ---
        public BarSeriesSliceStorage(SeriesXY.BarSeries owner)
        {
            m_bar_series = owner;

            m_boundingRectangles = new System.Collections.Generic.List<Arction.RenderingDefinitions.RectangleRD>();
            m_values = new System.Collections.Generic.List<double>();
            m_fills = new System.Collections.Generic.List<Fill>();

            m_storageOptimizationIndexes = new System.Collections.Generic.List<int>();
        }
#endregion 

#region --- IDisposable ---
        ///<exclude/>
        public void Dispose()
        {
            // Call Dispose method with flag that indicates disposing.
            Dispose(true);

            // Call GC.SuppressFinalize to remove object from finalization queue.
            System.GC.SuppressFinalize(this);
        }

        /// <summary>
        /// With disposing true, fills are disposed and every list is emptied. In every case the
        /// list references are then set to null, so calling Clear or AddStorageSlice after Dispose
        /// throws NullReferenceException.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (m_fills != null)
                {
                    foreach (var fill in m_fills)
                        fill.Dispose();
                    m_fills.Clear();
                }

                if (m_values != null)
                    m_values.Clear();

                if (m_storageOptimizationIndexes != null)
                    m_storageOptimizationIndexes.Clear();

                if (m_boundingRectangles != null)
                    m_boundingRectangles.Clear();


            }


            m_fills = null;
            m_values = null;
            m_storageOptimizationIndexes = null;
            m_boundingRectangles = null;

        }
#endregion 

#region --- Public Methods ---
        ///<exclude/>
        public void Clear()
        {
            m_boundingRectangles.Clear();

            m_values.Clear();

            // Each fill is disposed before the list is cleared, because the storage owns the
            // fills.
            foreach (var fill in m_fills)
                fill.Dispose();

            m_fills.Clear();

            m_storageOptimizationIndexes.Clear();
        }

        ///<exclude/>
        public int AddStorageSlice(Arction.RenderingDefinitions.RectangleRD boundingRectangle, double value, 
            Fill color, int storageOptimizationIndex)
        {
            // Every call adds one entry to all four lists, which keeps their counts equal.
            m_boundingRectangles.Add(boundingRectangle);
            m_values.Add(value);
            m_fills.Add(color);

            m_storageOptimizationIndexes.Add(storageOptimizationIndex);

            // Returns the count after adding, which is the new slice's index plus one. On empty
            // storage the first slice returns 1.
            return m_boundingRectangles.Count;
        }
#endregion 

#region --- PROTECTED Methods ---

        /// <summary>
        /// The serializer leaves the non-serialized list null, so it gets a fresh instance here.
        /// </summary>
        [System.Runtime.Serialization.OnDeserialized]
        protected void OnDeserialized(System.Runtime.Serialization.StreamingContext context)
        {
            m_boundingRectangles = new List<Arction.RenderingDefinitions.RectangleRD>();
        }
#endregion 

    }
}
