/*
 * Renders 3D chart pieces: titles drawn in screen space, mouse-highlighted materials, surface
 * fade-away shader values, bar placement for each grouping mode, wireframe-style tests and the
 * whole 3D pie view. Pie rendering runs RenderPie3D, then RenderPieSlices, which calls
 * RenderSeriesTitle3D for each visible slice title. Bar layout runs ArrangeBarSeries3D, which
 * takes groups from CreateBarStackingAndGroupingItems and writes position and stacking offsets
 * back into each BarSeriesValue3D. All of these methods change state on the shared m_rd renderer,
 * so each one leaves the depth-buffer, lighting and transform settings in the state the next step
 * expects.
 */
namespace Arction.WinForms.Charting
{
    using Arction.RenderingDefinitions;
    using Arction.RenderingEngine;
    using Arction.RenderingEngine.RenderingEngineBase;
    using Arction.WinForms.Charting.Series3D;
    using Arction.WinForms.Charting.Titles;
    using Arction.WinForms.Charting.Views.View3D;
    using Arction.WinForms.Charting.Views.ViewPie3D;
    using SharpDX;
    using System;
    using System.Collections.Generic;
    using System.Windows.Forms;

    public sealed partial class LightningChart : UserControl, IChartNode, IChartNodeInt
    {
        /// <summary>
        /// Returns the given material unchanged unless the model is m_view3D.qqfiv.qftdl and its
        /// highlight mode is not None. In that case it returns a copy whose emissive color is
        /// blended, with factor 50.0, toward a highlight color. Blink uses dsuyf and advances the
        /// dsuyx counter on every call. Simple uses the first color of the default simple highlight
        /// gradient. Any other mode blends the emissive color with itself. Ambient, diffuse,
        /// specular and specular power are copied across unchanged.
        /// </summary>
        private Material GetMouseHighlightMaterial(Material material, MeshModel model)
        {
            if (
                m_view3D.qqfiv.qftdl == model
                && model.m_mouseHighlight != Highlight.None
            )
            {
                ColorRD colorMouseHighlight = material.m_emissiveColor;
                if (model.m_mouseHighlight == Highlight.Blink)
                {
                    // Counted on each blinking draw, so a blinking model advances dsuyx once per
                    // frame in which it is drawn.
                    dsuyx++;
                    colorMouseHighlight = dsuyf;
                }
                else if (model.m_mouseHighlight == Highlight.Simple)
                {
                    colorMouseHighlight = DefaultColors.SimpleHighlightGradient.xcxbf();
                }
                // Built field by field as a new value, so the material passed in keeps its
                // original emissive color.
                Material result = default(Material);
                result.m_ambientColor = material.m_ambientColor;
                result.m_diffuseColor = material.m_diffuseColor;
                result.m_emissiveColor = material.m_emissiveColor.CalculateGradient(
                    colorMouseHighlight,
                    50.0
                );
                result.m_fSpecularPower = material.m_fSpecularPower;
                result.m_specularColor = material.m_specularColor;
                return result;
            }
            return material;
        }

        /// <summary>
        /// Draws a 3D series title as 2D text at a pixel position, together with its shadow, its
        /// fill and its border. It also stores the title's integer screen rectangle in qqftn. Depth
        /// testing is turned off while drawing. Afterwards depth writes are turned back on and the
        /// renderer is prepared for 3D again, so the caller can go on drawing 3D geometry.
        /// </summary>
        private void RenderSeriesTitle3D(
            PointFloat position,
            SeriesTitle3DBase title
        )
        {
            // The text rectangle is measured only when it is empty, so callers that change the
            // text must reset qqfth first, as RenderPieSlices does.
            if (title.qqfth == RectangleRD.Empty)
            {
                title.qqfth = dsvcm(
                    title.m_strTitleText,
                    title.qqfeg
                );
            }
            var drawItems = new List<BatchTextDrawItem>();
            PointFloat textPosition = new PointFloat(position.X, position.Y);
            // qqfth is passed by reference, so the draw item and the title share the same text
            // rectangle.
            BatchTextDrawItem batchTextDrawItem = new BatchTextDrawItem(
                title,
                title,
                title.m_strTitleText,
                textPosition,
                title.qqfeg,
                title.qqfef,
                Alignment.Center,
                Alignment.Center,
                title.m_dAngle,
                ref title.qqfth
            );
            // Only the title that matches dsuxv.qqfiv.qftdl, with a highlight mode other than
            // None, gets the color from khrvq.
            if (title == dsuxv.qqfiv.qftdl && title.m_mouseHighlight != Highlight.None)
            {
                batchTextDrawItem.m_color = khrvq(title);
            }
            // Shadow items go into the list ahead of the text item, so they come before it in the
            // batch draw.
            drawItems.AddRange(title.m_shadow.aqajm(batchTextDrawItem));
            drawItems.Add(batchTextDrawItem);
            PointFloat centerPoint = khroz(
                batchTextDrawItem,
                dsvcm
            );
            // Centers a rectangle the size of qqfth on the point from khroz. For example, center
            // (100, 50) with size 40×20 gives a rectangle at (80, 40).
            RectangleRD rubberRectangle = new RectangleRD(
                centerPoint.X - title.qqfth.Width / 2f,
                centerPoint.Y - title.qqfth.Height / 2f,
                title.qqfth.Width,
                title.qqfth.Height
            );
            // Casting to int truncates toward zero, so 10.7 becomes 10 and -3.4 becomes -3.
            title.qqftn.X = (float)(int)rubberRectangle.Location.X;
            title.qqftn.Y = (float)(int)rubberRectangle.Location.Y;
            title.qqftn.Width = (float)(int)rubberRectangle.Size.Width;
            title.qqftn.Height = (float)(int)rubberRectangle.Size.Height;
            // Only the DirectX 11 path needs the XY draw setup here; other versions go straight to
            // the render-state change.
            if (m_rd.GetDirectX() == 11)
            {
                m_rd.InitializeXYDraw();
            }
            m_rd.SetRenderState(
                RenderState.ZEnable,
                ZBufferType.DontUseZBuffer
            );
            // Draws the fill and border around the title text, rotated by the same angle as the
            // text, before the text itself.
            khrvm(
                rubberRectangle,
                new PointFloat(0.5f, 0.5f),
                title.m_fill,
                false,
                RectangleRD.Empty,
                title.m_dAngle,
                title.m_border.m_style,
                (float)title.m_border.m_dWidth,
                title.m_border.qqfdz,
                title.m_border.qqfea,
                false
            );
            m_rd.DrawRotatedStringBatch(
                drawItems,
                false
            );
            // Turns depth writes back on and restores the 3D pipeline, using the flat-shading flag
            // of m_view3D, so the callers' 3D drawing can continue.
            m_rd.SetRenderState(
                RenderState.ZWriteEnable,
                true
            );
            m_rd.PrepareFor3D(
                m_view3D.m_bUseFlatShading
            );
        }

        /// <summary>
        /// Passes the series fade-away setting to the loaded effect as a linear factor along the
        /// depth axis. The factor is 1 at -depth/2 and the scaled value at +depth/2. When fade-away
        /// is off, both ends get factor 1. Nothing is set when no effect is loaded.
        /// </summary>
        private void SetSurfaceFadeAway(SurfaceSeries3DBase series)
        {
            bool fadeAwayEnabled = false;
            float dFadeAwayScaled = 0f;
            if (series.m_dFadeAway > 0.0)
            {
                fadeAwayEnabled = true;
                // Percent to factor. For example, a fade-away of 30 gives 1 - 0.3 = 0.7, and a
                // fade-away of 150 gives -0.5, which the clamp below raises to 0.
                dFadeAwayScaled = 1f - (float)series.m_dFadeAway / 100f;
                if ((double)dFadeAwayScaled > 1.0)
                {
                    dFadeAwayScaled = 1f;
                }
                if ((double)dFadeAwayScaled < 0.0)
                {
                    dFadeAwayScaled = 0f;
                }
            }
            // Both branches send all four values and then commit them, so values from a previously
            // drawn series never carry over.
            if (m_rd.CurrentEffectLoaded())
            {
                if (fadeAwayEnabled)
                {
                    // With a scene depth of 100, the fade range runs from z = -50 to z = +50.
                    m_rd.CurrentEffectSetValue(
                        "MinWorldFadeAwayStartZAxis",
                        (float)(-m_view3D.m_dimensions.m_dDepth / 2.0)
                    );
                    m_rd.CurrentEffectSetValue(
                        "MinWorldFadeAwayStartFactor",
                        1f
                    );
                    m_rd.CurrentEffectSetValue(
                        "MaxWorldFadeAwayStartZAxis",
                        (float)(m_view3D.m_dimensions.m_dDepth / 2.0)
                    );
                    m_rd.CurrentEffectSetValue(
                        "MaxWorldFadeAwayStartFactor",
                        dFadeAwayScaled
                    );
                    m_rd.CurrentEffectCommitChanges();
                }
                else
                {
                    m_rd.CurrentEffectSetValue(
                        "MinWorldFadeAwayStartZAxis",
                        (float)(-m_view3D.m_dimensions.m_dDepth / 2.0)
                    );
                    m_rd.CurrentEffectSetValue(
                        "MinWorldFadeAwayStartFactor",
                        1f
                    );
                    m_rd.CurrentEffectSetValue(
                        "MaxWorldFadeAwayStartZAxis",
                        (float)(m_view3D.m_dimensions.m_dDepth / 2.0)
                    );
                    m_rd.CurrentEffectSetValue(
                        "MaxWorldFadeAwayStartFactor",
                        1f
                    );
                    m_rd.CurrentEffectCommitChanges();
                }
            }
        }

        /// <summary>
        /// Resets the bar totals in m_view3D.m_barViewOptions, adds them up again from the visible
        /// series, and then assigns per-value positions according to the grouping mode. An empty
        /// list returns at once and leaves the previous totals in place. Hidden series are left out
        /// of every total and every group.
        /// </summary>
        private void ArrangeBarSeries3D(List<BarSeries3D> barSeries)
        {
            if (barSeries.Count < 1)
            {
                return;
            }
            List<BarStackingAndGroupingItem3D> items = null;
            m_view3D.m_barViewOptions.m_iBarSeriesVisibleCount = 0;
            m_view3D.m_barViewOptions.m_iBarSeriesMaxValueCount = 0;
            m_view3D.m_barViewOptions.m_dBarSeriesTotalWidth = 0.0;
            m_view3D.m_barViewOptions.m_dBarSeriesTotalBarCount = 0.0;
            m_view3D.m_barViewOptions.m_dBarSeriesTotalBarGapCount = 0.0;
            foreach (BarSeries3D current in barSeries)
            {
                if (current.m_bVisible)
                {
                    current?.ylogk(m_view3D);
                    m_view3D.m_barViewOptions.m_iBarSeriesVisibleCount++;
                    // Adds the bars plus the gaps between them. For example, a width of 2 with 5
                    // points and spacing 0.5 gives 2·5 + 4·0.5 = 12.
                    m_view3D.m_barViewOptions.m_dBarSeriesTotalWidth +=
                        (double)current.m_dBarWidth * (double)current.m_iActualPointCount +
                        ((double)current.m_iActualPointCount - 1.0) * m_view3D.m_barViewOptions.m_dBarSpacing;
                    m_view3D.m_barViewOptions.m_dBarSeriesTotalBarCount += current.m_iActualPointCount;
                    if (m_view3D.m_barViewOptions.m_iBarSeriesMaxValueCount < current.m_iActualPointCount)
                    {
                        m_view3D.m_barViewOptions.m_iBarSeriesMaxValueCount = current.m_iActualPointCount;
                    }
                }
            }
            switch (m_view3D.m_barViewOptions.m_enumViewGrouping)
            {
                case BarViewGrouping3D.GroupedIndexedFitWidth:
                case BarViewGrouping3D.GroupedIndexed:
                case BarViewGrouping3D.GroupedByXValue:
                    {
                        // Grouped modes place the values of each group side by side. xmxms is the
                        // index of the value inside its group and xmxmu is zero, so no value is
                        // stacked on another.
                        items = CreateBarStackingAndGroupingItems(barSeries);
                        int itemCount = items.Count;
                        for (int j = 0; j < itemCount; j++)
                        {
                            double positionSum = 0.0;
                            // A group of n bars has n - 1 gaps. Every group holds at least one
                            // value, because the indexed path adds only non-empty groups and the
                            // by-X path creates each group with its first value.
                            m_view3D.m_barViewOptions.m_dBarSeriesTotalBarGapCount += items[j].ivotj.Count - 1;
                            int valueCount = items[j].ivotj.Count;
                            for (int k = 0; k < valueCount; k++)
                            {
                                // ivoti is added once per value and the sum is divided by the same
                                // count, so the stored group position stays equal to ivoti.
                                positionSum += items[j].ivoti;
                                BarSeriesValue3D barSeriesValue3D = items[j].ivotj[k];
                                barSeriesValue3D.xmxms = (double)k;
                                barSeriesValue3D.xmxmu = 0.0;
                            }
                            items[j].ivoti = positionSum / (double)valueCount;
                        }
                        break;
                    }
                case BarViewGrouping3D.StackedIndexed:
                case BarViewGrouping3D.StackedByXValue:
                    {
                        // Stacked modes place each value on top of the previous ones in its group.
                        // For example, Y values 3, 4 and 5 get xmxmu 0, 3 and 7, and each gets
                        // xmxms 0.
                        items = CreateBarStackingAndGroupingItems(barSeries);
                        int itemCount = items.Count;
                        for (int l = 0; l < itemCount; l++)
                        {
                            double stackedSum = 0.0;
                            int valueCount = items[l].ivotj.Count;
                            for (int m = 0; m < valueCount; m++)
                            {
                                BarSeriesValue3D barSeriesValue3D2 = items[l].ivotj[m];
                                barSeriesValue3D2.xmxmu = stackedSum;
                                barSeriesValue3D2.xmxms = 0.0;
                                // Signed Y is added up, so a negative value lowers the base of the
                                // values stacked after it.
                                stackedSum += barSeriesValue3D2.Y;
                            }
                        }
                        break;
                    }
                case BarViewGrouping3D.StackedStretchedToSum:
                    {
                        // Same running base as the stacked modes, but xmxms is not written here.
                        items = CreateBarStackingAndGroupingItems(barSeries);
                        int itemCount = items.Count;
                        for (int n = 0; n < itemCount; n++)
                        {
                            double stackedSum = 0.0;
                            int valueCount = items[n].ivotj.Count;
                            for (int valueIndex = 0; valueIndex < valueCount; valueIndex++)
                            {
                                BarSeriesValue3D barSeriesValue3D3 = items[n].ivotj[valueIndex];
                                barSeriesValue3D3.xmxmu = stackedSum;
                                stackedSum += barSeriesValue3D3.Y;
                            }
                        }
                        break;
                    }
                // Manhattan mode gives each visible series its rank among the visible series in
                // qqgfv. For example, series that are visible, hidden and visible get 0 and 1, and
                // the hidden series keeps its old qqgfv.
                case BarViewGrouping3D.Manhattan:
                    {
                        int visibleIndex = 0;
                        int seriesCount = barSeries.Count;
                        for (int seriesIndex = 0; seriesIndex < seriesCount; seriesIndex++)
                        {
                            if (barSeries[seriesIndex].m_bVisible)
                            {
                                barSeries[seriesIndex].qqgfv = visibleIndex++;
                            }
                        }
                        break;
                    }
            }
        }

        /// <summary>
        /// Builds the groups that bars are stacked or placed side by side in, and links each
        /// BarSeriesValue3D back to its group through xmxmv. Indexed modes group values by their
        /// position in each series. By-X modes group values whose X is exactly equal. Inside a
        /// group, xmxmt is the sum of the bar widths of the values before it, ivotk sums the
        /// absolute Y values and ivotl sums the bar widths.
        /// </summary>
        internal List<BarStackingAndGroupingItem3D> CreateBarStackingAndGroupingItems(List<BarSeries3D> barSeries)
        {
            List<BarStackingAndGroupingItem3D> list = new List<BarStackingAndGroupingItem3D>();
            int maxValueCount = 0;
            foreach (BarSeries3D current in barSeries)
            {
                if (current.m_bVisible && current.m_aValues != null)
                {
                    // The longest value array among the visible series sets how many indexed
                    // groups are tried. Whether a series adds to a given index is decided below by
                    // its m_iActualPointCount.
                    maxValueCount = maxValueCount < current.m_aValues.Length ? current.m_aValues.Length : maxValueCount;
                }
            }
            int valueIndex = 0;
            double offset = 0.0;
            switch (m_view3D.m_barViewOptions.m_enumViewGrouping)
            {
                case BarViewGrouping3D.StackedIndexed:
                case BarViewGrouping3D.StackedStretchedToSum:
                case BarViewGrouping3D.GroupedIndexedFitWidth:
                case BarViewGrouping3D.GroupedIndexed:
                    {
                        int groupIndex = 0;
                        // Builds one candidate group per value index, from every visible series
                        // that has a point at that index. groupIndex increases only when the
                        // candidate is kept, so the kept groups are numbered 0, 1, 2 without gaps.
                        while (valueIndex < maxValueCount)
                        {
                            BarStackingAndGroupingItem3D barStackingAndGroupingItem3D = new BarStackingAndGroupingItem3D();
                            double groupWidth = 0.0;
                            int count = barSeries.Count;
                            for (int i = 0; i < count; i++)
                            {
                                if (barSeries[i].m_bVisible && valueIndex < barSeries[i].m_iActualPointCount)
                                {
                                    barStackingAndGroupingItem3D.ivoti = (double)groupIndex;
                                    groupWidth += (double)barSeries[i].m_dBarWidth / 2.0;
                                    // xmxmt is the running width of the bars already in this
                                    // group. For example, two series with widths 2 and 3 give
                                    // offsets 0 and 2, and ivotl becomes 5.
                                    barSeries[i].m_aValues[valueIndex].xmxmt = offset;
                                    barStackingAndGroupingItem3D.ivotk += Math.Abs(barSeries[i].m_aValues[valueIndex].Y);
                                    barStackingAndGroupingItem3D.ivotj.Add(barSeries[i].m_aValues[valueIndex]);
                                    barStackingAndGroupingItem3D.ivotl += barSeries[i].m_dBarWidth;
                                    barSeries[i].m_aValues[valueIndex].xmxmv = barStackingAndGroupingItem3D;
                                    groupWidth += (double)barSeries[i].m_dBarWidth / 2.0 + m_view3D.m_barViewOptions.m_dBarSpacing;
                                    offset += barSeries[i].m_dBarWidth;
                                }
                            }
                            // Index positions where no visible series has a point produce no
                            // group.
                            if (0 < barStackingAndGroupingItem3D.ivotj.Count)
                            {
                                list.Add(barStackingAndGroupingItem3D);
                                groupIndex++;
                                offset = 0.0;
                            }
                            valueIndex++;
                        }
                        break;
                    }
                case BarViewGrouping3D.StackedByXValue:
                case BarViewGrouping3D.GroupedByXValue:
                    {
                        int count2 = barSeries.Count;
                        // Series are scanned in list order, so inside each X group the values keep
                        // the order of their series, and xmxms records that order.
                        for (int j = 0; j < count2; j++)
                        {
                            if (barSeries[j].m_bVisible)
                            {
                                offset = 0.0;
                                for (valueIndex = 0; valueIndex < barSeries[j].m_iActualPointCount; valueIndex++)
                                {
                                    bool found = false;
                                    foreach (BarStackingAndGroupingItem3D current in list)
                                    {
                                        // The X value is matched by exact floating-point equality,
                                        // so X values that differ only by rounding form separate
                                        // groups. Every value is checked against the list with a
                                        // linear search.
                                        if (current.ivoti == (double)barSeries[j].m_aValues[valueIndex].X)
                                        {
                                            found = true;
                                            offset += (double)barSeries[j].m_dBarWidth / 2.0;
                                            current.ivotk += Math.Abs(barSeries[j].m_aValues[valueIndex].Y);
                                            barSeries[j].m_aValues[valueIndex].xmxms = (double)current.ivotj.Count;
                                            barSeries[j].m_aValues[valueIndex].xmxmw = barSeries[j];
                                            current.ivotj.Add(barSeries[j].m_aValues[valueIndex]);
                                            current.ivotl += barSeries[j].m_dBarWidth;
                                            barSeries[j].m_aValues[valueIndex].xmxmv = current;
                                            offset += (double)barSeries[j].m_dBarWidth / 2.0 + m_view3D.m_barViewOptions.m_dBarSpacing;
                                            break;
                                        }
                                    }
                                    if (!found)
                                    {
                                        // The first value seen at a new X starts a group
                                        // positioned at that X, with its own |Y| and width as the
                                        // starting totals.
                                        BarStackingAndGroupingItem3D barStackingAndGroupingItem3D2 = new BarStackingAndGroupingItem3D();
                                        barSeries[j].m_aValues[valueIndex].xmxms = 0.0;
                                        barSeries[j].m_aValues[valueIndex].xmxmw = barSeries[j];
                                        barStackingAndGroupingItem3D2.ivoti = (double)barSeries[j].m_aValues[valueIndex].X;
                                        barStackingAndGroupingItem3D2.ivotk = Math.Abs(barSeries[j].m_aValues[valueIndex].Y);
                                        barStackingAndGroupingItem3D2.ivotj.Add(barSeries[j].m_aValues[valueIndex]);
                                        barStackingAndGroupingItem3D2.ivotl = barSeries[j].m_dBarWidth;
                                        barSeries[j].m_aValues[valueIndex].xmxmv = barStackingAndGroupingItem3D2;
                                        list.Add(barStackingAndGroupingItem3D2);
                                    }
                                }
                            }
                        }
                        int count3 = list.Count;
                        // xmxmt is set in a separate pass once all groups are complete, as the
                        // running sum of widths in group order. xmxmw must already point to the
                        // series of each value, which both branches above guarantee.
                        for (int k = 0; k < count3; k++)
                        {
                            BarStackingAndGroupingItem3D barStackingAndGroupingItem3D3 = list[k];
                            offset = 0.0;
                            int count4 = barStackingAndGroupingItem3D3.ivotj.Count;
                            for (int l = 0; l < count4; l++)
                            {
                                barStackingAndGroupingItem3D3.ivotj[l].xmxmt = offset;
                                offset += barStackingAndGroupingItem3D3.ivotj[l].xmxmw.m_dBarWidth;
                            }
                        }
                        break;
                    }
            }
            return list;
        }

        /// <summary>
        /// True for grid and mesh surfaces using plain Wireframe or Dots, and for waterfalls using
        /// plain Wireframe. Every other series type or style returns false.
        /// </summary>
        private bool IsWireframeSingleColor(SurfaceSeries3DBase series)
        {
            if (series is SurfaceGridSeries3D)
            {
                SurfaceWireframeType3D surfaceWireframeType3D = (series as SurfaceGridSeries3D).m_wireframeType;
                if (surfaceWireframeType3D == SurfaceWireframeType3D.Wireframe || surfaceWireframeType3D == SurfaceWireframeType3D.Dots)
                {
                    return true;
                }
            }
            else if (series is SurfaceMeshSeries3D)
            {
                SurfaceWireframeType3D surfaceWireframeType3D2 = (series as SurfaceMeshSeries3D).m_wireframeType;
                if (surfaceWireframeType3D2 == SurfaceWireframeType3D.Wireframe || surfaceWireframeType3D2 == SurfaceWireframeType3D.Dots)
                {
                    return true;
                }
            }
            else if (series is WaterfallSeries3D && (series as WaterfallSeries3D).m_wireframeStyle == WaterfallWireframeType.Wireframe)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// True for the source-point-colored wireframe or dots styles on grid and mesh surfaces,
        /// and for the source-point-colored wireframe on waterfalls.
        /// </summary>
        private bool IsWireframeSourcePointColored(SurfaceSeries3DBase series)
        {
            if (series is SurfaceGridSeries3D)
            {
                SurfaceWireframeType3D surfaceWireframeType3D = (series as SurfaceGridSeries3D).m_wireframeType;
                if (surfaceWireframeType3D == SurfaceWireframeType3D.WireframeSourcePointColored || surfaceWireframeType3D == SurfaceWireframeType3D.DotsSourcePointColored)
                {
                    return true;
                }
            }
            else if (series is SurfaceMeshSeries3D)
            {
                SurfaceWireframeType3D surfaceWireframeType3D2 = (series as SurfaceMeshSeries3D).m_wireframeType;
                if (surfaceWireframeType3D2 == SurfaceWireframeType3D.WireframeSourcePointColored || surfaceWireframeType3D2 == SurfaceWireframeType3D.DotsSourcePointColored)
                {
                    return true;
                }
            }
            else if (series is WaterfallSeries3D && (series as WaterfallSeries3D).m_wireframeStyle == WaterfallWireframeType.WireframeSourcePointColored)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// True for the wireframe or dots styles paletted by Y on grid and mesh surfaces, and for
        /// the waterfall wireframe paletted by Y.
        /// </summary>
        private bool IsWireframePalettedByY(SurfaceSeries3DBase series)
        {
            if (series is SurfaceGridSeries3D)
            {
                SurfaceWireframeType3D surfaceWireframeType3D = (series as SurfaceGridSeries3D).m_wireframeType;
                if (surfaceWireframeType3D == SurfaceWireframeType3D.WireframePalettedByY || surfaceWireframeType3D == SurfaceWireframeType3D.DotsPalettedByY)
                {
                    return true;
                }
            }
            else if (series is SurfaceMeshSeries3D)
            {
                SurfaceWireframeType3D surfaceWireframeType3D2 = (series as SurfaceMeshSeries3D).m_wireframeType;
                if (surfaceWireframeType3D2 == SurfaceWireframeType3D.WireframePalettedByY || surfaceWireframeType3D2 == SurfaceWireframeType3D.DotsPalettedByY)
                {
                    return true;
                }
            }
            else if (series is WaterfallSeries3D && (series as WaterfallSeries3D).m_wireframeStyle == WaterfallWireframeType.WireframePalettedByY)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// True for the wireframe or dots styles paletted by value on grid and mesh surfaces, and
        /// for the waterfall wireframe paletted by value.
        /// </summary>
        private bool IsWireframePalettedByValue(SurfaceSeries3DBase series)
        {
            if (series is SurfaceGridSeries3D)
            {
                SurfaceWireframeType3D surfaceWireframeType3D = (series as SurfaceGridSeries3D).m_wireframeType;
                if (surfaceWireframeType3D == SurfaceWireframeType3D.WireframePalettedByValue || surfaceWireframeType3D == SurfaceWireframeType3D.DotsPalettedByValue)
                {
                    return true;
                }
            }
            else if (series is SurfaceMeshSeries3D)
            {
                SurfaceWireframeType3D surfaceWireframeType3D2 = (series as SurfaceMeshSeries3D).m_wireframeType;
                if (surfaceWireframeType3D2 == SurfaceWireframeType3D.WireframePalettedByValue || surfaceWireframeType3D2 == SurfaceWireframeType3D.DotsPalettedByValue)
                {
                    return true;
                }
            }
            else if (series is WaterfallSeries3D && (series as WaterfallSeries3D).m_wireframeStyle == WaterfallWireframeType.WireframePalettedByValue)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// True for any of the four dots styles on grid and mesh surfaces. There is no waterfall
        /// branch, so waterfalls return false.
        /// </summary>
        private bool IsWireframeDots(SurfaceSeries3DBase series)
        {
            if (series is SurfaceGridSeries3D)
            {
                SurfaceWireframeType3D surfaceWireframeType3D = (series as SurfaceGridSeries3D).m_wireframeType;
                if (surfaceWireframeType3D == SurfaceWireframeType3D.Dots || surfaceWireframeType3D == SurfaceWireframeType3D.DotsPalettedByY || surfaceWireframeType3D == SurfaceWireframeType3D.DotsSourcePointColored || surfaceWireframeType3D == SurfaceWireframeType3D.DotsPalettedByValue)
                {
                    return true;
                }
            }
            else if (series is SurfaceMeshSeries3D)
            {
                SurfaceWireframeType3D surfaceWireframeType3D2 = (series as SurfaceMeshSeries3D).m_wireframeType;
                if (surfaceWireframeType3D2 == SurfaceWireframeType3D.Dots || surfaceWireframeType3D2 == SurfaceWireframeType3D.DotsPalettedByY || surfaceWireframeType3D2 == SurfaceWireframeType3D.DotsSourcePointColored || surfaceWireframeType3D2 == SurfaceWireframeType3D.DotsPalettedByValue)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Gives the point on the edge of a rectangle, centered at center, that lies in the
        /// direction of target, allowing for the rectangle's rotation angle in radians. The
        /// direction is rotated into the rectangle's own frame, the edge offset is found from the
        /// half-width, the half-height and the slope, and the result is rotated back and subtracted
        /// from center.
        /// </summary>
        private PointFloat GetRectangleEdgePoint(
            PointFloat center,
            PointFloat target,
            RectangleRD rectangle,
            double angle
        )
        {
            // The angle is reduced modulo 2π, so whole turns count as no rotation. Below the cdDIT
            // threshold the rotation steps are skipped.
            bool needRotation = Math.Abs(angle % 6.2831853071795862) > cdDIT;
            PointFloat reboundVector = target - center;
            if (needRotation)
            {
                reboundVector.Rotate((float)angle);
            }
            // The factor is +1 when the direction's Y is zero or positive and -1 when it is
            // negative, which picks the edge on the correct side of the center.
            PointFloat tempPoint = MathRoutines.sdayu(rectangle.Width / 2f, rectangle.Height / 2f, -reboundVector.X / reboundVector.Y) * (float)((!(reboundVector.Y < 0f)) ? 1 : (-1));
            if (needRotation)
            {
                tempPoint.Rotate(-(float)angle);
            }
            return center - tempPoint;
        }

        /// <summary>
        /// Turns specular highlights and lighting on or off together and passes the opposite flag
        /// to khrql.
        /// </summary>
        private void SetSpecularAndLighting(bool enabled)
        {
            m_rd.SetRenderState(RenderState.SpecularEnable, enabled);
            m_rd.SetRenderState(RenderState.Lighting, enabled);
            khrql(!enabled);
        }

        /// <summary>
        /// Draws the 3D pie view as one frame: first a 2D pass without depth testing, then a 3D
        /// pass for the slices, then further 2D passes. A missing renderer or pie view is reported
        /// as a recoverable null-reference message and nothing is drawn.
        /// </summary>
        internal void RenderPie3D()
        {
            if (m_rd == null || m_viewPie3D == null)
            {
                khrnr(MessageSeverity.RecoverableError, MessageType.NullReference, m_rd, "LightningChart.RenderPie3D", null, false, null);
                return;
            }
            m_rd.InitializeXYDraw();
            if (m_viewPie3D.qqfit.HasFlag(PointHighlightExpansion3D.KeepSameSizeForAllMarkers))
            {
                m_viewPie3D?.okttx();
            }
            RectangleRD rubberRectangle2 = RectangleRD.Empty;
            // The clip rectangle is cleared before the first 2D pass, so khrlt is not clipped to
            // the previous view.
            m_rd.SetClipRect(rubberRectangle2);
            // Depth testing is off only around khrlt and is turned back on before the slice
            // geometry is drawn.
            m_rd.SetRenderState(RenderState.ZEnable, ZBufferType.DontUseZBuffer);
            khrlt();
            m_rd.SetRenderState(RenderState.ZEnable, ZBufferType.UseZBuffer);
            var layout = m_viewPie3D.faxwc(
                dsvbr,
                dsvcm
            );
            m_rd.SetMargins(m_viewPie3D.m_iMarginLeft, m_viewPie3D.m_iMarginTop, m_viewPie3D.m_iMarginRight, m_viewPie3D.m_iMarginBottom);
            m_viewPie3D?.ylogk(this);
            // The rectangle returned by SetViewPort is kept and later passed to khrqr, after the
            // 3D pass is done.
            rubberRectangle2 = m_rd.SetViewPort(m_viewPie3D.qqfiq);
            m_rd.SetClipRect(m_viewPie3D.qqfiq);
            m_viewPie3D.lqesi();
            m_rd.PrepareFor3D(false);
            m_rd.SetViewAndProjectionMatrix(m_viewPie3D.m_camera.qqfol);
            m_rd.EnableAntiAlias(true);
            // Needs the view, projection, margins and viewport set by the steps above. It leaves
            // the world transform as identity and the lights disabled.
            RenderPieSlices();
            m_rd.InitializeXYDraw();
            m_viewPie3D?.oktti();
            khrqr(rubberRectangle2);
            m_rd.InitializeXYDraw();
            // Uses the layout computed by faxwc earlier in this frame, before the margins were
            // set.
            khrsj(layout);
            m_viewPie3D?.okttf();
        }

        /// <summary>
        /// Computes the slice angles from the values, depth-sorts the slices, draws each one with
        /// lighting and optional highlight, then draws the slice titles in screen space. It returns
        /// early, before drawing anything, when there are no slices or when qqfnu is zero or
        /// negative, since qqfnu is the divisor for every angle.
        /// </summary>
        private void RenderPieSlices()
        {
            m_rd.SetTransform(TransformState.View, m_viewPie3D.m_camera.qqfob);
            m_rd.SetTransform(TransformState.Projection, m_viewPie3D.m_camera.qqfoe);
            bool isDirectX11 = m_rd.GetDirectX() == 11;
            if (m_viewPie3D.faxwa())
            {
                m_viewPie3D.faxvx();
            }
            m_viewPie3D.faxvv();
            int valueNamesArrayCount = m_viewPie3D.qqfnt;
            if (valueNamesArrayCount < 1 || m_viewPie3D.qqfnu <= 0.0)
            {
                return;
            }
            List<HighlightInfo> drawList = new List<HighlightInfo>(valueNamesArrayCount);
            double m_dWidth = m_viewPie3D.m_dimensions.m_dWidth;
            double m_dHeight = m_viewPie3D.m_dimensions.m_dHeight;
            double m_dDepth = m_viewPie3D.m_dimensions.m_dDepth;
            double valueSum = 0.0;
            // A start angle that converts to NaN falls back to 0 radians.
            double startAngle = MathRoutines.DegreesAsRadians(m_viewPie3D.m_dStartAngle);
            if (double.IsNaN(startAngle))
            {
                startAngle = 0.0;
            }
            double sliceStart = startAngle;
            // NaN values are skipped: they get no geometry, they do not move the angle forward and
            // they are not added to the draw list.
            for (int i = 0; i < valueNamesArrayCount; i++)
            {
                PieSlice pieSlice = m_viewPie3D.m_listPieItems[i];
                if (pieSlice != null)
                {
                    pieSlice.ylogk(m_viewPie3D);
                }
                if (!double.IsNaN(pieSlice.m_dValue))
                {
                    valueSum += Math.Abs(pieSlice.m_dValue);
                    // The angle grows with the running sum of absolute values. For example, with
                    // qqfnu 10 and values 2, 3 and 5 from angle 0, the slice ends are 0.4π, π and
                    // 2π.
                    double sliceEnd = 2.0 * Math.PI * valueSum / m_viewPie3D.qqfnu + startAngle;
                    if (double.IsNaN(sliceEnd))
                    {
                        sliceEnd = sliceStart;
                    }
                    // Geometry is rebuilt only when qqfnq is set. Otherwise the existing draw data
                    // is reused with the new angles ignored.
                    if (pieSlice.qqfnq)
                    {
                        pieSlice.ewtoo(
                            sliceStart,
                            sliceEnd,
                            m_dWidth,
                            m_dHeight,
                            m_dDepth
                        );
                    }
                    pieSlice.qqfnp.asolg(m_viewPie3D.m_camera.qqfod);
                    drawList.Add(pieSlice.qqfnp);
                    sliceStart = sliceEnd;
                }
            }
            Comparison<HighlightInfo> comparison = ComparePieSliceDrawOrder;
            // The list is ordered by ComparePieSliceDrawOrder and then drawn from the end
            // backwards, so slices that sort last are drawn first. List.Sort is not stable, so
            // slices that compare equal may come out in any order.
            drawList.Sort(comparison);
            List<Light3D> lights = khrqg(m_viewPie3D);
            m_rd.SetLighting(lights, m_viewPie3D.m_camera.qqfod);
            m_rd.SetRenderState(RenderState.SpecularEnable, true);
            int count = drawList.Count;
            Matrix mtxNEW = m_mtxIdentity;
            for (int drawIndex = count - 1; drawIndex >= 0; drawIndex--)
            {
                HighlightInfo pieHighlightInfo = drawList[drawIndex];
                PieSlice pieSliceCurrent = pieHighlightInfo.wmqtw;
                // Exploded slices are moved by their offset qqfnk. All other slices use the
                // identity world transform.
                if (pieSliceCurrent.m_bExplode)
                {
                    mtxNEW = Matrix.Translation(pieSliceCurrent.qqfnk);
                }
                else
                {
                    mtxNEW = m_mtxIdentity;
                }
                m_rd.SetTransform(TransformState.World, mtxNEW);
                // Material is a value type here, so changing its emissive color changes only this
                // local copy. The original color is still put back after each draw, because the
                // copy is reused in the loop.
                Material currentMaterial = m_viewPie3D.m_material.qqfne;
                ColorRD originalEmissiveColor = currentMaterial.m_emissiveColor;
                if (pieSliceCurrent.IsHighlighted())
                {
                    // qqfem records whether this slice is drawn highlighted with a highlight mode
                    // other than None. A slice that is not highlighted always gets false.
                    pieSliceCurrent.qqfem = pieSliceCurrent.m_mouseHighlight != Highlight.None;
                    ColorRD colorMouseHighlight = DefaultColors.SimpleHighlightGradient.xcxbf();
                    // Blinking slices advance dsuyx and use dsuyf. All others use the first color
                    // of the simple highlight gradient. Either color is blended into the emissive
                    // color with factor 50.0.
                    if (pieSliceCurrent.m_bBlinkOnMouseOver)
                    {
                        dsuyx++;
                        colorMouseHighlight = dsuyf;
                    }
                    currentMaterial.m_emissiveColor =
                        currentMaterial.m_emissiveColor.CalculateGradient(colorMouseHighlight, 50.0);
                }
                else
                {
                    pieSliceCurrent.qqfem = false;
                }
                m_rd.SetMaterial(currentMaterial);
                m_rd.DrawWith3DDrawData(pieHighlightInfo.wmqtr);
                currentMaterial.m_emissiveColor = originalEmissiveColor;
            }
            // Resets the world transform, specular, ambient, material and lights, so the title
            // pass that follows draws without 3D lighting.
            m_rd.SetTransform(TransformState.World, m_mtxIdentity);
            m_rd.SetRenderState(RenderState.SpecularEnable, false);
            m_rd.SetRenderState(RenderState.Ambient, ColorRD.Black.ToArgb());
            m_rd.SetMaterial(
                m_viewPie3D.qqfsh
            );
            m_rd.DisableLights();
            if (isDirectX11)
            {
                m_rd.InitializeXYDraw();
            }
            // The title pass uses a viewport from (0, 0) spanning dsuza by dsuyz, instead of the
            // pie viewport.
            m_rd.SetViewPort(
                new RectangleRD(0f, 0f, dsuza, dsuyz)
            );
            m_viewPie3D.lqesi();
            m_rd.SetViewAndProjectionMatrix(m_viewPie3D.m_camera.qqfol);
            for (int k = 0; k < valueNamesArrayCount; k++)
            {
                PieSlice pieSlice2 = m_viewPie3D.m_listPieItems[k];
                if (pieSlice2.m_title.m_bVisible)
                {
                    // An alignment other than Center or Outside leaves the anchor at the world
                    // origin before the offsets are added.
                    Vector3 vector = new Vector3(0f, 0f, 0f);
                    switch (pieSlice2.m_titleAlign)
                    {
                        case AlignmentPie3DTitle.Center:
                            vector = pieSlice2.qqfnl;
                            break;
                        case AlignmentPie3DTitle.Outside:
                            vector = pieSlice2.qqfnm;
                            break;
                    }
                    vector.X += (float)pieSlice2.m_title.m_worldOffset.m_dX;
                    // Half the pie height is added to Y on top of the title's own offset, which
                    // raises the anchor by that amount.
                    vector.Y += (float)(pieSlice2.m_title.m_worldOffset.m_dY + m_viewPie3D.m_dimensions.m_dHeight / 2.0);
                    vector.Z += (float)pieSlice2.m_title.m_worldOffset.m_dZ;
                    m_viewPie3D.lqesi();
                    Vector2 pixelPosition = dsuxv.lqesq(vector, false);
                    PointFloat titlePosition = new PointFloat(pixelPosition.X, pixelPosition.Y);
                    // The displayed text is replaced only for this draw and then restored, so the
                    // text the user set is never overwritten.
                    string backupTitleText = pieSlice2.m_title.m_strTitleText;
                    // Clearing the cached rectangle makes RenderSeriesTitle3D measure the
                    // replacement text again.
                    pieSlice2.m_title.qqfth = RectangleRD.Empty;
                    if (m_viewPie3D.m_titlesStyle == PieTitleStyle.Values)
                    {
                        pieSlice2.m_title.m_strTitleText = pieSlice2.m_dValue.ToString(m_viewPie3D.m_strTitlesNumberFormat);
                    }
                    else if (m_viewPie3D.m_titlesStyle == PieTitleStyle.Percents)
                    {
                        // Percent of the total qqfnu. For example, a value of 2 with a total of 10
                        // gives 20, formatted with the titles number format and followed by "%".
                        double percentage = pieSlice2.m_dValue / m_viewPie3D.qqfnu * 100.0;
                        pieSlice2.m_title.m_strTitleText = percentage.ToString(m_viewPie3D.m_strTitlesNumberFormat) + "%";
                    }
                    RenderSeriesTitle3D(titlePosition, pieSlice2.m_title);
                    pieSlice2.m_title.m_strTitleText = backupTitleText;
                }
            }
            // The view and projection matrices are set again after all titles are drawn, so later
            // drawing starts from the pie camera state.
            m_viewPie3D.lqesi();
            m_rd.SetViewAndProjectionMatrix(m_viewPie3D.m_camera.qqfol);
        }

        /// <summary>
        /// Orders two slices for drawing. It counts how many of each slice's two vectors, wmqtt and
        /// wmqtu, have a positive dot product with the camera vector qqfod, giving 0, 1 or 2. Fewer
        /// positive results sort earlier, and equal counts are ordered by wmqtv in ascending order.
        /// Because RenderPieSlices draws the sorted list backwards, slices with more positive
        /// results are drawn first.
        /// </summary>
        private int ComparePieSliceDrawOrder(HighlightInfo first, HighlightInfo second)
        {
            float firstStartDot = Vector3.Dot(first.wmqtt, m_viewPie3D.m_camera.qqfod);
            float secondStartDot = Vector3.Dot(second.wmqtt, m_viewPie3D.m_camera.qqfod);
            float firstEndDot = Vector3.Dot(first.wmqtu, m_viewPie3D.m_camera.qqfod);
            float secondEndDot = Vector3.Dot(second.wmqtu, m_viewPie3D.m_camera.qqfod);
            int firstFacing = ((0f < firstStartDot) ? 1 : 0) + ((0f < firstEndDot) ? 1 : 0);
            int secondFacing = ((0f < secondStartDot) ? 1 : 0) + ((0f < secondEndDot) ? 1 : 0);
            if (firstFacing < secondFacing)
            {
                return -1;
            }
            if (secondFacing < firstFacing)
            {
                return 1;
            }
            if (first.wmqtv < second.wmqtv)
            {
                return -1;
            }
            if (second.wmqtv < first.wmqtv)
            {
                return 1;
            }
            return 0;
        }
    }
}
