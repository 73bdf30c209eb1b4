/*
 * Provides the shared base of chart views: margin storage with conversion between DIPs and pixels,
 * the MarginsChanged event, and the routing of mouse events to interactive objects such as scroll
 * bars, annotations, axes and legend boxes. The chart calls
 * HandleDeviceInteractivityMouseEventFromDynamicImplementor. It keeps or clears the current
 * interacted object (m_ioCur.Mib), dispatches to virtual handlers that derived views override,
 * then moves the previous and current objects between idle and active states, sets the cursor and
 * decides whether to repaint. Margins set through Margins are scaled to pixels and propagated
 * through HandleMarginsChanged and CalcMarginEffects. FireMarginsChanged raises the event only
 * when a margin differs from the last reported one.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing.Design;
using System.Xml.Serialization;
using System.Windows.Forms;
using System.Security.Permissions;
using System.Drawing.Drawing2D;
using System.Runtime.Serialization;
using Arction.WinForms.Charting.Axes;
using Arction.WinForms.Charting.Annotations;
using Arction.WinForms.Charting.SeriesXY;
using Arction.WinForms.Charting.Drawing;
using Arction.WinForms.Charting.Fills;
using Arction.WinForms.Charting.Views.ViewPolar;
using Arction.WinForms.Charting.Views.ViewRound;
using Arction.WinForms.Charting.Views;
using Arction.RenderingDefinitions;
using Arction.WinForms.Charting.Drawing.UserInteractivity;
using Arction.WinForms.Charting.Maps;
using Arction.WinForms.Charting.TypeConverters;
using System.ComponentModel.Design;
using Arction.WinForms.Charting.SeriesRound;
using System.Threading;

namespace Arction.WinForms.Charting.Views
{
	/// <summary>
	/// View base class.
	/// </summary>
    [Serializable()]
	[TypeConverter(typeof(GeneralTypeConverter))]
    [Description("View base class.")]
    public abstract class ViewBase : ChartNode, IDDContainer
    {    
        #region Private fields
        /// <summary>
        /// Handler chain behind MarginsChanged. It is not serialized, so subscriptions do not
        /// survive serialization. The event accessors update it without a lock.
        /// </summary>
        [NonSerialized]
        private MarginsChangedEventHandler m_handlerMarginsChanged;
        /// <summary>
        /// Shared by all views. Each constructor takes the next value as m_iViewID, so IDs run 0,
        /// 1, 2 and so on in creation order within the process.
        /// </summary>
        private static int m_iViewItemsCount = 0;
        #endregion

        #region Public fields
		/// <summary>
		/// The delegate to use for handlers that receive the Margins changed event.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The event arguments.</param>
        [Description("The delegate to use for handlers that receive the Margins changed event.")]
		public delegate void MarginsChangedEventHandler(Object sender, MarginsChangedEventArgs e);

        /// <summary>
        /// Margins changed.
        /// </summary>
        [Category("Chart")]
        [Description("Margins changed.")]
        public event MarginsChangedEventHandler MarginsChanged
        {
            // Lock-free add: read the current delegate, build the combined delegate, and store it
            // only if the field still holds the snapshot. If another thread swapped the field in
            // between, CompareExchange returns a different value and the loop retries with the
            // fresh delegate, so no concurrent subscription is lost.
            add
            {
                MarginsChangedEventHandler handlerSnapshot;

                MarginsChangedEventHandler oldHandler;
                do
                {
                    handlerSnapshot = m_handlerMarginsChanged;
                    MarginsChangedEventHandler newHandler =
                        (MarginsChangedEventHandler)Delegate.Combine(handlerSnapshot, value);

                    oldHandler = System.Threading.Interlocked.CompareExchange<MarginsChangedEventHandler>(
                        ref m_handlerMarginsChanged, newHandler, handlerSnapshot);
                }
                while (oldHandler != handlerSnapshot);
            }
            // Same retry loop using Delegate.Remove. Removing a handler that is not subscribed
            // leaves the chain unchanged.
            remove
            {
                MarginsChangedEventHandler handlerSnapshot;

                MarginsChangedEventHandler oldHandler;
                do
                {
                    handlerSnapshot = m_handlerMarginsChanged;
                    MarginsChangedEventHandler newHandler =
                        (MarginsChangedEventHandler)Delegate.Remove(handlerSnapshot, value);

                    oldHandler = System.Threading.Interlocked.CompareExchange<MarginsChangedEventHandler>(
                        ref m_handlerMarginsChanged, newHandler, handlerSnapshot);
                }
                while (oldHandler != handlerSnapshot);
            }
        }

        /// <summary>
        /// Acts only when one of the four pixel margins differs from the value last reported. It
        /// raises the event if a handler exists, records the current margins as the old ones, and
        /// notifies the scroll bars even when no handler is attached. Example: left changing from
        /// 80 to 100 reports Old 80 and New 100; a second call with no change does nothing.
        /// </summary>
        internal void FireMarginsChanged()
        {
            if (m_iOldMarginLeft != m_iMarginLeft ||
                m_iOldMarginTop != m_iMarginTop ||
                m_iOldMarginRight != m_iMarginRight ||
                m_iOldMarginBottom != m_iMarginBottom)
            {
                //
                // Fire MarginsChanged event
                //
                if(m_handlerMarginsChanged != null)
                {
                    MarginsChangedEventArgs eventArguments = new MarginsChangedEventArgs();
                    eventArguments.NewMarginLeft = m_iMarginLeft;
                    eventArguments.OldMarginLeft = m_iOldMarginLeft;
                    eventArguments.NewMarginTop = m_iMarginTop;
                    eventArguments.OldMarginTop = m_iOldMarginTop;
                    eventArguments.NewMarginBottom = m_iMarginBottom;
                    eventArguments.OldMarginBottom = m_iOldMarginBottom;
                    eventArguments.NewMarginRight = m_iMarginRight;
                    eventArguments.OldMarginRight = m_iOldMarginRight;

                    // Handlers run synchronously on the calling thread.
                    m_handlerMarginsChanged(this, eventArguments);
                }                

                // Updated after the event, so handlers see both old and new values.
                m_iOldMarginLeft = m_iMarginLeft;
                m_iOldMarginTop = m_iMarginTop;
                m_iOldMarginRight = m_iMarginRight;
                m_iOldMarginBottom = m_iMarginBottom;

                NotifyScrollBarsMarginsChanged();
            }
        }

        /// <summary>
        /// Tells every horizontal and then every vertical scroll bar of the owner chart that the
        /// margins changed. It needs OwnerChart to be non-null.
        /// </summary>
        internal void NotifyScrollBarsMarginsChanged()
        {
            // Notify scroll bars
            foreach (HorizontalScrollBar item in OwnerChart.HorizontalScrollBars)
            {
                item.NotifyMarginsChanged();
            }
            foreach (VerticalScrollBar item in OwnerChart.VerticalScrollBars)
            {
                item.NotifyMarginsChanged();
            }
        }

        /// <summary>
        /// Entry point for callers outside the view. It only recomputes the margin rectangle and
        /// its center, without freeing draw data or rebuilding m_margins.
        /// </summary>
        internal void HandleMarginsChangedExternal()
        {
            CalcMarginEffects();
        }

        /// <summary>
		/// Handle margins changed internal.
        /// </summary>
        protected virtual void HandleMarginsChanged()
        {
            // Frees draw data first so nothing drawn with the old margins is reused, then lets the
            // derived view react. With auto-sizing off, m_margins is rebuilt from the edges of
            // m_rdmarginRectangleDip before the margin rectangle and center are recomputed.
            FreeDrawData(false);
            OnMarginsUpdated();

            if (!m_bAutoSizeMargins)
            {
                m_margins = new Padding((int)m_rdmarginRectangleDip.Left, (int)m_rdmarginRectangleDip.Top, (int)m_rdmarginRectangleDip.Right, (int)m_rdmarginRectangleDip.Bottom);
            }
            
            CalcMarginEffects();
        }

        /// <summary>
        /// Margins between control's edges and for example graph area borders in DIPs.
        /// If using <see cref="ViewXY.AxisLayout.AutoAdjustMargins"/> must be disabled this to apply.
        /// </summary>
        [Category("Chart")]
        [Description("Margins between control's edges and for example graph area borders in DIPs. If using ViewXY AxisLayout.AutoAdjustMargins must be disabled this to apply.")]
        public Padding Margins
        {
            // Converts the stored pixel margins to DIPs with the current global DPI factors,
            // truncating. Example: 120 px at a 1.5 factor reads as 80.
            get
            {
                float fDpiXFactor = DpiHelper.DpiXFactor;
                float fDpiYFactor = DpiHelper.DpiYFactor;
                return (new Padding((int)(m_iMarginLeft / fDpiXFactor), (int)(m_iMarginTop / fDpiYFactor), (int)(m_iMarginRight / fDpiXFactor), (int)(m_iMarginBottom / fDpiYFactor)));
            }
            set
            {
                // Scales DIPs to pixels with truncation and clamps negatives to 0. Example at a
                // 1.25 factor: Padding(80, 30, 30, 60) becomes left 100, top 37, right 37, bottom
                // 75.
                float fDpiXFactor = DpiHelper.DpiXFactor;
                float fDpiYFactor = DpiHelper.DpiYFactor;
                m_iMarginLeft = (int)(value.Left * fDpiXFactor);
                m_iMarginRight = (int)(value.Right * fDpiXFactor);
                m_iMarginTop = (int)(value.Top * fDpiYFactor);
                m_iMarginBottom = (int)(value.Bottom * fDpiYFactor);
                m_iMarginLeft = (m_iMarginLeft < 0) ? (0) : (m_iMarginLeft);
                m_iMarginRight = (m_iMarginRight < 0) ? (0) : (m_iMarginRight);
                m_iMarginTop = (m_iMarginTop < 0) ? (0) : (m_iMarginTop);
                m_iMarginBottom = (m_iMarginBottom < 0) ? (0) : (m_iMarginBottom);
                // HandleMarginsChanged and SetCustomMargins read the edges of this rectangle back
                // into the margins.
                m_rdmarginRectangleDip = new RectangleRD(m_iMarginLeft, m_iMarginTop, m_iMarginRight - m_iMarginLeft, m_iMarginBottom - m_iMarginTop);

                m_margins = new Padding(m_iMarginLeft, m_iMarginTop, m_iMarginRight, m_iMarginBottom);

                // Only on a ready chart: licence text is relocated, and MinimumSize becomes the
                // sum of the opposite margins. Example: the default 80/30/30/60 gives 110×90.
                if (OwnerChart.IsChartReady(false))
                {
                    OwnerChart.LocateLicenceText();
                    OwnerChart.MinimumSize = new Size(this.m_iMarginLeft + this.m_iMarginRight, this.m_iMarginTop + this.m_iMarginBottom);
                }
                
                // Derived state is updated before the chart is told the view changed.
                HandleMarginsChanged();

                NotifyViewHasChanged(this, this, 512u, "");
            }
        }

        /// <summary>
        /// Default margins as left 80, top 30, right 30, bottom 60 (Padding takes left, top, right,
        /// bottom). The current and old fields start equal, so FireMarginsChanged stays silent
        /// until something changes.
        /// </summary>
        protected static Padding cMargins = new Padding(80, 30, 30, 60);

        internal Padding m_margins = cMargins;
        internal int m_iMarginLeft = cMargins.Left;
        internal int m_iMarginRight = cMargins.Right;
        internal int m_iMarginTop = cMargins.Top;
        internal int m_iMarginBottom = cMargins.Bottom;
        internal int m_iOldMarginLeft = cMargins.Left;
        internal int m_iOldMarginRight = cMargins.Right;
        internal int m_iOldMarginTop = cMargins.Top;
        internal int m_iOldMarginBottom = cMargins.Bottom;
        /// <summary>
        /// Drawing window size set by HandleViewResizeAndSetDrawingWindowSize, or (-1, -1) when
        /// there is no owner. It is not serialized and is reset in OnDeserialized.
        /// </summary>
        [NonSerialized]
        private PointFloat m_pfDrawingWindowSize = new PointFloat(0, 0);
        /// <summary>
        /// Stays -1 only until a constructor assigns the next shared counter value.
        /// </summary>
        internal int m_iViewID = -1;
        internal string m_DebugString = "";

        #endregion
        #region Private Fields
        /// <summary>
        /// Rectangle inside the margins, computed by CalcMarginEffects from m_margins and the
        /// drawing window size.
        /// </summary>
        [NonSerialized]
        internal RectangleRD m_rdmarginRectangle;
        [NonSerialized]
        internal RectangleRD m_rdmarginRectangleWithAxisLayout;
        /// <summary>
        /// Center of m_rdmarginRectangle, recomputed with it.
        /// </summary>
        [NonSerialized]
        protected PointFloat m_pfMarginCenter;
        /// <summary>
        /// Margin rectangle built by the Margins setter; its edges are read back as margins.
        /// </summary>
        [NonSerialized]
        internal RectangleRD m_rdmarginRectangleDip;
        /// <summary>
        /// Invalidation flags. MarkDrawDataFreeingRequired ORs AllDrawingDataFreeingRequired into
        /// them.
        /// </summary>
        [NonSerialized]
        internal ViewDrawingFlags m_drawDataInvalidateFlags;
        [NonSerialized]
        internal CanvasDrawingFlags m_canvasDataInvalidateFlags;
        /// <summary>
        /// When false, HandleMarginsChanged rebuilds m_margins from m_rdmarginRectangleDip.
        /// </summary>
        internal bool m_bAutoSizeMargins;
        /// <summary>
        /// Border drawn by AddMarginBorder and disposed with the view.
        /// </summary>
        internal ThinBorder m_tbMarginBorder;

        /// <summary>
        /// Holds the object currently interacting with the mouse in its Mib member. It is recreated
        /// by RebuildInternalCollections and OnDeserialized.
        /// </summary>
        [NonSerialized]
        internal UserInteractiveObjectInt m_ioCur = new UserInteractiveObjectInt();
        [NonSerialized]
        internal List<BatchTextDrawItem> m_listBatchText = new List<BatchTextDrawItem>(50);
        
        /// <summary>
        /// Last mouse position seen by MoveOnSameCoordinate. It starts at (-1, -1), and
        /// ResetUserInteractionState sets it to int.MinValue so that the next real position never
        /// counts as a repeat.
        /// </summary>
        internal PointInt m_pnLastMouseMove = new PointInt(-1, -1);
        internal PointInt m_pnPrevMouseMove = new PointInt(-1, -1);
        internal PointInt m_pnMouseDownCoord;
        internal PointInt m_pnMouseClickedCoord;
        /// <summary>
        /// Number of consecutive move events at the same position; reset to 0 by any move
        /// elsewhere.
        /// </summary>
        internal int m_iCountOfOnMouseMoveCoordOnSameLocation = 0;
        /// <summary>
        /// The current object as it stood when the present event began, used to compare previous
        /// and new targets.
        /// </summary>
        [NonSerialized]
        internal object m_objMouseInteractedOnPrevMouseMoveObject;
        /// <summary>
        /// Copied from m_mibIntLast on button down, click and double click.
        /// </summary>
        [NonSerialized]
        internal UserInteractiveObject m_mibIntOnMouseDown;
        /// <summary>
        /// Last object that took a button action. It is set to idle when another object takes over.
        /// </summary>
        [NonSerialized]
        internal UserInteractiveObject m_mibIntLast;
        /// <summary>
        /// Result of PositionOverGraph for the latest mouse event.
        /// </summary>
        [NonSerialized]
        protected bool m_bUserInteractiveDeviceIsOverGraph;
        #endregion

        #region Construction & destruction

        /// <summary>
        /// Each view takes a new ID and fresh interaction collections.
        /// </summary>
        protected ViewBase()
        {
            m_iViewID = m_iViewItemsCount++;
            
            RebuildInternalCollections();
        }

        public ViewBase(LightningChart owner)
            :
            base((IChartNode)owner)
        {            
            m_iViewID = m_iViewItemsCount++;
            
            RebuildInternalCollections();
        }

        /// <summary>
        /// With disposing true, the interaction holder, text batch and margin border are released.
        /// All interaction references are dropped in both cases so no stale objects stay reachable.
        /// </summary>
        protected override void Dispose(Boolean disposing)
        {
            if (disposing)
            {
                if (m_ioCur != null)
                {
                    m_ioCur.Dispose();
                }
                if (m_listBatchText != null)
                {
                    m_listBatchText.ClearGC();
                }
                if (m_tbMarginBorder != null)
                {
                    m_tbMarginBorder.Dispose();
                }
            }

            m_tbMarginBorder = null;
            m_listBatchText = null;
            m_mibIntLast = null;
            m_mibIntOnMouseDown = null;
            m_ioCur = null;
            m_objMouseInteractedOnPrevMouseMoveObject = null;

            base.Dispose(disposing);
        }

        /// <summary>
        /// Draws the margin outline when the border is visible and valid. The eight points form
        /// four line segments, taken in pairs, and the right and bottom edges sit one pixel inside
        /// client size minus margin. Example: client 800×600 and margins 80/30/30/60 give corners
        /// (80,30), (769,30), (769,539) and (80,539). Anti-aliasing is off for the call and set to
        /// enabled afterwards; the draw data is disposed right after drawing.
        /// </summary>
        internal void AddMarginBorder()
        {
            if (this.m_tbMarginBorder.IsVisibleAndValid())
            {   
                m_ownerChart.m_rd.EnableAntiAlias(false);
                Arction.RenderingEngine.DrawData marginRectData = m_ownerChart.m_rd.MakeLineDrawData(
                    new[]{
                    new PointFloat(this.m_iMarginLeft, this.m_iMarginTop),
                    new PointFloat(m_ownerChart.m_iClientWidth - this.m_iMarginRight - 1, this.m_iMarginTop),
                    new PointFloat(m_ownerChart.m_iClientWidth - this.m_iMarginRight - 1, this.m_iMarginTop),
                    new PointFloat(m_ownerChart.m_iClientWidth - this.m_iMarginRight - 1, m_ownerChart.m_iClientHeight - this.m_iMarginBottom - 1),
                    new PointFloat(m_ownerChart.m_iClientWidth - this.m_iMarginRight - 1, m_ownerChart.m_iClientHeight - this.m_iMarginBottom - 1),
                    new PointFloat(this.m_iMarginLeft, m_ownerChart.m_iClientHeight - this.m_iMarginBottom - 1),
                    new PointFloat(this.m_iMarginLeft, m_ownerChart.m_iClientHeight - this.m_iMarginBottom - 1),
                    new PointFloat(this.m_iMarginLeft, this.m_iMarginTop)
                }, true, 1, LinePattern.Solid, 1, LineAntialias.Plain, this.m_tbMarginBorder.m_clr.ToArgb(), LineJointMitering.Round_16px, false, false);
                m_ownerChart.m_rd.DrawWithDrawData(marginRectData);
                marginRectData.Dispose();
                m_ownerChart.m_rd.EnableAntiAlias(true);
            }
        }

        /// <summary>
        /// Recreates the non-serialized fields, which deserialization leaves at their defaults.
        /// </summary>
        [OnDeserialized]
        protected void OnDeserialized(StreamingContext context)
        {
            // Restore objects that were not serialized.
            m_ioCur = new UserInteractiveObjectInt();
            m_listBatchText = new List<BatchTextDrawItem>(50);
            m_pfDrawingWindowSize = new PointFloat(0, 0);
            m_rdmarginRectangle = new RectangleRD();
            m_rdmarginRectangleWithAxisLayout = new RectangleRD();
            m_pfMarginCenter = new PointFloat();
        }

        /// <summary>
        /// Runs before the fields are filled, so the interaction collections exist during
        /// deserialization.
        /// </summary>
        [OnDeserializing]
        internal void OnDeserializing(StreamingContext context)
        {
            RebuildInternalCollections();
        }
        #endregion


        #region Public Methods

        /// <summary>
        /// The interface call forwards to the parameterless virtual FreeDrawData.
        /// </summary>
        void IDDContainer.FreeDrawData()
        {
            FreeDrawData();
        }

        /// <summary>
        /// In the base class freeing only sets the flags; the work is done where the flags are
        /// checked.
        /// </summary>
        internal virtual void FreeDrawData()
        {
            MarkDrawDataFreeingRequired();
        }

        internal virtual void MarkDrawDataFreeingRequired()
        {
            m_drawDataInvalidateFlags |= ViewDrawingFlags.AllDrawingDataFreeingRequired;
        }
        #endregion

        #region Protected methods
        internal virtual void RecalculateLayout()
        {
        }

        /// <summary>
        /// Disposes or clears the old holder and text batch before replacing them, so repeated
        /// calls leave only one live instance of each.
        /// </summary>
        internal virtual void RebuildInternalCollections()
        {
            if (m_ioCur != null)
            {
                m_ioCur.Dispose();
            }
            m_ioCur = new UserInteractiveObjectInt();
            if (m_listBatchText != null)
            {
                m_listBatchText.ClearGC();
            }
            m_listBatchText = new List<BatchTextDrawItem>(50);
        }

        /// <summary>
        /// Records the size only when an owner exists, and (-1, -1) otherwise, then recomputes the
        /// margin rectangle from it.
        /// </summary>
        internal virtual void HandleViewResizeAndSetDrawingWindowSize(int iViewWidth, int iViewHeight)
        {
            if (OwnerChart != null)
            {
                m_pfDrawingWindowSize = new PointFloat(iViewWidth, iViewHeight);
            }
            else
            {
                m_pfDrawingWindowSize = new PointFloat(-1, -1);
            }

            CalcMarginEffects();
        }

        /// <summary>
        /// Tests is position over graph
        /// </summary>
        protected virtual bool PositionOverGraph(CoordXY coord)
        {
            // The base view reports no position as over the graph.
            return false;
        }
        #endregion


        #region Public Properties
        /// <summary>
        /// Drawing Window size in Device Independent pixels i.e. DIPs (this is not as Size but as PointFloat where x and y are positions from top left pixel 0,0)
        /// </summary>
        internal PointFloat DrawingWindowSize
        {
            // Read by CalcMarginEffects; it is written only through
            // HandleViewResizeAndSetDrawingWindowSize and OnDeserialized.
            [DebuggerStepThrough]
            get
            {
                return m_pfDrawingWindowSize;
            }
        }
        
        /// <summary>
        /// Width and height are the window size minus the opposite margins, and the center is half
        /// the size plus the top-left corner. Example: window 800×600 with margins 80/30/30/60
        /// gives (80, 30, 690, 510) and center (425, 285). A window smaller than its margins yields
        /// negative sizes.
        /// </summary>
        protected virtual void CalcMarginEffects()
        {
            m_rdmarginRectangle = new RectangleRD(
                        m_margins.Left,
                        m_margins.Top,
                        DrawingWindowSize.X - m_margins.Right - m_margins.Left,
                        DrawingWindowSize.Y - m_margins.Bottom - m_margins.Top);

            m_pfMarginCenter = m_rdmarginRectangle.Size() / 2 + m_rdmarginRectangle.LocationTopLeft();
        }

        /// <summary>
        /// Base views have no data cursor.
        /// </summary>
        internal virtual DataCursor.DataCursor GetDataCursor()
        {
            return null;
        }

        /// <summary>
        /// True only for a non-null, visible data cursor without realtime tracking.
        /// </summary>
        internal virtual bool IsDataCursorAnnotationTrackingProperlyEnabled(DataCursor.DataCursor directDataCursor)
        {
            bool isDirectDataCursorAnnotationTrackingProperlyEnabled =
                   (directDataCursor != null && directDataCursor.m_bVisible == true)
                   && directDataCursor.m_bRealtimeTracking == false;

            return isDirectDataCursorAnnotationTrackingProperlyEnabled;
        }

        #endregion

        #region Abstract Methods

        /// <summary>
        /// Abstract members that each view implements: zoom padding, the reaction to margin
        /// updates, and draw data freeing with an unfreeze option.
        /// </summary>
        protected abstract Padding GetZoomPadding();

        internal abstract void OnMarginsUpdated();

        internal abstract void FreeDrawData(bool bAllowUnfreezeAfterSegmentDataTransfer = false);

        #endregion

        #region Internal virtual methods

        /// <summary>
        /// Main mouse entry point. It dispatches one event to the move, button or wheel handler,
        /// updates the interaction state of the previous and current objects, sets the cursor and
        /// decides on a repaint. The returned value tells whether any object handled the event.
        /// m_objMouseInteractedOnPrevMouseMoveObject keeps the object current at entry, and mibPrev
        /// is taken from it after the move filter.
        /// </summary>
        internal virtual bool HandleDeviceInteractivityMouseEventFromDynamicImplementor(
            UserInteractiveDeviceEventArgs args, UserInteractiveDeviceEventType eEventType, LightningChart chart)
        {
            // While the chart is ready and user interaction is not Enabled, the event is ignored;
            // a chart that is not ready passes this check.
            if (OwnerChart.IsChartReady(false)
                && OwnerChart.m_eUserInteractionState != LightningChart.UserInteractionState.Enabled)
            {
                return false;
            }

            bool bEventHandled = false;
            if (m_ownerChart == null)
            {
                return bEventHandled;
            }

            // The repaint wish starts with the view's own answer, and may be raised by the
            // branches below.
            bool bNeedsRepaint = IsRepaintRequiredOnUserInteraction();
            m_objMouseInteractedOnPrevMouseMoveObject = m_ioCur.Mib;
            UserInteractiveObject mibPrev;
            UserInteractiveObject mibCur;
            bool bPrevExit;

            // The owner's handler thread counter is incremented under the owner's lock. The
            // matching decrement after dispatch uses the same pattern, and the count then gates
            // the repaint.
            object lockHandFlag = OwnerChart.m_lockViewHandlingFlag;
            bool lockOwnerChartMouseHandflagThisLockWasTaken = false;

            try
            {
                Monitor.Enter(lockHandFlag, ref lockOwnerChartMouseHandflagThisLockWasTaken);
                OwnerChart.m_lockViewHandlingFlagThreadCount++;
            }
            finally
            {
                if (lockOwnerChartMouseHandflagThisLockWasTaken)
                    Monitor.Exit(lockHandFlag);
            }

            // On a move, the current object is kept only while it is dragged, resized, rotated or
            // selecting. Otherwise it is cleared so the move handlers choose the hover target
            // afresh.
            if (m_ioCur.Mib != null
                && eEventType == UserInteractiveDeviceEventType.Moved)
            {
                UserInteractiveObject mibActive = (m_ioCur.Mib as UserInteractiveObject);

                if (mibActive != null)
                {
                    if (
                       mibActive.m_eInteractionState != UserInteractiveObject.InteractionState.Drag
                       && mibActive.m_eInteractionState != UserInteractiveObject.InteractionState.Resize
                       && mibActive.m_eInteractionState != UserInteractiveObject.InteractionState.Rotate 
                       && mibActive.m_eInteractionState != UserInteractiveObject.InteractionState.Selecting
                       && mibActive.m_eInteractionState != UserInteractiveObject.InteractionState.ContextMenuSelecting
                        && mibActive.m_eInteractionState != UserInteractiveObject.InteractionState.OtherUserInteractiveDeviceButtonSelecting)
                    {
                        m_ioCur.Mib = null;
                    }
                }
                else
                {
                    m_ioCur.Mib = null;
                }
            }

            // Check if mouse if over the graph with any UserInteractiveObject
            m_bUserInteractiveDeviceIsOverGraph = PositionOverGraph(args.Position);

            mibPrev = m_objMouseInteractedOnPrevMouseMoveObject as UserInteractiveObject;
            mibCur = null;
            bPrevExit = true;

            // A handled move with an idle current object forgets the previous one. A state change
            // forces a repaint. 3D XY rotation on mouse down and data cursor annotation tracking
            // also force a repaint.
            if (eEventType == UserInteractiveDeviceEventType.Moved)
            {                
                if(UserInteractiveDeviceMoved(args, eEventType, chart))
                {
                    bEventHandled = true;

                    if (m_ioCur.Mib is UserInteractiveObject)
                    {
                        UserInteractiveObject mibCurrent = m_ioCur.Mib as UserInteractiveObject;
                        if (mibCurrent.m_eInteractionState == UserInteractiveObject.InteractionState.Idle)
                        {
                            m_objMouseInteractedOnPrevMouseMoveObject = null;
                        }

                        mibCurrent.SetProperCursor();

                        if (mibCurrent.m_bInteractionStateChanged)
                        {
                            bNeedsRepaint = true;
                        }
                    }
                }

                if (OwnerChart.m_chartType == Chart3DType.XY
                    && OwnerChart.m_viewXY.m_gammXYZOption == View2D.GraphAreaMouseMove3DXYZModeOptions.RotationOnMouseDown)
                {
                    bNeedsRepaint |= m_ownerChart.m_viewXY.m_bRotatedKeyPressContinue;
                }

                if (IsDataCursorAnnotationTrackingProperlyEnabled(GetDataCursor()))
                {
                    bNeedsRepaint = true;
                }

            }
            else if (eEventType == UserInteractiveDeviceEventType.ButtonDown)
            {
                // Button down takes the previous last object as m_mibIntOnMouseDown. If handled
                // but no object became current, the last object is set to idle, an annotation
                // releases its reservation, and the last object is cleared.
                m_ioCur.Mib = null;

                m_mibIntOnMouseDown = m_mibIntLast;
                if (DeviceButtonDown(args, eEventType, chart))
                {
                    bEventHandled = true;
                    if (m_ioCur.Mib == null)
                    {
                        SetInteractiveObjectToIdle(m_mibIntLast);  

                        if (m_mibIntLast is AnnotationBase)
                            (m_mibIntLast as AnnotationBase).m_bReserveMouseInteraction = false;

                        m_mibIntLast = null;
                        if (OwnerChart.m_chartType == Chart3DType.XY)
                        {
                            bNeedsRepaint |= (OwnerChart.m_viewXY.m_gammXYZOption == View2D.GraphAreaMouseMove3DXYZModeOptions.RotationSingle
                                && OwnerChart.m_viewXY.m_bRotatedKeyPressContinue);
                        }
                    }
                }
                else
                {
                    m_mibIntLast = null;
                }
            }
            else if (eEventType == UserInteractiveDeviceEventType.ButtonUp)
            {
                // Button up with no handler claiming it clears the last object. Afterwards data
                // cursor dragging is finished, and an idle current or previous object has its draw
                // data freed.
                m_ioCur.Mib = null;
                if (DeviceButtonUp(args, eEventType, chart))
                {
                    bEventHandled = true;
                }
                else
                {
                    m_mibIntLast = null;
                }

                if (OwnerChart.m_chartType == Chart3DType.XY)
                {
                    ViewXY.ViewXY viewXY = OwnerChart.m_viewXY;
                    if (viewXY.m_gammXYZOption == View2D.GraphAreaMouseMove3DXYZModeOptions.RotationRelease)
                    {
                        // With RotationRelease, the repaint and bPrevExit follow the
                        // rotation-continue flag. The 3D mode is reset to None after every button
                        // up on an XY chart.
                        bNeedsRepaint = viewXY.m_bRotatedKeyPressContinue;
                        bPrevExit = bNeedsRepaint;
                    }
                    viewXY.m_gammXYZOption = View2D.GraphAreaMouseMove3DXYZModeOptions.None;
                }

                HandleAfterDeviceButtonUpOnDataCursorDragging();

                if (m_ioCur.Mib is UserInteractiveObject)
                {
                    UserInteractiveObject mibHmCur = m_ioCur.Mib as UserInteractiveObject;

                    if (mibHmCur.m_eInteractionState == UserInteractiveObject.InteractionState.Idle)
                    {
                        HandleExtraProcessorUsage(mibHmCur);
                    }
                }

                if (m_objMouseInteractedOnPrevMouseMoveObject != m_ioCur.Mib
                    && m_objMouseInteractedOnPrevMouseMoveObject is UserInteractiveObject)
                {
                    UserInteractiveObject mibPrevious = (m_objMouseInteractedOnPrevMouseMoveObject as UserInteractiveObject);

                    if (mibPrevious.m_eInteractionState == UserInteractiveObject.InteractionState.Idle)
                    {
                        HandleExtraProcessorUsage(mibPrevious);
                    }
                }
            }
            else if (eEventType == UserInteractiveDeviceEventType.ButtonClicked)
            {
                // A handled click makes the current object the last one and stores the event
                // arguments on it.
                m_ioCur.Mib = null;
                m_mibIntOnMouseDown = m_mibIntLast;
                if (DeviceButtonClicked(args, eEventType, chart))
                {
                    if (m_mibIntLast != m_ioCur.Mib)
                    {
                        m_mibIntLast = m_ioCur.Mib as UserInteractiveObject;
                    }
                    if (m_mibIntLast != null)
                    {
                        m_mibIntLast.m_dvButtonClicked = args;
                    }
                    bEventHandled = true;
                }
                else
                {
                    m_mibIntLast = null;
                }

                HandleAfterDeviceButtonUpOnDataCursorDragging();
            }
            else if (eEventType == UserInteractiveDeviceEventType.ButtonDoubleClicked)
            {
                m_ioCur.Mib = null;
                m_mibIntOnMouseDown = m_mibIntLast;
                if (DeviceButtonDoubleClicked(args, eEventType, chart))
                {
                    // A handled double click always takes the current object as the last one, null
                    // included.
                    m_mibIntLast = m_ioCur.Mib as UserInteractiveObject;
                    if (m_mibIntLast != null)
                    {
                        m_mibIntLast.m_dvButtonClicked = args;
                    }
                    bEventHandled = true;
                }
                else
                {
                    m_mibIntLast = null;
                }
            }
            else if (eEventType == UserInteractiveDeviceEventType.WheelScrolled)
            {
                m_ioCur.Mib = null;
                // A handled wheel scroll always requests a repaint.
                if (WheelScrolled(args, chart))
                {
                    bEventHandled = true;
                    bNeedsRepaint = true;
                }
            }

            // Re-reads the lock object, so the decrement uses the owner's current lock.
            lockHandFlag = OwnerChart.m_lockViewHandlingFlag;
            lockOwnerChartMouseHandflagThisLockWasTaken = false;

            try
            {
                Monitor.Enter(lockHandFlag, ref lockOwnerChartMouseHandflagThisLockWasTaken);
                OwnerChart.m_lockViewHandlingFlagThreadCount--;
            }
            finally
            {
                if (lockOwnerChartMouseHandflagThisLockWasTaken)
                    Monitor.Exit(lockHandFlag);
            }

            if (bEventHandled)
            {
                // A legend box with a mouse handler ends the event early. The view is notified
                // unless the event is a move that needs no repaint, and the transitions and
                // repaint gating below are skipped.
                if (HandleMouseInteractedObjectChanged(m_ioCur.Mib, eEventType))
                {
                    if (bNeedsRepaint || eEventType != UserInteractiveDeviceEventType.Moved)
                    {
                        NotifyViewHasChanged(this, this, 0u, "");
                    }

                    return true;
                }

                mibCur = m_ioCur.Mib as UserInteractiveObject;

                if (mibCur != null)
                {
                    // When the target changed, the previous object goes idle with IdleOver as its
                    // earlier state, runs its release logic and has its draw data freed.
                    if (mibPrev != null && mibPrev != mibCur)
                    {
                        bNeedsRepaint |= mibPrev.m_bInteractionStateChanged;

                        if (mibPrev.m_eInteractionState != UserInteractiveObject.InteractionState.Idle)
                        {
                            SetInteractiveObjectToIdle(mibPrev);
                            mibPrev.m_ePrevInteractionState = UserInteractiveObject.InteractionState.IdleOver;
                        }
                        
                        mibPrev.HandleIOReleaseLogic();
                        HandleExtraProcessorUsage(mibPrev);
                    }
                    // When release logic returns false for an annotation being resized or rotated
                    // on button down, its handle value is reset.
                    if (!mibCur.HandleIOReleaseLogic())
                    {
                        if (mibCur is AnnotationBase)
                        {
                            AnnotationBase abThis = mibCur as AnnotationBase;
                            if (abThis.m_eInteractionState == UserInteractiveObject.InteractionState.Resize
                                || abThis.m_eInteractionState == UserInteractiveObject.InteractionState.Rotate)
                            {
                                if (eEventType == UserInteractiveDeviceEventType.ButtonDown)
                                {
                                    abThis.ResetHandlerValue();
                                }
                            }
                        }
                    }
                    mibCur.SetProperCursor();

                    bNeedsRepaint |= mibCur.m_bInteractionStateChanged;
                    if (bNeedsRepaint)
                    {
                        HandleExtraProcessorUsage(mibCur);
                    }
                }
                else if (m_ioCur.Mib is MapItem)
                {
                    // For a map item, a repaint is needed only when the item differs from the
                    // previous one.
                    bNeedsRepaint |= m_ioCur.Mib != m_objMouseInteractedOnPrevMouseMoveObject;
                }
                else
                {
                    // With no known object, the cursor is chosen by view type and bPrevExit
                    // decides the repaint.
                    HandleMouseInteractedObjectChangedOnUnknownNextInteractedObject(bEventHandled, mibCur);

                    bNeedsRepaint |= bPrevExit;
                }
            }
            else
            {
                // Unhandled event with a previous object: a legend box handler ends it early.
                // Otherwise a move sets the object to idle unless it is dragging, other events set
                // non-annotations to idle, and annotations keep their state.
                if (mibPrev != null)
                {
                    if (HandleMouseInteractedObjectChanged(mibPrev, eEventType))
                    {
                        SetInteractiveObjectToIdle(mibPrev);
                        mibPrev.SetProperCursor();
                        NotifyViewHasChanged(this, this, 0u, "");
                        return true;
                    }
                    else
                    {
                        bNeedsRepaint = true;
                        if (eEventType == UserInteractiveDeviceEventType.Moved
                            && mibPrev.m_eInteractionState != UserInteractiveObject.InteractionState.Drag)
                        {
                            SetInteractiveObjectToIdle(mibPrev);
                        }
                        else if (!(mibPrev is AnnotationBase)
                            && eEventType != UserInteractiveDeviceEventType.Moved)
                        {
                            SetInteractiveObjectToIdle(mibPrev);
                        }

                        if (mibPrev.m_bInteractionStateChanged)
                        {
                            HandleExtraProcessorUsage(mibPrev);
                        }

                        mibPrev.HandleIOReleaseLogic();
                        mibPrev.SetProperCursor();
                    }
                }
                else
                {
                    HandleMouseInteractedObjectChangedOnUnknownNextInteractedObject(bEventHandled, mibCur);
                }
            }

            if(bNeedsRepaint && OwnerChart.IsChartReady(false))
            {
                // On a ready chart a repaint goes ahead only if no BeginUpdate is open or no
                // thread is inside the handler. The counter was already decremented, so this call
                // does not count. Example: one open BeginUpdate and another thread still inside
                // means no repaint.
                bNeedsRepaint = OwnerChart.m_iBeginUpdateCount == 0
                    || !(OwnerChart.m_lockViewHandlingFlagThreadCount > 0);
            }

            // m_bForceRepaintOnMouseMove on a ready chart notifies the view even without a repaint
            // request.
            if (bNeedsRepaint
                || (OwnerChart.IsChartReady(false)
                    && OwnerChart.m_bForceRepaintOnMouseMove))
            {
                NotifyViewHasChanged(this, this, 0u, "");
            }

            return bEventHandled;
        }        

        /// <summary>
        /// Hook for derived views; the base does nothing.
        /// </summary>
        internal virtual void HandleAfterDeviceButtonUpOnDataCursorDragging()
        {
        }

        /// <summary>
        /// Returns true only for a legend box with a handler. The mouse action handler takes
        /// priority over the device event handler, and only one fires.
        /// </summary>
        private bool HandleMouseInteractedObjectChanged(object hmitCurrent,
                UserInteractiveDeviceEventType eventType)
        {
            if (hmitCurrent is LegendBoxBase)
            {
                LegendBoxBase lb = hmitCurrent as LegendBoxBase;

                if (lb.m_handlerDeviceMouseAction != null)
                {
                    lb.FireMouseAction(eventType);
                    return true;
                }
                else if (lb.m_handlerDeviceEvent != null)
                {
                    lb.FireUserInteraction();
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Chooses the cursor when the target is not a handled known object. A series dragged over
        /// a foreign axis that allows drops shows DragDrop. The series' own axis, or one without
        /// drop support, shows No while dragging or selecting and Default otherwise. Other cases
        /// fall to the last object, then to view-specific rules.
        /// </summary>
        private void HandleMouseInteractedObjectChangedOnUnknownNextInteractedObject
            (bool bEventHandled, UserInteractiveObject mibCur)
        {
            #region SetChartCursor - to determine cursor when user is not over the known object
            if (mibCur != null && bEventHandled)
            {
                if (m_mibIntLast is SeriesBaseXY)
                {
                    SeriesBaseXY sbxyThis = (m_mibIntLast as SeriesBaseXY);
                    if (mibCur is AxisY)
                    {
                        AxisY cYAxis = (mibCur as AxisY);
                        if (cYAxis != sbxyThis.m_axisYSeriesBelongResult
                            && cYAxis.m_bAllowSeriesDragDrop
                            && cYAxis.followMouseState == AxisXYBase.FollowMouse.Over
                            && (sbxyThis.m_bDisableDragging == false))
                        {
                            this.SetChartCursor(MouseCursors.DragDrop);
                        }
                        else
                        {
                            if (m_mibIntLast.m_eInteractionState == UserInteractiveObject.InteractionState.Drag
                            || m_mibIntLast.m_eInteractionState == UserInteractiveObject.InteractionState.Selecting)
                            {
                                this.SetChartCursor(MouseCursors.No);
                            }
                            else
                            {
                                this.SetChartCursor(MouseCursors.Default);
                            }
                        }
                    }
                    else if (mibCur is AxisX)
                    {
                        AxisX cXAxis = (mibCur as AxisX);
                        if (cXAxis != sbxyThis.m_axisXSeriesBelongResult
                            && cXAxis.m_bAllowSeriesDragDrop
                            && cXAxis.followMouseState == AxisXYBase.FollowMouse.Over
                            && (sbxyThis.m_bDisableDragging == false))
                        {
                            this.SetChartCursor(MouseCursors.DragDrop);
                        }
                        else
                        {
                            if (m_mibIntLast.m_eInteractionState == UserInteractiveObject.InteractionState.Drag
                            || m_mibIntLast.m_eInteractionState == UserInteractiveObject.InteractionState.Selecting)
                            {
                                this.SetChartCursor(MouseCursors.No);
                            }
                            else
                            {
                                this.SetChartCursor(MouseCursors.Default);
                            }
                        }
                    }
                    else
                    {
                        mibCur.SetProperCursor();
                    }
                }
                else
                {
                    mibCur.SetProperCursor();
                }
            }
            else if (m_mibIntLast != null)
            {
                // An idle last object gives the Default cursor; an active one sets its own.
                if (m_mibIntLast.m_eInteractionState == UserInteractiveObject.InteractionState.Idle)
                {
                    this.SetChartCursor(MouseCursors.Default);
                }
                else
                {
                    m_mibIntLast.SetProperCursor();
                }
            }
            else if (this is ViewXY.ViewXY)
            {
                // For ViewXY, the rotation areas are checked first, and Default is set only when
                // the mouse is outside them and no object is current.
                ViewXY.ViewXY vThis = (this as ViewXY.ViewXY);

                bool bIsPanOrZoomEnabled = vThis.m_zoomPanOptions.m_mouseButtonActionLeft == UserInteractiveDeviceButtonAction.Zoom
                    || vThis.m_zoomPanOptions.m_mouseButtonActionRight == UserInteractiveDeviceButtonAction.Zoom;

                bool bIs2DRotationEnabled = false;
                var layoutInfo = OwnerChart.GetLayoutInfo();

                if ((vThis.m_gammXYZOption == View2D.GraphAreaMouseMove3DXYZModeOptions.RotationOnMouseDown)
                    || (bIsPanOrZoomEnabled && mibCur == null))
                {
                    bIs2DRotationEnabled = vThis.IsMouseInside2DRotationArea(layoutInfo);
                }

                if (!bIs2DRotationEnabled && vThis.m_gammXYZOption == View2D.GraphAreaMouseMove3DXYZModeOptions.RotationContinue
                    && vThis.m_bContinuousRotationEnabled)
                {
                    bIs2DRotationEnabled = vThis.IsMouseInside2DRotationAreaForContinuous3DGraph(layoutInfo);
                }

                if (!bIs2DRotationEnabled && mibCur == null)
                {
                    this.SetChartCursor(MouseCursors.Default);
                }
            }
            else if (this is ViewRoundBase)
            {
                (this as ViewRoundBase).HandleMouseInteractedObjectChangedOnUnknownNextInteractedObject(mibCur);
            }
            else if (this is View3D.View3D)
            {
                // In 3D views a reserved rotation shows Rotate. Pan actions show Pan, and zoom box
                // styles other than the default show Cross. With no button action the cursor is
                // Default.
                View3D.View3D viewThis = (this as View3D.View3D);
                if (viewThis.m_bRotationReserveMouseInteraction)
                {
                    this.SetChartCursor(MouseCursors.Rotate);
                }
                else if (viewThis.m_eMouseButtonAction != UserInteractiveDeviceButtonAction3D.None)
                {
                    if (viewThis.m_eMouseButtonAction == UserInteractiveDeviceButtonAction3D.Pan
                        || viewThis.m_eMouseButtonAction == UserInteractiveDeviceButtonAction3D.PanPrimaryXY
                        || viewThis.m_eMouseButtonAction == UserInteractiveDeviceButtonAction3D.PanPrimaryXZ
                        || viewThis.m_eMouseButtonAction == UserInteractiveDeviceButtonAction3D.PanPrimaryYZ)
                    {
                        this.SetChartCursor(MouseCursors.Pan);
                    }
                    else if (viewThis.m_zoomBoxStyle != default(ZoomBoxStyle))
                    {
                        this.SetChartCursor(MouseCursors.Cross);
                    }
                }
                else
                {
                    this.SetChartCursor(MouseCursors.Default);
                }
            }
            else if (this is ViewPie3D.ViewPie3D)
            {
                // In 3D pie views a reserved rotation shows Rotate, any button action shows Pan,
                // and otherwise the cursor is Default.
                ViewPie3D.ViewPie3D viewPie = (this as ViewPie3D.ViewPie3D);
                if (viewPie.m_bRotationReserveMouseInteraction)
                {
                    this.SetChartCursor(MouseCursors.Rotate);
                }
                else
                {
                    if (viewPie.m_eMouseButtonAction != UserInteractiveDeviceButtonAction3D.None)
                    {
                        this.SetChartCursor(MouseCursors.Pan);
                    }
                    else
                    {
                        this.SetChartCursor(MouseCursors.Default);
                    }
                }
            }
            else
            {
                this.SetChartCursor(MouseCursors.Default);
            }
            #endregion
        }

        /// <summary>
        /// Changes the cursor only on a ready chart, when it differs from the current one and
        /// internal cursor changes are allowed by the chart options.
        /// </summary>
        internal virtual void SetChartCursor(Cursor cur)
        {
            if (OwnerChart.IsChartReady(false))
            {
                if (OwnerChart.Cursor != cur)
                {
                    if (m_ownerChart.m_chartOptions.m_bAllowInternalMouseCursorChange)
                    {
                        OwnerChart.Cursor = cur;
                    }
                }
            }
        }

        /// <summary>
        /// The base view never asks for a repaint on every interaction.
        /// </summary>
        internal virtual bool IsRepaintRequiredOnUserInteraction()
        {
            return false;
        }
        #endregion

        #region Private methods

        /// <summary>
        /// Frees the draw data of XY series, round series and axes after an interaction state
        /// change. Other object types are left unchanged.
        /// </summary>
        private static void HandleExtraProcessorUsage(UserInteractiveObject userInteractiveObject)
        {
            if (userInteractiveObject is SeriesBaseXY)
            {
                (userInteractiveObject as SeriesBaseXY).FreeDrawData(false);
            }
            else if (userInteractiveObject is SeriesBaseRound)
            {
                (userInteractiveObject as SeriesBaseRound).FreeDrawData(false);
            }
            else if (userInteractiveObject is AxisBase)
            {
                (userInteractiveObject as AxisBase).FreeDrawData();
            }
        }
        #endregion

        /// <summary>
        /// Device move
        /// </summary>
        protected virtual bool UserInteractiveDeviceMoved(
            UserInteractiveDeviceEventArgs eventArguments, UserInteractiveDeviceEventType eventType, LightningChart chart)
        {
            // The base view handles no moves.
            return false;
        }

        #region MoveOnSameCoordinate
        /// <summary>
        /// Method checks if mouse has been moved to same coordinate as on last mouse move event.
        /// Method should be called always first when somebody wants to check if mouse coordinate has changed.
        /// </summary> 
        protected bool MoveOnSameCoordinate(int iMouseX, int iMouseY)
        {
            // Returns true from the second consecutive repeat on. Example: moves at (10,10) three
            // times give false, false, true, and a move to (11,10) resets the count. A chart-wide
            // override cursor is reapplied on repeats.
            bool bMoveOnSame = false;

            if (iMouseX == m_pnLastMouseMove.X && iMouseY == m_pnLastMouseMove.Y)
            {
                m_iCountOfOnMouseMoveCoordOnSameLocation++;
                if (m_iCountOfOnMouseMoveCoordOnSameLocation >= 2)
                {
                    if (m_ownerChart.m_cursorOverrideOnAllMouseActions != null)
                    {
                        this.SetChartCursor(m_ownerChart.m_cursorOverrideOnAllMouseActions);
                    }

                    bMoveOnSame = true;
                }
            }
            else
            {
                m_iCountOfOnMouseMoveCoordOnSameLocation = 0;
            }
            m_pnLastMouseMove.X = iMouseX;
            m_pnLastMouseMove.Y = iMouseY;

            return bMoveOnSame;
        }
        #endregion

        /// <summary>
        /// Also IO's
        /// </summary>
        protected bool HandleDeviceMoveOnLegendBoxScrollBars(LegendBoxBase legendBox, UserInteractiveDeviceEventArgs eventArguments,
                                                bool bIsOutsideGraphArea)
        {
            // Horizontal bar first, then vertical; the first bar that takes the move wins. The bar
            // is recorded as scroll-bar-related only when an outside controller drives it.
            if (legendBox.m_horizontalScrollBar != null)
            {
                if (HandleDeviceMoveAction(eventArguments, bIsOutsideGraphArea, legendBox.m_horizontalScrollBar))
                {
                    if (legendBox.m_horizontalScrollBar.m_scrollBarSourceWhoControls == ScrollBarBase.ScrollBarSource.OwnSourceTypeFromOutsideController)
                    {
                        OwnerChart.m_mibScrollBarRelated = legendBox.m_horizontalScrollBar;
                    }
                    return true;
                }
            }
            if (legendBox.m_verticalScrollBar != null)
            {
                if (HandleDeviceMoveAction(eventArguments, bIsOutsideGraphArea, legendBox.m_verticalScrollBar))
                {
                    if (legendBox.m_verticalScrollBar.m_scrollBarSourceWhoControls == ScrollBarBase.ScrollBarSource.OwnSourceTypeFromOutsideController)
                    {
                        OwnerChart.m_mibScrollBarRelated = legendBox.m_verticalScrollBar;
                    }
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Also IO's
        /// </summary>
        protected virtual bool HandleHorizontalScrollBarsDeviceMove(
            UserInteractiveDeviceEventArgs eventArguments, bool bIsOutsideGraphArea, UserInteractiveObject mibHandled)
        {
            // Scans from the last bar to the first, skipping mibHandled, and stops at the first
            // bar that takes the move.
            if ((m_ownerChart != null) && (OwnerChart.m_listHorizontalScrollBars != null))
            {
                int iCount = OwnerChart.m_listHorizontalScrollBars.Count;
                IList<HorizontalScrollBar> listToLoop = OwnerChart.m_listHorizontalScrollBars;

                for (int i = iCount - 1; i >= 0; i--)
                {
                    HorizontalScrollBar cHorScrBar = listToLoop[i];

                    if (mibHandled != cHorScrBar)
                    {
                        if (HandleDeviceMoveAction(eventArguments, bIsOutsideGraphArea, cHorScrBar))
                        {
                            if (cHorScrBar.m_scrollBarSourceWhoControls == ScrollBarBase.ScrollBarSource.OwnSourceTypeFromOutsideController)
                            {
                                OwnerChart.m_mibScrollBarRelated = cHorScrBar;
                            }
                            return true;
                        }
                    }
                }
            }
            return false;
        }
        
      
        /// <summary>
        /// Also IO's
        /// </summary>
        protected virtual bool HandleVerticalScrollBarsDeviceMove(
            UserInteractiveDeviceEventArgs eventArguments, bool bIsOutsideGraphArea, UserInteractiveObject mibHandled)
        {
            // Same scan as for horizontal bars, over the vertical ones.
            if (m_ownerChart != null
                && OwnerChart.m_listVerticalScrollBars != null)
            {
                int iCount = OwnerChart.m_listVerticalScrollBars.Count;
                IList<VerticalScrollBar> listToLoop = OwnerChart.m_listVerticalScrollBars;

                for (int i = iCount - 1; i >= 0; i--)
                {
                    VerticalScrollBar cVerScrBar = listToLoop[i];

                    if (mibHandled != cVerScrBar)
                    {
                        if (HandleDeviceMoveAction(eventArguments, bIsOutsideGraphArea, cVerScrBar))
                        {
                            if (cVerScrBar.m_scrollBarSourceWhoControls == ScrollBarBase.ScrollBarSource.OwnSourceTypeFromOutsideController)
                            {
                                OwnerChart.m_mibScrollBarRelated = cVerScrBar;
                            }
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Device button down
        /// </summary>
        protected virtual bool DeviceButtonDown(UserInteractiveDeviceEventArgs eventArguments, 
            UserInteractiveDeviceEventType eventType, LightningChart chart)
        {
            // Records the DPI-scaled mouse position from the owner's mouse event arguments and
            // clears the current object. It returns false, so a derived view must claim the event
            // itself.
            m_pnMouseDownCoord = ExtensionsClass.PositionGetActualDPIScaledPosition(
                m_ownerChart.m_mouseEventArgs, UserInteractiveDevice.Mouse);
            m_ioCur.Mib = null;
            return false;
        }
        
        /// <summary>
        /// Device button up
        /// </summary>
        protected virtual bool DeviceButtonUp(UserInteractiveDeviceEventArgs eventArguments,
            UserInteractiveDeviceEventType eventType, LightningChart chart)
        {
            // The base view handles no button up.
            return false;
        }

        /// <summary>
        /// Also IO's
        /// </summary>
        protected void HandleHorizontalScrollBarsDeviceButtonUp(
            UserInteractiveDeviceEventArgs eventArguments,
            UserInteractiveDeviceEventType eventType, bool bIsOutsideGraphArea, ref bool mousedObjectFirst, ref bool exit)
        {
            // Every bar gets the button up, with no early stop, and the related bar is cleared
            // afterwards.
            if ((m_ownerChart != null) && (OwnerChart.m_listHorizontalScrollBars != null))
            {
                int iCountOfIO = OwnerChart.m_listHorizontalScrollBars.Count;
                IList<HorizontalScrollBar> listToLoop = OwnerChart.m_listHorizontalScrollBars;

                for (int i = iCountOfIO - 1; i >= 0; i--)
                {
                    HorizontalScrollBar mibTmp = listToLoop[i];
                    HandleDeviceButtonUpAction(eventArguments, eventType, bIsOutsideGraphArea, ref mousedObjectFirst, ref exit, mibTmp);
                }

                OwnerChart.m_mibScrollBarRelated = null;
            }
        }

        /// <summary>
        /// Each existing legend box bar gets the button up and clears the related bar.
        /// </summary>
        protected void HandleDeviceButtonUpOnLegendBoxScrollBars(
            LegendBoxBase legendBox, UserInteractiveDeviceEventArgs eventArguments,
            UserInteractiveDeviceEventType eventType, bool bIsOutsideGraphArea, ref bool mousedObjectFirst, ref bool exit)
        {
            if (legendBox.m_horizontalScrollBar != null)
            {
                HandleDeviceButtonUpAction(eventArguments, eventType, bIsOutsideGraphArea, ref mousedObjectFirst, ref exit, legendBox.m_horizontalScrollBar);
                OwnerChart.m_mibScrollBarRelated = null;
            }
            if (legendBox.m_verticalScrollBar != null)
            {
                HandleDeviceButtonUpAction(eventArguments, eventType, bIsOutsideGraphArea, ref mousedObjectFirst, ref exit, legendBox.m_verticalScrollBar);
                OwnerChart.m_mibScrollBarRelated = null;
            }
        }

        /// <summary>
        /// Also IO's
        /// </summary>
        protected void HandleVerticalScrollBarsDeviceButtonUp(
            UserInteractiveDeviceEventArgs eventArguments,
            UserInteractiveDeviceEventType eventType, bool bIsOutsideGraphArea, ref bool mousedObjectFirst, ref bool exit)
        {
            // Same as the horizontal version: all bars from last to first, then the related bar is
            // cleared.
            if ((m_ownerChart != null) && (OwnerChart.m_listVerticalScrollBars != null))
            {

                int iCountOfIO = OwnerChart.m_listVerticalScrollBars.Count;
                IList<VerticalScrollBar> listToLoop = OwnerChart.m_listVerticalScrollBars;

                for (int i = iCountOfIO - 1; i >= 0; i--)
                {
                    VerticalScrollBar mibTmp = listToLoop[i];
                    HandleDeviceButtonUpAction(eventArguments, eventType, bIsOutsideGraphArea, ref mousedObjectFirst, ref exit, mibTmp);

                }

                OwnerChart.m_mibScrollBarRelated = null;
            }
        }
        
        /// <summary>
        /// Device button clicked
        /// </summary>
        protected virtual bool DeviceButtonClicked(UserInteractiveDeviceEventArgs eventArguments,
            UserInteractiveDeviceEventType eventType, LightningChart chart)
        {
            // Records the DPI-scaled position from the chart's mouse arguments; the base view
            // claims no click.
            m_pnMouseClickedCoord =
                ExtensionsClass.PositionGetActualDPIScaledPosition(chart.m_mouseEventArgs,
                UserInteractiveDevice.Mouse);

            return false;
        }

        /// <summary>
        /// Also IO's
        /// </summary>
        protected bool HandleHorizontalScrollBarsDeviceButtonClicked(
            UserInteractiveDeviceEventArgs eventArguments,
            UserInteractiveDeviceEventType eventType, bool bIsOutsideGraphArea)
        {
            // The first interactive bar, scanning from the last, whose state is not idle after the
            // click becomes current and ends the scan. If none does, the related bar is cleared.
            if ((m_ownerChart != null) && (OwnerChart.m_listHorizontalScrollBars != null))
            {

                int iCountOfIO = OwnerChart.m_listHorizontalScrollBars.Count;
                IList<HorizontalScrollBar> listToLoop = OwnerChart.m_listHorizontalScrollBars;

                for (int i = iCountOfIO - 1; i >= 0; i--)
                {
                    HorizontalScrollBar mibTmp = listToLoop[i];
                    if (mibTmp.m_bUserInteraction)
                    {
                        mibTmp.HandleUserInteractiveDeviceEvent(eventArguments, eventType, InteractionSource.Mouse, true, bIsOutsideGraphArea, false);

                        // Do not set to idle, should be left on what the IO's logic decides
                        if (mibTmp.m_eInteractionState != UserInteractiveObject.InteractionState.Idle)
                        {
                            m_ioCur.Mib = mibTmp;
                            return true;
                        }
                    }
                }

                OwnerChart.m_mibScrollBarRelated = null;
            }
            return false;
        }
        
        /// <summary>
        /// Also IO's
        /// </summary>
        protected bool HandleDeviceButtonClickedOnLegendBoxScrollBars(LegendBoxBase legendBox, UserInteractiveDeviceEventArgs eventArguments,
                                                UserInteractiveDeviceEventType eventType, bool bIsOutsideGraphArea)
        {
            // Horizontal bar first; a non-idle result makes it current and returns true. The
            // vertical bar is checked only if the horizontal one did not claim the click.
            bool bResult = false;

            if (legendBox.m_horizontalScrollBar != null && legendBox.m_horizontalScrollBar.m_bUserInteraction)
            {
                legendBox.m_horizontalScrollBar.HandleUserInteractiveDeviceEvent(eventArguments, eventType, InteractionSource.Mouse, true, bIsOutsideGraphArea, false);

                // Do not set to idle, should be left on what the IO's logic decides
                if (legendBox.m_horizontalScrollBar.m_eInteractionState != UserInteractiveObject.InteractionState.Idle)
                {
                    m_ioCur.Mib = legendBox.m_horizontalScrollBar;
                    bResult = true;
                }
                else
                {
                    OwnerChart.m_mibScrollBarRelated = null;
                }
            }

            if (bResult) return true;

            if (legendBox.m_verticalScrollBar != null)
            {
                if (legendBox.m_verticalScrollBar.m_bUserInteraction)
                {
                    legendBox.m_verticalScrollBar.HandleUserInteractiveDeviceEvent(eventArguments, eventType, InteractionSource.Mouse, true, bIsOutsideGraphArea, false);

                    // Do not set to idle, should be left on what the IO's logic decides
                    if (legendBox.m_verticalScrollBar.m_eInteractionState != UserInteractiveObject.InteractionState.Idle)
                    {
                        m_ioCur.Mib = legendBox.m_verticalScrollBar;
                        bResult = true;
                    }
                }
                else
                {
                    OwnerChart.m_mibScrollBarRelated = null;
                }
            }

            if (bResult) return true;

            return false;
        }

        /// <summary>
        /// Also IO's
        /// </summary>
        protected bool HandleVerticalScrollBarsDeviceButtonClicked(
            UserInteractiveDeviceEventArgs eventArguments,
            UserInteractiveDeviceEventType eventType, bool bIsOutsideGraphArea)
        {
            // Vertical version of the click scan, with the same rules.
            if ((m_ownerChart != null) && (OwnerChart.m_listVerticalScrollBars != null))
            {

                int iCountOfIO = OwnerChart.m_listVerticalScrollBars.Count;
                IList<VerticalScrollBar> listToLoop = OwnerChart.m_listVerticalScrollBars;

                for (int i = iCountOfIO - 1; i >= 0; i--)
                {
                    VerticalScrollBar mibTmp = listToLoop[i];
                    if (mibTmp.m_bUserInteraction)
                    {
                        mibTmp.HandleUserInteractiveDeviceEvent(eventArguments, eventType, InteractionSource.Mouse, true, bIsOutsideGraphArea, false);

                        // Do not set to idle, should be left on what the IO's logic decides
                        if (mibTmp.m_eInteractionState != UserInteractiveObject.InteractionState.Idle)
                        {
                            m_ioCur.Mib = mibTmp;
                            return true;
                        }
                    }

                }

                OwnerChart.m_mibScrollBarRelated = null;
            }
            return false;
        }
        
        /// <summary>
        /// Device button double clicked
        /// </summary>
        protected virtual bool DeviceButtonDoubleClicked(UserInteractiveDeviceEventArgs eventArguments,
            UserInteractiveDeviceEventType eventType, LightningChart chart)
        {
            // A double click runs the click logic, so the click position is recorded too.
            return DeviceButtonClicked(eventArguments, eventType, chart);
        }

        /// <summary>
        /// Device mouse wheel was scrolled
        /// </summary>
        public virtual bool WheelScrolled(UserInteractiveDeviceEventArgs eventArguments, 
            LightningChart chart)
        {
            // The base view ignores the wheel.
            return false;
        }

        /// <summary>
        /// HandleDeviceMoveAction handles movement of mouse on interactive objects
        /// </summary>
        protected virtual bool HandleDeviceMoveAction(UserInteractiveDeviceEventArgs eventArguments,
            bool bIsOutsideGraphArea, UserInteractiveObject item)
        {
            // Sends a move to one interactive object and reports whether it is interacted with.
            // The object becomes current only if none is set yet, so the first one to claim it
            // wins. An idle object that is current is cleared, unless it is an annotation holding
            // a reservation.
            if (item.m_bUserInteraction == false) return false;

            bool hmitMouseInteractedFirst = false;

            // An XY annotation not limited to the graph margins is treated as inside the graph
            // area.
            if (item is AnnotationXY)
            {
                if ((item as AnnotationXY).m_bLimitInsideGraphMargins == false)
                {
                    bIsOutsideGraphArea = false;
                }
            }

            item.HandleUserInteractiveDeviceEvent(eventArguments, UserInteractiveDeviceEventType.Moved, InteractionSource.Mouse, true, bIsOutsideGraphArea, false);

            if (item.m_eInteractionState == UserInteractiveObject.InteractionState.IdleOver
                || item.m_eInteractionState == UserInteractiveObject.InteractionState.Drag
                || item.m_eInteractionState == UserInteractiveObject.InteractionState.Resize
                || item.m_eInteractionState == UserInteractiveObject.InteractionState.Rotate
                || item.m_eInteractionState == UserInteractiveObject.InteractionState.Selecting
                || item.m_eInteractionState == UserInteractiveObject.InteractionState.ContextMenuSelecting
                || item.m_eInteractionState == UserInteractiveObject.InteractionState.OtherUserInteractiveDeviceButtonSelecting
                || item.m_eInteractionState == UserInteractiveObject.InteractionState.Selected)
            {
                hmitMouseInteractedFirst = true;
                if (m_ioCur.Mib == null)
                {
                    m_ioCur.Mib = item;
                }
            }
            else if (item.m_eInteractionState == UserInteractiveObject.InteractionState.IdleOver
                || item.m_eInteractionState == UserInteractiveObject.InteractionState.Release)
            {
                if (m_ioCur.Mib == null)
                {
                    m_ioCur.Mib = item;
                }
                hmitMouseInteractedFirst = true;
            }
            else if (item.m_eInteractionState == UserInteractiveObject.InteractionState.Idle
                    && m_ioCur.Mib == (object)item)
            {
                if (item is AnnotationBase)
                {
                    if ((item as AnnotationBase).m_bReserveMouseInteraction == false)
                    {
                        m_ioCur.Mib = null;
                    }
                }
                else
                {
                    m_ioCur.Mib = null;
                }
            }


            return hmitMouseInteractedFirst;
        }

        /// <summary>
        /// A non-idle result claims the current slot if the slot is free, or if the object is a
        /// Band with reserved interaction. A different last object is set to idle before this one
        /// replaces it.
        /// </summary>
        protected virtual bool HandleDeviceButtonDownAction(
            UserInteractiveDeviceEventArgs eventArguments,
            bool bIsOutsideGraphArea, UserInteractiveObject item)
        {
            if (item.m_bUserInteraction == false) return false;

            if (item is AnnotationXY)
            {
                if ((item as AnnotationXY).m_bLimitInsideGraphMargins == false)
                {
                    bIsOutsideGraphArea = false;
                }
            }

            item.HandleUserInteractiveDeviceEvent(eventArguments, UserInteractiveDeviceEventType.ButtonDown,
                InteractionSource.Mouse, true, bIsOutsideGraphArea, false);

            if (item.m_eInteractionState != UserInteractiveObject.InteractionState.Idle)
            {
                if (m_ioCur.Mib == null
                    || (item is Band && (item as Band).m_bReserveMouseInteraction))
                {
                    m_ioCur.Mib = item;

                    if (m_mibIntLast != item)
                    {
                        SetInteractiveObjectToIdle(m_mibIntLast);
                    }
                    m_mibIntLast = item;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Also IO's
        /// </summary>
        protected bool HandleDeviceButtonDownOnLegendBoxScrollBars(
            LegendBoxBase legendBox,
            UserInteractiveDeviceEventArgs eventArguments, UserInteractiveDeviceEventType eventType,
            bool bIsOutsideGraphArea)
        {
            // Horizontal bar before vertical; the first bar to claim the button down wins and may
            // become the related bar.
            if (legendBox.m_horizontalScrollBar != null)
            {
                if (HandleDeviceButtonDownAction(eventArguments, bIsOutsideGraphArea, legendBox.m_horizontalScrollBar))
                {
                    if (legendBox.m_horizontalScrollBar.m_scrollBarSourceWhoControls == ScrollBarBase.ScrollBarSource.OwnSourceTypeFromOutsideController)
                    {
                        OwnerChart.m_mibScrollBarRelated = legendBox.m_horizontalScrollBar;
                    }
                    return true;
                }
            }
            if (legendBox.m_verticalScrollBar != null)
            {
                if (HandleDeviceButtonDownAction(eventArguments, bIsOutsideGraphArea, legendBox.m_verticalScrollBar))
                {
                    if (legendBox.m_verticalScrollBar.m_scrollBarSourceWhoControls == ScrollBarBase.ScrollBarSource.OwnSourceTypeFromOutsideController)
                    {
                        OwnerChart.m_mibScrollBarRelated = legendBox.m_verticalScrollBar;
                    }
                    return true;
                }
            }
            return false;
        }


        /// <summary>
        /// Also IO's
        /// </summary>
        protected bool HandleHorizontalScrollBarsDeviceButtonDown(
            UserInteractiveDeviceEventArgs eventArguments,
            UserInteractiveDeviceEventType eventType, bool bIsOutsideGraphArea)
        {
            // Scans bars from last to first and stops at the first one that claims the button
            // down.
            if ((m_ownerChart != null) && (OwnerChart.m_listHorizontalScrollBars != null))
            {
                int iCountOfIO = OwnerChart.m_listHorizontalScrollBars.Count;
                IList<HorizontalScrollBar> listToLoop = OwnerChart.m_listHorizontalScrollBars;

                for (int i = iCountOfIO - 1; i >= 0; i--)
                {
                    HorizontalScrollBar mibTmp = listToLoop[i];
                    if (HandleDeviceButtonDownAction(eventArguments, bIsOutsideGraphArea, mibTmp))
                    {
                        if (mibTmp.m_scrollBarSourceWhoControls == ScrollBarBase.ScrollBarSource.OwnSourceTypeFromOutsideController)
                        {
                            OwnerChart.m_mibScrollBarRelated = mibTmp;
                        }
                        return true;
                    }
                }

            }
             return false;
        }
        
        /// <summary>
        /// Also IO's
        /// </summary>
        protected bool HandleVerticalScrollBarsDeviceButtonDown(
            UserInteractiveDeviceEventArgs eventArguments,
            UserInteractiveDeviceEventType eventType, bool bIsOutsideGraphArea)
        {
            // Vertical version of the button down scan.
            if ((m_ownerChart != null) && (OwnerChart.m_listVerticalScrollBars != null))
            {
                int iCountOfIO = OwnerChart.m_listVerticalScrollBars.Count;
                IList<VerticalScrollBar> listToLoop = OwnerChart.m_listVerticalScrollBars;

                for (int i = iCountOfIO - 1; i >= 0; i--)
                {
                    VerticalScrollBar mibTmp = listToLoop[i];

                    if (HandleDeviceButtonDownAction(eventArguments, bIsOutsideGraphArea, mibTmp))
                    {
                        if (mibTmp.m_scrollBarSourceWhoControls == ScrollBarBase.ScrollBarSource.OwnSourceTypeFromOutsideController)
                        {
                            OwnerChart.m_mibScrollBarRelated = mibTmp;
                        }
                        return true;
                    }
                }

            }
            return false;
        }


        /// <summary>
        /// bExit collects whether the item was current. When the item handles the button up, it is
        /// set to idle unless interactedObjectFirst was true on entry; the flag is then cleared,
        /// bExit set, and the item becomes current if none is. So only the first handler in a scan
        /// keeps its state.
        /// </summary>
        protected virtual void HandleDeviceButtonUpAction(UserInteractiveDeviceEventArgs eventArguments,
            UserInteractiveDeviceEventType eventType, bool bIsOutsideGraphArea, 
            ref bool interactedObjectFirst, ref bool bExit, 
            UserInteractiveObject item)
        {
            if (item.m_bUserInteraction == false) return;

            bExit = bExit | (m_ioCur.Mib == (object)item);

            if (item.HandleUserInteractiveDeviceEvent(eventArguments, eventType, InteractionSource.Mouse, false, bIsOutsideGraphArea, false))
            {
                if (interactedObjectFirst == false)
                { 
                    SetInteractiveObjectToIdle(item);
                }

                interactedObjectFirst = false;
                bExit = true;
                if (m_ioCur.Mib == null)
                {
                    m_ioCur.Mib = item;
                }
            }         
        
        }

        #region Utilities

        /// <summary>
        /// Null is ignored. A non-idle object remembers its state as the previous one and goes
        /// idle. The changed flag is set even when the object was already idle. Axes, 3D axes,
        /// bands and XY series also reset their own interaction fields.
        /// </summary>
        protected static void SetInteractiveObjectToIdle(UserInteractiveObject mib)
        {
            if (mib == null)
            {
                return;
            }

            //
            // Set interaction state on last interacted object to idle
            // and remember the previous interaction state
            //
            if (mib.m_eInteractionState != UserInteractiveObject.InteractionState.Idle)
            {
                mib.m_ePrevInteractionState = mib.m_eInteractionState;
                mib.m_eInteractionState = UserInteractiveObject.InteractionState.Idle;
            }

            mib.m_bInteractionStateChanged = true;

            if (mib is AxisXYBase)
            {
                (mib as AxisXYBase).m_axisLinesBorderPattern = AxisXYBase.AxisLinesBorderPattern.PrevouslyUndetermined;
                (mib as AxisXYBase).followMouseState = AxisXYBase.FollowMouse.Undefined;
            }
            else if (mib is Axis3DBase)
            {
                (mib as Axis3DBase).m_eAxis3DPanGraphicsMode = Axis3DBase.Axis3DDirection.Undetermined;
                (mib as Axis3DBase).m_eAxis3DPanAxisDirection = Axis3DBase.Axis3DDirectionSpecific.Undetermined;
                (mib as Axis3DBase).m_bExceptThisAxisIgnoreScale = true;
            }            
            else if (mib is AnnotationBase)
            {
                (mib as AnnotationBase).m_bInteractionStateChanged = true;
            }
            else if (mib is Band)
            {
                (mib as Band).m_bReserveMouseInteraction = false;
            }
            else if (mib is SeriesBaseXY)
            {
                (mib as SeriesBaseXY).FreeDrawData(false);
            }

        }
        #endregion

        /// <summary>
        /// Idles and releases the current object, then idles the previous, mouse-down and last
        /// objects and drops all of them. The last mouse position becomes int.MinValue so the next
        /// move is never treated as a repeat.
        /// </summary>
        internal virtual void ResetUserInteractionState()
        {
            if (m_ioCur != null && m_ioCur.Mib is UserInteractiveObject)
            {
                UserInteractiveObject mibActive = m_ioCur.Mib as UserInteractiveObject;
                SetInteractiveObjectToIdle(mibActive);
                mibActive.HandleIOReleaseLogic();
                m_ioCur.Mib = null;
            }

            m_pnLastMouseMove = new PointInt(int.MinValue, int.MinValue);

            SetInteractiveObjectToIdle(m_objMouseInteractedOnPrevMouseMoveObject as UserInteractiveObject);
            SetInteractiveObjectToIdle(m_mibIntOnMouseDown);
            SetInteractiveObjectToIdle(m_mibIntLast);

            m_objMouseInteractedOnPrevMouseMoveObject = null;
            m_mibIntOnMouseDown = null;
            m_mibIntLast = null;
        }

        /// <summary>
        /// Reorders annotation ab in the view's annotation list by a context label that is compared
        /// with OrderChangeAction names. The list is copied, reordered and written back with each
        /// element cast to the view's annotation type. Examples with [A, B, C]: B with MoveFront
        /// gives [A, C, B]; C with SendToBack gives [C, A, B]; BringToFront moves to the end.
        /// </summary>
        internal void SetCellContextFromJustCreatedToNotJustCreated(AnnotationBase ab,
            String strCellContextLabel, ViewBase vThis)
        {
            List<AnnotationBase> listOfAnnotations = null;

            if (vThis is ViewXY.ViewXY)
            {
                ViewXY.ViewXY viewXY = (vThis as ViewXY.ViewXY);  

                int countOfAnnotations =
                    viewXY.m_listAnnotations != null ? viewXY.m_listAnnotations.Count : 0;

                listOfAnnotations = new List<AnnotationBase>(countOfAnnotations);
                
                for (int i = 0; i < countOfAnnotations; i++)
                {
                    listOfAnnotations.Add(viewXY.m_listAnnotations[i] as AnnotationBase);
                }
            }
            else if (vThis is ViewPolarBase)
            {
                ViewPolarBase viewPolar = (vThis as ViewPolarBase);
                int countOfAnnotations = viewPolar.m_listAnnotations.Count;
                listOfAnnotations = new List<AnnotationBase>(countOfAnnotations);

                for (int i = 0; i < countOfAnnotations; i++)
                {
                    listOfAnnotations.Add(viewPolar.m_listAnnotations[i] as AnnotationBase);
                }
            }
            else if (vThis is View3D.View3D)
            {
                View3D.View3D view3d = (vThis as View3D.View3D);
                int countOfAnnotations = view3d.m_listAnnotations.Count;
                listOfAnnotations = new List<AnnotationBase>(countOfAnnotations);

                for (int i = 0; i < countOfAnnotations; i++)
                {
                    listOfAnnotations.Add(view3d.m_listAnnotations[i] as AnnotationBase);
                }
            }
            else if (vThis is ViewPie3D.ViewPie3D)
            {
                ViewPie3D.ViewPie3D viewPie3d = (vThis as ViewPie3D.ViewPie3D);
                int countOfAnnotations = viewPie3d.m_listAnnotations != null ? viewPie3d.m_listAnnotations.Count : 0;
                listOfAnnotations = new List<AnnotationBase>(countOfAnnotations);

                for (int i = 0; i < countOfAnnotations; i++)
                {
                    listOfAnnotations.Add(viewPie3d.m_listAnnotations[i] as AnnotationBase);
                }
            }

            // Unknown view types and annotations not in the list leave everything unchanged.
            if (listOfAnnotations == null) return;
            
            int iAB = listOfAnnotations.IndexOf(ab);
            if (iAB < 0) return;

            #region Process it according to action type

            if (strCellContextLabel == OrderChangeAction.BringToFront.ToString())
            {
                listOfAnnotations.RemoveAt(iAB);
                listOfAnnotations.Add(ab);
            }
            else if (strCellContextLabel == OrderChangeAction.MoveBack.ToString())
            {
                // MoveBack and SendToBack do nothing for the first item, and MoveFront does
                // nothing for the last one.
                if (iAB > 0)
                {
                    listOfAnnotations.RemoveAt(iAB);
                    listOfAnnotations.Insert(iAB - 1, ab);
                }
            }
            else if (strCellContextLabel == OrderChangeAction.MoveFront.ToString())
            {
                if (iAB < listOfAnnotations.Count - 1)
                {
                    listOfAnnotations.RemoveAt(iAB);
                    listOfAnnotations.Insert(iAB + 1, ab);
                }
            }
            else if (strCellContextLabel == OrderChangeAction.SendToBack.ToString())
            {
                if (iAB > 0)
                {
                    listOfAnnotations.RemoveAt(iAB);
                    listOfAnnotations.Insert(0, ab);
                }
            }
            #endregion

            if (vThis is ViewXY.ViewXY)
            {
                ViewXY.ViewXY viewXY = (vThis as ViewXY.ViewXY);
                if (viewXY.m_listAnnotations != null)
                    viewXY.m_listAnnotations.Clear();
                for (int i = listOfAnnotations.Count, j = 0; j < i; j++)
                    viewXY.m_listAnnotations.Add(listOfAnnotations[j] as AnnotationXY);
            }
            else if (vThis is ViewPolarBase)
            {
                ViewPolarBase viewPolar = (vThis as ViewPolarBase);
                viewPolar.m_listAnnotations.Clear();
                for (int i = listOfAnnotations.Count, j = 0; j < i; j++)
                    viewPolar.m_listAnnotations.Add(listOfAnnotations[j] as AnnotationPolar);
            }
            else if (vThis is View3D.View3D)
            {
                View3D.View3D view3d = (vThis as View3D.View3D);                
                view3d.m_listAnnotations.Clear();
                for (int i = listOfAnnotations.Count, j = 0; j < i; j++)
                    view3d.m_listAnnotations.Add(listOfAnnotations[j] as Annotation3D);
            }
            else if (vThis is ViewPie3D.ViewPie3D)
            {
                ViewPie3D.ViewPie3D viewPie3d = (vThis as ViewPie3D.ViewPie3D);
                if(viewPie3d.m_listAnnotations!=null)
                    viewPie3d.m_listAnnotations.Clear();
                for (int i = listOfAnnotations.Count, j = 0; j < i; j++)
                    viewPie3d.m_listAnnotations.Add(listOfAnnotations[j] as Annotation3DPie);
            }
        }

        /// <summary>
        /// Any list change notifies the view, passing the list as the sender.
        /// </summary>
        protected virtual void ItemListChanged(object sender, ListChangedEventArgs e)
        {
            NotifyViewHasChanged(this, sender, 0u, "");
        }

        internal static RectangleRD GetLegendBoxDimensionsOneColumn(
                LightningChart.MethodForElementDimensionCalculation_LegendBox mmfecCalcDim,
                LegendBoxBase lbThis, 
                FastDimensionInfo fdiDimensionsThis, 
                string text)
        {
            // Column width is 4, plus checkbox width, twice its border and 4 when checkboxes show,
            // plus icon width and 4 when icons show, plus the truncated text width and 4. Example:
            // checkbox 12, border 1, icon 20, text 50.3 gives 4+18+24+54 = 100. The total width
            // only grows.
            RectangleRD recLocal = mmfecCalcDim(text, fdiDimensionsThis.m_iDimensionOfEntries);

            int iColumnWidth = 4;
            if (lbThis.m_bShowCheckboxes)
            {
                iColumnWidth +=
                    lbThis.m_iCheckboxWidth + (2 * lbThis.m_iCheckboxBorderWidth) + 4;
            }
            if (lbThis.m_bShowIcons)
            {
                iColumnWidth += lbThis.m_iLegendGraphicsWidth + 4;
            }

            iColumnWidth += (int)recLocal.Width + 4;
            
            if (fdiDimensionsThis.m_iDimensionTotalWidth < iColumnWidth)
            {
                fdiDimensionsThis.m_iDimensionTotalWidth = iColumnWidth;
            }

            return recLocal;
        }

        internal static void GetLegendBoxDimensionsFastCalc(LightningChart.MethodForElementDimensionCalculation_LegendBox mmfecCalcDim,
            string text, FastDimensionInfo fdiDimensionsThis,
            ref bool bNewLBTitle, ref int iLegendBoxTitleTotalCount)
        {
            // Counts the title and keeps the widest title width seen, truncated to whole units.
            iLegendBoxTitleTotalCount++;

            // Store dimension
            RectangleRD recLocal = mmfecCalcDim(text, fdiDimensionsThis.m_iDimensionOfTitle);
            if (recLocal.Width > fdiDimensionsThis.m_iDimensionTotalWidthTitle)
            {
                fdiDimensionsThis.m_iDimensionTotalWidthTitle = (int)recLocal.Width;
            }
            bNewLBTitle = true;
        }

        /// <summary>
        /// Sets the margins on the side where the legend box is positioned.
        /// </summary>
        /// <param name="iMarginLeft">Left margin</param>
        /// <param name="iMarginTop">Top margin</param>
        /// <param name="lbLegendBoxThis">LegendBox relied</param>
        internal void SetCustomMargins(int iMarginLeft, int iMarginTop, LegendBoxBase lbLegendBoxThis)
        {
            // Starts from the edges of the DIP rectangle and, for a visible legend box, replaces
            // the margin on its side(s). iMarginLeft serves as the horizontal value, and is also
            // used for the right side. iMarginTop serves as the vertical value, and is also used
            // for the bottom. Positions inside the graph change only top or bottom, except the
            // margin-centered ones.
            m_iMarginLeft = (int)m_rdmarginRectangleDip.Left;
            m_iMarginTop = (int)m_rdmarginRectangleDip.Top;
            m_iMarginRight = (int)m_rdmarginRectangleDip.Right;
            m_iMarginBottom = (int)m_rdmarginRectangleDip.Bottom;

            if (lbLegendBoxThis.m_bVisible == true)
            {
                if (lbLegendBoxThis.m_position == LegendBoxPosition.TopLeft)
                {
                    m_iMarginLeft = iMarginLeft;
                    m_iMarginTop = iMarginTop;
                }
                else if (lbLegendBoxThis.m_position == LegendBoxPosition.TopCenter)
                {
                    m_iMarginTop = iMarginTop;
                }
                else if (lbLegendBoxThis.m_position == LegendBoxPosition.TopRight)
                {
                    m_iMarginRight = iMarginLeft;
                    m_iMarginTop = iMarginTop;
                }
                else if (lbLegendBoxThis.m_position == LegendBoxPosition.BottomLeft)
                {
                    m_iMarginLeft = iMarginLeft;
                    m_iMarginBottom = iMarginTop;
                }
                else if (lbLegendBoxThis.m_position == LegendBoxPosition.BottomCenter)
                {
                    m_iMarginBottom = iMarginTop;
                }
                else if (lbLegendBoxThis.m_position == LegendBoxPosition.BottomRight)
                {
                    m_iMarginRight = iMarginLeft;
                    m_iMarginBottom = iMarginTop;
                }
                else if (lbLegendBoxThis.m_position == LegendBoxPosition.LeftCenter)
                {
                    m_iMarginLeft = iMarginLeft;
                }
                else if (lbLegendBoxThis.m_position == LegendBoxPosition.RightCenter)
                {
                    m_iMarginRight = iMarginLeft;
                }
                else if (lbLegendBoxThis.m_position == LegendBoxPosition.GraphTopLeft)
                {
                    m_iMarginTop = iMarginTop;
                }
                else if (lbLegendBoxThis.m_position == LegendBoxPosition.GraphTopCenter)
                {
                    m_iMarginTop = iMarginTop;
                }
                else if (lbLegendBoxThis.m_position == LegendBoxPosition.GraphTopRight)
                {
                    m_iMarginTop = iMarginTop;
                }
                else if (lbLegendBoxThis.m_position == LegendBoxPosition.GraphBottomLeft)
                {
                    m_iMarginBottom = iMarginTop;
                }
                else if (lbLegendBoxThis.m_position == LegendBoxPosition.GraphBottomCenter)
                {
                    m_iMarginBottom = iMarginTop;
                }
                else if (lbLegendBoxThis.m_position == LegendBoxPosition.GraphBottomRight)
                {
                    m_iMarginBottom = iMarginTop;
                }
                else if (lbLegendBoxThis.m_position == LegendBoxPosition.GraphLeftMarginCenter)
                {
                    m_iMarginLeft = iMarginLeft;
                }
                else if (lbLegendBoxThis.m_position == LegendBoxPosition.GraphRightMarginCenter)
                {
                    m_iMarginRight = iMarginLeft;
                }
            }

            // HandleMarginsChanged follows; with auto-sizing off it rebuilds m_margins from the
            // DIP rectangle.
            m_margins = new Padding(m_iMarginLeft, m_iMarginTop, m_iMarginRight, m_iMarginBottom);

            HandleMarginsChanged();
        }

        /// <summary>
        /// Hidden from the designer; returns the owner chart set through the base node.
        /// </summary>
        [Browsable(false)]
        public LightningChart OwnerChart
        {
            get
            {
                return m_ownerChart;
            }
        }
    }

    // CLASS : MarginsChangedEventArgs
    /// <summary>
    /// Provides data for the Margins Changed event.
    /// </summary>
    public class MarginsChangedEventArgs : EventArgs
    {
        /// <summary>
        /// new left margin in DIPs.
        /// </summary>
        /// <remarks>This doesn't have to be different from old value.</remarks>
        public int NewMarginLeft;
        /// <summary>
        /// old left margin in DIPs.
        /// </summary>
        /// <remarks>This doesn't have to be different from new value.</remarks>
        public int OldMarginLeft;
        /// <summary>
        /// new top margin in DIPs.
        /// </summary>
        /// <remarks>This doesn't have to be different from old value.</remarks>
        public int NewMarginTop;
        /// <summary>
        /// old top margin in DIPs.
        /// </summary>
        /// <remarks>This doesn't have to be different from new value.</remarks>
        public int OldMarginTop;
        /// <summary>
        /// new right margin in DIPs.
        /// </summary>
        /// <remarks>This doesn't have to be different from old value.</remarks>        
        public int NewMarginRight;
        /// <summary>
        /// old right margin in DIPs.
        /// </summary>
        /// <remarks>This doesn't have to be different from new value.</remarks>                
        public int OldMarginRight;
        /// <summary>
        /// new bottom margin in DIPs.
        /// </summary>
        /// <remarks>This doesn't have to be different from old value.</remarks>                
        public int NewMarginBottom;
        /// <summary>
        /// old bottom margin in DIPs.
        /// </summary>
        /// <remarks>This doesn't have to be different from new value.</remarks>                
        public int OldMarginBottom;        
    }
}
