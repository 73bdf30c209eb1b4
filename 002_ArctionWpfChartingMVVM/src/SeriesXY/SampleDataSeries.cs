/*
 * Keeps a uniformly sampled series. The Y values live in a float or a double array, chosen by
 * m_enumSampleFormat, and X is never stored: sample i sits at m_dFirstSampleTimeStamp + i /
 * m_dSamplingFrequency. Samples arrive through the SamplesDouble and SamplesSingle dependency
 * properties (their change callbacks replace the whole array), through AddSamples or LoadFromCSV.
 * They leave through DeleteSamplesBeforeX or Clear. Readers turn an X into an index with (x -
 * first) * Fs; they include the pixel conversion in tsvjx, the min/max queries, the trigger search
 * and the nearest-sample and interpolation solvers. The arrays, the count xmilq and m_stat change
 * under the lock on xmiyp, and most readers take the array references inside that lock.
 */
using System;
using System.Collections.Generic;
using System.Windows;

namespace Arction.Wpf.ChartingMVVM.SeriesXY
{
	/// <summary>
	/// Line series class.
	/// </summary>
	[Serializable]
	[System.ComponentModel.Description("Sample data series class.")]
	public class SampleDataSeries : ProgressiveSingleLineSeriesBase, ITrackable, ILevelTriggable, IRealtimeShiftable, IDataReader
	{
		#region Private constants...
		/// <summary>
		/// Initial buffer size constant.
		/// </summary>
		protected const int ciSamplesInitialSize = 0;

		/// <summary>
		/// Default values
		/// </summary>
		private const double cdSamplingFreq = 1d;
		#endregion

		//MEMBER VARIABLES
		// INTERNAL & PRIVATE members


		internal float[] m_aSamplesSingle;
		/// <summary>
		/// Only the array that matches m_enumSampleFormat holds live samples. Valid entries are
		/// indices 0 to xmilq - 1, and anything past that is spare capacity left by the 1.5x growth
		/// in AddSamples.
		/// </summary>
		internal double[] m_aSamplesDouble;

		/// <summary>
		/// Old data dropped event.
		/// </summary>
		[NonSerialized]
		private OldDataDroppedEventHandler OldDataDroppedEvent;

		/// <summary>
		/// Every reader branches on this value to pick which array it indexes, so it must always
		/// agree with the array that xmilq counts into.
		/// </summary>
		internal SampleFormat m_enumSampleFormat = SampleFormat.DoubleFloat;					// How to store the samples - as double or float.
		/// <summary>
		/// X of sample i is m_dFirstSampleTimeStamp + i / m_dSamplingFrequency; for example, with
		/// Fs 1000 and a first timestamp of 0, sample 250 sits at X 0.25.
		/// </summary>
		internal double m_dSamplingFrequency = cdSamplingFreq;							// Sampling frequency for Fs transparent drawing mode; sample interval is 1/Fs
		/// <summary>
		/// Starts at the same constant as the sampling frequency, 1. DeleteSamplesBeforeX moves it
		/// forward so that the surviving samples keep their X positions.
		/// </summary>
		internal double m_dFirstSampleTimeStamp = cdSamplingFreq;								// Timestamp of the first sample in the series.

		/// <summary>
		/// The ScrollModePointsKeepLevel setter clamps this to 1..100; 5 matches that property's
		/// DefaultValue attribute.
		/// </summary>
		internal int m_iScrollModePointsKeepLevel = 5;

		/// <summary>
		/// Constructor
		/// </summary>
		public SampleDataSeries()
		{
			//INIT
			Construct();
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		public SampleDataSeries(Views.ViewXY.ViewXY owner, Axes.AxisX axisX, Axes.AxisY axisY)
			: base(owner)
		{
			// The Y and X axes are stored before eyyjr and Construct run, so both see the axes
			// already in place.
			this.xmiar = axisY;
			this.xmiaq = axisX;

			eyyjr(owner);

			//Init...
			Construct();

		}

		/// <summary>
		/// Dispose object.
		/// </summary>
		/// <param name="disposing"></param>
		protected override void Dispose(bool disposing)
		{
			// Adds nothing of its own; the sample arrays are simply left for the garbage
			// collector.
			base.Dispose(disposing);
		}

		/// <summary>
		/// Construct
		/// </summary>
		protected override void Construct()
		{
			// Base construction runs first, and then both arrays are reset to empty. Both
			// constructors call this, so every new series starts with no samples in either format.
			base.Construct();

			m_aSamplesSingle = new float[ciSamplesInitialSize];
			m_aSamplesDouble = new double[ciSamplesInitialSize];

			// xmilq is the sample count that every loop in this class runs to, so zero here means
			// the series is empty.
			this.xmilq = ciSamplesInitialSize;
		}

		/// <summary>
		/// Set new sample array (double datatype).
		/// </summary>
		/// <param name="samples">Sample array.</param>
		/// <remarks>
		/// The sample format must be double (SampleFormat.DoubleFloat).
		/// </remarks>
		private void SetSamplesDouble(double[] samples)
		{
			// The format must already be DoubleFloat; otherwise the array would be stored where no
			// reader looks, so a ChartException is thrown before anything changes.
			if(m_enumSampleFormat != SampleFormat.DoubleFloat)
			{
				throw new ChartException(this, MessageType.SampleFormatMismatch, ryehn.relyo(35209), true);
			}

			// The lock on xmiyp is the one that rendering, AddSamples and DeleteSamplesBeforeX
			// also take. Swapping the array and the count together stops a reader from pairing the
			// new array with the old count.
			lock(xmiyp)
                {
				// The caller's array reference is kept as it is, so later writes to that array
				// show up in the series without another call.
				m_aSamplesDouble = samples;

				if (m_aSamplesDouble != null)
				{
					this.xmilq = m_aSamplesDouble.Length;
				}
				else 
				{
					// A null argument becomes an empty array, so readers never need a null check
					// on the array for this format.
					m_aSamplesDouble = new double[ciSamplesInitialSize];
					this.xmilq = ciSamplesInitialSize;
				}

				// xmixp and xmixq go back to zero along with the designer-randomizer flag whenever
				// a whole new array replaces the samples.
				this.xmixp = 0;
				this.xmixq = 0;
				this.m_bPointsCreatedByDesignerRandomizer = false;

				m_stat.PointCount = xmilq;

                    // The X range in m_stat is updated only when there are samples; an empty array
                    // leaves the previous XMin and XMax in place.
                    if (xmilq > 0)
                    {
                        m_stat.XMin = m_dFirstSampleTimeStamp;

                        // Example: a first timestamp of 0, Fs 1000 and 5001 samples give XMax = 0
                        // + 5000 / 1000 = 5. A non-positive Fs instead gets a tiny fixed width, so
                        // the range is never infinite or reversed.
                        if (m_dSamplingFrequency > 0)
                            m_stat.XMax = m_dFirstSampleTimeStamp + (((double)xmilq - 1) / (double)m_dSamplingFrequency);
                        else
                            m_stat.XMax = m_stat.XMin + 0.0001;
                    }
                }
		}

		/// <summary>
		///  Set new sample array (float datatype).
		/// </summary>
		/// <param name="samples">Sample array.</param>
		/// <remarks>
		/// The sample format must be single (SampleFormat.SampleSingle).
		/// </remarks>
		private void SetSamplesSingle(float[] samples)
		{
			// Mirrors SetSamplesDouble for float storage, but requires SampleSingle and writes the
			// float array.
			if(m_enumSampleFormat != SampleFormat.SampleSingle)
			{
				throw new ChartException(this, MessageType.SampleFormatMismatch, ryehn.relyo(36450), true);
			}

			lock(xmiyp)
                {
				m_aSamplesSingle = samples;

				if (m_aSamplesSingle != null)
				{
					this.xmilq = m_aSamplesSingle.Length;
				}
				else 
				{
					m_aSamplesSingle = new float[ciSamplesInitialSize];
					this.xmilq = ciSamplesInitialSize;
				}

				this.xmixp = 0;
				this.xmixq = 0;
				this.m_bPointsCreatedByDesignerRandomizer = false;

				m_stat.PointCount = xmilq;

                    if(xmilq > 0)
                    {
                        m_stat.XMin = m_dFirstSampleTimeStamp;

                        if (m_dSamplingFrequency > 0)
                            m_stat.XMax = m_dFirstSampleTimeStamp + (((double)xmilq - 1) / (double)m_dSamplingFrequency);
                        else
                            m_stat.XMax = m_stat.XMin + 0.0001;
                    }
                }
		}

		/// <summary>
		/// Returns visible data point index of data point having starting X value.
		/// </summary>
		/// <param name="startXValue">Visible area starting X value in axis coordinates.</param>
		/// <returns></returns>
		protected int SeekVisibleRangeStartPointIndex(double startXValue)
		{
			// Maps an X value to the index of the sample at or just before it by truncation. It
			// returns -1 when there are no samples or when the start lies after the last sample.
			var iSeekStartPointIndex = 0;

			if(xmilq == 0)
				return -1;

			// X of the last sample. For example, a first timestamp of 0, Fs 10 and 50 samples give
			// 4.9.
			double dMaxPointX = m_dFirstSampleTimeStamp + ((double)(xmilq - 1)) / (double)m_dSamplingFrequency;

			// A start beyond the last sample means nothing is visible. With the example above, a
			// start of 6 returns -1.
			if(dMaxPointX < startXValue)
			{
				return -1;
			}

			// The cast truncates toward zero. With the example above, a start of 2.37 gives 23.7,
			// which becomes 23.
			iSeekStartPointIndex = (int)((startXValue - m_dFirstSampleTimeStamp) * m_dSamplingFrequency);

			// A start before the first sample clamps to index 0; for example, a start of -1 gives
			// -10, which then becomes 0.
			if(iSeekStartPointIndex < 0)
				return 0;

			// Clamps to the last valid index so callers can index the arrays directly.
			if(iSeekStartPointIndex >= xmilq - 1)
				return xmilq - 1;

			return iSeekStartPointIndex;
		}

		/// <summary>
		/// Searches the window [seekStartX, seekEndX] for the first sample at which the signal
		/// crosses trigLevel in the given direction. trigPosX is that sample's X and is not
		/// interpolated. Returns false when there is no crossing.
		/// </summary>
		public bool SeekTriggerPos(out double trigPosX, double trigLevel, double seekStartX, double seekEndX, TriggeringEdge edge)
		{
			trigPosX = 0;

			lock(xmiyp)
                {
				// Calculate data point index corresponding to seek start.
				int seekStartIndex = (int)((seekStartX - m_dFirstSampleTimeStamp) * m_dSamplingFrequency);

				// A window that starts before the first sample gives a negative index, and the
				// search gives up at once instead of clamping.
				if(seekStartIndex < 0)
				{
					return false;
				}

				if(m_enumSampleFormat == SampleFormat.DoubleFloat)
				{
					double[] aSamples = m_aSamplesDouble;

					// The loop starts one past the start index because each test compares sample i
					// with sample i - 1. It stops early at seekEndX and otherwise at the sample
					// count.
					for(int i = seekStartIndex + 1; i < xmilq; i++)
					{
						double dX = m_dFirstSampleTimeStamp + ((double)i) / m_dSamplingFrequency;

						if(dX < seekStartX)
							continue;
						if(dX > seekEndX)
							break;

						if(edge == TriggeringEdge.Rising)
						{
							// Rising means the previous sample is below the level and the current
							// one reaches it. Example: level 0.5, samples 0.2 then 0.7 at index 5,
							// Fs 10 and a first timestamp of 0 give a trigger X of 0.5.
							if(aSamples[i - 1] < trigLevel && aSamples[i] >= trigLevel)
							{
								trigPosX = dX;
								return true;
							}
						}
						else
						{
							// Falling mirrors the rising case: the previous sample is above the
							// level and the current one drops to it or below.
							if(aSamples[i - 1] > trigLevel && aSamples[i] <= trigLevel)
							{
								trigPosX = dX;
								return true;
							}
						}

					}

				}
				else if(m_enumSampleFormat == SampleFormat.SampleSingle)
				{
					// Same search over the float array; the float samples are promoted to double
					// when they are compared with trigLevel.
					float[] aSamples = m_aSamplesSingle;

					for(int i = seekStartIndex + 1; i < xmilq; i++)
					{
						var dXValue = m_dFirstSampleTimeStamp + ((double)i) / m_dSamplingFrequency;

						if(dXValue < seekStartX)
							continue;
						if(dXValue > seekEndX)
							break;

						if(edge == TriggeringEdge.Rising)
						{
							if(aSamples[i - 1] < trigLevel && aSamples[i] >= trigLevel)
							{
								trigPosX = dXValue;
								return true;
							}
						}
						else
						{
							if(aSamples[i - 1] > trigLevel && aSamples[i] <= trigLevel)
							{
								trigPosX = dXValue;
								return true;
							}
						}
					}
				}
			}
			// Reached when no crossing lies in the window, or when the format is neither of the
			// two handled cases; trigPosX then stays 0.
			return false;
		}

        /// <summary>
        /// Getter for data series X min max.
        /// </summary>
        /// <param name="xMin">Starting value to fill with minimum value.</param>
        /// <param name="xMax">Starting value to fill with maximum value.</param>
        /// <returns>YXMinMax valid.</returns>
        public override bool GetXMinMax(out double xMin, out double xMax)
        {
            //Set initial values for X min and X max.
            xMin = 0;
            // Both outputs are zero when the method returns false for an empty series.
            xMax = 0;

            //Step 2: Exit if no data...
            if (this.xmilq <= 0)
                return false;

            //Check data
            xMin = m_dFirstSampleTimeStamp;
            // Uses the same formula as the stored statistics; for example, a first timestamp of 2,
            // Fs 4 and 9 samples give the range 2..4.
            xMax = m_dFirstSampleTimeStamp + ((double)(this.xmilq - 1)) / (double)m_dSamplingFrequency;

            return true;
        }

        /// <summary>
        /// Calculates screen coordinates of the samples starting from the visible range.
        /// </summary>
        /// <param name="xMin">X axis minimum.</param>
        /// <param name="xMax">X axis maximum.</param>
        /// <param name="viewWidth">View width.</param>
        /// <param name="marginLeft">Left margin.</param>
        /// <param name="marginRight">Right margin.</param>
        /// <param name="bufferIndex">Draw data buffer index.</param>
        /// <param name="visibleStartX">Starting X value of the data to convert.</param>
        /// <param name="extraPointsBefore">Count of additional samples before the start.</param>
        /// <param name="xCoordOffset">Offset added to X coordinates.</param>
        /// <param name="pointAttributes">Point attributes.</param>
        /// <returns>Screen coordinates.</returns>
        internal override Arction.RenderingDefinitions.PointFloat[] tsvjx(double xMin, double xMax, int viewWidth, int marginLeft, int marginRight, int bufferIndex, double visibleStartX, int extraPointsBefore, double xCoordOffset, out int[] pointAttributes)
        {
            // This series type never produces per-point attributes, so callers always get an empty
            // array here.
            pointAttributes = new int[0];

            // Without both axes and xmhzi there is nothing to map against, so null means no
            // points.
            if (xmiar == null || xmiaq == null || xmhzi == null)
                return null;

            bool bXReversed = xmiaq.m_bReversed;
            bool bYReversed = xmiar.m_bReversed;

            float yGraphSegmentTop, yGraphSegmentHeight;
            // The vertical band comes from the Y axis, so a series on a stacked Y segment is drawn
            // inside that segment's top and height only.
            xmiar.GetGraphSegmentTopAndHeight(out yGraphSegmentTop, out yGraphSegmentHeight);

            double leftPoint = marginLeft;
            double rightPoint = viewWidth - marginRight;
            // One pixel is taken off so that the Y maximum maps to the segment's top row and not
            // one row above it.
            double graphHeight = yGraphSegmentHeight - 1d;
            // On a reversed X axis the right edge moves one pixel inward, because reversed mapping
            // counts leftward from this point.
            if (bXReversed)
                rightPoint--;

            // Width used only by the logarithmic X mapping; the linear mapping uses xDifference
            // instead.
            double graphWidth = viewWidth - leftPoint - marginRight - 1d;
            double xDifference = 1d;
            double yDifference = 1d;
            double yMin = xmiar.m_dMinimum;
            double yMax = xmiar.m_dMaximum;
            // The time between neighbouring samples, used by the stop rule in the loop.
            double xTimestampDifference = 1d / m_dSamplingFrequency;
            bool bYLogarithmic = xmiar.m_scaleType == ScaleType.Logarithmic;
            bool bXLogarithmic = xmiaq.m_scaleType == ScaleType.Logarithmic;
            // Scaled values from dcfeu are needed only by the logarithmic X branch.
            double xScaledMin = xmiaq.dcfeu(xMin);
            double xScaledRange = xmiaq.dcfeu(xMax) - xScaledMin;

            // Pixels per X unit. Example: viewWidth 800, margins 50 and 30, and X 0..10 give 719 /
            // 10 = 71.9. A zero range keeps the default of 1 and so avoids dividing by zero.
            if (xMax - xMin != 0d)
                xDifference = (viewWidth - 1 - marginLeft - marginRight) / (xMax - xMin);

            // Pixels per Y unit for the linear Y mapping; a zero Y range keeps 1.
            if (yMax - yMin != 0d)
                yDifference = graphHeight / (yMax - yMin);

            int iStartIndex = -1;
            Arction.RenderingDefinitions.PointFloat[] aPoints = null;
            float fXOffset = (float)xCoordOffset;
            // Arrays are captured inside the lock, together with the count they are read up to.
            double[] aSamplesDouble;
            float[] aSamplesSingle;

            // Everything below reads the sample arrays, the count and the resume state together,
            // so AddSamples or DeleteSamplesBeforeX cannot change them mid-pass.
            lock (xmiyp)
            {
                aSamplesDouble = m_aSamplesDouble;
                aSamplesSingle = m_aSamplesSingle;
                double dStartX = Math.Max(xMin, visibleStartX);

                // When even the last sample lies before the visible start there is nothing to
                // draw.
                if (m_dFirstSampleTimeStamp + (xmilq - 1) / m_dSamplingFrequency < dStartX)
                    return null;

                // xmiwt is -1 when no previous pass has recorded where it ended, so the start is
                // found by X. Otherwise drawing resumes at the sample after the last one drawn,
                // clamped to the last index.
                if (xmiwt == -1)
                {
                    iStartIndex = SeekVisibleRangeStartPointIndex(dStartX);
                }
                else
                {
                    iStartIndex = xmiwt + 1;
                    if (iStartIndex > xmilq - 1)
                        iStartIndex = xmilq - 1;
                }

                // Steps back to include samples before the start, but never past index 0.
                // Examples: a start of 40 with 3 extra points gives 37, and a start of 2 with 5
                // extra points gives 0.
                iStartIndex -= Math.Min(iStartIndex, extraPointsBefore);

                if (iStartIndex < 0)
                    return null;

                // The chosen start is remembered per draw buffer: xmiwp for buffer 1 and xmiwo for
                // the other.
                if (bufferIndex == 1)
                    xmiwp = iStartIndex;
                else
                    xmiwo = iStartIndex;

                m_stat.PointCount = xmilq;
                m_stat.VisibleXMin = m_dFirstSampleTimeStamp + iStartIndex / m_dSamplingFrequency;

                // Sized for every sample from the start to the end plus one. Break skipping and
                // the early stop can leave it part-filled, and the Array.Resize at the end trims
                // it.
                aPoints = new Arction.RenderingDefinitions.PointFloat[xmilq - iStartIndex + 1];

                int j = 0;
                double yValueMin = double.MaxValue;
                double yValueMax = double.MinValue;
                tsvir(this, ref yValueMin, ref yValueMax, xmilq - 1);

                double yValue, xValue;
                int iVisibleCount = 0;
                bool bEndFound = false;
                float fScreenX;
                float fPrevScreenX = 0f;
                float fRoundedX = 0f;
                // tsvio decides whether data-break values are left out of the point list for this
                // pass.
                bool bShowBreaks = tsvio();

                for (int i = iStartIndex; i < xmilq; i++)
                {
                    if (m_enumSampleFormat == SampleFormat.DoubleFloat)
                        yValue = aSamplesDouble[i];
                    else
                        yValue = aSamplesSingle[i];

                    // A break sample is skipped entirely: it produces no point and does not count
                    // toward the visible count or the visible Y min and max.
                    if (bShowBreaks)
                    {
                        if (m_dataBreaking.xmhzm)
                        {
                            if (ChartTools.xjary(yValue))
                                continue;
                        }
                        else if (yValue == m_dataBreaking.m_dValue)
                        {
                            continue;
                        }
                    }

                    // The same X formula as elsewhere, applied to the sample being converted.
                    xValue = m_dFirstSampleTimeStamp + i / m_dSamplingFrequency;

                    // Stops once the previous sample has reached xMax, so exactly one point at or
                    // past the right edge is kept. Example: Fs 4 and xMax 3: at i = 13 (X 3.25)
                    // the check 3.25 - 0.25 >= 3 holds, sample 12 at X 3.0 is the last drawn, and
                    // xmiwt becomes 12.
                    if (i > 0 && xValue - xTimestampDifference >= xMax)
                    {
                        // The last drawn sample's X, its unrounded screen X and its index are
                        // recorded so the next pass can continue from xmiwt + 1.
                        m_stat.VisibleXMax = xValue - xTimestampDifference;
                        xmiwq = xValue - xTimestampDifference;
                        xmixk = fPrevScreenX;
                        xmiwt = i - 1;
                        bEndFound = true;
                        break;
                    }

                    // On a logarithmic X axis, positions come from scaled values spread over
                    // graphWidth; a reversed axis counts back from rightPoint.
                    if (bXLogarithmic)
                    {
                        if (bXReversed)
                            fScreenX = (float)(rightPoint - (xmiaq.dcfeu(xValue) - xScaledMin) * graphWidth / xScaledRange);
                        else
                            fScreenX = (float)(leftPoint + (xmiaq.dcfeu(xValue) - xScaledMin) * graphWidth / xScaledRange);
                    }
                    else if (bXReversed)
                    {
                        // Reversed linear X measures the distance from xMin leftward from the
                        // right edge.
                        fScreenX = (float)(rightPoint - (xValue - xMin) * xDifference);
                    }
                    else
                    {
                        // Example with the figures above: X 2 gives 50 + 2 * 71.9 = 193.8.
                        fScreenX = (float)(leftPoint + (xValue - xMin) * xDifference);
                    }

                    // Round to nearest pixel
                    fRoundedX = fScreenX + fXOffset;
                    // Rounds half away from zero: 193.8 becomes 194, -2.3 becomes -2 and -2.6
                    // becomes -3. The plain +0.5 cast would round negative values wrongly because
                    // the cast truncates toward zero.
                    if (fRoundedX < 0f)
                        fRoundedX = (int)(fRoundedX - 0.5);
                    else
                        fRoundedX = (int)(fRoundedX + 0.5);

                    aPoints[j].X = fRoundedX;

                    // On a logarithmic Y axis the value goes through dcfeu and is placed between
                    // xmjlr and xmjlq over graphHeight. A non-reversed axis measures upward from
                    // the bottom row.
                    if (bYLogarithmic)
                    {
                        if (bYReversed)
                            aPoints[j].Y = yGraphSegmentTop + (float)((xmiar.dcfeu(yValue) - xmiar.xmjlr) * graphHeight / (xmiar.xmjlq - xmiar.xmjlr));
                        else
                            aPoints[j].Y = yGraphSegmentTop + yGraphSegmentHeight - 1f - (float)((xmiar.dcfeu(yValue) - xmiar.xmjlr) * graphHeight / (xmiar.xmjlq - xmiar.xmjlr));
                    }
                    else if (bYReversed)
                    {
                        // Reversed Y grows downward from the segment top, so the Y minimum sits on
                        // the top row.
                        aPoints[j].Y = yGraphSegmentTop - (float)((yValue - yMin) * -yDifference);
                    }
                    else
                    {
                        // Example: top 10, height 201, Y 0..100 (2 pixels per unit) and Y 25 give
                        // 10 + 201 - 1 - 50 = 160, while Y 100 lands on row 10.
                        aPoints[j].Y = yGraphSegmentTop + yGraphSegmentHeight - 1f - (float)((yValue - yMin) * yDifference);
                    }

                    iVisibleCount++;
                    j++;

                    if (yValue < yValueMin)
                        yValueMin = yValue;
                    if (yValue > yValueMax)
                        yValueMax = yValue;

                    // The unrounded coordinate without xCoordOffset is kept, and it is what ends
                    // up in xmixk.
                    fPrevScreenX = fScreenX;
                }

                // The loop reached the last sample without the stop rule firing, so the end
                // position becomes the last sample.
                if (xmilq > 0 && !bEndFound)
                {
                    xmiwt = xmilq - 1;
                    xmiwq = m_dFirstSampleTimeStamp + (xmilq - 1) / m_dSamplingFrequency;
                    xmixk = fPrevScreenX;
                }

                // The visible min and max start from whatever tsvir put into them and are then
                // widened by every emitted sample.
                m_stat.VisibleYMax = yValueMax;
                m_stat.VisibleYMin = yValueMin;
                m_stat.VisiblePointCount = iVisibleCount;

                // Trims to the points actually written, which excludes skipped breaks and
                // everything after the stop.
                Array.Resize(ref aPoints, j);
            }

            return aPoints;
        }

		/// <summary>
		/// Returns the data point with given index, or a NaN point if it is a data break.
		/// </summary>
		/// <param name="pointIndex">Index of point identifying one point in the series.</param>
		/// <returns>Returns the point where X-value is the sample time stamp and Y-value is the sample.</returns>
		internal override PointDouble2D pplwj(int pointIndex)
		{
			// Indices outside 0..xmilq - 1 fall through to the base implementation instead of
			// reading spare capacity.
			if(pointIndex >= 0 && pointIndex < xmilq)
			{
				PointDouble2D pointF = new PointDouble2D();
				pointF.X = m_dFirstSampleTimeStamp + pointIndex / m_dSamplingFrequency;

				if(m_enumSampleFormat == SampleFormat.DoubleFloat)
					pointF.Y = m_aSamplesDouble[pointIndex];

				else
					pointF.Y = m_aSamplesSingle[pointIndex];


				// With breaking enabled, a break sample comes back as a (NaN, NaN) point. One mode
				// tests for NaN in X or Y; the other tests whether X or Y equals the break value.
				if(m_dataBreaking != null && m_dataBreaking.m_bEnabled)
				{
					// Use double breaking resolution method
					if(m_dataBreaking.xmhzm)
					{
						if(System.Double.IsNaN(pointF.X) || System.Double.IsNaN(pointF.Y))
							return new PointDouble2D(System.Double.NaN, System.Double.NaN);
					}
					else
					{
						// Use value equality
						if(pointF.X == m_dataBreaking.m_dValue || pointF.Y == m_dataBreaking.m_dValue)
							return new PointDouble2D(System.Double.NaN, System.Double.NaN);
					}
				}
				return pointF;

			}
			else
				return base.pplwj(pointIndex);
		}

		/// <summary>
		/// Gets the X coordinate of the first drawn point in the cached draw data.
		/// </summary>
		/// <param name="axisX">X axis.</param>
		/// <param name="fpFirstXCoordScaled">First X coordinate.</param>
		/// <returns>True if a coordinate was found.</returns>
		internal bool TryGetFirstXCoord(Axes.AxisX axisX, out float fpFirstXCoordScaled)
		{
			// With no renderer there is no cached draw data to inspect, so the result is NaN and
			// false.
			if(xmhzi == null || xmhzi.m_rd == null)
			{
				fpFirstXCoordScaled = float.NaN;
				return false;
			}

			bool bRegular = !axisX.m_bReversed;
			float fMinX_NonScaled = float.MaxValue;
			float fMaxX_NonScaled = float.MinValue;
			float fFirstXCoord;

			// Draw data from four caches is merged. For xmixb and xmixf only the first entry's
			// qbhsz list contributes, while xmixc and xmixg are added whole.
			List<Arction.RenderingEngine.DrawData> arrCachedDataSparse = new List<Arction.RenderingEngine.DrawData>();

			if(xmixb != null && xmixb.Count > 0 && xmixb[0].qbhsz != null)
			arrCachedDataSparse.AddRange(xmixb[0].qbhsz);
			if(xmixc != null)
				arrCachedDataSparse.AddRange(xmixc);
			if(xmixf != null && xmixf.Count > 0 && xmixf[0].qbhsz != null)
			arrCachedDataSparse.AddRange(xmixf[0].qbhsz);
			if(xmixg != null)
				arrCachedDataSparse.AddRange(xmixg);

			for(int i = 0; i < arrCachedDataSparse.Count; i++)
			{
				Arction.RenderingEngine.DrawData drawData = arrCachedDataSparse[i];

				// Draw data for which the renderer reports no first X is ignored.
				if(xmhzi.m_rd.GetFirstXCoord(drawData, out fFirstXCoord))
				{
					if(bRegular)
					{
						// For regular axis, calculate the minimum value (which is the first in regular axes).
						if(fFirstXCoord < fMinX_NonScaled)
							fMinX_NonScaled = fFirstXCoord;
					}

					else
					{
						// For reversed axis, calculate maximum value (which is the first point in reversed axes).
						if(fFirstXCoord > fMaxX_NonScaled)
							fMaxX_NonScaled = fFirstXCoord;
					}
				}
			}

			// A regular axis wants the smallest X and a reversed axis the largest. If nothing was
			// found the sentinel is still MaxValue (or MinValue), which makes the result false.
			if(bRegular)
			{
				fpFirstXCoordScaled = fMinX_NonScaled;
				return fpFirstXCoordScaled < float.MaxValue;
			}

			fpFirstXCoordScaled = fMaxX_NonScaled;
			return fpFirstXCoordScaled > float.MinValue;
		}

		/// <summary>
		/// Getter for data series Y min and max with given x-range.
		/// New, faster implementation.
		/// </summary>
		/// <param name="yMin">YMinimum.</param>
		/// <param name="yMax">YMaximum.</param>
		/// <param name="xRangeMin">XRange minimum.</param>
		/// <param name="xRangeMax">XRange maximum.</param>
		/// <param name="ignoreZeros">Boolean parameter, which defenes is value 0 is considered value or is it ignored.</param>
		/// <returns>YMinMax Scuccess.</returns>
		public override bool GetMinMaxFromXRange(out double yMin, out double yMax, double xRangeMin, double xRangeMax, bool ignoreZeros)
		{

			//Seek which data points are contained in given XRange. 
			int iSeekStartIndex = SeekVisibleRangeStartPointIndex(xRangeMin);

			// A -1 from the seek, meaning an empty series or a range starting past the last
			// sample, restarts the scan at index 0.
			if(iSeekStartIndex < 0)
			{
				iSeekStartIndex = 0;
			}

			double yMinTemp = System.Double.MaxValue;
			double yMaxTemp = System.Double.MinValue;

			// Example: a first timestamp of 0, Fs 100 and the range 1.0..1.5 give start 100 and
			// end 150, inclusive. The end is computed in long and clamped to the last index.
			long iSeekEndIndex = iSeekStartIndex + ((long)((xRangeMax - xRangeMin) * m_dSamplingFrequency));
			if(this.xmilq - 1 < iSeekEndIndex)
				iSeekEndIndex = this.xmilq - 1;

			// Go...
			double[] aSamplesDouble = m_aSamplesDouble;
			float[] aSamplesSingle = m_aSamplesSingle;

			if(m_enumSampleFormat == SampleFormat.DoubleFloat)
			{
				for(long i = iSeekStartIndex; i <= iSeekEndIndex; i++)
				{
					double dVal = aSamplesDouble[i];

					// With ignoreZeros, exact zeros take no part in the minimum or maximum.
					if(ignoreZeros == true && dVal == 0)
						continue;

					if(dVal > yMaxTemp)
						yMaxTemp = dVal;

					if(dVal < yMinTemp)
						yMinTemp = dVal;
				}

			}
			else if(m_enumSampleFormat == SampleFormat.SampleSingle)
			{
				for(long i = iSeekStartIndex; i <= iSeekEndIndex; i++)
				{
					double dVal = aSamplesSingle[i];

					if(ignoreZeros == true && dVal == 0)
						continue;

					if(dVal > yMaxTemp)
						yMaxTemp = dVal;

					if(dVal < yMinTemp)
						yMinTemp = dVal;
				}
			}

			// Export results
			yMin = yMinTemp;
			yMax = yMaxTemp;

			// Returns true even when no sample was counted; yMin is then double.MaxValue and yMax
			// double.MinValue.
			return true;
		}

        /// <summary>
        /// Same index range and scan as GetMinMaxFromXRange, but skips samples exactly equal to
        /// dIgnoreValue. A NaN ignore value matches nothing, and NaN samples never win a
        /// comparison, so they never become min or max.
        /// </summary>
        public override bool GetMinMaxFromXRangeIgnoreValue(out double yMin, out double yMax, double xRangeMin, double xRangeMax, double dIgnoreValue)
        {
            //Seek which data points are contained in given XRange. 
            int iSeekStartIndex = SeekVisibleRangeStartPointIndex(xRangeMin);

            if (iSeekStartIndex < 0)
            {
                iSeekStartIndex = 0;
            }

            double yMinTemp = System.Double.MaxValue;
            double yMaxTemp = System.Double.MinValue;

            long iSeekEndIndex = iSeekStartIndex + ((long)((xRangeMax - xRangeMin) * m_dSamplingFrequency));
            if (this.xmilq - 1 < iSeekEndIndex)
                iSeekEndIndex = this.xmilq - 1;

            // Go...
            double[] aSamplesDouble = m_aSamplesDouble;
            float[] aSamplesSingle = m_aSamplesSingle;

            if (m_enumSampleFormat == SampleFormat.DoubleFloat)
            {
                for (long i = iSeekStartIndex; i <= iSeekEndIndex; i++)
                {
                    double dVal = aSamplesDouble[i];

                    if (dVal == dIgnoreValue)
                        continue;

                    if (dVal > yMaxTemp)
                        yMaxTemp = dVal;

                    if (dVal < yMinTemp)
                        yMinTemp = dVal;
                }

            }
            else if (m_enumSampleFormat == SampleFormat.SampleSingle)
            {
                for (long i = iSeekStartIndex; i <= iSeekEndIndex; i++)
                {
                    double dVal = aSamplesSingle[i];

                    if (dVal == dIgnoreValue)
                        continue;

                    if (dVal > yMaxTemp)
                        yMaxTemp = dVal;

                    if (dVal < yMinTemp)
                        yMinTemp = dVal;
                }
            }

            // Export results
            yMin = yMinTemp;
            yMax = yMaxTemp;

            return true;
        }

        /// <summary>
        /// Delete draw data from given position.
        /// </summary>
        /// <param name="axisX">X axis.</param>
        /// <param name="xValue">X value.</param>
        internal void DeleteDrawDataBeforeX(Axes.AxisX axisX, double xValue)
		{
			// Get position in graph coordinate space based on X axis coordinates.
			var xCoord = axisX.fpfkv(xValue, false, null);

			// In each cache the draw data before the X coordinate is cut. On a reversed axis,
			// earlier X lies to the right, so the data after the coordinate is cut instead.
			if(xmixb != null) for(int i = 0; i < xmixb.Count; i++)
			{
				var dY1 = xmixb[i];
				for(int j = 0; j < dY1.qbhsz.Count; j++)
				{
					var drawData = dY1.qbhsz[j];

						if(axisX.m_bReversed)
						xmhzi.m_rd.DeleteRenderingDataAfterX(drawData, xCoord);
					else 
						xmhzi.m_rd.DeleteRenderingDataBeforeX(drawData, xCoord);
					

				} }

			if(xmixc != null) for(int i = 0; i < xmixc.Count; i++)
			{
				var drawData = xmixc[i];

					if(axisX.m_bReversed)
					xmhzi.m_rd.DeleteRenderingDataAfterX(drawData, xCoord);
				else 
					xmhzi.m_rd.DeleteRenderingDataBeforeX(drawData, xCoord);
				
			}

			if(xmixf != null) for(int i = 0; i < xmixf.Count; i++)
			{
				var dY1 = xmixf[i];
				for(int j = 0; j < dY1.qbhsz.Count; j++)
				{
					var drawData = dY1.qbhsz[j];

						if(axisX.m_bReversed)
						xmhzi.m_rd.DeleteRenderingDataAfterX(drawData, xCoord);
					else 
						xmhzi.m_rd.DeleteRenderingDataBeforeX(drawData, xCoord);
					
				}
			}

			if(xmixg != null) for(int i = 0; i < xmixg.Count; i++)
			{
				var drawData = xmixg[i];

					if(axisX.m_bReversed)
					xmhzi.m_rd.DeleteRenderingDataAfterX(drawData, xCoord);
				else 
					xmhzi.m_rd.DeleteRenderingDataBeforeX(drawData, xCoord);
				
			}

				// tsviq runs only after all four caches have been trimmed.
				tsviq(axisX, xValue);
		}


        /// <summary>
        /// Solve series point Y value at given X value.
        /// </summary>
        /// <param name="x">X-value in chart coordinates.</param>
        /// <returns>Y-value solve result.</returns>
		public override LineSeriesValueSolveResult SolveYValueAtXValue(double x)
		{
			// The default result reports no points and a NaN X; it is returned as is when there is
			// no X axis or no sample.
			LineSeriesValueSolveResult result = new LineSeriesValueSolveResult();
			result.SolveStatus = LineSeriesSolveStatus.NoPointsFound;
			result.NearestX = System.Double.NaN;

			//Check that axisX is available
			if(xmiaq == null || xmilq < 1)
				return result;

			double[] aSamplesDouble;
			float[] aSamplesSingle;

			lock(xmiyp)
                {
				aSamplesDouble = m_aSamplesDouble;
				aSamplesSingle = m_aSamplesSingle;
				// Fractional sample index. Example: a first timestamp of 0, Fs 10 and x 0.37 give
				// about 3.7, so p1Index is 3 and the fraction about 0.7.
				double dIndex = (x - m_dFirstSampleTimeStamp) * m_dSamplingFrequency;
				var p1Index = (int)dIndex;
				var p_interpolate = dIndex - p1Index;

				// Both neighbours are mapped to whole pixels. Interpolation happens only when they
				// land on different pixels; otherwise the nearest-sample fallback below is used.
				int iScreenX1 = (int)xmiaq.ValueToCoord(m_dFirstSampleTimeStamp + p1Index / m_dSamplingFrequency, true);
				int iScreenX2 = (int)xmiaq.ValueToCoord(m_dFirstSampleTimeStamp + (p1Index + 1f) / m_dSamplingFrequency, true);


				if(0 < Math.Abs(iScreenX2 - iScreenX1)) // X coordinates must be different so that we can do interpolation.
				{
					// The neighbour pair is p1Index and the sample after it; both must be valid
					// indices.
					int startIdx = p1Index;
					int endIdx = startIdx + 1;


					// Check that indices are valid...
					if(0 <= startIdx && endIdx < xmilq)
					{
						// Found two points to calculate Y value interpolation...

						double yVal1, yDiff;

						// Calculate Y - value for X value.
						if(m_enumSampleFormat == SampleFormat.DoubleFloat)
						{
							// Interpolation Y value...
							yVal1 = aSamplesDouble[startIdx];
							yDiff = aSamplesDouble[endIdx] - yVal1;
						}
						else
						{
							// Interpolation Y value...
							yVal1 = aSamplesSingle[startIdx];
							yDiff = aSamplesSingle[endIdx] - yVal1;
						}

						// Store solve results
						result.NearestX = x;

						// Calculate nearest data point index of series samples.
						if(p_interpolate < 0.5)
						{
							result.NearestDataPointIndex = startIdx;
						}
						else
						{
							result.NearestDataPointIndex = endIdx;
						}
						// Linear interpolation with the example above: samples 1 and 2 give 1 +
						// 0.7 * 1 = 1.7, and the nearest index is 4 because the fraction is at
						// least 0.5.
						result.YMin = result.YMax = yVal1 + p_interpolate * yDiff;
						result.SolveStatus = LineSeriesSolveStatus.OK;

						return result;
					}
				}

				// Non-interpolable situation...
				if(0 <= p1Index && p1Index < xmilq)
				{
					// Fallback used when both neighbours share a pixel or the next index is out of
					// range: the sample at p1Index is returned without interpolation. An x past
					// the last sample gives an index at or beyond xmilq and leaves the status at
					// NoPointsFound.
					result.NearestX = x;
					result.NearestDataPointIndex = p1Index;
					if(m_enumSampleFormat == SampleFormat.DoubleFloat)
					{
						result.YMin = result.YMax = aSamplesDouble[p1Index];
					}
					else
					{
						result.YMin = result.YMax = aSamplesSingle[p1Index];
					}
					result.SolveStatus = LineSeriesSolveStatus.OK;
				}
			}

				// Any path that found no valid index returns the default result built at the top.
				return result;
		}

		/// <summary>
		/// Tells how often the draw data is cleared when using X axis scroll mode.
		/// </summary>
		[System.ComponentModel.DefaultValue(typeof(int), "5")]
		[System.ComponentModel.Description("Tells how often the draw data is cleared when using X axis scroll mode.")]
		public int ScrollModePointsKeepLevel
		{
			get
			{
				return m_iScrollModePointsKeepLevel;
			}
			set 
            {
			// Values outside 1..100 are clamped instead of rejected.
			if(value > 100)
				value = 100;

			if(value < 1)
				value = 1;
                
            m_iScrollModePointsKeepLevel = value; }
		}

		/// <summary>
		/// Loads data series from CSV file.
		/// </summary>
		/// <param name="file">File name</param>
		/// <param name="separator">Separator settings.</param>
		/// <returns>Success.</returns>
		public override bool LoadFromCSV(string file, SeparatorCSV separator)
		{
			// When xjasb rejects the file name, nothing is read and the series is unchanged.
			if (!ChartTools.xjasb(file))
			{
				return false;
			}

            char aSeparatorColumnChar, aSeparatorLocalChar;
            // The instance is captured under a local name for use inside the per-line lambda.
            var @this = this;
            ChartTools.xjarg(separator, out aSeparatorColumnChar, out aSeparatorLocalChar);

			double dLastTimeStamp = System.Double.NegativeInfinity;
            bool hasFirstTimeStamp = false;
            double timeStamp = 0;
            var time = new List<double>();
            var data = new List<float>();

            // Called for each line; a line that does not split into exactly two columns returns
            // false from the callback.
            var result = ChartTools.xjase(file, separator, line =>
            {
                string[] values = line.Split(aSeparatorColumnChar);
                if (values.Length != 2)
                    return false;

                double timeStamp1 = @this.eyykc(values[0]);
                double value = @this.eyykc(values[1]);

                // Overwritten on every row, so after the read this holds the last row's timestamp.
                timeStamp = timeStamp1;

                // Only the first row's timestamp is kept as the start of the series.
                if (!hasFirstTimeStamp)
                {
                    hasFirstTimeStamp = true;
                    dLastTimeStamp = timeStamp1;
                }

                // The DoubleFloat branch collects values into the list named time; the
                // SampleSingle branch narrows each value to float into data.
                if (@this.m_enumSampleFormat == SampleFormat.DoubleFloat)
                {
                    time.Add(value);
                }
                else if (@this.m_enumSampleFormat == SampleFormat.SampleSingle)
                {
                    data.Add((float)value);
                }

                return true;
            });

            if (result.Item1)
            {
                // The timestamp and the frequency go into the fields before the samples property
                // is set, because the samples change callback computes XMin and XMax from them.
                m_dFirstSampleTimeStamp = dLastTimeStamp;
                this.SetCurrentValue(FirstSampleTimeStampProperty, m_dFirstSampleTimeStamp);
                if (m_enumSampleFormat == SampleFormat.DoubleFloat)
                {
                    // Fs is the number of intervals over the span: 11 rows from 0.0 to 1.0 give 10
                    // / 1 = 10.
                    m_dSamplingFrequency = (time.Count - 1) / (timeStamp - m_dFirstSampleTimeStamp);
                    this.SetCurrentValue(SamplesDoubleProperty, time.ToArray());
                }
                else if (m_enumSampleFormat == SampleFormat.SampleSingle)
                {
                    m_dSamplingFrequency = (data.Count - 1) / (timeStamp - m_dFirstSampleTimeStamp);
                    this.SetCurrentValue(SamplesSingleProperty, data.ToArray());
                }
                return true;
            }

            return false;

        }

		/// <summary>
		/// Saves the object as CSV file.
		/// </summary>
		/// <param name="file">File name.</param>
		/// <param name="separator">Separator settings.</param>
		/// <returns></returns>
		public override bool SaveToCSV(string file, SeparatorCSV separator)
		{
            // Array references are taken once, so the write loops use these captured arrays.
            var localDouble = this.m_aSamplesDouble;
            var localSingle = this.m_aSamplesSingle;
            var success = false;
            ChartTools.xjasc(file);
            using (var streamWriter = System.IO.File.CreateText(file))
            {
                char columnSeparator, decimalSeparator;
                ChartTools.xjarg(separator, out columnSeparator, out decimalSeparator);
                // The header and rows are written only when samples exist; an empty series
                // produces an empty file.
                if (this.xmilq > 0)
                {
                    streamWriter.WriteLine(ryehn.relyo(36397) + columnSeparator + ryehn.relyo(36395));
                    if (this.m_enumSampleFormat == SampleFormat.SampleSingle)
                    {
                        for (var i = 0; i < this.xmilq; i++)
                        {
                            // Timestamps are recomputed from the first timestamp and Fs, since no
                            // X values are stored.
                            var timeStamp = this.m_dFirstSampleTimeStamp + i / this.m_dSamplingFrequency;
                            var value = string.Format(ryehn.relyo(36393) + columnSeparator + ryehn.relyo(36405), ChartTools.xjarh(timeStamp, decimalSeparator), ChartTools.xjari(localSingle[i], decimalSeparator));
                            streamWriter.WriteLine(value);
                        }
                    }
                    else
                    {
                        for (var j = 0; j < this.xmilq; j++)
                        {
                            var timeStamp = this.m_dFirstSampleTimeStamp + j / this.m_dSamplingFrequency;
                            var value = string.Format(ryehn.relyo(36393) + columnSeparator + ryehn.relyo(36405), ChartTools.xjarh(timeStamp, decimalSeparator), ChartTools.xjarh(localDouble[j], decimalSeparator));
                            streamWriter.WriteLine(value);
                        }
                    }
                }

                // Set only after every row is written. An exception from the writer propagates
                // after the using block has closed the file.
                success = true;
            }
            return success;
        }

        #region A set of specific sample series read methods, some tailored for particular needs

        /// <summary>
        /// Solve nearest sample by coordinate.
        /// </summary>
        /// <param name="xCoordinate">X coordinate.</param>
        /// <param name="yCoordinate">Y coordinate.</param>
        /// <param name="nearestSampleXValue">Nearest sample X value.</param>
        /// <param name="nearestSampleYValue">Nearest sample Y value.</param>
        /// <param name="nearestIndex">Index of nearest sample.</param>
        public bool SolveNearestSampleByCoord(int xCoordinate, int yCoordinate, out double nearestSampleXValue, out double nearestSampleYValue, out int nearestIndex)
        {
            nearestIndex = -1;
            nearestSampleXValue = 0;
            nearestSampleYValue = 0;

            if (xmiaq == null || xmiar == null)
                return false;

            // Get X value.
            double xValue = 0.0;
            // The pixel position is converted to axis values first. If either axis conversion
            // fails, no search is made.
            bool bSuccX = xmiaq.CoordToValue(xCoordinate, out xValue, false, true);

            // Get Y value.
            double yValue = 0.0;
            bool bSuccY = xmiar.CoordToValue(yCoordinate, out yValue, true);

            if (!bSuccX || !bSuccY)
                return false;

            // The search itself happens in value space in SolveNearestSampleByValue.
            return SolveNearestSampleByValue(xValue, yValue, out nearestSampleXValue, out nearestSampleYValue, out nearestIndex);
        }

        /// <summary>
        /// Solve nearest sample by value.
        /// </summary>
        /// <param name="xValue">X value.</param>
        /// <param name="yValue">Y value.</param>
        /// <param name="nearestSampleXValue">Nearest sample X value.</param>
        /// <param name="nearestSampleYValue">Nearest sample Y value.</param>
        /// <param name="nearestIndex">Index of nearest sample.</param>
        public bool SolveNearestSampleByValue(double xValue, double yValue, out double nearestSampleXValue, out double nearestSampleYValue, out int nearestIndex)
        {
            nearestIndex = -1;
            nearestSampleXValue = 0;
            nearestSampleYValue = 0;

            //Capture references for faster access
            double[] aSamples = m_aSamplesDouble;
            float[] aSamplesSingle = m_aSamplesSingle;

            int totalCount = this.xmilq;

            // Both axes and the view with its margins are needed to weigh X and Y distances in
            // pixels.
            if (xmiaq == null || xmiar == null || xmhzi == null || xmhzi.m_viewXY == null)
                return false;

            #region Calculate nearest index using optimized mathematical equations
            // On two linear axes, pixels-per-unit factors are enough, which avoids an axis call
            // for each sample.
            if (xmiaq.m_scaleType == ScaleType.Linear && xmiar.m_scaleType == ScaleType.Linear)
            {
                double dice;
                double dMin = System.Double.MaxValue;
                double dY;
                double dX;

                // xDifference and yDifference turn X and Y differences into pixels, so one unit on
                // each axis is weighed by its screen size and not its numeric size.
                double xDifference = ((double)xmhzi.rdxkc - xmhzi.m_viewXY.m_margins.Left - xmhzi.m_viewXY.m_margins.Right) / (xmiaq.m_dMaximum - xmiaq.m_dMinimum);
                float yGraphSegmentTop, yGraphSegmentHeight;
                xmiar.GetGraphSegmentTopAndHeight(out yGraphSegmentTop, out yGraphSegmentHeight);
                double yDifference = (double)yGraphSegmentHeight / (xmiar.m_dMaximum - xmiar.m_dMinimum);

                if (m_enumSampleFormat == SampleFormat.SampleSingle)
                {
                    for (int i = 0; i < totalCount; i++)
                    {
                        dX = (m_dFirstSampleTimeStamp + (i / m_dSamplingFrequency) - xValue) * xDifference;
                        dY = (aSamplesSingle[i] - yValue) * yDifference;

                        // The squared distance is compared without a square root, since the
                        // ordering is the same. The strict < keeps the first of several equally
                        // near samples.
                        dice = (dX * dX) + (dY * dY);
                        if (dice < dMin)
                        {
                            dMin = dice;
                            nearestIndex = i;
                        }
                    }
                }
                else
                {
                    for (int i = 0; i < totalCount; i++)
                    {
                        dX = (m_dFirstSampleTimeStamp + (i / m_dSamplingFrequency) - xValue) * xDifference;
                        dY = (aSamples[i] - yValue) * yDifference;

                        dice = (dX * dX) + (dY * dY);
                        if (dice < dMin)
                        {
                            dMin = dice;
                            nearestIndex = i;
                        }
                    }
                }
            }
            else
            {
                // On a logarithmic axis, each sample is mapped through the axes to screen
                // coordinates and compared with the target's screen position, which costs axis
                // calls for every sample.
                float xValue2 = xmiaq.ValueToCoord(xValue, true);
                float yValue2 = xmiar.kwhvt(yValue);

                float dice;
                float _dice;
                float dice2;
                float dice3 = float.MaxValue;

                for (int j = 0; j < totalCount; j++)
                {
                    float sampleCoordX = xmiaq.ValueToCoord(m_dFirstSampleTimeStamp + (j / m_dSamplingFrequency), true);
                    if (m_enumSampleFormat == SampleFormat.SampleSingle)
                    {
                        dice2 = xmiar.kwhvt(aSamplesSingle[j]);
                    }
                    else
                    {
                        dice2 = xmiar.kwhvt(aSamples[j]);
                    }
                    float diffX = sampleCoordX - xValue2;
                    _dice = dice2 - yValue2;

                    dice = (diffX * diffX) + (_dice * _dice);
                    if (dice < dice3)
                    {
                        dice3 = dice;
                        nearestIndex = j;
                    }
                }
            }
            #endregion

            #region Store results if a successful hit was found
            // nearestIndex stays -1 only when there are no samples, and then the method returns
            // false with zeroed outputs.
            if (nearestIndex >= 0)
            {
                //Get the found Y at index
                if (m_enumSampleFormat == SampleFormat.SampleSingle)
                {
                    nearestSampleYValue = aSamplesSingle[nearestIndex];
                }
                else
                {
                    nearestSampleYValue = aSamples[nearestIndex];
                }

                //Calculate X value
                nearestSampleXValue = m_dFirstSampleTimeStamp + nearestIndex / m_dSamplingFrequency;

                return true;
            }
            #endregion
            return false;
        }
        #endregion

        /// <summary>
        /// Add new series samples to the end of samples arrays, because of sampling series as such, only SampleFormat.SampleSingle is supported by this function.
        /// </summary>
        /// <param name="samples">Samples to be added.</param>
        /// <param name="invalidateChart">Boolean value that defines should chart invalidate itself.</param>
        /// <returns>Returns the current point count after the samples are added.</returns>
        public int AddSamples(float[] samples, bool invalidateChart)
        {
            // A null or empty array changes nothing and reports the current count.
            if (samples == null || samples.Length == 0)
                return this.xmilq;

            // In a non-float series the call only logs a warning and adds nothing.
            if (m_enumSampleFormat != SampleFormat.SampleSingle)
            {
                if (ExtensionsClass.jdpbu(xmhzi, false))
                    xmhzi.cslvn(MessageSeverity.Warning, MessageType.SampleFormatMismatch, this,
                      ryehn.relyo(36401), "", false, null);
                return this.xmilq;
            }


            bool needToClearStackLine;
            lock (xmiyp)
                {

                // Capacity grows to 1.5 times the new total. Example: 100 stored, 20 added and
                // capacity 100 give a new length of 120 / 4 * 6 = 180.
                if (this.xmilq + samples.Length > m_aSamplesSingle.Length)
                {
                    int iNewBufferLength = 0;
                    try
                    {
                        // Convert.ToInt32 throws when the new length exceeds int range; that case
                        // is logged as a recoverable error, and the series is left unchanged.
                        iNewBufferLength = System.Convert.ToInt32((this.xmilq + samples.Length) / 4.0 * 6.0);
                    }
                    catch
                    {
                        if (ExtensionsClass.jdpbu(xmhzi, false))
                            xmhzi.cslvn(MessageSeverity.RecoverableError, MessageType.CantCompleteOperation, this,
                              ryehn.relyo(36363), "", false, null);
                        return this.xmilq;
                    }
                    float[] aNewBiggerSampleBuffer = null;
                    try
                    {
                        // On OutOfMemoryException a forced collection runs and the allocation is
                        // tried once more. Any failure logs an error and returns the unchanged
                        // count.
                        aNewBiggerSampleBuffer = new float[iNewBufferLength];
                    }
                    catch (System.Exception ex)
                    {
                        if (ex is System.OutOfMemoryException)
                        {
                            System.GC.Collect();
                            try
                            {
                                aNewBiggerSampleBuffer = new float[iNewBufferLength];
                            }
                            catch (Exception ex2)
                            {
                                if (ex2 is OutOfMemoryException)
                                {
                                    if (ExtensionsClass.jdpbu(xmhzi, false))
                                        xmhzi.cslvn(MessageSeverity.RecoverableError, MessageType.MemoryAllocationError,
                                          this, string.Format(ryehn.relyo(36567), ex2.Message), ex2.StackTrace, false, null);
                                    return this.xmilq;
                                }
                                else
                                {
                                    if (ExtensionsClass.jdpbu(xmhzi, false))
                                        xmhzi.cslvn(MessageSeverity.RecoverableError, MessageType.CantCompleteOperation,
                                          this, string.Format(ryehn.relyo(36567), ex2.Message), ex2.StackTrace, false, null);
                                    return this.xmilq;
                                }
                            }
                        }
                        else
                        {
                            if (ExtensionsClass.jdpbu(xmhzi, false))
                                xmhzi.cslvn(MessageSeverity.RecoverableError, MessageType.CantCompleteOperation, this,
                                  string.Format(ryehn.relyo(36567), ex.Message), ex.StackTrace, false, null);
                            return this.xmilq;
                        }
                    }
                    // Only the valid part is copied into the bigger buffer; the old spare capacity
                    // is not carried over.
                    System.Array.Copy(m_aSamplesSingle, aNewBiggerSampleBuffer, this.xmilq);
                    m_aSamplesSingle = aNewBiggerSampleBuffer;
                }
                // The new samples go directly after the last valid one.
                System.Array.Copy(samples, 0, m_aSamplesSingle, this.xmilq, samples.Length);
                this.xmilq += samples.Length;

                m_stat.PointCount = this.xmilq;

                    if (this.xmilq > 0)
                    {
                        m_stat.XMin = m_dFirstSampleTimeStamp;
                        m_stat.XMax = m_dFirstSampleTimeStamp + ((double)(this.xmilq - 1) / (double)m_dSamplingFrequency);
                    }
                }

            // In sweeping mode with the scroll position past the axis maximum, buffer 0 is not
            // flagged as changed; buffer 1 always is.
            needToClearStackLine = false;
            if (ExtensionsClass.jdpbu(xmhzi, false) && xmiaq != null)
                needToClearStackLine = xmiaq.m_enumScrollMode == XAxisScrollMode.Sweeping && xmiaq.m_dScrollPos > xmiaq.m_dMaximum;

            m_aHasPointsChangedSinceLastDrawdataUpdate[0] = !needToClearStackLine;
            m_aHasPointsChangedSinceLastDrawdataUpdate[1] = true;

            // xmirj is always set. Under a full-update processing level, xmirk becomes the
            // opposite of invalidateChart.
            xmirj = true;
            if (ExtensionsClass.jdpbu(xmhzi, false) && xmhzi.rdxns == View3D.ViewProcessingLevel.FullUpdate)
            {
                xmirk = !invalidateChart;
            }
            // The same array reference is pushed into the property. OnSamplesSingleChanged returns
            // early when the array equals the field, so SetSamplesSingle never resets the count to
            // the buffer length, spare capacity included.
            this.SetValue(PointCountProperty, this.xmilq);
            this.SetValue(SamplesSingleProperty, m_aSamplesSingle);

            // Repainting is requested only when the caller asks for it, so several batches can be
            // added before one redraw.
            if (invalidateChart)
                yspxn(this, this, 0u, "");
            return this.xmilq;
        }

        /// <summary>
        /// Add new series samples to the end of samples arrays, because of sampling series as such, only SampleFormat.DoubleFloat is supported by this function.
        /// </summary>
        /// <param name="samples">Samples to be added.</param>
        /// <param name="invalidateChart">Boolean value that defines should chart invalidate itself.</param>
        /// <returns>Returns the current point count after the samples are added.</returns>
        public int AddSamples(double[] samples, bool invalidateChart)
        {
            // The double twin of the float AddSamples. It requires DoubleFloat, and its growth
            // length uses a plain cast with only allocation failures caught.
            if (samples == null || samples.Length == 0)
                return this.xmilq;

            if (m_enumSampleFormat != SampleFormat.DoubleFloat)
            {
                if (ExtensionsClass.jdpbu(xmhzi, false))
                    xmhzi.cslvn(MessageSeverity.Warning, MessageType.SampleFormatMismatch, this,
                      ryehn.relyo(36525), "", false, null);
                return this.xmilq;
            }
            bool needToClearStackLine;

            lock (xmiyp)
                {
                if (this.xmilq + samples.Length > m_aSamplesDouble.Length)
                {
                    // Same 1.5x growth rule as the float overload.
                    int iNewBufferLength = (int)((this.xmilq + samples.Length) / 4.0 * 6.0);
                    double[] aNewBiggerSampleBuffer = null;
                    try
                    {
                        aNewBiggerSampleBuffer = new double[iNewBufferLength];
                    }
                    catch (System.OutOfMemoryException)
                    {
                        // A forced collection and one retry, as in the float overload; a second
                        // failure logs and returns the unchanged count.
                        System.GC.Collect();
                        try
                        {
                            aNewBiggerSampleBuffer = new double[iNewBufferLength];
                        }
                        catch (System.OutOfMemoryException ex2)
                        {
                            if (ExtensionsClass.jdpbu(xmhzi, false))
                                xmhzi.cslvn(MessageSeverity.RecoverableError, MessageType.MemoryAllocationError,
                                  this, ryehn.relyo(36487),
                                  ex2.StackTrace, false, ex2);
                            return this.xmilq;
                        }

                    }
                    Array.Copy(m_aSamplesDouble, aNewBiggerSampleBuffer, this.xmilq);
                    m_aSamplesDouble = aNewBiggerSampleBuffer;
                }
                Array.Copy(samples, 0, m_aSamplesDouble, this.xmilq, samples.Length);
                this.xmilq += samples.Length;

                m_stat.PointCount = this.xmilq;

                    if (this.xmilq > 0)
                    {
                        m_stat.XMin = m_dFirstSampleTimeStamp;
                        m_stat.XMax = m_dFirstSampleTimeStamp + ((double)(this.xmilq - 1) / (double)m_dSamplingFrequency);
                    }
                }

            needToClearStackLine = false;
            if (ExtensionsClass.jdpbu(xmhzi, false) && xmiaq != null)
                needToClearStackLine = xmiaq.m_enumScrollMode == XAxisScrollMode.Sweeping && xmiaq.m_dScrollPos > xmiaq.m_dMaximum;

            m_aHasPointsChangedSinceLastDrawdataUpdate[0] = !needToClearStackLine;
            m_aHasPointsChangedSinceLastDrawdataUpdate[1] = true;

            xmirj = true;
            if (ExtensionsClass.jdpbu(xmhzi, false) && xmhzi.rdxns == View3D.ViewProcessingLevel.FullUpdate)
            {
                xmirk = !invalidateChart;
            }

            this.SetValue(PointCountProperty, this.xmilq);
            // As in the float overload, the equal-reference check in OnSamplesDoubleChanged keeps
            // this from resetting the count to the capacity.
            this.SetValue(SamplesDoubleProperty, m_aSamplesDouble);

            if (invalidateChart)
                yspxn(this, this, 0u, "");
            return this.xmilq;
        }

        /// <summary>
        /// Deletes series samples before given X value.
        /// </summary>
        /// <param name="xValue">X value. All samples below that value will be deleted.</param>
        /// <param name="compactMemory">defines if series should free extra memory allocated.</param>
        public void DeleteSamplesBeforeX(double xValue, bool compactMemory = true)
        {
            // The sample shift, the count and the first timestamp change together under the shared
            // lock.
            lock (xmiyp)
                {
                int iDeleteSamplesBeforeIndex = 0;
                if (m_dFirstSampleTimeStamp < xValue && this.xmilq > 0)
                {
                    // Example: a first timestamp of 0, Fs 10, 100 samples and X 2.35 give 23
                    // samples to delete by truncation. After the shift, the count is 77 and the
                    // first timestamp is 2.3.
                    iDeleteSamplesBeforeIndex = (int)((xValue - m_dFirstSampleTimeStamp) * m_dSamplingFrequency);
                }

                // An X past the end deletes everything but no more than the count.
                if (iDeleteSamplesBeforeIndex > this.xmilq)
                    iDeleteSamplesBeforeIndex = this.xmilq;

                if (iDeleteSamplesBeforeIndex > 0)
                {
                    if (m_enumSampleFormat == SampleFormat.DoubleFloat)
                    {
                        // With compacting, the remaining samples move into a new buffer of 1.5
                        // times their count (1000 remaining gives 1500). Without it they shift
                        // left within the same array, keeping its capacity, which Array.Copy
                        // allows even though the ranges overlap.
                        if (compactMemory)
                        {
                            int iNewBufferLength = 6 * (this.xmilq - iDeleteSamplesBeforeIndex) / 4;
                            double[] aNewSampleBuffer = null;

                            try
                            {
                                aNewSampleBuffer = new double[iNewBufferLength];
                            }
                            catch (System.OutOfMemoryException)
                            {
                                System.GC.Collect();
                                try
                                {
                                    aNewSampleBuffer = new double[iNewBufferLength];
                                }
                                catch (System.OutOfMemoryException ex2)
                                {
                                    if (ExtensionsClass.jdpbu(xmhzi, false))
                                        xmhzi.cslvn(MessageSeverity.RecoverableError, MessageType.MemoryAllocationError,
                                          this, ryehn.relyo(36498), ex2.StackTrace, false, ex2);
                                    // When allocation still fails after a collection, the method
                                    // returns with the samples, count and timestamp unchanged.
                                    return;
                                }

                            }
                            System.Array.Copy(m_aSamplesDouble, iDeleteSamplesBeforeIndex, aNewSampleBuffer, 0, this.xmilq - iDeleteSamplesBeforeIndex);
                            m_aSamplesDouble = aNewSampleBuffer;
                        }
                        else
                            System.Array.Copy(m_aSamplesDouble, iDeleteSamplesBeforeIndex, m_aSamplesDouble, 0, this.xmilq - iDeleteSamplesBeforeIndex);
                    }
                    else if (m_enumSampleFormat == SampleFormat.SampleSingle)
                    {
                        if (compactMemory)
                        {
                            int iNewBufferLength = 6 * (this.xmilq - iDeleteSamplesBeforeIndex) / 4;
                            float[] aNewSampleBuffer = null;

                            try
                            {
                                aNewSampleBuffer = new float[iNewBufferLength];
                            }
                            catch (System.OutOfMemoryException)
                            {
                                System.GC.Collect();
                                try
                                {
                                    aNewSampleBuffer = new float[iNewBufferLength];
                                }
                                catch (System.OutOfMemoryException ex2)
                                {
                                    if (ExtensionsClass.jdpbu(xmhzi, false))
                                        xmhzi.cslvn(MessageSeverity.RecoverableError, MessageType.MemoryAllocationError,
                                          this, ryehn.relyo(36498), ex2.StackTrace, false, ex2);
                                    return;
                                }

                            }
                            System.Array.Copy(m_aSamplesSingle, iDeleteSamplesBeforeIndex, aNewSampleBuffer, 0, this.xmilq - iDeleteSamplesBeforeIndex);
                            m_aSamplesSingle = aNewSampleBuffer;
                        }
                        else
                            System.Array.Copy(m_aSamplesSingle, iDeleteSamplesBeforeIndex, m_aSamplesSingle, 0, this.xmilq - iDeleteSamplesBeforeIndex);
                    }

                    // The count shrinks and the first timestamp advances by the deleted span, so
                    // each surviving sample keeps its X.
                    this.xmilq -= iDeleteSamplesBeforeIndex;
                    m_stat.PointCount = this.xmilq;
                    m_dFirstSampleTimeStamp += iDeleteSamplesBeforeIndex / m_dSamplingFrequency;

                    // tsvit receives the negative count of deleted samples.
                    tsvit(-iDeleteSamplesBeforeIndex);

                    if (this.xmilq > 0)
                    {
                        m_stat.XMin = m_dFirstSampleTimeStamp;
                        m_stat.XMax = m_dFirstSampleTimeStamp + ((double)(this.xmilq - 1) / (double)m_dSamplingFrequency);
                    }

                    //take care of Extension series needs
                    xmird -= iDeleteSamplesBeforeIndex;
                    if (xmird < 0)
                        xmird = 0;

                    // xmird and xmiwt are shifted by the same count so they still point at the
                    // same samples; those that were deleted clamp to index 0.
                    xmiwt -= iDeleteSamplesBeforeIndex;
                    if (xmiwt < 0)
                        xmiwt = 0;
                }
            }
        }

        /// <summary>
        /// Clears all series samples, including X and Y arrays.
        /// </summary>
        public override void Clear()
        {
            // Both arrays become empty regardless of format, the count drops to zero and the
            // statistics are marked invalid.
            lock (xmiyp)
                {
                m_aSamplesSingle = new float[ciSamplesInitialSize];
                m_aSamplesDouble = new double[ciSamplesInitialSize];

                if (m_enumSampleFormat == SampleFormat.DoubleFloat)
                {
                    m_aSamplesDouble = new double[ciSamplesInitialSize];
                }

                else if (m_enumSampleFormat == SampleFormat.SampleSingle)
                {
                    m_aSamplesSingle = new float[ciSamplesInitialSize];
                }

                this.xmilq = ciSamplesInitialSize;
                m_stat.PointCount = xmilq;
                m_stat.StatDataValid = false;
            }


            // Both draw buffers are flagged as changed, and both stored start indices go back to
            // zero.
            m_aHasPointsChangedSinceLastDrawdataUpdate[0] = true;
            m_aHasPointsChangedSinceLastDrawdataUpdate[1] = true;

            this.xmiwo = this.xmiwp = ciSamplesInitialSize;

            // The cached draw data is freed and a repaint requested after the lock is released.
            FreeDrawData(false);
            yspxn(this, this, 0u, "");
        }

        /// <summary>
        /// Multiply data series points by given double value.
        /// </summary>
        /// <param name="factor">Multiplier.</param>
        public void MultiplySamples(double factor)
        {
            // Scales only the valid samples 0..xmilq - 1. The float path narrows the factor to
            // float first. The cached draw data is then freed so the next draw rebuilds it.
            lock (xmiyp)
            {
                if (m_enumSampleFormat == SampleFormat.DoubleFloat)
                {
                    if (m_aSamplesDouble != null)
                        for (int i = 0; i < this.xmilq; i++)
                        {
                            m_aSamplesDouble[i] *= factor;
                        }
                }
                else if (m_enumSampleFormat == SampleFormat.SampleSingle)
                {
                    float fFactor = (float)factor;

                    if (m_aSamplesSingle != null)
                        for (int i = 0; i < this.xmilq; i++)
                        {
                            m_aSamplesSingle[i] *= fFactor;
                        }
                }
            }

            //update draw data
            FreeDrawData(false);
        }

        /// <summary>
        /// Adds given offset to data points positions in Y direction.
        /// </summary>
        /// <param name="offset">Double value which will be added to samples.</param>
        public void AddOffsetToSamples(double offset)
        {
            // Shifts only the valid samples, narrowing the offset to float in the float format.
            // The draw data is freed afterwards, as in MultiplySamples.
            lock (xmiyp)
            {
                if (m_enumSampleFormat == SampleFormat.DoubleFloat)
                {
                    if (m_aSamplesDouble != null)
                        for (int i = 0; i < this.xmilq; i++)
                        {
                            m_aSamplesDouble[i] += offset;
                        }
                }
                else if (m_enumSampleFormat == SampleFormat.SampleSingle)
                {
                    float fOffset = (float)offset;

                    if (m_aSamplesSingle != null)
                        for (int i = 0; i < this.xmilq; i++)
                        {
                            m_aSamplesSingle[i] += fOffset;
                        }
                }
            }

            //update draw data
            FreeDrawData(false);
        }

        #region Tracking related properties

        /// <summary>
        /// Cursor tracking enabled.
        /// </summary>
        [System.ComponentModel.Description("Cursor tracking enabled.")]
        [System.ComponentModel.DefaultValue(true)]
        public bool CursorTrackEnabled
        {
            get
            {
                return m_bEnableCursorTracking;
            }
            set
            {
                // Every assignment requests a repaint through yspxn, even one that does not change
                // the value.
                m_bEnableCursorTracking = value;
                yspxn(this, this, 0u, "");
            }
        }
        #endregion

        internal int GetSampleIndexAtX(double xValue)
        {
            // X values before the first sample clamp to 0. There is no upper clamp: with a first
            // timestamp of 0 and Fs 10, X 9 gives 90 even when fewer samples exist.
            if (xValue < m_dFirstSampleTimeStamp)
                return 0;

            return (int)((xValue - m_dFirstSampleTimeStamp) * m_dSamplingFrequency);
        }
        #region IDataReader Members

        /// <summary>
        /// Gets X value of data point with given index.
        /// </summary>
        /// <param name="pointIndex">Data point index.</param>
        /// <returns>Data value.</returns>
        double IDataReader.veldw(int pointIndex)
        {
            // Computes X for any index without checking it against the count.
            return m_dFirstSampleTimeStamp + ((double)pointIndex) / m_dSamplingFrequency;
        }

        /// <summary>
        /// Gets Y value of data point with given index.
        /// </summary>
        /// <param name="pointIndex">Data point index.</param>
        /// <returns>Data value.</returns>
        double IDataReader.veldx(int pointIndex)
        {
            // Bounds are checked against the array length; a null array or an index outside it
            // yields NaN.
            if (m_enumSampleFormat == SampleFormat.SampleSingle)
            {
                if (m_aSamplesSingle == null || pointIndex < 0 || pointIndex >= m_aSamplesSingle.Length)
                    return System.Double.NaN;
                else
                    return m_aSamplesSingle[pointIndex];
            }
            else
            {
                if (m_aSamplesDouble == null || pointIndex < 0 || pointIndex >= m_aSamplesDouble.Length)
                    return System.Double.NaN;
                else
                    return m_aSamplesDouble[pointIndex];
            }
        }

        #endregion

        #region Old data droppped event

        /// <summary>
        /// The delegate to use for handlers that receive the OldDataDropped event.
        /// </summary>
        [System.ComponentModel.Description("The delegate to use for handlers that receive the OldDataDropped event.")]
        public delegate void OldDataDroppedEventHandler(object sender, OldDataDroppedSampleDataSeriesEventArgs e);

        /// <summary>
        /// Occurs when old data samples have been dropped.
        /// </summary>
        [System.ComponentModel.Description("Occurs when old data samples have been dropped.")]
        public event OldDataDroppedEventHandler OldDataDropped
        {
            add
            {
                OldDataDroppedEventHandler handler1;
                OldDataDroppedEventHandler handler = this.OldDataDroppedEvent;

                // Lock-free subscribe: the combined delegate is swapped in only if the field still
                // holds the value read. If another thread changed it meanwhile, the loop repeats
                // with the new value.
                do
                {
                    handler1 = handler;
                    OldDataDroppedEventHandler handler2 = (OldDataDroppedEventHandler)System.Delegate.Combine(handler1, value);
                    handler = System.Threading.Interlocked.CompareExchange(ref OldDataDroppedEvent, handler2, handler1);
                }

                while (handler != handler1);
            }
            remove
            {
                OldDataDroppedEventHandler handler1;
                OldDataDroppedEventHandler handler = this.OldDataDroppedEvent;

                do
                {
                    // Same compare-and-swap loop for unsubscribing, using Delegate.Remove.
                    handler1 = handler;
                    OldDataDroppedEventHandler handler2 = (OldDataDroppedEventHandler)System.Delegate.Remove(handler1, value);
                    handler = System.Threading.Interlocked.CompareExchange(ref OldDataDroppedEvent, handler2, handler1);
                }
                while (handler != handler1);
            }
        }

        internal void OnOldDataDropped(double dMinValue, double dDroppedValue)
        {
            // With no subscribers nothing is built. Otherwise the args carry the drop boundary,
            // the smallest remaining X and this series.
            if (this.OldDataDroppedEvent != null)
            {
                OldDataDroppedSampleDataSeriesEventArgs newEvent = new OldDataDroppedSampleDataSeriesEventArgs();
                newEvent.DroppedBeforeX = dDroppedValue;
                newEvent.ExistingDataPointMinX = dMinValue;
                newEvent.Series = this;

                this.OldDataDroppedEvent(this, newEvent);
            }
        }
        #endregion

        #region The dependency properties

        #region SampleFormatProperty
        /// <summary>
        /// Gets or sets sample format. This is a dependency property.
        /// </summary>
        /// <remarks>
        /// Supported formats for SampleFormat: Double, float.
        /// </remarks>
        [System.ComponentModel.DefaultValue(ChartingMVVM.SampleFormat.DoubleFloat)]
        [System.ComponentModel.Description("Gets or sets sample format. This is a dependency property.")]
        public SampleFormat SampleFormat
        {
            get { return (SampleFormat)GetValue(SampleFormatProperty); }
            set { SetValue(SampleFormatProperty, value); }
        }

        /// <summary>
        /// SampleFormatProperty DependencyProperty.
        /// </summary>
        public static readonly DependencyProperty SampleFormatProperty = DependencyProperty.Register(
            ryehn.relyo(36672), typeof(SampleFormat), typeof(SampleDataSeries),
            new PropertyMetadata(ChartingMVVM.SampleFormat.DoubleFloat,
                (d, e) => OnSampleFormatChanged(d, e)
                ));
        internal static void OnSampleFormatChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Samples already held in the old format's array are not converted.
            SampleDataSeries series = (SampleDataSeries)d;
            SampleFormat value = (SampleFormat)e.NewValue;

            // Samples already stored in the other array are not converted, so the point count
            // restarts at zero.
            if (series.m_enumSampleFormat == value)
                return;

            // The format and the zero count change together under the lock, so a locked reader
            // never sees the new format paired with a count meant for the other array.
            lock (series.xmiyp)
            {
                series.m_enumSampleFormat = value;
                series.xmilq = 0;
                series.m_stat.PointCount = 0;
            }
            // SetCurrentValue updates PointCount without replacing any binding set on it.
            series.SetCurrentValue(PointCountProperty, series.xmilq);
            series.ckvgs(32u, null);
        }
        #endregion

        #region SamplingFrequencyProperty
        /// <summary>
        /// Gets or sets sampling frequency, in Hz. (sample interval is 1/SamplingFrequency). This is a dependency property.
        /// </summary>
        [System.ComponentModel.DefaultValue(typeof(double), "1")]
        [System.ComponentModel.Description("Gets or sets sampling frequency, in Hz. (sample interval is 1/SamplingFrequency). This is a dependency property.")]
        public double SamplingFrequency
        {
            get { return (double)GetValue(SamplingFrequencyProperty); }
            set { SetValue(SamplingFrequencyProperty, value); }
        }

        /// <summary>
        /// SamplingFrequencyProperty DependencyProperty.
        /// </summary>
        public static readonly DependencyProperty SamplingFrequencyProperty = DependencyProperty.Register(
            ryehn.relyo(36691), typeof(double), typeof(SampleDataSeries),
            new PropertyMetadata(cdSamplingFreq,
                (d, e) => OnSamplingFrequencyChanged(d, e)
                ));
        internal static void OnSamplingFrequencyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            SampleDataSeries series = (SampleDataSeries)d;
            double value = (double)e.NewValue;

            // Unchanged values return early, so repeated sets cause no redraw request.
            if (series.m_dSamplingFrequency == value)
                return;

            series.m_dSamplingFrequency = value;
            // Only XMax depends on the frequency; XMin is the first timestamp and stays valid.
            series.m_stat.XMax = series.m_dFirstSampleTimeStamp + (((double)series.xmilq - 1) / (double)series.m_dSamplingFrequency);
            series.ckvgs(32u, null);
        }
        #endregion

        #region FirstSampleTimeStampProperty
        /// <summary>
        /// Gets or sets first sample time stamp, usually 1/SamplingFrequency. This is a dependency property.
        /// </summary>
        [System.ComponentModel.Description("Gets or sets first sample time stamp, usually 1/SamplingFrequency. This is a dependency property.")]
        public double FirstSampleTimeStamp
        {
            get { return (double)GetValue(FirstSampleTimeStampProperty); }
            set { SetValue(FirstSampleTimeStampProperty, value); }
        }

        /// <summary>
        /// FirstSampleTimeStampProperty Dependency Property.
        /// </summary>
        public static readonly DependencyProperty FirstSampleTimeStampProperty = DependencyProperty.Register(
            ryehn.relyo(36641), typeof(double), typeof(SampleDataSeries),
            new PropertyMetadata(cdSamplingFreq,
                (d, e) => OnFirstSampleTimeStampChanged(d, e)
                ));

        internal static void OnFirstSampleTimeStampChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            SampleDataSeries series = (SampleDataSeries)d;
            double value = (double)e.NewValue;

            // Same early return as for the sampling frequency.
            if (series.m_dFirstSampleTimeStamp == value)
                return;

            series.m_dFirstSampleTimeStamp = value;
            // XMax is recomputed from the new first timestamp; m_stat.XMin is not touched here.
            series.m_stat.XMax = series.m_dFirstSampleTimeStamp + (((double)series.xmilq - 1) / (double)series.m_dSamplingFrequency);
            series.ckvgs(32u, null);
        }
        #endregion

        #region SamplesDoubleProperty
        /// <summary>
        /// Gets or sets series samples, Double format. This is a dependency property.
        /// </summary>
        /// <remarks>
        /// 1. Only SampleFormat.Double mode is supported.
        /// 2. If you want to pass samples in single format, you should use "SamplesSingle" property instead.
        /// </remarks>
        [System.ComponentModel.Description("Gets or sets series samples, Double format. This is a dependency property.")]
        public double[] SamplesDouble
        {
            get { return GetValue(SamplesDoubleProperty) as double[]; }
            set { SetValue(SamplesDoubleProperty, value); }
        }

        /// <summary>
        /// SamplesDouble Dependency Property.
        /// </summary>
        public static readonly DependencyProperty SamplesDoubleProperty = DependencyProperty.Register(
            ryehn.relyo(36668), typeof(double[]), typeof(SampleDataSeries),
            new PropertyMetadata(null,
                (d, e) => OnSamplesDoubleChanged(d, e)
                ));

        internal static void OnSamplesDoubleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            SampleDataSeries series = (SampleDataSeries)d;
            double[] value = (double[])e.NewValue;

            // The same reference is ignored. This is also what keeps AddSamples from resetting the
            // count when it pushes its own buffer back into the property.
            if (series.m_aSamplesDouble == value)
                return; // Old and new value are identical.

            // Throws through SetSamplesDouble when the series is not in DoubleFloat format, before
            // PointCount changes.
            series.SetSamplesDouble(value);
            series.SetCurrentValue(PointCountProperty, series.xmilq);
            series.ckvgs(32u, null);
        }

        #endregion

        #region SamplesSingleProperty
        /// <summary>
        /// Gets or sets series samples, Single format. This is a dependency property.
        /// </summary>
        /// <remarks>
        /// 1. Only SampleFormat.Single mode is supported.
        /// 2. If you want to pass samples in double format, you should use "SamplesDouble" property instead.
        /// </remarks>
        [System.ComponentModel.Description("Gets or sets series samples, Single format. This is a dependency property.")]
        public float[] SamplesSingle
        {
            get { return GetValue(SamplesSingleProperty) as float[]; }
            set { SetValue(SamplesSingleProperty, value); }
        }

        /// <summary>
        /// SamplesSingle Dependency Property.
        /// </summary>
        public static readonly DependencyProperty SamplesSingleProperty = DependencyProperty.Register(
            ryehn.relyo(36622), typeof(float[]), typeof(SampleDataSeries),
            new PropertyMetadata(null,
                (d, e) => OnSamplesSingleChanged(d, e)
                ));
        internal static void OnSamplesSingleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            SampleDataSeries series = (SampleDataSeries)d;
            float[] value = (float[])e.NewValue;

            // Same reference check as OnSamplesDoubleChanged, which protects the float AddSamples
            // in the same way.
            if (series.m_aSamplesSingle == value)
                return; //both old and new are the same

            series.SetSamplesSingle(value);
            series.SetCurrentValue(PointCountProperty, series.xmilq);
            series.ckvgs(32u, null);
        }
        #endregion

        /// <summary>
        /// This is an internal function, not intended for direct usage from application code.
        /// </summary>
        internal override void tsvjy()
        {
            // After the base work, the field value is written back into FirstSampleTimeStamp, so
            // the property again reflects the stored timestamp.
            base.tsvjy();
            this.SetValue(FirstSampleTimeStampProperty, m_dFirstSampleTimeStamp);
        }

        #region ScrollingStabilizingProperty

        /// <summary>
        /// Gets or sets if stabilize scrolling mode by rounding shifting to nearest integer pixel position. This is a dependency property.
        /// </summary>
        [System.ComponentModel.DefaultValue(false)]
        [System.ComponentModel.Description("Gets or sets if stabilize scrolling mode by rounding shifting to nearest integer pixel position. This is a dependency property.")]
        public bool ScrollingStabilizing
        {
            get { return (bool)GetValue(ScrollingStabilizingProperty); }
            set { SetValue(ScrollingStabilizingProperty, value); }
        }

        /// <summary>
        /// ScrollingStabilizing Dependency Property.
        /// </summary>
        public static readonly DependencyProperty ScrollingStabilizingProperty = DependencyProperty.Register(
            ryehn.relyo(36624), typeof(bool), typeof(SampleDataSeries),
            new PropertyMetadata(false,
                (d, e) => OnScrollingStabilizingChanged(d, e)
                ));

        internal static void OnScrollingStabilizingChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            SampleDataSeries series = (SampleDataSeries)d;
            bool bValue = (bool)e.NewValue;

            // The flag only changes, and a notification is raised, when the new value differs.
            if (series.m_bScrollModeShiftPixelRounding == bValue)
                return; //both old and new are the same

            series.m_bScrollModeShiftPixelRounding = bValue;
            series.ckvgs(32u, null);
        }

        #endregion

        #endregion

        #region Automatic object cloning
        /// <summary>
        /// Creates a new instance of a Freezable derived class
        /// </summary>
        /// <returns></returns>
        protected override Freezable CreateInstanceCore()
        {
            // Freezable cloning needs a fresh instance; the default constructor gives it empty
            // sample arrays through Construct.
            return new SampleDataSeries();
        }
        #endregion
    }
}
