/*
 * Provides the shared base for XY chart series. It keeps the assigned X and Y axes both as object
 * references and as list indices, and keeps the two in step when the owner changes or an index
 * property is set. Its properties raise change notifications, and an override of NotifyChanged
 * adds flags depending on which sub-object changed. Mouse handling moves the series between
 * selecting, dragging, clicked and released states. The geometry helpers find the data point
 * nearest a position: GetNearestPointIndex bisects X values, CreateFilterClipAreas merges
 * m_clipAreas into m_clipAreasFiltered, FilterCalculatedPointPairs uses that merged list to split
 * a screen segment into visible pieces, and FindNearestCoordAndDistance and FindNearestPoints
 * measure the distance to those pieces. Construct or OnDeserialized must run before sorting clip
 * areas or using the legend object.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;

using Arction.RenderingDefinitions;
using Arction.RenderingEngine;
using Arction.WinForms.Charting.Axes;
using Arction.WinForms.Charting.SeriesXY;
using Arction.WinForms.Charting.Titles;
using Arction.WinForms.Charting.TypeConverters;
using Arction.WinForms.Charting.Views;
using Arction.WinForms.Charting.Views.ViewXY;


namespace Arction.WinForms.Charting.SeriesXY
{
    /// <summary>
    /// Only the non-[NonSerialized] fields are serialized: axis indices, flags and the legend box
    /// index. Axis references, clip areas, the legend object, the lock and the comparer are rebuilt
    /// after loading, by OnDeserialized and by OnOwnerChanged.
    /// </summary>
    [Serializable]
    [Description("Event marker X or Y value has been changed.")]
    [TypeConverter(typeof(GeneralTypeConverter))]
    public abstract class SeriesBaseXY : HighlightingItemBase, ILegendBoxObjectContainer
    {
        /// <summary>
        /// The delegate to use for handlers that receive the BeforeSeriesRendering event.
        /// </summary>
        [Description("The delegate to use for handlers that receive the BeforeSeriesRendering event.")]
        public delegate void BeforeSeriesRenderingEventHandler(object sender, BeforeSeriesRenderingEventArgs e);

        /// <summary>
        /// Line segment with inside-bounds flags of its end points.
        /// </summary>
        [StructLayout(LayoutKind.Auto)]
        private struct LineSegment
        {
            /// <summary>
            /// Start and End are the segment's screen end points. ClipLine reads them and writes
            /// its clipped result to its ref points, so these two stay as they were when it
            /// returns.
            /// </summary>
            public PointFloat Start;
            public PointFloat End;
            /// <summary>
            /// These inside flags come from a Contains test against the rectangle that was used
            /// last. FilterCalculatedPointPairs sets both to true once the segment has been clipped
            /// to limits.
            /// </summary>
            public bool StartInside;
            public bool EndInside;
        }

        #region LogicMembers

        /// <summary>
        /// This is the Y axis the series draws against, and null means unassigned. While it is
        /// null, IsPositionOver returns false and IsAttachedTo returns false. It is not serialized
        /// and is resolved again from m_iAssignYAxisIndex by hasDataAssignedTo.
        /// </summary>
        [NonSerialized]
        internal AxisY m_eyaxis;

        /// <summary>
        /// This is the X axis partner of m_eyaxis. It is null until hasDataAssignedToX resolves it
        /// from m_iAssignXAxisIndex against the chart's X axis list.
        /// </summary>
        [NonSerialized]
        internal AxisX m_exaxis;

        /// <summary>
        /// This is the stored position in the view's Y axis list, kept even without a live chart so
        /// the assignment survives serialization and reattachment. A value of -1 clears the axis in
        /// hasDataAssignedTo, and Dispose writes -100.
        /// </summary>
        internal int m_iAssignYAxisIndex;

        /// <summary>
        /// This is the stored position in the view's X axis list. It is handled exactly as
        /// m_iAssignYAxisIndex, but through hasDataAssignedToX.
        /// </summary>
        internal int m_iAssignXAxisIndex;

        /// <summary>
        /// Disable dragging to another Y axis.
        /// </summary>
        internal bool m_bDisableDragging = true;

        /// <summary>
        /// Show in legend box.
        /// </summary>
        internal bool m_bShowInLegendBox = true;

        /// <summary>
        /// Include to autofit values.
        /// </summary>
        internal bool m_bIncludeInAutoFit = true;

        /// <summary>
        /// Limit Y draw range to the stack segment of the Y axis.
        /// </summary>
        internal bool m_bLimitYToStackSegment;

        /// <summary>
        /// Index of legendbox object this should be added to.
        /// </summary>
        internal int m_iLegendBoxIndex;

        /// <summary>
        /// Clip areas.
        /// </summary>
        [NonSerialized]
        internal ClipArea[] m_clipAreas;

        /// <summary>
        /// Filtered clip areas.
        /// </summary>
        [NonSerialized]
        internal ClipArea[] m_clipAreasFiltered;

        /// <summary>
        /// The delegate orders clip areas by ascending Begin for CreateFilterClipAreas. It is
        /// created in Construct and in OnDeserialized, so it is null until one of them has run.
        /// </summary>
        [NonSerialized]
        Comparison<ClipArea> comparer;

        [NonSerialized]
        internal int m_iCachedIndex;

        /// <summary>
        /// Legend box object of the series.
        /// </summary>
        [NonSerialized]
        internal LegendBoxObject m_legendBoxObject;

        /// <summary>
        /// Relative position of the nearest point between the line ends.
        /// </summary>
        [NonSerialized]
        internal float m_p_between_lineEnds;

        /// <summary>
        /// The field initializer does not run when the object is restored by serialization, so
        /// OnDeserialized creates the lock again.
        /// </summary>
        [NonSerialized]
        internal object m_lock = new object();

        /// <summary>
        /// Continuous drawing over scale breaks.
        /// </summary>
        internal bool m_bContinuousOverScaleBreak;

        #endregion

        #region LogicMethods

        /// <summary>
        /// Clears the series data.
        /// </summary>
        public abstract void Clear();

        /// <summary>
        /// Constructor.
        /// </summary>
        protected SeriesBaseXY()
        {
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="owner">Owner</param>
        protected SeriesBaseXY(IChartNode owner)
            : base(owner)
        {
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        protected virtual void Construct()
        {
            // The constructors shown are empty, so these three members exist only after Construct.
            // OnDeserialized creates the same three, so the two methods must be kept in step.
            m_legendBoxObject = new LegendBoxObject(this);
            m_lock = new object();

            this.comparer = new Comparison<ClipArea>(this.ClipAreaSort);
        }

        /// <summary>
        /// Releases the resources.
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            // The legend object is disposed only on an explicit dispose. Either way the reference
            // is dropped afterwards.
            if (disposing && null != m_legendBoxObject)
            {
                m_legendBoxObject.Dispose();
            }

            m_legendBoxObject = null;
            m_exaxis = null;
            m_eyaxis = null;

            // Both indices are set to -100, which matches no list position and is not the -1 that
            // hasDataAssignedTo treats as unassign. A later resolve call therefore leaves the axis
            // reference as it is.
            m_iAssignYAxisIndex = -100;
            m_iAssignXAxisIndex = -100;

            base.Dispose(disposing);
        }

        /// <summary>
        /// Stores the indices of the assigned axes in the given view.
        /// </summary>
        /// <param name="view">View</param>
        internal void UpdateAxisIndices(ViewXY view)
        {
            // The stored indices are refreshed from the axis objects. An axis that is not in the
            // list (IndexOf returns -1) leaves the old index in place, whereas UpdateAxisIndex
            // stores the -1.
            if (m_eyaxis != null && view.m_listYAxes != null)
            {
                int yIndex = view.m_listYAxes.IndexOf(m_eyaxis);
                if (yIndex >= 0)
                {
                    m_iAssignYAxisIndex = yIndex;
                }
            }

            if (m_exaxis != null && view.m_listXAxes != null)
            {
                int xIndex = view.m_listXAxes.IndexOf(m_exaxis);
                if (xIndex >= 0)
                {
                    m_iAssignXAxisIndex = xIndex;
                }
            }
        }

        /// <summary>
        /// Is the series attached to the given view with both axes assigned.
        /// </summary>
        /// <param name="view">View</param>
        /// <returns>True if attached.</returns>
        internal bool IsAttachedTo(ViewBase view)
        {
            // Asking about a view other than the current owner throws instead of returning false.
            // A null owner or a null view falls through to the false result below.
            if (owner != null && view != null && !object.ReferenceEquals(owner, view))
            {
                throw new ChartException(this, MessageType.InvalidOwnerViewForItem, StringTable.Get(12304), true);
            }

            // The result is true only when the series is owned by exactly this view, the chart is
            // alive and both axes are resolved.
            return owner != null && object.ReferenceEquals(owner, view) && ExtensionsClass.IsChartAlive(m_chart, false) && m_exaxis != null && m_eyaxis != null;
        }

        /// <summary>
        /// Restores non-serialized members after deserialization.
        /// </summary>
        /// <param name="context"></param>
        [System.Runtime.Serialization.OnDeserialized]
        protected void OnDeserialized(StreamingContext context)
        {
            // This rebuilds the non-serialized members that Construct would have created. Axis
            // references are left null here, and OnOwnerChanged resolves them from the stored
            // indices.
            m_legendBoxObject = new LegendBoxObject(this);
            m_lock = new object();

            this.comparer = new Comparison<ClipArea>(this.ClipAreaSort);
        }

        /// <summary>
        /// The base supplies no legend text and returns false. Subclasses override it to supply
        /// their own.
        /// </summary>
        internal virtual bool OnGetLegendBoxInfo(out string text)
        {
            text = "";
            return false;
        }

        /// <summary>
        /// The default swatch color is gray. GetLegendBoxTextColor reuses it unless a subclass
        /// overrides either method.
        /// </summary>
        internal virtual ColorRD GetLegendBoxColor()
        {
            return ColorRD.Gray;
        }

        internal virtual SeriesTitle OnGetMouseSelectionTitle()
        {
            return null;
        }

        /// <summary>
        /// The legend text takes the swatch color from GetLegendBoxColor, so overriding that one
        /// method changes both.
        /// </summary>
        internal virtual ColorRD GetLegendBoxTextColor()
        {
            return GetLegendBoxColor();
        }

        internal virtual string GetLegendBoxTextAppend()
        {
            return "";
        }

        #endregion

        #region Circularity_Avoidance
        /// <summary>
        /// Turns a Y index into an axis reference and reports whether the reference changed. With a
        /// live chart, -1 clears the axis, an in-range index picks that axis, and any other value
        /// keeps the current axis but still stores the index. For example, with 3 axes and the
        /// current axis at list[0], index 2 selects list[2] and returns true, while index 5 keeps
        /// list[0] and returns false. Without a live chart only the index is stored.
        /// </summary>
        private bool hasDataAssignedTo(int index)
        {
            if (ExtensionsClass.IsChartAlive(m_chart, false))
            {
                // Remove y axis assignment.
                AxisY prevY = m_eyaxis;

                if (index == -1)
                {
                    m_eyaxis = null;
                }
                else if(m_chart.m_viewXY != null 
                    && m_chart.m_viewXY.m_listYAxes != null
                    && index >= 0 
                    && index < m_chart.m_viewXY.m_listYAxes.Count)
                {
                    m_eyaxis = m_chart.m_viewXY.m_listYAxes[index];
                }

                m_iAssignYAxisIndex = index;

                // This compares references, so selecting the same axis object again gives false
                // and callers send no notification.
                if (m_eyaxis != prevY)
                {
                    return true;
                }
            }

            m_iAssignYAxisIndex = index;
            return false;
        }

        /// <summary>
        /// Works the same way as hasDataAssignedTo, but for the X axis list. The conditional
        /// expression counts a missing view or a missing list as 0 axes, so no index can be in
        /// range and the current axis stays.
        /// </summary>
        private bool hasDataAssignedToX(int index)
        {
            if (ExtensionsClass.IsChartAlive(m_chart, false))
            {
                // Remove x axis assignment.
                AxisX prevX = m_exaxis;

                if (index == -1)
                {
                    m_exaxis = null;
                }
                else if(index >= 0 && (m_chart.m_viewXY != null 
                    && m_chart.m_viewXY.m_listXAxes != null ? m_chart.m_viewXY.m_listXAxes.Count : 0) > index)
                {
                    m_exaxis = m_chart.m_viewXY.m_listXAxes[index];
                }

                m_iAssignXAxisIndex = index;

                if (m_exaxis != prevX)
                {
                    return true;
                }
            }

            m_iAssignXAxisIndex = index;

            return false;
        }

        /// <summary>
        /// An axis that is not yet resolved is taken from the stored index; one that is resolved
        /// has its index refreshed from its position in the new owner. Any change found is ORed
        /// into the base result, so callers see true if either step changed something.
        /// </summary>
        internal override bool OnOwnerChanged(IChartNodeInt chart)
        {
            bool changed = base.OnOwnerChanged(chart);

            if (m_exaxis == null)
            {
                changed |= hasDataAssignedToX(m_iAssignXAxisIndex);
            }
            else
            {
                changed |= UpdateAxisIndex(m_exaxis, ref m_iAssignXAxisIndex);
            }

            if (m_eyaxis == null)
            {
                changed |= hasDataAssignedTo(m_iAssignYAxisIndex);
            }
            else
            {
                changed |= UpdateAxisIndex(m_eyaxis, ref m_iAssignYAxisIndex);
            }

            return changed;
        }

        /// <summary>
        /// Looks up the axis in the owning view's matching list and stores its position, which is
        /// -1 if it is absent. It returns true when the index differs from before. If the owner is
        /// not a ViewXY, the index is left as it was and false is returned.
        /// </summary>
        private bool UpdateAxisIndex(AxisXYBase axis, ref int index)
        {
            int prevIndex = index;
            ViewXY view = owner as ViewXY;
            if (view != null)
            {
                AxisX xAxis = axis as AxisX;
                if (xAxis != null)
                {
                    index = view.m_listXAxes.IndexOf(xAxis);
                }
                else
                {
                    AxisY yAxis = axis as AxisY;
                    if (yAxis != null)
                    {
                        index = view.m_listYAxes.IndexOf(yAxis);
                    }
                }
            }

            return prevIndex != index;
        }

        #endregion Circularity_Avoidance


        #region ILegendBoxObjectContainer

        /// <summary>
        /// Lets a series be used wherever a LegendBoxObject is expected. The result is null before
        /// Construct or OnDeserialized has run, and after Dispose.
        /// </summary>
        public static implicit operator LegendBoxObject(SeriesBaseXY s)
        {
            return s.m_legendBoxObject;
        }

        LegendBoxObject ILegendBoxObjectContainer.GetLegendBoxObject()
        {
            return m_legendBoxObject;
        }

        #endregion ILegendBoxObjectContainer

        #region IUserInteractiveDevice

        /// <summary>
        /// Is position over user interactive object.
        /// </summary>
        /// <param name="x">x coordinate</param>
        /// <param name="y">y coordinate</param>
        /// <param name="useDIP">Use DIP coordinates</param>
        /// <returns>True if x, y is over user interactive object else false.</returns>
        public override bool IsPositionOver(int x, int y, bool useDIP = false)
        {
            // This base test only rejects positions outside the plot area. Anywhere inside the
            // margins it returns true, so exact hit testing on the data has to come from
            // elsewhere.
            if (m_exaxis == null || m_eyaxis == null
                || m_chart == null || m_chart.m_rd == null)
            {
                return false;
            }

            // DIP input is converted to device pixels first, so that it matches the margins and
            // the render size compared below.
            if (useDIP)
            {
                GetDevicePoint(ref x, ref y);
            }

            // With stacked Y axes, a point above or below this axis's segment is not over the
            // series. For example, with top 100 and height 50, y values from 100 to 150 inclusive
            // pass.
            if (true == m_bLimitYToStackSegment && null != m_eyaxis)
            {
                float top, height;
                m_eyaxis.GetGraphSegmentTopAndHeight(out top, out height);
                if (y < top || y > top + height)
                {
                    return false;
                }
            }

            // Limit to inside viewport, including margins
            ViewXY view = this.owner as ViewXY;
            if (null != view)
            {
                if (ExtensionsClass.IsChartAlive(this.m_chart, false))
                {
                    // The margin bounds are inclusive. A y exactly at the top margin, or at
                    // RenderHeight minus the bottom margin, still counts as inside.
                    if (y < view.m_iMarginTop ||
                        y > this.m_chart.RenderHeight - view.m_iMarginBottom ||
                        x < view.m_iMarginLeft ||
                        x > this.m_chart.RenderWidth - view.m_iMarginRight)
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Returns true when the point lies in any of the X axis graph rectangles. With no axis, or
        /// an axis with no rectangles, there is nothing to restrict, so it returns true.
        /// </summary>
        internal static bool IsPositionOverX(int x, int y, AxisX m_exaxis)
        {

            if (m_exaxis != null && m_exaxis.graphRectanglesOnX.Count > 0)
            {
                foreach (RectangleRD gr in m_exaxis.graphRectanglesOnX)
                {
                    if (gr.Contains(x, y))
                    {
                        return true;
                    }
                }
                return false;
            }

            return true;
        }

        /// <summary>
        /// Raises BeforeSeriesRendering and copies back the cancel flag the handlers leave. The ref
        /// argument is always overwritten, so with no subscribers it becomes false even if the
        /// caller passed true.
        /// </summary>
        internal void OnSeriesBeforeSeriesRendering(ref bool cancelSeriesRendering)
        {
            bool cancel = false;

            if (this.BeforeSeriesRendering != null)
            {
                BeforeSeriesRenderingEventArgs e = new BeforeSeriesRenderingEventArgs();
                e.CancelSeriesRendering = cancel;
                e.Series = this;
                this.BeforeSeriesRendering(this, e);
                cancel = e.CancelSeriesRendering;
            }

            cancelSeriesRendering = cancel;
        }

        #endregion IUserInteractiveDevice

        #region Public Events

        /// <summary>
        /// Occurs just before the rendering of the series takes place.
        /// </summary>
        [Description("Occurs just before the rendering of the series takes place.")]
        public event BeforeSeriesRenderingEventHandler BeforeSeriesRendering;

        #endregion

        #region Public properties

        /// <summary>
        /// Gets owner view.
        /// </summary>
        [Browsable(false)]
        [Description("Owner view.")]
        public ViewXY OwnerView
        {
            // The result is null whenever the owner is not a ViewXY, including when the series has
            // no owner.
            get
            {                
                return owner as ViewXY;
            }
        }

        /// <summary>
        /// Gets or sets the index of Y axis assigned to this series.
        /// </summary>
        [Description("Index of Y axis assigned to this series.")]
        [DefaultValue(0)]
        public int AssignYAxisIndex
        {
            // With a live chart and a resolved axis, this returns the axis's current position in
            // the chart's XY view. That position can differ from the stored field if the axis list
            // has changed since. Otherwise the stored index is returned.
            get
            {
                if (ExtensionsClass.IsChartAlive(m_chart, false) && null != m_eyaxis)
                {
                    return m_chart.m_viewXY.m_listYAxes.IndexOf(m_eyaxis);
                }

                return m_iAssignYAxisIndex;
            }

            // hasDataAssignedTo already stores the index and swaps the axis. A notification goes
            // out only when the axis reference really changed, and the last line stores the same
            // value again either way.
            set
            {
                if (this.hasDataAssignedTo(value))
                {
                    this.NotifyChanged(this, this, 65584u, "");
                }

                m_iAssignYAxisIndex = value;
            }
        }

        /// <summary>
        /// Gets or sets the index of X axis assigned to this series.
        /// </summary>
        [Description("Index of X axis assigned to this series.")]
        [DefaultValue(0)]
        public int AssignXAxisIndex
        {
            get
            {
                if (ExtensionsClass.IsChartAlive(m_chart, false) && null != m_exaxis)
                {
                    return m_chart.m_viewXY.m_listXAxes.IndexOf(m_exaxis);
                }

                return m_iAssignXAxisIndex;
            }

            // Works like the Y setter: it notifies only when hasDataAssignedToX reports that the X
            // axis reference changed.
            set
            {
                if (this.hasDataAssignedToX(value))
                {
                    this.NotifyChanged(this, this, 65584u, "");
                }

                m_iAssignXAxisIndex = value;
            }
        }

        /// <summary>
        /// Disable drag to another Y axis, or from one chart to another chart
        /// </summary>
        [Description("Disable dragging from Y axis to another Y axis or from chart to another chart.")]
        [DefaultValue(true)]
        public bool DisableDragToAnotherAxis
        {
            get
            {
                return m_bDisableDragging;
            }
            // OnUIEvent reads this flag. While it is true, the Selecting state never turns into
            // Drag.
            set
            {
                m_bDisableDragging = value;

                this.NotifyChanged(this, this, 0u, "");
            }
        }

        /// <summary>
        /// List of assignable Y axes.
        /// </summary>
        [Description("List of assignable Y axes.")]
        public string[] AssignableYAxes
        {
            // Builds one "title / units" label per Y axis of the chart's XY view, in list order,
            // so a label's array position is the value to give AssignYAxisIndex. It returns null
            // when the series has no owner.
            get
            {
                if (owner == null) return null;

                int num = m_chart.m_viewXY.YAxes.Count;
                string[] s = new string[num];
                for (int i = 0; i < num; i++)
                {
                    s[i] = m_chart.m_viewXY.YAxes[i].m_title.m_strTitleText + " / " + m_chart.m_viewXY.YAxes[i].m_units.m_strTitleText;
                }
                return s;
            }
        }

        /// <summary>
        /// List of assignable X axes.
        /// </summary>
        [Description("List of assignable X axes.")]
        public string[] AssignableXAxes
        {
            // Builds the same labels as AssignableYAxes for the X axes, joining title and units
            // with " // " instead.
            get
            {
                if (owner == null) return null;

                int num = m_chart.m_viewXY.XAxes.Count;
                string[] s = new string[num];
                for (int i = 0; i < num; i++)
                {
                    s[i] = m_chart.m_viewXY.XAxes[i].m_title.m_strTitleText + " // " + m_chart.m_viewXY.XAxes[i].m_units.m_strTitleText;
                }
                return s;
            }
        }


        /// <summary>
        /// Is series including in the mouse interaction.
        /// </summary>
        [Description("Allow series reacting to user device movement.")]
        [DefaultValue(true)]
        public bool AllowUserInteraction
        {
            get
            {
                return m_bUserInteraction;
            }
            // The notification uses flag 32u only when the value really changes; setting the same
            // value again sends 0u.
            set
            {
                bool tmp = m_bUserInteraction;
                m_bUserInteraction = value;

                if (m_bUserInteraction != tmp)
                {
                    this.NotifyChanged(this, this, 32u, "");
                }
                else
                {
                    this.NotifyChanged(this, this, 0u, "");
                }
            }
        }

        /// <summary>
        /// Is the series visible.
        /// </summary>
        [Description("Is the series visible.")]
        [DefaultValue(true)]
        public bool Visible
        {
            get
            {
                return m_bVisible;
            }
            // Visible notifies on every set, even when the value does not change.
            set
            {
                this.m_bVisible = value;

                this.NotifyChanged(this, this, 32u, "");
            }
        }

        /// <summary>
        /// Show in legend box.
        /// </summary>
        [Description("Enlists the series title text in Legend box of the chart.")]
        [DefaultValue(true)]
        public bool ShowInLegendBox
        {
            get
            {
                return m_bShowInLegendBox;
            }
            set
            {
                m_bShowInLegendBox = value;

                this.NotifyChanged(this, this, 16u, "");
            }
        }

        /// <summary>
        /// Include to autofit values.
        /// </summary>
        [Description("Include series values in automatic fit.")]
        [DefaultValue(true)]
        public bool IncludeInAutoFit
        {
            get
            {
                return m_bIncludeInAutoFit;
            }
            set
            {
                m_bIncludeInAutoFit = value;

                this.NotifyChanged(this, this, 0u, "");
            }
        }

        /// <summary>
        /// Limit Y draw range to segment area when y-axes are stacked.
        /// </summary>
        [Description("Limit Y draw range to segment area when y-axes are stacked.")]
        public bool LimitYToStackSegment
        {
            get { return m_bLimitYToStackSegment; }
            // The setter notifies with flag 32u. IsPositionOver, FilterCalculatedPointPairs and
            // FindNearestCoordAndDistance's caller-supplied flag all depend on this limit.
            set
            {
                this.m_bLimitYToStackSegment = value;
                this.NotifyChanged(this, this, 32u, "");
            }
        }

        /// <summary>
        /// Index of legendbox object this should be added to.
        /// </summary>
        [Description("Legendbox index.")]
        [DefaultValue(0)]
        public int LegendBoxIndex
        {
            get
            {
                return this.m_iLegendBoxIndex;
            }
            // The notification is sent only when the index actually changes. Setting the same
            // index again does nothing.
            set
            {
                if (this.m_iLegendBoxIndex != value)
                {
                    this.m_iLegendBoxIndex = value;
                    this.NotifyChanged(this, this, 1048576u, "");
                }
            }
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Invalidates the series data.
        /// Should call after changing data on series.
        /// </summary>
        public virtual void InvalidateData()
        {
            // Call this after changing series data. It goes through this class's NotifyChanged
            // override, which still runs the changed-object checks below.
            this.NotifyChanged(this, this, 65568u, "");
        }

        /// <summary>
        /// Saves the series data to a CSV file.
        /// </summary>
        /// <param name="file">File name</param>
        /// <param name="separator">Separator</param>
        /// <returns>True if saved.</returns>
        public virtual bool SaveToCSV(string file, SeparatorCSV separator)
        {
            // The base writes nothing and returns false; subclasses may override it.
            return false;
        }

        /// <summary>
        /// Every comma becomes a dot before invariant parsing, so "1,5" and "1.5" both give 1.5.
        /// "1,234.5" becomes "1.234.5", which fails to parse and yields NaN. Null text and any
        /// other failure also give NaN instead of an exception.
        /// </summary>
        internal double ParseDouble(string text)
        {
            double value = double.NaN;
            try
            {
                text = text.Replace(',', '.');
                value = double.Parse(text, CultureInfo.InvariantCulture);
            }
            catch
            {
            }
            return value;
        }

        /// <summary>
        /// Loads the series data from a CSV file.
        /// </summary>
        /// <param name="fileName">File name</param>
        /// <param name="separator">Separator</param>
        /// <returns>True if loaded.</returns>
        public virtual bool LoadFromCSV(string fileName, SeparatorCSV separator)
        {
            // The base reads nothing and returns false; subclasses may override it.
            return false;
        }

        /// <summary>
        /// The base series text is an empty string.
        /// </summary>
        public override string ToString()
        {
            return "";
        }

        /// <summary>
        /// Adds flags depending on which sub-object changed, then always forwards with this series
        /// as the sender. Flags are only added while the series has an owner; without one the given
        /// flags pass through unchanged.
        /// </summary>
        internal override void NotifyChanged(object sender, object changedObject, uint flags, string propertyName)
        {
            if (owner != null)
            {
                if (changedObject is PointShapeStyle && sender is PointShapeStyle)
                {
                    flags |= 32u;
                    flags |= 64u;
                }
                else if (changedObject is LineStyle)
                {
                    flags |= 32u;
                    flags |= 64u;
                    // A freeform point-line series also gets its own line-style update, on top of
                    // the added flags.
                    FreeformPointLineSeries freeformSeries = this as FreeformPointLineSeries;
                    if (freeformSeries != null)
                    {
                        freeformSeries.OnLineStyleChanged();
                    }
                }
                else if (changedObject is Fill)
                {
                    flags |= 64u;
                }
                else if (changedObject is ErrorBarSettings)
                {
                    flags |= 32u;
                }
                else if (changedObject is TitleBase)
                {
                    flags |= 64u;
                }
                else if (changedObject == (object)this)
                {
                    flags |= 32u;
                }

                // When a bar series' main fill changes, every per-item fill is disposed and
                // replaced by a new Fill constructed with the main fill as its argument. The item
                // count stays the same.
                BarSeries barSeries = this as BarSeries;
                if (barSeries != null)
                {
                    if (sender == (object)barSeries.m_fill)
                    {
                        foreach (Fill fill in barSeries.m_fills.Items)
                        {
                            fill.Dispose();
                        }
                        for (int i = 0; i < barSeries.m_fills.Items.Count; i++)
                        {
                            barSeries.m_fills.Items[i] = new Fill((IChartNode)barSeries.m_fill);
                        }
                        flags |= 32u;
                        flags |= 64u;
                    }
                }
                else
                {
                    // A band only gets extra flags when the change comes from its own m_fill;
                    // other senders leave the flags as computed above.
                    Band band = this as Band;
                    if (band != null && sender == (object)band.m_fill)
                    {
                        flags |= 32u;
                        flags |= 64u;
                    }
                }
            }

            // The original sender is replaced by this series when forwarding to the base.
            base.NotifyChanged(this, changedObject, flags, propertyName);
        }

        /// <summary>
        /// Clips the segment held in segment to clipBounds and writes the visible part to p1 and
        /// p2. It returns false when nothing is left: no intersection, or a single one that lands
        /// on the inside end. For example, with bounds x 0..10 and a segment (5,5)-(15,5), the
        /// start is inside and the one intersection is (10,5), so p1=(5,5), p2=(10,5) and the
        /// result is true.
        /// </summary>
        private static bool ClipLine(RectangleRD clipBounds, ref PointFloat p1, ref PointFloat p2, ref bool clip, ref LineSegment segment)
        {
            p1 = segment.Start;
            p2 = segment.End;

            segment.StartInside = clipBounds.Contains(p1);
            segment.EndInside = clipBounds.Contains(p2);

            // A segment fully inside keeps its original ends and leaves clip untouched. Otherwise
            // clip is set to true, even in the one-point case that returns false.
            if (!(segment.StartInside && segment.EndInside))
            {
                // Clip the line to the bounds
                List<PointFloat> clippedIntersectionPoints = MathRoutines.LineRectIntersectPoints(clipBounds, p1, p2);

                switch (clippedIntersectionPoints.Count)
                {
                    case 0:
                        return false;

                    case 1:
                        if (segment.StartInside)
                        {
                            p2 = clippedIntersectionPoints[0];
                        }
                        else
                        {
                            p1 = clippedIntersectionPoints[0];
                        }

                        if (p1 == p2)
                        {
                            clip = true;
                            return false;
                        }
                        break;

                    case 2:
                        p1 = clippedIntersectionPoints[0];
                        p2 = clippedIntersectionPoints[1];
                        break;
                }
                clip = true;
            }

            return true;
        }

        /// <summary>
        /// Free data which is specific for data irrespective of axes.
        /// </summary>
        /// <param name="xFree">x data free</param>
        internal virtual void FreeDrawData(bool xFree = false)
        {
            // The base ignores xFree and only clears the legend draw data.
            FreeDrawDataSt7();
        }

        internal virtual void FreeDrawDataSt7()
        {
            // The legend caption and color rectangles are reset to empty so that no stale layout
            // rectangles remain.
            if (m_legendBoxObject != null)
            {
                m_legendBoxObject.m_captionPosition = RectangleRD.Empty;
                m_legendBoxObject.m_colorCaption = RectangleRD.Empty;
            }
        }

        #region Getters for X and Y values. 

        /// <summary>
        /// Get count of data values.
        /// </summary>
        /// <returns>Count</returns>
        internal virtual int GetCount()
        {
            // GetNearestPoint uses this count for non-block data. The base has no data and returns
            // 0.
            return 0;
        }

        /// <summary>
        /// Get number of data points.
        /// </summary>
        /// <returns>Number of points</returns>
        internal virtual long GetNumberOfPoints()
        {
            // GetNearestPoint uses this long count when hasBlocks is true. The base returns 0.
            return 0L;
        }

        /// <summary>
        /// Get point X-Y values at index.
        /// </summary>
        /// <param name="index">Point Index</param>
        /// <returns>Point X-Y point values at index</returns>
        internal virtual PointDouble2D GetPointXY(int index)
        {
            // A NaN pair means "no point" in the base, so callers get NaN coordinates.
            return new PointDouble2D(double.NaN, double.NaN);
        }

        /// <summary>
        /// Digital line series get a NaN point here. Every other series forwards to the int
        /// overload with the index cast to int.
        /// </summary>
        internal virtual PointDouble2D GetPointXY(long index)
        {
            if (this is DigitalLineSeries)
            {
                return new PointDouble2D(double.NaN, double.NaN);
            }
            return GetPointXY((int)index);
        }

        /// <summary>
        /// Get point Y value at xIndex.
        /// </summary>
        /// <param name="pos">x</param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.AggressiveInlining)] 
        internal virtual double GetPointY(int pos)
        {
            return double.NaN;
        }

        /// <summary>
        /// Get nearest point graph coordinate Y by X.
        /// </summary>
        /// <param name="x">X coordinate</param>
        /// <param name="hasBlocks">Whether the series has block data</param>
        /// <param name="lineData">Line series solve result</param>
        /// <param name="digitalData">Digital line series solve result</param>
        /// <param name="usePrev">Use previously solved search range</param>
        /// <param name="start">Range start</param>
        /// <param name="end">Range end</param>
        /// <param name="clip">Graph clip range</param>
        /// <returns>Nearest value graph coordinate Y at point x</returns>
        internal virtual int GetNearestPoint(ref float x, bool hasBlocks, LineSeriesCoordinateSolveResult lineData, DigitalLineSeriesCoordinateSolveResult digitalData, bool usePrev, double start, double end, GraphClip clip = null)
        {
            // Without a clip, one is looked up from the X axis graph ranges at pixel x. A clip
            // that is found overrides start and end; otherwise the caller's values stay.
            if (clip == null)
            {
                int num = m_exaxis.HelperGetIndexOfValue(x);
                clip = m_exaxis.GetGraphClipRange((int)x, 0, num, true);
            }

            if (clip != null)
            {
                start = clip.start;
                end = clip.end;
            }

            // Block data count points as a long through GetNumberOfPoints, and other data use
            // GetCount. This count decides whether a following point exists.
            long numOfPts = hasBlocks ? GetNumberOfPoints() : GetCount();
            BlockSeriesBase blockSeriesBase = this as BlockSeriesBase;
            double xVal;
            // xVal is the X data value under pixel x. Only the block branches below use it, to
            // choose between two neighbouring points.
            m_exaxis.GetAbsoluteCalibration((int)x, out xVal, false);

            int valueGraph = 0;

            float near_x, coordTop, coordBottom;
            if (hasBlocks)
            {
                near_x = digitalData.NearestX;
                coordTop = digitalData.CoordTop;
                coordBottom = digitalData.CoordBottom;
            }
            else
            {
                near_x = lineData.NearestX;
                coordTop = lineData.CoordTop;
                coordBottom = lineData.CoordBottom;
            }

            // When usePrev is false, the previous solve result is not searched and the result is
            // the middle of its Y span, computed at the end.
            if (usePrev)
            {
                // searchStart is the index just before the solved range. It is -1 when the range
                // begins at the first point, which selects the start-of-data case below.
                long searchStart = hasBlocks ? digitalData.MinIndex - 1L : lineData.MinIndex - 1;
                
                const int a = 1;
                // Within one pixel of the solved nearest X, x snaps to it. For example, x 100.4
                // rounds to 100, so any near_x from 99 to 101 snaps.
                if (MathRoutines.RoundToInt(x) - a <= near_x && MathRoutines.RoundToInt(x) + a >= near_x)
                {
                    x = near_x;

                    // Must be exact calibrate.
                    if (hasBlocks)
                    {
                        PointDouble2D xy = GetPointXY(digitalData.MinIndex);
                        valueGraph = (int)m_eyaxis.ValueToCoord(xy.Y + blockSeriesBase.m_dOffset);
                    }
                    else
                    {
                        valueGraph = MathRoutines.RoundToInt((coordTop + coordBottom) / 2);
                    }
                }
                else if ((near_x < x && m_exaxis.m_bReversed) || (x < near_x && !m_exaxis.m_bReversed))
                {
                    // Here x lies before near_x in axis direction: left of it, or right of it on a
                    // reversed axis. With no point before the range, x snaps to near_x and the
                    // first solved point's Y is used.
                    if (searchStart < 0L)
                    {
                        x = near_x;
                        // The data is ending but we must draw a line to data end because there are no more data.
                        PointDouble2D pnt = hasBlocks ? GetPointXY(digitalData.MinIndex) : GetPointXY(lineData.MinIndex);
                        if (null != blockSeriesBase)
                        {
                            pnt.Y += blockSeriesBase.m_dOffset;
                        }
                        valueGraph = (int)m_eyaxis.ValueToCoord(pnt.Y);
                    }
                    else if (searchStart < numOfPts - 1L)
                    {
                        // There is a point after searchStart, so the result is taken from the pair
                        // searchStart and searchStart+1.
                        PointDouble2D data = GetPointXY(searchStart);
                        PointDouble2D data2 = GetPointXY(searchStart + 1L);

                        if (hasBlocks)
                        {
                            // For block data, the point nearer to xVal in X value wins, and a tie
                            // goes to the earlier point.
                            if (System.Math.Abs(data.X - xVal) <= System.Math.Abs(data2.X - xVal))
                            {
                                valueGraph = (int)m_eyaxis.ValueToCoord(data.Y + blockSeriesBase.m_dOffset);
                            }
                            else
                            {
                                valueGraph = (int)m_eyaxis.ValueToCoord(data2.Y + blockSeriesBase.m_dOffset);
                            }
                        }
                        else
                        {
                            // Both Y values get the series' m_dOffset, the same shift the other
                            // branches add, before they are converted to pixels.
                            if (null != blockSeriesBase)
                            {
                                data.Y += blockSeriesBase.m_dOffset;
                                data2.Y += blockSeriesBase.m_dOffset;
                            }

                            ConvertLineEndCoordsToScreen(data, data2, this.m_bContinuousOverScaleBreak, out var diff_xAbs, out var diff_yAbs, out var x_global, out var x2_global, out var x_local, out var x2_local, clip);

                            // For a pair less than one pixel apart in X, the midpoint Y is used
                            // instead of dividing by a tiny width.
                            if (-1 < diff_xAbs && diff_xAbs < 1)
                            {
                                valueGraph = (int)((x_local + x2_local) / 2);
                            }
                            else
                            {
                                // This interpolates linearly from the left end. For example, ends
                                // at (100, 200) and (110, 180) with x 104 give 200 + (4/10)(-20) =
                                // 192.
                                valueGraph = (int)(x_local + ((x - x_global) / diff_xAbs) * diff_yAbs);
                                // Tolerance wise limits -2147483648 and 2147483647
                                if (x_local < -2147483648 || x_local > 2147483647)
                                {
                                    // When the left end's Y is outside int range, the value is
                                    // interpolated back from the right end instead.
                                    valueGraph = (int)(x2_local - (((x2_global - x) / diff_xAbs) * diff_yAbs));
                                }
                            }
                        }
                    }
                    else
                    {
                        // The data is ending but we must draw a line to data end because there are no more data.
                        x = near_x;
                        // There is no next point, so x snaps to near_x and the last point's Y,
                        // plus any offset, is used.
                        PointDouble2D pnt = hasBlocks ? GetPointXY(numOfPts - 1L) : GetPointXY((int)numOfPts - 1);
                        if (null != blockSeriesBase)
                        {
                            pnt.Y += blockSeriesBase.m_dOffset;
                        }
                        valueGraph = (int)m_eyaxis.ValueToCoord(pnt.Y);
                    }
                }
                else
                {
                    // Here x is at or beyond near_x in axis direction, so the pair from the solved
                    // range's last index onward is used.
                    long searchEnd = hasBlocks ? digitalData.MinIndex + digitalData.PointCount - 1L : lineData.MinIndex + lineData.PointCount - 1;

                    if (searchEnd < numOfPts - 1L)
                    {
                        PointDouble2D data = GetPointXY(searchEnd);
                        PointDouble2D data2 = GetPointXY(searchEnd + 1L);

                        if (hasBlocks)
                        {
                            // For block data this is a step choice. The earlier point is used
                            // while its X value is at or before xVal, and the next point
                            // otherwise.
                            if (data.X <= xVal)
                            {
                                valueGraph = (int)m_eyaxis.ValueToCoord(data.Y + blockSeriesBase.m_dOffset);
                            }
                            else
                            {
                                valueGraph = (int)m_eyaxis.ValueToCoord(data2.Y + blockSeriesBase.m_dOffset);
                            }
                        }
                        else
                        {
                            if (null != blockSeriesBase)
                            {
                                data.Y += blockSeriesBase.m_dOffset;
                                data2.Y += blockSeriesBase.m_dOffset;
                            }

                            ConvertLineEndCoordsToScreen(data, data2, this.m_bContinuousOverScaleBreak, out var diff_xAbs, out var diff_yAbs, out var x_global, out var x2_global, out var x_local, out var x2_local, clip);

                            if (-1 < diff_xAbs && diff_xAbs < 1)
                            {
                                valueGraph = (int)((x_local + x2_local) / 2);
                            }
                            else
                            {
                                valueGraph = (int)(x_local + ((x - x_global) / diff_xAbs) * diff_yAbs);
                            }
                        }
                    }
                    else
                    {
                        // The data is ending but we must draw a line to data end because there are no more data.
                        x = near_x;
                        PointDouble2D pnt = hasBlocks ? GetPointXY(numOfPts - 1L) : GetPointXY((int)numOfPts - 1);
                        if (null != blockSeriesBase)
                        {
                            pnt.Y += blockSeriesBase.m_dOffset;
                        }
                        valueGraph = (int)m_eyaxis.ValueToCoord(pnt.Y);
                    }
                }
            }
            else
            {
                // Without usePrev, the result is the rounded midpoint of the solved top and bottom
                // coordinates; for example, 120 and 130 give 125.
                valueGraph = MathRoutines.RoundToInt((coordTop + coordBottom) / 2);
            }

            return valueGraph;
        }

        /// <summary>
        /// x_global and x2_global receive screen X, and x_local and x2_local receive screen Y. The
        /// ends are swapped as pairs so that x_global is the left one. diff_xAbs is therefore zero
        /// or positive for finite coordinates, and diff_yAbs is the Y change from left to right.
        /// </summary>
        internal void ConvertLineEndCoordsToScreen(PointDouble2D point1, PointDouble2D point2, bool continuousOverBreak, out float diff_xAbs, out float diff_yAbs, out float x_global, out float x2_global, out float x_local, out float x2_local, GraphClip clip = null)
        {
            x_global = m_exaxis.ValueToCoordOverBreaks(point1.X, continuousOverBreak, clip);
            x2_global = m_exaxis.ValueToCoordOverBreaks(point2.X, continuousOverBreak, clip);

            x_local = m_eyaxis.ValueToCoord(point1.Y);
            x2_local = m_eyaxis.ValueToCoord(point2.Y);

            if (x2_global < x_global)
            {
                Tools.Swap(ref x_global, ref x2_global);
                Tools.Swap(ref x_local, ref x2_local);
            }

            diff_xAbs = x2_global - x_global;
            diff_yAbs = x2_local - x_local;
        }

        /// <summary>
        /// This overload works the same way but takes points that are already in pixels, so no axis
        /// conversion is done.
        /// </summary>
        internal void ConvertLineEndCoordsToScreen(PointFloat pt1, PointFloat pt2, out float diff_xAbs, out float diff_yAbs, out float x_global, out float x2_global, out float x_local, out float x2_local)
        {
            x_global = pt1.X;
            x2_global = pt2.X;

            x_local = pt1.Y;
            x2_local = pt2.Y;

            if (x2_global < x_global)
            {
                Tools.Swap(ref x_global, ref x2_global);
                Tools.Swap(ref x_local, ref x2_local);
            }

            diff_xAbs = x2_global - x_global;
            diff_yAbs = x2_local - x_local;
        }

        #endregion Getters for X and Y values. 

        /// <summary>
        /// Only the array reference is stored. m_clipAreasFiltered is rebuilt by
        /// CreateFilterClipAreas, not here.
        /// </summary>
        public void SetClipAreas(ClipArea[] clipAreas)
        {
            m_clipAreas = clipAreas;
            this.NotifyChanged(this, this, 0u, "");
        }

        /// <summary>
        /// Returns the same array reference that SetClipAreas stored, or null.
        /// </summary>
        public ClipArea[] GetClipAreas()
        {
            return m_clipAreas;
        }

        /// <summary>
        /// Merges overlapping clip areas into m_clipAreasFiltered, all X runs first and then Y
        /// runs, each in ascending Begin order. For example, X areas [0,5], [3,8], [10,12]: [3,8]
        /// overlaps [0,5] and merges into [0,8], while [10,12] stays separate. A null or empty
        /// input sets the filtered array to null.
        /// </summary>
        internal void CreateFilterClipAreas()
        {
            if (m_clipAreas != null && m_clipAreas.Length != 0)
            {
                List<ClipArea> clipAreaSorter = new List<ClipArea>(m_clipAreas);
                clipAreaSorter.Sort(comparer);

                List<ClipArea> clipAreaCollector = new List<ClipArea>(clipAreaSorter.Count);
                ClipArea area = clipAreaSorter.Find((ClipArea ca) => ca.ClipDirection == ClipDirection.X);
                if (area.ClipDirection == ClipDirection.X)
                {
                    double end = area.End;
                    int index = clipAreaSorter.IndexOf(area);

                    while (index < clipAreaSorter.Count)
                    {
                        // Every following area that overlaps the run's first area, with its
                        // original End, is absorbed, and the run's end grows to the largest End
                        // seen. An area of the other direction never collides, so it ends the run.
                        while (index < clipAreaSorter.Count && ClipAreasCollide(clipAreaSorter[index], area))
                        {
                            if (ClipDirection.X == clipAreaSorter[index].ClipDirection)
                            {
                                end = Math.Max(end, clipAreaSorter[index].End);
                            }
                            ++index;
                        }

                        area.End = end;
                        clipAreaCollector.Add(area);

                        // Skips forward to the next area of this direction, which starts a new run
                        // even if it overlaps the previous merged end.
                        for (; index < clipAreaSorter.Count; ++index)
                        {
                            if (clipAreaSorter[index].ClipDirection == ClipDirection.X)
                            {
                                break;
                            }
                        }

                        // When the index reaches the end, the outer loop stops after adding the
                        // last run.
                        if (index < clipAreaSorter.Count)
                        {
                            area = clipAreaSorter[index];
                            end = area.End;
                        }
                    }
                }

                // The Y pass repeats the X merge exactly, appending Y runs after all X runs.
                area = clipAreaSorter.Find((ClipArea ca) => ca.ClipDirection == ClipDirection.Y);
                if (area.ClipDirection == ClipDirection.Y)
                {
                    double end = area.End;
                    int index = clipAreaSorter.IndexOf(area);

                    while (index < clipAreaSorter.Count)
                    {
                        while (index < clipAreaSorter.Count && ClipAreasCollide(clipAreaSorter[index], area))
                        {
                            if (ClipDirection.Y == clipAreaSorter[index].ClipDirection)
                            {
                                end = Math.Max(end, clipAreaSorter[index].End);
                            }
                            ++index;
                        }

                        area.End = end;
                        clipAreaCollector.Add(area);

                        for (; index < clipAreaSorter.Count; ++index)
                        {
                            if (clipAreaSorter[index].ClipDirection == ClipDirection.Y)
                            {
                                break;
                            }
                        }

                        if (index < clipAreaSorter.Count)
                        {
                            area = clipAreaSorter[index];
                            end = area.End;
                        }
                    }
                }

                m_clipAreasFiltered = clipAreaCollector.ToArray();
            }
            else
            {
                m_clipAreasFiltered = null;
            }
        }

        // Returns if clip areas are collide (or overlap) 
        private bool ClipAreasCollide(ClipArea a1, ClipArea a2)
        {
            // If the clip areas are of different direction.
            if (a1.ClipDirection != a2.ClipDirection)
            {
                // Areas of different directions never collide, so X and Y areas are never merged
                // together.
                return false;
            }

            // Box a1 may overlap all or part of box a2
            // if one of the four conditions below hold
            if ((a2.Begin <= a1.Begin && a1.Begin <= a2.End) ||
                (a2.Begin <= a1.End && a1.End <= a2.End) ||
                (a1.Begin <= a2.Begin && a2.Begin <= a1.End) ||
                (a1.Begin <= a2.End && a2.End <= a1.End))
            {
                // Intervals are treated as closed, so areas that only touch, such as [0,5] and
                // [5,9], count as overlapping.
                return true;
            }

            return false;
        }

        /// <summary>
        /// Sorts ascending by Begin. Equal Begins compare as 0, and List.Sort is unstable, so their
        /// relative order may change.
        /// </summary>
        private int ClipAreaSort(ClipArea a, ClipArea b)
        {
            if (a.Begin == b.Begin)
            {
                return 0;
            }
            if (!(a.Begin < b.Begin))
            {
                return 1;
            }
            return -1;
        }

        #endregion

        #region Protected methods

        internal override bool OnUIEvent(UserInteractiveDeviceEventArgs deviceEvent, UserInteractiveDeviceEventType deviceEventType, EventArgument argument, bool handleInside, bool handlePersonal, bool handleNonPersonal)
        {
            // Hidden or non-interactive series ignore input. Turning interaction off also resets
            // the state to Idle so that no selection or drag is left over.
            if (!m_bVisible || !m_bUserInteraction)
            {
                if (!m_bUserInteraction)
                {
                    m_eInteractionState = InteractionState.Idle;
                }

                return false;
            }

            bool m_bRepaint;

            m_bRepaint = base.OnUIEvent(deviceEvent, deviceEventType, argument, handleInside, handlePersonal, handleNonPersonal);

            // A drag starts once the pointer has moved more than 5 pixels in Manhattan distance
            // from the press point while selecting. For example, a press at (10,10) and a move to
            // (13,13) give 3+3=6, so the state becomes Drag.
            if (!m_bDisableDragging &&
                m_eInteractionState == InteractionState.Selecting &&
                deviceEventType == UserInteractiveDeviceEventType.Moved)
            {
                if (5 < Math.Abs(m_iMouseDownX - m_iMouseX) + Math.Abs(m_iMouseDownY - m_iMouseY))
                {
                    m_eInteractionState = InteractionState.Drag;
                    this.SetItemDragStartPosition();
                    m_bRepaint = true;
                }
            }
            // The cursor is updated here only when the event was not handled inside.
            if (!handleInside)
            {
                this.SetProperCursor();
            }

            // A click or double-click counts only if the pointer stayed within 5 pixels of the
            // press point. When m_bIsItemClicked is false, the state returns to Idle.
            if (deviceEventType == UserInteractiveDeviceEventType.ButtonClicked ||
                deviceEventType == UserInteractiveDeviceEventType.ButtonDoubleClicked)
            {
                if (m_ePrevInteractionState != InteractionState.Idle)
                {
                    if (m_bIsItemClicked)
                    {
                        //Find out if we are clicking or double clicking
                        if (Math.Abs(m_iMouseDownX - m_iMouseX) + Math.Abs(m_iMouseDownY - m_iMouseY) <= 5)
                        {
                            m_eInteractionState = (deviceEventType == UserInteractiveDeviceEventType.ButtonClicked) ?
                                InteractionState.Clicked : InteractionState.DoubleClicked;
                        }
                    }
                    else
                    {
                        m_eInteractionState = InteractionState.Idle;
                    }
                    m_bRepaint = true;
                }
            }
            else if (deviceEventType == UserInteractiveDeviceEventType.ButtonUp)
            {
                // Releasing the button during a drag ends it in the Release state.
                if (m_eInteractionState == InteractionState.Drag)
                {
                    m_eInteractionState = InteractionState.Release;
                    m_bRepaint = true;
                }

                // A button-up within 5 pixels of the press on a clicked item also becomes Release.
                // Without an item click the state falls back to Idle.
                if (m_ePrevInteractionState != InteractionState.Idle)
                {
                    if (m_bIsItemClicked)
                    {
                        if (Math.Abs(m_iMouseDownX - m_iMouseX) + Math.Abs(m_iMouseDownY - m_iMouseY) <= 5)
                        {
                            m_eInteractionState = InteractionState.Release;
                        }
                    }
                    else
                    {
                        m_eInteractionState = InteractionState.Idle;
                    }
                    m_bRepaint = true;
                }
            }

            // Any change of state from the previous one sets m_bFocusOrUnfocus.
            if (m_eInteractionState != m_ePrevInteractionState)
            {
                m_bFocusOrUnfocus = true;
            }

            return m_bRepaint;
        }

        /// <summary>
        /// Bisects values expected to ascend and returns the index nearest xValue, or -1 when
        /// length is 0. When the midpoint value is NaN, the bounds step inward to valid values. For
        /// example, with values 1,3,5,7 and xValue 4.2, low moves to 1 and then high to 2.
        /// Candidate 1 (value 3) equals low, so it is compared with indices 0 and 2, and 5 is
        /// nearer (0.8 against 1.2), giving 2.
        /// </summary>
        internal static int GetNearestPointIndex(IDataReader data, double xValue, int length)
        {
            if (length < 1)
            {
                return -1;
            }

            int low = 0;
            int high = length - 1;

            int globalLow = low;
            int globalHigh = high;

            while (true)
            {
                // globalLow and globalHigh keep the last bounds known to hold valid values, so the
                // NaN handling can fall back to them.
                int candidate = (low + high) / 2;
                double candidate_value = data.GetValue(candidate);

                // Candidate has no valid value, search for valid values around it
                if (ChartTools.IsNaN(candidate_value) && low != high)
                {
                    // The upward scan from low stops at the first valid value. If that value is at
                    // or below xValue, it becomes the new global low. If it is above xValue, low
                    // is reset to the previous global low.
                    bool searching = true;
                    int prev_low = low;
                    int prev_high = high;

                    // Search valid value upwards from low
                    while (searching && low < candidate)
                    {
                        candidate_value = data.GetValue(++low);
                        searching = ChartTools.IsNaN(candidate_value);
                        if (!searching)
                        {
                            if (xValue < candidate_value)
                                low = globalLow;
                            else
                                globalLow = low;
                        }
                    }

                    // If the scan reached the candidate without finding a valid value, low goes
                    // back to the global low.
                    if (searching)
                    {
                        if (low == candidate)
                        {
                            low = globalLow;
                        }
                    }
                    else if (low == prev_low)
                    {
                        // A valid value was found, but low ended where it started, so the downward
                        // scan from high runs too.
                        searching = true;
                    }

                    // Search valid value downwards from high
                    while (searching && low < high)
                    {
                        // The scan downward stops at the first valid value. If that value is at or
                        // above xValue, it becomes the new global high. If it is below xValue,
                        // high is reset and the scan stops.
                        candidate_value = data.GetValue(--high);
                        searching = ChartTools.IsNaN(candidate_value);
                        if (!searching)
                        {
                            if (xValue <= candidate_value)
                                globalHigh = high;
                            else
                            {
                                high = globalHigh;
                                break;
                            }
                        }
                    }

                    // No valid value was found in either direction. The only remaining answer is
                    // globalHigh if it holds a valid value, otherwise -1.
                    if (searching)
                    {
                        // Check if high contains valid value
                        if (low == prev_low && !ChartTools.IsNaN(data.GetValue(globalHigh)))
                        {
                            return globalHigh;
                        }

                        return -1;
                    }

                    // If the bounds moved, bisection continues with them. If they did not,
                    // globalLow becomes the candidate to validate.
                    if (low != high)
                    {
                        if (low != prev_low || high != prev_high)
                        {
                            continue;
                        }

                        low = globalLow;
                        high = globalHigh;
                        candidate = low;
                        candidate_value = data.GetValue(candidate);
                    }
                    else
                    {
                        candidate = low;
                    }
                }

                // Validate candidate value
                if (candidate == low)
                {
                    // Once bisection reaches the low bound, an exact match returns at once.
                    // Otherwise the candidate competes with the index below it and with
                    // globalHigh.
                    double valueDif = Math.Abs(candidate_value - xValue);
                    // Check early out
                    if (valueDif <= double.Epsilon)
                    {
                        return candidate;
                    }

                    low = candidate - 1;
                    if (low < 0)
                    {
                        low = 0;
                    }
                    high = globalHigh;

                    double val_low, val_hi;

                    bool valueDifIsNaN = ChartTools.IsNaN(valueDif);

                    // With a NaN candidate, low moves down and high moves up to the nearest valid
                    // values, stopping at the first and last index.
                    if (valueDifIsNaN)
                    {
                        // A NaN candidate pushes low down and high up to the nearest valid values,
                        // stopping at the first and last index.
                        while (0 < low && ChartTools.IsNaN(data.GetValue(low)))
                        {
                            low--;
                        }
                        while (high < length - 1 && ChartTools.IsNaN(data.GetValue(high)))
                        {
                            high++;
                        }
                    }

                    val_low = data.GetValue(low);
                    val_hi = data.GetValue(high);

                    if (valueDifIsNaN)
                    {
                        if (ChartTools.IsNaN(val_low) && ChartTools.IsNaN(val_hi))
                        {
                            // If both neighbours are also NaN, the middle index of the data is
                            // returned.
                            return (length / 2);
                        }
                        else if (!ChartTools.IsNaN(val_low) && ChartTools.IsNaN(val_hi))
                        {
                            return low;
                        }
                        else if (ChartTools.IsNaN(val_low) && !ChartTools.IsNaN(val_hi))
                        {
                            return high;
                        }
                        else if ((Math.Abs(val_low - xValue) < Math.Abs(val_hi - xValue)))
                        {
                            return low;
                        }
                        return high;
                    }

                    bool lowIsNaN = ChartTools.IsNaN(val_low);
                    bool highIsNaN = ChartTools.IsNaN(val_hi);

                    // A valid candidate with two invalid neighbours is kept. With exactly one
                    // valid neighbour, that neighbour wins only when it is strictly nearer.
                    if (lowIsNaN && highIsNaN)
                    {
                        return candidate;
                    }
                    else if (!lowIsNaN && highIsNaN)
                    {
                        if (valueDif < Math.Abs(val_low - xValue))
                        {
                            return candidate;
                        }
                        return low;
                    }
                    else if (lowIsNaN && !highIsNaN)
                    {
                        if (valueDif < Math.Abs(val_hi - xValue))
                        {
                            return candidate;
                        }
                        return high;
                    }

                    // All are valid
                    double valDif1 = Math.Abs(val_low - xValue), valDif2 = Math.Abs(val_hi - xValue);
                    // With all three valid, high wins only when it is no farther than the
                    // candidate and strictly nearer than low. Low then needs to be strictly nearer
                    // than the candidate, so ties keep the candidate.
                    if (valDif2 <= valueDif && valDif2 < valDif1)
                    {
                        return high;
                    }
                    if (valDif1 < valueDif)
                    {
                        return low;
                    }
                    return candidate;
                }

                // Continue search until found
                if (candidate_value < xValue)
                {
                    // low moves to the candidate itself, not past it, which is how candidate ==
                    // low eventually triggers the final check above.
                    low = candidate;
                }
                else if (xValue < candidate_value)
                {
                    high = candidate;
                }
                else // There are more than one with same value
                {
                    // A value equal to xValue returns at once, so with duplicate values any one of
                    // them may be returned.
                    return candidate;
                }

                // The global bounds follow every normal bisection step, so NaN handling falls back
                // to the latest ones.
                globalLow = low;
                globalHigh = high;
            }
        }

        /// <summary>
        /// Walks calculatedPointPairs two at a time as line pieces and updates interceptXY,
        /// minValue (squared pixels), minIndex_index and, for some pieces, m_p_between_lineEnds.
        /// Block-type series overwrite the result for any piece that spans globalG's X, using only
        /// the vertical distance. Other series keep a piece only if it is at least as close as
        /// minValue. They use the foot point from MathRoutines.CalculateDivision, or the two end
        /// points when it returns NaN.
        /// </summary>
        internal void FindNearestPoints(List<PointFloat> calculatedPointPairs, List<bool> startMarkings,
                    float x, long globalDataIndex, int localSearchX, float xStart, long globalDataIndexStart, int localSearchXstart, PointFloat globalG, ref PointFloat interceptXY, ref long minIndex_index, ref int minIndex_searchXState, ref float minValue)
        {
            bool block = this is ProgressiveSingleLineSeriesBase || this is LiteLineSeries ||
                                this is SampleDataBlockSeries ||
                                this is DigitalLineSeries;

            int indexX = m_exaxis.HelperGetIndexOfValue(globalG.X);
            m_exaxis.GetGraphClipRange((int)globalG.X, 0, indexX, true);

            for (int i = 0; i < calculatedPointPairs.Count; i += 2)
            {
                PointFloat decimated_pnt1 = calculatedPointPairs[i];
                PointFloat decimated_pnt2 = calculatedPointPairs[i + 1];

                // Pieces of zero length are skipped.
                if (decimated_pnt1 == decimated_pnt2)
                {
                    continue;
                }

                if (block)
                {
                    // In monotonic terms
                    float lowerEnd_x = decimated_pnt1.X, lowerEnd_y = decimated_pnt1.Y;
                    float upperEnd_x = decimated_pnt2.X, upperEnd_y = decimated_pnt2.Y;

                    // The ends are ordered by X so that the span test and the interpolation below
                    // work whatever the drawing direction.
                    if (upperEnd_x < lowerEnd_x)
                    {
                        Tools.Swap(ref lowerEnd_x, ref upperEnd_x);
                        Tools.Swap(ref lowerEnd_y, ref upperEnd_y);
                    }

                    float mouse_x = globalG.X;

                    if (lowerEnd_x <= mouse_x && mouse_x <= upperEnd_x)
                    {
                        float width = upperEnd_x - lowerEnd_x;
                        float height = upperEnd_y - lowerEnd_y;
                        int y_line;
                        // For a piece narrower than one pixel, the midpoint Y is used instead of
                        // dividing by its width.
                        if (-1 < width && width < 1)
                        {
                            y_line = (int)((lowerEnd_y + upperEnd_y) / 2);
                        }
                        else
                        {
                            // This interpolates at the pointer's X. For example, ends at (10,40)
                            // and (20,60) with the pointer at x 15 give 40 + 5/10*20 = 50.
                            y_line = (int)(lowerEnd_y + (mouse_x - lowerEnd_x) / width * height);
                            // Tolerance wise limits -2147483648 and 2147483647
                            if (lowerEnd_y < -2147483648 || lowerEnd_y > 2147483647)
                            {
                                // When lowerEnd_y is outside int range, the value is interpolated
                                // back from the upper end instead.
                                y_line = (int)(upperEnd_y - (upperEnd_x - mouse_x) / width * height);
                            }
                        }

                        interceptXY.X = globalG.X;
                        interceptXY.Y = y_line;
                        // The stored distance is the squared vertical gap. For example, a pointer
                        // at y 53 against a line at y 50 gives 9.
                        minValue = (globalG.Y - y_line);
                        minValue *= minValue;

                        // The data index comes from whichever of x and xStart is nearer the
                        // piece's second end.
                        if (System.Math.Abs(x - decimated_pnt2.X) < System.Math.Abs(xStart - decimated_pnt2.X))
                        {
                            minIndex_index = globalDataIndex;
                        }
                        else
                        {
                            minIndex_index = globalDataIndexStart;
                        }
                    }
                }
                else
                {
                    float t_div;
                    PointFloat point_c;
                    float d;

                    t_div = MathRoutines.CalculateDivision(decimated_pnt1, decimated_pnt2, globalG, out point_c, out d);

                    // When CalculateDivision returns NaN, each end point is tested on its own by
                    // squared distance.
                    if (float.IsNaN(t_div))
                    {
                        // Distance from point A to point P.
                        t_div = MathRoutines.DistanceSquared(decimated_pnt1, globalG);
                        if (t_div <= minValue)
                        {
                            minValue = t_div;
                            interceptXY = decimated_pnt1;
                            if (System.Math.Abs(x - decimated_pnt1.X) < System.Math.Abs(xStart - decimated_pnt1.X))
                            {
                                // The index is stored negated unless this piece is flagged in
                                // startMarkings and the search state is 1. minIndex_searchXState
                                // records which search state produced it.
                                minIndex_index = (startMarkings != null && startMarkings[i] && localSearchX == 1) ? globalDataIndex : -globalDataIndex;
                                minIndex_searchXState = localSearchX;
                            }
                            else
                            {
                                minIndex_index = (startMarkings[i] && startMarkings[i] && localSearchXstart == 1) ? globalDataIndexStart : -globalDataIndexStart;
                                minIndex_searchXState = localSearchXstart;
                            }
                        }

                        // Distance from point B to point P.
                        t_div = MathRoutines.DistanceSquared(decimated_pnt2, globalG);
                        if (t_div <= minValue)
                        {
                            minValue = t_div;
                            interceptXY = decimated_pnt2;
                            if (System.Math.Abs(x - decimated_pnt2.X) < System.Math.Abs(xStart - decimated_pnt2.X))
                            {
                                minIndex_index = (startMarkings[i] && startMarkings[i] && localSearchX == 1) ? globalDataIndex : -globalDataIndex;
                                minIndex_searchXState = localSearchX;
                            }
                            else
                            {
                                minIndex_index = (startMarkings[i] && startMarkings[i] && localSearchXstart == 1) ? globalDataIndexStart : -globalDataIndexStart;
                                minIndex_searchXState = localSearchXstart;
                            }
                        }
                    }
                    else if (t_div <= minValue)
                    {
                        // A foot point at least as close as before replaces the intercept, and the
                        // index is chosen by nearness in X as in the block case.
                        minValue = t_div;
                        interceptXY = point_c;

                        if (System.Math.Abs(x - decimated_pnt2.X) < System.Math.Abs(xStart - decimated_pnt2.X))
                        {
                            minIndex_index = globalDataIndex;
                        }
                        else
                        {
                            minIndex_index = globalDataIndexStart;
                        }

                        // From pnt 1 to point c.
                        float pnt1_pntc = MathRoutines.DistanceBetweenPoints(decimated_pnt1, point_c);
                        // From pnt 2 to point c.
                        float pnt2_pntc = MathRoutines.DistanceBetweenPoints(decimated_pnt2, point_c);

                        // m_p_between_lineEnds becomes the foot point's fraction along the piece.
                        // For example, 3 px from the first end and 7 px from the second give 0.3.
                        float distFromBeginningToIntercept = pnt1_pntc + pnt2_pntc;
                        // Distance from pnt1 to point c, as part of full line length.
                        m_p_between_lineEnds = pnt1_pntc / distFromBeginningToIntercept;
                    }
                }
            }
        }

        /// <summary>
        /// Clips the screen segment point1 to point2 to limits, then cuts out the ranges in
        /// m_clipAreasFiltered. The visible rest comes back as consecutive start/end pairs. The
        /// result is null when the segment misses limits entirely, a pair of the same point for a
        /// zero-length segment, and it can be empty when clip areas hide everything. The clip
        /// argument supplies the X value range and the area used for Y gaps.
        /// </summary>
        internal List<PointFloat> FilterCalculatedPointPairs(PointFloat point1, PointFloat point2, RectangleRD limits, GraphClip clip, int indexX)
        {
            LineSegment segment;
            List<PointFloat> calcPoints = new List<PointFloat>();
            if (point1 == point2)
            {
                calcPoints.Add(point1);
                calcPoints.Add(point2);
                return calcPoints;
            }

            segment.Start = point1;
            segment.End = point2;

            bool someValidDataLinesUsed = false;

            float top, height;
            m_eyaxis.GetGraphSegmentTopAndHeight(out top, out height);

            // With stack limiting, the rectangle's vertical extent becomes the Y axis segment, so
            // parts outside the segment are cut.
            if (true == this.m_bLimitYToStackSegment)
            {
                limits.Y = top;
                limits.Height = height;
            }

            segment.StartInside = limits.Contains(point1);
            segment.EndInside = limits.Contains(point2);
            if (!(segment.StartInside && segment.EndInside))
            {
                // Clip the line to the bounds
                List<PointFloat> candidatePoints = MathRoutines.LineRectIntersectPoints(limits, segment.Start, segment.End);

                // With one intersection, the inside end is kept and the outside end moves to the
                // border. With two, both ends move to the border crossings.
                switch (candidatePoints.Count)
                {
                    case 0:
                        return null;

                    case 1:
                        if (segment.StartInside)
                        {
                            segment.End = candidatePoints[0];
                            segment.EndInside = true;
                            someValidDataLinesUsed = true;
                        }
                        else
                        {
                            segment.Start = candidatePoints[0];
                            segment.StartInside = true;
                            someValidDataLinesUsed = true;
                        }
                        break;

                    case 2:
                        segment.StartInside = segment.EndInside = true;
                        segment.Start = candidatePoints[0];
                        segment.End = candidatePoints[1];
                        break;
                }
            }

            bool has_X_reversed = m_exaxis.m_bReversed;
            bool has_Y_reversed = m_eyaxis.m_bReversed;

            // Check if clip areas are set
            if (m_clipAreasFiltered != null && m_clipAreasFiltered.Length != 0)
            {
                // Filter X axis.
                float px;

                // px walks along X in drawing direction, starting from the left edge, or the right
                // edge on a reversed axis. Each visible gap runs from px to the start of the next
                // X clip area.
                if (has_X_reversed)
                {
                    px = limits.Right;
                }
                else
                {
                    px = limits.X;
                }

                // prevXEnd starts at the axis minimum, so areas ending at or before it, or before
                // an area already handled, are skipped.
                double prevXEnd = m_exaxis.m_dMinimum;
                bool ret = true;

                for (int i = 0; i < m_clipAreasFiltered.Length; ++i)
                {
                    ClipArea currArea = m_clipAreasFiltered[i];

                    if (currArea.ClipDirection == ClipDirection.X)
                    {
                        // X areas wholly outside the clip's value range, or already covered by the
                        // previous area, are skipped.
                        if (currArea.End <= clip.start ||
                            clip.end <= currArea.Begin ||
                            currArea.End <= prevXEnd)
                        {
                            continue;
                        }

                        prevXEnd = currArea.End;

                        // The area's end pixel becomes the next px, so the following gap starts
                        // after this area.
                        float pxEnd = m_exaxis.ValueToCoord(prevXEnd, false, clip);

                        var lineData = new RectangleRD();
                        lineData.Y = limits.Y;
                        lineData.Height = limits.Height;

                        float pxStart = m_exaxis.ValueToCoord(currArea.Begin, false, clip);

                        // On a normal axis the gap runs from px to the area's start pixel, and on
                        // a reversed axis from that start pixel to px. For example, with px 50 and
                        // an area spanning pixels 120 to 160, the gap is x 50, width 70, and px
                        // becomes 160.
                        if (has_X_reversed)
                        {
                            lineData.X = pxStart;
                            lineData.Width = px - lineData.X;
                            px = pxEnd;
                        }
                        else
                        {
                            lineData.X = px;
                            lineData.Width = pxStart - px;
                            px = pxEnd;
                        }

                        // Gaps under one pixel wide are ignored, and each piece that survives
                        // clipping is added as a start/end pair.
                        if (lineData.Width >= 1f)
                        {
                            ret = SeriesBaseXY.ClipLine(lineData, ref point1, ref point2, ref someValidDataLinesUsed, ref segment);
                            if (ret == true)
                            {
                                calcPoints.Add(point1);
                                calcPoints.Add(point2);
                            }
                        }
                    }
                }

                // px has moved from its start, so at least one X area was handled, and the region
                // after the last one still needs adding.
                if ((has_X_reversed && px != limits.Left) ||
                    (!has_X_reversed && px != limits.X))
                {
                    float left = limits.Left;
                    float right = limits.Right;

                    if (has_X_reversed)
                    {
                        left = limits.Right;
                        right = limits.Left;
                    }

                    float pxEnd = float.NaN;
                    bool inClip = false;

                    // The loop looks for the trailing region's start. inClip is set when the far
                    // edge falls inside an area. When an area begins beyond the far edge, pxEnd
                    // falls back to px. If neither happens, pxEnd ends as the last X area's end
                    // pixel.
                    for (int i = 0; i < m_clipAreasFiltered.Length; ++i)
                    {
                        ClipArea currArea = m_clipAreasFiltered[i];
                        if (currArea.ClipDirection == ClipDirection.X)
                        {
                            left = m_exaxis.ValueToCoord(currArea.Begin, false, clip);
                            pxEnd = m_exaxis.ValueToCoord(currArea.End, false, clip);

                            if (has_X_reversed)
                            {
                                if (pxEnd <= right && right <= left)
                                {
                                    inClip = true;
                                    break;
                                }
                                else if (left < right)
                                {
                                    pxEnd = px;
                                    break;
                                }
                            }
                            else
                            {
                                if (left <= right && right <= pxEnd)
                                {
                                    inClip = true;
                                    break;
                                }
                                if (right < left)
                                {
                                    pxEnd = px;
                                    break;
                                }
                            }
                        }
                    }

                    // Both branches build the trailing rectangle between pxEnd and the far edge of
                    // limits, using the left edge on a reversed axis. It is clipped only when it
                    // is at least one pixel wide.
                    if (inClip)
                    {
                        var lineData = new RectangleRD();

                        if (has_X_reversed)
                        {
                            lineData.X = limits.Left;
                            lineData.Width = pxEnd - limits.Left;
                        }
                        else
                        {
                            lineData.X = pxEnd;
                            lineData.Width = limits.Right - pxEnd;
                        }

                        lineData.Y = limits.Y;
                        lineData.Height = limits.Height;

                        if (lineData.Width >= 1f)
                        {
                            ret = SeriesBaseXY.ClipLine(lineData, ref point1, ref point2, ref someValidDataLinesUsed, ref segment);
                            if (ret == true)
                            {
                                calcPoints.Add(point1);
                                calcPoints.Add(point2);
                            }
                        }
                    }
                    else if (pxEnd != float.NaN)
                    {
                        var lineData = new RectangleRD();
                        if (has_X_reversed)
                        {
                            lineData.X = limits.Left;
                            lineData.Width = pxEnd - limits.Left;
                        }
                        else
                        {
                            lineData.X = pxEnd;
                            lineData.Width = limits.Right - pxEnd;
                        }

                        lineData.Y = limits.Y;
                        lineData.Height = limits.Height;

                        if (lineData.Width >= 1f)
                        {
                            ret = SeriesBaseXY.ClipLine(lineData, ref point1, ref point2, ref someValidDataLinesUsed, ref segment);
                            if (ret == true)
                            {
                                calcPoints.Add(point1);
                                calcPoints.Add(point2);
                            }
                        }
                    }
                }

                // The X pass result is the visible pieces. With no pieces and a segment fully
                // inside limits, it is the whole segment, as when only Y areas exist.
                List<PointFloat> xClippedPoints = new List<PointFloat>();
                if (0 < calcPoints.Count)
                {
                    xClippedPoints.AddRange(calcPoints);
                }
                else if (segment.StartInside && segment.EndInside)
                {
                    xClippedPoints.Add(segment.Start);
                    xClippedPoints.Add(segment.End);
                }

                // Filter Y axis.
                List<PointFloat> yClippedPoints = new List<PointFloat>();

                // originalTop is the bottom screen edge, where a non-reversed Y axis starts. yTop
                // walks upward from there, the same way px walked along X.
                float originalTop = limits.Bottom;
                float yTop = has_Y_reversed ? limits.Top : limits.Bottom;
                bool basicRectAvailable = false;
                // Each X piece is cut against the Y areas separately, with yTop and prevYEnd
                // restarting for every piece.
                for (int j = 0; j < xClippedPoints.Count; j += 2)
                {
                    point1 = xClippedPoints[j];
                    point2 = xClippedPoints[j + 1];
                    segment.Start = point1;
                    segment.End = point2;
                    double prevYEnd = m_eyaxis.m_dMinimum;
                    yTop = has_Y_reversed ? limits.Top : limits.Bottom;
                    for (int i = 0; i < m_clipAreasFiltered.Length; ++i)
                    {
                        ClipArea currArea = m_clipAreasFiltered[i];

                        if (currArea.ClipDirection == ClipDirection.Y)
                        {
                            // basicRectAvailable records that at least one Y area exists. Without
                            // any, the X result is kept unchanged.
                            basicRectAvailable = true;
                            // The skip tests apply only with stack limiting. Without it every Y
                            // area is used, even one outside the axis range.
                            if (m_bLimitYToStackSegment && // If the y-clipping is limited to be in the stacking segment
                                (currArea.End <= m_eyaxis.m_dMinimum ||             // and if this clip area is below the axis range
                                 m_eyaxis.m_dMaximum <= currArea.Begin ||           // or above the axis range or
                                 currArea.End <= prevYEnd))                         // its end is at or before the previous end
                            {
                                continue;
                            }

                            prevYEnd = currArea.End;

                            float yEnd = m_eyaxis.ValueToCoord(prevYEnd);

                            var lineData = new RectangleRD();
                            lineData.X = clip.area.Left;
                            lineData.Width = clip.area.Width;

                            float yStart = m_eyaxis.ValueToCoord(currArea.Begin);

                            // On a normal axis the gap rectangle spans from the area's start pixel
                            // down to yTop. For example, yTop 400 and a start at 300 give Y 300
                            // and height 100. On a reversed axis it runs down from yTop.
                            if (has_Y_reversed)
                            {
                                lineData.Height = yStart - yTop;
                                lineData.Y = yTop;
                            }
                            else
                            {
                                lineData.Height = yTop - yStart;
                                lineData.Y = yStart;
                            }

                            // yTop moves to the area's end pixel, so the next gap starts beyond
                            // this area.
                            yTop = yEnd;

                            if (lineData.Height >= 1f)
                            {
                                ret = SeriesBaseXY.ClipLine(lineData, ref point1, ref point2, ref someValidDataLinesUsed, ref segment);
                                if (ret == true)
                                {
                                    yClippedPoints.Add(point1);
                                    yClippedPoints.Add(point2);
                                }
                            }
                        }
                    }

                    if (basicRectAvailable == true)
                    {
                        // yTop has moved from its start, so the region beyond the last Y area is
                        // handled like the trailing X region. A rectangle under one pixel, or one
                        // that clips the piece away, ends the loop over X pieces, so later pieces
                        // get no Y pass.
                        if ((has_Y_reversed && yTop != limits.Y) ||
                            (!has_Y_reversed && yTop != originalTop))
                        {
                            float top2 = limits.Y;
                            float yEnd = float.NaN;
                            float yBottom = top2;

                            if (has_Y_reversed)
                            {
                                top2 = limits.Bottom;
                                yBottom = top2;
                            }

                            bool inClip = false;

                            for (int i = 0; i < m_clipAreasFiltered.Length; ++i)
                            {
                                ClipArea currArea = m_clipAreasFiltered[i];

                                if (currArea.ClipDirection == ClipDirection.Y)
                                {
                                    top2 = m_eyaxis.ValueToCoord(currArea.Begin);
                                    yEnd = m_eyaxis.ValueToCoord(currArea.End);

                                    if (yEnd <= yBottom && yBottom <= top2)
                                    {
                                        inClip = true;
                                        break;
                                    }

                                    // This stops at the first area lying past the far edge, and
                                    // the trailing region then starts at yTop.
                                    if (has_Y_reversed ? originalTop <= yEnd : top2 <= limits.Y)
                                    {
                                        yEnd = yTop;
                                        break;
                                    }
                                }
                            }

                            if (inClip)
                            {
                                var lineData = new RectangleRD();
                                lineData.X = clip.area.Left;
                                lineData.Width = clip.area.Width;

                                if (has_Y_reversed)
                                {
                                    lineData.Y = yTop;
                                    lineData.Height = top2 - yTop;
                                }
                                else
                                {
                                    lineData.Y = top2;
                                    lineData.Height = yTop - top2;
                                }

                                if (lineData.Height < 1f || !SeriesBaseXY.ClipLine(lineData, ref point1, ref point2, ref someValidDataLinesUsed, ref segment))
                                {
                                    break;
                                }
                                yClippedPoints.Add(point1);
                                yClippedPoints.Add(point2);
                            }
                            else if (yEnd != float.NaN)
                            {
                                var lineData = new RectangleRD();
                                lineData.X = clip.area.Left;
                                lineData.Width = clip.area.Width;

                                if (has_Y_reversed)
                                {
                                    lineData.Y = yEnd;
                                    lineData.Height = originalTop - yEnd;
                                }
                                else
                                {
                                    lineData.Y = limits.Y;
                                    lineData.Height = yEnd - limits.Y;
                                }

                                if (lineData.Height < 1f || !SeriesBaseXY.ClipLine(lineData, ref point1, ref point2, ref someValidDataLinesUsed, ref segment))
                                {
                                    break;
                                }
                                yClippedPoints.Add(point1);
                                yClippedPoints.Add(point2);
                            }
                        }
                    }
                }

                // When Y areas exist, the Y result replaces the X result, which can leave the list
                // empty.
                if (basicRectAvailable == true)
                {
                    calcPoints.Clear();
                    calcPoints.AddRange(yClippedPoints);
                }
            }

            // If no pieces were produced and both segment ends are flagged inside, the segment
            // itself is returned as one pair.
            if (segment.StartInside && segment.EndInside && calcPoints.Count < 1)
            {
                calcPoints.Add(segment.Start);
                calcPoints.Add(segment.End);
            }

            return calcPoints;
        }

        /// <summary>
        /// For each calculated point, the result is true when the point equals either end of any
        /// pair in xyPoints, so the list is indexed like calculatedPoints. Null or empty input
        /// gives null, and xyPoints is read in pairs, so its length is taken as even.
        /// </summary>
        internal List<bool> CheckStartMarkings(List<PointFloat> calculatedPoints, PointFloat[] xyPoints)
        {
            if ((null == calculatedPoints) || (calculatedPoints.Count < 1))
            {
                return null;
            }

            List<bool> worksSeriesStartMarkings = new List<bool>(calculatedPoints.Count);
            if (calculatedPoints.Count > 0)
            {
                for (int i = 0; i < calculatedPoints.Count; i += 1)
                {
                    bool worksSeriesStartMarker = false;
                    for (int j = 0; j < xyPoints.Length; j += 2)
                    {
                        PointFloat startPoint = xyPoints[j];
                        PointFloat endPoint = xyPoints[j + 1];
                        if (calculatedPoints[i] == startPoint || calculatedPoints[i] == endPoint)
                        {
                            worksSeriesStartMarker = true;
                            break;
                        }
                    }

                    worksSeriesStartMarkings.Add(worksSeriesStartMarker);
                }
            }

            return worksSeriesStartMarkings;
        }

        /// <summary>
        /// Measures how close the screen point globalG is to the data segment from
        /// (globalDIGITALxAbs, localDIGITALyAbs) to (xAbs_post, yAbs_post). The segment is turned
        /// into pixels, passed through FilterCalculatedPointPairs, and each visible piece is
        /// tested. minimumToGlobalG (squared pixels) and nearest change when a piece is closer. It
        /// returns the X pixel of the hit, or NaN when nothing was tested.
        /// </summary>
        internal float FindNearestCoordAndDistance(PointFloat globalG, ref float minimumToGlobalG, ref PointFloat nearest,
                    ref PointDouble2D nearestPoint, double globalDIGITALxAbs, double localDIGITALyAbs, double xAbs_post, double yAbs_post, GraphClip clip, bool limitToStackSegment, out bool yLessThanX, bool NormalDataLine = true)
        {
            yLessThanX = true;
            // When both ends lie on the same side outside the clip's X value range, the whole
            // segment is hidden.
            if (globalDIGITALxAbs < clip.start && xAbs_post < clip.start || globalDIGITALxAbs > clip.end && xAbs_post > clip.end)
            {
                // Whole draw segment is on clipped data x-range so return.
                return float.NaN;
            }

            float gx = m_exaxis.ValueToCoord(globalDIGITALxAbs, false, clip);
            if (float.IsNaN(gx))
            {
                return float.NaN;
            }

            PointFloat pnt_global;
            // Screen X is truncated to int, and Y is rounded half up with Floor(v + 0.5). For
            // example, 12.5 becomes 13.
            pnt_global.X = (int)gx;

            gx = m_exaxis.ValueToCoord(xAbs_post, false, clip);
            if (float.IsNaN(gx))
            {
                return float.NaN;
            }

            pnt_global.Y = (float)Math.Floor(m_eyaxis.ValueToCoord(localDIGITALyAbs) + 0.5);

            PointFloat pnt2_global;
            pnt2_global.X = (int)gx;

            pnt2_global.Y = (float)Math.Floor(m_eyaxis.ValueToCoord(yAbs_post) + 0.5);
            RectangleRD area = clip.area;

            // With stack limiting, the test area shrinks to the Y axis segment, the same way
            // FilterCalculatedPointPairs narrows limits.
            if (limitToStackSegment)
            {
                float segmentTop, segmentHeight;
                m_eyaxis.GetGraphSegmentTopAndHeight(out segmentTop, out segmentHeight);
                area.Y = segmentTop;
                area.Height = segmentHeight;
            }

            int ixCG = m_exaxis.HelperGetIndexOfValue(globalG.X);

            List<PointFloat> calcPoints = FilterCalculatedPointPairs(pnt_global, pnt2_global, area, clip, ixCG);
            if (calcPoints == null || calcPoints.Count < 1)
            {
                return float.NaN;
            }

            float act_min = float.NaN;

            float globalDF = globalG.X;
            float minimumToGlobalH = minimumToGlobalG;

            for (int i = 0; i < calcPoints.Count; i += 2)
            {
                pnt_global = calcPoints[i];
                pnt2_global = calcPoints[i + 1];

                // When NormalDataLine is false, the distance is to the foot point, or to the
                // nearer end when CalculateDivision returns NaN. Unlike the normal path, the
                // end-point comparison here uses strict less-than.
                if (false == NormalDataLine)
                {
                    float preMin = minimumToGlobalG;

                    PointFloat point_c;
                    float d;
                    float t_div = MathRoutines.CalculateDivision(pnt_global, pnt2_global, globalG, out point_c, out d);
                    if (float.IsNaN(t_div))
                    {
                        // Distance from point A to point P.
                        t_div = MathRoutines.DistanceSquared(globalG, pnt_global);
                        if (t_div < minimumToGlobalG)
                        {
                            nearest = pnt_global;
                            act_min = pnt_global.X;
                            minimumToGlobalG = t_div;
                        }

                        // Distance from point B to point P.
                        t_div = MathRoutines.DistanceSquared(globalG, pnt2_global);
                        if (t_div < minimumToGlobalG)
                        {
                            nearest = pnt2_global;
                            act_min = pnt2_global.X;
                            minimumToGlobalG = t_div;
                        }
                    }
                    else if (t_div <= minimumToGlobalG)
                    {
                        minimumToGlobalG = t_div;
                        nearest = point_c;
                        act_min = point_c.X;
                    }

                    if (minimumToGlobalG <= preMin)
                    {
                        double nearestX;
                        // nearestPoint is converted back from the nearest pixel through both axes
                        // after each piece.
                        m_exaxis.GetAbsoluteCalibration((int)nearest.X, out nearestX, false);
                        double nearestY;
                        m_eyaxis.CoordToValue(nearest.Y, out nearestY);

                        nearestPoint.X = nearestX;
                        nearestPoint.Y = nearestY;
                    }
                }
                else
                {
                    PointFloat
                        pnt_global_local = pnt_global, pnt2_global_local = pnt2_global;

                    if (pnt2_global.X < pnt_global.X)
                    {
                        pnt_global_local = pnt2_global;
                        pnt2_global_local = pnt_global;
                    }

                    // Segment narrower than one pixel: take the nearer end point.
                    if (pnt2_global_local.X - pnt_global_local.X < 1f && pnt_global_local.X - 0.5f <= globalDF && globalDF <= pnt2_global_local.X + 0.5f)
                    {
                        // For a piece under one pixel wide near the pointer, the nearer end by
                        // vertical distance is taken. For example, ends at y 100 and 110 with the
                        // pointer at 104 give 16 and 36, so the first end wins. The break ends the
                        // loop over all pieces.
                        float distStart = Math.Abs(pnt_global_local.Y - globalG.Y);
                        distStart *= distStart;
                        float distEnd = Math.Abs(pnt2_global_local.Y - globalG.Y);
                        distEnd *= distEnd;

                        if (distEnd < distStart)
                        {
                            if (distEnd < minimumToGlobalG)
                            {
                                minimumToGlobalG = distEnd;
                                nearest = pnt2_global_local;
                                act_min = pnt2_global_local.X;
                            }
                            break;
                        }

                        if (distStart < minimumToGlobalG)
                        {
                            minimumToGlobalG = distStart;
                            nearest = pnt_global_local;
                            act_min = pnt_global_local.X;
                        }
                        break;
                    }

                    // Check monotonic that whole line is on the render area.
                    if (pnt_global_local.X <= globalDF && globalDF <= pnt2_global_local.X)
                    {
                        // The converted values are screen coordinates ordered left to right, so
                        // width is the span and height is the Y change across it.
                        float width, height, left_px1_x, right_px2_x, top_py1_y, bottom_py2_y;
                        ConvertLineEndCoordsToScreen(pnt_global_local, pnt2_global_local, out width, out height, out left_px1_x, out right_px2_x, out top_py1_y, out bottom_py2_y);
                        int y_line;
                        if (-1f < width && width < 1f)
                        {
                            y_line = (int)(bottom_py2_y + (right_px2_x - globalDF) / width * height);
                        }
                        else
                        {
                            // This interpolates at the pointer's X. For example, left (10,50),
                            // right (20,70) and pointer x 15 give 50 + 5/10*20 = 60.
                            y_line = (int)(top_py1_y + (globalDF - left_px1_x) / width * height);
                        }

                        float pixelDifVal;

                        pixelDifVal = globalG.Y - y_line;
                        pixelDifVal *= pixelDifVal;

                        // We must find the nearest from y direction as well.
                        if (pixelDifVal <= minimumToGlobalG)
                        {
                            // An end pair with equal X or equal Y values copies that data value
                            // straight into nearestPoint, without going through pixel conversion.
                            minimumToGlobalG = pixelDifVal;

                            if (globalDIGITALxAbs == xAbs_post)
                            {
                                nearestPoint.X = globalDIGITALxAbs;
                                nearest.X = globalDF;
                            }
                            else
                            {
                                nearest.X = globalDF;
                            }

                            if (localDIGITALyAbs == yAbs_post)
                            {
                                nearestPoint.Y = localDIGITALyAbs;
                                nearest.Y = pnt_global.Y;
                            }
                            else
                            {
                                nearest.Y = y_line;
                            }

                            // Distances from the line ends to the nearest point.
                            float distFromPnt1 = MathRoutines.DistanceBetweenPoints(pnt_global, nearest);
                            float distFromPnt2 = MathRoutines.DistanceBetweenPoints(pnt2_global, nearest);
                            float lineLength = distFromPnt1 + distFromPnt2;

                            // m_p_between_lineEnds is the hit's fraction from the first end, and
                            // yLessThanX is true when the hit is nearer the first end.
                            m_p_between_lineEnds = distFromPnt1 / lineLength;
                            yLessThanX = distFromPnt1 < distFromPnt2;
                        }

                        // We have a result
                        act_min = globalDF;
                    }
                }
            }

            // When any piece beat the incoming minimum, nearestPoint is recomputed from the
            // nearest pixel through both axes, replacing any exact values set above.
            if (minimumToGlobalG < minimumToGlobalH)
            {
                double d_EXA_CXA;
                m_exaxis.GetAbsoluteCalibration((int)nearest.X, out d_EXA_CXA, false);
                nearestPoint.X = d_EXA_CXA;
                double d_EYA_CYP;
                m_eyaxis.CoordToValue(nearest.Y, out d_EYA_CYP);
                nearestPoint.Y = d_EYA_CYP;
            }

            return act_min;
        }

        /// <summary>
        /// Converts the pixel point to axis values and returns the first area in m_clipAreas, not
        /// the merged list, that contains it: X areas test the X value and Y areas the Y value,
        /// with inclusive bounds. Otherwise ca gets NaN bounds and direction None, and the result
        /// is false.
        /// </summary>
        internal virtual bool GetPointClipArea(PointFloat point, out ClipArea ca)
        {
            double val;
            m_exaxis.GetAbsoluteCalibration((int)point.X, out val, false);
            // Compute y axis.
            double val2;
            m_eyaxis.CoordToValue(point.Y, out val2);

            if (m_clipAreas != null)
            {
                for (int i = 0; i < m_clipAreas.Length; ++i)
                {
                    ClipArea currArea = m_clipAreas[i];

                    if ((currArea.ClipDirection == ClipDirection.X && currArea.Begin <= val && val <= currArea.End) ||
                        (currArea.ClipDirection == ClipDirection.Y && currArea.Begin <= val2 && val2 <= currArea.End))
                    {
                        ca = currArea;
                        return true;
                    }
                }
            }

            ca = new ClipArea(double.NaN, double.NaN, ClipDirection.None, null);
            return false;
        }

        /// <summary>
        /// Looks up the X axis graph clip range at the truncated pixel x_axis. It returns true when
        /// one exists and false with a null range otherwise.
        /// </summary>
        internal bool GetClipRange(float x_axis, int localGraphEnd, out GraphClip xAxis)
        {
            xAxis = m_exaxis.GetGraphClipRange((int)x_axis, 0, localGraphEnd, true);

            return xAxis != null;
        }

        #endregion
    }
}
