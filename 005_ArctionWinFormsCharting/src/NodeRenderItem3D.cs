/*
 * Extends the node render item with a 3D position, a fourth text, two more draw data objects, a
 * third bounds rectangle and PointFloat3D buffers. The points fields reuse the base names
 * m_points1 to m_points4, so inside this class they hide the base class's 2D buffers. Code that
 * holds the object as NodeRenderItem still sees the 2D buffers.
 */
using Arction.WinForms.Charting;
using System.Windows.Forms;
using Arction.RenderingDefinitions;

namespace Arction.WinForms.Charting
{
    internal class NodeRenderItem3D : NodeRenderItem
    {
        internal Arction.WinForms.Charting.PointDouble3D m_position;

        internal string m_text4;

        internal Arction.RenderingEngine.DrawData m_drawData5;

        internal Arction.RenderingEngine.DrawData m_drawData6;

        internal Arction.RenderingDefinitions.RectangleRD m_bounds3;

        internal Arction.RenderingDefinitions.PointFloat3D[] m_points1;

        internal Arction.RenderingDefinitions.PointFloat3D[] m_points3;

        internal Arction.RenderingDefinitions.PointFloat3D[] m_points2;

        internal Arction.RenderingDefinitions.PointFloat3D[] m_points4;

        internal Arction.RenderingDefinitions.PointFloat3D[] m_points5;

        internal Arction.RenderingDefinitions.PointFloat3D[] m_points6;

        /// <summary>
        /// Only m_points3, m_points4 and m_points6 are allocated here, each with three points. The
        /// base constructor has already allocated the 2D buffers.
        /// </summary>
        public NodeRenderItem3D()
        {
            m_text4 = "";
            m_drawData5 = null;
            m_drawData6 = null;
            m_bounds3 = default(Arction.RenderingDefinitions.RectangleRD);
            m_points3 = new Arction.RenderingDefinitions.PointFloat3D[3];
            m_points4 = new Arction.RenderingDefinitions.PointFloat3D[3];
            m_points6 = new Arction.RenderingDefinitions.PointFloat3D[3];
        }

        /// <summary>
        /// Releases this class's two draw data objects first, then lets the base release its four.
        /// The references are nulled even when disposing is false.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (m_drawData5 != null)
                {
                    m_drawData5.Dispose();
                }
                if (m_drawData6 != null)
                {
                    m_drawData6.Dispose();
                }
            }
            m_drawData5 = null;
            m_drawData6 = null;
            base.Dispose(disposing);
        }
    }
}
