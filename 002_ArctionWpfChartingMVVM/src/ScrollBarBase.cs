/*
 * Implements a scroll bar whose value moves between Minimum and Maximum in response to button
 * presses, thumb drags, presses in the track, the wheel and keys. IsPositionOver sorts a point
 * into a part and stores it in m_mouseOverArea. ProcessInput combines that part with the
 * interaction state and the current scroll action to compute a clamped value, offers it to Scroll
 * handlers through ScrollEventProcedure and commits it with SetValueInternal. Held buttons and
 * track presses repeat through a dispatcher timer that replays a press at the stored pointer
 * position. Styling sub-objects are created with defaults, mirrored into dependency properties,
 * swapped by property callbacks and disposed with the bar.
 */
using System;
using System.ComponentModel;
using System.Windows.Threading;
using System.Windows;
using Arction.RenderingEngine;
using Arction.RenderingDefinitions;
using Arction.Wpf.Helpers;
using Arction.Wpf.ChartingMVVM.TypeConverters;
using Arction.Wpf.ChartingMVVM.ImplementationLayer;
using Arction.Wpf.ChartingMVVM.Helpers;
using Arction.Wpf.ChartingMVVM.Models;
using Arction.Wpf.ChartingMVVM;


namespace Arction.Wpf.ChartingMVVM
{
    /// <summary>
    /// Vertical/Horizontal scroll bar.
    /// Values use unsigned 64-bit integer value range.
    /// </summary>
    [TypeConverter(typeof(GeneralTypeConverter))]
    [Serializable]
    [Description("Vertical/Horizontal scroll bar. Values use unsigned 64-bit integer value range.")]
    public class ScrollBarBase : DraggableObject
    {
        #region FIELDS
        /// <summary>
        /// Lower bound in pixels for the thumb length when deciding which side of the thumb a track
        /// press landed on. For example, a computed thumb of 4 pixels is treated as 10 for that
        /// test, so small thumbs still get a usable half-way point.
        /// </summary>
        internal const int ScrollThumbMinLength = 10;

        /// <summary>
        /// Button appearance. Its button shape width (horizontal) or height (vertical) is
        /// subtracted twice from the bar length to get the track length that dragging and paging
        /// work with.
        /// </summary>
        internal ScrollButtonOptions m_buttonOptions = null;
        /// <summary>
        /// Thumb appearance, created with a rectangle style by DScrollThumbOptions_Init and
        /// replaced through the ScrollThumbOptions property callback.
        /// </summary>
        internal ScrollThumbOptions m_scrollThumbOptions = null;

        #region private vars used only in Update
        /// <summary>
        /// Repeat timer for held buttons and track presses. Its Tick handler feeds a synthetic
        /// primary press back into ProcessInput so the same step repeats.
        /// </summary>
        [NonSerialized]
        private DispatcherTimer m_timer;

        /// <summary>
        /// Value captured when a thumb drag starts. Every Moved event during the drag computes the
        /// new value from this origin plus the total pointer travel, not from the previous step, so
        /// rounding does not accumulate.
        /// </summary>
        [NonSerialized]
        private double m_dTimerDraggingStartPosition;

        /// <summary>
        /// Last arguments passed to Scroll handlers. ScrollEventProcedure compares against them to
        /// skip raising the same event twice in a row, for example while a held button keeps
        /// hitting a bound.
        /// </summary>
        [NonSerialized]
        private ScrollEventArgs m_scrollEventArgsPrev = null;

        /// <summary>
        /// Offset added to drag results after a Scroll handler changes Value during a thumb drag,
        /// so later drag steps continue from the handler's value instead of jumping back. It is
        /// cleared whenever no thumb drag is active.
        /// </summary>
        [NonSerialized]
        private int m_iDragCorrection;
        #endregion
        /// <summary>
        /// The range and step fields mirror the Minimum, Value, Maximum, SmallChange, LargeChange
        /// and WheelChange dependency properties. Their change callbacks write these fields so
        /// input handling reads plain doubles. m_dValue is also written by SetValueInternal and by
        /// the Minimum coerce callback.
        /// </summary>
        internal double m_dMinimum = 0;
        internal double m_dValue = 0;
        internal Fill m_backgroundFill = null;

        internal LineStyle m_lineStyle = null;
        
        internal bool m_bEnabled = true;
        /// <summary>
        /// Interval used by the repeat timer after its first tick. The first repeat always waits
        /// 300 ms, because StartTimer resets the interval before starting.
        /// </summary>
        internal int m_iRepeatIntervalMs = 100;
        internal double m_dMaximum = 100;
        
        internal double m_dSmallChange = 1;
        /// <summary>
        /// LargeChange also sets the thumb size relative to the range: thumb = track * LargeChange
        /// / (Maximum - Minimum). With the defaults (10 over 0..100) the thumb takes a tenth of the
        /// track.
        /// </summary>
        internal double m_dLargeChange = 10;
        internal double m_dMouseWheelChange = 1;

        /// <summary>
        /// When false, ProcessKeyDown ignores keys and presses on the bar do not grant key focus.
        /// </summary>
        internal bool m_bKeyControlEnabled = true;

        /// <summary>
        /// Size sub-object, created as 4 by 4 by DSize_Init and replaced through the Size property.
        /// </summary>
        internal SizeDoubleXY m_size = null;
        /// <summary>
        /// Offset sub-object, created at (0, 0) and replaced through the Offset property.
        /// </summary>
        internal PointIntXY m_offset = null;

        internal Border m_border = null;

        /// <summary>
        /// Bar rectangle in pixels. ProcessInput derives the track length and thumb position from
        /// it, and IsPositionOver uses it as the fallback hit area after the buttons and the thumb.
        /// </summary>
        [NonSerialized]
        internal RectangleRD m_rectBar = RectangleRD.Empty;

        /// <summary>
        /// Pointer position when the thumb drag began. Drag distance is measured from here along
        /// the bar's axis.
        /// </summary>
        [NonSerialized]
        private PointFloatXY m_dragStartPoint = new PointFloatXY();

        /// <summary>
        /// Pointer position at the last button or track press. The timer replays the press at this
        /// point, so a held press keeps repeating as long as that spot still maps to the same part.
        /// </summary>
        [NonSerialized]
        private PointFloatXY m_timerMousePoint = new PointFloatXY();

        /// <summary>
        /// Keyboard focus flag required by ProcessKeyDown. A press on a button, the thumb or the
        /// track sets it, unless the parent is a LegendBoxBase or key control is off. A primary
        /// press off the bar's parts, or disabling key control, clears it.
        /// </summary>
        [NonSerialized]
        internal bool m_bKeyFocus = false;

        /// <summary>
        /// Part under the pointer, written by IsPositionOver as a side effect of each hit test and
        /// read by ProcessInput to pick the branch.
        /// </summary>
        [NonSerialized]
        internal ScrollBarArea m_mouseOverArea = ScrollBarArea.None;

        /// <summary>
        /// Operation in progress. While it is ButtonBefore, ButtonAfter or RegionPage, presses are
        /// not re-routed to another part. The thumb branch requires None, so an operation started
        /// on one part keeps going when the pointer slides onto another.
        /// </summary>
        [NonSerialized]
        internal ScrollAction m_scrollAction = ScrollAction.None;

        /// <summary>
        /// Cached draw data for each part. ResetRenderCache disposes and nulls it so the next
        /// render rebuilds it. IsPositionOver hit-tests the button and thumb entries.
        /// </summary>
        [NonSerialized]
        internal DrawData m_drawDataButtonBefore;

        [NonSerialized]
        internal DrawData m_drawDataButtonAfter;

        [NonSerialized]
        internal DrawData m_drawDataBackground;

        [NonSerialized]
        internal DrawData m_drawDataBorder;

        [NonSerialized]
        internal DrawData m_drawDataScrollThumb;

        [NonSerialized]
        internal DrawData m_drawDataKeyFocus;
        #endregion

        #region C'tors
        /// <summary>
        /// C'tor.
        /// </summary>
        /// <param name="owner">parent LightningChart that owns this object</param>
        public ScrollBarBase(LightningChart owner) : base(owner)
        {
            // Every constructor runs the same initialization, so each instance starts with its own
            // default sub-objects and its own timer.
            InitializeObject();
        }

        internal ScrollBarBase(IChartNode parent) : base(parent)
        {
            InitializeObject();
        }

        /// <summary>
        /// C'tor.
        /// </summary>
        public ScrollBarBase()
        {
            // Parameterless constructor, also used by CreateInstanceCore when WPF needs a new
            // Freezable instance.
            InitializeObject();
        }
        #endregion

        #region Initialization
        /// <summary>
        /// Creates the timer first and then each styling sub-object. Every Init method assigns its
        /// field before calling SetCurrentValue. That way the property-changed callback finds the
        /// same non-null object and returns without calling the setter again.
        /// </summary>
        private void InitializeObject()
        {
            this.DTimer_Init();

            this.DBackgroundSetDefault();
            this.DButtonOptions_Init();
            this.DScrollThumbOptions_Init();
            this.DBorder_Init();
            this.DLineStyle_Init();
            this.DOffset_Init();
            this.DSize_Init();
        }

        private void DSize_Init()
        {
            // Any existing size is disposed before a new 4 by 4 instance replaces it. Setting the
            // property then mirrors the field, and dcjae returns early because the references
            // match.
            if (m_size != null)
                m_size.Dispose();
            m_size = new SizeDoubleXY(this, 4, 4);
            this.SetCurrentValue(SizeProperty, m_size);
        }

        /// <summary>
        /// Adopts a size assigned through the Size property. The old object is disposed only when
        /// it is a different instance, and the new one is registered with this bar. A null source
        /// makes DSize_Init create a default, which is pushed back into the property.
        /// </summary>
        private void DSize_Set(SizeDoubleXY source)
        {
            if ((m_size != null) && (m_size != source))
            {
                m_size.Dispose();
            }

            m_size = source;

            if (m_size != null)
            {
                m_size.SetUsingObject(this);
            }
            else
                DSize_Init();
        }

        /// <summary>
        /// Default background is a color-only fill with two colors and a gradient direction of 90.
        /// Each field value is also written to the fill's own dependency properties so its getters
        /// match its fields.
        /// </summary>
        private void DBackgroundSetDefault()
        {
            if (m_backgroundFill != null)
                m_backgroundFill.Dispose();
            m_backgroundFill = new Fill(this);
            m_backgroundFill.m_enumStyle = RectFillStyle.ColorOnly;
            // CalcColor receives both the color field and its UI copy by reference and writes both
            // in one call. The same pattern sets every default color in this class.
            ChartTools.CalcColor(ref m_backgroundFill.m_trfsUpperColor_m_color, DefaultColors.LightScrollBarColor1.ToColorRD(), ref m_backgroundFill.m_colorUI);
            ChartTools.CalcColor(ref m_backgroundFill.m_trfsUpperColor_m_colorGradient, DefaultColors.LightScrollBarColor2.ToColorRD(), ref m_backgroundFill.m_colorGradientUI);
            m_backgroundFill.m_dGradientDirection = 90;
            m_backgroundFill.SetCurrentValue(Fill.StyleProperty, m_backgroundFill.m_enumStyle);
            m_backgroundFill.SetCurrentValue(Fill.ColorProperty, m_backgroundFill.m_trfsUpperColor_m_color.ToColor());
            m_backgroundFill.SetCurrentValue(Fill.GradientColorProperty, m_backgroundFill.m_trfsUpperColor_m_colorGradient.ToColor());
            m_backgroundFill.SetCurrentValue(Fill.GradientDirectionProperty, m_backgroundFill.m_dGradientDirection);
            this.SetCurrentValue(BackgroundFillProperty, m_backgroundFill);
        }

        /// <summary>
        /// Default border: outer style, width 2, two border colors, with fields and dependency
        /// properties set to the same values as in the background default.
        /// </summary>
        private void DBorder_Init()
        {
            if (m_border != null)
            {
                m_border.Dispose();
            }

            m_border = new Border(this);
            ChartTools.CalcColor(ref m_border.m_TrfsColor1, DefaultColors.LightScrollBarBorderColor1.ToColorRD(), ref m_border.m_color1UI);
            ChartTools.CalcColor(ref m_border.m_TrfsColor2, DefaultColors.LightScrollBarBorderColor2.ToColorRD(), ref m_border.m_color2UI);
            m_border.m_dWidth = 2;
            m_border.m_style = BorderType.Outer;
            m_border.SetCurrentValue(Arction.Wpf.ChartingMVVM.Border.Color1Property, m_border.m_TrfsColor1.ToColor());
            m_border.SetCurrentValue(Arction.Wpf.ChartingMVVM.Border.Color2Property, m_border.m_TrfsColor2.ToColor());
            m_border.SetCurrentValue(Arction.Wpf.ChartingMVVM.Border.WidthProperty, m_border.m_dWidth);
            m_border.SetCurrentValue(Arction.Wpf.ChartingMVVM.Border.StyleProperty, m_border.m_style);
            this.SetCurrentValue(BorderProperty, m_border);
        }

        /// <summary>
        /// Builds the style of the keyboard focus rectangle: a one-pixel black dotted line with
        /// anti-aliasing off, both the chart-level and the render-level setting.
        /// </summary>
        private void DLineStyle_Init()
        {
            if (m_lineStyle != null)
            {
                m_lineStyle.Dispose();
            }

            m_lineStyle = new LineStyle(this);
            m_lineStyle.m_dWidth = 1;
            m_lineStyle.m_iPatternScale = 1;
            ChartTools.CalcColor(ref m_lineStyle.m_TrfsColor, ColorRD.Black, ref m_lineStyle.m_colorUI);
            m_lineStyle.m_enumAntiAliasing = LineAntialias.None;

            m_lineStyle.m_renderAntialias = RenderLineAntialias.None;
            m_lineStyle.m_enumPattern = LinePattern.Dot;


            m_lineStyle.SetCurrentValue(LineStyle.WidthProperty, m_lineStyle.m_dWidth);
            m_lineStyle.SetCurrentValue(LineStyle.PatternScaleProperty, m_lineStyle.m_iPatternScale);
            m_lineStyle.SetCurrentValue(LineStyle.ColorProperty, m_lineStyle.m_TrfsColor.ToColor());
            m_lineStyle.SetCurrentValue(LineStyle.AntiAliasingProperty, m_lineStyle.m_enumAntiAliasing);
            m_lineStyle.SetCurrentValue(LineStyle.PatternProperty, m_lineStyle.m_enumPattern);
            // The line style is stored under KeyControlFocusProperty, so m_lineStyle is the field
            // behind the KeyControlFocus property.
            this.SetCurrentValue(KeyControlFocusProperty, m_lineStyle);
        }

        private void DOffset_Init()
        {
            // Any previous offset is disposed before a new (0, 0) one replaces it.
            if (m_offset != null)
                m_offset.Dispose();
            m_offset = new PointIntXY(this, 0, 0);
            this.SetCurrentValue(OffsetProperty, m_offset);
        }

        /// <summary>
        /// Replaces the repeat timer. Unsubscribing the old timer's Tick first stops it from
        /// calling into this bar.
        /// </summary>
        private void DTimer_Init()
        {
            if (m_timer != null)
            {
                m_timer.Tick -= this.m_Timer_Tick;
            }

            m_timer = new DispatcherTimer();
            // 300 ms is the delay before the first repeat. StartTimer restores it on every start,
            // and each tick switches to RepeatIntervalMs.
            m_timer.Interval = new TimeSpan(0, 0, 0, 0, 300);
            m_timer.Tick += this.m_Timer_Tick;
        }

        /// <summary>
        /// Adopts button options assigned through the ButtonOptions property. A different previous
        /// instance is disposed, the new one is registered with this bar, and null falls back to
        /// fresh defaults.
        /// </summary>
        private void DButtonOptions_Set(ScrollButtonOptions source)
        {
            if ((m_buttonOptions != null) && (m_buttonOptions != source))
            {
                m_buttonOptions.Dispose();
            }

            m_buttonOptions = source;

            if (m_buttonOptions != null)
            {
                m_buttonOptions.SetUsingObject(this);
            }
            else
                DButtonOptions_Init();
        }

        /// <summary>
        /// Same replacement rules as DButtonOptions_Set, applied to the thumb options.
        /// </summary>
        private void DScrollThumbOptions_Set(ScrollThumbOptions source)
        {
            if ((m_scrollThumbOptions != null) && (m_scrollThumbOptions != source))
            {
                m_scrollThumbOptions.Dispose();
            }

            m_scrollThumbOptions = source;

            if (m_scrollThumbOptions != null)
            {
                m_scrollThumbOptions.SetUsingObject(this);
            }
            else
                DScrollThumbOptions_Init();
        }

        /// <summary>
        /// Default button look: colors for the button shape and for the arrow symbol, with the
        /// symbol border width at 0. Each field value is copied into the matching dependency
        /// property of the shape or the symbol.
        /// </summary>
        private void DButtonOptions_Init()
        {
            if (m_buttonOptions != null)
                m_buttonOptions.Dispose();
            m_buttonOptions = new ScrollButtonOptions(this);
            ChartTools.CalcColor(ref m_buttonOptions.m_buttonShape.m_TrfsColorBorder, DefaultColors.LightButtonOptionsButtonBorderColor1.ToColorRD(), ref m_buttonOptions.m_buttonShape.m_colorBorderUI);
            ChartTools.CalcColor(ref m_buttonOptions.m_buttonShape.m_TrfsColor1, DefaultColors.LightPointShapeColor1.ToColorRD(), ref m_buttonOptions.m_buttonShape.m_color1UI);
            ChartTools.CalcColor(ref m_buttonOptions.m_buttonShape.m_TrfsColor2, DefaultColors.LightPointShapeColor2.ToColorRD(), ref m_buttonOptions.m_buttonShape.m_color2UI);
            
            ChartTools.CalcColor(ref m_buttonOptions.m_symbol.m_TrfsColor1, DefaultColors.LightButtonOptionsArrowColor1.ToColorRD(), ref m_buttonOptions.m_symbol.m_color1UI);
            ChartTools.CalcColor(ref m_buttonOptions.m_symbol.m_TrfsColor2, DefaultColors.LightButtonOptionsArrowColor2.ToColorRD(), ref m_buttonOptions.m_symbol.m_color2UI);
            ChartTools.CalcColor(ref m_buttonOptions.m_symbol.m_TrfsColorBorder, DefaultColors.LightButtonOptionsArrowBorderColor.ToColorRD(), ref m_buttonOptions.m_symbol.m_colorBorderUI);
            m_buttonOptions.m_symbol.m_dBorderWidth = 0;
            m_buttonOptions.m_buttonShape.SetCurrentValue(PointShapeStyleBase<Shape>.BorderColorProperty, m_buttonOptions.m_buttonShape.m_TrfsColorBorder.ToColor());
            m_buttonOptions.m_buttonShape.SetCurrentValue(PointShapeStyleBase<Shape>.Color1Property, m_buttonOptions.m_buttonShape.m_TrfsColor1.ToColor());
            m_buttonOptions.m_buttonShape.SetCurrentValue(PointShapeStyleBase<Shape>.Color2Property, m_buttonOptions.m_buttonShape.m_TrfsColor2.ToColor());

            m_buttonOptions.m_symbol.SetCurrentValue(PointShapeStyleBase<Shape>.Color1Property, m_buttonOptions.m_symbol.m_TrfsColor1.ToColor());
            m_buttonOptions.m_symbol.SetCurrentValue(PointShapeStyleBase<Shape>.Color2Property, m_buttonOptions.m_symbol.m_TrfsColor2.ToColor());
            m_buttonOptions.m_symbol.SetCurrentValue(PointShapeStyleBase<Shape>.BorderColorProperty, m_buttonOptions.m_symbol.m_TrfsColorBorder.ToColor());
            m_buttonOptions.m_symbol.SetCurrentValue(PointShapeStyleBase<Shape>.BorderWidthProperty, m_buttonOptions.m_symbol.m_dBorderWidth);

            this.SetCurrentValue(ButtonOptionsProperty, m_buttonOptions);

        }

        /// <summary>
        /// Default thumb look: rectangle style plus border and two fill colors for the thumb shape,
        /// mirrored into their dependency properties before the options object is published through
        /// ScrollThumbOptionsProperty.
        /// </summary>
        private void DScrollThumbOptions_Init()
        {
            if (m_scrollThumbOptions != null)
                m_scrollThumbOptions.Dispose();
            m_scrollThumbOptions = new ScrollThumbOptions(this);
            m_scrollThumbOptions.m_style = ScrollButtonStyle.Rectangle;
            ChartTools.CalcColor(ref m_scrollThumbOptions.m_buttonShape.m_TrfsColorBorder, DefaultColors.LightScrollThumbOptionsButtonBorderColor1.ToColorRD(), ref m_scrollThumbOptions.m_buttonShape.m_colorBorderUI);
            ChartTools.CalcColor(ref m_scrollThumbOptions.m_buttonShape.m_TrfsColor1, DefaultColors.LightScrollThumbOptionsPointShapeColor1.ToColorRD(), ref m_scrollThumbOptions.m_buttonShape.m_color1UI);
            ChartTools.CalcColor(ref m_scrollThumbOptions.m_buttonShape.m_TrfsColor2, DefaultColors.LightScrollThumbOptionsPointShapeColor2.ToColorRD(), ref m_scrollThumbOptions.m_buttonShape.m_color2UI);
            m_scrollThumbOptions.SetCurrentValue(ScrollThumbOptions.StyleProperty, m_scrollThumbOptions.m_style);
            m_scrollThumbOptions.m_buttonShape.SetCurrentValue(PointShapeStyleBase<Shape>.BorderColorProperty, m_scrollThumbOptions.m_buttonShape.m_TrfsColorBorder.ToColor());
            m_scrollThumbOptions.m_buttonShape.SetCurrentValue(PointShapeStyleBase<Shape>.Color1Property, m_scrollThumbOptions.m_buttonShape.m_TrfsColor1.ToColor());
            m_scrollThumbOptions.m_buttonShape.SetCurrentValue(PointShapeStyleBase<Shape>.Color2Property, m_scrollThumbOptions.m_buttonShape.m_TrfsColor2.ToColor());

            this.SetCurrentValue(ScrollThumbOptionsProperty, m_scrollThumbOptions);
        }

        /// <summary>
        /// Returns at once when the same fill is assigned again, so it is neither disposed nor
        /// registered twice. Otherwise the previous fill is disposed and the new one registered, or
        /// a default is rebuilt when null is assigned.
        /// </summary>
        private void DBackground_Set(Fill source)
        {
            if (m_backgroundFill == source)
                return;

            if (m_backgroundFill != null)
            {
                m_backgroundFill.Dispose();
            }

            m_backgroundFill = source;

            if (m_backgroundFill != null)
                m_backgroundFill.SetUsingObject(this);
            else
                DBackgroundSetDefault();
        }

        /// <summary>
        /// Replaces the focus rectangle line style. A different previous instance is disposed, and
        /// null rebuilds the dotted default through DLineStyle_Init.
        /// </summary>
        private void DKeyControlFocus_Set(LineStyle source)
        {
            if ((m_lineStyle != null) && (m_lineStyle != source))
            {
                m_lineStyle.Dispose();
            }

            m_lineStyle = source;

            if (m_lineStyle != null)
                m_lineStyle.SetUsingObject(this);
            else
                DLineStyle_Init();
        }

        /// <summary>
        /// Replaces the offset. Null restores a (0, 0) default.
        /// </summary>
        private void DOffset_Set(PointIntXY source)
        {
            if ((m_offset != null) && (m_offset != source))
            {
                m_offset.Dispose();
            }

            m_offset = source;

            if (m_offset != null)
                m_offset.SetUsingObject(this);
            else
                DOffset_Init();
        }

        /// <summary>
        /// Replaces the border. Null restores the default border.
        /// </summary>
        private void DBorder_Set(Border source)
        {
            if ((m_border != null) && (m_border != source))
            {
                m_border.Dispose();
            }

            m_border = source;

            if (m_border != null)
                m_border.SetUsingObject(this);
            else
                DBorder_Init();
        }
        #endregion

        #region methods

        #region IDisposable
        /// <summary>
        /// IDisposable implementation.
        /// </summary>
        /// <param name="disposing">Whether managed objects / also general objects are being disposed or just un-managed</param>
        protected override void Dispose(bool disposing)
        {
            // Managed cleanup runs only when disposing: owned sub-objects are disposed, the timer
            // is stopped and its handler removed, and cached draw data is released.
            if (disposing)
            {
                if (m_backgroundFill != null)
                {
                    m_backgroundFill.Dispose();
                }

                if (m_scrollThumbOptions != null)
                {
                    m_scrollThumbOptions.Dispose();
                }

                if (m_buttonOptions != null)
                {
                    m_buttonOptions.Dispose();
                }

                if (m_timer != null)
                {
                    // Stopping before unhooking means no tick already queued by the timer fires
                    // into a half-disposed bar.
                    m_timer.Stop();
                    m_timer.Tick -= this.m_Timer_Tick;
                }

                if (m_border != null)
                {
                    m_border.Dispose();
                }

                if (m_lineStyle != null)
                {
                    m_lineStyle.Dispose();
                }


                if (m_offset != null)
                {
                    m_offset.Dispose();
                }

                this.ResetRenderCache();
            }

            #region Dispose COM objects
            // Draw data references are dropped on both dispose paths. When disposing,
            // ResetRenderCache has already disposed them.
            m_drawDataButtonBefore = null;
            m_drawDataButtonAfter = null;
            m_drawDataBackground = null;
            m_drawDataBorder = null;
            m_drawDataScrollThumb = null;
            m_drawDataKeyFocus = null;

            #endregion
            #region free others

            // Sub-object fields are cleared whether or not disposing is true, so this bar no
            // longer references objects that may already be disposed.
            m_border = null;
            m_scrollThumbOptions = null;
            m_buttonOptions = null;
            m_lineStyle = null;
            m_offset = null;
            m_backgroundFill = null;
            m_timer = null;

            #endregion

            // Base cleanup runs last, after this class has released what it owns.
            base.Dispose(disposing);
        }

        /// <summary>
        /// Resets whole ScrollBar render cache
        /// </summary>
        internal void ResetRenderCache()
        {
            // Disposes and nulls each cached part. ProcessInput calls this after any input that
            // changed state or the hovered part, so the next render rebuilds the bar.
            DrawData.DisposeAndNull(ref m_drawDataButtonBefore);
            DrawData.DisposeAndNull(ref m_drawDataButtonAfter);
            DrawData.DisposeAndNull(ref m_drawDataBackground);
            DrawData.DisposeAndNull(ref m_drawDataBorder);
            DrawData.DisposeAndNull(ref m_drawDataScrollThumb);
            DrawData.DisposeAndNull(ref m_drawDataKeyFocus);

            // The background fill keeps its own render cache, which is cleared here too so a
            // restyled bar does not reuse stale fill data.
            if (m_backgroundFill != null)
                m_backgroundFill.ClearRenderCache();
        }
        #endregion

        #region inputProcessing
        /// <summary>
        /// Processes one input event and returns true while a scroll action is active, or when a
        /// primary press arrives over a part in the Release state. It relies on IsPositionOver
        /// having already set m_mouseOverArea for this pointer position.
        /// </summary>
        internal override bool ProcessInput(UserInteractiveDeviceEventArgs eventObject, UserInteractiveDeviceEventType eventType, InputCaller calledFrom, bool isMouseOver, bool isMouseOverPrevious, bool isVLState)
        {
            // A hidden or non-interactive bar reports nothing and keeps its state. A disabled bar
            // also stops any repeat and drops back to Idle, so a held button does not keep
            // scrolling.
            if (!m_bUserInteraction || !m_bVisible)
                return false;
            if (!m_bEnabled)
            {
                StopTimer();
                m_interactionState = InteractionState.Idle;
                return false;
            }

            // Orientation comes from the concrete type. Any subclass other than VerticalScrollBar
            // or HorizontalScrollBar throws here.
            bool isVertical;
            if (this is VerticalScrollBar)
                isVertical = true;
            else if (this is HorizontalScrollBar)
                isVertical = false;
            else
                throw new Exception("Something wrong");

            // Base processing runs before any of the state checks below, so they see whatever
            // interaction state and pointer coordinates it leaves.
            bool anythingDone = base.ProcessInput(eventObject, eventType, InputCaller.Internal, true, false, isVLState);


            #region input processing
            bool buttonPrimaryPressed = eventObject.IsButtonPressed(UserInteractiveDeviceButton.Primary);
            bool buttonSecondaryPressed = eventObject.IsButtonPressed(UserInteractiveDeviceButton.Secondary);
            // Tertiary and extra buttons count only when neither the primary nor the secondary
            // button is down, so a mixed press is treated as primary or secondary.
            bool buttonTertiaryOtherPressed = (!buttonPrimaryPressed && !buttonSecondaryPressed)
                && (eventObject.IsButtonPressed(UserInteractiveDeviceButton.Tertiary)
                || eventObject.IsButtonPressed(UserInteractiveDeviceButton.Other1)
                || eventObject.IsButtonPressed(UserInteractiveDeviceButton.Other2));
            // Saved so that hovering a different part at the end of this method still counts as a
            // change and triggers a redraw.
            ScrollBarArea midMouseOverAreaPrevious = m_mouseOverArea;
            if ((m_scrollAction == ScrollAction.Wheel) && (eventType != UserInteractiveDeviceEventType.WheelScrolled))
            {
                // a wheel operation is finished by any other event type
                m_scrollAction = ScrollAction.None;
            }

            // Press on the before button (up or left): one small step back, and the repeat timer
            // starts for as long as the press holds.
            if (m_mouseOverArea == ScrollBarArea.ButtonBefore)
            {
                #region ScrollBarBase.ScrollEventProcedure.1 - buttonBefore
                // Runs only when no action is active or this button's own action is repeating. A
                // press that began elsewhere does not switch to this button.
                if (m_scrollAction == ScrollAction.None || m_scrollAction == ScrollAction.ButtonBefore)
                {
                    #region move 1 step up
                    if (m_interactionState == InteractionState.Selecting)
                    {
                        m_scrollAction = ScrollAction.ButtonBefore;
                        // Clicking any part grants keyboard focus, except under a LegendBoxBase
                        // parent.
                        m_bKeyFocus = (!(m_parent is Arction.Wpf.ChartingMVVM.Views.LegendBoxBase)) && m_bKeyControlEnabled;

                        // Clamps the step into [Minimum, Maximum]. The last check sends a result
                        // above the current value back to Minimum. Example: Value 5, SmallChange 1
                        // gives 4; Value 0 gives -1, clamped to 0.
                        double newValue = m_dValue - m_dSmallChange;
                        if (newValue < m_dMinimum)
                            newValue = m_dMinimum;
                        if (newValue > m_dMaximum)
                            newValue = m_dMaximum;
                        if (newValue > m_dValue)
                            newValue = m_dMinimum;

                        // Scroll handlers are called only while the chart reports alive.
                        if (m_chart.IsAlive(false))
                        {
                            ScrollEventArgs se = new ScrollEventArgs();
                            se.NewValue = newValue;
                            se.OldValue = m_dValue;
                            se.Type = ScrollBarScrollType.SmallDecrement;
                            this.ScrollEventProcedure(se);
                            
                            // If a Scroll handler changed Value, that value wins over the computed
                            // step. Under a LegendBoxBase parent the computed step is kept.
                            if ((!(m_parent is Arction.Wpf.ChartingMVVM.Views.LegendBoxBase)) && (m_dValue != se.OldValue))
                                newValue = m_dValue;
                        }

                        // Commits through SetValueInternal, which clamps again and updates the
                        // Value property.
                        this.SetValueInternal(newValue);


                        #region timer start
                        // Remembers where the press happened so timer ticks replay it at the same
                        // spot.
                        m_timerMousePoint.X = (float)m_iMouseX;
                        m_timerMousePoint.Y = (float)m_iMouseY;
                        StartTimer();
                        #endregion
                    }
                    else if (m_interactionState == InteractionState.Release)
                    {
                        // Releasing over the button ends the repeat.
                        this.StopTimer();
                    }
                    #endregion
                }
                #endregion
            }
            else if (m_mouseOverArea == ScrollBarArea.ButtonAfter)
            {
                #region button after

                // Press on the after button (down or right): one small step forward, with the same
                // repeat, focus and handler rules as the before button.
                if (m_scrollAction == ScrollAction.None || m_scrollAction == ScrollAction.ButtonAfter)
                {
                    #region move 1 step down

                    if (m_interactionState == InteractionState.Selecting)
                    {
                        m_scrollAction = ScrollAction.ButtonAfter;
                        m_bKeyFocus = (!(m_parent is Arction.Wpf.ChartingMVVM.Views.LegendBoxBase)) && m_bKeyControlEnabled;

                        // Forward steps stop at Maximum - LargeChange + 1. Example: Maximum 100,
                        // LargeChange 10 gives a cap of 91, so Value 90 steps to 91 and stays
                        // there. A result below the current value also lands on that cap.
                        double newValue = m_dValue + m_dSmallChange;
                        if (newValue < m_dMinimum)
                            newValue = m_dMinimum;
                        if (newValue > m_dMaximum - m_dLargeChange + 1)
                            newValue = m_dMaximum - m_dLargeChange + 1;
                        if (newValue < m_dValue)
                            newValue = m_dMaximum - m_dLargeChange + 1;

                        if (m_chart.IsAlive(false))
                        {
                            ScrollEventArgs se = new ScrollEventArgs();
                            se.NewValue = newValue;
                            se.OldValue = m_dValue;
                            se.Type = ScrollBarScrollType.SmallIncrement;
                            this.ScrollEventProcedure(se);
                            
                            if ((!(m_parent is Arction.Wpf.ChartingMVVM.Views.LegendBoxBase)) && (m_dValue != se.OldValue))
                                newValue = m_dValue;
                        }

                        this.SetValueInternal(newValue);


                        #region timer start
                        m_timerMousePoint.X = (float)m_iMouseX;
                        m_timerMousePoint.Y = (float)m_iMouseY;
                        StartTimer();
                        #endregion
                    }
                    else if (m_interactionState == InteractionState.Release)
                    {
                        this.StopTimer();
                    }
                    #endregion
                }
                #endregion
            }
            else if (m_mouseOverArea == ScrollBarArea.ScrollThumb && (m_scrollAction == ScrollAction.None))
            {
                #region ScrollThumb.1 - scrollThumb
                // A press on the thumb starts a drag: the state becomes Drag and the start point
                // and start value are recorded. The ThumbDrag action itself is set by the
                // primary-press check near the end of this method.
                if (m_interactionState == InteractionState.Selecting)
                {
                    // start moving box by drag..
                    m_bKeyFocus = (!(m_parent is Arction.Wpf.ChartingMVVM.Views.LegendBoxBase)) && m_bKeyControlEnabled;
                    m_interactionState = InteractionState.Drag;
                    m_dragStartPoint.X = (float)m_iMouseX;
                    m_dragStartPoint.Y = (float)m_iMouseY;
                    m_dTimerDraggingStartPosition = m_dValue;
                    anythingDone = true;
                }
                else if (m_interactionState == InteractionState.Release)
                {// stop..
                    // Releasing over the thumb stops any repeat still pending.
                    this.StopTimer();
                }
                #endregion
            }
            else if (m_mouseOverArea == ScrollBarArea.None && (eventType != UserInteractiveDeviceEventType.Moved) && (eventType != UserInteractiveDeviceEventType.WheelScrolled) && (eventType != UserInteractiveDeviceEventType.ObserveOver) && m_interactionState == InteractionState.Drag)
            {
                m_interactionStatePrevious = m_interactionState;
                m_interactionState = InteractionState.Idle;
                m_scrollAction = ScrollAction.None;

                StopTimer();
            }

            #region ScrollBarBase.ScrollEventProcedure.3 - scrollThumb
            // Thumb drag: every move turns the pointer travel since the drag began into a value
            // offset from the start value.
            if (m_scrollAction == ScrollAction.ThumbDrag)
            {
                if (eventType == UserInteractiveDeviceEventType.Moved)
                {
                    #region dragging the scroll box with mouse
                    // Signed travel along the bar's axis in pixels, negative toward the before
                    // button.
                    int absDistance = 0;
                    int trackLength = 0;
                    if (isVertical)
                    {
                        absDistance = m_iMouseY - (int)m_dragStartPoint.Y;
                        // Track length is the bar length minus both buttons. Example: a 232-pixel
                        // bar with 16-pixel buttons gives a 200-pixel track.
                        trackLength = (int)(m_rectBar.Height - m_buttonOptions.m_buttonShape.m_dHeight * 2);
                    }
                    else
                    {
                        absDistance = m_iMouseX - (int)m_dragStartPoint.X;
                        trackLength = (int)(m_rectBar.Width - m_buttonOptions.m_buttonShape.m_dWidth * 2);
                    }

                    // Thumb length in pixels, at least 1. Example: track 200, LargeChange 10,
                    // range 100 gives 20.
                    int thumbLength = (int)((ulong)trackLength * m_dLargeChange / (m_dMaximum - m_dMinimum));
                    if (thumbLength < 1)
                        thumbLength = 1;
 
                    double newValue = 0;
                    if (absDistance < 0)
                    {
                        // When the thumb fills the whole track there is nowhere to drag, so the
                        // value stays at Minimum.
                        if (trackLength - thumbLength == 0)
                            newValue = m_dMinimum;
                        else
                            newValue = m_dTimerDraggingStartPosition - -absDistance * (m_dMaximum - m_dMinimum) / trackLength - -m_iDragCorrection;

                        // A backward drag that yields more than Maximum falls back to Minimum.
                        if (newValue > m_dMaximum)
                            newValue = m_dMinimum;
                    }
                    else
                    {
                        if (trackLength - thumbLength == 0)
                            newValue = m_dMinimum;
                        else
                            newValue = m_dTimerDraggingStartPosition + absDistance * (m_dMaximum - m_dMinimum) / trackLength + m_iDragCorrection;

                        // A forward drag that yields less than the start value is sent to Maximum,
                        // which the cap below then reduces.
                        if (newValue < m_dTimerDraggingStartPosition)
                            newValue = m_dMaximum;
                    }
                    if (newValue < m_dMinimum)
                        newValue = m_dMinimum;
                    // Same forward cap as the buttons: Maximum - LargeChange + 1, for example 91
                    // with the defaults.
                    if (newValue > m_dMaximum - m_dLargeChange + 1)
                        newValue = m_dMaximum - m_dLargeChange + 1;

                    if (m_chart.IsAlive(false))
                    {
                        ScrollEventArgs se = new ScrollEventArgs();
                        se.NewValue = newValue;
                        se.OldValue = m_dValue;
                        se.Type = ScrollBarScrollType.ScrollDrag;
                        this.ScrollEventProcedure(se);
                        
                        // If a handler moved Value, the difference is added to m_iDragCorrection
                        // so later moves keep following the handler's value. Example: the computed
                        // value is 40 and the handler sets 45, so later moves add 5.
                        if ((!(m_parent is Arction.Wpf.ChartingMVVM.Views.LegendBoxBase)) && (m_dValue != se.OldValue))
                        {
                            this.m_iDragCorrection += (int)(m_dValue - newValue);
                            newValue = m_dValue;
                        }
                    }

                    this.SetValueInternal(newValue);

                    anythingDone = true;
                    #endregion
                }
                else if (eventType == UserInteractiveDeviceEventType.ButtonUp)
                {// stop dragging..
                    // Button up ends the drag: the action clears and the state becomes Release.
                    m_scrollAction = ScrollAction.None;
                    m_interactionState = InteractionState.Release;
                }
            }
            else
            {
                #endregion

                // Any event outside a thumb drag clears the handler correction, so a new drag
                // starts without offset.
                this.m_iDragCorrection = 0;
                #region ScrollBarBase.ScrollEventProcedure.2 - scrollRegion
                // Press on the track, not on a part and not during a button repeat: pages one
                // LargeChange toward the pointer and starts the repeat timer.
                if (m_mouseOverArea == ScrollBarArea.ScrollRegion && m_scrollAction != ScrollAction.ButtonBefore && m_scrollAction != ScrollAction.ButtonAfter)
                {
                    if (m_interactionState == InteractionState.Selecting)
                    {
                        m_bKeyFocus = (!(m_parent is Arction.Wpf.ChartingMVVM.Views.LegendBoxBase)) && m_bKeyControlEnabled;
                        m_scrollAction = ScrollAction.RegionPage;
                        #region move 1 page according to mouse position

                        int trackLength;
                        if (isVertical)
                            trackLength = (int)(m_rectBar.Height - m_buttonOptions.m_buttonShape.m_dHeight * 2);
                        else
                            trackLength = (int)(m_rectBar.Width - m_buttonOptions.m_buttonShape.m_dWidth * 2);
                        int thumbLength = (int)((ulong)trackLength * m_dLargeChange / (m_dMaximum - m_dMinimum));
                        if (thumbLength < 1)
                            thumbLength = 1;
                        // For the side test only, the thumb is treated as at least
                        // ScrollThumbMinLength pixels long.
                        int thumbMinimumLength = thumbLength;
                        if (thumbMinimumLength < ScrollThumbMinLength)
                            thumbMinimumLength = ScrollThumbMinLength;

                        // Thumb offset inside the track, capped so the thumb fits. Example: Value
                        // 30, range 0..100, track 200 gives 60 px. On a vertical bar at Y 0 with
                        // 16 px buttons, thumbStart is 76.
                        int thumbPosition = (int)((m_dValue - m_dMinimum) * (ulong)trackLength / (m_dMaximum - m_dMinimum));
                        if (thumbPosition > trackLength - thumbMinimumLength)
                            thumbPosition = trackLength - thumbMinimumLength;

                        int thumbStart, mousePosition;

                        if (isVertical)
                        {
                            thumbStart = (int)(m_rectBar.Y + m_buttonOptions.m_buttonShape.m_dHeight + thumbPosition);
                            mousePosition = m_iMouseY;
                        }
                        else
                        {
                            thumbStart = (int)(m_rectBar.X + m_buttonOptions.m_buttonShape.m_dWidth + thumbPosition);
                            mousePosition = m_iMouseX;
                        }

                        double newValue;
                        // Pointer before the thumb's middle pages back. Example: thumbStart 76 and
                        // a 20 px thumb put the split at 86, so a press at 80 pages back.
                        if (mousePosition < thumbStart + thumbMinimumLength / 2)
                        {
                            // Page back by LargeChange, clamped to [Minimum, Maximum]. A result
                            // above the current value falls back to Minimum.
                            newValue = m_dValue - m_dLargeChange;
                            if (newValue < m_dMinimum)
                                newValue = m_dMinimum;
                            if (newValue > m_dMaximum)
                                newValue = m_dMaximum;
                            if (newValue > m_dValue)
                                newValue = m_dMinimum;

                            if (m_chart.IsAlive(false))
                            {
                                // let move actively
                                ScrollEventArgs se = new ScrollEventArgs();
                                se.NewValue = newValue;
                                se.OldValue = m_dValue;
                                se.Type = ScrollBarScrollType.LargeDecrement;
                                this.ScrollEventProcedure(se);
                                
                                if ((!(m_parent is Arction.Wpf.ChartingMVVM.Views.LegendBoxBase)) && (m_dValue != se.OldValue))
                                    newValue = m_dValue;
                            }
                        }
                        else
                        {
                            // Page forward by LargeChange, clamped and then capped at Maximum -
                            // LargeChange + 1. Example: Value 85 with the defaults gives 95,
                            // capped to 91.
                            newValue = m_dValue + m_dLargeChange;
                            if (newValue < m_dMinimum)
                                newValue = m_dMinimum;
                            if (newValue > m_dMaximum)
                                newValue = m_dMaximum;
                            if (newValue < m_dValue)
                                newValue = m_dMaximum;
                            if (newValue > m_dMaximum - m_dLargeChange + 1)
                                newValue = m_dMaximum - m_dLargeChange + 1;

                            if (m_chart.IsAlive(false))
                            {
                                // let move actively
                                ScrollEventArgs se = new ScrollEventArgs();
                                se.NewValue = newValue;
                                se.OldValue = m_dValue;
                                se.Type = ScrollBarScrollType.LargeIncrement;
                                this.ScrollEventProcedure(se);
                                
                                if ((!(m_parent is Arction.Wpf.ChartingMVVM.Views.LegendBoxBase)) && (m_dValue != se.OldValue))
                                    newValue = m_dValue;
                            }
                        }


                        // The value is committed and the bar marked for redraw before the repeat
                        // timer starts, so holding the press keeps paging toward the pointer.
                        this.SetValueInternal(newValue);
                        anythingDone = true;

                        #region timer start
                        m_timerMousePoint.X = (float)m_iMouseX;
                        m_timerMousePoint.Y = (float)m_iMouseY;
                        StartTimer();
                        #endregion

                        #endregion
                    }
                    else if (eventType == UserInteractiveDeviceEventType.WheelScrolled)
                    {
                        // The wheel over the track steps by WheelChange through DoMouseWheel.
                        DoMouseWheel(eventObject);
                        anythingDone = true;
                    }
                    else if (m_interactionState == InteractionState.Release)
                    {// stop..
                        // Release over the track stops page repeat.
                        this.StopTimer();
                    }
                }
                else if (eventType == UserInteractiveDeviceEventType.WheelScrolled)
                {
                    // The wheel over a button or the thumb, or during a button repeat, is also
                    // handled as a wheel step.
                    DoMouseWheel(eventObject);
                    anythingDone = true;
                }
                else if (eventType == UserInteractiveDeviceEventType.ButtonDown && buttonPrimaryPressed && (m_mouseOverArea != ScrollBarArea.ButtonBefore && m_mouseOverArea != ScrollBarArea.ButtonAfter && m_mouseOverArea != ScrollBarArea.ScrollThumb))
                {
                    // A primary press off the buttons and the thumb, outside the other branches,
                    // removes keyboard focus.
                    m_bKeyFocus = false;
                    anythingDone = true;
                }
                #endregion
            }

            // Primary button down over any part. In the Release state the action is cleared and
            // the press is reported to the caller. In the Drag state with no action yet, the thumb
            // drag becomes active.
            bool isUserPress = false;
            if ((m_mouseOverArea != ScrollBarArea.None) && buttonPrimaryPressed)
            {
                if (m_interactionState == InteractionState.Release)
                {
                    m_scrollAction = ScrollAction.None;
                    isUserPress = true;
                    this.StopTimer();
                }
                else if (m_interactionState == InteractionState.Drag && (m_scrollAction == ScrollAction.None))
                    m_scrollAction = ScrollAction.ThumbDrag;
            }
            else
            {
                #region ScrollBarBase.ScrollEventProcedure.4 - mouse over other scrollbar part
                // Secondary or tertiary buttons over a part only record an interaction state for
                // the event type: observe, clicked, double click, or button up mapped to the
                // Pressed states. They do not scroll.
                if ((m_mouseOverArea != ScrollBarArea.None) && (buttonTertiaryOtherPressed || buttonSecondaryPressed))
                {
                    if (eventType == UserInteractiveDeviceEventType.ObserveOver)
                    {
                        m_interactionState = buttonTertiaryOtherPressed ? InteractionState.TertiaryObserve : InteractionState.SecondaryObserve;
                        anythingDone = true;
                    }
                    else if (eventType == UserInteractiveDeviceEventType.ButtonClicked)
                    {
                        m_interactionState = buttonTertiaryOtherPressed ? InteractionState.TertiaryReleased : InteractionState.SecondaryReleased;
                        anythingDone = true;
                    }
                    else if (eventType == UserInteractiveDeviceEventType.ButtonDoubleClicked)
                    {
                        m_interactionState = buttonTertiaryOtherPressed ? InteractionState.TertiaryDClick : InteractionState.SecondaryDClick;
                        anythingDone = true;
                    }
                    else if (eventType == UserInteractiveDeviceEventType.ButtonUp)
                    {
                        m_interactionState = buttonTertiaryOtherPressed ? InteractionState.TertiaryPressed : InteractionState.SecondaryPressed;
                        anythingDone = true;
                    }
                }
                #endregion
                else
                {
                    // Otherwise a change of interaction state since the previous event counts as
                    // something done. A Release stops any repeat and clears the action.
                    if (m_interactionState != m_interactionStatePrevious)
                        anythingDone = true;

                    if (m_interactionState == InteractionState.Release)
                    {// stop..
                        this.StopTimer();
                        m_scrollAction = ScrollAction.None;
                    }
                }
            }
            #endregion

            // A change of hovered part alone also triggers a redraw, through the saved value from
            // the start of the method.
            anythingDone |= (midMouseOverAreaPrevious != m_mouseOverArea);
            if (anythingDone)
            {
                ResetRenderCache();
            }

            // The caller gets true while scrolling is in progress or after a primary press in the
            // Release state over a part.
            bool isMouseOverPredecessor = m_scrollAction != ScrollAction.None || isUserPress;

            return isMouseOverPredecessor;
        }

        /// <summary>
        /// Raises Scroll only when new value, old value or type differ from the last raised event.
        /// Example: holding the before button at Minimum 0 repeats New 0, Old 0, SmallDecrement,
        /// and only the first raises Scroll.
        /// </summary>
        private void ScrollEventProcedure(ScrollEventArgs e)
        {
            // avoid extra events raised during scrollbar operations
            if ((m_scrollEventArgsPrev == null) || (m_scrollEventArgsPrev.NewValue != e.NewValue) || (m_scrollEventArgsPrev.OldValue != e.OldValue) || (m_scrollEventArgsPrev.Type != e.Type))
            {
                if (m_scrollEventArgsPrev == null)
                    m_scrollEventArgsPrev = new ScrollEventArgs();
                m_scrollEventArgsPrev.NewValue = e.NewValue;
                m_scrollEventArgsPrev.OldValue = e.OldValue;
                m_scrollEventArgsPrev.Type = e.Type;

                // Handlers receive this bar and the same args object, so a handler that sets Value
                // is seen by the caller comparing m_dValue with se.OldValue.
                m_chart.InvokeEventHandler(Scroll, new object[] { this, e });
            }
        }
        #region Mouse wheel
        /// <summary>
        /// One wheel step over the bar. It does nothing without a chart, off the bar, or in the
        /// Idle state.
        /// </summary>
        private void DoMouseWheel(UserInteractiveDeviceEventArgs eventObject)
        {
            if (m_chart == null)
                return;

            PointInt mouseLocation = new PointInt((int)eventObject.Position.X, (int)eventObject.Position.Y);
            // Hit-testing again also refreshes m_mouseOverArea for this event's position.
            bool isMouseOver = IsPositionOver(mouseLocation.X, mouseLocation.Y);
            if ((!isMouseOver) || (m_interactionState == InteractionState.Idle))
                return;

            // Marks the bar as busy with a wheel action. The next non-wheel event clears the
            // action at the start of ProcessInput.
            m_interactionState = InteractionState.Drag;
            m_scrollAction = ScrollAction.Wheel;
            double dNewValue;
            // Negative delta steps back by WheelChange. Example: Value 10, WheelChange 1 gives 9.
            // A backward result above Maximum falls back to Minimum.
            if (eventObject.Delta < 0)
            {
                dNewValue = m_dValue - m_dMouseWheelChange;
                if (dNewValue > m_dMaximum)
                    dNewValue = m_dMinimum;
            }
            else
                dNewValue = m_dValue + m_dMouseWheelChange;

            // Wheel steps clamp only to [Minimum, Maximum], without the Maximum - LargeChange + 1
            // cap used by buttons, paging and dragging.
            if (dNewValue < m_dMinimum)
                dNewValue = m_dMinimum;
            if (dNewValue > m_dMaximum)
                dNewValue = m_dMaximum;

            ScrollEventArgs se = new ScrollEventArgs();
            se.NewValue = dNewValue;
            se.OldValue = m_dValue;
            // Scroll is raised here without the chart-alive check used by the other paths.
            if (eventObject.Delta < 0)
            {
                se.Type = ScrollBarScrollType.WheelDecrement;
                this.ScrollEventProcedure(se);
            }
            else
            {
                se.Type = ScrollBarScrollType.WheelIncrement;
                this.ScrollEventProcedure(se);
            }

            // A value set by a Scroll handler is adopted for every parent, with no LegendBoxBase
            // exception.
            if (m_dValue != se.OldValue)
                dNewValue = m_dValue;

            this.SetValueInternal(dNewValue);
        }
        #endregion
        #region IsMouseOver
        /// <summary>
        /// Tests is point specified by coordinates inside object 
        /// </summary>
        /// <param name="x"> horizontal mouse position</param>
        /// <param name="y"> vertical mouse position</param>
        /// <param name="useDIP"> if true, points x and y are assumed to be in Device Independent Pixel</param>
        /// <returns></returns>
        public override bool IsPositionOver(int x, int y, bool useDIP = false)
        {
            // The area is reset first, so a miss leaves None and ProcessInput sees no part under
            // the pointer.
            m_mouseOverArea = ScrollBarArea.None;
            if (m_chart == null || m_chart.m_rd == null)
                return false;

            // DIP coordinates are converted to pixels before testing, because the draw data and
            // m_rectBar are in pixels.
            if (useDIP)
                UserInteractiveObject.ConvertDipToPixels(ref x, ref y);

            // Tests the buttons, then the thumb, then the whole bar. The thumb lies inside the bar
            // rectangle, so it must be tested before the rectangle to be told apart from the
            // track.
            if (m_chart.m_rd.IsMouseOverDrawData(this.m_drawDataButtonBefore, (float)x, (float)y))
            {
                m_mouseOverArea = ScrollBarArea.ButtonBefore;
                return true;
            }

            if (m_chart.m_rd.IsMouseOverDrawData(this.m_drawDataButtonAfter, (float)x, (float)y))
            {
                m_mouseOverArea = ScrollBarArea.ButtonAfter;
                return true;
            }
            if (m_chart.m_rd.IsMouseOverDrawData(this.m_drawDataScrollThumb, (float)x, (float)y))
            {
                m_mouseOverArea = ScrollBarArea.ScrollThumb;
                return true;
            }


            // Edges count as inside: X through Right and Y through Bottom inclusive.
            if (m_rectBar.X <= x && x <= m_rectBar.Right && m_rectBar.Y <= y && y <= m_rectBar.Bottom)
            {
                m_mouseOverArea = ScrollBarArea.ScrollRegion;
                return true;
            }

            return false;
        }
        #endregion
        #region Update
        #region moving Timer
        /// <summary>
        /// Resets to the 300 ms initial delay on every start, so a new press waits before repeating
        /// even if an earlier tick shortened the interval.
        /// </summary>
        private void StartTimer()
        {
            m_timer.Interval = new TimeSpan(0, 0, 0, 0, 300);
            m_timer.Start();
        }

        /// <summary>
        /// Stops repeating. The interval is left as is, because StartTimer resets it.
        /// </summary>
        private void StopTimer()
        {
            m_timer.Stop();
        }

        /// <summary>
        /// Replays a primary press at the stored pointer point through ProcessInput, so the active
        /// button or page step repeats.
        /// </summary>
        private void m_Timer_Tick(object sender, EventArgs e)
        {
            UserInteractiveDeviceEventArgs uie = new UserInteractiveDeviceEventArgs(UserInteractiveDeviceButton.Primary,
                UserInteractiveDeviceButtonState.Pressed, new CoordXY(m_timerMousePoint.X, m_timerMousePoint.Y), 0, UserInteractiveDeviceEventType.ButtonDown);
            this.ProcessInput(uie, UserInteractiveDeviceEventType.ButtonDown, InputCaller.Internal, true, false, false);
            // Notifies a change only while an action is still active, so the chart redraws after
            // each repeated step.
            if (m_scrollAction != ScrollAction.None)
                this.OnObjectChanged(this, this, 512, "");
            // After the first tick, later ticks use RepeatIntervalMs. With the default, repeats
            // come at 300 ms and then every 100 ms.
            m_timer.Interval = new TimeSpan(0, 0, 0, 0, m_iRepeatIntervalMs);
        }
        #endregion
        #region ButtonClicked
        /// <summary>
        /// Keyboard scrolling works only with key control enabled, the bar visible and enabled, and
        /// key focus granted by an earlier press on the bar.
        /// </summary>
        internal void ProcessKeyDown(KeyCode key, KeyModifiers modifiers, KeyState keyState)
        {
            if ((!m_bKeyControlEnabled) || (!m_bVisible) || (!m_bEnabled) || (!m_bKeyFocus))
                return;

            bool isUpdateNeeded = false;
            // Only key-down events move the value. Key-up is ignored.
            if (keyState == KeyState.Down)
            {
                // PageUp pages back by LargeChange with the same clamping as a track press before
                // the thumb. Example: Value 25 gives 15; Value 5 gives -5, clamped to Minimum.
                if (key == KeyCode.PageUp)
                { // large steps to the opposite direction (up or left)
                    double newValue = m_dValue - m_dLargeChange;
                    if (newValue < m_dMinimum)
                        newValue = m_dMinimum;
                    if (newValue > m_dMaximum)
                        newValue = m_dMaximum;
                    if (newValue > m_dValue)
                        newValue = m_dMinimum;

                    if (m_chart.IsAlive(false))
                    {
                        ScrollEventArgs se = new ScrollEventArgs();
                        se.NewValue = newValue;
                        se.OldValue = m_dValue;
                        se.Type = ScrollBarScrollType.LargeDecrement;
                        this.ScrollEventProcedure(se);
                        
                        // A value set by a Scroll handler is adopted here for every parent.
                        if (m_dValue != se.OldValue)
                            newValue = m_dValue;
                    }

                    this.SetValueInternal(newValue);
                    isUpdateNeeded = true;
                }
                else if (key == KeyCode.PageDown)
                { // large steps to the opposite direction  (down or right)
                    // PageDown pages forward by LargeChange, capped at Maximum - LargeChange + 1.
                    // Example: Value 88 with the defaults gives 98, capped to 91.
                    double newValue = m_dValue + m_dLargeChange;
                    if (newValue < m_dMinimum)
                        newValue = m_dMinimum;
                    if (newValue > m_dMaximum)
                        newValue = m_dMaximum;
                    if (newValue < m_dValue)
                        newValue = m_dMaximum;
                    if (newValue > m_dMaximum - m_dLargeChange + 1)
                        newValue = m_dMaximum - m_dLargeChange + 1;

                    if (m_chart.IsAlive(false))
                    {
                        ScrollEventArgs se = new ScrollEventArgs();
                        se.NewValue = newValue;
                        se.OldValue = m_dValue;
                        se.Type = ScrollBarScrollType.LargeIncrement;
                        this.ScrollEventProcedure(se);
                        
                        if (m_dValue != se.OldValue)
                            newValue = m_dValue;
                    }

                    this.SetValueInternal(newValue);
                    isUpdateNeeded = true;
                }
                else if (key == KeyCode.Up || key == KeyCode.Left)
                { // small step towards up or left
                    // Up or Left steps back by SmallChange. This path also applies the forward
                    // cap, so a value above Maximum - LargeChange + 1 is pulled down to it.
                    double newValue = m_dValue - m_dSmallChange;
                    if (newValue < m_dMinimum)
                        newValue = m_dMinimum;
                    if (newValue > m_dMaximum)
                        newValue = m_dMaximum;
                    if (newValue > m_dValue)
                        newValue = m_dMinimum;
                    if (newValue > m_dMaximum - m_dLargeChange + 1)
                        newValue = m_dMaximum - m_dLargeChange + 1;

                    if (m_chart.IsAlive(false))
                    {
                        ScrollEventArgs se = new ScrollEventArgs();
                        se.NewValue = newValue;
                        se.OldValue = m_dValue;
                        se.Type = ScrollBarScrollType.SmallDecrement;
                        this.ScrollEventProcedure(se);
                        
                        if (m_dValue != se.OldValue)
                            newValue = m_dValue;
                    }

                    this.SetValueInternal(newValue);
                    isUpdateNeeded = true;
                }
                else if (key == KeyCode.Down || key == KeyCode.Right)
                { // small step towards down or right
                    // Down or Right steps forward by SmallChange with the same forward cap as the
                    // after button.
                    double newValue = m_dValue + m_dSmallChange;
                    if (newValue < m_dMinimum)
                        newValue = m_dMinimum;
                    if (newValue > m_dMaximum)
                        newValue = m_dMaximum;
                    if (newValue < m_dValue)
                        newValue = m_dMaximum;
                    if (newValue > m_dMaximum - m_dLargeChange + 1)
                        newValue = m_dMaximum - m_dLargeChange + 1;

                    if (m_chart.IsAlive(false))
                    {
                        ScrollEventArgs se = new ScrollEventArgs();
                        se.NewValue = newValue;
                        se.OldValue = m_dValue;
                        se.Type = ScrollBarScrollType.SmallIncrement;
                        this.ScrollEventProcedure(se);
                        
                        if (m_dValue != se.OldValue)
                            newValue = m_dValue;
                    }

                    this.SetValueInternal(newValue);
                    isUpdateNeeded = true;
                }
            }

            if (isUpdateNeeded)
            {
                // One change notification after any handled key so the chart redraws the moved
                // thumb.
                this.OnObjectChanged(this, this, 512, "");
            }
        }
        #endregion
        #region Value
        /// <summary>
        /// Commit point for every interactive change. The value is clamped to [Minimum, Maximum]
        /// before it reaches the field and the Value property.
        /// </summary>
        private void SetValueInternal(double value)
        {
            if (value < m_dMinimum)
                value = m_dMinimum;
            if (value > m_dMaximum)
                value = m_dMaximum;

            m_dValue = value;
            // SetCurrentValue keeps any binding on Value. When the value differs it runs the dcjam
            // coercion and then the dcizx callback, which raises ValueChanged.
            this.SetCurrentValue(ValueProperty, m_dValue);

            if (m_parent is Arction.Wpf.ChartingMVVM.Views.LegendBoxBase)
            {
                if (m_dValue != value)
                {
                    m_chart.IsAlive(false);
                    return;
                }
            }
            else if (m_dValue != value && m_chart.IsAlive(false))
                m_chart.InvokeEventHandler(ValueChanged, new object[] { this, null });

        }
        #endregion
        #endregion

        /// <summary>
        /// Registers this bar with the top object and passes itself as the owner to each sub-object
        /// that exists. The result is true if any of these calls reported a change.
        /// </summary>
        internal override bool SetUsingObject(IChartNodeInt topObject)
        {
            bool anythingDone = base.SetUsingObject(topObject);

            if (m_backgroundFill != null)
                anythingDone |= m_backgroundFill.SetUsingObject(this);

            if (m_border != null)
                anythingDone |= m_border.SetUsingObject(this);

            if (m_lineStyle != null)
                anythingDone |= m_lineStyle.SetUsingObject(this);

            if (m_offset != null)
                anythingDone |= m_offset.SetUsingObject(this);

            if (m_scrollThumbOptions != null)
                anythingDone |= m_scrollThumbOptions.SetUsingObject(this);

            if (m_buttonOptions != null)
                anythingDone |= m_buttonOptions.SetUsingObject(this);


            return anythingDone;
        }

        internal override void OnObjectChanged(object sender, object child, uint eventType, string propertyName)
        {
            // Changes coming from the border, button options, thumb options, focus line style or
            // offset get flag 512 added. All changes are forwarded with this bar as the sender.
            if ((sender == m_border) || (sender == m_buttonOptions) || (sender == m_scrollThumbOptions) || (sender == m_lineStyle) || (sender == m_offset))
                eventType |= 512;

            base.OnObjectChanged(this, child, eventType, propertyName);
        }
        #endregion
        #endregion

        #region Events
        /// <summary>
        /// The delegate to use for handlers that receive the <see cref="ScrollBar.Scroll"/> event.
        /// </summary>
        [Description("The delegate to use for handlers that receive the Scroll event.")]
        public delegate void ScrollEventHandler(object sender, ScrollEventArgs e);

        /// <summary>
        /// Occurs when the scroll bar thumb has been moved.
        /// </summary>
        [Description("Occurs when the scroll bar thumb has been moved.")]
        public event ScrollEventHandler Scroll;

        /// <summary>
        /// Occurs when the <see cref="ScrollBar.Value"/> property has been changed, either by manual scrolling or by changing the property value.
        /// </summary>
        [Description("Occurs when the Value property has been changed.")]
        public event EventHandler ValueChanged;
        #endregion

        #region static methods
        /// <summary>
        /// Visible changed: mirrors the value and notifies only on a real change. ProcessInput
        /// ignores input while hidden.
        /// </summary>
        internal static void dcizs(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            ScrollBarBase sbMPC = (ScrollBarBase)source;
            bool newValue = (bool)e.NewValue;
            if (sbMPC.m_bVisible == newValue)
                return;
            sbMPC.m_bVisible = newValue;
            sbMPC.NotifyChanged(512, null);
        }

        /// <summary>
        /// Enabled changed: mirrors and notifies. While false, ProcessInput stops the timer and
        /// keys are ignored.
        /// </summary>
        internal static void dcizt(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            ScrollBarBase sbMPC = (ScrollBarBase)source;
            bool newValue = (bool)e.NewValue;
            if (sbMPC.m_bEnabled == newValue)
                return;
            sbMPC.m_bEnabled = newValue;
            sbMPC.NotifyChanged(512, null);
        }

        /// <summary>
        /// Repeat interval changed, already coerced to at least 1. It is only stored and takes
        /// effect at the next timer tick.
        /// </summary>
        internal static void dcizu(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            ScrollBarBase sbMPC = (ScrollBarBase)source;
            int newValue = (int)e.NewValue;
            sbMPC.m_iRepeatIntervalMs = newValue;
        }

        /// <summary>
        /// Minimum changed. Re-coercing Maximum applies its stored base value again against the new
        /// minimum. Example: Maximum set to 50 while Minimum was 60 was coerced to 61; lowering
        /// Minimum to 0 restores 50.
        /// </summary>
        internal static void dcizv(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            ScrollBarBase sbMPC = (ScrollBarBase)source;
            double newValue = (double)e.NewValue;
            if (sbMPC.m_dMinimum == newValue)
                return;
            sbMPC.m_dMinimum = newValue;
            sbMPC.CoerceValue(ScrollBarBase.MaximumProperty);
            sbMPC.NotifyChanged(512, null);
        }

        /// <summary>
        /// Maximum changed. Minimum and Value are re-coerced so both stay inside the new range, for
        /// example a Value of 90 drops to 80 when Maximum becomes 80.
        /// </summary>
        internal static void dcizw(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            ScrollBarBase sbMPC = (ScrollBarBase)source;
            double newValue = (double)e.NewValue;
            if (sbMPC.m_dMaximum == newValue)
                return;
            sbMPC.m_dMaximum = newValue;
            sbMPC.CoerceValue(ScrollBarBase.MinimumProperty);
            sbMPC.CoerceValue(ScrollBarBase.ValueProperty);
            sbMPC.NotifyChanged(512, null);
        }

        /// <summary>
        /// Value changed. The field is mirrored, and ValueChanged is raised with a change
        /// notification only while the chart reports alive.
        /// </summary>
        internal static void dcizx(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            ScrollBarBase sbMPC = source as ScrollBarBase;
            if (sbMPC != null)
            {
                double newValue = (double)e.NewValue;
                sbMPC.m_dValue = newValue;

                if (sbMPC.m_chart.IsAlive(false))
                {
                    sbMPC.m_chart.InvokeEventHandler(sbMPC.ValueChanged, new object[] { sbMPC, null });
                    sbMPC.NotifyChanged(512, null);
                }
            }
        }

        /// <summary>
        /// SmallChange changed. It was already coerced to at most LargeChange when it was set.
        /// </summary>
        internal static void dcizy(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            ScrollBarBase sbMPC = (ScrollBarBase)source;
            double newValue = (double)e.NewValue;
            if (sbMPC.m_dSmallChange == newValue)
                return;
            sbMPC.m_dSmallChange = newValue;
            sbMPC.NotifyChanged(512, null);
        }

        /// <summary>
        /// LargeChange changed. SmallChange is not re-coerced here, so a later SmallChange change
        /// is what enforces the ordering again.
        /// </summary>
        internal static void dcizz(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            ScrollBarBase sbMPC = (ScrollBarBase)source;
            double newValue = (double)e.NewValue;
            if (sbMPC.m_dLargeChange == newValue)
                return;
            sbMPC.m_dLargeChange = newValue;
            sbMPC.NotifyChanged(512, null);
        }

        /// <summary>
        /// WheelChange is stored without notification, because it only affects the next wheel step.
        /// </summary>
        internal static void dcjaa(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            ScrollBarBase sbMPC = (ScrollBarBase)source;
            double newValue = (double)e.NewValue;
            sbMPC.m_dMouseWheelChange = newValue;
        }

        /// <summary>
        /// Background changed. An equal non-null fill is ignored. Null goes through so
        /// DBackground_Set can rebuild the default.
        /// </summary>
        internal static void dcjab(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            ScrollBarBase sbMPC = (ScrollBarBase)source;
            Fill newValue = (Fill)e.NewValue;
            if ((sbMPC.m_backgroundFill == newValue) && (newValue != null))
                return;
            sbMPC.DBackground_Set(newValue);
            sbMPC.NotifyChanged(512, null);
        }

        /// <summary>
        /// Key control changed. Turning it off also drops key focus and notifies so the focus
        /// rectangle disappears. Turning it on only stores the flag.
        /// </summary>
        internal static void dcjac(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            ScrollBarBase sbMPC = (ScrollBarBase)source;
            bool newValue = (bool)e.NewValue;
            if (sbMPC.m_bKeyControlEnabled == newValue)
                return;
            sbMPC.m_bKeyControlEnabled = newValue;
            if (!sbMPC.m_bKeyControlEnabled)
            {
                sbMPC.m_bKeyFocus = false;
                sbMPC.NotifyChanged(512, null);
            }
        }

        /// <summary>
        /// Focus line style changed. Null rebuilds the dotted default.
        /// </summary>
        internal static void dcjad(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            ScrollBarBase sbMPC = (ScrollBarBase)source;
            LineStyle newValue = (LineStyle)e.NewValue;
            if ((sbMPC.m_lineStyle == newValue) && (newValue != null))
                return;
            sbMPC.DKeyControlFocus_Set(newValue);
            sbMPC.NotifyChanged(512, null);
        }

        /// <summary>
        /// Unlike the other object callbacks, this one returns on any equal reference, including
        /// null.
        /// </summary>
        internal static void dcjae(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            ScrollBarBase sbMPC = (ScrollBarBase)source;
            SizeDoubleXY newValue = (SizeDoubleXY)e.NewValue;
            if (sbMPC.m_size == newValue)
                return;
            sbMPC.DSize_Set(newValue);
            sbMPC.NotifyChanged(512, null);
        }
        /// <summary>
        /// Offset changed. An equal non-null object is ignored, and null restores (0, 0).
        /// </summary>
        internal static void dcjaf(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            ScrollBarBase sbMPC = (ScrollBarBase)source;
            PointIntXY newValue = (PointIntXY)e.NewValue;
            if ((sbMPC.m_offset == newValue) && (newValue != null))
                return;
            sbMPC.DOffset_Set(newValue);
            sbMPC.NotifyChanged(512, null);
        }

        /// <summary>
        /// Border changed. An equal non-null object is ignored, and null restores the default
        /// border.
        /// </summary>
        internal static void dcjag(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            ScrollBarBase sbMPC = (ScrollBarBase)source;
            Border newValue = (Border)e.NewValue;
            if ((sbMPC.m_border == newValue) && (newValue != null))
                return;
            sbMPC.DBorder_Set(newValue);
            sbMPC.NotifyChanged(512, null);
        }

        /// <summary>
        /// Button options changed. Same rules as the border callback.
        /// </summary>
        internal static void dcjah(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            ScrollBarBase sbMPC = (ScrollBarBase)source;
            ScrollButtonOptions newValue = (ScrollButtonOptions)e.NewValue;
            if ((sbMPC.m_buttonOptions == newValue) && (newValue != null))
                return;
            sbMPC.DButtonOptions_Set(newValue);
            sbMPC.NotifyChanged(512, null);
        }

        /// <summary>
        /// Thumb options changed. Same rules as the border callback.
        /// </summary>
        internal static void dcjai(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            ScrollBarBase sbMPC = (ScrollBarBase)source;
            ScrollThumbOptions newValue = (ScrollThumbOptions)e.NewValue;
            if ((sbMPC.m_scrollThumbOptions == newValue) && (newValue != null))
                return;
            sbMPC.DScrollThumbOptions_Set(newValue);
            sbMPC.NotifyChanged(512, null);
        }

        #region coerce

        /// <summary>
        /// RepeatIntervalMs coercion: values below 1 become 1. For example, 0 or -50 gives 1 ms.
        /// </summary>
        internal static object dcjaj(DependencyObject d, object baseValue)
        {
            int newValue = (int)baseValue;
            if (newValue < 1)
                newValue = 1;
            return newValue;
        }

        /// <summary>
        /// Minimum coercion keeps Minimum below Maximum. Example: with Maximum 100, setting 150
        /// gives 99.
        /// </summary>
        internal static object dcjak(DependencyObject d, object baseValue)
        {
            ScrollBarBase sbMPC = (ScrollBarBase)d;
            double newValue = (double)baseValue;
            if (newValue >= sbMPC.m_dMaximum)
                newValue = sbMPC.m_dMaximum - 1;
            // A Value below the new Minimum is raised in the field directly, without going through
            // the Value property.
            if (sbMPC.m_dValue < newValue)
                sbMPC.m_dValue = newValue;

            return newValue;
        }

        /// <summary>
        /// Maximum coercion keeps Maximum above Minimum. Example: with Minimum 20, setting 10 gives
        /// 21.
        /// </summary>
        internal static object dcjal(DependencyObject d, object baseValue)
        {
            ScrollBarBase sbMPC = (ScrollBarBase)d;
            double newValue = (double)baseValue;
            if (newValue <= sbMPC.m_dMinimum)
                newValue = sbMPC.m_dMinimum + 1;
            return newValue;
        }

        /// <summary>
        /// Value coercion clamps into [Minimum, Maximum]. Example: with 0..100, setting 120 gives
        /// 100.
        /// </summary>
        internal static object dcjam(DependencyObject d, object baseValue)
        {
            ScrollBarBase sbMPC = (ScrollBarBase)d;
            double newValue = (double)baseValue;
            if (newValue < sbMPC.m_dMinimum)
                newValue = sbMPC.m_dMinimum;
            else if (newValue > sbMPC.m_dMaximum)
                newValue = sbMPC.m_dMaximum;

            return newValue;
        }

        /// <summary>
        /// SmallChange coercion caps it at LargeChange. Example: with LargeChange 10, setting 15
        /// gives 10.
        /// </summary>
        internal static object dcjan(DependencyObject d, object baseValue)
        {
            ScrollBarBase sbMPC = (ScrollBarBase)d;
            double newValue = (double)baseValue;
            if (newValue > sbMPC.m_dLargeChange)
                newValue = sbMPC.m_dLargeChange;

            return newValue;
        }

        /// <summary>
        /// LargeChange coercion applies, in order, a cap at Maximum + 1, a floor of 1, and a floor
        /// at SmallChange. Example: with Maximum 100, setting 500 gives 101; setting 0 gives 1.
        /// </summary>
        internal static object dcjao(DependencyObject d, object baseValue)
        {
            ScrollBarBase sbMPC = (ScrollBarBase)d;
            double newValue = (double)baseValue;
            if (newValue > sbMPC.m_dMaximum + 1)
                newValue = sbMPC.m_dMaximum + 1;
            if (newValue < 1)
                newValue = 1;

            if (newValue < sbMPC.m_dSmallChange)
                newValue = sbMPC.m_dSmallChange;

            return newValue;
        }
        #endregion
        #endregion

        #region Dependency Properties

        #region Public properties

        /// <summary>
        /// A Visible Dependency Property 
        /// <para></para>
        /// </summary>
        public static readonly DependencyProperty VisibleProperty =
            DependencyProperty.Register(EncodedStrings.Get(5130), typeof(bool), typeof(ScrollBarBase), new PropertyMetadata(true, dcizs));

        /// <summary>
        /// Gets or sets if scrollbar is visible or not.
        /// This is a dependency property.
        /// </summary>
        [Description("Gets or sets if scrollbar is visible or not. This is a dependency property.")]
        [DefaultValue(true)]
        public bool Visible
        {
            // Reads the dependency property. The change callback dcizs keeps m_bVisible in step
            // with it.
            get { return (bool)GetValue(VisibleProperty); }
            set { SetValue(VisibleProperty, value); }
        }


        /// <summary>
        /// A Enabled Dependency Property 
        /// <para></para>
        /// </summary>
        public static readonly DependencyProperty EnabledProperty =
            DependencyProperty.Register(EncodedStrings.Get(5138), typeof(bool), typeof(ScrollBarBase), new PropertyMetadata(true, dcizt));

        /// <summary>
        /// Gets or sets if scrollbar is enabled or not.
        /// This is a dependency property.
        /// </summary>
        [Description("Gets or sets if scrollbar is enabled or not. This is a dependency property.")]
        [DefaultValue(true)]
        public bool Enabled
        {
            get { return (bool)GetValue(EnabledProperty); }
            set { SetValue(EnabledProperty, value); }
        }

        /// <summary>
        /// A RepeatIntervalMs Dependency Property 
        /// <para></para>
        /// </summary>
        public static readonly DependencyProperty RepeatIntervalMsProperty =
            ChartNode.RegisterProperty<int, ScrollBarBase>(EncodedStrings.Get(5146), 100, dcizu, dcjaj);

        /// <summary>
        /// Gets or sets repeat interval when user interactive device primary button is kept down, in milliseconds.
        /// This is a dependency property.
        /// </summary>
        [Description("Gets or sets repeat interval when user interactive device primary button is kept down, in milliseconds. This is a dependency property.")]
        [DefaultValue(100)]
        public int RepeatIntervalMs
        {
            // Already coerced to at least 1 by dcjaj.
            get { return (int)GetValue(RepeatIntervalMsProperty); }
            set { SetValue(RepeatIntervalMsProperty, value); }
        }

        /// <summary>
        /// A Minimum Dependency Property 
        /// <para></para>
        /// </summary>
        public static readonly DependencyProperty MinimumProperty =
            ChartNode.RegisterProperty<double, ScrollBarBase>(EncodedStrings.Get(5353), 0, dcizv, dcjak);

        /// <summary>
        /// Gets or sets minimum value.
        /// This is a dependency property.
        /// </summary>
        [Description("Gets or sets minimum value. This is a dependency property.")]
        [DefaultValue(typeof(double), "0")]
        public double Minimum
        {
            // Coerced below Maximum by dcjak, so a read can differ from the value that was set.
            get { return (double)GetValue(MinimumProperty); }
            set { SetValue(MinimumProperty, value); }
        }

        /// <summary>
        /// A Maximum Dependency Property 
        /// <para></para>
        /// </summary>
        public static readonly DependencyProperty MaximumProperty =
            ChartNode.RegisterProperty<double, ScrollBarBase>(EncodedStrings.Get(5361), 100, dcizw, dcjal);

        /// <summary>
        /// Gets or sets maximum value.
        /// This is a dependency property.
        /// </summary>
        [Description("Gets or sets maximum value. This is a dependency property.")]
        [DefaultValue(typeof(double), "100")]
        public double Maximum
        {
            // Coerced above Minimum by dcjal.
            get { return (double)GetValue(MaximumProperty); }
            set { SetValue(MaximumProperty, value); }
        }

        /// <summary>
        /// A Value Dependency Property 
        /// <para></para>
        /// </summary>
        public static readonly DependencyProperty ValueProperty =
            ChartNode.RegisterProperty<double, ScrollBarBase>(EncodedStrings.Get(5369), 0, dcizx, dcjam);

        /// <summary>
        /// Gets or sets value.
        /// This is a dependency property.
        /// </summary>
        [Description("Gets or sets value. This is a dependency property.")]
        [DefaultValue(typeof(double), "0")]
        public double Value
        {
            // Reads the coerced value. Interactive changes reach it through SetValueInternal.
            get { return (double)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        /// <summary>
        /// A SmallChange Dependency Property 
        /// <para></para>
        /// </summary>
        public static readonly DependencyProperty SmallChangeProperty =
            ChartNode.RegisterProperty<double, ScrollBarBase>(EncodedStrings.Get(5315), 1, dcizy, dcjan);

        /// <summary>
        /// Gets or sets small change.
        /// This is a dependency property.
        /// </summary>
        [Description("Gets or sets small change. This is a dependency property.")]
        [DefaultValue(typeof(double), "1")]
        public double SmallChange
        {
            get { return (double)GetValue(SmallChangeProperty); }
            set { SetValue(SmallChangeProperty, value); }
        }

        /// <summary>
        /// A LargeChange Dependency Property 
        /// <para></para>
        /// </summary>
        public static readonly DependencyProperty LargeChangeProperty =
            ChartNode.RegisterProperty<double, ScrollBarBase>(EncodedStrings.Get(5335), 10, dcizz, dcjao);

        /// <summary>
        /// Gets or sets large change.
        /// This is a dependency property.
        /// </summary>
        [Description("Gets or sets large change. This is a dependency property.")]
        [DefaultValue(typeof(double), "10")]
        public double LargeChange
        {
            get { return (double)GetValue(LargeChangeProperty); }
            set { SetValue(LargeChangeProperty, value); }
        }

        /// <summary>
        /// A WheelChange Dependency Property 
        /// <para></para>
        /// </summary>
        public static readonly DependencyProperty WheelChangeProperty =
            DependencyProperty.Register(EncodedStrings.Get(5339), typeof(double), typeof(ScrollBarBase), new PropertyMetadata(1.0, dcjaa));

        /// <summary>
        /// Gets or sets user interactive device wheel change.
        /// Increment or decrement when wheel has scrolled over the scroll bar.
        /// This is a dependency property.
        /// </summary>
        [Description("Gets or sets user interactive device wheel change. Increment or decrement when wheel has scrolled over the scroll bar. This is a dependency property.")]
        [DefaultValue(typeof(double), "1")]
        public double WheelChange
        {
            get { return (double)GetValue(WheelChangeProperty); }
            set { SetValue(WheelChangeProperty, value); }
        }

        /// <summary>
        /// A BackgroundFill Dependency Property 
        /// <para></para>
        /// </summary>
        public static readonly DependencyProperty BackgroundFillProperty =
            DependencyProperty.Register(EncodedStrings.Get(5295), typeof(Fill), typeof(ScrollBarBase), new PropertyMetadata(null, dcjab));

        /// <summary>
        /// Gets or sets background fill.
        /// This is a dependency property.
        /// </summary>
        [Description("Gets or sets background fill. This is a dependency property.")]
        public Fill BackgroundFill
        {
            get { return (Fill)GetValue(BackgroundFillProperty); }
            set { SetValue(BackgroundFillProperty, value); }
        }

        /// <summary>
        /// A KeyControlEnabled Dependency Property 
        /// <para></para>
        /// </summary>
        public static readonly DependencyProperty KeyControlEnabledProperty =
            DependencyProperty.Register(EncodedStrings.Get(5296), typeof(bool), typeof(ScrollBarBase), new PropertyMetadata(true, dcjac));

        /// <summary>
        /// Gets or sets if scrollbar is listening to key presses or not.
        /// This is a dependency property.
        /// </summary>
        [Description("Gets or sets if scrollbar is listening to key presses or not. This is a dependency property.")]
        [DefaultValue(true)]
        public bool KeyControlEnabled
        {
            get { return (bool)GetValue(KeyControlEnabledProperty); }
            set { SetValue(KeyControlEnabledProperty, value); }
        }

        /// <summary>
        /// A KeyControlFocus Dependency Property 
        /// <para></para>
        /// </summary>
        public static readonly DependencyProperty KeyControlFocusProperty =
            DependencyProperty.Register(EncodedStrings.Get(5262), typeof(LineStyle), typeof(ScrollBarBase), new PropertyMetadata(null, dcjad));

        /// <summary>
        /// Gets or sets key control focus rectangle line style.
        /// This is a dependency property.
        /// </summary>
        [Description("Gets or sets key control focus rectangle line style. This is a dependency property.")]
        public LineStyle KeyControlFocus
        {
            get { return (LineStyle)GetValue(KeyControlFocusProperty); }
            set { SetValue(KeyControlFocusProperty, value); }
        }

        /// <summary>
        /// A Size Dependency Property 
        /// <para></para>
        /// </summary>
        public static readonly DependencyProperty SizeProperty =
            DependencyProperty.Register(EncodedStrings.Get(5278), typeof(SizeDoubleXY), typeof(ScrollBarBase), new PropertyMetadata(null, dcjae));

        /// <summary>
        /// Gets or sets size.
        /// This is a dependency property.
        /// </summary>
        [Description("Gets or sets size. This is a dependency property.")]
        public SizeDoubleXY Size
        {
            get { return (SizeDoubleXY)GetValue(SizeProperty); }
            set { SetValue(SizeProperty, value); }
        }

        /// <summary>
        /// A Offset Dependency Property 
        /// <para></para>
        /// </summary>
        public static readonly DependencyProperty OffsetProperty =
            DependencyProperty.Register(EncodedStrings.Get(5273), typeof(PointIntXY), typeof(ScrollBarBase), new PropertyMetadata(null, dcjaf));

        /// <summary>
        /// Gets or sets offset from position set by <see cref="Alignment"/> property.
        /// This is a dependency property.
        /// </summary>
        [Description("Gets or sets offset from position set by Alignment property. This is a dependency property.")]
        public PointIntXY Offset
        {
            get { return (PointIntXY)GetValue(OffsetProperty); }
            set { SetValue(OffsetProperty, value); }
        }


        /// <summary>
        /// A Border Dependency Property 
        /// <para></para>
        /// </summary>
        public static readonly DependencyProperty BorderProperty =
            DependencyProperty.Register(EncodedStrings.Get(5474), typeof(Border), typeof(ScrollBarBase), new PropertyMetadata(null, dcjag));

        /// <summary>
        /// Gets or sets border around the bar.
        /// This is a dependency property.
        /// </summary>
        [Description("Gets or sets border around the bar. This is a dependency property.")]
        public Border Border
        {
            get { return (Border)GetValue(BorderProperty); }
            set { SetValue(BorderProperty, value); }
        }


        /// <summary>
        /// A ButtonOptions Dependency Property 
        /// <para></para>
        /// </summary>
        public static readonly DependencyProperty ButtonOptionsProperty =
            DependencyProperty.Register(EncodedStrings.Get(5483), typeof(ScrollButtonOptions), typeof(ScrollBarBase), new PropertyMetadata(null, dcjah));

        /// <summary>
        /// Gets or sets button options.
        /// This is a dependency property.
        /// </summary>
        [Description("Gets or sets button options. This is a dependency property.")]
        public ScrollButtonOptions ButtonOptions
        {
            get { return (ScrollButtonOptions)GetValue(ButtonOptionsProperty); }
            set { SetValue(ButtonOptionsProperty, value); }
        }


        /// <summary>
        /// A ScrollThumbOptions Dependency Property 
        /// <para></para>
        /// </summary>
        public static readonly DependencyProperty ScrollThumbOptionsProperty =
            DependencyProperty.Register(EncodedStrings.Get(5501), typeof(ScrollThumbOptions), typeof(ScrollBarBase), new PropertyMetadata(null, dcjai));

        /// <summary>
        /// Gets or sets scroll box options.
        /// This is a dependency property.
        /// </summary>
        [Description("Gets or sets scroll box options. This is a dependency property.")]
        public ScrollThumbOptions ScrollThumbOptions
        {
            // Uses as, so a value of another type reads as null.
            get { return GetValue(ScrollThumbOptionsProperty) as ScrollThumbOptions; }
            set { SetValue(ScrollThumbOptionsProperty, value); }
        }
        #endregion
        #endregion

        #region Freezable implementation

        /// <summary>
        /// When implemented in a derived class, creates a new instance of the <see cref="Freezable" /> derived class.
        /// </summary>
        /// <returns>The new instance.</returns>
        protected override Freezable CreateInstanceCore()
        {
            // Freezable cloning creates instances through the parameterless constructor, which
            // builds its own default sub-objects.
            return new ScrollBarBase();
        }
        #endregion

        #region definitions
        /// <summary>
        /// Parts a point can fall on, as returned by IsPositionOver. None means outside the bar.
        /// </summary>
        internal enum ScrollBarArea : int
        {
            None = 0,
            ButtonBefore = 1,
            ButtonAfter = 2,
            ScrollThumb = 3,
            ScrollRegion = 4
        }
        /// <summary>
        /// Operation in progress, held in m_scrollAction. The button and page actions repeat with
        /// the timer, ThumbDrag follows pointer moves, and Wheel lasts until the next non-wheel
        /// event.
        /// </summary>
        internal enum ScrollAction : int
        {
            None = 0,
            ButtonBefore = 1,
            ButtonAfter = 2,
            ThumbDrag = 3,
            RegionPage = 4,
            Wheel = 5
        }
        #endregion
    }
}
