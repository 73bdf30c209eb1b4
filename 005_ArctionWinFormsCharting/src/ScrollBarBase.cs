/*
 * Implements a chart scroll bar with decrease and increase buttons, a draggable thumb and a track,
 * holding a double Value clamped to Minimum..Maximum. The input handler vubia classifies each
 * device event by the part last found under the pointer (m_iOver, set by IsPositionOver) and by
 * m_iState, computes a candidate value, offers it through RaiseScroll, and commits it with
 * SetValueInternal. A WinForms timer replays a primary press at a stored point, so holding a
 * button or the track keeps stepping. HandleKey applies the same steps from the keyboard once a
 * click has given the bar key control. The bar owns its style objects: each setter disposes the
 * replaced object, and property changes call xvryd with flag 512.
 */
using Arction.RenderingDefinitions;
using Arction.RenderingEngine;
using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Windows.Forms;

using Arction.WinForms.Charting.TypeConverters;
using Arction.WinForms.Charting.Views;

namespace Arction.WinForms.Charting
{
    /// <summary>
    /// Vertical/Horizontal scroll bar.
    /// Values use unsigned 64-bit integer value range.
    /// </summary>
    [TypeConverter(typeof(GeneralTypeConverter))]
    [Description("Vertical/Horizontal scroll bar. Values use unsigned 64-bit integer value range.")]
    [Serializable]
    public class ScrollBarBase : DraggableObject
    {
        #region FIELDS
        /// <summary>
        /// Smallest thumb length in pixels. Only the track-click test in vubia reads it: a computed
        /// thumb shorter than this is widened to it before the thumb centre is located.
        /// </summary>
        internal const int ScrollThumbMinLength = 10;
        internal ScrollButtonOptions m_buttonOptions;
        internal ScrollThumbOptions m_scrollThumbOptions;
        /// <summary>
        /// Lower end of the value range; 0 unless set. The Minimum setter keeps it at least 1 below
        /// m_dMaximum.
        /// </summary>
        internal double m_dMinimum;
        /// <summary>
        /// Current value. SetValueInternal and the Value setter clamp it to [m_dMinimum,
        /// m_dMaximum]. Most increment paths also cap it at m_dMaximum - m_dLargeChange + 1.
        /// </summary>
        internal double m_dValue;
        internal Fill m_backgroundFill;
        internal LineStyle m_lineStyle;
        /// <summary>
        /// Created as 4 x 4 by CreateSize and replaced through the Size property.
        /// </summary>
        internal SizeDoubleXY m_size;
        internal PointIntXY m_offset;
        internal Border m_border;
        [NonSerialized]
        internal bool m_bKeyControl;
        [NonSerialized]
        internal ScrollBarPart m_iOver;
        [NonSerialized]
        internal ScrollBarState m_iState;
        [NonSerialized]
        internal DrawData m_drawDataL;
        [NonSerialized]
        internal DrawData m_drawDataR;
        [NonSerialized]
        internal DrawData m_drawDataU;
        [NonSerialized]
        internal DrawData m_drawDataD;
        [NonSerialized]
        internal DrawData m_drawDataBar;
        [NonSerialized]
        internal DrawData m_drawDataBox;
        [NonSerialized]
        private Timer m_timer;
        [NonSerialized]
        private double m_dDragStartValue;
        [NonSerialized]
        private ScrollEventArgs m_lastScrollEventArgs;
        [NonSerialized]
        private int m_iWheelDelta;
        [NonSerialized]
        private ScrollEventHandler m_scrollHandler;
        [NonSerialized]
        private EventHandler m_valueChangedHandler;
        internal bool m_bEnabled = true;
        /// <summary>
        /// Repeat period after the first 300 ms delay. The RepeatIntervalMs setter keeps it at 1 or
        /// more.
        /// </summary>
        internal int m_iRepeatIntervalMs = 20;
        internal double m_dMaximum = 100;
        internal double m_dSmallChange = 1;
        /// <summary>
        /// Serves as the step for track clicks and page keys, sets the thumb's share of the track,
        /// and fixes the upper limit m_dMaximum - m_dLargeChange + 1. With the defaults, 100 - 10 +
        /// 1 = 91.
        /// </summary>
        internal double m_dLargeChange = 10;
        /// <summary>
        /// Step applied per wheel event, whatever the wheel delta's size; only its sign chooses the
        /// direction.
        /// </summary>
        internal double m_dMouseWheelChange = 1;
        internal bool m_bKeyControlEnabled = true;
        [NonSerialized]
        internal RectangleRD m_rectangle = RectangleRD.Empty;
        [NonSerialized]
        private PointFloatXY m_dragStartPoint = new PointFloatXY();
        [NonSerialized]
        private PointFloatXY m_repeatPoint = new PointFloatXY();
        #endregion

        #region constructors

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="owner">Chart object that owns this scrollbar</param>
        public ScrollBarBase(LightningChart owner)
            : base(owner)
        {
            //Defaults
            SetDefaults();
        }

        /// <summary>
        /// Same defaults as the public constructors, for owners given as IChartNode.
        /// </summary>
        internal ScrollBarBase(IChartNode owner)
            : base(owner)
        {
            //Defaults
            SetDefaults();
        }
        /// <summary>
        /// Constructor.
        /// </summary>
        public ScrollBarBase()
        {
            //Defaults
            SetDefaults();
        }
        /// <summary>
        /// Builds every owned default object. Each Create method first disposes a previous instance
        /// of its style object, and CreateTimer unhooks a previous timer, so a rerun replaces
        /// objects rather than stacking them.
        /// </summary>
        private void SetDefaults()
        {
            CreateTimer();
            CreateBackgroundFill();
            CreateButtonOptions();
            CreateScrollThumbOptions();
            CreateBorder();
            CreateKeyControlFocus();
            CreateOffset();
            CreateSize();
        }
        private void CreateSize()
        {
            if (m_size != null)
            {
                m_size.Dispose();
            }
            // Default size of 4 by 4, attached to this bar as its owner.
            m_size = new SizeDoubleXY(this, 4, 4);
        }
        /// <summary>
        /// SetSize, SetButtonOptions, SetScrollThumbOptions, SetKeyControlFocus, SetOffset and
        /// SetBorder share one pattern. The old object is disposed only when a different instance
        /// arrives, and the new one is attached with ylogk(this). A null value is replaced by a
        /// freshly created default, so the field never stays null.
        /// </summary>
        private void SetSize(SizeDoubleXY value)
        {
            // Reassigning the same instance must not dispose it, because it stays in use.
            if (m_size != null && m_size != value)
            {
                m_size.Dispose();
            }
            m_size = value;
            if (m_size != null) { m_size.ylogk(this); }
            else { CreateSize(); }
        }
        private void CreateBackgroundFill()
        {
            if (m_backgroundFill != null)
            {
                m_backgroundFill.Dispose();
            }
            m_backgroundFill = new Fill(this);
            m_backgroundFill.m_enumStyle = RectFillStyle.ColorOnly;
            // Each ChartTools.wxpne call takes a default color converted by ExtensionsClass.xcxbf
            // and fills two fields by reference: a qq-named field and its m_...UI counterpart.
            // OnDeserialized rebuilds the qq-named fields from the UI ones.
            ChartTools.wxpne(ref m_backgroundFill.qqfef, ExtensionsClass.xcxbf(DefaultColors.ScrollBar_BackgroundFill_Color),
                ref m_backgroundFill.m_colorUI);
            ChartTools.wxpne(ref m_backgroundFill.qqfej, ExtensionsClass.xcxbf(DefaultColors.ScrollBar_BackgroundFill_GradientColor),
                ref m_backgroundFill.m_colorGradientUI);
            // The gradient direction is set even though the style is ColorOnly, so switching the
            // style later shows a 90-degree gradient.
            m_backgroundFill.m_dGradientDirection = 90;
        }
        private void CreateBorder()
        {
            if (m_border != null)
            {
                m_border.Dispose();
            }
            m_border = new Border(this);
            ChartTools.wxpne(ref m_border.qqfdz, ExtensionsClass.xcxbf(DefaultColors.ScrollBar_Border_Color1),
                ref m_border.m_color1UI);
            ChartTools.wxpne(ref m_border.qqfea, ExtensionsClass.xcxbf(DefaultColors.ScrollBar_Border_Color2),
                ref m_border.m_color2UI);
            // 2-pixel outer border drawn with two colors.
            m_border.m_dWidth = 2;
            m_border.m_style = BorderType.Outer;
        }
        /// <summary>
        /// Builds the focus indicator as a 1-pixel, black, dotted, non-antialiased line style. It
        /// is exposed as KeyControlFocus.
        /// </summary>
        private void CreateKeyControlFocus()
        {
            if (m_lineStyle != null)
            { m_lineStyle.Dispose(); }
            m_lineStyle = new LineStyle(this);
            m_lineStyle.m_dWidth = 1;
            m_lineStyle.m_iPatternScale = 1;
            ChartTools.wxpne(ref m_lineStyle.qqfef,
                ColorRD.Black,
                ref m_lineStyle.m_colorUI);
            m_lineStyle.m_enumAntiAliasing = LineAntialias.None;
            m_lineStyle.qqfeq = eexeg.nyjwe;
            m_lineStyle.m_enumPattern = LinePattern.Dot;
        }
        private void CreateOffset()
        {
            if (m_offset != null) { m_offset.Dispose(); }
            m_offset = new PointIntXY(this, 0, 0);
        }
        /// <summary>
        /// If a timer already exists, its Tick handler is removed first, so RepeatTimer_Tick does
        /// not stay attached to the discarded timer.
        /// </summary>
        private void CreateTimer()
        {
            if (m_timer != null)
            {
                m_timer.Tick -= RepeatTimer_Tick;
            }
            m_timer = new Timer();
            //Timer interval
            m_timer.Interval = 300;
            m_timer.Tick += RepeatTimer_Tick;
        }
        private void SetButtonOptions(ScrollButtonOptions value)
        {
            if (m_buttonOptions != null && m_buttonOptions != value)
            {
                m_buttonOptions.Dispose();
            }
            m_buttonOptions = value;
            if (m_buttonOptions != null) { m_buttonOptions.ylogk(this); }
            else { CreateButtonOptions(); }
        }
        private void SetScrollThumbOptions(ScrollThumbOptions value)
        {
            if (m_scrollThumbOptions != null && m_scrollThumbOptions != value)
            {
                m_scrollThumbOptions.Dispose();
            }
            m_scrollThumbOptions = value;
            if (m_scrollThumbOptions != null) { m_scrollThumbOptions.ylogk(this); }
            else { CreateScrollThumbOptions(); }
        }
        private void CreateButtonOptions()
        {
            if (m_buttonOptions != null)
            {
                m_buttonOptions.Dispose();
            }
            // Sets border and two body colors for both the button shape and its symbol. The
            // symbol's border width is 0.
            m_buttonOptions = new ScrollButtonOptions(this);
            ChartTools.wxpne(ref m_buttonOptions.m_buttonShape.qqffq, ExtensionsClass.xcxbf(DefaultColors.ScrollBar_ButtonOptions_BorderColor),
                ref m_buttonOptions.m_buttonShape.m_colorBorderUI);
            ChartTools.wxpne(ref m_buttonOptions.m_buttonShape.qqfdz, ExtensionsClass.xcxbf(DefaultColors.ScrollBar_ButtonOptions_Color1),
                ref m_buttonOptions.m_buttonShape.m_color1UI);
            ChartTools.wxpne(ref m_buttonOptions.m_buttonShape.qqfea, ExtensionsClass.xcxbf(DefaultColors.ScrollBar_ButtonOptions_Color2),
                ref m_buttonOptions.m_buttonShape.m_color2UI);
            ChartTools.wxpne(ref m_buttonOptions.m_symbol.qqfdz, ExtensionsClass.xcxbf(DefaultColors.ScrollBar_ButtonOptions_Icon_Color1),
                ref m_buttonOptions.m_symbol.m_color1UI);
            ChartTools.wxpne(ref m_buttonOptions.m_symbol.qqfea, ExtensionsClass.xcxbf(DefaultColors.ScrollBar_ButtonOptions_Icon_Color2),
                ref m_buttonOptions.m_symbol.m_color2UI);
            ChartTools.wxpne(ref m_buttonOptions.m_symbol.qqffq, ExtensionsClass.xcxbf(DefaultColors.ScrollBar_ButtonOptions_Icon_BorderColor),
                ref m_buttonOptions.m_symbol.m_colorBorderUI);
            m_buttonOptions.m_symbol.m_dBorderWidth = 0;
        }
        private void CreateScrollThumbOptions()
        {
            if (m_scrollThumbOptions != null)
            {
                m_scrollThumbOptions.Dispose();
            }
            m_scrollThumbOptions = new ScrollThumbOptions(this);
            // The thumb gets a rectangle style and the same three-color scheme as the buttons.
            m_scrollThumbOptions.m_style = ScrollButtonStyle.Rectangle;
            ChartTools.wxpne(ref m_scrollThumbOptions.m_buttonShape.qqffq, ExtensionsClass.xcxbf(DefaultColors.ScrollBar_ScrollThumbOptions_BorderColor),
                ref m_scrollThumbOptions.m_buttonShape.m_colorBorderUI);
            ChartTools.wxpne(ref m_scrollThumbOptions.m_buttonShape.qqfdz, ExtensionsClass.xcxbf(DefaultColors.ScrollBar_ScrollThumbOptions_Color1),
                ref m_scrollThumbOptions.m_buttonShape.m_color1UI);
            ChartTools.wxpne(ref m_scrollThumbOptions.m_buttonShape.qqfea, ExtensionsClass.xcxbf(DefaultColors.ScrollBar_ScrollThumbOptions_Color2),
                ref m_scrollThumbOptions.m_buttonShape.m_color2UI);
        }
        /// <summary>
        /// Unlike the other setters, this returns early for the same instance, so neither dispose
        /// nor ylogk runs in that case.
        /// </summary>
        private void SetBackgroundFill(Fill value)
        {
            if (m_backgroundFill == value) { return; }
            if (m_backgroundFill != null)
            {
                m_backgroundFill.Dispose();
            }
            m_backgroundFill = value;
            if (m_backgroundFill != null) { m_backgroundFill.ylogk(this); }
            else { CreateBackgroundFill(); }
        }
        private void SetKeyControlFocus(LineStyle value)
        {
            if (m_lineStyle != null && m_lineStyle != value)
            { m_lineStyle.Dispose(); }
            m_lineStyle = value;
            if (m_lineStyle != null) { m_lineStyle.ylogk(this); }
            else { CreateKeyControlFocus(); }
        }
        private void SetOffset(PointIntXY value)
        {
            if (m_offset != null && m_offset != value) { m_offset.Dispose(); }
            m_offset = value;
            if (m_offset != null) { m_offset.ylogk(this); }
            else { CreateOffset(); }
        }
        private void SetBorder(Border value)
        {
            if (m_border != null && m_border != value) { m_border.Dispose(); }
            m_border = value;
            if (m_border != null) { m_border.ylogk(this); }
            else { CreateBorder(); }
        }
        #endregion

        #region DISPOSE

        /// <summary>
        /// Release resources being used.
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            // Owned objects and the timer are disposed only on the managed path.
            if (disposing)
            {
                //Managed resources

                //Background fill
                if (m_backgroundFill != null)
                {
                    m_backgroundFill.Dispose();
                }

                //Scroll box options
                if (m_scrollThumbOptions != null)
                {
                    m_scrollThumbOptions.Dispose();
                }

                //Button options
                if (m_buttonOptions != null)
                {
                    m_buttonOptions.Dispose();
                }

                //Timer
                if (m_timer != null)
                {
                    // Stopping and unsubscribing before Dispose keeps RepeatTimer_Tick from
                    // running against a scroll bar that is being torn down.
                    m_timer.Stop();
                    m_timer.Tick -= RepeatTimer_Tick;
                    m_timer.Dispose();
                }

                //Border
                if (m_border != null)
                {
                    m_border.Dispose();
                }

                //Key control focus rectangle style
                if (m_lineStyle != null)
                {
                    m_lineStyle.Dispose();
                }

                //Offset
                if (m_offset != null)
                {
                    m_offset.Dispose();
                }

                //Clear draw data
                ClearDrawData();
            }

            // References are dropped on both paths. Without disposing, they are simply released
            // without being disposed.
            m_drawDataL = null;
            m_drawDataR = null;
            m_drawDataU = null;
            m_drawDataD = null;
            m_drawDataBar = null;
            m_drawDataBox = null;

            m_border = null;
            m_scrollThumbOptions = null;
            m_buttonOptions = null;
            m_lineStyle = null;
            m_offset = null;
            m_backgroundFill = null;

            m_timer = null;

            //Call base class implementation.
            base.Dispose(disposing);
        }
        /// <summary>
        /// Clear draw data.
        /// </summary>
        internal void ClearDrawData()
        {
            // DisposeAndNull leaves each field null. vubia calls this method whenever an event
            // changed anything.
            DrawData.DisposeAndNull(ref m_drawDataL);
            DrawData.DisposeAndNull(ref m_drawDataR);
            DrawData.DisposeAndNull(ref m_drawDataU);
            DrawData.DisposeAndNull(ref m_drawDataD);
            DrawData.DisposeAndNull(ref m_drawDataBar);
            DrawData.DisposeAndNull(ref m_drawDataBox);
            // The background fill is not replaced; only laajj is called on it.
            if (m_backgroundFill != null) { m_backgroundFill.laajj(); }
        }
        #endregion

        #region INPUT

        /// <summary>
        /// Handles one device event; RepeatTimer_Tick also calls it with a synthetic press. Steps:
        /// guards, base handling, a branch per part under the pointer, then thumb drag or track and
        /// wheel handling, then release bookkeeping. Draw data is cleared if anything changed.
        /// Returns true while the state is not Idle or when a release was just processed.
        /// </summary>
        internal override bool vubia(UserInteractiveDeviceEventArgs e, UserInteractiveDeviceEventType iet,
            eexej aeState, bool bCollectUserInteractionStates, bool bAllowUIEvents, bool bSeeThroughUIElement)
        {
            //Check existence
            if (!m_bUserInteraction || !m_bVisible) { return false; }
            // A disabled bar stops any repeat and falls back to Idle, so re-enabling it never
            // resumes an old press.
            if (!m_bEnabled) { StopRepeatTimer(); m_iState = ScrollBarState.Idle; return false; }

            //Check type
            bool bVertical = false;
            // Only these two subclasses are accepted; any other type throws. The orientation
            // selects Y and heights or X and widths in the geometry below.
            if (this is VerticalScrollBar) { bVertical = true; }
            else if (this is HorizontalScrollBar) { bVertical = false; }
            else { throw new Exception(eexkz.snhnm(55863)); }

            //Check still
            bool bModified = base.vubia(e, iet, eexej.kgptj,
                true, false, bSeeThroughUIElement);
            // Primary takes priority. Tertiary counts only when neither primary nor secondary is
            // down, and Other1 and Other2 are treated as tertiary.
            bool bPrimaryPressed = e.IsButtonPressed(UserInteractiveDeviceButton.Primary);
            bool bSecondaryPressed = e.IsButtonPressed(UserInteractiveDeviceButton.Secondary);
            bool bTertiaryPressed = (!bPrimaryPressed && !bSecondaryPressed) &&
                (e.IsButtonPressed(UserInteractiveDeviceButton.Tertiary) ||
                e.IsButtonPressed(UserInteractiveDeviceButton.Other1) ||
                e.IsButtonPressed(UserInteractiveDeviceButton.Other2));

            //Store "m_iOver"
            ScrollBarPart iOverTmp = m_iOver;

            //Reset wheel state
            if (m_iState == ScrollBarState.WheelScrolled && iet != UserInteractiveDeviceEventType.WheelScrolled)
            {
                // The wheel state lasts only for consecutive wheel events; any other event returns
                // the bar to Idle.
                m_iState = ScrollBarState.Idle;
            }

            //Check pressed at -
            if (m_iOver == ScrollBarPart.DecreaseButton)
            {
                // A press is acted on only from Idle or an ongoing DecreasePressed, so a thumb
                // drag or track repeat that moves over the button does not trigger it.
                if (m_iState == ScrollBarState.Idle || m_iState == ScrollBarState.DecreasePressed)
                {
                    if (qqfer == UserInteractiveObject.InteractionState.Selecting) //Selecting
                    {
                        m_iState = ScrollBarState.DecreasePressed;
                        m_bKeyControl = (!(qqfec is LegendBoxBase)) &&
                            m_bKeyControlEnabled;
                        // Example: with value 5 and SmallChange 1 the candidate is 4. With value
                        // 0.5 and Minimum 0, -0.5 clamps to 0. A result left above the current
                        // value falls back to the minimum.
                        double dMaxDecre = m_dValue - m_dSmallChange;
                        if (dMaxDecre < m_dMinimum) { dMaxDecre = m_dMinimum; }
                        if (dMaxDecre > m_dMaximum) { dMaxDecre = m_dMaximum; }
                        if (dMaxDecre > m_dValue) { dMaxDecre = m_dMinimum; }
                        //
                        if (ExtensionsClass.xcxeb(qqfed, false))
                        {
                            // The candidate is offered to Scroll subscribers only when
                            // ExtensionsClass.xcxeb(qqfed, false) returns true.
                            ScrollEventArgs eVal = new ScrollEventArgs();
                            eVal.NewValue = dMaxDecre;
                            eVal.OldValue = m_dValue;
                            eVal.Type = ScrollBarScrollType.SmallDecrement;
                            RaiseScroll(eVal);
                            if (!(qqfec is LegendBoxBase))
                            {
                                // For non-legend owners, a value changed during RaiseScroll
                                // replaces the computed one.
                                if (m_dValue != eVal.OldValue) { dMaxDecre = m_dValue; }
                            }
                        }
                        SetValueInternal(dMaxDecre);
                        //
                        m_repeatPoint.X = m_iMouseX;
                        m_repeatPoint.Y = m_iMouseY;
                        // The next tick comes after 300 ms; later ticks use the shorter repeat
                        // interval.
                        StartRepeatTimer();
                    }
                    else if (qqfer == UserInteractiveObject.InteractionState.Release) //Release
                    {
                        StopRepeatTimer();
                    }
                }
            }
            else if (m_iOver == ScrollBarPart.IncreaseButton) //+ is pressed
            {
                if (m_iState == ScrollBarState.Idle || m_iState == ScrollBarState.IncreasePressed)
                {
                    if (qqfer == UserInteractiveObject.InteractionState.Selecting) //Selecting
                    {
                        // Mirrors the decrease branch, except that the upper bound is m_dMaximum -
                        // m_dLargeChange + 1 rather than m_dMaximum.
                        m_iState = ScrollBarState.IncreasePressed;
                        m_bKeyControl = (!(qqfec is LegendBoxBase)) &&
                            m_bKeyControlEnabled;
                        double dMinIncre = m_dValue + m_dSmallChange;
                        if (dMinIncre < m_dMinimum) { dMinIncre = m_dMinimum; }
                        // Example: Maximum 100 and LargeChange 10 give a limit of 91. Value 90
                        // steps to 91, and value 91 computes 92, which is capped to 91.
                        if (dMinIncre > m_dMaximum - m_dLargeChange + 1)
                        { dMinIncre = m_dMaximum - m_dLargeChange + 1; }
                        // If the value already lay above the limit, the result is the limit.
                        // Example: value 95 gives 96, which is capped to 91.
                        if (dMinIncre < m_dValue) { dMinIncre = m_dMaximum - m_dLargeChange + 1; }
                        //
                        if (ExtensionsClass.xcxeb(qqfed, false))
                        {
                            ScrollEventArgs eVal = new ScrollEventArgs();
                            eVal.NewValue = dMinIncre;
                            eVal.OldValue = m_dValue;
                            eVal.Type = ScrollBarScrollType.SmallIncrement;
                            RaiseScroll(eVal);
                            if (!(qqfec is LegendBoxBase))
                            {
                                // For non-legend owners, a value changed during RaiseScroll wins.
                                if (m_dValue != eVal.OldValue) { dMinIncre = m_dValue; }
                            }
                        }
                        SetValueInternal(dMinIncre);
                        //
                        m_repeatPoint.X = m_iMouseX;
                        m_repeatPoint.Y = m_iMouseY;
                        StartRepeatTimer();
                    }
                    else if (qqfer == UserInteractiveObject.InteractionState.Release) //Release
                    {
                        StopRepeatTimer();
                    }
                }
            }
            else if (m_iOver == ScrollBarPart.Thumb)
            {
                // A thumb press is taken only from Idle. It marks the interaction as Drag and
                // records the start point and value. The switch to ThumbDragged happens in the
                // release section below.
                if (m_iState == ScrollBarState.Idle)
                {
                    if (qqfer == UserInteractiveObject.InteractionState.Selecting) //Selecting
                    {
                        m_bKeyControl = (!(qqfec is LegendBoxBase)) &&
                            m_bKeyControlEnabled;
                        qqfer = UserInteractiveObject.InteractionState.Drag;
                        m_dragStartPoint.X = m_iMouseX;
                        m_dragStartPoint.Y = m_iMouseY;
                        //
                        m_dDragStartValue = m_dValue;
                        //
                        bModified = true;
                    }
                    else if (qqfer == UserInteractiveObject.InteractionState.Release) //Release
                    {
                        StopRepeatTimer();
                    }
                }
            }
            else if (m_iOver == ScrollBarPart.None)
            {
                // The pointer is off the bar while a drag is active. Any event other than a move,
                // a wheel or event type 0 ends the drag: qqfer is copied into qqfes before being
                // reset to Idle.
                if (iet != UserInteractiveDeviceEventType.Moved &&
                    iet != UserInteractiveDeviceEventType.WheelScrolled &&
                    iet != 0 &&
                    qqfer == UserInteractiveObject.InteractionState.Drag)
                {
                    //Check if thumb (value) has really been changed
                    qqfes = qqfer;
                    qqfer = UserInteractiveObject.InteractionState.Idle;
                    m_iState = ScrollBarState.Idle;
                    StopRepeatTimer();
                }
            }

            //Check hold
            if (m_iState == ScrollBarState.ThumbDragged)
            {
                //Mouse moved
                if (iet == UserInteractiveDeviceEventType.Moved)
                {
                    //Calculate
                    int deltaPos;
                    // trackSize is the bar length minus both button lengths. Example: height 240
                    // with 20-pixel buttons gives a 200-pixel track.
                    int trackSize;
                    if (bVertical)
                    {
                        deltaPos = m_iMouseY - (int)m_dragStartPoint.Y;
                        trackSize = (int)(this.m_rectangle.Height - m_buttonOptions.m_buttonShape.m_dHeight * 2);
                    }
                    else
                    {
                        deltaPos = m_iMouseX - (int)m_dragStartPoint.X;
                        trackSize = (int)(this.m_rectangle.Width - m_buttonOptions.m_buttonShape.m_dWidth * 2);
                    }
                    // The thumb length is proportional to LargeChange over the range. Example: 200
                    // * 10 / 100 = 20 pixels. It is at least 1, so later divisions by the track
                    // stay meaningful.
                    int thumbSize = (int)((UInt64)trackSize *
                        m_dLargeChange / (m_dMaximum - m_dMinimum));
                    if (thumbSize < 1) { thumbSize = 1; }
                    double dPos;
                    // The pointer offset is converted to value units. Example: start 40, range
                    // 100, track 200; moving 30 pixels down gives 40 + 30 * 100 / 200 = 55, and
                    // moving 30 up gives 25. When the thumb fills the whole track, the minimum is
                    // used.
                    if (deltaPos < 0)
                    {
                        if (trackSize - thumbSize == 0) { dPos = m_dMinimum; }
                        else { dPos = m_dDragStartValue - (-deltaPos) * (m_dMaximum - m_dMinimum) / trackSize - (-m_iWheelDelta); }
                        // A backward move that lands above the maximum is taken as the minimum. A
                        // forward move that lands below the start value is taken as the maximum.
                        if (dPos > m_dMaximum) { dPos = m_dMinimum; }
                    }
                    else
                    {
                        if (trackSize - thumbSize == 0) { dPos = m_dMinimum; }
                        else { dPos = m_dDragStartValue + (deltaPos) * (m_dMaximum - m_dMinimum) / trackSize + m_iWheelDelta; }
                        if (dPos < m_dDragStartValue) { dPos = m_dMaximum; }
                    }
                    // Final range is [Minimum, Maximum - LargeChange + 1]. Example: start 88 plus
                    // 15 gives 103, which is capped to 91.
                    if (dPos < m_dMinimum) { dPos = m_dMinimum; }
                    if (dPos > m_dMaximum - m_dLargeChange + 1)
                    { dPos = m_dMaximum - m_dLargeChange + 1; }
                    if (ExtensionsClass.xcxeb(qqfed, false))
                    {
                        ScrollEventArgs eVal = new ScrollEventArgs();
                        eVal.NewValue = dPos;
                        eVal.OldValue = m_dValue;
                        eVal.Type = ScrollBarScrollType.ScrollDrag;
                        RaiseScroll(eVal);
                        if (!(qqfec is LegendBoxBase))
                        {
                            if (m_dValue != eVal.OldValue)
                            {
                                // If a Scroll handler set a different value, the difference,
                                // truncated to int, is added to m_iWheelDelta. Later moves in this
                                // drag are then shifted too. Example: computed 55, handler sets
                                // 60, offset +5, so a later computed 57 becomes 62.
                                m_iWheelDelta += (int)(m_dValue - dPos);
                                dPos = m_dValue;
                            }
                        }
                    }
                    //Set value
                    SetValueInternal(dPos);
                    // Each drag move counts as a change, so the draw data is cleared and the thumb
                    // is redrawn at the new value.
                    bModified = true;
                }
                //Button released
                else if (iet == UserInteractiveDeviceEventType.ButtonUp)
                {
                    // Button up ends the drag and marks the interaction as released.
                    m_iState = ScrollBarState.Idle;
                    qqfer = UserInteractiveObject.InteractionState.Release;
                }
            }
            else
            {
                m_iWheelDelta = 0;

                //Check pressed between
                if (m_iOver == ScrollBarPart.Track && m_iState != ScrollBarState.DecreasePressed &&
                    m_iState != ScrollBarState.IncreasePressed)
                {
                    if (qqfer == UserInteractiveObject.InteractionState.Selecting) //Selecting
                    {
                        m_bKeyControl = (!(qqfec is LegendBoxBase)) &&
                            m_bKeyControlEnabled;
                        m_iState = ScrollBarState.TrackPressed;
                        //Calculate
                        int trackSize;
                        if (bVertical)
                        {
                            trackSize = (int)(this.m_rectangle.Height -
                                m_buttonOptions.m_buttonShape.m_dHeight * 2);
                        }
                        else
                        {
                            trackSize = (int)(this.m_rectangle.Width -
                                m_buttonOptions.m_buttonShape.m_dWidth * 2);
                        }
                        // The thumb is located the same way the drag uses. Example: track 200,
                        // range 0..100, LargeChange 10 gives a thumb of 20. Value 40 gives
                        // thumbPos 40 * 200 / 100 = 80, capped at track minus thumbSizeMin, here
                        // 180.
                        int thumbSize = (int)((UInt64)trackSize *
                            m_dLargeChange / (m_dMaximum - m_dMinimum));
                        if (thumbSize < 1) { thumbSize = 1; }
                        int thumbSizeMin = thumbSize;
                        if (thumbSizeMin < ScrollThumbMinLength)
                        {
                            thumbSizeMin = ScrollThumbMinLength;
                        }
                        int thumbPos = (int)
                            ((m_dValue - m_dMinimum) * (UInt64)trackSize / (m_dMaximum - m_dMinimum));
                        if (thumbPos > trackSize - thumbSizeMin) { thumbPos = trackSize - thumbSizeMin; }
                        int thumbStart;
                        int mousePos;
                        if (bVertical)
                        {
                            // thumbStart is in screen coordinates: bar origin plus one button plus
                            // thumbPos. Example: Y 0, button 20, thumbPos 80 gives 100.
                            thumbStart = (int)(m_rectangle.Y + m_buttonOptions.m_buttonShape.m_dHeight + thumbPos);
                            mousePos = m_iMouseY;
                        }
                        else
                        {
                            thumbStart = (int)(m_rectangle.X + m_buttonOptions.m_buttonShape.m_dWidth + thumbPos);
                            mousePos = m_iMouseX;
                        }
                        //Check minus
                        double dVal;
                        // Comparing against the thumb centre picks the direction. Example: centre
                        // 110; a press at 60 pages down from 40 to 30, and a press at 150 pages up
                        // to 50. Each timer repeat re-evaluates against the moved thumb.
                        if (mousePos < thumbStart + thumbSizeMin / 2)
                        {
                            dVal = m_dValue - m_dLargeChange;
                            if (dVal < m_dMinimum) { dVal = m_dMinimum; }
                            if (dVal > m_dMaximum) { dVal = m_dMaximum; }
                            // As with the small step, a result above the current value falls back
                            // to the minimum.
                            if (dVal > m_dValue) { dVal = m_dMinimum; }
                            //
                            if (ExtensionsClass.xcxeb(qqfed, false))
                            {
                                ScrollEventArgs eVal = new ScrollEventArgs();
                                eVal.NewValue = dVal;
                                eVal.OldValue = m_dValue;
                                eVal.Type = ScrollBarScrollType.LargeDecrement;
                                RaiseScroll(eVal);
                                if (!(qqfec is LegendBoxBase))
                                {
                                    if (m_dValue != eVal.OldValue) { dVal = m_dValue; }
                                }
                            }
                        }
                        //Check plus
                        else
                        {
                            dVal = m_dValue + m_dLargeChange;
                            if (dVal < m_dMinimum) { dVal = m_dMinimum; }
                            if (dVal > m_dMaximum) { dVal = m_dMaximum; }
                            if (dVal < m_dValue) { dVal = m_dMaximum; }
                            // Page increments also respect the m_dMaximum - m_dLargeChange + 1
                            // ceiling. Example: value 85 gives 95, which is capped to 91.
                            if (dVal > m_dMaximum - m_dLargeChange + 1)
                            { dVal = m_dMaximum - m_dLargeChange + 1; }
                            //
                            if (ExtensionsClass.xcxeb(qqfed, false))
                            {
                                ScrollEventArgs eVal = new ScrollEventArgs();
                                eVal.NewValue = dVal;
                                eVal.OldValue = m_dValue;
                                eVal.Type = ScrollBarScrollType.LargeIncrement;
                                RaiseScroll(eVal);
                                if (!(qqfec is LegendBoxBase))
                                {
                                    if (m_dValue != eVal.OldValue) { dVal = m_dValue; }
                                }
                            }
                        }
                        //Set value
                        SetValueInternal(dVal);
                        //
                        bModified = true;
                        m_repeatPoint.X = m_iMouseX;
                        m_repeatPoint.Y = m_iMouseY;
                        // Holding the track repeats page steps through RepeatTimer_Tick.
                        StartRepeatTimer();
                    }
                    else if (iet == UserInteractiveDeviceEventType.WheelScrolled)
                    {
                        // A wheel over the track is handled here, because the outer wheel check is
                        // not reached when the track branch is taken.
                        HandleWheel(e);
                        bModified = true;
                    }
                    else if (qqfer == UserInteractiveObject.InteractionState.Release) //Release
                    {
                        StopRepeatTimer();
                    }
                }
                else if (iet == UserInteractiveDeviceEventType.WheelScrolled)
                {
                    // Any other wheel event; HandleWheel itself checks that the pointer is over
                    // the bar.
                    HandleWheel(e);
                    bModified = true;
                }
                else if (iet == UserInteractiveDeviceEventType.ButtonDown && bPrimaryPressed &&
                    m_iOver != ScrollBarPart.DecreaseButton && m_iOver != ScrollBarPart.IncreaseButton && m_iOver != ScrollBarPart.Thumb)
                {
                    // A primary press that is not on a button or the thumb, for example on the
                    // track while a button repeat is active or off the bar, clears key control.
                    m_bKeyControl = false;
                    bModified = true;
                }
            }
            
            //Check released
            bool bReleased = false;
            // Primary release over the bar returns it to Idle and stops the repeat. A pending Drag
            // started from Idle becomes ThumbDragged, which is where thumb tracking begins.
            if (m_iOver != ScrollBarPart.None && bPrimaryPressed)
            {
                if (qqfer == UserInteractiveObject.InteractionState.Release)
                {
                    m_iState = ScrollBarState.Idle;
                    bReleased = true;
                    StopRepeatTimer();
                }
                else if (qqfer == UserInteractiveObject.InteractionState.Drag && m_iState == ScrollBarState.Idle)
                {
                    m_iState = ScrollBarState.ThumbDragged;
                }
            }
            else if (m_iOver != ScrollBarPart.None && (bTertiaryPressed || bSecondaryPressed))
            {
                // Secondary and tertiary buttons only update qqfer to the matching down, clicked,
                // double-clicked or up state; they never change the value.
                if (iet == 0)
                {
                    qqfer = (bTertiaryPressed ? UserInteractiveObject.InteractionState.TertiaryButtonDown : UserInteractiveObject.InteractionState.SecondaryButtonDown); bModified = true;
                }
                else if (iet == UserInteractiveDeviceEventType.ButtonClicked)
                {
                    qqfer = (bTertiaryPressed ? UserInteractiveObject.InteractionState.TertiaryButtonClicked : UserInteractiveObject.InteractionState.SecondaryButtonClicked); bModified = true;
                }
                else if (iet == UserInteractiveDeviceEventType.ButtonDoubleClicked)
                {
                    qqfer = (bTertiaryPressed ? UserInteractiveObject.InteractionState.TertiaryButtonDoubleClicked : UserInteractiveObject.InteractionState.SecondaryButtonDoubleClicked); bModified = true;
                }
                else if (iet == UserInteractiveDeviceEventType.ButtonUp)
                {
                    qqfer = (bTertiaryPressed ? UserInteractiveObject.InteractionState.TertiaryButtonUp : UserInteractiveObject.InteractionState.SecondaryButtonUp); bModified = true;
                }
            }
            else
            {
                //Check changed
                if (qqfer != qqfes) { bModified = true; }
                //Check hold
                if (qqfer == UserInteractiveObject.InteractionState.Release)
                {
                    StopRepeatTimer();
                    m_iState = ScrollBarState.Idle;
                }
            }
            //Check precise
            bool bModifiedPrecise = (iOverTmp != m_iOver);
            if (!bModified && bModifiedPrecise)
            {
                bModified = true;
            }
            //Clear draw data
            if (bModified) { ClearDrawData(); }
            //
            return (m_iState != ScrollBarState.Idle || bReleased);
        }
        /// <summary>
        /// Passes the arguments on only when new value, old value or type differ from the previous
        /// call. Example: holding decrease at the minimum keeps producing 0, 0, SmallDecrement, and
        /// only the first of these goes through. The cached copy is updated before qqfed.khrld
        /// receives the handler and arguments.
        /// </summary>
        private void RaiseScroll(ScrollEventArgs value)
        {
            //Check last
            if (m_lastScrollEventArgs == null ||
                m_lastScrollEventArgs.NewValue != value.NewValue ||
                m_lastScrollEventArgs.OldValue != value.OldValue ||
                m_lastScrollEventArgs.Type != value.Type)
            {
                if (m_lastScrollEventArgs == null) { m_lastScrollEventArgs = new ScrollEventArgs(); }
                m_lastScrollEventArgs.NewValue = value.NewValue;
                m_lastScrollEventArgs.OldValue = value.OldValue;
                m_lastScrollEventArgs.Type = value.Type;
                qqfed.khrld(m_scrollHandler, new object[] { this, value });
            }
        }
        /// <summary>
        /// Stops early when qqfed is null, when the pointer is not over the bar (the IsPositionOver
        /// call also refreshes m_iOver), or when qqfer is Idle. Otherwise it enters Drag and
        /// WheelScrolled.
        /// </summary>
        private void HandleWheel(UserInteractiveDeviceEventArgs value)
        {
            if (qqfed == null) { return; }
            //Location
            PointInt location = new PointInt((int)value.Position.X, (int)value.Position.Y);
            //Check user interactive device location
            if (!IsPositionOver(location.X, location.Y))
            {
                //Return
                return;
            }
            //Only update
            if (qqfer == UserInteractiveObject.InteractionState.Idle)
            {
                return;
            }
            //Mouse drag mode
            qqfer = UserInteractiveObject.InteractionState.Drag;
            m_iState = ScrollBarState.WheelScrolled;
            //Calculate towards
            double dVal;
            // Example: value 5, WheelChange 1; a negative delta gives 4 and a positive delta gives
            // 6. Unlike the button paths, the result is limited only by Maximum, not by Maximum -
            // LargeChange + 1.
            if (value.Delta < 0)
            {
                dVal = m_dValue - m_dMouseWheelChange;
                // A decrement that lands above the maximum falls back to the minimum.
                if (dVal > m_dMaximum) { dVal = m_dMinimum; }
            }
            else { dVal = m_dValue + m_dMouseWheelChange; }
            if (dVal < m_dMinimum) { dVal = m_dMinimum; }
            if (dVal > m_dMaximum) { dVal = m_dMaximum; }
            //
            {
                // The scroll event here is raised without the xcxeb gate used elsewhere.
                ScrollEventArgs eVal = new ScrollEventArgs();
                eVal.NewValue = dVal;
                eVal.OldValue = m_dValue;
                if (value.Delta < 0)
                {
                    eVal.Type = ScrollBarScrollType.WheelDecrement;
                    RaiseScroll(eVal);
                }
                else
                {
                    eVal.Type = ScrollBarScrollType.WheelIncrement;
                    RaiseScroll(eVal);
                }
                // A value changed during RaiseScroll is kept, for any owner type.
                if (m_dValue != eVal.OldValue)
                {
                    dVal = m_dValue;
                }
            }
            //Set Value
            SetValueInternal(dVal);
        }

        /// <summary>
        /// Determine if position is over this scrollbar or not.
        /// </summary>
        /// <param name="x">X coordinate</param>
        /// <param name="y">Y coordinate</param>
        /// <param name="useDIP">"x" and "y" are in DIPs (device independent pixels)</param>
        /// <returns></returns>
        public override bool IsPositionOver(int x, int y, bool useDIP = false)
        {
            //Initialize
            m_iOver = ScrollBarPart.None;
            //No renderer
            if (qqfed == null || qqfed.m_rd == null) { return false; }
            //Convert coordinate to corresponding to internal DIP usage
            if (useDIP) { UserInteractiveObject.ggtcf(ref x, ref y); }
            //Decrease button
            if (qqfed.m_rd.IsMouseOverDrawData(
                m_drawDataL, x, y))
            {
                // The tests run in a fixed order: the buttons and thumb lie inside m_rectangle, so
                // they must be checked before the rectangle, which then means Track.
                m_iOver = ScrollBarPart.DecreaseButton;
                return true;
            }
            if (qqfed.m_rd.IsMouseOverDrawData(
                m_drawDataR, x, y))
            {
                m_iOver = ScrollBarPart.IncreaseButton;
                // Any point inside m_rectangle that misses the button and thumb draw data counts
                // as the track.
                return true;
            }
            if (qqfed.m_rd.IsMouseOverDrawData(
                m_drawDataBar, x, y))
            {
                m_iOver = ScrollBarPart.Thumb;
                return true;
            }
            //
            if (m_rectangle.X <= x &&
                x <= m_rectangle.Right &&
                m_rectangle.Y <= y &&
                y <= m_rectangle.Bottom)
            {
                m_iOver = ScrollBarPart.Track;
                return true;
            }
            //Return
            return false;
        }
        /// <summary>
        /// Each new press restores the 300 ms first delay. RepeatTimer_Tick then switches to
        /// m_iRepeatIntervalMs, so the timing is a pause followed by fast repeats.
        /// </summary>
        private void StartRepeatTimer()
        {
            m_timer.Interval = 300;
            m_timer.Start();
        }
        private void StopRepeatTimer()
        {
            m_timer.Stop();
        }
        /// <summary>
        /// Builds a primary ButtonDown at m_repeatPoint with zero wheel delta and runs it through
        /// vubia, so the press branch repeats with m_iOver and qqfer as they stand. The timer keeps
        /// running until vubia's release or disable paths stop it.
        /// </summary>
        private void RepeatTimer_Tick(object sender, EventArgs e)
        {
            //Create fake mouse down event
            UserInteractiveDeviceEventArgs mpos = new UserInteractiveDeviceEventArgs(
                UserInteractiveDeviceButton.Primary,
                UserInteractiveDeviceButtonState.Pressed,
                new CoordXY(m_repeatPoint.X, m_repeatPoint.Y),
                0,
                UserInteractiveDeviceEventType.ButtonDown);
            vubia(mpos, UserInteractiveDeviceEventType.ButtonDown, eexej.kgptj,
                true, false, false);
            // A notification with flag 512 is sent only while a press is still active.
            if (m_iState != ScrollBarState.Idle)
            {
                xvryd(this, this, 512, "");
            }
            //
            m_timer.Interval = m_iRepeatIntervalMs;
        }
        /// <summary>
        /// Acts only on key-down (updownType 0) while key control is enabled and granted and the
        /// bar is visible and enabled. Key codes kumjb and kumjc page down and up; kumix or kumja
        /// and kumiy or kumiz step by SmallChange. Other keys are ignored.
        /// </summary>
        internal void HandleKey(eexeq keyCode, eexek modifiers, eexeh updownType)
        {
            if (!m_bKeyControlEnabled || !m_bVisible || !m_bEnabled || !m_bKeyControl) { return; }
            //Modified
            bool modified = false;
            //Check type
            if (updownType == 0) //Pressed down
            {
                //Much less
                if (keyCode == eexeq.kumjb)
                {
                    //
                    double dMoreDecre = m_dValue - m_dLargeChange;
                    if (dMoreDecre < m_dMinimum) { dMoreDecre = m_dMinimum; }
                    if (dMoreDecre > m_dMaximum) { dMoreDecre = m_dMaximum; }
                    // Same bounds as the page-down track click: [Minimum, Maximum]; a result above
                    // the current value becomes the minimum.
                    if (dMoreDecre > m_dValue) { dMoreDecre = m_dMinimum; }
                    //
                    if (ExtensionsClass.xcxeb(qqfed, false))
                    {
                        ScrollEventArgs eVal = new ScrollEventArgs();
                        eVal.NewValue = dMoreDecre;
                        eVal.OldValue = m_dValue;
                        eVal.Type = ScrollBarScrollType.LargeDecrement;
                        RaiseScroll(eVal);
                        // For any owner type, a value changed during RaiseScroll is kept.
                        if (m_dValue != eVal.OldValue) { dMoreDecre = m_dValue; }
                    }
                    SetValueInternal(dMoreDecre);
                    modified = true;
                }
                //Much more
                else if (keyCode == eexeq.kumjc)
                {
                    //
                    double dMoreIncre = m_dValue + m_dLargeChange;
                    if (dMoreIncre < m_dMinimum) { dMoreIncre = m_dMinimum; }
                    if (dMoreIncre > m_dMaximum) { dMoreIncre = m_dMaximum; }
                    if (dMoreIncre < m_dValue) { dMoreIncre = m_dMaximum; }
                    // Example: Maximum 100, LargeChange 10, value 88 gives 98, which is capped to
                    // 91.
                    if (dMoreIncre > m_dMaximum - m_dLargeChange + 1)
                    { dMoreIncre = m_dMaximum - m_dLargeChange + 1; }
                    //
                    if (ExtensionsClass.xcxeb(qqfed, false))
                    {
                        ScrollEventArgs eVal = new ScrollEventArgs();
                        eVal.NewValue = dMoreIncre;
                        eVal.OldValue = m_dValue;
                        eVal.Type = ScrollBarScrollType.LargeIncrement;
                        RaiseScroll(eVal);
                        if (m_dValue != eVal.OldValue) { dMoreIncre = m_dValue; }
                    }
                    SetValueInternal(dMoreIncre);
                    modified = true;
                }
                //Less
                else if (keyCode == eexeq.kumix || keyCode == eexeq.kumja)
                {
                    //
                    double dLessDecre = m_dValue - m_dSmallChange;
                    if (dLessDecre < m_dMinimum) { dLessDecre = m_dMinimum; }
                    if (dLessDecre > m_dMaximum) { dLessDecre = m_dMaximum; }
                    if (dLessDecre > m_dValue) { dLessDecre = m_dMinimum; }
                    // The small decrement is also capped at m_dMaximum - m_dLargeChange + 1.
                    // Example: value 95 gives 94, which becomes 91.
                    if (dLessDecre > m_dMaximum - m_dLargeChange + 1)
                    { dLessDecre = m_dMaximum - m_dLargeChange + 1; }
                    //
                    if (ExtensionsClass.xcxeb(qqfed, false))
                    {
                        ScrollEventArgs eVal = new ScrollEventArgs();
                        eVal.NewValue = dLessDecre;
                        eVal.OldValue = m_dValue;
                        eVal.Type = ScrollBarScrollType.SmallDecrement;
                        RaiseScroll(eVal);
                        if (m_dValue != eVal.OldValue) { dLessDecre = m_dValue; }
                    }
                    SetValueInternal(dLessDecre);
                    modified = true;
                }
                //More
                else if (keyCode == eexeq.kumiy || keyCode == eexeq.kumiz)
                {
                    //
                    double dLessIncre = m_dValue + m_dSmallChange;
                    if (dLessIncre < m_dMinimum) { dLessIncre = m_dMinimum; }
                    if (dLessIncre > m_dMaximum) { dLessIncre = m_dMaximum; }
                    if (dLessIncre < m_dValue) { dLessIncre = m_dMaximum; }
                    // Example: value 90 and SmallChange 1 give 91. Value 91 gives 92, which is
                    // capped to 91.
                    if (dLessIncre > m_dMaximum - m_dLargeChange + 1)
                    { dLessIncre = m_dMaximum - m_dLargeChange + 1; }
                    //
                    if (ExtensionsClass.xcxeb(qqfed, false))
                    {
                        ScrollEventArgs eVal = new ScrollEventArgs();
                        eVal.NewValue = dLessIncre;
                        eVal.OldValue = m_dValue;
                        eVal.Type = ScrollBarScrollType.SmallIncrement;
                        RaiseScroll(eVal);
                        if (m_dValue != eVal.OldValue) { dLessIncre = m_dValue; }
                    }
                    SetValueInternal(dLessIncre);
                    modified = true;
                }
            }
            //
            if (modified)
            {
                // Sent once per handled key, after the value has been committed.
                xvryd(this, this, 512, "");
            }
        }
        /// <summary>
        /// Commits a value clamped only to [Minimum, Maximum]; callers apply any tighter limits. It
        /// sends no xvryd itself, so callers rely on ClearDrawData or their own notification.
        /// </summary>
        private void SetValueInternal(double value)
        {
            //Check range
            if (value < m_dMinimum) { value = m_dMinimum; }
            if (value > m_dMaximum) { value = m_dMaximum; }
            //
            double oldValue = m_dValue;
            m_dValue = value;
            //Check values changed
            if (qqfec is LegendBoxBase)
            {
                // For legend owners, a change only calls xcxeb; ValueChanged is not raised.
                if (oldValue != value)
                {
                    ExtensionsClass.xcxeb(qqfed, false);
                }
            }
            else if (oldValue != value)
            {
                // For other owners, ValueChanged is raised through qqfed.khrld only when the value
                // really changed and xcxeb returns true.
                if (ExtensionsClass.xcxeb(qqfed, false))
                {
                    qqfed.khrld(m_valueChangedHandler, new object[] { this, null });
                }
            }
        }
        #endregion

        #region SERIALIZATION

        /// <summary>
        /// Called after deserialization process has been finished.
        /// </summary>
        /// <param name="context"></param>
        [OnDeserialized]
        protected void OnDeserialized(StreamingContext context)
        {
            //Recreate non-serialized fields

            //Timer
            m_timer = new Timer();
            // Fields marked NonSerialized come back unset, so the timer and its Tick subscription
            // are rebuilt here. Without the subscription, RepeatTimer_Tick would never run.
            m_timer.Interval = 300;
            m_timer.Tick += RepeatTimer_Tick;

            //Mouse over/down location
            m_dragStartPoint = new PointFloatXY();
            // Drag and repeat points are recreated at their defaults.
            m_repeatPoint = new PointFloatXY();

            //Recover color caches

            //Background fill
            m_backgroundFill.qqfef = ExtensionsClass.xcxbf(m_backgroundFill.m_colorUI);
            m_backgroundFill.qqfej = ExtensionsClass.xcxbf(m_backgroundFill.m_colorGradientUI);
            //Border
            m_border.qqfdz = ExtensionsClass.xcxbf(m_border.m_color1UI);
            m_border.qqfea = ExtensionsClass.xcxbf(m_border.m_color2UI);
            //Keyboard focus style
            m_lineStyle.qqfef = ExtensionsClass.xcxbf(m_lineStyle.m_colorUI);
        }

        #endregion

        /// <summary>
        /// Calls base first, then passes this to each owned style object that exists. The result is
        /// true if any of those calls returned true.
        /// </summary>
        internal override bool ylogk(IChartNodeInt parent)
        {
            bool bC = base.ylogk(parent);
            if (m_backgroundFill != null) { bC |= m_backgroundFill.ylogk(this); }
            if (m_border != null) { bC |= m_border.ylogk(this); }
            if (m_lineStyle != null) { bC |= m_lineStyle.ylogk(this); }
            if (m_offset != null) { bC |= m_offset.ylogk(this); }
            if (m_scrollThumbOptions != null) { bC |= m_scrollThumbOptions.ylogk(this); }
            if (m_buttonOptions != null) { bC |= m_buttonOptions.ylogk(this); }
            return bC;
        }
        internal override void xvryd(object changedObject, object sender, uint flags,
            string info)
        {
            // A change from one of these owned objects gets flag 512 added. Every notification,
            // whatever its source, is forwarded with this bar as the changed object.
            if (changedObject == m_border || changedObject == m_buttonOptions ||
                changedObject == m_scrollThumbOptions || changedObject == m_lineStyle ||
                changedObject == m_offset)
            {
                flags |= 512;
            }
            base.xvryd(this, sender, flags, info);
        }

        #region INTERNAL CLASSES

        /// <summary>
        /// The delegate to use for handlers that receive the Scroll event.
        /// </summary>
        /// <param name="sender">Scroll bar</param>
        /// <param name="e">Scroll event args</param>
        [Description("The delegate to use for handlers that receive the Scroll event.")]
        public delegate void ScrollEventHandler(object sender, ScrollEventArgs e);

        /// <summary>
        /// Part of the scroll bar under the user interactive device.
        /// </summary>
        internal enum ScrollBarPart
        {
            None = 0,
            DecreaseButton = 1,
            IncreaseButton = 2,
            Thumb = 3,
            Track = 4,
        }

        /// <summary>
        /// Interaction state of the scroll bar.
        /// </summary>
        internal enum ScrollBarState
        {
            Idle = 0,
            DecreasePressed = 1,
            IncreasePressed = 2,
            ThumbDragged = 3,
            TrackPressed = 4,
            WheelScrolled = 5,
        }

        #endregion

        #region PRIVATE EVENTS

        [Description("Occurs when the scroll bar thumb has been moved.")]
        public event ScrollEventHandler Scroll
        {
            // Lock-free subscribe: read the delegate, combine, and publish with CompareExchange.
            // If another thread replaced the field in the meantime, the loop retries with the
            // newer value.
            add { ScrollEventHandler handler = m_scrollHandler; ScrollEventHandler compare; do { compare = handler; handler = System.Threading.Interlocked.CompareExchange<ScrollEventHandler>(ref m_scrollHandler, (ScrollEventHandler)Delegate.Combine(compare, value), compare); } while (handler != compare); }
            remove { ScrollEventHandler handler = m_scrollHandler; ScrollEventHandler compare; do { compare = handler; handler = System.Threading.Interlocked.CompareExchange<ScrollEventHandler>(ref m_scrollHandler, (ScrollEventHandler)Delegate.Remove(compare, value), compare); } while (handler != compare); }
        }
        [Description("Occurs when the Value property has been changed.")]
        public event EventHandler ValueChanged
        {
            // Same CompareExchange retry loop as Scroll.
            add { EventHandler handler = m_valueChangedHandler; EventHandler compare; do { compare = handler; handler = System.Threading.Interlocked.CompareExchange<EventHandler>(ref m_valueChangedHandler, (EventHandler)Delegate.Combine(compare, value), compare); } while (handler != compare); }
            remove { EventHandler handler = m_valueChangedHandler; EventHandler compare; do { compare = handler; handler = System.Threading.Interlocked.CompareExchange<EventHandler>(ref m_valueChangedHandler, (EventHandler)Delegate.Remove(compare, value), compare); } while (handler != compare); }
        }
        #endregion

        #region Properties

        [Description("Button options.")]
        public ScrollButtonOptions ButtonOptions
        {
            get { return m_buttonOptions; }
            set
            {
                // A null value is replaced by defaults inside SetButtonOptions before the
                // notification.
                SetButtonOptions(value);
                xvryd(this, this, 512, "");
            }
        }
        [Description("Scroll box options.")]
        public ScrollThumbOptions ScrollBoxOptions
        {
            get { return m_scrollThumbOptions; }
            set
            {
                SetScrollThumbOptions(value);
                xvryd(this, this, 512, "");
            }
        }
        [Description("Is scrollbar visible or not."),
        DefaultValue(true)]
        public bool Visible
        {
            get { return m_bVisible; }
            set
            {
                // The flag is stored and notified even when unchanged. vubia ignores input while
                // it is false.
                m_bVisible = value;
                xvryd(this, this, 512, "");
            }
        }
        [Description("Is scrollbar enabled or not."),
        DefaultValue(true)]
        public bool Enabled
        {
            get { return m_bEnabled; }
            set
            {
                // Only the notification happens here; the repeat stop and Idle reset happen in
                // vubia on the next event.
                m_bEnabled = value;
                xvryd(this, this, 512, "");
            }
        }
        [Description("Repeat interval when user interactive device primary button is kept down, in milliseconds."),
        DefaultValue(20)]
        public int RepeatIntervalMs
        {
            get { return m_iRepeatIntervalMs; }
            set
            {
                // A WinForms Timer rejects intervals below 1, so the value is raised to 1. The new
                // value is applied at the next tick.
                if (value < 1) { value = 1; }
                m_iRepeatIntervalMs = value;
            }
        }
        [Description("Minimum value."),
        DefaultValue(typeof(double), "0")]
        public double Minimum
        {
            get { return m_dMinimum; }
            set
            {
                double minimum = m_dMinimum;
                // Keeps Minimum below Maximum. Example: Maximum 100 and a request of 150 give 99.
                // The value is pulled up without raising ValueChanged.
                if (value >= m_dMaximum) { value = m_dMaximum - 1; }
                m_dMinimum = value;
                if (m_dMinimum > m_dValue) { m_dValue = m_dMinimum; }
                if (minimum != m_dMinimum)
                {
                    xvryd(this, this, 512, "");
                }
            }
        }
        [Description("Maximum value."),
        DefaultValue(typeof(double), "100")]
        public double Maximum
        {
            get { return m_dMaximum; }
            set
            {
                double maximum = m_dMaximum;
                // Keeps Maximum above Minimum. Example: Minimum 0 and a request of 0 give 1. The
                // value is pulled down without raising ValueChanged.
                if (value <= m_dMinimum) { value = m_dMinimum + 1; }
                m_dMaximum = value;
                if (m_dValue > m_dMaximum) { m_dValue = m_dMaximum; }
                if (maximum != m_dMaximum)
                {
                    xvryd(this, this, 512, "");
                }
            }
        }
        [Description("Value."),
        DefaultValue(typeof(double), "0")]
        public double Value
        {
            get { return m_dValue; }
            set
            {
                double current = m_dValue;
                // The value is clamped only to [Minimum, Maximum], so it can exceed the Maximum -
                // LargeChange + 1 limit used by the increment paths.
                if (value < m_dMinimum) { value = m_dMinimum; }
                if (value > m_dMaximum) { value = m_dMaximum; }
                m_dValue = value;
                if (m_dValue != current)
                {
                    // The value is stored in any case, but ValueChanged and the notification
                    // happen only when xcxeb returns true.
                    if (ExtensionsClass.xcxeb(qqfed, false))
                    {
                        qqfed.khrld(m_valueChangedHandler, new object[] { this, null });
                        xvryd(this, this, 512, "");
                    }
                }
            }
        }
        [Description("Small change."),
        DefaultValue(typeof(double), "1")]
        public double SmallChange
        {
            get { return m_dSmallChange; }
            set
            {
                // Capped at LargeChange; there is no lower bound.
                if (value > m_dLargeChange) { value = m_dLargeChange; }
                m_dSmallChange = value;
                xvryd(this, this, 512, "");
            }
        }
        [Description("Large change."),
        DefaultValue(typeof(double), "10")]
        public double LargeChange
        {
            get { return m_dLargeChange; }
            set
            {
                // Applied in order: cap at Maximum + 1, floor at 1, then raise to SmallChange, so
                // the last check wins. Example: Maximum 100 and a request of 500 give 101;
                // SmallChange 5 and a request of 3 give 5.
                if (value > m_dMaximum + 1) { value = m_dMaximum + 1; }
                if (value < 1) { value = 1; }
                if (value < m_dSmallChange) { value = m_dSmallChange; }
                m_dLargeChange = value;
                xvryd(this, this, 512, "");
            }
        }
        [Description("User interactive device wheel change."),
        DefaultValue(typeof(double), "1")]
        public double WheelChange
        {
            get { return m_dMouseWheelChange; }
            set
            {
                // Not validated and no notification, because it affects only later wheel steps.
                m_dMouseWheelChange = value;
            }
        }
        [Description("Background fill.")]
        public Fill BackgroundFill
        {
            get { return m_backgroundFill; }
            set
            {
                SetBackgroundFill(value);
                xvryd(this, this, 512, "");
            }
        }
        [Description("Is scrollbar listening to key presses or not."),
        DefaultValue(true)]
        public bool KeyControlEnabled
        {
            get { return m_bKeyControlEnabled; }
            set
            {
                m_bKeyControlEnabled = value;
                // Disabling also drops key control already granted. Enabling does not grant it; a
                // later click on the bar does.
                if (!m_bKeyControlEnabled)
                {
                    m_bKeyControl = false;
                    xvryd(this, this, 512, "");
                }
            }
        }
        [Description("Key control focus rectangle line style.")]
        public LineStyle KeyControlFocus
        {
            get { return m_lineStyle; }
            set
            {
                // A null value is replaced by the default dotted focus style.
                SetKeyControlFocus(value);
                xvryd(this, this, 512, "");
            }
        }
        [Description("Size.")]
        public SizeDoubleXY Size
        {
            get { return m_size; }
            set
            {
                // A null value is replaced by a new 4 by 4 size.
                SetSize(value);
                xvryd(this, this, 512, "");
            }
        }
        [Description("Offset from position set by Alignment property.")]
        public PointIntXY Offset
        {
            get { return m_offset; }
            set
            {
                // A null value is replaced by a zero offset.
                SetOffset(value);
                xvryd(this, this, 512, "");
            }
        }

        [Description("Border around the bar.")]
        public Border Border
        {
            get { return m_border; }
            set
            {
                // A null value is replaced by the default two-color outer border.
                SetBorder(value);
                xvryd(this, this, 512, "");
            }
        }
        #endregion
    }
}
