using System;

namespace Arction.Wpf.ChartingMVVM
{
    ///<exclude/>
    class SeriesDrawDataStore : IDisposable
    {
        /// <summary>
        /// Draw data is not serialized. OnDeserialized recreates an empty list.
        /// </summary>
        [System.NonSerialized]
        System.Collections.Generic.List<Arction.RenderingEngine.DrawData> m_drawDatas;  // store DrawDatas without serialization

        ryecr m_boundingRect;

        [System.Runtime.Serialization.OnDeserialized]
        protected void OnDeserialized(System.Runtime.Serialization.StreamingContext context)
        {
            m_drawDatas = new  System.Collections.Generic.List<Arction.RenderingEngine.DrawData>();
        }


        /// <summary>
        /// The same object supplies the overlap range and the screen rectangle used for hit
        /// testing.
        /// </summary>
        public SeriesDrawDataStore(ryecr pSeries)
        {
            m_boundingRect = pSeries;
            m_drawDatas = new System.Collections.Generic.List<Arction.RenderingEngine.DrawData>();
        }
        ///<exclude/>
        ///<summary>Clear stored DrawDatas list</summary>
        public void Clear()
        {
            // Null entries are skipped. The list itself is always emptied afterwards.
            foreach (Arction.RenderingEngine.DrawData drawData in m_drawDatas)
                if (drawData != null)
                    drawData.Dispose();
            m_drawDatas.Clear();
        }

        ///<exclude/>
        public void AddDrawData(Arction.RenderingEngine.DrawData drawData)
        {
            m_drawDatas.Add(drawData);
        }

        ///<exclude/>
        ///<summary>
        /// Add collection of DrawDatas associated with active(currently being plotted) series
        /// </summary>
        public void AddDrawData(Arction.RenderingEngine.DrawData[] drawDatas)
        {
            // A null array throws here. Null entries inside the array are stored as they are, and
            // Clear skips them.
            foreach (Arction.RenderingEngine.DrawData drawData in drawDatas)
                m_drawDatas.Add(drawData);
        }
        ///<exclude/>
        ///<summary>Check if the ranges of the two series overlap</summary>
        public bool OverlappingRectangles(ryecr compareWith)
        {
            // This treats cunxb and cunxc as the two ends of a range. Equal ends count as overlap,
            // so ranges 0..5 and 5..9 overlap. A null on either side returns false.
            return (m_boundingRect != null && compareWith != null &&
                        !(m_boundingRect.cunxc < compareWith.cunxb) &&
                        !(compareWith.cunxc < m_boundingRect.cunxb));
        }
        ///<exclude/>
        ///<summary>Check if current series is under mouse</summary>
        public bool IsMouseOverSeries(int x, int y, Arction.RenderingEngine.IRenderingEngine renEngine)
        {
            // If point over series screen rectangle do actual check over stored primitives
            if (m_boundingRect != null && x >= m_boundingRect.ScreenRectangle.X && x <= m_boundingRect.ScreenRectangle.Right &&
                y >= m_boundingRect.ScreenRectangle.Y && y <= m_boundingRect.ScreenRectangle.Bottom)
            {
                // The rectangle test is inclusive on every edge. The per-primitive check runs only
                // for points inside it, so a primitive drawn outside the rectangle is never hit.
                for (int i = 0; i < m_drawDatas.Count; ++i)
                {
                    Arction.RenderingEngine.DrawData drawData = m_drawDatas[i];
                    if (renEngine.IsMouseOverDrawData(drawData, x, y))
                        return true;
                }
            }
            return false;
        }
        // Same as IsMouseOverSeries, but considers additional threshold
        ///<exclude/>
        ///<summary>
        /// Check if mouse is close to DrawDatas given threshold distance closer than that of IsMouseOverSeries
        /// </summary>
        public bool IsMouseOverSeries(int x, int y, Arction.RenderingEngine.IRenderingEngine renEngine, float threshold,
            out int selectedPointIndex)
        {
            // If point over series screen rectangle do actual check over stored primitives
            if (m_boundingRect != null && x >= m_boundingRect.ScreenRectangle.X && x <= m_boundingRect.ScreenRectangle.Right &&
                y >= m_boundingRect.ScreenRectangle.Y && y <= m_boundingRect.ScreenRectangle.Bottom)
            {
                // This returns on the first draw data within threshold. selectedPointIndex then
                // comes from that hit.
                for (int i = 0; i < m_drawDatas.Count; ++i)
                {
                    Arction.RenderingEngine.DrawData drawData = m_drawDatas[i];
                    if (renEngine.IsMouseOverTriangleDrawData(drawData, x, y, threshold, out selectedPointIndex))
                        return true;
                }
            }
            // The out parameter must be set on every path. -1 means no point was hit.
            selectedPointIndex = -1;
            return false;
        }

        ///<exclude/>
        public System.Collections.Generic.List<Arction.RenderingEngine.DrawData> BarDrawDatas
        {
            get
            {
                // This returns the live list, not a copy. Changes made by callers affect hit
                // testing and Clear.
                return m_drawDatas;
            }
        }

        ///<exclude/>
        public void Dispose()
        {
            Clear();
        }
    }

}
