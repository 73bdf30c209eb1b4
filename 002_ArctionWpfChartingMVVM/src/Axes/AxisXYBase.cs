/*
 * Implements the pointer-driven behaviour shared by X and Y axes of an XY view: hit testing the
 * two scale nibs and the axis area, dragging a nib to move one end of the range, dragging the axis
 * to scroll the whole range, and a timer-driven continuation that keeps scaling while the chart
 * sits at a screen edge with no neighbouring monitor. IsPositionOver classifies the pointer into
 * m_eInteractionState. HandleAxisInput reads that state on each input event, moves m_eOpsState
 * between NONE, SCROLLING, SCALING_MIN and SCALING_MAX, and writes the range through SetMinimum,
 * SetMaximum or SetRange. Button-down snapshots the range, pixel positions and a pixel-to-value
 * ratio, so each later drag event is computed from the press point rather than accumulated.
 * Dependency property callbacks copy public settings into the fields that the input code reads,
 * and GetMajorTicks reports the major tick values inside the current range.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using System.Windows.Forms;

using Arction.RenderingDefinitions;
using Arction.Wpf.ChartingMVVM.Views.ViewXY;
using Arction.Wpf.ChartingMVVM.TypeConverters;

namespace Arction.Wpf.ChartingMVVM.Axes
{
    /// <summary>
    /// Axis base class for XY view.
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(GeneralTypeConverter))]
    [Description("Axis base class for XY view.")]
    public class AxisXYBase : AxisBase
    {
        #region Internal fields
        /// <summary>
        /// Mouse over state.
        /// </summary>
        internal enum EnumInteractionState
        {
            /// <summary>
            /// Set by IsPositionOver. OVER_AXIS_AREA covers both the scroll rectangle and the axis
            /// draw rectangle, so the input handler cannot tell them apart.
            /// </summary>
            NONE,
            OVER_AXIS_AREA,
            OVER_NIB_SCALE_MIN,
            OVER_NIB_SCALE_MAX
        }
        /// <summary>
        /// Result of the most recent hit test. HandleAxisInput reads it on button-down to choose
        /// min scaling, max scaling or scrolling. It also compares the value on entry with the
        /// value on exit and requests a redraw when they differ, so hover highlighting updates.
        /// </summary>
        [NonSerialized]
        internal EnumInteractionState m_eInteractionState;

        /// <summary>
        /// Op of what we are dragging.
        /// </summary>
        internal enum EnumOpsState
        {
            /// <summary>
            /// No op is being performed currently.
            /// </summary>
            NONE,

            /// <summary>
            /// The axis is being scrolled now. Caused by dragging when mouse is pressed over axis area or axis lines.
            /// </summary>
            SCROLLING,

            /// <summary>
            /// The axis minimum is being scaled with its nib.
            /// </summary>
            SCALING_MIN,
            /// <summary>
            /// The axis maximum is being scaled with its nib.
            /// </summary>
            SCALING_MAX
        }
        /// <summary>
        /// Current drag operation. It is set on button-down and returned to NONE on button-up,
        /// click, double-click, or any event where neither button is held. It is not serialized and
        /// OnDeserialized clears it, so a restored axis never starts in the middle of a drag.
        /// </summary>
        [NonSerialized]
        internal EnumOpsState m_eOpsState;

        /// <summary>
        /// Pixel rectangles used for hit testing. This class only reads them, with inclusive edges;
        /// OnDeserialized resets all four to empty rectangles.
        /// </summary>
        [NonSerialized]
        internal RectangleRD m_rectNibScaleMinMouseOverDraw, m_rectNibScaleMaxMouseOverDraw, m_rectScrollMouseOverDraw, m_rectDraw;
        /// <summary>
        /// Pointer position stored by SaveScalingStateValues. Each nib drag event measures its
        /// pixel offset from this point, not from the previous event.
        /// </summary>
        [NonSerialized]
        int m_iMouseDownX, m_iMouseDownY;
        /// <summary>
        /// Pixel origin of a scroll drag. It is passed by ref into the virtual
        /// CalculateScrollNewMinMaxValues so an override can move the origin; the base
        /// implementation leaves it unchanged.
        /// </summary>
        [NonSerialized]
        internal int m_iMouseScrollStartX;
        [NonSerialized]
        int m_iMouseScrollStartY;
        /// <summary>
        /// Value units per pixel for nib dragging: the view's coordinate sensitivity for 100
        /// pixels, divided by 100. For example, if the sensitivity is 25 for 100 pixels, each
        /// dragged pixel moves the range end by 0.25.
        /// </summary>
        [NonSerialized]
        double m_dScalingPxToValue;
        /// <summary>
        /// Value units per pixel for scrolling, derived the same way as the scaling ratio. The
        /// linear scroll path recomputes it on every drag event.
        /// </summary>
        [NonSerialized]
        internal double m_dScrollingPxToValue;
        /// <summary>
        /// Range at the moment scaling began. The linear nib path adds the drag delta to these
        /// values. The edge timer also overwrites them, so a drag that resumes after the timer
        /// continues from the range the timer produced.
        /// </summary>
        [NonSerialized]
        double m_dMouseDownStartMin, m_dMouseDownStartMax;
        /// <summary>
        /// Logarithmic range at the press. The logarithmic nib paths swap these into
        /// m_dRangeMinimumLog and m_dRangeMaximumLog only for the duration of one coordinate
        /// conversion, so the result is measured against the range as it was at the press.
        /// </summary>
        [NonSerialized]
        double m_dMouseDownStartLogMin, m_dMouseDownStartLogMax;
        /// <summary>
        /// Holds the axis minimum at the start of a scroll; the matching field below holds the
        /// maximum (see SaveScrollingStartPositions). Both ends of the new range are derived from
        /// these values, not from the current range.
        /// </summary>
        [NonSerialized]
        internal double m_dMouseScrollStartX;
        [NonSerialized]
        internal double m_dMouseScrollStartY;
        /// <summary>
        /// Pixel coordinates of the minimum and maximum at the press. The logarithmic nib paths add
        /// the drag offset to these and convert the result back to a value.
        /// </summary>
        [NonSerialized]
        float m_fMouseDownStartMinCoord;
        [NonSerialized]
        float m_fMouseDownStartMaxCoord;

        /// <summary>
        /// This is set by CheckScalingContinuation and cleared by StopScalingContinuation. While it
        /// is not NONE, mouse input other than button-up is ignored.
        /// </summary>
        internal ScalingContinuation m_scalingContinuation;
        /// <summary>
        /// True while the edge timer should run. CheckScalingContinuation starts or stops the
        /// chart's scaling timer from this flag. StopScalingContinuation reads it to decide whether
        /// the drag start values must be saved again.
        /// </summary>
        internal bool m_onScalingContinuation;
        /// <summary>
        /// When true, drag results are rounded: to the nearest major division on linear axes and to
        /// a logarithmic interval of m_dLogBase on logarithmic axes. Turning it on also turns off
        /// keeping the division count on range change.
        /// </summary>
        internal bool m_bMouseDragSnapToDiv;
        /// <summary>
        /// Nib object owned by this axis. It is disposed when replaced by a different instance and
        /// when the axis is disposed. A null value is never kept, because SetScaleNib creates a new
        /// nib instead.
        /// </summary>
        internal AxisDragNib m_scaleNib;
        /// <summary>
        /// Range revert limits. They are set either through the dependency property callbacks or by
        /// StoreRangeRevertValues, which sorts the two values first.
        /// </summary>
        internal double m_dRangeRevertMinimum;
        /// <summary>
        /// Mirror of the Reversed property. The edge timer uses it to flip its step direction. The
        /// nib drag direction is taken from the nib's own reversed flag instead.
        /// </summary>
        internal bool m_bReversed;

        /// <summary>
        /// WPF color form of the grid strip color. The callback compares new values against it, and
        /// GridStripColorUI keeps it and the render color m_colorGridStrip equal. It is serialized,
        /// while the render color is rebuilt from it after deserialization.
        /// </summary>
        private Color m_colorGridStripUI;
        internal double m_dZoomOrigin;

        /// <summary>
        /// Range captured by StorePreUpdateRange. Only the first store after a reset is kept, which
        /// the flag below enforces.
        /// </summary>
        [NonSerialized]
        internal double m_dPreUpdateMinimum;
        [NonSerialized]
        internal double m_dPreUpdateMaximum;
        [NonSerialized]
        internal bool m_bPreUpdateRangeStored;
        /// <summary>
        /// Range copy with its own saved flag. This class only declares these fields; other code
        /// reads and writes them.
        /// </summary>
        [NonSerialized]
        internal bool m_bRangeSaved;
        [NonSerialized]
        internal double m_dSavedMinimum;
        [NonSerialized]
        internal double m_dSavedMaximum;
        [NonSerialized]
        internal bool m_bExternalAxis;
        #endregion Internal fields

        #region Runtime Internal fields

        /// <summary>
        /// NaN marks that no scroll value has been recorded yet. OnDeserialized restores the same
        /// value.
        /// </summary>
        [NonSerialized]
        internal double m_dLastScrollValue = double.NaN;
        /// <summary>
        /// Last pixel drag of a logarithmic scroll that produced finite values. When a conversion
        /// yields infinity, both ends are moved by this drag instead. It starts at int.MaxValue and
        /// is reset to that value after deserialization.
        /// </summary>
        [NonSerialized]
        internal int m_iLastScrollDrag = int.MaxValue;

        /// <summary>
        /// Scaling speed value.
        /// </summary>
        internal double m_scalingSpeed = 0.01;
        /// <summary>
        /// Logarithmic scaling speed value.
        /// </summary>
        internal double m_logScalingSpeed = 0.05;
        /// <summary>
        /// Flag for allowing mouse scaling.
        /// </summary>
        internal bool m_bAllowMouseScaling = true;
        /// <summary>
        /// Flag for allowing mouse scrolling.
        /// </summary>
        internal bool m_bAllowMouseScrolling = true;
        /// <summary>
        /// Flag for series draggind &amp; dropping.
        /// </summary>
        internal bool m_bAllowSeriesDragDrop = true;
        /// <summary>
        /// Flag for revert state.
        /// </summary>
        internal bool m_bRevertEnabled = true;
        /// <summary>
        /// Revert maximum value.
        /// </summary>
        internal double m_dRangeRevertMaximum = 100;
        /// <summary>
        /// Flag for zooming.
        /// </summary>
        internal bool m_bZoomingEnabled = true;
        /// <summary>
        /// Flag for panning.
        /// </summary>
        internal bool m_bPanningEnabled = true;
        #region CursorData

        /// <summary>
        /// Cursors shown while hovering or dragging a nib (vertical resize) and while hovering or
        /// dragging the scroll area (hand). SetProperCursor picks between them and the default
        /// cursor.
        /// </summary>
        protected System.Windows.Input.Cursor m_cursorNibScaleDrag = MouseCursors.SizeNS;
        protected System.Windows.Input.Cursor m_cursorAxisScroll = MouseCursors.Hand;

        #endregion CursorData
        /// <summary>
        /// Render color of the grid strips. The field initializer sets the main default color at
        /// alpha 15, and the constructor immediately routes it through GridStripColorUI so the WPF
        /// color field holds the same color.
        /// </summary>
        [NonSerialized]
        internal ColorRD m_colorGridStrip = ColorRD.FromArgb(15, DefaultColors.MAIN1.ToColorRD());
        /// <summary>
        /// Flag that OnDeserialized sets back to true after loading.
        /// </summary>
        [NonSerialized]
        internal bool m_requestUpdateGridStripColor = true;
        #endregion Runtime Internal fields

        #region Constructor & Destructor

        /// <summary>
        /// Chains to the view constructor with no view.
        /// </summary>
        internal AxisXYBase()
            :this(null)
        {
            
        }

        /// <summary>
        /// Create XY axis base with the provided view.
        /// </summary>
        /// <param name="view"></param>
        /// <exclude />
        internal AxisXYBase(ViewXY view)
            : base(view)
        {
            // Axes of this base class start with plain numeric values.
            m_valueType = AxisValueType.Number;

            // Converts the render color to a WPF color and back, so both color fields start from
            // one value.
            GridStripColorUI(m_colorGridStrip.ToMediaColor());
        }

        /// <summary>
        /// Single point where the grid strip color changes. It stores the WPF color and derives the
        /// render color from it, so the two representations cannot drift apart.
        /// </summary>
        void GridStripColorUI(Color color)
        {
            m_colorGridStripUI = color;
            m_colorGridStrip = m_colorGridStripUI.ToColorRD();
        }

        /// <summary>
        /// Disposes and clears the nib only on the explicit dispose path, then lets the base class
        /// release its own resources.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing) 
            {
                if (m_scaleNib != null)
                {
                    m_scaleNib.Dispose();
                    m_scaleNib = null;
                }
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Disposes any current nib, then assigns a new nib to the dependency property with
        /// SetCurrentValue, which does not replace a binding. OnScaleNibChanged then passes the new
        /// nib to SetScaleNib, which attaches it as this axis's nib.
        /// </summary>
        protected virtual void CreateScaleNib()
        {
            if (m_scaleNib != null)
            {
                m_scaleNib.Dispose();
            }
            this.SetCurrentValue(ScaleNibsProperty, new AxisDragNib(this));
        }

        /// <summary>
        /// The base class is constructed before the nib, because the nib is created with this axis
        /// as its owner.
        /// </summary>
        protected override void Construct()
        {
            base.Construct();
            CreateScaleNib();
        }
        #endregion Constructor & Destructor

        #region OnPropertyChanged
        /// <summary>
        /// Each callback in this region casts the sender to the axis and reads the new value. Most
        /// store it in a mirror field that the input code reads. The callbacks that return early
        /// when the value is unchanged and then call SetPropertyChangedFlags only notify on real
        /// changes.
        /// </summary>
        internal static void OnAllowScalingChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            AxisXYBase axisXYBase = (AxisXYBase)d;
            bool bValue = (bool)e.NewValue;
            if (axisXYBase.m_bAllowMouseScaling == bValue) return;

            axisXYBase.m_bAllowMouseScaling = bValue;
            axisXYBase.SetPropertyChangedFlags(0u, null);
        }

        internal static void OnAllowScrollingChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            AxisXYBase axisXYBase = (AxisXYBase)d;
            bool bValue = (bool)e.NewValue;
            if (axisXYBase.m_bAllowMouseScrolling == bValue) return;

            axisXYBase.m_bAllowMouseScrolling = bValue;
            axisXYBase.SetPropertyChangedFlags(0u, null);
        }
        /// <summary>
        /// Switching snap on also turns off keeping the division count on range change, in both the
        /// field and the dependency property. Switching snap off leaves that setting as it is.
        /// </summary>
        internal static void OnDragSnapToDivChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            AxisXYBase axisXYBase = (AxisXYBase)d;
            bool bValue = (bool)e.NewValue;
            if (axisXYBase.m_bMouseDragSnapToDiv == bValue) return;

            axisXYBase.m_bMouseDragSnapToDiv = bValue;

            if (axisXYBase.m_bMouseDragSnapToDiv)
            {
                axisXYBase.m_bKeepDivCount = false;
                axisXYBase.SetCurrentValue(AxisBase.KeepDivCountOnRangeChangeProperty, false);
            }

            axisXYBase.SetPropertyChangedFlags(0u, null);
        }
        /// <summary>
        /// This callback and the revert, zooming, panning and zoom-origin callbacks below only copy
        /// the value; they raise no change flags, so no redraw is requested.
        /// </summary>
        internal static void OnAllowSeriesDragDropChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            AxisXYBase axisXYBase = (AxisXYBase)d;
            axisXYBase.m_bAllowSeriesDragDrop = (bool)e.NewValue;
        }
        /// <summary>
        /// Returns early when the same nib instance is assigned again. Otherwise SetScaleNib
        /// disposes the previous nib and takes ownership of the new one.
        /// </summary>
        internal static void OnScaleNibChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            AxisXYBase axisXYBase = (AxisXYBase)d;
            AxisDragNib value = (AxisDragNib)e.NewValue;
            if (axisXYBase.m_scaleNib == value) return;

            axisXYBase.SetScaleNib(value);
            axisXYBase.SetPropertyChangedFlags(0u, null);
        }
        internal static void OnRangeRevertEnabledChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            AxisXYBase axisXYBase = (AxisXYBase)d;
            axisXYBase.m_bRevertEnabled = (bool)e.NewValue;
        }
        internal static void OnRangeRevertMinimumChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            AxisXYBase axisXYBase = (AxisXYBase)d;
            axisXYBase.m_dRangeRevertMinimum = (double)e.NewValue;
        }
        internal static void OnRangeRevertMaximumChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            AxisXYBase axisXYBase = (AxisXYBase)d;
            axisXYBase.m_dRangeRevertMaximum = (double)e.NewValue;
        }

        /// <summary>
        /// Unlike the other callbacks in this region, this one passes a non-zero flag set to
        /// SetPropertyChangedFlags when the direction changes.
        /// </summary>
        internal static void OnReversedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            AxisXYBase axisXYBase = (AxisXYBase)d;
            bool bValue = (bool)e.NewValue;
            if (axisXYBase.m_bReversed == bValue) return;

            axisXYBase.m_bReversed = bValue;
            axisXYBase.SetPropertyChangedFlags(131200u, null);
        }
        /// <summary>
        /// Compares against the WPF color field, not the render color, so assigning the current
        /// color does nothing.
        /// </summary>
        internal static void OnGridStripColorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            AxisXYBase axisXYBase = (AxisXYBase)d;
            Color newColor = (Color)e.NewValue;
            if (axisXYBase.m_colorGridStripUI == newColor) return;

            axisXYBase.GridStripColorUI(newColor);
            axisXYBase.SetPropertyChangedFlags(0u, null);
        }
        internal static void OnZoomingEnabledChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            AxisXYBase axisXYBase = (AxisXYBase)d;
            axisXYBase.m_bZoomingEnabled = (bool)e.NewValue;
        }

        internal static void OnPanningEnabledChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            AxisXYBase axisXYBase = (AxisXYBase)d;
            axisXYBase.m_bPanningEnabled = (bool)e.NewValue;
        }
        internal static void OnZoomOriginChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            AxisXYBase axisXYBase = (AxisXYBase)d;
            axisXYBase.m_dZoomOrigin = (double)e.NewValue;
        }
        #endregion OnPropertyChanged

        #region IsPositionOver
        /// <summary>
        /// Inclusive hit test with one extra pixel on every side. For example, a rectangle at X=10
        /// with width 20 accepts x from 9 through 31.
        /// </summary>
        internal bool MouseOverScrollArea(int x, int y)
        {
            if (x >= m_rectScrollMouseOverDraw.X - 1f && x <= m_rectScrollMouseOverDraw.Right + 1f
                && y >= m_rectScrollMouseOverDraw.Y - 1f && y <= m_rectScrollMouseOverDraw.Bottom + 1f)
                return true;
            return false;
        }

        /// <summary>
        /// Gets the active area of the axis.
        /// </summary>
        public RectangleXY GetActiveAxisArea()
        {
            // The draw rectangle is truncated to whole pixels, so fractional edges are cut toward
            // zero.
            return new RectangleXY()
            {
                X = (int)m_rectDraw.X,
                Y = (int)m_rectDraw.Y,
                Width = (int)m_rectDraw.Width,
                Height = (int)m_rectDraw.Height
            };
        }

        /// <summary>
        /// Is position over the bitmap
        /// </summary>
        public override bool IsPositionOver(int x, int y, bool useDIP = false)
        {
            // The rectangles are in pixels, so DIP input is converted before testing.
            if (useDIP)
            {
                UserInteractiveObject.DipToPx(ref x, ref y);
            }

            // Cleared first so that a miss on every region leaves NONE.
            m_eInteractionState = EnumInteractionState.NONE;

            // Regions are tested in priority order: minimum nib, maximum nib, scroll area, axis
            // area. Where a nib overlaps the axis area, the nib wins. The nib tests are inclusive
            // with no extra margin.
            if (x >= m_rectNibScaleMinMouseOverDraw.X &&
                x <= m_rectNibScaleMinMouseOverDraw.Right &&
                y >= m_rectNibScaleMinMouseOverDraw.Y &&
                y <= m_rectNibScaleMinMouseOverDraw.Bottom)
            {
                m_eInteractionState = EnumInteractionState.OVER_NIB_SCALE_MIN;
            }
            else if (
                x >= m_rectNibScaleMaxMouseOverDraw.X &&
                x <= m_rectNibScaleMaxMouseOverDraw.Right &&
                y >= m_rectNibScaleMaxMouseOverDraw.Y &&
                y <= m_rectNibScaleMaxMouseOverDraw.Bottom)
                m_eInteractionState = EnumInteractionState.OVER_NIB_SCALE_MAX;

            else if (MouseOverScrollArea(x, y))
                m_eInteractionState = EnumInteractionState.OVER_AXIS_AREA;

            else if (MouseOverAxisArea(x, y))
                m_eInteractionState = EnumInteractionState.OVER_AXIS_AREA;

            // Returns true for any hit; the caller reads m_eInteractionState to learn which region
            // was hit.
            return m_eInteractionState != EnumInteractionState.NONE;
        }
        #endregion IsPositionOver

        #region Deserialization
        /// <exclude />
        [System.Runtime.Serialization.OnDeserialized] //.net 3.0 callback used to reinit controls
        protected void OnDeserialized(System.Runtime.Serialization.StreamingContext context)
        {
            // Non-serialized fields come back with default values after loading, so the hit and
            // drag state is reset explicitly. Empty rectangles mean nothing is hit until new
            // rectangles are assigned.
            m_requestUpdateGridStripColor = true;

            #region Scaling
            m_eInteractionState = EnumInteractionState.NONE;
            m_eOpsState = EnumOpsState.NONE;
            m_rectScrollMouseOverDraw = new RectangleRD();
            m_rectNibScaleMinMouseOverDraw = new RectangleRD();
            m_rectNibScaleMaxMouseOverDraw = new RectangleRD();
            m_rectDraw = new RectangleRD();

            #endregion Scaling

            // Restores the same sentinels the field initializers use, because initializers do not
            // run for deserialized objects.
            m_dLastScrollValue = double.NaN;
            m_iLastScrollDrag = int.MaxValue;

            // Rebuilds the non-serialized render color from the serialized WPF color.
            GridStripColorUI(m_colorGridStripUI);
        }
        #endregion Deserialization

        #region MouseHandling

        /// <summary>
        /// Sorts the two arguments, so the order they are passed in does not matter. For example,
        /// (50, 10) stores minimum 10 and maximum 50. Only the fields change; the revert dependency
        /// properties keep their values.
        /// </summary>
        public void StoreRangeRevertValues(double minimum, double maximum)
        {
            this.m_dRangeRevertMaximum = Math.Max(minimum, maximum);
            this.m_dRangeRevertMinimum = Math.Min(minimum, maximum);
        }

        #region SetScaleNib
        /// <summary>
        /// The object casts force reference comparison. The old nib is disposed only when it is a
        /// different instance, so assigning the same nib again keeps it alive. Assigning null
        /// creates a fresh nib through the property, which re-enters this method with that nib.
        /// </summary>
        void SetScaleNib(AxisDragNib scaleNib)
        {
            if ((object)m_scaleNib != null && (object)m_scaleNib != (object)scaleNib)
            {
                m_scaleNib.Dispose();
            }
            m_scaleNib = scaleNib;
            if ((object)m_scaleNib != null)
            {
                m_scaleNib.SetOwner(this);
            }
            else
            {
                CreateScaleNib();
            }
        }
        #endregion SetScaleNib

        /// <summary>
        /// Processes one input event. Scaling is started on a nib press and scrolling on an
        /// axis-area press. Drag events update the range from the press snapshot, and releases end
        /// the operation. It returns true when a redraw is needed or the interaction state changed.
        /// </summary>
        internal override bool HandleAxisInput(UserInteractiveDeviceEventArgs e, UserInteractiveDeviceEventType eventType, CartesianCoordinateTransform transform, bool bAlreadyResponded, bool doScalingAnimations, bool suppressOperations)
        {
            // Hidden axes, axes with user interaction off, and axes without a chart or XY view
            // ignore input.
            if (!this.m_bVisible) return false;
            if (!this.m_bUserInteraction) return false;
            if (this.m_chart == null || this.m_chart.m_viewXY == null) return false;
            // While the edge timer is driving the range, mouse input other than button-up is
            // ignored. Otherwise the drag delta and the timer would both write the same end.
            if (this.m_scalingContinuation != ScalingContinuation.NONE)
            {
                if (eventType != UserInteractiveDeviceEventType.ButtonUp) return false;
                // StopScalingContinuation saves the drag start values again from the range the
                // timer reached. The timer is then stopped and the drag ends, all on this
                // button-up.
                StopScalingContinuation();
                m_owner.Chart.m_scalingTimer.Stop();
                this.m_eOpsState = EnumOpsState.NONE;
            }

            // Hit state on entry, compared at the end to decide whether hover feedback needs a
            // redraw.
            var eState = this.m_eInteractionState;

            // The base class handles the event first, for every event that passes the guards
            // above.
            base.HandleAxisInput(e, eventType, transform, bAlreadyResponded, doScalingAnimations, suppressOperations);

            Arction.Wpf.ChartingMVVM.Views.ViewXY.ViewXY forView = this.m_chart.m_viewXY;

            // controlDown holds whether the primary button is pressed and altDown whether the
            // secondary one is. These two values, not keyboard modifiers, gate all operations
            // below.
            bool controlDown = e.IsButtonPressed(UserInteractiveDeviceButton.Primary);
            bool altDown = e.IsButtonPressed(UserInteractiveDeviceButton.Secondary);

            // False when mouse scaling is off, or when this axis is the one locked by the view's
            // aspect ratio setting.
            bool isScalingAllowedForView = this.IsAxisScalingAllowedForView(forView);

            // Snapshots the range and pixel positions before entering a scaling state, so every
            // later drag is measured from this press. A press that is not on a nib still takes the
            // snapshot and then falls through to the scroll check.
            if (eventType == UserInteractiveDeviceEventType.ButtonDown
                && controlDown && isScalingAllowedForView)
            {
                this.SaveScalingStateValues(forView);

                if (this.m_eInteractionState == EnumInteractionState.OVER_NIB_SCALE_MIN)
                {
                    this.m_eOpsState = EnumOpsState.SCALING_MIN;

                    return true;
                }
                else if (this.m_eInteractionState == EnumInteractionState.OVER_NIB_SCALE_MAX)
                {
                    this.m_eOpsState = EnumOpsState.SCALING_MAX;

                    return true;
                }
            }

            // A click or double-click ends any operation without changing the range.
            if (eventType == UserInteractiveDeviceEventType.ButtonClicked
                || eventType == UserInteractiveDeviceEventType.ButtonDoubleClicked)
            {
                this.m_eOpsState = EnumOpsState.NONE;
                return true;
            }

            // Nib drag in progress: the wheel delta is cleared and the new end value is derived
            // from the pointer's offset from the press point.
            if (this.m_eOpsState == EnumOpsState.SCALING_MIN || this.m_eOpsState == EnumOpsState.SCALING_MAX)
            {
                this.m_interactionState = UserInteractiveObject.InteractionState.Drag;

                m_fScrollWheelDelta = 0;
                int nDragX, nDragY;
                // Screen Y grows downward, so the Y delta is press minus current: with the press
                // at y=200 and the pointer at y=180, nDragY is 20, an upward drag. A reversed nib
                // negates both deltas.
                if (m_scaleNib.m_bReversed)
                {
                    nDragX = m_iMouseDownX - m_iMouseX;
                    nDragY = m_iMouseY - m_iMouseDownY;
                }
                else
                {
                    nDragX = m_iMouseX - m_iMouseDownX;
                    nDragY = m_iMouseDownY - m_iMouseY;
                }

                // Linear axes convert pixels to value with the ratio from the press; DateTime X
                // axes take their own path below.
                double dValueDelta = 0;
                if (this.m_scaleType == ScaleType.Linear)
                {
                    bool bHandled = false;

                    if (this is AxisY)
                    {
                        // For example, a ratio of 0.5 and an upward drag of 20 pixels gives a
                        // delta of +10.
                        dValueDelta = m_dScalingPxToValue * nDragY;
                    }
                    else if (this is AxisX)
                    {
                        dValueDelta = m_dScalingPxToValue * nDragX;

                        AxisX axisXThis = this as AxisX;
                        // For DateTime handling, the pointer's X is converted straight to a value
                        // using the range and grid tick strategy captured at the press. The live
                        // range and strategy are swapped in only for the conversion and restored
                        // immediately afterwards.
                        if (axisXThis.HandlingDateTimeAxisForManipulation(0))
                        {
                            bHandled = true;

                            var sMin = this.m_dMinimum;
                            var sMax = this.m_dMaximum;

                            //force proper conversions
                            this.m_dMinimum = this.m_dMouseDownStartMin;
                            this.m_dMaximum = this.m_dMouseDownStartMax;

                            var sState = axisXThis.m_gridTickStrategy;
                            axisXThis.m_gridTickStrategy = axisXThis.m_gridTickStrategyForCalculation;

                            double nNewValue = axisXThis.TransformCoordFlippedToValueDefaultGridStrategies(m_iMouseX);
                            axisXThis.m_gridTickStrategy = sState;
                            
                            this.m_dMinimum = sMin;
                            this.m_dMaximum = sMax;

                            if (this.m_bMouseDragSnapToDiv)
                            {                             
                                nNewValue = ChartTools.RoundToNearestInterval(nNewValue, m_dMajorDivMagnitude);
                            }

                            // The edge check runs on every drag event, so the timer starts when
                            // the chart reaches a usable screen edge and stops when it leaves.
                            CheckScalingContinuation(m_eOpsState == EnumOpsState.SCALING_MAX);

                            if (m_eOpsState == EnumOpsState.SCALING_MIN)
                            {
                                // The new minimum must stay strictly below the maximum. A drag
                                // past the other end is ignored and the last valid value stays.
                                if (nNewValue != m_dMinimum && nNewValue < m_dMaximum)
                                {
                                    SetMinimum(nNewValue);
                                    m_requestRedraw = true;
                                }
                            }
                            else if (m_eOpsState == EnumOpsState.SCALING_MAX)
                            {
                                if (nNewValue != m_dMaximum && m_dMinimum < nNewValue)
                                {
                                    SetMaximum(nNewValue);
                                    m_requestRedraw = true;
                                }
                            }
                        }
                    }

                    // Generic linear path: the press-time end value plus the pixel delta.
                    if (!bHandled)
                    {
                        if (m_eOpsState == EnumOpsState.SCALING_MIN)
                        {
                            // For example, a start minimum of 0 and a delta of 10 gives 10. With
                            // snapping and a major division of 4, it rounds to the nearest
                            // multiple of 4, which is 8.
                            double nNewValue = this.m_dMouseDownStartMin + dValueDelta;

                            if (m_bMouseDragSnapToDiv)
                            {
                                nNewValue = ChartTools.RoundToNearestInterval(nNewValue, m_dMajorDivMagnitude);
                            }

                            CheckScalingContinuation(false);

                            if (nNewValue != m_dMinimum && nNewValue < m_dMaximum)
                            {
                                SetMinimum(nNewValue);
                                m_requestRedraw = true;
                            }
                        }
                        else if (m_eOpsState == EnumOpsState.SCALING_MAX)
                        {
                            double nNewValue = this.m_dMouseDownStartMax + dValueDelta;

                            if (m_bMouseDragSnapToDiv)
                            {
                                nNewValue = ChartTools.RoundToNearestInterval(nNewValue, m_dMajorDivMagnitude);
                            }

                            CheckScalingContinuation(true);

                            // The new maximum must stay strictly above the minimum; otherwise the
                            // drag event changes nothing.
                            if (nNewValue != m_dMaximum && m_dMinimum < nNewValue)
                            {
                                SetMaximum(nNewValue);
                                m_requestRedraw = true;
                            }
                        }
                    }
                }
                else if (this is AxisY)
                {
                    // Logarithmic Y axis: the value is not linear in pixels, so the press-time
                    // pixel coordinate of the end is shifted and converted back through the
                    // press-time log range.
                    AxisY axisYThis = this as AxisY;
                    float fAxisTop = 0;float fAxisHeight = 0;
                    float fDrag = nDragY;
                    axisYThis.GetGraphSegmentTopAndHeight(out fAxisTop, out fAxisHeight);
                    if (this.m_eOpsState == EnumOpsState.SCALING_MIN)
                    {
                        var sMinLog = this.m_dRangeMinimumLog;
                        var sMaxLog = this.m_dRangeMaximumLog;

                        //force proper conversions
                        this.m_dRangeMinimumLog = this.m_dMouseDownStartLogMin;
                        this.m_dRangeMaximumLog = this.m_dMouseDownStartLogMax;
                        // Subtracting the drag moves the coordinate up the screen for an upward
                        // drag, because nDragY is positive when the pointer moves up.
                        double vNewValueUnrounded = axisYThis.CoordToValueFlipped(m_fMouseDownStartMinCoord - fDrag, fAxisTop, fAxisHeight);
                        if (this.m_bMouseDragSnapToDiv)
                        {                            
                            vNewValueUnrounded = ChartTools.RoundToLogInterval(vNewValueUnrounded, m_dLogBase);
                        }
                        this.m_dRangeMinimumLog = sMinLog;
                        this.m_dRangeMaximumLog = sMaxLog;

                        bool isZeroLogClampCase = false;

                        CheckScalingContinuation(false);

                        // Values under m_dZeroLogClamp are raised to it. If the minimum is already
                        // at or below the clamp, the update is skipped entirely and the minimum
                        // does not move.
                        if (vNewValueUnrounded < m_dZeroLogClamp)
                        {
                            vNewValueUnrounded = m_dZeroLogClamp;
                            if (axisYThis.m_dMinimum <= m_dZeroLogClamp)
                            {
                                isZeroLogClampCase = true;
                            }
                        }

                        if (!isZeroLogClampCase)
                        {
                            if (vNewValueUnrounded != m_dMinimum && vNewValueUnrounded < m_dMaximum)
                            {
                                SetMinimum(vNewValueUnrounded);
                                m_requestRedraw = true;
                            }
                        }
                    }
                    else if (this.m_eOpsState == EnumOpsState.SCALING_MAX)
                    {
                        var sMinLog = this.m_dRangeMinimumLog;
                        var sMaxLog = this.m_dRangeMaximumLog;

                        //force proper conversions
                        this.m_dRangeMinimumLog = this.m_dMouseDownStartLogMin;
                        this.m_dRangeMaximumLog = this.m_dMouseDownStartLogMax;
                        // Same conversion as the minimum case, applied to the press-time
                        // coordinate of the maximum. There is no clamp step here; the only guard
                        // is that the result stays above the minimum.
                        double vNewValueUnrounded = axisYThis.CoordToValueFlipped(m_fMouseDownStartMaxCoord - fDrag, fAxisTop, fAxisHeight);

                        CheckScalingContinuation(true);

                        if (this.m_bMouseDragSnapToDiv)
                        {
                            vNewValueUnrounded = ChartTools.RoundToLogInterval(vNewValueUnrounded, m_dLogBase);
                        }
                        this.m_dRangeMinimumLog = sMinLog;
                        this.m_dRangeMaximumLog = sMaxLog;

                        if (vNewValueUnrounded != m_dMaximum && m_dMinimum < vNewValueUnrounded)
                        {
                            SetMaximum(vNewValueUnrounded);
                            m_requestRedraw = true;
                        }
                    }
                }
                else if (this is AxisX)
                {
                    // Logarithmic X axis: the press-time range is swapped in so CoordToValue
                    // converts against it, and the live range is restored before any comparison.
                    AxisX axisXThis = this as AxisX;
                    float fDrag = nDragX;

                    if (this.m_eOpsState == EnumOpsState.SCALING_MIN)
                    {
                        var sMin = this.m_dMinimum;
                        var sMax = this.m_dMaximum;

                        //force proper conversion
                        this.m_dMinimum = this.m_dMouseDownStartMin;
                        this.m_dMaximum = this.m_dMouseDownStartMax;
                        double vNewValueUnrounded = 0;
                        // The shifted coordinate is truncated to a whole pixel before conversion,
                        // so sub-pixel positions map to the pixel to their left.
                        axisXThis.CoordToValue((int)(m_fMouseDownStartMinCoord + fDrag), out vNewValueUnrounded, false, true);

                        if (this.m_bMouseDragSnapToDiv)
                        {
                            vNewValueUnrounded = ChartTools.RoundToLogInterval(vNewValueUnrounded, m_dLogBase);
                        }

                        this.m_dMinimum = sMin;
                        this.m_dMaximum = sMax;

                        bool isZeroLogClampCase = false;

                        CheckScalingContinuation(false);

                        // Same clamp rule as the Y axis: a result under the clamp is raised to it,
                        // and no update happens when the minimum already sits at or below the
                        // clamp.
                        if (vNewValueUnrounded < m_dZeroLogClamp)
                        {
                            vNewValueUnrounded = m_dZeroLogClamp;
                            if (axisXThis.m_dMinimum <= m_dZeroLogClamp)
                            {
                                isZeroLogClampCase = true;
                            }
                        }

                        if (!isZeroLogClampCase)
                        {
                            if (m_dMinimum != vNewValueUnrounded && vNewValueUnrounded < m_dMaximum)
                            {
                                SetMinimum(vNewValueUnrounded);
                                m_requestRedraw = true;
                            }
                        }
                    }
                    else if (this.m_eOpsState == EnumOpsState.SCALING_MAX)
                    {
                        var sMin = this.m_dMinimum;
                        var sMax = this.m_dMaximum;

                        //force proper behaviour
                        this.m_dMinimum = this.m_dMouseDownStartMin;
                        this.m_dMaximum = this.m_dMouseDownStartMax;

                        double vNewValueUnrounded = 0;
                        axisXThis.CoordToValue((int)(m_fMouseDownStartMaxCoord + fDrag), out vNewValueUnrounded, false, true);

                        CheckScalingContinuation(true);

                        if (this.m_bMouseDragSnapToDiv)
                        {
                            vNewValueUnrounded = ChartTools.RoundToLogInterval(vNewValueUnrounded, m_dLogBase);
                        }
                        //restore state
                        this.m_dMinimum = sMin;
                        this.m_dMaximum = sMax;

                        if (vNewValueUnrounded != m_dMaximum && m_dMinimum < vNewValueUnrounded)
                        {
                            SetMaximum(vNewValueUnrounded);
                            m_requestRedraw = true;
                        }
                    }
                }
                
            }

            // True while scaling or while merely hovering a nib. This blocks a scroll from
            // starting on a nib and marks the axis as hovered.
            bool bOperationisPerformed = this.m_eOpsState == EnumOpsState.SCALING_MIN
                || this.m_eOpsState == EnumOpsState.SCALING_MAX
                || this.m_eInteractionState == EnumInteractionState.OVER_NIB_SCALE_MIN
                || this.m_eInteractionState == EnumInteractionState.OVER_NIB_SCALE_MAX;

            // A hovered nib shows as IdleOver unless a drag is already running.
            if (bOperationisPerformed && this.m_interactionState != UserInteractiveObject.InteractionState.Drag)
            {
                this.m_interactionState = UserInteractiveObject.InteractionState.IdleOver;
            }

            // A scroll starts only on a primary-button press over the axis area, with no nib
            // involved and scrolling allowed. It does not depend on whether scaling is allowed.
            if (m_eInteractionState == EnumInteractionState.OVER_AXIS_AREA
                    && !bOperationisPerformed
                    && m_bAllowMouseScrolling
                    && eventType == UserInteractiveDeviceEventType.ButtonDown
                    && controlDown)
            {
                //SCROLLING LEFT/RIGHT                        
                this.m_eOpsState = EnumOpsState.SCROLLING;

                // The scroll origin is the base class's button-down position.
                this.SaveScrollingStartPositions(forView, m_iButtonDownX, m_iButtonDownY);

                return true;
            }

            // Scroll in progress: a new range is computed and applied, and the scroll range change
            // is raised on every drag event, even when the range did not change.
            if (this.m_eOpsState == EnumOpsState.SCROLLING)
            {
                double vOldMin = this.m_dMinimum;
                double vOldMax = this.m_dMaximum;
                this.m_interactionState = UserInteractiveObject.InteractionState.Drag;
                m_fScrollWheelDelta = 0;
                double dMin = this.m_dMinimum;
                double dMax = this.m_dMaximum;
                // Linear scrolling keeps this width unchanged, so the range only moves.
                double dRange = (this.m_dMaximum - this.m_dMinimum);
                bool bispositiveinfinity = false;

                // The virtual calculation moves both ends by the same value delta.
                if (this.m_scaleType == ScaleType.Linear)
                    CalculateScrollNewMinMaxValues(forView, this.m_iMouseScrollStartX - m_iMouseX, ref m_iMouseScrollStartX,
                    m_iMouseX, m_iMouseY, ref dMin, ref dMax, dRange);
                else
                {
                    // Logarithmic scroll: the drag is start minus current, so both end coordinates
                    // move by the same pixel offset. This keeps the on-screen width constant while
                    // the value ratio stays the same.
                    int nDragX = this.m_iMouseScrollStartX - m_iMouseX;
                    int nDragY = this.m_iMouseScrollStartY - m_iMouseY;

                    if (this is AxisY)
                    {
                        AxisY axisYThis = this as AxisY;
                        float fTop = 0; float fHeight = 0;
                        axisYThis.GetGraphSegmentTopAndHeight(out fTop, out fHeight);
                        // The press-time minimum and maximum are mapped to pixels, shifted by the
                        // drag and converted back with the current segment geometry.
                        float fPosMin = axisYThis.ValueToCoordFlipped(this.m_dMouseScrollStartX, fTop, fHeight);
                        float fPosMax = axisYThis.ValueToCoordFlipped(this.m_dMouseScrollStartY, fTop, fHeight);
                        dMin = axisYThis.CoordToValueFlipped((int)fPosMin + (float)nDragY, fTop, fHeight);
                        dMax = axisYThis.CoordToValueFlipped((int)fPosMax + (float)nDragY, fTop, fHeight);
                        // Infinity means an end left the computable range. Both ends are then
                        // moved by the last drag that produced finite values, so the axis stops at
                        // its last good position.
                        if (double.IsInfinity(dMax) || double.IsInfinity(dMin))
                        {
                            //Special case: min or max or both exceed the computable bounds. Move by the last valid drag instead.
                            dMin = axisYThis.CoordToValueFlipped((int)fPosMin + (float)m_iLastScrollDrag, fTop, fHeight);
                            dMax = axisYThis.CoordToValueFlipped((int)fPosMax + (float)m_iLastScrollDrag, fTop, fHeight);
                        }
                        else m_iLastScrollDrag = nDragY;
                        // The minimum is raised to the zero clamp and the maximum is recomputed
                        // from the shifted start coordinate, with the inverted log range flag off
                        // during the offset measurement. If the minimum was already at the clamp,
                        // bispositiveinfinity blocks the update.
                        if (dMin < m_dZeroLogClamp)
                        {
                            dMin = m_dZeroLogClamp;
                            bool oldValue = axisYThis.m_AxisScalingInvertedLogRange;
                            axisYThis.m_AxisScalingInvertedLogRange = false;

                            float ofs = axisYThis.ValueToCoordFlipped(dMin) - axisYThis.ValueToCoordFlipped(m_dZeroLogClamp);

                            axisYThis.m_AxisScalingInvertedLogRange = oldValue;
                            //cap scroll to only zero - prevent it from going under
                            dMax = axisYThis.CoordToValueFlipped((int)fPosMax + (float)nDragY - ofs, fTop, fHeight);
                            if (m_dMinimum <= m_dZeroLogClamp) bispositiveinfinity = true;
                        }
                    }
                    else if (this is AxisX)
                    {
                        AxisX axisXThis = this as AxisX;

                        // X axis variant of the same pixel-shift scroll, using ValueToCoord and
                        // CoordToValue on the horizontal axis.
                        float fPosMin = axisXThis.ValueToCoord(this.m_dMouseScrollStartX, true);
                        float fPosMax = axisXThis.ValueToCoord(this.m_dMouseScrollStartY, true);
                        dMin = 0;dMax = 0;
                        axisXThis.CoordToValue((int)fPosMin + nDragX, out dMin, false, true);
                        axisXThis.CoordToValue((int)fPosMax + nDragX, out dMax, false, true);

                        if (double.IsInfinity(dMax) || double.IsInfinity(dMin))
                        {
                            //Special case: min or max or both exceed the computable bounds. Move by the last valid drag instead.
                            axisXThis.CoordToValue((int)fPosMin + m_iLastScrollDrag, out dMin, false, true);
                            axisXThis.CoordToValue((int)fPosMax + m_iLastScrollDrag, out dMax, false, true);
                        }
                        else
                        {
                            m_iLastScrollDrag = nDragX;
                        }
                        // Same clamp handling as the Y axis: the minimum is raised to the clamp
                        // and the maximum is recomputed from the shifted start coordinate.
                        if (dMin < m_dZeroLogClamp)
                        {
                            dMin = m_dZeroLogClamp;

                            bool oldVal = axisXThis.m_AxisScalingInvertedLogRange;
                            axisXThis.m_AxisScalingInvertedLogRange = false;

                            float ofs = axisXThis.ValueToCoord(dMin, true) - axisXThis.ValueToCoord(m_dZeroLogClamp, true);

                            axisXThis.m_AxisScalingInvertedLogRange = oldVal;
                            //cap scroll to only zero - prevent it from going under
                            axisXThis.CoordToValue((int)(fPosMax + nDragX - ofs), out dMax, false, true);

                            if (m_dMinimum <= m_dZeroLogClamp) bispositiveinfinity = true;
                        }
                    }
                }

                // bispositiveinfinity marks the clamped case where the minimum was already at the
                // clamp. In that case, and when neither end changed, SetRange is not called.
                if (!bispositiveinfinity)
                {
                    if (dMin != m_dMinimum || dMax != m_dMaximum)
                    {
                        SetRange(dMin,dMax);
                        m_requestRedraw = true;
                    }
                }

                // Old range values are passed so listeners can compare them with the new range.
                RaiseScrollRangeChanged(vOldMin, vOldMax);
            }

            // With no button held, any operation is ended. The cursor is reset only if an
            // operation was active, and the interaction state falls back to IdleOver or Idle
            // according to the hit test.
            if (!controlDown && !altDown)
            {
                //reset state cursor if was not down
                if (this.m_eOpsState != EnumOpsState.NONE)
                {
                    SetChartCursor(MouseCursors.Default);
                }
                this.m_eOpsState = EnumOpsState.NONE;

                if (this.m_eInteractionState != EnumInteractionState.NONE)
                {
                    this.m_interactionState = UserInteractiveObject.InteractionState.IdleOver;
                }
                else
                {
                    this.m_interactionState = UserInteractiveObject.InteractionState.Idle;
                }
            }

            // Button-up always ends the operation. A non-idle object moves to Release so the
            // release can be observed once.
            if (eventType == UserInteractiveDeviceEventType.ButtonUp)
            {
                this.m_eOpsState = EnumOpsState.NONE;

                if (this.m_interactionState != UserInteractiveObject.InteractionState.Idle)
                {
                    this.m_interactionState = UserInteractiveObject.InteractionState.Release;
                }
            }

            // Another object that already responded to this event keeps control of the cursor.
            if (!bAlreadyResponded)
            {
                this.SetProperCursor();
            }

            // Hover changes on nibs or areas need a redraw even when the range is unchanged.
            this.m_requestRedraw |= eState != this.m_eInteractionState;
            return this.m_requestRedraw || this.m_interactionState != this.m_lastInteractionState;
        }

        /// <summary>
        /// Linear scroll step. The ratio is recomputed on each call. X uses xPxDiff (start minus
        /// current); Y uses current minus start. For example, with a ratio of 0.5, a start minimum
        /// of 10 and a range of 20, dragging X from 100 to 80 gives xPxDiff 20 and a delta of 10,
        /// so the range becomes 20..40.
        /// </summary>
        internal virtual void CalculateScrollNewMinMaxValues(Arction.Wpf.ChartingMVVM.Views.ViewXY.ViewXY forView, int xPxDiff, ref int xPxToAssignLater, int mousePosX, int mousePosY, ref double min, ref double max, double rangeOrig)
        {    
            m_dScrollingPxToValue = forView.GetCoordinateSensitivity(this, 100, 100, -1, -1d) / 100d;

            var vValueDelta = m_dScrollingPxToValue * (this is AxisX ? xPxDiff : mousePosY - m_iMouseScrollStartY);
            // The minimum comes from the scroll-start minimum and the maximum adds the original
            // width, so rounding cannot change the range width.
            min = this.m_dMouseScrollStartX + vValueDelta;
            max = min + rangeOrig;
        }

        /// <summary>
        /// Called on a scroll press. It records the pixel origin and the start range used by every
        /// later scroll event, and the drag start range kept by the base class.
        /// </summary>
        internal virtual void SaveScrollingStartPositions(Arction.Wpf.ChartingMVVM.Views.ViewXY.ViewXY forView, int xFromMouse, int yFromMouse)
        {
            m_fScrollWheelDelta = 0;
            this.m_iMouseScrollStartX = xFromMouse;
            this.m_iMouseScrollStartY = yFromMouse;

            // X axes skip the ratio here because the linear scroll step recomputes it on every
            // event.
            if (!(this is AxisX))
                m_dScrollingPxToValue = forView.GetCoordinateSensitivity(this, 100, 100, -1, -1d) / 100d;

            this.m_dMouseScrollStartX = this.m_dMinimum;
            this.m_dMouseScrollStartY = this.m_dMaximum;

            this.m_dDragStartMinimum = this.m_dMinimum;
            this.m_dDragStartMaximum = this.m_dMaximum;
        }

        /// <summary>
        /// True inside the inclusive draw rectangle, except on either nib, so a nib press is never
        /// treated as an axis-area press.
        /// </summary>
        internal virtual bool MouseOverAxisArea(int x, int y)
        {
            if (m_rectNibScaleMaxMouseOverDraw.Contains(x, y)) return false;
            if (m_rectNibScaleMinMouseOverDraw.Contains(x, y)) return false;

            if(m_rectDraw.Left<=x && x<=m_rectDraw.Right && m_rectDraw.Y<=y && y<=m_rectDraw.Bottom)
                return true;
            return false;
        }

        /// <summary>
        /// Decides whether the edge timer should run. The chart's render offset is converted from
        /// pixels to DIPs and then to screen coordinates, and that point is tested against the
        /// bounds of the screen that contains it. resultingMax selects whether the maximum or the
        /// minimum end continues.
        /// </summary>
        internal void CheckScalingContinuation(bool resultingMax)
        {
            int xScreen = 0;
            int yScreen = 0;

            Double2 chartPosition = this.m_chart.m_renderOffset;

            int xPos = (int)chartPosition.X;
            int yPos = (int)chartPosition.Y;

            var pos = new System.Windows.Point(DpiHelper.PxToDip(xPos, true), DpiHelper.PxToDip(yPos, false));
            System.Windows.Point ptScreen = this.m_chart.PointToScreen(pos);

            xScreen = (int)ptScreen.X;
            yScreen = (int)ptScreen.Y;

            System.Drawing.Rectangle screenBounds = Screen.FromPoint(new System.Drawing.Point(xScreen, yScreen)).Bounds;
            double rRef = screenBounds.Width + screenBounds.X;
            double bRef = screenBounds.Height + screenBounds.Y;

            // X axis: within 10 pixels of the left or right screen edge, a probe point 5 pixels
            // beyond that edge is tested. For example, on a screen at X=0 with width 1920, x below
            // 10 probes -5 and x above 1910 probes 1925. Continuation starts only when no
            // monitor's working area contains the probe point.
            if (this is AxisX) 
            {
                if (screenBounds.X + 10 > xScreen)
                {
                    if (NeedsGitterSegmentResizeContinuation(screenBounds.X - 5, yScreen))
                    {
                        m_scalingContinuation = resultingMax ? ScalingContinuation.LEFT_CONTINUATION_MAX
                            : ScalingContinuation.LEFT_CONTINUATION_MIN;
                        m_onScalingContinuation = true;
                    }
                    else StopScalingContinuation();
                }
                else if (rRef - 10 < xScreen)
                {
                    if (NeedsGitterSegmentResizeContinuation((int)rRef + 5, yScreen))
                    {
                        m_scalingContinuation = resultingMax ? ScalingContinuation.RIGHT_TRAILING_CONTINUATION_MAX
                            : ScalingContinuation.RIGHT_TRAILING_CONTINUATION_MIN;
                        m_onScalingContinuation = true;
                    }
                    else StopScalingContinuation();
                }
                else
                {
                    StopScalingContinuation();
                }
            }
            else if (this is AxisY) 
            {
                // Y axis: the top edge maps to the trailing (increasing) direction and the bottom
                // edge to the leading (decreasing) direction, with the same 10-pixel zone and
                // 5-pixel probe.
                if (screenBounds.Y + 10 > yScreen)
                {
                    if (NeedsGitterSegmentResizeContinuation(xScreen, screenBounds.Y - 5))
                    {
                        m_scalingContinuation = resultingMax ? ScalingContinuation.RIGHT_TRAILING_CONTINUATION_MAX
                                : ScalingContinuation.RIGHT_TRAILING_CONTINUATION_MIN;
                        m_onScalingContinuation = true;
                    }
                    else StopScalingContinuation();
                }
                else if (bRef - 10 < yScreen)
                {
                    if (NeedsGitterSegmentResizeContinuation(xScreen, (int)bRef + 5))
                    {
                        m_scalingContinuation = resultingMax ? ScalingContinuation.LEFT_CONTINUATION_MAX
                            : ScalingContinuation.LEFT_CONTINUATION_MIN;
                        m_onScalingContinuation = true;
                    }
                    else StopScalingContinuation();
                }
                else
                {
                    StopScalingContinuation();
                }
            }
            else
            {
                StopScalingContinuation();
            }
 
            // The shared chart timer follows the flag on each check, so one call both starts and
            // stops it.
            if (m_onScalingContinuation) m_owner.Chart.m_scalingTimer.Start();
            else m_owner.Chart.m_scalingTimer.Stop();
        }

        /// <summary>
        /// One edge-timer tick. It moves the chosen end of the range by a step and also stores the
        /// result as the drag start value, so the next pointer event continues from there. It then
        /// checks the edge again, which may stop the timer, before applying the value.
        /// </summary>
        internal void PerformResizeForScalingContinuation()
        {
            double rg = m_dMaximum - m_dMinimum;
            var increment = 0d;
            switch (this.m_scalingContinuation)
            {
                case ScalingContinuation.LEFT_CONTINUATION_MAX:
                    {
                        if (this.m_scaleType == ScaleType.Linear)
                        {
                            // Linear step is range times speed. For example, with 0..100 and 0.01
                            // on an unreversed axis, the maximum becomes 99; a reversed axis gives
                            // 101.
                            increment = m_dMaximum + (m_bReversed ? rg : -rg) * m_scalingSpeed;
                        }
                        else
                        {
                            // Logarithmic step is proportional to the end value. For example, a
                            // maximum of 1000 with 0.05 becomes 950, or 1050 when reversed.
                            increment = m_dMaximum + (m_bReversed ? m_dMaximum : -m_dMaximum) * m_logScalingSpeed;
                        }
                        m_dMouseDownStartMax = increment;
                        CheckScalingContinuation(true);
                        SetMaximum(increment);
                        break;
                    }
                case ScalingContinuation.RIGHT_TRAILING_CONTINUATION_MAX:
                    {
                        if (this.m_scaleType == ScaleType.Linear)
                        {
                            // Trailing direction grows the end on an unreversed axis. For example,
                            // a range of 0..100 moves the maximum to 101 per tick.
                            increment = m_dMaximum + (m_bReversed ? -rg : rg) * m_scalingSpeed;
                        }
                        else
                        {
                            increment = m_dMaximum + (m_bReversed ? -m_dMaximum : m_dMaximum) * m_logScalingSpeed;
                        }
                        m_dMouseDownStartMax = increment;
                        CheckScalingContinuation(true);
                        SetMaximum(increment);
                        break;
                    }
                case ScalingContinuation.LEFT_CONTINUATION_MIN:
                    {
                        if (this.m_scaleType == ScaleType.Linear)
                        {
                            increment = m_dMinimum + (m_bReversed ? rg : -rg) * m_scalingSpeed;
                        }
                        else
                        {
                            increment = m_dMinimum + (m_bReversed ? m_dMinimum : -m_dMinimum) * m_logScalingSpeed;
                        }
                        m_dMouseDownStartMin = increment;
                        CheckScalingContinuation(false);
                        SetMinimum(increment);
                        break;
                    }
                case ScalingContinuation.RIGHT_TRAILING_CONTINUATION_MIN:
                    {
                        if (this.m_scaleType == ScaleType.Linear)
                        {
                            increment = m_dMinimum + (m_bReversed ? -rg : rg) * m_scalingSpeed;
                        }
                        else
                        {
                            increment = m_dMinimum + (m_bReversed ? -m_dMinimum : m_dMinimum) * m_logScalingSpeed;
                        }
                        m_dMouseDownStartMin = increment;
                        CheckScalingContinuation(false);
                        SetMinimum(increment);
                        break;
                    }
            }
        }
        /// <summary>
        /// Returns true when the point lies in no monitor's working area, which means there is no
        /// neighbouring screen to drag onto. An empty screen list also gives true.
        /// </summary>
        internal bool NeedsGitterSegmentResizeContinuation(int x, int y) 
        {
            var pt = new System.Drawing.Point(x, y);
            
            var screens = Screen.AllScreens;

            bool anyOutside = true;

            foreach (var s in screens)
            {
                if (s.WorkingArea.Contains(pt)) 
                {
                    anyOutside = false;
                    break;
                }
            }

            return anyOutside;
        }

        /// <summary>
        /// When a continuation was active, the drag snapshot is taken again from the current range,
        /// so a resumed drag does not jump back to the range from before the timer ran. The state
        /// is then cleared, but the timer itself is not stopped here.
        /// </summary>
        internal void StopScalingContinuation()
        {
            if (m_onScalingContinuation)
            {
                SaveScalingStateValues(m_chart.ViewXY);
            }
            m_scalingContinuation = ScalingContinuation.NONE;
            m_onScalingContinuation = false;
        }

        /// <summary>
        /// Scaling is allowed when mouse scaling is on and either the aspect ratio lock is off or
        /// this axis is not the locked one. An axis missing from its view's list gets index -1. For
        /// example, with the lock on X index 0, the first X axis cannot be scaled but the second
        /// can.
        /// </summary>
        internal bool IsAxisScalingAllowedForView(Arction.Wpf.ChartingMVVM.Views.ViewXY.ViewXY forView)
        {
            ZoomPanOptions zoomPanOptions = forView.m_zoomPanOptions;
            bool bNotAspectRatioAxis = true;

            if (this is AxisX)
            {
                int index = forView.m_listXAxes != null ? forView.m_listXAxes.IndexOf(this as AxisX) : -1;
                bNotAspectRatioAxis = index != zoomPanOptions.m_aspectRatio.m_iXAxisIndex;
            }
            else if (this is AxisY)
            {
                int index = forView.m_listYAxes != null ? forView.m_listYAxes.IndexOf(this as AxisY) : -1;
                bNotAspectRatioAxis = index != zoomPanOptions.m_aspectRatio.m_iYAxisIndex;
            }

            return m_bAllowMouseScaling
                && (zoomPanOptions.m_aspectRatio.m_aspectRatio == ViewAspectRatio.Off || bNotAspectRatioAxis);
        }

        /// <summary>
        /// Save scaling state values.
        /// </summary>        
        internal void SaveScalingStateValues(Arction.Wpf.ChartingMVVM.Views.ViewXY.ViewXY forView)
        {
            // Snapshot taken when scaling begins, and again when a continuation stops. It covers
            // the pointer position, the pixel-to-value ratio, and the linear and logarithmic range
            // with their pixel coordinates.
            this.m_iMouseDownX = m_iMouseX;
            this.m_iMouseDownY = m_iMouseY;

            m_dScalingPxToValue = forView.GetCoordinateSensitivity(this, 100, 100, -1, -1d) / 100d;

            this.m_dMouseDownStartMin = this.m_dMinimum;
            this.m_dMouseDownStartMax = this.m_dMaximum;

            this.m_dMouseDownStartLogMin = this.m_dRangeMinimumLog;
            this.m_dMouseDownStartLogMax = this.m_dRangeMaximumLog;

            if (this is AxisY)
            {
                AxisY axisYThis = this as AxisY;
                var fTop = 0f;var fHeight = 0f;
                axisYThis.GetGraphSegmentTopAndHeight(out fTop, out fHeight);

                // Y coordinates are measured within the axis's graph segment, so stacked segments
                // convert correctly.
                this.m_fMouseDownStartMinCoord = axisYThis.ValueToCoordFlipped(this.m_dMouseDownStartMin, fTop, fHeight);
                this.m_fMouseDownStartMaxCoord = axisYThis.ValueToCoordFlipped(this.m_dMouseDownStartMax, fTop, fHeight);
            }
            else
            {
                AxisX axisXThis = this as AxisX;

                this.m_fMouseDownStartMinCoord = axisXThis.ValueToCoord(this.m_dMouseDownStartMin, true);
                this.m_fMouseDownStartMaxCoord = axisXThis.ValueToCoord(this.m_dMouseDownStartMax, true);

                // X axes also keep a copy of the grid tick strategy, which the DateTime drag path
                // swaps in during conversion so later changes to the live strategy do not affect
                // the drag.
                axisXThis.m_gridTickStrategyForCalculation = axisXThis.m_gridTickStrategy.Clone();
            }
        }

        /// <summary>
        /// Gets the major tick values inside the axis range.
        /// </summary>
        public double[] GetMajorTicks()
        {
            // Returns the major tick values inside the current range, sorted ascending. The result
            // is empty when the chart is not ready to render or the axis has no owner.
            List<double> listGridEnd = new List<double>();
            string sFormatter = "";

            if (this is AxisX)
            {
                var axisXThis = this as AxisX;

                if (ExtensionsClass.IsReadyForRendering(axisXThis.m_chart, false) && axisXThis.m_owner != null)
                {
                    // Horizontal axis length is the client width minus the view's left and right
                    // margins. For example, 800 - 50 - 30 gives 720 pixels.
                    int nAxisLengthPixels = axisXThis.m_chart.m_iClientWidth
                        - axisXThis.m_chart.m_viewXY.m_iMarginLeft - axisXThis.m_chart.m_viewXY.m_iMarginRight;

                    if (this.m_bAutoDivSpacing && m_scaleType == ScaleType.Linear)
                    {
                        listGridEnd.AddRange(axisXThis.CalcGitterScreenPosListX(nAxisLengthPixels, 0, out sFormatter, axisXThis.m_dMinimum, axisXThis.m_dMaximum));
                        listGridEnd = FilterGridList(listGridEnd, axisXThis.m_dMinimum, axisXThis.m_dMaximum);

                        // In sweeping mode the ticks of the next range, shifted up by one full
                        // width, are appended too. For example, a range of 0..10 also yields ticks
                        // from 10..20.
                        if (axisXThis.m_enumScrollMode == XAxisScrollMode.Sweeping) 
                        {
                            double range = axisXThis.m_dMaximum - axisXThis.m_dMinimum;

                            List<double> intermed = new List<double>();
                            intermed.AddRange(axisXThis.CalcGitterScreenPosListX(nAxisLengthPixels, 0, 
                                out sFormatter, axisXThis.m_dMinimum + range, axisXThis.m_dMaximum + range));

                            listGridEnd.AddRange(FilterGridList(intermed, axisXThis.m_dMinimum + range, axisXThis.m_dMaximum + range));
                        }
                    }
                    else if (m_scaleType == ScaleType.Logarithmic)
                    {
                        listGridEnd.AddRange(axisXThis.CalcDefaultGitterScreenPosListLogarithmic());
                        listGridEnd = FilterGridList(listGridEnd, axisXThis.m_dMinimum, axisXThis.m_dMaximum);
                    }
                    else 
                    {
                        listGridEnd.AddRange(axisXThis.CalcGitterScreenPosListStatic(axisXThis.m_dMinimum, axisXThis.m_dMaximum, nAxisLengthPixels));
                        listGridEnd = FilterGridList(listGridEnd, axisXThis.m_dMinimum, axisXThis.m_dMaximum);
                    }
                }
            }
            else if (this is AxisY)
            {
                AxisY axisYThis = this as AxisY;

                if (ExtensionsClass.IsReadyForRendering(axisYThis.m_chart, false)
                    && axisYThis.m_chart.m_renderer != null
                    && axisYThis.m_owner != null)
                {
                    float fAxisTop; float fAxisHeight;
                    axisYThis.GetGraphSegmentTopAndHeight(out fAxisTop, out fAxisHeight);

                    // Y axes use the height of their graph segment as the axis length.
                    float fAxisLengthPixels = fAxisHeight;
                    if (this.m_bAutoDivSpacing && m_scaleType == ScaleType.Linear)
                    {
                        listGridEnd.AddRange(axisYThis.CalcGitterScreenPosListY(fAxisLengthPixels, out sFormatter, axisYThis.m_chart.m_renderer));
                        listGridEnd = FilterGridList(listGridEnd, axisYThis.m_dMinimum, axisYThis.m_dMaximum);
                    }
                    else if (m_scaleType == ScaleType.Logarithmic)
                    {
                        listGridEnd.AddRange(axisYThis.CalcDefaultGitterScreenPosListLogarithmic());
                        listGridEnd = FilterGridList(listGridEnd, axisYThis.m_dMinimum, axisYThis.m_dMaximum);
                    }
                    else
                    {
                        listGridEnd.AddRange(axisYThis.CalcGitterScreenPosListStatic(axisYThis.m_dMinimum, axisYThis.m_dMaximum, fAxisLengthPixels));
                        listGridEnd = FilterGridList(listGridEnd, axisYThis.m_dMinimum, axisYThis.m_dMaximum);
                    }
                }
            }

            // Sorted because the sweeping case appends a second list after the first.
            listGridEnd.Sort();
            return listGridEnd.ToArray();
        }
        /// <summary>
        /// Keeps values within the inclusive range and preserves order. A null list gives an empty
        /// list rather than an exception.
        /// </summary>
        internal List<double> FilterGridList(List<double> list, double minimum, double maximum)
        {
            var filteredList = new List<double>();
            if (list == null) return filteredList;
            foreach (var element in list)
                if (element >= minimum && element <= maximum)
                    filteredList.Add(element);

            return filteredList;
        }
        #endregion MouseHandling

        #region PreUpdateRange

        /// <summary>
        /// Only the first call after a reset records the range. Repeated calls keep the oldest
        /// range until ResetPreUpdateRange clears the flag.
        /// </summary>
        internal void StorePreUpdateRange()
        {
            if (!this.m_bPreUpdateRangeStored)
            {
                this.m_bPreUpdateRangeStored = true;
                this.m_dPreUpdateMinimum = this.m_dMinimum;
                this.m_dPreUpdateMaximum = this.m_dMaximum;
            }
        }
        internal void ResetPreUpdateRange()
        {
            m_bPreUpdateRangeStored = false;
        }
        #endregion PreUpdateRange

        #region SetProperCursor
        /// <summary>
        /// Set proper cursor
        /// </summary>
        public override void SetProperCursor()
        {
            if (this.m_interactionState == UserInteractiveObject.InteractionState.Drag)
            {
                if (this.m_eOpsState == EnumOpsState.SCALING_MIN || this.m_eOpsState == EnumOpsState.SCALING_MAX)
                {
                    SetChartCursor(this.m_cursorNibScaleDrag);
                }
                else if (this.m_eOpsState == EnumOpsState.SCROLLING)
                {
                    SetChartCursor(this.m_cursorAxisScroll);
                }
                else
                {
                    SetChartCursor(MouseCursors.Default);
                }
            }
            else if (this.m_interactionState != UserInteractiveObject.InteractionState.Idle)
            {
                // No view means scaling permission cannot be checked, so the cursor is left as it
                // is.
                if (this.m_chart == null || this.m_chart.m_viewXY == null) return;

                if (this.IsAxisScalingAllowedForView(this.m_chart.m_viewXY))
                {
                    if (m_eInteractionState == EnumInteractionState.OVER_NIB_SCALE_MIN
                        || m_eInteractionState == EnumInteractionState.OVER_NIB_SCALE_MAX)
                    {
                        SetChartCursor(this.m_cursorNibScaleDrag);
                        return;
                    }
                }

                if (this.m_bAllowMouseScrolling)
                {
                    if (this.MouseOverScrollArea(this.m_iMouseX, this.m_iMouseY)
                        || this.MouseOverAxisArea(this.m_iMouseX, this.m_iMouseY))
                    {
                        SetChartCursor(this.m_cursorAxisScroll);
                        return;
                    }
                }

                SetChartCursor(MouseCursors.Default);
            }
            else
            {
                SetChartCursor(MouseCursors.Default);
            }

        }
        #endregion SetProperCursor

        /// <summary>
        /// Attaches the base class to the owner, then gives the nib this axis as its owner,
        /// creating a nib if there is none. The results are combined with OR, so a change in either
        /// reports true.
        /// </summary>
        internal override bool SetOwner(IChartNodeInt owner)
        {
            bool bMainSet = base.SetOwner(owner);

            if (this.m_scaleNib == null)
            {
                this.CreateScaleNib();
            }
            else
            {
                bMainSet |= this.m_scaleNib.SetOwner(this);
            }

            return bMainSet;
        }

        #region AxisXYBase constructors/destructor

        /// <summary>
        /// This constructor marks the axis as external and runs Construct itself, which creates the
        /// scale nib.
        /// </summary>
        internal AxisXYBase(ViewXY View, bool external)
            : base(View)
        {
            m_bExternalAxis = true;
            Construct();
        }

        #endregion constructors/destructor

        #region XY axis specific properties

        /// <summary>
        /// Gets owner view.
        /// </summary>
        [Browsable(false)]
        [Description("Gets owner view.")]
        public Arction.Wpf.ChartingMVVM.Views.ViewXY.ViewXY OwnerView
        {
            // Null when the owner is not an XY view.
            get { return m_owner as Arction.Wpf.ChartingMVVM.Views.ViewXY.ViewXY; }
        }

        /// <summary>
        /// Gets or sets if axis min and max values can be adjusted by user. Draws scale nibs in the ends of the axis. This is a dependency property.
        /// </summary>
        [DefaultValue(true)]
        [Description("Gets or sets if axis min and max values can be adjusted by user. Draws scale nibs in the ends of the axis. This is a dependency property.")]
        public bool AllowScaling
        {
            get { return (bool)GetValue(AllowScalingProperty); }
            set { SetValue(AllowScalingProperty, value); }
        }

        /// <summary>
        /// Gets or sets if axis scrolling is allowed by mouse. Drag from axis line. This is a dependency property.
        /// </summary>
        [DefaultValue(true)]
        [Description("Gets or sets if axis scrolling is allowed by mouse. Drag from axis line. This is a dependency property.")]
        public bool AllowScrolling
        {
            get { return (bool)GetValue(AllowScrollingProperty); }
            set { SetValue(AllowScrollingProperty, value); }
        }

        /// <summary>
        /// Gets or sets if axis scrolling or scaling snaps to divisions. This is a dependency property.
        /// </summary>
        [DefaultValue(false)]
        [Description("Gets or sets if axis scrolling or scaling snaps to divisions. This is a dependency property.")]
        public bool DragSnapToDiv
        {
            get { return (bool)GetValue(DragSnapToDivProperty); }
            set { SetValue(DragSnapToDivProperty, value); }
        }

        /// <summary>
        /// Allow series to be moved to this axis. This is a dependency property.
        /// </summary>
        [DefaultValue(true)]
        [Description("Allow series to be moved to this axis. This is a dependency property.")]
        public bool AllowSeriesDragDrop
        {
            get { return (bool)GetValue(AllowSeriesDragDropProperty); }
            set { SetValue(AllowSeriesDragDropProperty, value); }
        }

        /// <summary>
        /// Gets or sets scale nib appearance. This is a dependency property.
        /// </summary>
        [Description("Gets or sets scale nib appearance. This is a dependency property.")]
        public AxisDragNib ScaleNibs
        {
            get { return (AxisDragNib)GetValue(ScaleNibsProperty); }
            set { SetValue(ScaleNibsProperty, value); }
        }

        /// <summary>
        /// Gets or sets range revert state. Disable this if you don't want the RangeRevert operation to effect this axis. This is a dependency property.
        /// </summary>
        [DefaultValue(true)]
        [Description("Gets or sets range revert state. Disable this if you don't want the RangeRevert operation to effect this axis. This is a dependency property.")]
        public bool RangeRevertEnabled
        {
            get { return (bool)GetValue(RangeRevertEnabledProperty); }
            set { SetValue(RangeRevertEnabledProperty, value); }
        }

        /// <summary>
        /// Gets or sets range revert minimum. Sets axis Minimum to this value when Range revert operation is applied with mouse, or called by code. This is a dependency property.
        /// </summary>
        [DefaultValue(typeof(double), "0")]
        [Description("Gets or sets range revert minimum. Sets axis Minimum to this value when Range revert operation is applied with mouse, or called by code. This is a dependency property.")]
        public double RangeRevertMinimum
        {
            get { return (double)GetValue(RangeRevertMinimumProperty); }
            set { SetValue(RangeRevertMinimumProperty, value); }
        }

        /// <summary>
        /// Gets or sets range revert maximum. Sets axis Maximum to this value when Range revert operation is applied with mouse, or called by code. This is a dependency property.
        /// </summary>
        [DefaultValue(typeof(double), "100")]
        [Description("Gets or sets range revert maximum. Sets axis Maximum to this value when Range revert operation is applied with mouse, or called by code. This is a dependency property.")]
        public double RangeRevertMaximum
        {
            get { return (double)GetValue(RangeRevertMaximumProperty); }
            set { SetValue(RangeRevertMaximumProperty, value); }
        }

        /// <summary>
        /// Gets or sets axis reversed. Set true if you want to have low values higher and the high values lower on the graph. This is a dependency property.
        /// </summary>
        [DefaultValue(false)]
        [Description("Gets or sets axis reversed. Set true if you want to have low values higher and the high values lower on the graph. This is a dependency property.")]
        public bool Reversed
        {
            get { return (bool)GetValue(ReversedProperty); }
            set { SetValue(ReversedProperty, value); }
        }

        /// <summary>
        /// Gets or sets grid strip color. This is a dependency property.
        /// </summary>
        [Description("Gets or sets grid strip color. This is a dependency property.")]
        public Color GridStripColor
        {
            get { return (Color)GetValue(GridStripColorProperty); }
            set { SetValue(GridStripColorProperty, value); }
        }

        /// <summary>
        /// Gets or sets if zooming is enabled. This is a dependency property.
        /// </summary>
        [DefaultValue(true)]
        [Description("Gets or sets if zooming is enabled. This is a dependency property.")]
        public bool ZoomingEnabled
        {
            get { return (bool)GetValue(ZoomingEnabledProperty); }
            set { SetValue(ZoomingEnabledProperty, value); }
        }

        /// <summary>
        /// Gets or sets if panning is enabled. This is a dependency property.
        /// </summary>
        [DefaultValue(true)]
        [Description("Gets or sets if panning is enabled. This is a dependency property.")]
        public bool PanningEnabled
        {
            get { return (bool)GetValue(PanningEnabledProperty); }
            set { SetValue(PanningEnabledProperty, value); }
        }

        /// <summary>
        /// Gets or sets zoom origin. This is a dependency property.
        /// </summary>
        [DefaultValue(0d)]
        [Description("Gets or sets zoom origin. This is a dependency property.")]
        public double ZoomOrigin
        {
            get { return (double)GetValue(ZoomOriginProperty); }
            set { SetValue(ZoomOriginProperty, value); }
        }

        /// <summary>
        /// Gets or sets gap between labels and ticks. Value in in pixels. This is a dependency property.
        /// </summary>
        [DefaultValue(5.0)]
        [Description("Gets or sets gap between labels and ticks. Value in in pixels. This is a dependency property.")]
        public double LabelTicksGap
        {
            get { return (double)GetValue(LabelTicksGapProperty); }
            set { SetValue(LabelTicksGapProperty, value); }
        }

        /// <summary>
        /// Gets or sets end point labels visibility. This is a dependency property.
        /// </summary>
        [DefaultValue(false)]
        [Description("Gets or sets end point labels visibility. This is a dependency property.")]
        public bool EndPointLabelsVisible
        {
            get { return (bool)GetValue(EndPointLabelsVisibleProperty); }
            set { SetValue(EndPointLabelsVisibleProperty, value); }
        }

        /// <summary>
        /// Gets or sets end point labels visible preference over nearby major tick. This is a dependency property.
        /// </summary>
        [DefaultValue(false)]
        [Description("Gets or sets end point labels visible preference over nearby major tick. This is a dependency property.")]
        public bool PreferEndPointLabelsOverNearbyMajorTick
        {
            get { return (bool)GetValue(PreferEndPointLabelsOverNearbyMajorTickProperty); }
            set { SetValue(PreferEndPointLabelsOverNearbyMajorTickProperty, value); }
        }

        /// <summary>
        /// Gets or sets the number of major ticks that must be visible before end point labels are hidden. -1 means end point labels will be visible regardless of how many major ticks are visible.
        /// </summary>
        [DefaultValue(-1)]
        [Description("Gets or sets the number of major ticks that must be visible before end point labels are hidden. -1 means end point labels will be visible regardless of how many major ticks are visible.")]
        public int EndPointMajorTickThreshold
        {
            get { return (int)GetValue(EndPointMajorTickThresholdProperty); }
            set { SetValue(EndPointMajorTickThresholdProperty, value); }
        }
        #endregion XY axis specific properties

        #region public/internal members
        #region Dependency Properties
        /// <summary>
        /// The defaults here match the field initializers for the flags and revert limits, so the
        /// mirror fields agree with the properties until a callback runs.
        /// </summary>
        public static readonly DependencyProperty AllowScalingProperty = DependencyProperty.Register(StringTable.Get(86245), typeof(bool), typeof(AxisXYBase), new PropertyMetadata(true, OnAllowScalingChanged));
        public static readonly DependencyProperty AllowScrollingProperty = DependencyProperty.Register(StringTable.Get(86248), typeof(bool), typeof(AxisXYBase), new PropertyMetadata(true, OnAllowScrollingChanged));
        public static readonly DependencyProperty DragSnapToDivProperty = DependencyProperty.Register(StringTable.Get(86265), typeof(bool), typeof(AxisXYBase), new PropertyMetadata(false, OnDragSnapToDivChanged));
        public static readonly DependencyProperty AllowSeriesDragDropProperty = DependencyProperty.Register(StringTable.Get(86219), typeof(bool), typeof(AxisXYBase), new PropertyMetadata(true, OnAllowSeriesDragDropChanged));
        public static readonly DependencyProperty ScaleNibsProperty = DependencyProperty.Register(StringTable.Get(86183), typeof(AxisDragNib), typeof(AxisXYBase), new PropertyMetadata(null, OnScaleNibChanged));
        public static readonly DependencyProperty RangeRevertEnabledProperty = DependencyProperty.Register(StringTable.Get(86189), typeof(bool), typeof(AxisXYBase), new PropertyMetadata(true, OnRangeRevertEnabledChanged));
        public static readonly DependencyProperty RangeRevertMinimumProperty = DependencyProperty.Register(StringTable.Get(86202), typeof(double), typeof(AxisXYBase), new PropertyMetadata(0.0, OnRangeRevertMinimumChanged));
        public static readonly DependencyProperty RangeRevertMaximumProperty = DependencyProperty.Register(StringTable.Get(86167), typeof(double), typeof(AxisXYBase), new PropertyMetadata(100.0, OnRangeRevertMaximumChanged));
        public static readonly DependencyProperty ReversedProperty = DependencyProperty.Register(StringTable.Get(86372), typeof(bool), typeof(AxisXYBase), new PropertyMetadata(false, OnReversedChanged));
        public static readonly DependencyProperty GridStripColorProperty = DependencyProperty.Register(StringTable.Get(86379), typeof(Color), typeof(AxisXYBase), new PropertyMetadata(Colors.DarkOrange, OnGridStripColorChanged));
        public static readonly DependencyProperty ZoomingEnabledProperty = DependencyProperty.Register(StringTable.Get(86396), typeof(bool), typeof(AxisXYBase), new PropertyMetadata(true, OnZoomingEnabledChanged));
        public static readonly DependencyProperty PanningEnabledProperty = DependencyProperty.Register(StringTable.Get(86349), typeof(bool), typeof(AxisXYBase), new PropertyMetadata(true, OnPanningEnabledChanged));
        public static readonly DependencyProperty ZoomOriginProperty = DependencyProperty.Register(StringTable.Get(86366), typeof(double), typeof(AxisXYBase), new PropertyMetadata(0.0, OnZoomOriginChanged));

        /// <summary>
        /// Registered through ChartNode.Make with a validation callback, so invalid gaps are
        /// rejected before the change callback runs.
        /// </summary>
        public static readonly DependencyProperty LabelTicksGapProperty = ChartNode.Make<double, AxisXYBase>(StringTable.Get(86307), 5d, new PropertyChangedCallback(AxisBase.OnLabelTicksGapChanged), new ChartNode.ValueGetter(AxisBase.GetLabelTicksGapValue), new ValidateValueCallback(AxisBase.IsValidLabelTicksGap));
        public static readonly DependencyProperty EndPointLabelsVisibleProperty = DependencyProperty.Register(StringTable.Get(86325), typeof(bool), typeof(AxisXYBase), new PropertyMetadata(false, AxisBase.OnEndPointLabelsVisibleChanged));
        public static readonly DependencyProperty PreferEndPointLabelsOverNearbyMajorTickProperty = DependencyProperty.Register(StringTable.Get(86287), typeof(bool), typeof(AxisXYBase), new PropertyMetadata(false, AxisBase.OnPreferEndPointLabelsOverNearbyMajorTickChanged));
        /// <summary>
        /// The default of -1 keeps end point labels visible regardless of how many major ticks are
        /// visible.
        /// </summary>
        public static readonly DependencyProperty EndPointMajorTickThresholdProperty = DependencyProperty.Register(StringTable.Get(86519), typeof(int), typeof(AxisXYBase), new PropertyMetadata(-1, AxisBase.OnEndPointMajorTickThresholdChanged));
        #endregion Dependency Properties
        #endregion public/internal members


        #region Scaling

        /// <summary>
        /// Direction of the edge-timer continuation. On an unreversed axis, RIGHT_TRAILING moves
        /// the chosen end toward larger values and LEFT toward smaller ones; the MIN or MAX suffix
        /// selects which end moves. NONE means no continuation, and while any other value is set,
        /// input other than button-up is ignored.
        /// </summary>
        internal enum ScalingContinuation {
            NONE = 0,
            RIGHT_TRAILING_CONTINUATION_MIN = 1,
            LEFT_CONTINUATION_MIN = 2,
            RIGHT_TRAILING_CONTINUATION_MAX = 3,
            LEFT_CONTINUATION_MAX = 4
        }

        #endregion Scaling
    }
}
