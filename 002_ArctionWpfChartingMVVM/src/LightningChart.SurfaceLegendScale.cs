/*
 * Lays out legend-box entries for surface, intensity and polar series: title lines, a color scale
 * with value labels, units text and a checkbox. CreateSurfaceLegendItems and
 * CreateSurfaceLegendItemsWithScale each place the title either horizontally or rotated 90
 * degrees. They then hand the scale to csmjx or CreateHorizontalSurfaceScale and add the units
 * lines afterwards. Each text gets a key appended to textKeys just before its BatchTextDrawItem is
 * added to textItems, and the item takes a ref to that newest key's lmaqf field, so the two
 * appends must stay paired and in order.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Arction.RenderingDefinitions;
using Arction.Wpf.ChartingMVVM.SeriesBaseInternals;
using System.Runtime.InteropServices;


using Arction.Wpf.ChartingMVVM.Views.ViewXY;
using Arction.Wpf.ChartingMVVM.SeriesXY;
using Arction.Wpf.ChartingMVVM.SeriesPolar;
using Arction.Wpf.ChartingMVVM.Series3D;
using Arction.Wpf.ChartingMVVM.Series3DInternals;
using Arction.Wpf.ChartingMVVM.Axes;
using Arction.Wpf.ChartingMVVM.Views;
using Arction.Wpf.ChartingMVVM.RadarInternals;
using Arction.Wpf.ChartingMVVM.SeriesXYInternals;
using Arction.Wpf.ChartingMVVM.ViewXYInternals;
using Arction.Wpf.ChartingMVVM.AxesInternals;
using Arction.Wpf.ChartingMVVM.Markers;
using Arction.Wpf.ChartingMVVM.Tools;
using Arction.Wpf.ChartingMVVM.Annotations;
using Arction.Wpf.ChartingMVVM.IndicatorsInternals;
using Arction.Wpf.ChartingMVVM.Chart3DInternals;
using Arction.Wpf.ChartingMVVM.Titles;

using Arction.Wpf.ChartingMVVM.ExternalAPI;
using Arction.Wpf.ChartingMVVM.Custom;

namespace Arction.Wpf.ChartingMVVM
{
    /// <summary>
    /// Chart control.
    /// </summary>
    [System.ComponentModel.Description("Chart control.")]
    [DefaultProperty("ChartBackground")]
    public sealed partial class LightningChart :
        ContentControl,
        IWeakEventListener,
        IChartNode,
        IChartNodeInt,
        IDisposable
    {
        /// <summary>
        /// Builds one series' legend entry whose color scale is drawn by csmjx, and returns at once
        /// when the entry is not visible. Title and units text are appended to textKeys and
        /// textItems, and the title's bounding box is stored on the series. Checkboxes are created
        /// last, and only when the legend box shows them. titleOffset, scaleOffset and unitsOffset
        /// arrive by ref but are only read here.
        /// </summary>
        private void CreateSurfaceLegendItems(int x, int y, object series, Arction.RenderingDefinitions.SharedFont
            titleFont, int itemExtent, bool scaleOption, int checkboxX, int checkboxY, bool flag, bool visible, double contourLineWidth,
            ColorRD contourLineColor, SurfaceFillStyle fillStyle, BorderedFilledTitle title, ValueRangePalette palette, string
            units, int itemSpacing, int maxTitleLineCount, ref PointInt titleOffset, ref PointInt scaleOffset, ref PointInt
            unitsOffset, List<ryebv> textKeys, List<BatchTextDrawItem> textItems, LegendBoxBase
            legendBox)
        {
            if (!visible)
                return;

            // These surface-scale settings (visibility, title position, scale size) steer the
            // layout choices throughout the method.
            LegendBoxSurfaces surfaces = cslrn(legendBox);

            // Splitting on '\n' always yields at least one element; an empty title gives a single
            // empty line, so titleLines[0] below is always valid.
            string[] titleLines = title.m_strTitleText.Split(new char[] { '\n' });

            _ = title.xmhzl;

            SharedFont unitsFont = legendBox.m_fontUnitsText;

            int valueTextHeight;
            RectangleRD firstLineRect;

            int lineHeight, lineOffset;
            ColorRD titleColor;

            int itemX, itemY, itemWidth, itemHeight;

            // valueTextHeight is the height of a sample string from ryehn.relyo in the value font.
            // Only half of it is used later, to push the units text below the scale's value
            // labels.
            RectangleRD measured = rdxnq(ryehn.relyo(2950), legendBox.m_fontValueText);
            valueTextHeight = (int)measured.Height;

            // Every title line is assumed to be as tall as the first one; lineHeight is the step
            // between consecutive lines.
            firstLineRect = rdxnq(titleLines[0], titleFont);
            lineHeight = (int)firstLineRect.Height;

            // Shifts shorter titles down. With maxTitleLineCount 3 and a two-line title,
            // lineOffset is 1, so the title starts one lineHeight lower and its last line lands
            // where a three-line title's last line would.
            lineOffset = maxTitleLineCount - titleLines.Length;

            // With series title colors enabled, cslsh chooses the color from the series, given
            // legendBox.xmick as its second argument; otherwise xmick is used directly.
            titleColor = legendBox.m_bUseSeriesTitlesColors ? cslsh(series, legendBox.xmick) : legendBox.xmick;

            // For intensity, surface and polar series whose palette fails the ryedj.tatwp check,
            // no value-text height is reserved. This moves the units text up by half the measured
            // height. Other series types keep the measured height.
            if (series is IntensitySeriesBase)
            {
                if (!ryedj.tatwp((series as IntensitySeriesBase).m_palette))
                    valueTextHeight = 0;
            }
            else if (series is SurfaceSeries3DBase)
            {
                if (!ryedj.tatwp((series as SurfaceSeries3DBase).m_palette))
                    valueTextHeight = 0;
            }
            else if (series is PointLineSeriesPolar)
            {
                if (!ryedj.tatwp((series as PointLineSeriesPolar).m_palette))
                    valueTextHeight = 0;
            }

            // The title box starts empty and grows as each line is laid out; it stays empty if
            // every line is skipped.
            itemX = 0;
            itemY = 0;
            itemWidth = 0;
            itemHeight = 0;

            // Horizontal lines are used when the scale is hidden or its title position is Top. A
            // visible scale with any other title position gets rotated title lines instead.
            if (!surfaces.m_bVisible || (surfaces.m_bVisible && surfaces.m_surfaceScaleTitlePosition == SurfaceLegendBoxTitlePosition.Top))
            {
                // itemX and itemY are the top-left of the title box, already moved down by
                // lineOffset missing lines.
                itemX = x + titleOffset.X;
                itemY = y + lineOffset * lineHeight + titleOffset.Y;

                // Create box items
                for (int lineIndex = 0; lineIndex < titleLines.Length; lineIndex++)
                {
                    string line = titleLines[lineIndex];

                    RectangleRD lineSize = rdxnq(line, titleFont);

                    RectangleRD visibleRect = new RectangleRD(itemX, itemY, lineSize.Width, lineSize.Height);

                    // csmgn limits visibleRect to the legend box. A false result skips the line
                    // entirely: no key, no draw item, and no contribution to the box size.
                    if (!csmgn(legendBox, ref visibleRect, false))
                        continue;

                    // When the visible width is narrower than the text, csmgl shortens line in
                    // place to fit from itemX. The shortened text is what gets drawn and measured
                    // below.
                    if (visibleRect.Width < lineSize.Width)
                        csmgl(ref line, titleFont, rdxnq, ref visibleRect, itemX);

                    // The key is stored with an empty rectangle. The draw item built next binds to
                    // its lmaqf field by ref, which is why it indexes textKeys[Count - 1].
                    textKeys.Add(new ryebv(line, RectangleRD.Empty, false));

                    // Text items.

                    textItems.Add(new BatchTextDrawItem(surfaces,
                                        null,
                                        line,
                                        new PointFloat(x + titleOffset.X, y + (lineIndex + lineOffset) * lineHeight + titleOffset.Y),
                                        titleFont,
                                        titleColor,
                                        Alignment.Near,
                                        Alignment.Near,
                                        0.0,
                                        ref textKeys[textKeys.Count - 1].lmaqf));

                    // Height grows by one lineHeight per emitted line. Width becomes the widest
                    // emitted line, remeasured after any shortening.
                    itemHeight += lineHeight;

                    // The line is remeasured here because csmgl may have shortened it.
                    measured = rdxnq(line, titleFont);

                    int lineWidth = (int)measured.Width;
                    if (itemWidth < lineWidth)
                        itemWidth = lineWidth;
                }
            }
            else
            {
                // In the rotated layout the checkbox is pushed down when the scale's first
                // dimension is shorter than itemExtent. For example, itemExtent 120 and a 100 px
                // scale move it down 20 px.
                if (surfaces.m_iScaleSizeDim1 < itemExtent)
                    checkboxY += (itemExtent - surfaces.m_iScaleSizeDim1);

                // Rotated lines step along X by lineHeight per line, skipping lineOffset lines
                // first and backing off half a lineHeight.
                itemX = x + lineOffset * lineHeight + titleOffset.X - lineHeight / 2;
                itemY = y + titleOffset.Y;

                // Create box items
                for (int lineIndex = 0; lineIndex < titleLines.Length; lineIndex++)
                {
                    string line = titleLines[lineIndex];

                    // Unlike the horizontal branch, rotated lines are neither clipped nor
                    // shortened against the legend box.
                    textKeys.Add(new ryebv(line, RectangleRD.Empty, false));

                    // Text items.
                    textItems.Add(new BatchTextDrawItem(surfaces,
                                        null,
                                        line,
                                        new PointFloat(x + (lineIndex + lineOffset) * lineHeight + titleOffset.X - lineHeight / 2, y + titleOffset.Y),
                                        titleFont,
                                        titleColor,
                                        Alignment.Near,
                                        Alignment.Far,
                                        90,
                                        ref textKeys[textKeys.Count - 1].lmaqf));

                    // After a 90-degree turn, a line's height adds to the box width and its length
                    // sets the box height. Two 14 px lines, 80 and 60 px long, give a 28 by 80
                    // box.
                    RectangleRD lineSize = rdxnq(line, titleFont);

                    itemWidth += (int)lineSize.Height;

                    int lineWidth = (int)lineSize.Width;
                    if (itemHeight < lineWidth)
                        itemHeight = lineWidth;
                }
                // Rotated text runs upward from the anchor, so the recorded box top is moved up by
                // the box height.
                itemY -= itemHeight;
            }

            // Set size of the legendbox
            if (series is SeriesBaseXY)
                (series as SeriesBaseXY).xmiik.uasig = new RectangleRD(itemX, itemY, itemWidth, itemHeight);
            else if (series is SeriesBase3D)
                (series as SeriesBase3D).xmiik.uasig = new RectangleRD(itemX, itemY, itemWidth, itemHeight);
            else if (series is PointLineSeriesPolar)
                (series as PointLineSeriesPolar).xmiik.uasig = new RectangleRD(itemX, itemY, itemWidth, itemHeight);

            // Surface color legend.
            if (surfaces != null && surfaces.m_bVisible)
            {
                // csmjx draws the scale and its value labels for this layout and appends its texts
                // to the same textKeys and textItems lists.
                csmjx(x, y, itemSpacing, series, scaleOption, contourLineWidth, contourLineColor, fillStyle, palette, legendBox, scaleOffset, textKeys,
                    textItems);

                // Units text appears only alongside a visible scale, and only when units is
                // non-empty.
                if (!string.IsNullOrEmpty(units))
                {
                    string[] unitLines = units.Split(new char[] { '\n' });

                    // All units lines share the first line's height as their vertical step.
                    RectangleRD unitRect = rdxnq(unitLines[0], unitsFont);

                    int unitLineHeight = (int)unitRect.Height;

                    // The first units line sits at unitsOffset, lowered by itemSpacing plus half
                    // the value-text height. Each following line goes one unitLineHeight lower, in
                    // top-to-bottom order, relative to the entry origin x, y.
                    int unitX = unitsOffset.X;
                    int unitY = unitsOffset.Y + itemSpacing + valueTextHeight / 2;

                    for (int unitIndex = 0; unitIndex < unitLines.Length; unitIndex++)
                    {
                        string unitLine = unitLines[unitIndex];

                        textKeys.Add(new ryebv(unitLine, RectangleRD.Empty, false));

                        var unitItem = new BatchTextDrawItem(surfaces,
                                        null,
                                        unitLine,
                                        new PointFloat(x + unitX, y + unitY),
                                        unitsFont,
                                        legendBox.xmicm,
                                        Alignment.Near,
                                        Alignment.Near,
                                        0.0,
                                        ref textKeys[textKeys.Count - 1].lmaqf);

                        unitItem.m_rectFTextMeasured = rdxnq(unitLine, unitsFont);

                        textItems.Add(unitItem);

                        unitY += unitLineHeight;
                    }
                }
            }

            // Checkboxes.
            if (legendBox.m_bShowCheckboxes)
            {
                // checkboxY may already have been moved down in the rotated layout above.
                csmjz(series, checkboxX, checkboxY, itemSpacing, legendBox);
            }

            return;
        }

        /// <summary>
        /// Builds one series' legend entry whose color scale runs horizontally and is drawn by
        /// CreateHorizontalSurfaceScale. Unlike CreateSurfaceLegendItems, it switches the title to
        /// a highlight color on hover or highlight, and does not clip or shorten title lines. It
        /// also does not store the title box on the series, and it calls csmjz for checkboxes
        /// without checking m_bShowCheckboxes.
        /// </summary>
        private void CreateSurfaceLegendItemsWithScale(int x, int y, int checkboxX, int checkboxY, object series, SharedFont
            titleFont, bool flag, bool visible, double contourLineWidth, Arction.RenderingDefinitions.ColorRD
            contourLineColor, SurfaceFillStyle fillStyle, BorderedFilledTitle title, ValueRangePalette palette, string
            scaleText, string units, int itemSpacing, int maxTitleLineCount, ref PointInt titleOffset, ref PointInt scaleOffset, ref
            PointInt unitsOffset, List<ryebv> textKeys, List<BatchTextDrawItem> textItems,
            LegendBoxBase legendBox)
        {
            if (!visible)
                return;

            LegendBoxSurfaces surfaces = cslrn(legendBox);

            string[] titleLines = title.m_strTitleText.Split(new char[] { '\n' });

            SharedFont unitsFont = legendBox.m_fontUnitsText;

            // lineHeight is measured with the title's xmhzl font, while the lines themselves are
            // drawn and measured with titleFont.
            int lineHeight = (int)rdxnq(titleLines[0], title.xmhzl).Height;

            // Same line shift as in CreateSurfaceLegendItems: missing lines relative to
            // maxTitleLineCount push the title down.
            int lineOffset = maxTitleLineCount - titleLines.Length;

            // Same base color choice as in CreateSurfaceLegendItems; the checks below may replace
            // it with the highlight color.
            ColorRD titleColor = legendBox.m_bUseSeriesTitlesColors ? cslsh(series, legendBox.xmick) : legendBox.xmick;

            // For intensity, surface and polar series, the title takes legendBox.xmich in two
            // cases. The first is when the series is in the IdleOver state and
            // m_bHighlightSeriesWhenMouseOverTitle is set. The second is when IsHighlighted()
            // returns true. Other series types keep the color chosen above.
            if (series is IntensitySeriesBase)
            {
                IntensitySeriesBase intensitySeries = series as IntensitySeriesBase;

                if ((intensitySeries.xmhzw == UserInteractiveObject.InteractionState.IdleOver
                    && legendBox.m_bHighlightSeriesWhenMouseOverTitle)
                    || (intensitySeries.IsHighlighted()))
                {
                    titleColor = legendBox.xmich;
                }
            }
            else if (series is SurfaceSeries3DBase)
            {
                SurfaceSeries3DBase surfaceSeries = series as SurfaceSeries3DBase;

                if ((surfaceSeries.xmhzw == UserInteractiveObject.InteractionState.IdleOver
                    && legendBox.m_bHighlightSeriesWhenMouseOverTitle)
                    || (surfaceSeries.IsHighlighted()))
                {
                    titleColor = legendBox.xmich;
                }
            }
            else if (series is PointLineSeriesPolar)
            {
                PointLineSeriesPolar polarSeries = series as PointLineSeriesPolar;

                if ((polarSeries.xmhzw == UserInteractiveObject.InteractionState.IdleOver
                    && legendBox.m_bHighlightSeriesWhenMouseOverTitle)
                    || (polarSeries.IsHighlighted()))
                {
                    titleColor = legendBox.xmich;
                }
            }

            int itemY, itemWidth, itemHeight;

            itemY = 0;
            itemWidth = 0;
            itemHeight = 0;

            // Only a Top title position selects horizontal lines here; scale visibility is not
            // consulted for this choice.
            if (surfaces.m_surfaceScaleTitlePosition == SurfaceLegendBoxTitlePosition.Top)
            {
                itemY = y + lineOffset * lineHeight + titleOffset.Y;

                // Create box items
                for (int lineIndex = 0; lineIndex < titleLines.Length; lineIndex++)
                {
                    string line = titleLines[lineIndex];

                    textKeys.Add(new ryebv(line, RectangleRD.Empty, false));

                    var textItem = new BatchTextDrawItem(surfaces,
                                        null,
                                        line,
                                        new PointFloat(x + titleOffset.X, y + (lineIndex + lineOffset) * lineHeight + titleOffset.Y),
                                        titleFont,
                                        titleColor,
                                        Alignment.Near,
                                        Alignment.Near,
                                        0.0,
                                        ref textKeys[textKeys.Count - 1].lmaqf);

                    // The measured size is kept on the item and reused for the width comparison
                    // below.
                    textItem.m_rectFTextMeasured = rdxnq(line, titleFont);

                    textItems.Add(textItem);

                    itemHeight += lineHeight;

                    int lineWidth = (int)textItem.m_rectFTextMeasured.Width;
                    if (itemWidth < lineWidth)
                        itemWidth = lineWidth;
                }
            }
            else
            {
                itemY = y + titleOffset.Y;

                // Create box items
                for (int lineIndex = 0; lineIndex < titleLines.Length; lineIndex++)
                {
                    // Rotated lines step along X by lineHeight without the half-line back-off used
                    // in CreateSurfaceLegendItems.
                    string line = titleLines[lineIndex];

                    textKeys.Add(new ryebv(line, RectangleRD.Empty, false));

                    // Text items.
                    textItems.Add(new BatchTextDrawItem(surfaces,
                                        null,
                                        line,
                                        new PointFloat(x + (lineIndex + lineOffset) * lineHeight + titleOffset.X, y + titleOffset.Y),
                                        titleFont,
                                        titleColor,
                                        Alignment.Near,
                                        Alignment.Far,
                                        90,
                                        ref textKeys[textKeys.Count - 1].lmaqf));

                    RectangleRD lineSize = rdxnq(line, titleFont);

                    itemWidth += (int)lineSize.Height;

                    int lineWidth = (int)lineSize.Width;
                    if (itemHeight < lineWidth)
                        itemHeight = lineWidth;
                }
                // The box is moved up by its height because rotated text extends upward from the
                // anchor.
                itemY -= itemHeight;
            }

            // Surface color legend.
            if (surfaces != null && surfaces.m_bVisible)
            {
                // The scale is drawn through CreateHorizontalSurfaceScale, which receives
                // scaleText for the gradient path. scaleOffset is passed by value.
                CreateHorizontalSurfaceScale(x, y, itemSpacing, series, contourLineWidth, contourLineColor, fillStyle, scaleText, palette, legendBox,
                    scaleOffset, textKeys, textItems);

                if (!string.IsNullOrEmpty(units))
                {
                    string[] unitLines = units.Split(new char[] { '\n' });

                    // Units are anchored at unitsOffset with no added spacing. Lines are emitted
                    // last-first, each one unitLineHeight higher than the previous, so the final
                    // line sits at unitsOffset.Y. For "m\ns" with 12 px lines, "s" is at
                    // unitsOffset.Y and "m" at unitsOffset.Y - 12.
                    int unitX = unitsOffset.X;
                    int unitY = unitsOffset.Y;

                    int unitLineHeight = (int)rdxnq(unitLines[0], unitsFont).Height;

                    for (int unitIndex = 0; unitIndex < unitLines.Length; unitIndex++)
                    {
                        string unitLine = unitLines[unitLines.Length - unitIndex - 1];

                        textKeys.Add(new ryebv(unitLine, RectangleRD.Empty, false));

                        var unitItem = new BatchTextDrawItem(surfaces,
                                        null,
                                        unitLine,
                                        new PointFloat(x + unitX, y + unitY),
                                        unitsFont,
                                        legendBox.xmicm,
                                        Alignment.Near,
                                        Alignment.Near,
                                        0.0,
                                        ref textKeys[textKeys.Count - 1].lmaqf);

                        unitItem.m_rectFTextMeasured = rdxnq(unitLine, unitsFont);

                        textItems.Add(unitItem);

                        unitY -= unitLineHeight;
                    }
                }
            }

            // Checkbox creation runs even when the entry has no visible scale.
            csmjz(series, checkboxX, checkboxY, itemSpacing, legendBox);

            return;
        }

        /// <summary>
        /// Draws a horizontal color scale at x + scaleOffset.X, y + scaleOffset.Y, m_iScaleSizeDim1
        /// long and m_iScaleSizeDim2 thick. Each palette step gets an integer width proportional to
        /// its value span, and the fractional pixels are carried forward so the widths add up to
        /// the scale length. Value labels are centered under step boundaries, labelOffset plus
        /// twice the border width below the scale. Fills, separators and the border are drawn
        /// directly under temporary clips.
        /// </summary>
        private void CreateHorizontalSurfaceScale(int x, int y, int labelOffset, object series, double contourLineWidth, ColorRD
            contourLineColor, SurfaceFillStyle fillStyle, string scaleText, ValueRangePalette palette, LegendBoxBase
            legendBox, PointInt scaleOffset, List<ryebv> textKeys, List<BatchTextDrawItem>
            textItems)
        {
            LegendBoxSurfaces surfaces = cslrn(legendBox);

            // Separators default to the contour line width. For the series types listed below, the
            // width is zero when the contour style or type is its zero-valued enum member, and
            // then no separator rectangles are created.
            float separatorWidth = (float)contourLineWidth;
            float borderWidth = surfaces.m_iScaleBorderWidth;
            float scaleWidth = surfaces.m_iScaleSizeDim1;
            float scaleHeight = surfaces.m_iScaleSizeDim2;

            float offsetX = scaleOffset.X;
            float offsetY = scaleOffset.Y;

            ColorRD valueColor = legendBox.xmicl;

            SharedFont valueFont = legendBox.m_fontValueText;

            SizeDoubleXY gridSize = surfaces.m_sizeGrid;

            float left = x + offsetX;
            float top = y + offsetY;

            if (series is WaterfallSeries3D)
            {
                separatorWidth = (float)((int)(series as WaterfallSeries3D).m_contourLineStyle == 0 ? 0 : contourLineWidth);
            }
            else if (series is SurfaceGridSeries3D)
            {
                separatorWidth = (float)((int)(series as SurfaceGridSeries3D).m_contourLineType == 0 ? 0 : contourLineWidth);
            }
            else if (series is SurfaceMeshSeries3D)
            {
                separatorWidth = (float)((int)(series as SurfaceMeshSeries3D).m_contourLineType == 0 ? 0 : contourLineWidth);
            }
            else if (series is IntensitySeriesBase)
            {
                separatorWidth = (float)((int)(series as IntensitySeriesBase).m_contourLineType == 0 ? 0 : contourLineWidth);
            }

            // When the counts of palette.xmicd and m_listSteps differ (a null list counts as 0),
            // kjwon is called before the step list xmice is read.
            if (palette.xmicd.Count != (palette.m_listSteps == null ? 0 : palette.m_listSteps.Count))
                palette.kjwon();

            List<PaletteStep> steps = palette.xmice;

            int stepCount = steps.Count;

            if (stepCount < 1)
                return;

            // valueRange spans from the palette minimum to the last step's maximum. Each step's
            // width is its share of this span.
            double valueRange = steps[stepCount - 1].m_dMaxValue - palette.m_dMinValue;

            double scaleLength = surfaces.m_iScaleSizeDim1;

            string label = "";

            RectangleRD labelRect = RectangleRD.Empty;
            // A zero or negative scale length returns before anything is drawn or added. An empty
            // step list has already returned above.
            if (scaleLength <= 0)
                return;

            List<RectangleRD> separatorRects = new List<RectangleRD>(5);

            List<Fill> separatorFills = new List<Fill>(5);

            int separatorCount = 0;

            // Example: a 10 px scale with minimum 0 and step maxima 2.5, 5, 7.5 and 10 gives
            // valueRange 10. The first step's exact width is 2.5, so stepWidth is 2 and remainder
            // is 0.5.
            double stepRange = System.Math.Abs(steps[0].m_dMaxValue - palette.m_dMinValue);

            double remainder = scaleLength * stepRange / valueRange;

            // stepWidth is truncated to whole pixels; remainder keeps the discarded fraction so
            // later steps can absorb it.
            float stepWidth = (int)remainder;
            remainder -= stepWidth;

            RectangleRD stepRect = new RectangleRD(left, top, stepWidth, scaleHeight);

            // This border line is configured and used in the normal path's border step. The
            // gradient path disposes it and builds its own.
            LineStyle borderLine = new LineStyle((IChartNode)null);

            Fill stepFill = null;

            // Grid size.
            float gridWidth = (float)gridSize.Width;
            float gridHeight = (float)gridSize.Height;

            RectangleRD clipRect;
            int labelGap;
            float labelY, labelX, stepX;
            RectangleRD scaleRect;
            float borderLeft, borderTop, borderRight, borderBottom;

            // The gradient path applies only to intensity series filled PalettedByY with a
            // gradient palette. These are drawn as one continuous rectangle rather than per-step
            // fills.
            if (series is IntensitySeriesBase
                && fillStyle == SurfaceFillStyle.PalettedByY
                && (series as IntensitySeriesBase).m_palette.m_type == PaletteType.Gradient)
            {
                RectangleRD gradientRect = new RectangleRD(left, top, scaleWidth, scaleHeight);

                RectangleRD visibleRect = gradientRect;
                // When csmgn leaves nothing visible of the scale, nothing in this branch runs,
                // including the border, but the method still returns afterwards.
                if (csmgn(legendBox, ref visibleRect, true))
                {
                    // The current clip is saved, narrowed to the visible scale, and restored at
                    // the end of this block.
                    RectangleRD previousClip = rdxsi.tdbqm();

                    rdxsi.tdbqn(visibleRect);

                    // csmki receives the separator lists while they are still empty. Whatever
                    // separators it adds are drawn a few lines below, inside the same clip.
                    csmki(x, y, labelOffset, series, legendBox, contourLineWidth, scaleText, gradientRect, palette, steps, scaleOffset, textKeys, textItems,
                        separatorRects, separatorFills);

                    RectangleRD borderRect;

                    // In wireframe mode a single csmkj call covers the whole scale with step 0.
                    // Otherwise csmkj runs once per step.
                    if ((series as IntensitySeriesBase).m_wireframeType == SurfaceWireframeType.Wireframe)
                    {
                        csmkj(series, left, top, gridWidth, gridHeight, scaleWidth, scaleHeight,
                            steps, 0);
                    }
                    else
                    {
                        for (int stepIndex = 0; stepIndex < stepCount; stepIndex++)
                        {
                            if (stepIndex == 0)
                            {
                                stepRange = steps[stepIndex].m_dMaxValue - palette.m_dMinValue;
                            }
                            else
                            {
                                stepRange = steps[stepIndex].m_dMaxValue - steps[stepIndex - 1].m_dMaxValue;
                            }

                            // Same carry-over rule as in the normal path. A step whose accumulated
                            // fraction reaches 1 gains one extra pixel.
                            double exactWidth = stepRange * scaleLength / valueRange;

                            stepWidth = (int)exactWidth;

                            exactWidth -= stepWidth;

                            remainder += exactWidth;

                            if (1 <= remainder)
                            {
                                stepWidth++;
                                remainder--;
                            }

                            // The last step is trimmed so it does not run past the right edge of
                            // gradientRect.
                            if (stepIndex == stepCount - 1 && gradientRect.Right < x + offsetX + stepWidth)
                                stepWidth = gradientRect.Right - x - offsetX;

                            if (0 < stepWidth)
                            {
                                csmkj(series, x + offsetX, y + offsetY, gridWidth, gridHeight, stepWidth, scaleHeight,
                                    steps, stepIndex);
                            }

                            // In this path the separator width is added to the X advance between
                            // steps.
                            offsetX += (stepWidth + separatorWidth);
                        }
                    }

                    separatorCount = separatorRects.Count;

                    for (int separatorIndex = 0; separatorIndex < separatorCount; separatorIndex++)
                    {
                        csmjs(separatorRects[separatorIndex], separatorFills[separatorIndex], false);
                    }

                    rdxsi.tdbqn(previousClip);

                    // The border line is rebuilt with the surfaces' xmidh color, the border width,
                    // a solid pattern and no anti-aliasing.
                    if (borderLine != null) borderLine.Dispose();
                    borderLine = new LineStyle((IChartNode)null);
                    borderLine.xmhzk = surfaces.xmidh;
                    borderLine.m_dWidth = borderWidth;
                    borderLine.m_enumPattern = LinePattern.Solid;
                    borderLine.m_enumAntiAliasing = LineAntialias.None;
                    borderLine.xmhzv = ryeau.dpcxi;

                    // Create surface border.
                    borderRect = new RectangleRD(gradientRect.Left - borderWidth / 2,
                                                        gradientRect.Top - borderWidth / 2,
                                                        gradientRect.Right + borderWidth / 2 - (gradientRect.Left - borderWidth / 2) + 1,
                                                        gradientRect.Bottom + borderWidth / 2 - (gradientRect.Top - borderWidth / 2) + 1);

                    // borderRect is the scale grown by half the border width on each side, plus
                    // one pixel. It serves both as the visibility test and as the drawing clip.
                    if (csmgn(legendBox, ref borderRect, true))
                    {
                        previousClip = rdxsi.tdbqm();
                        rdxsi.tdbqn(borderRect);

                        // The eight points form four start/end pairs for the top, right, bottom
                        // and left edges. They are built into a line object and drawn under the
                        // border clip.
                        rdxsi.tdbpz(rdxsi.tdbqd(new PointFloat[]{
                                        new PointFloat(gradientRect.Left - borderWidth / 2, gradientRect.Top - borderWidth / 2),
                                                        new PointFloat(gradientRect.Right + borderWidth / 2, gradientRect.Top - borderWidth / 2),
                                                        new PointFloat(gradientRect.Right + borderWidth / 2, gradientRect.Top - borderWidth / 2),
                                                        new PointFloat(gradientRect.Right + borderWidth / 2, gradientRect.Bottom + borderWidth / 2),
                                                        new PointFloat(gradientRect.Left - borderWidth / 2, gradientRect.Bottom + borderWidth / 2),
                                                        new PointFloat(gradientRect.Right + borderWidth / 2, gradientRect.Bottom + borderWidth / 2),
                                                        new PointFloat(gradientRect.Left - borderWidth / 2, gradientRect.Bottom + borderWidth / 2),
                                                        new PointFloat(gradientRect.Left - borderWidth / 2, gradientRect.Top - borderWidth / 2)
                                    },
                                    true, borderLine, false),
                                    true);

                        rdxsi.tdbqn(previousClip);
                    }
                    borderLine.Dispose();
                }

                return;
            }

            // ---------------------------------------
            // Normal.
            // ---------------------------------------

            if (stepFill != null)
                stepFill.Dispose();
            // Normal path: step 0's fill comes from cslyw with index 0. stepRect was set earlier
            // at the scale's left edge with the first truncated width.
            stepFill = cslyw(fillStyle, palette, steps, contourLineColor, 0, true, false);

            clipRect = stepRect;
            // The step's fill and surface are drawn only when csmgn leaves part of the step
            // visible.
            if (csmgn(legendBox, ref clipRect, true))
            {
                // m_viewXY.xmigm is set to the integer-rounded visible rectangle only for the
                // csmkq call. It is restored right after so later view drawing sees its own value.
                RectangleRD previousTarget = m_viewXY.xmigm;

                m_viewXY.xmigm = new RectangleRD((int)clipRect.X, (int)clipRect.Y, (int)clipRect.Width,
                    (int)clipRect.Height);

                csmkq(fillStyle, stepRect, stepFill, stepRect);

                m_viewXY.xmigm = previousTarget;

                // Surface rects.
                RectangleRD previousClip = rdxsi.tdbqm();

                rdxsi.tdbqn(clipRect);

                // csmkj gets the full scale length here, but the clip confines the drawing to step
                // 0's visible rectangle.
                csmkj(series, left, top, gridWidth, gridHeight, (float)scaleLength, scaleHeight,
                    steps, 0);

                rdxsi.tdbqn(previousClip);
            }

            // Value labels sit below the scale at top + labelOffset + scaleHeight + labelGap. For
            // example, top 50, labelOffset 4, height 20 and border width 1 give labelY 76.
            labelGap = surfaces.m_iScaleBorderWidth * 2;

            // Min value text.
            label = ryedj.tatwq(series, palette, -1);

            // Index -1 asks tatwq for the minimum-value label, which is centered on the scale's
            // left edge.
            labelRect = rdxnq(label, valueFont);

            labelY = top + labelOffset + scaleHeight + labelGap;
            labelX = left - labelRect.Width / 2;

            labelRect.Location = new PointFloat((int)labelX, (int)labelY);

            // The minimum label is added only when m_bShowMinValueLegendLabel is set. Its key
            // keeps labelRect, so later boundary labels are checked against it.
            if (palette.m_bShowMinValueLegendLabel)
            {
                textKeys.Add(new ryebv(label, labelRect, false));

                var minLabelItem = new BatchTextDrawItem(surfaces,
                                null,
                                label,
                                new PointFloat(labelX, labelY),
                                valueFont,
                                valueColor,
                                Alignment.Near,
                                Alignment.Near,
                                0.0,
                                ref textKeys[textKeys.Count - 1].lmaqf);

                minLabelItem.m_rectFTextMeasured = rdxnq(label, valueFont);

                textItems.Add(minLabelItem);
            }

            // Advances past step 0; stepX becomes its right edge, where step 1 begins.
            offsetX += stepWidth;

            stepX = x + offsetX;
            // Step 0's separator sits just inside its right edge, colored by cslsg for step 0. It
            // is only recorded here and drawn after all steps.
            if (0 < separatorWidth)
            {
                RectangleRD separatorRect = new RectangleRD(stepX - separatorWidth, top, separatorWidth, scaleHeight);

                separatorRects.Add(separatorRect);

                Fill separatorFill = new Fill((IChartNode)null);

                separatorFill.xmhzk = cslsg(series, steps, 0);
                separatorFill.m_enumStyle = RectFillStyle.ColorOnly;
                separatorFill.m_enumGradientFillType = GradientFill.Solid;

                separatorFills.Add(separatorFill);
            }

            // Continuing the 10 px example: step 1 has exact width 2.5, so 2 plus 0.5 carry brings
            // remainder to 1.0 and the width becomes 3. Step 2 gets 2 with 0.5 left over, and step
            // 3 gets 3. The widths 2, 3, 2, 3 add up to 10.
            for (int stepIndex = 1; stepIndex < stepCount; stepIndex++)
            {
                stepRange = steps[stepIndex].m_dMaxValue - steps[stepIndex - 1].m_dMaxValue;

                double exactWidth = stepRange * scaleLength / valueRange;

                stepWidth = (int)exactWidth;
                exactWidth -= stepWidth;

                remainder += exactWidth;

                if (1 <= remainder)
                {
                    stepWidth++;
                    remainder--;
                }

                stepX = x + offsetX;

                stepRect = new RectangleRD(stepX, top, stepWidth, scaleHeight);

                // Each step's fill replaces the previous one, and the old fill is disposed first.
                if (stepFill != null)
                    stepFill.Dispose();
                stepFill = cslyw(fillStyle, palette, steps, contourLineColor, stepIndex, true, false);

                clipRect = stepRect;
                if (csmgn(legendBox, ref clipRect, true))
                {
                    RectangleRD previousTarget = m_viewXY.xmigm;

                    m_viewXY.xmigm = new RectangleRD((int)clipRect.X, (int)clipRect.Y, (int)clipRect.Width,
                        (int)clipRect.Height);

                    csmkq(fillStyle, stepRect, stepFill, stepRect);

                    m_viewXY.xmigm = previousTarget;

                    // Surface rects.
                    RectangleRD previousClip = rdxsi.tdbqm();

                    rdxsi.tdbqn(clipRect);

                    csmkj(series, stepX, top, gridWidth, gridHeight, stepWidth, scaleHeight,
                        steps, stepIndex);

                    rdxsi.tdbqn(previousClip);
                }

                // Every step but the last gets a separator at its inside right edge.
                if (0 < separatorWidth
                    && stepIndex < stepCount - 1)
                {
                    RectangleRD separatorRect = new RectangleRD(stepX + stepWidth - separatorWidth, top, separatorWidth, scaleHeight);

                    separatorRects.Add(separatorRect);

                    Fill separatorFill = new Fill((IChartNode)null);

                    separatorFill.xmhzk = cslsg(series, steps, stepIndex);
                    separatorFill.m_enumStyle = RectFillStyle.ColorOnly;
                    separatorFill.m_enumGradientFillType = GradientFill.Solid;

                    separatorFills.Add(separatorFill);
                }

                // The label at the boundary where step stepIndex begins uses index stepIndex - 1,
                // the previous step's value, and is centered on stepX.
                label = ryedj.tatwq(series, palette, stepIndex - 1);

                labelRect = rdxnq(label, valueFont);

                labelX = stepX - labelRect.Width / 2;

                labelRect.Location = new PointFloat((int)labelX, (int)labelY);

                // Inner boundary labels are added only when the previous step's m_bShowLegendLabel
                // is set and cslrs finds no conflict with the rectangles already stored in
                // textKeys.
                if (stepIndex < stepCount - 1
                    && !cslrs(textKeys, labelRect))
                {
                    if (steps[stepIndex - 1].m_bShowLegendLabel)
                    {
                        textKeys.Add(new ryebv(label, labelRect, false));

                        var stepLabelItem = new BatchTextDrawItem(surfaces,
                                        null,
                                        label,
                                        new PointFloat(labelX, labelY),
                                        valueFont,
                                        valueColor,
                                        Alignment.Near,
                                        Alignment.Near,
                                        0.0,
                                        ref textKeys[textKeys.Count - 1].lmaqf);

                        stepLabelItem.m_rectFTextMeasured = rdxnq(label, valueFont);

                        textItems.Add(stepLabelItem);
                    }
                }
                else if (stepIndex == stepCount - 1)
                {
                    // On the last step, the boundary label is added only if it also clears
                    // maxLabelRect, a rectangle placed stepWidth to the right, where the maximum
                    // label will be drawn.
                    string maxLabel = ryedj.tatwq(series, palette, stepCount - 1);

                    RectangleRD maxLabelRect = rdxnq(maxLabel, valueFont);

                    maxLabelRect.Location = new PointFloat((int)(labelX + stepWidth), (int)labelY);

                    if (steps[stepCount - 1].m_bShowLegendLabel
                        && !cslrs(textKeys, labelRect))
                    {
                        if (!cslrs(new List<ryebv>() { new ryebv(label, labelRect, false) },
                            maxLabelRect))
                        {
                            textKeys.Add(new ryebv(label, labelRect, false));

                            var stepLabelItem = new BatchTextDrawItem(surfaces,
                                            null,
                                            label,
                                            new PointFloat(labelX, labelY),
                                            valueFont,
                                            valueColor,
                                            Alignment.Near,
                                            Alignment.Near,
                                            0.0,
                                            ref textKeys[textKeys.Count - 1].lmaqf);

                            stepLabelItem.m_rectFTextMeasured = rdxnq(label, valueFont);

                            textItems.Add(stepLabelItem);
                        }
                    }
                }

                // offsetX ends at the sum of all step widths past scaleOffset.X.
                offsetX += stepWidth;
            }

            // stepX is now the right end of the drawn steps. It positions the maximum label and
            // the border's right edge.
            stepX = x + offsetX;

            // Max value text.
            if (steps[stepCount - 1].m_bShowLegendLabel)
            {
                // The maximum label is centered on the right end, at the same height as the other
                // labels. Its key has an empty rectangle.
                label = ryedj.tatwq(series, palette, stepCount - 1);

                labelRect = rdxnq(label, valueFont);

                textKeys.Add(new ryebv(label, RectangleRD.Empty, false));

                var maxLabelItem = new BatchTextDrawItem(surfaces,
                                null,
                                label,
                                new PointFloat(stepX - labelRect.Width / 2,
                                        y + scaleOffset.Y + labelOffset + scaleHeight + labelGap),
                                valueFont,
                                valueColor,
                                Alignment.Near,
                                Alignment.Near,
                                0.0,
                                ref textKeys[textKeys.Count - 1].lmaqf);

                maxLabelItem.m_rectFTextMeasured = rdxnq(label, valueFont);

                textItems.Add(maxLabelItem);
            }

            // Surface areas.
            scaleRect = new RectangleRD(left, top, scaleWidth, scaleHeight);

            // All separators are drawn in one pass under a clip of the whole scale. Each separator
            // fill is disposed right after it is drawn.
            if (csmgn(legendBox, ref scaleRect, true))
            {
                RectangleRD previousClip = rdxsi.tdbqm();

                rdxsi.tdbqn(scaleRect);

                separatorCount = separatorRects.Count;

                for (int separatorIndex = 0; separatorIndex < separatorCount; separatorIndex++)
                {
                    csmjs(separatorRects[separatorIndex], separatorFills[separatorIndex], false);
                    separatorFills[separatorIndex].Dispose();
                }

                rdxsi.tdbqn(previousClip);
            }

            // Create surface border.
            borderLeft = left - borderWidth / 2;
            borderTop = top - borderWidth / 2;

            // The right border edge follows the summed step widths (stepX), while the clip below
            // uses scaleWidth.
            borderRight = stepX + borderWidth / 2;
            borderBottom = top + scaleHeight + borderWidth / 2;

            clipRect = new RectangleRD(left - borderWidth,
                                                top - borderWidth,
                                                scaleWidth + borderWidth * 2,
                                                scaleHeight + borderWidth * 2);

            // The border clip is the scale grown by a full border width on every side, so the
            // border line fits inside it.
            if (csmgn(legendBox, ref clipRect, true))
            {
                borderLine.xmhzk = surfaces.xmidh;
                borderLine.m_dWidth = borderWidth;
                borderLine.m_enumPattern = LinePattern.Solid;
                borderLine.m_enumAntiAliasing = LineAntialias.None;
                borderLine.xmhzv = ryeau.dpcxi;

                RectangleRD previousClip = rdxsi.tdbqm();

                rdxsi.tdbqn(clipRect);

                // Four start/end pairs draw the top, right, bottom and left edges. The horizontal
                // edges reach another half border width past the vertical ones, so the corners are
                // covered. With width 2, the top edge runs from left - 2 to stepX + 2.
                rdxsi.tdbpz(rdxsi.tdbqd(new PointFloat[]{
                                new PointFloat(borderLeft - borderWidth / 2, borderTop),
                                                new PointFloat(borderRight + borderWidth / 2, borderTop),
                                                new PointFloat(borderRight, borderTop),
                                                new PointFloat(borderRight, borderBottom),
                                                new PointFloat(borderLeft - borderWidth / 2, borderBottom),
                                                new PointFloat(borderRight + borderWidth / 2, borderBottom),
                                                new PointFloat(borderLeft, borderBottom),
                                                new PointFloat(borderLeft, borderTop)
                        },
                        true, borderLine, false),
                        true);

                rdxsi.tdbqn(previousClip);
            }

            // Dispose.
            if (stepFill != null)
                stepFill.Dispose();

            // The border line is disposed on every path that gets past the step checks, whether or
            // not the border was drawn.
            borderLine.Dispose();

            return;
        }
    }
}
