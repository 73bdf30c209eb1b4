/*
 * Serves as the abstract base of XY chart series: it keeps the series' X and Y axis assignment
 * both as list indexes and as resolved axis references, mirrors its WPF dependency properties into
 * plain fields, and turns property changes into update bit flags that OnPropertyChanged widens by
 * the kind of object that changed before passing them on. It also runs the hover, click and drag
 * state machine for pointer events and supplies the geometry used when the pointer is matched to a
 * series line. InternalPrepareClipAreasForNormalPointSearch sorts and merges the clip areas into
 * m_clipAreasOrdered, which GetSegments reads to cut a pixel line into the parts lying between
 * clip areas; ClosestMousePointOfPointlineSolveCoord and SetNearPointByX measure the pointer
 * against those parts, and FindNearestIndex is a binary search over ascending values that steps
 * around invalid entries. Construct, or OnDeserialized after deserialization, has to run before
 * the legend object or the clip area sort is used.
 */
using System;
using System.Runtime.Serialization;
using System.IO;
using System.Windows;
using System.ComponentModel;
using System.Globalization;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Arction.Wpf.ChartingMVVM.Views;
using Arction.Wpf.ChartingMVVM.Titles;
using Arction.Wpf.ChartingMVVM.Views.ViewXY;
using Arction.Wpf.ChartingMVVM.Axes;
using Arction.Wpf.ChartingMVVM.TypeConverters;
using Arction.RenderingDefinitions;
using Arction.RenderingEngine;

namespace Arction.Wpf.ChartingMVVM.SeriesXY
{
    /// <summary>
    /// Base class for XY series types.
    /// </summary>
    [Serializable()]
    [System.ComponentModel.Description( "Event marker X or Y value has been changed." )]
    [TypeConverter( typeof( GeneralTypeConverter ) )]
    public abstract class SeriesBaseXY : HighlightingItemBase, ILegendBoxObjectContainer
    {
        /// <summary>
        /// Update bits passed to OnPropertyChanged; they are combined with bitwise OR, so one call
        /// can ask for several kinds of update at once. c_uUpdateGraph is also the bit
        /// OnPropertyChanged adds for point shape, line style, error bar, fill and self changes.
        /// </summary>
        private const uint c_uUpdateGraph = 32u;
        private const uint c_uUpdateLegend = 64u;
        private const uint c_uUpdateLegendBox = 16u;
        private const uint c_uUpdateLegendBoxLocation = 1048576u;
        /// <summary>
        /// 65584 is 65536 + 32 + 16, so an axis reassignment carries the c_uUpdateGraph and
        /// c_uUpdateLegendBox bits together with bit 65536.
        /// </summary>
        private const uint c_uUpdateAxisAssignment = 65584u;
        /// <summary>
        /// 65568 is 65536 + 32: the same high bit as c_uUpdateAxisAssignment plus c_uUpdateGraph,
        /// without the legend box bit.
        /// </summary>
        private const uint c_uUpdateData = 65568u;

        /// <summary>
        /// Axis references resolved from the assignment indexes; null while no axis is assigned.
        /// They are excluded from serialization and OnDeserialized does not restore them, so after
        /// loading they stay null until InternalUpdateDataAfterChartChanged resolves them from the
        /// stored indexes. ShouldDraw and IsPositionOver treat a null axis as nothing to draw or
        /// hit, while the clip and coordinate helpers dereference them directly.
        /// </summary>
        [NonSerialized()]
        internal AxisY m_axisY;
        [NonSerialized()]
        internal AxisX m_axisX;
        /// <summary>
        /// Stored assignment indexes, kept even when no chart is attached so the axis can be
        /// resolved later. -1 means no axis; Dispose writes -100, which no list position matches,
        /// so a disposed series resolves no axis. An index past the end of the axis list can be
        /// stored, in which case the resolved reference is left as it was.
        /// </summary>
        internal int m_iAssignYAxisIndex;
        internal int m_iAssignXAxisIndex;
        /// <summary>
        /// Plain-field copies of the dependency properties below, written in this class only by
        /// their change callbacks and read by pointer handling and segment clipping instead of
        /// GetValue. Each initial value matches the property's registered default, so fields and
        /// properties agree before any callback has run.
        /// </summary>
        internal bool m_bDisableDragging = true;
        internal bool m_bShowInLegendBox = true;
        internal bool m_bIncludeInAutoFit = true;
        internal bool m_bLimitYToStackSegment = false;
        internal int m_iLegendBoxIndex = 0;
        /// <summary>
        /// Passed to the X axis position conversion in FastCoordSolveY through PointToCoords.
        /// </summary>
        internal bool m_bContinuousOverScaleBreak;

        /// <summary>
        /// Clip areas exactly as handed to SetClipAreas, null allowed; IsPointInClipArea scans
        /// these directly in array order.
        /// </summary>
        [NonSerialized()]
        internal ClipArea[] m_clipAreas;
        /// <summary>
        /// Merged, sorted result built from m_clipAreas by
        /// InternalPrepareClipAreasForNormalPointSearch; GetSegments reads only this array, so it
        /// reflects new areas only after that method runs again following SetClipAreas.
        /// </summary>
        [NonSerialized()]
        internal ClipArea[] m_clipAreasOrdered;
        /// <summary>
        /// Comparison used to sort clip areas by Begin; set in Construct and OnDeserialized. Until
        /// one of them runs it is null, and List.Sort throws ArgumentNullException for a null
        /// comparison.
        /// </summary>
        [NonSerialized()]
        private Comparison<ClipArea> _m_cmpClipAreaBeginComparison;
        [NonSerialized()]
        internal int m_iScanFrom;
        [NonSerialized()]
        internal LegendBoxObject m_legendBoxObject;
        /// <summary>
        /// Recreated in Construct and OnDeserialized, because a non-serialized field comes back
        /// null after deserialization.
        /// </summary>
        [NonSerialized()]
        internal object m_lockObject = new object();
        internal object m_lockPointsChanged = new object();

        /// <summary>
        /// Position of the last matched point along its line piece, as a fraction of the piece's
        /// length measured from its first point; written by SetNearPointByX and
        /// ClosestMousePointOfPointlineSolveCoord.
        /// </summary>
        [NonSerialized()]
        internal float m_fMinMaxPercent;

        #region Event BeforeSeriesRendering

        /// <summary>
        /// The delegate to use for handlers that receive the BeforeSeriesRendering event.
        /// </summary>
        [System.ComponentModel.Description( "The delegate to use for handlers that receive the BeforeSeriesRendering event." )]
        public delegate void BeforeSeriesRenderingEventHandler( object sender, BeforeSeriesRenderingEventArgs e );

        /// <summary>
        /// Handler list behind BeforeSeriesRendering, read by OnBeforeSeriesRendering. It is not
        /// serialized, so a deserialized series starts with no handlers.
        /// </summary>
        [NonSerialized()]
        private BeforeSeriesRenderingEventHandler m_BeforeSeriesRendering;

        /// <summary>
        /// Occurs just before the rendering of the series takes place.
        /// </summary>
        [System.ComponentModel.Description( "Occurs just before the rendering of the series takes place." )]
        public event BeforeSeriesRenderingEventHandler BeforeSeriesRendering
        {
            add
            {
                m_BeforeSeriesRendering += value;
            }
            remove
            {
                m_BeforeSeriesRendering -= value;
            }
        }

        #endregion

        #region Dependency properties

        /// <summary>
        /// Both axis index properties default to 0, the first axis, and reject values below -1
        /// through ValidateAxisIndex; their callbacks resolve the new index to an axis reference
        /// and notify only when that reference changes.
        /// </summary>
        public static readonly DependencyProperty AssignYAxisIndexProperty =                    ChartNode.RegisterProperty<int, SeriesBaseXY>( "AssignYAxisIndex", 0, OnAssignYAxisIndexChanged, null, ValidateAxisIndex );
        public static readonly DependencyProperty AssignXAxisIndexProperty =                    ChartNode.RegisterProperty<int, SeriesBaseXY>( "AssignXAxisIndex", 0, OnAssignXAxisIndexChanged, null, ValidateAxisIndex );
        /// <summary>
        /// The remaining properties use standard WPF registration; each default equals the initial
        /// value of its mirror field, and each callback copies a changed value into that field and
        /// raises OnPropertyChanged with the update bits that suit it.
        /// </summary>
        public static readonly DependencyProperty DisableDragToAnotherAxisProperty =            DependencyProperty.Register( "DisableDragToAnotherAxis", typeof( bool ), typeof( SeriesBaseXY ), new PropertyMetadata( true, OnDisableDragToAnotherAxisPropertyChanged ) );
        public static readonly DependencyProperty VisibleProperty =                             DependencyProperty.Register( "Visible", typeof( bool ), typeof( SeriesBaseXY ), new PropertyMetadata( true, OnVisiblePropertyChanged ) );
        public static readonly DependencyProperty ShowInLegendBoxProperty =                     DependencyProperty.Register( "ShowInLegendBox", typeof( bool ), typeof( SeriesBaseXY ), new PropertyMetadata( true, OnShowInLegendBoxPropertyChanged ) );
        public static readonly DependencyProperty IncludeInAutoFitProperty =                    DependencyProperty.Register( "IncludeInAutoFit", typeof( bool ), typeof( SeriesBaseXY ), new PropertyMetadata( true, OnIncludeInAutoFitPropertyChanged ) );
        public static readonly DependencyProperty LimitYToStackSegmentProperty =                DependencyProperty.Register( "LimitYToStackSegment", typeof( bool ), typeof( SeriesBaseXY ), new PropertyMetadata( false, OnLimitYToStackSegmentPropertyChanged ) );
        public static readonly DependencyProperty LegendBoxIndexProperty =                      DependencyProperty.Register( "LegendBoxIndex", typeof( int ), typeof( SeriesBaseXY ), new PropertyMetadata( 0, OnLegendBoxIndexChanged ) );

        /// <summary>
        /// Overrides the inherited AllowUserInteraction metadata for this type so its changes reach
        /// OnAllowUserInteractionPropertyChanged and update m_bUserInteraction, with true as this
        /// type's default.
        /// </summary>
        static SeriesBaseXY()
        {
            UserInteractiveObject.AllowUserInteractionProperty.OverrideMetadata( typeof( SeriesBaseXY ), new PropertyMetadata( true, OnAllowUserInteractionPropertyChanged ) );
        }

        #endregion

        internal bool m_bAddingPoints;

        /// <summary>
        /// Clears the series.
        /// </summary>
        public abstract void Clear();

        #region Empty constructor

        /// <summary>
        /// Creates instance of this class.
        /// </summary>
        protected SeriesBaseXY()
        {
        }

        #endregion

        #region Constructor

        /// <summary>
        /// Creates instance of this class.
        /// </summary>
        /// <param name="owner">Owner node of this series instance.</param>
        protected SeriesBaseXY( IChartNode owner ) : base( owner )
        {
        }

        #endregion

        #region Construct (method)

        /// <summary>
        /// Constructs this instance.
        /// </summary>
        protected virtual void Construct()
        {
            // Legend object, lock and clip area comparison are created together here and again in
            // OnDeserialized; a further non-serialized field that needs a value belongs in both
            // places.
            m_legendBoxObject = new LegendBoxObject( this );
            m_lockObject = new object();
            _m_cmpClipAreaBeginComparison = CompareClipAreaBeginComparison;
        }

        #endregion

        #region Dispose (method)

        /// <summary>
        /// Dispose this instance.
        /// </summary>
        /// <param name="disposing">Is called from Dispose()?</param>
        protected override void Dispose( bool disposing )
        {
            // The legend object is disposed only on the explicit Dispose path; on every path the
            // references are dropped and both indexes set to -100 before the base class runs.
            if ( disposing )
            {
                if ( m_legendBoxObject != null )
                    m_legendBoxObject.Dispose();
            }
            m_legendBoxObject = null;

            m_axisX = null;
            m_axisY = null;

            m_iAssignYAxisIndex = -100;
            m_iAssignXAxisIndex = -100;

            base.Dispose( disposing );
        }

        #endregion

        #region AttachToView (method)

        /// <summary>
        /// INTERNAL
        /// Attach axes that share the same index numbers.
        /// </summary>
        /// <param name="view">View.</param>
        internal void AttachAxesFastByIndex( ViewXY view )
        {
            // Works in the opposite direction to AssignYAxisByIndex: the current axis objects are
            // kept and only their indexes are refreshed, which matters after axes are inserted or
            // removed ahead of them. An axis not found in the view, where IndexOf returns -1,
            // leaves its index untouched.
            if ( m_axisY != null && view.m_listYAxes != null )
            {
                int iIndex = view.m_listYAxes.IndexOf( m_axisY );
                if ( iIndex >= 0 )
                {
                    m_iAssignYAxisIndex = iIndex;
                    // SetCurrentValue changes the effective value without replacing a binding or
                    // local value. If the value differs, the change callback resolves the index
                    // again; when view is the chart's XY view it finds the same axis object and
                    // raises no notification.
                    this.SetCurrentValue( AssignYAxisIndexProperty, m_iAssignYAxisIndex );
                }
            }
            if ( m_axisX != null && view.m_listXAxes != null )
            {
                int iIndex = view.m_listXAxes.IndexOf( m_axisX );
                if ( iIndex >= 0 )
                {
                    m_iAssignXAxisIndex = iIndex;
                    this.SetCurrentValue( AssignXAxisIndexProperty, m_iAssignXAxisIndex );
                }
            }
        }

        #endregion

        #region ShouldDraw (method)

        /// <summary>
        /// INTERNAL
        /// Should this series be drawn by the specified view?
        /// </summary>
        /// <param name="view">Destination view.</param>
        /// <returns>
        /// <code>true</code> when series should be drawn, otherwise <code>false</code>.
        /// </returns>
        internal bool ShouldDraw( ViewBase view )
        {
            // A series belongs to one view, so being asked by a different non-null view throws
            // ChartException. A null view passes this check, but the result below is then false.
            if ( m_viewParent != null && view != null && m_viewParent != view )
                throw new ChartException( this, MessageType.InvalidOwnerViewForItem, StringTable.RM[ "SeriesBase_ShouldDraw" ], true );

            // Drawing needs the parent view to be the caller, a valid chart and both axes
            // resolved; for example AssignYAxisIndex = -1 leaves m_axisY null and the series is
            // skipped.
            return
                m_viewParent != null &&
                m_viewParent == view &&
                ExtensionsClass.IsChartValid( m_chartParent, false ) &&
                m_axisX != null &&
                m_axisY != null;
        }

        #endregion

        #region SerializationHandler (method)

        /// <summary>
        /// Called after deserialization.
        /// </summary>
        /// <param name="context">The context.</param>
        [OnDeserialized]
        protected void OnDeserialized( StreamingContext context )
        {
            // The formatter skips constructors and field initializers and leaves non-serialized
            // fields at their defaults, so the same three members as in Construct are rebuilt
            // here; the axis references stay null for later resolution by index.
            m_legendBoxObject = new LegendBoxObject( this );
            m_lockObject = new object();
            _m_cmpClipAreaBeginComparison = CompareClipAreaBeginComparison;
        }

        #endregion

        #region InternalSeriesTitleExists (method)

        /// <summary>
        /// Is there a Series Title available to use in Legend box?
        /// </summary>
        /// <param name="seriesTitle">Series title text.</param>
        /// <returns>Is there a series title available?</returns>
        internal virtual bool InternalSeriesTitleExists( out String seriesTitle )
        {
            // Base behaviour: an empty out string and false, meaning no title is available.
            seriesTitle = "";
            return false;
        }

        /// <summary>
        /// Get instance of series title used by this series.
        /// </summary>
        /// <returns>
        /// Instance of series title, <code>null</code> when not found.
        /// </returns>
        internal virtual SeriesTitle InternalGetSeriesTitle()
        {
            return null;
        }

        /// <summary>
        /// Gets current fill color.
        /// </summary>
        /// <returns>Fill color.</returns>
        internal virtual ColorRD GetFillColorByRPN()
        {
            // Gray is the fallback fill color; InternalGetFillColorByRPN forwards here, so
            // overriding either method changes the color returned through the internal one.
            return ColorRD.Gray;
        }
        internal virtual ColorRD InternalGetFillColorByRPN()
        {
            return GetFillColorByRPN();
        }
        internal virtual String InternalGetPointAsRPN()
        {
            return "";
        }

        #endregion

        #region Y-axis and X-axis dependency properties

        #region OnAssignYAxisIndexChanged (method)
        /// <summary>
        /// Notifies with c_uUpdateAxisAssignment only when the new index resolves to a different
        /// axis object; an index stored while no valid chart is attached, or one past the end of
        /// the list, raises nothing.
        /// </summary>
        static void OnAssignYAxisIndexChanged( DependencyObject depObj, DependencyPropertyChangedEventArgs e )
        {
            SeriesBaseXY s = (SeriesBaseXY)depObj;
            int yAxis = (int)e.NewValue;
            if ( s.AssignYAxisByIndex( yAxis ) )
                s.OnPropertyChanged( c_uUpdateAxisAssignment, null );
        }
        #endregion

        #region AssignYAxisByIndex (method)

        /// <summary>
        /// Trace with three Y axes: -1 clears m_axisY; 1 selects the second axis; 5 matches neither
        /// branch, so m_axisY keeps its previous axis while m_iAssignYAxisIndex becomes 5. The
        /// result is true only when the reference changed, e.g. going from axis 0 to axis 1, and
        /// false for index 5.
        /// </summary>
        bool AssignYAxisByIndex( int yAxis )
        {
            if ( ExtensionsClass.IsChartValid( m_chartParent, false ) )
            {
                AxisY oldAxisY = m_axisY;
                if ( yAxis == -1 )
                    m_axisY = null;
                else if ( m_chartParent.m_viewXY != null && m_chartParent.m_viewXY.m_listYAxes != null && (  yAxis >= 0 && yAxis < m_chartParent.m_viewXY.m_listYAxes.Count ) )
                {
                    m_axisY = m_chartParent.m_viewXY.m_listYAxes[ yAxis ];
                }

                // The index is stored in every case, in range or not, so
                // InternalUpdateDataAfterChartChanged can try the resolution again later.
                m_iAssignYAxisIndex = yAxis;

                if ( m_axisY != oldAxisY )
                    return true;
            }
            else
            {
                // Without a valid chart there is no axis list to look in, so only the index is
                // remembered and false is returned.
                m_iAssignYAxisIndex = yAxis;
            }

            return false;
        }

        #endregion
        #region OnAssignXAxisIndexChanged (method)

        /// <summary>
        /// Same pattern as the Y axis callback: notification only when the resolved X axis object
        /// changes.
        /// </summary>
        static void OnAssignXAxisIndexChanged( DependencyObject depObj, DependencyPropertyChangedEventArgs e )
        {
            SeriesBaseXY s = (SeriesBaseXY)depObj;
            int xAxis = (int)e.NewValue;

            if ( s.AssignXAxisByIndex( xAxis ) )
                s.OnPropertyChanged( c_uUpdateAxisAssignment, null );
        }

        #endregion

        #region AssignXAxisByIndex (method)

        bool AssignXAxisByIndex( int xAxis )
        {
            if ( ExtensionsClass.IsChartValid( m_chartParent, false ) )
            {
                AxisX oldAxisX = m_axisX;
                // When the view or its X axis list is missing the upper bound becomes 0, so every
                // non-negative index fails the range test and the current axis is kept.
                if ( xAxis == -1 )
                    m_axisX = null;
                else if ( xAxis >= 0 && xAxis < (m_chartParent.m_viewXY != null && m_chartParent.m_viewXY.m_listXAxes != null ? m_chartParent.m_viewXY.m_listXAxes.Count : 0 ) )
                {
                    m_axisX = m_chartParent.m_viewXY.m_listXAxes[ xAxis ];
                }

                m_iAssignXAxisIndex = xAxis;

                if ( m_axisX != oldAxisX )
                    return true;
            }
            else
            {
                m_iAssignXAxisIndex = xAxis;
            }

            return false;
        }

        #endregion

        #region ValidateAxisIndex

        /// <summary>
        /// Accepts -1 for no axis and any non-negative index; WPF rejects a smaller value by
        /// throwing ArgumentException from SetValue before any callback runs. Indexes beyond the
        /// axis count pass here and are handled in the assign methods.
        /// </summary>
        static bool ValidateAxisIndex( object value )
        {
            int iIndex = (int)value;
            return -1 <= iIndex;
        }

        #endregion

        #region CoerceAssignYAxisValue

        /// <summary>
        /// Clamps a non-negative index to the last Y axis when a valid chart with an XY view is
        /// attached: with three axes, 5 becomes 2. With an empty or missing axis list the maximum
        /// is -1, so any non-negative index becomes -1, no axis. Negative values, and any value
        /// without a valid chart, pass through unchanged.
        /// </summary>
        static object CoerceAssignYAxisValue( DependencyObject depObj, object baseValue )
        {
            SeriesBaseXY s = (SeriesBaseXY)depObj;
            int rawIndex = (int)baseValue;
            if ( ExtensionsClass.IsChartValid( s.m_chartParent, false ) && s.m_chartParent.m_viewXY != null && rawIndex >= 0 )
            {
                int maxIndex = ( s.m_chartParent.m_viewXY.m_listYAxes != null ) ? s.m_chartParent.m_viewXY.m_listYAxes.Count - 1 : -1;
                if ( maxIndex < rawIndex )
                    return maxIndex;
            }
            return rawIndex;
        }

        #endregion
        #region CoerceAssignXAxisValue

        /// <summary>
        /// Same clamping as CoerceAssignYAxisValue, applied to the X axis list.
        /// </summary>
        static object CoerceAssignXAxisValue( DependencyObject depObj, object baseValue )
        {
            SeriesBaseXY s = (SeriesBaseXY)depObj;
            int rawIndex = (int)baseValue;

            if ( ExtensionsClass.IsChartValid( s.m_chartParent, false ) && s.m_chartParent.m_viewXY != null && rawIndex >= 0 )
            {
                int maxIndex = ( s.m_chartParent.m_viewXY.m_listXAxes != null ) ? s.m_chartParent.m_viewXY.m_listXAxes.Count - 1 : -1;
                if ( maxIndex < rawIndex )
                    return maxIndex;
            }
            return rawIndex;
        }

        #endregion

        #endregion

        #region OnDisableDragToAnotherAxisPropertyChanged

        /// <summary>
        /// The flag decides in InternalHandleMouseEvent whether a held button that moves far enough
        /// switches to Drag; the change passes no update bits.
        /// </summary>
        static void OnDisableDragToAnotherAxisPropertyChanged( DependencyObject depObj, DependencyPropertyChangedEventArgs e )
        {
            SeriesBaseXY s = (SeriesBaseXY)depObj;
            bool bDisableDragging = (bool)e.NewValue;
            if ( s.m_bDisableDragging != bDisableDragging )
            {
                s.m_bDisableDragging = bDisableDragging;
                s.OnPropertyChanged( 0u, null );
            }
        }

        #endregion
        #region OnAllowUserInteractionPropertyChanged

        /// <summary>
        /// m_bUserInteraction is only written when the value actually differs, and a real change is
        /// announced with c_uUpdateGraph. InternalHandleMouseEvent reads the field and resets the
        /// interaction state to Idle while it is false.
        /// </summary>
        static void OnAllowUserInteractionPropertyChanged( DependencyObject depObj, DependencyPropertyChangedEventArgs e )
        {
            SeriesBaseXY s = (SeriesBaseXY)depObj;
            bool b = (bool)e.NewValue;
            if ( s.m_bUserInteraction != b )
            {
                bool old = s.m_bUserInteraction;
                s.m_bUserInteraction = b;
                if ( s.m_bUserInteraction != old )
                    s.OnPropertyChanged( c_uUpdateGraph, null );
                else
                    s.OnPropertyChanged( 0u, null );
            }
        }

        #endregion
        #region OnVisiblePropertyChanged

        /// <summary>
        /// Equal values return early so no redundant graph update is queued; a change requests
        /// c_uUpdateGraph. While hidden, InternalHandleMouseEvent ignores pointer events.
        /// </summary>
        static void OnVisiblePropertyChanged( DependencyObject depObj, DependencyPropertyChangedEventArgs e )
        {
            SeriesBaseXY s = (SeriesBaseXY)depObj;
            bool b = (bool)e.NewValue;
            if ( s.m_bVisible == b )
                return;
            s.m_bVisible = b;

            s.OnPropertyChanged( c_uUpdateGraph, null );
        }

        #endregion
        #region OnShowInLegendBoxPropertyChanged              

        /// <summary>
        /// A change requests only the legend box bit, 16; the graph bit is not set.
        /// </summary>
        static void OnShowInLegendBoxPropertyChanged( DependencyObject depObj, DependencyPropertyChangedEventArgs e )
        {
            SeriesBaseXY s = (SeriesBaseXY)depObj;
            bool b = (bool)e.NewValue;
            if ( s.m_bShowInLegendBox == b )
                return;
            s.m_bShowInLegendBox = b;

            s.OnPropertyChanged( c_uUpdateLegendBox, null );
        }

        #endregion
        #region OnIncludeInAutoFitPropertyChanged             

        /// <summary>
        /// Only the mirror field changes, and the notification carries no update bits.
        /// </summary>
        static void OnIncludeInAutoFitPropertyChanged( DependencyObject depObj, DependencyPropertyChangedEventArgs e )
        {
            SeriesBaseXY s = (SeriesBaseXY)depObj;
            bool b = (bool)e.NewValue;
            if ( s.m_bIncludeInAutoFit == b )
                return;
            s.m_bIncludeInAutoFit = b;

            s.OnPropertyChanged( 0u, null );
        }

        #endregion
        #region OnLimitYToStackSegmentPropertyChanged         

        /// <summary>
        /// The field narrows the hit test in IsPositionOver and the clipping rectangles in
        /// GetSegments and ClosestMousePointOfPointlineSolveCoord to the Y axis's graph segment, so
        /// a change requests a graph update.
        /// </summary>
        static void OnLimitYToStackSegmentPropertyChanged( DependencyObject depObj, DependencyPropertyChangedEventArgs e )
        {
            SeriesBaseXY s = (SeriesBaseXY)depObj;
            bool b = (bool)e.NewValue;
            if ( s.m_bLimitYToStackSegment == b )
                return;
            s.m_bLimitYToStackSegment = b;

            s.OnPropertyChanged( c_uUpdateGraph, null );
        }

        #endregion
        #region OnLegendBoxIndexChanged                       

        /// <summary>
        /// A changed index requests the legend box location bit, 1048576; an equal one returns
        /// without notifying.
        /// </summary>
        static void OnLegendBoxIndexChanged( DependencyObject depObj, DependencyPropertyChangedEventArgs e )
        {
            SeriesBaseXY s = (SeriesBaseXY)depObj;
            int i = (int)e.NewValue;
            if ( s.m_iLegendBoxIndex == i )
                return;
            s.m_iLegendBoxIndex = i;

            s.OnPropertyChanged( c_uUpdateLegendBoxLocation, null );
        }

        #endregion

        #region Properties

        /// <summary>
        /// INTERNAL
        /// Owner view.
        /// </summary>
        [Browsable( false )]
        [System.ComponentModel.Description( "Owner view." )]
        public ViewXY OwnerView
        {
            // Returns null when the parent view is missing or is not a ViewXY.
            get
            {
                return m_viewParent as ViewXY;
            }
        }

        /// <summary>
        /// Gets or sets index of Y axis assigned to this series.
        /// Give -1 when you don't want to assign it yet to any Y axis.
        /// This is a dependency property.
        /// </summary>
        [System.ComponentModel.Description( "Gets or sets index of Y axis assigned to this series. Give -1 when you don't want to assign it yet to any Y axis. This is a dependency property." )]
        [System.ComponentModel.DefaultValue( 0 )]
        public int AssignYAxisIndex
        {
            get
            {
                // Reads return the property's effective value; m_iAssignYAxisIndex can differ from
                // it after Dispose or after InternalUpdateDataAfterChartChanged, which write only
                // the field.
                return (int)GetValue( AssignYAxisIndexProperty );
            }
            set
            {
                SetValue( AssignYAxisIndexProperty, value );
            }
        } // end of property

        /// <summary>
        /// Gets or sets index of X axis assigned to this series.
        /// Give -1 when you don't want to assign it yet to any X axis.
        /// This is a dependency property.
        /// </summary>
        [System.ComponentModel.Description( "Gets or sets index of X axis assigned to this series. Give -1 when you don't want to assign it yet to any X axis. This is a dependency property." )]
        [System.ComponentModel.DefaultValue( 0 )]
        public int AssignXAxisIndex
        {
            get
            {
                // As with AssignYAxisIndex, the effective property value and m_iAssignXAxisIndex
                // can differ after Dispose or InternalUpdateDataAfterChartChanged.
                return (int)GetValue( AssignXAxisIndexProperty );
            }
            set
            {
                SetValue( AssignXAxisIndexProperty, value );
            }
        } // end of property

        /// <summary>
        /// Gets or sets if disable dragging from Y axis to another Y axis or from chart to another chart.
        /// This is a dependency property.
        /// </summary>
        [System.ComponentModel.Description( "Gets or sets if disable dragging from Y axis to another Y axis or from chart to another chart. This is a dependency property." )]
        [System.ComponentModel.DefaultValue( true )]
        public bool DisableDragToAnotherAxis
        {
            get
            {
                return (bool)GetValue( DisableDragToAnotherAxisProperty );
            }
            set
            {
                SetValue( DisableDragToAnotherAxisProperty, value );
            }
        } // end of property

        /// <summary>
        /// Gets or sets series visible state.
        /// This is a dependency property.
        /// </summary>
        [System.ComponentModel.Description( "Gets or sets series visible state. This is a dependency property." )]
        [System.ComponentModel.DefaultValue( true )]
        public bool Visible
        {
            get
            {
                return (bool)GetValue( VisibleProperty );
            }
            set
            {
                SetValue( VisibleProperty, value );
            }
        } // end of property

        /// <summary>
        /// Gets or sets if enlists the series title text in Legend box of the chart.
        /// This is a dependency property.
        /// </summary>
        [System.ComponentModel.Description( "Gets or sets if enlists the series title text in Legend box of the chart. This is a dependency property." )]
        [System.ComponentModel.DefaultValue( true )]
        public bool ShowInLegendBox
        {
            get
            {
                return (bool)GetValue( ShowInLegendBoxProperty );
            }
            set
            {
                SetValue( ShowInLegendBoxProperty, value );
            }
        } // end of property

        /// <summary>
        /// Gets or sets if includes series values in automatic fit.
        /// This is a dependency property.
        /// </summary>
        [System.ComponentModel.Description( "Gets or sets if includes series values in automatic fit. This is a dependency property." )]
        [System.ComponentModel.DefaultValue( true )]
        public bool IncludeInAutoFit
        {
            get
            {
                return (bool)GetValue( IncludeInAutoFitProperty );
            }
            set
            {
                SetValue( IncludeInAutoFitProperty, value );
            }
        } // end of property

        /// <summary>
        /// Gets or sets if limit Y draw range to segment area when y-axes are stacked.
        /// This is a dependency property.
        /// </summary>
        [System.ComponentModel.Description( "Gets or sets if limit Y draw range to segment area when y-axes are stacked. This is a dependency property." )]
        public bool LimitYToStackSegment
        {
            get
            {
                return (bool)GetValue( LimitYToStackSegmentProperty );
            }
            set
            {
                SetValue( LimitYToStackSegmentProperty, value );
            }
        } // end of property

        /// <summary>
        /// Gets or sets legendbox index.
        /// This is a dependency property.
        /// </summary>
        [System.ComponentModel.Description( "Gets or sets legendbox index. This is a dependency property." )]
        [System.ComponentModel.DefaultValue( 0 )]
        public int LegendBoxIndex
        {
            get
            {
                return (int)GetValue( LegendBoxIndexProperty );
            }
            set
            {
                SetValue( LegendBoxIndexProperty, value );
            }
        } // end of property

        #endregion

        #region Implementation of ILegendBoxObjectContainer

        /// <summary>
        /// Gets the legend box object of the series.
        /// </summary>
        /// <param name="s">Series.</param>
        public static implicit operator LegendBoxObject( SeriesBaseXY s )
        {
            // Lets a series be used wherever a LegendBoxObject is expected. The operator
            // dereferences s, so converting a null series throws NullReferenceException, and after
            // Dispose the result is null.
            return s.m_legendBoxObject;
        }

        /// <summary>
        /// Interface to get LegendBoxObject reference.
        /// </summary>
        /// <returns>LegendBoxObject reference.</returns>
        LegendBoxObject ILegendBoxObjectContainer.GetLegendBoxObject()
        {
            return m_legendBoxObject;
        }
        #endregion

        #region Implementation of IChartRenderable

        #region InvalidateData
        /// <summary>
        /// Discards the cached series Draw2D data and loads new data.
        /// </summary>
        public virtual void InvalidateData()
        {
            // Passing this as both sender and changed object makes OnPropertyChanged add
            // c_uUpdateGraph, already part of c_uUpdateData, when a parent view exists.
            OnPropertyChanged( this, this, c_uUpdateData, "" );
        }
        #endregion

        #region FreeDrawData
        /// <summary>
        /// INTERNAL
        /// Frees Draw2D data (internal - do not use).
        /// </summary>
        /// <param name="bForceFree">Force the chart to free data?</param>
        internal virtual void FreeDrawData( bool bForceFree = false )
        {
            // The base ignores bForceFree and always frees through InternalFreeDrawData.
            InternalFreeDrawData();
        }
        #endregion

        #region InternalFreeDrawData
        /// <summary>
        /// INTERNAL
        /// Frees Draw2D data (internal - do not use).
        /// </summary>
        internal virtual void InternalFreeDrawData()
        {
            // Only the cached legend rectangles are reset to empty; a disposed series, whose
            // legend object is null, has nothing to reset here.
            if ( m_legendBoxObject != null )
            {
                m_legendBoxObject.m_rectDraw = RectangleRD.Empty;
                m_legendBoxObject.m_rectBox = RectangleRD.Empty;
            }
        }
        #endregion

        internal virtual void InternalRefreshData()
        {
        }

        #endregion

        #region Series Data

        #region GetPointCount (method) 
        /// <summary>
        /// INTERNAL
        /// Gets number of points in series.
        /// </summary>
        /// <returns>Number of points.</returns>
        internal virtual int GetPointCount()
        {
            // Base counts are zero, so FastCoordSolveY on a series that keeps these base counts
            // sees no points.
            return 0;
        }

        internal virtual long GetPointCountInt64()
        {
            return 0;
        }

        #endregion

        #region GetPoint (method) 
        /// <summary>
        /// Gets series point at specified index.
        /// </summary>
        /// <param name="iIndex">Point index (0 = first, etc.) (index must be within the range).</param>
        /// <returns>
        /// Point coordinates.
        /// </returns>
        internal virtual PointDouble2D GetPoint( int iIndex )
        {
            return new PointDouble2D( double.NaN, double.NaN );
        }

        /// <summary>
        /// The base overload returns NaN for any DigitalLineSeries instance; for other series it
        /// narrows the index to int, so the index must fit in int, since the cast keeps only the
        /// low 32 bits and 2^31 would become int.MinValue.
        /// </summary>
        internal virtual PointDouble2D GetPoint( long iIndex )
        {
            if ( this is Arction.Wpf.ChartingMVVM.SeriesXY.DigitalLineSeries )
            {
                return new PointDouble2D( double.NaN, double.NaN );
            }
            return GetPoint( (int)iIndex );
        }

        #endregion

        [MethodImpl( MethodImplOptions.AggressiveInlining )]
        internal virtual double GetPointYAtIndex( int iIndex )
        {
            return double.NaN;
        }

        #endregion

        #region Clip Areas

        #region SetClipAreas

        /// <summary>
        /// Set clip areas.
        /// </summary>
        /// <param name="clipAreas">Clip areas or <code>null</code>.</param>
        public void SetClipAreas( ClipArea[] clipAreas )
        {
            // The array is stored as given, not copied, so later edits to the caller's array reach
            // the series. m_clipAreasOrdered is not rebuilt here;
            // InternalPrepareClipAreasForNormalPointSearch must run before GetSegments sees the
            // new areas. Sender and changed object are both this, so OnPropertyChanged adds
            // c_uUpdateGraph when a parent view exists.
            m_clipAreas = clipAreas;
            OnPropertyChanged( this, this, 0u, "" );
        }

        #endregion
        #region GetClipAreas

        /// <summary>
        /// Get clip areas.
        /// </summary>
        /// <returns>Clip areas.</returns>
        public ClipArea[] GetClipAreas()
        {
            return m_clipAreas;
        }

        #endregion
        #region InternalPrepareClipAreasForNormalPointSearch

        /// <summary>
        /// Builds m_clipAreasOrdered: areas sorted by Begin, overlapping areas of one direction
        /// merged, all X results first and then all Y results, each group ascending. Example with X
        /// areas [30,40], [0,10] and [5,20]: sorting gives [0,10], [5,20], [30,40]; the first two
        /// overlap and merge to [0,20], giving [0,20], [30,40]. A null or empty input sets the
        /// result to null.
        /// </summary>
        internal void InternalPrepareClipAreasForNormalPointSearch()
        {
            if ( ( m_clipAreas != null ) && ( m_clipAreas.Length > 0 ) )
            {
                // Sorting a copy leaves m_clipAreas in the caller's order, which IsPointInClipArea
                // still scans. The comparison delegate must already be set by Construct or
                // OnDeserialized.
                List<ClipArea> clipAreas = new List<ClipArea>( m_clipAreas );
                clipAreas.Sort( _m_cmpClipAreaBeginComparison );

                List<ClipArea> normalClipAreasList = new List<ClipArea>( clipAreas.Count );

                // Forget anything before first x clip area
                ClipArea clipArea = clipAreas.Find( c => c.ClipDirection == ClipDirection.X );
                // The direction check on the Find result skips the X pass when no X area exists.
                if ( clipArea.ClipDirection == ClipDirection.X )
                {
                    double dMaxEndValue = clipArea.End;

                    int i = clipAreas.IndexOf( clipArea );
                    while ( i < clipAreas.Count )
                    {
                        // Each later area is tested against the run's first area with its original
                        // End, not against the growing merged end, and the run stops at the first
                        // area that does not overlap, which includes any area of the other
                        // direction.
                        while ( ( i < clipAreas.Count ) && InternalClipOverlaps( clipAreas[ i ], clipArea ) )
                        {
                            // The merged end takes the largest End among the overlapping areas
                            // in Begin order.
                            if ( ( ClipDirection.X == clipAreas[ i ].ClipDirection ) )
                                dMaxEndValue = Math.Max( dMaxEndValue, clipAreas[ i ].End );
                            i++;
                        }

                        // The run's first area receives the merged end and is appended; i now
                        // points past the run.
                        clipArea.End = dMaxEndValue;
                        normalClipAreasList.Add( clipArea );

                        // Find next x clip area
                        for ( ; i < clipAreas.Count; i++ )
                        {
                            if ( ( clipAreas[ i ].ClipDirection == ClipDirection.X ) )
                                break;
                        }
                        // When no further X area exists, i equals the count and the outer loop
                        // ends; otherwise the next run starts at that area, whose overlap test
                        // against itself advances i, so the loop always progresses.
                        if ( i < clipAreas.Count )
                        {
                            clipArea = clipAreas[ i ];
                            dMaxEndValue = clipArea.End;
                        }
                    }
                }

                // Forget anything before first y clip area
                clipArea = clipAreas.Find( c => c.ClipDirection == ClipDirection.Y );
                // The Y pass repeats the X pass, appending its merged areas after all X results.
                if ( clipArea.ClipDirection == ClipDirection.Y )
                {
                    double dMaxEndValue = clipArea.End;

                    int i = clipAreas.IndexOf( clipArea );
                    while ( i < clipAreas.Count )
                    {
                        while ( ( i < clipAreas.Count ) && InternalClipOverlaps( clipAreas[ i ], clipArea ) )
                        {
                            if ( ( ClipDirection.Y == clipAreas[ i ].ClipDirection ) )
                                dMaxEndValue = Math.Max( dMaxEndValue, clipAreas[ i ].End );
                            i++;
                        }

                        clipArea.End = dMaxEndValue;
                        normalClipAreasList.Add( clipArea );

                        // Find next y clip area
                        for ( ; i < clipAreas.Count; i++ )
                        {
                            if ( ( clipAreas[ i ].ClipDirection == ClipDirection.Y ) )
                                break;
                        }
                        if ( i < clipAreas.Count )
                        {
                            clipArea = clipAreas[ i ];
                            dMaxEndValue = clipArea.End;
                        }
                    }
                }

                // Store result
                m_clipAreasOrdered = normalClipAreasList.ToArray();
            }
            else
                m_clipAreasOrdered = null;
        }
        /// <summary>
        /// Intervals are closed, so areas that only touch overlap: [0,10] and [10,20] share 10. The
        /// four tests cover either end of one area lying inside the other, which also catches one
        /// area containing the other.
        /// </summary>
        private bool InternalClipOverlaps( ClipArea ca, ClipArea caExisting )
        {
            // No overlap if direction of clip areas is different
            if ( ca.ClipDirection != caExisting.ClipDirection )
                return false;

            // Check overlap
            return
                ( ( caExisting.Begin <= ca.Begin ) && ( ca.Begin <= caExisting.End ) )
                ||
                ( ( caExisting.Begin <= ca.End ) && ( ca.End <= caExisting.End ) )
                ||
                ( ( ca.Begin <= caExisting.Begin ) && ( caExisting.Begin <= ca.End ) )
                ||
                ( ( ca.Begin <= caExisting.End ) && ( caExisting.End <= ca.End ) )
                ;
        }

        /// <summary>
        /// Orders by Begin only, so areas with equal Begin compare as 0 and, because List.Sort is
        /// not stable, may end up in either order; End and direction play no part.
        /// </summary>
        private int CompareClipAreaBeginComparison( ClipArea ca, ClipArea caExisting )
        {
            if ( ca.Begin == caExisting.Begin )
                return 0;
            return ( ca.Begin < caExisting.Begin ) ? -1 : 1;
        }
        #endregion

        #region IsPointInClipArea

        /// <summary>
        /// Converts the pointer pixel to axis values, X through the truncated pixel column, and
        /// returns the first raw clip area in array order whose range holds the matching value;
        /// both ends count as inside. Both axes must be assigned. With no match the out area has
        /// NaN bounds and ClipDirection.None.
        /// </summary>
        internal virtual bool IsPointInClipArea( PointFloat point, out ClipArea clipArea )
        {
            double dX;
            m_axisX.GetPositionValue( (int)point.X, out dX, false );
            double dY;
            m_axisY.CoordToValue( point.Y, out dY );

            if ( m_clipAreas != null )
            {
                for ( int i = 0; i < m_clipAreas.Length; i++ )
                {
                    ClipArea area = m_clipAreas[ i ];
                    if ( ( area.ClipDirection == ClipDirection.X && area.Begin <= dX && dX <= area.End ) ||
                         ( area.ClipDirection == ClipDirection.Y && area.Begin <= dY && dY <= area.End ) )
                    {
                        clipArea = area;
                        return true;
                    }
                }
            }

            clipArea = new ClipArea( double.NaN, double.NaN, ClipDirection.None, null );
            return false;
        }

        #endregion

        #region TryGetClipAt

        /// <summary>
        /// Asks the X axis for clip region data at the truncated pixel column; a null answer is
        /// reported as false with cra null.
        /// </summary>
        internal bool TryGetClipAt( float fX, int iClipsForGivenPosition, out ClipRegionArgs cra )
        {
            cra = m_axisX.GetClipAt( (int)fX, 0, iClipsForGivenPosition, true );
            return cra != null;
        }

        #endregion

        #endregion

        #region Mouse over

        #region HandleMouseEvent

        /// <summary>
        /// INTERNAL
        /// Handle mouse event.
        /// </summary>
        /// <param name="e">Event arguments.</param>
        /// <param name="type">Type.</param>
        /// <param name="hit">Hit region enum.</param> 
        /// <param name="bRemoveOtherHover">Remove hover from other than this.</param> 
        /// <param name="bUserButtonFunction">User button function.</param> 
        /// <param name="bAlwaysUseUI">Always use UI, but if no user button function is used then do not use UI on release.</param> 
        /// <returns>Redraw needed.</returns>
        internal override bool InternalHandleMouseEvent( UserInteractiveDeviceEventArgs e, UserInteractiveDeviceEventType type, RubberBandHitType hit, bool bRemoveOtherHover, bool bUserButtonFunction, bool bAlwaysUseUI )
        {
            // A hidden series takes no pointer events and keeps its state; a non-interactive one
            // is also forced to Idle so no selection or drag stays active. Either way no redraw is
            // requested.
            if ( !m_bVisible || !m_bUserInteraction )
            {
                if ( !m_bUserInteraction )
                    m_stateInteraction = UserInteractiveObject.InteractionState.Idle;
                return false;
            }

            // The base result is kept and can only be raised to true by the checks below.
            bool bRedraw = base.InternalHandleMouseEvent( e, type, hit, bRemoveOtherHover, bUserButtonFunction, bAlwaysUseUI );

            // Drag starts when the button is held in Selecting state and the pointer has moved
            // more than 5 pixels in Manhattan distance from the press point: press at (100,100)
            // and pointer at (103,103) give 6 and drag, (102,102) gives 4 and stays Selecting.
            // This happens only while DisableDragToAnotherAxis is false.
            if ( !m_bDisableDragging && ( m_stateInteraction == InteractionState.Selecting ) && ( type == UserInteractiveDeviceEventType.Moved ) )
            {
                // Check mouse move while user button is still pressed and a pointline has been selected -> drag
                if ( ( Math.Abs( m_iMouseDownXOnUserButtonPressed - m_iMouseX ) + Math.Abs( m_iMouseDownYOnUserButtonPressed - m_iMouseY ) ) > 5 )
                {
                    // Drag the selected pointline 
                    m_stateInteraction = InteractionState.Drag;
                    SetItemDragStartPosition();

                    bRedraw = true;
                }
            }

            if ( !bRemoveOtherHover )
                SetProperCursor();

            // Clicks matter only if the series was already engaged before this event. A held
            // button with at most 5 pixels of movement becomes Clicked or DoubleClicked, a
            // released button cancels to Idle, and a larger movement keeps the current state; each
            // case requests a redraw.
            if ( ( type == UserInteractiveDeviceEventType.ButtonClicked ) || ( type == UserInteractiveDeviceEventType.ButtonDoubleClicked ) )
            {
                if ( m_stateInteractionOld != InteractionState.Idle )
                {
                    if ( m_bMouseIsDown && ( Math.Abs( m_iMouseDownXOnUserButtonPressed - m_iMouseX ) + Math.Abs( m_iMouseDownYOnUserButtonPressed - m_iMouseY ) <= 5 ) ) // Has clicked, mouse has not been moved much
                    {
                        // Mouse has been clicked over the pointline but it has not been moved
                        m_stateInteraction = ( type == UserInteractiveDeviceEventType.ButtonClicked ) ? InteractionState.Clicked : InteractionState.DoubleClicked;
                    }
                    else if ( !m_bMouseIsDown ) // If let go then cancel interaction
                        m_stateInteraction = InteractionState.Idle;

                    bRedraw = true;
                }
            }
            else if ( type == UserInteractiveDeviceEventType.ButtonUp )
            {
                // A drag ends as Release. The following check runs afterwards and may replace that
                // state: with the button no longer marked down it sets Idle, and with it down and
                // little movement it sets Release.
                if ( m_stateInteraction == InteractionState.Drag )
                {
                    m_stateInteraction = InteractionState.Release;

                    bRedraw = true;
                }

                if ( m_stateInteractionOld != InteractionState.Idle )
                {
                    if ( m_bMouseIsDown && ( Math.Abs( m_iMouseDownXOnUserButtonPressed - m_iMouseX ) + Math.Abs( m_iMouseDownYOnUserButtonPressed - m_iMouseY ) <= 5 ) ) // Has clicked, mouse has not been moved
                    {
                        // Mouse has been released over the pointline when it was pressed down there earlier but it has not been moved
                        m_stateInteraction = InteractionState.Release;
                    }
                    else if ( !m_bMouseIsDown ) // If let go then cancel interaction
                        m_stateInteraction = InteractionState.Idle;

                    bRedraw = true;
                }
            }

            // Comparing with m_stateInteractionOld raises m_bInteractionStateChanged for any
            // transition made here or in the base call.
            if ( m_stateInteraction != m_stateInteractionOld )
                m_bInteractionStateChanged = true;

            return bRedraw;
        }

        #endregion

        #region IsPositionOver

        /// <summary>
        /// Is specified position intersecting with this series.
        /// </summary>
        /// <param name="x">Window x.</param>
        /// <param name="y">Window y.</param>
        /// <param name="useDIP">If true then the x,y are device independent units else x,y are native system screen pixels.</param>
        /// <returns>
        /// Is position over this series.
        /// </returns>
        public override bool IsPositionOver( int x, int y, bool useDIP = false )
        {
            // A region test rather than a geometry hit: it fails when an axis, the chart or m_rd
            // is missing, and otherwise succeeds for any point inside the graph margins and, when
            // LimitYToStackSegment is set, inside the Y axis segment.
            if ( m_axisX == null || m_axisY == null || m_chartParent == null || m_chartParent.m_rd == null )
                return false;

            // Convert to DIP
            if ( useDIP )
                ConvertDipToRendering( ref x, ref y );

            // The segment is compared in the same units as the margins, which is why a DIP
            // position is converted first. Example: segment top 100 and height 200 reject y = 350.
            if ( m_bLimitYToStackSegment && ( m_axisY != null ) )
            {
                float fSegTop, fSegHeight;
                m_axisY.GetGraphSegmentTopAndHeight( out fSegTop, out fSegHeight );
                if ( ( y < fSegTop ) || ( y > ( fSegTop + fSegHeight ) ) )
                    return false;
            }

            ViewXY view = m_viewParent as ViewXY;
            if ( ( view != null ) && ExtensionsClass.IsChartValid( m_chartParent, false ) )
            {
                // Margins are measured inward from each chart edge: width 800 with left 50 and
                // right 20 keeps x from 50 to 780, so x = 790 is rejected. Without a ViewXY or a
                // valid chart this test is skipped and the point counts as over.
                if ( ( y < view.m_iMarginTop ) || ( y > ( m_chartParent._Height - view.m_iMarginBottom ) ) ||
                     ( x < view.m_iMarginLeft ) || ( x > ( m_chartParent._Width - view.m_iMarginRight ) ) )
                {
                    return false;
                }
            }

            return true;
        }

        #endregion
        #region IsXCoordOverByAxis

        /// <summary>
        /// True when the point lies in any of the axis viewport rectangles; an axis that is null or
        /// has no viewport rectangles places no restriction and gives true.
        /// </summary>
        internal static bool IsXCoordOverByAxis( int iX, int iY, AxisX axisX )
        {
            if ( axisX != null && axisX.m_listViewPortRects.Count > 0 )
            {
                foreach ( RectangleRD rect in axisX.m_listViewPortRects )
                    if ( rect.Contains( iX, iY ) )
                        return true;
                return false;
            }
            else
                return true;
        }
        #endregion

        #region OnBeforeSeriesRendering

        /// <summary>
        /// Each handler receives the same event args, so with several handlers the value left by
        /// the last one wins; without handlers rendering is never cancelled.
        /// </summary>
        internal void OnBeforeSeriesRendering( ref bool bCancelSeriesRendering )
        {
            // Default value of cancellation
            bool bUserCancel = false;

            // Notify BeforeSeriesRendering
            if ( m_BeforeSeriesRendering != null )
            {
                BeforeSeriesRenderingEventArgs bsrea = new BeforeSeriesRenderingEventArgs();
                bsrea.CancelSeriesRendering = bUserCancel;
                bsrea.Series = this;
                m_BeforeSeriesRendering( this, bsrea );
                bUserCancel = bsrea.CancelSeriesRendering;
            }

            bCancelSeriesRendering = bUserCancel;
        }

        #endregion

        #endregion

        #region ExportToCSV (method)

        /// <summary>
        /// Exports the series data to CSV (comma separated values) file.
        /// </summary>
        /// <param name="file">Full path of the output file.</param>
        /// <param name="separator">Column separator to use in the CSV file.</param>
        /// <returns>
        /// <code>false</code> if failed, otherwise <code>true</code>.
        /// </returns>
        public virtual bool SaveToCSV( String file, SeparatorCSV separator )
        {
            return false;
        }

        /// <summary>
        /// INTERNAL
        /// Converts the data string to double number.
        /// The string can contain parenteses and comma.
        /// </summary>
        /// <param name="dataStr">Data string.</param>
        /// <returns>Converted number or NaN.</returns>
        internal double ConvertStringToDouble( String dataStr )
        {
            //Try convert the number to double
            double dNumber = double.NaN;
            // Commas are turned into dots before invariant parsing, so "3,5" yields 3.5, but
            // "1,234.5" becomes "1.234.5" and fails. Any exception, including the one from a null
            // string, is swallowed and NaN is returned.
            try
            {
                //Replace commas with dots
                dataStr = dataStr.Replace( ',', '.' );
                dNumber = double.Parse( dataStr, CultureInfo.InvariantCulture );
            }
            catch
            {

            }
            return dNumber;
        }

        #endregion
        #region LoadFromCSV (method)

        /// <summary>
        /// Loads the series data from CSV (comma separated values) file.
        /// </summary>
        /// <param name="fileName">File name and path of the input file.</param>
        /// <param name="separator">Column separator.</param>
        /// <returns>
        /// <code>false</code> if failed, otherwise <code>true</code>.
        /// </returns>
        public virtual bool LoadFromCSV( String fileName, SeparatorCSV separator )
        {
            return false;
        }


        #endregion

        #region ToString (method)

        /// <summary>
        /// Formats a friendly representation of this series.
        /// </summary>
        /// <returns>
        /// Friendly text representation.
        /// </returns>
        public override String ToString()
        {
            return "";
        }

        #endregion

        #region UpdateData (method)

        /// <summary>
        /// INTERNAL
        /// Updates the properties that are assosiated to the selected chart, view and axes when chart instance is replaced.
        /// </summary>
        /// <param name="chartNew">New chart instance.</param>
        /// <returns>Was any assosiated property changed.</returns>
        internal override bool InternalUpdateDataAfterChartChanged( IChartNodeInt chartNew )
        {
            // Both axes are always processed because |= on bool does not short-circuit. An
            // unresolved axis is looked up by its stored index in the new chart; a resolved one
            // keeps its object and only its index is recalculated.
            bool bChanged = base.InternalUpdateDataAfterChartChanged( chartNew );

            if ( m_axisX == null )
            {
                bChanged |= AssignXAxisByIndex( m_iAssignXAxisIndex );
            }
            else
            {
                bChanged |= UpdateAxisAssosiation( m_axisX, ref m_iAssignXAxisIndex );
            }


            if ( m_axisY == null )
            {
                bChanged |= AssignYAxisByIndex( m_iAssignYAxisIndex );
            }
            else
            {
                bChanged |= UpdateAxisAssosiation( m_axisY, ref m_iAssignYAxisIndex );
            }

            return bChanged;
        }

        /// <summary>
        /// Finds the axis's position in the parent ViewXY's lists and writes it back through the
        /// ref parameter; an axis absent from the list yields -1, and a parent that is not a ViewXY
        /// leaves the index unchanged. Only the field changes, not the dependency property, and the
        /// result is true when the index moved.
        /// </summary>
        private bool UpdateAxisAssosiation( AxisXYBase axis, ref int iSeriesAxisIndex )
        {
            int iOldIndex = iSeriesAxisIndex;
            ViewXY viewWPF = m_viewParent as ViewXY;
            if ( viewWPF != null )
            {
                AxisX axisX = axis as AxisX;
                if ( axisX != null )
                {
                    iSeriesAxisIndex = viewWPF.m_listXAxes.IndexOf( axisX );
                }
                else
                {
                    AxisY axisY = axis as AxisY;
                    if ( axisY != null )
                    {
                        iSeriesAxisIndex = viewWPF.m_listYAxes.IndexOf( axisY );
                    }
                }
            }

            return ( iSeriesAxisIndex != iOldIndex );
        }

        #endregion

        #region OnPropertyChanged (method)

        /// <summary>
        /// INTERNAL
        /// On property changed.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="ev">Changed object.</param>
        /// <param name="flags">Update flags or zero if not to update.</param>
        /// <param name="strExtraDescription">Extra description for property change or <code>null</code>.</param>
        internal override void OnPropertyChanged( object sender, object ev, uint flags, String strExtraDescription )
        {
            // Only mark view to be updated if drawing is actually needed at this time.
            if ( m_viewParent != null )
            {
                // If color change then ask view to find new color palette again.
                if ( ( sender is PointShapeStyle ) && ( ev is PointShapeStyle ) )
                {
                    // Without a parent view no bits are added and flags pass through unchanged.
                    // Otherwise the first matching kind of changed object decides the extra bits:
                    // point shape style (sender and object both) and line style redraw graph and
                    // legend, fills update the legend, error bars and the series itself the graph,
                    // titles the legend.
                    flags |= c_uUpdateGraph | c_uUpdateLegend;
                }
                else if ( ev is LineStyle )
                {
                    // A line style change also makes a FreeformPointLineSeries rebuild its point
                    // line through ResetPointLine before the update is queued.
                    flags |= c_uUpdateGraph | c_uUpdateLegend;

                    // When line color changes then recalculate pointline for Freeform pointline mode
                    if ( this is Arction.Wpf.ChartingMVVM.SeriesXY.FreeformPointLineSeries )
                        ( (FreeformPointLineSeries)this ).ResetPointLine();
                }
                else if ( ev is Fill )
                {
                    flags |= c_uUpdateLegend;
                }
                else if ( ev is ErrorBarSettings )
                {
                    flags |= c_uUpdateGraph;
                }
                else if ( ev is TitleBase )
                {
                    flags |= c_uUpdateLegend;
                }
                else if ( ev == this )
                {
                    flags |= c_uUpdateGraph;
                }

                // When a bar series' main fill changed, every per-item fill is disposed and
                // replaced by a new Fill built from the main fill, keeping the list length, and
                // graph and legend are both updated.
                if ( this is BarSeries )
                {
                    BarSeries barSeries = (BarSeries)this;
                    if ( sender == barSeries.m_fill )
                    {
                        foreach ( Fill fill in barSeries.m_fills.m_list )
                        {
                            fill.Dispose();
                        }

                        for ( int g = 0; g < barSeries.m_fills.m_list.Count; g++ )
                        {
                            barSeries.m_fills.m_list[ g ] = new Fill( (IChartNode)barSeries.m_fill );
                        }

                        flags |= c_uUpdateGraph;
                        flags |= c_uUpdateLegend;
                    }
                }
                else if ( this is Band )
                {
                    // A change of a band's own fill redraws graph and legend.
                    Band band = (Band)this;
                    if ( sender == band.m_fill )
                    {
                        flags |= c_uUpdateGraph;
                        flags |= c_uUpdateLegend;
                    }
                }
            }

            // The base receives this series as sender whatever object raised the change, together
            // with the widened flags.
            base.OnPropertyChanged( this, ev, flags, strExtraDescription );
        }

        #endregion

        #region FindNearestIndex (method)

        /// <summary>
        /// Binary search for the index whose value is nearest dValue, assuming values ascend where
        /// they are valid; entries that ChartTools.IsInvalidValue rejects are stepped over. Returns
        /// -1 for an empty range. Example, values 0, 10, 20, 30 and dValue 27: the window narrows
        /// to [2,3], then 10, 20 and 30 are compared and index 3, distance 3, wins.
        /// </summary>
        internal static int FindNearestIndex( IDataReader reader, double dValue, int iCount )
        {
            if ( iCount < 1 )
                return -1;

            // iLastLow and iLastHigh keep the window from the end of the last regular step, so a
            // failed detour around invalid values can fall back to it.
            int iLow = 0;
            int iHigh = iCount - 1;
            int iLastLow = iLow;
            int iLastHigh = iHigh;

            while ( true )
            {
                // A bound moves onto iMid, never past it; once iMid equals iLow the window holds
                // at most two entries and the final comparison below takes over.
                int iMid = ( iLow + iHigh ) / 2;
                double dMid = reader.GetValueAt( iMid );

                // An invalid midpoint in a window of more than one entry starts a detour: valid
                // neighbours are sought first upward from iLow toward iMid, then downward from
                // iHigh, and the window is narrowed with whatever is found.
                if ( ChartTools.IsInvalidValue( dMid ) && iLow != iHigh )
                {
                    bool bInvalid = true;
                    int iLowStart = iLow;
                    int iHighStart = iHigh;

                    // Search valid value upwards
                    while ( bInvalid && iLow < iMid )
                    {
                        // A valid value above dValue means the target lies below it, so iLow falls
                        // back to the last known low bound; otherwise that position becomes the
                        // new low bound.
                        dMid = reader.GetValueAt( ++iLow );
                        bInvalid = ChartTools.IsInvalidValue( dMid );
                        if ( !bInvalid )
                        {
                            if ( dValue < dMid )
                                iLow = iLastLow;
                            else
                                iLastLow = iLow;
                        }
                    }

                    // Reaching iMid without a valid value restores the last low bound. When the
                    // upward scan found a value but iLow is back where the scan began, bInvalid is
                    // set again so the downward scan still runs.
                    if ( bInvalid )
                    {
                        if ( iLow == iMid )
                            iLow = iLastLow;
                    }
                    else if ( iLow == iLowStart )
                        bInvalid = true;

                    // Search valid value downwards
                    while ( bInvalid && iLow < iHigh )
                    {
                        // Scanning down from iHigh, a valid value at or above dValue becomes the
                        // last known high bound; one below dValue puts iHigh back to that bound
                        // and stops.
                        dMid = reader.GetValueAt( --iHigh );
                        bInvalid = ChartTools.IsInvalidValue( dMid );
                        if ( !bInvalid )
                        {
                            if ( dValue <= dMid )
                                iLastHigh = iHigh;
                            else
                            {
                                iHigh = iLastHigh;
                                break;
                            }
                        }
                    }

                    // No valid value was found: the last high bound is returned if the low side
                    // never moved and that entry is valid, otherwise -1.
                    if ( bInvalid )
                    {
                        if ( iLow == iLowStart && !ChartTools.IsInvalidValue( reader.GetValueAt( iLastHigh ) ) )
                            return iLastHigh;
                        return -1;
                    }

                    // If either bound moved, the search restarts on the narrower window; if
                    // neither moved, the last regular window is restored and its low entry becomes
                    // the midpoint for the final comparison.
                    if ( iLow != iHigh )
                    {
                        if ( iLow != iLowStart || iHigh != iHighStart )
                            continue;

                        iLow = iLastLow;
                        iHigh = iLastHigh;
                        iMid = iLow;
                        dMid = reader.GetValueAt( iMid );
                    }
                    else
                    {
                        iMid = iLow;
                    }
                }

                // Final step with at most two entries left: an exact match returns at once, since
                // double.Epsilon is the smallest positive double and only equal values pass;
                // otherwise the entry before iMid, iMid itself and the last high bound compete.
                if ( iMid == iLow )
                {
                    double dMidDiff = Math.Abs( dMid - dValue );
                    if ( dMidDiff <= double.Epsilon )
                        return iMid;

                    // Stepping one entry below iMid lets the value just left of the window
                    // compete, clamped to index 0.
                    iLow = iMid - 1;
                    if ( iLow < 0 )
                        iLow = 0;
                    iHigh = iLastHigh;

                    // When the difference itself is invalid, both candidates move outward past
                    // invalid entries and only their distances are compared; if both ends are
                    // still invalid the middle of the whole range is returned, e.g. iCount 7 gives
                    // 3.
                    bool bInvalidDiff = ChartTools.IsInvalidValue( dMidDiff );
                    if ( bInvalidDiff )
                    {
                        while ( 0 < iLow && ChartTools.IsInvalidValue( reader.GetValueAt( iLow ) ) )
                            iLow--;

                        while ( iHigh < iCount - 1 && ChartTools.IsInvalidValue( reader.GetValueAt( iHigh ) ) )
                            iHigh++;
                    }

                    double dLowValue = reader.GetValueAt( iLow );
                    double dHighValue = reader.GetValueAt( iHigh );

                    if ( bInvalidDiff )
                    {
                        if ( ChartTools.IsInvalidValue( dLowValue ) && ChartTools.IsInvalidValue( dHighValue ) )
                            return iCount / 2;
                        if ( !ChartTools.IsInvalidValue( dLowValue ) && ChartTools.IsInvalidValue( dHighValue ) )
                            return iLow;
                        if ( ChartTools.IsInvalidValue( dLowValue ) && !ChartTools.IsInvalidValue( dHighValue ) )
                            return iHigh;
                        if ( Math.Abs( dLowValue - dValue ) < Math.Abs( dHighValue - dValue ) )
                            return iLow;
                        return iHigh;
                    }

                    // With a valid difference, an invalid neighbour drops out and the midpoint
                    // competes with the other neighbour alone.
                    bool bLowInvalid = ChartTools.IsInvalidValue( dLowValue );
                    bool bHighInvalid = ChartTools.IsInvalidValue( dHighValue );
                    if ( bLowInvalid && bHighInvalid )
                        return iMid;
                    if ( !bLowInvalid && bHighInvalid )
                        return ( dMidDiff < Math.Abs( dLowValue - dValue ) ) ? iMid : iLow;
                    if ( bLowInvalid && !bHighInvalid )
                        return ( dMidDiff < Math.Abs( dHighValue - dValue ) ) ? iMid : iHigh;

                    // Ties favour iHigh over iMid and iMid over iLow: with values 10, 20, 30 and
                    // dValue 25, iMid and iHigh are both 5 away and iHigh is returned.
                    double dLowDiff = Math.Abs( dLowValue - dValue );
                    double dHighDiff = Math.Abs( dHighValue - dValue );
                    if ( dHighDiff <= dMidDiff && dHighDiff < dLowDiff )
                        return iHigh;
                    if ( dLowDiff < dMidDiff )
                        return iLow;
                    return iMid;
                }

                // Regular step: the bound moves onto iMid rather than past it, so the nearest
                // candidate never leaves the window.
                if ( dMid < dValue )
                    iLow = iMid;
                else if ( dValue < dMid )
                    iHigh = iMid;
                else
                    return iMid;

                // Remembered as the fallback window for a later invalid-value detour.
                iLastLow = iLow;
                iLastHigh = iHigh;
            }
        }

        #endregion

        #region FastCoordSolveY
        /// <summary>
        /// Finds the pixel Y on the series for pixel column fX. Without bUseDataY it returns the
        /// rounded middle of the solved span from CoordTop to CoordBottom. With it, fX within one
        /// pixel of NearestX snaps to NearestX; a column before the solved range, in lower X taking
        /// a reversed axis into account, uses the segment ending at MinIndex, and a column after it
        /// the segment starting at the last solved point. fX is a ref, so snapping moves the
        /// caller's X too.
        /// </summary>
        internal virtual int FastCoordSolveY( ref float fX, bool bIntegerIndexes, LineSeriesCoordinateSolveResult solveInfo, DigitalLineSeriesCoordinateSolveResult digitalInfo, bool bUseDataY, double dDataY, double dDataYLimitExceeded, ClipRegionArgs cra = null )
        {
            int iCoordY;

            // Clip data is looked up only when the caller did not supply it.
            if ( cra == null)
            {
                int iClipsForGivenPosition = m_axisX.GetClipCountForGivenPosition( fX );
                cra = m_axisX.GetClipAt( (int)fX, 0, iClipsForGivenPosition, true );
            }

            // bIntegerIndexes selects the digital results and the long point count; the digital
            // paths dereference bsb for its offset, so they apply only to a series that is a
            // BlockSeriesBase.
            long iResultPointCount = ( bIntegerIndexes ? GetPointCountInt64() : (long)GetPointCount() );
            BlockSeriesBase bsb = ( this as BlockSeriesBase );

            double dX;
            m_axisX.GetPositionValue( (int)fX, out dX, false );

            iCoordY = 0;

            float fNearestX, fCoordTop, fCoordBottom;
            if ( bIntegerIndexes )
            {
                fNearestX = digitalInfo.NearestX;
                fCoordTop = digitalInfo.CoordTop;
                fCoordBottom = digitalInfo.CoordBottom;
            }
            else
            {
                fNearestX = solveInfo.NearestX;
                fCoordTop = solveInfo.CoordTop;
                fCoordBottom = solveInfo.CoordBottom;
            }

            if ( bUseDataY )
            {
                // Snap window: with fX = 99.6 rounding gives 100, so a NearestX from 99 to 101
                // counts as close.
                if ( ( ( MathRoutines.RoundToInt( fX ) - 1 ) <= fNearestX ) && ( MathRoutines.RoundToInt( fX ) + 1 ) >= fNearestX )
                {
                    fX = fNearestX;
                    if ( bIntegerIndexes )
                    {
                        PointDouble2D pp = GetPoint( digitalInfo.MinIndex );
                        iCoordY = (int)m_axisY.GetPositionRawInt32( pp.Y + bsb.m_dOffset );
                    }
                    else
                    {
                        iCoordY = MathRoutines.RoundToInt( ( fCoordTop + fCoordBottom ) / 2 );
                    }
                }
                else if ( ( fNearestX < fX && m_axisX.m_bReversed == true ) || ( fX < fNearestX && m_axisX.m_bReversed == false ) )
                {
                    // Segment to the left of the solved range: its left point is MinIndex - 1. At
                    // MinIndex 0 there is no earlier point, so the first solved point is used and
                    // fX snaps to NearestX.
                    long iNearestIndex = ( bIntegerIndexes ? digitalInfo.MinIndex - 1 : solveInfo.MinIndex - 1 );
                    if ( iNearestIndex < 0 )
                    {
                        fX = fNearestX;
                        PointDouble2D pp = bIntegerIndexes ? GetPoint( digitalInfo.MinIndex ) : GetPoint( solveInfo.MinIndex );
                        if ( bsb != null ) pp.Y += bsb.m_dOffset;
                        iCoordY = (int)m_axisY.GetPositionRawInt32( pp.Y );
                    }
                    else if ( iNearestIndex < iResultPointCount - 1 )
                    {
                        // Digital step data takes the Y of whichever end point is nearer in X;
                        // line data is interpolated linearly along the segment.
                        PointDouble2D pp1 = GetPoint( iNearestIndex );
                        PointDouble2D pp2 = GetPoint( iNearestIndex + 1 );

                        if ( bIntegerIndexes )
                        {
                            if ( Math.Abs( pp1.X - dX ) <= Math.Abs( pp2.X - dX ) )
                            {
                                iCoordY = (int)m_axisY.GetPositionRawInt32( pp1.Y + bsb.m_dOffset );
                            }
                            else
                            {
                                iCoordY = (int)m_axisY.GetPositionRawInt32( pp2.Y + bsb.m_dOffset );
                            }
                        }
                        else
                        {
                            if ( bsb != null ) { pp1.Y += bsb.m_dOffset; pp2.Y += bsb.m_dOffset; }

                            float fX1, fX2, fY1, fY2, fx1, fx2;
                            // The outputs fill the locals in order width, height, left x, right x,
                            // left y, right y, so fX1 and fX2 here hold the width and height, not
                            // X positions.
                            PointToCoords( pp1, pp2, m_bContinuousOverScaleBreak, out fX1, out fX2, out fx1, out fx2, out fY1, out fY2, cra );

                            // A segment narrower than one pixel would give an unstable division,
                            // so the two Ys are averaged. Otherwise Y = left y + (fX - left x) /
                            // width * height: left (100, 200), right (110, 250) and fX 104 give
                            // 200 + 0.4 * 50 = 220.
                            if ( -1 < fX1 && fX1 < 1 )
                            {
                                iCoordY = (int)( ( fY1 + fY2 ) / 2 );
                            }
                            else
                            {
                                iCoordY = (int)( fY1 + ( fX - fx1 ) / fX1 * fX2 );
                                // When the left Y lies outside the int range, the same line is
                                // interpolated from the right end instead.
                                if ( fY1 < Int32.MinValue || Int32.MaxValue < fY1 )
                                {
                                    iCoordY = (int)( fY2 - ( fx2 - fX ) / fX1 * fX2 );
                                }
                            }
                        }
                    }
                    else
                    {
                        // When MinIndex - 1 is not before the last point, the last point is used
                        // and fX snaps to NearestX.
                        fX = fNearestX;
                        PointDouble2D pp = bIntegerIndexes ? GetPoint( iResultPointCount - 1 ) : GetPoint( (int)iResultPointCount - 1 );
                        if ( bsb != null ) pp.Y += bsb.m_dOffset;
                        iCoordY = (int)m_axisY.GetPositionRawInt32( pp.Y );
                    }
                }
                else
                {
                    // The segment to the right of the solved range starts at its last point,
                    // MinIndex + PointCount - 1: MinIndex 10 and PointCount 4 give 13.
                    long iLastIndex = ( bIntegerIndexes ? digitalInfo.MinIndex + digitalInfo.PointCount - 1 : solveInfo.MinIndex + solveInfo.PointCount - 1 );
                    if ( iLastIndex < iResultPointCount - 1 )
                    {
                        PointDouble2D pp1 = GetPoint( iLastIndex );
                        PointDouble2D pp2 = GetPoint( iLastIndex + 1 );

                        if ( bIntegerIndexes )
                        {
                            // Step data holds the left point's Y until X reaches the next point:
                            // pp1's Y is used while its X is at or before the column's value dX.
                            if ( pp1.X <= dX )
                            {
                                iCoordY = (int)m_axisY.GetPositionRawInt32( pp1.Y + bsb.m_dOffset );
                            }
                            else
                            {
                                iCoordY = (int)m_axisY.GetPositionRawInt32( pp2.Y + bsb.m_dOffset );
                            }
                        }
                        else
                        {
                            if ( bsb != null ) { pp1.Y += bsb.m_dOffset; pp2.Y += bsb.m_dOffset; }

                            float fX1, fX2, fY1, fY2, fx1, fx2;
                            PointToCoords( pp1, pp2, m_bContinuousOverScaleBreak, out fX1, out fX2, out fx1, out fx2, out fY1, out fY2, cra );

                            if ( -1 < fX1 && fX1 < 1 )
                            {
                                iCoordY = (int)( ( fY1 + fY2 ) / 2 );
                            }
                            else
                            {
                                iCoordY = (int)( fY1 + ( fX - fx1 ) / fX1 * fX2 );
                            }
                        }
                    }
                    else
                    {
                        fX = fNearestX;
                        PointDouble2D pp = bIntegerIndexes ? GetPoint( iResultPointCount - 1 ) : GetPoint( (int)iResultPointCount - 1 );
                        if ( bsb != null ) pp.Y += bsb.m_dOffset;
                        iCoordY = (int)m_axisY.GetPositionRawInt32( pp.Y );
                    }
                }
            }
            else
            {
                // Without data Y the span's rounded midpoint is used: top 100 and bottom 120 give
                // 110.
                iCoordY = MathRoutines.RoundToInt( ( fCoordTop + fCoordBottom ) / 2 );
            }

            return iCoordY;
        }
        /// <summary>
        /// Converts two data points to pixels and orders them left to right, swapping the Ys along
        /// with the Xs, so width is never negative while height keeps its sign: X pixels 120 and
        /// 100 are swapped, giving width 20.
        /// </summary>
        internal void PointToCoords( PointDouble2D pp1, PointDouble2D pp2, bool bContinuousOverScaleBreak, out float fWidth, out float fHeight, out float fX1, out float fX2, out float fY1, out float fY2, ClipRegionArgs cra = null )
        {
            fX1 = m_axisX.GetPositionValueRaw( pp1.X, bContinuousOverScaleBreak, cra );
            fX2 = m_axisX.GetPositionValueRaw( pp2.X, bContinuousOverScaleBreak, cra );
            fY1 = m_axisY.GetPositionRawInt32( pp1.Y );
            fY2 = m_axisY.GetPositionRawInt32( pp2.Y );

            if ( fX2 < fX1 )
            {
                // Swap
                Arction.RenderingEngine.Tools.Swap( ref fX1, ref fX2 );
                Arction.RenderingEngine.Tools.Swap( ref fY1, ref fY2 );
            }

            // Set the size
            fWidth = fX2 - fX1;
            fHeight = fY2 - fY1;
        }
        /// <summary>
        /// Pixel-point version of the same ordering, without axis conversion.
        /// </summary>
        internal void PointToCoords( PointFloat pp1, PointFloat pp2, out float fWidth, out float fHeight, out float fX1, out float fX2, out float fY1, out float fY2 )
        {
            fX1 = pp1.X;
            fX2 = pp2.X;
            fY1 = pp1.Y;
            fY2 = pp2.Y;

            if ( fX2 < fX1 )
            {
                // Swap
                Arction.RenderingEngine.Tools.Swap( ref fX1, ref fX2 );
                Arction.RenderingEngine.Tools.Swap( ref fY1, ref fY2 );
            }

            // Set the size
            fWidth = fX2 - fX1;
            fHeight = fY2 - fY1;
        }
        #endregion

        #region SetNearPointByX (method)

        /// <summary>
        /// Matches the pointer against pixel line pieces given as consecutive pairs in
        /// listReturnNew, so the list length must be even, and updates the best point, squared
        /// distance and selected index through the ref parameters. The index chosen depends on
        /// whether the matched X is nearer fMinCoordX or fMaxCoordX: with 100 and 140, X = 130
        /// picks iMaxIndex.
        /// </summary>
        internal void SetNearPointByX( List<PointFloat> listReturnNew, List<bool> listReturnSegmentEnd, float fMinCoordX, long iMinIndex, int iMinPointCount, float fMaxCoordX, long iMaxIndex, int iMaxPointCount, PointFloat ptCurrentMouseLocation, ref PointFloat returnPoint, ref long returnSelectedPointIndex, ref int returnSelectedPointCount, ref float returnDistance )
        {
            // NOTE: includes also DigitalLine
            bool bSearchPoint = ( this is ProgressiveSingleLineSeriesBase || this is LiteLineSeries || this is SampleDataBlockSeries || this is DigitalLineSeries );

            int iClipsForGivenPosition = m_axisX.GetClipCountForGivenPosition( ptCurrentMouseLocation.X );
            m_axisX.GetClipAt( (int)ptCurrentMouseLocation.X, 0, iClipsForGivenPosition, true );

            for ( int i = 0; i < listReturnNew.Count; i += 2 )
            {
                PointFloat p1 = listReturnNew[ i ];
                PointFloat p2 = listReturnNew[ i + 1 ];

                // NOTE: handle point case where there is no line connection 
                if ( p1 == p2 )
                    continue;

                // For the listed progressive, lite, sampled and digital series types the match is
                // vertical only: a piece whose X span contains the pointer's X gives the Y on the
                // piece at that X.
                if ( bSearchPoint )
                {
                    float iP1x = p1.X, iP1y = p1.Y;
                    float iP2x = p2.X, iP2y = p2.Y;

                    if ( iP2x < iP1x )
                    {
                        // Swap
                        Arction.RenderingEngine.Tools.Swap( ref iP1x, ref iP2x );
                        Arction.RenderingEngine.Tools.Swap( ref iP1y, ref iP2y );
                    }

                    float fX = ptCurrentMouseLocation.X;

                    if ( iP1x <= fX && fX <= iP2x )
                    {
                        float fWidth = iP2x - iP1x;
                        float fHeight = iP2y - iP1y;

                        int iCoordY;
                        // Pieces narrower than one pixel use the average Y; otherwise the same
                        // linear interpolation as FastCoordSolveY, with interpolation from the
                        // right end when the left Y exceeds the int range.
                        if ( -1 < fWidth && fWidth < 1 )
                        {
                            iCoordY = (int)( ( iP1y + iP2y ) / 2 );
                        }
                        else
                        {
                            iCoordY = (int)( iP1y + ( fX - iP1x ) / fWidth * fHeight );
                            if ( iP1y < Int32.MinValue || Int32.MaxValue < iP1y )
                            {
                                iCoordY = (int)( iP2y - ( iP2x - fX ) / fWidth * fHeight );
                            }
                        }

                        returnPoint.X = ptCurrentMouseLocation.X;
                        returnPoint.Y = iCoordY;

                        // The squared vertical gap is stored without comparing it to the previous
                        // distance, so the last piece spanning the pointer's X decides the result.
                        returnDistance = ptCurrentMouseLocation.Y - iCoordY;
                        returnDistance = returnDistance * returnDistance;

                        if ( Math.Abs( fMinCoordX - p2.X ) < Math.Abs( fMaxCoordX - p2.X ) )
                            returnSelectedPointIndex = iMinIndex;
                        else
                            returnSelectedPointIndex = iMaxIndex;
                    }
                }
                else
                {
                    PointFloat pOut;
                    float fDistance;
                    // Other series use the closest point on the piece from
                    // MathRoutines.GetIntersectionPoint, compared in the same units as
                    // returnDistance; NaN from it means the two end points are measured instead.
                    float f = MathRoutines.GetIntersectionPoint( p1, p2, ptCurrentMouseLocation, out pOut, out fDistance );
                    if ( float.IsNaN( f ) )
                    {
                        f = MathRoutines.GetFloatSquared( p1, ptCurrentMouseLocation );
                        if ( f <= returnDistance )
                        {
                            returnDistance = f;
                            returnPoint = p1;
                            if ( Math.Abs( fMinCoordX - p1.X ) < Math.Abs( fMaxCoordX - p1.X ) )
                            {
                                // The selected index is stored negated unless the piece's flag in
                                // listReturnSegmentEnd is set and the chosen side holds exactly
                                // one point.
                                returnSelectedPointIndex = ( listReturnSegmentEnd != null && listReturnSegmentEnd[ i ] && iMinPointCount == 1 ) ? iMinIndex : -iMinIndex;
                                returnSelectedPointCount = iMinPointCount;
                            }
                            else
                            {
                                returnSelectedPointIndex = ( listReturnSegmentEnd != null && listReturnSegmentEnd[ i ] && iMaxPointCount == 1 ) ? iMaxIndex : -iMaxIndex;
                                returnSelectedPointCount = iMaxPointCount;
                            }
                        }
                        f = MathRoutines.GetFloatSquared( p2, ptCurrentMouseLocation );
                        if ( f <= returnDistance )
                        {
                            returnDistance = f;
                            returnPoint = p2;
                            if ( Math.Abs( fMinCoordX - p2.X ) < Math.Abs( fMaxCoordX - p2.X ) )
                            {
                                returnSelectedPointIndex = ( listReturnSegmentEnd != null && listReturnSegmentEnd[ i ] && iMinPointCount == 1 ) ? iMinIndex : -iMinIndex;
                                returnSelectedPointCount = iMinPointCount;
                            }
                            else
                            {
                                returnSelectedPointIndex = ( listReturnSegmentEnd != null && listReturnSegmentEnd[ i ] && iMaxPointCount == 1 ) ? iMaxIndex : -iMaxIndex;
                                returnSelectedPointCount = iMaxPointCount;
                            }
                        }
                    }
                    else if ( f <= returnDistance )
                    {
                        // Comparisons use <=, so on equal distance a later piece replaces an
                        // earlier one.
                        returnDistance = f;
                        returnPoint = pOut;

                        if ( Math.Abs( fMinCoordX - p2.X ) < Math.Abs( fMaxCoordX - p2.X ) )
                            returnSelectedPointIndex = iMinIndex;
                        else
                            returnSelectedPointIndex = iMaxIndex;

                        // Calculate how much is point from begin or end of line
                        float fGBMouse = MathRoutines.GetFloat( p1, pOut );
                        // Example for the ratio below: 3 pixels from p1 and 9 from p2 give
                        // m_fMinMaxPercent = 3 / 12 = 0.25.
                        float fGNMouse = MathRoutines.GetFloat( p2, pOut );
                        float fLength = fGBMouse + fGNMouse;

                        // The ratio is value [ 0 o 1 ] when zero it is point begin and 1 when is point end
                        m_fMinMaxPercent = fGBMouse / fLength;
                    }
                }
            }
        }

        #endregion

        #region GetSegments (method)

        /// <summary>
        /// Cuts the pixel line p1 to p2 into the pieces lying inside invalidateRect and in the gaps
        /// between the ordered clip areas, returned as consecutive point pairs. Null means the line
        /// misses the rectangle; a zero-length line is returned as one pair. X areas are handled
        /// first, then each X piece is cut again by the Y areas.
        /// InternalPrepareClipAreasForNormalPointSearch must have filled m_clipAreasOrdered
        /// beforehand.
        /// </summary>
        internal List<PointFloat> GetSegments( PointFloat p1, PointFloat p2, RectangleRD invalidateRect, ClipRegionArgs cra, int iClipsForGivenPosition )
        {
            SegmentPointLimits spl;
            List<PointFloat> listReturnCoord = new List<PointFloat>();

            // Make sure that line has the correct point coordinates
            if ( p1 == p2 )
            {
                listReturnCoord.Add( p1 );
                listReturnCoord.Add( p2 );
                return listReturnCoord;
            }

            spl.p1 = p1;
            spl.p2 = p2;

            bool bCoordsTested = false;

            float segmentTop, segmentHeight;
            m_axisY.GetGraphSegmentTopAndHeight( out segmentTop, out segmentHeight );
            // With LimitYToStackSegment the clipping rectangle is narrowed vertically to the Y
            // axis segment.
            if ( m_bLimitYToStackSegment )
            {
                invalidateRect.Y = segmentTop;
                invalidateRect.Height = segmentHeight;
            }

            // First the line is clipped to the rectangle: zero crossings mean it lies wholly
            // outside and null is returned; one crossing replaces the outside end; two crossings
            // replace both ends. The clipped line stays in spl and is the source for every later
            // strip.
            spl.p1Contains = invalidateRect.Contains( p1 );
            spl.p2Contains = invalidateRect.Contains( p2 );

            if ( !( spl.p1Contains && spl.p2Contains ) )
            {
                // Find line segment crosspoints with invalidate rect sides
                var solutions = MathRoutines.CalculateCrosspoints( invalidateRect, spl.p1, spl.p2 );
                switch ( solutions.Count )
                {
                    case 0:
                        return null;
                    case 1:
                        if ( spl.p1Contains )
                        {
                            spl.p2 = solutions[ 0 ];
                            spl.p2Contains = true;
                            bCoordsTested = true;
                        }
                        else
                        {
                            spl.p1 = solutions[ 0 ];
                            spl.p1Contains = true;
                            bCoordsTested = true;
                        }
                        break;
                    case 2:
                        spl.p1Contains = true;
                        spl.p2Contains = true;
                        spl.p1 = solutions[ 0 ];
                        spl.p2 = solutions[ 1 ];
                        break;
                }
            }

            // On a reversed axis pixel positions run opposite to values, so the strip edges below
            // are taken from the opposite rectangle side.
            bool bXReversed = m_axisX.m_bReversed;
            bool bYReversed = m_axisY.m_bReversed;

            // Only the gaps between clip areas are kept: each X area contributes the strip from
            // the previous area's end, or the rectangle edge, to its own begin.
            bool bShapeOverClipArea = ( m_clipAreasOrdered != null ) && ( m_clipAreasOrdered.Length > 0 );
            if ( bShapeOverClipArea )
            {
                ClipArea[] aAreas = m_clipAreasOrdered;

                float fLeftCoord = invalidateRect.X;
                if ( bXReversed == true )
                    fLeftCoord = invalidateRect.Right;

                // dLastClipAreaEnd starts at the axis minimum, so areas ending at or below it are
                // ignored; afterwards it skips areas whose end is already covered by an earlier
                // one.
                double dLastClipAreaEnd = m_axisX.m_dMinimum;
                for ( int i = 0; i < aAreas.Length; i++ )
                {
                    ClipArea area = aAreas[ i ];

                    // Areas outside the clip region's X range, cra.m_dOldX to cra.m_dNewX, produce
                    // no strip.
                    if ( ( area.ClipDirection != ClipDirection.X ) ||
                        ( ( area.End <= cra.m_dOldX ) || ( cra.m_dNewX <= area.Begin ) ) ||
                        ( area.End <= dLastClipAreaEnd ) )
                        continue;

                    dLastClipAreaEnd = area.End;

                    // The next strip starts at this area's end pixel.
                    float fRightCoord = m_axisX.GetPositionCoord( dLastClipAreaEnd, false, cra );

                    RectangleRD rcArea = new RectangleRD();
                    rcArea.Y = invalidateRect.Y;
                    rcArea.Height = invalidateRect.Height;

                    float fBeginCoord = m_axisX.GetPositionCoord( area.Begin, false, cra );
                    if ( bXReversed == true )
                    {
                        rcArea.X = fBeginCoord;
                        rcArea.Width = fLeftCoord - fBeginCoord;

                        // Store for next iteration
                        fLeftCoord = fRightCoord;
                    }
                    else
                    {
                        rcArea.X = fLeftCoord;
                        rcArea.Width = fBeginCoord - fLeftCoord;

                        // Store for next iteration
                        fLeftCoord = fRightCoord;
                    }

                    // Strips narrower than one pixel are skipped. Example without reversal,
                    // rectangle X 0 to 400 and areas at pixels 100 to 150 and 250 to 300: strips 0
                    // to 100 and 150 to 250 are cut here, and the tail 300 to 400 below.
                    if ( !( rcArea.Width < 1 )
                         // Find line crosspoints with sides of area rect and set appropriate values to p1 and p2.
                         && InternalIntersects( rcArea, ref p1, ref p2, ref bCoordsTested, ref spl ) )
                    {
                        // Is overlapping area
                        listReturnCoord.Add( p1 );
                        listReturnCoord.Add( p2 );
                    }
                }

                // The tail strip toward the far edge is tried next. The loop over X areas decides
                // where it starts: an area containing the far edge sets bClipANOX, an area
                // starting beyond the far edge makes it start at fLeftCoord, and otherwise the
                // last X area's end pixel is used.
                if ( ( bXReversed == true ) ? ( fLeftCoord != invalidateRect.Left ) : ( fLeftCoord != invalidateRect.X ) )
                {
                    float fRightCoord_HOX = invalidateRect.Left;
                    float fHOX_Right = invalidateRect.Right;
                    if ( bXReversed == true )
                    {
                        fRightCoord_HOX = invalidateRect.Right;
                        fHOX_Right = invalidateRect.Left;
                    }

                    float fHOX_Begin = float.NaN;
                    bool bClipANOX = false;
                    for ( int i = 0; i < aAreas.Length; i++ )
                    {
                        ClipArea area = aAreas[ i ];
                        if ( area.ClipDirection != ClipDirection.X ) continue;

                        fRightCoord_HOX = m_axisX.GetPositionCoord( area.Begin, false, cra );
                        fHOX_Begin = m_axisX.GetPositionCoord( area.End, false, cra );

                        if ( bXReversed == true )
                        {
                            if ( ( fHOX_Begin <= fHOX_Right ) && ( fHOX_Right <= fRightCoord_HOX ) ) { bClipANOX = true; break; }
                            if ( fRightCoord_HOX < fHOX_Right ) { fHOX_Begin = fLeftCoord; break; }
                        }
                        else
                        {
                            if ( ( fRightCoord_HOX <= fHOX_Right ) && ( fHOX_Right <= fHOX_Begin ) ) { bClipANOX = true; break; }
                            if ( fHOX_Right < fRightCoord_HOX ) { fHOX_Begin = fLeftCoord; break; }
                        }
                    }
                    // When the far edge falls inside an area the computed strip has zero or
                    // negative width and the width check drops it, so nothing past that area is
                    // added.
                    if ( bClipANOX == true )
                    {
                        RectangleRD rcArea = new RectangleRD();
                        if ( bXReversed == true )
                        {
                            rcArea.X = invalidateRect.Left;
                            rcArea.Width = fHOX_Begin - invalidateRect.Left;
                        }
                        else
                        {
                            rcArea.X = fHOX_Begin;
                            rcArea.Width = invalidateRect.Right - fHOX_Begin;
                        }

                        rcArea.Y = invalidateRect.Y;
                        rcArea.Height = invalidateRect.Height;

                        if ( !( rcArea.Width < 1 )
                             // Find line crosspoints with sides of area rect and set appropriate values to p1 and p2.
                             && InternalIntersects( rcArea, ref p1, ref p2, ref bCoordsTested, ref spl ) )
                        {
                            // Is overlapping rect
                            listReturnCoord.Add( p1 );
                            listReturnCoord.Add( p2 );
                        }
                    }
                    else
                    {
                        if ( !float.IsNaN( fHOX_Begin ) )
                        {
                            RectangleRD rcArea = new RectangleRD();
                            if ( bXReversed == true )
                            {
                                rcArea.X = invalidateRect.Left;
                                rcArea.Width = fHOX_Begin - invalidateRect.Left;
                            }
                            else
                            {
                                rcArea.X = fHOX_Begin;
                                rcArea.Width = invalidateRect.Right - fHOX_Begin;
                            }

                            rcArea.Y = invalidateRect.Y;
                            rcArea.Height = invalidateRect.Height;

                            if ( !( rcArea.Width < 1 )
                                 // Find line crosspoints with sides of area rect and set appropriate values to p1 and p2.
                                 && InternalIntersects( rcArea, ref p1, ref p2, ref bCoordsTested, ref spl ) )
                            {
                                // Is overlapping rect
                                listReturnCoord.Add( p1 );
                                listReturnCoord.Add( p2 );
                            }
                        }
                    }
                }

                // Pieces for the Y pass: the X strips, or, when no X strip was produced, the
                // clipped line itself if spl still marks both ends as contained.
                List<PointFloat> listSegsReturned = new List<PointFloat>();
                if ( 0 < listReturnCoord.Count )
                {
                    listSegsReturned.AddRange( listReturnCoord );
                }
                else if ( ( listReturnCoord.Count < 1 ) && ( spl.p1Contains && spl.p2Contains ) )
                {
                    listSegsReturned.Add( spl.p1 );
                    listSegsReturned.Add( spl.p2 );
                }

                List<PointFloat> listSegmentsReturned = new List<PointFloat>();
                // Y strips work like the X ones but in pixel rows: each Y area contributes the
                // band from the previous area's end pixel, starting at the bottom edge or the top
                // when Y is reversed, to its begin pixel, spanning the graph's full width from
                // cra.m_rectOnlyGraph.
                float fBottomCoord = invalidateRect.Bottom;
                float fBottomCoord_VOY = bYReversed == true ? invalidateRect.Top : invalidateRect.Bottom;
                bool bClipVOYTested = false;

                for ( int iFor = 0; iFor < listSegsReturned.Count; iFor += 2 )
                {
                    p1 = listSegsReturned[ iFor ];
                    p2 = listSegsReturned[ iFor + 1 ];

                    spl.p1 = p1;
                    spl.p2 = p2;

                    double dLastClipAreaEndY = m_axisY.m_dMinimum;
                    fBottomCoord_VOY = bYReversed == true ? invalidateRect.Top : invalidateRect.Bottom;
                    for ( int i = 0; i < aAreas.Length; i++ )
                    {
                        ClipArea area = aAreas[ i ];
                        if ( area.ClipDirection != ClipDirection.Y ) continue;

                        bClipVOYTested = true;

                        // Only with LimitYToStackSegment are areas outside the axis range or
                        // already covered skipped; otherwise every Y area produces a band.
                        if ( m_bLimitYToStackSegment && ( ( area.End <= m_axisY.m_dMinimum ) || ( m_axisY.m_dMaximum <= area.Begin ) || ( area.End <= dLastClipAreaEndY ) ) )
                            continue;

                        dLastClipAreaEndY = area.End;
                        float fEndCoord_Y = m_axisY.GetPositionRawInt32( dLastClipAreaEndY );

                        RectangleRD rcArea = new RectangleRD();
                        rcArea.X = cra.m_rectOnlyGraph.Left;
                        rcArea.Width = cra.m_rectOnlyGraph.Width;

                        float fBeginCoord_Y = m_axisY.GetPositionRawInt32( area.Begin );
                        if ( bYReversed == true )
                        {
                            rcArea.Height = fBeginCoord_Y - fBottomCoord_VOY;
                            rcArea.Y = fBottomCoord_VOY;
                        }
                        else
                        {
                            rcArea.Height = fBottomCoord_VOY - fBeginCoord_Y;
                            rcArea.Y = fBeginCoord_Y;
                        }

                        // Store for next iteration
                        fBottomCoord_VOY = fEndCoord_Y;

                        if ( !( rcArea.Height < 1 )
                             // Find line crosspoints with sides of area rect and set appropriate values to p1 and p2.
                             && InternalIntersects( rcArea, ref p1, ref p2, ref bCoordsTested, ref spl ) )
                        {
                            listSegmentsReturned.Add( p1 );
                            listSegmentsReturned.Add( p2 );
                        }
                    }

                    // After the last Y area, a final band toward the far edge is tried, located by
                    // the same kind of search as the X tail.
                    if ( bClipVOYTested && ( ( bYReversed == true ) ? ( fBottomCoord_VOY != invalidateRect.Y ) : ( fBottomCoord_VOY != fBottomCoord ) ) )
                    {
                        float fRightCoord_VOY = invalidateRect.Y;
                        float fVOY_Begin = float.NaN;
                        float fEdgeCoord_VOY = fRightCoord_VOY;
                        if ( bYReversed == true )
                        {
                            fRightCoord_VOY = invalidateRect.Bottom;
                            fEdgeCoord_VOY = fRightCoord_VOY;
                        }

                        bool bClipVOY = false;
                        for ( int i = 0; i < aAreas.Length; i++ )
                        {
                            ClipArea area = aAreas[ i ];
                            if ( area.ClipDirection != ClipDirection.Y ) continue;

                            fRightCoord_VOY = m_axisY.GetPositionRawInt32( area.Begin );
                            fVOY_Begin = m_axisY.GetPositionRawInt32( area.End );

                            if ( ( fVOY_Begin <= fEdgeCoord_VOY ) && ( fEdgeCoord_VOY <= fRightCoord_VOY ) ) { bClipVOY = true; break; }
                            if ( ( bYReversed == true ) ? ( fBottomCoord <= fVOY_Begin ) : ( fRightCoord_VOY <= invalidateRect.Y ) ) { fVOY_Begin = fBottomCoord_VOY; break; }
                        }

                        if ( bClipVOY == true )
                        {
                            RectangleRD rcArea = new RectangleRD();
                            rcArea.X = cra.m_rectOnlyGraph.Left;
                            rcArea.Width = cra.m_rectOnlyGraph.Width;

                            if ( bYReversed == true )
                            {
                                rcArea.Y = fBottomCoord_VOY;
                                rcArea.Height = fRightCoord_VOY - fBottomCoord_VOY;
                            }
                            else
                            {
                                rcArea.Y = fRightCoord_VOY;
                                rcArea.Height = fBottomCoord_VOY - fRightCoord_VOY;
                            }

                            if ( rcArea.Height < 1 ||
                                 // Find line crosspoints with sides of area rect and set appropriate values to p1 and p2.
                                 !InternalIntersects( rcArea, ref p1, ref p2, ref bCoordsTested, ref spl ) )
                            {
                                break;
                            }

                            // Is overlapping rect
                            listSegmentsReturned.Add( p1 );
                            listSegmentsReturned.Add( p2 );
                        }
                        else if ( !float.IsNaN( fVOY_Begin ) )
                        {
                            RectangleRD rcArea = new RectangleRD();
                            rcArea.X = cra.m_rectOnlyGraph.Left;
                            rcArea.Width = cra.m_rectOnlyGraph.Width;

                            if ( bYReversed == true )
                            {
                                rcArea.Y = fVOY_Begin;
                                rcArea.Height = fBottomCoord - fVOY_Begin;
                            }
                            else
                            {
                                rcArea.Y = invalidateRect.Y;
                                rcArea.Height = fVOY_Begin - invalidateRect.Y;
                            }

                            if ( rcArea.Height < 1 ||
                                 // Find line crosspoints with sides of area rect and set appropriate values to p1 and p2.
                                 !InternalIntersects( rcArea, ref p1, ref p2, ref bCoordsTested, ref spl ) )
                            {
                                break;
                            }

                            // Is overlapping rect
                            listSegmentsReturned.Add( p1 );
                            listSegmentsReturned.Add( p2 );
                        }
                    }
                }

                // Once any Y area exists, the Y results replace the X pieces entirely, even when
                // the Y pass produced nothing.
                if ( bClipVOYTested == true )
                {
                    listReturnCoord.Clear();
                    if ( 0 < listSegmentsReturned.Count )
                    {
                        listReturnCoord.AddRange( listSegmentsReturned );
                    }
                }
            }

            if ( ( spl.p1Contains && spl.p2Contains ) && ( listReturnCoord.Count < 1 ) )
            {
                listReturnCoord.Add( spl.p1 );
                listReturnCoord.Add( spl.p2 );
            }

            return listReturnCoord;
        }

        /// <summary>
        /// Get list of flags telling which coordinates are segment ends.
        /// </summary>
        /// <param name="listReturnCoord">Coordinates to check.</param>
        /// <param name="pointList">Segment end points in pairs.</param>
        /// <returns>Flag for each coordinate, or <code>null</code> when there are no coordinates.</returns>
        internal List<bool> GetSegmentEnd( List<PointFloat> listReturnCoord, PointFloat[] pointList )
        {
            // Marks each coordinate that equals an original end point from pointList, read as
            // pairs, as opposed to a crossing created by clipping. Equality is exact, so a
            // crossing that lands exactly on an end point also counts as an end.
            if ( ( listReturnCoord == null ) || ( listReturnCoord.Count < 1 ) )
                return null;

            List<bool> listFollow = new List<bool>( listReturnCoord.Count );

            if ( 0 < listReturnCoord.Count )
            {
                for ( int q = 0; q < listReturnCoord.Count; q++ )
                {
                    bool bIsEnd = false;

                    for ( int w = 0; w < pointList.Length; w += 2 )
                    {
                        PointFloat pp1 = pointList[ w ];
                        PointFloat pp2 = pointList[ w + 1 ];

                        if ( listReturnCoord[ q ] == pp1 || listReturnCoord[ q ] == pp2 )
                        {
                            bIsEnd = true;
                            break;
                        }
                    }

                    listFollow.Add( bIsEnd );
                }
            }

            return listFollow;
        }

        /// <summary>
        /// Always solve the mouse point which is closest for the selected point line.
        /// </summary>
        /// <param name="ptCurrentMouseLocation">Mouse location.</param>
        /// <param name="fPointlineDistanceToMousePoint">Distance of the nearest point found so far.</param>
        /// <param name="returnPoint">Nearest point in coordinates.</param>
        /// <param name="returnPointDouble">Nearest point in axis values.</param>
        /// <param name="dX1">X value of the first point.</param>
        /// <param name="dY1">Y value of the first point.</param>
        /// <param name="dX2">X value of the second point.</param>
        /// <param name="dY2">Y value of the second point.</param>
        /// <param name="cra">Clip region.</param>
        /// <param name="bLimitYToStackSegment">Limit Y to the stack segment of the Y axis.</param>
        /// <param name="bCoordinateChecked">Is the point closer to the first point of the line.</param>
        /// <param name="bPointOnSegment">Search the point by X coordinate on the segment.</param>
        /// <returns>X coordinate of the nearest point or NaN.</returns>
        internal float ClosestMousePointOfPointlineSolveCoord( PointFloat ptCurrentMouseLocation, ref float fPointlineDistanceToMousePoint, ref PointFloat returnPoint, ref PointDouble2D returnPointDouble, double dX1, double dY1, double dX2, double dY2, ClipRegionArgs cra, bool bLimitYToStackSegment, out bool bCoordinateChecked, bool bPointOnSegment = true )
        {
            // Finds the point on the line from (dX1, dY1) to (dX2, dY2) nearest the pointer and
            // lowers fPointlineDistanceToMousePoint, a squared pixel distance, only when closer.
            // With bPointOnSegment the match is vertical at the pointer's X; otherwise it is the
            // closest point on each visible piece. Returns the match's X pixel, or NaN when the
            // line is outside the clip region's X range, cannot be converted, or has no visible
            // piece.
            bCoordinateChecked = true;

            // Both values on the same side outside cra.m_dOldX to cra.m_dNewX mean the whole line
            // is off the visible range.
            if ( ( dX1 < cra.m_dOldX ) && ( dX2 < cra.m_dOldX ) ||
                 ( cra.m_dNewX < dX1 ) && ( cra.m_dNewX < dX2 ) )
            {
                return float.NaN;
            }

            float fX = m_axisX.GetPositionCoord( dX1, false, cra );
            if ( float.IsNaN( fX ) )
            {
                return float.NaN;
            }

            PointFloat P1;
            P1.X = (int)fX;

            fX = m_axisX.GetPositionCoord( dX2, false, cra );
            if ( float.IsNaN( fX ) )
            {
                return float.NaN;
            }

            // X pixels are truncated and Y pixels rounded to the nearest whole pixel: 12.5 becomes
            // 13 and 12.4 becomes 12.
            P1.Y = (float)Math.Floor( m_axisY.GetPositionRawInt32( dY1 ) + 0.5 );

            PointFloat P2;
            P2.X = (int)fX;
            P2.Y = (float)Math.Floor( m_axisY.GetPositionRawInt32( dY2 ) + 0.5 );

            // The graph rectangle, narrowed to the Y axis segment when bLimitYToStackSegment is
            // set, bounds the search.
            RectangleRD rectInvalidate = cra.m_rectOnlyGraph;
            if ( bLimitYToStackSegment )
            {
                float segmentTop, segmentHeight;
                m_axisY.GetGraphSegmentTopAndHeight( out segmentTop, out segmentHeight );
                rectInvalidate.Y = segmentTop;
                rectInvalidate.Height = segmentHeight;
            }

            int iClipsForGivenPosition = m_axisX.GetClipCountForGivenPosition( ptCurrentMouseLocation.X );

            // GetSegments returns the visible pieces between clip areas; a null or empty answer
            // leaves nothing to match.
            List<PointFloat> listReturnNew = GetSegments( P1, P2, rectInvalidate, cra, iClipsForGivenPosition );
            if ( listReturnNew == null || listReturnNew.Count < 1 )
            {
                return float.NaN;
            }

            float fResultX = float.NaN;
            float fMouseX = ptCurrentMouseLocation.X;
            // The starting distance is kept to tell at the end whether any piece improved the
            // match.
            float fStartDistance = fPointlineDistanceToMousePoint;

            for ( int o = 0; o < listReturnNew.Count; o += 2 )
            {
                P1 = listReturnNew[ o ];
                P2 = listReturnNew[ o + 1 ];

                // Closest-point mode: an end point replaces the match only when strictly closer,
                // the projected point also on equal distance.
                if ( !bPointOnSegment )
                {
                    float fPreviousDistance = fPointlineDistanceToMousePoint;
                    PointFloat oOutPoint;
                    float fDistance;
                    float f = MathRoutines.GetIntersectionPoint( P1, P2, ptCurrentMouseLocation, out oOutPoint, out fDistance );
                    if ( float.IsNaN( f ) )
                    {
                        f = MathRoutines.GetFloatSquared( ptCurrentMouseLocation, P1 );
                        if ( f < fPointlineDistanceToMousePoint )
                        {
                            returnPoint = P1;
                            fResultX = P1.X;
                            fPointlineDistanceToMousePoint = f;
                        }
                        f = MathRoutines.GetFloatSquared( ptCurrentMouseLocation, P2 );
                        if ( f < fPointlineDistanceToMousePoint )
                        {
                            returnPoint = P2;
                            fResultX = P2.X;
                            fPointlineDistanceToMousePoint = f;
                        }
                    }
                    else if ( f <= fPointlineDistanceToMousePoint )
                    {
                        fPointlineDistanceToMousePoint = f;
                        returnPoint = oOutPoint;
                        fResultX = oOutPoint.X;
                    }

                    if ( fPointlineDistanceToMousePoint <= fPreviousDistance )
                    {
                        double dX;
                        m_axisX.GetPositionValue( (int)returnPoint.X, out dX, false );
                        double dY;
                        m_axisY.CoordToValue( returnPoint.Y, out dY );
                        returnPointDouble.X = dX;
                        returnPointDouble.Y = dY;
                    }
                }
                else
                {
                    PointFloat oLeftPoint = P1;
                    PointFloat oRightPoint = P2;
                    if ( P2.X < P1.X )
                    {
                        oLeftPoint = P2;
                        oRightPoint = P1;
                    }

                    // A piece narrower than a pixel, with the pointer within half a pixel of it,
                    // is treated as vertical: the end point with the smaller squared vertical gap
                    // is taken if it beats the best distance, and the loop stops there either way.
                    if ( oRightPoint.X - oLeftPoint.X < 1 && oLeftPoint.X - 0.5f <= fMouseX && fMouseX <= oRightPoint.X + 0.5f )
                    {
                        float a2 = Math.Abs( oLeftPoint.Y - ptCurrentMouseLocation.Y );
                        a2 *= a2;

                        float b2 = Math.Abs( oRightPoint.Y - ptCurrentMouseLocation.Y );
                        b2 *= b2;

                        if ( b2 < a2 )
                        {
                            if ( !( b2 < fPointlineDistanceToMousePoint ) )
                                break;

                            // Point found
                            fPointlineDistanceToMousePoint = b2;
                            returnPoint = oRightPoint;
                            fResultX = oRightPoint.X;
                            break;
                        }

                        if ( !( a2 < fPointlineDistanceToMousePoint ) )
                            break;

                        // Point found
                        fPointlineDistanceToMousePoint = a2;
                        returnPoint = oLeftPoint;
                        fResultX = oLeftPoint.X;
                        break;
                    }

                    // Pointer X inside the piece: Y is interpolated at that X. Example, left
                    // (100,200), right (110,250), pointer (104,230): Y is 220 and the squared
                    // distance 100.
                    if ( oLeftPoint.X <= fMouseX && fMouseX <= oRightPoint.X )
                    {
                        float A, B, C, X1, Y1, Y2;
                        // The outputs land in order width, height, left x, right x, left y, right
                        // y, so A is the width, B the height and C the left x.
                        PointToCoords( oLeftPoint, oRightPoint, out A, out B, out C, out X1, out Y1, out Y2 );

                        int iCoordY;
                        if ( -1 < A && A < 1 )
                        {
                            iCoordY = (int)( Y2 + ( X1 - fMouseX ) / A * B );
                        }
                        else
                        {
                            iCoordY = (int)( Y1 + ( fMouseX - C ) / A * B );
                        }

                        float fDist = ptCurrentMouseLocation.Y - iCoordY;
                        fDist *= fDist;

                        // On a tie the later piece wins. A line with equal X values stores dX1
                        // directly, and one with equal Y values takes the piece's first point Y
                        // instead of the interpolated one.
                        if ( fDist <= fPointlineDistanceToMousePoint )
                        {
                            fPointlineDistanceToMousePoint = fDist;
                            if ( dX1 == dX2 )
                            {
                                returnPointDouble.X = dX1;
                                returnPoint.X = fMouseX;
                            }
                            else
                            {
                                returnPoint.X = fMouseX;
                            }

                            if ( dY1 == dY2 )
                            {
                                returnPointDouble.Y = dY1;
                                returnPoint.Y = P1.Y;
                            }
                            else
                            {
                                returnPoint.Y = iCoordY;
                            }

                            // Calculate how much is point from begin or end of line
                            float fGBMouse = MathRoutines.GetFloat( P1, returnPoint );
                            float fGNMouse = MathRoutines.GetFloat( P2, returnPoint );
                            float fLength = fGBMouse + fGNMouse;

                            // m_fMinMaxPercent is the distance from the piece's first point over
                            // the sum of both distances, and bCoordinateChecked tells whether the
                            // match is nearer that first point.
                            m_fMinMaxPercent = fGBMouse / fLength;
                            bCoordinateChecked = fGBMouse < fGNMouse;
                        }

                        // fResultX becomes the pointer's X whenever the pointer lies over the
                        // piece, even if the distance did not improve.
                        fResultX = fMouseX;
                    }
                }
            }

            // When the best distance improved, the axis values of the match are recomputed from
            // its pixel position through both axes.
            if ( fPointlineDistanceToMousePoint < fStartDistance )
            {
                double dX;
                m_axisX.GetPositionValue( (int)returnPoint.X, out dX, false );
                returnPointDouble.X = dX;
                double dY;
                m_axisY.CoordToValue( returnPoint.Y, out dY );
                returnPointDouble.Y = dY;
            }

            return fResultX;
        } // end of method

        #endregion

        #region InternalIntersects

        /// <summary>
        /// Clips the source line kept in spl to rect and returns the result through the two ref
        /// points, updating spl's containment flags for this rect. Because it always starts from
        /// spl.p1 and spl.p2, each strip clips the same line independently. False means the line
        /// misses rect or touches it only in a single point.
        /// </summary>
        private static bool InternalIntersects( RectangleRD rect, ref PointFloat returnPoint1, ref PointFloat returnPoint2, ref bool bCoordsTested, ref SeriesBaseXY.SegmentPointLimits spl )
        {
            returnPoint1 = spl.p1;
            returnPoint2 = spl.p2;
            spl.p1Contains = rect.Contains( returnPoint1 );
            spl.p2Contains = rect.Contains( returnPoint2 );

            // If the line is totally inside the rectangle, accept it...
            if ( !( spl.p1Contains && spl.p2Contains ) )
            {
                // Otherwise find the line segment crosspoints with the sides of the rectangle.
                // If no crosspoints then line is totally outside the rectangle, So not needed to draw.
                var solutions = MathRoutines.CalculateCrosspoints( rect, returnPoint1, returnPoint2 );
                switch ( solutions.Count )
                {
                    case 0:
                        return false;
                    case 1:
                        if ( spl.p1Contains )
                        {
                            returnPoint2 = solutions[ 0 ];
                        }
                        else
                        {
                            returnPoint1 = solutions[ 0 ];
                        }

                        // A single crossing that coincides with the inside end leaves a
                        // zero-length piece, which is rejected.
                        if ( returnPoint1 == returnPoint2 )
                        {
                            bCoordsTested = true;
                            return false;
                        }
                        break;
                    case 2:
                        returnPoint1 = solutions[ 0 ];
                        returnPoint2 = solutions[ 1 ];
                        break;
                }

                bCoordsTested = true;
            }

            return true;
        }

        #endregion

        #region Structures

        /// <summary>
        /// The working line for GetSegments: its end points and whether each lies inside the
        /// rectangle tested last.
        /// </summary>
        struct SegmentPointLimits
        {
            public PointFloat p1;
            public PointFloat p2;
            public bool p1Contains;
            public bool p2Contains;
        }

        #endregion
    } // end of class
} // end of namespace
