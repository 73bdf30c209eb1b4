/*
 * Draws the map part of an XY view together with its X axes, city markers and labels,
 * automatically placed series titles and the chart title. RenderMapAndAxes checks that view,
 * renderer, axes and map exist, then draws map layers below
 * m_iRenderIntensitySeriesBeforeLayerIndex, then each X axis, then the remaining layers.
 * RenderMapCities draws one point series per population category and then city labels, dropping
 * overlapping ones unless m_bOverlapLabels is set. The methods share the rdxsi renderer, the
 * rectangles passed to rdxsi.tdbqn, the rdxqo flag that gates rebuilding of the filtered label
 * lists, and the cached title placement rdxld.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;

using Arction.RenderingDefinitions;
using Arction.Wpf.ChartingMVVM.Axes;
using Arction.Wpf.ChartingMVVM.Maps;

namespace Arction.Wpf.ChartingMVVM
{
  #region class LightningChart

  //-------------------------------------------------------------------------- class LightningChart

  /// <summary>
  /// Chart control.
  /// </summary>
  public sealed partial class LightningChart : ContentControl, IChartNode, IChartNodeInt
  {
    //--------------------------------------------------- Методы

    //--------------------------------------------------------------- Layout

    //------------------------------------------------------------------------------- RenderMapCities

    /// <summary>
    /// Layout map citites.
    /// </summary>
    private void RenderMapCities(Maps.Map map)
    {
      // Render each big city population category with different pointerstyle.
      rdxsi.tdbqn(m_viewXY.xmigm);

      // One pass per population category; when xmjdw is null the count is forced to zero so no
      // category point series is drawn.
      Int32 nlCategories = m_viewXY.m_map.m_cityOptions.m_listPopulationCategories.Count;
      if (m_viewXY.m_map.xmjdw == null)
        nlCategories = 0;

      for (Int32 nlCategory = 0;  nlCategory < nlCategories;  nlCategory++)
      {
        // Category i takes its points from xmjdw[i] and its style from the matching category
        // entry, so the two lists are expected to line up by index.
        ryehh pointSeries = rdxsi.tdbqq(m_viewXY.m_map.xmjdw[nlCategory].ToArray(),
                                      ExtensionsClass.jdpdb(m_viewXY.m_map.m_cityOptions.m_listPopulationCategories[nlCategory].m_pointStyle), 
                                      PointColoringTarget.Points, 
                                      null);
        rdxsi.tdbpz(pointSeries, true);
      }


      // rdxqp, rdxqq, rdxqr and rdxqs are read with the same index i, so they must hold the same
      // number of entries.
      Int32 l = rdxqp.Count;
      // Without overlap, only a first-come subset of labels is kept; an earlier label always wins
      // over a later one it collides with.
      if (map.m_bOverlapLabels == false)
      {
        // We are ignoring overlapped labels.
        if (rdxqo)
        {
          // The filtered lists are rebuilt only while rdxqo is true; otherwise the lists stored on
          // the map by an earlier call are drawn again unchanged.
          map.xmjef = new List<BatchTextDrawItem>(l);
          map.xmjeg = new List<BatchTextDrawItem>(l * 8);

          List<RectangleRD> listPlaced = new List<RectangleRD>(l);
          List<double> listAngles = new List<double>(l);

          Int32 il = 0;
          for (Int32 i = 0; i < l; i++)
          {
            BatchTextDrawItem item = rdxqp[i];
            RectangleRD rect = rdxqq[i];
            Double angle = rdxqr[i];

            bool bOverlaps = false;
            // Each candidate is tested against every label already kept, so the cost grows with
            // the square of the label count.
            for (int j = 0; j < il; j++)
            {
              RectangleRD otherRect = listPlaced[j];
              Double otherAngle = listAngles[j];

              // The test takes both rectangles and their angles, so rotated labels are compared by
              // their rotation and not only by their bounds.
              if (MathRoutines.inghj(otherRect, otherAngle, rect, angle))
              {
                bOverlaps = true;
                break;
              }
            }

            if (bOverlaps == false)
            {
              map.xmjef.Add(item);
              listPlaced.Add(rect);
              listAngles.Add(angle);
              // Shadow items are produced from the kept label, so dropped labels get no shadow
              // either.
              map.xmjeg.AddRange(rdxqs[i].iasig(item));

              il++;
            }
          }
        }

        // Shadows are submitted before the labels themselves so the labels are drawn over them.
        if (map.xmjeg != null)
        {
          if (map.xmjeg.Count > 0)
            rdxsi.tdbql(map.xmjeg);

          rdxsi.tdbql(map.xmjef);
        }
      }
      else
      {
        // Overlapped labe's are drawn.
        List<BatchTextDrawItem> allShadows = new List<BatchTextDrawItem>(l * 8);
        // Here every label is kept; shadows for all labels are gathered into one batch before the
        // label batch.
        for (Int32 i = 0; i < l; i++)
        {
          BatchTextDrawItem item = rdxqp[i];

          allShadows.AddRange(rdxqs[i].iasig(item));
        }

        if (allShadows.Count > 0)
          rdxsi.tdbql(allShadows);

        rdxsi.tdbql(rdxqp);
      }
    }

    //------------------------------------------------------------------------------- RenderMapAndAxes

    /// <summary>
    /// Draw axes and series.
    /// </summary>
    private void RenderMapAndAxes(Boolean bRenderFinal)
    {
      // Each early exit sets rdxqo, so the next call that reaches RenderMapCities rebuilds its
      // label lists.
      if (m_viewXY == null)
      {
        rdxqo = true;
        return;
      }

      if (rdxsi == null || rdxsi.xegxa == null)
      {
        rdxqo = true;
        return;
      }

      if (m_viewXY.m_listXAxes == null)
      {
        rdxqo = true;
        return;
      }

      if (m_viewXY.m_listYAxes == null)
      {
        rdxqo = true;
        return;
      }

      Maps.Map map = m_viewXY.m_map;
      if (map == null)
      {
        rdxqo = true;
        return;
      }

      // A map switched off leaves rdxqo unchanged and draws neither layers nor axes.
      if (map.m_mapType == MapType.Off)
        return;

      // Update labels.
      Boolean labelsUpdated = false;
      // When no layer array exists yet, csmcn is called and the array is checked again; a
      // still-null array ends the method.
      if (map.xmjdl == null)
      {
        rdxqo = true;
        labelsUpdated = true;
        csmcn();
      }

      if (map.xmjdl == null)
      {
        rdxqo = true;
        return;
      }

      if (map.xmikz == null)
      {
        rdxqo = true;
        return;
      }

      if (map.xmila == null)
      {
        rdxqo = true;
        return;
      }

      // If csmcn was not already called above, it is called here, so each call that passes these
      // checks runs it at least once.
      if (labelsUpdated == false)
      {
        rdxqo = true;
        csmcn();
      }

      Int32 iRenderUpIntensitySeriesIndex = map.m_iRenderIntensitySeriesBeforeLayerIndex;

      Boolean doLayers = (map.m_mapType != MapType.Off) && (map.xmjdl != null);

      // Draw layers below the intensity series first.
      if (doLayers == true)
      {
        // Layers 0 to index-1 go first; with index 3 and five layers, layers 0..2 are drawn here
        // and 3..4 after the axes.
        rdxsi.tdbqn(m_viewXY.xmigm);
        csmho(map,
          0, iRenderUpIntensitySeriesIndex - 1);

        rdxsi.tdbqn(m_viewXY.xmigm);

        // rdxkc and rdxkb are swapped for rdxkl and rdxkk while csmcn runs, and the view values
        // from dyegx and GetGraphSegmentInfo are recomputed so they match each size.
        Int32 wBackup = rdxkc;
        Int32 hBackup = rdxkb;
        rdxkc = rdxkl;
        rdxkb = rdxkk;
        rdxjc = rdxkc;
        rdxjd = rdxkb;
        m_viewXY.xmigl = m_viewXY.dyegx();
        m_viewXY.xmigi = m_viewXY.GetGraphSegmentInfo();

        rdxqo = true;
        csmcn();

        // Continue normally.
        rdxkc = wBackup;
        // The saved values are put back and the view values recomputed again, so axes are drawn
        // with the original size.
        rdxkb = hBackup;
        rdxjc = rdxkc;
        rdxjd = rdxkb;
        m_viewXY.xmigl = m_viewXY.dyegx();
        m_viewXY.xmigi = m_viewXY.GetGraphSegmentInfo();
      }

      // Draw axes.
      if (m_viewXY.m_listXAxes != null)
      {
        IList<AxisX> listXAxes = m_viewXY.m_listXAxes;
        foreach (AxisX axisX in listXAxes)
        {
          // A sweeping axis is drawn in one part until the scroll position enters the gap at the
          // right end, then in two parts.
          if (axisX.m_enumScrollMode == XAxisScrollMode.Sweeping)
          {
            Int32 iSweepCase = 1;
            // Example: minimum 0, maximum 100, gap 10 percent gives dRange 100 and dGap 10; scroll
            // position 95 exceeds 90, so case 2 applies.
            Double dRange = axisX.m_dMaximum - axisX.m_dMinimum;
            Double dGap = axisX.m_dSweepingGapPercents * dRange / 100;
            if (axisX.m_dScrollPos > axisX.m_dMaximum - dGap)
              iSweepCase = 2;

            if (iSweepCase == 1)
            {
              axisX.xmjoj = m_viewXY.xmigm;
              rdxsi.tdbqn(axisX.xmjoj);
              csmkt(axisX, 
                axisX.m_dMinimum, axisX.m_dMaximum, 
                0, axisX.m_dMinimum, 
                iSweepCase,
                bRenderFinal);
              rdxsi.tdbqn(rdxsm);
            }
            else
            {
              // Two parts -> synchronize with AxisX overridden method ValueToCoord.
              Double dMinScroll = axisX.m_dScrollPos - dRange + dGap;
              // Continuing the example, dMinScroll is 95 - 100 + 10 = 5; the first part starts at
              // the coordinate of value 5 and reaches the right margin.
              axisX.xmjoj.X = (Int32)MathRoutines.RoundToInt(axisX.ValueToCoord(dMinScroll, true));
              axisX.xmjoj.Y = m_viewXY.xmigm.Y;
              axisX.xmjoj.Height = m_viewXY.xmigm.Height;
              axisX.xmjoj.Width = (rdxkc - (float)m_viewXY.m_iMarginRight - 1) - axisX.xmjoj.X;
              if (axisX.xmjoj.Width > 0)
              {
                rdxsi.tdbqn(axisX.xmjoj);
                csmkt(axisX, 
                  axisX.m_dMinimum, axisX.m_dMaximum, 
                  0, dMinScroll, 
                  iSweepCase,
                  bRenderFinal);

                // After drawing, xmjoj is widened to the full height and to rdxkc before the
                // rectangle rdxsm is passed to tdbqn.
                axisX.xmjoj.Y = 0;
                axisX.xmjoj.Height = rdxkb;
                axisX.xmjoj.Width = rdxkc - axisX.xmjoj.X;
                rdxsi.tdbqn(rdxsm);
              }

              RectangleRD rectangle = m_viewXY.xmigm;
              axisX.xmjok.X = rectangle.X;
              axisX.xmjok.Y = rectangle.Y;
              axisX.xmjok.Height = rectangle.Height;
              Int32 wGapArea1 = MathRoutines.RoundToInt(axisX.ValueToCoord(axisX.m_dScrollPos - dRange, true));
              // Gap width in pixels: with rdxkc 1000, margins 50 and 30 and a 10 percent gap, this
              // is 920 * 10 / 100 = 92.
              Int32 wGapArea2 = MathRoutines.RoundToInt((float)(rdxkc - m_viewXY.m_iMarginLeft - m_viewXY.m_iMarginRight) * axisX.m_dSweepingGapPercents / 100);
              // If the gap would pass the right margin, the second part's left edge is moved right
              // by the excess.
              if (wGapArea1 + wGapArea2 > rdxkc - m_viewXY.m_iMarginRight)
                axisX.xmjok.X += wGapArea1 + wGapArea2 - (rdxkc - m_viewXY.m_iMarginRight);

              // The second part spans from its left edge to the coordinate of scroll position
              // minus range, and is skipped when that width is not positive.
              axisX.xmjok.Width = wGapArea1 - axisX.xmjok.X;
              if (axisX.xmjok.Width > 0)
              {
                rdxsi.tdbqn(axisX.xmjok);
                // The second part is drawn with minimum and maximum both shifted up by one full
                // range, e.g. 100..200 for an axis of 0..100.
                csmkt(axisX, 
                  axisX.m_dMinimum + dRange, axisX.m_dMaximum + dRange, 
                  1, axisX.m_dMinimum + dRange, 
                  iSweepCase,
                  bRenderFinal);

                axisX.xmjok.Height = rdxkb;
                rdxsi.tdbqn(rdxsm);
              }
            }
          }
          else
          {
            // A non-sweeping axis is drawn in one part clipped to xmigm, using sweep case 1.
            axisX.xmjoj = m_viewXY.xmigm;
            rdxsi.tdbqn(axisX.xmjoj);
            csmkt(axisX, 
              axisX.m_dMinimum, axisX.m_dMaximum, 
              0, axisX.m_dMinimum, 
              1,
              bRenderFinal);
            rdxsi.tdbqn(rdxsm);
          }
        }
      }

      if (doLayers == true)
      {
        // Draw remaining layers.
        rdxsi.tdbqn(m_viewXY.xmigm);
        rdxqo = true;
        csmcn();
        // The layers from the index to the last one are drawn after the axes, over them.
        csmho(map,
          iRenderUpIntensitySeriesIndex, map.xmjdl.Length - 1);
      }
    }

    //------------------------------------------------------------------------------- RenderAutoLabels

    /// <summary>
    /// Draw label and legend box title sliders.
    /// </summary>
    private void RenderAutoLabels()
    {
      // Nothing happens unless auto placement is enabled and xmied holds at least one entry.
      if ((m_viewXY.m_autoLabelLocator.m_bEnableSeriesTitleAutoPlacement == true) &&
          (m_viewXY.m_autoLabelLocator.xmied.Count > 0))
      {
        // An exception from CalculateLocations is discarded and the labels are still drawn with
        // whatever locations they hold.
        try
        {
          m_viewXY.m_autoLabelLocator.CalculateLocations();
        }
        catch (System.Exception)
        {
        }

        // Draw labels.
        RectangleRD saved = rdxsi.tdbqm();
        // tdbqm returns the rectangle passed back to tdbqn afterwards, so the drawing of labels
        // inside xmigm leaves that value as it was.
        rdxsi.tdbqn(m_viewXY.xmigm);
        m_viewXY.m_autoLabelLocator.gwrvt();
        rdxsi.tdbqn(saved);
      }
    }

    //------------------------------------------------------------------------------- RenderTitle

    /// <summary>
    /// Draw title.
    /// </summary>
    private void RenderTitle(Views.ViewBase view)
    {
      if (m_title != null)
      if (m_title.m_bVisible == true)
      {
        // Set rendering clipping bounds.
        rdxsi.tdbqn(rdxsm);

        // Get title location and clipping info to temp variables.
        ryecc titleLocationClippingInfo = new ryecc();

        // The title placement is computed by csmku only when none is cached; later calls reuse
        // rdxld.
        if (rdxld == null)
        {
          rdxld = csmku(view);
        }

        titleLocationClippingInfo.ahewh = new PointFloat(rdxld.ahewh.X, rdxld.ahewh.Y);
        titleLocationClippingInfo.ahewg = rdxld.ahewg;
        titleLocationClippingInfo.ahewf = rdxld.ahewf;

        List<BatchTextDrawItem> listBatchItems = new List<BatchTextDrawItem>();
        // The title is drawn at 90 percent of the xmhzl font size, e.g. size 20 becomes 18.
        SharedFont font = new SharedFont(m_title.xmhzl, m_title.xmhzl.Size * 0.9f);
        // xmioi is replaced by the measured text rectangle only while drawing and restored at the
        // end.
        RectangleRD savedTextRect = m_title.xmioi;
        m_title.xmioi = rdxnq.Invoke(m_title.m_strTitleText, font);
        BatchTextDrawItem tdi = new BatchTextDrawItem(m_title, m_title, m_title.m_strTitleText, rdxld.ahewh, font, m_title.xmhzk, rdxld.ahewg, rdxld.ahewf, m_title.m_dAngle, ref m_title.xmioi);
        tdi.m_rectFTextMeasured = rdxnq.Invoke(m_title.m_strTitleText, font);

        // Draw title background
        PointFloat center = cslws(tdi, rdxnq);
        // The background is centered on the point from cslws with the measured size; center (200,
        // 30) and size 80 by 20 give the rectangle (160, 20, 80, 20).
        RectangleRD backgroundRect = new RectangleRD(center.X - m_title.xmioi.Width / 2f, center.Y - m_title.xmioi.Height / 2f, m_title.xmioi.Width, m_title.xmioi.Height);
        csmjm(backgroundRect, new PointFloat(0.5f, 0.5f), m_title.m_fill, false, RectangleRD.Empty, m_title.m_dAngle, m_title.m_border.m_style, (float)m_title.m_border.m_dWidth, m_title.m_border.xmhze, m_title.m_border.xmhzf);

        // Shadow items are added before the title item so the text is drawn over its shadow.
        listBatchItems.AddRange(m_title.m_shadow.iasig(tdi));
        listBatchItems.Add(tdi);
        rdxsi.tdbql(listBatchItems);

        m_title.xmioi = savedTextRect;
        rdxld = titleLocationClippingInfo;
      }
    }



  }

  //-------------------------------------------------------------------------- class LightningChart
  #endregion
}
