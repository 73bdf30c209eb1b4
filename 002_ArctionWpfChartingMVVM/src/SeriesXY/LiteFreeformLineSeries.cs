/*
 * Holds freeform line data as a ring of double[N,2] blocks from the base class, where each row is
 * an x, y pair read from columns 0 and 1. Data enters through AddPoints, which appends one block,
 * or through the Points property, whose change callback hands the whole jagged array to
 * AddDataBlock. All index-based reads walk the blocks from m_iBlockFirst with GetPoint(pointIndex,
 * ref blockIndex, ref blockPointCount, out point). The indexer, min/max scans, value solvers, hit
 * test and data cursor all reuse that walk. Dependency property callbacks copy settings into
 * fields that the rest of the code reads, and enabling the point limit trims old data through
 * DeleteOldDataBlocks. The render hooks pass the block array itself to the renderer instead of
 * building coordinate buffers.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using Arction.RenderingDefinitions;
using Arction.Wpf.ChartingMVVM.Axes;
using Arction.Wpf.ChartingMVVM.DataCursor;
using Arction.Wpf.ChartingMVVM.Views.ViewXY;

namespace Arction.Wpf.ChartingMVVM.SeriesXY;

/// <summary>
/// Lite freeform line series.
/// 
/// Uses arrays of points as input data.
/// double[N,2]
/// 
/// Can be only used with Linear axis and  DirectX11 engine.
/// </summary>
[Serializable]
[Description("Lite freeform line series. Uses arrays of points as input data: double[N,2]. Can be only used with Linear axis and DirectX11 engine.")]
public class LiteFreeformLineSeries : BlockSeriesBase<double[,]>, IRealtimeShiftable, IDataCursor<PointDouble2D>
{
  #region FIELDS
  /// <summary>
  /// Copy of PointCountLimitEnabled, written only by OnPointCountLimitEnabledChanged and read by
  /// AddPoints; it starts false to match the property default.
  /// </summary>
  internal bool m_bPointCountLimitEnabled;

  /// <summary>
  /// Copy of PointCountLimit. It starts at 10000, the property default, because the change callback
  /// runs only when the value actually changes, so the default never reaches this field through it.
  /// </summary>
  internal int m_iPointCountLimit = 10000;

  /// <summary>
  /// Gets added point count.
  /// </summary>
  public static readonly DependencyProperty PointCountProperty = DependencyProperty.Register("PointCount", typeof(int), typeof(LiteFreeformLineSeries), new PropertyMetadata(0));

  /// <summary>
  /// Dependency property.
  /// </summary>
  public static readonly DependencyProperty PointsProperty = DependencyProperty.Register(nameof(Points), typeof(double[][,]), typeof(LiteFreeformLineSeries), new PropertyMetadata(default(double[][,]), OnPointsChanged));

  /// <summary>
  /// Point count limit. Series will contain at least this amount of points, but will limit to higher count based on data blocks.
  /// Dependency property.
  /// </summary>
  public static readonly DependencyProperty PointCountLimitProperty = ChartNode.RegisterDependencyProperty<int, LiteFreeformLineSeries>(nameof(PointCountLimit), 10000, OnPointCountLimitChanged, null, null);

  /// <summary>
  /// Enable/disable point count limiter.
  /// Dependency property.
  /// </summary>
  public static readonly DependencyProperty PointCountLimitEnabledProperty = ChartNode.RegisterDependencyProperty<bool, LiteFreeformLineSeries>(nameof(PointCountLimitEnabled), false, OnPointCountLimitEnabledChanged, null, null);

  /// <summary>
  /// Line y-axis segment rendering style.
  /// Dependency property.
  /// </summary>
  public static readonly DependencyProperty LimitYToStackSegmentProperty = ChartNode.RegisterDependencyProperty<LimitYToSegment, LiteFreeformLineSeries>(nameof(LimitYToStackSegment), LimitYToSegment.None, OnLimitYToStackSegmentChanged, null, null);
  #endregion


  #region CONSTRUCTORS
  /// <summary/>
  public LiteFreeformLineSeries() : base()
  {

  }

  /// <summary/>
  public LiteFreeformLineSeries(ViewXY owner, AxisX axisX, AxisY axisY) : base(owner, axisX, axisY)
  {
  }

  /// <inheritdoc/>
  protected override void Construct()
  {
    base.Construct();
  }
  #endregion


  #region PUBLIC METHODS
  /// <summary>
  /// Add points (appends points to old ones, cannot insert).
  /// </summary>
  /// <param name="data">Array of points: double[N,2]</param>
  /// <param name="invalidateChart">Should series be invalidated?</param>
  /// <returns>Point count.</returns>
  public int AddPoints(double[,] data, bool invalidateChart)
  {
    // The whole array goes in as one block, so m_iPointCount already includes it when the limit
    // check below reads it.
    this.AddDataBlock(data, false);

    // Allow only point count limit points.
    if (this.m_bPointCountLimitEnabled)
    {
      // Trimming runs only once the count passes the limit. For example, with a limit of 10000 and
      // 12000 points, it asks DeleteOldDataBlocks to drop 12000 - 10000 = 2000 points.
      if (m_iPointCountLimit < m_iPointCount)
        this.PointCountLimitationOverflow();
    }

    if (invalidateChart)
    {
      // Redraw happens only on request, so callers can add several blocks with false and request a
      // single redraw on the last call.
      this.Invalidate(0);
    }

    // The returned count is taken after any trimming above.
    return m_iPointCount;
  }

  /// <inheritdoc/>
  public PointDouble2D GetPointAtIndex(int index)
  {
    return this[index];
  }

  /// <summary>
  /// Get specified point.
  /// </summary>
  /// <param name="index">0.. PointCount-1</param>
  /// <exception cref="IndexOutOfRangeException"/>
  public PointDouble2D this[int index]
  {
    get
    {
      // The walk starts at the first live block, using that block's entry in m_aBlockPointCount as
      // the starting offset.
      int blockIndex = m_iBlockFirst;
      int blockPointCount = m_aBlockPointCount[blockIndex];

      if (GetPoint(index, ref blockIndex, ref blockPointCount, out PointDouble2D point))
      {
        return point;
      }
      else
      {
        // GetPoint returns false when index is at or past m_iPointCount, or when the walk reaches
        // an empty block before finding the index.
        throw new IndexOutOfRangeException($"Index '{index}' overflow");
      }
    }
  }
  #endregion


  #region INTERNAL METHODS
  /// <summary>
  /// Copies the internal counter into the PointCount property so that bindings see the current
  /// count.
  /// </summary>
  internal override void SetPointCount()
  {
    // Update dependency property.
    SetValue(PointCountProperty, m_iPointCount);
  }

  internal override double GetBlockCapacityIncreaseRatio(double itemsPerPixel, double xRange, float viewWidth)
  {
    // Ignores its arguments and returns the block count minus one, also storing it in
    // m_fBlockCapacityRatio; for example, 5 blocks give 4.
    m_fBlockCapacityRatio = m_iBlockCount - 1;
    return m_fBlockCapacityRatio;
  }


  [MethodImpl(MethodImplOptions.AggressiveInlining)]
  internal override int GetBlockItemCount(int iBlockIndex)
  {
    // A null slot counts as zero items, and that zero is what stops GetPoint's block walk.
    if (m_aDataBlock[iBlockIndex] != null)
    {
      return m_aDataBlock[iBlockIndex].GetLength(0);
    }
    return 0;
  }
  
  [MethodImpl(MethodImplOptions.AggressiveInlining)]
  internal override double GetPoint_X(int iBlockIndex, int iItemIndex)
  {
    return m_aDataBlock[iBlockIndex][iItemIndex, 1];
  }
  
  [MethodImpl(MethodImplOptions.AggressiveInlining)]
  internal override PointDouble2D GetPoint(int iBlockIndex, int iItemIndex)
  {
    // Column 0 of the row becomes X and column 1 becomes Y.
    return new PointDouble2D(m_aDataBlock[iBlockIndex][iItemIndex, 0], m_aDataBlock[iBlockIndex][iItemIndex, 1]);
  }
  
  [MethodImpl(MethodImplOptions.AggressiveInlining)]
  internal override int GetItemCount(double[,] data)
  {
    // A null array counts as zero points.
    return data == null ? 0 : data.GetLength(0);
  }

  internal override void AllocateDataBlockBuffer()
  {
    base.AllocateDataBlockBuffer();
    // Allocates one slot per ring position; GetPoint wraps its block index back to 0 when it
    // reaches m_iTLast.
    m_aDataBlock = new double[m_iTLast][,];
  }

  internal override double GetPointXTrueX(int iPointIndex)
  {
    return GetPoint(iPointIndex).X;
  }

  internal override void CalculateXMinAndXMaxFromFirstAndLatestPoint(double xMin, double xMax, int viewWidth)
  {
    base.CalculateXMinAndXMaxFromFirstAndLatestPoint(xMin, xMax, viewWidth);

    if (IsHighlighted())
    {
      if (m_mouseHighlight == Highlight.Blink)
      {
        return;
      }

      DefaultColors.Line.ToColorRD();
    }
  }

  /// <summary>
  /// Always reports the first item of the first block and returns index 0, whatever x is, so
  /// SolveYValueAtXValue always starts from the series' first point.
  /// </summary>
  internal override int FindPointAtXAscSearch(double x, out int blockIndex, out int itemIndex)
  {
    blockIndex = m_iBlockFirst;
    itemIndex = 0;

    return 0;
  }

  internal override float GetCordNormCooef(float graphW, float ptScale, float ptScrl, double locMin, double locMax, double locRng, float yValue)
  {
    // Maps the offset of locMin from locMax into the -1..1 range; yValue is not used. For example,
    // graphW 100, ptScale 1, ptScrl 0, locMin 5, locMax 0 and locRng 10 give (5 - 0) / 10 = 0.5,
    // and -1 + 2 * 0.5 = 0.
    return -1f + (float)(2d * (ptScrl / graphW + (locMin - locMax) / locRng * ptScale));
  }

  /// <inheritdoc/>
  public override bool GetMinMaxFromXRange(out double yMin, out double yMax, double xRangeMin, double xRangeMax, bool ignoreZeros)
  {
    // Reading block arrays after disposal is refused with an exception.
    if(m_bDisposed)
    {
      throw new ObjectDisposedException("LiteFreeformLineSeries", "Series has been disposed");
    }

    // When no point falls in the range, or every Y in it is zero with ignoreZeros set, the outputs
    // stay at double.MaxValue and double.MinValue and the method returns false.
    double dYMin = double.MaxValue;
    double dYMax = double.MinValue;

    // Every point is scanned and none is skipped, because the code does not assume the X values
    // are in order.
    int currentBlockIndex = m_iBlockFirst;
    int bpc = m_aBlockPointCount[currentBlockIndex];

    for (int i = 0; i < m_iPointCount; i++)
    {
      if (this.GetPoint(i, ref currentBlockIndex, ref bpc, out PointDouble2D point))
      {
        double xVal = point.X;
        // Both range ends are inclusive, and a NaN X fails both comparisons, so NaN points are
        // left out.
        if (xRangeMin <= xVal && xVal <= xRangeMax)
        {
          double yVal = point.Y;
          // With ignoreZeros set, only exact 0.0 values are skipped. For example, Y values 0, 3
          // and 5 give 3..5 with the flag and 0..5 without it. A NaN Y never changes either bound.
          if (!ignoreZeros || yVal != 0.0)
          {
            if (yVal > dYMax)
            {
              dYMax = yVal;
            }

            if (yVal < dYMin)
            {
              dYMin = yVal;
            }
          }
        }
      }
    }

    yMin = dYMin;
    yMax = dYMax;
    // Returns true only if at least one Y value changed the initial MaxValue and MinValue bounds.
    return dYMin <= dYMax;
  }

  /// <summary>
  /// Converts a series-wide index into a block and item. blockPointCount holds the global index of
  /// the first item in blockIndex. On a hit, both refs are left pointing at the block that was
  /// found, so callers that ask for increasing indices continue from there instead of starting
  /// over. For example, with blocks of 3 and 4 items and a starting offset of 0, index 5 misses the
  /// first block (5 &gt;= 3), the offset moves to 3, and the second block gives item 5 - 3 = 2.
  /// </summary>
  internal override bool GetPoint(int pointIndex, ref int blockIndex, ref int blockPointCount, out PointDouble2D point)
  {
    // On failure the caller gets a NaN point, never leftover data.
    point = new PointDouble2D(double.NaN, double.NaN);

    // Any index at or past the point count fails at once, without walking the blocks.
    if (m_iPointCount <= pointIndex)
      return false;

    int fb = blockIndex;
    int counter = GetBlockItemCount(fb);

    while (0 < counter)
    {
      if (pointIndex < blockPointCount + counter)
      {
        blockIndex = fb;
        point = GetPoint(fb, pointIndex - blockPointCount);
        return true;
      }
      else
      {
        // Go to next block.
        blockPointCount += counter;
        // Ring wrap: the block after the last slot (m_iTLast - 1) is slot 0.
        fb += 1;
        if (m_iTLast <= fb)
        {
          fb = 0;
        }
      }

      counter = GetBlockItemCount(fb);
    }

    // Caller should check validity of the point.
    return false;
  }
  #endregion

  internal override void CalculateOneWayProperties(double xMin, double xMax, bool xCord2isLeft, out float xCord1, out float xCord2, bool limitYToSegment)
  {
    // SetColorsAndFillPointCoordBuff reads this flag to choose which per-series buffers it clears
    // and whether it passes on the raw blocks.
    m_bFarArgumentValuesActive = false;

    float ptScale = m_hGraph.m_fViewWidth / m_hGraph.m_fGX;
    xCord2 = 2f / m_hGraph.m_fGX;
    float ptScrl = m_hGraph.m_fGXR;

    // Left.
    if (xCord2isLeft)
    {
      // Offset at right.
      ptScrl = m_hGraph.m_fGX - m_hGraph.m_fGWX;
      // When drawing starts from the left, the step, scale and scroll are set so that the same
      // normalization formula produces mirrored coordinates.
      xCord2 = -xCord2;
      ptScale = -ptScale;
    }

    // Passes the first stored point's X as locMin, xMin as locMax and xMax - xMin as the range.
    // This requires the first block slot to be non-null.
    xCord1 = GetCordNormCooef(m_hGraph.m_fGX, ptScale, ptScrl, m_aDataBlock[m_iBlockFirst][0, 0], xMin, xMax - xMin, 0);

    // The render range always covers every point; no culling by X range happens here.
    m_iRenderPoint1 = 0;
    m_iRenderPoint2 = m_iPointCount;
  }

  internal override void SetColorsAndFillPointCoordBuff(double xMin, double xMax, int start, int count, ref ColorRD[] aFillColor, ref float[][] aPointCoordX, ref double[][,] aPointX, ref float[][][] aPointCoordXLegacy, ref float[][][,] aPointCoordX2Legacy, ref double[][][,] aPointX2, int pointSizeMethod, bool removeRepeatingPoints, MultiSeriesCommonProperties parameters, bool useDIP, int iSerieSortIndex)
  {
    base.SetColorsAndFillPointCoordBuff(xMin, xMax, start, count, ref aFillColor, ref aPointCoordX, ref aPointX, ref aPointCoordXLegacy, ref aPointCoordX2Legacy, ref aPointX2, pointSizeMethod, removeRepeatingPoints, parameters, useDIP, iSerieSortIndex);

    if (m_bFarArgumentValuesActive)
    {
      aPointCoordXLegacy[iSerieSortIndex] = null;
      aPointCoordX2Legacy[iSerieSortIndex] = null;
      aPointX2[iSerieSortIndex] = null;
    }
    else
    {
      aPointX[iSerieSortIndex] = null;
      aPointCoordXLegacy[iSerieSortIndex] = null;
      aPointCoordX2Legacy[iSerieSortIndex] = null;
      // Hands the renderer a reference to the live block array, so no per-frame coordinate copy is
      // made; the renderer starts reading at AllStartIndex.
      aPointX2[iSerieSortIndex] = m_aDataBlock;
    }

    parameters.AllStartIndex[iSerieSortIndex] = m_iBlockFirst;
    // The line length travels to the renderer in column 0 of AxisFactor for this series' slot.
    parameters.AxisFactor[iSerieSortIndex, 0] = m_fLineLength;
  }

  /// <inheritdoc/>
  public override bool GetXMinMax(out double xMin, out double xMax)
  {
    if (0 < m_iPointCount)
    {
      // Once StatDataValid is set, cached values are returned without a rescan until something
      // elsewhere clears the flag.
      if (m_hStatistics.StatDataValid)
      {
        xMin = m_hStatistics.XMin;
        xMax = m_hStatistics.XMax;
        return true;
      }

      if (0 < m_iPointCount)
      {
        // Get X and Y min and max value.
        int blockIndex = m_iBlockFirst;
        // This walk starts at offset 0, whereas the indexer starts at m_aBlockPointCount of the
        // first block.
        int blockPointCount = 0;

        GetPoint(0, ref blockIndex, ref blockPointCount, out PointDouble2D point);

        xMin = point.X;
        xMax = point.X;

        double yMin = point.Y;
        double yMax = point.Y;

        for (int i = 1; i < m_iPointCount; i++)
        {
          if (!GetPoint(i, ref blockIndex, ref blockPointCount, out point))
          {
            break;
          }

          // The else branch is enough: once the first point is taken, a value below xMin cannot
          // also be above xMax. NaN coordinates change neither bound.
          if (point.X < xMin)
          {
            xMin = point.X;
          }
          else if (xMax < point.X)
          {
            xMax = point.X;
          }

          if (point.Y < yMin)
          {
            yMin = point.Y;
          }
          else if (yMax < point.Y)
          {
            yMax = point.Y;
          }
        }

        m_hStatistics.XMin = xMin;
        m_hStatistics.XMax = xMax;
        // The visible Y range is clamped to the Y axis limits. For example, data spanning -5..20
        // on an axis of 0..10 is stored as 0..10, while the X extremes are stored unclamped.
        if (yMin < m_hAxisY.m_dMinimum)
        {
          yMin = m_hAxisY.m_dMinimum;
        }

        if (m_hAxisY.m_dMaximum < yMax)
        {
          yMax = m_hAxisY.m_dMaximum;
        }

        m_hStatistics.VisibleYMin = yMin;
        m_hStatistics.VisibleYMax = yMax;
        // Marks the cache valid, so the early return above serves later calls.
        m_hStatistics.StatDataValid = true;
        return true;
      }
    }

    // No data.
    xMin = xMax = 0.0;
    // An empty series reports 0..0 and returns false.
    return false;
  }

  internal void NotifyOldDateWasDeleted(double firstMinX, double droppedBeforeX)
  {
    // The event arguments are built only when a handler is attached. firstMinX becomes
    // ExistingDataPointMinX, and droppedBeforeX becomes DroppedBeforeX.
    if (OldDataDropped != null)
    {
      OldDataDroppedLiteFreeFormLineSeriesEventArgs args = new OldDataDroppedLiteFreeFormLineSeriesEventArgs();
      args.DroppedBeforeX = droppedBeforeX;
      args.ExistingDataPointMinX = firstMinX;
      args.Series = this;

      // Call user event.
      OldDataDropped(this, args);
    }
  }


  #region ISeriesShiftable
  public LineSeriesCoordinateSolveResult SolveYCoordAtXCoord(float x, bool useDIP = false)
  {
    // Screen-coordinate solving is done entirely by the base routine.
    return SolveYCoordAtXCoordBase(x, -1, useDIP);
  }
  #endregion


  #region ISolveNearestSample
  /// <exception cref="ObjectDisposedException"/>
  /// <exception cref="Exception"/>
  public override LineSeriesValueSolveResult SolveYValueAtXValue(double x)
  {
    if (m_bDisposed)
    {
      throw new ObjectDisposedException("LiteFreeformLineSeries", "Series has been disposed");
    }

    // This default (NoPointsFound, NaN X) is what every early exit returns.
    LineSeriesValueSolveResult result = new LineSeriesValueSolveResult
    {
      SolveStatus = LineSeriesSolveStatus.NoPointsFound,
      NearestX = double.NaN
    };

    if (m_hAxisX == null || m_iPointCount < 1)
    {
      return result;
    }

    // Held for the whole lookup so that the block array and indices stay consistent with other
    // code that locks m_oBlockSyncRoot.
    lock (m_oBlockSyncRoot)
    {
      // Interpolation needs X in ascending order; while m_bXOutOfOrder is set, the call throws
      // instead.
      if (m_bXOutOfOrder) { throw new Exception("Data points have to be sorted in ascending order before checking intersection. Try SortedByX property. " + Title); }
      // An x left of the first stored point has no solution.
      if (x < m_aDataBlock[m_iBlockFirst][0, 0]) { return result; }

      // Finds the last block by wrapping once. For example, with m_iTLast 8, first block 6 and
      // capacity 4, 6 + 4 - 1 = 9 becomes 1.
      int lastBlock = m_iBlockFirst + m_iBlockCapacity - 1;
      if (m_iTLast <= lastBlock) { lastBlock -= m_iTLast; }
      // Compares against column 0 (X) of the last row of the last block.
      if (m_aDataBlock[lastBlock][m_aDataBlock[lastBlock].GetLength(0) - 1, 0] < x)
      {
        // X is bigger than the last data point x.
        return result;
      }

      //----------Find two closest points.
      int foundBuffInd, buffCellInd;
      int pIndex = FindPointAtXAscSearch(x, out foundBuffInd, out buffCellInd);
      // A negative index means the search found nothing, and the default result is returned.
      if (pIndex < 0) { return result; }

      PointDouble2D p0 = GetPoint(foundBuffInd, buffCellInd);
      if (p0.X == x)
      {
        // Matched!
        result.SolveStatus = LineSeriesSolveStatus.OK;
        result.NearestX = p0.X;
        result.NearestDataPointIndex = pIndex;
        result.YMin = result.YMax = p0.Y;
        return result;
      }

      if (pIndex + 1 < m_iPointCount)
      {
        PointDouble2D p1 = GetPoint(pIndex + 1);

        // Just check for a NaN.
        if (double.IsNaN(p1.X))
        {
          // An explicit point separation.
          result.SolveStatus = LineSeriesSolveStatus.OK;
          result.NearestX = x;
          result.NearestDataPointIndex = pIndex;
          result.YMin = result.YMax = p0.Y;
          return result;
        }

        // Polygons / Lines (straight single line segment)
        double dx = p1.X - p0.X;
        double dy = p1.Y - p0.Y;

        result.NearestX = x;
        // The nearest index is chosen by X distance alone; on a tie it goes to pIndex + 1.
        if (Math.Abs(p0.X - x) < Math.Abs(p1.X - x)) { result.NearestDataPointIndex = pIndex; }
        else { result.NearestDataPointIndex = pIndex + 1; }

        // Linear interpolation between p0 and p1. For example, p0 (0, 10), p1 (4, 30) and x = 1
        // give dx 4, dy 20, and 10 + 1 * 20 / 4 = 15.
        result.YMin = result.YMax = p0.Y + (x - p0.X) * dy / dx; // y = y0 + k*dy => (x - x0) * dy/dx
        result.SolveStatus = LineSeriesSolveStatus.OK;
      }
      else
      {
        // With no following point, p0 itself is the answer.
        result.SolveStatus = LineSeriesSolveStatus.OK;
        result.NearestX = p0.X;
        result.NearestDataPointIndex = pIndex;
        result.YMin = result.YMax = p0.Y;
      }
    }

    return result;
  }

  /// <inheritdoc/>
  public override bool SolveNearestSampleByValue(double xValue, double yValue, out double nearestSampleXValue, out double nearestSampleYValue, out int nearestIndex)
  {
    int currentBlockIndex = m_iBlockFirst;
    int blockPointCount = m_aBlockPointCount[currentBlockIndex];

    double distMin = double.MaxValue;
    nearestSampleXValue = nearestSampleYValue = double.NaN;
    nearestIndex = -1;

    for (int i = 0; i < m_iPointCount; i++)
    {
      if (!GetPoint(i, ref currentBlockIndex, ref blockPointCount, out PointDouble2D point))
      {
        break;
      }

      // Squared Euclidean distance in data units, so the nearest point depends on the axis value
      // scales and not on screen pixels; leaving out the square root keeps the ordering the same.
      double dDist = (point.X - xValue) * (point.X - xValue) + (point.Y - yValue) * (point.Y - yValue);
      // The strict comparison keeps the earliest point when distances tie.
      if (dDist < distMin)
      {
        distMin = dDist;
        nearestSampleXValue = point.X;
        nearestSampleYValue = point.Y;
        nearestIndex = i;
      }
    }

    // False only when no point was read, for example in an empty series.
    return 0 <= nearestIndex;
  }

  /// <inheritdoc/>
  public override bool IsPositionOver(int x, int y, bool useDIP = true)
  {
    if (m_bDisposed)
    {
      throw new ObjectDisposedException("LiteFreeformLineSeries", "Series has been disposed");
    }
    // Only y is converted from DIP to pixels here; x goes to CoordToValue together with the useDIP
    // flag.
    if (useDIP) y = (int)DpiHelper.DipToPx(y, false);

    if ((m_hGraph != null) && (m_hAxisX != null) && (m_hAxisY != null) && m_hAxisX.CoordToValue(x, out double xVal, false, useDIP))
    {
      // Is the cursor position intercepting one of the lines?
      if (m_iPointCount > 1)
      {
        int currentBlockIndex = m_iBlockFirst;
        int blockPointCount = 0;

        double SelectYValue = 0;
        m_hAxisY.CoordToValue(y, out SelectYValue, useDIP);

        m_hAxisY.GetGraphSegmentTopAndHeight(out float top, out float height);

        PointFloat selectPoint = m_hGraph.m_viewXY.GraphToScreen(xVal, SelectYValue, top, height,  m_hAxisX, m_hAxisY).ToFloat();

        PointDouble2D zeroPoint;
        double checkAreaWidthX1;
        // The X tolerance is the value width of (line width + 2) pixels; for example, a line width
        // of 3 converts pixels 0 and 5. The absolute value below covers reversed axes.
        m_hAxisX.CoordToValue(0, out checkAreaWidthX1, false);

        double checkAreaWidthX2;
        m_hAxisX.CoordToValue((int)m_dLineWidth + 2, out checkAreaWidthX2, false);
        double checkAreaWidthX = checkAreaWidthX2 - checkAreaWidthX1;

        if (checkAreaWidthX < 0)
          checkAreaWidthX = -checkAreaWidthX;


        double checkAreaWidthY2, checkAreaWidthY1;
        // The same pixel tolerance is converted into Y value units.
        m_hAxisY.CoordToValue(0, out checkAreaWidthY1);

        m_hAxisY.CoordToValue((int)m_dLineWidth+2, out checkAreaWidthY2);
        double checkAreaWidthY = checkAreaWidthY2 - checkAreaWidthY1;

        if (checkAreaWidthY < 0)
          checkAreaWidthY = -checkAreaWidthY;

        if (
          GetPoint(0, ref currentBlockIndex, ref blockPointCount, out zeroPoint))
        {
          // Screen position of the segment start, shifted by m_dOffset to match how the line is
          // drawn.
          Arction.RenderingDefinitions.PointFloat prevPoint = m_hGraph.m_viewXY.GraphToScreen(zeroPoint.X, zeroPoint.Y + m_dOffset, top, height,  m_hAxisX, m_hAxisY);
          bool isFirst = true;

          double prevPointBeforeX = zeroPoint.X;
          double prevPointBeforeY = zeroPoint.Y;
          for (int i = 1; i < m_iPointCount; i++)
          {
            GetPoint(i, ref currentBlockIndex, ref blockPointCount, out PointDouble2D point);

            // prevPoint always ends up as the previous point's screen position. After a segment
            // was distance-tested, isFirst is true and the already projected p1 is reused;
            // otherwise it is projected again from zeroPoint.
            if (!isFirst)
            {
              prevPoint = m_hGraph.m_viewXY.GraphToScreen(zeroPoint.X, zeroPoint.Y + m_dOffset, top, height,  m_hAxisX, m_hAxisY);
            }

            isFirst = false;

            var x1 = point.X;
            var y1 = point.Y;

            // Orders the X ends so that the bounding-box test works for segments drawn right to
            // left.
            if (x1 < prevPointBeforeX)
            {
              double temporaryDouble = prevPointBeforeX;
              prevPointBeforeX = x1;
              x1 = temporaryDouble;
            }


            // A cheap bounding-box check, widened by the tolerance, runs before the exact distance
            // test.
            if (prevPointBeforeX - checkAreaWidthX <= xVal && xVal <= x1 + checkAreaWidthX)
            {
              if (y1 < prevPointBeforeY)
              {
                double temporaryDouble = prevPointBeforeY;
                prevPointBeforeY = y1;
                y1 = temporaryDouble;
              }
              // Includes m_dOffset because the drawn line is shifted by it while SelectYValue is
              // not.
              if (prevPointBeforeY - checkAreaWidthY + m_dOffset <= SelectYValue && SelectYValue <= y1 + checkAreaWidthY + m_dOffset)
              {
                Arction.RenderingDefinitions.PointFloat p1 = m_hGraph.m_viewXY.GraphToScreen(point.X, point.Y + m_dOffset, top, height,  m_hAxisX, m_hAxisY);

                double distance = MathRoutines.PointDistanceFromLineSegment(prevPoint.ToFloat(), p1.ToFloat(), selectPoint);

                // A hit means the cursor lies within half the line width of the segment, measured
                // in screen pixels.
                if (distance < m_dLineWidth / 2)
                {
                  return true;
                }

                prevPoint = p1;
                isFirst = true;
              }
            }

            //Remember current X and Y value
            prevPointBeforeX = point.X;
            prevPointBeforeY = point.Y;

            zeroPoint = point;
          }
        }
      }
    }

    return false;
  }
  #endregion


  #region DependencyProperties
  /// <summary>
  /// Sets data points.
  /// (Points as sets of double[N][2])
  /// Dependency property.
  /// </summary>
  [Description("Sets series points. This is a dependency property.")]
  public double[][,] Points
  {
    set
    {
      // Setting goes through the dependency property, so OnPointsChanged loads the data.
      this.SetValue(PointsProperty, value);
    }
  }

  /// <summary>
  /// Gets added point count.
  /// </summary>
  [Description("Gets added point count.")]
  public int PointCount => (int)GetValue(PointCountProperty);

  /// <summary>
  /// <see cref="SeriesBase.ScrollModePointsKeepLevel"/>.
  /// </summary>
  [Browsable(false)]
  [EditorBrowsable(EditorBrowsableState.Never)]
  [Description("ScrollModePointsKeepLevel not applicable for LiteFreeformLineSeries.")]
  public new int ScrollModePointsKeepLevel => m_iScrollModePointsKeepLevel;

  /// <summary>
  /// Point count limit.
  /// Series will contain at least this amount of points, but will limit to higher count based on data blocks.
  /// Dependency property.
  /// </summary>
  [Description("Point count limit. Series will contain at least this amount of points, but will limit to higher count based on data blocks. This is a dependency property.")]
  public int PointCountLimit
  {
    get
    {
      return (int)this.GetValue(PointCountLimitProperty);
    }
    set
    {
      this.SetValue(PointCountLimitProperty, value);
    }
  }

  /// <summary>
  /// Enable/disable point count limiter.
  /// Dependency property.
  /// </summary>
  [Description("Enable/disable point count limiter. This is a dependency property.")]
  public bool PointCountLimitEnabled
  {
    get
    {
      return (bool)this.GetValue(PointCountLimitEnabledProperty);
    }
    set
    {
      this.SetValue(PointCountLimitEnabledProperty, value);
    }
  }

  /// <summary>
  /// Gets or sets line y-axis segment rendering style.
  /// Dependency property.
  /// </summary>
  [Description("Gets or sets line y-axis segment rendering style. This is a dependency property.")]
  public LimitYToSegment LimitYToStackSegment
  {
    get
    {
      return (LimitYToSegment)this.GetValue(LimitYToStackSegmentProperty);
    }
    set
    {
      this.SetValue(LimitYToStackSegmentProperty, value);
    }
  }

  /// <summary/>
  [field: NonSerialized]
  [Description("Occurs when old data samples have been dropped.")]
  public event OldDataDroppedEventHandler OldDataDropped;

  /// <summary>
  /// The delegate to use for handlers that receive the OldDataDropped event.
  /// </summary>
  [Description("The delegate to use for handlers that receive the OldDataDropped event.")]
  public delegate void OldDataDroppedEventHandler(object sender, OldDataDroppedLiteFreeFormLineSeriesEventArgs e);
  #endregion

  #region DependencyProperty OnChange
  internal static void OnPointsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
  {
    LiteFreeformLineSeries series = (LiteFreeformLineSeries)d;
    double[][,] newValue = (double[][,])e.NewValue;

    // Assigning the array that is already stored does nothing.
    if (series.m_aDataBlock == newValue)
      return;

    series.AddDataBlock(newValue, false);

    if (newValue != null)
    {
      // The statistics X range is taken from column 0 of the first row of the first array and the
      // last row of the last array, not from a scan. This needs a non-empty array whose last
      // element is non-empty.
      series.m_hStatistics.XMin = newValue[0][0, 0];
      series.m_hStatistics.XMax = newValue[newValue.GetLength(0) - 1][newValue[(newValue.GetLength(0) - 1)].GetLength(0) - 1, 0];
    }
    // SetCurrentValue updates the count without replacing any binding on PointCount.
    series.SetCurrentValue(PointCountProperty, series.m_iPointCount);

    // Flags a data change so the chart rebuilds from the new blocks.
    series.InvalidateExt(XYChange.DataChanged, null);
  }

  internal static void OnPointCountLimitChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
  {
    LiteFreeformLineSeries series = (LiteFreeformLineSeries)d;
    int newValue = (int)e.NewValue;

    // Assigning the same limit skips both the field update and any trimming.
    if (series.m_iPointCountLimit == newValue)
      return;

    series.m_iPointCountLimit = newValue;

    if (series.m_bPointCountLimitEnabled)
    {
      // A new limit takes effect at once if the limiter is on, without waiting for the next
      // AddPoints.
      series.PointCountLimitationOverflow();
    }
  }

  internal static void OnPointCountLimitEnabledChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
  {
    LiteFreeformLineSeries series = (LiteFreeformLineSeries)d;
    bool newValue = (bool)e.NewValue;

    if (series.m_bPointCountLimitEnabled == newValue)
      return;

    series.m_bPointCountLimitEnabled = newValue;

    if (series.m_bPointCountLimitEnabled)
    {
      // Turning the limiter on trims existing data immediately, using the current
      // m_iPointCountLimit.
      series.PointCountLimitationOverflow();
    }
  }

  internal static void OnLimitYToStackSegmentChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
  {
    LiteFreeformLineSeries series = (d as LiteFreeformLineSeries);
    LimitYToSegment newValue = (LimitYToSegment)e.NewValue;

    if (newValue == series.m_eLimitYToSegment)
      return;

    series.m_eLimitYToSegment = newValue;
    // Requests a redraw without flagging a data change, since only the Y limiting style changed.
    series.InvalidateExt(XYChange.None, null);
  }
  #endregion

  #region FreezablePart
  /// <inheritdoc/>
  protected override Freezable CreateInstanceCore()
  {
    // Freezable cloning needs a fresh instance of this exact type.
    return new LiteFreeformLineSeries();
  }
  #endregion

  private void PointCountLimitationOverflow()
  {
    // The count to drop is m_iPointCount - m_iPointCountLimit; for example, 10500 points with a
    // limit of 10000 give 500.
    DeleteOldDataBlocks(double.NaN, m_iPointCount - m_iPointCountLimit, true);
  }

  #region Data cursor
  PointDouble2D IDataCursor<PointDouble2D>.GetNearestDataPoint(Arction.RenderingDefinitions.PointFloat point, DataCursor.DataCursor dataCursor, out Arction.RenderingDefinitions.PointFloat NearestCoord, out float distance)
  {
    distance = float.MaxValue;

    // Disabled tracking, a hidden series or no data all give NaN results, and distance stays at
    // float.MaxValue.
    if (((m_bEnableCursorTracking == false) || (m_bVisible == false)) || (m_iPointCount < 1))
    {
      NearestCoord = new Arction.RenderingDefinitions.PointFloat(float.NaN, float.NaN);
      return new PointDouble2D(double.NaN, double.NaN);
    }

    // A cursor X outside every X-axis segment has no nearest point.
    int iXSegment = this.m_hAxisX.CoordToSegment(point.X);
    if (iXSegment < 0)
    {
      NearestCoord = new Arction.RenderingDefinitions.PointFloat(float.NaN, float.NaN);
      return new PointDouble2D(double.NaN, double.NaN);
    }

    m_hAxisY.GetGraphSegmentTopAndHeight(out float top, out float height);

    RectangleRD segmentRect = this.m_hAxisX.SegmentToLocation((int)point.X, (int)point.Y, iXSegment, true).Bounds;
    // Y limiting applies if either the enum setting or the m_bLimitYToStackSegment flag asks for
    // it.
    bool limitY = this.m_eLimitYToSegment != LimitYToSegment.None || this.m_bLimitYToStackSegment == true;
    if (limitY)
    {
      segmentRect.Y = top;
      segmentRect.Height = height;
    }

    // X value corresponding to mouse point (for test mouse point to graph area)
    this.m_hAxisX.CoordToValue((int)point.X, out _, false);


    ViewXY hViewXY = this.m_hViewXY as ViewXY;

    float nearestDistance = float.MaxValue;
    PointDouble2D nearestLocation = new PointDouble2D(double.NaN, double.NaN);
    Arction.RenderingDefinitions.PointFloat nearestSCoord = new Arction.RenderingDefinitions.PointFloat(float.NaN, float.NaN);
    // Snap mode scans every point by squared screen distance; the open-ended loop ends when
    // GetPoint fails past the last point.
    if (dataCursor.m_bSnapToNearestDataPoint)
    {
      int blockIndex = this.m_iBlockFirst;
      int blockPointCount = m_aBlockPointCount[blockIndex];

      for (int iDataPoint = 0; ; iDataPoint++)
      {
        if (!this.GetPoint(iDataPoint, ref blockIndex, ref blockPointCount, out PointDouble2D pDataPoint))
          break;

        Arction.RenderingDefinitions.PointFloat pDataPointScreen = hViewXY.GraphToScreen(pDataPoint.X, pDataPoint.Y, top, height,  this.m_hAxisX, this.m_hAxisY);
        float squaredTmp = MathRoutines.PointSquaredDistance(pDataPointScreen, point);
        if (squaredTmp < nearestDistance)
        {
          nearestDistance = squaredTmp;
          nearestLocation = pDataPoint;
          nearestSCoord = pDataPointScreen;
        }
      }

      NearestCoord = nearestSCoord;
      return nearestLocation;
    }
    else
    {
      // Without snapping, the nearest position may lie anywhere along a segment, not only on a
      // data point.
      SegmentRect segRect = this.m_hAxisX.SegmentToLocation((int)point.X, (int)point.Y, iXSegment, false);
      if (segRect == null || this.m_iPointCount < 1)
      {
        NearestCoord = new Arction.RenderingDefinitions.PointFloat(float.NaN, float.NaN);
        return new PointDouble2D(double.NaN, double.NaN);
      }

      int blockIndex = this.m_iBlockFirst;
      int blockPointCount = m_aBlockPointCount[blockIndex];

      int iCount = this.m_iPointCount - 1;
      if (this.GetPoint(0, ref blockIndex, ref blockPointCount, out PointDouble2D pLast))
      {
        double xLast = pLast.X;
        double yLast = pLast.Y;

        // Tests each consecutive pair, from (0, 1) to (n - 2, n - 1).
        // UpdateNearestPointOnLineSegment updates the running nearest distance, screen coordinate
        // and location through its ref parameters.
        for (int iDataPoint = 1; iDataPoint <= iCount; ++iDataPoint)
        {
          if (!this.GetPoint(iDataPoint, ref blockIndex, ref blockPointCount, out PointDouble2D pDataPoint))
            break;

          double xCurr = pDataPoint.X;
          double yCurr = pDataPoint.Y;

          UpdateNearestPointOnLineSegment(point, ref nearestDistance, ref nearestSCoord, ref nearestLocation, xLast, yLast, xCurr, yCurr, segRect, limitY, out _, false);

          xLast = xCurr;
          yLast = yCurr;
        }
      }

      NearestCoord = nearestSCoord;
      return nearestLocation;
    }
  }
  #endregion
}
