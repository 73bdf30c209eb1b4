/*
 * Stores high/low point data for band-style XY series and turns it into pixel coordinates, cursor
 * answers and value queries; an AreaSeries uses its base value in place of each low value. Points
 * live in m_points, and only the first m_nPoints entries count; the binary searches and the
 * first/last-point extents expect them in ascending X order. _calcVisiblePointCoords maps the
 * visible slice to pixels under m_lockData and remembers where it stopped, so the next call can
 * resume from there. Column data lists, read under m_lockCursorResolverData, drive
 * SolveYCoordAtXCoord, _solveYCoordAtXCoord, _findCorrectColumnIndex and _assignColumn, which in
 * turn feed the data cursor. Property setters store a value and call IChartElement_Changing, and
 * FreeDrawData drops every piece of cached draw data so the next render rebuilds it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.Serialization;
using Arction.WinForms.Charting.Axes;
using Arction.WinForms.Charting.DataCursor;
using Arction.WinForms.Charting.EventMarkers;
using Arction.WinForms.Charting.TypeConverters;
using Arction.WinForms.Charting.Views.ViewXY;
using Arction.RenderingDefinitions;
using Arction.RenderingEngine;

namespace Arction.WinForms.Charting.SeriesXY
{
	/// <summary>
	/// HighLow series.
	/// </summary>
	[Serializable]
	[Description("HighLow series.")]
	[TypeConverter(typeof(GeneralTypeConverter))]
	public class HighLowSeriesBase : PointLineSeriesBase, ITrackable, IRealtimeShiftable, IPerPointColoredSeries, IDataReader, ISingleLineSeriesSolveResultReturningSeries, Arction.WinForms.Charting.DataCursor.IDataCursor<Arction.RenderingDefinitions.PointDouble2D>
	{
		/// <summary>
		/// Anti-alias area draw.
		/// </summary>
		[Description("Anti-alias area draw.")]
		[DefaultValue(false)]
		public bool Antialias
		{
			get
			{
				return m_bAntialias;
			}
			set
			{
				m_bAntialias = value;
				// The change notice is raised even when the new value equals the old one;
				// ScrollingStabilizing and ContinuousOverScaleBreak are the setters that compare
				// first.
				IChartElement_Changing(this, this, 32u, "");
			}
		}

		/// <summary>
		/// Starts false to match the DefaultValue attribute, which designers and serializers use to
		/// decide whether the value differs from its default.
		/// </summary>
		internal bool m_bAntialias = false;

		/// <summary>
		/// Stabilize scrolling mode by rounding shifting to nearest integer pixel position.
		/// </summary>
		[Description("Stabilize scrolling mode by rounding shifting to nearest integer pixel position.")]
		[DefaultValue(false)]
		public bool ScrollingStabilizing
		{
			get
			{
				return m_bScrollModeShiftPixelRounding;
			}
			set
			{
				// The old value is kept so the chart is told of a change only when the flag really
				// flips; setting the same value twice causes no redraw.
				bool bOldValue = m_bScrollModeShiftPixelRounding;
				m_bScrollModeShiftPixelRounding = value;
				if (bOldValue != m_bScrollModeShiftPixelRounding)
					IChartElement_Changing(this, this, 32u, "");
			}
		}

		/// <summary>
		/// Normal fill.
		/// </summary>
		[Description("Normal fill.")]
		public Fill Fill
		{
			get
			{
				return m_fill;
			}
			set
			{
				// _setFill takes care of disposing the previous fill and of creating a default
				// fill when the value is null, so the notification below sees a usable fill.
				this._setFill(value);

				//Invalidate chart.
				IChartElement_Changing(this, this, 32u, "");
			}
		}

		/// <summary>
		/// Owned by the series: it is disposed when replaced through _setFill or CreateFill, and
		/// again in Dispose.
		/// </summary>
		internal Fill m_fill;

		/// <summary>
		/// Exceed fill.
		/// </summary>
		[Description("Exceed fill.")]
		[DefaultValue(typeof(global::System.Drawing.Color), "Red")]
		public global::System.Drawing.Color ExceedColor
		{
			get
			{
				return this.m_colorExceedUI;
			}
			set
			{
				// The helper updates both the UI color and its rendering copy m_cExceed, which
				// must stay in step because drawing reads the rendering copy.
				this._setExceedColor(value);
				//Invalidate chart.
				IChartElement_Changing(this, this, 32u, "");
			}
		}

		/// <summary>
		/// Deceed fill.
		/// </summary>
		[Description("Deceed fill.")]
		[DefaultValue(typeof(global::System.Drawing.Color), "Green")]
		public global::System.Drawing.Color DeceedColor
		{
			get
			{
				return this.m_colorDeceedUI;
			}
			set
			{
				// Same pairing as ExceedColor: m_colorDeceedUI and m_cDeceed are written together
				// by the helper.
				this._setDeceedColor(value);
				//Invalidate chart.
				IChartElement_Changing(this, this, 32u, "");
			}
		}

		/// <summary>
		/// Simple highlight color when user interactive device is over.
		/// </summary>
		[Description("Simple highlight color when user interactive device is over.")]
		public global::System.Drawing.Color SimpleHighlightColor
		{
			get
			{
				return this.m_colorSimpleHighlightUI;
			}
			set
			{
				// The flag passed to IChartElement_Changing here differs from the one used by the
				// fill and limit setters.
				this._setSimpleHighlightColor(value);
				//Invalidate chart.
				IChartElement_Changing(this, this, 1024u, "");
			}
		}

		/// <summary>
		/// Use limits.
		/// </summary>
		[Description("Use limits.")]
		[DefaultValue(false)]
		public bool UseLimits
		{
			get
			{
				return m_bUseLimits;
			}
			set
			{
				// No check against the limits is made here; turning the flag on with any
				// ExceedLimit/DeceedLimit pair is accepted as is.
				m_bUseLimits = value;

				//Invalidate chart.
				IChartElement_Changing(this, this, 32u, "");
			}
		}

		internal bool m_bUseLimits;

		/// <summary>
		/// Exceed limit.
		/// </summary>
		[Description("Exceed limit.")]
		[DefaultValue(typeof(double), "100")]
		public double ExceedLimit
		{
			get
			{
				return m_dExceedLimit;
			}
			set
			{
				// The value is stored unchecked, so an ExceedLimit below DeceedLimit is possible
				// and left to the drawing code.
				m_dExceedLimit = value;

				//Invalidate chart.
				IChartElement_Changing(this, this, 32u, "");
			}
		}

		/// <summary>
		/// Initial value 100 matches the DefaultValue attribute above.
		/// </summary>
		internal double m_dExceedLimit = 100;

		/// <summary>
		/// Deceed limit (value "of below").
		/// </summary>
		[Description("Deceed limit (value \"of below\").")]
		[DefaultValue(typeof(double), "10")]
		public double DeceedLimit
		{
			get
			{
				return m_dDeceedLimit;
			}
			set
			{
				// Stored without range checks, like ExceedLimit.
				m_dDeceedLimit = value;

				//Invalidate chart.
				IChartElement_Changing(this, this, 32u, "");
			}
		}

		/// <summary>
		/// Initial value 10 matches the DefaultValue attribute.
		/// </summary>
		internal double m_dDeceedLimit = 10;

		/// <summary>
		/// Tells how often the draw data is cleared when using X-axis scroll mode.
		/// </summary>
		[Description("Tells how often the draw data is cleared when using X-axis scroll mode.")]
		[DefaultValue(typeof(int), "5")]
		public int ScrollModePointsKeepLevel
		{
			get
			{
				return m_iScrollModePointsKeepLevel;
			}
			set
			{
				//From 1 to 100
				if (value > 100)
					value = 100;
				// Out-of-range input is clamped rather than rejected: 0 or any negative becomes 1,
				// and 250 becomes 100.
				if (value < 1)
					value = 1;

				// No change notice follows, unlike the other setters, so a new level takes effect
				// only when the scroll code next reads it.
				m_iScrollModePointsKeepLevel = value;
			}
		}

		internal int m_iScrollModePointsKeepLevel = 5;

		/// <summary>
		/// Cursor tracking enabled.
		/// </summary>
		[Description("Cursor tracking enabled.")]
		[DefaultValue(true)]
		public bool CursorTrackEnabled
		{
			get
			{
				return m_bEnableCursorTracking;
			}
			set
			{
				// The flag passed here is 0u, unlike the drawing-property setters.
				m_bEnableCursorTracking = value;

				//Invalidate chart.
				IChartElement_Changing(this, this, 0u, "");
			}
		}

		#region Fields
		/// <summary>
		/// The three UI colors are serialized; their ColorRD rendering copies below are
		/// NonSerialized and are rebuilt from these after deserialization.
		/// </summary>
		private global::System.Drawing.Color m_colorSimpleHighlightUI;
		private global::System.Drawing.Color m_colorExceedUI;
		private global::System.Drawing.Color m_colorDeceedUI;

		/// <summary>
		/// Vertex buffers are kept as plain objects and released only through the renderer's
		/// DisposeVertexBuffer in FreeDrawData.
		/// </summary>
		[NonSerialized]
		internal object m_areaVertexBufferHigh;
		[NonSerialized]
		internal object m_areaVertexBufferLow;

		/// <summary>
		/// Legend icon and highlight draw data are runtime rendering objects, so they are excluded
		/// from serialization and freed in FreeDrawData.
		/// </summary>
		[NonSerialized]
		internal DrawData m_drawDataLegendIconHigh;
		[NonSerialized]
		internal DrawData m_drawDataLegendIconLow;
		[NonSerialized]
		internal DrawData m_drawDataHighlightHigh;
		[NonSerialized]
		internal DrawData m_drawDataHighlightLow;

		/// <summary>
		/// High and low point styles are separate objects; Dispose and _doOptInInvalidationChecking
		/// treat each one on its own.
		/// </summary>
		internal PointShapeStyle m_pointStyleHigh;
		internal PointShapeStyle m_pointStyleLow;
		internal bool m_bPointsVisibleLow;
		internal bool m_bPointsVisibleHigh;
		internal LineStyle m_lineStyleLow;

		/// <summary>
		/// The m_transientData_ fields hold per-render state; FreeDrawData clears
		/// m_transientData_drawDataCreated so the next draw starts over.
		/// </summary>
		[NonSerialized]
		internal float m_transientData_lastHighY;
		[NonSerialized]
		internal float m_transientData_lastLowY;
		[NonSerialized]
		internal bool m_transientData_hasPreviousColumn;
		[NonSerialized]
		internal float m_transientData_previousColumnX;
		[NonSerialized]
		internal float m_transientData_previousColumnY;
		[NonSerialized]
		internal DrawColumnForArea m_transientData_previousColumn;
		[NonSerialized]
		internal bool m_transientData_drawDataCreated;
		/// <summary>
		/// Although marked transient and NonSerialized, this backs the public
		/// IndividualPointColoring property, so after deserialization it falls back to the enum's
		/// default value.
		/// </summary>
		[NonSerialized]
		internal PointColoringTarget m_transientData_individualPointColoring;
		/// <summary>
		/// Set by GetNearestDataPoint to the line nearest the cursor and read by
		/// _getColorForLegendLineIcon.
		/// </summary>
		[NonSerialized]
		private WhichLineInside m_transientData_whichLineInside;

		/// <summary>
		/// The default highlight is white with alpha 128 of 255, about half transparent;
		/// _setDefaultColors copies it into the UI color field.
		/// </summary>
		[NonSerialized]
		internal ColorRD m_cSimpleHighlightColor = ColorRD.FromArgb(128, ColorRD.White);
		[NonSerialized]
		internal ColorRD m_cExceed = ColorRD.Red;
		[NonSerialized]
		internal ColorRD m_cDeceed = ColorRD.Green;

		/// <summary>
		/// Column data per X-axis segment: the main list serves segment index 0 and the secondary
		/// list serves index 1. Each entry spans m_graphSegmentLeft..m_graphSegmentRight in pixels
		/// and holds columns ordered along the axis.
		/// </summary>
		[NonSerialized]
		internal List<ColumnDataSegment<DrawColumnForArea>> m_listColumnDataMain = new List<ColumnDataSegment<DrawColumnForArea>>();
		[NonSerialized]
		internal List<ColumnDataSegment<DrawColumnForArea>> m_listColumnDataSecondary = new List<ColumnDataSegment<DrawColumnForArea>>();
		/// <summary>
		/// Draw data comes in pairs of lists: a DrawDataEntry list tied to axis segments and a flat
		/// DrawData list. _getDrawDataIndexForPixelsWrtAxisType keeps the entry lists aligned by
		/// index.
		/// </summary>
		[NonSerialized]
		internal List<DrawDataEntry> m_listColoredLineDrawData_lowData = new List<DrawDataEntry>();
		[NonSerialized]
		internal List<DrawData> m_listColoredLineDrawData_lowDataDrawData = new List<DrawData>();
		[NonSerialized]
		internal List<DrawDataEntry> m_listColoredLineDrawData_data = new List<DrawDataEntry>();
		[NonSerialized]
		internal List<DrawData> m_listColoredLineDrawData_dataDrawData = new List<DrawData>();
		[NonSerialized]
		internal List<DrawDataEntry> m_listColoredLineDrawData_high = new List<DrawDataEntry>();
		[NonSerialized]
		internal List<DrawData> m_listColoredLineDrawData_highDrawData = new List<DrawData>();
		[NonSerialized]
		internal List<DrawDataEntry> m_listColoredLineDrawData_low = new List<DrawDataEntry>();
		[NonSerialized]
		internal List<DrawData> m_listColoredLineDrawData_lowDrawData = new List<DrawData>();
		[NonSerialized]
		internal List<DrawDataEntry> m_listColoredLineDrawData_lowPoints = new List<DrawDataEntry>();
		[NonSerialized]
		internal List<DrawData> m_listColoredLineDrawData_lowPointsDrawData = new List<DrawData>();
		[NonSerialized]
		internal List<DrawDataEntry> m_listColoredLineDrawData_highPoints = new List<DrawDataEntry>();
		[NonSerialized]
		internal List<DrawData> m_listColoredLineDrawData_highPointsDrawData = new List<DrawData>();

		/// <summary>
		/// The low line starts visible; it controls whether low-line entries are created in
		/// _getDrawDataIndexForPixelsWrtAxisType.
		/// </summary>
		internal bool m_bLineVisibleLow = true;

		[NonSerialized]
		internal bool m_isLightlyDrcoratedMainLineStyle = true;

		/// <summary>
		/// The array can be longer than m_nPoints, because DeletePointsBeforeX reallocates with
		/// spare room; entries at m_nPoints and beyond are not data.
		/// </summary>
		internal HighLowSeriesPoint[] m_points = new HighLowSeriesPoint[0];
		#endregion

		#region Constructor
		/// <summary>
		/// Creates no members; Construct is not called on this path.
		/// </summary>
		internal HighLowSeriesBase()
		{
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="owner">Owner view.</param>
		/// <param name="axisX">X-axis of the series.</param>
		/// <param name="axisY">Y-axis of the series.</param>
		public HighLowSeriesBase(ViewXY owner, AxisX axisX, AxisY axisY)
			: base(owner)
		{
			// The axes are assigned before _create runs, so both are already in place by the time
			// the members are built.
			m_axisY = axisY;
			m_axisX = axisX;
			//Create data.
			base._create(owner);
		}

		protected const int ciPointInitialSize = 0;

		/// <summary>
		/// Creates the series members.
		/// </summary>
		protected override void Construct()
		{
			// The base members are built first, and the single point style from the base is then
			// discarded; this class disposes and invalidates its own high and low point styles.
			base.Construct();

			if (m_pointStyle != null)
			{
				m_pointStyle.Dispose();
				m_pointStyle = null;
			}

			//Create series fill.
			this.CreateFill();

			//Create series reversed fill.
			this.CreateReversedFill();

			// Runs after the fills are built and turns the ColorRD defaults set by the field
			// initializers (red, green, half-white) into the UI color fields.
			this._setDefaultColors();

		}

		#region constructor functions
		/// <summary>
		/// Each of these setters writes the UI color and its rendering copy together, so the two
		/// never drift apart through the property path.
		/// </summary>
		void _setExceedColor(System.Drawing.Color color)
		{
			this.m_colorExceedUI = color;
			this.m_cExceed = ExtensionsClass.ToColorRD(this.m_colorExceedUI);
		}
		void _setDeceedColor(System.Drawing.Color color)
		{
			this.m_colorDeceedUI = color;
			this.m_cDeceed = ExtensionsClass.ToColorRD(this.m_colorDeceedUI);
		}
		void _setSimpleHighlightColor(System.Drawing.Color color)
		{
			this.m_colorSimpleHighlightUI = color;
			this.m_cSimpleHighlightColor = ExtensionsClass.ToColorRD(this.m_colorSimpleHighlightUI);
		}
		void _setDefaultColors()
		{
			// Goes from rendering colors to UI colors; used only at construction, while the values
			// are still the field-initializer defaults.
			this.m_colorDeceedUI = ExtensionsClass.ToColor(m_cDeceed);
			this.m_colorExceedUI = ExtensionsClass.ToColor(m_cExceed);
			this.m_colorSimpleHighlightUI = ExtensionsClass.ToColor(this.m_cSimpleHighlightColor);
		}
		/// <summary>
		/// Goes from the serialized UI colors to the rendering copies; OnDeserialized needs it
		/// because the ColorRD fields are not serialized.
		/// </summary>
		void _numericRenderingColorValuesToUserInterfaceColors()
		{
			this.m_cDeceed = ExtensionsClass.ToColorRD(this.m_colorDeceedUI);
			this.m_cExceed = ExtensionsClass.ToColorRD(this.m_colorExceedUI);
			this.m_cSimpleHighlightColor = ExtensionsClass.ToColorRD(this.m_colorSimpleHighlightUI);
		}
		#endregion

		/// <summary>
		/// Creates normal fill.
		/// </summary>
		protected virtual void CreateFill()
		{
			// Any previous fill is disposed before a fresh one replaces it, so calling this again
			// does not leave the old object undisposed.
			if (this.m_fill != null)
			{
				this.m_fill.Dispose();
			}
			this.m_fill = new Fill(this);
			// The default normal fill is seeded with yellow, and both the rendering and UI color
			// fields are passed by reference.
			ChartTools.CalcColor(ref this.m_fill.m_cColor, ColorRD.Yellow, ref this.m_fill.m_colorUI);

		}

		/// <summary>
		/// Creates reversed fill.
		/// </summary>
		protected virtual void CreateReversedFill()
		{
			if (this.m_fillReverse != null)
			{
				this.m_fillReverse.Dispose();
			}
			this.m_fillReverse = new Fill(this);
			// The reverse fill gets purple as its default and is handled alongside m_fill in
			// disposal, invalidation and texture release.
			ChartTools.CalcColor(ref this.m_fillReverse.m_cColor, ColorRD.Purple, ref this.m_fillReverse.m_colorUI);
		}

		internal Fill m_fillReverse;
		/// <summary>
		/// Not created in this class; every use first checks it for null.
		/// </summary>
		internal Fill m_fillLegendIcon;

		#region override functions
		/// <summary>
		/// Creates line style.
		/// </summary>
		protected override void CreateLineStyle()
		{
			base.CreateLineStyle();
			// The main line defaults to width 2, normal anti-aliasing and lime color, on top of
			// whatever the base CreateLineStyle set.
			this.m_lineStyle.m_dWidth = 2;
			this.m_lineStyle.m_enumAntiAliasing = LineAntialias.Normal;
			ChartTools.CalcColor(ref this.m_lineStyle.m_cColor, ColorRD.Lime, ref this.m_lineStyle.m_colorUI);
		}

		/// <summary>
		/// Creates title style.
		/// </summary>
		protected override void CreateTitle()
		{
			base.CreateTitle();
			this.m_title.m_shadow.m_style = TextShadowStyle.Off;
			// An empty title makes the legend text returned by _getShowInLegendBox empty until the
			// user sets one.
			m_title.m_strTitleText = "";
			this.m_title.m_enumHorizAlign = AlignmentHorizontal.Right;
			this.m_title.m_enumVertAlign = AlignmentVertical.Top;
			// The old font reference is disposed before it is replaced with the series-title
			// default font.
			if (this.m_title.m_fontRef != null)
			{
				this.m_title.m_fontRef.Dispose();
			}
			this.m_title.m_fontDef = FontDefinitions.GetDefinition(DefaultFontType.SeriesTitle);
			this.m_title.m_fontRef = ExtensionsClass._toNode_FontRef(this.m_title.m_fontDef, this.m_title);
			ChartTools.CalcColor(ref this.m_title.m_cColor, ColorRD.Black, ref this.m_title.m_colorUI);
		}
		#endregion

		#region overrides defined by IChartItem interface

		internal override bool _getShowInLegendBox( out string legendText )
		{
			// The legend shows the title text; the return value only tells whether the series
			// appears in the legend box.
			legendText = this.m_title.m_strTitleText;
			return m_bShowInLegendBox;
		}

		internal override Arction.RenderingDefinitions.ColorRD _getTitleColor()
		{
			return this.m_title.m_cColor;
		}

		#endregion

		/// <summary>
		/// No bounds check: ixPt must be in 0..m_nPoints-1. For an AreaSeries the low value is the
		/// series base value rather than the stored YLow, so the band reaches down to the base
		/// line.
		/// </summary>
		internal void _getCurrentSeriesPointXYHighLow(int ixPt, out double x, out double yLow, out double yHigh)
		{
			x = this.m_points[ixPt].X;

			//AreaSeriesBase special case yLow == baseValue that is returned by using this function in place of yLow
			AreaSeries thisAsAreaSeries = this as AreaSeries;
			if (thisAsAreaSeries != null)
			{
				yLow = thisAsAreaSeries.m_dBaseValue;
			}
			else
			{
				yLow = this.m_points[ixPt].YLow;
			}

			yHigh = this.m_points[ixPt].YHigh;
		}


		/// <summary>
		/// Finds the top and bottom pixel Y at xCoord. Without a precise search, xCoord snaps to
		/// the column's NearestX and the column's own coordinates are returned. Otherwise it
		/// interpolates linearly between the two data points around xCoord, mapped into pixels
		/// through the matching axis segment.
		/// </summary>
		internal void _preciseCalcYFromX(ref float xCoord, LineSeriesCoordinateSolveResult result, bool bPreciseSearch,
			ref float yTopOut, ref float yBottomOut, double graphSegmentLeft, double graphSegmentRight)
		{
			int nPoints = m_nPoints;

			if (!bPreciseSearch)
			{
				xCoord = result.NearestX;
				yTopOut = result.CoordBottom;
				yBottomOut = result.CoordTop;
			}
			else
			{
				//From InRangeIndex - 1 till InRangeIndex + 1.
				float firstX = 0;
				float lastX = 0;

				// An exact hit on the column's pixel X needs no interpolation.
				if (xCoord == result.NearestX)
				{
					//No precise search needed.
					yTopOut = result.CoordBottom;
					yBottomOut = result.CoordTop;
				}
				else
				{
					//Determine indeces between.
					bool bReverseDrawOrder = false;
					// True when xCoord lies on the side of NearestX that comes earlier in data
					// order. With a normal axis, NearestX 100 and xCoord 97, the pair used is
					// MinIndex-1 and MinIndex; with a reversed axis the test flips because X
					// values grow to the left.
					if ((result.NearestX < xCoord && m_axisX.m_bReversed) || (xCoord < result.NearestX && !m_axisX.m_bReversed))
						bReverseDrawOrder = true;

					// The segment is looked up so that X values convert to pixels within the same
					// axis segment the cursor is in.
					int xSegmentIndex = m_axisX._findSegmentIndexAtPixel(xCoord);

					AxisSegment graphSegment = m_axisX._findSegmentAtPixel((int)xCoord, 0, xSegmentIndex, true);

					double x;
					double ylow;
					double yhigh;
					float yLowPixel;
					float yHighPixel;
					float dx;
					float dy;

					if (bReverseDrawOrder)
					{
						// With MinIndex 0 there is no earlier point, so the result snaps to the
						// column instead of extrapolating.
						int iVisibleRangeStart = result.MinIndex - 1;
						if (iVisibleRangeStart < 0)
						{
							//Extraplorate.
							xCoord = result.NearestX;
							yTopOut = result.CoordBottom;
							yBottomOut = result.CoordTop;
						}
						else
						{
							// The pair needs iVisibleRangeStart + 1 to be a valid point; otherwise
							// the result falls back to the column.
							if (iVisibleRangeStart < nPoints - 1)
							{
								//Get current 2 points.
								this._getCurrentSeriesPointXYHighLow(iVisibleRangeStart, out x, out ylow, out yhigh);

								firstX = m_axisX._valueToPixelsF(x, false, graphSegment);
								yLowPixel = m_axisY._valueToPixelsF(ylow);
								yHighPixel = m_axisY._valueToPixelsF(yhigh);

								this._getCurrentSeriesPointXYHighLow((iVisibleRangeStart + 1), out x, out ylow, out yhigh);

								lastX = m_axisX._valueToPixelsF(x, false, graphSegment);
								float yLowPixel2 = m_axisY._valueToPixelsF(ylow);
								float yHighPixel2 = m_axisY._valueToPixelsF(yhigh);

								// Linear interpolation per line, for example firstX 90, lastX 100,
								// low pixels 200 and 180, xCoord 95: 200 + (5 / 10) * (-20) = 190.
								// The high line uses the same ratio.
								dx = lastX - firstX;
								dy = yLowPixel2 - yLowPixel;
								yTopOut = yLowPixel + (xCoord - firstX) / dx * dy;

								dy = yHighPixel2 - yHighPixel;
								yBottomOut = yHighPixel + (xCoord - firstX) / dx * dy;
							}
							else
							{
								xCoord = result.NearestX;
								yTopOut = result.CoordBottom;
								yBottomOut = result.CoordTop;
							}
						}
					} //if (bReverseDrawOrder)
					else
					{
						// Forward case: interpolate between MinIndex and the next point. If
						// MinIndex is the last point, nothing is assigned and the caller's values
						// stay as passed in.
						int iVisibleRangeStart = result.MinIndex;

						if (iVisibleRangeStart < nPoints - 1)
						{
							this._getCurrentSeriesPointXYHighLow(iVisibleRangeStart, out x, out ylow, out yhigh);
							firstX = m_axisX._valueToPixelsF(x, false, graphSegment);
							yLowPixel = m_axisY._valueToPixelsF(ylow);
							yHighPixel = m_axisY._valueToPixelsF(yhigh);

							this._getCurrentSeriesPointXYHighLow(iVisibleRangeStart + 1, out x, out ylow, out yhigh);
							lastX = m_axisX._valueToPixelsF(x, false, graphSegment);
							float yLowPixel2 = m_axisY._valueToPixelsF(ylow);
							float yHighPixel2 = m_axisY._valueToPixelsF(yhigh);

							dx = lastX - firstX;
							dy = yLowPixel2 - yLowPixel;
							yTopOut = yLowPixel + (xCoord - firstX) / dx * dy;
							dy = yHighPixel2 - yHighPixel;
							yBottomOut = yHighPixel + (xCoord - firstX) / dx * dy;
						}
					}
				}
			}
		}


		/// <summary>
		/// Owned style and fill objects are disposed only when disposing is true, but their
		/// references are cleared in both cases so the series holds none afterwards.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (this.m_fill != null)
				{
					this.m_fill.Dispose();
				}
				if (this.m_fillReverse != null)
				{
					this.m_fillReverse.Dispose();
				}
				if (this.m_fillLegendIcon != null)
				{
					this.m_fillLegendIcon.Dispose();
				}
				if (this.m_lineStyleLow != null)
				{
					this.m_lineStyleLow.Dispose();
				}
				if (this.m_pointStyleHigh != null)
				{
					this.m_pointStyleHigh.Dispose();
				}
				if (this.m_pointStyleLow != null)
				{
					this.m_pointStyleLow.Dispose();
				}
				if (this.m_fillLegendIcon != null)
				{
					this.m_fillLegendIcon.Dispose();
				}

				// Draw data is freed while the fills still exist, because FreeDrawData also frees
				// each fill's own draw data and bitmap textures.
				this.FreeDrawData(false);
			}
			this.m_fill = null;
			this.m_fillReverse = null;
			this.m_fillLegendIcon = null;

			this.m_areaVertexBufferHigh = null;
			this.m_areaVertexBufferLow = null;

			this.m_lineStyleLow = null;
			this.m_pointStyleHigh = null;
			this.m_pointStyleLow = null;

			base.Dispose(disposing);
		}

		/// <summary>
		/// Invalidates data.
		/// </summary>
		public override void InvalidateData()
		{
			// Refreshes the X extents from the first and last points, which depends on ascending X
			// order, before the base invalidation runs.
			if (this.m_nPoints > 0)
			{
				this.m_stat.XMin = this.m_points[0].X;
				this.m_stat.XMax = this.m_points[this.m_nPoints - 1].X;
			}

			base.InvalidateData();

		}

		#endregion
		/// <summary>
		/// Assigning the fill that is already set returns early so it is not disposed out from
		/// under itself.
		/// </summary>
		private void _setFill(Fill fill)
		{
			if (this.m_fill == fill)
			{
				return;
			}
			if (this.m_fill != null)
			{
				this.m_fill.Dispose();
			}

			this.m_fill = fill;
			if (this.m_fill != null)
			{
				// The new fill is checked for pending invalidation with this series as the caller;
				// a null fill is replaced by CreateFill's default instead.
				this.m_fill._doOptInInvalidationChecking(this);
			}
			else
			{
				this.CreateFill();
			}
		}

		#region Transient Data Members
		PointColoringTarget IPerPointColoredSeries.PointColoringTaget
		{
			get
			{
				return m_transientData_individualPointColoring;
			}
		}
		#endregion

		#region Draw data
		/// <summary>
		/// Disposes every item in all paired draw-data lists, clears column data, frees fill draw
		/// data, releases vertex buffers and textures, then recomputes the lightly-decorated flag
		/// before the base clean-up.
		/// </summary>
		internal override void FreeDrawData(bool bForce = false)
		{
			ExtensionsClass.DisposeItems<DrawDataEntry>(this.m_listColoredLineDrawData_high);
			ExtensionsClass.DisposeItems<DrawDataEntry>(this.m_listColoredLineDrawData_low);
			ExtensionsClass.DisposeItems<DrawData>(this.m_listColoredLineDrawData_highDrawData);
			ExtensionsClass.DisposeItems<DrawData>(this.m_listColoredLineDrawData_lowDrawData);
			ExtensionsClass.DisposeItems<DrawDataEntry>(this.m_listLineDrawDataEntries);
			ExtensionsClass.DisposeItems<DrawData>(this.m_listLineDrawData);
			ExtensionsClass.DisposeItems<DrawDataEntry>(this.m_listColoredLineDrawData_data);
			ExtensionsClass.DisposeItems<DrawData>(this.m_listColoredLineDrawData_dataDrawData);
			ExtensionsClass.DisposeItems<DrawDataEntry>(this.m_listColoredLineDrawData_lowData);
			ExtensionsClass.DisposeItems<DrawData>(this.m_listColoredLineDrawData_lowDataDrawData);
			ExtensionsClass.DisposeItems<DrawDataEntry>(this.m_listPointDrawDataEntries);
			ExtensionsClass.DisposeItems<DrawData>(this.m_listPointDrawData);
			ExtensionsClass.DisposeItems<DrawDataEntry>(this.m_listColoredLineDrawData_highPoints);
			ExtensionsClass.DisposeItems<DrawData>(this.m_listColoredLineDrawData_highPointsDrawData);
			ExtensionsClass.DisposeItems<DrawDataEntry>(this.m_listColoredLineDrawData_lowPoints);
			ExtensionsClass.DisposeItems<DrawData>(this.m_listColoredLineDrawData_lowPointsDrawData);

			// The column lists hold plain arrays for cursor solving, so clearing them is enough;
			// they are rebuilt on the next render.
			if (this.m_listColumnDataMain != null)
			{
				this.m_listColumnDataMain.Clear();
			}
			if (this.m_listColumnDataSecondary != null)
			{
				this.m_listColumnDataSecondary.Clear();
			}

			if (this.m_fill != null)
			{
				this.m_fill._freeDrawData();
			}
			if (this.m_fillReverse != null)
			{
				this.m_fillReverse._freeDrawData();
			}
			if (this.m_fillLegendIcon != null)
			{
				this.m_fillLegendIcon._freeDrawData();
			}

			// DisposeAndNull clears these fields itself; the three Dispose calls below leave their
			// fields set, which is why those fields are cleared by hand further down.
			DrawData.DisposeAndNull(ref this.m_drawDataLine);
			DrawData.DisposeAndNull(ref this.m_drawDataLegendIconHigh);
			DrawData.DisposeAndNull(ref this.m_drawDataPoints);
			DrawData.DisposeAndNull(ref this.m_drawDataLegendIconLow);
			DrawData.Dispose(this.m_drawDataLegendIcon);
			DrawData.Dispose(this.m_drawDataHighlightLow);
			DrawData.Dispose(this.m_drawDataHighlightHigh);

			// Vertex buffers can only be released through a ready renderer.
			if (ExtensionsClass.IsReady(this.m_chartRef, false) && this.m_chartRef.m_rd != null)
			{
				this.m_chartRef.m_rd.DisposeVertexBuffer(ref this.m_areaVertexBufferHigh);
				this.m_chartRef.m_rd.DisposeVertexBuffer(ref this.m_areaVertexBufferLow);
			}
			else if (this._hasUndisposedRenderingResources())
			{
				// Without a renderer, any rendering resource still present is reported as
				// undisposed rather than silently dropped.
				LightningChart._reportUndisposedResources(1, true);
			}

			this._releaseBitmapFillTextures();

			this.m_areaVertexBufferHigh = null;
			this.m_areaVertexBufferLow = null;
			this.m_drawDataLegendIcon = null;
			this.m_drawDataHighlightLow = null;
			this.m_drawDataHighlightHigh = null;
			// -1 marks that no draw data index is current, so the next draw looks it up again.
			this.m_iCurrentDrawDataIndex = -1;

			bool isLightlyDecorated;
			// Rules are tested in order: a palette gives false; per-point colors give true; an
			// AreaSeries whose fill is not a plain solid color gives true; a HighLowSeries follows
			// the nested test below; anything else gives false.
			if (this.m_bUsePalette)
			{
				isLightlyDecorated = false;
			}
			else if (this.m_pointColors != null && this.m_pointColors.Length != 0)
			{
				isLightlyDecorated = true;
			}
			else if (this is AreaSeries && this.m_fill != null
				&& (this.m_fill.m_enumStyle != RectFillStyle.ColorOnly || this.m_fill.m_enumGradientFillType != GradientFill.Solid))
			{
				isLightlyDecorated = true;
			}
			else if (this is HighLowSeries && this.m_fill != null)
			{
				// For example, both fills ColorOnly with Solid gradients gives false, a reverse
				// fill with a non-solid gradient gives true, and a main fill using a bitmap style
				// falls to the else branch and gives true.
				if (this.m_fill.m_enumStyle == RectFillStyle.ColorOnly
					&& (this.m_fill.m_enumGradientFillType == GradientFill.Solid || this.m_fillReverse.m_enumStyle == RectFillStyle.ColorOnly))
				{
					isLightlyDecorated = this.m_fillReverse.m_enumGradientFillType != GradientFill.Solid;
				}
				else
				{
					isLightlyDecorated = true;
				}
			}
			else
			{
				isLightlyDecorated = false;
			}

			this.m_isLightlyDrcoratedMainLineStyle = isLightlyDecorated;
			// Cleared so the next render knows it must build draw data from scratch.
			this.m_transientData_drawDataCreated = false;

			base.FreeDrawData(bForce);
		}

		/// <summary>
		/// Reports whether any fill still has draw or vertex data, or any of this series' vertex
		/// buffers, line, point or legend draw data is still set; the highlight draw data is not
		/// part of the test.
		/// </summary>
		private bool _hasUndisposedRenderingResources()
		{
			bool bHasResources = false;
			if (this.m_fill != null)
			{
				bHasResources = this.m_fill.m_drawData != null || this.m_fill.m_vertexData != null;
			}
			if (this.m_fillReverse != null)
			{
				bHasResources |= this.m_fillReverse.m_drawData != null || this.m_fillReverse.m_vertexData != null;
			}
			if (this.m_fillLegendIcon != null)
			{
				bHasResources |= this.m_fillLegendIcon.m_drawData != null || this.m_fillLegendIcon.m_vertexData != null;
			}
			if (this.m_areaVertexBufferHigh != null)
			{
				bHasResources = true;
			}
			if (this.m_areaVertexBufferLow != null)
			{
				bHasResources = true;
			}
			if (this.m_drawDataLine != null)
			{
				bHasResources = true;
			}
			if (this.m_drawDataLegendIconHigh != null)
			{
				bHasResources = true;
			}
			if (this.m_drawDataPoints != null)
			{
				bHasResources = true;
			}
			if (this.m_drawDataLegendIconLow != null)
			{
				bHasResources = true;
			}
			if (this.m_drawDataLegendIcon != null)
			{
				bHasResources = true;
			}
			return bHasResources;
		}

		internal void _releaseBitmapFillTextures()
		{
			// A texture index of 0 or more means the fill holds a texture; the index is passed by
			// reference to ReleaseTexture.
			if (this.m_fill != null && this.m_fill.m_bitmapFill != null && 0 <= this.m_fill.m_bitmapFill.m_iTextureIndex)
			{
				ExtensionsClass.ReleaseTexture(this.m_chartRef, ref this.m_fill.m_bitmapFill.m_iTextureIndex);
			}
			if (this.m_fillReverse != null && this.m_fillReverse.m_bitmapFill != null && 0 <= this.m_fillReverse.m_bitmapFill.m_iTextureIndex)
			{
				ExtensionsClass.ReleaseTexture(this.m_chartRef, ref this.m_fillReverse.m_bitmapFill.m_iTextureIndex);
			}
			if (this.m_fillLegendIcon != null && this.m_fillLegendIcon.m_bitmapFill != null && 0 <= this.m_fillLegendIcon.m_bitmapFill.m_iTextureIndex)
			{
				ExtensionsClass.ReleaseTexture(this.m_chartRef, ref this.m_fillLegendIcon.m_bitmapFill.m_iTextureIndex);
			}
		}

		internal override void _freeLegendBoxDrawData()
		{
			// On top of the base legend clean-up, the high and low legend icons are disposed and
			// their fields cleared.
			base._freeLegendBoxDrawData();
			DrawData.DisposeAndNull(ref this.m_drawDataLegendIconHigh);
			DrawData.DisposeAndNull(ref this.m_drawDataLegendIconLow);
		}
		#endregion

		/// <summary>
		/// Gets X-value range of the series points.
		/// </summary>
		/// <param name="xMin">Minimum X value.</param>
		/// <param name="xMax">Maximum X value.</param>
		/// <returns>True if the series has points.</returns>
		public override bool GetXMinMax(out double xMin, out double xMax)
		{
			// With no points the outputs stay 0 and 0 and the result is false; otherwise the
			// extents come from the first and last points, which depends on ascending X.
			xMin = 0;
			xMax = 0;
			if (this.m_nPoints <= 0)
				return false;

			xMin = this.m_points[0].X;
			xMax = this.m_points[this.m_nPoints - 1].X;
			return true;
		}

		/// <summary>
		/// Gets Y-value range of the points in given X range.
		/// </summary>
		/// <param name="yMin">Minimum Y value.</param>
		/// <param name="yMax">Maximum Y value.</param>
		/// <param name="xRangeMin">X range minimum.</param>
		/// <param name="xRangeMax">X range maximum.</param>
		/// <param name="ignoreZeros">Ignore zero values.</param>
		/// <returns>True if points were found.</returns>
		public override bool GetMinMaxFromXRange(out double yMin, out double yMax, double xRangeMin, double xRangeMax, bool ignoreZeros)
		{
			// The start index is the last point at or before xRangeMin, so one point left of the
			// range is included. With X values 0,1,2,3 and range 1.5..2.5 the loop visits X=1 and
			// X=2 and stops at 3. A result of -1, meaning every point lies before the range,
			// becomes m_nPoints so the loop is skipped and false is returned.
			int startIndex = SeekVisibleRangeStartPointIndex(xRangeMin, 0);
			if (startIndex < 0)
				startIndex = this.m_nPoints;

			double min = double.MaxValue;
			double max = double.MinValue;
			double yHigh;
			double yLow;
			bool bFound = false;

			for (int i = startIndex; i < this.m_nPoints; i++)
			{
				if (this.m_points[i].X > xRangeMax)
					break;

				yHigh = this.m_points[i].YHigh;
				if (!ignoreZeros || yHigh != 0)
				{
					if (yHigh > max)
						max = yHigh;
					if (yHigh < min)
						min = yHigh;
				}

				yLow = this.m_points[i].YLow;
				if (!ignoreZeros || yLow != 0)
				{
					if (yLow > max)
						max = yLow;
					if (yLow < min)
						min = yLow;
				}

				// A point counts as found even when ignoreZeros skipped both of its values, so the
				// method can return true while yMin and yMax are still at double.MaxValue and
				// double.MinValue.
				bFound = true;
			}

			yMin = min;
			yMax = max;
			return bFound;
		}

		/// <summary>
		/// Maps visible points to pixels and returns the high coordinates. lowCoords is filled only
		/// for a HighLowSeries, since an AreaSeries uses its base value. pointColors has one entry
		/// per returned coordinate and stays zero unless per-point coloring is on. Resume data
		/// (last drawn X and index) is stored for the next call.
		/// </summary>
		internal PointFloat[] _calcVisiblePointCoords(double xMin, double xMax, int width, int marginLeft, int marginRight, int xSegmentIndex,
			double minXValue, int extraPointsBefore, out PointFloat[] lowCoords, double pixelShift, out int[] pointColors)
		{
			pointColors = new int[0];
			lowCoords = null;

			if (m_axisY == null || m_axisX == null || m_chartRef == null || m_nPoints < 1)
				return null;

			float graphTop, graphHeight;
			m_axisY.GetGraphSegmentTopAndHeight(out graphTop, out graphHeight);

			bool bXReversed = m_axisX.m_bReversed;
			bool bYReversed = m_axisY.m_bReversed;

			// With a reversed X axis the right edge moves in one pixel, because pixels are then
			// counted from the right.
			double left = marginLeft;
			double right = width - marginRight;
			if (bXReversed)
				right--;
			double graphWidth = width - left - marginRight;

			double yMinimum = m_axisY.m_dMinimum;
			double yMaximum = m_axisY.m_dMaximum;
			bool bYLog = m_axisY.m_scaleType == ScaleType.Logarithmic;
			bool bXLog = m_axisX.m_scaleType == ScaleType.Logarithmic;

			double xLogMin = m_axisX._getLogValue(xMin);
			double xLogMax = m_axisX._getLogValue(xMax);

			// A zero value span keeps a scale of 1. Example: width 600, margins 50 and 50, X range
			// 0..10 gives (600 - 1 - 100) / 10 = 49.9 pixels per unit.
			double xScale = 1;
			double yScale = 1;
			if (xMax - xMin != 0)
				xScale = (width - 1 - marginLeft - marginRight) / (xMax - xMin);
			if (yMaximum - yMinimum != 0)
				yScale = (graphHeight - 1f) / (yMaximum - yMinimum);

			// For the main segment, when segment layout exists, its graph area, pixels-per-value
			// and value range replace the values worked out from width and margins.
			if (xSegmentIndex == 0 && m_axisX.m_segment != null && m_axisX.m_segmentScale != null)
			{
				left = m_axisX.m_segment.m_graphArea.Left;
				right = m_axisX.m_segment.m_graphArea.Right;
				xScale = m_axisX.m_segmentScale.m_transform.m_pixelsPerValue;
				graphWidth = m_axisX.m_segment.m_graphArea.Width;
				xMin = m_axisX.m_segment.m_rangeStart;
				xMax = m_axisX.m_segment.m_rangeEnd;
			}

			int startIndex = -1;
			PointFloat[] highCoords = null;
			bool bColored = m_transientData_individualPointColoring != PointColoringTarget.Off;

			// Points are read under m_lockData so that additions, Clear and DeletePointsBeforeX
			// cannot change the array mid-scan.
			lock (m_lockData)
			{
				double startX = Math.Max(xMin, minXValue);
				if (m_points[m_nPoints - 1].X < startX)
					return null;

				// -1 means there is no resume point, so the start is searched from the larger of
				// the visible start and the last drawn X, beginning at the index remembered for
				// this segment; otherwise drawing continues right after the last index already
				// produced.
				if (m_cursorResolverAccelerator_lastDrawDataIndexGiven == -1)
				{
					startX = Math.Max(startX, m_lastDrawnXValue);
					int searchStartIndex = m_visibleRangeStartIndexMain;
					if (xSegmentIndex == 1)
						searchStartIndex = m_visibleRangeStartIndexSecondary;
					startIndex = SeekVisibleRangeStartPointIndex(startX, searchStartIndex);
				}
				else
				{
					startIndex = m_cursorResolverAccelerator_lastDrawDataIndexGiven + 1;
				}

				// Backs up extraPointsBefore points for continuity, clamped at 0: start 10 with 2
				// extra gives 8, while start 3 with 5 extra gives 0.
				if (startIndex < extraPointsBefore)
					startIndex = 0;
				else
					startIndex -= extraPointsBefore;

				// When the axis asks for a rescan, the start is searched again from xMin,
				// beginning one index before the current guess.
				if (m_axisX._needsRangeRescan(xSegmentIndex))
					startIndex = SeekVisibleRangeStartPointIndex(xMin, 0 < startIndex ? startIndex - 1 : 0);

				if (startIndex < 0)
					return null;

				// The start is remembered per segment so the next search for that segment begins
				// near it.
				if (xSegmentIndex == 1)
					m_visibleRangeStartIndexSecondary = startIndex;
				else
					m_visibleRangeStartIndexMain = startIndex;

				m_stat.PointCount = m_nPoints;
				if (startIndex <= m_nPoints - 1)
					m_stat.VisibleXMin = m_points[startIndex].X;

				bool bHighLow = this is HighLowSeries;
				double baseValue = 0;
				if (!bHighLow)
					baseValue = ((AreaSeries)this).m_dBaseValue;

				// One slot more than the remaining points is allocated; the arrays are trimmed to
				// the real count after the loop.
				int arraySize = m_nPoints - startIndex + 1;
				highCoords = new PointFloat[arraySize];
				pointColors = new int[arraySize];
				if (bHighLow)
					lowCoords = new PointFloat[arraySize];

				int coordCount = 0;
				double yMin = double.MaxValue;
				double yMax = double.MinValue;
				_updateYRangeWithPoint(this, ref yMin, ref yMax, m_nPoints - 1);

				int visibleCount = 0;
				bool bStoppedAtRangeEnd = false;
				double x = 0;
				double yHigh = 0;
				double yLow = 0;
				if (!bHighLow)
					yLow = baseValue;
				double xCoord;
				float roundedXCoord;
				float lastXCoord = 0;
				double shiftedXCoord = 0;
				double heightMinusOne = graphHeight - 1d;
				bool bDataBreaking = _isDataBreakingEnabled();
				// Break on NaN applies only when data breaking is enabled; a point is also dropped
				// when X or a Y equals the break value.
				bool bBreakOnNaN = bDataBreaking && m_dataBreaking.m_bBreakOnNaN;

				for (int i = startIndex; i < m_nPoints; i++)
				{
					// The counter rises before the break checks, so skipped points still add to
					// VisiblePointCount.
					visibleCount++;
					float yHighCoord = 0;
					float yLowCoord = 0;
					x = m_points[i].X;
					yHigh = m_points[i].YHigh;

					if (bDataBreaking && ((bBreakOnNaN && ChartTools.IsNaN(yHigh)) || (bBreakOnNaN && ChartTools.IsNaN(x))
						|| yHigh == m_dataBreaking.m_dValue || x == m_dataBreaking.m_dValue))
						continue;

					if (bHighLow)
						yLow = m_points[i].YLow;

					// A low value equal to the break value is kept when it is also the base value,
					// so with base and break both 0 an AreaSeries point is not dropped for its low
					// side.
					if (bDataBreaking && ((bBreakOnNaN && bHighLow && ChartTools.IsNaN(yLow)) || (bBreakOnNaN && ChartTools.IsNaN(x))
						|| (yLow == m_dataBreaking.m_dValue && yLow != baseValue) || x == m_dataBreaking.m_dValue))
						continue;

					// Logarithmic X places the point by the share of the log range it covers,
					// stretched over graphWidth - 1 pixels and measured from the right edge when
					// reversed.
					if (bXLog)
					{
						if (bXReversed)
							xCoord = right - (m_axisX._getLogValue(x) - xLogMin) * (graphWidth - 1d) / (xLogMax - xLogMin);
						else
							xCoord = left + (m_axisX._getLogValue(x) - xLogMin) * (graphWidth - 1d) / (xLogMax - xLogMin);
					}
					else if (bXReversed)
					{
						xCoord = right - (x - xMin) * xScale;
					}
					else
					{
						xCoord = left + (x - xMin) * xScale;
					}

					// Y pixels grow downward on a normal axis. Example: graphTop 20, graphHeight
					// 401, range 0..100 gives yScale 4, so y = 25 maps to 20 + 401 - 1 - 100 =
					// 320. A reversed axis measures down from graphTop instead.
					if (bYLog)
					{
						if (bYReversed)
						{
							yHighCoord = graphTop + (float)((m_axisY._getLogValue(yHigh) - m_axisY.m_dLogMinimum) * heightMinusOne / (m_axisY.m_dLogMaximum - m_axisY.m_dLogMinimum));
							yLowCoord = graphTop + (float)((m_axisY._getLogValue(yLow) - m_axisY.m_dLogMinimum) * heightMinusOne / (m_axisY.m_dLogMaximum - m_axisY.m_dLogMinimum));
						}
						else
						{
							yHighCoord = graphTop + graphHeight - 1f - (float)((m_axisY._getLogValue(yHigh) - m_axisY.m_dLogMinimum) * heightMinusOne / (m_axisY.m_dLogMaximum - m_axisY.m_dLogMinimum));
							yLowCoord = graphTop + graphHeight - 1f - (float)((m_axisY._getLogValue(yLow) - m_axisY.m_dLogMinimum) * heightMinusOne / (m_axisY.m_dLogMaximum - m_axisY.m_dLogMinimum));
						}
					}
					else if (bYReversed)
					{
						yLowCoord = graphTop - (float)((yLow - yMinimum) * -yScale);
						yHighCoord = graphTop - (float)((yHigh - yMinimum) * -yScale);
					}
					else
					{
						yLowCoord = graphTop + graphHeight - 1f - (float)((yLow - yMinimum) * yScale);
						yHighCoord = graphTop + graphHeight - 1f - (float)((yHigh - yMinimum) * yScale);
					}

					//Round to nearest pixel.
					shiftedXCoord = xCoord + pixelShift;
					if (shiftedXCoord < 0)
						shiftedXCoord = (int)(shiftedXCoord - 0.5);
					else
						shiftedXCoord = (int)(shiftedXCoord + 0.5);
					roundedXCoord = (float)shiftedXCoord;

					// The loop stops only when the previous point already reached xMax, so exactly
					// one point past the range end is drawn. With xMax 10 and points 9, 10.5, 11,
					// the point at 10.5 is kept and the loop breaks at 11, with 10.5 recorded as
					// the resume position.
					if (i > 0 && m_points[i - 1].X >= xMax)
					{
						m_stat.VisibleXMax = m_points[i - 1].X;
						m_lastDrawnXValue = m_points[i - 1].X;
						// lastXCoord is the unshifted, unrounded coordinate of the previous point.
						m_lastDrawnXCoord = lastXCoord;
						m_cursorResolverAccelerator_lastDrawDataIndexGiven = i - 1;
						bStoppedAtRangeEnd = true;
						break;
					}

					highCoords[coordCount].X = roundedXCoord;
					highCoords[coordCount].Y = yHighCoord;

					// Point colors are read through the IColorPointInt view of the stored point.
					if (bColored)
						pointColors[coordCount] = ((IColorPointInt)m_points[i]).ColorInt;

					if (bHighLow)
					{
						lowCoords[coordCount].X = roundedXCoord;
						lowCoords[coordCount].Y = yLowCoord;
					}

					coordCount++;

					// For an AreaSeries yLow holds the base value, so the base value is part of
					// the visible Y range.
					if (yHigh < yMin)
						yMin = yHigh;
					if (yHigh > yMax)
						yMax = yHigh;
					if (yLow < yMin)
						yMin = yLow;
					if (yLow > yMax)
						yMax = yLow;

					lastXCoord = (float)xCoord;
				}

				// When the loop ran to the end, the last point becomes the resume position so the
				// next call continues after it.
				if (m_nPoints > 0 && !bStoppedAtRangeEnd)
				{
					m_lastDrawnXValue = m_points[m_nPoints - 1].X;
					m_lastDrawnXCoord = lastXCoord;
					m_cursorResolverAccelerator_lastDrawDataIndexGiven = m_nPoints - 1;
				}

				m_stat.VisibleYMax = yMax;
				m_stat.VisibleYMin = yMin;
				m_stat.VisiblePointCount = visibleCount;

				// Trims all outputs to the number of points actually placed, leaving out skipped
				// points and the spare slot.
				Array.Resize<PointFloat>(ref highCoords, coordCount);
				Array.Resize<int>(ref pointColors, coordCount);
				if (lowCoords != null)
					Array.Resize<PointFloat>(ref lowCoords, coordCount);
			}

			return highCoords;
		}

		/// <summary>
		/// Collects the draw data from the first entry of every entry list plus all flat lists and
		/// asks the renderer for each one's first X. An ascending axis takes the smallest value and
		/// a reversed axis the largest; false means no draw data reported an X.
		/// </summary>
		internal bool _getFirstXCoord(AxisX xAxis, out float firstXCoord)
		{
			bool bAscending = !xAxis.m_bReversed;
			float min = float.MaxValue;
			float max = float.MinValue;
			float coord;
			List<DrawData> drawDatas = new List<DrawData>();

			if (m_listColoredLineDrawData_high != null && m_listColoredLineDrawData_high.Count > 0 && m_listColoredLineDrawData_high[0].m_drawDataList != null)
				drawDatas.AddRange(m_listColoredLineDrawData_high[0].m_drawDataList);
			if (m_listColoredLineDrawData_highDrawData != null)
				drawDatas.AddRange(m_listColoredLineDrawData_highDrawData);
			if (m_listColoredLineDrawData_low != null && m_listColoredLineDrawData_low.Count > 0 && m_listColoredLineDrawData_low[0].m_drawDataList != null)
				drawDatas.AddRange(m_listColoredLineDrawData_low[0].m_drawDataList);
			if (m_listColoredLineDrawData_lowDrawData != null)
				drawDatas.AddRange(m_listColoredLineDrawData_lowDrawData);
			if (m_listColoredLineDrawData_lowData != null && m_listColoredLineDrawData_lowData.Count > 0 && m_listColoredLineDrawData_lowData[0].m_drawDataList != null)
				drawDatas.AddRange(m_listColoredLineDrawData_lowData[0].m_drawDataList);
			if (m_listColoredLineDrawData_lowDataDrawData != null)
				drawDatas.AddRange(m_listColoredLineDrawData_lowDataDrawData);
			if (m_listColoredLineDrawData_data != null && m_listColoredLineDrawData_data.Count > 0 && m_listColoredLineDrawData_data[0].m_drawDataList != null)
				drawDatas.AddRange(m_listColoredLineDrawData_data[0].m_drawDataList);
			if (m_listColoredLineDrawData_dataDrawData != null)
				drawDatas.AddRange(m_listColoredLineDrawData_dataDrawData);
			if (m_listColoredLineDrawData_highPoints != null && m_listColoredLineDrawData_highPoints.Count > 0 && m_listColoredLineDrawData_highPoints[0].m_drawDataList != null)
				drawDatas.AddRange(m_listColoredLineDrawData_highPoints[0].m_drawDataList);
			if (m_listColoredLineDrawData_highPointsDrawData != null)
				drawDatas.AddRange(m_listColoredLineDrawData_highPointsDrawData);
			if (m_listColoredLineDrawData_lowPoints != null && m_listColoredLineDrawData_lowPoints.Count > 0 && m_listColoredLineDrawData_lowPoints[0].m_drawDataList != null)
				drawDatas.AddRange(m_listColoredLineDrawData_lowPoints[0].m_drawDataList);
			if (m_listColoredLineDrawData_lowPointsDrawData != null)
				drawDatas.AddRange(m_listColoredLineDrawData_lowPointsDrawData);
			if (m_listLineDrawDataEntries != null && m_listLineDrawDataEntries.Count > 0 && m_listLineDrawDataEntries[0].m_drawDataList != null)
				drawDatas.AddRange(m_listLineDrawDataEntries[0].m_drawDataList);
			if (m_listLineDrawData != null)
				drawDatas.AddRange(m_listLineDrawData);
			if (m_listPointDrawDataEntries != null && m_listPointDrawDataEntries.Count > 0 && m_listPointDrawDataEntries[0].m_drawDataList != null)
				drawDatas.AddRange(m_listPointDrawDataEntries[0].m_drawDataList);
			if (m_listPointDrawData != null)
				drawDatas.AddRange(m_listPointDrawData);

			for (int i = 0; i < drawDatas.Count; i++)
			{
				DrawData dd = drawDatas[i];
				if (m_chartRef.m_rd.GetFirstXCoord(dd, out coord))
				{
					if (bAscending && coord < min)
						min = coord;
					else if (!bAscending && coord > max)
						max = coord;
				}
			}

			if (bAscending)
			{
				firstXCoord = min;
				return firstXCoord < float.MaxValue;
			}

			firstXCoord = max;
			return firstXCoord > float.MinValue;
		}

		/// <summary>
		/// Seeks the index of the point where the visible range starts.
		/// </summary>
		/// <param name="startXValue">Start X value of the visible range.</param>
		/// <param name="currentRangeStartPointIndex">Index to start the search from.</param>
		/// <returns>Point index, or -1 if all points are before the start value.</returns>
		protected int SeekVisibleRangeStartPointIndex(double startXValue, int currentRangeStartPointIndex)
		{
			// Returns the last index whose X is at or before startXValue, or an exact match, so
			// drawing can start one point left of the edge. With X values 0,1,2,3 and start 1.5
			// the forward scan stops at index 2 and steps back to 1.
			int foundIndex = 0;
			int searchStartIndex = currentRangeStartPointIndex;

			if (m_nPoints == 0)
				return -1;

			// -1 means every point lies before the start value.
			if (m_points[m_nPoints - 1].X < startXValue)
				return -1;

			int index = 0;
			bool bFound = false;
			// A hint past the end is ignored and the search starts from index 0.
			if (searchStartIndex < m_nPoints)
				index = searchStartIndex;

			if (m_points[index].X > startXValue)
			{
				// When the hint is already past startXValue, the scan walks left to the first
				// point at or before it; if even point 0 lies after the start, the method returns
				// 0.
				for (int i = index; i >= 0; i--)
				{
					if (m_points[i].X <= startXValue)
					{
						foundIndex = i;
						bFound = true;
						break;
					}
				}
			}
			else
			{
				for (int i = index; i < m_nPoints; i++)
				{
					if (startXValue <= m_points[i].X)
					{
						foundIndex = i;
						if (startXValue < m_points[i].X && 0 < foundIndex)
							foundIndex--;
						bFound = true;
						break;
					}
				}
			}

			if (!bFound)
				return 0;

			return foundIndex;
		}

		/// <summary>
		/// Individual point coloring target.
		/// </summary>
		public PointColoringTarget IndividualPointColoring
		{
			get
			{
				return m_transientData_individualPointColoring;
			}
			set
			{
				// The setter always notifies, even when the value is unchanged.
				m_transientData_individualPointColoring = value;
				IChartElement_Changing(this, this, 0u, null);
			}
		}

		/// <summary>
		/// Draws a connecting area over ExcludeRange gap, if this flag is set.
		/// </summary>
		[Description("Draws a connecting area over ExcludeRange gap, if this flag is set.")]
		[DefaultValue(false)]
		public bool ContinuousOverScaleBreak
		{
			get
			{
				return m_bContinuousOverScaleBreak;
			}
			set
			{
				// Only an actual change stores the value and notifies the chart.
				if (m_bContinuousOverScaleBreak != value)
				{
					m_bContinuousOverScaleBreak = value;
					IChartElement_Changing(this, this, 0u, null);
				}
			}
		}

		/// <summary>
		/// Clears all points.
		/// </summary>
		public override void Clear()
		{
			// Replaces the array under m_lockData, so readers holding the lock see either the old
			// points or an empty series.
			base.Clear();
			lock (m_lockData)
			{
				m_points = new HighLowSeriesPoint[0];
				this.m_nPoints = 0;
				this.m_stat.PointCount = this.m_nPoints;
				this.m_stat.StatDataValid = false;
			}
			// Both axis segments, index 0 and 1, are marked changed so each rebuilds its draw
			// data.
			this.m_aHasPointsChangedSinceLastDrawdataUpdate[0] = true;
			this.m_aHasPointsChangedSinceLastDrawdataUpdate[1] = true;

			m_scrollShiftStartCoord = 0;
			m_scrollShiftEndCoord = 0;

			m_visibleRangeStartIndexMain = 0;
			m_visibleRangeStartIndexSecondary = 0;
			// -1 makes the next _calcVisiblePointCoords search for its start instead of continuing
			// after an index that no longer exists.
			this.m_cursorResolverAccelerator_lastDrawDataIndexGiven = -1;

			this.m_listColoredLineDrawData_high.Clear();
			this.m_listColoredLineDrawData_highDrawData.Clear();

			this.m_listColoredLineDrawData_low.Clear();
			this.m_listColoredLineDrawData_lowDrawData.Clear();

			this.m_listColoredLineDrawData_lowData.Clear();
			this.m_listColoredLineDrawData_lowDataDrawData.Clear();

			this.m_listColoredLineDrawData_data.Clear();
			this.m_listColoredLineDrawData_dataDrawData.Clear();

			//low pointdrawdata
			this.m_listColoredLineDrawData_lowPoints.Clear();
			this.m_listColoredLineDrawData_lowPointsDrawData.Clear();

			//high pointdrawdata
			this.m_listColoredLineDrawData_highPoints.Clear();
			this.m_listColoredLineDrawData_highPointsDrawData.Clear();

			this.IChartElement_Changing(this, this, 0u, "");
		}

		#region OldDataDropped ADD / REMOVE


		/// <summary>
		/// Delegate for event OldDataDroppedHandler.
		/// </summary>
		[Description("Delegate for event OldDataDroppedHandler.")]
		public delegate void OldDataDroppedEventHandler(object sender, OldDataDroppedHighLowSeriesBaseEventArgs e);

		/// <summary>
		/// Occurs when old data points have been dropped.
		/// </summary>
		[Description("Occurs when old data points have been dropped.")]
		[field: NonSerialized]
		public event OldDataDroppedEventHandler OldDataDropped;
		#endregion

		internal void _NotifyOldDataDroppedEvent(double existingDataPointMinX, double droppedBeforeX)
		{
			// Raised on the calling thread, and only when at least one handler is attached.
			if (OldDataDropped != null)
			{
				OldDataDroppedHighLowSeriesBaseEventArgs eventArgs = new OldDataDroppedHighLowSeriesBaseEventArgs();

				eventArgs.DroppedBeforeX = droppedBeforeX;
				eventArgs.ExistingDataPointMinX = existingDataPointMinX;
				eventArgs.Series = this;

				OldDataDropped(this, eventArgs);
			}
		}

		///<summary>Deletes points of the specified index range. Use for scrolling techniques. You should always call this function after points have been visualized! </summary>
		///<param name="xValue">Delete points before this X-axis value.</param>
		public void DeletePointsBeforeX(double xValue)
		{
			// Removes every point with X at or before xValue. If xValue is not greater than the
			// first point's X, nothing is removed, so a value equal to the first X keeps that
			// point.
			lock (this.m_lockData)
			{
				if (this.m_nPoints < 1 || this.m_points == null || xValue <= this.m_points[0].X)
					return;

				//Determine last point to delete.
				int min = 0;
				int max = this.m_nPoints - 1;

				//Use binary search to find point index.
				while (min != max)
				{
					// The rounded-up midpoint finds the last index with X <= xValue. With X values
					// 0,1,2,3,4 and xValue 2 it ends at index 2, so points 0 to 2 are removed.
					int mid = (int)Math.Ceiling((double)(min + max) / 2);
					if (xValue < m_points[mid].X)
						max = mid - 1;
					else
						min = mid;
				}

				int startDataPointIx = min + 1;

				// The new array is 1.5 times the remaining count in integer math: 10 remaining
				// gives 15 slots, 1 gives 1, and 0, when all points are removed, gives an empty
				// array.
				int newLength = (6 * (this.m_nPoints - startDataPointIx)) / 4;
				HighLowSeriesPoint[] newPoints = null;

				// Allocation of the array may fail with OutOfMemoryException
				// If allocation fails, some fallback mechanism may be needed
				// to reduced memory consumption later and free up some memory.
				try
				{
					newPoints = new HighLowSeriesPoint[newLength];
				}
				catch (OutOfMemoryException)
				{
					// After a failed allocation one forced collection is tried; if the retry also
					// fails, the error is reported when the chart is ready and the points stay
					// unchanged.
					System.GC.Collect();
					try
					{
						newPoints = new HighLowSeriesPoint[newLength];
					}
					catch (OutOfMemoryException ex)
					{
						// Delete points: OutOfMemory!
						if (ExtensionsClass.IsReady(this.m_chartRef, false))
							this.m_chartRef._event_RuntimeErrorOccured(MessageSeverity.RecoverableError, MessageType.MemoryAllocationError, this, Strings.MemoryAllocationFail, ex.StackTrace, false, ex);

						return;
					}
				}

				Array.Copy(this.m_points, startDataPointIx, newPoints, 0, this.m_nPoints - startDataPointIx);
				m_points = newPoints;

				this.m_nPoints -= startDataPointIx;
				this.m_stat.PointCount = this.m_nPoints;
				//If all points deleted
				if (this.m_nPoints > 0)
				{
					this.m_stat.XMin = this.m_points[0].X;
					this.m_stat.XMax = this.m_points[this.m_nPoints - 1].X;
				}

				//Change data point accelerator variables.
				m_pointStatVisibleRangeScanStartIndex -= startDataPointIx;
				if (m_pointStatVisibleRangeScanStartIndex < -1)
					m_pointStatVisibleRangeScanStartIndex = -1;

				m_cursorResolverAccelerator_lastDrawDataIndexGiven -= startDataPointIx;
				if (m_cursorResolverAccelerator_lastDrawDataIndexGiven < -1)
					m_cursorResolverAccelerator_lastDrawDataIndexGiven = -1;

			}
		}

		/// <summary>
		/// Picks the draw data slot for the current X-axis segment. Scroll modes use a single slot
		/// at index 0, created on first use for each visible part. Otherwise the high list is
		/// searched first, then the low list, then the line and point lists for visible parts; with
		/// no match a new entry is added to each list.
		/// </summary>
		internal int _getDrawDataIndexForPixelsWrtAxisType()
		{
			if (m_axisX == null)
				return -1;

			if (m_axisX.m_enumScrollMode != XAxisScrollMode.None)
			{
				if (this.m_listColoredLineDrawData_high.Count < 1)
					this.m_listColoredLineDrawData_high.Add(new DrawDataEntry(m_axisX.m_segment));
				if (this.m_listColoredLineDrawData_low.Count < 1)
					this.m_listColoredLineDrawData_low.Add(new DrawDataEntry(m_axisX.m_segment));
				if (this.m_bLineVisible && this.m_listColoredLineDrawData_data.Count < 1)
					this.m_listColoredLineDrawData_data.Add(new DrawDataEntry(m_axisX.m_segment));
				if (this.m_bLineVisibleLow && this.m_listColoredLineDrawData_lowData.Count < 1)
					this.m_listColoredLineDrawData_lowData.Add(new DrawDataEntry(m_axisX.m_segment));
				if (this.m_bPointsVisibleHigh && this.m_listColoredLineDrawData_highPoints.Count < 1)
					this.m_listColoredLineDrawData_highPoints.Add(new DrawDataEntry(m_axisX.m_segment));
				if (this.m_bPointsVisibleLow && this.m_listColoredLineDrawData_lowPoints.Count < 1)
					this.m_listColoredLineDrawData_lowPoints.Add(new DrawDataEntry(m_axisX.m_segment));

				return 0;
			}

			int drawDataIx = -1;
			if (this.m_listColoredLineDrawData_high.Count > 0)
			{
				//Find same drawdataset.
				for (int i = 0; i < this.m_listColoredLineDrawData_high.Count; i++)
				{
					if (this.m_listColoredLineDrawData_high[i].IsSameSegment(m_axisX.m_segment))
					{
						drawDataIx = i;
						break;
					}
				}
			}
			if (drawDataIx < 0)
			{
				//Find same drawdataset.
				for (int i = 0; i < this.m_listColoredLineDrawData_low.Count; i++)
				{
					if (this.m_listColoredLineDrawData_low[i].IsSameSegment(m_axisX.m_segment))
					{
						drawDataIx = i;
						break;
					}
				}
			}

			if (drawDataIx < 0 && this.m_bLineVisible)
			{
				for (int i = 0; i < this.m_listColoredLineDrawData_data.Count; i++)
				{
					if (this.m_listColoredLineDrawData_data[i].IsSameSegment(m_axisX.m_segment))
					{
						drawDataIx = i;
						break;
					}
				}
			}

			if (drawDataIx < 0 && this.m_bLineVisibleLow)
			{
				for (int i = 0; i < this.m_listColoredLineDrawData_lowData.Count; i++)
				{
					if (this.m_listColoredLineDrawData_lowData[i].IsSameSegment(m_axisX.m_segment))
					{
						drawDataIx = i;
						break;
					}
				}
			}

			if (drawDataIx < 0 && this.m_bPointsVisibleHigh)
			{
				for (int i = 0; i < this.m_listColoredLineDrawData_highPoints.Count; i++)
				{
					if (this.m_listColoredLineDrawData_highPoints[i].IsSameSegment(m_axisX.m_segment))
					{
						drawDataIx = i;
						break;
					}
				}
			}

			if (drawDataIx < 0 && this.m_bPointsVisibleLow)
			{
				for (int i = 0; i < this.m_listColoredLineDrawData_lowPoints.Count; i++)
				{
					if (this.m_listColoredLineDrawData_lowPoints[i].IsSameSegment(m_axisX.m_segment))
					{
						drawDataIx = i;
						break;
					}
				}
			}

			//None found, add
			if (drawDataIx < 0)
			{
				this.m_listColoredLineDrawData_high.Add(new DrawDataEntry(m_axisX.m_segment));
				this.m_listColoredLineDrawData_low.Add(new DrawDataEntry(m_axisX.m_segment));
				if (m_bLineVisible)
					this.m_listColoredLineDrawData_data.Add(new DrawDataEntry(m_axisX.m_segment));

				if (m_bLineVisibleLow)
					this.m_listColoredLineDrawData_lowData.Add(new DrawDataEntry(m_axisX.m_segment));

				if (this.m_bPointsVisibleHigh)
					this.m_listColoredLineDrawData_highPoints.Add(new DrawDataEntry(m_axisX.m_segment));

				if (this.m_bPointsVisibleLow)
					this.m_listColoredLineDrawData_lowPoints.Add(new DrawDataEntry(m_axisX.m_segment));
			}

			// A matching entry keeps its index; a newly added one is the last in the list.
			return drawDataIx < 0 ? this.m_listColoredLineDrawData_high.Count - 1 : drawDataIx;
		}

		double IDataReader.GetX(int index)
		{
			// Indexes outside the array return NaN rather than throwing.
			if (this.m_points != null && 0 <= index && index < this.m_points.Length)
			{
				return this.m_points[index].X;
			}
			return double.NaN;
		}

		double IDataReader.GetY(int index)
		{
			if (this.m_points != null && 0 <= index && index < this.m_points.Length)
			{
				// The Y reported through IDataReader is the high value.
				return this.m_points[index].YHigh;
			}
			return double.NaN;

		}

		#region Cursor tracking
		#region BInary search helper functions

		/// <summary>
		/// Two-level binary search: first the column segment whose first column's X (last column on
		/// a reversed axis) is not beyond iCoordX, then the column within it. Segments starting at
		/// 0, 100 and 200 with iCoordX 150 select segment 1. Callers must pass a non-empty list
		/// whose column arrays are not empty.
		/// </summary>
		private int _searchColumnIndex(float iCoordX, List<ColumnDataSegment<DrawColumnForArea>> DArray, out int iAreaArrayIx)
		{
			iAreaArrayIx = -1;

			if (DArray == null)
				return -1;

			int max = DArray.Count - 1;
			int min = 0;

			if (this.m_axisX.m_bReversed)
			{
				//Binary search
				while (min != max)
				{
					int mid = (int)Math.Ceiling((double)(min + max) / 2);
					DrawColumnForArea[] midColumns = DArray[mid].m_areaDrawDataArray;

					if (iCoordX < midColumns[midColumns.Length - 1].iX)
					{
						min = mid;
					}
					else
					{
						max = mid - 1;
					}
				}
			}
			else
			{
				//Binary search
				while (min != max)
				{
					int mid = (int)Math.Ceiling((double)(min + max) / 2);

					if (iCoordX < DArray[mid].m_areaDrawDataArray[0].iX)
					{
						max = mid - 1;
					}
					else
					{
						min = mid;
					}
				}
			}

			// The segment found is returned through iAreaArrayIx and the column index through the
			// return value.
			iAreaArrayIx = min;

			DrawColumnForArea[] columns = DArray[iAreaArrayIx].m_areaDrawDataArray;
			int minDataPointIndex = 0;
			int maxDataPointIndex = columns.Length - 1;

			if (this.m_axisX.m_bReversed)
			{
				while (minDataPointIndex != maxDataPointIndex)
				{
					int mid = (int)Math.Ceiling((double)(minDataPointIndex + maxDataPointIndex) / 2);
					if (iCoordX < columns[mid].iX)
						minDataPointIndex = mid;
					else
						maxDataPointIndex = mid - 1;
				}
			}
			else
			{
				while (minDataPointIndex != maxDataPointIndex)
				{
					int mid = (int)Math.Ceiling((double)(minDataPointIndex + maxDataPointIndex) / 2);
					if (iCoordX < columns[mid].iX)
						maxDataPointIndex = mid - 1;
					else
						minDataPointIndex = mid;
				}
			}

			return minDataPointIndex;
		}

		#endregion

		/// <summary>
		/// Solves the top and bottom Y coordinates of the series at given X coordinate.
		/// </summary>
		/// <param name="x">X coordinate to solve at</param>
		/// <param name="useDIP">Is the coordinate given in device independent pixels</param>
		/// <returns>Solve result</returns>
		public LineSeriesCoordinateSolveResult SolveYCoordAtXCoord(float x, bool useDIP = false)
		{
			int xAxisSegmentIndex = -1;
			int findDrawDataIndex = -1;

			// DIP input is converted to device pixels before any lookup, since the column data is
			// stored in pixels.
			if (useDIP)
				x = DpiHelper.DipToPx(x, true);

			lock (m_lockCursorResolverData)
			{
				// Only the entry lookup holds the lock here; _solveYCoordAtXCoord takes the same
				// lock again to read the columns.
				xAxisSegmentIndex = this.m_axisX._findSegmentIndexAtPixel(x);
				if (xAxisSegmentIndex < 0)
				{
					return new LineSeriesCoordinateSolveResult() { SolveStatus = LineSeriesSolveStatus.NoPointsFound };
				}

				List<ColumnDataSegment<DrawColumnForArea>> DArray;
				if (xAxisSegmentIndex == 0)
				{
					DArray = this.m_listColumnDataMain;
				}
				else
				{
					DArray = this.m_listColumnDataSecondary;
				}

				if (DArray != null && DArray.Count > 0)
				{
					for (int i = 0; i < DArray.Count; i++)
					{
						ColumnDataSegment<DrawColumnForArea> entry = DArray[i];

						// The first entry whose pixel span contains x wins; spans are inclusive at
						// both ends.
						if (entry.m_graphSegmentLeft <= x && x <= entry.m_graphSegmentRight)
						{
							findDrawDataIndex = i;
							break;
						}
					}
				}
			}

			if (findDrawDataIndex == -1)
			{
				return new LineSeriesCoordinateSolveResult() { SolveStatus = LineSeriesSolveStatus.NoPointsFound };
			}

			return _solveYCoordAtXCoord(x, xAxisSegmentIndex, findDrawDataIndex);
		}


		internal void _deleteDrawDataBeforeX(AxisX xAxis, double xValue)
		{
			// The cut-off value is converted to a pixel X once and used for every draw data below.
			float xCoord = xAxis.ValueToCoord(xValue, true);

			if (m_listColoredLineDrawData_high != null)
			{
				for (int i = 0; i < m_listColoredLineDrawData_high.Count; i++)
				{
					for (int j = 0; j < m_listColoredLineDrawData_high[i].m_drawDataList.Count; j++)
					{
						DrawData dd = m_listColoredLineDrawData_high[i].m_drawDataList[j];
						// A reversed axis places older values on the right, so data after the
						// coordinate is deleted instead of before it.
						if (xAxis.m_bReversed)
						{
							m_chartRef.m_rd.DeleteRenderingDataAfterX(dd, xCoord);
						}
						else
						{
							m_chartRef.m_rd.DeleteRenderingDataBeforeX(dd, xCoord);
						}
					}
				}
			}
			if (m_listColoredLineDrawData_highDrawData != null)
			{
				for (int i = 0; i < m_listColoredLineDrawData_highDrawData.Count; i++)
				{
					DrawData dd = m_listColoredLineDrawData_highDrawData[i];
					if (xAxis.m_bReversed)
					{
						m_chartRef.m_rd.DeleteRenderingDataAfterX(dd, xCoord);
					}
					else
					{
						m_chartRef.m_rd.DeleteRenderingDataBeforeX(dd, xCoord);
					}
				}
			}

			if (m_listColoredLineDrawData_low != null)
			{
				for (int i = 0; i < m_listColoredLineDrawData_low.Count; i++)
				{
					for (int j = 0; j < m_listColoredLineDrawData_low[i].m_drawDataList.Count; j++)
					{
						DrawData dd = m_listColoredLineDrawData_low[i].m_drawDataList[j];
						if (xAxis.m_bReversed)
						{
							m_chartRef.m_rd.DeleteRenderingDataAfterX(dd, xCoord);
						}
						else
						{
							m_chartRef.m_rd.DeleteRenderingDataBeforeX(dd, xCoord);
						}
					}
				}
			}
			if (m_listColoredLineDrawData_lowDrawData != null)
			{
				for (int i = 0; i < m_listColoredLineDrawData_lowDrawData.Count; i++)
				{
					DrawData dd = m_listColoredLineDrawData_lowDrawData[i];
					if (xAxis.m_bReversed)
					{
						m_chartRef.m_rd.DeleteRenderingDataAfterX(dd, xCoord);
					}
					else
					{
						m_chartRef.m_rd.DeleteRenderingDataBeforeX(dd, xCoord);
					}
				}
			}

			if (m_listColoredLineDrawData_lowData != null)
			{
				for (int i = 0; i < m_listColoredLineDrawData_lowData.Count; i++)
				{
					for (int j = 0; j < m_listColoredLineDrawData_lowData[i].m_drawDataList.Count; j++)
					{
						DrawData dd = m_listColoredLineDrawData_lowData[i].m_drawDataList[j];
						if (xAxis.m_bReversed)
						{
							m_chartRef.m_rd.DeleteRenderingDataAfterX(dd, xCoord);
						}
						else
						{
							m_chartRef.m_rd.DeleteRenderingDataBeforeX(dd, xCoord);
						}
					}
				}
			}
			if (m_listColoredLineDrawData_lowDataDrawData != null)
			{
				for (int i = 0; i < m_listColoredLineDrawData_lowDataDrawData.Count; i++)
				{
					DrawData dd = m_listColoredLineDrawData_lowDataDrawData[i];
					if (xAxis.m_bReversed)
					{
						m_chartRef.m_rd.DeleteRenderingDataAfterX(dd, xCoord);
					}
					else
					{
						m_chartRef.m_rd.DeleteRenderingDataBeforeX(dd, xCoord);
					}
				}
			}

			if (m_listColoredLineDrawData_data != null)
			{
				for (int i = 0; i < m_listColoredLineDrawData_data.Count; i++)
				{
					for (int j = 0; j < m_listColoredLineDrawData_data[i].m_drawDataList.Count; j++)
					{
						DrawData dd = m_listColoredLineDrawData_data[i].m_drawDataList[j];
						if (xAxis.m_bReversed)
						{
							m_chartRef.m_rd.DeleteRenderingDataAfterX(dd, xCoord);
						}
						else
						{
							m_chartRef.m_rd.DeleteRenderingDataBeforeX(dd, xCoord);
						}
					}
				}
			}
			if (m_listColoredLineDrawData_dataDrawData != null)
			{
				for (int i = 0; i < m_listColoredLineDrawData_dataDrawData.Count; i++)
				{
					DrawData dd = m_listColoredLineDrawData_dataDrawData[i];
					if (xAxis.m_bReversed)
					{
						m_chartRef.m_rd.DeleteRenderingDataAfterX(dd, xCoord);
					}
					else
					{
						m_chartRef.m_rd.DeleteRenderingDataBeforeX(dd, xCoord);
					}
				}
			}

			if (m_listColoredLineDrawData_highPoints != null)
			{
				for (int i = 0; i < m_listColoredLineDrawData_highPoints.Count; i++)
				{
					for (int j = 0; j < m_listColoredLineDrawData_highPoints[i].m_drawDataList.Count; j++)
					{
						DrawData dd = m_listColoredLineDrawData_highPoints[i].m_drawDataList[j];
						if (xAxis.m_bReversed)
						{
							m_chartRef.m_rd.DeleteRenderingDataAfterX(dd, xCoord);
						}
						else
						{
							m_chartRef.m_rd.DeleteRenderingDataBeforeX(dd, xCoord);
						}
					}
				}
			}
			if (m_listColoredLineDrawData_highPointsDrawData != null)
			{
				for (int i = 0; i < m_listColoredLineDrawData_highPointsDrawData.Count; i++)
				{
					DrawData dd = m_listColoredLineDrawData_highPointsDrawData[i];
					if (xAxis.m_bReversed)
					{
						m_chartRef.m_rd.DeleteRenderingDataAfterX(dd, xCoord);
					}
					else
					{
						m_chartRef.m_rd.DeleteRenderingDataBeforeX(dd, xCoord);
					}
				}
			}

			if (m_listColoredLineDrawData_lowPoints != null)
			{
				for (int i = 0; i < m_listColoredLineDrawData_lowPoints.Count; i++)
				{
					for (int j = 0; j < m_listColoredLineDrawData_lowPoints[i].m_drawDataList.Count; j++)
					{
						DrawData dd = m_listColoredLineDrawData_lowPoints[i].m_drawDataList[j];
						if (xAxis.m_bReversed)
						{
							m_chartRef.m_rd.DeleteRenderingDataAfterX(dd, xCoord);
						}
						else
						{
							m_chartRef.m_rd.DeleteRenderingDataBeforeX(dd, xCoord);
						}
					}
				}
			}
			if (m_listColoredLineDrawData_lowPointsDrawData != null)
			{
				for (int i = 0; i < m_listColoredLineDrawData_lowPointsDrawData.Count; i++)
				{
					DrawData dd = m_listColoredLineDrawData_lowPointsDrawData[i];
					if (xAxis.m_bReversed)
					{
						m_chartRef.m_rd.DeleteRenderingDataAfterX(dd, xCoord);
					}
					else
					{
						m_chartRef.m_rd.DeleteRenderingDataBeforeX(dd, xCoord);
					}
				}
			}

			if (m_listLineDrawDataEntries != null)
			{
				for (int i = 0; i < m_listLineDrawDataEntries.Count; i++)
				{
					for (int j = 0; j < m_listLineDrawDataEntries[i].m_drawDataList.Count; j++)
					{
						DrawData dd = m_listLineDrawDataEntries[i].m_drawDataList[j];
						if (xAxis.m_bReversed)
						{
							m_chartRef.m_rd.DeleteRenderingDataAfterX(dd, xCoord);
						}
						else
						{
							m_chartRef.m_rd.DeleteRenderingDataBeforeX(dd, xCoord);
						}
					}
				}
			}
			if (m_listLineDrawData != null)
			{
				for (int i = 0; i < m_listLineDrawData.Count; i++)
				{
					DrawData dd = m_listLineDrawData[i];
					if (xAxis.m_bReversed)
					{
						m_chartRef.m_rd.DeleteRenderingDataAfterX(dd, xCoord);
					}
					else
					{
						m_chartRef.m_rd.DeleteRenderingDataBeforeX(dd, xCoord);
					}
				}
			}

			if (m_listPointDrawDataEntries != null)
			{
				for (int i = 0; i < m_listPointDrawDataEntries.Count; i++)
				{
					for (int j = 0; j < m_listPointDrawDataEntries[i].m_drawDataList.Count; j++)
					{
						DrawData dd = m_listPointDrawDataEntries[i].m_drawDataList[j];
						if (xAxis.m_bReversed)
						{
							m_chartRef.m_rd.DeleteRenderingDataAfterX(dd, xCoord);
						}
						else
						{
							m_chartRef.m_rd.DeleteRenderingDataBeforeX(dd, xCoord);
						}
					}
				}
			}
			if (m_listPointDrawData != null)
			{
				for (int i = 0; i < m_listPointDrawData.Count; i++)
				{
					DrawData dd = m_listPointDrawData[i];
					if (xAxis.m_bReversed)
					{
						m_chartRef.m_rd.DeleteRenderingDataAfterX(dd, xCoord);
					}
					else
					{
						m_chartRef.m_rd.DeleteRenderingDataBeforeX(dd, xCoord);
					}
				}
			}

			// Column segments whose left edge lies before xCoord are dropped. With left edges 0,
			// 100, 200 and 300 and xCoord 150 the first match is index 2, leaving the segments at
			// 200 and 300. When no segment qualifies, or the first one does, the list is kept as
			// is.
			if (m_listColumnDataMain != null)
			{
				if (m_listColumnDataMain != null && 0 < m_listColumnDataMain.Count)
				{
					int ix = -1;
					for (int i = 0; i < m_listColumnDataMain.Count; i++)
					{
						if (xCoord <= m_listColumnDataMain[i].m_graphSegmentLeft)
						{
							ix = i;
							break;
						}
					}

					if (0 < ix)
					{
						for (int i = ix; i < m_listColumnDataMain.Count; i++)
						{
							// Shifting the kept entries down and trimming the tail has the same
							// effect as removing the first ix entries.
							m_listColumnDataMain[i - ix] = m_listColumnDataMain[i];
						}
						m_listColumnDataMain.RemoveRange(m_listColumnDataMain.Count - ix, ix);
					}
				}

				// The secondary list is cleared completely rather than trimmed.
				if (m_listColumnDataSecondary != null)
					m_listColumnDataSecondary.Clear();
			}
		}


		/// <summary>
		/// A known draw data index goes straight to that entry's columns. Without one, every entry
		/// whose span contains xCoord is searched and the result whose NearestX is closest to
		/// xCoord wins. An empty series returns NoPointsFound at once.
		/// </summary>
		internal LineSeriesCoordinateSolveResult _solveYCoordAtXCoord(float xCoord, int xAxisSegmentIndex, int drawDataIx = -1)
		{
			LineSeriesCoordinateSolveResult result = new LineSeriesCoordinateSolveResult();
			result.CoordTop = 0;
			result.CoordBottom = 0;
			result.NearestX = 0;
			if (this.m_nPoints < 1)
			{
				result.SolveStatus = LineSeriesSolveStatus.NoPointsFound;
				return result;
			}

			lock (m_lockCursorResolverData)
			{
				if (0 <= drawDataIx)
				{
					//Has been found with draw data search

					if (xAxisSegmentIndex == 1)
					{
						// drawDataIx is not range-checked here; it must come from a lookup in the
						// same list under the same lock.
						this._findCorrectColumnIndex((int)xCoord, ref result, m_listColumnDataSecondary[drawDataIx].m_areaDrawDataArray);
					}
					else
					{
						this._findCorrectColumnIndex((int)xCoord, ref result, m_listColumnDataMain[drawDataIx].m_areaDrawDataArray);
					}

					return result;
				}
				else
				{

					List<ColumnDataSegment<DrawColumnForArea>> DArray = null;
					if (xAxisSegmentIndex == 1)
					{
						DArray = this.m_listColumnDataSecondary;
					}
					else
					{
						DArray = this.m_listColumnDataMain;
					}

					if (DArray != null && 0 < DArray.Count)
					{
						float minDistance = int.MaxValue;
						LineSeriesCoordinateSolveResult minDistanceFound = result;


						//Linear search over all areas for matching the correct x value range segment
						for (int i = 0; i < DArray.Count; i++)
						{
							ColumnDataSegment<DrawColumnForArea> entry = DArray[i];

							if (entry.m_graphSegmentLeft <= xCoord && xCoord <= entry.m_graphSegmentRight)
							{
								DrawColumnForArea[] columns = entry.m_areaDrawDataArray;
								if (columns != null && columns.Length > 0)
								{
									_findCorrectColumnIndex((int)xCoord, ref result, columns);

									//Not found, continue searching... (No points found...)
									if (result.SolveStatus == LineSeriesSolveStatus.OK)
									{
										float found = Math.Abs(result.NearestX - xCoord);

										if (found < minDistance)
										{
											minDistance = found;
											minDistanceFound = result;
										}
									}
								}

							}
						}

						//Found?
						if (minDistanceFound.SolveStatus == LineSeriesSolveStatus.OK)
						{
							return minDistanceFound;
						}
					}
				}

				result.SolveStatus = LineSeriesSolveStatus.NoPointsFound;
				return result;

			}
		}

		/// <summary>
		/// Clamps to the first or last column when xCoord lies beyond either end, then bisects
		/// until the bounds are adjacent and picks the closer one, with ties going to rBound.
		/// Example: iX 10,20,30,40,50 and xCoord 34 narrows to 30 and 40 and picks 30, since 4 &lt;
		/// 6. A reversed axis mirrors every comparison.
		/// </summary>
		private void _findCorrectColumnIndex(int xCoord, ref LineSeriesCoordinateSolveResult solveResult, DrawColumnForArea[] area)
		{
			if (area != null)
			{
				//Max
				int lBound = 0;
				int rBound = area.Length - 1;

				if (this.m_axisX.m_bReversed)
				{
					if (area[lBound].iX <= xCoord)
					{
						_assignColumn(ref solveResult, area[lBound]);
						return;
					}
					else
					{
						if (xCoord <= area[rBound].iX)
						{
							_assignColumn(ref solveResult, area[rBound]);
							return;
						}
					}
				}
				else
				{
					if (xCoord <= area[lBound].iX)
					{
						_assignColumn(ref solveResult, area[lBound]);
						return;
					}
					else
					{
						if (area[rBound].iX <= xCoord)
						{
							_assignColumn(ref solveResult, area[rBound]);
							return;
						}
					}
				}



				int mid = rBound / 2;

				while (true)
				{
					DrawColumnForArea element = area[mid];
					if (xCoord < element.iX)
					{
						if (this.m_axisX.m_bReversed)
							lBound = mid;
						else
							rBound = mid;
					}
					else if (element.iX < xCoord)
					{
						if (this.m_axisX.m_bReversed)
							rBound = mid;
						else
							lBound = mid;
					}
					else
					{
						_assignColumn(ref solveResult, element);
						return;
					}

					// Bounds one apart cannot be narrowed further, so the nearer of the two
					// columns is chosen.
					if (rBound - lBound < 2)
					{
						if (Math.Abs(area[lBound].iX - xCoord) < Math.Abs(area[rBound].iX - xCoord))
						{
							_assignColumn(ref solveResult, area[lBound]);
							return;
						}
						else
						{
							_assignColumn(ref solveResult, area[rBound]);
							return;
						}
					}

					mid = (rBound + lBound) / 2;
				}
			}


			// Reached only with a null column array.
			solveResult.SolveStatus = LineSeriesSolveStatus.NoPointsFound;
		}

		/// <summary>
		/// Copies the column's index data and maps its pixel Y extremes to top and bottom. A
		/// negative iReverseCount swaps the roles of the high and low extremes, and with a reversed
		/// Y axis an AreaSeries uses only the high extremes.
		/// </summary>
		void _assignColumn(ref LineSeriesCoordinateSolveResult solveResult, DrawColumnForArea foundEntry)
		{
			solveResult.MinIndex = foundEntry.iMinIndex;
			solveResult.NearestX = foundEntry.iX;
			solveResult.PointCount = foundEntry.iPointsInColumn;
			solveResult.SolveStatus = LineSeriesSolveStatus.OK;

			if (this.m_axisY.m_bReversed)
			{
				if (this is HighLowSeries)
				{
					if (0 <= foundEntry.iReverseCount)
					{
						//HighLow serie, not reversed section
						solveResult.CoordTop = foundEntry.fHighMinY;
						solveResult.CoordBottom = foundEntry.fLowMaxY;
					}
					else
					{
						//HighLow serie, reversed section
						solveResult.CoordTop = foundEntry.fLowMinY;
						solveResult.CoordBottom = foundEntry.fHighMaxY;
					}
				}
				else
				{
					solveResult.CoordTop = foundEntry.fHighMaxY;
					solveResult.CoordBottom = foundEntry.fHighMinY;
				}
			}
			else
			{
				// On a normal Y axis with iReverseCount 0 or more, the top comes from the low
				// line's minimum pixel Y and the bottom from the high line's maximum pixel Y.
				if (0 <= foundEntry.iReverseCount)
				{
					solveResult.CoordTop = foundEntry.fLowMinY;
					solveResult.CoordBottom = foundEntry.fHighMaxY;
				}
				else
				{
					solveResult.CoordTop = foundEntry.fHighMinY;
					solveResult.CoordBottom = foundEntry.fLowMaxY;
				}
			}
		}

		/// <summary>
		/// Solves the Y value range of the series at given X value.
		/// </summary>
		/// <param name="x">X value</param>
		/// <returns>Solve result</returns>
		public LineSeriesValueSolveResult SolveYValueAtXValue(double x)
		{
			LineSeriesValueSolveResult result = new LineSeriesValueSolveResult();

			if (this.m_nPoints < 1 || ChartTools.IsNaN(x))
			{
				result.SolveStatus = LineSeriesSolveStatus.NoPointsFound;
				return result;
			}

			result.SolveStatus = LineSeriesSolveStatus.OK;
			//Find two first values.
			int first = 0;
			int last = this.m_nPoints - 1;

			//Find correct column index.
			double thisX = 0;

			lock (m_lockData)
			{
				while (true)
				{
					int ordinal = (first + last) / 2;
					thisX = this.m_points[ordinal].X;
					if (thisX == x)
					{
						result.NearestX = thisX;
						result.NearestDataPointIndex = ordinal;
						//
						//From series point current[ix]
						this._searchPointSetYMaxMin(ordinal, ref result);

						return result;
					}
					else if (ordinal == first)
					{
						//middle == first point.
						//Is this the case that first(middle) and last are side by side? return middle as nearest
						if (first + 1 == last)
						{
							double rightX = m_points[last].X;
							double leftX = m_points[ordinal].X;
							// An exact hit on the right neighbour takes that point's low and high
							// directly, without gathering other points that share its X.
							if (rightX == x)
							{
								result.NearestX = x;
								result.NearestDataPointIndex = last;
								result.YMin = this.m_points[last].YLow;
								result.YMax = this.m_points[last].YHigh;
								return result;
							}
							else
							{
								//Return closer
								if (Math.Abs(rightX - x) < Math.Abs(leftX - x))
								{
									// For x = 35 with X values 0,10,20,30 the right neighbour is
									// closer, so ordinal becomes 3; with no point after it the
									// result is NoPointsFound.
									ordinal = last;
								}
							}
						}


						int max = this.m_nPoints - 1;
						double Xright = 0;
						double Yleft = 0, Yright = 0;
						double YleftHigh = 0;
						double XrightHigh = 0, YrightHigh = 0;
						//Interpolate
						if (this.m_points[ordinal].X < x)
						{
							Xright = this.m_points[ordinal].X;
							Yleft = this.m_points[ordinal].YLow;
							YleftHigh = this.m_points[ordinal].YHigh;
							if (ordinal < max)
							{
								XrightHigh = this.m_points[ordinal + 1].X;
								YrightHigh = this.m_points[ordinal + 1].YLow;
								result = _solvePoints(x, result, Xright, XrightHigh, Yleft, YrightHigh, YleftHigh, this.m_points[ordinal + 1].YHigh);
								if (Math.Abs(Xright - x) < Math.Abs(XrightHigh - x))
								{
									result.NearestDataPointIndex = ordinal;
								}
								else
								{
									result.NearestDataPointIndex = ordinal + 1;
								}
								return result;
							}
							else
							{
								//point is after last point. -> no data.
								result.NearestX = double.NaN;
								result.SolveStatus = LineSeriesSolveStatus.NoPointsFound;
								return result;
							}
						}
						else
						{
							//Interpolate
							if (0 < ordinal)
							{
								Xright = m_points[ordinal - 1].X;
								Yleft = this.m_points[ordinal - 1].YLow;
								YleftHigh = this.m_points[ordinal - 1].YHigh;
								XrightHigh = this.m_points[ordinal].X;
								YrightHigh = this.m_points[ordinal].YLow;
								result = _solvePoints(x, result, Xright, XrightHigh, Yleft, YrightHigh, YleftHigh, this.m_points[ordinal].YHigh);
								if (Math.Abs(Xright - x) < Math.Abs(XrightHigh - x))
								{
									result.NearestDataPointIndex = ordinal - 1;
								}
								else
								{
									result.NearestDataPointIndex = ordinal;
								}
								return result;
							}
							else
							{
								//point is before first point. -> no data.
								result.NearestX = double.NaN;
								result.SolveStatus = LineSeriesSolveStatus.NoPointsFound;
								return result;
							}
						}

					}
					else if (thisX < x)
					{
						first = ordinal;
					}
					else
					{
						last = ordinal;
					}
				}
			}
		}

		/// <summary>
		/// Interpolates low and high linearly at x: Xleft 10, Xright 20, x 14, Yleft 2 and YRrgith
		/// 7 give 2 + 0.4 * 5 = 4. Two points at the same X give the midpoint of their values.
		/// </summary>
		private LineSeriesValueSolveResult _solvePoints(double x, LineSeriesValueSolveResult result, double Xleft, double Xright, double Yleft, double YRrgith, double YleftHigh, double YRightHigh)
		{

			//Solve Y
			double dx = Xright - Xleft;

			double dy = YRrgith - Yleft;
			double dyHigh = YRightHigh - YleftHigh;
			//Solve point
			result.NearestX = x;

			if (dx != 0)
			{
				result.YMin = Yleft + (x - Xleft) / dx * dy;
				result.YMax = YleftHigh + (x - Xleft) / dx * dyHigh;
			}
			else
			{
				result.YMin = Yleft + (dy / 2);
				result.YMax = YleftHigh + (dyHigh / 2);
			}

			return result;
		}

		/// <summary>
		/// Widens an exact match over neighbours with the same X, keeping the largest high and the
		/// smallest low. With X values 5,7,7,7,9 and ordinal 2 it covers indexes 1 to 3.
		/// </summary>
		private void _searchPointSetYMaxMin(int ordinal, ref LineSeriesValueSolveResult result)
		{

			double cX = this.m_points[ordinal].X;

			result.YMax = double.MinValue;
			result.YMin = double.MaxValue;

			//Go left side first
			for (int upper = ordinal; 0 <= upper; upper--)
			{

				//X-value == given value.
				if (this.m_points[upper].X == cX)
				{
					if (result.YMax < this.m_points[upper].YHigh)
					{
						result.YMax = this.m_points[upper].YHigh;
					}

					if (this.m_points[upper].YLow < result.YMin)
					{
						result.YMin = this.m_points[upper].YLow;
					}
				}
				else
					break;

			}

			//Go right side
			for (int upper = ordinal + 1; upper < this.m_nPoints; upper++)
			{

				//X-value == given value.
				if (this.m_points[upper].X == cX)
				{
					if (result.YMax < this.m_points[upper].YHigh)
					{
						result.YMax = this.m_points[upper].YHigh;
					}

					if (this.m_points[upper].YLow < result.YMin)
					{
						result.YMin = this.m_points[upper].YLow;
					}

				}
				else
					break;
			}
		}

		#endregion

		#region [DatabaseSerialization]OnDeserialized
		/// <summary>
		/// The NonSerialized lists come back null after deserialization because field initializers
		/// do not run, so each is recreated before any draw or clear touches it.
		/// </summary>
		[OnDeserialized]
		void _HighLowSeriesBase_OnDeserialized(StreamingContext context)
		{
			//Clear draw data transient data member.
			this.m_listColoredLineDrawData_high = new List<DrawDataEntry>();
			this.m_listColoredLineDrawData_highDrawData = new List<DrawData>();
			this.m_listColoredLineDrawData_low = new List<DrawDataEntry>();
			this.m_listColoredLineDrawData_lowDrawData = new List<DrawData>();

			this.m_listLineDrawDataEntries = new List<DrawDataEntry>();
			this.m_listLineDrawData = new List<DrawData>();

			this.m_listColoredLineDrawData_data = new List<DrawDataEntry>();
			this.m_listColoredLineDrawData_dataDrawData = new List<DrawData>();

			this.m_listColoredLineDrawData_lowData = new List<DrawDataEntry>();
			this.m_listColoredLineDrawData_lowDataDrawData = new List<DrawData>();

			this.m_listPointDrawDataEntries = new List<DrawDataEntry>();
			this.m_listPointDrawData = new List<DrawData>();

			this.m_listColoredLineDrawData_highPoints = new List<DrawDataEntry>();
			this.m_listColoredLineDrawData_highPointsDrawData = new List<DrawData>();

			this.m_listColoredLineDrawData_lowPoints = new List<DrawDataEntry>();
			this.m_listColoredLineDrawData_lowPointsDrawData = new List<DrawData>();

			this.m_listColumnDataMain = new List<ColumnDataSegment<DrawColumnForArea>>();
			this.m_listColumnDataSecondary = new List<ColumnDataSegment<DrawColumnForArea>>();

			this.m_isLightlyDrcoratedMainLineStyle = true;

			// The rendering colors were not serialized and are rebuilt from the restored UI
			// colors.
			_numericRenderingColorValuesToUserInterfaceColors();
		}
		#endregion

		/// <summary>
		/// Suppression skips every check. Otherwise the results are combined with |=, which still
		/// evaluates each child, so every style, fill, title and event marker runs its own check
		/// even after one reports a change.
		/// </summary>
		internal override bool _doOptInInvalidationChecking(IChartNodeInt caller)
		{
			if (m_bSuppressInvalidationChecking)
				return false;

			bool invalidated = base._doOptInInvalidationChecking(caller);
			if (m_pointStyleHigh != null)
				invalidated |= m_pointStyleHigh._doOptInInvalidationChecking(this);
			if (m_pointStyleLow != null)
				invalidated |= m_pointStyleLow._doOptInInvalidationChecking(this);
			if (m_title != null)
				invalidated |= m_title._doOptInInvalidationChecking(this);

			if (m_fill != null)
				invalidated |= m_fill._doOptInInvalidationChecking(this);
			if (m_fillReverse != null)
				invalidated |= m_fillReverse._doOptInInvalidationChecking(this);

			if (this.m_listSeriesEventMarkers != null)
			{
				foreach (SeriesEventMarker marker in this.m_listSeriesEventMarkers)
				{
					if (marker != null)
						invalidated |= marker._doOptInInvalidationChecking(this);
				}
			}
			return invalidated;
		}
		#region Support for ITrackable
		/// <summary>
		/// Tells if given position is over the series.
		/// </summary>
		/// <param name="x">X coordinate</param>
		/// <param name="y">Y coordinate</param>
		/// <param name="useDIP">Are the coordinates given in device independent pixels</param>
		/// <returns>True if position is over the series</returns>
		public override bool IsPositionOver(int x, int y, bool useDIP = false)
		{
			if (useDIP)
				UserInteractiveObject.ConvertDipToPixels(ref x, ref y);

			if (!SeriesBaseXY._isXPixelInsideSeriesXAxisLimits(x, y, m_axisX))
				return false;

			if (m_bLimitYToStackSegment && m_axisY != null)
			{
				float axisTop, axisHeightPixel;
				m_axisY.GetGraphSegmentTopAndHeight(out axisTop, out axisHeightPixel);
				if (y < axisTop || axisTop + axisHeightPixel < y)
					return false;
			}

			if (this.m_chartRef == null || this.m_chartRef.m_rd == null)
			{
				return false;
			}

			ViewXY view = m_owner as ViewXY;
			//Do not accept mouse clicks over the antialias margins. These extra pixels are not drawn on screen.
			if (view != null && ExtensionsClass.IsReady(this.m_chartRef, false))
			{
				// Positions in the margin strips are rejected before any hit test.
				if (y < view.m_iMarginTop || this.m_chartRef.m_iFrameBufferHeight - view.m_iMarginBottom < y
				|| x < view.m_iMarginLeft || this.m_chartRef.m_iFrameBufferWidth - view.m_iMarginRight < x)
				{
					return false;
				}
			}

			//Search
			int foundVertex = 0;

			for (int i = 0; i < this.m_listColoredLineDrawData_high.Count; i++)
			{
				for (int j = 0; j < this.m_listColoredLineDrawData_high[i].m_drawDataList.Count; j++)
				{
					if (this.m_listColoredLineDrawData_high[i].IsMouseOverTriangles(x, y, this.m_chartRef.m_rd, 1f, out foundVertex))
						return true;
				}
			}

			for (int i = 0; i < this.m_listColoredLineDrawData_low.Count; i++)
			{
				for (int j = 0; j < this.m_listColoredLineDrawData_low[i].m_drawDataList.Count; j++)
				{
					if (this.m_listColoredLineDrawData_low[i].IsMouseOverTriangles(x, y, this.m_chartRef.m_rd, 1f, out foundVertex))
						return true;
				}
			}

			for (int i = 0; i < m_listColoredLineDrawData_highDrawData.Count; i++)
			{
				DrawData dd = m_listColoredLineDrawData_highDrawData[i];

				if (this.m_chartRef.m_rd.IsMouseOverTriangleDrawData(dd, x, y, 1f, out foundVertex))
				{
					return true;
				}
			}

			for (int i = 0; i < m_listColoredLineDrawData_lowDrawData.Count; i++)
			{
				DrawData dd = m_listColoredLineDrawData_lowDrawData[i];

				if (this.m_chartRef.m_rd.IsMouseOverTriangleDrawData(dd, x, y, 1f, out foundVertex))
				{
					return true;
				}
			}

			for (int i = 0; i < this.m_listColoredLineDrawData_data.Count; i++)
			{
				if (this.m_listColoredLineDrawData_data[i].IsMouseOverSeries(x, y, this.m_chartRef.m_rd))
					return true;
			}

			for (int i = 0; i < m_listColoredLineDrawData_dataDrawData.Count; i++)
			{
				DrawData dd = m_listColoredLineDrawData_dataDrawData[i];
				if (this.m_chartRef.m_rd.IsMouseOverDrawData(dd, x, y))
				{
					return true;
				}
			}

			for (int i = 0; i < this.m_listColoredLineDrawData_lowData.Count; i++)
			{
				if (this.m_listColoredLineDrawData_lowData[i].IsMouseOverSeries(x, y, this.m_chartRef.m_rd))
					return true;
			}

			for (int i = 0; i < m_listColoredLineDrawData_lowDataDrawData.Count; i++)
			{
				DrawData dd = m_listColoredLineDrawData_lowDataDrawData[i];
				if (this.m_chartRef.m_rd.IsMouseOverDrawData(dd, x, y))
				{
					return true;
				}
			}

			for (int i = 0; i < this.m_listColoredLineDrawData_lowPoints.Count; i++)
			{
				if (this.m_listColoredLineDrawData_lowPoints[i].IsMouseOverTriangles(x, y, this.m_chartRef.m_rd, 1f, out foundVertex))
					return true;
			}

			for (int i = 0; i < this.m_listColoredLineDrawData_highPoints.Count; i++)
			{
				if (this.m_listColoredLineDrawData_highPoints[i].IsMouseOverTriangles(x, y, this.m_chartRef.m_rd, 1f, out foundVertex))
					return true;
			}

			for (int i = 0; i < m_listColoredLineDrawData_lowPointsDrawData.Count; i++)
			{
				DrawData dd = m_listColoredLineDrawData_lowPointsDrawData[i];
				if (this.m_chartRef.m_rd.IsMouseOverTriangleDrawData(dd, x, y, 1f, out foundVertex))
				{
					return true;
				}
			}

			for (int i = 0; i < m_listColoredLineDrawData_highPointsDrawData.Count; i++)
			{
				DrawData dd = m_listColoredLineDrawData_highPointsDrawData[i];
				if (this.m_chartRef.m_rd.IsMouseOverTriangleDrawData(dd, x, y, 1f, out foundVertex))
				{
					return true;
				}
			}

			return false;

		}
		#endregion
		#region ITrackable Members
		/// <summary>
		/// Solves the column under the cursor X and gives up, returning NaN, when the cursor lies
		/// past the first or last data point. It then interpolates unless the cursor snaps to
		/// points, picks whichever of the top and bottom lines is nearer in Y, rejects clipped
		/// results and converts the pixel back to axis values. weight stays float.MaxValue.
		/// </summary>
		PointDouble2D Arction.WinForms.Charting.DataCursor.IDataCursor<PointDouble2D>.GetNearestDataPoint(PointFloat point, Arction.WinForms.Charting.DataCursor.DataCursor cursor, out PointFloat nearestPointPx, out float weight)
		{
			weight = float.MaxValue;
			nearestPointPx = new PointFloat(float.NaN, float.NaN);
			PointDouble2D result = new PointDouble2D(double.NaN, double.NaN);

			LineSeriesCoordinateSolveResult solveResult = this.SolveYCoordAtXCoord(point.X, false);
			int xSegment = m_axisX._findSegmentIndexAtPixel(point.X);
			AxisSegment graphSegment = m_axisX._findSegmentAtPixel((int)point.X, 0, xSegment, true);
			if (solveResult.SolveStatus == LineSeriesSolveStatus.OK && graphSegment != null)
			{
				float x = point.X;

				if (m_axisX.m_bReversed)
				{
					// On a reversed axis the data ends are swapped: left of NearestX means beyond
					// the last point, and right of it means before the first. MinIndex +
					// PointCount - 1 == m_nPoints - 1 marks the column holding the last point.
					if (x < solveResult.NearestX && solveResult.MinIndex + solveResult.PointCount - 1 == m_nPoints - 1)
					{
						return result;
					}
					else if (solveResult.NearestX < x && solveResult.MinIndex == 0)
					{
						return result;
					}
				}
				else
				{
					if (x < solveResult.NearestX && solveResult.MinIndex == 0)
					{
						return result;
					}
					else if (solveResult.NearestX < x && solveResult.MinIndex + solveResult.PointCount - 1 == m_nPoints - 1)
					{
						return result;
					}
				}

				float outyTop = 0;
				float outyBottom = 0;
				this._preciseCalcYFromX(ref x, solveResult, /*bPreciseSearch:*/ !cursor.m_bSnapToNearestDataPoint,
					ref outyTop, ref outyBottom, /*graphSegmentLeft:*/ graphSegment.m_rangeStart, /*graphSegmentRight:*/ graphSegment.m_rangeEnd);

				nearestPointPx.X = x;

				// Nearer line wins: top 120, bottom 180 and cursor Y 140 give distances 20 and 40,
				// so the top is chosen. The choice is kept for the legend icon color.
				if (System.Math.Abs(point.Y - outyTop) < System.Math.Abs(point.Y - outyBottom))
				{
					nearestPointPx.Y = outyTop;
					m_transientData_whichLineInside = WhichLineInside.TopOrLeft;
				}
				else
				{
					nearestPointPx.Y = outyBottom;
					m_transientData_whichLineInside = WhichLineInside.BottomOrRight;
				}

				//Check clip.
				ClipArea area;
				if (this._isPointCenterClipped(nearestPointPx, out area))
					return result;

				double castResultX;
				double castResultY;
				// The X pixel is truncated to an integer before it is converted back to a value.
				this.m_axisX._coordToValue((int)(nearestPointPx.X), out castResultX, false);
				this.m_axisY._coordToValue(nearestPointPx.Y, out castResultY);

				result.X = castResultX;
				result.Y = castResultY;
			}

			return result;
		}
		#endregion

		internal override Arction.RenderingDefinitions.ColorRD _getColorForLegendLineIcon()
		{
			// The low line's color is used only when the last cursor pick was the top line and a
			// low line style exists; otherwise the main line color is returned.
			if (this.m_transientData_whichLineInside != WhichLineInside.TopOrLeft
				|| null == this.m_lineStyleLow)
				return this.m_lineStyle.m_cColor;
			else
				return this.m_lineStyleLow.m_cColor;
		}

		///<summary>Area drawing instructions of one samples segment </summary>
		internal struct AreaDrawDataEntry
		{
			public DrawColumnForArea[] m_areaDrawDataArray;
			public bool m_isStackingMarker;
			public AreaDrawDataEntry(DrawColumnForArea[] data, bool stackingMarker = false)
			{
				m_areaDrawDataArray = data;
				m_isStackingMarker = stackingMarker;
			}
		}

		/// <summary>
		/// Records which of the two lines the data cursor last picked.
		/// </summary>
		private enum WhichLineInside : int
		{
			TopOrLeft = 0,
			BottomOrRight = 1,
		}
	}
}
