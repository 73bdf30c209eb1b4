/*
 * Lays out and draws the titles of every series in an XY view, one Y axis at a time. For each
 * visible series with assigned axes, the code picks the title object for the series type and
 * decides how it is placed. The choices are a layout computed from its alignment and margins, a
 * stored locked position, an unlocked automatic placement handed to m_viewXY.m_autoLabelLocator,
 * or a position from csmeh. Placed titles become BatchTextDrawItem objects sorted into three local
 * lists: free, limited to graph margins, and limited to a stack segment. Each list is then drawn
 * with its own clipping once all axes are done. Titles of hidden series, and hidden titles under
 * automatic placement, are still reported to the locator.
 */
using Arction.RenderingDefinitions;
using Arction.RenderingEngine11;
using Arction.RenderingEngine;
using Arction.Wpf.ChartingMVVM.AutoLabelLocators;
using Arction.Wpf.ChartingMVVM.Axes;
using Arction.Wpf.ChartingMVVM.Elements;
using Arction.Wpf.ChartingMVVM.Elements.ControlWidgets;
using Arction.Wpf.ChartingMVVM.Legends;
using Arction.Wpf.ChartingMVVM.Painters;
using Arction.Wpf.ChartingMVVM.SeriesXY;
using Arction.Wpf.ChartingMVVM.Shapes;
using Arction.Wpf.ChartingMVVM.Titles;
using Arction.Wpf.ChartingMVVM.Tools;
using Arction.Wpf.ChartingMVVM.Views;
using Arction.Wpf.ChartingMVVM.Views.ViewXY;
using Arction.Wpf.ChartingMVVM;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Controls;
using System.Windows;
using System;

namespace Arction.Wpf.ChartingMVVM
{
   public sealed partial class LightningChart : ContentControl, IWeakEventListener, IChartNode, IChartNodeInt, IDisposable
   {
      /// <summary>
      /// Builds and draws all series titles for the current frame. Uses the margins in m_viewXY,
      /// the width rdxkc and the height rdxkb, and caches measured sizes and rectangles on each
      /// title for later frames.
      /// </summary>
      private void csmdk()
      {
         float titleX;
         float titleY;
         // The alignment and position variables live outside the loops, so a branch that does not
         // assign them passes on the values from the previous series.
         Alignment alignY = Alignment.Center;
         Alignment alignX = Alignment.Center;
         new PointFloat(0.0f, 0.0f);
         PointFloat titlePos = new PointFloat(0.0f, 0.0f);
         // Collects titles drawn in one batch with no clip change.
         List<BatchTextDrawItem> freeItems = new List<BatchTextDrawItem>();
         // Collects titles drawn in one batch clipped to the graph area xmigm.
         List<BatchTextDrawItem> marginItems = new List<BatchTextDrawItem>();
         // Collects titles drawn one by one, each clipped to its own Y axis segment.
         List<BatchTextDrawItem> segmentItems = new List<BatchTextDrawItem>();
         // The list chosen for the current series. Polygon and Band titles never reassign it, but
         // they are area titles, so they are never added to it.
         List<BatchTextDrawItem> targetItems = freeItems;
         this.m_viewXY.xmieb.jdpbf<BatchTextDrawItem>();
         if (this.m_viewXY.m_listYAxes != null)
         {
            IList<AxisY> yAxes = this.m_viewXY.m_listYAxes;
            // When the axis list is null, the loop falls back to ryeaq<AxisY>.mkitd.
            foreach (AxisY axisY in (yAxes ?? ryeaq<AxisY>.mkitd))
            {
               IList<SeriesBaseXY> axisSeries = this.m_viewXY.GetSeriesOfAxisY(axisY);
               float segmentTop;
               float segmentHeight;
               // The segment top and height of this Y axis are the vertical reference for every
               // title of the series bound to it.
               axisY.GetGraphSegmentTopAndHeight(out segmentTop, out segmentHeight);
               foreach (SeriesBaseXY series in (IEnumerable<SeriesBaseXY>)axisSeries)
               {
                  BorderedFilledTitle title = (BorderedFilledTitle) null;
                  bool limitInside = true;
                  if (series.m_bVisible)
                  {
                     // When eyyjs returns false, yspxo is called on the series before any of its
                     // titles are handled.
                     if (!series.eyyjs(this.m_viewXY))
                        series.yspxo(this.m_viewXY);
                     // A series with a negative X or Y axis index gets no title processing at all,
                     // not even the hidden-title reporting done for invisible series.
                     if (series.m_iAssignXAxisIndex >= 0 && series.m_iAssignYAxisIndex >= 0)
                     {
                        // With both indices non-negative, bkizp and bkizq must both return true,
                        // or a ChartException stops the whole pass. Titles already queued in the
                        // local lists are then not drawn.
                        if (!this.m_viewXY.bkizp(series))
                           throw new ChartException((object) this, MessageType.InvalidAxisIndexForSeries, ryehn.relyo(30166), false);
                        if (!this.m_viewXY.bkizq(series))
                           throw new ChartException((object) this, MessageType.InvalidAxisIndexForSeries, ryehn.relyo(30103), false);
                        // Area titles (Polygon and Band) set isAreaTitle. They are never drawn
                        // directly here and never get a cached bounds rectangle.
                        bool isAreaTitle = false;
                        // The placement starts as oskrz. It stays oskrz only when the series
                        // matches no branch below, and then title remains null.
                        ryeaz placement = ryeaz.oskrz;
                        SharedFont font;
                        BatchTextDrawItem drawItem;
                        PointFloat center;
                        RectangleRD bounds;
                        // These six series types share one m_title handling path. Only the field
                        // access differs per type.
                        if (series is PointLineSeriesBase || series is BarSeries || (series is StockSeries || series is IntensitySeriesBase) || (series is LineCollection || series is BlockSeriesBase))
                        {
                           SeriesTitle seriesTitle = (SeriesTitle) null;
                           if (series is PointLineSeriesBase)
                              seriesTitle = ((PointLineSeriesBase) series).m_title;
                           else if (series is BarSeries)
                              seriesTitle = ((BarSeries) series).m_title;
                           else if (series is StockSeries)
                              seriesTitle = ((StockSeries) series).m_title;
                           else if (series is IntensitySeriesBase)
                              seriesTitle = ((IntensitySeriesBase) series).m_title;
                           else if (series is LineCollection)
                              seriesTitle = ((LineCollection) series).m_title;
                           else if (series is BlockSeriesBase)
                              seriesTitle = ((BlockSeriesBase) series).m_title;
                           // Limiting to the stack segment wins over limiting to the graph margins
                           // when both are set.
                           if (series.m_bLimitYToStackSegment)
                              targetItems = segmentItems;
                           else if (seriesTitle.m_bLimitInsideGraphMargins)
                              targetItems = marginItems;
                           else
                              targetItems = freeItems;
                           // A hidden title is never drawn. With automatic placement enabled,
                           // point-line, line-collection and block series are still passed to the
                           // locator. All other types are skipped.
                           if (!seriesTitle.m_bVisible)
                           {
                              if (!this.m_viewXY.m_autoLabelLocator.m_bEnableSeriesTitleAutoPlacement)
                                 continue;
                              if (series is PointLineSeriesBase)
                              {
                                 this.m_viewXY.m_autoLabelLocator.gwrud(series as PointLineSeriesBase);
                                 continue;
                              }
                              if (series is LineCollection)
                              {
                                 this.m_viewXY.m_autoLabelLocator.gwrue(series as LineCollection);
                                 continue;
                              }
                              if (!(series is BlockSeriesBase))
                                 continue;
                              this.m_viewXY.m_autoLabelLocator.gwruf(series as BlockSeriesBase);
                              continue;
                           }
                           title = (BorderedFilledTitle) seriesTitle;
                           limitInside = seriesTitle.m_bLimitInsideGraphMargins;
                           // Placement by case: xmiap true gives osksa. With automatic placement
                           // enabled on the locator, a title with m_bAutoPlacement gives osksc
                           // when locked and osksd when not. Every other case gives osksb.
                           if (seriesTitle.xmiap)
                              placement = ryeaz.osksa;
                           else if (this.m_viewXY.m_autoLabelLocator.m_bEnableSeriesTitleAutoPlacement)
                           {
                              if (seriesTitle.m_bAutoPlacement)
                              {
                                 if (seriesTitle.m_bLockAutoPosition)
                                    placement = ryeaz.osksc;
                                 else
                                    placement = ryeaz.osksd;
                              }
                              else
                                 placement = ryeaz.osksb;
                           }
                           else
                              placement = ryeaz.osksb;
                           // osksb computes the position from the title's alignments and the
                           // current margins. The other placements get their position later.
                           if (placement == ryeaz.osksb)
                           {
                              bool outerBorder = seriesTitle.m_border.m_style == BorderType.Outer;
                              float borderWidth = (float) seriesTitle.m_border.m_dWidth;
                              limitInside = seriesTitle.m_bLimitInsideGraphMargins;
                              titleX = 0.0f;
                              titleY = 0.0f;
                              // Left alignment anchors one pixel inside the left margin, pushed in
                              // by the border width for an outer border, and uses Far so the text
                              // extends right from the anchor.
                              if (seriesTitle.m_enumHorizAlign == AlignmentHorizontal.Left)
                              {
                                 titleX = (float) (this.m_viewXY.m_iMarginLeft + 1);
                                 if (outerBorder)
                                    titleX += borderWidth;
                                 alignX = Alignment.Far;
                              }
                              else if (seriesTitle.m_enumHorizAlign == AlignmentHorizontal.Center)
                              {
                                 // The center is the midpoint between the left margin and the
                                 // right plot edge. For example, a left margin of 50, rdxkc of 800
                                 // and a right margin of 30 give (50 + 800 - 30) / 2 = 410.
                                 titleX = (float) ((this.m_viewXY.m_iMarginLeft + this.rdxkc - this.m_viewXY.m_iMarginRight) / 2);
                                 alignX = Alignment.Center;
                              }
                              else
                              {
                                 // Right alignment anchors one pixel inside the right margin,
                                 // pulled in by the border width for an outer border, with Near
                                 // alignment.
                                 titleX = (float) (this.rdxkc - this.m_viewXY.m_iMarginRight - 1);
                                 if (outerBorder)
                                    titleX -= borderWidth;
                                 alignX = Alignment.Near;
                              }
                              // Vertical alignment is taken within the axis segment, not the whole
                              // graph. Top anchors at segmentTop with Far alignment, and bottom
                              // anchors at its lower edge with Near alignment.
                              if (seriesTitle.m_enumVertAlign == AlignmentVertical.Top)
                              {
                                 titleY = segmentTop;
                                 if (outerBorder)
                                    titleY += borderWidth;
                                 alignY = Alignment.Far;
                              }
                              else if (seriesTitle.m_enumVertAlign == AlignmentVertical.Center)
                              {
                                 // The center is segmentTop + segmentHeight / 2: a top of 100 and
                                 // a height of 200 give 200. For a PolygonSeries with center
                                 // horizontal alignment, titleY stays 0 before the offset.
                                 if (!(series is PolygonSeries) || seriesTitle.m_enumHorizAlign != AlignmentHorizontal.Center)
                                    titleY = (segmentTop + segmentTop + segmentHeight) / 2f;
                                 alignY = Alignment.Center;
                              }
                              else
                              {
                                 titleY = segmentTop + segmentHeight;
                                 if (outerBorder)
                                    titleY -= borderWidth;
                                 alignY = Alignment.Near;
                              }
                              // The user offset is added after alignment, so it moves the title
                              // relative to the aligned anchor.
                              titleX += (float) seriesTitle.m_offset.m_iX;
                              titleY += (float) seriesTitle.m_offset.m_iY;
                              if (seriesTitle.m_shadow.m_style == TextShadowStyle.DropShadow)
                                new PointFloat(titleX + (float) seriesTitle.m_shadow.m_offset.m_iX, titleY + (float) seriesTitle.m_shadow.m_offset.m_iY);
                              else if (seriesTitle.m_shadow.m_style == TextShadowStyle.HighContrast)
                                new PointFloat(titleX, titleY);
                              // Only this final anchor is used. It goes into the draw item built
                              // below.
                              titlePos = new PointFloat(titleX, titleY);
                           }
                        }
                        else if (series is PolygonSeries)
                        {
                           // A polygon title is not sorted into any list and gets no computed
                           // layout even under osksb. It is still measured and registered below
                           // but never drawn here.
                           isAreaTitle = true;
                           placement = ryeaz.oskrz;
                           PolygonSeriesTitle polygonTitle = (series as PolygonSeries).m_title;
                           if (!polygonTitle.m_bVisible)
                              continue;
                           title = (BorderedFilledTitle) polygonTitle;
                           if (polygonTitle.xmiap)
                              placement = ryeaz.osksa;
                           else if (this.m_viewXY.m_autoLabelLocator.m_bEnableSeriesTitleAutoPlacement)
                           {
                              if (polygonTitle.m_bAutoPlacement)
                              {
                                 if (polygonTitle.m_bLockAutoPosition)
                                    placement = ryeaz.osksc;
                                 else
                                    placement = ryeaz.osksd;
                              }
                              else
                                 placement = ryeaz.osksb;
                           }
                           else
                              placement = ryeaz.osksb;
                        }
                        else if (series is ConstantLine)
                        {
                           // A constant-line title uses the same horizontal layout as series
                           // titles, but its vertical anchor is the line's own value, not the
                           // segment edges.
                           ConstantLine constantLine = series as ConstantLine;
                           SeriesTitle lineTitle = constantLine.m_title;
                           if (!lineTitle.m_bVisible)
                              continue;
                           // The list choice is the same rule as for the other series titles:
                           // segment limit first, then margin limit, otherwise free.
                           if (series.m_bLimitYToStackSegment)
                              targetItems = segmentItems;
                           else if (lineTitle.m_bLimitInsideGraphMargins)
                              targetItems = marginItems;
                           else
                              targetItems = freeItems;
                           title = (BorderedFilledTitle) lineTitle;
                           limitInside = lineTitle.m_bLimitInsideGraphMargins;
                           if (lineTitle.xmiap)
                              placement = ryeaz.osksa;
                           else if (this.m_viewXY.m_autoLabelLocator.m_bEnableSeriesTitleAutoPlacement)
                           {
                              if (lineTitle.m_bAutoPlacement)
                              {
                                 if (lineTitle.m_bLockAutoPosition)
                                    placement = ryeaz.osksc;
                                 else
                                    placement = ryeaz.osksd;
                              }
                              else
                                 placement = ryeaz.osksb;
                           }
                           else
                              placement = ryeaz.osksb;
                           if (placement == ryeaz.osksb)
                           {
                              if (lineTitle.m_enumHorizAlign == AlignmentHorizontal.Left)
                              {
                                 titleX = (float) (this.m_viewXY.m_iMarginLeft + 1);
                                 if (lineTitle.m_border.m_style == BorderType.Outer)
                                    titleX += (float) lineTitle.m_border.m_dWidth;
                                 alignX = Alignment.Far;
                              }
                              else if (lineTitle.m_enumHorizAlign == AlignmentHorizontal.Center)
                              {
                                 titleX = (float) ((this.m_viewXY.m_iMarginLeft + this.rdxkc - this.m_viewXY.m_iMarginRight) / 2);
                                 alignX = Alignment.Center;
                              }
                              else
                              {
                                 titleX = (float) (this.rdxkc - this.m_viewXY.m_iMarginRight - 1);
                                 if (lineTitle.m_border.m_style == BorderType.Outer)
                                    titleX -= (float) lineTitle.m_border.m_dWidth;
                                 alignX = Alignment.Near;
                              }
                              // The line value is converted to a screen Y within this axis segment
                              // through xmiar.kwhvo and rounded to a whole pixel.
                              titleY = (float) MathRoutines.RoundToInt(constantLine.xmiar.kwhvo(constantLine.m_dValue, segmentTop, segmentHeight));
                              // The vertical alignment mapping here is the reverse of the series
                              // branch. Top uses Near and moves down by an outer border width, and
                              // bottom uses Far and moves up, both relative to the line's Y.
                              if (lineTitle.m_enumVertAlign == AlignmentVertical.Top)
                              {
                                 alignY = Alignment.Near;
                                 if (lineTitle.m_border.m_style == BorderType.Outer)
                                    titleY += (float) lineTitle.m_border.m_dWidth;
                              }
                              else if (lineTitle.m_enumVertAlign == AlignmentVertical.Center)
                              {
                                 alignY = Alignment.Center;
                              }
                              else
                              {
                                 alignY = Alignment.Far;
                                 if (lineTitle.m_border.m_style == BorderType.Outer)
                                    titleY -= (float) lineTitle.m_border.m_dWidth;
                              }
                              // A segment-limited line title is dropped when its anchor lies more
                              // than half the measured text height outside the segment. For a top
                              // of 100, a height of 200 and a text height of 20, only Y values
                              // from 90 to 310 are kept.
                              if (constantLine.m_bLimitYToStackSegment)
                              {
                                 SharedFont lineFont = title.xmhzl;
                                 // The text is measured through rdxnq only when no size is cached
                                 // in xmioi. The cached size is reused by the later measuring
                                 // step.
                                 if (title.xmioi == RectangleRD.Empty)
                                    title.xmioi = this.rdxnq(title.m_strTitleText, lineFont);
                                 float halfHeight = title.xmioi.Height / 2f;
                                 if (titleY < segmentTop - halfHeight || segmentTop + segmentHeight + halfHeight < titleY)
                                    continue;
                              }
                              // The offset is applied after the segment check, so an offset cannot
                              // bring back a title whose line is outside the segment.
                              titleX += (float) lineTitle.m_offset.m_iX;
                              titleY += (float) lineTitle.m_offset.m_iY;
                              if (lineTitle.m_shadow.m_style == TextShadowStyle.DropShadow)
                                new PointFloat(titleX + (float) lineTitle.m_shadow.m_offset.m_iX, titleY + (float) lineTitle.m_shadow.m_offset.m_iY);
                              else if (lineTitle.m_shadow.m_style == TextShadowStyle.HighContrast)
                                new PointFloat(titleX, titleY);
                              titlePos = new PointFloat(titleX, titleY);
                           }
                        }
                        else if (series is Band)
                        {
                           // A band title is an area title like the polygon title. It is placed by
                           // the same rule but never drawn directly.
                           isAreaTitle = true;
                           SeriesTitle bandTitle = (series as Band).m_title;
                           if (!bandTitle.m_bVisible)
                              continue;
                           title = (BorderedFilledTitle) bandTitle;
                           if (bandTitle.xmiap)
                              placement = ryeaz.osksa;
                           else if (this.m_viewXY.m_autoLabelLocator.m_bEnableSeriesTitleAutoPlacement)
                           {
                              if (bandTitle.m_bAutoPlacement)
                              {
                                 if (bandTitle.m_bLockAutoPosition)
                                    placement = ryeaz.osksc;
                                 else
                                    placement = ryeaz.osksd;
                              }
                              else
                                 placement = ryeaz.osksb;
                           }
                           else
                              placement = ryeaz.osksb;
                        }
                        // Reached only when one of the branches above set a visible title. Other
                        // series types fall through without a title.
                        if (title != null && title.m_bVisible)
                        {
                           // For osksa under automatic placement, the title is given to gwrvu and
                           // its series is passed to the locator by type before positioning.
                           if (placement == ryeaz.osksa && this.m_viewXY.m_autoLabelLocator.m_bEnableSeriesTitleAutoPlacement)
                           {
                              this.m_viewXY.m_autoLabelLocator.gwrvu(title);
                              if (series is PointLineSeriesBase)
                                 this.m_viewXY.m_autoLabelLocator.gwrud(series as PointLineSeriesBase);
                              else if (series is LineCollection)
                                 this.m_viewXY.m_autoLabelLocator.gwrue(series as LineCollection);
                              else if (series is BlockSeriesBase)
                                 this.m_viewXY.m_autoLabelLocator.gwruf(series as BlockSeriesBase);
                           }
                           font = title.xmhzl;
                           // The size is measured once and cached in xmioi. When it is empty, as
                           // after a reset, it is measured again from the text and font.
                           if (title.xmioi == RectangleRD.Empty)
                              title.xmioi = this.rdxnq(title.m_strTitleText, font);
                           // A non-empty xmior, stored at the end of the previous pass, is
                           // restored into xmioo before this pass uses it.
                           if (title.xmior != RectangleRD.Empty)
                              title.xmioo = title.xmior;
                           if (placement == ryeaz.osksa)
                           {
                              // csmeh supplies the anchor and may change both alignments through
                              // its ref parameters.
                              titlePos = this.csmeh(title, ref alignY, ref alignX);
                              new PointFloat(titlePos.X + (float) title.m_shadow.m_offset.m_iX, titlePos.Y + (float) title.m_shadow.m_offset.m_iY);
                           }
                           else if (placement == ryeaz.osksc)
                           {
                              // A locked automatic title is rebuilt from its stored data
                              // coordinates in xmioh. X goes through the series' X axis and Y
                              // through its Y axis within this segment, each truncated to an int
                              // and centered on the result.
                              titlePos.X = (int) series.xmiaq.fpfkv(title.xmioh.wnavf, false, (IList<DoublePointFloat>) null);
                              titlePos.Y = (int) series.xmiar.kwhvo(title.xmioh.wnavg, segmentTop, segmentHeight);
                              alignX = Alignment.Center;
                              alignY = Alignment.Center;
                           }
                           // The draw item takes the title's cached size by reference.
                           drawItem = new BatchTextDrawItem((object) series, (object) title, title.m_strTitleText, new PointFloat(titlePos.X, titlePos.Y), font, title.xmhzk, alignX, alignY, title.m_dAngle, ref title.xmioi);
                           // cslws resolves the anchor and alignment into the text center. The
                           // bounds are then a rectangle of the measured size centered on it. For
                           // example, a center of (200, 150) and a size of 80 × 20 give (160, 140,
                           // 80, 20).
                           center = this.cslws(drawItem, this.rdxnq);
                           bounds = new RectangleRD(center.X - title.xmioi.Width / 2f, center.Y - title.xmioi.Height / 2f, title.xmioi.Width, title.xmioi.Height);
                           if (!isAreaTitle)
                           {
                              // Non-area titles store whole-pixel bounds in xmioo, call hvljx,
                              // then copy the bounds into xmior for the restore step on the next
                              // pass.
                              title.xmioo = new RectangleRD((float) (int) bounds.Left, (float) (int) bounds.Top, (float) (int) bounds.Width, (float) (int) bounds.Height);
                              title.hvljx();
                              title.xmior = title.xmioo;
                           }
                           RectangleRD segmentClip;
                           // The title is drawn in this pass only when it is not an area title and
                           // not an unlocked automatic placement. Those are left to the locator,
                           // and drawItem is set to null for them.
                           if (!isAreaTitle && placement != ryeaz.osksd)
                           {
                              this.m_rd.GetClipRect();
                              segmentClip = new RectangleRD(this.m_viewXY.xmigm.X, segmentTop, this.m_viewXY.xmigm.Width, segmentHeight);
                              // csmdi draws the title's fill and border. A segment-limited series
                              // clips to its own segment strip of the graph area. Other series
                              // clip to xmigm only when limitInside is true.
                              if (series.m_bLimitYToStackSegment)
                                this.csmdi(bounds, new PointFloat(0.5f, 0.5f), title.m_fill, true, segmentClip, title.m_dAngle, title.m_border.m_style, (float) title.m_border.m_dWidth, title.m_border.xmhze, title.m_border.xmhzf, false);
                              else
                                this.csmdi(bounds, new PointFloat(0.5f, 0.5f), title.m_fill, limitInside, this.m_viewXY.xmigm, title.m_dAngle, title.m_border.m_style, (float) title.m_border.m_dWidth, title.m_border.xmhze, title.m_border.xmhzf, false);
                              // The highlight color replaces the text color only when this title
                              // is the object held by xmidx.hqqbf and highlighting is not None.
                              if (title == this.m_viewXY.xmidx.hqqbf && title.m_mouseHighlight != GraphicsSetMouseHighlight.None)
                                 drawItem.m_color = this.csmdm(title);
                              // Shadow items from iasig go into the list ahead of the text item.
                              targetItems.AddRange((IEnumerable<BatchTextDrawItem>) title.m_shadow.iasig(drawItem));
                              targetItems.Add(drawItem);
                           }
                           else
                              drawItem = (BatchTextDrawItem) null;
                           ryeds autoLabel = (ryeds) null;
                           // titleRect copies the bounds stored on the title. For area titles this
                           // is the rectangle restored from xmior, if any.
                           RectangleRD titleRect = new RectangleRD(title.xmioo.X, title.xmioo.Y, title.xmioo.Width, title.xmioo.Height);
                           // Only automatic placement (osksc or osksd) on these series types and
                           // on constant lines gets a ryeds entry. Polygon and Band titles never
                           // do.
                           if (series is PointLineSeriesBase || series is BarSeries || (series is StockSeries || series is IntensitySeriesBase) || (series is LineCollection || series is BlockSeriesBase))
                           {
                              SeriesTitle autoTitle = (SeriesTitle) null;
                              if (series is PointLineSeriesBase)
                                 autoTitle = ((PointLineSeriesBase) series).m_title;
                              else if (series is BarSeries)
                                 autoTitle = ((BarSeries) series).m_title;
                              else if (series is StockSeries)
                                 autoTitle = ((StockSeries) series).m_title;
                              else if (series is IntensitySeriesBase)
                                 autoTitle = ((IntensitySeriesBase) series).m_title;
                              else if (series is LineCollection)
                                 autoTitle = ((LineCollection) series).m_title;
                              else if (series is BlockSeriesBase)
                                 autoTitle = ((BlockSeriesBase) series).m_title;
                              if (placement == ryeaz.osksd || placement == ryeaz.osksc)
                              {
                                 // The ryeds object is created once and kept on the title in
                                 // xmiol. Later passes update its draw item in place instead of
                                 // making a new one.
                                 if (autoTitle.xmiol == null)
                                    autoTitle.xmiol = new ryeds(new BatchTextDrawItem((object) series, (object) autoTitle, autoTitle.m_strTitleText, new PointFloat(), font, autoTitle.xmhzk, Alignment.Center, Alignment.Center, autoTitle.m_dAngle, ref titleRect));
                                 else {
                                      autoTitle.xmiol.xkqks.m_color = autoTitle.xmhzk;
                                      autoTitle.xmiol.xkqks.m_dAngle = autoTitle.m_dAngle;
                                      autoTitle.xmiol.xkqks.m_font = font;
                                      autoTitle.xmiol.xkqks.m_objectRelated = (object) series;
                                      autoTitle.xmiol.xkqks.m_strText = autoTitle.m_strTitleText;
                                      autoTitle.xmiol.xkqks.m_titleRelated = (object) autoTitle;
                                      // An unlocked title has xkqkv set to NaN and xkqkx cleared
                                      // on every pass. A locked title keeps both values.
                                      if (!autoTitle.m_bLockAutoPosition)
                                      {
                                         autoTitle.xmiol.xkqkv = new PointDouble2D(double.NaN, double.NaN);
                                         autoTitle.xmiol.xkqkx = (IList<DoublePointFloat>) null;
                                      }
                                 }
                                 autoLabel = autoTitle.xmiol;
                              }
                           }
                           else if (series is ConstantLine)
                           {
                              // Constant-line titles repeat the same create-or-refresh steps for
                              // their ryeds entry.
                              SeriesTitle lineAutoTitle = (series as ConstantLine).m_title;
                              if (placement == ryeaz.osksd || placement == ryeaz.osksc)
                              {
                                 if (lineAutoTitle.xmiol == null)
                                    lineAutoTitle.xmiol = new ryeds(new BatchTextDrawItem((object) series, (object) lineAutoTitle, lineAutoTitle.m_strTitleText, new PointFloat(), font, lineAutoTitle.xmhzk, Alignment.Center, Alignment.Center, lineAutoTitle.m_dAngle, ref titleRect));
                                 else
                                 {
                                    lineAutoTitle.xmiol.xkqks.m_color = lineAutoTitle.xmhzk;
                                    lineAutoTitle.xmiol.xkqks.m_dAngle = lineAutoTitle.m_dAngle;
                                    lineAutoTitle.xmiol.xkqks.m_font = font;
                                    lineAutoTitle.xmiol.xkqks.m_objectRelated = (object) series;
                                    lineAutoTitle.xmiol.xkqks.m_strText = lineAutoTitle.m_strTitleText;
                                    lineAutoTitle.xmiol.xkqks.m_titleRelated = (object) lineAutoTitle;
                                    if (!lineAutoTitle.m_bLockAutoPosition)
                                    {
                                       lineAutoTitle.xmiol.xkqkv = new PointDouble2D(double.NaN, double.NaN);
                                       lineAutoTitle.xmiol.xkqkx = (IList<DoublePointFloat>) null;
                                    }
                                 }
                                 autoLabel = lineAutoTitle.xmiol;
                              }
                           }
                           // An unlocked automatic title goes to the locator through gwrua and is
                           // not added to any list here. Every drawn title is reported through
                           // gwrub and also added to xmieb.
                           if (placement == ryeaz.osksd)
                           {
                              if (autoLabel != null)
                                 this.m_viewXY.m_autoLabelLocator.gwrua(autoLabel);
                           }
                           else if (drawItem != null)
                           {
                              this.m_viewXY.m_autoLabelLocator.gwrub(drawItem);
                              this.m_viewXY.xmieb.Add(drawItem);
                           }
                        }
                     }
                  }
                  else
                  {
                     // A hidden series still reports its title to gwrvu, for every series type
                     // that has a title.
                     BorderedFilledTitle hiddenTitle = (BorderedFilledTitle) null;
                     if (series is PointLineSeriesBase)
                        hiddenTitle = (BorderedFilledTitle) ((PointLineSeriesBase) series).m_title;
                     else if (series is BarSeries)
                        hiddenTitle = (BorderedFilledTitle) ((BarSeries) series).m_title;
                     else if (series is StockSeries)
                        hiddenTitle = (BorderedFilledTitle) ((StockSeries) series).m_title;
                     else if (series is IntensitySeriesBase)
                        hiddenTitle = (BorderedFilledTitle) ((IntensitySeriesBase) series).m_title;
                     else if (series is ConstantLine)
                        hiddenTitle = (BorderedFilledTitle) (series as ConstantLine).m_title;
                     else if (series is Band)
                        hiddenTitle = (BorderedFilledTitle) (series as Band).m_title;
                     else if (series is PolygonSeries)
                        hiddenTitle = (BorderedFilledTitle) (series as PolygonSeries).m_title;
                     else if (series is LineCollection)
                        hiddenTitle = (BorderedFilledTitle) (series as LineCollection).m_title;
                     else if (series is BlockSeriesBase)
                        hiddenTitle = (BorderedFilledTitle) (series as BlockSeriesBase).m_title;
                     if (hiddenTitle != null)
                        this.m_viewXY.m_autoLabelLocator.gwrvu(hiddenTitle);
                  }
               }
            }
         }
         // The free titles are drawn first in one batch, with no clip change.
         if (freeItems.Count > 0)
         {
            this.m_rd.DrawRotatedStringBatch((IList<BatchTextDrawItem>) freeItems, false);
            freeItems.jdpbf<BatchTextDrawItem>();
         }
         if (segmentItems.Count > 0)
         {
            // The clip in place is saved here and restored after the per-item clips.
            RectangleRD savedClip = this.m_rd.GetClipRect();
            foreach (BatchTextDrawItem batchTextDrawItem in segmentItems)
            {
               object relatedTitle = batchTextDrawItem.m_titleRelated;
               // The owning series is found from the title stored on each draw item. Items whose
               // owner is not a SeriesBaseXY are not drawn.
               object owner = (relatedTitle as SeriesTitle).xmhzh;
               SeriesBaseXY seriesBaseXY = owner as SeriesBaseXY;
               if (seriesBaseXY != null)
               {
                  // When xmiar is null, the fallback strip is the plot height between the margins.
                  // For example, rdxkb of 600 with margins of 40 and 30 gives top 40 and height
                  // 530.
                  float top = (float)this.m_viewXY.m_iMarginTop;
                  float height = (float)(this.rdxkb - top - this.m_viewXY.m_iMarginBottom);
                  if (seriesBaseXY.xmiar != null)
                     seriesBaseXY.xmiar.GetGraphSegmentTopAndHeight(out top, out height);
                  // Each segment item is drawn alone, clipped to the graph area's X range and its
                  // own axis segment's Y range.
                  this.m_rd.SetClipRect(new RectangleRD(this.m_viewXY.xmigm.X, top, this.m_viewXY.xmigm.Width, height));
                  this.m_rd.DrawRotatedString(batchTextDrawItem);
               }
            }
            this.m_rd.SetClipRect(savedClip);
            segmentItems.jdpbf<BatchTextDrawItem>();
         }
         // The method returns here when no title asked to stay inside the graph margins.
         if (marginItems.Count <= 0)
            return;
         RectangleRD savedMarginClip = this.m_rd.GetClipRect();
         // Margin-limited titles are drawn last in one batch clipped to xmigm, and then the
         // earlier clip is put back.
         this.m_rd.SetClipRect(this.m_viewXY.xmigm);
         this.m_rd.DrawRotatedStringBatch((IList<BatchTextDrawItem>) marginItems, false);
         this.m_rd.SetClipRect(savedMarginClip);
         marginItems.jdpbf<BatchTextDrawItem>();
      }
   }
}
