/*
 * Holds a freeform XY line as a ring of double[N,2] blocks inherited from BlockSeriesBase, where
 * each row is one point with X in column 0 and Y in column 1. Data enters through AddPoints, which
 * appends one block, or through the Points setter, which replaces all blocks; an optional point
 * count limit then drops the oldest points through DropOldPoints. Reads go through TryGetPoint,
 * which walks blocks from m_iFirstBlock and wraps at m_iBlockCapacity, using block and blockStart
 * cursors held by the caller so that a scan in index order resumes where the last lookup stopped.
 * Min/max, nearest-sample, hit-test and data cursor queries scan points this way, while rendering
 * sets offset and scale in PrepareXTransform and then hands the raw blocks to the renderer in
 * FillRenderData. The shared state is m_aBlocks, m_iFirstBlock, m_aiBlockStartIndices,
 * m_iTotalPointCount and the m_statistics cache.
 */
namespace Arction.WinForms.Charting.SeriesXY
{
    using Arction.WinForms.Charting;
    using Arction.WinForms.Charting.Axes;
    using Arction.WinForms.Charting.DataCursor;
    using Arction.WinForms.Charting.Views.ViewXY;
    using System;
    using System.ComponentModel;
    using System.Runtime.CompilerServices;
    using System.Threading;

    /// <summary>
    /// Points are not assumed to be sorted by X, so the range, nearest-point and hit-test queries
    /// examine every stored point instead of searching by X.
    /// </summary>
    [Serializable, Description("Lite freeform line series. Uses arrays of points as input data: double[N,2]. Can be only used with Linear axis and DirectX11 engine.")]
    public class LiteFreeformLineSeries : BlockSeriesBase<double[,]>, IRealtimeShiftable, IDataCursor<PointDouble2D>
    {
        /// <summary>
        /// When true, AddPoints and the PointCountLimit setter trim the series toward
        /// m_iPointCountLimit.
        /// </summary>
        internal bool m_bPointCountLimitEnabled;
        /// <summary>
        /// Point count compared against m_iTotalPointCount after each AddPoints call while the
        /// limiter is enabled.
        /// </summary>
        internal int m_iPointCountLimit = 0x2710;
        /// <summary>
        /// Handlers are excluded from serialization; the event accessors replace this delegate
        /// field without locking.
        /// </summary>
        [NonSerialized]
        private OldDataDroppedEventHandler m_oldDataDropped;

        public LiteFreeformLineSeries() {}

        public LiteFreeformLineSeries(ViewXY owner, AxisX axisX, AxisY axisY) : base(owner, axisX, axisY) {}

        protected override void Construct()
        {
            base.Construct();
        }

        /// <summary>
        /// Appends data as one new block, trims if the limiter is on, and returns the point count
        /// left after trimming. Example: with limit 100 and 90 stored points, adding 30 gives 120,
        /// so the limiter asks the base to drop 20 old points.
        /// </summary>
        public int AddPoints(double[,] data, bool invalidateChart)
        {
            base.AddDataBlock(data, false);
            // The comparison is strict, so a count exactly equal to the limit is not trimmed.
            if (m_bPointCountLimitEnabled && (m_iPointCountLimit < m_iTotalPointCount))
            {
                this.ApplyPointCountLimit();
            }
            // When invalidateChart is false, no change notification is raised here.
            if (invalidateChart)
            {
                base.NotifySeriesChanged(this, this, 0, "");
            }
            return m_iTotalPointCount;
        }

        [Description("Occurs when old data samples have been dropped.")]
        public event OldDataDroppedEventHandler OldDataDropped
        {
            add
            {
                OldDataDroppedEventHandler previous;
                // Lock-free add: read the current delegate, build the combined one, and publish it
                // with CompareExchange only if the field still holds what was read.
                OldDataDroppedEventHandler current = this.m_oldDataDropped;
                do
                {
                    previous = current;
                    OldDataDroppedEventHandler combined = (OldDataDroppedEventHandler) Delegate.Combine(previous, value);
                    current = Interlocked.CompareExchange<OldDataDroppedEventHandler>(ref this.m_oldDataDropped, combined, previous);
                }
                while (current != previous);
            }
            remove
            {
                OldDataDroppedEventHandler previous;
                // Same compare-and-swap retry as the add accessor, but removing the handler from
                // the delegate list.
                OldDataDroppedEventHandler current = this.m_oldDataDropped;
                do
                {
                    previous = current;
                    OldDataDroppedEventHandler combined = (OldDataDroppedEventHandler) Delegate.Remove(previous, value);
                    current = Interlocked.CompareExchange<OldDataDroppedEventHandler>(ref this.m_oldDataDropped, combined, previous);
                }
                while (current != previous);
            }
        }

        /// <summary>
        /// Goes through the indexer, so an index at or beyond the point count throws
        /// IndexOutOfRangeException.
        /// </summary>
        public PointDouble2D GetPointAtIndex(int index)
        {
            return this[index];
        }

        internal override double SolveVisibleRange(double minimum, double maximum, float width)
        {
            // The result comes only from m_iVisibleIndexEnd; the range and width arguments are not
            // used. Example: m_iVisibleIndexEnd 500 gives 499.
            this.m_iLastVisibleIndex = this.m_iVisibleIndexEnd - 1;
            return this.m_iLastVisibleIndex;
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        internal override int GetBlockLength(int block)
        {
            // An empty block slot counts as length 0, which is what stops the block walk in
            // TryGetPoint.
            if (this.m_aBlocks[block] != null)
            {
                return this.m_aBlocks[block].GetLength(0);
            }
            return 0;
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        internal override double GetBlockY(int block, int index)
        {
            // Column 1 of a block row is Y; the index must lie inside the block.
            return this.m_aBlocks[block][index, 1];
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        internal override PointDouble2D GetBlockPoint(int block, int index)
        {
            // Builds the point from row index, column 0 as X and column 1 as Y.
            return new PointDouble2D(this.m_aBlocks[block][index, 0], this.m_aBlocks[block][index, 1]);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        internal override int GetDataLength(double[,] data)
        {
            if (data == null)
            {
                // A null data array counts as zero points.
                return 0;
            }
            return data.GetLength(0);
        }

        internal override void CreateBlockArrays()
        {
            // The base runs first, then the typed block array is sized to m_iBlockCapacity, the
            // same bound at which TryGetPoint wraps to slot 0.
            base.CreateBlockArrays();
            this.m_aBlocks = new double[this.m_iBlockCapacity][,];
        }

        internal override double GetXValueAtIndex(int index)
        {
            // Looks up the point by global index and returns only its X.
            return this.GetPointByIndex(index).X;
        }

        internal override void UpdateLineColors(double minimum, double maximum, int index)
        {
            base.UpdateLineColors(minimum, maximum, index);
            if (this.IsHighlighted())
            {
                // Under Blink highlighting the method returns right after the base color update.
                if (this.m_mouseHighlight == Arction.WinForms.Charting.Highlight.Blink)
                {
                    return;
                }
                ExtensionsClass.ToGradientFillRD(DefaultColors.SimpleHighlightGradient);
            }
        }

        /// <summary>
        /// Reports global index 0 at position 0 of the first block, whatever x is;
        /// SolveYValueAtXValue therefore starts from the series' first point.
        /// </summary>
        internal override int FindBlockAtValue(double x, out int block, out int indexInBlock)
        {
            block = this.m_iFirstBlock;
            indexInBlock = 0;
            return 0;
        }

        internal override float ValueToClipX(float viewportWidth, float widthRatio, float margin, double value, double axisMinimum, double axisRange, float reserved)
        {
            // Maps a data value to clip space, where -1 is the viewport's left edge and 1 its
            // right edge. Example: viewport 1000, margin 50, widthRatio 0.9, axis 0..10, value 5
            // gives -1 + 2*(0.05 + 0.5*0.9) = 0.
            return -1f + (float) (2d * (margin / viewportWidth + (value - axisMinimum) / axisRange * widthRatio));
        }

        /// <summary>
        /// Scans every point. If no point falls in the X range, or every Y there is zero while
        /// ignoreZeros is set, yMin stays double.MaxValue and yMax double.MinValue, and the method
        /// returns false.
        /// </summary>
        public override bool GetMinMaxFromXRange(out double yMin, out double yMax, double xRangeMin, double xRangeMax, bool ignoreZeros)
        {
            // A disposed series throws instead of reading released data.
            if (base.m_bDisposed)
            {
                throw new ObjectDisposedException(StringTable.Get(0x1EAC), StringTable.Get(0x1ED3));
            }
            double minimum = double.MaxValue;
            double maximum = double.MinValue;
            int block = this.m_iFirstBlock;
            // Seeds the cursor with the global start index of the first block, so index minus
            // blockStart is a position inside that block.
            int blockStart = this.m_aiBlockStartIndices[block];
            for (int i = 0; i < this.m_iTotalPointCount; i++)
            {
                PointDouble2D point;
                // The ref cursor carries over between iterations, so each lookup continues from
                // the previous point's block instead of walking from the start.
                if (this.TryGetPoint(i, ref block, ref blockStart, out point))
                {
                    double x = point.X;
                    if (xRangeMin <= x && x <= xRangeMax)
                    {
                        double y = point.Y;
                        // With ignoreZeros, Y values of exactly zero are skipped; a NaN Y fails
                        // both comparisons and never changes the result.
                        if (!ignoreZeros || y != 0d)
                        {
                            if (y > maximum)
                            {
                                maximum = y;
                            }
                            if (y < minimum)
                            {
                                minimum = y;
                            }
                        }
                    }
                }
            }
            yMin = minimum;
            yMax = maximum;
            return minimum <= maximum;
        }

        internal override bool TryGetPoint(int index, ref int block, ref int blockStart, out PointDouble2D point)
        {
            // Preset to NaN so every failed lookup still hands back a defined point.
            point = new PointDouble2D(double.NaN, double.NaN);
            // Indexes at or beyond the point count fail at once.
            if (this.m_iTotalPointCount <= index)
            {
                return false;
            }
            // Walks forward from the caller's block. index must not be below blockStart, or the
            // local index would be negative. Example: blocks of lengths 3 and 4 starting at 0;
            // index 5 fails 5<3, moves blockStart to 3, then 5<7 gives local index 2 in the second
            // block.
            int currentBlock = block;
            int length = this.GetBlockLength(currentBlock);
            while (0 < length)
            {
                if (index < blockStart + length)
                {
                    // block is written back only on success, but blockStart has already advanced
                    // through the ref, so both stay consistent for the caller's next lookup.
                    block = currentBlock;
                    point = this.GetBlockPoint(currentBlock, index - blockStart);
                    return true;
                }
                blockStart = blockStart + length;
                currentBlock++;
                // The blocks form a ring: after the last slot the walk continues at slot 0.
                if (this.m_iBlockCapacity <= currentBlock)
                {
                    currentBlock = 0;
                }
                // The loop ends when it reaches an empty slot, which returns false without finding
                // the point.
                length = this.GetBlockLength(currentBlock);
            }
            return false;
        }

        internal override void PrepareXTransform(double axisMinimum, double axisMaximum, bool reversed, out float offset, out float scale, bool useDIP)
        {
            // Cleared so FillRenderData passes the raw blocks instead of converted points.
            this.m_bUseConvertedPoints = false;
            // Fraction of the viewport width taken by the plot area.
            float widthRatio = this.m_renderData.PlotWidth / this.m_renderData.ViewportWidth;
            // Two clip units span the whole viewport, so this converts pixels to clip units.
            scale = 2f / this.m_renderData.ViewportWidth;
            float margin = this.m_renderData.MarginLeft;
            // For a reversed axis the margin is measured from the right edge and scale and ratio
            // are negated, so increasing X moves left.
            if (reversed)
            {
                margin = this.m_renderData.ViewportWidth - this.m_renderData.MarginRight;
                scale = -scale;
                widthRatio = -widthRatio;
            }
            // The offset is the clip X of the first stored point, so a block must exist in the
            // first slot.
            offset = this.ValueToClipX(this.m_renderData.ViewportWidth, widthRatio, margin, this.m_aBlocks[this.m_iFirstBlock][0, 0], axisMinimum, axisMaximum - axisMinimum, 0f);
            // Every stored point is rendered; no visible-range clipping is applied here.
            this.m_iRenderStartIndex = 0;
            this.m_iRenderEndIndex = this.m_iTotalPointCount;
        }

        internal override void FillRenderData(double minimum, double maximum, int firstIndex, int lastIndex, ref Arction.RenderingDefinitions.ColorRD[] colors, ref float[][] values, ref double[][,] points, ref float[][][] blockValues, ref float[][][,] blockPointsSingle, ref double[][][,] blockPointsDouble, int count, bool option, Arction.RenderingDefinitions.MultiSeriesCommonProperties commonProperties, bool extraOption, int seriesIndex)
        {
            // The base fills the shared per-series slots first, then this series overwrites its
            // own slot at seriesIndex.
            base.FillRenderData(minimum, maximum, firstIndex, lastIndex, ref colors, ref values, ref points, ref blockValues, ref blockPointsSingle, ref blockPointsDouble, count, option, commonProperties, extraOption, seriesIndex);
            if (this.m_bUseConvertedPoints)
            {
                // With converted points, the base's points entry stays and all block arrays are
                // cleared.
                blockValues[seriesIndex] = null;
                blockPointsSingle[seriesIndex] = null;
                blockPointsDouble[seriesIndex] = null;
            }
            else
            {
                points[seriesIndex] = null;
                blockValues[seriesIndex] = null;
                blockPointsSingle[seriesIndex] = null;
                // Otherwise the block array reference itself goes to the renderer, and the flat
                // points entry is cleared.
                blockPointsDouble[seriesIndex] = this.m_aBlocks;
            }
            // Tells the renderer which ring slot holds the oldest block.
            commonProperties.AllStartIndex[seriesIndex] = this.m_iFirstBlock;
            commonProperties.AxisFactor[seriesIndex, 0] = this.m_dXAxisFactor;
        }

        public override bool GetXMinMax(out double xMin, out double xMax)
        {
            if (0 < this.m_iTotalPointCount)
            {
                // Returns cached X extremes while the statistics stay marked valid.
                if (this.m_statistics.StatDataValid)
                {
                    xMin = this.m_statistics.XMin;
                    xMax = this.m_statistics.XMax;
                    return true;
                }
                int block = this.m_iFirstBlock;
                int blockStart = 0;
                PointDouble2D point;
                // Reads the first point to seed X and Y extremes before scanning the rest.
                this.TryGetPoint(0, ref block, ref blockStart, out point);
                xMin = point.X;
                xMax = point.X;
                double yMin = point.Y;
                double yMax = point.Y;
                for (int i = 1; i < this.m_iTotalPointCount; i++)
                {
                    // A failed lookup ends the scan early and keeps the extremes found so far.
                    if (!this.TryGetPoint(i, ref block, ref blockStart, out point))
                    {
                        break;
                    }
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
                this.m_statistics.XMin = xMin;
                this.m_statistics.XMax = xMax;
                // Y extremes are clamped to the Y axis's current range before being cached as
                // visible Y. Example: data -5..120 on an axis of 0..100 caches 0..100.
                if (yMin < this.m_yAxis.m_dMinimum)
                {
                    yMin = this.m_yAxis.m_dMinimum;
                }
                if (this.m_yAxis.m_dMaximum < yMax)
                {
                    yMax = this.m_yAxis.m_dMaximum;
                }
                this.m_statistics.VisibleYMin = yMin;
                this.m_statistics.VisibleYMax = yMax;
                // The next call returns the cached X values without rescanning.
                this.m_statistics.StatDataValid = true;
                return true;
            }
            // With no points both outputs are 0 and the result is false.
            xMin = xMax = 0d;
            return false;
        }

        internal void OnOldDataDropped(double existingMinX, double droppedBeforeX)
        {
            // The event fires only when at least one handler is attached.
            if (this.m_oldDataDropped != null)
            {
                OldDataDroppedLiteFreeFormLineSeriesEventArgs args = new OldDataDroppedLiteFreeFormLineSeriesEventArgs();
                args.DroppedBeforeX = droppedBeforeX;
                args.ExistingDataPointMinX = existingMinX;
                args.Series = this;
                this.m_oldDataDropped(this, args);
            }
        }

        public LineSeriesCoordinateSolveResult SolveYCoordAtXCoord(float x, bool useDIP = false)
        {
            // Converts a screen X to the line's Y through the base, passing -1 as its second
            // argument.
            return base.SolveYCoordAtXCoordInternal(x, -1, useDIP);
        }

        public override LineSeriesValueSolveResult SolveYValueAtXValue(double x)
        {
            if (base.m_bDisposed)
            {
                throw new ObjectDisposedException(StringTable.Get(0x1EE3), StringTable.Get(0x1E0A));
            }
            // The default result is NoPointsFound with NaN X; every early return below hands it
            // back unchanged.
            LineSeriesValueSolveResult result = default(LineSeriesValueSolveResult);
            result.SolveStatus = LineSeriesSolveStatus.NoPointsFound;
            result.NearestX = double.NaN;
            if (this.m_xAxis == null || this.m_iTotalPointCount < 1)
            {
                return result;
            }
            // Block reads below happen while m_syncRoot is held.
            lock (this.m_syncRoot)
            {
                if (this.m_bDataError)
                {
                    // A recorded data error is thrown with its stored message appended.
                    throw new Exception(StringTable.Get(0x1E5A) + this.m_strDataError);
                }
                // X before the first stored point's X finds nothing.
                if (x < this.m_aBlocks[this.m_iFirstBlock][0, 0])
                {
                    return result;
                }
                // Slot of the last used block, wrapped around the ring. Example: capacity 8, first
                // 6, 4 used gives 9, wrapped to 1.
                int lastBlock = this.m_iFirstBlock + this.m_iUsedBlockCount - 1;
                if (this.m_iBlockCapacity <= lastBlock)
                {
                    lastBlock -= this.m_iBlockCapacity;
                }
                // X beyond the last stored point's X finds nothing.
                if (this.m_aBlocks[lastBlock][this.m_aBlocks[lastBlock].GetLength(0) - 1, 0] < x)
                {
                    return result;
                }
                int block, indexInBlock;
                int index = this.FindBlockAtValue(x, out block, out indexInBlock);
                if (index < 0)
                {
                    return result;
                }
                PointDouble2D point = this.GetBlockPoint(block, indexInBlock);
                // An exact X match returns that point's Y directly.
                if (point.X == x)
                {
                    result.SolveStatus = LineSeriesSolveStatus.OK;
                    result.NearestX = point.X;
                    result.NearestDataPointIndex = index;
                    result.YMin = result.YMax = point.Y;
                    return result;
                }
                if (index + 1 < this.m_iTotalPointCount)
                {
                    PointDouble2D next = this.GetPointByIndex(index + 1);
                    // A NaN X in the next point marks a gap, so the current point's Y is returned
                    // without interpolation.
                    if (double.IsNaN(next.X))
                    {
                        result.SolveStatus = LineSeriesSolveStatus.OK;
                        result.NearestX = x;
                        result.NearestDataPointIndex = index;
                        result.YMin = result.YMax = point.Y;
                        return result;
                    }
                    double deltaX = next.X - point.X;
                    double deltaY = next.Y - point.Y;
                    result.NearestX = x;
                    // Ties go to the next point. Example: point X 2, next X 4, x 3 gives equal
                    // distances, so index+1 is reported.
                    if (Math.Abs(point.X - x) < Math.Abs(next.X - x))
                    {
                        result.NearestDataPointIndex = index;
                    }
                    else
                    {
                        result.NearestDataPointIndex = index + 1;
                    }
                    // Linear interpolation between the two points. Example: (2,10) to (4,20) at x
                    // 3 gives 10 + (1/2)*10 = 15.
                    result.YMin = result.YMax = point.Y + (x - point.X) / deltaX * deltaY;
                    result.SolveStatus = LineSeriesSolveStatus.OK;
                    return result;
                }
                // With no following point, the last point's own values are returned.
                result.SolveStatus = LineSeriesSolveStatus.OK;
                result.NearestX = point.X;
                result.NearestDataPointIndex = index;
                result.YMin = result.YMax = point.Y;
            }
            return result;
        }

        public override bool SolveNearestSampleByValue(double xValue, double yValue, out double nearestSampleXValue, out double nearestSampleYValue, out int nearestIndex)
        {
            int block = this.m_iFirstBlock;
            int blockStart = this.m_aiBlockStartIndices[block];
            double nearestDistance = double.MaxValue;
            nearestSampleXValue = nearestSampleYValue = double.NaN;
            nearestIndex = -1;
            for (int i = 0; i < this.m_iTotalPointCount; i++)
            {
                PointDouble2D point;
                if (!this.TryGetPoint(i, ref block, ref blockStart, out point))
                {
                    break;
                }
                // Squared distance in data units; dropping the square root keeps the same
                // ordering.
                double distance = (point.X - xValue) * (point.X - xValue) + (point.Y - yValue) * (point.Y - yValue);
                // The strict comparison keeps the first of several equally near points.
                if (distance < nearestDistance)
                {
                    nearestDistance = distance;
                    nearestSampleXValue = point.X;
                    nearestSampleYValue = point.Y;
                    nearestIndex = i;
                }
            }
            // False only when no point was read, with the outputs left NaN and -1.
            return 0 <= nearestIndex;
        }

        public override bool IsPositionOver(int x, int y, bool useDIP = true)
        {
            if (base.m_bDisposed)
            {
                throw new ObjectDisposedException(StringTable.Get(0x1DB1), StringTable.Get(0x1DA1));
            }
            if (useDIP)
            {
                // Only y is converted from DIP to pixels here.
                y = (int) DpiHelper.DipToPx((float) y, false);
            }
            double xValue;
            // Needs render data, both axes, an X inside the axis, and at least two points to form
            // a segment.
            if (this.m_renderData != null && this.m_xAxis != null && this.m_yAxis != null && this.m_xAxis.CoordToValue(x, out xValue, false, useDIP) && 1 < this.m_iTotalPointCount)
            {
                int block = this.m_iFirstBlock;
                int blockStart = 0;
                double yValue;
                this.m_yAxis.CoordToValue(y, out yValue, useDIP);
                float segmentTop, segmentHeight;
                this.m_yAxis.GetGraphSegmentTopAndHeight(out segmentTop, out segmentHeight);
                // The mouse position is rebuilt from data values into the same coordinate space as
                // the segment ends.
                PointFloat position = ExtensionsClass.ToPointFloat(this.m_renderData.m_viewXY.ConvertValuesToCoord(xValue, yValue, segmentTop, segmentHeight, this.m_xAxis, this.m_yAxis));
                PointDouble2D previous;
                double xAtZero;
                this.m_xAxis.CoordToValueRaw(0, out xAtZero, false);
                double xAtLineWidth;
                this.m_xAxis.CoordToValueRaw((int) this.m_dLineWidth + 2, out xAtLineWidth, false);
                // Tolerance is the data width of the line width plus 2 pixels; the absolute value
                // covers reversed axes. Example: line width 3 gives 5 pixels, or 10 units on a
                // 1000-unit axis drawn over 500 pixels.
                double xTolerance = xAtLineWidth - xAtZero;
                if (xTolerance < 0d)
                {
                    xTolerance = -xTolerance;
                }
                double yAtZero;
                this.m_yAxis.CoordToValueRaw(0f, out yAtZero);
                double yAtLineWidth;
                this.m_yAxis.CoordToValueRaw((int) this.m_dLineWidth + 2, out yAtLineWidth);
                double yTolerance = yAtLineWidth - yAtZero;
                if (yTolerance < 0d)
                {
                    yTolerance = -yTolerance;
                }
                if (this.TryGetPoint(0, ref block, ref blockStart, out previous))
                {
                    // Start point of the first segment, with the series Y offset applied as in
                    // drawing.
                    Arction.RenderingDefinitions.PointFloat start = this.m_renderData.m_viewXY.ConvertValuesToCoord(previous.X, previous.Y + this.m_dOffset, segmentTop, segmentHeight, this.m_xAxis, this.m_yAxis);
                    bool startValid = true;
                    double rangeXMin = previous.X;
                    double rangeYMin = previous.Y;
                    for (int i = 1; i < this.m_iTotalPointCount; i++)
                    {
                        PointDouble2D current;
                        this.TryGetPoint(i, ref block, ref blockStart, out current);
                        // The start is converted again only when the previous segment did not
                        // leave its end as the new start.
                        if (!startValid)
                        {
                            start = this.m_renderData.m_viewXY.ConvertValuesToCoord(previous.X, previous.Y + this.m_dOffset, segmentTop, segmentHeight, this.m_xAxis, this.m_yAxis);
                        }
                        startValid = false;
                        double rangeXMax = current.X;
                        double rangeYMax = current.Y;
                        // Orders the segment's X extent so the bounding-box test works for
                        // leftward segments too.
                        if (rangeXMax < rangeXMin)
                        {
                            Arction.RenderingEngine.Tools.Swap<double>(ref rangeXMin, ref rangeXMax);
                        }
                        // Bounding-box tests on X, then Y, skip the costlier distance check for
                        // segments far from the mouse.
                        if (rangeXMin - xTolerance <= xValue && xValue <= rangeXMax + xTolerance)
                        {
                            if (rangeYMax < rangeYMin)
                            {
                                Arction.RenderingEngine.Tools.Swap<double>(ref rangeYMin, ref rangeYMax);
                            }
                            if (rangeYMin - yTolerance + this.m_dOffset <= yValue && yValue <= rangeYMax + yTolerance + this.m_dOffset)
                            {
                                Arction.RenderingDefinitions.PointFloat end = this.m_renderData.m_viewXY.ConvertValuesToCoord(current.X, current.Y + this.m_dOffset, segmentTop, segmentHeight, this.m_xAxis, this.m_yAxis);
                                // A hit means the mouse lies within half the line width of the
                                // segment.
                                if (MathRoutines.PointDistanceFromLineSegment(ExtensionsClass.ToPointFloat(start), ExtensionsClass.ToPointFloat(end), position) < this.m_dLineWidth / 2d)
                                {
                                    return true;
                                }
                                start = end;
                                startValid = true;
                            }
                        }
                        // The current point becomes the start of the next segment.
                        rangeXMin = current.X;
                        rangeYMin = current.Y;
                        previous = current;
                    }
                }
            }
            return false;
        }

        private void ApplyPointCountLimit()
        {
            // Asks the base to drop the number of points by which the count exceeds the limit.
            base.DropOldPoints(double.NaN, this.m_iTotalPointCount - this.m_iPointCountLimit, true);
        }

        PointDouble2D IDataCursor<PointDouble2D>.GetNearestDataPoint(Arction.RenderingDefinitions.PointFloat cursorPosition, Arction.WinForms.Charting.DataCursor.DataCursor cursor, out Arction.RenderingDefinitions.PointFloat nearestCoord, out float distance)
        {
            distance = float.MaxValue;
            // Disabled cursor tracking, a hidden series or no points returns NaN with the maximum
            // distance.
            if (!this.m_bEnableCursorTracking || !this.m_bVisible || this.m_iTotalPointCount < 1)
            {
                nearestCoord = new Arction.RenderingDefinitions.PointFloat(float.NaN, float.NaN);
                return new PointDouble2D(double.NaN, double.NaN);
            }
            // A cursor outside every X axis segment returns NaN.
            int segmentIndex = this.m_xAxis.GetSegmentIndexAtCoord(cursorPosition.X);
            if (segmentIndex < 0)
            {
                nearestCoord = new Arction.RenderingDefinitions.PointFloat(float.NaN, float.NaN);
                return new PointDouble2D(double.NaN, double.NaN);
            }
            float segmentTop, segmentHeight;
            this.m_yAxis.GetGraphSegmentTopAndHeight(out segmentTop, out segmentHeight);
            // True when either Y limiting option is set; it is passed to the segment check below.
            bool limitY = this.m_eLimitYToSegment != LimitYToSegment.None || this.m_bLimitYToStackSegment;
            ViewXY view = this.m_owner as ViewXY;
            float nearestDistance = float.MaxValue;
            PointDouble2D nearestPoint = new PointDouble2D(double.NaN, double.NaN);
            Arction.RenderingDefinitions.PointFloat nearestPointCoord = new Arction.RenderingDefinitions.PointFloat(float.NaN, float.NaN);
            // Snap mode compares screen distance to every point and keeps the nearest; the loop
            // ends when TryGetPoint runs past the last point.
            if (cursor.m_bSnapToNearestDataPoint)
            {
                int index = 0;
                int block = this.m_iFirstBlock;
                int blockStart = this.m_aiBlockStartIndices[block];
                while (true)
                {
                    PointDouble2D point;
                    if (!this.TryGetPoint(index, ref block, ref blockStart, out point))
                    {
                        break;
                    }
                    Arction.RenderingDefinitions.PointFloat coord = view.ConvertValuesToCoord(point.X, point.Y, segmentTop, segmentHeight, this.m_xAxis, this.m_yAxis);
                    float pointDistance = MathRoutines.PointDistance(coord, cursorPosition);
                    if (pointDistance < nearestDistance)
                    {
                        nearestDistance = pointDistance;
                        nearestPoint = point;
                        nearestPointCoord = coord;
                    }
                    index++;
                }
            }
            else
            {
                // Line mode checks each consecutive segment; CheckLineSegmentNearest updates the
                // nearest distance, coordinate and point through its ref arguments.
                AxisSegmentHitInfo segmentInfo = this.m_xAxis.GetSegmentHitInfo((int) cursorPosition.X, (int) cursorPosition.Y, segmentIndex, false);
                if (segmentInfo == null || this.m_iTotalPointCount < 1)
                {
                    nearestCoord = new Arction.RenderingDefinitions.PointFloat(float.NaN, float.NaN);
                    return new PointDouble2D(double.NaN, double.NaN);
                }
                int block = this.m_iFirstBlock;
                int blockStart = this.m_aiBlockStartIndices[block];
                int lastIndex = this.m_iTotalPointCount - 1;
                PointDouble2D point;
                if (this.TryGetPoint(0, ref block, ref blockStart, out point))
                {
                    double x1 = point.X;
                    double y1 = point.Y;
                    for (int i = 1; i <= lastIndex; i++)
                    {
                        if (!this.TryGetPoint(i, ref block, ref blockStart, out point))
                        {
                            break;
                        }
                        double x2 = point.X;
                        double y2 = point.Y;
                        bool found;
                        base.CheckLineSegmentNearest(cursorPosition, ref nearestDistance, ref nearestPointCoord, ref nearestPoint, x1, y1, x2, y2, segmentInfo, limitY, out found, false);
                        x1 = x2;
                        y1 = y2;
                    }
                }
            }
            // If no point or segment qualified, both outputs keep their NaN defaults.
            nearestCoord = nearestPointCoord;
            return nearestPoint;
        }

        [Description("Series points.")]
        public double[][,] Points
        {
            set
            {
                if (base.m_bDisposed)
                {
                    throw new ObjectDisposedException(StringTable.Get(0x1DFC), StringTable.Get(0x1DE3));
                }
                // Replaces all stored blocks, then raises a change notification.
                base.SetDataBlocks(value, false);
                base.NotifySeriesChanged(this, this, 0x20, "");
            }
        }

        [Description("Added point count.")]
        public int PointCount
        {
            get
            {
                if (base.m_bDisposed)
                {
                    throw new ObjectDisposedException(StringTable.Get(0x1D04), StringTable.Get(0x1D2B));
                }
                // Count of points currently stored after any trimming.
                return this.m_iTotalPointCount;
            }
        }

        [Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
        public int ScrollModePointsKeepLevel => base.m_iScrollModePointsKeepLevel;

        [Description("Point count limit. Series will contain at least this amount of points, but will limit to higher count based on data blocks.")]
        public int PointCountLimit
        {
            get
            {
                if (base.m_bDisposed)
                {
                    throw new ObjectDisposedException(StringTable.Get(0x1D40), StringTable.Get(0x1D77));
                }
                return this.m_iPointCountLimit;
            }
            set
            {
                if (base.m_bDisposed)
                {
                    throw new ObjectDisposedException(StringTable.Get(0x1C81), StringTable.Get(0x1CA8));
                }
                // Only a changed value is stored and, while the limiter is on, applied
                // immediately; lowering it trims, raising it does not restore dropped points.
                if (value != this.m_iPointCountLimit)
                {
                    this.m_iPointCountLimit = value;
                    if (this.m_bPointCountLimitEnabled)
                    {
                        this.ApplyPointCountLimit();
                    }
                }
            }
        }

        [Description("Enable/disable point count limiter.")]
        public bool PointCountLimitEnabled
        {
            get
            {
                if (base.m_bDisposed)
                {
                    throw new ObjectDisposedException(StringTable.Get(0x1CC2), StringTable.Get(0x1CE9));
                }
                return this.m_bPointCountLimitEnabled;
            }
            set
            {
                if (base.m_bDisposed)
                {
                    throw new ObjectDisposedException(StringTable.Get(0x1C3A), StringTable.Get(0x1C21));
                }
                this.m_bPointCountLimitEnabled = value;
                // Enabling trims at once, and each set to true runs the trim again.
                if (this.m_bPointCountLimitEnabled)
                {
                    this.ApplyPointCountLimit();
                }
            }
        }

        [Description("Line rendering limit on y-axis.")]
        public LimitYToSegment LimitYToStackSegment
        {
            get
            {
                if (base.m_bDisposed)
                {
                    throw new ObjectDisposedException(StringTable.Get(0x1C72), StringTable.Get(0x399));
                }
                return base.m_eLimitYToSegment;
            }
            set
            {
                if (base.m_bDisposed)
                {
                    throw new ObjectDisposedException(StringTable.Get(0x3A8), StringTable.Get(0x3DF));
                }
                // A redraw notification is raised only when the value changes; GetNearestDataPoint
                // also reads this setting.
                if (value != base.m_eLimitYToSegment)
                {
                    base.m_eLimitYToSegment = value;
                    base.NotifySeriesChanged(this, this, 0, "");
                }
            }
        }

        public PointDouble2D this[int index]
        {
            get
            {
                // Starts the lookup at the first block's global start index and throws when the
                // index is past the stored points.
                int block = this.m_iFirstBlock;
                int blockStart = this.m_aiBlockStartIndices[block];
                if (this.TryGetPoint(index, ref block, ref blockStart, out PointDouble2D point))
                {
                    return point;
                }
                throw new IndexOutOfRangeException(string.Format(StringTable.Get(0x1E8D), index));
            }
        }

        [Description("The delegate to use for handlers that receive the OldDataDropped event.")]
        public delegate void OldDataDroppedEventHandler(object sender, OldDataDroppedLiteFreeFormLineSeriesEventArgs e);
    }
}
