/*
 * Holds a chart series made of independent two-point line segments. It turns them into
 * screen-space draw data, answers mouse hit tests and data-cursor nearest-point queries, keeps X/Y
 * range statistics, and reads and writes CSV. Assigning Lines swaps the segment array under a lock
 * and recomputes statistics. The view then calls Validate or ValidateAnimation once per dim: dim 0
 * fills the highlighted cache and per-animation-step mouse caches, and any other dim fills the
 * regular cache. FreeDrawData releases those caches and sets the validation flags back to true, so
 * the next validation pass rebuilds them.
 */
namespace Arction.WinForms.Charting.SeriesXY
{
	using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.IO;
	using System.Linq;
	using System.Runtime.Serialization;
    using System.Threading.Tasks;
    using System.Drawing;
    using Arction.RenderingDefinitions;
    using Arction.RenderingEngine;
	using Arction.WinForms.Charting;
    using Arction.WinForms.Charting.SeriesXY;
    using Arction.WinForms.Charting.Axes;
    using Arction.WinForms.Charting.Views;
    using Arction.WinForms.Charting.Views.ViewXY;
    using Arction.WinForms.Charting.Views.ViewPolar;
    using Arction.WinForms.Charting.LegendBoxes;
    using Arction.WinForms.Charting.Markers;
    using Arction.WinForms.Charting.Labels;
    using Arction.WinForms.Charting.Fills;
	using Arction.WinForms.Charting.Animations;
    using Arction.WinForms.Charting.Shapes;
    using Arction.WinForms.Charting.PointLineSeriesFormatting;
    using Arction.WinForms.Charting.Tools;
    using Arction.WinForms.Charting.Borders;
	using Arction.WinForms.Charting.Paintables;
	using Arction.WinForms.Charting.DataCursor;
	using Arction.WinForms.Charting.AnnotationsXY;
	using Arction.WinForms.Charting.AnnotationsPolar;
	using Arction.WinForms.Charting.Titles;


    /// <summary> 
    /// Class LineCollection - "line segments"
    /// </summary>
    [Serializable]
    [Description( "Line collection. Just a bunch of lines, going from point A to B. This is not a polyline. ")]
    public class LineCollection : SeriesBaseXY, Arction.WinForms.Charting.DataCursor.IDataCursor<PointDouble2D>
    {
		#region INTEROP_DRAW_DATA
		/// <summary>
		/// Draw data that Validate builds when dim is 0. The first mouse-highlight cache entry
		/// shares this same object, and it is not serialized, so it must be rebuilt after loading.
		/// </summary>
		[NonSerialized]
		internal DrawData m_rdCacheHighlightedLines;
		/// <summary>
		/// Draw data that Validate builds for any dim other than 0; IsPositionOver hit-tests the
		/// mouse against it.
		/// </summary>
		[NonSerialized]
		internal DrawData m_rdCacheRegularLines;

		/// <summary>
		/// Handle returned by DrawingContext.DrawLines in ValidateAnimation for dim 0; the next
		/// field holds the handle for other dims.
		/// </summary>
		[NonSerialized]
		internal IDrawDataHandle m_dateCacheHighlightedLines2;
		[NonSerialized]
		internal IDrawDataHandle m_dateCacheRegularLines2;

		/// <summary>
		/// Released in Dispose and in FreeDrawDataPostAnimation.
		/// </summary>
		[NonSerialized]
		internal DrawData m_rdExtensionBarHighlightDIP;
		[NonSerialized]
		internal DrawData m_rdExtensionBarUsageHighlightDIP;
		#endregion

		#region PROPERTY_VARIABLES
		internal Arction.WinForms.Charting.Titles.SeriesTitle m_title;
        internal LineStyle m_lineStyle;
        internal LineSeriesStat m_stat;
        internal bool m_bBehind;
        /// <summary>
        /// Starts as an empty array, but Clear sets it to null, so every reader checks for null
        /// before use.
        /// </summary>
        internal SegmentLine[] m_aLineSegments = new SegmentLine [0];
		#endregion
		
		#region INTERNAL_VARIABLES
		/// <summary>
		/// Guards the array swap and statistics update in the Lines setter. It is not serialized,
		/// so OnDeserialized creates a new one.
		/// </summary>
		[NonSerialized]
		object m_oLockLineSegments = new Object(); 
        
		/// <summary>
		/// One entry per X-axis data gamma animation step; Validate looks up the entry for the
		/// current step or appends a new one.
		/// </summary>
		[NonSerialized]
		internal List<MouseHighlightCacheEntry> m_aMouseHighlightCaches = new List<MouseHighlightCacheEntry>();

		/// <summary>
		/// True means the dim 0 draw data needs rebuilding; Validate sets it to false and
		/// FreeDrawData sets it back to true.
		/// </summary>
		[NonSerialized]
		internal bool m_bValidationHighlightedLines = true;

		/// <summary>
		/// Same rule as the flag above, for dims other than 0.
		/// </summary>
		[NonSerialized]
		internal bool m_bValidationRegularLines = true;


		/// <summary>
		/// Initial length of the two scratch point arrays; Validate keeps reusing cached arrays
		/// only for point counts below this.
		/// </summary>
		[NonSerialized]
		private static readonly int m_iHighlightPointsReserveCount = 8;
		
		/// <summary>
		/// Current length of the scratch arrays. It is serialized so that OnDeserialized can
		/// recreate them at the same size.
		/// </summary>
		private int m_iCachePointCount = m_iHighlightPointsReserveCount;	
		
		/// <summary>
		/// Data-space scratch points reused by Validate when the segment point count equals
		/// m_iCachePointCount.
		/// </summary>
		[NonSerialized]
		private PointDouble2D[] m_aHighlightCachePoints = new PointDouble2D [m_iHighlightPointsReserveCount];	
		
		/// <summary>
		/// Screen-space counterpart of the scratch array above, always kept at the same length.
		/// </summary>
		[NonSerialized]
		private Arction.RenderingDefinitions.PointFloat [] m_aHighlightCachePointsDIP = new Arction.RenderingDefinitions.PointFloat [m_iHighlightPointsReserveCount];
		#endregion

		#region CONSTUCTION,DISPOSE	 
		/// <summary>
		/// Creates a series with no owner or axes but with the default line style and title.
		/// </summary>
		public LineCollection()
		{	
            Construct();
		} //Constructor

		/// <summary>
		/// Axes and owner are set before Construct, so the default title and style are created on
		/// an owned series.
		/// </summary>
		public LineCollection(ViewXY owner, AxisX axisX, AxisY axisY) : base(owner)
		{
            YAxis = axisY;
            XAxis = axisX;
			SetOwnerView(owner);
			
            Construct();
		} //Constructor


		/// <summary>
		/// The serializer leaves NonSerialized fields at their defaults, so the lock, the cache
		/// list and the scratch arrays are rebuilt here. The arrays are sized from
		/// m_iCachePointCount so that Validate's length check still matches them.
		/// </summary>
		[OnDeserializedAttribute]
		protected void OnDeserialized(StreamingContext context)
		{
			m_aMouseHighlightCaches = new List<MouseHighlightCacheEntry>();
			m_oLockLineSegments = new object();
			m_aHighlightCachePoints = new PointDouble2D[m_iCachePointCount];
			m_aHighlightCachePointsDIP = new Arction.RenderingDefinitions.PointFloat[m_iCachePointCount];
		}//OnDeserialized

		/// <summary>
		/// Owned children and draw data are disposed only when disposing is true, but every
		/// reference is nulled in both cases before the base class runs.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (m_title != null)
				{
					m_title.Dispose();
				}
				
				if (m_lineStyle != null)
				{
					m_lineStyle.Dispose();
				}

				DrawData.DisposeAndNull( ref m_rdExtensionBarHighlightDIP );
				DrawData.DisposeAndNull( ref m_rdExtensionBarUsageHighlightDIP );
				m_aMouseHighlightCaches.Dispose();
				m_rdCacheHighlightedLines.SafeDispose();
				DrawData.DisposeAndNull( ref m_rdCacheRegularLines );
				if (m_dateCacheHighlightedLines2 != null)
					m_dateCacheHighlightedLines2.Dispose();
				if (m_dateCacheRegularLines2 != null)
                    m_dateCacheRegularLines2.Dispose();
			}
			
			m_title = null;
			m_lineStyle = null;
			m_rdExtensionBarHighlightDIP = null;
			m_rdExtensionBarUsageHighlightDIP = null;
			m_aMouseHighlightCaches = null;
			m_rdCacheHighlightedLines = null;
			m_rdCacheRegularLines = null;
			m_dateCacheHighlightedLines2 = null;
			m_dateCacheRegularLines2 = null;
			base.Dispose( disposing );
		} //Dispose
		#endregion

		#region PUBLIC_PROPERTIES
		/// <summary> Get or set <see cref="Arction.WinForms.Charting.Titles.SeriesTitle"/> font, color ...</summary>
		[Description( "Series title." )]
        public Arction.WinForms.Charting.Titles.SeriesTitle Title
		{
			get
			{
				return m_title;
			}
			set
			{
				// SetTitle disposes the previous title unless it is the same instance; a null
				// value installs a default title.
				SetTitle( value );
                OnPropertyChanged(this, this, 0u, "");
			}
		} //Title

		/// <summary> Get or set <see cref="LineStyle"/> - Line width, color ... </summary>
		[Description( "Line style." )]
		public LineStyle LineStyle
		{
			get
			{
				return m_lineStyle;
			}
			set
			{
				// SetLineStyle disposes the previous style unless it is the same instance; a null
				// value installs a default style.
				SetLineStyle( value );
                OnPropertyChanged(this, this, 32u, "");
			}
		} //LineStyle

		/// <summary> Get statistics (point counter, min, max, avg etc..) </summary>
		[Description( "Statistics of the series." )]
		public LineSeriesStat Statistics
		{
			get
			{
				return m_stat;
			}
		} //Statistics

		/// <summary> Get or set <see cref="Arction.WinForms.Charting.SeriesXY.LineCollection"/> will be drawn behind bars. </summary>
		[Description( "LineCollection will be drawn behind bars." )]
        [DefaultValue(false)]
		public bool Behind
		{
			get
			{
				return m_bBehind;
			}
			set
			{
				m_bBehind = value;
                OnPropertyChanged(this, this, 0u, "");
			}
		} //Behind

		/// <summary> Get or set line segments </summary>
		[Description( "Line segments" )]
		public SegmentLine[] Lines
		{
			get
			{
				return m_aLineSegments;
			}
			set
			{
				// The new array is stored by reference, not copied, so later edits to its elements
				// change the series without recomputing statistics until InvalidateData or
				// Validate runs.
				lock (m_oLockLineSegments)
				{
					m_aLineSegments = value;
					CalculateStatistics();
				}
				OnPropertyChanged(this, this, 32u, "");
			}
		}//Lines

        [Description( "Cursor tracking enabled." )]
		[DefaultValue(true)]
		public bool CursorTrackEnabled
        {
			get
			{
				return m_bEnableCursorTracking;
			}
            set
            {
				m_bEnableCursorTracking = value;
                OnPropertyChanged(this, this, 0u, "");
            }
        }
		#endregion

		#region INTERNAL_METHODS
		/// <summary>
		/// Statistics are marked invalid here; they become valid only after CalculateStatistics
		/// sees a non-null segment array.
		/// </summary>
		protected override void Construct()
		{
            base.Construct();
			SetLineStyle();
			SetTitle();		

			// For stat
			m_stat.StatDataValid = false;
		} //Construct

		void SetTitle()
		{
			if (m_title != null)
			{
				m_title.Dispose();
			}

			// Any earlier title is disposed first. The new title's shadow is owned by the title,
			// and the title is limited to the graph margins.
			m_title = new Arction.WinForms.Charting.Titles.SeriesTitle(this);
			m_title.m_shadow.SetOwner(m_title);
			m_title.m_bLimitInsideGraphMargins = true;
		} //SetTitle

		void SetLineStyle()
		{
			if (m_lineStyle != null)
			{
				m_lineStyle.Dispose();
			}

			// Default style: black via ChartTools.Swap, width 2 and normal antialiasing. Any
			// earlier style is disposed first.
			m_lineStyle = new LineStyle( this );
            ChartTools.Swap(ref m_lineStyle.m_colorRD, Arction.RenderingDefinitions.ColorRD.Black, ref m_lineStyle.m_colorUI);
			m_lineStyle.m_dWidth = 2.0;
			m_lineStyle.m_enumAntiAliasing = LineAntialias.Normal;
		} //SetLineStyle

        /// <summary>
        /// Legend text comes from the title, and visibility comes from m_bShowInLegendBox.
        /// </summary>
        internal override bool GetLegendBoxInfoVisbilityAndText(out string text)
        {
            text = m_title.m_strTitleText;
            return m_bShowInLegendBox;
        }

        /// <summary>
        /// Returns the title color; GetLegendBoxInfoColor further down returns the line style color
        /// instead.
        /// </summary>
        internal override ColorRD GetLegendBoxInfoColour()
        {
            return m_title.m_colorRD;
        }

		internal override Arction.WinForms.Charting.Titles.SeriesTitle GetMainTitle()
		{
			return m_title;
		}
		/// <summary>
		/// Finds the Y extent of all segment parts lying inside [xMin, xMax]. Each endpoint scores
		/// 0 if left of xMin, 1 if inside and 3 if right of xMax. The sum picks the case: 2 = both
		/// inside, 1 = left and inside, 4 = inside and right, 3 = spanning the whole range. Sums 0
		/// and 6 (both outside on one side) are skipped. With no match, yMin stays double.MaxValue
		/// and yMax stays double.MinValue, and the method returns true either way.
		/// </summary>
		internal bool GetBoundsInRange(out double yMin, out double yMax, double xMin, double xMax, bool fullvisible)
		{
			yMin = double.MaxValue;
			yMax = double.MinValue;

			if (m_aLineSegments == null)
				return true;

			foreach (SegmentLine segLine in m_aLineSegments)
			{
				int intersecNum = 0;
				if (segLine.AX >= xMin)
				{
					intersecNum += segLine.AX > xMax ? (3) : (1);
				}
				if (segLine.BX >= xMin)
				{
					intersecNum += segLine.BX > xMax ? (3) : (1);
				}
				// A vertical segment gives both endpoints the same score, so its sum is 0, 2 or 6.
				// Cases 1, 3 and 4 therefore never divide by a zero X difference.
				switch (intersecNum)
				{					
					case 2:
						if (segLine.AY < yMin)
						{
							yMin = segLine.AY;
						}
						if (segLine.AY > yMax)
						{
							yMax = segLine.AY;
						}
						if (segLine.BY < yMin)
						{
							yMin = segLine.BY;
						}
						if (segLine.BY > yMax)
						{
							yMax = segLine.BY;
						}
						break;
					// The line is evaluated at xMin, and the endpoint with the larger X is the one
					// inside the range. Example: A=(0,0), B=(4,8) with range [2,5] scores 0+1=1,
					// so k=2, b=0, the Y at xMin is 4 and yFix is 8.
					case 1:
						{
							double k = (segLine.AY - segLine.BY) / (segLine.AX - segLine.BX);
							double b = segLine.AY - k * segLine.AX;
							double xyMin = xMin * k + b;
							double yFix = segLine.AX > segLine.BX ? segLine.AY : segLine.BY;
							if (xyMin < yMin)
							{
								yMin = xyMin;
							}							
							if (xyMin > yMax)
							{
								yMax = xyMin;
							}
							if (yFix < yMin)
							{
								yMin = yFix;
							}
							if (yFix > yMax)
							{
								yMax = yFix;
							}
							break;
						}
					// The line is evaluated at xMax, and the endpoint with the smaller X is the
					// one inside the range.
					case 4:
						{
							double k = (segLine.AY - segLine.BY) / (segLine.AX - segLine.BX);
							double b = segLine.AY - k * segLine.AX;
							double xyMax = xMax * k + b;
							double yFix = segLine.AX < segLine.BX ? segLine.AY : segLine.BY;
							if (xyMax < yMin)
							{
								yMin = xyMax;
							}
							if (xyMax > yMax)
							{
								yMax = xyMax;
							}
							if (yFix < yMin)
							{
								yMin = yFix;
							}
							if (yFix > yMax)
							{
								yMax = yFix;
							}
							break;
						}
					// Both endpoints lie outside on opposite sides. Example: A=(0,0), B=(10,10)
					// with range [2,5] scores 0+3=3, so k=1, b=0 and the Y extent is 2 to 5.
					case 3:
						{
							double k = (segLine.AY - segLine.BY) / (segLine.AX - segLine.BX);
							double b = segLine.AY - k * segLine.AX;
							double xyMin = xMin * k + b;
							double xyMax = xMax * k + b;
							if (xyMin < yMin)
							{
								yMin = xyMin;
							}
							if (xyMin > yMax)
							{
								yMax = xyMin;
							}
							if (xyMax < yMin)
							{
								yMin = xyMax;
							}
							if (xyMax > yMax)
							{
								yMax = xyMax;
							}
							break;
						}
				}
			}
			return true;
		}
        /// <summary>
        /// Disposes the previous title only when a different instance replaces it, so reassigning
        /// the current title keeps it alive.
        /// </summary>
        private void SetTitle(Arction.WinForms.Charting.Titles.SeriesTitle title)
		{
            if ((m_title != null) && (m_title != title))
			{
				m_title.Dispose();
			}

			m_title = title;
			
            if (m_title != null)
			{
				m_title.SetOwner(this);
			}
			else
			{
				SetTitle();
			}
		} //SetTitle

		/// <summary>
		/// Same ownership rule as SetTitle(title): only a different instance disposes the old
		/// style, and null falls back to the default style.
		/// </summary>
		void SetLineStyle(LineStyle style)
		{
			if ((m_lineStyle != null) && (m_lineStyle != style))
			{
				m_lineStyle.Dispose();
			}

			m_lineStyle = style;
			
            if (m_lineStyle != null)
			{
				m_lineStyle.SetOwner(this);
			}
			else
			{
				SetLineStyle();
			}
		} //SetLineStyle
        #endregion

		#region PUBLIC_METHODS

        /// <summary>
        /// Fails fast through the base check, converts DIP input to pixels in place, then tests
        /// every mouse-highlight cache and finally the regular-lines draw data.
        /// </summary>
        public override bool IsPositionOver(int x, int y, bool useDIP = false)
		{
			if (ViewXY == null)
			{
				return false;
			}
				
			if( !base.IsPositionOver( x, y, useDIP ) )
				return false;

			if( useDIP )
				UserInteractiveObject.ConvertDIP2XY(ref x, ref y);

			foreach (var cache in m_aMouseHighlightCaches)
			{
				if (cache.ContainsPointDeviceIndependent(x, y,ViewXY.m_rd))
				{
					return true;
				}
			}

			if (ViewXY.m_rd.IsMouseOverDrawData( m_rdCacheRegularLines, x, y ))
				return true;
			return false;
		} //IsPositionOver
        
        /// <summary>
        /// Rebuilds one dim's line draw data. Segments become point pairs tagged with their segment
        /// index and are mapped to screen space. Decoration angles are computed from those points,
        /// and the result is stored either in the mouse-highlight cache for the current animation
        /// step (dim 0) or in the regular cache (other dims). Statistics are recomputed at the end.
        /// </summary>
        internal void Validate( double xMin, double xMax, int dim )
		{
			
			if ((ViewXY == null) || (ViewXY.m_rd == null) || (XAxis == null) || (YAxis == null))
		    {
                return;
            }
			
			if (m_aLineSegments == null)
			{
				return;
			}
						
            // Each segment contributes two points, so the point buffer needs twice the segment
            // count.
            int count = m_aLineSegments.Length;
			int count2 = count * 2;
			PointDouble2D[] points = null;
			Arction.RenderingDefinitions.PointFloat[] pointsDIP = null;
			// Cached scratch arrays are reused only on an exact length match. Below the reserve
			// count they are replaced and remembered; larger counts get fresh arrays on every
			// call. Example: 3 segments give 6 points, which is below 8, so the cache shrinks to
			// 6.
			if (count2 == m_iCachePointCount)
			{
				points = m_aHighlightCachePoints;
				pointsDIP = m_aHighlightCachePointsDIP;
			}
			else
			{
				if (count2 < m_iHighlightPointsReserveCount)
				{
					m_aHighlightCachePoints = new PointDouble2D[count2];
					m_aHighlightCachePointsDIP = new PointFloat[count2];
					m_iCachePointCount = count2;

					points = m_aHighlightCachePoints;
					pointsDIP = m_aHighlightCachePointsDIP;
				}
				else
				{
					points = new PointDouble2D[count2];
					pointsDIP = new PointFloat[count2];
				}
			}
            int pos = 0;
            for (int i = 0; i < count; i++)
            {
                // When m_bLimitYToStackSegment is false every segment is kept. Otherwise a segment
                // is dropped if it lies wholly left of xMin, wholly right of xMax, wholly below or
                // above the Y axis range, or has zero length.
                if (!m_bLimitYToStackSegment ||
					((!(m_aLineSegments[i].AX < xMin) || !(m_aLineSegments[i].BX <= xMin)) &&
					(!(xMax < m_aLineSegments[i].AX) || !(xMax < m_aLineSegments[i].BX)) &&
					(!(m_aLineSegments[i].AY < YAxis.m_dMinimum) || !(m_aLineSegments[i].BY < YAxis.m_dMinimum)) &&
					(!(YAxis.m_dMaximum < m_aLineSegments[i].AY) || !(YAxis.m_dMaximum < m_aLineSegments[i].BY)) &&
					(m_aLineSegments[i].AX != m_aLineSegments[i].BX || m_aLineSegments[i].AY != m_aLineSegments[i].BY)))
                {
                    points[pos].X = m_aLineSegments[i].AX;
                    points[pos].Y = m_aLineSegments[i].AY;
                    // The Tag keeps the segment index so that CalculateDecorationAngles can go
                    // back to the original data values.
                    points[pos++].Tag = i;
					
                    points[pos].X = m_aLineSegments[i].BX;
                    points[pos].Y = m_aLineSegments[i].BY;
                    points[pos++].Tag = i;
                }
            } //for (int i = 0; i < count; i++)

            // With nothing kept, the method returns before the validation flag is cleared, so this
            // dim stays marked for rebuild.
            if (pos == 0)
                return;

			// Trims the data points to the kept count before the screen conversion.
			if (pos != count2)
				Array.Resize(ref points, pos);

			ViewXY m_owner = (ViewXY)Owner;
			float fSegmentTop = 0.0f;
			float fSegmentHeight = 0.0f;
			YAxis.GetGraphSegmentTopAndHeight(out fSegmentTop, out fSegmentHeight);
			m_owner.CoordToScreenXY_flip2D( dim, points, fSegmentTop, fSegmentHeight, xMin, xMax, XAxis, YAxis, ref pointsDIP);

			// One cache entry per X-axis gamma animation step; a step without an entry gets a new
			// one appended.
			int iCache = -1;
			if (m_aMouseHighlightCaches.Count > 0)
			{
				for (int i = 0; i < m_aMouseHighlightCaches.Count; i++)
				{
					if (m_aMouseHighlightCaches[i].IsMyRdGammaAnimation(XAxis._DataGammaAnimationStep))
					{
						iCache = i;
						break;
					}
				}
			}
			if (iCache < 0)
			{
				m_aMouseHighlightCaches.Add(new MouseHighlightCacheEntry(XAxis._DataGammaAnimationStep));
				iCache = m_aMouseHighlightCaches.Count - 1;
			}

			float[] lineAngles = CalculateDecorationAngles(pointsDIP, points);

			// While highlighted the lines are 2 units wider; the color stays the line style color
			// in both branches.
			if (IsHighlighted())
			{
				float fExtraDIP = 2.0f;

				if (dim == 0)
				{
					// Draw data that is already disposed is dropped so it is not refilled.
					if ((m_rdCacheHighlightedLines != null) && (m_rdCacheHighlightedLines.Disposed))
					{
						m_rdCacheHighlightedLines = null;
					}

					DrawData rd = null;
					// Only cache entry 0 reuses and stores back m_rdCacheHighlightedLines. Other
					// entries pass null, so they never share that object.
					if (iCache == 0)
					{
						rd = m_rdCacheHighlightedLines;
					}

					ViewXY.m_rd.MakeLineSegmentsDrawData(ref rd, pointsDIP, lineAngles, (float)(m_lineStyle.m_dWidth + fExtraDIP), m_lineStyle.m_enumPattern, m_lineStyle.m_iPatternScale, m_lineStyle.m_enumAntiAliasing,m_lineStyle.m_colorRD.ToArgb());

					m_aMouseHighlightCaches[iCache].SetRdGammaAnimation(rd);
					
					if (iCache == 0)
					{
						m_rdCacheHighlightedLines = rd;
					}					
				}//if (dim == 0)
				else
				{

					if ((m_rdCacheRegularLines != null) && (m_rdCacheRegularLines.Disposed))
					{
						m_rdCacheRegularLines = null;
					}
					ViewXY.m_rd.MakeLineSegmentsDrawData(ref m_rdCacheRegularLines, pointsDIP, lineAngles, (float)(m_lineStyle.m_dWidth + fExtraDIP), m_lineStyle.m_enumPattern, m_lineStyle.m_iPatternScale, m_lineStyle.m_enumAntiAliasing, m_lineStyle.m_colorRD.ToArgb());
				}//else if (dim == 0)
			}//if (IsHighlighted())
			else
			{
				if (dim == 0)
				{
					if ((m_rdCacheHighlightedLines != null) && (m_rdCacheHighlightedLines.Disposed))
					{
						m_rdCacheHighlightedLines = null;
					}

					DrawData rd = null;
					if (iCache == 0)
					{
						rd = m_rdCacheHighlightedLines;
					}

					ViewXY.m_rd.MakeLineSegmentsDrawData(ref rd, pointsDIP, lineAngles, (float)(m_lineStyle.m_dWidth), m_lineStyle.m_enumPattern, m_lineStyle.m_iPatternScale, m_lineStyle.m_enumAntiAliasing, m_lineStyle.m_colorRD.ToArgb());

					m_aMouseHighlightCaches[iCache].SetRdGammaAnimation(rd);

					if (iCache == 0)
					{
						m_rdCacheHighlightedLines = rd;
					}					
				}//if (dim == 0)
				else
				{
					if ((m_rdCacheRegularLines != null) && (m_rdCacheRegularLines.Disposed))
					{
						m_rdCacheRegularLines = null;
					}
					ViewXY.m_rd.MakeLineSegmentsDrawData(ref m_rdCacheRegularLines, pointsDIP, lineAngles, (float)m_lineStyle.m_dWidth, m_lineStyle.m_enumPattern, m_lineStyle.m_iPatternScale, m_lineStyle.m_enumAntiAliasing, m_lineStyle.m_colorRD.ToArgb());
				}//else if (dim == 0)
			}//else if (IsHighlighted())

			// Clears the flag only for the dim just built.
			if (dim == 0)
			{
				m_bValidationHighlightedLines = false;
			}//if (dim == 0)
			else
			{
				m_bValidationRegularLines = false;
			}

			CalculateStatistics();


		} //Validate


		/// <summary>
		/// Returns the indices of the segments whose on-screen distance to the point is at most
		/// half the line width plus 1. For example, a width of 2 gives a tolerance of 2. It returns
		/// null when an axis is missing or the owner is not a ViewXY, and an empty list when there
		/// are no segments.
		/// </summary>
		public List<int> GetSegmentsAtPoint(double x, double y, bool useDIP = true)
		{
            
			if( XAxis == null || YAxis == null )
			    return null; 

			ViewXY geometry = Owner as ViewXY;
			if( geometry == null )
				return null;

			double xValue;
			XAxis.CoordToValue((int) x, out xValue, false, useDIP);
			double yValue;
			YAxis.CoordToValue((float) y, out yValue, useDIP);

			int segments = m_aLineSegments != null ? m_aLineSegments.Length : 0;
				
			float fSegmentTop = 0.0f;
			float fSegmentHeight = 0.0f;
			YAxis.GetGraphSegmentTopAndHeight(out fSegmentTop, out fSegmentHeight);
			
			List<int>	selected = new List<int>( segments );

			PointFloat mouse = new PointFloat( (float) x, (float) y );
			// With DIP input, the point is scaled by the DPI factors to match the screen
			// coordinates used for the segments.
			if(useDIP)
			{
				mouse.X *= DpiHelper.DpiXFactor;
				mouse.Y *= DpiHelper.DpiYFactor;
			}

			
			const float allowedError	= 1.0f;
			float fLineHalfWidthDIP     = (float) (m_lineStyle.m_dWidth / 2.0) + allowedError;


			// Below 100000 segments the scan runs sequentially and indices come out in ascending
			// order. Above that, Parallel.For merges per-thread lists as threads finish, so the
			// order is not fixed.
			if (segments < 100000)
			{
				for (int i = 0; i < segments; i++)
				{
					double x0 = m_aLineSegments[i].AX;
					double y0 = m_aLineSegments[i].AY;

					double x1 = m_aLineSegments[i].BX;
					double y1 = m_aLineSegments[i].BY;

					Arction.RenderingDefinitions.PointFloat ptStart = geometry.CoordToScreenXY_flip2D(x0, y0, fSegmentTop, fSegmentHeight, XAxis, YAxis);
					Arction.RenderingDefinitions.PointFloat ptEnd = geometry.CoordToScreenXY_flip2D(x1, y1, fSegmentTop, fSegmentHeight, XAxis, YAxis);

					// Cheap bounding-box rejection: if the point lies beyond both endpoints,
					// padded by the tolerance, on any side, the exact distance is not computed.
					if ((mouse.X < ptStart.X - fLineHalfWidthDIP && mouse.X < ptEnd.X - fLineHalfWidthDIP) ||
						(ptStart.X + fLineHalfWidthDIP < mouse.X && ptEnd.X + fLineHalfWidthDIP < mouse.X) ||
						(mouse.Y < ptStart.Y - fLineHalfWidthDIP && mouse.Y < ptEnd.Y - fLineHalfWidthDIP) ||
						(ptStart.Y + fLineHalfWidthDIP < mouse.Y && ptEnd.Y + fLineHalfWidthDIP < mouse.Y)
						)
					{
						continue;
					}
						

					PointFloat ptStart2;
					ptStart2.X = ptStart.X;
					ptStart2.Y = ptStart.Y;
					PointFloat ptEnd2;
					ptEnd2.X = ptEnd.X;
					ptEnd2.Y = ptEnd.Y;
					if (MathRoutines.PointDistanceFromLine(ptStart2, ptEnd2, mouse) <= fLineHalfWidthDIP)
					{
						selected.Add(i);
					}

				} //for (int i = 0; i < segments; i++)
			}
			else
			{
				Parallel.For(
					0,
					segments,
					ParallelSettings.Options,
					() => new List<int>(),
					(i, loop, subList) =>
					{
						double x0 = this.m_aLineSegments[i].AX;
						double y0 = this.m_aLineSegments[i].AY;

						double x1 = this.m_aLineSegments[i].BX;
						double y1 = this.m_aLineSegments[i].BY;

						Arction.RenderingDefinitions.PointFloat ptStart = geometry.CoordToScreenXY_flip2D(x0, y0, fSegmentTop, fSegmentHeight, this.XAxis, this.YAxis);
						Arction.RenderingDefinitions.PointFloat ptEnd = geometry.CoordToScreenXY_flip2D(x1, y1, fSegmentTop, fSegmentHeight, this.XAxis, this.YAxis);

						// If not inside the line's rectangle, 
						// no reason to continue th computing 
						// the distance of mouse point from the line itself
						if ((mouse.X < ptStart.X - fLineHalfWidthDIP && mouse.X < ptEnd.X - fLineHalfWidthDIP) ||
							   (ptStart.X + fLineHalfWidthDIP < mouse.X && ptEnd.X + fLineHalfWidthDIP < mouse.X) ||
							   (mouse.Y < ptStart.Y - fLineHalfWidthDIP && mouse.Y < ptEnd.Y - fLineHalfWidthDIP) ||
							   (ptStart.Y + fLineHalfWidthDIP < mouse.Y && ptEnd.Y + fLineHalfWidthDIP < mouse.Y)
							   )
						{
							return subList;
						}

						// Compute the mouse's distance from the line
						PointFloat ptStart2;
						ptStart2.X = ptStart.X;
						ptStart2.Y = ptStart.Y;
						PointFloat ptEnd2;
						ptEnd2.X = ptEnd.X;
						ptEnd2.Y = ptEnd.Y;
						if (MathRoutines.PointDistanceFromLine(ptStart2, ptEnd2, mouse) <= fLineHalfWidthDIP)
						{
							subList.Add(i);
						}

						return subList;
					},
					// pour list into list
					listToPourInto =>
					{
						// Several threads finish at once, so the shared result list is locked
						// while each per-thread list is appended.
						lock (selected)
						{
							selected.AddRange(listToPourInto);
						}
					}
					);

			} //if (segments < 100000)

			return selected;
		} //GetSegmentsAtPoint

		/// <summary>
		/// Produces one angle per point pair from the screen-space delta, using
		/// CalcArcTanSignQuadrant with dy first. When both endpoints land on the same pixel, the
		/// angle comes from the segment's data values instead.
		/// </summary>
		float[] CalculateDecorationAngles(Arction.RenderingDefinitions.PointFloat[] pointsDIP, PointDouble2D[] points)
		{
			int iCountLines = pointsDIP.Length / 2;
			float[] lineAngles = new float[iCountLines];

			for (int i = 0;i < iCountLines;i++)
			{
				if ((pointsDIP[(i * 2) + 1].Y == pointsDIP[(i * 2) + 0].Y) &&
					(pointsDIP[(i * 2) + 1].X == pointsDIP[(i * 2) + 0].X))
				{//tweaking using original values to get proper anlges when both X and Y pixel coordinates are the same
					int iSegment = (int)points[(i * 2) + 0].Tag;
					// Equal X values, which include zero-length segments, give PI/2. Equal Y
					// values give 0. Example: (1,2)-(1,2.000001) falling on one pixel yields PI/2.
					if (m_aLineSegments[iSegment].AX == m_aLineSegments[iSegment].BX)
					{
						lineAngles[i] = (float)System.Math.PI / 2;
					}
					else if (m_aLineSegments[iSegment].AY == m_aLineSegments[iSegment].BY)
					{
						lineAngles[i] = 0;
					}
					else
					{
						lineAngles[i] = (float)ChartTools.CalcArcTanSignQuadrant((float)(m_aLineSegments[iSegment].BY - m_aLineSegments[iSegment].AY), (float)(m_aLineSegments[iSegment].BX - m_aLineSegments[iSegment].AX));
					}
				}
				else
				{
					lineAngles[i] = (float)ChartTools.CalcArcTanSignQuadrant(pointsDIP[(i * 2) + 1].Y - pointsDIP[(i * 2) + 0].Y, pointsDIP[(i * 2) + 1].X - pointsDIP[(i * 2) + 0].X);

				}
			}
			return lineAngles;
		}

		/// <summary>
		/// Statistics are refreshed before the base invalidation runs.
		/// </summary>
		public override void InvalidateData()
        {
			
			CalculateStatistics();
            base.InvalidateData();
        } //InvalidateData

		/// <summary>
		/// Rebuilds one dim through DrawingContext.DrawLines instead of the draw-data caches. It
		/// first frees that dim's draw data with final set to true and disposes its handle, so an
		/// early return leaves the dim empty. Unlike Validate, every segment is drawn without
		/// filtering.
		/// </summary>
		internal void ValidateAnimation(double xMin, double xMax, int dim)
		{
			FreeDrawData(dim, true);
			if (dim == 0)
			{
				if (m_dateCacheHighlightedLines2 != null)
					m_dateCacheHighlightedLines2.Dispose();
				m_dateCacheHighlightedLines2 = null;
			}
			else
			{
				if (m_dateCacheRegularLines2 != null)
					m_dateCacheRegularLines2.Dispose();
				m_dateCacheRegularLines2 = null;
			}

			if ((ViewXY == null) || (ViewXY.m_rd == null))
			{
				return;
			}

			if (m_aLineSegments == null)
				return;

			int iCount = m_aLineSegments.Length;


			PointDouble2D[] ptsValues = new PointDouble2D[iCount * 2];
			int iPointArrIdx = 0;
			for (int i = 0; i < iCount; i++)
			{
				ptsValues[iPointArrIdx].X = m_aLineSegments[i].AX;
				ptsValues[iPointArrIdx++].Y = m_aLineSegments[i].AY;

				ptsValues[iPointArrIdx].X = m_aLineSegments[i].BX;
				ptsValues[iPointArrIdx++].Y = m_aLineSegments[i].BY;
			} //for (int i = 0; i < count; i++)


			ViewXY m_owner = (ViewXY)Owner;
			float fSegmentTop = 0.0f;
			float fSegmentHeight = 0.0f;
			YAxis.GetGraphSegmentTopAndHeight(out fSegmentTop, out fSegmentHeight);
			Arction.RenderingDefinitions.PointFloat[] ptsScreenDIP = new Arction.RenderingDefinitions.PointFloat[ptsValues.Length];
			m_owner.CoordToScreenXY_flip2D(dim, ptsValues, fSegmentTop, fSegmentHeight, xMin, xMax, XAxis, YAxis, ref ptsScreenDIP);

			// While highlighted, a temporary style copies the line style. Its color is
			// CalculateGradient of the line color toward the highlight color at 50, and Blink and
			// Simple highlighting add 2 to the width. The temporary style is disposed right after
			// drawing.
			if (IsHighlighted())
			{
				ColorRD highlightColor;
				float fExtraWidth = 0.0f;
				if (m_mouseHighlight == Highlight.Blink)
				{
					highlightColor = ViewXY.HighlightBlinkColor;
					fExtraWidth = 2.0f;
				}
				else if (m_mouseHighlight == Highlight.Simple)
				{
					highlightColor = ExtensionsClass.ToColorRD(DefaultColors.SimpleHighlightGradient);
					fExtraWidth = 2.0f;
				}
				else
				{
					highlightColor = m_lineStyle.m_colorRD;
				}

				LineStyle styleMouseOver = new LineStyle((IChartNode)null);
				styleMouseOver.m_dWidth = m_lineStyle.m_dWidth + fExtraWidth;
				styleMouseOver.m_enumPattern = m_lineStyle.m_enumPattern;
				styleMouseOver.m_iPatternScale = m_lineStyle.m_iPatternScale;
				styleMouseOver.m_enumLineCap = m_lineStyle.m_enumLineCap;
				styleMouseOver.m_colorRD = m_lineStyle.m_colorRD.CalculateGradient(highlightColor, 50.0);
				styleMouseOver.m_enumAntiAliasing = m_lineStyle.m_enumAntiAliasing;

				if (dim == 0)
				{
					m_dateCacheHighlightedLines2 = ViewXY.DrawingContext.DrawLines(ptsScreenDIP, true, styleMouseOver, true);
				}
				else
				{
					m_dateCacheRegularLines2 = ViewXY.DrawingContext.DrawLines(ptsScreenDIP, true, styleMouseOver, true);
				}
				styleMouseOver.Dispose();
				return;
			} //if (IsHighlighted())

			if (dim == 0)
			{
				m_dateCacheHighlightedLines2 = ViewXY.DrawingContext.DrawLines(ptsScreenDIP, true, m_lineStyle, true);
				return;
			}
			m_dateCacheRegularLines2 = ViewXY.DrawingContext.DrawLines(ptsScreenDIP, true, m_lineStyle, true);
		}//ValidateAnimation

		/// <summary>
		/// Sets the segments to null after freeing all draw data. Statistics keep their previous
		/// values until CalculateStatistics next runs.
		/// </summary>
		public override void Clear()
        {
            FreeDrawData( true ); 
            m_aLineSegments = null;
			OnPropertyChanged(this, this, 0u, "");
        } //Clear

		/// <summary>
		/// Releases one dim's draw data. With final set, dim 0 disposes the whole cache list and
		/// the highlighted draw data, and other dims dispose the regular draw data. Without final,
		/// dim 0 disposes only the cache entries' draw data and keeps the object shared with
		/// m_rdCacheHighlightedLines for reuse. Either way the dim is marked for rebuild.
		/// </summary>
		internal void FreeDrawData(int dim, bool final = false)
		{			
			base.FreeDrawData(false);
			if (m_title != null)
			{
				m_title.FreeDrawData();
			}

			if (dim == 0)
			{
				if (final)
				{
					m_aMouseHighlightCaches.Dispose();
					
					DrawData.DisposeAndNull(ref m_rdCacheHighlightedLines);
				}
				else
				{
					foreach (MouseHighlightCacheEntry cache in m_aMouseHighlightCaches)
					{
						foreach (object rdMouse in cache.m_aRdExtensionMouseHighlightDIP)
						{
							DrawData rd = rdMouse as DrawData;
							if ((rd != null) && (rd != m_rdCacheHighlightedLines))
								rd.Dispose();
						}						
					}
					m_aMouseHighlightCaches.Clear();
				}
				
				m_bValidationHighlightedLines = true;
			}
			else
			{
				if (final)
				{
					DrawData.DisposeAndNull( ref m_rdCacheRegularLines );
				}

				m_bValidationRegularLines = true;
			}
		} //FreeDrawData

		/// <summary>
		/// Frees both dims, then empties the title's text and shadow rectangles so their layout is
		/// recalculated.
		/// </summary>
		internal override void FreeDrawData(bool final = false)
		{
			FreeDrawData(0, final);
			FreeDrawData(1, final);

			if (m_title != null)
			{
				m_title.m_rectTextDIP = RectangleRD.Empty;
				m_title.m_rectShadowDIP = RectangleRD.Empty;
			}
		} //FreeDrawData

		internal override void	FreeDrawDataPostAnimation()	
		{
			DrawData.DisposeAndNull( ref m_rdExtensionBarHighlightDIP );
			DrawData.DisposeAndNull( ref m_rdExtensionBarUsageHighlightDIP );
			base.FreeDrawDataPostAnimation();
		}//FreeDrawDataPostAnimation


		public override string ToString()
		{
			return "";
		} //ToString

		/// <summary>
		/// Scans every endpoint for X and Y minimum and maximum. X goes to both the visible and
		/// whole fields, Y only to the visible fields. PointCount is twice the segment count and
		/// VisiblePointCount is the segment count. Example: (1,5)-(3,2) and (0,4)-(2,7) give X 0 to
		/// 3, Y 2 to 7, PointCount 4 and VisiblePointCount 2. A null array leaves StatDataValid
		/// false and the ranges unchanged.
		/// </summary>
		internal void CalculateStatistics()
		{
            m_stat.PointCount = 0;
			m_stat.StatDataValid = false;
			m_stat.VisiblePointCount = 0;

			// Loop all segments to get X-axis and Y-axis min and max values
			if (m_aLineSegments != null)
			{
                int count = m_aLineSegments.Length;
				m_stat.PointCount = count * 2;

				double xmin = double.MaxValue;
				double xmax = double.MinValue;
				double ymin = double.MaxValue;
				double ymax = double.MinValue;

				for (int i = 0; i < count; i++)
				{
					// X
					if (m_aLineSegments[i].AX < xmin)
					{
						xmin = m_aLineSegments[i].AX;
					}
					if (m_aLineSegments[i].AX > xmax)
					{
						xmax = m_aLineSegments[i].AX;
					}

					if (m_aLineSegments[i].BX < xmin)
					{
						xmin = m_aLineSegments[i].BX;
					}
					if (m_aLineSegments[i].BX > xmax)
					{
						xmax = m_aLineSegments[i].BX;
					}

					// Y
					if (m_aLineSegments[i].AY < ymin)
					{
						ymin = m_aLineSegments[i].AY;
					}
					if (m_aLineSegments[i].AY > ymax)
					{
						ymax = m_aLineSegments[i].AY;
					}

					if (m_aLineSegments[i].BY < ymin)
					{
						ymin = m_aLineSegments[i].BY;
					}
					if (m_aLineSegments[i].BY > ymax)
					{
						ymax = m_aLineSegments[i].BY;
					}
				}//for (int i = 0;i < count;i++)


				// Visible
				m_stat.VisibleXMin = xmin;
				m_stat.VisibleXMax = xmax;
				m_stat.VisibleYMin = ymin;
				m_stat.VisibleYMax = ymax;

				// Whole
				m_stat.XMin = xmin;
				m_stat.XMax = xmax;

				m_stat.VisiblePointCount = count;
				m_stat.StatDataValid = true;

			} //if (m_aLineSegments != null)
		} //CalculateStatistics

		/// <summary>
		/// Re-owns the style and title, or creates defaults when they are null. The result is true
		/// if the base or either child reports a change.
		/// </summary>
		internal override bool SetOwner(IChartNodeInt node)
		 {
			 bool bResult = base.SetOwner(node);

			 if (m_lineStyle != null)
			 {
				 bResult |= m_lineStyle.SetOwner(this);
			 }
			 else
			 {
				 SetLineStyle();
			 }

			 if (m_title != null)
			 {
				 bResult |= m_title.SetOwner(this);
			 }
			 else
			 {
				 SetTitle();
			 }

			 return bResult;
		 } //SetOwner

        /// <summary>
        /// Loads the LineCollection from CSV file.
        /// </summary>
        /// <param name="file">CSV file name.</param>
        /// <param name="separator">CSV field separator.</param>
        /// <returns>true if file was read and parsed successfully, false otherwise.</returns>
        public override bool LoadFromCSV(string file, SeparatorCSV separator)
        {
			if (!ChartTools.DoesFileExist(file))
				return false;

			List<SegmentLine> aLines = new List<SegmentLine>();
			char chSep;
			char chDec;
			ChartTools.GetSeparatorValues(separator, out chSep, out chDec);
			ChartTools.CSVLineParser fnLoadData = (str) =>
			{
				string[] ss = str.Split(chSep);
				if (ss.Length != 4)
					return false;
				SegmentLine line = new SegmentLine();
				line.AX = Double.Parse(ss[0], ChartTools.doubleSaveFormat);
				line.AY = Double.Parse(ss[1], ChartTools.doubleSaveFormat);
				line.BX = Double.Parse(ss[2], ChartTools.doubleSaveFormat);
				line.BY = Double.Parse(ss[3], ChartTools.doubleSaveFormat);
				aLines.Add(line);
				return true;
			};
			var result = ChartTools.LoadDataFromCSV(file, separator, fnLoadData);
			if (result.Item1)
			{
				Lines = aLines.ToArray();
				return true;
			}
			return false;
        }

        /// <summary>
        /// Saves the LineCollection to CSV file.
        /// </summary>
        /// <param name="file">CSV file name.</param>
        /// <param name="separator">CSV field separator.</param>
        /// <returns>true if file was saved successfully, false otherwise.</returns>
        public override bool SaveToCSV(String file, SeparatorCSV separator)
        {
            bool bResult = false;
			ChartTools.ThrowAwayCSV(file);
			// Write data to a file
			using (StreamWriter sw = File.CreateText(file))
			{
				if (m_aLineSegments != null)
				{
					SegmentLine sLine;
					char chSep;
					char chDec;
					ChartTools.GetSeparatorValues(separator, out chSep, out chDec);
					sw.WriteLine("AX" + chSep + "AY" + chSep + "BX" + chSep + "BY" + chSep);

					int iLen = m_aLineSegments.Length;

					for (int i = 0; i < iLen; i++)
					{
						sLine = m_aLineSegments[i];
						string s = String.Format("{0}" + chSep + "{1}" + chSep + "{2}" + chSep + "{3}",
								ChartTools.Double2StringSave(sLine.AX, chDec),
								ChartTools.Double2StringSave(sLine.AY, chDec),
								ChartTools.Double2StringSave(sLine.BX, chDec),
								ChartTools.Double2StringSave(sLine.BY, chDec));
						sw.WriteLine(s);
					}
				}
				bResult = true;
			}

			return bResult;
        }//SaveToCSV

		/// <summary>
		/// Returns the nearest segment point to the pixel, and through distance the squared pixel
		/// distance. Results are NaN, with distance at float.MaxValue, when the series is hidden,
		/// empty, or has no X range at the pixel. Segments lying wholly outside that range's X
		/// values are skipped.
		/// </summary>
		PointDouble2D Arction.WinForms.Charting.DataCursor.IDataCursor<PointDouble2D>.GetNearestDataPoint(PointFloat pixel, 
			Arction.WinForms.Charting.DataCursor.DataCursor pDataCursor, out PointFloat resultPixel, out float distance)
		{
			distance = float.MaxValue;
			int segments = m_aLineSegments != null ? m_aLineSegments.Length : 0;
			if (!m_bVisible || segments < 1)
			{
				resultPixel = new Arction.RenderingDefinitions.PointFloat(float.NaN, float.NaN);
				return new PointDouble2D(double.NaN, double.NaN);
			}
			
			// X-axis range at the mouse position
			int iStartIndex = XAxis.GetXAnimationStartIndex(pixel.X);
			XAxisRangeStatus xrs = XAxis.GetRangeStatusAtPixel((int)pixel.X, (int)pixel.Y, iStartIndex, false);
			if (xrs == null)
			{
				resultPixel = new Arction.RenderingDefinitions.PointFloat(float.NaN, float.NaN);
				return new PointDouble2D(double.NaN, double.NaN);
			}

			float fDistance = float.MaxValue;
			PointFloat resultPixelNearest = new Arction.RenderingDefinitions.PointFloat(float.NaN, float.NaN);
			PointDouble2D nearest = new PointDouble2D(double.NaN, double.NaN);

			// Loop all segments
			for (int i = 0; i < segments; i++)
			{
				SegmentLine segment = m_aLineSegments[i];

				double pointAX = segment.AX;
				double pointAY = segment.AY;

				double pointBX = segment.BX;
				double pointBY = segment.BY;

				// Skip segments lying entirely outside the X range
				if (pointAX < xrs.XValueMin && pointBX < xrs.XValueMin)
					continue;

				if (xrs.XValueMax < pointAX && xrs.XValueMax < pointBX)
					continue;

				// Snap mode compares only the two endpoints. Because the test uses <=, a later
				// endpoint at an equal distance replaces the earlier one. On a reversed X axis the
				// screen X shifts one pixel left.
				if (pDataCursor.m_bSnapToNearestDataPoint)
				{
					// Point A
					float fScreenXIndex = (XAxis.m_bReversed) ? (XAxis.CoordToScreenMax2DNoInversion_DIP(pointAX, false, xrs) + 0.5f - 1) : (XAxis.CoordToScreenMax2DNoInversion_DIP(pointAX, false, xrs) + 0.5f);
					if (!float.IsNaN(fScreenXIndex))
					{
						Arction.RenderingDefinitions.PointFloat newPixel = new Arction.RenderingDefinitions.PointFloat((int)fScreenXIndex, (float)Math.Floor(YAxis.ValueToCoordNoInversion_flip2D_DIP(pointAY) + 0.5));
						float distanceFromMouse = MathRoutines.DistanceSquared(pixel, newPixel);
						if (distanceFromMouse <= fDistance)
						{
							fDistance = distanceFromMouse;
							nearest.X = pointAX;
							nearest.Y = pointAY;
							resultPixelNearest = newPixel;
						}
					}

					// Point B
					fScreenXIndex = (XAxis.m_bReversed) ? (XAxis.CoordToScreenMax2DNoInversion_DIP(pointBX, false, xrs) + 0.5f - 1) : (XAxis.CoordToScreenMax2DNoInversion_DIP(pointBX, false, xrs) + 0.5f);
					if (!float.IsNaN(fScreenXIndex))
					{
						Arction.RenderingDefinitions.PointFloat newPixel = new Arction.RenderingDefinitions.PointFloat((int)fScreenXIndex, (float)Math.Floor(YAxis.ValueToCoordNoInversion_flip2D_DIP(pointBY) + 0.5));
						float distanceFromMouse = MathRoutines.DistanceSquared(pixel, newPixel);
						if (distanceFromMouse <= fDistance)
						{
							fDistance = distanceFromMouse;
							nearest.X = pointBX;
							nearest.Y = pointBY;
							resultPixelNearest = newPixel;
						}
					}
				} //if( pDataCursor.m_bSnapToNearestDataPoint )
				else
				{
					// Without snapping, the nearest point along the segment is found by
					// CalculateDistanceFromMouseToSegmentSqrd_flip2D, which updates the running
					// best through its ref arguments.
					bool result;
					CalculateDistanceFromMouseToSegmentSqrd_flip2D(pixel, ref fDistance, ref resultPixelNearest, ref nearest, pointAX, pointAY, pointBX, pointBY, xrs, m_bLimitYToStackSegment, out result, false);
				}
			} //for (int i = 0; i < segments; i++)

			resultPixel = resultPixelNearest;
			distance = fDistance;
			return nearest;
		}//GetNearestDataPoint

		/// <summary>
		/// Returns an empty string when no title is set.
		/// </summary>
		internal override string GetLegendBoxInfoText()
		{
			if (m_title == null)
			{
				return "";
			}
			return m_title.m_strTitleText;
		}//GetLegendBoxInfoText

		/// <summary>
		/// Returns the line style color, unlike GetLegendBoxInfoColour, which returns the title
		/// color.
		/// </summary>
		internal override ColorRD GetLegendBoxInfoColor()
		{
			return m_lineStyle.m_colorRD;
		}//GetLegendBoxInfoColor
		#endregion
	} //LineCollection
}
