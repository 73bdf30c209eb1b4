using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
namespace Arction.Wpf.ChartingMVVM
{
    public sealed partial class LightningChart : ContentControl, IWeakEventListener, IChartNode, IChartNodeInt, IDisposable
    {
        /// <summary>
        /// Gives a near-side axis Near and a far-side axis Far when layout auto placement is
        /// nonzero; otherwise it reads the alignment back from the major tick style. Title and
        /// units follow only when title autoplacement is on.
        /// </summary>
        private void ApplyYAxisAutoPlacement(Axes.AxisY axis, Views.ViewXY.AxisLayout layout, bool farSide)
        {
            Alignment alignment = Alignment.Center;
            // Without a major tick style and without auto placement, no alignment is known, so the
            // title and units are left as they are.
            bool alignmentKnown = (object) axis.m_majorTickStyle != null;
            if (layout.m_YAxisAutoPlacement != 0)
            {
                alignment = !farSide ? Alignment.Near : Alignment.Far;
                if (alignmentKnown)
                    axis.m_majorTickStyle.m_enumAlignment = alignment;
                if ((object) axis.m_minorTickStyle != null)
                    axis.m_minorTickStyle.m_enumAlignment = alignment;
                // The percent position is 100 times one minus jdpcj of the alignment, so the
                // stored position changes together with the chosen side.
                axis.m_dPositionInPercents = (1.0 - ExtensionsClass.jdpcj(alignment)) * 100.0;
                // The cast keeps the numeric value of the Alignment member.
                axis.m_enumAlignment = (AlignmentHorizontal)alignment;
                // Set here so the title step runs even when the axis has no major tick style.
                alignmentKnown = true;
            }
            else if (alignmentKnown)
                alignment = axis.m_majorTickStyle.m_enumAlignment;
            // The title and units are touched only when an alignment exists and the layout enables
            // Y axis title autoplacement.
            if (!alignmentKnown
                  || !layout.m_bYAxisTitleAutoplacement)
            {
                return;
            }

            // Title and units each get the alignment mapped through jdpcp; either one may be null
            // and is then skipped.
            if ((object)axis.m_title != null)
                axis.m_title.m_enumHorizAlign = ExtensionsClass.jdpcp(alignment);
            if (
              (object)axis.m_units != null)
                axis.m_units.m_enumHorizAlign = ExtensionsClass.jdpcp(alignment);
        }

        /// <summary>
        /// Clamps into [0, Count-1]. With count 3, index 5 becomes 2 and index -4 becomes 0. With
        /// an empty list, index 5 first becomes -1 and then 0, so the caller always gets a
        /// non-negative value.
        /// </summary>
        private static int ClampYAxisSegmentIndex(Views.ViewXY.AxisLayout layout, int segmentIndex)
        {
            if (layout.m_listYAxisSegments.Count <= segmentIndex)
                segmentIndex = layout.m_listYAxisSegments.Count - 1;
            if (segmentIndex < 0)
            {
                segmentIndex = 0;
            }

            return segmentIndex;
        }

        /// <summary>
        /// Returns true when dcfeq reported an adjustment on a changed axis, and false when no
        /// aspect rule applies or neither axis adjusted.
        /// </summary>
        private bool ApplyAspectRatio()
        {
            // Without a view, zoom-pan options or aspect ratio options, there is nothing to
            // enforce.
            if ((object)this.m_viewXY == null || (object)this.m_viewXY.m_zoomPanOptions == null || (object)this.m_viewXY.m_zoomPanOptions.m_aspectRatio == null)
                return false;
            Views.ViewXY.AspectRatioOptions options = this.m_viewXY.m_zoomPanOptions.m_aspectRatio;
            // The zero aspect mode disables the feature. An X or Y index outside its list returns
            // before any axis is touched, and a null list counts as empty.
            if (options.m_aspectRatio == 0 || options.m_iXAxisIndex < 0 || ((this.m_viewXY.m_listXAxes != null ? this.m_viewXY.m_listXAxes.Count : 0) <= options.m_iXAxisIndex || options.m_iYAxisIndex < 0) || (this.m_viewXY.m_listYAxes != null ? this.m_viewXY.m_listYAxes.Count : 0) <= options.m_iYAxisIndex)
                return false;
            Axes.AxisX axisX = this.m_viewXY.m_listXAxes[options.m_iXAxisIndex];
            Axes.AxisY axis = this.m_viewXY.m_listYAxes[options.m_iYAxisIndex];
            // The centers stay fixed and only the spans change, so each axis grows or shrinks
            // evenly on both sides.
            double centerY = (axis.m_dMaximum + axis.m_dMinimum) / 2.0;
            // Ratio is (rdxkc minus left and right margins minus 2) over (rdxkb minus top and
            // bottom margins minus 2). For example, 820 with margins 10 and 10 gives 798, and 620
            // with margins 10 and 10 gives 598, so the ratio is about 1.334.
            double ratio = (this.rdxkc - this.m_viewXY.m_iMarginLeft - this.m_viewXY.m_iMarginRight - 2.0) / (this.rdxkb - this.m_viewXY.m_iMarginTop - this.m_viewXY.m_iMarginBottom - 2.0);
            ViewAspectRatio mode = options.m_aspectRatio;
            if (mode == ViewAspectRatio.Manual)
            {
                // Manual scales the pixel ratio by the user factor, so a factor of 2 on a ratio of
                // 1.5 gives 3.
                ratio = options.m_dManualAspectRatioWH * ratio;
            }
            else if (mode == ViewAspectRatio.AutoLatitude)
            {
                // AutoLatitude replaces the ratio with Map.srdgt applied to the ratio and the Y
                // center.
                ratio = Maps.Map.srdgt(ratio, centerY);
            }

            double rangeX = axisX.m_dMaximum - axisX.m_dMinimum;
            double rangeY = axis.m_dMaximum - axis.m_dMinimum;
            double centerX = (axisX.m_dMaximum + axisX.m_dMinimum) / 2.0;
            Maps.Map map = this.m_viewXY.m_map;
            // Because & binds tighter than &&, a null map short-circuits before m_mapType and
            // xmjdv are read.
            bool mapPending = (object)map != null && map.m_mapType != 0 & map.xmjdv;
            double newRangeX = rangeX;
            double newRangeY = rangeY;
            // In this branch, spans change only when a map exists. Otherwise, when the rdxkh/rdxke
            // gap is smaller than the rdxki/rdxkd gap, Y is derived from X (rangeX / ratio); if
            // not, X is derived from Y (rangeY * ratio). For example, rangeY 50 with ratio 1.334
            // gives rangeX of about 66.7.
            if ((this.m_viewXY.svtcy == Views.View2D.upnbc.sxsti || axis.xmjlm == Axes.AxisXYBase.yfdjb.pqalk) | mapPending)
            {
                if ((object)map != null)
                {
                    // A pending map keeps both spans and clears xmjdv, so the next call does the
                    // fitting. Otherwise a ratio below 1 stretches Y (rangeX 100 with ratio 0.5
                    // gives rangeY 200), and any other ratio widens X.
                    if (mapPending)
                    {
                        newRangeX = rangeX;
                        newRangeY = rangeY;
                        map.xmjdv = false;
                    }
                    else if (ratio < 1.0)
                        newRangeY = rangeX / ratio;
                    else
                        newRangeX = rangeY * ratio;
                }
            }
            else if (Math.Abs(this.rdxkh - this.rdxke) < Math.Abs(this.rdxki - this.rdxkd))
                newRangeY = rangeX / ratio;
            else
                newRangeX = rangeY * ratio;
            // Stored after the comparison above, so the next call compares against these values.
            // Moving this line earlier would make the comparison use the new values.
            this.rdxkh = this.rdxkc;
            this.rdxki = this.rdxkb;
            // The exact floating comparison lets unchanged spans skip the freeing and writing
            // below; the non-short-circuit | evaluates both limits.
            bool xChanged = (axisX.m_dMaximum != centerX + newRangeX / 2.0) | (axisX.m_dMinimum != centerX - newRangeX / 2.0);
            bool yChanged = (axis.m_dMaximum != centerY + newRangeY / 2.0) | (axis.m_dMinimum != centerY - newRangeY / 2.0);
            if (xChanged)
            {
                // Draw data is freed before the limits change. X also pushes its limits through
                // SetCurrentValue so the WPF Minimum and Maximum properties show them without
                // replacing bindings; Y writes only the fields.
                axisX.FreeDrawData();
                axisX.m_dMaximum = centerX + newRangeX / 2.0;
                axisX.m_dMinimum = centerX - newRangeX / 2.0;
                axisX.SetCurrentValue(Axes.AxisBase.MaximumProperty, axisX.m_dMaximum);
                axisX.SetCurrentValue(Axes.AxisBase.MinimumProperty, axisX.m_dMinimum);
            }

            if (yChanged)
            {
                axis.FreeDrawData();
                axis.m_dMaximum = centerY + newRangeY / 2.0;
                axis.m_dMinimum = centerY - newRangeY / 2.0;
            }

            // dcfeq runs only for axes whose limits changed, and reports through its ref flag;
            // either flag being true makes the method return true.
            bool xAdjusted = false;
            if (xChanged)
                axisX.dcfeq(ref xAdjusted);
            bool yAdjusted = false;
            if (yChanged)
                axis.dcfeq(ref yAdjusted);
            if (!xAdjusted)
            {
                return yAdjusted;
            }

            return true;
        }

        /// <summary>
        /// Draws only the layers whose above-vector-map flag equals the argument, so a caller uses
        /// one call per side of the vector map. It returns early when there is no map or no tile
        /// layer.
        /// </summary>
        private void DrawTileLayers(bool aboveVectorMap)
        {
            if ((object)this.m_viewXY == null || (object)this.m_viewXY.m_map == null || ((object)this.m_viewXY.m_map.m_listTileLayers == null || this.m_viewXY.m_map.m_listTileLayers.Count <= 0))
                return;
            // The previous address modes are restored only when the device can report them;
            // otherwise Clamp stays set after return.
            RenderingDefinitions.TextureAddress previousAddressU = RenderingDefinitions.TextureAddress.Wrap;
            RenderingDefinitions.TextureAddress previousAddressV = RenderingDefinitions.TextureAddress.Wrap;
            bool restoreSamplerState = false;
            if (this.m_rd.SupportGettingSamplerState())
            {
                previousAddressU = (RenderingDefinitions.TextureAddress)this.m_rd.GetSamplerState(0, RenderingDefinitions.SamplerState.AddressU);
                previousAddressV = (RenderingDefinitions.TextureAddress)this.m_rd.GetSamplerState(0, RenderingDefinitions.SamplerState.AddressV);
                restoreSamplerState = true;
            }

            // Clamp on sampler stage 0 holds for every tile drawn in this call.
            this.m_rd.SetSamplerState(0, RenderingDefinitions.SamplerState.AddressU, RenderingDefinitions.TextureAddress.Clamp);
            this.m_rd.SetSamplerState(0, RenderingDefinitions.SamplerState.AddressV, RenderingDefinitions.TextureAddress.Clamp);
            // The clip, the textured effect and the technique are set once before the loop and
            // shared by every layer.
            this.m_rd.SetClipRect(this.m_viewXY.xmigm);
            this.m_rd.CurrentEffectSet(this.m_rd.LoadEffect(RenderingDefinitions.EffectFlags.Textured, null));
            this.m_rd.CurrentEffectSetTechnique(ryehn.relyo(29698));
            var layers = this.m_viewXY.m_map.m_listTileLayers;
            for (var index = 0; index < layers.Count; index++)
            {
                var layer = layers[index];
                // A layer draws only if it is visible, belongs to this pass, and vsujz returns
                // true.
                if (!(layer.m_bVisible && layer.m_bAboveVectorMap == aboveVectorMap && layer.vsujz())) continue;

                // Alpha below 255 wraps the draw in an effect pass whose alpha value is level/255;
                // for example, 128 gives about 0.502. Layers at 255 draw without Begin and End.
                var translucent = layer.m_iAlphaLevel < byte.MaxValue;
                if (translucent)
                {
                    this.m_rd.CurrentEffectBegin();
                    this.m_rd.CurrentEffectSetValue(ryehn.relyo(29716), layer.m_iAlphaLevel / (float)byte.MaxValue);
                    this.m_rd.CurrentEffectCommitChanges();
                    this.m_rd.CurrentEffectBeginPass(0U);
                }

                // For translucent layers, vsujr(true) runs between BeginPass and EndPass, so the
                // alpha value set above applies to it.
                layer.vsujr(true);
                if (translucent)
                {
                    this.m_rd.CurrentEffectEndPass();
                    this.m_rd.CurrentEffectEnd();
                }
            }

            // When the sampler state could not be read, the method returns here without restoring
            // it.
            if (!restoreSamplerState)
                return;
            this.m_rd.SetSamplerState(0, RenderingDefinitions.SamplerState.AddressU, previousAddressU);
            this.m_rd.SetSamplerState(0, RenderingDefinitions.SamplerState.AddressV, previousAddressV);
        }

        /// <summary>
        /// Scans the visible layers that pass vsujz for Satellite and PlaceLabel types. If neither
        /// type is found, it returns and leaves the annotation as it was.
        /// </summary>
        private void UpdateMapCopyrightAnnotation()
        {
            var hasSatellite = false;
            var hasLabels = false;
            if ((object) this.m_viewXY != null && (object) this.m_viewXY.m_map != null && 0 < this.m_viewXY.m_map.m_listTileLayers.Count)
            {
                var layers = this.m_viewXY.m_map.m_listTileLayers;
                for (var index = 0; index < layers.Count; index++)
                {
                    var layer = layers[index];
                    if (layer.m_bVisible && layer.vsujz())
                    {
                        if (layer.m_layerType == Maps.TileLayer.LayerType.Satellite)
                            hasSatellite = true;
                        else if (layer.m_layerType == Maps.TileLayer.LayerType.PlaceLabel)
                            hasLabels = true;
                    }
                }
            }

            if (!(hasSatellite | hasLabels))
                return;
            // The text is one of three prefixes, chosen for satellite only, labels only, or both,
            // joined with Item1 of the srdhq tuple.
            var text = string.Empty;
            var copyright = this.m_viewXY.m_map.srdhq();
            if (hasSatellite && !hasLabels)
            {
                text = ryehn.relyo(29720) + copyright.Item1;
            }
            if (hasLabels)
            {
                text = !hasSatellite ? ryehn.relyo(29889) + copyright.Item1 : ryehn.relyo(29928) + copyright.Item1;
            }
            // rdxsf is refilled from Item3 split on newline characters; these entries are what a
            // click opens. A null or empty Item3 leaves the list empty.
            this.rdxsf.Clear();
            if (!string.IsNullOrEmpty(copyright.Item3))
                this.rdxsf.AddRange(copyright.Item3.Split(new[]
                {
                    '\n'
                }));

            this.rdxrh.m_strText = text;
            if ((object) this.rdxrh != null)
            {
                // The previous font object is disposed before a new one is made from the fresh
                // font.
                if ((object) this.rdxrh.m_textStyle.vqdmy != null)
                    this.rdxrh.m_textStyle.vqdmy.Dispose();
                this.rdxrh.m_textStyle.xmhzl = ryeap.npvxz(ryeao.qsplj);
                this.rdxrh.m_textStyle.vqdmy = ExtensionsClass.jdpdx(this.rdxrh.m_textStyle.xmhzl, null);
                // Screen-coordinate location and sizing, no shadow, fill, border, dragging or
                // interaction, black text, a high-contrast white shadow at alpha 100, and a
                // transparent arrow.
                this.rdxrh.m_locationCoordSystem = CoordinateSystem.ScreenCoordinates;
                this.rdxrh.m_sizing = AnnotationXYSizing.ScreenCoordinates;
                this.rdxrh.m_shadow.m_bVisible = false;
                this.rdxrh.m_textStyle.xmhzk = Arction.RenderingDefinitions.ColorRD.Black;
                this.rdxrh.m_textStyle.m_shadow.m_style = TextShadowStyle.HighContrast;
                this.rdxrh.m_textStyle.m_shadow.xmibw = Arction.RenderingDefinitions.ColorRD.FromArgb(100, byte.MaxValue, byte.MaxValue, byte.MaxValue);
                this.rdxrh.m_bAllowDragging = false;
                this.rdxrh.m_bUserInteraction = false;
                this.rdxrh.m_fill.m_enumStyle = RectFillStyle.None;
                this.rdxrh.m_bBorderVisible = false;
                this.rdxrh.m_lineStyleArrow.xmhzk = Arction.RenderingDefinitions.ColorRD.Transparent;
                // The first X axis is kept in xmiaq, and its minimum and maximum are passed to
                // csmfv at the end.
                this.rdxrh.xmiaq = (object) this.m_viewXY.m_listXAxes != null ? this.m_viewXY.m_listXAxes[0] : null;
                this.rdxrh.yspxo(this.m_viewXY);
            }

            // Size is the measured text plus 5 px in each dimension. x is rdxkc minus the right
            // margin, half the width, and 5: with rdxkc 800, margin 20 and text width 95, the
            // width is 100 and x is 725.
            var textRect = this.rdxnq(this.rdxrh.m_strText, this.rdxrh.m_textStyle.xmhzl);
            this.rdxrh.m_sizeScreenCoords = new SizeDoubleXY(this.rdxrh, textRect.Width + 5f, textRect.Height + 5f);
            float x = (float)(this.rdxkc - this.m_viewXY.m_iMarginRight - this.rdxrh.m_sizeScreenCoords.m_dWidth / 2.0 - 5.0);
            float y = this.rdxkb - this.m_viewXY.m_iMarginBottom - textRect.Height / 2f - 5f;
            this.rdxrh.m_pnLocationScreenCoords = new PointDoubleXY(this.rdxrh, x, y);
            // xmjsc[0] is set before csmfv is called with the X axis limits and screen row 0 to 1.
            this.rdxrh.xmjsc[0] = true;
            csmfv(this.rdxrh.xmiaq.m_dMinimum, this.rdxrh.xmiaq.m_dMaximum, 0, 1, Arction.RenderingDefinitions.RectangleRD.Empty, this.rdxrh, null);
        }

        /// <summary>
        /// Opens every non-empty entry of rdxsf in list order; sender and e are not read.
        /// </summary>
        internal void OnCopyrightAnnotationClicked(object sender, UserInteractiveDeviceEventArgs e)
        {
            var links = this.rdxsf;
            for (var index = 0; index < links.Count; index++)
            {
                var link = links[index];
                if (!string.IsNullOrEmpty(link))
                    LightningChart.OpenLink(link);
            }
        }

        /// <summary>
        /// Starts the process for the given string. A Win32Exception shows its message only for the
        /// one error code tested, and any other Win32 code is ignored. Any other exception always
        /// shows its message, through the WinForms MessageBox.
        /// </summary>
        private static void OpenLink(string url)
        {
            try
            {
                Process.Start(url);
            }
            catch (Win32Exception ex)
            {
                if (ex.ErrorCode != -2147467259)
                    return;
                System.Windows.Forms.MessageBox.Show(ex.Message);
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Called per layer pass. Layer 0 clears the queued titles and draws only series marked
        /// m_bBehind, while other layers draw only series not marked behind. Only series on xAxis
        /// are filled. drawMode 0 uses per-segment data chosen by iiqbn, and drawMode 1 uses the
        /// single xmiyb, xmiyf, xmiyd and xmiyh data.
        /// </summary>
        private void DrawPolygonSeries(Axes.AxisX xAxis, ryeaw layer, double minimum, double maximum, int drawMode, RenderingDefinitions.RectangleRD clipRect, bool forceRebuild)
        {
            // Only layer 0 clears xmigb, so titles queued by later passes add to those queued
            // earlier.
            if (layer == 0)
                this.m_viewXY.xmigb.Clear();
            var seriesCount = (object)this.m_viewXY.m_listPolygonSeries != null ? this.m_viewXY.m_listPolygonSeries.Count : 0;
            if (seriesCount < 1)
                return;
            this.m_rd.SetClipRect(clipRect);
            // The anti-alias state is saved here and restored after the loop.
            var antiAliasActive = this.m_rd.AntiAliasActive();
            // graphRect keeps the incoming rectangle, because clipRect is reassigned for each
            // series.
            var graphRect = new RenderingDefinitions.RectangleRD(clipRect.X, clipRect.Y, clipRect.Width, clipRect.Height);
            // Layered is the default when the view has no axis layout.
            var yAxesLayout = YAxesLayout.Layered;
            if ((object) this.m_viewXY.m_axisLayout != null)
                yAxesLayout = this.m_viewXY.m_axisLayout.m_YAxesLayout;
            for (var seriesIndex = 0; seriesIndex < seriesCount; ++seriesIndex)
            {
                var series = this.m_viewXY.m_listPolygonSeries[seriesIndex];
                // A series with xmilq equal to zero or a negative axis index is skipped without
                // touching its title.
                if (series.xmilq != 0 && series.m_iAssignXAxisIndex >= 0 && series.m_iAssignYAxisIndex >= 0)
                {
                    // yspxo runs before the axis checks whenever eyyjs returns false for this
                    // view.
                    if (!series.eyyjs(this.m_viewXY))
                        series.yspxo(this.m_viewXY);
                    // A failed X or Y axis check throws ChartException, which leaves the remaining
                    // series undrawn.
                    if (!this.m_viewXY.bkizp(series))
                        throw new ChartException(this, MessageType.InvalidAxisIndexForSeries, ryehn.relyo(29908), false);
                    if (!this.m_viewXY.bkizq(series))
                        throw new ChartException(this, MessageType.InvalidAxisIndexForSeries, ryehn.relyo(29832), false);
                    var axisX = series.xmiaq;
                    var axisY = series.xmiar;
                    if ((object)axisX != null && (object)axisY != null)
                    {
                        // Layer 0 keeps only behind series and other layers keep only the rest;
                        // the opposite group is skipped before its title is touched.
                        if (layer == 0)
                        {
                            if (!series.m_bBehind)
                                continue;
                        }
                        else if (series.m_bBehind)
                            continue;
                        // A hidden series has its title removed from the auto label locator.
                        if (!series.m_bVisible)
                        {
                            this.m_viewXY.m_autoLabelLocator.gwrvu(series.m_title);
                        }
                        else
                        {
                            var skip = false;
                            series.eyykb(ref skip);
                            // A series whose skip flag eyykb sets, or that sits on a different X
                            // axis, also has its title removed.
                            if ((object)axisX == (object)xAxis & !skip)
                            {
                                // The clip is reset to the full graph for each series, so the
                                // segment clip of an earlier series does not carry over.
                                clipRect = graphRect;
                                float graphSegTop;
                                float graphSegHeight;
                                axisY.GetGraphSegmentTopAndHeight(out graphSegTop, out graphSegHeight);
                                // Segment clipping applies only to Stacked and Segmented layouts,
                                // and it is intersected with the graph so it never extends beyond
                                // it.
                                if (series.m_bLimitYToStackSegment)
                                {
                                    if (yAxesLayout == YAxesLayout.Stacked || yAxesLayout == YAxesLayout.Segmented)
                                    {
                                        clipRect = new RenderingDefinitions.RectangleRD(graphRect.Left, graphSegTop, graphRect.Width, graphSegHeight);
                                        clipRect.Intersect(graphRect);
                                    }
                                }

                                this.m_rd.SetClipRect(clipRect);
                                this.m_rd.EnableAntiAlias(series.m_bAntialias);
                                // When highlighted, Blink colors rdxjx from rdxjm, increments
                                // rdxjz and forces a rebuild, while other highlight styles use
                                // xmisf. xmhzr follows the highlight state.
                                var blinking = false;
                                if (series.IsHighlighted() && this.rdxjx != null)
                                {
                                    if (series.m_mouseHighlight == Highlight.Blink)
                                    {
                                        series.xmhzr = true;
                                        this.rdxjx.xmhzk = this.rdxjm;
                                        ++this.rdxjz;
                                        blinking = true;
                                    }
                                    else
                                    {
                                        series.xmhzr = true;
                                        this.rdxjx.xmhzk = series.xmisf;
                                    }
                                }
                                else
                                    series.xmhzr = false;
                                // Rebuild defaults to true. It may turn false only when the series
                                // is not blinking, xmhzy is false, the X scroll mode is zero, and
                                // either drawMode is nonzero or xmiya has items. Then it is true
                                // only in mode 1 without xmiyb; for example, mode 0 with two
                                // cached xmiya entries skips the rebuild.
                                var rebuild = true;
                                if (!blinking && !series.xmhzy && series.xmiaq.m_enumScrollMode == 0 && (drawMode != 0 || series.xmiya.Count >= 1))
                                    rebuild = drawMode == 1 && (object)series.xmiyb == null;
                                // forceRebuild takes effect only in mode 0 and when xAxis.xmjol is
                                // non-negative.
                                if (!rebuild & forceRebuild && drawMode == 0 && 0 <= xAxis.xmjol)
                                    rebuild = true;
                                if (rebuild)
                                    series.iiqbf(graphSegTop, graphSegHeight, minimum, maximum, drawMode, clipRect);
                                // When xmiyi is false, nothing is filled and the title is removed
                                // from the locator.
                                if (series.xmiyi)
                                {
                                    var segmentIndex = series.iiqbn();
                                    // The stencil is cleared to 0 for each series, so an earlier
                                    // series' shapes do not mask this one.
                                    this.m_rd.ClearStencil(this.rdxmq, 0U);
                                    var highlighted = series.IsHighlighted();
                                    Arction.RenderingEngine.DrawData clearData = null;
                                    // When xmiym is present, csmbz builds data that is removed
                                    // from the stencil after the shapes are drawn, leaving those
                                    // areas unfilled; it is disposed after the fill.
                                    if (series.xmiym != null)
                                    {
                                        clearData = csmbz(series, minimum, maximum, graphSegTop, graphSegHeight);
                                    }
                                    else
                                        series.xmiyn = null;
                                    if (drawMode == 0)
                                    {
                                        // A negative segment index draws no fill in mode 0. Titles
                                        // below are skipped for it too.
                                        if (0 <= segmentIndex)
                                        {
                                            // Each list must be non-null and non-empty, and its
                                            // segment must hold data; the first draw data of the
                                            // segment is used. The fill is bounded by
                                            // xmiyg[segmentIndex], with the highlight color drawn
                                            // over it.
                                            if (series.xmiya != null && series.xmiya.Count > 0 && series.xmiya[segmentIndex].qbhsz.Count > 0)
                                                this.m_rd.DrawDataAsStencil(series.xmiya[segmentIndex].qbhsz[0]);
                                            if (series.xmiye != null && series.xmiye.Count > 0 && series.xmiye[segmentIndex].qbhsz.Count > 0)
                                                this.m_rd.DrawDataAsStencil(series.xmiye[segmentIndex].qbhsz[0]);
                                            if ((object)clearData != null)
                                                this.m_rd.ClearDataFromStencil(clearData);
                                            csmdh(series.xmiyg[segmentIndex], series.m_fill, false, clipRect);
                                            if (highlighted)
                                                csmdh(series.xmiyg[segmentIndex], this.rdxjx, false, clipRect);
                                        }
                                    }
                                    else if ((object)series.xmiyb != null)
                                    {
                                        // Mode 1 draws only when xmiyb exists, using xmiyb and
                                        // xmiyf as stencil shapes and xmiyh as the fill bounds.
                                        this.m_rd.DrawDataAsStencil(series.xmiyb);
                                        this.m_rd.DrawDataAsStencil(series.xmiyf);
                                        if ((object)clearData != null)
                                            this.m_rd.ClearDataFromStencil(clearData);
                                        csmdh(series.xmiyh, series.m_fill, false, clipRect);
                                        if (highlighted)
                                            csmdh(series.xmiyh, this.rdxjx, false, clipRect);
                                    }

                                    // Disposed on every path, whether or not a fill was drawn.
                                    Arction.RenderingEngine.DrawData.DisposeAndNull(ref clearData);
                                    series.xmhzr = highlighted;
                                    Arction.RenderingEngine.DrawData lineData = null;
                                    // The outline draw data follows the same mode and segment
                                    // rules as the fill and is drawn after it. Anti-aliasing is on
                                    // when the line style's anti-aliasing value is nonzero.
                                    if (drawMode == 0 && 0 <= segmentIndex && series.xmiyc != null && (series.xmiyc.Count > 0 && series.xmiyc[segmentIndex].qbhsz.Count > 0))
                                        lineData = series.xmiyc[segmentIndex].qbhsz[0];
                                    else if (drawMode == 1 && (object)series.xmiyd != null)
                                        lineData = series.xmiyd;
                                    if ((object)lineData != null)
                                    {
                                        this.m_rd.EnableAntiAlias(series.m_lineStyle.m_enumAntiAliasing != 0);
                                        this.m_rd.DrawWithDrawData(lineData);
                                    }

                                    // The stencil is disabled before the title step and before the
                                    // next series.
                                    this.m_rd.DisableStencil();
                                    // A title is queued only when it is visible and either the
                                    // mode is 1 or the segment index is valid; otherwise it is
                                    // removed from the locator.
                                    if (series.xmiyi && series.m_title.m_bVisible && (drawMode == 1 || 0 <= segmentIndex))
                                    {
                                        var autoPlacement = series.m_title.m_bAutoPlacement && this.m_viewXY.m_autoLabelLocator.m_bEnableSeriesTitleAutoPlacement;
                                        var title = series.m_title;
                                        var vertAlign = Alignment.Center;
                                        var horizAlign = Alignment.Center;
                                        var outerBorder = title.m_border.m_style == BorderType.Outer;
                                        var borderWidth = (float)title.m_border.m_dWidth;
                                        var font = title.xmhzl;
                                        // The text size is measured once and cached in xmioi while
                                        // that is empty.
                                        if (title.xmioi == Arction.RenderingDefinitions.RectangleRD.Empty)
                                            title.xmioi = this.rdxnq(title.m_strTitleText, font);
                                        var x = 0.0f;
                                        var y = 0.0f;
                                        // Mode 1 uses the whole-series bounds xmiyh, and other
                                        // modes use the bounds of the chosen segment.
                                        var bounds = drawMode == 1 ? series.xmiyh : series.xmiyg[segmentIndex];
                                        if (drawMode == 1)
                                            bounds = series.xmiyh;
                                        // Left and Right snap to the bounds edges, moved inward by
                                        // the border width when the border is Outer. horizAlign
                                        // stays Center in every case, so the text is centered on
                                        // the chosen x.
                                        if (series.m_title.m_enumHorizAlign == PolygonTitleAlignmentHorizontal.Left)
                                        {
                                            x = bounds.Left;
                                            if (outerBorder)
                                                x += borderWidth;
                                        }
                                        else if (series.m_title.m_enumHorizAlign == PolygonTitleAlignmentHorizontal.Right)
                                        {
                                            x = bounds.Left + bounds.Width;
                                            if (outerBorder)
                                                x -= borderWidth;
                                        }
                                        else if (series.m_title.m_enumHorizAlign == PolygonTitleAlignmentHorizontal.Center)
                                        {
                                            x = bounds.Left + bounds.Width / 2f;
                                            horizAlign = Alignment.Center;
                                        }
                                        else if (series.m_title.m_enumHorizAlign == PolygonTitleAlignmentHorizontal.CenterOfGravity)
                                        {
                                            x = series.xmiyj.X;
                                            horizAlign = Alignment.Center;
                                        }

                                        // Top clamps into the segment when limited: with bounds
                                        // top 40, segment top 60 and text height 20, y becomes 70.
                                        // vertAlign becomes Far.
                                        if (series.m_title.m_enumVertAlign == PolygonTitleAlignmentVertical.Top)
                                        {
                                            y = bounds.Top;
                                            if (outerBorder)
                                                y += borderWidth;
                                            if (series.m_bLimitYToStackSegment && y < graphSegTop)
                                                y = graphSegTop + title.xmioi.Height / 2f;
                                            vertAlign = Alignment.Far;
                                        }
                                        else if (series.m_title.m_enumVertAlign == PolygonTitleAlignmentVertical.Bottom)
                                        {
                                            // Mirrors Top at the bottom edge, clamping to the
                                            // segment bottom minus half the text height; vertAlign
                                            // becomes Near.
                                            y = bounds.Top + bounds.Height;
                                            if (outerBorder)
                                                y -= borderWidth;
                                            if (series.m_bLimitYToStackSegment && graphSegTop + graphSegHeight < y)
                                                y = graphSegTop + graphSegHeight - title.xmioi.Height / 2f;
                                            vertAlign = Alignment.Near;
                                        }
                                        else if (series.m_title.m_enumVertAlign == PolygonTitleAlignmentVertical.Center)
                                        {
                                            // When limited, the center is kept within half the
                                            // text height of the segment edges. For example,
                                            // segment top 100, height 200 and text height 30 keep
                                            // y between 115 and 285.
                                            y = bounds.Top + bounds.Height / 2f;
                                            if (series.m_bLimitYToStackSegment)
                                            {
                                                var halfHeight = title.xmioi.Height / 2f;
                                                if (y < graphSegTop + halfHeight)
                                                    y = graphSegTop + halfHeight;
                                                else if (graphSegTop + graphSegHeight - halfHeight < y)
                                                    y = graphSegTop + graphSegHeight - halfHeight;
                                            }

                                            vertAlign = Alignment.Center;
                                        }
                                        else if (series.m_title.m_enumVertAlign == PolygonTitleAlignmentVertical.CenterOfGravity)
                                        {
                                            // CenterOfGravity takes its y from xmiyj, as the
                                            // horizontal case takes its x.
                                            y = series.xmiyj.Y;
                                            vertAlign = Alignment.Center;
                                        }

                                        // The offsets are added after clamping, so a nonzero
                                        // offset can move the title out of its segment.
                                        x += title.m_offset.m_iX;
                                        y += title.m_offset.m_iY;
                                        var location = new RenderingDefinitions.PointFloat(x, y);
                                        // When xmiap is set, csmeh supplies the location and may
                                        // change both alignments through ref.
                                        if (title.xmiap)
                                            location = csmeh(title, ref vertAlign, ref horizAlign);
                                        // cslws returns the text center. The rectangle built
                                        // around it is truncated to integers and stored in xmioo
                                        // and xmior, and hvljx runs after that.
                                        var textItem = new RenderingDefinitions.BatchTextDrawItem(series, title, title.m_strTitleText, new RenderingDefinitions.PointFloat(location.X, location.Y), font, title.xmhzk, horizAlign, vertAlign, title.m_dAngle, ref title.xmioi);
                                        var center = cslws(textItem, this.rdxnq);
                                        var textRect = new RenderingDefinitions.RectangleRD(center.X - title.xmioi.Width / 2f, center.Y - title.xmioi.Height / 2f, title.xmioi.Width, title.xmioi.Height);
                                        title.xmioo = new RenderingDefinitions.RectangleRD((int)textRect.Left, (int)textRect.Top, (int)textRect.Width, (int)textRect.Height);
                                        title.xmior = title.xmioo;
                                        title.hvljx();
                                        // Auto-placed titles go to the locator wrapped in ryeds;
                                        // titles with xmiap set, or with auto placement off, go
                                        // straight to xmigb.
                                        if (autoPlacement && !title.xmiap)
                                            this.m_viewXY.m_autoLabelLocator.gwrua(new ryeds(textItem));
                                        else
                                            this.m_viewXY.xmigb.Add(textItem);
                                    }
                                    else
                                        this.m_viewXY.m_autoLabelLocator.gwrvu(series.m_title);
                                }
                                else
                                    this.m_viewXY.m_autoLabelLocator.gwrvu(series.m_title);
                            }
                        }
                    }
                }
            }

            // Restores the anti-alias state saved before the loop.
            this.m_rd.EnableAntiAlias(antiAliasActive);
        }

        /// <summary>
        /// Draws one queued title: the background and border first through csmdi, around the
        /// rectangle's center and at the title angle, then any shadow copies, then the text last so
        /// it lies on top. The text is drawn in a single batch call.
        /// </summary>
        private void DrawPolygonSeriesTitle(Arction.RenderingDefinitions.RectangleRD graphRect, Arction.RenderingDefinitions.BatchTextDrawItem textItem)
        {
            // Capacity 9 covers the eight high-contrast copies plus the main text.
            var batchTextDrawItemList = new System.Collections.Generic.List<Arction.RenderingDefinitions.BatchTextDrawItem>(9);
            var series = textItem.m_objectRelated as Arction.Wpf.ChartingMVVM.SeriesXY.PolygonSeries;
            var location = textItem.m_pnLocation;
            var title = series.m_title;
            var verticalAlign = textItem.m_enumVerticalAlign;
            var horizontalAlign = textItem.m_enumHorizontalAlign;
            var titleRect = title.xmioo;
            var x = location.X;
            var y = location.Y;
            // The saved clip is restored only in the limited case; otherwise the clip stays set to
            // graphRect.
            var previousClipRect = this.m_rd.GetClipRect();
            Arction.RenderingDefinitions.SharedFont font;
            // The segment defaults to the span from the top margin to rdxkb minus both margins,
            // and is replaced by the Y axis segment when xmiar exists.
            if (series.m_bLimitYToStackSegment)
            {
                var rectangle = Arction.RenderingDefinitions.RectangleRD.Empty;
                var segmentTop = (float)this.m_viewXY.m_iMarginTop;
                var segmentHeight = (float)(this.rdxkb - segmentTop - this.m_viewXY.m_iMarginBottom);
                if ((object)series.xmiar != null)
                    series.xmiar.GetGraphSegmentTopAndHeight(out segmentTop, out segmentHeight);
                rectangle.X = graphRect.X;
                rectangle.Y = segmentTop;
                rectangle.Width = graphRect.Width;
                rectangle.Height = segmentHeight;
                this.m_rd.SetClipRect(rectangle);
            }
            else
                this.m_rd.SetClipRect(graphRect);

            csmdi(titleRect, new Arction.RenderingDefinitions.PointFloat(0.5f, 0.5f),
                title.m_fill, false, graphRect, title.m_dAngle, title.m_border.m_style, (float)title.m_border.m_dWidth, title.m_border.xmhze, title.m_border.xmhzf, false);

            font = title.xmhzl;
            if (title.m_shadow.m_style == TextShadowStyle.DropShadow)
            {
                // DropShadow adds a single copy at the shadow offset in the shadow color xmhzk.
                var pointScreenSpace = new Arction.RenderingDefinitions.PointFloat(x + title.m_shadow.m_offset.m_iX, y + title.m_shadow.m_offset.m_iY);
                Arction.RenderingDefinitions.RectangleRD drectangle;
                drectangle = new RenderingDefinitions.RectangleRD();
                batchTextDrawItemList.Add(new Arction.RenderingDefinitions.BatchTextDrawItem(series, title, title.m_strTitleText, pointScreenSpace, font, title.m_shadow.xmhzk, horizontalAlign, verticalAlign, title.m_dAngle, ref drectangle));
            }
            else if (title.m_shadow.m_style == TextShadowStyle.HighContrast)
            {
                Arction.RenderingDefinitions.RectangleRD drectangle;
                drectangle = new RenderingDefinitions.RectangleRD();
                // Paired by index, the two arrays give the eight one-pixel neighbors, from (1,-1)
                // around to (0,-1). Each copy is drawn in xmibw and shares the rectangle
                // drectangle.
                var offsetsX = new[] {1, 1, 1, 0, -1, -1, -1, 0};
                var offsetsY = new[] {-1, 0, 1, 1, 1, 0, -1, -1};
                for (var index = 0; index < 8; ++index)
                {
                    var pointScreenSpace = new Arction.RenderingDefinitions.PointFloat(x + offsetsX[index], y + offsetsY[index]);
                    batchTextDrawItemList.Add(new Arction.RenderingDefinitions.BatchTextDrawItem(series, title, title.m_strTitleText, pointScreenSpace, font, title.m_shadow.xmibw, horizontalAlign, verticalAlign, title.m_dAngle, ref drectangle));
                }
            }

            // While this title is the one held in xmidx.hqqbf and highlighting is not None, its
            // text color comes from csmdm.
            if (this.m_viewXY.xmidx.hqqbf == (object)title && title.m_mouseHighlight != Highlight.None)
                textItem.m_color = csmdm(title);
            batchTextDrawItemList.Add(textItem);
            this.m_rd.DrawRotatedStringBatch(batchTextDrawItemList, false);
            if (series.m_bLimitYToStackSegment)
                this.m_rd.SetClipRect(previousClipRect);
            // The locator receives the whole batch, including the shadow copies.
            this.m_viewXY.m_autoLabelLocator.gwruc(batchTextDrawItemList);
        }
    }
}
