/*
 * Draws the XY view's line collections for one render pass, and turns the visible map data into
 * draw-ready regions, line geometry, labels and city markers. RenderLineCollections walks the
 * line-collection list, applies per-collection clipping and optional stencil masking, rebuilds
 * draw data when pass flags or segment checks call for it, and skips collections whose statistics
 * put them outside the visible range. PrepareMapData runs only while dsvfk is set: it empties the
 * shared label lists dsvfl, dsvfm, dsvfn, dsvfo, dsvfp, dsvfq and dsvfr, resolves the map's axes,
 * then sorts each visible layer's items into regions, cities and lines. PrepareMapLines appends
 * line labels to the same lists, so they must be cleared first and kept index-aligned entry for
 * entry. RefreshMapIfNeeded calls map.viwlr when map.qqgix is set and then clears that flag.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Arction.RenderingEngine;
using Arction.RenderingDefinitions;
using Arction.WinForms.Charting.Axes;
using Arction.WinForms.Charting.Maps;
using Arction.WinForms.Charting.SeriesXY;

namespace Arction.WinForms.Charting
{
    public sealed partial class LightningChart : UserControl, IChartNode, IChartNodeInt
    {
        #region impl
        #region private
        /// <summary>
        /// Draws, in list order, every visible collection whose m_bBehind equals behind and whose
        /// resolved X axis is axisX. Pass 0 takes draw data from collection.qqgan and pass 1 from
        /// collection.qqgap. When checkSegments is true, pass 0 rebuilds only if axisX.qqgtl is
        /// non-negative, and it then keeps only draw groups that pass iuqit. clipRect is the graph
        /// clip that segment clipping starts from.
        /// </summary>
        private void RenderLineCollections(AxisX axisX, double minX, double maxX, int renderPass, RectangleRD clipRect, bool behind, bool checkSegments)
        {
            // A null collection list counts as empty, so nothing is drawn and the renderer clip is
            // left untouched.
            int collectionCount = m_viewXY.m_listLineCollections != null ? m_viewXY.m_listLineCollections.Count : 0;
            if (collectionCount < 1)
            {
                return;
            }
            // stateFlag is shared across the loop through qqhfq. Once it turns true, the test
            // below rejects every later collection, while the current collection still finishes
            // drawing.
            bool stateFlag = false;
            // Copy of the incoming clip, restored for each collection so a narrowed segment clip
            // from one collection does not carry over to the next.
            var originalClip = new RectangleRD(clipRect.X, clipRect.Y, clipRect.Width, clipRect.Height);
            // Layered is the fallback when no axis layout is set; with Layered, segment limiting
            // below never narrows the clip.
            YAxesLayout yAxesLayout = YAxesLayout.Layered;
            if (m_viewXY.m_axisLayout != null)
            {
                yAxesLayout = m_viewXY.m_axisLayout.m_YAxesLayout;
            }
            for (int collectionIndex = 0; collectionIndex < collectionCount; collectionIndex++)
            {
                LineCollection collection = m_viewXY.m_listLineCollections[collectionIndex];
                if (collection != null && collection.m_bBehind == behind && collection.m_bVisible)
                {
                    // ylogk runs before the index check, and again below if the resolved axis
                    // references are still null.
                    collection.ylogk(m_viewXY);
                    // A negative X or Y axis index skips the collection silently, whereas a
                    // non-negative index that fails lfmzi or lfmzj throws.
                    if (collection.m_iAssignXAxisIndex >= 0 && collection.m_iAssignYAxisIndex >= 0)
                    {
                        if (!m_viewXY.lfmzi(collection))
                        {
                            throw new ChartException(this, MessageType.InvalidAxisIndexForSeries, eexkz.snhnm(41056), false);
                        }
                        if (!m_viewXY.lfmzj(collection))
                        {
                            throw new ChartException(this, MessageType.InvalidAxisIndexForSeries, eexkz.snhnm(42915), false);
                        }
                        if (collection.qqffl == null || collection.qqffm == null)
                        {
                            collection.ylogk(m_viewXY);
                        }
                        // This reads as: the resolved X axis is the same object as axisX and
                        // stateFlag is still false. Collections bound to other X axes are drawn
                        // when this method is called for those axes.
                        if (!(!ReferenceEquals(collection.qqffl, axisX) | stateFlag))
                        {
                            AxisY axisY = collection.qqffm;
                            if (axisY != null)
                            {
                                collection.qqhfq(ref stateFlag);
                                clipRect = originalClip;
                                axisY.GetGraphSegmentTopAndHeight(out float segmentTop, out float segmentHeight);
                                // The clip is narrowed to the Y axis's segment band only for
                                // Stacked or Segmented layouts. Intersecting with the original
                                // clip keeps a band that extends past the graph inside it.
                                if (collection.m_bLimitYToStackSegment)
                                {
                                    if (yAxesLayout == YAxesLayout.Stacked || yAxesLayout == YAxesLayout.Segmented)
                                    {
                                        clipRect = new RectangleRD(originalClip.Left, segmentTop, originalClip.Width, segmentHeight);
                                        clipRect.Intersect(originalClip);
                                    }
                                }
                                m_rd.SetClipRect(clipRect);
                                // Highlighted collections set qqfem. Blink highlighting also calls
                                // qpckk for this pass and bumps the dsuyx counter.
                                if (collection.IsHighlighted())
                                {
                                    if (collection.m_mouseHighlight == Highlight.Blink)
                                    {
                                        collection.qpckk(renderPass, false);
                                        dsuyx++;
                                    }
                                    collection.qqfem = true;
                                }
                                else
                                {
                                    collection.qqfem = false;
                                }
                                // A segment check in pass 0 forces a rebuild whenever axisX.qqgtl
                                // is zero or more. Otherwise pass 0 rebuilds on qqgau and pass 1
                                // on qqgav.
                                bool forceUpdate = false;
                                if (checkSegments && renderPass == 0 && 0 <= axisX.qqgtl)
                                {
                                    forceUpdate = true;
                                }
                                if ((renderPass == 0 && collection.qqgau) | forceUpdate)
                                {
                                    collection.qpckh(minX, maxX, renderPass);
                                }
                                else if (renderPass == 1 && collection.qqgav)
                                {
                                    collection.qpckh(minX, maxX, renderPass);
                                }
                                // The skip test runs only when the statistics are valid. For
                                // example, visible X 10..20 with minX 25 is skipped. The Y test
                                // applies only to segment-limited collections and compares against
                                // the Y axis minimum and maximum.
                                bool outOfView = false;
                                if (collection.m_stat.StatDataValid)
                                {
                                    if (collection.m_stat.VisibleXMax < minX || collection.m_stat.VisibleXMin > maxX ||
                                     (collection.m_bLimitYToStackSegment && (collection.m_stat.VisibleYMax < axisY.m_dMinimum || collection.m_stat.VisibleYMin > axisY.m_dMaximum)))
                                    {
                                        outOfView = true;
                                    }
                                }
                                if (!outOfView)
                                {
                                    DrawData drawData = null;
                                    // The first group that passes the segment test supplies its
                                    // first DrawData. If checkSegments is false, the first group
                                    // is used.
                                    if (renderPass == 0 && collection.qqgan != null)
                                    {
                                        foreach (var group in collection.qqgan)
                                        {
                                            if (!checkSegments || group.iuqit(collection.qqffl.qqgts))
                                            {
                                                drawData = group.ocxvy[0];
                                                break;
                                            }
                                        }
                                    }
                                    else if (renderPass == 1 && collection.qqgap != null)
                                    {
                                        drawData = collection.qqgap;
                                    }
                                    if (drawData != null)
                                    {
                                        // Any anti-aliasing setting other than zero turns
                                        // anti-aliasing on.
                                        m_rd.EnableAntiAlias(collection.m_lineStyle.m_enumAntiAliasing != 0);
                                        // With qqgdk set, the stencil is cleared, filled from
                                        // dsvft, and then has khrud's shape for this collection
                                        // removed, so the line draws only where the stencil still
                                        // allows it. That shape's draw data is disposed as soon as
                                        // it has been applied.
                                        if (collection.qqgdk != null)
                                        {
                                            m_rd.ClearStencil(dsvbm, 0);
                                            m_rd.DrawDataAsStencil(dsvft);
                                            DrawData stencilData = khrud(collection, minX, maxX, segmentTop, segmentHeight);
                                            m_rd.ClearDataFromStencil(stencilData);
                                            DrawData.Dispose(stencilData);
                                        }
                                        else
                                        {
                                            // Without qqgdk, qqgdl is reset, and the stencil is
                                            // neither set up nor disabled around the draw.
                                            collection.qqgdl = null;
                                        }
                                        m_rd.DrawWithDrawData(drawData);
                                        if (collection.qqgdk != null)
                                        {
                                            m_rd.DisableStencil();
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
        #endregion
        #endregion

        #region view-specific
        #region XY
        /// <summary>
        /// Cheap per-frame check. With no XY view it only sets dsvfk so a later PrepareMapData
        /// rebuilds. Otherwise viwlr runs once per raised qqgix, because the flag is cleared right
        /// after.
        /// </summary>
        private void RefreshMapIfNeeded()
        {
            if (m_viewXY == null)
            {
                dsvfk = true;
                return;
            }
            Map map = m_viewXY.m_map;
            if (map != null && map.qqgix)
            {
                map.viwlr();
                map.qqgix = false;
            }
        }

        #region map
        /// <summary>
        /// Prepares map-data to legible form that can be directly rendered quickly.
        /// </summary>
        private void PrepareMapData()
        {
            // Without an XY view, the rebuild request is kept pending through dsvfk and nothing
            // else happens.
            if (m_viewXY == null)
            {
                dsvfk = true;
                return;
            }

            Map map = m_viewXY.m_map;
            if (map != null)
            {
                // ylogk runs on any existing map, even when the rebuild below is skipped.
                map.ylogk(m_viewXY);
            }
            // Work happens only for a non-Blank map while dsvfk requests it.
            if (map == null || map.m_mapType == MapType.Blank || !dsvfk)
            {
                return;
            }
            // Earlier region output is dropped before any early return below, so a failed axis
            // lookup leaves no stale regions.
            m_viewXY.qqflu = null;
            map.qqgiz = null;

            // These lists are filled together per label: dsvfl text item, dsvfm rectangle, dsvfn
            // angle, dsvfo shadow, dsvfp layer index. They must be emptied together to stay
            // aligned. dsvfq holds city marker draw data and dsvfr holds city titles.
            ExtensionsClass.xcxdm(dsvfl);
            dsvfm.Clear();
            dsvfn.Clear();
            ExtensionsClass.xcxdm(dsvfo);
            dsvfp.Clear();
            ExtensionsClass.xcxdm(dsvfq);
            dsvfr.Clear();

            int xAxisCount = m_viewXY.m_listXAxes != null ? m_viewXY.m_listXAxes.Count : 0;
            int yAxisCount = m_viewXY.m_listYAxes != null ? m_viewXY.m_listYAxes.Count : 0;
            // Both axis lists must be non-empty and contain the map's axis indices. For example,
            // one X axis with m_iXAxisIndex 1 returns here.
            if (xAxisCount <= 0 || yAxisCount <= 0 || xAxisCount <= map.m_iXAxisIndex || yAxisCount <= map.m_iYAxisIndex)
            {
                return;
            }

            map.qqfpx = m_viewXY.m_listXAxes != null ? m_viewXY.m_listXAxes[map.m_iXAxisIndex] : null;
            map.qqfpy = m_viewXY.m_listYAxes != null ? m_viewXY.m_listYAxes[map.m_iYAxisIndex] : null;
            AxisY axisY = map.qqfpy;
            axisY.GetGraphSegmentTopAndHeight(out float segmentTop, out float segmentHeight);
            // viwla(true) runs unless ramsh is mphmy.
            if (m_viewXY.ramsh != Views.View2D.ikwcy.mphmy)
            {
                map.viwla(true);
            }
            if (0 <= map.qqgih)
            {
                ExtensionsClass.xcxem(this, ref map.qqgih);
            }
            // The axis ranges used for this build are recorded on the map in qqgik, qqgil, qqgim
            // and qqgin.
            map.qqgil = map.qqfpx.m_dMaximum;
            map.qqgik = map.qqfpx.m_dMinimum;
            map.qqgim = axisY.m_dMinimum;
            map.qqgin = axisY.m_dMaximum;
            AxisX axisX = map.qqfpx;
            double xMin = axisX.m_dMinimum;
            double xMax = axisX.m_dMaximum;
            double yMin = axisY.m_dMinimum;
            double yMax = axisY.m_dMaximum;

            // One item array per layer. A null result stops the build after the lists were
            // cleared, so no labels or markers remain.
            MapItem[][] visibleItems = map.GetVisibleMapItems();
            if (visibleItems == null)
            {
                return;
            }
            int layerCount = visibleItems.Length;
            // Per-layer result arrays. Layers that are skipped keep null entries.
            m_viewXY.qqflu = new MapItem[layerCount][];
            m_viewXY.qqflv = new Line[layerCount][];
            City[][] layerCities = new City[layerCount][];
            // One screen-point list per population category, which later becomes one marker draw
            // call per non-empty category.
            int categoryCount = map.m_cityOptions.m_listPopulationCategories.Count;
            List<PointFloat>[] categoryPoints = new List<PointFloat>[categoryCount];
            for (int categoryIndex = 0; categoryIndex < categoryCount; categoryIndex++)
            {
                categoryPoints[categoryIndex] = new List<PointFloat>(200);
            }
            for (int layerIndex = 0; layerIndex < layerCount; layerIndex++)
            {
                // map.qqgij is indexed by the same layer index as visibleItems. Null or invisible
                // layers produce no regions, lines or cities.
                if (visibleItems[layerIndex] == null || !map.qqgij[layerIndex].m_bVisible)
                {
                    continue;
                }
                // remeasure starts true for every layer and is passed by reference through khrut
                // and PrepareMapLines, which can read and change it.
                bool remeasure = true;
                int itemCount = visibleItems[layerIndex].Length;
                List<Region> regions = new List<Region>(itemCount);
                List<City> cities = new List<City>(itemCount);
                List<Line> lines = new List<Line>(itemCount);
                for (int itemIndex = 0; itemIndex < itemCount; itemIndex++)
                {
                    MapItem item = visibleItems[layerIndex][itemIndex];
                    // Items are sorted by runtime type. Cities are collected only when a city type
                    // other than None is set; other item types are ignored.
                    if (item is Maps.Region)
                    {
                        khrut(layerIndex, map, axisY, segmentTop, segmentHeight, xMin, xMax, yMin, yMax, regions, ref remeasure, item as Region);
                    }
                    else if (item is City && map.m_cityOptions.m_cityType != CityOptions.CityType.None)
                    {
                        cities.Add(item as City);
                    }
                    else if (item is Line)
                    {
                        lines.Add(item as Line);
                    }
                }
                m_viewXY.qqflu[layerIndex] = regions.ToArray();
                m_viewXY.qqflv[layerIndex] = PrepareMapLines(layerIndex, map, axisY, segmentTop, segmentHeight, xMin, xMax, yMin, yMax, lines, ref remeasure);
                if (map.m_cityOptions.m_cityType != CityOptions.CityType.None && 0 < cities.Count)
                {
                    int cityCount = cities.Count;
                    // The list is sorted with map.viwkz before projection. The Major-city loop
                    // below stops at the first city under the threshold, so every later city in
                    // this order is dropped as well.
                    cities.Sort(map.viwkz);
                    PointFloat[] cityLocations = new PointFloat[cityCount];
                    for (int cityIndex = 0; cityIndex < cityCount; cityIndex++)
                    {
                        // All city locations are projected in one lfmyj call; screenLocations
                        // stays index-aligned with the sorted cities.
                        cityLocations[cityIndex] = ExtensionsClass.xcxbn(cities[cityIndex].Location);
                    }
                    PointFloat[] screenLocations = m_viewXY.lfmyj(cityLocations, segmentTop, segmentHeight, xMin, xMax, axisX, axisY);
                    IList<PopulationCategory> categories = map.m_cityOptions.m_listPopulationCategories;
                    // map.qqgiv is overwritten for each layer that has cities, so it ends up
                    // holding the last such layer's cities.
                    map.qqgiv = cities.ToArray();
                    for (int cityIndex = 0; cityIndex < cityCount; cityIndex++)
                    {
                        City city = cities[cityIndex];
                        if (map.m_cityOptions.m_cityType == CityOptions.CityType.Major && city.m_uiPopulation < map.m_cityOptions.m_uiMajorCityPopulation)
                        {
                            break;
                        }
                        MapItemTitle title = null;
                        // Categories are searched from last to first, and the first with
                        // MinPopulation at or below the city's population wins. With minimums 0,
                        // 100000 and 1000000, a population of 250000 selects index 1. No match
                        // leaves title null and the city unlabelled.
                        int categoryIndex = categories.Count - 1;
                        for (; 0 <= categoryIndex; categoryIndex--)
                        {
                            if (categories[categoryIndex].MinPopulation <= city.Population)
                            {
                                title = categories[categoryIndex].m_cityTitle;
                                title.ylogk(map.m_cityOptions.m_listPopulationCategories[categoryIndex]);
                                break;
                            }
                        }
                        if (title != null && title.m_bVisible)
                        {
                            float screenX = screenLocations[cityIndex].X;
                            float screenY = screenLocations[cityIndex].Y;
                            // The bounds test on qqfll is inclusive on all four edges; cities
                            // outside get neither a label nor a marker.
                            if (!(screenX < m_viewXY.qqfll.Left) && !(m_viewXY.qqfll.Right < screenX) &&
                                !(screenY < m_viewXY.qqfll.Top) && !(m_viewXY.qqfll.Bottom < screenY))
                            {
                                SharedFont font = title.qqfeg;
                                BatchTextDrawItem textItem = new BatchTextDrawItem(city, title, city.m_strName,
                                 new PointFloat(screenX, screenY), font, title.qqfef,
                                 Alignment.Far, Alignment.Far, title.m_dAngle, ref city.qqghz);
                                // The text is measured only when qqgia asks for it, and the size
                                // is cached in qqghz. A drop shadow offset of (3, -2) adds 3 to
                                // the width and 2 to the height; HighContrast adds 2 to each.
                                if (city.qqgia)
                                {
                                    city.qqgia = false;
                                    city.qqghz = dsvcm(textItem.m_strText, textItem.m_font);
                                    if (title.m_shadow.m_style == TextShadowStyle.DropShadow)
                                    {
                                        city.qqghz.Size = new SizeFloat(city.qqghz.Width + Math.Abs(title.m_shadow.m_offset.m_iX), city.qqghz.Height + Math.Abs(title.m_shadow.m_offset.m_iY));
                                    }
                                    else if (title.m_shadow.m_style == TextShadowStyle.HighContrast)
                                    {
                                        city.qqghz.Size = new SizeFloat(city.qqghz.Width + 2, city.qqghz.Height + 2);
                                    }
                                    textItem.m_rectFTextMeasured = city.qqghz;
                                }
                                // The rectangle is placed so its bottom centre sits on the city
                                // point. A point (100, 50) with size 40x12 gives a rectangle at
                                // (80, 38).
                                city.qqghz.Location = new PointFloat(0, 0);
                                city.qqghz.Offset(screenX - city.qqghz.Width / 2, screenY - city.qqghz.Height);
                                // The text anchor is lifted by half the label height to match the
                                // rectangle above the point.
                                textItem.m_pnLocation.Y -= city.qqghz.Height / 2;

                                // One aligned entry per list. City labels are never rotated, so
                                // their angle is 0.
                                dsvfl.Add(textItem);
                                dsvfm.Add(city.qqghz);
                                dsvfn.Add(0);
                                dsvfo.Add(title.m_shadow);
                                dsvfp.Add(layerIndex);

                                // Marker points are truncated to whole pixels. categoryIndex is
                                // the category matched above, which is valid here because a
                                // visible title was found.
                                categoryPoints[categoryIndex].Add(new PointFloat((int)screenX, (int)screenY));
                                dsvfr.Add(title);
                            }
                        }
                    }
                    layerCities[layerIndex] = cities.ToArray();
                }
            }

            if (map.m_cityOptions.m_cityType != CityOptions.CityType.None)
            {
                // Each non-empty category becomes one shape-list DrawData in dsvfq, built with the
                // category's point style. The map's mouse-interaction flag is passed negated.
                m_viewXY.m_map.qqgiu = categoryPoints;
                for (int categoryIndex = 0; categoryIndex < categoryCount; categoryIndex++)
                {
                    PointShapeStyle pointStyle = m_viewXY.m_map.m_cityOptions.m_listPopulationCategories[categoryIndex].m_pointStyle;
                    if (0 < categoryPoints[categoryIndex].Count)
                    {
                        DrawData shapeData = null;
                        m_rd.MakeShapeListDrawData(ref shapeData, categoryPoints[categoryIndex].ToArray(),
                         ExtensionsClass.xcxfr(pointStyle), !m_viewXY.m_map.m_bMouseInteraction, false, null, PointColoringTarget.Color);
                        dsvfq.Add(shapeData);
                    }
                }
            }
            // dsuza and dsuyz are swapped to dsuzj and dsuzi only while intensity grid and mesh
            // stencils are invalidated, then restored.
            int savedDsuza = dsuza;
            int savedDsuyz = dsuyz;
            dsuza = dsuzj;
            dsuyz = dsuzi;
            if (m_viewXY.m_listIntensityGridSeries != null && m_viewXY.m_listIntensityGridSeries.Count > 0)
            {
                int count = m_viewXY.m_listIntensityGridSeries.Count;
                for (int i = 0; i < count; i++)
                {
                    m_viewXY.m_listIntensityGridSeries[i].InvalidateStencil();
                }
            }
            if (m_viewXY.m_listIntensityMeshSeries != null && 0 < m_viewXY.m_listIntensityMeshSeries.Count)
            {
                int meshCount = m_viewXY.m_listIntensityMeshSeries.Count;
                for (int meshIndex = 0; meshIndex < meshCount; meshIndex++)
                {
                    m_viewXY.m_listIntensityMeshSeries[meshIndex].InvalidateStencil();
                }
            }
            dsuza = savedDsuza;
            dsuyz = savedDsuyz;
        }



        /// <summary>
        /// Builds cached line draw data in line.qqgie and appends line-name labels to the shared
        /// label lists. It returns null for an empty list, a PointLayer or a Hidden draw style, and
        /// otherwise returns every line passed in, including those that ended up without draw data.
        /// </summary>
        private Maps.Line[] PrepareMapLines(int layerIndex, Map map, AxisY axisY, float segmentTop, float segmentHeight, double xMin, double xMax, double yMin, double yMax, List<Line> lines, ref bool remeasure)
        {
            if (lines == null || lines.Count == 0 || map.qqgij[layerIndex] is Maps.PointLayer)
            {
                return null;
            }
            Maps.LineLayer lineLayer = map.qqgij[layerIndex] as Maps.LineLayer;
            Maps.RegionLayer regionLayer = map.qqgij[layerIndex] as Maps.RegionLayer;
            Map.DrawStyle lineDrawStyle = lineLayer != null ? lineLayer.m_lineDrawStyle : regionLayer.m_lineDrawStyle;
            MapLayer.LayerType layerType = map.qqgij[layerIndex].m_layerType;
            AxisX axisX = map.qqfpx;

            ViewAspectRatio aspectRatio = m_viewXY.m_zoomPanOptions.m_aspectRatio.m_aspectRatio;
            if (lineDrawStyle == Map.DrawStyle.Hidden)
            {
                return null;
            }
            // Every line is rebuilt when the view state is mphmu or mphmv, during a resize, under
            // GDI rendering, with AutoLatitude aspect ratio, or when map.qqgis is set.
            var rebuildAll = m_viewXY.ramsh == Views.View2D.ikwcy.mphmu ||
                m_viewXY.ramsh == Views.View2D.ikwcy.mphmv ||
                m_viewXY.m_bResizing ||
                m_renderOptions.m_renderOptionsViewXY.m_bGDIRendering ||
                m_bTriggerGDIRender ||
                aspectRatio == ViewAspectRatio.AutoLatitude ||
                map.qqgis;

            // Rescales label angles from axis units to screen pixels. Axis ranges 360x180 on an
            // 800x400 graph give angleScale 1, so angles are kept. The same axes on 800x800 give
            // 2, and 45 degrees becomes atan(2), about 63.4 degrees.
            double axisRatio = (axisX.m_dMaximum - axisX.m_dMinimum) / (axisY.m_dMaximum - axisY.m_dMinimum);
            double graphRatio = m_viewXY.qqfll.Width / (double)m_viewXY.qqfll.Height;
            double angleScale = axisRatio / graphRatio;
            //FULL COORDINATE SYSTEM (axises)
            float minX = (float)xMin;
            float maxY = (float)yMax;
            float maxX = (float)xMax;
            float minY = (float)yMin;

            int lineCount = lines.Count;
            for (int lineIndex = 0; lineIndex < lineCount; lineIndex++)
            {
                Line line = lines[lineIndex];
                // Besides the global triggers, a line is rebuilt when it has no cached draw data
                // or when qqgjv shows some parts were skipped last time.
                bool rebuildLine = rebuildAll || line.qqgie == null || line.qqgjv;
                if (rebuildLine)
                {
                    line.qqgie = null;
                }
                int partCount = line.qqgib.Length;
                List<PointFloat[]> screenParts = new List<PointFloat[]>(partCount);
                bool partsOutside = false;
                // Without a rebuild, the geometry is left cached, but labels are still produced
                // for every part.
                for (int partIndex = 0; partIndex < partCount; partIndex++)
                {
                    if (rebuildLine)
                    {
                        PointFloat[] points = line.qqgib[partIndex];
                        if (points == null || points.Length < 1)
                        {
                            continue;
                        }
                        PointFloat firstPoint = points[0];
                        //FULL coord coordinates here because point arrays cover entire earth in projection
                        if (minX <= firstPoint.X && firstPoint.X <= maxX && minY <= firstPoint.Y && firstPoint.Y <= maxY)
                        {
                        }
                        else if (!khrux(points, firstPoint, minX, maxY, maxX, minY))
                        {
                            partsOutside = true;
                            continue;
                        }
                        PointFloat[] screenPoints = m_viewXY.lfmyj(line.qqgib[partIndex],
                         segmentTop, segmentHeight, xMin, xMax, axisX, axisY);
                        screenParts.Add(screenPoints);
                    }

                    // The label style depends on layer type. Layer types other than Other, River
                    // and Road get no labels, and the continue moves straight to the next part.
                    SharedFont font = null;
                    ColorRD color = ColorRD.Black;
                    MapItemTitle title = null;
                    bool showTitle = true;
                    if (layerType == MapLayer.LayerType.Other)
                    {
                        title = map.m_otherOptions.m_itemNameTextStyle;
                    }
                    else if (layerType == MapLayer.LayerType.River)
                    {
                        title = map.m_riverOptions.m_itemNameTextStyle;
                    }
                    else if (layerType == MapLayer.LayerType.Road)
                    {
                        title = map.m_roadOptions.m_itemNameTextStyle;
                    }
                    else
                    {
                        continue;
                    }

                    if (title != null)
                    {
                        showTitle = title.m_bVisible;
                        font = title.qqfeg;
                        color = title.qqfef;
                    }
                    if (showTitle && line.Name != null && 0 < line.Name.Length)
                    {
                        PointFloat[] labelPoints = new PointFloat[]{line.qqgic[partIndex]};
                        PointFloat labelLocation = m_viewXY.lfmyj(labelPoints, segmentTop, segmentHeight, xMin, xMax, axisX, axisY)[0];
                        labelLocation.X = (int)labelLocation.X;
                        labelLocation.Y = (int)labelLocation.Y;
                        double angle = line.qqgid[partIndex];
                        // Angles of zero and odd multiples of 90 degrees are left as they are,
                        // since their tangent is zero or undefined. For example, 270 % 180 is 90,
                        // so 270 is kept.
                        if ((0 < angle && angle % 180 != 90) ||
                         (angle < 0 && angle % -180 != -90))
                        {
                            angle = MathRoutines.RadiansAsDegrees(Math.Atan(Math.Tan(MathRoutines.DegreesAsRadians(angle)) * angleScale));
                            // A reversed Y axis mirrors the angle by negating its sine, so 30
                            // degrees becomes -30.
                            if (map.qqfpy.m_bReversed)
                            {
                                double radians = MathRoutines.DegreesAsRadians(angle);
                                double cos = Math.Cos(radians);
                                angle = MathRoutines.RadiansAsDegrees(Math.Atan2(-Math.Sin(radians), cos));
                            }
                        }
                        BatchTextDrawItem textItem = new BatchTextDrawItem(line, null, line.m_strName, labelLocation, font, color, Alignment.Far, Alignment.Far, angle, ref line.qqghz);
                        // Once remeasure is true it stays true for the rest of this layer and
                        // flows back to the caller through the ref.
                        remeasure |= line.qqgia;
                        if (remeasure)
                        {
                            line.qqgia = false;
                            line.qqghz = dsvcm(textItem.m_strText, textItem.m_font);
                            textItem.m_rectFTextMeasured = line.qqghz;
                        }
                        line.qqghz.Location = new PointFloat(0, 0);
                        // The label rectangle is centred on the label point, with its offset
                        // truncated to whole pixels.
                        line.qqghz.Offset((int)(labelLocation.X - line.qqghz.Width / 2), (int)(labelLocation.Y - line.qqghz.Height / 2));

                        dsvfl.Add(textItem);
                        dsvfm.Add(line.qqghz);
                        dsvfn.Add(angle);
                        dsvfo.Add(title.m_shadow);
                        dsvfp.Add(layerIndex);
                    }
                }
                // Remembers whether any part was rejected, which forces a rebuild on the next
                // call.
                line.qqgjv = partsOutside;
                if (rebuildLine && 0 < screenParts.Count)
                {
                    // Draw data is created only for a rebuilt line with at least one accepted
                    // part, one DrawData per accepted part.
                    line.qqgie = new DrawData[screenParts.Count];
                    LineStyle lineStyle = null;
                    // The options style applies only when the layer's draw style is Options. The
                    // default case moves on to the next line without filling the new array.
                    switch (layerType)
                    {
                        case MapLayer.LayerType.Lake:
                            if (regionLayer.m_lineDrawStyle == Map.DrawStyle.Options)
                            {
                                lineStyle = map.m_lakeOptions.m_lineStyle;
                            }
                            break;
                        case MapLayer.LayerType.Land:
                            if (regionLayer.m_lineDrawStyle == Map.DrawStyle.Options)
                            {
                                lineStyle = map.m_landOptions.m_lineStyle;
                            }
                            break;
                        case MapLayer.LayerType.River:
                            if (lineLayer.m_lineDrawStyle == Map.DrawStyle.Options)
                            {
                                lineStyle = map.m_riverOptions.m_lineStyle;
                            }
                            break;
                        case MapLayer.LayerType.Road:
                            if (lineLayer.m_lineDrawStyle == Map.DrawStyle.Options)
                            {
                                lineStyle = map.m_roadOptions.m_lineStyle;
                            }
                            break;
                        case MapLayer.LayerType.Other:
                            if (lineLayer != null && lineLayer.m_lineDrawStyle == Map.DrawStyle.Options)
                            {
                                lineStyle = map.m_otherOptions.m_lineStyle;
                            }
                            else if (regionLayer != null && regionLayer.m_lineDrawStyle == Map.DrawStyle.Options)
                            {
                                lineStyle = map.m_otherOptions.m_lineStyle;
                            }
                            break;
                        default:
                            continue;
                    }
                    // Auto-adjust sets the coefficient to 18 divided by the larger axis range,
                    // clamped to 0.5..10. A range of 36 gives 0.5, a range of 360 gives 0.05 and
                    // is clamped to 0.5, and a range of 1 gives 18 and is clamped to 10.
                    float widthCoeff = lineLayer != null ? (float)lineLayer.m_dLineWidthCoeff : 1f;
                    if (lineLayer != null && lineLayer.m_bAutoAdjustLineWidth)
                    {
                        double range = xMax - xMin;
                        if (range < yMax - yMin)
                        {
                            range = yMax - yMin;
                        }
                        widthCoeff = 18 / (float)range;
                        if (widthCoeff < 0.5f)
                        {
                            widthCoeff = 0.5f;
                        }
                        else if (10f < widthCoeff)
                        {
                            widthCoeff = 10f;
                        }
                    }
                    if (lineDrawStyle == Map.DrawStyle.Individual)
                    {
                        lineStyle = line.m_lineStyle;
                    }
                    // The width comes from the line's own style times the coefficient: width 2
                    // with coefficient 0.5 gives 1, and zero width falls back to the coefficient.
                    // The result is capped at 10 and written into the chosen style only while draw
                    // data is built; the original width is then restored.
                    float originalWidth = (float)lineStyle.m_dWidth;
                    float width = (float)(line.m_lineStyle.m_dWidth * widthCoeff);
                    if (width == 0)
                    {
                        width = widthCoeff;
                    }
                    if (10f < width)
                    {
                        width = 10f;
                    }
                    lineStyle.m_dWidth = width;

                    int drawCount = screenParts.Count;
                    for (int drawIndex = 0; drawIndex < drawCount; drawIndex++)
                    {
                        line.qqgie[drawIndex] = m_rd.MakeLineDrawData(screenParts[drawIndex], false,
                         (float)lineStyle.m_dWidth, lineStyle.m_enumPattern, lineStyle.m_iPatternScale,
                         lineStyle.m_enumAntiAliasing, lineStyle.qqfef.ToArgb(), lineStyle.qqfeq, true, false);
                    }
                    lineStyle.m_dWidth = originalWidth;
                }
                else if (line.qqgie != null)
                {
                    // Cached draw data is not rebuilt but is passed to khruu together with
                    // map.qqgjh and map.qqgji.
                    khruu(line.qqgie, map.qqgjh, map.qqgji);
                }
            }
            return lines.ToArray();
        }
        #endregion
        #endregion
        #endregion
    }
}
