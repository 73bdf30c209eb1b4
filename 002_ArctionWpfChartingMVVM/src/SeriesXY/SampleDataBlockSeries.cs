/*
 * Stores evenly spaced samples in a ring of float blocks and keeps no x values: sample i sits at
 * m_dFirstSampleTimeStamp + i / m_dSamplingFrequency. The dependency properties feed those two
 * fields, and the sample storage, through static change callbacks, which also recompute the x
 * range and call NotifyChanged. Sample reads go through TryGetSampleValue with a block/blockStart
 * cursor passed by ref, so a caller reading consecutive indices continues from the block it
 * reached last time. Queries such as min/max, solving y at x, nearest sample, trigger seek and CSV
 * load/save turn x into an index by subtracting the first time stamp and multiplying by the
 * frequency. The rendering overrides give the renderer either the raw sample blocks or stacked
 * values, with x scale and offset derived from the frequency.
 */
using Arction.RenderingDefinitions;
using Arction.RenderingEngine;
using Arction.Wpf.ChartingMVVM.Axes;
using Arction.Wpf.ChartingMVVM.Views.ViewXY;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Runtime.CompilerServices;
using System.Windows;

#pragma warning disable CS1584, CS1658, CS1569, CS3021, CA1401, CA1416, CA9904, CA9908
namespace Arction.Wpf.ChartingMVVM.SeriesXY
{
    /// <summary>
    /// Each block item of BlockSeriesBase is a float[] here, and m_arraySamples holds one such
    /// array per reserved block slot.
    /// </summary>
    [Serializable]
    [Description("Block sample data series class.")]
    public class SampleDataBlockSeries : BlockSeriesBase<float[]>, ILevelTriggable, ISingleLineSeriesSolveResultReturningSeries, IDataReader, IRealtimeShiftable, ITrackable
    {
        /// <summary>
        /// Default for SamplingFrequencyProperty, so a new series has one sample per x unit.
        /// </summary>
        private const double cdSamplingFreq = 1d;

        /// <summary>
        /// Field copy of FirstSampleTimeStamp that every x/index conversion reads. The property
        /// callback writes it, and OnSamplesDropped and LoadFromCSV also write it directly.
        /// </summary>
        internal double m_dFirstSampleTimeStamp = 1d;

        /// <summary>
        /// Field copy of SamplingFrequency, used as the divisor for index-to-x and the multiplier
        /// for x-to-index. At 1000 Hz, index 500 lies 0.5 x units after the first stamp.
        /// </summary>
        internal double m_dSamplingFrequency = 1d;

        [Description("Gets or sets sampling frequency, in Hz. (sample interval is 1/SamplingFrequency). This is a dependency property.")]
        [DefaultValue(typeof(double), "1")]
        public double SamplingFrequency
        {
            get { return (double)GetValue(SamplingFrequencyProperty); }
            set { SetValue(SamplingFrequencyProperty, value); }
        }

        [Description("Gets or sets first sample time stamp, usually 1/SamplingFrequency. This is a dependency property.")]
        public double FirstSampleTimeStamp
        {
            get { return (double)GetValue(FirstSampleTimeStampProperty); }
            set { SetValue(FirstSampleTimeStampProperty, value); }
        }

        /// <summary>
        /// Write-only; OnSamplesChanged replaces the whole block storage with the assigned jagged
        /// array.
        /// </summary>
        [Description("Sets series samples. This is a dependency property.")]
        public float[][] Samples { set { SetValue(SamplesProperty, value); } }

        /// <summary>
        /// Updated by UpdatePointCount and OnSamplesChanged from m_iSampleCount; it is never
        /// written by callers.
        /// </summary>
        [Description("Gets added sample count.")]
        public int PointCount { get { return (int)GetValue(PointCountProperty); } }

        [Description("Gets or sets line y-axis segment rendering style. This is a dependency property.")]
        public LimitYToSegment LimitYToStackSegment
        {
            get { return (LimitYToSegment)GetValue(LimitYToStackSegmentProperty); }
            set { SetValue(LimitYToStackSegmentProperty, value); }
        }

        public SampleDataBlockSeries()
        {
        }

        public SampleDataBlockSeries(ViewXY owner, AxisX axisX, AxisY axisY)
            : base(owner, axisX, axisY)
        {
        }

        /// <summary>
        /// SetCurrentValue stores the colour and marker list in their dependency properties without
        /// replacing any binding or style that supplies those values, unlike SetValue.
        /// </summary>
        protected override void Construct()
        {
            base.Construct();

            SetCurrentValue(ColorProperty, m_colorRef);

            SetCurrentValue(SeriesEventMarkersProperty, m_listSeriesEventMarkers);
        }

        /// <summary>
        /// Freezable needs this factory to create the blank instance that a clone is copied into.
        /// </summary>
        protected override Freezable CreateInstanceCore()
        {
            return new SampleDataBlockSeries();
        }

        public int AddSamples(float[] samples, bool invalidateChart)
        {
            return AddSamplesInternal(samples, invalidateChart);
        }

        /// <summary>
        /// Starts the cursor at the first live block and its stored start index, then resolves the
        /// sample. An index past the sample count throws instead of returning a NaN point.
        /// </summary>
        public PointDouble2D this[int index]
        {
            get
            {
                int block = m_iFirstBlock;
                int blockStart = m_arrayBlockStart[block];
                PointDouble2D result;
                if (GetPointAtIndex(index, ref block, ref blockStart, out result))
                {
                    return result;
                }
                throw new IndexOutOfRangeException(string.Format(StringTable.Get(35363), index));
            }
        }

        /// <summary>
        /// Mirrors the internal sample count into the read-only PointCount dependency property.
        /// </summary>
        internal override void UpdatePointCount()
        {
            SetValue(PointCountProperty, m_iSampleCount);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        internal override int GetBlockLength(int block)
        {
            // For a one-dimensional array, GetLength(0) equals Length.
            return m_arraySamples[block].GetLength(0);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        internal override double GetBlockValue(int block, int indexInBlock)
        {
            return m_arraySamples[block][indexInBlock];
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        internal override PointDouble2D GetBlockPoint(int block, int indexInBlock)
        {
            // The block start plus the position inside the block gives the series-wide index, and
            // the x value is computed from that index. For example, block start 200 and position 5
            // give index 205.
            return new PointDouble2D(GetXAtIndex(m_arrayBlockStart[block] + indexInBlock), GetBlockValue(block, indexInBlock));
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        internal override int GetItemLength(float[] item)
        {
            // A null item counts as zero samples, so callers can pass null without a special case.
            if (item == null)
            {
                return 0;
            }
            return item.Length;
        }

        internal override void CreateBlockArrays()
        {
            base.CreateBlockArrays();
            // The base class allocates its own block arrays first; this adds one sample-array slot
            // per reserved block, indexed in the same way as m_arrayBlockStart.
            m_arraySamples = new float[m_iBlockReserve][];
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        internal override double GetXAtIndex(int index)
        {
            // Dividing the int index by a double gives a fractional result. With a first stamp of
            // 1 and 2 Hz, index 4 gives 1 + 4 / 2 = 3.
            return m_dFirstSampleTimeStamp + (index / m_dSamplingFrequency);
        }

        internal override void UpdateLineColor(double xMin, double xMax, int seriesIndex)
        {
            _ = m_renderOwner;
            if (IsHighlighted())
            {
                if (m_mouseHighlight == Highlight.Blink)
                {
                    _ = m_chart.Palette;
                    return;
                }
                ExtensionsClass.ToColorRD(DefaultColors.SeriesStyleColor);
            }
        }

        /// <summary>
        /// Before the first stamp, the result is index 0 with the cursor at the first block. Past
        /// the end, it clamps to the last index. Otherwise it locates the block that holds the
        /// index, and returns -1 if that fails. With a first stamp of 0 and 10 Hz, x = 0.37
        /// truncates to index 3.
        /// </summary>
        internal override int FindSampleIndexAtX(double x, out int block, out int blockStart)
        {
            block = m_iFirstBlock;
            blockStart = 0;
            if (x < m_dFirstSampleTimeStamp)
            {
                return 0;
            }
            int index = (int)((x - m_dFirstSampleTimeStamp) * m_dSamplingFrequency);
            // With zero samples the clamp is skipped, so the lookup below decides the result.
            if (0 < m_iSampleCount && m_iSampleCount <= index)
            {
                return m_iSampleCount - 1;
            }
            if (LocateSampleBlock(index, out block, out blockStart))
            {
                return index;
            }
            return -1;
        }

        /// <summary>
        /// On failure the point is (NaN, NaN) and the result is false, so callers can either test
        /// the result or pass the NaN along.
        /// </summary>
        internal override bool GetPointAtIndex(int index, ref int block, ref int blockStart, out PointDouble2D point)
        {
            double value;
            if (TryGetSampleValue(index, ref block, ref blockStart, out value))
            {
                point = new PointDouble2D(GetXAtIndex(index), value);
                return true;
            }
            point = new PointDouble2D(double.NaN, double.NaN);
            return false;
        }

        /// <summary>
        /// The same formula as GetXAtIndex, exposed through the IDataReader interface.
        /// </summary>
        double IDataReader.GetSampleTimeAtIndex(int index)
        {
            return m_dFirstSampleTimeStamp + (index / m_dSamplingFrequency);
        }

        /// <summary>
        /// The success result of the lookup is ignored; only the value is returned.
        /// </summary>
        double IDataReader.GetSampleAtIndex(int index)
        {
            double value;
            GetSampleValue(index, out value);
            return value;
        }

        int IDataReader.GetSampleCount()
        {
            return m_iSampleCount;
        }

        /// <summary>
        /// Maps sample values to normalized device y, where +1 is the top of the chart. In
        /// stack-segment mode the base transform is used. Otherwise the axis segment's pixel top
        /// and height, and the axis minimum and maximum, define the mapping ndc = offset + sample *
        /// scale.
        /// </summary>
        internal override void GetYTransform(out float offset, out float scale)
        {
            if (m_bLimitYToStackSegment)
            {
                base.GetYTransform(out offset, out scale);
                return;
            }
            AxisY axisY = m_axisY;
            float graphTop, graphHeight;
            axisY.GetGraphSegmentTopAndHeight(out graphTop, out graphHeight);
            double min = axisY.Minimum;
            double max = axisY.Maximum;
            // A height below one pixel is clamped to 1 so the scale never becomes zero.
            if (graphHeight < 1f) graphHeight = 1f;
            float heightRatio = graphHeight / m_chart.ChartHeight;
            // Example: chart height 400, graph top 0, graph height 400, axis 0..10 gives scale 2 *
            // 1 / 10 = 0.2.
            scale = 2f * (float)(heightRatio / (max - min));
            float value = graphTop;
            // On a reversed axis the minimum maps to the segment top, so the scale is negated and
            // the anchor stays at graphTop. Otherwise the anchor moves to the segment bottom.
            if (axisY.m_bReversed) scale = -scale;
            else value += graphHeight;

            // The anchor pixel becomes 1 - 2 * anchor / ChartHeight, and the series offset shifts
            // the minimum. In the example, offset = 1 - 2 - 0 = -1, so sample 0 maps to -1 and
            // sample 10 maps to +1.
            offset = 1f - (value / m_chart.ChartHeight * 2f) - (float)(min - m_dOffset) * scale;
        }

        /// <summary>
        /// The renderer steps by sample index, so the per-x-unit scale 2 * widthRatio / axisRange
        /// is divided by the frequency. With widthRatio 1, range 10 and 1000 Hz, the scale is
        /// 0.0002 per sample, and 10000 samples span the full 2 units.
        /// </summary>
        internal override float GetXScale(float widthRatio, double axisRange, float graphWidth)
        {
            return 2f * (float)(widthRatio / axisRange / m_dSamplingFrequency);
        }

        internal override float GetXOffset(float chartWidth, float graphWidth, float graphLeft, double firstX, double axisMinimum, double axisMaximum, float xScale)
        {
            // The left edge of the graph in device coordinates, plus the distance from the axis
            // minimum to firstX. That distance is converted to a sample count by the frequency and
            // then to device units by xScale.
            return -1f + (graphLeft / chartWidth * 2f) + (float)((firstX - axisMinimum) * m_dSamplingFrequency * xScale);
        }

        /// <summary>
        /// x before the first stamp keeps the stored search index. Stacked data uses the base rule.
        /// Otherwise the search starts at index 0.
        /// </summary>
        internal override int GetSearchStartIndex(double x)
        {
            if (x < m_dFirstSampleTimeStamp)
            {
                return m_iSearchStartIndex;
            }
            if (m_stackedValues != null)
            {
                return base.GetSearchStartIndex(x);
            }
            return 0;
        }

        /// <summary>
        /// Gives the number of samples per pixel. A 10-unit span at 1000 Hz over 500 pixels gives
        /// 20. The integer part is stored in m_iSearchIndex, which CollectMinMaxPoints uses as its
        /// step length.
        /// </summary>
        internal override double GetSampleStep(double xStart, double xEnd, float width)
        {
            double step = (xEnd - xStart) * m_dSamplingFrequency / width;
            int stepInt = (int)step;
            if (stepInt != m_iSearchIndex)
            {
                m_iSearchIndex = stepInt;
            }
            return step;
        }

        /// <summary>
        /// Throws once the series is disposed, and narrows the value read by GetSampleValue to
        /// float.
        /// </summary>
        public float GetSampleAtIndex(int index)
        {
            if (m_isDisposed) throw new ObjectDisposedException(StringTable.Get(35332), StringTable.Get(35358));
            double value;
            GetSampleValue(index, out value);
            return (float)value;
        }

        /// <summary>
        /// Returns -1 for an empty series or when x lies after the last sample. Otherwise it
        /// truncates x to an index clamped to 0..count-1. With a first stamp of 0, 10 Hz and 100
        /// samples, x = -2 gives 0, x = 5.55 gives 55, and x = 9.95 gives 99.
        /// </summary>
        private int GetStartIndexAtX(double x)
        {
            int index = 0;
            if (m_iSampleCount == 0)
            {
                return -1;
            }

            if (m_dFirstSampleTimeStamp + ((m_iSampleCount - 1) / m_dSamplingFrequency) < x)
            {
                return -1;
            }

            index = (int)((x - m_dFirstSampleTimeStamp) * m_dSamplingFrequency);
            if (index < 0)
            {
                return 0;
            }
            if (index >= m_iSampleCount - 1)
            {
                return m_iSampleCount - 1;
            }
            return index;
        }

        /// <summary>
        /// Runs under m_lockSearch so the storage is read consistently, and throws if an auto reset
        /// was recorded. The start index is truncated from seekStartX. A start before the first
        /// sample, or one whose block cannot be located, returns false with trigPosX at 0.
        /// </summary>
        public bool SeekTriggerPos(out double trigPosX, double trigLevel, double seekStartX, double seekEndX, TriggeringEdge edge)
        {
            if (m_isDisposed) throw new ObjectDisposedException(StringTable.Get(35521), StringTable.Get(35547));
            trigPosX = 0;
            lock (m_lockSearch)
            {
                if (m_bAutoResetOccurred)
                {
                    throw new Exception(StringTable.Get(35456) + m_sAutoResetExceptionMessage);
                }
                int startIndex = (int)((seekStartX - m_dFirstSampleTimeStamp) * m_dSamplingFrequency);
                if (startIndex < 0)
                {
                    return false;
                }
                int block, blockStart;
                if (LocateSampleBlock(startIndex, out block, out blockStart))
                {
                    return SeekTriggerInBlocks(out trigPosX, startIndex, block, trigLevel, seekStartX, seekEndX, edge);
                }
            }
            return false;
        }

        /// <summary>
        /// GetIndexAtX maps any x at or before the first stamp to index 0, and the index is not
        /// clamped to the sample count.
        /// </summary>
        public void DeleteSamplesBeforeX(double xValue, bool compactMemory = true)
        {
            DeleteSamplesBefore(xValue, GetIndexAtX(xValue), compactMemory);
        }

        /// <summary>
        /// Scans indices from the start index up to the start index plus the range length in
        /// samples, capped at the last sample. The range length is (xRangeMax - xRangeMin) *
        /// frequency. With a first stamp of 0, 10 Hz and range 1..2, it scans indices 10..20, which
        /// is 11 samples. The results are raw values with no m_dOffset added.
        /// </summary>
        public override bool GetMinMaxFromXRange(out double yMin, out double yMax, double xRangeMin, double xRangeMax, bool ignoreZeros)
        {
            if (m_isDisposed) throw new ObjectDisposedException(StringTable.Get(35625), StringTable.Get(35587));
            // A start past the last sample gives -1, which is set to the sample count so no
            // sample is scanned.
            int startIndex = GetStartIndexAtX(xRangeMin);
            if (startIndex < 0) startIndex = m_iSampleCount;

            // If nothing qualifies (an empty range, or all zeros with ignoreZeros), the outputs
            // stay at these sentinels and the method returns false.
            double min = double.MaxValue;
            double max = double.MinValue;
            {
                double d;
                // The product is cast to long so a large range times frequency cannot overflow the
                // int start index when the two are added.
                long loopCountRaw = startIndex + ((long)((xRangeMax - xRangeMin) * m_dSamplingFrequency));
                if (m_iSampleCount - 1 < loopCountRaw) loopCountRaw = m_iSampleCount - 1;
                int block = m_iFirstBlock;
                // One cursor serves the whole loop, so each lookup resumes from the block reached
                // by the previous one.
                int blockStart = 0;
                for (long i = startIndex; i <= loopCountRaw; ++i)
                {
                    if (TryGetSampleValue((int)i, ref block, ref blockStart, out d))
                    {
                        if (!ignoreZeros || d != 0)
                        {
                            if (d > max)
                            {
                                max = d;
                            }
                            if (d < min)
                            {
                                min = d;
                            }
                        }
                    }
                }
            }
            yMin = min;
            yMax = max;

            return min <= max;
        }

        /// <summary>
        /// Uses the same scan as GetMinMaxFromXRange but skips samples exactly equal to
        /// dIgnoreValue and adds m_dOffset to both results. It returns true in every case; when no
        /// sample qualifies, the outputs are the sentinels shifted by the offset.
        /// </summary>
        public bool GetMinMaxFromXRangeIgnoreValue(out double yMin, out double yMax, double xRangeMin, double xRangeMax, double dIgnoreValue)
        {
            if (m_isDisposed) throw new ObjectDisposedException(StringTable.Get(35827), StringTable.Get(35789));
            int startIndex = GetStartIndexAtX(xRangeMin);
            if (startIndex < 0) startIndex = m_iSampleCount;

            double min = double.MaxValue;
            double max = double.MinValue;
            {
                double d;
                long loopCountRaw = startIndex + ((long)((xRangeMax - xRangeMin) * m_dSamplingFrequency));
                if (m_iSampleCount - 1 < loopCountRaw) loopCountRaw = m_iSampleCount - 1;
                int block = m_iFirstBlock;
                int blockStart = 0;
                for (long i = startIndex; i <= loopCountRaw; ++i)
                {
                    if (TryGetSampleValue((int)i, ref block, ref blockStart, out d) && d != dIgnoreValue)
                    {
                        if (d > max)
                        {
                            max = d;
                        }
                        if (d < min)
                        {
                            min = d;
                        }
                    }
                }
            }
            yMin = min + m_dOffset;
            yMax = max + m_dOffset;

            return true;
        }

        /// <summary>
        /// Converts the x of the sample at m_iFirstSampleOffset to a screen coordinate. Without a
        /// chart or its render device it reports NaN and false. Success is judged against
        /// float.MaxValue on a normal axis and float.MinValue on a reversed one.
        /// </summary>
        internal bool GetFirstSampleCoord(AxisX axisX, out float coord)
        {
            if (m_chart == null || m_chart.m_rd == null)
            {
                coord = float.NaN;
                return false;
            }
            bool minIsLeft = !axisX.m_bReversed;
            double firstX = m_dFirstSampleTimeStamp + m_iFirstSampleOffset / m_dSamplingFrequency;
            coord = axisX.ValueToCoordEx(firstX, false, null);
            if (minIsLeft)
            {
                return coord < float.MaxValue;
            }
            return coord > float.MinValue;
        }

        /// <summary>
        /// The x of the last sample. With zero samples this evaluates to one sample interval before
        /// the first stamp.
        /// </summary>
        internal override void UpdateXMax()
        {
            m_xRange.XMax = m_dFirstSampleTimeStamp + ((m_iSampleCount - 1) / m_dSamplingFrequency);
        }

        /// <summary>
        /// Gives 0 for an empty series or any x at or before the first stamp. Otherwise it
        /// truncates, with no upper clamp.
        /// </summary>
        internal override int GetIndexAtX(double x)
        {
            int index = 0;
            if (m_dFirstSampleTimeStamp < x && m_iSampleCount > 0)
            {
                index = (int)((x - m_dFirstSampleTimeStamp) * m_dSamplingFrequency);
            }
            return index;
        }

        /// <summary>
        /// Moves the first stamp forward by the dropped count divided by the frequency, so the
        /// remaining samples keep their x. Dropping 250 samples at 100 Hz adds 2.5. The range is
        /// reset when the axis minimum now lies before the data, then refilled from the surviving
        /// samples.
        /// </summary>
        internal override void OnSamplesDropped(int droppedBlocks, int droppedSamples)
        {
            base.OnSamplesDropped(droppedBlocks, droppedSamples);

            m_dFirstSampleTimeStamp += droppedSamples / m_dSamplingFrequency;
            if (m_axisX != null && m_axisX.m_dMinimum < m_dFirstSampleTimeStamp)
            {
                m_xRange.Reset();
            }
            if (0 < m_iSampleCount)
            {
                m_xRange.XMin = m_dFirstSampleTimeStamp;
                m_xRange.XMax = m_dFirstSampleTimeStamp + ((m_iSampleCount - 1) / m_dSamplingFrequency);
            }
        }

        /// <summary>
        /// Walks forward from the cursor block, adding each block's length to blockStart, and wraps
        /// to slot 0 at m_iBlockReserve. A zero-length block marks the end of data. The index must
        /// not be below blockStart, because the walk never moves backward. With blocks of 100 and a
        /// cursor at (0, 0), index 250 is found in block 2 at position 50, and the cursor is left
        /// at block 2 with start 200.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        internal override bool TryGetSampleValue(int index, ref int block, ref int blockStart, out double value)
        {
            // An index at or beyond the count fails at once with value 0, before any block is
            // touched.
            if (m_iSampleCount <= index)
            {
                value = 0;
                return false;
            }

            int currentBlock = block;
            int blockLength = m_arraySamples[currentBlock].Length;
            while (0 < blockLength)
            {
                if (index < blockStart + blockLength)
                {
                    block = currentBlock;
                    value = m_arraySamples[currentBlock][index - blockStart];
                    return true;
                }
                blockStart += blockLength;
                ++currentBlock;
                if (m_iBlockReserve <= currentBlock)
                {
                    currentBlock = 0;
                }
                blockLength = m_arraySamples[currentBlock].Length;
            }

            value = 0;
            return false;
        }

        /// <summary>
        /// Reduces runs of m_iSearchIndex samples, roughly one pixel each, to their max and min
        /// with the indices where they occur, and emits each run through AddMinMaxPoints.
        /// m_iSampleCountWithCurrentStep and the consecutive-block cursor are fields, so a run that
        /// one call leaves unfinished continues in the next call. The result is true when at least
        /// one sample was consumed.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        internal override bool CollectMinMaxPoints(double maxX, ref int sampleIndex, ref int remainingSteps, ref bool dataEnded, int startIndex, int lineIndex, ref double maxValue, ref double minValue, ref int maxIndex, ref int minIndex)
        {
            double stepStartX = GetXAtIndex(sampleIndex);
            int stepSampleCount = m_iSampleCountWithCurrentStep;
            double stepEndX;
            // No run is pending, so a new run of m_iSearchIndex samples begins.
            if (stepSampleCount <= 0)
            {
                stepSampleCount = m_iSampleCountWithCurrentStep = m_iSearchIndex;
            }
            stepEndX = stepStartX;
            dataEnded = false;
            while (stepStartX <= maxX && sampleIndex < m_iSampleCount)
            {
                for (int i = 0; i < stepSampleCount; ++i)
                {
                    double value;
                    if (TryGetSampleValue(sampleIndex, ref m_iSampleConsecutiveBlock, ref m_iSampleConsecutiveBlockStartSamples, out value))
                    {
                        if (maxValue < value)
                        {
                            maxValue = value;
                            maxIndex = sampleIndex;
                        }
                        else if (value < minValue)
                        {
                            minValue = value;
                            minIndex = sampleIndex;
                        }

                        ++sampleIndex;
                        // Once the run's last sample is consumed, the run ends at that sample's x.
                        if (--m_iSampleCountWithCurrentStep == 0)
                        {
                            stepEndX = GetXAtIndex(sampleIndex - 1);
                            break;
                        }
                    }
                    else
                    {
                        // Data ran out. If nothing was consumed in this call it returns false at
                        // once; otherwise it breaks out so the partial run is still emitted.
                        dataEnded = true;
                        if (startIndex != sampleIndex) break;
                        return false;
                    }
                }
                // Each extreme is placed at the x of the sample where it occurred, not at the
                // run's edge.
                AddMinMaxPoints(ref remainingSteps, stepStartX, stepEndX, lineIndex, GetXAtIndex(maxIndex), maxValue, GetXAtIndex(minIndex), minValue, false);
                if (m_iSampleCountWithCurrentStep == 0)
                {
                    double nextValue;
                    // Seeds the next run with the following sample as both max and min, counts
                    // that sample as consumed, and records the remaining steps for the search
                    // state.
                    if (TryGetSampleValue(sampleIndex, ref m_iSampleConsecutiveBlock, ref m_iSampleConsecutiveBlockStartSamples, out nextValue))
                    {
                        maxValue = minValue = nextValue;
                        stepStartX = GetXAtIndex(sampleIndex);
                        maxIndex = minIndex = sampleIndex;
                        stepSampleCount = m_iSampleCountWithCurrentStep = m_iSearchIndex;
                        m_iSampleCountMinMaxSearch = remainingSteps;
                        ++sampleIndex;
                        continue;
                    }
                    dataEnded = true;
                    break;
                }
                --remainingSteps;
                if (dataEnded)
                {
                    break;
                }
            }
            return startIndex != sampleIndex;
        }

        /// <summary>
        /// After the base fill, stack-segment mode passes the stacked values and the normal mode
        /// passes the raw sample blocks by reference. All point-buffer slots for this series are
        /// cleared, so the renderer sees exactly one data source.
        /// </summary>
        internal override void FillRenderData(double xMin, double xMax, int firstIndex, int lastIndex, ref ColorRD[] colors, ref float[][] xValues, ref double[][,] stackedValues, ref float[][][] sampleBlocks, ref float[][][,] pointBlocks, ref double[][][,] doublePointBlocks, int lineCount, bool highlighted, MultiSeriesCommonProperties commonProperties, bool useDIP, int seriesIndex)
        {
            base.FillRenderData(xMin, xMax, firstIndex, lastIndex, ref colors, ref xValues, ref stackedValues, ref sampleBlocks, ref pointBlocks, ref doublePointBlocks, lineCount, highlighted, commonProperties, useDIP, seriesIndex);
            if (m_bLimitYToStackSegment)
            {
                stackedValues[seriesIndex] = m_stackedValues;
                sampleBlocks[seriesIndex] = null;
                pointBlocks[seriesIndex] = null;
                doublePointBlocks[seriesIndex] = null;
            }
            else
            {
                stackedValues[seriesIndex] = null;
                sampleBlocks[seriesIndex] = m_arraySamples;
                pointBlocks[seriesIndex] = null;
                doublePointBlocks[seriesIndex] = null;
            }

            // The series scale factor goes in column 0 of this series' row.
            commonProperties.AxisFactor[seriesIndex, 0] = m_fScaleFactor;
        }

        /// <summary>
        /// Takes a screen x coordinate and delegates to the internal solver.
        /// </summary>
        public LineSeriesCoordinateSolveResult SolveYCoordAtXCoord(float x, bool useDIP = false)
        {
            return SolveYCoordAtXCoordInternal(x, -1, useDIP);
        }

        /// <summary>
        /// Interpolates linearly between the two samples around x. With a first stamp of 0 and 10
        /// Hz, x = 0.34 gives dx 3.4, index 3 and fraction 0.4. If samples 3 and 4 are 2 and 4, y
        /// is 2 + 0.4 * 2 = 2.8 and the nearest index is 3, because the fraction is below 0.5.
        /// </summary>
        public override LineSeriesValueSolveResult SolveYValueAtXValue(double x)
        {
            if (m_isDisposed) throw new ObjectDisposedException(StringTable.Get(35714), StringTable.Get(35740));
            LineSeriesValueSolveResult result = new LineSeriesValueSolveResult
            {
                SolveStatus = LineSeriesSolveStatus.NoPointsFound,
                NearestX = double.NaN
            };

            // x outside the sampled span, an empty series or a missing x axis returns the
            // NoPointsFound result with NearestX NaN.
            if (m_axisX == null || m_iSampleCount < 1 || x < m_dFirstSampleTimeStamp || m_dFirstSampleTimeStamp + (m_iSampleCount - 1) / m_dSamplingFrequency < x) return result;

            lock (m_lockSearch)
            {
                if (m_bAutoResetOccurred)
                {
                    throw new Exception(StringTable.Get(34892) + m_sAutoResetExceptionMessage);
                }
                double dx = (x - m_dFirstSampleTimeStamp) * m_dSamplingFrequency;
                int index = (int)dx;
                double diff = dx - index;
                int coordAX = (int)m_axisX.ValueToCoord(m_dFirstSampleTimeStamp + (index / m_dSamplingFrequency), true);
                int coordBX = (int)m_axisX.ValueToCoord(m_dFirstSampleTimeStamp + ((index + 1.0) / m_dSamplingFrequency), true);
                double aY = float.MaxValue;
                // Interpolation runs only when the two neighbouring samples land on different
                // integer pixels; otherwise the value at the lower index is used as is.
                if (0f < Math.Abs(coordBX - coordAX))
                {
                    int index2 = index, index2p1 = index2 + 1;
                    if (0 <= index2 && index2p1 < m_iSampleCount)
                    {
                        int block = m_iFirstBlock;
                        int blockStart = m_arrayBlockStart[block];
                        // The second lookup reuses the cursor left by the first, so it starts in
                        // the right block.
                        TryGetSampleValue(index2, ref block, ref blockStart, out aY);
                        double bY;
                        TryGetSampleValue(index2p1, ref block, ref blockStart, out bY);

                        double bValueDiffAY = bY - aY;
                        result.NearestX = x;
                        if (diff < 0.5)
                        {
                            result.NearestDataPointIndex = index2;
                        }
                        else
                        {
                            result.NearestDataPointIndex = index2p1;
                        }
                        result.YMin = result.YMax = aY + (diff * bValueDiffAY);
                        result.SolveStatus = LineSeriesSolveStatus.OK;
                        return result;
                    }
                }
                // Reached when the neighbours share a pixel or x falls on the last sample, where
                // there is no index + 1.
                if (0 <= index && index < m_iSampleCount)
                {
                    // aY still holds the sentinel, so no sample has been read yet.
                    if (aY == float.MaxValue)
                    {
                        aY = GetSampleAtIndex(index);
                    }
                    result.NearestX = x;
                    result.NearestDataPointIndex = index;
                    result.YMin = result.YMax = aY;
                    result.SolveStatus = LineSeriesSolveStatus.OK;
                }
            }
            return result;
        }

        /// <summary>
        /// Checks every sample and keeps the smallest squared pixel distance. A strict comparison
        /// means a tie keeps the earliest index. Missing axes, chart or view return false with
        /// index -1.
        /// </summary>
        public override bool SolveNearestSampleByValue(double xValue, double yValue, out double nearestSampleXValue, out double nearestSampleYValue, out int nearestIndex)
        {
            if (m_isDisposed) throw new ObjectDisposedException(StringTable.Get(35062), StringTable.Get(35008));
            nearestIndex = -1;
            nearestSampleXValue = nearestSampleYValue = 0;

            int count = m_iSampleCount;

            if (m_axisX == null || m_axisY == null || m_chart == null || m_chart.m_viewXY == null) return false;
            // When both axes are linear, distances come from constant pixels-per-unit factors
            // instead of converting each sample to a coordinate.
            if (m_axisX.m_scaleType == ScaleType.Linear && m_axisY.m_scaleType == ScaleType.Linear)
            {
                float ySample;
                double nearest = double.MaxValue;
                double newerNearest;

                // Pixels per x unit across the plot width between the left and right margins.
                double xScale = (double)(m_chart.ChartWidth - m_chart.m_viewXY.m_margins.Left - m_chart.m_viewXY.m_margins.Right) / (m_axisX.m_dMaximum - m_axisX.m_dMinimum);
                float graphTop, graphHeight;
                m_axisY.GetGraphSegmentTopAndHeight(out graphTop, out graphHeight);
                double yScale = graphHeight / (m_axisY.m_dMaximum - m_axisY.m_dMinimum);
                for (int i = 0; i < count; ++i)
                {
                    double xDiff = (m_dFirstSampleTimeStamp + (i / m_dSamplingFrequency) - xValue) * xScale;
                    ySample = GetSampleAtIndex(i);
                    ySample = (float)((ySample - yValue) * yScale);

                    newerNearest = (xDiff * xDiff) + (ySample * ySample);
                    if (newerNearest < nearest)
                    {
                        nearest = newerNearest;
                        nearestIndex = i;
                    }
                }
            }
            else
            {
                // For non-linear scales each sample is converted through the axes, so distances
                // are measured in screen coordinates.
                float xCoord = m_axisX.ValueToCoord(xValue, true);
                float yCoord = m_axisY.ValueToCoordFast(yValue);

                float newerNearest;
                float nearest = float.MaxValue;
                float xDiff, yDiff, sampleXCoord, sample;
                for (int i = 0; i < count; ++i)
                {
                    sampleXCoord = m_axisX.ValueToCoord(m_dFirstSampleTimeStamp + (i / m_dSamplingFrequency), true);
                    sample = GetSampleAtIndex(i);
                    float sampleYCoord = m_axisY.ValueToCoordFast(sample);

                    xDiff = sampleXCoord - xCoord;
                    yDiff = sampleYCoord - yCoord;
                    newerNearest = (xDiff * xDiff) + (yDiff * yDiff);
                    if (newerNearest < nearest)
                    {
                        nearest = newerNearest;
                        nearestIndex = i;
                    }
                }
            }

            if (nearestIndex >= 0)
            {
                float value = GetSampleAtIndex(nearestIndex);
                nearestSampleYValue = value;
                nearestSampleXValue = m_dFirstSampleTimeStamp + (nearestIndex / m_dSamplingFrequency);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Reads lines of exactly two fields, x and y. Only the first and last x are used: the
        /// first becomes the first stamp, and the frequency is derived as (count - 1) / span, which
        /// treats the samples as evenly spaced. Ten lines spanning 0 to 4.5 give 9 / 4.5 = 2 Hz.
        /// </summary>
        public override bool LoadFromCSV(string file, SeparatorCSV separator)
        {
            if (m_isDisposed) throw new ObjectDisposedException(StringTable.Get(35002), StringTable.Get(34964));
            if (!ChartTools.CheckFileExists(file)) return false;
            char separatorChar;
            char decimalChar;
            ChartTools.GetSeparatorChars(separator, out separatorChar, out decimalChar);

            double firstTime = double.NegativeInfinity;
            bool firstTimeSet = false;
            double lastTime = 0;
            List<float> data = new List<float>();

            if (ChartTools.ReadCSVLines(file, separator, line =>
            {
                // A line without exactly two fields makes the callback return false.
                string[] xy = line.Split(separatorChar);
                if (xy.Length != 2)
                {
                    return false;
                }
                double X = ParseDouble(xy[0]);
                double Y = ParseDouble(xy[1]);
                lastTime = X;

                if (!firstTimeSet)
                {
                    firstTimeSet = true;
                    firstTime = X;
                }
                data.Add((float)Y);

                return true;
            }).Item1)
            {
                SetSamplesInternal(new float[][] { data.ToArray() }, false);
                // Assigns the fields directly rather than the dependency properties, so their
                // change callbacks do not run; the x maximum and point count are refreshed
                // explicitly instead.
                m_dFirstSampleTimeStamp = firstTime;
                m_dSamplingFrequency = (data.Count - 1) / (lastTime - m_dFirstSampleTimeStamp);
                UpdateXMax();
                UpdatePointCount();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Writes a header and then one line per sample, with each x recomputed from the index.
        /// With no samples the file is created empty, without a header, and the result is still
        /// true.
        /// </summary>
        public override bool SaveToCSV(string file, SeparatorCSV separator)
        {
            if (m_isDisposed) throw new ObjectDisposedException(StringTable.Get(35196), StringTable.Get(35158));
            float[][] samples = m_arraySamples;
            bool success = false;
            ChartTools.PrepareFileForWrite(file);
            using (StreamWriter writer = File.CreateText(file))
            {
                char segment, decimalChar;
                ChartTools.GetSeparatorChars(separator, out segment, out decimalChar);
                if (0 < m_iSampleCount)
                {
                    writer.WriteLine(StringTable.Get(35120) + segment.ToString() + StringTable.Get(35134));
                    string line;
                    double X;
                    // Reads blocks from the first live block in order and moves to the next block
                    // when one is used up, wrapping around the ring.
                    int blockInd = m_iFirstBlock, indexInBlock = 0;
                    // Walks the ring from the first live block.
                    for (int count = 0; count < m_iSampleCount; ++count)
                    {
                        X = m_dFirstSampleTimeStamp + (count / m_dSamplingFrequency);
                        line = string.Format(StringTable.Get(35132) + segment.ToString() + StringTable.Get(35128), ChartTools.FormatDouble(X, decimalChar), ChartTools.FormatFloat(samples[blockInd][indexInBlock], decimalChar));
                        ++indexInBlock;
                        if (samples[blockInd].Length <= indexInBlock)
                        {
                            indexInBlock = 0;
                            ++blockInd;
                            if (m_iBlockReserve <= blockInd)
                            {
                                blockInd = 0;
                            }
                        }
                        writer.WriteLine(line);
                    }
                }
                success = true;
            }
            return success;
        }

        [Description("The delegate to use for handlers that receive the OldDataDropped event.")]
        public delegate void OldDataDroppedEventHandler(object sender, OldDataDroppedSampleDataBlockSeriesEventArgs e);

        /// <summary>
        /// The event fires only when at least one handler is attached, with the existing minimum x
        /// and the cut-off x in its arguments.
        /// </summary>
        internal void OnOldDataDropped(double existingMinX, double droppedBeforeX)
        {
            if (OldDataDropped != null)
            {
                OldDataDroppedSampleDataBlockSeriesEventArgs args = new OldDataDroppedSampleDataBlockSeriesEventArgs
                {
                    DroppedBeforeX = droppedBeforeX,
                    ExistingDataPointMinX = existingMinX,
                    Series = this
                };
                OldDataDropped(this, args);
            }
        }

        /// <summary>
        /// The backing delegate field is excluded from serialization, so subscribers are not saved
        /// with the series.
        /// </summary>
        [field: NonSerialized]
        [Description("Occurs when old data samples have been dropped.")]
        public event OldDataDroppedEventHandler OldDataDropped;

        /// <summary>
        /// Returns false with both outputs at 0 for an empty series; otherwise it returns the x of
        /// the first and last samples.
        /// </summary>
        public override bool GetXMinMax(out double xMin, out double xMax)
        {
            if (m_isDisposed) throw new ObjectDisposedException(StringTable.Get(35076), StringTable.Get(35102));
            xMin = xMax = 0;
            if (m_iSampleCount < 1)
            {
                return false;
            }
            xMin = m_dFirstSampleTimeStamp;
            xMax = m_dFirstSampleTimeStamp + ((m_iSampleCount - 1) / m_dSamplingFrequency);

            return true;
        }

        /// <summary>
        /// Identifies the <see cref="SamplingFrequency"/> dependency property.
        /// </summary>
        /// <seealso cref="SamplingFrequency"/>
        public static readonly DependencyProperty SamplingFrequencyProperty = DependencyProperty.Register(StringTable.Get(35320), typeof(double), typeof(SampleDataBlockSeries), new PropertyMetadata(cdSamplingFreq, new PropertyChangedCallback(OnSamplingFrequencyChanged)));

        /// <summary>
        /// Identifies the <see cref="FirstSampleTimeStamp"/> dependency property.
        /// </summary>
        /// <seealso cref="FirstSampleTimeStamp"/>
        public static readonly DependencyProperty FirstSampleTimeStampProperty = DependencyProperty.Register(StringTable.Get(35286), typeof(double), typeof(SampleDataBlockSeries), new PropertyMetadata(1d, new PropertyChangedCallback(OnFirstSampleTimeStampChanged)));

        /// <summary>
        /// Identifies the <see cref="Samples"/> dependency property.
        /// </summary>
        /// <seealso cref="Samples"/>
        public static readonly DependencyProperty SamplesProperty = DependencyProperty.Register(StringTable.Get(35233), typeof(float[][]), typeof(SampleDataBlockSeries), new PropertyMetadata(null, new PropertyChangedCallback(OnSamplesChanged)));

        /// <summary>
        /// Identifies the <see cref="PointCount"/> dependency property.
        /// </summary>
        /// <seealso cref="PointCount"/>
        public static readonly DependencyProperty PointCountProperty = DependencyProperty.Register(StringTable.Get(35241), typeof(int), typeof(SampleDataBlockSeries), new PropertyMetadata(0));

        /// <summary>
        /// Identifies the <see cref="LimitYToStackSegment"/> dependency property.
        /// </summary>
        /// <seealso cref="LimitYToStackSegment"/>
        public static readonly DependencyProperty LimitYToStackSegmentProperty = DependencyProperty.Register(StringTable.Get(35262), typeof(LimitYToSegment), typeof(SampleDataBlockSeries), new PropertyMetadata(LimitYToSegment.None, new PropertyChangedCallback(OnLimitYToStackSegmentChanged)));

        /// <summary>
        /// An unchanged value returns early. Otherwise the field is updated and the x maximum is
        /// recomputed before the change is announced, because every x depends on the frequency.
        /// </summary>
        internal static void OnSamplingFrequencyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            SampleDataBlockSeries o = (SampleDataBlockSeries)d;
            double value = (double)e.NewValue;
            if (o.m_dSamplingFrequency == value) return;
            o.m_dSamplingFrequency = value;
            o.m_xRange.XMax = o.m_dFirstSampleTimeStamp + ((o.m_iSampleCount - 1) / o.m_dSamplingFrequency);
            o.NotifyChanged(32u, null);
        }

        /// <summary>
        /// A new first stamp shifts every x, so the x maximum is recomputed from the sample count
        /// and frequency.
        /// </summary>
        internal static void OnFirstSampleTimeStampChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            SampleDataBlockSeries o = (SampleDataBlockSeries)d;
            double value = (double)e.NewValue;
            if (o.m_dFirstSampleTimeStamp == value) return;
            o.m_dFirstSampleTimeStamp = value;
            o.m_xRange.XMax = o.m_dFirstSampleTimeStamp + ((o.m_iSampleCount - 1) / o.m_dSamplingFrequency);
            o.NotifyChanged(32u, null);
        }

        /// <summary>
        /// A reference comparison skips work when the same array is assigned again. Otherwise the
        /// storage is replaced, the x maximum recomputed, and PointCount refreshed with
        /// SetCurrentValue.
        /// </summary>
        internal static void OnSamplesChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            SampleDataBlockSeries o = (SampleDataBlockSeries)d;
            float[][] samples = (float[][])e.NewValue;
            if (o.m_arraySamples == samples) return;
            o.SetSamplesInternal(samples, false);
            o.m_xRange.XMax = o.m_dFirstSampleTimeStamp + ((o.m_iSampleCount - 1) / o.m_dSamplingFrequency);
            o.SetCurrentValue(PointCountProperty, o.m_iSampleCount);
            o.NotifyChanged(32u, null);
        }

        /// <summary>
        /// Stores the new mode in m_eLimitYToSegment and notifies only when it differs from the
        /// stored one.
        /// </summary>
        internal static void OnLimitYToStackSegmentChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            SampleDataBlockSeries o = d as SampleDataBlockSeries;
            LimitYToSegment limitY = (LimitYToSegment)e.NewValue;
            if (limitY == o.m_eLimitYToSegment) return;
            o.m_eLimitYToSegment = limitY;
            o.NotifyChanged(0u, null);
        }
    }
}
#pragma warning restore CS1584, CS1658, CS1569, CS3021, CA1401, CA1416, CA9904, CA9908
