/*
 * Draws the annotations bound to one X axis as a single batch of rotated text, and builds triangle
 * geometry that covers a series' clip areas. DrawAnnotationsOfAxis filters the view's annotation
 * list by axis, visibility and two layering flags. It gathers text items from grouped annotations
 * into rdxrf and records each drawn annotation once in rdxqw. CreateClipAreasDrawData turns each
 * clip area's begin and end values into pixel spans, widens them by the area's margin, clamps them
 * with ClampToClipRange and emits two triangles per non-empty span.
 */
using Arction.DirectX;
using Arction.RenderingDefinitions;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel.Composition.Hosting;
using System.Windows;
using System.Windows.Controls;

#nullable disable
namespace Arction.Wpf.ChartingMVVM;

public sealed partial class LightningChart : ContentControl, IWeakEventListener, IChartNode, IChartNodeInt, IDisposable
{
    /// <summary>
    /// rdxrf is cleared first, so the batch sent to DrawRotatedStringBatch holds only this call's
    /// items; rdxqw is not cleared here, and the Contains check keeps an annotation from being
    /// added to it twice.
    /// </summary>
    private void DrawAnnotationsOfAxis(Axes.AxisX axisX, double xMin, double xMax, int pixelStart, int pixelEnd, RectangleRD graphArea, bool renderBehindAxes, bool behind, ryecr context = null)
    {
      this.rdxrf.Clear();
      foreach (Annotations.AnnotationXY annotation in this.m_viewXY.m_listAnnotations)
      {
        if (annotation == null)
          continue;
        // yspxo runs on every non-null annotation, including those the filter below then skips.
        annotation.yspxo(this.m_viewXY);
        // Both layering flags must match exactly; with behind true and renderBehindAxes false,
        // only annotations with m_bBehind true and m_bRenderBehindAxes false pass.
        if (annotation.m_bVisible && annotation.xmiaq == axisX && (annotation.m_bBehind == behind && annotation.m_bRenderBehindAxes == renderBehindAxes))
        {
          // xmjto is emptied before csmfv runs, so only items from this pass are batched when
          // m_bLayerGrouping is set and csmfv returns a non-empty rectangle.
          annotation.xmjto.Clear();
          if (this.csmfv(xMin, xMax, pixelStart, pixelEnd, graphArea, annotation, context) != RectangleRD.Empty)
          {
            if (annotation.m_bLayerGrouping)
              this.rdxrf.AddRange((IEnumerable<BatchTextDrawItem>) annotation.xmjto);
            if (!this.rdxqw.Contains(annotation))
              this.rdxqw.Add(annotation);
          }
        }
      }
      this.m_rd.DrawRotatedStringBatch(this.rdxrf, false);
    }

    /// <summary>
    /// Returns null when the series has no clip areas, lacks either axis, or has no Y areas and no
    /// X area survives the range filter.
    /// </summary>
    private RenderingEngine.DrawData CreateClipAreasDrawData(SeriesXY.SeriesBaseXY series, double xMin, double xMax, float yStart, float yEnd)
    {
      series.eyyjx();
      ClipArea[] clipAreas = series.xmiyn;
      if (clipAreas == null || series.xmiaq == null || series.xmiar == null)
        return null;
      int areaCount = clipAreas.Length;
      if (areaCount == 0)
        return null;
      double[] xValues = new double[areaCount * 2];
      int[] xMargins = new int[areaCount * 2];
      double[] yValues = new double[areaCount * 2];
      int[] yMargins = new int[areaCount * 2];
      int xCount = 0;
      int yCount = 0;
      // Band edges lie one pixel beyond each side of xmigl, so X bands reach past its top and
      // bottom and Y bands past its left and right.
      float top = this.m_viewXY.xmigl.Top - 1f;
      float bottom = this.m_viewXY.xmigl.Bottom + 1f;
      float left = this.m_viewXY.xmigl.Left - 1f;
      float right = this.m_viewXY.xmigl.Right + 1f;
      for (int areaIndex = 0; areaIndex < areaCount; ++areaIndex)
      {
        double begin = clipAreas[areaIndex].Begin;
        double end = clipAreas[areaIndex].End;
        ClipDirection clipDirection = clipAreas[areaIndex].ClipDirection;
        int marginPixels = clipAreas[areaIndex].MarginPixels;
        if (clipDirection == ClipDirection.X)
        {
          // An X area is dropped only when both ends lie on the same side outside xMin..xMax; 5 to
          // 50 against a range of 10 to 20 is kept. Y areas are not range-filtered.
          if (!(begin < xMin && end < xMin) && !(begin > xMax && end > xMax))
          {
            xMargins[xCount] = marginPixels;
            xValues[xCount++] = begin;
            xMargins[xCount] = marginPixels;
            xValues[xCount++] = end;
          }
        }
        else if (clipDirection == ClipDirection.Y)
        {
          yMargins[yCount] = marginPixels;
          yValues[yCount++] = begin;
          yMargins[yCount] = marginPixels;
          yValues[yCount++] = end;
        }
      }
      // Each kept begin/end pair needs six vertices (two triangles), so 3 pairs give 18 points.
      PointFloat[] points = new PointFloat[(xCount + yCount) / 2 * 6];
      int pointIndex = 0;
      if (xCount > 0)
      {
        // Trimming to the filled length makes fpfkz convert only the kept values.
        if (xCount != areaCount * 2)
        {
          Array.Resize<double>(ref xValues, xCount);
          Array.Resize<int>(ref xMargins, xCount);
        }
        float[] xCoords = series.xmiaq.fpfkz(xValues, xMin, xMax);
        for (int i = 0; i < xCount; i += 2)
        {
          float margin = xMargins[i];
          float low;
          float high;
          // Pixel order may run opposite to value order, so the smaller pixel becomes low; coords
          // 120 and 80 with margin 4 give low 76 and high 124.
          if (xCoords[i] < xCoords[i + 1])
          {
            low = xCoords[i] - margin;
            high = xCoords[i + 1] + margin;
          }
          else
          {
            low = xCoords[i + 1] - margin;
            high = xCoords[i] + margin;
          }
          this.ClampToClipRange(ref low, ref high);
          // Skips a span that collapses when both ends clamp to the same limit.
          if (high > low)
          {
            // The triangles are (low,top),(high,top),(high,bottom) and
            // (low,top),(high,bottom),(low,bottom).
            points[pointIndex].X = low;
            points[pointIndex++].Y = top;
            points[pointIndex].X = high;
            points[pointIndex++].Y = top;
            points[pointIndex].X = high;
            points[pointIndex++].Y = bottom;
            points[pointIndex].X = low;
            points[pointIndex++].Y = top;
            points[pointIndex].X = high;
            points[pointIndex++].Y = bottom;
            points[pointIndex].X = low;
            points[pointIndex++].Y = bottom;
          }
        }
      }
      if (yCount > 0)
      {
        if (yCount != areaCount * 2)
        {
          Array.Resize<double>(ref yValues, yCount);
          Array.Resize<int>(ref yMargins, yCount);
        }
        // kwhvp maps the Y values over yStart..yEnd; ordering, margin and clamping then follow the
        // X branch.
        float[] yCoords = series.xmiar.kwhvp(yValues, yStart, yEnd, false);
        for (int i = 0; i < yCount; i += 2)
        {
          float margin = yMargins[i];
          float low;
          float high;
          if (yCoords[i] < yCoords[i + 1])
          {
            low = yCoords[i] - margin;
            high = yCoords[i + 1] + margin;
          }
          else
          {
            low = yCoords[i + 1] - margin;
            high = yCoords[i] + margin;
          }
          this.ClampToClipRange(ref low, ref high);
          if (high > low)
          {
            points[pointIndex].X = left;
            points[pointIndex++].Y = low;
            points[pointIndex].X = right;
            points[pointIndex++].Y = low;
            points[pointIndex].X = right;
            points[pointIndex++].Y = high;
            points[pointIndex].X = left;
            points[pointIndex++].Y = low;
            points[pointIndex].X = right;
            points[pointIndex++].Y = high;
            points[pointIndex].X = left;
            points[pointIndex++].Y = high;
          }
        }
      }
      if (points.Length == 0)
        return null;
      RenderingEngine.DrawData drawData = null;
      this.m_rd.MakeTriangleDrawData(ref drawData, points, -1, true);
      return drawData;
    }

    /// <summary>
    /// Each end is clamped on its own to MIN_COORDINATE_ON_CLIP..MAX_COORDINATE_ON_CLIP, and start
    /// and end are never swapped.
    /// </summary>
    private void ClampToClipRange(ref float start, ref float end)
    {
      if (start < MIN_COORDINATE_ON_CLIP)
        start = MIN_COORDINATE_ON_CLIP;
      if (start > MAX_COORDINATE_ON_CLIP)
        start = MAX_COORDINATE_ON_CLIP;
      if (end < MIN_COORDINATE_ON_CLIP)
        end = MIN_COORDINATE_ON_CLIP;
      if (end > MAX_COORDINATE_ON_CLIP)
        end = MAX_COORDINATE_ON_CLIP;
    }
}
