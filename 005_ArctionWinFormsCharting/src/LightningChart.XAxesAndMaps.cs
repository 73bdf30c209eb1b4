/*
 * Draws the XY view's X axes, clipped to each axis's grid segment, and the map content of the XY
 * view: tile layers, background images, priority-sorted vector layers, region fills and outlines,
 * city points and city labels, plus an attribution annotation for visible satellite or street tile
 * layers. Most drawing methods point the renderer's clip (dsvhe.oawks) at the view's graph area
 * qqfll before drawing. Tile and attribution drawing save the renderer's transform matrix and put
 * it back afterwards, reading it from avlbf or avlbe depending on the device type in dsvhd.fvyjy.
 * khrzq drives map drawing in a fixed order: background images, then every layer position through
 * khrzs, then cities through khrzv. khrzv reads label data held in the parallel lists dsvfl,
 * dsvfm, dsvfn and dsvfo, and caches the filtered labels and shadows on the map.
 */
using System.Collections.Generic;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using Arction.WinForms.Charting.Maps;
using RectangleD = Arction.RenderingDefinitions.RectangleRD;

namespace Arction.WinForms.Charting
{
    /// <summary>Chart control.</summary>
    public sealed partial class LightningChart : UserControl, IChartNode, IChartNodeInt
    {
        #region Static axis graph rendering.

        /// <summary>Renders the X axes.</summary>
        /// <param name="axisCount">Axis count</param>
        private void khrzj(int axisCount)
        {
            // Handles the first axisCount X axes in list order. An axis is clipped to its grid
            // segment only when that index is valid. It is then drawn once per interval, or once
            // over its whole range.
            for (int axisIndex = 0; axisIndex < axisCount; axisIndex++)
            {
                Axes.AxisX axis = this.m_viewXY.m_listXAxes[axisIndex];
                // A gridSegmentIndex outside [0, SegmentCount), for example -1, leaves the clip at
                // dsvhi and useGridSegments false, so no clip restore runs for this axis.
                int gridSegmentIndex = axis.m_iGridSegmentIndex;
                bool useGridSegments = false;

                // reset clip area
                this.dsvhe.oawks(this.dsvhi);
                if (gridSegmentIndex >= 0 && gridSegmentIndex < this.m_viewXY.qqflh.SegmentCount)
                {
                    // The rectangle from khrub is stored on the axis in qqgtj and gives the clip
                    // its left edge and width. The segment table gives the vertical extent; for
                    // example, a segment top of 40 and bottom of 240 gives a clip height of 200.
                    axis.qqgtj = this.khrub(axis);
                    RectangleD clipArea = new RectangleD(axis.qqgtj.Left, this.m_viewXY.qqflh.SegmentTops[gridSegmentIndex], axis.qqgtj.Width, this.m_viewXY.qqflh.SegmentBottoms[gridSegmentIndex] - this.m_viewXY.qqflh.SegmentTops[gridSegmentIndex]);
                    this.dsvhe.oawks(clipArea);

                    // grid segment found
                    useGridSegments = true;
                }
                // A non-empty interval list in qqgto.olkpl makes khsbb run once per interval with
                // that interval's acfog/acfoh bounds, and qqgtl records the current interval
                // index. Otherwise there is a single pass over m_dMinimum..m_dMaximum with qqgtl
                // set to 0 and a null interval.
                if (axis.qqgto.olkpl != null && 0 < axis.qqgto.olkpl.Count)
                {
                    for (int intervalIndex = 0; intervalIndex < axis.qqgto.olkpl.Count; intervalIndex++)
                    {
                        axis.qqgtl = intervalIndex;
                        this.khsbb(axis, 0, 1, axis.qqgto.olkpl[intervalIndex].acfog, axis.qqgto.olkpl[intervalIndex].acfoh, axisIndex, axis.qqgto.olkpl[intervalIndex]);
                    }
                }
                else
                {
                    axis.qqgtl = 0;
                    this.khsbb(axis, 0, 1, axis.m_dMinimum, axis.m_dMaximum, axisIndex, null);
                }

                // restore clip area
                if (useGridSegments)
                {
                    // The clip is set to Empty only when a segment clip was applied earlier in
                    // this iteration.
                    this.dsvhe.oawks(RectangleD.Empty);
                }
            }
        }

        #endregion

        /// <summary>
        /// Switches to another rendering device type. It optionally shows a message, calls
        /// khriq(null), calls oawjr on the current renderer and drops the reference, stores the new
        /// type in dsuyn, calls okttu(false) on the view, and then runs khriu and the title reset
        /// in khrzn. The old renderer is released before khriu runs.
        /// </summary>
        private void khrzk(eexem deviceType, bool showMessage)
        {
            if (showMessage)
            {
                this.khrlp(eexkz.snhnm(0xac2c));
            }

            this.khriq(null);
            this.dsvhe.oawjr();
            // Clearing the field after oawjr means the released renderer instance is no longer
            // referenced from here.
            this.dsvhe = null;
            this.dsuyn = deviceType;
            this.m_viewXY.okttu(false);
            this.khriu();
            this.khrzn();
        }

        // Makes clipArea as it should be for the split view.
        private RectangleD khrzl(RectangleD area)
        {
            // Only the size is scaled; the left and top stay as given. For example, when dsvbq is
            // set with dsvbr 0.5 and dsvbs 0.333, an 800 x 600 area becomes 400 x 199, because
            // (int) truncates 199.8.
            RectangleD clipArea = area;

            if (dsvbq)
            {
                clipArea.Width = (int)(area.Width * dsvbr);
                clipArea.Height = (int)(area.Height * dsvbs);
            }

            return clipArea;
        }

        //render annotations.
        private void khrzm(Axes.AxisX axis, double min, double max, int segmentIndex, int segmentCount, RectangleD clipArea, bool renderBehindAxes, bool behind, eexgc context = null)
        {
            // Layer-grouped labels from every annotation drawn in this call are collected here.
            // They are then drawn in one batch after the loop, so they come after all of these
            // annotations.
            System.Collections.Generic.List<Arction.RenderingDefinitions.BatchTextDrawItem> listLayeredLabels = new System.Collections.Generic.List<Arction.RenderingDefinitions.BatchTextDrawItem>();
            foreach (Annotations.AnnotationXY annotationXY in this.m_viewXY.m_listAnnotations)
            {
                if (annotationXY != null)
                {
                    // ylogk runs for every non-null annotation before the visibility and axis
                    // filter, so annotations that are hidden or belong to another axis are also
                    // updated.
                    annotationXY.ylogk(this.m_viewXY);
                }

                // The annotation must be visible, bound to this exact axis object by reference,
                // and have m_bBehind and m_bRenderBehindAxes equal to the requested flags. As a
                // result, each annotation is drawn only in the pass whose flags match its own.
                if (!annotationXY.m_bVisible || (object)annotationXY.qqffl != axis || annotationXY.m_bBehind != behind || annotationXY.m_bRenderBehindAxes != renderBehindAxes)
                {
                    continue;
                }
                // qqgyo is emptied before drawing so that, when layer grouping is on, only labels
                // from this draw are appended to the shared batch.
                annotationXY.qqgyo.Clear();
                // An Empty result from khsav adds nothing for this annotation, even with grouping
                // enabled.
                if (this.khsav(min, max, segmentIndex, segmentCount, clipArea, annotationXY, context) != RectangleD.Empty)
                {
                    if (annotationXY.m_bLayerGrouping)
                    {
                        listLayeredLabels.AddRange(annotationXY.qqgyo);
                    }
                }
            }
            // The batch call runs even when no annotation contributed labels and the list is
            // empty.
            this.dsvhe.oawkq(listLayeredLabels);
        }

        /// <summary>Resets some temporary helper objects.</summary>
        private void khrzn()
        {
            // Sets the title value qqfto to -1 on visible X and Y axes only; hidden axes keep
            // their current value. A null axis list is skipped.
            if (this.m_viewXY == null)
            {
                return;
            }

            if (this.m_viewXY.m_listXAxes != null)
            {
                foreach (Axes.AxisX axis in this.m_viewXY.m_listXAxes)
                {
                    if (!axis.m_bVisible)
                    {
                        continue;
                    }
                    axis.m_title.qqfto = -1.0f;
                }
            }
            if (this.m_viewXY.m_listYAxes != null)
            {
                foreach (Axes.AxisY axis in this.m_viewXY.m_listYAxes)
                {
                    if (!axis.m_bVisible)
                    {
                        continue;
                    }
                    axis.m_title.qqfto = -1.0f;
                }
            }
        }

        #region Background rendering

        /// <summary>
        /// Draws the tile layers whose m_bAboveVectorMap equals the argument, so a call with false
        /// and a call with true split the tiles into those below and those above the vector map. It
        /// clips to qqfll, saves the transform, clears it except on device type ovuwk, calls
        /// cbyvc(false) on each matching visible layer, and then restores the matrix and the
        /// original clip.
        /// </summary>
        private void khrzo(bool aboveVectorMap)
        {
            // Returns before touching the clip or the matrix when the view, the map or the tile
            // list is null.
            if (this.m_viewXY == null || this.m_viewXY.m_map == null || this.m_viewXY.m_map.m_listTileLayers == null) { return; }

            // Save original clip area.
            var originalClipArea = this.dsvhe.oawkr();

            this.dsvhe.oawks(this.m_viewXY.qqfll);

            // Save matrix.
            Matrix matrix;
            // Device type ovuwo keeps its matrix in avlbf.ogjpa; every other type uses
            // avlbe.Transform. The save and the restore use the same branch, so the matrix returns
            // to the holder it came from.
            if (this.dsvhd.fvyjy == eexem.ovuwo)
            {
                matrix = this.dsvhe.avlbf.ogjpa;
            }
            else
            {
                matrix = this.dsvhe.avlbe.Transform;
            }

            // Clear matrix.
            if (this.dsvhd.fvyjy != eexem.ovuwk)
            {
                if (this.dsvhd.fvyjy == eexem.ovuwo)
                {
                    this.dsvhe.avlbf.upjhr();
                }
                else
                {
                    this.dsvhe.avlbe.ResetTransform();
                }
            }

            // Input tiles to scene.
            foreach (var tLayer in this.m_viewXY.m_map.m_listTileLayers)
            {
                // Hidden layers and layers belonging to the other side of the vector map are
                // skipped.
                if (tLayer.m_bVisible && tLayer.m_bAboveVectorMap == aboveVectorMap)
                {
                    tLayer.cbyvc(false);
                }
            }

            // Restore matrix.
            if (this.dsvhd.fvyjy == eexem.ovuwo)
            {
                // The saved matrix is written back even on device type ovuwk, where it was never
                // cleared.
                this.dsvhe.avlbf.ogjpa = matrix;
            }
            else
            {
                this.dsvhe.avlbe.Transform = matrix;
            }

            // Restore original clip area.
            this.dsvhe.oawks(originalClipArea);            
        }        

        #endregion

        #region Azure attribution txt.
        // Shows the attribution text in the bottom right corner.
        private void khrzp()
        {
            // Save matrix.
            Matrix matrix = null;
            // Builds and draws the attribution annotation dsvgd when a visible satellite or street
            // tile layer exists. The transform is only saved here and restored at the end; it is
            // not cleared in between.
            if (this.dsvhd.fvyjy == eexem.ovuwo)
            {
                matrix = this.dsvhe.avlbf.ogjpa;
            }
            else
            {
                matrix = this.dsvhe.avlbe.Transform;
            }

            bool bIsAddAzure = false;
            bool bIsAddOpenStreet = false;

            if (this.m_viewXY != null && this.m_viewXY.m_map != null)
            {
                // Only visible tile layers count, so a hidden satellite or street layer adds no
                // attribution.
                if (this.m_viewXY.m_map.m_listTileLayers.Count > 0)
                {
                    foreach (Maps.TileLayer tLayer in this.m_viewXY.m_map.m_listTileLayers)
                    {
                        if (tLayer.m_bVisible)
                        {
                            if (tLayer.m_layerType == Maps.TileLayer.LayerType.Satellite)
                            {
                                bIsAddAzure = true;

                            }
                            else if (tLayer.m_layerType == Maps.TileLayer.LayerType.Street)
                            {
                                bIsAddOpenStreet = true;
                            }
                        }
                    }
                }                
            }
          

            // When neither layer type is visible, nothing is drawn and only the matrix restore
            // below runs.
            if (bIsAddAzure || bIsAddOpenStreet)
            {                
                string strAttribution = "";
                // Only the first element of the tuple from viwlv is used; it is appended after the
                // chosen prefix text.
                var dateUsed = this.m_viewXY.m_map.viwlv();

                string getLastUpdateDate = dateUsed.Item1;


                // There are three exclusive cases: satellite only, both types together, and street
                // only. Each uses its own prefix string.
                if (bIsAddAzure == true && bIsAddOpenStreet == false)
                {
                    strAttribution = eexkz.snhnm(0xac47) + getLastUpdateDate;
                }
                if (bIsAddOpenStreet == true)
                {
                    if(bIsAddAzure == true)
                    {
                        strAttribution = eexkz.snhnm(0xac77)+ getLastUpdateDate;
                    }
                    else
                    {
                        strAttribution = eexkz.snhnm(0xd39e) + getLastUpdateDate;
                    }
                }
                   

                this.dsvgd.m_strText = strAttribution;

                if (this.dsvgd != null)
                {
                    // The previous font object in abbod is disposed before a new one is built from
                    // qqfeg, so each call replaces the font rather than keeping old ones alive.
                    if (this.dsvgd.m_textStyle.abbod != null)
                    {
                        this.dsvgd.m_textStyle.abbod.Dispose();
                    }

                    this.dsvgd.m_textStyle.qqfeg = eexeb.gknja(eexea.rdakr);
                    this.dsvgd.m_textStyle.abbod = ExtensionsClass.xcxgd(this.dsvgd.m_textStyle.qqfeg, this.dsvgd.m_textStyle);

                    // Location and size are both in screen coordinates, so the placement computed
                    // below is in pixels and does not depend on any axis range.
                    this.dsvgd.m_locationCoordSystem = CoordinateSystem.ScreenCoordinates;
                    this.dsvgd.m_sizing = AnnotationXYSizing.ScreenCoordinates;
                    this.dsvgd.m_shadow.m_bVisible = false;
                    this.dsvgd.m_textStyle.qqfef = Arction.RenderingDefinitions.ColorRD.Black;
                    this.dsvgd.m_textStyle.m_shadow.m_style = TextShadowStyle.HighContrast;
                    this.dsvgd.m_textStyle.m_shadow.qqfgr = Arction.RenderingDefinitions.ColorRD.FromArgb(100, 255, 255, 255);
                    this.dsvgd.m_bAllowDragging = false;
                    this.dsvgd.m_fill.m_enumStyle = RectFillStyle.None;
                    this.dsvgd.m_bBorderVisible = false;

                    this.dsvgd.m_lineStyleArrow.qqfef = Arction.RenderingDefinitions.ColorRD.Transparent;

                    this.dsvgd.ylogk(this.m_viewXY);
                }

                // The measured text size plus 5 in each direction becomes the annotation's screen
                // size.
                var measuredSize = this.dsvcm(this.dsvgd.m_strText, this.dsvgd.m_textStyle.qqfeg);

                this.dsvgd.m_sizeScreenCoords = new Arction.WinForms.Charting.SizeDoubleXY(this.dsvgd, measuredSize.Width + 5, measuredSize.Height + 5);

                // The location is offset by half the size, inset 5 from the right and bottom
                // margins. X uses half of the padded width and Y uses half of the unpadded height.
                // Example: dsuza 800, right margin 20 and padded width 105 give 722.5; dsuyz 600,
                // bottom margin 40 and measured height 20 give 545.
                float fPosX = (float)(this.dsuza - this.m_viewXY.m_iMarginRight - (this.dsvgd.m_sizeScreenCoords.m_dWidth / 2) - 5);
                float fPosY = this.dsuyz - this.m_viewXY.m_iMarginBottom - (measuredSize.Height / 2) - 5;

                this.dsvgd.m_pnLocationScreenCoords = new PointDoubleXY(this.dsvgd, fPosX, fPosY);

                this.dsvgd.qqgxc[0] = true;
                // Drawn over its own axis's full range as segment 0 of 1, with an Empty clip
                // rectangle and no context.
                this.khsav(this.dsvgd.qqffl.m_dMinimum, this.dsvgd.qqffl.m_dMaximum, 0, 1, Arction.RenderingDefinitions.RectangleRD.Empty, this.dsvgd, null);
            }

            // Restore matrix.
            if (this.dsvhd.fvyjy == eexem.ovuwo)
            {
                this.dsvhe.avlbf.ogjpa = matrix;
            }
            else
            {
                this.dsvhe.avlbe.Transform = matrix;
            }
        }
        #endregion

        /// <summary>Renders the map from Map model data structure.</summary>
        private void khrzq()
        {
            // Returns when there is no view or no renderer, or when the layer array qqgij is null.
            // With an empty layer array, khrzs gets the range 0..-1 and returns immediately.
            if (this.m_viewXY == null || this.dsvhe == null)
            {
                return;
            }

            var map = this.m_viewXY.m_map;            
            if (map.qqgij == null)
            {
                return;
            }

            // Render background images.
            this.khrzr(map);

            // The clip is set to the graph area after the background images and before the layers.
            this.dsvhe.oawks(this.m_viewXY.qqfll);

            // Render map.
            this.khrzs(map, 0, map.qqgij.Length - 1);

            // Render cities.
            this.khrzv(map);
        }

        #region Map building functions
        /// <summary>Renders background images in Map.</summary>
        /// <param name="map">Map data structure.</param>
        private void khrzr(Map map)
        {
            // Longitude is converted through the map's X axis with ValueToCoord, and latitude
            // through the Y axis with egjfl, giving the image edges in screen coordinates.
            var axis = map.qqfpx;

            int bkgCount = map.m_listBackground.Count;
            for (int k = 0; k < bkgCount; k++)
            {
                MapBackground bkg = map.m_listBackground[k];
                if (bkg == null || !bkg.m_bVisible || bkg.m_image == null)
                {
                    continue;
                }

                float imgLeft = axis.ValueToCoord(bkg.m_dLongitudeMin, true), imgRight = axis.ValueToCoord(bkg.m_dLongitudeMax, true), imgTop = map.qqfpy.egjfl(bkg.m_dLatitudeMin), imgBottom = map.qqfpy.egjfl(bkg.m_dLatitudeMax);
                // The swap keeps imgTop as the larger coordinate so that the height imgTop -
                // imgBottom is not negative. Example: latitude min mapped to 100 and max to 400
                // gives top 400, bottom 100 and height 300.
                if (imgTop < imgBottom)
                {
                    var temp = imgTop;
                    imgTop = imgBottom;
                    imgBottom = temp;
                }
                // A focus of (0.5, 0.5) combined with the midpoint location centres the stretched
                // image between the four converted edges.
                var pointFocus = new Arction.RenderingDefinitions.PointFloat(0.5f, 0.5f);
                var locationCoordinates = new Arction.RenderingDefinitions.PointFloat((imgLeft + imgRight) / 2, (imgTop + imgBottom) / 2);
                var sizeCoords = new Arction.RenderingDefinitions.SizeFloat(imgRight - imgLeft, imgTop - imgBottom);
                var fill = new BitmapFill((IChartNode)null);                
                // The fill gets a clone of the background image, and both the fill and the clone
                // are disposed after drawing; bkg.m_image itself is not disposed here.
                System.Drawing.Image targetImage = bkg.m_image != null ? (System.Drawing.Image)bkg.m_image.Clone() : null;
                fill.m_enumLayout = BitmapFillLayout.Stretch;
                fill.qqfdt = Arction.RenderingDefinitions.ColorRD.White;
                fill.m_image = targetImage;
                this.dsvhe.oawks(this.m_viewXY.qqfll);
                this.dsvhe.oawlh(pointFocus, locationCoordinates, sizeCoords, fill, 0.0, 0);
                fill.Dispose();
                targetImage.Dispose();
            }
        }

        /// <summary>Renders map layers from Map model data structure.</summary>
        /// <param name="map">Map data structure.</param>
        /// <param name="firstStartIndexInclusive"></param>
        /// <param name="lastEndIndexInclusive"></param>
        private void khrzs(Map map, int firstStartIndexInclusive, int lastEndIndexInclusive)
        {
            // firstStartIndexInclusive and lastEndIndexInclusive are positions in the
            // priority-sorted order built below, not raw indices into qqgij.
            if (lastEndIndexInclusive < firstStartIndexInclusive)
            {
                return;
            }

            if (this.m_viewXY == null)
            {
                return;
            }
            // qqflu holds the prepared items per layer index; without it nothing is drawn.
            if (this.m_viewXY.qqflu == null)
            {
                return;
            }

            this.dsvhe.oawks(this.m_viewXY.qqfll);

            // Sort layers by priority.
            var layerCount = map.qqgij.Length;
            var iPriorities = new System.Collections.Generic.List<int>(layerCount);
            for (int i = 0; i < layerCount; i++)
            {
                if (map.qqgij[i] == null)
                    continue;
                iPriorities.Add(map.qqgij[i].m_iPriority);
            }

            // Each round finds the lowest remaining priority and writes the layers that have it
            // from the end of the array backward, so layers with smaller priority values are drawn
            // later, on top. Example: priorities [2, 0, 1] at indices 0, 1, 2 give the order [0,
            // 2, 1]. Among equal priorities, the higher layer index lands at the earlier position.
            int sortedLayerIndex = layerCount - 1;
            int[] vectorMapLayerIndicies = new int[layerCount];

            while (iPriorities.Count > 0)
            {
                // Get min priority.
                int minPriority = int.MaxValue;
                for (int p = 0; p < iPriorities.Count; p++)
                {
                    if (iPriorities[p] < minPriority)
                        minPriority = iPriorities[p];
                }

                // The list is rebuilt with only the priorities strictly above the current minimum.
                // The loop therefore ends once every priority has been placed.
                iPriorities.Clear();

                for (int n = 0; n < map.qqgij.Length; n++)
                {
                    if (map.qqgij[n] == null)
                        continue;
                    var p = map.qqgij[n].m_iPriority;
                    if (p == minPriority)
                    {
                        vectorMapLayerIndicies[sortedLayerIndex--] = n;
                    }
                    else if (p > minPriority)
                        iPriorities.Add(p);
                }
            }

            // Render map layers.
            for (int k = firstStartIndexInclusive; k <= lastEndIndexInclusive; k++)
            {
                int iLayerIndex = vectorMapLayerIndicies[k];

                // continue only if this is visible layer.
                if (map.qqgij[iLayerIndex] == null || !map.qqgij[iLayerIndex].m_bVisible)
                {
                    continue;
                }

                var layer = map.qqgij[iLayerIndex];
                // The fill flag, line flag and line style come from the map-wide options for the
                // layer type. River and Road layers never fill, and they show lines only when
                // their draw style is not None.
                bool bFillVisibility = false;
                bool bShowLines = false;
                LineStyle lineStyle = null;

                switch (layer.m_layerType)
                {
                    case MapLayer.LayerType.Lake:
                        bFillVisibility = map.m_lakeOptions.m_bFillVisible;
                        bShowLines = map.m_lakeOptions.m_bShowLine;
                        lineStyle = map.m_lakeOptions.m_lineStyle;
                        break;

                    case MapLayer.LayerType.Land:
                        bFillVisibility = map.m_landOptions.m_bFillVisible;
                        bShowLines = map.m_landOptions.m_bShowLine;
                        lineStyle = map.m_landOptions.m_lineStyle;
                        break;

                    case MapLayer.LayerType.River:
                        bShowLines = (layer as Maps.LineLayer).m_lineDrawStyle != Maps.Map.DrawStyle.None;
                        lineStyle = map.m_riverOptions.m_lineStyle;
                        break;

                    case MapLayer.LayerType.Road:
                        bShowLines = (layer as Maps.LineLayer).m_lineDrawStyle != Maps.Map.DrawStyle.None;
                        lineStyle = map.m_roadOptions.m_lineStyle;
                        break;

                    case MapLayer.LayerType.Other:
                        bFillVisibility = map.m_otherOptions.m_bFillVisible;
                        bShowLines = map.m_otherOptions.m_bShowLine;
                        lineStyle = map.m_otherOptions.m_lineStyle;
                        break;
                }

                // The Individual draw style drops the shared style and forces lines on, so each
                // item's own style is used instead.
                if (layer is Maps.RegionLayer)
                {
                    if ((layer as Maps.RegionLayer).m_lineDrawStyle == Maps.Map.DrawStyle.Individual)
                    {
                        lineStyle = null;
                        bShowLines = true;
                    }
                }
                else if (layer is Maps.LineLayer)
                {
                    if ((layer as Maps.LineLayer).m_lineDrawStyle == Maps.Map.DrawStyle.Individual)
                    {
                        lineStyle = null;
                        bShowLines = true;
                    }
                }

                // Get items.
                var items = this.m_viewXY.qqflu[iLayerIndex];
                // Only the first item is checked. If it is a Region, the whole layer is drawn
                // through khrzt; otherwise the layer is drawn as lines from qqflv.
                if (items != null && items.Length > 0 && items[0] is Maps.Region)
                {
                    int itemCount = items.Length;
                    for (int i = 0; i < itemCount; i++)
                    {
                        var item = items[i] as Maps.Region;
                        this.khrzt(map, layer, bFillVisibility, bShowLines, false, item);
                    }
                }
                else
                {
                    // Line map.
                    if (bShowLines && this.m_viewXY.qqflv != null && this.m_viewXY.qqflv[iLayerIndex] != null)
                    {
                        var lineItems = this.m_viewXY.qqflv[iLayerIndex];
                        var layerLine = layer as Maps.LineLayer;
                        if (lineItems != null)
                        {
                            int itemCount = lineItems.Length;
                            for (int i = 0; i < itemCount; i++)
                            {
                                var lineItem = lineItems[i];
                                // With the Individual style, lineStyle is the item's own style, so
                                // the temporary width change below also happens on that item's
                                // style.
                                if (layerLine.m_lineDrawStyle == Maps.Map.DrawStyle.Individual)
                                {
                                    lineStyle = lineItem.m_lineStyle;
                                }

                                // The multiplier starts as m_dLineWidthCoeff. With auto adjust it
                                // becomes 18 divided by the larger of the X and Y axis ranges,
                                // clamped to [0.5, 10]. Example: an X range of 360 gives 0.05,
                                // clamped to 0.5; a range of 3 gives 6; a range of 1 gives 18,
                                // clamped to 10.
                                double OverlayLineWidthMultiplier = layerLine.m_dLineWidthCoeff;
                                if (layerLine.m_bAutoAdjustLineWidth)
                                {
                                    var dMapYmax = map.qqfpy.m_dMaximum; // Axis Y.
                                    var dMapYmin = map.qqfpy.m_dMinimum;
                                    var dMapXrange = map.qqfpx.m_dMaximum - map.qqfpx.m_dMinimum;

                                    if (dMapXrange < (dMapYmax - dMapYmin))
                                    {
                                        dMapXrange = (dMapYmax - dMapYmin);
                                    }

                                    OverlayLineWidthMultiplier = 18.0 / dMapXrange;

                                    if (OverlayLineWidthMultiplier < 0.5)
                                    {
                                        OverlayLineWidthMultiplier = 0.5;
                                    }
                                    else if (OverlayLineWidthMultiplier > 10)
                                    {
                                        OverlayLineWidthMultiplier = 10;
                                    }
                                }

                                // The style's width is replaced only for this item and restored
                                // after its point series are drawn, so the configured width stays
                                // unchanged. The width used is the item width times the
                                // multiplier, the multiplier alone when the item width is 0, and
                                // at most 10. Example: width 2 with multiplier 6 gives 12, capped
                                // to 10.
                                var lineWidth = lineStyle.m_dWidth;
                                double dMulLineWidth = lineItem.m_lineStyle.m_dWidth * OverlayLineWidthMultiplier;
                                if (dMulLineWidth == 0)
                                {
                                    dMulLineWidth = OverlayLineWidthMultiplier;
                                }

                                if (dMulLineWidth > 10)
                                {
                                    dMulLineWidth = 10;
                                }
                                lineStyle.m_dWidth = dMulLineWidth;

                                float fLineTop, fLineHeight;
                                fLineTop = fLineHeight = 0;
                                // The Y axis graph segment top and height are passed to lfmyj,
                                // which is given each point series of the item together with both
                                // map axes.
                                map.qqfpy.GetGraphSegmentTopAndHeight(out fLineTop, out fLineHeight);

                                int pointCount = lineItem.qqgib.Length;
                                for (int n = 0; n < pointCount; n++)
                                {
                                    var pointSeries = this.m_viewXY.lfmyj(lineItem.qqgib[n], fLineTop, fLineHeight, map.qqfpx.m_dMinimum, map.qqfpx.m_dMaximum, map.qqfpx, map.qqfpy);
                                    // Each point series becomes its own line batch from oawki,
                                    // which is drawn at once with oawke.
                                    this.dsvhe.oawke(this.dsvhe.oawki(pointSeries, false, lineStyle, true), true);
                                }
                                lineStyle.m_dWidth = lineWidth;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Fills and outlines one region. Nothing is drawn when the region has no point series in
        /// qqgke. The fill comes from the type options for Lake, Land or Other when the region draw
        /// style is Options, and otherwise from the region's own m_fillArea. Device type ovuwo
        /// fills the paths directly with a brush; other types draw the border strips and paths
        /// first and then fill the region's bounding box.
        /// </summary>
        private void khrzt(Map map, MapLayer layer, bool fillVisible, bool showLines, bool reserved, Maps.Region region)
        {
            if (region.qqgke == null || region.qqgke.Count == 0)
            {
                return;
            }

            // Set clipping.
            this.dsvhe.oawks(this.m_viewXY.qqfll);

            // Get target segment.
            float fGraphAreaTop, fGraphAreaHeight;
            fGraphAreaTop = fGraphAreaHeight = 0;
            map.qqfpy.GetGraphSegmentTopAndHeight(out fGraphAreaTop, out fGraphAreaHeight);

            if (fillVisible)
            {
                Fill fill = null;
                switch (layer.m_layerType)
                {
                    case MapLayer.LayerType.Lake:
                        if ((layer as Maps.RegionLayer).m_drawStyleRegion == Maps.Map.DrawStyle.Options)
                        {
                            fill = map.m_lakeOptions.m_fill;
                        }
                        break;

                    case MapLayer.LayerType.Land:
                        if ((layer as Maps.RegionLayer).m_drawStyleRegion == Maps.Map.DrawStyle.Options)
                        {
                            fill = map.m_landOptions.m_fill;
                        }
                        break;

                    case MapLayer.LayerType.Other:
                        if ((layer as Maps.RegionLayer).m_drawStyleRegion == Maps.Map.DrawStyle.Options)
                        {
                            fill = map.m_otherOptions.m_fill;
                        }
                        break;
                }
                if (fill == null)
                {
                    fill = region.m_fillArea;
                }

                this.dsvhe.oawjy();

                // Extend region over canvas.
                float fLeft, fRight, fTop, fBottom;

                // Canvas bounds start as minus the dsuzs offsets and the control size dsuza x
                // dsuyz. When dsuyq is set, its paper size is used instead, with width and height
                // swapped in landscape; when it is not set, the left and top edges are the view
                // margins.
                fLeft = -this.dsuzs.Left; fTop = -this.dsuzs.Top;
           
                fRight = dsuza; fBottom = dsuyz;

                if (dsuyq != null)
                {
                    fRight = dsuyq.PaperSize.Width;
                    fBottom = dsuyq.PaperSize.Height;

                    if (dsuyq.Landscape)
                    {
                        float fSwap = fRight;
                        fRight = fBottom;
                        fBottom = fSwap;
                    }
                }
                else
                {                   
                    fLeft = this.m_viewXY.m_iMarginLeft; fTop = this.m_viewXY.m_iMarginTop;
                }

                // The four rectangles cover the strips between the canvas edges and the graph area
                // margins, each reaching one pixel past the margin into the graph area. Example:
                // with fTop -10 and a top margin of 30, rectTop has height 10 + 30 + 1 = 41.
                Arction.RenderingDefinitions.RectangleRD rectTop = new Arction.RenderingDefinitions.RectangleRD(fLeft, fTop, fRight, -fTop + this.m_viewXY.m_iMarginTop + 1);
                Arction.RenderingDefinitions.RectangleRD rectBottom = new Arction.RenderingDefinitions.RectangleRD(fLeft, dsuyz - m_viewXY.m_iMarginBottom - 1, fRight, fBottom + fTop - m_viewXY.m_iMarginBottom + 1);
                Arction.RenderingDefinitions.RectangleRD rectLeft = new Arction.RenderingDefinitions.RectangleRD(fLeft, fTop, -fLeft + this.m_viewXY.m_iMarginLeft + 1, fBottom);
                Arction.RenderingDefinitions.RectangleRD rectRight = new Arction.RenderingDefinitions.RectangleRD(dsuza - m_viewXY.m_iMarginRight - 1, fTop, fRight + fLeft - m_viewXY.m_iMarginRight + 1, fBottom);

                // This list starts with the four white border strips; paths whose qqgkc flag is
                // set are appended to it later, and all other paths go straight to oawjx.
                var liBatchRenders = new System.Collections.Generic.List<eexkt>();
                liBatchRenders.Add(this.dsvhe.oawko(rectTop, 0, Arction.RenderingDefinitions.ColorRD.White, Arction.RenderingDefinitions.ColorRD.White, 0));
                liBatchRenders.Add(this.dsvhe.oawko(rectBottom, 0, Arction.RenderingDefinitions.ColorRD.White, Arction.RenderingDefinitions.ColorRD.White, 0));
                liBatchRenders.Add(this.dsvhe.oawko(rectLeft, 0, Arction.RenderingDefinitions.ColorRD.White, Arction.RenderingDefinitions.ColorRD.White, 0));
                liBatchRenders.Add(this.dsvhe.oawko(rectRight, 0, Arction.RenderingDefinitions.ColorRD.White, Arction.RenderingDefinitions.ColorRD.White, 0));

                Fill blackening = new Fill((IChartNode)null);
                blackening.qqfef = Arction.RenderingDefinitions.ColorRD.White;
                blackening.m_enumStyle = RectFillStyle.ColorOnly;
                int itemCount = region.qqgke.Count;
                System.Collections.Generic.List<eexkt> liBatchItems = new System.Collections.Generic.List<eexkt>(itemCount);
                eexkt primPath = null;

                for (int i = 0; i < itemCount; i++)
                {
                    // khsbj builds one path per boundary point series, using the white blackening
                    // fill.
                    primPath = this.khsbj(region.qqgke[i], blackening);

                    // On device type ovuwo every path is also kept in liBatchItems for the brush
                    // fill below.
                    if (this.dsvhd.fvyjy == eexem.ovuwo)
                    {
                        liBatchItems.Add(primPath);
                    }

                    if (!region.qqgkc[i])
                    {
                        this.dsvhe.oawjx(primPath);
                    }
                    else
                    {                        
                        liBatchRenders.Add(primPath);                       
                    }
                }

                // Will be filled over whole canvas except the target region.
                        
                if (this.dsvhd.fvyjy == eexem.ovuwo)
                {
                    // A single SolidBrush in the region fill colour is made and assigned to the
                    // last path and to every collected path, and each path is then drawn.
                    this.dsvhe.oawjz();
                    System.Drawing.Brush whiteBrush = primPath.bywal = new System.Drawing.SolidBrush(region.m_fillArea.qqfef.ToWinFormsColor());

                    foreach (var primBatch in liBatchItems)
                    {
                        primBatch.bywal = whiteBrush;
                        this.dsvhe.oawke(primBatch, true);
                    }
                }
                else
                {
                    // Prepare reverse clipping.
                    int blackwhiteCount = liBatchRenders.Count;
                    // The border strips and the flagged paths are drawn through oawka before oawjz
                    // runs.
                    for (int i = 0; i < blackwhiteCount; i++)
                        this.dsvhe.oawka(liBatchRenders[i]);

                    this.dsvhe.oawjz();

                    // The fill covers the region's drawn bounding box. A zero or negative width or
                    // height skips both the fill and the following oawjy call.
                    Arction.RenderingDefinitions.RectangleRD boundary = new Arction.RenderingDefinitions.RectangleRD((float)region.DrawMinX, (float)region.DrawMinY, (float)(region.DrawMaxX - region.DrawMinX), (float)(region.DrawMaxY - region.DrawMinY));
                    if (boundary.Width > 0 && boundary.Height > 0)
                    {
                        this.khsbw(boundary, fill, false);

                        // Restore clipping.
                        this.dsvhe.oawjy();
                    }

                }
                // The temporary blackening fill is disposed and the clip is set back to the graph
                // area before the outline step.
                blackening.Dispose();

                // Restore clipping
                this.dsvhe.oawks(this.m_viewXY.qqfll);
            }

            // Render outline.
            bool smoothOutlines = false;
            LineStyle lineStyle = null;
            // khruw sets smoothOutlines and lineStyle through ref; without smooth outlines nothing
            // more is drawn here.
            this.khruw(map, region, layer, ref smoothOutlines, ref lineStyle);
            if (smoothOutlines)
            {
                // Layers that are not region layers end here and get no outline.
                if (!(layer is Maps.RegionLayer))
                {
                    // Not outlines.
                    return;
                }

                // Render smooth outline by converting region to Line series.
                int pointSeriesCount = region.qqgke.Count;
                // Each boundary point series is drawn as its own line batch with the style chosen
                // by khruw.
                for (int i = 0; i < pointSeriesCount; i++)
                {
                    // Make line series from boundary point series.
                    var boundaryPoints = region.qqgke[i];
                    var lineSeries = this.dsvhe.oawki(boundaryPoints, false, lineStyle, true);
                    this.dsvhe.oawke(lineSeries, true);
                }
            }

        }

        /// <summary>Renders list of cities.</summary>
        private void khrzu(Axes.AxisX axis)
        {
            // For user-defined maps or any draw optimization other than None, returns when
            // m_iRenderIntensitySeriesBeforeLayerIndex is -1. Otherwise cities are drawn only when
            // this axis is the map's X axis object, compared by reference.
            var map = this.m_viewXY.m_map;

            if (map.m_mapType == Maps.Map.MapType.UserDefined || map.m_drawOptimization != Maps.Map.DrawOptimization.None)
            {
                if (map.m_iRenderIntensitySeriesBeforeLayerIndex == -1)
                {
                    return;
                }
            }

            if ((object)map.qqfpx == (object)axis)
            {
                this.khrzv(map);
            }
        }

        private void khrzv(Map map)
        {
            this.dsvhe.oawks(this.m_viewXY.qqfll);

            // There is one point batch per population category, taken from the per-category point
            // lists in qqgiu and styled by that category's point style. A null qqgiu sets the
            // count to 0 so no points are drawn.
            int categoryCount = this.m_viewXY.m_map.m_cityOptions.m_listPopulationCategories.Count;

            // Skip render if no points or city options are not set.
            if (this.m_viewXY.m_map.qqgiu == null)
            {
                categoryCount = 0;
            }

            for (int k = 0; k < categoryCount; k++)
            {
                var pointBatch = this.dsvhe.oawkv(this.m_viewXY.m_map.qqgiu[k].ToArray(), ExtensionsClass.xcxfj(this.m_viewXY.m_map.m_cityOptions.m_listPopulationCategories[k].m_pointStyle), default(Arction.RenderingDefinitions.PointColoringTarget), null);
                this.dsvhe.oawke(pointBatch, true);
            }

            // dsvfl, dsvfm, dsvfn and dsvfo are read at the same index: label, text rectangle,
            // rotation angle and shadow source.
            int itemCount = this.dsvfl.Count;

            // Labels are filtered for overlap only when the dsvfk flag is set. When it is not set,
            // the label and shadow lists cached on the map in qqgjd and qqgje are drawn again as
            // they are.
            if (!map.m_bOverlapLabels)
            {
                if (this.dsvfk)
                {
                    map.qqgjd = new List<Arction.RenderingDefinitions.BatchTextDrawItem>(itemCount);
                    map.qqgje = new List<Arction.RenderingDefinitions.BatchTextDrawItem>(itemCount * 8);

                    List<RectangleD> liRectDone = new List<RectangleD>(itemCount);
                    List<double> liRotationAngleDone = new List<double>(itemCount);

                    int doneCount = 0;
                    // The filter is greedy and keeps labels in list order. A label is dropped when
                    // its rotated rectangle overlaps (sdayl) any label already kept. Example: if B
                    // overlaps A and C overlaps only B, then A is kept, B is dropped and C is
                    // kept.
                    for (int i = 0; i < itemCount; i++)
                    {
                        var listItem = this.dsvfl[i];
                        var rectTxt = this.dsvfm[i];
                        var rotationAngle = this.dsvfn[i];

                        // check text collisions to filter overlapped labels        
                        bool bOverlapsAnyAdded = false;
                        for (int n = 0; n < doneCount; n++)
                        {
                            var rectAdded = liRectDone[n];
                            var angleAdded = liRotationAngleDone[n];

                            if (MathRoutines.sdayl(rectAdded, angleAdded, rectTxt, rotationAngle) == true)
                            {
                                bOverlapsAnyAdded = true;
                                break;
                            }
                        }

                        if (bOverlapsAnyAdded == false)
                        {
                            map.qqgjd.Add(listItem);
                            liRectDone.Add(rectTxt);
                            liRotationAngleDone.Add(rotationAngle);

                            // Shadow items for a kept label come from its dsvfo entry and are
                            // added only for labels that pass the filter.
                            map.qqgje.AddRange(this.dsvfo[i].aqajm(listItem));

                            doneCount++;
                        }
                    }
                }

                // SHADOWS
                if (map.qqgje != null)
                {
                    if (map.qqgje.Count > 0)
                    {
                        this.dsvhe.oawkq(map.qqgje);
                    }

                    // LABELS
                    this.dsvhe.oawkq(map.qqgjd);
                }
            }
            else
            {
                // When overlap is allowed, every label's shadows and every label are drawn
                // unfiltered, and nothing is cached on the map.
                int cityLabelWithShadowsCount;
                cityLabelWithShadowsCount = itemCount * 8;

                System.Collections.Generic.List<Arction.RenderingDefinitions.BatchTextDrawItem> cityLabelWithShadows = new System.Collections.Generic.List<Arction.RenderingDefinitions.BatchTextDrawItem>(cityLabelWithShadowsCount);
                for (int i = 0; i < itemCount; i++)
                {
                    var listItem = this.dsvfl[i];

                    cityLabelWithShadows.AddRange(this.dsvfo[i].aqajm(listItem));
                }

                if (cityLabelWithShadows.Count > 0)
                {
                    this.dsvhe.oawkq(cityLabelWithShadows);
                }

                this.dsvhe.oawkq(this.dsvfl);
            }

        }
        #endregion
    }
}
