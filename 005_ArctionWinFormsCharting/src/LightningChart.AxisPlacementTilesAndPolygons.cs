/*
 * Adjusts the chart's XY view for layout and drawing: it places Y axes for auto layout, rescales
 * an X/Y axis pair around their centres to keep an aspect ratio, draws map tile layers, builds a
 * map attribution annotation, and renders polygon series with their titles. ApplyAspectRatio
 * writes dsuza and dsuyz into dsuzf and dsuzg, so each call compares against the values kept by
 * the previous call. UpdateTileLayerAttribution fills dsvhb, and TileLayerAttributionClicked opens
 * the links found there. RenderPolygonSeries clears m_viewXY.qqfla on the eexei.khrqv pass and
 * then adds title items to it, or gives them to the auto label locator. RenderPolygonSeriesTitle
 * later draws one such item with its shadow copies.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Arction.RenderingDefinitions;
using Arction.WinForms.Charting;
using Arction.WinForms.Charting.Annotations;
using Arction.WinForms.Charting.Axes;
using Arction.WinForms.Charting.Maps;
using Arction.WinForms.Charting.SeriesXY;
using Arction.WinForms.Charting.Titles;
using Arction.WinForms.Charting.Views.View2D;
using Arction.WinForms.Charting.Views.ViewXY;
using Arction.RenderingEngine;

namespace Arction.WinForms.Charting
{
    public sealed partial class LightningChart: UserControl, Arction.WinForms.Charting.IChartNode, Arction.WinForms.Charting.IChartNodeInt, IDisposable
    {
        /// <summary>
        /// When Y axis auto placement is on, sets the axis to the near or far side and copies that
        /// alignment to both tick styles and to the axis. When auto placement is off, it reads the
        /// alignment back from the major tick style. In either case, title and units follow that
        /// alignment only when an alignment is known and title auto placement is enabled.
        /// </summary>
        private void ApplyYAxisAutoPlacement(Arction.WinForms.Charting.Axes.AxisY axis, Arction.WinForms.Charting.Views.ViewXY.AxisLayout layout, System.Boolean farSide)
        {
            Alignment alignment = Alignment.Center;
            // An alignment counts as known from the start only if a major tick style exists. With
            // auto placement off and no major tick style, the title and units are left as they
            // are.
            System.Boolean alignmentKnown = (axis.m_majorTickStyle != null);
            if ((layout.m_YAxisAutoPlacement != Arction.WinForms.Charting.YAxisAutoPlacement.Off))
            {
                // farSide selects Far; any other value selects Near. Center is used only as the
                // initial value and is never applied on this path.
                alignment = (farSide == true) ? Alignment.Far : Alignment.Near;
                if (alignmentKnown)
                {
                    axis.m_majorTickStyle.m_enumAlignment = alignment;
                }

                if (axis.m_minorTickStyle != null)
                {
                    axis.m_minorTickStyle.m_enumAlignment = alignment;
                }

                // The position in percent is one minus the value xcxeq returns for the alignment,
                // scaled by 100.
                axis.m_dPositionInPercents = (1.0 - ExtensionsClass.xcxeq(alignment)) * 100.0;
                // The cast keeps the numeric value of the Alignment member and stores it as an
                // AlignmentHorizontal.
                axis.m_enumAlignment = (AlignmentHorizontal)alignment;
                // Set even when there is no major tick style, so the title and units still follow
                // the alignment chosen just above.
                alignmentKnown = true;
            }
            else if (alignmentKnown)
            {
                // With auto placement off, the current major tick alignment decides how the title
                // and units are aligned below.
                alignment = axis.m_majorTickStyle.m_enumAlignment;
            }

            if (alignmentKnown && layout.m_bYAxisTitleAutoplacement)
            {
                if (axis.m_title != null)
                {
                    axis.m_title.m_enumHorizAlign = ExtensionsClass.xcxew(alignment);
                }

                if (axis.m_units != null)
                {
                    axis.m_units.m_enumHorizAlign = ExtensionsClass.xcxew(alignment);
                }
            }
        }

        /// <summary>
        /// Clamps an index into the range of m_listYAxisSegments. For example, with 3 segments,
        /// index 5 becomes 2 and index -1 becomes 0. With an empty list, the first check gives -1
        /// and the second turns it into 0, so the result is 0 even though no segment exists.
        /// </summary>
        private static System.Int32 ClampYAxisSegmentIndex(Arction.WinForms.Charting.Views.ViewXY.AxisLayout layout, System.Int32 segmentIndex)
        {
            if (layout.m_listYAxisSegments.Count <= segmentIndex)
            {
                segmentIndex = (layout.m_listYAxisSegments.Count - 1);
            }

            if (segmentIndex < 0)
            {
                segmentIndex = 0;
            }

            return segmentIndex;
        }

        /// <summary>
        /// Keeps the configured X and Y axis pair at an aspect ratio by widening one axis range
        /// around its centre. It returns true only when a changed axis reports an adjustment
        /// through mdksf. It returns false when the view, zoom/pan options or aspect options are
        /// missing, when the mode is Disabled, or when either axis index is out of range.
        /// </summary>
        private System.Boolean ApplyAspectRatio()
        {
            if ((m_viewXY == null)
                || (m_viewXY.m_zoomPanOptions == null)
                || (m_viewXY.m_zoomPanOptions.m_aspectRatio == null))
            {
                return false;
            }

            Arction.WinForms.Charting.Views.ViewXY.AspectRatioOptions options = m_viewXY.m_zoomPanOptions.m_aspectRatio;
            System.Int32 xAxisCount = (m_viewXY.m_listXAxes != null) ? m_viewXY.m_listXAxes.Count : 0;
            System.Int32 yAxisCount = (m_viewXY.m_listYAxes != null) ? m_viewXY.m_listYAxes.Count : 0;
            if ((options.m_aspectRatio != ViewAspectRatio.Disabled)
                && (options.m_iXAxisIndex >= 0)
                && (xAxisCount > options.m_iXAxisIndex)
                && (options.m_iYAxisIndex >= 0)
                && (yAxisCount > options.m_iYAxisIndex))
            {
                Arction.WinForms.Charting.Axes.AxisX xAxis = m_viewXY.m_listXAxes[options.m_iXAxisIndex];
                Arction.WinForms.Charting.Axes.AxisY yAxis = m_viewXY.m_listYAxes[options.m_iYAxisIndex];
                System.Double yCenter = ((yAxis.m_dMaximum + yAxis.m_dMinimum) / 2.0);
                // The base ratio is (dsuza minus left and right margins minus 2) divided by (dsuyz
                // minus top and bottom margins minus 2). For example, dsuza 802 with margins 50
                // and 50 gives 700, and dsuyz 402 with margins 30 and 30 gives 340, so the ratio
                // is about 2.06.
                System.Double ratio = (dsuza - m_viewXY.m_iMarginLeft - m_viewXY.m_iMarginRight - 2.0) / (dsuyz - m_viewXY.m_iMarginTop - m_viewXY.m_iMarginBottom - 2.0);
                ViewAspectRatio mode = options.m_aspectRatio;
                if (mode == ViewAspectRatio.Manual)
                {
                    // Manual mode scales the base ratio by the user factor. With the example above
                    // and a factor of 2.0, the ratio becomes about 4.12.
                    ratio *= options.m_dManualAspectRatioWH;
                }
                else if (mode == ViewAspectRatio.AutoLatitude)
                {
                    // AutoLatitude replaces the ratio with the value Map.viwky computes from the
                    // base ratio and the current Y centre.
                    ratio = Arction.WinForms.Charting.Maps.Map.viwky(ratio, yCenter);
                }

                System.Double xRange = (xAxis.m_dMaximum - xAxis.m_dMinimum);
                System.Double yRange = (yAxis.m_dMaximum - yAxis.m_dMinimum);
                System.Double xCenter = ((xAxis.m_dMaximum + xAxis.m_dMinimum) / 2.0);
                Arction.WinForms.Charting.Maps.Map map = m_viewXY.m_map;
                // A map is pending only when it exists, its type is not None and its qqgit flag is
                // set.
                System.Boolean mapPending = (map != null) && (map.m_mapType != Arction.WinForms.Charting.Maps.MapType.None) && map.qqgit;
                System.Double newXRange = xRange;
                System.Double newYRange = yRange;
                // In this branch, if there is no map, neither range changes. The code below then
                // finds no difference and returns false.
                if ((m_viewXY.ramsh == Arction.WinForms.Charting.Views.View2D.ikwcy.mphmy)
                    || (yAxis.qqgqk == Arction.WinForms.Charting.Axes.AxisXYBase.mriqd.chpxv)
                    || mapPending)
                {
                    if (map != null)
                    {
                        if (mapPending)
                        {
                            newXRange = xRange;
                            newYRange = yRange;
                            // A pending map keeps both ranges unchanged once. Clearing qqgit lets
                            // the next call apply the ratio.
                            map.qqgit = false;
                        }
                        else
                        {
                            // For a ratio below 1, the Y range is derived from the X range;
                            // otherwise the X range is derived from the Y range. For example, with
                            // ratio 2 and a Y range of 10, the X range becomes 20.
                            if (ratio < 1.0)
                            {
                                newYRange = (xRange / ratio);
                            }
                            else
                            {
                                newXRange = (yRange * ratio);
                            }
                        }
                    }

                }
                else
                {
                    // Compares the change from dsuzc to dsuzf with the change from dsuzb to dsuzg.
                    // If the first change is smaller, the Y range is derived from the X range;
                    // otherwise the X range is derived from the Y range.
                    if ((System.Math.Abs((dsuzf - dsuzc)) < System.Math.Abs((dsuzg - dsuzb))))
                    {
                        newYRange = (xRange / ratio);
                    }
                    else
                    {
                        newXRange = (yRange * ratio);
                    }
                }

                // Stored here so that the next call's comparison sees the values used in this
                // call.
                dsuzf = dsuza;
                dsuzg = dsuyz;
                // Each axis counts as changed only if its bounds differ exactly from the new range
                // centred on the old centre. For example, centre 5 and new range 20 give maximum
                // 15 and minimum -5.
                System.Boolean xChanged = (xAxis.m_dMaximum != (xCenter + (newXRange / 2.0)))
                            || (xAxis.m_dMinimum != (xCenter - (newXRange / 2.0)));
                System.Boolean yChanged = (yAxis.m_dMaximum != (yCenter + (newYRange / 2.0)))
                            || (yAxis.m_dMinimum != (yCenter - (newYRange / 2.0)));
                if (xChanged)
                {
                    // Cached draw data for the axis is freed before its bounds move.
                    xAxis.FreeDrawData();
                    xAxis.m_dMaximum = (xCenter + (newXRange / 2.0));
                    xAxis.m_dMinimum = (xCenter - (newXRange / 2.0));
                }

                if (yChanged)
                {
                    yAxis.FreeDrawData();
                    yAxis.m_dMaximum = (yCenter + (newYRange / 2.0));
                    yAxis.m_dMinimum = (yCenter - (newYRange / 2.0));
                }

                // mdksf runs only for axes whose bounds were rewritten. Its flags decide the
                // method's result.
                System.Boolean xAdjusted = false;
                if (xChanged)
                {
                    xAxis.mdksf(ref xAdjusted);
                }

                System.Boolean yAdjusted = false;
                if (yChanged)
                {
                    yAxis.mdksf(ref yAdjusted);
                }

                return (xAdjusted || yAdjusted);
            }

            return false;
        }

        /// <summary>
        /// Draws the map tile layers whose m_bAboveVectorMap matches aboveVectorMap, so this method
        /// is called once for each side of the vector map. Sampler 0 uses clamped addressing while
        /// tiles draw. Layers must be visible and pass cbyvk to be drawn.
        /// </summary>
        private void RenderMapTileLayers(System.Boolean aboveVectorMap)
        {
            if ((m_viewXY != null) && (m_viewXY.m_map != null) && (m_viewXY.m_map.m_listTileLayers != null)
                        && (m_viewXY.m_map.m_listTileLayers.Count > 0))
            {
                // These Wrap defaults are written back only when restoreSamplerState is set, and
                // that happens only after they are replaced by the device's real values.
                Arction.RenderingDefinitions.TextureAddress addressU = Arction.RenderingDefinitions.TextureAddress.Wrap;
                Arction.RenderingDefinitions.TextureAddress addressV = Arction.RenderingDefinitions.TextureAddress.Wrap;
                System.Boolean restoreSamplerState = false;
                if (m_rd.SupportGettingSamplerState())
                {
                    addressU = ((Arction.RenderingDefinitions.TextureAddress)(m_rd.GetSamplerState(0, Arction.RenderingDefinitions.SamplerState.AddressU)));
                    addressV = ((Arction.RenderingDefinitions.TextureAddress)(m_rd.GetSamplerState(0, Arction.RenderingDefinitions.SamplerState.AddressV)));
                    restoreSamplerState = true;
                }

                m_rd.SetSamplerState(0, Arction.RenderingDefinitions.SamplerState.AddressU, Arction.RenderingDefinitions.TextureAddress.Clamp);
                m_rd.SetSamplerState(0, Arction.RenderingDefinitions.SamplerState.AddressV, Arction.RenderingDefinitions.TextureAddress.Clamp);
                // Tiles are clipped to m_viewXY.qqfll, and the standard effect and technique are
                // set once for all layers.
                m_rd.SetClipRect(m_viewXY.qqfll);
                m_rd.CurrentEffectSet(m_rd.LoadEffect(Arction.RenderingDefinitions.EffectFlags.Standard, null));
                m_rd.CurrentEffectSetTechnique(eexkz.snhnm(41130));
                foreach (Arction.WinForms.Charting.Maps.TileLayer layer in m_viewXY.m_map.m_listTileLayers)
                {
                    if (layer.m_bVisible && (layer.m_bAboveVectorMap == aboveVectorMap) && layer.cbyvk())
                    {
                        // Only partly transparent layers are drawn inside an effect pass that
                        // receives the alpha as a fraction. For example, level 128 gives about
                        // 0.502. Level 255 or above draws without the pass.
                        System.Boolean useAlpha = (layer.m_iAlphaLevel < 255);
                        if (useAlpha)
                        {
                            m_rd.CurrentEffectBegin();
                            m_rd.CurrentEffectSetValue(eexkz.snhnm(41176), layer.m_iAlphaLevel / 255.0f);
                            m_rd.CurrentEffectCommitChanges();
                            m_rd.CurrentEffectBeginPass(0);
                        }

                        layer.cbyvc(true);
                        if (useAlpha)
                        {
                            // The pass and effect are ended for each layer, so each transparent
                            // layer gets its own begin/end pair around cbyvc.
                            m_rd.CurrentEffectEndPass();
                            m_rd.CurrentEffectEnd();
                        }

                    }

                }

                // If the device cannot report its sampler state, clamped addressing stays set
                // after this method returns.
                if (restoreSamplerState)
                {
                    m_rd.SetSamplerState(0, Arction.RenderingDefinitions.SamplerState.AddressU, addressU);
                    m_rd.SetSamplerState(0, Arction.RenderingDefinitions.SamplerState.AddressV, addressV);
                }

            }

        }

        /// <summary>
        /// Builds the attribution annotation dsvgd when a visible tile layer that passes cbyvk is
        /// of Satellite or Road type. The text depends on which of the two types are present, plus
        /// info.Item1 from the map. The link list dsvhb comes from info.Item3. The annotation is
        /// then styled, sized to its text and pinned near the bottom-right of the view.
        /// </summary>
        private void UpdateTileLayerAttribution()
        {
            System.Boolean hasSatellite = false;
            System.Boolean hasRoad = false;
            if ((m_viewXY != null) && (m_viewXY.m_map != null) && (0 < m_viewXY.m_map.m_listTileLayers.Count))
            {
                foreach (Arction.WinForms.Charting.Maps.TileLayer layer in m_viewXY.m_map.m_listTileLayers)
                {
                    if (layer.m_bVisible && layer.cbyvk())
                    {
                        if ((layer.m_layerType == Arction.WinForms.Charting.Maps.TileLayer.LayerType.Satellite))
                        {
                            hasSatellite = true;
                        }
                        else if ((layer.m_layerType == Arction.WinForms.Charting.Maps.TileLayer.LayerType.Road))
                        {
                            hasRoad = true;
                        }

                    }

                }

                // Visible layers of any other type alone do not produce an attribution.
                if ((hasSatellite || hasRoad))
                {
                    System.String text = eexkz.y7F4TEpT9NldLaRDONZrpExq1F68C();
                    System.Tuple<System.String, System.String, System.String> info = m_viewXY.m_map.viwlv();
                    // Satellite alone, Road alone, and both together each select a different
                    // prefix. Every combination that reaches this point sets the text.
                    if ((hasSatellite && !hasRoad))
                    {
                        text = (eexkz.snhnm(41172) + info.Item1);
                    }

                    if (hasRoad)
                    {
                        if (hasSatellite)
                        {
                            text = (eexkz.snhnm(41156) + info.Item1);
                        }
                        else
                        {
                            text = (eexkz.snhnm(41195) + info.Item1);
                        }

                    }

                    // Links are separated by newline characters. An empty or null Item3 leaves the
                    // list empty, so a click then opens nothing.
                    dsvhb.Clear();
                    if (!String.IsNullOrEmpty(info.Item3))
                    {
                        dsvhb.AddRange(info.Item3.Split(new Char[] { '\n' }));
                    }

                    dsvgd.m_strText = text;
                    if ((dsvgd != null))
                    {
                        // The previous font resource is disposed before a new one is created from
                        // qqfeg, so repeated updates do not keep the old one.
                        if ((dsvgd.m_textStyle.abbod != null))
                        {
                            dsvgd.m_textStyle.abbod.Dispose();
                        }

                        dsvgd.m_textStyle.qqfeg = eexeb.gknja(eexea.rdakr);
                        dsvgd.m_textStyle.abbod = ExtensionsClass.xcxgd(dsvgd.m_textStyle.qqfeg, null);
                        // Screen-coordinate location and sizing keep the label fixed in pixels
                        // regardless of axis ranges. Dragging and user interaction are turned off.
                        dsvgd.m_locationCoordSystem = CoordinateSystem.ScreenCoordinates;
                        dsvgd.m_sizing = AnnotationXYSizing.ScreenCoordinates;
                        dsvgd.m_shadow.m_bVisible = false;
                        dsvgd.m_textStyle.qqfef = Arction.RenderingDefinitions.ColorRD.Black;
                        dsvgd.m_textStyle.m_shadow.m_style = TextShadowStyle.HighContrast;
                        // The high-contrast shadow is semi-transparent white (alpha 100) around
                        // black text.
                        dsvgd.m_textStyle.m_shadow.qqfgr = Arction.RenderingDefinitions.ColorRD.FromArgb(100, 255, 255, 255);
                        dsvgd.m_bAllowDragging = false;
                        dsvgd.m_bUserInteraction = false;
                        dsvgd.m_fill.m_enumStyle = RectFillStyle.None;
                        dsvgd.m_bBorderVisible = false;
                        dsvgd.m_lineStyleArrow.qqfef = Arction.RenderingDefinitions.ColorRD.Transparent;
                        dsvgd.ylogk(m_viewXY);
                    }

                    Arction.RenderingDefinitions.RectangleRD textBounds = dsvcm(dsvgd.m_strText, dsvgd.m_textStyle.qqfeg);
                    // The box is the measured text plus 5 pixels in each dimension. For example,
                    // text 95 by 15 gives a box of 100 by 20.
                    dsvgd.m_sizeScreenCoords = new Arction.WinForms.Charting.SizeDoubleXY(dsvgd, ((System.Double)((textBounds.Width + 5.0f))), ((System.Double)((textBounds.Height + 5.0f))));
                    // The centre is set half the box width plus 5 pixels in from the right edge at
                    // dsuza minus the right margin. For example, dsuza 800, right margin 20 and
                    // box width 100 give x = 800 - 20 - 50 - 5 = 725.
                    System.Single x = ((System.Single)(((((dsuza - m_viewXY.m_iMarginRight) - (dsvgd.m_sizeScreenCoords.m_dWidth / 2.0)) - 5.0))));
                    // The vertical position works the same way but uses half the text height, not
                    // half the box height.
                    System.Single y = ((System.Single)((((dsuyz - m_viewXY.m_iMarginBottom) - (textBounds.Height / 2.0f)) - 5.0f)));
                    dsvgd.m_pnLocationScreenCoords = new Arction.WinForms.Charting.PointDoubleXY(dsvgd, x, y);
                    dsvgd.qqgxc[0] = true;
                    // Hands the prepared annotation to khrxz with the minimum and maximum of its
                    // qqffl range.
                    khrxz(dsvgd.qqffl.m_dMinimum, dsvgd.qqffl.m_dMaximum, 0, 1, RectangleRD.Empty, dsvgd, null);
                }

            }

        }

        /// <summary>
        /// Opens every non-empty link collected by the latest attribution update, in list order.
        /// One click may therefore open several links.
        /// </summary>
        internal void TileLayerAttributionClicked(System.Object sender, Arction.WinForms.Charting.UserInteractiveDeviceEventArgs e)
        {
            foreach (System.String link in dsvhb)
            {
                if (!String.IsNullOrEmpty(link))
                {
                    OpenLink(link);
                }

            }

        }

        /// <summary>
        /// Hands the string to Process.Start. For a Win32Exception, the message is shown only when
        /// the error code equals this specific value; other Win32 errors are ignored silently. Any
        /// other exception shows its message in a message box.
        /// </summary>
        private static void OpenLink(System.String link)
        {
            try
            {
                System.Diagnostics.Process.Start(link);
            }
            catch (System.ComponentModel.Win32Exception win32Exception)
            {
                if ((win32Exception.ErrorCode == -2147467259))
                {
                    MessageBox.Show(win32Exception.Message);
                }

            }
            catch (Exception exception)
            {
                MessageBox.Show(exception.Message);
            }
        }

        /// <summary>
        /// Draws, for one pass, the polygon series assigned to xAxis. On the eexei.khrqv pass only
        /// series marked m_bBehind are drawn; on other passes only the rest are. Fills are masked
        /// through the stencil buffer, outlines are drawn, and title text items are produced.
        /// renderMode 0 draws from the per-index lists (qqgcy, qqgdc, qqgda, qqgde); renderMode 1
        /// draws from single objects (qqgcz, qqgdd, qqgdb, qqgdf).
        /// </summary>
        private void RenderPolygonSeries(Arction.WinForms.Charting.Axes.AxisX xAxis, eexei layer, System.Double rangeStart, System.Double rangeEnd, System.Int32 renderMode, Arction.RenderingDefinitions.RectangleRD clipRect, System.Boolean checkAxisState)
        {
            // The title queue is cleared only on this pass, so items added on later passes build
            // up until the next khrqv pass.
            if ((layer == eexei.khrqv))
            {
                m_viewXY.qqfla.Clear();
            }

            System.Int32 seriesCount = ((m_viewXY.m_listPolygonSeries != null) ? m_viewXY.m_listPolygonSeries.Count : 0);
            if ((seriesCount < 1))
            {
                return;
            }

            m_rd.SetClipRect(clipRect);
            System.Boolean antiAliasActive = m_rd.AntiAliasActive();
            // A copy of the incoming clip area. clipRect is reassigned for each series, and every
            // series must start from the full graph area.
            Arction.RenderingDefinitions.RectangleRD graphRect = new Arction.RenderingDefinitions.RectangleRD(clipRect.X, clipRect.Y, clipRect.Width, clipRect.Height);
            YAxesLayout yAxesLayout = YAxesLayout.Layered;
            if (m_viewXY.m_axisLayout != null)
            {
                yAxesLayout = m_viewXY.m_axisLayout.m_YAxesLayout;
            }

            for (System.Int32 index = 0; (index < seriesCount); index++)
            {
                Arction.WinForms.Charting.SeriesXY.PolygonSeries series = m_viewXY.m_listPolygonSeries[index];
                // Series in Marker view mode, or with a negative X or Y axis index, are skipped
                // before any validation.
                if ((series.qqfqo != PolygonXYViewMode.Marker)
                    && (series.m_iAssignXAxisIndex >= 0)
                    && (series.m_iAssignYAxisIndex >= 0))
                {
                    if ((series.qqhfh(m_viewXY) == false))
                    {
                        series.ylogk(m_viewXY);
                    }

                    // Axis indices that fail validation throw instead of drawing with a wrong
                    // axis. The two checks raise separate messages.
                    if ((m_viewXY.lfmzi(series) == false))
                    {
                        throw new ChartException(this, MessageType.InvalidAxisIndexForSeries, eexkz.snhnm(40984), false);
                    }

                    if (m_viewXY.lfmzj(series) == false)
                    {
                        throw new ChartException(this, MessageType.InvalidAxisIndexForSeries, eexkz.snhnm(40996), false);
                    }

                    if (((series.qqffl != null) && (series.qqffm != null)))
                    {
                        if (((layer == eexei.khrqv) && series.m_bBehind)
                                    || ((layer != eexei.khrqv) && (series.m_bBehind == false)))
                        {
                            // Titles of series that are not drawn are passed to the label locator
                            // through sqpwv. The same call is made below whenever a title is not
                            // placed.
                            if ((series.m_bVisible == false))
                            {
                                m_viewXY.m_autoLabelLocator.sqpwv(series.m_title);
                            }
                            else
                            {
                                System.Boolean changed = false;
                                series.qqhfq(ref changed);
                                // Only series whose qqffl is this xAxis, and for which qqhfq
                                // reports no change, are drawn in this call.
                                if ((((series.qqffl != xAxis)) || changed) == false)
                                {
                                    Arction.WinForms.Charting.Axes.AxisY yAxis = series.qqffm;
                                    clipRect = graphRect;
                                    System.Single segmentTop;
                                    System.Single segmentHeight;
                                    yAxis.GetGraphSegmentTopAndHeight(out segmentTop, out segmentHeight);
                                    if (series.m_bLimitYToStackSegment)
                                    {
                                        // The segment clip applies only in Stacked or Segmented
                                        // layout. In Layered layout the series clips to the whole
                                        // graph even when m_bLimitYToStackSegment is set.
                                        if (((yAxesLayout == YAxesLayout.Stacked)
                                                    || (yAxesLayout == YAxesLayout.Segmented)))
                                        {
                                            clipRect = new Arction.RenderingDefinitions.RectangleRD(graphRect.Left, segmentTop, graphRect.Width, segmentHeight);
                                            clipRect.Intersect(graphRect);
                                        }

                                    }

                                    m_rd.SetClipRect(clipRect);
                                    m_rd.EnableAntiAlias(series.m_bAntialias);
                                    System.Boolean blinking = false;
                                    // Blink highlighting uses the dsuyk colour and advances the
                                    // dsuyx counter. Other highlight styles take the series colour
                                    // qqfxd. Both write into the shared dsuyv fill, which is later
                                    // drawn over the series fill.
                                    if ((series.IsHighlighted() && (dsuyv != null)))
                                    {
                                        if ((series.m_mouseHighlight == Arction.WinForms.Charting.Highlight.Blink))
                                        {
                                            series.qqfem = true;
                                            dsuyv.qqfef = dsuyk;
                                            dsuyx++;
                                            blinking = true;
                                        }
                                        else
                                        {
                                            series.qqfem = true;
                                            dsuyv.qqfef = series.qqfxd;
                                        }

                                    }
                                    else
                                    {
                                        series.qqfem = false;
                                    }

                                    System.Boolean rebuild;
                                    // Cached geometry is reused only when nothing blinks, qqfet is
                                    // false and the X axis does not scroll. Even then it is
                                    // rebuilt when the cache for the current mode is empty.
                                    // Blinking or scrolling rebuilds it on every call.
                                    if (!blinking && !series.qqfet && (series.qqffl.m_enumScrollMode == Arction.WinForms.Charting.AxisScrollMode.None))
                                        rebuild = ((renderMode == 0) && (series.qqgcy.Count < 1)) || ((renderMode == 1) && (series.qqgcz == null));
                                    else
                                        rebuild = true;

                                    // With checkAxisState set, mode 0 also rebuilds whenever
                                    // xAxis.qqgtl is zero or greater.
                                    if ((((rebuild == false) && checkAxisState) && ((renderMode == 0) && (0 <= xAxis.qqgtl))))
                                    {
                                        rebuild = true;
                                    }

                                    if ((rebuild))
                                    {
                                        series.mbxue(segmentTop, segmentHeight, rangeStart, rangeEnd, renderMode, clipRect);
                                    }

                                    if (series.qqgdg)
                                    {
                                        System.Int32 dataIndex = series.mbxum();
                                        // The stencil is reset to 0 before this series writes its
                                        // fill shapes. The exclusion shape is then cleared out, so
                                        // khrvl paints only inside the polygon minus the excluded
                                        // area.
                                        m_rd.ClearStencil(dsvbm, 0);
                                        System.Boolean highlighted = series.IsHighlighted();
                                        DrawData exclusionData = null;
                                        if ((series.qqgdk != null))
                                        {
                                            exclusionData = khrud(series, rangeStart, rangeEnd, segmentTop, segmentHeight);
                                        }
                                        else
                                        {
                                            series.qqgdl = null;
                                        }

                                        if ((renderMode == 0))
                                        {
                                            // A negative data index from mbxum skips the mode 0
                                            // fill entirely.
                                            if ((0 <= dataIndex))
                                            {
                                                if ((series.qqgcy != null) && (series.qqgcy.Count > 0)
                                                                && (series.qqgcy[dataIndex].ocxvy.Count > 0))
                                                {
                                                    m_rd.DrawDataAsStencil(series.qqgcy[dataIndex].ocxvy[0]);
                                                }

                                                if ((series.qqgdc != null) && (series.qqgdc.Count > 0)
                                                                && (series.qqgdc[dataIndex].ocxvy.Count > 0))
                                                {
                                                    m_rd.DrawDataAsStencil(series.qqgdc[dataIndex].ocxvy[0]);
                                                }

                                                if ((exclusionData != null))
                                                {
                                                    m_rd.ClearDataFromStencil(exclusionData);
                                                }

                                                khrvl(series.qqgde[dataIndex], series.m_fill, false, clipRect);
                                                if (highlighted)
                                                {
                                                    // The highlight fill is painted over the normal fill
                                                    // with the same stencil mask.
                                                    khrvl(series.qqgde[dataIndex], dsuyv, false, clipRect);
                                                }

                                            }

                                        }
                                        else if ((series.qqgcz != null))
                                        {
                                            m_rd.DrawDataAsStencil(series.qqgcz);
                                            m_rd.DrawDataAsStencil(series.qqgdd);
                                            if ((exclusionData != null))
                                            {
                                                m_rd.ClearDataFromStencil(exclusionData);
                                            }

                                            khrvl(series.qqgdf, series.m_fill, false, clipRect);
                                            if (highlighted)
                                            {
                                                khrvl(series.qqgdf, dsuyv, false, clipRect);
                                            }

                                        }

                                        // The exclusion geometry is built for each draw and
                                        // released straight after the stencil pass.
                                        DrawData.DisposeAndNull(ref exclusionData);
                                        series.qqfem = highlighted;
                                        DrawData outlineData = null;
                                        if ((renderMode == 0) && (0 <= dataIndex) && (series.qqgda != null) && (series.qqgda.Count > 0)
                                                    && (series.qqgda[dataIndex].ocxvy.Count > 0))
                                        {
                                            outlineData = series.qqgda[dataIndex].ocxvy[0];
                                        }
                                        else if (((renderMode == 1) && (series.qqgdb != null)))
                                        {
                                            outlineData = series.qqgdb;
                                        }

                                        if ((outlineData != null))
                                        {
                                            // The outline is drawn after the fill. Its
                                            // antialiasing follows the line style, not the series
                                            // flag set earlier.
                                            m_rd.EnableAntiAlias((series.m_lineStyle.m_enumAntiAliasing != PolygonAntialiasing.None));
                                            m_rd.DrawWithDrawData(outlineData);
                                        }

                                        // The stencil is turned off before the title so the text
                                        // is not masked by the polygon shape.
                                        m_rd.DisableStencil();
                                        if (series.qqgdg && series.m_title.m_bVisible && ((renderMode == 1) || (0 <= dataIndex)))
                                        {
                                            System.Boolean autoPlace = ((series.m_title.m_bAutoPlacement && m_viewXY.m_autoLabelLocator.m_bEnableSeriesTitleAutoPlacement));
                                            Arction.WinForms.Charting.Titles.PolygonSeriesTitle title = series.m_title;
                                            Alignment verticalAlign = Alignment.Center;
                                            Alignment horizontalAlign = Alignment.Center;
                                            Arction.RenderingDefinitions.PointFloat location = new Arction.RenderingDefinitions.PointFloat(0.0f, 0.0f);
                                            System.Boolean outerBorder = (title.m_border.m_style == Arction.WinForms.Charting.BorderType.Outer);
                                            System.Single borderWidth = ((System.Single)(title.m_border.m_dWidth));
                                            Arction.RenderingDefinitions.SharedFont font = title.qqfeg;
                                            // The text size is measured only when the cached
                                            // rectangle is empty, then reused in later frames.
                                            if ((title.qqfth == Arction.RenderingDefinitions.RectangleRD.Empty))
                                            {
                                                title.qqfth = dsvcm(title.m_strTitleText, font);
                                            }

                                            System.Single x = 0.0f;
                                            System.Single y = 0.0f;
                                            Arction.RenderingDefinitions.RectangleRD bounds = (renderMode == 1) ? series.qqgdf : series.qqgde[dataIndex];
                                            if ((renderMode == 1))
                                            {
                                                bounds = series.qqgdf;
                                            }

                                            // Left and Right anchor to the bounds edge, moved
                                            // inward by the border width for an outer border. For
                                            // example, left 100, width 200, Right alignment and
                                            // border 2 give x = 298.
                                            if ((series.m_title.m_enumHorizAlign == PolygonTitleAlignmentHorizontal.Left))
                                            {
                                                x = bounds.Left;
                                                if (outerBorder)
                                                {
                                                    x = (x + borderWidth);
                                                }

                                            }
                                            else if ((series.m_title.m_enumHorizAlign == PolygonTitleAlignmentHorizontal.Right))
                                            {
                                                x = (bounds.Left + bounds.Width);
                                                if (outerBorder)
                                                {
                                                    x = (x - borderWidth);
                                                }

                                            }
                                            else if ((series.m_title.m_enumHorizAlign == PolygonTitleAlignmentHorizontal.Center))
                                            {
                                                x = (bounds.Left + (bounds.Width / 2.0f));
                                                horizontalAlign = Alignment.Center;
                                            }
                                            else if ((series.m_title.m_enumHorizAlign == PolygonTitleAlignmentHorizontal.CenterOfGravity))
                                            {
                                                x = series.qqgdh.X;
                                                horizontalAlign = Alignment.Center;
                                            }

                                            // Top sets the text's Far alignment at the top edge.
                                            // With segment limiting, a top edge above segmentTop
                                            // is moved to segmentTop plus half the text height.
                                            // For example, segmentTop 50, text height 20 and y 40
                                            // give y = 60.
                                            if ((series.m_title.m_enumVertAlign == PolygonTitleAlignmentVertical.Top))
                                            {
                                                y = bounds.Top;
                                                if (outerBorder)
                                                {
                                                    y = (y + borderWidth);
                                                }

                                                if ((series.m_bLimitYToStackSegment && (y < segmentTop)))
                                                {
                                                    y = (segmentTop + (title.qqfth.Height / 2.0f));
                                                }

                                                verticalAlign = Alignment.Far;
                                            }
                                            else if ((series.m_title.m_enumVertAlign == PolygonTitleAlignmentVertical.Bottom))
                                            {
                                                // Bottom mirrors Top: the text's Near alignment sits
                                                // at the lower edge, held at least half the text
                                                // height above the segment bottom.
                                                y = (bounds.Top + bounds.Height);
                                                if (outerBorder)
                                                {
                                                    y = (y - borderWidth);
                                                }

                                                if ((series.m_bLimitYToStackSegment && ((segmentTop + segmentHeight) < y)))
                                                {
                                                    y = ((segmentTop + segmentHeight) - (title.qqfth.Height / 2.0f));
                                                }

                                                verticalAlign = Alignment.Near;
                                            }
                                            else if ((series.m_title.m_enumVertAlign == PolygonTitleAlignmentVertical.Center))
                                            {
                                                // Center is clamped to half the text height inside
                                                // the segment. For example, segment top 50, height
                                                // 200 and text height 20 allow y from 60 to 240, so
                                                // y 255 becomes 240.
                                                y = (bounds.Top + (bounds.Height / 2.0f));
                                                if (series.m_bLimitYToStackSegment)
                                                {
                                                    System.Single halfHeight = (title.qqfth.Height / 2.0f);
                                                    if ((y < (segmentTop + halfHeight)))
                                                    {
                                                        y = (segmentTop + halfHeight);
                                                    }
                                                    else if ((((segmentTop + segmentHeight) - halfHeight) < y))
                                                    {
                                                        y = ((segmentTop + segmentHeight) - halfHeight);
                                                    }

                                                }

                                                verticalAlign = Alignment.Center;
                                            }
                                            else if ((series.m_title.m_enumVertAlign == PolygonTitleAlignmentVertical.CenterOfGravity))
                                            {
                                                y = series.qqgdh.Y;
                                                verticalAlign = Alignment.Center;
                                            }

                                            // The user offset is added after alignment and
                                            // clamping, so it can move the text outside the
                                            // segment again.
                                            x = (x + title.m_offset.m_iX);
                                            y = (y + title.m_offset.m_iY);
                                            location = new Arction.RenderingDefinitions.PointFloat(x, y);
                                            // When qqffk is set, khrwl replaces the computed
                                            // location and may change both alignments.
                                            if (title.qqffk)
                                            {
                                                location = khrwl(title, ref verticalAlign, ref horizontalAlign);
                                            }

                                            Arction.RenderingDefinitions.BatchTextDrawItem textItem = new Arction.RenderingDefinitions.BatchTextDrawItem(series, title, title.m_strTitleText, new Arction.RenderingDefinitions.PointFloat(location.X, location.Y), font, title.qqfef, horizontalAlign, verticalAlign, title.m_dAngle, ref title.qqfth);
                                            // khroz returns the drawn location. The stored
                                            // rectangle is centred on that point using the cached
                                            // text size.
                                            Arction.RenderingDefinitions.PointFloat drawnLocation = khroz(textItem, dsvcm);
                                            Arction.RenderingDefinitions.RectangleRD textRect = new Arction.RenderingDefinitions.RectangleRD((drawnLocation.X - (title.qqfth.Width / 2.0f)), (drawnLocation.Y - (title.qqfth.Height / 2.0f)), title.qqfth.Width, title.qqfth.Height);
                                            // The integer casts truncate toward zero. For example,
                                            // 12.7 becomes 12 and -3.7 becomes -3.
                                            title.qqftn = new Arction.RenderingDefinitions.RectangleRD(((System.Single)(((System.Int32)(textRect.Left)))), ((System.Single)(((System.Int32)(textRect.Top)))), ((System.Single)(((System.Int32)(textRect.Width)))), ((System.Single)(((System.Int32)(textRect.Height)))));
                                            title.qqftq = title.qqftn;
                                            // Auto-placed titles go to the label locator; the rest
                                            // are queued in qqfla. Titles with qqffk set are
                                            // always queued.
                                            if ((autoPlace && ((title.qqffk == false))))
                                            {
                                                m_viewXY.m_autoLabelLocator.sqpvb(new eexhe(textItem));
                                            }
                                            else
                                            {
                                                m_viewXY.qqfla.Add(textItem);
                                            }

                                        }
                                        else
                                        {
                                            m_viewXY.m_autoLabelLocator.sqpwv(series.m_title);
                                        }

                                    }
                                    else
                                    {
                                        m_viewXY.m_autoLabelLocator.sqpwv(series.m_title);
                                    }

                                }

                            }

                        }

                    }

                }

            }

            // Restores the antialias state read on entry, after every series has changed it. The
            // early return above exits before that state is read.
            m_rd.EnableAntiAlias(antiAliasActive);
        }

        /// <summary>
        /// Draws one queued polygon title with its background and shadow. item.m_objectRelated must
        /// be a PolygonSeries; otherwise the cast gives null and reading its title throws. Shadow
        /// copies are added to the batch ahead of the main item. The whole batch is drawn, then
        /// passed to the label locator through sqpvd.
        /// </summary>
        private void RenderPolygonSeriesTitle(Arction.RenderingDefinitions.RectangleRD graphRect, Arction.RenderingDefinitions.BatchTextDrawItem item)
        {
            // Capacity 9 covers the eight high-contrast shadow copies plus the main item.
            List<Arction.RenderingDefinitions.BatchTextDrawItem> items = new List<Arction.RenderingDefinitions.BatchTextDrawItem>(9);
            Arction.WinForms.Charting.SeriesXY.PolygonSeries series = item.m_objectRelated as Arction.WinForms.Charting.SeriesXY.PolygonSeries;
            Arction.RenderingDefinitions.PointFloat location = item.m_pnLocation;
            Arction.WinForms.Charting.Titles.PolygonSeriesTitle title = series.m_title;
            Arction.RenderingDefinitions.Alignment verticalAlign = item.m_enumVerticalAlign;
            Arction.RenderingDefinitions.Alignment horizontalAlign = item.m_enumHorizontalAlign;
            Arction.RenderingDefinitions.RectangleRD titleRect = title.qqftn;
            System.Single x = location.X;
            System.Single y = location.Y;
            Arction.RenderingDefinitions.RectangleRD previousClipRect = m_rd.GetClipRect();
            Arction.RenderingDefinitions.SharedFont font;
            if ((series.m_bLimitYToStackSegment))
            {
                Arction.RenderingDefinitions.RectangleRD segmentRect = new Arction.RenderingDefinitions.RectangleRD();
                System.Single segmentTop = ((System.Single)(m_viewXY.m_iMarginTop));
                // Defaults to the area between the top and bottom margins, with height dsuyz minus
                // the top margin minus the bottom margin. The Y axis's own segment replaces this
                // when the series has one.
                System.Single segmentHeight = ((System.Single)(((dsuyz - segmentTop) - m_viewXY.m_iMarginBottom)));
                if ((series.qqffm != null))
                {
                    series.qqffm.GetGraphSegmentTopAndHeight(out segmentTop, out segmentHeight);
                }

                segmentRect.X = graphRect.X;
                segmentRect.Y = segmentTop;
                segmentRect.Width = graphRect.Width;
                segmentRect.Height = segmentHeight;
                m_rd.SetClipRect(segmentRect);
            }
            else
            {
                m_rd.SetClipRect(graphRect);
            }

            // The background and border are drawn around the rectangle stored by the polygon pass,
            // rotated by the title angle about its centre (0.5, 0.5).
            khrvm(titleRect, new Arction.RenderingDefinitions.PointFloat(0.5f, 0.5f), title.m_fill, false, graphRect, title.m_dAngle, title.m_border.m_style, ((System.Single)(title.m_border.m_dWidth)), title.m_border.qqfdz, title.m_border.qqfea, false);
            font = title.qqfeg;
            if ((title.m_shadow.m_style == TextShadowStyle.DropShadow))
            {
                // A drop shadow is one copy shifted by the shadow offset, in the shadow colour
                // qqfef.
                Arction.RenderingDefinitions.PointFloat shadowLocation = new Arction.RenderingDefinitions.PointFloat((x + ((System.Single)(title.m_shadow.m_offset.m_iX))), (y + ((System.Single)(title.m_shadow.m_offset.m_iY))));
                Arction.RenderingDefinitions.RectangleRD shadowRect = new Arction.RenderingDefinitions.RectangleRD();
                items.Add(new Arction.RenderingDefinitions.BatchTextDrawItem(series, title, title.m_strTitleText, shadowLocation, font, title.m_shadow.qqfef, horizontalAlign, verticalAlign, title.m_dAngle, ref shadowRect));
            }
            else if ((title.m_shadow.m_style == TextShadowStyle.HighContrast))
            {
                Arction.RenderingDefinitions.RectangleRD shadowRect = new Arction.RenderingDefinitions.RectangleRD();
                // Paired offsets giving the eight one-pixel neighbours around the text. Copies in
                // colour qqfgr at each offset form a contrasting outline.
                System.Int32[] offsetsX = new System.Int32[] { 1, 1, 1, 0, -1, -1, -1, 0 };
                System.Int32[] offsetsY = new System.Int32[] { -1, 0, 1, 1, 1, 0, -1, -1 };
                for (System.Int32 index = 0; (index < 8); index++)
                {
                    Arction.RenderingDefinitions.PointFloat shadowLocation = new Arction.RenderingDefinitions.PointFloat((x + ((System.Single)(offsetsX[index]))), (y + ((System.Single)(offsetsY[index]))));
                    items.Add(new Arction.RenderingDefinitions.BatchTextDrawItem(series, title, title.m_strTitleText, shadowLocation, font, title.m_shadow.qqfgr, horizontalAlign, verticalAlign, title.m_dAngle, ref shadowRect));
                }

            }

            // Only the title that qqfiv.qftdl currently refers to is recoloured, and only if its
            // highlight mode is not None. The shadow copies keep their colours.
            if (((m_viewXY.qqfiv.qftdl == title) && (title.m_mouseHighlight != Arction.WinForms.Charting.Highlight.None)))
            {
                item.m_color = khrvq(title);
            }

            items.Add(item);
            m_rd.DrawRotatedStringBatch(items, false);
            // The previous clip is restored only in the segment case. Otherwise the clip stays at
            // graphRect after return.
            if ((series.m_bLimitYToStackSegment))
            {
                m_rd.SetClipRect(previousClipRect);
            }

            m_viewXY.m_autoLabelLocator.sqpvd(items);
        }
    }
}
