/*
 * Implements a chart cursor drawn as a vertical line at an X-axis value. The user can drag it with
 * the mouse, and it can snap to the nearest data point of the tracked series that share its X
 * axis. Each public dependency property has a changed callback that copies the new value into an
 * internal m_ field and calls NotifyChanged, and the rest of the class reads those fields instead
 * of calling GetValue. During a drag, OnUserInteraction converts the mouse X to an axis value,
 * optionally replaces it with the X of the nearest series point, and passes it to SetValueAtXAxis.
 * SetValueAtXAxis stores the value, raises PositionChanged and notifies the owner. Hit testing in
 * IsPositionOver uses the stored draw rectangles, and both constructors install a default line
 * style and tracking-point style.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Windows;

using Arction.Wpf.ChartingMVVM.Axes;
using Arction.Wpf.ChartingMVVM.SeriesXY;

using Arction.RenderingDefinitions;
using Arction.RenderingEngine;

namespace Arction.Wpf.ChartingMVVM.Views.ViewXY
{
    /// <summary>
    /// Line series cursor allows tracking and evaluating line series values.
    /// </summary>
    [Serializable]
    [Description("Line series cursor allows tracking and evaluating line series values.")]
    public class LineSeriesCursor : DraggableObject, IDisposable
    {
        #region Data and properties 

        /// <summary>
        /// Index of X axis assigned to this cursor. This is a dependency property.
        /// </summary>
        [Description("Gets or sets index of X axis assigned to this cursor. This is a dependency property.")]
        [System.ComponentModel.DefaultValue(0)]
        public int AssignXAxisIndex
        {
            get
            {
                return (int)GetValue(AssignXAxisIndexProperty);
            }
            set
            {
                // SetValue runs AssignXAxisIndex_PropertyChanged, which resolves the index to an
                // axis object through SetAssignXAxisIndex.
                SetValue(AssignXAxisIndexProperty, value);
            }
        }

        /// <summary>
        /// Internal mirror of AssignXAxisIndex. The value -1 means no axis is assigned, and the
        /// owner-aware constructor stores -1 when IndexOf cannot find the given axis.
        /// </summary>
        internal int m_iAssignXAxisIndex = 0;

        /// <summary>
        /// Line style. This is a dependency property.
        /// </summary>
        [Description("Gets or sets line style. This is a dependency property.")]
        public LineStyle LineStyle
        {
            get
            {
                return (LineStyle)GetValue(LineStyleProperty);
            }
            set
            {
                SetValue(LineStyleProperty, value);
            }
        }

        /// <summary>
        /// Style instance owned by this cursor: it is re-parented with SetOwner, replaced by a
        /// default when set to null, and disposed in Dispose.
        /// </summary>
        internal LineStyle m_lineStyle;

        /// <summary>
        /// Value that indicates if draw haircross horizontal line as 1px width, otherwise as wide as vertical. This is a dependency property.
        /// </summary>
        [Description("Gets or sets if draw haircross horizontal line as 1px width, otherwise as wide as vertical. This is a dependency property.")]
        [System.ComponentModel.DefaultValue(false)]
        public bool ThinHairCross
        {
            get
            {
                return (bool)GetValue(ThinHairCrossProperty);
            }
            set
            {
                SetValue(ThinHairCrossProperty, value);
            }
        }

        /// <summary>
        /// Internal mirror of ThinHairCross, kept in step by ThinHairCross_PropertyChanged.
        /// </summary>
        internal bool m_bThinHairCross = false;

        /// <summary>
        /// Value that indicates if use cursor and dataseries colors or just cursor color for haircross. This is a dependency property.
        /// </summary>
        [Description("Gets or sets if use cursor and dataseries colors or just cursor color for haircross. This is a dependency property.")]
        [System.ComponentModel.DefaultValue(false)]
        public bool HairCrossColorMixing
        {
            get
            {
                return (bool)GetValue(HairCrossColorMixingProperty);
            }
            set
            {
                SetValue(HairCrossColorMixingProperty, value);
            }
        }

        /// <summary>
        /// Internal mirror of HairCrossColorMixing, kept in step by
        /// HairCrossColorMixing_PropertyChanged.
        /// </summary>
        internal bool m_bHairCrossColorMixing = false;

        /// <summary>
        /// Not serialized, so after deserialization it holds 0 until it is next assigned.
        /// </summary>
        [NonSerialized]
        internal int m_iMouseYPrevious;

        /// <summary>
        /// Set from the current mouse X at the start of each drag event, before the new position is
        /// computed.
        /// </summary>
        [NonSerialized]
        internal int m_iMouseXPrevious;

        /// <summary>
        /// Not serialized. If it is set, Dispose releases it, and Dispose always leaves it null.
        /// </summary>
        [NonSerialized]
        internal DrawData m_drawDataCrossHair;

        /// <summary>
        /// X value. This is a dependency property.
        /// </summary>
        [Description("Gets or sets X value. This is a dependency property.")]
        [System.ComponentModel.DefaultValue(typeof(double), @"0")]
        public double ValueAtXAxis
        {
            get
            {
                return (double)GetValue(ValueAtXAxisProperty);
            }
            set
            {
                SetValue(ValueAtXAxisProperty, value);
            }
        }

        /// <summary>
        /// Current cursor X in axis units. SetValueAtXAxisInternal always writes it together with
        /// the dependency property, and SetValueAtXAxis compares against it to skip unchanged
        /// values.
        /// </summary>
        internal double m_dXValue;

        /// <summary>
        /// Screen rectangle of the cursor line. IsPositionOver tests it, widening only the X edges
        /// by the grab padding.
        /// </summary>
        [NonSerialized]
        internal RectangleRD m_drawRectangle;

        /// <summary>
        /// Predicate functor that the control calls to check if a given series is valid in the cursor tracking scenario. Functor allows controlling which series are to be tracked by the cursor.
        /// </summary>
        public Predicate<ITrackable> TrackLineSeries { get; set; }

        /// <summary>
        /// Function delegate used to evaluate LineSeriesCursor value in ValueAtXAxis. The Func must be set to static member function and use the argument ITrackable that provides access to series data arrays. 
        /// </summary>
        public Func<ITrackable, LineSeriesCoordinateSolveResult?> SolveYValue { get; set; }

        /// <summary>
        /// Owner view.
        /// </summary>
        [Browsable(false)]
        [Description("Owner view.")]
        public ViewXY OwnerView
        {
            // The 'as' cast yields null when the owner is not a ViewXY.
            get
            {
                return m_owner as ViewXY;
            }
        }

        /// <summary>
        /// Cursor style. This is a dependency property.
        /// </summary>
        [Description("Gets or sets cursor style. This is a dependency property.")]
        [System.ComponentModel.DefaultValue(CursorStyle.PointTracking)]
        public CursorStyle Style
        {
            get
            {
                return (CursorStyle)GetValue(StyleProperty);
            }
            set
            {
                SetValue(StyleProperty, value);
            }
        }

        /// <summary>
        /// Internal mirror of Style, kept in step by Style_PropertyChanged.
        /// </summary>
        internal CursorStyle m_enumStyle = CursorStyle.PointTracking;

        /// <summary>
        /// Tracking point style. This is a dependency property.
        /// </summary>
        [Description("Gets or sets tracking point style. This is a dependency property.")]
        public PointShapeStyle TrackPoint
        {
            get
            {
                return (PointShapeStyle)GetValue(TrackPointProperty);
            }
            set
            {
                SetValue(TrackPointProperty, value);
            }
        }

        /// <summary>
        /// Tracking-point style owned by this cursor, managed like m_lineStyle: a null assignment
        /// is replaced by the default from InitializeProperties.
        /// </summary>
        internal PointShapeStyle m_pointStyle;

        /// <summary>
        /// Value that indicates if is use full cursor height. This is a dependency property.
        /// </summary>
        [Description("Gets or sets is use full cursor height. This is a dependency property.")]
        [System.ComponentModel.DefaultValue(false)]
        public bool FullHeight
        {
            get
            {
                return (bool)GetValue(FullHeightProperty);
            }
            set
            {
                SetValue(FullHeightProperty, value);
            }
        }

        /// <summary>
        /// Internal mirror of FullHeight, kept in step by FullHeight_PropertyChanged.
        /// </summary>
        internal bool m_bFullHeight = false;

        /// <summary>
        /// Value that indicates if moving the cursor, jumps the cursor to neareast series point. This is a dependency property.
        /// </summary>
        [Description("Gets or sets if moving the cursor, jumps the cursor to neareast series point. This is a dependency property.")]
        [System.ComponentModel.DefaultValue(false)]
        public bool SnapToPoints
        {
            get
            {
                return (bool)GetValue(SnapToPointsProperty);
            }
            set
            {
                SetValue(SnapToPointsProperty, value);
            }
        }

        /// <summary>
        /// Internal mirror of SnapToPoints. When true, OnUserInteraction searches series for the
        /// nearest point during a drag.
        /// </summary>
        internal bool m_bSnapToPoints = false;

        /// <summary>
        /// Value that indicates if cursor style is set to 'TrackSeries', and multiple series values hit on same cursor X position, adjusts series tracking horizontal line height to match the minimum and maximum value on current cursor position. This is a dependency property.
        /// </summary>
        [Description("Gets or sets if cursor style is set to 'TrackSeries', and multiple series values hit on same cursor X position, adjusts series tracking horizontal line height to match the minimum and maximum value on current cursor position. This is a dependency property.")]
        [System.ComponentModel.DefaultValue(false)]
        public bool IndicateTrackingYRange
        {
            get
            {
                return (bool)GetValue(IndicateTrackingYRangeProperty);
            }
            set
            {
                SetValue(IndicateTrackingYRangeProperty, value);
            }
        }

        /// <summary>
        /// Internal mirror of IndicateTrackingYRange, kept in step by its changed callback.
        /// </summary>
        internal bool m_bIndicateTrackYRange = false;

        /// <summary>
        /// Extra hit-test rectangles checked by IsPositionOver. The field is not serialized, so
        /// OnDeserialized recreates it: deserialization runs no field initializers and would
        /// otherwise leave it null for the foreach there.
        /// </summary>
        [NonSerialized]
        internal List<RectangleRD> m_drawTrackingYRangeRectangles = new List<RectangleRD>();

        /// <summary>
        /// Value that indicates if cursor is visible or not. This is a dependency property.
        /// </summary>
        [Description("Gets or sets if cursor is visible or not. This is a dependency property.")]
        [System.ComponentModel.DefaultValue(true)]
        public bool Visible
        {
            get
            {
                return (bool)GetValue(VisibleProperty);
            }
            set
            {
                SetValue(VisibleProperty, value);
            }
        }

        /// <summary>
        /// Value that indicates if cursor is behind series or front. This is a dependency property.
        /// </summary>
        [Description("Gets or sets if cursor is behind series or front. This is a dependency property.")]
        [System.ComponentModel.DefaultValue(false)]
        public bool Behind
        {
            get
            {
                return (bool)GetValue(BehindProperty);
            }
            set
            {
                SetValue(BehindProperty, value);
            }
        }

        /// <summary>
        /// Internal mirror of Behind, kept in step by Behind_PropertyChanged.
        /// </summary>
        internal bool m_bBehind = false;

        /// <summary>
        /// This is a dependency property.
        /// </summary>
        [Description("Gets or sets grab padding, which is used to widen the active area. The area is widened on both sides the specified amount. This is a dependency property.")]
        [System.ComponentModel.DefaultValue(1.0)]
        public double GrabPadding
        {
            get
            {
                return (double)GetValue(GrabPaddingProperty);
            }
            set
            {
                SetValue(GrabPaddingProperty, value);
            }
        }

        /// <summary>
        /// Internal mirror of GrabPadding. CoerceGrabPadding clamps the dependency property value
        /// to 0..50 before it reaches this field.
        /// </summary>
        internal double m_dMouseGrabPadding = 1.0;

        #endregion

        #region Data and properties

        /// <summary>
        /// Constructor.
        /// </summary>
        [Description("Constructor.")]
        public LineSeriesCursor(ViewXY owner, AxisX axisX)
            : base(owner)
        {
            // The axis object is stored directly here; the index below is only derived from it.
            m_xAxis = axisX;
            // The index is looked up only when the view itself has an owner, so a detached view
            // leaves the index at its default of 0 while m_xAxis already holds the given axis.
            if (owner.m_owner != null)
            {
                if (owner.m_listXAxes != null) m_iAssignXAxisIndex = owner.m_listXAxes.IndexOf(axisX); else m_iAssignXAxisIndex = -1;
            }
            // Both constructors end here, so every instance starts with non-null default line and
            // point styles.
            Initialize();
        }

        /// <summary>
        /// Parameterless form used by CreateInstanceCore. It has no axis, and the axis is resolved
        /// later from the stored index in SetOwner.
        /// </summary>
        public LineSeriesCursor()
            : base()
        {
            Initialize();
        }

        /// <summary>
        /// Order does not matter here: the two steps build independent style objects.
        /// </summary>
        private void Initialize()
        {
            InitializeData();
            InitializeProperties();
        }

        /// <summary>
        /// Builds the default line style, using the crosshair color at width 5. Both the internal
        /// fields and the style's own dependency properties are set, so the two views of the style
        /// agree.
        /// </summary>
        private void InitializeData()
        {
            m_lineStyle = new LineStyle(this);
            ChartTools.SetColor(ref m_lineStyle.m_colorCalc, ExtensionsClass.ToColorRD(DefaultColors.CrosshairColor), ref m_lineStyle.m_colorUI);
            m_lineStyle.m_dWidth = 5.0;
            m_lineStyle.SetCurrentValue(LineStyle.ColorProperty, m_lineStyle.m_colorUI);
            m_lineStyle.SetCurrentValue(LineStyle.WidthProperty, (double)m_lineStyle.m_dWidth);

            // SetCurrentValue runs LineStyle_PropertyChanged. That callback sees that m_lineStyle
            // already equals the new value and returns, so it does not recurse back into
            // SetLineStyle.
            SetCurrentValue(LineStyleProperty, m_lineStyle);
        }

        /// <summary>
        /// Builds the default tracking point: a 16 by 16 cross rotated 45 degrees with no border,
        /// colored black and white at alpha 150 of 255.
        /// </summary>
        private void InitializeProperties()
        {
            m_pointStyle = new PointShapeStyle(this);
            m_pointStyle.m_enumShape = Shape.Cross;
            m_pointStyle.m_dAngle = 45;
            m_pointStyle.m_dBorderWidth = 0;
            m_pointStyle.m_dHeight = 16;
            m_pointStyle.m_dWidth = 16;

            ChartTools.SetColor(ref m_pointStyle.m_color1Calc, ColorRD.FromArgb(150, ColorRD.Black), ref m_pointStyle.m_color1UI);
            ChartTools.SetColor(ref m_pointStyle.m_color2Calc, ColorRD.FromArgb(150, ColorRD.White), ref m_pointStyle.m_color2UI);

            m_pointStyle.SetCurrentValue(PointShapeStyle.ShapeProperty, m_pointStyle.m_enumShape);
            m_pointStyle.SetCurrentValue(PointShapeStyle.AngleProperty, m_pointStyle.m_dAngle);
            m_pointStyle.SetCurrentValue(PointShapeStyle.BorderWidthProperty, m_pointStyle.m_dBorderWidth);
            m_pointStyle.SetCurrentValue(PointShapeStyle.HeightProperty, m_pointStyle.m_dHeight);
            m_pointStyle.SetCurrentValue(PointShapeStyle.WidthProperty, m_pointStyle.m_dWidth);
            m_pointStyle.SetCurrentValue(PointShapeStyle.Color1Property, m_pointStyle.m_color1UI);
            m_pointStyle.SetCurrentValue(PointShapeStyle.Color2Property, m_pointStyle.m_color2UI);

            // As with the line style, the changed callback returns early because m_pointStyle
            // already holds this instance.
            SetCurrentValue(TrackPointProperty, m_pointStyle);
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        [Description("Clean up any resources being used.")]
        protected override void Dispose(bool disposing)
        {
            // Owned sub-objects are disposed only on an explicit dispose. The references below are
            // cleared in either case.
            if (disposing)
            {
                if (m_pointStyle != null) m_pointStyle.Dispose();
                if (m_lineStyle != null) m_lineStyle.Dispose();
                if (m_drawTrackingYRangeRectangles != null) m_drawTrackingYRangeRectangles.Clear();
                if (m_drawDataCrossHair != null) m_drawDataCrossHair.Dispose();
            }

            m_pointStyle = null;
            m_lineStyle = null;
            m_drawTrackingYRangeRectangles = null;
            m_drawDataCrossHair = null;

            // The base class is disposed last, after this cursor's own references are released.
            base.Dispose(disposing);
        }

        /// <summary>
        /// Runs after deserialization to recreate fields that are not serialized, because no
        /// constructor or initializer runs in that path.
        /// </summary>
        [OnDeserialized]
        protected void OnDeserialized(StreamingContext context) // Initialize non-serialized variables.
        {
            m_drawTrackingYRangeRectangles = new List<RectangleRD>();
        }
        #endregion

        #region Set methods

        /// <summary>
        /// When the cursor is attached to a valid internal node, this resolves the index to an
        /// axis: -1 clears the axis, an index inside the view's X-axis list selects that axis, and
        /// anything else throws before the field is updated. With three axes, index 2 selects the
        /// third axis and index 3 throws. When not attached, only the index is stored, and SetOwner
        /// resolves it later.
        /// </summary>
        private void SetAssignXAxisIndex(int iIndex)
        {
            if (ExtensionsClass.IsValid(m_internal, false))
            {
                AxisX pNext = m_xAxis;
                if (iIndex == -1)
                {
                    m_xAxis = null;
                }
                else if (iIndex >= 0 && iIndex < (m_internal.m_viewXY.m_listXAxes != null ? m_internal.m_viewXY.m_listXAxes.Count : 0))
                {
                    m_xAxis = m_internal.m_viewXY.m_listXAxes[(int)iIndex];
                }
                else throw new Exception(@"Index out of range!");

                m_iAssignXAxisIndex = iIndex;
                // The owner is notified only when the axis object actually changes, not when the
                // index is merely reassigned.
                if (m_xAxis != pNext)
                {
                    Notify(this, this, 0u, "");
                }
            }
            else
            {
                m_iAssignXAxisIndex = iIndex;
            }
        }

        /// <summary>
        /// A null assignment is replaced with a fresh default by InitializeData, so m_lineStyle is
        /// never left null after this call.
        /// </summary>
        private void SetLineStyle(LineStyle nextLineStyle)
        {
            m_lineStyle = nextLineStyle;
            if (m_lineStyle != null) m_lineStyle.SetOwner(this); else InitializeData();
        }

        /// <summary>
        /// Clearing m_bDoSnappingOnUpdate first means any value set through here cancels a pending
        /// snap. The drag code sets the flag again after its call. Nothing happens when the value
        /// is equal to m_dXValue.
        /// </summary>
        private void SetValueAtXAxis(double dNext)
        {
            m_bDoSnappingOnUpdate = false;
            if (m_dXValue != dNext)
            {
                // SetCurrentValue inside this call re-enters ValueAtXAxis_PropertyChanged and then
                // this method with the same value. That nested call only clears the snap flag and
                // returns, because m_dXValue already matches.
                SetValueAtXAxisInternal(dNext);

                uint uiVisualStateChangeFlags = 0;

                bool bCancelRendering = false;
                // PositionChanged is raised only when the cursor is attached and has handlers. A
                // handler can set CancelRendering on the shared args object, and the value is read
                // back afterwards.
                if (ExtensionsClass.IsValid(m_internal, false) && PositionChanged != null)
                {
                    PositionChangedEventArgs ee = new PositionChangedEventArgs();
                    ee.CancelRendering = bCancelRendering;
                    ee.NewValue = m_dXValue;
                    ee.Cursor = this;
                    PositionChanged(this, ee);
                    bCancelRendering = ee.CancelRendering;
                }

                // A cancel request from a handler adds bit 32768 to the flags passed to Notify.
                // Otherwise the flags stay 0.
                if (bCancelRendering) uiVisualStateChangeFlags |= 32768u;
                Notify(this, this, uiVisualStateChangeFlags, "");
            }
        }

        /// <summary>
        /// Updates the stored value and the dependency property without raising PositionChanged or
        /// calling Notify.
        /// </summary>
        internal void SetValueAtXAxisInternal(double value)
        {
            m_dXValue = value;
            SetCurrentValue(ValueAtXAxisProperty, value);
        }

        /// <summary>
        /// A null assignment is replaced by the default from InitializeProperties, mirroring
        /// SetLineStyle.
        /// </summary>
        private void SetTrackPoint(PointShapeStyle nextPointStyle)
        {
            m_pointStyle = nextPointStyle;
            if (m_pointStyle != null) m_pointStyle.SetOwner(this); else InitializeProperties();
        }
        #endregion
        #region Functional methods

        #region IChartNodeInt implementation (actions triggered by node events)

        /// <summary>
        /// Set subnode owners.
        /// </summary>
        [Description("Set subnode owners.")]
        internal override bool SetOwner(IChartNodeInt owner)
        {
            // The result is true if the base or either owned style reports a change, and callers
            // use it to decide whether to notify.
            bool bNotify = base.SetOwner(owner);

            if (m_pointStyle != null) bNotify |= m_pointStyle.SetOwner(this);
            if (m_lineStyle != null) bNotify |= m_lineStyle.SetOwner(this);

            // Reconciles the axis with the view once the cursor is attached. With no axis, it
            // resolves the stored index, and an out-of-range index simply leaves the axis null
            // without throwing. An axis that is no longer in the view's list makes the cursor set
            // AssignXAxisIndex to -1.
            if (ExtensionsClass.IsValid(m_internal, false) && m_internal.m_viewXY != null)
            {
                ViewXY pView = m_internal.m_viewXY;

                if (m_xAxis == null)
                {
                    if (m_xAxis == null)
                    {
                        if (m_iAssignXAxisIndex >= 0 && m_iAssignXAxisIndex < (pView.m_listXAxes != null ? pView.m_listXAxes.Count : 0))
                        {
                            m_xAxis = pView.m_listXAxes[(int)m_iAssignXAxisIndex];
                        }
                    }
                }
                else
                {
                    if ((pView.m_listXAxes != null ? pView.m_listXAxes.IndexOf(m_xAxis) : -1) < 0)
                    {
                        // This goes through the dependency property, so
                        // AssignXAxisIndex_PropertyChanged and SetAssignXAxisIndex run as for any
                        // other assignment.
                        AssignXAxisIndex = -1;
                    }
                }
            }

            return bNotify;
        }
        #endregion

        #region Mouse interaction
        /// <summary>
        /// Check if mouse is over.
        /// </summary>
        public override bool IsPositionOver(int x, int y, bool useDIP = false)
        {
            // Converts device-independent coordinates to client pixels first, so both hit tests
            // below compare in the same units.
            if (useDIP) UserInteractiveObject.CalculateRelativeClientPointFromDIP(ref x, ref y);
            bool isOver = false;
            // The bounds are inclusive, and only X is widened by the grab padding. With X=100,
            // width 5 and padding 1, any x from 99 to 106 hits, as long as y lies within the
            // rectangle.
            if (x >= m_drawRectangle.X - m_dMouseGrabPadding && x <= m_drawRectangle.Right + m_dMouseGrabPadding && y >= m_drawRectangle.Y && y <= m_drawRectangle.Bottom)
            {
                isOver = true;
            }
            else
            {
                isOver = false;
                // The tracking Y-range rectangles are tested without padding, and any one match
                // counts as a hit.
                foreach (RectangleRD rect in m_drawTrackingYRangeRectangles)
                {
                    if (x >= rect.X && x <= rect.Right && y >= rect.Y && y <= rect.Bottom)
                    {
                        isOver = true;
                    }
                }
            }

            return isOver;
        }

        /// <summary>
        /// Mouse device event.
        /// </summary>
        internal override bool OnUserInteraction(UserInteractiveDeviceEventArgs e, UserInteractiveDeviceEventType eventType, AllocationAreaReturn allocationAreaReturn, bool isComplete, bool useDIP, bool relativePoints)
        {
            // A cursor that is detached, has no view, is hidden or has interaction disabled
            // ignores the event and reports it unhandled.
            if (m_internal == null || m_internal.m_viewXY == null || m_bUserInteraction == false || !m_bVisible) return false;

            // The base class updates m_eInteractionState and the mouse position, and this method
            // reads both afterwards.
            bool handled = base.OnUserInteraction(e, eventType, allocationAreaReturn, true, useDIP, relativePoints);

            if (m_eInteractionState == InteractionState.Drag)
            {
                bool bNeedNotify = false;
                // The previous mouse X is recorded before the new position is computed.
                m_iMouseXPrevious = m_iMouseX;
                // When Y updating is off, a click, double click or button release ends the drag.
                // The state returns to Idle and the method exits without moving the cursor.
                if (m_bUpdateYValue == false)
                {
                    if (eventType == UserInteractiveDeviceEventType.ButtonClicked || eventType == UserInteractiveDeviceEventType.ButtonDoubleClicked || eventType == UserInteractiveDeviceEventType.ButtonUp)
                    {
                        m_eInteractionState = InteractionState.Idle;
                        m_bVisualStateChanged = true;
                        return true;
                    }
                }

                handled = true;

                // Saved so the code at the end can tell whether the X value moved.
                double iPreviousXValue = m_dXValue;
                // Any exception in this block is caught and ignored. For example, with no assigned
                // X axis the conversion below fails, and the cursor keeps its previous value.
                try
                {
                    // Converts the mouse pixel X to an X-axis value. Without snapping, or when no
                    // series solves, this is the new cursor value.
                    m_xAxis.CoordToValue(m_iMouseX, out double dcoordNext, false);

                    // Defaults to the current value, so if the nearest series matches none of the
                    // type branches below, the cursor stays where it is.
                    double dWantedXValue = m_dXValue;
                    if (m_bSnapToPoints)
                    {
                        // Starts at Int32.MaxValue so the first solved pixel distance always
                        // becomes the minimum.
                        float minDistance = Int32.MaxValue;
                        SeriesBaseXY nearestSeries = null;
                        LineSeriesCoordinateSolveResult nearestResult = new LineSeriesCoordinateSolveResult();
                        nearestResult.MinIndex = 0;
                        // Placeholder result that is replaced as soon as any non-digital series
                        // solves.
                        nearestResult.PointCount = Int32.MinValue;
                        bool computed = false;

                        // Line series and high-low series are gathered into one list and searched
                        // together.
                        var series = m_internal.m_viewXY.GetAllLineSeries();
                        foreach (var hlSeries in m_internal.m_viewXY.GetAllHighLowSeries())
                        {
                            series.Add(hlSeries);
                        }

                        foreach (PointLineSeriesBase pls in series)
                        {
                            // Only trackable series with cursor tracking enabled and the same X
                            // axis as this cursor take part.
                            if (pls is ITrackable && pls.m_bEnableCursorTracking && pls.m_xAxis == m_xAxis)
                            {
                                // This starts as a non-null default struct, so .Value is available
                                // even when the series does not implement the solver interface.
                                LineSeriesCoordinateSolveResult? solveResult = default(LineSeriesCoordinateSolveResult);

                                if (pls is ISingleLineSeriesSolveResultReturningSeries result)
                                {
                                    solveResult = result.SolveYCoordAtXCoord(m_iMouseX, false);
                                }

                                // A SolveStatus of 0 is treated as a successful solve.
                                if (solveResult.Value.SolveStatus == 0)
                                {
                                    computed = true;
                                    // A change of the tracked point index requests a redraw even
                                    // when the cursor X itself does not move.
                                    if (pls.m_iCursorTrackedMinIndex != solveResult.Value.MinIndex)
                                    {
                                        bNeedNotify = true;
                                        pls.m_iCursorTrackedMinIndex = solveResult.Value.MinIndex;
                                    }
                                    // Distance in pixels between the mouse and the nearest data
                                    // point. Because the test is strict, an earlier series wins
                                    // ties.
                                    float currDistance = Math.Abs(m_iMouseX - solveResult.Value.NearestX);
                                    if (currDistance < minDistance)
                                    {
                                        minDistance = currDistance;
                                        nearestSeries = pls;
                                        nearestResult = solveResult.Value;
                                    }
                                }
                            }
                        }

                        // Sample data block series go through the same nearest-point search. On a
                        // failed solve their tracked index is reset to -1.
                        if (m_internal.m_viewXY.m_listSampleDataBlockSeries != null && 0 < m_internal.m_viewXY.m_listSampleDataBlockSeries.Count)
                        {
                            foreach (SampleDataBlockSeries pls in m_internal.m_viewXY.m_listSampleDataBlockSeries)
                            {
                                if (pls.m_bEnableCursorTracking && pls.m_xAxis == m_xAxis)
                                {
                                    LineSeriesCoordinateSolveResult solveResult = pls.SolveYCoordAtXCoord(m_iMouseX, false);
                                    if (solveResult.SolveStatus == 0)
                                    {
                                        computed = true;
                                        if (pls.m_iCursorTrackedMinIndex != solveResult.MinIndex)
                                        {
                                            bNeedNotify = true;
                                            pls.m_iCursorTrackedMinIndex = solveResult.MinIndex;
                                        }
                                        float currDistance = Math.Abs(m_iMouseX - solveResult.NearestX);
                                        if (currDistance < minDistance)
                                        {
                                            minDistance = currDistance;
                                            nearestSeries = pls;
                                            nearestResult = solveResult;
                                        }
                                    }
                                    else
                                    {
                                        pls.m_iCursorTrackedMinIndex = -1;
                                    }
                                }
                            }
                        }
                        // Lite line series use the same search and the same reset to -1 on a
                        // failed solve.
                        if (m_internal.m_viewXY.m_listLiteLineSeries != null && 0 < m_internal.m_viewXY.m_listLiteLineSeries.Count)
                        {
                            foreach (LiteLineSeries pls in m_internal.m_viewXY.m_listLiteLineSeries)
                            {
                                if (pls.m_bEnableCursorTracking && pls.m_xAxis == m_xAxis)
                                {
                                    LineSeriesCoordinateSolveResult solveResult = pls.SolveYCoordAtXCoord(m_iMouseX, false);
                                    if (solveResult.SolveStatus == 0)
                                    {
                                        computed = true;
                                        if (pls.m_iCursorTrackedMinIndex != solveResult.MinIndex)
                                        {
                                            bNeedNotify = true;
                                            pls.m_iCursorTrackedMinIndex = solveResult.MinIndex;
                                        }
                                        float currDistance = Math.Abs(m_iMouseX - solveResult.NearestX);
                                        if (currDistance < minDistance)
                                        {
                                            minDistance = currDistance;
                                            nearestSeries = pls;
                                            nearestResult = solveResult;
                                        }
                                    }
                                    else
                                    {
                                        pls.m_iCursorTrackedMinIndex = -1;
                                    }
                                }
                            }
                        }

                        // Digital series return a separate result type, kept in digiLineResult. A
                        // digital winner does not update nearestResult.
                        DigitalLineSeriesCoordinateSolveResult digiLineResult = new DigitalLineSeriesCoordinateSolveResult();
                        digiLineResult.MinIndex = -1;
                        if (m_internal.m_viewXY.m_listDigitalLineSeries != null && 0 < m_internal.m_viewXY.m_listDigitalLineSeries.Count)
                        {
                            foreach (DigitalLineSeries pls in m_internal.m_viewXY.m_listDigitalLineSeries)
                            {
                                if (pls.m_bEnableCursorTracking && pls.m_xAxis == m_xAxis)
                                {
                                    // Digital series solve with their own method and store the
                                    // index in m_lDigitalCursorTrackedMinIndex.
                                    DigitalLineSeriesCoordinateSolveResult solveResult = pls.SolveDigitalYCoordAtXCoord(m_iMouseX, false);
                                    if (solveResult.SolveStatus == 0)
                                    {
                                        computed = true;
                                        if (pls.m_lDigitalCursorTrackedMinIndex != solveResult.MinIndex)
                                        {
                                            bNeedNotify = true;
                                            pls.m_lDigitalCursorTrackedMinIndex = solveResult.MinIndex;
                                        }
                                        float currDistance = Math.Abs(m_iMouseX - solveResult.NearestX);
                                        if (currDistance < minDistance)
                                        {
                                            minDistance = currDistance;
                                            nearestSeries = pls;
                                            digiLineResult = solveResult;
                                        }
                                    }
                                    else
                                    {
                                        pls.m_lDigitalCursorTrackedMinIndex = -1;
                                    }
                                }
                            }
                        }

                        // Converts the winning series' point index into an X value, with one
                        // branch per series type for how that type stores its points.
                        if (computed)
                        {
                            if (nearestSeries is HighLowSeriesBase)
                            {
                                dWantedXValue = (nearestSeries as HighLowSeriesBase).m_points[nearestResult.MinIndex].X;
                            }
                            else if (nearestSeries is FreeformPointLineSeries)
                            {
                                dWantedXValue = (nearestSeries as FreeformPointLineSeries).m_aPoints[nearestResult.MinIndex].X;
                            }
                            else if (nearestSeries is PointLineSeries)
                            {
                                PointLineSeries pls = nearestSeries as PointLineSeries;
                                // Error-point data is stored in a separate array, so the index is
                                // read from m_pointsWithErrors.
                                if (pls.m_pointsType == PointsType.ErrorPoints)
                                {
                                    dWantedXValue = pls.m_pointsWithErrors[nearestResult.MinIndex].X;
                                }
                                else
                                {
                                    dWantedXValue = pls.m_points[nearestResult.MinIndex].X;
                                }
                            }
                            else if (nearestSeries is SampleDataSeries)
                            {
                                SampleDataSeries pls = nearestSeries as SampleDataSeries;
                                // The X value is derived from time: first timestamp plus index
                                // divided by sampling frequency. With a first timestamp of 10,
                                // index 50 and 100 Hz, the cursor snaps to 10.5.
                                dWantedXValue = pls.m_dFirstSampleTimeStamp + (double)nearestResult.MinIndex / pls.m_dSamplingFrequency;
                            }
                            else if (nearestSeries is DigitalLineSeries)
                            {
                                DigitalLineSeries pls = nearestSeries as DigitalLineSeries;
                                int segmentCount;
                                int minIndexRetrieval;
                                PointDouble2D pt;
                                segmentCount = pls.m_segmentCount;
                                // GetPoint is seeded with the series' segment count and the
                                // segment start read at that count. The X value is used only when
                                // GetPoint returns true.
                                minIndexRetrieval = pls.m_digitalLineSegments[segmentCount];
                                bool bStackSegmentLimit = (pls.m_eLimitYToSegment != LineSegment.None) || pls.m_bLimitYToStackSegment;
                                if (pls.GetPoint(digiLineResult.MinIndex, ref segmentCount, ref minIndexRetrieval, out pt, bStackSegmentLimit, false))
                                {
                                    dWantedXValue = pt.X;
                                }
                            }
                            else
                            {
                                PointDouble2D pt;
                                if (nearestSeries is BlockSeriesBase)
                                {
                                    // Block series give their X through GetPointN. When it returns
                                    // false, the cursor keeps its current value.
                                    if ((nearestSeries as BlockSeriesBase).GetPointN(nearestResult.MinIndex, out pt))
                                    {
                                        dWantedXValue = pt.X;
                                    }
                                }
                            }
                        }
                        else
                        {
                            // When no series solved, the cursor follows the raw mouse position.
                            dWantedXValue = dcoordNext;
                        }

                        // The flag is set after the call, because SetValueAtXAxis clears it at
                        // the start, so the snap request stays pending for the next update.
                        SetValueAtXAxis(dWantedXValue);
                        m_bDoSnappingOnUpdate = true;
                    }
                    else
                    {
                        // Without snapping, the cursor moves straight to the mouse position, and a
                        // later update may still snap it because the flag is set.
                        SetValueAtXAxis(dcoordNext);
                        m_bDoSnappingOnUpdate = true;
                        bNeedNotify = (dcoordNext != m_dXValue);
                    }
                }
                catch { }

                // A redraw is flagged when the X value moved, when the interaction state changed,
                // or when a tracked series index changed while X stayed the same.
                m_bVisualStateChanged = ((m_dXValue != iPreviousXValue) || (m_eInteractionStatePrevious != m_eInteractionState) || (bNeedNotify && (m_dXValue == iPreviousXValue)));
            }

            // Outside a drag, an incomplete event with Y updating off resets any state other than
            // Selecting or Idle back to Idle. For example, IdleOver becomes Idle.
            if (!isComplete && !m_bUpdateYValue && m_eInteractionState != InteractionState.Drag)
            {
                if (m_eInteractionState != InteractionState.Selecting && m_eInteractionState != InteractionState.Idle) m_eInteractionState = InteractionState.Idle;
            }
            return handled;
        }

        /// <summary>
        /// Set proper cursor.
        /// </summary>
        public override void SetProperCursor()
        {
            // The split cursor shows only when dragging is allowed and the cursor is hovered,
            // dragged, selected or being released. Every other case falls back to the default
            // cursor.
            if (m_bAllowDragging)
            {
                if (m_eInteractionState == InteractionState.IdleOver || m_eInteractionState == InteractionState.Drag || m_eInteractionState == InteractionState.Selecting || m_eInteractionState == InteractionState.Selected || m_eInteractionState == InteractionState.Release)
                {
                    SetChartCursor(MouseCursors.VSplit);
                    return;
                }
            }
            SetChartCursor(MouseCursors.Default);
        }

        #endregion

        #region Special methods

        /// <summary>
        /// Queues a PositionChanged call for the given value instead of raising it now. Nothing is
        /// queued when no handler is attached, and CancelRendering is not read back here.
        /// </summary>
        internal void GetFutureSpecialEvents(Queue<Job> queue, double dXValue)
        {
            if (PositionChanged != null)
            {
                PositionChangedEventArgs ee = new PositionChangedEventArgs();
                ee.CancelRendering = false;
                ee.NewValue = dXValue;
                ee.Cursor = this;
                Job job = new Job(PositionChanged, new object[] { this, ee });
                queue.Enqueue(job);
            }
        }

        #endregion
        #endregion

        /// <summary>
        /// Always returns an empty string.
        /// </summary>
        public override string ToString()
        {
            return "";
        }

        /// <summary>
        /// Cursor position on X-axis has changed.
        /// </summary>
        [Description("Cursor position on X-axis has changed.")]
        [field: NonSerialized]
        public event PositionChangedEventHandler PositionChanged;

        /// <summary>
        /// The delegate to use for handlers that receive the PositionChanged event.
        /// </summary>
        [Description("The delegate to use for handlers that receive the PositionChanged event.")]
        public delegate void PositionChangedEventHandler(object sender, PositionChangedEventArgs e);

        #region Dependency property and value changed callback

        /// <summary>
        /// Every callback below follows one pattern: skip when the internal field already equals
        /// the new value, otherwise update it and call NotifyChanged. For this one the update may
        /// throw inside SetAssignXAxisIndex when the index is out of range for an attached view.
        /// </summary>
        internal static void AssignXAxisIndex_PropertyChanged(DependencyObject pThisIn, DependencyPropertyChangedEventArgs e)
        {
            LineSeriesCursor pThis = (LineSeriesCursor)pThisIn;
            int iNextValue = (int)e.NewValue;
            if (pThis.m_iAssignXAxisIndex == iNextValue) return;
            pThis.SetAssignXAxisIndex(iNextValue);
            pThis.NotifyChanged(0u, null);
        }

        /// <summary>
        /// The reference comparison stops the re-entry from InitializeData and
        /// InitializeProperties, which set the same instance that is already stored.
        /// </summary>
        internal static void LineStyle_PropertyChanged(DependencyObject pThisIn, DependencyPropertyChangedEventArgs e)
        {
            LineSeriesCursor pThis = (LineSeriesCursor)pThisIn;
            LineStyle pNextValue = (LineStyle)e.NewValue;
            if (pThis.m_lineStyle == pNextValue) return;
            pThis.SetLineStyle(pNextValue);
            pThis.NotifyChanged(0u, null);
        }

        /// <summary>
        /// Copies the value straight into m_bThinHairCross, since no extra work is needed.
        /// </summary>
        internal static void ThinHairCross_PropertyChanged(DependencyObject pThisIn, DependencyPropertyChangedEventArgs e)
        {
            LineSeriesCursor pThis = (LineSeriesCursor)pThisIn;
            bool bNextValue = (bool)e.NewValue;
            if (pThis.m_bThinHairCross == bNextValue) return;
            pThis.m_bThinHairCross = bNextValue;
            pThis.NotifyChanged(0u, null);
        }

        /// <summary>
        /// Copies the value straight into m_bHairCrossColorMixing.
        /// </summary>
        internal static void HairCrossColorMixing_PropertyChanged(DependencyObject pThisIn, DependencyPropertyChangedEventArgs e)
        {
            LineSeriesCursor pThis = (LineSeriesCursor)pThisIn;
            bool bNextValue = (bool)e.NewValue;
            if (pThis.m_bHairCrossColorMixing == bNextValue) return;
            pThis.m_bHairCrossColorMixing = bNextValue;
            pThis.NotifyChanged(0u, null);
        }

        /// <summary>
        /// There is no equality check here because SetValueAtXAxis does it, and SetValueAtXAxis
        /// handles its own events and notification.
        /// </summary>
        internal static void ValueAtXAxis_PropertyChanged(DependencyObject pThisIn, DependencyPropertyChangedEventArgs e)
        {
            LineSeriesCursor pThis = (LineSeriesCursor)pThisIn;
            double dNextValue = (double)e.NewValue;
            pThis.SetValueAtXAxis(dNextValue);
        }

        /// <summary>
        /// Copies the new CursorStyle straight into m_enumStyle.
        /// </summary>
        internal static void Style_PropertyChanged(DependencyObject pThisIn, DependencyPropertyChangedEventArgs e)
        {
            LineSeriesCursor pThis = (LineSeriesCursor)pThisIn;
            CursorStyle iNextValue = (CursorStyle)e.NewValue;
            if (pThis.m_enumStyle == iNextValue) return;
            pThis.m_enumStyle = iNextValue;
            pThis.NotifyChanged(0u, null);
        }

        /// <summary>
        /// Delegates to SetTrackPoint so that a null value is replaced with the default point
        /// style.
        /// </summary>
        internal static void TrackPoint_PropertyChanged(DependencyObject pThisIn, DependencyPropertyChangedEventArgs e)
        {
            LineSeriesCursor pThis = (LineSeriesCursor)pThisIn;
            PointShapeStyle pNextValue = (PointShapeStyle)e.NewValue;
            if (pThis.m_pointStyle == pNextValue) return;
            pThis.SetTrackPoint(pNextValue);
            pThis.NotifyChanged(0u, null);
        }

        /// <summary>
        /// Copies the value straight into m_bFullHeight.
        /// </summary>
        internal static void FullHeight_PropertyChanged(DependencyObject pThisIn, DependencyPropertyChangedEventArgs e)
        {
            LineSeriesCursor pThis = (LineSeriesCursor)pThisIn;
            bool bNextValue = (bool)e.NewValue;
            if (pThis.m_bFullHeight == bNextValue) return;
            pThis.m_bFullHeight = bNextValue;
            pThis.NotifyChanged(0u, null);
        }

        /// <summary>
        /// Changing the snap mode also cancels any pending snap request.
        /// </summary>
        internal static void SnapToPoints_PropertyChanged(DependencyObject pThisIn, DependencyPropertyChangedEventArgs e)
        {
            LineSeriesCursor pThis = (LineSeriesCursor)pThisIn;
            bool bNextValue = (bool)e.NewValue;
            if (pThis.m_bSnapToPoints == bNextValue) return;
            pThis.m_bSnapToPoints = bNextValue;
            pThis.m_bDoSnappingOnUpdate = false;
            pThis.NotifyChanged(0u, null);
        }

        /// <summary>
        /// Copies the value straight into m_bIndicateTrackYRange.
        /// </summary>
        internal static void IndicateTrackingYRange_PropertyChanged(DependencyObject pThisIn, DependencyPropertyChangedEventArgs e)
        {
            LineSeriesCursor pThis = (LineSeriesCursor)pThisIn;
            bool bNextValue = (bool)e.NewValue;
            if (pThis.m_bIndicateTrackYRange == bNextValue) return;
            pThis.m_bIndicateTrackYRange = bNextValue;
            pThis.NotifyChanged(0u, null);
        }

        /// <summary>
        /// m_bVisible is also checked in OnUserInteraction, so a hidden cursor ignores mouse input.
        /// </summary>
        internal static void Visible_PropertyChanged(DependencyObject pThisIn, DependencyPropertyChangedEventArgs e)
        {
            LineSeriesCursor pThis = (LineSeriesCursor)pThisIn;
            bool bNextValue = (bool)e.NewValue;
            if (pThis.m_bVisible == bNextValue) return;
            pThis.m_bVisible = bNextValue;
            pThis.NotifyChanged(0u, null);
        }

        /// <summary>
        /// Copies the value straight into m_bBehind.
        /// </summary>
        internal static void Behind_PropertyChanged(DependencyObject pThisIn, DependencyPropertyChangedEventArgs e)
        {
            LineSeriesCursor pThis = (LineSeriesCursor)pThisIn;
            bool bNextValue = (bool)e.NewValue;
            if (pThis.m_bBehind == bNextValue) return;
            pThis.m_bBehind = bNextValue;
            pThis.NotifyChanged(0u, null);
        }

        /// <summary>
        /// Receives the value after CoerceGrabPadding, so the field always lies between 0 and 50.
        /// </summary>
        internal static void GrabPadding_PropertyChanged(DependencyObject pThisIn, DependencyPropertyChangedEventArgs e)
        {
            LineSeriesCursor pThis = (LineSeriesCursor)pThisIn;
            double dNextValue = (double)e.NewValue;
            if (pThis.m_dMouseGrabPadding == dNextValue) return;
            pThis.m_dMouseGrabPadding = dNextValue;
            pThis.NotifyChanged(0u, null);
        }

        /// <summary>
        /// Clamps the padding to 0..50: -3 becomes 0, 80 becomes 50, and 7.5 is kept.
        /// </summary>
        internal static object CoerceGrabPadding(DependencyObject pThisIn, object value)
        {
            LineSeriesCursor pThis = (LineSeriesCursor)pThisIn;
            double dValue = (double)value;
            if (dValue < 0) dValue = 0;
            else if (dValue > 50) dValue = 50;
            return dValue;
        }

        /// <summary>
        /// The defaults here match the internal field initializers. LineStyle and TrackPoint
        /// default to null, but each constructor replaces them with owned instances through
        /// SetCurrentValue.
        /// </summary>
        public static readonly DependencyProperty AssignXAxisIndexProperty = DependencyProperty.Register("AssignXAxisIndex", typeof(int), typeof(LineSeriesCursor), new PropertyMetadata(0, AssignXAxisIndex_PropertyChanged));
        public static readonly DependencyProperty LineStyleProperty = DependencyProperty.Register("LineStyle", typeof(LineStyle), typeof(LineSeriesCursor), new PropertyMetadata(null, LineStyle_PropertyChanged));
        public static readonly DependencyProperty ThinHairCrossProperty = DependencyProperty.Register("ThinHairCross", typeof(bool), typeof(LineSeriesCursor), new PropertyMetadata(false, ThinHairCross_PropertyChanged));
        public static readonly DependencyProperty HairCrossColorMixingProperty = DependencyProperty.Register("HairCrossColorMixing", typeof(bool), typeof(LineSeriesCursor), new PropertyMetadata(false, HairCrossColorMixing_PropertyChanged));
        public static readonly DependencyProperty ValueAtXAxisProperty = DependencyProperty.Register("ValueAtXAxis", typeof(double), typeof(LineSeriesCursor), new PropertyMetadata(0.0, ValueAtXAxis_PropertyChanged));
        public static readonly DependencyProperty StyleProperty = DependencyProperty.Register("Style", typeof(CursorStyle), typeof(LineSeriesCursor), new PropertyMetadata(CursorStyle.PointTracking, Style_PropertyChanged));
        public static readonly DependencyProperty TrackPointProperty = DependencyProperty.Register("TrackPoint", typeof(PointShapeStyle), typeof(LineSeriesCursor), new PropertyMetadata(null, TrackPoint_PropertyChanged));
        public static readonly DependencyProperty FullHeightProperty = DependencyProperty.Register("FullHeight", typeof(bool), typeof(LineSeriesCursor), new PropertyMetadata(false, FullHeight_PropertyChanged));
        public static readonly DependencyProperty SnapToPointsProperty = DependencyProperty.Register("SnapToPoints", typeof(bool), typeof(LineSeriesCursor), new PropertyMetadata(false, SnapToPoints_PropertyChanged));
        public static readonly DependencyProperty IndicateTrackingYRangeProperty = DependencyProperty.Register("IndicateTrackingYRange", typeof(bool), typeof(LineSeriesCursor), new PropertyMetadata(false, IndicateTrackingYRange_PropertyChanged));
        public static readonly DependencyProperty VisibleProperty = DependencyProperty.Register("Visible", typeof(bool), typeof(LineSeriesCursor), new PropertyMetadata(true, Visible_PropertyChanged));
        public static readonly DependencyProperty BehindProperty = DependencyProperty.Register("Behind", typeof(bool), typeof(LineSeriesCursor), new PropertyMetadata(false, Behind_PropertyChanged));
        /// <summary>
        /// Unlike the others, this property is registered through ChartNode.RegisterProperty so
        /// that it can carry the coerce callback.
        /// </summary>
        public static readonly DependencyProperty GrabPaddingProperty = ChartNode.RegisterProperty<double, LineSeriesCursor>("GrabPadding", 1.0, GrabPadding_PropertyChanged, new ChartNode.CoerceCallback(CoerceGrabPadding), null);
        #endregion

        #region DependencyObject
        /// <summary>
        /// Freezable uses this to create new instances, and the parameterless constructor supplies
        /// the default styles.
        /// </summary>
        protected override Freezable CreateInstanceCore()
        {
            return new LineSeriesCursor();
        }
        #endregion
    }
}
