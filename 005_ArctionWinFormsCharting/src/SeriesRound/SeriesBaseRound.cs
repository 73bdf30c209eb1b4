/*
 * Base for round-view chart series: it holds the line, point, palette and title styles and the
 * cached render objects built from them. Derived constructors must call Construct, because the
 * base constructors only set flags and the owner view and create no styles. Property setters
 * report changes through _ChartPropertyChanged, which adds extra flag bits when a child style
 * object is the sender and then passes the change on to the base node. A subclass rebuilds the
 * line, symbol and fill draw data while m_shouldUpdateVisualization is set. IsPositionOver
 * hit-tests against that draw data, and FreeDrawData releases it and forces a rebuild.
 */
using System;
using System.ComponentModel;

using System.Runtime.Serialization;
using System.Globalization;

using System.ComponentModel.Design;

using Arction.RenderingDefinitions;
using Arction.RenderingEngine;
using Arction.WinForms.Charting.Titles;
using Arction.WinForms.Charting.Miscellaneous;
using Arction.WinForms.Charting.Views.ViewRound;
using Arction.WinForms.Charting.Views;
using Arction.WinForms.Charting.MarkerTools;


namespace Arction.WinForms.Charting.SeriesRound
{
	/// <summary>
	/// PolarSeries base class.
	/// </summary>
	[Serializable, Description("PolarSeries base class.")]
	public abstract class SeriesBaseRound : DraggableObject, IDisposable, IDDContainer, ILegendBoxObjectContainer
	{
		/// <summary>
		/// Fill, line and symbol render objects are disposed together in FreeDrawData and in a
		/// subclass's visualization rebuild. They are renderer resources, so they are excluded from
		/// serialization.
		/// </summary>
		[NonSerialized]
		internal DrawData m_rdFillData;
		[NonSerialized]
		internal DrawData m_rdLine;
		[NonSerialized]
		internal DrawData m_rdSymbol;
		/// <summary>
		/// Point shape, annotation and debug render objects are released only in _FreeDrawData.
		/// </summary>
		[NonSerialized]
		internal DrawData m_rdPointShape;
		[NonSerialized]
		internal DrawData m_rdAnnotations;
		[NonSerialized]
		internal DrawData m_rdDebugInfo;

        [NonSerialized]
		internal LegendBoxObject m_legendBoxObject;

        /// <summary>
        /// Cleared by _InvalidateData whenever the data is invalidated.
        /// </summary>
        [NonSerialized]
        internal bool m_bPrevHit;

		[NonSerialized]
		protected ViewRoundBase m_View;

		protected const int ciPointInitialSize = 0;

		internal bool m_bPointsVisible;

		/// <summary>
		/// Count of valid entries in the point buffer, which can be longer than this count after a
		/// buffer grows. After deserialization it is zero until points are assigned again.
		/// </summary>
		[NonSerialized]
		internal int m_iPointCount;

		internal PolarColorStyle m_ColorStyle;
		internal string m_strUnitsText;

		/// <summary>
		/// Anchor position for the series title, recalculated during a visualization rebuild and
		/// not serialized.
		/// </summary>
		[NonSerialized]
		internal PointFloat m_textReference;

		private bool m_bAllowMarkerSnapping = true;

		/// <summary>
		/// When true, the draw data must be rebuilt. FreeDrawData, SetDrawOutside,
		/// _ApplyConstraints and deserialization set it, and the rebuild in a subclass clears it.
		/// </summary>
		[NonSerialized]
		internal bool m_shouldUpdateVisualization = true;

		internal bool m_bLineVisible = true;
		internal string m_strLegendBoxValuesFormat;

		/// <summary>
		/// Guards the point buffer and the point count while a subclass swaps or grows them. It is
		/// not serialized, so OnDeserialized must recreate it.
		/// </summary>
		[NonSerialized]
		protected object m_lockDataPoints = new object();

		#region -- Construction, Destruction ------------------------------------------------------------------------------------
		/// <summary>
		/// Leaves m_View unset, and the other fields keep their initializer values.
		/// </summary>
		protected SeriesBaseRound()
		{
		}
		/// <summary>
		/// Sets only flags, the legend value format and the owner view. The styles and the legend
		/// object come from Construct, which this constructor does not call.
		/// </summary>
		protected SeriesBaseRound(ViewRoundBase owner)	: base(owner as IChartNode)
		{
			m_bAllowMarkerSnapping = true;
			m_bIncludeInAutoFit = true;
			m_bShowInLegendBox = true;
			m_shouldUpdateVisualization = true;
			m_bLineVisible = true;
			m_strLegendBoxValuesFormat = "0.000";

			m_lockDataPoints = new System.Object();
			m_View = owner;
		}
		/// <summary>
		/// Child styles are disposed only when disposing is true. The references are dropped in
		/// both cases so that later code sees null rather than a disposed object.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if(disposing)
			{
                if (m_pointStyle != null)
					m_pointStyle.Dispose();
                if (m_legendBoxObject != null)
					m_legendBoxObject.Dispose();
                if (m_lineStyle != null)
					m_lineStyle.Dispose();
				if(m_title != null)
					m_title.Dispose();
				if(m_palette!=null)
					m_palette.Dispose();
			}
            m_legendBoxObject = null;
			m_lineStyle = null;
			m_title = null;
			m_pointStyle = null;
			m_palette = null;
			base.Dispose(disposing);
		}
		/// <summary>
		/// Non-serialized fields come back null or zero after deserialization. The lock and the
		/// legend object are rebuilt here, and the draw data is flagged for regeneration.
		/// </summary>
		[OnDeserialized]
		protected void OnDeserialized(StreamingContext context)
		{
			// Has to create new object on deserialization!.
			m_lockDataPoints = new System.Object();
			m_legendBoxObject = new LegendBoxObject(this);
			m_shouldUpdateVisualization = true;
		}
		#endregion -- Construction, Destruction -----------------------------------------------------------------------------------

		#region -- Protected methods --------------------------------------------------------------------------------------------
		/// <summary>
		/// This function is called from one of the constructors before construct actions.
		/// It is function as user might be able to override this.
		/// </summary>
		protected virtual void Construct()
		{
			// The legend object is created after the styles, so it sees a fully built series.
			Construct_LineStyle();
			Construct_PointShapeStyle();
			Construct_ValueRangePalette();
			Construct_Title();
            m_legendBoxObject = new LegendBoxObject(this);
		}
		void Construct_LineStyle()
		{
			m_lineStyle = new LineStyle(this);
			// Default line is 2 px wide with normal antialiasing.
			m_lineStyle.m_dWidth = 2;
			m_lineStyle.m_enumAntiAliasing = LineAntialias.Normal;
		}
		void Construct_PointShapeStyle()
		{
			m_pointStyle = new PointShapeStyle(this);
			// Default point is a red circle with a black second color, 10 by 10, with no linear
			// gradient.
			ChartTools.Color_to_Color3DUI(ref m_pointStyle.m_color1, ColorRD.Red, ref m_pointStyle.m_color1UI);
			ChartTools.Color_to_Color3DUI(ref m_pointStyle.m_color2, ColorRD.Black, ref m_pointStyle.m_color2UI);
			m_pointStyle.m_enumLinearGradientDirection = Direction.None;
			m_pointStyle.m_enumShape = Shape.Circle;
			m_pointStyle.m_dHeight = 10;
			m_pointStyle.m_dWidth = 10;
		}
		void Construct_ValueRangePalette()
		{
			m_palette = new ValueRangePalette();
		}
		void Construct_Title()
		{
			m_title = new RoundSeriesTitle(this, TextOrientation.ViewAligned);
			// Title starts hidden, with empty text at a 0 angle, red text and a 1-by-1 drop shadow
			// in black at alpha 200.
			m_title.m_bVisible = false;
			m_title.m_strTitleText = "";
			m_title.m_dAngle = 0;

			ChartTools.DrawingColor_to_Color3DUI(ref m_title.m_colorUI, System.Drawing.Color.Red, ref m_title.m_color1);
			ChartTools.Color_to_Color3DUI(ref m_title.m_shadow.m_color1, ColorRD.FromArgb(200, ColorRD.Black), ref m_title.m_shadow.m_colorUI);
			m_title.m_shadow.m_style = TextShadowStyle.DropShadow;
			m_title.m_shadow.m_offset.m_iX = 1;
			m_title.m_shadow.m_offset.m_iY = 1;
		}
		#endregion -- Protected methods ------------------------------------------------------------------------------------------

		#region -- Public interface methods -------------------------------------------------------------------------------------

		#region -- Virtual methods ----------------------------------------------------------------------------------------------
		/// <summary>
		/// Derived series supply min/max lookup and the post-calculation rebuild of the draw data.
		/// </summary>
		public abstract bool GetMinMaxFromXRange(out double yMin, out double yMax, double xRangeMin, double xRangeMax);
		internal abstract void UpdateDataVisualization_PostCalculation(double dTime);
		#endregion ---------------------------------------------------------------------------------------------------------------

		#region -- AllowMarkerSnapping, _AcceptMarkerSnapping -------------------------------------------------------------------

		/// <summary>
		/// Defines if the series can be snapped to by markers. 
		/// </summary>
		[Description("Defines if the series can be snapped to by markers. ")]
		[DefaultValue(true)]
		public bool AllowMarkerSnapping
		{
			get
			{ return m_bAllowMarkerSnapping; }
			set
			{
				// dirty if value changed
				if (SetAllowSnapping(value))
					_ChartPropertyChanged(this, this, 16u, "");
			}
		}
		private bool SetAllowSnapping(bool value)
		{
			if (m_bAllowMarkerSnapping == value)
				return false;

			m_bAllowMarkerSnapping = value;
			return true;
		}
		#endregion -- AllowMarkerSnapping, _AcceptMarkerSnapping ------------------------------------------------------------------

		#region -- InvalidateData -----------------------------------------------------------------------------------------------
		/// <summary>
		/// Clears the hit memory, then raises the 32u change so the chart reacts to the new data.
		/// </summary>
		public virtual void InvalidateData()
		{
			_InvalidateData();

			_ChartPropertyChanged(this, this, 32u, "");
		}
		internal void _InvalidateData()
		{
			m_bPrevHit = false;
		}

		#endregion -- InvalidateData ---------------------------------------------------------------------------------------------

		#region -- _DoMouseDragHit ----------------------------------------------------------------------------------------------
		internal override bool _DoMouseDragHit(UserInteractiveDeviceEventArgs args, UserInteractiveDeviceEventType eventType, eexej mouse, bool isKeyDownControl, bool isKeyDownShift, bool isKeyDownAlt)
		{
			// Resets to Idle and reports no change when interaction is disabled, when there is no
			// chart or renderer, or when Shift is held while the series clips inside the graph.
			if (!m_bUserInteraction || m_LightningChart == null || m_LightningChart.m_rd == null || ClipInsideGraph && isKeyDownShift)
			{
                m_HitState = UserInteractiveObject.InteractionState.Idle;
                return false;
			}

			base._DoMouseDragHit(args, eventType, mouse, isKeyDownControl, isKeyDownShift, isKeyDownAlt);

			// A click, double-click or button-up during a drag ends it. The state returns to Idle
			// and the call returns true so the release is handled.
			if (m_HitState == UserInteractiveObject.InteractionState.Drag && !m_noDragBack)
			{
				if (eventType == UserInteractiveDeviceEventType.ButtonClicked
					|| eventType == UserInteractiveDeviceEventType.ButtonDoubleClicked
					|| eventType == UserInteractiveDeviceEventType.ButtonUp)
				{
					m_HitState = UserInteractiveObject.InteractionState.Idle;
					m_bDragged = true;
					return true;
				}
			}
			// m_bDragged stays true once any drag has happened, because it is only ever ORed here.
			m_bDragged |= (m_HitState == UserInteractiveObject.InteractionState.Drag);

			// Returns true when the interaction state changed since the last call or a drag is
			// ongoing.
			return (m_HitState != m_HitStateOld) | (m_HitState == UserInteractiveObject.InteractionState.Drag);
		}
		#endregion -- _DoMouseDragHit -------------------------------------------------------------------------------------------


		#region -- IDDContainer methods -----------------------------------------------------------------------------------------

		void IDDContainer.FreeDrawData()
		{
            FreeDrawData(false);
		}
		/// <summary>
		/// Marks the series for a visualization rebuild before disposing the fill, line and symbol
		/// objects, then releases the rest through _FreeDrawData.
		/// </summary>
		internal virtual void FreeDrawData(bool bMemorySaveDispose= false)
		{
			m_shouldUpdateVisualization = true;

			DrawData.DisposeAndNull(ref m_rdFillData);
			DrawData.DisposeAndNull(ref m_rdLine);
			DrawData.DisposeAndNull(ref m_rdSymbol);

			_FreeDrawData();
		}
		internal virtual void _FreeDrawData()
		{
			m_rdPointShape.CheckAndDispose();
			m_rdAnnotations.CheckAndDispose();
			m_rdDebugInfo.CheckAndDispose();
			m_rdPointShape = null;
			m_rdAnnotations = null;
			m_rdDebugInfo = null;

            if (m_legendBoxObject != null)
            {
                // Empty legend rectangles force the legend entry to be laid out again.
                m_legendBoxObject.m_rect = RectangleRD.Empty;
                m_legendBoxObject.m_rectLine = RectangleRD.Empty;
            }
		}
		#endregion -- IDDContainer methods ----------------------------------------------------------------------------------------

		#region -- _IsPositionOver_DrawData -------------------------------------------------------------------------------------
		/// <summary>
		/// A hit is tested against the symbols first, then the line, then the fill for area series,
		/// and the first hit returns true. Without a chart or renderer nothing is hit.
		/// </summary>
		public override bool IsPositionOver(int x, int y, bool useDIP=false)
		{
            if (m_LightningChart == null || m_LightningChart.m_rd == null)
				return false;

			// DIP coordinates are converted to pixels in place, so the draw-data tests below work
			// in pixel space.
			if (useDIP)
				UserInteractiveObject.GetPixelSizeCoordinatesFromDIP(ref x, ref y);

			// With inner-circle clipping, a position whose amplitude falls below the axis minimum
			// (or above the maximum when the amplitude is reversed) lies in the clipped centre and
			// never counts as a hit.
			if (this is Arction.WinForms.Charting.SeriesPolar.SeriesBasePolar && (this as Arction.WinForms.Charting.SeriesPolar.SeriesBasePolar).CenterClipping ==
				CenterClipping.InnerCircle)
			{
				if ((!m_axisY.m_bAmplitudeReversed && m_axisY.CoordToValue(
			       new PointFloat(x, y), true).Amplitude < m_axisY.m_dMinAmplitude)
			       || (m_axisY.m_bAmplitudeReversed && m_axisY.CoordToValue(
			       new PointFloat(x, y), true).Amplitude > m_axisY.m_dMaxAmplitude))
					return false;
			}

			if (m_bPointsVisible)
			{
				if (m_LightningChart.m_rd.IsMouseOverDrawData(m_rdSymbol, x, y) == true)
					return true;
			}

			if (m_bLineVisible)
			{
				if (m_LightningChart.m_rd.IsMouseOverDrawData(m_rdLine, x, y) == true)
					return true;
			}

			if (this is Arction.WinForms.Charting.SeriesPolar.AreaSeriesPolar)
            {
                if (m_LightningChart.m_rd.IsMouseOverDrawData(m_rdFillData, x, y) == true)
					return true;
			}

			return false;
		}
		#endregion -- _IsPositionOver_DrawData ------------------------------------------------------------------------------------

		#region -- _ChartPropertyChanged ----------------------------------------------------------------------------------------

		/// <summary>
		/// When the series has a parent, a change in a point, line, color or palette style adds
		/// bits 32u and 64u, and a round axis title adds 2u. The change is then forwarded with this
		/// series as the sender.
		/// </summary>
		internal override void _ChartPropertyChanged(object senderObject, object senderData, uint flags, string tag)
		{
			if (m_Parent != null)
			{
				// Indicate new visualization required
				if (senderData is PointShapeStyle)
				{
					flags |= 32u;
					flags |= 64u;
				}
				else if (senderData is LineStyle)
				{
					flags |= 32u;
					flags |= 64u;
				}
				else if (senderData is PolarColorStyle)
				{
					flags |= 32u;
					flags |= 64u;
				}
				else if (senderData is ValueRangePalette)
				{
					flags |= 32u;
					flags |= 64u;
				}
				else if (senderData is RoundAxisTitle)
				{
					flags |= 2u;
				}
			}
			// Propagate
			base._ChartPropertyChanged(this, senderData, flags, tag);
		}
		#endregion -- _ChartPropertyChanged ---------------------------------------------------------------------------------------

		#region -- _ApplyConstraints --------------------------------------------------------------------------------------------
		/// <summary>
		/// Constraints are applied to the line, point and title styles in turn. Any change reported
		/// by them or by the base marks the draw data for a rebuild.
		/// </summary>
		internal override bool _ApplyConstraints(IChartNodeInt prop)
		{
			bool bRet = base._ApplyConstraints(prop);

			if (m_lineStyle != null)
				bRet |= m_lineStyle._ApplyConstraints(this);
            if (m_pointStyle != null)
				bRet |= m_pointStyle._ApplyConstraints(this);
            if (m_title != null)
				bRet |= m_title._ApplyConstraints(this);

			m_shouldUpdateVisualization |= bRet;
			return bRet;
		}
		#endregion -- _ApplyConstraints -------------------------------------------------------------------------------------------
		#endregion -- Public interface methods -----------------------------------------------------------------------------------
		#region ILegendBoxObjectContainer Members

		LegendBoxObject ILegendBoxObjectContainer._LegendBoxObject_Get()
		{
			return this.m_legendBoxObject;
		}
        /// <summary>
        /// Lets a series be used wherever its legend object is expected. A null series throws
        /// NullReferenceException on the field access.
        /// </summary>
        public static implicit operator LegendBoxObject(SeriesBaseRound s)
        {
            return s.m_legendBoxObject;
        }
		#endregion

		#region -- Public properties --

		/// <summary>
		/// Commas become dots before an invariant-culture parse, so "1,5" gives 1.5. "1,000.5"
		/// becomes "1.000.5", fails to parse and yields NaN, because every parse exception is
		/// swallowed.
		/// </summary>
		protected double ParseDouble(string value)
		{
			double dev = double.NaN;
			try
			{
				value = value.Replace(',', '.');

				dev = System.Double.Parse(value, System.Globalization.CultureInfo.InvariantCulture);
			}
			catch { }
			return dev;
		}
		/// <summary>
		/// Returns true only on an actual change, and also flags the draw data for a rebuild.
		/// </summary>
		private bool SetDrawOutside(bool _value)
		{
			if (m_bDrawOutside != _value)
			{
				m_bDrawOutside = _value;
				this.m_shouldUpdateVisualization = true;
				return true;
			}
			return false;
		}

		/// <summary>
		/// Stored inverted: the default false means ClipInsideGraph is true, which matches its
		/// DefaultValue.
		/// </summary>
		private bool m_bDrawOutside;
		/// <summary>
		/// Defines if the series is drawn outside the main chart circle.
		/// </summary>
		[Description("Defines if the series is drawn outside the main chart circle.")]
		[DefaultValue(true)]
		public bool ClipInsideGraph
		{
			get
			{
				return !m_bDrawOutside;
			}
			set
			{
				if (SetDrawOutside(!value))
					_ChartPropertyChanged(this, this, 32u, "");
			}
		}
		/// <summary>
		/// This method raises the change notification itself, so the IncludeInAutoFit setter
		/// ignores its return value.
		/// </summary>
		bool SetIncludeInAutoFit(bool bValue)
		{
			if (m_bIncludeInAutoFit != bValue)
			{
				m_bIncludeInAutoFit = bValue;
				_ChartPropertyChanged(this, this, 32u, "");
				return true;
			}
			return false;
		}

		private bool m_bIncludeInAutoFit = true;
		/// <summary>
		/// Defines if the series affects ZoomToFit operations.
		/// </summary>
		[Description("Defines if the series affects ZoomToFit operations.")]
		[DefaultValue(true)]
		public bool IncludeInAutoFit
		{
			get
			{
				return m_bIncludeInAutoFit;
			}
			set
			{
				SetIncludeInAutoFit(value);
			}
		}
		/// <summary>
		/// Is line visible or not.
		/// </summary>
		[Description("Is line visible or not.")]
		[DefaultValue(true)]
		public bool LineVisible
		{
			get
			{
				return m_bLineVisible;
			}
			set
			{
				// Unlike AllowMarkerSnapping, this setter and the other style setters below notify
				// with 48u (bits 16u and 32u) even when the value is unchanged.
				m_bLineVisible = value;
				_ChartPropertyChanged(this, this, 48u, "");
			}
		}
		/// <summary>
		/// Line style.
		/// </summary>
		[Description("Line style.")]
		public LineStyle LineStyle
		{
			get
			{
				return m_lineStyle;
			}
			set
			{
				_Construct_LineStyle(value);
				_ChartPropertyChanged(this, this, 48u, "");
			}
		}
        internal LineStyle m_lineStyle;

        /// <summary>
        /// A non-null style is adopted and has constraints applied with this series as parent. Null
        /// is replaced by a freshly built default style, so the property never stays null.
        /// </summary>
        void _Construct_LineStyle(LineStyle pLineStyle)
        {
            m_lineStyle = pLineStyle;
            if (m_lineStyle != null)
            {
                m_lineStyle._ApplyConstraints(this);
            }
            else
            {
                Construct_LineStyle();
            }
        }

        void _Construct_ColorStyle(PolarColorStyle colorStyle)
        {
            m_ColorStyle = colorStyle;
        }

		/// <summary>
		/// Are points visible or not.
		/// </summary>
		[Description("Are points visible or not.")]
		[DefaultValue(false)]
		public bool PointsVisible
		{
			get
			{
				return m_bPointsVisible;
			}
			set
			{

				m_bPointsVisible = value;
				_ChartPropertyChanged(this, this, 48u, "");
			}
		}
		/// <summary>
		/// Point style.
		/// </summary>
		[Description("Point style.")]
		public PointShapeStyle PointStyle
		{
			get
			{
				return m_pointStyle;
			}
			set
			{
				_Construct_PointShapeStyle(value);
				_ChartPropertyChanged(this, this, 48u, "");
			}
		}
        internal PointShapeStyle m_pointStyle;

        void _Construct_PointShapeStyle(PointShapeStyle pPointStyle)
        {
            m_pointStyle = pPointStyle;
            if (m_pointStyle != null)
            {
                m_pointStyle._ApplyConstraints(this);
            }
            else
            {
                Construct_PointShapeStyle();
            }
        }

		/// <summary>
		/// Point count stored in the Points array.
		/// </summary>
		[Description("Point count stored in the Points array.")]
		public int PointCount
		{
			get
			{
				return m_iPointCount;
			}
		}

		internal int m_iAssignPolarAxisIndex;

		/// <summary>
		/// Palette for color by Value.
		/// </summary>
		[Description("Palette for color by Value.")]
		public ValueRangePalette ValueRangePalette
		{
			get
			{
				return m_palette;
			}
			set
			{
				m_palette = value;
				_ChartPropertyChanged(this, this, 48u, "");
			}
		}
        internal ValueRangePalette m_palette;
        /// <summary>
        /// Unlike the line, point and title styles, a null palette is kept as is, not replaced by a
        /// default.
        /// </summary>
        void _Construct_ValueRangePalette(ValueRangePalette _palette)
        {
            m_palette = _palette;
            if (m_palette != null)
            {
                m_palette = _palette;
            }
        }

		/// <summary>
		/// Turn on coloring by Value.
		/// </summary>
		[Description("Turn on coloring by Value.")]
		public PolarColorStyle ColorStyle
		{
			get
			{
				return m_ColorStyle;
			}
			set
			{
				m_ColorStyle = value;
				_ChartPropertyChanged(this, this, 48u, "");
			}
		}
		/// <summary>
		/// Series title.
		/// </summary>
		[Description("Series title.")]
		public RoundSeriesTitle Title
		{
			get
			{
				return m_title;
			}
			set
			{
				_Construct_Title(value);
				_ChartPropertyChanged(this, this, 0u, "");
			}
		}
        internal RoundSeriesTitle m_title;

        /// <summary>
        /// Same rule as the line style: null rebuilds the default hidden title.
        /// </summary>
        void _Construct_Title(RoundSeriesTitle pTitle)
        {
            m_title = pTitle;
            if (m_title != null)
            {
                m_title._ApplyConstraints(this);
            }
            else
            {
                Construct_Title();
            }
        }

		/// <summary>
		/// Owner view.
		/// </summary>
		[Browsable(false), Description("Owner view.")]
		public ViewRoundBase OwnerView
		{
			get
			{
				// Null when the parent is not a round view.
				return m_Parent as ViewRoundBase;
			}
		}
		/// <summary>
		/// Is the series visible.
		/// </summary>
		[Description("Is the series visible.")]
		[DefaultValue(true)]
		public bool Visible
		{
			get
			{
				return m_bVisible;
			}
			set
			{
				m_bVisible = value;
				_ChartPropertyChanged(this, this, 0u, "");
			}
		}

		internal bool m_bShowInLegendBox = true;
		/// <summary>
		/// Enlists the series title text in Legend box of the chart.
		/// </summary>
		[Description("Enlists the series title text in Legend box of the chart.")]
		[DefaultValue(true)]
		public bool ShowInLegendBox
		{
			get
			{
				return m_bShowInLegendBox;
			}
			set
			{
				m_bShowInLegendBox = value;
				_ChartPropertyChanged(this, this, 16u, "");
			}
		}

		[DefaultValue(true)]
		[Description("Cursor tracking enabled.")]
		public bool CursorTrackEnabled
		{
			get
			{
				return m_bEnableCursorTracking;
			}
			set
			{
				m_bEnableCursorTracking = value;
				_ChartPropertyChanged(this, this, 0u, "");
			}
		}

		#endregion -- Public properties ------------------------------------------------------------------------------------------
	}
}
