/*
 * Renders the XY view's content one X-axis segment at a time. For each effective segment of an X
 * axis, the render methods save the shared margin state (rdxri, rdxrk and the view's
 * m_iMarginLeft/m_iMarginRight), narrow it to that segment's rectangle, pick a clip rectangle, and
 * draw grids, bands, series, overlays and annotations in a fixed layer order before restoring the
 * saved values. Internal_Get_AxisX_Effective_Segment stores the chosen segment map and segment on
 * the axis. The block and digital line series renderers later read them back through
 * xa.m_activeSegment and m_iSegmentOffsetSegment, so it runs before them in
 * Internal_Render_AxisX_Segment. Those series are drawn either one at a time or in one combined
 * call, as PrepareSeriesRendering decides, and the layout helper recomputes margins and graph
 * segment info when size, axis count or margins change.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Arction.RenderingEngine;
using Arction.RenderingDefinitions;
using Arction.Wpf.ChartingMVVM.Views.ViewXY;
using Arction.Wpf.ChartingMVVM.Views;
using System.Security.Permissions;
using System.Text;
using System.Windows.Threading;
using System.Windows.Interop;
using System.Windows.Media.Effects;
using System.Linq;
using Arction.Wpf.ChartingMVVM.Axes;
using Arction.Wpf.ChartingMVVM.SeriesXY;
using Arction.Wpf.ChartingMVVM.Annotations;
using Arction.Wpf.ChartingMVVM.LegendBoxes;

namespace Arction.Wpf.ChartingMVVM
{
    public sealed partial class LightningChart : ContentControl, IWeakEventListener, IChartNode, IChartNodeInt, IDisposable
    {
        /// <summary>
        /// Draws the visible annotations whose behind-series and behind-axes flags both match the
        /// arguments, once for each effective segment. A mode value of 0 means graph segments; any
        /// other value means axis segments. Annotations bound to another X axis are skipped, while
        /// unbound ones are drawn on every call. Each drawn annotation is recorded once in rdxqw,
        /// and the margins and renderer clip rectangle are put back to their values on entry.
        /// </summary>
        void Internal_Render_AnnotationList(AxisX xa, int iAxisXSegmentOrSegments, int iRenderPass, List<EffectiveSegment> segmentList, bool bRenderedBehindSeries, bool bRenderBehindAxes)
        {
            // A null or empty segment list draws nothing and leaves all shared state untouched.
            if (segmentList != null && 0 < segmentList.Count)
            {
                // These values are overwritten for every segment in the loop, so they are saved
                // here and restored after it; later rendering then sees the view's own margins
                // again.
                int old_m_iRight_relative = rdxrk;
                int old_m_iLeft_relative = rdxri;
                int old_marginLeft = m_viewXY.m_iMarginLeft;
                int old_marginRight = m_viewXY.m_iMarginRight;
                RectangleRD old_ClipRect = m_rd.GetClipRect();

                // Depends only on the axis and the mode, not on the segment index, so it is
                // computed once outside the loop.
                bool direct_transform = xa.IsInRangeOfAllSegments(iAxisXSegmentOrSegments);

                for (int i = 0; i < segmentList.Count; i++)
                {
                    EffectiveSegment effSegment = segmentList[i];
                    // Margins are measured from the edges of the rdxkc width: with rdxkc 800 and a
                    // segment spanning 100..500, left becomes 100 and right becomes 800 - 500 =
                    // 300.
                    m_viewXY.m_iMarginLeft = rdxri = (int)effSegment.m_rect.Left;
                    m_viewXY.m_iMarginRight = rdxrk = (int)(rdxkc - effSegment.m_rect.Right);

                    RectangleRD rect;

                    if (iAxisXSegmentOrSegments == 0)
                    {
                        xa.m_iSegmentOffsetSegment = i;

                        if (direct_transform)
                        {
                            // With a direct transform, the rect is this segment's horizontal span
                            // combined with the vertical span of m_rectAxisLine_g.
                            rect = new RectangleRD((int)effSegment.m_rect.X, (int)xa.m_rectAxisLine_g.Y, (int)effSegment.m_rect.Width, (int)xa.m_rectAxisLine_g.Height);
                        }
                        else
                        {
                            // Without a direct transform, every segment gets the same full graph
                            // rect.
                            rect = xa.m_rectAxisLine_g;
                        }
                    }
                    else
                    {
                        xa.m_iSegmentOffsetAxis = i;

                        if (direct_transform)
                        {
                            // The axis-segment branch also takes Y and Height from
                            // m_rectAxisLine_g, so it produces the same rect as the graph branch.
                            rect = new RectangleRD((int)effSegment.m_rect.X, (int)xa.m_rectAxisLine_g.Y, (int)effSegment.m_rect.Width, (int)xa.m_rectAxisLine_g.Height);
                        }
                        else
                        {
                            // Without a direct transform, axis segments use the axis rect
                            // m_rectAxisLine_s in place of the graph rect.
                            rect = xa.m_rectAxisLine_s;
                        }
                    }


                    // Besides returning the segment, this sets xa.m_activeSegmentMap and
                    // xa.m_activeSegment for the annotation renderer.
                    EffectiveSegment effAxisSegment = Internal_Get_AxisX_Effective_Segment(iAxisXSegmentOrSegments, xa, i);

                    // AnnotationXY
                    IList<AnnotationXY> listAnnotationsXY = m_viewXY.m_listAnnotations;
                    if (listAnnotationsXY != null)
                    {
                        foreach (AnnotationXY annotationXY in listAnnotationsXY)
                        {
                            // An annotation is drawn only when both of its layer settings equal
                            // the arguments, so one call handles one combination of the
                            // behind-series and behind-axes flags.
                            if (annotationXY.m_bVisible &&
                                annotationXY.m_bBehind == bRenderedBehindSeries &&
                                annotationXY.m_bRenderBehindAxes == bRenderBehindAxes)
                            {
                                // Axis-bound annotations are drawn only on their own axis, using
                                // that axis' minimum and maximum along with the effective segment.
                                if (annotationXY.m_assignedAxisX != null)
                                {
                                    if (annotationXY.m_assignedAxisX == xa)
                                    {
                                        Internal_Render_AnnotationXY(
                                            annotationXY.m_assignedAxisX.m_dMinimum, annotationXY.m_assignedAxisX.m_dMaximum,
                                            iAxisXSegmentOrSegments, iRenderPass,
                                            rect, annotationXY, effAxisSegment
                                        );
                                    }
                                }
                                else
                                {
                                    // Unbound annotations use the range of the first X axis and
                                    // get no effective segment.
                                    Internal_Render_AnnotationXY(
                                        m_viewXY.m_listXAxes[0].m_dMinimum, m_viewXY.m_listXAxes[0].m_dMaximum,
                                        iAxisXSegmentOrSegments, iRenderPass,
                                        rect, annotationXY, null
                                    );
                                }

                                // An annotation drawn for several segments is still added to rdxqw
                                // only once.
                                if (!rdxqw.Contains(annotationXY))
                                {
                                    rdxqw.Add(annotationXY);
                                }
                            }
                        }
                    }
                }

                rdxrk = old_m_iRight_relative;
                rdxri = old_m_iLeft_relative;

                m_viewXY.m_iMarginLeft = old_marginLeft;
                m_viewXY.m_iMarginRight = old_marginRight;

                // Restores the clip rectangle captured at entry, so the caller keeps the clip it
                // had set.
                m_rd.SetClipRect(old_ClipRect);
            }
        }

        /// <summary>
        /// Renders ticks for the first rdxsa entries of rdxry, but only while rdxsc is set.
        /// </summary>
        void Internal_ViewXY_RenderAxesY()
        {
            if (rdxsc)
            {
                // The flag is cleared before the loop, so repeated calls do nothing until rdxsc is
                // set again.
                rdxsc = false;

                for (int i = 0; i < rdxsa; i++)
                {
                    rdxry[i].Internal_Render_Ticks();
                }
            }
        }

        /// <summary>
        /// Calls Internal_BeginUpdateLayoutAndMargins first. If the width, the axis count or any of
        /// the four margins differ from the stored values, it invalidates the layout and may run a
        /// layout update and recompute the legend box layouts; each of these sets rdxjg. While
        /// rdxjg is set, it refreshes the graph segment info around a second begin-update call and
        /// then clears the flag.
        /// </summary>
        void Internal_AxesXUpdateMarginsAndLayout(int iWidth, int iAxesCount, int marginLeft, int marginRight, int marginTop, int marginBottom, YAxesLayout layout)
        {
            Internal_BeginUpdateLayoutAndMargins(layout);

            // A single differing value is enough: for example, a width change from 800 to 900 with
            // everything else equal still triggers the invalidation.
            if ((rdxru != iWidth) ||
                (rdxsa != iAxesCount) ||
                (marginLeft != m_viewXY.m_iMarginLeft) ||
                (marginTop != m_viewXY.m_iMarginTop) ||
                (marginRight != m_viewXY.m_iMarginRight) ||
                (marginBottom != m_viewXY.m_iMarginBottom))
            {
                m_viewXY.InvalidateLayout();

                // The layout update runs only when the render-mode margin update reports a change,
                // and it skips analyzing X-axis segments.
                if (m_viewXY.UpdateMarginsForXAxesRenderModes())
                {
                    m_viewXY.UpdateLayout(analyzeAxesXSegments: false);

                    // rdxjg requests the segment-info refresh below.
                    rdxjg = true;
                }

                if (m_viewXY.m_bAutoSpaceLegendBoxes)
                {
                    // Legend box layouts are recomputed whenever the view auto-spaces legend
                    // boxes, whether or not the margins changed.
                    rdxpf.CalculateAllLegendBoxLayouts();

                    rdxjg = true;
                }
            }

            if (rdxjg)
            {
                m_viewXY.InvalidateLayout();

                // Segment info is refreshed first so it is current when
                // Internal_BeginUpdateLayoutAndMargins runs, and again afterwards so the stored
                // value matches the layout that call produces.
                m_viewXY.m_graphSegmentInfo = m_viewXY.GetGraphSegmentInfo();

                Internal_BeginUpdateLayoutAndMargins(layout);

                m_viewXY.m_graphSegmentInfo = m_viewXY.GetGraphSegmentInfo();

                // Cleared so the refresh runs once per request.
                rdxjg = false;
            }
        }

        /// <summary>
        /// Renders one X axis across its effective segments. When the axis is in range of all
        /// segments it sets the direct segment transform and updates the Y-axis transforms;
        /// otherwise it resets the segment transform. For each segment it then narrows the margins,
        /// picks a rect, and hands the segment's min/max to Internal_Render_AxisX_Segment. Margins
        /// are restored at the end, while the clip is left to the segment renderer, which clears
        /// it.
        /// </summary>
        void Internal_Render_AxisX_Segments(int iAxisXSegmentOrSegments, int iRenderPass, bool bRenderOverlays, bool bGridRendered, int iAxisIndex, AxisX xa, List<EffectiveSegment> segmentList)
        {
            if (segmentList != null && 0 < segmentList.Count)
            {
                int old_m_iLeft_relative = rdxri;
                int old_m_iRight_relative = rdxrk;
                int old_marginLeft = m_viewXY.m_iMarginLeft;
                int old_marginRight = m_viewXY.m_iMarginRight;

                bool direct_transform = false;

                if (xa.IsInRangeOfAllSegments(iAxisXSegmentOrSegments))
                {
                    // The transform is chosen once for all segments, and the Y-axis transforms are
                    // updated right after it.
                    Internal_SetDirectSegmentTransform();
                    Internal_UpdateAxisYTransforms();
                    direct_transform = true;
                }
                else
                {
                    // Without a direct transform, the per-segment rects below fall back to the
                    // whole graph or axis rect.
                    m_viewXY.ResetSegmentTransform();
                }

                // The margins were saved before this call, so any change it makes is overwritten
                // for each segment and rolled back to the saved values after the loop.
                m_viewXY.UpdateMarginsForXAxesRenderModes();

                for (int i = 0; i < segmentList.Count; i++)
                {
                    EffectiveSegment effSegment = segmentList[i];
                    // Same relative margin arithmetic as in the annotation loop: the left edge
                    // directly, and the right edge as the distance from rdxkc.
                    rdxri = m_viewXY.m_iMarginLeft = (int)effSegment.m_rect.Left;
                    rdxrk = m_viewXY.m_iMarginRight = (int)(rdxkc - effSegment.m_rect.Right);

                    RectangleRD rect;

                    if (iAxisXSegmentOrSegments == 0)
                    {
                        xa.m_iSegmentOffsetSegment = i;

                        if (direct_transform)
                        {
                            rect = new RectangleRD((int)effSegment.m_rect.X, (int)xa.m_rectAxisLine_g.Y, (int)effSegment.m_rect.Width, (int)xa.m_rectAxisLine_g.Height);
                        }
                        else
                        {
                            rect = xa.m_rectAxisLine_g;
                        }
                    }
                    else
                    {
                        xa.m_iSegmentOffsetAxis = i;

                        if (direct_transform)
                        {
                            rect = new RectangleRD((int)effSegment.m_rect.X, (int)xa.m_rectAxisLine_g.Y, (int)effSegment.m_rect.Width, (int)xa.m_rectAxisLine_g.Height);
                        }
                        else
                        {
                            rect = xa.m_rectAxisLine_s;
                        }
                    }

                    // The segment minimum is also passed as dStart, so each segment's drawing
                    // starts at its own lower bound.
                    Internal_Render_AxisX_Segment(iAxisXSegmentOrSegments, iRenderPass, bRenderOverlays, bGridRendered, iAxisIndex,
                        effSegment.m_dMin, effSegment.m_dMax, effSegment.m_dMin, rect, xa, i);
                }

                rdxri = old_m_iLeft_relative;
                rdxrk = old_m_iRight_relative;

                m_viewXY.m_iMarginLeft = old_marginLeft;
                m_viewXY.m_iMarginRight = old_marginRight;
            }
        }

        /// <summary>
        /// Draws one segment's content from back to front: grid (unless already drawn), bands,
        /// intensity and behind-series layers, graph border, overlays, splitters, all series kinds,
        /// above-series layers, text, markers, constant lines and the top band layer. Width,
        /// margins and clip are restored on both exit paths.
        /// </summary>
        void Internal_Render_AxisX_Segment(int iAxisXSegmentOrSegments, int iRenderPass, bool bRenderOverlays, bool bGridRendered, int iAxisIndex,
            double dMin, double dMax, double dStart, RectangleRD rectSegment, AxisX xa, int iSegmentIndex)
        {
            // Saved because the series renderers read rdxkc, rdxri and rdxrk (see the graph width
            // in Internal_Render_BlockSeries); both exit paths write them back, along with the
            // view margins.
            int old_width = rdxkc;
            int old_m_iLeft_relative = rdxri;
            int old_m_iRight_relative = rdxrk;

            bool direct_transform = xa.IsInRangeOfAllSegments(iAxisXSegmentOrSegments);
            // Sets xa.m_activeSegment for this index; the block and digital renderers below take
            // their clip starting point from it.
            EffectiveSegment effSegment = Internal_Get_AxisX_Effective_Segment(iAxisXSegmentOrSegments, xa, iSegmentIndex);

            // When the grid was already drawn (as Internal_Render_AxesX_Grids does per segment),
            // it is skipped here; otherwise it is drawn first and the segment clip is applied
            // afterwards.
            if (!bGridRendered)
            {
                Internal_Render_AxisXGrid(xa, iAxisXSegmentOrSegments, iRenderPass, dMin, dMax, iAxisIndex, effSegment);
                m_rd.SetClipRect(rectSegment);
            }

            // Internal_Render_Bands is called three times with the flag pairs (true,true),
            // (false,true) and, at the end, (true,false), each pair selecting a different layer;
            // only this first call also runs for sub-pixel segments.
            Internal_Render_Bands(xa, dMin, dMax, iAxisXSegmentOrSegments, iRenderPass, rectSegment, true, true, effSegment);

            // A segment narrower than one pixel gets only the first band layer; state is then
            // restored and nothing else is drawn.
            if (rectSegment.Width < 1f)
            {
                rdxkc = old_width;
                rdxri = old_m_iLeft_relative;
                rdxrk = old_m_iRight_relative;
                m_viewXY.m_iMarginLeft = rdxri;
                m_viewXY.m_iMarginRight = rdxrk;
                return;
            }

            Internal_Render_Bands(xa, dMin, dMax, iAxisXSegmentOrSegments, iRenderPass, rectSegment, false, true, effSegment);

            // Nearly all content is gated on _featureNumbers[8] being positive; when it is not,
            // only the bands, the optional axis overlay and the clip handling run.
            if (_featureNumbers[8] > 0)
            {
                Internal_Render_IntensityGridSeries(xa, dMin, dMax, iAxisXSegmentOrSegments, dStart, iRenderPass, direct_transform);
                Internal_Render_IntensityMeshSeries(xa, dMin, dMax, iAxisXSegmentOrSegments, dStart, iRenderPass);
                // The segment clip is reapplied after the intensity series and after the constant
                // lines, so the next layer is clipped to the segment whatever clip those calls
                // left behind.
                m_rd.SetClipRect(rectSegment);
                Internal_Render_ConstantLines(xa, dMin, dMax, true, iAxisXSegmentOrSegments);
                m_rd.SetClipRect(rectSegment);
                Internal_Render_PolygonSeries(xa, RenderLayer.BehindSeries, dMin, dMax, iAxisXSegmentOrSegments, rectSegment, direct_transform);
                Internal_Render_Rectangles(true, xa, RenderLayer.BehindSeries, dMin, dMax, iAxisXSegmentOrSegments, rectSegment, iSegmentIndex);
                Internal_Render_LineCollections(xa, RenderLayer.BehindSeries, iAxisXSegmentOrSegments, rectSegment);
                Internal_Render_AreaSeries(xa, dMin, dMax, iAxisXSegmentOrSegments, rectSegment, true, direct_transform);

                // The graph border, like the segment splitters and the overlay clip reset, is
                // skipped when the mode value is 1 or the render pass is 2.
                if (iAxisXSegmentOrSegments != 1 && iRenderPass != 2)
                {
                    Internal_Render_GraphBorder(xa, rectSegment, direct_transform, effSegment);
                }
            }

            // Reapplied unconditionally, so overlays start from the segment clip even when the
            // gated block above did not run.
            m_rd.SetClipRect(rectSegment);

            if (bRenderOverlays)
            {
                if (_featureNumbers[8] > 0)
                {
                    Internal_Render_IntensityGridContours(xa, dMin, dMax, iAxisXSegmentOrSegments, dStart, iRenderPass, direct_transform);
                }

                if (_featureNumbers[9] > 0)
                {
                    Internal_Render_AxisXOverlay(xa);
                }

                if (iAxisXSegmentOrSegments != 1 && iRenderPass != 2)
                {
                    m_rd.SetClipRect(rectSegment);
                }
            }

            // Holds a message that is set when stock series exist but _featureNumbers[22] is not
            // positive, and is shown once after all drawing.
            string sMessage = "";

            if (_featureNumbers[8] > 0)
            {
                if (iAxisXSegmentOrSegments != 1 && iRenderPass != 2)
                {
                    Internal_Render_SegmentSplitters(xa);
                }

                Internal_Render_PointLineSeries(xa, dMin, dMax, iAxisXSegmentOrSegments, dStart, iRenderPass);

                // Stock series are drawn twice, with the last argument true here and false after
                // the block and digital series.
                if (m_viewXY.m_listStockStickSeries.Count > 0)
                {
                    if (_featureNumbers[22] > 0)
                    {
                        Internal_Render_StockSeries(xa, dMin, dMax, iAxisXSegmentOrSegments, dStart, iRenderPass, true);
                    }
                    else
                    {
                        // Both stock branches set the same message, so it is shown at most once
                        // per call.
                        sMessage = StringResources.GetString(29795);
                    }
                }

                Internal_Render_FreeformPointLineSeries(xa, dMin, dMax, iAxisXSegmentOrSegments, iRenderPass);

                // The three block-series lists share one renderer; each passes its own draw data
                // by ref, so the renderer can replace the stored instance.
                Internal_Render_BlockSeries(ExtensionsClass.SampleDataBlockSeriesToBase(m_viewXY.m_listSampleDataBlockSeries), ref m_viewXY.m_sampleDataBlockDrawData, xa, dMin, dMax, iAxisXSegmentOrSegments, iRenderPass);
                Internal_Render_BlockSeries(ExtensionsClass.LiteLineSeriesToBase(m_viewXY.m_listLiteLineSeries), ref m_viewXY.m_liteLineDrawData, xa, dMin, dMax, iAxisXSegmentOrSegments, iRenderPass);
                Internal_Render_BlockSeries(ExtensionsClass.LiteFreeformLineSeriesToBase(m_viewXY.m_listLiteFreeformLineSeries), ref m_viewXY.m_liteFreeformLineDrawData, xa, dMin, dMax, iAxisXSegmentOrSegments, iRenderPass);
                // Digital line series are drawn with the default renderer m_rd, since bUseEngine11
                // is false.
                Internal_Render_DigitalLineSeries(xa, dMin, dMax, iAxisXSegmentOrSegments, iRenderPass, false);

                if (m_viewXY.m_listStockStickSeries.Count > 0)
                {
                    if (_featureNumbers[22] > 0)
                    {
                        Internal_Render_StockSeries(xa, dMin, dMax, iAxisXSegmentOrSegments, dStart, iRenderPass, false);
                    }
                    else
                    {
                        sMessage = StringResources.GetString(29795);
                    }
                }

                Internal_Render_AreaSeries(xa, dMin, dMax, iAxisXSegmentOrSegments, rectSegment, false, direct_transform);
                Internal_Render_LineCollections(xa, RenderLayer.AboveSeries, iAxisXSegmentOrSegments, rectSegment);

                // Spans the segment's width and the full rdxkb height from the top, so event
                // markers and constant lines are not cut off at the segment's vertical bounds.
                RectangleRD rectFullHeight = new RectangleRD(rectSegment.X, 0f, rectSegment.Width, rdxkb);

                // The segment clip comes back for rectangles, polygons and batch text, then gives
                // way to the full-height clip.
                m_rd.SetClipRect(rectSegment);
                Internal_Render_Rectangles(true, xa, RenderLayer.AboveSeries, dMin, dMax, iAxisXSegmentOrSegments, rectSegment, iSegmentIndex);
                Internal_Render_PolygonSeries(xa, RenderLayer.AboveSeries, dMin, dMax, iAxisXSegmentOrSegments, rectSegment, direct_transform);

                foreach (BatchTextDrawItem textItem in m_viewXY.m_listBatchTextItems)
                {
                    Internal_Render_BatchTextItem(rectSegment, textItem);
                }

                m_rd.SetClipRect(rectFullHeight);
                Internal_Render_ChartEventMarkers(xa, dMin, dMax, iAxisXSegmentOrSegments, effSegment);
                m_rd.SetClipRect(rectFullHeight);
                Internal_Render_ConstantLines(xa, dMin, dMax, false, iAxisXSegmentOrSegments);
                Internal_Render_Bands(xa, dMin, dMax, iAxisXSegmentOrSegments, iRenderPass, rectSegment, true, false, effSegment);
            }

            if (sMessage != "")
            {
                StringBuilder sb = new StringBuilder();
                sb.Append(sMessage);
                Internal_ShowMessage(sb.ToString());
            }

            // Cleared so drawing after this method is not limited to the segment.
            m_rd.SetClipRect(RectangleRD.Empty);

            rdxkc = old_width;
            rdxri = old_m_iLeft_relative;
            rdxrk = old_m_iRight_relative;
            m_viewXY.m_iMarginLeft = rdxri;
            m_viewXY.m_iMarginRight = rdxrk;
        }

        /// <summary>
        /// Chooses the graph segment map for mode 0 and the axis segment map otherwise, and stores
        /// it on the axis. For a non-negative index it picks the matching effective segment; a
        /// negative index gives null. The result is also stored in xa.m_activeSegment, which later
        /// renderers read, and a non-negative index must be below the list's count.
        /// </summary>
        static EffectiveSegment Internal_Get_AxisX_Effective_Segment(int iAxisXSegmentOrSegments, AxisX xa, int iSegmentIndex)
        {
            EffectiveSegment effSegment = null;

            if (iAxisXSegmentOrSegments == 0)
            {
                xa.m_activeSegmentMap = xa.m_segments.m_graphSegmentMap;
            }
            else
            {
                xa.m_activeSegmentMap = xa.m_segments.m_axisSegmentMap;
            }

            if (0 <= iSegmentIndex)
            {
                if (iAxisXSegmentOrSegments == 0)
                {
                    effSegment = xa.m_segments.m_listGraphSegments[iSegmentIndex];
                }
                else
                {
                    effSegment = xa.m_segments.m_listAxisSegments[iSegmentIndex];
                }
            }

            xa.m_activeSegment = effSegment;
            return effSegment;
        }

        /// <summary>
        /// Renders the block series in listSeries that are assigned to xa. Per-series data is
        /// prepared and uploaded for every list position first. Each drawable series then gets a
        /// clip rect, an optional stencil clip area and a line width, and is either drawn
        /// immediately or recorded in rdxse for one combined draw with index -1, depending on
        /// bRenderSeparately.
        /// </summary>
        void Internal_Render_BlockSeries(List<BlockSeriesBase> listSeries, ref DrawData drawData, AxisX xa, double dMin, double dMax, int iAxisXSegmentOrSegments, int iRenderPass)
        {
            int iSeriesCount = 0;

            for (int i = 0; i < listSeries.Count; i++)
            {
                if (listSeries[i].m_assignedAxisX == xa)
                {
                    iSeriesCount++;
                }
            }

            // Returns before any renderer state changes when no series in the list is assigned to
            // this axis.
            if (iSeriesCount == 0)
            {
                return;
            }

            // The count is reset to the full list length so that array slots and rdxse entries
            // line up with list positions; for example, 5 series with 2 on xa still give arrays of
            // length 5.
            iSeriesCount = listSeries.Count;

            bool bRenderSeparately = false;
            // Returns when preparation fails; otherwise the out value decides between per-series
            // draws and one combined draw.
            if (!m_viewXY.PrepareSeriesRendering<BlockSeriesBase>(dMin, dMax, m_rd, iAxisXSegmentOrSegments, iRenderPass, listSeries, out bRenderSeparately))
            {
                return;
            }

            // The clip starts from the active segment set by Internal_Get_AxisX_Effective_Segment
            // and is intersected with the graph rect in mode 0, or with the axis rect otherwise.
            RectangleRD rectClip = xa.m_activeSegment.m_rect;
            if (iAxisXSegmentOrSegments == 0)
            {
                rectClip.Intersect(xa.m_rectAxisLine_g);
            }
            else
            {
                rectClip.Intersect(xa.m_rectAxisLine_s);
            }

            // Layered is used when the view has no axis layout object.
            YAxesLayout layout = YAxesLayout.Layered;
            if (m_viewXY.m_axisLayout != null)
            {
                layout = m_viewXY.m_axisLayout.m_YAxesLayout;
            }

            // Pixel width between the margins: for example, rdxkc 800 with margins 50 and 30 gives
            // 720.
            int iGraphWidth = rdxkc - rdxri - rdxrk;
            bool bReversed = xa.m_bReversed;

            m_rd.EnableAntiAlias(true);

            // rdxse is reused across calls and rebuilt only when the length of AllStartIndex's
            // first dimension differs from the series count.
            if (rdxse == null || rdxse.AllStartIndex.GetLength(0) != iSeriesCount)
            {
                rdxse = new MultiSeriesCommonProperties(iSeriesCount);
            }

            rdxse.Multithreading = m_viewXY.m_bUseMultithreadingForBlockSeries;

            ColorRD[] colors = new ColorRD[iSeriesCount];
            float[][] offsetsAndFactors = new float[iSeriesCount][];
            double[][,] seriesData = new double[iSeriesCount][,];
            float[][][] blockValues = new float[iSeriesCount][][];
            float[][][,] blockVertices = new float[iSeriesCount][][,];
            double[][][,] blockRanges = new double[iSeriesCount][][,];

            for (int s = 0; s < iSeriesCount; s++)
            {
                if (listSeries[s].m_assignedAxisX == xa)
                {
                    listSeries[s].PrepareMultiSeriesData(dMin, dMax, iAxisXSegmentOrSegments, iRenderPass,
                        ref colors, ref offsetsAndFactors, ref seriesData, ref blockValues, ref blockVertices, ref blockRanges,
                        iGraphWidth, bReversed, rdxse, false, s);
                }
                else
                {
                    // Series on other axes get a four-element zero entry, so the constant buffer
                    // upload has a value for every index.
                    offsetsAndFactors[s] = new float[4];
                }
            }

            m_rd.UpdateColorOffsetAndFactorConstantBuffers(colors, offsetsAndFactors);
            m_rd.UpdateMultiSeriesDrawData(ref drawData, seriesData, blockValues, blockRanges, rdxse);

            for (int s = 0; s < iSeriesCount; s++)
            {
                BlockSeriesBase series = listSeries[s];
                bool bSetupNeeded = series.NeedsSetup(dMin, dMax);

                if (!bRenderSeparately)
                {
                    // In combined mode every slot starts empty, so series skipped below keep an
                    // empty clip rect in the combined draw.
                    rdxse.ClipRects[s] = RectangleRD.Empty;
                }

                if (series.m_bVisible && series.m_iAssignXAxisIndex >= 0 && series.m_iAssignYAxisIndex >= 0)
                {
                    // A series is drawn only with at least two points or a pending setup; a
                    // setup-only series can still get event markers below.
                    if (series.m_iPointCount >= 2 || bSetupNeeded)
                    {
                        AxisY axisY = series.m_assignedAxisY;

                        if (axisY != null && series.m_assignedAxisX != null && series.m_assignedAxisX == xa)
                        {
                            rdxse.SetupState[s] = bSetupNeeded;

                            // The graph segment at m_iSegmentOffsetSegment is used in both modes.
                            EffectiveSegment effSegment = xa.m_segments.m_listGraphSegments[xa.m_iSegmentOffsetSegment];
                            int iSegmentCount = xa.m_segments.m_listGraphSegments.Count;

                            if (1 < series.m_iPointCount)
                            {
                                float fSegmentTop, fSegmentHeight;
                                axisY.GetGraphSegmentTopAndHeight(out fSegmentTop, out fSegmentHeight);

                                RectangleRD rectSeries = Internal_Get_Series_ClipRect(xa, iAxisXSegmentOrSegments, rectClip, layout, series, effSegment, iSegmentCount, fSegmentTop, fSegmentHeight);

                                // A series with a zero-width clip is skipped entirely, including
                                // its event markers.
                                if (rectSeries.Width <= 0f)
                                {
                                    continue;
                                }

                                if (bRenderSeparately)
                                {
                                    m_rd.SetClipRect(rectSeries);
                                }

                                DrawData clipArea = null;

                                // When clip areas exist in per-series mode, the stencil is cleared
                                // to rdxmq, filled from rdxqx, and the clip area is removed from
                                // it; the area is then disposed. In combined mode the area is kept
                                // for rdxse.
                                if (series.m_clipAreas != null)
                                {
                                    clipArea = Internal_CreateSeriesClipArea(series, dMin, dMax, fSegmentTop, fSegmentHeight);

                                    if (bRenderSeparately)
                                    {
                                        m_rd.ClearStencil(rdxmq, 0);
                                        m_rd.DrawDataAsStencil(rdxqx);
                                        m_rd.ClearDataFromStencil(clipArea);
                                        DrawData.DisposeAndNull(ref clipArea);
                                    }
                                }
                                else
                                {
                                    series.m_clipAreaDrawData = null;
                                }

                                float fLineWidth = (float)series.m_dLineWidth;
                                // Highlighted series get 2 extra pixels: a width of 1.5 becomes
                                // 3.5.
                                if (series.IsHighlighted())
                                {
                                    fLineWidth += 2f;
                                }

                                rdxse.LineWidth[s] = fLineWidth;

                                if (bRenderSeparately)
                                {
                                    m_rd.RenderMultiSeriesDrawData(drawData, rdxse, s);
                                }
                                else
                                {
                                    rdxse.ClipRects[s] = rectSeries;
                                    rdxse.ClipAreas[s] = clipArea;
                                    // Fill and StencilClearColor are single shared values in
                                    // rdxse, so they are simply reassigned for each series.
                                    rdxse.Fill = rdxqx;
                                    rdxse.StencilClearColor = rdxmq;
                                }

                                if (bRenderSeparately && series.m_clipAreas != null)
                                {
                                    m_rd.DisableStencil();
                                }
                            }

                            if (bRenderSeparately)
                            {
                                Internal_Render_SeriesEventMarkers(dMin, dMax, series, iAxisXSegmentOrSegments, iRenderPass);
                            }
                        }
                    }
                }
            }

            // In combined mode, index -1 draws all recorded series in one call.
            if (!bRenderSeparately)
            {
                m_rd.RenderMultiSeriesDrawData(drawData, rdxse, -1);
            }

            // The clip is cleared, anti-aliasing is turned off and the cull mode is set to
            // counter-clockwise for the rendering that follows.
            m_rd.SetClipRect(RectangleRD.Empty);
            m_rd.EnableAntiAlias(false);
            m_rd.SetRenderState<Cull>(RenderState.CullMode, Cull.CounterClockwise);
        }

        /// <summary>
        /// Returns rectClip unless the series limits Y to its segment (clip mode or stack flag)
        /// under a stacked or segmented layout. In that case it returns the Y-segment band
        /// intersected with rectClip; the band spans the full graph width when the border is not
        /// rendered behind series, and the effective segment's width otherwise. In mode 0 with a
        /// valid segment offset, the result is also intersected with the segment rect.
        /// </summary>
        RectangleRD Internal_Get_Series_ClipRect(AxisX xa, int iAxisXSegmentOrSegments, RectangleRD rectClip, YAxesLayout layout, BlockSeriesBase series,
            EffectiveSegment effSegment, int iSegmentCount, float fSegmentTop, float fSegmentHeight)
        {
            RectangleRD rect = rectClip;

            if (series.m_eLimitYToSegment == LimitYToSegment.Clip || series.m_bLimitYToStackSegment)
            {
                if (layout == YAxesLayout.Stacked || layout == YAxesLayout.Segmented)
                {
                    RectangleRD rectYSegment;

                    if (!m_viewXY.Border.m_RenderBehindSeries)
                    {
                        rectYSegment = new RectangleRD(m_viewXY.m_rectGraphArea.Left, fSegmentTop, m_viewXY.m_rectGraphArea.Width, fSegmentHeight);
                    }
                    else
                    {
                        rectYSegment = new RectangleRD(effSegment.m_rect.X, fSegmentTop, effSegment.m_rect.Width, fSegmentHeight);
                    }

                    // Example: a band from Y 200 with height 100, intersected with a clip from 0
                    // to 400, keeps Y 200 to 300 within the clip's horizontal span.
                    rectYSegment.Intersect(rectClip);
                    rect = rectYSegment;
                }
            }

            // The offset check keeps the intersection from using a segment that does not belong to
            // the current graph segment list.
            if (iAxisXSegmentOrSegments == 0 && 0 <= xa.m_iSegmentOffsetSegment && xa.m_iSegmentOffsetSegment < iSegmentCount)
            {
                RectangleRD rectSegment = effSegment.m_rect;
                rectSegment.Intersect(rect);
                rect = rectSegment;
            }

            return rect;
        }

        /// <summary>
        /// Renders the digital line series assigned to xa, on m_rd by default or on rdxsi when
        /// bUseEngine11 is set. The flow mirrors Internal_Render_BlockSeries. Per-series lists of
        /// rectangle data, colors, parameters, clip rects and clip areas are filled, then rendered
        /// per series and cleared, or rendered once with index -1.
        /// </summary>
        void Internal_Render_DigitalLineSeries(AxisX xa, double dMin, double dMax, int iAxisXSegmentOrSegments, int iRenderPass, bool bUseEngine11 = false)
        {
            if (m_viewXY.m_listDigitalLineSeries == null)
            {
                return;
            }

            int iSeriesCount = 0;

            for (int i = 0; i < m_viewXY.m_listDigitalLineSeries.Count; i++)
            {
                if (m_viewXY.m_listDigitalLineSeries[i].m_assignedAxisX == xa)
                {
                    iSeriesCount++;
                }
            }

            if (iSeriesCount == 0)
            {
                return;
            }

            bool bRenderSeparately = false;

            IDisposable engine;
            if (!bUseEngine11)
            {
                engine = m_rd;
            }
            else
            {
                engine = rdxsi;
            }

            if (!m_viewXY.PrepareSeriesRendering<BlockSeriesBase>(dMin, dMax, engine, iAxisXSegmentOrSegments, iRenderPass,
                ExtensionsClass.DigitalLineSeriesToBase(m_viewXY.m_listDigitalLineSeries), out bRenderSeparately))
            {
                return;
            }

            RectangleRD rectClip = xa.m_activeSegment.m_rect;
            if (iAxisXSegmentOrSegments == 0)
            {
                rectClip.Intersect(xa.m_rectAxisLine_g);
            }
            else
            {
                rectClip.Intersect(xa.m_rectAxisLine_s);
            }

            YAxesLayout layout = YAxesLayout.Layered;
            if (m_viewXY.m_axisLayout != null)
            {
                layout = m_viewXY.m_axisLayout.m_YAxesLayout;
            }

            if (bUseEngine11)
            {
                rdxsi.EnableAntiAlias(true);
            }
            else
            {
                m_rd.EnableAntiAlias(true);
            }

            // The loops below run over the whole list; series on other axes are filtered inside
            // them.
            iSeriesCount = m_viewXY.m_listDigitalLineSeries.Count;

            for (int s = 0; s < iSeriesCount; s++)
            {
                DigitalLineSeries series = m_viewXY.m_listDigitalLineSeries[s];

                if (series.m_bVisible && series.m_iAssignXAxisIndex >= 0 && series.m_iAssignYAxisIndex >= 0 &&
                    series.m_assignedAxisY != null && series.m_assignedAxisX != null && series.m_assignedAxisX == xa)
                {
                    // Rectangle data is updated for all drawable series before
                    // PrepareRenderRectangles and before any drawing.
                    series.UpdateRectangles(dMin, dMax, iAxisXSegmentOrSegments, iRenderPass);
                }
            }

            if (!bUseEngine11)
            {
                m_rd.PrepareRenderRectangles();
            }

            // Entries are added only for drawn series. In per-series mode the lists are cleared
            // after each render, so each call sees exactly one series.
            List<double[,]> listData = new List<double[,]>(iSeriesCount);
            List<ColorRD> listColors = new List<ColorRD>(iSeriesCount);
            List<double[]> listParameters = new List<double[]>(iSeriesCount);
            List<RectType[]> listRectTypes = new List<RectType[]>(iSeriesCount);
            List<RectangleRD> listClipRects = new List<RectangleRD>(iSeriesCount);
            List<DrawData> listClipAreas = new List<DrawData>(iSeriesCount);

            bool bClipBeforeStencil = bUseEngine11 && rdxsh.m_stencilMode != StencilMode11.Native;

            for (int s = 0; s < iSeriesCount; s++)
            {
                DigitalLineSeries series = m_viewXY.m_listDigitalLineSeries[s];

                if (series.m_bVisible && series.m_iAssignXAxisIndex >= 0 && series.m_iAssignYAxisIndex >= 0)
                {
                    AxisY axisY = series.m_assignedAxisY;

                    if (axisY != null && series.m_assignedAxisX != null && series.m_assignedAxisX == xa)
                    {
                        bool bSetupNeeded = series.NeedsSetup(dMin, dMax);

                        if (series.m_iRectangleCount >= 1 || bSetupNeeded)
                        {
                            EffectiveSegment effSegment = xa.m_segments.m_listGraphSegments[xa.m_iSegmentOffsetSegment];
                            int iSegmentCount = xa.m_segments.m_listGraphSegments.Count;

                            float fSegmentTop, fSegmentHeight;
                            axisY.GetGraphSegmentTopAndHeight(out fSegmentTop, out fSegmentHeight);

                            RectangleRD rectSeries = Internal_Get_Series_ClipRect(xa, iAxisXSegmentOrSegments, rectClip, layout, series, effSegment, iSegmentCount, fSegmentTop, fSegmentHeight);

                            if (rectSeries.Width <= 0f)
                            {
                                continue;
                            }

                            if (bRenderSeparately)
                            {
                                if (bUseEngine11)
                                {
                                    rdxsi.SetClipRect(rectSeries);
                                }
                                else
                                {
                                    m_rd.SetClipRect(rectSeries);
                                }
                            }
                            else
                            {
                                // In combined mode the clip rect is recorded rather than applied.
                                listClipRects.Add(rectSeries);
                            }

                            if (bRenderSeparately && bClipBeforeStencil)
                            {
                                rdxsi.SetClipRect(rectSeries);
                            }

                            DrawData clipArea = null;

                            if (series.m_clipAreas != null)
                            {
                                if (bUseEngine11)
                                {
                                    clipArea = Internal_CreateSeriesClipArea11(series, dMin, dMax, fSegmentTop, fSegmentHeight);
                                }
                                else
                                {
                                    clipArea = Internal_CreateSeriesClipArea(series, dMin, dMax, fSegmentTop, fSegmentHeight);
                                }

                                if (bRenderSeparately)
                                {
                                    if (bUseEngine11)
                                    {
                                        rdxsi.ClearStencil(rdxmq);
                                        rdxsi.DrawDataAsStencil(rdxsk);
                                        // The clip area is passed as DrawData11 on the rdxsi path,
                                        // which matches Internal_CreateSeriesClipArea11 above.
                                        rdxsi.ClearDataFromStencil(clipArea as DrawData11);
                                        rdxsi.ApplyStencil();
                                    }
                                    else
                                    {
                                        m_rd.ClearStencil(rdxmq, 0);
                                        m_rd.DrawDataAsStencil(rdxqx);
                                        m_rd.ClearDataFromStencil(clipArea);
                                    }

                                    DrawData.DisposeAndNull(ref clipArea);
                                }
                                else
                                {
                                    listClipAreas.Add(clipArea);
                                }
                            }
                            else
                            {
                                series.m_clipAreaDrawData = null;
                                // A null entry keeps listClipAreas aligned with the other lists
                                // when a series has no clip areas.
                                listClipAreas.Add(null);
                            }

                            if (bRenderSeparately && bUseEngine11 && !bClipBeforeStencil)
                            {
                                rdxsi.SetClipRect(rectSeries);
                            }

                            ColorRD lineColor = series.m_lineColor;
                            double dLineWidth = series.m_dLineWidth;

                            if (series.IsHighlighted())
                            {
                                // Blink highlighting marks the series as blinking, increments
                                // rdxjz and uses rdxjm as the color; other highlight modes use the
                                // series' highlight color.
                                if (series.m_mouseHighlight == Highlight.Blink)
                                {
                                    series.m_bBlinking = true;
                                    rdxjz++;
                                    lineColor = rdxjm;
                                }
                                else
                                {
                                    lineColor = series.m_highlightColor;
                                }

                                dLineWidth += 2d;
                            }

                            // Parameter slots by position: 0 range minimum, 1-2 X scale and
                            // offset, 3 Y-axis minimum minus series offset, 4-5 Y scale and
                            // offset, 6 first sample time, 7 rectangle count, 8 line width.
                            double[] parameters = new double[9];
                            parameters[0] = dMin;
                            parameters[1] = series.m_dScaleX;
                            parameters[2] = series.m_dOffsetX;
                            parameters[3] = series.m_assignedAxisY.m_dMinimum - series.m_dOffset;
                            parameters[4] = series.m_dScaleY;
                            parameters[5] = series.m_dOffsetY;
                            parameters[6] = series.m_dFirstSampleTime;
                            parameters[7] = series.m_iRectangleCount;
                            parameters[8] = dLineWidth;

                            listData.Add(series.m_rectangleData);
                            listParameters.Add(parameters);
                            listRectTypes.Add(series.m_rectTypes);
                            listColors.Add(lineColor);

                            if (bRenderSeparately)
                            {
                                if (bUseEngine11)
                                {
                                    rdxsi.RenderRectangles(listData, listColors, listParameters, listRectTypes, listClipRects, listClipAreas,
                                        rdxmq, rdxsk, ref m_viewXY.m_digitalLineDrawData, bClipBeforeStencil, s);
                                    // After each per-series render the clip returns to the axis
                                    // clip and anti-aliasing is turned off.
                                    rdxsi.SetClipRect(rectClip);
                                    rdxsi.EnableAntiAlias(false);

                                    if (series.m_clipAreas != null)
                                    {
                                        rdxsi.DisableStencil();
                                    }
                                }
                                else
                                {
                                    m_rd.RenderRectangles(listData, listColors, listParameters, listRectTypes, listClipRects, listClipAreas,
                                        rdxmq, rdxqx, ref m_viewXY.m_digitalLineDrawData, s);
                                    m_rd.SetClipRect(rectClip);
                                    m_rd.EnableAntiAlias(false);

                                    if (series.m_clipAreas != null)
                                    {
                                        m_rd.DisableStencil();
                                    }
                                }

                                Internal_Render_SeriesEventMarkers(dMin, dMax, series, iAxisXSegmentOrSegments, iRenderPass);

                                listData.Clear();
                                listColors.Clear();
                                listParameters.Clear();
                                listRectTypes.Clear();
                                listClipRects.Clear();
                                listClipAreas.Clear();
                            }
                        }
                    }
                }
            }

            // In combined mode, index -1 renders all collected series in one call.
            if (!bRenderSeparately)
            {
                if (bUseEngine11)
                {
                    rdxsi.RenderRectangles(listData, listColors, listParameters, listRectTypes, listClipRects, listClipAreas,
                        rdxmq, rdxsk, ref m_viewXY.m_digitalLineDrawData, bClipBeforeStencil, -1);
                }
                else
                {
                    m_rd.RenderRectangles(listData, listColors, listParameters, listRectTypes, listClipRects, listClipAreas,
                        rdxmq, rdxqx, ref m_viewXY.m_digitalLineDrawData, -1);
                }
            }

            // The rdxsi path clears its clip and anti-aliasing and returns without the cull mode
            // reset done for m_rd.
            if (bUseEngine11)
            {
                rdxsi.SetClipRect(RectangleRD.Empty);
                rdxsi.EnableAntiAlias(false);
                return;
            }

            m_rd.SetClipRect(RectangleRD.Empty);
            m_rd.EnableAntiAlias(false);
            m_rd.SetRenderState<Cull>(RenderState.CullMode, Cull.CounterClockwise);
        }

        /// <summary>
        /// Draws the grid for the first iAxisCount X axes ahead of the series, using mode 0 and
        /// render pass 1. When an axis has a valid m_iGridSegmentIndex, the grid is clipped
        /// vertically to that graph segment; otherwise no clip is set here. With no graph segments,
        /// one grid covering the full axis range is drawn with segment offset 0 and no segment.
        /// </summary>
        void Internal_Render_AxesX_Grids(int iAxisCount)
        {
            for (int i = 0; i < iAxisCount; i++)
            {
                AxisX xa = m_viewXY.m_listXAxes[i];
                int iGridSegment = xa.m_iGridSegmentIndex;
                bool bClipSet = false;

                if (iGridSegment >= 0 && iGridSegment < m_viewXY.m_graphSegmentInfo.SegmentCount)
                {
                    // This also refreshes the axis' m_rectAxisLine_g, which the segment renderers
                    // read.
                    xa.m_rectAxisLine_g = Internal_Get_AxisX_GraphArea(xa);

                    // The height is bottom minus top: tops of 40 and bottoms of 240 give a clip
                    // 200 high.
                    RectangleRD rectClip = new RectangleRD(xa.m_rectAxisLine_g.Left, m_viewXY.m_graphSegmentInfo.SegmentTops[iGridSegment],
                        xa.m_rectAxisLine_g.Width, m_viewXY.m_graphSegmentInfo.SegmentBottoms[iGridSegment] - m_viewXY.m_graphSegmentInfo.SegmentTops[iGridSegment]);

                    m_rd.SetClipRect(rectClip);
                    bClipSet = true;
                }

                if (xa.m_segments.m_listGraphSegments != null && 0 < xa.m_segments.m_listGraphSegments.Count)
                {
                    for (int s = 0; s < xa.m_segments.m_listGraphSegments.Count; s++)
                    {
                        // The offset is set before each grid call so the grid renderer sees the
                        // matching segment index.
                        xa.m_iSegmentOffsetSegment = s;
                        EffectiveSegment effSegment = xa.m_segments.m_listGraphSegments[s];
                        Internal_Render_AxisXGrid(xa, 0, 1, effSegment.m_dMin, effSegment.m_dMax, i, effSegment);
                    }
                }
                else
                {
                    xa.m_iSegmentOffsetSegment = 0;
                    Internal_Render_AxisXGrid(xa, 0, 1, xa.m_dMinimum, xa.m_dMaximum, i, null);
                }

                // The clip is cleared only if it was set for this axis.
                if (bClipSet)
                {
                    m_rd.SetClipRect(RectangleRD.Empty);
                }
            }
        }

        /// <summary>
        /// Returns the view's graph area, grown by one pixel on each side when the margin border
        /// has a border: 100,50 with size 600x400 becomes 99,49 with size 602x402.
        /// </summary>
        RectangleRD Internal_Get_AxisX_GraphArea(AxisX xa)
        {
            RectangleRD rect = m_viewXY.m_rectGraphArea;

            if (m_viewXY.m_tbMarginBorder.HasBorder())
            {
                rect.X -= 1f;
                rect.Y -= 1f;
                rect.Width += 2f;
                rect.Height += 2f;
            }

            return rect;
        }
    }
}
