/*
 * Holds the render state of one chart node: the node, up to three texts, four draw data objects,
 * two bounds rectangles, a color and four point buffers. Subclasses add positions or extra 3D
 * data. Dispose releases the draw data objects through the virtual Dispose(bool), so each subclass
 * frees its own data and then calls the base.
 */
using System;
using Arction.RenderingDefinitions;
using Arction.RenderingEngine;
using Arction.WinForms.Charting;

namespace Arction.WinForms.Charting
{
    internal class NodeRenderItem
    {
        internal ChartNode m_node;

        internal string m_text1;

        internal string m_text2;

        internal string m_text3;

        internal DrawData m_drawData1;

        internal DrawData m_drawData2;

        internal DrawData m_drawData3;

        internal DrawData m_drawData4;

        internal RectangleRD m_bounds1;

        internal RectangleRD m_bounds2;

        internal ColorRD m_color;

        internal PointFloat[] m_points1;

        internal PointFloat[] m_points2;

        internal PointFloat[] m_points3;

        internal PointFloat[] m_points4;

        /// <summary>
        /// The point buffers are allocated up front, with 12 points for m_points1 and m_points2 and
        /// 9 points for m_points3 and m_points4. Texts start empty rather than null.
        /// </summary>
        public NodeRenderItem()
        {
            m_node = null;
            m_text1 = "";
            m_text2 = "";
            m_text3 = "";
            m_drawData1 = null;
            m_drawData2 = null;
            m_drawData3 = null;
            m_drawData4 = null;
            m_bounds1 = default(RectangleRD);
            m_bounds2 = default(RectangleRD);
            m_color = ColorRD.White;
            m_points1 = new PointFloat[12];
            m_points2 = new PointFloat[12];
            m_points3 = new PointFloat[9];
            m_points4 = new PointFloat[9];
        }

        public void Dispose()
        {
            GC.SuppressFinalize(this);
            Dispose(disposing: true);
        }

        /// <summary>
        /// Overrides must call this base method so that m_drawData1 through m_drawData4 are
        /// released.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (m_drawData1 != null)
                {
                    m_drawData1.Dispose();
                }
                if (m_drawData2 != null)
                {
                    m_drawData2.Dispose();
                }
                if (m_drawData3 != null)
                {
                    m_drawData3.Dispose();
                }
                if (m_drawData4 != null)
                {
                    m_drawData4.Dispose();
                }
            }
            // The fields are nulled whatever the value of disposing. A repeated Dispose call then
            // finds them null and disposes nothing twice.
            m_drawData1 = null;
            m_drawData2 = null;
            m_drawData3 = null;
            m_drawData4 = null;
        }
    }
}
