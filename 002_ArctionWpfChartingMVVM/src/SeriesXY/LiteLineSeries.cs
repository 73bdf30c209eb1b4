using System;
using System.ComponentModel;
using System.Windows;
using System.Collections.Generic;
using System.Threading;
using System.Linq;
using System.Runtime.CompilerServices;

using Arction.Wpf.ChartingMVVM.Views;
using Arction.Wpf.ChartingMVVM.Views.ViewXY;
using Arction.Wpf.ChartingMVVM.Axes;
using Arction.Wpf.ChartingMVVM.Internal;

namespace Arction.Wpf.ChartingMVVM.SeriesXY
{
	[Serializable()]
	[Description("Lite line series. Uses arrays of points as input data: double[N,2]. Can be only used with Linear axis and DirectX11 engine.")]
	public class LiteLineSeries : BlockSeriesBase<double[,]>, ILevelTriggable, ISingleLineSeriesSolveResultReturningSeries, IDataReader, IRealtimeShiftable, ITrackable
	{
		#region public Constructors/Destructors
		
		public LiteLineSeries()
		{
		}

		public LiteLineSeries(ViewXY owner, AxisX axisX, AxisY axisY)
			: base(owner, axisX, axisY)
		{
		}
		
		#endregion Constructors/Destructors

		protected override void Construct()
		{
			base.Construct();
		}
		
		#region public Methods
		public int AddPoints(double[,] data, bool invalidateChart)
		{
			return this.lwhdg(data, invalidateChart);
		}
		
		public PointDouble2D GetPointAtIndex(int index)
		{
			return this[index];
		}

		public PointDouble2D this[int index]
		{
			get
			{
				int firstX, lastX;
				PointDouble2D point;
				
				firstX = this.xmipm;
				lastX = this.xmire[firstX];
				
				// The walk starts at block xmipm, with lastX holding the global index of that
				// block's first point.
				if (rcgxu(index, ref firstX, ref lastX, out point))
				{
					return point;
				}
				else
				{
					throw new IndexOutOfRangeException(string.Format(DefaultTexts.DataPointWithIndexNotFound, index));
				}
			}
		}
		
		/// <summary>
		/// Seeks trigger position (and stores it to <paramref name="trigPosX"/>) starting from <paramref name="seekStartX"/>.
		/// </summary>
		/// <param name="trigPosX">X-position for the found trigger position</param>
		/// <param name="trigLevel">Trigger level</param>
		/// <param name="seekStartX">X-position where to start trigger seeking</param>
		/// <param name="seekEndX">X-position where to end trigger seeking</param>
		/// <param name="edge">Trigger edge direction</param>
		/// <returns>True if trigger position was found</returns>
		public bool SeekTriggerPos(out double trigPosX, double trigLevel, double seekStartX, double seekEndX, TriggeringEdge edge)
		{
            #region Exceptions
            if (this.iklkn)
            {
                throw new ObjectDisposedException("Data series '" + this.Name + "' was disposed.", "LiteLineSeries.SeekTriggerPos");
            }
            #endregion
            
            // Reads happen under xmiyp so block contents cannot change during the seek.
            lock (xmiyp)
			{
				if (xmiqt)
				{
					throw new Exception(DefaultTexts.OldDataDisposedFriendly + this.xmirn);
				}
				
				int posWithinFirstX, posFirstY;
				
				// find previous segment from the seek start X.
				int currentX = this.rcgye(seekStartX, out posWithinFirstX, out posFirstY);
				
				// A negative index means no start segment exists; trigPosX is set to 0.
				if (currentX < 0)
				{
					trigPosX = 0;
					return false;
				}
				
				return pplvr(out trigPosX, currentX, posWithinFirstX, trigLevel, seekStartX, seekEndX, edge);
			}
		}
		
		public void DeletePointsBeforeX(double xValue, bool compactMemory = true)
		{
			int foundSmallerIndex = this.rcgyh(xValue);

			this.lwhdj(xValue, foundSmallerIndex, compactMemory);
		}
		#endregion Public Methods

		#region Internal Base Implementation
		
		internal override void rcgxt()
		{
			this.SetValue(PointCountProperty, this.xmilq);
		}
		
		/// <summary>
		/// Gets X scale value (X axis unit to screen pixel scale)
		/// </summary>
		/// <param name="startX">Start X-axis value</param>
		/// <param name="endX">End X-axis value</param>
		/// <param name="detailScaleValue">Detail value for preciseness. 1.0 is the default. Smaller means better detail but degrades performance</param>
		internal override double rcgyf(double startX, double endX, float detailScaleValue)
		{
			int firstPos = SeriesBaseXY.eyyke(this, startX, this.xmilq);
			int lastPos = SeriesBaseXY.eyyke(this, endX, this.xmilq);
			
			PointDouble2D firstPoint;
			PointDouble2D lastPoint;
			
			rcgxu(firstPos, out firstPoint);
			rcgxu(lastPos, out lastPoint);
			
			// Get dest rect in pixel space.
			float lastXInPixels = this.xmiaq.fpfkv(lastPoint.X, false, null);
			float firstXInPixels = this.xmiaq.fpfkv(firstPoint.X, false, null);
			
			// "This many samples are compressed to single pixel"
			double srcMapWidthInSamples = (lastPos - firstPos) / (lastXInPixels - firstXInPixels);
			
			// Keeps the ratio positive when pixel X decreases as X grows.
			if (srcMapWidthInSamples < 0)
			{
				srcMapWidthInSamples = -srcMapWidthInSamples;
			}
			
			int x = (int)srcMapWidthInSamples;
			
			// Writes xmiqr only when the integer part changes.
			if (x != this.xmiqr)
			{
				this.xmiqr = x;
			}
			
			return srcMapWidthInSamples;
		}
		
		/// <summary>
		/// Gets the point count in the specific index
		/// </summary>
		/// <param name="blockIndex">The index</param>
		/// <returns>Point count</returns>
		[MethodImplAttribute(MethodImplOptions.AggressiveInlining)]
		internal override int rcgxv(int blockIndex)
		{
			//check if we've hit end-of-series, i.e a null array -> prevents crashing in continuous charts
			if (xmiro[blockIndex] != null)
				return xmiro[blockIndex].GetLength(0);

            return 0;
		}
		
		[MethodImplAttribute(MethodImplOptions.AggressiveInlining)]
		internal override double rcgxw(int blockIndex, int pointIndex)
		{
			return xmiro[blockIndex][pointIndex, 1];
		}
		
		[MethodImplAttribute(MethodImplOptions.AggressiveInlining)]
		internal override PointDouble2D rcgxz(int blockIndex, int pointIndex)
		{
			return new PointDouble2D((this.xmiro[blockIndex][pointIndex, 0]),
			                         (this.xmiro[blockIndex][pointIndex, 1]));
		}
		
		[MethodImplAttribute(MethodImplOptions.AggressiveInlining)]
		internal override int rcgyg(double[,] data)
		{
			if (data == null)
				return 0;
			return data.GetLength(0);
		}
		
		internal override void rcgyd()
		{
			base.rcgyd();
			// Blocks
			this.xmiro = new double[this.xmips][,];
		}
		
		internal override double rcgyi(int index)
		{
			PointDouble2D pt = this.pplwj(index);
			return pt.X;
		}
		
		internal override void rcgya(double minY, double maxY, int triggeringPointIndex)
		{
			base.rcgya(minY, maxY, triggeringPointIndex);
			
			#region Show level triggering marker
			_ = this.xmhzk;
			
			#region Mouse highlight method differs for markers
			if (this.IsHighlighted())
			{
				if (m_mouseHighlight == Arction.Wpf.ChartingMVVM.Highlight.Blink)
				{
					_ = this.xmhzi.rdxjh;
					return;
				}
				
				ExtensionsClass.jdoza(DefaultColors.srgim);
			}
			#endregion
			#endregion
		}
		
		/// <summary>
		/// Finds the index of the last point in the block whose X-value is at or before <paramref name="xValue"/>.
		/// </summary>
		/// <param name="iBlock">Index for the block to search from</param>
		/// <param name="xValue">X-value to search for</param>
		internal int rcgxp(int iBlock, double xValue)
		{
			// Assumes the block is non-null, holds at least one point, and has X ascending within
			// it; the binary search relies on that order.
			double[,] array = xmiro[iBlock];
			
			//if value is smaller than the FIRST value, use the first point
			if (xValue <= array[0, 0])
			{
				return 0;
			}
			
			int len = array.GetLength(0) - 1;
			
			//if the value is larger than the LAST value, use the last point
			if (array[len, 0] <= xValue)
			{
				return len;
			}
			
			//perform binary search
			
			// min index: 0
			// max index: data.Length-1
			int iPos = 0;
			// Loop invariant: array[iPos, 0] <= xValue, and every index above len has X greater
			// than xValue. The loop ends when the two bounds meet.
			while (iPos != len)
			{
				// Ceiling keeps midPos above iPos, so iPos = midPos always moves forward. With
				// floor, iPos = 3 and len = 4 would give midPos = 3 and loop forever.
				int midPos = (int)Math.Ceiling(((double)(iPos) + (double)(len)) / 2);
				
				if (xValue < array[midPos, 0])
				{
					len = midPos - 1;
				}
				else
				{
					iPos = midPos;
				}
			}
			
			//value found
			return iPos;			
		}
		
		
		/// <summary>
		/// Finds the from block for  given <paramref name="xValue"/>.
		/// </summary>
		internal override int rcgye(double xValue, out int fromBlockIndex, out int fromPointIndex)
		{
			fromPointIndex = 0;

			#region Edge cases; value isn't in the series
			// A null first block or an xValue at or before the first X returns 0 with block xmipm
			// and point 0. An empty series therefore reports index 0, not a negative value.
			if (this.xmiro[this.xmipm] == null || xValue <= this.xmiro[this.xmipm][0, 0])
			{
				fromBlockIndex = this.xmipm;
				return 0;
			}
			
			int firstX = this.xmipm;
			
			fromBlockIndex = pplvj();
			
			int lengthHistorient = this.xmiro[fromBlockIndex].GetLength(0) - 1;
			
			// An xValue past the last stored X clamps to the last point of the last block.
			if (this.xmiro[fromBlockIndex][lengthHistorient, 0] < xValue)
			{
				fromPointIndex = lengthHistorient;
				
				return this.tsvjt() - 1;
			}
			#endregion

			#region set to firstX (history) if the value is inside the block; x<=v<=lastX
			// When pplvj() lies below xmipm, the block ring has wrapped. The search then covers
			// 0..fromBlockIndex if xValue falls there, otherwise xmipm..xmips-1.
			if (fromBlockIndex < firstX)
			{
				if (this.xmiro[0][0, 0] <= xValue && xValue <= this.xmiro[fromBlockIndex][this.xmiro[fromBlockIndex].GetLength(0) - 1, 0])
				{
					firstX = 0;
				}
				else
				{
					fromBlockIndex = this.xmips - 1;
				}
			}
			#endregion

			#region search the block from the series
			int iPos = firstX;
			//binary search
			while (iPos != fromBlockIndex)
			{
				// Same ceiling midpoint as in rcgxp, applied to block first-X values. It stops the
				// block search from stalling when the bounds differ by one.
				int midPos = (int)System.Math.Ceiling(((double)(iPos) + (double)(fromBlockIndex)) / 2);
				
				if (xValue < this.xmiro[midPos][0, 0])
				{
					fromBlockIndex = midPos - 1;
				}
				else
				{
					iPos = midPos;
				}
			}
			#endregion
			
			fromBlockIndex = iPos;
			
			//Time to get the point index, which is matched with given xValue + block index
			fromPointIndex = this.rcgxp(fromBlockIndex, xValue);
			
			// Global index = xmire (points before this block) + the index inside the block.
			// Example: xmire = 300 and point 7 give 307.
			return this.xmire[fromBlockIndex] + fromPointIndex;
		}
		
		/// <summary>
		/// Gets index of the point at or just before given X-value.
		/// </summary>
		/// <param name="xValue">X-position to look index from.</param>
		/// <returns>Found index.</returns>
		internal override int rcgyh(double xValue)
		{
			int em = 0;
			int cfv = 0;

            return rcgye(xValue, out em, out cfv);
		}
		
		double IDataReader.veldw(int index)
		{
			PointDouble2D point;
			if (rcgxu(index, out point))
			{
				return point.X;
			}
			return double.NaN;
		}
		
		double IDataReader.veldx(int index)
		{
			double value;
			if (pplvk(index, out value))
			{
				return value;
			}
			return double.NaN;
		}
		
		int IDataReader.tsvkb()
		{
			return xmilq;
		}
		
		/// <summary>
		/// Determines whether specified <paramref name="index"/> belongs to a given active block(limits)
		/// </summary>
		/// <param name="index">The index of the point</param>
		/// <param name="firstX">Reference to the block index</param>
		/// <param name="lastX">Last X indexed within current block, where all the points are stored e.g. [0, 3], [1, 44], [2, 102]</param>
		/// <param name="point">The data point</param>
		/// <returns>True if point is found and is inside the block, false if not</returns>
		internal override bool rcgxu(int index, ref int firstX, ref int lastX, out PointDouble2D point)
		{
			#region Exception
			// Indexes at or past xmilq fail fast with a NaN point, before any block walk.
			if (xmilq <= index)
			{
				point = new PointDouble2D(double.NaN, double.NaN);
				return false;
			}
			#endregion
			
			#region Try to retrieve the given data point index from the block, found previously
			int start = firstX;
			int historyLength = rcgxv(firstX);
			// rcgxv returns 0 for a null block, so the walk stops at the end of the stored data.
			while (0 < historyLength)
			{
				// Example: lastX = 100 and a block of 50 points cover indexes 100..149. Index 120
				// is point 20 of that block.
				if (index < lastX + historyLength)
				{
					firstX = start;
					point = rcgxz(start, index - lastX);
					return true;
				}
				else
				{
					lastX = lastX + historyLength;
					start = start + 1;
					//index of more blocks
					if (xmips <= start)
					{
						//start index from 0
						start = 0;
					}
					
					historyLength = rcgxv(start);
				}
			}
			#endregion
			
			//returning [NaN, NaN] point to indicate that nothing was retrieved
			point = new PointDouble2D(double.NaN, double.NaN);
			return false;
		}
		
		[MethodImplAttribute(MethodImplOptions.AggressiveInlining)]
		internal override bool rcgyb(double limitX, ref int i, ref int currX, ref bool breakLoop,
		                             int pointCount, int ToEnd,
		                             ref double max, ref double min,
		                             ref int maxX, ref int minX)
		{
			//data may contain points which are closer to each other than 1 pixel in screen, take that into account here
			double pixelSizeInValue = double.NaN;

			#region Calculate pixelSizeInValue (optimize)
			double[] start_end;
			this.xmiaq.CoordsToValues(new[] {(int) this.xmiaq.xmjos.cunxg.Left, (int) this.xmiaq.xmjos.cunxg.Right}, out start_end, false);
			// Axis value per screen pixel. Example: values 0..10 across 500 px give 0.02.
			pixelSizeInValue = (start_end[1] - start_end[0]) / (this.xmiaq.xmjos.cunxg.Width);
			//pixel in value is X distance
			
			if (pixelSizeInValue < 0)
			{
				pixelSizeInValue = -pixelSizeInValue;
			}
			
			#endregion

			#region Set initial "to", "from" values so the first frame can be calculated
			double nextX;
			double to;
			double from;
			
			// Resumes a column left unfinished by an earlier call. The from/to order depends on
			// whether the cached min matches the stored row.
			if (this.m_useCache == false && !double.IsNaN(this.xmiqd))
			{
				//not first call, or we've tried calculating and failed, so we need to re-use the values
				#region Cache calculation continued
				if (min == this.xmiqf[this.xmiqi, 1])
				{
					from = this.xmiqf[this.xmiqi, 0];
					to = this.xmiqf[this.xmiqi, 2];
					
				}
				else
				{
					from = this.xmiqf[this.xmiqi, 2];
					to = this.xmiqf[this.xmiqi, 0];
				}
				
				nextX = this.xmiqd - pixelSizeInValue;

				#endregion
			}
			else
			{
				//1st call:
				// next = first x
				if (double.IsNaN(this.xmiqd))
				{
					//assuming this is the first call, we need to check for broken x pos
					nextX = this.rcgyi(i);
					
					// xmiqd marks the right edge of the current one-pixel column.
					this.xmiqd = nextX + pixelSizeInValue;
				}
				else
				{
					//retrying a broken section
					nextX = this.xmiqd - pixelSizeInValue;
				}
				
				if (minX == i)
				{
					from = nextX;
				}
				else
				{
					from = this.rcgyi(minX);
				}
				
				if (maxX == i)
				{
					to = nextX;
				}
				else
					to = this.rcgyi(maxX);
				
				this.m_frameStartX = nextX;
				this.m_frameEndX = nextX;
				
				#region First ever data point or there was a gap in x -> end previous frame	
				if (0 <= this.xmird)
				{
					#region Increment current X pos
					currX = currX + 1;
					
					if (ToEnd < currX)
					{
						// Reset
						currX = 0;
					}
					#endregion
				}

				#endregion
			}
			#endregion
			
			//check for break in x continuity
			breakLoop = false;
			
			while (i < this.xmilq && breakLoop == false)
			{
				bool bDone = true;
				//read next point
				PointDouble2D rawPt = default(PointDouble2D);
				
				#region gap y must be continuos
				// Gathers every point left of the column edge into one min/max pair, so points
				// closer than a pixel draw as one vertical span.
				while (nextX < this.xmiqd)
				{
					if (this.rcgxu(i, ref this.xmipv, ref this.xmipw, out rawPt))
					{
						if (this.xmiqd <= rawPt.X)
						{
							break;
						}
						this.m_frameEndX = rawPt.X;
						double y = rawPt.Y;
						
						// Each point updates max or min, not both in one pass. from/to keep the X
						// of the extremes so their order can be drawn.
						if (max < y)
						{
							max = y;
							maxX = i;
							to = rawPt.X;
						}
						else if (y < min)
						{
							min = y;
							minX = i;
							from = rawPt.X;
						}
						
						i++;
					}
					else
					{
						// A point that cannot be read ends the pass. State is saved below so the
						// next call can continue from here.
						breakLoop = true;
						bDone = false;
						break;	
					}
				}
				#endregion

				#region x-value is damaged	
				if (breakLoop == true)
				{
					if (pointCount == i)
					{
						//no data points
						return false;
					}
				}
				#endregion

				#region Write result to array
				pplvm(ref currX, this.m_frameStartX, this.m_frameEndX, ToEnd, to, max, from, min, false);
				#endregion

				#region Save info about x-y cache
				// Saves the resume index and whether the column finished. The next call uses these
				// to choose between the cache branch and a fresh start.
				this.xmird = i; //innerIndex
				this.m_useCache = bDone; //useCache

				#region break in x -> save min max calculations
				if (bDone == false)
				{
					break;	
				}	
				#endregion

				this.xmiqd = this.xmiqd + pixelSizeInValue;
				#endregion
				
				#region Calculate next min max area
				// The point that crossed the column edge seeds the min/max of the next column.
				max = min = rawPt.Y;
				
				double x = rawPt.X;
				nextX = x;
				to = from = x;
				maxX = minX = i;

				// A jump in X larger than a pixel moves the column edge past the new point rather
				// than stepping one pixel at a time.
				if (this.xmiqd < nextX)
				{
					this.xmiqd = nextX + pixelSizeInValue;
				}
				
				i = i + 1;
				#endregion
				
				#region save the current state from we stopped
				this.m_frameStartX = nextX;
				this.m_frameEndX = nextX;

				// Past limitX the current column is flushed and the pass stops.
				if (limitX < nextX)
				{
					pplvm(ref currX, this.m_frameStartX, this.m_frameEndX, ToEnd, to, max, from, min, false);
					
					break;
				}
				#endregion
			}
			
			// False only when every point up to pointCount was consumed.
			return (pointCount != i);
		}
		
		internal override void rcgyc(double minX, double maxX,
		                             int fromIndex, int toIndex,
		                             ref Arction.RenderingDefinitions.ColorRD[] pointColors,
		                             ref float[][] xPosPixels,
		                             ref double[][,] values,
		                             ref float[][][] xPosPixelsAdjust,
		                             ref float[][][,] valueAdjust,
		                             ref double[][][,] adjustmentData,
		                             int seriesGroupCount,
		                             bool adjustYBySampleValue,
		                             Arction.RenderingDefinitions.MultiSeriesCommonProperties commonProps,
		                             bool lightScattering,
		                             int seriesGroupIndex)
		{
			//first base
			base.rcgyc(minX, maxX, fromIndex, toIndex, ref pointColors,
			           ref xPosPixels, ref values, ref xPosPixelsAdjust, ref valueAdjust,
			           ref adjustmentData, seriesGroupCount,
			           adjustYBySampleValue, commonProps, lightScattering, seriesGroupIndex);
			
			//then modify the data to be better for this series type
			if (this.xmirc)
			{
				//doesn't use x/y -pixel arrays
				xPosPixelsAdjust[seriesGroupIndex] = null;
				valueAdjust[seriesGroupIndex] = null;
				adjustmentData[seriesGroupIndex] = null;
			}
			else
			{
				values[seriesGroupIndex] = null; //doesn't use one big "blob" of values, uses adjustmentData instead
				xPosPixelsAdjust[seriesGroupIndex] = null; //doesn't adjust x-pixels
				valueAdjust[seriesGroupIndex] = null; //doesn't adjust y-pixels
				// Hands over the block array itself, in the layout [block][point, 0 = X / 1 = Y].
				adjustmentData[seriesGroupIndex] = this.xmiro; //it uses adjustmentData : [history block][index][x, y]
			}
			
			commonProps.AxisFactor[seriesGroupIndex, 0] = this.xmiqz;
		}
		#endregion

		#region Internal Base Implementation - Cartesian
		
		internal override float rcgxx(float renderAreaWidthInPixels, double dValValue, float renderAreaHeightInPixels)
		{
			return 2f / renderAreaHeightInPixels;
		}
		
		internal override float rcgxy(float renderAreaWidthInPixels, float renderAreaHeightInPixels, float dValX,
		                              double yValueMin, double yValueMax, double currentY,
		                              float ndcYAxisHeight)
		{
			return -1f + (float)(2 * (dValX / renderAreaWidthInPixels + (yValueMin - yValueMax) / currentY * renderAreaHeightInPixels));
		}
		
		#endregion Internal Base Implementation - Cartesian

		#region public Implementation
		/// <summary>
		/// Gets the minimum and maximum Y values of the data in the given point range.
		/// </summary>
		/// <param name="yMin">Reference to a variable into which the minimum Y value is stored.</param>
		/// <param name="yMax">Reference to a variable into which the maximum Y value is stored.</param>
		/// <param name="xRangeMin">The minimum X value of the data range to get min/max values from.</param>
		/// <param name="xRangeMax">The maximum X value of the data range to get min/max values from.</param>
		/// <param name="ignoreZeros">Ignore zero values for min/max (optimization).</param>
		/// <returns>True if points with Y values were found. False if not.</returns>
		public override bool GetMinMaxFromXRange(out double yMin, out double yMax, double xRangeMin, double xRangeMax, bool ignoreZeros)
		{
			#region Exceptions
			if (this.iklkn)
			{
				throw new ObjectDisposedException("Data series '" + this.Name + "' was disposed.", "LiteLineSeries.GetMinMaxFromXRange");
			}
			#endregion

			#region Initial values
			int firstX;
			int firstPointIndex;
			
			int currentX = this.rcgye(xRangeMin, out firstX, out firstPointIndex);

			if (currentX < 0)
			{
				#region Range is entirely before or after data.
				currentX = 0;
				firstX = 0;
				firstPointIndex = 0;
				#endregion
			}

			// Starts reversed so the first Y found sets both limits. If no point qualifies, yMin
			// stays above yMax.
			double valueMin = double.MaxValue;
			double valueMax = double.MinValue;

			double currentY;
			
			int currentXForEndRange;
			int currentPointIndexForEndRange;
			int endRangeBlockIndex = this.rcgye(xRangeMax, out currentXForEndRange, out currentPointIndexForEndRange);
			
			
			// Global index of the first point in the start block, used as the start of the block walk.
			int lastX = this.xmire[firstX];
			#endregion
			for (; currentX <= endRangeBlockIndex; currentX++)
			{
				if (this.pplwh(currentX, ref firstX, ref lastX, out currentY))
				{
					#region Data point was found with given X
					//Ignore zeros
					if (ignoreZeros == false || currentY != 0)
					{
						if (currentY > valueMax)
						{
							valueMax = currentY;
						}
						if (currentY < valueMin)
						{
							valueMin = currentY;
						}
					}
					#endregion
				}
			}

			yMin = valueMin;
			yMax = valueMax;
			return valueMin <= valueMax;
		}

		/// <summary>
		/// Gets the whole min max from the data.
		/// </summary>
		/// <param name="xMin">Reference to a variable into which the minimum X value is stored.</param>
		/// <param name="xMax">Reference to a variable into which the maximum X value is stored.</param>
		/// <returns>True if points with X values were found. False if not.</returns>
		public override bool GetXMinMax(out double xMin, out double xMax)
		{
			#region High performance calculations for DataRangeXProperty
			if (0 < this.xmilq)
			{
				xMin = this.xmiro[this.xmipm][0, 0];
				// Last used block in the ring. Example: xmipm = 6, xmipu = 3 and xmips = 8 give (6
				// + 3 - 1) % 8 = 0.
				int lastI = (this.xmipm + this.xmipu - 1) % (this.xmips);
				xMax = this.xmiro[lastI][this.xmiro[lastI].GetLength(0) - 1, 0];
				return true;
			}
			#endregion
			
			else
			{
				xMin = xMax = 0;
				return false;
			}
		}
		
		[NonSerialized]
		private double m_frameStartX;
		[NonSerialized]
		private double m_frameEndX;
		[NonSerialized]
		private OldDataDroppedEventHandler m_oldDataDropped;
		[NonSerialized]
		private bool m_useCache = true;
		
		/// <summary>
		/// Raises the OldDataDropped event.
		/// </summary>
		/// <param name="newFirstExistingPointMinX">Minimum X of the first remaining data point</param>
		/// <param name="pDataPointMinX">X-value before which data was dropped</param>
		internal void rcgxq(double newFirstExistingPointMinX, double pDataPointMinX)
		{
			if (this.m_oldDataDropped != null)
			{
				OldDataDroppedLiteLineSeriesEventArgs args = new OldDataDroppedLiteLineSeriesEventArgs();
				args.DroppedBeforeX = pDataPointMinX;
				args.ExistingDataPointMinX = newFirstExistingPointMinX;
				args.Series = this;
				
				this.m_oldDataDropped(this, args);
			}
		}

		/// <summary>
		/// Attempts to solve the Y coordinate at given <paramref name="x"/> coordinate
		/// </summary>
		/// <param name="x">X-coordinate in pixels</param>
		/// <param name="useDIP">Determines if the coordinate(s) are in DIP (device-independent units)</param>
		public LineSeriesCoordinateSolveResult SolveYCoordAtXCoord(float x, bool useDIP = false)
		{
			return pplwg(x, -1, useDIP);
		}

		/// <summary>
		/// Solves line series Y value at given X-value.
		/// X-value must be inside the series X range.
		/// </summary>
		/// <param name="x">X-value to solve the Y from.</param>
		public override LineSeriesValueSolveResult SolveYValueAtXValue(double x)
		{
			#region Exceptions
			if (this.iklkn)
			{
				throw new ObjectDisposedException("Data series '" + this.Name + "' was disposed.", "LiteLineSeries.SolveYValueAtXValue");
			}
			#endregion

			LineSeriesValueSolveResult result = default(LineSeriesValueSolveResult);
			result.SolveStatus = LineSeriesSolveStatus.NoPointsFound;
			result.NearestX = double.NaN;

			if (this.xmiaq == null || this.xmilq < 1)
			{
				return result;
			}

			lock (xmiyp)
			{
				if (xmiqt)
				{
					throw new Exception(DefaultTexts.OldDataDisposedFriendly + this.xmirn);
				}
				
				#region X outside of data range left
				// Outside the stored X range the result stays NoPointsFound with NearestX NaN.
				if (x < this.xmiro[this.xmipm][0, 0])
				{
					return result;
				}
				#endregion
			
				#region X outside of data range right
				int lastIndex = pplvj();
				if (this.xmiro[lastIndex][this.xmiro[lastIndex].GetLength(0) - 1, 0] < x)
				{
					return result;
				}
				#endregion
			
				#region data point was found
				int foundBlockFromIndex;
				int foundPointFromBlockIndex;	
			
				int foundDataPointIndex = this.rcgye(x, out foundBlockFromIndex, out foundPointFromBlockIndex);

				if (foundDataPointIndex < 0)
				{
					return result;
				}
			
				PointDouble2D point = this.rcgxz(foundBlockFromIndex, foundPointFromBlockIndex);

				// An exact X match returns that point's Y without interpolation.
				if (point.X == x)
				{
					#region point values equal
					result.SolveStatus = LineSeriesSolveStatus.OK;
					result.NearestX = point.X;
					result.NearestDataPointIndex = foundDataPointIndex;
					result.YMin = result.YMax = point.Y;
					return result;
					#endregion
				}
				else
				{
					#region take also so called "next point".
				
				    // At the last point there is no neighbour to interpolate with, so its own Y is
				    // returned.
				    if (foundDataPointIndex + 1 < this.xmilq)
					{
						#region Found next point after found point.
					
						PointDouble2D nextPoint = this.pplwj(foundDataPointIndex + 1);
					
						// A NaN X in the next point marks a gap, so the found point's Y is used as
						// it stands.
						if (double.IsNaN(nextPoint.X))
						{
							#region Its +NaN point. So just use found point.
							result.SolveStatus = LineSeriesSolveStatus.OK;
							result.NearestX = x;
							result.NearestDataPointIndex = foundDataPointIndex;
							result.YMin = result.YMax = point.Y;
							return result;
							#endregion
						}
					
						double nextX = (nextPoint.X);
						double nextY = (nextPoint.Y);
					
						double distX = (nextX - point.X);
						double distY = (nextY - point.Y);
					
						#region Take the closest X-coordinate as the Nearest data point.
						double xDistanceToPoint1 = (point.X - x);
						double xDistanceToPoint2 = (x - nextPoint.X);
					
						// On equal distance the next point wins.
						if (Math.Abs(xDistanceToPoint1) < Math.Abs(xDistanceToPoint2))
						{
							result.NearestX = point.X;
							result.NearestDataPointIndex = foundDataPointIndex;
						}
						else
						{
							result.NearestX = nextPoint.X;
							result.NearestDataPointIndex = (foundDataPointIndex + 1);
						}
						#endregion

						// Linear interpolation. Example: points (0, 10) and (2, 20) at x = 1 give
						// 10 + 1/2 * 10 = 15.
						double y = (point.Y) + (x - point.X) / distX * distY;
						result.YMin = result.YMax = y;
						result.SolveStatus = LineSeriesSolveStatus.OK;
						return result;

						#endregion
					}
					else
					{
						#region Next point not found.
					
						result.SolveStatus = LineSeriesSolveStatus.OK;
						result.NearestX = point.X;
						result.NearestDataPointIndex = foundDataPointIndex;
						result.YMin = result.YMax = point.Y;
						return result;
						#endregion
					}
					#endregion
				}
				#endregion
			}
		}	
		#endregion
		
		#region OldDataDropped event
		/// <summary>
		/// The delegate to use for handlers that receive the OldDataDropped event.
		/// </summary>
		[Description("The delegate to use for handlers that receive the OldDataDropped event.")]
		public delegate void OldDataDroppedEventHandler(object sender, OldDataDroppedLiteLineSeriesEventArgs e);
		
		/// <summary>
		/// Occurs when old data samples have been dropped.
		/// </summary>
		[Description("Occurs when old data samples have been dropped.")]
		public event OldDataDroppedEventHandler OldDataDropped
		{
			add
			{
				// Lock-free subscribe: it retries until CompareExchange confirms no other thread
				// replaced the delegate between the read and the write.
				OldDataDroppedEventHandler lastHandler = this.m_oldDataDropped;
				while (true)
				{
					OldDataDroppedEventHandler handler2 = lastHandler;
					OldDataDroppedEventHandler value2 = (OldDataDroppedEventHandler)Delegate.Combine(handler2, value);
					lastHandler = System.Threading.Interlocked.CompareExchange(ref m_oldDataDropped, value2, handler2);
					if (object.ReferenceEquals(lastHandler, handler2))
						break;
				}
			}
			remove
			{
				// Same retry loop for unsubscribe, so handlers added or removed at the same time
				// on other threads are not lost.
				OldDataDroppedEventHandler lastHandler = this.m_oldDataDropped;
				while (true)
				{
					OldDataDroppedEventHandler handler2 = lastHandler;
					OldDataDroppedEventHandler value2 = (OldDataDroppedEventHandler)Delegate.Remove(handler2, value);
					lastHandler = System.Threading.Interlocked.CompareExchange(ref m_oldDataDropped, value2, handler2);
					if (object.ReferenceEquals(lastHandler, handler2))
						break;
				}
			}
		}
		#endregion
		
		#region Dependency properties
		public static readonly DependencyProperty PointCountProperty = DependencyProperty.Register(nameof(PointCount), typeof(int), typeof(LiteLineSeries),
		    new PropertyMetadata(0));
		
		/// <summary>
		/// Point series points as "arrays of points". Each array must contain at least 1 point. 
		/// </summary>
		public static readonly DependencyProperty PointsProperty = DependencyProperty.Register(nameof(Points), typeof(double[][,]), typeof(LiteLineSeries),
			new PropertyMetadata(null, WhenPointsChanged));

		private static void WhenPointsChanged(DependencyObject oObject, DependencyPropertyChangedEventArgs e)
		{
			LiteLineSeries series = (LiteLineSeries) oObject;
			double[][,] newValue = (double[][,]) e.NewValue;

			// Only a reference comparison. Assigning the same array again after editing its
			// contents does not reload it.
			if (series.xmiro == newValue)
			{
				//Content has not been changed.
				return;
			}
			
			//Remove old content - if any
			series.lwhdd(newValue, false);

			if (newValue != null)
			{
				//Refresh initial report
				series.xmirf.XMin = newValue[0][0, 0];
				// XMax comes from the last point of the last array, which assumes X ascends across
				// arrays.
				series.xmirf.XMax = newValue[newValue.GetLength(0) - 1][newValue[newValue.GetLength(0) - 1].GetLength(0) - 1, 0];
			}
			
			// PointCount is refreshed after lwhdd, so it reflects the newly loaded arrays.
			series.SetCurrentValue(PointCountProperty, series.xmilq);

			series.ckvgs(32u, null);
		}
		
		public static readonly DependencyProperty LimitYToStackSegmentProperty = DependencyProperty.Register(
			nameof(LimitYToStackSegment), typeof(LimitYToSegment), typeof(LiteLineSeries),
			new PropertyMetadata(Arction.Wpf.ChartingMVVM.SeriesXY.LimitYToSegment.None, WhenLimitYToStackSegmentChanged));

		private static void WhenLimitYToStackSegmentChanged(DependencyObject oObject, DependencyPropertyChangedEventArgs e)
		{
			LiteLineSeries series = oObject as LiteLineSeries;

			LimitYToSegment newValue = (LimitYToSegment) e.NewValue;

			if (newValue == series.m_eLimitYToSegment)
			{
				//Value not changed.
				return;
			}

			series.m_eLimitYToSegment = newValue;
			
			series.ckvgs(0u, null);
		}
		#endregion

		#region public Properties
		
		[Description("Sets series points. This is a dependency property.")]
		public double[][,] Points
		{
			set
			{
                this.SetValue(PointsProperty, value);
            }
		}
		
		[Description("Gets added point count.")]
		public int PointCount
		{
            get
            {
                return (int)this.GetValue(PointCountProperty);
            }
		}
		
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
		#endregion public Properties

		
		#region Freezable overrides
		protected override Freezable CreateInstanceCore()
		{
			return new LiteLineSeries();
		}
		#endregion
	}
}
