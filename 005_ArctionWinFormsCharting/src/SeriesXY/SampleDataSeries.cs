using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using Arction.RenderingEngine;
using Arction.RenderingDefinitions;

using Arction.WinForms.Charting.Views;
using Arction.WinForms.Charting.Views.ViewXY;
using Arction.WinForms.Charting.Axes;

namespace Arction.WinForms.Charting.SeriesXY
{
   /// <summary>Sample data series class.</summary>
   /// 
   /// <remarks>
   ///    <para>
   ///      <b>SampleDataSeries</b> is implemented with as simple data structures as possible, 
   ///      just an array of sample values. There are no timestamps or sample indices. Sampling frequency is given
   ///      in Hz, and the first sample timestamp in seconds. The rest of timestamps are calculated
   ///      according to sampling frequency. 
   ///    </para>
   ///    
   ///    <para>
   ///      <b>The main points are:</b>
   ///    </para>
   ///    
   ///    <para>
   ///      1. <b>SampleDataSeries</b> has permanently allocated memory for samples. New samples are just appended to
   ///      existing memory area. New memory block needs to be allocated only when existing memory area is filled up.
   ///    </para>
   ///    
   ///    <para>
   ///      2. Samples are simply stored in a array, and new data is just appended. 
   ///      Sample value is given as float or double value, depending on <see cref="SampleFormat"/>.
   ///    </para>
   ///  </remarks>
   [Description("Sample data series class.")]
   [Serializable]
   public class SampleDataSeries : ProgressiveSingleLineSeriesBase, ITrackable, ILevelTriggable, IRealtimeShiftable, IDataReader
   {
      protected const int ciSamplesInitialSize = 0;

      // membervariables

      /// <summary>Samples, Single format.</summary>
      internal float[] m_aSamplesSingle; 

      /// <summary>Samples, double format.</summary>
      internal double[] m_aSamplesDouble;
      
      const double cdSamplingFreq = 1;

      /// <summary>Sample format.</summary>
      internal SampleFormat m_enumSampleFormat = SampleFormat.DoubleFloat;

      /// <summary>Sampling frequency in Hz, e.g. 1000Hz.</summary>
      internal double m_dSamplingFrequency = cdSamplingFreq; // 1 Hz

      /// <summary>First sample time stamp.</summary>
      internal double m_dFirstSampleTimeStamp = 1;
      
      // scroll mode
      internal int m_iScrollModePointsKeepLevel = 5;

      /// <summary>Sample data series class without constructor parameters. </summary>
      public SampleDataSeries()
         : base()
      {
         Construct();
      }

      /// <summary>
      /// Series constructor.
      /// </summary>
      /// <param name="owner">Owner view.</param>
      /// <param name="axisX">Series x-axis.</param>
      /// <param name="axisY">Series y-axis.</param>
      public SampleDataSeries(ViewXY owner, AxisX axisX, AxisY axisY) : base(owner)
      {
         m_axisY = axisY;
         m_axisX = axisX;

         // The owner is registered before Construct runs, and the axes are assigned first, so both
         // are available during setup.
         EnumerateSampleCouner(owner);

         Construct();
      }

      /// <summary>
      /// Release any still allocated resources for this instance.
      /// </summary>
      /// <param name="disposing">Is this call is result of manual function call.</param>
      protected override void Dispose(bool disposing)
      {
         base.Dispose(disposing);
      }

      /// <summary>
      /// Called from all constructors. Initializes internal variables.
      /// </summary>
      protected override void Construct()
      {
         base.Construct();

         m_aSamplesSingle = new float[ciSamplesInitialSize];
         m_aSamplesDouble = new double[ciSamplesInitialSize];
         m_iSamplesCount = 0;
      }

      void SetSamples(double[] samples)
      {
         if (m_enumSampleFormat != SampleFormat.DoubleFloat)
            throw new ChartException(this, MessageType.SampleFormatMismatch, "Invalid call of the method. This method supports only DoubleFloat sample format.", true);

         lock (m_oSamplesSync)
         {
            // The caller's array is stored as-is, not copied. Later changes to it change the
            // series. Its whole length becomes the sample count.
            m_aSamplesDouble = samples;

            if (m_aSamplesDouble != null)
            {
               m_iSamplesCount = m_aSamplesDouble.Length;
            }
            else
            {
               m_aSamplesDouble = new double[ciSamplesInitialSize];
               m_iSamplesCount = 0;
            }

            // Resetting these counters makes the next draw pass rebuild all draw data from index 0
            // for the replaced samples.
            m_iRD_PointsAreadyConvertedToDrawData = 0;
            m_iRD_LinePointsAlreadyConverted = 0;
            m_bPointsCreatedByDesignerRandomizer = false;

            // update statistics
            m_stat.PointCount = m_iSamplesCount;

            if (m_iSamplesCount > 0)
            {
               m_stat.XMin = m_dFirstSampleTimeStamp;

               // calculate total timestamp difference in seconds.
               if (m_dSamplingFrequency > 0)
               {
                  // The last stamp is first + (count - 1) / frequency. For 1000 samples at 500 Hz
                  // starting at 0, XMax is 1.998 s, not 2.0 s.
                  m_stat.XMax = m_dFirstSampleTimeStamp + (m_iSamplesCount - 1) / m_dSamplingFrequency;
               }
               else
               {
                  // With a zero or negative frequency the span cannot be computed. A tiny non-zero
                  // width keeps XMin and XMax from being equal.
                  m_stat.XMax = m_stat.XMin + 0.0001; // default
               }
            }
         }
      }

      void SetSamples(float[] samples)
      {
         if (m_enumSampleFormat != SampleFormat.FloatSingle)
            throw new ChartException(this, MessageType.SampleFormatMismatch, "Invalid call of the method. This method supports only FloatSingle sample format.", true);

         lock (m_oSamplesSync)
         {
            m_aSamplesSingle = samples;

            if (m_aSamplesSingle != null)
            {
               m_iSamplesCount = m_aSamplesSingle.Length;
            }
            else
            {
               m_aSamplesSingle = new float[ciSamplesInitialSize];
               m_iSamplesCount = 0;
            }

            m_iRD_PointsAreadyConvertedToDrawData = 0;
            m_iRD_LinePointsAlreadyConverted = 0;
            m_bPointsCreatedByDesignerRandomizer = false;

            // update statistics
            m_stat.PointCount = m_iSamplesCount;

            if (m_iSamplesCount > 0)
            {
               m_stat.XMin = m_dFirstSampleTimeStamp;

               // calculate total timestamp difference in seconds.
               if (m_dSamplingFrequency > 0)
               {
                  m_stat.XMax = m_dFirstSampleTimeStamp + (m_iSamplesCount - 1) / m_dSamplingFrequency;
               }
               else
               {
                  m_stat.XMax = m_stat.XMin + 0.0001; // default
               }
            }
         }
      }

      /// <summary>
      /// Seek visible range startpoint index.
      /// </summary>
      /// <param name="startXValue">Start X-Value.</param>
      /// <returns>Start index.</returns>
      protected int SeekVisibleRangeStartPointIndex(double startXValue)
      {
         // seek trigger point location

         // below, before, over-range conditions are taken 
         // into account directly in calculation
         int i = 0;
         if (m_iSamplesCount == 0)
            return -1;

         // Returns -1 when the requested start lies after the last sample's timestamp, so callers
         // can tell "no visible data" apart from index 0. GetMinMaxFromXRange and
         // GetMinMaxFromXRangeIgnoreValue map -1 back to 0.
         if (m_dFirstSampleTimeStamp + (m_iSamplesCount - 1) / m_dSamplingFrequency < startXValue)
            return -1; // xMinValue is after valid data 

         // The cast truncates toward zero. At 1000 Hz with the first stamp at 2.0, a start of
         // 2.0037 gives index 3. A start before the first stamp gives a negative product, which is
         // clamped to 0 below.
         i = (int)((startXValue - m_dFirstSampleTimeStamp) * m_dSamplingFrequency);
         if (i < 0)
            i = 0;

         // The index is clamped to the last sample. A caller that subtracts oversample points from
         // it then still gets an index inside the array.
         if (i >= m_iSamplesCount - 1)
            return m_iSamplesCount - 1;

         return i;
      }

      /// <summary>
      /// Seeks trigger point that corresponds specified level, edge and within X-range.
      /// </summary>
      /// <param name="trigPosX">X-value of trigger point location. Out variable.</param>
      /// <param name="trigLevel">Trigger point Y-value that has to be seeked.</param>
      /// <param name="seekStartX">Earliest possible trigger point X-value.</param>
      /// <param name="seekEndX">Latest possible trigger point X-value.</param>
      /// <param name="edge">Trigger point edge. Rising or falling.</param>
      /// <returns>True if trigger point found; otherwise false.</returns>
      public bool SeekTriggerPos(out double trigPosX, double trigLevel, double seekStartX, double seekEndX, TriggeringEdge edge)
      {
         trigPosX = 0;

         lock (m_oSamplesSync)
         {
            // start seeking from given X value index
            int iFirstIndex = (int)((seekStartX - m_dFirstSampleTimeStamp) * m_dSamplingFrequency);
            if (iFirstIndex < 0)
               return false; // nothing to seek

            double p2Xvalue;

            if (m_enumSampleFormat == SampleFormat.DoubleFloat)
            {
               double[] aSamples = m_aSamplesDouble;

               // Each step compares sample i-1 with sample i, so the search starts at iFirstIndex
               // + 1 and the first sample can never itself be reported as a crossing.
               for (int i = iFirstIndex + 1; i < m_iSamplesCount; i++)
               {
                  // calculate trigger point timestamp
                  p2Xvalue = m_dFirstSampleTimeStamp + (i) / m_dSamplingFrequency;

                  // Truncating the first index can put the first candidate one step before
                  // seekStartX, so candidates are filtered by time as well.
                  if (p2Xvalue < seekStartX)
                     continue;

                  if (p2Xvalue > seekEndX)
                     break;

                  if (edge == TriggeringEdge.RisingEdge)
                  {
                     // A rising crossing needs the previous sample strictly below the level and
                     // the current one at or above it. A flat run at the level therefore fires
                     // only once. The reported X is the time of the later sample, without
                     // interpolation.
                     if (aSamples[i - 1] < trigLevel && aSamples[i] >= trigLevel)
                     {
                        // calculate trigger point timestamp
                        trigPosX = p2Xvalue;
                        return true;
                     }
                  }
                  else
                  {
                     // Any edge value other than RisingEdge is treated as a falling edge, with the
                     // inequalities mirrored.
                     if (aSamples[i - 1] > trigLevel && aSamples[i] <= trigLevel)
                     {
                        // calculate trigger point timestamp
                        trigPosX = p2Xvalue;
                        return true;
                     }
                  }
               }
            }
            else if (m_enumSampleFormat == SampleFormat.FloatSingle)
            {
               float[] aSamples = m_aSamplesSingle;

               for (int i = iFirstIndex + 1; i < m_iSamplesCount; i++)
               {
                  // calculate trigger point timestamp
                  p2Xvalue = m_dFirstSampleTimeStamp + (i) / m_dSamplingFrequency;

                  if (p2Xvalue < seekStartX)
                     continue;

                  if (p2Xvalue > seekEndX)
                     break;

                  if (edge == TriggeringEdge.RisingEdge)
                  {
                     if (aSamples[i - 1] < trigLevel && aSamples[i] >= trigLevel)
                     {
                        // calculate trigger point timestamp
                        trigPosX = p2Xvalue;
                        return true;
                     }
                  }
                  else
                  {
                     if (aSamples[i - 1] > trigLevel && aSamples[i] <= trigLevel)
                     {
                        // calculate trigger point timestamp
                        trigPosX = p2Xvalue;
                        return true;
                     }
                  }
               }
            }
            else
               return false;
         }

         return false;
      }


      /// <summary>
      /// Gets series min and max X-values in value coordinates.
      /// </summary>
      /// <param name="xMin">Minimum X-value. Function fills variable.</param>
      /// <param name="xMax">Maximum X-value. Function fills variable.</param>
      /// <returns>True if returned value is valid; otherwise false.</returns>
      public override bool GetXMinMax(out double xMin, out double xMax)
      {
         xMin = 0;
         xMax = 0;

         if (m_iSamplesCount <= 0)
            return false;

         xMin = m_dFirstSampleTimeStamp;
         // The range is computed, not stored. It reflects FirstSampleTimeStamp and
         // SamplingFrequency at the time of the call.
         xMax = m_dFirstSampleTimeStamp + (m_iSamplesCount - 1) / m_dSamplingFrequency;

         return true;
      }


      /// <summary>
      /// Creates reference table of point coordinates in pixels.
      /// </summary>
      /// <param name="xMin">Minimum X-value.</param>
      /// <param name="xMax">Maximum X-value.</param>
      /// <param name="xRight">Rightmost pixel coordinate.</param>
      /// <param name="xLeft">Leftmost pixel coordinate.</param>
      /// <param name="graphSegRight">Right margin in pixels.</param>
      /// <param name="refTableType">Reference table type.</param>
      /// <param name="xAxisMinCoord">Lowest X-value where the table starts.</param>
      /// <param name="pixelsOversample">Count of points taken before the start point.</param>
      /// <param name="lineThickness">Data line thickness.</param>
      /// <param name="pointIndices">Point indices. Always empty.</param>
      /// <returns>Reference table.</returns>
      internal override PointFloat[] CreateDrawDataFromSamples(double xMin, double xMax, int xRight, int xLeft, int graphSegRight
         , int refTableType, double xAxisMinCoord, int pixelsOversample, double lineThickness, out int[] pointIndices)
      {
         pointIndices = new int[0];

         if (m_axisY == null || m_axisX == null || m_chart == null)
            return null;

         bool bXReversed = m_axisX.m_bReversed;
         bool bYReversed = m_axisY.m_bReversed;

         float graphSegTop;
         float graphSegHeight;
         m_axisY.GetGraphSegmentTopAndHeight(out graphSegTop, out graphSegHeight);

         double left = xLeft;
         double right = xRight - graphSegRight;
         double graphSegHeightsub = graphSegHeight - 1d;

         // With X reversed, the anchor moves one pixel left, so the first sample stays inside the
         // right margin.
         if (bXReversed)
            right--;

         // width is the pixel span used by the logarithmic X mapping. It leaves out the right
         // margin and one pixel, matching the linear xScale numerator.
         double width = xRight - left - graphSegRight - 1d;
         double xScale = 1;
         double yScale = 1;

         double yMin = m_axisY.m_dMinimum;
         double yMax = m_axisY.m_dMaximum;

         double timeLen = 1 / m_dSamplingFrequency;

         bool bYLogarithmic = m_axisY.m_scaleType == ScaleType.Logarithmic;
         bool bXLogarithmic = m_axisX.m_scaleType == ScaleType.Logarithmic;

         // helper vars
         double xAxisMinLogLabel = m_axisX.GetTransformedDataValue(xMin);
         double xAxisMaxLogLabel = m_axisX.GetTransformedDataValue(xMax) - xAxisMinLogLabel;

         // scale
         if (xMax - xMin != 0)
            xScale = (xRight - 1 - xLeft - graphSegRight) / (xMax - xMin);

         if (yMax - yMin != 0)
            yScale = (graphSegHeightsub) / (yMax - yMin);

         int iRefTableIndex = -1;
         PointFloat[] refTable = null;
         float fThickness = (float)lineThickness;

         // data values
         double[] aSamplesDouble;
         float[] aSamplesSingle;

         lock (m_oSamplesSync)
         {
            aSamplesDouble = m_aSamplesDouble;
            aSamplesSingle = m_aSamplesSingle;
            double xStart = Math.Max(xMin, xAxisMinCoord);

            // If the whole series ends before the visible start, the method returns no table at
            // all rather than an empty one.
            if (m_dFirstSampleTimeStamp + (m_iSamplesCount - 1) / m_dSamplingFrequency < xStart)
               return null;

            // seek start point index
            if (m_iReferTable_LastSolvedPointIndex == -1)
            {
               iRefTableIndex = SeekVisibleRangeStartPointIndex(xStart);
            }
            else
            {
               // This continues from the sample after the last one already converted, so an
               // incremental refresh does not rescan from the start. It is clamped so an index
               // past the end still points at the final sample.
               iRefTableIndex = m_iReferTable_LastSolvedPointIndex + 1;
               if (iRefTableIndex > m_iSamplesCount - 1)
                  iRefTableIndex = m_iSamplesCount - 1;
            }

            // Backs up by at most pixelsOversample samples, and never below index 0. The drawn
            // line then starts just left of the visible range. With index 5 and an oversample of
            // 10, the result is 0, not -5.
            iRefTableIndex -= Math.Min(iRefTableIndex, pixelsOversample);

            if (iRefTableIndex < 0)
               return null;

            if (refTableType == 1)
               m_iReferTable_MinStartPointIndex = iRefTableIndex;
            else
               m_iLINE_MinStartPointIndex = iRefTableIndex;

            // update statistics
            m_stat.PointCount = m_iSamplesCount;
            m_stat.VisibleXMin = m_dFirstSampleTimeStamp + iRefTableIndex / m_dSamplingFrequency;

            // create line points
            refTable = new PointFloat[(m_iSamplesCount - iRefTableIndex + 1)];

            int refTableIndex = 0;

            // calculate min max
            double yMinC = double.MaxValue;
            double yMaxC = double.MinValue;
            
            // yMinC and yMaxC start at MaxValue and MinValue. InitMinMaxValues may seed them
            // before the loop narrows them to the visible samples.
            InitMinMaxValues(this, ref yMinC, ref yMaxC, m_iSamplesCount - 1);

            double yValue;
            double xTimePos;

            int iPointsInsideYRange = 0;
            bool bBreak = false;
            float xValueScaled;
            float xValueScaledPrevious = 0;
            float xValueRounded = 0;

            bool breakingHoleEvaluationEnabled = IsDataBreakingEnabled();

            for (int i = iRefTableIndex; i < m_iSamplesCount; i++)
            {
               if (m_enumSampleFormat == SampleFormat.DoubleFloat)
                  yValue = aSamplesDouble[i];
               else
                  yValue = aSamplesSingle[i];

               // Samples matching the break rule (NaN, or exactly the break value) get no table
               // entry at all. That leaves a gap that the line drawing can treat as a break.
               if (breakingHoleEvaluationEnabled)
               {
                  if (m_dataBreaking.m_bNaNBreakingEnable)
                  {
                     if (ChartTools.IsNaN(yValue))
                        continue;
                  }
                  else if (yValue == m_dataBreaking.m_dValue)
                  {
                     continue;
                  }
               }

               xTimePos = m_dFirstSampleTimeStamp + (i) / m_dSamplingFrequency;

               // stop drawing over xMax
               if (i > 0 && xTimePos - timeLen >= xMax)
               {
                  m_stat.VisibleXMax = xTimePos - timeLen;
                  m_iRD_Last_XMax = xTimePos - timeLen; // timePos of last point
                  m_fRD_LastPoint_X = xValueScaledPrevious;
                  m_iReferTable_LastSolvedPointIndex = i - 1;
                  bBreak = true;
                  break; //skip outside area			                 
               }

               // calculate output coords
               if (bXLogarithmic == true)
               {
                  if (bXReversed == true)
                     xValueScaled = (float)(right - (m_axisX.GetTransformedDataValue(xTimePos) - xAxisMinLogLabel) * width / xAxisMaxLogLabel);
                  else
                     xValueScaled = (float)(left + (m_axisX.GetTransformedDataValue(xTimePos) - xAxisMinLogLabel) * width / xAxisMaxLogLabel);
               }
               else
               {
                  if (bXReversed == true)
                     xValueScaled = (float)(right - (xTimePos - xMin) * xScale);
                  else
                     xValueScaled = (float)(left + (xTimePos - xMin) * xScale);
               }

               // The line thickness is added before rounding, so the stored X is shifted right by
               // the thickness. This sum, not the unrounded scaled value, is rounded to whole
               // pixels.
               xValueRounded = xValueScaled + fThickness;

               // float to int conversion
               if (xValueRounded < 0)
                  xValueRounded = (int)(xValueRounded - 0.5);
               else
                  xValueRounded = (int)(xValueRounded + 0.5);

               // set ref coord
               refTable[refTableIndex].X = xValueRounded;

               if (bYLogarithmic == true)
               {
                  if (bYReversed == true)
                     refTable[refTableIndex].Y = graphSegTop + (float)((m_axisY.GetTransformedDataValue(yValue) - m_axisY.m_YValueAxisMinAsLogarithmicValue) * graphSegHeightsub / (m_axisY.m_YValueAxisMaxAsLogarithmicValue - m_axisY.m_YValueAxisMinAsLogarithmicValue));
                  else
                     refTable[refTableIndex].Y = graphSegTop + graphSegHeight - 1f - (float)((m_axisY.GetTransformedDataValue(yValue) - m_axisY.m_YValueAxisMinAsLogarithmicValue) * graphSegHeightsub / (m_axisY.m_YValueAxisMaxAsLogarithmicValue - m_axisY.m_YValueAxisMinAsLogarithmicValue));
               }
               else
               {
                  if (bYReversed == true)
                     refTable[refTableIndex].Y = graphSegTop - (float)((yValue - yMin) * (-yScale));
                  else
                     refTable[refTableIndex].Y = graphSegTop + graphSegHeight - 1f - (float)((yValue - yMin) * yScale);
               }

               // increase arrays
               iPointsInsideYRange++;
               refTableIndex++;

               // store nearest min, max Xvalue ref value
               if (yValue < yMinC)
               {
                  yMinC = yValue;
               }

               if (yValue > yMaxC)
               {
                  yMaxC = yValue;
               }

               xValueScaledPrevious = xValueScaled;
            }

            // When the loop ran to the end without the xMax stop, the whole series was converted.
            // The next pass then resumes from the last sample.
            if (m_iSamplesCount > 0 && !bBreak)
            {
               m_iReferTable_LastSolvedPointIndex = m_iSamplesCount - 1;
               m_iRD_Last_XMax = m_dFirstSampleTimeStamp + (m_iSamplesCount - 1) / m_dSamplingFrequency;
               m_fRD_LastPoint_X = xValueScaledPrevious;
            }

            m_stat.VisibleYMax = yMaxC;
            m_stat.VisibleYMin = yMinC;
            m_stat.VisiblePointCount = iPointsInsideYRange;

            // The table shrinks to the entries actually written, so callers never see default
            // (0,0) points from skipped samples.
            Array.Resize(ref refTable, refTableIndex);
         }

         return refTable;
      }

      /// <summary>
      /// Returns point X- and Y-value at given index.
      /// </summary>
      /// <param name="index">Point index.</param>
      /// <returns>Point values.</returns>
      internal override PointDouble2D GetPixelCoordFromPointIndex(int index)
      {
         if (index >= 0 && index < m_iSamplesCount)
         {
            PointDouble2D point = default(PointDouble2D);
            point.X = m_dFirstSampleTimeStamp + index / m_dSamplingFrequency;

            if (m_enumSampleFormat == SampleFormat.DoubleFloat)
               point.Y = m_aSamplesDouble[index];
            else
               point.Y = m_aSamplesSingle[index];


            // A sample that matches the break rule is reported as (NaN, NaN), so callers treat it
            // as missing rather than as a real point.
            if (m_dataBreaking != null && m_dataBreaking.m_bEnabled == true)
            {
               bool value = m_dataBreaking.m_bNaNBreakingEnable;

               if (value == true)
               {
                  if (double.IsNaN(point.X) == true || double.IsNaN(point.Y) == true)
                     return new PointDouble2D(double.NaN, double.NaN);
               }
               else
               {
                  // The break value is compared against the computed time as well as the value, so
                  // a timestamp equal to it also yields NaN.
                  if (point.X == m_dataBreaking.m_dValue || point.Y == m_dataBreaking.m_dValue)
                     return new PointDouble2D(double.NaN, double.NaN);
               }
            }

            return point;
         }
         else
         {
            // Indices outside 0..count-1 are handled by the base class.
            return base.GetPixelCoordFromPointIndex(index);
         }
      }

      /// <summary>Retrieves the first X coordinate in pixels of the rendering data.
      /// </summary>
      /// <param name="xAxis"> AxisX of the series. </param>
      /// <param name="firstX"> First X coordinate.</param>
      /// <returns>True if firstX was found; otherwise false.</returns>
      internal bool OffsetFirstXCoord(AxisX xAxis, out float firstX)
      {
         if (m_chart == null || m_chart.m_rd == null)
         {
            firstX = float.NaN;
            return false;
         }

         // The flag is inverted from the axis setting. For a non-reversed axis this keeps the
         // smallest first X over all draw data; for a reversed axis it keeps the largest.
         bool bXReversed = !xAxis.m_bReversed;
         float min = float.MaxValue;
         float max = float.MinValue;
         float RX;

         var list = new List<DrawData>();

         if (m_rdTM_pointmarkers0 != null && m_rdTM_pointmarkers0.Count > 0)
         {
            if (m_rdTM_pointmarkers0[0].drawdata != null)
               list.AddRange(m_rdTM_pointmarkers0[0].drawdata);
         }

         if (m_ptspline != null)
            list.AddRange(m_ptspline);

         if (m_rdTM_lines0 != null && m_rdTM_lines0.Count > 0)
         {
            if (m_rdTM_lines0[0].drawdata != null)
               list.AddRange(m_rdTM_lines0[0].drawdata);
         }

         if (m_linespline != null)
            list.AddRange(m_linespline);

         for (int i = 0; i < list.Count; i++)
         {
            DrawData data = list[i];

            if (m_chart.m_rd.GetFirstXCoord(data, out RX))
            {
               if (bXReversed && RX < min)
                  min = RX;

               else if (!bXReversed && RX > max)
                  max = RX;
            }
         }

         if (bXReversed == true)
         {
            firstX = min;
            // If no draw data produced a coordinate, the sentinel stays in place and the method
            // reports failure.
            return firstX < float.MaxValue;
         }

         firstX = max;
         return firstX > float.MinValue;
      }

      /// <summary>
      /// Function that finds minimum and maxmimum Y-values from start X-range coordinate to end X-range coordinate, optionally ignoring zero values.
      /// </summary>
      /// <param name="yMin">Retrives Y-axis Minimum value.</param>
      /// <param name="yMax">Retrives Y-axis Maximum value.</param>
      /// <param name="xRangeMin">Minimum X-value of the range.</param>
      /// <param name="xRangeMax">Maximum X-value of the range.</param>
      /// <param name="ignoreZeros">Indicates that zero vakues should be ignored.</param>
      /// <returns>Always true.</returns>
      public override bool GetMinMaxFromXRange(out double yMin, out double yMax, double xRangeMin, double xRangeMax, bool ignoreZeros)
      {
         int startIndex = SeekVisibleRangeStartPointIndex(xRangeMin);
         if (startIndex < 0)
            startIndex = 0;

         double dMin = double.MaxValue;
         double dMax = double.MinValue;

         double val;

         // The end index is start plus the range length in samples, clamped to the last sample.
         // For 500 Hz and a range of 0.1 s, 50 samples are added to the start.
         long index = startIndex + (long)((xRangeMax - xRangeMin) * m_dSamplingFrequency);
         if ((m_iSamplesCount - 1) < index)
            index = m_iSamplesCount - 1;

         double[] aSamplesDouble = m_aSamplesDouble;
         float[] aSamplesSingle = m_aSamplesSingle;

         if (m_enumSampleFormat == SampleFormat.DoubleFloat)
         {
            for (long i = startIndex; i <= index; i++)
            {
               val = aSamplesDouble[i];

               // With ignoreZeros set, exact zeros are skipped. If every sample in range is
               // skipped or the range is empty, yMin stays at MaxValue and yMax at MinValue, even
               // though the method returns true.
               if (ignoreZeros == false || val != 0.0)
               {
                  if (val > dMax)
                     dMax = val;

                  if (val < dMin)
                     dMin = val;
               }
            }
         }
         else if (m_enumSampleFormat == SampleFormat.FloatSingle)
         {
            for (long i = startIndex; i <= index; i++)
            {
               val = aSamplesSingle[i];

               if (ignoreZeros == false || val != 0.0)
               {
                  if (val > dMax)
                     dMax = val;

                  if (val < dMin)
                     dMin = val;
               }
            }
         }

         yMin = dMin;
         yMax = dMax;

         return true;
      }

      /// <summary>
      /// Function that finds minimum and maxmimum Y-values from start X-range coordinate to end X-range coordinate, and ignores data points with specified yValue.
      /// </summary>
      /// <param name="yMin">Retrives Y-axis Minimum value.</param>
      /// <param name="yMax">Retrives Y-axis Maximum value.</param>
      /// <param name="xRangeMin">Minimum X-value of the range.</param>
      /// <param name="xRangeMax">Maximum X-value of the range.</param>
      /// <param name="dIgnoreValue">Ignore Y-values that are equal to this specific value.</param>
      /// <returns>Always true.</returns>
      public override bool GetMinMaxFromXRangeIgnoreValue(out double yMin, out double yMax, double xRangeMin, double xRangeMax, double dIgnoreValue)
      {
         int startIndex = SeekVisibleRangeStartPointIndex(xRangeMin);
         if (startIndex < 0)
            startIndex = 0;

         double dMin = double.MaxValue;
         double dMax = double.MinValue;

         double val;

         long index = startIndex + (long)((xRangeMax - xRangeMin) * m_dSamplingFrequency);
         if ((m_iSamplesCount - 1) < index)
            index = m_iSamplesCount - 1;

         double[] aSamplesDouble = m_aSamplesDouble;
         float[] aSamplesSingle = m_aSamplesSingle;

         if (m_enumSampleFormat == SampleFormat.DoubleFloat)
         {
            for (long i = startIndex; i <= index; i++)
            {
               val = aSamplesDouble[i];

               // Only exact equality with dIgnoreValue skips a sample. A float sample is widened
               // to double before the comparison.
               if (val != dIgnoreValue)
               {
                  if (val > dMax)
                     dMax = val;

                  if (val < dMin)
                     dMin = val;
               }
            }
         }
         else if (m_enumSampleFormat == SampleFormat.FloatSingle)
         {
            for (long i = startIndex; i <= index; i++)
            {
               val = aSamplesSingle[i];

               if (val != dIgnoreValue)
               {
                  if (val > dMax)
                     dMax = val;

                  if (val < dMin)
                     dMin = val;
               }
            }
         }

         yMin = dMin;
         yMax = dMax;

         return true;
      }


      /// <summary>
      /// Deletes draw data.
      /// </summary>
      /// <param name="xAxis">X-axis.</param>
      /// <param name="xValue">XValue.</param>
      internal void DeleteRenderingDataAfterX(AxisX xAxis, double xValue)
      {
         float position = xAxis.ValueToCoordInternal(xValue, false, null);

         if (m_rdTM_pointmarkers0 != null)
         {
            for (int i = 0; i < m_rdTM_pointmarkers0.Count; i++)
            {
               TM_DASHES_Entry dashes = m_rdTM_pointmarkers0[i];

               for (int j = 0; j < dashes.drawdata.Count; j++)
               {
                  DrawData dd = dashes.drawdata[j];

                  // For a reversed axis the data to drop lies after the position in pixels;
                  // otherwise it lies before it. This keeps the pixel cut aligned with the removed
                  // X range.
                  if (xAxis.m_bReversed)
                  {
                     m_chart.m_rd.DeleteRenderingDataAfterX(dd, position);
                  }
                  else
                  {
                     m_chart.m_rd.DeleteRenderingDataBeforeX(dd, position);
                  }
               }
            }
         }

         if (m_ptspline != null)
         {
            for (int i = 0; i < m_ptspline.Count; i++)
            {
               DrawData draw = m_ptspline[i];

               if (xAxis.m_bReversed)
                  m_chart.m_rd.DeleteRenderingDataAfterX(draw, position);
               else
                  m_chart.m_rd.DeleteRenderingDataBeforeX(draw, position);

            }
         }

         if (m_rdTM_lines0 != null)
         {
            for (int i = 0; i < m_rdTM_lines0.Count; i++)
            {
               TM_DASHES_Entry lines = m_rdTM_lines0[i];

               for (int j = 0; j < lines.drawdata.Count; j++)
               {
                  DrawData drawdata = lines.drawdata[j];

                  if (xAxis.m_bReversed)
                  {
                     m_chart.m_rd.DeleteRenderingDataAfterX(drawdata, position);
                  }
                  else
                  {
                     m_chart.m_rd.DeleteRenderingDataBeforeX(drawdata, position);
                  }
               }
            }
         }

         if (m_linespline != null)
         {
            for (int i = 0; i < m_linespline.Count; i++)
            {
               DrawData draw = m_linespline[i];

               if (xAxis.m_bReversed)
                  m_chart.m_rd.DeleteRenderingDataAfterX(draw, position);
               else
                  m_chart.m_rd.DeleteRenderingDataBeforeX(draw, position);

            }
         }

         // Markers are trimmed after the line and point draw data, using the same X value.
         DeleteRenderingDataMarkerAfterX(xAxis, xValue);
      }

      /// <summary>
      /// Solves Y-value at given X-value.
      /// </summary>
      /// <param name="x">X-value.</param>
      /// <returns>Solve result.</returns>
      public override LineSeriesValueSolveResult SolveYValueAtXValue(double x)
      {
         LineSeriesValueSolveResult solveRes = default(LineSeriesValueSolveResult);
         solveRes.SolveStatus = LineSeriesSolveStatus.NoPointsFound;
         solveRes.NearestX = double.NaN;

         if (m_axisX == null || m_iSamplesCount < 1)
            return solveRes;

         double[] aSamplesDouble;
         float[] aSamplesSingle;

         lock (m_oSamplesSync)
         {
            aSamplesDouble = m_aSamplesDouble;
            aSamplesSingle = m_aSamplesSingle;
            // solve sample index in floating point
            double fSampleIndex = (x - m_dFirstSampleTimeStamp) * m_dSamplingFrequency;
            // truncate sample index
            int iSampleIndex = (int)fSampleIndex;
            // calculate precise between two samples
            double fRemainder = fSampleIndex - iSampleIndex;

            // calculate coordinates for possible inter-pixel interpolation

            int x0 = (int)m_axisX.ValueToCoord(m_dFirstSampleTimeStamp + iSampleIndex / m_dSamplingFrequency, true);
            int x1 = (int)m_axisX.ValueToCoord(m_dFirstSampleTimeStamp + (iSampleIndex + 1f) / m_dSamplingFrequency, true);

            // Interpolation is used only when two neighbouring samples are at least one pixel
            // apart. Otherwise the nearest sample value is returned directly.
            if (0 < (Math.Abs(x1 - x0)))
            {
               int iIndex0 = iSampleIndex;
               int iIndex1 = iIndex0 + 1;

               if (iIndex0 >= 0 && iIndex1 < m_iSamplesCount)
               {
                  double v0, vd;

                  if (m_enumSampleFormat == SampleFormat.DoubleFloat)
                  {
                     v0 = aSamplesDouble[iIndex0];
                     vd = aSamplesDouble[iIndex1] - v0;
                  }
                  else
                  {
                     v0 = aSamplesSingle[iIndex0];
                     vd = aSamplesSingle[iIndex1] - v0;
                  }

                  solveRes.NearestX = x;
                  // The reported index is the closer of the two neighbours. The Y value, however,
                  // is linearly interpolated: with v0 = 2, v1 = 4 and remainder 0.25, Y is 2.5.
                  if (fRemainder < 0.5f)
                  {
                     solveRes.NearestDataPointIndex = iIndex0;
                  }
                  else
                  {
                     solveRes.NearestDataPointIndex = iIndex1;
                  }
                  solveRes.YMin = solveRes.YMax = (v0 + fRemainder * vd);
                  solveRes.SolveStatus = LineSeriesSolveStatus.OK;
                  return solveRes;
               }
            }

            // default behaviour: return sample value of nearest sample
            if (0 <= iSampleIndex && iSampleIndex < m_iSamplesCount)
            {
               solveRes.NearestX = x;
               solveRes.NearestDataPointIndex = iSampleIndex;
               if (m_enumSampleFormat == SampleFormat.DoubleFloat)
               {
                  solveRes.YMin = solveRes.YMax = aSamplesDouble[iSampleIndex];
               }
               else
               {
                  solveRes.YMin = solveRes.YMax = aSamplesSingle[iSampleIndex];
               }
               solveRes.SolveStatus = LineSeriesSolveStatus.OK;
            }
         }
         return solveRes;
      }

      #region ScrollingProperties

      /// <summary>
      /// Indicates after many points the graph will be refreshed when scroll overed.
      /// </summary>
      [Description("Tells how often the draw data is cleared when using X axis scroll mode.")]
      [DefaultValue(typeof(int), "5")]
      public int ScrollModePointsKeepLevel
      {
         get
         {
            return m_iScrollModePointsKeepLevel;
         }
         set
         {
            // The setter clamps values to 1..100 instead of rejecting them. For example, 0 becomes
            // 1 and 500 becomes 100.
            if (value > 100)
               value = 100;

            if (value < 1)
               value = 1;

            m_iScrollModePointsKeepLevel = value;
         }
      }
      #endregion


      /// <summary>
      /// Loads set of sample values from file using given field separator.
      /// </summary>
      /// <param name="file">File name with path.</param>
      /// <param name="separator">Field separator in the CSV file.</param>
      /// <returns>True if successful; otherwise false.</returns>
      public override bool LoadFromCSV(string file, SeparatorCSV separator)
      {
         if (!ChartTools.IsValidFilePath(file))
            return false;

         // separators
         char sep;
         char dec;
         ChartTools.GetCsvSeperators(separator, out sep, out dec);

         double dFirstTimeStamp = double.NegativeInfinity;
         bool bFoundFirstTimestamp = false;
         double dLastTimeStamp = 0;
         var aSamplesDouble = new List<double>();
         List<float> aSamplesSingle = new List<float>();

         bool LoadSampleDataSeriesDelegate(string sLine)
         {
            string[] aFields = sLine.Split(sep);

            // Only lines with exactly two fields are accepted. Returning false for other lines is
            // left to ChartTools.LoadFromCSV to handle.
            if (aFields.Length != 2)
               return false;

            double xValue = ParseDoubleValue(aFields[0]);
            double yValue = ParseDoubleValue(aFields[1]);

            // Only the first and last X values are kept. The X values in between are not checked
            // for even spacing.
            dLastTimeStamp = xValue;

            if (!bFoundFirstTimestamp)
            {
               bFoundFirstTimestamp = true;
               dFirstTimeStamp = xValue;
            }

            if (m_enumSampleFormat == SampleFormat.DoubleFloat)
            {
               aSamplesDouble.Add(yValue);
            }
            else if (m_enumSampleFormat == SampleFormat.FloatSingle)
            {
               aSamplesSingle.Add((float)(yValue));
            }

            return true;
         }

         var loadResult = ChartTools.LoadFromCSV(file, separator, LoadSampleDataSeriesDelegate);

         if (loadResult.Item1)
         {
            // The first stamp and the frequency must be set before SamplesDouble or SamplesSingle
            // is assigned, because their setter computes XMax from them.
            m_dFirstSampleTimeStamp = dFirstTimeStamp;

            if (m_enumSampleFormat == SampleFormat.DoubleFloat)
            {
               // The frequency is derived as (n - 1) / span. For 11 rows from 0 to 1 s this gives
               // 10 Hz. With a single row, or equal first and last stamps, the division by zero
               // gives NaN or infinity.
               m_dSamplingFrequency = (aSamplesDouble.Count - 1) / (dLastTimeStamp - m_dFirstSampleTimeStamp);
               SamplesDouble = aSamplesDouble.ToArray();
            }
            else if (m_enumSampleFormat == SampleFormat.FloatSingle)
            {
               m_dSamplingFrequency = (aSamplesSingle.Count - 1) / (dLastTimeStamp - m_dFirstSampleTimeStamp);
               SamplesSingle = aSamplesSingle.ToArray();
            }
            return true;
         }

         return false;
      }

      /// <summary>
      /// This function exports all samples to CSV file.
      /// </summary>
      /// <param name="file">File name with path.</param>
      /// <param name="separator">Field separator in the CSV file.</param>
      /// <returns>True if successful; otherwise false.</returns>
      public override bool SaveToCSV(string file, SeparatorCSV separator)
      {
         double[] aSamplesDouble = m_aSamplesDouble;
         float[] aSamplesSingle = m_aSamplesSingle;

         bool bSuccess = false;
         // The path is tested before File.CreateText opens it.
         ChartTools.TestPathForWriting(file);

         using (StreamWriter objWriter = File.CreateText(file))
         {
            // separator
            char sep;
            char dec;
            ChartTools.GetCsvSeperators(separator, out sep, out dec);

            // An empty series still produces a file, with no header, and the method reports
            // success.
            if (m_iSamplesCount > 0)
            {
               //write the header
               objWriter.WriteLine("x[second]" + sep.ToString() + "y");
               double xTimeStamp;
               string output;

               if (m_enumSampleFormat == SampleFormat.FloatSingle)
               {
                  for (int i = 0; i < m_iSamplesCount; i++)
                  {
                     xTimeStamp = m_dFirstSampleTimeStamp + i / m_dSamplingFrequency;
                     // GetLocalizedSeparators is applied to each value before formatting, using
                     // the decimal character chosen for this separator.
                     output = string.Format("{0:0.##############}" + sep.ToString() + "{1:0.##############}", ChartTools.GetLocalizedSeparators(xTimeStamp, dec), ChartTools.GetLocalizedSeparators(aSamplesSingle[i], dec));
                     objWriter.WriteLine(output);
                  }
               }
               else
               {
                  for (int i = 0; i < m_iSamplesCount; i++)
                  {
                     xTimeStamp = m_dFirstSampleTimeStamp + i / m_dSamplingFrequency;
                     output = string.Format("{0:0.##############}" + sep.ToString() + "{1:0.##############}", ChartTools.GetLocalizedSeparators(xTimeStamp, dec), ChartTools.GetLocalizedSeparators(aSamplesDouble[i], dec));
                     objWriter.WriteLine(output);
                  }
               }
            }
            bSuccess = true;

         } // using (StreamWriter objWriter = File.CreateText(file))

         return bSuccess;
      }
      #region ITrackable Members

      /// <summary>
      ///  Searches nearest sample index at given pixel coordination.
      /// </summary>
      /// <param name="xCoordinate">X coordinate in pixels.</param>
      /// <param name="yCoordinate">Y coordinate in pixels.</param>
      /// <param name="nearestSampleXValue">Nearest sample X-value. Variable is filled by function.</param>
      /// <param name="nearestSampleYValue">Nearest sample Y-value. Variable is filled by function.</param>
      /// <param name="nearestIndex">Nearest sample index. Variable is filled by function.</param>
      /// <returns>True if sample was found; otherwise false. Function fails if there are no samples or coordination is outside chart area.</returns>
      public bool SolveNearestSampleByCoord(int xCoordinate, int yCoordinate, out double nearestSampleXValue, out double nearestSampleYValue, out int nearestIndex)
      {
         nearestIndex = -1;
         nearestSampleXValue = 0;
         nearestSampleYValue = 0;

         if (m_axisX == null || m_axisY == null)
            return false;

         // solve values from coords
         double xValue = 0;
         bool bx = m_axisX.CoordToValue(xCoordinate, out xValue, false, true);

         double yValue = 0;
         bool by = m_axisY.CoordToValue(yCoordinate, out yValue, true);

         if (!bx || !by)
            return false;

         return SolveNearestSampleByValue(xValue, yValue, out nearestSampleXValue, out nearestSampleYValue, out nearestIndex);
      }

      
      /// <summary>
      ///  Searches nearest sample index at specified X-value and Y-value.
      /// </summary>
      /// <param name="xValue">X-value in axis coordinate system.</param>
      /// <param name="yValue">Y-value in axis coordinate system.</param>
      /// <param name="nearestSampleXValue">Nearest sample X-value. Variable is filled by function.</param>
      /// <param name="nearestSampleYValue">Nearest sample Y-value. Variable is filled by function.</param>
      /// <param name="nearestIndex">Nearest sample index. Variable is filled by function.</param>
      /// <returns>True if sample was found; otherwise false. Function fails if there are no samples or coordination is outside chart area.</returns>
      public bool SolveNearestSampleByValue(double xValue, double yValue, out double nearestSampleXValue, out double nearestSampleYValue, out int nearestIndex)
      {
         nearestIndex = -1;
         nearestSampleXValue = 0;
         nearestSampleYValue = 0;

         // Local copies of the array references and the count are taken once and used for the
         // whole scan, which runs without taking m_oSamplesSync.
         double[] aSamplesDouble = m_aSamplesDouble;
         float[] aSamplesSingle = m_aSamplesSingle;
         int iPointCount = m_iSamplesCount;

         if (m_axisX == null || m_axisY == null || m_chart == null || m_chart.m_viewXY == null)
            return false;

         // test if axes are linear
         if (m_axisX.m_scaleType == ScaleType.Linear && m_axisY.m_scaleType == ScaleType.Linear)
         {
            double dist;
            double minDist = double.MaxValue;
            double dy;

            // In the linear case, X and Y differences are scaled to approximate pixels, so the
            // distance weighs both axes in screen terms. The width excludes the view's left and
            // right margins.
            double dx = (m_chart.m_fLoadedWidth - m_chart.m_viewXY.m_margins.Left - m_chart.m_viewXY.m_margins.Right) / (m_axisX.m_dMaximum - m_axisX.m_dMinimum);

            float graphSegTop;
            float graphSegHeight;

            m_axisY.GetGraphSegmentTopAndHeight(out graphSegTop, out graphSegHeight);

            double heightscale = (double)graphSegHeight / (m_axisY.m_dMaximum - m_axisY.m_dMinimum);

            if (m_enumSampleFormat == SampleFormat.FloatSingle)
            {
               for (int i = 0; i < iPointCount; i++)
               {
                  double tx = (m_dFirstSampleTimeStamp + i / m_dSamplingFrequency - xValue) * dx;
                  dy = (aSamplesSingle[i] - yValue) * heightscale;
                  // Squared distances are compared directly; the square root is not needed to find
                  // the minimum. A tie keeps the earlier index.
                  dist = tx * tx + dy * dy;

                  if (dist < minDist)
                  {
                     minDist = dist;
                     nearestIndex = i;
                  }
               }
            }
            else
            {
               for (int i = 0; i < iPointCount; i++)
               {
                  double tx = (m_dFirstSampleTimeStamp + i / m_dSamplingFrequency - xValue) * dx;
                  dy = (aSamplesDouble[i] - yValue) * heightscale;
                  dist = tx * tx + dy * dy;

                  if (dist < minDist)
                  {
                     minDist = dist;
                     nearestIndex = i;
                  }
               }
            }
         }
         else
         {
            // For non-linear axes every sample is converted through the axes to pixels. This costs
            // more than the linear branch.
            float px = m_axisX.ValueToCoord(xValue, true);
            float py = m_axisY.ValueToCoordFast(yValue);

            float dx;
            float dy;
            float yCoord;
            float minDist = float.MaxValue;
            float dist;

            for (int i = 0; i < iPointCount; i++)
            {
               float xCoord = m_axisX.ValueToCoord(m_dFirstSampleTimeStamp + i / m_dSamplingFrequency, true);

               if (m_enumSampleFormat == SampleFormat.FloatSingle)
                  yCoord = m_axisY.ValueToCoordFast(aSamplesSingle[i]);
               else
                  yCoord = m_axisY.ValueToCoordFast(aSamplesDouble[i]);

               dx = xCoord - px;
               dy = yCoord - py;

               dist = dx * dx + dy * dy;

               if (dist < minDist)
               {
                  minDist = dist;
                  nearestIndex = i;
               }
            }
         }

         if (nearestIndex >= 0)
         {
            if (m_enumSampleFormat == SampleFormat.FloatSingle)
            {
               nearestSampleYValue = aSamplesSingle[nearestIndex];
            }
            else
            {
               nearestSampleYValue = aSamplesDouble[nearestIndex];
            }
            nearestSampleXValue = m_dFirstSampleTimeStamp + nearestIndex / m_dSamplingFrequency;
            return true;
         }

         return false;
      }

      #endregion

      #region OldDataDropped event

      /// <summary>
      /// The delegate to use for handlers that receive the OldDataDropped event.
      /// </summary>
      [Description("The delegate to use for handlers that receive the OldDataDropped event.")]
      public delegate void OldDataDroppedEventHandler(object sender, OldDataDroppedSampleDataSeriesEventArgs e);

      #region events
      /// <summary>
      /// The handler field is not serialized, so subscribers are not written out with the series.
      /// </summary>
      [field: NonSerialized]
      private OldDataDroppedEventHandler m_OldDataDropped;

      /// <summary>
      /// Occurs when old data samples have been dropped.
      /// </summary>
      [Description("Occurs when old data samples have been dropped.")]
      public event OldDataDroppedEventHandler OldDataDropped
      {
         add
         {
            OldDataDroppedEventHandler prev;
            OldDataDroppedEventHandler current = m_OldDataDropped;

            // This is a lock-free add. Combine is retried until no other thread has replaced the
            // delegate between the read and the CompareExchange.
            do
            {
               prev = current;
               var newValue = (OldDataDroppedEventHandler)Delegate.Combine(prev, value);
               current = System.Threading.Interlocked.CompareExchange(ref m_OldDataDropped, newValue, prev);

            } while (current != prev);
         }
         remove
         {
            OldDataDroppedEventHandler prev;
            OldDataDroppedEventHandler current = m_OldDataDropped;

            do
            {
               prev = current;
               var newValue = (OldDataDroppedEventHandler)Delegate.Remove(prev, value);
               current = System.Threading.Interlocked.CompareExchange(ref m_OldDataDropped, newValue, prev);

            } while (current != prev);
         }
      }
      #endregion

      /// <summary>
      /// Occurs when old data has been dropped.
      /// </summary>
      /// <param name="dDroppedX">Data dropped before this X position.</param>
      /// <param name="dMinX">Viable minimum data in series.</param>
      internal void PerformOldDataDropped(double dMinX, double dDroppedX)
      {
         // The handler list is read twice here: once for the null test and once for the call.
         if (m_OldDataDropped != null)
         {
            OldDataDroppedSampleDataSeriesEventArgs args = new OldDataDroppedSampleDataSeriesEventArgs();

            args.DroppedBeforeX = dDroppedX;
            args.ExistingDataPointMinX = dMinX;
            args.Series = this;

            m_OldDataDropped(this, args);
         }
      }
      #endregion

      /// <summary>
      /// Adds sample to the end of this series in Single format.
      /// </summary>
      /// <param name="samples">New sample values that are added. </param>
      /// <param name="invalidateChart">Tells if this function causes chart view to be invalidated afterwards.</param>
      /// <returns>Count of samples.</returns>
      public int AddSamples(float[] samples, bool invalidateChart)
      {
         if (samples == null || samples.Length == 0)
            return m_iSamplesCount;

         if (m_enumSampleFormat != SampleFormat.FloatSingle)
         {
            if (ExtensionsClass.IsNotNullOrDisposed(m_chart, false))
               m_chart.ExternalException(MessageSeverity.Warning, MessageType.SampleFormatMismatch, this, "The method supports adding samples in Single-format only.", "", false, null);
            return m_iSamplesCount;
         }

         // reallocate membervariable array if needed
         lock (m_oSamplesSync)
         {
            // The array grows only when the new samples do not fit. It then grows to 1.5 times the
            // required count, so repeated small appends rarely reallocate. For example, 100 needed
            // gives 150.
            if (m_iSamplesCount + samples.Length > m_aSamplesSingle.Length)
            {
               // resize the sampling array to current requirements
               int iNewSize = 0;
               try
               {
                  // Convert.ToInt32 rounds to the nearest integer and throws when the size exceeds
                  // the int range. That case is reported and nothing is added.
                  iNewSize = Convert.ToInt32((m_iSamplesCount + samples.Length) / 4.0 * 6.0);
               }
               catch
               {
                  if (ExtensionsClass.IsNotNullOrDisposed(m_chart, false))
                     m_chart.ExternalException(MessageSeverity.RecoverableError, MessageType.CantCompleteOperation, this, "Could not calculate new sample array size variable.", "", false, null);
                  return m_iSamplesCount;
               }

               float[] newSamples = null;

               try
               {
                  newSamples = new float[iNewSize];
               }
               catch (Exception ex)
               {
                  if (ex is OutOfMemoryException)
                  {
                     // After an OutOfMemoryException, a forced collection is followed by one
                     // retry. A second failure is reported, and the series keeps its old data
                     // unchanged.
                     System.GC.Collect();
                     try
                     {
                        newSamples = new float[iNewSize];
                     }
                     catch (Exception ex2)
                     {
                        if (ex2 is OutOfMemoryException)
                        {
                           if (ExtensionsClass.IsNotNullOrDisposed(m_chart, false))
                              m_chart.ExternalException(MessageSeverity.RecoverableError, MessageType.MemoryAllocationError, this, string.Format("Not able to allocate buffer for sample storing:{0}", ex2.Message), ex2.StackTrace, false, null);
                           return m_iSamplesCount;
                        }
                        else
                        {
                           if (ExtensionsClass.IsNotNullOrDisposed(m_chart, false))
                              m_chart.ExternalException(MessageSeverity.RecoverableError, MessageType.CantCompleteOperation, this, string.Format("Not able to allocate buffer for sample storing:{0}", ex2.Message), ex2.StackTrace, false, null);
                           return m_iSamplesCount;
                        }
                     }
                  }
                  else
                  {
                     if (ExtensionsClass.IsNotNullOrDisposed(m_chart, false))
                        m_chart.ExternalException(MessageSeverity.RecoverableError, MessageType.CantCompleteOperation, this, string.Format("Not able to allocate buffer for sample storing:{0}", ex.Message), ex.StackTrace, false, null);
                     return m_iSamplesCount;
                  }
               }

               // copy old samples and change reference to new array
               Array.Copy(m_aSamplesSingle, newSamples, m_iSamplesCount);
               m_aSamplesSingle = newSamples;
            }
            // copy new samples over
            Array.Copy(samples, 0, m_aSamplesSingle, m_iSamplesCount, samples.Length);

            // update variables
            m_iSamplesCount += samples.Length;

            // update statistics
            m_stat.PointCount = m_iSamplesCount;

            if (m_iSamplesCount > 0)
            {
               m_stat.XMin = m_dFirstSampleTimeStamp;
               m_stat.XMax = m_dFirstSampleTimeStamp + (m_iSamplesCount - 1) / m_dSamplingFrequency;
            }
         }

         // speed optimization. If sweeping, asume all the points are drawed into visible screens.
         bool bScrollingChanges = false;

         if (ExtensionsClass.IsNotNullOrDisposed(m_chart, false) && m_axisX != null)
         {
            // While sweeping with the scroll position past the axis maximum, the first change flag
            // is left clear, so that draw data is not marked for rebuilding on this append.
            bScrollingChanges = m_axisX.m_enumScrollMode == XAxisScrollMode.Sweeping && m_axisX.m_dScrollPos > m_axisX.m_dMaximum;
         }

         m_aHasPointsChangedSinceLastDrawdataUpdate[0] = !bScrollingChanges;
         m_aHasPointsChangedSinceLastDrawdataUpdate[1] = true;
         m_bDataAdded = true;

         if (ExtensionsClass.IsNotNullOrDisposed(m_chart, false) && m_chart.m_iZoomState == 0)
         {
            // The refresh suppression flag is updated only when the chart is not zoomed.
            m_bSuppressRefresh = !invalidateChart;
         }

         if (invalidateChart)
            PerformAxisAutoScroll(this, this, 0u, "");

         return m_iSamplesCount;
      }

      /// <summary>
      /// Adds sample to the end of this series.
      /// </summary>
      /// <param name="samples">New sample values in Double format. </param> 
      /// <param name="invalidateChart">Tells if this function causes chart view to be invalidated afterwards.</param>
      /// <returns>Count of samples.</returns>
      public int AddSamples(double[] samples, bool invalidateChart)
      {
         if (samples == null || samples.Length == 0)
            return m_iSamplesCount;

         if (m_enumSampleFormat != SampleFormat.DoubleFloat)
         {
            if (ExtensionsClass.IsNotNullOrDisposed(m_chart, false))
               m_chart.ExternalException(MessageSeverity.Warning, MessageType.SampleFormatMismatch, this, "The method supports adding samples in Double-format only.", "", false, null);
            return m_iSamplesCount;
         }

         // reallocate membervariable array if needed
         lock (m_oSamplesSync)
         {
            if (m_iSamplesCount + samples.Length > m_aSamplesDouble.Length)
            {
               // resize the sampling array to current requirements
               int iNewSize = (int)((m_iSamplesCount + samples.Length) / 4.0 * 6.0);
               double[] newSamples = null;
               try
               {
                  newSamples = new double[iNewSize];
               }
               catch (OutOfMemoryException)
               {
                  System.GC.Collect();
                  try
                  {
                     newSamples = new double[iNewSize];
                  }
                  catch (OutOfMemoryException ex)
                  {
                     if (ExtensionsClass.IsNotNullOrDisposed(m_chart, false))
                        m_chart.ExternalException(MessageSeverity.RecoverableError, MessageType.MemoryAllocationError, this, "Not able to allocate buffer for sample storing.", ex.StackTrace, false, ex);
                     return m_iSamplesCount;
                  }

               }

               // copy old samples and change reference to new array
               Array.Copy(m_aSamplesDouble, newSamples, m_iSamplesCount);
               m_aSamplesDouble = newSamples;
            }

            // copy new samples over
            Array.Copy(samples, 0, m_aSamplesDouble, m_iSamplesCount, samples.Length);

            // update variables
            m_iSamplesCount += samples.Length;

            // update statistics
            m_stat.PointCount = m_iSamplesCount;

            if (m_iSamplesCount > 0)
            {
               m_stat.XMin = m_dFirstSampleTimeStamp;
               m_stat.XMax = m_dFirstSampleTimeStamp + (m_iSamplesCount - 1) / m_dSamplingFrequency;
            }
         }

         // speed optimization. If sweeping, asume all the points are drawed into visible screens.
         bool bScrollingChanges = false;

         if (ExtensionsClass.IsNotNullOrDisposed(m_chart, false) && m_axisX != null)
         {
            bScrollingChanges = m_axisX.m_enumScrollMode == XAxisScrollMode.Sweeping && m_axisX.m_dScrollPos > m_axisX.m_dMaximum;
         }
         m_aHasPointsChangedSinceLastDrawdataUpdate[0] = !bScrollingChanges;
         m_aHasPointsChangedSinceLastDrawdataUpdate[1] = true;
         m_bDataAdded = true;

         if (ExtensionsClass.IsNotNullOrDisposed(m_chart, false) && m_chart.m_iZoomState == 0)
         {
            m_bSuppressRefresh = !invalidateChart;
         }

         if (invalidateChart)
            PerformAxisAutoScroll(this, this, 0u, "");

         return m_iSamplesCount;
      }

      /// <summary>
      /// Deletes samples before given XValue. Oldest sample data is removed from the series.
      /// </summary>
      /// <param name="xValue">Chart values start with samples after this XValue. </param>
      /// <param name="compactMemory">Allocate new block of memory for remaining points.</param>
      public void DeleteSamplesBeforeX(double xValue, bool compactMemory = true)
      {
         lock (m_oSamplesSync)
         {
            int iRemovedSamplesCount = 0;

            // calc sample index
            if (m_dFirstSampleTimeStamp < xValue && m_iSamplesCount > 0)
               iRemovedSamplesCount = (int)((xValue - m_dFirstSampleTimeStamp) * m_dSamplingFrequency);

            // sanity check
            if (iRemovedSamplesCount > m_iSamplesCount)
               iRemovedSamplesCount = m_iSamplesCount;

            // check if data to remove
            if (iRemovedSamplesCount > 0)
            {
               // remove samples from the array = move data over

               // move data to position 0
               if (m_enumSampleFormat == SampleFormat.DoubleFloat)
               {
                  if (compactMemory)
                  {
                     // When compacting, the new array gets 1.5 times the remaining count as
                     // headroom. If every sample is removed, the new size is 0.
                     int iNewSize = 6 * (m_iSamplesCount - iRemovedSamplesCount) / 4;
                     double[] newSamples = null;
                     try
                     {
                        newSamples = new double[iNewSize];
                     }
                     catch (OutOfMemoryException)
                     {
                        System.GC.Collect();
                        try
                        {
                           newSamples = new double[iNewSize];
                        }
                        catch (OutOfMemoryException ex)
                        {
                           if (ExtensionsClass.IsNotNullOrDisposed(m_chart, false))
                              m_chart.ExternalException(MessageSeverity.RecoverableError, MessageType.MemoryAllocationError, this, "Not able to allocate buffer for DeleteSamplesBeforeX call.", ex.StackTrace, false, ex);
                           return;
                        }

                     }

                     // old samples and change reference to new array
                     Array.Copy(m_aSamplesDouble, iRemovedSamplesCount, newSamples, 0, m_iSamplesCount - iRemovedSamplesCount);
                     m_aSamplesDouble = newSamples;
                  }
                  else
                  {
                     // Without compacting, the remaining samples are shifted down in place.
                     // Array.Copy handles the overlapping source and destination, and capacity is
                     // kept.
                     Array.Copy(m_aSamplesDouble, iRemovedSamplesCount, m_aSamplesDouble, 0, m_iSamplesCount - iRemovedSamplesCount);
                  }
               }
               else if (m_enumSampleFormat == SampleFormat.FloatSingle)
               {
                  if (compactMemory)
                  {
                     int iNewSize = 6 * (m_iSamplesCount - iRemovedSamplesCount) / 4;
                     float[] newSamples = null;
                     try
                     {
                        newSamples = new float[iNewSize];
                     }
                     catch (OutOfMemoryException)
                     {
                        System.GC.Collect();
                        try
                        {
                           newSamples = new float[iNewSize];
                        }
                        catch (OutOfMemoryException ex)
                        {
                           if (ExtensionsClass.IsNotNullOrDisposed(m_chart, false))
                              m_chart.ExternalException(MessageSeverity.RecoverableError, MessageType.MemoryAllocationError, this, "Not able to allocate buffer for DeleteSamplesBeforeX call.", ex.StackTrace, false, ex);
                           return;
                        }

                     }

                     // old samples and change reference to new array
                     Array.Copy(m_aSamplesSingle, iRemovedSamplesCount, newSamples, 0, m_iSamplesCount - iRemovedSamplesCount);
                     m_aSamplesSingle = newSamples;
                  }
                  else
                  {
                     Array.Copy(m_aSamplesSingle, iRemovedSamplesCount, m_aSamplesSingle, 0, m_iSamplesCount - iRemovedSamplesCount);
                  }
               }

               m_iSamplesCount -= iRemovedSamplesCount;

               m_stat.PointCount = m_iSamplesCount;

               // update first sample time stamp
               m_dFirstSampleTimeStamp += iRemovedSamplesCount / m_dSamplingFrequency;

               // update the existing draw data
               DeleteExistingDrawDataPoints(-iRemovedSamplesCount);

               // update statistics
               if (m_iSamplesCount > 0)
               {
                  m_stat.XMin = m_dFirstSampleTimeStamp;
                  m_stat.XMax = m_dFirstSampleTimeStamp + (m_iSamplesCount - 1) / m_dSamplingFrequency;
               }

               // update trigger member var locations
               m_iExistingMinTriggerPointIndex -= iRemovedSamplesCount;

               if (m_iExistingMinTriggerPointIndex < 0)
                  m_iExistingMinTriggerPointIndex = 0;

               // update reference table coordinates
               m_iReferTable_LastSolvedPointIndex -= iRemovedSamplesCount;

               if (m_iReferTable_LastSolvedPointIndex < 0)
                  m_iReferTable_LastSolvedPointIndex = 0;
            }
         }
      }

      /// <summary>
      /// Clears the data from this series.
      /// </summary>
      public override void Clear()
      {
         lock (m_oSamplesSync)
         {
            // clear the whole series
            m_aSamplesSingle = new float[0];
            m_aSamplesDouble = new double[0];

            if (m_enumSampleFormat == SampleFormat.DoubleFloat)
            {
               m_aSamplesDouble = new double[0];
            }
            else if (m_enumSampleFormat == SampleFormat.FloatSingle)
            {
               m_aSamplesSingle = new float[0];
            }

            m_iSamplesCount = 0;

            // update statistics
            m_stat.PointCount = m_iSamplesCount;
            // Marking the statistics invalid keeps callers from reading XMin and XMax left over
            // from the old data.
            m_stat.StatDataValid = false;
         }

         m_aHasPointsChangedSinceLastDrawdataUpdate[0] = true;
         m_aHasPointsChangedSinceLastDrawdataUpdate[1] = true;
         m_iLINE_MinStartPointIndex = 0;
         m_iReferTable_MinStartPointIndex = 0;

         FreeDrawData(false);
         PerformAxisAutoScroll(this, this, 0u, "");
      }

      /// <summary>
      /// Scales all stored samples in place. In float format the factor is cast to float first. All
      /// draw data is freed so that it is rebuilt from the new values.
      /// </summary>
      public void MultiplySamples(double factor)
      {
         lock (m_oSamplesSync)
         {
            if (m_enumSampleFormat == SampleFormat.DoubleFloat && m_aSamplesDouble != null)
            {
               for (int i = 0; i < m_iSamplesCount; i++)
               {
                  m_aSamplesDouble[i] *= factor;
               }
            }
            else if (m_enumSampleFormat == SampleFormat.FloatSingle)
            {
               float factor2 = (float)factor;
               if (m_aSamplesSingle != null)
               {
                  for (int i = 0; i < m_iSamplesCount; i++)
                  {
                     m_aSamplesSingle[i] *= factor2;
                  }
               }
            }
         }
         FreeDrawData(false);
      }

      /// <summary>
      /// Adds a constant to all stored samples in place. Draw data is freed afterwards, as in
      /// MultiplySamples.
      /// </summary>
      public void AddOffsetToSamples(double offset)
      {
         lock (m_oSamplesSync)
         {
            if (m_enumSampleFormat == SampleFormat.DoubleFloat && m_aSamplesDouble != null)
            {
               for (int i = 0; i < m_iSamplesCount; i++)
               {
                  m_aSamplesDouble[i] += offset;
               }
            }
            else if (m_enumSampleFormat == SampleFormat.FloatSingle)
            {
               float valueap2 = (float)(offset);
               if (m_aSamplesSingle != null)
               {
                  for (int i = 0; i < m_iSamplesCount; i++)
                  {
                     m_aSamplesSingle[i] += valueap2;
                  }
               }
            }
         }
         FreeDrawData(false);
      }
      #region Properties
      /// <summary>Cursor tracking enabled.</summary>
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
            m_bEnableCursorTracking = value;
            PerformAxisAutoScroll(this, this, 0u, "");
         }
      }

      internal int GetIndexAt(double xValue)
      {
         // Any X before the first stamp maps to index 0. No upper clamp is applied, so the result
         // can exceed the sample count.
         if (xValue < m_dFirstSampleTimeStamp)
            return 0;

         return (int)((xValue - m_dFirstSampleTimeStamp) * m_dSamplingFrequency);
      }

      double IDataReader.GetXCoordAt(int index)
      {
         // The index is not range-checked. Any index, even negative or past the end, gets an
         // extrapolated time.
         return m_dFirstSampleTimeStamp + index / m_dSamplingFrequency;
      }

      double IDataReader.GetYCoordAt(int index)
      {
         if (m_enumSampleFormat == SampleFormat.FloatSingle)
         {
            // The bound is the array length, not the sample count. Indices in the spare capacity
            // return stored zeros instead of NaN.
            if (m_aSamplesSingle == null || index < 0 || index >= m_aSamplesSingle.Length)
               return double.NaN;
            else
               return m_aSamplesSingle[index];
         }
         else
         {
            if (m_aSamplesDouble == null || index < 0 || index >= m_aSamplesDouble.Length)
               return double.NaN;
            else
               return m_aSamplesDouble[index];
         }
      }
      /// <summary>Sample format.</summary>
      [Description("Sample format.")]
      [DefaultValue(SampleFormat.DoubleFloat)]
      public SampleFormat SampleFormat
      {
         get
         {
            return m_enumSampleFormat;
         }
         set
         {
            // Changing the format does not convert the existing samples, so a different format
            // restarts the sample count at zero.
            lock (m_oSamplesSync)
            {
               if (m_enumSampleFormat != value)
                  m_iSamplesCount = 0;
               m_enumSampleFormat = value;
               m_stat.PointCount = m_iSamplesCount;
            }
            PerformAxisAutoScroll(this, this, 32u, "");
         }
      }

      /// <summary>Sampling frequency in Hz.</summary>
      [Description("Sampling frequency in Hz.")]
      [DefaultValue(typeof(double), "1")]
      public double SamplingFrequency
      {
         get
         {
            return m_dSamplingFrequency;
         }
         set
         {
            m_dSamplingFrequency = value;
            // XMax is recomputed with the new frequency. With zero samples, count - 1 is -1, so
            // XMax falls one period before the first stamp.
            m_stat.XMax = m_dFirstSampleTimeStamp + (m_iSamplesCount - 1) / m_dSamplingFrequency;
            PerformAxisAutoScroll(this, this, 32u, "");
         }
      }

      /// <summary>First sample time stamp.</summary>
      [Description("First sample time stamp.")]
      public double FirstSampleTimeStamp
      {
         get
         {
            return m_dFirstSampleTimeStamp;
         }
         set
         {
            m_dFirstSampleTimeStamp = value;
            m_stat.XMax = m_dFirstSampleTimeStamp + (m_iSamplesCount - 1) / m_dSamplingFrequency;
            PerformAxisAutoScroll(this, this, 32u, "");
         }
      }

      /// <summary>Series samples, Double format.</summary>
      [Description("Series samples, Double format.")]
      public double[] SamplesDouble
      {
         get
         {
            return m_aSamplesDouble;
         }
         set
         {
            // SetSamples throws if the format is not DoubleFloat, so the format must be set before
            // the samples.
            SetSamples(value);
            PerformAxisAutoScroll(this, this, 32u, "");
         }
      }

      /// <summary>Series samples, Single format.</summary>
      [Description("Series samples, Single format.")]
      public float[] SamplesSingle
      {
         get
         {
            return m_aSamplesSingle;
         }
         set
         {
            // SetSamples throws if the format is not FloatSingle, so the format must be set before
            // the samples.
            SetSamples(value);

            PerformAxisAutoScroll(this, this, 32u, "");
         }
      }

      [Description("Stabilize scrolling mode by rounding shifting to nearest integer pixel position.")]
      [DefaultValue(false)]
      public bool ScrollingStabilizing
      {
         get { return m_bScrollModeShiftPixelRounding; }
         set
         {
            bool oldValue = m_bScrollModeShiftPixelRounding;
            m_bScrollModeShiftPixelRounding = value;
            // The scroll refresh runs only when the value actually changes.
            if (oldValue != m_bScrollModeShiftPixelRounding)
               PerformAxisAutoScroll(this, this, 32u, "");
         }
      }
      #endregion
   }
}
