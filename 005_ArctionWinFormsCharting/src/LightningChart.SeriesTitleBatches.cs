/*
 * Builds and draws the text labels (titles) of every series in the XY view, walking each Y axis
 * and the visible series attached to it. For each visible series it works out one of several
 * placement modes: user-dragged, locked at a data position, automatic, fixed alignment inside the
 * axis segment, or DEFAULT for polygon and band titles left to another placement mode. It then
 * computes a pixel location and a text draw item. Titles that are drawn here go into three lists
 * (in front, in front clipped per Y segment, and margin-clipped), and each non-empty list is
 * rendered after the loop. Auto-placed titles, and the titles of hidden series, are not drawn;
 * they are handed to the view's auto label locator instead. Anchor, location and target-list
 * variables are declared once for the whole walk, so they keep their last assignment from one
 * series to the next.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using Arction.RenderingEngine;
using Arction.RenderingDefinitions;
using System.Collections.Generic;
using Arction.Localization;
using Arction.WinForms.Charting.Views.ViewXY;
using Arction.WinForms.Charting.SeriesXY;
using Arction.WinForms.Charting.Axes;
using Arction.Licensing;
using System.Linq;
using Arction.WinForms.Charting.Titles;
using Arction.DirectX;
using Arction.RenderingEngine11;

namespace Arction.WinForms.Charting
{
    /// <summary>
    /// Chart control.
    /// </summary>
    public sealed partial class LightningChart : UserControl, IChartNode, IChartNodeInt, IDisposable
    {
        /// <summary>
        /// Runs one pass over all Y axes. Each series title is classified by series type and
        /// placement mode, its draw position and bounds are computed, and it is either queued for
        /// drawing or registered with the auto label locator. The queued lists are rendered at the
        /// end, in the order in-front, per-segment clipped, then margin-clipped.
        /// </summary>
        private void DoTransformDataToPixelCoordinates()
        {
            // Working coordinates for the fixed-alignment (XY_TITLE) case; each branch that uses
            // them assigns both before building a location.
            float x, y;

            // These anchors are not reset per series, so a branch that does not assign them passes
            // the previous series' anchors on to its draw item.
            Alignment anchorVertical = Alignment.Center;
            Alignment anchorHorizontal = Alignment.Center;

            Arction.RenderingDefinitions.PointFloat location = new Arction.RenderingDefinitions.PointFloat(0, 0);
            // Three target lists: in-front items are drawn with the current clip, LimitY items are
            // drawn one by one clipped to their own Y segment, and Below items are drawn clipped
            // to the view's margins clip rectangle.
            List<BatchTextDrawItem> seriesTitleDrawItemsInFront = new List<BatchTextDrawItem>();
            List<BatchTextDrawItem> seriesTitleDrawItemsBelow = new List<BatchTextDrawItem>();
            List<BatchTextDrawItem> seriesTitleDrawItemsInFrontLimitY = new List<BatchTextDrawItem>();
            // Points at whichever of the three lists the current series' title goes into; the
            // polygon and band branches do not reassign it.
            List<BatchTextDrawItem> listSeriesTitleDrawItems = seriesTitleDrawItemsInFront;

            // With no Y axes at all nothing is queued, so the three draw steps at the end are
            // skipped because every list is empty.
            if (m_viewXY.m_listYAxes != null)
            {
                IList<AxisY> listAxes = m_viewXY.m_listYAxes;
                foreach (AxisY axis in listAxes ?? Enumerable.Empty<AxisY>())
                {
                    // Only the series bound to this axis are visited here, so a series is handled
                    // once per axis that returns it.
                    IList<SeriesBaseXY> listSeries = m_viewXY.GetSeriesOfAxisY(axis);

                    float yTop, yHeight;
                    // The segment's top and height (in pixels) drive vertical alignment,
                    // constant-line placement, locked-position conversion and the per-segment
                    // clip.
                    axis.GetGraphSegmentTopAndHeight(out yTop, out yHeight);

                    foreach (SeriesBaseXY series in listSeries)
                    {
                        BorderedFilledTitle title = null;

                        // Passed to DrawTitleShape; stays true unless a fixed-alignment or
                        // constant-line title sets it from the title's own limit-inside-margins
                        // flag.
                        bool yLimitToGraphBounds = true;

                        if (series.m_bVisible)
                        {
                            // Axis placement rules must exist before the index checks below; if
                            // setting them fails they are attached instead.
                            if (!series.SetAxesPlacementRules(m_viewXY))
                                series.AttachAxesPlacementRules(m_viewXY);

                            // internal error
                            if (!m_viewXY.ContainsSeriesIndexRulesFirst(series))
                                throw new ChartException(this, MessageType.InvalidAxisIndexForSeries,
                                    Loc.AXIS_TITLE_NULL, false);
                            // Both checks throw a ChartException with a different localized
                            // message, so a visible series must be known to both rule sets before
                            // any title work is done.
                            if (!m_viewXY.ContainsSeriesIndexRulesSecond(series))
                                throw new ChartException(this, MessageType.InvalidAxisIndexForSeries,
                                    Loc.SERIESTITLE_AXIS_INDICES_NULL, false);

                            // Set for polygon and band series; such titles get bounds and locator
                            // registration below but are never queued for drawing in this method.
                            bool bSeriesIsPolygon = false;
                            // Stays DEFAULT only when no branch below picks a mode; with DEFAULT
                            // the title is drawn at the carried-over location and anchors.
                            TitlePlacementType titlePlacementType = TitlePlacementType.DEFAULT;

                            // !!! series title !!!
                            if (series is PointLineSeriesBase || // covers line and scatter series
                                 series is BarSeries ||
                                 series is StockSeries ||
                                 series is IntensitySeriesBase ||
                                 series is LineCollection ||
                                 series is BlockSeriesBase)
                            {
                                SeriesTitle title1 = null;
                                if (series is PointLineSeriesBase)
                                {
                                    title1 = (series as PointLineSeriesBase).m_title;
                                }
                                else if (series is BarSeries)
                                {
                                    title1 = (series as BarSeries).m_title;
                                }
                                else if (series is StockSeries)
                                {
                                    title1 = (series as StockSeries).m_title;
                                }
                                else if (series is IntensitySeriesBase)
                                {
                                    title1 = (series as IntensitySeriesBase).m_title;
                                }
                                else if (series is LineCollection)
                                {
                                    title1 = (series as LineCollection).m_title;
                                }
                                else if (series is BlockSeriesBase)
                                {
                                    title1 = (series as BlockSeriesBase).m_title;
                                }

                                // The target list is chosen before the visibility check: a series
                                // limited to its stack segment goes to the per-segment list, a
                                // title limited inside the graph margins goes to the
                                // margin-clipped list, and any other title is drawn in front.
                                if (series.m_bLimitYToStackSegment)
                                    listSeriesTitleDrawItems = seriesTitleDrawItemsInFrontLimitY;
                                else if (title1.m_bLimitInsideGraphMargins)
                                    listSeriesTitleDrawItems = seriesTitleDrawItemsBelow;
                                else
                                    listSeriesTitleDrawItems = seriesTitleDrawItemsInFront;

                                // A hidden title is never drawn, but with series-title auto
                                // placement enabled, line/scatter, line-collection and block
                                // series still get location tracking so the locator keeps
                                // following them.
                                if (!title1.m_bVisible)
                                {
                                    // With auto placement disabled, a hidden title is simply
                                    // skipped.
                                    if (!m_viewXY.m_autoLabelLocator.m_bEnableSeriesTitleAutoPlacement)
                                        continue;

                                    if (series is PointLineSeriesBase)
                                    {
                                        m_viewXY.m_autoLabelLocator.AddLabelLocationTrackingForSeriesTitle_UST((series as PointLineSeriesBase));
                                        continue;
                                    }
                                    else if (series is LineCollection)
                                    {
                                        m_viewXY.m_autoLabelLocator.AddLabelLocationTrackingForSeriesTitle_UST((series as LineCollection));
                                        continue;
                                    }
                                    else if (series is BlockSeriesBase)
                                    {
                                        m_viewXY.m_autoLabelLocator.AddLabelLocationTrackingForSeriesTitle_UST((series as BlockSeriesBase));
                                        continue;
                                    }
                                    // Hidden titles of bar, stock and intensity series get no
                                    // tracking.
                                    continue;
                                }

                                title = title1;

                                // Mode choice: a user-movable title is USER_SELECTED; otherwise,
                                // with the locator enabled and the title auto-placed, it is
                                // USER_DEFINED_OFFSET if its position is locked and AUTO_PLACEMENT
                                // if not; in every other case it is XY_TITLE.
                                if (title1.MovableByUser)
                                {
                                    // mouse drag title
                                    titlePlacementType = TitlePlacementType.USER_SELECTED;
                                }
                                else
                                {
                                    // The same decision tree is repeated for polygon,
                                    // constant-line and band titles below.
                                    if (m_viewXY.m_autoLabelLocator.m_bEnableSeriesTitleAutoPlacement)
                                    {
                                        if (title1.m_bAutoPlacement)
                                        {
                                            if (title1.m_bLockAutoPosition)
                                            {
                                                titlePlacementType = TitlePlacementType.USER_DEFINED_OFFSET;
                                            }
                                            else
                                            {
                                                // auto placement
                                                titlePlacementType = TitlePlacementType.AUTO_PLACEMENT;
                                            }
                                        }
                                        else
                                        {
                                            titlePlacementType = TitlePlacementType.XY_TITLE;
                                        }
                                    }
                                    else
                                    {
                                        titlePlacementType = TitlePlacementType.XY_TITLE;
                                    }
                                }

                                // Only fixed-alignment titles compute their location here; the
                                // other modes get theirs later or, for auto placement, from the
                                // locator.
                                if (titlePlacementType == TitlePlacementType.XY_TITLE)
                                {
                                    // An Outer border lies outside the text box, so its width is
                                    // added inward to keep the whole border inside the margins.
                                    bool bOuter = (title1.m_border.m_style == BorderType.Outer);
                                    float borderWidth = (float)title1.m_border.m_dWidth;

                                    yLimitToGraphBounds = title1.m_bLimitInsideGraphMargins;

                                    x = 0;
                                    y = 0;

                                    // Left: with left margin 50 and an outer border of width 2, x
                                    // = 50 + 1 + 2 = 53, anchored Far so the box grows rightward
                                    // from that point.
                                    if (title1.m_enumHorizAlign == AlignmentHorizontal.Left)
                                    {
                                        x = m_viewXY.m_iMarginLeft + 1;
                                        if (bOuter) x += borderWidth;
                                        anchorHorizontal = Alignment.Far; // align border
                                    }
                                    else if (title1.m_enumHorizAlign == AlignmentHorizontal.Center)
                                    {
                                        // Center: midpoint between the left margin and dsuza minus
                                        // the right margin, e.g. (50 + 800 - 30) / 2 = 410.
                                        x = (m_viewXY.m_iMarginLeft + dsuza - m_viewXY.m_iMarginRight) / 2;
                                        anchorHorizontal = Alignment.Center;
                                    }
                                    else
                                    {
                                        // Right: one pixel inside the right margin, moved further
                                        // left by an outer border, and anchored Near so the box
                                        // grows leftward.
                                        x = dsuza - m_viewXY.m_iMarginRight - 1;
                                        if (bOuter) x -= borderWidth;
                                        anchorHorizontal = Alignment.Near; // align border 
                                    }

                                    // Vertical placement is measured within this axis' segment,
                                    // not the whole graph, so stacked segments each get their own
                                    // title row.
                                    if (title1.m_enumVertAlign == AlignmentVertical.Top)
                                    {
                                        y = yTop;
                                        if (bOuter) y += borderWidth;
                                        anchorVertical = Alignment.Far;
                                    }
                                    else if (title1.m_enumVertAlign == AlignmentVertical.Center)
                                    {
                                        // Center: midpoint of the segment, e.g. top 20 and height
                                        // 300 give y = (20 + 20 + 300) / 2 = 170; with the polygon
                                        // and centered-horizontal combination y is left at 0.
                                        if (!(series is PolygonSeries)
                                            || (title1.m_enumHorizAlign != AlignmentHorizontal.Center))
                                            y = (yTop + yTop + yHeight) / 2;
                                        anchorVertical = Alignment.Center;
                                    }
                                    else
                                    {
                                        // Bottom: segment bottom minus any outer border, anchored
                                        // Near so the text sits above that edge.
                                        y = yTop + yHeight;
                                        if (bOuter) y -= borderWidth;
                                        anchorVertical = Alignment.Near; // align border
                                    }

                                    // The title's pixel offset is applied last, after alignment
                                    // and border adjustment.
                                    x += title1.m_offset.m_iX;
                                    y += title1.m_offset.m_iY;

                                    location = new Arction.RenderingDefinitions.PointFloat(x, y);
                                }
                            }
                            else if (series is PolygonSeries)
                            {
                                // Polygon titles never compute an XY location in this branch, and
                                // the flag stops them from being queued for drawing.
                                bSeriesIsPolygon = true;

                                titlePlacementType = TitlePlacementType.DEFAULT;

                                // !!! polygon title !!!
                                PolygonSeriesTitle title1 = (series as PolygonSeries).m_title;
                                // A hidden polygon title is skipped without any locator tracking.
                                if (!title1.m_bVisible)
                                    continue;

                                title = title1;

                                if (title1.MovableByUser)
                                {
                                    // mouse drag title
                                    titlePlacementType = TitlePlacementType.USER_SELECTED;
                                }
                                else
                                {
                                    if (m_viewXY.m_autoLabelLocator.m_bEnableSeriesTitleAutoPlacement)
                                    {
                                        if (title1.m_bAutoPlacement)
                                        {
                                            if (title1.m_bLockAutoPosition)
                                            {
                                                titlePlacementType = TitlePlacementType.USER_DEFINED_OFFSET;
                                            }
                                            else
                                            {
                                                // auto placement
                                                titlePlacementType = TitlePlacementType.AUTO_PLACEMENT;
                                            }
                                        }
                                        else
                                        {
                                            titlePlacementType = TitlePlacementType.XY_TITLE;
                                        }
                                    }
                                    else
                                    {
                                        titlePlacementType = TitlePlacementType.XY_TITLE;
                                    }
                                }
                            }
                            else if (series is ConstantLine)
                            {
                                // !!! constantline title !!!
                                ConstantLine cline = series as ConstantLine;
                                // Constant-line titles follow the same list choice and mode tree
                                // as the series above, but their vertical position comes from the
                                // line's value.
                                SeriesTitle title1 = cline.m_title;
                                if (!title1.m_bVisible)
                                    continue;

                                // Target list: per-segment if the line is limited to its stack
                                // segment, margin-clipped if the title is limited inside the graph
                                // margins, else in front.
                                if (series.m_bLimitYToStackSegment)
                                    listSeriesTitleDrawItems = seriesTitleDrawItemsInFrontLimitY;
                                else if (title1.m_bLimitInsideGraphMargins)
                                    listSeriesTitleDrawItems = seriesTitleDrawItemsBelow;
                                else
                                    listSeriesTitleDrawItems = seriesTitleDrawItemsInFront;

                                title = title1;

                                // Unlike the series branch, this is set regardless of placement
                                // mode.
                                yLimitToGraphBounds = title1.m_bLimitInsideGraphMargins;

                                if (title1.MovableByUser)
                                {
                                    // mouse drag title
                                    titlePlacementType = TitlePlacementType.USER_SELECTED;
                                }
                                else
                                {
                                    if (m_viewXY.m_autoLabelLocator.m_bEnableSeriesTitleAutoPlacement)
                                    {
                                        if (title1.m_bAutoPlacement)
                                        {
                                            if (title1.m_bLockAutoPosition)
                                            {
                                                titlePlacementType = TitlePlacementType.USER_DEFINED_OFFSET;
                                            }
                                            else
                                            {
                                                // auto placement
                                                titlePlacementType = TitlePlacementType.AUTO_PLACEMENT;
                                            }
                                        }
                                        else
                                        {
                                            titlePlacementType = TitlePlacementType.XY_TITLE;
                                        }
                                    }
                                    else
                                    {
                                        titlePlacementType = TitlePlacementType.XY_TITLE;
                                    }
                                }

                                // Horizontal placement mirrors the series case; vertical placement
                                // follows the line instead of the segment edges.
                                if (titlePlacementType == TitlePlacementType.XY_TITLE)
                                {
                                    if (title1.m_enumHorizAlign == AlignmentHorizontal.Left)
                                    {
                                        x = m_viewXY.m_iMarginLeft + 1;
                                        // outer border
                                        if (title1.m_border.m_style == BorderType.Outer) x += (float)title1.m_border.m_dWidth;
                                        anchorHorizontal = Alignment.Far; // align border
                                    }
                                    else if (title1.m_enumHorizAlign == AlignmentHorizontal.Center)
                                    {
                                        x = (m_viewXY.m_iMarginLeft + dsuza - m_viewXY.m_iMarginRight) / 2;
                                        anchorHorizontal = Alignment.Center;
                                    }
                                    else
                                    {
                                        x = dsuza - m_viewXY.m_iMarginRight - 1;
                                        // outer border
                                        if (title1.m_border.m_style == BorderType.Outer) x -= (float)title1.m_border.m_dWidth;
                                        anchorHorizontal = Alignment.Near; // align border 
                                    }

                                    // The line's Y value is converted to a pixel row inside this
                                    // segment and rounded, so the title sits on the line itself.
                                    y = MathRoutines.RoundToInt(cline.m_axisY.ValueToCoordInSegment(cline.m_dValue, yTop, yHeight));

                                    // Anchors are inverted compared with series titles: Top uses
                                    // Near and Bottom uses Far, placing the text above or below
                                    // the line rather than inside a segment edge.
                                    if (title1.m_enumVertAlign == AlignmentVertical.Top)
                                    {
                                        anchorVertical = Alignment.Near;
                                        if (title1.m_border.m_style == BorderType.Outer) y += (float)title1.m_border.m_dWidth;
                                    }
                                    else if (title1.m_enumVertAlign == AlignmentVertical.Center)
                                    {
                                        anchorVertical = Alignment.Center;
                                    }
                                    else
                                    {
                                        anchorVertical = Alignment.Far;
                                        if (title1.m_border.m_style == BorderType.Outer) y -= (float)title1.m_border.m_dWidth;
                                    }

                                    // For a segment-limited line, a title whose line lies more
                                    // than half a text height outside the segment is skipped
                                    // entirely.
                                    if (cline.m_bLimitYToStackSegment)
                                    {
                                        SharedFont font = title.m_sharedFont;
                                        if (title.m_rectTextMeasured == RectangleRD.Empty)
                                            title.m_rectTextMeasured = dsvcm(title.m_strTitleText, font);

                                        // If no measurement exists yet, it is taken at the full
                                        // font size. Example: segment top 100, height 200, text
                                        // height 14 gives yOff 7, so y must lie within 93..307 to
                                        // be drawn.
                                        float yOff = title.m_rectTextMeasured.Height / 2;

                                        // check Y bounds
                                        if (y < yTop - yOff ||
                                            (yTop + yHeight + yOff) < y)
                                            continue; // title is out of segment bounds - don't draw
                                    }

                                    // The offset is added after the bounds check, so it can move a
                                    // title outside the segment without it being rejected.
                                    x += title1.m_offset.m_iX;
                                    y += title1.m_offset.m_iY;

                                    location = new Arction.RenderingDefinitions.PointFloat(x, y);
                                }
                            }
                            else if (series is Band)
                            {
                                bSeriesIsPolygon = true;

                                // !!! band title !!!
                                SeriesTitle title1 = (series as Band).m_title;
                                if (!title1.m_bVisible)
                                    continue;

                                title = title1;

                                if (title1.MovableByUser)
                                {
                                    // mouse drag title
                                    titlePlacementType = TitlePlacementType.USER_SELECTED;
                                }
                                else
                                {
                                    if (m_viewXY.m_autoLabelLocator.m_bEnableSeriesTitleAutoPlacement)
                                    {
                                        if (title1.m_bAutoPlacement)
                                        {
                                            if (title1.m_bLockAutoPosition)
                                            {
                                                titlePlacementType = TitlePlacementType.USER_DEFINED_OFFSET;
                                            }
                                            else
                                            {
                                                // auto placement
                                                titlePlacementType = TitlePlacementType.AUTO_PLACEMENT;
                                            }
                                        }
                                        else
                                        {
                                            titlePlacementType = TitlePlacementType.XY_TITLE;
                                        }
                                    }
                                    else
                                    {
                                        titlePlacementType = TitlePlacementType.XY_TITLE;
                                    }
                                }
                            }

                            // The shared step for every title that survived the branches above:
                            // locator registration, measurement, bounds, drawing and drawing
                            // properties.
                            if (title != null)
                            {
                                if (title.m_bVisible)
                                {
                                    // User-dragged titles are registered with the locator only
                                    // when series-title auto placement is on, and line/scatter,
                                    // line-collection and block series also get location tracking.
                                    if (titlePlacementType == TitlePlacementType.USER_SELECTED && m_viewXY.m_autoLabelLocator.m_bEnableSeriesTitleAutoPlacement)
                                    {
                                        m_viewXY.m_autoLabelLocator.AddUserSelectableTitle(title);

                                        #region AddLabelLocationTrackingForSeriesTitle
                                        // Bar, stock, intensity, polygon, band and constant-line
                                        // titles are registered but not tracked.
                                        if (series is PointLineSeriesBase)
                                        {
                                            m_viewXY.m_autoLabelLocator.AddLabelLocationTrackingForSeriesTitle_UST(series
                                                as PointLineSeriesBase);
                                        }
                                        else if (series is LineCollection)
                                        {
                                            m_viewXY.m_autoLabelLocator.AddLabelLocationTrackingForSeriesTitle_UST(series as LineCollection);
                                        }
                                        else if (series is BlockSeriesBase)
                                        {
                                            m_viewXY.m_autoLabelLocator.AddLabelLocationTrackingForSeriesTitle_UST(series as BlockSeriesBase);
                                        }
                                        #endregion
                                    }

                                    // !!! alloc TextRenderer FontAttributes !!!
                                    SharedFont font = new SharedFont(title.m_sharedFont, title.m_sharedFont.Size * 0.9f);

                                    // The stored measurement is saved here and written back once
                                    // this title is done, so the 0.9-scaled measurement below is
                                    // used only for this pass.
                                    RectangleRD rectFText = title.m_rectTextMeasured;
                                    // Measured with the reduced font (90 percent of the title
                                    // font, e.g. size 10 becomes 9), so bounds match the text
                                    // actually drawn.
                                    title.m_rectTextMeasured = dsvcm(title.m_strTitleText, font);

                                    // USER_SELECTED lets GetTitleLocationInXYCoords both supply
                                    // the location and update the anchors by reference.
                                    if (titlePlacementType == TitlePlacementType.USER_SELECTED)
                                    {
                                        location = GetTitleLocationInXYCoords(title, ref anchorVertical, ref anchorHorizontal);
                                    }
                                    else if (titlePlacementType == TitlePlacementType.USER_DEFINED_OFFSET)
                                    {
                                        // look up label position
                                        location.X = (int)series.m_axisX.ValueToCoord(title.m_lockedPosition.ValueX, false, null);
                                        // A locked title keeps its data-space position: X and Y
                                        // values are converted to pixels through the series' axes,
                                        // truncated to whole pixels, and centered on that point.
                                        location.Y = (int)series.m_axisY.ValueToCoordInSegment(title.m_lockedPosition.ValueY, yTop, yHeight);

                                        anchorHorizontal = Alignment.Center;
                                        anchorVertical = Alignment.Center;
                                    }

                                    // The draw item takes the current location and anchors, which
                                    // for DEFAULT and AUTO_PLACEMENT are whatever an earlier
                                    // assignment left.
                                    BatchTextDrawItem drawItem = new BatchTextDrawItem(series, title, title.m_strTitleText, location, font, title.m_textColor, anchorHorizontal, anchorVertical, title.m_dAngle, ref title.m_rectTextMeasured);
                                    // The item keeps its own measurement, separate from the
                                    // title's, for the later draw calls.
                                    drawItem.m_rectFTextMeasured = dsvcm(title.m_strTitleText, font);

                                    // GetTitleDrawLocation turns the anchored location into the
                                    // text's center, used to build a box of the measured size
                                    // around it.
                                    Arction.RenderingDefinitions.PointFloat pLocX21 = GetTitleDrawLocation(drawItem, dsvcm);
                                    // Example: a center at (200, 120) and a measured size of 60×14
                                    // give a box from (170, 113) with size 60×14.
                                    RectangleRD rectTitle = new RectangleRD(pLocX21.X - title.m_rectTextMeasured.Width / 2,
                                        pLocX21.Y - title.m_rectTextMeasured.Height / 2,
                                        title.m_rectTextMeasured.Width, title.m_rectTextMeasured.Height);
                                    // snap to whole pixels
                                    title.m_rectBounds = new RectangleRD((int)rectTitle.Left, (int)rectTitle.Top, (int)rectTitle.Width, (int)rectTitle.Height);

                                    // Polygon and band titles, and auto-placed titles, are never
                                    // drawn here; their draw item is dropped and only their bounds
                                    // remain.
                                    if (!bSeriesIsPolygon && titlePlacementType != TitlePlacementType.AUTO_PLACEMENT)
                                    {
                                        // save current clip bounds
                                        RectangleRD rectClip = dsvhe.GetClipBounds();

                                        // A segment-limited series clips its title shape to its
                                        // own Y segment, keeping the current clip's X and width,
                                        // and the clip is put back right after.
                                        if (series.m_bLimitYToStackSegment)
                                            dsvhe.SetClipBounds(new RectangleRD(rectClip.X, yTop, rectClip.Width, yHeight));

                                        // draw title background and border
                                        DrawTitleShape(rectTitle, new Arction.RenderingDefinitions.PointFloat(0.5f, 0.5f),
                                            title.m_fill, yLimitToGraphBounds, m_viewXY.m_rectGraph, title.m_dAngle,
                                            title.m_border.m_style, (float)title.m_border.m_dWidth, title.m_border.m_colorPrimary, title.m_border.m_colorSecondary);

                                        // The highlight color replaces the text color only on this
                                        // frame's draw item, and only when the title is the one
                                        // under the mouse and its mouse-over action is not None.
                                        if (title == m_viewXY.m_mouseTracker.m_highlightedTitle)
                                        {
                                            // mouse over highlighting title
                                            if (title.m_mouseHighlight != MouseOverAction.None)
                                            {
                                                drawItem.m_color = GetSeriesTitleHighlight(title);
                                            }
                                        }

                                        // restore
                                        if (series.m_bLimitYToStackSegment)
                                            dsvhe.SetClipBounds(rectClip);

                                        // Shadow items are added to the list before the main text
                                        // item, so they come first in the batch and the text
                                        // follows them.
                                        listSeriesTitleDrawItems.AddRange(title.m_shadow.GetBatchTextDrawItemShadowed(drawItem));

                                        // !!! add to render list !!!
                                        // draw title text
                                        listSeriesTitleDrawItems.Add(drawItem);
                                    }
                                    else
                                    {
                                        // Clearing the item tells the registration step below that
                                        // nothing was drawn for this title.
                                        drawItem = null;
                                    }

                                    // restore previous frame state
                                    title.m_rectTextMeasured = rectFText;

                                    // Drawing properties are built only for the series types that
                                    // use a SeriesTitle and only in AUTO_PLACEMENT or
                                    // USER_DEFINED_OFFSET mode; otherwise this stays null.
                                    SeriesTitleDrawingProperties titleDrawingProperties = null;
                                    // The pixel-snapped bounds seed the draw item of newly created
                                    // drawing properties.
                                    RectangleRD batchDrawerRect = new RectangleRD(title.m_rectBounds.Location, title.m_rectBounds.Size);
                                    // The title is fetched again by series type because the
                                    // drawing properties live on the SeriesTitle type, not on the
                                    // base title.
                                    if(series is PointLineSeriesBase || // covers line and scatter series
                                    series is BarSeries ||
                                    series is StockSeries ||
                                    series is IntensitySeriesBase ||
                                    series is LineCollection ||
                                    series is BlockSeriesBase)
                                    { 
                                        SeriesTitle title1 = null;
                                        if (series is PointLineSeriesBase)
                                        {
                                            title1 = (series as PointLineSeriesBase).m_title;
                                        }
                                        else if (series is BarSeries)
                                        {
                                            title1 = (series as BarSeries).m_title;
                                        }
                                        else if (series is StockSeries)
                                        {
                                            title1 = (series as StockSeries).m_title;
                                        }
                                        else if (series is IntensitySeriesBase)
                                        {
                                            title1 = (series as IntensitySeriesBase).m_title;
                                        }
                                        else if (series is LineCollection)
                                        {
                                            title1 = (series as LineCollection).m_title;
                                        }
                                        else if (series is BlockSeriesBase)
                                        {
                                            title1 = (series as BlockSeriesBase).m_title;
                                        }

                                        // Both auto modes keep persistent drawing properties on
                                        // the title so the locator has an item to position across
                                        // frames.
                                        if (titlePlacementType == TitlePlacementType.AUTO_PLACEMENT || titlePlacementType == TitlePlacementType.USER_DEFINED_OFFSET)
                                        {
                                            // Created once with an empty location and Far/Far
                                            // anchors; after that, the existing item is updated in
                                            // place.
                                            if (title1.m_drawingProperties == null)
                                            {
                                                title1.m_drawingProperties = new SeriesTitleDrawingProperties(
                      new BatchTextDrawItem(series, title1, title1.m_strTitleText, new Arction.RenderingDefinitions.PointFloat(),
                      font, title1.m_textColor,
                       Arction.RenderingDefinitions.Alignment.Far,
                       Arction.RenderingDefinitions.Alignment.Far,
                       title1.m_dAngle, ref batchDrawerRect));
                                            }
                                            else
                                            {
                                                // Text, color, angle, font and owner references are
                                                // refreshed every pass, so edits to the title
                                                // between frames reach the reused item.
                                                title1.m_drawingProperties.m_drawItem.m_color = title1.m_textColor;
                                                title1.m_drawingProperties.m_drawItem.m_dAngle = title1.m_dAngle;
                                                title1.m_drawingProperties.m_drawItem.m_font = font;

                                                title1.m_drawingProperties.m_drawItem.m_objectRelated = series;
                                                title1.m_drawingProperties.m_drawItem.m_strText = title1.m_strTitleText;
                                                title1.m_drawingProperties.m_drawItem.m_titleRelated = title1;

                                                // An unlocked title has its stored value location
                                                // cleared to NaN and its tracked rectangle cleared,
                                                // so no earlier position carries over into this
                                                // frame; a locked title keeps both.
                                                if (!title1.m_bLockAutoPosition)
                                                {
                                                    title1.m_drawingProperties.m_valueLocation = new PointDouble2D(double.NaN, double.NaN);
                                                    title1.m_drawingProperties.m_trackedRectangle = null;
                                                }
                                            }

                                            titleDrawingProperties = title1.m_drawingProperties;
                                        }


                                    }
                                    else if(series is ConstantLine)
                                    {
                                        // Constant lines follow the same create-or-refresh rules
                                        // as the series types above.
                                        SeriesTitle title1 = (series as ConstantLine).m_title;

                                        if (titlePlacementType == TitlePlacementType.AUTO_PLACEMENT || titlePlacementType == TitlePlacementType.USER_DEFINED_OFFSET)
                                        {
                                            if (title1.m_drawingProperties == null)
                                            {
                                                title1.m_drawingProperties = new SeriesTitleDrawingProperties(
                      new BatchTextDrawItem(series, title1, title1.m_strTitleText,
                      new Arction.RenderingDefinitions.PointFloat(),
                      font, title1.m_textColor,
                       Arction.RenderingDefinitions.Alignment.Far,
                       Arction.RenderingDefinitions.Alignment.Far,
                       title1.m_dAngle, ref batchDrawerRect));
                                            }
                                            else
                                            {
                                                title1.m_drawingProperties.m_drawItem.m_color = title1.m_textColor;
                                                title1.m_drawingProperties.m_drawItem.m_dAngle = title1.m_dAngle;
                                                title1.m_drawingProperties.m_drawItem.m_font = font;

                                                title1.m_drawingProperties.m_drawItem.m_objectRelated = series;
                                                title1.m_drawingProperties.m_drawItem.m_strText = title1.m_strTitleText;
                                                title1.m_drawingProperties.m_drawItem.m_titleRelated = title1;

                                                if (!title1.m_bLockAutoPosition)
                                                {
                                                    title1.m_drawingProperties.m_valueLocation = new PointDouble2D(double.NaN, double.NaN);
                                                    title1.m_drawingProperties.m_trackedRectangle = null;
                                                }
                                            }

                                            titleDrawingProperties = title1.m_drawingProperties;
                                        }


                                    }

                                    // register title for automatic placement
                                    if (titlePlacementType == TitlePlacementType.AUTO_PLACEMENT)
                                    {
                                        // An auto-placed title is registered through its drawing
                                        // properties; polygon and band titles have none, so in
                                        // auto mode they are not registered here.
                                        if (titleDrawingProperties != null)
                                        {
                                            m_viewXY.m_autoLabelLocator.AddUserSelectableTitle(titleDrawingProperties);
                                        }
                                    }
                                    else if (drawItem != null)
                                    {
                                        // Any title drawn this pass has its draw item handed to
                                        // the locator as a rectangle to take into account.
                                        m_viewXY.m_autoLabelLocator.AddLabelLocatingRectangle(drawItem);
                                    }
                                }
                            } // if title != null
                        }
                        else
                        {
                            // series not visible
                            BorderedFilledTitle title1 = null;
                            // A hidden series still has its title handed to the locator as a
                            // selectable title; every title kind is looked up here, including
                            // constant line, band and polygon.
                            if (series is PointLineSeriesBase)
                            {
                                title1 = (series as PointLineSeriesBase).m_title;
                            }
                            else if (series is BarSeries)
                            {
                                title1 = (series as BarSeries).m_title;
                            }
                            else if (series is StockSeries)
                            {
                                title1 = (series as StockSeries).m_title;
                            }
                            else if (series is IntensitySeriesBase)
                            {
                                title1 = (series as IntensitySeriesBase).m_title;
                            }
                            else if (series is ConstantLine)
                            {
                                title1 = (series as ConstantLine).m_title;
                            }
                            else if (series is Band)
                            {
                                title1 = (series as Band).m_title;
                            }
                            else if (series is PolygonSeries)
                            {
                                title1 = (series as PolygonSeries).m_title;
                            }
                            else if (series is LineCollection)
                            {
                                title1 = (series as LineCollection).m_title;
                            }
                            else if (series is BlockSeriesBase)
                            {
                                title1 = (series as BlockSeriesBase).m_title;
                            }
                            // Series types not listed above leave this null and are not
                            // registered.
                            if (title1 != null)
                            {
                                m_viewXY.m_autoLabelLocator.AddUserSelectableTitle(title1);
                            }
                        }
                    }
                }
            }

            // In-front items are drawn in one batch under whatever clip is already set.
            if (seriesTitleDrawItemsInFront.Count > 0)
            {
                dsvhe.DrawExtendedBatch(seriesTitleDrawItemsInFront);
            }

            // Per-segment items cannot share one batch, since each needs its own clip, so they are
            // drawn one at a time and the original clip is restored afterwards.
            if (seriesTitleDrawItemsInFrontLimitY.Count > 0)
            {
                // save current clip bounds
                RectangleRD rectClip = dsvhe.GetClipBounds();

                foreach (BatchTextDrawItem dit in seriesTitleDrawItemsInFrontLimitY)
                {
                    // Items whose owner is not an XY series are skipped.
                    SeriesBaseXY series = dit.m_objectRelated as SeriesBaseXY;
                    if (series != null)
                    {
                        // default range
                        float top1 = m_viewXY.m_iMarginTop;
                        // Fallback range without a Y axis: the graph height between top and bottom
                        // margins, e.g. top 30 with dsuyz 600 and bottom margin 40 gives height
                        // 530.
                        float height1 = dsuyz - top1 - m_viewXY.m_iMarginBottom;
                        if (series.m_axisY != null)
                        {
                            series.m_axisY.GetGraphSegmentTopAndHeight(out top1, out height1);
                        }
                        // The clip spans the full graph width but only the series' own segment
                        // height.
                        dsvhe.SetClipBounds(
                            new RectangleRD(m_viewXY.m_rectGraph.X, top1, m_viewXY.m_rectGraph.Width, height1)
                            );

                        // Drawn with the item's own measured rectangle, passed by reference so the
                        // call can update it.
                        dsvhe.DrawExtended(
                                dit.m_strText, dit.m_pnLocation, dit.m_pnAnchor, dit.m_font,
                                dit.m_color, dit.m_dAngle, ref dit.m_rectFTextMeasured);
                    }
                }
                // restore back
                dsvhe.SetClipBounds(rectClip);
            }

            // Margin-clipped items are drawn last, in one batch.
            if (seriesTitleDrawItemsBelow.Count > 0)
            {
                // save current clip bounds
                RectangleRD rectClip = dsvhe.GetClipBounds();

                // These titles are clipped to the view's margins clip rectangle, so they cannot
                // draw past it; the previous clip is restored afterwards.
                dsvhe.SetClipBounds(m_viewXY.m_rectMarginsClip);

                dsvhe.DrawExtendedBatch(seriesTitleDrawItemsBelow);

                // restore back
                dsvhe.SetClipBounds(rectClip);
            }
        }
    }
}
