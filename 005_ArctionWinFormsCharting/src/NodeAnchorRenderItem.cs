/*
 * Adds a 3D position to the shared node render item. Disposal is passed straight to the base
 * class, which releases the draw data.
 */
using Arction.WinForms.Charting;
using System.Windows.Forms;
using Arction.RenderingDefinitions;

namespace Arction.WinForms.Charting
{
    internal class NodeAnchorRenderItem : NodeRenderItem
    {
        internal Arction.WinForms.Charting.PointDouble3D m_position;

        public NodeAnchorRenderItem()
        {
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }
    }
}
