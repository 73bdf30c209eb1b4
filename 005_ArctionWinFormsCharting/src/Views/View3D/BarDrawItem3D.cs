using System.ComponentModel;

using Arction.RenderingEngine;
using SharpDX;

namespace Arction.WinForms.Charting.Views.View3D
{
    /// <summary>
    /// 3D Bar draw item data.
    /// </summary>
    [Description("3D Bar draw item data.")]
    internal class BarDrawItem3D
    {
        #region fields
        /// <summary>
        /// Text of the item.
        /// </summary>
        internal string m_strText;

        /// <summary>
        /// Title of the bar.
        /// </summary>
        internal Titles.SeriesTitle3DBar m_title;

        /// <summary>
        /// Draw data for rendering.
        /// </summary>
        internal DrawData m_drawData;

        /// <summary>
        /// Bounding box of the item.
        /// </summary>
        internal BoundingBox m_boundingBox;

        /// <summary>
        /// Is the item transparent.
        /// </summary>
        internal bool m_bTransparent;

        /// <summary>
        /// Owner series.
        /// </summary>
        internal Series3D.BarSeries3D m_series;

        /// <summary>
        /// World matrix.
        /// </summary>
        internal Matrix m_worldMatrix = Matrix.Identity;

        /// <summary>
        /// World matrix of the title.
        /// </summary>
        internal Matrix m_worldMatrixTitle = Matrix.Identity;

        /// <summary>
        /// Squared distance to camera.
        /// </summary>
        internal double m_dDistanceToCamera = double.MaxValue;

        /// <summary>
        /// Value index in series.
        /// </summary>
        internal int m_iValueIndex = -1;

        /// <summary>
        /// Item type.
        /// </summary>
        internal BarDrawItemType3D m_itemType = BarDrawItemType3D.Bar;

        /// <summary>
        /// Corner points must be recalculated.
        /// </summary>
        internal bool m_bCornersDirty = true;

        /// <summary>
        /// Corner points of the bounding box.
        /// </summary>
        private Vector3[] m_corners = new Vector3[8];
        #endregion

        #region constructor

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="series">Owner series.</param>
        /// <param name="itemType">Item type.</param>
        [Description("Constructor.")]
        internal BarDrawItem3D(Series3D.BarSeries3D series, BarDrawItemType3D itemType)
        {
            m_series = series;
            m_itemType = itemType;
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="series">Owner series.</param>
        /// <param name="itemType">Item type.</param>
        /// <param name="valueIndex">Value index.</param>
        [Description("Constructor.")]
        internal BarDrawItem3D(Series3D.BarSeries3D series, BarDrawItemType3D itemType, int valueIndex)
        {
            m_series = series;
            m_itemType = itemType;
            m_iValueIndex = valueIndex;
        }
        #endregion

        #region internal methods

        /// <summary>
        /// Calculate distance to camera.
        /// </summary>
        /// <param name="cameraPosition">Camera position.</param>
        [Description("Calculate distance to camera.")]
        internal void CalculateDistanceToCamera(Vector3 cameraPosition)
        {
            // Reset so that the nearest corner below always replaces it.
            m_dDistanceToCamera = double.MaxValue;

            // The corners are cached. Whoever changes m_boundingBox must set m_bCornersDirty
            // again, or distances are measured from the old box.
            if (m_bCornersDirty)
            {
                Vector3 min = m_boundingBox.Minimum;
                Vector3 max = m_boundingBox.Maximum;

                m_corners[0] = new Vector3(max.X, max.Y, min.Z);
                m_corners[1] = new Vector3(max.X, min.Y, min.Z);
                m_corners[2] = new Vector3(min.X, min.Y, min.Z);
                m_corners[3] = new Vector3(min.X, max.Y, min.Z);
                m_corners[4] = new Vector3(max.X, max.Y, max.Z);
                m_corners[5] = new Vector3(max.X, min.Y, max.Z);
                m_corners[6] = new Vector3(min.X, min.Y, max.Z);
                m_corners[7] = new Vector3(min.X, max.Y, max.Z);
                m_bCornersDirty = false;
            }

            //Nearest corner defines the distance.
            foreach (Vector3 corner in m_corners)
            {
                // The squared distance skips the square root and still ranks items in the same
                // order; 3,4,0 away gives 25 rather than 5.
                double dDistance = Vector3.DistanceSquared(corner, cameraPosition);
                // Strict less-than means that when corners tie, the first one found is kept.
                if (dDistance < m_dDistanceToCamera)
                {
                    m_dDistanceToCamera = dDistance;
                }
            }
        }
        #endregion
    }
}
