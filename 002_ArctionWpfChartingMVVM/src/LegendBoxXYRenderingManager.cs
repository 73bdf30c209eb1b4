/*
 * Sizes and places the legend boxes of an XY view before they are drawn. PrepareRendering stores
 * the view and then, for each box, measures its content and sets its width, height, rows, columns
 * and scroll ranges (CalculateMinSizeOfLegendBox with CalculateLegendBoxItemLayout). It then
 * derives edge and per-axis paddings from those sizes, positions each box (RenderLegendBox), and
 * derives the paddings again, because positioning can update the view's margins. Results are
 * written onto each box and its bounds object, while the instance keeps the view, the truncated
 * chart size, the paddings and the chart size used for the last positioning. The static helpers
 * measure intensity-scale items, compute offsets inside a box and positions on screen, and format
 * palette value labels; UpdateLegendBoxSizeAndPosition is a separate size-and-position path that
 * keeps its previous-size state on the chart rather than here.
 */
#region Using

using System;
using System.Collections.Generic;

using Arction.RenderingDefinitions;

using Arction.Wpf.ChartingMVVM.Axes;
using Arction.Wpf.ChartingMVVM.SeriesXY;
using Arction.Wpf.ChartingMVVM.Series3D;
using Arction.Wpf.ChartingMVVM.Titles;
using Arction.Wpf.ChartingMVVM.Views;
using Arction.Wpf.ChartingMVVM.Views.ViewXY;
using Arction.Wpf.ChartingMVVM.SeriesPolar;

#endregion

namespace Arction.Wpf.ChartingMVVM
{
    /// <summary>
    /// Holds the layout state of one XY view's legend boxes between the passes of PrepareRendering.
    /// The instance methods read the view through m_view and the results go onto each LegendBoxXY.
    /// The static members work only on their arguments, so they can be used without an instance.
    /// </summary>
    internal class LegendBoxXYRenderingManager
    {
        /// <summary>
        /// Set by PrepareRendering and cleared by ReleaseView. Every instance method except the
        /// constructor dereferences it, so CalculateLegendBoxPadding and the private helpers need
        /// PrepareRendering to have run first and ReleaseView not to have run since.
        /// </summary>
        ViewXY m_view;

        //Available dynamically connected series and their names used in the legend box categories
        internal const string m_strRenderingSeriesType_FreeformPointLine = "Freeform lines";
        /// <summary>
        /// This constant and its neighbours are the header texts that CalculateLegendBoxItemLayout
        /// measures and adds as category items when a box is categorised by series type. One header
        /// is added per series type that has at least one series shown in that box.
        /// </summary>
        internal const string m_strRenderingSeriesType_PointLine = "Point lines";
        internal const string m_strRenderingSeriesType_SampleData = "Sample data";
        internal const string m_strRenderingSeriesType_SampleDataBlock = "Sample data block";
        internal const string m_strRenderingSeriesType_ConstantLine = "Constant lines";
        internal const string m_strRenderingSeriesType_Bar = "Bars";
        internal const string m_strRenderingSeriesType_Band = "Bands";
        internal const string m_strRenderingSeriesType_Area = "Areas";
        internal const string m_strRenderingSeriesType_HighLow = "High/Low's";
        internal const string m_strRenderingSeriesType_IntensityGrid = "Intensity grids";
        internal const string m_strRenderingSeriesType_IntensityMesh = "Intensity meshes";
        internal const string m_strRenderingSeriesType_IntensityPolygon = "Polygons";
        internal const string m_strRenderingSeriesType_PersistenceLayer = "Persistence layers";
        internal const string m_strRenderingSeriesType_Stock = "Stock";
        internal const string m_strRenderingSeriesType_LineCollection = "Line Collection";

        /// <summary>
        /// Used as the general pixel gap in nearly every width and height sum below, not only
        /// between a checkbox and its text. The static helpers take a parameter with the same name
        /// that hides this constant inside their bodies.
        /// </summary>
        internal const int MarginBetweenCheckboxAndText = 4;

        /// <summary>
        /// Chart width and height truncated to int. Both CalculateMinSizeOfLegendBox and
        /// RenderLegendBox overwrite them at entry, so they only hold the size passed in the
        /// current call.
        /// </summary>
        int m_rectChartWidthInt;
        int m_rectChartHeightInt;

        #region auto legend box padding
        /// <summary>
        /// Edge paddings: the largest outer size among the boxes docked at each chart edge. They
        /// are reset and rebuilt only when the view has auto-spacing of legend boxes turned on;
        /// otherwise they keep whatever values they last had.
        /// </summary>
        internal float m_fLegendBoxTopPadding = 0;
        internal float m_fLegendBoxRightPadding = 0;
        internal float m_fLegendBoxBottomPadding = 0;
        internal float m_fLegendBoxLeftPadding = 0;
        /// <summary>
        /// Per-axis paddings for boxes placed at the top or bottom of the graph area. There is one
        /// slot per Y-axis segment or stacked axis, or a single slot for the layered layout. They
        /// are reallocated on each padding pass and set to null when the view has no axis layout.
        /// </summary>
        internal float[] m_arrLegendBoxTopPaddingOfAxis;
        internal float[] m_arrLegendBoxBottomPaddingOfAxis;
        internal float m_fLegendBoxExtraPadding;
        #endregion

        //Chart size used in the previous position calculation
        double m_dPreviousChartHeight = -double.MaxValue;
        /// <summary>
        /// Chart size seen by the last RenderLegendBox call that took the size-changed branch. The
        /// fields start at -MaxValue so that the first call always counts as a change. All boxes of
        /// the view share them, so after a resize only the first visible box positioned in that
        /// pass takes the size-changed branch; the boxes after it go to the user-positioned or
        /// recalculated branch.
        /// </summary>
        double m_dPreviousChartWidth = -double.MaxValue;

        #region Constructor

        /// <summary>
        /// No setup is needed here; all working state is set by PrepareRendering.
        /// </summary>
        public LegendBoxXYRenderingManager()
        {
        }

        #endregion

        #region Setup scales

        /// <summary>
        /// Runs the whole layout for the view's boxes in a fixed order. First each box's checkbox
        /// size is scaled and its size is measured. Then paddings are derived from those sizes.
        /// Then each box is positioned, and paddings are derived again. Positions depend on the
        /// sizes, and positioning can change the view margins, which is why the padding pass runs
        /// twice. dLegendBoxItemSpacing only sets a minimum item height during measuring and is
        /// stored on the bounds during positioning.
        /// </summary>
        public void PrepareRendering(
            ViewXY xy,
            LightningChart.TextMeasureDelegate renderTemp,
            double rectChartWidth,
            double rectChartHeight,
            int dLegendBoxItemSpacing,
            float fScale)
        {
            // Kept for later calls; CalculateLegendBoxPadding and the private helpers read the
            // view only through this field.
            this.m_view = xy;

            // With no boxes the method returns before any padding pass, so the padding fields keep
            // their values from the previous call.
            if ((m_view.m_listLegendBoxes == null) || m_view.m_listLegendBoxes.Count < 1)
            {
                //There are no legend boxes.
                return;
            }

            //Prepare and update sizes of all legend boxes
            for (int i = 0; i < m_view.m_listLegendBoxes.Count; i++)
            {
                if (m_view.m_listLegendBoxes[i] != null)
                {
                    m_view.m_listLegendBoxes[i].ResetValueCalculations(m_view);
                }

                // Scales the base checkbox size by fScale and truncates. For example, base 12 at
                // fScale 1.5 gives 18, and base 11 at 1.5 gives 16.5, stored as 16.
                m_view.m_listLegendBoxes[i].m_iCheckboxSize = (int)(m_view.m_listLegendBoxes[i].m_iLegendBoxCheckBoxSizeBase * fScale);
                // The bool result is ignored. The measured size, row and column counts and offsets
                // land on the box and its bounds object, which the padding and positioning steps
                // then read.
                CalculateMinSizeOfLegendBox(i, renderTemp, rectChartWidth, rectChartHeight, dLegendBoxItemSpacing, fScale);
            }

            //Calculate paddings
            CalculateLegendBoxPadding();


            //Update paddings, calculate new positions for all legend boxes
            for (int i = 0; i < m_view.m_listLegendBoxes.Count; i++)
            {
                // Positioning must follow the first padding pass and every box's measurement,
                // because it reads the box size from m_boundsObjectInternal and may call the
                // view's UpdateMargins when that size changed.
                RenderLegendBox(i, renderTemp, rectChartWidth, rectChartHeight, dLegendBoxItemSpacing);
            }

            //update paddings
            CalculateLegendBoxPadding();
        }

        /// <summary>
        /// After this call the instance methods throw on m_view until PrepareRendering sets it
        /// again.
        /// </summary>
        public void ReleaseView()
        {
            m_view = null;
        }

        #endregion

        #region CalculateLegendBoxPadding

        /// <summary>
        /// Rebuilds the paddings from the current box sizes. Top and bottom boxes contribute height
        /// plus twice the border width, and left and right boxes contribute width only. Boxes
        /// placed at the top or bottom of the graph area feed the per-axis arrays instead of the
        /// edge fields. Nothing changes when auto-spacing is off. Positions not listed in the
        /// switch, such as Manual, add nothing.
        /// </summary>
        public void CalculateLegendBoxPadding()
        {
            if (m_view.m_bAutoSpaceLegendBoxes)
            {
                m_fLegendBoxTopPadding = 0;
                m_fLegendBoxRightPadding = 0;
                m_fLegendBoxBottomPadding = 0;
                m_fLegendBoxLeftPadding = 0;

                // Becomes true only when per-axis arrays were allocated in this pass. Without it,
                // the graph-margin and graph-area cases are skipped, so they never index a stale
                // or null array.
                bool bAxesExist = false;
                YAxesLayout yAxesLayout = YAxesLayout.Layered;
                // With no axis layout the arrays are dropped, and the local layout stays Layered
                // only as a default; bAxesExist stays false, so no per-axis padding is recorded.
                if (m_view.m_axisLayout != null)
                {
                    yAxesLayout = m_view.m_axisLayout.m_YAxesLayout;
                    // Segmented layout gets one slot per Y-axis segment. With a null or empty
                    // segment list the arrays keep their previous allocation, but bAxesExist stays
                    // false, so they are not written.
                    if (yAxesLayout == YAxesLayout.Segmented)
                    {
                        if (m_view.m_axisLayout.m_listYAxisSegments != null)
                        {
                            if (0 < m_view.m_axisLayout.m_listYAxisSegments.Count)
                            {
                                m_arrLegendBoxTopPaddingOfAxis = new float[m_view.m_axisLayout.m_listYAxisSegments.Count];
                                m_arrLegendBoxBottomPaddingOfAxis = new float[m_view.m_axisLayout.m_listYAxisSegments.Count];
                                bAxesExist = true;
                            }
                        }
                    }
                    else if (yAxesLayout == YAxesLayout.Layered)
                    {
                        // The layered layout shares one plot area, so every graph-area box maps to
                        // slot 0.
                        m_arrLegendBoxTopPaddingOfAxis = new float[1];
                        m_arrLegendBoxBottomPaddingOfAxis = new float[1];
                        bAxesExist = true;
                    }
                    else if (yAxesLayout == YAxesLayout.Stacked)
                    {
                        if (m_view.m_listYAxes != null)
                        {
                            if (0 < m_view.m_listYAxes.Count)
                            {
                                // Stacked layout gets one slot per Y axis. The box's segment index
                                // selects the slot, and out-of-range indices fall back to 0 in
                                // DetermineYAxisSeriesIndexForLegendBoxCalculation.
                                m_arrLegendBoxTopPaddingOfAxis = new float[m_view.m_listYAxes.Count];
                                m_arrLegendBoxBottomPaddingOfAxis = new float[m_view.m_listYAxes.Count];
                                bAxesExist = true;
                            }
                        }
                    }
                }
                else
                {
                    m_arrLegendBoxTopPaddingOfAxis = null;
                    m_arrLegendBoxBottomPaddingOfAxis = null;
                }

                if (m_view.m_listLegendBoxes != null)
                {
                    foreach (LegendBoxXY lb in m_view.m_listLegendBoxes)
                    {
                        // Outer height of the box. For example, a height of 40 with a border width
                        // of 2 gives 44. Only the vertical positions use this value; left and
                        // right positions use the bounds width without the border.
                        int lbBoundsY2 = lb.m_boundsObjectInternal.Height + (lb.m_iBorderWidth * 2);

                        switch (lb.m_position)
                        {
                            case LegendBoxPosition.TopLeft:
                            case LegendBoxPosition.TopCenter:
                            case LegendBoxPosition.TopRight:
                                // Each edge keeps the maximum over its boxes, so two
                                // TopLeft/TopRight boxes 30 and 44 high leave a top padding of 44.
                                if (m_fLegendBoxTopPadding < lbBoundsY2)
                                {
                                    m_fLegendBoxTopPadding = lbBoundsY2;
                                }

                                break;

                            case LegendBoxPosition.BottomLeft:
                            case LegendBoxPosition.BottomCenter:
                            case LegendBoxPosition.BottomRight:
                                if (m_fLegendBoxBottomPadding < lbBoundsY2)
                                {
                                    m_fLegendBoxBottomPadding = lbBoundsY2;
                                }

                                break;

                            case LegendBoxPosition.LeftCenter:
                                // LeftCenter and RightCenter count even when no axes exist, unlike
                                // the graph-margin variants below, which need bAxesExist.
                                if (m_fLegendBoxLeftPadding < lb.m_boundsObjectInternal.Width)
                                {
                                    m_fLegendBoxLeftPadding = lb.m_boundsObjectInternal.Width;
                                }

                                break;

                            case LegendBoxPosition.GraphLeftMarginCenter:
                                if (bAxesExist && m_fLegendBoxLeftPadding < lb.m_boundsObjectInternal.Width)
                                {
                                    m_fLegendBoxLeftPadding = lb.m_boundsObjectInternal.Width;
                                }

                                break;

                            case LegendBoxPosition.RightCenter:
                                if (m_fLegendBoxRightPadding < lb.m_boundsObjectInternal.Width)
                                {
                                    m_fLegendBoxRightPadding = lb.m_boundsObjectInternal.Width;
                                }

                                break;

                            case LegendBoxPosition.GraphRightMarginCenter:
                                if (bAxesExist && m_fLegendBoxRightPadding < lb.m_boundsObjectInternal.Width)
                                {
                                    m_fLegendBoxRightPadding = lb.m_boundsObjectInternal.Width;
                                }

                                break;

                            case LegendBoxPosition.GraphTopLeft:
                            case LegendBoxPosition.GraphTopCenter:
                            case LegendBoxPosition.GraphTopRight:

                                if (bAxesExist)
                                {
                                    //Determine axis index
                                    int iAxisIndex = DetermineYAxisSeriesIndexForLegendBoxCalculation(yAxesLayout, lb);

                                    // Keeps the tallest box per axis slot. For example, two
                                    // GraphTopLeft boxes on segment 1 with heights 20 and 36 leave
                                    // slot 1 at 36.
                                    if (m_arrLegendBoxTopPaddingOfAxis[iAxisIndex] < lbBoundsY2)
                                    {
                                        m_arrLegendBoxTopPaddingOfAxis[iAxisIndex] = lbBoundsY2;
                                    }
                                }

                                break;

                            case LegendBoxPosition.GraphBottomLeft:
                            case LegendBoxPosition.GraphBottomCenter:
                            case LegendBoxPosition.GraphBottomRight:

                                if (bAxesExist)
                                {
                                    //Determine axis index
                                    int iAxisIndex = DetermineYAxisSeriesIndexForLegendBoxCalculation(yAxesLayout, lb);

                                    if (m_arrLegendBoxBottomPaddingOfAxis[iAxisIndex] < lbBoundsY2)
                                    {
                                        m_arrLegendBoxBottomPaddingOfAxis[iAxisIndex] = lbBoundsY2;
                                    }
                                }

                                break;
                        }
                    }
                }
            }
        }

        #endregion

        #region GraphLegendBoxPosition Check

        /// <summary>
        /// Maps a box to a slot of the per-axis padding arrays. Layered always gives 0. Stacked
        /// gives the box's segment index when it lies within the Y-axis list and 0 otherwise, so
        /// index 5 with 3 axes gives 0. Segmented returns the segment index as it is. Any other
        /// layout gives 0.
        /// </summary>
        int DetermineYAxisSeriesIndexForLegendBoxCalculation(YAxesLayout enumYAxesLayout, LegendBoxXY lb)
        {
            if (enumYAxesLayout == YAxesLayout.Layered)
            {
                return 0;
            }
            else if (enumYAxesLayout == YAxesLayout.Stacked)
            {
                if (0 <= lb.m_iSegmentIndex && lb.m_iSegmentIndex < m_view.m_listYAxes.Count)
                {
                    return lb.m_iSegmentIndex;
                }
            }
            else if (enumYAxesLayout == YAxesLayout.Segmented)
            {
                return lb.m_iSegmentIndex;
            }

            return 0;
        }
        #endregion

        #region CalculateMinSizeOfLegendBox

        /// <summary>
        /// Measures one box and fixes its size. It gets text heights and a common item height,
        /// measures intensity items and their in-box offsets, asks CalculateLegendBoxItemLayout for
        /// rows, columns and column width, applies auto-size or the stored user size with scroll
        /// ranges, clamps to the minimum size, and writes everything to the box and its bounds
        /// object. It returns false for a null or invisible box and true otherwise.
        /// </summary>
        private bool CalculateMinSizeOfLegendBox(int i, LightningChart.TextMeasureDelegate renderTemp, double rectChartWidth, double rectChartHeight, int dLegendBoxItemSpacing, float fScale)
        {
            // Caches the chart size as int for CalculateLegendBoxItemLayout, which uses it to
            // decide when items spill into more rows or columns.
            m_rectChartWidthInt = (int)rectChartWidth;
            m_rectChartHeightInt = (int)rectChartHeight;
            LegendBoxXY lb = m_view.m_listLegendBoxes[i];
            if (lb == null)
            {
                return false;
            }

            // A fresh bounds object is built before the visibility test, so even an invisible box
            // replaces last pass's bounds, and CalculateLegendBoxPadding reads the new one.
            // RenderLegendBox fills in the position later.
            lb.m_boundsObjectInternal = new RectangleRDXY(lb, renderTemp, fScale);

            if (!lb.m_bVisible)
            {
                return false;
            }

            int titleHeight = 0;
            int unitsHeight = 0;
            int valueLabelHeight = 0;
            float legendItemWidth = 0;
            int intensityItemHeight = 0;
            int titleLineCount = 0;
            PointInt legendItemPosition = new PointInt();
            PointInt legendTextPosition = new PointInt();
            PointInt intensityScalePosition = new PointInt();

            SharedFont fontSeriesTitle = lb.m_fontSeriesTitle;
            SharedFont fontCategory = lb.m_fontCategory;
            SharedFont fontUnitsText = lb.m_fontUnitsText;
            SharedFont fontValueText = lb.m_fontValueText;

            // Heights come from the measuring delegate for each font, so they follow the current
            // font sizes and the scale applied by the caller.
            int seriesTitleHeight = LegendBoxTextMetrics.GetTextHeight(fontSeriesTitle, renderTemp); //Get text height with given font
            int categoryHeight = LegendBoxTextMetrics.GetTextHeight(fontCategory, renderTemp);       // -"-

            // With series-type categorization only series titles set the item height; other
            // categorizations also show category texts, so the taller font wins. For example, a
            // title of 14 and a category of 16 give 16.
            int itemHeight = seriesTitleHeight;
            if (lb.m_enumCategorization != LegendBoxCategorization.SeriesType)
            {
                itemHeight = Math.Max(seriesTitleHeight, categoryHeight);
            }

            if (lb.m_bShowCheckboxes)
            {
                // A checkbox needs its size plus the gap, so a 16-pixel checkbox raises a 16-pixel
                // item height to 20.
                itemHeight = Math.Max(itemHeight, lb.m_iCheckboxSize + MarginBetweenCheckboxAndText);
            }


            // Creates the view's layer list on first use, so the code below and
            // CalculateLegendBoxItemLayout can iterate it without null checks.
            if (m_view.m_listIntensityPersistenceLayers == null)
            {
                m_view.m_listIntensityPersistenceLayers = new List<PersistentSeriesRenderingLayerBase>();
            }

            // Intensity series are taken for this box only, but every persistence layer of the
            // view is appended without any box filter. So each box with intensity scales measures
            // all layers.
            List<IntensitySeriesBase> listIntensitySeries = new List<IntensitySeriesBase>(m_view.GetIntensitySeries(i));
            List<object> listIntensityItems = new List<object>(listIntensitySeries.Count + m_view.m_listIntensityPersistenceLayers.Count);
            listIntensityItems.AddRange(listIntensitySeries);
            listIntensityItems.AddRange(m_view.m_listIntensityPersistenceLayers.ToArray());


            int iIntensityLayerCount = 0;
            // Scales are measured only when the box has a visible intensity-scale settings object
            // and at least one intensity item. Otherwise only title line counts are gathered.
            bool bShowIntensityScales = lb.m_legendBoxIntensityScale != null
                && lb.m_legendBoxIntensityScale.m_bVisible
                && 0 < listIntensityItems.Count;

            // True when every series shown in this box is an intensity series, and also when none
            // is shown. DetermineIntensityLegendBoxMargins uses it to decide whether icon width is
            // added for vertical layouts.
            bool bOnlyIntensityInLegend = true;
            IList<SeriesBaseXY> seriesAll = m_view.GetSeries(i);

            foreach (SeriesBaseXY series in seriesAll)
            {
                if (!(series is IntensitySeriesBase) && series.m_bShowInLegendBox)
                {
                    bOnlyIntensityInLegend = false;
                    break;
                }
            }

            // The maxima below start at zero and grow across all intensity items through the ref
            // arguments. The box therefore sizes every intensity item to the widest title, units
            // and labels found.
            if (0 < listIntensityItems.Count)
            {
                int titleWidth = 0;
                int unitsWidth = 0;
                int valueLabelWidth = 0;
                int minValueLabelWidth = 0;
                int maxValueLabelWidth = 0;
                int minValueLabelHeight = 0;
                int lastValueLabelWidth = 0;

                // Border thickness around the scale, counted on both sides. For example, a scale
                // border of 2 gives 4.
                int iIntensityScaleTitle_thickness = lb.m_legendBoxIntensityScale.m_iScaleBorderWidth * 2;

                bool bValueLabelsPresent = false;
                foreach (object objectItem in listIntensityItems)
                {
                    ValueRangePalette valuerangepalette = null;
                    BorderedFilledTitle borderedfilledtitle = null;
                    string surfacetitle = "";

                    if (objectItem is IntensitySeriesBase)
                    {
                        IntensitySeriesBase surfaceseries = objectItem as IntensitySeriesBase;
                        // Series hidden from the legend are skipped entirely, so they neither
                        // count nor widen the scale area.
                        if (!surfaceseries.m_bShowInLegendBox)
                        {
                            continue;
                        }

                        valuerangepalette = surfaceseries.m_palette;
                        borderedfilledtitle = surfaceseries.m_title;
                        surfacetitle = surfaceseries.m_strUnitsText;
                    }
                    else if (objectItem is PersistentSeriesRenderingIntensityLayer)
                    {
                        // The layer is counted before its text-visibility check.
                        // iIntensityLayerCount therefore includes layers whose text is hidden, and
                        // CalculateLegendBoxItemLayout adds one header row in the vertical layout
                        // whenever this count is above zero.
                        iIntensityLayerCount++;

                        PersistentSeriesRenderingIntensityLayer res = objectItem as PersistentSeriesRenderingIntensityLayer;
                        if (!res.m_bShowTextInLegendBox)
                        {
                            continue;
                        }

                        valuerangepalette = res.m_palette;
                        borderedfilledtitle = res.m_titleItem.m_objTitle;
                        surfacetitle = res.m_strUnitsText;
                    }
                    else
                    {
                        //unknown type, not supported
                        continue;
                    }

                    // Full measurement of title, units, value labels and item height is done only
                    // when scales are shown. Otherwise only the number of title lines is tracked,
                    // for the bounds object.
                    if (bShowIntensityScales)
                    {
                        DetermineIntensityLegendBoxMargins(lb,
                            lb.m_legendBoxIntensityScale, //LegendBoxSurfaces
                            bOnlyIntensityInLegend,
                            lb.m_layout,
                            MarginBetweenCheckboxAndText,
                            fontSeriesTitle,
                            fontUnitsText,
                            fontValueText,
                            iIntensityScaleTitle_thickness,
                            objectItem, valuerangepalette, borderedfilledtitle, surfacetitle, renderTemp,
                            ref titleWidth, ref titleHeight, ref unitsWidth, ref unitsHeight, ref valueLabelWidth, ref valueLabelHeight,
                            ref minValueLabelWidth, ref maxValueLabelWidth, ref minValueLabelHeight, ref lastValueLabelWidth,
                            ref legendItemWidth, ref intensityItemHeight, ref titleLineCount);

                        // Accumulates across items whether any palette shows value labels. The
                        // result goes into SetupLegendBoxMargins in the parameter named
                        // bTitlePresent.
                        bValueLabelsPresent |= DetermineIntensityLegendBoxMaximumValueLabelLength(valuerangepalette);
                    }
                    else
                    {
                        // Title lines are split on '\n', so "Temp\nK" counts as 2 lines, and the
                        // bounds keep the largest count over all items.
                        string[] lines = borderedfilledtitle.m_strTitleText.Split('\n');

                        if (titleLineCount < lines.Length)
                        {
                            titleLineCount = lines.Length;
                        }
                    }

                }


                if (bShowIntensityScales)
                {
                    // Runs once after the loop, so the offsets are computed from the maxima over
                    // all intensity items rather than from the last item alone.
                    SetupLegendBoxMargins(lb,
                        lb.m_legendBoxIntensityScale,
                        titleWidth, titleHeight, unitsWidth, unitsHeight,
                        valueLabelWidth, valueLabelHeight,
                        minValueLabelWidth, maxValueLabelWidth, minValueLabelHeight, lastValueLabelWidth,
                        (int)legendItemWidth, intensityItemHeight, bValueLabelsPresent,
                        fontUnitsText,
                        iIntensityScaleTitle_thickness,
                        renderTemp,
                        ref legendItemPosition,
                        ref legendTextPosition,
                        ref intensityScalePosition);
                }
                else if (lb.m_bShowCheckboxes)
                {
                    // Without scales, item text starts after the checkbox plus two gaps, and the
                    // series title is centred vertically in the item. With a 16-pixel checkbox, X
                    // becomes 16 + 8 = 24; with an item height of 20 and a title height of 14, Y
                    // is 10 - 7 = 3.
                    legendItemPosition.X = lb.m_iCheckboxSize + MarginBetweenCheckboxAndText * 2;
                    legendItemPosition.Y = itemHeight / 2 - seriesTitleHeight / 2;
                }
            }


            // Sets a floor on the item height from the caller's spacing. A spacing of 4 gives at
            // least 5 + 8 = 13 pixels.
            itemHeight = Math.Max(itemHeight, 5 + dLegendBoxItemSpacing * 2);
            // An intensity item with its scale and labels is usually taller than a text row. Every
            // row then takes that height, so rows stay uniform.
            itemHeight = Math.Max(itemHeight, intensityItemHeight);

            int iLegendBoxColumnCount = 1;
            int iLegendBoxRowCount = 1;
            int iColumnWidth = 1;

            // Gets the grid of the box. Rows and columns start at 1 and column width starts at 1
            // before the call, and the call only raises the column width from that starting value.
            CalculateLegendBoxItemLayout(lb, m_view, m_rectChartWidthInt, m_rectChartHeightInt, seriesAll, renderTemp,
                (int)legendItemWidth, fontSeriesTitle, fontCategory, itemHeight, listIntensityItems, iIntensityLayerCount, i,
                ref iLegendBoxColumnCount, ref iLegendBoxRowCount, ref iColumnWidth);

            // Overwrites the parameter with the border width plus 5 (border 2 gives 7). From here
            // it is the inner padding added on each side of the size sums; the caller's spacing
            // only served as the item-height floor above.
            dLegendBoxItemSpacing = lb.m_iBorderWidth + 5;

            // While the box is being dragged it switches to Manual placement, so automatic docking
            // no longer repositions it.
            if (lb.m_interactionState == UserInteractiveObject.InteractionState.Drag)
            {
                lb.SetPositionInternal(LegendBoxPosition.Manual);
            }
            else if (lb.m_bAllowMouseResize && lb.m_interactionState == UserInteractiveObject.InteractionState.Resize && lb.m_bAutoSize)
            {
                lb.m_bAutoSize = false;
                lb.UpdateAutoSizeState();

                if (lb.m_layout == LegendBoxLayout.HorizontalRowSpan)
                {
                    lb.m_layout = LegendBoxLayout.Horizontal;
                }
                else if (lb.m_layout == LegendBoxLayout.VerticalColumnSpan)
                {
                    lb.m_layout = LegendBoxLayout.Vertical;
                }

                // The internal-update flag is raised only for the duration of the property write
                // and cleared right after. The same bracketing is used for every
                // dependency-property write in this class.
                lb.m_bInternalUpdate = true;
                lb.SetCurrentValue(LegendBoxBase.LayoutProperty, lb.m_layout);
                lb.m_bInternalUpdate = false;
            }

            int iNewLegendBoxHeight = 0;
            int iNewLegendBoxWidth = 0;

            if (lb.m_bAutoSize)
            {
                // Auto-size fits the content exactly. For example, 3 rows of 20 with a padding of
                // 7 give 60 + 14 = 74, and 1 column of 120 gives 120 + 14 = 134.
                iNewLegendBoxHeight = iLegendBoxRowCount * itemHeight + 2 * dLegendBoxItemSpacing;
                iNewLegendBoxWidth = iLegendBoxColumnCount * iColumnWidth + 2 * dLegendBoxItemSpacing;
                //Used for identifying that width/height have been set.
                lb.m_bHeightInitialized = true;
                lb.m_bWidthInitialized = true;
            }
            else
            {
                // Without auto-size, the first pass still starts from the content size and marks
                // it as initialised. Later passes keep the stored user size and let scroll bars
                // cover any overflow.
                int iHeight;
                if (lb.m_bHeightInitialized == false)
                {
                    iNewLegendBoxHeight = iLegendBoxRowCount * itemHeight + 2 * dLegendBoxItemSpacing;
                    iHeight = iNewLegendBoxHeight;

                    //Used for identifying that height has been set.
                    lb.m_bHeightInitialized = true;
                }
                else
                {
                    iHeight = lb.m_iHeight;
                }

                int iWidth;
                if (lb.m_bWidthInitialized == false)
                {
                    iNewLegendBoxWidth = iLegendBoxColumnCount * iColumnWidth + 2 * dLegendBoxItemSpacing;
                    iWidth = iNewLegendBoxWidth;

                    //Used for identifying that width has been set.
                    lb.m_bWidthInitialized = true;
                }
                else
                {
                    iWidth = lb.m_iWidth;
                }

                // calculate minimum size
                int iMinHeight = iLegendBoxRowCount * itemHeight + 2 * dLegendBoxItemSpacing;
                // Content size needed to show all rows and columns without scrolling. The scroll
                // tests below compare it with the size the box actually has.
                int iMinWidth = iLegendBoxColumnCount * iColumnWidth + 2 * dLegendBoxItemSpacing;

                // check values if scrollbar's size needs to be taken into account
                int scrollBarHeight;
                int scrollBarWidth;

                // Reserves room for a visible scroll bar as its thickness plus its border on both
                // sides. The vertical test below subtracts the horizontal bar's height and the
                // horizontal test subtracts the vertical bar's width.
                switch (lb.m_scrollBarVisibility)
                {
                    case LegendBoxBase.LegendBoxScrollBarVisibility.Both:
                        scrollBarHeight = (int)(lb.m_horizontalScrollBar.m_size.m_dHeight + 2 * lb.m_horizontalScrollBar.m_border.m_dWidth);
                        scrollBarWidth = (int)(lb.m_verticalScrollBar.m_size.m_dWidth + 2 * lb.m_verticalScrollBar.m_border.m_dWidth);
                        break;

                    case LegendBoxBase.LegendBoxScrollBarVisibility.Horizontal:
                        scrollBarHeight = (int)(lb.m_horizontalScrollBar.m_size.m_dHeight + 2 * lb.m_horizontalScrollBar.m_border.m_dWidth);
                        scrollBarWidth = 0;
                        break;

                    case LegendBoxBase.LegendBoxScrollBarVisibility.Vertical:
                        scrollBarHeight = 0;
                        scrollBarWidth = (int)(lb.m_verticalScrollBar.m_size.m_dWidth + 2 * lb.m_verticalScrollBar.m_border.m_dWidth);
                        break;

                    case LegendBoxBase.LegendBoxScrollBarVisibility.None:
                    default:
                        scrollBarHeight = 0;
                        scrollBarWidth = 0;
                        break;
                }


                // Vertical scrolling is needed when the inner content height exceeds the inner
                // visible height. For example, content 200, border 2, box 100 and horizontal bar
                // 12: 196 > 100 - 16 = 84, so the maximum becomes 195 and the large change 84.
                if (iMinHeight - 2 * lb.m_iBorderWidth > iHeight - (2 * lb.m_iBorderWidth + scrollBarHeight))
                {
                    // scrollbar is needed
                    lb.m_verticalScrollBar.m_dMaximum = (ulong)(iMinHeight - 2 * lb.m_iBorderWidth - 1L);
                    lb.m_verticalScrollBar.m_dLargeChange = (ulong)(long)(iHeight - (2 * lb.m_iBorderWidth + scrollBarHeight));
                }
                else
                {
                    // scrollbar is not needed
                    lb.m_verticalScrollBar.m_dValue = 0;
                    // When everything fits, the scroll position returns to the top, and a large
                    // change one past the maximum makes the thumb span the whole range.
                    lb.m_verticalScrollBar.m_dLargeChange = lb.m_verticalScrollBar.m_dMaximum + 1;
                }


                // Same test across the width. For example, content width 300, border 2, box width
                // 150 and vertical bar 12: 296 > 134, so the maximum becomes 295 and the large
                // change 134.
                if (iMinWidth - 2 * lb.m_iBorderWidth > iWidth - (2 * lb.m_iBorderWidth + scrollBarWidth))
                {
                    // scrollbar is needed
                    lb.m_horizontalScrollBar.m_dMaximum = (ulong)(iMinWidth - 2 * lb.m_iBorderWidth - 1L);
                    lb.m_horizontalScrollBar.m_dLargeChange = (ulong)(long)(iWidth - (2 * lb.m_iBorderWidth + scrollBarWidth));
                }
                else
                {
                    // scrollbar is not needed
                    lb.m_horizontalScrollBar.m_dValue = 0;
                    lb.m_horizontalScrollBar.m_dLargeChange = lb.m_horizontalScrollBar.m_dMaximum + 1;
                }

                // A box that is not auto-sized keeps its current size even when content is larger;
                // the scroll ranges set above cover the difference.
                iNewLegendBoxHeight = iHeight;
                iNewLegendBoxWidth = iWidth;
            }


            // Clamps to the minimum size of the base class after auto-size or the user size has
            // been chosen, so neither can produce a smaller box.
            if (iNewLegendBoxWidth < LegendBoxBase.MinWidth)
            {
                iNewLegendBoxWidth = LegendBoxBase.MinWidth;
            }

            if (iNewLegendBoxHeight < LegendBoxBase.MinHeight)
            {
                iNewLegendBoxHeight = LegendBoxBase.MinHeight;
            }

            // The fields are set before the property writes, so code reading either sees the same
            // size.
            lb.m_iHeight = iNewLegendBoxHeight;
            lb.m_iWidth = iNewLegendBoxWidth;

            // update height & width exactly
            lb.m_bInternalUpdate = true;
            lb.SetCurrentValue(LegendBoxBase.HeightProperty, iNewLegendBoxHeight);
            lb.SetCurrentValue(LegendBoxBase.WidthProperty, iNewLegendBoxWidth);
            lb.m_bInternalUpdate = false;

            // The bounds object carries everything the drawing step needs: size, grid counts, row
            // height, column width, title metrics and the offsets of items, text and scale inside
            // the box.
            lb.m_boundsObjectInternal.Width = iNewLegendBoxWidth;
            lb.m_boundsObjectInternal.Height = iNewLegendBoxHeight;
            lb.m_boundsObjectInternal.m_iLegendBoxColumnCount = iLegendBoxColumnCount;
            lb.m_boundsObjectInternal.m_iLegendBoxRowCount = iLegendBoxRowCount;
            lb.m_boundsObjectInternal.m_iCategoryHeight = itemHeight;
            lb.m_boundsObjectInternal.m_iRectLegendItemWidth = iColumnWidth;
            lb.m_boundsObjectInternal.m_iSeriesNameHeight = seriesTitleHeight;
            lb.m_boundsObjectInternal.m_iTitleLineCount = titleLineCount;
            lb.m_boundsObjectInternal.m_iTitleHeight = titleHeight;
            lb.m_boundsObjectInternal.m_legendTextPosition = legendTextPosition;
            lb.m_boundsObjectInternal.m_legendItemPosition = legendItemPosition;
            lb.m_boundsObjectInternal.m_intensityScalePosition = intensityScalePosition;

            return true;
        }
        #endregion

        #region RenderLegendBox

        /// <summary>
        /// Places one box and finishes its bounds object. There are three cases: the chart size
        /// changed since the last positioning, the box was placed by the user, or the position is
        /// recomputed from the docking enum. The final position is kept, a size change triggers the
        /// view's margin update, the position is converted to axis values, and series lists and
        /// fonts are attached to the bounds.
        /// </summary>
        private void RenderLegendBox(int i, LightningChart.TextMeasureDelegate renderTemp, double rectChartWidth, double rectChartHeight, int iMarginBetweenLegendBoxAndText)
        {
            m_rectChartWidthInt = (int)rectChartWidth;
            m_rectChartHeightInt = (int)rectChartHeight;
            LegendBoxXY lb = m_view.m_listLegendBoxes[i];
            if (lb == null)
            {
                return;
            }

            if (!lb.m_bVisible)
            {
                return;
            }

            // Series and intensity items are gathered again here, the same way as during
            // measuring, so the bounds carry the lists for drawing.
            IList<SeriesBaseXY> seriesAll = m_view.GetSeries(i);

            SharedFont fontSeriesTitle = lb.m_fontSeriesTitle;
            SharedFont fontCategory = lb.m_fontCategory;

            if (m_view.m_listIntensityPersistenceLayers == null)
            {
                m_view.m_listIntensityPersistenceLayers = new List<PersistentSeriesRenderingLayerBase>();
            }

            List<IntensitySeriesBase> listIntensitySeries = new List<IntensitySeriesBase>(m_view.GetIntensitySeries(i));
            List<object> listIntensityAllSeries = new List<object>(listIntensitySeries.Count + m_view.m_listIntensityPersistenceLayers.Count);
            listIntensityAllSeries.AddRange(listIntensitySeries);
            listIntensityAllSeries.AddRange(m_view.m_listIntensityPersistenceLayers.ToArray());

            int x = 0;
            int y = 0;

            // Compares with the size from the last size-changed pass, which is shared across all
            // boxes and starts at -MaxValue, so the very first call always enters this branch.
            if (m_dPreviousChartHeight != rectChartHeight || m_dPreviousChartWidth != rectChartWidth)
            {
                // A user-placed box keeps its last position when the chart is resized rather than
                // being docked again.
                if (lb.m_bUserPositioned)
                {
                    x = lb.m_iLastPositionX;
                    y = lb.m_iLastPositionY;
                }
                else
                {
                    // Margin and offsets are passed as 0, so the position depends only on the
                    // docking enum, the box size, the chart size and the shadow offset.
                    PointInt position = CalculateLegendBoxPosition(lb.m_position, m_view, 0, 0, 0, lb.m_shadow,
                        lb.m_boundsObjectInternal.Width, lb.m_boundsObjectInternal.Height, m_rectChartWidthInt, m_rectChartHeightInt);
                    x = position.X;
                    y = position.Y;

                    // A visible chart title pushes docked boxes out of its way. Top positions move
                    // down by the rendered title height when the alignment's numeric value is 0 to
                    // 4, and bottom positions move up when it is 7 to 11. For example, a 30-pixel
                    // title moves a TopLeft box from y 0 to 30.
                    LightningChart chart = m_view.m_owner as LightningChart;
                    if (chart != null && chart.m_title != null && chart.m_title.m_bVisible)
                    {
                        int iAlign = (int)chart.m_title.m_enumAlign;

                        if ((lb.m_position == LegendBoxPosition.TopLeft || lb.m_position == LegendBoxPosition.TopCenter || lb.m_position == LegendBoxPosition.TopRight)
                            && 0 <= iAlign && iAlign <= 4)
                        {
                            y += (int)chart.m_title.m_dRenderedHeight;
                        }
                        else if ((lb.m_position == LegendBoxPosition.BottomLeft || lb.m_position == LegendBoxPosition.BottomCenter || lb.m_position == LegendBoxPosition.BottomRight)
                            && 7 <= iAlign && iAlign <= 11)
                        {
                            y -= (int)chart.m_title.m_dRenderedHeight;
                        }
                    }
                }

                // Remembers this size, so the next box in the same pass and later passes see no
                // change until the chart is resized again.
                m_dPreviousChartHeight = rectChartHeight;
                m_dPreviousChartWidth = rectChartWidth;
            }
            else if (lb.m_bUserPositioned)
            {
                // While dragging, the position is the drag start plus the accumulated delta. The
                // mouse point is also stored relative to the chart size minus the right and bottom
                // margins: x 300 on an 800-wide chart with a right margin of 100 gives 300 / 700 ≈
                // 0.43. Flags record whether the mouse is over the left or right margin or
                // vertically inside the graph.
                if (lb.m_interactionState == UserInteractiveObject.InteractionState.Drag)
                {
                    PointInt dragPosition = new PointInt(lb.m_iDragStartX + lb.m_iDragDeltaX, lb.m_iDragStartY + lb.m_iDragDeltaY);
                    lb.m_fRelativePositionX = (float)lb.m_lastMousePosition.X / (m_rectChartWidthInt - m_view.m_iMarginRight);
                    lb.m_fRelativePositionY = (float)lb.m_lastMousePosition.Y / (m_rectChartHeightInt - m_view.m_iMarginBottom);
                    lb.m_bInLeftMargin = lb.m_lastMousePosition.X <= m_view.m_iMarginLeft;
                    lb.m_bInRightMargin = m_rectChartWidthInt - m_view.m_iMarginRight <= lb.m_lastMousePosition.X;
                    lb.m_bInsideGraphVertically = m_view.m_iMarginTop <= lb.m_lastMousePosition.Y
                        && lb.m_lastMousePosition.Y <= m_rectChartHeightInt - m_view.m_iMarginBottom;
                    x = dragPosition.X;
                    y = dragPosition.Y;
                }
                else
                {
                    x = lb.m_iLastPositionX;
                    y = lb.m_iLastPositionY;
                }

                // The offset field and the Offset dependency properties are both updated, so code
                // reading either sees where the box now is.
                lb.m_offset.m_iX = x;
                lb.m_offset.m_iY = y;
                lb.m_bInternalUpdate = true;
                lb.Offset.SetCurrentValue(PointIntXY.XProperty, x);
                lb.Offset.SetCurrentValue(PointIntXY.YProperty, y);
                lb.m_bInternalUpdate = false;
            }
            else
            {
                // The normal case: not resized and not user-placed. The position is recomputed
                // each pass from the docking enum with the same title adjustment as the resize
                // branch, using the box's owner as the view.
                PointInt position = CalculateLegendBoxPosition(lb.m_position, lb.m_owner as ViewBase, 0, 0, 0, lb.m_shadow,
                    lb.m_boundsObjectInternal.Width, lb.m_boundsObjectInternal.Height, m_rectChartWidthInt, m_rectChartHeightInt);
                x = position.X;
                y = position.Y;

                LightningChart chart = m_view.m_owner as LightningChart;
                if (chart != null && chart.m_title != null && chart.m_title.m_bVisible)
                {
                    int iAlign = (int)chart.m_title.m_enumAlign;

                    if ((lb.m_position == LegendBoxPosition.TopLeft || lb.m_position == LegendBoxPosition.TopCenter || lb.m_position == LegendBoxPosition.TopRight)
                        && 0 <= iAlign && iAlign <= 4)
                    {
                        y += (int)chart.m_title.m_dRenderedHeight;
                    }
                    else if ((lb.m_position == LegendBoxPosition.BottomLeft || lb.m_position == LegendBoxPosition.BottomCenter || lb.m_position == LegendBoxPosition.BottomRight)
                        && 7 <= iAlign && iAlign <= 11)
                    {
                        y -= (int)chart.m_title.m_dRenderedHeight;
                    }
                }
            }

            // Stored for the next pass. The resize branch and the non-dragging user-placed branch
            // read it back.
            lb.m_iLastPositionX = x;
            lb.m_iLastPositionY = y;

            // A box whose outer size changed since last pass makes the view recompute its margins.
            // The second padding pass in PrepareRendering runs after this.
            if (lb.m_boundsObjectInternal.Width != lb.m_iPreviousWidth || lb.m_boundsObjectInternal.Height != lb.m_iPreviousHeight)
            {
                m_view.UpdateMargins();
                lb.m_iPreviousWidth = lb.m_boundsObjectInternal.Width;
                lb.m_iPreviousHeight = lb.m_boundsObjectInternal.Height;
            }

            // A box without assigned axes uses the first X and Y axes of the view to convert its
            // position.
            AxisX axisX = lb.m_assignedXAxis;
            AxisY axisY = lb.m_assignedYAxis;
            if (axisX == null)
            {
                axisX = m_view.m_listXAxes != null ? m_view.m_listXAxes[0] : null;
            }

            if (axisY == null)
            {
                axisY = m_view.m_listYAxes != null ? m_view.m_listYAxes[0] : null;
            }

            double dValueX;
            double dValueY;
            // Converts the pixel position into axis values. X is converted with the extra false
            // argument and Y with the default overload, and the pair is kept as the box position
            // in data coordinates.
            axisX.CoordToValue(x, out dValueX, false);
            axisY.CoordToValue(y, out dValueY);
            lb.m_positionInAxisValues = new PointDouble2D(dValueX, dValueY);

            lb.m_boundsObjectInternal.X = x;
            lb.m_boundsObjectInternal.Y = y;
            // Stores the caller's item spacing, not the border-based padding that
            // CalculateMinSizeOfLegendBox used for sizing.
            lb.m_boundsObjectInternal.m_iItemSpacing = iMarginBetweenLegendBoxAndText;
            lb.m_boundsObjectInternal.m_listSeries = seriesAll;
            lb.m_boundsObjectInternal.m_listIntensityItems = listIntensityAllSeries;
            lb.m_boundsObjectInternal.m_fontCategory = fontCategory;
            lb.m_boundsObjectInternal.m_fontSeriesTitle = fontSeriesTitle;
        }

        #endregion

        #region CalculateLegendBoxItemLayout

        /// <summary>
        /// Works out the grid of one box. It adds the series-type header items, measures every
        /// shown series and persistence layer to find the widest item, and counts items or item
        /// heights. Horizontal layouts put items in columns, wrapping into rows for
        /// HorizontalRowSpan. Vertical layouts stack rows, spreading into columns for
        /// VerticalColumnSpan. Results go through the three ref parameters; headers are also
        /// written into the box's bounds object.
        /// </summary>
        private static void CalculateLegendBoxItemLayout(
            LegendBoxXY lb,
            ViewXY view,
            int iChartWidth,
            int iChartHeight,
            IList<SeriesBaseXY> seriesAll,
            LightningChart.TextMeasureDelegate renderTemp,
            int iMinimumItemWidth,
            SharedFont fontSeriesTitle,
            SharedFont fontCategory,
            int iItemHeight,
            List<object> listIntensityItems,
            int iIntensityLayerCount,
            int iLegendBoxIndex,
            ref int iLegendBoxColumnCount,
            ref int iLegendBoxRowCount,
            ref int iColumnWidth)
        {
            // Starts at int.MinValue so the first measured width always replaces it. If nothing is
            // measured, the later Math.Max calls leave the column width at its incoming value.
            float newLegendBoxValueWidth = int.MinValue;
            int iMaxStringWidth = int.MinValue;
            string category = "";
            SharedFont fontValueText = lb.m_fontValueText;

            // Same test as in CalculateMinSizeOfLegendBox, repeated here because this static
            // method has no access to that local.
            bool bOnlyIntensityInLegend = true;
            foreach (SeriesBaseXY series in seriesAll)
            {
                if (!(series is IntensitySeriesBase) && series.m_bShowInLegendBox)
                {
                    bOnlyIntensityInLegend = false;
                    break;
                }
            }

            // Counts header items and legend items; in the horizontal layout it becomes the column
            // count before any wrapping.
            int iItemCount = 0;

            //Category headers of the series types
            if (lb.m_enumCategorization == LegendBoxCategorization.SeriesType)
            {
                if (view.m_listFreeformPointLineSeries != null)
                {
                    foreach (FreeformPointLineSeries series in view.m_listFreeformPointLineSeries)
                    {
                        if (series.m_bShowInLegendBox && series.m_iLegendBoxIndex == iLegendBoxIndex)
                        {
                            ViewBase.AddLegendBoxCategoryItem(renderTemp, m_strRenderingSeriesType_FreeformPointLine, lb.m_boundsObjectInternal, ref lb.m_boundsObjectInternal.m_categoryFreeformPointLine, ref iItemCount);
                            break;
                        }
                    }
                }

                // This list, like the constant-line, area, high-low and intensity-mesh lists
                // further down, is iterated without a null test, so the view must provide a list
                // here, even an empty one.
                foreach (PointLineSeries series in view.m_listPointLineSeries)
                {
                    if (series.m_bShowInLegendBox && series.m_iLegendBoxIndex == iLegendBoxIndex)
                    {
                        ViewBase.AddLegendBoxCategoryItem(renderTemp, m_strRenderingSeriesType_PointLine, lb.m_boundsObjectInternal, ref lb.m_boundsObjectInternal.m_categoryPointLine, ref iItemCount);
                        break;
                    }
                }

                if (view.m_listSampleDataSeries != null)
                {
                    foreach (SampleDataSeries series in view.m_listSampleDataSeries)
                    {
                        if (series.m_bShowInLegendBox && series.m_iLegendBoxIndex == iLegendBoxIndex)
                        {
                            ViewBase.AddLegendBoxCategoryItem(renderTemp, m_strRenderingSeriesType_SampleData, lb.m_boundsObjectInternal, ref lb.m_boundsObjectInternal.m_categorySampleData, ref iItemCount);
                            break;
                        }
                    }
                }

                if (view.m_listSampleDataBlockSeries != null)
                {
                    foreach (SampleDataBlockSeries series in view.m_listSampleDataBlockSeries)
                    {
                        if (series.m_bShowInLegendBox && series.m_iLegendBoxIndex == iLegendBoxIndex)
                        {
                            ViewBase.AddLegendBoxCategoryItem(renderTemp, m_strRenderingSeriesType_SampleDataBlock, lb.m_boundsObjectInternal, ref lb.m_boundsObjectInternal.m_categorySampleDataBlock, ref iItemCount);
                            break;
                        }
                    }
                }

                foreach (ConstantLine series in view.m_listConstantLineSeries)
                {
                    if (series.m_bShowInLegendBox && series.m_iLegendBoxIndex == iLegendBoxIndex)
                    {
                        ViewBase.AddLegendBoxCategoryItem(renderTemp, m_strRenderingSeriesType_ConstantLine, lb.m_boundsObjectInternal, ref lb.m_boundsObjectInternal.m_categoryConstantLine, ref iItemCount);
                        break;
                    }
                }

                if (view.m_listBarSeries != null)
                {
                    foreach (BarSeries series in view.m_listBarSeries)
                    {
                        if (series.m_bShowInLegendBox && series.m_iLegendBoxIndex == iLegendBoxIndex)
                        {
                            ViewBase.AddLegendBoxCategoryItem(renderTemp, m_strRenderingSeriesType_Bar, lb.m_boundsObjectInternal, ref lb.m_boundsObjectInternal.m_categoryBar, ref iItemCount);
                            break;
                        }
                    }
                }

                if (view.m_listBands != null)
                {
                    foreach (Band series in view.m_listBands)
                    {
                        if (series.m_bShowInLegendBox && series.m_iLegendBoxIndex == iLegendBoxIndex)
                        {
                            ViewBase.AddLegendBoxCategoryItem(renderTemp, m_strRenderingSeriesType_Band, lb.m_boundsObjectInternal, ref lb.m_boundsObjectInternal.m_categoryBand, ref iItemCount);
                            break;
                        }
                    }
                }

                foreach (AreaSeries series in view.m_listAreaSeries)
                {
                    if (series.m_bShowInLegendBox && series.m_iLegendBoxIndex == iLegendBoxIndex)
                    {
                        ViewBase.AddLegendBoxCategoryItem(renderTemp, m_strRenderingSeriesType_Area, lb.m_boundsObjectInternal, ref lb.m_boundsObjectInternal.m_categoryArea, ref iItemCount);
                        break;
                    }
                }

                foreach (HighLowSeries series in view.m_listHighLowSeries)
                {
                    if (series.m_bShowInLegendBox && series.m_iLegendBoxIndex == iLegendBoxIndex)
                    {
                        ViewBase.AddLegendBoxCategoryItem(renderTemp, m_strRenderingSeriesType_HighLow, lb.m_boundsObjectInternal, ref lb.m_boundsObjectInternal.m_categoryHighLow, ref iItemCount);
                        break;
                    }
                }

                if (view.m_listIntensityGridSeries != null)
                {
                    foreach (IntensityGridSeries series in view.m_listIntensityGridSeries)
                    {
                        if (series.m_bShowInLegendBox && series.m_iLegendBoxIndex == iLegendBoxIndex)
                        {
                            ViewBase.AddLegendBoxCategoryItem(renderTemp, m_strRenderingSeriesType_IntensityGrid, lb.m_boundsObjectInternal, ref lb.m_boundsObjectInternal.m_categoryIntensityGrid, ref iItemCount);
                            break;
                        }
                    }
                }

                foreach (IntensityMeshSeries series in view.m_listIntensityMeshSeries)
                {
                    if (series.m_bShowInLegendBox && series.m_iLegendBoxIndex == iLegendBoxIndex)
                    {
                        ViewBase.AddLegendBoxCategoryItem(renderTemp, m_strRenderingSeriesType_IntensityMesh, lb.m_boundsObjectInternal, ref lb.m_boundsObjectInternal.m_categoryIntensityMesh, ref iItemCount);
                        break;
                    }
                }

                if (view.m_listPolygonSeries != null)
                {
                    foreach (PolygonSeries series in view.m_listPolygonSeries)
                    {
                        if (series.m_bShowInLegendBox && series.m_iLegendBoxIndex == iLegendBoxIndex)
                        {
                            ViewBase.AddLegendBoxCategoryItem(renderTemp, m_strRenderingSeriesType_IntensityPolygon, lb.m_boundsObjectInternal, ref lb.m_boundsObjectInternal.m_categoryPolygon, ref iItemCount);
                            break;
                        }
                    }
                }

                if (view.m_listStockStickSeries != null)
                {
                    foreach (StockSeries series in view.m_listStockStickSeries)
                    {
                        if (series.m_bShowInLegendBox && series.m_iLegendBoxIndex == iLegendBoxIndex)
                        {
                            ViewBase.AddLegendBoxCategoryItem(renderTemp, m_strRenderingSeriesType_Stock, lb.m_boundsObjectInternal, ref lb.m_boundsObjectInternal.m_categoryStock, ref iItemCount);
                            break;
                        }
                    }
                }

                if (view.m_listLineCollections != null)
                {
                    foreach (LineCollection series in view.m_listLineCollections)
                    {
                        if (series.m_bShowInLegendBox && series.m_iLegendBoxIndex == iLegendBoxIndex)
                        {
                            ViewBase.AddLegendBoxCategoryItem(renderTemp, m_strRenderingSeriesType_LineCollection, lb.m_boundsObjectInternal, ref lb.m_boundsObjectInternal.m_categoryLineCollection, ref iItemCount);
                            break;
                        }
                    }
                }

                // The persistence-layer header is added once if any intensity layer shows its
                // text. Unlike the series headers, it does not check the legend box index.
                foreach (PersistentSeriesRenderingLayerBase layerBase in view.m_listIntensityPersistenceLayers)
                {
                    if (layerBase is PersistentSeriesRenderingIntensityLayer && (layerBase as PersistentSeriesRenderingIntensityLayer).m_bShowTextInLegendBox)
                    {
                        ViewBase.AddLegendBoxCategoryItem(renderTemp, m_strRenderingSeriesType_PersistenceLayer, lb.m_boundsObjectInternal, ref lb.m_boundsObjectInternal.m_categoryPersistenceLayer, ref iItemCount);
                        break;
                    }
                }
            }

            // Horizontal layouts give each item its own column and use one column width, the
            // widest item, for all of them.
            if ((lb.m_layout == LegendBoxLayout.Horizontal) ||
                (lb.m_layout == LegendBoxLayout.HorizontalRowSpan))
            {
                foreach (SeriesBaseXY seriesBase in seriesAll)
                {
                    // An item counts only when the series supplies legend text and belongs to this
                    // box; the text comes back in category for measuring.
                    if (seriesBase.TryGetLegendBoxTextItem(out category) && seriesBase.m_iLegendBoxIndex == iLegendBoxIndex)
                    {
                        iItemCount++;

                        RectangleRD elementBounds = renderTemp.Invoke(category, fontSeriesTitle);

                        if (seriesBase is IntensitySeriesBase)
                        {
                            IntensitySeriesBase surfaceseries = seriesBase as IntensitySeriesBase;

                            // Intensity series use the scale-aware width calculation, which raises
                            // newLegendBoxValueWidth directly when its item is wider.
                            DetermineIntensityLegendBoxValueWidth(lb,
                                lb.m_legendBoxIntensityScale, //LegendBoxSurfaces
                                bOnlyIntensityInLegend,
                                MarginBetweenCheckboxAndText,
                                renderTemp,
                                ref newLegendBoxValueWidth,
                                surfaceseries,
                                surfaceseries.m_palette,
                                surfaceseries.m_strUnitsText,
                                ref elementBounds);
                        }
                        else
                        {
                            // Plain item width is gap, optional checkbox plus gap, optional icon
                            // plus gap, text, and a trailing gap. With a 16 checkbox, a 12 icon
                            // and 80 text: 4 + 20 + 16 + 80 + 4 = 124.
                            int iLegendItemWidth = MarginBetweenCheckboxAndText;

                            //Icon margin
                            if (lb.m_bShowCheckboxes) { iLegendItemWidth += lb.m_iCheckboxSize + MarginBetweenCheckboxAndText; }
                            if (lb.m_bShowIcons) { iLegendItemWidth += lb.m_iIconSize + MarginBetweenCheckboxAndText; }

                            iLegendItemWidth += (int)(elementBounds.Width + MarginBetweenCheckboxAndText);

                            if (newLegendBoxValueWidth < iLegendItemWidth)
                            {
                                newLegendBoxValueWidth = iLegendItemWidth;
                            }
                        }

                    }
                }

                // Each intensity layer whose text is shown adds its own column and width. The
                // layer list was created by the caller, so it is not null here.
                foreach (PersistentSeriesRenderingLayerBase persistenceOrIntens in view.m_listIntensityPersistenceLayers)
                {
                    if (persistenceOrIntens is PersistentSeriesRenderingIntensityLayer)
                    {
                        PersistentSeriesRenderingIntensityLayer layer = persistenceOrIntens as PersistentSeriesRenderingIntensityLayer;

                        if (!layer.m_bShowTextInLegendBox)
                        {
                            continue;
                        }

                        iItemCount++;

                        RectangleRD elementBounds = renderTemp.Invoke(layer.m_titleItem.m_strTitleText, fontSeriesTitle);

                        int iLegendItemWidth = MarginBetweenCheckboxAndText;
                        int iMaxValueLegendLabelWidth = 0;  //Width of the widest value text
                        int iMinValueLegendLabelWidth = 0;  //Width of min value text
                        int iMaxValueTextWidth = 0;         //Width of max value text

                        // Measures the minimum value label, the last step's label and the widest
                        // label of the layer's palette, using the value font.
                        DetermineValueLabelWidths(renderTemp, persistenceOrIntens, layer.m_palette, fontValueText,
                            ref iMinValueLegendLabelWidth, ref iMaxValueTextWidth, ref iMaxValueLegendLabelWidth);

                        int iScaleSizeDim1 = lb.m_legendBoxIntensityScale.m_iScaleSizeDim1;

                        // With the title on top, a checkbox replaces the starting gap rather than
                        // adding to it. The item is then as wide as the title or the scale plus
                        // widest label, whichever is larger. For example, a scale of 100, a label
                        // of 30 and a title of 80 add 100 + 30 + 4.
                        if (lb.m_legendBoxIntensityScale.m_surfaceScaleTitlePosition == SurfaceLegendBoxTitlePosition.Top)
                        {
                            if (lb.m_bShowCheckboxes)
                            {
                                iLegendItemWidth = lb.m_iCheckboxSize + MarginBetweenCheckboxAndText;
                            }

                            if (elementBounds.Width < iScaleSizeDim1 + iMaxValueLegendLabelWidth)
                            {
                                iLegendItemWidth += iScaleSizeDim1 + iMaxValueLegendLabelWidth + MarginBetweenCheckboxAndText;
                            }
                            else
                            {
                                iLegendItemWidth += (int)elementBounds.Width + MarginBetweenCheckboxAndText;
                            }
                        }
                        else
                        {
                            // With the title at the side, the title's height, not its width, is
                            // added, together with half the minimum label, the scale length and
                            // half the last label.
                            if (lb.m_bShowCheckboxes)
                            {
                                iLegendItemWidth += lb.m_iCheckboxSize;
                            }

                            iLegendItemWidth += (int)elementBounds.Height + iMinValueLegendLabelWidth / 2 + iScaleSizeDim1 + iMaxValueTextWidth / 2 + MarginBetweenCheckboxAndText;
                        }

                        if (newLegendBoxValueWidth < iLegendItemWidth)
                        {
                            newLegendBoxValueWidth = iLegendItemWidth;
                        }
                    }
                }

                // With Y-axes categorization, every Y axis that has a series shown in this box
                // adds one item, and the widest axis title, in the category font, sets the minimum
                // column width.
                if (lb.m_enumCategorization == LegendBoxCategorization.YAxes && view.m_listYAxes != null && view.m_listYAxes.Count != 0)
                {
                    int iAxisIndex = -1;
                    foreach (AxisY axis in view.m_listYAxes)
                    {
                        iAxisIndex++;

                        if (IsYAxisShownInLegendBox(view, iAxisIndex, iLegendBoxIndex))
                        {
                            RectangleRD axisBounds = renderTemp.Invoke(axis.m_title.m_strTitleText, fontCategory);
                            iItemCount++;
                            if (axisBounds.Width > iMaxStringWidth)
                            {
                                iMaxStringWidth = (int)axisBounds.Width;
                            }
                        }
                    }
                }

                // The bounds object's WidthMinimum sets a floor, so short texts still give a
                // usable column.
                if (iMaxStringWidth < lb.m_boundsObjectInternal.WidthMinimum)
                {
                    iMaxStringWidth = lb.m_boundsObjectInternal.WidthMinimum;
                }

                // The column width is the largest of: item width, header or axis title width, and
                // the minimum item width that the caller passes in from intensity measuring.
                iColumnWidth = Math.Max(iColumnWidth, (int)newLegendBoxValueWidth);
                iColumnWidth = Math.Max(iColumnWidth, iMaxStringWidth);
                iColumnWidth = Math.Max(iColumnWidth, iMinimumItemWidth);

                iLegendBoxColumnCount = iItemCount;
                iLegendBoxRowCount = 1;

                //Calculate rows
                if (iColumnWidth * iItemCount > iChartWidth && lb.m_layout == LegendBoxLayout.HorizontalRowSpan)
                {
                    iLegendBoxRowCount = (int)Math.Ceiling((float)iColumnWidth * iItemCount / iChartWidth);

                    // Rows never exceed items, which keeps the column count at 1 or more, so the
                    // loop below ends.
                    if (iLegendBoxRowCount > iItemCount)
                    {
                        iLegendBoxRowCount = iItemCount;
                    }

                    //Item count in each row
                    iLegendBoxColumnCount = (int)Math.Floor((float)iItemCount / iLegendBoxRowCount);

                    while (iLegendBoxColumnCount > 0)
                    {
                        if ((iLegendBoxColumnCount * iLegendBoxRowCount) >= iItemCount)
                        {
                            break;
                        }

                        iLegendBoxRowCount++;
                    }
                }
            }
            else
            {
                // Vertical layouts sum the pixel height of all items and later turn the total into
                // a row count.
                int totalLegendItemHeight = 0;

                //Determine maximum item width, maximum height

                foreach (SeriesBaseXY seriesBase in seriesAll)
                {
                    if (seriesBase.TryGetLegendBoxTextItem(out category) && seriesBase.m_iLegendBoxIndex == iLegendBoxIndex)
                    {
                        RectangleRD elementBounds = renderTemp.Invoke(category, fontSeriesTitle);
                        totalLegendItemHeight += iItemHeight;

                        if (seriesBase is IntensitySeriesBase)
                        {
                            IntensitySeriesBase surfaceseries = seriesBase as IntensitySeriesBase;

                            DetermineIntensityLegendBoxValueWidth(lb,
                                lb.m_legendBoxIntensityScale,
                                bOnlyIntensityInLegend,
                                MarginBetweenCheckboxAndText,
                                renderTemp,
                                ref newLegendBoxValueWidth,
                                surfaceseries,
                                surfaceseries.m_palette,
                                surfaceseries.m_strUnitsText,
                                ref elementBounds);
                        }
                        else
                        {
                            // Same parts as the horizontal item, but the gap after the text is
                            // added only when categorization is not by series type.
                            int iLegendItemWidth = MarginBetweenCheckboxAndText;

                            //Text item
                            iLegendItemWidth += (int)elementBounds.Width;

                            //Add some space after text item (if present)
                            if (lb.m_enumCategorization != LegendBoxCategorization.SeriesType)
                            {
                                iLegendItemWidth += MarginBetweenCheckboxAndText;
                            }

                            //Icon margin
                            if (lb.m_bShowCheckboxes)
                            {
                                iLegendItemWidth += lb.m_iCheckboxSize + MarginBetweenCheckboxAndText;
                            }

                            if (lb.m_bShowIcons)
                            {
                                iLegendItemWidth += lb.m_iIconSize + MarginBetweenCheckboxAndText;
                            }


                            if (newLegendBoxValueWidth < iLegendItemWidth)
                            {
                                newLegendBoxValueWidth = iLegendItemWidth;
                            }
                        }
                    }
                }


                // Intensity layers add one item height each. Their width is measured here directly
                // from the layer's palette and format string instead of through
                // DetermineValueLabelWidths.
                foreach (PersistentSeriesRenderingLayerBase persistenceOrIntens in view.m_listIntensityPersistenceLayers)
                {
                    if (persistenceOrIntens is PersistentSeriesRenderingIntensityLayer)
                    {
                        PersistentSeriesRenderingIntensityLayer layer = persistenceOrIntens as PersistentSeriesRenderingIntensityLayer;

                        if (!layer.m_bShowTextInLegendBox)
                        {
                            continue;
                        }

                        totalLegendItemHeight += iItemHeight;

                        RectangleRD elementBounds = renderTemp.Invoke(layer.m_titleItem.m_strTitleText, fontSeriesTitle);

                        int iLegendItemWidth = MarginBetweenCheckboxAndText;
                        int iMarginX_low_text = 0;          //Space between intensity bar and max/min text
                        int iMinValueLegendLabelWidth = 0;  //Width of min value text
                        int iMaxValueLegendLabelWidth = 0;  //Width of max value text
                        int iMaxValueTextWidth = 0;         //Width space of max/min text with margins

                        //Determine iLegendItemWidth
                        string strMaxRangeValue = layer.m_palette.m_dMinValue.ToString(layer.m_strLegendBoxValuesFormat);
                        RectangleRD maxValueLegendLabelSize = renderTemp.Invoke(strMaxRangeValue, fontValueText);
                        // The first measured text is the palette minimum value formatted with the
                        // layer's format string, and its width is kept as the minimum-label width.
                        iMinValueLegendLabelWidth = (int)maxValueLegendLabelSize.Width;

                        //Determine all value lables max width
                        int iListCount = layer.m_palette.m_listStepsSorted.Count;
                        // Every step except the last contributes to the widest-label width; the
                        // last step is measured separately below.
                        for (int i2 = 0; i2 < (iListCount - 1); i2++)
                        {
                            maxValueLegendLabelSize = renderTemp.Invoke(layer.m_palette.m_listStepsSorted[i2].m_dMaxValue.ToString(layer.m_strLegendBoxValuesFormat), fontValueText);
                            if (iMaxValueLegendLabelWidth < maxValueLegendLabelSize.Width)
                            {
                                iMaxValueLegendLabelWidth = (int)maxValueLegendLabelSize.Width;
                            }
                        }

                        //Maximum text width
                        maxValueLegendLabelSize = renderTemp.Invoke(layer.m_palette.m_listStepsSorted[iListCount - 1].m_dMaxValue.ToString(layer.m_strLegendBoxValuesFormat), fontValueText);
                        // The last step's label width is kept on its own for the final comparison.
                        iMaxValueTextWidth = (int)maxValueLegendLabelSize.Width;

                        //set column width (bigger)
                        if (iMaxValueLegendLabelWidth < iMinValueLegendLabelWidth)
                        {
                            iMaxValueLegendLabelWidth = iMinValueLegendLabelWidth;
                        }

                        if (iMaxValueLegendLabelWidth < iMaxValueTextWidth)
                        {
                            iMaxValueLegendLabelWidth = iMaxValueTextWidth;
                        }

                        // The scale's second dimension is used as the horizontal space that the
                        // scale bar takes before the labels.
                        iMarginX_low_text = lb.m_legendBoxIntensityScale.m_iScaleSizeDim2;

                        // With the title on top, there are three cases. A title narrower than the
                        // scale adds scale, gap, widest label and gap. A title narrower than scale
                        // plus label adds scale, label and gap. Otherwise the title width plus a
                        // gap is added. For example, a scale of 20, a label of 40 and a title of
                        // 50 fall in the second case: 20 + 40 + 4.
                        if (lb.m_legendBoxIntensityScale.m_surfaceScaleTitlePosition == SurfaceLegendBoxTitlePosition.Top)
                        {
                            if (lb.m_bShowCheckboxes)
                            {
                                iLegendItemWidth = Math.Max(lb.m_iCheckboxSize, iMinValueLegendLabelWidth / 2) + MarginBetweenCheckboxAndText;
                            }

                            if (elementBounds.Width < iMarginX_low_text)
                            {
                                iLegendItemWidth += iMarginX_low_text + MarginBetweenCheckboxAndText + iMaxValueLegendLabelWidth + MarginBetweenCheckboxAndText;
                            }
                            else if (elementBounds.Width < iMarginX_low_text + iMaxValueLegendLabelWidth)
                            {
                                iLegendItemWidth += iMarginX_low_text + iMaxValueLegendLabelWidth + MarginBetweenCheckboxAndText;
                            }
                            else
                            {
                                iLegendItemWidth += (int)elementBounds.Width + MarginBetweenCheckboxAndText;
                            }
                        }
                        else
                        {
                            // With the title at the side, the title's height sets the starting
                            // span, raised to half the minimum label or to the checkbox size if
                            // either is larger; scale, gaps and widest label follow.
                            int height = (int)elementBounds.Height;
                            height = Math.Max(height, iMinValueLegendLabelWidth / 2);

                            if (lb.m_bShowCheckboxes)
                            {
                                height = Math.Max(height, lb.m_iCheckboxSize);
                            }

                            iLegendItemWidth += height + iMarginX_low_text + MarginBetweenCheckboxAndText + iMaxValueLegendLabelWidth + MarginBetweenCheckboxAndText;
                        }

                        if (newLegendBoxValueWidth < iLegendItemWidth)
                        {
                            newLegendBoxValueWidth = iLegendItemWidth;
                        }
                    }
                }

                //Calculate actual row count
                // (row count is the result of the column count and the limit of the height of chart area)
                {
                    // One item height is added for each series-type header, matching the headers
                    // added at the top of this method, so header rows take vertical space.
                    int actualRowCount = 0; //Height of the category headers

                    if (lb.m_enumCategorization == LegendBoxCategorization.SeriesType)
                    {

                        if (view.m_listPointLineSeries != null)
                        {
                            for (int k = 0; k < view.m_listPointLineSeries.Count; k++)
                            {
                                if ((view.m_listPointLineSeries[k].m_iLegendBoxIndex == iLegendBoxIndex) &&
                                    (view.m_listPointLineSeries[k].m_bShowInLegendBox))
                                {
                                    actualRowCount += iItemHeight;
                                    break;
                                }
                            }
                        }


                        if (view.m_listFreeformPointLineSeries != null)
                        {
                            for (int k = 0; k < view.m_listFreeformPointLineSeries.Count; k++)
                            {
                                if ((view.m_listFreeformPointLineSeries[k].m_iLegendBoxIndex == iLegendBoxIndex) &&
                                    (view.m_listFreeformPointLineSeries[k].m_bShowInLegendBox))
                                {
                                    actualRowCount += iItemHeight;
                                    break;
                                }
                            }
                        }

                        if (view.m_listSampleDataSeries != null)
                        {
                            for (int k = 0; k < view.m_listSampleDataSeries.Count; k++)
                            {
                                if ((view.m_listSampleDataSeries[k].m_iLegendBoxIndex == iLegendBoxIndex) &&
                                    (view.m_listSampleDataSeries[k].m_bShowInLegendBox))
                                {
                                    actualRowCount += iItemHeight;
                                    break;
                                }
                            }
                        }

                        if (view.m_listSampleDataBlockSeries != null)
                        {
                            for (int k = 0; k < view.m_listSampleDataBlockSeries.Count; k++)
                            {
                                if ((view.m_listSampleDataBlockSeries[k].m_iLegendBoxIndex == iLegendBoxIndex) &&
                                    (view.m_listSampleDataBlockSeries[k].m_bShowInLegendBox))
                                {
                                    actualRowCount += iItemHeight;
                                    break;
                                }
                            }
                        }

                        if (view.m_listConstantLineSeries != null)
                        {
                            for (int k = 0; k < view.m_listConstantLineSeries.Count; k++)
                            {
                                if ((view.m_listConstantLineSeries[k].m_iLegendBoxIndex == iLegendBoxIndex) &&
                                    (view.m_listConstantLineSeries[k].m_bShowInLegendBox))
                                {
                                    actualRowCount += iItemHeight;
                                    break;
                                }
                            }
                        }

                        if (view.m_listBands != null)
                        {
                            for (int k = 0; k < view.m_listBands.Count; k++)
                            {
                                if ((view.m_listBands[k].m_iLegendBoxIndex == iLegendBoxIndex) &&
                                    (view.m_listBands[k].m_bShowInLegendBox))
                                {
                                    actualRowCount += iItemHeight;
                                    break;
                                }
                            }
                        }

                        if (view.m_listBarSeries != null)
                        {
                            for (int k = 0; k < view.m_listBarSeries.Count; k++)
                            {
                                if ((view.m_listBarSeries[k].m_iLegendBoxIndex == iLegendBoxIndex) &&
                                    (view.m_listBarSeries[k].m_bShowInLegendBox))
                                {
                                    actualRowCount += iItemHeight;
                                    break;
                                }
                            }
                        }

                        if (view.m_listAreaSeries != null)
                        {
                            for (int k = 0; k < view.m_listAreaSeries.Count; k++)
                            {
                                if ((view.m_listAreaSeries[k].m_iLegendBoxIndex == iLegendBoxIndex) &&
                                    (view.m_listAreaSeries[k].m_bShowInLegendBox))
                                {
                                    actualRowCount += iItemHeight;
                                    break;
                                }
                            }
                        }

                        if (view.m_listHighLowSeries != null)
                        {
                            for (int k = 0; k < view.m_listHighLowSeries.Count; k++)
                            {
                                if ((view.m_listHighLowSeries[k].m_iLegendBoxIndex == iLegendBoxIndex) &&
                                    (view.m_listHighLowSeries[k].m_bShowInLegendBox))
                                {
                                    actualRowCount += iItemHeight;
                                    break;
                                }
                            }
                        }

                        if (view.m_listIntensityGridSeries != null)
                        {
                            for (int k = 0; k < view.m_listIntensityGridSeries.Count; k++)
                            {
                                if ((view.m_listIntensityGridSeries[k].m_iLegendBoxIndex == iLegendBoxIndex) &&
                                    (view.m_listIntensityGridSeries[k].m_bShowInLegendBox))
                                {
                                    actualRowCount += iItemHeight;
                                    break;
                                }
                            }
                        }

                        if (view.m_listIntensityMeshSeries != null)
                        {
                            for (int k = 0; k < view.m_listIntensityMeshSeries.Count; k++)
                            {
                                if ((view.m_listIntensityMeshSeries[k].m_iLegendBoxIndex == iLegendBoxIndex) &&
                                    (view.m_listIntensityMeshSeries[k].m_bShowInLegendBox))
                                {
                                    actualRowCount += iItemHeight;
                                    break;
                                }
                            }
                        }

                        if (view.m_listPolygonSeries != null)
                        {
                            for (int k = 0; k < view.m_listPolygonSeries.Count; k++)
                            {
                                if ((view.m_listPolygonSeries[k].m_iLegendBoxIndex == iLegendBoxIndex) &&
                                    (view.m_listPolygonSeries[k].m_bShowInLegendBox))
                                {
                                    actualRowCount += iItemHeight;
                                    break;
                                }
                            }
                        }

                        if (view.m_listStockStickSeries != null)
                        {
                            for (int k = 0; k < view.m_listStockStickSeries.Count; k++)
                            {
                                if ((view.m_listStockStickSeries[k].m_iLegendBoxIndex == iLegendBoxIndex) &&
                                    (view.m_listStockStickSeries[k].m_bShowInLegendBox))
                                {
                                    actualRowCount += iItemHeight;
                                    break;
                                }
                            }
                        }

                        if (view.m_listLineCollections != null)
                        {
                            for (int k = 0; k < view.m_listLineCollections.Count; k++)
                            {
                                if ((view.m_listLineCollections[k].m_iLegendBoxIndex == iLegendBoxIndex) &&
                                    (view.m_listLineCollections[k].m_bShowInLegendBox))
                                {
                                    actualRowCount += iItemHeight;
                                    break;
                                }
                            }
                        }

                        // One height for the persistence-layer header whenever any layer was
                        // counted, even when every layer hides its text.
                        if (iIntensityLayerCount > 0)
                        {
                            actualRowCount += iItemHeight;
                        }
                    }
                    else if (lb.m_enumCategorization == LegendBoxCategorization.YAxes)
                    {
                        // Y-axes categorization adds one item height per qualifying axis and also
                        // updates the widest axis-title width.
                        int iAxisCount = 0;
                        int iAxisIndex = -1;
                        if (view.m_listYAxes != null)
                        {
                            foreach (AxisY axis in view.m_listYAxes)
                            {
                                iAxisIndex++;

                                if (IsYAxisShownInLegendBox(view, iAxisIndex, iLegendBoxIndex))
                                {
                                    RectangleRD axisBounds = renderTemp.Invoke(axis.m_title.m_strTitleText, fontCategory);
                                    iAxisCount++;
                                    if (axisBounds.Width > iMaxStringWidth)
                                    {
                                        iMaxStringWidth = (int)axisBounds.Width;
                                    }
                                }
                            }
                        }

                        actualRowCount += iAxisCount * iItemHeight;
                    }

                    // Total content height. For example, 4 items and 2 headers at 20 each give
                    // 120.
                    int iTotalHeight = totalLegendItemHeight + actualRowCount;

                    int iAdditionalSpaceForCheckbox = 0;
                    // When the box shows checkboxes and has intensity items, the checkbox plus gap
                    // is added to the string-width candidate only.
                    if (lb.m_bShowCheckboxes && (0 < listIntensityItems.Count))
                    {
                        //X-axis placement for checkboxes list took into account
                        iAdditionalSpaceForCheckbox = lb.m_iCheckboxSize + MarginBetweenCheckboxAndText;
                    }

                    if (iMaxStringWidth < lb.m_boundsObjectInternal.WidthMinimum)
                    {
                        iMaxStringWidth = lb.m_boundsObjectInternal.WidthMinimum;
                    }

                    iColumnWidth = (int)Math.Max((float)iColumnWidth, newLegendBoxValueWidth);
                    iColumnWidth = Math.Max(iColumnWidth, iMinimumItemWidth);
                    // The row count that follows is the total height divided by the item height,
                    // truncated: 120 / 20 gives 6 rows. The column count keeps its incoming value
                    // unless the column-span rule below applies.
                    iColumnWidth = Math.Max(iColumnWidth, iMaxStringWidth + iAdditionalSpaceForCheckbox);

                    //Take actual item count in the list
                    iLegendBoxRowCount = (int)(iTotalHeight / (float)iItemHeight);

                    //Calculate actual row count (take into account the limits)
                    //Row (item) count in each column
                    if (iTotalHeight > iChartHeight && lb.m_layout == LegendBoxLayout.VerticalColumnSpan)
                    {
                        // Column span spreads items over columns when they are taller than the
                        // chart. For example, 620 total on a 250 chart with rows of 20 gives
                        // ceil(2.48) = 3 columns and 620 / 3 / 20 → 10 rows. Since 3 × 10 < 31
                        // items, columns grow to 4, and 40 ≥ 31 ends the loop.
                        iLegendBoxColumnCount = (int)Math.Ceiling((float)iTotalHeight / iChartHeight);
                        iLegendBoxRowCount = (int)((float)iTotalHeight / iLegendBoxColumnCount / iItemHeight);

                        while (iLegendBoxRowCount > 0)
                        {
                            if ((iLegendBoxColumnCount * iLegendBoxRowCount) >= (iTotalHeight / iItemHeight))
                            {
                                break;
                            }

                            iLegendBoxColumnCount++;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Check whether any series assigned to the given Y axis is shown in the given legend box
        /// </summary>
        private static bool IsYAxisShownInLegendBox(ViewXY view, int iAxisIndex, int iLegendBoxIndex)
        {
            // Checks each series type in turn and returns at the first series that uses this Y
            // axis index, is shown in the legend and belongs to this box. The order of checks
            // therefore does not change the result. These checks read the public properties, while
            // the rest of this class reads the backing fields.
            if (view.m_listPointLineSeries != null)
            {
                foreach (PointLineSeries s in view.m_listPointLineSeries)
                {
                    if (s.AssignYAxisIndex == iAxisIndex && s.ShowInLegendBox && s.LegendBoxIndex == iLegendBoxIndex) { return true; }
                }
            }

            if (view.m_listFreeformPointLineSeries != null)
            {
                foreach (FreeformPointLineSeries s in view.m_listFreeformPointLineSeries)
                {
                    if (s.AssignYAxisIndex == iAxisIndex && s.ShowInLegendBox && s.LegendBoxIndex == iLegendBoxIndex) { return true; }
                }
            }

            if (view.m_listSampleDataSeries != null)
            {
                foreach (SampleDataSeries s in view.m_listSampleDataSeries)
                {
                    if (s.AssignYAxisIndex == iAxisIndex && s.ShowInLegendBox && s.LegendBoxIndex == iLegendBoxIndex) { return true; }
                }
            }

            if (view.m_listSampleDataBlockSeries != null)
            {
                foreach (SampleDataBlockSeries s in view.m_listSampleDataBlockSeries)
                {
                    if (s.AssignYAxisIndex == iAxisIndex && s.ShowInLegendBox && s.LegendBoxIndex == iLegendBoxIndex) { return true; }
                }
            }

            if (view.m_listConstantLineSeries != null)
            {
                foreach (ConstantLine s in view.m_listConstantLineSeries)
                {
                    if (s.AssignYAxisIndex == iAxisIndex && s.ShowInLegendBox && s.LegendBoxIndex == iLegendBoxIndex) { return true; }
                }
            }

            if (view.m_listBands != null)
            {
                foreach (Band s in view.m_listBands)
                {
                    if (s.AssignYAxisIndex == iAxisIndex && s.ShowInLegendBox && s.LegendBoxIndex == iLegendBoxIndex) { return true; }
                }
            }

            if (view.m_listBarSeries != null)
            {
                foreach (BarSeries s in view.m_listBarSeries)
                {
                    if (s.AssignYAxisIndex == iAxisIndex && s.ShowInLegendBox && s.LegendBoxIndex == iLegendBoxIndex) { return true; }
                }
            }

            if (view.m_listAreaSeries != null)
            {
                foreach (AreaSeries s in view.m_listAreaSeries)
                {
                    if (s.AssignYAxisIndex == iAxisIndex && s.ShowInLegendBox && s.LegendBoxIndex == iLegendBoxIndex) { return true; }
                }
            }

            if (view.m_listHighLowSeries != null)
            {
                foreach (HighLowSeries s in view.m_listHighLowSeries)
                {
                    if (s.AssignYAxisIndex == iAxisIndex && s.ShowInLegendBox && s.LegendBoxIndex == iLegendBoxIndex) { return true; }
                }
            }

            if (view.m_listIntensityGridSeries != null)
            {
                foreach (IntensityGridSeries s in view.m_listIntensityGridSeries)
                {
                    if (s.AssignYAxisIndex == iAxisIndex && s.ShowInLegendBox && s.LegendBoxIndex == iLegendBoxIndex) { return true; }
                }
            }

            if (view.m_listIntensityMeshSeries != null)
            {
                foreach (IntensityMeshSeries s in view.m_listIntensityMeshSeries)
                {
                    if (s.AssignYAxisIndex == iAxisIndex && s.ShowInLegendBox && s.LegendBoxIndex == iLegendBoxIndex) { return true; }
                }
            }

            if (view.m_listPolygonSeries != null)
            {
                foreach (PolygonSeries s in view.m_listPolygonSeries)
                {
                    if (s.AssignYAxisIndex == iAxisIndex && s.ShowInLegendBox && s.LegendBoxIndex == iLegendBoxIndex) { return true; }
                }
            }

            if (view.m_listLineCollections != null)
            {
                foreach (LineCollection s in view.m_listLineCollections)
                {
                    if (s.AssignYAxisIndex == iAxisIndex && s.ShowInLegendBox && s.LegendBoxIndex == iLegendBoxIndex) { return true; }
                }
            }

            if (view.m_listStockStickSeries != null)
            {
                foreach (StockSeries s in view.m_listStockStickSeries)
                {
                    if (s.AssignYAxisIndex == iAxisIndex && s.ShowInLegendBox && s.LegendBoxIndex == iLegendBoxIndex) { return true; }
                }
            }

            // No series qualifies, so the axis adds no item or row for this box.
            return false;
        }

        #endregion

        #region GraphLegendBoxPosition methods

        /// <summary>
        /// Measures one intensity item and folds its sizes into the running maxima passed by
        /// reference: title, units, value labels, minimum-label height and last-label width.
        /// legendItemWidth only grows, through DetermineIntensityLegendBoxValueWidth.
        /// legendItemHeight is assigned fresh on each call from the maxima so far, so after the
        /// caller's loop it reflects the last item processed.
        /// </summary>
        internal static void DetermineIntensityLegendBoxMargins(
            LegendBoxBase lb,
            LegendBoxSurfaces surfaceLegend,
            bool bOnlyIntensityInLegend,
            LegendBoxLayout layout,
            int MarginBetweenCheckboxAndText,
            SharedFont fontSeriesTitle,
            SharedFont fontUnitsText,
            SharedFont fontValueText,
            int iIntensityScaleTitle_thickness,

            object objectItem, ValueRangePalette valuerangepalette, BorderedFilledTitle borderedfilledtitle, string surfacetitle, LightningChart.TextMeasureDelegate renderTemp,
            ref int titleWidth, ref int titleHeight, ref int unitsWidth, ref int unitsHeight, ref int valueLabelWidth, ref int valueLabelHeight,
            ref int minValueLabelWidth, ref int maxValueLabelWidth, ref int minValueLabelHeight, ref int lastValueLabelWidth,
            ref float legendItemWidth, ref int legendItemHeight, ref int titleLineCount)
        {
            int iTextSize = 0;

            // Each title line counts, so "a\nb\nc" raises the line count to 3 when it was lower.
            string[] lines = borderedfilledtitle.m_strTitleText.Split('\n');
            if (titleLineCount < lines.Length)
            {
                titleLineCount = lines.Length;
            }

            #region legendbox size calculation

            //Title element
            RectangleRD lineBounds;
            // With the title on top, height is the first line's height times the line count and
            // width is the widest line. Three lines of 14 give a title height of 42.
            if (surfaceLegend.m_surfaceScaleTitlePosition == SurfaceLegendBoxTitlePosition.Top)
            {
                lineBounds = renderTemp.Invoke(lines[0], fontSeriesTitle);
                iTextSize = (int)lineBounds.Height;
                if (titleHeight < iTextSize * lines.Length)
                {
                    titleHeight = iTextSize * lines.Length;
                }

                foreach (string line in lines)
                {
                    lineBounds = renderTemp.Invoke(line, fontSeriesTitle);
                    int lineWidth = (int)lineBounds.Width;
                    if (titleWidth < lineWidth)
                    {
                        titleWidth = lineWidth;
                    }
                }
            }
            else
            {
                // With the title at the side, the two dimensions are swapped. Width grows to line
                // height times line count and height to the widest line, which matches how the
                // height and width sums further down treat the title.
                lineBounds = renderTemp.Invoke(lines[0], fontSeriesTitle);
                int leaderHeight = (int)lineBounds.Height;
                if (titleWidth < leaderHeight * lines.Length)
                {
                    titleWidth = leaderHeight * lines.Length;
                }

                foreach (string line in lines)
                {
                    lineBounds = renderTemp.Invoke(line, fontSeriesTitle);
                    iTextSize = (int)lineBounds.Width;
                    if (titleHeight < iTextSize)
                    {
                        titleHeight = iTextSize;
                    }
                }
            }

            // A hidden scale skips units and value labels, so only the title sizes the item.
            bool bScaleVisible = surfaceLegend.m_bVisible;

            //Unit text element
            if (bScaleVisible && !string.IsNullOrEmpty(surfacetitle))
            {
                // Units text is measured like the top title: first-line height times line count,
                // widest line as width.
                string[] unitLines = surfacetitle.Split('\n');
                lineBounds = renderTemp.Invoke(unitLines[0], fontUnitsText);
                iTextSize = (int)lineBounds.Height;

                if (unitsHeight < iTextSize * unitLines.Length)
                {
                    unitsHeight = iTextSize * unitLines.Length;
                }

                foreach (string line in unitLines)
                {
                    lineBounds = renderTemp.Invoke(line, fontUnitsText);
                    int lineWidth = (int)lineBounds.Width;

                    if (unitsWidth < lineWidth)
                    {
                        unitsWidth = lineWidth;
                    }
                }
            }

            // Polar series get value labels measured only when their color style is LineStyle;
            // every other item type always has them measured.
            bool bColorStyle = true;
            if (objectItem is PointLineSeriesPolar)
            {
                //for Polar surface series
                bColorStyle = (objectItem as PointLineSeriesPolar).m_ColorStyle == PolarColorStyle.LineStyle;
            }

            //spectrum gradient if multiple steps are available ?
            if ((valuerangepalette != null) & bColorStyle)
            {
                int iNumColors = valuerangepalette.m_listSteps == null ? 0 : valuerangepalette.m_listSteps.Count;

                // Rebuilds the sorted step lists when they are missing or out of step with the
                // palette's step count, because the label loops below index the sorted list.
                if ((valuerangepalette.m_listStepColors == null) || (valuerangepalette.m_listStepColors.Count != iNumColors) ||
                    (valuerangepalette.m_listStepsSorted == null) || (valuerangepalette.m_listStepsSorted.Count != iNumColors))
                {
                    valuerangepalette.UpdateSortedSteps();
                }

                if (bScaleVisible && DetermineIntensityLegendBoxMaximumValueLabelLength(valuerangepalette))
                {
                    string sTextLow = "";
                    RectangleRD boundsText = RectangleRD.Empty;

                    // minimum text
                    sTextLow = GetLegendBoxValueText(objectItem, valuerangepalette, -1);
                    // Index -1 asks for the palette minimum value. A null or empty text leaves
                    // boundsText empty, so the minimum label then adds no size.
                    if (!string.IsNullOrEmpty(sTextLow))
                    {
                        boundsText = renderTemp.Invoke(sTextLow, fontValueText);
                    }

                    // Only a shown minimum label sets the minimum-label width and height and can
                    // raise the shared value-label maxima.
                    if (valuerangepalette.m_bShowMinValueLegendLabel)
                    {
                        if (minValueLabelWidth < boundsText.Width)
                        {
                            minValueLabelWidth = (int)boundsText.Width;
                        }

                        minValueLabelWidth = (int)boundsText.Width;

                        if (valueLabelWidth < boundsText.Width)
                        {
                            valueLabelWidth = (int)boundsText.Width;
                        }

                        if (valueLabelHeight < boundsText.Height)
                        {
                            valueLabelHeight = (int)boundsText.Height;
                        }

                        minValueLabelHeight = (int)boundsText.Height;
                    }

                    // get maximum text height of the palette step numbers
                    for (int i = 0; i < valuerangepalette.m_listStepsSorted.Count; i++)
                    {
                        // Every shown step label can raise the value-label height. Only the last
                        // step's label sets the maximum-label and last-label widths, which
                        // position and size the far end of the scale.
                        if (valuerangepalette.m_listStepsSorted[i].m_bShowLegendLabel)
                        {
                            sTextLow = GetLegendBoxValueText(objectItem, valuerangepalette, i);

                            boundsText = renderTemp.Invoke(sTextLow, fontValueText);
                            if (valueLabelHeight < boundsText.Height)
                            {
                                valueLabelHeight = (int)boundsText.Height;
                            }

                            if (i == valuerangepalette.m_listStepsSorted.Count - 1)
                            {
                                if (maxValueLabelWidth < boundsText.Width)
                                {
                                    maxValueLabelWidth = (int)boundsText.Width;
                                }

                                lastValueLabelWidth = (int)boundsText.Width;
                            }
                        }
                    }
                }
            }

            // Picks title and palette by item type. The 3D surface and polar cases are there
            // because this static method can also be handed items other than the XY intensity
            // series and layers.
            string itemTitle = "";
            ValueRangePalette itemPalette = null;
            if (objectItem is IntensitySeriesBase)
            {
                IntensitySeriesBase series = objectItem as IntensitySeriesBase;
                itemTitle = series.m_title.m_strTitleText;
                itemPalette = series.m_palette;
            }
            else if (objectItem is SurfaceSeries3DBase)
            {
                SurfaceSeries3DBase series = objectItem as SurfaceSeries3DBase;
                itemTitle = series.m_title.m_strTitleText;
                itemPalette = series.m_palette;
            }
            else if (objectItem is PersistentSeriesRenderingIntensityLayer)
            {
                PersistentSeriesRenderingIntensityLayer layer = objectItem as PersistentSeriesRenderingIntensityLayer;
                itemTitle = layer.m_titleItem.m_strTitleText;
                itemPalette = layer.m_palette;
            }
            else if (objectItem is PointLineSeriesPolar)
            {
                PointLineSeriesPolar series = objectItem as PointLineSeriesPolar;
                itemTitle = series.m_title.m_strTitleText;
                itemPalette = series.m_palette;
            }

            // Value labels count for the height only when the scale is visible, the item has a
            // palette and that palette shows at least one label.
            bool bLabelsVisible = bScaleVisible && DetermineIntensityLegendBoxMaximumValueLabelLength(itemPalette);
            bool bValueLabelsShown = (itemPalette != null) & bLabelsVisible;

            RectangleRD titleBounds = renderTemp.Invoke(itemTitle, fontSeriesTitle);
            // The width uses the palette passed in by the caller and the title measured from the
            // item, and raises legendItemWidth when this item is wider.
            DetermineIntensityLegendBoxValueWidth(lb, surfaceLegend, bOnlyIntensityInLegend, MarginBetweenCheckboxAndText, renderTemp,
                ref legendItemWidth, objectItem, valuerangepalette, surfacetitle, ref titleBounds);

            bool bUseHorizontalLayout =
                lb.m_layout == LegendBoxLayout.Horizontal ||
                lb.m_layout == LegendBoxLayout.HorizontalRowSpan;

            if (bUseHorizontalLayout)
            {
                // Horizontal layout with the title on top stacks: gaps, title, then scale and
                // thickness plus the taller of value labels and units, then a final gap. For
                // example, title 14, scale 20, thickness 4, labels 12 and units 10 give 8 + 14 +
                // 24 + 12 + 4 = 62.
                if (surfaceLegend.m_surfaceScaleTitlePosition == SurfaceLegendBoxTitlePosition.Top)
                {
                    legendItemHeight = MarginBetweenCheckboxAndText * 2;
                    legendItemHeight += titleHeight;

                    if (bValueLabelsShown)
                    {
                        legendItemHeight += surfaceLegend.m_iScaleSizeDim2 + iIntensityScaleTitle_thickness;
                        if (valueLabelHeight < unitsHeight)
                        {
                            legendItemHeight += unitsHeight;
                        }
                        else
                        {
                            legendItemHeight += valueLabelHeight;
                        }
                    }
                    else if (surfaceLegend.m_iScaleSizeDim2 + iIntensityScaleTitle_thickness < unitsHeight)
                    {
                        legendItemHeight += unitsHeight;
                    }
                    else if (bScaleVisible)
                    {
                        legendItemHeight += surfaceLegend.m_iScaleSizeDim2 + iIntensityScaleTitle_thickness;
                    }

                    legendItemHeight += MarginBetweenCheckboxAndText;
                }
                else
                {
                    // Horizontal layout with the title at the side sets the item to the taller of
                    // the title or the scale with its labels or units, between a gap above and a
                    // gap below.
                    legendItemHeight = MarginBetweenCheckboxAndText;
                    int iScaleExtent = surfaceLegend.m_iScaleSizeDim2 + iIntensityScaleTitle_thickness;

                    if (bValueLabelsShown)
                    {
                        if (valueLabelHeight < unitsHeight)
                        {
                            if (titleHeight < iScaleExtent + unitsHeight)
                            {
                                legendItemHeight += iScaleExtent + unitsHeight;
                            }
                            else
                            {
                                legendItemHeight += titleHeight;
                            }
                        }
                        else if (titleHeight < iScaleExtent + valueLabelHeight)
                        {
                            legendItemHeight += iScaleExtent + valueLabelHeight;
                        }
                        else
                        {
                            legendItemHeight += titleHeight;
                        }
                    }
                    else
                    {
                        // Without shown labels, the scale extent still adds a gap and whatever
                        // value-label height was gathered, and units taller than that win.
                        int iScaleWithLabels = iScaleExtent + MarginBetweenCheckboxAndText + valueLabelHeight;
                        if (titleHeight < iScaleWithLabels)
                        {
                            if (iScaleWithLabels < unitsHeight)
                            {
                                legendItemHeight += unitsHeight;
                            }
                            else
                            {
                                legendItemHeight += iScaleWithLabels;
                            }
                        }
                        else if (titleHeight < unitsHeight)
                        {
                            legendItemHeight += unitsHeight;
                        }
                        else
                        {
                            legendItemHeight += titleHeight;
                        }
                    }

                    legendItemHeight += MarginBetweenCheckboxAndText;
                }
            }
            else if (surfaceLegend.m_surfaceScaleTitlePosition == SurfaceLegendBoxTitlePosition.Top)
            {
                // Vertical layout with the title on top. For example, title 42, minimum-label
                // height 12 and last label 40 give max(42, 16) + 6 + 20 + 16 = 84; a visible scale
                // then adds units, scale length and thickness.
                legendItemHeight = Math.Max(titleHeight, MarginBetweenCheckboxAndText * 4) + minValueLabelHeight / 2 + lastValueLabelWidth / 2 + MarginBetweenCheckboxAndText * 4;
                if (bScaleVisible)
                {
                    legendItemHeight += unitsHeight + surfaceLegend.m_iScaleSizeDim1 + iIntensityScaleTitle_thickness;
                }
            }
            else
            {
                // Vertical layout with the title at the side first sums gaps, half the
                // minimum-label height, half the last label and, for a visible scale, scale
                // length, thickness and units. It is then raised to the sum that includes the
                // title if that is larger.
                legendItemHeight = MarginBetweenCheckboxAndText + MarginBetweenCheckboxAndText + minValueLabelHeight / 2 + lastValueLabelWidth / 2 + MarginBetweenCheckboxAndText + MarginBetweenCheckboxAndText;
                if (bScaleVisible)
                {
                    legendItemHeight += surfaceLegend.m_iScaleSizeDim1 + iIntensityScaleTitle_thickness + unitsHeight;
                }

                int iHeightWithTitle = MarginBetweenCheckboxAndText + titleHeight + MarginBetweenCheckboxAndText + minValueLabelHeight / 2 + lastValueLabelWidth / 2
                    + MarginBetweenCheckboxAndText + unitsHeight + MarginBetweenCheckboxAndText;
                if (legendItemHeight < iHeightWithTitle)
                {
                    legendItemHeight = iHeightWithTitle;
                }
            }

            // A shown checkbox needs its size plus two gaps, so a 16 checkbox lifts the item
            // height to at least 24.
            if (lb.m_bShowCheckboxes && legendItemHeight < lb.m_iCheckboxSize + MarginBetweenCheckboxAndText * 2)
            {
                legendItemHeight = lb.m_iCheckboxSize + MarginBetweenCheckboxAndText * 2;
            }
            #endregion
        }

        /// <summary>
        /// Computes three offsets inside the box: where the item (checkbox and series text) starts,
        /// where the scale's text block starts, and where the scale ends. They depend on layout,
        /// title position, checkbox, icon and scroll-bar visibility and the measured sizes. The
        /// border width is added to all three at the end. In the caller, bTitlePresent receives
        /// whether any value labels are shown.
        /// </summary>
        internal static void SetupLegendBoxMargins(
            LegendBoxBase lb,
            LegendBoxSurfaces surfaceLegend,
            int titleWidth, int titleHeight, int unitsWidth, int unitsHeight,
            int valueLabelWidth, int valueLabelHeight,
            int minValueLabelWidth, int maxValueLabelWidth, int minValueLabelHeight, int lastValueLabelWidth,
            float legendItemWidth, int legendItemHeight, bool bTitlePresent,
            SharedFont fontUnitsText,
            int iIntensityScaleTitle_thickness,

            LightningChart.TextMeasureDelegate renderTemp,
            ref PointInt optNewLegendItemPositions,
            ref PointInt optNewLegendTextPositions,
            ref PointInt optNewIntensityScalePosition
          )
        {
            LegendBoxLayout layout = lb.m_layout;

            //Size of the scale (even if not visible)
            int iScaleHeight = 0;
            int iScaleWidth = 0;

            bool bUseHorizontalLayout =
                    layout == LegendBoxLayout.Horizontal ||
                    layout == LegendBoxLayout.HorizontalRowSpan;

            // In horizontal layouts the scale lies along the first dimension, so length is Dim1
            // and thickness is Dim2; vertical layouts swap them. A hidden scale keeps both at 0.
            if (bUseHorizontalLayout)
            {
                if (surfaceLegend.m_bVisible)
                {
                    iScaleHeight = surfaceLegend.m_iScaleSizeDim2;
                    iScaleWidth = surfaceLegend.m_iScaleSizeDim1;
                }

                bool bFixedMargin_Vertical = false;
                bool bFixedMargin_Horizontal = false;
                // The item offset is one pixel higher when the scale is hidden; the scroll-bar
                // shift below moves only the item, not the text.
                if (surfaceLegend.m_surfaceScaleTitlePosition == SurfaceLegendBoxTitlePosition.Top)
                {
                    // Intensity scale title position ="Top" mode
                    optNewLegendItemPositions = new PointInt(8,
                        8 - (surfaceLegend.m_bVisible ? 0 : 1)
                        );

                    if (lb.IsScrollBarVisible())
                    {
                        optNewLegendItemPositions.X += 8;
                    }

                    // Text starts below the title, so a title height of 14 puts it at y 12 + 14 =
                    // 26.
                    optNewLegendTextPositions = new PointInt(8, 12);
                    optNewLegendTextPositions.Y += titleHeight;
                }
                else
                {
                    // Intensity scale title position ="Left" mode
                    optNewLegendItemPositions = new PointInt(4, legendItemHeight - 4);
                    // With the title at the side, text starts after the title width and half the
                    // minimum label, so the label can hang centred over the scale start. For
                    // example, title 14 and minimum label 30 give 4 + 14 + 4 + 15 = 37.
                    optNewLegendTextPositions = new PointInt(4 + titleWidth + 4 + minValueLabelWidth / 2, 8);
                    bFixedMargin_Vertical = true;
                }

                // With labels shown, a checkbox shifts both offsets by the larger of the checkbox
                // width and half the minimum label, plus a gap. The flags record which case
                // applied, so the icon shift below does not repeat it.
                if (bTitlePresent)
                {
                    if (lb.m_bShowCheckboxes)
                    {
                        if (minValueLabelWidth / 2 < lb.m_iCheckboxSize)
                        {
                            optNewLegendItemPositions.X += lb.m_iCheckboxSize + 4;
                            optNewLegendTextPositions.X += lb.m_iCheckboxSize + 4;
                            bFixedMargin_Horizontal = true;
                        }
                        else
                        {
                            optNewLegendItemPositions.X += minValueLabelWidth / 2 + 4;
                            optNewLegendTextPositions.X += minValueLabelWidth / 2 + 4;
                            bFixedMargin_Vertical = true;
                        }
                    }

                    // Icons shift the text only when the checkbox case did not already move it the
                    // same way, and the label case adds half the minimum label again when it was
                    // not fixed before.
                    if (lb.m_bShowIcons)
                    {
                        if (minValueLabelWidth / 2 < lb.m_iCheckboxSize)
                        {
                            if (!bFixedMargin_Horizontal && lb.m_bShowCheckboxes)
                            {
                                optNewLegendTextPositions.X += lb.m_iIconSize + 4;
                            }
                        }
                        else if (!bFixedMargin_Vertical)
                        {
                            optNewLegendTextPositions.X += minValueLabelWidth / 2 + 4;
                        }
                    }
                    else if (!lb.m_bShowCheckboxes && !bFixedMargin_Vertical)
                    {
                        optNewLegendTextPositions.X += minValueLabelWidth / 2;
                    }

                    // The scale end lies past the text start by the scale length, its thickness,
                    // half the last label and a gap, and below it by scale height, gap and
                    // thickness.
                    optNewIntensityScalePosition = new PointInt(
                        optNewLegendTextPositions.X + iScaleWidth + iIntensityScaleTitle_thickness + maxValueLabelWidth / 2 + 4,
                        optNewLegendTextPositions.Y + iScaleHeight + 4 + iIntensityScaleTitle_thickness);
                }
                else
                {
                    // Without labels, only the checkbox shifts the offsets, and the scale end has
                    // the same y as the text start.
                    if (lb.m_bShowCheckboxes && !bFixedMargin_Horizontal)
                    {
                        optNewLegendItemPositions.X += lb.m_iCheckboxSize + 4;
                        optNewLegendTextPositions.X += lb.m_iCheckboxSize + 4;
                    }

                    optNewIntensityScalePosition = new PointInt(
                        optNewLegendTextPositions.X + iScaleWidth + iIntensityScaleTitle_thickness + 4,
                        optNewLegendTextPositions.Y);
                }
            }
            else
            {
                if (surfaceLegend.m_bVisible)
                {
                    iScaleHeight = surfaceLegend.m_iScaleSizeDim1;
                    iScaleWidth = surfaceLegend.m_iScaleSizeDim2;
                }

                if (surfaceLegend.m_surfaceScaleTitlePosition == SurfaceLegendBoxTitlePosition.Top)
                {
                    //Title - units
                    //      scale
                    //      min - max
                    //      series name
                    optNewLegendItemPositions = new PointInt(4, 9);

                    //How much down
                    optNewLegendTextPositions = new PointInt(4, 12);
                    // With the title on top, text starts below the title, or below half the last
                    // label width when labels are present and that is larger.
                    if ((titleHeight < lastValueLabelWidth / 2) & bTitlePresent)
                    {
                        optNewLegendTextPositions.Y += lastValueLabelWidth / 2;
                    }
                    else
                    {
                        optNewLegendTextPositions.Y += titleHeight;
                    }

                    //x-position, series title has minimum x-position of 4
                    optNewLegendItemPositions.X += 4;
                    optNewLegendTextPositions.X += 4;

                    if (lb.m_bShowCheckboxes)
                    {
                        optNewLegendItemPositions.X += lb.m_iCheckboxSize + 4;
                        optNewLegendTextPositions.X += lb.m_iCheckboxSize + 4;
                    }

                    if (lb.IsScrollBarVisible())
                    {
                        optNewLegendItemPositions.X += 12;
                        optNewLegendTextPositions.X += 12;
                    }
                }
                else
                {
                    // Vertical layout with the title at the side places the text block after the
                    // title width, and after the checkbox too when one is shown.
                    optNewLegendItemPositions = new PointInt(16, 0);
                    optNewLegendTextPositions = new PointInt(4, 8);

                    if (lb.m_bShowCheckboxes)
                    {
                        optNewLegendTextPositions.X += lb.m_iCheckboxSize + 8 + titleWidth;
                        optNewLegendItemPositions.X += lb.m_iCheckboxSize + 4;
                    }
                    else
                    {
                        optNewLegendTextPositions.X += titleWidth + 4;
                    }

                    // When the title is taller than the scale, the text moves down so that its
                    // bottom lines up with the title's bottom. For example, a title of 120 and a
                    // scale of 100 move it from y 8 to 28.
                    if (iScaleHeight < titleHeight)
                    {
                        optNewLegendTextPositions.Y += titleHeight - iScaleHeight;
                    }

                    // Text never starts higher than half the value-label height, so the top label
                    // stays inside the box.
                    if (optNewLegendTextPositions.Y < valueLabelHeight / 2)
                    {
                        optNewLegendTextPositions.Y = valueLabelHeight / 2;
                    }

                    // The item sits directly below the scale.
                    optNewLegendItemPositions.Y = optNewLegendTextPositions.Y + iScaleHeight;

                    if (lb.IsScrollBarVisible())
                    {
                        optNewLegendItemPositions.X += 8;
                        optNewLegendTextPositions.X += 8;
                    }
                }

                // The end of a vertical scale lies past the text start by thickness and a gap,
                // plus the scale width and half the minimum-label height when labels are present.
                if (bTitlePresent)
                {
                    optNewIntensityScalePosition = new PointInt(
                        optNewLegendTextPositions.X + iScaleWidth + iIntensityScaleTitle_thickness + 4,
                        optNewLegendTextPositions.Y + iScaleHeight + iIntensityScaleTitle_thickness + 4 + minValueLabelHeight / 2);
                }
                else
                {
                    optNewIntensityScalePosition = new PointInt(
                        optNewLegendTextPositions.X + iIntensityScaleTitle_thickness + 4,
                        optNewLegendTextPositions.Y + iScaleHeight + 4 + iIntensityScaleTitle_thickness);
                }

                // The extra downward shift applies only to the text offset and happens after the
                // scale end was taken from the unshifted value.
                optNewLegendTextPositions.Y += 8;
            }

            //Margin of the surface legend box rectangle
            int iTotalBoxBorderWidth = lb.m_iBorderWidth;

            // All three offsets are relative to the outer box edge, so the border width is added
            // to each.
            optNewLegendItemPositions.X += iTotalBoxBorderWidth;
            optNewLegendItemPositions.Y += iTotalBoxBorderWidth;

            optNewLegendTextPositions.X += iTotalBoxBorderWidth;
            optNewLegendTextPositions.Y += iTotalBoxBorderWidth;

            optNewIntensityScalePosition.X += iTotalBoxBorderWidth;
            optNewIntensityScalePosition.Y += iTotalBoxBorderWidth;
        }

        /// <summary>
        /// Calculate the position of a legend box in the chart area
        /// </summary>
        internal static PointInt CalculateLegendBoxPosition(
            LegendBoxPosition position,
            ViewBase view,
            int iOffsetX,
            int iOffsetY,
            int iMargin,
            Shadow shadow,
            int iWidth,
            int iHeight,
            int iChartWidth,
            int iChartHeight)
        {
            // Docks a box by its position enum inside a chart of the given size, then adds the
            // offsets. For a visible shadow, edge positions move the box away from the side the
            // shadow extends to. For example, TopRight on an 800 chart with a width of 120 gives x
            // 680, and a shadow offset of +5 moves it to 675. Manual is treated like TopLeft.
            bool bShadowVisible = shadow.m_bVisible;
            int x = 0;
            int y = 0;

            switch (position)
            {
                case LegendBoxPosition.Manual:
                case LegendBoxPosition.TopLeft:
                    x = iMargin;
                    y = iMargin;
                    if (bShadowVisible)
                    {
                        if (shadow.m_offset.m_iX < 0) { x -= shadow.m_offset.m_iX; }
                        if (shadow.m_offset.m_iY < 0) { y -= shadow.m_offset.m_iY; }
                    }
                    break;

                case LegendBoxPosition.TopCenter:
                    // Centring uses integer division, so a chart of 800 and a width of 121 give
                    // 400 - 60 = 340.
                    x = iChartWidth / 2 - iWidth / 2;
                    y = iMargin;
                    if (bShadowVisible)
                    {
                        if (0 < shadow.m_offset.m_iX) { x -= shadow.m_offset.m_iX; }
                        if (shadow.m_offset.m_iY < 0) { y -= shadow.m_offset.m_iY; }
                    }
                    break;

                case LegendBoxPosition.TopRight:
                    x = iChartWidth - iWidth - iMargin;
                    y = iMargin;
                    if (bShadowVisible)
                    {
                        if (0 < shadow.m_offset.m_iX) { x -= shadow.m_offset.m_iX; }
                        if (shadow.m_offset.m_iY < 0) { y -= shadow.m_offset.m_iY; }
                    }
                    break;

                case LegendBoxPosition.BottomLeft:
                    x = iMargin;
                    y = iChartHeight - iHeight - iMargin;
                    if (bShadowVisible)
                    {
                        if (shadow.m_offset.m_iX < 0) { x -= shadow.m_offset.m_iX; }
                        if (0 < shadow.m_offset.m_iY) { y -= shadow.m_offset.m_iY; }
                    }
                    break;

                case LegendBoxPosition.BottomCenter:
                    x = iChartWidth / 2 - iWidth / 2;
                    y = iChartHeight - iHeight - iMargin;
                    if (bShadowVisible)
                    {
                        if (0 < shadow.m_offset.m_iX) { x -= shadow.m_offset.m_iX; }
                        if (0 < shadow.m_offset.m_iY) { y -= shadow.m_offset.m_iY; }
                    }
                    break;

                case LegendBoxPosition.BottomRight:
                    x = iChartWidth - iWidth - iMargin;
                    y = iChartHeight - iHeight - iMargin;
                    if (bShadowVisible)
                    {
                        if (0 < shadow.m_offset.m_iX) { x -= shadow.m_offset.m_iX; }
                        if (0 < shadow.m_offset.m_iY) { y -= shadow.m_offset.m_iY; }
                    }
                    break;

                case LegendBoxPosition.LeftCenter:
                    x = iMargin;
                    y = iChartHeight / 2 - iHeight / 2;
                    if (bShadowVisible && shadow.m_offset.m_iX < 0)
                    {
                        x -= shadow.m_offset.m_iX;
                    }
                    break;

                case LegendBoxPosition.RightCenter:
                    x = iChartWidth - iWidth - iMargin;
                    y = iChartHeight / 2 - iHeight / 2;
                    if (bShadowVisible && 0 < shadow.m_offset.m_iX)
                    {
                        x -= shadow.m_offset.m_iX;
                    }
                    break;

                case LegendBoxPosition.GraphTopLeft:
                    // The graph-area positions are computed only for views that are not ViewXY;
                    // for a ViewXY they leave x and y at 0, so only the offsets apply.
                    if (!(view is ViewXY))
                    {
                        x = view.m_iMarginLeft + 4;
                        y = view.m_iMarginTop + 4;
                        if (view.m_bAutoSizeMargins)
                        {
                            x -= 4;
                            // With auto-sized margins the box moves above the plot: y = marginTop
                            // + 4 - (height + 8), so it ends 4 pixels above the plot's top edge.
                            y -= iHeight + 8;
                        }
                    }
                    break;

                case LegendBoxPosition.GraphTopCenter:
                    if (!(view is ViewXY))
                    {
                        // Centres the box between the left and right margins. For example, chart
                        // 800, margins 60 and 40, width 100 give 60 + 350 - 50 = 360.
                        x = view.m_iMarginLeft + (iChartWidth - view.m_iMarginLeft - view.m_iMarginRight) / 2 - iWidth / 2;
                        y = view.m_iMarginTop + 4;
                        if (view.m_bAutoSizeMargins)
                        {
                            y -= iHeight + 8;
                        }
                    }
                    break;

                case LegendBoxPosition.GraphTopRight:
                    if (!(view is ViewXY))
                    {
                        x = iChartWidth - view.m_iMarginRight - iWidth - 4;
                        y = view.m_iMarginTop + 4;
                        if (view.m_bAutoSizeMargins)
                        {
                            x += 4;
                            y -= iHeight + 8;
                        }
                    }
                    break;

                case LegendBoxPosition.GraphLeftMarginCenter:
                    if (!(view is ViewXY))
                    {
                        x = view.m_iMarginLeft + 4;
                        y = view.m_iMarginTop + (iChartHeight - view.m_iMarginTop - view.m_iMarginBottom) / 2 - iHeight / 2;
                        if (view.m_bAutoSizeMargins)
                        {
                            // With auto-sized margins the box starts 4 pixels from the chart's
                            // left edge, inside the reserved margin.
                            x = 4;
                        }
                    }
                    break;

                case LegendBoxPosition.GraphRightMarginCenter:
                    if (!(view is ViewXY))
                    {
                        x = iChartWidth - view.m_iMarginRight - iWidth - 4;
                        y = view.m_iMarginTop + (iChartHeight - view.m_iMarginTop - view.m_iMarginBottom) / 2 - iHeight / 2;
                        if (view.m_bAutoSizeMargins)
                        {
                            // With auto-sized margins the box moves right by its width plus 4, so
                            // its left edge lands exactly at chartWidth - marginRight.
                            x += iWidth + 4;
                        }
                    }
                    break;

                case LegendBoxPosition.GraphBottomLeft:
                    if (!(view is ViewXY))
                    {
                        x = view.m_iMarginLeft + 4;
                        y = iChartHeight - view.m_iMarginBottom - iHeight - 4;
                        if (view.m_bAutoSizeMargins)
                        {
                            x -= 4;
                            // With auto-sized margins the box moves below the plot: y =
                            // chartHeight - marginBottom + 4.
                            y += iHeight + 8;
                        }
                    }
                    break;

                case LegendBoxPosition.GraphBottomCenter:
                    if (!(view is ViewXY))
                    {
                        x = view.m_iMarginLeft + (iChartWidth - view.m_iMarginLeft - view.m_iMarginRight) / 2 - iWidth / 2;
                        y = iChartHeight - view.m_iMarginBottom - iHeight - 4;
                        if (view.m_bAutoSizeMargins)
                        {
                            y += iHeight + 8;
                        }
                    }
                    break;

                case LegendBoxPosition.GraphBottomRight:
                    if (!(view is ViewXY))
                    {
                        x = iChartWidth - view.m_iMarginRight - iWidth - 4;
                        y = iChartHeight - view.m_iMarginBottom - iHeight - 4;
                        if (view.m_bAutoSizeMargins)
                        {
                            x += 4;
                            y += iHeight + 8;
                        }
                    }
                    break;
            }

            // Offsets are added after docking and shadow adjustment, so the caller's offset moves
            // the docked position rather than replacing it.
            x += iOffsetX;
            y += iOffsetY;
            return new PointInt(x, y);
        }

        /// <summary>
        /// Computes the width of one intensity item and raises newLegendBoxValueWidth when the item
        /// is wider. elementBounds holds the measured title. A null surfaceLegend is treated as a
        /// hidden scale: no scale length, no labels, no units.
        /// </summary>
        internal static void DetermineIntensityLegendBoxValueWidth(
            LegendBoxBase lb,
            LegendBoxSurfaces surfaceLegend,
            bool bOnlyIntensityInLegend,
            int MarginBetweenCheckboxAndText,
            LightningChart.TextMeasureDelegate renderTemp,

            ref float newLegendBoxValueWidth,

            object objectItem, ValueRangePalette valuerangepalette, string surfacetitle, ref RectangleRD elementBounds)
        {
            int iLegendItemWidth = MarginBetweenCheckboxAndText;
            SharedFont fontValueText = lb.m_fontValueText;
            SharedFont fontUnitsText = lb.m_fontUnitsText;

            bool bUseHorizontalLayout = lb.m_layout == LegendBoxLayout.Horizontal || lb.m_layout == LegendBoxLayout.HorizontalRowSpan;

            // The scale length is Dim1 in horizontal layouts and Dim2 in vertical ones, and 0 when
            // the scale is hidden.
            int iScaleSize = 0;
            if (surfaceLegend != null && surfaceLegend.m_bVisible)
            {
                iScaleSize = bUseHorizontalLayout ? surfaceLegend.m_iScaleSizeDim1 : surfaceLegend.m_iScaleSizeDim2;
            }

            int iMinValueLegendLabelWidth = 0;
            int iLastValueLegendLabelWidth = 0;
            int iMaxValueLegendLabelWidth = 0;
            bool bLabelsVisible = false;
            // Label widths are measured only for a visible scale; otherwise all three stay 0 and
            // labels count as hidden.
            if (surfaceLegend != null && surfaceLegend.m_bVisible)
            {
                bLabelsVisible = DetermineValueLabelWidths(renderTemp, objectItem, valuerangepalette, fontValueText,
                    ref iMinValueLegendLabelWidth, ref iLastValueLegendLabelWidth, ref iMaxValueLegendLabelWidth);
            }

            int iUnitsWidth = 0;
            if (surfaceLegend != null && surfaceLegend.m_bVisible && !string.IsNullOrEmpty(surfacetitle))
            {
                RectangleRD unitsBounds = renderTemp.Invoke(surfacetitle, fontUnitsText);
                iUnitsWidth = (int)unitsBounds.Width;
            }

            // With a visible scale and the title on top, the item adds checkbox, the title's
            // height, the scale and, for horizontal layouts, half of each end label plus the units
            // width.
            if (surfaceLegend != null && surfaceLegend.m_bVisible && surfaceLegend.m_surfaceScaleTitlePosition == SurfaceLegendBoxTitlePosition.Top)
            {
                if (bUseHorizontalLayout)
                {
                    if (lb.m_bShowCheckboxes)
                    {
                        iLegendItemWidth += lb.m_iCheckboxSize + MarginBetweenCheckboxAndText;
                    }

                    // For example, checkbox 16, title height 14, scale 100, end labels 30 and 30,
                    // units 20: 4 + 20 + 14 + 108 + 34 + 20 + 4 = 204.
                    iLegendItemWidth += (int)elementBounds.Height;
                    iLegendItemWidth += MarginBetweenCheckboxAndText + iScaleSize + MarginBetweenCheckboxAndText;

                    if (bLabelsVisible)
                    {
                        iLegendItemWidth += iMinValueLegendLabelWidth / 2 + iLastValueLegendLabelWidth / 2 + MarginBetweenCheckboxAndText;
                    }

                    iLegendItemWidth += iUnitsWidth;
                }
                else
                {
                    if (lb.m_bShowCheckboxes)
                    {
                        iLegendItemWidth += lb.m_iCheckboxSize + MarginBetweenCheckboxAndText;
                    }

                    iLegendItemWidth += (int)elementBounds.Height + MarginBetweenCheckboxAndText;
                    iLegendItemWidth += iScaleSize + MarginBetweenCheckboxAndText;

                    if (bLabelsVisible)
                    {
                        // Vertical layouts with labels add the wider of the widest value label and
                        // the units text.
                        if (iUnitsWidth < iMaxValueLegendLabelWidth)
                        {
                            iLegendItemWidth += iMaxValueLegendLabelWidth;
                        }
                        else
                        {
                            iLegendItemWidth += iUnitsWidth;
                        }

                        iLegendItemWidth += MarginBetweenCheckboxAndText;
                    }

                    // A visible scroll bar adds two extra gaps in the vertical layout with the
                    // title on top.
                    if (lb.IsScrollBarVisible())
                    {
                        iLegendItemWidth += MarginBetweenCheckboxAndText * 2;
                    }
                }

                iLegendItemWidth += MarginBetweenCheckboxAndText;
            }
            else
            {
                // This branch covers a scale whose title sits at the side as well as a hidden
                // scale. Horizontal layouts start with the larger of checkbox and half the minimum
                // label; vertical layouts start with the checkbox only.
                if (bUseHorizontalLayout)
                {
                    if (lb.m_bShowCheckboxes)
                    {
                        if (iMinValueLegendLabelWidth / 2 < lb.m_iCheckboxSize)
                        {
                            iLegendItemWidth += lb.m_iCheckboxSize + MarginBetweenCheckboxAndText;
                        }
                        else
                        {
                            iLegendItemWidth += iMinValueLegendLabelWidth / 2 + MarginBetweenCheckboxAndText;
                        }
                    }
                    else
                    {
                        iLegendItemWidth += iMinValueLegendLabelWidth / 2 + MarginBetweenCheckboxAndText;
                    }
                }
                else if (lb.m_bShowCheckboxes)
                {
                    iLegendItemWidth += lb.m_iCheckboxSize + MarginBetweenCheckboxAndText;
                }

                // When the title is narrower than the scale, the scale and its labels or units set
                // the width, and the title width is not added.
                if (elementBounds.Width < iScaleSize)
                {
                    if (bLabelsVisible)
                    {
                        iLegendItemWidth += iScaleSize;
                        if (bUseHorizontalLayout)
                        {
                            iLegendItemWidth += iLastValueLegendLabelWidth / 2 + MarginBetweenCheckboxAndText + iUnitsWidth;
                        }
                        else if (iUnitsWidth < iMaxValueLegendLabelWidth)
                        {
                            iLegendItemWidth += iMaxValueLegendLabelWidth;
                        }
                        else
                        {
                            iLegendItemWidth += iUnitsWidth;
                        }
                    }
                    else if (bUseHorizontalLayout)
                    {
                        iLegendItemWidth += iScaleSize + MarginBetweenCheckboxAndText + iUnitsWidth;
                    }
                    else if (iScaleSize < iUnitsWidth)
                    {
                        iLegendItemWidth += iUnitsWidth;
                    }
                    else
                    {
                        iLegendItemWidth += iScaleSize;
                    }
                }
                else if (0 < iScaleSize)
                {
                    if (bLabelsVisible)
                    {
                        int iScaleWithLabels = iScaleSize + MarginBetweenCheckboxAndText;
                        if (bUseHorizontalLayout)
                        {
                            iScaleWithLabels += iLastValueLegendLabelWidth / 2 + iUnitsWidth;
                        }
                        else if (iUnitsWidth < iMaxValueLegendLabelWidth)
                        {
                            iScaleWithLabels += iMaxValueLegendLabelWidth;
                        }
                        else
                        {
                            iScaleWithLabels += iUnitsWidth;
                        }

                        if (iScaleWithLabels < elementBounds.Width)
                        {
                            iLegendItemWidth += (int)elementBounds.Width;
                        }
                        else
                        {
                            iLegendItemWidth += iScaleWithLabels;
                        }
                    }
                    else
                    {
                        iLegendItemWidth += (int)elementBounds.Width;
                    }
                }
                else
                {
                    // With no scale length, the title width alone is added.
                    iLegendItemWidth += (int)elementBounds.Width;
                }

                // Icons add width only in vertical layouts and only when the box also shows
                // non-intensity series.
                if (!bUseHorizontalLayout && lb.m_bShowIcons && !bOnlyIntensityInLegend)
                {
                    iLegendItemWidth += lb.m_iIconSize + MarginBetweenCheckboxAndText;
                }

                iLegendItemWidth += MarginBetweenCheckboxAndText;
            }

            if (newLegendBoxValueWidth < iLegendItemWidth)
            {
                newLegendBoxValueWidth = iLegendItemWidth;
            }
        }

        /// <summary>
        /// Measure the widths of the minimum, last and widest value labels of a palette
        /// </summary>
        internal static bool DetermineValueLabelWidths(
            LightningChart.TextMeasureDelegate renderTemp,
            object objectItem,
            ValueRangePalette valuerangepalette,
            SharedFont fontValueText,
            ref int iMinValueLegendLabelWidth,
            ref int iLastValueLegendLabelWidth,
            ref int iMaxValueLegendLabelWidth)
        {
            // Fills the three widths only when labels are shown and the palette has sorted steps;
            // otherwise they keep the values passed in. The widest width only grows, starting from
            // the caller's value, and covers the minimum label, the last label and every shown
            // middle label. The return value is the label visibility.
            bool bLabelsVisible = DetermineIntensityLegendBoxMaximumValueLabelLength(valuerangepalette);

            // The null test comes after the visibility check, which already returns false for a
            // null palette.
            if (bLabelsVisible && valuerangepalette != null && 0 < valuerangepalette.m_listStepsSorted.Count)
            {
                int iStepCount = valuerangepalette.m_listStepsSorted.Count;

                if (valuerangepalette.m_bShowMinValueLegendLabel)
                {
                    iMinValueLegendLabelWidth = (int)renderTemp.Invoke(GetLegendBoxValueText(objectItem, valuerangepalette, -1), fontValueText).Width;
                }

                if (valuerangepalette.m_listStepsSorted[iStepCount - 1].m_bShowLegendLabel)
                {
                    iLastValueLegendLabelWidth = (int)renderTemp.Invoke(GetLegendBoxValueText(objectItem, valuerangepalette, iStepCount - 1), fontValueText).Width;
                }

                if (iMaxValueLegendLabelWidth < iMinValueLegendLabelWidth)
                {
                    iMaxValueLegendLabelWidth = iMinValueLegendLabelWidth;
                }

                if (iMaxValueLegendLabelWidth < iLastValueLegendLabelWidth)
                {
                    iMaxValueLegendLabelWidth = iLastValueLegendLabelWidth;
                }

                // The last step is excluded because it was measured above as the last label.
                for (int i = 0; i < iStepCount - 1; i++)
                {
                    if (valuerangepalette.m_listStepsSorted[i].m_bShowLegendLabel)
                    {
                        int iWidth = (int)renderTemp.Invoke(GetLegendBoxValueText(objectItem, valuerangepalette, i), fontValueText).Width;
                        if (iMaxValueLegendLabelWidth < iWidth)
                        {
                            iMaxValueLegendLabelWidth = iWidth;
                        }
                    }
                }
            }

            return bLabelsVisible;
        }

        /// <summary>
        /// Check whether LegendBox with surface needs to include max/min value text labels based on settings
        /// </summary>
        /// <param name="valuerangepalette"></param>
        /// <returns></returns>
        internal static bool DetermineIntensityLegendBoxMaximumValueLabelLength(ValueRangePalette valuerangepalette)
        {
            // Returns false for a null palette. Otherwise it returns true when the minimum-label
            // flag is set, even with no steps, or when any sorted step shows its label. The flag
            // check after the loop keeps the first case true when the step list is empty.
            bool bIntensityTextLabelVisible = false;
            if (valuerangepalette != null)
            {
                int iNumColors = valuerangepalette.m_listStepsSorted.Count;
                bIntensityTextLabelVisible = valuerangepalette.m_bShowMinValueLegendLabel && 0 < iNumColors;

                for (int i = 0; i < iNumColors; i++)
                {
                    if (valuerangepalette.m_listStepsSorted[i].m_bShowLegendLabel)
                    {
                        bIntensityTextLabelVisible = true;
                        break;
                    }
                }

                bIntensityTextLabelVisible |= valuerangepalette.m_bShowMinValueLegendLabel;
            }

            return bIntensityTextLabelVisible;
        }

        /// <summary>
        /// Provide context-free method to get the LegendBox value text
        /// </summary>
        /// <param name="objectItem"></param>
        /// <param name="valuerangepalette"></param>
        /// <param name="iPaintStep"></param>
        internal static string GetLegendBoxValueText(object objectItem, ValueRangePalette valuerangepalette, int iPaintStep)
        {
            // Index -1 means the palette minimum value; any other index means that sorted step's
            // maximum value. Text from the palette's own GetValueText wins when it is not empty.
            string sTextLow = valuerangepalette.GetValueText(iPaintStep < 0 ? valuerangepalette.m_dMinValue : valuerangepalette.m_listStepsSorted[iPaintStep].m_dMaxValue);
            if (!string.IsNullOrEmpty(sTextLow))
            {
                return sTextLow;
            }

            try
            {
                // A hidden minimum label yields null, which callers treat as nothing to measure.
                if ((valuerangepalette.m_bShowMinValueLegendLabel == false) && iPaintStep < 0)
                {
                    return null;
                }

                double chartValue = iPaintStep < 0 ? valuerangepalette.m_dMinValue : valuerangepalette.m_listStepsSorted[iPaintStep].m_dMaxValue;
                if (objectItem is SurfaceSeries3DBase)
                {
                    // 3D surface series use their intensity axis: custom text first, then the
                    // axis's time and number format.
                    AxisBase axis1 = (objectItem as SurfaceSeries3DBase).m_axisIntensity;
                    sTextLow = axis1.GetCustomTextFormattedValue(chartValue);
                    if (sTextLow == null || sTextLow.Length == 0)
                    {
                        sTextLow = axis1.FormatAxisValue(chartValue, axis1.m_strLabelsTimeFormat, axis1.m_strLabelsNumberFormat, true);
                    }
                }
                else
                {
                    // Default formatting is a plain number with the fixed-point format "F".
                    // Intensity series and layers override the value type and format; polar series
                    // override only the format.
                    AxisValueType valueType = AxisValueType.Number;
                    string formatString = "F";
                    if (objectItem is IntensitySeriesBase)
                    {
                        IntensitySeriesBase surface = (objectItem as IntensitySeriesBase);
                        valueType = surface.m_valueType;
                        formatString = surface.m_strLegendBoxValuesFormat;
                    }
                    else if (objectItem is PersistentSeriesRenderingIntensityLayer)
                    {
                        PersistentSeriesRenderingIntensityLayer surface = (objectItem as PersistentSeriesRenderingIntensityLayer);
                        valueType = surface.m_valueType;
                        formatString = surface.m_strLegendBoxValuesFormat;
                    }
                    else if (objectItem is PointLineSeriesPolar)
                    {
                        PointLineSeriesPolar surface = (objectItem as PointLineSeriesPolar);
                        formatString = surface.m_strLegendBoxValuesFormat;
                    }

                    switch (valueType)
                    {
                        case AxisValueType.Number:
                            sTextLow = chartValue.ToString(formatString);
                            break;

                        case AxisValueType.Time:
                        case AxisValueType.DateTime:
                            // Time values are seconds. A negative value gets a "-" prefix and its
                            // absolute value is used, so -90 becomes "-" followed by the text for
                            // 90 seconds.
                            if (chartValue < 0)
                            {
                                sTextLow = "-";
                                chartValue = -chartValue;
                            }

                            // The seconds become a DateTime counted from DateTime.MinValue. A
                            // value too large for TimeSpan throws and ends up as "Err".
                            TimeSpan timeSpan = TimeSpan.FromSeconds(chartValue);
                            DateTime dateTime = new DateTime(timeSpan.Ticks);

                            // Only formats longer than one character are applied; the default "F"
                            // and other one-letter formats fall back to DateTime.ToString().
                            if (1 < formatString.Length)
                            {
                                sTextLow += dateTime.ToString(formatString);
                            }
                            else
                            {
                                sTextLow += dateTime.ToString();
                            }

                            break;

                        case AxisValueType.MapCoordsDegrees:
                        case AxisValueType.MapCoordsDegNESW:
                        case AxisValueType.MapCoordsDegMinSecNESW:
                        case AxisValueType.MapCoordsDegPadMinSecNESW:
                            // Map-coordinate value types are formatted as Y-dimension coordinates
                            // by AxisBase.MapCoordinate. Value types not handled in this switch
                            // keep the text as GetValueText returned it, which is null or empty.
                            sTextLow = AxisBase.MapCoordinate(chartValue, formatString, AxisDimension.Y, 1e-300, valueType);
                            break;
                    }
                }
            }
            catch (Exception)
            {
                // Any exception during formatting yields the text "Err", so measuring and drawing
                // still get a string.
                sTextLow = "Err";
            }

            return sTextLow;
        }

        /// <summary>
        /// Update size, scroll bars and position of a legend box
        /// </summary>
        internal static void UpdateLegendBoxSizeAndPosition(
            LightningChart chart,
            LegendBoxBase lb,
            int iColumnCount,
            int iColumnWidth,
            int iRowCount,
            int iItemHeight,
            out int x,
            out int y,
            out int iWidth,
            out int iHeight,
            int iItemSpacing)
        {
            // Sizes and positions a box from a precomputed grid, with its previous-size state kept
            // on the chart. Compared with the path above, the auto-size height is 8 pixels less,
            // AutoSize is also written as a property, docking uses the chart's render size and the
            // box offset, margin space is reserved when the view auto-sizes margins, and a size
            // change raises the box's size-changed notification.
            if (lb.m_interactionState == UserInteractiveObject.InteractionState.Drag)
            {
                lb.SetPositionInternal(LegendBoxPosition.Manual);
            }
            else if (lb.m_bAllowMouseResize && lb.m_interactionState == UserInteractiveObject.InteractionState.Resize && lb.m_bAutoSize)
            {
                lb.m_bAutoSize = false;
                lb.m_bInternalUpdate = true;
                lb.SetCurrentValue(LegendBoxBase.AutoSizeProperty, false);
                lb.m_bInternalUpdate = false;
                lb.UpdateAutoSizeState();

                if (lb.m_layout == LegendBoxLayout.HorizontalRowSpan)
                {
                    lb.m_layout = LegendBoxLayout.Horizontal;
                }
                else if (lb.m_layout == LegendBoxLayout.VerticalColumnSpan)
                {
                    lb.m_layout = LegendBoxLayout.Vertical;
                }

                lb.m_bInternalUpdate = true;
                lb.SetCurrentValue(LegendBoxBase.LayoutProperty, lb.m_layout);
                lb.m_bInternalUpdate = false;
            }

            PointInt position;
            if (lb.m_bAutoSize)
            {
                // For example, 2 rows of 20 with a spacing of 7 give 40 + 14 - 8 = 46 high, and 1
                // column of 120 gives 134 wide.
                iHeight = iRowCount * iItemHeight + 2 * iItemSpacing - 8;
                iWidth = iColumnCount * iColumnWidth + 2 * iItemSpacing;
                lb.m_bHeightInitialized = true;
                lb.m_bWidthInitialized = true;
            }
            else
            {
                int iCurrentHeight;
                // As above, a box that is not auto-sized takes the content size only on its first
                // pass and keeps the stored size afterwards.
                if (!lb.m_bHeightInitialized)
                {
                    iHeight = iRowCount * iItemHeight + 2 * iItemSpacing - 8;
                    iCurrentHeight = iHeight;
                    lb.m_bHeightInitialized = true;
                }
                else
                {
                    iCurrentHeight = lb.m_iHeight;
                }

                int iCurrentWidth;
                if (!lb.m_bWidthInitialized)
                {
                    iWidth = iColumnCount * iColumnWidth + 2 * iItemSpacing;
                    iCurrentWidth = iWidth;
                    lb.m_bWidthInitialized = true;
                }
                else
                {
                    iCurrentWidth = lb.m_iWidth;
                }

                // The content size for the scroll tests does not subtract 8, so an
                // auto-sized-height starting value can already count as overflowing by those 8
                // pixels.
                int iMinHeight = iRowCount * iItemHeight + 2 * iItemSpacing;
                int iMinWidth = iColumnCount * iColumnWidth + 2 * iItemSpacing;

                int scrollBarHeight;
                int scrollBarWidth;
                switch (lb.m_scrollBarVisibility)
                {
                    case LegendBoxBase.LegendBoxScrollBarVisibility.Both:
                        scrollBarHeight = (int)(lb.m_horizontalScrollBar.m_size.m_dHeight + 2 * lb.m_horizontalScrollBar.m_border.m_dWidth);
                        scrollBarWidth = (int)(lb.m_verticalScrollBar.m_size.m_dWidth + 2 * lb.m_verticalScrollBar.m_border.m_dWidth);
                        break;

                    case LegendBoxBase.LegendBoxScrollBarVisibility.Horizontal:
                        scrollBarHeight = (int)(lb.m_horizontalScrollBar.m_size.m_dHeight + 2 * lb.m_horizontalScrollBar.m_border.m_dWidth);
                        scrollBarWidth = 0;
                        break;

                    case LegendBoxBase.LegendBoxScrollBarVisibility.Vertical:
                        scrollBarHeight = 0;
                        scrollBarWidth = (int)(lb.m_verticalScrollBar.m_size.m_dWidth + 2 * lb.m_verticalScrollBar.m_border.m_dWidth);
                        break;

                    case LegendBoxBase.LegendBoxScrollBarVisibility.None:
                    default:
                        scrollBarHeight = 0;
                        scrollBarWidth = 0;
                        break;
                }

                // Same rule as in CalculateMinSizeOfLegendBox: scroll ranges are set when inner
                // content exceeds the inner visible size minus the other bar, and reset to a
                // full-range thumb when it fits.
                if (iMinHeight - 2 * lb.m_iBorderWidth > iCurrentHeight - (2 * lb.m_iBorderWidth + scrollBarHeight))
                {
                    lb.m_verticalScrollBar.m_dMaximum = (ulong)(iMinHeight - 2 * lb.m_iBorderWidth - 1L);
                    lb.m_verticalScrollBar.m_dLargeChange = (ulong)(long)(iCurrentHeight - (2 * lb.m_iBorderWidth + scrollBarHeight));
                }
                else
                {
                    lb.m_verticalScrollBar.m_dValue = 0;
                    lb.m_verticalScrollBar.m_dLargeChange = lb.m_verticalScrollBar.m_dMaximum + 1;
                }

                if (iMinWidth - 2 * lb.m_iBorderWidth > iCurrentWidth - (2 * lb.m_iBorderWidth + scrollBarWidth))
                {
                    lb.m_horizontalScrollBar.m_dMaximum = (ulong)(iMinWidth - 2 * lb.m_iBorderWidth - 1L);
                    lb.m_horizontalScrollBar.m_dLargeChange = (ulong)(long)(iCurrentWidth - (2 * lb.m_iBorderWidth + scrollBarWidth));
                }
                else
                {
                    lb.m_horizontalScrollBar.m_dValue = 0;
                    lb.m_horizontalScrollBar.m_dLargeChange = lb.m_horizontalScrollBar.m_dMaximum + 1;
                }

                iHeight = iCurrentHeight;
                iWidth = iCurrentWidth;
            }

            lb.m_iHeight = iHeight;
            lb.m_iWidth = iWidth;
            lb.m_bInternalUpdate = true;
            lb.SetCurrentValue(LegendBoxBase.WidthProperty, iWidth);
            lb.SetCurrentValue(LegendBoxBase.HeightProperty, iHeight);
            lb.m_bInternalUpdate = false;

            // The chart's own previous size decides whether this is a resize pass; it is updated
            // below, so only the first box positioned after a resize sees the change.
            if (chart.m_dChartPreviousHeight != chart.ActualHeight || chart.m_dChartPreviousWidth != chart.ActualWidth)
            {
                if (lb.m_bUserPositioned)
                {
                    x = lb.m_iLastPositionX;
                    y = lb.m_iLastPositionY;
                }
                else
                {
                    ViewBase view = lb.m_owner as ViewBase;
                    if (view.m_bAutoSizeMargins)
                    {
                        // Margin space, the box size plus 8 each way, is reserved before the
                        // position is calculated, so docking uses the updated margins.
                        view.ReserveLegendBoxMargin(iWidth + 8, iHeight + 8, lb);
                    }

                    // The box's own offset is passed in here, so docked boxes can be nudged, while
                    // RenderLegendBox passes zero offsets.
                    position = CalculateLegendBoxPosition(lb.m_position, lb.m_owner as ViewBase, lb.m_offset.m_iX, lb.m_offset.m_iY, 0, lb.m_shadow,
                        iWidth, iHeight, chart.m_iRenderWidth, chart.m_iRenderHeight);
                    x = position.X;
                    y = position.Y;
                }

                chart.m_dChartPreviousHeight = chart.ActualHeight;
                chart.m_dChartPreviousWidth = chart.ActualWidth;
            }
            else if (lb.m_bUserPositioned)
            {
                if (lb.m_interactionState == UserInteractiveObject.InteractionState.Drag)
                {
                    position = new PointInt(lb.m_iDragStartX + lb.m_iDragDeltaX, lb.m_iDragStartY + lb.m_iDragDeltaY);
                    // Counts render passes made while dragging, on the chart.
                    chart.m_iDragRenderCount++;
                    x = position.X;
                    y = position.Y;
                }
                else
                {
                    x = lb.m_iLastPositionX;
                    y = lb.m_iLastPositionY;
                }

                // The offset is updated through both the field properties and the dependency
                // properties, so a dragged box keeps its new place as its offset.
                lb.m_offset.X = x;
                lb.m_offset.Y = y;
                lb.m_bInternalUpdate = true;
                lb.Offset.SetCurrentValue(PointIntXY.XProperty, x);
                lb.Offset.SetCurrentValue(PointIntXY.YProperty, y);
                lb.m_bInternalUpdate = false;
            }
            else
            {
                ViewBase view = lb.m_owner as ViewBase;
                if (view.m_bAutoSizeMargins)
                {
                    view.ReserveLegendBoxMargin(iWidth + 8, iHeight + 8, lb);
                }

                position = CalculateLegendBoxPosition(lb.m_position, lb.m_owner as ViewBase, lb.m_offset.m_iX, lb.m_offset.m_iY, 0, lb.m_shadow,
                    iWidth, iHeight, chart.m_iRenderWidth, chart.m_iRenderHeight);
                x = position.X;
                y = position.Y;
            }

            // Stored for the next pass, where the resize branch and the non-dragging user-placed
            // branch read it back.
            lb.m_iLastPositionX = x;
            lb.m_iLastPositionY = y;

            // The size-changed notification fires only when width or height differs from the last
            // recorded size; the new size is then recorded so it fires once per change.
            if (iWidth != lb.m_iPreviousWidth || iHeight != lb.m_iPreviousHeight)
            {
                lb.OnLegendBoxSizeChanged();
                lb.m_iPreviousWidth = iWidth;
                lb.m_iPreviousHeight = iHeight;
            }
        }

        #endregion
    }
}
