/*
 * Holds a ring buffer of column draw records plus a window that runs from a next-data index to a
 * last index and may wrap past the array end. InitFrom swaps in the array and the window, records
 * whether anything changed, and then recomputes how many slots the window covers.
 */
using System.Diagnostics;
using Arction.RenderingDefinitions;

namespace Arction.WinForms.Charting
{
    internal class DrawColumnData : DrawXYData
    {
        internal Arction.RenderingDefinitions.DrawColumnData[] m_points;
        internal int m_count;
        internal int m_first;
        internal int m_nextDataIndex;
        internal int m_last;
        internal int m_visiblePoints;
        internal int m_pointCount;
        internal bool m_resized;
        internal int m_dataCount;
        internal bool m_dataChanged = true;
        public DrawColumnData(Arction.RenderingDefinitions.DrawColumnData[] dataSet, int next, int last) : base(DrawXYData.LineType.LinePaletted)
        {
            InitFrom(dataSet, next, last, true);
        }

        public void InitFrom(Arction.RenderingDefinitions.DrawColumnData[] dataSet, int next, int last, bool resized)
        {
            m_resized = resized;
            if (m_resized)
            {
                m_first = next;
            }
            // The data counts as changed if the array reference, either bound or the resized flag
            // differs from the previous call; passing the same array object with the same bounds
            // counts as unchanged.
            m_dataChanged = (m_points != dataSet || m_nextDataIndex != next || m_last != last || m_resized);
            m_points = dataSet;
            m_nextDataIndex = next;
            m_last = last;
            m_count = m_points.Length;
            SetPointCountVariables();
        }

        internal void SetPointCountVariables()
        {
            if (m_nextDataIndex <= m_last)
            {
                m_visiblePoints = m_last - m_nextDataIndex + 1;
            }
            else
            {
                // Wrapped window example: with 10 slots, next 8 and last 2, the window covers
                // slots 8, 9, 0, 1 and 2, so the count is 2 + 1 + 10 - 8 = 5.
                m_visiblePoints = m_last + 1 + m_count - m_nextDataIndex;
            }
        }

        protected override void Dispose(bool bDisposing)
        {
            m_points = null;
            base.Dispose(bDisposing);
        }
    }
}
