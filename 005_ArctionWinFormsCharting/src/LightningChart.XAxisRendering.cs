/*
 * Lays out and draws one horizontal x axis: its grid strips, minor and major grid lines, axis bar,
 * ticks and scale break marker, and it queues tick labels, end point labels, title and units into
 * the caller's batch text lists rather than drawing them. khsbc first computes the vertical
 * geometry (origin, tick spans, label row) and fills an array of two points per major tick. It
 * reuses that array for labels, minor tick generation, strips and grid lines. The bTicksAndLabels,
 * bGrids and bTitles flags let the caller run it for only some layers in a given pass. When
 * paintEventArgs is given, the horizontal range is narrowed to that scale break segment and
 * drawing is clipped to it.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using DD = Arction.RenderingDefinitions;
using RD = Arction.RenderingDefinitions;
using RE = Arction.RenderingEngine;

namespace Arction.WinForms.Charting
{
  public sealed partial class LightningChart : UserControl, IChartNode, IChartNodeInt, IDisposable
  {
    #region ** Private - XAxis

    /// <summary>
    /// Draws x axis (including title and units).
    /// </summary>
    private void khsbc(
      Axes.AxisX xAxis,
      int axisDrawingPass,
      int iAxesXCount,
      float y,
      float height,
      int xAxisIndex,
      double unroundedStart,
      double unroundedEnd,
      bool bLabelsFormat,
      bool bMajorTicks,
      bool bTicksAndLabels,//If true, draw axis line, ticks and labels
      bool bGrids,//If true, draw grids and grid strips
      bool bTitles,//If true, draw title and units
      ref List<RD.BatchTextDrawItem> labelsToBatchTextDraw,//Collected batch text to draw (labels)
      ref List<RD.BatchTextDrawItem> unitsAndTitleToBatchTextDraw,//Collected batch text to draw (units and title)
      ref List<RD.BatchTextDrawItem> rulerToBatchTextDraw,//Collected batch text to draw (ruler)
      eexgc paintEventArgs = null)
    {
      // An invisible axis returns before anything is measured or queued, so qqgud and the label
      // lists keep their previous contents.
      if (!xAxis.m_bVisible)
      {
        return;
      }
      //Collect and optimize
      Views.ViewXY.AxisLayout axisLayout = m_viewXY.m_axisLayout;
      //
      XAxisAutoPlacement placement = XAxisAutoPlacement.Off;
      if (axisLayout != null)
      {
        // With auto placement on, the axis sits one pixel above y; with it off, it sits a
        // percentage of height below y, e.g. y=100, height=200, 50 % gives 200, truncated to an
        // int.
        placement = axisLayout.m_XAxisAutoPlacement;
      }
      float originY = (int)(((placement == XAxisAutoPlacement.Off) ? (y + (float)(xAxis.m_dPositionInPercents / 100.0 * height)) : (y - 1)));

      int tickSize = 0;
      int minorTickSize = 0;

      int iLabelTickGap = (int)xAxis.m_dLabelTickGap;
      double[] customTicks = null;
      bool[] bEndPoints = null;
      double[] customTicksTickLengths = null;
      int[] newOffsets = null;
      double maxTickSize = 0.0;
      if (xAxis.m_bCustomTicksEnabled)
      {
        // mhwqf returns the custom tick values and also fills, by ref, the end point flags,
        // per-tick lengths, offsets used later for grid and tick widths, and maxTickSize.
        customTicks = xAxis.mhwqf(unroundedStart, unroundedEnd, ref bEndPoints, ref customTicksTickLengths, ref newOffsets, bGrids, bTicksAndLabels, ref maxTickSize);
      }

      if (xAxis.m_majorTickStyle != null)
      {
        if (xAxis.m_bCustomTicksEnabled)
        {
          // With custom ticks, every major tick span is sized from the longest custom tick;
          // shorter ticks are trimmed when their end points are built in the tick loop.
          tickSize = (int)maxTickSize;
        }
        else
        {
          tickSize = xAxis.m_majorTickStyle.m_iLineLength;//Axis vertical
        }
      }

      //Minorticksize
      if (xAxis.m_minorTickStyle != null)
      {
        minorTickSize = xAxis.m_minorTickStyle.m_iLineLength;
      }

      //Tick offset
      int iTickOffset = 0;
      // Top alignment moves ticks up by the full axis thickness, Center by half of it, and Bottom
      // leaves them on the origin.
      if (xAxis.m_enumAlignment == AlignmentVertical.Top)
      {
        iTickOffset = (int)(-xAxis.m_dAxisThickness);
      }
      else if (xAxis.m_enumAlignment == AlignmentVertical.Center)
      {
        iTickOffset = (int)(-xAxis.m_dAxisThickness / 2);
      }

      // qqgud spans the plot width from dsvge to dsuza minus dsvgg; its height covers the bar,
      // label gaps and label height (qqgrc), and is then raised to at least the major and minor
      // tick length.
      xAxis.qqgud.X = dsvge;
      xAxis.qqgud.Width = dsuza - dsvge - dsvgg;
      if (xAxis.m_bLabelsVisible)
      {
        xAxis.qqgud.Height = (int)(xAxis.m_dAxisThickness + 2 * xAxis.m_dLabelTickGap + xAxis.qqgrc);
      }
      else
      {
        xAxis.qqgud.Height = (int)(xAxis.m_dAxisThickness + xAxis.m_dLabelTickGap);
      }
      xAxis.qqgud.Height = (float)Math.Max(xAxis.qqgud.Height, tickSize);
      xAxis.qqgud.Height = (float)Math.Max(xAxis.qqgud.Height, minorTickSize);

      //Major tick and position
      float yPosOfMajorTick = originY + iTickOffset;
      if (xAxis.m_majorTickStyle != null)
      {
        if (xAxis.m_majorTickStyle.m_enumAlignment == Alignment.Center)
        {
          // Center alignment centres the tick on the bar: originY=200, tickSize=8, thickness=2,
          // offset 0 gives 200-4+0+1=197, so the tick runs 197.5 to 205.5 after the half pixel
          // below.
          yPosOfMajorTick = originY - (tickSize / 2) + iTickOffset + (int)(xAxis.m_dAxisThickness / 2.0);
        }
        else if (xAxis.m_majorTickStyle.m_enumAlignment == Alignment.Near)
        {
          // Near alignment puts the tick above the bar: with the same numbers 200-8+0+2=194, so it
          // runs 194.5 to 202.5; Far keeps the default, hanging down from originY.
          yPosOfMajorTick = originY - (tickSize) + iTickOffset + (int)(xAxis.m_dAxisThickness);
        }
      }
      else
      {
        // Without a major tick style, tickSize stays zero, so this equals originY plus the offset.
        yPosOfMajorTick = originY - tickSize + iTickOffset;
      }
      // Every major tick start and end point, and the label row derived from them, carries this
      // extra half pixel.
      yPosOfMajorTick += 0.5f;
      float majorTickStartY = yPosOfMajorTick;
      float majorTickEndY = yPosOfMajorTick + tickSize;

      float labelsY = originY;//Default position
      // Near labels sit the label gap above the tick tops and Far labels the same gap below the
      // tick bottoms; any other alignment leaves them on originY.
      if (xAxis.m_enumLabelsPos == Alignment.Near)//Labels
      {
        labelsY = majorTickStartY - iLabelTickGap;
      }
      if (xAxis.m_enumLabelsPos == Alignment.Far)//Labels
      {
        labelsY = majorTickEndY + iLabelTickGap;
      }
      //Minor tick position
      float minorTickPosY = originY + iTickOffset;
      // Minor ticks follow the same Center/Near/Far rules as major ticks but without the half
      // pixel shift.
      if (xAxis.m_minorTickStyle != null)
      {
        if (xAxis.m_minorTickStyle.m_enumAlignment == Alignment.Center)
        {
          minorTickPosY = originY - (minorTickSize / 2) + iTickOffset + (int)(xAxis.m_dAxisThickness / 2.0);
        }
        else if (xAxis.m_minorTickStyle.m_enumAlignment == Alignment.Near)
        {
          minorTickPosY = originY - (minorTickSize) + iTickOffset + (int)(xAxis.m_dAxisThickness);
        }
      }

      float minorTickStartY = minorTickPosY;
      float minorTickEndY = minorTickPosY + minorTickSize;

      //Collect stuff for batch drawing
      int tickIndex = 0;
      //Get sub-styles
      eexgb majorLineStyle;
      // Pass 0 takes its line style and tick values from olkpn and olkpl[qqgtl]; later passes use
      // olkpo and olkpm[qqgtm], and if olkpm is empty with custom ticks off, customTicks stays
      // null and no major ticks are produced.
      if (axisDrawingPass == 0)
      {
        majorLineStyle = xAxis.qqgto.olkpn;
        if (!xAxis.m_bCustomTicksEnabled)
        {
          customTicks = xAxis.qqgto.olkpl[xAxis.qqgtl].acfon;
        }
      }
      else
      {
        majorLineStyle = xAxis.qqgto.olkpo;
        if (!xAxis.m_bCustomTicksEnabled && xAxis.qqgto.olkpm.Count > 0)
        {
          customTicks = xAxis.qqgto.olkpm[xAxis.qqgtm].acfon;
        }
      }

      // The format string and the value passed as fClr come from the chosen style and go both to
      // khrwi for label spacing and to FormatAxisValue for label text.
      string unrndStr = majorLineStyle.grqcu;
      var fClr = majorLineStyle.grqcv;

      //Label string override
      xAxis.qqgql = xAxis.mhwpk(false);

      bool isLogarithmic = (xAxis.m_scaleType == ScaleType.Logarithmic);

      //Needed for labels and ticks
      int rightPixel = dsuza - dsvge - dsvgg;
      // By default labels and ticks may use the range dsvge to dsuza minus dsvgg, and rightPixel
      // is that range's width.
      int leftPixel = dsvge;
      int rightmostLabelStart = dsuza - dsvgg;

      if (paintEventArgs != null)//Scale break support
      {
        // For a scale break segment, the left bound becomes the segment's left edge and rightPixel
        // becomes the width between the segment's left edge and the right bound chosen here.
        leftPixel = (int)paintEventArgs.acfol.Left;
        rightmostLabelStart = (int)(rightmostLabelStart < paintEventArgs.acfol.Right ? rightmostLabelStart : paintEventArgs.acfol.Right + 0.5f);
        rightPixel = (int)(rightmostLabelStart - leftPixel);
      }

      float tickPosition = 0.0f;
      int px = 0;

      int iLabelWidth = 0;
      if (customTicks != null)
      {
        iLabelWidth = customTicks.Length;//Count
      }

      // Each major tick uses two consecutive entries, start point then end point, so tick k lives
      // at indexes 2k and 2k+1.
      RD.PointFloat[] rgLongTicks = new RD.PointFloat[iLabelWidth * 2];

      //Buffers
      RD.PointFloat p = new RD.PointFloat();
      // Labels use the axis font at 90 % of its size; the same font is handed to khrwi so spacing
      // matches what will be drawn.
      RD.SharedFont labelFont = new RD.SharedFont(xAxis.qqgro, xAxis.qqgro.Size * 0.9f);
      Color fontColor = xAxis.qqgra;
      RD.RectangleRD topLeftForFixing = RD.RectangleRD.Empty;
      int charStringMaxWidth = 0;
      int measuredCharCount = 0;
      int actualLabelCount = 0;
      // khrwi returns the label step used when custom ticks are off and, by ref, the two
      // measurements that give approximate label widths in the loop.
      int drawInterval = khrwi(xAxis, unroundedStart, unroundedEnd,
        unrndStr, fClr, customTicks, iLabelWidth, labelFont, dsvcm,
        ref charStringMaxWidth, ref measuredCharCount);
      // lastLabelEdge tracks the far edge of the last accepted label; it starts left of the axis,
      // or right of its end when the axis is reversed, so the first label passes the gap test.
      int lastLabelEdge = (-xAxis.qqgql) / 2; //initial position

      if (xAxis.m_bReversed)
      {
        if (paintEventArgs != null)//Scale break support
        {
          lastLabelEdge = (int)(paintEventArgs.acfol.Right + xAxis.qqgql / 2);
        }
        else
        {
          lastLabelEdge = dsuza + xAxis.qqgql / 2; //initial position
        }
      }
      // For custom ticks without division reduction, every in-range label is accepted without any
      // overlap test.
      bool fPlusMarker = xAxis.m_bCustomTicksEnabled && !xAxis.m_bDivisionReduction;

      // Minimum pixel gap demanded between neighbouring labels.
      int length = 4; //textdraw
      var rotation = majorLineStyle.grqcx;
      double minLog = 0;
      double maxLog = 0;
      // Logarithmic axes pass the mdksj values of both range ends to mhwps; linear axes pass
      // zeros.
      if (xAxis.m_scaleType == ScaleType.Logarithmic)
      {
        minLog = xAxis.mdksj(unroundedStart);
        maxLog = xAxis.mdksj(unroundedEnd);
      }

      //Major ticks first
      for (int k = 0; k < iLabelWidth; k++)
      {
        double r = customTicks[k];

        //Labels
        tickPosition = (float)xAxis.mhwps(unroundedStart, minLog, maxLog, r, rotation, rightPixel, leftPixel, rightmostLabelStart);

        px = MathRoutines.RoundToInt(tickPosition);

        rgLongTicks[tickIndex].X = px;

        rgLongTicks[tickIndex].Y = majorTickStartY;

        rgLongTicks[tickIndex + 1].X = px;

        if (xAxis.m_bCustomTicksEnabled && customTicksTickLengths.Length > 0)
        {
          // Custom tick lengths shorten the tick from its end: tickSize 10 and length 6 give an
          // end of majorTickEndY - 4, i.e. 6 pixels below the start.
          rgLongTicks[tickIndex + 1].Y = majorTickEndY - (tickSize - (float)customTicksTickLengths[k]);
        }
        else
        {
          rgLongTicks[tickIndex + 1].Y = majorTickEndY;
        }

        // Only ticks inside the unrounded range get labels, and actualLabelCount counts each of
        // them even if its text later turns out empty or is skipped for overlap.
        if (bTicksAndLabels && xAxis.m_bLabelsVisible && (unroundedStart <= r && r <= unroundedEnd))
        {
          actualLabelCount++;

          // Text comes from mdkst first; FormatAxisValue is used only when that yields null or
          // empty, and a still empty result queues nothing.
          string str = xAxis.mdkst(r);

          if (string.IsNullOrEmpty(str))
          {
            str = xAxis.FormatAxisValue(r, fClr, unrndStr, true);
          }

          if (!string.IsNullOrEmpty(str))
          {
            int approxLabelWidth = 0;
            if (0 < charStringMaxWidth)
            {
              // Approximate width is str.Length times measuredCharCount divided by
              // charStringMaxWidth; when the divisor is not positive the width is zero and the
              // label is skipped entirely.
              approxLabelWidth = (int)((float)str.Length * (float)measuredCharCount / charStringMaxWidth);
            }
            else
            {
              approxLabelWidth = 0;
            }

            if (approxLabelWidth > 0)
            {
              //Position marker
              int halfLW = approxLabelWidth / 2;

              bool fCounting = false;

              //Draw xAxis of this interval if there is enough space
              if (xAxis.m_bCustomTicksEnabled)
              {
                // With custom ticks the first tick is always accepted; later ones need the gap
                // test, e.g. lastLabelEdge 120, px 150, halfLW 20, length 4: 119 < 126 so it is
                // accepted and the edge moves to 170.
                if (fPlusMarker || k == 0)
                {
                  fCounting = true;
                }
                else
                {
                  if (xAxis.m_bReversed)
                  {
                    if (((px + halfLW + length) < (lastLabelEdge + 1)))
                    {
                      fCounting = true;
                    }
                  }
                  else
                  {
                    if (((lastLabelEdge - 1) < (px - halfLW - length)))
                    {
                      fCounting = true;
                    }
                  }
                }

                // Only accepted labels move lastLabelEdge; for a reversed axis it becomes the
                // label's left edge because labels advance leftwards.
                if (fCounting)
                {
                  if (xAxis.m_bReversed)
                  {
                    lastLabelEdge = (px - halfLW);
                  }
                  else
                  {
                    lastLabelEdge = (px + halfLW);
                  }
                }
              }
              else
              {
                // Without custom ticks a label is only considered on every drawInterval-th tick,
                // plus the final tick when the interval is 1, and it must still clear the previous
                // label by more than length pixels.
                if (fPlusMarker || k % drawInterval == 0 || ((k == (iLabelWidth - 1)) && (drawInterval == 1)))//Always show last
                {
                  if (fPlusMarker)
                  {
                    fCounting = true;

                    if (xAxis.m_bReversed)
                    {
                      lastLabelEdge = (px - halfLW);
                    }
                    else
                    {
                      lastLabelEdge = (px + halfLW);
                    }
                  }
                  else
                  {
                    if (xAxis.m_bReversed)
                    {
                      if (((px + halfLW + length) < (lastLabelEdge)))
                      {
                        fCounting = true;
                        lastLabelEdge = (px - halfLW);
                      }
                    }
                    else
                    {
                      if ((lastLabelEdge) < (px - halfLW - length))
                      {
                        fCounting = true;
                        lastLabelEdge = (px + halfLW);
                      }
                    }
                  }
                }
              }

              if (fCounting)
              {
                // A label is queued only if its x lies within one pixel of the allowed range, so
                // ticks just outside the segment or plot keep no label.
                if ((leftPixel <= (px + 1)) && ((px - 1) <= rightmostLabelStart))
                {
                  p.X = px;
                  p.Y = MathRoutines.RoundToInt(labelsY);

                  if (xAxis.m_bLabelsVisible)//Visibility check for faster rendering
                  {
                    //Enqueue a text draw
                    labelsToBatchTextDraw.Add(
                      new RD.BatchTextDrawItem(xAxis.m_majorTickStyle, xAxis.m_title, str, p, labelFont, fontColor, RD.Alignment.Center,
                       xAxis.m_enumLabelsPos, xAxis.m_dLabelsAngle,
                       ref topLeftForFixing));
                  }
                }
              }
            }

          }
        }
        // Advances past this tick's start and end point.
        tickIndex += 2;
      }

      //If highest number of labels is over the threshold
      bool isHighestOfLabelsUnderThreshold = xAxis.m_iEndPointMajorTickThreshold > -1 ? (actualLabelCount < xAxis.m_iEndPointMajorTickThreshold) : true;

      //End point Labels
      if ((bTicksAndLabels && xAxis.m_bLabelsVisible && xAxis.m_bEndPointLabelsVisible) && isHighestOfLabelsUnderThreshold)
      {
        //Start Point
        if ((actualLabelCount == 0) || unroundedStart < customTicks[0])
        {
          int firstIndex = labelsToBatchTextDraw.Count > 0 ? 0 : -1;
          RD.BatchTextDrawItem first = firstIndex >= 0 ? labelsToBatchTextDraw[firstIndex] : null;

          this.gsfwk(unroundedStart, first, firstIndex, (rightMostLabelStart, fakeIn32, distance2, value) => distance2 > value, ref labelsToBatchTextDraw);
        }

        //End point
        if ((actualLabelCount == 0) || unroundedEnd > customTicks[customTicks.Length - 1])
        {
          int lastIndex = labelsToBatchTextDraw.Count - 1;
          RD.BatchTextDrawItem last = lastIndex >= 0 ? labelsToBatchTextDraw[lastIndex] : null;

          this.gsfwk(unroundedEnd, last, lastIndex, (rightMostLabelStart, fakeIn32, distance2, value) => (fakeIn32 - value) < distance2, ref labelsToBatchTextDraw);
        }
      }

      // ---- minorticks
      RD.PointFloat[] minorticks = null;
      double[] minorTickValues = null;

      // Minor tick points are built only when minor grid or minor ticks are visible and at least
      // one major tick exists; otherwise minorticks stays null and both later minor drawings are
      // skipped.
      if ((xAxis.m_minorGrid != null && xAxis.m_minorGrid.m_bVisible) ||
            (xAxis.m_minorTickStyle != null && xAxis.m_minorTickStyle.m_bVisible))
      {
        if (iLabelWidth > 0)
        {
          if (isLogarithmic)
          {
            // The logarithmic generator works from the major tick points and values with the log
            // base and also returns the minor values, which the extra log labels below need.
            minorticks = khryv(rgLongTicks, customTicks, true, xAxis.m_iMinorDivCount, minorTickStartY, minorTickEndY, leftPixel, rightmostLabelStart,
              xAxis.m_bReversed, xAxis.m_dLogBase, xAxis, out minorTickValues);
          }
          else
          {
            minorticks = khryu(customTicks, xAxis, unroundedStart, unroundedEnd, rotation,
            rightPixel, minorTickStartY, minorTickEndY, leftPixel, rightmostLabelStart);
          }
        }
      }

      // Logarithmic axes may add labels at minor ticks through khrwf, but only while the queued
      // label count is at or under the threshold, which a threshold of -1 never satisfies.
      if (bTicksAndLabels && isLogarithmic && ((minorticks != null) && (minorticks.Length > 0)) && (labelsToBatchTextDraw.Count <= xAxis.m_iEndPointMajorTickThreshold))
      {
        if (xAxis.m_bEndPointLabelsVisible)
        {
          p.Y = labelsY;
          khrwf(fClr, p, labelFont, fontColor, topLeftForFixing, 2, rgLongTicks, minorticks, minorTickValues, labelsToBatchTextDraw, xAxis, xAxis.m_title, RD.Alignment.Center, xAxis.m_enumLabelsPos);
        }
      }

      int x6 = rgLongTicks.Length;

      // Strips are drawn only for the axis chosen as the grid axis, only when strips are enabled
      // for x, and only in a grid pass.
      if (axisLayout != null && xAxisIndex == axisLayout.m_iXGridAxisIndex && bGrids)
      {
        if ((axisLayout.m_axisGridStrips == XYAxisGridStrips.Both) || (axisLayout.m_axisGridStrips == XYAxisGridStrips.X))
        {
          if (xAxis.m_bCustomTicksEnabled)
          {
            // Custom ticks are taken in pairs (0,1), (2,3) and so on, because yy is advanced again
            // inside the loop; each pair can yield one strip, so strips alternate with gaps.
            int customTickCount = xAxis.qqgqw.Count;

            if (customTickCount > 1)
            {
              this.dsvfv.Clear();

              for (int yy = 0; yy < customTickCount; yy++)
              {
                Axes.CustomAxisTick customTick = xAxis.qqgqw[yy];

                //First
                float a1 = MathRoutines.RoundToInt((float)xAxis.mhwps(unroundedStart, xAxis.mdksj(unroundedStart), xAxis.mdksj(unroundedEnd), customTick.m_dValue, rotation, rightPixel, leftPixel, rightmostLabelStart));

                yy++;

                if (yy < customTickCount)
                {
                  Axes.CustomAxisTick nextTick = xAxis.qqgqw[yy];

                  float a2 = MathRoutines.RoundToInt((float)xAxis.mhwps(unroundedStart, xAxis.mdksj(unroundedStart), xAxis.mdksj(unroundedEnd), nextTick.m_dValue, rotation, rightPixel, leftPixel, rightmostLabelStart));

                  float b1 = 0;//start
                  float b2 = 0;//end
                  bool b3 = false;

                  // Depending on whether xcxel holds for the pair's values, the strip spans both
                  // ticks, runs from the first tick to m_dMaximum, runs from m_dMinimum to the
                  // second tick, or is not made.
                  if (((ExtensionsClass.xcxel<double>(customTicks, customTick.m_dValue)) && (ExtensionsClass.xcxel<double>(customTicks, nextTick.m_dValue))))
                  {
                    b1 = a1;
                    b2 = a2;
                    b3 = true;
                  }
                  else if (((ExtensionsClass.xcxel<double>(customTicks, customTick.m_dValue)) && (!ExtensionsClass.xcxel<double>(customTicks, nextTick.m_dValue))))
                  {
                    b1 = a1;
                    double d1 = xAxis.mdksj(unroundedStart);
                    double d2 = xAxis.mdksj(unroundedEnd);
                    double pos = xAxis.m_dMaximum;
                    b2 = MathRoutines.RoundToInt((float)xAxis.mhwps(unroundedStart, d1, d2, pos, rotation, rightPixel, leftPixel, rightmostLabelStart));
                    b3 = true;
                  }
                  else if ((!(ExtensionsClass.xcxel<double>(customTicks, customTick.m_dValue)) && (ExtensionsClass.xcxel<double>(customTicks, nextTick.m_dValue))))
                  {
                    double d1 = xAxis.mdksj(unroundedStart);
                    double d2 = xAxis.mdksj(unroundedEnd);
                    double pos = xAxis.m_dMinimum;
                    b1 = MathRoutines.RoundToInt((float)xAxis.mhwps(unroundedStart, d1, d2, pos, rotation, rightPixel, leftPixel, rightmostLabelStart));
                    b2 = a2;
                    b3 = true;
                  }

                  if (b3 == true)
                  {
                    RD.RectangleRD r;
                    // Strips cover the plot's vertical extent from dsvgf down to dsuyz minus
                    // dsvgh.
                    r = new RD.RectangleRD() { Y = dsvgf, Height = dsuyz - dsvgh - dsvgf, Width = Math.Abs(b1 - b2), X = Math.Min(b1, b2) };
                    this.dsvfv.Add(r);
                  }
                }
              }
            }
          }
          else
            if (2 < x6)
          {
            int l = 0;
            int k = customTicks.Length;
            // qqgum is replaced by tick values in order while ChartTools.wxpmh holds for it or it
            // is zero, keeping the strip phase anchored across redraws.
            while ((ChartTools.wxpmh(xAxis.qqgum) || xAxis.qqgum == 0) && l < k)
            {
              xAxis.qqgum = customTicks[l++];
            }

            double z1 = (customTicks[1] - customTicks[0]) * 2.0;
            int z2 = 0;

            // The phase picks which tick starts the pattern: spacing 10 gives z1=20; first tick 30
            // and qqgum 20 give |10-0|=10 > 2.5, so strips start at index 2 and qqgum becomes the
            // second tick.
            if (z1 / 8.0 < Math.Abs(Math.Abs(customTicks[0] % z1) - Math.Abs(xAxis.qqgum % z1)))
            {
              xAxis.qqgum = customTicks[1];
              z2 = 2;
            }
            else
            {
              xAxis.qqgum = customTicks[0];
            }

            RD.RectangleRD r;
            r = new RD.RectangleRD() { Y = dsvgf, Height = dsuyz - dsvgh - dsvgf };
            int m = z2;

            this.dsvfv.Clear();

            float minPix = (int)leftPixel;
            float maxPix = (int)rightmostLabelStart;
            int ticksLength = rgLongTicks.Length;
            // The strip starts at the second tick's x, which keeps the first loop test inside the
            // visible range.
            r.X = rgLongTicks[2].X;

            float t1 = Math.Abs(rgLongTicks[0].X - rgLongTicks[2].X);
            float t2 = xAxis.m_bReversed ? (-1.0f) : 1.0f;

            // Strips continue while the current rectangle touches the visible range and the index
            // stays at most two past the array.
            while (minPix <= (r.X + r.Width) && (maxPix >= r.X && m <= ticksLength + 2))
            {
              float j = 0.0f;
              float k2 = 0.0f;

              // Past the last tick, the right edge is extrapolated from the previous strip by its
              // width plus two tick spacings, flipped for reversed axes.
              k2 =
              //Last one
              m < ticksLength
              ? rgLongTicks[m].X
              : (r.X + (r.Width + (2.0f * t1)) * t2)
              ;

              // For index 0, or past the end, the left edge is one tick spacing back from the
              // right edge, so a strip can appear before the first tick.
              j =
                //Before the first one
                m < 2 ||
                m > ticksLength
                ?
                k2 - t1 * t2
                :
                rgLongTicks[m - 2].X;

              r.Width = Math.Abs(k2 - j);
              r.X = Math.Min(j, k2);
              this.dsvfv.Add(r);

              // Four point entries equal two ticks, so every other interval is filled.
              m += 4;
            }

          }

          if (this.dsvfv.Count > 0)
          {

            //Clip
            RD.RectangleRD asdf = this.dsvhe.oawkr();
            if (paintEventArgs != null)//Scale break support
            {
              this.dsvhe.oawks(paintEventArgs.acfol);
            }
            else
            {
              this.dsvhe.oawks(new DD.RectangleRD(dsvge, dsvgf, rightPixel, dsuyz - dsvgf - dsvgh));
            }
            // Strips are filled with qqguo, and the draw data is disposed right after drawing.
            var mB = this.dsvhe.oawkx(this.dsvfv.ToArray(), xAxis.qqguo, xAxis.qqguo, DD.Direction.Top, 0.0f, xAxis.qqguo);

            this.dsvhe.oawke(mB, true);

            // Restore
            this.dsvhe.oawks(asdf);
            RE.DrawData.Dispose(mB);
          }
        }
      }
      //End of collecting stuff

      //Drawings -------------- Below
      if (bGrids)
      {
        //Minor grid
        if (xAxis.m_minorGrid != null && xAxis.m_minorGrid.m_bVisible && (!xAxis.m_bCustomTicksEnabled))
        {
          //Minor grids
          LineStyle asdf = new LineStyle(null);
          asdf.m_enumAntiAliasing = LineAntialias.None;
          asdf.qqfef = xAxis.m_minorGrid.qqfef;
          asdf.m_enumPattern = xAxis.m_minorGrid.m_enumPattern;
          asdf.m_iPatternScale = xAxis.m_minorGrid.m_iPatternScale;
          asdf.m_dWidth = 1.0;

          // khrvy limits the minor tick points to the allowed horizontal range before khryw
          // converts them into grid lines.
          RD.PointFloat[] rg = khrvy(minorticks, leftPixel, rightmostLabelStart);

          var l = this.dsvhe.oawkj(this.khryw(rg, true, xAxis.m_minorGrid), true, 1.0f, RD.LinePattern.Solid, 1, RD.LineAntialias.None, xAxis.m_minorGrid.qqfef.ToArgb(), RD.LineJointMitering.PointingCorner, true, false);

          // In scale break mode the grid is clipped to the segment, and oawkb is called after
          // drawing to pair with this clip setup.
          if (paintEventArgs != null)//Scale break support
          {
            var clip = this.dsvhe.oawko(paintEventArgs.acfol, 0.0f, RD.ColorRD.White, RD.ColorRD.White, 0);
            this.dsvhe.oawjv(clip);
            this.dsvhe.oawjz();
            clip.Dispose();
          }
          this.dsvhe.oawke(l, true);
          l.Dispose();

          asdf.Dispose();
          asdf = null;

          if (paintEventArgs != null)//Scale break support
          {
            this.dsvhe.oawkb();
          }
        }
      }

      //Major grids
      if (bGrids)
      {
        if (xAxis.m_majorGrid != null && xAxis.m_majorGrid.m_bVisible)
        {
          // The range is widened by half a pixel on each side so grid lines at the exact edges are
          // kept.
          RD.PointFloat[] rg = khrvy(rgLongTicks, leftPixel - 0.5f, rightmostLabelStart + 0.5f);

          LineStyle asdf = new LineStyle(null);
          asdf.m_enumAntiAliasing = LineAntialias.None;
          asdf.qqfef = xAxis.m_majorGrid.qqfef;
          asdf.m_enumPattern = xAxis.m_majorGrid.m_enumPattern;
          asdf.m_iPatternScale = xAxis.m_majorGrid.m_iPatternScale;
          asdf.m_dWidth = 1.0;

          eexkt l;

          if (xAxis.m_bCustomTicksEnabled)
          {
            // Custom ticks give each grid line its own width, computed by mhwqg from the tick
            // points, offsets and end point flags.
            var lineWidths = xAxis.mhwqg(rgLongTicks, newOffsets, bEndPoints, m_viewXY, dsuyz, dsuza, xAxis.m_majorGrid);

            l = this.dsvhe.oawkl(this.khsbo(rg, true),
            true,
            asdf, false,
            lineWidths);
          }
          else
          {
            l = this.dsvhe.oawki(this.khsbo(rg, true),
            true,
            asdf, false);
          }

          if (paintEventArgs != null)//Scale break support
          {
            var clip = this.dsvhe.oawko(paintEventArgs.acfol, 0.0f, RD.ColorRD.White, RD.ColorRD.White, 0);
            // Unlike the minor grid, the major grid calls oawjy before the segment clip is
            // applied.
            this.dsvhe.oawjy();
            this.dsvhe.oawjv(clip);
            this.dsvhe.oawjz();
            clip.Dispose();
          }

          this.dsvhe.oawke(l, true);
          l.Dispose();

          if (paintEventArgs != null)//Scale break support
          {
            this.dsvhe.oawkb();
          }

          asdf.Dispose();
          asdf = null;
        }
      }
      //Drawings -------------- Above

      if (bTicksAndLabels)
      {
        RD.RectangleRD b1; //Horisontal axis and ticks
        b1 = new RD.RectangleRD();
        // The bar rectangle is placed by alignment: Bottom starts at originY, Center straddles it,
        // Top ends at it, and its height is the axis thickness.
        if (xAxis.m_enumAlignment == AlignmentVertical.Bottom)
        {
          b1.Y = originY;
        }
        else
          if (xAxis.m_enumAlignment == AlignmentVertical.Center)
        {
          b1.Y = originY - (float)xAxis.m_dAxisThickness / 2.0f;
        }
        else
            if (xAxis.m_enumAlignment == AlignmentVertical.Top)
        {
          b1.Y = originY - (float)xAxis.m_dAxisThickness;
        }
        b1.Width = rightPixel;
        b1.Height = (float)xAxis.m_dAxisThickness;

        if (paintEventArgs != null)//Scale break support
        {
          // For a scale break, the bar starts at the segment's left edge and is trimmed at
          // rightmostLabelStart; the clip spans the full control height (dsuzb) so ticks and the
          // bar below the plot are not cut off.
          b1.X = paintEventArgs.acfol.Left;

          if (rightmostLabelStart < b1.Right)
          {
            b1.Width = rightmostLabelStart - b1.Left;
          }

          RD.RectangleRD cr = paintEventArgs.acfol;
          cr.Y = 0;
          cr.Height = dsuzb;

          var clip = this.dsvhe.oawko(cr, 0.0f, RD.ColorRD.White, RD.ColorRD.White, 0);
          this.dsvhe.oawjv(clip);
          this.dsvhe.oawjz();
          clip.Dispose();
        }
        else
        {
          b1.X = dsvge;
        }

        // The bar rectangle is stored in qqgsj and filled with qqgqz.
        xAxis.qqgsj = b1;
        this.dsvhe.oawkt(b1, xAxis.qqgqz);

        //Tick collections for drawing buffer

        if ((minorticks != null) && (minorticks.Length > 0) && xAxis.m_minorTickStyle != null && xAxis.m_minorTickStyle.m_bVisible
          && (!xAxis.m_bCustomTicksEnabled))
        {
          RD.PointFloat[] rg = khrvy(minorticks, dsvge, dsuza - dsvgg);

          var l = this.dsvhe.oawkj(rg, true, 1.0f, RD.LinePattern.Solid, 1, RD.LineAntialias.None, xAxis.m_minorTickStyle.qqfef.ToArgb(), RD.LineJointMitering.PointingCorner, true, false);

          this.dsvhe.oawke(l, true);

          l.Dispose();

          l = null;
        }

        if ((rgLongTicks != null) && (rgLongTicks.Length > 0) && xAxis.m_majorTickStyle != null && xAxis.m_majorTickStyle.m_bVisible)
        {
          LineStyle asdf = new LineStyle(null);
          asdf.m_enumAntiAliasing = LineAntialias.None;
          asdf.qqfef = xAxis.m_majorTickStyle.qqfef;
          asdf.m_enumPattern = LinePattern.Solid;
          asdf.m_iPatternScale = 1;
          asdf.m_dWidth = 1.0;

          eexkt l = null;

          RD.PointFloat[] rg = khrvy(rgLongTicks, dsvge, dsuza - dsvgg);

          // Custom ticks are drawn through oawkk, which uses newOffsets and hands back the draw
          // data through l.
          if (xAxis.m_bCustomTicksEnabled)
          {
            this.dsvhe.oawkk(rg,
              true, 1.0f,
              RD.LinePattern.Solid, 1,
              RD.LineAntialias.None, 0,
              RD.LineJointMitering.PointingCorner,
              true, false, newOffsets, ref l);
          }
          else
          {
            l = this.dsvhe.oawkj(
            rg,
            true,
            1.0f, RD.LinePattern.Solid, 1, RD.LineAntialias.None, xAxis.m_majorTickStyle.qqfef.ToArgb(), RD.LineJointMitering.PointingCorner, true, false);
          }

          this.dsvhe.oawke(l, true);

          asdf.Dispose();
          asdf = null;

          if (l != null)
          {
            l.Dispose();
          }
        }

        // Pairs with the clip set up for the scale break segment before the bar was drawn.
        if (paintEventArgs != null)//Scale break support
        {
          this.dsvhe.oawkb();
        }

        //Scale break support
        if ((xAxis.mhwpo(axisDrawingPass)) && (paintEventArgs != null) && (paintEventArgs.acfok >= 0))
        {
          var scaleBreak = xAxis.qqgua[paintEventArgs.acfok];
          if (scaleBreak.m_style != Axes.ScaleBreakStyle.None)
          {
            khsbd(xAxis, paintEventArgs, scaleBreak);
          }
        }
      }//End of major ticks

      //Title
      if (bTitles)
      {
        float ty6 = originY;
        bool autoPlacement = false;

        if (axisLayout != null)
        {
          autoPlacement = axisLayout.m_bXAxisTitleAutoplacement;
        }

        int majorTickSpace = 0;
        int minorTickSpace = 0;
        int tickSpace = 0;

        // Title spacing counts only the part of a tick hanging below the bar: the full length for
        // Far, half for Center, and nothing for Near or a hidden style.
        if (xAxis.m_majorTickStyle != null && xAxis.m_majorTickStyle.m_bVisible)
        {
          if (xAxis.m_majorTickStyle.Alignment == Alignment.Far)
          {
            majorTickSpace = xAxis.m_majorTickStyle.m_iLineLength;
          }
          else if (xAxis.m_majorTickStyle.Alignment == Alignment.Center)
          {
            majorTickSpace = xAxis.m_majorTickStyle.m_iLineLength / 2;
          }
          else
          {
            majorTickSpace = 0;
          }
        }

        if (xAxis.m_minorTickStyle != null && xAxis.m_minorTickStyle.m_bVisible)
        {
          if (xAxis.m_minorTickStyle.Alignment == Alignment.Far)
          {
            minorTickSpace = xAxis.m_minorTickStyle.m_iLineLength;
          }
          else if (xAxis.m_minorTickStyle.Alignment == Alignment.Center)
          {
            minorTickSpace = xAxis.m_minorTickStyle.m_iLineLength / 2;
          }
          else
          {
            minorTickSpace = 0;
          }
        }

        tickSpace = System.Math.Max(majorTickSpace, minorTickSpace);

        if (xAxis.m_title != null && xAxis.m_title.m_bVisible)
        {
          int orig = xAxis.m_title.m_iDistanceFromAxis;

          // Auto placement measures the offset as the larger of bar thickness and tick space, plus
          // the label gap, qqgtv and label height, e.g. 2 vs 8, +3, +5, +12 = 28 pixels.
          if (autoPlacement)
          {
            int approximateTextHeight = (int)(System.Math.Max(xAxis.m_dAxisThickness, (double)tickSpace) + xAxis.m_dLabelTickGap + xAxis.qqgtv);

            if (xAxis.m_bLabelsVisible)
            {
              approximateTextHeight += (int)xAxis.qqgrc;
            }

            // Top alignment moves the title down by that offset less qqftp, Bottom moves it up by
            // the full offset; the configured distance is zeroed only while khsbe positions the
            // item and is restored right after.
            if (xAxis.m_title.m_enumVertAlign == XAxisTitleAlignmentVertical.Top)
            {
              ty6 += (approximateTextHeight - xAxis.m_title.qqftp);
            }
            else
            if (xAxis.m_title.m_enumVertAlign == XAxisTitleAlignmentVertical.Bottom)
            {
              ty6 -= approximateTextHeight;
            }

            //Set zero ditance
            xAxis.m_title.m_iDistanceFromAxis = 0;
          }

          // khsbe adds the title to the units and title list and returns the item, so its measured
          // size can be set here afterwards.
          RD.BatchTextDrawItem title = this.khsbe(xAxis, xAxis.m_title, ty6, ref unitsAndTitleToBatchTextDraw, false);

          xAxis.m_title.m_iDistanceFromAxis = orig;

          // The title background is measured with the same 90 % font rule used for labels.
          RD.SharedFont fontAA = new RD.SharedFont(xAxis.m_title.qqfeg, xAxis.m_title.qqfeg.Size * 0.9f);

          title.m_rectFTextMeasured = this.dsvcm(xAxis.m_title.m_strTitleText, fontAA);

          RD.PointFloat positionToDrawTitleAt = this.khroz(title, this.dsvcm);

          // qqfth is temporarily set to the measured text size so the background rectangle is
          // centred on the draw position, then restored to its saved value after khsbq draws fill,
          // angle and border.
          RD.RectangleRD th = xAxis.m_title.qqfth;

          xAxis.m_title.qqfth = this.dsvcm(xAxis.m_title.m_strTitleText, fontAA);

          RD.RectangleRD frc = new RD.RectangleRD(
            positionToDrawTitleAt.X - xAxis.m_title.qqfth.Width / 2,
             positionToDrawTitleAt.Y - xAxis.m_title.qqfth.Height / 2,
             xAxis.m_title.qqfth.Width,
             xAxis.m_title.qqfth.Height
            );

          khsbq(
            frc,
            new RD.PointFloat(0.5f, 0.5f),

            xAxis.m_title.m_fill,
            false,
            RD.RectangleRD.Empty,
            xAxis.m_title.m_dAngle,
            xAxis.m_title.m_border.m_style,
            (float)xAxis.m_title.m_border.m_dWidth,
            xAxis.m_title.m_border.qqfdz,
            xAxis.m_title.m_border.qqfea);

          xAxis.m_title.qqfth = th;
        }
        //After, to keep texts in z-order
        //Units
        if (xAxis.m_units != null && xAxis.m_units.m_bVisible)
        {
          // Units start again from originY and are queued after the title so they come later in
          // the same list.
          ty6 = originY;

          int orig = xAxis.m_units.m_iDistanceFromAxis;

          if (autoPlacement)
          {
            int approximateTextHeight = (int)(System.Math.Max(xAxis.m_dAxisThickness, (double)tickSpace) + xAxis.m_dLabelTickGap + xAxis.qqgtw);

            if (xAxis.m_bLabelsVisible)
            {
              approximateTextHeight += (int)xAxis.qqgrc;
            }

            // Units use qqgtw instead of qqgtv, and for Top alignment they move down by the full
            // offset without subtracting qqftp.
            if (xAxis.m_units.m_enumVertAlign == XAxisTitleAlignmentVertical.Top)
            {
              ty6 += approximateTextHeight;
            }
            else
            if (xAxis.m_units.m_enumVertAlign == XAxisTitleAlignmentVertical.Bottom)
            {
              ty6 -= (approximateTextHeight);
            }

            //Set zero ditance
            xAxis.m_units.m_iDistanceFromAxis = 0;
          }

          // The final true argument is the only difference from the title call to khsbe.
          RD.BatchTextDrawItem title = this.khsbe(xAxis, xAxis.m_units, ty6, ref unitsAndTitleToBatchTextDraw, true);

          xAxis.m_units.m_iDistanceFromAxis = orig;

          RD.SharedFont fontAA = new RD.SharedFont(xAxis.m_units.qqfeg, xAxis.m_units.qqfeg.Size * 0.9f);

          title.m_rectFTextMeasured = this.dsvcm(xAxis.m_units.m_strTitleText, fontAA);

          RD.PointFloat positionToDrawTitleAt = this.khroz(title, this.dsvcm);

          // As with the title, qqfth holds the measured size only while the units background is
          // drawn, then gets its old value back.
          RD.RectangleRD th = xAxis.m_units.qqfth;

          xAxis.m_units.qqfth = this.dsvcm(xAxis.m_units.m_strTitleText, fontAA);

          RD.RectangleRD frc = new RD.RectangleRD(
            positionToDrawTitleAt.X - xAxis.m_units.qqfth.Width / 2,
             positionToDrawTitleAt.Y - xAxis.m_units.qqfth.Height / 2,
             xAxis.m_units.qqfth.Width,
             xAxis.m_units.qqfth.Height
            );

          khsbq(
            frc,
            new RD.PointFloat(0.5f, 0.5f),

            xAxis.m_units.m_fill,
            false,
            RD.RectangleRD.Empty,
            xAxis.m_units.m_dAngle,
            xAxis.m_units.m_border.m_style,
            (float)xAxis.m_units.m_border.m_dWidth,
            xAxis.m_units.m_border.qqfdz,
            xAxis.m_units.m_border.qqfea);

          xAxis.m_units.qqfth = th;
        }
      }
    }

    #endregion

  }
}
