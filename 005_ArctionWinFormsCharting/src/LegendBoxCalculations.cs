/*
 * Measures, sizes and places the legend boxes of an XY view, and records how much room boxes
 * docked at chart edges or graph segments take. SetupForManualHandling drives the instance path.
 * For each box, ComputeLegendBoxSize measures text through the indication delegate and stores
 * sizes in the box's m_lbOutput. ComputeMaxLegendArea turns those sizes into margins, and
 * ComputeLegendBoxPosition places each box from the same sizes. The view reference and the last
 * chart size seen are shared between these calls. Static helpers size intensity palette scales,
 * format their labels, and size and place boxes from item counts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Arction.WinForms.Charting.Axes;
using Arction.WinForms.Charting.Series3D;
using Arction.WinForms.Charting.SeriesPolar;
using Arction.WinForms.Charting.SeriesXY;
using Arction.WinForms.Charting.Titles;
using Arction.WinForms.Charting.Views;
using Arction.WinForms.Charting.Views.ViewXY;
using SharedFont = Arction.RenderingDefinitions.SharedFont;
using RectangleRD = Arction.RenderingDefinitions.RectangleRD;

namespace Arction.WinForms.Charting
{
    /// <summary>
    /// Keeps one XY view and the margins derived from it between calls. The instance methods read
    /// m_viewXY without testing it, so SetupForManualHandling has to set the view before
    /// ComputeMaxLegendArea is called on its own.
    /// </summary>
    class LegendBoxCalculations
    {
        /// <summary>
        /// Set by SetupForManualHandling and cleared by ReleaseView. The instance methods read its
        /// legend box list, series lists, axis layout and margins through this reference.
        /// </summary>
        ViewXY m_viewXY;
        /// <summary>
        /// Category header captions handed to ViewBase.AddLegendBoxCategory when a box is grouped
        /// by series type. Each caption is requested at most once per box, on the first shown
        /// series of that type that is assigned to the box.
        /// </summary>
        internal const string ALLSERIES = "Freeform lines";
        internal const string POINTLINES = "Point lines";
        internal const string SAMPLEDATA = "Sample data";
        internal const string SAMPLEBLOCK = "Sample data block";
        internal const string CONSTANTLINES = "Constant lines";
        internal const string BARS = "Bars";
        internal const string BANDS = "Bands";
        internal const string AREAS = "Areas";
        internal const string HIGHLOW = "High/Low's";
        internal const string INTGRID = "Intensity grids";
        internal const string INTMESH = "Intensity meshes";
        internal const string POLYGONS = "Polygons";
        internal const string PERSISTENT = "Persistence layers";
        internal const string STOCKS = "Stock";
        internal const string COLLECTION = "Line Collection";
        /// <summary>
        /// Passed as the gap argument of ComputeIntensitySeriesItemSize, so each padding step in
        /// that intensity item measurement is 4 pixels.
        /// </summary>
        internal const int intensityScaleDimension = 4;
        /// <summary>
        /// Integer copies of the width and height given to the size and position passes. Both
        /// passes overwrite them on entry and truncate fractions, so 800.7 becomes 800.
        /// </summary>
        int m_chartWidth, m_chartHeight;
        /// <summary>
        /// Largest extent of the boxes docked at each chart edge, rebuilt from zero by
        /// ComputeMaxLegendArea when the view auto-spaces legend boxes. Top and bottom include
        /// twice the border width; left and right use the bare output width.
        /// </summary>
        internal float m_fLegendTopMargin, m_fLegendRightMargin, m_fLegendBottomMargin, m_fLegendLeftMargin;
        /// <summary>
        /// Top and bottom extents per graph segment for boxes placed at the graph edges, indexed by
        /// ComputeLegendBoxArrayIndex. The length follows the Y axes layout: the segment count for
        /// Segmented, one slot for Layered, or the Y axis count for Stacked.
        /// </summary>
        internal float[] m_fLegendTopMargins, m_fLegendBottomMargins;
        internal float m_fLegendSpacing;
        /// <summary>
        /// Chart size seen by the last position pass that took the resize branch. Starting at
        /// double.MinValue makes the first pass count as a size change, so the first visible box
        /// positioned gets a freshly computed position.
        /// </summary>
        private double m_dChartPreviousHeight = double.MinValue, m_dChartPreviousWidth = double.MinValue;
        // SetupForManualHandling
        public void SetupForManualHandling(ViewXY viewXY, LightningChart.IndicationDelegates indication, double width, double height, int spacing, float resScale)
        {
            // Runs the layout for the view: every box is sized first, then margins are derived,
            // then boxes are positioned, because positioning reads the m_lbOutput width and height
            // that the size pass writes. When the view has no legend box list the method returns
            // at once and leaves the margin fields as they were.
            m_viewXY = viewXY;
            // get legend box sizes if exist
            if (m_viewXY.m_listLegendBoxes == null) return;
            for (int index = 0; index < m_viewXY.m_listLegendBoxes.Count; index++)
            {
                if (m_viewXY.m_listLegendBoxes[index] != null)
                {
                    // make sure that the legend box has the XY owner
                    m_viewXY.m_listLegendBoxes[index].SetOwnerView(m_viewXY);
                }
                // legend box checkbox calculations
                m_viewXY.m_listLegendBoxes[index].m_iLegendBoxCheckBoxSize = (int)(m_viewXY.m_listLegendBoxes[index].m_iLegendBoxCheckBoxSizeBase * resScale);
                // legend box size calculations
                ComputeLegendBoxSize(index, indication, width, height, spacing, resScale);
            }
            // find max legend widths and heights
            ComputeMaxLegendArea();
            // set legend box positions
            for (int index = 0; index < m_viewXY.m_listLegendBoxes.Count; index++)
            {
                // The previous chart size is updated inside the first visible box's call that sees
                // a new size. After a resize, only that box takes the resize branch; later boxes
                // in the same pass take the locked or unlocked branches instead.
                ComputeLegendBoxPosition(index, indication, width, height, spacing);
            }
            // Margins are rebuilt after positioning. ComputeMaxLegendArea reads output sizes,
            // border widths, docking positions and segment indices, so the result matches the
            // first pass unless positioning changed one of those.
            ComputeMaxLegendArea();
        }
        /// <summary>
        /// Drops the view reference. SetupForManualHandling must supply a view again before the
        /// other instance methods run.
        /// </summary>
        public void ReleaseView()
        {
            m_viewXY = null;
        }
        // ComputeMaxLegendArea
        public void ComputeMaxLegendArea()
        {
            // With auto spacing turned off, nothing here runs: the margin fields and per-segment
            // arrays keep the values from the previous call.
            if (m_viewXY.m_bAutoSpaceLegendBoxes)
            {
                // Edge margins restart at zero, so a box that moved away or shrank no longer holds
                // its old extent.
                m_fLegendTopMargin = 0;
                m_fLegendRightMargin = 0;
                m_fLegendBottomMargin = 0;
                m_fLegendLeftMargin = 0;
                // isLayered means the per-segment arrays were reallocated in this call, and
                // graph-edge positions record extents only when it is true. Segmented with no
                // segments, or Stacked with no Y axes, leaves it false and leaves the arrays from
                // the previous call in place.
                bool isLayered = false;
                // Layered is the starting value, but it is used only when the view has an axis
                // layout that replaces it.
                YAxesLayout yAxesLayoutType = YAxesLayout.Layered;
                if (m_viewXY.m_axisLayout != null)
                {
                    yAxesLayoutType = m_viewXY.m_axisLayout.m_YAxesLayout;
                    // Segmented layout gets one zero-filled slot per Y axis segment.
                    // ComputeLegendBoxArrayIndex returns the box's segment index unchecked for
                    // this layout.
                    if (yAxesLayoutType == YAxesLayout.Segmented && m_viewXY.m_axisLayout.m_listYAxisSegments != null && 0 < m_viewXY.m_axisLayout.m_listYAxisSegments.Count)
                    {
                        m_fLegendTopMargins = new float[m_viewXY.m_axisLayout.m_listYAxisSegments.Count];
                        m_fLegendBottomMargins = new float[m_viewXY.m_axisLayout.m_listYAxisSegments.Count];
                        isLayered = true;
                    }
                    else if (yAxesLayoutType == YAxesLayout.Layered)
                    {
                        // Layered layout puts every graph-edge box into the single slot 0, so they
                        // all compete for one top and one bottom extent.
                        m_fLegendTopMargins = new float[1];
                        m_fLegendBottomMargins = new float[1];
                        isLayered = true;
                    }
                    else if (yAxesLayoutType == YAxesLayout.Stacked && m_viewXY.m_listYAxes != null && 0 < m_viewXY.m_listYAxes.Count)
                    {
                        m_fLegendTopMargins = new float[m_viewXY.m_listYAxes.Count];
                        m_fLegendBottomMargins = new float[m_viewXY.m_listYAxes.Count];
                        isLayered = true;
                    }
                }
                else
                {
                    // With no axis layout, both arrays become null and isLayered stays false, so
                    // graph-edge positions add nothing.
                    m_fLegendTopMargins = null;
                    m_fLegendBottomMargins = null;
                }
                if (m_viewXY.m_listLegendBoxes != null)
                {
                    // Each box raises the margin on the side its docking position names. Manual
                    // and any position not listed in the switch leave every margin unchanged.
                    foreach (LegendBoxXY lb in m_viewXY.m_listLegendBoxes ?? Enumerable.Empty<LegendBoxXY>())
                    {
                        // The vertical extent includes the border on both sides: an output height
                        // of 40 with border 2 gives h = 44. The same h serves the top, bottom and
                        // graph-edge cases.
                        int h = lb.m_lbOutput.m_iLegendBoxHeight + lb.m_iBorderWidth * 2;
                        switch (lb.m_position)
                        {
                            case LegendBoxPosition.TopLeft:
                            case LegendBoxPosition.TopCenter:
                            case LegendBoxPosition.TopRight:
                                if (m_fLegendTopMargin < h)
                                    m_fLegendTopMargin = h;
                                break;
                            case LegendBoxPosition.BottomLeft:
                            case LegendBoxPosition.BottomCenter:
                            case LegendBoxPosition.BottomRight:
                                if (m_fLegendBottomMargin < h)
                                    m_fLegendBottomMargin = h;
                                break;
                            // Side margins use the output width without the border: a
                            // 120-pixel-wide LeftCenter box makes the left margin at least 120.
                            case LegendBoxPosition.LeftCenter:
                                if (m_fLegendLeftMargin < lb.m_lbOutput.m_iLegendBoxWidth)
                                    m_fLegendLeftMargin = lb.m_lbOutput.m_iLegendBoxWidth;
                                break;
                            // Graph-margin centered boxes widen the side margins only when this
                            // call allocated per-segment arrays.
                            case LegendBoxPosition.GraphLeftMarginCenter:
                                if (isLayered)
                                {
                                    if (m_fLegendLeftMargin < lb.m_lbOutput.m_iLegendBoxWidth)
                                        m_fLegendLeftMargin = lb.m_lbOutput.m_iLegendBoxWidth;
                                }
                                break;
                            case LegendBoxPosition.RightCenter:
                                if (m_fLegendRightMargin < lb.m_lbOutput.m_iLegendBoxWidth)
                                    m_fLegendRightMargin = lb.m_lbOutput.m_iLegendBoxWidth;
                                break;
                            case LegendBoxPosition.GraphRightMarginCenter:
                                if (isLayered)
                                {
                                    if (m_fLegendRightMargin < lb.m_lbOutput.m_iLegendBoxWidth)
                                        m_fLegendRightMargin = lb.m_lbOutput.m_iLegendBoxWidth;
                                }
                                break;
                            // Graph top boxes store h in the slot of their segment and keep the
                            // largest value. With heights 30 and 44 in slot 1, slot 1 ends at 44.
                            case LegendBoxPosition.GraphTopLeft:
                            case LegendBoxPosition.GraphTopCenter:
                            case LegendBoxPosition.GraphTopRight:
                                {
                                    if (isLayered)
                                    {
                                        int segmentIndex = ComputeLegendBoxArrayIndex(yAxesLayoutType, lb);
                                        if (m_fLegendTopMargins[segmentIndex] < h)
                                            m_fLegendTopMargins[segmentIndex] = h;
                                    }
                                }
                                break;
                            // Graph bottom boxes follow the same per-segment maximum rule, using
                            // the bottom array.
                            case LegendBoxPosition.GraphBottomLeft:
                            case LegendBoxPosition.GraphBottomCenter:
                            case LegendBoxPosition.GraphBottomRight:
                                {
                                    if (isLayered)
                                    {
                                        int segmentIndex = ComputeLegendBoxArrayIndex(yAxesLayoutType, lb);
                                        if (m_fLegendBottomMargins[segmentIndex] < h)
                                            m_fLegendBottomMargins[segmentIndex] = h;
                                    }
                                }
                                break;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Maps a graph-edge box to its slot in the per-segment arrays. Layered returns 0. Stacked
        /// returns the box's segment index when it lies in 0..YAxes.Count-1 and 0 otherwise, so
        /// index 5 with 3 axes gives 0. Segmented returns the index unchecked, so it has to lie
        /// within the segment count. Any other layout returns 0.
        /// </summary>
        private int ComputeLegendBoxArrayIndex(YAxesLayout yAxesLayoutType, LegendBoxXY lb)
        {
            if (yAxesLayoutType == YAxesLayout.Layered)
            {
                return 0;
            }
            else if (yAxesLayoutType == YAxesLayout.Stacked)
            {
                if (0 <= lb.m_iSegmentIndex && lb.m_iSegmentIndex < m_viewXY.m_listYAxes.Count)
                    return lb.m_iSegmentIndex;
            }
            else if (yAxesLayoutType == YAxesLayout.Segmented)
            {
                return lb.m_iSegmentIndex;
            }
            return 0;
        }

        // ComputeLegendBoxSize
        private bool ComputeLegendBoxSize(int index, LightningChart.IndicationDelegates indication, double width, double height, int spacing, float resScale)
        {
            m_chartWidth = (int)width;
            m_chartHeight = (int)height;
            LegendBoxXY lb = m_viewXY.m_listLegendBoxes[index];
            if (lb == null)
            {
                return false;
            }
            // Get the legend box general rendering properties
            lb.m_lbOutput = new LegendBoxProperties(lb, indication, resScale);
            if (!lb.m_bVisible)
            {
                return false;
            }
            // Maxima gathered across the intensity objects. They stay zero when the box has no
            // intensity objects, which leaves itemHeight, titleLines and the offsets at zero or
            // their defaults.
            int maxTitleHeight = 0;
            int maxUnitsHeight = 0;
            int maxLabelHeight = 0;
            float maxTitleArea = 0;
            int itemHeight = 0;
            int titleLines = 0;
            PointInt textOffset = default(PointInt);
            PointInt scaleOffset = default(PointInt);
            PointInt areaSize = default(PointInt);
            SharedFont nameFont = lb.m_nameFont;
            SharedFont titleFont = lb.m_titleFont;
            SharedFont unitsFont = lb.m_unitsFont;
            SharedFont valueFont = lb.m_valueFont;
            // Row height starts at the name font's line height. Categorized boxes must also fit
            // header titles, and checkboxes need their size plus 4. With name 14, title 16 and
            // checkbox 15, the row is max(14,16) = 16, then max(16,19) = 19.
            int lineHeightName = LegendBoxTextMetrics.ComputeLineHeight(nameFont, indication);
            int lineHeightTitle = LegendBoxTextMetrics.ComputeLineHeight(titleFont, indication);
            int rowSize = lineHeightName;
            if (lb.m_enumCategorization != LegendBoxCategorization.None)
            {
                rowSize = Math.Max(lineHeightName, lineHeightTitle);
            }
            if (lb.m_bShowCheckboxes)
            {
                rowSize = Math.Max(rowSize, lb.m_iLegendBoxCheckBoxSize + 4);
            }
            // The list is created on demand so the object list below and the item-size pass can
            // enumerate persistence layers without null tests.
            if (m_viewXY.m_persistentRenderingLayers == null)
                m_viewXY.m_persistentRenderingLayers = new List<PersistentSeriesRenderingLayerBase>();
            // Objects for the intensity section: first the intensity series assigned to this box,
            // then every persistence layer of the view. The layers are not filtered by box index
            // here.
            List<IntensitySeriesBase> intensitySeriesList = new List<IntensitySeriesBase>(m_viewXY.GetIntensitySeriesBase(index));
            List<object> objectList = new List<object>(intensitySeriesList.Count + m_viewXY.m_persistentRenderingLayers.Count);
            objectList.AddRange(intensitySeriesList.ToArray());
            objectList.AddRange(m_viewXY.m_persistentRenderingLayers.ToArray());
            // Counts intensity persistence layers reached in the loop below, including those whose
            // legend text is hidden. In vertical layouts grouped by series type, a nonzero count
            // adds one header row.
            int persistentLayerCount = 0;
            // Scale sizing happens only when the box has a visible intensity scale and at least
            // one candidate object.
            bool includeIntensityScale = (lb.m_legendBoxIntensityScale != null && lb.m_legendBoxIntensityScale.m_bVisible) && 0 < objectList.Count;
            // True when no shown series in this box's pool is a non-intensity series. The
            // title-area helper then leaves out icon room in vertical layouts.
            bool noOtherSeries = true;
            IList<SeriesBaseXY> series = m_viewXY.AllSeriesPoolInLegendBox(index);
            foreach (SeriesBaseXY allSeries in series)
            {
                if (!(allSeries is IntensitySeriesBase) && allSeries.m_bShowInLegendBox)
                {
                    noOtherSeries = false;
                    break;
                }
            }
            // The intensity section is measured only when there are intensity series or
            // persistence layers. Otherwise itemHeight and the offsets keep their zero defaults.
            if (0 < objectList.Count)
            {
                int maxTitleWidth = 0;
                int maxUnitsWidth = 0;
                int maxMinLabelWidth = 0;
                int minLabelWidth = 0;
                int maxLastLabelWidth = 0;
                int minLabelHeight = 0;
                int lastLabelWidth = 0;
                // The scale border is counted on both sides. It is read whenever objects exist,
                // not only when the scale is shown.
                int intensityScaleBorderWidth = lb.m_legendBoxIntensityScale.m_iScaleBorderWidth * 2;
                bool hasLabels = false;
                // Hidden intensity series are skipped, and so are persistence layers that are not
                // intensity layers. Intensity layers are counted before their text-visibility
                // test, so hidden-text layers still reach persistentLayerCount.
                foreach (object intensitySeries in objectList)
                {
                    ValueRangePalette palette = null;
                    BorderedFilledTitle title = null;
                    string strUnits = "";
                    if (intensitySeries is IntensitySeriesBase)
                    {
                        IntensitySeriesBase series2 = intensitySeries as IntensitySeriesBase;
                        if (!series2.m_bShowInLegendBox) continue;
                        palette = series2.m_palette;
                        title = series2.m_title;
                        strUnits = series2.m_strUnitsText;
                    }
                    else
                    {
                        if (!(intensitySeries is PersistentSeriesRenderingIntensityLayer)) continue;
                        persistentLayerCount++;
                        PersistentSeriesRenderingIntensityLayer series2 = intensitySeries as PersistentSeriesRenderingIntensityLayer;
                        if (!series2.m_bShowTextInLegendBox) continue;
                        palette = series2.m_palette;
                        title = series2.m_titleItem.m_title;
                        strUnits = series2.m_strUnitsText;
                    }
                    // With the scale shown, each object raises the shared maxima through the ref
                    // arguments and overwrites itemHeight. hasLabels turns true once any palette
                    // has labels and never turns back.
                    if (includeIntensityScale)
                    {
                        // intensity grid series title size
                        ComputeIntensitySeriesItemSize(lb, lb.m_legendBoxIntensityScale, noOtherSeries, lb.m_layout, intensityScaleDimension, nameFont, unitsFont, valueFont, intensityScaleBorderWidth, intensitySeries, palette, title, strUnits, indication, ref maxTitleWidth, ref maxTitleHeight, ref maxUnitsWidth, ref maxUnitsHeight, ref maxMinLabelWidth, ref maxLabelHeight, ref minLabelWidth, ref maxLastLabelWidth, ref minLabelHeight, ref lastLabelWidth, ref maxTitleArea, ref itemHeight, ref titleLines);
                        hasLabels |= ComputePaletteLabels(palette);
                    }
                    else
                    {
                        // Without the scale, only the title line count matters. "Temp\nRange"
                        // splits into 2 lines, and titleLines keeps the largest count seen.
                        string[] stringArray = title.m_strTitleText.Split('\n');
                        if (titleLines < stringArray.Length)
                            titleLines = stringArray.Length;
                    }
                }
                // Offsets are derived once from the maxima over all objects. Every intensity item
                // in the box therefore shares one text offset, one scale offset and one area size.
                if (includeIntensityScale)
                {
                    // intensity grid series title size
                    ComputeIntensitySeriesTitleSize(lb, lb.m_legendBoxIntensityScale, maxTitleWidth, maxTitleHeight, maxUnitsWidth, maxUnitsHeight, maxMinLabelWidth, maxLabelHeight, minLabelWidth, maxLastLabelWidth, minLabelHeight, lastLabelWidth, (int)maxTitleArea, itemHeight, hasLabels, unitsFont, intensityScaleBorderWidth, indication, ref textOffset, ref scaleOffset, ref areaSize);
                }
                else
                {
                    // check if check boxes are visible
                    if (lb.m_bShowCheckboxes)
                    {
                        // Text starts after the checkbox plus 8 pixels and is centered vertically
                        // in the row. A row of 20 with a name line of 14 gives Y = 10 - 7 = 3.
                        textOffset.X = lb.m_iLegendBoxCheckBoxSize + 8;
                        textOffset.Y = rowSize / 2 - lineHeightName / 2;
                    }
                }
            }
            // Rows are at least 5 plus twice the spacing, so spacing 4 gives 13. They are also at
            // least the intensity item height, so scale items fit inside one row.
            rowSize = Math.Max(rowSize, 5 + spacing * 2);
            rowSize = Math.Max(rowSize, itemHeight);
            // Starting values for the item pass. It sets rows, may set columns, and only raises
            // maxElementSize from this 1.
            int columns = 1;
            int rows = 1;
            int maxElementSize = 1;
            // get series to draw
            ComputeLegendBoxItemsSize(lb, m_viewXY, m_chartWidth, m_chartHeight, series, indication, (int)maxTitleArea, nameFont, titleFont, rowSize, objectList, persistentLayerCount, index, ref columns, ref rows, ref maxElementSize);
            // Five pixels of padding sit inside the border on each side. Border 2 gives 7 per
            // side, 14 in total across width or height.
            int border = lb.m_iBorderWidth + 5;
            // While the box is dragged, it is switched to manual positioning before its size is
            // settled.
            if (lb.m_interactionState == UserInteractiveObject.InteractionState.Drag)
            {
                // manual movement
                lb.CalculatePositionManually(LegendBoxPosition.Manual);
            }
            else if (lb.m_bAllowMouseResize && lb.m_interactionState == UserInteractiveObject.InteractionState.Resize)
            {
                // The first mouse resize of an auto-sized box turns auto size off and replaces the
                // spanning layouts with their fixed forms. Later passes therefore keep the user's
                // size instead of recomputing it from content.
                if (lb.m_bAutoSize)
                {
                    // if not after manual resize, then disable
                    lb.m_bAutoSize = false;
                    lb.UpdateAutoSize();
                    if (lb.m_layout == LegendBoxLayout.HorizontalRowSpan)
                    {
                        lb.m_layout = LegendBoxLayout.Horizontal;
                    }
                    else if (lb.m_layout == LegendBoxLayout.VerticalColumnSpan)
                    {
                        lb.m_layout = LegendBoxLayout.Vertical;
                    }
                }
            }
            int boxHeight;
            int boxWidth;
            // auto size the box
            if (lb.m_bAutoSize)
            {
                // Auto size fits the content exactly: 3 rows of 20 with padding 7 per side give 60
                // + 14 = 74. Both calculated flags are set, so a later switch to manual sizing
                // starts from this size.
                boxHeight = rows * rowSize + 2 * border;
                boxWidth = columns * maxElementSize + 2 * border;
                lb.m_bSizeCalculatedHeight = true;
                lb.m_bSizeCalculatedWidth = true;
            }
            else
            {
                int currentHeight;
                // Manual height is taken from the content only the first time. After that the box
                // keeps m_iHeight, which a user resize may have changed. Width follows the same
                // rule below.
                if (!lb.m_bSizeCalculatedHeight)
                {
                    // height is not calculated
                    boxHeight = rows * rowSize + 2 * border;
                    currentHeight = boxHeight;
                    lb.m_bSizeCalculatedHeight = true;
                }
                else
                    currentHeight = lb.m_iHeight;
                int currentWidth;
                if (!lb.m_bSizeCalculatedWidth)
                {
                    // width is not calculated
                    boxWidth = columns * maxElementSize + 2 * border;
                    currentWidth = boxWidth;
                    lb.m_bSizeCalculatedWidth = true;
                }
                else
                    currentWidth = lb.m_iWidth;
                // The full content extent, compared with the visible area to set up the scroll
                // bars.
                int contentHeight = rows * rowSize + 2 * border;
                int contentWidth = columns * maxElementSize + 2 * border;
                // scroll bars
                int hsbh = 0;
                int vsbw = 0;
                // get scroll bar size if any of them exist
                switch (lb.m_scrollBarVisibility)
                {
                    case LegendBoxBase.LegendBoxScrollBarVisibility.Both:
                        hsbh = (int)(lb.m_horizontalScrollBar.m_size.m_dHeight + 2 * lb.m_horizontalScrollBar.m_border.m_dWidth);
                        vsbw = (int)(lb.m_verticalScrollBar.m_size.m_dWidth + 2 * lb.m_verticalScrollBar.m_border.m_dWidth);
                        break;
                    case LegendBoxBase.LegendBoxScrollBarVisibility.Horizontal:
                        hsbh = (int)(lb.m_horizontalScrollBar.m_size.m_dHeight + 2 * lb.m_horizontalScrollBar.m_border.m_dWidth);
                        break;
                    case LegendBoxBase.LegendBoxScrollBarVisibility.Vertical:
                        vsbw = (int)(lb.m_verticalScrollBar.m_size.m_dWidth + 2 * lb.m_verticalScrollBar.m_border.m_dWidth);
                        break;
                    case LegendBoxBase.LegendBoxScrollBarVisibility.None:
                    default:
                        break;
                }
                // determine the height
                if ((contentHeight - lb.m_iBorderWidth * 2) > (currentHeight - ((2 * lb.m_iBorderWidth) + hsbh)))
                {
                    lb.m_verticalScrollBar.m_dMaximum = (ulong)(contentHeight - lb.m_iBorderWidth * 2 - 1);
                    lb.m_verticalScrollBar.m_dLargeChange = (ulong)(currentHeight - ((2 * lb.m_iBorderWidth) + hsbh));
                }
                else
                {
                    // When the content fits, the scroll position resets to 0 and LargeChange
                    // becomes one more than Maximum, so a single page spans the whole range.
                    lb.m_verticalScrollBar.m_dValue = 0;
                    lb.m_verticalScrollBar.m_dLargeChange = lb.m_verticalScrollBar.m_dMaximum + 1;
                }
                // determine the width
                if ((contentWidth - lb.m_iBorderWidth * 2) > (currentWidth - ((2 * lb.m_iBorderWidth) + vsbw)))
                {
                    lb.m_horizontalScrollBar.m_dMaximum = (ulong)(contentWidth - lb.m_iBorderWidth * 2 - 1);
                    lb.m_horizontalScrollBar.m_dLargeChange = (ulong)(currentWidth - ((2 * lb.m_iBorderWidth) + vsbw));
                }
                else
                {
                    lb.m_horizontalScrollBar.m_dValue = 0;
                    lb.m_horizontalScrollBar.m_dLargeChange = lb.m_horizontalScrollBar.m_dMaximum + 1;
                }
                // determine the size when both determined
                boxHeight = currentHeight;
                boxWidth = currentWidth;
            }
            // Adjust legend box sizes if too small
            if (boxWidth < LegendBoxBase.MinWidth)
                boxWidth = LegendBoxBase.MinWidth;
            if (boxHeight < LegendBoxBase.MinHeight)
                boxHeight = LegendBoxBase.MinHeight;
            // The size is stored on the box, where the manual branch reads it on later passes, and
            // in the output read by ComputeMaxLegendArea and ComputeLegendBoxPosition.
            lb.m_iHeight = boxHeight;
            lb.m_iWidth = boxWidth;
            // set the legend box properties
            lb.m_lbOutput.m_iLegendBoxWidth = boxWidth;
            lb.m_lbOutput.m_iLegendBoxHeight = boxHeight;
            lb.m_lbOutput.m_iLegendBoxColumns = columns;
            lb.m_lbOutput.m_iLegendBoxRows = rows;
            // Cell sizes, the name line height, the title line count and the shared intensity
            // offsets are stored with the box size. The position pass leaves them unchanged.
            lb.m_lbOutput.m_iLegendBoxRowItemSize = rowSize;
            lb.m_lbOutput.m_iLegendBoxColumnItemSize = maxElementSize;
            lb.m_lbOutput.m_iNameLineHeight = lineHeightName;
            lb.m_lbOutput.m_iTitleLineCount = titleLines;
            lb.m_lbOutput.m_iTitleHeight = maxTitleHeight;
            lb.m_lbOutput.m_scaleOffset = scaleOffset;
            lb.m_lbOutput.m_textOffset = textOffset;
            lb.m_lbOutput.m_intensityAreaSize = areaSize;
            return true;
        }
        // ComputeLegendBoxPosition
        private void ComputeLegendBoxPosition(int index, LightningChart.IndicationDelegates indication, double width, double height, int spacing)
        {
            m_chartWidth = (int)width;
            m_chartHeight = (int)height;
            LegendBoxXY lb = m_viewXY.m_listLegendBoxes[index];
            if (lb == null)
                return;
            if (!lb.m_bVisible)
                return;
            // The series pool and the intensity object list are built the same way as in the size
            // pass and handed on through m_lbOutput.
            IList<SeriesBaseXY> series = m_viewXY.AllSeriesPoolInLegendBox(index);
            SharedFont nameFont = lb.m_nameFont;
            SharedFont titleFont = lb.m_titleFont;
            if (m_viewXY.m_persistentRenderingLayers == null)
                m_viewXY.m_persistentRenderingLayers = new List<PersistentSeriesRenderingLayerBase>();
            List<IntensitySeriesBase> intensitySeriesList = new List<IntensitySeriesBase>(m_viewXY.GetIntensitySeriesBase(index));
            List<object> objectList = new List<object>(intensitySeriesList.Count + m_viewXY.m_persistentRenderingLayers.Count);
            objectList.AddRange(intensitySeriesList.ToArray());
            objectList.AddRange(m_viewXY.m_persistentRenderingLayers.ToArray());
            int x = 0;
            int y = 0;
            double valueX, valueY;
            AxisX axisX;
            AxisY axisY;
            // A chart size different from the last one seen, including on the first call,
            // recomputes the position. The stored size is updated inside this branch, so later
            // boxes in the same pass see no change.
            if (m_dChartPreviousHeight != height || m_dChartPreviousWidth != width)
            {
                // A locked box keeps its stored pixel position across chart resizes.
                if (lb.m_bPositionLocked)
                {
                    x = lb.m_iPositionX;
                    y = lb.m_iPositionY;
                }
                else
                {
                    // The base position comes from the docking enum with zero offset and margin,
                    // using the output size from the size pass. For a ViewXY the static helper
                    // leaves graph-edge positions at 0,0.
                    PointInt position = ComputeLegendBoxPosition(lb.m_position, m_viewXY, 0, 0, 0, lb.m_shadow, lb.m_lbOutput.m_iLegendBoxWidth, lb.m_lbOutput.m_iLegendBoxHeight, m_chartWidth, m_chartHeight);
                    x = position.X;
                    y = position.Y;
                    // leave room for the chart title
                    LightningChart chart = m_viewXY.m_owner as LightningChart;
                    if (chart != null && chart.m_title != null && chart.m_title.m_bVisible)
                    {
                        // Top-docked boxes move down by the chart title height when the title
                        // alignment lies between TopLeft and TopRightOnGraph in enum order.
                        // Bottom-docked boxes move up for the bottom alignments. A title 24.6
                        // pixels high shifts y by 24.
                        if ((lb.m_position == LegendBoxPosition.TopLeft || lb.m_position == LegendBoxPosition.TopCenter || lb.m_position == LegendBoxPosition.TopRight)
                            && ChartTitleAlignment.TopLeft <= chart.m_title.m_enumAlign && chart.m_title.m_enumAlign <= ChartTitleAlignment.TopRightOnGraph)
                        {
                            y += (int)chart.m_title.m_fHeight;
                        }
                        else if ((lb.m_position == LegendBoxPosition.BottomLeft || lb.m_position == LegendBoxPosition.BottomCenter || lb.m_position == LegendBoxPosition.BottomRight)
                            && ChartTitleAlignment.BottomLeft <= chart.m_title.m_enumAlign && chart.m_title.m_enumAlign <= ChartTitleAlignment.BottomRightOnGraph)
                        {
                            y -= (int)chart.m_title.m_fHeight;
                        }
                    }
                }
                m_dChartPreviousHeight = height;
                m_dChartPreviousWidth = width;
            }
            else if (lb.m_bPositionLocked)
            {
                // manual move
                if (lb.m_interactionState == UserInteractiveObject.InteractionState.Drag)
                {
                    // An offset of 100,50 with a delta of 30,-10 places the box at 130,40.
                    PointInt dragPosition = new PointInt(lb.m_iBeforeMouseDownOffsetX + lb.m_iDragDeltaX, lb.m_iBeforeMouseDownOffsetY + lb.m_iDragDeltaY);
                    // The mouse position is related to the chart size minus the right or bottom
                    // margin. Mouse x 300, chart 800 and right margin 40 give 300/760 ≈ 0.395. The
                    // flags record whether the mouse is in the left or right margin and whether it
                    // is between the top and bottom margins.
                    lb.m_fRelativePositionX = (float)lb.m_mousePosition.X / (m_chartWidth - m_viewXY.m_iMarginRight);
                    lb.m_fRelativePositionY = (float)lb.m_mousePosition.Y / (m_chartHeight - m_viewXY.m_iMarginBottom);
                    lb.m_bAtLeftMargin = lb.m_mousePosition.X <= m_viewXY.m_iMarginLeft;
                    lb.m_bAtRightMargin = m_chartWidth - m_viewXY.m_iMarginRight <= lb.m_mousePosition.X;
                    lb.m_bWithinVerticalMargins = m_viewXY.m_iMarginTop <= lb.m_mousePosition.Y && lb.m_mousePosition.Y <= m_chartHeight - m_viewXY.m_iMarginBottom;
                    x = dragPosition.X;
                    y = dragPosition.Y;
                }
                else
                {
                    x = lb.m_iPositionX;
                    y = lb.m_iPositionY;
                }
                // The box offset is set to the locked position, so the offset and the stored
                // position agree after this pass.
                lb.m_offset.m_iX = x;
                lb.m_offset.m_iY = y;
            }
            else
            {
                // When the size is unchanged and the position is unlocked, the position is
                // recomputed from the docking enum on each pass, using the box owner as the view,
                // and the same title shift follows.
                PointInt position = ComputeLegendBoxPosition(lb.m_position, lb.m_owner as ViewBase, 0, 0, 0, lb.m_shadow, lb.m_lbOutput.m_iLegendBoxWidth, lb.m_lbOutput.m_iLegendBoxHeight, m_chartWidth, m_chartHeight);
                x = position.X;
                y = position.Y;
                // leave room for the chart title
                LightningChart chart = m_viewXY.m_owner as LightningChart;
                if (chart != null && chart.m_title != null && chart.m_title.m_bVisible)
                {
                    if ((lb.m_position == LegendBoxPosition.TopLeft || lb.m_position == LegendBoxPosition.TopCenter || lb.m_position == LegendBoxPosition.TopRight)
                        && ChartTitleAlignment.TopLeft <= chart.m_title.m_enumAlign && chart.m_title.m_enumAlign <= ChartTitleAlignment.TopRightOnGraph)
                    {
                        y += (int)chart.m_title.m_fHeight;
                    }
                    else if ((lb.m_position == LegendBoxPosition.BottomLeft || lb.m_position == LegendBoxPosition.BottomCenter || lb.m_position == LegendBoxPosition.BottomRight)
                        && ChartTitleAlignment.BottomLeft <= chart.m_title.m_enumAlign && chart.m_title.m_enumAlign <= ChartTitleAlignment.BottomRightOnGraph)
                    {
                        y -= (int)chart.m_title.m_fHeight;
                    }
                }
            }
            // The locked branches reuse this stored position on later passes.
            lb.m_iPositionX = x;
            lb.m_iPositionY = y;
            // When the output size differs from the last recorded mode size, the view resets its
            // legend box mode sizes and the new size is recorded.
            if (lb.m_lbOutput.m_iLegendBoxWidth != lb.m_iModeWidth || lb.m_lbOutput.m_iLegendBoxHeight != lb.m_iModeHeight)
            {
                m_viewXY.ResetLegendBoxModeSizes();
                lb.m_iModeWidth = lb.m_lbOutput.m_iLegendBoxWidth;
                lb.m_iModeHeight = lb.m_lbOutput.m_iLegendBoxHeight;
            }
            // The position is converted to values on the box's own axes, or on the first X and Y
            // axes of the view when none are assigned.
            axisX = lb.m_axisX;
            axisY = lb.m_axisY;
            if (axisX == null)
                axisX = m_viewXY.m_listXAxes != null ? m_viewXY.m_listXAxes[0] : null;
            if (axisY == null)
                axisY = m_viewXY.m_listYAxes != null ? m_viewXY.m_listYAxes[0] : null;
            axisX.CoordToValueInternal(x, out valueX, false);
            axisY.CoordToValueInternal(y, out valueY);
            // The axis-value form of the top-left corner, kept alongside the pixel position.
            lb.m_axisValuePosition = new PointDouble2D(valueX, valueY);
            lb.m_lbOutput.m_iLegendBoxX = x;
            lb.m_lbOutput.m_iLegendBoxY = y;
            lb.m_lbOutput.m_iSpacing = spacing;
            lb.m_lbOutput.m_listSeries = series;
            lb.m_lbOutput.m_listIntensityObjects = objectList;
            lb.m_lbOutput.m_titleFont = titleFont;
            lb.m_lbOutput.m_nameFont = nameFont;
        }
        /// <summary>
        /// Works out how many columns and rows a box needs and how wide one cell is. Horizontal
        /// layouts count cells (captions, persistence layers, category headers, Y axis groups) and
        /// wrap into rows for HorizontalRowSpan. Vertical layouts add up row heights in pixels and
        /// wrap into columns for VerticalColumnSpan. Every measured width raises maxElementSize,
        /// which the size pass sets to 1.
        /// </summary>
        private static void ComputeLegendBoxItemsSize(LegendBoxXY lb, ViewXY view, int chartWidth, int chartHeight, IList<SeriesBaseXY> series, LightningChart.IndicationDelegates indication, int maxTitleArea, SharedFont nameFont, SharedFont titleFont, int rowSize, List<object> intensitysSeries, int persistentLayerCount, int index, ref int columns, ref int rows, ref int maxElementSize)
        {
            // These start below any real width, so the first measured item sets the maximum. If
            // nothing is measured, Math.Max keeps the incoming maxElementSize.
            float maxWidth = int.MinValue;
            int maxNameWidth = int.MinValue;
            string caption = "";
            SharedFont valueFont = lb.m_valueFont;
            // Same test as in the size pass: true when the pool has no shown non-intensity series.
            bool noOtherSeries = true;
            foreach (SeriesBaseXY allSeries in series)
            {
                if (!(allSeries is IntensitySeriesBase) && allSeries.m_bShowInLegendBox)
                {
                    noOtherSeries = false;
                    break;
                }
            }
            // Cell count for horizontal layouts. It is passed by ref to AddLegendBoxCategory along
            // with each header.
            int count = 0;
            // category headers
            if (lb.m_enumCategorization == LegendBoxCategorization.SeriesType)
            {
                if (view.m_listFreeformPointLineSeries != null)
                {
                    foreach (FreeformPointLineSeries s in view.m_listFreeformPointLineSeries ?? Enumerable.Empty<FreeformPointLineSeries>())
                    {
                        if (s.m_bShowInLegendBox && s.m_iLegendBoxIndex == index)
                        {
                            ViewBase.AddLegendBoxCategory(indication, ALLSERIES, lb.m_lbOutput, ref lb.m_lbOutput.m_categoryFreeformLines, ref count);
                            break;
                        }
                    }
                }
                foreach (PointLineSeries s in view.m_listPointLineSeries)
                {
                    if (s.m_bShowInLegendBox && s.m_iLegendBoxIndex == index)
                    {
                        ViewBase.AddLegendBoxCategory(indication, POINTLINES, lb.m_lbOutput, ref lb.m_lbOutput.m_categoryPointLines, ref count);
                        break;
                    }
                }
                if (view.m_listSampleDataSeries != null)
                {
                    foreach (SampleDataSeries s in view.m_listSampleDataSeries ?? Enumerable.Empty<SampleDataSeries>())
                    {
                        if (s.m_bShowInLegendBox && s.m_iLegendBoxIndex == index)
                        {
                            ViewBase.AddLegendBoxCategory(indication, SAMPLEDATA, lb.m_lbOutput, ref lb.m_lbOutput.m_categorySampleData, ref count);
                            break;
                        }
                    }
                }
                if (view.m_listSampleDataBlockSeries != null)
                {
                    foreach (SampleDataBlockSeries s in view.m_listSampleDataBlockSeries ?? Enumerable.Empty<SampleDataBlockSeries>())
                    {
                        if (s.m_bShowInLegendBox && s.m_iLegendBoxIndex == index)
                        {
                            ViewBase.AddLegendBoxCategory(indication, SAMPLEBLOCK, lb.m_lbOutput, ref lb.m_lbOutput.m_categorySampleDataBlock, ref count);
                            break;
                        }
                    }
                }
                foreach (ConstantLine s in view.m_listConstantLineSeries)
                {
                    if (s.m_bShowInLegendBox && s.m_iLegendBoxIndex == index)
                    {
                        ViewBase.AddLegendBoxCategory(indication, CONSTANTLINES, lb.m_lbOutput, ref lb.m_lbOutput.m_categoryConstantLines, ref count);
                        break;
                    }
                }
                if (view.m_listBarSeries != null)
                {
                    foreach (BarSeries s in view.m_listBarSeries ?? Enumerable.Empty<BarSeries>())
                    {
                        if (s.m_bShowInLegendBox && s.m_iLegendBoxIndex == index)
                        {
                            ViewBase.AddLegendBoxCategory(indication, BARS, lb.m_lbOutput, ref lb.m_lbOutput.m_categoryBars, ref count);
                            break;
                        }
                    }
                }
                if (view.m_listBands != null)
                {
                    foreach (Band s in view.m_listBands ?? Enumerable.Empty<Band>())
                    {
                        if (s.m_bShowInLegendBox && s.m_iLegendBoxIndex == index)
                        {
                            ViewBase.AddLegendBoxCategory(indication, BANDS, lb.m_lbOutput, ref lb.m_lbOutput.m_categoryBands, ref count);
                            break;
                        }
                    }
                }
                foreach (AreaSeries s in view.m_listAreaSeries)
                {
                    if (s.m_bShowInLegendBox && s.m_iLegendBoxIndex == index)
                    {
                        ViewBase.AddLegendBoxCategory(indication, AREAS, lb.m_lbOutput, ref lb.m_lbOutput.m_categoryAreas, ref count);
                        break;
                    }
                }
                foreach (HighLowSeries s in view.m_listHighLowSeries)
                {
                    if (s.m_bShowInLegendBox && s.m_iLegendBoxIndex == index)
                    {
                        ViewBase.AddLegendBoxCategory(indication, HIGHLOW, lb.m_lbOutput, ref lb.m_lbOutput.m_categoryHighLows, ref count);
                        break;
                    }
                }
                if (view.m_listIntensityGridSeries != null)
                {
                    foreach (IntensityGridSeries s in view.m_listIntensityGridSeries ?? Enumerable.Empty<IntensityGridSeries>())
                    {
                        if (s.m_bShowInLegendBox && s.m_iLegendBoxIndex == index)
                        {
                            ViewBase.AddLegendBoxCategory(indication, INTGRID, lb.m_lbOutput, ref lb.m_lbOutput.m_categoryIntensityGrids, ref count);
                            break;
                        }
                    }
                }
                foreach (IntensityMeshSeries s in view.m_listIntensityMeshSeries)
                {
                    if (s.m_bShowInLegendBox && s.m_iLegendBoxIndex == index)
                    {
                        ViewBase.AddLegendBoxCategory(indication, INTMESH, lb.m_lbOutput, ref lb.m_lbOutput.m_categoryIntensityMeshes, ref count);
                        break;
                    }
                }
                if (view.m_listPolygonSeries != null)
                {
                    foreach (PolygonSeries s in view.m_listPolygonSeries ?? Enumerable.Empty<PolygonSeries>())
                    {
                        if (s.m_bShowInLegendBox && s.m_iLegendBoxIndex == index)
                        {
                            ViewBase.AddLegendBoxCategory(indication, POLYGONS, lb.m_lbOutput, ref lb.m_lbOutput.m_categoryPolygons, ref count);
                            break;
                        }
                    }
                }
                if (view.m_listStockStickSeries != null)
                {
                    foreach (StockSeries s in view.m_listStockStickSeries ?? Enumerable.Empty<StockSeries>())
                    {
                        if (s.m_bShowInLegendBox && s.m_iLegendBoxIndex == index)
                        {
                            ViewBase.AddLegendBoxCategory(indication, STOCKS, lb.m_lbOutput, ref lb.m_lbOutput.m_categoryStocks, ref count);
                            break;
                        }
                    }
                }
                if (view.m_listLineCollections != null)
                {
                    foreach (LineCollection s in view.m_listLineCollections ?? Enumerable.Empty<LineCollection>())
                    {
                        if (s.m_bShowInLegendBox && s.m_iLegendBoxIndex == index)
                        {
                            ViewBase.AddLegendBoxCategory(indication, COLLECTION, lb.m_lbOutput, ref lb.m_lbOutput.m_categoryLineCollections, ref count);
                            break;
                        }
                    }
                }
                // Persistence layers get one header if any intensity layer shows its text. The
                // layers are not matched against the box index.
                foreach (PersistentSeriesRenderingLayerBase layer in view.m_persistentRenderingLayers)
                {
                    if (layer is PersistentSeriesRenderingIntensityLayer && (layer as PersistentSeriesRenderingIntensityLayer).m_bShowTextInLegendBox)
                    {
                        ViewBase.AddLegendBoxCategory(indication, PERSISTENT, lb.m_lbOutput, ref lb.m_lbOutput.m_categoryPersistenceLayers, ref count);
                        break;
                    }
                }
            }
            // In horizontal layouts, each series assigned to this box whose GetCaption returns
            // true takes one cell.
            if (lb.m_layout == LegendBoxLayout.Horizontal || lb.m_layout == LegendBoxLayout.HorizontalRowSpan)
            {
                foreach (SeriesBaseXY singleSeries in series)
                {
                    if (singleSeries.GetCaption(out caption) && singleSeries.m_iLegendBoxIndex == index)
                    {
                        count++;
                        // The caption is measured in the name font. For intensity series, the
                        // measurement feeds the shared title-area rule with a 4-pixel gap.
                        RectangleRD titleSize = indication(caption, nameFont);
                        if (singleSeries is IntensitySeriesBase)
                        {
                            IntensitySeriesBase intensitySeries = singleSeries as IntensitySeriesBase;
                            ComputeIntensitySeriesTitleArea(lb, lb.m_legendBoxIntensityScale, noOtherSeries, 4, indication, ref maxWidth, intensitySeries, intensitySeries.m_palette, intensitySeries.m_strUnitsText, ref titleSize);
                        }
                        else
                        {
                            // A plain series cell is 4, plus checkbox and 4, plus icon and 4, plus
                            // text and 4. Checkbox 12, icon 16 and text 60 give 4 + 16 + 20 + 64 =
                            // 104.
                            int max2DimLength = 4;
                            if (lb.m_bShowCheckboxes) max2DimLength += lb.m_iLegendBoxCheckBoxSize + 4;
                            if (lb.m_bShowIcons) max2DimLength += lb.m_iLegendBoxIconSize + 4;
                            max2DimLength += (int)(titleSize.Width + 4f);
                            if (maxWidth < max2DimLength) maxWidth = max2DimLength;
                        }
                    }
                }
                // Each intensity persistence layer with visible text is one more cell. Its width
                // comes from its title, its palette labels and the scale length along the row.
                foreach (PersistentSeriesRenderingLayerBase layerBase in view.m_persistentRenderingLayers)
                {
                    if (layerBase is PersistentSeriesRenderingIntensityLayer)
                    {
                        PersistentSeriesRenderingIntensityLayer intLayer = layerBase as PersistentSeriesRenderingIntensityLayer;
                        if (intLayer.m_bShowTextInLegendBox)
                        {
                            count++;
                            RectangleRD titleSize = indication(intLayer.m_titleItem.m_strTitleText, nameFont);
                            int scaleLength = 0;
                            int max2DimLength = 4;
                            int maxLabelWidth = 0;
                            int minLabelWidth = 0;
                            int lastLabelWidth = 0;
                            ComputePaletteLabelArea(indication, layerBase, intLayer.m_palette, valueFont, ref minLabelWidth, ref lastLabelWidth, ref maxLabelWidth);
                            scaleLength = lb.m_legendBoxIntensityScale.m_iScaleSizeDim1;
                            if (lb.m_legendBoxIntensityScale.m_surfaceScaleTitlePosition == SurfaceLegendBoxTitlePosition.Top)
                            {
                                // With the title above the scale, the leading 4 becomes checkbox +
                                // 4 when checkboxes show. Then the wider of the title and the
                                // scale plus its widest label is added. Checkbox 12, title 50,
                                // scale 100, label 30: 16 + 100 + 30 + 4 = 150.
                                if (lb.m_bShowCheckboxes) max2DimLength = lb.m_iLegendBoxCheckBoxSize + 4;
                                if (titleSize.Width < scaleLength + maxLabelWidth)
                                {
                                    max2DimLength += scaleLength + maxLabelWidth + 4;
                                }
                                else
                                {
                                    max2DimLength += (int)titleSize.Width + 4;
                                }
                            }
                            else
                            {
                                // With the title beside the scale, the width adds the rotated
                                // title's height, half of each end label, the scale and 4. With no
                                // checkbox, title height 16, labels 40 and 30 and scale 100: 4 +
                                // 16 + 20 + 100 + 15 + 4 = 159.
                                if (lb.m_bShowCheckboxes) max2DimLength += lb.m_iLegendBoxCheckBoxSize;
                                max2DimLength += (int)titleSize.Height + minLabelWidth / 2 + scaleLength + lastLabelWidth / 2 + 4;
                            }
                            if (maxWidth < max2DimLength) maxWidth = max2DimLength;
                        }
                    }
                }
                // When grouping by Y axis, each axis with at least one shown series of this box is
                // one cell, sized by the axis title in the title font. Series types are tried in a
                // fixed order and the search stops at the first match, so an axis counts once
                // however many series use it.
                if (lb.m_enumCategorization == LegendBoxCategorization.YAxes && view.m_listYAxes != null && view.m_listYAxes.Count != 0)
                {
                    int axisIndex = -1;
                    foreach (AxisY axisY in view.m_listYAxes ?? Enumerable.Empty<AxisY>())
                    {
                        axisIndex++;
                        bool found = false;
                        if (view.m_listPointLineSeries != null)
                        {
                            for (int i = 0; i < view.m_listPointLineSeries.Count; i++)
                            {
                                if ((view.m_listPointLineSeries[i].AssignYAxisIndex == axisIndex) && view.m_listPointLineSeries[i].ShowInLegendBox && (view.m_listPointLineSeries[i].LegendBoxIndex == index))
                                {
                                    RectangleRD titleSize = indication(axisY.m_title.m_strTitleText, titleFont);
                                    count++;
                                    if (titleSize.Width > maxNameWidth)
                                        maxNameWidth = (int)titleSize.Width;
                                    found = true;
                                    break;
                                }
                            }
                        }
                        if (!found)
                        {
                            if (view.m_listFreeformPointLineSeries != null)
                            {
                                for (int i = 0; i < view.m_listFreeformPointLineSeries.Count; i++)
                                {
                                    if ((view.m_listFreeformPointLineSeries[i].AssignYAxisIndex == axisIndex) && view.m_listFreeformPointLineSeries[i].ShowInLegendBox && (view.m_listFreeformPointLineSeries[i].LegendBoxIndex == index))
                                    {
                                        RectangleRD titleSize = indication(axisY.m_title.m_strTitleText, titleFont);
                                        count++;
                                        if (titleSize.Width > maxNameWidth)
                                            maxNameWidth = (int)titleSize.Width;
                                        found = true;
                                        break;
                                    }
                                }
                            }
                            if (!found)
                            {
                                if (view.m_listSampleDataSeries != null)
                                {
                                    for (int i = 0; i < view.m_listSampleDataSeries.Count; i++)
                                    {
                                        if ((view.m_listSampleDataSeries[i].AssignYAxisIndex == axisIndex) && view.m_listSampleDataSeries[i].ShowInLegendBox && (view.m_listSampleDataSeries[i].LegendBoxIndex == index))
                                        {
                                            RectangleRD titleSize = indication(axisY.m_title.m_strTitleText, titleFont);
                                            count++;
                                            if (titleSize.Width > maxNameWidth)
                                                maxNameWidth = (int)titleSize.Width;
                                            found = true;
                                            break;
                                        }
                                    }
                                }
                                if (!found)
                                {
                                    if (view.m_listSampleDataBlockSeries != null)
                                    {
                                        for (int i = 0; i < view.m_listSampleDataBlockSeries.Count; i++)
                                        {
                                            if ((view.m_listSampleDataBlockSeries[i].AssignYAxisIndex == axisIndex) && view.m_listSampleDataBlockSeries[i].ShowInLegendBox && (view.m_listSampleDataBlockSeries[i].LegendBoxIndex == index))
                                            {
                                                RectangleRD titleSize = indication(axisY.m_title.m_strTitleText, titleFont);
                                                count++;
                                                if (titleSize.Width > maxNameWidth)
                                                    maxNameWidth = (int)titleSize.Width;
                                                found = true;
                                                break;
                                            }
                                        }
                                    }
                                    if (!found)
                                    {
                                        if (view.m_listConstantLineSeries != null)
                                        {
                                            for (int i = 0; i < view.m_listConstantLineSeries.Count; i++)
                                            {
                                                if ((view.m_listConstantLineSeries[i].AssignYAxisIndex == axisIndex) && view.m_listConstantLineSeries[i].ShowInLegendBox && (view.m_listConstantLineSeries[i].LegendBoxIndex == index))
                                                {
                                                    RectangleRD titleSize = indication(axisY.m_title.m_strTitleText, titleFont);
                                                    count++;
                                                    if (titleSize.Width > maxNameWidth)
                                                        maxNameWidth = (int)titleSize.Width;
                                                    found = true;
                                                    break;
                                                }
                                            }
                                        }
                                        if (!found)
                                        {
                                            if (view.m_listBands != null)
                                            {
                                                for (int i = 0; i < view.m_listBands.Count; i++)
                                                {
                                                    if ((view.m_listBands[i].AssignYAxisIndex == axisIndex) && view.m_listBands[i].ShowInLegendBox && (view.m_listBands[i].LegendBoxIndex == index))
                                                    {
                                                        RectangleRD titleSize = indication(axisY.m_title.m_strTitleText, titleFont);
                                                        count++;
                                                        if (titleSize.Width > maxNameWidth)
                                                            maxNameWidth = (int)titleSize.Width;
                                                        found = true;
                                                        break;
                                                    }
                                                }
                                            }
                                            if (!found)
                                            {
                                                if (view.m_listBarSeries != null)
                                                {
                                                    for (int i = 0; i < view.m_listBarSeries.Count; i++)
                                                    {
                                                        if ((view.m_listBarSeries[i].AssignYAxisIndex == axisIndex) && view.m_listBarSeries[i].ShowInLegendBox && (view.m_listBarSeries[i].LegendBoxIndex == index))
                                                        {
                                                            RectangleRD titleSize = indication(axisY.m_title.m_strTitleText, titleFont);
                                                            count++;
                                                            if (titleSize.Width > maxNameWidth)
                                                                maxNameWidth = (int)titleSize.Width;
                                                            found = true;
                                                            break;
                                                        }
                                                    }
                                                }
                                                if (!found)
                                                {
                                                    if (view.m_listAreaSeries != null)
                                                    {
                                                        for (int i = 0; i < view.m_listAreaSeries.Count; i++)
                                                        {
                                                            if ((view.m_listAreaSeries[i].AssignYAxisIndex == axisIndex) && view.m_listAreaSeries[i].ShowInLegendBox && (view.m_listAreaSeries[i].LegendBoxIndex == index))
                                                            {
                                                                RectangleRD titleSize = indication(axisY.m_title.m_strTitleText, titleFont);
                                                                count++;
                                                                if (titleSize.Width > maxNameWidth)
                                                                    maxNameWidth = (int)titleSize.Width;
                                                                found = true;
                                                                break;
                                                            }
                                                        }
                                                    }
                                                    if (!found)
                                                    {
                                                        if (view.m_listHighLowSeries != null)
                                                        {
                                                            for (int i = 0; i < view.m_listHighLowSeries.Count; i++)
                                                            {
                                                                if ((view.m_listHighLowSeries[i].AssignYAxisIndex == axisIndex) && view.m_listHighLowSeries[i].ShowInLegendBox && (view.m_listHighLowSeries[i].LegendBoxIndex == index))
                                                                {
                                                                    RectangleRD titleSize = indication(axisY.m_title.m_strTitleText, titleFont);
                                                                    count++;
                                                                    if (titleSize.Width > maxNameWidth)
                                                                        maxNameWidth = (int)titleSize.Width;
                                                                    found = true;
                                                                    break;
                                                                }
                                                            }
                                                        }
                                                        if (!found)
                                                        {
                                                            if (view.m_listIntensityGridSeries != null)
                                                            {
                                                                for (int i = 0; i < view.m_listIntensityGridSeries.Count; i++)
                                                                {
                                                                    if ((view.m_listIntensityGridSeries[i].AssignYAxisIndex == axisIndex) && view.m_listIntensityGridSeries[i].ShowInLegendBox && (view.m_listIntensityGridSeries[i].LegendBoxIndex == index))
                                                                    {
                                                                        RectangleRD titleSize = indication(axisY.m_title.m_strTitleText, titleFont);
                                                                        count++;
                                                                        if (titleSize.Width > maxNameWidth)
                                                                            maxNameWidth = (int)titleSize.Width;
                                                                        found = true;
                                                                        break;
                                                                    }
                                                                }
                                                            }
                                                            if (!found)
                                                            {
                                                                if (view.m_listIntensityMeshSeries != null)
                                                                {
                                                                    for (int i = 0; i < view.m_listIntensityMeshSeries.Count; i++)
                                                                    {
                                                                        if ((view.m_listIntensityMeshSeries[i].AssignYAxisIndex == axisIndex) && view.m_listIntensityMeshSeries[i].ShowInLegendBox && (view.m_listIntensityMeshSeries[i].LegendBoxIndex == index))
                                                                        {
                                                                            RectangleRD titleSize = indication(axisY.m_title.m_strTitleText, titleFont);
                                                                            count++;
                                                                            if (titleSize.Width > maxNameWidth)
                                                                                maxNameWidth = (int)titleSize.Width;
                                                                            found = true;
                                                                            break;
                                                                        }
                                                                    }
                                                                }
                                                                if (!found)
                                                                {
                                                                    if (view.m_listPolygonSeries != null)
                                                                    {
                                                                        for (int i = 0; i < view.m_listPolygonSeries.Count; i++)
                                                                        {
                                                                            if ((view.m_listPolygonSeries[i].AssignYAxisIndex == axisIndex) && view.m_listPolygonSeries[i].ShowInLegendBox && (view.m_listPolygonSeries[i].LegendBoxIndex == index))
                                                                            {
                                                                                RectangleRD titleSize = indication(axisY.m_title.m_strTitleText, titleFont);
                                                                                count++;
                                                                                if (titleSize.Width > maxNameWidth)
                                                                                    maxNameWidth = (int)titleSize.Width;
                                                                                found = true;
                                                                                break;
                                                                            }
                                                                        }
                                                                    }
                                                                    if (!found)
                                                                    {
                                                                        if (view.m_listLineCollections != null)
                                                                        {
                                                                            for (int i = 0; i < view.m_listLineCollections.Count; i++)
                                                                            {
                                                                                if ((view.m_listLineCollections[i].AssignYAxisIndex == axisIndex) && view.m_listLineCollections[i].ShowInLegendBox && (view.m_listLineCollections[i].LegendBoxIndex == index))
                                                                                {
                                                                                    RectangleRD titleSize = indication(axisY.m_title.m_strTitleText, titleFont);
                                                                                    count++;
                                                                                    if (titleSize.Width > maxNameWidth)
                                                                                        maxNameWidth = (int)titleSize.Width;
                                                                                    found = true;
                                                                                    break;
                                                                                }
                                                                            }
                                                                        }
                                                                        if (!found && view.m_listStockStickSeries != null)
                                                                        {
                                                                            for (int i = 0; i < view.m_listStockStickSeries.Count; i++)
                                                                            {
                                                                                if ((view.m_listStockStickSeries[i].AssignYAxisIndex == axisIndex) && view.m_listStockStickSeries[i].ShowInLegendBox && (view.m_listStockStickSeries[i].LegendBoxIndex == index))
                                                                                {
                                                                                    RectangleRD titleSize = indication(axisY.m_title.m_strTitleText, titleFont);
                                                                                    count++;
                                                                                    if (titleSize.Width > maxNameWidth)
                                                                                        maxNameWidth = (int)titleSize.Width;
                                                                                    found = true;
                                                                                    break;
                                                                                }
                                                                            }
                                                                        }
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                // compute widths
                if (maxNameWidth < lb.m_lbOutput.m_iMinXSize)
                    maxNameWidth = lb.m_lbOutput.m_iMinXSize;
                // The cell width is the widest of the item widths, the axis titles (floored at
                // m_iMinXSize) and the intensity title area from the size pass.
                maxElementSize = Math.Max(maxElementSize, (int)maxWidth);
                maxElementSize = Math.Max(maxElementSize, maxNameWidth);
                maxElementSize = Math.Max(maxElementSize, maxTitleArea);
                // Without wrapping, all cells share one row. With no cells, columns is 0 and the
                // box width falls back to padding and the minimum width.
                columns = count;
                rows = 1;
                // see if all items fit
                if ((maxElementSize * count > chartWidth) && (lb.m_layout == LegendBoxLayout.HorizontalRowSpan))
                {
                    // check how many rows are needed
                    rows = (int)Math.Ceiling((float)maxElementSize * count / chartWidth);
                    // rows cannot be more than count
                    if (rows > count)
                        rows = count;
                    // get horizontal item count
                    columns = (int)Math.Floor((float)count / rows);
                    // Columns stay fixed in this loop, so it ends as soon as there are enough
                    // rows. When columns is 0 it does not run.
                    while (columns > 0)
                    {
                        if (columns * rows >= count)
                        {
                            break;
                        }
                        // everything did not fit so add another row
                        rows = rows + 1;
                    }
                }
            }
            else
            {
                // In vertical layouts, itemsLength sums one row height per item in pixels, not an
                // item count.
                int itemsLength = 0;
                foreach (SeriesBaseXY singleSeries in series)
                {
                    if (singleSeries.GetCaption(out caption) && singleSeries.m_iLegendBoxIndex == index)
                    {
                        RectangleRD titleSize = indication(caption, nameFont);
                        itemsLength += rowSize;
                        if (singleSeries is IntensitySeriesBase)
                        {
                            IntensitySeriesBase intensitySeries2 = singleSeries as IntensitySeriesBase;
                            ComputeIntensitySeriesTitleArea(lb, lb.m_legendBoxIntensityScale, noOtherSeries, 4, indication, ref maxWidth, intensitySeries2, intensitySeries2.m_palette, intensitySeries2.m_strUnitsText, ref titleSize);
                        }
                        else
                        {
                            // A plain series width is 4 plus the text, 4 more when the box is
                            // grouped, plus checkbox + 4 and icon + 4 when shown. Text 60 in a
                            // grouped box with a 12-pixel checkbox gives 4 + 60 + 4 + 16 = 84.
                            int w = 4;
                            w += (int)titleSize.Width;
                            if (lb.m_enumCategorization != LegendBoxCategorization.None) w += 4;
                            if (lb.m_bShowCheckboxes) w += lb.m_iLegendBoxCheckBoxSize + 4;
                            if (lb.m_bShowIcons) w += lb.m_iLegendBoxIconSize + 4;
                            if (maxWidth < w) maxWidth = w;
                        }
                    }
                }
                // Persistence layers are measured here directly with the layer's own number
                // format, not through FormatPaletteLabel.
                foreach (PersistentSeriesRenderingLayerBase layerBase in view.m_persistentRenderingLayers)
                {
                    if (layerBase is PersistentSeriesRenderingIntensityLayer)
                    {
                        PersistentSeriesRenderingIntensityLayer intLayer = layerBase as PersistentSeriesRenderingIntensityLayer;
                        if (intLayer.m_bShowTextInLegendBox)
                        {
                            itemsLength += rowSize;
                            RectangleRD titleSize = indication(intLayer.m_titleItem.m_strTitleText, nameFont);
                            int scaleLength = 0;
                            int headline = 4;
                            int max1DimSize = 0;
                            int minVal = 0;
                            int maxVal = 0;
                            // The labels measured are the palette minimum, each sorted step
                            // maximum except the last, and the last step. max1DimSize ends as the
                            // widest of them. The last step is indexed directly, so a layer with
                            // visible text needs at least one sorted step here.
                            string minString = intLayer.m_palette.m_dMinValue.ToString(intLayer.m_strLegendBoxValuesFormat);
                            RectangleRD minSize = indication(minString, valueFont);
                            minVal = (int)minSize.Width;
                            int stepCount = intLayer.m_palette.m_listSortedSteps.Count;
                            for (int i = 0; i < stepCount - 1; i++)
                            {
                                minSize = indication(intLayer.m_palette.m_listSortedSteps[i].m_dMaxValue.ToString(intLayer.m_strLegendBoxValuesFormat), valueFont);
                                if (max1DimSize < minSize.Width)
                                {
                                    max1DimSize = (int)minSize.Width;
                                }
                            }
                            minSize = indication(intLayer.m_palette.m_listSortedSteps[stepCount - 1].m_dMaxValue.ToString(intLayer.m_strLegendBoxValuesFormat), valueFont);
                            maxVal = (int)minSize.Width;
                            if (max1DimSize < minVal) max1DimSize = minVal;
                            if (max1DimSize < maxVal) max1DimSize = maxVal;
                            // Vertical layouts run the scale along its second dimension;
                            // horizontal ones use the first.
                            scaleLength = lb.m_legendBoxIntensityScale.m_iScaleSizeDim2;
                            if (lb.m_legendBoxIntensityScale.m_surfaceScaleTitlePosition == SurfaceLegendBoxTitlePosition.Top)
                            {
                                // With the title above, the leading pad becomes the larger of the
                                // checkbox and half the minimum label, plus 4, when checkboxes
                                // show. Title 40, scale 20, widest label 30: 40 is not below 20
                                // but is below 50, so 20 + 30 + 4 = 54 is added.
                                if (lb.m_bShowCheckboxes) headline = Math.Max(lb.m_iLegendBoxCheckBoxSize, minVal / 2) + 4;
                                if (titleSize.Width < scaleLength)
                                {
                                    headline += scaleLength + 4 + max1DimSize + 4;
                                }
                                else if (titleSize.Width < (scaleLength + max1DimSize))
                                {
                                    headline += scaleLength + max1DimSize + 4;
                                }
                                else
                                {
                                    headline += (int)titleSize.Width + 4;
                                }
                            }
                            else
                            {
                                // With the title beside, the tallest of the rotated title height,
                                // half the minimum label and the checkbox comes first. Then the
                                // scale, the widest label and two 4-pixel gaps follow.
                                int maxSubHeight = (int)titleSize.Height;
                                maxSubHeight = Math.Max(maxSubHeight, minVal / 2);
                                if (lb.m_bShowCheckboxes) maxSubHeight = Math.Max(maxSubHeight, lb.m_iLegendBoxCheckBoxSize);
                                headline += maxSubHeight + scaleLength + 4 + max1DimSize + 4;
                            }
                            if (maxWidth < headline) maxWidth = headline;
                        }
                    }
                }
                // Category rows are counted in pixels and added to the item rows.
                int categoryLength = 0;
                // Grouping by series type adds one header row per type that has a shown series in
                // this box. It adds one more for persistence layers when the size pass counted any
                // intensity layer, whether or not its text shows.
                if (lb.m_enumCategorization == LegendBoxCategorization.SeriesType)
                {
                    if (view.m_listPointLineSeries != null)
                    {
                        for (int i = 0; i < view.m_listPointLineSeries.Count; i++)
                        {
                            if ((view.m_listPointLineSeries[i].m_iLegendBoxIndex == index) && view.m_listPointLineSeries[i].m_bShowInLegendBox)
                            {
                                categoryLength += rowSize;
                                break;
                            }
                        }
                    }
                    if (view.m_listFreeformPointLineSeries != null)
                    {
                        for (int i = 0; i < view.m_listFreeformPointLineSeries.Count; i++)
                        {
                            if ((view.m_listFreeformPointLineSeries[i].m_iLegendBoxIndex == index) && view.m_listFreeformPointLineSeries[i].m_bShowInLegendBox)
                            {
                                categoryLength += rowSize;
                                break;
                            }
                        }
                    }
                    if (view.m_listSampleDataSeries != null)
                    {
                        for (int i = 0; i < view.m_listSampleDataSeries.Count; i++)
                        {
                            if ((view.m_listSampleDataSeries[i].m_iLegendBoxIndex == index) && view.m_listSampleDataSeries[i].m_bShowInLegendBox)
                            {
                                categoryLength += rowSize;
                                break;
                            }
                        }
                    }
                    if (view.m_listSampleDataBlockSeries != null)
                    {
                        for (int i = 0; i < view.m_listSampleDataBlockSeries.Count; i++)
                        {
                            if ((view.m_listSampleDataBlockSeries[i].m_iLegendBoxIndex == index) && view.m_listSampleDataBlockSeries[i].m_bShowInLegendBox)
                            {
                                categoryLength += rowSize;
                                break;
                            }
                        }
                    }
                    if (view.m_listConstantLineSeries != null)
                    {
                        for (int i = 0; i < view.m_listConstantLineSeries.Count; i++)
                        {
                            if ((view.m_listConstantLineSeries[i].m_iLegendBoxIndex == index) && view.m_listConstantLineSeries[i].m_bShowInLegendBox)
                            {
                                categoryLength += rowSize;
                                break;
                            }
                        }
                    }
                    if (view.m_listBands != null)
                    {
                        for (int i = 0; i < view.m_listBands.Count; i++)
                        {
                            if ((view.m_listBands[i].m_iLegendBoxIndex == index) && view.m_listBands[i].m_bShowInLegendBox)
                            {
                                categoryLength += rowSize;
                                break;
                            }
                        }
                    }
                    if (view.m_listBarSeries != null)
                    {
                        for (int i = 0; i < view.m_listBarSeries.Count; i++)
                        {
                            if ((view.m_listBarSeries[i].m_iLegendBoxIndex == index) && view.m_listBarSeries[i].m_bShowInLegendBox)
                            {
                                categoryLength += rowSize;
                                break;
                            }
                        }
                    }
                    if (view.m_listAreaSeries != null)
                    {
                        for (int i = 0; i < view.m_listAreaSeries.Count; i++)
                        {
                            if ((view.m_listAreaSeries[i].m_iLegendBoxIndex == index) && view.m_listAreaSeries[i].m_bShowInLegendBox)
                            {
                                categoryLength += rowSize;
                                break;
                            }
                        }
                    }
                    if (view.m_listHighLowSeries != null)
                    {
                        for (int i = 0; i < view.m_listHighLowSeries.Count; i++)
                        {
                            if ((view.m_listHighLowSeries[i].m_iLegendBoxIndex == index) && view.m_listHighLowSeries[i].m_bShowInLegendBox)
                            {
                                categoryLength += rowSize;
                                break;
                            }
                        }
                    }
                    if (view.m_listIntensityGridSeries != null)
                    {
                        for (int i = 0; i < view.m_listIntensityGridSeries.Count; i++)
                        {
                            if ((view.m_listIntensityGridSeries[i].m_iLegendBoxIndex == index) && view.m_listIntensityGridSeries[i].m_bShowInLegendBox)
                            {
                                categoryLength += rowSize;
                                break;
                            }
                        }
                    }
                    if (view.m_listIntensityMeshSeries != null)
                    {
                        for (int i = 0; i < view.m_listIntensityMeshSeries.Count; i++)
                        {
                            if ((view.m_listIntensityMeshSeries[i].m_iLegendBoxIndex == index) && view.m_listIntensityMeshSeries[i].m_bShowInLegendBox)
                            {
                                categoryLength += rowSize;
                                break;
                            }
                        }
                    }
                    if (view.m_listPolygonSeries != null)
                    {
                        for (int i = 0; i < view.m_listPolygonSeries.Count; i++)
                        {
                            if ((view.m_listPolygonSeries[i].m_iLegendBoxIndex == index) && view.m_listPolygonSeries[i].m_bShowInLegendBox)
                            {
                                categoryLength += rowSize;
                                break;
                            }
                        }
                    }
                    if (view.m_listStockStickSeries != null)
                    {
                        for (int i = 0; i < view.m_listStockStickSeries.Count; i++)
                        {
                            if ((view.m_listStockStickSeries[i].m_iLegendBoxIndex == index) && view.m_listStockStickSeries[i].m_bShowInLegendBox)
                            {
                                categoryLength += rowSize;
                                break;
                            }
                        }
                    }
                    if (view.m_listLineCollections != null)
                    {
                        for (int i = 0; i < view.m_listLineCollections.Count; i++)
                        {
                            if ((view.m_listLineCollections[i].m_iLegendBoxIndex == index) && view.m_listLineCollections[i].m_bShowInLegendBox)
                            {
                                categoryLength += rowSize;
                                break;
                            }
                        }
                    }
                    if (persistentLayerCount > 0)
                    {
                        categoryLength += rowSize;
                    }
                }
                else if (lb.m_enumCategorization == LegendBoxCategorization.YAxes)
                {
                    int yCount = 0;
                    int axisIndex = -1;
                    if (view.m_listYAxes != null)
                    {
                        foreach (AxisY axisY in view.m_listYAxes ?? Enumerable.Empty<AxisY>())
                        {
                            axisIndex++;
                            bool found = false;
                            if (view.m_listPointLineSeries != null)
                            {
                                for (int i = 0; i < view.m_listPointLineSeries.Count; i++)
                                {
                                    if ((view.m_listPointLineSeries[i].AssignYAxisIndex == axisIndex) && view.m_listPointLineSeries[i].ShowInLegendBox && (view.m_listPointLineSeries[i].LegendBoxIndex == index))
                                    {
                                        RectangleRD titleSize = indication(axisY.m_title.m_strTitleText, titleFont);
                                        yCount++;
                                        if (titleSize.Width > maxNameWidth) maxNameWidth = (int)titleSize.Width;
                                        found = true;
                                        break;
                                    }
                                }
                            }
                            if (!found)
                            {
                                if (view.m_listFreeformPointLineSeries != null)
                                {
                                    for (int i = 0; i < view.m_listFreeformPointLineSeries.Count; i++)
                                    {
                                        if ((view.m_listFreeformPointLineSeries[i].AssignYAxisIndex == axisIndex) && view.m_listFreeformPointLineSeries[i].ShowInLegendBox && (view.m_listFreeformPointLineSeries[i].LegendBoxIndex == index))
                                        {
                                            RectangleRD titleSize = indication(axisY.m_title.m_strTitleText, titleFont);
                                            yCount++;
                                            if (titleSize.Width > maxNameWidth) maxNameWidth = (int)titleSize.Width;
                                            found = true;
                                            break;
                                        }
                                    }
                                }
                                if (!found)
                                {
                                    if (view.m_listSampleDataSeries != null)
                                    {
                                        for (int i = 0; i < view.m_listSampleDataSeries.Count; i++)
                                        {
                                            if ((view.m_listSampleDataSeries[i].AssignYAxisIndex == axisIndex) && view.m_listSampleDataSeries[i].ShowInLegendBox && (view.m_listSampleDataSeries[i].LegendBoxIndex == index))
                                            {
                                                RectangleRD titleSize = indication(axisY.m_title.m_strTitleText, titleFont);
                                                yCount++;
                                                if (titleSize.Width > maxNameWidth) maxNameWidth = (int)titleSize.Width;
                                                found = true;
                                                break;
                                            }
                                        }
                                    }
                                    if (!found)
                                    {
                                        if (view.m_listSampleDataBlockSeries != null)
                                        {
                                            for (int i = 0; i < view.m_listSampleDataBlockSeries.Count; i++)
                                            {
                                                if ((view.m_listSampleDataBlockSeries[i].AssignYAxisIndex == axisIndex) && view.m_listSampleDataBlockSeries[i].ShowInLegendBox && (view.m_listSampleDataBlockSeries[i].LegendBoxIndex == index))
                                                {
                                                    RectangleRD titleSize = indication(axisY.m_title.m_strTitleText, titleFont);
                                                    yCount++;
                                                    if (titleSize.Width > maxNameWidth) maxNameWidth = (int)titleSize.Width;
                                                    found = true;
                                                    break;
                                                }
                                            }
                                        }
                                        if (!found)
                                        {
                                            if (view.m_listConstantLineSeries != null)
                                            {
                                                for (int i = 0; i < view.m_listConstantLineSeries.Count; i++)
                                                {
                                                    if ((view.m_listConstantLineSeries[i].AssignYAxisIndex == axisIndex) && view.m_listConstantLineSeries[i].ShowInLegendBox && (view.m_listConstantLineSeries[i].LegendBoxIndex == index))
                                                    {
                                                        RectangleRD titleSize = indication(axisY.m_title.m_strTitleText, titleFont);
                                                        yCount++;
                                                        if (titleSize.Width > maxNameWidth) maxNameWidth = (int)titleSize.Width;
                                                        found = true;
                                                        break;
                                                    }
                                                }
                                            }
                                            if (!found)
                                            {
                                                if (view.m_listBands != null)
                                                {
                                                    for (int i = 0; i < view.m_listBands.Count; i++)
                                                    {
                                                        if ((view.m_listBands[i].AssignYAxisIndex == axisIndex) && view.m_listBands[i].ShowInLegendBox && (view.m_listBands[i].LegendBoxIndex == index))
                                                        {
                                                            RectangleRD titleSize = indication(axisY.m_title.m_strTitleText, titleFont);
                                                            yCount++;
                                                            if (titleSize.Width > maxNameWidth) maxNameWidth = (int)titleSize.Width;
                                                            found = true;
                                                            break;
                                                        }
                                                    }
                                                }
                                                if (!found)
                                                {
                                                    if (view.m_listBarSeries != null)
                                                    {
                                                        for (int i = 0; i < view.m_listBarSeries.Count; i++)
                                                        {
                                                            if ((view.m_listBarSeries[i].AssignYAxisIndex == axisIndex) && view.m_listBarSeries[i].ShowInLegendBox && (view.m_listBarSeries[i].LegendBoxIndex == index))
                                                            {
                                                                RectangleRD titleSize = indication(axisY.m_title.m_strTitleText, titleFont);
                                                                yCount++;
                                                                if (titleSize.Width > maxNameWidth)
                                                                    maxNameWidth = (int)titleSize.Width;
                                                                found = true;
                                                                break;
                                                            }
                                                        }
                                                    }
                                                    if (!found)
                                                    {
                                                        if (view.m_listAreaSeries != null)
                                                        {
                                                            for (int i = 0; i < view.m_listAreaSeries.Count; i++)
                                                            {
                                                                if ((view.m_listAreaSeries[i].AssignYAxisIndex == axisIndex) && view.m_listAreaSeries[i].ShowInLegendBox && (view.m_listAreaSeries[i].LegendBoxIndex == index))
                                                                {
                                                                    RectangleRD titleSize = indication(axisY.m_title.m_strTitleText, titleFont);
                                                                    yCount++;
                                                                    if (titleSize.Width > maxNameWidth)
                                                                        maxNameWidth = (int)titleSize.Width;
                                                                    found = true;
                                                                    break;
                                                                }
                                                            }
                                                        }
                                                        if (!found)
                                                        {
                                                            if (view.m_listHighLowSeries != null)
                                                            {
                                                                for (int i = 0; i < view.m_listHighLowSeries.Count; i++)
                                                                {
                                                                    if ((view.m_listHighLowSeries[i].AssignYAxisIndex == axisIndex) && view.m_listHighLowSeries[i].ShowInLegendBox && (view.m_listHighLowSeries[i].LegendBoxIndex == index))
                                                                    {
                                                                        RectangleRD titleSize = indication(axisY.m_title.m_strTitleText, titleFont);
                                                                        yCount++;
                                                                        if (titleSize.Width > maxNameWidth)
                                                                            maxNameWidth = (int)titleSize.Width;
                                                                        found = true;
                                                                        break;
                                                                    }
                                                                }
                                                            }
                                                            if (!found)
                                                            {
                                                                if (view.m_listIntensityGridSeries != null)
                                                                {
                                                                    for (int i = 0; i < view.m_listIntensityGridSeries.Count; i++)
                                                                    {
                                                                        if ((view.m_listIntensityGridSeries[i].AssignYAxisIndex == axisIndex) && view.m_listIntensityGridSeries[i].ShowInLegendBox && (view.m_listIntensityGridSeries[i].LegendBoxIndex == index))
                                                                        {
                                                                            RectangleRD titleSize = indication(axisY.m_title.m_strTitleText, titleFont);
                                                                            yCount++;
                                                                            if (titleSize.Width > maxNameWidth)
                                                                                maxNameWidth = (int)titleSize.Width;
                                                                            found = true;
                                                                            break;
                                                                        }
                                                                    }
                                                                }
                                                                if (!found)
                                                                {
                                                                    if (view.m_listIntensityMeshSeries != null)
                                                                    {
                                                                        for (int i = 0; i < view.m_listIntensityMeshSeries.Count; i++)
                                                                        {
                                                                            if ((view.m_listIntensityMeshSeries[i].AssignYAxisIndex == axisIndex) && view.m_listIntensityMeshSeries[i].ShowInLegendBox && (view.m_listIntensityMeshSeries[i].LegendBoxIndex == index))
                                                                            {
                                                                                RectangleRD titleSize = indication(axisY.m_title.m_strTitleText, titleFont);
                                                                                yCount++;
                                                                                if (titleSize.Width > maxNameWidth)
                                                                                    maxNameWidth = (int)titleSize.Width;
                                                                                found = true;
                                                                                break;
                                                                            }
                                                                        }
                                                                    }
                                                                    if (!found)
                                                                    {
                                                                        if (view.m_listPolygonSeries != null)
                                                                        {
                                                                            for (int i = 0; i < view.m_listPolygonSeries.Count; i++)
                                                                            {
                                                                                if ((view.m_listPolygonSeries[i].AssignYAxisIndex == axisIndex) && view.m_listPolygonSeries[i].ShowInLegendBox && (view.m_listPolygonSeries[i].LegendBoxIndex == index))
                                                                                {
                                                                                    RectangleRD titleSize = indication(axisY.m_title.m_strTitleText, titleFont);
                                                                                    yCount++;
                                                                                    if (titleSize.Width > maxNameWidth)
                                                                                        maxNameWidth = (int)titleSize.Width;
                                                                                    found = true;
                                                                                    break;
                                                                                }
                                                                            }
                                                                        }
                                                                        if (!found)
                                                                        {
                                                                            if (view.m_listLineCollections != null)
                                                                            {
                                                                                for (int i = 0; i < view.m_listLineCollections.Count; i++)
                                                                                {
                                                                                    if ((view.m_listLineCollections[i].AssignYAxisIndex == axisIndex) && view.m_listLineCollections[i].ShowInLegendBox && (view.m_listLineCollections[i].LegendBoxIndex == index))
                                                                                    {
                                                                                        RectangleRD titleSize = indication(axisY.m_title.m_strTitleText, titleFont);
                                                                                        yCount++;
                                                                                        if (titleSize.Width > maxNameWidth) maxNameWidth = (int)titleSize.Width;
                                                                                        found = true;
                                                                                        break;
                                                                                    }
                                                                                }
                                                                            }
                                                                            if (!found && view.m_listStockStickSeries != null)
                                                                            {
                                                                                for (int i = 0; i < view.m_listStockStickSeries.Count; i++)
                                                                                {
                                                                                    if ((view.m_listStockStickSeries[i].AssignYAxisIndex == axisIndex) && view.m_listStockStickSeries[i].ShowInLegendBox && (view.m_listStockStickSeries[i].LegendBoxIndex == index))
                                                                                    {
                                                                                        RectangleRD titleSize = indication(axisY.m_title.m_strTitleText, titleFont);
                                                                                        yCount++;
                                                                                        if (titleSize.Width > maxNameWidth)
                                                                                            maxNameWidth = (int)titleSize.Width;
                                                                                        found = true;
                                                                                        break;
                                                                                    }
                                                                                }
                                                                            }
                                                                        }
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                    categoryLength += yCount * rowSize;
                }
                // Total content height in pixels: 5 items and 2 headers with rowSize 20 give 140.
                int totalLength = itemsLength + categoryLength;
                // add checkbox padding so that it would not overlap
                int checkBoxWidth = 0;
                // When intensity content exists, checkbox room is added to the name width so names
                // clear the checkboxes.
                if (lb.m_bShowCheckboxes && 0 < intensitysSeries.Count)
                {
                    checkBoxWidth = lb.m_iLegendBoxCheckBoxSize + 4;
                }
                // adjust legend width if needed
                if (maxNameWidth < lb.m_lbOutput.m_iMinXSize)
                    maxNameWidth = lb.m_lbOutput.m_iMinXSize;
                // The cell width is the widest of the item widths, the intensity title area and
                // the floored name width plus checkbox room.
                maxElementSize = (int)Math.Max((float)maxElementSize, maxWidth);
                maxElementSize = Math.Max(maxElementSize, maxTitleArea);
                maxElementSize = Math.Max(maxElementSize, maxNameWidth + checkBoxWidth);
                // The row count comes from the pixel height: 140 / 20 = 7. Without wrapping,
                // columns stays as passed in, which is 1 from the size pass.
                rows = (int)((float)totalLength / rowSize);
                // see if all rows fit
                if ((totalLength > chartHeight) && (lb.m_layout == LegendBoxLayout.VerticalColumnSpan))
                {
                    // check how many columns are needed
                    columns = (int)Math.Ceiling((float)totalLength / chartHeight);
                    // get vertical item count
                    rows = (int)((float)totalLength / columns / rowSize);
                    // Rows stay fixed in this loop; with rows at 0 it does not run.
                    while (rows > 0)
                    {
                        if (columns * rows >= totalLength / rowSize)
                        {
                            break;
                        }
                        // everything did not fit so add another column
                        columns = columns + 1;
                    }
                }
            }
        }

        /// <summary>
        /// Measures one intensity object and folds the result into the caller's running values.
        /// Title, units and label maxima, titleLines and maxTitleArea only grow. minLabelWidth,
        /// lastLabelWidth and minLabelHeight are set when their labels show, and itemHeight is set
        /// on every call, so after a loop they describe the last object that set them.
        /// </summary>
        internal static void ComputeIntensitySeriesItemSize(LegendBoxBase legendBox, LegendBoxSurfaces intensityScale, bool noOtherSeries, LegendBoxLayout layout, int gap, SharedFont titleFont, SharedFont unitsFont, SharedFont valueFont, int intensityScaleBorderWidth, object intensitySeries, ValueRangePalette palette, BorderedFilledTitle title, string strUnits, LightningChart.IndicationDelegates indication, ref int titleWidth, ref int titleHeight, ref int unitsWidth, ref int unitsHeight, ref int maxMinLabelWidth, ref int maxLabelHeight, ref int minLabelWidth, ref int maxLastLabelWidth, ref int minLabelHeight, ref int lastLabelWidth, ref float maxTitleArea, ref int itemHeight, ref int titleLines)
        {
            int lineSize = 0;
            // Titles are split on '\n', and the first line's height stands for every line.
            string[] stringArray = title.m_strTitleText.Split('\n');
            if (titleLines < stringArray.Length)
                titleLines = stringArray.Length;
            RectangleRD textSize;
            if (intensityScale.m_surfaceScaleTitlePosition == SurfaceLegendBoxTitlePosition.Top)
            {
                // With the title above the scale, the height is line height times line count (3
                // lines of 14 give 42) and the width is the widest line.
                textSize = indication(stringArray[0], titleFont);
                lineSize = (int)textSize.Height;
                if (titleHeight < lineSize * stringArray.Length) titleHeight = lineSize * stringArray.Length;
                foreach (string labelLine in stringArray)
                {
                    textSize = indication(labelLine, titleFont);
                    int subMaxWidth = (int)textSize.Width;
                    if (titleWidth < subMaxWidth) titleWidth = subMaxWidth;
                }
            }
            else
            {
                // title is turned sideways
                textSize = indication(stringArray[0], titleFont);
                // A rotated title swaps the roles: its width is line height times line count, and
                // its height is the widest line's width.
                int minHeight = (int)textSize.Height;
                if (titleWidth < minHeight * stringArray.Length)
                {
                    titleWidth = minHeight * stringArray.Length;
                }
                foreach (string labelLine in stringArray)
                {
                    textSize = indication(labelLine, titleFont);
                    lineSize = (int)textSize.Width;
                    if (titleHeight < lineSize) titleHeight = lineSize;
                }
            }
            bool scaleVisible = intensityScale.m_bVisible;
            // Units text is measured only when the scale is visible and the text is not empty. It
            // uses the same first-line-height rule as the title.
            if (scaleVisible && !string.IsNullOrEmpty(strUnits))
            {
                string[] unitsArray = strUnits.Split('\n');
                textSize = indication(unitsArray[0], unitsFont);
                lineSize = (int)textSize.Height;
                if (unitsHeight < lineSize * unitsArray.Length) unitsHeight = lineSize * unitsArray.Length;
                foreach (string unitsLine in unitsArray)
                {
                    textSize = indication(unitsLine, unitsFont);
                    int subMaxWidth = (int)textSize.Width;
                    if (unitsWidth < subMaxWidth) unitsWidth = subMaxWidth;
                }
            }
            // A polar point line series uses its palette only when its color style is LineStyle.
            // Other objects use the palette whenever there is one.
            bool usesPalette = true;
            if (intensitySeries is PointLineSeriesPolar)
            {
                usesPalette = (intensitySeries as PointLineSeriesPolar).m_ColorStyle == PolarColorStyle.LineStyle;
            }
            if (palette != null && usesPalette)
            {
                // Value markers are rebuilt when their count, or the sorted step count, no longer
                // matches the step list. This keeps the sorted steps read below in line with the
                // steps.
                int steps = palette.m_listSteps != null ? palette.m_listSteps.Count : 0;
                if (palette.m_listValueMarkers == null || palette.m_listValueMarkers.Count != steps || palette.m_listSortedSteps == null || palette.m_listSortedSteps.Count != steps)
                    palette.ComputeValueMarkersAtSetup();
                // Label sizes are measured only for a visible scale whose palette has labels. The
                // minimum label keeps an empty size when its text is null or empty.
                if (scaleVisible && ComputePaletteLabels(palette))
                {
                    string minText = "";
                    RectangleRD minSize = RectangleRD.Empty;
                    minText = FormatPaletteLabel(intensitySeries, palette, -1);
                    if (!string.IsNullOrEmpty(minText))
                    {
                        minSize = indication(minText, valueFont);
                    }
                    // The minimum label's width and height are recorded only when that label
                    // shows. Otherwise the caller's earlier values stay.
                    if (palette.m_bShowMinValueLegendLabel)
                    {
                        minLabelWidth = (int)minSize.Width;
                        if (maxMinLabelWidth < minSize.Width) maxMinLabelWidth = (int)minSize.Width;
                        if (maxLabelHeight < minSize.Height) maxLabelHeight = (int)minSize.Height;
                        minLabelHeight = (int)minSize.Height;
                    }
                    // Every shown step label can raise maxLabelHeight. Only the last step's label
                    // sets the last-label widths, which the width rules split in half at the scale
                    // end.
                    for (int index = 0; index < palette.m_listSortedSteps.Count; index++)
                    {
                        if (palette.m_listSortedSteps[index].m_bShowLegendLabel)
                        {
                            minText = FormatPaletteLabel(intensitySeries, palette, index);
                            minSize = indication(minText, valueFont);
                            if (maxLabelHeight < minSize.Height)
                            {
                                maxLabelHeight = (int)minSize.Height;
                            }
                            if (index == (palette.m_listSortedSteps.Count - 1))
                            {
                                if (maxLastLabelWidth < minSize.Width)
                                {
                                    maxLastLabelWidth = (int)minSize.Width;
                                }
                                lastLabelWidth = (int)minSize.Width;
                            }
                        }
                    }
                }
            }
            // The title and palette that decide whether labels count come from the object's own
            // type. Surface series are recognized here too, and any other type leaves an empty
            // title and no palette.
            string paletteTitle = "";
            ValueRangePalette titlePalette = null;
            if (intensitySeries is IntensitySeriesBase)
            {
                IntensitySeriesBase isb = intensitySeries as IntensitySeriesBase;
                paletteTitle = isb.m_title.m_strTitleText;
                titlePalette = isb.m_palette;
            }
            else if (intensitySeries is SurfaceSeries3DBase)
            {
                SurfaceSeries3DBase isb = intensitySeries as SurfaceSeries3DBase;
                paletteTitle = isb.m_title.m_strTitleText;
                titlePalette = isb.m_palette;
            }
            else if (intensitySeries is PersistentSeriesRenderingIntensityLayer)
            {
                PersistentSeriesRenderingIntensityLayer isb = intensitySeries as PersistentSeriesRenderingIntensityLayer;
                paletteTitle = isb.m_titleItem.m_strTitleText;
                titlePalette = isb.m_palette;
            }
            else if (intensitySeries is PointLineSeriesPolar)
            {
                PointLineSeriesPolar isb = intensitySeries as PointLineSeriesPolar;
                paletteTitle = isb.m_title.m_strTitleText;
                titlePalette = isb.m_palette;
            }
            bool showLabels = scaleVisible && ComputePaletteLabels(titlePalette);
            bool includeIntensitySeriesPalettes = titlePalette != null && showLabels;
            RectangleRD titleSize = indication(paletteTitle, titleFont);
            // Also raises maxTitleArea with this object's full item width, using the title
            // measured in the title font.
            ComputeIntensitySeriesTitleArea(legendBox, intensityScale, noOtherSeries, gap, indication, ref maxTitleArea, intensitySeries, palette, strUnits, ref titleSize);
            if (legendBox.m_layout == LegendBoxLayout.Horizontal || legendBox.m_layout == LegendBoxLayout.HorizontalRowSpan)
            {
                if (intensityScale.m_surfaceScaleTitlePosition == SurfaceLegendBoxTitlePosition.Top)
                {
                    // Horizontal, title above: two gaps, the title, the scale band with the taller
                    // of labels and units, then a gap. Gap 4, title 14, scale 20 + border 2,
                    // labels 12, units 10: 8 + 14 + 22 + 12 + 4 = 60.
                    itemHeight = gap * 2;
                    itemHeight = itemHeight + titleHeight;
                    if (includeIntensitySeriesPalettes)
                    {
                        itemHeight = itemHeight + (intensityScale.m_iScaleSizeDim2 + intensityScaleBorderWidth);
                        if (maxLabelHeight < unitsHeight)
                        {
                            itemHeight = itemHeight + unitsHeight;
                        }
                        else
                        {
                            itemHeight = itemHeight + maxLabelHeight;
                        }
                    }
                    else if (intensityScale.m_iScaleSizeDim2 + intensityScaleBorderWidth < unitsHeight)
                    {
                        itemHeight = itemHeight + unitsHeight;
                    }
                    else if (scaleVisible)
                    {
                        itemHeight = itemHeight + (intensityScale.m_iScaleSizeDim2 + intensityScaleBorderWidth);
                    }
                    itemHeight = itemHeight + gap;
                }
                else
                {
                    // Horizontal, title beside: between two gaps sits the taller of the title and
                    // the scale band with its labels or units.
                    itemHeight = gap;
                    int scaleHeight = intensityScale.m_iScaleSizeDim2 + intensityScaleBorderWidth;
                    if (includeIntensitySeriesPalettes)
                    {
                        if (maxLabelHeight < unitsHeight)
                        {
                            if (titleHeight < scaleHeight + unitsHeight)
                                itemHeight = itemHeight + (scaleHeight + unitsHeight);
                            else
                                itemHeight = itemHeight + titleHeight;
                        }
                        else if (titleHeight < scaleHeight + maxLabelHeight)
                        {
                            itemHeight = itemHeight + (scaleHeight + maxLabelHeight);
                        }
                        else
                        {
                            itemHeight = itemHeight + titleHeight;
                        }
                    }
                    else
                    {
                        // Without palette labels, the content is the scale, a gap and
                        // maxLabelHeight. The tallest of that content, the units and the title is
                        // used.
                        int contentHeight = scaleHeight + gap + maxLabelHeight;
                        if (titleHeight < contentHeight)
                        {
                            if (contentHeight < unitsHeight)
                                itemHeight = itemHeight + unitsHeight;
                            else
                                itemHeight = itemHeight + contentHeight;
                        }
                        else if (titleHeight < unitsHeight)
                        {
                            itemHeight = itemHeight + unitsHeight;
                        }
                        else
                        {
                            itemHeight = itemHeight + titleHeight;
                        }
                    }
                    itemHeight = itemHeight + gap;
                }
            }
            else if (intensityScale.m_surfaceScaleTitlePosition == SurfaceLegendBoxTitlePosition.Top)
            {
                // Vertical, title above: the larger of the title and 4 gaps, half the minimum
                // label height, half the last label width and 4 gaps, plus units, scale and border
                // for a visible scale. Gap 4, title 14, labels 12 and 30, units 10, scale 100,
                // border 2: 16 + 6 + 15 + 16 + 112 = 165.
                itemHeight = Math.Max(titleHeight, gap * 4) + minLabelHeight / 2 + lastLabelWidth / 2 + gap * 4;
                if (scaleVisible)
                {
                    itemHeight = itemHeight + (unitsHeight + intensityScale.m_iScaleSizeDim1 + intensityScaleBorderWidth);
                }
            }
            else
            {
                // Vertical, title beside: 4 gaps and the label halves, plus the scale and units
                // when visible. The result is raised to fit gap, title, gap, labels, gap, units
                // and gap when the rotated title is longer.
                itemHeight = gap + gap + minLabelHeight / 2 + lastLabelWidth / 2 + gap + gap;
                if (scaleVisible)
                {
                    itemHeight = itemHeight + (intensityScale.m_iScaleSizeDim1 + intensityScaleBorderWidth + unitsHeight);
                }
                if (itemHeight < gap + titleHeight + gap + minLabelHeight / 2 + lastLabelWidth / 2 + gap + unitsHeight + gap)
                {
                    itemHeight = gap + titleHeight + gap + minLabelHeight / 2 + lastLabelWidth / 2 + gap + unitsHeight + gap;
                }
            }
            // Checkboxes need their size plus two gaps: 15 + 8 = 23.
            if (legendBox.m_bShowCheckboxes && itemHeight < legendBox.m_iLegendBoxCheckBoxSize + gap * 2)
            {
                itemHeight = legendBox.m_iLegendBoxCheckBoxSize + gap * 2;
            }
        }

        /// <summary>
        /// Turns the maxima from ComputeIntensitySeriesItemSize into three points shared by every
        /// intensity item of the box: where the title text starts, where the scale starts, and the
        /// item's total extent. All three are shifted by the box border width at the end.
        /// Horizontal layouts lay the scale along its first dimension, vertical ones along its
        /// second.
        /// </summary>
        internal static void ComputeIntensitySeriesTitleSize(LegendBoxBase lb, LegendBoxSurfaces intensityScale, int titleWidth, int titleHeight, int unitsWidth, int unitsHeight, int maxMinLabelWidth, int maxLabelHeight, int minLabelWidth, int maxLastLabelWidth, int minLabelHeight, int lastLabelWidth, float maxTitleArea, int itemHeight, bool hasLabels, SharedFont unitsFont, int intensityScaleBorderWidth, LightningChart.IndicationDelegates indication, ref PointInt textOffset, ref PointInt scaleOffset, ref PointInt areaSize)
        {
            LegendBoxLayout layout = lb.m_layout;
            int scaleHeight = 0;
            int scaleLength = 0;
            if (layout == LegendBoxLayout.Horizontal || layout == LegendBoxLayout.HorizontalRowSpan)
            {
                // A hidden scale leaves length and thickness at 0, so the area reduces to the
                // offsets and padding.
                if (intensityScale.m_bVisible)
                {
                    scaleHeight = intensityScale.m_iScaleSizeDim2;
                    scaleLength = intensityScale.m_iScaleSizeDim1;
                }
                bool offsetByLabel = false;
                bool offsetByCheckbox = false;
                if (intensityScale.m_surfaceScaleTitlePosition == SurfaceLegendBoxTitlePosition.Top)
                {
                    // Title above: the text starts at 8,8 (8,7 when the scale is hidden), moved 8
                    // further right for surface rendering. The scale starts 12 down plus the title
                    // height, so a 14-pixel title gives Y 26.
                    textOffset = new PointInt(8, 8 - (intensityScale.m_bVisible ? 0 : 1));
                    if (lb.RenderAsSurface())
                    {
                        textOffset.X += 8;
                    }
                    scaleOffset = new PointInt(8, 12);
                    scaleOffset.Y += titleHeight;
                }
                else
                {
                    // Title beside: the text is anchored at itemHeight - 4. The scale starts after
                    // the title width, 8 pixels of gaps and half the minimum label, so title 16
                    // and label 20 give X 4 + 16 + 4 + 10 = 34.
                    textOffset = new PointInt(4, itemHeight - 4);
                    scaleOffset = new PointInt(4 + titleWidth + 4 + minLabelWidth / 2, 8);
                    offsetByLabel = true;
                }
                // With labels, a checkbox pushes content right by the larger of the checkbox size
                // and half the minimum label, plus 4. The flags record which of the two set the
                // shift.
                if (hasLabels)
                {
                    if (lb.m_bShowCheckboxes)
                    {
                        if (minLabelWidth / 2 < lb.m_iLegendBoxCheckBoxSize)
                        {
                            textOffset.X += lb.m_iLegendBoxCheckBoxSize + 4;
                            scaleOffset.X += lb.m_iLegendBoxCheckBoxSize + 4;
                            offsetByCheckbox = true;
                        }
                        else
                        {
                            textOffset.X += minLabelWidth / 2 + 4;
                            scaleOffset.X += minLabelWidth / 2 + 4;
                            offsetByLabel = true;
                        }
                    }
                    // Icons add room to the scale after the checkbox or label shift, depending on
                    // which one set the offset.
                    if (lb.m_bShowIcons)
                    {
                        if (minLabelWidth / 2 < lb.m_iLegendBoxCheckBoxSize)
                        {
                            if (!offsetByCheckbox && lb.m_bShowCheckboxes)
                            {
                                scaleOffset.X += lb.m_iLegendBoxIconSize + 4;
                            }
                        }
                        else if (!offsetByLabel)
                        {
                            scaleOffset.X += minLabelWidth / 2 + 4;
                        }
                    }
                    else if (!lb.m_bShowCheckboxes && !offsetByLabel)
                    {
                        // With no checkbox, no icon and no earlier label shift, the scale still
                        // moves right by half the minimum label so that label has room before it.
                        scaleOffset.X += minLabelWidth / 2;
                    }
                    // The area runs to the scale end plus border, half the last label and 4, and
                    // to the scale bottom plus 4 and border. Scale X 34, length 100, border 2,
                    // last label 30: 34 + 100 + 2 + 15 + 4 = 155.
                    areaSize = new PointInt(scaleOffset.X + scaleLength + intensityScaleBorderWidth + maxLastLabelWidth / 2 + 4, scaleOffset.Y + scaleHeight + 4 + intensityScaleBorderWidth);
                }
                else
                {
                    // Without labels, only checkbox room is added, unless the label branch already
                    // added it. The area height ends at the scale's top offset.
                    if (lb.m_bShowCheckboxes && !offsetByCheckbox)
                    {
                        textOffset.X += lb.m_iLegendBoxCheckBoxSize + 4;
                        scaleOffset.X += lb.m_iLegendBoxCheckBoxSize + 4;
                    }
                    areaSize = new PointInt(scaleOffset.X + scaleLength + intensityScaleBorderWidth + 4, scaleOffset.Y);
                }
            }
            else
            {
                // In vertical layouts the scale's vertical extent comes from the first dimension
                // and its horizontal extent from the second.
                if (intensityScale.m_bVisible)
                {
                    scaleHeight = intensityScale.m_iScaleSizeDim1;
                    scaleLength = intensityScale.m_iScaleSizeDim2;
                }
                if (intensityScale.m_surfaceScaleTitlePosition == SurfaceLegendBoxTitlePosition.Top)
                {
                    // Title above: the scale starts 12 down plus the title height, or plus half
                    // the last label width when that is larger and labels exist. Both points then
                    // move 4 right, past any checkbox, and 12 further for surface rendering.
                    textOffset = new PointInt(4, 9);
                    scaleOffset = new PointInt(4, 12);
                    if (titleHeight < lastLabelWidth / 2 && hasLabels)
                    {
                        scaleOffset.Y += lastLabelWidth / 2;
                    }
                    else
                    {
                        scaleOffset.Y += titleHeight;
                    }
                    textOffset.X += 4;
                    scaleOffset.X += 4;
                    if (lb.m_bShowCheckboxes)
                    {
                        textOffset.X += lb.m_iLegendBoxCheckBoxSize + 4;
                        scaleOffset.X += lb.m_iLegendBoxCheckBoxSize + 4;
                    }
                    if (lb.RenderAsSurface())
                    {
                        textOffset.X += 12;
                        scaleOffset.X += 12;
                    }
                }
                else
                {
                    // Title beside: the scale starts after the checkbox and title width. A taller
                    // title pushes the scale down so both end together, and the scale top stays at
                    // least half a label height from the top.
                    textOffset = new PointInt(16, 0);
                    scaleOffset = new PointInt(4, 8);
                    if (lb.m_bShowCheckboxes)
                    {
                        scaleOffset.X += lb.m_iLegendBoxCheckBoxSize + 8 + titleWidth;
                        textOffset.X += lb.m_iLegendBoxCheckBoxSize + 4;
                    }
                    else
                    {
                        scaleOffset.X += titleWidth + 4;
                    }
                    if (scaleHeight < titleHeight)
                    {
                        scaleOffset.Y += titleHeight - scaleHeight;
                    }
                    if (scaleOffset.Y < maxLabelHeight / 2)
                    {
                        scaleOffset.Y = maxLabelHeight / 2;
                    }
                    // The rotated text's anchor sits at the bottom of the scale.
                    textOffset.Y = scaleOffset.Y + scaleHeight;
                    if (lb.RenderAsSurface())
                    {
                        textOffset.X += 8;
                        areaSize.X += 8;
                        scaleOffset.X += 8;
                    }
                }
                // The area spans to the scale's right edge plus border and 4. With labels, half
                // the minimum label height is added below the scale.
                if (hasLabels)
                {
                    areaSize = new PointInt(scaleOffset.X + scaleLength + intensityScaleBorderWidth + 4, scaleOffset.Y + scaleHeight + intensityScaleBorderWidth + 4 + minLabelHeight / 2);
                }
                else
                {
                    areaSize = new PointInt(scaleOffset.X + intensityScaleBorderWidth + 4, scaleOffset.Y + scaleHeight + 4 + intensityScaleBorderWidth);
                }
                // The scale moves 8 down after the area is fixed, so the area does not include
                // this shift.
                scaleOffset.Y += 8;
            }
            // The border offset applies to all three points in every layout: border 2 turns a text
            // offset of 8,8 into 10,10.
            int border = lb.m_iBorderWidth;
            // add padding for the border of the box
            textOffset.X += border;
            textOffset.Y += border;
            scaleOffset.X += border;
            scaleOffset.Y += border;
            areaSize.X += border;
            areaSize.Y += border;
        }
        /// <summary>
        /// Returns the top-left pixel corner for a docking position in a chart of the given size,
        /// then adds the offsets. Chart-edge positions start at margin and move away from a visible
        /// shadow. Graph-edge positions use the view's margins and are computed only for views
        /// other than ViewXY; a ViewXY gets 0,0 plus the offsets.
        /// </summary>
        internal static PointInt ComputeLegendBoxPosition(LegendBoxPosition position, ViewBase view, int offsetX, int offsetY, int margin, Shadow shadow, int boxWidth, int boxHeight, int chartWidth, int chartHeight)
        {
            bool isShadowVisible = shadow.m_bVisible;
            int x = 0;
            int y = 0;
            switch (position)
            {
                // Manual and TopLeft start at margin. A shadow with a negative offset falls left
                // or above, so the box moves right or down by that amount: shadow -5,-3 with
                // margin 0 gives 5,3.
                case LegendBoxPosition.Manual:
                    {
                        x = margin;
                        y = margin;
                        if (isShadowVisible)
                        {
                            if (shadow.m_offset.m_iX < 0)
                            {
                                x -= shadow.m_offset.m_iX;
                            }
                            if (shadow.m_offset.m_iY < 0)
                            {
                                y -= shadow.m_offset.m_iY;
                            }
                        }
                    }
                    break;
                case LegendBoxPosition.TopLeft:
                    {
                        x = margin;
                        y = margin;
                        if (isShadowVisible)
                        {
                            if (shadow.m_offset.m_iX < 0)
                            {
                                x -= shadow.m_offset.m_iX;
                            }
                            if (shadow.m_offset.m_iY < 0)
                            {
                                y -= shadow.m_offset.m_iY;
                            }
                        }
                    }
                    break;
                case LegendBoxPosition.TopCenter:
                    {
                        // Centered horizontally: chart 800 and box 150 give 400 - 75 = 325. A
                        // shadow to the right shifts the box left by its offset, and a shadow
                        // above pushes it down.
                        x = (chartWidth / 2) - (boxWidth / 2);
                        y = margin;
                        if (isShadowVisible)
                        {
                            if (0 < shadow.m_offset.m_iX)
                            {
                                x -= shadow.m_offset.m_iX;
                            }
                            if (shadow.m_offset.m_iY < 0)
                            {
                                y -= shadow.m_offset.m_iY;
                            }
                        }
                    }
                    break;
                case LegendBoxPosition.TopRight:
                    {
                        // At the right edge, x is chart width minus box width minus margin (800 -
                        // 150 = 650), less a positive shadow X offset.
                        x = chartWidth - boxWidth - margin;
                        y = margin;
                        if (isShadowVisible)
                        {
                            if (0 < shadow.m_offset.m_iX)
                            {
                                x -= shadow.m_offset.m_iX;
                            }
                            if (shadow.m_offset.m_iY < 0)
                            {
                                y -= shadow.m_offset.m_iY;
                            }
                        }
                    }
                    break;
                case LegendBoxPosition.BottomLeft:
                    {
                        x = margin;
                        // At the bottom edge, y is chart height minus box height minus margin,
                        // less a positive shadow Y offset.
                        y = chartHeight - boxHeight - margin;
                        if (isShadowVisible)
                        {
                            if (shadow.m_offset.m_iX < 0)
                            {
                                x -= shadow.m_offset.m_iX;
                            }
                            if (0 < shadow.m_offset.m_iY)
                            {
                                y -= shadow.m_offset.m_iY;
                            }
                        }
                    }
                    break;
                case LegendBoxPosition.BottomCenter:
                    {
                        x = chartWidth / 2 - boxWidth / 2;
                        y = chartHeight - boxHeight - margin;
                        if (isShadowVisible)
                        {
                            if (0 < shadow.m_offset.m_iX)
                            {
                                x -= shadow.m_offset.m_iX;
                            }
                            if (0 < shadow.m_offset.m_iY)
                            {
                                y -= shadow.m_offset.m_iY;
                            }
                        }
                    }
                    break;
                case LegendBoxPosition.BottomRight:
                    {
                        x = chartWidth - boxWidth - margin;
                        y = chartHeight - boxHeight - margin;
                        if (isShadowVisible)
                        {
                            if (0 < shadow.m_offset.m_iX)
                            {
                                x -= shadow.m_offset.m_iX;
                            }
                            if (0 < shadow.m_offset.m_iY)
                            {
                                y -= shadow.m_offset.m_iY;
                            }
                        }
                    }
                    break;
                case LegendBoxPosition.LeftCenter:
                    {
                        x = margin;
                        // Side-centered boxes are centered vertically (chart 600 and box 100 give
                        // 250), and only the horizontal shadow offset is corrected.
                        y = chartHeight / 2 - boxHeight / 2;
                        if (isShadowVisible)
                        {
                            if (shadow.m_offset.m_iX < 0)
                            {
                                x -= shadow.m_offset.m_iX;
                            }
                        }
                    }
                    break;
                case LegendBoxPosition.RightCenter:
                    {
                        x = chartWidth - boxWidth - margin;
                        y = chartHeight / 2 - boxHeight / 2;
                        if (isShadowVisible)
                        {
                            if (0 < shadow.m_offset.m_iX)
                            {
                                x -= shadow.m_offset.m_iX;
                            }
                        }
                    }
                    break;
                case LegendBoxPosition.GraphTopLeft:
                    {
                        if (!(view is ViewXY))
                        {
                            // Graph positions sit 4 pixels inside the view's margins. With
                            // auto-sized margins the box moves into the margin above the graph by
                            // its height plus 8: top margin 60 and box 40 give y = 64, then 64 -
                            // 48 = 16.
                            x = view.m_iMarginLeft + 4;
                            y = view.m_iMarginTop + 4;
                            // adjust if autosizemargins is used
                            if (view.m_bAutoSizeMargins)
                            {
                                x -= 4;
                                y -= boxHeight + 8;
                            }
                        }
                    }
                    break;
                case LegendBoxPosition.GraphTopCenter:
                    {
                        if (!(view is ViewXY))
                        {
                            // Centered over the graph area: left margin plus half the width
                            // between the margins, minus half the box. Margins 50 and 30, chart
                            // 800, box 120: 50 + 360 - 60 = 350.
                            x = view.m_iMarginLeft + (chartWidth - view.m_iMarginLeft - view.m_iMarginRight) / 2 - boxWidth / 2;
                            y = view.m_iMarginTop + 4;
                            // adjust if autosizemargins is used
                            if (view.m_bAutoSizeMargins)
                            {
                                y -= boxHeight + 8;
                            }
                        }
                    }
                    break;
                case LegendBoxPosition.GraphTopRight:
                    {
                        if (!(view is ViewXY))
                        {
                            x = chartWidth - view.m_iMarginRight - boxWidth - 4;
                            y = view.m_iMarginTop + 4;
                            // adjust if autosizemargins is used
                            if (view.m_bAutoSizeMargins)
                            {
                                x += 4;
                                y -= boxHeight + 8;
                            }
                        }
                    }
                    break;
                case LegendBoxPosition.GraphLeftMarginCenter:
                    {
                        if (!(view is ViewXY))
                        {
                            x = view.m_iMarginLeft + 4;
                            y = view.m_iMarginTop + (chartHeight - view.m_iMarginTop - view.m_iMarginBottom) / 2 - boxHeight / 2;
                            // adjust if autosizemargins is used
                            if (view.m_bAutoSizeMargins)
                            {
                                // With auto-sized margins, a left-margin box sits 4 pixels from
                                // the chart's left edge.
                                x = 4;
                            }
                        }
                    }
                    break;
                case LegendBoxPosition.GraphRightMarginCenter:
                    {
                        if (!(view is ViewXY))
                        {
                            x = chartWidth - view.m_iMarginRight - boxWidth - 4;
                            y = view.m_iMarginTop + (chartHeight - view.m_iMarginTop - view.m_iMarginBottom) / 2 - boxHeight / 2;
                            // adjust if autosizemargins is used
                            if (view.m_bAutoSizeMargins)
                            {
                                // With auto-sized margins, a right-margin box moves past the
                                // graph's right edge into the margin, so x becomes chart width
                                // minus right margin.
                                x += boxWidth + 4;
                            }
                        }
                    }
                    break;
                case LegendBoxPosition.GraphBottomLeft:
                    {
                        if (!(view is ViewXY))
                        {
                            x = view.m_iMarginLeft + 4;
                            // Bottom graph positions end 4 pixels above the bottom margin.
                            // Auto-sized margins move the box down by its height plus 8, below the
                            // graph.
                            y = chartHeight - view.m_iMarginBottom - boxHeight - 4;
                            // adjust if autosizemargins is used
                            if (view.m_bAutoSizeMargins)
                            {
                                x -= 4;
                                y += boxHeight + 8;
                            }
                        }
                    }
                    break;
                case LegendBoxPosition.GraphBottomCenter:
                    {
                        if (!(view is ViewXY))
                        {
                            x = view.m_iMarginLeft + (chartWidth - view.m_iMarginLeft - view.m_iMarginRight) / 2 - boxWidth / 2;
                            y = chartHeight - view.m_iMarginBottom - boxHeight - 4;
                            // adjust if autosizemargins is used
                            if (view.m_bAutoSizeMargins)
                            {
                                y += boxHeight + 8;
                            }
                        }
                    }
                    break;
                case LegendBoxPosition.GraphBottomRight:
                    {
                        if (!(view is ViewXY))
                        {
                            x = chartWidth - view.m_iMarginRight - boxWidth - 4;
                            y = chartHeight - view.m_iMarginBottom - boxHeight - 4;
                            // adjust if autosizemargins is used
                            if (view.m_bAutoSizeMargins)
                            {
                                x += 4;
                                y += boxHeight + 8;
                            }
                        }
                    }
                    break;
            }
            // The offsets apply to every position, including the graph cases left at 0,0 for a
            // ViewXY.
            x += offsetX;
            y += offsetY;
            return new PointInt(x, y);
        }

        /// <summary>
        /// Computes the full width of one intensity item from a running x that starts at the gap,
        /// and raises maxTitleArea when the item is wider. The pieces are checkbox room, the title
        /// (its height when sideways, its width when above), the scale length, label halves or the
        /// widest label, and the units text. titleSize is only read.
        /// </summary>
        internal static void ComputeIntensitySeriesTitleArea(LegendBoxBase lb, LegendBoxSurfaces intensityScale, bool noOtherSeries, int gap, LightningChart.IndicationDelegates indication, ref float maxTitleArea, object intensitySeries, ValueRangePalette palette, string strUnits, ref RectangleRD titleSize)
        {
            int x = gap;
            SharedFont valueFont = lb.m_valueFont;
            SharedFont unitsFont = lb.m_unitsFont;
            int paletteLength = 0;
            bool isHorizontal = lb.m_layout == LegendBoxLayout.Horizontal || lb.m_layout == LegendBoxLayout.HorizontalRowSpan;
            // The scale length lies along the row in horizontal layouts (first dimension) and
            // along the item in vertical ones (second). A hidden or absent scale counts as 0.
            if (intensityScale != null && intensityScale.m_bVisible)
            {
                if (isHorizontal)
                {
                    paletteLength = intensityScale.m_iScaleSizeDim1;
                }
                else
                {
                    paletteLength = intensityScale.m_iScaleSizeDim2;
                }
            }
            int minLabelWidth = 0;
            int lastLabelWidth = 0;
            int maxLabelWidth = 0;
            bool hasLabels = false;
            // Labels are measured only for a visible scale. Otherwise hasLabels stays false and
            // the label widths stay 0.
            if (intensityScale.m_bVisible)
            {
                hasLabels = ComputePaletteLabelArea(indication, intensitySeries, palette, valueFont, ref minLabelWidth, ref lastLabelWidth, ref maxLabelWidth);
            }
            string axisTitle = strUnits;
            int unitsWidth = 0;
            // The units width counts only when the scale is visible and the units text is not
            // empty.
            if (intensityScale != null && intensityScale.m_bVisible && !string.IsNullOrEmpty(axisTitle))
            {
                RectangleRD labelSize = indication(axisTitle, unitsFont);
                unitsWidth = (int)labelSize.Width;
            }
            if (intensityScale != null && intensityScale.m_bVisible && intensityScale.m_surfaceScaleTitlePosition == SurfaceLegendBoxTitlePosition.Left)
            {
                // title is turned sideways
                if (isHorizontal)
                {
                    // Sideways title, horizontal: gap, checkbox and gap, title height, gap, scale,
                    // gap, label halves and gap, units, gap. With gap 4, no checkbox, title 14,
                    // scale 100, labels 20 and 30, units 16: 4 + 14 + 108 + 29 + 16 + 4 = 175.
                    if (lb.m_bShowCheckboxes) x += lb.m_iLegendBoxCheckBoxSize + gap;
                    x += (int)titleSize.Height;
                    x += gap + paletteLength + gap;
                    if (hasLabels) x += minLabelWidth / 2 + lastLabelWidth / 2 + gap;
                    x += unitsWidth;
                }
                else
                {
                    // Sideways title, vertical: when labels exist, the scale is followed by the
                    // wider of the widest label and the units. Surface rendering adds two more
                    // gaps.
                    if (lb.m_bShowCheckboxes) x += lb.m_iLegendBoxCheckBoxSize + gap;
                    x += (int)titleSize.Height + gap;
                    x += paletteLength + gap;
                    if (hasLabels)
                    {
                        if (unitsWidth < maxLabelWidth)
                            x += maxLabelWidth;
                        else
                            x += unitsWidth;
                        x += gap;
                    }
                    if (lb.RenderAsSurface()) x += gap * 2;
                }
                x += gap;
            }
            else
            {
                if (isHorizontal)
                {
                    // Title above: horizontal layouts lead with the larger of the checkbox and
                    // half the minimum label, plus a gap. Vertical layouts lead with checkbox room
                    // only.
                    if (lb.m_bShowCheckboxes)
                    {
                        if (minLabelWidth / 2 < lb.m_iLegendBoxCheckBoxSize)
                            x += lb.m_iLegendBoxCheckBoxSize + gap;
                        else
                            x += minLabelWidth / 2 + gap;
                    }
                    else
                    {
                        x += minLabelWidth / 2 + gap;
                    }
                }
                else if (lb.m_bShowCheckboxes)
                {
                    x += lb.m_iLegendBoxCheckBoxSize + gap;
                }
                // When the title is narrower than the scale, the scale and its labels or units set
                // the width. Otherwise, with a scale, the wider of the title and the scale band
                // wins; with no scale, the title width is used.
                if (titleSize.Width < paletteLength)
                {
                    if (hasLabels)
                    {
                        x += paletteLength;
                        if (isHorizontal)
                            x += lastLabelWidth / 2 + gap + unitsWidth;
                        else if (unitsWidth < maxLabelWidth)
                            x += maxLabelWidth;
                        else
                            x += unitsWidth;
                    }
                    else if (isHorizontal)
                    {
                        x += paletteLength + gap + unitsWidth;
                    }
                    else if (paletteLength < unitsWidth)
                    {
                        x += unitsWidth;
                    }
                    else
                    {
                        x += paletteLength;
                    }
                }
                else if (0 < paletteLength)
                {
                    if (hasLabels)
                    {
                        int scaleWidth = paletteLength + gap;
                        if (isHorizontal)
                            scaleWidth += lastLabelWidth / 2 + unitsWidth;
                        else if (unitsWidth < maxLabelWidth)
                            scaleWidth += maxLabelWidth;
                        else
                            scaleWidth += unitsWidth;
                        // Horizontal, gap 4, scale 100, last label 30, units 16: the band is 104 +
                        // 15 + 16 = 135, so a 150-pixel title sets the width to 150.
                        if (scaleWidth < titleSize.Width)
                            x += (int)titleSize.Width;
                        else
                            x += scaleWidth;
                    }
                    else
                    {
                        x += (int)titleSize.Width;
                    }
                }
                else
                {
                    x += (int)titleSize.Width;
                }
                // Vertical boxes that also list other series reserve icon room.
                if (!isHorizontal && lb.m_bShowIcons && !noOtherSeries) x += lb.m_iLegendBoxIconSize + gap;
                x += gap;
            }
            // The caller's maximum is only raised, never lowered, by this call.
            if (maxTitleArea < x) maxTitleArea = x;
        }
        /// <summary>
        /// Measures palette labels in the value font and returns whether the palette has any
        /// labels. minLabelWidth is set when the minimum label shows, and lastLabelWidth when the
        /// last step's label shows. maxLabelWidth is raised by both and by each shown inner step
        /// label. When labels are absent, the outputs keep their incoming values.
        /// </summary>
        internal static bool ComputePaletteLabelArea(LightningChart.IndicationDelegates indication, object intensitySeries, ValueRangePalette palette, SharedFont valueFont, ref int minLabelWidth, ref int lastLabelWidth, ref int maxLabelWidth)
        {
            bool hasLabels = ComputePaletteLabels(palette);
            if (hasLabels && palette != null && 0 < palette.m_listSortedSteps.Count)
            {
                int steps = palette.m_listSortedSteps.Count;
                if (palette.m_bShowMinValueLegendLabel)
                {
                    minLabelWidth = (int)indication(FormatPaletteLabel(intensitySeries, palette, -1), valueFont).Width;
                }
                if (palette.m_listSortedSteps[steps - 1].m_bShowLegendLabel)
                {
                    lastLabelWidth = (int)indication(FormatPaletteLabel(intensitySeries, palette, steps - 1), valueFont).Width;
                }
                if (maxLabelWidth < minLabelWidth) maxLabelWidth = minLabelWidth;
                if (maxLabelWidth < lastLabelWidth) maxLabelWidth = lastLabelWidth;
                for (int index = 0; index < steps - 1; index++)
                {
                    if (palette.m_listSortedSteps[index].m_bShowLegendLabel)
                    {
                        int labelWidth = (int)indication(FormatPaletteLabel(intensitySeries, palette, index), valueFont).Width;
                        if (maxLabelWidth < labelWidth) maxLabelWidth = labelWidth;
                    }
                }
            }
            return hasLabels;
        }
        /// <summary>
        /// True when a non-null palette shows its minimum label or any sorted step shows its label;
        /// the final OR counts the minimum flag even with no steps. Minimum hidden with steps
        /// false, true gives true; a null palette gives false.
        /// </summary>
        internal static bool ComputePaletteLabels(ValueRangePalette palette)
        {
            bool hasLabels = false;
            if (palette != null)
            {
                int steps = palette.m_listSortedSteps.Count;
                hasLabels = palette.m_bShowMinValueLegendLabel && 0 < steps;
                for (int index = 0; index < steps; index++)
                {
                    if (palette.m_listSortedSteps[index].m_bShowLegendLabel)
                    {
                        hasLabels = true;
                        break;
                    }
                }
                hasLabels = hasLabels | palette.m_bShowMinValueLegendLabel;
            }
            return hasLabels;
        }
        /// <summary>
        /// Produces the text of one palette label: a negative stepIndex stands for the palette
        /// minimum, any other index for that step's maximum. A custom label is used first.
        /// Otherwise surface series format through their Z axis, and other objects through their
        /// value type and legend value format.
        /// </summary>
        internal static string FormatPaletteLabel(object intensitySeries, ValueRangePalette palette, int stepIndex)
        {
            string text = palette.GetCustomLabelsString(stepIndex < 0 ? palette.m_dMinValue : palette.m_listSortedSteps[stepIndex].m_dMaxValue);
            if (!string.IsNullOrEmpty(text)) return text;
            try
            {
                // when paletteLabel shouldn't be shown, skip creating it
                if (!palette.m_bShowMinValueLegendLabel && stepIndex < 0)
                {
                    // A hidden minimum label without custom text gives null.
                    // ComputeIntensitySeriesItemSize tests for that before it measures.
                    return null;
                }

                double v1 = stepIndex < 0 ? palette.m_dMinValue : palette.m_listSortedSteps[stepIndex].m_dMaxValue;
                if (intensitySeries is SurfaceSeries3DBase)
                {
                    // Surface series use the Z axis label formatter first and fall back to the
                    // axis time and number formats when that gives an empty result.
                    AxisBase axisBase = (intensitySeries as SurfaceSeries3DBase).m_axisZ;
                    text = axisBase.FormatValueLabel(v1);

                    // try format label
                    if (text == null || text.Length == 0)
                    {
                        text = axisBase.FormatAxisValue(v1, axisBase.m_strLabelsTimeFormat, axisBase.m_strLabelsNumberFormat, true);
                    }
                }
                else
                {
                    // These defaults apply to objects that carry no value type. A polar series
                    // replaces only the format and stays numeric.
                    AxisValueType valueType = AxisValueType.Number;
                    string formatStr = "10.2-";
                    if (intensitySeries is IntensitySeriesBase)
                    {
                        IntensitySeriesBase isb = intensitySeries as IntensitySeriesBase;
                        valueType = isb.m_valueType;
                        formatStr = isb.m_strLegendBoxValuesFormat;
                    }
                    else if (intensitySeries is PersistentSeriesRenderingIntensityLayer)
                    {
                        PersistentSeriesRenderingIntensityLayer isb = intensitySeries as PersistentSeriesRenderingIntensityLayer;
                        valueType = isb.m_valueType;
                        formatStr = isb.m_strLegendBoxValuesFormat;
                    }
                    else if (intensitySeries is PointLineSeriesPolar)
                    {
                        formatStr = (intensitySeries as PointLineSeriesPolar).m_strLegendBoxValuesFormat;
                    }
                    switch (valueType)
                    {
                        case AxisValueType.Number:
                            text = v1.ToString(formatStr);
                            break;
                        case AxisValueType.DateTime:
                        case AxisValueType.Time:
                            {
                                // Time values are seconds; a negative value gets a leading minus
                                // and is formatted as its absolute value. 90 seconds becomes a
                                // DateTime of 00:01:30 on the first day of year 1 before
                                // formatting.
                                if (v1 < 0)
                                {
                                    text = "-";
                                    v1 = -v1;
                                }
                                TimeSpan t = TimeSpan.FromSeconds(v1);
                                DateTime dt = new DateTime(t.Ticks);
                                // A format string one character long or shorter falls back to
                                // DateTime.ToString().
                                if (1 < formatStr.Length)
                                {
                                    text += dt.ToString(formatStr);
                                }
                                else
                                {
                                    text += dt.ToString();
                                }
                            }
                            break;
                        case AxisValueType.MapCoordsDegrees:
                        case AxisValueType.MapCoordsDegNESW:
                        case AxisValueType.MapCoordsDegMinSecNESW:
                        case AxisValueType.MapCoordsDegPadMinSecNESW:
                            // Map coordinate types go to the axis label formatter for the Y
                            // dimension. Any other value type keeps the custom-label result, which
                            // was null or empty.
                            text = AxisBase.FormatLabelText(v1, formatStr, AxisDimension.Y, 1E-300, valueType);
                            break;
                        default:
                            break;
                    }
                }
            }
            catch (Exception)
            {
                // Any exception while formatting yields this fixed text instead, so measurement
                // and layout carry on.
                text = "Err P";
            }
            return text;
        }
        internal static void ComputeLegendBoxPosition(LightningChart main, LegendBoxBase legendBox, int itemWidth, int columns,
            int itemHeight, int rows, out int positionX, out int positionY,
            out int boxWidth, out int boxHeight, int spacing)
        {
            // Sizes and places a box from a known item size and item counts. It handles drag and
            // resize state the same way as ComputeLegendBoxSize. It decides on a fresh position
            // from the chart object's own previous-size fields, which it also updates.
            if (legendBox.m_interactionState == UserInteractiveObject.InteractionState.Drag)
            {
                // manual movement
                legendBox.CalculatePositionManually(LegendBoxPosition.Manual);
            }
            else if (legendBox.m_bAllowMouseResize && legendBox.m_interactionState == UserInteractiveObject.InteractionState.Resize)
            {
                if (legendBox.m_bAutoSize)
                {
                    // if not after manual resize, then disable
                    legendBox.m_bAutoSize = false;
                    legendBox.UpdateAutoSize();
                    if (legendBox.m_layout == LegendBoxLayout.HorizontalRowSpan)
                    {
                        legendBox.m_layout = LegendBoxLayout.Horizontal;
                    }
                    else if (legendBox.m_layout == LegendBoxLayout.VerticalColumnSpan)
                    {
                        legendBox.m_layout = LegendBoxLayout.Vertical;
                    }
                }
            }
            PointInt position;
            // auto size the box
            if (legendBox.m_bAutoSize)
            {
                // Auto size covers the items plus spacing on both sides, with 8 taken off the
                // height. Item 20, 3 rows, spacing 6: 60 + 12 - 8 = 64. Width 100 with 2 columns:
                // 212.
                boxHeight = itemHeight * rows + 2 * spacing - 8;
                boxWidth = itemWidth * columns + 2 * spacing;
                legendBox.m_bSizeCalculatedHeight = true;
                legendBox.m_bSizeCalculatedWidth = true;
            }
            else
            {
                int currentHeight;
                // Manual height is taken from the item layout only once; after that the box keeps
                // m_iHeight.
                if (!legendBox.m_bSizeCalculatedHeight)
                {
                    // height is not calculated
                    boxHeight = itemHeight * rows + 2 * spacing - 8;
                    currentHeight = boxHeight;
                    legendBox.m_bSizeCalculatedHeight = true;
                }
                else
                {
                    currentHeight = legendBox.m_iHeight;
                }
                int currentWidth;
                if (!legendBox.m_bSizeCalculatedWidth)
                {
                    // width is not calculated
                    boxWidth = itemWidth * columns + 2 * spacing;
                    currentWidth = boxWidth;
                    legendBox.m_bSizeCalculatedWidth = true;
                }
                else
                {
                    currentWidth = legendBox.m_iWidth;
                }
                // The content size used for scrolling leaves out the 8-pixel reduction applied to
                // the box height.
                int contentHeight = itemHeight * rows + 2 * spacing;
                int contentWidth = itemWidth * columns + 2 * spacing;
                // scroll bars
                int hsbh = 0;
                int vsbw = 0;
                // get scroll bar size if any of them exist
                switch (legendBox.m_scrollBarVisibility)
                {
                    case LegendBoxBase.LegendBoxScrollBarVisibility.Both:
                        hsbh = (int)(legendBox.m_horizontalScrollBar.m_size.m_dHeight + 2 * legendBox.m_horizontalScrollBar.m_border.m_dWidth);
                        vsbw = (int)(legendBox.m_verticalScrollBar.m_size.m_dWidth + 2 * legendBox.m_verticalScrollBar.m_border.m_dWidth);
                        break;
                    case LegendBoxBase.LegendBoxScrollBarVisibility.Horizontal:
                        hsbh = (int)(legendBox.m_horizontalScrollBar.m_size.m_dHeight + 2 * legendBox.m_horizontalScrollBar.m_border.m_dWidth);
                        break;
                    case LegendBoxBase.LegendBoxScrollBarVisibility.Vertical:
                        vsbw = (int)(legendBox.m_verticalScrollBar.m_size.m_dWidth + 2 * legendBox.m_verticalScrollBar.m_border.m_dWidth);
                        break;
                    case LegendBoxBase.LegendBoxScrollBarVisibility.None:
                    default:
                        break;
                }
                // determine the height
                if ((contentHeight - legendBox.m_iBorderWidth * 2) > (currentHeight - ((2 * legendBox.m_iBorderWidth) + hsbh)))
                {
                    legendBox.m_verticalScrollBar.m_dMaximum = (ulong)(contentHeight - legendBox.m_iBorderWidth * 2 - 1);
                    legendBox.m_verticalScrollBar.m_dLargeChange = (ulong)(currentHeight - ((2 * legendBox.m_iBorderWidth) + hsbh));
                }
                else
                {
                    legendBox.m_verticalScrollBar.m_dValue = 0;
                    legendBox.m_verticalScrollBar.m_dLargeChange = legendBox.m_verticalScrollBar.m_dMaximum + 1;
                }
                // determine the width
                if ((contentWidth - legendBox.m_iBorderWidth * 2) > (currentWidth - ((2 * legendBox.m_iBorderWidth) + vsbw)))
                {
                    legendBox.m_horizontalScrollBar.m_dMaximum = (ulong)(contentWidth - legendBox.m_iBorderWidth * 2 - 1);
                    legendBox.m_horizontalScrollBar.m_dLargeChange = (ulong)(currentWidth - ((2 * legendBox.m_iBorderWidth) + vsbw));
                }
                else
                {
                    legendBox.m_horizontalScrollBar.m_dValue = 0;
                    legendBox.m_horizontalScrollBar.m_dLargeChange = legendBox.m_horizontalScrollBar.m_dMaximum + 1;
                }
                // determine the size when both determined
                boxHeight = currentHeight;
                boxWidth = currentWidth;
            }
            // set the size
            legendBox.m_iHeight = boxHeight;
            legendBox.m_iWidth = boxWidth;
            // position
            if ((main.m_dChartPreviousHeight != main.Height) || main.m_dChartPreviousWidth != main.Width)
            {
                if (legendBox.m_bPositionLocked)
                {
                    positionX = legendBox.m_iPositionX;
                    positionY = legendBox.m_iPositionY;
                }
                else
                {
                    ViewBase ownerView = legendBox.m_owner as ViewBase;
                    // With auto-sized margins, the view receives the box size plus 8 in each
                    // direction before the box is placed.
                    if (ownerView.m_bAutoSizeMargins)
                    {
                        int legendBoxWidth = boxWidth + 8;
                        int legendBoxHeight = boxHeight + 8;
                        ownerView.SetAutoMargins(legendBoxWidth, legendBoxHeight, legendBox);
                    }
                    // Unlike the XY path, this call passes the box's stored offset and the render
                    // engine size.
                    position = ComputeLegendBoxPosition(
                        legendBox.m_position,
                        legendBox.m_owner as ViewBase,
                        legendBox.m_offset.m_iX,
                        legendBox.m_offset.m_iY,
                        0,
                        legendBox.m_shadow,
                        boxWidth, boxHeight, main.m_renderEngineWidth, main.m_renderEngineHeight);
                    positionX = position.X;
                    positionY = position.Y;
                }
                main.m_dChartPreviousHeight = main.Height;
                main.m_dChartPreviousWidth = main.Width;
            }
            else if (legendBox.m_bPositionLocked)
            {
                // manual move
                if (legendBox.m_interactionState == UserInteractiveObject.InteractionState.Drag)
                {
                    // Dragging a locked box places it at its pre-mouse-down offset plus the drag
                    // delta and increments the chart's drag counter.
                    position = new PointInt(legendBox.m_iBeforeMouseDownOffsetX + legendBox.m_iDragDeltaX, legendBox.m_iBeforeMouseDownOffsetY + legendBox.m_iDragDeltaY);
                    main.m_iResultsDragCount++;
                    positionX = position.X;
                    positionY = position.Y;
                }
                else
                {
                    positionX = legendBox.m_iPositionX;
                    positionY = legendBox.m_iPositionY;
                }
                // The offset is set to the locked position, so both agree after this call.
                legendBox.m_offset.X = positionX;
                legendBox.m_offset.Y = positionY;
            }
            else
            {
                // With an unchanged size and an unlocked position, margins and position are
                // recomputed on each call.
                ViewBase ownerView = legendBox.m_owner as ViewBase;
                if (ownerView.m_bAutoSizeMargins)
                {
                    int legendBoxWidth = boxWidth + 8;
                    int legendBoxHeight = boxHeight + 8;
                    ownerView.SetAutoMargins(legendBoxWidth, legendBoxHeight, legendBox);
                }
                position = ComputeLegendBoxPosition(
                            legendBox.m_position,
                            legendBox.m_owner as ViewBase,
                            legendBox.m_offset.m_iX,
                            legendBox.m_offset.m_iY,
                            0,
                            legendBox.m_shadow,
                            boxWidth, boxHeight, main.m_renderEngineWidth, main.m_renderEngineHeight);
                positionX = position.X;
                positionY = position.Y;
            }
            legendBox.m_iPositionX = positionX;
            legendBox.m_iPositionY = positionY;
            // A size that differs from the last mode size resets the box's own mode sizes, then
            // records the new size.
            if (boxWidth != legendBox.m_iModeWidth || boxHeight != legendBox.m_iModeHeight)
            {
                legendBox.ResetModeSizes();
                legendBox.m_iModeWidth = boxWidth;
                legendBox.m_iModeHeight = boxHeight;
            }
        }
    }
}
