/*
 * Handles pinch zooming and a few other zoom helpers for the XY view. ZoomByMultiTouch picks the
 * target axes: the axes found under both touch points, or else every zoom-enabled axis. It seeds
 * each axis's pending range qqgrd/qqgre from its current range and records the gesture's start
 * points once. Each axis then computes a new pending range from the start points and the current
 * points. Next it raises a before-zooming event and, unless that event is cancelled, calls lfmxs
 * and raises a zoomed event. The flags qqfks and qqfkt stay set between calls until EndTouchZoom
 * clears them, so EndTouchZoom must run when a gesture ends.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Arction.RenderingDefinitions;
using Arction.WinForms.Charting.Axes;
using LightningChart;

namespace Arction.WinForms.Charting.Views.ViewXY
{
  public partial class ViewXY : View2D
  {
    /// <summary>
    /// Puts a pan-enabled axis back to the range held in qqgrf/qqgrg, and skips SetRange when the
    /// current range already matches.
    /// </summary>
    private void RestorePanRange(AxisXYBase axis)
    {
      if (axis.m_bPanningEnabled)
      {
        if (axis.m_dMinimum == axis.qqgrf && axis.m_dMaximum == axis.qqgrg)
          return;
        axis.SetRange(axis.qqgrf, axis.qqgrg);
      }
    }

    /// <summary>
    /// Does nothing unless qqfed.xcxeb(false) is true. The qqflf flag is cleared only when a zoomed
    /// handler sets CancelRendering. If qqflf is set, this calls khris(true). Otherwise it
    /// decrements dsvco and moves dsvbe from onyam.poogs to onyam.poogr, but only when dsvbe holds
    /// poogs.
    /// </summary>
    private void FinishZoomUpdate()
    {
      if (qqfed.xcxeb(false))
      {
        if (qqflf)
          qqfed.khris(true);
        else
        {
          qqfed.dsvco--;
          if (qqfed.dsvbe != onyam.poogs)
            return;
          qqfed.dsvbe = onyam.poogr;
        }
      }
    }

    internal void ZoomByMultiTouch(PointFloat point1, PointFloat point2, double angle)
    {
      if (!m_zoomPanOptions.m_bMultiTouchZoomEnabled)
        return;
      // Axes are hit-tested only while neither start point set is recorded, so the axis touched at
      // the start of the gesture stays the target even if the fingers move off it.
      if (!qqfks && !qqfkt)
        FindAxesUnderTouchPoints(point1, point2, ref qqfkq, ref qqfkr);
      List<AxisX> xAxes = new List<AxisX>(m_listXAxes != null ? m_listXAxes.Count : 0);
      List<AxisY> yAxes;
      MultiTouchZoomDirection direction;
      // A touched X axis becomes the only X target, even if its zooming is disabled. A touched Y
      // axis alone leaves no X targets. If nothing was touched, every zoom-enabled X axis is a
      // target.
      if (qqfkr != null)
        xAxes.Add(qqfkr);
      else if (qqfkq == null)
      {
        foreach (AxisX axisX in (IEnumerable<AxisX>) m_listXAxes ?? (IEnumerable<AxisX>) eexec<AxisX>.nrgys)
        {
          if (axisX.m_bZoomingEnabled)
            xAxes.Add(axisX);
        }
      }
      yAxes = new List<AxisY>(m_listYAxes != null ? m_listYAxes.Count : 0);
      // Mirrors the X selection: a touched Y axis is the only Y target, a touched X axis alone
      // leaves no Y targets, and otherwise every zoom-enabled Y axis is a target.
      if (qqfkq != null)
        yAxes.Add(qqfkq);
      else if (qqfkr == null)
      {
        foreach (AxisY axisY in (IEnumerable<AxisY>) m_listYAxes ?? (IEnumerable<AxisY>) eexec<AxisY>.nrgys)
        {
          if (axisY.m_bZoomingEnabled)
            yAxes.Add(axisY);
        }
      }
      // With no touched axis, both points must lie over the graph area after being divided by
      // dsvbr/dsvbs. For example, with both factors at 2, a touch at (300, 200) is tested at (150,
      // 100). The method also returns when there are no targets. Both returns come before dsvco is
      // incremented.
      if (qqfkr == null && qqfkq == null && (!IsPositionOverGraphArea((int) (point1.X / qqfed.dsvbr), (int) (point1.Y / qqfed.dsvbs)) || !IsPositionOverGraphArea((int) (point2.X / qqfed.dsvbr), (int) (point2.Y / qqfed.dsvbs))) || xAxes.Count < 1 && yAxes.Count < 1)
        return;
      // Seeds each pending range with the current range. Axes that the chosen direction never
      // recomputes then report no change in RaiseBeforeZooming.
      ResetNewRanges(xAxes, yAxes);
      direction = m_zoomPanOptions.m_multiTouchZoomDirection;
      // dsvco is incremented here and decremented at the end, both under the dsvbf lock. No return
      // statement lies between the two.
      lock (qqfed.dsvbf)
        ++qqfed.dsvco;
      qqfle = false;
      qqflf = true;
      // XAxis direction: only X axes get new pending ranges, computed by mhwqe from the start
      // points qqfkm/qqfkn and the current points.
      if (direction == MultiTouchZoomDirection.XAxis)
      {
        if (!qqfks)
          BeginXAxesTouchZoom(ref point1, ref point2, xAxes);
        foreach (AxisX axisX in xAxes)
          axisX.mhwqe(qqfkm, qqfkn, point1, point2);
      }
      else
      {
        IList<AxisY> zoomYAxes;
        if (direction == MultiTouchZoomDirection.YAxis)
        {
          if (!qqfkt)
            BeginYAxesTouchZoom(ref point1, ref point2, yAxes);
          zoomYAxes = yAxes ?? (IList<AxisY>) eexec<AxisY>.nrgys;
          foreach (AxisY axisY in (IEnumerable<AxisY>) zoomYAxes)
            axisY.egjfs(qqfko, qqfkp, point1, point2);
        }
        else if (direction == MultiTouchZoomDirection.Free)
        {
          // Free zoom in stacked or segmented layouts. Here every Y axis of the view is scanned,
          // not just yAxes. Only zoom-enabled axes whose segment contains point1.Y are zoomed. The
          // rest get their pending range reset so they report no change.
          if (m_axisLayout.m_YAxesLayout == YAxesLayout.Stacked || m_axisLayout.m_YAxesLayout == YAxesLayout.Segmented)
          {
            if (!qqfks)
              BeginXAxesTouchZoom(ref point1, ref point2, xAxes);
            foreach (AxisX axisX in (IEnumerable<AxisX>) xAxes)
              axisX.mhwqe(qqfkm, qqfkn, point1, point2);
            if (!qqfkt)
              BeginYAxesTouchZoom(ref point1, ref point2, yAxes);
            float top = point1.Y;
            foreach (AxisY axisY in (IEnumerable<AxisY>) m_listYAxes ?? (IEnumerable<AxisY>) eexec<AxisY>.nrgys)
            {
              if (axisY.m_bZoomingEnabled)
              {
                axisY.GetGraphSegmentTopAndHeight(out float segmentTop, out float segmentHeight);
                // The test is inclusive at both ends. For a segment with top 100 and height 50, a
                // point1.Y of 100 or 150 is inside and 151 is outside.
                if (segmentTop <= top && top <= segmentTop + segmentHeight)
                  axisY.egjfs(qqfko, qqfkp, point1, point2);
                else
                {
                  axisY.qqgrd = axisY.m_dMinimum;
                  axisY.qqgre = axisY.m_dMaximum;
                }
              }
            }
          }
          else
          {
            // Layered Free zoom records both start point sets first, then zooms every X and Y
            // target.
            if (!qqfks)
              BeginXAxesTouchZoom(ref point1, ref point2, xAxes);
            if (!qqfkt)
              BeginYAxesTouchZoom(ref point1, ref point2, yAxes);
            foreach (AxisX axisX in (IEnumerable<AxisX>) xAxes)
              axisX.mhwqe(qqfkm, qqfkn, point1, point2);
            zoomYAxes = yAxes ?? (IList<AxisY>) eexec<AxisY>.nrgys;
            foreach (AxisY axisY in (IEnumerable<AxisY>) zoomYAxes)
              axisY.egjfs(qqfko, qqfkp, point1, point2);
          }
        }
        else
        {
          // Brings the angle into the range 0 to under 360. For example, -30 % 360 is -30, and
          // adding 360 gives 330.
          angle %= 360.0;
          if (angle < 0.0)
            angle += 360.0;
          // railAngle is a tolerance in degrees around horizontal (0, 180, 360) and vertical (90,
          // 270). With a rail of 15, 170 is within 10 of 180 and zooms X only, 100 zooms Y only,
          // and 45 falls to the both-axes branches. With a rail above 45, the horizontal test is
          // checked first and wins.
          double railAngle = Math.Abs(m_zoomPanOptions.m_dRailAngle % 360.0);
          if (Math.Abs(angle) < railAngle || Math.Abs(angle - 180.0) < railAngle || Math.Abs(angle - 360.0) < railAngle)
          {
            if (!qqfks)
              BeginXAxesTouchZoom(ref point1, ref point2, xAxes);
            foreach (AxisX axisX in xAxes)
              axisX.mhwqe(qqfkm, qqfkn, point1, point2);
          }
          else if (Math.Abs(angle - 90.0) < railAngle || Math.Abs(angle - 270.0) < railAngle)
          {
            // Near vertical in a layered layout, all Y targets zoom. In other layouts, only the
            // zoom-enabled axes whose segment holds point1.Y zoom.
            if (m_axisLayout.m_YAxesLayout == YAxesLayout.Layered)
            {
              if (!qqfkt)
                BeginYAxesTouchZoom(ref point1, ref point2, yAxes);
              zoomYAxes = yAxes ?? (IList<AxisY>) eexec<AxisY>.nrgys;
              foreach (AxisY axisY in (IEnumerable<AxisY>) zoomYAxes)
                axisY.egjfs(qqfko, qqfkp, point1, point2);
            }
            else
            {
              if (!qqfkt)
                BeginYAxesTouchZoom(ref point1, ref point2, yAxes);
              float top = point1.Y;
              foreach (AxisY axisY in (IEnumerable<AxisY>) m_listYAxes ?? (IEnumerable<AxisY>) eexec<AxisY>.nrgys)
              {
                if (axisY.m_bZoomingEnabled)
                {
                  axisY.GetGraphSegmentTopAndHeight(out float segmentTop, out float segmentHeight);
                  if (segmentTop <= top && top <= segmentTop + segmentHeight)
                    axisY.egjfs(qqfko, qqfkp, point1, point2);
                  else
                  {
                    axisY.qqgrd = axisY.m_dMinimum;
                    axisY.qqgre = axisY.m_dMaximum;
                  }
                }
              }
            }
          }
          else if (m_axisLayout.m_YAxesLayout == YAxesLayout.Stacked || m_axisLayout.m_YAxesLayout == YAxesLayout.Segmented)
          {
            // Angles outside both rails zoom both directions. As in Free mode, stacked or
            // segmented layouts limit the Y zoom to the segment under point1.
            if (!qqfks)
              BeginXAxesTouchZoom(ref point1, ref point2, xAxes);
            foreach (AxisX axisX in (IEnumerable<AxisX>) xAxes)
              axisX.mhwqe(qqfkm, qqfkn, point1, point2);
            if (!qqfkt)
              BeginYAxesTouchZoom(ref point1, ref point2, yAxes);
            float top = point1.Y;
            foreach (AxisY axisY in (IEnumerable<AxisY>) m_listYAxes ?? (IEnumerable<AxisY>) eexec<AxisY>.nrgys)
            {
              if (axisY.m_bZoomingEnabled)
              {
                axisY.GetGraphSegmentTopAndHeight(out float segmentTop, out float segmentHeight);
                if (segmentTop <= top && top <= segmentTop + segmentHeight)
                  axisY.egjfs(qqfko, qqfkp, point1, point2);
                else
                {
                  axisY.qqgrd = axisY.m_dMinimum;
                  axisY.qqgre = axisY.m_dMaximum;
                }
              }
            }
          }
          else
          {
            if (!qqfks)
              BeginXAxesTouchZoom(ref point1, ref point2, xAxes);
            if (!qqfkt)
              BeginYAxesTouchZoom(ref point1, ref point2, yAxes);
            foreach (AxisX axisX in xAxes)
              axisX.mhwqe(qqfkm, qqfkn, point1, point2);
            zoomYAxes = yAxes ?? (IList<AxisY>) eexec<AxisY>.nrgys;
            foreach (AxisY axisY in (IEnumerable<AxisY>) zoomYAxes)
              axisY.egjfs(qqfko, qqfkp, point1, point2);
          }
        }
      }
      // Passes copies of the view's full axis lists rather than xAxes/yAxes. pushToZoomStack is
      // false, so touch zooming never pushes onto qqfli.
      RaiseBeforeZooming(m_listXAxes != null ? new List<AxisX>((IEnumerable<AxisX>) m_listXAxes) : (List<AxisX>) null, m_listYAxes != null ? new List<AxisY>((IEnumerable<AxisY>) m_listYAxes) : (List<AxisY>) null, false, false);
      // qqfle holds the Cancel value left by the handlers. When the zoom is cancelled, lfmxs and
      // RaiseZoomed are skipped and the pending ranges are not passed on.
      if (!qqfle)
      {
        lfmxs(xAxes, yAxes);
        RaiseZoomed();
      }
      lock (qqfed.dsvbf)
        --qqfed.dsvco;
    }

    /// <summary>
    /// Only zoom-enabled axes are seeded. A null yAxes is read as an empty sequence.
    /// </summary>
    private static void ResetNewRanges(List<AxisX> xAxes, List<AxisY> yAxes)
    {
      foreach (AxisX axisX in xAxes)
      {
        if (axisX.m_bZoomingEnabled)
        {
          axisX.qqgrd = axisX.m_dMinimum;
          axisX.qqgre = axisX.m_dMaximum;
        }
      }
      foreach (AxisY axisY in (IEnumerable<AxisY>) yAxes ?? (IEnumerable<AxisY>) eexec<AxisY>.nrgys)
      {
        if (axisY.m_bZoomingEnabled)
        {
          axisY.qqgrd = axisY.m_dMinimum;
          axisY.qqgre = axisY.m_dMaximum;
        }
      }
    }

    /// <summary>
    /// Chooses the first X axis and the first Y axis, in list order, whose qtbcm returns true for
    /// both points truncated to int. Both outputs are nulled first, so a touch on no axis clears
    /// any earlier target.
    /// </summary>
    private void FindAxesUnderTouchPoints(
      PointFloat point1,
      PointFloat point2,
      ref AxisY touchedYAxis,
      ref AxisX touchedXAxis)
    {
      touchedXAxis = (AxisX) null;
      touchedYAxis = (AxisY) null;
      int x1 = (int) point1.X;
      int y1 = (int) point1.Y;
      int x2 = (int) point2.X;
      int y2 = (int) point2.Y;
      foreach (AxisX axisX in (IEnumerable<AxisX>) m_listXAxes ?? (IEnumerable<AxisX>) eexec<AxisX>.nrgys)
      {
        if (touchedXAxis == null && axisX.qtbcm(x1, y1) && axisX.qtbcm(x2, y2))
          touchedXAxis = axisX;
      }
      foreach (AxisY axisY in (IEnumerable<AxisY>) m_listYAxes ?? (IEnumerable<AxisY>) eexec<AxisY>.nrgys)
      {
        if (touchedYAxis == null && axisY.qtbcm(x1, y1) && axisY.qtbcm(x2, y2))
          touchedYAxis = axisY;
      }
    }

    /// <summary>
    /// Saves the start points in qqfkm/qqfkn and sets qqfks, so later calls in the same gesture
    /// reuse these points. Each X target receives them through mhwqd.
    /// </summary>
    private void BeginXAxesTouchZoom(
      ref PointFloat point1,
      ref PointFloat point2,
      List<AxisX> xAxes)
    {
      qqfks = true;
      qqfkm = point1;
      qqfkn = point2;
      foreach (AxisX axisX in xAxes)
        axisX.mhwqd(point1, point2);
    }

    /// <summary>
    /// Does the same for Y: it saves qqfko/qqfkp, sets qqfkt and passes the points to each Y
    /// target's egjfr. A null list is read as empty.
    /// </summary>
    private void BeginYAxesTouchZoom(
      ref PointFloat point1,
      ref PointFloat point2,
      List<AxisY> yAxes)
    {
      qqfkt = true;
      qqfko = point1;
      qqfkp = point2;
      foreach (AxisY axisY in (IEnumerable<AxisY>) yAxes ?? (IEnumerable<AxisY>) eexec<AxisY>.nrgys)
        axisY.egjfr(point1, point2);
    }

    /// <summary>
    /// Calls qtbch on every axis of the view, not only the targets. It then clears both flags so
    /// the next gesture hit-tests again and records fresh start points.
    /// </summary>
    internal void EndTouchZoom()
    {
      foreach (AxisX axisX in (IEnumerable<AxisX>) m_listXAxes ?? (IEnumerable<AxisX>) eexec<AxisX>.nrgys)
        axisX.qtbch();
      foreach (AxisY axisY in (IEnumerable<AxisY>) m_listYAxes ?? (IEnumerable<AxisY>) eexec<AxisY>.nrgys)
        axisY.qtbch();
      qqfks = false;
      qqfkt = false;
    }

    /// <summary>
    /// Builds RangeChangeInfo entries only for zoom-enabled axes whose pending range differs from
    /// the current one. If no handler is attached to qqflx, qqfle stays false and the zoom goes
    /// ahead.
    /// </summary>
    private void RaiseBeforeZooming(
      IList<AxisX> xAxes,
      IList<AxisY> yAxes,
      bool pushToZoomStack,
      bool byWheel)
    {
      int count1 = xAxes != null ? xAxes.Count : 0;
      int count2 = yAxes != null ? yAxes.Count : 0;
      List<RangeChangeInfo> rangeChangeInfoList1 = new List<RangeChangeInfo>(count1);
      List<RangeChangeInfo> rangeChangeInfoList2 = new List<RangeChangeInfo>(count2);
      for (int index = 0; index < count1; ++index)
      {
        AxisX axisX = xAxes[index];
        // For example, a current range of 0..100 with a pending range of 20..80 gives OldMin 0,
        // OldMax 100, NewMin 20 and NewMax 80. A pending range of 0..100 is skipped.
        if (axisX.m_bZoomingEnabled && (axisX.qqgrd != axisX.m_dMinimum || axisX.qqgre != axisX.m_dMaximum))
          rangeChangeInfoList1.Add(new RangeChangeInfo()
          {
            Axis = axisX,
            NewMin = axisX.qqgrd,
            NewMax = axisX.qqgre,
            OldMin = axisX.m_dMinimum,
            OldMax = axisX.m_dMaximum
          });
      }
      for (int index = 0; index < count2; ++index)
      {
        AxisY axisY = yAxes[index];
        if (axisY.m_bZoomingEnabled && (axisY.qqgrd != axisY.m_dMinimum || axisY.qqgre != axisY.m_dMaximum))
          rangeChangeInfoList2.Add(new RangeChangeInfo()
          {
            Axis = axisY,
            NewMin = axisY.qqgrd,
            NewMax = axisY.qqgre,
            OldMin = axisY.m_dMinimum,
            OldMax = axisY.m_dMaximum
          });
      }
      // The combined X and Y list is pushed before the event is raised. The push happens only when
      // the right-to-left action is PopFromZoomStack and the caller asks for it, and it happens
      // even if a handler then cancels.
      if (m_zoomPanOptions.m_rightToLeftZoomAction == RightToLeftZoomActionXY.PopFromZoomStack && pushToZoomStack)
      {
        List<RangeChangeInfo> collection = new List<RangeChangeInfo>(rangeChangeInfoList1.Count + rangeChangeInfoList2.Count);
        collection.AddRange(rangeChangeInfoList1);
        collection.AddRange(rangeChangeInfoList2);
        qqfli.Push(collection);
      }
      qqflf = true;
      qqfle = false;
      if (qqflx == null)
        return;
      BeforeZoomingXYEventArgs args = new BeforeZoomingXYEventArgs()
      {
        ByWheel = byWheel,
        Cancel = qqfle,
        XRanges = rangeChangeInfoList1,
        YRanges = rangeChangeInfoList2
      };
      qqflx(this, args);
      qqfle = args.Cancel;
    }

    /// <summary>
    /// Reports the current ranges of all zoom-enabled axes in the view. qqflf starts as true, and a
    /// handler that sets CancelRendering clears it; FinishZoomUpdate later reads this flag.
    /// </summary>
    private void RaiseZoomed()
    {
      qqflf = true;
      if (qqflz == null)
        return;
      int xAxisCount = m_listXAxes != null ? m_listXAxes.Count : 0;
      int yAxisCount = m_listYAxes != null ? m_listYAxes.Count : 0;
      List<RangeInfo> xrangesInfo = new List<RangeInfo>(xAxisCount);
      List<RangeInfo> yrangesInfo = new List<RangeInfo>(yAxisCount);
      for (int index = 0; index < xAxisCount; ++index)
      {
        AxisX listXAxis = m_listXAxes[index];
        RangeInfo rangeInfo;
        if (listXAxis.m_bZoomingEnabled)
        {
          rangeInfo = new RangeInfo()
          {
            Axis = listXAxis,
            CurrentMin = listXAxis.m_dMinimum,
            CurrentMax = listXAxis.m_dMaximum
          };
        }
        else
          continue;
        xrangesInfo.Add(rangeInfo);
      }
      for (int index = 0; index < yAxisCount; ++index)
      {
        AxisY listYAxis = m_listYAxes[index];
        RangeInfo rangeInfo;
        if (listYAxis.m_bZoomingEnabled)
        {
          rangeInfo = new RangeInfo()
          {
            Axis = listYAxis,
            CurrentMin = listYAxis.m_dMinimum,
            CurrentMax = listYAxis.m_dMaximum
          };
        }
        else
          continue;
        yrangesInfo.Add(rangeInfo);
      }
      ZoomedXYEventArgs e = new ZoomedXYEventArgs();
      e.XRanges = xrangesInfo;
      e.YRanges = yrangesInfo;
      qqflz((object) this, e);
      qqflf = !e.CancelRendering;
    }

    /// <summary>
    /// Builds a zoom rectangle in pixels with the graph area's width-to-height ratio, then turns
    /// its edges into axis values. It uses the X and Y axes at the aspect-ratio indices. If either
    /// axis list is null, all four outputs are 0.
    /// </summary>
    private void CalculateAspectRatioZoomRange(
      int left,
      int top,
      int right,
      int bottom,
      out double yAtTop,
      out double yAtBottom,
      out double xAtLeft,
      out double xAtRight,
      bool flag,
      out AxisX xAxis,
      out AxisY yAxis)
    {
      xAxis = m_listXAxes != null ? m_listXAxes[m_zoomPanOptions.m_aspectRatio.m_iXAxisIndex] : (AxisX) null;
      yAxis = m_listYAxes != null ? m_listYAxes[m_zoomPanOptions.m_aspectRatio.m_iYAxisIndex] : (AxisY) null;
      if (xAxis == null || yAxis == null)
      {
        yAtTop = 0.0;
        yAtBottom = 0.0;
        xAtLeft = 0.0;
        xAtRight = 0.0;
      }
      else
      {
        // Forces the rectangle to be at least 2 pixels wide and tall. For example, left 50 and
        // right 50 becomes right 52.
        if (right - 1 <= left)
          right = left + 2;
        if (bottom - 1 <= top)
          bottom = top + 2;
        pjlfd();
        RectangleZoomMode rectangleZoomMode = m_zoomPanOptions.m_rectangleZoomMode;
        bool limitInsideGraph = m_zoomPanOptions.m_bRectangleZoomLimitInsideGraph;
        // Measures the graph area as the view size minus margins minus 2. An 800 by 400 area gives
        // an aspectRatio of 2.
        double width = (double) qqfed.dsuza - (double) m_iMarginLeft - (double) m_iMarginRight - 2.0;
        double height = (double) qqfed.dsuyz - (double) m_iMarginTop - (double) m_iMarginBottom - 2.0;
        double aspectRatio = width / height;
        double zoomWidth = (double) (right - left);
        double zoomHeight = (double) (bottom - top);
        // When xippj is true, the rectangle is rebuilt to be symmetric about the zoom origin. Take
        // an origin at x 300 and qqfkz.rdidc.X at 350: right becomes 350, halfWidth is 50 and left
        // is 250.
        if (m_zoomPanOptions.xippj())
        {
          if (rectangleZoomMode != RectangleZoomMode.AboutYAxisZoomOrigin)
          {
            float originX = xAxis.mhwpr(xAxis.m_dZoomOrigin, false, (AxisX) null);
            if (originX < qqfkz.rdidc.X)
              right = (int) qqfkz.rdidc.X;
            else
              right = (int) originX;
            int halfWidth = (int) (originX - qqfkz.rdidc.X);
            if (halfWidth < 0)
              halfWidth = -halfWidth;
            left = right - 2 * halfWidth;
            zoomWidth = (double) (right - left);
          }
          if (rectangleZoomMode != RectangleZoomMode.AboutXAxisZoomOrigin)
          {
            float originY = yAxis.egjfl(yAxis.m_dZoomOrigin);
            if (originY < qqfkz.rdidc.Y)
              bottom = (int) qqfkz.rdidc.Y;
            else
              bottom = (int) originY;
            int halfHeight = (int) (qqfkz.rdidc.Y - originY);
            if (halfHeight < 0)
              halfHeight = -halfHeight;
            top = bottom - 2 * halfHeight;
            zoomHeight = (double) (bottom - top);
          }
        }
        // Grows whichever side is too short for the ratio. With ratio 2, a 100 by 80 rectangle
        // becomes 160 wide. A 300 by 80 rectangle becomes 150 tall.
        if (zoomWidth < zoomHeight * aspectRatio)
          zoomWidth = zoomHeight * aspectRatio;
        else
          zoomHeight = zoomWidth / aspectRatio;
        // Shrinks both sides by the same factor so the rectangle fits inside the graph area and
        // keeps its ratio.
        if (limitInsideGraph)
        {
          if (width < zoomWidth)
          {
            double scale = width / zoomWidth;
            zoomWidth = width;
            zoomHeight *= scale;
          }
          if (height < zoomHeight)
          {
            double scale = height / zoomHeight;
            zoomHeight = height;
            zoomWidth *= scale;
          }
        }
        // The free modes anchor at qqfkz.rdidb and extend toward rdidc. The origin modes centre
        // the rectangle on the axis zoom origin along that axis.
        switch (rectangleZoomMode)
        {
          case RectangleZoomMode.Horizontal:
          case RectangleZoomMode.Vertical:
          case RectangleZoomMode.HorizontalAndVertical:
            if (qqfkz.rdidb.X < qqfkz.rdidc.X)
            {
              left = (int) qqfkz.rdidb.X;
              right = left + (int) zoomWidth;
            }
            else
            {
              right = (int) qqfkz.rdidb.X;
              left = right - (int) zoomWidth;
            }
            if (qqfkz.rdidb.Y < qqfkz.rdidc.Y)
            {
              top = (int) qqfkz.rdidb.Y;
              bottom = top + (int) zoomHeight;
            }
            else
            {
              bottom = (int) qqfkz.rdidb.Y;
              top = bottom - (int) zoomHeight;
            }
            break;
          case RectangleZoomMode.AboutXAxisZoomOrigin:
            left = (int) ((double) xAxis.mhwpr(xAxis.m_dZoomOrigin, false, (AxisX) null) - zoomWidth / 2.0);
            right = left + (int) zoomWidth;
            if (qqfkz.rdidc.Y < qqfkz.rdidb.Y)
            {
              bottom = (int) qqfkz.rdidb.Y;
              top = bottom - (int) zoomHeight;
            }
            else
            {
              top = (int) qqfkz.rdidb.Y;
              bottom = top + (int) zoomHeight;
            }
            break;
          case RectangleZoomMode.AboutYAxisZoomOrigin:
            top = (int) ((double) yAxis.egjfl(yAxis.m_dZoomOrigin) - zoomHeight / 2.0);
            bottom = top + (int) zoomHeight;
            if (qqfkz.rdidc.X < qqfkz.rdidb.X)
            {
              right = (int) qqfkz.rdidb.X;
              left = right - (int) zoomWidth;
            }
            else
            {
              left = (int) qqfkz.rdidb.X;
              right = left + (int) zoomWidth;
            }
            break;
          case RectangleZoomMode.AboutXYZoomOrigin:
            left = (int) ((double) xAxis.mhwpr(xAxis.m_dZoomOrigin, false, (AxisX) null) - zoomWidth / 2.0);
            right = left + (int) zoomWidth;
            top = (int) ((double) yAxis.egjfl(yAxis.m_dZoomOrigin) - zoomHeight / 2.0);
            bottom = top + (int) zoomHeight;
            break;
        }
        // Shifts a rectangle that crosses a margin back inside. Its size stays the same.
        if (limitInsideGraph)
        {
          if (left < m_iMarginLeft - 1)
          {
            left = m_iMarginLeft - 1;
            right = left + (int) zoomWidth;
          }
          if (top < m_iMarginTop + 1)
          {
            top = m_iMarginTop + 1;
            bottom = top + (int) zoomHeight;
          }
          if ((double) qqfed.dsuza - (double) m_iMarginRight - 1.0 < (double) right)
          {
            right = (int) qqfed.dsuza - m_iMarginRight - 1;
            left = right - (int) zoomWidth;
          }
          if ((double) qqfed.dsuyz - (double) m_iMarginBottom - 1.0 < (double) bottom)
          {
            bottom = (int) qqfed.dsuyz - m_iMarginBottom - 1;
            top = bottom - (int) zoomHeight;
          }
        }
        // The pixel edges are converted to axis values. The top edge gives yAtTop and the bottom
        // edge gives yAtBottom.
        xAxis.mhwpu(left, out xAtLeft, false);
        yAxis.egjfe(top, out yAtTop);
        xAxis.mhwpu(right, out xAtRight, false);
        yAxis.egjfe(bottom, out yAtBottom);
      }
    }

    /// <summary>
    /// Recomputes the cached segment info qqflh and the pjlfd result qqflk, because both depend on
    /// the margins.
    /// </summary>
    protected override void HandleMarginsChanged()
    {
      base.HandleMarginsChanged();
      qqflh = this.GetGraphSegmentInfo();
      qqflk = this.pjlfd();
    }

    /// <summary>
    /// Scales the centre by dsvbr/dsvbs when UseDIP is true. For example, with factor 1.5, (100,
    /// 40) becomes (150, 60). It then zooms through lfmyh and ends with FinishZoomUpdate, which
    /// pairs with the khrir call above.
    /// </summary>
    [Description("Zooms in by factor.")]
    public void ZoomByFactor(
      PointInt zoomCenterCoord,
      double zoomFactor,
      bool zoomX,
      bool zoomY,
      bool UseDIP = true)
    {
      if (qqfed.xcxeb(false))
        qqfed.khrir();
      if (UseDIP)
      {
        zoomCenterCoord.X = (int) (zoomCenterCoord.X * qqfed.dsvbr);
        zoomCenterCoord.Y = (int) (zoomCenterCoord.Y * qqfed.dsvbs);
      }
      this.lfmyh(zoomCenterCoord, zoomFactor, zoomX, zoomY, false, false);
      ramsh = View2D.ikwcy.mphmw;
      FinishZoomUpdate();
    }
  }
}
