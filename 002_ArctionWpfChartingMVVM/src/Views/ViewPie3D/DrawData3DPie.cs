/*
 * Holds the per-slice rendering state for a 3D pie: the slice it belongs to, its draw data, its
 * position and half-size vectors, and a squared distance to the camera. CalculateDistanceToCamera
 * refreshes that distance from dataPosition, so dataPosition must be set first. Dispose releases
 * the draw data and leaves the slice reference alone.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Security.Permissions;
using System.Windows;
using System.Windows.Controls;

using SharpDX;
using Arction.DirectX;
using Arction.RenderingEngine;
using Arction.RenderingEngine.RenderingEngineBase;
using Arction.RenderingDefinitions;
using Arction.Wpf.ChartingMVVM.Annotations;
using Arction.Wpf.ChartingMVVM.Views.Texts;
using Arction.Wpf.ChartingMVVM.Views.View3D;
using Arction.Wpf.ChartingMVVM.TypeConverters;

namespace Arction.Wpf.ChartingMVVM.Views.ViewPie3D
{
    /// <summary>
    /// 3D draw data structure.
    /// </summary>
    [Description("3D pie draw data.")]
    internal class DrawData3DPie
    {
        /// <summary>
        /// Rendering resource owned by this object. Dispose is where it is released.
        /// </summary>
        [NonSerialized]
        internal DrawData m_drawData;

        /// <summary>
        /// Position of the slice data. CalculateDistanceToCamera measures from here, so it must
        /// hold the current position before that call.
        /// </summary>
        [NonSerialized]
        internal Vector3 dataPosition = new Vector3();
        [NonSerialized]
        internal Vector3 dataMinSizeHalfXYZ = new Vector3();
        [NonSerialized]
        internal Vector3 dataMinSizeHalfXYZAndPadding = new Vector3();

        /// <summary>
        /// The pie slice this draw data belongs to, as passed to the constructor. Despite the name,
        /// it holds a PieSlice.
        /// </summary>
        internal PieSlice m_series;

        ///--------------------------------------------------------------------------------------------------
        /// <summary>
        /// Distance to camera.
        /// </summary>
        ///--------------------------------------------------------------------------------------------------
        internal double m_distanceToCamera = Double.MaxValue;


        ///--------------------------------------------------------------------------------------------------
        /// <summary>
        /// Constructor.
        /// </summary>
        ///--------------------------------------------------------------------------------------------------
        [Description("Constructor.")]
        internal DrawData3DPie(PieSlice series)
        {
            // Keeps the slice reference. No draw data or position is set up here, so those stay at
            // their defaults until other code fills them.
            this.m_series = series;
        }

        internal void Dispose()
        {
            // Releases m_drawData through the shared DrawData helper, which takes the field by
            // reference.
            DrawData.DisposeAndNull(ref m_drawData);
        }

        ///--------------------------------------------------------------------------------------------------
        /// <summary>
        /// Calculate distance to camera.
        /// </summary>
        ///--------------------------------------------------------------------------------------------------
        [Description("Calculate distance to camera.")]
        internal void CalculateDistanceToCamera(Vector3 cameraPos)
        {
            // Stores the squared distance, which ranks objects the same way as the true distance
            // without a square root. For example, dataPosition (0,0,0) and camera (3,4,0) give 25,
            // not 5.
            m_distanceToCamera = Vector3.DistanceSquared(dataPosition, cameraPos);

            double distSquared = Vector3.DistanceSquared(dataPosition, cameraPos);
            if (distSquared < m_distanceToCamera)
                m_distanceToCamera = distSquared;
        }
    }
}
