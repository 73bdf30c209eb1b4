using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Arction.Wpf.ChartingMVVM.Annotations;
using Arction.Wpf.ChartingMVVM.Axes;
using Arction.Wpf.ChartingMVVM.Maps;
using Arction.Wpf.ChartingMVVM.Titles;
using Arction.Wpf.ChartingMVVM.Views.ViewPolar;
using Arction.Wpf.ChartingMVVM.Views.ViewPyramid;
using Arction.Wpf.ChartingMVVM.Views.ViewSmith;
using Arction.Wpf.ChartingMVVM.Views.ViewXY;

#pragma warning disable 0618

namespace Arction.Wpf.ChartingMVVM
{
    /// <summary>Chart control.</summary>
    public sealed partial class LightningChart : System.Windows.Controls.ContentControl, System.Windows.IWeakEventListener, IChartNode, IChartNodeInt, System.IDisposable
    {
        /// <summary>
        /// Draws one X axis's content for one pass. rdxkc, rdxri and rdxrk are restored, and the
        /// two margins are copied back to m_viewXY, on both exit paths, so changes made by the
        /// calls in between do not outlive this call. When axisDrawn is false, csmix runs first and
        /// the clip is then set to clipRect. _featureNumbers[8] gates the axis-part and series
        /// calls, and _featureNumbers[9] gates drawing the map on the axis.
        /// </summary>
        private void RenderXAxisContents(int passIndex, int passCount, bool drawSeries, bool axisDrawn, int axisIndex,
            double minimum, double maximum, double scaleFactor, Arction.RenderingDefinitions.RectangleRD clipRect,
            Arction.Wpf.ChartingMVVM.Axes.AxisX xAxis, int segmentIndex)
        {
            // These saved values are written back at the early return and at the end of the
            // method.
            int savedWidth = rdxkc;
            int savedMarginLeft = rdxri;
            int savedMarginRight = rdxrk;
            // Captured once before any drawing and passed to both csmje calls and to csmkt, so
            // each of them receives the same value for this pass.
            bool axisState = xAxis.fpfks(passIndex);
            // The scale segment that csmbs picks for this pass, axis and segment is shared by
            // csmix and by every RenderAnnotations call below.
            ryecr scaleSegment = csmbs(passIndex, xAxis, segmentIndex);
            if (!axisDrawn)
            {
                csmix(xAxis, passIndex, passCount, minimum, maximum, axisIndex, scaleSegment);
                rdxsi.tdbqn(clipRect);
            }
            // First annotation layer (behindAxes true, behindSeries true). It is drawn before the
            // width check, so it runs even when the clip is too narrow for anything else.
            RenderAnnotations(xAxis, minimum, maximum, passIndex, passCount, clipRect, true, true, scaleSegment);
            // A clip narrower than one pixel (for example width 0.5) skips everything else after
            // the saved fields are restored. On this path the clip is left as it is, while the
            // normal exit resets it to Empty.
            if (clipRect.Width < 1F)
            {
                rdxkc = savedWidth;
                rdxri = savedMarginLeft;
                rdxrk = savedMarginRight;
                m_viewXY.m_iMarginLeft = rdxri;
                m_viewXY.m_iMarginRight = rdxrk;
                return;
            }
            // Second annotation layer: annotations behind series but not behind axes.
            RenderAnnotations(xAxis, minimum, maximum, passIndex, passCount, clipRect, false, true, scaleSegment);
            if (_featureNumbers[8] > 0)
            {
                // The clip is set to clipRect again before csmhx and again before the csmjb group
                // that follows it.
                rdxsi.tdbqn(clipRect);
                csmhx(xAxis, minimum, maximum, true, passIndex);
                rdxsi.tdbqn(clipRect);
                csmjb(xAxis, ryeaw.gofgv, minimum, maximum, passIndex, clipRect);
                csmfs(false, xAxis, ryeaw.gofgv, minimum, maximum, passIndex, clipRect, segmentIndex);
                csmip(xAxis, ryeaw.gofgv, passIndex, clipRect);
                csmje(xAxis, minimum, maximum, passIndex, clipRect, true, axisState);
                // Both conditions must hold, so csmil is skipped whenever passIndex is 1 or
                // passCount is 2.
                if (passIndex != 1 && passCount != 2)
                {
                    csmil(xAxis, clipRect, scaleSegment);
                }
            }
            rdxsi.tdbqn(clipRect);
            // Series stage: csmkt draws when feature 8 is on, then the map is drawn on this axis
            // when feature 9 is on.
            if (drawSeries)
            {
                if (_featureNumbers[8] > 0)
                {
                    csmkt(xAxis, minimum, maximum, passIndex, scaleFactor, passCount, axisState);
                }
                if (_featureNumbers[9] > 0)
                {
                    RenderMapOnAxis(xAxis);
                }
                if (passIndex != 1 && passCount != 2)
                {
                    rdxsi.tdbqn(clipRect);
                }
            }
            // Front stage, drawn after the series. csmib runs twice, first with its last flag true
            // and then false. csmje, csmip, csmfs and csmjb repeat the earlier calls but with
            // false and gofgw in place of true and gofgv.
            if (_featureNumbers[8] > 0)
            {
                csmig(xAxis, minimum, maximum, passIndex, scaleFactor, passCount, false);
                csmib(xAxis, minimum, maximum, passIndex, scaleFactor, passCount, true);
                csmic(xAxis, minimum, maximum, passIndex, scaleFactor, passCount);
                // csmid runs once for each of three series lists, and each list is converted by
                // its own method before the call.
                csmid(m_viewXY.m_listSampleDataBlockSeries.jdpen(), xAxis, minimum, maximum, passIndex, passCount);
                csmid(m_viewXY.m_listLiteLineSeries.jdpeo(), xAxis, minimum, maximum, passIndex, passCount);
                csmid(m_viewXY.m_listLiteFreeformLineSeries.jdpep(), xAxis, minimum, maximum, passIndex, passCount);
                csmbv(xAxis, minimum, maximum, passIndex, passCount, true);
                csmib(xAxis, minimum, maximum, passIndex, scaleFactor, passCount, false);
                csmje(xAxis, minimum, maximum, passIndex, clipRect, false, axisState);
                csmip(xAxis, ryeaw.gofgw, passIndex, clipRect);
                // Same horizontal span as clipRect, but running from y 0 down to rdxkb, so csmhy
                // and csmhx can draw above and below the graph area. For example, clipRect (50,
                // 20, 400, 300) with rdxkb 500 gives (50, 0, 400, 500).
                Arction.RenderingDefinitions.RectangleRD fullHeightClip = new Arction.RenderingDefinitions.RectangleRD(
                    clipRect.X, 0F, clipRect.Width, (float)rdxkb);
                rdxsi.tdbqn(clipRect);
                csmfs(false, xAxis, ryeaw.gofgw, minimum, maximum, passIndex, clipRect, segmentIndex);
                csmjb(xAxis, ryeaw.gofgw, minimum, maximum, passIndex, clipRect);
                // Each batched text item in m_viewXY.xmigb goes to csmjd while the clip is still
                // clipRect.
                foreach (Arction.RenderingDefinitions.BatchTextDrawItem textItem in m_viewXY.xmigb)
                {
                    csmjd(clipRect, textItem);
                }
                rdxsi.tdbqn(fullHeightClip);
                csmhy(xAxis, minimum, maximum, passIndex);
                rdxsi.tdbqn(fullHeightClip);
                csmhx(xAxis, minimum, maximum, false, passIndex);
                // Draws annotations with m_bBehind false and m_bRenderBehindAxes true, after all
                // axis parts of this stage.
                RenderAnnotations(xAxis, minimum, maximum, passIndex, passCount, clipRect, true, false, scaleSegment);
            }
            // The clip is cleared to Empty before the saved sizes and margins are restored.
            rdxsi.tdbqn(Arction.RenderingDefinitions.RectangleRD.Empty);
            rdxkc = savedWidth;
            rdxri = savedMarginLeft;
            rdxrk = savedMarginRight;
            m_viewXY.m_iMarginLeft = rdxri;
            m_viewXY.m_iMarginRight = rdxrk;
        }

        /// <summary>
        /// Handles the first axisCount entries of m_listXAxes. The list is indexed directly, so
        /// axisCount must not exceed its count. Each axis starts with clip rdxsm, which is narrowed
        /// to the axis's segment when that segment exists.
        /// </summary>
        private void RenderXAxes(int axisCount)
        {
            for (int axisIndex = 0; axisIndex < axisCount; axisIndex++)
            {
                Arction.Wpf.ChartingMVVM.Axes.AxisX axis = m_viewXY.m_listXAxes[axisIndex];
                int segmentIndex = axis.m_iGridSegmentIndex;
                bool clipSet = false;
                // rdxsm stays as the clip when the axis has no valid segment, and in that case it
                // is not reset to Empty afterwards.
                rdxsi.tdbqn(rdxsm);
                // The segment index must lie in [0, SegmentCount). With 3 segments, an index of 3
                // or -1 keeps the default clip.
                if (0 <= segmentIndex && segmentIndex < m_viewXY.xmigi.SegmentCount)
                {
                    // csmbx gives the horizontal extent stored in xmjoj, and the segment gives the
                    // vertical one. Top 40 and bottom 160 give a clip height of 120.
                    axis.xmjoj = csmbx(axis);
                    Arction.RenderingDefinitions.RectangleRD segmentClip = new Arction.RenderingDefinitions.RectangleRD(
                        axis.xmjoj.Left, m_viewXY.xmigi.SegmentTops[segmentIndex], axis.xmjoj.Width,
                        m_viewXY.xmigi.SegmentBottoms[segmentIndex] - m_viewXY.xmigi.SegmentTops[segmentIndex]);
                    rdxsi.tdbqn(segmentClip);
                    clipSet = true;
                }
                // A null or empty ywtpk falls through to a single call with the axis's own
                // m_dMinimum and m_dMaximum, xmjol 0 and no scale segment.
                if (axis.xmjoo.ywtpk != null && 0 < axis.xmjoo.ywtpk.Count)
                {
                    // xmjol holds the current entry index during each csmix call, and each entry
                    // supplies its own minimum, maximum and scale segment.
                    for (int scaleIndex = 0; scaleIndex < axis.xmjoo.ywtpk.Count; scaleIndex++)
                    {
                        axis.xmjol = scaleIndex;
                        // Both branches pass passIndex 0 and passCount 1.
                        csmix(axis, 0, 1, axis.xmjoo.ywtpk[scaleIndex].cunxb, axis.xmjoo.ywtpk[scaleIndex].cunxc,
                            axisIndex, axis.xmjoo.ywtpk[scaleIndex]);
                    }
                }
                else
                {
                    axis.xmjol = 0;
                    csmix(axis, 0, 1, axis.m_dMinimum, axis.m_dMaximum, axisIndex, null);
                }
                // Only a segment clip set by this loop is cleared here.
                if (clipSet)
                {
                    rdxsi.tdbqn(Arction.RenderingDefinitions.RectangleRD.Empty);
                }
            }
        }

        /// <summary>
        /// Switches the chart to another render device. The window is hidden first if asked, then
        /// cslpz(null) runs. The old renderer is finished with tdbpm and the field is cleared. The
        /// new device is stored in rdxjp, and the view, the chart and the axis title layouts are
        /// reset in that order.
        /// </summary>
        private void ChangeRenderDevice(ryeba renderDevice, bool hideWindow)
        {
            if (hideWindow)
            {
                cslta(ryehn.relyo(SWP_HIDEWINDOW));
            }
            cslpz(null);
            // tdbpm runs on the old renderer before the field is nulled, so the old object is not
            // reached through rdxsi after this point.
            rdxsi.tdbpm();
            rdxsi = null;
            rdxjp = renderDevice;
            m_viewXY.mtqmq(false);
            cslqd();
            // Marks visible axis titles with xmiop -1 after the device change.
            ResetAxisTitleLayouts();
        }
        
        /// <summary>
        /// Only when rdxmu is set are width and height scaled by rdxmv and rdxmw. The int cast
        /// truncates the results, and X and Y are left unchanged. For example, width 101 scaled by
        /// 1.5 gives 151.5, which becomes 151.
        /// </summary>
        private Arction.RenderingDefinitions.RectangleRD ScaleRectangle(Arction.RenderingDefinitions.RectangleRD rect)
        {
            Arction.RenderingDefinitions.RectangleRD result = rect;
            if (rdxmu)
            {
                result.Width = (int)(rect.Width * rdxmv);
                result.Height = (int)(rect.Height * rdxmw);
            }
            return result;
        }

        /// <summary>
        /// Selects the annotations in m_listAnnotations that are visible, attached to this axis
        /// through xmiaq, and whose m_bBehind equals behindSeries and m_bRenderBehindAxes equals
        /// behindAxes. Each selected one is drawn through csmir. Those that drew a non-empty
        /// rectangle and have m_bLayerGrouping add their xmjto items to one batch, which is handed
        /// to tdbql once at the end.
        /// </summary>
        private void RenderAnnotations(Arction.Wpf.ChartingMVVM.Axes.AxisX axis,
            double minimum, double maximum, int passIndex, int passCount,
            Arction.RenderingDefinitions.RectangleRD clipRect,
            bool behindAxes, bool behindSeries,
            ryecr scaleSegment = null)
        {
            List<Arction.RenderingDefinitions.BatchTextDrawItem> groupedItems = new List<Arction.RenderingDefinitions.BatchTextDrawItem>();
            foreach (Arction.Wpf.ChartingMVVM.Annotations.AnnotationXY annotation in m_viewXY.m_listAnnotations)
            {
                if (annotation != null)
                {
                    // yspxo runs for every non-null annotation before the filter test, including
                    // those not drawn in this layer.
                    annotation.yspxo(m_viewXY);
                }
                if (annotation != null && annotation.m_bVisible && annotation.xmiaq == axis && annotation.m_bBehind == behindSeries && annotation.m_bRenderBehindAxes == behindAxes)
                {
                    // xmjto is cleared so items from an earlier call are not batched again; csmir
                    // fills it during drawing.
                    annotation.xmjto.Clear();
                    if (csmir(minimum, maximum, passIndex, passCount, clipRect, annotation, scaleSegment) != Arction.RenderingDefinitions.RectangleRD.Empty
                        && annotation.m_bLayerGrouping)
                    {
                        groupedItems.AddRange(annotation.xmjto);
                    }
                }
            }
            // tdbql is called even when no annotation was grouped, in which case it receives an
            // empty list.
            rdxsi.tdbql(groupedItems);
        }

        /// <summary>
        /// Sets xmiop to -1 on the titles of visible X and Y axes; hidden axes keep their value. A
        /// null view or a null axis list is skipped.
        /// </summary>
        private void ResetAxisTitleLayouts()
        {
            //Reset layout data of axis titles.
            if (m_viewXY != null)
            {
                if (m_viewXY.m_listXAxes != null)
                {
                    foreach (Arction.Wpf.ChartingMVVM.Axes.AxisX axis in m_viewXY.m_listXAxes)
                    {
                        if (axis.m_bVisible)
                        {
                            axis.m_title.xmiop = -1F;
                        }
                    }
                }
                if (m_viewXY.m_listYAxes != null)
                {
                    foreach (Arction.Wpf.ChartingMVVM.Axes.AxisY axis in m_viewXY.m_listYAxes)
                    {
                        if (axis.m_bVisible)
                        {
                            axis.m_title.xmiop = -1F;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Draws visible tile layers whose m_bAboveVectorMap matches the argument, so a call with
        /// each value places tiles below or above the vector map. The clip is set to xmigm and
        /// restored afterwards. The transform is saved, reset except on device yfydm, and written
        /// back after the layers are drawn.
        /// </summary>
        private void RenderTileLayers(bool aboveVectorMap)
        {
            if (m_viewXY != null
                && m_viewXY.m_map != null
                && m_viewXY.m_map.m_listTileLayers != null)
            {
                Arction.RenderingDefinitions.RectangleRD previousClip = rdxsi.tdbqm();
                rdxsi.tdbqn(m_viewXY.xmigm);
                System.Drawing.Drawing2D.Matrix transform;
                // Device yfydq keeps its transform in xegxb.srbgy, and every other device keeps it
                // in xegxa.Transform; the same split is used when restoring it.
                if (rdxsh.txfpf == ryeba.yfydq)
                {
                    transform = rdxsi.xegxb.srbgy;
                }
                else
                {
                    transform = rdxsi.xegxa.Transform;
                }
                // On yfydm the transform is not reset, but it is still saved and written back.
                if (rdxsh.txfpf != ryeba.yfydm)
                {
                    if (rdxsh.txfpf == ryeba.yfydq)
                    {
                        rdxsi.xegxb.qeidg();
                    }
                    else
                    {
                        rdxsi.xegxa.ResetTransform();
                    }
                }
                foreach (Arction.Wpf.ChartingMVVM.Maps.TileLayer tileLayer in m_viewXY.m_map.m_listTileLayers)
                {
                    if (tileLayer.m_bVisible && tileLayer.m_bAboveVectorMap == aboveVectorMap)
                    {
                        // Each matching tile layer draws itself through vsujr(false).
                        tileLayer.vsujr(false);
                    }
                }
                if (rdxsh.txfpf == ryeba.yfydq)
                {
                    rdxsi.xegxb.srbgy = transform;
                }
                else
                {
                    rdxsi.xegxa.Transform = transform;
                }
                rdxsi.tdbqn(previousClip);
            }
        }

        /// <summary>
        /// Sets up rdxrh as a screen-coordinate annotation with no fill, border, shadow, arrow or
        /// dragging. Its text depends on which visible tile layer types exist. It is placed near
        /// the lower right of the graph area and drawn through csmir. The transform is saved at the
        /// start and written back at the end, whether or not text was drawn.
        /// </summary>
        private void RenderTileCopyright()
        {
            System.Drawing.Drawing2D.Matrix transform = null;
            if (rdxsh.txfpf == ryeba.yfydq)
            {
                transform = rdxsi.xegxb.srbgy;
            }
            else
            {
                transform = rdxsi.xegxa.Transform;
            }
            bool hasSatellite = false;
            bool hasMap = false;
            if (m_viewXY != null
                && m_viewXY.m_map != null
                && 0 < m_viewXY.m_map.m_listTileLayers.Count)
            {
                foreach (Arction.Wpf.ChartingMVVM.Maps.TileLayer tileLayer in m_viewXY.m_map.m_listTileLayers)
                {
                    // Only visible layers count, and layer types other than Satellite and Map set
                    // neither flag.
                    if (tileLayer.m_bVisible)
                    {
                        if (tileLayer.m_layerType == Arction.Wpf.ChartingMVVM.Maps.TileLayer.LayerType.Satellite)
                        {
                            hasSatellite = true;
                        }
                        else if (tileLayer.m_layerType == Arction.Wpf.ChartingMVVM.Maps.TileLayer.LayerType.Map)
                        {
                            hasMap = true;
                        }
                    }
                }
            }
            if (hasSatellite || hasMap)
            {
                string text = "";
                string copyright = m_viewXY.m_map.srdhq().Item1;
                if (hasSatellite && !hasMap)
                {
                    text = ryehn.relyo(373) + copyright;
                }
                if (hasMap)
                {
                    if (hasSatellite)
                    {
                        text = ryehn.relyo(325) + copyright;
                    }
                    else
                    {
                        text = ryehn.relyo(350) + copyright;
                    }
                }
                rdxrh.m_strText = text;
                if (rdxrh != null)
                {
                    if (rdxrh.m_textStyle.vqdmy != null)
                    {
                        rdxrh.m_textStyle.vqdmy.Dispose();
                    }
                    rdxrh.m_textStyle.xmhzl = ryeap.npvxz(ryeao.qsplj);
                    rdxrh.m_textStyle.vqdmy = rdxrh.m_textStyle.xmhzl.jdpdx(rdxrh.m_textStyle);
                    rdxrh.m_locationCoordSystem = CoordinateSystem.ScreenCoordinates;
                    rdxrh.m_sizing = AnnotationXYSizing.ScreenCoordinates;
                    rdxrh.m_shadow.m_bVisible = false;
                    rdxrh.m_textStyle.xmhzk = Arction.RenderingDefinitions.ColorRD.Black;
                    rdxrh.m_textStyle.m_shadow.m_style = TextShadowStyle.HighContrast;
                    rdxrh.m_textStyle.m_shadow.xmibw = Arction.RenderingDefinitions.ColorRD.FromArgb(100, 255, 255, 255);
                    rdxrh.m_bAllowDragging = false;
                    rdxrh.m_fill.m_enumStyle = RectFillStyle.None;
                    rdxrh.m_bBorderVisible = false;
                    rdxrh.m_lineStyleArrow.xmhzk = Arction.RenderingDefinitions.ColorRD.Transparent;
                    rdxrh.yspxo(m_viewXY);
                }
                // rdxnq measures the text in the annotation's font, and 5 pixels are added to both
                // the width and the height.
                Arction.RenderingDefinitions.RectangleRD textRect = rdxnq(rdxrh.m_strText, rdxrh.m_textStyle.xmhzl);
                rdxrh.m_sizeScreenCoords = new SizeDoubleXY(rdxrh,
                    textRect.Width + 5F, //Margin for text.
                    textRect.Height + 5F
                    );
                // x is the box centre: the graph's right edge (rdxkc minus the right margin) minus
                // half the padded width, minus 5. For example, 800 − 20 − 52.5 − 5 = 722.5 for a
                // width of 105.
                float x = (float)(rdxkc
                    - m_viewXY.m_iMarginRight
                    - rdxrh.m_sizeScreenCoords.m_dWidth / 2D - 5D);
                // y uses the unpadded text height. For example, rdxkb 600, bottom margin 40 and
                // height 20 give 600 − 40 − 10 − 5 = 545.
                float y = (float)(rdxkb
                    - m_viewXY.m_iMarginBottom
                    - textRect.Height / 2F - 5F); //Margin for text.
                rdxrh.m_pnLocationScreenCoords = new PointDoubleXY(rdxrh, x, y);
                rdxrh.xmjsc[0] = true;
                // Drawn with passIndex 0, passCount 1, an Empty clip, and the range of the
                // annotation's own axis xmiaq.
                csmir(rdxrh.xmiaq.m_dMinimum, rdxrh.xmiaq.m_dMaximum, 0, 1,
                    Arction.RenderingDefinitions.RectangleRD.Empty, rdxrh);
            }
            if (rdxsh.txfpf == ryeba.yfydq)
            {
                rdxsi.xegxb.srbgy = transform;
            }
            else
            {
                rdxsi.xegxa.Transform = transform;
            }
        }

        /// <summary>
        /// Returns early when the view or the renderer is null, or when the map has no layer array.
        /// Otherwise it draws the backgrounds, sets the clip to xmigm, draws every layer, and then
        /// calls csmhr.
        /// </summary>
        private void RenderMap()
        {
            if (m_viewXY == null || rdxsi == null)
            {
                return;
            }
            Arction.Wpf.ChartingMVVM.Maps.Map map = m_viewXY.m_map;
            if (map.xmjdl == null)
            {
                return;
            }
            RenderMapBackgrounds(map);
            rdxsi.tdbqn(m_viewXY.xmigm);
            // Covers the whole layer range. An empty xmjdl gives a last index of -1, which
            // RenderMapLayers rejects.
            RenderMapLayers(map, 0, map.xmjdl.Length - 1);
            csmhr(map);
        }

        /// <summary>
        /// For each visible background with an image, longitude is mapped through the map's X axis
        /// and latitude through xmila.kwhvt. The image is then drawn stretched over that screen
        /// rectangle with tdbrc, clipped to xmigm.
        /// </summary>
        private void RenderMapBackgrounds(Arction.Wpf.ChartingMVVM.Maps.Map map)
        {
            Arction.Wpf.ChartingMVVM.Axes.AxisX xAxis = map.xmikz;
            for (int count = map.m_listBackground.Count, index = 0; index < count; index = checked(1 + index))
            {
                Arction.Wpf.ChartingMVVM.Maps.MapBackground background = map.m_listBackground[index];
                if (background != null)
                {
                    if (background.m_bVisible)
                    {
                        if (background.m_image != null)
                        {
                            float left = xAxis.ValueToCoord(background.m_dLongitudeMin, true);
                            float right = xAxis.ValueToCoord(background.m_dLongitudeMax, true);
                            float bottom = map.xmila.kwhvt(background.m_dLatitudeMin);
                            float top = map.xmila.kwhvt(background.m_dLatitudeMax);
                            // The swap keeps bottom ≥ top, so the height (bottom − top) is not
                            // negative whichever way the latitude mapping runs.
                            if (bottom < top)
                            {
                                float swap = bottom;
                                bottom = top;
                                top = swap;
                            }
                            // Origin (0.5, 0.5) places the image by its centre. For example, left
                            // 100, right 300, top 50 and bottom 250 give centre (200, 150) and
                            // size (200, 200).
                            Arction.RenderingDefinitions.PointFloat origin = new Arction.RenderingDefinitions.PointFloat(0.5F, 0.5F);
                            Arction.RenderingDefinitions.PointFloat center = new Arction.RenderingDefinitions.PointFloat((left + right) / 2F, (bottom + top) / 2F);
                            Arction.RenderingDefinitions.SizeFloat size = new Arction.RenderingDefinitions.SizeFloat(right - left, bottom - top);
                            BitmapFill fill = new BitmapFill((IChartNode)null);
                            // The image from xmjet is wrapped and converted into a BitmapFrame for
                            // the fill, and the fill is disposed after each draw.
                            System.Drawing.Bitmap image = Arction.RenderingEngine.BitmapDataWinForms.GetImage(background.xmjet);
                            fill.m_enumLayout = BitmapFillLayout.Stretch;
                            fill.xmhyy = Arction.RenderingDefinitions.ColorRD.White;
                            Arction.RenderingDefinitions.IBitmapData bitmapData = new Arction.RenderingEngine.BitmapDataWinForms(image);
                            fill.m_image = System.Windows.Media.Imaging.BitmapFrame.Create(ryeai.nhssd(bitmapData));
                            rdxsi.tdbqn(m_viewXY.xmigm);
                            rdxsi.tdbrc(origin, center, size, fill, 0D, 0F);
                            fill.Dispose();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Builds an array of layer indices ordered by m_iPriority, then draws positions firstIndex
        /// to lastIndex of that array. It returns early when the range is empty, the view is null,
        /// or xmigv is null.
        /// </summary>
        private void RenderMapLayers(Arction.Wpf.ChartingMVVM.Maps.Map map, int firstIndex, int lastIndex)
        {
            if (lastIndex < firstIndex || m_viewXY == null)
            {
                return;
            }
            if (m_viewXY.xmigv == null)
            {
                return;
            }
            rdxsi.tdbqn(m_viewXY.xmigm);
            int layerCount = map.xmjdl.Length;
            List<int> priorities = new List<int>(layerCount);
            for (int index = 0; index < layerCount; index = checked(1 + index))
            {
                if (map.xmjdl[index] != null)
                {
                    priorities.Add(map.xmjdl[index].m_iPriority);
                }
            }
            // Each round finds the lowest remaining priority and writes every layer with that
            // priority into the array from the end backwards. Only higher priorities are kept for
            // the next round. For priorities {0, 9, 8, 9, 7} this gives order {3, 1, 2, 4, 0}, so
            // the highest priority is drawn first and priority 0 last; tied layers come out with
            // the later index first.
            int orderIndex = -1 + layerCount;
            int[] order = new int[layerCount];
            while (0 < priorities.Count)
            {
                int minPriority = int.MaxValue;
                //Например слои priority = {0, 9, 8, 9, 7}, indexes = {0, 1, 2, 3, 4}
                for (int index = 0; index < priorities.Count; index = checked(1 + index))
                {
                    if (priorities[index] < minPriority)
                    {
                        minPriority = priorities[index];
                    }
                }
                //Там f = 0(min), indexes = {0, 1, 2, 3, 4}
                new List<int>(checked(priorities.Count - 1));
                // The list is rebuilt from the layers each round, so a priority shared by several
                // layers appears once per layer until its round.
                priorities.Clear();
                for (int index = 0; index < map.xmjdl.Length; index = checked(1 + index))
                {
                    if (map.xmjdl[index] != null)
                    {
                        int priority = map.xmjdl[index].m_iPriority;
                        if (priority == minPriority)
                        {
                            order[orderIndex--] = index;
                        }
                        else if (minPriority < priority)
                        {
                            priorities.Add(priority);
                        }
                    }
                }
            }
            // Null and hidden layers are skipped while the array is walked.
            for (int position = firstIndex; position <= lastIndex; position = checked(1 + position))
            {
                int layerIndex = order[position];
                if (map.xmjdl[layerIndex] != null && map.xmjdl[layerIndex].m_bVisible)
                {
                    Arction.Wpf.ChartingMVVM.Maps.MapLayer layer = map.xmjdl[layerIndex];
                    bool fillVisible = false;
                    bool showLine = false;
                    LineStyle lineStyle = null;
                    // Fill and line settings come from the options for the layer's type. River and
                    // Road have no fill, and their line shows unless the layer's draw style is
                    // Hidden.
                    switch (layer.m_layerType)
                    {
                        case Arction.Wpf.ChartingMVVM.Maps.MapLayer.LayerType.Lake:
                            fillVisible = map.m_lakeOptions.m_bFillVisible;
                            showLine = map.m_lakeOptions.m_bShowLine;
                            lineStyle = map.m_lakeOptions.m_lineStyle;
                            break;
                        case Arction.Wpf.ChartingMVVM.Maps.MapLayer.LayerType.Land:
                            fillVisible = map.m_landOptions.m_bFillVisible;
                            showLine = map.m_landOptions.m_bShowLine;
                            lineStyle = map.m_landOptions.m_lineStyle;
                            break;
                        case Arction.Wpf.ChartingMVVM.Maps.MapLayer.LayerType.River:
                            showLine = (layer as Arction.Wpf.ChartingMVVM.Maps.LineLayer).m_lineDrawStyle != Arction.Wpf.ChartingMVVM.Maps.Map.DrawStyle.Hidden;
                            lineStyle = map.m_riverOptions.m_lineStyle;
                            break;
                        case Arction.Wpf.ChartingMVVM.Maps.MapLayer.LayerType.Road:
                            showLine = (layer as Arction.Wpf.ChartingMVVM.Maps.LineLayer).m_lineDrawStyle != Arction.Wpf.ChartingMVVM.Maps.Map.DrawStyle.Hidden;
                            lineStyle = map.m_roadOptions.m_lineStyle;
                            break;
                        case Arction.Wpf.ChartingMVVM.Maps.MapLayer.LayerType.Other:
                            fillVisible = map.m_otherOptions.m_bFillVisible;
                            showLine = map.m_otherOptions.m_bShowLine;
                            lineStyle = map.m_otherOptions.m_lineStyle;
                            break;
                    }
                    // The Individual draw style on a region or line layer forces showLine and
                    // clears lineStyle, so each item's own style is used; for lines, the loop
                    // below takes line.m_lineStyle.
                    if (layer is Arction.Wpf.ChartingMVVM.Maps.RegionLayer)
                    {
                        //强制单独绘制线
                        if ((layer as Arction.Wpf.ChartingMVVM.Maps.RegionLayer).m_lineDrawStyle == Arction.Wpf.ChartingMVVM.Maps.Map.DrawStyle.Individual)
                        {
                            lineStyle = null;
                            showLine = true;
                        }
                    }
                    else if (layer is Arction.Wpf.ChartingMVVM.Maps.LineLayer)
                    {
                        //强制单独绘制线
                        if ((layer as Arction.Wpf.ChartingMVVM.Maps.LineLayer).m_lineDrawStyle == Arction.Wpf.ChartingMVVM.Maps.Map.DrawStyle.Individual)
                        {
                            lineStyle = null;
                            showLine = true;
                        }
                    }
                    Arction.Wpf.ChartingMVVM.Maps.MapItem[] items = m_viewXY.xmigv[layerIndex];
                    // The first item's type decides the path. If it is a Region, every item is
                    // drawn by RenderMapRegion; otherwise, lines from xmigw are drawn when
                    // showLine is set.
                    if (items != null && 0 < items.Length && items[0] is Arction.Wpf.ChartingMVVM.Maps.Region)
                    {
                        for (int itemCount = items.Length, itemIndex = 0; itemIndex < itemCount; itemIndex = checked(1 + itemIndex))
                        {
                            RenderMapRegion(map, layer, fillVisible, showLine, false, items[itemIndex] as Arction.Wpf.ChartingMVVM.Maps.Region);
                        }
                    }
                    else if (showLine && m_viewXY.xmigw != null && m_viewXY.xmigw[layerIndex] != null)
                    {
                        Arction.Wpf.ChartingMVVM.Maps.Line[] lines = m_viewXY.xmigw[layerIndex];
                        Arction.Wpf.ChartingMVVM.Maps.LineLayer lineLayer = layer as Arction.Wpf.ChartingMVVM.Maps.LineLayer;
                        if (lines != null)
                        {
                            for (int lineCount = lines.Length, lineIndex = 0; lineIndex < lineCount; lineIndex = checked(1 + lineIndex))
                            {
                                Arction.Wpf.ChartingMVVM.Maps.Line line = lines[lineIndex];
                                if (lineLayer.m_lineDrawStyle == Arction.Wpf.ChartingMVVM.Maps.Map.DrawStyle.Individual)
                                {
                                    lineStyle = line.m_lineStyle;
                                }
                                float widthCoeff = (float)lineLayer.m_dLineWidthCoeff;
                                //Auto-adjust width according to world set
                                if (lineLayer.m_bAutoAdjustLineWidth)
                                {
                                    // The range is the larger of the X axis span and the latitude
                                    // span, and the coefficient is 18 divided by the range,
                                    // clamped to [0.5, 10]. A range of 360 gives 0.05, raised to
                                    // 0.5; a range of 9 gives 2; a range of 1 gives 18, capped at
                                    // 10.
                                    double latitudeMax = map.xmila.m_dMaximum;
                                    double latitudeMin = map.xmila.m_dMinimum;
                                    double range = map.xmikz.m_dMaximum - map.xmikz.m_dMinimum;
                                    if (range < latitudeMax - latitudeMin)
                                    {
                                        range = latitudeMax - latitudeMin;
                                    }
                                    widthCoeff = 18F / (float)range;
                                    if (widthCoeff < 0.5F)
                                    {
                                        widthCoeff = 0.5F;
                                    }
                                    else if (10F < widthCoeff)
                                    {
                                        widthCoeff = 10F;
                                    }
                                }
                                // The style's width is set for this line only and restored after
                                // drawing, because lineStyle can be a shared options style. It is
                                // the line's own width times the coefficient, with 0 replaced by
                                // the coefficient and capped at 10. For example, width 3 with
                                // coefficient 5 gives 15, capped to 10.
                                float originalWidth = (float)lineStyle.m_dWidth;
                                float width = (float)(line.m_lineStyle.m_dWidth * widthCoeff);
                                if (width == 0F)
                                {
                                    width = widthCoeff;
                                }
                                if (10F < width)
                                {
                                    width = 10F;
                                }
                                lineStyle.m_dWidth = width;
                                float segmentTop = 0F;
                                float segmentHeight = 0F;
                                map.xmila.GetGraphSegmentTopAndHeight(out segmentTop, out segmentHeight);
                                // Each part in xmjdd is converted to screen points by bkiyq, using
                                // the segment's top and height and the map axes' ranges, and then
                                // drawn as one path.
                                int partCount = line.xmjdd.Length;
                                for (int partIndex = 0; partIndex < partCount; partIndex = checked(1 + partIndex))
                                {
                                    Arction.RenderingDefinitions.PointFloat[] points = m_viewXY.bkiyq(line.xmjdd[partIndex], segmentTop, segmentHeight,
                                        map.xmikz.m_dMinimum, map.xmikz.m_dMaximum, map.xmikz, map.xmila);
                                    rdxsi.tdbpz(rdxsi.tdbqd(points, false, lineStyle, true), true);
                                }
                                lineStyle.m_dWidth = originalWidth;
                            }
                        }
                    }
                }
            }
        }
        
        /// <summary>
        /// Returns when the region has no polygons. When fillVisible is set, it fills the region,
        /// masking the bands outside the graph margins. Polygons with xmjfe true join the mask list
        /// instead of going to tdbps. Afterwards, csmcs decides whether an outline is drawn, and
        /// only region layers draw one, polygon by polygon.
        /// </summary>
        private void RenderMapRegion(Arction.Wpf.ChartingMVVM.Maps.Map map, Arction.Wpf.ChartingMVVM.Maps.MapLayer layer,
            bool fillVisible, bool showLine, bool reserved, Arction.Wpf.ChartingMVVM.Maps.Region region)
        {
            if (region.xmjfg == null || region.xmjfg.Count == 0)
            {
                return;
            }
            rdxsi.tdbqn(m_viewXY.xmigm);
            float segmentTop = 0F;
            float segmentHeight = 0F;
            map.xmila.GetGraphSegmentTopAndHeight(out segmentTop, out segmentHeight);
            bool drawLine = false;
            LineStyle lineStyle = null;
            if (fillVisible)
            {
                Fill fill = null;
                switch (layer.m_layerType)
                {
                    case Arction.Wpf.ChartingMVVM.Maps.MapLayer.LayerType.Lake:
                        if ((layer as Arction.Wpf.ChartingMVVM.Maps.RegionLayer).m_drawStyleRegion == Arction.Wpf.ChartingMVVM.Maps.Map.DrawStyle.Options)
                        {
                            fill = map.m_lakeOptions.m_fill;
                        }
                        _ = map.m_lakeOptions.m_bAntialiasFill;
                        break;
                    case Arction.Wpf.ChartingMVVM.Maps.MapLayer.LayerType.Land:
                        if ((layer as Arction.Wpf.ChartingMVVM.Maps.RegionLayer).m_drawStyleRegion == Arction.Wpf.ChartingMVVM.Maps.Map.DrawStyle.Options)
                        {
                            fill = map.m_landOptions.m_fill;
                        }
                        _ = map.m_landOptions.m_bAntialiasFill;
                        break;
                    case Arction.Wpf.ChartingMVVM.Maps.MapLayer.LayerType.Other:
                        if ((layer as Arction.Wpf.ChartingMVVM.Maps.RegionLayer).m_drawStyleRegion == Arction.Wpf.ChartingMVVM.Maps.Map.DrawStyle.Options)
                        {
                            fill = map.m_otherOptions.m_fill;
                        }
                        _ = map.m_otherOptions.m_bAntialiasFill;
                        break;
                }
                // Falls back to region.m_fillArea when the layer's region style is not Options, or
                // when the type is not Lake, Land or Other.
                if (fill == null)
                {
                    fill = region.m_fillArea;
                }
                rdxsi.tdbpt();
                // When printing (rdxjs set), the extent is the paper size, swapped in landscape,
                // with left and top taken from -rdxku. Otherwise, left and top are the view's
                // margins and the size is rdxkc by rdxkb.
                float left = -rdxku.Left;
                float top = -rdxku.Top;
                float width = rdxkc;
                float height = rdxkb;
                if (rdxjs != null)
                {
                    width = rdxjs.PaperSize.Width;
                    height = rdxjs.PaperSize.Height;
                    if (rdxjs.Landscape)
                    {
                        float swap = width;
                        width = height;
                        height = swap;
                    }
                }
                else
                {
                    left = m_viewXY.m_iMarginLeft;
                    top = m_viewXY.m_iMarginTop;
                }
                // Four bands along the edges of the graph area, each reaching one pixel past the
                // margin. When not printing with a top margin of 30, topRect starts at y 30 with
                // height 1; with rdxkc 800 and a right margin of 20, rightRect starts at x 779.
                Arction.RenderingDefinitions.RectangleRD topRect = new Arction.RenderingDefinitions.RectangleRD(left, top, width, -top + m_viewXY.m_iMarginTop + 1F);
                Arction.RenderingDefinitions.RectangleRD bottomRect = new Arction.RenderingDefinitions.RectangleRD(left, rdxkb - m_viewXY.m_iMarginBottom - 1F, width, height + top - m_viewXY.m_iMarginBottom + 1F);
                Arction.RenderingDefinitions.RectangleRD leftRect = new Arction.RenderingDefinitions.RectangleRD(left, top, -left + m_viewXY.m_iMarginLeft + 1F, height);
                Arction.RenderingDefinitions.RectangleRD rightRect = new Arction.RenderingDefinitions.RectangleRD(rdxkc - m_viewXY.m_iMarginRight - 1F, top, width + left - m_viewXY.m_iMarginRight + 1F, height);
                List<ryehh> maskPaths = new List<ryehh>();
                maskPaths.Add(rdxsi.tdbqj(topRect, 0, Arction.RenderingDefinitions.ColorRD.White, Arction.RenderingDefinitions.ColorRD.White, 0));
                maskPaths.Add(rdxsi.tdbqj(bottomRect, 0, Arction.RenderingDefinitions.ColorRD.White, Arction.RenderingDefinitions.ColorRD.White, 0));
                maskPaths.Add(rdxsi.tdbqj(leftRect, 0, Arction.RenderingDefinitions.ColorRD.White, Arction.RenderingDefinitions.ColorRD.White, 0));
                maskPaths.Add(rdxsi.tdbqj(rightRect, 0, Arction.RenderingDefinitions.ColorRD.White, Arction.RenderingDefinitions.ColorRD.White, 0));
                Fill whiteFill = new Fill((IChartNode)null);
                whiteFill.xmhzk = Arction.RenderingDefinitions.ColorRD.White;
                whiteFill.m_enumStyle = RectFillStyle.ColorOnly;
                int polygonCount = region.xmjfg.Count;
                ryehh path = null;
                List<ryehh> paths = new List<ryehh>(polygonCount);
                for (int polygonIndex = 0; polygonIndex < polygonCount; polygonIndex = checked(1 + polygonIndex))
                {
                    path = csmjf(region.xmjfg[polygonIndex], whiteFill);
                    if (rdxsh.txfpf == ryeba.yfydq)
                    {
                        paths.Add(path);
                    }
                    // xmjfe decides each polygon's role: false passes the path to tdbps, and true
                    // adds it to the mask list.
                    if (region.xmjfe[polygonIndex] == false)
                    {
                        rdxsi.tdbps(path);
                    }
                    else
                    {
                        maskPaths.Add(path);
                    }
                }
                // Device yfydq fills every collected polygon path with a solid brush in
                // region.m_fillArea's colour, not with the fill chosen above.
                if (rdxsh.txfpf == ryeba.yfydq)
                {
                    rdxsi.tdbpu();
                    System.Drawing.Brush brush = path.kgsky = new System.Drawing.SolidBrush(region.m_fillArea.xmhzk.ToWinFormsColor());
                    foreach (ryehh item in paths)
                    {
                        item.kgsky = brush;
                        rdxsi.tdbpz(item, true);
                    }
                }
                else
                {
                    // Other devices apply each mask path through tdbpv, call tdbpu, then fill the
                    // region's bounds with csmjs.
                    int maskCount = maskPaths.Count;
                    for (int maskIndex = 0; maskIndex < maskCount; maskIndex = checked(1 + maskIndex))
                    {
                        rdxsi.tdbpv(maskPaths[maskIndex]);
                    }
                    rdxsi.tdbpu();
                    // The bounds come from DrawMinX/DrawMaxX and DrawMinY/DrawMaxY. A zero or
                    // negative width or height skips csmjs and the tdbpt after it.
                    Arction.RenderingDefinitions.RectangleRD bounds = new Arction.RenderingDefinitions.RectangleRD((float)region.DrawMinX, (float)region.DrawMinY, (float)(region.DrawMaxX - region.DrawMinX), (float)(region.DrawMaxY - region.DrawMinY));
                    if (0f < bounds.Width && 0f < bounds.Height)
                    {
                        csmjs(bounds, fill, false);
                        rdxsi.tdbpt();
                    }
                }
                whiteFill.Dispose();
                rdxsi.tdbqn(m_viewXY.xmigm);
            }
            drawLine = false;
            lineStyle = null;
            // csmcs sets drawLine and lineStyle through ref parameters, after both are reset.
            csmcs(map, region, layer, ref drawLine, ref lineStyle);
            if (drawLine)
            {
                // Layers that are not region layers end here without an outline.
                if (!(layer is Arction.Wpf.ChartingMVVM.Maps.RegionLayer))
                {
                    //PolyLine
                    return;
                }
                //Polygon
                for (int count = region.xmjfg.Count, index = 0; index < count; index = checked(1 + index))
                {
                    rdxsi.tdbpz(rdxsi.tdbqd(region.xmjfg[index], false, lineStyle, true), true);
                }
            }
        }

        /// <summary>
        /// Draws the map through csmhr only when this axis is the map's X axis xmikz. When the map
        /// type is Off, or the draw optimization is not None, it returns unless
        /// m_iRenderIntensitySeriesBeforeLayerIndex is something other than -1.
        /// </summary>
        private void RenderMapOnAxis(Arction.Wpf.ChartingMVVM.Axes.AxisX axis)
        {
            Arction.Wpf.ChartingMVVM.Maps.Map map = m_viewXY.m_map;
            if (map.m_mapType == Arction.Wpf.ChartingMVVM.Maps.Map.MapType.Off
                || map.m_drawOptimization != Arction.Wpf.ChartingMVVM.Maps.Map.MapDrawOptimization.None)
            {
                if (map.m_iRenderIntensitySeriesBeforeLayerIndex == -1)
                {
                    return;
                }
            }
            if (map.xmikz == axis)
            {
                csmhr(map);
            }
        }
    }
}
