/*
 * Keeps a draggable vertical cursor on an XY view, bound to one X axis, at an X position held in
 * m_dXValue. m_axisX and m_iAssignXAxisIndex must stay in step: constructors, the AssignXAxisIndex
 * setter and re-parenting resolve one from the other against the owning view's axis list. Dragging
 * turns the mouse X pixel into an axis value, or with SnapToPoints searches every tracking-enabled
 * series on the same axis for the nearest data point. Position changes go through
 * ValueAtXAxisSetter, which raises PositionChanged before rendering and lets a handler cancel the
 * render. Hit testing reads m_rdXValueRectangle and m_listRDAreas, and almost every settings
 * setter ends with PerformRender.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using Arction.RenderingDefinitions;
using Arction.RenderingEngine;
using Arction.WinForms.Charting.SeriesXY;
using Arction.WinForms.Charting.Axes;

namespace Arction.WinForms.Charting.Views.ViewXY
{
    /// <summary>
    /// Line series cursor allows tracking and evaluating line series values.
    /// </summary>
    [Description("Line series cursor allows tracking and evaluating line series values."),
    Serializable]
    public class LineSeriesCursor : DraggableObject, IDisposable
    {
        #region Fields

        /// <summary>
        /// Fallback index of the assigned X axis. The AssignXAxisIndex getter returns it while
        /// m_axisX is unresolved, and -1 stands for no axis.
        /// </summary>
        internal int m_iAssignXAxisIndex = 0;
        /// <summary>
        /// Never left null by the LineStyle setter: assigning null rebuilds the default style.
        /// </summary>
        internal LineStyle m_lineStyle;
        internal bool m_bThinHairCross = false;
        internal bool m_bHairCrossColorMixing = false;
        /// <summary>
        /// PointTracking is the default, matching the DefaultValue attribute on Style.
        /// </summary>
        internal CursorStyle m_enumStyle = CursorStyle.PointTracking;
        /// <summary>
        /// Never left null by the TrackPoint setter: assigning null rebuilds the default cross.
        /// </summary>
        internal PointShapeStyle m_pointStyle;
        internal bool m_bFullHeight = false;
        internal bool m_bSnapToPoints = false;
        internal bool m_bIndicateTrackYRange = false;
        internal bool m_bBehind = false;
        /// <summary>
        /// Runtime pixel state is excluded from serialization and starts at zero after
        /// deserialization.
        /// </summary>
        [NonSerialized]
        internal int m_iCursorLineHeight;
        [NonSerialized]
        internal int m_iCursorLineY;
        /// <summary>
        /// Released in Dispose when present, and never serialized.
        /// </summary>
        [NonSerialized]
        internal DrawData m_drawdataTrackedY2;
        /// <summary>
        /// Cursor position in X-axis units. ValueAtXAxisSetter writes it through
        /// PrivateSetXAxisValue, and the drag code compares it before and after to decide on
        /// re-rendering.
        /// </summary>
        internal double m_dXValue = 0;
        /// <summary>
        /// Main hit rectangle. IsPositionOver widens it horizontally by m_dMouseGrabPadding but not
        /// vertically.
        /// </summary>
        [NonSerialized]
        internal RectangleRD m_rdXValueRectangle;
        /// <summary>
        /// Clamped by the GrabPadding setter to the range 0 to 50.
        /// </summary>
        internal double m_dMouseGrabPadding = 1;
        /// <summary>
        /// Extra hit areas, tested exactly with no padding. The list is not serialized, so
        /// OnDeserialized has to recreate it.
        /// </summary>
        [NonSerialized]
        internal List<RectangleRD> m_listRDAreas = new List<RectangleRD>();

        /// <summary>
        /// Backing delegate for PositionChanged. It is read directly by ValueAtXAxisSetter and
        /// QueuePositionChangedEvent.
        /// </summary>
        [NonSerialized]
        private PositionChangedEventHandler m_EventPositionChanged;

        #endregion


        #region Constructors

        /// <summary>
        /// Resolves the axis index only when the owner already has a parent. IndexOf yields -1 for
        /// an axis missing from the list, a null list also gives -1, and otherwise the default 0 is
        /// kept.
        /// </summary>
        [Description("Constructor.")]
        public LineSeriesCursor(ViewXY owner, AxisX axisX)
            : base(owner)
        {
            m_axisX = axisX;
            if (owner.m_parent != null)
            {
                m_iAssignXAxisIndex = owner.m_listXAxes != null ? owner.m_listXAxes.IndexOf(axisX) : -1;
            }
            // The default styles are built after the axis fields, so both constructors end with
            // the same style state.
            Constructor();
        }

        /// <exclude />
        public LineSeriesCursor()
        {
            Constructor();
        }

        /// <summary>
        /// Shared by both constructors. The two helpers it calls are also reused by the setters to
        /// rebuild a style that was set to null.
        /// </summary>
        void Constructor()
        {
            ConstructorLineStyle();
            ConstructorPointStyle();
        }


        void ConstructorLineStyle()
        {
            m_lineStyle = new LineStyle(this);
            // The color is passed by reference to both the render-side and the UI-side color
            // fields of the line style, and the width of 5 is the default line width.
            ChartTools.SetValue(ref m_lineStyle.m_colorRD, ExtensionsClass.xcxbf(DefaultColors.LineSeriesCursor), ref m_lineStyle.m_colorUI);
            m_lineStyle.m_dWidth = 5;
        }


        void ConstructorPointStyle()
        {
            m_pointStyle = new PointShapeStyle(this);
            // Default tracking point: a 16 by 16 cross rotated 45 degrees with no border, filled
            // with black and white at alpha 150 out of 255.
            m_pointStyle.m_enumShape = Shape.Cross;
            m_pointStyle.m_dAngle = 45;
            m_pointStyle.m_dBorderWidth = 0;
            m_pointStyle.m_dHeight = 16;
            m_pointStyle.m_dWidth = 16;
            ChartTools.SetValue(ref m_pointStyle.m_colorARGB1, ColorRD.FromArgb(150, ColorRD.Black), ref m_pointStyle.m_color1UI);
            ChartTools.SetValue(ref m_pointStyle.m_colorARGB2, ColorRD.FromArgb(150, ColorRD.White), ref m_pointStyle.m_color2UI);
        }

        #endregion


        #region Public methods

        /// <summary>
        /// Child styles and tracked draw data are disposed only when disposing is true. The fields
        /// are nulled in both paths, so later use of LineStyle or TrackPoint returns null.
        /// </summary>
        [Description("Clean up any resources being used.")]
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (m_pointStyle != null) m_pointStyle.Dispose();
                if (m_lineStyle != null) m_lineStyle.Dispose();

                // The rectangle list is cleared before its reference is dropped, so holders of the
                // same list see it empty.
                if (m_listRDAreas != null) m_listRDAreas.Clear();

                if (m_drawdataTrackedY2 != null) m_drawdataTrackedY2.Dispose();
            }

            m_pointStyle = null;
            m_lineStyle = null;
            m_listRDAreas = null;
            m_drawdataTrackedY2 = null;

            // The base class is disposed last, after this class's own members.
            base.Dispose(disposing);
        }


        /// <summary>
        /// Deserialization does not run field initializers, so without this m_listRDAreas would
        /// stay null and the foreach in IsPositionOver would throw.
        /// </summary>
        [System.Runtime.Serialization.OnDeserialized]
        protected void OnDeserialized(System.Runtime.Serialization.StreamingContext context)
        {
            m_listRDAreas = new List<RectangleRD>();
        }

        #endregion

        #region Public properties

        /// <summary>
        /// Returns null when the parent is not a ViewXY.
        /// </summary>
        [Browsable(false), Description("Owner view.")]
        public ViewXY OwnerView
        {
            get
            {
                return m_parent as ViewXY;
            }
        }

        #endregion

        #region Public properties (settings)

        /// <summary>
        /// When m_axisX is set and ExtensionsClass.xcxeb(m_owner, false) holds, the getter reports
        /// the axis's live position in the view, which is -1 if the axis was removed. Otherwise it
        /// returns the stored index.
        /// </summary>
        [Description("Index of X-axis assigned to this cursor."), DefaultValue(0)]
        public int AssignXAxisIndex
        {
            get
            {
                if (ExtensionsClass.xcxeb(m_owner, false) && m_axisX != null)
                {
                    return m_owner.m_viewXY.m_listXAxes.IndexOf(m_axisX);
                }
                else
                {
                    return m_iAssignXAxisIndex;
                }
            }
            set
            {
                AssignXAxisIndexSetter(value);
            }
        }

        /// <summary>
        /// Validates against the view only when ExtensionsClass.xcxeb(m_owner, false) holds. In
        /// that case it keeps m_axisX and m_iAssignXAxisIndex in step and renders only if the axis
        /// object actually changed.
        /// </summary>
        void AssignXAxisIndexSetter(int value)
        {
            if (ExtensionsClass.xcxeb(m_owner, false))
            {
                AxisX oldAxisX = m_axisX;

                // -1 detaches the cursor from any axis, and the snapping search then matches only
                // series whose own m_axisX is null.
                if (value == -1)
                {
                    m_axisX = null;
                }
                else if (0 <= value && value < (this.m_owner.m_viewXY.m_listXAxes != null ? this.m_owner.m_viewXY.m_listXAxes.Count : 0))
                {
                    m_axisX = m_owner.m_viewXY.m_listXAxes[value];
                }
                else
                {
                    // Anything outside -1 to Count-1 throws. For example, with two axes the values
                    // -1, 0 and 1 pass, while 2 or -2 throw, and a null list allows only -1.
                    throw new Exception(eexkz.snhnm(50646));
                }
                m_iAssignXAxisIndex = value;
                // Setting the same index again does not render, because the axis reference is
                // unchanged.
                if (m_axisX != oldAxisX)
                    PerformRender(this, this, 0, "");
            }
            else
            {
                // Without a resolvable owner the value is stored unchecked.
                // SetParentForThisAndChildren later feeds it back through this setter, which can
                // then throw if it is out of range.
                m_iAssignXAxisIndex = value;
            }
        }


        [Description("Line style.")]
        public LineStyle LineStyle
        {
            get
            {
                return m_lineStyle;
            }
            set
            {
                // The setter renders even when the same instance is assigned again.
                LineStyleSetter(value);
                PerformRender(this, this, 0, "");
            }
        }

        /// <summary>
        /// A non-null style is re-parented to this cursor, so its changes reach this cursor's
        /// render path, and a null value is replaced by a fresh default.
        /// </summary>
        void LineStyleSetter(LineStyle value)
        {
            m_lineStyle = value;
            if (m_lineStyle != null)
                m_lineStyle.SetParentForThisAndChildren(this);
            else ConstructorLineStyle();
        }


        [Description("Draw haircross horizontal line as 1px width, otherwise as wide as vertical."), DefaultValue(false)]
        public bool ThinHairCross
        {
            get
            {
                return m_bThinHairCross;
            }
            set
            {
                // Like the other boolean settings, this stores the value and renders
                // unconditionally, even when the value is unchanged.
                m_bThinHairCross = value;
                PerformRender(this, this, 0, "");
            }
        }

        [Description("Use cursor and dataseries colors or just cursor color for haircross."), DefaultValue(false)]
        public bool HairCrossColorMixing
        {
            get
            {
                return m_bHairCrossColorMixing;
            }
            set
            {
                m_bHairCrossColorMixing = value;
                PerformRender(this, this, 0, "");
            }
        }


        /// <summary>
        /// Setting the value from code takes the same path as dragging: a change check, the
        /// PositionChanged event and then a render.
        /// </summary>
        [Description("X-value."), DefaultValue(typeof(double), "0")]
        public double ValueAtXAxis
        {
            get
            {
                return m_dXValue;
            }
            set
            {
                ValueAtXAxisSetter(value);
            }
        }

        void ValueAtXAxisSetter(double value)
        {
            // The flag is cleared before the equality check, so even a no-op assignment resets it.
            // The drag path sets it to true just before calling this method.
            m_bUserCricitalDetailChange = false;
            // An unchanged value returns early, with no event and no render.
            if (m_dXValue == value) return;

            // The field is written before handlers run, so a handler reading ValueAtXAxis already
            // sees the new position.
            PrivateSetXAxisValue(value);
            uint invalidationFlags = 0;
            bool cancelChange = false;
            // The event fires only when ExtensionsClass.xcxeb(m_owner, false) holds and at least
            // one handler is attached.
            if (ExtensionsClass.xcxeb(m_owner, false) && m_EventPositionChanged != null)
            {
                PositionChangedEventArgs e = new PositionChangedEventArgs();
                e.CancelRendering = cancelChange;
                e.NewValue = m_dXValue;
                e.Cursor = this;

                m_EventPositionChanged(this, e);
                // A handler can set CancelRendering to true, and that choice is read back here
                // after all subscribers have run.
                cancelChange = e.CancelRendering;
            }
            if (cancelChange)
            {
                // A cancelled render still calls PerformRender, but with 0x8000 in the
                // invalidation flags instead of 0.
                invalidationFlags |= 0x8000;
            }
            PerformRender(this, this, invalidationFlags, "");
        }

        [Description("Cursor position on X-axis has changed.")]
        public event PositionChangedEventHandler PositionChanged
        {
            // A lock-free subscribe: it builds the combined delegate from a snapshot, and
            // CompareExchange stores it only if the field still holds that snapshot. Otherwise it
            // retries with the value another thread wrote.
            add
            {
                PositionChangedEventHandler oldHandler = this.m_EventPositionChanged;
                PositionChangedEventHandler assumedOldHandler;
                do
                {
                    assumedOldHandler = oldHandler;
                    PositionChangedEventHandler newHandler = (PositionChangedEventHandler)Delegate.Combine(assumedOldHandler, value);
                    oldHandler =
                        System.Threading.Interlocked.CompareExchange<PositionChangedEventHandler>
                        (ref this.m_EventPositionChanged, newHandler, assumedOldHandler);
                } while (oldHandler != assumedOldHandler);
            }
            // Same retry loop as add, using Delegate.Remove. Removing a handler that is not
            // subscribed leaves the delegate as it was.
            remove
            {
                PositionChangedEventHandler oldHandler = this.m_EventPositionChanged;
                PositionChangedEventHandler assumedOldHandler;
                do
                {
                    assumedOldHandler = oldHandler;
                    PositionChangedEventHandler newHandler = (PositionChangedEventHandler)Delegate.Remove(assumedOldHandler, value);
                    oldHandler =
                        System.Threading.Interlocked.CompareExchange<PositionChangedEventHandler>
                        (ref this.m_EventPositionChanged, newHandler, assumedOldHandler);
                } while (oldHandler != assumedOldHandler);
            }
        }


        /// <summary>
        /// The delegate to use for handlers that receive the PositionChanged event.
        /// </summary>
        [Description("The delegate to use for handlers that receive the PositionChanged event.")]
        public delegate void PositionChangedEventHandler(object sender, PositionChangedEventArgs e);

        public Predicate<ITrackable> TrackLineSeries { get; set; }

        public Func<ITrackable, LineSeriesCoordinateSolveResult?> SolveYValue { get; set; }

        
        /// <summary>
        /// A raw write with no change check, event or render, used once ValueAtXAxisSetter has
        /// decided the value changed.
        /// </summary>
        internal void PrivateSetXAxisValue(double val)
        {
            m_dXValue = val;
        }


        [Description("Cursor style."), DefaultValue(CursorStyle.PointTracking)]
        public CursorStyle Style
        {
            get
            {
                return m_enumStyle;
            }
            set
            {
                m_enumStyle = value;
                PerformRender(this, this, 0, "");
            }
        }


        [Description("Tracking point style.")]
        public PointShapeStyle TrackPoint
        {
            get
            {
                return m_pointStyle;
            }
            set
            {
                TrackPointSetter(value);
                PerformRender(this, this, 0, "");
            }
        }

        /// <summary>
        /// Mirrors LineStyleSetter: a non-null point style is re-parented, and null falls back to
        /// the default cross shape.
        /// </summary>
        void TrackPointSetter(PointShapeStyle value)
        {
            m_pointStyle = value;
            if (m_pointStyle != null)
                m_pointStyle.SetParentForThisAndChildren(this);
            else ConstructorPointStyle();
        }


        [Description("Full cursor height."), DefaultValue(false)]
        public bool FullHeight
        {
            get
            {
                return m_bFullHeight;
            }
            set
            {
                m_bFullHeight = value;
                PerformRender(this, this, 0, "");
            }
        }


        /// <summary>
        /// Besides rendering, this clears m_bUserCricitalDetailChange. The flag takes effect on the
        /// next drag step in EditInteractionRenderArguments.
        /// </summary>
        [Description("When moving the cursor, jumps the cursor to nearest series point."), DefaultValue(false)]
        public bool SnapToPoints
        {
            get
            {
                return m_bSnapToPoints;
            }
            set
            {
                m_bSnapToPoints = value;
                m_bUserCricitalDetailChange = false;
                PerformRender(this, this, 0, "");
            }
        }


        [Description("When Cursor style is set to 'TrackSeries', and multiple series values hit on same cursor X position, adjusts series tracking horizontal line height to match the minimum and maximum value on current cursor position."), DefaultValue(false)]
        public bool IndicateTrackingYRange
        {
            get
            {
                return m_bIndicateTrackYRange;
            }
            set
            {
                m_bIndicateTrackYRange = value;
                PerformRender(this, this, 0, "");
            }
        }


        /// <summary>
        /// Hiding the cursor also disables drag handling, because EditInteractionRenderArguments
        /// returns false early when m_bVisible is false.
        /// </summary>
        [Description("Is cursor visible or not."), DefaultValue(true)]
        public bool Visible
        {
            get
            {
                return m_bVisible;
            }
            set
            {
                m_bVisible = value;
                PerformRender(this, this, 0, "");
            }
        }


        [Description("Is cursor behind series or front."), DefaultValue(false)]
        public bool Behind
        {
            get
            {
                return m_bBehind;
            }
            set
            {
                m_bBehind = value;
                PerformRender(this, this, 0, "");
            }
        }


        [Description("Grab padding is used to widen the active area. The area is widened on both sides the specified amount."), DefaultValue(1f)]
        public double GrabPadding
        {
            get
            {
                return m_dMouseGrabPadding;
            }
            set
            {
                // Clamping happens only when the new value differs from the stored one. For
                // example, 75 is stored as 50 and -3 as 0, while 10 is kept as 10.
                if (m_dMouseGrabPadding != value)
                {
                    if (value < 0)
                    {
                        m_dMouseGrabPadding = 0;
                    }
                    else if (50 < value)
                    {
                        m_dMouseGrabPadding = 50;
                    }
                    else
                    {
                        m_dMouseGrabPadding = value;
                    }

                    PerformRender(this, this, 0, "");
                }
            }
        }


        #endregion

        #region ChartNode methods

        /// <exclude />
        [Description("Set subnode owners.")]
        internal override bool SetParentForThisAndChildren(IChartNodeInt parent)
        {
            // The result is true if the base class or either style reports a change, because the
            // results are combined with OR.
            bool retVal = base.SetParentForThisAndChildren(parent);

            if (m_pointStyle != null)
            {
                retVal |= m_pointStyle.SetParentForThisAndChildren(this);
            }

            if (m_lineStyle != null)
            {
                retVal |= m_lineStyle.SetParentForThisAndChildren(this);
            }

            if (ExtensionsClass.xcxeb(m_owner, false) && m_owner.m_viewXY != null)
            {
                ViewXY viewXY_OLD = m_owner.m_viewXY;
                // With no axis object yet, assigning the current index to itself runs the setter,
                // which resolves the stored index against the new view. An out-of-range stored
                // index throws here.
                if (m_axisX == null)
                {
                    AssignXAxisIndex = AssignXAxisIndex;
                }
                else if (m_axisX != null)
                {
                    // An axis that is not in the new view's list is dropped by assigning -1, which
                    // nulls m_axisX.
                    if ((viewXY_OLD.m_listXAxes != null ? viewXY_OLD.m_listXAxes.IndexOf(m_axisX) : -1) < 0)
                    {
                        AssignXAxisIndex = -1;
                    }
                }
            }
            return retVal;
        }

        #endregion

        public override string ToString()
        {
            return "";
        }


        #region Input handling

        /// <exclude />
        public override bool IsPositionOver(int x, int y, bool useDIP = false)
        {
            // In DIP mode the point is converted first, so it is compared in the same units as the
            // stored rectangles.
            if (useDIP)
                TransformCoordinateToDIP(ref x, ref y);

            bool over = false;

            // Padding widens only the horizontal range. With X 100, Right 105 and padding 1, x
            // from 99 to 106 hits, while y must stay within Y to Bottom exactly.
            if (m_rdXValueRectangle.X - m_dMouseGrabPadding <= x && x <= m_rdXValueRectangle.Right + m_dMouseGrabPadding &&
                m_rdXValueRectangle.Y <= y && y <= m_rdXValueRectangle.Bottom)
            {
                over = true;
            }
            else
            {
                over = false;
                // There is no early exit: every rectangle is tested, and any single hit leaves the
                // result true.
                foreach (RectangleRD rd in m_listRDAreas)
                {
                    if (rd.X <= x && x <= rd.Right && rd.Y <= y && y <= rd.Bottom)
                    {
                        over = true;
                    }
                }
            }

            return over;
        }

        #endregion Input handling

        #region Rendering

        /// <summary>
        /// Handles one input event. The base class updates the interaction state, and while
        /// dragging the mouse X pixel becomes a new cursor value, either raw or snapped to the
        /// nearest tracked series point. The return value asks for a redraw, and
        /// m_bStateTriggeredRenderingNeeded records whether anything visible changed.
        /// </summary>
        internal override bool EditInteractionRenderArguments(UserInteractiveDeviceEventArgs args, UserInteractiveDeviceEventType evtType, eexej viewxyInteractionResult, bool goodState, bool ignore, bool cancelRelease)
        {
            if (m_owner == null || m_owner.m_viewXY == null) return false;

            // Interaction is ignored when user interaction is disabled or the cursor is hidden, so
            // a hidden cursor cannot be grabbed.
            if (!m_bUserInteraction || !m_bVisible) return false;
            
            // The base class always receives true for goodState. The caller's goodState is used
            // only at the end, to reset stray states.
            bool reDraw = base.EditInteractionRenderArguments(args, evtType, viewxyInteractionResult, true, ignore, cancelRelease);

            if (m_eState == UserInteractiveObject.InteractionState.Drag)
            {
                bool seriesSelectionMightChanged = false;

                m_iCursorLineY = m_iMouseX;

                if (!CursorDebug)
                {
                    // Unless CursorDebug is set, a click, double-click or button-up ends the drag
                    // without moving the cursor, and the method returns at once.
                    if (evtType == UserInteractiveDeviceEventType.ButtonClicked || evtType == UserInteractiveDeviceEventType.ButtonDoubleClicked || 
                            evtType == UserInteractiveDeviceEventType.ButtonUp)
                    {
                        m_eState = UserInteractiveObject.InteractionState.Idle;
                        m_bStateTriggeredRenderingNeeded = true;
                        return true;
                    }
                }

                reDraw = true;

                // The value before this step, compared after the update to decide whether
                // rendering is needed.
                double previousValue = m_dXValue;
                try
                {
                    // The mouse pixel is converted to an X-axis value by the axis's mhwpu call.
                    // This is the fallback position when nothing is snapped to.
                    this.m_axisX.mhwpu(m_iMouseX, out double mousePixelValue, false);
                    // Starts from the current value, so a winning series whose type matches no
                    // branch below, or whose interpolation fails, leaves the cursor where it is.
                    double calculatedValue = m_dXValue;

                    if (m_bSnapToPoints)
                    {
                        #region SnapToPoints == true

                        bool solveOk = false;
                        // The distance starts very large, so the first successful solve always
                        // becomes the nearest. Ties keep the series found first, because the
                        // comparison is strict.
                        float minDist = int.MaxValue;
                        SeriesBaseXY minSeries = null;
                        LineSeriesCoordinateSolveResult minSolveResult = new LineSeriesCoordinateSolveResult();
                        minSolveResult.MinIndex = 0;
                        // PointCount starts at Int32.MinValue in the fallback result that is kept
                        // when no point-line or high-low series wins.
                        minSolveResult.PointCount = Int32.MinValue;

                        // High-low series join the point-line candidates, so both are searched in
                        // one pass, ahead of sample, lite and digital series.
                        IList<PointLineSeriesBase> pointLineSeriesList = m_owner.m_viewXY.GetAllLineSeries();
                        foreach (var highLowSeries in m_owner.m_viewXY.GetAllHighLowSeries())
                        {
                            pointLineSeriesList.Add(highLowSeries);
                        }

                        //PointLineSeries search
                        foreach (PointLineSeriesBase pls in pointLineSeriesList)
                        {
                            // A candidate must implement ITrackable, have cursor tracking enabled
                            // and share this cursor's X axis.
                            if (pls is ITrackable && pls.m_bEnableCursorTracking)
                            {
                                if (pls.m_axisX == this.m_axisX)
                                {
                                    LineSeriesCoordinateSolveResult solveResult = new LineSeriesCoordinateSolveResult();

                                    // Only series implementing
                                    // ISingleLineSeriesSolveResultReturningSeries are solved.
                                    // Others keep a default result and count only if its status is
                                    // OK.
                                    if (pls is ISingleLineSeriesSolveResultReturningSeries)
                                    {
                                        solveResult = (pls as ISingleLineSeriesSolveResultReturningSeries).SolveYCoordAtXCoord(m_iMouseX, false);
                                    }

                                    if (solveResult.SolveStatus == LineSeriesSolveStatus.OK)
                                    {
                                        solveOk = true;

                                        // The index of the tracked point is written back into the
                                        // series. A change marks the selection as possibly changed
                                        // even if the cursor value ends up the same.
                                        if (pls.m_iTrackStartCoordinate != solveResult.MinIndex)
                                        {
                                            seriesSelectionMightChanged = true;
                                            pls.m_iTrackStartCoordinate = solveResult.MinIndex;
                                        }
                                        // Distance is measured in pixels between the mouse and the
                                        // nearest data X. For example, mouse 200 and NearestX 197
                                        // give 3.
                                        float dist = Math.Abs(m_iMouseX - solveResult.NearestX);
                                        if (dist < minDist)
                                        {
                                            minDist = dist;
                                            minSeries = pls;
                                            minSolveResult = solveResult;
                                        }
                                    }
                                }
                            }
                        }

                        //SampleDataSeries search
                        if ((m_owner.m_viewXY.m_listSampleDataBlockSeries != null) && (0 < m_owner.m_viewXY.m_listSampleDataBlockSeries.Count))
                        {
                            foreach (SampleDataBlockSeries sampleSeries in m_owner.m_viewXY.m_listSampleDataBlockSeries)
                            {
                                if (sampleSeries.m_bEnableCursorTracking)
                                {
                                    if (sampleSeries.m_axisX == this.m_axisX)
                                    {
                                        // The same nearest-point rule applies to sample data block
                                        // series. Here a failed solve also resets the series'
                                        // tracked index to -1, which the point-line loop does not
                                        // do.
                                        LineSeriesCoordinateSolveResult solveResult = sampleSeries.SolveYCoordAtXCoord(m_iMouseX, false);

                                        if (solveResult.SolveStatus == LineSeriesSolveStatus.OK)
                                        {
                                            solveOk = true;

                                            if (sampleSeries.m_iTrackStartCoordinate != solveResult.MinIndex)
                                            {
                                                seriesSelectionMightChanged = true;
                                                sampleSeries.m_iTrackStartCoordinate = solveResult.MinIndex;
                                            }
                                            float dist = Math.Abs(m_iMouseX - solveResult.NearestX);
                                            if (dist < minDist)
                                            {
                                                minDist = dist;
                                                minSeries = sampleSeries;
                                                minSolveResult = solveResult;
                                            }
                                        }
                                        else
                                        {
                                            sampleSeries.m_iTrackStartCoordinate = -1;
                                        }
                                    }
                                }
                            }
                        }
                        //FastLine search
                        if ((m_owner.m_viewXY.m_listLiteLineSeries != null) && (0 < m_owner.m_viewXY.m_listLiteLineSeries.Count))
                        {
                            foreach (LiteLineSeries fastlineSeries in m_owner.m_viewXY.m_listLiteLineSeries)
                            {
                                if (fastlineSeries.m_bEnableCursorTracking)
                                {
                                    if (fastlineSeries.m_axisX == this.m_axisX)
                                    {
                                        // Lite line series use the same rule, including the -1
                                        // reset on a failed solve.
                                        LineSeriesCoordinateSolveResult solveResult = fastlineSeries.SolveYCoordAtXCoord(m_iMouseX, false);

                                        if (solveResult.SolveStatus == LineSeriesSolveStatus.OK)
                                        {
                                            solveOk = true;

                                            if (fastlineSeries.m_iTrackStartCoordinate != solveResult.MinIndex)
                                            {
                                                seriesSelectionMightChanged = true;
                                                fastlineSeries.m_iTrackStartCoordinate = solveResult.MinIndex;
                                            }
                                            float dist = Math.Abs(m_iMouseX - solveResult.NearestX);
                                            if (dist < minDist)
                                            {
                                                minDist = dist;
                                                minSeries = fastlineSeries;
                                                minSolveResult = solveResult;
                                            }
                                        }
                                        else
                                        {
                                            fastlineSeries.m_iTrackStartCoordinate = -1;
                                        }
                                    }
                                }
                            }
                        }

                        //DigitalLineSeries search
                        DigitalLineSeriesCoordinateSolveResult minDigitalSolveResult = new DigitalLineSeriesCoordinateSolveResult();
                        // Digital results are kept separately from minSolveResult. Only the
                        // DigitalLineSeries branch below reads them, so a later non-digital winner
                        // does not disturb them.
                        minDigitalSolveResult.MinIndex = -1;
                        if ((m_owner.m_viewXY.m_listDigitalLineSeries != null) && (0 < m_owner.m_viewXY.m_listDigitalLineSeries.Count))
                        {
                            foreach (DigitalLineSeries digitalLineSeries in m_owner.m_viewXY.m_listDigitalLineSeries)
                            {
                                if (digitalLineSeries.m_bEnableCursorTracking)
                                {
                                    if (digitalLineSeries.m_axisX == this.m_axisX)
                                    {
                                        // Digital series are solved through ibbko, and their
                                        // tracked index lives in ujsfm instead of
                                        // m_iTrackStartCoordinate.
                                        DigitalLineSeriesCoordinateSolveResult solveResult = digitalLineSeries.ibbko(m_iMouseX, false);

                                        if (solveResult.SolveStatus == LineSeriesSolveStatus.OK)
                                        {
                                            solveOk = true;

                                            // For digital series the tracked index is compared and
                                            // stored in ujsfm, and a failed solve resets it to -1.
                                            if (digitalLineSeries.ujsfm != solveResult.MinIndex)
                                            {
                                                seriesSelectionMightChanged = true;
                                                digitalLineSeries.ujsfm = solveResult.MinIndex;
                                            }
                                            float dist = Math.Abs(m_iMouseX - solveResult.NearestX);
                                            if (dist < minDist)
                                            {
                                                minDist = dist;
                                                minSeries = digitalLineSeries;
                                                minDigitalSolveResult = solveResult;
                                            }
                                        }
                                        else
                                        {
                                            digitalLineSeries.ujsfm = -1;
                                        }
                                    }
                                }
                            }
                        }


                        // The winner's data X becomes the new value, and the first matching type
                        // test picks where that X is read from. If no series solved, the cursor
                        // follows the raw mouse value.
                        if (solveOk)
                        {
                            if (minSeries is HighLowSeriesBase)
                            {
                                calculatedValue = (minSeries as HighLowSeriesBase).m_points[minSolveResult.MinIndex].X;
                            }
                            else if (minSeries is FreeformPointLineSeries)
                            {
                                calculatedValue = (minSeries as FreeformPointLineSeries).m_aPoints[minSolveResult.MinIndex].X;
                            }
                            else if (minSeries is PointLineSeries)
                            {
                                PointLineSeries pls = minSeries as PointLineSeries;

                                // Error-point series keep their coordinates in a separate array,
                                // so the index must be applied to the right one.
                                if (pls.m_pointsType == PointsType.ErrorPoints)
                                {
                                    calculatedValue = pls.m_pointsWithErrors[minSolveResult.MinIndex].X;
                                }
                                else
                                {
                                    calculatedValue = pls.m_points[minSolveResult.MinIndex].X;
                                }
                            }
                            else if (minSeries is SampleDataSeries)
                            {
                                SampleDataSeries sampleSeries = minSeries as SampleDataSeries;
                                // Time of the sample at the winning index. For example, a first
                                // timestamp of 10, a frequency of 100 and index 200 give 10 plus
                                // 200/100, which is 12.
                                calculatedValue = sampleSeries.m_dFirstSampleTimeStamp + (minSolveResult.MinIndex / sampleSeries.m_dSamplingFrequency);
                            }
                            else if (minSeries is DigitalLineSeries)
                            {
                                DigitalLineSeries digitalLineSeries = minSeries as DigitalLineSeries;

                                PointDouble2D point1;
                                // Interpolation starts from the series' own qqfuk index and its
                                // qqfwc entry. The Y range is enforced whenever segment or
                                // stack-segment limiting is on.
                                int leftIndex = digitalLineSeries.qqfuk;
                                int rightIndex = digitalLineSeries.qqfwc[leftIndex];
                                bool enforceInitialDataRange = digitalLineSeries.m_eLimitYToSegment != DigitalLineSeries.LimitYToSegment.None || digitalLineSeries.m_bLimitYToStackSegment;
                                if (digitalLineSeries.PerformInterpolationBest(minDigitalSolveResult.MinIndex, ref leftIndex, ref rightIndex, out point1, enforceInitialDataRange, false))
                                {
                                    calculatedValue = point1.X;
                                }
                            }
                            else if (minSeries is BlockSeriesBase)
                            {
                                BlockSeriesBase blockSeries = minSeries as BlockSeriesBase;
                                // Block series snap to the centre point they report for the
                                // winning index. If none is reported, the current value is kept.
                                if (blockSeries.GetCenterPointForCursorTracking(minSolveResult.MinIndex, out PointDouble2D pointDouble))
                                {
                                    calculatedValue = pointDouble.X;
                                }
                            }
                        }
                        else
                        {
                            calculatedValue = mousePixelValue;
                        }

                        // The flag is set just before ValueAtXAxisSetter, which clears it again on
                        // entry.
                        m_bUserCricitalDetailChange = true;
                        ValueAtXAxisSetter(calculatedValue);

                        #endregion
                    }
                    else//!m_bSnapToPoints
                    {
                        m_bUserCricitalDetailChange = true;
                        // Without snapping, the cursor follows the mouse value directly.
                        ValueAtXAxisSetter(mousePixelValue);

                        // True only if the stored value ended up differing from the mouse value
                        // after the setter ran.
                        seriesSelectionMightChanged = (mousePixelValue != m_dXValue);
                    }
                }
                catch 
                {
                }

                // Rendering is needed when the value moved, when the interaction state changed, or
                // when the value stayed the same but some series' tracked index changed. For
                // example, snapping twice to the same X while a different series became nearest.
                m_bStateTriggeredRenderingNeeded =
                    (previousValue != m_dXValue) ||
                    (m_eState != m_eStatePrev) ||
                    (seriesSelectionMightChanged && previousValue == m_dXValue);
            }
            // On a bad state, and outside debug mode, any state other than Drag, Selecting or Idle
            // falls back to Idle, so hover or selection states do not stick.
            if (!goodState && !CursorDebug &&
                m_eState != UserInteractiveObject.InteractionState.Drag &&
                m_eState != UserInteractiveObject.InteractionState.Selecting &&
                m_eState != UserInteractiveObject.InteractionState.Idle)
            {
                m_eState = UserInteractiveObject.InteractionState.Idle;
            }

            return reDraw;
        }

        #endregion


        /// <exclude />
        public override void SetProperCursor()
        {
            // When dragging is allowed, the split cursor shows in five states: hover, drag,
            // selecting, selected and release. Every other state, or a cursor that cannot be
            // dragged, gets the default pointer.
            if (m_bAllowDragging)
            {
                switch (m_eState)
                {
                    case UserInteractiveObject.InteractionState.IdleOver:
                    case UserInteractiveObject.InteractionState.Drag:
                    case UserInteractiveObject.InteractionState.Selecting:
                    case UserInteractiveObject.InteractionState.Selected:
                    case UserInteractiveObject.InteractionState.Release:
                    {
                        SetChartCursor(MouseCursors.VSplit);
                        break;
                    }
                    default:
                    {
                        SetChartCursor(MouseCursors.Default);
                        break;
                    }
                }
            }
            else
            {
                SetChartCursor(MouseCursors.Default);
            }
        }


        /// <summary>
        /// Builds the same event arguments as ValueAtXAxisSetter, but queues the handler and its
        /// arguments instead of calling it. Nothing is queued when there are no subscribers.
        /// </summary>
        internal void QueuePositionChangedEvent(Queue<eexff> queuedEvents, double _dXValue_NEW)
        {
            if (m_EventPositionChanged != null)
            {
                PositionChangedEventArgs e = new PositionChangedEventArgs();
                e.CancelRendering = false;
                e.NewValue = _dXValue_NEW;
                e.Cursor = this;

                // The handler is captured as it is now, so handlers added after queuing are not
                // called for this entry. CancelRendering is not read back here.
                eexff evtHandlerArgs = new eexff(m_EventPositionChanged, new Object[] { this, e });
                queuedEvents.Enqueue(evtHandlerArgs);
            }
        }
    }
}
