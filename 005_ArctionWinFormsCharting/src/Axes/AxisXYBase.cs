/*
 * Adds mouse-driven range editing to XY chart axes: hit-testing of the nib and drag rectangles,
 * stretching one end of the range by dragging a nib, scrolling the whole range by dragging the
 * axis body, and continued scaling on a timer while the pointer sits at a screen edge.
 * IsPositionOver classifies the pointer into m_posResize, and OnInteraction reads that zone. On
 * button down, OnInteraction snapshots the starting range with InitializeDragScaleValues or
 * InitializeDragOffsetValues, then rebuilds Minimum and Maximum from the pixel displacement on
 * later events, with separate paths for linear and logarithmic scales and for AxisX and AxisY.
 * CheckScalingContinuation starts or stops the chart's scaling timer, and each timer step is
 * applied by ApplyScalingContinuation. The class also holds the revert range, the grid strip color
 * pair, the major tick listing and the enums that drive this state machine.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.Serialization;
using System.Windows.Forms;

using Arction.RenderingEngine;
using Arction.RenderingDefinitions;
using Arction.WinForms.Charting;
using Arction.WinForms.Charting.Fills;
using Arction.WinForms.Charting.LineStyles;
using Arction.WinForms.Charting.Ticks;
using Arction.WinForms.Charting.SeriesXY;
using Arction.WinForms.Charting.ImageHandling;
using Arction.WinForms.Charting.Markers;
using Arction.WinForms.Charting.Views;
using Arction.WinForms.Charting.TypeConverters;
using Arction.WinForms.Charting.Views.ViewXY;

namespace Arction.WinForms.Charting.Axes
{
    /// <summary>
    /// Axis base class for XY view.
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(GeneralTypeConverter))]
    [Description("Axis base class for XY view.")]
    public class AxisXYBase : AxisBase
    {
        #region fields

        // Resize support
        [NonSerialized]
        internal AxisResizePosition m_posResize = AxisResizePosition.IdleOut;
        /// <summary>
        /// Current drag operation: Idle, Move (scrolling the range) or stretching one nib.
        /// OnInteraction sets it on button down and returns it to Idle on button up, click, double
        /// click or when no button is pressed. m_posResize above is the hover zone last found by
        /// IsPositionOver.
        /// </summary>
        [NonSerialized]
        internal AxisMode m_modeResize = AxisMode.Idle;
        /// <summary>
        /// Hit rectangles in axis pixel coordinates. IsNibOver tests the resize area with a
        /// one-pixel margin, IsPositionOver tests the up and down nibs, and IsOverAxisArea tests
        /// the drag area. OnDeserialized clears all of them to default.
        /// </summary>
        [NonSerialized]
        internal RectangleRD m_rcdResizeArea;
        [NonSerialized]
        internal RectangleRD m_rcdUpNib;
        [NonSerialized]
        internal RectangleRD m_rcdDownNib;
        [NonSerialized]
        internal RectangleRD m_rcdAxisDragArea;
        // Drag support
        [NonSerialized]
        int m_iMouseDragInitial_xCoord;
        /// <summary>
        /// Pointer position at the moment a nib drag starts, stored by InitializeDragScaleValues;
        /// nib stretching measures its displacement from these, not from the previous event.
        /// </summary>
        [NonSerialized]
        int m_iMouseDragInitial_yCoord;
        /// <summary>
        /// Pointer position when a scroll (Move) starts, stored by InitializeDragOffsetValues; the
        /// linear scroll passes the x difference to CalculateDragScaleState and the log scroll uses
        /// both.
        /// </summary>
        [NonSerialized]
        internal int m_iMouseDragCurrent_xCoord;
        [NonSerialized]
        int m_iMouseDragCurrent_yCoord;
        /// <summary>
        /// Axis units per pixel sampled when a nib drag starts; the linear stretch multiplies it by
        /// the pixel displacement for both AxisX and AxisY.
        /// </summary>
        [NonSerialized]
        double m_dMouseDragCurrent_xValuePerCoord;
        /// <summary>
        /// Axis units per pixel for scrolling, refreshed by InitializeDragOffsetValues for non-X
        /// axes and on every call of CalculateDragScaleState.
        /// </summary>
        [NonSerialized]
        internal double m_dMouseScrollValuePerCoord;
        /// <summary>
        /// Range at the start of a nib drag; ApplyScalingContinuation moves these while the timer
        /// runs, so the stretch stays measured from the range the timer reached.
        /// </summary>
        [NonSerialized]
        double m_dMouseDragInitial_axisMin;
        [NonSerialized]
        double m_dMouseDragInitial_axisMax;
        /// <summary>
        /// Range at the start of a scroll; every Move event offsets from these, so the result
        /// depends on total displacement rather than adding up per-event steps.
        /// </summary>
        [NonSerialized]
        internal double m_dMouseDragInitial_axisMinVal;
        [NonSerialized]
        internal double m_dMouseDragInitial_axisMaxVal;
        /// <summary>
        /// Logarithmic range at the start of a nib drag, swapped in temporarily so valueAtCoord
        /// maps pixels against the starting scale.
        /// </summary>
        [NonSerialized]
        double m_dMouseDragInitial_axisMinLog;
        [NonSerialized]
        double m_dMouseDragInitial_axisMaxLog;
        /// <summary>
        /// Pixel positions of the starting minimum and maximum, used by the log stretch as the
        /// anchor that the displacement is applied to.
        /// </summary>
        [NonSerialized]
        float m_fMouseDragInitial_axisMinCoord;
        [NonSerialized]
        float m_fMouseDragInitial_axisMaxCoord;
        // Cache
        [NonSerialized]
        internal double m_dLastValidScrollDisplacement = double.NaN;
        [NonSerialized]
        internal int m_iLastValidScrollDisplacement = int.MaxValue;

        /// <summary>
        /// Direction of timer-driven scaling; OnInteraction ignores all input while it is anything
        /// other than NoScaling.
        /// </summary>
        internal ScalingContinuation m_scalingContinuation = ScalingContinuation.NoScaling;
        /// <summary>
        /// True while a continuation is running; StopScalingContinuation uses it to re-snapshot the
        /// drag start values only when a continuation actually stops.
        /// </summary>
        internal bool m_onScalingContinuation = false;
        /// <summary>
        /// Step factors for ApplyScalingContinuation. A linear step moves an end by 1% of the
        /// range, for example Maximum 100 with range 100 becomes 99. A log step moves it by 5% of
        /// its own value, for example 1000 becomes 950.
        /// </summary>
        internal double m_scalingSpeed = .01;
        internal double m_logScalingSpeed = .05;
        /// <summary>
        /// When true, stretched ends are rounded to the major division size (linear) or to the
        /// nearest power of the log base (logarithmic).
        /// </summary>
        internal bool m_bMouseDragSnapToDiv = false;
        /// <summary>
        /// Scale nib drawn with the axis; CreateScaleNib makes it in Construct, and SetScaleNib and
        /// ChangeOwner keep it attached to this axis.
        /// </summary>
        internal AxisDragNib m_scaleNib = null;

        /// <summary>
        /// User permissions checked by OnInteraction, SetProperCursor and CheckScalingPermission;
        /// scaling covers nib stretching, scrolling covers Move.
        /// </summary>
        internal bool m_bAllowMouseScaling = true;
        internal bool m_bAllowMouseScrolling = true;
        internal bool m_bAllowSeriesDragDrop = true;

        /// <summary>
        /// Range restored by a revert operation; defaults to 0 to 100, and StoreRangeRevertValues
        /// always stores them ordered.
        /// </summary>
        internal double m_dRangeRevertMinimum = 0.0;
        internal double m_dRangeRevertMaximum = 100.0;
        internal bool m_bRevertEnabled = true;

        /// <summary>
        /// On default Min and Max values on axis tells the minimum and maximum values of
        /// all data points on the axis (Ref AxisXY.FitSeries property), but there are cases
        /// where this is wanted to be reversed.
        /// </summary>
        internal bool m_bReversed = false;
        /// <summary>
        /// Stored and returned by ZoomOrigin only; nothing in this class reads it.
        /// </summary>
        internal double m_dZoomOrigin = 0.0;

        /// <summary>
        /// Cursors chosen by SetProperCursor: the first one for nib hover or stretching, the second
        /// one for scrolling.
        /// </summary>
        protected Cursor m_cursorNibScaleDrag = MouseCursors.SizeNS;
        protected Cursor m_cursorAxisScroll = MouseCursors.Hand;

        internal bool m_bZoomingEnabled = true;
        internal bool m_bPanningEnabled = true;

        // Grid strips
        [NonSerialized]
        internal ColorRD m_color_GridStrip = ColorRD.FromArgb(15, DefaultColors.AxisGridStrips.ToArgb());
        Color m_colorGridStripUI;

        /// <summary>
        /// Set to true after deserialization so the axis is recomputed before its next use.
        /// </summary>
        [NonSerialized]
        internal bool m_bUpdateNeeded = true;

        // Range stored for zoom-out operations
        [NonSerialized]
        internal double m_dNewDataMinimum;
        [NonSerialized]
        internal double m_dNewDataMaximum;
        [NonSerialized]
        internal bool m_bUsingNewData;
        [NonSerialized]
        internal bool m_bUsingOldData;
        [NonSerialized]
        internal double m_dOldDataMinimum;
        [NonSerialized]
        internal double m_dOldDataMaximum;
        #endregion

        #region constructors

        /// <summary>
        /// DO NOT USE THIS CONSTRUCTOR DIRECLY! FOR SERIALIZING PORPOSES ONLY!
        /// </summary>
        internal AxisXYBase() : this(null) { }
        /// <summary>
        /// The view may be null when reached from the parameterless constructor. SetColors seeds
        /// m_colorGridStripUI from the default render color so both color fields start out equal.
        /// </summary>
        internal AxisXYBase(ViewXY.ViewXY view) : base(view)
        {
            m_valueType = AxisValueType.Number;
            SetColors(m_color_GridStrip.ToColor());
        }

        /// <summary>
        /// Keeps the two color representations equal. Every change goes through here so the
        /// serialized Color and the render color can't drift apart.
        /// </summary>
        private void SetColors(Color fillColor)
        {
            m_colorGridStripUI = fillColor;
            m_color_GridStrip = m_colorGridStripUI.ToColorRD();
        }

        #endregion

        #region Dispose

        /// <summary>
        /// Dispose pattern for ChartXY derived class.
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            // The nib is disposed only on the managed path. Nulling it lets later null checks in
            // SetScaleNib and ChangeOwner treat it as absent.
            if (disposing && this.m_scaleNib != null)
            {
                m_scaleNib.Dispose();
                m_scaleNib = null;
            }
            base.Dispose(disposing);
        }

        #endregion

        /// <summary>
        /// Creates new Scale Nib, override this if you want a custom ScaleNib.
        /// </summary>
        protected virtual void CreateScaleNib()
        {
            // Get rid of the old instance if exists.
            if (m_scaleNib != null)
            {
                // Releases the previous nib before replacing it, so overriding CreateScaleNib in a
                // derived class still disposes the old instance.
                m_scaleNib.Dispose();
            }
            m_scaleNib = new AxisDragNib(this);
        }

        /// <summary>
        /// Inclusive hit test with one pixel of tolerance on every side. For example, with the
        /// area's X at 10, x = 9 hits and x = 8 misses.
        /// </summary>
        internal bool IsNibOver(int x, int y)
        {
            if (x >= m_rcdResizeArea.X - 1 && x <= m_rcdResizeArea.Right + 1 && y >= m_rcdResizeArea.Y - 1 && y <= m_rcdResizeArea.Bottom + 1)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Gets the current active graph area.
        /// </summary>
        /// <returns>Gets the current axis area coordinates.</returns>
        public RectangleXY GetActiveAxisArea()
        {
            // Each float coordinate is truncated toward zero by the int cast, so X = 10.7 becomes
            // 10 and Width = 20.9 becomes 20.
            return new RectangleXY() { X = (int)m_rcdAxisDragArea.X, Y = (int)m_rcdAxisDragArea.Y, Width = (int)m_rcdAxisDragArea.Width, Height = (int)m_rcdAxisDragArea.Height };
        }

        /// <summary>
        /// Tests if user defined point is over nib.
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <param name="useDIP">True if coordinates are in DIP</param>
        /// <returns></returns>
        public override bool IsPositionOver(int x, int y, bool useDIP = false)
        {
            // DIP input is converted in place to axis pixel space, because every rectangle tested
            // below is in that space.
            if (useDIP)
            {
                UserInteractiveObject.TranslateClinetDPIToAxisDPI(ref x, ref y);
            }
            // Resets the hover zone, then tests in a fixed order: up nib, down nib, resize area,
            // drag area; the last two both mean scroll. This writes m_posResize, which
            // OnInteraction and SetProperCursor read afterwards.
            m_posResize = AxisResizePosition.IdleOut;
            if (x >= m_rcdUpNib.X && x <= m_rcdUpNib.Right && y >= m_rcdUpNib.Y && y <= m_rcdUpNib.Bottom)
            {
                m_posResize = AxisResizePosition.IdleOverUpperPart;
            }
            else if (x >= m_rcdDownNib.X && x <= m_rcdDownNib.Right && y >= m_rcdDownNib.Y && y <= m_rcdDownNib.Bottom)
            {
                m_posResize = AxisResizePosition.IdleOverLowerPart;
            }
            else if (IsNibOver(x, y))
            {
                m_posResize = AxisResizePosition.IdleOverScroll;
            }
            else if (IsOverAxisArea(x, y))
            {
                m_posResize = AxisResizePosition.IdleOverScroll;
            }

            return m_posResize != AxisResizePosition.IdleOut;
        }
        
        /// <summary>
        /// Drag-area test that excludes both nibs, so a point on a nib is never reported as the
        /// scroll area even when the rectangles overlap.
        /// </summary>
        internal virtual bool IsOverAxisArea(int x, int y)
        {
            // If user is over the nib, that has been already asserted.
            if (m_rcdDownNib.Contains(x, y))
            {
                return false;
            }
            if (m_rcdUpNib.Contains(x, y))
            {
                return false;
            }
            // Bounds are inclusive on all four sides, matching the tests in IsPositionOver.
            return (m_rcdAxisDragArea.Left <= x && x <= m_rcdAxisDragArea.Right && m_rcdAxisDragArea.Y <= y && y <= m_rcdAxisDragArea.Bottom);
        }


        /// <summary>
        /// Field initializers do not run for deserialized objects, so this puts the transient
        /// hit-test, drag and cache fields back to their intended starting values and rebuilds the
        /// render color.
        /// </summary>
        [OnDeserialized]
        protected void OnDeserialized(StreamingContext context)
        {
            m_bUpdateNeeded = true;
            m_posResize = AxisResizePosition.IdleOut;
            m_modeResize = AxisMode.Idle;
            m_rcdResizeArea = default(RectangleRD);
            m_rcdUpNib = default(RectangleRD);
            m_rcdDownNib = default(RectangleRD);
            m_rcdAxisDragArea = default(RectangleRD);
            m_dLastValidScrollDisplacement = double.NaN;
            m_iLastValidScrollDisplacement = int.MaxValue;
            SetColors(m_colorGridStripUI);
        }

        /// <summary>
        /// If you want to change axis minimum and maximum values, the actual revert will be done using this.RangeRevertMinimum and this.RangeRevertMaximum properties.
        /// </summary>
        /// <param name="minimum">Minimum</param>
        /// <param name="maximum">Maximum</param>
        public void StoreRangeRevertValues(double minimum, double maximum)
        {
            // Ordering is independent of argument order: (80, 20) stores minimum 20 and maximum
            // 80.
            m_dRangeRevertMaximum = Math.Max(minimum, maximum);
            m_dRangeRevertMinimum = Math.Min(minimum, maximum);
        }

        #region Interactivity

        /// <summary>
        /// Passing the current nib again keeps it undisposed; passing null disposes the old nib and
        /// creates a default one through CreateScaleNib.
        /// </summary>
        private void SetScaleNib(AxisDragNib nib)
        {
            // Dispose old nib if not the same instance.
            if (m_scaleNib != null && m_scaleNib != nib)
            {
                m_scaleNib.Dispose();
            }

            // Set new nib.
            m_scaleNib = nib;
            if (m_scaleNib != null)
            {
                // Re-parents the supplied nib so it draws and hit-tests against this axis.
                m_scaleNib.ChangeOwner(this);
            }
            else
            {
                // Create default nib instance.
                CreateScaleNib();
            }
        }

        /// <summary>
        /// Mouse state machine for this axis. It returns true when the event started a drag, ended
        /// one with a click, changed the range or hover zone, or changed the interaction state
        /// since the previous event.
        /// </summary>
        internal override bool OnInteraction(UserInteractiveDeviceEventArgs currentState, UserInteractiveDeviceEventType eventType, VisibleUserInteractiveObjectChanges visibleChangesStored, bool triggerRedraw, bool triggerResize, bool storeStateForRedrawOptimization)
        {
            // Check that interactions are possible to be performed on this axis.
            if (!m_bVisible) { return false; }
            // Hidden or non-interactive axes and axes without an owning XY view consume nothing.
            if (!m_bUserInteraction) { return false; }
            if (m_ownerPart == null || m_ownerPart.m_viewXY == null) { return false; }

            // No interaction while scaling continues.
            if (m_scalingContinuation != ScalingContinuation.NoScaling) { return false; }

            // Store old state.
            AxisResizePosition oldResizePosition = m_posResize;

            // Call Base. Returns true if able to process mouse event.
            base.OnInteraction(currentState, eventType, visibleChangesStored, triggerRedraw, triggerResize, storeStateForRedrawOptimization);

            // Pointer coordinates used below (m_iMouseX, m_iMouseY) are read from fields the base
            // call has just updated.
            ViewXY.ViewXY viewXY = m_ownerPart.m_viewXY;
            // Both buttons are sampled so that release detection further down can require that
            // neither one is held.
            bool bLeftDown = currentState.IsButtonPressed(UserInteractiveDeviceButton.Primary);
            bool bRightDown = currentState.IsButtonPressed(UserInteractiveDeviceButton.Secondary);

            // The single & evaluates both operands. A left press on a nib starts a stretch only if
            // CheckScalingPermission allows it; a press elsewhere falls through to the scroll
            // check.
            if (eventType == UserInteractiveDeviceEventType.ButtonDown & bLeftDown)
            {
                // Store the initial coordinates for calculating the drag distance thresholds.
                if (CheckScalingPermission(viewXY))
                {
                    // The snapshot has to be taken before the mode changes, because every later
                    // stretch event measures from these stored values.
                    InitializeDragScaleValues(viewXY);
                    if (m_posResize == AxisResizePosition.IdleOverLowerPart)
                    {
                        m_modeResize = AxisMode.StretchLowerNib;
                        return true;
                    }
                    else if (m_posResize == AxisResizePosition.IdleOverUpperPart)
                    {
                        m_modeResize = AxisMode.StretchUpperNib;
                        return true;
                    }
                }
            }

            // Clicks end any drag and return at once; the state updates for clicks further down
            // run on other paths, not this one.
            if (eventType == UserInteractiveDeviceEventType.ButtonClicked || eventType == UserInteractiveDeviceEventType.ButtonDoubleClicked)
            {
                m_modeResize = AxisMode.Idle;
                return true;
            }



            // Lower or upper part of axis being dragged.
            if (m_modeResize == AxisMode.StretchUpperNib || m_modeResize == AxisMode.StretchLowerNib)
            {
                // Inform mouse is visible over interactive object
                m_stateUser = UserInteractiveObject.InteractionState.Drag;
                // Throughout this method the upper nib edits Minimum and the lower nib edits
                // Maximum.
                m_iMouseDragOffsetTemp_yCoord = 0;

                // Get the coordinate displacement
                int xCoordinateDisplacement;
                // Screen y grows downward, so moving up gives a positive y displacement. With the
                // drag starting at y 200 and the pointer now at 150, the displacement is 50; a
                // reversed nib flips both signs.
                int yCoordinateDisplacement;
                if (m_scaleNib.m_bReversed)
                {
                    xCoordinateDisplacement = m_iMouseDragInitial_xCoord - m_iMouseX;
                    yCoordinateDisplacement = m_iMouseY - m_iMouseDragInitial_yCoord;
                }
                else
                {
                    xCoordinateDisplacement = m_iMouseX - m_iMouseDragInitial_xCoord;
                    yCoordinateDisplacement = m_iMouseDragInitial_yCoord - m_iMouseY;
                }

                // Calculate new values.
                double dTempMax = 0;
                // Linear stretch: the new end value is the starting value plus units-per-pixel
                // times the total pixel displacement.
                if (m_scaleType == ScaleType.Linear)
                {
                    var linearDistanceMoved = 0.0;
                    bool bXAxisHandlingFinished = false;

                    // Vertical axes use the y displacement and horizontal axes the x displacement.
                    if (this is AxisY)
                    {
                        linearDistanceMoved = m_dMouseDragCurrent_xValuePerCoord * yCoordinateDisplacement;
                    }
                    else if (this is AxisX)
                    {
                        linearDistanceMoved = m_dMouseDragCurrent_xValuePerCoord * xCoordinateDisplacement;
                        AxisX axisX = this as AxisX;
                        // For a reversed X scale the pointer is converted straight to a value
                        // instead of using the displacement, with the range and orientation from
                        // the start of the drag temporarily in effect.
                        if (axisX.HasReverseAxisScale(0))
                        {
                            bXAxisHandlingFinished = true;

                            // Adjust mouse position using fake min/max values
                            double storedMin = m_dMinimum;
                            double storedMax = m_dMaximum;
                            m_dMinimum = m_dMouseDragInitial_axisMin;
                            m_dMaximum = m_dMouseDragInitial_axisMax;
                            EnumAxisScaling storedScale = axisX.m_scaleOrientation;
                            axisX.m_scaleOrientation = axisX.m_scaleOrientationTemporary;
                            double newValue = axisX.CoordToValue(m_iMouseX);
                            axisX.m_scaleOrientation = storedScale;
                            m_dMinimum = storedMin;
                            m_dMaximum = storedMax;
                            if (m_bMouseDragSnapToDiv)
                            {
                                newValue = ChartTools.RoundToNearestInterval(newValue, this.m_dMajorDivMagnitude);
                            }
                            // The argument is true only for the lower nib, which drives Maximum,
                            // so a continuation started here moves the matching end.
                            CheckScalingContinuation(m_modeResize == AxisMode.StretchLowerNib);

                            if (m_modeResize == AxisMode.StretchUpperNib)
                            {
                                // The end is set only when it changes and the range stays ordered;
                                // a drag that would cross the other end is ignored for that event.
                                if (newValue != m_dMinimum && newValue < m_dMaximum)
                                {
                                    SetMinimum(newValue);
                                    m_bNeedToUpdateSeriesLayout = true;
                                }
                            }
                            else if (m_modeResize == AxisMode.StretchLowerNib)
                            {
                                if (newValue != m_dMaximum && m_dMinimum < newValue)
                                {
                                    SetMaximum(newValue);
                                    m_bNeedToUpdateSeriesLayout = true;
                                }
                            }
                        }
                    }

                    // Example: Minimum 0 at drag start, 0.5 units per pixel and a 40 pixel
                    // displacement give a new Minimum of 20, rounded to the major division first
                    // if snapping is on.
                    if (!bXAxisHandlingFinished)
                    {
                        if (this.m_modeResize == AxisMode.StretchUpperNib)
                        {
                            dTempMax = this.m_dMouseDragInitial_axisMin + linearDistanceMoved;
                            if (this.m_bMouseDragSnapToDiv)
                            {
                                dTempMax = ChartTools.RoundToNearestInterval(dTempMax, this.m_dMajorDivMagnitude);
                            }
                            CheckScalingContinuation(false);
                            // Applies only if the value differs and stays below Maximum, which
                            // keeps Minimum below Maximum.
                            if (dTempMax != this.m_dMinimum && dTempMax < this.m_dMaximum)
                            {
                                this.SetMinimum(dTempMax);
                                m_bNeedToUpdateSeriesLayout = true;
                            }

                        }
                        else if (this.m_modeResize == AxisMode.StretchLowerNib)
                        {
                            dTempMax = this.m_dMouseDragInitial_axisMax + linearDistanceMoved;
                            if (this.m_bMouseDragSnapToDiv)
                            {
                                dTempMax = ChartTools.RoundToNearestInterval(dTempMax, this.m_dMajorDivMagnitude);
                            }
                            CheckScalingContinuation(true);
                            // Mirror of the minimum check: Maximum has to stay above Minimum.
                            if (dTempMax != this.m_dMaximum && this.m_dMinimum < dTempMax)
                            {
                                this.SetMaximum(dTempMax);
                                m_bNeedToUpdateSeriesLayout = true;
                            }
                        }
                    }
                }

                // Scale - Log
                else
                {
                    // Logarithmic vertical stretch. The pixel anchor of the moving end is shifted
                    // by the displacement and converted back to a value against the drag-start log
                    // range.
                    if (this is AxisY)
                    {
                        AxisY yAxis = this as AxisY;

                        float yGraphTop = 0f;
                        float yGraphHeight = 0f;
                        float yPixelDisplacement = yCoordinateDisplacement;
                        // The graph segment's top and height define the pixel space that
                        // valueAtCoord and pixelAtValue map against.
                        yAxis.GetGraphSegmentTopAndHeight(out yGraphTop, out yGraphHeight);

                        if (m_modeResize == AxisMode.StretchUpperNib)
                        {
                            // Calculate new min-value

                            double currentMinimum = m_dLogMinimum;
                            double currentMaximum = m_dLogMaximum;
                            //  Do temp changes to get the result.
                            this.m_dLogMinimum = m_dMouseDragInitial_axisMinLog;
                            this.m_dLogMaximum = m_dMouseDragInitial_axisMaxLog;
                            // The displacement is subtracted because positive means upward: a
                            // minimum anchored at pixel 400 and moved up 50 pixels is read at
                            // pixel 350.
                            dTempMax = yAxis.valueAtCoord(this.m_fMouseDragInitial_axisMinCoord - yPixelDisplacement, yGraphTop, yGraphHeight);
                            if (this.m_bMouseDragSnapToDiv)
                            {
                                dTempMax = ChartTools.CalcLogValueAsNearestBase(dTempMax, this.m_dLogBase);
                            }
                            //  Change back.
                            this.m_dLogMinimum = currentMinimum;
                            this.m_dLogMaximum = currentMaximum;

                            bool newIntervalForced = false;

                            CheckScalingContinuation(false);
                            // The minimum is floored at m_dZeroLogClamp. If Minimum is already at
                            // or below that floor, the update is skipped entirely.
                            if (dTempMax < m_dZeroLogClamp) // min can't be smaller than m_dZeroLogClamp
                            {
                                dTempMax = m_dZeroLogClamp;
                                if (yAxis.m_dMinimum <= m_dZeroLogClamp) //if so, then no zooming needed..already set to minimum
                                {
                                    newIntervalForced = true;
                                }
                            }

                            if (!newIntervalForced && dTempMax != this.m_dMinimum && dTempMax < this.m_dMaximum)
                            {
                                this.SetMinimum(dTempMax);
                                m_bNeedToUpdateSeriesLayout = true;
                            }
                        }
                        else if (m_modeResize == AxisMode.StretchLowerNib)
                        {
                            // Calculate new max-value

                            double currentMinimum = m_dLogMinimum;
                            double currentMaximum = m_dLogMaximum;
                            //  Do temp changes to get the result.
                            this.m_dLogMinimum = m_dMouseDragInitial_axisMinLog;
                            this.m_dLogMaximum = m_dMouseDragInitial_axisMaxLog;
                            // Same calculation for the maximum anchor; no floor is needed because
                            // Maximum has to exceed Minimum anyway.
                            dTempMax = yAxis.valueAtCoord(this.m_fMouseDragInitial_axisMaxCoord - yPixelDisplacement, yGraphTop, yGraphHeight);
                            CheckScalingContinuation(true);

                            if (this.m_bMouseDragSnapToDiv)
                            {
                                dTempMax = ChartTools.CalcLogValueAsNearestBase(dTempMax, this.m_dLogBase);
                            }
                            //  Change back.
                            this.m_dLogMinimum = currentMinimum;
                            this.m_dLogMaximum = currentMaximum;
                            if (dTempMax != m_dMaximum && m_dMinimum < dTempMax)
                            {
                                SetMaximum(dTempMax);
                                m_bNeedToUpdateSeriesLayout = true;
                            }
                        }
                    }

                    // Scale - Log
                    // Horizontal axis....logarithmic...
                    else if (this is AxisX)
                    {
                        // Logarithmic horizontal stretch: the x displacement is added to the
                        // drag-start pixel anchor while the drag-start linear Minimum and Maximum
                        // are temporarily in place.
                        AxisX xAxis = this as AxisX;
                        float newCoord = xCoordinateDisplacement;

                        if (m_modeResize == AxisMode.StretchUpperNib)
                        {
                            // Calculate new min-value

                            double currentMinimum = m_dMinimum;
                            double currentMaximum = m_dMaximum;
                            //  Do temp changes to get the result.
                            this.m_dMinimum = m_dMouseDragInitial_axisMin;
                            this.m_dMaximum = m_dMouseDragInitial_axisMax;
                            // The float anchor plus displacement is truncated to an integer pixel
                            // before conversion.
                            xAxis.CoordToValue((int)(this.m_fMouseDragInitial_axisMinCoord + newCoord), out dTempMax, false, true);


                            if (this.m_bMouseDragSnapToDiv)
                            {
                                dTempMax = ChartTools.CalcLogValueAsNearestBase(dTempMax, this.m_dLogBase);
                            }
                            //  Change back.
                            this.m_dMinimum = currentMinimum;
                            this.m_dMaximum = currentMaximum;
                            
                            bool newIntervalForced = false;
                            CheckScalingContinuation(false);

                            // Same floor as on the vertical axis: the minimum can't fall below
                            // m_dZeroLogClamp.
                            if (dTempMax < m_dZeroLogClamp) // min can't be smaller than m_dZeroLogClamp
                            {
                                dTempMax = m_dZeroLogClamp;
                                if (xAxis.m_dMinimum <= m_dZeroLogClamp) //if so, then no zooming needed..already set to minimum
                                {
                                    newIntervalForced = true;
                                }
                            }
                            if (!newIntervalForced && this.m_dMinimum != dTempMax && dTempMax < this.m_dMaximum)
                            {
                                this.SetMinimum(dTempMax);
                                m_bNeedToUpdateSeriesLayout = true;
                            }
                        }
                        else if (m_modeResize == AxisMode.StretchLowerNib)
                        {
                            // Calculate new max-value

                            double currentMinimum = m_dMinimum;
                            double currentMaximum = m_dMaximum;
                            //  Do temp changes to get the result.
                            this.m_dMinimum = m_dMouseDragInitial_axisMin;
                            this.m_dMaximum = m_dMouseDragInitial_axisMax;
                            xAxis.CoordToValue((int)(this.m_fMouseDragInitial_axisMaxCoord + newCoord), out dTempMax, false, true);
                            CheckScalingContinuation(true);
                            if (this.m_bMouseDragSnapToDiv)
                            {
                                dTempMax = ChartTools.CalcLogValueAsNearestBase(dTempMax, this.m_dLogBase);
                            }
                            //  Change back.
                            this.m_dMinimum = currentMinimum;
                            this.m_dMaximum = currentMaximum;
                            if (dTempMax != m_dMaximum && m_dMinimum < dTempMax)
                            {
                                SetMaximum(dTempMax);
                                m_bNeedToUpdateSeriesLayout = true;
                            }
                        }
                    }
                }
            }

            // True while a nib is being stretched or merely hovered. It blocks scroll start and
            // turns plain hover into IdleOver.
            bool bAxisIsBeingDraggedByMouse = (this.m_modeResize == AxisMode.StretchUpperNib || this.m_modeResize == AxisMode.StretchLowerNib || this.m_posResize == AxisResizePosition.IdleOverUpperPart || this.m_posResize == AxisResizePosition.IdleOverLowerPart);

            if (bAxisIsBeingDraggedByMouse && m_stateUser != UserInteractiveObject.InteractionState.Drag)
            {
                m_stateUser = UserInteractiveObject.InteractionState.IdleOver;
            }

            // Axis scrolling (mouse dragging when in zoomed-in mode)
            // Find out if currently in zoomed-in mode. The test criteria:
            // - Axis being dragged and not being resized.
            // - m_bAllowMouseScrolling for axis.
            if (this.m_posResize == AxisResizePosition.IdleOverScroll && !bAxisIsBeingDraggedByMouse && m_bAllowMouseScrolling)
            {
                // User is dragging axis.
                if (eventType == UserInteractiveDeviceEventType.ButtonDown & bLeftDown)
                {
                    // Starts scrolling from the window position recorded at button down and
                    // returns at once; later move events run the Move block below.
                    this.m_modeResize = AxisMode.Move;
                    InitializeDragOffsetValues(viewXY, m_iWindowMousePosOnDown_x, m_iWindowMousePosOnDown_y);
                    return true;
                }
            }

            // Performs drag offsetting from existing position when axis scrolling
            if (m_modeResize == AxisMode.Move)
            {
                // The range before this event is kept for NotifyRangeChanged.
                double preMin = m_dMinimum;
                double preMax = m_dMaximum;

                // Inform mouse is visible over interactive object
                m_stateUser = UserInteractiveObject.InteractionState.Drag;
                m_iMouseDragOffsetTemp_yCoord = 0;

                // Determine new axis min and max values.

                double min = m_dMinimum;
                double max = m_dMaximum;
                // The linear scroll keeps this width, so the range shifts without zooming.
                double range = m_dMaximum - m_dMinimum;
                bool bMinimumValueIsNearZeroLogClamp = false;

                // Scale - Linear
                if (m_scaleType == ScaleType.Linear)
                {
                    // The displacement is start minus current, so dragging right lowers the
                    // values. See CalculateDragScaleState for the arithmetic.
                    CalculateDragScaleState(viewXY, m_iMouseDragCurrent_xCoord - m_iMouseX, ref m_iMouseDragCurrent_xCoord, m_iMouseX, m_iMouseY, ref min, ref max, range);
                }
                // Scale - Log
                else
                {
                    // Displacement from the scroll start position, in pixels, on each axis.
                    int xPixelDisplacement = m_iMouseDragCurrent_xCoord - m_iMouseX;
                    int yPixelDisplacement = m_iMouseDragCurrent_yCoord - m_iMouseY;

                    if (this is AxisY)
                    {
                        AxisY yAxis = this as AxisY;

                        float yGraphTop = 0f;
                        float yGraphHeight = 0f;
                        yAxis.GetGraphSegmentTopAndHeight(out yGraphTop, out yGraphHeight);

                        // The drag-start ends are turned into pixels, both are shifted by the same
                        // displacement and then turned back. This keeps the visible pixel span,
                        // and so the log ratio between the ends, constant.
                        float minCoord = yAxis.pixelAtValue(m_dMouseDragInitial_axisMinVal, yGraphTop, yGraphHeight);
                        float maxCoord = yAxis.pixelAtValue(m_dMouseDragInitial_axisMaxVal, yGraphTop, yGraphHeight);
                        min = yAxis.valueAtCoord((int)minCoord + (float)yPixelDisplacement, yGraphTop, yGraphHeight);
                        max = yAxis.valueAtCoord((int)maxCoord + (float)yPixelDisplacement, yGraphTop, yGraphHeight);

                        // If either end becomes infinite, the last displacement that gave finite
                        // values is reused, so the range stops at that point instead of becoming
                        // unusable.
                        if (double.IsInfinity(max) || double.IsInfinity(min))
                        {
                            // Use the last displacement that gave a valid range.
                            min = yAxis.valueAtCoord((int)minCoord + (float)m_iLastValidScrollDisplacement, yGraphTop, yGraphHeight);
                            max = yAxis.valueAtCoord((int)maxCoord + (float)m_iLastValidScrollDisplacement, yGraphTop, yGraphHeight);
                        }
                        else
                        {
                            m_iLastValidScrollDisplacement = yPixelDisplacement;
                        }

                        // If scrolling would push the minimum under the floor, the minimum is
                        // pinned to it and the maximum is recomputed with the clamp offset
                        // subtracted. When Minimum is already at the floor, the range is left
                        // unchanged.
                        if (min < m_dZeroLogClamp)
                        {
                            min = m_dZeroLogClamp;
                            bool bClampState = yAxis.m_bLogClampEnabled;
                            yAxis.m_bLogClampEnabled = false;
                            float clampOffset = yAxis.ValueToCoord(min) - yAxis.ValueToCoord(m_dZeroLogClamp);
                            yAxis.m_bLogClampEnabled = bClampState;
                            max = yAxis.valueAtCoord((int)maxCoord + (float)yPixelDisplacement - clampOffset, yGraphTop, yGraphHeight);
                            if (m_dMinimum <= m_dZeroLogClamp)
                            {
                                bMinimumValueIsNearZeroLogClamp = true;
                            }
                        }
                    }
                    else if (this is AxisX)
                    {
                        AxisX xAxis = this as AxisX;
                        // Same log scroll on a horizontal axis, using ValueToCoord and
                        // CoordToValue instead of the graph segment helpers.
                        float minCoord = xAxis.ValueToCoord(m_dMouseDragInitial_axisMinVal, true);
                        float maxCoord = xAxis.ValueToCoord(m_dMouseDragInitial_axisMaxVal, true);
                        min = 0;
                        max = 0;
                        xAxis.CoordToValue((int)minCoord + xPixelDisplacement, out min, false, true);
                        xAxis.CoordToValue((int)maxCoord + xPixelDisplacement, out max, false, true);

                        if (double.IsInfinity(max) || double.IsInfinity(min))
                        {
                            // Use the last displacement that gave a valid range.
                            xAxis.CoordToValue((int)minCoord + m_iLastValidScrollDisplacement, out min, false, true);
                            xAxis.CoordToValue((int)maxCoord + m_iLastValidScrollDisplacement, out max, false, true);
                        }
                        else
                        {
                            m_iLastValidScrollDisplacement = xPixelDisplacement;
                        }

                        if (min < m_dZeroLogClamp)
                        {
                            min = m_dZeroLogClamp;
                            bool bClampState = xAxis.m_bLogClampEnabled;
                            xAxis.m_bLogClampEnabled = false;
                            float clampOffset = xAxis.ValueToCoord(min, true) - xAxis.ValueToCoord(m_dZeroLogClamp, true);
                            xAxis.m_bLogClampEnabled = bClampState;
                            xAxis.CoordToValue((int)(maxCoord + xPixelDisplacement - clampOffset), out max, false, true);
                            if (m_dMinimum <= m_dZeroLogClamp)
                            {
                                bMinimumValueIsNearZeroLogClamp = true;
                            }
                        }
                    }
                }

                // Set axis new ranges only if range is different.
                if (!bMinimumValueIsNearZeroLogClamp)
                {
                    // SetRange is called only when an end actually moved, which avoids layout work
                    // on events where the pointer did not change the range.
                    if (min != m_dMinimum || max != m_dMaximum)
                    {
                        SetRange(min, max);
                        m_bNeedToUpdateSeriesLayout = true;
                    }
                }

                // Called on every Move event with the range from before the event, including
                // events where the range stayed the same.
                NotifyRangeChanged(preMin, preMax);
            }

            // Take away the dragging state when button is released or no button is even being pressed.
            if (!bLeftDown && !bRightDown)
            {
                // Any drag that ends because no button is held restores the default cursor.
                if (m_modeResize != AxisMode.Idle)
                {
                    SetChartCursor(MouseCursors.Default);
                }
                this.m_modeResize = AxisMode.Idle;
                // After release, the state is IdleOver while the pointer is still in a hover zone
                // and Idle otherwise.
                if (m_posResize != AxisResizePosition.IdleOut)
                {
                    m_stateUser = UserInteractiveObject.InteractionState.IdleOver;
                }
                else
                {
                    m_stateUser = UserInteractiveObject.InteractionState.Idle;
                }
            }

            // Needs to be reset.
            if (eventType == UserInteractiveDeviceEventType.ButtonUp)
            {
                // A button up always ends the drag; a non-idle state becomes Release so that it
                // differs from the previous state for the return value.
                this.m_modeResize = AxisMode.Idle;
                if (m_stateUser != UserInteractiveObject.InteractionState.Idle)
                {
                    m_stateUser = UserInteractiveObject.InteractionState.Release;
                }
            }
            else if (eventType == UserInteractiveDeviceEventType.ButtonClicked)
            {
                // Clicks and double clicks inside a hover zone mark the axis Selected or Open.
                if (m_posResize != AxisResizePosition.IdleOut)
                {
                    m_stateUser = UserInteractiveObject.InteractionState.Selected;
                }
            }
            else if (eventType == UserInteractiveDeviceEventType.ButtonDoubleClicked)
            {
                if (m_posResize != AxisResizePosition.IdleOut)
                {
                    m_stateUser = UserInteractiveObject.InteractionState.Open;
                }
            }

            // Change mouse cursors depending on re-sizing directives
            if (!triggerRedraw)
            {
                // The cursor is updated here only when no redraw is requested by the caller.
                SetProperCursor();
            }

            // Moving between hover zones counts as a change so the chart redraws nib highlighting.
            m_bNeedToUpdateSeriesLayout |= oldResizePosition != this.m_posResize;
            return m_bNeedToUpdateSeriesLayout || (this.m_stateUser != m_prevInteraction);
        }

        /// <summary>
        /// Linear scroll step. The new minimum is the drag-start minimum plus units-per-pixel times
        /// the displacement, and the maximum is the minimum plus the visible range. Example: start
        /// 10, 0.2 units/pixel, dragged left 50 pixels (deltaX 50) gives 20 to 50 for a width of
        /// 30.
        /// </summary>
        internal virtual void CalculateDragScaleState(ViewXY.ViewXY viewXY, int deltaX, ref int thisAxisCoord, int currentX, int currentY, ref double val0, ref double val1, double visibleRange)
        {
            // The factor is sampled again on every call, and the GetScaleOfAxis result divided by
            // 100 is used as axis units per pixel.
            this.m_dMouseScrollValuePerCoord = viewXY.GetScaleOfAxis(this, 100, 100, -1, -1d) / 100.0;
            // AxisX uses the x delta passed in; other axes use current y minus the start y, so
            // dragging down raises the values.
            double valueDelta = this.m_dMouseScrollValuePerCoord * ((this is AxisX) ? (deltaX) : (currentY - m_iMouseDragCurrent_yCoord));

            val0 = m_dMouseDragInitial_axisMinVal + valueDelta;
            val1 = val0 + visibleRange;
        }

        /// <summary>
        /// Not tested for the case where Axis orientation is reversed before the scroll action is started.
        /// </summary>
        /// <param name="viewXY"></param>
        /// <param name="newX"></param>
        /// <param name="newY"></param>
        internal virtual void InitializeDragOffsetValues(ViewXY.ViewXY viewXY, int newX, int newY)
        {
            // AxisX gets its units-per-pixel factor later, in CalculateDragScaleState; other axes
            // sample it here.
            m_iMouseDragOffsetTemp_yCoord = 0;

            // Initialize the new coordinates.
            this.m_iMouseDragCurrent_xCoord = newX;
            this.m_iMouseDragCurrent_yCoord = newY;
            if (!(this is AxisX))
            {
                // Get the scaling factor of the axis.
                this.m_dMouseScrollValuePerCoord = viewXY.GetScaleOfAxis(this, 100, 100, -1, -1d) / 100.0;
            }

            // Every Move event offsets from these two values rather than from the live range.
            m_dMouseDragInitial_axisMinVal = this.m_dMinimum;
            m_dMouseDragInitial_axisMaxVal = this.m_dMaximum;

            // Keep track of Minimum and Maximum changes for the user.
            m_dOldRangeMinimum = m_dMinimum;
            m_dOldRangeMaximum = m_dMaximum;
        }

        /// <summary>
        /// Snapshot for nib stretching, covering the pointer position, units per pixel, linear and
        /// log range, and the pixel anchors of both ends. It is called on button down and again by
        /// StopScalingContinuation, so a resumed drag measures from the range the timer reached.
        /// </summary>
        internal virtual void InitializeDragScaleValues(ViewXY.ViewXY viewXY)
        {
            m_iMouseDragInitial_xCoord = m_iMouseX;
            m_iMouseDragInitial_yCoord = m_iMouseY;

            // Get the scaling factor of the axis.
            m_dMouseDragCurrent_xValuePerCoord = viewXY.GetScaleOfAxis(this, 100, 100, -1, -1d) / 100.0;
            m_dMouseDragInitial_axisMin = m_dMinimum;
            m_dMouseDragInitial_axisMax = m_dMaximum;

            // Store the values for logarithmic scale.
            m_dMouseDragInitial_axisMinLog = m_dLogMinimum;
            m_dMouseDragInitial_axisMaxLog = m_dLogMaximum;

            // Vertical anchors are measured inside the graph segment; the early return skips the
            // horizontal path.
            if (this is AxisY)
            {
                AxisY yAxis = this as AxisY;
                float yGraphTop = 0f;
                float yGraphHeight = 0f;
                yAxis.GetGraphSegmentTopAndHeight(out yGraphTop, out yGraphHeight);

                m_fMouseDragInitial_axisMinCoord = yAxis.pixelAtValue(m_dMouseDragInitial_axisMin, yGraphTop, yGraphHeight);
                m_fMouseDragInitial_axisMaxCoord = yAxis.pixelAtValue(m_dMouseDragInitial_axisMax, yGraphTop, yGraphHeight);
                return;
            }

            AxisX xAxis = this as AxisX;
            m_fMouseDragInitial_axisMinCoord = xAxis.ValueToCoord(m_dMouseDragInitial_axisMin, true);
            m_fMouseDragInitial_axisMaxCoord = xAxis.ValueToCoord(m_dMouseDragInitial_axisMax, true);

            // The orientation is copied so that the reversed-scale linear X stretch can convert
            // coordinates against the orientation from the start of the drag.
            xAxis.m_scaleOrientationTemporary = xAxis.m_scaleOrientation.Clone();
        }

        /// <summary>
        /// Starts or stops continuous scaling when the pointer reaches the edge of the screen while a nib is dragged.
        /// </summary>
        /// <param name="maximum">True if the maximum nib is being dragged.</param>
        internal void CheckScalingContinuation(bool maximum)
        {
            // The last mouse position is converted to screen coordinates and the screen under it
            // is found. Scaling continues when the pointer is within 10 pixels of an edge and a
            // point 5 pixels beyond that edge is on no screen's working area.
            int screenX = 0;
            int screenY = 0;
            Double2 mousePosition = m_ownerPart.m_lastMousePosition;
            double screenRight, screenBottom;
            int x = (int)mousePosition.X;
            int y = (int)mousePosition.Y;
            Point screenPoint = m_ownerPart.PointToScreen(new Point(x, y));
            screenX = screenPoint.X;
            screenY = screenPoint.Y;
            Rectangle screenBounds = Screen.FromPoint(new Point(screenX, screenY)).Bounds;
            screenRight = screenBounds.Width + screenBounds.X;
            screenBottom = screenBounds.Height + screenBounds.Y;

            // Horizontal axes react to left and right edges. With a screen spanning 0 to 1920, x =
            // 1915 passes the test (1910 < 1915), and the point 1925 is then checked against all
            // screens.
            if (this is AxisX)
            {
                if (screenBounds.X + 10 > screenX)
                {
                    if (IsOutsideScreens(screenBounds.X - 5, screenY))
                    {
                        m_scalingContinuation = maximum ? ScalingContinuation.DecreaseMaximum : ScalingContinuation.DecreaseMinimum;
                        m_onScalingContinuation = true;
                    }
                    else
                    {
                        StopScalingContinuation();
                    }
                }
                else if (screenRight - 10 < screenX)
                {
                    if (IsOutsideScreens((int)screenRight + 5, screenY))
                    {
                        m_scalingContinuation = maximum ? ScalingContinuation.IncreaseMaximum : ScalingContinuation.IncreaseMinimum;
                        m_onScalingContinuation = true;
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
            }
            else if (this is AxisY)
            {
                // Vertical axes react to top and bottom: the top edge increases and the bottom
                // edge decreases, matching the upward-positive displacement used for stretching.
                if (screenBounds.Y + 10 > screenY)
                {
                    if (IsOutsideScreens(screenX, screenBounds.Y - 5))
                    {
                        m_scalingContinuation = maximum ? ScalingContinuation.IncreaseMaximum : ScalingContinuation.IncreaseMinimum;
                        m_onScalingContinuation = true;
                    }
                    else
                    {
                        StopScalingContinuation();
                    }
                }
                else if (screenBottom - 10 < screenY)
                {
                    if (IsOutsideScreens(screenX, (int)screenBottom + 5))
                    {
                        m_scalingContinuation = maximum ? ScalingContinuation.DecreaseMaximum : ScalingContinuation.DecreaseMinimum;
                        m_onScalingContinuation = true;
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
            }
            else
            {
                StopScalingContinuation();
            }

            // The shared chart timer runs exactly while a continuation is active; its ticks call
            // ApplyScalingContinuation.
            if (m_onScalingContinuation)
            {
                m_owner.Chart.m_scalingTimer.Start();
                return;
            }
            m_owner.Chart.m_scalingTimer.Stop();
        }

        /// <summary>
        /// Applies one step of continuous scaling.
        /// </summary>
        internal void ApplyScalingContinuation()
        {
            // One timer step. Linear steps move by the range times m_scalingSpeed, and log steps
            // by the end's own value times m_logScalingSpeed; m_bReversed flips the direction.
            double range = m_dMaximum - m_dMinimum;
            double newValue;
            switch (m_scalingContinuation)
            {
                case ScalingContinuation.DecreaseMaximum:
                    if (m_scaleType == ScaleType.Linear)
                    {
                        newValue = m_dMaximum + (m_bReversed ? range : -range) * m_scalingSpeed;
                    }
                    else
                    {
                        // Log example: Maximum 1000 with DecreaseMaximum and not reversed gives
                        // 1000 − 1000 × 0.05 = 950, a proportional step that suits a log scale.
                        newValue = m_dMaximum + (m_bReversed ? m_dMaximum : -m_dMaximum) * m_logScalingSpeed;
                    }
                    // The drag-start snapshot moves with the timer. CheckScalingContinuation runs
                    // before SetMaximum, so the timer stops once the pointer has left the edge.
                    m_dMouseDragInitial_axisMax = newValue;
                    CheckScalingContinuation(true);
                    SetMaximum(newValue);
                    return;
                case ScalingContinuation.IncreaseMaximum:
                    if (m_scaleType == ScaleType.Linear)
                    {
                        newValue = m_dMaximum + (m_bReversed ? -range : range) * m_scalingSpeed;
                    }
                    else
                    {
                        newValue = m_dMaximum + (m_bReversed ? -m_dMaximum : m_dMaximum) * m_logScalingSpeed;
                    }
                    m_dMouseDragInitial_axisMax = newValue;
                    CheckScalingContinuation(true);
                    SetMaximum(newValue);
                    return;
                case ScalingContinuation.DecreaseMinimum:
                    if (m_scaleType == ScaleType.Linear)
                    {
                        newValue = m_dMinimum + (m_bReversed ? range : -range) * m_scalingSpeed;
                    }
                    else
                    {
                        newValue = m_dMinimum + (m_bReversed ? m_dMinimum : -m_dMinimum) * m_logScalingSpeed;
                    }
                    // Same order for the minimum: update the snapshot, re-check the edge, then
                    // apply.
                    m_dMouseDragInitial_axisMin = newValue;
                    CheckScalingContinuation(false);
                    SetMinimum(newValue);
                    return;
                case ScalingContinuation.IncreaseMinimum:
                    if (m_scaleType == ScaleType.Linear)
                    {
                        newValue = m_dMinimum + (m_bReversed ? -range : range) * m_scalingSpeed;
                    }
                    else
                    {
                        newValue = m_dMinimum + (m_bReversed ? -m_dMinimum : m_dMinimum) * m_logScalingSpeed;
                    }
                    m_dMouseDragInitial_axisMin = newValue;
                    CheckScalingContinuation(false);
                    SetMinimum(newValue);
                    return;
                default:
                    return;
            }
        }

        /// <summary>
        /// Returns true if the point is not inside the working area of any screen.
        /// </summary>
        internal bool IsOutsideScreens(int x, int y)
        {
            // WorkingArea excludes taskbars and docked bars, so a point over them counts as
            // outside every screen.
            Point point = new Point(x, y);
            foreach (Screen screen in Screen.AllScreens)
            {
                if (screen.WorkingArea.Contains(point))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// A running continuation is re-snapshotted before it is cleared, so the nib drag carries
        /// on smoothly from the range the timer reached.
        /// </summary>
        internal void StopScalingContinuation()
        {
            if (m_onScalingContinuation)
            {
                InitializeDragScaleValues(m_ownerPart.ViewXY);
            }
            m_scalingContinuation = ScalingContinuation.NoScaling;
            m_onScalingContinuation = false;
        }

        /// <summary>
        /// Checks if the user is allowed to change the scale of this axis.
        /// </summary>
        /// <param name="viewXY"></param>
        /// <returns></returns>
        internal bool CheckScalingPermission(ViewXY.ViewXY viewXY)
        {
            // This value tells the user can change the actual scale or not
            var zoomPanOptions = viewXY.m_zoomPanOptions;
            // An axis whose index matches the X or Y axis index held by the aspect-ratio option
            // can't be scaled while aspect ratio is on. An axis that is not in its list gets index
            // −1.
            bool enableScaling = true; //defauls is true..

            if (this is AxisX)
            {
                int currentAxis = viewXY.m_listXAxes?.IndexOf(this as AxisX) ?? -1;
                enableScaling = (currentAxis != zoomPanOptions.m_aspectRatio.m_iXAxisIndex) ? true : false;
            }
            else if (this is AxisY)
            {
                int currentAxis = viewXY.m_listYAxes?.IndexOf(this as AxisY) ?? -1;
                enableScaling = (currentAxis != zoomPanOptions.m_aspectRatio.m_iYAxisIndex) ? true : false;
            }

            // Example: with aspect ratio on and this Y axis at the configured Y index,
            // enableScaling is false and scaling is refused; with aspect ratio Off, only
            // AllowScaling decides.
            return m_bAllowMouseScaling && (zoomPanOptions.m_aspectRatio.m_aspectRatio == ViewAspectRatio.Off | enableScaling);
        }

        #endregion
        #region Public methods
        /// <summary>
        /// Get all major ticks, use this function to get all possible major ticks location that are visible on the chart.
        /// </summary>
        /// <returns>The major ticks locations</returns>
        public double[] GetMajorTicks()
        {
            // The result stays empty when coordinates can't be computed yet, so callers get an
            // empty array rather than an exception.
            List<double> outData = new List<double>();
            string formatInfo = "";
            if (this is AxisX)//xaxis has actually a scrollmode that could break the returned major tick locations..
            {
                AxisX xaxis = this as AxisX;
                if (xaxis.m_ownerPart.IsPossibleToCalculateValuesToCoords(false) && xaxis.m_owner != null)
                {
                    // Horizontal pixel space for divisions is the client width minus the view's
                    // left and right margins.
                    int innerWidth = xaxis.m_ownerPart.m_iClientWidth - xaxis.m_ownerPart.m_viewXY.m_iMarginLeft - xaxis.m_ownerPart.m_viewXY.m_iMarginRight;
                    if (m_bAutoDivSpacing && this.m_scaleType == ScaleType.Linear)
                    {

                        outData.AddRange(xaxis.CalculateAutoDivisions(innerWidth, 0, out formatInfo, xaxis.m_dMinimum, xaxis.m_dMaximum));

                        outData = FilterValuesInRange(outData, xaxis.m_dMinimum, xaxis.m_dMaximum);

                        // In sweeping mode the ticks of the next window, shifted by one range, are
                        // added too. Example: 0 to 10 also adds the ticks found between 10 and 20.
                        if (xaxis.m_enumScrollMode == XAxisScrollMode.Sweeping)
                        {
                            double dRange = xaxis.m_dMaximum - xaxis.m_dMinimum;
                            List<double> newData = new List<double>();
                            newData.AddRange(xaxis.CalculateAutoDivisions(innerWidth, 0, out formatInfo, xaxis.m_dMinimum + dRange, xaxis.m_dMaximum + dRange));
                            outData.AddRange(FilterValuesInRange(newData, xaxis.m_dMinimum + dRange, xaxis.m_dMaximum + dRange));
                        }
                    }
                    else if (this.m_scaleType == ScaleType.Logarithmic)
                    {
                        // Log and manual divisions are trimmed to the visible range in the same
                        // way as automatic ones.
                        outData.AddRange(xaxis.GetLogarithmicDivisions());
                        outData = FilterValuesInRange(outData, xaxis.m_dMinimum, xaxis.m_dMaximum);
                    }
                    else
                    {
                        outData.AddRange(xaxis.CalculateManualDivision(xaxis.m_dMinimum, xaxis.m_dMaximum, innerWidth));
                        outData = FilterValuesInRange(outData, xaxis.m_dMinimum, xaxis.m_dMaximum);
                    }
                }
              
            }
            else if (this is AxisY)
            {
                AxisY yaxis = this as AxisY;
                if (yaxis.m_ownerPart.IsPossibleToCalculateValuesToCoords(false) && yaxis.m_ownerPart.m_rectGraph != null && yaxis.m_owner != null)
                {
                    float yGraphTop;
                    float yGraphHeight;
                    yaxis.GetGraphSegmentTopAndHeight(out yGraphTop, out yGraphHeight);
                    // The vertical division length is the graph segment height.
                    float fMaxCoord = yGraphHeight;

                    if (m_bAutoDivSpacing && this.m_scaleType == ScaleType.Linear)
                    {
                        outData.AddRange(yaxis.CalculateAutoDivisions(fMaxCoord, out formatInfo, yaxis.m_ownerPart.m_rectGraph));
                        outData = FilterValuesInRange(outData, yaxis.m_dMinimum, yaxis.m_dMaximum);
                    }
                    else if (this.m_scaleType == ScaleType.Logarithmic)
                    {
                        outData.AddRange(yaxis.GetLogarithmicDivisions());
                        outData = FilterValuesInRange(outData, yaxis.m_dMinimum, yaxis.m_dMaximum);
                    }
                    else
                    {
                        outData.AddRange(yaxis.CalculateManualDivision(yaxis.m_dMinimum, yaxis.m_dMaximum, fMaxCoord));
                        outData = FilterValuesInRange(outData, yaxis.m_dMinimum, yaxis.m_dMaximum);
                    }
                }
            }

            // Sorting is needed because sweeping appends a second range after the first.
            outData.Sort();
            return outData.ToArray();
        }
        #endregion

        #region Private/Internal methods

        /// <summary>
        /// Inclusive filter that returns a new list; null input gives an empty list. For example,
        /// [−1, 0, 5, 10, 11] with range 0 to 10 gives [0, 5, 10].
        /// </summary>
        internal List<double> FilterValuesInRange(List<double> data, double minX, double maxX)
        {
            List<double> retValue = new List<double>();
            if (data == null) { return retValue; }
            foreach (double d in data)
            {
                if (d >= minX && d <= maxX)
                {
                    retValue.Add(d);
                }
            }

            return retValue;
        }

        /// <summary>
        /// Stores minimum and maximum range for zoom-out operation in mouse tools and Zoom-out operation
        /// </summary>
        internal void StoreNewDataRange()
        {
            // Only the first call after RemoveNewDataRange records the range, so repeated zoom
            // steps keep the range from before the first one.
            if (!m_bUsingNewData)
            {
                m_bUsingNewData = true;
                m_dNewDataMinimum = m_dMinimum;
                m_dNewDataMaximum = m_dMaximum;
            }
        }

        internal void RemoveNewDataRange()
        {
            m_bUsingNewData = false;
        }

        /// <summary>
        /// Cursor priority: drag state first (nib or scroll cursor), then hover (the nib cursor
        /// needs scaling permission, the scroll cursor needs AllowScrolling), otherwise default.
        /// </summary>
        public override void SetProperCursor()
        {
            if (m_stateUser == UserInteractiveObject.InteractionState.Drag)
            {
                if (m_modeResize == AxisMode.StretchUpperNib || m_modeResize == AxisMode.StretchLowerNib)
                {
                    SetChartCursor(m_cursorNibScaleDrag);
                    return;
                }
                if (this.m_modeResize == AxisMode.Move)
                {
                    SetChartCursor(m_cursorAxisScroll);
                    return;
                }
                SetChartCursor(MouseCursors.Default);
                return;
            }

            if (m_stateUser != UserInteractiveObject.InteractionState.Idle)
            {
                // Without an owning XY view no permission check is possible, so the cursor is left
                // as it is.
                if (this.m_ownerPart == null || this.m_ownerPart.m_viewXY == null) { return; }

                if (CheckScalingPermission(this.m_ownerPart.m_viewXY))
                {
                    if (m_posResize == AxisResizePosition.IdleOverUpperPart || m_posResize == AxisResizePosition.IdleOverLowerPart)
                    {
                        SetChartCursor(m_cursorNibScaleDrag);
                        return;
                    }
                }

                if (m_bAllowMouseScrolling)
                {
                    if (IsNibOver(m_iMouseX, m_iMouseY) ||
                        IsOverAxisArea(m_iMouseX, m_iMouseY))
                    {
                        SetChartCursor(m_cursorAxisScroll);
                        return;
                    }
                }

                SetChartCursor(MouseCursors.Default);
                return;
            }

            this.SetChartCursor(MouseCursors.Default);
        }

        /// <summary>
        /// After re-parenting, the nib is created if it is missing or moved along with the axis;
        /// the nib's result is ORed into the returned flag.
        /// </summary>
        internal override bool ChangeOwner(IChartNodeInt parent)
        {
            bool b = false;
            b = base.ChangeOwner(parent);

            if (m_scaleNib == null)
            {
                CreateScaleNib();
            }
            else
            {
                b |= this.m_scaleNib.ChangeOwner(this);
            }
            return b;
        }
        #endregion




        #region Public properties

        /// <summary>
        /// Returns the owner-view of the axis.
        /// </summary>
        [Browsable(false)]
        [Description("Owner view.")]
        public ViewXY.ViewXY OwnerView
        {
            get
            {
                // Null when the owner is not a ViewXY.
                return m_owner as ViewXY.ViewXY;
            }
        }

        /// <summary>
        /// Set to true to allow the user to change Min and Max values.
        /// </summary>
        [Description("Enable axis min and max values adjustment by user.")]
        [DefaultValue(true)]
        public bool AllowScaling
        {
            get { return m_bAllowMouseScaling; }
            set
            {
                m_bAllowMouseScaling = value;
                // Records the change with SetModified so the chart reacts to it.
                SetModified(this, this, 0u, "AllowScaling");
            }
        }

        /// <summary>
        /// Set to true to allow the user to do dragging.
        /// </summary>
        [Description("Enable axis scrolling with by user.")]
        [DefaultValue(true)]
        public bool AllowScrolling
        {
            get { return m_bAllowMouseScrolling; }
            set
            {
                m_bAllowMouseScrolling = value;
                SetModified(this, this, 0u, "AllowScrolling");
            }
        }

        /// <summary>
        /// Set to true to snap axis scrolling and scaling to divisions.
        /// </summary>
        [Description("Enable axis scrolling or scaling snaps to divisions.")]
        [DefaultValue(false)]
        public bool DragSnapToDiv
        {
            get { return m_bMouseDragSnapToDiv; }
            set
            {
                m_bMouseDragSnapToDiv = value;
                if (m_bMouseDragSnapToDiv)
                {
                    // Enabling snapping turns KeepDivCountOnRangeChange off; disabling it leaves
                    // that setting alone.
                    KeepDivCountOnRangeChange = false;
                }
                SetModified(this, this, 0u, "AllowDragSnapToDiv");
            }
        }

        /// <summary>
        /// When true series can be moved to the axis.
        /// </summary>
        [Description("Allow series to be moved to this axis.")]
        [DefaultValue(true)]
        public bool AllowSeriesDragDrop
        {
            get
            {
                return this.m_bAllowSeriesDragDrop;
            }
            set
            {
                // Stored without a SetModified call.
                this.m_bAllowSeriesDragDrop = value;
            }
        }

        /// <summary>
        /// Gets and sets a scale nib.
        /// </summary>
        [Description("Scale nib appearance.")]
        public AxisDragNib ScaleNibs
        {
            get { return m_scaleNib; }
            set
            {
                // A null value makes SetScaleNib create a default nib, so the getter does not
                // return null after this setter runs.
                SetScaleNib(value);
                SetModified(this, this, 0u, "ScaleNibs");
            }
        }

        /// <summary>
        /// Get or set to true if you want to have axis range revert to work.
        /// </summary>
        [Description("Range revert enabled. Disable this if you don't want the RangeRevert operation to effect this axis.")]
        [DefaultValue(true)]
        public bool RangeRevertEnabled
        {
            get { return m_bRevertEnabled; }
            set 
            {
                // The revert properties store values directly. Unlike StoreRangeRevertValues they
                // do not reorder, so setting minimum 80 while maximum is 20 keeps both as given.
                m_bRevertEnabled = value;
            }
        }

        /// <summary>
        /// Get or set the revert range minimum
        /// </summary>
        [Description("Range revert minimum. Sets axis Minimum to this value when Range revert operation is applied with mouse, or called by code.")]
        [DefaultValue(typeof(double), "0")]
        public double RangeRevertMinimum
        {
            get { return m_dRangeRevertMinimum; }
            set
            {
                m_dRangeRevertMinimum = value;
            }
        }

        /// <summary>
        /// Get or set the revert range maximum
        /// </summary>
        [Description("Range revert maximum. Sets axis Maximum to this value when Range revert operation is applied with mouse, or called by code.")]
        [DefaultValue(typeof(double), "100")]
        public double RangeRevertMaximum
        {
            get { return m_dRangeRevertMaximum; }
            set
            {
                m_dRangeRevertMaximum = value;
            }
        }

        /// <summary>
        /// Axis is reversed when set to true. On default Min and Max values on axis tells the minimum and maximum values of
        /// all data points on the axis (Ref AxisXY.FitSeries property), but there are cases where this is wanted to be reversed.
        /// </summary>
        [Description("Set true if you want to have low values higher and vice versa.")]
        [DefaultValue(false)]
        public bool Reversed
        {
            get { return this.m_bReversed; }
            // Flips the reversal used by ApplyScalingContinuation and reports it with its own
            // SetModified flag value.
            set { this.m_bReversed = value; SetModified(this, this, 131200u, "Reversed"); }
        }

        /// <summary>
        /// Gets and sets grid strip color.
        /// </summary>
        [Description("Grid strip color.")]
        public Color GridStripColor
        {
            get
            {
                return this.m_colorGridStripUI;
            }
            set
            {
                // Goes through SetColors so the render color is updated too.
                this.SetColors(value);
                SetModified(this, this, 0u, "GridStripColor");
            }
        }
        /// <summary>
        /// Gets or sets axis zooming enabled.
        /// </summary>
        [Description("Zooming is enabled.")]
        [DefaultValue(true)]
        public bool ZoomingEnabled
        {
            // Stored without a SetModified call.
            get { return this.m_bZoomingEnabled; }
            set
            {
                this.m_bZoomingEnabled = value;
            }
        }

        /// <summary>
        /// Gets or sets axis panning enabled.
        /// </summary>
        [Description("Panning is enabled.")]
        [DefaultValue(true)]
        public bool PanningEnabled
        {
            get { return this.m_bPanningEnabled; }
            set
            {
                this.m_bPanningEnabled = value;
            }
        }

        /// <summary>
        /// Gets or sets axis zooming zoom origin.
        /// </summary>
        [Description("Gets or sets zoom origin.")]
        [DefaultValue(0d)]
        public double ZoomOrigin
        {
            // Stored without a SetModified call.
            get { return this.m_dZoomOrigin; }
            set
            { this.m_dZoomOrigin = value; }
        }

        /// <summary>
        /// Gets or sets gap between labels and ticks.
        /// </summary>
        [Description("Gap between labels and ticks.")]
        [DefaultValue(5d)]
        public double LabelTicksGap
        {
            get { return this.m_dLabelTickGap; }
            set
            {
                // Negative gaps are clamped: −3 is stored as 0.
                if (value >= 0)
                {
                    this.m_dLabelTickGap = value;
                }
                else
                {
                    this.m_dLabelTickGap = 0;
                }
                SetModified(this, this, 2u, "LabelTicksGap");
            }
        }

        /// <summary>
        /// Gets or sets if the axis minimum and maximum end points should be visible.
        /// </summary>
        [Description("Defines if labels are visible at minimum and maximum axis values.")]
        [DefaultValue(false)]
        public bool EndPointLabelsVisible
        {
            get { return this.m_bEndPointLabelsVisible; }
            set
            {
                this.m_bEndPointLabelsVisible = value;
                SetModified(this, this, 0u, "EndPointLabelsVisible");
            }
        }


        /// <summary>
        /// Gets or sets if the axis minimum and maximum end point labels should always be visible, and nearby major tick labels hide instead of the end point labels.
        /// </summary>
        [Description("Defines if end point labels should be always visible, and nearby major tick labels should be hidden instead of the axis end point labels.")]
        [DefaultValue(false)]
        public bool PreferEndPointLabelsOverNearbyMajorTick
        {
            get { return this.m_bPreferEndPointLabelsOverNearbyMajorTick; }
            set
            {
                this.m_bPreferEndPointLabelsOverNearbyMajorTick = value;
                SetModified(this, this, 0u, "PreferEndPointLabelsOverNearbyMajorTick");
            }
        }

        /// <summary>
        /// Gets or sets if the axis minimum and maximum end point labels should always be visible, and nearby major tick labels hide instead of the end point labels only when Major ticks count are below value set..
        /// </summary>
        [Description("Defines the number of major ticks that must be visible before end point labels are hidden. -1 means end point labels will be visible regardless of how many major ticks are visible. If Logarithmic axis Major Tick count <= EndPointMajorTickThreshold, then label next to minor tick maybe shown.")]
        [DefaultValue(-1)]
        public int EndPointMajorTickThreshold
        {
            get { return this.m_iEndPointMajorTickThreshold; }
            set
            {
                // Stored as given with no range check; −1 is the documented default.
                this.m_iEndPointMajorTickThreshold = value;
                SetModified(this, this, 0u, "EndPointMajorTickThreshold");
            }
        }
        #endregion


        #region Protected methods

        /// <summary>
        /// Construct.
        /// </summary>
        protected override void Construct()
        {
            // The nib is created after the base construction so it can attach to a fully built
            // axis.
            base.Construct();

            // Add scale nib to be drawn with all axis types.
            CreateScaleNib();
        }

        #endregion

        #region Nested types

        /// <summary>
        /// Hover zones found by IsPositionOver: outside, scroll area, upper nib or lower nib.
        /// </summary>
        internal enum AxisResizePosition : int
        {
            IdleOut = 0,
            IdleOverScroll = 1,
            IdleOverUpperPart = 2,
            IdleOverLowerPart = 3,
        }

        /// <summary>
        /// Direction of timer-driven scaling; which end moves is chosen by the maximum flag in
        /// CheckScalingContinuation.
        /// </summary>
        internal enum ScalingContinuation : int
        {
            NoScaling = 0,
            IncreaseMinimum = 1,
            DecreaseMinimum = 2,
            IncreaseMaximum = 3,
            DecreaseMaximum = 4,
        }

        /// <summary>
        /// Active drag kind: none, scrolling, or stretching through the upper nib (Minimum) or
        /// lower nib (Maximum).
        /// </summary>
        internal enum AxisMode : int
        {
            Idle = 0,
            Move = 1,
            StretchUpperNib = 2,
            StretchLowerNib = 3,
        }

        #endregion

    }
}
