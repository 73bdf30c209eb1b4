/*
 * Lays out and draws the titles of the XY view's series, going through each Y axis and the series
 * bound to it. For each visible title it picks a placement mode: a fixed user position, an
 * automatic position from the view's auto label locator, a locked automatic position, or a
 * position computed from alignment and margins. Titles drawn in this pass have their background
 * drawn at once, and their text items are put in one of three local lists by clipping rule. After
 * the loop each list is drawn with its own clip rectangle, and the renderer's clip is then
 * restored. Automatically placed titles are given to the auto label locator through a cached
 * CenteredTextBatch kept on each title.
 */
namespace Arction.WinForms.Charting
{
    #region usings 

    using Arction.WinForms.Charting.ViewPolar;
    using Arction.RenderingDefinitions;
    using Arction.RenderingEngine;
    using Arction.RenderingEngine9;
    using Arction.RenderingEngine11;

    using Arction.WinForms.Charting.Axes;

    using Arction.WinForms.Charting.Options;
    using Arction.WinForms.Charting.SeriesXY;
    using Arction.WinForms.Charting.SeriesPolar;
    using Arction.WinForms.Charting.SeriesIrregular;
    using Arction.WinForms.Charting.SeriesHistoryGraph;
    using Arction.WinForms.Charting.SeriesSpiderWeb;
    using Arction.WinForms.Charting.SeriesJustAddText;

    using Arction.WinForms.Charting.Autoscaling;

    using Arction.WinForms.Charting.Titles;
    using Arction.WinForms.Charting.Views;
    using Arction.WinForms.Charting.Views.ViewPolar;
    using Arction.WinForms.Charting.Views.ViewSpiderWeb;
    using Arction.WinForms.Charting.Views.ViewIrregular;
    using Arction.WinForms.Charting.Views.ViewXY;
    using Arction.WinForms.Charting.Views.View3D;
    using Arction.WinForms.Charting.SeriesSimple;
    using Arction.WinForms.Charting.Legends;

    using Arction.WinForms.Charting.Views.ViewHistoryGraph;

    using Arction.WinForms.Charting.SeriesMeasVect3D;
    using Arction.WinForms.Charting.ColorPaletting;

    using System.Collections.Generic;

    using System.Windows.Forms;
    using System.Xml.Serialization;
    using System.Security.Permissions;
    using System.Runtime.Serialization.Formatters;
    using System.Linq;
    using Arction.WinForms.Charting.Painting;
    using System.ComponentModel.Composition;
    using Arction.WinForms.Charting.SeriesPieChart;
    using Arction.WinForms.Charting.Views.ViewPieChart;

    #endregion

    #region Main chart class.
    /// <summary>
    /// Chart control.
    /// </summary>
    public sealed partial class LightningChart : UserControl, IChartNode, IChartNodeInt
    {

        #region LightningChart.Private methods.

        /// <summary>
        /// Runs once per pass over every Y axis and its series. Series of types not handled below
        /// get no title work, because titleInfo stays null for them. Titles drawn here are also
        /// added to m_viewXY.viListBatchText, which is emptied first so it holds only the current
        /// pass's items.
        /// </summary>
        void UpdateTitlesPositions()
        {
            // The anchor point and the alignments are declared once, outside the loops, and each
            // branch that computes a title position overwrites them.
            Alignment hAlign = Alignment.Center;
            Alignment vAlign = Alignment.Center;
            PointFloat ptTitle = new PointFloat(0f, 0f);

            // Three buckets of text items, each drawn after the loop under a different clip. One
            // is unclipped, one is clipped to the whole graph area, and one is clipped to the
            // owning Y axis's stack segment.
            List<BatchTextDrawItem> viListBatchTextOnScreen = new List<BatchTextDrawItem>();
            List<BatchTextDrawItem> viListBatchTextOnScreenClippedInGraph = new List<BatchTextDrawItem>();
            List<BatchTextDrawItem> viListBatchTextSeriesClippedInStack = new List<BatchTextDrawItem>();
            // batchList points at whichever bucket the current title belongs in. Polygon and Band
            // titles never reach it, because insertIntoLayers is true for them.
            List<BatchTextDrawItem> batchList = viListBatchTextOnScreen;

            // Items from the previous pass are disposed, so after this call the shared list holds
            // only the titles added below.
            m_viewXY.viListBatchText.ClearAndDispose();

            if (m_viewXY.m_listYAxes != null)
            {
                foreach (AxisY yAxis in m_viewXY.m_listYAxes ?? Enumerable.Empty<AxisY>())
                {
                    // Only series bound to this Y axis are taken. Their titles are positioned
                    // vertically inside this axis's stack segment.
                    var seriesList = m_viewXY.GetSeriesOfAxisY(yAxis);
                    float yAxisStackSegTop;
                    float yAxisStackSegHeight;
                    // yAxisStackSegTop and yAxisStackSegHeight are the screen top and height of
                    // the axis's segment. Both are reused for alignment, for the constant-line
                    // screen Y and for clipping.
                    yAxis.GetGraphSegmentTopAndHeight(out yAxisStackSegTop, out yAxisStackSegHeight);

                    foreach (SeriesBaseXY series in seriesList)
                    {
                        BorderedFilledTitle titleInfo = null;
                        bool limitInGraphMargins = true;

                        // A hidden series still has its title placement registered with the auto
                        // label locator, so that registration happens for every series, visible or
                        // not. No drawing takes place for it.
                        if (series.m_bVisible == false)
                        {
                            BorderedFilledTitle title = null;
                            if (series is PointLineSeriesBase)
                            {
                                title = (series as PointLineSeriesBase).m_title;
                            }
                            else if (series is BarSeries)
                            {
                                title = (series as BarSeries).m_title;
                            }
                            else if (series is StockSeries)
                            {
                                title = (series as StockSeries).m_title;
                            }
                            else if (series is IntensitySeriesBase)
                            {
                                title = (series as IntensitySeriesBase).m_title;
                            }
                            else if (series is ConstantLine)
                            {
                                title = (series as ConstantLine).m_title;
                            }
                            else if (series is Band)
                            {
                                title = (series as Band).m_title;
                            }
                            else if (series is PolygonSeries)
                            {
                                title = (series as PolygonSeries).m_title;
                            }
                            else if (series is LineCollection)
                            {
                                title = (series as LineCollection).m_title;
                            }
                            else if (series is BlockSeriesBase)
                            {
                                title = (series as BlockSeriesBase).m_title;
                            }
                            

                            if (title != null)
                            {
                                m_viewXY.m_autoLabelLocator.RegisterTitlePlacementForThisSeries(title);
                            }
                            

                            // Nothing else is done for a hidden series, so its title is neither
                            // drawn nor auto placed in this pass.
                            continue;
                        }

                        // A series not yet set up for this view is initialized lazily here, before
                        // its axis indices are checked.
                        if (!series.IsInitializedForView(m_viewXY))
                        {
                            series.InitializeForView(m_viewXY);
                        }

                        // A negative axis index means the series is not bound to an axis. It is
                        // skipped quietly and does not throw.
                        if (series.m_iAssignXAxisIndex < 0 || series.m_iAssignYAxisIndex < 0)
                        {
                            continue;
                        }

                        // A non-negative index that the view rejects is treated as an error and
                        // throws a ChartException. The whole title pass stops at that point.
                        if (!m_viewXY.IsValidAssignXAxisIndexForSeries(series))
                        {
                            throw new ChartException(this, MessageType.InvalidAxisIndexForSeries, Msg.Open + Ctrl.ShiftJ + Msg.Invalid_AssignXAxisIndex, false);
                        }
                        if (!m_viewXY.IsValidAssignYAxisIndexForSeries(series))
                        {
                            throw new ChartException(this, MessageType.InvalidAxisIndexForSeries, Msg.Open + Ctrl.ShiftJ + Msg.Invalid_AssignYAxisIndex, false);
                        }

                        // When this is true, the title is only prepared here. No background is
                        // drawn and nothing is added to the batch lists or to the locator's draw
                        // items; Polygon and Band series set it.
                        bool insertIntoLayers = false;

                        // None stays in effect only for series types that match no branch below.
                        // Those series also leave titleInfo null, so the drawing block is skipped
                        // for them.
                        TextPlacement textPlacement = TextPlacement.None;


                        // Every series type handled in this branch carries a SeriesTitle in
                        // m_title. They share the same bucket choice, visibility handling,
                        // placement choice and alignment arithmetic.
                        if (series is PointLineSeriesBase || series is BarSeries || series is StockSeries 
                            || series is IntensitySeriesBase || series is LineCollection || series is BlockSeriesBase)
                        {
                            SeriesTitle title = null;
                            if (series is PointLineSeriesBase)
                            {
                                title = (series as PointLineSeriesBase).m_title;
                            }
                            else if (series is BarSeries)
                            {
                                title = (series as BarSeries).m_title;
                            }
                            else if (series is StockSeries)
                            {
                                title = (series as StockSeries).m_title;
                            }
                            else if (series is IntensitySeriesBase)
                            {
                                title = (series as IntensitySeriesBase).m_title;
                            }
                            else if (series is LineCollection)
                            {
                                title = (series as LineCollection).m_title;
                            }
                            else if (series is BlockSeriesBase)
                            {
                                title = (series as BlockSeriesBase).m_title;
                            }

                            // Choosing a bucket: stack-segment limiting on the series wins over
                            // the title's graph-margin limit. With neither flag set, the text goes
                            // to the unclipped bucket.
                            if (series.m_bLimitYToStackSegment)
                            {
                                batchList = viListBatchTextSeriesClippedInStack;
                            }
                            else if (title.m_bLimitInsideGraphMargins)
                            {
                                batchList = viListBatchTextOnScreenClippedInGraph;
                            }
                            else
                            {
                                batchList = viListBatchTextOnScreen;
                            }

                            // A hidden title is skipped. When auto placement is enabled, the
                            // locator first gets a chance to sync the title's visibility with its
                            // series, but only for point-line, line collection and block series.
                            if (!title.m_bVisible)
                            {
                                if (m_viewXY.m_autoLabelLocator.m_bEnableSeriesTitleAutoPlacement)
                                {
                                    if(series is PointLineSeriesBase)
                                    {
                                        m_viewXY.m_autoLabelLocator.EnsureSeriesTitleVisibilityToSeriesVisibility(series as PointLineSeriesBase);
                                    }
                                    else if (series is LineCollection)
                                    {
                                        m_viewXY.m_autoLabelLocator.EnsureSeriesTitleVisibilityToSeriesVisibility(series as LineCollection);
                                    }
                                    else if (series is BlockSeriesBase)
                                    {
                                        m_viewXY.m_autoLabelLocator.EnsureSeriesTitleVisibilityToSeriesVisibility(series as BlockSeriesBase);
                                    }
                                }

                                continue;
                            }

                            // Holding the title as titleInfo lets the shared drawing code below
                            // work the same way for every series type.
                            titleInfo = title;
                            limitInGraphMargins = title.m_bLimitInsideGraphMargins;

                            // Choosing the placement mode: a frozen title keeps its predefined
                            // place. With auto placement enabled, an auto-placed title is
                            // Automatic, or PredefinedAutomatically if locked. Every other case
                            // falls back to PossiblyClippedInWholeList.
                            if (title.m_bTitleFrozenPosition) // force to original location if possible. ie. user defined position.
                            {
                                textPlacement = TextPlacement.PositionPredefined;
                            }
                            else if (m_viewXY.m_autoLabelLocator.m_bEnableSeriesTitleAutoPlacement)
                            {
                                if (title.m_bAutoPlacement)
                                {
                                    if (title.m_bLockAutoPosition)
                                    {
                                        textPlacement = TextPlacement.PredefinedAutomatically;
                                    }
                                    else
                                    {
                                        textPlacement = TextPlacement.Automatic;
                                    }

                                }
                                else
                                {
                                    textPlacement = TextPlacement.PossiblyClippedInWholeList;
                                }

                            }
                            else
                            {
                                textPlacement = TextPlacement.PossiblyClippedInWholeList;
                            }

                            // Only the fallback mode computes the anchor from alignment here. The
                            // other modes get their point later, from CapturePredefinedLocation,
                            // from the locked graph position, or from the locator.
                            if (textPlacement == TextPlacement.PossiblyClippedInWholeList)
                            {

                                // With an Outer border, the anchor is pushed inward by the border
                                // width, so that the border stays inside the margins or the
                                // segment.
                                bool bounceMargins = title.m_border.m_style == BorderType.Outer;
                                float bw = (float)title.m_border.m_dWidth;



                                limitInGraphMargins = title.m_bLimitInsideGraphMargins;


                                // The anchor is reset to the origin before alignment. Any axis
                                // left unset by the branches below therefore starts at zero rather
                                // than at the previous title's value.
                                ptTitle.X = 0f;
                                ptTitle.Y = 0f;
                                // Horizontal anchor: Left sits one pixel inside the left margin
                                // and is paired with Alignment.Far. Right sits one pixel inside
                                // dsuza minus the right margin and is paired with Alignment.Near.
                                if (title.m_enumHorizAlign == AlignmentHorizontal.Left)
                                {
                                    ptTitle.X = m_viewXY.m_iMarginLeft + 1;
                                    if (bounceMargins)
                                    {
                                        ptTitle.X += bw;
                                    }
                                    hAlign = Alignment.Far;
                                }
                                else if (title.m_enumHorizAlign == AlignmentHorizontal.Center)
                                {
                                    // Midpoint between the left margin and dsuza minus the right
                                    // margin. For example, a left margin of 60, dsuza of 800 and a
                                    // right margin of 20 give (60 + 800 - 20) / 2 = 420.
                                    ptTitle.X = (m_viewXY.m_iMarginLeft + dsuza - m_viewXY.m_iMarginRight) / 2;
                                    hAlign = Alignment.Center;
                                }
                                else
                                {
                                    ptTitle.X = dsuza - m_viewXY.m_iMarginRight - 1;
                                    if (bounceMargins)
                                    {
                                        ptTitle.X -= bw;
                                    }
                                    hAlign = Alignment.Near;
                                }
                                // Vertical anchor inside the axis's stack segment: Top uses the
                                // segment top with Alignment.Far, and Bottom uses the segment
                                // bottom with Alignment.Near.
                                if (title.m_enumVertAlign == AlignmentVertical.Top)
                                {
                                    ptTitle.Y = yAxisStackSegTop;
                                    if (bounceMargins)
                                    {
                                        ptTitle.Y += bw;
                                    }
                                    vAlign = Alignment.Far;
                                }
                                else if (title.m_enumVertAlign == AlignmentVertical.Center)
                                {
                                    if (!(series is PolygonSeries) || title.m_enumHorizAlign != AlignmentHorizontal.Center)
                                    {
                                        // This is the segment's vertical middle, top + height / 2.
                                        // For example, a top of 50 and a height of 300 give (100 +
                                        // 300) / 2 = 200.
                                        ptTitle.Y = (2 * yAxisStackSegTop + yAxisStackSegHeight) / 2;
                                    }
                                    vAlign = Alignment.Center;
                                }
                                else
                                {
                                    // Bottom edge of the segment: with a top of 50 and a height of
                                    // 300, the anchor is 350, or 348 with a 2-pixel Outer border.
                                    ptTitle.Y = yAxisStackSegTop + yAxisStackSegHeight;
                                    if (bounceMargins)
                                    {
                                        ptTitle.Y -= bw;
                                    }
                                    vAlign = Alignment.Near;
                                }
                                // The title's pixel offset is added after alignment, so it shifts
                                // the aligned point and does not change the alignment itself.
                                ptTitle.X += title.m_offset.m_iX; // apply offset
                                ptTitle.Y += title.m_offset.m_iY;
                            }
                        }
                        else if (series is PolygonSeries)
                        {
                            // A polygon title is only prepared here, without a computed anchor.
                            // insertIntoLayers keeps it out of the immediate background drawing
                            // and out of the batch lists.
                            insertIntoLayers = true;
                            textPlacement = TextPlacement.None;
                            PolygonSeriesTitle title = (series as PolygonSeries).m_title;

                            if (title.m_bVisible == false)
                            {
                                continue;
                            }

                            titleInfo = title;
                            // Same placement choice as for the other series titles. The fallback
                            // mode computes no anchor for a polygon.
                            if (title.m_bTitleFrozenPosition) // force to original location if possible. ie. user defined position.
                            {
                                textPlacement = TextPlacement.PositionPredefined;
                            }
                            else if (m_viewXY.m_autoLabelLocator.m_bEnableSeriesTitleAutoPlacement)
                            {
                                if (title.m_bAutoPlacement)
                                {
                                    if (title.m_bLockAutoPosition)
                                    {
                                        textPlacement = TextPlacement.PredefinedAutomatically;
                                    }
                                    else
                                    {
                                        textPlacement = TextPlacement.Automatic;
                                    }

                                }
                                else
                                {
                                    textPlacement = TextPlacement.PossiblyClippedInWholeList;
                                }

                            }
                            else
                            {
                                textPlacement = TextPlacement.PossiblyClippedInWholeList;
                            }


                        }
                        else if (series is ConstantLine)
                        {
                            // For a constant line, the title's Y follows the line's value on its
                            // axis rather than the segment edges, while X uses the same margin
                            // rules as the other titles.
                            ConstantLine cl = series as ConstantLine;

                            SeriesTitle title = cl.m_title;

                            if (title.m_bVisible == false)
                            {
                                continue;
                            }
                            // Uses the same bucket choice as the other series titles: the series'
                            // stack-segment flag first, then the title's graph-margin flag.
                            if (series.m_bLimitYToStackSegment)
                            {
                                batchList = viListBatchTextSeriesClippedInStack;
                            }
                            else if (title.m_bLimitInsideGraphMargins)
                            {
                                batchList = viListBatchTextOnScreenClippedInGraph;
                            }
                            else
                            {
                                batchList = viListBatchTextOnScreen;
                            }

                            titleInfo = title;
                            limitInGraphMargins = title.m_bLimitInsideGraphMargins;

                            if (title.m_bTitleFrozenPosition) // force to original location if possible. ie. user defined position.
                            {
                                textPlacement = TextPlacement.PositionPredefined;
                            }
                            else if (m_viewXY.m_autoLabelLocator.m_bEnableSeriesTitleAutoPlacement)
                            {
                                if (title.m_bAutoPlacement)
                                {
                                    if (title.m_bLockAutoPosition)
                                    {
                                        textPlacement = TextPlacement.PredefinedAutomatically;
                                    }
                                    else
                                    {
                                        textPlacement = TextPlacement.Automatic;
                                    }

                                }
                                else
                                {
                                    textPlacement = TextPlacement.PossiblyClippedInWholeList;
                                }

                            }
                            else
                            {
                                textPlacement = TextPlacement.PossiblyClippedInWholeList;
                            }

                            // The anchor is computed only in the fallback mode. The other modes
                            // get their position in the shared block further down.
                            if(textPlacement == TextPlacement.PossiblyClippedInWholeList)
                            {

                                if (title.m_enumHorizAlign == AlignmentHorizontal.Left)
                                {
                                    ptTitle.X = m_viewXY.m_iMarginLeft + 1;
                                    if (title.m_border.m_style == BorderType.Outer)
                                    {
                                        ptTitle.X += (float)title.m_border.m_dWidth;
                                    }
                                    hAlign = Alignment.Far;
                                }
                                else if (title.m_enumHorizAlign == AlignmentHorizontal.Center)
                                {
                                    ptTitle.X = (m_viewXY.m_iMarginLeft + dsuza - m_viewXY.m_iMarginRight) / 2;
                                    hAlign = Alignment.Center;
                                }
                                else
                                {
                                    ptTitle.X = dsuza - m_viewXY.m_iMarginRight - 1;
                                    if (title.m_border.m_style == BorderType.Outer)
                                    {
                                        ptTitle.X -= (float)title.m_border.m_dWidth;
                                    }
                                    hAlign = Alignment.Near;
                                }

                                // The line's value is mapped to a screen Y within the axis's stack
                                // segment and rounded to whole pixels. That Y is the base that the
                                // alignment adjusts.
                                ptTitle.Y = MathRoutines.RoundToInt(cl.AxisUsed.TransformValueToScreen(cl.m_dValue, yAxisStackSegTop, yAxisStackSegHeight));
                                // Here Top pairs with Alignment.Near and moves down by the border
                                // width. Bottom pairs with Alignment.Far and moves up by it. This
                                // is the reverse of the pairing used for segment-aligned titles.
                                if (title.m_enumVertAlign == AlignmentVertical.Top)
                                {
                                    vAlign = Alignment.Near;
                                    if (title.m_border.m_style == BorderType.Outer)
                                    {
                                        ptTitle.Y += (float)title.m_border.m_dWidth;
                                    }
                                }
                                else if (title.m_enumVertAlign == AlignmentVertical.Center)
                                {
                                    vAlign = Alignment.Center;
                                }
                                else
                                {
                                    vAlign = Alignment.Far;
                                    if (title.m_border.m_style == BorderType.Outer)
                                    {
                                        ptTitle.Y -= (float)title.m_border.m_dWidth;
                                    }
                                }

                                // With stack-segment limiting, a title whose line lies outside the
                                // segment by more than half the text height is skipped. The text
                                // size is measured first if it is not yet cached.
                                if (cl.m_bLimitYToStackSegment)
                                {
                                    SharedFont font = titleInfo.m_font;
                                    if (titleInfo.m_renderSize == RectangleRD.Empty)
                                    {
                                        titleInfo.m_renderSize = dsvcm(titleInfo.m_strTitleText, font);
                                    }

                                    // Half the measured text height is the allowed overshoot. For
                                    // a height of 20 with a segment top of 50 and a height of 300,
                                    // any Y below 40 or above 360 skips the title.
                                    float halfHghit = titleInfo.m_renderSize.Height / 2f;
                                    if (ptTitle.Y < yAxisStackSegTop - halfHghit || ptTitle.Y > yAxisStackSegTop + yAxisStackSegHeight + halfHghit)
                                    {
                                        continue;
                                    }
                                }

                                // The offset is applied only after the range check, so the check
                                // is made against the line's own position and not against the
                                // shifted title.
                                ptTitle.X += title.m_offset.m_iX; // apply offset
                                ptTitle.Y += title.m_offset.m_iY;
                            }

                        }

                        else if (series is Band)
                        {
                            // A band title is only prepared, like a polygon title. With
                            // insertIntoLayers set, it is never drawn or batched here.
                            insertIntoLayers = true;

                            SeriesTitle title = (series as Band).m_title;

                            if (title.m_bVisible == false)
                            {
                                continue;
                            }
                            titleInfo = title;

                            // A band uses the same placement choice, and computes no anchor in the
                            // fallback mode.
                            if (title.m_bTitleFrozenPosition) // force to original location if possible. ie. user defined position.
                            {
                                textPlacement = TextPlacement.PositionPredefined;
                            }
                            else if (m_viewXY.m_autoLabelLocator.m_bEnableSeriesTitleAutoPlacement)
                            {
                                if (title.m_bAutoPlacement)
                                {
                                    if (title.m_bLockAutoPosition)
                                    {
                                        textPlacement = TextPlacement.PredefinedAutomatically;
                                    }
                                    else
                                    {
                                        textPlacement = TextPlacement.Automatic;
                                    }

                                }
                                else
                                {
                                    textPlacement = TextPlacement.PossiblyClippedInWholeList;
                                }

                            }
                            else
                            {
                                textPlacement = TextPlacement.PossiblyClippedInWholeList;
                            }
                        }

                        // Shared drawing for every handled type. Each branch above has already
                        // skipped hidden titles, so only visible ones reach this point.
                        if (titleInfo != null && titleInfo.m_bVisible)
                        {
                            // A user-fixed title still registers its placement with the locator
                            // while auto placement is on. For point-line, line collection and
                            // block series, its visibility is also synced with the series.
                            if (textPlacement == TextPlacement.PositionPredefined
                                && m_viewXY.m_autoLabelLocator.m_bEnableSeriesTitleAutoPlacement)
                            {
                                /**
                                 * When manual title position, must still register placement.
                                 * */
                                m_viewXY.m_autoLabelLocator.RegisterTitlePlacementForThisSeries(titleInfo);

                                if (series is PointLineSeriesBase)
                                {
                                    m_viewXY.m_autoLabelLocator.EnsureSeriesTitleVisibilityToSeriesVisibility(series as PointLineSeriesBase);
                                }
                                else if (series is LineCollection)
                                {
                                    m_viewXY.m_autoLabelLocator.EnsureSeriesTitleVisibilityToSeriesVisibility(series as LineCollection);
                                }
                                else if (series is BlockSeriesBase)
                                {
                                    m_viewXY.m_autoLabelLocator.EnsureSeriesTitleVisibilityToSeriesVisibility(series as BlockSeriesBase);
                                }

                            }

                            // The text size is measured with dsvcm only once and cached in
                            // m_renderSize; later passes reuse it until it is reset to Empty.
                            SharedFont gdiFont = titleInfo.m_font;
                            if (titleInfo.m_renderSize == RectangleRD.Empty)
                            {
                                titleInfo.m_renderSize = dsvcm(titleInfo.m_strTitleText, gdiFont);
                            }

                            // The last clipped position, if any, becomes the starting unclipped
                            // position. The predefined-location capture and the cache below then
                            // see the most recent placement.
                            if (titleInfo.m_titleRenderPositionClipped != RectangleRD.Empty)
                            {
                                titleInfo.m_titleRenderPositionNotClipped = titleInfo.m_titleRenderPositionClipped;
                            }


                            if (textPlacement == TextPlacement.PositionPredefined)
                            {
                                // CapturePredefinedLocation returns the stored point and may
                                // change both alignments through its ref parameters.
                                ptTitle = CapturePredefinedLocation(titleInfo, ref vAlign, ref hAlign);
                            }
                            else if (textPlacement == TextPlacement.PredefinedAutomatically)
                            {
                                // The locked position is kept in axis values, so it follows
                                // panning and zooming. X goes through the X axis and Y through the
                                // Y axis within the segment, each truncated to whole pixels and
                                // centered.
                                ptTitle.X = (int)series.AxisXUsed.ValueToCoord(titleInfo.m_lockedGraphPosition.X, false, null);
                                ptTitle.Y = (int)series.AxisUsed.TransformValueToScreen(titleInfo.m_lockedGraphPosition.Y, yAxisStackSegTop, yAxisStackSegHeight);
                                hAlign = Alignment.Center;
                                vAlign = Alignment.Center;
                            }

                            // The render size is passed by ref, so the draw item and the title
                            // share one size value.
                            BatchTextDrawItem titleBatch = new BatchTextDrawItem(series, titleInfo, titleInfo.m_strTitleText, new PointFloat(ptTitle.X, ptTitle.Y), gdiFont, titleInfo.m_color, hAlign, vAlign, titleInfo.m_dAngle, ref titleInfo.m_renderSize);

                            // Gives the screen center of the text box, worked out from the anchor,
                            // the alignments and the text measured with dsvcm.
                            PointFloat titleCenter = PrepareCenteredBatchTextDrawItem(titleBatch, dsvcm);


                            // decode the 'corner' coordinates of the title rectangle
                            RectangleRD titleRenderPositionNotClipped = new RectangleRD(titleCenter.X - titleInfo.m_renderSize.Width / 2f, titleCenter.Y - titleInfo.m_renderSize.Height / 2f, titleInfo.m_renderSize.Width, titleInfo.m_renderSize.Height);
                            // Only titles drawn here store their box. The corners are truncated to
                            // whole pixels, for example 380.7 becomes 380. The clipped position
                            // starts equal to the unclipped one.
                            if (!insertIntoLayers)
                            {
                                // the position for the title text, not clipped
                                titleInfo.m_titleRenderPositionNotClipped = new RectangleRD((float)(int)titleRenderPositionNotClipped.Left, (float)(int)titleRenderPositionNotClipped.Top, (float)(int)titleRenderPositionNotClipped.Width, (float)(int)titleRenderPositionNotClipped.Height);
                                // initial text position clipped
                                titleInfo.m_titleRenderPositionClipped = titleInfo.m_titleRenderPositionNotClipped;
                            }

                            // apply text clipping in graph
                            RectangleRD oldClip;
                            // Only titles drawn immediately get a background and a queued text
                            // item. Automatic titles are placed by the locator instead, and
                            // layered titles are left out.
                            if (insertIntoLayers == false && textPlacement != TextPlacement.Automatic)
                            {
                                // remember old clipping region
                                oldClip = m_rd.GetClipRect();

                                // The clip spans the full graph width but only the height of this
                                // axis's stack segment.
                                RectangleRD clipRegion = new RectangleRD(m_viewXY.m_screenBoundsOfGraphArea.X, yAxisStackSegTop, m_viewXY.m_screenBoundsOfGraphArea.Width, yAxisStackSegHeight);

                                // define clipping region for titles
                                if (series.m_bLimitYToStackSegment)
                                {
                                    // For stack-limited series, the background is always clipped
                                    // to the segment.
                                    DrawTextBackground(titleRenderPositionNotClipped, new PointFloat(0.5f, 0.5f), titleInfo.m_fill, true,
                                        clipRegion,
                                        titleInfo.m_dAngle,
                                        titleInfo.m_border.m_style, (float)titleInfo.m_border.m_dWidth, titleInfo.m_border.m_color, titleInfo.m_border.m_color_right_bottom, false);
                                }
                                else // no Y clipped within SeriesTitle filled background.
                                {
                                    // Otherwise the background clip follows the title's
                                    // graph-margin flag against the whole graph area.
                                    DrawTextBackground(titleRenderPositionNotClipped, new PointFloat(0.5f, 0.5f), titleInfo.m_fill, limitInGraphMargins,
                                        m_viewXY.m_screenBoundsOfGraphArea,
                                        titleInfo.m_dAngle,
                                        titleInfo.m_border.m_style, (float)titleInfo.m_border.m_dWidth, titleInfo.m_border.m_color, titleInfo.m_border.m_color_right_bottom, false);

                                }

                                // The title under the mouse gets a highlight color, but only if
                                // its mouse highlight mode is not None.
                                if (titleInfo == m_viewXY.m_keyboardScrollOptions.m_titleMouseHighlight && titleInfo.m_mouseHighlight != MouseHighlight.None)
                                {
                                    titleBatch.m_color = ApplyMouseOverHighlightOnColor(titleInfo);
                                }

                                // Shadow items are queued before the text item. Because of this
                                // order, the shadows are drawn beneath the text within the same
                                // bucket.
                                batchList.AddRange(titleInfo.m_shadow.GetShadowNodes(titleBatch));
                                batchList.Add(titleBatch);
                            }
                            else
                            {
                                // A null titleBatch marks a title that was not drawn here. The
                                // locator's draw-item registration at the end is then skipped for
                                // it.
                                titleBatch = null;
                            }

                            // titleCenterInfo is set only for Automatic or PredefinedAutomatically
                            // titles of series that carry a SeriesTitle. It stays null for all
                            // other cases.
                            CenteredTextBatch titleCenterInfo = null;
                            RectangleRD titleRenderPosition = new RectangleRD(titleInfo.m_titleRenderPositionNotClipped.X, titleInfo.m_titleRenderPositionNotClipped.Y, titleInfo.m_titleRenderPositionNotClipped.Width, titleInfo.m_titleRenderPositionNotClipped.Height);
                            // The title is fetched again by type. Each of these series types keeps
                            // its cached CenteredTextBatch on its own SeriesTitle.
                            if (series is PointLineSeriesBase || series is BarSeries || series is StockSeries || series is IntensitySeriesBase || series is LineCollection || series is BlockSeriesBase)
                            {

                                SeriesTitle title = null;
                                if (series is PointLineSeriesBase)
                                {
                                    title = (series as PointLineSeriesBase).m_title;
                                }
                                else if (series is BarSeries)
                                {
                                    title = (series as BarSeries).m_title;
                                }
                                else if (series is StockSeries)
                                {
                                    title = (series as StockSeries).m_title;
                                }
                                else if (series is IntensitySeriesBase)
                                {
                                    title = (series as IntensitySeriesBase).m_title;
                                }
                                else if (series is LineCollection)
                                {
                                    title = (series as LineCollection).m_title;
                                }
                                else if (series is BlockSeriesBase)
                                {
                                    title = (series as BlockSeriesBase).m_title;
                                }

                                // The cache is created once per title and then refreshed field by
                                // field. An unlocked title has its screen hit placement set to NaN
                                // and its graph placement cleared, so the locator places it again.
                                // A locked title keeps both values.
                                if (textPlacement == TextPlacement.Automatic || textPlacement == TextPlacement.PredefinedAutomatically)
                                {
                                    if (title.m_cacheTextInfo == null)
                                    {
                                        title.m_cacheTextInfo = new CenteredTextBatch(new BatchTextDrawItem(series, title, title.m_strTitleText, new PointFloat(), gdiFont, title.m_color, Alignment.Center, Alignment.Center, title.m_dAngle, ref titleRenderPosition));
                                    }
                                    else
                                    {
                                        title.m_cacheTextInfo.m_textBatchItem.m_color = title.m_color;
                                        title.m_cacheTextInfo.m_textBatchItem.m_dAngle = title.m_dAngle;
                                        title.m_cacheTextInfo.m_textBatchItem.m_font = gdiFont;
                                        title.m_cacheTextInfo.m_textBatchItem.m_objectRelated = series;
                                        title.m_cacheTextInfo.m_textBatchItem.m_strText = title.m_strTitleText;
                                        title.m_cacheTextInfo.m_textBatchItem.m_titleRelated = title;
                                        if (!title.m_bLockAutoPosition)
                                        {
                                            title.m_cacheTextInfo.m_screenHitPlacement = new PointDouble2D(double.NaN, double.NaN);
                                            title.m_cacheTextInfo.m_graphPlacement = null;
                                        }
                                    }
                                    titleCenterInfo = title.m_cacheTextInfo;
                                }

                            }
                            else if (series is ConstantLine)
                            {
                                // Constant-line titles use the same cache refresh rules as the
                                // other series titles.
                                SeriesTitle title = (series as ConstantLine).m_title;
                                if (textPlacement == TextPlacement.Automatic || textPlacement == TextPlacement.PredefinedAutomatically)
                                {
                                    if (title.m_cacheTextInfo == null)
                                    {
                                        title.m_cacheTextInfo = new CenteredTextBatch(new BatchTextDrawItem(series, title, title.m_strTitleText, new PointFloat(), gdiFont, title.m_color, Alignment.Center, Alignment.Center, title.m_dAngle, ref titleRenderPosition));
                                    }
                                    else
                                    {
                                        title.m_cacheTextInfo.m_textBatchItem.m_color = title.m_color;
                                        title.m_cacheTextInfo.m_textBatchItem.m_dAngle = title.m_dAngle;
                                        title.m_cacheTextInfo.m_textBatchItem.m_font = gdiFont;
                                        title.m_cacheTextInfo.m_textBatchItem.m_objectRelated = series;
                                        title.m_cacheTextInfo.m_textBatchItem.m_strText = title.m_strTitleText;
                                        title.m_cacheTextInfo.m_textBatchItem.m_titleRelated = title;
                                        if (!title.m_bLockAutoPosition)
                                        {
                                            title.m_cacheTextInfo.m_screenHitPlacement = new PointDouble2D(double.NaN, double.NaN);
                                            title.m_cacheTextInfo.m_graphPlacement = null;
                                        }
                                    }
                                    titleCenterInfo = title.m_cacheTextInfo;
                                }
                            }

                            // An Automatic title is handed to the locator to place. Every other
                            // title drawn here is registered as an automatic label draw item and
                            // added to the view's shared text list.
                            if (textPlacement == TextPlacement.Automatic)
                            {
                                if (titleCenterInfo != null)
                                {
                                    m_viewXY.m_autoLabelLocator.PlaceTextAutomatically(titleCenterInfo);
                                }
                            }
                            else if (titleBatch != null)
                            {
                                m_viewXY.m_autoLabelLocator.AddAutomaticLabelDrawItem(titleBatch);
                                m_viewXY.viListBatchText.Add(titleBatch);
                            }
                        }
                    }
                }
            }

            // Draw non Y clipped batch texts.
            if (viListBatchTextOnScreen.Count > 0)
            {
                // The unclipped bucket is drawn as a single batch under the current clip, then
                // disposed.
                m_rd.DrawRotatedStringBatch(viListBatchTextOnScreen, false);
                viListBatchTextOnScreen.ClearAndDispose();
            }

            //Draw Y clipped batch texts
            if (viListBatchTextSeriesClippedInStack.Count > 0)
            {
                // Each stack-limited item is drawn on its own, because its clip depends on its
                // owner series' Y axis segment. The clip that was in effect before is restored
                // afterwards.
                RectangleRD oldClip = m_rd.GetClipRect();

                foreach (BatchTextDrawItem batch in viListBatchTextSeriesClippedInStack)
                {
                    // The owner series is found through the title attached to the item. Items
                    // whose owner is not an XY series are skipped.
                    SeriesBaseXY series = (batch.m_titleRelated as SeriesTitle).OwnerSeries as SeriesBaseXY;
                    if (series != null)
                    {
                        // The fallback clip runs from the top margin to dsuyz minus the bottom
                        // margin. It is replaced by the axis segment whenever the series has an
                        // axis.
                        float top = this.m_viewXY.m_iMarginTop;
                        float height = this.dsuyz - top - this.m_viewXY.m_iMarginBottom;
                        if (series.AxisUsed != null)
                        {
                            series.AxisUsed.GetGraphSegmentTopAndHeight(out top, out height);
                        }
                        // The clip spans the full graph width and this series' segment height,
                        // matching the clip used for its background.
                        m_rd.SetClipRect(new RectangleRD(m_viewXY.m_screenBoundsOfGraphArea.X, top, m_viewXY.m_screenBoundsOfGraphArea.Width, height));

                        m_rd.DrawRotatedString(batch);
                    }
                }

                // The previous clip is restored before the items are disposed, so the clip in
                // effect before the stack-limited drawing applies again afterwards.
                m_rd.SetClipRect(oldClip);
                viListBatchTextSeriesClippedInStack.ClearAndDispose();
            }

            if (viListBatchTextOnScreenClippedInGraph.Count > 0)
            {
                // Graph-clipped titles are drawn as one batch inside the graph area's screen
                // bounds, and then the previous clip is restored.
                RectangleRD oldClip = m_rd.GetClipRect();
                m_rd.SetClipRect(m_viewXY.m_screenBoundsOfGraphArea);

                m_rd.DrawRotatedStringBatch(viListBatchTextOnScreenClippedInGraph, false);

                m_rd.SetClipRect(oldClip);
                viListBatchTextOnScreenClippedInGraph.ClearAndDispose();
            }
        }
        #endregion
    }

    #endregion
}
