/*
 * Stores a uniformly sampled signal as float arrays held in a ring of blocks from a generic
 * block-series base. It never stores X values: each sample's X is the first sample timestamp plus
 * its index divided by the sampling frequency. Samples arrive through AddSamples and are read back
 * by GetPoint, which walks the ring with a block cursor passed by reference, so a sequential scan
 * resumes where the previous lookup stopped. The same index arithmetic drives range min/max
 * queries, trigger seeking, Y-at-X and nearest-sample solving, CSV load and save, and the render
 * path. Removing old samples moves the first timestamp forward, so the remaining samples keep
 * their X positions, and most public members throw ObjectDisposedException once the series is
 * disposed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Arction.RenderingDefinitions;

namespace Arction.WinForms.Charting.SeriesXY
{
	[System.ComponentModel.Description("Block sample data series class.")]
	[System.Serializable()]
	public class SampleDataBlockSeries : Arction.WinForms.Charting.SeriesXY.BlockSeriesBase<float[]>, ILevelTriggable, ISingleLineSeriesSolveResultReturningSeries, IDataReader, IRealtimeShiftable, ITrackable {
		/// <summary>
		/// Default rate of one sample per X unit, so by default a sample's X is the first timestamp
		/// plus its index.
		/// </summary>
		const double cdSamplingFreq = 1.0;
		/// <summary>
		/// Samples per X unit. Every index-to-X conversion divides by it: at 1000, index 250 lies
		/// 0.25 after the first timestamp.
		/// </summary>
		internal double m_dSamplingFrequency = cdSamplingFreq;
		/// <summary>
		/// X of the sample at index 0 among the samples currently held; OnSamplesRemoved moves it
		/// forward as old samples go.
		/// </summary>
		internal double m_dFirstSampleTimeStamp;
		public SampleDataBlockSeries() : base() {
		}
		public SampleDataBlockSeries(Arction.WinForms.Charting.Views.ViewXY.ViewXY owner, Arction.WinForms.Charting.Axes.AxisX axisX, Arction.WinForms.Charting.Axes.AxisY axisY) : base(owner, axisX, axisY) {
		}
		protected override void Construct() {
			base.Construct();
		}
		/// <summary>
		/// Appends the whole array as one block through the base AddData and returns that call's
		/// result unchanged.
		/// </summary>
		public int AddSamples(float[] samples, bool invalidateChart) {
			return AddData(samples, invalidateChart);
		}
		public PointDouble2D this[int index] {
			get {
				// The lookup starts at the first live block slot, with the cursor set to that
				// block's starting sample index.
				int qInternalIndex = baseSampleInternalIndex;
				int nInternalBlockSampleIndex = blockBaseSampleInternalIndex[qInternalIndex];
				PointDouble2D point;
				if (GetPoint(index, ref qInternalIndex, ref nInternalBlockSampleIndex, out point))
					return point;
				else
					throw new System.IndexOutOfRangeException(string.Format("Given sample index {0} is out of range.", index));
			}
		}
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
		internal override int GetBlockLength(int internalBlockIndex) {
			return dataBlocks[internalBlockIndex].GetLength(0);
		}
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
		internal override double GetBlockValue(int internalIndex, int internalBlockIndex) {
			// The first argument selects the block slot and the second the position inside that
			// block.
			return dataBlocks[internalIndex][internalBlockIndex];
		}
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
		internal override PointDouble2D GetBlockPoint(int blockIndex, int indexInBlock) {
			// The X comes from the block's first global sample index plus the offset inside the
			// block, then goes through GetXAtIndex.
			return new PointDouble2D(
				GetXAtIndex(blockBaseSampleInternalIndex[blockIndex] + indexInBlock),
				GetBlockValue(blockIndex, indexInBlock));
		}
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
		internal override int GetItemLength(float[] point) {
			// A null block counts as zero samples.
			if (point == null)
				return 0;
			return point.Length;
		}
		internal override void CreateDataBlocks() {
			base.CreateDataBlocks();
			// Runs after the base has set blockCount and allocates only the ring slots; each slot
			// stays null until data is added.
			dataBlocks = new float[blockCount][];
		}
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
		internal override double GetXAtIndex(int dataPointIndex) {
			// Example: first timestamp 10 and frequency 100 give index 50 the X 10 + 50/100 =
			// 10.5.
			return m_dFirstSampleTimeStamp + dataPointIndex / m_dSamplingFrequency;
		}
		internal override void UpdateHighlightColor(double xMin, double xMax, int internalIndex) {
			ColorRD color = TransparentColor;
			if (IsHighlighted()) {
				if (m_mouseHighlight == Highlight.Blink) {
					bool blinkState = m_parent.m_blinkState;
					return;
				}
				color = ExtensionsClass.ToColorRD(DefaultColors.SimpleHighlightGradient);
			}
		}
		/// <summary>
		/// Timestamps before the first sample give 0 with the cursor on the first block. Otherwise
		/// the index is the truncated (t - t0) * f, e.g. t0 0, f 10, t 2.37 gives 23. Indexes past
		/// the end give the last index, leaving the outputs at their defaults. If Internal cannot
		/// map the index to a block, the result is -1.
		/// </summary>
		internal override int FindSampleIndex(double sampleTimestamp, out int outInternalIndex, out int outInternalBlockIndex) {
			outInternalIndex = baseSampleInternalIndex;
			outInternalBlockIndex = 0;
			if (sampleTimestamp < m_dFirstSampleTimeStamp)
				return 0;
			int sampleIndex = (int)((sampleTimestamp - m_dFirstSampleTimeStamp) * m_dSamplingFrequency);
			if (0 < pointCount && pointCount <= sampleIndex)
				return pointCount - 1;
			if (Internal(sampleIndex, out outInternalIndex, out outInternalBlockIndex) == false)
				return -1;
			return sampleIndex;
		}
		/// <summary>
		/// Wraps the scalar overload, adding the computed X. On failure the point is (NaN, NaN) and
		/// the result is false.
		/// </summary>
		internal override bool GetPoint(int pointIndex, ref int baseInternalIndex, ref int internalBlockIndex, out PointDouble2D point) {
			double val;
			if (GetPoint(pointIndex, ref baseInternalIndex, ref internalBlockIndex, out val)) {
				point = new PointDouble2D(GetXAtIndex(pointIndex), val);
				return true;
			}
			else {
				point = new PointDouble2D(double.NaN, double.NaN);
				return false;
			}
		}
		double IDataReader.GetDataSignalPoint(int pointIndex) {
			return m_dFirstSampleTimeStamp + pointIndex / m_dSamplingFrequency;
		}
		double IDataReader.GetDataSignalValue(int pointIndex) {
			double val;
			// The return value of GetValue is not checked, so the result is whatever GetValue
			// leaves in val.
			GetValue(pointIndex, out val);
			return val;
		}
		int IDataReader.GetDataCount() {
			return pointCount;
		}
		/// <summary>
		/// Maps Y values into the view's -1..1 device range. Example: view height 400, segment top
		/// 0, height 200, axis 0..10, no offset. This gives yHeight 0.5, gain 0.1, top 200 and
		/// offset 0, so a value of 10 lands at 1.0, the view top, and 0 at 0.0, its middle.
		/// </summary>
		internal override void GetOffsetAndGain(out float offset, out float gain) {
			if (m_bPercentOfScale) {
				base.GetOffsetAndGain(out offset, out gain);
				return;
			}
			else {
				float segmentTop = 0f, segmentHeight = 0f;
				m_axisY.GetGraphSegmentTopAndHeight(out segmentTop, out segmentHeight);
				double min = m_axisY.Minimum;
				double max = m_axisY.Maximum;
				// Segment height is clamped to at least one pixel before it is used to derive the
				// gain.
				if (segmentHeight < 1.0f)
					segmentHeight = 1.0f;
				float yHeight = segmentHeight / m_parent.ViewHeight;
				gain = 2 * (float)(yHeight / (max - min));
				float top = segmentTop;
				// A reversed axis flips the gain's sign and anchors at the segment top instead of
				// its bottom.
				if (m_axisY.m_bReversed)
					gain = -gain;
				else
					top = top + segmentHeight;
				offset = 1.0f - top / m_parent.ViewHeight * 2 - (float)(min - m_dOffset) * gain;
			}
		}
		internal override float GetXScale(float width, double xRange, float height) {
			// Twice the pixel distance between neighbouring samples: width 800, X range 10 and
			// frequency 100 give 2 * 80 / 100 = 1.6.
			return 2 * (float)((width / xRange) / m_dSamplingFrequency);
		}
		internal override float GetXOffset(float width, float height, float left, double xStart, double xMin, double xMax, float scale) {
			// -1 + left / width * 2 moves the origin to the plot's left edge. The sample count
			// between xMin and xStart, times the scale, then shifts it by the data start.
			return (-1.0f + left / width * 2 + (float)(((xStart - xMin) * m_dSamplingFrequency) * scale));
		}
		/// <summary>
		/// Before the first sample it returns the stored minimum-X index. Otherwise it uses the
		/// base lookup only when decimated samples exist, and 0 when they don't.
		/// </summary>
		internal override int GetFirstVisibleIndex(double recordTimestamp) {
			if (recordTimestamp < m_dFirstSampleTimeStamp)
				return baseInternalSampleIndexMinX;
			if (decimatedSamples != null)
				return base.GetFirstVisibleIndex(recordTimestamp);
			else
				return 0;
		}
		internal override double GetSamplesPerPixel(double xBegin, double xEnd, float subSampleWidthInPix) {
			// Example: an X span of 1 at 1000 Hz over 500 pixels gives 2.0 samples per pixel. The
			// truncated value is cached in pointSampleCountPerPixel as the batch size for
			// CollectPixelMinMax.
			double res = ((xEnd - xBegin) * m_dSamplingFrequency) / subSampleWidthInPix;
			int i = (int)res;
			if (i != pointSampleCountPerPixel)
				pointSampleCountPerPixel = i;
			return res;
		}
		public float GetSampleAtIndex(int index) {
			if (isDisposed)
				throw new System.ObjectDisposedException("", "GetSampleAtIndex() is called but series is already disposed.");
			double val;
			GetValue(index, out val);
			return (float)val;
		}
		/// <summary>
		/// Returns -1 for an empty series, clamps timestamps before the first sample to 0 and
		/// truncates the rest. Example: t0 0, f 10, five samples: 0.25 gives 2 and 0.5 gives -1.
		/// </summary>
		int getIndexAt(double sampleTimestamp) {
			int index = 0;
			if (pointCount == 0)
				return -1;
			// Timestamps after the last sample return -1. Callers then scan no samples.
			if (m_dFirstSampleTimeStamp + ((pointCount - 1) / m_dSamplingFrequency) < sampleTimestamp)
				return -1;
			index = (int)((sampleTimestamp - m_dFirstSampleTimeStamp) * m_dSamplingFrequency);
			if (index < 0)
				return 0;
			else
				if (index >= pointCount - 1)
				return pointCount - 1;
			else
				return index;
		}
		/// <summary>
		/// The start X becomes a sample index; an index before the first sample returns false with
		/// trigPosX 0. Under m_lockObject, Internal maps the index to its block before
		/// FindTriggerPosition scans for the level crossing.
		/// </summary>
		public bool SeekTriggerPos(out double trigPosX, double trigLevel, double seekStartX, double seekEndX, TriggeringEdge edge) {
			if (isDisposed)
				throw new System.ObjectDisposedException("", "SeekTriggerPos() is called but series is already disposed.");
			trigPosX = 0;
			lock (m_lockObject) {
				if (m_bDisposed)
					throw new System.Exception("Disposed already: " + Name);
				int startIndex = (int)((seekStartX - m_dFirstSampleTimeStamp) * m_dSamplingFrequency);
				if (startIndex < 0)
					return false;
				int internalIndex;
				int internalBlockIndex;
				bool a = Internal(startIndex, out internalIndex, out internalBlockIndex);
				if (a)
					return FindTriggerPosition(out trigPosX, startIndex, internalIndex, trigLevel, seekStartX, seekEndX, edge);
			}
			return false;
		}
		public void DeleteSamplesBeforeX(double xValue, bool compactMemory = true) {
			// GetIndexBeforeX turns the X into a truncated sample index, and
			// deleteSamplesBeforeIndex removes the samples before it.
			deleteSamplesBeforeIndex(xValue, GetIndexBeforeX(xValue), compactMemory);
		}
		public override bool GetMinMaxFromXRange(out double yMin, out double yMax, double xRangeMin, double xRangeMax, bool ignoreZeros) {
			if (isDisposed)
				throw new System.ObjectDisposedException("", "GetMinMaxFromXRange() is called but series is already disposed.");
			// A start past the last sample gives -1. Replacing it with pointCount makes the loop
			// below run zero times.
			int index = getIndexAt(xRangeMin);
			if (index < 0)
				index = pointCount;
			double minV = double.MaxValue;
			double maxV = double.MinValue;
			double tempVal;
			// The range end is computed in long and clamped to the last index. When nothing
			// matches, min stays double.MaxValue and max stays double.MinValue, and false is
			// returned.
			long e = index + (long)((xRangeMax - xRangeMin) * m_dSamplingFrequency);
			if ((pointCount - 1) < e)
				e = pointCount - 1;
			// The cursor pair is carried through the loop, so each GetPoint continues from the
			// block where the previous read ended.
			int u = baseSampleInternalIndex;
			int v = 0;
			for (long i = index; i <= e; ++i) {
				if (GetPoint((int)i, ref u, ref v, out tempVal)) {
					// With ignoreZeros set, exact zero samples are left out of both the minimum
					// and the maximum.
					if (ignoreZeros == false || tempVal != 0) {
						if (maxV < tempVal)
							maxV = tempVal;
						if (tempVal < minV)
							minV = tempVal;
					}
				}
			}
			yMin = minV;
			yMax = maxV;
			return minV <= maxV;
		}
		/// <summary>
		/// Same scan as GetMinMaxFromXRange, but it skips samples exactly equal to dIgnoreValue and
		/// adds m_dOffset to both outputs.
		/// </summary>
		public bool GetMinMaxFromXRangeIgnoreValue(out double yMin, out double yMax, double xRangeMin, double xRangeMax, double dIgnoreValue) {
			if (isDisposed)
				throw new System.ObjectDisposedException("", "GetMinMaxFromXRangeIgnoreValue() is called but series is already disposed.");
			int index = getIndexAt(xRangeMin);
			if (index < 0)
				index = pointCount;
			double minV = double.MaxValue, maxV = double.MinValue;
			double tempVal;
			long e = index + (long)((xRangeMax - xRangeMin) * m_dSamplingFrequency);
			if ((pointCount - 1) < e)
				e = pointCount - 1;
			int u = baseSampleInternalIndex;
			int v = 0;
			for (long i = index; i <= e; ++i) {
				if (GetPoint((int)i, ref u, ref v, out tempVal)) {
					if (tempVal != dIgnoreValue) {
						if (maxV < tempVal)
							maxV = tempVal;
						if (tempVal < minV)
							minV = tempVal;
					}
				}
			}
			yMin = minV + m_dOffset;
			yMax = maxV + m_dOffset;
			return true;
		}
		/// <summary>
		/// Gives NaN and false when there is no parent or its m_rd is null. Otherwise it converts
		/// the X of baseSampleIndex to a pixel coordinate, and the success check depends on the
		/// axis direction.
		/// </summary>
		internal bool GetRecordStartPixelagainstXAxis(Axes.AxisX qIAxis, out float recordStartInPixels) {
			if (m_parent == null || m_parent.m_rd == null) {
				recordStartInPixels = float.NaN;
				return false;
			}
			bool intofAxis = !qIAxis.m_bReversed;
			double val = m_dFirstSampleTimeStamp + baseSampleIndex / m_dSamplingFrequency;
			recordStartInPixels = qIAxis.ValueToCoordInternal(val, false, null);
			if (intofAxis)
				return (recordStartInPixels < float.MaxValue);
			else
				return (recordStartInPixels > float.MinValue);
		}
		internal override void UpdateXMax() {
			// X of the last sample: t0 0, f 10 and five samples give 0.4.
			m_dataBounds.XMax = m_dFirstSampleTimeStamp + (pointCount - 1) / m_dSamplingFrequency;
		}
		/// <summary>
		/// Returns 0 for an empty series or a timestamp at or before the first sample. Otherwise it
		/// returns the truncated sample offset, which is not clamped to pointCount.
		/// </summary>
		internal override int GetIndexBeforeX(double maxTimestamp) {
			int index = 0;
			if (m_dFirstSampleTimeStamp < maxTimestamp && pointCount > 0)
				index = (int)((maxTimestamp - m_dFirstSampleTimeStamp) * m_dSamplingFrequency);
			return index;
		}
		/// <summary>
		/// Example: dropping 200 samples at 100 Hz moves the first timestamp forward by 2.0. Bounds
		/// are reset when the X axis minimum now lies before the first sample, then rebuilt from
		/// the remaining samples.
		/// </summary>
		internal override void OnSamplesRemoved(int dataPointCount, int removedReadSampleCount) {
			base.OnSamplesRemoved(dataPointCount, removedReadSampleCount);
			m_dFirstSampleTimeStamp += removedReadSampleCount / m_dSamplingFrequency;
			if (m_axisX != null && m_axisX.m_dMinimum < m_dFirstSampleTimeStamp) {
				m_dataBounds.Reset();
			}
			if (pointCount > 0) {
				m_dataBounds.XMin = m_dFirstSampleTimeStamp;
				m_dataBounds.XMax = m_dFirstSampleTimeStamp + (pointCount - 1) / m_dSamplingFrequency;
			}
		}
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
		internal override bool GetPoint(int sampleIndex, ref int baseInternalIndex, ref int internalBlockIndex, out double sample) {
			// An index at or past the sample count gives 0.0 and false without moving the cursor.
			if (pointCount <= sampleIndex) {
				sample = 0.0;
				return false;
			}
			int internalIndex = baseInternalIndex;
			int internalSampleCount = dataBlocks[internalIndex].Length;
			// An empty block, such as an unfilled ring slot, ends the walk with false.
			while (0 < internalSampleCount) {
				if (sampleIndex < internalBlockIndex + internalSampleCount) {
					// On a hit the slot is written back, so the next call starts at this block
					// instead of the first one.
					baseInternalIndex = internalIndex;
					sample = dataBlocks[internalIndex][sampleIndex - internalBlockIndex];
					return true;
				}
				internalBlockIndex = internalBlockIndex + internalSampleCount;
				internalIndex++;
				// Past the last slot the walk wraps to slot 0, following the ring order.
				if (blockCount <= internalIndex)
					internalIndex = 0;
				internalSampleCount = dataBlocks[internalIndex].Length;
			}
			sample = 0.0;
			return false;
		}
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
		internal override bool CollectPixelMinMax(double dataRight, ref int sampleIndex, ref int valueCount, ref bool breakAtBlockChange, int stopSampleIndex, int firstValueIndex, ref double maxValue, ref double minValue, ref int indexAtMax, ref int indexAtMin) {
			double dataLeft = GetXAtIndex(sampleIndex);
			int mSampleCountLeft = mSampleCount;
			if (mSampleCountLeft <= 0)
				mSampleCount = mSampleCountLeft = pointSampleCountPerPixel;
			double temp = dataLeft;
			breakAtBlockChange = false;
			while (dataLeft <= dataRight && sampleIndex < pointCount) {
				double sample;
				for (int i = 0; i < mSampleCountLeft; i++) {
					if (GetPoint(sampleIndex, ref qInternalSampleWrapAround, ref qInternalBlockWrapAround, out sample)) {
						if (maxValue < sample) {
							maxValue = sample;
							indexAtMax = sampleIndex;
						}
						else if (sample < minValue) {
							minValue = sample;
							indexAtMin = sampleIndex;
						}
						sampleIndex++;
						// When the column's count reaches zero, temp records the X of its last
						// sample as the column's right edge.
						if (--mSampleCount != 0)
							continue;
						else
							temp = GetXAtIndex(sampleIndex - 1);
						break;
					}
					else {
						// A failed read marks a block change and returns false at once if it
						// happened exactly at stopSampleIndex.
						breakAtBlockChange = true;
						if (stopSampleIndex == sampleIndex)
							return false;
						break;
					}
				}
				double xMaxValue = GetXAtIndex(indexAtMax);
				double xMinValue = GetXAtIndex(indexAtMin);
				prepareMinMaxIndicies(ref valueCount, dataLeft, temp, firstValueIndex, xMaxValue, maxValue, xMinValue, minValue, false);
				// A finished column seeds the next one with the following sample as both min and
				// max, and resets the count to the per-pixel batch size.
				if (mSampleCount == 0) {
					double val;
					if (GetPoint(sampleIndex, ref qInternalSampleWrapAround, ref qInternalBlockWrapAround, out val)) {
						maxValue = minValue = val;
						dataLeft = GetXAtIndex(sampleIndex);
						indexAtMin = indexAtMax = sampleIndex;
						mSampleCount = mSampleCountLeft = pointSampleCountPerPixel;
						qLastQIValue = valueCount;
						sampleIndex++;
						continue;
					}
					breakAtBlockChange = true;
					break;
				}
				else {
					// An unfinished column takes one back from valueCount, and a block change then
					// stops the scan.
					valueCount--;
					if (breakAtBlockChange)
						break;
				}
			}
			return (stopSampleIndex != sampleIndex);
		}
		internal override void FillRenderData(double rangeStart, double rangeEnd, int width, int height, ref ColorRD[] colors, ref float[][] lineData, ref double[][,] minMaxData, ref float[][][] blockData, ref float[][][,] blockData2D, ref double[][][,] blockDataDouble, int seriesCount, bool isFirstPass, MultiSeriesCommonProperties commonProperties, bool isLastPass, int seriesIndex) {
			base.FillRenderData(rangeStart, rangeEnd, width, height, ref colors, ref lineData, ref minMaxData, ref blockData, ref blockData2D, ref blockDataDouble, seriesCount, isFirstPass, commonProperties, isLastPass, seriesIndex);
			// Percent-of-scale mode hands the decimated min/max data to the renderer. Otherwise
			// the raw sample blocks are passed directly, and the unused slots are cleared.
			if (m_bPercentOfScale) {
				minMaxData[seriesIndex] = decimatedSamples;
				blockData[seriesIndex] = null;
				blockData2D[seriesIndex] = null;
				blockDataDouble[seriesIndex] = null;
			}
			else {
				minMaxData[seriesIndex] = null;
				blockData[seriesIndex] = dataBlocks;
				blockData2D[seriesIndex] = null;
				blockDataDouble[seriesIndex] = null;
			}
			commonProperties.AxisFactor[seriesIndex, 0] = this.axisFactor;
		}
		public LineSeriesCoordinateSolveResult SolveYCoordAtXCoord(float x, bool useDIP = false) {
			// Passes -1 along with the pixel X to the shared solver SolveYAtFirstXSeriesCoord.
			return SolveYAtFirstXSeriesCoord(x, -1, useDIP);
		}
		public override LineSeriesValueSolveResult SolveYValueAtXValue(double x) {
			if (isDisposed)
				throw new System.ObjectDisposedException("", "SolveYValueAtXValue() is called but series is already disposed.");
			LineSeriesValueSolveResult res = new LineSeriesValueSolveResult();
			res.SolveStatus = LineSeriesSolveStatus.NoPointsFound;
			res.NearestX = double.NaN;
			// Without an X axis or samples, or with x outside the data span, the result keeps
			// status NoPointsFound and NaN for NearestX.
			if (m_axisX == null || pointCount < 1 || x < m_dFirstSampleTimeStamp || m_dFirstSampleTimeStamp + (pointCount - 1) / m_dSamplingFrequency < x)
				return res;
			lock (m_lockObject) {
				if (m_bDisposed) {
					throw new System.Exception("Disposed already: " + Name);
				}
				// Example: t0 0, f 10, x 0.25 gives a fractional index of 2.5, index 2 and
				// fraction 0.5. With samples 4 and 6 this yields Y 5 and nearest index 3, since
				// the fraction is at least 0.5.
				double fIndex = (x - m_dFirstSampleTimeStamp) * m_dSamplingFrequency;
				int index = (int)fIndex;
				double equalationVariable = fIndex - index;
				int pixelX_intersection1 = (int)m_axisX.ValueToCoord(m_dFirstSampleTimeStamp + (index / m_dSamplingFrequency), true);
				int pixelX_intersection2 = (int)m_axisX.ValueToCoord(m_dFirstSampleTimeStamp + ((index + 1) / m_dSamplingFrequency), true);
				// The large constant marks val as not yet read, so the fallback below knows to
				// fetch the sample.
				double val = 3.40282346638529E+38;
				// Interpolation runs only when the two neighbouring samples fall on different
				// pixel columns; otherwise the lower sample's value is returned as is.
				if (0 < Math.Abs(pixelX_intersection2 - pixelX_intersection1)) {
					int myTruePointIndex = index;
					int myNextPointIndex = myTruePointIndex + 1;
					if (0 <= myTruePointIndex && myNextPointIndex < pointCount) {
						int uiqr = baseSampleInternalIndex;
						int uiqs = blockBaseSampleInternalIndex[uiqr];
						GetPoint(myTruePointIndex, ref uiqr, ref uiqs, out val);
						double yval2;
						// The second read reuses the cursor left by the first, so it starts from
						// the block already found.
						GetPoint(myNextPointIndex, ref uiqr, ref uiqs, out yval2);
						double deltayval = yval2 - val;
						res.NearestX = x;
						res.NearestDataPointIndex = equalationVariable >= 0.5 ? myNextPointIndex : myTruePointIndex;
						res.YMin = res.YMax = val + equalationVariable * deltayval;
						res.SolveStatus = LineSeriesSolveStatus.OK;
						return res;
					}
				}
				if ((0 <= index && index < pointCount)) {
					if (val == 3.40282346638529E+38)
						val = this.GetSampleAtIndex(index);
					res.NearestX = x;
					res.NearestDataPointIndex = index;
					res.YMin = res.YMax = val;
					res.SolveStatus = LineSeriesSolveStatus.OK;
					return res;
				}
			}
			return res;
		}
		/// <summary>
		/// Scans every sample for the smallest squared distance to the given point; the strict
		/// comparison keeps the earliest sample on ties.
		/// </summary>
		public override bool SolveNearestSampleByValue(double xValue, double yValue, out double nearestSampleXValue, out double nearestSampleYValue, out int nearestIndex) {
			if (isDisposed)
				throw new System.ObjectDisposedException("", "SolveNearestSampleByValue() is called but series is already disposed.");
			nearestIndex = -1;
			nearestSampleXValue = 0;
			nearestSampleYValue = 0;
			float[][] cachedDataBlocks = dataBlocks;
			int countOfSamples = pointCount;
			if (m_axisX == null || m_axisY == null || m_parent == null || m_parent.m_viewXY == null)
				return false;
			if (m_axisX.m_scaleType == ScaleType.Linear && m_axisY.m_scaleType == ScaleType.Linear) {
				double dist;
				double distMin = double.MaxValue;
				float yVal;
				// Linear scaling.
				double diffxAxisfQ = (m_parent.ViewWidth - m_parent.m_viewXY.m_margins.Left - m_parent.m_viewXY.m_margins.Right) / (m_axisX.m_dMaximum - m_axisX.m_dMinimum);
				float top, height;
				m_axisY.GetGraphSegmentTopAndHeight(out top, out height);
				double diffyAxisfQ = (height) / (m_axisY.m_dMaximum - m_axisY.m_dMinimum);
				for (int i = 0; i < countOfSamples; i++) {
					double diffx = ((m_dFirstSampleTimeStamp + (i / m_dSamplingFrequency)) - xValue) * diffxAxisfQ;
					yVal = GetSampleAtIndex(i);
					yVal = (float)((yVal - yValue) * diffyAxisfQ);
					dist = diffx * diffx + yVal * yVal;
					if (dist < distMin) {
						distMin = dist;
						nearestIndex = i;
					}
				}
			} // Linear.
			else {
				// Logarithmic scaling.
				float xAv = m_axisX.ValueToCoord(xValue, true);
				float yAv = m_axisY.EngUnitsToAxisFactor(yValue);
				float yVal2;
				float distTmp, distMinTmp = float.MaxValue;
				for (int i = 0; i < countOfSamples; i++) {
					float xVal = m_axisX.ValueToCoord(m_dFirstSampleTimeStamp + (i / m_dSamplingFrequency), true);
					yVal2 = GetSampleAtIndex(i);
					float tmpF2 = m_axisY.EngUnitsToAxisFactor(yVal2);
					float xDiff = xVal - xAv;
					yVal2 = tmpF2 - yAv;
					distTmp = xDiff * xDiff + yVal2 * yVal2;
					if (distTmp < distMinTmp) {
						distMinTmp = distTmp;
						nearestIndex = i;
					}
				}
			}
			if (nearestIndex >= 0) {
				float nearestSampleYVal = GetSampleAtIndex(nearestIndex);
				nearestSampleYValue = nearestSampleYVal;
				nearestSampleXValue = m_dFirstSampleTimeStamp + (nearestIndex / m_dSamplingFrequency);
				return true;
			}
			return false;
		}
		/// <summary>
		/// Each line must split into exactly two fields, timestamp and value, or the handler
		/// returns false. The first parsed timestamp becomes t0, the last one sets the frequency.
		/// </summary>
		public override bool LoadFromCSV(string file, SeparatorCSV separator) {
			if (isDisposed)
				throw new System.ObjectDisposedException("", "LoadFromCSV() is called but series is already disposed.");
			if (ChartTools.CheckFile(file) == false)
				return false;
			char seasep;
			char sedsep;
			ChartTools.GetSeparatorChars(separator, out seasep, out sedsep);
			// The lambda captures this separate local copy of the separator.
			char seasep_ = seasep;
			double timestamp = 0;
			bool self_firstLine = false;
			double t0 = double.NegativeInfinity;
			List<float> values = new List<float>();
			ChartTools.LineHandler proc = (line) => {
				string[] s = line.Split(seasep_);
				if (s.Length != 2)
					return false;
				double self_t, self_v;
				self_t = ParseDouble(s[0]);
				self_v = ParseDouble(s[1]);
				timestamp = self_t;
				if (!self_firstLine) {
					self_firstLine = true;
					t0 = self_t;
				}
				values.Add((float)self_v);
				return true;
			};
			var res = ChartTools.ReadCSV(file, separator, proc);
			if (res.Item1) {
				m_dFirstSampleTimeStamp = t0;
				AddSamples(values.ToArray(), false);
				// The frequency is (count - 1) / (last timestamp - t0): 11 rows spanning 0 to 1
				// give 10.
				m_dSamplingFrequency = (values.Count - 1) / (timestamp - m_dFirstSampleTimeStamp);
				return true;
			}
			else
				return false;
		}
		/// <summary>
		/// Writes a quoted header and then one line per sample with a recomputed timestamp. Values
		/// are formatted with the chosen decimal separator. An empty series leaves only an empty
		/// file and still returns true.
		/// </summary>
		public override bool SaveToCSV(string file, SeparatorCSV separator) {
			if (isDisposed)
				throw new System.ObjectDisposedException("", "SaveToCSV() is called but series is already disposed.");
			float[][] data = dataBlocks;
			bool ans = false;
			ChartTools.PrepareFileForWrite(file);
			using (StreamWriter wr = File.CreateText(file)) {
				char sasep, sdsep;
				ChartTools.GetSeparatorChars(separator, out sasep, out sdsep);
				if (pointCount > 0) {
					wr.WriteLine("\"Timestamp\"" + sasep.ToString() + "\"Value\"");
					string fmt = "{0}" + sasep.ToString() + "{1}";
					double t;
					// i is the ring slot and j the offset inside it, starting at the first live
					// block.
					int i = baseSampleInternalIndex, j = 0;
					for (int n = 0; n < pointCount; n++) {
						t = m_dFirstSampleTimeStamp + (n) / m_dSamplingFrequency;
						string v = string.Format(fmt, ChartTools.DoubleToString(t, sdsep), ChartTools.FloatToString(data[i][j], sdsep));
						++j;
						// The writer walks blocks in stored order from the first live block and moves
						// on when a block's length is used up, wrapping around the ring.
						if (data[i].Length <= j) {
							j = 0;
							++i;
							if (blockCount <= i)
								i = 0;
						}
						wr.WriteLine(v);
					}
				}
				ans = true;
			}
			return ans;
		}
		/// <summary>
		/// Does nothing without subscribers. The first argument is stored as ExistingDataPointMinX
		/// and the second as DroppedBeforeX.
		/// </summary>
		internal void RaiseOldDataDropped(double recordRemovingOverwrite_MaxX, double MaxX) {
			if (OldDataDropped != null) {
				OldDataDroppedSampleDataBlockSeriesEventArgs args = new OldDataDroppedSampleDataBlockSeriesEventArgs();
				args.DroppedBeforeX = MaxX;
				args.ExistingDataPointMinX = recordRemovingOverwrite_MaxX;
				args.Series = this;
				// Raise the event by using the () operator.
				OldDataDropped(this, args);
			}
		}
		public override bool GetXMinMax(out double xMin, out double xMax) {
			if (isDisposed)
				throw new System.ObjectDisposedException("", "GetXMinMax() is called but series is already disposed.");
			xMin = 0;
			xMax = 0;
			// With no samples both outputs stay 0 and the result is false.
			if (pointCount <= 0)
				return false;
			xMin = m_dFirstSampleTimeStamp;
			xMax = m_dFirstSampleTimeStamp + (pointCount - 1) / m_dSamplingFrequency;
			return true;
		}
		[System.ComponentModel.Description("The delegate to use for handlers that receive the OldDataDropped event.")]
		public delegate void OldDataDroppedEventHandler(object sender, OldDataDroppedSampleDataBlockSeriesEventArgs e);
		/// <summary>
		/// Marked NonSerialized so subscribed handlers are not serialized along with the series.
		/// </summary>
		[System.ComponentModel.Description("Occurs when old data samples have been dropped.")]
		[field: NonSerialized()]
		public event OldDataDroppedEventHandler OldDataDropped;
		[System.ComponentModel.Description("Sampling frequency in Hz.")]
		[System.ComponentModel.DefaultValue(typeof(double), "1")]
		public double SamplingFrequency {
			get {
				if (isDisposed)
					throw new System.ObjectDisposedException("", "Getting value of SamplingFrequency, but series is already disposed.");
				return m_dSamplingFrequency;
			}
			set {
				if (isDisposed)
					throw new System.ObjectDisposedException("", "Setting value of SamplingFrequency, but series is already disposed.");
				// Only XMax is recomputed from the new rate; XMin stays as it is, then a
				// horizontal-data-start change is raised.
				m_dSamplingFrequency = value;
				m_dataBounds.XMax = m_dFirstSampleTimeStamp + (pointCount - 1) / m_dSamplingFrequency;
				RaisePropertyChanged(this, this, (UInt32)(SeriesPropertyChangeEvent.SeriesHorizontalDataStart), "");
			}
		}
		[System.ComponentModel.Description("First sample time stamp.")]
		public double FirstSampleTimeStamp {
			get {
				if (isDisposed)
					throw new System.ObjectDisposedException("", "Getting value of FirstSampleTimeStamp, but series is already disposed.");
				return m_dFirstSampleTimeStamp;
			}
			set {
				if (isDisposed)
					throw new System.ObjectDisposedException("", "Setting value of FirstSampleTimeStamp, but series is already disposed.");
				// Moving the start recomputes XMax only and raises the same horizontal-data-start
				// change as SamplingFrequency.
				m_dFirstSampleTimeStamp = value;
				m_dataBounds.XMax = m_dFirstSampleTimeStamp + (pointCount - 1) / m_dSamplingFrequency;
				RaisePropertyChanged(this, this, (UInt32)(SeriesPropertyChangeEvent.SeriesHorizontalDataStart), "");
			}
		}
		[System.ComponentModel.Description("Series samples.")]
		public float[][] Samples {
			set {
				if (isDisposed)
					throw new System.ObjectDisposedException("", "Setting value of Samples, but series is already disposed.");
				// There is no getter; assigning blocks replaces the stored data through
				// deleteSamples with false as its second argument.
				deleteSamples(value, false);
				RaisePropertyChanged(this, this, (UInt32)(SeriesPropertyChangeEvent.SeriesHorizontalDataStart), "");
			}
		}
		[System.ComponentModel.Description("Added sample count.")]
		public int PointCount {
			get {
				if (isDisposed)
					throw new System.ObjectDisposedException("", "Getting value of PointCount, but series is already disposed.");
				return pointCount;
			}
		}
		[System.ComponentModel.Description("Line rendering limit on y-axis.")]
		public LimitYToSegment LimitYToStackSegment {
			get {
				if (isDisposed)
					throw new System.ObjectDisposedException("", "Getting value of LimitYToStackSegment, but series is already disposed.");
				return m_eLimitYToSegment;
			}
			set {
				if (isDisposed)
					throw new System.ObjectDisposedException("", "Setting value of LimitYToStackSegment, but series is already disposed.");
				// The bounds change is raised only when the value actually differs.
				if (value != m_eLimitYToSegment) {
					m_eLimitYToSegment = value;
					RaisePropertyChanged(this, this, (UInt32)(SeriesPropertyChangeEvent.SeriesBounds), "");
				}
			}
		}
	}
}
