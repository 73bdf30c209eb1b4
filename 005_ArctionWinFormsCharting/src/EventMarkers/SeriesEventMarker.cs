/*
 * Implements an event marker attached to an XY series. Horizontally the marker sits either at a
 * fixed X value or snapped to the nearest series point; vertically it sits at a Y value, tracks
 * the series, sits at zero, or sits at the top, center or bottom of the Y axis. The constructors
 * copy the owner's X and Y axes into qqffl and qqffm, and CreateSymbol supplies a default 10 by 10
 * red rectangle symbol. During a drag, SetItemDragPosition and vubia turn pointer pixels into axis
 * values in qqffj, and UpdateValuesFromPosition writes XValue and YValue from them, raising
 * PositionChanged. At render time inbxk resolves the pixel coordinates from the same modes and
 * applies the offset, with qqffk choosing between the qqffj point and the stored values.
 */
using Arction.RenderingDefinitions;
using Arction.RenderingEngine;
using Arction.WinForms.Charting.Annotations;
using Arction.WinForms.Charting.SeriesXY;
using Arction.WinForms.Charting.Titles;
using Arction.WinForms.Charting.TypeConverters;
using Arction.WinForms.Charting.Views.ViewXY;
using Arction.WinForms.Charting;
using LightningChart;
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Drawing;
using System.Runtime.Serialization;
using System.Windows.Forms;
using Direction = Arction.RenderingDefinitions.Direction;
using Arction.WinForms.Charting.Axes;

namespace Arction.WinForms.Charting.EventMarkers
{
    /// <summary>
    /// Event marker that can be attached to a series.
    /// </summary>
    [Serializable()]
    [TypeConverter(typeof(GeneralTypeConverter))]
    [Description("Event marker that can be attached to a series.")]
    public class SeriesEventMarker : EventMarkerCommonBase<SeriesMarkerPointShapeStyle>
    {
        /// <summary>
        /// Copies the owner series' axes when an owner is given, so pixel and value conversions
        /// have axes before any interaction, then applies the defaults.
        /// </summary>
        public SeriesEventMarker(SeriesBaseXY owner) : base(owner)
        {
            // A null owner is accepted; the axis fields stay unset until vubia,
            // SetItemDragPosition or inbxk copies them from the series.
            if (owner != null)
            {
                qqffl = owner.qqffl;
                qqffm = owner.qqffm;
            }
            SetDefaults();

        }

        /// <summary>
        /// Creates a marker without an owner, so no axes are copied; only visibility and the drag
        /// cursor are initialized.
        /// </summary>
        public SeriesEventMarker() : base()
        {
            SetDefaults();
        }

        /// <summary>
        /// Releases the two cached DrawData objects only on an explicit dispose, then lets the base
        /// class release its own resources.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                DrawData.Dispose(hnjvg);
                DrawData.Dispose(hnjvh);
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The delegate to use for handlers that receive the PositionChanged event.
        /// </summary>
        [Description("The delegate to use for handlers that receive the PositionChanged event.")]
        public delegate void PositionChangedEventHandler(object sender, PositionChangedSeriesEventMarkerEventArgs e);

        /// <summary>
        /// Event marker X or Y value has been changed.
        /// </summary>
        [Description("Event marker X or Y value has been changed.")]
        public event PositionChangedEventHandler PositionChanged = null;


        /// <summary>
        /// Last Y pixel solved for a trackable series in inbxk; it is reused when clipping is on
        /// and the X value falls outside the range. It is not serialized, so it restarts at 0 after
        /// deserialization.
        /// </summary>
        [NonSerialized]
        internal float hnjvf = 0;
        /// <summary>
        /// SetDefaults reads this field to pick the drag cursor, so any constructor that changes it
        /// must do so before calling SetDefaults.
        /// </summary>
        internal SeriesEventMarkerVerticalPosition m_enumVertPosition = SeriesEventMarkerVerticalPosition.AtYValue;

        /// <summary>
        /// Horizontal mode. AtXValue keeps the X value, and SnapToPoints replaces it with the
        /// nearest sample's X, both in UpdateValuesFromPosition and in inbxk.
        /// </summary>
        internal SeriesEventMarkerHorizontalPosition m_enumHorizPosition;
        /// <summary>
        /// Stored data-space position; the XValue and YValue setters raise PositionChanged only
        /// when these change.
        /// </summary>
        internal double m_dXValue;
        internal double m_dYValue;

        /// <summary>
        /// Builds a marker with an explicit symbol, vertical mode, position and label. The order
        /// matters: the vertical mode is set before SetDefaults so that the cursor matches it, and
        /// the label and symbol replace the ones the base constructor made.
        /// </summary>
        public SeriesEventMarker(SeriesBaseXY owner, SeriesMarkerPointShapeStyle symbol, SeriesEventMarkerVerticalPosition verticalPos, 
            double xValue, double yValue, EventMarkerTitle label) : base(owner)
        {
            if (owner != null)
            {
                qqffl = owner.qqffl;
                qqffm = owner.qqffm;
            }
            // Must precede SetDefaults; otherwise the cursor would be chosen for AtYValue whatever
            // mode was passed.
            m_enumVertPosition = verticalPos;
            SetDefaults();
            m_dXValue = xValue;
            m_dYValue = yValue;
            // Disposes the label created earlier only when a different instance is passed in, so
            // the incoming label is never disposed. The new label is then tied to this marker
            // through ylogk.
            if (m_label != null && m_label != label) m_label.Dispose();
            m_label = label;
            if (m_label != null) m_label.ylogk(this);
            // Same replacement rule for the symbol: the earlier style is disposed unless it is the
            // one passed in, and the new one is tied to this marker.
            if (m_symbol != null && m_symbol != symbol) m_symbol.Dispose();
            m_symbol = symbol;
            if (m_symbol != null) m_symbol.ylogk(this);
        }

        /// <summary>
        /// Makes the marker visible and picks the drag cursor from the vertical mode alone.
        /// </summary>
        private void SetDefaults()
        {
            m_bVisible = true;
            // AtYValue allows free movement (SizeAll); every other vertical mode uses the
            // horizontal-only SizeWE cursor.
            if (m_enumVertPosition == SeriesEventMarkerVerticalPosition.AtYValue) m_cursorDragging = MouseCursors.SizeAll;
            else m_cursorDragging = MouseCursors.SizeWE;
        }

        /// <summary>
        /// Returns the render settings object qqgmh. It is created once and then refreshed from the
        /// symbol's current fields on every read, so changes to the symbol show up without any
        /// separate sync step. m_symbol must be non-null here, because it is read without a check.
        /// </summary>
        internal override eexgf rbnro
        {
            get
            {
                if (qqgmh == null) qqgmh = new eexgf();
                qqgmh.yddqd = m_symbol.m_bAntialiasing;
                qqgmh.yddpy = m_symbol.qqfdy;
                qqgmh.yddpz = m_symbol.m_iBitmapAlphaLevel;
                qqgmh.yddqc = m_symbol.m_bUseImageSize;
                qqgmh.yddpl = m_symbol.qqfdz;
                qqgmh.yddpo = m_symbol.m_color1UI;
                qqgmh.yddpm = m_symbol.qqfea;
                qqgmh.yddpp = m_symbol.m_color2UI;
                qqgmh.yddpn = m_symbol.qqffr;
                qqgmh.yddpq = m_symbol.m_color3UI;
                qqgmh.yddqa = m_symbol.qqffs;
                qqgmh.yddqb = m_symbol.m_colorBitmapImageTintUI;
                qqgmh.yddpv = m_symbol.qqffq;
                qqgmh.yddpw = m_symbol.m_colorBorderUI;
                qqgmh.yddpt = m_symbol.m_enumGradientFill;
                qqgmh.yddps = m_symbol.m_enumLinearGradientDirection;
                qqgmh.yddpr = m_symbol.m_dAngle;
                qqgmh.yddqe = m_symbol.m_dBodyThickness;
                qqgmh.yddpu = m_symbol.m_dBorderWidth;
                qqgmh.yddpk = m_symbol.m_dHeight;
                qqgmh.yddpj = m_symbol.m_dWidth;
                qqgmh.yddqf = m_symbol.qqfft;
                qqgmh.yddqg = m_symbol.qqffu;
                // The shape is set through vubib, which maps the series marker shape onto the
                // rendering Shape enumeration.
                qqgmh.yddpx = vubib();
                return qqgmh;
            }
        }


        /// <summary>
        /// Maps the marker shape onto the rendering shape one to one, with two exceptions.
        /// HollowYAxis is drawn as HollowBasic, and HollowYAxisActive as HollowBasicActive; their
        /// extra axis behavior comes from inbxf, IsPositionOver and inbxk instead.
        /// </summary>
        internal override Shape vubib()
        {
            switch (m_symbol.m_enumShape)
            {
                case SeriesMarkerPointShape.Bitmap:
                    return Shape.Bitmap;
                case SeriesMarkerPointShape.Circle:
                    return Shape.Circle;
                case SeriesMarkerPointShape.Cross:
                    return Shape.Cross;
                case SeriesMarkerPointShape.CrossAim:
                    return Shape.CrossAim;
                case SeriesMarkerPointShape.Flag:
                    return Shape.Flag;
                case SeriesMarkerPointShape.FlagLightning:
                    return Shape.FlagLightning;
                case SeriesMarkerPointShape.HollowActiveSideband:
                    return Shape.HollowActiveSideband;
                case SeriesMarkerPointShape.HollowBasic:
                    return Shape.HollowBasic;
                case SeriesMarkerPointShape.HollowBasicActive:
                    return Shape.HollowBasicActive;
                case SeriesMarkerPointShape.HollowHarmonic:
                    return Shape.HollowHarmonic;
                case SeriesMarkerPointShape.HollowSideband:
                    return Shape.HollowSideband;
                case SeriesMarkerPointShape.HollowTailed:
                    return Shape.HollowTailed;
                case SeriesMarkerPointShape.HollowTailedActive:
                    return Shape.HollowTailedActive;
                // The Y-axis hollow shapes reuse the basic hollow drawing; inbxf is what tells
                // them apart elsewhere.
                case SeriesMarkerPointShape.HollowYAxis:
                    return Shape.HollowBasic;
                case SeriesMarkerPointShape.HollowYAxisActive:
                    return Shape.HollowBasicActive;
                case SeriesMarkerPointShape.Rectangle:
                    return Shape.Rectangle;
                case SeriesMarkerPointShape.Triangle:
                    return Shape.Triangle;
                // Any shape not listed falls back to a rectangle.
                default:
                    return Shape.Rectangle;
            }
        }

        /// <summary>
        /// True only for the two flag shapes, and false when there is no symbol.
        /// </summary>
        internal override bool vubic()
        {
            return m_symbol != null && (m_symbol.m_enumShape == SeriesMarkerPointShape.Flag ||
                                        m_symbol.m_enumShape == SeriesMarkerPointShape.FlagLightning);
        }

        /// <summary>
        /// True only for the two hollow Y-axis shapes. vubia, IsPositionOver and inbxk use it to
        /// switch on axis-specific behavior.
        /// </summary>
        internal bool inbxf()
        {
            return m_symbol != null && (m_symbol.m_enumShape == SeriesMarkerPointShape.HollowYAxis ||
                                        m_symbol.m_enumShape == SeriesMarkerPointShape.HollowYAxisActive);
        }

        /// <summary>
        /// Symbol width in pixels as a float, or 0 when there is no symbol.
        /// </summary>
        internal override float vubid()
        {
            if (m_symbol != null)
            {
                return (float)m_symbol.m_dWidth;
            }
            return 0;
        }

        /// <summary>
        /// Symbol height in pixels as a float, or 0 when there is no symbol.
        /// </summary>
        internal override float vubie()
        {
            if (m_symbol != null) return (float)m_symbol.m_dHeight;
            return 0;
        }

        /// <summary>
        /// Forwards to the symbol's qqfdx. Without a symbol the getter returns -1 and the setter
        /// does nothing.
        /// </summary>
        internal override int rbnrp
        {
            get
            {
                if (m_symbol != null) return m_symbol.qqfdx;
                return -1;
            }

            set
            {
                if (m_symbol != null)
                {
                    m_symbol.qqfdx = value;
                }
            }
        }

        /// <summary>
        /// Lets the base create its parts, then replaces m_symbol with a style owned by this
        /// marker. The defaults are red, black and yellow colors, a rightward gradient direction,
        /// and a 10 by 10 rectangle.
        /// </summary>
        protected override void CreateSymbol()
        {
            base.CreateSymbol();
            m_symbol = new SeriesMarkerPointShapeStyle(this);
            // Each wxpnd call sets one UI color together with the field passed alongside it; rbnro
            // later reads both into the render settings.
            ChartTools.wxpnd(ref m_symbol.m_color1UI, System.Drawing.Color.Red, ref m_symbol.qqfdz);
            ChartTools.wxpnd(ref m_symbol.m_color2UI, System.Drawing.Color.Black, ref m_symbol.qqfea);
            ChartTools.wxpnd(ref m_symbol.m_color3UI, System.Drawing.Color.Yellow, ref m_symbol.qqffr);
            m_symbol.m_enumLinearGradientDirection = Direction.Right;
            m_symbol.m_enumShape = SeriesMarkerPointShape.Rectangle;
            m_symbol.m_dHeight = 10;
            m_symbol.m_dWidth = 10;
        }

        /// <summary>
        /// Vertical position.
        /// </summary>
        [Description("Vertical position.")]
        [DefaultValue(SeriesEventMarkerVerticalPosition.AtYValue)]
        public SeriesEventMarkerVerticalPosition VerticalPosition
        {
            // Returns the stored mode, even when a TrackSeries request was refused by the setter.
            get
            {
                return m_enumVertPosition;
            }

            set
            {
                // TrackSeries is refused for an owner that is neither ITrackable nor a
                // FreeformPointLineSeries. In that case an Information message is reported when
                // xcxeb accepts qqfed, the old mode stays, and xvryd is not called.
                if (qqfec != null && !(qqfec is ITrackable) && !(qqfec is FreeformPointLineSeries) &&
                    value == SeriesEventMarkerVerticalPosition.TrackSeries)
                {
                    //warning, but not illegal
                    if (ExtensionsClass.xcxeb(qqfed)) qqfed.khrnr(MessageSeverity.Information, MessageType.InvalidPropertySetting,
                        this, eexkz.snhnm(23185), "");
                }
                else
                {
                    m_enumVertPosition = value;
                    // When entering AtYValue while qqffk is set, qqffj is reset from the stored X
                    // and Y, so the drag point matches the current values.
                    if (m_enumVertPosition == SeriesEventMarkerVerticalPosition.AtYValue)
                    {
                        if (qqffk) qqffj = new PointDouble2D(m_dXValue, m_dYValue);
                        m_cursorDragging = System.Windows.Forms.Cursors.SizeAll;
                    }
                    else m_cursorDragging = MouseCursors.SizeWE;
                    // Signals the change through xvryd with user data 0, which is the same call
                    // the position setters use.
                    xvryd(this, this, 0, "");
                }
            }
        }


        /// <summary>
        /// Horizontal position.
        /// </summary>
        [Description("Horizontal position.")]
        [DefaultValue(SeriesEventMarkerHorizontalPosition.SnapToPoints)]
        public SeriesEventMarkerHorizontalPosition HorizontalPosition
        {
            // Returns the horizontal mode that UpdateValuesFromPosition and inbxk branch on.
            get { return m_enumHorizPosition; }

            set
            {
                // No validation is done here, and the cursor it sets overrides the one from
                // VerticalPosition, so whichever of the two properties is set last decides the
                // cursor.
                m_enumHorizPosition = value;
                // Only AtXValue allows free movement; SnapToPoints uses the horizontal-only
                // cursor.
                if (m_enumHorizPosition == SeriesEventMarkerHorizontalPosition.AtXValue)
                {
                    if (qqffk) qqffj = new PointDouble2D(m_dXValue, m_dYValue);
                    m_cursorDragging = System.Windows.Forms.Cursors.SizeAll;
                }
                else m_cursorDragging = MouseCursors.SizeWE;
                xvryd(this, this, 0, "");
            }
        }

        /// <summary>
        /// X value of marker.
        /// </summary>
        [DefaultValue(typeof(double), "0")]
        [Description("X value of marker.")]
        public double XValue
        {
            get
            {
                return m_dXValue;
            }

            set
            {
                bool changed = false;
                // double.Equals treats NaN as equal to NaN, unlike ==. Assigning NaN over NaN
                // therefore counts as no change and raises no event.
                if (!m_dXValue.Equals(value)) changed = true;
                m_dXValue = value;
                // The drag point follows the new X even when the value did not change.
                if (qqffk) qqffj.X = m_dXValue;
                // The event and the xvryd notification happen only on a real change, so setting
                // the same value twice raises one event.
                if (changed)
                {
                    uint iUserData = 0;
                    bool bCancelRendering = false;
                    // Handlers get the new X and the current Y. If a handler sets CancelRendering,
                    // the 32768u flag is put into the user data passed to xvryd.
                    if (PositionChanged != null)
                    {
                        PositionChangedSeriesEventMarkerEventArgs args = new PositionChangedSeriesEventMarkerEventArgs();
                        args.CancelRendering = bCancelRendering;
                        args.Marker = this;
                        args.X = m_dXValue;
                        args.Y = m_dYValue;
                        PositionChanged(this, args);
                        bCancelRendering = args.CancelRendering;
                    }
                    // With no handler attached, bCancelRendering stays false and the user data is
                    // 0.
                    if (bCancelRendering) iUserData |= 32768u;
                    xvryd(this, this, iUserData, "");
                }
            }
        }

        /// <summary>
        /// Y value of marker.
        /// </summary>
        [DefaultValue(typeof(double), "0")]
        [Description("Y value of marker.")]
        public double YValue
        {
            get
            {
                return m_dYValue;
            }

            set
            {
                bool changed = false;
                // The Y setter uses the same change test, drag-point update and event path as the
                // X setter, with the roles of X and Y swapped.
                if (!m_dYValue.Equals(value)) changed = true;
                m_dYValue = value;
                if (qqffk) qqffj.Y = m_dYValue;
                if (changed)
                {
                    uint iUserData = 0;
                    bool bCancelRendering = false;
                    // Handlers always get both coordinates, so they see the pair after this
                    // change.
                    if (PositionChanged != null)
                    {
                        PositionChangedSeriesEventMarkerEventArgs args = new PositionChangedSeriesEventMarkerEventArgs();
                        args.CancelRendering = bCancelRendering;
                        args.Marker = this;
                        args.X = m_dXValue;
                        args.Y = m_dYValue;
                        PositionChanged(this, args);
                        bCancelRendering = args.CancelRendering;
                    }
                    if (bCancelRendering) iUserData |= 32768u;
                    xvryd(this, this, iUserData, "");
                }
            }
        }


        /// <summary>
        /// Set to true on each mouse-move hit test before the base check runs, and cleared when the
        /// base check misses. It is not serialized.
        /// </summary>
        [NonSerialized]
        internal bool hnjvj = true;

        /// <summary>
        /// Pixel X that IsPositionOver compares against for the hollow Y-axis hit band; -1 when not
        /// yet set.
        /// </summary>
        [NonSerialized]
        internal int hnjvi = -1;

        /// <summary>
        /// Cached drawing data. IsPositionOver hit-tests against it, and FreeDrawData(true) and
        /// Dispose release it.
        /// </summary>
        [NonSerialized]
        internal DrawData hnjvg;

        [NonSerialized]
        internal DrawData hnjvh;

        #region overrides

        /// <summary>
        /// Releases this marker's two DrawData objects only when disposeAll is true; otherwise only
        /// the base class's data is freed.
        /// </summary>
        internal override void FreeDrawData(bool disposeAll = false)
        {
            if (disposeAll)
            {
                DrawData.DisposeAndNull(ref hnjvh);
                DrawData.DisposeAndNull(ref hnjvg);
            }
            base.FreeDrawData(disposeAll);
        }

        /// <summary>
        /// Non-serialized fields come back with default values, and their initializers do not run.
        /// This resets hnjvi to -1 rather than leaving it at 0.
        /// </summary>
        [OnDeserialized]
        protected void OnDeserialized(StreamingContext context)
        {
            hnjvi = -1;
        }

        /// <summary>
        /// Checks if mouse is over the black area of the mark.
        /// </summary>
        /// <param name="x">x coordinate in pixels.</param>
        /// <param name="y">y coordinate in pixels.</param>
        /// <param name="useDIP">If true, x and y specify absolute pixels on a display screen.</param>
        public override bool IsPositionOver(int x, int y, bool useDIP = false)
        {
            // Hit test in two stages. The base hit test comes first; then, for hollow Y-axis
            // shapes only, there is a vertical band around pixel hnjvi across the Y axis body, and
            // finally a test against the hnjvg drawing data.
            if (m_userInteractiveDeviceEventType == UserInteractiveDeviceEventType.MouseMove)
            {
                hnjvj = true;
            }
            // A base hit returns at once, leaving hnjvj set to true for mouse moves.
            if (base.IsPositionOver(x, y, useDIP)) 
                return true;

            // Only a mouse move clears hnjvj; other event types leave it as it was.
            if (m_userInteractiveDeviceEventType == UserInteractiveDeviceEventType.MouseMove)
            {
                hnjvj = false;
            }
            //marker bitmap
            if (m_symbol != null && (m_symbol.m_enumShape == SeriesMarkerPointShape.HollowYAxis ||
                    m_symbol.m_enumShape == SeriesMarkerPointShape.HollowYAxisActive))
            {
                //check IsPositionOver Y axis hollow bitmap first
                int iScaleThickness = 0;
                // Half-width of the band is half the major tick length, with a DPI-scaled minimum
                // of 2. For example, a tick length of 10 at DpiXFactor 1.0 gives 5, while a length
                // of 2 gives 1, which is raised to 2.
                if (qqffm != null && qqffm.m_majorTickStyle != null) iScaleThickness = qqffm.m_majorTickStyle.m_iLineLength / 2;
                if (iScaleThickness < 2 * DpiHelper.DpiXFactor) iScaleThickness = (int)(2 * DpiHelper.DpiXFactor);
                
                // Both coordinates are converted together, so the band and the hnjvg test below
                // work in physical pixels.
                if(useDIP)
                {
                    // Both x and y are converted from DIP to pixels here.
                    x = (int)DpiHelper.DipToPx(x, true);
                    y = (int)DpiHelper.DipToPx(y, false);
                }
                // With hnjvi 100 and a half-width of 5, any x from 95 to 105 passes, and y must
                // also be inside the Y axis body.
                if (-iScaleThickness <= hnjvi - x && hnjvi - x <= iScaleThickness)
                {
                    // qqffm is dereferenced here without a null check, so this test expects the Y
                    // axis to be set.
                    RectangleRD rdAxisYBody = qqffm.qqgud;
                    if (rdAxisYBody.Top <= y && y <= rdAxisYBody.Bottom)
                    {
                        return true;
                    }
                }
                // Falls back to testing against the cached drawing data through the chart
                // renderer, when one is available.
                if (ExtensionsClass.xcxeb(qqfed) && qqfed.m_rd != null)
                {
                    return qqfed.m_rd.IsMouseOverDrawData(hnjvg, x, y);
                }
            }
            return false;
        }

        /// <summary>
        /// Handles a pointer event. The base class processes it first; then, during a drag, the
        /// pointer pixel is converted to values, the nearest sample is found, and XValue and YValue
        /// are updated. It returns the base result, or false when the owner or its axes are
        /// missing.
        /// </summary>
        internal override bool vubia(UserInteractiveDeviceEventArgs e, UserInteractiveDeviceEventType type,
            eexej host, bool suppressMoveInGesture, bool gestureIsDrag, bool updateInteractionData)
        {
            // Keeps the values from before the event, so the change check further down can compare
            // against them.
            double xValue = m_dXValue;
            double yValue = m_dYValue;

            // Without an owner series there are no axes to convert with, so nothing is done, not
            // even the base handling.
            if (qqfec == null) return false;
            bool isChanged = base.vubia(e, type, host, suppressMoveInGesture, gestureIsDrag, updateInteractionData);
            SeriesBaseXY liveSeries = (SeriesBaseXY)qqfec;
            // The axes are copied from the live series on every event, so the marker follows the
            // series if the series moves to other axes.
            if (liveSeries.qqffl == null || liveSeries.qqffm == null) return false;
            qqffl = liveSeries.qqffl;
            qqffm = liveSeries.qqffm;

            // At the moment Selecting turns into Drag, a hollow Y-axis marker clears qqftf, and
            // also qqfte in AtXValue mode. inbxj and SetItemDragPosition add these values to the
            // pointer pixel.
            if (qqfes == UserInteractiveObject.InteractionState.Selecting && 
                qqfer == UserInteractiveObject.InteractionState.Drag)
            {
                if (inbxf())
                {
                    if (m_enumHorizPosition == SeriesEventMarkerHorizontalPosition.AtXValue) qqfte = 0;
                    qqftf = 0;
                }
            }

            if (qqfer == UserInteractiveObject.InteractionState.Drag)
            {
                // Gets the current pixel position, either from the drag fields or by converting
                // the stored values.
                inbxj(out int x, out int y);

                //get/find interaction coords X and Y values
                qqffl.mhwpu(x, out double valX, m_bClipInsideGraph);
                qqffm.egjfe(y, out double valY);
                // qqffj keeps the raw pointer position in axis values; UpdateValuesFromPosition
                // reads it later.
                qqffj.X = valX;
                qqffj.Y = valY;
                //find nearest point
                int xAxisScrollMode = qqffl.m_enumScrollMode == XAxisScrollMode.Sweeping ? qqffl.mhwpl(x) : 0;
                // In sweeping mode, mhwpl(x) picks the lookup mode; otherwise 0 is used. If mhwpn
                // finds nothing, the first entry of the list for that mode is tried instead.
                if (!qqffl.mhwpn(x, xAxisScrollMode, out eexgc sample))
                {
                    // Mode 0 uses the olkpl list and mode 1 uses olkpm; an empty list leaves
                    // sample null.
                    if (xAxisScrollMode == 0 && qqffl.qqgto.olkpl.Count > 0) sample = qqffl.qqgto.olkpl[0];
                    else if (xAxisScrollMode == 1 && qqffl.qqgto.olkpm.Count > 0) sample = qqffl.qqgto.olkpm[0];
                }

                // With no sample, values are not updated, and qqfet is raised only if the
                // interaction state changed.
                if (sample == null)
                {
                    qqfet = qqfet || qqfes != qqfer;
                    return isChanged;
                }

                //we can Set XValue and YValue from interacted point
                UpdateValuesFromPosition(sample.acfog, sample.acfoh);

                // After UpdateValuesFromPosition(sample.acfog, sample.acfoh) has rewritten the
                // values, PositionChanged is raised only if X or Y actually moved and the marker
                // is visible.
                if (!m_dXValue.Equals(xValue) || !m_dYValue.Equals(yValue))
                {
                    // A hidden marker still takes the new values, but raises no event.
                    if (m_bVisible)
                    {
                        uint iUserData = 0;
                        bool bCancelRendering = false;
                        // The event gives handlers the updated values and a chance to set
                        // CancelRendering.
                        if (PositionChanged != null)
                        {
                            PositionChangedSeriesEventMarkerEventArgs args = new PositionChangedSeriesEventMarkerEventArgs();
                            args.CancelRendering = bCancelRendering;
                            args.Marker = this;
                            args.X = m_dXValue;
                            args.Y = m_dYValue;
                            PositionChanged(this, args);
                            bCancelRendering = args.CancelRendering;
                        }
                        if (bCancelRendering)
                        {
                            iUserData |= 32768u;
                        }
                        // qqfet is raised unless the handler cancelled rendering.
                        qqfet = qqfet || !bCancelRendering;
                        if (qqfer == UserInteractiveObject.InteractionState.Drag) qqfet = true;
                    }
                    else qqfet = qqfet || qqfes != qqfer;
                }
                else qqfet = qqfet || qqfes != qqfer;
            }

            // Returns the base class's result, not whether this marker's values changed.
            return isChanged;
        }
        #endregion
        #region internal functions
        /// <summary>
        /// Textual representation of this instance.
        /// </summary>
        public override string ToString()
        {
            return "";
        }
        #endregion
        #region coord conversion

        /// <summary>
        /// Writes XValue and YValue from the drag point qqffj. First X is copied in AtXValue mode
        /// and Y in AtYValue mode; then SnapToPoints and TrackSeries overwrite X and Y from the
        /// nearest series point. The series types checked are FreeformPointLineSeries,
        /// LiteFreeformLineSeries and IDataReader; any other type keeps the copied values.
        /// </summary>
        private void UpdateValuesFromPosition(double rangeMin, double rangeMax)
        {
            //X value - we obtain this from given coordinate in the pixels
            if (m_enumHorizPosition == SeriesEventMarkerHorizontalPosition.AtXValue) m_dXValue = qqffj.X;
            //Y value - we do not have complete data binding in pixels-to-Yvalues, so we try use this:
            if (m_enumVertPosition == SeriesEventMarkerVerticalPosition.AtYValue) m_dYValue = qqffj.Y;
            // This second stage runs only when at least one coordinate is bound to series data.
            if (m_enumHorizPosition == SeriesEventMarkerHorizontalPosition.SnapToPoints ||
                m_enumVertPosition == SeriesEventMarkerVerticalPosition.TrackSeries)
            {
                // Freeform series are checked first; their points live in one of two arrays,
                // depending on m_pointsType.
                if (qqfec is FreeformPointLineSeries)
                {
                    FreeformPointLineSeries fplq = qqfec as FreeformPointLineSeries;
                    // In AtXValue mode the horizontalOnly flag is passed as true.
                    LineSeriesCoordinateSolveResult fpilr = SolveNearestFreeformPoint(rangeMin, rangeMax, fplq,
                        m_enumHorizPosition == SeriesEventMarkerHorizontalPosition.AtXValue);
                    // If no point is found, the values copied in the first stage are kept.
                    if (fpilr.SolveStatus == LineSeriesSolveStatus.OK)
                    {
                        if (fplq.m_pointsType == SeriesPointsType.PointXY)
                        {
                            if (m_enumHorizPosition == SeriesEventMarkerHorizontalPosition.SnapToPoints)
                                m_dXValue = fplq.m_aPoints[fpilr.MinIndex].X;
                            if (m_enumVertPosition == SeriesEventMarkerVerticalPosition.TrackSeries)
                                m_dYValue = fplq.m_aPoints[fpilr.MinIndex].Y;
                        }
                        else
                        {
                            if (m_enumHorizPosition == SeriesEventMarkerHorizontalPosition.SnapToPoints)
                                m_dXValue = fplq.m_aPointsWithErrors[fpilr.MinIndex].X;
                            if (m_enumVertPosition == SeriesEventMarkerVerticalPosition.TrackSeries)
                                m_dYValue = fplq.m_aPointsWithErrors[fpilr.MinIndex].Y;
                        }
                    }
                }
                else if (qqfec is LiteFreeformLineSeries)
                {
                    LiteFreeformLineSeries flfls = qqfec as LiteFreeformLineSeries;
                    LineSeriesCoordinateSolveResult fpilr = SolveNearestLiteFreeformPoint(rangeMin, rangeMax, flfls,
                        m_enumHorizPosition == SeriesEventMarkerHorizontalPosition.AtXValue);
                    // LiteFreeformLineSeries points are read through its indexer at the solved
                    // index.
                    if (fpilr.SolveStatus == LineSeriesSolveStatus.OK)
                    {
                        if (m_enumHorizPosition == SeriesEventMarkerHorizontalPosition.SnapToPoints)
                            m_dXValue = flfls[fpilr.MinIndex].X;
                        if (m_enumVertPosition == SeriesEventMarkerVerticalPosition.TrackSeries)
                            m_dYValue = flfls[fpilr.MinIndex].Y;
                    }
                }
                else if (qqfec is IDataReader)
                {
                    // -1 means no sample; the check at the end leaves the values unchanged then.
                    int iNearestSample = -1;
                    IDataReader idr = qqfec as IDataReader;
                    // For SampleDataSeries, hiedp gives an index and the next sample is chosen if
                    // it is closer. For example, with samples at X 0, 1 and 2 and a drag X of 1.7,
                    // if hiedp returns 1, then |1.7-2| = 0.3 is less than |1.7-1| = 0.7, so index
                    // 2 is used.
                    if (qqfec is SampleDataSeries)
                    {
                        SampleDataSeries sampleDataSeries = qqfec as SampleDataSeries;
                        iNearestSample = sampleDataSeries.hiedp(qqffj.X);
                        // The bound check on qqfqo keeps idx+1 from reading past the last sample.
                        if (iNearestSample + 1 < sampleDataSeries.qqfqo &&
                            Math.Abs(qqffj.X - idr.uxrww(iNearestSample + 1)) < Math.Abs(qqffj.X - idr.uxrww(iNearestSample)))
                            iNearestSample++;
                    }
                    else iNearestSample = SeriesBaseXY.qqhft(idr, qqffj.X, idr.uxrwy());
                    // Any other IDataReader uses qqhft on the same X; only a non-negative index
                    // updates the values.
                    if (0 <= iNearestSample)
                    {
                        if (m_enumHorizPosition == SeriesEventMarkerHorizontalPosition.SnapToPoints)
                            m_dXValue = idr.uxrww(iNearestSample);
                        if (m_enumVertPosition == SeriesEventMarkerVerticalPosition.TrackSeries)
                            m_dYValue = idr.uxrwx(iNearestSample);
                    }
                }
            }
        }

        /// <summary>
        /// Finds the freeform point nearest to a probe pixel. The result starts as NoPointsFound,
        /// with MinIndex -1 and float.MinValue coordinates, so callers can test SolveStatus alone.
        /// </summary>
        private LineSeriesCoordinateSolveResult SolveNearestFreeformPoint(double rangeMin, double rangeMax, FreeformPointLineSeries ownerSeries,
            bool horizontalOnly)
        {
            LineSeriesCoordinateSolveResult res = new LineSeriesCoordinateSolveResult();
            res.CoordBottom = res.CoordTop = float.MinValue;
            res.MinIndex = -1;
            res.NearestX = float.MinValue;
            res.PointCount = 0;
            res.SolveStatus = LineSeriesSolveStatus.NoPointsFound;

            double lshorMinX, lshorMaxX;
            int iMinIndex;
            int xCoord, yCoord;
            // With qqffk set, the probe comes from the drag point qqffj. When wxpmh is true for
            // either coordinate, it comes from the raw pixel fields instead.
            if (qqffk)
            {
                // Both coordinates must pass the wxpmh test before axis conversion is used;
                // otherwise the pixel sums below apply.
                if (!ChartTools.wxpmh(qqffj.X) && !ChartTools.wxpmh(qqffj.Y))
                {
                    xCoord = (int)ownerSeries.qqffl.mhwpt(qqffj.X, rangeMin, rangeMax);
                    yCoord = (int)ownerSeries.qqffm.ValueToCoord(qqffj.Y, false);
                }
                else
                {
                    xCoord = qqfew + qqffa;
                    yCoord = qqfex + qqffb;
                }
            }
            else
            {
                // Without qqffk, the probe is the stored X and Y converted to pixels through the
                // owner series' axes.
                xCoord = (int)ownerSeries.qqffl.mhwpt(m_dXValue, rangeMin, rangeMax);
                yCoord = (int)ownerSeries.qqffm.ValueToCoord(m_dYValue, false);
            }
            // On success, the second out value is converted with the Y axis into CoordTop and
            // CoordBottom, and the first with the X axis into NearestX.
            if (ownerSeries.ycggg(xCoord, yCoord, out lshorMinX, out lshorMaxX,
                out iMinIndex, false, horizontalOnly))
            {
                res.CoordBottom = res.CoordTop
                    = ownerSeries.qqffm.ValueToCoord(lshorMaxX, false);
                res.MinIndex = iMinIndex;
                res.NearestX = ownerSeries.qqffl.mhwpt(lshorMinX, rangeMin, rangeMax);
                res.PointCount = 1;
                res.SolveStatus = LineSeriesSolveStatus.OK;
            }
            return res;
        }

        /// <summary>
        /// Same probe choice and result layout as SolveNearestFreeformPoint; the nearest sample
        /// comes from SolveNearestSampleByCoord.
        /// </summary>
        private LineSeriesCoordinateSolveResult SolveNearestLiteFreeformPoint(double rangeMin, double rangeMax, LiteFreeformLineSeries ownerSeries, 
            bool horizontalOnly)
        {
            LineSeriesCoordinateSolveResult res = new LineSeriesCoordinateSolveResult();
            res.CoordBottom = res.CoordTop = float.MinValue;
            res.MinIndex = -1;
            res.NearestX = float.MinValue;
            res.PointCount = 0;
            res.SolveStatus = LineSeriesSolveStatus.NoPointsFound;

            double lshorMinX, lshorMaxX;
            int iMinIndex;
            int xCoord, yCoord;
            if (qqffk)
            {
                if (!ChartTools.wxpmh(qqffj.X) && !ChartTools.wxpmh(qqffj.Y))
                {
                    xCoord = (int)ownerSeries.qqffl.mhwpt(qqffj.X, rangeMin, rangeMax);
                    yCoord = (int)ownerSeries.qqffm.ValueToCoord(qqffj.Y, false);
                }
                else
                {
                    xCoord = qqfew + qqffa;
                    yCoord = qqfex + qqffb;
                }
            }
            else
            {
                xCoord = (int)ownerSeries.qqffl.mhwpt(m_dXValue, rangeMin, rangeMax);
                yCoord = (int)ownerSeries.qqffm.ValueToCoord(m_dYValue, false);
            }
            // A false return leaves the NoPointsFound result from the start.
            if (ownerSeries.SolveNearestSampleByCoord(xCoord, yCoord, out lshorMinX, out lshorMaxX,
                out iMinIndex))
            {
                res.CoordBottom = res.CoordTop
                    = ownerSeries.qqffm.ValueToCoord(lshorMaxX, false);
                res.MinIndex = iMinIndex;
                res.NearestX = ownerSeries.qqffl.mhwpt(lshorMinX, rangeMin, rangeMax);
                res.PointCount = 1;
                res.SolveStatus = LineSeriesSolveStatus.OK;
            }
            return res;
        }

        /// <summary>
        /// Returns the marker's current pixel position. With qqffk set, it is the pixel fields plus
        /// the qqfte and qqftf offsets; otherwise the stored values are converted through the axes.
        /// </summary>
        internal void inbxj(out int x, out int y)
        {
            if (qqffk)
            {
                x = qqfew + qqfte + qqffa;
                y = qqfex + qqftf + qqffb;
            }
            else
            {
                // qqffl and qqffm must be set here; vubia copies them from the series before
                // calling this.
                x = (int)qqffl.mhwpr(m_dXValue);
                y = (int)qqffm.egjfl(m_dYValue);
            }
        }
        #endregion

        #region drag position handling

        /// <summary>
        /// Turns a drag pixel into axis values in qqffj only. XValue and YValue are not changed
        /// here; vubia does that through UpdateValuesFromPosition.
        /// </summary>
        protected override void SetItemDragPosition(int x, int y, bool FinalPosition)
        {
            if (ExtensionsClass.xcxeb(qqfed) && qqfed.m_viewXY != null)
            {
                AxisX marX = qqffl;
                AxisY marY = qqffm;
                ViewXY vi = qqfed.m_viewXY;
                // When the axes were never set, for example when called without a pointer update,
                // they are taken from the owner series. If the series still has none, the method
                // returns without changing anything.
                if (qqffl == null || qqffm == null)
                {
                    //Check (in case it was called w/o mouse pos update, e.g. when move the bunch of annotations)
                    if (qqfec is SeriesBaseXY)
                    {
                        SeriesBaseXY serie = qqfec as SeriesBaseXY;
                        marX = qqffl = serie.qqffl;
                        marY = qqffm = serie.qqffm;
                        if (marX == null) return;
                        if (marY == null) return;
                    }
                }

                if (marX != null && marY != null)
                {
                    // The qqfte and qqftf offsets are added to the pointer pixel before
                    // conversion, the same way inbxj adds them.
                    marX.mhwpu(x + qqfte, out double valX, m_bClipInsideGraph);
                    int y1 = y + qqftf;
                    // With clipping on, Y is clamped between the top margin and dsuyz minus the
                    // bottom margin. For example, with a top margin of 30, dsuyz of 400 and a
                    // bottom margin of 50, y1 is kept in 30..350.
                    if (m_bClipInsideGraph)
                    {
                        if (y1 < vi.m_iMarginTop) y1 = vi.m_iMarginTop;
                        else if (qqfed.dsuyz - vi.m_iMarginBottom < y1) y1 = qqfed.dsuyz - vi.m_iMarginBottom;
                    }
                    marY.egjfe(y1, out double valY);
                    // A new point replaces qqffj, so readers holding the earlier value are not
                    // affected.
                    qqffj = new PointDouble2D(valX, valY);
                }
            }
        }
        #endregion
        /// <summary>
        /// Returns the owner series. The direct cast throws InvalidCastException if the owner is
        /// some other type, and returns null when there is no owner.
        /// </summary>
        public SeriesBaseXY GetOwnerSeries()
        {
            return (SeriesBaseXY)qqfec;
        }

        /// <summary>
        /// Works out where to draw the marker. It returns false to skip drawing when the marker is
        /// hidden, belongs to another X axis, has an X (or an AtYValue Y) rejected by wxpmh, or is
        /// clipped by mhwqv. Otherwise it fills coordX, coordY and coordY2 and returns true.
        /// </summary>
        internal bool inbxk(onyav getTrackCoord, ViewXY view, SeriesBaseXY ownerSeries,
            AxisX XAxis, double rangeMin, double rangeMax, int viewPortXStart, int viewPortXEnd, int sizeXEffective,
            float minRendAreaX, float maxRendAreaX, float yAxisTop, float yAxisHeight, double visibleRangeMin, double visibleRangeMax,
            double interval, bool intervalSet, ref bool firstMarkFinished, ref bool pointFound,
            out bool isRange, out float coordX, out float coordY, out float coordY2
            )
        {
            // Outputs start at float.MinValue, so a caller can spot coordinates that were never
            // set.
            isRange = false;
            coordX = coordY = coordY2 = float.MinValue;
            if (!m_bVisible) return false;
            if (ownerSeries.qqffl != XAxis) return false;
            // Checks for a usable X come before any axis work; the clipping test through mhwqv
            // follows.
            if (ChartTools.wxpmh(m_dXValue)) return false;
            if (m_enumVertPosition == SeriesEventMarkerVerticalPosition.AtYValue && ChartTools.wxpmh(m_dYValue)) return false;
            //check clipping
            if (!AxisX.mhwqv(XAxis, viewPortXStart, m_dXValue, m_bClipInsideGraph)) return false;

            // The axes are refreshed from the series that is being rendered.
            qqffl = ownerSeries.qqffl;
            qqffm = ownerSeries.qqffm;
            LineSeriesCoordinateSolveResult res;
            res = new LineSeriesCoordinateSolveResult();
            res.SolveStatus = LineSeriesSolveStatus.NoPointsFound;
            res.CoordTop = res.CoordBottom = res.NearestX = float.MinValue;
            //real position in pixels horizontally
            bool ownerSeriesTrackable;
            bool isHighLowSeries;
            bool pointSolved = false;
            // In SnapToPoints mode the nearest point is solved first. The result is then reused by
            // the TrackSeries branch below, so a freeform series is not solved twice.
            if (m_enumHorizPosition == SeriesEventMarkerHorizontalPosition.SnapToPoints)
            {
                double snappedX = 0;
                if (qqfec is FreeformPointLineSeries)
                {
                    res = SolveNearestFreeformPoint(rangeMin, rangeMax, qqfec as FreeformPointLineSeries, false);
                }
                else if (qqfec is LiteFreeformLineSeries)
                {
                    res = SolveNearestLiteFreeformPoint(rangeMin, rangeMax, qqfec as LiteFreeformLineSeries, false);
                }
                else
                {
                    int idx = 0;
                    res = new LineSeriesCoordinateSolveResult();
                    // IDataReader series snap the X to the nearest sample by the same
                    // nearest-neighbor rule as UpdateValuesFromPosition, and take that sample's Y
                    // pixel as CoordTop.
                    if (qqfec is IDataReader)
                    {
                        IDataReader idr = qqfec as IDataReader;
                        //set the position to the actual mouse position value (X)
                        
                        if (qqfec is SampleDataSeries)
                        {
                            SampleDataSeries sampleDataSeries = qqfec as SampleDataSeries;
                            idx = sampleDataSeries.hiedp(m_dXValue);
                            if (idx + 1 < sampleDataSeries.qqfqo)
                            {
                                double xx = idr.uxrww(idx + 1);
                                if (Math.Abs(m_dXValue - xx) < Math.Abs(m_dXValue - idr.uxrww(idx))) idx++;
                            }
                        }
                        else idx = SeriesBaseXY.qqhft(idr, m_dXValue, idr.uxrwy());
                        if (0 <= idx)
                        {
                            snappedX = idr.uxrww(idx);
                            res.CoordTop = res.CoordBottom = ownerSeries.qqffm.egjfl(
                                idr.uxrwx(idx));
                        }
                        else res.SolveStatus = LineSeriesSolveStatus.NoPointsFound;
                    }
                    // A negative index means no sample was found, and the marker is not drawn.
                    if (0 <= idx)
                    {
                        res.MinIndex = idx;
                        res.NearestX = XAxis.mhwpt(snappedX, rangeMin, rangeMax);
                        res.PointCount = 1;
                        res.SolveStatus = LineSeriesSolveStatus.OK;
                    }
                    else return false;
                }
                // The snapped pixel X is used only when viewPortXStart is 0 and viewPortXEnd is 1;
                // otherwise coordX is computed from the stored X by mhwps.
                if (res.SolveStatus == LineSeriesSolveStatus.OK &&
                    viewPortXStart == 0 && viewPortXEnd == 1)
                {
                    //if clipped - check if marker is in boundaries
                    coordX = res.NearestX;
                    // With clipping on, the marker is drawn if its center lies inside the area in
                    // scrolling mode, or if any part of the symbol width overlaps it. For example,
                    // with a width of 10 and minRendAreaX of 50, coordX 46 passes because 46+5 >=
                    // 50.
                    if (!m_bClipInsideGraph ||
                           (XAxis.m_enumScrollMode == XAxisScrollMode.Scrolling && minRendAreaX <= coordX && coordX < maxRendAreaX) ||
                           (minRendAreaX <= coordX + rbnro.yddpj / 2 && coordX - rbnro.yddpj / 2 <= maxRendAreaX))
                    {
                        // While qqffk is set, the drag point's X follows the snapped sample, so
                        // later drags start from the point.
                        if (qqffk )
                        {
                            if (qqfec is FreeformPointLineSeries)
                            {
                                FreeformPointLineSeries fp = qqfec as FreeformPointLineSeries;
                                if (fp.m_pointsType == SeriesPointsType.PointXY)
                                    qqffj.X = fp.m_aPoints[res.MinIndex].X;
                                else qqffj.X = fp.m_aPointsWithErrors[res.MinIndex].X;
                            }
                            else
                                qqffj.X = snappedX;
                        }
                    }
                    else return false;
                }
                else coordX = (float)XAxis.mhwps(rangeMin, visibleRangeMax, interval, m_dXValue, visibleRangeMin,
                    sizeXEffective, minRendAreaX, maxRendAreaX);
            }
            else
                coordX = (float)XAxis.mhwps(rangeMin, visibleRangeMax, interval, m_dXValue, visibleRangeMin, 
                    sizeXEffective, minRendAreaX, maxRendAreaX);

            // Both flags are computed once for the vertical switch and the drag-point update at
            // the end.
            ownerSeriesTrackable = ownerSeries is ITrackable;
            isHighLowSeries = ownerSeries is HighLowSeriesBase;
            switch (m_enumVertPosition)
            {
                case SeriesEventMarkerVerticalPosition.TrackSeries:
                    // Freeform series reuse the snapped result when one exists; otherwise they
                    // solve now. useBaseInterval is true only for AtXValue, a visible line and a
                    // hollow Y-axis symbol.
                    if (ownerSeries is FreeformPointLineSeries)
                    {
                        FreeformPointLineSeries fplq = ownerSeries as FreeformPointLineSeries;
                        bool useBaseInterval = m_enumHorizPosition == SeriesEventMarkerHorizontalPosition.AtXValue &&
                                               fplq.m_bLineVisible &&
                                                m_symbol != null && (m_symbol.m_enumShape == SeriesMarkerPointShape.HollowYAxis ||
                                                m_symbol.m_enumShape == SeriesMarkerPointShape.HollowYAxisActive);
                        // Solving is skipped when the SnapToPoints stage has already produced an
                        // OK result.
                        if (res.SolveStatus != LineSeriesSolveStatus.OK)
                            res = SolveNearestFreeformPoint(rangeMin, rangeMax, fplq, useBaseInterval);
                        if (res.SolveStatus == LineSeriesSolveStatus.OK)
                        {
                            if (m_enumHorizPosition == SeriesEventMarkerHorizontalPosition.SnapToPoints)
                                coordX = res.NearestX;
                            coordY = res.CoordTop;
                        }
                    }
                    else if (ownerSeries is LiteFreeformLineSeries)
                    {
                        // LiteFreeformLineSeries follows the same rules, but takes the series' own
                        // visibility instead of line visibility.
                        LiteFreeformLineSeries ffls = ownerSeries as LiteFreeformLineSeries;
                        bool useBaseInterval = m_enumHorizPosition == SeriesEventMarkerHorizontalPosition.AtXValue &&
                                               ffls.m_bVisible &&
                                                m_symbol != null && (m_symbol.m_enumShape == SeriesMarkerPointShape.HollowYAxis ||
                                                m_symbol.m_enumShape == SeriesMarkerPointShape.HollowYAxisActive);
                        if (res.SolveStatus != LineSeriesSolveStatus.OK)
                            res = SolveNearestLiteFreeformPoint(rangeMin, rangeMax, ffls, useBaseInterval);
                        if (res.SolveStatus == LineSeriesSolveStatus.OK)
                        {
                            if (m_enumHorizPosition == SeriesEventMarkerHorizontalPosition.SnapToPoints)
                                coordX = res.NearestX;
                            coordY = res.CoordTop;
                        }
                    }
                    //old interface ones
                    else if (ownerSeriesTrackable)
                    {
                        // Trackable series ask the getTrackCoord delegate at coordX, as long as
                        // clipping is off or X is inside the range. Otherwise the last solved Y in
                        // hnjvf is reused.
                        if (!m_bClipInsideGraph || (m_dXValue >= rangeMin && m_dXValue <= rangeMax))
                        {
                            if (!pointSolved)
                                res = getTrackCoord(coordX, viewPortXStart, -1);
                            if (res.SolveStatus == LineSeriesSolveStatus.OK)
                            {
                                // High-low series take the top; other series take the midpoint.
                                // For example, CoordTop 100 and CoordBottom 120 give 110.
                                if (isHighLowSeries)
                                    coordY = res.CoordTop;
                                else
                                    coordY = (res.CoordTop + res.CoordBottom) / 2;
                                // This Y is remembered so an out-of-range X can reuse it on later
                                // calls.
                                hnjvf = coordY;
                            }
                        }
                        else coordY = hnjvf;
                        // Reports through the ref flag that the first mark is done when an
                        // interval is set.
                        if (intervalSet)
                        {
                            firstMarkFinished = true;
                        }
                    }
                    else
                    {
                        // Series that cannot be tracked get zero coordinates, and pointFound is
                        // reported as true.
                        coordY = coordY2 = 0;
                        coordX = 0;
                        pointFound = true;
                    }
                    // Hollow Y-axis markers on point-line series refine Y: high-low series through
                    // lgyar, freeform series from CoordBottom, and others through ycggo.
                    if (ownerSeries is PointLineSeriesBase && inbxf())
                    {
                        //find best Y coord, correct X to the Y coord
                        if (res.SolveStatus != LineSeriesSolveStatus.OK && !(ownerSeries is FreeformPointLineSeries)) 
                            res = getTrackCoord(coordX, viewPortXStart, -1);
                        if (res.SolveStatus == LineSeriesSolveStatus.OK)
                        {
                            // SnapToPoints uses the solved pixel X; AtXValue keeps the computed
                            // coordX.
                            float interceptX = m_enumHorizPosition == SeriesEventMarkerHorizontalPosition.SnapToPoints ? res.NearestX : coordX;
                            coordX = interceptX;
                            float trackX = coordX;
                            if (ownerSeries is HighLowSeriesBase)
                            {
                                (ownerSeries as HighLowSeriesBase).lgyar(ref trackX, res, true, ref coordY, ref coordY2,
                                    rangeMin, rangeMax);
                                coordY = coordY2;
                                isRange = coordY2 != coordY;
                            }
                            else if (ownerSeries is FreeformPointLineSeries)
                            {
                                coordY = res.CoordBottom;
                            }
                            else coordY = ownerSeries.ycggo(
                                    ref trackX, false, res, new DigitalLineSeriesCoordinateSolveResult(),
                                    m_enumVertPosition == SeriesEventMarkerVerticalPosition.TrackSeries, rangeMin, rangeMax);
                        }
                    }
                    break;
                // A fixed Y value is converted through the Y axis.
                case SeriesEventMarkerVerticalPosition.AtYValue:
                    coordY = qqffm.egjfl(m_dYValue);
                    break;
                // The Y pixel of value 0 on the Y axis.
                case SeriesEventMarkerVerticalPosition.ZeroLevel:
                    coordY = qqffm.egjfl(0);
                    break;
                case SeriesEventMarkerVerticalPosition.YAxisTop:
                    coordY = yAxisTop;
                    break;
                // Positions relative to the Y axis. For example, with yAxisTop 40 and yAxisHeight
                // 200, the center is 140 and the bottom is 240.
                case SeriesEventMarkerVerticalPosition.YAxisCenter:
                    coordY = yAxisTop + yAxisHeight / 2;
                    break;
                case SeriesEventMarkerVerticalPosition.YAxisBottom:
                    coordY = yAxisTop + yAxisHeight;
                    break;
                // An unknown mode falls back to the Y axis center.
                default:
                    coordY = yAxisTop + yAxisHeight / 2;
                    break;
            }
            // With qqffk set, Y is taken from the drag point for AtYValue, or when the owner is
            // neither trackable nor freeform, so the marker stays under the pointer. Otherwise
            // qqffj is rebuilt from the final pixels for the next drag.
            if (qqffk)
            {
                //correct marker to current location
                if ((!ownerSeriesTrackable && !(ownerSeries is FreeformPointLineSeries)) || m_enumVertPosition == SeriesEventMarkerVerticalPosition.AtYValue)
                    coordY = qqffm.egjfl(qqffj.Y);
            }
            else
            {
                XAxis.mhwpu((int)coordX, out double valX, m_bClipInsideGraph);
                qqffm.egjfe(coordY, out double valY);
                qqffj = new PointDouble2D(valX, valY);
            }
            //apply offset
            if (m_offset != null)
            {
                // The offset is added after qqffj is updated, so the drag point never includes it.
                coordX = coordX + m_offset.m_iX;
                coordY = coordY + m_offset.m_iY;
                coordY2 = coordY2 + m_offset.m_iY;
            }
            // qqfet is cleared once a position has been resolved.
            qqfet = false;

            return true;
        }
    }
}
