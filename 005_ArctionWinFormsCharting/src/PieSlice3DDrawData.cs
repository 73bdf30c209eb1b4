/*
 * Holds the rendering-engine draw data for one 3D pie slice mesh and three reference points that
 * the mesh builder returns with it. It also reduces a camera position to one squared distance, the
 * nearer of two of those points. PieSlice.CreateBox fills m_pDrawData and the vectors through out
 * parameters, so CalcCamToCenterDiff gives meaningful results only after that build.
 */
using System.ComponentModel;

using Arction.WinForms.Charting.SeriesBase;
using Arction.WinForms.Charting.Views.ViewPie3D;
using Arction.WinForms.Charting.Views.View3D;

using SharpDX;
using Arction.RenderingEngine;

namespace Arction.WinForms.Charting
{
    /// <summary>3D pie draw data.</summary>
    [Description("3D pie draw data.")]
    class PieSlice3DDrawData
    {
        #region --- variables ---

        internal Arction.WinForms.Charting.Views.ViewPie3D.PieSlice m_series;
        /// <summary>
        /// Until CalcCamToCenterDiff runs, the distance reads as double.MaxValue, which is larger
        /// than any distance it can compute.
        /// </summary>
        internal double m_dCamToCenterOfMassDistSquared = double.MaxValue;

        internal Arction.RenderingEngine.DrawData m_pDrawData;
        internal Vector3 m_vForCenterSlicePart;
        internal Vector3 m_vForCenterSliceCenter;
        internal Vector3 m_vForMouseOverSlice;

        #endregion

        #region --- Constructor ---

        /// <summary>Constructor.</summary>
        [Description("Constructor.")]
        internal PieSlice3DDrawData(Views.ViewPie3D.PieSlice series)
        {
            m_series = series;
        }

        internal void Dispose()
        {
            // DisposeAndNull releases the draw data and clears the field, so a later CreateBox can
            // rebuild it.
            DrawData.DisposeAndNull(ref m_pDrawData);
        }
        #endregion

        /// <summary>Calculate distance to camera.</summary>
        [Description("Calculate distance to camera.")]
        internal void CalcCamToCenterDiff(Vector3 camPos)
        {
            // Keeps the smaller of the two squared distances. For example, 9 for the slice part
            // and 4 for the slice center leaves 4. Squared values avoid a square root and keep the
            // same ordering.
            m_dCamToCenterOfMassDistSquared = Vector3.DistanceSquared(m_vForCenterSlicePart, camPos);

            double dist = Vector3.DistanceSquared(m_vForCenterSliceCenter, camPos);
            if (dist < m_dCamToCenterOfMassDistSquared)
                m_dCamToCenterOfMassDistSquared = dist;
        }
    }
}
