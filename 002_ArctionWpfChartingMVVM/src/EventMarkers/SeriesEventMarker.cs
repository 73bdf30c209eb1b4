/*
 * A chart marker that attaches to an XY series and is placed by an X value plus a vertical rule: a
 * fixed Y, tracking the series, the zero level, or the top, center or bottom of the Y-axis area. X
 * can optionally snap to the nearest data point. Change callbacks copy the dependency properties
 * (VerticalPosition, HorizontalPosition, XValue, YValue, Symbol) into internal fields and then
 * invalidate the series and control; rendering and dragging read those fields. During a mouse
 * drag, AdjustMousePos turns pixel positions into axis values in m_axisPos_PX, and
 * SolveSeriesPositionData turns those into new X/Y values and raises PositionChanged. At render
 * time Solve turns the values back into pixel coordinates and returns false when the marker should
 * not be drawn.
 */
using Arction.RenderingDefinitions;
using LightningChart;
using System.Windows;
using Arction.RenderingEngine;
using System;
using System.ComponentModel;
using Arction.Wpf.ChartingMVVM.Axes;
using Arction.Wpf.ChartingMVVM.SeriesXY;
using Arction.Wpf.ChartingMVVM.TypeConverters;
using Arction.Wpf.ChartingMVVM.Views.ViewXY;
using System.Windows.Media;
using Arction.Wpf.ChartingMVVM.Titles;

namespace Arction.Wpf.ChartingMVVM.EventMarkers
{
    /// <summary>
    /// Event marker that can be attached to some series.
    /// </summary>
    [Serializable()]
    [Description("Event marker that can be attached to a series.")]
    [TypeConverterAttribute(typeof(GeneralTypeConverter))]
    public class SeriesEventMarker : EventMarkerCommonBase<SeriesMarkerPointShapeStyle>
    {
        /// <summary>
        /// Last Y pixel coordinate solved from a trackable series in Solve. It is reused as the
        /// marker's Y when clipping is on and the X value lies outside the visible range, so the
        /// marker keeps its last tracked height.
        /// </summary>
        [NonSerialized]
        internal float m_fPointVerticalPosition;

        /// <summary>
        /// Internal copy of XValue, written by OnXValuePropertyChanged and by drag solving; unlike
        /// the fields marked NonSerialized it is kept when the object is serialized. Render and
        /// hit-test code read this field, not the dependency property.
        /// </summary>
        internal double m_dXValue;
        /// <summary>
        /// Internal copy of YValue; it sets the drawn position only when VerticalPosition is
        /// AtYValue, otherwise tracking overwrites it or the vertical rule ignores it.
        /// </summary>
        internal double m_dYValue;

        /// <summary>
        /// Draw data for the marker, released in Dispose and FreeDrawData and handed to the
        /// renderer's hit test in IsPositionOver for the HollowYAxis shapes.
        /// </summary>
        [NonSerialized]
        internal DrawData m_drawData;
        /// <summary>
        /// Second draw data object, released together with m_drawData in Dispose and FreeDrawData.
        /// </summary>
        [NonSerialized]
        internal DrawData m_drawDataAngleLabel;

        /// <summary>
        /// Compared against the mouse X pixel in IsPositionOver's HollowYAxis hit test; holds -1
        /// until assigned.
        /// </summary>
        [NonSerialized]
        internal int m_pointVerticalPosition = -1;
        /// <summary>
        /// Starts true; on mouse-move events IsPositionOver sets it true before the base hit test
        /// and back to false when the base test misses.
        /// </summary>
        [NonSerialized]
        internal bool m_bHasUsedNoUIThreadRendering2 = true;

        #region User settable properties
        
        /// <summary>
        /// Field mirror of VerticalPosition, written only by its change callback and the full
        /// constructor. It chooses the drag cursor in Init and the branch Solve takes for Y.
        /// </summary>
        internal SeriesEventMarkerVerticalPosition m_enumVertPosition = SeriesEventMarkerVerticalPosition.AtYValue;

        /// <summary>
        /// Gets or sets vertical position. This is a dependency property.
        /// </summary>
        [Description("Gets or sets vertical position. This is a dependency property.")]
        [DefaultValue(SeriesEventMarkerVerticalPosition.AtYValue)]
        public SeriesEventMarkerVerticalPosition VerticalPosition
        {
            get
            {
                return ((SeriesEventMarkerVerticalPosition)GetValue(SeriesEventMarker.VerticalPositionProperty));
            }
            set
            {
                SetValue(SeriesEventMarker.VerticalPositionProperty, value);
            }
        }

        /// <summary>
        /// Identifies the <see cref="SeriesEventMarker.VerticalPosition"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty VerticalPositionProperty =
                    DependencyProperty.Register("VerticalPosition", typeof(SeriesEventMarkerVerticalPosition), typeof(SeriesEventMarker),
                        new PropertyMetadata(SeriesEventMarkerVerticalPosition.AtYValue, OnVerticalPositionPropertyChanged));

        /// <summary>
        /// Applies a new VerticalPosition to the field. TrackSeries is refused when an owner exists
        /// that is neither ITrackable nor a FreeformPointLineSeries. In that case a warning goes
        /// out through the model if one is attached, and the field keeps its previous value while
        /// the dependency property holds the new one. Accepted values update the drag cursor and
        /// request a redraw.
        /// </summary>
        internal static void OnVerticalPositionPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs changedEvent)
        {
            SeriesEventMarker owner = (SeriesEventMarker)d;
            SeriesEventMarkerVerticalPosition value = (SeriesEventMarkerVerticalPosition)changedEvent.NewValue;

            // Does nothing when the field already holds the value, which is what happens when the
            // full constructor pushes its fields into the properties with SetCurrentValue.
            if (owner.m_enumVertPosition != value)
            {
                // With no owner the TrackSeries check is not applied, so any value is accepted.
                if (owner.m_owner != null &&
                    !(owner.m_owner is ITrackable) && !(owner.m_owner is FreeformPointLineSeries) &&
                    value == SeriesEventMarkerVerticalPosition.TrackSeries)
                {
                    if (owner.m_model != null)
                        owner.m_model.SendMessageToUser(MessageSeverity.Warning, MessageType.InvalidPropertySetting, owner, "Marker vertical position setting AtYValue, or attached series must be FreeformPointLineSeries or implement ITrackable interface.", "", true, null);
                }
                else
                {
                    owner.m_enumVertPosition = (SeriesEventMarkerVerticalPosition)value;

                    // A marker at a fixed Y can be dragged in both directions (SizeAll); any other
                    // vertical rule computes Y itself, so only horizontal dragging is offered
                    // (SizeWE).
                    if (owner.m_enumVertPosition == SeriesEventMarkerVerticalPosition.AtYValue)
                    {
                        // When position data has been synced from mouse interaction, m_axisPos_PX
                        // is reset to the stored X and Y, so the next Solve places the marker at
                        // those values.
                        if (owner.m_bHasSyncedPositionData)
                            owner.m_axisPos_PX = new PointDouble2D(owner.m_dXValue, owner.m_dYValue);
                        owner.m_cursorDragging = MouseCursors.SizeAll;
                    }
                    else
                        owner.m_cursorDragging = MouseCursors.SizeWE;

                    // Requests a redraw of the owning series and the control; the first argument
                    // carries cancel flags, none here.
                    owner.InvalidateSeriesAndControl(0, null);
                }
            }
        }

        /// <summary>
        /// Field mirror of HorizontalPosition, written by its change callback; with SnapToPoints,
        /// drag solving and Solve replace X with the nearest sample's X.
        /// </summary>
        internal SeriesEventMarkerHorizontalPosition m_enumHorizPosition;

        /// <summary>
        /// Gets or sets horizontal position. This is a dependency property.
        /// </summary>
        [Description("Gets or sets horizontal position. This is a dependency property.")]
        [DefaultValue(SeriesEventMarkerHorizontalPosition.SnapToPoints)]
        public SeriesEventMarkerHorizontalPosition HorizontalPosition
        {
            get
            {
                return (SeriesEventMarkerHorizontalPosition)GetValue(SeriesEventMarker.HorizontalPositionProperty);
            }
            set
            {
                SetValue(SeriesEventMarker.HorizontalPositionProperty, value);
            }
        }

        /// <summary>
        /// Identifies the <see cref="SeriesEventMarker.HorizontalPosition"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty HorizontalPositionProperty =
            DependencyProperty.Register("HorizontalPosition", typeof(SeriesEventMarkerHorizontalPosition), typeof(SeriesEventMarker),
                new PropertyMetadata(SeriesEventMarkerHorizontalPosition.SnapToPoints, OnHorizontalPositionPropertyChanged));

        /// <summary>
        /// Copies the new HorizontalPosition into the field; unlike the vertical setting, every
        /// value is accepted. AtXValue resyncs m_axisPos_PX from the stored values when position
        /// data is synced and sets the SizeAll cursor; other values set SizeWE, overwriting the
        /// cursor the vertical setting chose.
        /// </summary>
        internal static void OnHorizontalPositionPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs changedEvent)
        {
            SeriesEventMarker owner = (SeriesEventMarker)d;
            SeriesEventMarkerHorizontalPosition value = (SeriesEventMarkerHorizontalPosition)changedEvent.NewValue;

            if (owner.m_enumHorizPosition != value)
            {
                owner.m_enumHorizPosition = (SeriesEventMarkerHorizontalPosition)value;

                if (owner.m_enumHorizPosition == SeriesEventMarkerHorizontalPosition.AtXValue)
                {
                    if (owner.m_bHasSyncedPositionData)
                        owner.m_axisPos_PX = new PointDouble2D(owner.m_dXValue, owner.m_dYValue);
					owner.m_cursorDragging = MouseCursors.SizeAll;
                }
                else
                    owner.m_cursorDragging = MouseCursors.SizeWE;

                owner.InvalidateSeriesAndControl(0, null);
            }
        }

        /// <summary>
        /// Event for informing that X or Y value has been changed.
        /// </summary>
        [Description("Event marker X or Y value has been changed.")]
        public event PositionChangedEventHandler PositionChanged;

        /// <summary>
        ///   The delegate to use for handlers that receive the PositionChanged event.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        [Description("The delegate to use for handlers that receive the PositionChanged event.")]
        public delegate void PositionChangedEventHandler(object sender, PositionChangedSeriesEventMarkerEventArgs e);

        /// <summary>
        /// Gets or sets X value of marker. This is a dependency property.
        /// </summary>
        [Description("Gets or sets X value of marker. This is a dependency property.")]
        [DefaultValue(typeof(double), "0")]
        public double XValue
        {
            get
            {
                return (double)GetValue(SeriesEventMarker.XValueProperty);
            }
            set
            {
                SetValue(SeriesEventMarker.XValueProperty, value);
            }
        }

        /// <summary>
        /// Identifies the <see cref="SeriesEventMarker.XValue"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty XValueProperty =
            DependencyProperty.Register("XValue", typeof(double), typeof(SeriesEventMarker),
                new PropertyMetadata((double)0, OnXValuePropertyChanged));

        /// <summary>
        /// Mirrors XValue into m_dXValue, keeps m_axisPos_PX.X in step when position data is
        /// synced, raises PositionChanged and redraws. If the field already equals the new value,
        /// as when SolveSeriesPositionData writes the field before calling SetCurrentValue, only
        /// the synced X is refreshed and no event fires; AdjustMousePos raises the event for drags
        /// instead.
        /// </summary>
        internal static void OnXValuePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs changedEvent)
        {
            SeriesEventMarker owner = (SeriesEventMarker)d;
            double value = (double)changedEvent.NewValue;

            // Equals is used rather than ==, so a NaN value matches a NaN field and takes the
            // early return.
            if (owner.m_dXValue.Equals(value))
            {
                if (owner.m_bHasSyncedPositionData)
                    owner.m_axisPos_PX.X = owner.m_dXValue;
                return;
            }

            owner.m_dXValue = (double)value;

            if (owner.m_bHasSyncedPositionData)
                owner.m_axisPos_PX.X = owner.m_dXValue;

			//call event
			uint cancelFlags = 0;
            bool cancelRendering = false;
            // The event is raised only when a handler is registered and the marker is attached to
            // a model; a handler can set CancelRendering.
            if (owner.PositionChanged != null && owner.m_model != null)
            {
				// The arguments carry both coordinates, so the handler sees the current Y together
				// with the new X.
				PositionChangedSeriesEventMarkerEventArgs pos = new PositionChangedSeriesEventMarkerEventArgs();
                pos.CancelRendering = cancelRendering;
                pos.Marker = owner;
                pos.X = owner.m_dXValue;
                pos.Y = owner.m_dYValue;
                owner.PositionChanged(owner, pos);
                cancelRendering = pos.CancelRendering;
            }
            // A cancel request from a handler becomes a bit in the flags handed to
            // InvalidateSeriesAndControl; without one the flags stay 0.
            if (cancelRendering) cancelFlags |= 32768u;

            owner.InvalidateSeriesAndControl(cancelFlags, null);
        }

        /// <summary>
        /// Gets or sets Y value of marker. This is a dependency property.
        /// </summary>
        [Description("Gets or sets Y value of marker. This is a dependency property.")]
        [DefaultValue(typeof(double), "0")]
        public double YValue
        {
            get
            {
                return (double)GetValue(SeriesEventMarker.YValueProperty);
            }
            set
            {
                SetValue(SeriesEventMarker.YValueProperty, value);
            }
        }

        /// <summary>
        /// Identifies the <see cref="SeriesEventMarker.YValue"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty YValueProperty =
            DependencyProperty.Register("YValue", typeof(double), typeof(SeriesEventMarker),
                new PropertyMetadata((double)0, OnYValuePropertyChanged));

        /// <summary>
        /// Same flow as the X callback, with one difference: when the value is unchanged it returns
        /// without touching m_axisPos_PX.
        /// </summary>
        internal static void OnYValuePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs changedEvent)
        {
            SeriesEventMarker owner = (SeriesEventMarker)d;
            double value = (double)changedEvent.NewValue;

            if (owner.m_dYValue.Equals(value))
                return;

            owner.m_dYValue = (double)value;
            if (owner.m_bHasSyncedPositionData)
                owner.m_axisPos_PX.Y = owner.m_dYValue;

            //call event
            uint cancelFlags = 0;
			bool cancelRendering = false;
			// Same event contract as in the X callback: it needs a handler and a model, and it
			// honours CancelRendering.
			if (owner.PositionChanged != null && owner.m_model != null)
			{
				PositionChangedSeriesEventMarkerEventArgs pos = new PositionChangedSeriesEventMarkerEventArgs();
				pos.CancelRendering = cancelRendering;
				pos.Marker = owner;
				pos.X = owner.m_dXValue;
				pos.Y = owner.m_dYValue;
				owner.PositionChanged(owner, pos);
				cancelRendering = pos.CancelRendering;
			}
			if (cancelRendering) cancelFlags |= 32768u;

			owner.InvalidateSeriesAndControl(cancelFlags, null);
		}

		/// <summary>
		/// Gets or sets marker symbol. This is a dependency property.
		/// </summary>
		[Description("Gets or sets marker symbol. This is a dependency property.")]
        public SeriesMarkerPointShapeStyle Symbol
        {
            get { return (SeriesMarkerPointShapeStyle)GetValue(SymbolProperty); }
            set { SetValue(SymbolProperty, value); }
        }

        /// <summary>
        /// Identifies the <see cref="SeriesEventMarker.Symbol"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty SymbolProperty =
            DependencyProperty.Register("Symbol", typeof(SeriesMarkerPointShapeStyle), typeof(SeriesEventMarker),
                new PropertyMetadata(null, OnSymbolPropertyChanged));

        /// <summary>
        /// Installs a new Symbol through SetSelectionDependent and redraws. It returns early when
        /// the instance is already m_symbol, as with the SetCurrentValue calls made in the full
        /// constructor and in CreateSymbol after m_symbol has been assigned.
        /// </summary>
        internal static void OnSymbolPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs changedEvent)
        {
            SeriesEventMarker owner = (SeriesEventMarker)d;
            SeriesMarkerPointShapeStyle value = (SeriesMarkerPointShapeStyle)changedEvent.NewValue;

            if (owner.m_symbol == value)
                return;

            owner.SetSelectionDependent(value);
            owner.InvalidateSeriesAndControl(0, null);
        }

        /// <summary>
        /// Copies the flag into m_bClipInsideGraph and redraws. Solve uses the flag for its region
        /// and binning tests, drag conversion uses it for X, and SetItemDragPosition uses it to
        /// clamp Y.
        /// </summary>
        internal static void OnClipInsideAxesPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs changedEvent)
        {
            SeriesEventMarker owner = (SeriesEventMarker)d;
            bool value = (bool)changedEvent.NewValue;

            if (owner.m_bClipInsideGraph == value)
                return;

            owner.m_bClipInsideGraph = value;
            owner.InvalidateSeriesAndControl(0, null);
        }
        #endregion

        /// <summary>
        /// Attaches the marker to a series and takes that series' X and Y axes as its coordinate
        /// system; a null owner leaves the axes unset. Init then sets visibility and the drag
        /// cursor.
        /// </summary>
        public SeriesEventMarker(SeriesBaseXY owner)
                : base(owner)
        {
            if (owner != null)
            {
                m_axisX = owner.m_axisX;
                m_axisY = owner.m_axisY;
            }
            Init();
        }

        /// <summary>
        /// Constructor to create design time instance.
        /// </summary>
        public SeriesEventMarker()
            : base()
        {
            // Used by CreateInstanceCore; the marker has no owner and no axes until they are
            // assigned elsewhere.
            Init();
        }

        /// <summary>
        /// Disposes both draw data objects without nulling the fields, then lets the base release
        /// the rest; with disposing false only the base runs.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                DrawData.Dispose(m_drawData);
                DrawData.Dispose(m_drawDataAngleLabel);
            }
            base.Dispose(disposing);
        }

        //"owner" is owning series that this marker should use as its coordinate system in its own coordinate solving
        public SeriesEventMarker(SeriesBaseXY owner, SeriesMarkerPointShapeStyle symbol, SeriesEventMarkerVerticalPosition verticalPos, double xValue, double yValue, EventMarkerTitle label)
                : base(owner)
        {
            if (owner != null)
            {
                m_axisX = owner.m_axisX;
                m_axisY = owner.m_axisY;
            }
            // Stored before Init so that Init picks the cursor for this vertical position; writing
            // the field directly bypasses the TrackSeries check in the property callback.
            m_enumVertPosition = verticalPos;
            Init();

            // X and Y go straight into the fields; the dependency properties are updated from them
            // at the end of the constructor.
            m_dXValue = xValue;
            m_dYValue = yValue;

            // An existing label is disposed only if it is a different instance, so passing the
            // current label keeps it alive; the given label is then registered with this marker.
            if (m_label != null && m_label != label)
                m_label.Dispose();
            m_label = label;
            if (m_label != null)
                m_label.Register(this);

            // Same replacement rule for the symbol: an existing, different symbol is disposed
            // before the given one is registered.
            if (m_symbol != null && m_symbol != symbol)
                m_symbol.Dispose();
            m_symbol = symbol;
            if (m_symbol != null)
                m_symbol.Register(this);

            // Fields are copied into the dependency properties last. Each field already equals the
            // pushed value, so the X, Y, vertical position and symbol callbacks take their
            // early-return paths, and these calls produce no warning, PositionChanged event or
            // redraw.
            SetCurrentValue(VerticalPositionProperty, m_enumVertPosition);
            SetCurrentValue(XValueProperty, m_dXValue);
            SetCurrentValue(YValueProperty, m_dYValue);
            SetCurrentValue(LabelProperty, m_label);
            SetCurrentValue(SymbolProperty, m_symbol);
        }

        /// <summary>
        /// Shared constructor setup: makes the marker visible, picks SizeAll for AtYValue and
        /// SizeWE otherwise, then publishes the visibility to VisibleProperty.
        /// </summary>
        private void Init()
        {
            m_bVisible = true;

            if (m_enumVertPosition == SeriesEventMarkerVerticalPosition.AtYValue)
				m_cursorDragging = MouseCursors.SizeAll;
            else
                m_cursorDragging = MouseCursors.SizeWE;

            SetCurrentValue(VisibleProperty, m_bVisible);
        }

        /// <summary>
        /// Returns one cached ViewXYMarker, created on first access and refreshed on every read
        /// with the symbol's style fields and the shape mapped by GetShape. Callers get the same
        /// instance each time, so it reflects the symbol at the last read. m_symbol must be
        /// non-null before this getter is used.
        /// </summary>
        internal override ViewXYMarker m_viewXYMarker
        {
            get
            {
                if (m_viewXYMarkerPXChecksum == null)
                    m_viewXYMarkerPXChecksum = new ViewXYMarker();
                m_viewXYMarkerPXChecksum.m_bAntialiasing = m_symbol.m_bAntialiasing;
                m_viewXYMarkerPXChecksum.m_iBitmapAlphaLevel = m_symbol.m_iBitmapAlphaLevel;
                m_viewXYMarkerPXChecksum.m_bitmapImageUri = m_symbol.m_bitmapImageUri;
                m_viewXYMarkerPXChecksum.m_bUseImageSize = m_symbol.m_bUseImageSize;
                m_viewXYMarkerPXChecksum.m_bUseImageTint = m_symbol.m_bUseImageTint;
                m_viewXYMarkerPXChecksum.m_color1UI = m_symbol.m_color1UI;
                m_viewXYMarkerPXChecksum.m_color1UISet = m_symbol.m_color1UISet;
                m_viewXYMarkerPXChecksum.m_color2UI = m_symbol.m_color2UI;
                m_viewXYMarkerPXChecksum.m_color2UISet = m_symbol.m_color2UISet;
                m_viewXYMarkerPXChecksum.m_color3UI = m_symbol.m_color3UI;
                m_viewXYMarkerPXChecksum.m_color3UISet = m_symbol.m_color3UISet;
                m_viewXYMarkerPXChecksum.m_colorBitmapImageTintUI = m_symbol.m_colorBitmapImageTintUI;
                m_viewXYMarkerPXChecksum.m_colorBorder = m_symbol.m_colorBorder;
                m_viewXYMarkerPXChecksum.m_colorBorderUI = m_symbol.m_colorBorderUI;
                m_viewXYMarkerPXChecksum.m_enumGradientFill = m_symbol.m_enumGradientFill;
                m_viewXYMarkerPXChecksum.m_enumLinearGradientDirection = m_symbol.m_enumLinearGradientDirection;
                m_viewXYMarkerPXChecksum.m_dAngle = m_symbol.m_dAngle;
                m_viewXYMarkerPXChecksum.m_dBodyThickness = m_symbol.m_dBodyThickness;
                m_viewXYMarkerPXChecksum.m_dBorderWidth = m_symbol.m_dBorderWidth;
                m_viewXYMarkerPXChecksum.m_dHeight = m_symbol.m_dHeight;
                m_viewXYMarkerPXChecksum.m_dWidth = m_symbol.m_dWidth;
                m_viewXYMarkerPXChecksum.m_tintBoundsSizePX = m_symbol.m_tintBoundsSizePX;
                m_viewXYMarkerPXChecksum.m_tintCenterPointPX = m_symbol.m_tintCenterPointPX;
                // The shape is translated rather than copied because the symbol and the view
                // marker use different enums.
                m_viewXYMarkerPXChecksum.m_enumShape = GetShape();
                return m_viewXYMarkerPXChecksum;
            }
        }

        /// <summary>
        /// Maps the symbol's shape to the rendering shape. The two HollowYAxis shapes draw as their
        /// HollowBasic counterparts, and their special handling is in IsPositionOver,
        /// AdjustMousePos and Solve. Any shape not listed falls back to Rectangle.
        /// </summary>
        internal override Shape GetShape()
        {
            switch (m_symbol.m_enumShape)
            {
                case SeriesMarkerPointShape.Bitmap: return Shape.Bitmap;
                case SeriesMarkerPointShape.Circle: return Shape.Circle;
                case SeriesMarkerPointShape.Cross: return Shape.Cross;
                case SeriesMarkerPointShape.CrossAim: return Shape.CrossAim;
                case SeriesMarkerPointShape.Flag: return Shape.Flag;
                case SeriesMarkerPointShape.FlagLightning: return Shape.FlagLightning;
                case SeriesMarkerPointShape.HollowActiveSideband: return Shape.HollowActiveSideband;
                case SeriesMarkerPointShape.HollowBasic: return Shape.HollowBasic;
                case SeriesMarkerPointShape.HollowBasicActive: return Shape.HollowBasicActive;
                case SeriesMarkerPointShape.HollowHarmonic: return Shape.HollowHarmonic;
                case SeriesMarkerPointShape.HollowSideband: return Shape.HollowSideband;
                case SeriesMarkerPointShape.HollowTailed: return Shape.HollowTailed;
                case SeriesMarkerPointShape.HollowTailedActive: return Shape.HollowTailedActive;
                case SeriesMarkerPointShape.HollowYAxis: return Shape.HollowBasic;
                case SeriesMarkerPointShape.HollowYAxisActive: return Shape.HollowBasicActive;
                case SeriesMarkerPointShape.Rectangle: return Shape.Rectangle;
                case SeriesMarkerPointShape.Triangle: return Shape.Triangle;
            }
            return Shape.Rectangle;
        }

        /// <summary>
        /// True only for the two flag shapes; false when there is no symbol.
        /// </summary>
        internal override bool IsFlagShape()
        {
            if (m_symbol == null)
                return false;
            return m_symbol.m_enumShape == SeriesMarkerPointShape.Flag ||
                m_symbol.m_enumShape == SeriesMarkerPointShape.FlagLightning;
        }

        /// <summary>
        /// True for HollowYAxis and HollowYAxisActive and false without a symbol; drag handling and
        /// Solve use it to give these shapes extra treatment.
        /// </summary>
        internal bool IsShapeHollowYAxis()
        {
            if (m_symbol == null)
                return false;
            return m_symbol.m_enumShape == SeriesMarkerPointShape.HollowYAxis ||
                m_symbol.m_enumShape == SeriesMarkerPointShape.HollowYAxisActive;
        }

        /// <summary>
        /// Width and height come straight from the symbol in pixels; with no symbol both report 0.
        /// </summary>
        internal override float GetShapeWidthPX()
        {
            if (m_symbol != null)
                return (float)m_symbol.m_dWidth;
            return 0.0f;
        }

        internal override float GetShapeHeightPX()
        {
            if (m_symbol != null)
                return (float)m_symbol.m_dHeight;
            return 0.0f;
        }

        /// <summary>
        /// Backed by the symbol's m_iSetLevel rather than a field of its own: it reads -1 and
        /// ignores writes when there is no symbol.
        /// </summary>
        internal override int m_offsetPixX
        {
            get
            {
                if (m_symbol != null)
                    return m_symbol.m_iSetLevel;
                return -1;
            }
            set
            {
                if (m_symbol != null)
                    m_symbol.m_iSetLevel = value;
            }
        }

        /// <summary>
        /// Replaces the symbol with a new one owned by this marker, with defaults of red, black and
        /// yellow colors, a gradient toward the right and a 10 by 10 pixel rectangle. Each default
        /// is written to the field first and then to the matching dependency property, so the
        /// getters and the renderer agree.
        /// </summary>
        protected override void CreateSymbol()
        {
            base.CreateSymbol();

            m_symbol = new SeriesMarkerPointShapeStyle(this);

            //defaults
            ChartTools.SetAndCheckColorFromSet(ref m_symbol.m_color1UI, Colors.Red, ref m_symbol.m_color1UISet);
            ChartTools.SetAndCheckColorFromSet(ref m_symbol.m_color2UI, Colors.Black, ref m_symbol.m_color2UISet);
            ChartTools.SetAndCheckColorFromSet(ref m_symbol.m_color3UI, Colors.Yellow, ref m_symbol.m_color3UISet);
            m_symbol.m_enumLinearGradientDirection = Direction.Right;
            m_symbol.m_enumShape = SeriesMarkerPointShape.Rectangle;
            m_symbol.m_dHeight = 10;
            m_symbol.m_dWidth = 10;

            // Copies the field defaults into the symbol's dependency properties so its getters
            // report the same values the renderer reads from the fields.
            m_symbol.SetCurrentValue(SeriesMarkerPointShapeStyle.Color1Property, m_symbol.m_color1UI);
            m_symbol.SetCurrentValue(SeriesMarkerPointShapeStyle.Color2Property, m_symbol.m_color2UI);
            m_symbol.SetCurrentValue(SeriesMarkerPointShapeStyle.Color3Property, m_symbol.m_color3UI);
            m_symbol.SetCurrentValue(SeriesMarkerPointShapeStyle.LinearGradientDirectionProperty, m_symbol.m_enumLinearGradientDirection);
            m_symbol.SetCurrentValue(SeriesMarkerPointShapeStyle.ShapeProperty, m_symbol.m_enumShape);
            m_symbol.SetCurrentValue(SeriesMarkerPointShapeStyle.HeightProperty, m_symbol.m_dHeight);
            m_symbol.SetCurrentValue(SeriesMarkerPointShapeStyle.WidthProperty, m_symbol.m_dWidth);

            // Publishes the new symbol; OnSymbolPropertyChanged finds it already equal to m_symbol
            // and returns early.
            SetCurrentValue(SymbolProperty, m_symbol);
        }

        /// <summary>
        /// Unlike Dispose, this disposes and nulls both draw data references, and only when
        /// disposing is true; the base then frees its own draw data.
        /// </summary>
        internal override void FreeDrawData(bool disposing = false)
        {
            if (disposing)
            {
                DrawData.DisposeAndNull(ref m_drawDataAngleLabel);
                DrawData.DisposeAndNull(ref m_drawData);
            }
            base.FreeDrawData(disposing);
        }

        /// <summary>
        /// Gets whether point has hit marker symbol or label with the coordinates.
        /// </summary>
        /// <param name="x">X coordinate in pixel.</param>
        /// <param name="y">Y coordinate in pixel.</param>
        /// <param name="useDIP">Using Device Independent Pixel.</param>
        /// <returns></returns>
        public override bool IsPositionOver(int x, int y, bool useDIP = false)
        {
            // The base test covers the symbol and label. If it misses and the symbol is a
            // HollowYAxis shape, a vertical band around the marker spanning the Y axis's inner
            // graph bounds also counts, and after that the renderer checks m_drawData. On mouse
            // moves the flag ends up true after a base hit and false otherwise.
            if (m_userInteractiveDeviceEventType == UserInteractiveDeviceEventType.MouseMove)
                m_bHasUsedNoUIThreadRendering2 = true;
                      
            if (base.IsPositionOver(x, y, useDIP))
                return true;

            if (m_userInteractiveDeviceEventType == UserInteractiveDeviceEventType.MouseMove)
                m_bHasUsedNoUIThreadRendering2 = false;

            // Shapes other than the two HollowYAxis ones get no extra hit zone and return false
            // here.
            if (m_symbol != null && (m_symbol.m_enumShape == SeriesMarkerPointShape.HollowYAxis ||
                m_symbol.m_enumShape == SeriesMarkerPointShape.HollowYAxisActive))
            {
                // Half-width of the band: half the Y axis major tick line length, raised to at
                // least 2 pixels times the DPI factor. For example, a tick length of 10 gives 5,
                // while a length of 3 gives 1, which becomes 2 at a factor of 1.0 or 3 at 1.5.
                int half = 0;
                if (m_axisY != null && m_axisY.m_majorTickStyle != null)
                    half = m_axisY.m_majorTickStyle.m_iLineLength / 2;

                if (half < 2.0f*DpiHelper.DpiXFactor)
                    half = (int)(2.0f*DpiHelper.DpiXFactor);

                // Both x and y are converted from DIPs before being compared against the pixel X
                // position.
                if (useDIP)
                {
                    x = (int)DpiHelper.DipToPx(x, true);
                    y = (int)DpiHelper.DipToPx(y, false);
                }

                // The X test accepts |m_pointVerticalPosition - x| <= half: with half 5 and a
                // stored position of 200, x from 195 to 205 passes. y must also lie within the
                // inner graph bounds, inclusive.
                if (-half <= m_pointVerticalPosition - x &&
                    m_pointVerticalPosition - x <= half)
                {
                    RectangleRD innerRect = m_axisY.m_rectInnerGraphBoundsPX;
                    if (innerRect.Top <= y && y <= innerRect.Bottom)
                    {
                        return true;
                    }
                }

                // Outside the band, the renderer decides from the marker's own draw data when a
                // model with a renderer exists.
                if (m_model != null && m_model.m_rd != null)
                    return m_model.m_rd.IsMouseOverDrawData(m_drawData, x, y);
            }
            return false;
        }

        /// <summary>
        /// Called during mouse interaction. After the base handles the event, the marker re-reads
        /// its axes from the owner, converts the dragged pixel position to axis values, and finds
        /// the X view region under it. SolveSeriesPositionData then turns these into XValue/YValue.
        /// The base's result is returned to signal a full series redraw, while marker-only redraws
        /// go through m_bNeedsInvalidation.
        /// </summary>
        internal override bool AdjustMousePos(UserInteractiveDeviceEventArgs mouseEventArgs,
                    UserInteractiveDeviceEventType m_nUserInteractiveDeviceEventType, MutableRegionRD allowedRegionPX, bool useDIP,
                    bool isDataBoundsEditing, bool isCtrlPressedForTrackballDuringScroll)
        {
            // Values before this step, compared afterwards to decide whether PositionChanged
            // fires.
            double valueOldX = m_dXValue;
            double valueOldY = m_dYValue;

            // Without an owner series there is no coordinate system; the method returns before
            // even calling the base.
            if (m_owner == null)
                return false;

            bool needsInvaldationForWholeSeries = base.AdjustMousePos(mouseEventArgs, m_nUserInteractiveDeviceEventType, allowedRegionPX, useDIP, isDataBoundsEditing, isCtrlPressedForTrackballDuringScroll);

            // The cast throws if the owner is not a SeriesBaseXY.
            SeriesBaseXY series = (SeriesBaseXY)m_owner;

            // Both axes are needed for the pixel-to-value conversions below.
            if (series.m_axisX == null || series.m_axisY == null)
                return false;

            m_axisX = series.m_axisX;
            m_axisY = series.m_axisY;

            // When the state moves from dragging to selecting, HollowYAxis shapes clear their Y
            // item offset, and their X offset too when placed AtXValue. Later pixel positions from
            // GetItemPixelPositionRelativeToGraphBounds then no longer include those offsets.
            if (m_userInteractiveProgressStage == UserInteractiveObject.InteractionState.Selecting && m_nLastProgress == UserInteractiveObject.InteractionState.Drag)
            {
                if (IsShapeHollowYAxis())
                {
					if (m_enumHorizPosition == SeriesEventMarkerHorizontalPosition.AtXValue)
                        m_iItemOffsetPXX = 0;
                    m_iItemOffsetPXY = 0;
                }
            }

            // Position solving runs only while the last progress state is Drag.
            if (m_nLastProgress == UserInteractiveObject.InteractionState.Drag)
            {
                int nPixelX;
                int nPixelY;
                // With synced data this is the mouse position plus item and effective offsets;
                // otherwise it is the stored values converted to pixels.
                GetItemPixelPositionRelativeToGraphBounds(out nPixelX, out nPixelY);

                double valueX;
                // The X conversion honours clipping; the Y conversion is called without a clipping
                // argument.
                m_axisX.CoordToValue(nPixelX, out valueX, m_bClipInsideGraph);

                double valueY;
                m_axisY.CoordToValue(nPixelY, out valueY);

                m_axisPos_PX.X = valueX;
                m_axisPos_PX.Y = valueY;

                // A sweeping X axis keeps a current and a next-sweep set of regions, and the index
                // under the pointer selects between them; other scroll modes always use index 0.
                int regionIndex = m_axisX.m_enumScrollMode == XAxisScrollMode.Sweeping ? m_axisX.GetCurrentSweepingRegionIndex(nPixelX) : 0;
                RegionOfView region;
                // If the pixel falls in no region, the first region of the chosen set is used when
                // that set is not empty.
                if (!m_axisX.GetRegion(nPixelX, regionIndex, out region))
                {
                    if (regionIndex == 0 && m_axisX.m_viewRegions.m_lRegionsOfView.Count > 0) region = m_axisX.m_viewRegions.m_lRegionsOfView[0];
                    else if (regionIndex == 1 && m_axisX.m_viewRegions.m_lRegionsOfViewNextSweep.Count > 0) region = m_axisX.m_viewRegions.m_lRegionsOfViewNextSweep[0];
                }
                // No region means nothing is solved; a redraw is flagged only if the interaction
                // state changed.
                if (region == null)
                {
                    if (m_userInteractiveProgressStage != m_nLastProgress)
                        m_bNeedsInvalidation = true;
                    return needsInvaldationForWholeSeries;
                }

                // The region's X range is passed on so the pixel conversions in the solver use the
                // visible span of that region.
                SolveSeriesPositionData(region.XMin, region.XMax);

                // A change in either value fires PositionChanged for visible markers and flags the
                // marker for a redraw.
                if (m_dXValue.Equals(valueOldX) == false || m_dYValue.Equals(valueOldY) == false)
                {
                    if (m_bVisible)
                    {
                        bool cancelRendering = false;
                        //call event
                        if (this.PositionChanged != null) //user has registered for the event
                        {
                            PositionChangedSeriesEventMarkerEventArgs pos = new PositionChangedSeriesEventMarkerEventArgs();
                            pos.CancelRendering = cancelRendering;
                            pos.Marker = this;
                            pos.X = m_dXValue;
                            pos.Y = m_dYValue;
                            this.PositionChanged(this, pos);
                            cancelRendering = pos.CancelRendering;
                        }

                        if (cancelRendering == false)
                            m_bNeedsInvalidation = true;

                        if (m_nLastProgress == UserInteractiveObject.InteractionState.Drag)
                            m_bNeedsInvalidation = true;

                        return needsInvaldationForWholeSeries;
                    }
                }

                // Unchanged values or a hidden marker: a redraw is flagged only when the
                // interaction state moved on.
                if (m_userInteractiveProgressStage != m_nLastProgress)
                    m_bNeedsInvalidation = true;
            }
            return needsInvaldationForWholeSeries;
        }

        /// <summary>
        /// Turns the drag position in m_axisPos_PX into marker values: AtXValue takes X from it and
        /// AtYValue takes Y. If X snaps to points or Y tracks the series, the owner's nearest
        /// sample replaces the matching value; with no sample found, the direct values stay.
        /// Changed values are written back to XValue/YValue, whose callbacks find the fields equal
        /// and return without raising PositionChanged.
        /// </summary>
        void SolveSeriesPositionData(double minValue, double maxValue)
        {
            double xValueBeforeCursor = m_dXValue, yValueBeforeCursor= m_dYValue;

            if (m_enumHorizPosition == SeriesEventMarkerHorizontalPosition.AtXValue)
                m_dXValue = m_axisPos_PX.X;
            if (m_enumVertPosition == SeriesEventMarkerVerticalPosition.AtYValue)
                m_dYValue = m_axisPos_PX.Y;

            if (m_enumHorizPosition == SeriesEventMarkerHorizontalPosition.SnapToPoints ||
                m_enumVertPosition == SeriesEventMarkerVerticalPosition.TrackSeries)
            {
                // Freeform series are searched in pixel space around the drag point; the
                // hollow-axis conversion is requested only for AtXValue placement.
                if (m_owner is FreeformPointLineSeries)
                {
                    FreeformPointLineSeries series2 = m_owner as FreeformPointLineSeries;

                    LineSeriesCoordinateSolveResult lineResult = SolveCoordFromFreeformPointLineSeries(minValue, maxValue, series2, m_enumHorizPosition == SeriesEventMarkerHorizontalPosition.AtXValue);
                    if (lineResult.SolveStatus == LineSeriesSolveStatus.OK)
                    {
                        if (m_enumHorizPosition == SeriesEventMarkerHorizontalPosition.SnapToPoints)
                        {
                            // The sample index refers to whichever point array the series
                            // currently uses, plain points or points with errors.
                            if (series2.m_pointsType == FreeformPointLineSeries.PointsType.Points)
                                m_dXValue = series2.m_aPoints[lineResult.MinIndex].X;
                            else
                                m_dXValue = series2.m_aPointsWithErrors[lineResult.MinIndex].X;
                        }

                        if (m_enumVertPosition == SeriesEventMarkerVerticalPosition.TrackSeries)
                        {
                            if (series2.m_pointsType == FreeformPointLineSeries.PointsType.Points)
                                m_dYValue = series2.m_aPoints[lineResult.MinIndex].Y;
                            else
                                m_dYValue = series2.m_aPointsWithErrors[lineResult.MinIndex].Y;
                        }
                    }
                }
                else if (m_owner is LiteFreeformLineSeries)
                {
                    LiteFreeformLineSeries series2 = m_owner as LiteFreeformLineSeries;

                    LineSeriesCoordinateSolveResult lineResult = SolveCoordFromLiteFreeformLineSeries(minValue, maxValue, series2, m_enumHorizPosition == SeriesEventMarkerHorizontalPosition.AtXValue);
                    if (lineResult.SolveStatus == LineSeriesSolveStatus.OK)
                    {
                        if (m_enumHorizPosition == SeriesEventMarkerHorizontalPosition.SnapToPoints)
                            m_dXValue = series2[lineResult.MinIndex].X;
                        
                        if (m_enumVertPosition == SeriesEventMarkerVerticalPosition.TrackSeries)
                            m_dYValue = series2[lineResult.MinIndex].Y;
                    }
                }
                else if (m_owner is IDataReader)
                {
                    int nearestSampleIndex = -1;
                    IDataReader reader = m_owner as IDataReader;

                    // For SampleDataSeries the returned index is compared with the next sample and
                    // the closer one is kept. With samples at X 0, 1 and 2, a drag X of 1.8 and
                    // index 1 returned, |1.8-2|=0.2 beats |1.8-1|=0.8, so index 2 is used. The
                    // check is skipped at the last sample.
                    if (m_owner is SampleDataSeries)
                    {
                        SampleDataSeries series2 = m_owner as SampleDataSeries;
                        nearestSampleIndex = series2.GetNearestSampleIndexToXValue(m_axisPos_PX.X);

                        if (nearestSampleIndex + 1 < series2.m_iSampleDataCount)
                        {
                            if (Math.Abs(m_axisPos_PX.X - reader.GetX(nearestSampleIndex + 1)) < Math.Abs(m_axisPos_PX.X - reader.GetX(nearestSampleIndex)))
                                ++nearestSampleIndex;
                        }
                    }
                    else
                    {
                        // Other readers use a binary search over all samples for the X nearest to
                        // the drag position.
                        nearestSampleIndex = SeriesBaseXY.BinarySearchNearestXValue(reader, m_axisPos_PX.X, reader.GetSampleCount());
                    }

                    // A negative index means no sample was found; the values then stay as taken
                    // from m_axisPos_PX.
                    if (nearestSampleIndex >= 0)
                    {
                        if (m_enumHorizPosition == SeriesEventMarkerHorizontalPosition.SnapToPoints)
                            m_dXValue = reader.GetX(nearestSampleIndex);

                        if (m_enumVertPosition == SeriesEventMarkerVerticalPosition.TrackSeries)
                            m_dYValue = reader.GetY(nearestSampleIndex);
                    }
                }
            }

            // Only changed values are pushed to the dependency properties; since != is true for
            // NaN, a NaN value is always pushed.
            if (xValueBeforeCursor != m_dXValue)
                SetCurrentValue(XValueProperty, m_dXValue); //value solved from mouse so changes this
            if (yValueBeforeCursor != m_dYValue)
                SetCurrentValue(YValueProperty, m_dYValue); //value solved from mouse so changes this
        }

        /// <summary>
        /// Finds the freeform sample nearest to the marker in pixel space. The search point is
        /// m_axisPos_PX converted with the region range when synced data is valid, or the mouse
        /// position plus effective offset when that data is NaN or invalid. Without synced data the
        /// stored X/Y values are used. Success fills the index, X pixel, Y pixel and PointCount 1;
        /// failure keeps NoPointsFound, index -1 and float.MinValue coordinates.
        /// </summary>
        LineSeriesCoordinateSolveResult SolveCoordFromFreeformPointLineSeries(double minValue, double maxValue, FreeformPointLineSeries series, bool convertHollowYAxis)
        {
            LineSeriesCoordinateSolveResult res = new LineSeriesCoordinateSolveResult();
            res.CoordBottom = res.CoordTop = float.MinValue;
            res.MinIndex = -1;
            res.NearestX = float.MinValue;
            res.PointCount = 0;
            res.SolveStatus = LineSeriesSolveStatus.NoPointsFound;
            double nearestX = double.MinValue, nearestY = double.MinValue;
            int minIndex = -1;

            int nCoordX, nCoordY;
            if (m_bHasSyncedPositionData)
            {
                if (!ChartTools.IsNaNOrInvalid(m_axisPos_PX.X) && !ChartTools.IsNaNOrInvalid(m_axisPos_PX.Y))
                {
                    nCoordX = (int)series.m_axisX.ValueToCoord(m_axisPos_PX.X, minValue, maxValue); //set with mouse
                    nCoordY = (int)series.m_axisY.ValueToCoord(m_axisPos_PX.Y, false);
                }
                else
                {
                    nCoordX = m_iMouseX + m_iEfectiveOffsetX;
                    nCoordY = m_iMouseY + m_iEfectiveOffsetY;
                }
            }
            else
            {
                nCoordX = (int)series.m_axisX.ValueToCoord(m_dXValue, minValue, maxValue);
                nCoordY = (int)series.m_axisY.ValueToCoord(m_dYValue, false);
            }

            if (series.SolveNearestSample(nCoordX, nCoordY, out nearestX, out nearestY, out minIndex, false, convertHollowYAxis))
            {
                // A single nearest point has one Y, so the top and bottom coordinates get the same
                // pixel.
                res.CoordBottom = res.CoordTop = series.m_axisY.ValueToCoord(nearestY, false);
                res.MinIndex = minIndex;
                res.NearestX = series.m_axisX.ValueToCoord(nearestX, minValue, maxValue);
                res.PointCount = 1;
                res.SolveStatus = LineSeriesSolveStatus.OK;
            }
            return res;
        }

        /// <summary>
        /// Same procedure as SolveCoordFromFreeformPointLineSeries, but the search uses the lite
        /// series' own SolveNearestSampleByCoord.
        /// </summary>
        LineSeriesCoordinateSolveResult SolveCoordFromLiteFreeformLineSeries(double minValue, double maxValue, LiteFreeformLineSeries series, bool convertHollowYAxis)
        {
            LineSeriesCoordinateSolveResult res = new LineSeriesCoordinateSolveResult();
            res.CoordBottom = res.CoordTop = float.MinValue;
            res.MinIndex = -1;
            res.NearestX = float.MinValue;
            res.PointCount = 0;
            res.SolveStatus = LineSeriesSolveStatus.NoPointsFound;
            double nearestX = double.MinValue, nearestY = double.MinValue;
            int minIndex = -1;

            int nCoordX, nCoordY;
            if (m_bHasSyncedPositionData)
            {
                if (!ChartTools.IsNaNOrInvalid(m_axisPos_PX.X) && !ChartTools.IsNaNOrInvalid(m_axisPos_PX.Y))
                {
                    nCoordX = (int)series.m_axisX.ValueToCoord(m_axisPos_PX.X, minValue, maxValue); //set with mouse
                    nCoordY = (int)series.m_axisY.ValueToCoord(m_axisPos_PX.Y, false);
                }
                else
                {
                    nCoordX = m_iMouseX + m_iEfectiveOffsetX;
                    nCoordY = m_iMouseY + m_iEfectiveOffsetY;
                }
            }
            else
            {
                nCoordX = (int)series.m_axisX.ValueToCoord(m_dXValue, minValue, maxValue);
                nCoordY = (int)series.m_axisY.ValueToCoord(m_dYValue, false);
            }

            if (series.SolveNearestSampleByCoord(nCoordX, nCoordY, out nearestX, out nearestY, out minIndex))
            {
                res.CoordBottom = res.CoordTop = series.m_axisY.ValueToCoord(nearestY, false);
                res.MinIndex = minIndex;
                res.NearestX = series.m_axisX.ValueToCoord(nearestX, minValue, maxValue);
                res.PointCount = 1;
                res.SolveStatus = LineSeriesSolveStatus.OK;
            }
            return res;
        }

        /// <summary>
        /// Gives the pixel position that the drag solver converts to values. During synced
        /// interaction this is the mouse position plus item and effective offsets; otherwise the
        /// stored X/Y values are converted by the marker's axes.
        /// </summary>
        internal void GetItemPixelPositionRelativeToGraphBounds(out int nPixelX, out int nPixelY)
        {
            if (m_bHasSyncedPositionData)
            {
                nPixelX = m_iMouseX + m_iItemOffsetPXX + m_iEfectiveOffsetX;
                nPixelY = m_iMouseY + m_iItemOffsetPXY + m_iEfectiveOffsetY;
            }
            else
            {
                nPixelX = (int)m_axisX.ValueToCoord(m_dXValue, false, null);
                nPixelY = (int)m_axisY.ValueToCoord(m_dYValue);
            }
        }

        /// <summary>
        /// Converts a drag pixel position, shifted by the item offset, into axis values stored in
        /// m_axisPos_PX; XValue/YValue change only when AdjustMousePos solves them. Nothing happens
        /// without a model and an XY view.
        /// </summary>
        protected override void SetItemDragPosition(int x, int y, bool FinalPosition)
        {
            if (m_model != null && m_model.m_viewXY != null)
            {
                AxisX axisX = m_axisX;
                AxisY axisY = m_axisY;
                ViewXY ownerView = m_model.m_viewXY;
                // Missing axes are read again from the owner series; if the owner still lacks
                // either axis the method returns.
                if (m_axisX == null || m_axisY == null)
                {
                    SeriesBaseXY series = m_owner as SeriesBaseXY;
                    if (series != null)
                    {
                        axisX = m_axisX = series.m_axisX;
                        axisY = m_axisY = series.m_axisY;
                        if (axisX == null) return;
                        if (axisY == null) return;
                    }
                }
                if (axisX != null && axisY != null)
                {
                    double pixelX;
                    axisX.CoordToValue(x + m_iItemOffsetPXX, out pixelX, m_bClipInsideGraph);

                    double pixelY;
                    int yPos = y + m_iItemOffsetPXY;
                    // With clipping, the Y pixel is held between the view's top margin and the
                    // control height minus the bottom margin: with height 400, top margin 30 and
                    // bottom margin 50, y may range from 30 to 350, and 380 becomes 350.
                    if (m_bClipInsideGraph)
                    {
                        if (yPos < ownerView.m_iMarginTop)
                            yPos = ownerView.m_iMarginTop;
                        else if (m_model.ControlHeight - ownerView.m_iMarginBottom < yPos)
                            yPos = m_model.ControlHeight - ownerView.m_iMarginBottom;
                    }
                    axisY.CoordToValue(yPos, out pixelY);
                    m_axisPos_PX = new PointDouble2D(pixelX, pixelY);
                }
            }
        }

        /// <summary>
        /// Gets the owner series for the event marker.
        /// </summary>
        public SeriesBaseXY GetOwnerSeries()
        {
            // Returns null when there is no owner; a direct cast throws if the owner is set but is
            // not a SeriesBaseXY.
            return (SeriesBaseXY)m_owner;
        }

        /// <summary>
        /// Computes the marker's pixel placement for one render pass. It returns false, and the
        /// marker is not drawn, when the marker is hidden, the series uses another X axis, or X is
        /// NaN or invalid. The same happens when Y is NaN or invalid under AtYValue, when X lies
        /// outside the region, or when snapping fails or falls outside the binning range. Otherwise
        /// it outputs binStartXCoord and startY (whiskerTopY for high-low series), syncs
        /// m_axisPos_PX, applies the offset and clears m_bNeedsInvalidation.
        /// </summary>
        internal bool Solve(ItemYByXSolver getItemYByX, ViewXY viewXY, SeriesBaseXY series, AxisX axisX, double minValue,
            double maxValue, int regionTick, int nBufferIndex, int maxItemCount, float binningXStart, float binningXEnd, float yAxesRegionTop, float yAxesRegionHeight,
            double cursorOffsetPXX, double cursorOffsetValueX, double cursorOffsetValueY, bool previousIgnoreBounds, ref bool needsInvalidation, ref bool ignoreBounds, out bool again, out float binStartXCoord, out float startY, out float whiskerTopY)
        {
            again = false;
            // float.MinValue marks outputs that have not been computed yet.
            binStartXCoord = startY = whiskerTopY = float.MinValue;
            if (m_bVisible == false)
                return false;
            if ((object)series.m_axisX != (object)axisX)
                return false;
            if (ChartTools.IsNaNOrInvalid(m_dXValue) || (m_enumVertPosition == SeriesEventMarkerVerticalPosition.AtYValue && ChartTools.IsNaNOrInvalid(m_dYValue)))
                return false;
            if (AxisX.ValueFallsInsideRegion(axisX, regionTick, m_dXValue, m_bClipInsideGraph) == false)
                return false;

            // The marker takes the series' axes so all later conversions in this pass use them.
            m_axisX = series.m_axisX;
            m_axisY = series.m_axisY;

            LineSeriesCoordinateSolveResult lineResult = new LineSeriesCoordinateSolveResult();
            lineResult.SolveStatus = LineSeriesSolveStatus.NoPointsFound;
            lineResult.CoordTop = lineResult.CoordBottom = lineResult.NearestX = float.MinValue;
            bool setSnapValue = false;
            // With SnapToPoints the nearest sample is found first so X can sit on it: freeform
            // series are searched in pixel space, IDataReader series by X value.
            if (m_enumHorizPosition == SeriesEventMarkerHorizontalPosition.SnapToPoints)
            {
                double nearestX = 0;
                if (m_owner is FreeformPointLineSeries)
                    lineResult = SolveCoordFromFreeformPointLineSeries(minValue, maxValue, m_owner as FreeformPointLineSeries, false);
                else if (m_owner is LiteFreeformLineSeries)
                    lineResult = SolveCoordFromLiteFreeformLineSeries(minValue, maxValue, m_owner as LiteFreeformLineSeries, false);
                else
                {
                    int nearestSampleIndex = 0;
                    lineResult = new LineSeriesCoordinateSolveResult();
                    if (m_owner is IDataReader)
                    {
                        IDataReader reader = m_owner as IDataReader;
                        if (m_owner is SampleDataSeries)
                        {
                            SampleDataSeries series2 = m_owner as SampleDataSeries;
                            // Same closer-of-two choice as in drag solving, here around the stored
                            // m_dXValue.
                            nearestSampleIndex = series2.GetNearestSampleIndexToXValue(m_dXValue);

                            if (nearestSampleIndex + 1 < series2.m_iSampleDataCount)
                            {
                                if (Math.Abs(m_dXValue - reader.GetX(nearestSampleIndex + 1) ) < Math.Abs(m_dXValue - reader.GetX(nearestSampleIndex)))
                                    ++nearestSampleIndex;
                            }

                        }
                        else
                        {
                            nearestSampleIndex = SeriesBaseXY.BinarySearchNearestXValue(reader, m_dXValue, reader.GetSampleCount());
                        }
                        if (nearestSampleIndex >= 0)
                        {
                            nearestX = reader.GetX(nearestSampleIndex);
                            // Y is converted by the marker's Y axis and stored as both top and
                            // bottom.
                            lineResult.CoordTop = lineResult.CoordBottom = m_axisY.ValueToCoord(reader.GetY(nearestSampleIndex));
                        }
                        else
                            lineResult.SolveStatus = LineSeriesSolveStatus.NoPointsFound;
                    }
                    if (nearestSampleIndex >= 0)
                    {
                        lineResult.MinIndex = nearestSampleIndex;
                        lineResult.NearestX = (float)axisX.ValueToCoord(nearestX, minValue, maxValue);
                        lineResult.PointCount = 1;
                        lineResult.SolveStatus = LineSeriesSolveStatus.OK;
                    }
                    else
                        return false;
                }

                // Only region tick 0 with buffer index 1 uses the snapped X; every other pass
                // converts m_dXValue through the axis with the cursor offsets and binning range.
                if (lineResult.SolveStatus == LineSeriesSolveStatus.OK && regionTick == 0 && nBufferIndex == 1)
                {
                    binStartXCoord = lineResult.NearestX;
                    // The snapped X is kept when clipping is off, when it lies in [binningXStart,
                    // binningXEnd) on a non-scrolling axis, or when the symbol's width overlaps
                    // the range. With binning 100 to 500 and a 10-pixel symbol, X from 95 to 505
                    // passes; otherwise the marker is not drawn.
                    if (m_bClipInsideGraph == false ||
                        (axisX.m_enumScrollMode == XAxisScrollMode.None && binningXStart <= binStartXCoord && binStartXCoord < binningXEnd ||
                         binningXStart <= binStartXCoord + m_viewXYMarker.m_dWidth/2 && binStartXCoord - m_viewXYMarker.m_dWidth/2 <= binningXEnd))
                    {
                        // With synced data, the drag position's X is moved onto the snapped sample
                        // so that dragging continues from it.
                        if (m_bHasSyncedPositionData)
                        {
                            if (m_owner is FreeformPointLineSeries)
                            {
                                FreeformPointLineSeries series2 = m_owner as FreeformPointLineSeries;
                                if (series2.m_pointsType == FreeformPointLineSeries.PointsType.Points)
                                    m_axisPos_PX.X = series2.m_aPoints[lineResult.MinIndex].X;
                                else
                                    m_axisPos_PX.X = series2.m_aPointsWithErrors[lineResult.MinIndex].X;
                            }
                            else
                                m_axisPos_PX.X = nearestX;
                        }
                    }
                    else
                        return false;
                }
                else
                    binStartXCoord = (float)axisX.ValueToCoord(minValue, cursorOffsetValueX, cursorOffsetValueY, m_dXValue, cursorOffsetPXX, maxItemCount, binningXStart, binningXEnd);
            }
            else
            {
                binStartXCoord = (float)axisX.ValueToCoord(minValue, cursorOffsetValueX, cursorOffsetValueY, m_dXValue, cursorOffsetPXX, maxItemCount, binningXStart, binningXEnd);
            }

            //y
            bool isTrackable = series is ITrackable;
            bool isHighLowSeriesBase = series is HighLowSeriesBase;
            // Y placement for each vertical rule.
            switch (m_enumVertPosition)
            {
                // For freeform series, TrackSeries reuses the snap result or searches now, and
                // trackable series ask getItemYByX at the marker's X pixel. Any other series gets
                // zero coordinates with ignoreBounds set.
                case SeriesEventMarkerVerticalPosition.TrackSeries:
                    if (series is FreeformPointLineSeries)
                    {
                        FreeformPointLineSeries series2 = series as FreeformPointLineSeries;
                        // The hollow-axis conversion is requested only for AtXValue placement of a
                        // HollowYAxis symbol on a series whose line is visible.
                        bool convertHollowYAxis = m_enumHorizPosition == SeriesEventMarkerHorizontalPosition.AtXValue &&
                            series2.m_bLineVisible && m_symbol != null && (m_symbol.m_enumShape == SeriesMarkerPointShape.HollowYAxis ||
                                                                           m_symbol.m_enumShape == SeriesMarkerPointShape.HollowYAxisActive);

                        if (lineResult.SolveStatus != LineSeriesSolveStatus.OK) //snap to value, solved already
                            lineResult = SolveCoordFromFreeformPointLineSeries(minValue, maxValue, series2, convertHollowYAxis);

                        if (lineResult.SolveStatus == LineSeriesSolveStatus.OK)
                        {
                            if (m_enumHorizPosition == SeriesEventMarkerHorizontalPosition.SnapToPoints)
                                binStartXCoord = lineResult.NearestX;
                            startY = lineResult.CoordTop;
                        }
                    }
                    else if (series is LiteFreeformLineSeries)
                    {
                        LiteFreeformLineSeries series2 = series as LiteFreeformLineSeries;
                        bool convertHollowYAxis = m_enumHorizPosition == SeriesEventMarkerHorizontalPosition.AtXValue &&
                            series2.m_bVisible && m_symbol != null && (m_symbol.m_enumShape == SeriesMarkerPointShape.HollowYAxis ||
                                                                           m_symbol.m_enumShape == SeriesMarkerPointShape.HollowYAxisActive);
                        if (lineResult.SolveStatus != LineSeriesSolveStatus.OK) //snap to value, solved already
                            lineResult = SolveCoordFromLiteFreeformLineSeries(minValue, maxValue, series2, convertHollowYAxis);

                        if (lineResult.SolveStatus == LineSeriesSolveStatus.OK)
                        {
                            if (m_enumHorizPosition == SeriesEventMarkerHorizontalPosition.SnapToPoints)
                                binStartXCoord = lineResult.NearestX;
                            startY = lineResult.CoordTop;
                        }
                    }
                    else if (isTrackable) //use click point
                    {
                        // For trackable series with clipping on, Y is recomputed only while X is
                        // within [minValue, maxValue]; outside that range the last tracked Y is
                        // reused. High-low series use the top coordinate and others the midpoint
                        // of top and bottom: top 120 and bottom 140 give 130.
                        if (!m_bClipInsideGraph || (m_dXValue >= minValue && m_dXValue <= maxValue)) //only change value if inside graph
                        {
                            if (setSnapValue == false)
                                lineResult = getItemYByX(binStartXCoord, regionTick, -1);
                            if (lineResult.SolveStatus == LineSeriesSolveStatus.OK)
                            {
                                if (isHighLowSeriesBase)
                                    startY = lineResult.CoordTop;
                                else
                                    startY = (lineResult.CoordTop + lineResult.CoordBottom)/2;
                                this.m_fPointVerticalPosition = startY; //save this so can track it when graph moves
                            }
                        }
                        else
                            startY = m_fPointVerticalPosition;

                        if (previousIgnoreBounds) //reset ignore bounds if drag was used giving another non-trackable situation
                            needsInvalidation = true;
                    }
                    else //no tracking support, set hidden
                    {
                        startY = whiskerTopY = 0;
                        binStartXCoord = 0;
                        ignoreBounds = true; //invalidate (still draw) even if bounds hasnt changed
                    }

                    if (series is PointLineSeriesBase && IsShapeHollowYAxis()) //HollowYAxis with point line (or freeform) needs posX to follow series value also, not just y pos
                    {
                        if (lineResult.SolveStatus != LineSeriesSolveStatus.OK && series is FreeformPointLineSeries == false) //snap to value, solved already
                            lineResult = getItemYByX(binStartXCoord, regionTick, -1);

                        if (lineResult.SolveStatus == LineSeriesSolveStatus.OK)
                        {
                            // SnapToPoints uses the sample's X pixel, otherwise the X already
                            // computed; that X is then handed to the series to obtain the matching
                            // Y.
                            float pointHorizPos = m_enumHorizPosition == SeriesEventMarkerHorizontalPosition.SnapToPoints ? lineResult.NearestX : binStartXCoord;
                            binStartXCoord = pointHorizPos;
                            float xCoord = pointHorizPos;
                            if (series is HighLowSeriesBase)
                            {
                                (series as HighLowSeriesBase).GetCoords(ref xCoord, lineResult, true, ref startY, ref whiskerTopY, minValue, maxValue);
                                startY = whiskerTopY;
                                again = whiskerTopY != startY;
                            }
                            else if (series is FreeformPointLineSeries)
                            {
                                startY = lineResult.CoordBottom;
                            }
                            else
                                startY = series.GetItemY(ref xCoord, false, lineResult, new DigitalLineSeriesCoordinateSolveResult(), m_enumVertPosition == SeriesEventMarkerVerticalPosition.TrackSeries, minValue, maxValue, null);
                        }
                    }
                    break;
                // AtYValue converts the stored Y value and ZeroLevel converts 0 with the marker's
                // Y axis.
                case SeriesEventMarkerVerticalPosition.AtYValue:
                    startY = m_axisY.ValueToCoord(m_dYValue);
                    break;
                case SeriesEventMarkerVerticalPosition.ZeroLevel:
                    startY = m_axisY.ValueToCoord(0d);
                    break;
                // Axis-relative rules use the Y-axis region passed in: with top 100 and height
                // 200, YAxisTop gives 100, YAxisCenter 200 and YAxisBottom 300, and unknown values
                // fall back to the center.
                case SeriesEventMarkerVerticalPosition.YAxisTop:
                    startY = yAxesRegionTop;
                    break;
                case SeriesEventMarkerVerticalPosition.YAxisCenter:
                    startY = yAxesRegionTop + yAxesRegionHeight / 2;
                    break;
                case SeriesEventMarkerVerticalPosition.YAxisBottom:
                    startY = yAxesRegionTop + yAxesRegionHeight;
                    break;
                default:
                    startY = yAxesRegionTop + yAxesRegionHeight / 2;
                    break;
            }

            // During synced interaction, AtYValue markers and markers on series that are neither
            // trackable nor freeform take Y from the drag position, so the marker follows the
            // pointer.
            if (m_bHasSyncedPositionData)
            {
                if ((isTrackable == false && series is FreeformPointLineSeries == false) || m_enumVertPosition == SeriesEventMarkerVerticalPosition.AtYValue) //need to set at ValueToCoord mousePos, so the mousePos will be show for tracking solution
                    startY = m_axisY.ValueToCoord(m_axisPos_PX.Y);
            }
            else
            {
                // Without synced data the computed pixels are converted back into values and
                // stored in m_axisPos_PX, so a later drag starts from where the marker is drawn.
                double pixelX, pixelY;
                axisX.CoordToValue((int)binStartXCoord, out pixelX, m_bClipInsideGraph);
                m_axisY.CoordToValue(startY, out pixelY);
                m_axisPos_PX = new PointDouble2D(pixelX, pixelY);
            }

            // The offset is applied last, so it shifts the final pixels, including the whisker
            // top, without changing the stored values.
            if (m_offset != null)
            {
                binStartXCoord += m_offset.m_iX;
                startY += m_offset.m_iY;
                whiskerTopY += m_offset.m_iY;
            }

            // The marker has just been solved, so its pending redraw request is cleared.
            m_bNeedsInvalidation = false;

            return true; //no major errors (drawn)
        }

        /// <summary>
        /// Returns a string that represents the current object.
        /// </summary>
        public override string ToString()
        {
            return "";
        }

        /// <summary>
        /// Creates a new instance of the <see cref="Freezable"/> derived class.
        /// </summary>
        protected override Freezable CreateInstanceCore()
        {
            // Freezable cloning creates the new instance through the parameterless constructor, so
            // it starts with no owner or axes.
            return new SeriesEventMarker();
        }
    }
}
