/*
 * Provides the abstract base for chart views: it holds each view's margins, the margin area they
 * leave inside the view, and the routing of pointer-device events to interactive objects such as
 * axes, series, annotations, legend boxes and scroll bars. Margin changes go from the Margins
 * dependency property through CoerceMargins and OnMarginsPropertyChanged into the integer margin
 * fields. HandleMarginsChanged then has the subclass update and arrange before CalcMarginEffects
 * recomputes the margin area, and RaiseMarginsChanged later compares against stored old values.
 * HandleDeviceEvent sends each device event to a virtual handler by event type, and those handlers
 * use the shared Handle*Action helpers, which record the object that took the event in
 * m_interaction.hqqbf. Afterwards it moves focus and cursor state between the earlier and the new
 * claimed object and decides whether to call yspxn, with SetInteractiveObjectToIdle as the common
 * way to release an object.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Runtime.Serialization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Arction.RenderingDefinitions;
using Arction.Wpf.ChartingMVVM.Annotations;
using Arction.Wpf.ChartingMVVM.Axes;
using Arction.Wpf.ChartingMVVM.CommandHandling.Commands;
using Arction.Wpf.ChartingMVVM.CommandHandling.Core;
using Arction.Wpf.ChartingMVVM.CommandHandling.Extensions;
using Arction.Wpf.ChartingMVVM.DataCursor;
using Arction.Wpf.ChartingMVVM.Extensions;
using Arction.Wpf.ChartingMVVM.Helpers;
using Arction.Wpf.ChartingMVVM.Legends;
using Arction.Wpf.ChartingMVVM.Maps;
using Arction.Wpf.ChartingMVVM.SeriesRound;
using Arction.Wpf.ChartingMVVM.SeriesXY;
using Arction.Wpf.ChartingMVVM.TypeConverters;
using Arction.Wpf.ChartingMVVM.Views.View3D;
using Arction.Wpf.ChartingMVVM.Views.ViewPie3D;
using Arction.Wpf.ChartingMVVM.Views.ViewPolar;
using Arction.Wpf.ChartingMVVM.Views.ViewRound;
using Arction.Wpf.ChartingMVVM.Views.ViewXY;

namespace Arction.Wpf.ChartingMVVM.Views
{
    /// <summary>
    /// Abstract base for the concrete views; subclasses must supply GetZoomPadding, ArrangeLayout
    /// and UpdateMargins, and override the virtual device handlers to claim events.
    /// CreateInstanceCore throws, so Freezable cloning cannot produce copies of a view.
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(GeneralTypeConverter))]
    [Description("View base class.")]
    public abstract class ViewBase : ChartNode, IDDContainer
    {
        #region MarginsChanged event

        #region Delegates
#pragma warning disable 1591
        [Description("The delegate to use for handlers that receive the Margins changed event.")]
        public delegate void MarginsChangedEventHandler(object sender, MarginsChangedEventArgs e);
#pragma warning restore 1591
        #endregion

        /// <summary>
        /// Raised only from RaiseMarginsChanged, and only when at least one integer margin differs
        /// from its stored old value; the backing field is NonSerialized, so handlers are not
        /// written out with the view.
        /// </summary>
        [field: NonSerialized]
        [Category("Chart")]
        [Description("Margins changed.")]
        public event MarginsChangedEventHandler MarginsChanged;

        /// <summary>
        /// Compares the four current integer margins with their old copies; if any differs it
        /// notifies subscribers with both sets, then copies current into old and refreshes the
        /// scroll bars. Example: left goes from 80 to 100 with the rest unchanged, so the event
        /// carries OldMarginLeft 80 and NewMarginLeft 100, and a second call straight after does
        /// nothing.
        /// </summary>
        internal void RaiseMarginsChanged()
        {
            if ((((this.m_iOldMarginLeft != this.m_iMarginLeft) || (this.m_iOldMarginTop != this.m_iMarginTop)) || (this.m_iOldMarginRight != this.m_iMarginRight)) || (this.m_iOldMarginBottom != this.m_iMarginBottom))
            {
                if (this.MarginsChanged != null)
                {
                    MarginsChangedEventArgs e = new MarginsChangedEventArgs
                    {
                        NewMarginLeft = this.m_iMarginLeft,
                        OldMarginLeft = this.m_iOldMarginLeft,
                        NewMarginTop = this.m_iMarginTop,
                        OldMarginTop = this.m_iOldMarginTop,
                        NewMarginBottom = this.m_iMarginBottom,
                        OldMarginBottom = this.m_iOldMarginBottom,
                        NewMarginRight = this.m_iMarginRight,
                        OldMarginRight = this.m_iOldMarginRight
                    };
                    this.MarginsChanged(this, e);
                }
                // Old values are updated even when no handler is attached, so the next call
                // reports only changes made after this one.
                this.m_iOldMarginLeft = this.m_iMarginLeft;
                this.m_iOldMarginTop = this.m_iMarginTop;
                this.m_iOldMarginRight = this.m_iMarginRight;
                this.m_iOldMarginBottom = this.m_iMarginBottom;
                // Scroll bars are refreshed only after a real change, not on every call.
                this.RefreshScrollBars();
            }
        }

        /// <summary>
        /// Calls dcizk on each horizontal and then each vertical scroll bar of the chart that
        /// OwnerChart returns; it reads both collections from xmhzi, so that field must be set.
        /// </summary>
        internal void RefreshScrollBars()
        {
            foreach (HorizontalScrollBar bar in this.xmhzi.HorizontalScrollBars)
            {
                bar.dcizk();
            }
            foreach (VerticalScrollBar bar2 in this.xmhzi.VerticalScrollBars)
            {
                bar2.dcizk();
            }
        }

        #endregion

        /// <summary>
        /// Static count of views built so far; each constructor takes the current value as
        /// m_iViewID and then increments it, so IDs start at 0 and are not reused after disposal.
        /// </summary>
        private static int m_iViewItemsCount;
        /// <summary>
        /// Pixel size stored by SetViewSize and read through ViewSize; because it is NonSerialized,
        /// OnDeserialized resets it to 0, 0.
        /// </summary>
        [NonSerialized]
        private PointFloat m_pfViewSize = new PointFloat(0f, 0f);
        /// <summary>
        /// Padding a subclass reports for zoom operations; nothing in this class reads it.
        /// </summary>
        protected abstract Thickness GetZoomPadding();
        /// <summary>
        /// Called by HandleMarginsChanged right after UpdateMargins, so a subclass can lay out its
        /// parts against the updated margins.
        /// </summary>
        internal abstract void ArrangeLayout();
        /// <summary>
        /// Subclasses recompute their margins here; HandleMarginsChanged always passes false for
        /// force.
        /// </summary>
        internal abstract void UpdateMargins(bool force = false);
        /// <summary>
        /// Recomputes the margin area from m_margins and ViewSize without running the subclass
        /// steps that HandleMarginsChanged runs first.
        /// </summary>
        internal void UpdateMarginEffects()
        {
            this.CalcMarginEffects();
        }

        /// <summary>
        /// Runs the margin steps in a fixed order: subclass margins, subclass layout, then, when
        /// margins are not auto-sized, m_margins is rebuilt from m_rectMargins, and last the margin
        /// area. CalcMarginEffects has to come last because it reads m_margins.
        /// </summary>
        protected virtual void HandleMarginsChanged()
        {
            this.UpdateMargins(false);
            this.ArrangeLayout();
            // With auto-sizing off, m_rectMargins decides the margins, so any value written into
            // m_margins just before this call, as SetMarginsForLegendBox does, is replaced here.
            if (!this.m_bAutoSizeMargins)
            {
                this.m_margins = new Thickness((double) this.m_rectMargins.Left, (double) this.m_rectMargins.Top,
                    (double) this.m_rectMargins.Right, (double) this.m_rectMargins.Bottom);
            }

            this.CalcMarginEffects();
        }

        /// <summary>
        /// Picks the branch in HandleMarginsChanged; when true, m_margins is left as the subclass
        /// and the callers set it.
        /// </summary>
        internal bool m_bAutoSizeMargins;

        /// <summary>
        /// Per-view identifier taken from m_iViewItemsCount in the constructors; it is serialized
        /// with the view, so a deserialized view keeps its stored value.
        /// </summary>
        internal int m_iViewID = -1;
        /// <summary>
        /// Border that DrawMarginBorder outlines the margin area with; Dispose disposes it.
        /// </summary>
        internal ThinBorder m_tbMarginBorder;
        /// <summary>
        /// Margins as last applied; OnMarginsPropertyChanged stores the dependency property value
        /// here after scaling it by the chart's rdxmv and rdxmw and truncating to whole numbers.
        /// </summary>
        internal Thickness m_margins = cMargins;
        /// <summary>
        /// Integer copies of the margins used by drawing and the legend code; they start at the
        /// cMargins defaults 80, 30, 30, 60 for left, top, right and bottom.
        /// </summary>
        internal int m_iMarginLeft = (int) cMargins.Left;
        internal int m_iMarginRight = (int) cMargins.Right;
        internal int m_iMarginTop = (int) cMargins.Top;
        internal int m_iMarginBottom = (int) cMargins.Bottom;
        /// <summary>
        /// Previous margins compared by RaiseMarginsChanged; they start equal to the current ones,
        /// so nothing is reported until a margin actually changes.
        /// </summary>
        internal int m_iOldMarginLeft = (int) cMargins.Left;
        internal int m_iOldMarginRight = (int) cMargins.Right;
        internal int m_iOldMarginTop = (int) cMargins.Top;
        internal int m_iOldMarginBottom = (int) cMargins.Bottom;
        /// <summary>
        /// Area inside the margins, recomputed by CalcMarginEffects from ViewSize and m_margins.
        /// </summary>
        [NonSerialized]
        internal RectangleRD m_rectMarginArea;
        [NonSerialized]
        internal RectangleRD m_rectSecondary;
        internal string m_DebugString = "";

        /// <summary>
        /// Last position seen by MoveOnSameCoordinate; ResetInteractionState sets both axes to
        /// int.MinValue so the next move is not counted as a repeat.
        /// </summary>
        internal PointInt m_pnLastMouseMove = new PointInt(-1, -1);
        internal PointInt m_pnPrevMouseMove = new PointInt(-1, -1);
        /// <summary>
        /// Centre of m_rectMarginArea, recomputed together with it in CalcMarginEffects.
        /// </summary>
        [NonSerialized]
        protected PointFloat m_pfMarginCenter;
        /// <summary>
        /// Holds in hqqbf the object that has claimed the current device event; it is not
        /// serialized, so InitializeInteraction and OnDeserialized create it anew.
        /// </summary>
        [NonSerialized]
        internal UserInteractiveObjectInt m_interaction = new UserInteractiveObjectInt();

        /// <summary>
        /// Margins as a rectangle whose left and top are the left and top margins;
        /// HandleMarginsChanged and SetMarginsForLegendBox read the margins back from it.
        /// </summary>
        [NonSerialized]
        internal RectangleRD m_rectMargins;
        /// <summary>
        /// Reused list of queued text items, preallocated for 50 entries; InitializeInteraction
        /// replaces it and Dispose calls jdpbf on it.
        /// </summary>
        [NonSerialized]
        internal List<BatchTextDrawItem> m_batchTextItems = new List<BatchTextDrawItem>(50);

        /// <summary>
        /// Bit flags; InvalidateDrawData ORs dlyti into them and leaves the other bits as they are.
        /// </summary>
        [NonSerialized]
        internal ryebc m_dirtyFlags;

        [NonSerialized]
        internal ryebd m_updateFlags;

        /// <summary>
        /// Position stored by DeviceButtonDown from the chart's rdxmb.jdpdj(kgcqw).
        /// </summary>
        internal PointInt m_pnMouseDownCoord;
        /// <summary>
        /// Position stored the same way by DeviceButtonClicked, and through it by the base
        /// DeviceButtonDoubleClicked.
        /// </summary>
        internal PointInt m_pnMouseClickedCoord;
        /// <summary>
        /// Number of consecutive moves MoveOnSameCoordinate has seen at m_pnLastMouseMove; set back
        /// to 0 when the position changes.
        /// </summary>
        internal int m_iCountOfOnMouseMoveCoordOnSameLocation;
        /// <summary>
        /// Copy of the claimed object taken at the start of HandleDeviceEvent, used afterwards to
        /// tell whether focus passed to another object.
        /// </summary>
        [NonSerialized]
        internal object m_focusedObject;
        /// <summary>
        /// Object that took a button down or click and stays the target across later events until
        /// it is released or replaced; when another object takes over, SetInteractiveObjectToIdle
        /// is called on it.
        /// </summary>
        [NonSerialized]
        internal UserInteractiveObject m_activeObject;
        /// <summary>
        /// The active object as it was before the latest button down, click or double click; here
        /// only ResetInteractionState reads it, to idle it.
        /// </summary>
        [NonSerialized]
        internal UserInteractiveObject m_previousActiveObject;

        /// <summary>
        /// Result of PositionOverGraph for the latest event; the base PositionOverGraph returns
        /// false, so this stays false unless a subclass overrides that.
        /// </summary>
        protected bool m_bUserInteractiveDeviceIsOverGraph;

        /// <summary>
        /// Parameterless constructor for subclasses; it takes the next view ID and creates fresh
        /// interaction state, with no owner chart passed.
        /// </summary>
        protected ViewBase()
        {
            this.m_iViewID = m_iViewItemsCount++;
            this.InitializeInteraction();
        }

        /// <summary>
        /// Passes the owner to ChartNode, then takes the next ID and creates fresh interaction
        /// state.
        /// </summary>
        public ViewBase(LightningChart owner) : base(owner)
        {
            this.m_iViewID = m_iViewItemsCount++;
            this.InitializeInteraction();
        }

        /// <summary>
        /// Managed members are disposed only when disposing is true, but their references are
        /// cleared in both cases before the base class runs.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (this.m_interaction != null)
                {
                    this.m_interaction.Dispose();
                }
                if (this.m_batchTextItems != null)
                {
                    this.m_batchTextItems.jdpbf();
                }
                if (this.m_tbMarginBorder != null)
                {
                    this.m_tbMarginBorder.Dispose();
                }
            }
            this.m_tbMarginBorder = null;
            this.m_batchTextItems = null;
            this.m_activeObject = null;
            this.m_previousActiveObject = null;
            this.m_interaction = null;
            this.m_focusedObject = null;
            base.Dispose(disposing);
        }

        /// <summary>
        /// Draws the margin outline only when shesl on the border returns true. The eight points
        /// form four line segments in pairs: top, right, bottom, left. Right and bottom edges sit
        /// one pixel inside rdxkc and rdxkb minus the margin; for example rdxkc 800 with a right
        /// margin of 30 puts the right edge at x 769.
        /// </summary>
        internal void DrawMarginBorder()
        {
            if (this.m_tbMarginBorder.shesl())
            {
                // Anti-aliasing is turned off for the one-pixel outline and afterwards set to true
                // regardless of its earlier value.
                this.xmhzi.m_rd.EnableAntiAlias(false);
                Arction.RenderingEngine.DrawData dataIn = this.xmhzi.m_rd.MakeLineDrawData(new[]
                {
                    new PointFloat(this.m_iMarginLeft, this.m_iMarginTop),
                    new PointFloat(xmhzi.rdxkc - this.m_iMarginRight - 1, this.m_iMarginTop),
                    new PointFloat(xmhzi.rdxkc - this.m_iMarginRight - 1, this.m_iMarginTop),
                    new PointFloat(xmhzi.rdxkc - this.m_iMarginRight - 1,
                        this.xmhzi.rdxkb - this.m_iMarginBottom - 1),
                    new PointFloat(xmhzi.rdxkc - this.m_iMarginRight - 1,
                        this.xmhzi.rdxkb - this.m_iMarginBottom - 1),
                    new PointFloat(this.m_iMarginLeft, this.xmhzi.rdxkb - this.m_iMarginBottom - 1),
                    new PointFloat(this.m_iMarginLeft, this.xmhzi.rdxkb - this.m_iMarginBottom - 1),
                    new PointFloat(this.m_iMarginLeft, this.m_iMarginTop)
                }, true, 1f, LinePattern.Solid, 1, LineAntialias.None,
                    this.m_tbMarginBorder.xmidl.
                        ToArgb(),
                    LineJointMitering.EnableRounding, false, false);
                this.xmhzi.m_rd.DrawWithDrawData(dataIn);
                // The draw data is used once and disposed right after drawing.
                dataIn.Dispose();
                this.xmhzi.m_rd.EnableAntiAlias(true);
            }
        }


        #region OnDeserialized

        /// <summary>
        /// Runs after the fields are deserialized and recreates the NonSerialized objects and
        /// values this class relies on, which the serializer leaves null or default.
        /// </summary>
        [OnDeserialized]
        protected void OnDeserialized(StreamingContext context)
        {
            this.m_interaction = new UserInteractiveObjectInt();
            this.m_batchTextItems = new List<BatchTextDrawItem>(50);
            this.m_pfViewSize = new PointFloat(0f, 0f);
            this.m_rectMarginArea = new RectangleRD();
            this.m_rectSecondary = new RectangleRD();
            this.m_pfMarginCenter = new PointFloat();
        }


        #endregion

        #region OnDeserializing

        /// <summary>
        /// Runs before the fields are filled in and gives the view interaction objects during
        /// deserialization; OnDeserialized creates them again afterwards.
        /// </summary>
        [OnDeserializing]
        internal void OnDeserializing(StreamingContext context)
        {
            this.InitializeInteraction();
        }

        #endregion

        #region IDDContainer Members

        /// <summary>
        /// Forwards the interface call to the overridable FreeDrawData so subclasses can extend it.
        /// </summary>
        void IDDContainer.FreeDrawData()
        {
            this.FreeDrawData();
        }

        #endregion

        /// <summary>
        /// The base version only marks the draw data dirty; nothing is released here.
        /// </summary>
        internal virtual void FreeDrawData()
        {
            this.InvalidateDrawData();
        }

        internal virtual void InvalidateDrawData()
        {
            this.m_dirtyFlags |= ryebc.dlyti;
        }

        /// <summary>
        /// Empty hook for subclasses; the base does nothing before rendering.
        /// </summary>
        internal virtual void PrepareForRendering()
        {
        }

        /// <summary>
        /// Disposes the previous interaction object and clears the previous text list before
        /// creating new ones, so repeated calls do not keep old instances in use. Both constructors
        /// and OnDeserializing call it.
        /// </summary>
        internal virtual void InitializeInteraction()
        {
            if (this.m_interaction != null)
            {
                this.m_interaction.Dispose();
            }
            this.m_interaction = new UserInteractiveObjectInt();
            if (this.m_batchTextItems != null)
            {
                this.m_batchTextItems.jdpbf();
            }
            this.m_batchTextItems = new List<BatchTextDrawItem>(50);
        }

        /// <summary>
        /// Stores the given size only when the view has a chart and stores -1, -1 otherwise;
        /// CalcMarginEffects runs in both cases. With no chart and margins 80, 30, 30, 60, the
        /// margin area width comes out as -1 - 30 - 80 = -111.
        /// </summary>
        internal virtual void SetViewSize(int width, int height)
        {
            if (this.xmhzi != null)
            {
                this.m_pfViewSize = new PointFloat(width, height);
            }
            else
            {
                this.m_pfViewSize = new PointFloat(-1f, -1f);
            }
            this.CalcMarginEffects();
        }

        #region PositionOverGraph
        /// <summary>
        /// Hit test HandleDeviceEvent uses to set m_bUserInteractiveDeviceIsOverGraph; the base
        /// reports that the position is never over the graph.
        /// </summary>
        protected virtual bool PositionOverGraph(CoordXY coord)
        {
            return false;
        }
        #endregion

        #region Properties
        /// <summary>
        /// Gets the LightningChart-instance for the view.
        /// </summary>
        [Browsable(false)]
        public LightningChart OwnerChart
        {
            get
            {
                return this.xmhzi;
            }
        }


        /// <summary>
        /// Last size given to SetViewSize; CalcMarginEffects sizes the margin area from it.
        /// </summary>
        internal PointFloat ViewSize
        {
            [DebuggerStepThrough]
            get
            {
                return this.m_pfViewSize;
            }
        }

        /// <summary>
        /// Gets or sets margins between control's edges and for example
        /// graph area borders in DIPs. If using ViewXY, AxisLayout.AutoAdjustMargins must be disabled this to apply.
        /// This is a dependency property.
        /// </summary>
        [Category("Chart")]
        [Description(
            "Gets or sets margins between control's edges and for example graph area borders in DIPs. If using ViewXY, AxisLayout.AutoAdjustMargins must be disabled this to apply. This is a dependency property.")]
        public Thickness Margins
        {
            // Returns the dependency property value as set, not the scaled copy that
            // OnMarginsPropertyChanged keeps in m_margins.
            get
            {
                return (Thickness) this.GetValue(MarginsProperty);
            }
            // Setting goes through CoerceMargins and then OnMarginsPropertyChanged, which updates
            // all the internal margin fields.
            set
            {
                this.SetValue(MarginsProperty, value);
            }
        }
        #endregion

        /// <summary>
        /// Builds the margin area from m_margins and ViewSize, with the left and top margins as
        /// origin and the size reduced by both opposite margins. Example: a view of 800 by 600 with
        /// margins 80, 30, 30, 60 gives an area at 80, 30 sized 690 by 510; the centre is then
        /// taken from that rectangle.
        /// </summary>
        protected virtual void CalcMarginEffects()
        {
            this.m_rectMarginArea = new RectangleRD((float) this.m_margins.Left, (float) this.m_margins.Top,
                (float) (this.ViewSize.X - this.m_margins.Right - this.m_margins.Left),
                (float) (this.ViewSize.Y - this.m_margins.Bottom - this.m_margins.Top));
            this.m_pfMarginCenter =
                this.m_rectMarginArea.jdozv() / 2f +
                this.m_rectMarginArea.jdozo();
        }

        /// <summary>
        /// The base view has no data cursor, so RequiresDataCursorRefresh gets null and returns
        /// false.
        /// </summary>
        internal virtual DataCursor.DataCursor GetDataCursor()
        {
            return null;
        }

        /// <summary>
        /// True only for a cursor that exists, is visible and is not tracking in real time;
        /// HandleDeviceEvent uses it on moves to force a refresh.
        /// </summary>
        internal virtual bool RequiresDataCursorRefresh(DataCursor.DataCursor dataCursor)
        {
            return ((dataCursor != null) && dataCursor.m_bVisible) && !dataCursor.m_bRealtimeTracking;
        }

        /// <summary>
        /// Handles one pointer event and returns whether any handler took it. It wraps dispatch in
        /// the chart's rdxns counter under the rdxmj lock, sends the event to the virtual handler
        /// for its type, then reconciles focus between the earlier focused object and the newly
        /// claimed one, updates the cursor, and calls yspxn when a refresh is due.
        /// </summary>
        internal virtual bool HandleDeviceEvent(UserInteractiveDeviceEventArgs eventArgs,
            UserInteractiveDeviceEventType eventType, LightningChart chart)
        {
            // The event is ignored when jdpbu(false) is true and rdxmp is not wsfcw; this return
            // and the next happen before rdxns is incremented, so the counter stays balanced.
            if (this.xmhzi.jdpbu(false) && this.xmhzi.rdxmp != LightningChart.yvqed.wsfcw)
            {
                return false;
            }

            bool flag = false;


            // Without xmhzh there is nothing to route the event to, so false is returned.
            if(xmhzh == null)
            {
                return flag;
            }

            // Force chart refresh
            bool bUpdateChart = this.IsChartRefreshForced();

            // The earlier claim is captured before any handler can change hqqbf, so later code can
            // compare the old and new claimed objects.
            this.m_focusedObject = this.m_interaction.hqqbf;

            // rdxns counts events inside this method; the final refresh check reads it to hold
            // back a refresh while another event is still being handled.
            lock (xmhzi.rdxmj)
            {
                xmhzi.rdxns++;
            }

            // On a move, an object keeps its claim only while it is dragging, resizing, rotating
            // or in one of the selecting states; otherwise hqqbf is cleared so the move handlers
            // can pick whatever is under the pointer now. A claimed object that is not a
            // UserInteractiveObject is always cleared.
            if(m_interaction.hqqbf != null && eventType == UserInteractiveDeviceEventType.Moved)
            {
                UserInteractiveObject tmpMob = m_interaction.hqqbf as UserInteractiveObject;

                if (tmpMob != null)
                {
                    if (tmpMob.xmhzw != UserInteractiveObject.InteractionState.Drag &&
                        tmpMob.xmhzw != UserInteractiveObject.InteractionState.Resize &&
                        tmpMob.xmhzw != UserInteractiveObject.InteractionState.Rotate &&
                        tmpMob.xmhzw != UserInteractiveObject.InteractionState.Selecting &&
                        tmpMob.xmhzw != UserInteractiveObject.InteractionState.ContextMenuSelecting &&
                        tmpMob.xmhzw != UserInteractiveObject.InteractionState.OtherUserInteractiveDeviceButtonSelecting)
                    {
                        this.m_interaction.hqqbf = null;
                    }
                }
                else
                {
                    this.m_interaction.hqqbf = null;
                }
            }

            this.m_bUserInteractiveDeviceIsOverGraph = PositionOverGraph(eventArgs.Position);

            UserInteractiveObject mobFocusedPrev = this.m_focusedObject as UserInteractiveObject;
            UserInteractiveObject mobFocused = null;

            bool bRefreshWhenNotFocused = true;

            if ((eventType == UserInteractiveDeviceEventType.Moved))
            {
                if (UserInteractiveDeviceMoved(eventArgs, eventType, chart))
                {
                    flag = true;

                    if (this.m_interaction.hqqbf is UserInteractiveObject)
                    {
                        UserInteractiveObject mibHovered = this.m_interaction.hqqbf as UserInteractiveObject;
                        // Hovering an Idle object clears m_focusedObject; mobFocusedPrev was
                        // already read, so only later reads such as the MapItem comparison see the
                        // cleared value.
                        if (mibHovered.xmhzw == UserInteractiveObject.InteractionState.Idle)
                        {
                            this.m_focusedObject = null;
                        }
                        mibHovered.SetProperCursor();
                        // A set xmhzy on the hovered object makes the chart refresh.
                        if (mibHovered.xmhzy)
                        {
                            bUpdateChart = true;
                        }
                    }
                }

                // In an XY view, while svtcy is sxste and xmigg is set, every move refreshes the
                // chart.
                if (this.xmhzi.m_chartType == ChartType.XY && this.xmhzi.m_viewXY.svtcy == View2D.upnbc.sxste &&
                    this.xmhzi.m_viewXY.xmigg)
                {
                    bUpdateChart = true;
                }

                if (this.RequiresDataCursorRefresh(this.GetDataCursor()))
                {
                    bUpdateChart = true;
                }
            }
            else if (eventType == UserInteractiveDeviceEventType.ButtonDown)
            {
                // Each button event starts with nothing claimed, so only a handler that hits an
                // object sets hqqbf.
                this.m_interaction.hqqbf = null;
                // The active object is remembered before the handlers run, so
                // ResetInteractionState can idle it later.
                this.m_previousActiveObject = this.m_activeObject;

                if (DeviceButtonDown(eventArgs, eventType, chart))
                {
                    flag = true;

                    // Handled but nothing claimed: the old active object is released, clearing
                    // xmhzz on an annotation, and the active reference is dropped.
                    if (this.m_interaction.hqqbf == null)
                    {
                        SetInteractiveObjectToIdle(this.m_activeObject);
                        if (this.m_activeObject is AnnotationBase)
                        {
                            (this.m_activeObject as AnnotationBase).xmhzz = false;
                        }
                        this.m_activeObject = null;

                        if (this.xmhzi.m_chartType == ChartType.XY)
                        {
                            // XY views also refresh when svtcy is sxstf and xmigg is set.
                            bUpdateChart = bUpdateChart || (this.xmhzi.m_viewXY.svtcy == View2D.upnbc.sxstf && this.xmhzi.m_viewXY.xmigg);
                        }
                    }
                }
                else
                {
                    // Mouse down not handled by any graphics
                    this.m_activeObject = null;
                }
            }
            else if (eventType == UserInteractiveDeviceEventType.ButtonUp)
            {
                this.m_interaction.hqqbf = null;
                if (this.DeviceButtonUp(eventArgs, eventType, chart))
                {
                    flag = true;
                }
                else
                {
                    this.m_activeObject = null;
                }

                // For XY views, an svtcy of sxstg lets xmigg decide both the refresh and
                // bRefreshWhenNotFocused; svtcy is then set to sxstc whatever it was.
                if (this.xmhzi.m_chartType == ChartType.XY)
                {
                    ViewXY.ViewXY tmpView = this.xmhzi.m_viewXY;

                    if (tmpView.svtcy == View2D.upnbc.sxstg)
                    {
                        bUpdateChart = tmpView.xmigg;
                        bRefreshWhenNotFocused = bUpdateChart;
                    }

                    tmpView.svtcy = View2D.upnbc.sxstc;
                }

                // Series cursor data is unfrozen after both button up and click; the base
                // implementation does nothing.
                this.UnfreezeAllSeriesCursorData();

                // An object that is Idle after the release has its draw data freed through
                // FreeObjectDrawData, and so has the earlier focused object when it is Idle and no
                // longer the claimed one.
                if(this.m_interaction.hqqbf is UserInteractiveObject)
                {
                    UserInteractiveObject tmpMob = this.m_interaction.hqqbf as UserInteractiveObject;
                    if (tmpMob.xmhzw == UserInteractiveObject.InteractionState.Idle)
                    {
                        FreeObjectDrawData(tmpMob);
                    }
                }

                if (this.m_focusedObject != this.m_interaction.hqqbf && this.m_focusedObject is UserInteractiveObject)
                {
                    UserInteractiveObject mobFocusedPrevious = this.m_focusedObject as UserInteractiveObject;
                    if (mobFocusedPrevious.xmhzw == UserInteractiveObject.InteractionState.Idle)
                    {
                        FreeObjectDrawData(mobFocusedPrevious);
                    }
                }
            }
            else if (eventType == UserInteractiveDeviceEventType.ButtonClicked)
            {
                this.m_interaction.hqqbf = null;
                this.m_previousActiveObject = this.m_activeObject;
                if (this.DeviceButtonClicked(eventArgs, eventType, chart))
                {
                    // When the handler claimed another object, that object becomes active and gets
                    // the event arguments in xmiaa; an unhandled click drops the active object.
                    if (this.m_activeObject != this.m_interaction.hqqbf)
                    {
                        this.m_activeObject = this.m_interaction.hqqbf as UserInteractiveObject;
                    }
                    if (this.m_activeObject != null)
                    {
                        this.m_activeObject.xmiaa = eventArgs;
                    }
                    flag = true;
                }
                else
                {
                    this.m_activeObject = null;
                }

                this.UnfreezeAllSeriesCursorData();
            }
            else if (eventType == UserInteractiveDeviceEventType.ButtonDoubleClicked)
            {
                this.m_interaction.hqqbf = null;
                this.m_previousActiveObject = this.m_activeObject;
                if (this.DeviceButtonDoubleClicked(eventArgs, eventType, chart))
                {
                    // Unlike a click, the active object is replaced with the claim without
                    // comparison, and becomes null if the claimed object is not a
                    // UserInteractiveObject.
                    this.m_activeObject = this.m_interaction.hqqbf as UserInteractiveObject;
                    if (this.m_activeObject != null)
                    {
                        this.m_activeObject.xmiaa = eventArgs;
                    }
                    flag = true;
                }
                else
                {
                    this.m_activeObject = null;
                }
            }
            else if (eventType == UserInteractiveDeviceEventType.WheelScrolled)
            {
                this.m_interaction.hqqbf = null;
                // A handled wheel event always forces a refresh.
                if (this.WheelScrolled(eventArgs, chart))
                {
                    flag = true;
                    bUpdateChart = true;
                }
            }

            // Decremented before the focus and refresh logic, so the final check sees only other
            // events still in progress.
            lock (xmhzi.rdxmj)
            {
                xmhzi.rdxns--;
            }

            // When a handler took the event: legend box buttons are handled first and end the
            // method; otherwise focus passes from mobFocusedPrev to a newly claimed interactive
            // object, a MapItem refreshes when it differs from the earlier claim, and anything
            // else only updates the hover cursor.
            if (flag)
            {
                if (HandleLegendBoxButtons(m_interaction.hqqbf, eventType))
                {
                    // Moves refresh only when a refresh is already due; every other event type
                    // refreshes here.
                    if (bUpdateChart || eventType != UserInteractiveDeviceEventType.Moved)
                    {
                        yspxn(this, this, 0, "");
                    }

                    // The legend box decides whether the event is marked handled for the host.
                    if (this.m_interaction.hqqbf is LegendBoxBase)
                    {
                        LegendBoxBase mobHovered = this.m_interaction.hqqbf as LegendBoxBase;
                        eventArgs.Handled = mobHovered.m_bMouseEventHandled;
                    }

                    return true;
                }

                mobFocused = this.m_interaction.hqqbf as UserInteractiveObject;
                if (mobFocused != null)
                {
                    // Focus passed to another object: the old one is idled with IdleOver kept as
                    // its previous state, xfscn is called on it and its draw data is freed.
                    if (mobFocusedPrev != null && mobFocusedPrev != mobFocused)
                    {
                        bUpdateChart = bUpdateChart || mobFocusedPrev.xmhzy;

                        if (mobFocusedPrev.xmhzw != UserInteractiveObject.InteractionState.Idle)
                        {
                            SetInteractiveObjectToIdle(mobFocusedPrev);
                            mobFocusedPrev.xmhzx = UserInteractiveObject.InteractionState.IdleOver;
                        }
                        mobFocusedPrev.xfscn();
                        FreeObjectDrawData(mobFocusedPrev);
                    }

                    // When xfscn returns false for an annotation being resized or rotated, a
                    // button down calls edmoc on it.
                    if (!mobFocused.xfscn() && mobFocused is AnnotationBase)
                    {
                        AnnotationBase annBase = mobFocused as AnnotationBase;

                        if (annBase.xmhzw == UserInteractiveObject.InteractionState.Resize ||
                            annBase.xmhzw == UserInteractiveObject.InteractionState.Rotate)
                        {
                            if (eventType == UserInteractiveDeviceEventType.ButtonDown)
                            {
                                annBase.edmoc();
                            }
                        }
                    }

                    mobFocused.SetProperCursor();
                    // The refresh flag also takes in xmhzy of the focused object, and its draw
                    // data is freed only when a refresh will happen.
                    bUpdateChart = bUpdateChart || mobFocused.xmhzy;
                    if (bUpdateChart)
                    {
                        FreeObjectDrawData(mobFocused);
                    }
                }
                else if(m_interaction.hqqbf is MapItem)
                {
                    // A map item refreshes only when it differs from the object claimed before the
                    // event.
                    bUpdateChart = bUpdateChart | (m_interaction.hqqbf != m_focusedObject);
                }
                else
                {
                    // Nothing interactive was claimed: only the cursor changes, and the refresh
                    // follows bRefreshWhenNotFocused, which is true unless the XY button-up branch
                    // changed it.
                    this.UpdateHoverCursor(flag, mobFocused);
                    bUpdateChart = bUpdateChart || bRefreshWhenNotFocused;
                }
            }
            else if (mobFocusedPrev != null)
            {
                // Nothing took the event but an object had focus before: legend box buttons on it
                // are handled first; otherwise a refresh is forced, and the object is idled on a
                // move unless it is dragging, or on other events unless it is an annotation.
                if (HandleLegendBoxButtons(mobFocusedPrev, eventType))
                {
                    SetInteractiveObjectToIdle(mobFocusedPrev);
                    mobFocusedPrev.SetProperCursor();
                    if (mobFocusedPrev is LegendBoxBase)
                    {
                        LegendBoxBase legendPrev = mobFocusedPrev as LegendBoxBase;
                        eventArgs.Handled = legendPrev.m_bMouseEventHandled;
                    }
                    yspxn(this, this, 0, "");
                    return true;
                }

                bUpdateChart = true;
                if (eventType == UserInteractiveDeviceEventType.Moved &&
                    mobFocusedPrev.xmhzw != UserInteractiveObject.InteractionState.Drag)
                {
                    SetInteractiveObjectToIdle(mobFocusedPrev);
                }
                else if (!(mobFocusedPrev is AnnotationBase) && eventType != UserInteractiveDeviceEventType.Moved)
                {
                    SetInteractiveObjectToIdle(mobFocusedPrev);
                }

                if (mobFocusedPrev.xmhzy)
                {
                    FreeObjectDrawData(mobFocusedPrev);
                }
                mobFocusedPrev.xfscn();
                mobFocusedPrev.SetProperCursor();
            }
            else
            {
                // Nothing was handled and nothing had focus, so only the cursor is updated, with
                // no hovered object.
                this.UpdateHoverCursor(flag, mobFocused);
            }
            

            // Example: rdxjz is 1 and another event is still inside this method, so rdxns is 1 and
            // the refresh is skipped; with rdxjz 0 it goes ahead.
            if (bUpdateChart && this.xmhzi.jdpbu(false))
            {
                bUpdateChart = this.xmhzi.rdxjz == 0 || !(this.xmhzi.rdxns > 0);
            }
            // Also refreshes when jdpbu(false) and rdxmn are both true, even if no refresh was
            // otherwise due.
            if (bUpdateChart || this.xmhzi.jdpbu(false) && this.xmhzi.rdxmn)
            {
                this.yspxn(this, this, 0, "");
            }
           
            return flag;
        }

        #region Methods

        /// <summary>
        /// Hook called after button up and click; the base does nothing.
        /// </summary>
        internal virtual void UnfreezeAllSeriesCursorData()
        {
        }

        /// <returns>true if legend botton clicked</returns>
        private bool HandleLegendBoxButtons(object interactedObject, UserInteractiveDeviceEventType eventType)
        {
            // Only legend boxes qualify. xmics is checked before xmicr, so exactly one of cjwqe,
            // which gets the event type, or cjwqd is called.
            if (interactedObject is LegendBoxBase)
            {
                LegendBoxBase legendBase = interactedObject as LegendBoxBase;

                if (legendBase.xmics != null)
                {
                    legendBase.cjwqe(eventType);
                    return true;
                }
                if (legendBase.xmicr != null)
                {
                    legendBase.cjwqd();
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Picks the pointer cursor after an event. A handled event with a hovered object uses that
        /// object's cursor, except that an active XY series over an axis shows DragDrop, No or
        /// Default. Otherwise the active object decides, and with neither the view type decides.
        /// </summary>
        private void UpdateHoverCursor(bool handled, UserInteractiveObject hoveredObject)
        {
            if ((hoveredObject != null) && handled)
            {
                if (this.m_activeObject is SeriesBaseXY)
                {
                    SeriesBaseXY serieBaseXY = this.m_activeObject as SeriesBaseXY;
                    if (hoveredObject is AxisY)
                    {
                        AxisY axisY = hoveredObject as AxisY;

                        // DragDrop shows only for an axis other than the series' own xmiar that
                        // allows series drag and drop, has xmjpc equal to jlhko, and when dragging
                        // is not disabled on the series; otherwise No shows during a drag or
                        // selection and Default in other states.
                        if (axisY != serieBaseXY.xmiar && axisY.m_bAllowSeriesDragDrop &&
                            axisY.xmjpc == AxisXYBase.yfdiz.jlhko && !serieBaseXY.m_bDisableDragging)
                        {
                            this.SetChartCursor(MouseCursors.DragDrop);
                        }
                        else if (this.m_activeObject.xmhzw == UserInteractiveObject.InteractionState.Drag ||
                                 this.m_activeObject.xmhzw == UserInteractiveObject.InteractionState.Selecting)
                        {
                            this.SetChartCursor(MouseCursors.No);
                        }
                        else
                        {
                            this.SetChartCursor(MouseCursors.Default);
                        }
                    }
                    else if (hoveredObject is AxisX)
                    {
                        AxisX axisX = hoveredObject as AxisX;

                        // Same rule for X axes, compared against the series' xmiaq.
                        if (axisX != serieBaseXY.xmiaq && axisX.m_bAllowSeriesDragDrop &&
                            axisX.xmjpc == AxisXYBase.yfdiz.jlhko && !serieBaseXY.m_bDisableDragging)
                        {
                            this.SetChartCursor(MouseCursors.DragDrop);
                        }
                        else if (this.m_activeObject.xmhzw == UserInteractiveObject.InteractionState.Drag ||
                                 this.m_activeObject.xmhzw == UserInteractiveObject.InteractionState.Selecting)
                        {
                            this.SetChartCursor(MouseCursors.No);
                        }
                        else
                        {
                            this.SetChartCursor(MouseCursors.Default);
                        }
                    }
                    else
                    {
                        hoveredObject.SetProperCursor();
                    }
                }
                else
                {
                    hoveredObject.SetProperCursor();
                }
            }
            else if (this.m_activeObject != null)
            {
                // An Idle active object gets the default cursor; in any other state the object
                // picks its own.
                if (this.m_activeObject.xmhzw == UserInteractiveObject.InteractionState.Idle)
                {
                    this.SetChartCursor(MouseCursors.Default);
                }
                else
                {
                    this.m_activeObject.SetProperCursor();
                }
            }
            else if (this is ViewXY.ViewXY)
            {
                //If mouse is over View but isnt over any UserInteractiveObject e.P. Axis or Series, set the cursor style accordingly.
                ViewXY.ViewXY viewXY = this as ViewXY.ViewXY;

                // Zoom counts as enabled when either the left or the right button is set to zoom.
                bool bZoomEnabled = (viewXY.m_zoomPanOptions.m_mouseButtonActionLeft == UserInteractiveDeviceButtonAction.Zoom) ||
                                    (viewXY.m_zoomPanOptions.m_mouseButtonActionRight == UserInteractiveDeviceButtonAction.Zoom);

                bool bSetDefault = false;
                
                // cmsr is passed to bkiwp and bkiwq; a true result from either holds back the
                // Default cursor set below.
                ryeay cmsr = this.xmhzi.cslwc();
                
                //Zoom
                if (viewXY.svtcy == View2D.upnbc.sxste ||
                    (bZoomEnabled && hoveredObject == null)) // Mouse left the graph area and we are still zooming.
                {
                    bSetDefault = viewXY.bkiwp(cmsr);
                }
                //Pan
                if (!bSetDefault && (viewXY.svtcy == View2D.upnbc.sxsti) && viewXY.xmigs)
                {
                    bSetDefault = viewXY.bkiwq(cmsr);
                }

                // Default is applied only when neither check returned true and nothing is hovered.
                if (!bSetDefault && hoveredObject == null)
                {
                    this.SetChartCursor(MouseCursors.Default);
                }
            }
            else
            {
                if (this is ViewRoundBase)
                {
                    ViewRoundBase tmpView = this as ViewRoundBase;

                    // Round views pass the hovered object to jwocn to choose the cursor.
                    tmpView.jwocn(hoveredObject);
                }
                else if (this is View3D.View3D)
                {
                    View3D.View3D view3D = this as View3D.View3D;
                    // In 3D, xmini comes first with the Rotate cursor; otherwise a pan action in
                    // xmine gives Pan, another action gives Cross only when xmimk is not None and
                    // leaves the cursor as it is when it is, and no action gives Default.
                    if (view3D.xmini)
                    {
                        this.SetChartCursor(MouseCursors.Rotate);
                    }
                    else
                    {
                        if (view3D.xmine != UserInteractiveDeviceButtonAction3D.None)
                        {
                            if ((view3D.xmine == UserInteractiveDeviceButtonAction3D.Pan) ||
                                (view3D.xmine == UserInteractiveDeviceButtonAction3D.PanPrimaryXY) ||
                                (view3D.xmine == UserInteractiveDeviceButtonAction3D.PanPrimaryXZ) ||
                                (view3D.xmine == UserInteractiveDeviceButtonAction3D.PanPrimaryYZ))
                            {
                                this.SetChartCursor(MouseCursors.Pan);
                            }
                            else if (view3D.xmimk != ZoomBoxStyle.None)
                            {
                                this.SetChartCursor(MouseCursors.Cross);
                            }
                        }
                        else
                        {
                            this.SetChartCursor(MouseCursors.Default);
                        }
                    }
                }
                else if (this is ViewPie3D.ViewPie3D)
                {
                    ViewPie3D.ViewPie3D tmpView = this as ViewPie3D.ViewPie3D;
                    // Pie 3D follows the same order, but any action in xmine gives Pan.
                    if (tmpView.xmini)
                    {
                        this.SetChartCursor(MouseCursors.Rotate);
                    }
                    else
                    {
                        if (tmpView.xmine != UserInteractiveDeviceButtonAction3D.None)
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
            }
        }

        internal virtual void SetChartCursor(Cursor cursor)
        {
            //Set only if chart-instance exists and if cursors differ. This reduced flickering.
            if (this.xmhzi.jdpbu(false) &&
                xmhzi.Cursor != cursor &&
                this.xmhzi.m_chartOptions.m_bAllowInternalMouseCursorChange)
            {
                this.xmhzi.Cursor = cursor;
            }
        }

        /// <summary>
        /// A subclass returns true to make HandleDeviceEvent begin with a refresh already due.
        /// </summary>
        internal virtual bool IsChartRefreshForced()
        {
            return false;
        }

        /// <summary>
        /// Frees draw data only for XY series, round series and axes, passing false to the series;
        /// other types are left unchanged.
        /// </summary>
        private static void FreeObjectDrawData(UserInteractiveObject interactiveObject)
        {
            if (interactiveObject is SeriesBaseXY)
            {
                (interactiveObject as SeriesBaseXY).FreeDrawData(false);
            }
            else if (interactiveObject is SeriesBaseRound)
            {
                (interactiveObject as SeriesBaseRound).FreeDrawData(false);
            }
            else if (interactiveObject is AxisBase)
            {
                (interactiveObject as AxisBase).FreeDrawData();                
            }
        }

        /// <summary>
        /// The base move handler claims nothing; subclasses override it to test their own objects.
        /// </summary>
        protected virtual bool UserInteractiveDeviceMoved(UserInteractiveDeviceEventArgs eventArguments,
            UserInteractiveDeviceEventType eventType, LightningChart chart)
        {
            return false;
        }

        /// <summary>
        /// Returns true from the second repeated move at the same point onward. Example: last point
        /// 5, 5 and three moves at 10, 10: the count goes 0, 1, 2, so only the third returns true
        /// and sets the cursor to rdxsw when that is not null. The last point is stored on every
        /// call.
        /// </summary>
        protected bool MoveOnSameCoordinate(int iMouseX, int iMouseY)
        {
            bool bRet = false;
            if (iMouseX == m_pnLastMouseMove.X && iMouseY == m_pnLastMouseMove.Y)
            {
                m_iCountOfOnMouseMoveCoordOnSameLocation++;

                //If left chart view -> take mouseover-cursor away
                if (m_iCountOfOnMouseMoveCoordOnSameLocation >= 2)
                {
                    if (this.xmhzi.rdxsw != null)
                    {
                        this.SetChartCursor(this.xmhzi.rdxsw);
                    }

                    bRet = true;
                }
            }
            else
            {
                m_iCountOfOnMouseMoveCoordOnSameLocation = 0;
            }

            m_pnLastMouseMove.X = iMouseX;
            m_pnLastMouseMove.Y = iMouseY;

            return bRet;
        }

        /// <summary>
        /// Tries the legend box's horizontal scroll bar first, then its vertical one; the first
        /// that handles the move wins, and it is stored in the chart's rdxkv when its xmibe is
        /// aqoek.
        /// </summary>
        protected bool HandleDeviceMoveOnLegendBoxScrollBars(LegendBoxBase legendBox,
            UserInteractiveDeviceEventArgs eventArguments, bool bIsOutsideGraphArea)
        {
            if ((legendBox.m_horizontalScrollBar != null) &&
                this.HandleDeviceMoveAction(eventArguments, bIsOutsideGraphArea, legendBox.m_horizontalScrollBar))
            {
                if (legendBox.m_horizontalScrollBar.xmibe == ScrollBarBase.awoso.aqoek)
                {
                    this.xmhzi.rdxkv = legendBox.m_horizontalScrollBar;
                }
                return true;
            }
            if ((legendBox.m_verticalScrollBar != null) &&
                this.HandleDeviceMoveAction(eventArguments, bIsOutsideGraphArea, legendBox.m_verticalScrollBar))
            {
                if (legendBox.m_verticalScrollBar.xmibe == ScrollBarBase.awoso.aqoek)
                {
                    this.xmhzi.rdxkv = legendBox.m_verticalScrollBar;
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Walks the chart's horizontal scroll bars from last to first, skipping mibHandled, and
        /// stops at the first that handles the move, so later bars in the list get the first
        /// chance.
        /// </summary>
        protected virtual bool HandleHorizontalScrollBarsDeviceMove(UserInteractiveDeviceEventArgs eventArguments,
            bool bIsOutsideGraphArea, UserInteractiveObject mibHandled)
        {
            if ((this.xmhzh != null) && (this.xmhzi.m_listHorizontalScrollBars != null))
            {
                int count = this.xmhzi.m_listHorizontalScrollBars.Count;
                IList<HorizontalScrollBar> barsH = this.xmhzi.m_listHorizontalScrollBars;
                for (int i = count - 1; i >= 0; i--)
                {
                    HorizontalScrollBar item = barsH[i];
                    if (((mibHandled != item) &&
                         this.HandleDeviceMoveAction(eventArguments, bIsOutsideGraphArea, item)))
                    {
                        if (item.xmibe == ScrollBarBase.awoso.aqoek)
                        {
                            this.xmhzi.rdxkv = item;
                        }
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Vertical counterpart of HandleHorizontalScrollBarsDeviceMove, with the same reverse
        /// order and skip rule.
        /// </summary>
        protected virtual bool HandleVerticalScrollBarsDeviceMove(UserInteractiveDeviceEventArgs eventArguments,
            bool bIsOutsideGraphArea, UserInteractiveObject mibHandled)
        {
            if ((this.xmhzh != null) && (this.xmhzi.m_listVerticalScrollBars != null))
            {
                int count = this.xmhzi.m_listVerticalScrollBars.Count;
                IList<VerticalScrollBar> barsV = this.xmhzi.m_listVerticalScrollBars;
                for (int i = count - 1; i >= 0; i--)
                {
                    VerticalScrollBar item = barsV[i];
                    if (((mibHandled != item) &&
                         this.HandleDeviceMoveAction(eventArguments, bIsOutsideGraphArea, item)))
                    {
                        if (item.xmibe == ScrollBarBase.awoso.aqoek)
                        {
                            this.xmhzi.rdxkv = item;
                        }
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// The base records the pointer position from rdxmb.jdpdj(kgcqw), clears the claim and
        /// reports the event as unhandled.
        /// </summary>
        protected virtual bool DeviceButtonDown(UserInteractiveDeviceEventArgs eventArguments,
            UserInteractiveDeviceEventType eventType, LightningChart chart)
        {
            this.m_pnMouseDownCoord = this.xmhzi.rdxmb.jdpdj(ryebb.kgcqw);
            this.m_interaction.hqqbf = null;
            return false;
        }

        /// <summary>
        /// The base reports button up as unhandled, which makes HandleDeviceEvent drop the active
        /// object.
        /// </summary>
        protected virtual bool DeviceButtonUp(UserInteractiveDeviceEventArgs eventArguments,
            UserInteractiveDeviceEventType eventType, LightningChart chart)
        {
            return false;
        }

        /// <summary>
        /// Unlike the move and down helpers, every horizontal bar gets the button up, last to
        /// first, with no early stop, and rdxkv is cleared afterwards. mousedObjectFirst and exit
        /// are shared across bars by ref, as HandleDeviceButtonUpAction describes.
        /// </summary>
        protected void HandleHorizontalScrollBarsDeviceButtonUp(UserInteractiveDeviceEventArgs eventArguments,
            UserInteractiveDeviceEventType eventType, bool bIsOutsideGraphArea, ref bool mousedObjectFirst,
            ref bool exit)
        {
            if ((this.xmhzh != null) && (this.xmhzi.m_listHorizontalScrollBars != null))
            {
                int count = this.xmhzi.m_listHorizontalScrollBars.Count;

                IList<HorizontalScrollBar> barsH = this.xmhzi.m_listHorizontalScrollBars;

                for (int i = count - 1; i >= 0; i--)
                {
                    HorizontalScrollBar item = barsH[i];
                    this.HandleDeviceButtonUpAction(eventArguments, eventType, bIsOutsideGraphArea, ref mousedObjectFirst, ref exit, item);
                }
                this.xmhzi.rdxkv = null;
            }
        }

        /// <summary>
        /// Sends the button up to each existing legend scroll bar, horizontal first, clearing rdxkv
        /// after each.
        /// </summary>
        protected void HandleDeviceButtonUpOnLegendBoxScrollBars(LegendBoxBase legendBox,
            UserInteractiveDeviceEventArgs eventArguments, UserInteractiveDeviceEventType eventType,
            bool bIsOutsideGraphArea, ref bool mousedObjectFirst, ref bool exit)
        {
            if (legendBox.m_horizontalScrollBar != null)
            {
                this.HandleDeviceButtonUpAction(eventArguments, eventType, bIsOutsideGraphArea, ref mousedObjectFirst,
                    ref exit, legendBox.m_horizontalScrollBar);
                this.xmhzi.rdxkv = null;
            }
            if (legendBox.m_verticalScrollBar != null)
            {
                this.HandleDeviceButtonUpAction(eventArguments, eventType, bIsOutsideGraphArea, ref mousedObjectFirst,
                    ref exit, legendBox.m_verticalScrollBar);
                this.xmhzi.rdxkv = null;
            }
        }

        /// <summary>
        /// Vertical counterpart of HandleHorizontalScrollBarsDeviceButtonUp.
        /// </summary>
        protected void HandleVerticalScrollBarsDeviceButtonUp(UserInteractiveDeviceEventArgs eventArguments,
            UserInteractiveDeviceEventType eventType, bool bIsOutsideGraphArea, ref bool mousedObjectFirst,
            ref bool exit)
        {
            if ((this.xmhzh != null) && (this.xmhzi.m_listVerticalScrollBars != null))
            {
                int count = this.xmhzi.m_listVerticalScrollBars.Count;

                IList<VerticalScrollBar> barsV = this.xmhzi.m_listVerticalScrollBars;

                for (int i = count - 1; i >= 0; i--)
                {
                    VerticalScrollBar item = barsV[i];
                    this.HandleDeviceButtonUpAction(eventArguments, eventType, bIsOutsideGraphArea, ref mousedObjectFirst, ref exit, item);
                }
                this.xmhzi.rdxkv = null;
            }
        }

        /// <summary>
        /// The base click handler only records the position, taken from the chart passed in rather
        /// than from xmhzi.
        /// </summary>
        protected virtual bool DeviceButtonClicked(UserInteractiveDeviceEventArgs eventArguments,
            UserInteractiveDeviceEventType eventType, LightningChart chart)
        {
            this.m_pnMouseClickedCoord = chart.rdxmb.jdpdj(ryebb.kgcqw);
            return false;
        }

        /// <summary>
        /// Passes the click to each interactive horizontal bar, last to first; the first that
        /// leaves Idle is claimed and ends the search, and rdxkv is cleared only when no bar took
        /// the click.
        /// </summary>
        protected bool HandleHorizontalScrollBarsDeviceButtonClicked(UserInteractiveDeviceEventArgs eventArguments,
            UserInteractiveDeviceEventType eventType, bool bIsOutsideGraphArea)
        {
            if ((this.xmhzh != null) && (this.xmhzi.m_listHorizontalScrollBars != null))
            {
                int count = this.xmhzi.m_listHorizontalScrollBars.Count;
                IList<HorizontalScrollBar> barsH = this.xmhzi.m_listHorizontalScrollBars;
                for (int i = count - 1; i >= 0; i--)
                {
                    HorizontalScrollBar item = barsH[i];
                    if (item.m_bUserInteraction)
                    {
                        item.yspxp(eventArguments, eventType, ryeax.wrncf, true, bIsOutsideGraphArea, false);
                        if (item.xmhzw != UserInteractiveObject.InteractionState.Idle)
                        {
                            this.m_interaction.hqqbf = item;
                            return true;
                        }
                    }
                }
                this.xmhzi.rdxkv = null;
            }
            return false;
        }

        /// <summary>
        /// Checks the horizontal legend scroll bar before the vertical one; a bar that is not Idle
        /// after the click is claimed and the method returns true.
        /// </summary>
        protected bool HandleDeviceButtonClickedOnLegendBoxScrollBars(LegendBoxBase legendBox,
            UserInteractiveDeviceEventArgs eventArguments,
            UserInteractiveDeviceEventType eventType, bool bIsOutsideGraphArea)
        {
            bool flag = false;
            if ((legendBox.m_horizontalScrollBar != null) && legendBox.m_horizontalScrollBar.m_bUserInteraction)
            {
                legendBox.m_horizontalScrollBar.yspxp(eventArguments, eventType, ryeax.wrncf,
                    true, bIsOutsideGraphArea, false);
                if (legendBox.m_horizontalScrollBar.xmhzw != UserInteractiveObject.InteractionState.Idle)
                {
                    this.m_interaction.hqqbf = legendBox.m_horizontalScrollBar;
                    flag = true;
                }
                else
                {
                    this.xmhzi.rdxkv = null;
                }
            }
            if (flag)
            {
                return true;
            }
            if (legendBox.m_verticalScrollBar != null)
            {
                if (legendBox.m_verticalScrollBar.m_bUserInteraction)
                {
                    legendBox.m_verticalScrollBar.yspxp(eventArguments, eventType, ryeax.wrncf,
                        true, bIsOutsideGraphArea, false);
                    if (legendBox.m_verticalScrollBar.xmhzw != UserInteractiveObject.InteractionState.Idle)
                    {
                        this.m_interaction.hqqbf = legendBox.m_verticalScrollBar;
                        flag = true;
                    }
                }
                else
                {
                    this.xmhzi.rdxkv = null;
                }
            }
            if (flag)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Vertical counterpart of HandleHorizontalScrollBarsDeviceButtonClicked.
        /// </summary>
        protected bool HandleVerticalScrollBarsDeviceButtonClicked(UserInteractiveDeviceEventArgs eventArguments,
            UserInteractiveDeviceEventType eventType, bool bIsOutsideGraphArea)
        {
            if ((this.xmhzh != null) && (this.xmhzi.m_listVerticalScrollBars != null))
            {
                int count = this.xmhzi.m_listVerticalScrollBars.Count;
                IList<VerticalScrollBar> barsV = this.xmhzi.m_listVerticalScrollBars;
                for (int i = count - 1; i >= 0; i--)
                {
                    VerticalScrollBar item = barsV[i];
                    if (item.m_bUserInteraction)
                    {
                        item.yspxp(eventArguments, eventType, ryeax.wrncf, true, bIsOutsideGraphArea, false);
                        if (item.xmhzw != UserInteractiveObject.InteractionState.Idle)
                        {
                            this.m_interaction.hqqbf = item;
                            return true;
                        }
                    }
                }
                this.xmhzi.rdxkv = null;
            }
            return false;
        }


        /// <summary>
        /// Unless a subclass overrides it, a double click is handled as a click, so it also records
        /// m_pnMouseClickedCoord.
        /// </summary>
        protected virtual bool DeviceButtonDoubleClicked(UserInteractiveDeviceEventArgs eventArguments,
            UserInteractiveDeviceEventType eventType, LightningChart chart)
        {
            return this.DeviceButtonClicked(eventArguments, eventType, chart);
        }

        /// <summary>
        /// The base returns false, so HandleDeviceEvent neither marks the wheel event handled nor
        /// refreshes for it.
        /// </summary>
        public virtual bool WheelScrolled(UserInteractiveDeviceEventArgs eventArguments, LightningChart chart)
        {
            return false;
        }

        /// <summary>
        /// Sends a move to one object and reports whether it is involved. Objects with user
        /// interaction off are skipped. The first involved object claims hqqbf and keeps it against
        /// later ones in the same event; an Idle object holding the claim gives it up, except an
        /// annotation whose xmhzz is set.
        /// </summary>
        protected virtual bool HandleDeviceMoveAction(UserInteractiveDeviceEventArgs eventArguments,
            bool bIsOutsideGraphArea, UserInteractiveObject item)
        {
            bool flag = false;
            if (!item.m_bUserInteraction)
            {
                return false;
            }

            // An AnnotationXY not limited inside the graph margins always gets false for
            // bIsOutsideGraphArea.
            if (item is AnnotationXY && !((AnnotationXY) item).m_bLimitInsideGraphMargins)
            {
                bIsOutsideGraphArea = false;
            }

            item.yspxp(eventArguments, UserInteractiveDeviceEventType.Moved, ryeax.wrncf, true, bIsOutsideGraphArea, false);

            // Hover, drag, resize, rotate, the selecting states and Selected all count as
            // involved; Release is accepted by the next branch.
            if ((item.xmhzw == UserInteractiveObject.InteractionState.IdleOver) ||
                (item.xmhzw == UserInteractiveObject.InteractionState.Drag) || 
                (item.xmhzw == UserInteractiveObject.InteractionState.Resize) ||
                (item.xmhzw == UserInteractiveObject.InteractionState.Rotate) || 
                (item.xmhzw == UserInteractiveObject.InteractionState.Selecting) ||
                (item.xmhzw == UserInteractiveObject.InteractionState.ContextMenuSelecting) ||
                (item.xmhzw == UserInteractiveObject.InteractionState.OtherUserInteractiveDeviceButtonSelecting) ||
                (item.xmhzw == UserInteractiveObject.InteractionState.Selected))
            {
                flag = true;
                if (this.m_interaction.hqqbf == null)
                {
                    this.m_interaction.hqqbf = item;
                }
            }
            else if ((item.xmhzw == UserInteractiveObject.InteractionState.IdleOver) ||
                     (item.xmhzw == UserInteractiveObject.InteractionState.Release))
            {
                if (this.m_interaction.hqqbf == null)
                {
                    this.m_interaction.hqqbf = item;
                }
                flag = true;
            }
            else if (item.xmhzw == UserInteractiveObject.InteractionState.Idle && this.m_interaction.hqqbf == item)
            {
                if (item is AnnotationBase)
                {
                    if (!((item as AnnotationBase).xmhzz))
                    {
                        this.m_interaction.hqqbf = null;
                    }
                }
                else
                {
                    this.m_interaction.hqqbf = null;
                }
            }
            return flag;
        }

        /// <summary>
        /// Sends a button down to one object. An object that leaves Idle is claimed if nothing is
        /// claimed yet, or if it is a Band with xmiow set, which lets such a band replace an
        /// earlier claim. It becomes the active object, and a different earlier active object is
        /// idled first.
        /// </summary>
        protected virtual bool HandleDeviceButtonDownAction(UserInteractiveDeviceEventArgs eventArguments,
            bool bIsOutsideGraphArea, UserInteractiveObject item)
        {
            if (!item.m_bUserInteraction)
            {
                return false;
            }

            if (item is AnnotationXY && !((AnnotationXY) item).m_bLimitInsideGraphMargins)
            {
                bIsOutsideGraphArea = false;
            }
            
            item.yspxp(eventArguments, UserInteractiveDeviceEventType.ButtonDown, ryeax.wrncf,
                true, bIsOutsideGraphArea, false);
            if (item.xmhzw != UserInteractiveObject.InteractionState.Idle)
            {
                if ((this.m_interaction.hqqbf == null) || ((item is Band) && ((item as Band).xmiow)))
                {
                    this.m_interaction.hqqbf = item;

                    if (m_activeObject != item)
                    {
                        SetInteractiveObjectToIdle(this.m_activeObject);
                    }

                    this.m_activeObject = item;

                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Horizontal legend scroll bar first, then vertical; a bar that claims the event is stored
        /// in rdxkv when its xmibe is aqoek.
        /// </summary>
        protected bool HandleDeviceButtonDownOnLegendBoxScrollBars(LegendBoxBase legendBox, UserInteractiveDeviceEventArgs eventArguments,
            UserInteractiveDeviceEventType eventType, bool bIsOutsideGraphArea)
        {
            if ((legendBox.m_horizontalScrollBar != null) && this.HandleDeviceButtonDownAction(eventArguments, bIsOutsideGraphArea, legendBox.m_horizontalScrollBar))
            {
                if (legendBox.m_horizontalScrollBar.xmibe == ScrollBarBase.awoso.aqoek)
                {
                    this.xmhzi.rdxkv = legendBox.m_horizontalScrollBar;
                }
                return true;
            }
            if ((legendBox.m_verticalScrollBar != null) && this.HandleDeviceButtonDownAction(eventArguments, bIsOutsideGraphArea, legendBox.m_verticalScrollBar))
            {
                if (legendBox.m_verticalScrollBar.xmibe == ScrollBarBase.awoso.aqoek)
                {
                    this.xmhzi.rdxkv = legendBox.m_verticalScrollBar;
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Sends the button down to horizontal bars last to first; the first that claims ends the
        /// loop and is stored in rdxkv when in the aqoek state.
        /// </summary>
        protected bool HandleHorizontalScrollBarsDeviceButtonDown(UserInteractiveDeviceEventArgs eventArguments,
            UserInteractiveDeviceEventType eventType, bool bIsOutsideGraphArea)
        {
            if ((this.xmhzh != null) && (this.xmhzi.m_listHorizontalScrollBars != null))
            {
                int count = this.xmhzi.m_listHorizontalScrollBars.Count;
                IList<HorizontalScrollBar> barsH = this.xmhzi.m_listHorizontalScrollBars;
                for (int i = count - 1; i >= 0; i--)
                {
                    HorizontalScrollBar item = barsH[i];
                    if (this.HandleDeviceButtonDownAction(eventArguments, bIsOutsideGraphArea, item))
                    {
                        if (item.xmibe == ScrollBarBase.awoso.aqoek)
                        {
                            this.xmhzi.rdxkv = item;
                        }
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Vertical counterpart of HandleHorizontalScrollBarsDeviceButtonDown.
        /// </summary>
        protected bool HandleVerticalScrollBarsDeviceButtonDown(UserInteractiveDeviceEventArgs eventArguments,
            UserInteractiveDeviceEventType eventType, bool bIsOutsideGraphArea)
        {
            if ((this.xmhzh != null) && (this.xmhzi.m_listVerticalScrollBars != null))
            {
                int count = this.xmhzi.m_listVerticalScrollBars.Count;
                IList<VerticalScrollBar> barsV = this.xmhzi.m_listVerticalScrollBars;
                for (int i = count - 1; i >= 0; i--)
                {
                    VerticalScrollBar item = barsV[i];
                    if (this.HandleDeviceButtonDownAction(eventArguments, bIsOutsideGraphArea, item))
                    {
                        if (item.xmibe == ScrollBarBase.awoso.aqoek)
                        {
                            this.xmhzi.rdxkv = item;
                        }
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Sends a button up to one object, passing false as the fourth argument to yspxp, unlike
        /// the move, down and click paths. bExit turns true when this object held the claim or
        /// yspxp returns true. Only the first object returning true keeps its state; example: two
        /// bars both return true, so the first keeps its state and may claim, and the second is
        /// idled. If the caller passes interactedObjectFirst as false, even the first is idled.
        /// </summary>
        protected virtual void HandleDeviceButtonUpAction(UserInteractiveDeviceEventArgs eventArguments,
            UserInteractiveDeviceEventType eventType, bool bIsOutsideGraphArea,
            ref bool interactedObjectFirst, ref bool bExit, UserInteractiveObject item)
        {
            if (!item.m_bUserInteraction)
            {
                return;
            }
            bExit = bExit | (this.m_interaction.hqqbf == item);
            if (item.yspxp(eventArguments, eventType, ryeax.wrncf, false, bIsOutsideGraphArea,
                false))
            {
                if (!interactedObjectFirst)
                {
                    ViewBase.SetInteractiveObjectToIdle(item);
                }
                interactedObjectFirst = false;
                bExit = true;
                if (this.m_interaction.hqqbf == null)
                {
                    this.m_interaction.hqqbf = item;
                }
            }
        }

        /// <summary>
        /// Releases one object and ignores null. An object not already Idle has its current state
        /// copied into xmhzx and becomes Idle; xmhzy is set in every case, then type-specific
        /// fields are reset: axis states for XY and 3D axes, xmiow for bands, and draw data for XY
        /// series.
        /// </summary>
        protected static void SetInteractiveObjectToIdle(UserInteractiveObject mib)
        {
            if (mib == null)
            {
                return;
            }

            //If left the interacted object, set it to idle and redraw
            if (mib.xmhzw != UserInteractiveObject.InteractionState.Idle)
            {
                mib.xmhzx = mib.xmhzw;
                mib.xmhzw = UserInteractiveObject.InteractionState.Idle;
            }
            //Free drawdata so that mouse-interactive leftovers get cleared.
            mib.xmhzy = true;
            if (mib is AxisXYBase)
            {
                (mib as AxisXYBase).xmjlm = AxisXYBase.yfdjb.pqalj;
                (mib as AxisXYBase).xmjpc = AxisXYBase.yfdiz.jlhkn;
            }
            else if (mib is Axis3DBase)
            {
                (mib as Axis3DBase).xmjlm = Axis3DBase.jvjjz.wbvso;
                (mib as Axis3DBase).xmjll = Axis3DBase.jvjjy.rpkax;
                (mib as Axis3DBase).xmili = true;
            }
            else if (mib is AnnotationBase)
            {
                (mib as AnnotationBase).xmhzy = true;
            }
            else if (mib is Band)
            {
                (mib as Band).xmiow = false;
            }
            else if (mib is SeriesBaseXY)
            {
                (mib as SeriesBaseXY).FreeDrawData(false);
            }
        }

        #endregion // Methods

        /// <summary>
        /// Drops all interaction state: the claimed object is idled, gets xfscn and loses the
        /// claim, then the focused, previous active and active objects are idled and cleared.
        /// m_pnLastMouseMove becomes int.MinValue on both axes so the next move is not treated as a
        /// repeat.
        /// </summary>
        internal virtual void ResetInteractionState()
        {
            if (this.m_interaction != null)
            {
                UserInteractiveObject mib = this.m_interaction.hqqbf as UserInteractiveObject;
                if (mib != null)
                {
                    ViewBase.SetInteractiveObjectToIdle(mib);
                    mib.xfscn();
                    this.m_interaction.hqqbf = null;
                }
            }
            this.m_pnLastMouseMove = new PointInt(-2147483648, -2147483648);
            ViewBase.SetInteractiveObjectToIdle(this.m_focusedObject as UserInteractiveObject);
            ViewBase.SetInteractiveObjectToIdle(this.m_previousActiveObject);
            ViewBase.SetInteractiveObjectToIdle(this.m_activeObject);
            this.m_focusedObject = null;
            this.m_previousActiveObject = null;
            this.m_activeObject = null;
        }

        /// <summary>
        /// Reorders the annotation list of the given view, which need not be this one. The list is
        /// copied, reordered by matching action against OrderChangeAction names, and written back
        /// into the view's list. Other view types and an annotation not in the list leave
        /// everything unchanged.
        /// </summary>
        internal void ChangeAnnotationOrder(AnnotationBase annotation, string action, ViewBase view)
        {
            System.Collections.Generic.List<AnnotationBase> list = null;
            int index;
            if (view is ViewXY.ViewXY)
            {
                ViewXY.ViewXY ixy = view as ViewXY.ViewXY;
                // XY and Pie 3D views treat a missing annotation list as empty.
                int num2 = ixy.m_listAnnotations != null ? ixy.m_listAnnotations.Count : 0;
                list = new System.Collections.Generic.List<AnnotationBase>(num2);
                for (int i = 0; i < num2; i++)
                {
                    list.Add((AnnotationBase) ixy.m_listAnnotations[i]);
                }
            }
            else if (view is ViewPolarBase)
            {
                ViewPolarBase tmpPolViewBase = view as ViewPolarBase;
                int num2 = tmpPolViewBase.m_listAnnotations.Count;
                list = new System.Collections.Generic.List<AnnotationBase>(num2);
                for (int i = 0; i < num2; i++)
                {
                    list.Add((AnnotationBase) tmpPolViewBase.m_listAnnotations[i]);
                }
            }
            else if (view is View3D.View3D)
            {
                View3D.View3D tmpView = view as View3D.View3D;
                int count = tmpView.m_listAnnotations.Count;
                list = new System.Collections.Generic.List<AnnotationBase>(count);
                for (int i = 0; i < count; i++)
                {
                    list.Add((AnnotationBase) tmpView.m_listAnnotations[i]);
                }
            }
            else if (view is ViewPie3D.ViewPie3D)
            {
                ViewPie3D.ViewPie3D tmpPieView = view as ViewPie3D.ViewPie3D;
                int num2 = tmpPieView.m_listAnnotations != null ? tmpPieView.m_listAnnotations.Count : 0;
                list = new System.Collections.Generic.List<AnnotationBase>(num2);
                for (int i = 0; i < num2; i++)
                {
                    list.Add((AnnotationBase) tmpPieView.m_listAnnotations[i]);
                }
            }

            if (list == null)
            {
                return;
            }
            index = list.IndexOf(annotation);
            if (index < 0)
            {
                return;
            }
            // Example with A, B, C: BringToFront on A gives B, C, A; MoveBack on C gives A, C, B;
            // MoveFront on A gives B, A, C; SendToBack on C gives C, A, B. Moves past either end
            // are ignored.
            if (action == OrderChangeAction.BringToFront.ToString())
            {
                list.RemoveAt(index);
                list.Add(annotation);
            }
            else if (action == OrderChangeAction.MoveBack.ToString())
            {
                if (index > 0)
                {
                    list.RemoveAt(index);
                    list.Insert(index - 1, annotation);
                }
            }
            else if (action == OrderChangeAction.MoveFront.ToString())
            {
                if (index < (list.Count - 1))
                {
                    list.RemoveAt(index);
                    list.Insert(index + 1, annotation);
                }
            }
            else if (action == OrderChangeAction.SendToBack.ToString())
            {
                if (index > 0)
                {
                    list.RemoveAt(index);
                    list.Insert(0, annotation);
                }
            }
            // The view's list is cleared and refilled in the new order even when the action
            // changed nothing or was not recognised, with each item cast to the view's own
            // annotation type.
            if (view is ViewXY.ViewXY)
            {
                ViewXY.ViewXY ixy = view as ViewXY.ViewXY;
                if (ixy.m_listAnnotations != null)
                {
                    ixy.m_listAnnotations.Clear();
                }
                int num = list.Count;
                for (int i = 0; i < num; i++)
                {
                    ixy.m_listAnnotations.Add((list[i] as AnnotationXY));
                }
            }
            else if (view is ViewPolarBase)
            {
                ViewPolarBase tmpPolViewBase = view as ViewPolarBase;
                tmpPolViewBase.m_listAnnotations.Clear();
                int num = list.Count;
                for (int i = 0; i < num; i++)
                {
                    tmpPolViewBase.m_listAnnotations.Add((list[i] as AnnotationPolar));
                }
            }
            else if (view is View3D.View3D)
            {
                View3D.View3D tmpView = view as View3D.View3D;
                tmpView.m_listAnnotations.Clear();
                int num = list.Count;
                for (int i = 0; i < num; i++)
                {
                    tmpView.m_listAnnotations.Add((list[i] as Annotation3D));
                }
            }
            else if (view is ViewPie3D.ViewPie3D)
            {
                ViewPie3D.ViewPie3D tmpPieView = view as ViewPie3D.ViewPie3D;
                if (tmpPieView.m_listAnnotations != null)
                {
                    tmpPieView.m_listAnnotations.Clear();
                }
                int num = list.Count;
                for (int i = 0; i < num; i++)
                {
                    tmpPieView.m_listAnnotations.Add((list[i] as Annotation3DPie));
                }
            }
        }

        #region ItemListChanged

        /// <summary>
        /// When the sender is the X axis list of an XY view, cjeln is called on each axis's
        /// m_triggering; every list change then calls yspxn with the sender.
        /// </summary>
        protected virtual void ItemListChanged(object sender, ListChangedEventArgs e)
        {
            //If AxisX-list changed, maybe axis cooefficients must be update e.g. grid.
            if (this is ViewXY.ViewXY)
            {
                ViewXY.ViewXY viewXY = this as ViewXY.ViewXY;
                if (sender == viewXY.m_listXAxes)
                {
                    IList<AxisX> axesX = viewXY.m_listXAxes;
                    if (axesX != null)
                    {
                        foreach (AxisX axis in axesX)
                        {
                            if (axis.m_triggering != null)
                            {
                                axis.m_triggering.cjeln();
                            }
                        }
                    }
                }
            }

            this.yspxn(this, sender, 0, "");
        }

        /// <summary>
        /// Measures one legend item and widens layout.unjna to fit it: 4, plus xmide, twice xmico
        /// and 4 with checkboxes, plus xmicp and 4 with icons, plus the truncated text width and 4.
        /// Example: no checkbox or icon and text 50.7 wide gives 58; the stored width only grows.
        /// Returns the measured text rectangle as is.
        /// </summary>
        internal static RectangleRD MeasureLegendItemText(LightningChart.yvqdy measureText, LegendBoxBase legendBox, ryecj layout, string text)
        {
            RectangleRD textSize = measureText(text, layout.unjnf);
            int num = 4;
            if (legendBox.m_bShowCheckboxes)
            {
                num += legendBox.xmide + (legendBox.xmico*2) + 4;
            }
            if (legendBox.m_bShowIcons)
            {
                num += legendBox.xmicp + 4;
            }
            num += ((int) textSize.Width) + 4;
            if (layout.unjna < num)
            {
                layout.unjna = num;
            }
            return textSize;
        }

        /// <summary>
        /// Counts one more title, sets hasTitle, and keeps the widest title width seen so far in
        /// layout.unjnd, truncated to an int.
        /// </summary>
        internal static void MeasureLegendTitleText(LightningChart.yvqdy measureText, string text, ryecj layout, ref bool hasTitle,
            ref int titleCount)
        {
            titleCount++;
            RectangleRD textSize = measureText(text, layout.unjne);
            if (textSize.Width > layout.unjnd)
            {
                layout.unjnd = (int) textSize.Width;
            }
            hasTitle = true;
        }

        #endregion

        #region Margins

        /// <summary>
        /// Starts from the margins in m_rectMargins and, for a visible legend box, replaces the
        /// sides its position borders with width or height; TopRight, for example, sets right to
        /// width and top to height while left and bottom keep their values. Graph positions change
        /// one side only. The result becomes m_margins and goes through HandleMarginsChanged.
        /// </summary>
        internal void SetMarginsForLegendBox(int width, int height, LegendBoxBase legendBox)
        {
            this.m_iMarginLeft = (int) this.m_rectMargins.Left;
            this.m_iMarginTop = (int) this.m_rectMargins.Top;
            this.m_iMarginRight = (int) this.m_rectMargins.Right;
            this.m_iMarginBottom = (int) this.m_rectMargins.Bottom;
            if (legendBox.m_bVisible)
            {
                switch (legendBox.m_position)
                {
                    case LegendBoxPosition.TopLeft:
                        this.m_iMarginLeft = width;
                        this.m_iMarginTop = height;
                        break;

                    case LegendBoxPosition.TopCenter:
                        this.m_iMarginTop = height;
                        break;

                    case LegendBoxPosition.TopRight:
                        this.m_iMarginRight = width;
                        this.m_iMarginTop = height;
                        break;

                    case LegendBoxPosition.BottomLeft:
                        this.m_iMarginLeft = width;
                        this.m_iMarginBottom = height;
                        break;

                    case LegendBoxPosition.BottomCenter:
                        this.m_iMarginBottom = height;
                        break;

                    case LegendBoxPosition.BottomRight:
                        this.m_iMarginRight = width;
                        this.m_iMarginBottom = height;
                        break;

                    case LegendBoxPosition.LeftCenter:
                        this.m_iMarginLeft = width;
                        break;

                    case LegendBoxPosition.RightCenter:
                        this.m_iMarginRight = width;
                        break;

                    case LegendBoxPosition.GraphTopLeft:
                    case LegendBoxPosition.GraphTopCenter:
                    case LegendBoxPosition.GraphTopRight:
                        this.m_iMarginTop = height;
                        break;

                    case LegendBoxPosition.GraphBottomLeft:
                    case LegendBoxPosition.GraphBottomCenter:
                    case LegendBoxPosition.GraphBottomRight:
                        this.m_iMarginBottom = height;
                        break;

                    case LegendBoxPosition.GraphLeftMarginCenter:
                        this.m_iMarginLeft = width;
                        break;

                    case LegendBoxPosition.GraphRightMarginCenter:
                        this.m_iMarginRight = width;
                        break;
                }
            }
            this.m_margins = new Thickness((double) this.m_iMarginLeft, (double) this.m_iMarginTop,
                (double) this.m_iMarginRight, (double) this.m_iMarginBottom);
            this.HandleMarginsChanged();
        }

        /// <summary>
        /// Change callback for Margins: scales left and right by rdxmv and top and bottom by rdxmw,
        /// using 1 without a chart, truncates to integers and rebuilds every margin field. Example:
        /// 80, 30, 30, 60 with both factors 1.25 gives 100, 37, 37, 75, since 37.5 truncates to 37.
        /// </summary>
        internal static void OnMarginsPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ViewBase viewBase = (ViewBase) d;
            Thickness newValue = (Thickness) e.NewValue;
            // The comparison is with the scaled m_margins, so with factors other than 1 setting
            // the same value again is not skipped.
            if (viewBase.m_margins == newValue)
            {
                return;
            }
            float num = viewBase.xmhzi != null ? viewBase.xmhzi.rdxmv : 1f;
            float num2 = viewBase.xmhzi != null ? viewBase.xmhzi.rdxmw : 1f;
            viewBase.m_margins = new Thickness(newValue.Left*num, newValue.Top*num2,
                newValue.Right*num, newValue.Bottom*num2);
            viewBase.m_iMarginLeft = (int) viewBase.m_margins.Left;
            viewBase.m_iMarginRight = (int) viewBase.m_margins.Right;
            viewBase.m_iMarginTop = (int) viewBase.m_margins.Top;
            viewBase.m_iMarginBottom = (int) viewBase.m_margins.Bottom;
            viewBase.m_rectMargins = new RectangleRD((float) viewBase.m_iMarginLeft, (float) viewBase.m_iMarginTop,
                (float) (viewBase.m_iMarginRight - viewBase.m_iMarginLeft),
                (float) (viewBase.m_iMarginBottom - viewBase.m_iMarginTop));
            // m_margins is rebuilt from the integers so it holds whole numbers.
            viewBase.m_margins = new Thickness((double) viewBase.m_iMarginLeft, (double) viewBase.m_iMarginTop,
                (double) viewBase.m_iMarginRight, (double) viewBase.m_iMarginBottom);
            if (viewBase.xmhzi.jdpbu(false))
            {
                viewBase.xmhzi.cslqd(); //must call because min-margins may have been changed
                // The chart's minimum size is the sum of opposite margins converted from pixels to
                // DIPs; left 100 and right 37 give a minimum width of 137 pixels in DIPs.
                viewBase.xmhzi.MinWidth =
                    DpiHelper.PxToDip((float) (viewBase.m_iMarginLeft + viewBase.m_iMarginRight), true);
                viewBase.xmhzi.MinHeight =
                    DpiHelper.PxToDip((float) (viewBase.m_iMarginTop + viewBase.m_iMarginBottom), false);
            }
            // Once the internal fields are set, the margin steps run and then ckvgs is called with
            // 512u.
            viewBase.HandleMarginsChanged();
            viewBase.ckvgs(512u, null);
        }

        /// <summary>
        /// Clamps each negative side to zero and keeps the others, so -5, 10, 20, -1 becomes 0, 10,
        /// 20, 0; it runs before OnMarginsPropertyChanged sees the value.
        /// </summary>
        internal static object CoerceMargins(DependencyObject d, object value)
        {
            Thickness thickness = (Thickness) value;
            if (thickness.Left < 0.0)
            {
                thickness.Left = 0.0;
            }
            if (thickness.Right < 0.0)
            {
                thickness.Right = 0.0;
            }
            if (thickness.Top < 0.0)
            {
                thickness.Top = 0.0;
            }
            if (thickness.Bottom < 0.0)
            {
                thickness.Bottom = 0.0;
            }
            return thickness;
        }

        /// <summary>
        /// A change callback that does nothing.
        /// </summary>
        internal static void IgnorePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
        }

        /// <summary>
        /// Registered through ChartNode.ckvgk with the default 80, 30, 30, 60, the same as
        /// cMargins, together with the change and coerce callbacks.
        /// </summary>
        public static readonly DependencyProperty MarginsProperty =
            ChartNode.ckvgk<Thickness, ViewBase>("Margins", new Thickness(80.0, 30.0, 30.0, 60.0),
                new PropertyChangedCallback(OnMarginsPropertyChanged), new ChartNode.mowsf(CoerceMargins), null);

        #endregion

        #region Dependency property handling

        /// <summary>
        /// Default margins read by the instance field initializers; being static, it is set before
        /// any instance is created.
        /// </summary>
        protected static Thickness cMargins = new Thickness(80.0, 30.0, 30.0, 60.0);

        /// <summary>
        /// Freezable requires this factory method; throwing means views cannot be copied through
        /// Freezable cloning.
        /// </summary>
        protected override Freezable CreateInstanceCore()
        {
            throw new Exception("CreateInstanceCore() not supported.");
        }

        #endregion
    }
}
