/*
 * Holds the state that a 3D axis's rendering and mouse-interaction code share: cached label text
 * batches, the title, units, material and drag-nib children, world-space bounding boxes for ray
 * hit tests, and snapshots taken at mouse down. Hit testing fills the mouse-mark field from the
 * bounding boxes. A button press then stores the range snapshot, and later moves compute new
 * ranges from it. Fields marked NonSerialized come back at their type defaults after
 * deserialization, and OnDeserialized resets some of them.
 */
using System;
using System.Collections.Generic;
using Arction.WinForms.Charting;
using Arction.WinForms.Charting.Titles;
using Arction.WinForms.Charting.Views.View3D;
using Arction.WinForms.Charting.TypeConverters;
using Arction.RenderingDefinitions;
using Arction.RenderingEngine;
using SharpDX;
namespace Arction.WinForms.Charting.Axes
{
    public partial class Axis3DBase
    {
        /// <summary>
        /// Mouse action on the axis.
        /// </summary>
        internal enum AxisMouseAction : int
        {
            /// <summary>
            /// None 
            /// </summary>
            ACTION_NONE = 0,
            /// <summary>
            /// Scroll
            /// </summary>
            ACTION_SCROLL = 1,
            /// <summary>
            /// Drag min
            /// </summary>
            ACTION_DRAG_MIN = 2,
            /// <summary>
            /// Drag max
            /// </summary>
            ACTION_DRAG_MAX = 3
        }

        /// <summary>
        /// Part of the axis under the mouse.
        /// </summary>
        internal enum AxisMouseMark3D : int
        {
            /// <summary>
            /// MOUSEOVERMARK_3D means the axis body or its scroll area, and STARTMIN and ENDMAX
            /// mean the nibs at the minimum and maximum ends; IsRayOverAxis tests the two nibs
            /// before the body.
            /// </summary>
            MOUSEOVERMARK_UNDEFINED = 0,
            MOUSEOVERMARK_3D = 1,
            MOUSEOVERMARK_3D_STARTMIN = 2,
            MOUSEOVERMARK_3D_ENDMAX = 3
        }

        [NonSerialized]
        internal double[] m_aDivTexts;

        #region --- "Texts" ---

        [NonSerialized]
        internal BatchTextDrawItem m_minorTexts;

        [NonSerialized]
        internal BatchTextDrawItem m_majorTexts;

        [NonSerialized]
        internal List<BatchTextDrawItem> m_listTextsMajorCollected;

        [NonSerialized]
        internal List<BatchTextDrawItem> m_listTextsMinorCollected;

        [NonSerialized]
        internal bool m_bLabelCacheValid;

        [NonSerialized]
        internal double m_dLabelCacheValue;

        #endregion

        internal const float d_fLabelTicksGapDefault3D = 0.5f;

        #region --- "Nibs" ---
        internal AxisAlignment3D m_alignment;



        #endregion
        #region --- Axes private properties ---
        #region --- "Axis 3D" ---

        internal AxisTitle3D m_title;
        internal AxisTitle3D m_units;

        #endregion

        internal bool m_bReversed;

        #endregion
        #region --- "Material" ---
        internal Material3D m_material;

        #endregion

        #region --- "Drag nibs" ---
        internal AxisDragNib3D m_axisDragNib;

        /// <summary>
        /// When set, dragging a nib rounds the new end to the major division magnitude on a linear
        /// scale, or to the closest power of the log base on a log scale.
        /// </summary>
        internal bool m_bMouseDragSnapToDiv;
       

        /// <summary>
        /// Last ray passed to Process3D or IsRayOverAxis; IsPositionOver hit-tests against this ray
        /// rather than against its x and y arguments.
        /// </summary>
        [NonSerialized]
        private Ray m_ray;
        /// <summary>
        /// While this box has zero size, IsRayOverAxis reports no hit at all.
        /// </summary>
        [NonSerialized]
        internal BoundingBox m_thisWorldBoundingBox;
      

        [NonSerialized]
        internal BoundingBox m_axisDragNibMinWorldBoundingBox;

        [NonSerialized]
        internal BoundingBox m_axisDragNibMaxWorldBoundingBox;

        [NonSerialized]
       internal BoundingBox m_axisDragNibScrollWorldBoundingBox;


        #endregion

        #region --- "Draw style properties" ---
        /// <summary>
        /// Mouse position, range and draw span at the button press that started a drag or scroll;
        /// moves are computed against these, so the result does not drift as the live range
        /// changes.
        /// </summary>
        [NonSerialized]
        private int m_iMouseDownCoordX = 0;
        [NonSerialized]
        private int m_iMouseDownCoordY = 0;
        [NonSerialized]
        private double m_dMouseDownAxisIntervalSavedMin = 0;
        [NonSerialized]
        private double m_dMouseDownAxisIntervalSavedMax = 0;
        [NonSerialized]
        private double m_dMouseDownAxisDrawStartSaved = 0;
        [NonSerialized]
        private double m_dMouseDownAxisDrawEndSaved = 0;


        #endregion

        #region --- calculateVisibleMarkPart ---

        /// <summary>
        /// Plane that mouse rays are intersected with to turn cursor movement into movement along
        /// the axis; OnDeserialized resets it to its default.
        /// </summary>
        [NonSerialized]
        internal Plane m_UIPlane;

        [NonSerialized]
        internal float m_lastMouseIntersectionWithBoundingBoxDistance;

        [NonSerialized]
        internal AxisMouseMark3D m_meMouseSelectionMark;

        [NonSerialized]
        internal AxisMouseAction m_mouseAction;
        #endregion

        [NonSerialized]
        internal bool m_dataChanged = true;

        /// <summary>
        /// Set from the constructor argument, but OnDeserialized always sets it back to true.
        /// </summary>
        [NonSerialized]
        internal bool m_bXor2D = true;

        // Primary axis
        internal bool m_bAllowMouseScaling = true;
        internal bool m_bAllowMouseScrolling = true;
    }
}
