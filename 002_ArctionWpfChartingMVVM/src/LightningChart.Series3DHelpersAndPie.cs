/*
 * Draws the mouse-over material, 3D series titles, surface depth fading, 3D bar layout and the 3D
 * pie chart for the chart control. csmac runs the pie pass. It prepares 2D drawing, margins,
 * viewport and clip, then calls csmad. csmad builds slice geometry from cumulative values, sorts
 * the polygons with csmae, draws them with lighting, and draws slice titles through cslzr. cslzt
 * and cslzu fill the bar layout totals and per-value group data kept in m_view3D.m_barViewOptions
 * and in each BarSeriesValue3D. Each step changes render states on m_rd and resets them before the
 * next step. The blink counter rdxjz and colour rdxjh are shared by the mesh and pie highlights.
 */
namespace Arction.Wpf.ChartingMVVM
{
    using System;
    using System.Collections.Generic;
    using System.Windows.Controls;
    using Arction.RenderingDefinitions;
    using Arction.Wpf.ChartingMVVM.Series3D;
    using Arction.Wpf.ChartingMVVM.Views.View3D;
    using Arction.Wpf.ChartingMVVM.Views.ViewPie3D;

    /// <summary>
    /// Chart control.
    /// </summary>
    public sealed partial class LightningChart : ContentControl, System.Windows.IWeakEventListener, IChartNode, IChartNodeInt, IDisposable
    {
        /// <summary>
        /// Returns the material unchanged unless this model is the object in m_view3D.xmidx.hqqbf
        /// (a reference comparison) and its highlight is not Off. Otherwise it returns a copy that
        /// differs only in emissive colour. Blink uses rdxjh and Simple uses
        /// DefaultColors.srgim.jdoza(). Any other highlight value keeps the material's own emissive
        /// colour as the gradient target, so that colour is blended toward itself.
        /// </summary>
        private Arction.RenderingEngine.RenderingEngineBase.Material cslzq(Arction.RenderingEngine.RenderingEngineBase.Material material, MeshModel model)
        {
            if (m_view3D.xmidx.hqqbf == (object)model && model.m_mouseHighlight != Highlight.Off)
            {
                ColorRD emissiveColor = material.m_emissiveColor;
                // Each highlighted blinking draw advances the shared counter rdxjz. The colour is
                // read from rdxjh as it stands, so the caller must not expect this method to pick
                // the blink colour itself.
                if (model.m_mouseHighlight == Highlight.Blink)
                {
                    rdxjz++;
                    emissiveColor = rdxjh;
                }

                if (model.m_mouseHighlight == Highlight.Simple)
                {
                    emissiveColor = DefaultColors.srgim.jdoza();
                }

                // The value is built field by field so the caller's material stays untouched and
                // the highlight does not persist into later draws.
                Arction.RenderingEngine.RenderingEngineBase.Material highlighted = default(Arction.RenderingEngine.RenderingEngineBase.Material);
                highlighted.m_ambientColor = material.m_ambientColor;
                highlighted.m_diffuseColor = material.m_diffuseColor;
                highlighted.m_emissiveColor = material.m_emissiveColor.CalculateGradient(emissiveColor, 50);
                highlighted.m_fSpecularPower = material.m_fSpecularPower;
                highlighted.m_specularColor = material.m_specularColor;
                return highlighted;
            }

            return material;
        }

        /// <summary>
        /// Draws one title as flat, rotated 2D text with a background box at a screen position. It
        /// suspends the Z-buffer for the box and text, then puts the device back into 3D mode.
        /// csmad calls it once per visible pie slice label.
        /// </summary>
        private void cslzr(PointFloat position, Titles.SeriesTitle3DBase title)
        {
            // The measured text size is cached in xmioi and measured with rdxnq only while it is
            // Empty. Callers that change the text must clear xmioi first, as csmad does.
            if (title.xmioi == RectangleRD.Empty)
            {
                title.xmioi = rdxnq(title.m_strTitleText, title.xmhzl);
            }

            List<BatchTextDrawItem> items = new List<BatchTextDrawItem>();
            Arction.RenderingDefinitions.PointFloat location = new Arction.RenderingDefinitions.PointFloat(position.X, position.Y);
            BatchTextDrawItem item = new BatchTextDrawItem(title, title, title.m_strTitleText, location, title.xmhzl, title.xmhzk, Arction.RenderingDefinitions.Alignment.TopLeft, Arction.RenderingDefinitions.Alignment.TopLeft, title.m_dAngle, ref title.xmioi);
            // The hover colour from csmdm is used only when this title is the object in
            // rdxix.xmidx.hqqbf and its highlight is not Off.
            if ((object)title == rdxix.xmidx.hqqbf && title.m_mouseHighlight != Highlight.Off)
            {
                item.m_color = csmdm(title);
            }

            // Shadow items come before the main item in the batch, so the text is drawn over its
            // shadow.
            items.AddRange(title.m_shadow.iasig(item));
            items.Add(item);
            Arction.RenderingDefinitions.PointFloat center = cslws(item, rdxnq);
            // The box is centred on the point returned by cslws and uses the cached size. For
            // example, centre (100, 50) and size 40×20 give the box (80, 40, 40, 20). xmioo stores
            // it truncated to integers.
            RectangleRD rect = new RectangleRD(center.X - title.xmioi.Width / 2, center.Y - title.xmioi.Height / 2, title.xmioi.Width, title.xmioi.Height);
            title.xmioo.X = (int)rect.Location.X;
            title.xmioo.Y = (int)rect.Location.Y;
            title.xmioo.Width = (int)rect.Size.Width;
            title.xmioo.Height = (int)rect.Size.Height;
            title.hvljx();
            // On the device feature level equal to FeatureNumberViewPie3D, the XY draw state is
            // initialised again before any 2D drawing.
            if (m_rd.GetDirectX() == FeatureNumberViewPie3D)
            {
                m_rd.InitializeXYDraw();
            }

            m_rd.SetRenderState(RenderState.ZEnable, ZBufferType.DontUseZBuffer);
            // csmdi fills and borders the box first, rotated by the title angle about its centre
            // (0.5, 0.5). The text batch then goes on top.
            csmdi(rect, new Arction.RenderingDefinitions.PointFloat((float)0.5, (float)0.5), title.m_fill, false, Arction.RenderingDefinitions.RectangleRD.Empty, title.m_dAngle, title.m_border.m_style, (float)title.m_border.m_dWidth, title.m_border.xmhze, title.m_border.xmhzf, false);
            m_rd.DrawRotatedStringBatch(items, false);
            // After drawing, Z writes are re-enabled and the 3D pipeline is prepared with the
            // view's flat-shading flag, so the caller can continue 3D drawing.
            m_rd.SetRenderState(RenderState.ZWriteEnable, true);
            m_rd.PrepareFor3D(m_view3D.m_bUseFlatShading);
        }

        /// <summary>
        /// Passes a linear fade over the view depth to the loaded effect. Opacity parameters run
        /// from "start" at -depth/2 with value 1 to "end" at +depth/2.
        /// </summary>
        private void cslzs(SurfaceSeries3DBase series)
        {
            bool fadeAway = false;
            float endFaded = default(float);
            // m_dFadeAway is a percentage, and the end value is 1 - fade/100 clamped to [0, 1].
            // For example, 30 gives 0.7 and 150 gives -0.5, clamped to 0. Zero, negative or NaN
            // fade leaves fading off.
            if (series.m_dFadeAway > 0)
            {
                fadeAway = true;
                endFaded = 1F - (float)series.m_dFadeAway / 100;
                if (endFaded > 1)
                {
                    endFaded = 1;
                }

                if (endFaded < 0)
                {
                    endFaded = 0;
                }
            }

            // Without a loaded effect nothing is set, and the effect keeps whatever values it had.
            if (m_rd.CurrentEffectLoaded())
            {
                if (fadeAway)
                {
                    m_rd.CurrentEffectSetValue("start", (float)-m_view3D.m_dimensions.m_dDepth / 2);
                    m_rd.CurrentEffectSetValue("start_faded", 1f);
                    m_rd.CurrentEffectSetValue("end", (float)m_view3D.m_dimensions.m_dDepth / 2);
                    m_rd.CurrentEffectSetValue("end_faded", endFaded);
                    m_rd.CurrentEffectCommitChanges();
                }
                else
                {
                    m_rd.CurrentEffectSetValue("start", (float)-m_view3D.m_dimensions.m_dDepth / 2);
                    m_rd.CurrentEffectSetValue("start_faded", 1f);
                    m_rd.CurrentEffectSetValue("end", (float)m_view3D.m_dimensions.m_dDepth / 2);
                    m_rd.CurrentEffectSetValue("end_faded", 1f);
                    m_rd.CurrentEffectCommitChanges();
                }
            }
        }

        /// <summary>
        /// Fills the bar layout totals in m_barViewOptions from the visible series. It then assigns
        /// grouping data according to the grouping mode. An empty list returns at once and leaves
        /// the previous totals in place.
        /// </summary>
        private void cslzt(List<BarSeries3D> seriesList)
        {
            if (seriesList.Count < 1)
            {
                return;
            }

            List<ryecb> groups = null;
            // Totals are reset before counting, so each call recomputes them from scratch.
            m_view3D.m_barViewOptions.m_iBarSeriesVisibleCount = 0;
            m_view3D.m_barViewOptions.m_iBarSeriesMaxValueCount = 0;
            m_view3D.m_barViewOptions.m_dBarSeriesTotalWidth = 0;
            m_view3D.m_barViewOptions.m_dBarSeriesTotalBarCount = 0;
            m_view3D.m_barViewOptions.m_dBarSeriesTotalBarGapCount = 0;
            foreach (var series in seriesList)
            {
                if (series.m_bVisible)
                {
                    if (series != null)
                    {
                        series.yspxo(m_view3D);
                    }

                    m_view3D.m_barViewOptions.m_iBarSeriesVisibleCount++;
                    // Adds the series span: bar widths plus the gaps between bars. For example,
                    // width 2, 5 points and spacing 0.5 give 2·5 + 4·0.5 = 12.
                    m_view3D.m_barViewOptions.m_dBarSeriesTotalWidth += series.m_dBarWidth * series.m_iActualPointCount + (series.m_iActualPointCount - 1) * m_view3D.m_barViewOptions.m_dBarSpacing;
                    m_view3D.m_barViewOptions.m_dBarSeriesTotalBarCount += series.m_iActualPointCount;
                    if (m_view3D.m_barViewOptions.m_iBarSeriesMaxValueCount < series.m_iActualPointCount)
                    {
                        m_view3D.m_barViewOptions.m_iBarSeriesMaxValueCount = series.m_iActualPointCount;
                    }
                }
            }

            switch (m_view3D.m_barViewOptions.m_enumViewGrouping)
            {
                default:
                    {
                        break;
                    }

                case BarViewGrouping3D.GroupedIndexedFitWidth:
                case BarViewGrouping3D.GroupedIndexed:
                case BarViewGrouping3D.GroupedByXValue:
                    {
                        // Each grouped mode adds count - 1 gaps per group. Each value gets its
                        // slot index in iabtk and a zero stack base in iabtm.
                        groups = cslzu(seriesList);
                        int groupCount = groups.Count;
                        for (int groupIndex = 0; groupIndex < groupCount; groupIndex++)
                        {
                            double positionSum = 0;
                            m_view3D.m_barViewOptions.m_dBarSeriesTotalBarGapCount += groups[groupIndex].bfxwa.Count - 1;
                            int valueCount = groups[groupIndex].bfxwa.Count;
                            for (int valueIndex = 0; valueIndex < valueCount; valueIndex++)
                            {
                                // The group's own position is added once per value, so dividing by
                                // the count leaves bfxvz as it was. For example, three values at
                                // position 2 give 6/3 = 2.
                                positionSum += groups[groupIndex].bfxvz;
                                BarSeriesValue3D value = groups[groupIndex].bfxwa[valueIndex];
                                value.iabtk = valueIndex;
                                value.iabtm = 0;
                            }

                            groups[groupIndex].bfxvz = positionSum / valueCount;
                        }

                        break;
                    }

                case BarViewGrouping3D.StackedIndexed:
                case BarViewGrouping3D.StackedByXValue:
                    {
                        // Stacked modes give each value a base equal to the sum of the Y values
                        // before it in its group. For example, Y values 3, -1 and 4 get bases 0, 3
                        // and 2. The slot index is set to 0 so the stack shares one position.
                        groups = cslzu(seriesList);
                        int groupCount = groups.Count;
                        for (int groupIndex = 0; groupIndex < groupCount; groupIndex++)
                        {
                            double stackBase = 0;
                            int valueCount = groups[groupIndex].bfxwa.Count;
                            for (int valueIndex = 0; valueIndex < valueCount; valueIndex++)
                            {
                                BarSeriesValue3D value = groups[groupIndex].bfxwa[valueIndex];
                                value.iabtm = stackBase;
                                value.iabtk = 0;
                                stackBase += value.Y;
                            }
                        }

                        break;
                    }

                case BarViewGrouping3D.StackedStretchedToSum:
                    {
                        // Stretched stacking sets the same running bases but leaves iabtk as cslzu
                        // left it.
                        groups = cslzu(seriesList);
                        int groupCount = groups.Count;
                        for (int groupIndex = 0; groupIndex < groupCount; groupIndex++)
                        {
                            double stackBase = 0;
                            int valueCount = groups[groupIndex].bfxwa.Count;
                            for (int valueIndex = 0; valueIndex < valueCount; valueIndex++)
                            {
                                BarSeriesValue3D value = groups[groupIndex].bfxwa[valueIndex];
                                value.iabtm = stackBase;
                                stackBase += value.Y;
                            }
                        }

                        break;
                    }

                // Manhattan uses no groups. Each visible series gets the next row index in xmjax,
                // counting from 0, and hidden series keep their old value.
                case BarViewGrouping3D.Manhattan:
                    {
                        int visibleIndex = 0;
                        int seriesCount = seriesList.Count;
                        for (int seriesIndex = 0; seriesIndex < seriesCount; seriesIndex++)
                        {
                            if (seriesList[seriesIndex].m_bVisible)
                            {
                                seriesList[seriesIndex].xmjax = visibleIndex++;
                            }
                        }

                        break;
                    }
            }
        }

        /// <summary>
        /// Builds groups of bar values for the current grouping mode. Each value receives a
        /// back-reference to its group (iabtn) and its offset within the group (iabtl). Modes not
        /// listed return an empty list.
        /// </summary>
        internal List<ryecb> cslzu(List<BarSeries3D> seriesList)
        {
            List<ryecb> groups = new List<ryecb>();
            // The loop bound comes from array lengths, but each value is taken only while its
            // index is below m_iActualPointCount.
            int maxValueCount = 0;
            foreach (var series in seriesList)
            {
                if (series.m_bVisible && series.m_aValues != null)
                {
                    maxValueCount = maxValueCount < series.m_aValues.Length ? series.m_aValues.Length : maxValueCount;
                }
            }

            int valueIndex = 0;
            double groupOffset = 0;
            switch (m_view3D.m_barViewOptions.m_enumViewGrouping)
            {
                // Indexed modes put the n-th value of every visible series into group n. For
                // example, series of 3 and 2 points give groups of 2, 2 and 1 values.
                case BarViewGrouping3D.StackedIndexed:
                case BarViewGrouping3D.StackedStretchedToSum:
                case BarViewGrouping3D.GroupedIndexedFitWidth:
                case BarViewGrouping3D.GroupedIndexed:
                    {
                        int groupIndex = 0;
                        while (valueIndex < maxValueCount)
                        {
                            var group = new ryecb();
                            var groupWidth = default(double);
                            int seriesCount = seriesList.Count;
                            for (int seriesIndex = 0; seriesIndex < seriesCount; seriesIndex++)
                            {
                                if (seriesList[seriesIndex].m_bVisible && valueIndex < seriesList[seriesIndex].m_iActualPointCount)
                                {
                                    // The group position is the number of non-empty groups built
                                    // so far, so positions stay consecutive.
                                    group.bfxvz = groupIndex;
                                    groupWidth += seriesList[seriesIndex].m_dBarWidth / 2.0;
                                    // The offset of a value is the sum of the bar widths of
                                    // earlier series in the same group. For example, widths 1 and
                                    // 2 give offsets 0 and 1. The group's bfxwc then totals 3 and
                                    // bfxwb sums the absolute Y values.
                                    seriesList[seriesIndex].m_aValues[valueIndex].iabtl = groupOffset;
                                    group.bfxwb += System.Math.Abs(seriesList[seriesIndex].m_aValues[valueIndex].Y);
                                    group.bfxwa.Add(seriesList[seriesIndex].m_aValues[valueIndex]);
                                    group.bfxwc += seriesList[seriesIndex].m_dBarWidth;
                                    seriesList[seriesIndex].m_aValues[valueIndex].iabtn = group;
                                    groupWidth += seriesList[seriesIndex].m_dBarWidth / 2 + m_view3D.m_barViewOptions.m_dBarSpacing;
                                    groupOffset += seriesList[seriesIndex].m_dBarWidth;
                                }
                            }

                            // Empty groups are dropped without advancing the group position. The
                            // offset is reset only after a group is kept.
                            if (0 < group.bfxwa.Count)
                            {
                                groups.Add(group);
                                groupIndex++;
                                groupOffset = 0;
                            }

                            valueIndex++;
                        }

                        break;
                    }

                // X-value modes merge values whose X matches exactly, using a linear search over
                // the groups found so far. Groups therefore appear in first-seen X order, not
                // sorted order.
                case BarViewGrouping3D.StackedByXValue:
                case BarViewGrouping3D.GroupedByXValue:
                    {
                        int seriesCount;
                        int groupCount;

                        seriesCount = seriesList.Count;
                        for (int seriesIndex = 0; seriesIndex < seriesCount; seriesIndex++)
                        {
                            if (seriesList[seriesIndex].m_bVisible)
                            {
                                double groupWidth = 0;
                                valueIndex = 0;
                                while (valueIndex < seriesList[seriesIndex].m_iActualPointCount)
                                {
                                    bool found = false;
                                    foreach (var group in groups)
                                    {
                                        if (group.bfxvz == seriesList[seriesIndex].m_aValues[valueIndex].X)
                                        {
                                            found = true;
                                            groupWidth += seriesList[seriesIndex].m_dBarWidth / 2.0;
                                            group.bfxwb += System.Math.Abs(seriesList[seriesIndex].m_aValues[valueIndex].Y);
                                            // iabtk records the value's slot in the matched group,
                                            // and iabto records its series so the second pass can
                                            // read that series' bar width.
                                            seriesList[seriesIndex].m_aValues[valueIndex].iabtk = group.bfxwa.Count;
                                            seriesList[seriesIndex].m_aValues[valueIndex].iabto = seriesList[seriesIndex];
                                            group.bfxwa.Add(seriesList[seriesIndex].m_aValues[valueIndex]);
                                            group.bfxwc += seriesList[seriesIndex].m_dBarWidth;
                                            seriesList[seriesIndex].m_aValues[valueIndex].iabtn = group;
                                            groupWidth += seriesList[seriesIndex].m_dBarWidth / 2 + m_view3D.m_barViewOptions.m_dBarSpacing;
                                            break;
                                        }
                                    }

                                    // The first value seen at a new X starts a group at slot 0,
                                    // with that X as the group position.
                                    if (!found)
                                    {
                                        var newGroup = new ryecb();
                                        seriesList[seriesIndex].m_aValues[valueIndex].iabtk = 0;
                                        seriesList[seriesIndex].m_aValues[valueIndex].iabto = seriesList[seriesIndex];
                                        newGroup.bfxvz = seriesList[seriesIndex].m_aValues[valueIndex].X;
                                        newGroup.bfxwb = System.Math.Abs(seriesList[seriesIndex].m_aValues[valueIndex].Y);
                                        newGroup.bfxwa.Add(seriesList[seriesIndex].m_aValues[valueIndex]);
                                        newGroup.bfxwc = seriesList[seriesIndex].m_dBarWidth;
                                        seriesList[seriesIndex].m_aValues[valueIndex].iabtn = newGroup;
                                        groups.Add(newGroup);
                                    }

                                    valueIndex++;
                                }
                            }
                        }

                        {
                            // Offsets are assigned only after all series have been merged, because
                            // a group's membership is complete only then. For example, series A
                            // (width 1) and B (width 2) at the same X get offsets 0 and 1.
                            groupCount = groups.Count;
                            for (int groupIndex = 0; groupIndex < groupCount; groupIndex++)
                            {
                                ryecb group = groups[groupIndex];
                                groupOffset = 0;
                                int valueCount = group.bfxwa.Count;
                                for (int index = 0; index < valueCount; index++)
                                {
                                    group.bfxwa[index].iabtl = groupOffset;
                                    groupOffset += group.bfxwa[index].iabto.m_dBarWidth;
                                }
                            }
                        }

                        break;
                    }

                default:
                    break;
            }

            return groups;
        }

        /// <summary>
        /// True for the plain (single-colour) Wireframe and Dots types of grid and mesh surfaces,
        /// and for a waterfall's plain Wireframe. Any other series type returns false.
        /// </summary>
        private bool cslzv(SurfaceSeries3DBase series)
        {
            if (series is SurfaceGridSeries3D)
            {
                SurfaceWireframeType3D wireframeType = (series as SurfaceGridSeries3D).m_wireframeType;
                if (wireframeType == SurfaceWireframeType3D.Wireframe || wireframeType == SurfaceWireframeType3D.Dots)
                {
                    return true;
                }
            }
            else if (series is SurfaceMeshSeries3D)
            {
                SurfaceWireframeType3D wireframeType = (series as SurfaceMeshSeries3D).m_wireframeType;
                if (wireframeType == SurfaceWireframeType3D.Wireframe || wireframeType == SurfaceWireframeType3D.Dots)
                {
                    return true;
                }
            }
            else if (series is WaterfallSeries3D)
            {
                if ((series as WaterfallSeries3D).m_wireframeStyle == WaterfallWireframeType.Wireframe)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// True for the wireframe or dots types coloured from source points. Waterfalls qualify
        /// only with WireframeSourcePointColored.
        /// </summary>
        private bool cslzw(SurfaceSeries3DBase series)
        {
            if (series is SurfaceGridSeries3D)
            {
                SurfaceWireframeType3D wireframeType = (series as SurfaceGridSeries3D).m_wireframeType;
                if (wireframeType == SurfaceWireframeType3D.WireframeSourcePointColored || wireframeType == SurfaceWireframeType3D.DotsSourcePointColored)
                {
                    return true;
                }
            }
            else if (series is SurfaceMeshSeries3D)
            {
                SurfaceWireframeType3D wireframeType = (series as SurfaceMeshSeries3D).m_wireframeType;
                if (wireframeType == SurfaceWireframeType3D.WireframeSourcePointColored || wireframeType == SurfaceWireframeType3D.DotsSourcePointColored)
                {
                    return true;
                }
            }
            else if (series is WaterfallSeries3D)
            {
                if ((series as WaterfallSeries3D).m_wireframeStyle == WaterfallWireframeType.WireframeSourcePointColored)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// True for the wireframe or dots types coloured by a palette over Y.
        /// </summary>
        private bool cslzx(SurfaceSeries3DBase series)
        {
            if (series is SurfaceGridSeries3D)
            {
                SurfaceWireframeType3D wireframeType = (series as SurfaceGridSeries3D).m_wireframeType;
                if (wireframeType == SurfaceWireframeType3D.WireframePalettedByY || wireframeType == SurfaceWireframeType3D.DotsPalettedByY)
                {
                    return true;
                }
            }
            else if (series is SurfaceMeshSeries3D)
            {
                SurfaceWireframeType3D wireframeType = (series as SurfaceMeshSeries3D).m_wireframeType;
                if (wireframeType == SurfaceWireframeType3D.WireframePalettedByY || wireframeType == SurfaceWireframeType3D.DotsPalettedByY)
                {
                    return true;
                }
            }
            else if (series is WaterfallSeries3D)
            {
                if ((series as WaterfallSeries3D).m_wireframeStyle == WaterfallWireframeType.WireframePalettedByY)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// True for the wireframe or dots types coloured by a palette over the data value.
        /// </summary>
        private bool cslzy(SurfaceSeries3DBase series)
        {
            if (series is SurfaceGridSeries3D)
            {
                SurfaceWireframeType3D wireframeType = (series as SurfaceGridSeries3D).m_wireframeType;
                if (wireframeType == SurfaceWireframeType3D.WireframePalettedByValue || wireframeType == SurfaceWireframeType3D.DotsPalettedByValue)
                {
                    return true;
                }
            }
            else if (series is SurfaceMeshSeries3D)
            {
                SurfaceWireframeType3D wireframeType = (series as SurfaceMeshSeries3D).m_wireframeType;
                if (wireframeType == SurfaceWireframeType3D.WireframePalettedByValue || wireframeType == SurfaceWireframeType3D.DotsPalettedByValue)
                {
                    return true;
                }
            }
            else if (series is WaterfallSeries3D)
            {
                if ((series as WaterfallSeries3D).m_wireframeStyle == WaterfallWireframeType.WireframePalettedByValue)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// True for any of the four Dots types on grid and mesh surfaces. Waterfalls and other
        /// series types return false.
        /// </summary>
        private bool cslzz(SurfaceSeries3DBase series)
        {
            if (series is SurfaceGridSeries3D)
            {
                SurfaceWireframeType3D wireframeType = (series as SurfaceGridSeries3D).m_wireframeType;
                if (wireframeType == SurfaceWireframeType3D.Dots || wireframeType == SurfaceWireframeType3D.DotsPalettedByY || wireframeType == SurfaceWireframeType3D.DotsSourcePointColored || wireframeType == SurfaceWireframeType3D.DotsPalettedByValue)
                {
                    return true;
                }
            }
            else if (series is SurfaceMeshSeries3D)
            {
                SurfaceWireframeType3D wireframeType = (series as SurfaceMeshSeries3D).m_wireframeType;
                if (wireframeType == SurfaceWireframeType3D.Dots || wireframeType == SurfaceWireframeType3D.DotsPalettedByY || wireframeType == SurfaceWireframeType3D.DotsSourcePointColored || wireframeType == SurfaceWireframeType3D.DotsPalettedByValue)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Finds a point on the rectangle's edge along the direction from centre to target. The
        /// direction is rotated into the rectangle's frame first, and the result is rotated back.
        /// The rotation is skipped when the angle modulo 2π is within cdDIT of zero.
        /// </summary>
        private Arction.RenderingDefinitions.PointFloat csmaa(Arction.RenderingDefinitions.PointFloat center, Arction.RenderingDefinitions.PointFloat target, RectangleRD rect, double angle)
        {
            bool rotated = System.Math.Abs(angle % (2 * System.Math.PI)) > cdDIT;
            Arction.RenderingDefinitions.PointFloat direction = target - center;
            if (rotated)
            {
                direction.Rotate((float)angle);
            }

            // inghs receives the half sizes and the slope -dx/dy. The result's sign follows dy, so
            // the point ends up on the side of the target.
            Arction.RenderingDefinitions.PointFloat intersection = MathRoutines.inghs(rect.Width / 2f, rect.Height / 2f, -direction.X / direction.Y) * (float)(direction.Y < 0 ? (-1) : 1);
            if (rotated)
            {
                intersection.Rotate(-(float)angle);
            }

            return center - intersection;
        }

        /// <summary>
        /// Turns specular and lighting on or off together and passes the opposite flag to cslyh.
        /// </summary>
        private void csmab(bool enabled)
        {
            m_rd.SetRenderState(RenderState.SpecularEnable, enabled);
            m_rd.SetRenderState(RenderState.Lighting, enabled);

            cslyh(!enabled);
        }

        /// <summary>
        /// PieChart draw.
        /// </summary>
        internal void csmac()
        {
            // With no rendering engine or pie view, an error is reported and the frame is skipped.
            if (m_rd == null || m_viewPie3D == null)
            {
                cslvn(MessageSeverity.RecoverableError, MessageType.NullReference, m_rd, "Rendering engine was not started -context (m_rd) is null.", null, false, null);
                return;
            }

            m_rd.InitializeXYDraw();

            // When flag dlyti is set in xmidv, wxqfn runs before the background and layout are
            // drawn.
            if (((System.Enum)m_viewPie3D.xmidv).HasFlag(ryebc.dlyti))
            {
                m_viewPie3D.wxqfn();
            }

            // The clip is set to an empty rectangle while the background is drawn without the
            // Z-buffer. The Z-buffer is switched on again before the 3D work.
            RectangleRD viewPort = RectangleRD.Empty;
            m_rd.SetClipRect(viewPort);

            m_rd.SetRenderState(RenderState.ZEnable, ZBufferType.DontUseZBuffer);
            cslte();
            m_rd.SetRenderState(RenderState.ZEnable, ZBufferType.UseZBuffer);
            // pieData is computed here with the measurement callbacks. It is drawn by csmaf only
            // after the 3D slices.
            ryecm pieData = m_viewPie3D.mtqlu(rdxmv, rdxnq);
            m_rd.SetMargins(m_viewPie3D.m_iMarginLeft, m_viewPie3D.m_iMarginTop, m_viewPie3D.m_iMarginRight, m_viewPie3D.m_iMarginBottom);
            if (m_viewPie3D != null)
            {
                m_viewPie3D.yspxo(this);
            }

            // The graph area becomes both viewport and clip for the 3D slices. The rectangle
            // returned by SetViewPort is kept for cslyn.
            RectangleRD graphArea = m_viewPie3D.xmids;
            viewPort = m_rd.SetViewPort(graphArea);
            m_rd.SetClipRect(graphArea);
            m_viewPie3D.krkfa();
            m_rd.PrepareFor3D(false);
            m_rd.SetViewAndProjectionMatrix(m_viewPie3D.m_camera.xmijn);
            m_rd.EnableAntiAlias(true);
            csmad();
            // XY drawing is initialised before each 2D stage, hvgef and cslyn first and csmaf
            // after, so 2D content is drawn after the 3D slices. hvgec is called last.
            m_rd.InitializeXYDraw();
            m_viewPie3D.hvgef();
            cslyn(viewPort);

            m_rd.InitializeXYDraw();
            csmaf(pieData);
            m_viewPie3D.hvgec();
        }

        /// <summary>
        /// Draws every pie slice as lit 3D geometry and then each visible slice title as 2D text.
        /// It leaves the world transform, lights, ambient colour and material reset for the next
        /// stage.
        /// </summary>
        private void csmad()
        {
            m_rd.SetTransform(TransformState.View, m_viewPie3D.m_camera.xmijd);
            m_rd.SetTransform(TransformState.Projection, m_viewPie3D.m_camera.xmijg);
            // The device check is taken before drawing so the XY state can be reinitialised after
            // the lights are switched off.
            bool reinitializeXYDraw = m_rd.GetDirectX() == FeatureNumberViewPie3D;
            if (m_viewPie3D.mtqls())
            {
                m_viewPie3D.mtqlp();
            }

            m_viewPie3D.mtqln();
            int sliceCount = m_viewPie3D.xmiiv;
            // Without slices, or with a total xmiiw of zero or less, nothing is drawn. This also
            // keeps the angle division by xmiiw from running.
            if (sliceCount < 1 || m_viewPie3D.xmiiw <= 0)
            {
                return;
            }

            List<ryedo> polygons = new List<ryedo>(sliceCount);
            var width = (double)m_viewPie3D.m_dimensions.m_dWidth;
            var height = (double)m_viewPie3D.m_dimensions.m_dHeight;
            var depth = (double)m_viewPie3D.m_dimensions.m_dDepth;
            double total = 0;
            double startAngle = MathRoutines.DegreesAsRadians(m_viewPie3D.m_dStartAngle);
            if (double.IsNaN(startAngle))
            {
                startAngle = 0;
            }

            // Non-NaN slices take consecutive angle ranges from cumulative absolute values. For
            // example, values 1 and 3 with xmiiw 4 and start 0 give 0..π/2 and π/2..2π.
            double angle = startAngle;
            Comparison<ryedo> comparison;
            List<Arction.RenderingDefinitions.Light3D> lights;
            SharpDX.Matrix transform;
            int sliceIndex;
            PieSlice slice;
            double endAngle;
            {
                sliceIndex = 0;
                while (sliceIndex < sliceCount)
                {
                    slice = m_viewPie3D.m_listPieItems[sliceIndex];
                    if (slice != null)
                    {
                        slice.yspxo(m_viewPie3D);
                    }

                    // A NaN value gives no polygon and does not advance the angle.
                    if (!double.IsNaN(slice.m_dValue))
                    {
                        total += System.Math.Abs(slice.m_dValue);
                        endAngle = (2 * System.Math.PI) * total / m_viewPie3D.xmiiw + startAngle;
                        if (double.IsNaN(endAngle))
                        {
                            endAngle = angle;
                        }

                        // Geometry is rebuilt only when xmiis is set. The camera-dependent update
                        // through ihupp still runs for every counted slice.
                        if (slice.xmiis)
                        {
                            slice.ypkxt(angle, endAngle, width, height, depth);
                        }

                        slice.xmiir.ihupp(m_viewPie3D.m_camera.xmijf);
                        polygons.Add(slice.xmiir);
                        angle = endAngle;
                    }

                    sliceIndex++;
                }
            }

            // sort original polygons
            comparison = csmae;
            // csmae orders the polygons by how they face the camera, so overlapping slices draw in
            // a fixed order.
            polygons.Sort(comparison);

            // prepare lighting
            lights = cslyc(m_viewPie3D);
            m_rd.SetLighting(lights, m_viewPie3D.m_camera.xmijf);

            m_rd.SetRenderState(RenderState.SpecularEnable, true);
            // Polygons are drawn from the end of the sorted list to the start.
            int polygonCount = polygons.Count;
            transform = m_mtxIdentity;
            for (int polygonIndex = polygonCount - 1; polygonIndex >= 0; polygonIndex--)
            {
                var polygon = polygons[polygonIndex];
                var pieSlice = polygon.nytrw;
                // Exploded slices are moved by their xmiim offset, and the others use the identity
                // transform.
                if (pieSlice.m_bExplode)
                {
                    transform = SharpDX.Matrix.Translation(pieSlice.xmiim);
                }
                else
                {
                    transform = m_mtxIdentity;
                }

                m_rd.SetTransform(TransformState.World, transform);
                var material = m_viewPie3D.m_material.xmiig;
                ColorRD originalEmissiveColor = material.m_emissiveColor;
                // A highlighted slice has its emissive colour blended toward the hover colour, or
                // toward rdxjh when blinking, the same way as cslzq. xmhzr records whether a
                // highlight is active.
                if (pieSlice.IsHighlighted())
                {
                    pieSlice.xmhzr = pieSlice.m_mouseHighlight != Highlight.Off;
                    ColorRD highlightColor = DefaultColors.srgim.jdoza();
                    if (pieSlice.m_bBlinkOnMouseOver)
                    {
                        rdxjz++;
                        highlightColor = rdxjh;
                    }

                    material.m_emissiveColor = material.m_emissiveColor.CalculateGradient(highlightColor, 50);
                }
                else
                {
                    pieSlice.xmhzr = false;
                }

                m_rd.SetMaterial(material);
                m_rd.DrawWith3DDrawData(polygon.nytrr);
                material.m_emissiveColor = originalEmissiveColor;
            }
            // reset
            m_rd.SetTransform(TransformState.World, m_mtxIdentity);
            m_rd.SetRenderState(RenderState.SpecularEnable, false);

            m_rd.SetRenderState(RenderState.Ambient, ColorRD.Black.ToArgb());
            m_rd.SetMaterial(m_viewPie3D.xminj);
            m_rd.DisableLights();
            if (reinitializeXYDraw)
            {
                m_rd.InitializeXYDraw();
            }

            // The title pass uses a viewport over the whole control, rdxkc by rdxkb, because
            // titles may fall outside the graph area.
            m_rd.SetViewPort(new RectangleRD(0, 0, rdxkc, rdxkb));
            m_viewPie3D.krkfa();
            m_rd.SetViewAndProjectionMatrix(m_viewPie3D.m_camera.xmijn);
            {
                int labelIndex = 0;
                while (labelIndex < sliceCount)
                {
                    var labelSlice = m_viewPie3D.m_listPieItems[labelIndex];
                    if (labelSlice.m_title.m_bVisible)
                    {
                        var titlePosition = default(SharpDX.Vector3);
                        // Titles sit at the slice centre or outside point. Any other alignment
                        // starts from the origin. The world offset is then added, plus half the
                        // pie height on Y.
                        switch (labelSlice.m_titleAlign)
                        {
                            case AlignmentPie3DTitle.Center:
                                {
                                    titlePosition = labelSlice.xmiin;
                                    break;
                                }

                            case AlignmentPie3DTitle.Outside:
                                {
                                    titlePosition = labelSlice.xmiio;
                                    break;
                                }
                        }

                        titlePosition.X += (float)labelSlice.m_title.m_worldOffset.m_dX;
                        titlePosition.Y += (float)(labelSlice.m_title.m_worldOffset.m_dY + m_viewPie3D.m_dimensions.m_dHeight / 2);
                        titlePosition.Z += (float)labelSlice.m_title.m_worldOffset.m_dZ;
                        m_viewPie3D.krkfa();
                        // The 3D title point is projected to screen coordinates through
                        // rdxix.krkfi.
                        SharpDX.Vector2 screenPosition = rdxix.krkfi(titlePosition, false);
                        var titlePoint = new PointFloat(screenPosition.X, screenPosition.Y);
                        string originalText = labelSlice.m_title.m_strTitleText;
                        // The cached size is cleared so cslzr measures the text that is about to
                        // be replaced.
                        labelSlice.m_title.xmioi = RectangleRD.Empty;
                        if (m_viewPie3D.m_titlesStyle == PieTitleStyle.Values)
                        {
                            labelSlice.m_title.m_strTitleText = labelSlice.m_dValue.ToString(m_viewPie3D.m_strTitlesNumberFormat);
                        }
                        else if (m_viewPie3D.m_titlesStyle == PieTitleStyle.Percents)
                        {
                            // Percent is the value's share of xmiiw. For example, 1 of 4 gives 25
                            // plus the unit symbol. Styles other than Values and Percents keep the
                            // title's own text.
                            var percent = labelSlice.m_dValue / m_viewPie3D.xmiiw * 100;
                            labelSlice.m_title.m_strTitleText = percent.ToString(m_viewPie3D.m_strTitlesNumberFormat) + EnginePublic.ValuePercentsUnitSymbol;
                        }

                        cslzr(titlePoint, labelSlice.m_title);
                        // The user's text is restored after drawing so the formatted value is
                        // shown only for this frame.
                        labelSlice.m_title.m_strTitleText = originalText;
                    }

                    labelIndex++;
                }
            }
            m_viewPie3D.krkfa();
            m_rd.SetViewAndProjectionMatrix(m_viewPie3D.m_camera.xmijn);
        }

        /// <summary>
        /// Sort comparison for pie polygons. Each polygon scores 0 to 2: one point for each of its
        /// nytrt and nytru vectors that has a positive dot product with the camera vector xmijf.
        /// Lower scores sort first, and ties are broken by ascending nytrv. For example, dots (0.5,
        /// -0.2) score 1 and dots (0.3, 0.4) score 2, so the second polygon sorts later and csmad
        /// draws it earlier.
        /// </summary>
        private int csmae(ryedo first, ryedo second)
        {
            float firstTopDot = SharpDX.Vector3.Dot(first.nytrt, m_viewPie3D.m_camera.xmijf);
            float secondTopDot = SharpDX.Vector3.Dot(second.nytrt, m_viewPie3D.m_camera.xmijf);
            float firstSideDot = SharpDX.Vector3.Dot(first.nytru, m_viewPie3D.m_camera.xmijf);
            float secondSideDot = SharpDX.Vector3.Dot(second.nytru, m_viewPie3D.m_camera.xmijf);
            int firstOrder = 0f < firstTopDot ? 1 : 0;
            firstOrder += 0f < firstSideDot ? 1 : 0;
            int secondOrder = 0f < secondTopDot ? 1 : 0;
            secondOrder += 0f < secondSideDot ? 1 : 0;
            if (firstOrder < secondOrder)
            {
                return -1;
            }
            else if (secondOrder < firstOrder)
            {
                return 1;
            }
            else if (first.nytrv < second.nytrv)
            {
                return -1;
            }
            else if (second.nytrv < first.nytrv)
            {
                return 1;
            }

            return 0;
        }
    }
}
