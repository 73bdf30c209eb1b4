/*
 * Draws the XY view's chart-level event markers, series-bound event markers and legend boxes for
 * one render pass. The two Render_SeriesBehindAndEventInfo overloads work out each marker's pixel
 * anchor, then pass it to Render_ShapeAndLabel. That method draws the anchor shape, records the
 * marker's highlight rectangle and queues its label text. Labels are gathered into lists keyed by
 * clip mode and drawn in batches once all shapes are done, under the same clip rectangle their
 * shapes used. The clip rectangle set through m_rd is shared state: every branch that changes it
 * restores the rectangle read at the start before the next marker or batch.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Markup;
using System.ComponentModel.Design;
using Arction.RenderingEngine;
using Arction.RenderingDefinitions;
using Arction.Wpf.ChartingMVVM;
using Arction.Wpf.ChartingMVVM.Axes;
using Arction.Wpf.ChartingMVVM.SeriesXY;
using Arction.Wpf.ChartingMVVM.EventMarkers;

using Arction.Wpf.ChartingMVVM.Views.ViewXY;


namespace Arction.Wpf.ChartingMVVM
{
	public sealed partial class LightningChart : ContentControl, System.Windows.IWeakEventListener, IChartNode, IChartNodeInt, IDisposable
	{
    #region Series Behind & event info
    /// <summary>
    /// Renders the chart-level markers bound to axisX, plus the markers not bound to any X axis.
    /// eOffGraph selects which highlight rectangle is copied into the marker's highlighted screen
    /// position. graphSegment limits which on-screen highlight rectangles are accepted.
    /// </summary>
    private void Render_SeriesBehindAndEventInfo(AxisX axisX, double dValueMinX, double dValueMaxX, int eOffGraph, GraphSegment graphSegment = null)
    {
      if (m_viewXY.m_listChartEventMarkers == null || m_viewXY.m_listChartEventMarkers.Count < 1)
      {
        return;
      }

      float x, y;
      // There is one label list per clip mode, so that each batch can later be drawn under the
      // same clip rectangle that its shapes used.
      List<BatchTextDrawItem> listBatchTextDrawNotClipped = new List<BatchTextDrawItem>();
      List<BatchTextDrawItem> listBatchTextDrawClippedInsideGraph = new List<BatchTextDrawItem>();
      List<BatchTextDrawItem> listBatchTextDrawClippedInsideGraphAndXRange = new List<BatchTextDrawItem>(9);

      // The clip rectangle in force on entry is the one restored after every temporary change
      // below. Its intersection with the graph rectangle is the clip used for markers clipped
      // inside the graph.
      RectangleRD rectClip = m_rd.GetClipRect();
      RectangleRD rectIntersection = RectangleRD.Intersect(m_viewXY.rect_Graph, rectClip);


      if (m_viewXY.m_listChartEventMarkers != null)
      {
        foreach (ChartEventMarker eventMarker in m_viewXY.m_listChartEventMarkers)
        {
          // A marker that should follow an X axis but has none yet is attached through SetXAxis
          // before the axis comparison below, so it can match on this call.
          if (eventMarker.axis_X == null)
          {
            if (eventMarker.m_bBindToXAxis)
            {
              eventMarker.SetXAxis(m_viewXY);
            }
          }
          if (eventMarker.m_bVisible)
          {
            if (eventMarker.m_bBindToXAxis)
            {
              // Markers bound to another X axis are skipped here, so each bound marker is drawn
              // only by the call for its own axis.
              if (eventMarker.axis_X != axisX)
              {
                continue;
              }
              if (!AxisX.IsValueInsideScaleRange(axisX, 0, eventMarker.m_dXValue, eventMarker.m_bClipInsideXRange))
              {
                continue;
              }
              // Converts the marker's X value to a pixel using the visible range passed in, not
              // the axis's stored range.
              x = axisX.GetPositionAtValue(eventMarker.m_dXValue, dValueMinX, dValueMaxX);
            }
            else
            {
              x = 0;
            }

            switch (eventMarker.m_enumVertPosition)
            {
              case ChartEventMarkerVerticalPosition.Top: y = 0; break;
              case ChartEventMarkerVerticalPosition.GraphTop: y = m_viewXY.m_iMarginTop; break;
              // Gives the point halfway between the GraphTop and GraphBottom values. For example,
              // with rdxkb 600, bottom margin 50 and top margin 30, this is (600-50+30)/2 = 290,
              // midway between 30 and 550.
              case ChartEventMarkerVerticalPosition.GraphCenter: y = (rdxkb - m_viewXY.m_iMarginBottom + m_viewXY.m_iMarginTop) / 2f; break;
              case ChartEventMarkerVerticalPosition.GraphBottom: y = rdxkb - m_viewXY.m_iMarginBottom; break;
              case ChartEventMarkerVerticalPosition.Bottom: y = rdxkb; break;
              default: y = (rdxkb - m_viewXY.m_iMarginBottom + m_viewXY.m_iMarginTop) / 2f; break;
            }

            // In absolute mode, m_offset is subtracted here and added back at the end, so the net
            // position is unchanged by it. For example, m_dPosY 100, m_valueOffsetY 5, m_iRow 2
            // and m_offset.m_iY 8 end at 100+5-8+2+8 = 107.
            if (eventMarker.m_bUseAbsolutePosition)
            {
              if (eventMarker.m_bBindToXAxis)
              {
                // When bound to an X axis, the absolute X position is taken from the value point
                // stored by an earlier non-absolute render, converted back to a pixel.
                x = axisX.GetPixelX(eventMarker.m_valuePointBinded.X, false, null) - eventMarker.m_offset.m_iX;
              }
              else
              {
                x = eventMarker.m_dPosX + eventMarker.m_valueOffsetX - eventMarker.m_offset.m_iX + eventMarker.m_iColumn;
              }

              y = eventMarker.m_dPosY + eventMarker.m_valueOffsetY - eventMarker.m_offset.m_iY + eventMarker.m_iRow;
            }
            else
            {
              // In non-absolute mode, the marker's pixel position is converted back into axis
              // values and stored in m_valuePointBinded. The absolute, axis-bound branch above
              // reads that stored point. The first X and Y axes of the view stand in when no axis
              // is given.
              AxisX axisCurrent = axisX;
              if (axisCurrent == null) axisCurrent = m_viewXY.m_listXAxes != null ? m_viewXY.m_listXAxes[0] : null;
              AxisY axisYCurrent = eventMarker.axis_Y;
              if (axisYCurrent == null) axisYCurrent = m_viewXY.m_listYAxes != null ? m_viewXY.m_listYAxes[0] : null;
              double dX, dY;

              axisCurrent.GetValueAtPixel((int)x + eventMarker.m_iColumn, out dX, eventMarker.m_bClipInsideGraph);
              axisYCurrent.GetValueAtPixel(y, out dY);
              eventMarker.m_valuePointBinded = new PointDouble2D(dX, dY);
            }

            // The marker's pixel offset is applied last, after the value point has been stored
            // from the unshifted position.
            x = eventMarker.m_offset.m_iX + x;
            y = eventMarker.m_offset.m_iY + y;

            // Markers clipped inside the graph draw under the graph/clip intersection. Markers not
            // clipped to the X range draw under RectangleRD.Empty. All others draw under the entry
            // clip. In each case the entry clip is restored afterwards.
            if (eventMarker.m_bClipInsideGraph)
            {
              m_rd.SetClipRect(rectIntersection);

              //Draw other anchor shapes
              this.Render_ShapeAndLabel<PointShapeStyle>(
                x,
                y,
                eventMarker,
                eOffGraph,
                ref listBatchTextDrawClippedInsideGraph,
                eventMarker.m_bClipInsideXRange || eventMarker.m_bClipInsideGraph,
                false,
                graphSegment);

              m_rd.SetClipRect(rectClip);
            }
            else if (!eventMarker.m_bClipInsideXRange)
            {
              m_rd.SetClipRect(RectangleRD.Empty);

              //Draw other anchor shapes
              this.Render_ShapeAndLabel<PointShapeStyle>(
                x,
                y,
                eventMarker,
                eOffGraph,
                ref listBatchTextDrawNotClipped,
                eventMarker.m_bClipInsideXRange || eventMarker.m_bClipInsideGraph,
                false,
                graphSegment);

              m_rd.SetClipRect(rectClip);
            }
            else
            {
              m_rd.SetClipRect(rectClip);

              //Draw other anchor shapes
              this.Render_ShapeAndLabel<PointShapeStyle>(
                x,
                y,
                eventMarker,
                eOffGraph,
                ref listBatchTextDrawClippedInsideGraphAndXRange,
                eventMarker.m_bClipInsideXRange || eventMarker.m_bClipInsideGraph,
                false,
                graphSegment);
            }

            // Render_ShapeAndLabel has just filled either the on-screen or the off-graph highlight
            // rectangle. The matching rectangle's corner becomes the marker's highlighted screen
            // position.
            if (eOffGraph == 0)
            {
              eventMarker.m_iScreenPosXHighLighted = (int)eventMarker.m_rectOnScreenHighLight.X;
              eventMarker.m_iScreenPosYHighLighted = (int)eventMarker.m_rectOnScreenHighLight.Y;
            }
            else
            {
              eventMarker.m_iScreenPosXHighLighted = (int)eventMarker.m_rectHighLightOffGraph.X;
              eventMarker.m_iScreenPosYHighLighted = (int)eventMarker.m_rectHighLightOffGraph.Y;
            }
          }
        }
      }

      // Labels are drawn only after every shape, so text lies over the anchors. Each batch sets
      // its own clip, and the entry clip is back in force when this method returns.
      if (0 < listBatchTextDrawNotClipped.Count)
      {
        m_rd.SetClipRect(RectangleRD.Empty);
        m_rd.DrawRotatedStringBatch(listBatchTextDrawNotClipped, false);
        m_rd.SetClipRect(rectClip);
      }

      if (0 < listBatchTextDrawClippedInsideGraphAndXRange.Count)
      {
        m_rd.SetClipRect(rectClip);
        m_rd.DrawRotatedStringBatch(listBatchTextDrawClippedInsideGraphAndXRange, false);
      }
      if (0 < listBatchTextDrawClippedInsideGraph.Count)
      {
        m_rd.SetClipRect(rectIntersection);
        m_rd.DrawRotatedStringBatch(listBatchTextDrawClippedInsideGraph, false);
        m_rd.SetClipRect(rectClip);
      }
    }

    /// <summary>
    /// Renders the event markers attached to one series. It validates the series axes, picks the
    /// marker list and data source for the series type, computes each marker's pixel position, and
    /// then draws shapes and batched labels.
    /// </summary>
    private void Render_SeriesBehindAndEventInfo(double dValueXMinVisible, double dValueXMaxVisible, SeriesBaseXY series, int iAxisXPanning, int eOffGraph)
    {
      //Init Series
      if (!series.IsInitialized(m_viewXY))
      {
        series.Initialize(m_viewXY);
      }

      if (!m_viewXY.CheckSeriesYAxisExist(series))
      {
        // An axis index that does not exist in the view stops rendering with a ChartException.
        // This happens before any drawing or clip change.
        throw new ChartException(this, MessageType.InvalidAxisIndexForSeries, "series.m_iYAxisIndex", false);
      }
      if (!m_viewXY.CheckSeriesXAxisExist(series))
      {
        throw new ChartException(this, MessageType.InvalidAxisIndexForSeries, "series.m_iXAxisIndex", false);
      }
      if (series.axis_X == null || series.axis_Y == null)
      {
        return;
      }

      float ySegmentTop;
      float ySegmentHeight;
      // The Y axis's segment top and height are handed to the position calculation for every
      // marker of this series.
      series.axis_Y.GetGraphSegmentTopAndHeight(out ySegmentTop, out ySegmentHeight);
			
      // These two flags are passed by ref through every marker's position calculation. Any marker
      // can set them, and each leads to at most one message after the loop.
      bool b1 = false;
      bool b2 = false;
      List<BatchTextDrawItem> listBatchTextDrawNotClipped = new List<BatchTextDrawItem>();
      List<BatchTextDrawItem> listBatchTextDrawClipped = new List<BatchTextDrawItem>();
      // This list stays empty for series types not handled below, so nothing is drawn for them.
      // The data source fixedListHlcv stays null for subtypes that have no matching branch.
      IList<SeriesEventMarker> listSeriesEventMarkers = new List<SeriesEventMarker>();
	  LightningChart.FixedListHlcv fixedListHlcv = null;
	  bool bApproximatedData = false;
      if (series is PointLineSeriesBase)
      {
        PointLineSeriesBase temp = series as PointLineSeriesBase;
        if (temp.m_listSeriesEventMarkers != null)
        {
          listSeriesEventMarkers = temp.m_listSeriesEventMarkers;
        }

        if (series is HighLowSeriesBase)
        {
          // Each supported series type wraps its own stored data (high-low values, progressive
          // points, or block values) in the same FixedListHlcv type, so the position calculation
          // can read any of them the same way.
          fixedListHlcv = new LightningChart.FixedListHlcv((series as HighLowSeriesBase).m_FixedListHlcv);
        }
        else if (series is ProgressiveSingleLineSeriesBase)
        {
          fixedListHlcv = new LightningChart.FixedListHlcv((series as ProgressiveSingleLineSeriesBase).m_fixedListPoint);
        }
        bApproximatedData = temp.m_bApproximatedSessionOpen;
      }
      else if (series is BlockSeriesBase)
      {
        BlockSeriesBase temp = series as BlockSeriesBase;
        if (temp.m_listSeriesEventMarkers != null)
        {
          listSeriesEventMarkers = temp.m_listSeriesEventMarkers;
        }

        if (series is SampleDataBlockSeries || series is LiteLineSeries)
        {
          fixedListHlcv = new LightningChart.FixedListHlcv(temp.m_fixedListValue);
        }
        else if (series is LiteFreeformLineSeries)
        {
          fixedListHlcv = new LightningChart.FixedListHlcv(temp.m_fixedListValue);
        }
        // The approximated-data flag comes only from point-line and block series. For stock series
        // it stays false.
        bApproximatedData = temp.m_bApproximatedSessionOpen;
      }
      else if (series is StockSeries)
      {
        StockSeries temp = series as StockSeries;
        if (temp.m_listSeriesEventMarkers != null)
        {
          listSeriesEventMarkers = temp.m_listSeriesEventMarkers;
        }
        fixedListHlcv = new LightningChart.FixedListHlcv(temp.m_fixedListHlcv);
      }

      if (listSeriesEventMarkers.Count > 0)
      {
        RectangleRD rectClip = m_rd.GetClipRect();
        // These are starting values for the segment width, start X and start Y pixel. For example,
        // with rdxkc 800, rdxri 60 and rdxrk 20, the width is 720, xStart is 60 and yStartPixel is
        // 780. They are passed by ref and may be replaced by ComputeGraphWidthForEventMarkers.
        int iGraphSegmentWidth = rdxkc - rdxri - rdxrk;
        float xStart = rdxri;
        float yStartPixel = rdxkc - rdxrk;

        //Ensure that the series bound Axis is used
        AxisX axisXSeries = null;
        double dValueMinXForSeriesAxis = 0.0;
        double dValueMaxXForSeriesAxis = 0.0;
        double dGraphWidthPxForSeriesAxisX = 0.0;

        if (series.axis_X != axisXSeries) //Update to series axis only if it has changed
        {
          // Fills in the series' X axis and its value range and graph width in pixels. Every
          // marker's position calculation below uses these values.
          ComputeGraphWidthForEventMarkers(
            series,
            dValueXMinVisible, dValueXMaxVisible, 
            eOffGraph,
            ref iGraphSegmentWidth,
            ref xStart,
            ref yStartPixel,
            out axisXSeries,
            ref dValueMinXForSeriesAxis,
            ref dValueMaxXForSeriesAxis,
            out dGraphWidthPxForSeriesAxisX
            );
        }

        foreach (SeriesEventMarker seriesEventMarker in listSeriesEventMarkers)
        {
          if (seriesEventMarker != null)
          {
            bool bMarkerStartupProblem = false;
            // The series is bound to the marker before its position is calculated.
            seriesEventMarker.SetSeriesBoundBeforeRender(series);

            float x;
            float y;
            float eventMarkerRelativeYValue;
            // A false return skips the marker entirely. Nothing is drawn, and its highlighted
            // screen position keeps its previous value.
            if (seriesEventMarker.CalculateSeriesMarkerPosition(
              fixedListHlcv,
              m_viewXY,
              series,
              axisXSeries, 
              dValueXMinVisible, dValueXMaxVisible, 
              eOffGraph,
              iAxisXPanning,
              iGraphSegmentWidth, xStart, yStartPixel,
              ySegmentTop, ySegmentHeight,
              dGraphWidthPxForSeriesAxisX, dValueMinXForSeriesAxis, dValueMaxXForSeriesAxis,
              bApproximatedData,
              ref b1, ref b2, out bMarkerStartupProblem, out x, out y, out eventMarkerRelativeYValue))
            {

              //Draw other anchor shapes
              if (!seriesEventMarker.m_bClipInsideGraph)
              {
                // Unclipped markers draw with the clip set to RectangleRD.Empty and pass false for
                // bClipInside, which also skips the horizontal visibility test in
                // Render_ShapeAndLabel.
                m_rd.SetClipRect(RectangleRD.Empty);
                this.Render_ShapeAndLabel<SeriesMarkerPointShapeStyle>(
                  x,
                  y,
                  seriesEventMarker,
                  eOffGraph,
                  ref listBatchTextDrawNotClipped,
                  seriesEventMarker.m_bClipInsideGraph,
                  false);

                // When the calculation reports a startup problem, the shape and label are drawn a
                // second time at eventMarkerRelativeYValue, with the same X.
                if (bMarkerStartupProblem) //draw both messages
                {
                  this.Render_ShapeAndLabel<SeriesMarkerPointShapeStyle>(
                    x,
                    eventMarkerRelativeYValue,
                    seriesEventMarker,
                    eOffGraph,
                    ref listBatchTextDrawNotClipped,
                    seriesEventMarker.m_bClipInsideGraph,
                    false);
                }
              }
              else
              {
                // Clipped markers draw under the clip that was in force on entry to the marker
                // block.
                m_rd.SetClipRect(rectClip);
                this.Render_ShapeAndLabel<SeriesMarkerPointShapeStyle>(
                  x,
                  y,
                  seriesEventMarker,
                  eOffGraph,
                  ref listBatchTextDrawClipped,
                  seriesEventMarker.m_bClipInsideGraph,
                  false);
                if (bMarkerStartupProblem)
                {
                  this.Render_ShapeAndLabel<SeriesMarkerPointShapeStyle>(
                    x,
                    eventMarkerRelativeYValue,
                    seriesEventMarker,
                    eOffGraph,
                    ref listBatchTextDrawClipped,
                    seriesEventMarker.m_bClipInsideGraph,
                    false);
                }
              }

              // As for chart markers, the highlight rectangle that matches eOffGraph gives the
              // marker's highlighted screen position.
              if (eOffGraph == 0)
              {
                seriesEventMarker.m_iScreenPosXHighLighted = (int)seriesEventMarker.m_rectOnScreenHighLight.X;
                seriesEventMarker.m_iScreenPosYHighLighted = (int)seriesEventMarker.m_rectOnScreenHighLight.Y;
              }
              else
              {
                seriesEventMarker.m_iScreenPosXHighLighted = (int)seriesEventMarker.m_rectHighLightOffGraph.X;
                seriesEventMarker.m_iScreenPosYHighLighted = (int)seriesEventMarker.m_rectHighLightOffGraph.Y;
              }
            }
          }
        }

        // Each label batch is drawn under its clip, and its items are disposed once drawn. The
        // entry clip is then restored for whatever renders next.
        if (0 < listBatchTextDrawNotClipped.Count)
        {
          m_rd.SetClipRect(RectangleRD.Empty);
          m_rd.DrawRotatedStringBatch(listBatchTextDrawNotClipped, false);
          foreach (BatchTextDrawItem batchTextDrawItem in listBatchTextDrawNotClipped)
          {
            batchTextDrawItem.Dispose();
          }
        }
        if (0 < listBatchTextDrawClipped.Count)
        {
          m_rd.SetClipRect(rectClip);
          m_rd.DrawRotatedStringBatch(listBatchTextDrawClipped, false);
          foreach (BatchTextDrawItem batchTextDrawItem in listBatchTextDrawClipped)
          {
            batchTextDrawItem.Dispose();
          }
        }

        m_rd.SetClipRect(rectClip);

        // The flags are checked once after all markers, so each condition fires at most one
        // information message per series per call.
        if (b1)
        {
          FireMessage(MessageSeverity.Information, MessageType.InvalidSeriesResolverDataWithSeriesEventMarker, this, "", "", false, null);
        }

        if (b2)
        {
          FireMessage(MessageSeverity.Information, MessageType.SeriesIsNotTrackable, this, "", "", false, null);
        }
      }
    }

    /// <summary>
    /// Draws one marker's anchor shape at (x, y), updates its highlight rectangle and queues its
    /// label into listBatchTextDrawUsed, for any marker type built on EventMarkerCommonBase. The
    /// anchor position is rounded to whole pixels for the shape, while the label and rectangles use
    /// the float position.
    /// </summary>
    private void Render_ShapeAndLabel<d>(float x, float y, Arction.Wpf.ChartingMVVM.EventMarkers.EventMarkerCommonBase<d> obj, int eOffGraph, 
      ref List<BatchTextDrawItem> listBatchTextDrawUsed, 
      bool bClipInside, 
      bool bDrawAside, 
      GraphSegment graphSegment = null) where d : ChartNode
    {
      // An invalid coordinate ends the call before any state on the marker is touched.
      if (ChartTools.IsFloatInvalid(x) || ChartTools.IsFloatInvalid(y))
      {
        return;
      }

      PointShapeStyleBase anchorShape = obj.m_style;
      float thickness = (float)anchorShape.m_iBorderWidth;
      m_rd.EnableAntiAlias(anchorShape.m_bAntiAlias);
      Shape eShape = anchorShape.m_shape;

      // With bClipInside set, the shape is drawn only if some part of its width lies between the
      // left margin and rdxkc minus the right margin. For example, with width 10 and left margin
      // 60, x = 55 passes (55+5 = 60) and x = 54 does not. The highlight rectangle and label below
      // are handled either way.
      if (!bClipInside || x + anchorShape.m_iWidth / 2.0 >= m_viewXY.m_iMarginLeft && x - anchorShape.m_iWidth / 2.0 <= rdxkc - m_viewXY.m_iMarginRight)
      { //point is visible from horizontal axis perspective

        if (eShape == Shape.Bitmap)
        {
          // The bitmap texture is created only when there is none or it has been disposed, and
          // only if the style has an inner colour texture. Its index is cached on the marker for
          // later renders.
          if (obj.m_iAnchorPointImageIndex < 0 || m_rd.IsTextureDisposed(obj.m_iAnchorPointImageIndex))
          {
            if (anchorShape.m_objInnerColorTexture != null)
            {
              obj.m_iAnchorPointImageIndex = m_rd.CreateTexture(anchorShape.m_objInnerColorTexture, anchorShape.m_texture);
            }
          }
        }

        int iX = MathRoutines.RoundToInt(x);
        int iY = MathRoutines.RoundToInt(y);

        // For a highlighted marker, the style's five colours are blended halfway toward the blink
        // colour for this one draw, then restored. The cached draw data is rebuilt with the
        // original colours, so both the shared style and the draw data are left un-highlighted.
        if (obj.IsHighlighted())
        {
          ColorRD col1 = anchorShape.m_color1;
          ColorRD col2 = anchorShape.m_color2;
          ColorRD col3 = anchorShape.m_color3;
          ColorRD colBorder = anchorShape.m_colorBorder;
          ColorRD colBit = anchorShape.m_colorBitmapTint;
          ColorRD blinkColor = DefaultColors.Pink.ToARGB();
          // In Blink mode the blend colour comes from rdxjh instead of the default pink, and rdxjz
          // is incremented on each such draw.
          if (obj.m_mouseHighlight == Highlight.Blink)
          {
            rdxjz++;
            blinkColor = rdxjh;
          }
          anchorShape.m_color1 = anchorShape.m_color1.CalculateGradient(blinkColor, 50);
          anchorShape.m_color2 = anchorShape.m_color2.CalculateGradient(blinkColor, 50);
          anchorShape.m_color3 = anchorShape.m_color3.CalculateGradient(blinkColor, 50);
          anchorShape.m_colorBorder = anchorShape.m_colorBorder.CalculateGradient(blinkColor, 50);
          anchorShape.m_colorBitmapTint = anchorShape.m_colorBitmapTint.CalculateGradient(blinkColor, 50);
          PointShapeData pointShapeData = anchorShape.ToPointShapeData(eShape, obj.m_iAnchorPointImageIndex);
          m_rd.UpdatePointShapeDrawData(ref obj.m_anchorShapeDrawData, iX, iY, pointShapeData);
          obj.m_iAnchorPositionPxX = iX;
          obj.m_iAnchorPositionPxY = iY;
          //draw sub elements if highlighted
          if ((object)obj is SeriesEventMarker)
          {
            this.RenderEventMarkerSubShapes((object)obj as SeriesEventMarker, anchorShape, obj.axis_Y, iX);
          }
          if (obj.m_anchorShapeDrawData != null)
          {
            if (eShape == Shape.Bitmap)
            {
              // Bitmap anchors are sampled with linear minification and magnification and no mip
              // filtering. Texture slot 0 is cleared after the draw so later draws do not inherit
              // the texture.
              m_rd.SetSamplerState(0, SamplerState.MinFilter, TextureFilter.Linear);
              m_rd.SetSamplerState(0, SamplerState.MagFilter, TextureFilter.Linear);
              m_rd.SetSamplerState(0, SamplerState.MipFilter, TextureFilter.None);
            }

            m_rd.DrawWithDrawData(obj.m_anchorShapeDrawData);

            if (eShape == Shape.Bitmap)
            {
              m_rd.SetTexture(0, -1);
            }
          }
          anchorShape.m_color1 = col1;
          anchorShape.m_color2 = col2;
          anchorShape.m_color3 = col3;
          anchorShape.m_colorBorder = colBorder;
          anchorShape.m_colorBitmapTint = colBit;
          pointShapeData.color1 = col1.ToArgb();
          pointShapeData.color2 = col2.ToArgb();
          pointShapeData.color3 = col3.ToArgb();
          pointShapeData.colorBorder = colBorder.ToArgb();
          pointShapeData.colorBitmapTint = colBit.ToArgb();
          m_rd.UpdatePointShapeDrawData(ref obj.m_anchorShapeDrawData, iX, iY, pointShapeData);
        }
        else
        {
          // In the normal path, draw data is rebuilt only when none exists, its vertices are
          // marked dirty, or the rounded pixel position has moved. Otherwise the cached draw data
          // is drawn unchanged.
          if ((obj.m_anchorShapeDrawData == null || obj.m_anchorShapeDrawData.VertexDataDirty || obj.m_iAnchorPositionPxX != iX || obj.m_iAnchorPositionPxY != iY))
          {
            PointShapeData pointShapeData = anchorShape.ToPointShapeData(eShape, obj.m_iAnchorPointImageIndex);
            // If the style-derived data equals the stored previous data and draw data exists, the
            // update is flagged OnlyPositionChanged and carries the previous anchor pixel, while
            // the new pixel goes in as separate arguments.
            if (pointShapeData.Equals(obj.m_pointShapeDataPrevious) && obj.m_anchorShapeDrawData != null)
            {
              pointShapeData.OnlyPositionChanged = true;
              pointShapeData.position2D.X = obj.m_iAnchorPositionPxX;
              pointShapeData.position2D.Y = obj.m_iAnchorPositionPxY;
            }
            else
            {
              pointShapeData.position2D.X = iX;
              pointShapeData.position2D.Y = iY;
            }

            m_rd.UpdatePointShapeDrawData(ref obj.m_anchorShapeDrawData, iX, iY, pointShapeData);
            obj.m_iAnchorPositionPxX = iX;
            obj.m_iAnchorPositionPxY = iY;
            // The stored previous data records the new pixel position, which the next call
            // compares against.
            obj.m_pointShapeDataPrevious = pointShapeData;

            obj.m_pointShapeDataPrevious.position2D.X = iX;
            obj.m_pointShapeDataPrevious.position2D.Y = iY;
          }

          if ((object)obj is SeriesEventMarker)
          {
            this.RenderEventMarkerSubShapes((object)obj as SeriesEventMarker, anchorShape, obj.axis_Y, iX);
          }
          if (obj.m_anchorShapeDrawData != null)
          {
            if (eShape == Shape.Bitmap)
            {
              m_rd.SetSamplerState(0, SamplerState.MinFilter, TextureFilter.Linear);
              m_rd.SetSamplerState(0, SamplerState.MagFilter, TextureFilter.Linear);
              m_rd.SetSamplerState(0, SamplerState.MipFilter, TextureFilter.None);
            }

            m_rd.DrawWithDrawData(obj.m_anchorShapeDrawData);

            if (eShape == Shape.Bitmap)
            {
              m_rd.SetTexture(0, -1);
            }
          }
        }
      }

      // Flag shapes have their highlight rectangle and label shifted right by half the width plus
      // half the border, and up by half the height. For example, width 20, height 16, border 2,
      // highlight offset 3 at (100, 200) gives a flag rectangle of (98, 181, 26, 22), against (87,
      // 189, 26, 22) for other shapes.
      int offsetY = -(int)(anchorShape.m_iHeight / 2.0);
      int offsetX = (int)(anchorShape.m_iWidth / 2.0 + thickness / 2);
      float fHighlightOffset = (float)anchorShape.m_iHighlightOffset;
      RectangleRD rect;
      if (eShape == Shape.Flag || eShape == Shape.FlagLightning)
      {
        rect = new RectangleRD(
          (float)(x + offsetX - anchorShape.m_iWidth / 2.0 - fHighlightOffset),
          (float)(y + offsetY - anchorShape.m_iHeight / 2.0 - fHighlightOffset),
          anchorShape.m_iWidth + 2f * fHighlightOffset,
          anchorShape.m_iHeight + 2f * fHighlightOffset);
      }
      else
      {
        rect = new RectangleRD(
          (float)(x - anchorShape.m_iWidth / 2.0 - fHighlightOffset),
          (float)(y - anchorShape.m_iHeight / 2.0 - fHighlightOffset),
          anchorShape.m_iWidth + 2f * fHighlightOffset,
          anchorShape.m_iHeight + 2f * fHighlightOffset);
      }


      // An off-graph pass (eOffGraph 1) fills the off-graph rectangle. Otherwise, when a segment
      // is given, the on-screen rectangle is replaced only if the new one touches the segment's
      // clip, and it keeps its old value if not.
      if (eOffGraph == 1)
      {
        obj.m_rectHighLightOffGraph = rect;
      }
      else if (graphSegment != null)
      { //must intersect
        if (rect.IntersectsWith(graphSegment.m_rectClip))
        {
          obj.m_rectOnScreenHighLight = rect;
        }
      }
      else
      {
        obj.m_rectOnScreenHighLight = rect;
      }

      //Draw series marker's label
      if (obj.m_label != null && obj.m_label.m_bVisible)
      {
        // By default the label is centred vertically on the anchor and Near-aligned horizontally
        // at the anchor X. Top and Bottom move it half the shape height plus m_iDistance away, and
        // Left and Right do the same with half the width. For example, height 16, distance 5 and y
        // 200 with Bottom give yLabel 213. Each offset value is truncated to an int.
        Alignment alignVert = Alignment.Center;
        Alignment alignHoriz = Alignment.Near;
        float xLabel = x;
        float yLabel = y;
        float iDistance = obj.m_label.m_iDistance;
        if (obj.m_label.m_enumVertAlign == AlignmentVertical.Bottom)
        {
          alignVert = Alignment.Far;
          yLabel = (int)(y + anchorShape.m_iHeight / 2.0 + iDistance);
        }
        else if (obj.m_label.m_enumVertAlign == AlignmentVertical.Center)
        {
          alignVert = Alignment.Center;
        }
        else if (obj.m_label.m_enumVertAlign == AlignmentVertical.Top)
        {
          alignVert = Alignment.Near;
          yLabel = (int)(y - anchorShape.m_iHeight / 2.0 - iDistance);
        }

        if (obj.m_label.m_enumHorizAlign == AlignmentHorizontal.Left)
        {
          alignHoriz = Alignment.Near;
          xLabel = (int)(x - anchorShape.m_iWidth / 2.0 - iDistance);
        }
        else if (obj.m_label.m_enumHorizAlign == AlignmentHorizontal.Center)
        {
          alignHoriz = Alignment.Center;
        }
        else if (obj.m_label.m_enumHorizAlign == AlignmentHorizontal.Right)
        {
          alignHoriz = Alignment.Far;
          xLabel = (int)(x + anchorShape.m_iWidth / 2.0 + iDistance);
        }

        if (eShape == Shape.Flag || eShape == Shape.FlagLightning)
        {
          offsetY = -(int)(anchorShape.m_iHeight / 2.0);
          offsetX = (int)(anchorShape.m_iWidth / 2.0 + thickness / 2);
          yLabel = yLabel + offsetY;
          xLabel = xLabel + offsetX;
        }

        BatchTextDrawItem textDrawItem = new BatchTextDrawItem(
          obj,
          null,
          obj.m_label.m_strTitleText,
          new PointFloat(xLabel, yLabel),
          obj.m_label.m_font,
          obj.m_label.m_textFill,
          alignHoriz,
          alignVert,
          obj.m_label.m_dAngle,
          ref obj.m_label.m_rectFTextMeasured);

        // Shadow items are added ahead of the main text item, so they come before it in the batch.
        if (obj.m_label.m_shadow != null)
        {
          listBatchTextDrawUsed.AddRange(obj.m_label.m_shadow.ConfigureShadowLabels(textDrawItem));
        }

        listBatchTextDrawUsed.Add(textDrawItem);

        // The text size is measured once through rdxnq and cached on the label while it stays
        // non-empty. It sizes the border rectangle below.
        if (obj.m_label.m_rectFTextMeasured == RectangleRD.Empty)
        {
          obj.m_label.m_rectFTextMeasured = rdxnq(obj.m_label.m_strTitleText, obj.m_label.m_font);
        }
        textDrawItem.m_rectFTextMeasured = obj.m_label.m_rectFTextMeasured;
        PointFloat rotatedPoint = GetRotatedPointForBorderCalculation(textDrawItem, rdxnq);
        // The border is centred on the rotated point. For example, a 40 by 12 measurement at (150,
        // 90) gives (130, 84, 40, 12). Render_Background then rotates it by the label angle about
        // its centre.
        RectangleRD rectLabelBorder = new RectangleRD(
          rotatedPoint.X - obj.m_label.m_rectFTextMeasured.Width / 2,
          rotatedPoint.Y - obj.m_label.m_rectFTextMeasured.Height / 2,
          obj.m_label.m_rectFTextMeasured.Width,
          obj.m_label.m_rectFTextMeasured.Height);

        Render_Background(
          rectLabelBorder,
          new PointFloat(0.5f, 0.5f),
          obj.m_label.m_fill,
          false,
          RectangleRD.Empty,
          obj.m_label.m_dAngle,
          obj.m_label.m_border.m_style,
          (float)obj.m_label.m_border.m_dWidth,
          obj.m_label.m_border.m_ColorBorder,
          obj.m_label.m_border.m_ColorBorder2,
          bDrawAside);

        // The border rectangle is truncated to ints and stored as the label's on-screen rectangle
        // before listeners are called.
        obj.m_label.m_rectOnScreen.X = (int)rectLabelBorder.X;
        obj.m_label.m_rectOnScreen.Y = (int)rectLabelBorder.Y;
        obj.m_label.m_rectOnScreen.Width = (int)rectLabelBorder.Width;
        obj.m_label.m_rectOnScreen.Height = (int)rectLabelBorder.Height;
        obj.m_label.CallListener();
      }
    }

    /// <summary>
    /// Draws the cursor line of a series event marker at the anchor's pixel X, when one is attached
    /// and a Y axis is given.
    /// </summary>
    private void RenderEventMarkerSubShapes(SeriesEventMarker obj, PointShapeStyleBase anchorShape, AxisY axisYParent, int iAnchorPositionX)
    {
      // The drawing index is reset to -1000 on every call and replaced by the anchor X only when
      // the line is drawn.
      obj.m_iDataPointLineDrawingIndex = -1000;
      if (axisYParent != null)
      {
        if (obj.DataPointCursorLineAttached())
        {
          obj.m_iDataPointLineDrawingIndex = iAnchorPositionX;
          float yValuePos;
          float height;
          int[] highlightDist;
          PointFloat[] pointsArray = this.CreateAndInitializeEventMarkerSubLine(anchorShape, axisYParent, iAnchorPositionX, out yValuePos, out height, out highlightDist);
          // A single highlight distance uses the overload that takes one value. Any other array,
          // including null, goes to the overload that takes the array.
          if (highlightDist != null && highlightDist.Length == 1)
          {
            m_rd.MakeLineDrawData(ref obj.m_DataPointLineDrawingData, pointsArray,
              true, 1f, LinePattern.Solid, 1, LineAntialias.None, highlightDist[0], LineJointMitering.Square, false, false);
          }
          else
          {
            m_rd.MakeLineDrawData(pointsArray,
              true, 1f, LinePattern.Solid, 1, LineAntialias.None, 0, LineJointMitering.Square, false, false, highlightDist, ref obj.m_DataPointLineDrawingData);
          }
          RectangleRD axisYRec = m_rd.GetClipRect();
          // The line is clipped to the Y range from the sub-line setup and to the graph width
          // inset by one pixel on each side. When the X axis has a graph segment, that segment's
          // clip supplies the horizontal extent instead. The previous clip is restored after
          // drawing.
          RectangleRD tempRect = new RectangleRD(rdxri + 1, yValuePos, rdxkc - rdxri - rdxrk - 2, height);
          if (obj.axis_X != null && obj.axis_X.graphSegmentRectangle != null)
          {
            tempRect.X = obj.axis_X.graphSegmentRectangle.m_rectClip.Left;
            tempRect.Width = obj.axis_X.graphSegmentRectangle.m_rectClip.Width;
          }
          m_rd.SetClipRect(tempRect);
          m_rd.DrawWithDrawData(obj.m_DataPointLineDrawingData);
          m_rd.SetClipRect(axisYRec);
        }
      }
    }

    #endregion

    #region Legend box

    /// <summary>
    /// Renders every legend box of the XY view, but only when at least one of them is visible.
    /// </summary>
    internal void Render_LegendBoxes()
    {
      if (m_viewXY.m_listLegendBoxes == null || m_viewXY.m_listLegendBoxes.Count < 1)
      {
        return;
      }

      bool bLegendBoxExist = false;
      if (m_viewXY.m_listLegendBoxes != null)
      {
        foreach (LegendBoxXY legendBox in m_viewXY.m_listLegendBoxes)
        {
          if (legendBox.m_bVisible)
          {
            bLegendBoxExist = true;
            break;
          }
        }
      }

      if (!bLegendBoxExist)
      {
        return;
      }

      // rect_Graph is saved before the boundary update and the per-box renders. If any of them
      // changes it, the saved rectangle is put back and its rectangle rebuilt through
      // MakeRectangle into rdxqx.
      RectangleRD rectGraphUpdated = m_viewXY.rect_Graph;

      m_rd.EnableAntiAlias(false);

      // Legend box boundaries are updated once, before any box is rendered.
      LegendBoxBoundaryUpdate();


   
      // Every box is passed to LegendBoxRender by index, visible or not.
      for (int i = 0; i < m_viewXY.m_listLegendBoxes.Count; i++)
      { 
        LegendBoxRender(i);
      }

      if (rectGraphUpdated != m_viewXY.rect_Graph)
      {
        m_viewXY.rect_Graph = rectGraphUpdated;
        m_rd.MakeRectangle(m_viewXY.rect_Graph, 0, ColorRD.White, ColorRD.White, ref rdxqx);
      }

      // The method ends with the clip set to RectangleRD.Empty rather than restored to its
      // previous value.
      m_rd.SetClipRect(RectangleRD.Empty);
    }
    #endregion
	}
}
