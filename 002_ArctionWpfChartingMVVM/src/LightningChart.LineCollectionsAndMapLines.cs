/*
 * Renders XY line collections and prepares map layers for drawing. DrawXYSeries walks the view's
 * line collections for one X axis. It clips each series to the graph area, or to its own Y axis
 * segment in stacked or segmented layouts, prepares it for the current rendering pass and draws
 * its fill (pass 0) or its line (pass 1), through a stencil mask when one is set. SRDMap rebuilds
 * map shapes when flagged. SRDViewMap, gated by rdxqo, clears the label lists rdxqp to rdxqv,
 * collects each visible layer's items, builds city labels and per-category point draw data, and
 * hands line items to CreateMapLineItems. Both map methods append each label to rdxqp, rdxqq,
 * rdxqr, rdxqs and rdxqt together, so one index refers to the same label in each list.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Markup;
using System.Windows.Interop;

using Arction.Wpf.ChartingMVVM;
using ArctionLib = Arction.Wpf.ChartingMVVM;
using Arction.RenderingEngine;
using Arction.RenderingDefinitions;
using Arction.Wpf.ChartingMVVM.Maps;
using Arction.Wpf.ChartingMVVM.Axes;
using Arction.Wpf.ChartingMVVM.LegendBoxes;
using Arction.Wpf.ChartingMVVM.Views;
using Arction.Wpf.ChartingMVVM.Views.ViewXY;
using Arction.Wpf.ChartingMVVM.SeriesXY;

namespace Arction.Wpf.ChartingMVVM
{
    #pragma warning disable 1591
    
    public sealed partial class LightningChart : ContentControl, System.Windows.IWeakEventListener, IChartNode, IChartNodeInt, IDisposable
    {

        /// <summary>
        /// Draws the line collections whose associated X axis is the given axis. fMinimumValue and
        /// fMaximumValue are the X range used both for preparation and for the no-data test.
        /// bDrawBehind picks only series whose m_bBehind matches, so the caller can draw behind and
        /// in-front series in separate calls.
        /// </summary>
        private void DrawXYSeries(AxisX axis, double fMinimumValue, double fMaximumValue, int iRenderingPass, RectangleRD rectMaxGraphDrawArea, bool bDrawBehind, bool bBatchXAxisLinesToStencil)
        {

            // A null collection list counts as empty, and the method then returns before touching
            // the renderer.
            var iListLineCollectionCount = (this.m_viewXY.m_listLineCollections != null) ? this.m_viewXY.m_listLineCollections.Count : 0;
            if (iListLineCollectionCount < 1)
                return;

            // Passed by ref to CacheGraphSegment_YCoords. Once any series sets it true, every
            // later series in this call is skipped by the check below.
            bool isMultiBatch = false;
            // Untouched copy of the incoming area. The per-series narrowing below starts again
            // from this copy each iteration, so one series' segment never shrinks the next series'
            // clip.
            var rectMaxGraphDrawArea_Updated = new RectangleRD(rectMaxGraphDrawArea.X, rectMaxGraphDrawArea.Y, rectMaxGraphDrawArea.Width, rectMaxGraphDrawArea.Height);
            // Layered is used when the view has no axis layout object. Only Stacked and Segmented
            // enable the per-segment clipping below.
            var layout = YAxesLayout.Layered;
            if (this.m_viewXY.m_axisLayout != null)
                layout = this.m_viewXY.m_axisLayout.m_YAxesLayout;

            for (int iYSeriesListIdx = 0; iYSeriesListIdx < iListLineCollectionCount; iYSeriesListIdx++)
            {
                var series = m_viewXY.m_listLineCollections[iYSeriesListIdx];
                // Skips null entries, hidden series and series on the other side of the
                // behind/in-front split.
                if (series == null || series.m_bBehind != bDrawBehind || !series.m_bVisible) continue;

                //Value might not be known, if AssignXAsis property was changed from the original
                series.SetOwner(m_viewXY);

                // A negative axis index leaves the series out silently. Indices that fail
                // IsValidXAxis or IsValidYAxis throw a ChartException instead.
                if (series.m_iAssignXAxisIndex < 0 || series.m_iAssignYAxisIndex < 0)
                    continue;
                if (!this.m_viewXY.IsValidXAxis(series))
                    throw new ChartException(this, MessageType.InvalidAxisIndexForSeries, "X Axis with index " + series.m_iAssignXAxisIndex + " does not exist.", false);
                if (!this.m_viewXY.IsValidYAxis(series))
                    throw new ChartException(this, MessageType.InvalidAxisIndexForSeries, "Y Axis with index " + series.m_iAssignYAxisIndex + " does not exist.", false);


                //Value might not be known, if AssignXAsis property was changed from the original
                if (series.m_associated_xAxis == null || series.m_associated_yAxis == null)
                    series.SetOwner(m_viewXY);


                // Only series bound to the axis being drawn are handled here; others wait for the
                // call made for their own X axis.
                if (series.m_associated_xAxis != axis || isMultiBatch)
                    continue;
                var axisY = series.m_associated_yAxis;
                if (axisY == null)
                    continue;

                //Get Y segment top, height
                series.CacheGraphSegment_YCoords(ref isMultiBatch);
                // Restores the full area before this series' segment is applied.
                rectMaxGraphDrawArea = rectMaxGraphDrawArea_Updated;
                axisY.GetGraphSegmentTopAndHeight(out float segmentTop, out float segmentHeight);


                // Example: a full area spanning Y 0..400 with a segment top of 100 and height 150
                // gives a clip rectangle spanning Y 100..250.
                if (series.m_bLimitYToStackSegment)
                {
                    if (layout == YAxesLayout.Stacked || layout == YAxesLayout.Segmented) //NOTE: If you add more layouts that share Y graph area, add them here
                    {
                        //Limit series data to its own axis graph segment
                        rectMaxGraphDrawArea = new RectangleRD(rectMaxGraphDrawArea_Updated.Left, segmentTop, rectMaxGraphDrawArea_Updated.Width, segmentHeight);
                        // Intersecting keeps the clip inside the original graph area, even if the
                        // segment reaches beyond it.
                        rectMaxGraphDrawArea.Intersect(rectMaxGraphDrawArea_Updated);
                    }
                }
                
                //Set graph clipping area
                this.m_rd.SetClipRect(rectMaxGraphDrawArea);

                // Blink highlighting updates the series' highlight state on every call and
                // increments rdxjz. Either branch leaves m_bIsHighlighted matching
                // IsHighlighted().
                if (series.IsHighlighted())
                {
                    if (series.m_mouseHighlight == Highlight.Blink)
                    {
                        series.UpdateMouseHighLite(iRenderingPass, false);
                        rdxjz++;
                    }
                    series.m_bIsHighlighted = true;
                }
                else //Normal
                {
                    series.m_bIsHighlighted = false;
                }




                //Automatically determine whether the series should be rendered (prepared) in this call, or not
                bool bPrepareThis = false;


                // On pass 0, batching X axis lines into the stencil forces preparation whenever
                // the axis has a non-negative stencil reference, whatever the series' own flags
                // say.
                if (bBatchXAxisLinesToStencil && iRenderingPass == 0 && 0 <= axis.m_iXAxisLinesStencilRef)
                {
                    //Prepare XAxis lines below all series, although no Y (grid) lines prepared
                    bPrepareThis = true;
                }
                
                // A series is prepared on pass 0 or on pass 1 only when its matching
                // render-after-axes flag is set (or preparation is forced), so a series is not
                // prepared on a pass it does not render after.
                if ((iRenderingPass == 0 && series.m_bRenderAfterAxesOnPass0) || bPrepareThis)
                {
                    series.PrepareBeforeRenderPass(fMinimumValue, fMaximumValue, iRenderingPass);
                }
                else if (iRenderingPass == 1 && series.m_bRenderAfterAxesOnPass1)
                {
                    series.PrepareBeforeRenderPass(fMinimumValue, fMaximumValue, iRenderingPass);
                }


                // When the cached statistics are invalid, bNoData stays false and the series is
                // drawn.
                bool bNoData = false;
                if (series.m_stat.StatDataValid)
                {
                    //Render whole dataset, when diplayed data-points span the Y axis segment size
                    bool bUpAndDown = series.m_bLimitYToStackSegment && (series.m_stat.VisibleYMax < axisY.m_dMinimum || series.m_stat.VisibleYMin > axisY.m_dMaximum);
                    // Example: visible X data spanning 2..5 against an X range of 10..20 gives
                    // VisibleXMax 5 < 10, so nothing is drawn. With segment limiting on, data
                    // lying wholly above or below the Y axis range is skipped as well.
                    if (series.m_stat.VisibleXMax < fMinimumValue || series.m_stat.VisibleXMin > fMaximumValue || bUpAndDown)
                    {
                        bNoData = true;
                    }
                }


                //Render
                if (!bNoData)
                {
                    // Remains null on passes other than 0 and 1, and when no fill or line draw
                    // data exists, in which case nothing is drawn.
                    DrawData dd = null;

                    // Pass 0 draws the first fill draw data of the first fill scale area that
                    // applies. When batching to the stencil, areas that do not apply to this X
                    // axis's stat index are passed over.
                    if (iRenderingPass == 0)
                    {
                        //Fill
                        if (series.m_fillStyleScaleAreas != null)
                        {
                            foreach (var fillScaleArea in series.m_fillStyleScaleAreas)
                            {
                                //Ignore invisible
                                if (bBatchXAxisLinesToStencil && !fillScaleArea.GetApplyToXAxisIndex(series.m_associated_xAxis.ViewPartPerStatIndex))
                                    continue;

                                dd = fillScaleArea.m_ddFill[0];
                                break;
                            }
                        }
                    }
                    //Line
                    else if (iRenderingPass == 1)
                    {
                        // Pass 1 uses the series' prepared line draw data.
                        if (series.m_ddLine != null)
                            dd = series.m_ddLine;
                    }


                    if (dd != null)
                    {
                        //Series specific line style Antialias
                        m_rd.EnableAntiAlias(series.m_lineStyle.m_enumAntiAliasing != AntiAliasing.None);

                        //User has enabled using stencil for series
                        if (series.m_dataMask != null)
                        {
                            // Masking sequence: clear the stencil, draw rdxqx into it, then clear
                            // the mask shape out of it. The mask draw data is built for this call
                            // and disposed at once. The stencil stays active for the draw below
                            // and is disabled right after it.
                            m_rd.ClearStencil(rdxmq, 0);
                            m_rd.DrawDataAsStencil(rdxqx);

                            DrawData ddMask = GetMaskStencilDrawData(series, fMinimumValue, fMaximumValue, segmentTop, segmentHeight);
                            m_rd.ClearDataFromStencil(ddMask);
                            DrawData.Dispose(ddMask);
                        }
                        else
                        {
                            // Without a data mask, any mask draw data kept on the series is
                            // dropped.
                            series.m_drawDataMask = null;
                        }



                        // Draws fill or line data under the clip rectangle and anti-aliasing set
                        // above.
                        m_rd.DrawWithDrawData(dd);

                        if (series.m_dataMask != null)
                        {
                            m_rd.DisableStencil();
                        }
                    }

                }
            }
        }


        /// <summary>
        /// Builds map draw data and paths once whenever m_bRealizeShape is set, then clears the
        /// flag so later calls do nothing until it is set again. Without a view it sets rdxqo and
        /// returns.
        /// </summary>
        private void SRDMap()
        {
            if (m_viewXY == null)
            {
                // Leaves rdxqo set, so the gate in SRDViewMap lets the next run through.
                rdxqo = true;
                return;
            }

            Map map = m_viewXY.m_map;
            if (map != null && map.m_bRealizeShape)
            {
                //Realize shape and colors, Region symbol fill positioning	//LCV110
                map.CreateDrawDatasAndPaths();
                // Cleared after building so the shape is realized only once per request.
                map.m_bRealizeShape = false;
            }
        }






        /// <summary>
        /// Rebuilds the per-layer map item arrays, the city and line label lists and the city point
        /// draw data, then invalidates intensity series stencils. It returns early without a view,
        /// without a map, with map type None, or while rdxqo is false.
        /// </summary>
        private void SRDViewMap()
        {
            if (m_viewXY == null)
            {
                // Leaves rdxqo set, as in SRDMap.
                rdxqo = true;
                return;
            }

            var map = m_viewXY.m_map;
            if (map != null)
                map.SetOwner(m_viewXY);

            // SetOwner runs before this check, so the map is bound to the view even when no
            // rebuild happens.
            if (map == null || map.m_mapType == Map.MapType.None || !rdxqo)
                return;
            
            //Clear
            this.m_viewXY.m_store_gvmia = null;
            map.m_store_MapItemCenterPoints = null;
            // The label draw item, shadow and draw data lists are disposed while being cleared;
            // the rectangle, angle, layer index and title lists are only cleared.
            ExtensionsClass.ClearAndDispose(rdxqp);
            rdxqq.Clear();
            rdxqr.Clear();
            ExtensionsClass.ClearAndDispose(rdxqs);
            rdxqt.Clear();
            ExtensionsClass.ClearAndDispose(rdxqu);
            rdxqv.Clear();

            //No axes, no map nor data
            var cAxesX = (this.m_viewXY.m_listXAxes != null) ? this.m_viewXY.m_listXAxes.Count : 0;
            var cAxesY = (this.m_viewXY.m_listYAxes != null) ? this.m_viewXY.m_listYAxes.Count : 0;
            // Needs at least one axis on each side and map axis indices inside range. Example:
            // with 2 X axes, an m_iXAxisIndex of 2 returns here.
            if (!(0 < cAxesX && 0 < cAxesY && cAxesX > map.m_iXAxisIndex && cAxesY > map.m_iYAxisIndex)) return;


            //Update parameters in Map Layers
            map.m_store_axisX = (this.m_viewXY.m_listXAxes != null) ? this.m_viewXY.m_listXAxes[map.m_iXAxisIndex] : null;
            map.m_store_axisY = (this.m_viewXY.m_listYAxes != null) ? this.m_viewXY.m_listYAxes[map.m_iYAxisIndex] : null;
            var axisY = map.m_store_axisY;
            // The Y axis segment top and height feed every world-to-screen conversion below.
            axisY.GetGraphSegmentTopAndHeight(out float areaTop, out float areaHeight);


            if (this.m_viewXY.m_interactionState != ArctionLib.Views.View2D.InteractionState.None)
            {
                // zPercent is called with true while any zoom, pan or other interaction is active.
                map.zPercent(true);
            }

            //Recreate arrow tips, when rendering is animated //DS280F
            if (0 <= map.m_store_iFlowMapPolygonArrowAnimationStartIndex)
            {
                // A non-negative start index means flow arrows are animating. The index is passed
                // by ref, so the call may change it.
                ExtensionsClass.RecreateFlowArrows(this, ref map.m_store_iFlowMapPolygonArrowAnimationStartIndex);
            }

            //Update properties to avoid repeated error checking in loop bodies
            map.m_dMaximumX = map.m_store_axisX.m_dMaximum;
            map.m_dMinimumX = map.m_store_axisX.m_dMinimum;
            map.m_dMinimumY = axisY.m_dMinimum;
            map.m_dMaximumY = axisY.m_dMaximum;
            var axisX = map.m_store_axisX;
            var minV = axisX.m_dMinimum;
            var maxV = axisX.m_dMaximum;
            var minV2 = axisY.m_dMinimum;
            var maxV2 = axisY.m_dMaximum;

            //Get new MapItem drawparameters
            var vmia = map.GetVisibleMapItems();
            // A null result leaves the stores cleared and skips stencil invalidation.
            if (vmia == null)
                return;

            var c = vmia.Length;
            // One slot per layer. Layers that are skipped keep null entries in these arrays.
            this.m_viewXY.m_store_gvmia = new MapItem[c][];
            this.m_viewXY.m_store_gvpia = new Line[c][];
            var vctcta = new City[c][];

            #region LayerRelated

            // One point list per city population category, filled with label positions and turned
            // into point-shape draw data after the layer loop.
            int cCatogry = map.m_cityOptions.m_listPopulationCategories.Count;
            var aStoreShapes = new List<PointFloat>[cCatogry];
            for (int i = 0; i < cCatogry; i++)
                aStoreShapes[i] = new List<PointFloat>(200);

            for (int iMapLayer = 0; iMapLayer < c; iMapLayer++)
            {

                //Layer and all its items are visible?
                if (vmia[iMapLayer] != null && map.m_store_vmi[iMapLayer].m_bVisible)
                {

                    // Starts true for each layer and is passed by ref to PrepareMapRegion and
                    // CreateMapLineItems. In CreateMapLineItems a true value forces each line
                    // title to be measured again.
                    bool isPreRender2 = true;

                    var cMapItems = vmia[iMapLayer].Length;
                    var vtrMapItem = new List<Region>(cMapItems);
                    var vctctMapItem = new List<City>(cMapItems);
                    var vlinectMapItem = new List<Line>(cMapItems);

                    for (int iMapItem = 0; iMapItem < cMapItems; iMapItem++)
                    {
                        var mi = vmia[iMapLayer][iMapItem];

                        // Regions are prepared right away, cities are collected unless the city
                        // type is NoCity, and lines are collected for CreateMapLineItems.
                        if (mi is Region)
                        {
                            this.PrepareMapRegion(iMapLayer, map, axisY, areaTop, areaHeight, minV, maxV, minV2, maxV2, vtrMapItem, ref isPreRender2, mi as Region);
                        }
                        else if (mi is City)
                        {
                            if (map.m_cityOptions.m_cityType != CityOptions.CityType.NoCity)
                            {
                                vctctMapItem.Add(mi as City);
                            }
                        }
                        else if (mi is Line)
                        {
                            vlinectMapItem.Add(mi as Line);
                        }
                    }

                    // Holds the regions PrepareMapRegion put into vtrMapItem for this layer.
                    this.m_viewXY.m_store_gvmia[iMapLayer] = vtrMapItem.ToArray();
                    // Null when the layer has no lines, is a point layer, or its line draw style
                    // is None.
                    this.m_viewXY.m_store_gvpia[iMapLayer] = CreateMapLineItems(iMapLayer, map, axisY, areaTop, areaHeight, minV, maxV, minV2, maxV2, vlinectMapItem, ref isPreRender2);

                    //Create cities to PointArray	//LCV110
                    if (map.m_cityOptions.m_cityType != CityOptions.CityType.NoCity && 0 < vctctMapItem.Count)
                    {
                        var cntCity = vctctMapItem.Count;

                        //Sort cities from largest to smallest	->	Makes auto collision simpler
                        vctctMapItem.Sort(map.CompareCitiesByPopulation);

                        //Format city locations to PointFloat[] (World coordinate space)
                        var pntflArrWorldGraph = new PointFloat[cntCity];
                        for (int i = 0; i < cntCity; i++)
                        {
                            pntflArrWorldGraph[i] = vctctMapItem[i].Location.GetPointFloat();
                        }
                        // All of this layer's city positions are converted in one call; index i
                        // matches the sorted city i.
                        var arrpntflViewSpace = this.m_viewXY.ConvertWorldPointsToScreen(pntflArrWorldGraph, areaTop, areaHeight, minV, maxV, axisX, axisY);

                        var listPopulationCategories = map.m_cityOptions.m_listPopulationCategories;
                        // Overwritten for each layer with cities, so it holds the sorted cities of
                        // the last such layer processed.
                        map.m_vctcta = vctctMapItem.ToArray();

                        for (int iCity = 0; iCity < cntCity; iCity++)
                        {
                            City city = vctctMapItem[iCity];

                            if (map.m_cityOptions.m_cityType == CityOptions.CityType.Major)
                            {
                                // With cities ordered largest first, the first city below the
                                // major-city threshold ends the loop. Example: threshold 1,000,000
                                // and populations 3M, 1.2M, 800k stops at 800k.
                                if (city.m_uiPopulation < map.m_cityOptions.m_uiMajorCityPopulation)
                                    break;
                            }

                            MapItemTitle it = null;
                            int iItInd;
                            // Scans from the last category down and takes the first whose
                            // MinPopulation does not exceed the city's population. Example:
                            // minimums 0, 100k, 1M and a population of 250k pick index 1. When
                            // none match, it stays null and the city gets no label and no point.
                            for (iItInd = listPopulationCategories.Count - 1; 0 <= iItInd; iItInd--)
                            {
                                if (listPopulationCategories[iItInd].MinPopulation <= city.Population)
                                {
                                    it = listPopulationCategories[iItInd].m_cityTitle;
                                    it.SetOwner(map.m_cityOptions.m_listPopulationCategories[iItInd]);
                                    break;
                                }
                            }

                            // The point shape is added only inside this block, so a hidden
                            // category title also hides the city marker.
                            if (it != null && it.m_bVisible)
                            {
                                //Location
                                float pntLocX = arrpntflViewSpace[iCity].X;
                                float pntLocY = arrpntflViewSpace[iCity].Y;

                                //Skip if out of graph boundaries
                                if (pntLocX < m_viewXY.m_rectGraphArea.Left || this.m_viewXY.m_rectGraphArea.Right < pntLocX
                                    || pntLocY < this.m_viewXY.m_rectGraphArea.Top || this.m_viewXY.m_rectGraphArea.Bottom < pntLocY)
                                    continue;
                                
                                //Creating batch text
                                var sharedFontMap = it.m_sharedFont;
                                var dtiMapTitle = new BatchTextDrawItem(city, it, city.m_strName, new PointFloat(pntLocX, pntLocY), sharedFontMap,
                                                                            it.m_colorRD, Alignment.Center, Alignment.Center, it.m_dAngle, ref city.m_rectFTextMeasured);
                                // Measured only once per city while m_bStoreMeasure is set. The
                                // size grows by the absolute shadow offsets for drop shadows and
                                // by 2 for high contrast. Example: 40x12 with offset (3,-2)
                                // becomes 43x14.
                                if (city.m_bStoreMeasure)
                                {
                                    city.m_bStoreMeasure = false;
                                    city.m_rectFTextMeasured = rdxnq(dtiMapTitle.m_strText, dtiMapTitle.m_font);
                                    if (it.m_shadow.m_style == TextShadowStyle.DropShadow)
                                        city.m_rectFTextMeasured.Size = new SizeFloat(city.m_rectFTextMeasured.Width + Math.Abs(it.m_shadow.m_offset.m_iX), city.m_rectFTextMeasured.Height + Math.Abs(it.m_shadow.m_offset.m_iY));
                                    else if (it.m_shadow.m_style == TextShadowStyle.HighContrast)
                                        city.m_rectFTextMeasured.Size = new SizeFloat(city.m_rectFTextMeasured.Width + 2f, city.m_rectFTextMeasured.Height + 2f);
                                    dtiMapTitle.m_rectFTextMeasured = city.m_rectFTextMeasured;
                                }

                                //Set
                                city.m_rectFTextMeasured.Location = new PointFloat(0, 0);
                                // Puts the rectangle centred horizontally with its bottom on the
                                // city point. Example: 40x14 at (100,200) gives left 80 and top
                                // 186.
                                city.m_rectFTextMeasured.Offset(pntLocX - city.m_rectFTextMeasured.Width / 2f, pntLocY - city.m_rectFTextMeasured.Height);
                                //Move here to not affect rectangle collision detection (below) too (DS290F)
                                dtiMapTitle.m_pnLocation.Y -= city.m_rectFTextMeasured.Height / 2f;

                                //BatchText
                                this.rdxqp.Add(dtiMapTitle);
                                this.rdxqq.Add(city.m_rectFTextMeasured);
                                this.rdxqr.Add(0d);
                                this.rdxqs.Add(it.m_shadow);
                                this.rdxqt.Add(iMapLayer);

                                //Store for PointShape renderin in next loop
                                aStoreShapes[iItInd].Add(new PointFloat((int)pntLocX, (int)pntLocY));
                                this.rdxqv.Add(it);
                            }
                        }

                        //Remember
                        vctcta[iMapLayer] = vctctMapItem.ToArray();
                    }
                }
            }

            //Make city draw data
            if (map.m_cityOptions.m_cityType != CityOptions.CityType.NoCity)
            {
                // All category lists are kept on the map, even empty ones. Draw data is made only
                // for non-empty categories, so an rdxqu index need not equal a category index.
                this.m_viewXY.m_map.m_store_pnticitycrds = aStoreShapes;
                for (int iCatog = 0; iCatog < cCatogry; iCatog++)
                {
                    var style = this.m_viewXY.m_map.m_cityOptions.m_listPopulationCategories[iCatog].m_pointStyle;
                    if (0 < aStoreShapes[iCatog].Count)
                    {
                        DrawData dd = null;
                        // The map's mouse interaction flag is passed negated.
                        this.m_rd.MakeShapeListDrawData(ref dd, aStoreShapes[iCatog].ToArray(), ExtensionsClass.ToShapeStyleRD(style), !this.m_viewXY.m_map.m_bMouseInteraction, false, null, PointColoringTarget.PointsAndPointersColor);
                        this.rdxqu.Add(dd);
                    }
                }
            }

            #endregion


            //Invalidate intensity series stencils, keeping the current draw item indices
            int iSavedKc = rdxkc;
            int iSavedKb = rdxkb;
            rdxkc = rdxkl;
            rdxkb = rdxkk;
            if (this.m_viewXY.m_listIntensityGridSeries != null && this.m_viewXY.m_listIntensityGridSeries.Count > 0)
            {
                int cGrid = this.m_viewXY.m_listIntensityGridSeries.Count;
                for (int iGrid = 0; iGrid < cGrid; iGrid++)
                    this.m_viewXY.m_listIntensityGridSeries[iGrid].InvalidateStencil();
            }
            if (this.m_viewXY.m_listIntensityMeshSeries != null && 0 < this.m_viewXY.m_listIntensityMeshSeries.Count)
            {
                int cMesh = this.m_viewXY.m_listIntensityMeshSeries.Count;
                for (int iMesh = 0; iMesh < cMesh; iMesh++)
                    this.m_viewXY.m_listIntensityMeshSeries[iMesh].InvalidateStencil();
            }
            rdxkc = iSavedKc;
            rdxkb = iSavedKb;
        }

        /// <summary>
        /// Builds or updates draw data for one layer's map lines and appends their name labels to
        /// the shared label lists. It returns null for no lines, a point layer or draw style None;
        /// otherwise it returns every line passed in, including lines whose paths were skipped.
        /// bPreRenderMapItemTitle is OR-ed with each line's m_bStoreMeasure, and once true it
        /// forces measuring of every later title in the layer.
        /// </summary>
        private Line[] CreateMapLineItems(int iMapLayer, Map map, AxisY axisY, float areaTop, float areaHeight, double minV, double maxV, double minV2, double maxV2, List<Line> gvpi, ref bool bPreRenderMapItemTitle)
        {

            if (gvpi == null || gvpi.Count == 0)
                return null;
            if (map.m_store_vmi[iMapLayer] is PointLayer)
                return null;

            LineLayer ll = map.m_store_vmi[iMapLayer] as LineLayer;
            RegionLayer rl = map.m_store_vmi[iMapLayer] as RegionLayer;
            // The draw style comes from the line layer when the layer is one, otherwise from the
            // region layer.
            Map.DrawStyle lineDrawStyle = ll != null ? ll.m_lineDrawStyle : rl.m_lineDrawStyle;
            MapLayer.LayerType layerType = map.m_store_vmi[iMapLayer].m_layerType;
            var axisX = map.m_store_axisX;
            var view = this.m_viewXY.m_zoomPanOptions.m_aspectRatio.m_aspectRatio;


            //Transform and pre render series to DrawData
            if (lineDrawStyle == Map.DrawStyle.None)
                return null;


            //Prerender?
            var bRender = (this.m_viewXY.m_interactionState == ArctionLib.Views.View2D.InteractionState.Zooming || this.m_viewXY.m_interactionState == ArctionLib.Views.View2D.InteractionState.Panning ||
                            this.m_viewXY.m_bResizing || m_renderOptions.m_renderOptionsViewXY.m_bGDIRendering || this.m_bTriggerGDIRender ||
                            view == ViewAspectRatio.AutoLatitude ||
                            map.m_store_bRecalcDrawData);


            //Ratio for correcting text angles to the axis scaling
            var resizeXAxis_new = (axisX.m_dMaximum - axisX.m_dMinimum) / (axisY.m_dMaximum - axisY.m_dMinimum);
            var graphArea = (double)this.m_viewXY.m_rectGraphArea.Width / (double)this.m_viewXY.m_rectGraphArea.Height;
            var resizeAngleRatio = resizeXAxis_new / graphArea;


            // World bounds of the view; fStartY is the Y maximum (top) and fFinY the Y minimum.
            var fStartX = (float)minV;
            var fStartY = (float)maxV2;
            var fFinX = (float)maxV;
            var fFinY = (float)minV2;


            //Iterate
            var cLines = gvpi.Count;
            for (int iLine = 0; iLine < cLines; iLine++)
            {
                var line = gvpi[iLine];

                // A line is rebuilt when a global rebuild applies, when it has no cached draw
                // data, or when some of its paths were skipped last time.
                var bPrerender = bRender || line.m_drawDataPerX == null || line.m_bPathsSkipped;
                if (bPrerender)
                {
                    line.m_drawDataPerX = null;
                }

                var cPath = line.m_store_pthfl.Length;

                // Only paths kept below are added, so the draw data array built later has one
                // entry per kept path.
                var vpnts = new List<PointFloat[]>(cPath);
                bool bMapItemTitleAdd = false;
                for (int iPath = 0; iPath < cPath; iPath++)
                {

                    PointFloat[] pntflMapLine = null;
                    SharedFont font = null;
                    ColorRD fontColor = ColorRD.Black;
                    MapItemTitle it = null;
                    bool isEnabled = true;

                    if (bPrerender)
                    {
                        pntflMapLine = line.m_store_pthfl[iPath];

                        if (pntflMapLine == null || pntflMapLine.Length < 1)
                            continue;

                        var startAt = pntflMapLine[0];

                        // A path is kept when its first point lies in the axis rectangle or
                        // IsPathInsideArea accepts it. A skipped path also gets no title, and it
                        // sets the flag that forces this line to rebuild next time.
                        if (!(fStartX <= startAt.X && startAt.X <= fFinX && fFinY <= startAt.Y && startAt.Y <= fStartY)
                            && !this.IsPathInsideArea(pntflMapLine, startAt, fStartX, fStartY, fFinX, fFinY)
                            )
                        {
                            bMapItemTitleAdd = true;
                            continue; //Skip line
                        }
                        else //Render normally
                        {
                            //Do not modify original world coordinates data
                            var pointsArray = this.m_viewXY.ConvertWorldPointsToScreen(line.m_store_pthfl[iPath], areaTop, areaHeight, minV, maxV, axisX, axisY);
                            vpnts.Add(pointsArray);
                        }
                    }

                    // Only Other, River and Road lines get titles; lines of other layer types go
                    // on to the next path.
                    if (layerType == MapLayer.LayerType.Other)
                        it = map.m_otherOptions.m_itemNameTextStyle;
                    else if (layerType == MapLayer.LayerType.River)
                        it = map.m_riverOptions.m_itemNameTextStyle;
                    else if (layerType == MapLayer.LayerType.Road)
                        it = map.m_roadOptions.m_itemNameTextStyle;
                    else
                        continue;

                    if (it != null)
                    {
                        isEnabled = it.m_bVisible;
                        font = it.m_sharedFont;
                        fontColor = it.m_colorRD;
                    }

                    //Draw MapItemTitle
                    if (isEnabled && line.Name != null && 0 < line.Name.Length)
                    {
                        var ltln = new PointFloat[] { line.m_store_pnt[iPath] };
                        var pntFLayout = this.m_viewXY.ConvertWorldPointsToScreen(ltln, areaTop, areaHeight, minV, maxV, axisX, axisY)[0];
                        pntFLayout.X = (int)pntFLayout.X;
                        pntFLayout.Y = (int)pntFLayout.Y;

                        double lineTextAngle = line.m_store_anglevl[iPath];

                        // Angles whose remainder by 180 is 90 (vertical text) and zero are left as
                        // they are. The others have their tangent scaled by resizeAngleRatio.
                        // Example: 45 degrees with ratio 2 gives atan(2), about 63.4 degrees.
                        if ((lineTextAngle > 0 && (lineTextAngle % 180.0 != 90.0)) || (lineTextAngle < 0 && (lineTextAngle % -180.0 != -90.0)))
                        {
                            lineTextAngle = MathRoutines.RadiansAsDegrees(Math.Atan(Math.Tan(MathRoutines.DegreesAsRadians(lineTextAngle)) * resizeAngleRatio));

                            // A reversed Y axis negates the sine, mirroring the angle; 63.4
                            // becomes -63.4.
                            if (map.m_store_axisY.m_bReversed)
                            {
                                var cosComp = Math.Cos(MathRoutines.DegreesAsRadians(lineTextAngle));
                                var reversedRadian = Math.Atan2(-Math.Sin(MathRoutines.DegreesAsRadians(lineTextAngle)), cosComp);
                                lineTextAngle = MathRoutines.RadiansAsDegrees(reversedRadian);
                            }
                        }

                        var dti = new BatchTextDrawItem(line, null, line.m_strName, pntFLayout, font, fontColor, Alignment.Center, Alignment.Center,
                            lineTextAngle, ref line.m_rectFTextMeasured);

                        // Once set, the flag stays true for this and every later title in the
                        // layer.
                        bPreRenderMapItemTitle |= line.m_bStoreMeasure;
                        if (bPreRenderMapItemTitle)
                        {
                            line.m_bStoreMeasure = false;
                            line.m_rectFTextMeasured = rdxnq(dti.m_strText, dti.m_font);
                            dti.m_rectFTextMeasured = line.m_rectFTextMeasured;
                        }

                        // Centres the measured rectangle on the label point, cut to whole pixels.
                        line.m_rectFTextMeasured.Location = new PointFloat(0, 0);
                        line.m_rectFTextMeasured.Offset((int)(pntFLayout.X - line.m_rectFTextMeasured.Width / 2),
                            (int)(pntFLayout.Y - line.m_rectFTextMeasured.Height / 2));

                        // Line labels go into the same parallel lists as city labels, with their
                        // adjusted angle.
                        this.rdxqp.Add(dti);
                        this.rdxqq.Add(line.m_rectFTextMeasured);
                        this.rdxqr.Add(lineTextAngle);
                        this.rdxqs.Add(it.m_shadow);
                        this.rdxqt.Add(iMapLayer);
                    }
                }

                //Remember for next repaint
                line.m_bPathsSkipped = bMapItemTitleAdd;

                // Draw data is built only after a rebuild that kept at least one path.
                if (bPrerender && 0 < vpnts.Count)
                {
                    //Make draw data
                    line.m_drawDataPerX = new DrawData[vpnts.Count];

                    LineStyle ls = null;

                    // With the Options draw style the line style comes from the layer type's
                    // options. A type not listed moves on to the next line and leaves the new
                    // array empty of draw data.
                    switch (layerType)
                    {
                        case MapLayer.LayerType.Lake:
                            if (rl.m_lineDrawStyle == Map.DrawStyle.Options)
                            {
                                ls = map.m_lakeOptions.m_lineStyle;
                            }
                            break;
                        case MapLayer.LayerType.Land:
                            if (rl.m_lineDrawStyle == Map.DrawStyle.Options)
                            {
                                ls = map.m_landOptions.m_lineStyle;
                            }
                            break;
                        case MapLayer.LayerType.River:
                            if (ll.m_lineDrawStyle == Map.DrawStyle.Options)
                            {
                                ls = map.m_riverOptions.m_lineStyle;
                            }
                            break;
                        case MapLayer.LayerType.Road:
                            if (ll.m_lineDrawStyle == Map.DrawStyle.Options)
                            {
                                ls = map.m_roadOptions.m_lineStyle;
                            }
                            break;
                        case MapLayer.LayerType.Other:
                            if (ll != null && ll.m_lineDrawStyle == Map.DrawStyle.Options)
                            {
                                ls = map.m_otherOptions.m_lineStyle;
                            }
                            else if (rl != null && rl.m_lineDrawStyle == Map.DrawStyle.Options)
                            {
                                ls = map.m_otherOptions.m_lineStyle;
                            }
                            break;
                        default:
                            continue;
                    }

                    // The layer coefficient is used, or 1 for region layers. Auto-adjust uses 18
                    // divided by the larger axis span, clamped to 0.5..10. Example: span 360 gives
                    // 0.05, raised to 0.5; span 3 gives 6.
                    float areaCoeff = ll != null ? (float)ll.m_dLineWidthCoeff : 1f;
                    if (ll != null && ll.m_bAutoAdjustLineWidth)
                    {
                        var x = maxV - minV;
                        if (x < maxV2 - minV2)
                            x = maxV2 - minV2;
                        areaCoeff = 18f / (float)x;			//x is area
                        if (areaCoeff < 0.5f)
                            areaCoeff = 0.5f;
                        else if (10f < areaCoeff)
                            areaCoeff = 10;
                    }

                    // Individual draw style uses the line's own style instead of the shared
                    // options style.
                    if (lineDrawStyle == Map.DrawStyle.Individual) ls = line.m_lineStyle;

                    // The chosen style's width is overwritten below only while draw data is made
                    // and restored afterwards, so shared option styles keep their set width.
                    var width = (float)ls.m_dWidth;	//Remember original

                    //Line width limiter
                    var yfptbr = (float)(line.m_lineStyle.m_dWidth * areaCoeff);
                    if (yfptbr == 0) yfptbr = areaCoeff;
                    if (10f < yfptbr) yfptbr = 10f;
                    ls.m_dWidth = yfptbr;

                    //Store
                    var c = vpnts.Count;
                    for (int iDrawData = 0; iDrawData < c; iDrawData++)
                    {
                        // One draw data per kept path, using the temporarily adjusted width.
                        line.m_drawDataPerX[iDrawData] = m_rd.MakeLineDrawData(vpnts[iDrawData], false, (float)ls.m_dWidth, ls.m_enumPattern, ls.m_iPatternScale,
                            ls.m_enumAntiAliasing, ls.m_colorRD.ToArgb(), ls.m_renderParameter, true, false);
                    }

                    ls.m_dWidth = width;
                }
                else if (line.m_drawDataPerX != null)
                {
                    // Without a rebuild, cached draw data is moved from the previous axis ranges
                    // to the current ones.
                    this.TransformLineDrawData(line.m_drawDataPerX, map.m_previousAxisX, map.m_previousAxisY);
                }

            }
            // Every line passed in is returned, including those with skipped paths or no draw
            // data.
            return gvpi.ToArray(); //Required fo Nodes and Clear when render mode changes
        }
    }
    #pragma warning restore 1591
}
