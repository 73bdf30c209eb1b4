/*
 * Provides the state and behaviour that all chart event markers share: a label, a symbol of the
 * generic node type, and a pixel offset. The label and offset are built at construction and
 * rebuilt whenever they are set to null. Dependency property callbacks pass new values to the
 * internal fields through the Set methods and then raise a chart change notification. Screen
 * rectangles cached from the last draw drive hit testing. The drag overrides add an offset, fixed
 * when the drag starts, to each pointer position so the marker keeps its grab point. FreeDrawData,
 * Dispose and SetOwner cascade to the child objects.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using Arction.RenderingDefinitions;
using Arction.RenderingEngine;
using Arction.Wpf.ChartingMVVM.Titles;
using Arction.Wpf.ChartingMVVM.TypeConverters;
namespace Arction.Wpf.ChartingMVVM.EventMarkers
{
    /// <summary>
    /// Common base class for event markers.
    /// </summary>
    /// <typeparam name="SYMBOL">Event marker symbol type.</typeparam>
    [Serializable]
    [TypeConverter(typeof(GeneralTypeConverter))]
    [Description("Event marker common base class.")]
    public abstract class EventMarkerCommonBase<SYMBOL> : DraggableObject, IDDContainer
        where SYMBOL : ChartNode
    {
        #region fields
        [NonSerialized]
        internal ChartInternal m_chartInternal;
        internal EventMarkerTitle m_label;
        internal PointIntXY m_offset;
        internal SYMBOL m_symbol;
        /// <summary>
        /// Marker and text rectangles from the last draw, in the space IsPositionOver tests
        /// against; FreeDrawData clears them and OnDeserialized recreates them.
        /// </summary>
        [NonSerialized]
        internal RectangleRD m_nMarkerRectangleRel;
        [NonSerialized]
        internal RectangleRD m_nTextRectangleRel;
        /// <summary>
        /// Pointer-to-marker offsets fixed in SetItemDragStartPosition and added to every later
        /// drag position.
        /// </summary>
        [NonSerialized]
        internal int m_nDraggingOffsetX;
        [NonSerialized]
        internal int m_nDraggingOffsetY;
        /// <summary>
        /// Draw position of the marker rectangle, the reference point for the drag offsets.
        /// </summary>
        [NonSerialized]
        internal int m_nMarkerRectDrawX;
        [NonSerialized]
        internal int m_nMarkerRectDrawY;
        [NonSerialized]
        internal DrawData m_drawData;
        [NonSerialized]
        internal PointShapeData m_pointShapeData;
        [NonSerialized]
        internal int m_nTextRectDrawX;
        [NonSerialized]
        internal int m_nTextRectDrawY;
        internal CenterClipping m_CenterClipping = CenterClipping.Center;
        internal bool m_bClipInsideGraph = true;
        /// <summary>
        /// Horizontal resize cursor for dragging; Dispose clears it.
        /// </summary>
        protected Cursor m_cursorDragging = MouseCursors.SizeWE;
        #endregion

        #region constructor, destructor
        /// <summary>
        /// Constructor.
        /// </summary>
        public EventMarkerCommonBase()
        {
            // Both constructors share Construct, so either path leaves a label and an offset in
            // place.
            Construct();
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="owner">Owner chart node.</param>
        public EventMarkerCommonBase(IChartNode owner)
            : base(owner)
        {
            Construct();
        }

        /// <summary>
        /// Constructs the event marker.
        /// </summary>
        private void Construct()
        {
            // CreateLabel and CreateOffset dispose any previous instance before replacing it;
            // CreateSymbol is empty here, so subclasses supply the symbol.
            this.CreateLabel();
            this.CreateSymbol();
            this.CreateOffset();
        }

        internal virtual ChartInternal Chart
        {
            get
            {
                return null;
            }
        }

        /// <summary>
        /// The base version posts an informational MissingImplementation message with the current
        /// stack trace and falls back to Shape.Bitmap.
        /// </summary>
        internal virtual Arction.Wpf.ChartingMVVM.Shape GetShapeType()
        {
            this.m_chart.MessageEventAdd(MessageSeverity.Information, MessageType.MissingImplementation, this, Globals.ImplementationMissingInBaseClass, new System.Diagnostics.StackTrace().ToString(), false);
            return Arction.Wpf.ChartingMVVM.Shape.Bitmap;
        }

        internal virtual int ContentSide
        {
            get
            {
                return m_ContentSide;
            }
            set
            {
                m_ContentSide = value;
            }
        }
        /// <summary>
        /// -1 means no content side is assigned; FreeDrawData only processes values of zero or more
        /// on disposal.
        /// </summary>
        int m_ContentSide = -1;
        #endregion

        #region caption
        /// <summary>
        /// Creates new label.
        /// </summary>
        protected virtual void CreateLabel()
        {
            if (m_label != null) m_label.Dispose();
            this.m_label = new EventMarkerTitle(this, _chartSeriesType.LightningChartWpf);

            // Sets the WPF color and its render-side counterpart to white together, so the two
            // representations stay in step.
            ChartTools.SetColorWPF_Dual(ref m_label.m_colorUI, System.Windows.Media.Colors.White, ref m_label.m_color);
            m_label.m_enumHorizAlign = AlignmentHorizontal.Right;
            m_label.m_enumVertAlign = AlignmentVertical.Bottom;
            m_label.m_shadow.m_style = TextShadowStyle.Off;
            // Mirrors each field default into its dependency property with SetCurrentValue, which
            // changes the effective value without replacing a local value or binding, so the
            // property getters agree with the fields.
            m_label.SetCurrentValue(TitleBase.ColorProperty, m_label.m_colorUI);
            m_label.SetCurrentValue(EventMarkerTitle.HorizontalAlignProperty, m_label.m_enumHorizAlign);
            m_label.SetCurrentValue(EventMarkerTitle.VerticalAlignProperty, m_label.m_enumVertAlign);
            m_label.m_shadow.SetCurrentValue(TextShadow.StyleProperty, m_label.m_shadow.m_style);
            // Publishing the label raises LabelChanged, which returns at once because m_label
            // already holds this instance.
            SetCurrentValue(LabelProperty, m_label);
        }
        #endregion

        #region symbol

        /// <summary>
        /// Creates new symbol.
        /// </summary>
        protected virtual void CreateSymbol()
        {
        }
        #endregion

        #region offset
        /// <summary>
        /// Creates new offset.
        /// </summary>
        protected virtual void CreateOffset()
        {
            // Replaces the offset with a fresh (0, 0) point owned by this marker; OffsetChanged
            // then finds the field already equal and does nothing.
            if (m_offset != null) m_offset.Dispose();
            this.m_offset = new PointIntXY(this, 0, 0);
            SetCurrentValue(OffsetProperty, m_offset);
        }
        #endregion

        #region Dispose

        /// <summary>
        /// Disposes the class.
        /// </summary>
        /// <param name="disposing">True if called from Dispose.</param>
        protected override void Dispose(bool disposing)
        {
            // Child objects and draw data are released only on an explicit dispose, but the
            // references are cleared in both cases.
            if (disposing)
            {
                // Passing true disposes the draw data instead of only marking it dirty.
                this.FreeDrawData(true);
                if (m_symbol != null) m_symbol.Dispose();
                if (m_label != null) m_label.Dispose();
                if (m_offset != null) m_offset.Dispose();
            }
            m_label = null;
            m_offset = null;
            m_cursorDragging = null;
            this.m_symbol = null;
            base.Dispose(disposing);
        }
        #endregion

        #region FreeDrawData
        /// <summary>
        /// Interface entry point: a non-disposing free that keeps the draw data object and only
        /// invalidates its vertices.
        /// </summary>
        void IDDContainer.FreeDrawData()
        {
            this.FreeDrawData(false);
        }

        /// <summary>
        /// Clears the cached rectangles so hit testing stops using old geometry. It then releases
        /// or invalidates the draw data and cascades to the symbol, when the symbol implements
        /// IDDContainer, and to the label.
        /// </summary>
        internal virtual void FreeDrawData(bool disposing = false)
        {
            this.m_nMarkerRectangleRel = RectangleRD.Empty;
            this.m_nTextRectangleRel = RectangleRD.Empty;

            if (disposing)
            {
                DrawData.DisposeAndNull(ref m_drawData);
            }
            else
            {
                // Marking vertex data dirty keeps the buffer object but forces its geometry to be
                // rebuilt on the next draw.
                if (m_drawData != null)
                {
                    m_drawData.MarkVertexDataDirty();
                }
            }
            if (m_symbol is IDDContainer)
                ((m_symbol as IDDContainer)).FreeDrawData();

            // On disposal a non-negative ContentSide goes by reference to the chart's
            // disposal-mask helper, and the value the helper leaves is stored back; the default -1
            // skips this step.
            if (disposing && 0 <= ContentSide)
            {
                int value = ContentSide;
                ExtensionsClass.SetContentSideDisposalMask(this.m_chart, ref value);
                ContentSide = value;
            }
            if (m_label != null)
                m_label.FreeDrawData();
        }
        #endregion

        #region set

        /// <summary>
        /// Disposes the previous label only when a different instance arrives, so assigning the
        /// same label again does not destroy it. A non-null value is re-parented to this marker;
        /// null triggers CreateLabel, so the marker never stays without a label.
        /// </summary>
        internal void SetLabel(EventMarkerTitle value)
        {
            if (m_label != null && m_label != value)
                m_label.Dispose();
            m_label = value;
            SetCurrentValue(LabelProperty, m_label);
            if (m_label != null)
                m_label.SetOwner(this);
            else
                CreateLabel();
        }

        /// <summary>
        /// Same replace-and-reparent rule as SetLabel, without touching a dependency property; for
        /// null it calls CreateSymbol, which creates nothing in this base class.
        /// </summary>
        internal void SetSymbol(SYMBOL value)
        {
            if (m_symbol != null && m_symbol != value)
                m_symbol.Dispose();
            m_symbol = value;
            if (m_symbol != null)
                m_symbol.SetOwner(this);
            else
                CreateSymbol();
        }

        /// <summary>
        /// Same rule for the offset: a null value is replaced by a new (0, 0) offset from
        /// CreateOffset.
        /// </summary>
        internal void SetOffset(PointIntXY value)
        {
            if (m_offset != null && m_offset != value)
                m_offset.Dispose();
            this.m_offset = value;
            SetCurrentValue(OffsetProperty, m_offset);
            if (m_offset != null)
                m_offset.SetOwner(this);
            else
                CreateOffset();
        }

        /// <summary>
        /// Returns true only on a real change, so the property callback notifies the chart once per
        /// actual change.
        /// </summary>
        internal bool SetClipInsideGraph(bool _value)
        {
            if (this.m_bClipInsideGraph != _value)
            {
                this.m_bClipInsideGraph = _value;
                return true;
            }
            return false;
        }
        #endregion

        #region OnDeserialized
        /// <summary>
        /// The runtime-only rectangles are recreated empty, and the label's render color is rebuilt
        /// from its serialized WPF color; this needs m_label to come back non-null.
        /// </summary>
        [System.Runtime.Serialization.OnDeserialized]
        protected void OnDeserialized(System.Runtime.Serialization.StreamingContext context)
        {
            m_nMarkerRectangleRel = new RectangleRD();
            m_nTextRectangleRel = new RectangleRD();
            this.m_label.m_color = ExtensionsClass.GetColorRD(this.m_label.m_colorUI);
        }
        #endregion

        #region whitebox virtuals
        /// <summary>
        /// Selects between the two drag-offset formulas in SetItemDragStartPosition (full height,
        /// or half width and half height); the base logs MissingImplementation and returns false.
        /// </summary>
        internal virtual bool GetMarkerTopSide()
        {
            this.m_chart.MessageEventAdd(MessageSeverity.Information, MessageType.MissingImplementation, this, Globals.ImplementationMissingInBaseClass, new System.Diagnostics.StackTrace().ToString(), false);
            return false;
        }

        /// <summary>
        /// Logical size used by the drag offsets; the base returns 0, which reduces both formulas
        /// to the plain rectangle-to-pointer difference.
        /// </summary>
        internal virtual float GetLogicalWidth()
        {
            this.m_chart.MessageEventAdd(MessageSeverity.Information, MessageType.MissingImplementation, this, Globals.ImplementationMissingInBaseClass, new System.Diagnostics.StackTrace().ToString(), false);
            return 0F;
        }
        internal virtual float GetLogicalHeight()
        {
            this.m_chart.MessageEventAdd(MessageSeverity.Information, MessageType.MissingImplementation, this, Globals.ImplementationMissingInBaseClass, new System.Diagnostics.StackTrace().ToString(), false);
            return 0F;
        }
        #endregion

        #region User interaction
        /// <summary>
        /// Hit testing.
        /// </summary>
        /// <param name="x">X.</param>
        /// <param name="y">Y.</param>
        /// <param name="useDIP">Use DIP?.</param>
        /// <returns>Mouse cursor hit inside the object?</returns>
        public override bool IsPositionOver(int x, int y, bool useDIP = false)
        {
            base.IsPositionOver(x, y, useDIP);
            // DIP coordinates are converted into the same relative space as the cached rectangles
            // before the test.
            if (useDIP)
                UserInteractiveObject.CorrectRelativePosition(ref x, ref y);

            // A hit is a point inside the marker rectangle or the text rectangle, with edges
            // included; for example, X 10 with Right 30 accepts x from 10 to 30.
            return
                m_nMarkerRectangleRel.X <= x && x <= m_nMarkerRectangleRel.Right &&
                m_nMarkerRectangleRel.Y <= y && y <= m_nMarkerRectangleRel.Bottom ||
                m_nTextRectangleRel.X <= x && x <= m_nTextRectangleRel.Right &&
                m_nTextRectangleRel.Y <= y && y <= m_nTextRectangleRel.Bottom;
        }

        /// <summary>
        /// Hidden markers and markers with user interaction turned off ignore input; any other
        /// event is forwarded with MovingDirection.None, whatever direction came in.
        /// </summary>
        internal override bool ProcessUserInteractiveInputTypeForObject(UserInteractiveDeviceEventArgs deviceEventArgs, UserInteractiveDeviceEventType deviceEventType, MovingDirection movingDirection, bool bFlag1, bool bFlag2, bool bFlag3)
        {
            //if not visible then no
            if (!m_bVisible || !m_bUserInteraction)
                return false;

            return base.ProcessUserInteractiveInputTypeForObject(deviceEventArgs, deviceEventType, MovingDirection.None, bFlag1, bFlag2, bFlag3);
        }

        /// <summary>
        /// Initializes the dragging offset.
        /// </summary>
        protected override void SetItemDragStartPosition()
        {
            // Records the pointer position at drag start, then computes the offset that
            // SetItemDragPosition adds to each later pointer position.
            base.SetItemDragStartPosition();

            //Preserve the point from where the dragging starts
            m_ptDraggingStartedAtPrimaryX = m_ptDraggingAtPrimaryX;
            m_ptDraggingStartedAtPrimaryY = m_ptDraggingAtPrimaryY;

            //Offset values
            if (this.GetMarkerTopSide())
            {
                // Top-side case: the X offset is the plain difference and Y adds the full logical
                // height. For example, draw Y 50, pointer Y 60 and height 20 give 50 - 60 + 20 =
                // 10.
                this.m_nDraggingOffsetX = m_nMarkerRectDrawX - m_ptDraggingAtPrimaryX;
                this.m_nDraggingOffsetY = (int)(m_nMarkerRectDrawY - m_ptDraggingAtPrimaryY + GetLogicalHeight());
            }
            else
            {
                // Centre case: half of the logical size is added, and the cast truncates toward
                // zero. For example, draw X 100, pointer X 110 and width 20 give 0, so a grab at
                // the centre passes pointer X through unchanged.
                this.m_nDraggingOffsetX = (int)(m_nMarkerRectDrawX - m_ptDraggingAtPrimaryX + GetLogicalWidth() / 2);
                this.m_nDraggingOffsetY = (int)(m_nMarkerRectDrawY - m_ptDraggingAtPrimaryY + GetLogicalHeight() / 2);
            }

            // Invalidates the vertex data so the marker is redrawn at its dragged position.
            if (m_drawData != null)
                m_drawData.MarkVertexDataDirty();
        }

        /// <summary>
        /// Overload for setting position.
        /// </summary>
        /// <param name="x">X position.</param>
        /// <param name="y">Y position.</param>
        /// <param name="FinalPosition">Should dragging apply final positions?</param>
        protected override void SetItemDragPosition(int x, int y, bool FinalPosition)
        {
            // With offset X 0 and Y 10, a pointer at (150, 40) reaches the base as (150, 50), so
            // the marker keeps its position relative to the grab point.
            base.SetItemDragPosition(x + m_nDraggingOffsetX, y + m_nDraggingOffsetY, FinalPosition);
        }
        #endregion

        #region set owner
        /// <summary>
        /// Re-parents the label, symbol and offset to this marker; the OR-combined result is true
        /// if any call reported true. A missing symbol is requested from CreateSymbol instead.
        /// </summary>
        internal override bool SetOwner(IChartNodeInt value)
        {
            bool bRetVal;
            bRetVal = base.SetOwner(value);
            if (m_label != null) bRetVal |= m_label.SetOwner(this);
            if (m_symbol != null)
                bRetVal |= m_symbol.SetOwner(this);
            else
                CreateSymbol();
            if (m_offset != null) bRetVal |= m_offset.SetOwner(this);
            return bRetVal;
        }
        #endregion

        #region imp
        /// <summary>
        /// Any property change invalidates vertex data first, then forwards the notification with
        /// this marker as the node rather than the node passed in.
        /// </summary>
        internal override void ChartToolsNodePropertyValueChanged(object node, object propertyOwner, uint changedParentHierarchy, string changedPropertyName)
        {
            if (this.m_drawData != null)
            {
                m_drawData.MarkVertexDataDirty();
            }
            base.ChartToolsNodePropertyValueChanged(this, propertyOwner, changedParentHierarchy, changedPropertyName);
        }
        #endregion

        #region dependency properties

        /// <summary>
        /// Dependency property identifier for <see cref="Visible"/>.
        /// </summary>
        public static readonly DependencyProperty VisibleProperty = DependencyProperty.Register(Globals.DP_Nodes_Visible, typeof(bool), typeof(EventMarkerCommonBase<SYMBOL>), new PropertyMetadata(true, new PropertyChangedCallback(VisibleChanged)));
        /// <summary>
        /// Equal values return early; otherwise m_bVisible is updated and the chart is notified.
        /// </summary>
        internal static void VisibleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            EventMarkerCommonBase<SYMBOL> ctr = (EventMarkerCommonBase<SYMBOL>)d;
            bool newValue = (bool)e.NewValue;
            if (ctr.m_bVisible == newValue)
                return;
            ctr.m_bVisible = newValue;
            ctr.ChartToolsNodePropertyValueChanged(0u);
        }

        /// <summary>
        /// Gets or sets is event marker visible or not. This is a dependency property.
        /// </summary>
        [DefaultValue(true)]
        [Description("Gets or sets is event marker visible or not. This is a dependency property.")]
        public bool Visible
        {
            get { return (bool)GetValue(VisibleProperty); }
            set { SetValue(VisibleProperty, value); }
        }

        /// <summary>
        /// Dependency property identifier for <see cref="Label"/>.
        /// </summary>
        public static readonly DependencyProperty LabelProperty = DependencyProperty.Register(Globals.DP_EventMarkers_Label, typeof(EventMarkerTitle), typeof(EventMarkerCommonBase<SYMBOL>), new PropertyMetadata(null, new PropertyChangedCallback(LabelChanged)));
        /// <summary>
        /// The field check stops the second callback caused when SetLabel or CreateLabel writes
        /// LabelProperty back.
        /// </summary>
        internal static void LabelChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            EventMarkerCommonBase<SYMBOL> ctr = (EventMarkerCommonBase<SYMBOL>)d;
            EventMarkerTitle newValue = (EventMarkerTitle)e.NewValue;
            if (ctr.m_label == newValue)
                return;
            ctr.SetLabel(newValue);
            ctr.ChartToolsNodePropertyValueChanged(0u);
        }

        /// <summary>
        /// Gets or sets label. This is a dependency property.
        /// </summary>
        [Description("Gets or sets label. This is a dependency property.")]
        public EventMarkerTitle Label
        {
            get { return (EventMarkerTitle)GetValue(LabelProperty); }
            set { SetValue(LabelProperty, value); }
        }

        /// <summary>
        /// Dependency property identifier for <see cref="Offset"/>.
        /// </summary>
        public static readonly DependencyProperty OffsetProperty = DependencyProperty.Register(Globals.DP_EventMarkers_Offset, typeof(PointIntXY), typeof(EventMarkerCommonBase<SYMBOL>), new PropertyMetadata(null, new PropertyChangedCallback(OffsetChanged)));
        /// <summary>
        /// Same guard as LabelChanged: SetOffset writes OffsetProperty again, and the now-equal
        /// field makes that nested callback return at once.
        /// </summary>
        internal static void OffsetChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            EventMarkerCommonBase<SYMBOL> ctr = (EventMarkerCommonBase<SYMBOL>)d;
            PointIntXY newValue = (PointIntXY)e.NewValue;
            if (ctr.m_offset == newValue)
                return;
            ctr.SetOffset(newValue);
            ctr.ChartToolsNodePropertyValueChanged(0u);
        }

        /// <summary>
        /// Gets or sets symbol offset from it's designated position. This is a dependency property.
        /// </summary>
        [Description("Gets or sets symbol offset from it's designated position. This is a dependency property.")]
        public PointIntXY Offset
        {
            get { return (PointIntXY)GetValue(OffsetProperty); }
            set { SetValue(OffsetProperty, value); }
        }

        /// <summary>
        ///Dependency property identifier for <see cref="ClipInsideGraph"/>
        /// </summary>
        public static readonly DependencyProperty ClipInsideGraphProperty = DependencyProperty.Register(Globals.DP_EventMarkers_ClipInsideGraph
            , typeof(bool), typeof(EventMarkerCommonBase<SYMBOL>), new PropertyMetadata(true, new PropertyChangedCallback(ClipInsideGraphChanged)));
        /// <summary>
        /// Notifies the chart only when SetClipInsideGraph reports an actual change.
        /// </summary>
        private static void ClipInsideGraphChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            EventMarkerCommonBase<SYMBOL> ctr = (EventMarkerCommonBase<SYMBOL>)d;
            if (ctr.SetClipInsideGraph((bool)e.NewValue))
                ctr.ChartToolsNodePropertyValueChanged(0u);
        }
        /// <summary>
        /// Gets or sets if Marker is clipped inside graph area. This is a dependency property.
        /// </summary>
        [Description("Gets or sets if Marker is clipped inside graph area. This is a dependency property.")]
        public bool ClipInsideGraph
        {
            get { return (bool)GetValue(ClipInsideGraphProperty); }
            set { SetValue(ClipInsideGraphProperty, value); }
        }

        #endregion
    }
}
