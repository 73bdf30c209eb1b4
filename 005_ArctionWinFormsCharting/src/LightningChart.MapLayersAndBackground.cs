/*
 * Draws the map part of the XY view through the renderer m_rd: background images placed by
 * longitude and latitude, map layers in priority order, the hovered region or line (qqgiz) with
 * its highlight, and batched map labels with optional overlap culling. It also draws the graph
 * background fill and the margin border. khrve walks the layers and passes each region to khrvg,
 * which builds a stencil from the region and its holes and fills through khrvl. khrvd redraws the
 * hovered item using the shared highlight fill dsuyt, whose color and gradient khrvg changes for a
 * while and then restores. Antialiasing, clip rectangle, stencil and sampler state are
 * renderer-wide settings, so each method sets what it needs and restores or resets several of them
 * afterwards.
 */
using System;
using System.Collections.Generic;

using Arction.RenderingEngine;
using Arction.WinForms.Charting.Axes;
using Arction.RenderingDefinitions;
using Arction.WinForms.Charting.Maps;

namespace Arction.WinForms.Charting
{
    public partial class LightningChart
    {
        #region map draw functions

        /// <summary>
        /// Redraws the item under the mouse on top of the already drawn layers. It first sets the
        /// highlight color in dsuyt.qqfef from the map's highlight mode. A region is then drawn
        /// through khrvg with highlighting enabled. A line is drawn by recoloring its vertices.
        /// With Highlight.None the color is left as it was.
        /// </summary>
        private void khrvd(Maps.Map map)
        {
            //* map highlighting begin
            if (map.qqgiz != null)
            {
                // Limits highlight drawing to the qqfll rectangle of the view. The previous clip
                // is not saved here.
                m_rd.SetClipRect(m_viewXY.qqfll);

                // A region gets filled and outlined through khrvg, while a line only needs its
                // draw data recolored.
                if(map.qqgiz is Maps.Region) 
                {
                    // region
                    if(map.m_mouseOverHighLight == Highlight.Blink)
                    {
                        // In blink mode the color comes from dsuyh, and the counter dsuyx advances
                        // once per highlighted draw; khrvi advances it again.
                        dsuyt.qqfef = dsuyh;
                        dsuyx++;
                    }
                    else if(map.m_mouseOverHighLight == Highlight.Simple)
                    {
                        // Simple mode uses the fixed color configured on the map.
                        dsuyt.qqfef = map.m_colorSimpleHighlight;
                    }

                    // draw region
                    khrvg(map, map.qqgja, false, map.qqgjc, true, map.qqgiz as Maps.Region);
                }
                else if(map.qqgiz is Maps.Line) 
                {
                    //line
                    if(map.m_mouseOverHighLight == Highlight.Blink)
                    {
                        dsuyt.qqfef = dsuyh;
                        dsuyx++;
                    }
                    else if(map.m_mouseOverHighLight == Highlight.Simple)
                    {
                        dsuyt.qqfef = map.m_colorSimpleHighlight;
                    }

                    // draw line
                    Maps.Line line = map.qqgiz as Maps.Line;
                    // The color is converted once to ARGB because the vertex recolor call takes an
                    // int.
                    int iHighlightColor = dsuyt.qqfef.ToArgb();
                    for(int i = 0, lengthLineDD = line.qqgie.Length; i < lengthLineDD; i++)
                    {
                        // Each draw-data piece of the line is recolored, drawn, and then set back
                        // to the color returned by the first call. The cached line geometry
                        // therefore keeps its normal color for the next frame.
                        int oldColor = m_rd.ChangeVerticeColors2D(line.qqgie[i], iHighlightColor);
                        m_rd.DrawWithDrawData(line.qqgie[i]);
                        m_rd.ChangeVerticeColors2D(line.qqgie[i], oldColor);
                    }
                }
            }
            //* end map highlighting
        }

        /// <summary>
        /// Draws the layers of the map whose positions in priority order run from firstLayer to
        /// lastLayer inclusive. Both bounds must lie within 0..qqgij.Length-1. Region items go
        /// through khrvg and line items are drawn directly. It does nothing when the range is
        /// empty, there is no view, or the view has no region data (qqflu).
        /// </summary>
        private void khrve(Map map, int firstLayer, int lastLayer)
        {
            if(lastLayer < firstLayer || m_viewXY == null)
                return;

            if (m_viewXY.qqflu == null)
                return;


            #region Sort maplayers according to priority


            // Builds indices so that position 0 holds the layer with the highest m_iPriority and
            // the last position the lowest. Each pass finds the lowest remaining priority, writes
            // the matching layers from the end backwards, and keeps only the higher priorities for
            // the next pass. Example: priorities [2,1,2] give lowest=1, so indices[2]=1; the next
            // pass has lowest=2, so indices[1]=0 and indices[0]=2. The result is [2,0,1].
            int iLayers = map.qqgij.Length;

            // copy priorities
            List<int> temp = new List<int>(iLayers);
            for (int i = 0; i < iLayers; i++)
            {
                if(map.qqgij[i] != null)
                    temp.Add(map.qqgij[i].m_iPriority);
            }

            // Write cursor that moves from the end of indices toward the front.
            int i2_ = iLayers - 1;
            int[] indices = new int[iLayers];
            while (0 < temp.Count)
            {
                // find lowest prio in remaining
                int lowest = int.MaxValue; // pretty high
                for (int i = 0; i < temp.Count; i++)
                {
                    if (temp[i] < lowest)
                        lowest = temp[i];
                }

                // temp is rebuilt below with only the priorities above the current lowest.
                // Duplicates are kept, which is harmless because only the minimum is used.
                temp.Clear();

                for (int i = 0; i < map.qqgij.Length; i++)
                {
                    if (map.qqgij[i] != null)
                    {
                        int prio = map.qqgij[i].m_iPriority;

                        // Layers that tie on priority are written in ascending array order into
                        // descending slots, so the earlier layer lands nearer the end.
                        if (prio == lowest)
                            indices[i2_--] = i;
                        else if (lowest < prio)
                            temp.Add(prio);
                    }
                }
            }



            #endregion

            // Positions are looked up through indices, so firstLayer and lastLayer refer to the
            // sorted order, not to array positions.
            for (int i = firstLayer; i <= lastLayer; i++)
            {
                int layer = indices[i];

                // check for null and visibility
                if (map.qqgij[layer] == null || !map.qqgij[layer].m_bVisible)
                    continue;

                Maps.MapLayer l = map.qqgij[layer];

                // region
                bool bFill = false;
                bool bDrawOutline = false;
                LineStyle ls = null;
                // information about region fillings and borders
                switch (l.m_layerType)
                {
                    case Maps.MapLayer.LayerType.Lake:
                        bFill = map.m_lakeOptions.m_bFillVisible;
                        bDrawOutline = map.m_lakeOptions.m_bShowLine;
                        ls = map.m_lakeOptions.m_lineStyle;
                        break;
                    case Maps.MapLayer.LayerType.Land:
                        bFill = map.m_landOptions.m_bFillVisible;
                        bDrawOutline = map.m_landOptions.m_bShowLine;
                        ls = map.m_landOptions.m_lineStyle;
                        break;
                    case Maps.MapLayer.LayerType.River:
                        bDrawOutline = (l as Maps.LineLayer).m_lineDrawStyle != Map.DrawStyle.None;
                        ls = map.m_riverOptions.m_lineStyle;
                        break;
                    case Maps.MapLayer.LayerType.Road:
                        bDrawOutline = (l as Maps.LineLayer).m_lineDrawStyle != Map.DrawStyle.None;
                        ls = map.m_roadOptions.m_lineStyle;
                        break;
                    case Maps.MapLayer.LayerType.Other:
                        bFill = map.m_otherOptions.m_bFillVisible;
                        bDrawOutline = map.m_otherOptions.m_bShowLine;
                        ls = map.m_otherOptions.m_lineStyle;
                        break;
                }
                // An Individual line draw style forces outlines on and clears the shared style, so
                // each item's own line style is used later.
                if (l is Maps.RegionLayer)
                {
                    Maps.RegionLayer rl = l as Maps.RegionLayer;
                    if (rl.m_lineDrawStyle == Map.DrawStyle.Individual)
                    {
                        ls = null;
                        bDrawOutline = true;
                    }
                }
                else if (l is Maps.LineLayer)
                {
                    Maps.LineLayer ll = l as Maps.LineLayer;
                    if (ll.m_lineDrawStyle == Map.DrawStyle.Individual)
                    {
                        ls = null;
                        bDrawOutline = true;
                    }
                }

                // region load data
                Maps.MapItem[] regions = m_viewXY.qqflu[layer];
                // Only the first item's type decides whether the layer's items are treated as
                // regions. Otherwise the layer falls through to line drawing.
                if(regions != null && regions.Length > 0 && regions[0] is Maps.Region)
                {
                    int iRegionCount = regions.Length;
                    for (int u = 0; u < iRegionCount; u++ )
                        khrvg(map, l, bFill, bDrawOutline, false, (regions[u]) as Maps.Region);
                }

                // lines load data
                else if (bDrawOutline)
                {
                    // A layer with no line data is skipped.
                    if (m_viewXY.qqflv == null || m_viewXY.qqflv[layer] == null)
                        continue;

                    Maps.Line[] lines = m_viewXY.qqflv[layer];
                    Maps.LineLayer ll = l as Maps.LineLayer;

                    if (lines != null)
                    {
                        // The current antialias state is saved so it can be restored after this
                        // layer's lines, whatever styles they switch to.
                        bool antiAliasing = m_rd.AntiAliasActive();


                        // ls is null for Individual style, so in that case antialiasing is set per
                        // line inside the loop instead.
                        if(ls != null)
                            m_rd.EnableAntiAlias(ls.m_enumAntiAliasing == LineAntialias.Normal);

                        // draw lines
                        int iLines = lines.Length;

                        for (int u = 0; u < iLines; u++)
                        {
                            Maps.Line line = lines[u];
                            if (line.qqgie != null)
                            {
                                if (ll.m_lineDrawStyle == Map.DrawStyle.Individual)
                                {
                                    ls = line.m_lineStyle;
                                    m_rd.EnableAntiAlias(ls.m_enumAntiAliasing == LineAntialias.Normal);
                                }

                                for (int idd = line.qqgie.Length, i2 = 0; i2 < idd; i2++)
                                {
                                    m_rd.DrawWithDrawData(line.qqgie[i2]);
                                }
                            }
                        }

                        // Restores the antialias state saved before the lines.
                        m_rd.EnableAntiAlias(antiAliasing);
                    }
                }

            }
        }

        /// <summary>
        /// Draws the map's visible background images, each stretched over its longitude/latitude
        /// box converted to screen coordinates. It returns early when the map, either map axis, or
        /// the background list is missing or empty.
        /// </summary>
        private void khrvf(Map map)
        {
            // no maps or no data, no need to draw
            if (map == null || map.qqfpx == null || map.qqfpy == null || map.m_listBackground == null || map.m_listBackground.Count < 1)
                return;

            AxisX axisX = map.qqfpx;
            // draw map background images
            for (int dd = map.m_listBackground.Count, i = 0; i < dd; i++)
            {
                MapBackground background = map.m_listBackground[i];
                // Entries that are hidden or have no image (qqgjr) are skipped.
                if (background == null || !background.m_bVisible || background.qqgjr == null)
                    continue;

                if (dsvfk)
                {
                    // When dsvfk is set, xcxem is given the texture id by ref and may replace it
                    // before the texture check below.
                    ExtensionsClass.xcxem(this, ref background.qqfdx);
                }
                // A texture id below zero or a disposed texture means the image has to be uploaded
                // again with its alpha.
                if (background.qqfdx < 0 || m_rd.IsTextureDisposed(background.qqfdx))
                {
                    background.qqfdx = m_rd.CreateTexture(background.qqgjr, background.m_iImageAlpha);
                }

                Arction.RenderingDefinitions.RectangleRD rect = new Arction.RenderingDefinitions.RectangleRD();

                // Longitudes map through the X axis and latitudes through the Y axis (qqfpy) to
                // screen coordinates.
                float fMinX = axisX.mhwpr(background.m_dLongitudeMin, false, null);
                float fMaxX = axisX.mhwpr(background.m_dLongitudeMax, false, null);
                float fMinY = map.qqfpy.egjfl(background.m_dLatitudeMin);
                float fMaxY = map.qqfpy.egjfl(background.m_dLatitudeMax);

                // sanity checks
                if (fMaxX < fMinX)
                {
                    float temp = fMinX;
                    fMinX = fMaxX;
                    fMaxX = temp;
                }
                if (fMaxY < fMinY)
                {
                    float temp = fMinY;
                    fMinY = fMaxY;
                    fMaxY = temp;
                }
                
                rect.Size = new SizeFloat(fMaxX - fMinX, fMaxY - fMinY);
                rect.Location = new PointFloat(fMinX, fMinY);

                // Location and size are truncated to whole pixels toward zero, for example 12.7→12
                // and -3.4→-3, so the texture lands on pixel boundaries.
                Arction.RenderingDefinitions.RectangleRD r2 = new Arction.RenderingDefinitions.RectangleRD((float) (int) rect.Location.X, (float) (int) rect.Location.Y, (float) (int) rect.Width, (float) (int) rect.Height);
                // With antialiasing on, linear filtering smooths the scaled image. This filter
                // state is not reset in this method.
                if (m_renderOptions.m_uiAntiAliasLevel != 0u)
                {
                    m_rd.SetSamplerState(0, SamplerState.MinFilter, TextureFilter.Linear);
                    m_rd.SetSamplerState(0, SamplerState.MagFilter, TextureFilter.Linear);
                }
                // dsvbb records whether the texture is still alive when it is drawn.
                dsvbb = !m_rd.IsTextureDisposed( background.qqfdx);
                // The axis reversal flags mirror the image so it follows reversed longitude or
                // latitude axes.
                m_rd.DrawTexture( background.qqfdx, (int) r2.Left, (int) r2.Top, (int) r2.Width, (int) r2.Height, map.qqfpx.m_bReversed, map.qqfpy.m_bReversed);
            }
        }

        /// <summary>
        /// Draws one region. Its fill is limited to the region's shape by a stencil drawn from
        /// qqgkd, with holes removed. An optional highlight is drawn over it, and then its border
        /// pieces (qqgka). Fill and border are handled independently, so either can be drawn alone.
        /// </summary>
        private void khrvg(Map map, MapLayer layer, bool fillRegion, bool drawBorder, bool drawHighlight, Maps.Region region)
        {
            // The fill part runs when filling is requested or the region is the hovered one, and
            // only if it has stencil geometry.
            if((fillRegion || (map.qqgiz != null && region == map.qqgiz)) && region.qqgkd != null)
            {
                // fill region
                Fill f = null;
                bool bAntialias = false;
                // fill region info
                switch(layer.m_layerType)
                {
                    case Maps.MapLayer.LayerType.Land:
                        f = map.m_landOptions.m_fill;
                        bAntialias = map.m_landOptions.m_bAntialiasFill;
                        break;
                    case Maps.MapLayer.LayerType.Lake:
                        f = map.m_lakeOptions.m_fill;
                        bAntialias = map.m_lakeOptions.m_bAntialiasFill;
                        break;
                    case Maps.MapLayer.LayerType.Other:
                        f = map.m_otherOptions.m_fill;
                        bAntialias = map.m_otherOptions.m_bAntialiasFill;
                        break;
                }

                m_rd.EnableAntiAlias(bAntialias);

                // The stencil is cleared to 0, then the region shape is written into it. Each hole
                // flagged true in qqgkc has its geometry from qqgkb cleared out again. The
                // rectangular fills that follow are drawn before DisableStencil, while this
                // stencil is set.
                m_rd.ClearStencil(dsvbm, 0);
                // The vertex data is marked dirty before being drawn as a stencil.
                region.qqgkd.MarkVertexDataDirty();
                m_rd.DrawDataAsStencil(region.qqgkd);

                if(region.qqgkc != null && region.qqgkc.Length > 0)
                {
                    // if holes is found in region then clearing them from the stencil
                    for(int i = 0; i < region.qqgkc.Length; i++)
                    {
                        if(region.qqgkc[i])
                        {
                            m_rd.ClearDataFromStencil(region.qqgkb[i]);
                        }
                    }
                }

                Maps.RegionLayer rl = layer as Maps.RegionLayer;

                // The fill rectangle is the region's drawn bounding box. The stencil trims it to
                // the actual outline.
                RectangleRD rect = new RectangleRD((float)region.DrawMinX, (float)region.DrawMinY, (float)(region.DrawMaxX - region.DrawMinX), (float)(region.DrawMaxY - region.DrawMinY));
                m_rd.EnableAntiAlias(bAntialias);

                // blink/simple highlight issues
                ColorRD oldColor = dsuyt.qqfef;
                GradientFill oldGradient = dsuyt.m_enumGradientFillType;

                dsuyt.m_enumGradientFillType = GradientFill.Solid;

                if (fillRegion)
                {
                    // correct fill used upon initial draw
                    if(rl.m_drawStyleRegion == Maps.Map.DrawStyle.Individual)
                    {
                        if(region.m_fillArea.qqfei != null)
                            region.m_fillArea.qqfei.MarkVertexDataDirty();
                        if (region.m_fillArea.qqfek != null)
                            region.m_fillArea.qqfek.MarkVertexDataDirty();
                        khrvl(rect, region.m_fillArea, false, RectangleRD.Empty);
                    }
                    else if(rl.m_drawStyleRegion == Maps.Map.DrawStyle.Options)
                    {
                        if(f.qqfei != null)
                            f.qqfei.MarkVertexDataDirty();
                        if (f.qqfek != null)
                            f.qqfek.MarkVertexDataDirty();
                        khrvl(rect, f, false, RectangleRD.Empty);
                    }
                }
                else
                {
                    // make color transparent (will draw bounded geo shapes, backgrounds, etc. under maps)
                    dsuyt.qqfef = ColorRD.FromArgb(128, dsuyt.qqfef);
                    dsuyt.m_enumGradientFillType = GradientFill.Solid;
                }

                // fill highlight
                if (dsuyt.qqfei != null)
                    dsuyt.qqfei.MarkVertexDataDirty();
                if (dsuyt.qqfek != null)
                    dsuyt.qqfek.MarkVertexDataDirty();
                // The highlight is drawn only for the hovered region, when highlighting is
                // enabled, and only when the caller asks for it (khrvd does; khrve does not).
                if (map.qqgiz == region && map.m_mouseOverHighLight != Highlight.None && drawHighlight)
                {
                    khrvl(rect, dsuyt, false, RectangleRD.Empty);
                }
                // cleanup
                if(!fillRegion)
                {
                    dsuyt.qqfef = oldColor;
                    dsuyt.m_enumGradientFillType = oldGradient;
                }

                m_rd.DisableStencil();
            }

            // The border part runs when requested and the region has border draw data.
            if(drawBorder && region.qqgka.Length > 0)
            {
                m_rd.DisableStencil();

                // region border
                if (!(layer is Maps.RegionLayer))
                    return;

                bool antiAliasing = false;
                if (layer is RegionLayer)
                {
                    RegionLayer rl = layer as RegionLayer;
                    // Options style takes antialiasing from the layer type's line style;
                    // Individual takes it from the region's own border style.
                    if (rl.m_lineDrawStyle == Map.DrawStyle.Options)
                    {
                        switch (layer.m_layerType)
                        {
                            case MapLayer.LayerType.Lake:
                                antiAliasing = map.m_lakeOptions.m_lineStyle.m_enumAntiAliasing == LineAntialias.Normal;
                                break;
                            case MapLayer.LayerType.Land:
                                antiAliasing = map.m_landOptions.m_lineStyle.m_enumAntiAliasing == LineAntialias.Normal;
                                break;
                            case MapLayer.LayerType.Other:
                                antiAliasing = map.m_otherOptions.m_lineStyle.m_enumAntiAliasing == LineAntialias.Normal;
                                break;
                        }
                    }
                    else if (rl.m_lineDrawStyle == Map.DrawStyle.Individual)
                    {
                        antiAliasing = region.m_lineStyleBorder.m_enumAntiAliasing == LineAntialias.Normal;
                    }
                }
                int iLength = region.qqgka.Length;

                // antialiasing
                m_rd.EnableAntiAlias(antiAliasing);

                // mouse moving over
                if(map.qqgiz == region && map.m_mouseOverHighLight != Highlight.None)
                {
                    int highLightColor = dsuyt.qqfef.ToArgb();

                    if (layer.m_layerType == MapLayer.LayerType.Lake)
                    {
                        highLightColor = map.m_lakeOptions.m_lineStyle.qqfef.ToArgb();
                    }
                    else if (layer.m_layerType == MapLayer.LayerType.Land)
                    {
                        highLightColor = map.m_landOptions.m_lineStyle.qqfef.ToArgb();
                    }
                    else if (layer.m_layerType == MapLayer.LayerType.Other)
                    {
                        highLightColor = map.m_otherOptions.m_lineStyle.qqfef.ToArgb();
                    }

                    for (int u = 0; u < iLength; u++)
                    {
                        int oldColor = m_rd.ChangeVerticeColors2D(region.qqgka[u], highLightColor);
                        m_rd.DrawWithDrawData(region.qqgka[u]);
                        // The original color is written back only if it differed, which avoids a
                        // second vertex update.
                        if (oldColor != highLightColor)
                            m_rd.ChangeVerticeColors2D(region.qqgka[u], oldColor);
                    }
                }
                else
                {
                    for (int u = 0; u < iLength; u++)
                    {
                        m_rd.DrawWithDrawData(region.qqgka[u]);
                    }

                }
            }
        }

        #endregion

        #region Custom draw callback functions by axis

        /// <summary>
        /// Per-axis draw callback. It draws the map labels only when called for the map's own X
        /// axis. It returns early when the map is off or a draw optimization is active, unless
        /// m_iRenderIntensitySeriesBeforeLayerIndex is set to something other than -1.
        /// </summary>
        private void khrvh(AxisX axisX)
        {
            Map m = m_viewXY.m_map;
            if (m != null)
            {
                if ((m.m_mapType == Map.MapType.Off || m.m_drawOptimization != Map.DrawOptimization.None) && m.m_iRenderIntensitySeriesBeforeLayerIndex == -1)
                    return;

                if (m.qqfpx == axisX)
                    khrvi(m);
            }
        }

        // batch map text draw
        private void khrvi(Map map)
        {
            bool bAntiAlias = m_rd.AntiAliasActive();
            m_rd.EnableAntiAlias(false);

            int iTotal;
            {
                iTotal = dsvfq.Count;
                for(int i = 0; i < iTotal; i++)
                {
                    m_rd.DrawWithDrawData(dsvfq[i]);
                }
            }

            // Antialiasing is turned back on for the labels only if it was on before.
            if (bAntiAlias)
                m_rd.EnableAntiAlias(true);
            int size = dsvfl.Count;
            if (!map.m_bOverlapLabels)
            {
                // The accepted label list (qqgjd) and shadow list (qqgje) are rebuilt only when
                // dsvfk is set; otherwise the lists from the last rebuild are drawn again. The
                // selection is greedy in list order: a label is kept only if sdayl reports no
                // conflict with any label kept earlier. Example: if B conflicts with A and C
                // conflicts only with B, then A and C are kept.
                if (dsvfk)
                {
                    map.qqgjd = new List<BatchTextDrawItem>(size);
                    // Capacity allows up to eight shadow items per label.
                    map.qqgje = new List<BatchTextDrawItem>(size * 8);
                    List<RectangleRD> boundsList = new List<RectangleRD>(size);
                    List<double> rotList = new List<double>(size);

                    int x = 0;
                    for (int i = 0; i < size; i++)
                    {
                        BatchTextDrawItem tdr = dsvfl[i];
                        RectangleRD bounds = dsvfm[i];
                        double rot = dsvfn[i];
                        int layerIndex = dsvfp[i];

                        MapLayer layer = map.qqgij[layerIndex];

                        // find
                        bool bFound = false;
                        // Only the x labels accepted so far are tested, so a rejected label never
                        // blocks a later one.
                        for (int j = 0; j < x; j++)
                        {
                            RectangleRD b2 = boundsList[j];
                            double r2 = rotList[j];

                            if (MathRoutines.sdayl(b2, r2, bounds, rot))
                            {
                                bFound = true;
                                break;
                            }
                        }

                        if (!bFound)
                        {
                            map.qqgjd.Add(tdr);
                            boundsList.Add(bounds);
                            rotList.Add(rot);

                            map.qqgje.AddRange(dsvfo[i].aqajm(tdr));
                            x++;
                        }
                    }
                }

                // The lists stay null until the first rebuild, so nothing is drawn before dsvfk
                // has been set once.
                if (map.qqgje != null)
                {
                    if (map.qqgje.Count > 0)
                    {
                        // Shadows are drawn before the labels so the text lands on top.
                        m_rd.DrawRotatedStringBatch(map.qqgje, false);
                    }

                    // draw visible
                    m_rd.DrawRotatedStringBatch(map.qqgjd, false);
                }
            }
            else
            {
                // With overlapping allowed, every label is drawn, again with all shadows first.
                List<BatchTextDrawItem> textShadows = new List<BatchTextDrawItem>(size * 8);
                for (int i = 0; i < size; i++)
                {
                    BatchTextDrawItem tdr = dsvfl[i];
                    RectangleRD bounds = dsvfm[i];
                    int layerIndex = dsvfp[i];

                    textShadows.AddRange(dsvfo[i].aqajm(tdr));
                }
                if (textShadows.Count > 0)
                    m_rd.DrawRotatedStringBatch(textShadows, false);

                m_rd.DrawRotatedStringBatch(dsvfl, false);
            }


            // A blinking highlight advances the dsuyx counter here as well as in khrvd.
            if (m_viewXY.m_map.m_mouseOverHighLight == Highlight.Blink && m_viewXY.m_map.qqgiz != null)
                dsuyx++;

            // Antialiasing is left off after the labels, whatever its earlier state.
            m_rd.EnableAntiAlias(false);
        }
        #endregion

        #region Draw callback features

        /// <summary>
        /// Fills the chart background rectangle qqflk with m_fillGraph, clipped to qqfll. Nothing
        /// is drawn when there is no view, no fill, or the fill style is None.
        /// </summary>
        private void khrvj()
        {
            if (m_viewXY != null)
            {
                RectangleRD cr = m_viewXY.qqflk;

                #region Draw fit ChartBackground
                if (m_viewXY.m_fillGraph != null && m_viewXY.m_fillGraph.m_enumStyle != RectFillStyle.None)
                {
                    khrvl(new RectangleRD(cr.X, cr.Y, cr.Width, cr.Height), m_viewXY.m_fillGraph, true, m_viewXY.qqfll);
                }
                #endregion
            }
        }

        /// <summary>
        /// Draws chart margin border
        /// </summary>
        private void khrvk()
        {
            // Nothing is drawn without a border object, or when its qtbme check returns false.
            if(m_viewXY.m_tbMarginBorder != null)
            {
                if (!m_viewXY.m_tbMarginBorder.qtbme())
                    return;

                // The points form four pairs: top, bottom, left and right edges. The right and
                // bottom coordinates are pulled in by one pixel so the line falls inside the
                // rectangle.
                float deltaModifier = 1f;
                PointFloat[] points = new PointFloat[]
                {
                    new PointFloat(m_viewXY.qqflk.Left, m_viewXY.qqflk.Top),
                    new PointFloat(m_viewXY.qqflk.Right - deltaModifier, m_viewXY.qqflk.Top),
                    new PointFloat(m_viewXY.qqflk.Left, m_viewXY.qqflk.Bottom - deltaModifier),
                    new PointFloat(m_viewXY.qqflk.Right, m_viewXY.qqflk.Bottom - deltaModifier),
                    new PointFloat(m_viewXY.qqflk.Left, m_viewXY.qqflk.Top),
                    new PointFloat(m_viewXY.qqflk.Left, m_viewXY.qqflk.Bottom - deltaModifier),
                    new PointFloat(m_viewXY.qqflk.Right - deltaModifier, m_viewXY.qqflk.Top),
                    new PointFloat(m_viewXY.qqflk.Right - deltaModifier, m_viewXY.qqflk.Bottom - deltaModifier)
                };

                // draw lines
                m_rd.EnableAntiAlias(false);
                // Draws one-pixel solid lines in the border color without antialiasing. The draw
                // data is created, drawn and disposed on every call.
                DrawData dd = m_rd.MakeLineDrawData(
                        points, true, 1f,
                        Arction.RenderingDefinitions.LinePattern.Solid, 1,
                        Arction.RenderingDefinitions.LineAntialias.None,
                        m_viewXY.m_tbMarginBorder.qqfij.ToArgb(),
                        LineJointMitering.None, true, false);
                m_rd.DrawWithDrawData(dd);
                DrawData.Dispose(dd);
            }


        }

        /// <summary>
        /// Fills rect using fill. The color or gradient is drawn through khrjs and any bitmap
        /// through a textured rectangle, in an order set by the style. When useClipping is true,
        /// each drawing step runs under clipRect and the previous clip is restored afterwards. It
        /// returns at once if there is no renderer, no fill, or the style is None.
        /// </summary>
        private void khrvl(RectangleRD rect, Fill fill, bool useClipping, RectangleRD clipRect)
        {
            if(m_rd == null || fill == null || fill.m_enumStyle == RectFillStyle.None)
                return;

            RectangleRD oldClip = RectangleRD.Empty;
            if(useClipping)
            {
                // get old clip
                oldClip = m_rd.GetClipRect();

                m_rd.SetClipRect(clipRect);
            }

            // Every style except ColorOverBitmap draws its color or gradient first; for plain
            // Bitmap the bitmap then covers it.
            if(fill.m_enumStyle != RectFillStyle.ColorOverBitmap)
                khrjs(rect, 0.0, fill, true, useClipping);

            if(useClipping)
            {
                m_rd.SetClipRect(oldClip);
            }


            // gradient + bitmap or simple bitmap
            if (fill.m_enumStyle == RectFillStyle.Bitmap || fill.m_enumStyle == RectFillStyle.ColorOverBitmap)
            {
                RectangleRD oldClip_ = RectangleRD.Empty;
                if (useClipping)
                {
                    // get old clip
                    oldClip_ = m_rd.GetClipRect();

                    m_rd.SetClipRect(clipRect);
                }

                // The bitmap texture is created lazily and recreated after disposal.
                if (fill.m_bitmapFill.qqfdx < 0 || m_rd.IsTextureDisposed(fill.m_bitmapFill.qqfdx))
                {
                    fill.m_bitmapFill.qqfdx = m_rd.CreateTexture(fill.m_bitmapFill.qqfdy, fill.m_bitmapFill.m_iImageAlpha);
                }

                // texture snapping
                RectangleRD rect_ = new RectangleRD((int)rect.Left, (int)rect.Top, (int)rect.Width, (int)rect.Height);
                // With antialiasing on, the fill's smoothing filter is used for this draw only and
                // reset to None afterwards.
                if (m_renderOptions.m_uiAntiAliasLevel > 0)
                {
                    m_rd.SetSamplerState(0, SamplerState.MinFilter, fill.m_bitmapSmoothingFilter);
                    m_rd.SetSamplerState(0, SamplerState.MagFilter, fill.m_bitmapSmoothingFilter);
                }

                // dsvbb holds the result of the textured draw, which is drawn with rotation 0.
                dsvbb = m_rd.DrawRotatedTexturedRect(rect_, rect, fill.m_bitmapFill.qqfdx, fill.m_bitmapFill.m_enumLayout, fill.m_bitmapFill.qqfdu, fill.m_bitmapFill.qqfdv, fill.m_bitmapFill.qqfdt, 0.0, 0f);

                if (m_renderOptions.m_uiAntiAliasLevel > 0)
                {
                    m_rd.SetSamplerState(0, SamplerState.MinFilter, TextureFilter.None);
                    m_rd.SetSamplerState(0, SamplerState.MagFilter, TextureFilter.None);
                }

                if(useClipping)
                {
                    m_rd.SetClipRect(oldClip_);
                }
            }

            // proper drawing order
            if (fill.m_enumStyle == RectFillStyle.ColorOverBitmap)
            {
                khrjs(rect, 0.0, fill, true, useClipping);
            }
        }
        #endregion
    }
}
