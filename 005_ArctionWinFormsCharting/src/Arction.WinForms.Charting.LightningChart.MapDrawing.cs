/*
 * Renders the map for the XY view. Both DrawMaps overloads check that the view, render device,
 * axes and map are ready, set back-face culling from axis reversal, and then draw layers either
 * directly or through DrawMapOptimized. DrawMapOptimized renders the requested layers once into an
 * off-screen render target and reuses that texture until drawing it fails. DrawMapsLabels handles
 * one region of one layer per call: it queues the region's name label, then builds or pans the
 * border-line and filled-polygon draw data cached on the region itself. LineGoesThruWindow and
 * GetItemLineStyle help with that per-region work, and TranslateConvert shifts cached draw data by
 * the map's pending translation instead of rebuilding it.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using Arction.WinForms.Charting.Views;
using Arction.WinForms.Charting.Views.ViewXY;
using Arction.WinForms.Charting.Axes;
using Arction.WinForms.Charting.Maps;
using Arction.RenderingDefinitions;
using Arction.RenderingEngine;

namespace Arction.WinForms.Charting
{
    public sealed partial class LightningChart : UserControl, IChartNodeInt
    {
        #region Methods

        /// <summary>
        /// Processes one region of the layer at index. It decides whether the region's cached draw
        /// data must be rebuilt, queues the region's name label, builds border polylines from
        /// m_aLabelPoint and filled triangle data from m_aPolyLogicalPoints, or pans the existing
        /// caches by map.m_fTranslateX/Y. updateLabels is shared with the caller, so once any
        /// region sets it, later regions in the same pass get their label area recomputed too. The
        /// region is appended to visibleRegions when it produced something to render, and always
        /// when the panning path is taken.
        /// </summary>
        void DrawMapsLabels(int index, Map map, AxisY axisY, float offsetX, float offsetY,
            double windowLeft, double windowRight, double windowBottom, double windowTop,
            List<Maps.Region> visibleRegions, ref bool updateLabels, Maps.Region region)
        {
            // Collects the border line draw data built below; it replaces region.m_aLabelDwStore
            // whenever that store is rebuilt.
            List<DrawData> params_ = new List<DrawData>(200);
            // Pixel-space bounding box of converted points; the MaxValue/MinValue seeds let the
            // first point set all four values.
            float minX_ = float.MaxValue, minY_ = float.MaxValue, maxX_ = float.MinValue, maxY_ = float.MinValue;

            MapLayer layer_ = map.m_aLayers[index];
            AxisX axX = map.m_axisX;
            // The aspect ratio stays Off unless the map has an owner and the map provider has
            // zoom-pan options to read it from.
            ViewAspectRatio aspectRatio = ViewAspectRatio.Off;
            if (map.m_owner != null && map.m_mapProvider.m_zoomPanOptions != null)
            {
                aspectRatio = map.m_mapProvider.m_zoomPanOptions.m_aspectRatio.m_aspectRatio;
            }
            // Any of these conditions forces a rebuild of the cached label, border and fill data
            // instead of panning it: interactive scroll or zoom, resizing, GDI rendering, a
            // pending GDI render trigger, a region flagged with m_bHasTextLabelChache by an
            // earlier pass, no label store yet, AutoLatitude aspect ratio, or a hard aspect-ratio
            // reset.
            bool LabelChanged = (m_viewXY._myWorkInProgress == ViewXY.WorkInProgress.MouseScroll
                || m_viewXY._myWorkInProgress == ViewXY.WorkInProgress.MouseZoom
                || m_viewXY.m_bResizing
                || m_renderOptions.m_renderOptionsViewXY.m_bGDIRendering
                || m_bTriggerGDIRender || region.m_bHasTextLabelChache
                || region.m_aLabelDwStore == null || aspectRatio == ViewAspectRatio.AutoLatitude || map.m_bAspectRatioHardReset);
            bool bNeedsRender = false;

            if (LabelChanged)
            {
                // All three draw-data stores are released before their references are nulled, so
                // the rebuild below starts from empty.
                DrawData.Dispose(region.m_aLabelDwStore);
                DrawData.Dispose(region.m_aShadowsDwStore);
                DrawData.Dispose(region.m_aLabelLineDwStore);
                region.m_aLabelDwStore = null; region.m_aShadowsDwStore = null; region.m_aLabelLineDwStore = null;
                // Clearing m_aLabelDraw as well makes the fill section below take its rebuild
                // path.
                region.m_aLabelDraw = null;
            }

            {
                // Text style defaults: labels are shown unless the layer type or layer class turns
                // them off below.
                SharedFont font_ = null;
                ColorRD color_ = ColorRD.Black;
                double angle_ = 0;
                MapItemTitle curTextStyle_ = null;
                bool LabelVisible = true;
                // Lake, Land and Other region layers take font, colour, angle and visibility from
                // their options' m_itemNameTextStyle; Other layers that are not RegionLayer, and
                // all remaining layer types, get no label.
                if (layer_.m_layerType == MapLayer.LayerType.Lake)
                {
                    curTextStyle_ = map.m_lakeOptions.m_itemNameTextStyle;
                    LabelVisible = curTextStyle_.m_bVisible;
                    font_ = curTextStyle_.m_font;
                    color_ = curTextStyle_.m_color;
                    angle_ = curTextStyle_.m_dAngle;
                }
                else if (layer_.m_layerType == MapLayer.LayerType.Land)
                {
                    curTextStyle_ = map.m_landOptions.m_itemNameTextStyle;
                    LabelVisible = curTextStyle_.m_bVisible;
                    font_ = curTextStyle_.m_font;
                    color_ = curTextStyle_.m_color;
                    angle_ = curTextStyle_.m_dAngle;
                }
                else if (layer_.m_layerType == MapLayer.LayerType.Other)
                {
                    if (layer_ as RegionLayer != null)
                    {
                        curTextStyle_ = map.m_otherOptions.m_itemNameTextStyle;
                        LabelVisible = curTextStyle_.m_bVisible;
                        font_ = curTextStyle_.m_font;
                        color_ = curTextStyle_.m_color;
                        angle_ = curTextStyle_.m_dAngle;
                    }
                    else
                    {
                        LabelVisible = false;
                    }
                }
                else
                {
                    LabelVisible = false;
                }
                if (LabelVisible)
                {
                    // The region's anchor point in map units is converted to pixels through the
                    // same X axis and given Y axis as the polygons, so the label sits on the drawn
                    // shape.
                    PointFloat[] points_ = new PointFloat[] { region.m_pointRegion.GetPointFloat() };
                    PointFloat pos_ = m_viewXY.UNITS_TO_PX_XY(points_, offsetX, offsetY, windowLeft, windowRight, axX, axisY)[0];
                    // region.m_rectFLabelArea is passed by ref, so the item starts from the area
                    // computed on an earlier pass.
                    BatchTextDrawItem item_ = new BatchTextDrawItem(region, null, region.m_strName, pos_, font_, color_, Alignment.Center, Alignment.Center, angle_, ref region.m_rectFLabelArea);
                    updateLabels |= region.m_bNeedTextUpdate;

                    // The label area is recomputed from the text and font through dsvcm only when
                    // an update is requested; otherwise the earlier size is kept and only its
                    // position changes.
                    if (updateLabels)
                    {
                        region.m_bNeedTextUpdate = false;
                        region.m_rectFLabelArea = dsvcm(item_.m_strText, item_.m_font);
                        item_.m_rectFTextMeasured = region.m_rectFLabelArea;
                    }
                    // The stored rectangle is re-centred on the anchor each pass: a size of 40 by
                    // 12 at pixel (100, 50) ends at (80, 44).
                    region.m_rectFLabelArea.Location = new PointFloat(0, 0);
                    region.m_rectFLabelArea.Offset(pos_.X - region.m_rectFLabelArea.Width / 2, pos_.Y - region.m_rectFLabelArea.Height / 2);

                    // These five lists are appended together, one entry each per shown label: text
                    // item, placed area, angle, shadow style and layer index.
                    dsvfl.Add(item_);
                    dsvfm.Add(region.m_rectFLabelArea);
                    dsvfn.Add(angle_);
                    dsvfo.Add(curTextStyle_.m_shadow);
                    dsvfp.Add(index);
                    bNeedsRender = true;
                }

                // Lines
                bool bShowBorder = false;
                // Starts null; GetItemLineStyle leaves it untouched when no style applies, and
                // then no border lines are built.
                LineStyle curLineStyle_ = null;
                GetItemLineStyle(map, region, layer_, ref bShowBorder, ref curLineStyle_);

                RegionLayer regionLayer_ = layer_ as RegionLayer;

                // Emptied on every call and refilled only by the rebuild paths below, so after a
                // pan it stays empty.
                region.m_alLabelPolyLogicalCache.Clear();

                // Border polylines are built only when rebuilding; otherwise the existing
                // m_aLabelDwStore is panned further below.
                if (LabelChanged)
                {
                    if (bShowBorder && curLineStyle_ != null)
                    {
                        int labelCount_ = region.m_aLabelPoint.Length;
                        PointFloat[] polyPoints_ = null;

                        // The bounds are reset once before the loop, not per polyline, so they
                        // grow across all polylines of this region.
                        minX_ = float.MaxValue; minY_ = float.MaxValue; maxX_ = float.MinValue; maxY_ = float.MinValue;

                        for (int tmpI_ = 0; tmpI_ < labelCount_; tmpI_++)
                        {
                            {
                                polyPoints_ = region.m_aLabelPoint[tmpI_];

                                // A polyline needs at least two points to form a segment.
                                if (polyPoints_ == null || polyPoints_.Length < 2)
                                    continue;

                                // The window test runs in map units with Y growing upward, so
                                // windowTop is the upper limit and windowBottom the lower one. A
                                // polyline is kept if its first point lies inside or any segment
                                // reaches the window.
                                float w00 = (float)windowLeft, h00 = (float)windowTop,
                                    w11 = (float)windowRight, h11 = (float)windowBottom;
                                PointFloat p0 = polyPoints_[0];

                                if (w00 <= p0.X && p0.X <= w11 && h11 <= p0.Y && p0.Y <= h00) { }
                                else if (LineGoesThruWindow(polyPoints_, p0, w00, h00, w11, h11)) { }
                                else
                                    continue;


                                // Convert if needed
                                PointFloat[] polyPointsTemp_ = null;
                                // m_aLabelDwStore was cleared above whenever LabelChanged is set,
                                // so on this path the points are always converted to pixels.
                                if (region.m_aLabelDwStore == null)
                                {
                                    polyPointsTemp_ = m_viewXY.UNITS_TO_PX_XY(polyPoints_, offsetX, offsetY, windowLeft, windowRight, axX, axisY);
                                    // Consecutive equal points are removed after conversion,
                                    // before the bounds and line data are built from them.
                                    polyPointsTemp_ = m_rd.RemoveSubsequentDuplicatePoints(polyPointsTemp_);

                                    for (int i_ = polyPointsTemp_.Length, x = 0; x < i_; x++)
                                    {
                                        if (polyPointsTemp_[x].X < minX_) minX_ = polyPointsTemp_[x].X;
                                        if (polyPointsTemp_[x].X > maxX_) maxX_ = polyPointsTemp_[x].X;
                                        if (polyPointsTemp_[x].Y < minY_) minY_ = polyPointsTemp_[x].Y;
                                        if (polyPointsTemp_[x].Y > maxY_) maxY_ = polyPointsTemp_[x].Y;
                                    }

                                }


                                // Visible
                                if (maxX_ < m_viewXY.m_rectLogicalMargin.Left ||
                                    m_viewXY.m_rectLogicalMargin.Right < minX_ ||
                                    maxY_ < m_viewXY.m_rectLogicalMargin.Top ||
                                    m_viewXY.m_rectLogicalMargin.Bottom < minY_)
                                {
                                    // Skips polylines whose pixel bounds lie wholly outside
                                    // m_rectLogicalMargin; touching an edge still counts as
                                    // visible.
                                    continue;
                                }

                                if (polyPointsTemp_ != null)
                                {
                                    // Each visible polyline becomes one open line draw item styled
                                    // from curLineStyle_, and its pixel points are also cached on
                                    // the region.
                                    params_.Add(m_rd.MakeLineDrawData(polyPointsTemp_, false,
                                        (float)curLineStyle_.m_dWidth, curLineStyle_.m_enumPattern, curLineStyle_.m_iPatternScale, curLineStyle_.m_enumAntiAliasing, curLineStyle_.m_color.ToArgb(), curLineStyle_.m_enumFillPattern, true, false));

                                    region.m_alLabelPolyLogicalCache.Add(polyPointsTemp_);
                                }

                                bNeedsRender = true;
                            }
                        }
                    }
                }

                // params_ is never null here, so the store is replaced whenever it is empty or
                // LabelChanged is set. Otherwise the store is non-null and its cached lines are
                // panned by the map's pending translation instead of being rebuilt.
                if (region.m_aLabelDwStore == null && params_ != null || LabelChanged && params_ != null)
                {                    
                    DrawData.Dispose(region.m_aLabelDwStore);
                    region.m_aLabelDwStore = params_.ToArray();
                }
                else
                {
                    float x_ = map.m_fTranslateX;
                    float y_ = map.m_fTranslateY;
                    for (int m = region.m_aLabelDwStore.Length, x = 0; x < m; x++)
                    {
                        TranslateConvertDrawData(region.m_aLabelDwStore[x], x_, y_);
                    }
                }

                // A missing fill, combined or rectangle store also forces the fill data to be
                // rebuilt, even when the label data could be panned.
                LabelChanged |= region.m_aShadowsDwStore == null || region.m_aLabelLineDwStore == null || region.m_aLabelDraw == null;
                // Fill data is built only for region layers whose draw style is not None; every
                // other case, including a non-region layer, takes the panning branch below.
                if ((regionLayer_ != null && regionLayer_.m_drawStyleRegion != RegionLayer.DrawStyle.None) && LabelChanged)
                {
                    int idx = region.m_aPolyLogicalPoints.Length;
                    PointFloat[][] points = region.m_aPolyLogicalPoints;
                    // Clearing again drops the border polylines cached above; afterwards the cache
                    // holds one converted m_aLabelPoint entry per drawn polygon.
                    region.m_alLabelPolyLogicalCache.Clear();


                    // Draw bounds are reseeded so the first drawn polygon sets them; if nothing is
                    // drawn they keep these extreme values.
                    region.DrawMinX = int.MaxValue;
                    region.DrawMinY = int.MaxValue;
                    region.DrawMaxX = int.MinValue;
                    region.DrawMaxY = int.MinValue;
                    List<DrawData> lines = new List<DrawData>(idx);
                    List<bool> drawHoles = new List<bool>(idx);
                    List<RectangleRD> rectDraw = new List<RectangleRD>(idx);
                    bool availableForDraw = false;
                    for (int polyId = 0; polyId < idx; polyId++)
                    {
                        PointFloat[] curPoints = points[polyId];
                        if (curPoints.Length < 3) continue; // Polygons with fewer than three points are ignored

                        float w00 = (float)windowLeft, h00 = (float)windowTop,
                            w11 = (float)windowRight, h11 = (float)windowBottom;
                        PointFloat p0 = curPoints[0];

                        if (w00 <= p0.X && p0.X <= w11 && h11 <= p0.Y && p0.Y <= h00) { }
                        else if (LineGoesThruWindow(curPoints, p0, w00, h00, w11, h11)) { }
                        else
                        {
                            // A skipped polygon sets availableForDraw, which becomes
                            // m_bHasTextLabelChache and makes the next call rebuild rather than
                            // pan data that lacks it.
                            availableForDraw = true;
                            continue;
                        }


                        minX_ = float.MaxValue; minY_ = float.MaxValue; maxX_ = float.MinValue; maxY_ = float.MinValue;

                        // Convert if needed
                        PointFloat[] curPointsInUnits_ = m_viewXY.UNITS_TO_PX_XY(curPoints, offsetX, offsetY, windowLeft, windowRight, axX, axisY);

                        for (int w = curPointsInUnits_.Length, x = 0; x < w; x++)
                        {
                            float tmpX = curPointsInUnits_[x].X, tmpY = curPointsInUnits_[x].Y;
                            if (tmpX < minX_) minX_ = tmpX;
                            if (tmpX > maxX_) maxX_ = tmpX;
                            if (tmpY < minY_) minY_ = tmpY;
                            if (tmpY > maxY_) maxY_ = tmpY;
                        }


                        // Visible
                        if (maxX_ < m_viewXY.m_rectLogicalMargin.Left ||
                            m_viewXY.m_rectLogicalMargin.Right < minX_ ||
                            maxY_ < m_viewXY.m_rectLogicalMargin.Top ||
                            m_viewXY.m_rectLogicalMargin.Bottom < minY_)
                        {
                            // The same flag is set for polygons whose pixel bounds miss
                            // m_rectLogicalMargin.
                            availableForDraw = true;
                            continue;
                        }

                        // A polygon is a hole when its index appears anywhere in m_aHoleIndexes;
                        // the flag is stored beside its triangle data in m_aShadowDrawHole.
                        bool isHole_ = false;
                        if (region.m_aHoleIndexes != null)
                        {
                            for (int i = 0; i < region.m_aHoleIndexes.Length; i++)
                            {
                                if (region.m_aHoleIndexes[i] == polyId)
                                {
                                    isHole_ = true;
                                }
                            }
                        }

                        // Per-polygon pixel rectangle; entries in m_aLabelDraw line up with those
                        // in m_aShadowsDwStore.
                        rectDraw.Add(new RectangleRD(minX_, minY_, maxX_ - minX_, maxY_ - minY_));

                        // Region-wide draw bounds are widened with int casts, which drop the
                        // fractional part, so 12.7 becomes 12.
                        if (region.DrawMaxX < maxX_) region.DrawMaxX = (int)maxX_;
                        if (region.DrawMaxY < maxY_) region.DrawMaxY = (int)maxY_;
                        if (minX_ < region.DrawMinX) region.DrawMinX = (int)minX_;
                        if (minY_ < region.DrawMinY) region.DrawMinY = (int)minY_;


                        {
                            DrawData dd = null;
                            // The triangulated fill uses a fixed Beige colour. The winding flag
                            // flips when exactly one axis is reversed, because that mirror
                            // reverses the on-screen vertex order.
                            m_rd.MakeTriangleDrawData(ref dd, curPointsInUnits_, ColorRD.Beige, axX.m_bReversed ^ axisY.m_bReversed);
                            lines.Add(dd);
                            drawHoles.Add(isHole_);
                            // Indexes m_aLabelPoint by polygon index, so it must hold at least as
                            // many entries as m_aPolyLogicalPoints.
                            PointFloat[] curPointsForCache_ = m_viewXY.UNITS_TO_PX_XY(region.m_aLabelPoint[polyId], offsetX, offsetY, windowLeft, windowRight, axX, axisY);
                            region.m_alLabelPolyLogicalCache.Add(curPointsForCache_);
                        }
                    }//for
                    region.m_bHasTextLabelChache = availableForDraw;
                    // Stores are replaced only when at least one polygon was drawn; otherwise they
                    // keep whatever they held before.
                    if (lines.Count > 0)
                    {
                        bNeedsRender = true;
                        region.m_aShadowsDwStore = lines.ToArray();
                        region.m_aShadowDrawHole = drawHoles.ToArray();
                        if (region.m_aLabelLineDwStore != null)
                            DrawData.Dispose(region.m_aLabelLineDwStore);
                        // The per-polygon triangle items are merged into one combined item in
                        // m_aLabelLineDwStore, after the previous combined item is disposed.
                        region.m_aLabelLineDwStore = m_rd.CombineDrawData(lines, false, false);
                        region.m_aLabelDraw = rectDraw.ToArray();
                    }
                }// Shadows
                else
                {
                    // Panning path: the cached fill items are shifted by the map translation, and
                    // m_aLabelLineDwStore is then rebuilt from the shifted items.
                    TranslateConvert(region.m_aShadowsDwStore, map.m_fTranslateX, map.m_fTranslateY);
                    if (region.m_aShadowsDwStore != null)
                    {
                        List<DrawData> shadows_ = new List<DrawData>(region.m_aShadowsDwStore);
                        DrawData.Dispose(region.m_aLabelLineDwStore);
                        region.m_aLabelLineDwStore = m_rd.CombineDrawData(shadows_, false, false);
                        shadows_.Clear();
                    }

                    // Rectangles and region draw bounds are shifted by the same amounts, keeping
                    // them in step with the panned data.
                    if (region.m_aLabelDraw != null)
                    {
                        for (int m = region.m_aLabelDraw.Length, x = 0; x < m; x++)
                        {
                            region.m_aLabelDraw[x].Offset(map.m_fTranslateX, map.m_fTranslateY);
                        }
                    }
                    // Set Draw Area
                    region.DrawMaxX += map.m_fTranslateX;
                    region.DrawMaxY += map.m_fTranslateY;
                    region.DrawMinX += map.m_fTranslateX;
                    region.DrawMinY += map.m_fTranslateY;
                    // On this path the region is added unconditionally and the method returns
                    // early, skipping the bNeedsRender check.
                    visibleRegions.Add(region);
                    return;
                }
            }
            // Add the region only if it has something to draw
            if (bNeedsRender)
                visibleRegions.Add(region);
        }

        /// <summary>
        /// Pans every item of a draw-data array by (x, y); a null array is ignored.
        /// </summary>
        void TranslateConvert(DrawData[] m_aRegionDrawDataStore, float x, float y)
        {
            if (m_aRegionDrawDataStore == null) return;
            for (int x_ = m_aRegionDrawDataStore.Length, i = 0; i < x_; i++)
            {
                TranslateConvertDrawData(m_aRegionDrawDataStore[i], x, y);
            }
        }


        /// <summary>
        /// Null items, or a missing render device, are skipped rather than passed to PanDrawData.
        /// </summary>
        void TranslateConvertDrawData(DrawData dd, float x, float y)
        {
            if (dd == null || m_rd == null) return;
            m_rd.PanDrawData(
                dd,
                x, y);
        }

        /// <summary>
        /// Chooses whether a region's border is drawn and with which style. For Lake, Land and
        /// Other, drawLine follows the options' m_bShowLine; for River and Road it is true unless
        /// the layer's draw style is None. The Options draw style takes the map's shared style for
        /// that layer type, and the Individual style, checked after the switch, takes the region's
        /// own m_lineStyleBorder. Lake and Land are cast to RegionLayer and River and Road to
        /// LineLayer, so a mismatched layer class throws InvalidCastException. A null layer leaves
        /// both outputs unchanged.
        /// </summary>
        void GetItemLineStyle(
            Map map,
            Maps.Region region,
            MapLayer layer,
            ref bool drawLine,
            ref LineStyle lineStyle)

        {
            Maps.Region regionIndexed = region;
            if (layer != null)
            {
                switch (layer.m_layerType)
                {
                    case MapLayer.LayerType.Lake:
                        drawLine = map.m_lakeOptions.m_bShowLine;
                        if (((RegionLayer)layer).m_lineDrawStyle == Map.DrawStyle.Options)
                            lineStyle = map.m_lakeOptions.m_lineStyle;

                        break;
                    case MapLayer.LayerType.Land:
                        drawLine = map.m_landOptions.m_bShowLine;
                        if (((RegionLayer)layer).m_lineDrawStyle == Map.DrawStyle.Options)
                            lineStyle = map.m_landOptions.m_lineStyle;

                        break;
                    case MapLayer.LayerType.River:
                        drawLine = ((LineLayer)layer).m_lineDrawStyle != Map.DrawStyle.None;
                        if (((LineLayer)layer).m_lineDrawStyle == Map.DrawStyle.Options)
                            lineStyle = map.m_riverOptions.m_lineStyle;

                        break;
                    case MapLayer.LayerType.Road:
                        drawLine = ((LineLayer)layer).m_lineDrawStyle != Map.DrawStyle.None;
                        if (((LineLayer)layer).m_lineDrawStyle == Map.DrawStyle.Options)
                            lineStyle = map.m_roadOptions.m_lineStyle;

                        break;
                    case MapLayer.LayerType.Other:
                        drawLine = map.m_otherOptions.m_bShowLine;
                        if ((layer as LineLayer) != null && ((LineLayer)layer).m_lineDrawStyle == Map.DrawStyle.Options)
                            lineStyle = map.m_otherOptions.m_lineStyle;
                        else if ((layer as RegionLayer) != null && ((RegionLayer)layer).m_lineDrawStyle == Map.DrawStyle.Options)
                            lineStyle = map.m_otherOptions.m_lineStyle;

                        break;
                }
            }
            LineLayer line = layer as LineLayer;
            RegionLayer region_ = layer as RegionLayer;
            if (line != null && line.m_lineDrawStyle == Map.DrawStyle.Individual)
            {
                lineStyle = regionIndexed.m_lineStyleBorder;
            }
            else if (region_ != null && region_.m_lineDrawStyle == Map.DrawStyle.Individual)
            {
                lineStyle = regionIndexed.m_lineStyleBorder;
            }
        }

        /// <summary>
        /// Reports whether any segment of the polyline touches the window with left w00, top h00,
        /// right w11 and bottom h11, with Y growing upward. p0 is the starting point, which the
        /// caller has already found to be outside. A single-point array returns false.
        /// </summary>
        bool LineGoesThruWindow(PointFloat[] points, PointFloat p0, float w00, float h00, float w11, float h11)
        {
            bool result_ = false;
            // Window corners: l_p0 top-left, l_p1 top-right, l_p10 bottom-left, l_p11
            // bottom-right.
            PointFloat l_p0 = new PointFloat(w00, h00), l_p1 = new PointFloat(w11, h00), l_cross;
            PointFloat l_p10 = new PointFloat(w00, h11), l_p11 = new PointFloat(w11, h11), l_cross1;
            for (int i = 1; i < points.Length && !result_; i++)
            {
                PointFloat t = points[i];

                // A vertex inside the window, edges included, settles the answer at once.
                if (w00 <= t.X && t.X <= w11 && h11 <= t.Y && t.Y <= h00)
                {
                    return true;
                }

                // Trivial rejection: a segment whose ends both lie on or beyond the same window
                // side cannot cross it, so no edge test is done. For window x 0..10, segment (-5,
                // 2) to (-1, 8) is skipped because both x values are at most 0.
                if (p0.X <= w00 && t.X <= w00
                    || w11 <= p0.X && w11 <= t.X
                    || p0.Y <= h11 && t.Y <= h11
                    || h00 <= p0.Y && h00 <= t.Y)
                {
                    p0 = t;
                    continue;
                }

                // Otherwise the segment is tested against the top, right, bottom and left edges in
                // turn, stopping at the first hit. For window 0..10 on both axes, (-5, 5) to (15,
                // 5) passes rejection and is reported by the right edge at x = 10.
                result_ = MathRoutines.CalcTwoLinesIntersection(p0, t,
                        l_p0, l_p1,
                        out l_cross);
                if (result_) break;

                result_ = MathRoutines.CalcTwoLinesIntersection(p0, t,
                        l_p1, l_p11,
                        out l_cross1);
                if (result_) break;

                result_ = MathRoutines.CalcTwoLinesIntersection(p0, t,
                        l_p10, l_p11,
                        out l_cross);
                if (result_) break;

                result_ = MathRoutines.CalcTwoLinesIntersection(p0, t,
                        l_p0, l_p10,
                        out l_cross);
                if (result_) break;

                // The current vertex becomes the start of the next segment.
                p0 = t;
            }

            return result_;
        }


        /// <summary>
        /// Returns a new LineStyle, created with a null argument, that carries srcLineStyle's
        /// colour, anti-aliasing, fill pattern, pattern, width and pattern scale; srcLineStyle must
        /// not be null.
        /// </summary>
        LineStyle CopyLineStyle(LineStyle srcLineStyle)
        {
            LineStyle newLineStyle = new LineStyle(null);
            newLineStyle.m_color = srcLineStyle.m_color;
            newLineStyle.m_enumAntiAliasing = srcLineStyle.m_enumAntiAliasing;
            newLineStyle.m_enumFillPattern = srcLineStyle.m_enumFillPattern;
            newLineStyle.m_enumPattern = srcLineStyle.m_enumPattern;
            newLineStyle.m_dWidth = srcLineStyle.m_dWidth;
            newLineStyle.m_iPatternScale = srcLineStyle.m_iPatternScale;
            return newLineStyle;
        }

        /// <summary>
        /// Draws the whole map in one pass. Each failed readiness check sets dsvfk and returns, but
        /// a map of type None returns without setting it. Missing layers get one try_make_map
        /// attempt before the draw is abandoned.
        /// </summary>
        void DrawMaps()
        {
            if (m_viewXY == null)
            {
                dsvfk = true;
                return;
            }
            if (m_rd == null || !m_rd.IsValidDevice())
            {
                dsvfk = true;
                return;
            }

            if (m_viewXY.m_listXAxes == null)
            {
                dsvfk = true;
                return;
            }

            if (m_viewXY.m_listYAxes == null)
            {
                dsvfk = true;
                return;
            }

            Map map = m_viewXY.m_map;

            if (map == null)
            {
                dsvfk = true;
                return;
            }

            if (map.m_mapType == MapType.None)
                return;
            if (map.m_aLayers == null)
            {
                dsvfk = true;
                try_make_map();
            }
            if (map.m_aLayers == null)
            {
                dsvfk = true;
                return;
            }
            if (map.m_axisX == null)
            {
                dsvfk = true;
                return;
            }

            if (map.m_axisY == null)
            {
                dsvfk = true;
                return;
            }

            // Culling is switched off when the Y axis is reversed, since the mirrored triangles
            // would otherwise face away and be culled. This overload checks only the Y axis.
            if (map.m_axisY.m_bReversed)
            {
                m_rd.SetRenderState(RenderState.CullMode, Cull.None);
            }
            else
            {
                m_rd.SetRenderState(RenderState.CullMode, Cull.CounterClockwise);
            }

            // CombinedLayers draws every layer through the cached render target, clipped to
            // m_rectClipView; otherwise layers are drawn directly, clipped to m_rectLogicalMargin.
            if (map.m_drawOptimization == Map.RenderingOptimization.CombinedLayers)
            {
                m_rd.SetClipRect(m_viewXY.m_rectClipView);
                DrawMapOptimized(map, 0, map.m_aLayers.Length - 1);
            }
            else
            {
                m_rd.SetClipRect(m_viewXY.m_rectLogicalMargin);
                DrawMaps_Execute(map);
            }
            // Counter-clockwise culling is restored for whatever renders next.
            m_rd.SetRenderState(RenderState.CullMode, Cull.CounterClockwise);
        }

        /// <summary>
        /// Draws the map split around the intensity series: first the layers below
        /// m_iRenderIntensitySeriesBeforeLayerIndex through DrawMapOptimized, then each X axis's
        /// background part, then the remaining layers and front names directly. drawInFront is
        /// passed on to every background call. The readiness checks and dsvfk work as in the
        /// parameterless overload.
        /// </summary>
        void DrawMaps(bool drawInFront)
        {
            if (m_viewXY == null)
            {
                dsvfk = true;
                return;
            }
            if (m_rd == null || !m_rd.IsValidDevice())
            {
                dsvfk = true;
                return;
            }

            if (m_viewXY.m_listXAxes == null)
            {
                dsvfk = true;
                return;
            }

            if (m_viewXY.m_listYAxes == null)
            {
                dsvfk = true;
                return;
            }

            Map map = m_viewXY.m_map;

            if (map == null)
            {
                dsvfk = true;
                return;
            }

            if (map.m_mapType == MapType.None)
                return;
            if (map.m_aLayers == null)
            {
                dsvfk = true;
                try_make_map();
            }
            if (map.m_aLayers == null)
            {
                dsvfk = true;
                return;
            }

            if (map.m_axisX == null)
            {
                dsvfk = true;
                return;
            }

            if (map.m_axisY == null)
            {
                dsvfk = true;
                return;
            }
            // With index n, layers 0 to n-1 go into the cached texture and layers n to the last
            // are drawn directly after the backgrounds.
            int layerBelowIntensityGridIndex_ = map.m_iRenderIntensitySeriesBeforeLayerIndex;

            // Map
            bool bMapsPresent_ = (map.m_mapType != MapType.None) && (map.m_aLayers != null);
            if (bMapsPresent_)
            {
                m_rd.SetClipRect(m_viewXY.m_rectLogicalMargin);
                // Culling is off when exactly one axis is reversed; reversing both restores the
                // original winding, so culling stays on.
                if (map.m_axisY.m_bReversed ^ map.m_axisX.m_bReversed)
                {
                    m_rd.SetRenderState(RenderState.CullMode, Cull.None);
                }
                else
                {
                    m_rd.SetRenderState(RenderState.CullMode, Cull.CounterClockwise);
                }
                DrawMapOptimized(map, 0, layerBelowIntensityGridIndex_ - 1);
                m_rd.SetRenderState(RenderState.CullMode, Cull.CounterClockwise);
            }

            // Background
            if (m_viewXY.m_listXAxes != null)
            {
                IList<AxisX> collToHandle = m_viewXY.m_listXAxes;
                foreach (var axisX in collToHandle)
                {
                    // Sweeping axes draw their background in up to two clipped parts; other axes
                    // draw once over the full margin rectangle.
                    if (axisX.m_enumScrollMode == XAxisScrollMode.Sweeping)
                    {
                        // Type 2 is chosen once the scroll position enters the gap at the end of
                        // the range. For minimum 0, maximum 100 and a 10 percent gap, scrollGap_
                        // is 10, and any m_dScrollPos above 90 selects type 2.
                        int sweepingType_ = 1;
                        var range = axisX.m_dMaximum - axisX.m_dMinimum;
                        var scrollGap_ = axisX.m_dSweepingGapPercents * range / 100.0;
                        if (axisX.m_dScrollPos > (axisX.m_dMaximum - scrollGap_))
                            sweepingType_ = 2;

                        if (sweepingType_ == 1)
                        {
                            axisX.m_viewPort = m_viewXY.m_rectLogicalMargin;
                            m_rd.SetClipRect(axisX.m_viewPort);
                            DrawMapBackgrounsAxisPart(axisX, axisX.m_dMinimum,
                                                        axisX.m_dMaximum, 0,
                                                        axisX.m_dMinimum, sweepingType_, drawInFront);
                            m_rd.SetClipRect(RectangleRD.Empty);
                        }

                        // Part 1
                        else
                        {
                            // Part 1 starts at crit, one range back from the scroll position plus
                            // the gap; for scroll position 95 in the example above, crit is 5. Its
                            // viewport runs from crit's pixel to dsuza minus m_iMarginRight.
                            var crit = axisX.m_dScrollPos - range + scrollGap_;
                            axisX.m_viewPort.X = (float)MathRoutines.RoundToInt(
                                axisX.LOGICAL_TO_PX(crit, false, null));
                            axisX.m_viewPort.Y = m_viewXY.m_rectLogicalMargin.Y;
                            axisX.m_viewPort.Height = m_viewXY.m_rectLogicalMargin.Height;
                            axisX.m_viewPort.Width = dsuza - m_viewXY.m_iMarginRight - axisX.m_viewPort.X;

                            if (axisX.m_viewPort.Width > 0)
                            {
                                m_rd.SetClipRect(axisX.m_viewPort);
                                DrawMapBackgrounsAxisPart(axisX, axisX.m_dMinimum,
                                                            axisX.m_dMaximum, 0,
                                                            crit, sweepingType_, drawInFront);
                                // After drawing, the viewport is widened to full height dsuyz and
                                // to dsuza on the right, and it stays that way on the axis.
                                axisX.m_viewPort.Y = 0;
                                axisX.m_viewPort.Height = dsuyz;
                                axisX.m_viewPort.Width = dsuza - axisX.m_viewPort.X;
                                m_rd.SetClipRect(RectangleRD.Empty);
                            }

                            // Part 2							

                            RectangleRD measurementRect_ = m_viewXY.m_rectLogicalMargin;

                            axisX.m_viewPortPrevSweeping.X = measurementRect_.X;
                            axisX.m_viewPortPrevSweeping.Y = measurementRect_.Y;
                            axisX.m_viewPortPrevSweeping.Height = measurementRect_.Height;

                            // Part 2 covers the previous sweep. Its right edge is the pixel of
                            // m_dScrollPos minus range, and its gap is the same percentage of
                            // dsuza minus both margins.
                            int prevSweepingReM = MathRoutines.RoundToInt(axisX.LOGICAL_TO_PX(axisX.m_dScrollPos - range, false, null));    //rm = Right margin
                            int prevSweepingGapM =
                                MathRoutines.RoundToInt((dsuza - m_viewXY.m_iMarginLeft -
                                    m_viewXY.m_iMarginRight) *
                                    axisX.m_dSweepingGapPercents / 100);

                            // If edge plus gap overruns the right plot boundary, the left side
                            // moves right by the overrun, keeping the gap clear; a width of zero
                            // or less skips this part.
                            if (prevSweepingReM + prevSweepingGapM > dsuza - m_viewXY.m_iMarginRight)
                            {
                                axisX.m_viewPortPrevSweeping.X += (
                                    (prevSweepingReM + prevSweepingGapM)
                                    - (dsuza - m_viewXY.m_iMarginRight));
                            }

                            axisX.m_viewPortPrevSweeping.Width = prevSweepingReM - axisX.m_viewPortPrevSweeping.X;
                            if (axisX.m_viewPortPrevSweeping.Width > 0)
                            {
                                m_rd.SetClipRect(axisX.m_viewPortPrevSweeping);

                                // The previous sweep is drawn with minimum, maximum and start all
                                // shifted up by one range, with part index 1.
                                DrawMapBackgrounsAxisPart(axisX, axisX.m_dMinimum + (range), axisX.m_dMaximum + range,
                                                            1, axisX.m_dMinimum + range,
                                                            sweepingType_, drawInFront);
                                axisX.m_viewPortPrevSweeping.Height = dsuyz;
                                m_rd.SetClipRect(RectangleRD.Empty);
                            }
                        }
                    }
                    else
                    {
                        //viewPort
                        axisX.m_viewPort = m_viewXY.m_rectLogicalMargin;
                        m_rd.SetClipRect(axisX.m_viewPort);
                        DrawMapBackgrounsAxisPart(axisX, axisX.m_dMinimum,
                                                    axisX.m_dMaximum, 0,
                                                    axisX.m_dMinimum, 1, drawInFront);
                        m_rd.SetClipRect(RectangleRD.Empty);
                    }
                }
            }

            // Front layers
            if (bMapsPresent_)
            {
                m_rd.SetClipRect(m_viewXY.m_rectLogicalMargin);
                if (map.m_axisY.m_bReversed ^ map.m_axisX.m_bReversed)
                {
                    m_rd.SetRenderState(RenderState.CullMode, Cull.None);
                }
                else
                {
                    m_rd.SetRenderState(RenderState.CullMode, Cull.CounterClockwise);
                }
                // Layers from the intensity index to the last are drawn directly, followed by the
                // front names and lines.
                DrawMapLayers(map, layerBelowIntensityGridIndex_, map.m_aLayers.Length - 1);
                DrawMapNamesAndLineInFrontOfData(map);
            }
        }

        /// <summary>
        /// Draws without the texture cache: navigation, every layer, then names and lines in front
        /// of data. It returns without drawing if the view, device or map is missing.
        /// </summary>
        void DrawMaps_Execute(Map map)
        {
            if (m_viewXY == null || m_rd == null || !m_rd.IsValidDevice() || map == null)
                return;

            DrawMapsV_OpenGL_Navigation(map);
            DrawMapLayers(map, 0, map.m_aLayers.Length - 1);
            DrawMapNamesAndLineInFrontOfData(map);
        }

        /// <summary>
        /// Draws layers layerFrom to layerTo through a render target cached in map.m_rtOptimized. A
        /// non-negative id means the texture already exists and is simply drawn; otherwise the
        /// layers are first rendered into a new target. When drawing the texture fails the target
        /// is released, so the next call renders the layers again.
        /// </summary>
        void DrawMapOptimized(Map map, int layerFrom, int layerTo)
        {
            if (map == null) return;
            // A zero dsuza or dsuyz would give a zero-sized target, so nothing is created or
            // drawn.
            if (dsuza == 0 || dsuyz == 0) return;
            RectangleRD rcLogicalMargin = new RectangleRD(m_viewXY.m_rectLogicalMargin.Location, m_viewXY.m_rectLogicalMargin.Size);

            if (map.m_rtOptimized >= 0)
            {
                if (m_rd.DrawMapTexture(map.m_rtOptimized,
                    0, 0, dsuza, dsuyz, ref rcLogicalMargin))
                {
                    DrawMapNamesAndLineInFrontOfData(map);
                    return;
                }
                // The cached texture could not be drawn; releasing it means nothing is drawn this
                // call and the next call rebuilds it.
                this.MapReleaseRenderTarget(ref map.m_rtOptimized);
                return;
            }

            // The target is sized dsuza by dsuyz, and these sizes are copied to dsuzj and dsuzi.
            map.m_rtOptimized = m_rd.CreateNewRenderTarget(dsuza, dsuyz);
            dsuzj = dsuza;
            dsuzi = dsuyz;

            // The current target id is saved so rendering can switch back after the offscreen
            // pass. The new target is cleared to transparent so uncovered areas show through when
            // the texture is drawn.
            int prevTargetId = m_rd.GetRenderTarget();
            m_rd.SetRenderTarget(0, ref map.m_rtOptimized, false);
            m_rd.Clear(ColorRD.Transparent, 0, 0);

            // All layers are drawn on another RT
            RectangleRD oldClipView = new RectangleRD(m_viewXY.m_rectClipView.Location, m_viewXY.m_rectClipView.Size);
            // m_rectClipView is moved one pixel up and left only for the CalcClipView call, then
            // put back.
            m_viewXY.m_rectClipView = new RectangleRD(m_viewXY.m_rectClipView.X - 1, m_viewXY.m_rectClipView.Y - 1, m_viewXY.m_rectClipView.Width, m_viewXY.m_rectClipView.Height);
            CalcClipView();                                      // Clip rect
            m_viewXY.m_rectClipView = oldClipView;
            {
                DrawMapsV_OpenGL_Navigation(map);

                m_rd.SetClipRect(m_viewXY.m_rectClipView);
                DrawMapLayers(map, layerFrom, layerTo);
                // Names and lines above the map are included in the texture only for
                // CombinedLayers with no intensity split, that is index -1.
                if (map.m_drawOptimization == Map.RenderingOptimization.CombinedLayers && map.m_iRenderIntensitySeriesBeforeLayerIndex == -1)
                {
                    DrawMapNamesAndLineAbove(map);
                }
                m_rd.EnableAntiAlias(false);
            }

            // Switches rendering back to the saved target.
            m_rd.SetRenderTarget(0, ref prevTargetId, true);

            // The fresh texture is then drawn just like a cached one, with the same release on
            // failure.
            prevTargetId = -1;

            // Use the texture to draw all layers
            if (m_rd.DrawMapTexture(map.m_rtOptimized,
                0, 0, dsuza, dsuyz, ref rcLogicalMargin))
            {
                DrawMapNamesAndLineInFrontOfData(map);
                return;
            }
            this.MapReleaseRenderTarget(ref map.m_rtOptimized);
        }

        #endregion
    }
}
