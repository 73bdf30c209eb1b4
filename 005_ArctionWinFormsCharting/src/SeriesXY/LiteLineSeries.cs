using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Threading;
using Arction.RenderingDefinitions;
using Arction.WinForms.Charting;
using Arction.WinForms.Charting.Axes;
using Arction.WinForms.Charting.Views.ViewXY;

namespace Arction.WinForms.Charting.SeriesXY
{
	[Serializable]
	[Description("Lite line series. Uses arrays of points as input data: double[N,2]. Can be only used with Linear axis and DirectX11 engine.")]
	public class LiteLineSeries : BlockSeriesBase<double[,]>, ILevelTriggable, ISingleLineSeriesSolveResultReturningSeries, IDataReader, IRealtimeShiftable, ITrackable
	{
		#region fields

		/// <summary>
		/// Delegate to use for handlers that receive the OldDataDropped event.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		[Description("The delegate to use for handlers that receive the OldDataDropped event.")]
		public delegate void OldDataDroppedEventHandler(object sender, OldDataDroppedLiteLineSeriesEventArgs e);

		[NonSerialized]
		private double mc_zFit_RealtimeFillIntervalX;

		[NonSerialized]
		private double mc_zFit_RealtimeFillIntervalX_nm1;

		[NonSerialized]
		private OldDataDroppedEventHandler m_eOldDataDropped;

		[NonSerialized]
		private bool m_zFit_Any_Changes_On_This_Block = true;

		#endregion

		#region ctor Dispose Construct

		/// <summary>
		/// LiteLineSeries constructor.
		/// </summary>
		public LiteLineSeries()
		{
		}

		/// <summary>
		/// LiteLineSeries constructor.
		/// </summary>
		/// <param name="owner"></param>
		/// <param name="axisX"></param>
		/// <param name="axisY"></param>
		public LiteLineSeries(ViewXY owner, AxisX axisX, AxisY axisY)
			: base(owner, axisX, axisY)
		{
		}

		/// <summary>
		/// Construct the object.
		/// </summary>
		protected override void Construct()
		{
			base.Construct();
		}

		#endregion

		#region Rendering

		internal override void mp_Block_Painting_PrepareBeforePointLoop(double xMin, double xMax, int extCycle)
		{
			base.mp_Block_Painting_PrepareBeforePointLoop(xMin, xMax, extCycle);

			if (IsHighlighted())
			{
				if (m_mouseHighlight == Highlight.Blink)
				{
				}
				else
				{
					ExtensionsClass.ToColorRD(DefaultColors.SimpleHighlightGradient);
				}
			}
		}

		#endregion

		#region Block handling

		/// <summary>
		/// In block, binary search for the last point whose X value is at or below the wanted position.
		/// </summary>
		/// <param name="blockIndex"></param>
		/// <param name="wantedPointPosition"></param>
		/// <returns></returns>
		internal int mf_FindPointIndex_Block(int blockIndex, double wantedPointPosition)
		{
			double[,] block = m_blocks[blockIndex];

			// Positions at or before the first X and at or after the last X return the block ends
			// without searching.
			if (wantedPointPosition <= block[0, 0])
			{
				return 0;
			}
			int upper_bound = block.GetLength(0) - 1;
			if (block[upper_bound, 0] <= wantedPointPosition)
			{
				return upper_bound;
			}

			int lower_bound = 0;

			while (lower_bound != upper_bound)
			{
				//remove float accuracy errors - otherwise the binary search will skip over few last samples - causing small impact 
				int pivot = (int)Math.Ceiling((((double)lower_bound + (double)upper_bound) / 2));

				if (wantedPointPosition < block[pivot, 0])
				{
					// The pivot X is past the wanted position, so the answer lies strictly below
					// it. X values must be ascending within the block for this to hold.
					upper_bound = pivot - 1;
				}
				else
				{
					lower_bound = pivot;
				}
			}

			return lower_bound;
		}

		/// <summary>
		/// Find the index of the last point of which X coordinate is at or below the parameter xValue.
		/// </summary>
		/// <param name="xValue"></param>
		/// <param name="blockIndex"></param>
		/// <param name="indexInsideBlock"></param>
		/// <returns></returns>
		internal override int mf_FindPointIndex(double xValue, out int blockIndex, out int indexInsideBlock)
		{
			indexInsideBlock = 0;

			//first we check for the first block
			if (m_blocks[m_fromBlockIndexToRender] == null || xValue <= m_blocks[m_fromBlockIndexToRender][0, 0])
			{
				blockIndex = m_fromBlockIndexToRender;
				return 0;
			}

			int lower_bound = m_fromBlockIndexToRender;

			// Block holding the newest point; in the ring it may have a lower index than the first
			// rendered block.
			int upper_bound = mf_GetBlockIndexFromPointIndex();
			int lastIndexInBlock = m_blocks[upper_bound].GetLength(0) - 1;
			// X beyond the newest point clamps to the last point.
			if (m_blocks[upper_bound][lastIndexInBlock, 0] < xValue)
			{
				blockIndex = upper_bound;
				indexInsideBlock = lastIndexInBlock;
				return mf_Block_GetTotalSampleCount() - 1;
			}

			// Wrapped ring: the search is narrowed to one contiguous run of block indexes, either
			// from 0 up to the newest block or from the first rendered block to the end of the
			// array.
			if (upper_bound < lower_bound)
			{
				//check if the value lies in the wrapped part of the block ring
				if (m_blocks[0][0, 0] <= xValue && xValue <= m_blocks[upper_bound][m_blocks[upper_bound].GetLength(0) - 1, 0])
				{
					lower_bound = 0;
				}
				else
				{
					upper_bound = m_maxBlockCount - 1;
				}
			}

			while (lower_bound != upper_bound)
			{
				//remove float accuracy errors - otherwise the binary search will skip over few last samples - causing small impact 
				int pivot = (int)Math.Ceiling((((double)lower_bound + (double)upper_bound) / 2));

				// Blocks are compared by their first X, so the search finds the last block
				// starting at or before xValue, assuming X rises across blocks in ring order.
				if (xValue < m_blocks[pivot][0, 0])
				{
					upper_bound = pivot - 1;
				}
				else
				{
					lower_bound = pivot;
				}
			}

			blockIndex = lower_bound;

			indexInsideBlock = mf_FindPointIndex_Block(blockIndex, xValue);

			// m_stackPointsCounts holds the absolute index of each block's first point.
			return m_stackPointsCounts[blockIndex] + indexInsideBlock;
		}

		internal override int mf_FindPointIndex(double xValue)
		{
			int asdf;
			int asdff;
			return mf_FindPointIndex(xValue, out asdf, out asdff);
		}

		#endregion

		#region module / series data management

		#region Get points

		/// <summary>
		/// Adds the specified number of points to series. The incoming block of data may span any number of blocks.
		/// </summary>
		/// <param name="data"></param>
		/// <param name="invalidateChart">Rendering is done if true.</param>
		public int AddPoints(double[,] data, bool invalidateChart)
		{
			return this.mf_AddBlock(data, invalidateChart);
		}

		/// <summary>
		/// Get series point at specified index.
		/// </summary>
		/// <param name="index"></param>
		/// <returns></returns>
		public PointDouble2D GetPointAtIndex(int index)
		{
			return this[index];
		}

		/// <summary>
		/// Get point at given index.
		/// </summary>
		/// <param name="index"></param>
		/// <returns></returns>
		public PointDouble2D this[int index]
		{
			get
			{
				int blockIndex = m_fromBlockIndexToRender;

				int blockFirstPointIndex = m_stackPointsCounts[blockIndex];

				PointDouble2D pnt;

				if (mf_Block_TryGetAbsoluteItem(index, ref blockIndex, ref blockFirstPointIndex, out pnt))
				{
					return pnt;
				}
				throw new IndexOutOfRangeException(string.Format(StringTable.Get(2856), index));
			}
		}

		#endregion

		#region pubs

		/// <summary>
		/// Seek triggering position.
		/// Seeking algorithm compares all event data point values with given trigger level value. 
		/// When compared values change relation (when comparing they are equal, under being equal or over being equal)
		/// from previous comparison then value is declared as level cross point.
		/// Algorithm executes checks in order of data points in time. 
		/// If data point equals with the trigger level then algorithm immediately returns it as the level cross point.
		/// Search ends when level cross has been found.
		/// </summary>
		/// <param name="trigPosX"></param>
		/// <param name="trigLevel"></param>
		/// <param name="seekStartX"></param>
		/// <param name="seekEndX"></param>
		/// <param name="edge"></param>
		/// <returns></returns>
		public bool SeekTriggerPos(out double trigPosX, double trigLevel, double seekStartX, double seekEndX, TriggeringEdge edge)
		{
			if (m_disposed)
			{
				throw new ObjectDisposedException(StringTable.Get(2903), StringTable.Get(2886));
			}

			// Searches are refused while the series is being drawn, since drawing reads the same
			// blocks.
			lock (m_threadLocker)
			{
				if (m_isDrawing)
				{
					throw new Exception(StringTable.Get(2705) + m_drawCounter);
				}

				//wholeBlockIndex is the block index of found triggerpos point
				int wholeBlockIndex, pointInBlockIndex;

				int findPointIdx = mf_FindPointIndex(seekStartX, out wholeBlockIndex, out pointInBlockIndex);

				if (findPointIdx < 0)
				{
					trigPosX = 0;
					return false;
				}

				return mf_SeekTriggerPos(out trigPosX, findPointIdx, wholeBlockIndex, trigLevel, seekStartX, seekEndX, edge);
			}
		}

		/// <summary>
		/// Free points containing xPos and points before it
		/// </summary>
		/// <param name="xValue"></param>
		public void DeletePointsBeforeX(double xValue, bool compactMemory = true)
		{
			this.mf_DeletePointsBefore(xValue, this.mf_FindPointIndex(xValue), compactMemory);
		}

		#endregion

		/// <summary>
		/// Occurs when old data samples have been dropped.
		/// </summary>
		[Description("Occurs when old data samples have been dropped.")]
		public event OldDataDroppedEventHandler OldDataDropped
		{
			add
			{
				OldDataDroppedEventHandler eh;
				OldDataDroppedEventHandler eh2;
				eh = m_eOldDataDropped;
				// Lock-free subscribe: the combined delegate is published only if the field was
				// unchanged since it was read; otherwise the retry uses the newer value, so
				// concurrent add and remove calls do not lose handlers.
				do
				{
					eh2 = eh;
					OldDataDroppedEventHandler eh3 = (OldDataDroppedEventHandler)Delegate.Combine(eh2, value);
					eh = Interlocked.CompareExchange(ref m_eOldDataDropped, eh3, eh2);
				} while (eh != eh2);
			}

			remove
			{
				OldDataDroppedEventHandler eh;
				OldDataDroppedEventHandler eh2;
				eh = m_eOldDataDropped;
				do
				{
					eh2 = eh;
					OldDataDroppedEventHandler eh3 = (OldDataDroppedEventHandler)Delegate.Remove(eh2, value);
					eh = Interlocked.CompareExchange(ref m_eOldDataDropped, eh3, eh2);
				} while (eh != eh2);
			}
		}

		internal void mp_OldDataDropped(double smallestXOnBlock, double xValue)
		{
			// The handler is invoked only when at least one is attached.
			if (m_eOldDataDropped != null)
			{
				OldDataDroppedLiteLineSeriesEventArgs ar = new OldDataDroppedLiteLineSeriesEventArgs();
				ar.DroppedBeforeX = xValue;
				ar.ExistingDataPointMinX = smallestXOnBlock;
				ar.Series = this;
				m_eOldDataDropped(this, ar);
			}
		}

		#endregion

		#region unit system calculation

		/// <summary>
		/// Average number of points per pixel between two X values.
		/// </summary>
		/// <param name="from"></param>
		/// <param name="to"></param>
		/// <param name="factor"></param>
		/// <returns></returns>
		internal override double mf_GetUnitSize(double from, double to, float factor)
		{
			int pointIdx1 = SeriesBaseXY.mf_FindPointIndex(this, from, m_pointCount);
			int pointIdx2 = SeriesBaseXY.mf_FindPointIndex(this, to, m_pointCount);

			PointDouble2D point1, point2;

			//Get points based on index
			mf_Block_TryGetAbsoluteItem(pointIdx1, out point1);
			mf_Block_TryGetAbsoluteItem(pointIdx2, out point2);

			//Transform points
			float p1 = m_axisX.mf_UserToPixel(point2.X, false, null);
			float p2 = m_axisX.mf_UserToPixel(point1.X, false, null);

			//avg point distance
			double avgDist = (pointIdx2 - pointIdx1) / (p1 - p2);
			// Divided in float, so a large result has float precision.
			if (avgDist < 0)
				avgDist = -avgDist;

			int asd = (int)avgDist;
			if (asd != m_latestAvgPointDistance)
			{
				m_latestAvgPointDistance = asd;
			}
			return avgDist;
		}

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		internal override int mf_Block_LengthOf(int blockIndex)
		{
			if (m_blocks[blockIndex] == null)
			{
				return 0;
			}
			return m_blocks[blockIndex].GetLength(0);
		}

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		internal override double mf_Block_GetItemY(int wholeBlockIndex, int pointInBlockIndex)
		{
			return m_blocks[wholeBlockIndex][pointInBlockIndex, 1];
		}

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		internal override PointDouble2D mf_Block_GetItemValue(int wholeBlockIndex, int pointInBlockIndex)
		{
			return new PointDouble2D(m_blocks[wholeBlockIndex][pointInBlockIndex, 0], m_blocks[wholeBlockIndex][pointInBlockIndex, 1]);
		}

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		internal override int mf_Block_LengthOf(double[,] source)
		{
			if (source == null)
			{
				return 0;
			}
			return source.GetLength(0);
		}

		internal override void mp_InternalCleanAll()
		{
			base.mp_InternalCleanAll();

			m_blocks = new double[m_maxBlockCount][,];
		}

		internal override double mp_GetXUserByCat(int index)
		{
			return mf_Block_GetItemValue(index).X;
		}

		double IDataReader.GetX(int index) => mf_Block_TryGetAbsoluteItem(index, out PointDouble2D point) ? point.X : double.NaN;

		double IDataReader.GetY(int index) => mf_Block_TryGetY(index, out var yValue) ? yValue : double.NaN;

		int IDataReader.GetPointCount() => m_pointCount;

		#endregion

		internal override float mp_GetUnitInCoords(float now_PointSize, double coordToUnit, float coordUnitInPx)
		{
			return 2f / coordUnitInPx;
		}

		internal override float mf_coordPoint_To_GpuInputSpace(float hwndSizeCoord, float scale, float offsetCoord, double val, double userStart, double coordToUnit, float pointSize)
		{
			return -1f + (float)(2 * (offsetCoord / hwndSizeCoord + (val - userStart) / coordToUnit * scale));
		}

		public override bool GetMinMaxFromXRange(out double yMin, out double yMax, double xRangeMin, double xRangeMax, bool ignoreZeros)
		{
			if (m_disposed)
			{
				throw new ObjectDisposedException(StringTable.Get(2814), StringTable.Get(2797));
			}

			int start_wholeBlockIndex, start_blockPointIndex;

			//Coarse Search
			int start_pointIndex = mf_FindPointIndex(xRangeMin, out start_wholeBlockIndex, out start_blockPointIndex);

			// A negative start index falls back to the first point of block 0.
			if (start_pointIndex < 0)
			{
				start_pointIndex = 0;
				start_blockPointIndex = 0;
				start_wholeBlockIndex = 0;
			}

			// With no point in range, or all skipped as zeros, the results stay at double.MaxValue
			// and double.MinValue and false is returned.
			double min = double.MaxValue;
			double max = double.MinValue;

			double temp;

			int end_wholeBlockIndex, end_blockPointIndex;
			int end_pointIndex = mf_FindPointIndex(xRangeMax, out end_wholeBlockIndex, out end_blockPointIndex);
			// Absolute index of the start block's first point, used as the walk hint for the loop.
			int position = m_stackPointsCounts[start_wholeBlockIndex];

			for (int i = start_pointIndex; i <= end_pointIndex; ++i)
			{
				if (mf_Block_TryGetAbsoluteItem_Y(i, ref start_wholeBlockIndex, ref position, out temp))
				{
					if (ignoreZeros && temp == 0)
						continue;

					if (temp > max)
					{
						max = temp;
					}

					if (temp < min)
					{
						min = temp;
					}
				}
			}

			yMin = min;
			yMax = max;

			return min <= max;
		}

		/// <summary>
		/// Try to gets point at index from absolute index in block.
		/// </summary>
		/// <param name="absolutePointIndex">global point index inside series</param>
		/// <param name="localBlockIndex">block index - non-atomic integer</param>
		/// <param name="localBlockPointIndexAbsoluteHint">Absolute index of the first point in requested block - absolutePointIndex - (absolutePointIndex - this) = index in requested block</param>
		/// <param name="itemValue">item get - return value</param>
		/// <returns></returns>
		internal override bool mf_Block_TryGetAbsoluteItem(int absolutePointIndex, ref int localBlockIndex, ref int localBlockPointIndexAbsoluteHint, out PointDouble2D itemValue)
		{
			itemValue = new PointDouble2D(double.NaN, double.NaN);

			//count whether the index belongs to series
			if (m_pointCount <= absolutePointIndex)
			{
				return false;
			}

			//retrieve the wholeblock index
			int blockIndex = localBlockIndex;

			int blockLength = mf_Block_LengthOf(blockIndex);

			//iterate until the correct block index is retrieved
			while (0 < blockLength)
			{
				//try getting the index to verify whether its in block
				if (absolutePointIndex < localBlockPointIndexAbsoluteHint + blockLength)
				{
					//success! return the block index
					localBlockIndex = blockIndex;

					//get item
					itemValue = mf_Block_GetItemValue(blockIndex, absolutePointIndex - localBlockPointIndexAbsoluteHint);

					return true;
				}

				//block was not succecssful, update index to jump to the next segment
				//assuming all blocks are packed inside each other containing the full data of the signal
				localBlockPointIndexAbsoluteHint += blockLength;

				//increment whole block index
				blockIndex++;

				//and lock inside maxblocks
				if (m_maxBlockCount <= blockIndex)
				{
					blockIndex = 0;
				}

				blockLength = mf_Block_LengthOf(blockIndex);
			}

			//no segment was found at all
			return false;
		}

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		internal override bool mf_Block_Step(double xMax, ref int pointIndex, ref int outputIndex, ref bool xAxisShiftEnded, int startPointIndex, int lastOutputIndex, ref double currentMaxY, ref double currentMinY, ref int maximumYPointIndex, ref int minimumYPointIndex)
		{
			//width of one pixel in axis values
			double[] fromTo;
			m_axisX.CoordsToValues(new int[] { (int)m_axisX.mp_LayoutInfo.Rect.Left, (int)m_axisX.mp_LayoutInfo.Rect.Right }, out fromTo, false);
			// Width of one screen pixel in X axis units, taken from the axis rectangle edges.
			// Example: a 1000 px wide axis showing 0..50 gives 0.05 units per pixel. The sign is
			// dropped so reversed axes still step forward.
			double unitsInCoordSpace = (fromTo[1] - fromTo[0]) / m_axisX.mp_LayoutInfo.Rect.Width;
			if (unitsInCoordSpace < 0)
			{
				unitsInCoordSpace = -unitsInCoordSpace;
			}

			#region first point in this segment - enter init stage

			double spanStartX;
			double maxYX, minYX;

			//continue the span left unfinished in the previous call
			if (!m_zFit_Any_Changes_On_This_Block && !double.IsNaN(m_fillIntervalEndX))
			{
				if (currentMinY == m_lastSpanValues[m_lastSpanIndex, 1])
				{
					minYX = m_lastSpanValues[m_lastSpanIndex, 0];
					maxYX = m_lastSpanValues[m_lastSpanIndex, 2];
				}
				else
				{
					minYX = m_lastSpanValues[m_lastSpanIndex, 2];
					maxYX = m_lastSpanValues[m_lastSpanIndex, 0];
				}

				// The span being resumed started one pixel width before its recorded end.
				spanStartX = m_fillIntervalEndX - unitsInCoordSpace;
			}
			else
			{
				// NaN end marks the very first span; it is anchored at the X of the first point to
				// draw.
				if (double.IsNaN(m_fillIntervalEndX))
				{
					//set the start x from the first sample
					spanStartX = mp_GetXUserByCat(pointIndex);

					//set first unitsize max point
					m_fillIntervalEndX = spanStartX + unitsInCoordSpace;
				}
				else
				{
					spanStartX = m_fillIntervalEndX - unitsInCoordSpace;
				}

				if (minimumYPointIndex == pointIndex)
				{
					minYX = spanStartX;
				}
				else
				{
					minYX = mp_GetXUserByCat(minimumYPointIndex);
				}

				if (maximumYPointIndex == pointIndex)
				{
					maxYX = spanStartX;
				}
				else
				{
					maxYX = mp_GetXUserByCat(maximumYPointIndex);
				}

				mc_zFit_RealtimeFillIntervalX = spanStartX;
				mc_zFit_RealtimeFillIntervalX_nm1 = spanStartX;

				// A new span moves to the next output slot only after some span has already been
				// finished; the output buffer wraps to slot 0 past lastOutputIndex.
				if (0 <= m_lastFinishedPointIndex)
				{
					outputIndex = outputIndex + 1;
					if (lastOutputIndex < outputIndex)
					{
						outputIndex = 0;
					}
				}
			}

			#endregion

			xAxisShiftEnded = false;

			//The outer loop is the span loop spanning through coordinate spans
			while (pointIndex < m_pointCount && !xAxisShiftEnded)
			{
				//flag whether the span was finished inside the data
				bool spanFinished = true;

				PointDouble2D currentPoint = default(PointDouble2D);

				//loop the points inside one unit width
				while (spanStartX < m_fillIntervalEndX)
				{
					if (mf_Block_TryGetAbsoluteItem(pointIndex, ref m_stepBlockIndex, ref m_stepBlockFirstPointIndex, out currentPoint))
					{
						//exit when the point lands outside the span
						if (m_fillIntervalEndX <= currentPoint.X)
						{
							break;
						}

						mc_zFit_RealtimeFillIntervalX_nm1 = currentPoint.X;

						double candidateY = currentPoint.Y;

						//save the results as min and/or max value
						if (currentMaxY < candidateY)
						{
							currentMaxY = candidateY;
							maximumYPointIndex = pointIndex;
							maxYX = currentPoint.X;
						}
						else if (candidateY < currentMinY)
						{
							currentMinY = candidateY;
							minimumYPointIndex = pointIndex;
							minYX = currentPoint.X;
						}

						pointIndex = pointIndex + 1;
					}
					else
					{
						//stop on sample not found
						xAxisShiftEnded = true;
						spanFinished = false;
						break;
					}
				}

				// Nothing was consumed in this call, so no output is written and false tells the
				// caller there is no progress.
				if (xAxisShiftEnded && startPointIndex == pointIndex)
				{
					return false;
				}

				this.mf_AddExtraPoint(ref outputIndex, mc_zFit_RealtimeFillIntervalX, mc_zFit_RealtimeFillIntervalX_nm1, lastOutputIndex, maxYX, currentMaxY, minYX, currentMinY, false);

				m_lastFinishedPointIndex = pointIndex;
				// Remembers whether the span closed; false means the next call continues it
				// instead of starting fresh.
				m_zFit_Any_Changes_On_This_Block = spanFinished;

				if (!spanFinished)
				{
					break;
				}

				//next span begins from the point that ended this one
				m_fillIntervalEndX += unitsInCoordSpace;

				currentMaxY = currentMinY = currentPoint.Y;

				double pointX = currentPoint.X;
				spanStartX = pointX;
				maxYX = pointX;
				minYX = pointX;

				minimumYPointIndex = maximumYPointIndex = pointIndex;

				// A gap in the data wider than one pixel would leave the span end behind the new
				// start, so the end is re-anchored one pixel past the point.
				if (m_fillIntervalEndX < spanStartX)
				{
					m_fillIntervalEndX = spanStartX + unitsInCoordSpace;
				}

				pointIndex = pointIndex + 1;

				mc_zFit_RealtimeFillIntervalX = spanStartX;
				mc_zFit_RealtimeFillIntervalX_nm1 = spanStartX;

				// Past the visible X maximum, the single seed span is emitted and drawing stops.
				if (xMax < spanStartX)
				{
					this.mf_AddExtraPoint(ref outputIndex, mc_zFit_RealtimeFillIntervalX, mc_zFit_RealtimeFillIntervalX_nm1, lastOutputIndex, maxYX, currentMaxY, minYX, currentMinY, false);
					break;
				}
			}

			// True only when at least one point was consumed.
			return !(startPointIndex == pointIndex);
		}

		#region Internal Polyline

		internal override void mp_Block_Poly_ChangeFill(double xMax2, double xMax, int now_fi_len, int length_times3, ref ColorRD[] colfSolidAr, ref float[][] intervalColorCoords, ref double[][,] intervalYSamples, ref float[][][] intervalCoordsArray, ref float[][][,] intervalUserToDeviceArray, ref double[][][,] intervalUserArray, int g_pointCountCorrect, bool fillCursorActive, MultiSeriesCommonProperties multiSeriesCommProp, bool IS_FILLSIGNAL, int intervalIndex)
		{
			base.mp_Block_Poly_ChangeFill(xMax2, xMax, now_fi_len, length_times3, ref colfSolidAr, ref intervalColorCoords, ref intervalYSamples, ref intervalCoordsArray, ref intervalUserToDeviceArray, ref intervalUserArray, g_pointCountCorrect, fillCursorActive, multiSeriesCommProp, IS_FILLSIGNAL, intervalIndex);

			// When filling, the Y samples are kept for the fill; otherwise the interval gets the
			// block array itself in place of copied user values.
			if (m_fillCurves)
			{
				//clear all but 1 interval
				intervalCoordsArray[intervalIndex] = null;
				intervalUserToDeviceArray[intervalIndex] = null;
				intervalUserArray[intervalIndex] = null;
			}
			else
			{
				//clear samples
				intervalYSamples[intervalIndex] = null;

				//clear all but 1 interval
				intervalCoordsArray[intervalIndex] = null;
				intervalUserToDeviceArray[intervalIndex] = null;

				//the blocks
				intervalUserArray[intervalIndex] = m_blocks;
			}

			multiSeriesCommProp.AxisFactor[intervalIndex, 0] = unitsInPx;
		}

		#endregion

		#region ending

		public override bool GetXMinMax(out double xMin, out double xMax)
		{
			if (0 < m_pointCount)
			{
				xMin = m_blocks[m_fromBlockIndexToRender][0, 0];

				//the maximum sample in maximum block index is the last one as the current stack point counts will be the same
				int last_added_block = (m_fromBlockIndexToRender + m_blocksToRender - 1) % m_maxBlockCount;

				//take the last point of the last rendered block
				xMax = m_blocks[last_added_block][m_blocks[last_added_block].GetLength(0) - 1, 0];
				return true;
			}
			xMin = xMax = 0;
			return false;

		}

		public LineSeriesCoordinateSolveResult SolveYCoordAtXCoord(float x, bool useDIP = false)
		{
			return mf_SolveYCoordAtXCoord(x, -1, useDIP);
		}

		public override LineSeriesValueSolveResult SolveYValueAtXValue(double x)
		{
			if (m_disposed)
			{
				throw new ObjectDisposedException(StringTable.Get(2621), StringTable.Get(2604));
			}

			LineSeriesValueSolveResult result = new LineSeriesValueSolveResult();
			result.SolveStatus = LineSeriesSolveStatus.NoPointsFound;
			result.NearestX = double.NaN;

			if (m_axisX == null || m_pointCount < 1)
			{
				return result;
			}

			lock (m_threadLocker)
			{
				if (m_isDrawing)
				{
					throw new Exception(StringTable.Get(2684) + m_drawCounter);
				}

				// X before the oldest or after the newest point yields NoPointsFound rather than
				// an extrapolated value.
				if (x < m_blocks[m_fromBlockIndexToRender][0, 0])
				{
					return result;
				}

				int last_block_index_in_cycle = mf_GetBlockIndexFromPointIndex();

				//check against the last point added
				if (m_blocks[last_block_index_in_cycle][m_blocks[last_block_index_in_cycle].GetLength(0) - 1, 0] < x)
				{
					return result;
				}

				int wholeBlockIndex, blockPointIndex;

				int pointIdx = mf_FindPointIndex(x, out wholeBlockIndex, out blockPointIndex);

				if (pointIdx < 0)
				{
					return result;
				}

				PointDouble2D point1 = mf_Block_GetItemValue(wholeBlockIndex, blockPointIndex);

				//exact point
				if (point1.X == x)
				{
					result.SolveStatus = LineSeriesSolveStatus.OK;
					result.NearestX = point1.X;
					result.NearestDataPointIndex = pointIdx;
					result.YMin = result.YMax = point1.Y;
					return result;
				}
				else if (pointIdx + 1 < m_pointCount)
				{
					PointDouble2D point2 = mf_Block_GetItemValue(pointIdx + 1);

					//right point is NaN - break line condition? get closest point then
					if (double.IsNaN(point2.X))
					{
						result.SolveStatus = LineSeriesSolveStatus.OK;
						result.NearestX = x;
						result.NearestDataPointIndex = pointIdx;
						result.YMin = result.YMax = point1.Y;
						return result;
					}

					double dpDistUC = point2.X - point1.X;
					double yDiff = point2.Y - point1.Y;

					//nearest of the two points
					if (Math.Abs(point1.X - x) < Math.Abs(point2.X - x))
					{
						result.NearestX = point1.X;
						result.NearestDataPointIndex = pointIdx;
					}
					else
					{
						result.NearestX = point2.X;
						result.NearestDataPointIndex = pointIdx + 1;
					}

					//linear interpolation between the two points
					result.YMin = result.YMax = point1.Y + (x - point1.X) / dpDistUC * yDiff;
					result.SolveStatus = LineSeriesSolveStatus.OK;
				}
				else
				{
					result.SolveStatus = LineSeriesSolveStatus.OK;
					result.NearestX = point1.X;
					result.NearestDataPointIndex = pointIdx;
					result.YMin = result.YMax = point1.Y;
				}
			}
			return result;
		}

		/// <summary>
		/// Series points.
		/// </summary>
		[Description("Series points.")]
		public double[][,] Points
		{
			set
			{
				if (m_disposed)
				{
					throw new ObjectDisposedException(StringTable.Get(2523), StringTable.Get(2506));
				}

				// Assigning appends the given arrays as blocks; the property has no getter.
				mf_AddToBlocks(value, false);
				mp_AddDataModified(this, this, 32u, "");
			}
		}

		/// <summary>
		/// Added point count.
		/// </summary>
		[Description("Added point count.")]
		public int PointCount
		{
			get
			{
				if (m_disposed)
				{
					throw new ObjectDisposedException(StringTable.Get(2539), StringTable.Get(2330));
				}
				return m_pointCount;
			}
		}

		/// <summary>
		/// Line rendering limit on y-axis.
		/// </summary>
		[Description("Line rendering limit on y-axis.")]
		public LimitYToSegment LimitYToStackSegment
		{
			get
			{
				if (m_disposed)
				{
					throw new ObjectDisposedException(StringTable.Get(2367), StringTable.Get(2341));
				}

				return m_eLimitYToSegment;
			}
			set
			{
				if (m_disposed)
				{
					throw new ObjectDisposedException(StringTable.Get(2420), StringTable.Get(2202));
				}

				if (value != m_eLimitYToSegment)
				{
					m_eLimitYToSegment = value;
					mp_AddDataModified(this, this, 0u, "");
				}

			}
		}

		#endregion

	}
}
