/*
 * Positions, measures and draws a band's title on the XY view, and routes bar axis title drawing
 * by bar orientation. The band routine picks an available rectangle, optionally narrows it to a
 * stacked Y segment, then derives an anchor point and text alignment from the title's horizontal
 * and vertical alignment plus its offset. The title size is measured once and cached on the title,
 * and its hit area is stored before output. The finished text item then either goes to the view's
 * auto label locator or is drawn at once with shadow, fill, border and clipping, restoring the
 * previous clip afterwards. Two static comparers order items by dapte, one ascending and one
 * descending.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Collections.Generic;
using Arction.RenderingDefinitions;
using Arction.RenderingEngine;
using Arction.Wpf.ChartingMVVM.Titles;
using Arction.Wpf.ChartingMVVM.Axes;
using Arction.Wpf.ChartingMVVM.SeriesXY;

namespace Arction.Wpf.ChartingMVVM
{
  /// <summary>
  /// Chart control.
  /// </summary>
  public sealed partial class LightningChart : ContentControl, IWeakEventListener, IChartNode, IChartNodeInt, IDisposable
  {
    #region Methods
    /// <summary>
    /// segment chooses the candidate list for Y-bound bands: xmiot when 0, xmiou otherwise;
    /// viewPart only shapes the clip rectangle when the title is drawn here.
    /// </summary>
    void GdiDrawText_AxisTitle_AxisValueLabel_Batched( Band axis, int segment, RectangleRD viewPart)
    {
      SeriesTitle            axisTitle          = axis.m_title;

      // Auto placement needs both the title's flag and the view-wide switch; axis-parallel titles
      // are still excluded further down.
      Boolean                bAutoPlace         = axisTitle.m_bAutoPlacement && m_viewXY.m_autoLabelLocator.m_bEnableSeriesTitleAutoPlacement;

      int                    iTitleX            = 0,
                             iTitleY            = 0;

      // These starting alignments survive only if the alignment switches below match none of their
      // cases.
      Alignment              horizAlign         = ExtensionsClass.jdpcn( AlignmentHorizontal.Right );
      Alignment              vertAlign          = ExtensionsClass.jdpco( AlignmentVertical.Top );

      PointFloat             ptTitle;
      RectangleRD            rectAvailableArea  = RectangleRD.Empty;

      AxisY                  axisTarget         = axis.xmiar;

      // A height of -1 marks that no segment extent has been computed yet; the X-binding branch
      // tests for it.
      float                  yGraphTop          = 0f,
                             yGraphHeight       = -1f;
      // Inset that keeps the title clear of the band border: band border width plus the title
      // border width only for an Outer border, e.g. 2 + 3 = 5, or just 2 for any other style.
      double dBorderPlusOutsideBorderOneHalfWidth = axis.m_dBorderWidth + ( axisTitle.m_border.m_style == BorderType.Outer ? axisTitle.m_border.m_dWidth : 0);

      if( axis.m_bLimitYToStackSegment )
      {
        // With no xmiar, the target falls back to the Y axis at m_iAssignYAxisIndex; a negative or
        // out-of-range index leaves it null.
        if( axisTarget == null )
        {
          int iNYAxis = m_viewXY.m_listYAxes == null ? 0 : m_viewXY.m_listYAxes.Count;

          if( axis.m_iAssignYAxisIndex >= 0 && axis.m_iAssignYAxisIndex < iNYAxis )
          {
            axisTarget = m_viewXY.m_listYAxes[ axis.m_iAssignYAxisIndex ];
          }
        }

        if( axisTarget != null )
        {
          axisTarget.GetGraphSegmentTopAndHeight( out yGraphTop, out yGraphHeight );
        }
        else
        {
          // Without a target axis the segment spans between the top and bottom margins, e.g. rdxkb
          // 500, top 40, bottom 30 gives top 40 and height 430.
          yGraphTop = m_viewXY.m_iMarginTop;
          yGraphHeight = ( rdxkb - yGraphTop - m_viewXY.m_iMarginBottom );
        }
      }

      //Find area
      if( axis.m_enumBinding == AxisBinding.YAxis )
      {
        // Y-bound bands take the widest rectangle in the list; starting from Empty, an empty list
        // or only zero-width entries leaves the area Empty.
        if( segment == 0 )
        {
          foreach( var rt in axis.xmiot )
          {
            if( rectAvailableArea.Width < rt.Width )
            {
              rectAvailableArea = rt;
            }
          }
        }
        else
        {
          foreach( var rt in axis.xmiou )
          {
            if( rectAvailableArea.Width < rt.Width )
            {
              rectAvailableArea = rt;
            }
          }
        }
      }
      else
      {
        // X-bound bands start from xmiov, optionally cut to the vertical span from rdxrj to rdxkb
        // minus rdxrl across width rdxkc.
        rectAvailableArea = axis.xmiov;

        if( axis.m_title.m_bLimitInsideGraphMargins )
        {
          rectAvailableArea.Intersect( new RectangleRD( 0, rdxrj, rdxkc, rdxkb - rdxrl - rdxrj ) );
        }
      }

      // Recomputes the segment only if the height still holds -1, then limits the area vertically
      // to that segment.
      if( axis.m_enumBinding == AxisBinding.XAxis && axis.m_bLimitYToStackSegment )
      {
        if( yGraphHeight == -1 && axisTarget != null)
        {
          axisTarget.GetGraphSegmentTopAndHeight( out yGraphTop,
                                                  out yGraphHeight );
        }

        rectAvailableArea.Intersect( new RectangleRD( 0,
                                                      yGraphTop,
                                                      rdxkc,
                                                      yGraphHeight ) );
      }

      //Calc Title X Position
      switch( axisTitle.m_enumHorizAlign )
      {
      case AlignmentHorizontal.Center:
        // Centred titles anchor at the middle of the available area, e.g. X 100 and width 200 give
        // 200.
        iTitleX = MathRoutines.RoundToInt( rectAvailableArea.X + rectAvailableArea.Width / 2 );

        horizAlign = Alignment.Center;
        break;

      case AlignmentHorizontal.Left:
        // Inside margins or on a Y binding the left edge of the area plus the inset is used;
        // otherwise the X pixel of the band's lower value (higher when the X axis is reversed) via
        // fpfkv, so the title follows the band's left end.
        if( axisTitle.m_bLimitInsideGraphMargins || axis.m_enumBinding == AxisBinding.YAxis )
        {
          iTitleX = MathRoutines.RoundToInt( rectAvailableArea.X + dBorderPlusOutsideBorderOneHalfWidth );
        }
        else
        {
          if( axis.xmiaq.m_bReversed )
          {
            iTitleX = MathRoutines.RoundToInt( axis.xmiaq.fpfkv( Math.Max( axis.m_dValueBegin,
                                                                           axis.m_dValueEnd ), axis.xmiaq.fpfkt(), null )
                                               + dBorderPlusOutsideBorderOneHalfWidth );
          }
          else
          {
            iTitleX = MathRoutines.RoundToInt( axis.xmiaq.fpfkv( Math.Min( axis.m_dValueBegin,
                                                                           axis.m_dValueEnd ), axis.xmiaq.fpfkt(), null )
                                               + dBorderPlusOutsideBorderOneHalfWidth );
          }
        }

        // One-pixel nudge right; Left maps to Far alignment and Right to Near.
        iTitleX++;

        horizAlign = Alignment.Far;
        break;

      case AlignmentHorizontal.Right:
        if( axisTitle.m_bLimitInsideGraphMargins || axis.m_enumBinding == AxisBinding.YAxis )
        {
          // Example: area X 100, width 200, inset 5 gives round(295) - 1 = 294.
          iTitleX = MathRoutines.RoundToInt( rectAvailableArea.X + rectAvailableArea.Width - dBorderPlusOutsideBorderOneHalfWidth ) - 1;
        }
        else
        {
          if( axis.xmiaq.m_bReversed )
          {
            // The mirror of the Left case, using the band's upper value unless reversed, with 0.5
            // added before rounding.
            iTitleX = MathRoutines.RoundToInt( axis.xmiaq.fpfkv( Math.Min( axis.m_dValueBegin,
                                                                           axis.m_dValueEnd ), axis.xmiaq.fpfkt(), null ) + 0.5
                                               - dBorderPlusOutsideBorderOneHalfWidth );
          }
          else
          {
            iTitleX = MathRoutines.RoundToInt( axis.xmiaq.fpfkv( Math.Max( axis.m_dValueBegin,
                                                                           axis.m_dValueEnd ), axis.xmiaq.fpfkt(), null ) + 0.5
                                               - dBorderPlusOutsideBorderOneHalfWidth );
          }
        }

        horizAlign = Alignment.Near;
        break;
      }

      //Calc Title Y Position
      switch( axisTitle.m_enumVertAlign )
      {
      case AlignmentVertical.Top:
        {
          vertAlign = Alignment.Far;

          // YPosition is the area's top edge plus the inset.
          int YPosition = MathRoutines.RoundToInt( rectAvailableArea.Y + dBorderPlusOutsideBorderOneHalfWidth );

          if( axis.m_bLimitYToStackSegment )
          {
            // Within a stack segment the segment top plus inset is used but never above the area
            // top, e.g. segment 50 + 3 = 53 is raised to 63 when the area starts at 60.
            iTitleY = MathRoutines.RoundToInt( yGraphTop + dBorderPlusOutsideBorderOneHalfWidth );

            if( iTitleY < YPosition )
            {
              iTitleY = YPosition;
            }
          }
          else
          {
            if( axis.m_enumBinding == AxisBinding.YAxis )
            {
              // Y-bound bands anchor at the pixel of the band's upper value from xmiar.kwhvt, the
              // smaller value when that axis is reversed.
              if( axis.xmiar.m_bReversed )
              {
                iTitleY = MathRoutines.RoundToInt( axis.xmiar.kwhvt( Math.Min( axis.m_dValueBegin,
                                                                               axis.m_dValueEnd ) ) + 0.5
                                                   + dBorderPlusOutsideBorderOneHalfWidth );
              }
              else
              {
                iTitleY = MathRoutines.RoundToInt( axis.xmiar.kwhvt( Math.Max( axis.m_dValueBegin,
                                                                               axis.m_dValueEnd ) ) + 0.5
                                                   + dBorderPlusOutsideBorderOneHalfWidth );
              }

              // Keeps the anchor between rdxrj plus inset and rdxkb minus rdxrl minus inset.
              if( axisTitle.m_bLimitInsideGraphMargins )
              {
                if( iTitleY < rdxrj + dBorderPlusOutsideBorderOneHalfWidth )
                {
                  iTitleY = MathRoutines.RoundToInt( rdxrj + dBorderPlusOutsideBorderOneHalfWidth );
                }

                if( rdxkb - rdxrl - dBorderPlusOutsideBorderOneHalfWidth < iTitleY )
                {
                  iTitleY = MathRoutines.RoundToInt( rdxkb - rdxrl - dBorderPlusOutsideBorderOneHalfWidth );
                }
              }
            }
            else
            {
              iTitleY = YPosition;
            } 
          }

          // One-pixel nudge down for top-aligned titles.
          iTitleY++;
        }
        break;

      case AlignmentVertical.Center:
        vertAlign = Alignment.Center;

        if( axis.m_bLimitYToStackSegment )
        {
          // Truncated by the cast rather than rounded, e.g. top 40 and height 431 give 255.5, then
          // 255.
          iTitleY = (int)(yGraphTop + yGraphHeight / 2);
        }
        else
        {
          iTitleY = MathRoutines.RoundToInt( rectAvailableArea.Y + rectAvailableArea.Height / 2 );
        }

        break;

      case AlignmentVertical.Bottom:
        vertAlign = Alignment.Near;

        // XPosition holds a Y value: the bottom edge of the area minus the inset.
        int XPosition = MathRoutines.RoundToInt( rectAvailableArea.Y + rectAvailableArea.Height - dBorderPlusOutsideBorderOneHalfWidth );

        if( axis.m_bLimitYToStackSegment )
        {
          // Within a stack segment the lower of the segment bottom and area bottom is kept.
          iTitleY = MathRoutines.RoundToInt( yGraphTop + yGraphHeight - dBorderPlusOutsideBorderOneHalfWidth );

          if( XPosition < iTitleY )
          {
            iTitleY = XPosition;
          }
        }
        else
        {
          if( axis.m_enumBinding == AxisBinding.YAxis )
          {
            if( axis.xmiar.m_bReversed )
            {
              iTitleY = MathRoutines.RoundToInt( axis.xmiar.kwhvt( Math.Max( axis.m_dValueBegin,
                                                                             axis.m_dValueEnd ) ) + 0.5
                                                 - dBorderPlusOutsideBorderOneHalfWidth );
            }
            else
            {
              iTitleY = MathRoutines.RoundToInt( axis.xmiar.kwhvt( Math.Min( axis.m_dValueBegin,
                                                                             axis.m_dValueEnd ) ) + 0.5
                                                 - dBorderPlusOutsideBorderOneHalfWidth );
            }

            // Bottom clamping uses the bare margin edges rdxrj and rdxkb minus rdxrl, with no
            // inset.
            if( axisTitle.m_bLimitInsideGraphMargins )
            {
              if( iTitleY < rdxrj )
              {
                iTitleY = rdxrj;
              }

              if( (rdxkb - rdxrl) < iTitleY )
              {
                iTitleY = rdxkb - rdxrl;
              }
            }
          }
          else
          {
            iTitleY = XPosition;
          } 
        }

        // One-pixel nudge up for bottom-aligned titles.
        iTitleY--;
        break;
      }

      // The user offset is applied here, before an axis-parallel title replaces the whole point.
      iTitleX += axisTitle.m_offset.m_iX;
      iTitleY += axisTitle.m_offset.m_iY;

      ptTitle = new PointFloat( iTitleX, iTitleY );

      SharedFont tf = axisTitle.m_fontGdip;

      // The measured size is cached on the title and reused until the field is set back to Empty.
      if( axisTitle.m_sizeTTitle == RectangleRD.Empty )
      {
        axisTitle.m_sizeTTitle = rdxnq( axisTitle.m_strTitleText, tf );
      }

      if(axisTitle.m_bAxisParallelTitle )
      {
        PointFloat tmp    = CalcAxisParallelTitlePosition( axisTitle,
                                                           ref vertAlign,
                                                           ref horizAlign );
        ptTitle.X         = tmp.X;
        ptTitle.Y         = tmp.Y;
      }

      var defaultCache    = new List<BatchTextDrawItem>();
      var item            = new BatchTextDrawItem( axis,
                                                   axisTitle,
                                                   axisTitle.m_strTitleText,
                                                   ptTitle,
                                                   tf,
                                                   axisTitle.m_brushTextColor,
                                                   horizAlign,
                                                   vertAlign,
                                                   axisTitle.m_dAngle,
                                                   ref axisTitle.m_sizeTTitle );

      // The highlight colour applies only when this title is the one held in xmidx.hqqbf and
      // highlighting is enabled.
      if( axisTitle == m_viewXY.xmidx.hqqbf && axisTitle.m_mouseHighlight != MouseHighlight.None )
      {
        item.m_color    = GetMouseHighlightColor( axisTitle );
      }

      var   measured    = 
        AdjustTitleRectangle( item, rdxnq );
      // The adjusted point is treated as the box centre, so the rectangle extends half the cached
      // size on each side.
      var   ttRect      =
        new RectangleRD( measured.X - axisTitle.m_sizeTTitle.Width / 2,
                         measured.Y - axisTitle.m_sizeTTitle.Height / 2,
                         axisTitle.m_sizeTTitle.Width,
                         axisTitle.m_sizeTTitle.Height  );

      // The hit area is truncated to whole pixels, adjusted for rotation, then copied into xmior.
      axisTitle.m_rectSensitiveAreaOfAllPossibleRotations 
        = new RectangleRD( (int)ttRect.Location.X, 
                           (int)ttRect.Location.Y, 
                           (int)ttRect.Size.Width, 
                           (int)ttRect.Size.Height );

      axisTitle.hvljx(); // set position and size by rotation angle
      axisTitle.xmior = axisTitle.m_rectSensitiveAreaOfAllPossibleRotations;

      if( bAutoPlace && !axisTitle.m_bAxisParallelTitle )
      {
        // Auto-placed titles are only queued with the locator; nothing is drawn here.
        m_viewXY.m_autoLabelLocator.gwrua( new AutoText( item ) );
      }
      else
      {
        m_viewXY.m_autoLabelLocator.gwrvu( axisTitle );

        // Shadow items are queued before the text, and the box is drawn first, so the text renders
        // on top.
        defaultCache.AddRange( axisTitle.m_shadow.iasig( item ) );
        defaultCache.Add( item );
        GdiDrawRect( ttRect, new PointFloat( 0.5f, 0.5f ), axisTitle.m_fill, axisTitle.m_bLimitInsideGraphMargins, m_viewXY.xmigm, axisTitle.m_dAngle, axisTitle.m_border.m_style, (float)axisTitle.m_border.m_dWidth, axisTitle.m_border.xmhze, axisTitle.m_border.xmhzf, false );

        // The current clip is saved and restored after drawing so later output is not affected.
        RectangleRD oldClip   = m_rd.GetClipRect();

        // Inside margins, Y bindings clip to xmigl while X bindings keep xmigl's vertical span but
        // viewPart's horizontal span; outside margins, Y bindings clip to viewPart's columns over
        // height rdxkb and X bindings use an Empty clip.
        if( axisTitle.m_bLimitInsideGraphMargins )
        {
          RectangleRD r       = m_viewXY.xmigl;

          if( axis.m_enumBinding == AxisBinding.YAxis )
          {
            m_rd.SetClipRect( r );
          }
          else
          {
            m_rd.SetClipRect( new RectangleRD( viewPart.X, r.Y, viewPart.Width, r.Height ) );
          }
        }
        else
        {
          if( axis.m_enumBinding == AxisBinding.YAxis )
          {
            m_rd.SetClipRect( new RectangleRD( viewPart.X, 0, viewPart.Width, rdxkb ) );
          }
          else
          {
            m_rd.SetClipRect( RectangleRD.Empty );
          }
        }

        m_rd.DrawRotatedStringBatch( defaultCache, false );
        // The drawn items are also appended to xmige before the local list is passed to jdpbf.
        m_viewXY.xmige.AddRange( defaultCache );

        m_rd.SetClipRect( oldClip );
        ExtensionsClass.jdpbf( defaultCache );
      }
    }

    #endregion

    #region utilities
    /// <summary>
    /// Orders by dapte ascending, returning 0 for equal values.
    /// </summary>
    static int CompareOptionalAddersForSorting( ryeca x, ryeca y )
    {
      return x.dapte < y.dapte ? -1 : x.dapte == y.dapte ? 0 : 1;
    }

    /// <summary>
    /// Orders by dapte descending, returning 0 for equal values.
    /// </summary>
    static int CompareOptionalDroppersForSorting( ryeca x, ryeca y )
    {
      return x.dapte > y.dapte ? -1 : x.dapte == y.dapte ? 0 : 1;
    }

    /// <summary>
    /// Draws the bar axis titles.
    /// </summary>
    void DrawBarAxisTitlesOnTop(Axes.AxisX axis,
                                RectangleRD viewPart,
                                bool isViewTrue,
                                ryecr pt = null)
    {
      // Without any bar series there is nothing to title; an orientation other than Horizontal or
      // Vertical also draws nothing, and pt is passed through unchanged.
      if( (m_viewXY.m_listBarSeries == null) || (m_viewXY.m_listBarSeries.Count < 1) )
        return;

      if( m_viewXY.BarViewOptions.m_orientation == BarsOrientation.Horizontal )
      {
        DrawHorizontalBarAxisTitlesOnTop( axis, viewPart, isViewTrue, pt );
      }
      else if( m_viewXY.BarViewOptions.m_orientation == BarsOrientation.Vertical )
      {
        DrawVerticalBarAxisTitlesOnTop( axis, viewPart, isViewTrue, pt );
      }
    }
    #endregion
  }
}
