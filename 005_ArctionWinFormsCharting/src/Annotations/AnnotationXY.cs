/*
 * Places an annotation on an XY chart view, tied by reference and by index to one X axis and one Y
 * axis, and keeps its location, target and box bounds as axis-value objects owned by the
 * annotation. Render code asks oxbne for the box center, oxbnd for the target pointer and oxbng or
 * oxbnh for the size; each branches on Sizing and the coordinate system in use. GetXAxisCoord,
 * RenderInSegment and GetScaleBreakCoord map X values across the axis segments and scale breaks.
 * The mouse handlers write dragged screen positions back into axis values and raise ResizedByUser,
 * LocationAxisValuesChangedByUser and TargetChangedByUser, whose CancelRendering value is passed
 * back to the caller. ylogk passes this annotation to the three value objects and resolves the
 * axes again when they are null or have been removed from the view.
 */
namespace Arction.WinForms.Charting.Annotations
{
    using System;
    using System.ComponentModel;
    using System.Diagnostics;

    using Arction.RenderingDefinitions;
    using Arction.WinForms.Charting.Axes;
    using Arction.WinForms.Charting.TypeConverters;
    using Arction.WinForms.Charting.Views.ViewXY;

    using SharpDX;

    /// <summary>
    /// Annotation for ViewXY.
    /// </summary>
    [Serializable()]
    [TypeConverter(typeof(GeneralTypeConverter))]
    [Description("Annotation for ViewXY.")]
    public class AnnotationXY : AnnotationBase
    {
        /// <summary>
        /// The delegate to use for handlers that receive the AnnotationResizedByUser event.
        /// </summary>
        /// <param name="sender">
        /// The source of the event.
        /// </param>
        /// <param name="e">
        /// Event arguments.
        /// </param>
        [Description("The delegate to use for handlers that receive the AnnotationResizedByUser event.")]
        public delegate void ResizedByUserEventHandler(object sender, AnnotationResizedByUserXYEventArgs e);

        /// <summary>
        /// The delegate to use for handlers that receive the LocationAxisValuesChangedByUser event.
        /// </summary>
        /// <param name="sender">
        /// The source of the event.
        /// </param>
        /// <param name="e">
        /// Result arguments.
        /// </param>
        [Description("The delegate to use for handlers that receive the LocationAxisValuesChangedByUser event.")]
        public delegate void LocationAxisValuesChangedByUserEventHandler(object sender, LocationAxisValuesChangedByUserXYEventArgs e);

        /// <summary>
        /// The delegate to use for handlers that receive the TargetChangedByUser event.
        /// </summary>
        /// <param name="sender">
        /// The source of the event.
        /// </param>
        /// <param name="e">
        /// Result arguments.
        /// </param>
        [Description("The delegate to use for handlers that receive the TargetChangedByUser event.")]
        public delegate void TargetChangedByUserEventHandler(object sender, TargetChangedByUserXYEventArgs e);

        /// <summary>
        /// Annotation has been resized by user.
        /// <br></br>
        /// <br></br>
        /// New annotation size is in event arguments.
        /// </summary>
        [field: NonSerialized]
        [Description("Annotation has been resized by user.")]
        public event ResizedByUserEventHandler ResizedByUser;

        /// <summary>
        /// Location screen coordinates have changed.
        /// </summary>
        [field: NonSerialized]
        [Description("Location screen coordinates have changed.")]
        public event LocationAxisValuesChangedByUserEventHandler LocationAxisValuesChangedByUser;

        /// <summary>
        /// Target has changed.
        /// </summary>
        [field: NonSerialized]
        [Description("Target has changed.")]
        public event TargetChangedByUserEventHandler TargetChangedByUser;

        /// <summary>
        /// Location axis values before polyline location was changed.
        /// </summary>
        [NonSerialized]
        internal PointDouble2D m_pnValueLocationBeforeDrag;

        /// <summary>
        /// Target axis values before polyline location was changed.
        /// </summary>
        [NonSerialized]
        internal PointDouble2D m_pnValueTargetBeforeDrag;

        /// <summary>
        /// True if annotation was rendered last time.
        /// </summary>
        [NonSerialized]
        internal bool m_bRenderedLast;

        /// <summary>
        /// X-value in screen coordinates of left boundary for an annotation.
        /// </summary>
        [NonSerialized]
        internal float m_fLeft;

        /// <summary>
        /// X-value in screen coordinates of right boundary for an annotation.
        /// </summary>
        [NonSerialized]
        internal float m_fRight;

        /// <summary>
        /// Cached X-axis segment.
        /// </summary>
        [NonSerialized]
        internal eexgc segmentXLast1;

        /// <summary>
        /// Cached X-axis segment.
        /// </summary>
        [NonSerialized]
        internal eexgc segmentXLast2;

        /// <summary>
        /// The Y-axis index to which this series is assigned.
        /// </summary>
        internal int m_iAssignYAxisIndex;

        /// <summary>
        /// The X-axis index to which this series is assigned.
        /// </summary>
        internal int m_iAssignXAxisIndex;

        /// <summary>
        /// Location as axis values.
        /// </summary>
        internal PointDoubleXY m_locationAxisValues;

        /// <summary>
        /// Boundaries of annotation in axis values.
        /// <br></br>
        /// Applicable only when <see cref="Sizing"/> is set to <see cref="AnnotationXYSizing.AxisValuesBoundaries"/>.
        /// </summary>
        internal BoundsDoubleXY m_boundsAxisValues;

        /// <summary>
        /// Target as axis values.
        /// </summary>
        internal PointDoubleXY m_pnTargetAxisValues;

        /// <summary>
        /// Annotation sizing type.
        /// </summary>
        internal AnnotationXYSizing m_sizing = AnnotationXYSizing.Automatic;

        /// <summary>
        /// If set, limit annotation inside graph area.
        /// </summary>
        internal bool m_bLimitInsideGraphMargins = true;

        /// <summary>
        /// True if ClipWhenSweeping is enabled.
        /// </summary>
        internal bool m_bClipWhenXAxisSweeping = true;

        /// <summary>
        /// Behind.
        /// </summary>
        internal bool m_bBehind = false;

        /// <summary>
        /// Render behind x-axes.
        /// </summary>
        internal bool m_bRenderBehindAxes = true;

        /// <summary>
        /// Keep annotation always visible, inside graph area.
        /// </summary>
        internal bool m_bKeepVisible = false;

        /// <summary>
        /// Clip if annotation is clipped at X-axis break.
        /// </summary>
        internal bool m_bClipOnScaleBreak = false;

        /// <summary>
        /// Initializes a new instance of the <see cref="AnnotationXY"/> class.
        /// </summary>
        /// <param name="owner">
        /// The ViewXY.
        /// </param>
        /// <param name="axisX">
        /// The X-axis.
        /// </param>
        /// <param name="axisY">
        /// The Y-axis.
        /// </param>
        public AnnotationXY(ViewXY owner, AxisX axisX, AxisY axisY)
            : base(owner)
        {
            // The axis reference is stored even when owner is null. The stored index is looked up
            // only when an owner exists, so without one it keeps its default of 0.
            m_axisY = axisY;
            if (owner != null)
            {
                // IndexOf returns -1 when axisY is not in the owner's Y-axis list, so the stored
                // index can be -1 and later resolves to no axis.
                m_iAssignYAxisIndex = owner.m_listYAxes.IndexOf(axisY);
            }

            m_axisX = axisX;

            if (owner != null)
            {
                // The X index is resolved the same way as the Y index: -1 if axisX is not in the
                // owner's list, and left at 0 when there is no owner.
                m_iAssignXAxisIndex = owner.m_listXAxes.IndexOf(axisX);
            }

            // Both constructors end here, so the location, bounds and target objects exist before
            // any property can be read. Dispose and the setters rely on these fields normally
            // being non-null.
            InitializeDefaults();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AnnotationXY"/> class.
        /// </summary>
        public AnnotationXY()
            : base()
        {
            // This constructor leaves both axes unset and both indices at 0. ylogk later resolves
            // the axes from those stored indices once graphics are available.
            InitializeDefaults();
        }

        /// <summary>
        /// Index of Y-axis assigned to this series.
        /// </summary>
        [Description("Index of Y-axis assigned to this series.")]
        [DefaultValue(0)]
        public int AssignYAxisIndex
        {
            get
            {
                // When the xcxeb check on m_graphics passes and an axis is assigned, the getter
                // reports the axis's live position in the view's Y-axis list. Reordering the axes
                // therefore changes the value read back. Otherwise the getter returns the last
                // stored index.
                if (ExtensionsClass.xcxeb(m_graphics, false) && m_axisY != null)
                {
                    return m_graphics.m_viewXY.m_listYAxes.IndexOf(m_axisY);
                }

                return m_iAssignYAxisIndex;
            }

            set
            {
                // The update notification is raised only when the resolved axis reference changes.
                // Assigning an index that resolves to the same axis still stores the index but
                // raises nothing.
                if (SetAssignYAxisIndex(value))
                {
                    this.OnPropertyUpdated(this, this, 0, string.Empty);
                }
            }
        }

        /// <summary>
        /// Index of X-axis assigned to this series.
        /// </summary>
        [Description("Index of X-axis assigned to this series.")]
        [DefaultValue(0)]
        public int AssignXAxisIndex
        {
            get
            {
                if (ExtensionsClass.xcxeb(m_graphics, false) && m_axisX != null)
                {
                    return m_graphics.m_viewXY.m_listXAxes.IndexOf(m_axisX);
                }

                return m_iAssignXAxisIndex;
            }

            set
            {
                // SetAssignXAxisIndex returns false whenever the graphics check fails. In that
                // case the index is stored but no update is raised.
                if (SetAssignXAxisIndex(value))
                {
                    this.OnPropertyUpdated(this, this, 0, string.Empty);
                }
            }
        }

        /// <summary>
        /// Location as axis values.
        /// </summary>
        [Description("Location as axis values.")]
        public PointDoubleXY LocationAxisValues
        {
            get
            {
                return m_locationAxisValues;
            }

            set
            {
                // Assigning null installs a fresh default location at (5, 5) rather than storing
                // null. The update is raised on every assignment, including when the same instance
                // is assigned again.
                SetLocationAxisValues(value);
                this.OnPropertyUpdated(this, this, 0, string.Empty);
            }
        }

        /// <summary>
        /// Main box boundaries in axis values.
        /// </summary>
        [Description("Main box boundaries in axis values.")]
        public BoundsDoubleXY AxisValuesBoundaries
        {
            get
            {
                return m_boundsAxisValues;
            }

            set
            {
                // Assigning null installs the default box built from 0, 10, 0, 10. The previous
                // object is disposed only when it is a different instance.
                SetBoundsAxisValues(value);
                this.OnPropertyUpdated(this, this, 0, string.Empty);
            }
        }

        /// <summary>
        /// Target as axis values.
        /// </summary>
        [Description("Target as axis values.")]
        public PointDoubleXY TargetAxisValues
        {
            get
            {
                return m_pnTargetAxisValues;
            }

            set
            {
                // Assigning null installs the default target at (6, 0) in axis values.
                SetTargetAxisValues(value);
                this.OnPropertyUpdated(this, this, 0, string.Empty);
            }
        }

        /// <summary>
        /// Annotation sizing type.
        /// </summary>
        [Description("Annotation sizing type.")]
        [DefaultValue(AnnotationXYSizing.Automatic)]
        public AnnotationXYSizing Sizing
        {
            get
            {
                return m_sizing;
            }

            set
            {
                // The new sizing is stored before the side effects below, so any listener of the
                // following update sees the new mode.
                m_sizing = value;
                // Boundaries sizing builds the box from four axis values that have no rotation
                // term, so the angle is reset to 0 and mouse rotation is turned off. A warning is
                // reported through khrnr when the graphics check passes.
                if (m_sizing == AnnotationXYSizing.AxisValuesBoundaries)
                {
                    m_dAngle = 0;
                    m_bAllowRotateByMouse = false;
                    if (ExtensionsClass.xcxeb(m_graphics, false))
                    {
                        m_graphics.khrnr(MessageSeverity.Warning, MessageType.InvalidPropertySetting, this, eexkz.snhnm(16840), string.Empty, false, null);
                    }
                }

                // The update is raised on every assignment, even when the value is unchanged.
                this.OnPropertyUpdated(this, this, 0, string.Empty);
            }
        }

        /// <summary>
        /// If set, limits the annotation in graph area.
        /// </summary>
        [Description("If set, limits the annotation in graph area.")]
        [DefaultValue(true)]
        public bool ClipInsideGraph
        {
            get
            {
                return m_bLimitInsideGraphMargins;
            }

            set
            {
                // This flag is read by IsVisibleInGraph to pick the clip rectangle and by
                // DetectPositionOverSweepPageIndex to decide whether a position outside the sweep
                // pages counts as page 0.
                m_bLimitInsideGraphMargins = value;
                this.OnPropertyUpdated(this, this, 0, string.Empty);
            }
        }

        /// <summary>
        /// The annotation doesn't show up in the sweeping gap area when enabled.
        /// </summary>
        [Description("The annotation doesn’t show up in the sweeping gap area when enabled. Applies only when X-axis ScrollMode is Sweeping.")]
        [DefaultValue(true)]
        public bool ClipWhenSweeping
        {
            get
            {
                return m_bClipWhenXAxisSweeping;
            }

            set
            {
                // IsVisibleInGraph reads this only when ClipInsideGraph is false. It then keeps
                // the horizontal clip limits for clip types 2 and above.
                m_bClipWhenXAxisSweeping = value;
                this.OnPropertyUpdated(this, this, 0, string.Empty);
            }
        }

        /// <summary>
        /// Annotation is drawn behind series or marker if enabled.
        /// </summary>
        [Description("Annotation is drawn behind series or marker if enabled.")]
        [DefaultValue(false)]
        public bool Behind
        {
            get
            {
                return m_bBehind;
            }

            set
            {
                // The flag is stored and announced here; nothing else in this class reads it.
                m_bBehind = value;
                this.OnPropertyUpdated(this, this, 0, string.Empty);
            }
        }

        /// <summary>
        /// Keep annotation always visible, inside graph area.
        /// </summary>
        [Description("Keep annotation always visible, inside graph area.")]
        [DefaultValue(false)]
        public bool KeepVisible
        {
            get
            {
                return m_bKeepVisible;
            }

            set
            {
                // When set, oxbne moves the computed center so that the rotated box stays inside
                // the view margins.
                m_bKeepVisible = value;
                this.OnPropertyUpdated(this, this, 0, string.Empty);
            }
        }

        /// <summary>
        /// Clip if annotation is clipped at X-axis break.
        /// </summary>
        [Description("Clip if annotation is clipped at X-axis break.")]
        [DefaultValue(false)]
        public bool ClipOnScaleBreak
        {
            get
            {
                return m_bClipOnScaleBreak;
            }

            set
            {
                // The flag is stored and announced here; nothing else in this class reads it.
                m_bClipOnScaleBreak = value;
                this.OnPropertyUpdated(this, this, 0, string.Empty);
            }
        }

        /// <summary>
        /// Render annotation behind X-axes.
        /// </summary>
        [Description("Render annotation behind X-axes.")]
        [DefaultValue(true)]
        public bool RenderBehindAxes
        {
            get
            {
                return m_bRenderBehindAxes;
            }

            set
            {
                m_bRenderBehindAxes = value;
                // Unlike the other flag setters, this one marks both entries of m_abUpdateNeeded
                // before notifying.
                m_abUpdateNeeded[0] = true;
                m_abUpdateNeeded[1] = true;
                this.OnPropertyUpdated(this, this, 0, string.Empty);
            }
        }

        /// <summary>
        /// Free managed resources.
        /// </summary>
        /// <param name="disposing">
        /// The disposing.
        /// </param>
        protected override void Dispose(bool disposing)
        {
            // The owned value objects are disposed only on explicit disposal. The references are
            // cleared on both paths so the objects are no longer reachable from this annotation.
            if (disposing)
            {
                if (m_boundsAxisValues != null)
                {
                    m_boundsAxisValues.Dispose();
                }

                if (m_locationAxisValues != null)
                {
                    m_locationAxisValues.Dispose();
                }

                if (m_pnTargetAxisValues != null)
                {
                    m_pnTargetAxisValues.Dispose();
                }
            }

            // After disposal the getters return null until a setter installs a new object; the
            // setters turn a null value into a fresh default.
            m_boundsAxisValues = null;
            m_locationAxisValues = null;
            m_pnTargetAxisValues = null;
            base.Dispose(disposing);
        }

        /// <summary>
        /// Initializes annotation.
        /// </summary>
        private void InitializeDefaults()
        {
            // Each Create method overwrites its field without disposing what was there. This is
            // called only from the constructors, before the fields have been set.
            CreateLocationAxisValues();
            CreateBoundsAxisValues();
            CreateTargetAxisValues();
        }

        /// <summary>
        /// Creates X and Y location in axis values default arguments.
        /// </summary>
        private void CreateLocationAxisValues()
        {
            // The default location is (5, 5) in axis values, with this annotation as its parent.
            this.m_locationAxisValues = new PointDoubleXY(this, 5, 5);
        }

        /// <summary>
        /// Creates boundaries in axis values default arguments.
        /// </summary>
        private void CreateBoundsAxisValues()
        {
            // The default box passes 0, 10, 0, 10 to BoundsDoubleXY, with this annotation as its
            // parent.
            this.m_boundsAxisValues = new BoundsDoubleXY(this, 0, 10, 0, 10);
        }

        /// <summary>
        /// Creates target in axis values default arguments.
        /// </summary>
        private void CreateTargetAxisValues()
        {
            // The default target is (6, 0) in axis values.
            this.m_pnTargetAxisValues = new PointDoubleXY(this, 6, 0);
        }

        /// <summary>
        /// Assign Y-axis.
        /// </summary>
        /// <param name="assignYAxisIndex">
        /// Index of Y-axis to which this series is assigned.
        /// </param>
        /// <returns>
        /// True if Y axis was changed.
        /// </returns>
        internal bool SetAssignYAxisIndex(int assignYAxisIndex)
        {
            // The index can be resolved against the view's Y-axis list only when the graphics
            // check passes.
            if (ExtensionsClass.xcxeb(m_graphics, false))
            {
                // Remember what we are set to.
                AxisY axisYPrev = m_axisY;
                // A null Y-axis list is treated as a count of 0, so every index then resolves to
                // no axis.
                int count = m_graphics.m_viewXY.m_listYAxes != null ? m_graphics.m_viewXY.m_listYAxes.Count : 0;

                // For example, with three Y axes, index 2 selects the third axis, while 3 or -1
                // gives a null axis. In every case the raw index is still stored.
                if (assignYAxisIndex >= 0 && assignYAxisIndex < count)
                {
                    m_axisY = m_graphics.m_viewXY.m_listYAxes[assignYAxisIndex];
                }
                else
                {
                    m_axisY = null;
                }

                m_iAssignYAxisIndex = assignYAxisIndex;

                // This compares references, so a change from an axis to null also returns true.
                return m_axisY != axisYPrev;
            }

            // Without graphics the axis is cleared and the index is kept for later resolution in
            // ylogk. The method returns false even if an axis was assigned before.
            m_axisY = null;
            m_iAssignYAxisIndex = assignYAxisIndex;

            return false;
        }

        /// <summary>
        /// Assign X-axis.
        /// </summary>
        /// <param name="assignXAxisIndex">
        /// Index of X-axis to which this series is assigned.
        /// </param>
        /// <returns>
        /// True if X axis was changed.
        /// </returns>
        internal bool SetAssignXAxisIndex(int assignXAxisIndex)
        {
            if (ExtensionsClass.xcxeb(m_graphics, false))
            {
                // Remember what we are set to.
                AxisX axisXPrev = m_axisX;
                // -1 explicitly detaches the X axis; an out-of-range index ends with the same null
                // result.
                if (assignXAxisIndex == -1)
                {
                    m_axisX = null;
                }
                else if (assignXAxisIndex >= 0 && assignXAxisIndex < (m_graphics.m_viewXY.m_listXAxes != null ? m_graphics.m_viewXY.m_listXAxes.Count : 0))
                {
                    m_axisX = m_graphics.m_viewXY.m_listXAxes[assignXAxisIndex];
                }
                else
                {
                    m_axisX = null;
                }

                m_iAssignXAxisIndex = assignXAxisIndex;

                // True is returned only when the resolved reference differs from the previous one.
                if (m_axisX != axisXPrev)
                {
                    return true;
                }
            }

            // When the graphics check fails, this path leaves m_axisX as it was and stores only
            // the index, unlike SetAssignYAxisIndex, which clears its axis.
            m_iAssignXAxisIndex = assignXAxisIndex;

            return false;
        }

        /// <summary>
        /// Set location coordinates in axis values as <see cref="PointDoubleXY"/>.
        /// </summary>
        /// <param name="locationAxisValues">
        /// Location in axis values.
        /// </param>
        private void SetLocationAxisValues(PointDoubleXY locationAxisValues)
        {
            // References are compared, so assigning the current instance back does not dispose it.
            if (m_locationAxisValues != null && m_locationAxisValues != locationAxisValues)
            {
                m_locationAxisValues.Dispose();
            }

            m_locationAxisValues = locationAxisValues;
            if (m_locationAxisValues != null)
            {
                // The adopted object is given this annotation as its owner through ylogk.
                m_locationAxisValues.ylogk(this);
            }
            else
            {
                // A null value is never stored; a default location takes its place.
                CreateLocationAxisValues();
            }
        }

        /// <summary>
        /// Set boundaries in axis values as <see cref="BoundsDoubleXY"/>.
        /// </summary>
        /// <param name="boundsAxisValues">
        /// Boundaries in axis values.
        /// </param>
        private void SetBoundsAxisValues(BoundsDoubleXY boundsAxisValues)
        {
            // The same dispose-then-adopt rule as for location applies: a different old instance
            // is disposed first.
            if (m_boundsAxisValues != null && m_boundsAxisValues != boundsAxisValues)
            {
                m_boundsAxisValues.Dispose();
            }

            m_boundsAxisValues = boundsAxisValues;
            if (m_boundsAxisValues != null)
            {
                m_boundsAxisValues.ylogk(this);
            }
            else
            {
                // A null value is replaced by the default box.
                CreateBoundsAxisValues();
            }
        }

        /// <summary>
        /// Set target coordinates in axis values as <see cref="PointDoubleXY"/>.
        /// </summary>
        /// <param name="targetAxisValues">
        /// Target in axis values.
        /// </param>
        private void SetTargetAxisValues(PointDoubleXY targetAxisValues)
        {
            // A different old target object is disposed before the new one is adopted.
            if (m_pnTargetAxisValues != null && m_pnTargetAxisValues != targetAxisValues)
            {
                m_pnTargetAxisValues.Dispose();
            }

            m_pnTargetAxisValues = targetAxisValues;
            if (m_pnTargetAxisValues != null)
            {
                m_pnTargetAxisValues.ylogk(this);
            }
            else
            {
                // A null value is replaced by the default target.
                CreateTargetAxisValues();
            }
        }

        /// <summary>
        /// Annotation resizing.
        /// </summary>
        /// <param name="location">
        /// Last location of this annotation in screen coordinates.
        /// </param>
        /// <param name="pnAxisRenderPoints">
        /// Corner points of the annotation in screen coordinates.
        /// </param>
        /// <param name="size">
        /// Last size in screen coordinates.
        /// </param>
        /// <param name="locationMultiAxis">
        /// Last location plus axes offset coordinates.
        /// </param>
        /// <param name="locationMultiAxisNoOffsets">
        /// Last location in screen coordinates.
        /// </param>
        /// <param name="offsetTop">
        /// Offset from top.
        /// </param>
        /// <param name="offsetRight">
        /// Offset from right.
        /// </param>
        /// <param name="offsetBottom">
        /// Offset from bottom.
        /// </param>
        /// <param name="offsetLeft">
        /// Offset from left.
        /// </param>
        /// <param name="bResize">
        /// If this set it will resize annotation by event.
        /// </param>
        internal override void oxbnj(
            PointFloat location,
            PointFloat[] pnAxisRenderPoints,
            SizeFloat size,
            PointFloat locationMultiAxis,
            PointFloat locationMultiAxisNoOffsets,
            float offsetTop,
            float offsetRight,
            float offsetBottom,
            float offsetLeft,
            bool bResize = true)
        {
            // The XY annotation has no angle or radius range, so these four values are always sent
            // as 0 in the resize event.
            double angleValueMin = 0;
            double angleValueMax = 0;
            double radiusValueMin = 0;
            double radiusValueMax = 0;

            // The new size is the previous size grown by the drag offset on each side. For
            // example, a size of 100 by 40 with offsetLeft 5 and offsetRight 10 gives a width of
            // 115.
            float width = size.Width + offsetLeft + offsetRight;
            float height = size.Height + offsetTop + offsetBottom;
            // A negative width from dragging past the opposite edge falls back to 10. A width of
            // exactly 0 is kept.
            if (width < 0)
            {
                width = 10;
            }

            if (height < 0)
            {
                height = 10;
            }

            // With screen sizing, the new size is stored and the location is moved so the anchor
            // point follows the resize.
            if (m_sizing == AnnotationXYSizing.ScreenCoordinates)
            {
                m_sizeScreenCoords.m_dWidth = width;
                m_sizeScreenCoords.m_dHeight = height;
                Vector2 anchorOffsetFromWidthHeight;
                // The anchor fraction weights each edge's offset. With an anchor X of 0.5,
                // offsetRight 10 and offsetLeft 0, the offset is 0.5*10 - 0.5*0 = 5, so the anchor
                // moves 5 px right. With an anchor X of 0, it is 0 and the left-anchored box does
                // not move.
                anchorOffsetFromWidthHeight.X = (float)(m_pnAnchor.m_dX * offsetRight - ((1.0 - m_pnAnchor.m_dX) * offsetLeft));
                anchorOffsetFromWidthHeight.Y = (float)(m_pnAnchor.m_dY * offsetBottom - ((1.0 - m_pnAnchor.m_dY) * offsetTop));
                // The shift is rotated by the annotation angle, converted from degrees and
                // negated, so it follows the box's own rotated edges.
                Matrix mtxRotate = Matrix.RotationZ(-(float)(Math.PI * this.m_dAngle / 180.0));
                anchorOffsetFromWidthHeight = Vector2.TransformCoordinate(anchorOffsetFromWidthHeight, mtxRotate);
                if (m_locationCoordSystem == CoordinateSystem.ScreenCoordinates)
                {
                    // For a location in screen coordinates, the shift is added to the location
                    // without axis offsets.
                    m_pnLocationScreenCoords.m_dX = locationMultiAxisNoOffsets.X + anchorOffsetFromWidthHeight.X;
                    m_pnLocationScreenCoords.m_dY = locationMultiAxisNoOffsets.Y + anchorOffsetFromWidthHeight.Y;
                }
                else if (m_locationCoordSystem == CoordinateSystem.AxisValues)
                {
                    // For a location in axis values, the shifted screen point is converted back. X
                    // is rounded to an integer for mhwpu and Y goes through CoordToValue, and both
                    // results are written straight into m_locationAxisValues.
                    float xNew = location.X + anchorOffsetFromWidthHeight.X;
                    float yNew = location.Y + anchorOffsetFromWidthHeight.Y;
                    m_axisX.mhwpu(MathRoutines.RoundToInt(xNew), out this.m_locationAxisValues.m_dX, true);
                    this.m_axisY.CoordToValue(yNew, out this.m_locationAxisValues.m_dY, false);
                }
                else if (m_locationCoordSystem == CoordinateSystem.RelativeCoordinatesToTarget)
                {
                    // For a location relative to the target, the new offset is measured from the
                    // target screen point taken before axis offsets.
                    m_pnLocationRelativeOffset.m_dX = m_pnTargetScreenCoordBeforeAxisOffsets.X + anchorOffsetFromWidthHeight.X;
                    m_pnLocationRelativeOffset.m_dY = m_pnTargetScreenCoordBeforeAxisOffsets.Y + anchorOffsetFromWidthHeight.Y;
                }
            }
            else if (m_sizing == AnnotationXYSizing.AxisValuesBoundaries)
            {
                // Corner 0 gives the left X and the top Y, corner 1 the right X, and corner 3 the
                // bottom Y. Each edge is pushed outward by its drag offset.
                float left = pnAxisRenderPoints[0].X - offsetLeft;
                float right = pnAxisRenderPoints[1].X + offsetRight;
                float top = pnAxisRenderPoints[0].Y - offsetTop;
                float bottom = pnAxisRenderPoints[3].Y + offsetBottom;
                // On a reversed Y axis, corners 0 and 3 swap roles so that top still feeds YMax
                // and bottom feeds YMin.
                if (this.m_axisY.m_bReversed == true)
                {
                    top = pnAxisRenderPoints[3].Y + offsetBottom;
                    bottom = pnAxisRenderPoints[0].Y - offsetTop;
                }

                double valueMinimum;
                // Only edges that were actually dragged, with a non-zero offset, are converted,
                // and only when mhwpu reports success. Untouched edges keep their exact values
                // instead of being recomputed from pixels.
                if (offsetLeft != 0 && m_axisX.mhwpu((int)left, out valueMinimum, false))
                {
                    this.m_boundsAxisValues.m_dXMin = valueMinimum;
                }

                double valueMaximum;
                if (offsetRight != 0 && m_axisX.mhwpu((int)right, out valueMaximum, false))
                {
                    this.m_boundsAxisValues.m_dXMax = valueMaximum;
                }

                double valueMaximumY;
                // The top screen edge sets YMax and the bottom edge sets YMin, each only when its
                // offset is non-zero and egjfe succeeds.
                if (offsetTop != 0 && this.m_axisY.egjfe(top, out valueMaximumY))
                {
                    this.m_boundsAxisValues.m_dYMax = valueMaximumY;
                }

                double valueMinimumY;
                if (offsetBottom != 0 && this.m_axisY.egjfe(bottom, out valueMinimumY))
                {
                    this.m_boundsAxisValues.m_dYMin = valueMinimumY;
                }
            }

            // These flags go to OnPropertyUpdated. Bit 32768 is added below only when a handler
            // cancels rendering.
            uint eventFlags = 0;

            bool bCancel = false;

            // The event fires only when bResize is set and there are subscribers. NewSize includes
            // the drag offsets, while OldSize is the incoming size.
            if (bResize && this.ResizedByUser != null)
            {
                AnnotationResizedByUserXYEventArgs args = new AnnotationResizedByUserXYEventArgs();

                args.AngleValueMax = angleValueMax;
                args.AngleValueMin = angleValueMin;
                args.Annotation = this;
                args.CancelRendering = bCancel;
                args.NewSize = new Charting.SizeFloat(width, height);
                args.OldSize = ExtensionsClass.xcxbs(size);
                args.RadiusValueMax = radiusValueMax;
                args.RadiusValueMin = radiusValueMin;

                this.ResizedByUser(this, args);

                // A handler may set CancelRendering; its value is read back into bCancel.
                bCancel = args.CancelRendering;
            }

            if (bCancel)
            {
                eventFlags |= 32768u;
            }

            // The update is raised whether or not any handler ran.
            this.OnPropertyUpdated(this, this, eventFlags, string.Empty);
        }

        /// <summary>
        /// Get screen coordinates of the annotation target pointer.
        /// </summary>
        /// <param name="minimum">
        /// X minimum boundary in axis values.
        /// </param>
        /// <param name="maximum">
        /// X maximum boundary in axis values.
        /// </param>
        /// <param name="offsetAmountTotalX">
        /// Amount of axes offset in x-axis value.
        /// </param>
        /// <returns>
        /// Coordinates of the annotation target pointer in screen coordinates.
        /// </returns>
        internal override PointFloat oxbnd(double minimum, double maximum, int offsetAmountTotalX = 0)
        {
            // Returns the target pointer position. In axis-value mode the default (0, 0) is
            // returned when either axis or the X axis's current state is missing.
            PointFloat m_pnAnnotationTargetRenderCoord = default(PointFloat);
            if (m_targetCoordSystem == AnnotationTargetCoordinates.AxisValues)
            {
                if (this.m_axisX == null || this.m_axisY == null || this.m_axisX.m_stateCurrent == null)
                {
                    return m_pnAnnotationTargetRenderCoord;
                }

                // X goes through GetXAxisCoord, which handles segments and scale breaks and can
                // return NaN. Y comes from egjfl.
                m_pnAnnotationTargetRenderCoord.X = this.GetXAxisCoord(minimum, maximum, m_pnTargetAxisValues.m_dX, offsetAmountTotalX);
                m_pnAnnotationTargetRenderCoord.Y = this.m_axisY.egjfl(m_pnTargetAxisValues.m_dY);
            }
            else
            {
                // Every target mode other than axis values uses the stored screen coordinates,
                // cast to float.
                m_pnAnnotationTargetRenderCoord.X = (float)m_targetScreenCoord.m_dX;
                m_pnAnnotationTargetRenderCoord.Y = (float)m_targetScreenCoord.m_dY;
            }

            return m_pnAnnotationTargetRenderCoord;
        }

        /// <summary>
        /// Is automatic.
        /// </summary>
        /// <returns>
        /// The System.Boolean.
        /// </returns>
        internal override bool oxbnk()
        {
            // True only for Automatic sizing.
            return m_sizing == AnnotationXYSizing.Automatic;
        }

        /// <summary>
        /// Get screen coordinates of the annotation.
        /// </summary>
        /// <param name="minimum">
        /// X minimum boundary in axis values.
        /// </param>
        /// <param name="maximum">
        /// X maximum boundary in axis values.
        /// </param>
        /// <param name="offsetAmountTotalX">
        /// Amount of axes offset in x-axis value.
        /// </param>
        /// <returns>
        /// PointFloat.
        /// </returns>
        internal override PointFloat oxbne(double minimum, double maximum, int offsetAmountTotalX = 0)
        {
            // Returns the box center in screen coordinates and also sets m_bRenderedLast. The
            // result stays (0, 0) when the branch taken lacks the axes it needs.
            PointFloat result = new PointFloat(0f, 0f);
            // Clamping below compares against this point. In relative mode it is reset to the
            // target point, so the offset can be rebuilt after clamping.
            Charting.PointFloat resultBeforeLimiting = ExtensionsClass.xcxbo(result);
            // The flag is cleared first; each branch then decides whether the annotation counts as
            // rendered.
            this.m_bRenderedLast = false;
            // Boundaries sizing takes precedence over the location coordinate system: the center
            // comes from the box edges.
            if (m_sizing == AnnotationXYSizing.AxisValuesBoundaries)
            {
                if (this.m_axisX != null && this.m_axisY != null)
                {
                    // The mapping inputs default to the graphics values and both interval values
                    // start at m_dIntervalStart. The axis layout replaces all of them when
                    // present.
                    double axisXSmallChange = this.m_axisX.m_stateCurrent.m_dAxisXSmallChange;
                    double m_dInnerWidth = m_graphics.dsuza;
                    double m_dInnerX = m_graphics.dsvge;
                    double m_dInnerRight = m_graphics.dsuza - m_graphics.dsvgg;
                    double pdIntervalMinimum = m_axisX.m_dIntervalStart;
                    double pdIntervalMaximum = m_axisX.m_dIntervalStart;
                    if (this.m_axisX.m_layout != null)
                    {
                        m_dInnerWidth = this.m_axisX.m_layout.acfol.Width;
                        m_dInnerX = this.m_axisX.m_layout.acfol.Left;
                        m_dInnerRight = this.m_axisX.m_layout.acfol.Right;
                        pdIntervalMinimum = this.m_axisX.m_layout.acfoi;
                        pdIntervalMaximum = this.m_axisX.m_layout.acfoj;
                    }

                    // Both edges go through mhwps with the same range, interval and pixel extents,
                    // so they share one mapping.
                    float left = (float)this.m_axisX.mhwps(minimum, pdIntervalMinimum, pdIntervalMaximum, m_boundsAxisValues.m_dXMin, axisXSmallChange, m_dInnerWidth, m_dInnerX, m_dInnerRight);
                    float right = (float)this.m_axisX.mhwps(minimum, pdIntervalMinimum, pdIntervalMaximum, m_boundsAxisValues.m_dXMax, axisXSmallChange, m_dInnerWidth, m_dInnerX, m_dInnerRight);

                    float top = this.m_axisY.egjfl(this.m_boundsAxisValues.m_dYMax);
                    float bottom = this.m_axisY.egjfl(this.m_boundsAxisValues.m_dYMin);

                    // An edge updates m_fLeft or m_fRight only when its value lies inside
                    // [minimum, maximum]; the other edge keeps its previous pixel. For example,
                    // with range 0..100 and bounds 90..120, m_fLeft updates, m_fRight stays, and
                    // the annotation counts as rendered.
                    if (minimum <= m_boundsAxisValues.m_dXMin && m_boundsAxisValues.m_dXMin <= maximum)
                    {
                        this.m_fLeft = left;
                        this.m_bRenderedLast = true;
                    }

                    if (minimum <= m_boundsAxisValues.m_dXMax && m_boundsAxisValues.m_dXMax <= maximum)
                    {
                        this.m_fRight = right;
                        this.m_bRenderedLast = true;
                    }

                    // On a reversed Y axis, the pixels for YMin and YMax swap roles as top and
                    // bottom.
                    if (this.m_axisY.m_bReversed == true)
                    {
                        top = this.m_axisY.egjfl(this.m_boundsAxisValues.m_dYMin);
                        bottom = this.m_axisY.egjfl(this.m_boundsAxisValues.m_dYMax);
                    }

                    // The center is the midpoint of the edges; left 100 and right 300 give X 200.
                    result.X = (left + ((right - left) / 2.0f));
                    result.Y = (bottom + ((top - bottom) / 2.0f));
                }
            }
            else if (this.m_locationCoordSystem == CoordinateSystem.AxisValues)
            {
                // Axis-value location needs both axes and the X axis's current state; otherwise
                // the center stays (0, 0) and is not rendered.
                if (this.m_axisX != null && this.m_axisY != null && this.m_axisX.m_stateCurrent != null)
                {
                    result.X = this.GetXAxisCoord(minimum, maximum, m_locationAxisValues.m_dX, offsetAmountTotalX);
                    result.Y = this.m_axisY.egjfl(m_locationAxisValues.m_dY);

                    // Only the X value is checked against the range; Y does not affect the
                    // rendered flag.
                    this.m_bRenderedLast = (minimum <= m_locationAxisValues.m_dX && m_locationAxisValues.m_dX <= maximum);
                }
            }
            else if (this.m_locationCoordSystem == CoordinateSystem.ScreenCoordinates)
            {
                // A location in screen coordinates always counts as rendered.
                result.X = (float)this.m_pnLocationScreenCoords.m_dX;
                result.Y = (float)this.m_pnLocationScreenCoords.m_dY;
                this.m_bRenderedLast = true;
            }
            else if (this.m_locationCoordSystem == CoordinateSystem.RelativeCoordinatesToTarget)
            {
                // Relative location starts from the target pointer, records it as the point before
                // clamping, and then adds the stored offset.
                result = this.oxbnd(minimum, maximum, offsetAmountTotalX);
                resultBeforeLimiting = ExtensionsClass.xcxbo(result);
                result.X += (float)this.m_pnLocationRelativeOffset.m_dX;
                result.Y += (float)this.m_pnLocationRelativeOffset.m_dY;
                this.m_bRenderedLast = true;
            }

            // Limit coordinates inside graph area.
            if (this.m_bKeepVisible && ExtensionsClass.xcxeb(this.m_graphics, false))
            {
                // Clamping runs only with KeepVisible, a passing graphics check and a view. It
                // uses the size from oxbng for the same range.
                if (this.m_graphics.m_viewXY != null)
                {
                    SizeFloat annSize = this.oxbng(minimum, maximum, offsetAmountTotalX);
                    // Box corners are first taken relative to the center, from minus half to plus
                    // half of each dimension.
                    float offsetCoordMinX = -annSize.Width / 2;
                    float offsetCoordMinY = -annSize.Height / 2;
                    float offsetCoordMaxX = offsetCoordMinX + annSize.Width;
                    float offsetCoordMaxY = offsetCoordMinY + annSize.Height;
                    float annotationWidth = annSize.Width;
                    float annotationHeight = annSize.Height;

                    // Calibrate center coordinates according to anchor, otherwise limiting will work wrong.
                    float m_dAnchorOffsetFromWidth = (float)((this.m_pnAnchor.m_dX - 0.5) * annotationWidth);
                    // The anchor shift moves the corners so that result is the anchor point rather
                    // than the center. With anchor X 0 and width 100 the shift is -50, so X spans
                    // 0 to 100 from result.
                    float m_dAnchorOffsetFromHeight = (float)((this.m_pnAnchor.m_dY - 0.5) * annotationHeight);
                    offsetCoordMinX -= m_dAnchorOffsetFromWidth;
                    offsetCoordMaxX -= m_dAnchorOffsetFromWidth;
                    offsetCoordMinY -= m_dAnchorOffsetFromHeight;
                    offsetCoordMaxY -= m_dAnchorOffsetFromHeight;

                    // The four corners are rotated by the annotation angle in radians and then
                    // moved to result, giving screen corners.
                    double angleRadians = MathRoutines.DegreesAsRadians(this.m_dAngle);

                    Charting.PointFloat p1 = MathRoutines.Rotate(new Charting.PointFloat(offsetCoordMinX, offsetCoordMinY), angleRadians);
                    Charting.PointFloat p2 = MathRoutines.Rotate(new Charting.PointFloat(offsetCoordMaxX, offsetCoordMinY), angleRadians);

                    Charting.PointFloat p3 = MathRoutines.Rotate(new Charting.PointFloat(offsetCoordMaxX, offsetCoordMaxY), angleRadians);

                    Charting.PointFloat p4 = MathRoutines.Rotate(new Charting.PointFloat(offsetCoordMinX, offsetCoordMaxY), angleRadians);

                    p1.X += result.X;
                    p1.Y += result.Y;

                    p2.X += result.X;
                    p2.Y += result.Y;

                    p3.X += result.X;
                    p3.Y += result.Y;

                    p4.X += result.X;
                    p4.Y += result.Y;

                    Charting.PointFloat[] pnCorners = { p1, p2, p3, p4 };

                    // The axis-aligned bounding box starts from corner 0.
                    float min_x = pnCorners[0].X;
                    float min_y = pnCorners[0].Y;
                    float max_x = pnCorners[0].X;
                    float max_y = pnCorners[0].Y;

                    annotationWidth = max_x - min_x;
                    annotationHeight = max_y - min_y;

                    // The loop starts at 1 because corner 0 seeded the extremes. A 100 by 40 box
                    // rotated 90 degrees yields a 40 by 100 bounding box.
                    for (int i = 1; i < 4; i++)
                    {
                        min_x = Math.Min(min_x, pnCorners[i].X);
                        max_x = Math.Max(max_x, pnCorners[i].X);
                        min_y = Math.Min(min_y, pnCorners[i].Y);
                        max_y = Math.Max(max_y, pnCorners[i].Y);
                    }

                    // adjust width and height for rounded annotations so they aligned correctly to visual bounds
                    if ((m_style == AnnotationStyle.RoundedCallout) ||
                        (m_style == AnnotationStyle.RoundedRectangle) ||
                        (m_style == AnnotationStyle.RoundedRectangleArrow) ||
                        (m_style == AnnotationStyle.Ellipse) ||
                        (m_style == AnnotationStyle.EllipseArrow))
                    {
                        // For rounded styles, each side is pulled in by radius * (|sin| + |cos| -
                        // 1). At 0 or 90 degrees the factor is 0; at 45 degrees with radius 10 the
                        // inset is about 4.14 px per side.
                        var radiusIndentX = (float)(m_iCornerRoundRadius * ((Math.Abs(Math.Sin(angleRadians)) + Math.Abs(Math.Cos(angleRadians))) - 1));
                        var radiusIndentY = (float)(m_iCornerRoundRadius * ((Math.Abs(Math.Cos(angleRadians)) + Math.Abs(Math.Sin(angleRadians))) - 1));
                        min_x += radiusIndentX;
                        max_x -= radiusIndentX;
                        min_y += radiusIndentY;
                        max_y -= radiusIndentY;
                    }

                    // The size is recomputed after the inset and max is rebuilt from min plus
                    // size.
                    annotationWidth = max_x - min_x;
                    annotationHeight = max_y - min_y;

                    max_x = min_x + annotationWidth;
                    max_y = min_y + annotationHeight;

                    // If the box crosses the left margin, the center is placed so the left edge
                    // sits 1 px inside, with the anchor shift added back. With margin 50, width
                    // 100 and anchor 0.5, X becomes 50 + 50 + 1 = 101.
                    if (min_x < this.m_graphics.m_viewXY.m_iMarginLeft)
                    {
                        result.X = this.m_graphics.m_viewXY.m_iMarginLeft + annotationWidth / 2 + 1 + m_dAnchorOffsetFromWidth;
                    }

                    // The right side is checked after the left. A box wider than the area
                    // therefore ends against the right margin, because that assignment comes last.
                    if (this.m_graphics.dsuza - this.m_graphics.m_viewXY.m_iMarginRight < max_x)
                    {
                        result.X = this.m_graphics.dsuza - this.m_graphics.m_viewXY.m_iMarginRight - annotationWidth / 2 - 1 + m_dAnchorOffsetFromWidth;
                    }

                    // The top margin clamp mirrors the left one, using the height and the vertical
                    // anchor shift.
                    if (min_y < this.m_graphics.m_viewXY.m_iMarginTop)
                    {
                        result.Y = this.m_graphics.m_viewXY.m_iMarginTop + annotationHeight / 2 + 1 + m_dAnchorOffsetFromHeight;
                    }

                    // The bottom check comes after the top, so the bottom margin wins when the box
                    // is taller than the area.
                    if (this.m_graphics.dsuyz - this.m_graphics.m_viewXY.m_iMarginBottom < max_y)
                    {
                        result.Y = this.m_graphics.dsuyz - this.m_graphics.m_viewXY.m_iMarginBottom - annotationHeight / 2 - 1 + m_dAnchorOffsetFromHeight;
                    }

                    // In relative mode the clamped displacement from the target is stored as the
                    // new offset, so it persists. A target at (200, 100) clamped to (101, 130)
                    // stores (-99, 30).
                    if (this.m_locationCoordSystem == CoordinateSystem.RelativeCoordinatesToTarget)
                    {
                        this.m_pnLocationRelativeOffset.m_dX = result.X - resultBeforeLimiting.X;
                        this.m_pnLocationRelativeOffset.m_dY = result.Y - resultBeforeLimiting.Y;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Get screen X-coordinate of an X-axis value, considering segments and scale breaks.
        /// </summary>
        /// <param name="minimum">
        /// X minimum boundary in axis values.
        /// </param>
        /// <param name="maximum">
        /// X maximum boundary in axis values.
        /// </param>
        /// <param name="value">
        /// X-axis value.
        /// </param>
        /// <param name="offsetAmountTotalX">
        /// Amount of axes offset in x-axis value.
        /// </param>
        /// <returns>
        /// Screen X-coordinate, or NaN if not resolved.
        /// </returns>
        private float GetXAxisCoord(double minimum, double maximum, double value, int offsetAmountTotalX = 0)
        {
            // Maps an X value to a pixel. A value inside a segment uses that segment's mapping.
            // Otherwise the first later segment is preferred over the last earlier one. Values
            // inside a scale break are pinned to a segment edge when the break is visible, and
            // give NaN when it is hidden.
            eexgc segmentAfter = null;
            eexgc segmentBefore = null;
            int lastIndex = 0;
            double axisXSmallChange = this.m_axisX.m_stateCurrent.m_dAxisXSmallChange;
            // A positive offsetAmountTotalX selects the offset segment list instead of the plain
            // one.
            if (offsetAmountTotalX <= 0)
            {
                lastIndex = this.m_axisX.m_segments.m_listSegments.Count - 1;
            }
            else
            {
                lastIndex = this.m_axisX.m_segments.m_listOffsetSegments.Count - 1;
            }

            // mhwqp returns the scale break for the value, or null. Visibility is checked with
            // dybcq against the axis minimum and maximum.
            ScaleBreak scaleBreak = this.m_axisX.mhwqp(value);
            bool bScaleBreakVisible = scaleBreak != null ? scaleBreak.dybcq(this.m_axisX.m_dMinimum, this.m_axisX.m_dMaximum) : false;
            for (int i = 0; i <= lastIndex; i++)
            {
                eexgc segment = offsetAmountTotalX <= 0 ? this.m_axisX.m_segments.m_listSegments[i] : this.m_axisX.m_segments.m_listOffsetSegments[i];
                // A direct hit counts only when the value is not inside a break. It maps with this
                // segment's acfoi and acfoj and its acfol rectangle.
                if (scaleBreak == null && segment.acfog <= value && value <= segment.acfoh)
                {
                    return (float)this.m_axisX.mhwps(minimum, segment.acfoi, segment.acfoj, value, axisXSmallChange, segment.acfol.Width, segment.acfol.Left, segment.acfol.Right);
                }

                // segmentAfter becomes the first segment, in list order, whose acfog is at or
                // above the value.
                if (segmentAfter == null && value <= segment.acfog)
                {
                    segmentAfter = segment;
                }

                if (segmentBefore == null)
                {
                    // The same loop scans backward from lastIndex - i, so segmentBefore is the
                    // last segment in list order whose acfoh is at or below the value.
                    segment = offsetAmountTotalX <= 0 ? this.m_axisX.m_segments.m_listSegments[lastIndex - i] : this.m_axisX.m_segments.m_listOffsetSegments[lastIndex - i];
                    if (segment.acfoh <= value)
                    {
                        segmentBefore = segment;
                    }
                }
            }

            // segmentAfter is checked first. Without a break the value is mapped through it,
            // passing acfog where a direct hit passes minimum.
            if (segmentAfter != null)
            {
                if (scaleBreak == null)
                {
                    return (float)this.m_axisX.mhwps(segmentAfter.acfog, segmentAfter.acfoi, segmentAfter.acfoj, value, axisXSmallChange, segmentAfter.acfol.Width, segmentAfter.acfol.Left, segmentAfter.acfol.Right);
                }

                // With a visible break the result is pinned to the segment's starting edge, which
                // is Left, or Right on a reversed axis.
                if (bScaleBreakVisible)
                {
                    if (!this.m_axisX.m_bReversed)
                    {
                        return segmentAfter.acfol.Left;
                    }

                    return segmentAfter.acfol.Right;
                }

                // A value in a hidden break gives NaN, which callers propagate into the position.
                return float.NaN;
            }

            if (segmentBefore != null)
            {
                if (scaleBreak == null)
                {
                    return (float)this.m_axisX.mhwps(segmentBefore.acfog, segmentBefore.acfoi, segmentBefore.acfoj, value, axisXSmallChange, segmentBefore.acfol.Width, segmentBefore.acfol.Left, segmentBefore.acfol.Right);
                }

                // The fallback to the earlier segment pins a visible break to that segment's
                // ending edge, which is Right, or Left when reversed.
                if (bScaleBreakVisible)
                {
                    if (!this.m_axisX.m_bReversed)
                    {
                        return segmentBefore.acfol.Right;
                    }

                    return segmentBefore.acfol.Left;
                }

                return float.NaN;
            }

            // Reached when both segment lists give no candidate, for example when the list is
            // empty and lastIndex is -1.
            return float.NaN;
        }

        /// <summary>
        /// Get size in screen coordinates.
        /// </summary>
        /// <param name="minimum">
        /// X minimum boundary in axis values.
        /// </param>
        /// <param name="maximum">
        /// X maximum boundary in axis values.
        /// </param>
        /// <param name="offsetAmountTotalX">
        /// Amount of axes offset in x-axis value.
        /// </param>
        /// <returns>
        /// SizeFloat.
        /// </returns>
        internal override SizeFloat oxbng(double minimum, double maximum, int offsetAmountTotalX = 0)
        {
            // Returns the box size in pixels for the current sizing mode, using the given X range
            // for boundary sizing.
            var result = new SizeFloat(0, 0);

            switch (m_sizing)
            {
                case AnnotationXYSizing.ScreenCoordinates:
                    result.Width = (float)m_sizeScreenCoords.m_dWidth;
                    result.Height = (float)m_sizeScreenCoords.m_dHeight;
                    break;
                case AnnotationXYSizing.AxisValuesBoundaries:
                    // The width is the pixel distance between XMax and XMin from mhwpt, made
                    // positive so reversed axes also give a positive width.
                    result.Width = this.m_axisX.mhwpt(m_boundsAxisValues.m_dXMax, minimum, maximum) - this.m_axisX.mhwpt(m_boundsAxisValues.m_dXMin, minimum, maximum);

                    if (result.Width < 0)
                    {
                        result.Width = -result.Width;
                    }

                    // The height is likewise taken as an absolute pixel difference.
                    result.Height = this.m_axisY.egjfl(m_boundsAxisValues.m_dYMax) - this.m_axisY.egjfl(m_boundsAxisValues.m_dYMin);

                    if (result.Height < 0)
                    {
                        result.Height = -result.Height;
                    }

                    break;
                case AnnotationXYSizing.Automatic:
                    // Text bounds are measured through lnjuo(false) only while the text is
                    // visible, the bounds are still empty and m_rd exists. Later calls reuse the
                    // measured bounds.
                    if (m_textStyle.m_bVisible && m_rectTextBounds.IsEmpty && m_graphics.m_rd != null)
                    {
                        this.lnjuo(false);
                    }

                    // Triangle styles get their size from lnjvm. Other styles add padding on both
                    // sides: text 80 by 20 with padding 5 gives 90 by 30.
                    if ((m_style == AnnotationStyle.Triangle) || (m_style == AnnotationStyle.TriangleArrow))
                    {
                        this.lnjvm(m_rectTextBounds, ref result);
                    }
                    else
                    {
                        result.Width = m_rectTextBounds.Width + (2 * m_iAutoSizePadding);
                        result.Height = m_rectTextBounds.Height + (2 * m_iAutoSizePadding);
                    }

                    if (m_textStyle.m_shadow.m_style == TextShadowStyle.DropShadow)
                    {
                        // A drop shadow grows the size by its offset; the high-contrast shadow
                        // adds 2 px in each direction.
                        result.Width += m_textStyle.m_shadow.m_offset.m_iX;
                        result.Height += m_textStyle.m_shadow.m_offset.m_iY;
                    }
                    else if (m_textStyle.m_shadow.m_style == TextShadowStyle.HighContrast)
                    {
                        result.Width += 2;
                        result.Height += 2;
                    }

                    break;
                default:
                    // An unknown sizing mode breaks into an attached debugger and returns 0 by 0.
                    Debugger.Break();

                    break;
            }

            return result;
        }

        /// <summary>
        /// Get size in screen coordinates.
        /// </summary>
        /// <returns>
        /// SizeFloat.
        /// </returns>
        internal override SizeFloat oxbnh()
        {
            // The same size rules as oxbng without an X range: boundary sizing uses ValueToCoord,
            // and Automatic measures with lnjuo(true) when dsvhe exists. Text visibility is not
            // checked here, and an unknown mode returns 0 by 0 without a debugger break.
            var result = new SizeFloat(0, 0);

            if (m_sizing == AnnotationXYSizing.ScreenCoordinates)
            {
                result.Width = (float)m_sizeScreenCoords.m_dWidth;
                result.Height = (float)m_sizeScreenCoords.m_dHeight;
            }
            else if (m_sizing == AnnotationXYSizing.AxisValuesBoundaries)
            {
                result.Width = this.m_axisX.ValueToCoord(m_boundsAxisValues.m_dXMax, false) - this.m_axisX.ValueToCoord(m_boundsAxisValues.m_dXMin, false);

                if (result.Width < 0)
                {
                    result.Width = -result.Width;
                }

                result.Height = this.m_axisY.ValueToCoord(m_boundsAxisValues.m_dYMax, false) - this.m_axisY.ValueToCoord(m_boundsAxisValues.m_dYMin, false);

                if (result.Height < 0)
                {
                    result.Height = -result.Height;
                }
            }
            else if (m_sizing == AnnotationXYSizing.Automatic)
            {
                if (m_rectTextBounds.IsEmpty && m_graphics.dsvhe != null)
                {
                    this.lnjuo(true);
                }

                if ((m_style == AnnotationStyle.Triangle) || (m_style == AnnotationStyle.TriangleArrow))
                {
                    this.lnjvm(m_rectTextBounds, ref result);
                }
                else
                {
                    result.Width = m_rectTextBounds.Width + (2 * m_iAutoSizePadding);
                    result.Height = m_rectTextBounds.Height + (2 * m_iAutoSizePadding);
                }

                if (m_textStyle.m_shadow.m_style == TextShadowStyle.DropShadow)
                {
                    result.Width += m_textStyle.m_shadow.m_offset.m_iX;
                    result.Height += m_textStyle.m_shadow.m_offset.m_iY;
                }
                else if (m_textStyle.m_shadow.m_style == TextShadowStyle.HighContrast)
                {
                    result.Width += 2;
                    result.Height += 2;
                }
            }

            return result;
        }

        /// <summary>
        /// Check whether the annotation intersects the graph area used for clipping.
        /// </summary>
        /// <param name="offsetAmountTotalX">
        /// Amount of axes offset in x-axis value.
        /// </param>
        /// <param name="nClipType">
        /// Clip type.
        /// </param>
        /// <param name="segment">
        /// Segment to clip to, or null.
        /// </param>
        /// <returns>
        /// Returns true if intersecting.
        /// </returns>
        internal bool IsVisibleInGraph(int offsetAmountTotalX, int nClipType, eexgc segment = null)
        {
            // Without a view, ylogk is run against the graphics view to attach one. With no
            // graphics at all the annotation is reported as not visible.
            if (m_view == null)
            {
                if (m_graphics != null)
                {
                    this.ylogk(m_graphics.m_viewXY);
                }
                else
                {
                    return false;
                }

                if (m_view == null)
                {
                    // If ylogk left the view unset, it is taken directly from the graphics.
                    m_view = m_graphics.m_viewXY;
                }
            }

            // A missing X axis triggers ylogk again so the axes are resolved from their stored
            // indices.
            if (this.m_axisX == null)
            {
                this.ylogk(m_graphics.ViewXY);
            }

            if (m_view == null)
            {
                return false;
            }

            // Get view margins for clipping.
            float marginViewLeft = m_view.m_iMarginLeft;
            // The default clip rectangle is the view area inside its margins; right and bottom are
            // measured from dsuza and dsuyz.
            float marginViewTop = m_view.m_iMarginTop;
            float marginViewRight = m_graphics.dsuza - m_view.m_iMarginRight;
            float marginViewBottom = m_graphics.dsuyz - m_view.m_iMarginBottom;

            // Clip type 2 takes its horizontal limits from the X axis layout rectangle, or from
            // the offset rectangle when offsetAmountTotalX is non-zero, and needs an X axis. The
            // vertical limits stay at the margins.
            if (nClipType == 2)
            {
                if (this.m_axisX == null)
                {
                    return false;
                }

                if (offsetAmountTotalX == 0)
                {
                    marginViewLeft = this.m_axisX.m_rectLayout.Left;
                    marginViewRight = this.m_axisX.m_rectLayout.Right;
                }
                else
                {
                    marginViewLeft = this.m_axisX.m_rectLayoutOffset.Left;
                    marginViewRight = this.m_axisX.m_rectLayoutOffset.Right;
                }
            }
            else if (segment != null)
            {
                // Otherwise a given segment's rectangle replaces all four limits.
                marginViewLeft = segment.acfol.Left;
                marginViewTop = segment.acfol.Top;
                marginViewRight = segment.acfol.Right;
                marginViewBottom = segment.acfol.Bottom;
            }

            // With ClipInsideGraph off, the vertical limits always widen to the full area. The
            // horizontal limits widen too, unless sweep clipping is on and the clip type is 2 or
            // more, in which case the sweep gap still clips X.
            if (!m_bLimitInsideGraphMargins)
            {
                if (!m_bClipWhenXAxisSweeping || nClipType < 2)
                {
                    marginViewLeft = 0;
                    marginViewRight = m_graphics.dsuza;
                }

                marginViewTop = 0;
                marginViewBottom = m_graphics.dsuyz;
            }

            // The range comes from the X axis, from the segment when one is given, or is negative
            // infinity at both ends without an axis.
            double minimum = this.m_axisX == null ? double.NegativeInfinity : this.m_axisX.m_dMinimum;
            double maximum = this.m_axisX == null ? double.NegativeInfinity : this.m_axisX.m_dMaximum;
            if (segment != null)
            {
                minimum = segment.acfog;
                maximum = segment.acfoh;
            }

            // Calculate bounds points.
            var vRenderBoundsPoints = new Vector2[4];
            // The center and size are computed for that range; lnjur then fills
            // renderBoundsPointsNew with the four box corners.
            var renderPosition = this.oxbne(minimum, maximum, offsetAmountTotalX);
            var renderSize = this.oxbng(minimum, maximum, offsetAmountTotalX);

            Vector2 vCenterCoord;
            Matrix mtxRotate;
            Vector2 vectorAnchor, vectorPin, vectorOrigin;
            var renderBoundsPointsNew = new PointFloat[4];
            this.lnjur(renderPosition, renderSize, vRenderBoundsPoints, renderBoundsPointsNew, out vCenterCoord, out mtxRotate, out vectorAnchor, out vectorPin, out vectorOrigin);

            // Test that margins are not intersected by annotation bounds
            var rectMargins = new RectangleRD(marginViewLeft, marginViewTop, marginViewRight - marginViewLeft + 1, marginViewBottom - marginViewTop + 1);
            // The eight points are read in pairs as edges: top (0-1), right (2-3), bottom (4-5)
            // and left (6-7). The rectangle above adds 1 to width and height so both limits are
            // included.
            var rectMarginsPoints = new[] { new PointFloat(marginViewLeft, marginViewTop), new PointFloat(marginViewRight, marginViewTop), new PointFloat(marginViewRight, marginViewTop), new PointFloat(marginViewRight, marginViewBottom), new PointFloat(marginViewLeft, marginViewBottom), new PointFloat(marginViewRight, marginViewBottom), new PointFloat(marginViewLeft, marginViewTop), new PointFloat(marginViewLeft, marginViewBottom) };
            int bX;
            // First test: any box corner inside the clip rectangle means the annotation is
            // visible.
            for (bX = 0; bX < renderBoundsPointsNew.Length; bX++)
            {
                if (rectMargins.Contains(renderBoundsPointsNew[bX]))
                {
                    return true;
                }
            }

            // Test that annotation bounds are not intersected by margins
            int bXLength;
            bool bResult;
            // Second test: the box edges, formed by the corner pairs 0-1, 1-3, 3-2 and 2-0, are
            // checked with sdaxu against each clip edge; any reported intersection means visible.
            for (bX = 0; bX < renderBoundsPointsNew.Length; bX++)
            {
                int j = 0;
                int k = 0;
                if (bX == 0)
                {
                    k = 0;
                    j = 1;
                }

                if (bX == 1)
                {
                    k = 1;
                    j = 3;
                }

                if (bX == 2)
                {
                    k = 3;
                    j = 2;
                }

                if (bX == 3)
                {
                    k = 2;
                    j = 0;
                }

                // The step of 2 walks the edge pairs. With eight points, l reaches at most 7, so
                // the wrap to 0 is not reached.
                for (bXLength = 0; bXLength < rectMarginsPoints.Length; bXLength += 2)
                {
                    int l = bXLength + 1;
                    if (l == rectMarginsPoints.Length)
                    {
                        l = 0;
                    }

                    PointFloat vIntersection;
                    if (MathRoutines.sdaxu(renderBoundsPointsNew[k], renderBoundsPointsNew[j], rectMarginsPoints[bXLength], rectMarginsPoints[l], out vIntersection))
                    {
                        return true;
                    }
                }
            }

            // Test that annotation bounds are not inside margins.
            RectangleRD rect0 = MathRoutines.sdazj(renderBoundsPointsNew);
            // Third test: a clip corner inside the box's bounding rectangle from sdazj covers a
            // clip area lying within the annotation.
            for (bX = 0; bX < rectMarginsPoints.Length; bX++)
            {
                if (rect0.Contains(rectMarginsPoints[bX]))
                {
                    return true;
                }
            }

            // When the box does not touch the clip area, the target pointer is considered only if
            // lnjun returns true.
            if (!this.lnjun())
            {
                return false;
            }

            PointFloat pnArrowTip;
            // The target pointer uses the axis range, or 0 to 1 when there is no X axis.
            if (this.m_axisX != null)
            {
                pnArrowTip = this.oxbnd(minimum, maximum, offsetAmountTotalX);
            }
            else
            {
                pnArrowTip = this.oxbnd(0, 1, offsetAmountTotalX);
            }

            // With limiting on, a target tip inside the clip rectangle makes the annotation
            // visible.
            if (m_bLimitInsideGraphMargins)
            {
                if (rectMargins.Contains(pnArrowTip))
                {
                    return true;
                }
            }
            else
            {
                // With limiting off, the full drawing area is tested instead. The edge points are
                // rebuilt as the same four edge pairs, using Width and Height as the right and
                // bottom coordinates because X and Y are 0.
                rectMargins.X = 0;
                rectMargins.Y = 0;
                rectMargins.Width = m_graphics.dsuza;
                rectMargins.Height = m_graphics.dsuyz;
                if (rectMargins.Contains(pnArrowTip))
                {
                    return true;
                }

                rectMarginsPoints[0].X = rectMargins.X;
                rectMarginsPoints[0].Y = rectMargins.Y;
                rectMarginsPoints[1].X = rectMargins.Width;
                rectMarginsPoints[1].Y = rectMargins.Y;
                rectMarginsPoints[2].X = rectMarginsPoints[1].X;
                rectMarginsPoints[2].Y = rectMarginsPoints[1].Y;
                rectMarginsPoints[3].X = rectMargins.Width;
                rectMarginsPoints[3].Y = rectMargins.Height;
                rectMarginsPoints[4].X = rectMarginsPoints[3].X;
                rectMarginsPoints[4].Y = rectMarginsPoints[3].Y;
                rectMarginsPoints[5].X = rectMargins.X;
                rectMarginsPoints[5].Y = rectMargins.Height;
                rectMarginsPoints[6].X = rectMarginsPoints[5].X;
                rectMarginsPoints[6].Y = rectMarginsPoints[5].Y;
                rectMarginsPoints[7].X = rectMarginsPoints[0].X;
                rectMarginsPoints[7].Y = rectMarginsPoints[0].Y;
            }

            // Last, sdayk decides using the center, the target tip and the clip edge points.
            bResult = MathRoutines.sdayk(renderPosition, pnArrowTip, rectMarginsPoints);
            return bResult;
        }

        /// <summary>
        /// Handle user-over-resize-nib.
        /// </summary>
        protected override void HandleUserOverResizeNib()
        {
            // The base handler runs first. Automatic sizing is then frozen at its current size
            // over the full X range and switched to screen sizing, so the following resize works
            // in pixels.
            base.HandleUserOverResizeNib();

            // if autosize
            if (m_sizing == AnnotationXYSizing.Automatic)
            {
                var sizeFloat = this.oxbng(this.m_axisX.m_dMinimum, this.m_axisX.m_dMaximum, 0);
                this.m_sizeScreenCoords.m_dWidth = sizeFloat.Width;
                this.m_sizeScreenCoords.m_dHeight = sizeFloat.Height;
                this.m_sizing = AnnotationXYSizing.ScreenCoordinates;
            }

            // In axis-value mode the location values at drag start are saved in
            // m_pnValueLocationBeforeDrag.
            if (m_locationCoordSystem == CoordinateSystem.AxisValues)
            {
                this.m_pnValueLocationBeforeDrag.X = this.m_locationAxisValues.m_dX;
                this.m_pnValueLocationBeforeDrag.Y = this.m_locationAxisValues.m_dY;
            }
        }

        /// <summary>
        /// Handle user-over-target-nib.
        /// </summary>
        protected override void HandleUserOverTargetNib()
        {
            // The target's axis values are saved at drag start in every target mode.
            base.HandleUserOverTargetNib();
            this.m_pnValueTargetBeforeDrag.X = this.m_pnTargetAxisValues.m_dX;
            this.m_pnValueTargetBeforeDrag.Y = this.m_pnTargetAxisValues.m_dY;
        }

        /// <summary>
        /// Move value in polyline value location by some screen coordinate.
        /// </summary>
        /// <param name="x">
        /// X offset.
        /// </param>
        /// <param name="y">
        /// Y offset.
        /// </param>
        /// <param name="pnRenderLocationCoordOnButtonDown">
        /// Render coordinates of location on button down.
        /// </param>
        protected override void MoveValueLocationByUser(float x, float y, Charting.PointFloat pnRenderLocationCoordOnButtonDown)
        {
            // Moving is skipped only when secondary dragging is explicitly False. The new pixel is
            // the location at button down plus the pointer travel: location 200, center at down
            // 210 and pointer 250 give 240.
            if (m_bAllowSecondaryDragging != BoolValues.False)
            {
                if (this.m_axisX != null)
                {
                    // When mhwpp returns true, mhwqs returns the X value directly; otherwise mhwpu
                    // writes it through the out parameter, and its return value is not checked.
                    if (this.m_axisX.mhwpp() == true)
                    {
                        this.m_locationAxisValues.m_dX = this.m_axisX.mhwqs((int)(pnRenderLocationCoordOnButtonDown.X + (x - m_pnRenderCenterCoordOnButtonDown.X)));
                    }
                    else
                    {
                        this.m_axisX.mhwpu((int)(pnRenderLocationCoordOnButtonDown.X + (x - m_pnRenderCenterCoordOnButtonDown.X)), out this.m_locationAxisValues.m_dX, false);
                    }
                }

                if (this.m_axisY != null)
                {
                    // Y uses the same travel arithmetic in float through egjfe, writing straight
                    // into the location.
                    this.m_axisY.egjfe(pnRenderLocationCoordOnButtonDown.Y + (y - m_pnRenderCenterCoordOnButtonDown.Y), out this.m_locationAxisValues.m_dY);
                }
            }
        }

        /// <summary>
        /// Move value in polyline target location by some screen coordinates.
        /// </summary>
        /// <param name="x">
        /// X offset.
        /// </param>
        /// <param name="y">
        /// Y offset.
        /// </param>
        /// <param name="vButtonDownFromTargetRenderCenter">
        /// Render coordinate of target on button down.
        /// </param>
        protected override void MoveTargetLocationByUser(float x, float y, Charting.PointFloat vButtonDownFromTargetRenderCenter)
        {
            // The target moves only when target moving by mouse is allowed.
            if (this.m_bAllowTargetMoveByMouse == true)
            {
                // use target axis values
                if (m_targetCoordSystem == AnnotationTargetCoordinates.AxisValues)
                {
                    double xValue;
                    // In axis-value mode the pixel is the pointer minus the stored button-down
                    // offset. Each value is written only when its axis exists and the conversion
                    // returns true.
                    if (this.m_axisX != null && this.m_axisX.mhwpu((int)(x - vButtonDownFromTargetRenderCenter.X), out xValue, false) == true)
                    {
                        this.m_pnTargetAxisValues.m_dX = xValue;
                    }

                    double yValue;
                    if (this.m_axisY != null && this.m_axisY.egjfe(y - vButtonDownFromTargetRenderCenter.Y, out yValue) == true)
                    {
                        this.m_pnTargetAxisValues.m_dY = yValue;
                    }
                }

                // Use screen coordinates.
                else
                {
                    // In screen mode the raw pointer position becomes the target.
                    this.m_targetScreenCoord.m_dX = x;
                    this.m_targetScreenCoord.m_dY = y;
                }
            }
        }

        /// <summary>
        /// Adjust axis values of location when sweeping/scrolling.
        /// </summary>
        /// <param name="sweepPageIndex">
        /// Sweep page.
        /// </param>
        protected override void AdjustLocationAxisValueByUser(int sweepPageIndex)
        {
            double valueX;
            double valueY;
            var vOffset = default(PointFloat);

            // Page 0 or below uses the page-0 offset and page 1 uses the page-1 offset. Higher
            // pages keep a zero offset.
            if (sweepPageIndex <= 0)
            {
                vOffset = this.m_pnOffsetSweepPage0;
            }
            else if (sweepPageIndex == 1)
            {
                vOffset = this.m_pnOffsetSweepPage1;
            }

            // The sampling coordinate plus the truncated X offset is converted; the location X
            // changes only on success.
            if (this.m_axisX.mhwpu(this.m_dSamplingRenderCoordinate + (int)vOffset.X, out valueX, false) == true)
            {
                this.m_locationAxisValues.m_dX = valueX;
            }

            // The Y value likewise changes only when egjfe succeeds.
            if (this.m_axisY.egjfe(this.m_dSamplingValueY + vOffset.Y, out valueY) == true)
            {
                this.m_locationAxisValues.m_dY = valueY;
            }
        }

        /// <summary>
        /// Is a given screen X-coordinate in sweeping range part.
        /// </summary>
        /// <param name="x">
        /// X.
        /// </param>
        /// <returns>
        /// The System.Int32.
        /// </returns>
        protected override int DetectPositionOverSweepPageIndex(int x)
        {
            // -1 is returned when the X axis's mhwpl gives -1 and ClipInsideGraph is on. Without
            // an X axis, or with limiting off, the result is page 0.
            var sweepPageIndex = -1;

            if (this.m_axisX != null)
            {
                sweepPageIndex = this.m_axisX.mhwpl(x);

                if ((sweepPageIndex == -1) && !m_bLimitInsideGraphMargins)
                {
                    sweepPageIndex = 0;
                }
            }
            else
            {
                sweepPageIndex = 0;
            }

            return sweepPageIndex;
        }

        /// <summary>
        /// Checks all internal objects for references that are disposed.
        /// Changes invisible or updates changed state.
        /// </summary>
        /// <param name="objChart">
        /// Owner object to set disposed internal graphics objects to.
        /// Can also pass null, in that case internal objects are set to null if they are disposed.
        /// </param>
        /// <remarks>
        /// <para>
        /// This function returns true if any internal object changed.
        /// </para>
        /// <para>
        /// Checks x and y axes.
        /// </para>
        /// </remarks>
        /// <returns>
        /// The System.Boolean.
        /// </returns>
        internal override bool ylogk(IChartNodeInt objChart)
        {
            // The base check runs first. Each owned value object is then given this annotation,
            // and any reported change is combined into the result.
            bool result = base.ylogk(objChart);
            if (this.m_locationAxisValues != null)
            {
                result |= this.m_locationAxisValues.ylogk(this);
            }

            if (this.m_boundsAxisValues != null)
            {
                result |= this.m_boundsAxisValues.ylogk(this);
            }

            if (this.m_pnTargetAxisValues != null)
            {
                result |= this.m_pnTargetAxisValues.ylogk(this);
            }

            // A null Y axis is resolved again from the stored index through the property setter,
            // which raises an update when the axis changes.
            if (m_axisY == null)
            {
                this.AssignYAxisIndex = m_iAssignYAxisIndex;
            }
            else
            {
                if (ExtensionsClass.xcxeb(m_graphics, false) && m_graphics.m_viewXY != null && m_graphics.m_viewXY.m_listYAxes != null)
                {
                    // An assigned axis no longer in the view's list is detached with -1. Since the
                    // stored index becomes -1, later calls keep it detached.
                    if (m_graphics.m_viewXY.m_listYAxes.IndexOf(m_axisY) < 0)
                    {
                        // Axis was removed from collection
                        this.AssignYAxisIndex = -1;
                    }
                }
            }

            if (m_axisX == null)
            {
                // The X axis follows the same rules: resolve it again when null, detach it when it
                // has been removed from the list.
                this.AssignXAxisIndex = m_iAssignXAxisIndex;
            }
            else if (ExtensionsClass.xcxeb(m_graphics, false) && m_graphics.m_viewXY != null && m_graphics.m_viewXY.m_listXAxes != null)
            {
                if (m_graphics.m_viewXY.m_listXAxes.IndexOf(m_axisX) < 0)
                {
                    // Axis was removed from collection.
                    this.AssignXAxisIndex = -1;
                }
            }

            return result;
        }

        /// <summary>
        /// Location axis values changed by user.
        /// </summary>
        /// <param name="bCancelRendering">
        /// Cancel rendering.
        /// </param>
        internal override void oxbnf(ref bool bCancelRendering)
        {
            // Raised only when there are subscribers, with the current location values.
            // bCancelRendering is passed in and the handler's choice is passed back.
            if (this.LocationAxisValuesChangedByUser != null)
            {
                var args = new LocationAxisValuesChangedByUserXYEventArgs();
                args.Annotation = this;
                args.CancelRendering = bCancelRendering;
                args.XValue = this.m_locationAxisValues.m_dX;
                args.YValue = this.m_locationAxisValues.m_dY;
                this.LocationAxisValuesChangedByUser(this, args);
                bCancelRendering = args.CancelRendering;
            }
        }

        /// <summary>
        /// Target axis values changed by user.
        /// </summary>
        /// <param name="bCancelRendering">
        /// The b cancel rendering.
        /// </param>
        internal override void oxbni(ref bool bCancelRendering)
        {
            // Mirrors the location event for the target values, returning the handler's
            // CancelRendering through the ref parameter.
            if (this.TargetChangedByUser != null)
            {
                var args = new TargetChangedByUserXYEventArgs();
                args.Annotation = this;
                args.CancelRendering = bCancelRendering;
                args.XValue = this.m_pnTargetAxisValues.m_dX;
                args.YValue = this.m_pnTargetAxisValues.m_dY;
                this.TargetChangedByUser(this, args);
                bCancelRendering = args.CancelRendering;
            }
        }

        /// <summary>
        /// Get text.
        /// </summary>
        /// <returns>
        /// The System.String.
        /// </returns>
        public override string ToString()
        {
            // The string from snhnm is returned only when the text is null; any set text yields an
            // empty string.
            if (this.m_strText == null)
            {
                return eexkz.snhnm(16858);
            }

            return string.Empty;
        }

        /// <summary>
        /// Renders annotation bounds that are in given segment.
        /// </summary>
        /// <param name="segment">
        /// The segment.
        /// </param>
        /// <param name="offsetAmountTotalX">
        /// Amount of axes offset in x-axis value.
        /// </param>
        /// <param name="irregular">
        /// True for irregular scale rendering.
        /// </param>
        internal void RenderInSegment(eexgc segment, int offsetAmountTotalX, bool irregular = false)
        {
            // Regular rendering needs m_rd and irregular rendering needs dsvhe; without them
            // nothing is drawn.
            if (!irregular)
            {
                if (m_graphics == null || m_graphics.m_rd == null)
                {
                    return;
                }
            }
            else
            {
                if (m_graphics == null || m_graphics.dsvhe == null)
                {
                    return;
                }
            }

            double minimum = 0;
            double maximum = 0;
            SizeFloat size, size2;
            var boundsSize = default(SizeFloat);
            var pnCenter = default(PointFloat);
            // The Y pixels of the bounds are ordered so that y is at most y2 on either Y
            // direction; 300 and 100 become y 100 and y2 300.
            float y = this.m_axisY.egjfl(this.m_boundsAxisValues.m_dYMin);
            float y2 = this.m_axisY.egjfl(this.m_boundsAxisValues.m_dYMax);
            if (y2 < y)
            {
                float tempy2 = y2;
                y2 = y;
                y = tempy2;
            }

            this.m_bRenderedLast = false;
            eexgc segmentXLastStart = null;
            eexgc segmentXLastEnd = null;

            // Get X-axis scale cut visible regions from which this marker should start or end and take that segment's screen coordinates.
            ScaleBreak scaleCutA = this.m_axisX.mhwqp(this.m_boundsAxisValues.m_dXMin);
            ScaleBreak scaleCutB = this.m_axisX.mhwqp(this.m_boundsAxisValues.m_dXMax);
            // Break visibility for each edge is checked against the axis minimum and maximum.
            bool bScaleCutA = scaleCutA == null ? false : scaleCutA.dybcq(this.m_axisX.m_dMinimum, this.m_axisX.m_dMaximum);
            bool bScaleCutB = scaleCutB == null ? false : scaleCutB.dybcq(this.m_axisX.m_dMinimum, this.m_axisX.m_dMaximum);

            // Get start and end segments for marker. Start segment is the biggest value segment smaller than marker start value and end segment is smallest value segment bigger that marker end value.
            System.Collections.Generic.List<eexgc> listSegments = offsetAmountTotalX == 0 ? this.m_axisX.m_segments.m_listSegments : this.m_axisX.m_segments.m_listOffsetSegments;

            // One loop scans forward for the start segment and backward for the end segment. A
            // segment containing the edge value always wins; otherwise the first candidate found
            // is kept. With segments [0,10] and [20,30], XMin 15 and XMax 25, both edges land in
            // [20,30].
            if (listSegments != null)
            {
                for (int i = listSegments.Count - 1, j = 0; j <= i; j++)
                {
                    if (scaleCutB == null)
                    {
                        eexgc sCurrent = listSegments[i - j];
                        if ((sCurrent.acfog <= this.m_boundsAxisValues.m_dXMax && this.m_boundsAxisValues.m_dXMax <= sCurrent.acfoh) || (segmentXLastEnd == null && sCurrent.acfog < this.m_boundsAxisValues.m_dXMax))
                        {
                            segmentXLastEnd = sCurrent;
                        }
                    }

                    if (scaleCutA == null)
                    {
                        eexgc sCurrent = listSegments[j];
                        if ((sCurrent.acfog <= this.m_boundsAxisValues.m_dXMin && this.m_boundsAxisValues.m_dXMin <= sCurrent.acfoh) || (segmentXLastStart == null && this.m_boundsAxisValues.m_dXMin < sCurrent.acfoh))
                        {
                            segmentXLastStart = sCurrent;
                        }
                    }
                }
            }

            var left = 0f;
            // Left uses the start segment when one was found. Without one, and without a break, it
            // falls back to the end segment and then to the passed segment. An edge inside a break
            // takes the nearest segment edge if the break is visible, or NaN if it is hidden.
            if (segmentXLastStart != null)
            {
                left = (float)this.m_axisX.mhwps(segmentXLastStart.acfog, segmentXLastStart.acfoi, segmentXLastStart.acfoj, this.m_boundsAxisValues.m_dXMin, this.m_axisX.m_stateCurrent.m_dAxisXSmallChange, segmentXLastStart.acfol.Width, segmentXLastStart.acfol.Left, segmentXLastStart.acfol.Right);
            }
            else if (scaleCutA == null)
            {
                if (segmentXLastEnd != null)
                {
                    left = (float)this.m_axisX.mhwps(segmentXLastEnd.acfog, segmentXLastEnd.acfoi, segmentXLastEnd.acfoj, this.m_boundsAxisValues.m_dXMin, this.m_axisX.m_stateCurrent.m_dAxisXSmallChange, segmentXLastEnd.acfol.Width, segmentXLastEnd.acfol.Left, segmentXLastEnd.acfol.Right);
                }
                else
                {
                    left = (float)this.m_axisX.mhwps(segment.acfog, segment.acfoi, segment.acfoj, this.m_boundsAxisValues.m_dXMin, this.m_axisX.m_stateCurrent.m_dAxisXSmallChange, segment.acfol.Width, segment.acfol.Left, segment.acfol.Right);
                }
            }
            else
            {
                if (bScaleCutA == true)
                {
                    left = this.GetScaleBreakCoord(this.m_boundsAxisValues.m_dXMin);
                }
                else
                {
                    left = float.NaN;
                }
            }

            var right = 0f;
            // Right follows the same fallbacks as left, preferring the end segment and then the
            // start segment.
            if (segmentXLastEnd != null)
            {
                right = (float)this.m_axisX.mhwps(segmentXLastEnd.acfog, segmentXLastEnd.acfoi, segmentXLastEnd.acfoj, this.m_boundsAxisValues.m_dXMax, this.m_axisX.m_stateCurrent.m_dAxisXSmallChange, segmentXLastEnd.acfol.Width, segmentXLastEnd.acfol.Left, segmentXLastEnd.acfol.Right);
            }
            else if (scaleCutB == null)
            {
                if (segmentXLastStart != null)
                {
                    right = (float)this.m_axisX.mhwps(segmentXLastStart.acfog, segmentXLastStart.acfoi, segmentXLastStart.acfoj, this.m_boundsAxisValues.m_dXMax, this.m_axisX.m_stateCurrent.m_dAxisXSmallChange, segmentXLastStart.acfol.Width, segmentXLastStart.acfol.Left, segmentXLastStart.acfol.Right);
                }
                else
                {
                    right = (float)this.m_axisX.mhwps(segment.acfog, segment.acfoi, segment.acfoj, this.m_boundsAxisValues.m_dXMax, this.m_axisX.m_stateCurrent.m_dAxisXSmallChange, segment.acfol.Width, segment.acfol.Left, segment.acfol.Right);
                }
            }
            else
            {
                if (bScaleCutB == true)
                {
                    right = this.GetScaleBreakCoord(this.m_boundsAxisValues.m_dXMax);
                }
                else
                {
                    right = float.NaN;
                }
            }

            // On a reversed X axis the two pixels are swapped.
            if (this.m_axisX.m_bReversed == true)
            {
                float tempValue = right;
                right = left;
                left = tempValue;
            }

            // The box counts as rendered when both edges resolved. It is also forced on when lnjun
            // is true and the target pointer lies inside this segment's rectangle.
            this.m_bRenderedLast = float.IsNaN(left) == false && float.IsNaN(right) == false;
            minimum = segment.acfog;
            maximum = segment.acfoh;
            var pnPosition1 = this.oxbnd(minimum, maximum, offsetAmountTotalX);
            if (this.lnjun() == true)
            {
                if (this.IsInSegment(segment, pnPosition1))
                {
                    this.m_bRenderedLast = true;
                }
            }

            // The center and size come from the edge pixels; without a rendered result the method
            // returns before drawing.
            if (this.m_bRenderedLast == true)
            {
                pnCenter = new PointFloat((left + right) / 2.0f, (y + y2) / 2.0f);
                boundsSize = new SizeFloat(right - left, y2 - y);
            }
            else
            {
                return;
            }

            size = boundsSize;
            size2 = boundsSize;
            bool bottom = true;
            bool top = true;
            // lnjvz sets the top and bottom flags for the range. Drawing then goes to lnjuq, or to
            // lnjvb for irregular rendering, with identical size and clip size.
            this.lnjvz(out top, out bottom, minimum, maximum, offsetAmountTotalX);
            if (!irregular)
            {
                this.lnjuq(offsetAmountTotalX, top, bottom, pnPosition1, pnCenter, size, size2);
            }
            else
            {
                this.lnjvb(offsetAmountTotalX, top, bottom, pnPosition1, pnCenter, size, size2);
            }
        }

        /// <summary>
        /// Check if a location is inside the segment's rectangle.
        /// </summary>
        /// <param name="segment">
        /// The segment.
        /// </param>
        /// <param name="annotationLocation">
        /// The location.
        /// </param>
        /// <returns>
        /// The System.Boolean.
        /// </returns>
        private bool IsInSegment(eexgc segment, PointFloat annotationLocation)
        {
            // All four comparisons are inclusive, so a point on the segment border counts as
            // inside.
            return segment.acfol.Left <= annotationLocation.X && annotationLocation.X <= segment.acfol.Right && segment.acfol.Top <= annotationLocation.Y && annotationLocation.Y <= segment.acfol.Bottom;
        }

        /// <summary>
        /// Get screen coordinate using scale cut coordinate.
        /// </summary>
        /// <param name="coord">
        /// The coord.
        /// </param>
        /// <returns>
        /// The System.Single.
        /// </returns>
        private float GetScaleBreakCoord(double coord)
        {
            // Walks the plain segment list, tracking the segment start or end value nearest to
            // coord, and returns that edge's pixel: Left for a start and Right for an end, swapped
            // when reversed. Ties go to the later edge; with segments [0,10] and [20,30] and coord
            // 15, the result is the second segment's Left. An empty list returns 0.
            var result = 0f;

            var differenceCoord = double.MaxValue;
            for (int i = 0; i < this.m_axisX.m_segments.m_listSegments.Count; i++)
            {
                double differenceCoordLast = differenceCoord;
                eexgc segment = this.m_axisX.m_segments.m_listSegments[i];
                double segmentDifferenceCoordNoIntervalStart = segment.acfog - coord;

                // Make abs value
                if (segmentDifferenceCoordNoIntervalStart < 0)
                {
                    segmentDifferenceCoordNoIntervalStart = -segmentDifferenceCoordNoIntervalStart;
                }

                if (segmentDifferenceCoordNoIntervalStart <= differenceCoord)
                {
                    differenceCoord = segmentDifferenceCoordNoIntervalStart;
                    if (this.m_axisX.m_bReversed)
                    {
                        result = segment.acfol.Right;
                    }
                    else
                    {
                        result = segment.acfol.Left;
                    }
                }

                double segmentDifferenceCoordNoIntervalEnd = segment.acfoh - coord;

                // Make abs value
                if (segmentDifferenceCoordNoIntervalEnd < 0)
                {
                    segmentDifferenceCoordNoIntervalEnd = -segmentDifferenceCoordNoIntervalEnd;
                }

                if (segmentDifferenceCoordNoIntervalEnd <= differenceCoord)
                {
                    differenceCoord = segmentDifferenceCoordNoIntervalEnd;

                    if (this.m_axisX.m_bReversed)
                    {
                        result = segment.acfol.Left;
                    }
                    else
                    {
                        result = segment.acfol.Right;
                    }
                }

                if (differenceCoordLast < differenceCoord)
                {
                    break;
                }
            }

            return result;
        }

        /// <summary>
        /// Get render positions and sizes of the annotation.
        /// </summary>
        /// <param name="minimum">
        /// X minimum boundary in axis values.
        /// </param>
        /// <param name="maximum">
        /// X maximum boundary in axis values.
        /// </param>
        /// <param name="offsetAmountTotalX">
        /// Sweep page.
        /// </param>
        /// <param name="position">
        /// Target position.
        /// </param>
        /// <param name="positionClip">
        /// Annotation position.
        /// </param>
        /// <param name="size">
        /// The size.
        /// </param>
        /// <param name="sizeClip">
        /// The clip size.
        /// </param>
        /// <param name="bCalibrate">
        /// True to recalculate positions from stored axis values.
        /// </param>
        internal override void oxbnl(
            double minimum,
            double maximum,
            int offsetAmountTotalX,
            out PointFloat position,
            out PointFloat positionClip,
            out SizeFloat size,
            out SizeFloat sizeClip,
            bool bCalibrate = false)
        {
            // The target, the box center and the size are computed first; the clip size is the
            // same as the size.
            position = this.oxbnd(minimum, maximum, offsetAmountTotalX);
            positionClip = this.oxbne(minimum, maximum, offsetAmountTotalX);
            size = this.oxbng(minimum, maximum, offsetAmountTotalX);
            sizeClip = size;

            if (this.m_axisX != null && this.m_axisY != null)
            {
                // Without calibration, screen-based positions are saved as axis values. With
                // calibration, those saved values are converted back to pixels through the current
                // axis mapping.
                if (bCalibrate == false)
                {
                    double x2, y2;
                    if (this.m_locationCoordSystem == CoordinateSystem.ScreenCoordinates)
                    {
                        this.m_axisX.mhwpu((int)positionClip.X, out x2, false);
                        this.m_axisY.egjfe(positionClip.Y, out y2);
                        this.m_pnLocationValueBeforeCalibrate.X = x2;
                        this.m_pnLocationValueBeforeCalibrate.Y = y2;
                    }

                    if (this.m_targetCoordSystem == AnnotationTargetCoordinates.ScreenCoordinates)
                    {
                        this.m_axisX.mhwpu((int)position.X, out x2, false);
                        this.m_pnTargetValueBeforeCalibrate.X = x2;
                        this.m_axisY.egjfe(position.Y, out y2);
                        this.m_pnTargetValueBeforeCalibrate.Y = y2;
                    }
                }
                else
                {
                    if (this.m_locationCoordSystem == CoordinateSystem.ScreenCoordinates)
                    {
                        positionClip.X = this.m_axisX.mhwpr(this.m_pnLocationValueBeforeCalibrate.X, false, null);
                        positionClip.Y = this.m_axisY.egjfl(this.m_pnLocationValueBeforeCalibrate.Y);
                    }
                    else if (this.m_locationCoordSystem == CoordinateSystem.RelativeCoordinatesToTarget)
                    {
                        // In relative mode the target's current value is saved first. The target
                        // branch below then reads it back when the target also uses screen
                        // coordinates.
                        double x2;
                        this.m_axisX.mhwpu((int)position.X, out x2, false);
                        this.m_pnTargetValueBeforeCalibrate.X = x2;
                        double y2;
                        this.m_axisY.egjfe(position.Y, out y2);
                        this.m_pnTargetValueBeforeCalibrate.Y = y2;
                    }

                    if (this.m_targetCoordSystem == AnnotationTargetCoordinates.ScreenCoordinates)
                    {
                        position.X = this.m_axisX.mhwpr(this.m_pnTargetValueBeforeCalibrate.X, false, null);
                        position.Y = this.m_axisY.egjfl(this.m_pnTargetValueBeforeCalibrate.Y);
                    }
                }
            }
        }
    }
}
