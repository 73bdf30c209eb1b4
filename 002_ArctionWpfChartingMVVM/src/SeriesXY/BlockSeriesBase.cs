/*
 * Provides the shared engine for XY series whose samples sit in a ring of blocks. It keeps
 * dependency properties for width, color, title, Y offset, event markers and scroll-mode keep
 * level, and copies them into plain fields that the render and hit-test paths read. On each
 * render, FillRenderData decides whether to call UpdateRenderData. That method compares X units
 * per pixel with m_iBinningThreshold and picks either the unbinned path (PrepareUnbinned) or
 * min/max binning (UpdateBins). Bins live in a ring (m_aBins, m_aBinRanges) whose start, current
 * slot and count are shared with hit testing, data cursors and coordinate solving. Data reset and
 * reads lock xmiyp and use m_bUpdateInProgress to reject reentrant updates.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using System.Windows;
using System.Windows.Media;
using Arction.RenderingDefinitions;
using Arction.RenderingEngine;
using Arction.Wpf.ChartingMVVM.Axes;
using Arction.Wpf.ChartingMVVM.DataCursor;
using Arction.Wpf.ChartingMVVM.EventMarkers;
using Arction.Wpf.ChartingMVVM.Titles;
using Arction.Wpf.ChartingMVVM.Views.ViewXY;

namespace Arction.Wpf.ChartingMVVM.SeriesXY
{
    [Serializable]
	[Description("Base class for block series.")]
    public abstract partial class BlockSeriesBase : SeriesBaseXY, IDataCursor<PointDouble2D>
	{
		/// <summary>
		/// Number of block slots that AllocateDataArrays reserves for m_aBlockStartIndices; block
		/// indices wrap to 0 at this capacity through m_iBlockCapacity.
		/// </summary>
		internal const int ciSampleBlocksInitCount = 5000;
		#region Dependency Properties

		/// <summary>
		/// Registered with default 1, OnWidthChanged and CoerceWidth, so any value below 1 reaches
		/// the series as 1 and is copied into m_dLineWidth for hit testing.
		/// </summary>
		public static readonly DependencyProperty WidthProperty = ChartNode.ckvgk<double, BlockSeriesBase>(
			ryehn.relyo(61850), 1d, new PropertyChangedCallback(OnWidthChanged), new ChartNode.mowsf(CoerceWidth), null);

        /// <summary>
        /// Color of line.
        /// </summary>
        public static readonly DependencyProperty ColorProperty = DependencyProperty.Register(
        ryehn.relyo(63076), typeof(System.Windows.Media.Color), typeof(BlockSeriesBase), new PropertyMetadata(System.Windows.Media.Colors.Yellow,
                new PropertyChangedCallback(OnColorChanged))
        );

        /// <summary>
        /// Default is null; Construct and CreateTitle replace it with a series-owned SeriesTitle
        /// through SetCurrentValue, and OnTitleChanged keeps m_title in step.
        /// </summary>
        public static readonly DependencyProperty TitleProperty = DependencyProperty.Register(
        ryehn.relyo(63086), typeof(SeriesTitle), typeof(BlockSeriesBase), new PropertyMetadata(null,
            new PropertyChangedCallback(OnTitleChanged))
        );

		/// <summary>
		/// Gets or sets Offset y value. This is added to each data value when rendering.
		/// </summary>
		public static readonly DependencyProperty OffsetYProperty = DependencyProperty.Register(
        ryehn.relyo(63080), typeof(double), typeof(BlockSeriesBase), new PropertyMetadata(0.0,
			new PropertyChangedCallback(OnOffsetYChanged))
		);

		/// <summary>
		/// Gets or sets Series event markers.
		/// </summary>
		public static readonly DependencyProperty SeriesEventMarkersProperty = ChartNode.ckvgk<SeriesEventMarkerCollection, BlockSeriesBase>(
        ryehn.relyo(63088),
			null,
			new PropertyChangedCallback(OnSeriesEventMarkersChanged),
			null,
			null
		);

        /// <summary>
		/// Tells how often the source data is cleared when using X axis scroll mode.
		/// </summary>
		public static readonly DependencyProperty ScrollModePointsKeepLevelProperty = ChartNode.ckvgk<int, BlockSeriesBase>(
        ryehn.relyo(63053), 5, new PropertyChangedCallback(OnScrollModePointsKeepLevelChanged),
        new ChartNode.mowsf(CoerceScrollModePointsKeepLevel),
        null
        );

        #region CursorTrackEnabled dependency property
        /// <summary>
        /// Cursor tracking enabled. This is a dependency property.
        /// </summary>
        public static readonly DependencyProperty CursorTrackEnabledProperty = ChartNode.ckvgk<bool, BlockSeriesBase>(
        ryehn.relyo(63011), true, new PropertyChangedCallback(UserInteractiveObject.ssbrg), null, null);

        /// <summary>
        /// Cursor tracking enabled. This is a dependency property.
        /// </summary>
        [Description("Cursor tracking enabled. This is a dependency property.")]
        [DefaultValue(false)]
        public bool CursorTrackEnabled
        {
            get { return (bool)GetValue(CursorTrackEnabledProperty); }
            set { SetValue(CursorTrackEnabledProperty, value); }
        }
        #endregion

        #endregion Dependency Properties

        #region Public properties
        /// <summary>
		/// Width of line.
		/// </summary>
		[Description("Width of line.")]
		[DefaultValue(typeof(double), "1")]
		public double Width
        {
			get { return (double)GetValue(WidthProperty); }
			set { SetValue(WidthProperty, value); }
		}

		/// <summary>
		/// Color of line.
		/// </summary>
		[Description("Color of line.")]
		public Color Color
        {
			get { return (Color)GetValue(ColorProperty); }
			set { SetValue(ColorProperty, value); }
		}

        /// <summary>
		/// Title of series.
		/// </summary>
		[Description("Title of series.")]
		public SeriesTitle Title
		{
			get { return (SeriesTitle)GetValue(TitleProperty); }
			set { SetValue(TitleProperty, value); }
		}

		/// <summary>
		/// Get or set Offset y value. This is added to each data value when rendering.
		/// </summary>
		[Description("Get or set Offset y value. This is added to each data value when rendering.")]
		public double OffsetY
		{
			get { return (double)GetValue(OffsetYProperty); }
			set { SetValue(OffsetYProperty, value); }
		}

		/// <summary>
		/// Gets or sets Series event markers.
		/// </summary>
		[Description("Gets or sets Series event markers.")]
		public SeriesEventMarkerCollection SeriesEventMarkers
		{
			get { return (SeriesEventMarkerCollection)GetValue(SeriesEventMarkersProperty); }
			set { SetValue(SeriesEventMarkersProperty, value); }
        }

        /// <summary>
        /// Tells how often the source data is cleared when using X axis scroll mode.
        /// </summary>
        [Description("Tells how often the source data is cleared when using X axis scroll mode.")]
        [DefaultValue(typeof(int), "5")]
        public int ScrollModePointsKeepLevel
        {
            // The stored value first passes through CoerceScrollModePointsKeepLevel, and
            // OnScrollModePointsKeepLevelChanged then copies it into m_iScrollModePointsKeepLevel.
            get { return (int)GetValue(ScrollModePointsKeepLevelProperty); }
            set { SetValue(ScrollModePointsKeepLevelProperty, value); }
        }
        #endregion Public properties

        #region Internal or protected member variables

        /// <summary>
        /// Render-side copy of Width, kept by OnWidthChanged; IsPositionOver and IsPositionOverBins
        /// size their hit distances from it.
        /// </summary>
        internal double m_dLineWidth = 1;
        /// <summary>
        /// With ClampToSegment, FillRenderData passes the Y limits of the axis segment to the
        /// renderer; otherwise the limits are unbounded. GetNearestDataPoint clamps its search area
        /// to the Y axis segment for any value other than FitToInnerLimits.
        /// </summary>
        internal LimitYToSegment m_eLimitYToSegment;

		/// <summary>
		/// Owned title; Dispose, CreateTitle and SetTitle dispose the previous instance before
		/// replacing it.
		/// </summary>
		internal SeriesTitle m_title;

		/// <summary>
		/// Copy of OffsetY, added to every Y value in hit tests, cursor lookups and render scaling.
		/// </summary>
		internal double m_dOffset;
        #endregion

        /// <summary>
        /// Copy of ScrollModePointsKeepLevel, written only by OnScrollModePointsKeepLevelChanged.
        /// </summary>
        internal int m_iScrollModePointsKeepLevel = 5;
        /// <summary>
        /// Created with the object so that Construct can publish it through SetCurrentValue;
        /// OnSeriesEventMarkersChanged replaces it.
        /// </summary>
        internal SeriesEventMarkerCollection m_listSeriesEventMarkers = new SeriesEventMarkerCollection();

        /// <summary>
        /// WPF color behind the Color property. It is serialized, unlike m_colorRD, which
        /// OnDeserialized rebuilds from it.
        /// </summary>
        internal System.Windows.Media.Color m_colorRef;

        /// <summary>
        /// Parameterless construction only runs Construct. The owner and axes stay unset, so
        /// methods that test xmiaq and xmiar return early until those are assigned.
        /// </summary>
        public BlockSeriesBase()
        {
            Construct();
        }

        /// <summary>
        /// Stores the Y axis in xmiar and the X axis in xmiaq before calling eyyjr(owner) and
        /// Construct. Most methods here check these two fields for null before using them.
        /// </summary>
        public BlockSeriesBase(Views.ViewXY.ViewXY owner, AxisX axisX, AxisY axisY) : base(owner)
        {
            xmiar = axisY;
            xmiaq = axisX;
            eyyjr(owner);
            Construct();
        }

        /// <summary>
        /// The owned title, draw data and markers are disposed only when disposing is true. The
        /// references are cleared on both paths, so later calls see null.
        /// </summary>
        protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);

            // Dispose composite objects
            if (disposing)
			{
				if (m_title != null)
					m_title.Dispose();
				if (m_drawDataAux != null)
					m_drawDataAux.Dispose();
                if (m_drawDataMain != null)
                    m_drawDataMain.Dispose();
				if (m_listSeriesEventMarkers != null)
					ExtensionsClass.jdpbe<SeriesEventMarker>(m_listSeriesEventMarkers);
			}

			m_title = null;
			m_drawDataAux = null;
            m_drawDataMain = null;
			m_listSeriesEventMarkers = null;
		}

		/// <summary>
		/// Runs after the base setup: it creates the title, zeroes the block and point counts and
		/// sets the default yellow color. SetCurrentValue writes the dependency properties without
		/// replacing a local value or binding. Because m_colorRef is assigned first, OnColorChanged
		/// sees an equal value and returns early.
		/// </summary>
		protected override void Construct()
		{
			base.Construct();

			// Create objects
			CreateTitle();

			m_iBlockCount = 0;
			m_iPointCount = 0;
            m_colorRD = ColorRD.Yellow;
            m_colorRef = ExtensionsClass.jdozb(m_colorRD);
            SetCurrentValue(ColorProperty, m_colorRef);
            // Publishing the field-created collection goes through OnSeriesEventMarkersChanged,
            // which points the collection's rqbmu target at this series and links each marker.
            SetCurrentValue(SeriesEventMarkersProperty, m_listSeriesEventMarkers);
		}

		/// <summary>
		/// Disposes any previous title before making a new one owned by this series. Because
		/// m_title is assigned before SetCurrentValue, OnTitleChanged finds newValue equal to
		/// m_title and returns without recursing.
		/// </summary>
		protected virtual void CreateTitle()
		{
			if (m_title != null)
				m_title.Dispose();

			m_title = new SeriesTitle(this);
			SetCurrentValue(TitleProperty, m_title);
		}
		/// <summary>
		/// Adopts a title set from outside. The old title is disposed only if it is a different
		/// object, and the new one is linked with yspxo. A null title is replaced through
		/// CreateTitle, so m_title is not left null.
		/// </summary>
		internal void SetTitle(SeriesTitle title)
		{
			if (m_title != null && m_title != title)
				m_title.Dispose();
			m_title = title;
			if (m_title != null)
				m_title.yspxo(this);
			else
				CreateTitle();
		}

        #region Virtual members
        /// <summary>
        /// Empty hook for derived series; the base does nothing on render.
        /// </summary>
        internal virtual void ClearOnRender()
        {
        }
        #endregion

        #region dll methods
        /// <summary>
        /// Invalidate series data. Invoke this method after any changes to the data. This can be omitted when
        /// data is added by using methods Add(), AddArray(), Clear() or Reset().
        /// </summary>
        public override void InvalidateData()
        {
            // iklkn is checked first, so calls on a disposed series throw ObjectDisposedException
            // before touching any state.
            if (iklkn)
                throw new ObjectDisposedException(ryehn.relyo(62236), ryehn.relyo(62454));

            // Marks the data as changed. The next FillRenderData then calls UpdateRenderData, and
            // PrepareUnbinned restarts its upload from m_iFirstBlockIndex.
            m_bDataChanged = true;
            base.InvalidateData();
        }

        /// <summary>
        /// Solves the nearest sample by coordinate. For new code GetNearestDataPoint should be used instead whenever possible.
        /// </summary>
        /// <param name="xCoordinate">X coordinate of the position.</param>
        /// <param name="yCoordinate">Y coordinate of the position.</param>
        /// <param name="nearestSampleXValue">The nearest sample x coordinate value in series.</param>
        /// <param name="nearestSampleYValue">The nearest sample y coordinate value in series.</param>
        /// <param name="nearestIndex">The nearest sample index.</param>
        /// <returns></returns>
        public bool SolveNearestSampleByCoord(int xCoordinate, int yCoordinate, out double nearestSampleXValue, out double nearestSampleYValue, out int nearestIndex)
        {
            if (iklkn)
                throw new ObjectDisposedException(ryehn.relyo(61779), ryehn.relyo(61741));

            // Outputs get defaults first, so every false return leaves index -1 and zero values.
            nearestIndex = -1;
            nearestSampleXValue = 0;
            nearestSampleYValue = 0;

            if (xmiaq == null || xmiar == null)
                return false;

            // Convert coordinates to axis values
            double dXValue = 0;
            // X and Y pixels are converted separately. If either conversion fails the method
            // returns false without calling SolveNearestSampleByValue.
            bool xCoordToValConversionOk = xmiaq.CoordToValue(xCoordinate, out dXValue, false, true);

            double dYValue = 0;
            bool yCoordToValConversionOk = xmiar.CoordToValue(yCoordinate, out dYValue, true);

            if (xCoordToValConversionOk == false || yCoordToValConversionOk == false)
                return false;
            else
                return SolveNearestSampleByValue(dXValue, dYValue, out nearestSampleXValue, out nearestSampleYValue, out nearestIndex);
        }

		public override void Clear()
		{
			if (iklkn)
				throw new ObjectDisposedException(ryehn.relyo(61927), ryehn.relyo(61937));

			// Reset(true) clears the counters and reallocates the block index array; yspxn is then
			// called with a zero count and an empty string.
			Reset(true);
			yspxn(this, this, 0, "");
		}

        /// <summary>
        /// Tells whether the given position is over the series line.
        /// </summary>
        public override bool IsPositionOver(int x, int y, bool useDIP = true)
        {
            // Hit-tests a screen position against the series in two stages. First a quick X range
            // check with a tolerance. Then distances to segments near the sample at that X, using
            // samples when unbinned or bins when binned.
            if (iklkn)
                throw new ObjectDisposedException(ryehn.relyo(62363), ryehn.relyo(61547));

            // Only y is converted to pixels here; x is converted after the axis lookup because
            // CoordToValue takes useDIP itself.
            if (useDIP)
                y = (int)DpiHelper.DipToPx(y, false);

            double xValue;
            if (xmhzi != null && xmiaq != null && xmiar != null && 0 < m_iPointCount && xmiaq.CoordToValue(x, out xValue, false, useDIP))
            {
                double[] values;
                // Converting the graph rectangle's left and right edges gives X data units per
                // pixel. Example: an X axis of 0..1000 over 500 px with line width 2 gives a
                // tolerance of 1000/500*(2+2)/2 = 4 units.
                xmiaq.CoordsToValues(new int[] { (int)xmiaq.xmjos.cunxg.Left, (int)xmiaq.xmjos.cunxg.Right }, out values, false);
                double tolerance = (values[1] - values[0]) / xmiaq.xmjos.cunxg.Width * (m_dLineWidth + 2.0) / 2.0;
                // A position more than tolerance before the value rcgyi gives for index 0, or
                // after the value for index m_iPointCount, is rejected without a distance test.
                if (xValue < rcgyi(0) - tolerance)
                    return false;
                if (rcgyi(m_iPointCount) + tolerance < xValue)
                    return false;

                int blockIndex, blockOffset;
                // rcgye gives the sample index for xValue plus its block position. An index
                // outside 0..m_iPointCount-1 means there is no sample to test.
                int index = rcgye(xValue, out blockIndex, out blockOffset);
                if (index < 0 || m_iPointCount <= index)
                    return false;

                blockOffset = m_aBlockStartIndices[blockIndex];
                // Refreshes m_iSamplesPerPixel for the current axis range. The branch below still
                // follows m_bBinned as the last render left it.
                UpdateSamplesPerPixel(xmiaq.m_dMinimum, xmiaq.m_dMaximum, xmhzi.invya);
                // Pixel hit radius is half the line width plus 2, so a 2 px line counts as hit
                // within 3 px.
                float hitDistance = (float)(m_dLineWidth / 2.0 + 2.0);
                if (useDIP)
                    x = (int)DpiHelper.DipToPx(x, true);

                PointFloat position = new PointFloat(x, y);
                // The test runs over raw samples when unbinned. When binned, it runs over the
                // min/max bin polyline from the bin that holds xValue, provided bins exist.
                if (!m_bBinned)
                {
                    // Segments are walked from the found sample backward, then forward, measuring
                    // each segment's pixel distance to the position. Each walk stops on a hit or
                    // as soon as the distance starts to grow.
                    PointDouble2D point;
                    rcgxu(index, ref blockIndex, ref blockOffset, out point);
                    float distance = float.MaxValue;
                    float prevDistance = float.MaxValue;
                    PointFloat prevCoord = new PointFloat(xmiaq.ValueToCoord(point.X, useDIP), xmiar.ValueToCoord(point.Y + m_dOffset, useDIP));
                    int startIndex = index;
                    // The backward walk continues while index is above 0 and the distance has not
                    // increased.
                    while (0 < index && distance <= prevDistance)
                    {
                        blockIndex = m_iFirstBlockIndex;
                        blockOffset = m_aBlockStartIndices[blockIndex];
                        PointDouble2D previousPoint;
                        rcgxu(index, ref blockIndex, ref blockOffset, out previousPoint);
                        PointFloat coord = new PointFloat(xmiaq.ValueToCoord(previousPoint.X, useDIP), xmiar.ValueToCoord(previousPoint.Y + m_dOffset, useDIP));
                        distance = MathRoutines.PointDistanceFromLineSegment(prevCoord, coord, position);
                        if (distance <= hitDistance)
                            return true;
                        if (prevDistance < distance)
                            break;
                        prevDistance = distance;
                        index--;
                        prevCoord = coord;
                    }

                    // The forward walk restarts from the original sample and block start, reusing
                    // prevCoord and prevDistance left by the backward walk.
                    index = startIndex;
                    blockIndex = m_iFirstBlockIndex;
                    blockOffset = m_aBlockStartIndices[blockIndex];
                    while (index + 1 < m_iPointCount)
                    {
                        PointDouble2D nextPoint;
                        rcgxu(index, ref blockIndex, ref blockOffset, out nextPoint);
                        PointFloat coord = new PointFloat(xmiaq.ValueToCoord(nextPoint.X, useDIP), xmiar.ValueToCoord(nextPoint.Y + m_dOffset, useDIP));
                        distance = MathRoutines.PointDistanceFromLineSegment(prevCoord, coord, position);
                        if (distance <= hitDistance)
                            return true;
                        if (prevDistance < distance)
                            break;
                        prevDistance = distance;
                        index++;
                        prevCoord = coord;
                    }
                }
                else if (m_aBins != null && IsPositionOverBins(FindBinIndex(xValue), position, useDIP))
                {
                    return true;
                }
            }
            return false;
        }
        #endregion

        #region dll internal virtual methods

        /// <summary>
        /// Returns the series to an empty state under the xmiyp lock and throws if another update
        /// holds m_bUpdateInProgress. Point, bin and block counters go to zero and
        /// m_iLastBinnedIndex to -1, so binning restarts. With freeDataArrays the block index array
        /// is reallocated at initial capacity. FreeDrawData(false) afterwards marks the data
        /// changed so that the next render rebuilds.
        /// </summary>
        internal virtual void Reset(bool freeDataArrays = true)
        {
            lock (xmiyp)
            {
                if (m_bUpdateInProgress)
                    throw new Exception(ryehn.relyo(61919));

                // The flag is set and cleared around the reset, so TryGetDataPoint and
                // UpdateRenderData throw if they are reached from inside it.
                SetUpdateInProgress(ryehn.relyo(61840), true);
                m_iPointCount = 0;
                m_iBinCurrent = 0;
                m_iBinStart = 0;
                m_iBinCount = 0;
                m_iBinCounter = 0;
                m_iNewDataStartBlock = 0;
                m_iLastBinnedIndex = -1;
                m_iFirstBlockIndex = 0;
                m_iBinBlockIndex = 0;
                m_iBinBlockOffset = 0;
                m_iBlockCount = 0;
                m_iBlockWriteIndex = 0;
                m_stat.Reset();
                m_stat.PointCount = m_iPointCount;
                m_stat.StatDataValid = false;
                if (freeDataArrays)
                    AllocateDataArrays();
                SetUpdateInProgress(ryehn.relyo(61840), false);
            }
            // Both statistics slots are flagged stale after the lock is released.
            m_aStatsInvalid[0] = true;
            m_aStatsInvalid[1] = true;

            FreeDrawData(false);
        }

        /// <summary>
        /// Computes the Y start and scale for the renderer from the Y axis segment. The factor is 2
        /// divided by xmhzi.rdxkb. A reversed axis negates the factor and starts at the segment
        /// top; otherwise it starts at the bottom. Example: top 100, height 300, rdxkb 500, not
        /// reversed, offset 0 gives yPos 400, factor 0.004 and yCoord1 = 1 - 400/500*2 = -0.6.
        /// </summary>
        internal virtual void GetYRangeForRenderRD(out float yCoord1, out float factor)
        {
            float yStartRD, heigthRD;
            xmiar.GetGraphSegmentTopAndHeight(out yStartRD, out heigthRD);

            // A segment height below 1 is raised to 1 before use.
            if (heigthRD < 1.0f)
                heigthRD = 1.0f;

            factor = 2.0f / xmhzi.rdxkb;
            float yPos = yStartRD;
            if (xmiar.m_bReversed)
                factor = -factor;
            else
                yPos += heigthRD;

            // The OffsetY term is scaled by m_dYFactor and by the signed factor, so it shifts in
            // the axis direction.
            yCoord1 = (1.0f - yPos / xmhzi.rdxkb * 2.0f + (float)(m_dOffset * m_dYFactor * factor));
        }

        /// <summary>
        /// Produces the X offset and scale for rendering. It also sets m_bBinned, m_iAllStartIndex,
        /// m_iRenderIndex and m_iRenderCount, which FillRenderData passes on. The unbinned branch
        /// is taken when m_iSamplesPerPixel is at most m_iBinningThreshold.
        /// </summary>
        internal virtual void GetXRangeForRender(double xMin, double xMax, bool reversed, out float xOffset, out float xFactor, bool renderFlag)
        {
            xOffset = 0f;
            float widthFactor = xmhzi.invya / xmhzi.rdxkc;
            if (m_iSamplesPerPixel <= m_iBinningThreshold)
            {
                m_bBinned = false;
                xFactor = CalculateScaleFactor(widthFactor, xMax - xMin, xmhzi.rdxkc);
                int startIndex = rcgye(xMin, out m_iAllStartIndex, out m_iRenderIndex);
                int endBlockIndex, endBlockOffset;
                // The render count runs from the sample at xMin to the one at xMax, plus 2, and is
                // clamped to the samples that exist. Example: start 100 and end 150 give 52; with
                // 140 points, 140 <= 151, so the count becomes 40.
                m_iRenderCount = rcgye(xMax, out endBlockIndex, out endBlockOffset) - startIndex + 2;
                if (m_iPointCount <= startIndex + m_iRenderCount - 1)
                    m_iRenderCount = m_iPointCount - startIndex;
                // When there is nothing to render, xOffset stays 0 and xFactor keeps the computed
                // scale.
                if (m_iRenderCount <= 0)
                    return;

                double startValue = rcgyi(startIndex);
                float startCoord = xmhzi.rdxri;
                // On a reversed axis the start moves to the right edge and both factors change
                // sign.
                if (reversed)
                {
                    startCoord = xmhzi.rdxkc - xmhzi.rdxrk;
                    xFactor = -xFactor;
                    widthFactor = -widthFactor;
                }
                xOffset = rcgxy(xmhzi.rdxkc, widthFactor, startCoord, startValue, xMin, xMax - xMin, xFactor);
                return;
            }

            // In the binned branch the scale comes from the full view width, and the offset is
            // anchored at the X of the oldest bin, m_aBins[m_iBinStart, 0].
            m_bBinned = true;
            xFactor = CalculateBinScaleFactor(xmhzi.rdxkc);
            // FillRenderData clears m_bBinCountValid first, so the count is refreshed here unless
            // UpdateBins already refreshed it during this render.
            if (!m_bBinCountValid)
                UpdateBinCount(xMin);
            // With no bins, xOffset stays 0 and xFactor stays the bin scale.
            if (m_iBinCount <= 0)
                return;

            double firstBinX = m_aBins[m_iBinStart, 0];
            m_iBinStartIndex = 0;
            m_iRenderCount = m_iBinCount;
            double range = xMax - xMin;
            float binStartCoord = xmhzi.rdxri;
            if (reversed)
            {
                binStartCoord = xmhzi.rdxkc - xmhzi.rdxrk;
                xFactor = -xFactor;
                widthFactor = -widthFactor;
            }
            xOffset = CalculateBinOffset(xmhzi.rdxkc, widthFactor, binStartCoord, firstBinX, xMin, range);
        }

        public virtual bool GetXMinMax(out double xMin, out double xMax)
        {
            xMin = 0;
            xMax = 0;
            return false;
        }

        /// <summary>
        /// Solves the Y value at a given X value.
        /// </summary>
        /// <param name="x">x value in data coordinates.</param>
        public virtual LineSeriesValueSolveResult SolveYValueAtXValue(double x)
        {
            // The base has no samples to solve against and reports NoPointsFound.
            return new LineSeriesValueSolveResult() { SolveStatus = LineSeriesSolveStatus.NoPointsFound };
        }
        #endregion members

        /// <summary>
        /// Writes one bin into the ring: its source range into m_aBinRanges and its two extreme
        /// points into m_aBins, ordered by X unless keepOrder is set. binIndex advances by
        /// reference and wraps to 0 past lastBinIndex. After a wrap, m_iBinStart follows the slot
        /// after the write position as the oldest bin. Example: with lastBinIndex 9 and binIndex 9,
        /// binIndex becomes 0, the wrap flag is set and m_iBinStart becomes 1.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        internal void StoreBin(ref int binIndex, double rangeStart, double rangeEnd, int lastBinIndex, double dXMin, double dYMin, double dXMax, double dYMax, bool keepOrder = false)
        {
            m_iBinCurrent = binIndex;

            m_aBinRanges[binIndex, 0] = rangeStart;
            m_aBinRanges[binIndex, 1] = rangeEnd;
            // Points with equal X take the else branch, so the max point is stored first.
            if (dXMin < dXMax || keepOrder)
            {
                m_aBins[binIndex, BIN_X0] = dXMin;
                m_aBins[binIndex, BIN_Y0] = dYMin;
                m_aBins[binIndex, BIN_X1] = dXMax;
                m_aBins[binIndex, BIN_Y1] = dYMax;
            }
            else
            {
                m_aBins[binIndex, BIN_X0] = dXMax;
                m_aBins[binIndex, BIN_Y0] = dYMax;
                m_aBins[binIndex, BIN_X1] = dXMin;
                m_aBins[binIndex, BIN_Y1] = dYMin;
            }
            if (lastBinIndex < ++binIndex)
            {
                binIndex = 0;
                m_bBinsWrapped = true;
            }
            if (m_bBinsWrapped)
            {
                m_iBinStart = binIndex + 1;
                if (lastBinIndex < m_iBinStart)
                    m_iBinStart = 0;
            }
        }

        #region Private functions
        /// <summary>
        /// The base records only the end block; the X range arguments are there for derived series.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        internal virtual void UpdateNewDataEnd(double xMin, double xMax, int newDataEnd)
        {
            m_iNewDataEndBlock = newDataEnd;
        }

        /// <summary>
        /// Sets up the unbinned path. It clears m_bBinned, sets the X scale and finds which blocks
        /// are new since the last upload. The new data ends one block before m_iBlockWriteIndex,
        /// wrapping to the last slot when that index is 0. Example: pixelWidth 800 over an X range
        /// of 400 gives m_dXFactor 2.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        internal virtual void PrepareUnbinned(double xMin, double xMax, float pixelWidth)
        {
            m_bBinned = false;
            m_dXFactor = pixelWidth / (xMax - xMin);
            m_iNewDataEndBlock = m_iBlockWriteIndex - 1;
            if (m_iNewDataEndBlock < 0)
            {
                m_iNewDataEndBlock = m_iBlockCapacity - 1;
            }
            // A start equal to the capacity has run off the ring; it wraps to 0 and forces a full
            // refresh.
            if (m_iNewDataStartBlock == m_iBlockCapacity)
            {
                m_iNewDataStartBlock = 0;
                m_bDataChanged = true;
            }
            // With no new blocks and no change, m_dLastXMin and m_dLastXMax are left as they were.
            if (m_iNewDataStartBlock == m_iBlockWriteIndex && !m_bDataChanged)
            {
                return;
            }
            // After any change, the upload starts again from the oldest block.
            if (m_bDataChanged)
            {
                m_iNewDataStartBlock = m_iFirstBlockIndex;
            }
            m_dLastXMin = xMin;
            m_dLastXMax = xMax;
        }

        /// <summary>
        /// Builds or extends min/max bins. It only refreshes the count and returns when pixel
        /// width, axis range and bins are unchanged, or on render pass 2 in update mode 0 when xMax
        /// is below the X axis scroll position. Otherwise it decides whether to restart from xMin
        /// or resume after m_iLastBinnedIndex. It then hands the sample loop to rcgyb and saves the
        /// partial bin state (extremes, their indexes, samples left) for the next call.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        internal virtual void UpdateBins(bool renderFlag, double xMin, double xMax, float pixelWidth, int updateMode, int renderPass, int seriesIndex)
        {
            if (!m_bBinned)
            {
                m_bBinned = true;
                m_iLastBinnedIndex = -1;
            }
            if (m_aBins == null)
            {
                m_iBinCounter = 0;
                m_iLastBinnedIndex = -1;
            }
            if (!m_bForceRebin && pixelWidth == m_fLastPixelWidth && m_aBins != null && m_dBinAxisMin == xMin && m_dBinAxisMax == xMax && 0 <= m_iLastBinnedIndex)
            {
                UpdateBinCount(xMin);
                return;
            }
            if (renderPass == 2 && updateMode == 0 && xMax < xmiaq.m_dScrollPos && pixelWidth == m_fLastPixelWidth && m_aBins != null && 0 <= m_iLastBinnedIndex)
            {
                UpdateBinCount(xMin);
                return;
            }
            // Capacity depends on pixelWidth. Growing the arrays sets m_iLastBinnedIndex to -1,
            // which triggers a restart below when updateMode is 0.
            EnsureBinCapacity(pixelWidth);
            int sampleIndex = m_iLastBinnedIndex;
            // Sentinel extremes of each sign; they are overwritten once a sample value is read.
            double binMin = 3.4028234663852886E+38;
            double binMax = -3.4028234663852886E+38;
            bool rebin = false;
            int blockIndex, blockOffset;
            // With earlier bins, a rebin is needed when the sample at xMin lies before the oldest
            // bin's range. Unless xmiaq.xmjon, a forced rebin or sweeping scroll mode applies, it
            // is also needed when the sample at xMax lies past the current bin's range.
            if (0 < m_iLastBinnedIndex)
            {
                int index = rcgye(xMin, out blockIndex, out blockOffset);
                if (rcgyi(index) < m_aBinRanges[m_iBinStart, 0])
                {
                    rebin = true;
                }
                else if (!xmiaq.xmjon && !m_bForceRebin && xmiaq.m_enumScrollMode != XAxisScrollMode.Sweeping)
                {
                    index = rcgye(xMax, out blockIndex, out blockOffset);
                    if (m_aBinRanges[m_iBinCurrent, 1] < rcgyi(index))
                    {
                        rebin = true;
                    }
                }
            }
            // A change of visible X span larger than the span divided by 1e8 counts as a new
            // range; for a span of 1000 that tolerance is 0.00001. Such a change, a flipped axis
            // direction, or xMin moving left in update mode 0 discards the binning progress.
            double rangeDifference = Math.Abs(m_dBinAxisMax - m_dBinAxisMin - (xMax - xMin));
            if (rebin || (xMax - xMin) / 100000000.0 < rangeDifference || m_bLastReversed != xmiaq.m_bReversed || (xMin < m_dLastXMin && updateMode == 0))
            {
                m_iLastBinnedIndex = -1;
            }
            bool restarted = false;
            // A restart empties the ring. It records the pixel width, scroll mode, direction and
            // axis range that later calls compare against. The sample at xMin seeds both bin
            // extremes and a full samples-left count.
            if (rebin || (updateMode == 0 && (m_iLastBinnedIndex < 0 || pixelWidth != m_fLastPixelWidth || xmiaq.m_enumScrollMode != m_eLastScrollMode)))
            {
                restarted = true;
                m_fLastPixelWidth = pixelWidth;
                m_eLastScrollMode = xmiaq.m_enumScrollMode;
                m_bLastReversed = xmiaq.m_bReversed;
                m_dBinAxisMin = xMin;
                m_dBinAxisMax = xMax;
                m_iBinCounter = 0;
                m_iBinStart = 0;
                m_iBinCurrent = m_iBinStart;
                m_bBinsWrapped = false;
                m_iBinCount = 0;
                m_bDataChanged = true;
                int blockSampleIndex;
                sampleIndex = rcgye(xMin, out m_iBinBlockIndex, out blockSampleIndex);
                m_iLastBinnedIndex = -1;
                m_iBinMinIndex = m_iBinMaxIndex = sampleIndex;
                m_dBinMin = m_dBinMax = xMin;
                m_iBinBlockOffset = m_aBlockStartIndices[m_iBinBlockIndex];
                TryGetSampleValue(sampleIndex, ref m_iBinBlockIndex, ref m_iBinBlockOffset, out binMin);
                binMax = binMin;
                m_iBinSamplesLeft = m_iSamplesPerPixel;
                m_dBinLastValue = double.NaN;
            }

            bool reversed = xmiaq.m_bReversed;
            // The scale uses the axis range stored at the last restart, not the current xMin and
            // xMax.
            m_dXFactor = pixelWidth / (m_dBinAxisMax - m_dBinAxisMin);
            // Bins start at the left margin, or one pixel inside the right margin when the axis is
            // reversed.
            m_fBinStartCoord = xmhzi.m_viewXY.m_iMarginLeft;
            if (reversed)
            {
                m_fBinStartCoord = xmhzi.rdxkc - xmhzi.m_viewXY.m_iMarginRight - 1;
            }
            rcgyi(sampleIndex);
            int minIndex = sampleIndex;
            int maxIndex = sampleIndex;

            int lastBin = m_aBins.GetLength(0) - 1;
            int binIndex = m_iBinCurrent;
            // When resuming, there are three cases. If every point is already binned, only the
            // count is refreshed. If the last bin is full, the next slot is opened, wrapping to 0,
            // and seeded from the next sample. Otherwise the stored partial min and max carry on.
            if (1 <= m_iLastBinnedIndex)
            {
                if (m_iLastBinnedIndex == m_iPointCount)
                {
                    UpdateBinCount(xMin);
                    return;
                }
                if (m_iBinSamplesLeft == 0)
                {
                    binIndex++;
                    if (binIndex == lastBin + 1)
                    {
                        binIndex = 0;
                        m_bBinsWrapped = true;
                    }
                    m_iBinCurrent = binIndex;
                    m_iBinSamplesLeft = m_iSamplesPerPixel;
                    minIndex = maxIndex = sampleIndex;
                    m_iBinMinIndex = m_iBinMaxIndex = sampleIndex;
                    if (TryGetSampleValue(sampleIndex, ref m_iBinBlockIndex, ref m_iBinBlockOffset, out binMin))
                    {
                        binMax = binMin;
                        m_dBinMax = binMin;
                        m_dBinMin = binMin;
                    }
                    else
                    {
                        // If the seed sample cannot be read, the partial extremes are set to
                        // opposite limits so any later sample replaces them, and the update stops.
                        m_dBinMin = double.MaxValue;
                        m_dBinMax = double.MinValue;
                        return;
                    }
                }
                else
                {
                    binMin = m_dBinMin;
                    binMax = m_dBinMax;
                    maxIndex = m_iBinMaxIndex;
                    minIndex = m_iBinMinIndex;
                }
            }
            double minValue = binMin;
            double maxValue = binMax;
            if (restarted)
            {
                m_iBinMinIndex = m_iBinMaxIndex = sampleIndex;
                m_dBinMin = minValue;
                m_dBinMax = maxValue;
            }
            int prevBinIndex = binIndex;
            int startSampleIndex = sampleIndex;
            bool lastSampleReached = false;
            // rcgyb runs the sample loop up to xMax and updates the bin cursor, extremes and their
            // indexes by reference. A false result abandons the update without saving state.
            if (!rcgyb(xMax, ref sampleIndex, ref binIndex, ref lastSampleReached, startSampleIndex, lastBin, ref maxValue, ref minValue, ref minIndex, ref maxIndex))
            {
                return;
            }
            m_iBinMinIndex = minIndex;
            m_iBinMaxIndex = maxIndex;
            m_dBinMin = minValue;
            m_dBinMax = maxValue;
            m_dLastXMin = xMin;
            m_dLastXMax = xMax;
            // If the loop reached the end, the next call resumes from sampleIndex; otherwise from
            // one sample earlier. The bin block cursor steps back one block when that index falls
            // before the block start, but not past m_iFirstBlockIndex.
            if (lastSampleReached)
            {
                m_iLastBinnedIndex = sampleIndex;
            }
            else
            {
                m_iLastBinnedIndex = sampleIndex - 1;
                if (m_iLastBinnedIndex < m_iBinBlockOffset)
                {
                    if (m_iBinBlockIndex != m_iFirstBlockIndex)
                    {
                        m_iBinBlockIndex--;
                    }
                    m_iBinBlockOffset = m_aBlockStartIndices[m_iBinBlockIndex];
                }
            }
            // The count is recomputed only when at least one new bin was started in this call.
            if (binIndex != prevBinIndex)
            {
                UpdateBinCount(xMin);
            }
            // A completed pass clears the forced rebin.
            m_bForceRebin = false;
        }

        /// <summary>
        /// Reallocates the bin arrays when more bins are needed.
        /// </summary>
        /// <param name="MinMaxBinCount"></param>
        internal void EnsureBinCapacity(float MinMaxBinCount)
        {
            // Three bin slots are reserved per pixel, rounded down to an even count by masking the
            // low bit: 801 px gives 2403, then 2402. The arrays only grow, and old bins keep their
            // slots. The wrap flag and m_iLastBinnedIndex are reset, so the next pass treats the
            // ring as unwrapped.
            int bufMaxLimit = (int)(MinMaxBinCount * 3) & -2;
            if (m_aBins == null)
            {
                m_aBins = new double[bufMaxLimit, 4];

                m_aBinRanges = new double[bufMaxLimit, 2];
                m_iLastBinnedIndex = -1;
            }
            else if (m_aBins.GetLength(0) < bufMaxLimit)
            {
                // Copy the old data into the new arrays
                var sourceMin = new double[bufMaxLimit, 4];
                var sourceInd = new double[bufMaxLimit, 2];

                for (int i = 0; i < m_aBins.GetLength(0); i++)
                {
                    // Min point
                    sourceMin[i, 0] = m_aBins[i, 0];
                    sourceMin[i, 1] = m_aBins[i, 1];
                    // Max point
                    sourceMin[i, 2] = m_aBins[i, 2];
                    sourceMin[i, 3] = m_aBins[i, 3];

                    // Index
                    sourceInd[i, 0] = m_aBinRanges[i, 0];
                    sourceInd[i, 1] = m_aBinRanges[i, 1];
                }

                m_aBins = sourceMin;
                m_aBinRanges = sourceInd;

                m_bBinsWrapped = false;
                m_iLastBinnedIndex = -1;
            }

            // Cached last slot, which UpdateBinCount uses when stepping back from slot 0.
            m_iBinLastIndex = m_aBins.GetLength(0) - 1;
        }

        /// <summary>
        /// Skips the work when there are no blocks, or when the X range, pixel width, data and
        /// forced-rebin flag are all unchanged. Under the xmiyp lock it refreshes the X units per
        /// pixel and the X and Y scale factors. It then calls PrepareUnbinned when
        /// m_iSamplesPerPixel is at most m_iBinningThreshold, and UpdateBins otherwise. Example: an
        /// X range of 10000 over 1000 px gives 10, which is binned with threshold 3.
        /// </summary>
        internal virtual void UpdateRenderData(int seriesIndex, bool renderFlag, float pixelWidth, double xMin, double xMax, int updateMode, int renderPass)
		{
			if (!m_bForceRebin && xMin == m_dLastXMin && xMax == m_dLastXMax && !m_bDataChanged && pixelWidth == m_fLastPixelWidth ||
				m_iBlockCount < 1)
				return;

			lock (xmiyp)
			{
				// A reentrant call during Reset or another update throws; the message includes the
				// caller recorded by SetUpdateInProgress.
				if (m_bUpdateInProgress)
					throw new Exception(ryehn.relyo(61619) + m_strUpdateCaller);

				UpdateSamplesPerPixel(xMin, xMax, pixelWidth);

                m_dXFactor = pixelWidth / (xMax - xMin);
                float yAxisTopRD, yAxisHeightRD;
                xmiar.GetGraphSegmentTopAndHeight(out yAxisTopRD, out yAxisHeightRD);
                // The Y scale is segment pixels per Y data unit.
                m_dYFactor = yAxisHeightRD / (xmiar.m_dMaximum - xmiar.m_dMinimum);
				if (m_iSamplesPerPixel <= m_iBinningThreshold)
					PrepareUnbinned(xMin, xMax, pixelWidth);
				else
					UpdateBins(renderFlag, xMin, xMax, pixelWidth, updateMode, renderPass, seriesIndex);

				// Saved after either path so the next call can compare against it.
				m_fLastPixelWidth = pixelWidth;
			}
        }
        #endregion

        /// <summary>
        /// Fills this series' slot, seriesIndex, in the shared render arrays and the
        /// MultiSeriesCommonProperties record. Render data is rebuilt when something relevant
        /// changed, the update mode is 1, or the visible range ends at or before the oldest bin.
        /// The color follows highlighting. renderParams receives the two outputs of
        /// GetXRangeForRender, then the Y start and the Y factor.
        /// </summary>
        internal virtual void FillRenderData(double xMin, double xMax, int updateMode, int renderPass, ref ColorRD[] colors, ref float[][] renderParams, ref double[][,] binSources, ref float[][][] floatSources, ref float[][][,] floatBinSources, ref double[][][,] doubleSources, int pixelWidth, bool reversed, MultiSeriesCommonProperties multi, bool renderFlag, int seriesIndex)
        {
            // Cleared first, so GetXRangeForRender recounts bins unless UpdateBins or
            // UpdateBinCount sets the flag again in this render.
            m_bBinCountValid = false;

            if (xmhzi == null || xmhzi.m_viewXY == null || xmiaq == null || xmiar == null)
            {
                // Without a view or axes, the slot still gets four zero parameters rather than
                // being left unset.
                renderParams[seriesIndex] = new float[4];
                return;
            }

            if (m_bVisible && 0 < m_iPointCount)
            {
                bool beforeFirstBin = m_aBins != null && xMax <= m_aBins[m_iBinStart, 0];
                if (m_bForceRebin || m_bDataChanged || updateMode == 1 || pixelWidth != m_fLastPixelWidth || xmiaq.m_enumScrollMode != m_eLastScrollMode || beforeFirstBin || xmiaq.m_bReversed != m_bLastReversed)
                {
                    UpdateRenderData(seriesIndex, renderFlag, pixelWidth, xMin, xMax, updateMode, renderPass);
                }

                if (IsHighlighted())
                {
                    if (m_mouseHighlight == Highlight.Blink)
                    {
                        // Blink highlighting advances the counter on xmhzi and takes its current
                        // color.
                        xmhzi.rdxjz++;
                        colors[seriesIndex] = xmhzi.rdxjh;
                    }
                    else
                    {
                        colors[seriesIndex] = ExtensionsClass.jdoza(DefaultColors.srgim);
                    }
                }
                else
                {
                    colors[seriesIndex] = m_colorRD;
                }

                float lineOffsetInPixelsX, lineOffsetInPixelsY;
                GetXRangeForRender(xMin, xMax, reversed, out lineOffsetInPixelsX, out lineOffsetInPixelsY, renderFlag);

                float yCoord1, scaleFactor;
                GetYRangeForRenderRD(out yCoord1, out scaleFactor);

                renderParams[seriesIndex] = new float[] { lineOffsetInPixelsX, lineOffsetInPixelsY, yCoord1, scaleFactor };
            }
            else
            {
                renderParams[seriesIndex] = new float[4];
            }

            // Binned: the renderer reads m_aBins directly, counting two points per bin starting at
            // m_iBinStart, and a refresh is always requested.
            if (m_bBinned)
            {
                binSources[seriesIndex] = m_aBins;
                multi.IsSingleFloat[seriesIndex] = false;
                multi.PointCount[seriesIndex] = m_iBinCount * 2;
                multi.AllStartIndex[seriesIndex] = m_iBinStart;
                multi.NewStartIndex[seriesIndex] = m_iBinStart;
                multi.NewEndIndex[seriesIndex] = m_iBinCurrent;
                multi.AxisMin[seriesIndex, 0] = m_aBins[m_iBinStart, 0];
                multi.RenderIndex[seriesIndex] = 0;
                multi.RenderCount[seriesIndex] = m_iBinCount * 2;
                multi.RequireRefresh = true;
            }
            else
            {
                // Unbinned: the sample blocks are the source, and the new-data block bounds tell
                // the renderer which blocks to upload. Afterwards the new-data start moves to the
                // write position and the change flags are cleared.
                binSources[seriesIndex] = null;
                // Single-float data is flagged only for SampleDataBlockSeries.
                multi.IsSingleFloat[seriesIndex] = this is SampleDataBlockSeries;
                multi.PointCount[seriesIndex] = m_iPointCount;
                multi.AllStartIndex[seriesIndex] = m_iAllStartIndex;
                multi.NewStartIndex[seriesIndex] = m_iNewDataStartBlock;
                multi.NewEndIndex[seriesIndex] = m_iNewDataEndBlock;
                multi.AxisMin[seriesIndex, 0] = xMin;
                multi.RenderIndex[seriesIndex] = m_iRenderIndex;
                multi.RenderCount[seriesIndex] = m_iRenderCount;
                multi.RequireRefresh = m_bDataChanged;
                m_iNewDataStartBlock = m_iBlockWriteIndex;
                m_bDataChanged = false;
                m_bForceRebin = false;
                m_bBinCountValid = true;
            }
            multi.AxisMin[seriesIndex, 1] = xmiar.m_dMinimum;
            multi.AxisFactor[seriesIndex, 0] = m_dXFactor;
            multi.AxisFactor[seriesIndex, 1] = m_dYFactor;
            // ClampToSegment limits depend on the data type. Single-float data gets the Y axis
            // range in data units. Other data gets scaled units, from the negated offset to the
            // axis span, both times m_dYFactor.
            if (m_eLimitYToSegment == LimitYToSegment.ClampToSegment)
            {
                if (multi.IsSingleFloat[seriesIndex])
                {
                    multi.YAxisMinMax[seriesIndex, 0] = xmiar.m_dMinimum;
                    multi.YAxisMinMax[seriesIndex, 1] = xmiar.m_dMaximum;
                }
                else
                {
                    multi.YAxisMinMax[seriesIndex, 0] = -m_dOffset * m_dYFactor;
                    multi.YAxisMinMax[seriesIndex, 1] = (xmiar.m_dMaximum - xmiar.m_dMinimum) * m_dYFactor;
                }
            }
            else
            {
                multi.YAxisMinMax[seriesIndex, 0] = double.MinValue;
                multi.YAxisMinMax[seriesIndex, 1] = double.MaxValue;
            }
        }

        #region Protected virtual methods

        /// <summary>
        /// Resets the capacity to ciSampleBlocksInitCount and replaces the block start index array,
        /// dropping all earlier block positions.
        /// </summary>
        internal virtual void AllocateDataArrays()
        {
            m_iBlockCapacity = ciSampleBlocksInitCount;
            // Allocate array of block start indices
            m_aBlockStartIndices = new int[m_iBlockCapacity];
        }

        #endregion

        #region Private/protected virtual member functions

        /// <summary>
        /// Reads the value of a sample by walking blocks from the given block and offset hint,
        /// wrapping at m_iBlockCapacity, until a block contains the index. On success blockIndex
        /// and blockOffset point at that block, so sequential reads continue from there. Returns
        /// false past m_iPointCount or at a block of length 0. Example: blocks of 100 from offset 0
        /// and index 250 visit offsets 0, 100, 200 and read position 50 of the third block.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        internal virtual bool TryGetSampleValue(int index, ref int blockIndex, ref int blockOffset, out double value)
        {
            value = 0.0;
            if (m_iPointCount <= index)
            {
                return false;
            }
            int block = blockIndex;
            int blockLength = rcgxv(block);
            while (0 < blockLength)
            {
                if (index < blockOffset + blockLength)
                {
                    blockIndex = block;
                    value = rcgxw(block, index - blockOffset);
                    return true;
                }
                blockOffset += blockLength;
                ++block;
                if (m_iBlockCapacity <= block)
                {
                    block = 0;
                }
                blockLength = rcgxv(block);
            }
            return false;
        }

        /// <summary>
        /// Twice widthFactor divided by the X data range, giving the scale into the -1..1 range.
        /// </summary>
        internal virtual float CalculateScaleFactor(float widthFactor, double range, float viewWidth)
        {
            return 2 * (float)(widthFactor / range);
        }

        /// <summary>
        /// Bin scale is 2 over the view width, so one pixel spans 2/viewWidth of the -1..1 range.
        /// </summary>
        internal virtual float CalculateBinScaleFactor(float viewWidth)
        {
            return 2f / viewWidth;
        }

        /// <summary>
        /// Maps the first bin's X into the -1..1 range from the start-coordinate fraction plus the
        /// scaled data offset. Example: startCoord 50, viewWidth 1000 and firstValue equal to
        /// axisMin give -1 + 2*0.05 = -0.9.
        /// </summary>
        internal virtual float CalculateBinOffset(float viewWidth, float widthFactor, float startCoord, double firstValue, double axisMin, double range)
        {
            return (float)(-1.0 + 2.0 * (startCoord / viewWidth + widthFactor * (firstValue - axisMin) / range));
        }
        #endregion

        /// <summary>
        /// Column indexes in m_aBins: X and Y of the first stored point, then X and Y of the
        /// second.
        /// </summary>
        internal const int BIN_X0 = 0;
        internal const int BIN_Y0 = 1;
        internal const int BIN_X1 = 2;
        internal const int BIN_Y1 = 3;

        #region Private internal objects
        /// <summary>
        /// Render color derived from m_colorRef; it is not serialized.
        /// </summary>
        [NonSerialized] internal ColorRD m_colorRD;

        /// <summary>
        /// First block not yet handed to the renderer; FillRenderData moves it to
        /// m_iBlockWriteIndex after each unbinned pass.
        /// </summary>
        [NonSerialized] internal int m_iNewDataStartBlock;
        /// <summary>
        /// Oldest block in the ring; searches and full refreshes start here.
        /// </summary>
        [NonSerialized] internal int m_iFirstBlockIndex;
        [NonSerialized] internal int m_iNewDataEndBlock;
        [NonSerialized] internal int m_iAllStartIndex;
        [NonSerialized] internal int m_iRenderIndex;
        [NonSerialized] internal int m_iBinStartIndex;
        [NonSerialized] internal int m_iRenderCount;
        /// <summary>
        /// Current ring size; block indices wrap to 0 at this value.
        /// </summary>
        [NonSerialized] internal int m_iBlockCapacity;
        [NonSerialized] internal int m_iBlockWriteIndex;
        [NonSerialized] internal int m_iBlockCount;
        [NonSerialized] internal int m_iBinBlockIndex;
        [NonSerialized] internal int m_iBinBlockOffset;
        [NonSerialized] internal bool m_bBinCountValid;
        /// <summary>
        /// Partial bin state saved between UpdateBins calls, so a bin can be continued on the next
        /// render.
        /// </summary>
        [NonSerialized] internal int m_iBinMinIndex;
        [NonSerialized] internal int m_iBinMaxIndex;
        [NonSerialized] internal int m_iBinSamplesLeft;
        [NonSerialized] internal double m_dBinMin;
        [NonSerialized] internal double m_dBinMax;
        [NonSerialized] internal int m_iBinStart;
        /// <summary>
        /// Bin ring with two points per row (BIN_X0..BIN_Y1); m_aBinRanges holds the start and end
        /// of each bin's source range.
        /// </summary>
        [NonSerialized] internal double[,] m_aBins;
        [NonSerialized] internal double[,] m_aBinRanges;
        /// <summary>
        /// Set once writing has passed the last slot; from then on every slot holds a bin and
        /// m_iBinStart marks the oldest.
        /// </summary>
        [NonSerialized] internal bool m_bBinsWrapped;
        [NonSerialized] internal int m_iBinCurrent;
        [NonSerialized] internal int m_iBinCount;
        [NonSerialized] internal int m_iBinCounter;
        [NonSerialized] internal int m_iBinLastIndex;

        [NonSerialized] internal double m_dBinLastValue = double.NaN;

        [NonSerialized] internal XAxisScrollMode m_eLastScrollMode;
        [NonSerialized] internal bool m_bLastReversed;
        [NonSerialized] internal float m_fBinStartCoord;
        [NonSerialized] internal float m_fBinOffset;
        [NonSerialized] internal int m_iSamplesPerPixel;
        [NonSerialized] internal bool m_bUpdateInProgress;
        [NonSerialized] internal double m_dBinAxisMin;
        [NonSerialized] internal double m_dBinAxisMax;

        [NonSerialized] internal int m_iPointCount;

        /// <summary>
        /// Starts at float.MinValue so the first pixel width never matches.
        /// </summary>
        [NonSerialized]
        internal float m_fLastPixelWidth = float.MinValue;

        /// <summary>
        /// Largest X units per pixel that are still rendered unbinned.
        /// </summary>
        [NonSerialized]
        internal int m_iBinningThreshold = 3;

        [NonSerialized] internal double m_dPrevXValue = double.MinValue;
        /// <summary>
        /// Start at double.MaxValue so the first UpdateRenderData comparison does not match.
        /// </summary>
        [NonSerialized] internal double m_dLastXMin = double.MaxValue;
        [NonSerialized] internal double m_dLastXMax = double.MaxValue;
        [NonSerialized] internal double m_dXFactor;

        [NonSerialized] internal double m_dYFactor;
        /// <summary>
        /// True from construction, so the first render uploads all data.
        /// </summary>
        [NonSerialized] internal bool m_bDataChanged = true;
        [NonSerialized] internal bool m_bBinned;

        [NonSerialized] internal int[] m_aBlockStartIndices;

        [NonSerialized] internal LineSeriesStat m_stat;
        [NonSerialized] internal DrawData m_drawDataMain;
        [NonSerialized] internal DrawData m_drawDataAux;
        /// <summary>
        /// Last sample index included in bins; -1 means binning must restart.
        /// </summary>
        [NonSerialized] internal int m_iLastBinnedIndex = -1;
        [NonSerialized] internal bool[] m_aStatsInvalid = new bool[] { true, true };
        /// <summary>
        /// True at first, so the first binned update rebuilds completely.
        /// </summary>
        [NonSerialized] internal bool m_bForceRebin = true;
        [NonSerialized] internal bool m_bStateFlag;
        [NonSerialized] internal string m_strUpdateCaller;
        
        [NonSerialized] internal float m_fPrevCoord = float.MinValue;
        [NonSerialized] internal int m_iCachedIndex = -1;

        #endregion

        #region Virtual implementations
        /// <summary>
        /// Legend text and visibility: false with empty text when there is no title; otherwise the
        /// title text and m_bShowInLegendBox.
        /// </summary>
        internal override bool wwiko(out string title)
        {
            if (m_title == null)
            {
                title = "";
                return false;
            }
            title = m_title.m_strTitleText;
            return m_bShowInLegendBox;
        }
        internal override SeriesTitle wwikq()
        {
            return m_title;
        }
        internal override int tsvjt()
        {
            return m_iPointCount;
        }
        internal override string tyqkf()
        {
            if (m_title == null)
                return "";
            return m_title.m_strTitleText;
        }
        internal override ColorRD veldv()
        {
            return m_colorRD;
        }
        /// <summary>
        /// Ring arithmetic: first 4998, count 5 and capacity 5000 give 5002, which wraps to 2.
        /// </summary>
        internal int GetLastBlockIndex()
        {
            int num = m_iFirstBlockIndex + m_iBlockCount - 1;
            if (m_iBlockCapacity <= num)
            {
                num -= m_iBlockCapacity;
            }
            return num;
        }
        internal override PointDouble2D pplwj(int index)
        {
            PointDouble2D result;
            // Returns the stored point when index is within the point count and readable;
            // otherwise falls back to the base implementation.
            if (0 <= index && index < tsvjt() && TryGetDataPoint(index, out result))
            {
                return result;
            }
            return base.pplwj(index);
        }
        #endregion
        /// <summary>
        /// The value starts as NaN. Any index below m_iPointCount, including a negative one, is
        /// read through pplwj, which sends out-of-range indexes to the base.
        /// </summary>
        internal bool TryGetYValue(int index, out double value)
        {
            value = double.NaN;
            if (index < m_iPointCount)
            {
                value = pplwj(index).Y;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Maps a sample index to the ring block that holds it and the position inside that block.
        /// Start indices rise along the ring from m_iFirstBlockIndex. When the ring wraps (last
        /// block before first), the search narrows to whichever part, 0..last or first..capacity-1,
        /// covers the index. A binary search then finds the block.
        /// </summary>
        internal bool FindBlock(int index, out int blockIndex, out int sampleIndex)
        {
            blockIndex = -1;
            sampleIndex = -1;
            int i = m_iFirstBlockIndex;
            // Last used block. With first 0 and no blocks this is -1, and the method returns
            // false.
            int num = (i + m_iBlockCount - 1) % m_iBlockCapacity;
            if (num < 0)
            {
                return false;
            }
            if (num < i)
            {
                if (m_aBlockStartIndices[0] <= index && index < m_aBlockStartIndices[num] + rcgxv(num))
                {
                    i = 0;
                }
                else if (m_aBlockStartIndices[i] <= index && index < m_aBlockStartIndices[m_iBlockCapacity - 1] + rcgxv(m_iBlockCapacity - 1))
                {
                    num = m_iBlockCapacity - 1;
                }
            }
            // An exact hit means the index starts that block. Otherwise the complement is the
            // insertion point, and one less is the last block starting before the index.
            int num2 = Array.BinarySearch<int>(m_aBlockStartIndices, i, num - i + 1, index);
            if (num2 < 0)
            {
                num2 = ~num2;
                num2--;
                if (num2 < 0)
                {
                    i = 0;
                }
                else
                {
                    if (num + 1 != num2)
                    {
                        blockIndex = num2;
                        sampleIndex = index - m_aBlockStartIndices[blockIndex];
                        return true;
                    }
                    if (index < m_aBlockStartIndices[num] + rcgxv(num))
                    {
                        blockIndex = num;
                        sampleIndex = index - m_aBlockStartIndices[blockIndex];
                        return true;
                    }
                    return false;
                }
            }
            else
            {
                blockIndex = num2;
                sampleIndex = index - m_aBlockStartIndices[blockIndex];
                return true;
            }
            // Linear fallback when the index lies before every searched start: it scans blocks
            // from i through num for the first whose end passes the index.
            for (int j = i; j <= num; j++)
            {
                if (0 <= index && index < m_aBlockStartIndices[j] + rcgxv(j))
                {
                    blockIndex = j;
                    sampleIndex = index - m_aBlockStartIndices[blockIndex];
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Reads one point under the xmiyp lock, throwing if an update is in progress. It returns
        /// false past the point count or when FindBlock fails, leaving point at its default.
        /// </summary>
        internal virtual bool TryGetDataPoint(int index, out PointDouble2D point)
        {
            point = default(PointDouble2D);
            lock (xmiyp)
            {
                if (m_bUpdateInProgress)
                {
                    throw new Exception(ryehn.relyo(61520) + m_strUpdateCaller);
                }
                if (m_iPointCount <= index)
                {
                    return false;
                }

                int blockIndex, sampleIndex;
                if (FindBlock(index, out blockIndex, out sampleIndex))
                {
                    point = rcgxz(blockIndex, sampleIndex);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Before wrapping, only slots from m_iBinStart to m_iBinCurrent hold bins; after wrapping,
        /// any in-range slot does.
        /// </summary>
        internal bool IsBinIndexValid(int binIndex)
        {
            if (binIndex < 0 || m_aBins == null || m_aBins.GetLength(0) <= binIndex)
                return false;
            return m_bBinsWrapped || m_iBinStart <= binIndex && binIndex <= m_iBinCurrent;
        }

        /// <summary>
        /// Rebuilds the non-serialized render color from the serialized WPF color and clears the
        /// cached index.
        /// </summary>
        [OnDeserialized]
        private void OnDeserialized(StreamingContext context)
        {
            m_colorRD = ExtensionsClass.jdoza(m_colorRef);
            m_iCachedIndex = -1;
        }

        /// <summary>
        /// xColumn is BIN_X0 or BIN_X1 and the Y column follows it; OffsetY is added before
        /// converting to screen coordinates.
        /// </summary>
        private PointFloat GetBinCoord(int binIndex, int xColumn, bool useDIP)
        {
            return new PointFloat(xmiaq.ValueToCoord(m_aBins[binIndex, xColumn], useDIP), xmiar.ValueToCoord(m_aBins[binIndex, xColumn + 1] + m_dOffset, useDIP));
        }

        /// <summary>
        /// Hit test over the bin polyline. It checks the segment inside the starting bin first. It
        /// then walks left, testing the joining segment between neighbouring bins and the segment
        /// inside each bin, and then walks right the same way. Each walk stops on a hit, on leaving
        /// the valid bins, or when the distance grows. The hit radius is half the line width plus
        /// 1.
        /// </summary>
        private bool IsPositionOverBins(int binIndex, PointFloat position, bool useDIP)
        {
            if (binIndex < 0)
                return false;

            PointFloat binStart = default(PointFloat);
            PointFloat binEnd = default(PointFloat);
            bool hasBin = false;
            double hitDistance = m_dLineWidth / 2.0 + 1.0;
            double distance = double.MaxValue;
            if (IsBinIndexValid(binIndex))
            {
                hasBin = true;
                binStart = GetBinCoord(binIndex, BIN_X0, useDIP);
                binEnd = GetBinCoord(binIndex, BIN_X1, useDIP);
                distance = MathRoutines.PointDistanceFromLineSegment(binStart, binEnd, position);
                if (distance <= hitDistance)
                    return true;
            }

            int startBinIndex = binIndex;
            binIndex--;
            // limit is the starting bin's own distance, or double.MaxValue when that bin is not
            // valid.
            double limit = distance;
            double prevDistance = limit;
            bool hadBin = hasBin;
            while (IsBinIndexValid(binIndex) && distance <= limit)
            {
                PointFloat end = GetBinCoord(binIndex, BIN_X1, useDIP);
                if (hasBin)
                {
                    distance = MathRoutines.PointDistanceFromLineSegment(binStart, end, position);
                    if (distance <= hitDistance)
                        return true;
                    if (prevDistance < distance)
                        break;
                    prevDistance = distance;
                }
                PointFloat start = GetBinCoord(binIndex, BIN_X0, useDIP);
                distance = MathRoutines.PointDistanceFromLineSegment(end, start, position);
                if (distance <= hitDistance)
                    return true;
                if (prevDistance < distance)
                    break;
                prevDistance = distance;
                binIndex--;
                if (!IsBinIndexValid(binIndex))
                    break;
                hasBin = true;
                binStart = start;
            }

            // The right walk starts next to the starting bin and takes its limit from the last
            // distance of the left walk.
            hasBin = hadBin;
            binIndex = startBinIndex + 1;
            distance = limit = prevDistance;
            while (IsBinIndexValid(binIndex) && distance <= limit)
            {
                PointFloat start = GetBinCoord(binIndex, BIN_X0, useDIP);
                if (hasBin)
                {
                    distance = MathRoutines.PointDistanceFromLineSegment(binEnd, start, position);
                    if (distance <= hitDistance)
                        return true;
                    if (prevDistance < distance)
                        break;
                    prevDistance = distance;
                }
                PointFloat end = GetBinCoord(binIndex, BIN_X1, useDIP);
                distance = MathRoutines.PointDistanceFromLineSegment(start, end, position);
                if (distance <= hitDistance)
                    return true;
                if (prevDistance < distance)
                    break;
                prevDistance = distance;
                binIndex++;
                if (!IsBinIndexValid(binIndex))
                    break;
                hasBin = true;
                binEnd = end;
            }
            return false;
        }

        #region Property callbacks

        /// <summary>
        /// Copies the coerced width to m_dLineWidth and requests a body-style and data update
        /// through ckvgs; an equal value does nothing.
        /// </summary>
        internal static void OnWidthChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            BlockSeriesBase series = (BlockSeriesBase)dependencyObject;
            double newValue = (double)e.NewValue;
            if (series.m_dLineWidth == newValue)
                return;

            series.m_dLineWidth = newValue;
            series.ckvgs(SeriesRenderOptions.BodyStyle | SeriesRenderOptions.Data, null);
        }

        /// <summary>
        /// Widths below 1 become 1; for example, 0.5 is stored as 1.
        /// </summary>
        internal static object CoerceWidth(DependencyObject dependencyObject, object value)
        {
            BlockSeriesBase series = (BlockSeriesBase)dependencyObject;
            double d = (double)value;
            if (d < 1)
                d = 1;

            return d;
        }

        /// <summary>
        /// Updates both color fields and requests a body-style update; m_colorRD is the value
        /// FillRenderData hands to the renderer.
        /// </summary>
        internal static void OnColorChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            BlockSeriesBase series = (BlockSeriesBase)dependencyObject;
            System.Windows.Media.Color newValue = (System.Windows.Media.Color)e.NewValue;
            if (series.m_colorRef == newValue)
                return;

            series.m_colorRef = newValue;
            series.m_colorRD = ExtensionsClass.jdoza(series.m_colorRef);
            series.ckvgs(SeriesRenderOptions.BodyStyle, null);
        }

        /// <summary>
        /// Returns early when the new title is already m_title, which stops the loop with
        /// CreateTitle; otherwise SetTitle adopts it.
        /// </summary>
        internal static void OnTitleChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            BlockSeriesBase series = (BlockSeriesBase)dependencyObject;
            SeriesTitle newValue = (SeriesTitle)e.NewValue;
            if (newValue == series.m_title)
                return;

            series.SetTitle(newValue);
            series.ckvgs(SeriesRenderOptions.None, null);
        }
        /// <summary>
        /// Stores the new offset and calls ckvgs with no render options.
        /// </summary>
        internal static void OnOffsetYChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            BlockSeriesBase series = dependencyObject as BlockSeriesBase;
            double newValue = (double)e.NewValue;
            if (newValue == series.m_dOffset)
                return;

            series.m_dOffset = newValue;
            series.ckvgs(SeriesRenderOptions.None, null);
        }

        /// <summary>
        /// Moves the markers over. The current list goes through jdpbe. The old collection has its
        /// rqbmu target cleared and ufogd called. The new one has its target set to this series and
        /// ufogc called, and each marker is linked with yspxo.
        /// </summary>
        internal static void OnSeriesEventMarkersChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            BlockSeriesBase series = dependencyObject as BlockSeriesBase;

            SeriesEventMarkerCollection newVal = e.NewValue as SeriesEventMarkerCollection;
            SeriesEventMarkerCollection oldVal = e.OldValue as SeriesEventMarkerCollection;
            if (oldVal != newVal)
            {
                if (series.m_listSeriesEventMarkers != null)
                    ExtensionsClass.jdpbe<SeriesEventMarker>(series.m_listSeriesEventMarkers);

                series.m_listSeriesEventMarkers = newVal;
                if (oldVal != null)
                {
                    oldVal.rqbmu.Target = null;
                    oldVal.ufogd();
                }
                if (newVal != null)
                {
                    newVal.rqbmu.Target = series;
                    newVal.ufogc();
                    foreach (SeriesEventMarker item in newVal)
                        item.yspxo(series);
                }

                series.ckvgs(SeriesRenderOptions.None, null);
            }
        }

        /// <summary>
        /// Passes bounds 1 and 100 to ChartTools.xjaso along with the value before it is stored.
        /// </summary>
        internal static object CoerceScrollModePointsKeepLevel(DependencyObject dependencyObject, object value)
        {
            BlockSeriesBase series = (BlockSeriesBase)dependencyObject;
            int newValue = (int)value;
            ChartTools.xjaso<int>(1, 100, ref newValue, ref newValue);
            return newValue;
        }

        /// <summary>
        /// Only the field is updated; no redraw is requested.
        /// </summary>
        internal static void OnScrollModePointsKeepLevelChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            BlockSeriesBase series = (BlockSeriesBase)dependencyObject;

            var newScrollMode = (int)e.NewValue;
            if (series.m_iScrollModePointsKeepLevel == newScrollMode)
                return;

            series.m_iScrollModePointsKeepLevel = newScrollMode;
        }
        #endregion

        #region render data cursor
        /// <summary>
        /// [DataCursor]
        /// </summary>
        PointDouble2D IDataCursor<PointDouble2D>.GetNearestDataPoint(PointFloat cursorPositionsDip, DataCursor.DataCursor cfgDataCursor, out PointFloat outDataPosDip, out float distance)
        {
            // Finds the point the data cursor should show for a position in DIPs. Tracking off, a
            // hidden series, no points or no segment at the position give NaN results. With
            // snapping, it scans samples right then left of the cursor X for the closest one
            // inside the area. Otherwise it walks line segments or bins until one spans the cursor
            // X and returns the point on it.
            distance = float.MaxValue;
            if (!m_bEnableCursorTracking || !m_bVisible || m_iPointCount < 1)
            {
                outDataPosDip = new PointFloat(float.NaN, float.NaN);
                return new PointDouble2D(double.NaN, double.NaN);
            }

            float xDip = cursorPositionsDip.X;
            bool reverseCoord = xmiaq.m_bReversed;
            double cursorPosDataX;
            // On a reversed axis, the X pixel is rounded up by one before being converted to a
            // data value.
            xmiaq.fpfky(reverseCoord ? (int)(xDip + 1.0) : (int)xDip, out cursorPosDataX, false);
            Views.ViewXY.ViewXY viewXy = xmhzh as Views.ViewXY.ViewXY;
            int segmentIndex = xmiaq.fpfkq(xDip);
            if (segmentIndex < 0)
            {
                outDataPosDip = new PointFloat(float.NaN, float.NaN);
                return new PointDouble2D(double.NaN, double.NaN);
            }

            float axisY, axisHeight;
            xmiar.GetGraphSegmentTopAndHeight(out axisY, out axisHeight);
            RectangleRD area = xmiaq.fpfls((int)xDip, (int)cursorPositionsDip.Y, segmentIndex, true).cunxg;
            // Unless the mode is FitToInnerLimits, the search area is limited vertically to the Y
            // axis segment.
            bool limitToSegment = m_eLimitYToSegment != LimitYToSegment.FitToInnerLimits;
            if (limitToSegment)
            {
                area.Y = axisY;
                area.Height = axisHeight;
            }

            float cursorDistToDataPosDip2D = float.MaxValue;
            PointDouble2D outDataPosData = new PointDouble2D(double.NaN, double.NaN);
            PointFloat dataPosDip = new PointFloat(float.NaN, float.NaN);

            // Find nearest data point first
            if (cfgDataCursor.m_bSnapToNearestDataPoint)
            {
                int blockIndex, blockSampleIndex;
                // The right scan starts from the sample at the cursor X and skips points outside
                // the area. A closer point replaces the best. When a point is no closer and its
                // squared X gap reaches the best value from inggy, the scan stops.
                int indexR = rcgye(cursorPosDataX, out blockIndex, out blockSampleIndex);
                int blockOffset = m_aBlockStartIndices[blockIndex];
                int indexL = indexR - 1;
                PointDouble2D compPoint;
                while (rcgxu(indexR, ref blockIndex, ref blockOffset, out compPoint))
                {
                    compPoint.Y += m_dOffset;
                    PointFloat point = viewXy.bkiyp(compPoint.X, compPoint.Y, axisY, axisHeight, xmiaq, xmiar);
                    if (!area.Contains(point))
                    {
                        indexR++;
                    }
                    else
                    {
                        float distDip = MathRoutines.inggy(point, cursorPositionsDip);
                        if (distDip < cursorDistToDataPosDip2D)
                        {
                            cursorDistToDataPosDip2D = distDip;
                            outDataPosData = compPoint;
                            dataPosDip = point;
                        }
                        else
                        {
                            float cursorDistToDataXDip2D = point.X - xDip;
                            if (cursorDistToDataXDip2D * cursorDistToDataXDip2D >= cursorDistToDataPosDip2D)
                                break;
                            indexR++;
                        }
                    }
                }
                // The left scan reads through pplwj from the sample before the start and uses the
                // same stop rule.
                while (0 <= indexL)
                {
                    compPoint = pplwj(indexL);
                    compPoint.Y += m_dOffset;
                    PointFloat point2 = viewXy.bkiyp(compPoint.X, compPoint.Y, axisY, axisHeight, xmiaq, xmiar);
                    if (!area.Contains(point2))
                    {
                        indexL--;
                    }
                    else
                    {
                        float distDip = MathRoutines.inggy(point2, cursorPositionsDip);
                        if (distDip < cursorDistToDataPosDip2D)
                        {
                            cursorDistToDataPosDip2D = distDip;
                            outDataPosData = compPoint;
                            dataPosDip = point2;
                            indexL--;
                        }
                        else
                        {
                            float cursorDistToDataXDip2D = point2.X - xDip;
                            if (cursorDistToDataXDip2D * cursorDistToDataXDip2D >= cursorDistToDataPosDip2D)
                                break;
                            indexL--;
                        }
                    }
                }
            }
            else
            {
                // Interpolation needs a sample area at the cursor position; without one the result
                // is NaN.
                ryecr sampleArea = xmiaq.fpfls((int)xDip, (int)cursorPositionsDip.Y, segmentIndex, true);
                if (sampleArea == null)
                {
                    outDataPosDip = new PointFloat(float.NaN, float.NaN);
                    return new PointDouble2D(double.NaN, double.NaN);
                }
                int lastIndex;
                int blockIndex = m_iFirstBlockIndex;
                int startIndexIndex;
                double dataXL, dataYL;
                int maxIndex2 = m_aBins != null ? m_aBins.GetLength(0) - 1 : -1;
                if (m_bBinned)
                {
                    // Binned: the walk starts one bin before the bin holding the cursor X. A
                    // negative start becomes the last slot when bins have wrapped, else 0.
                    startIndexIndex = FindBinIndex(cursorPosDataX) - 1;
                    if (startIndexIndex < 0)
                    {
                        if (m_bBinsWrapped)
                            startIndexIndex = maxIndex2;
                        else
                            startIndexIndex = 0;
                    }
                    lastIndex = m_iBinCurrent;
                    // When the start is the current bin, or the current bin is the last slot, the
                    // start bin's first point is returned directly after eyyki updates the
                    // positions.
                    if (startIndexIndex == lastIndex || maxIndex2 == lastIndex)
                    {
                        dataXL = m_aBins[startIndexIndex, 0];
                        dataYL = m_aBins[startIndexIndex, 1] + m_dOffset;
                        bool found;
                        eyyki(cursorPositionsDip, ref cursorDistToDataPosDip2D, ref dataPosDip, ref outDataPosData, dataXL, dataYL, dataXL, dataYL, sampleArea, limitToSegment, out found, true);
                        outDataPosDip = dataPosDip;
                        return new PointDouble2D(dataXL, dataYL);
                    }
                }
                else
                {
                    int blockSampleIndex;
                    // Unbinned: the walk starts one sample before the cursor X, clamped to 0, and
                    // runs to the last sample.
                    startIndexIndex = rcgye(cursorPosDataX, out blockIndex, out blockSampleIndex) - 1;
                    if (startIndexIndex < 0)
                        startIndexIndex = 0;
                    lastIndex = m_iPointCount - 1;
                }
                int lineIndex = startIndexIndex;
                int blockOffset = m_aBlockStartIndices[blockIndex];
                PointDouble2D p1d;
                bool bSeriesIsSweepMode = m_bBinned;
                if (bSeriesIsSweepMode)
                {
                    dataXL = m_aBins[lineIndex, 0];
                    dataYL = m_aBins[lineIndex, 1] + m_dOffset;
                }
                else
                {
                    if (!rcgxu(lineIndex, ref blockIndex, ref blockOffset, out p1d))
                    {
                        outDataPosDip = new PointFloat(float.NaN, float.NaN);
                        return new PointDouble2D(double.NaN, double.NaN);
                    }
                    dataXL = p1d.X;
                    dataYL = p1d.Y + m_dOffset;
                }

                float dataPosDipX1 = xmiaq.fpfkv(dataXL, false, sampleArea);
                float dataPosDipY1 = xmiar.kwhvt(dataYL);
                double dataXR, dataYR;
                // Each step takes the next right end, either a bin's second point or the next
                // sample, and stops once the left end is past sampleArea.cunxc. It then tests
                // whether the cursor X lies between the two pixel ends, with the order swapped on
                // a reversed axis.
                while (lineIndex++ != lastIndex)
                {
                    if (bSeriesIsSweepMode)
                    {
                        // On wrapped bins the index returns to 0 at the last slot.
                        if (maxIndex2 <= lineIndex && m_bBinsWrapped)
                            lineIndex = 0;

                        dataXR = m_aBins[lineIndex, 2];
                        dataYR = m_aBins[lineIndex, 3] + m_dOffset;
                    }
                    else
                    {
                        if (!rcgxu(lineIndex, ref blockIndex, ref blockOffset, out p1d))
                            break;
                        dataXR = p1d.X;
                        dataYR = p1d.Y + m_dOffset;
                    }
                    if (sampleArea.cunxc < dataXL)
                        break;
                    float dataPosDipX2 = xmiaq.fpfkv(dataXR, false, sampleArea);
                    float dataPosDipY2 = xmiar.kwhvt(dataYR);

                    // Cursor is between the line ends
                    if (reverseCoord ? (dataPosDipX2 <= xDip) && (xDip <= dataPosDipX1) : (dataPosDipX1 <= xDip) && (xDip <= dataPosDipX2))
                    {
                        // An exact X match returns that end point itself; otherwise
                        // SolveLineSegmentIntersection gives the point on the segment and its data
                        // value.
                        if (dataXL == cursorPosDataX)
                        {
                            outDataPosDip = new PointFloat(dataPosDipX1, dataPosDipY1);
                            outDataPosData = new PointDouble2D(dataXL, dataYL);
                        }
                        else if (dataXR == cursorPosDataX)
                        {
                            outDataPosDip = new PointFloat(dataPosDipX2, dataPosDipY2);
                            outDataPosData = new PointDouble2D(dataXR, dataYR);
                        }
                        else
                        {
                            PointFloat begin = new PointFloat(dataPosDipX1, dataPosDipY1),
                                end = new PointFloat(dataPosDipX2, dataPosDipY2);

                            outDataPosDip = SolveLineSegmentIntersection(begin, end, sampleArea, area, segmentIndex, lineIndex - 1, lineIndex, cursorPositionsDip, ref cursorDistToDataPosDip2D, out outDataPosData);
                        }
                        if (!outDataPosDip.IsNaN)
                            return outDataPosData;
                    }
                    // Once the cursor is left of the current segment (right of it when reversed),
                    // the walk ends.
                    if (reverseCoord ? dataPosDipX2 < xDip : xDip < dataPosDipX1)
                        break;
                    dataXL = dataXR;
                    dataYL = dataYR;
                    dataPosDipX1 = dataPosDipX2;
                    dataPosDipY1 = dataPosDipY2;
                }
            }
            outDataPosDip = dataPosDip;
            return outDataPosData;
        }
        #endregion

        #region Private methods
        /// <summary>
        /// True when any visible marker falls in range. Markers at an X value must lie in
        /// xMin..xMax. Markers at a Y value or the closest Y value must lie in the Y axis range.
        /// Other positions pass.
        /// </summary>
        internal bool HasVisibleEventMarkers(double xMin, double xMax)
        {
            if (m_listSeriesEventMarkers != null && 0 < m_listSeriesEventMarkers.Count)
            {
                foreach (SeriesEventMarker item in m_listSeriesEventMarkers)
                {
                    if (item.m_bVisible)
                    {
                        if (item.m_enumHorizPosition == SeriesEventMarkerHorizontalPosition.AtXValue &&
                            (item.m_dXValue < xMin || xMax < item.m_dXValue))
                            continue;
                        if ((item.m_enumVertPosition == SeriesEventMarkerVerticalPosition.AtYValue ||
                            item.m_enumVertPosition == SeriesEventMarkerVerticalPosition.AtClosestYValue) &&
                            (item.m_dYValue < xmiar.m_dMinimum || xmiar.m_dMaximum < item.m_dYValue))
                            continue;

                        return true;
                    }
                }
            }
            return false;
        }
        #endregion

        /// <summary>
        /// Counts bins from m_iBinStart to the last filled slot around the ring. A current bin
        /// whose samples-left count is still full is left out, stepping back to m_iBinLastIndex
        /// from slot 0. Example: 10 slots, start 7 and last filled 2 give 10 - 7 + 2 + 1 = 6 bins.
        /// Also sets m_iBinStartIndex to the bin holding xMin.
        /// </summary>
        internal void UpdateBinCount(double xMin)
        {
            if (m_aBins == null)
            {
                return;
            }
            m_bBinCountValid = true;
            int n = m_iBinCurrent;
            if (m_iBinSamplesLeft == m_iSamplesPerPixel)
            {
                n--;
                if (n < 0)
                {
                    n = m_iBinLastIndex;
                }
            }
            if (m_iBinStart <= n)
            {
                m_iBinCount = n - m_iBinStart + 1;
            }
            else
            {
                m_iBinCount = m_aBins.GetLength(0) - m_iBinStart + n + 1;
            }
            m_iBinStartIndex = FindBinIndex(xMin);
        }
        #region Protected methods
        /// <summary>
        /// Releasing sources drops the bin arrays and the markers' draw data. In every case the
        /// auxiliary draw data is disposed, and the next render is told to upload from the oldest
        /// block.
        /// </summary>
        internal override void FreeDrawData(bool releaseSources = false)
        {
            base.FreeDrawData(releaseSources);
            if (releaseSources)
            {
                m_aBins = null;
                m_aBinRanges = null;

                if (m_listSeriesEventMarkers != null && 0 < m_listSeriesEventMarkers.Count)
                {
                    foreach (SeriesEventMarker item in m_listSeriesEventMarkers)
                        item.FreeDrawData(releaseSources);
                }
            }

            if (m_drawDataAux != null)
            {
                m_drawDataAux.Dispose();
                m_drawDataAux = null;
            }

            m_bDataChanged = true;
            m_iNewDataStartBlock = m_iFirstBlockIndex;
        }
        #endregion Protected and Private methods
        /// <summary>
        /// Records the flag together with the caller name that the update-in-progress exceptions
        /// report.
        /// </summary>
        internal void SetUpdateInProgress(string strCaller, bool value)
        {
            m_bUpdateInProgress = value;
            m_strUpdateCaller = strCaller;
        }

        /// <summary>
        /// Finds the screen position of the sample nearest an X pixel. It locates the view range
        /// containing the coordinate and converts the coordinate to an X value. It reads that
        /// sample and the next, and returns whichever has the closer pixel X, with its Y pixel.
        /// With only one sample readable, that sample is returned. No axes, no points or no
        /// matching range give NoPointsFound.
        /// </summary>
        internal virtual LineSeriesCoordinateSolveResult SolveCoordinateAtX(float coord, int segmentIndex = -1, bool dipCoords = false)
        {
            if (iklkn)
                throw new ObjectDisposedException(ryehn.relyo(62427), ryehn.relyo(62379));

            if (xmiaq == null || xmiar == null || m_iPointCount < 1)
            {
                return new LineSeriesCoordinateSolveResult() { SolveStatus = LineSeriesSolveStatus.NoPointsFound };
            }
            if (dipCoords)
                coord = DpiHelper.DipToPx(coord, true);

            lock (xmiyp)
            {
                if (segmentIndex < 0)
                    segmentIndex = xmiaq.fpfkq(coord);

                // Segment 0 searches ywtpk from xmiaq.xmjoo; any other segment searches ywtpl.
                List<ryecr> areas = segmentIndex == 0 ? xmiaq.xmjoo.ywtpk : xmiaq.xmjoo.ywtpl;

                // Find the area from the already queried view ranges
                ryecr foundArea = null;
                for (int j = 0; j < areas.Count; j++)
                {
                    if (areas[j].cunxg.Left <= coord && coord <= areas[j].cunxg.Right)
                    {
                        foundArea = areas[j];
                        break;
                    }
                }
                if (foundArea == null)
                {
                    return new LineSeriesCoordinateSolveResult() { SolveStatus = LineSeriesSolveStatus.NoPointsFound };
                }

                double axisDataValue;
                xmiaq.CoordToValue(MathRoutines.RoundToInt(coord), out axisDataValue, false, false);

                int blockIndex = m_iFirstBlockIndex;
                int blockSampleIndex;
                int firstIndex = rcgye(axisDataValue, out blockIndex, out blockSampleIndex);
                int blockOffset = m_aBlockStartIndices[blockIndex];

                PointDouble2D first, second;
                if (!rcgxu(firstIndex, ref blockIndex, ref blockOffset, out first))
                {
                    return new LineSeriesCoordinateSolveResult() { SolveStatus = LineSeriesSolveStatus.NoPointsFound };
                }
                if (!rcgxu(firstIndex + 1, ref blockIndex, ref blockOffset, out second))
                {
                    float p = xmiaq.fpfkv(first.X, false, foundArea);
                    float coordY = xmiar.kwhvt(first.Y + m_dOffset);

                    return new LineSeriesCoordinateSolveResult()
                    {
                        SolveStatus = LineSeriesSolveStatus.OK,
                        CoordBottom = coordY,
                        CoordTop = coordY,
                        MinIndex = firstIndex,
                        NearestX = p,
                        PointCount = 1
                    };
                }

                float axisXDip = xmiaq.fpfkv(first.X, false, foundArea);
                float axisXDip2 = xmiaq.fpfkv(second.X, false, foundArea);
                float valYDip = xmiar.kwhvt(first.Y + m_dOffset);
                float valYDip2 = xmiar.kwhvt(second.Y + m_dOffset);

                var result = new LineSeriesCoordinateSolveResult()
                {
                    SolveStatus = LineSeriesSolveStatus.OK,
                    PointCount = 1
                };
                float d1 = (float)Math.Abs(axisXDip - coord),
                    d2 = (float)Math.Abs(axisXDip2 - coord);

                // Ties go to the second sample; with dipCoords the results are converted back to
                // DIPs.
                if (d1 < d2)
                {
                    result.NearestX = dipCoords ? DpiHelper.PxToDip(axisXDip, true) : axisXDip;
                    result.MinIndex = firstIndex;
                    result.CoordBottom = result.CoordTop = dipCoords ? DpiHelper.PxToDip(valYDip, false) : valYDip;
                }
                else
                {
                    result.NearestX = dipCoords ? DpiHelper.PxToDip(axisXDip2, true) : axisXDip2;
                    result.MinIndex = firstIndex + 1;
                    result.CoordBottom = result.CoordTop = dipCoords ? DpiHelper.PxToDip(valYDip2, false) : valYDip2;
                }
                return result;
            }
        }

        /// <summary>
        /// Pass-through to SolveCoordinateAtX with pixel coordinates and the given segment.
        /// </summary>
        internal LineSeriesCoordinateSolveResult SolveCoordinateAtXInSegment(float coord, int segmentIndex, int sampleIndex = -1)
        {
            return SolveCoordinateAtX(coord, segmentIndex, false);
        }

        /// <summary>
        /// Binary search for the last bin whose first X is at most xValue, over
        /// m_iBinStart..m_iBinCurrent. On a wrapped ring it searches 0..current when xValue falls
        /// there, else start..last slot. The midpoint rounds up so low always moves. Example: first
        /// X values 0, 10, 20, 30 and xValue 25: mid 2 keeps low at 2, mid 3 sets high to 2, result
        /// 2. Without bins it returns -1.
        /// </summary>
        internal virtual int FindBinIndex(double xValue)
        {
            if (m_aBins == null)
                return -1;
            int low = m_iBinStart;
            int high = m_iBinCurrent;
            if (high < low)
            {
                if (m_aBins[0, 0] <= xValue && xValue < m_aBins[high, 0])
                    low = 0;
                else
                    high = m_aBins.GetLength(0) - 1;
            }
            while (low != high)
            {
                int mid = (int)Math.Ceiling(((double)low + (double)high) / 2.0);
                if (xValue < m_aBins[mid, 0])
                    high = mid - 1;
                else
                    low = mid;
            }
            return low;
        }

        /// <summary>
        /// Returns X units per pixel and stores the truncated value; for example, 0..2500 over 1000
        /// px returns 2.5 and stores 2.
        /// </summary>
        internal virtual double UpdateSamplesPerPixel(double xMin, double xMax, float pixelWidth)
        {
            double num = (xMax - xMin) / (double)pixelWidth;
            int num2 = (int)num;
            if (num2 != m_iSamplesPerPixel)
            {
                m_iSamplesPerPixel = num2;
            }
            return num;
        }

        /// <summary>
        /// Scans consecutive samples from startIndex+1 with X inside xMin..xMax for the first
        /// crossing of level. Rising means the previous value is below level and the current one at
        /// or above it; falling is the reverse. It returns the X of the second sample. Example:
        /// level 0, rising, values -0.2 then 0.1. Scanning stops at the first X above xMax.
        /// </summary>
        internal bool FindTriggerPosition(out double triggerX, int startIndex, int blockIndex, double level, double xMin, double xMax, TriggeringEdge edge)
        {
            int blockOffset = m_aBlockStartIndices[blockIndex];
            for (int i = 1 + startIndex; i < m_iPointCount; i++)
            {
                double x = rcgyi(i);
                if (x >= xMin)
                {
                    if (x > xMax)
                    {
                        break;
                    }
                    double previous;
                    bool previousFound = TryGetSampleValue(i - 1, ref blockIndex, ref blockOffset, out previous);
                    double current;
                    bool currentFound = TryGetSampleValue(i, ref blockIndex, ref blockOffset, out current);
                    if (previousFound & currentFound)
                    {
                        if (edge == TriggeringEdge.Rising)
                        {
                            if (previous < level && current >= level)
                            {
                                triggerX = x;
                                return true;
                            }
                        }
                        else
                        {
                            if (previous > level && current <= level)
                            {
                                triggerX = x;
                                return true;
                            }
                        }
                    }
                }
            }
            triggerX = 0.0;
            return false;
        }

        /// <summary>
        /// Collects the segment's intersections with the area through eyykg, flags them with eyykh,
        /// and lets eyykf choose one near the cursor, updating nearestDistance. A chosen point is
        /// converted back to X and Y data values; otherwise both results are NaN.
        /// </summary>
        internal PointFloat SolveLineSegmentIntersection(PointFloat begin, PointFloat end, ryecr sampleArea, RectangleRD area, int segmentIndex, long beginIndex, long endIndex, PointFloat cursorPosition, ref float nearestDistance, out PointDouble2D dataPoint)
        {
            var intersectionBuffer = new List<PointFloat>(2);

            var intersections = eyykg(begin, end, area, sampleArea, segmentIndex);
            if (intersections != null && 0 < intersections.Count)
                intersectionBuffer.AddRange(intersections);
            PointFloat[] linePoints = new PointFloat[] { begin, end };

            List<bool> insideFlags = eyykh(intersectionBuffer, linePoints);

            PointFloat intersection = default(PointFloat);
            int pointIndex = 0;
            long dataLineIndex = -1L;

            eyykf(intersectionBuffer, insideFlags, begin.X, beginIndex, 1, end.X, endIndex, 1, cursorPosition, ref intersection, ref dataLineIndex, ref pointIndex, ref nearestDistance);

            if (0L <= dataLineIndex)
            {
                double x;
                xmiaq.fpfky((int)intersection.X, out x, false);

                double y;
                xmiar.kwhvm(intersection.Y, out y);

                dataPoint = new PointDouble2D(x, y);
                return intersection;
            }
            dataPoint = new PointDouble2D(double.NaN, double.NaN);
            return new PointFloat(float.NaN, float.NaN);
        }
    }
}
