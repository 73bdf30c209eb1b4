/*
 * Builds the colour-scale part of a legend box for intensity, surface and polar line series. It
 * places the series title lines, stacks the palette steps as coloured bands with optional divider
 * strips and value labels, and draws a border around the scale. RenderSurfaceScaleVertical and
 * RenderSurfaceScaleHorizontal each lay out the title, record its area in the series' legend item
 * info, and then, if the scale object is visible, call a step renderer and list the max-value text
 * lines. Text is not drawn here. Each line appends a TextData to a list and then a
 * BatchTextDrawItem that takes that entry's m_rectCheckBox by ref, so the list and the batch must
 * grow in step. Band fills, dividers and the border are drawn at once, with the clip rectangle
 * narrowed and then restored. GetScaleObject picks the scale settings that match the concrete
 * legend box type.
 */
namespace Arction.WinForms.Charting
{
    using Arction.RenderingDefinitions;
    using Arction.RenderingEngine;
    using Arction.WinForms.Charting.Series3D;
    using Arction.WinForms.Charting.SeriesPolar;
    using Arction.WinForms.Charting.SeriesXY;
    using Arction.WinForms.Charting.Titles;
    using Arction.WinForms.Charting.Views;
    using System;
    using System.Collections.Generic;
    using System.Windows.Forms;

    public sealed partial class LightningChart : UserControl, IChartNode, IChartNodeInt, IDisposable
    {
        #region Methods

        /// <summary>
        /// Lays out a vertical scale entry. It picks a font colour, adds the title lines either
        /// level (hidden scale or title on top) or rotated 90 degrees beside the scale, and stores
        /// the title rectangle in the series. When the scale is visible it then renders the steps
        /// and the max-value lines. Positions are offsets from iLinePosX/iLinePosY plus pt1 for the
        /// title and pt3 for the max-value text. It returns before doing anything when
        /// bShowMaxValue is false.
        /// </summary>
        private void RenderSurfaceScaleVertical(
            int iLinePosX, 
            int iLinePosY, 
            object series, 
            SharedFont legendboxTextFont,
            int iMinScaleSize, 
            bool bOldFormat, 
            int iCheckBoxOffsetX, 
            int iCheckBoxOffsetY, 
            bool bShowMinValue, 
            bool bShowMaxValue, 
            double m_contourLineWidth, 
            ColorRD minValueNumberColor, 
            SurfaceFillStyle fillStyle, 
            BorderedFilledTitle title, 
            ValueRangePalette palette, 
            string strMaxValProperty, 
            int heightSingleItem, 
            int nLinesTotal, 
            ref PointInt pt1, 
            ref PointInt ptTitle, 
            ref PointInt pt3, 
            List<TextData> destList, 
            List<BatchTextDrawItem> batch, 
            LegendBoxBase legendBox)
        {
            //If not visible, abort
            if (!bShowMaxValue)
            {
                // Leaving here queues no text, leaves the series' stored title rectangle unchanged
                // and renders no checkbox.
                return;
            }

            // Scale settings come from the legend box subtype; see GetScaleObject for which field
            // is used for each type.
            LegendBoxSurfaces boxSurface = GetScaleObject(legendBox);

            // Split always returns at least one element, so titleLines[0] exists even when the
            // title has no newline.
            string[] titleLines = title.m_strTitleText.Split('\n');
            SharedFont font = legendBox.m_fontLines;
            int headingHeightSumSingle;
                
            RectangleRD rect;

            int lineX;
            int lineY;
            int titleWidth;
            int titleHeight;
            int minHeightSingleField;
            int nMaxLinesAdjusted;
            ColorRD fontColor;

            // This height, taken for a fixed text in m_fontSizes, is only used to offset the
            // max-value lines by half its value. It is zeroed below for non-gradient palettes.
            rect = this.dsvcm.Invoke(EncryptedStrings.Get(35568), legendBox.m_fontSizes);

            headingHeightSumSingle = (int)rect.Height;

            // The height of the first title line becomes the pitch for every title line, whatever
            // the later lines contain.
            RectangleRD rectTitle = this.dsvcm.Invoke(titleLines[0], legendboxTextFont);

            minHeightSingleField = (int) rectTitle.Height;
            // The number of line slots before the title starts. For example, nLinesTotal 5 and a
            // two-line title give 3, so the title begins three pitches past the entry origin.
            nMaxLinesAdjusted = nLinesTotal - titleLines.Length;
             
            // The colour starts as the series' own title colour or the shared legend colour, and
            // the type checks below may override it with the highlight colour.
            fontColor = legendBox.m_bUseSeriesTitlesColors ? GetSeriesTitleColor(series, legendBox.m_colorSeriesTitleText) : legendBox.m_colorSeriesTitleText;

            // The three branches repeat one rule: highlight when the mouse is idle over the series
            // and title hover highlighting is enabled, or when the series reports itself
            // highlighted. Other series types keep the base colour and heading height.
            if (series is IntensitySeriesBase)
            {
                IntensitySeriesBase intSeries = series as IntensitySeriesBase;
                if ((intSeries.m_mouseState == UserInteractiveObject.InteractionState.IdleOver && legendBox.m_bHighlightSeriesWhenMouseOverTitle) || intSeries.IsHighlighted())
                {
                    fontColor = legendBox.m_colorHighlightColor;
                }

                // Without a gradient palette the half-height offset is dropped, so max-value lines
                // start directly at pt3.Y plus heightSingleItem.
                if (!LegendScaleHelper.IsGradient(intSeries.m_palette))
                {
                    // Zeroing affects only the max-value line placement further down.
                    headingHeightSumSingle = 0;
                }
            }
            else if (series is SurfaceSeries3DBase)
            {
                SurfaceSeries3DBase surfaceSeries = series as SurfaceSeries3DBase;
                if ((surfaceSeries.m_mouseState == UserInteractiveObject.InteractionState.IdleOver && legendBox.m_bHighlightSeriesWhenMouseOverTitle) || surfaceSeries.IsHighlighted())
                {
                    fontColor = legendBox.m_colorHighlightColor;
                }

                if (!LegendScaleHelper.IsGradient(surfaceSeries.m_palette))
                {
                    headingHeightSumSingle = 0;
                }

            }
            else if (series is PointLineSeriesPolar)
            {
                PointLineSeriesPolar lineSeries = series as PointLineSeriesPolar;
                if ((lineSeries.m_mouseState == UserInteractiveObject.InteractionState.IdleOver && legendBox.m_bHighlightSeriesWhenMouseOverTitle) || lineSeries.IsHighlighted())
                {
                    fontColor = legendBox.m_colorHighlightColor;
                }

                if (!LegendScaleHelper.IsGradient(lineSeries.m_palette))
                {
                    headingHeightSumSingle = 0;
                }
            }

            // These defaults remain the stored title rectangle if no title line passes the
            // hot-track check.
            lineX = 0;
            lineY = 0;
            titleWidth = 0;
            titleHeight = 0;

            // Reduces to "scale hidden or title placed at Top"; in that case the lines are drawn
            // level and stacked downward.
            if (!boxSurface.m_bVisible || (boxSurface.m_bVisible && boxSurface.m_surfaceScaleTitlePosition == SurfaceLegendBoxTitlePosition.Top))
            {
                lineX = iLinePosX + pt1.X;
                // Example: iLinePosY 10, pt1.Y 4, three preceding slots and a pitch of 14 give
                // lineY = 10 + 42 + 4 = 56.
                lineY = iLinePosY + ((nMaxLinesAdjusted) * minHeightSingleField) + pt1.Y;

                for (int iTitleMinValLine = 0; iTitleMinValLine < titleLines.Length; iTitleMinValLine++)
                {
                    string titleLine = titleLines[iTitleMinValLine];

                    //Measure
                    RectangleRD rectangleRD = this.dsvcm.Invoke(titleLine, legendboxTextFont);
                    RectangleRD rectCaption = new RectangleRD(lineX, lineY, rectangleRD.Width, rectangleRD.Height);
                    // rectCaption is passed by ref. A line for which the check fails is skipped
                    // entirely: it is not queued and not counted in the title size. When the
                    // returned rectangle is narrower than the measured text, FitTextToRect
                    // shortens titleLine to fit.
                    if (this.IsHotTrackPixelWithinLegendBox(legendBox, ref rectCaption, false))
                    {
                        if (rectCaption.Width < rectangleRD.Width)
                        {
                            this.FitTextToRect(ref titleLine, legendboxTextFont, this.dsvcm, ref rectCaption, lineX);
                        }

                        // The TextData must be added first, because the batch item takes a ref to
                        // the m_rectCheckBox of the last list entry.
                        destList.Add(new TextData(titleLine, RectangleRD.Empty, false));

                        batch.Add(new BatchTextDrawItem(
                            boxSurface, 
                            null, 
                            titleLine, 
                            new PointFloat(iLinePosX + pt1.X, iLinePosY + (iTitleMinValLine + nMaxLinesAdjusted) * minHeightSingleField + pt1.Y), 
                            legendboxTextFont, 
                            fontColor, 
                            Alignment.Center, 
                            Alignment.Center, 
                            0, 
                            ref destList[destList.Count - 1].m_rectCheckBox));

                        // Height grows one pitch per line actually queued. Width becomes the
                        // widest queued line, re-measured after any shortening.
                        titleHeight += minHeightSingleField;

                        rect = this.dsvcm.Invoke(titleLine, legendboxTextFont);
                        int textWidth = (int)rect.Width;
                        if (titleWidth < textWidth)
                        {
                            titleWidth = textWidth;
                        }
                    }
                }
            }
            else
            {
                // Rotated title beside a visible scale. If the scale's length is below
                // iMinScaleSize, the checkbox is moved down by the shortfall; for example, a
                // minimum of 100 and a length of 80 add 20.
                if (boxSurface.m_iScaleSizeDim1 < iMinScaleSize)
                {
                    iCheckBoxOffsetY += iMinScaleSize - boxSurface.m_iScaleSizeDim1;
                }

                // Rotated lines advance along X by one pitch each, starting half a pitch before
                // the slot position, so the first line is centred on its slot.
                lineX = iLinePosX + nMaxLinesAdjusted * minHeightSingleField + pt1.X - (minHeightSingleField / 2);
                lineY = iLinePosY + pt1.Y;
                for (int iTitleMinValLine = 0; iTitleMinValLine < titleLines.Length; iTitleMinValLine++)
                {
                    string titleLine = titleLines[iTitleMinValLine];
                    destList.Add(new TextData(titleLine, RectangleRD.Empty, false));

                    batch.Add(new BatchTextDrawItem(
                        boxSurface, 
                        null, 
                        titleLine, 
                        new PointFloat(iLinePosX + (iTitleMinValLine + nMaxLinesAdjusted) * minHeightSingleField + pt1.X - (minHeightSingleField / 2), iLinePosY + pt1.Y), 
                        legendboxTextFont, 
                        fontColor,
                        Alignment.Center,
                        Alignment.Far,
                        90.0, 
                        ref destList[destList.Count - 1].m_rectCheckBox));

                    // For 90-degree text the measured height adds to the title width and the
                    // largest measured width becomes the title height. No hot-track check or
                    // fitting is applied on this path.
                    RectangleRD rect1 = this.dsvcm.Invoke(titleLine, legendboxTextFont);
                    titleWidth += (int)rect1.Height;

                    int textHeight = (int)rect1.Width;
                    if (titleHeight < textHeight)
                    {
                        titleHeight = textHeight;
                    }
                }

                // The stored rectangle's top is moved up by the tallest rotated line, so the
                // rectangle ends at the anchor Y.
                lineY -= titleHeight;
            }

            //Store the title area in the series
            if (series is SeriesBaseXY)
            { 
                (series as SeriesBaseXY).m_legendItemInfo.m_rectTitle = new RectangleRD(lineX, lineY, titleWidth, titleHeight);
            }
            else if (series is SeriesBase3D)
            {
                (series as SeriesBase3D).m_legendItemInfo.m_rectTitle = new RectangleRD(lineX, lineY, titleWidth, titleHeight);
            }
            else if (series is PointLineSeriesPolar)
            {
                (series as PointLineSeriesPolar).m_legendItemInfo.m_rectTitle = new RectangleRD(lineX, lineY, titleWidth, titleHeight);
            }

            // Steps and max-value text appear only for a visible scale; the title above is laid
            // out either way.
            if (boxSurface != null && boxSurface.m_bVisible)
            {
                // ptTitle is passed as the step renderer's pt1, so step positions are relative to
                // it rather than to this method's pt1.
                RenderScaleStepsVertical(iLinePosX, iLinePosY, heightSingleItem, series, bOldFormat, m_contourLineWidth, minValueNumberColor, fillStyle, palette, legendBox, ptTitle, destList, batch);
                //End scale

                if (!string.IsNullOrEmpty(strMaxValProperty))
                {
                    //Listing max values
                    string[] maxLines = strMaxValProperty.Split('\n');

                    //Measure
                    int heightFontMaxVal = (int) this.dsvcm.Invoke(maxLines[0], font).Height;

                    // Max-value lines start at pt3, one item height plus half the heading height
                    // lower, and each following line goes down by the first line's height.
                    int maxPosX = pt3.X;
                    int maxPosY = pt3.Y + heightSingleItem + headingHeightSumSingle / 2;
                    for (int iTitleMaxValLine = 0; iTitleMaxValLine < maxLines.Length; iTitleMaxValLine++)
                    {
                        string maxLine = maxLines[iTitleMaxValLine];
                        destList.Add(new TextData(maxLine, RectangleRD.Empty, false));

                        batch.Add(new BatchTextDrawItem(
                            boxSurface, 
                            null, 
                            maxLine, 
                            new PointFloat(iLinePosX + maxPosX, iLinePosY + maxPosY), 
                            font, 
                            legendBox.m_colorMaxValueText,
                            Alignment.Center,
                            Alignment.Center, 
                            0, 
                            ref destList[destList.Count-1].m_rectCheckBox));

                        // Every line advances by the first line's height, so mixed line heights
                        // are not measured individually.
                        maxPosY += heightFontMaxVal;
                    }
                }
            }

            // The checkbox is rendered only when the legend box enables checkboxes, and it uses
            // the possibly shifted iCheckBoxOffsetY.
            if (legendBox.m_bShowCheckboxes)
            {
                this.RenderSeriesCheckBox(series, iCheckBoxOffsetX, iCheckBoxOffsetY, heightSingleItem, legendBox);
            }
        }

        /// <summary>
        /// Horizontal counterpart of RenderSurfaceScaleVertical with the same title and highlight
        /// rules. Here the line pitch comes from the first title line in fontLegendBoxSurface,
        /// there is no minimum scale size adjustment, max-value lines are listed upward from pt3 in
        /// reverse order, and polar series store their title area through SeriesBasePolar.
        /// </summary>
        private void RenderSurfaceScaleHorizontal(
            int iLinePosX, 
            int iLinePosY, 
            int iCheckBoxOffsetX, 
            int iCheckBoxOffsetY,
            object series, 
            SharedFont fontLegendBoxSurface, 
            bool bShowMinValue, 
            bool bShowMaxValue,
            double m_contourLineWidth, 
            ColorRD minValueNumberColor, 
            SurfaceFillStyle fillStyle, 
            BorderedFilledTitle title,
            ValueRangePalette palette, 
            string strMaxValProperty, 
            int heightSingleItem, 
            int nLinesTotal, 
            ref PointInt pt1, 
            ref PointInt ptTitle,
            ref PointInt pt3, 
            List<TextData> destList, 
            List<BatchTextDrawItem> batch, 
            LegendBoxBase legendBox)
        {
            //If not visible, abort
            if (!bShowMaxValue)
            {
                // Nothing is queued, stored or rendered, including the checkbox.
                return;
            }

            // A null result is only guarded against at the visibility check further down; the
            // title condition reads it before that.
            LegendBoxSurfaces boxScale = GetScaleObject(legendBox);

            string[] titleLines = title.m_strTitleText.Split('\n');
            SharedFont font = legendBox.m_fontLines;
            // Here the first title line's height serves as the pitch for all title lines.
            int headingHeightSumSingle = (int) this.dsvcm.Invoke(titleLines[0], fontLegendBoxSurface).Height;
            // The number of line slots before the title. For example, 4 total lines with a
            // one-line title give 3.
            int innerElevationY = nLinesTotal - titleLines.Length;

            // The base colour is replaced by the highlight colour in the type checks below under
            // the same rule as the vertical layout.
            ColorRD fontColor = legendBox.m_bUseSeriesTitlesColors ? GetSeriesTitleColor(series, legendBox.m_colorSeriesTitleText) : legendBox.m_colorSeriesTitleText;

            int lineX;
            int lineY;
            int titleWidth;
            int titleHeight;

            if (series is IntensitySeriesBase)
            {
                IntensitySeriesBase intSeries = series as IntensitySeriesBase;
                if ((intSeries.m_mouseState == UserInteractiveObject.InteractionState.IdleOver && legendBox.m_bHighlightSeriesWhenMouseOverTitle) || intSeries.IsHighlighted())
                {
                    fontColor = legendBox.m_colorHighlightColor;
                }
            }
            else if (series is SurfaceSeries3DBase)
            {
                SurfaceSeries3DBase surfaceSeries = series as SurfaceSeries3DBase;
                if ((surfaceSeries.m_mouseState == UserInteractiveObject.InteractionState.IdleOver && legendBox.m_bHighlightSeriesWhenMouseOverTitle) || surfaceSeries.IsHighlighted())
                {
                    fontColor = legendBox.m_colorHighlightColor;
                }
            }
            else if (series is PointLineSeriesPolar)
            {
                PointLineSeriesPolar lineSeries = series as PointLineSeriesPolar;
                if ((lineSeries.m_mouseState == UserInteractiveObject.InteractionState.IdleOver && legendBox.m_bHighlightSeriesWhenMouseOverTitle) || lineSeries.IsHighlighted())
                {
                    fontColor = legendBox.m_colorHighlightColor;
                }
            }

            // These stay as the stored title rectangle when no line is queued on the level-title
            // path.
            lineX = 0;
            lineY = 0;
            titleWidth = 0;
            titleHeight = 0;

            // True when the scale is hidden or the title is at the Top; otherwise the title is
            // drawn rotated.
            if (!boxScale.m_bVisible || (boxScale.m_bVisible && boxScale.m_surfaceScaleTitlePosition == SurfaceLegendBoxTitlePosition.Top))
            {

                lineX = iLinePosX + pt1.X;
                // Example: iLinePosY 0, pt1.Y 6, three preceding slots and a pitch of 12 give
                // lineY = 42.
                lineY = iLinePosY + ((innerElevationY) * headingHeightSumSingle) + pt1.Y;

                for (int iTitleMinValLine = 0; iTitleMinValLine < titleLines.Length; iTitleMinValLine++)
                {
                    string titleLine = titleLines[iTitleMinValLine];

                    //Measure
                    RectangleRD rectForLine = this.dsvcm.Invoke(titleLine, fontLegendBoxSurface);
                    RectangleRD rectCaption = new RectangleRD(lineX, lineY, rectForLine.Width, rectForLine.Height);
                    // Lines that fail the hot-track check are skipped; lines whose returned
                    // rectangle is narrower than the measured text are shortened by FitTextToRect.
                    if (this.IsHotTrackPixelWithinLegendBox(legendBox, ref rectCaption, false))
                    {
                        if (rectCaption.Width < rectForLine.Width)
                        {
                            this.FitTextToRect(ref titleLine, fontLegendBoxSurface, this.dsvcm, ref rectCaption, lineX);
                        }

                        // Must precede the batch item, which references this entry's
                        // m_rectCheckBox.
                        destList.Add(new TextData(titleLine, RectangleRD.Empty, false));

                        batch.Add(new BatchTextDrawItem(
                            boxScale, 
                            null, 
                            titleLine, 
                            new PointFloat(iLinePosX + pt1.X, iLinePosY + (iTitleMinValLine + innerElevationY) * headingHeightSumSingle + pt1.Y), 
                            fontLegendBoxSurface, 
                            fontColor, 
                            Alignment.Center, 
                            Alignment.Center, 
                            0, 
                            ref destList[destList.Count - 1].m_rectCheckBox));


                        // Width comes from the rectangle returned by the hot-track check, not from
                        // re-measuring the shortened text as the vertical layout does.
                        int textWidth = (int) rectCaption.Width;
                        titleHeight += headingHeightSumSingle;

                        if (titleWidth < textWidth)
                        {
                            titleWidth = textWidth;
                        }
                    }
                }
            }
            else
            {
                // Rotated lines step along X by one pitch each with no half-pitch shift, unlike
                // the vertical layout.
                lineX = iLinePosX + innerElevationY * headingHeightSumSingle + pt1.X;
                lineY = iLinePosY + pt1.Y;
                for (int iTitleMinValLine = 0; iTitleMinValLine < titleLines.Length; iTitleMinValLine++)
                {
                    string titleLine = titleLines[iTitleMinValLine];
                    destList.Add(new TextData(titleLine, RectangleRD.Empty, false));

                    batch.Add(new BatchTextDrawItem(
                        boxScale, 
                        null,
                        titleLine,
                        new PointFloat(iLinePosX + (iTitleMinValLine + innerElevationY) * headingHeightSumSingle + pt1.X, iLinePosY + pt1.Y), 
                        fontLegendBoxSurface, 
                        fontColor,
                        Alignment.Center,
                        Alignment.Far,
                        90, 
                        ref destList[destList.Count - 1].m_rectCheckBox));

                    // For rotated text the measured height adds to width and the largest measured
                    // width becomes height.
                    RectangleRD rect1 = this.dsvcm.Invoke(titleLine, fontLegendBoxSurface);

                    int textHeight = (int)rect1.Height;
                    titleWidth += textHeight;

                    int textWidth = (int)rect1.Width;
                    if (titleHeight < textWidth)
                    {
                        titleHeight = textWidth;
                    }
                }

                // Moves the stored rectangle's top up by the tallest rotated line.
                lineY -= titleHeight;
            }

            //Store the title area in the series
            if (series is SeriesBaseXY)
            { 
                (series as SeriesBaseXY).m_legendItemInfo.m_rectTitle = new RectangleRD(lineX, lineY, titleWidth, titleHeight);
            }
            else if (series is SeriesBase3D)
            {
                (series as SeriesBase3D).m_legendItemInfo.m_rectTitle = new RectangleRD(lineX, lineY, titleWidth, titleHeight);
            }
            else if (series is SeriesBasePolar)
            {
                (series as SeriesBasePolar).m_legendItemInfo.m_rectTitle = new RectangleRD(lineX, lineY, titleWidth, titleHeight);
            }

            // Step bands and max-value text are rendered only for a visible scale.
            if (boxScale != null && boxScale.m_bVisible)
            {
                // ptTitle is the position passed on to the step renderer.
                RenderScaleStepsHorizontal(iLinePosX, iLinePosY, heightSingleItem, series, m_contourLineWidth, minValueNumberColor, fillStyle, palette, legendBox,
                    ptTitle, destList, batch);
                //End scale

                if (!string.IsNullOrEmpty(strMaxValProperty))
                {
                    //Listing max values
                    string[] saTitleMaxVal = strMaxValProperty.Split('\n');
                    // Max-value lines are anchored at pt3 and offset by iLinePosX/iLinePosY when
                    // queued.
                    int lineXMax = pt3.X;

                    //Measure
                    int heightMaxField = (int)dsvcm.Invoke(saTitleMaxVal[0], font).Height;

                    // The last split line goes at pt3.Y and earlier lines go above it. For
                    // example, "a\nb\nc" with a height of 12 puts c at pt3.Y, b 12 above and a 24
                    // above.
                    int lineYMax = pt3.Y;
                    for (int iTitleMaxValLine = 0; iTitleMaxValLine < saTitleMaxVal.Length; iTitleMaxValLine++)
                    {
                        //Lines are listed in inverse order.
                        string maxLine = saTitleMaxVal[saTitleMaxVal.Length - iTitleMaxValLine - 1];
                        destList.Add(new TextData(maxLine, RectangleRD.Empty, false));

                        batch.Add(new BatchTextDrawItem(
                            boxScale, 
                            null, 
                            maxLine, 
                            new PointFloat(iLinePosX + lineXMax, iLinePosY + lineYMax), 
                            font, 
                            legendBox.m_colorMaxValueText,
                            Alignment.Center,
                            Alignment.Center,
                            0, 
                            ref destList[destList.Count-1].m_rectCheckBox));

                        // Each step moves up by the first line's height.
                        lineYMax -= heightMaxField;
                    }
                }
            }


            // The checkbox call here does not check m_bShowCheckboxes.
            this.RenderSeriesCheckBox(series, iCheckBoxOffsetX, iCheckBoxOffsetY, heightSingleItem, legendBox);
        }

        /// <summary>
        /// Draws the palette steps as bands stacked along Y, each band's pixel height proportional
        /// to its value span, with fractional pixels carried forward. When contour lines are on, it
        /// adds divider strips, boundary value labels and a border. With bOldFormat false the first
        /// step sits at the bottom and bands grow upward; with bOldFormat true they run top-down
        /// from the scale start. Labels are queued into list and batch and skipped when they would
        /// overlap earlier ones; fills and the border are drawn immediately.
        /// </summary>
        private void RenderScaleStepsVertical(
            int iLinePosX, 
            int iLinePosY,
            int heightSingleItem, 
            object series, 
            bool bOldFormat, 
            double m_contourLineWidth, 
            ColorRD minValueNumberColor, 
            SurfaceFillStyle fillStyle,
            ValueRangePalette palette, 
            LegendBoxBase legendBox, 
            PointInt pt1, 
            List<TextData> list, 
            List<BatchTextDrawItem> batch)
        {
            // The scale settings supply size, border width, grid size and border colour.
            LegendBoxSurfaces boxSurface = GetScaleObject(legendBox);
            ColorRD textColor = legendBox.m_colorLegendLabelsText;
            // Labels use a cloned copy of the legend box's m_fontSizes.
            SharedFont font = ExtensionsClass.CloneFont(legendBox.m_fontSizes);

            // The grid width and height are passed to every DrawScaleStepGrid call.
            SizeDoubleXY sizeGrid = boxSurface.m_sizeGrid;

            //The top of the scale
            float nDrawn_options_title_start_x = pt1.Y + heightSingleItem;

            // The divider strip thickness, which stays 0 when the series' contour lines are off or
            // the type is not listed.
            float contourLineMargin = 0.0F;

            //Compensate border width of a scale
            float borderWidth = boxSurface.m_iScaleBorderWidth;
                
            // m_iScaleSizeDim1 is the scale length along Y that the bands share; m_iScaleSizeDim2
            // is the band width along X.
            float widthScale = boxSurface.m_iScaleSizeDim2;
            float heightScale = boxSurface.m_iScaleSizeDim1;
            // width and height start as the scale's top-left corner, relative to
            // iLinePosX/iLinePosY, moved in by the border width.
            float width = pt1.X + borderWidth;
            float height = nDrawn_options_title_start_x + borderWidth;

            // Each listed surface type uses m_contourLineWidth as the divider thickness unless its
            // contour lines are Off; polar line series get no dividers.
            if (series is WaterfallSeries3D)
            { 
                contourLineMargin = (float) (((WaterfallSeries3D) series).m_contourLineStyle == ContourLineStyle.Off ? 0 : m_contourLineWidth);
            }
            else if (series is SurfaceGridSeries3D)
            {
                contourLineMargin = (float)(((SurfaceGridSeries3D)series).m_contourLineType == Arction.WinForms.Charting.SeriesXY.ContourLineType.Off ? 0 : m_contourLineWidth);
            }
            else if (series is SurfaceMeshSeries3D)
            {
                contourLineMargin = (float)(((SurfaceMeshSeries3D)series).m_contourLineType == Arction.WinForms.Charting.SeriesXY.ContourLineType.Off ? 0 : m_contourLineWidth);
            }
            else if (series is IntensitySeriesBase)
            {
                contourLineMargin = (float)(((IntensitySeriesBase)series).m_contourLineType == Arction.WinForms.Charting.SeriesXY.ContourLineType.Off ? 0 : m_contourLineWidth);
            }
            else if (series is SeriesPolar.PointLineSeriesPolar)
            {
                contourLineMargin = 0;
            }

            // Rounds the thickness to the nearest whole pixel for the non-negative widths used
            // here; for example, 1.5 becomes 2 and 1.4 becomes 1.
            contourLineMargin = (int)(contourLineMargin + 0.5F);

            // In the new format the cursor starts at the bottom of the scale and moves up as bands
            // are placed.
            if (!bOldFormat)
            {
                height += heightScale;
            }

            //Offset
            float x = iLinePosX + width;

            // Palette steps are recomputed when the valid or interpolation step lists are missing
            // or their counts differ from m_listSteps.
            int nPaletteSteps = palette.m_listSteps != null ? palette.m_listSteps.Count : 0;
            if (palette.m_listValidSteps == null || palette.m_listValidSteps.Count != nPaletteSteps || palette.m_listInterpolationSteps == null || palette.m_listInterpolationSteps.Count != nPaletteSteps)
            {
                palette.UpdatePaletteSteps();
            }

            
            // The bands follow the interpolation steps, not m_listSteps. An empty list draws
            // nothing, not even the border.
            List<PaletteStep> contourMaxPaletteSteps = palette.m_listInterpolationSteps;
            int nMaxValPaletteSteps = contourMaxPaletteSteps.Count;
            if (nMaxValPaletteSteps < 1)
            {
                return;
            }

            // Pixels left for colour after the dividers between steps. For example, a length of
            // 200 with 5 steps and 2-pixel dividers gives 200 - 4*2 = 192.
            double nPromOpt = heightScale;
            if (0 < nMaxValPaletteSteps)
            {
                nPromOpt -= (nMaxValPaletteSteps - 1) * contourLineMargin;
            }

            string nSymbolItem = "";
            RectangleRD krange = RectangleRD.Empty;

            // No room for colour means nothing is drawn.
            if (nPromOpt <= 0)
            {
                return;
            }

            double nLinePosX = 0;

            // myMaxValue is the whole value span from the palette minimum to the last step's max;
            // m_dMinValueDouble is first used as the first step's span.
            double myMaxValue = 1;
            double m_dMinValueDouble = 1;
            if (0 < nMaxValPaletteSteps)
            {
                myMaxValue = contourMaxPaletteSteps[nMaxValPaletteSteps - 1].m_dMaxValue -
                             palette.m_dMinValue;
                m_dMinValueDouble = System.Math.Abs(contourMaxPaletteSteps[0].m_dMaxValue - palette.m_dMinValue);
            }


            // The first band's ideal height. The cast truncates it to whole pixels, and the lost
            // fraction is kept in nLinePosX to carry into later bands. For example, 192 * 30 / 100
            // = 57.6 gives a 57-pixel band and a carry of 0.6.
            nLinePosX = nPromOpt * m_dMinValueDouble / myMaxValue;
                
            float nLoo_xblock = (int)(nPromOpt * m_dMinValueDouble / myMaxValue);
            nLinePosX -= nLoo_xblock;

            if (!bOldFormat)
            {
                // New format: move the cursor up so the first band ends at the scale bottom.
                height -= nLoo_xblock;
            }

            // These two values begin as the scale's bottom and top edges for the border and are
            // revised after the bands are drawn.
            float z_maxval_color_height = iLinePosY + height + nLoo_xblock;
            float z_color_start = iLinePosY + nDrawn_options_title_start_x;

            // The first band's rectangle, at the cursor, for both formats.
            RectangleRD rect = new RectangleRD(x, iLinePosY + height, widthScale, nLoo_xblock);
            // The view's active coordinate area is set to the band, truncated to whole numbers,
            // before each step's fill is created.
            m_viewXY.CoordActiveView = new RectangleRD((int)rect.X, (int)rect.Y, (int)rect.Width, (int)rect.Height);

            // The fill for step index 0; it is disposed and rebuilt for each later step and reused
            // for the divider colours.
            Fill fill = CreateStepFill(fillStyle, palette, contourMaxPaletteSteps, minValueNumberColor, 0, false, bOldFormat);
                
                
            float panData_viewXPosY = (float) sizeGrid.Width;
            float ex2_thick = (float) sizeGrid.Height;
            RectangleRD container = rect;
            // The band, and then its grid, are drawn only where the hot-track check accepts them.
            // The grid is clipped to the returned container, and the previous clip is restored
            // afterwards.
            if (this.IsHotTrackPixelWithinLegendBox(legendBox, ref container, false))
            {
                FillScaleStep(fillStyle, rect, fill, container);
                    
                RectangleRD clipRectPrev = m_rd.GetClipRect();
                m_rd.SetClipRect(container);
                // The first band's grid gets its bottom edge and a height one pixel less than the
                // band; later bands pass their full height.
                DrawScaleStepGrid(
                    series, 
                    x, 
                    iLinePosY + height + nLoo_xblock, 
                    panData_viewXPosY, 
                    ex2_thick, 
                    widthScale, 
                    nLoo_xblock - 1, 
                    contourMaxPaletteSteps, 
                    0, 
                    bOldFormat);
                m_rd.SetClipRect(clipRectPrev);
            }

            // The divider after the first band. In the new format it sits directly above the band.
            // In the old format the cursor first moves past the band, so the divider sits below
            // it, and then the cursor moves past the divider.
            if (0 < contourLineMargin)
            {
                //Margin for the first deviding line
                if (!bOldFormat)
                {
                    height -= (float) contourLineMargin;
                }
                else
                {
                    height += nLoo_xblock;
                }

                rect =
                    new RectangleRD(
                        (int) x, 
                        (int) (iLinePosY + height), 
                        widthScale, 
                        (float) (contourLineMargin));

                // The reused fill is switched to a solid colour set by GetStepDividerColor for
                // step 0.
                fill.m_BackPaintColor = GetStepDividerColor(series, contourMaxPaletteSteps, 0);
                fill.m_enumGradientFillType = GradientFill.Solid;
                fill.m_enumStyle = RectFillStyle.ColorOnly;
                RectangleRD recte = new RectangleRD(rect.X, rect.Y, rect.Width, rect.Height);
                if (this.IsHotTrackPixelWithinLegendBox(legendBox, ref recte, false))
                {
                    FillRectangle(rect, fill, true, recte);
                }


                //Margin for the first color sample
                if (bOldFormat)
                {
                    height += (float) contourLineMargin;
                }
            }
            else
            {
                // Without dividers the old format only needs to move past the first band.
                if (bOldFormat)
                {
                    height += nLoo_xblock;
                }
            }


            // Index -1 asks for the minimum value text. Labels sit to the right of the scale at x
            // + widthScale + heightSingleItem + borderWidth.
            string z_symbols_title = LegendScaleHelper.GetStepValueText(series, palette, -1);
            float z_maxval_color_height_by_title_width_3 = x + widthScale + heightSingleItem + borderWidth;
            float z_title_start_x = 0;
            if (!string.IsNullOrEmpty(z_symbols_title))
            {
                krange = dsvcm.Invoke(z_symbols_title, font);
                // The new format puts the minimum label at the scale's bottom edge; the old format
                // puts it at the top.
                z_title_start_x = iLinePosY + nDrawn_options_title_start_x + heightScale + borderWidth;
                if (bOldFormat)
                {
                    z_title_start_x = iLinePosY + nDrawn_options_title_start_x + borderWidth;
                }
                krange.Location = new PointFloat((float) (int) z_maxval_color_height_by_title_width_3, (float) (int) z_title_start_x);

                // The minimum label is queued only when the palette enables it, but it is
                // positioned either way.
                if (palette.m_bShowMinValueLegendLabel)
                {
                    list.Add(new TextData(z_symbols_title, krange, false));

                    batch.Add(new BatchTextDrawItem(
                        boxSurface, 
                        null, 
                        z_symbols_title, 
                        new PointFloat(z_maxval_color_height_by_title_width_3, z_title_start_x), 
                        font, 
                        textColor,
                        Alignment.Center,
                        Alignment.Near, 
                        0, 
                        ref list[list.Count - 1].m_rectCheckBox));
                }
            }


            // Bands for steps 1 to n-1 continue from the cursor in the chosen direction.
            for (int i = 1; i < nMaxValPaletteSteps; i++)
            {
                // The step's value span, from the previous step's max to its own.
                m_dMinValueDouble = contourMaxPaletteSteps[i].m_dMaxValue -
                                    contourMaxPaletteSteps[i - 1].m_dMaxValue;

                // Carries fractional pixels so the band heights add up to the available space. For
                // example, a carry of 0.6 and a raw height of 38.5 give a band of 38, then the
                // carry becomes 1.1, so the band grows to 39 and 0.1 is carried on.
                double nLoo_maxheight_real = m_dMinValueDouble * nPromOpt / myMaxValue;

                nLoo_xblock = (int) nLoo_maxheight_real;
                nLoo_maxheight_real -= (double) nLoo_xblock;
                nLinePosX += nLoo_maxheight_real;
                if (1.0 <= nLinePosX)
                {
                    nLoo_xblock += 1;
                    nLinePosX -= 1;
                }

                // New format: move the cursor up by this band before placing it.
                if (!bOldFormat)
                {
                    height -= nLoo_xblock;
                }

                z_title_start_x = iLinePosY + height;
                rect = new RectangleRD((float) x, z_title_start_x, widthScale, (float) nLoo_xblock);

                // Each step gets a fresh fill; the previous one is disposed first.
                if (fill != null)
                {
                    fill.Dispose();
                }

                fill = CreateStepFill(fillStyle, palette, contourMaxPaletteSteps, minValueNumberColor, i, false, bOldFormat);
                m_viewXY.CoordActiveView = new RectangleRD((int) rect.X, (int) rect.Y, (int) rect.Width,
                    (int) rect.Height);


                // Same hot-track, fill, clip and grid sequence as for the first band, using the
                // full band height.
                container = rect;
                if (this.IsHotTrackPixelWithinLegendBox(legendBox, ref container, false))
                {
                    FillScaleStep(fillStyle, rect, fill, container);

                    RectangleRD clipRectPrev = m_rd.GetClipRect();
                    m_rd.SetClipRect(container);
                    DrawScaleStepGrid(
                        series, 
                        x, 
                        (float) (z_title_start_x + nLoo_xblock), 
                        panData_viewXPosY,
                        ex2_thick, 
                        widthScale, 
                        nLoo_xblock, 
                        contourMaxPaletteSteps, 
                        i, 
                        bOldFormat);
                    m_rd.SetClipRect(clipRectPrev);
                }



                /*Deviding line */
                if (!bOldFormat)
                {
                    // New format: make room above the band for the divider. Old format: move below
                    // the band.
                    height -= (float) contourLineMargin;
                }
                else
                {
                    height += nLoo_xblock;
                }

                z_title_start_x = iLinePosY + height;

                // Inner dividers are placed only between steps; the divider at the far end of the
                // scale is drawn after the loop.
                if (0 < contourLineMargin && i < nMaxValPaletteSteps - 1)
                {
                    rect =
                        new RectangleRD(
                            (int) x, 
                            (float) (int) (z_title_start_x), 
                            widthScale,
                            (float) (contourLineMargin));
                    fill.m_BackPaintColor = GetStepDividerColor(series, contourMaxPaletteSteps, i);
                    fill.m_enumStyle = RectFillStyle.ColorOnly;
                    fill.m_enumGradientFillType = GradientFill.Solid;
                    RectangleRD recte = new RectangleRD(rect.X, rect.Y, rect.Width, rect.Height);
                    if (this.IsHotTrackPixelWithinLegendBox(legendBox, ref recte, false))
                    {
                        FillRectangle(rect, fill, true, recte);
                    }
                }

                z_title_start_x = iLinePosY + height;

                // The label for the boundary between steps i-1 and i uses the text of step i-1 and
                // is placed near the divider between those bands.
                nSymbolItem = LegendScaleHelper.GetStepValueText(series, palette, i - 1);
                krange = dsvcm.Invoke(nSymbolItem, font);
                if (!bOldFormat)
                {
                    z_title_start_x += contourLineMargin + nLoo_xblock + contourLineMargin / 2.0F;
                }
                else
                {
                    z_title_start_x += -nLoo_xblock + contourLineMargin / 2.0F;
                }

                krange.Location =
                    new PointFloat((float) (int) z_maxval_color_height_by_title_width_3, (float) (int) z_title_start_x);

                // Inner boundary labels are queued only if they do not overlap any TextData
                // already in list and step i-1 enables its label.
                if (i < (nMaxValPaletteSteps - 1) && !IsOverlapping(list, krange))
                {
                    if (contourMaxPaletteSteps[i - 1].m_bShowLegendLabel)
                    {
                        list.Add(new TextData(nSymbolItem, krange, false));

                        batch.Add(new BatchTextDrawItem(
                            boxSurface, 
                            null, 
                            nSymbolItem, 
                            new PointFloat(z_maxval_color_height_by_title_width_3, z_title_start_x), 
                            font, 
                            textColor,
                            Alignment.Center,
                            Alignment.Near, 
                            0, 
                            ref list[list.Count - 1].m_rectCheckBox));
                    }
                }
                else if (i == (nMaxValPaletteSteps - 1))
                {
                    string symbols_text_n1 = LegendScaleHelper.GetStepValueText(series, palette, nMaxValPaletteSteps - 1);
                    RectangleRD contLineRect = dsvcm.Invoke(symbols_text_n1, font);
                    // The comparison position is the scale start plus another heightSingleItem,
                    // moved by half the label height: down in the old format, up in the new one.
                    float lastLabelY = iLinePosY + nDrawn_options_title_start_x + heightSingleItem;
                    if (bOldFormat)
                    {
                        lastLabelY += contLineRect.Height / 2;
                    }
                    else
                    {
                        lastLabelY -= contLineRect.Height / 2;
                    }

                    contLineRect.Location =
                        new PointFloat(
                            (float) (int) z_maxval_color_height_by_title_width_3, 
                            (float) (int) lastLabelY);
                    if (contourMaxPaletteSteps[i - 1].m_bShowLegendLabel && !IsOverlapping(list, krange))
                    {
                        if (!IsOverlapping(new List<TextData>() { new TextData(nSymbolItem, krange, false) }, 
                            contLineRect))
                        {
                            list.Add(new TextData(nSymbolItem, krange, false));

                            batch.Add(new BatchTextDrawItem(
                                boxSurface, 
                                null, 
                                nSymbolItem, 
                                new PointFloat(z_maxval_color_height_by_title_width_3, z_title_start_x), 
                                font, 
                                textColor,
                                Alignment.Center,
                                Alignment.Near, 
                                0, 
                                ref list[list.Count - 1].m_rectCheckBox));
                        }
                    }
                }

                // Old format: move past the divider area before the next band.
                if (bOldFormat)
                {
                    height += (float) contourLineMargin;
                }
            }

            /* Deviding line */
            if (0 < contourLineMargin && 0 < nMaxValPaletteSteps)
            {
                // The closing divider goes at the scale start edge in the new format and at the
                // far end in the old format, coloured for the last step.
                if (!bOldFormat)
                {
                    rect =
                        new RectangleRD(
                            (int) x, 
                            (float) (iLinePosY + nDrawn_options_title_start_x), 
                            widthScale,
                            (float) (contourLineMargin));
                }
                else
                {
                    rect =
                        new RectangleRD(
                            (int) x, 
                            (float) (iLinePosY + nDrawn_options_title_start_x + heightScale),
                            widthScale, 
                            (float) (contourLineMargin));
                }

                fill.m_BackPaintColor = GetStepDividerColor(series, contourMaxPaletteSteps, nMaxValPaletteSteps - 1);

                fill.m_enumStyle = RectFillStyle.ColorOnly;
                fill.m_enumGradientFillType = GradientFill.Solid;
                RectangleRD rectangleRD = new RectangleRD(rect.X, rect.Y, rect.Width, rect.Height);
                if (this.IsHotTrackPixelWithinLegendBox(legendBox, ref rectangleRD, false))
                {
                    FillRectangle(rect, fill, true, rectangleRD);
                }
            }

            // The last fill is released before the label and border steps, which do not use it.
            if (fill != null)
            {
                fill.Dispose();
                fill = null;
            }

            // New format: the border top and the max label move to the last rectangle built. Old
            // format: the border bottom and the max label move to that rectangle's lower edge, and
            // the top moves in by the border width.
            if (!bOldFormat)
            {
                z_color_start = rect.Y;
                z_title_start_x = z_color_start;
            }
            else
            {
                z_color_start += borderWidth;
                z_maxval_color_height = rect.Y + rect.Height;
                z_title_start_x = z_maxval_color_height;
            }


            // The last step's value text is placed at the far end of the scale. It is queued with
            // an empty rectangle, so later overlap checks cannot hit it.
            if (contourMaxPaletteSteps[nMaxValPaletteSteps - 1].m_bShowLegendLabel)
            {
                nSymbolItem = LegendScaleHelper.GetStepValueText(series, palette, nMaxValPaletteSteps - 1);
                krange = dsvcm.Invoke(nSymbolItem, font);

                list.Add(new TextData(nSymbolItem, RectangleRD.Empty, false));

                batch.Add(new BatchTextDrawItem(
                    boxSurface, 
                    null, 
                    nSymbolItem, 
                    new PointFloat(z_maxval_color_height_by_title_width_3, z_title_start_x),
                    font, 
                    textColor,
                    Alignment.Center,
                    Alignment.Near, 
                    0, 
                    ref list[list.Count-1].m_rectCheckBox));
            }


            // The border rectangle reaches half a border width beyond the scale on each side, plus
            // one pixel in width and height.
            float boxCoordY = z_color_start - borderWidth / 2.0F;
            float positionX = x - borderWidth / 2.0F;
            float rightContourX = x + widthScale + borderWidth / 2.0F;
            float boxCoordY2 = z_maxval_color_height + borderWidth / 2.0F;
            RectangleRD recte1 = new RectangleRD(
                positionX, 
                boxCoordY, 
                rightContourX - positionX + 1, 
                boxCoordY2 - boxCoordY + 1);

            // The border is drawn only if the hot-track check accepts it, clipped to the returned
            // rectangle, with the previous clip restored.
            if (this.IsHotTrackPixelWithinLegendBox(legendBox, ref recte1, false))
            {
                RectangleRD clipRectPrev = m_rd.GetClipRect();
                m_rd.SetClipRect(recte1);

                // The points trace the top, right, bottom and left edges in turn; the horizontal
                // ones run half a border width past the side x values.
                DrawData lineCoords = m_rd.MakeLineDrawData(new PointFloat[]
                    {
                        new PointFloat(positionX - borderWidth / 2.0F, boxCoordY),
                        new PointFloat(rightContourX + borderWidth / 2.0F, boxCoordY), 
                        new PointFloat(rightContourX, boxCoordY),
                        new PointFloat(rightContourX, boxCoordY2),
                        new PointFloat(positionX - borderWidth / 2.0F, boxCoordY2),
                        new PointFloat(rightContourX + borderWidth / 2.0F, boxCoordY2), 
                        new PointFloat(positionX, boxCoordY2),
                        new PointFloat(positionX, boxCoordY)
                    },
                    true, borderWidth, Arction.RenderingDefinitions.LinePattern.Solid, 1, LineAntialias.None, 
                    boxSurface.m_borderTopColor.ToArgb(), LineJointMitering.Bevel, true, false);

                m_rd.DrawWithDrawData(lineCoords);
                // The draw data is released right after drawing, before the clip is restored.
                DrawData.Dispose(lineCoords);
                m_rd.SetClipRect(clipRectPrev);
            }
        }

        /// <summary>
        /// Returns the scale settings held by a 3D, XY or polar legend box, or null for any other
        /// legend box type.
        /// </summary>
        private LegendBoxSurfaces GetScaleObject(LegendBoxBase legendBox)
        {
            LegendBoxSurfaces result = null;
            if (legendBox is Arction.WinForms.Charting.Views.View3D.LegendBox3D)
            {
                result = (legendBox as Arction.WinForms.Charting.Views.View3D.LegendBox3D).m_legendBoxSurfaceScale;
            }
            else if (legendBox is Arction.WinForms.Charting.Views.ViewXY.LegendBoxXY)
            {
                result = (legendBox as Arction.WinForms.Charting.Views.ViewXY.LegendBoxXY).m_legendBoxIntensityScale;
            }
            else if (legendBox is Arction.WinForms.Charting.Views.ViewPolar.LegendBoxPolar)
            {
                result = (legendBox as Arction.WinForms.Charting.Views.ViewPolar.LegendBoxPolar).m_scale;
            }

            return result;
        }

        /// <summary>
        /// Fills one band. With FromSurfacePoints the band is cut into ColorSpectrumArray.Length -
        /// 1 slices along X, each filled from one spectrum colour to the next; any other style
        /// fills the whole band with the given fill. For example, a band 20 pixels wide with 5
        /// spectrum colours gives 4 slices of 5 pixels.
        /// </summary>
        private void FillScaleStep(
            SurfaceFillStyle fillStyle, 
            RectangleRD rect,  
            Fill fill, 
            RectangleRD container)
        {
            if (fillStyle == SurfaceFillStyle.FromSurfacePoints)
            {
                // Despite its name, this value is each slice's width along X.
                float height = rect.Width / (ColorSpectrumArray.Length - 1);
                float pos_x = rect.X;
                for (int i = 0; i < ColorSpectrumArray.Length - 1; i++)
                {
                    RectangleRD r = new RectangleRD(pos_x, rect.Y, height, rect.Height);
                    // Back and fore colours are consecutive spectrum entries, so adjacent slices
                    // share their boundary colour.
                    fill.m_BackPaintColor = ColorSpectrumArray[i];
                    fill.m_ForePaintColor = ColorSpectrumArray[i + 1];
                    this.FillRectangle(r, fill, true, container);

                    pos_x += height;
                }
            }
            else
            {
                // Non-spectrum styles use the step fill prepared by the caller as it is.
                this.FillRectangle(rect, fill, true, container);
            }

        }

        #endregion
    }
}
