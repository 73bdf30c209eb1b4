/*
 * Lays out one palette legend entry (a series title, a color scale of palette steps, value labels
 * and units text) inside a legend box, with one method for vertical and one for horizontal legend
 * arrangements. Both entry methods pick a title color, place the title lines as plain or rotated
 * text, store the title rectangle on the series, then draw the scale and the units lines and add a
 * check box. Text is not drawn at once: each label is queued as a ryebv and BatchTextDrawItem
 * pair, and the ryebv list doubles as the record used to avoid overlapping value labels.
 * DrawPaletteScale fills the step rectangles directly through m_rd, saving and restoring its clip
 * rectangle around each clipped fill. GetSurfaceScale resolves which scale settings object belongs
 * to each legend box type.
 */
using System;
using System.ComponentModel.Design.Serialization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Arction.Wpf.ChartingMVVM.Views;
using Arction.Wpf.ChartingMVVM.Views.View3D;
using Arction.Wpf.ChartingMVVM.Views.ViewXY;
using Arction.RenderingEngine;
using Arction.RenderingDefinitions;
using Arction.Wpf.ChartingMVVM.Views.ViewPolar;
using Arction.Wpf.ChartingMVVM;
using Arction.Wpf.ChartingMVVM.Annotations;
using Arction.Wpf.ChartingMVVM.Titles;
using System.Collections.Generic;

using System.Runtime.CompilerServices;
namespace Arction.Wpf.ChartingMVVM
{
    public sealed partial class LightningChart : ContentControl, IWeakEventListener, IChartNode, IChartNodeInt, IDisposable
    {
        /// <summary>
        /// Builds a palette entry for a vertically arranged legend; titleLocation, scaleLocation
        /// and unitsLocation are relative to offsetX and offsetY, and textItems and drawItems are
        /// appended to in step, one pair per queued string.
        /// </summary>
        private void AddPaletteLegendEntry(int offsetX, int offsetY, object series, SharedFont titleFont, int titleLength, bool reverseScale, int checkBoxX, int checkBoxY, bool unusedFlag, bool visible, double contourLineWidth, ColorRD fillColor, SurfaceFillStyle fillStyle, BorderedFilledTitle title, ValueRangePalette palette, string unitsText, int spacing, int titleRowCount, ref PointInt titleLocation, ref PointInt scaleLocation, ref PointInt unitsLocation, List<ryebv> textItems, List<BatchTextDrawItem> drawItems, LegendBoxBase legendBox)
        {
            // A hidden entry queues nothing, leaves the series title rectangle as it was and adds
            // no check box.
            if (!visible)
            {
                return;
            }
            LegendBoxSurfaces scale = GetSurfaceScale(legendBox);
            // Split always returns at least one element for a non-null string, so titleLines[0]
            // below exists even for an empty title.
            string[] titleLines = title.m_strTitleText.Split(new char[] { '\n' });
            SharedFont unitsFont = legendBox.m_fontUnitsText;
            int valueTextHeight;
            RectangleRD firstLineRect;
            int lineHeight, rowOffset;
            ColorRD titleColor;
            int titleX, titleY, titleWidth, titleHeight;
            // valueTextHeight is the height of the string from ryehn.relyo(24427) measured in the
            // value-text font; it is used later only to push the units text down by half of it.
            RectangleRD measured = rdxnq(ryehn.relyo(24427), legendBox.m_fontValueText);
            valueTextHeight = (int)measured.Height;
            firstLineRect = rdxnq(titleLines[0], titleFont);
            lineHeight = (int)firstLineRect.Height;
            // rowOffset shifts shorter titles toward the last row: with titleRowCount 3 and a
            // one-line title, rowOffset is 2 and the title starts two line heights lower.
            rowOffset = titleRowCount - titleLines.Length;
            // When series title colors are off, every entry uses legendBox.xmick; otherwise cslsh
            // picks a color from the series, with xmick passed along.
            titleColor = legendBox.m_bUseSeriesTitlesColors ? cslsh(series, legendBox.xmick) : legendBox.xmick;
            if (series is Arction.Wpf.ChartingMVVM.SeriesXY.IntensitySeriesBase)
            {
                Arction.Wpf.ChartingMVVM.SeriesXY.IntensitySeriesBase intensitySeries = series as Arction.Wpf.ChartingMVVM.SeriesXY.IntensitySeriesBase;
                // && binds tighter than ||, so IsHighlighted() alone is enough, while the
                // mouse-over state needs m_bHighlightSeriesWhenMouseOverTitle as well.
                if (intensitySeries.xmhzw == UserInteractiveObject.InteractionState.IdleOver && legendBox.m_bHighlightSeriesWhenMouseOverTitle || intensitySeries.IsHighlighted())
                {
                    titleColor = legendBox.xmich;
                }
                // When ryedj.tatwp rejects the palette, the value-text height is zeroed so the
                // units text gets no extra half-line offset.
                if (!ryedj.tatwp(intensitySeries.m_palette))
                {
                    valueTextHeight = 0;
                }
            }
            else if (series is Arction.Wpf.ChartingMVVM.Series3D.SurfaceSeries3DBase)
            {
                Arction.Wpf.ChartingMVVM.Series3D.SurfaceSeries3DBase surfaceSeries = series as Arction.Wpf.ChartingMVVM.Series3D.SurfaceSeries3DBase;
                if (surfaceSeries.xmhzw == UserInteractiveObject.InteractionState.IdleOver && legendBox.m_bHighlightSeriesWhenMouseOverTitle || surfaceSeries.IsHighlighted())
                {
                    titleColor = legendBox.xmich;
                }
                if (!ryedj.tatwp(surfaceSeries.m_palette))
                {
                    valueTextHeight = 0;
                }
            }
            else if (series is Arction.Wpf.ChartingMVVM.SeriesPolar.PointLineSeriesPolar)
            {
                Arction.Wpf.ChartingMVVM.SeriesPolar.PointLineSeriesPolar polarSeries = series as Arction.Wpf.ChartingMVVM.SeriesPolar.PointLineSeriesPolar;
                if (polarSeries.xmhzw == UserInteractiveObject.InteractionState.IdleOver && legendBox.m_bHighlightSeriesWhenMouseOverTitle || polarSeries.IsHighlighted())
                {
                    titleColor = legendBox.xmich;
                }
                if (!ryedj.tatwp(polarSeries.m_palette))
                {
                    valueTextHeight = 0;
                }
            }
            titleX = 0;
            titleY = 0;
            titleWidth = 0;
            titleHeight = 0;
            // The title is laid out as horizontal text above the scale when the scale is hidden or
            // its title position is Top; any other position gives rotated text beside the scale.
            if (!scale.m_bVisible || (scale.m_bVisible && scale.m_surfaceScaleTitlePosition == SurfaceLegendBoxTitlePosition.Top))
            {
                titleX = offsetX + titleLocation.X;
                titleY = offsetY + rowOffset * lineHeight + titleLocation.Y;
                for (int lineIndex = 0; lineIndex < titleLines.Length; lineIndex++)
                {
                    string line = titleLines[lineIndex];
                    RectangleRD lineSize = rdxnq(line, titleFont);
                    RectangleRD lineRect = new RectangleRD(titleX, titleY, lineSize.Width, lineSize.Height);
                    // csmgn clips the line rectangle against the legend box; a line it rejects is
                    // neither queued nor counted in the title width or height.
                    if (csmgn(legendBox, ref lineRect, false))
                    {
                        if (lineRect.Width < lineSize.Width)
                        {
                            // When clipping narrowed the rectangle below the measured width, the
                            // line and its rectangle are passed by reference to csmgl, so the
                            // queued text and the re-measured width below come from the changed
                            // line.
                            csmgl(ref line, titleFont, rdxnq, ref lineRect, titleX);
                        }
                        textItems.Add(new ryebv(line, RectangleRD.Empty, false));
                        // The ryebv must be added first because the draw item takes a reference to
                        // the lmaqf field of that last list element.
                        drawItems.Add(new BatchTextDrawItem(scale, null, line, new PointFloat(offsetX + titleLocation.X, offsetY + (lineIndex + rowOffset) * lineHeight + titleLocation.Y), titleFont, titleColor, Alignment.Near, Alignment.Near, 0.0, ref textItems[textItems.Count - 1].lmaqf));
                        titleHeight += lineHeight;
                        measured = rdxnq(line, titleFont);
                        int lineWidth = (int)measured.Width;
                        if (titleWidth < lineWidth)
                        {
                            titleWidth = lineWidth;
                        }
                    }
                }
            }
            else
            {
                // A rotated title longer than the scale pushes the check box down by the
                // difference: a title length of 80 against a scale dimension of 60 moves it 20
                // down.
                if (scale.m_iScaleSizeDim1 < titleLength)
                {
                    checkBoxY += titleLength - scale.m_iScaleSizeDim1;
                }
                // Rotated lines are stacked left to right, one line height apart, starting
                // rowOffset lines in and shifted back by half a line height.
                titleX = offsetX + rowOffset * lineHeight + titleLocation.X - lineHeight / 2;
                titleY = offsetY + titleLocation.Y;
                for (int lineIndex = 0; lineIndex < titleLines.Length; lineIndex++)
                {
                    string line = titleLines[lineIndex];
                    textItems.Add(new ryebv(line, RectangleRD.Empty, false));
                    // Each rotated line is drawn at 90 degrees with Far vertical alignment, so its
                    // text extends upward from the anchor point.
                    drawItems.Add(new BatchTextDrawItem(scale, null, line, new PointFloat(offsetX + (lineIndex + rowOffset) * lineHeight + titleLocation.X - lineHeight / 2, offsetY + titleLocation.Y), titleFont, titleColor, Alignment.Near, Alignment.Far, 90.0, ref textItems[textItems.Count - 1].lmaqf));
                    RectangleRD lineSize = rdxnq(line, titleFont);
                    // For rotated text the roles swap: line heights add up to the width, and the
                    // longest line's width becomes the height.
                    titleWidth += (int)lineSize.Height;
                    int lineWidth = (int)lineSize.Width;
                    if (titleHeight < lineWidth)
                    {
                        titleHeight = lineWidth;
                    }
                }
                // The rectangle's top is moved up by the rotated text's length so the rectangle
                // covers text drawn upward from titleY.
                titleY -= titleHeight;
            }
            // The title rectangle computed above is stored in xmiik.uasig of whichever series base
            // type matches; other series types get nothing stored.
            if (series is Arction.Wpf.ChartingMVVM.SeriesXY.SeriesBaseXY)
            {
                (series as Arction.Wpf.ChartingMVVM.SeriesXY.SeriesBaseXY).xmiik.uasig = new RectangleRD(titleX, titleY, titleWidth, titleHeight);
            }
            else if (series is Arction.Wpf.ChartingMVVM.Series3D.SeriesBase3D)
            {
                (series as Arction.Wpf.ChartingMVVM.Series3D.SeriesBase3D).xmiik.uasig = new RectangleRD(titleX, titleY, titleWidth, titleHeight);
            }
            else if (series is Arction.Wpf.ChartingMVVM.SeriesPolar.PointLineSeriesPolar)
            {
                (series as Arction.Wpf.ChartingMVVM.SeriesPolar.PointLineSeriesPolar).xmiik.uasig = new RectangleRD(titleX, titleY, titleWidth, titleHeight);
            }

            // The scale and units are drawn only when the scale is visible; the title above is
            // laid out in either case.
            if (scale != null && scale.m_bVisible)
            {
                DrawPaletteScale(offsetX, offsetY, spacing, series, reverseScale, contourLineWidth, fillColor, fillStyle, palette, legendBox, scaleLocation, textItems, drawItems);
                if (!string.IsNullOrEmpty(unitsText))
                {
                    string[] unitsLines = unitsText.Split(new char[] { '\n' });
                    RectangleRD unitsRect = rdxnq(unitsLines[0], unitsFont);
                    int unitsLineHeight = (int)unitsRect.Height;
                    int unitsX = unitsLocation.X;
                    // Units lines go downward from the units location, spaced by the height of the
                    // first units line and offset by spacing plus half the value-text height.
                    int unitsY = unitsLocation.Y + spacing + valueTextHeight / 2;
                    for (int unitsIndex = 0; unitsIndex < unitsLines.Length; unitsIndex++)
                    {
                        string unitsLine = unitsLines[unitsIndex];
                        textItems.Add(new ryebv(unitsLine, RectangleRD.Empty, false));
                        drawItems.Add(new BatchTextDrawItem(scale, null, unitsLine, new PointFloat(offsetX + unitsX, offsetY + unitsY), unitsFont, legendBox.xmicm, Alignment.Near, Alignment.Near, 0.0, ref textItems[textItems.Count - 1].lmaqf));
                        unitsY += unitsLineHeight;
                    }
                }
            }
            // Check boxes in the vertical layout depend on m_bShowCheckboxes and use checkBoxY
            // after any title-length adjustment.
            if (legendBox.m_bShowCheckboxes)
            {
                cslru(series, checkBoxX, checkBoxY, spacing, legendBox);
            }
        }

        /// <summary>
        /// Builds a palette entry for a horizontally arranged legend; it follows the vertical
        /// version but has no reverse option, draws the scale with cslrq and always adds a check
        /// box.
        /// </summary>
        private void AddPaletteLegendEntryHorizontal(int offsetX, int offsetY, int checkBoxX, int checkBoxY, object series, SharedFont titleFont, bool unusedFlag, bool visible, double contourLineWidth, ColorRD fillColor, SurfaceFillStyle fillStyle, BorderedFilledTitle title, ValueRangePalette palette, string unitsText, int spacing, int titleRowCount, ref PointInt titleLocation, ref PointInt scaleLocation, ref PointInt unitsLocation, List<ryebv> textItems, List<BatchTextDrawItem> drawItems, LegendBoxBase legendBox)
        {
            if (!visible)
            {
                return;
            }
            LegendBoxSurfaces scale = GetSurfaceScale(legendBox);
            string[] titleLines = title.m_strTitleText.Split(new char[] { '\n' });
            SharedFont unitsFont = legendBox.m_fontUnitsText;
            // All title lines are spaced by the height of the first line measured in the title
            // font.
            int lineHeight = (int)rdxnq(titleLines[0], titleFont).Height;
            int rowOffset = titleRowCount - titleLines.Length;
            ColorRD titleColor = legendBox.m_bUseSeriesTitlesColors ? cslsh(series, legendBox.xmick) : legendBox.xmick;
            int titleX, titleY, titleWidth, titleHeight;
            // Title color selection matches the vertical layout; here the value-text height is not
            // needed because the units text is not offset by it.
            if (series is Arction.Wpf.ChartingMVVM.SeriesXY.IntensitySeriesBase)
            {
                Arction.Wpf.ChartingMVVM.SeriesXY.IntensitySeriesBase intensitySeries = series as Arction.Wpf.ChartingMVVM.SeriesXY.IntensitySeriesBase;
                if (intensitySeries.xmhzw == UserInteractiveObject.InteractionState.IdleOver && legendBox.m_bHighlightSeriesWhenMouseOverTitle || intensitySeries.IsHighlighted())
                {
                    titleColor = legendBox.xmich;
                }
            }
            else if (series is Arction.Wpf.ChartingMVVM.Series3D.SurfaceSeries3DBase)
            {
                Arction.Wpf.ChartingMVVM.Series3D.SurfaceSeries3DBase surfaceSeries = series as Arction.Wpf.ChartingMVVM.Series3D.SurfaceSeries3DBase;
                if (surfaceSeries.xmhzw == UserInteractiveObject.InteractionState.IdleOver && legendBox.m_bHighlightSeriesWhenMouseOverTitle || surfaceSeries.IsHighlighted())
                {
                    titleColor = legendBox.xmich;
                }
            }
            else if (series is Arction.Wpf.ChartingMVVM.SeriesPolar.PointLineSeriesPolar)
            {
                Arction.Wpf.ChartingMVVM.SeriesPolar.PointLineSeriesPolar polarSeries = series as Arction.Wpf.ChartingMVVM.SeriesPolar.PointLineSeriesPolar;
                if (polarSeries.xmhzw == UserInteractiveObject.InteractionState.IdleOver && legendBox.m_bHighlightSeriesWhenMouseOverTitle || polarSeries.IsHighlighted())
                {
                    titleColor = legendBox.xmich;
                }
            }
            titleX = 0;
            titleY = 0;
            titleWidth = 0;
            titleHeight = 0;
            // Top placement or a hidden scale gives horizontal title lines; otherwise the lines
            // are rotated.
            if (!scale.m_bVisible || (scale.m_bVisible && scale.m_surfaceScaleTitlePosition == SurfaceLegendBoxTitlePosition.Top))
            {
                titleX = offsetX + titleLocation.X;
                titleY = offsetY + rowOffset * lineHeight + titleLocation.Y;
                for (int lineIndex = 0; lineIndex < titleLines.Length; lineIndex++)
                {
                    string line = titleLines[lineIndex];
                    RectangleRD lineSize = rdxnq(line, titleFont);
                    RectangleRD lineRect = new RectangleRD(titleX, titleY, lineSize.Width, lineSize.Height);
                    if (csmgn(legendBox, ref lineRect, false))
                    {
                        if (lineRect.Width < lineSize.Width)
                        {
                            csmgl(ref line, titleFont, rdxnq, ref lineRect, titleX);
                        }
                        textItems.Add(new ryebv(line, RectangleRD.Empty, false));
                        drawItems.Add(new BatchTextDrawItem(scale, null, line, new PointFloat(offsetX + titleLocation.X, offsetY + (lineIndex + rowOffset) * lineHeight + titleLocation.Y), titleFont, titleColor, Alignment.Near, Alignment.Near, 0.0, ref textItems[textItems.Count - 1].lmaqf));
                        // Unlike the vertical layout, the width counted here is the clipped
                        // rectangle's width rather than a fresh measurement of the line.
                        int lineWidth = (int)lineRect.Width;
                        titleHeight += lineHeight;
                        if (titleWidth < lineWidth)
                        {
                            titleWidth = lineWidth;
                        }
                    }
                }
            }
            else
            {
                // Rotated lines start rowOffset line heights in, without the half-line shift of
                // the vertical layout.
                titleX = offsetX + rowOffset * lineHeight + titleLocation.X;
                titleY = offsetY + titleLocation.Y;
                for (int lineIndex = 0; lineIndex < titleLines.Length; lineIndex++)
                {
                    string line = titleLines[lineIndex];
                    textItems.Add(new ryebv(line, RectangleRD.Empty, false));
                    drawItems.Add(new BatchTextDrawItem(scale, null, line, new PointFloat(offsetX + (lineIndex + rowOffset) * lineHeight + titleLocation.X, offsetY + titleLocation.Y), titleFont, titleColor, Alignment.Near, Alignment.Far, 90.0, ref textItems[textItems.Count - 1].lmaqf));
                    RectangleRD lineSize = rdxnq(line, titleFont);
                    titleWidth += (int)lineSize.Height;
                    int lineWidth = (int)lineSize.Width;
                    if (titleHeight < lineWidth)
                    {
                        titleHeight = lineWidth;
                    }
                }
                // As in the vertical layout, the rectangle is moved up by the rotated text's
                // length.
                titleY -= titleHeight;
            }
            // The stored title rectangle uses SeriesBasePolar here for polar series, while the
            // vertical layout checks PointLineSeriesPolar.
            if (series is Arction.Wpf.ChartingMVVM.SeriesXY.SeriesBaseXY)
            {
                (series as Arction.Wpf.ChartingMVVM.SeriesXY.SeriesBaseXY).xmiik.uasig = new RectangleRD(titleX, titleY, titleWidth, titleHeight);
            }
            else if (series is Arction.Wpf.ChartingMVVM.Series3D.SeriesBase3D)
            {
                (series as Arction.Wpf.ChartingMVVM.Series3D.SeriesBase3D).xmiik.uasig = new RectangleRD(titleX, titleY, titleWidth, titleHeight);
            }
            else if (series is Arction.Wpf.ChartingMVVM.SeriesPolar.SeriesBasePolar)
            {
                (series as Arction.Wpf.ChartingMVVM.SeriesPolar.SeriesBasePolar).xmiik.uasig = new RectangleRD(titleX, titleY, titleWidth, titleHeight);
            }

            if (scale != null && scale.m_bVisible)
            {
                // Scale drawing for this layout goes through cslrq instead of DrawPaletteScale.
                cslrq(offsetX, offsetY, spacing, series, contourLineWidth, fillColor, fillStyle, palette, legendBox, scaleLocation, textItems, drawItems);
                if (!string.IsNullOrEmpty(unitsText))
                {
                    string[] unitsLines = unitsText.Split(new char[] { '\n' });
                    int unitsX = unitsLocation.X;
                    int unitsLineHeight = (int)rdxnq(unitsLines[0], unitsFont).Height;
                    int unitsY = unitsLocation.Y;
                    for (int unitsIndex = 0; unitsIndex < unitsLines.Length; unitsIndex++)
                    {
                        // Units lines are taken last to first and placed upward from
                        // unitsLocation.Y, so the last line sits lowest and the first line ends on
                        // top.
                        string unitsLine = unitsLines[unitsLines.Length - unitsIndex - 1];
                        textItems.Add(new ryebv(unitsLine, RectangleRD.Empty, false));
                        drawItems.Add(new BatchTextDrawItem(scale, null, unitsLine, new PointFloat(offsetX + unitsX, offsetY + unitsY), unitsFont, legendBox.xmicm, Alignment.Near, Alignment.Near, 0.0, ref textItems[textItems.Count - 1].lmaqf));
                        unitsY -= unitsLineHeight;
                    }
                }
            }
            // The check box is added whether or not the legend box's m_bShowCheckboxes is set.
            cslru(series, checkBoxX, checkBoxY, spacing, legendBox);
        }

        /// <summary>
        /// Draws a vertical palette scale: one filled rectangle per palette step sized by its value
        /// range, optional contour-colored separators between steps, value labels to the right and
        /// a border frame; without reverse the steps grow upward from the bottom.
        /// </summary>
        private void DrawPaletteScale(int offsetX, int offsetY, int spacing, object series, bool reverse, double contourLineWidth, ColorRD fillColor, SurfaceFillStyle fillStyle, ValueRangePalette palette, LegendBoxBase legendBox, PointInt location, List<ryebv> textItems, List<BatchTextDrawItem> drawItems)
        {
            LegendBoxSurfaces scale = GetSurfaceScale(legendBox);
            ColorRD valueColor = legendBox.xmicl;
            SharedFont valueFont = ExtensionsClass.jdpea(legendBox.m_fontValueText);
            SizeDoubleXY gridSize = scale.m_sizeGrid;
            // top already includes spacing below the scale location; the border width is added
            // again to reach the first fill pixel.
            float top = location.Y + spacing;
            float separatorHeight = 0.0f;
            float borderWidth = scale.m_iScaleBorderWidth;
            float scaleWidth = scale.m_iScaleSizeDim2;
            float scaleLength = scale.m_iScaleSizeDim1;
            float left = location.X + borderWidth;
            float cursorY = top + borderWidth;
            // Separator thickness is the contour line width when the series has a non-zero contour
            // style or type, and zero for polar series and for types not listed.
            if (series is Arction.Wpf.ChartingMVVM.Series3D.WaterfallSeries3D)
            {
                separatorHeight = (float)((int)(series as Arction.Wpf.ChartingMVVM.Series3D.WaterfallSeries3D).m_contourLineStyle == 0 ? 0 : contourLineWidth);
            }
            else if (series is Arction.Wpf.ChartingMVVM.Series3D.SurfaceGridSeries3D)
            {
                separatorHeight = (float)((int)(series as Arction.Wpf.ChartingMVVM.Series3D.SurfaceGridSeries3D).m_contourLineType == 0 ? 0 : contourLineWidth);
            }
            else if (series is Arction.Wpf.ChartingMVVM.Series3D.SurfaceMeshSeries3D)
            {
                separatorHeight = (float)((int)(series as Arction.Wpf.ChartingMVVM.Series3D.SurfaceMeshSeries3D).m_contourLineType == 0 ? 0 : contourLineWidth);
            }
            else if (series is Arction.Wpf.ChartingMVVM.SeriesXY.IntensitySeriesBase)
            {
                separatorHeight = (float)((int)(series as Arction.Wpf.ChartingMVVM.SeriesXY.IntensitySeriesBase).m_contourLineType == 0 ? 0 : contourLineWidth);
            }
            else if (series is Arction.Wpf.ChartingMVVM.SeriesPolar.PointLineSeriesPolar)
            {
                separatorHeight = 0.0f;
            }
            // The separator thickness is rounded to whole pixels: a contour width of 1.6 gives 2
            // and 1.4 gives 1.
            separatorHeight = (int)(separatorHeight + 0.5f);
            // Without reverse, the cursor starts at the bottom of the scale and each step moves it
            // up by its length before drawing.
            if (!reverse)
            {
                cursorY += scaleLength;
            }
            float scaleX = offsetX + left;
            int stepCount = (object)palette.m_listSteps != null ? palette.m_listSteps.Count : 0;
            // The palette's derived lists are rebuilt by kjwon whenever either is missing or its
            // count differs from m_listSteps, so steps below matches the configured step count.
            if (palette.xmicd == null || palette.xmicd.Count != stepCount || palette.xmice == null || palette.xmice.Count != stepCount)
            {
                palette.kjwon();
            }
            List<PaletteStep> steps = palette.xmice;
            int count = steps.Count;
            // With no steps there is nothing to draw, not even the frame.
            if (count < 1)
            {
                return;
            }
            // Separators are taken out of the scale length first: a length of 100 with 3 steps and
            // 2-pixel separators leaves 96 for the fills; if nothing remains the method returns.
            double availableLength = scaleLength;
            if (0 < count)
            {
                availableLength -= (count - 1) * separatorHeight;
            }
            string label = "";
            RectangleRD labelRect = RectangleRD.Empty;
            if (availableLength <= 0)
            {
                return;
            }
            double remainder = 0.0;
            // The range defaults are overwritten whenever steps exist, which the earlier return
            // guarantees.
            double valueRange = 1;
            double stepRange = 1;
            if (0 < count)
            {
                valueRange = steps[count - 1].m_dMaxValue - palette.m_dMinValue;
                stepRange = Math.Abs(steps[0].m_dMaxValue - palette.m_dMinValue);
            }
            // Each step's length is its share of the value range, truncated, with the fraction
            // kept in remainder: length 101, minimum 0 and maxima 10, 20, 30 give 33 and a
            // remainder of 0.667.
            remainder = availableLength * stepRange / valueRange;
            float stepLength = (int)(availableLength * stepRange / valueRange);
            remainder -= stepLength;
            if (!reverse)
            {
                cursorY -= stepLength;
            }
            float scaleBottom = offsetY + cursorY + stepLength;
            float scaleTop = offsetY + top;
            RectangleRD stepRect = new RectangleRD(scaleX, offsetY + cursorY, scaleWidth, stepLength);
            // m_viewXY.xmigm is overwritten with each step's rectangle, so after drawing it holds
            // the last step drawn.
            m_viewXY.xmigm = new RectangleRD((int)stepRect.X, (int)stepRect.Y, (int)stepRect.Width, (int)stepRect.Height);
            Fill fill = cslyw(fillStyle, palette, steps, fillColor, 0, false, reverse);
            float gridWidth = (float)gridSize.Width;
            float gridHeight = (float)gridSize.Height;
            RectangleRD clipRect = stepRect;
            float labelX, labelY, frameTop, frameLeft, frameRight, frameBottom;
            // A step is filled only when csmgn accepts its rectangle against the legend box, and
            // the clipped rectangle is passed to cslro along with the full one.
            if (csmgn(legendBox, ref clipRect, false))
            {
                cslro(fillStyle, stepRect, fill, clipRect);
                // The renderer's clip rectangle is saved and restored around cslrt so later legend
                // drawing is not clipped to this step.
                RectangleRD savedClip = m_rd.GetClipRect();
                m_rd.SetClipRect(clipRect);
                cslrt(series, scaleX, offsetY + cursorY + stepLength, gridWidth, gridHeight, scaleWidth, stepLength - 1, steps, 0, reverse);
                m_rd.SetClipRect(savedClip);
            }
            // The separator after the first step uses the color cslsg gives for step 0 and a solid
            // color-only fill, reusing the step's fill object.
            if (0 < separatorHeight)
            {
                if (!reverse)
                {
                    cursorY -= separatorHeight;
                }
                else
                {
                    cursorY += stepLength;
                }
                stepRect = new RectangleRD((int)scaleX, (int)(offsetY + cursorY), scaleWidth, separatorHeight);
                fill.xmhzk = cslsg(series, steps, 0);
                fill.m_enumGradientFillType = GradientFill.Solid;
                fill.m_enumStyle = RectFillStyle.ColorOnly;
                RectangleRD separatorRect = new RectangleRD(stepRect.X, stepRect.Y, stepRect.Width, stepRect.Height);
                if (csmgn(legendBox, ref separatorRect, false))
                {
                    csmdh(stepRect, fill, true, separatorRect);
                }
                if (reverse)
                {
                    cursorY += separatorHeight;
                }
            }
            else if (reverse)
            {
                cursorY += stepLength;
            }
            // Index -1 asks ryedj.tatwq for the label of the palette minimum, which sits at the
            // bottom, or at the top when reversed, and is queued only if
            // m_bShowMinValueLegendLabel is set.
            label = ryedj.tatwq(series, palette, -1);
            labelX = scaleX + scaleWidth + spacing + borderWidth;
            labelY = 0;
            if (!string.IsNullOrEmpty(label))
            {
                labelRect = rdxnq(label, valueFont);
                labelY = offsetY + top + scaleLength + borderWidth;
                if (reverse)
                {
                    labelY = offsetY + top + borderWidth;
                }
                labelRect.Location = new PointFloat((int)labelX, (int)labelY);
                if (palette.m_bShowMinValueLegendLabel)
                {
                    textItems.Add(new ryebv(label, labelRect, false));
                    drawItems.Add(new BatchTextDrawItem(scale, null, label, new PointFloat(labelX, labelY), valueFont, valueColor, Alignment.Near, Alignment.Center, 0.0, ref textItems[textItems.Count - 1].lmaqf));
                }
            }
            // Each further step gets a fresh fill, and the previous one is disposed first.
            for (int stepIndex = 1; stepIndex < count; stepIndex++)
            {
                stepRange = steps[stepIndex].m_dMaxValue - steps[stepIndex - 1].m_dMaxValue;
                double exactLength = stepRange * availableLength / valueRange;
                stepLength = (int)exactLength;
                exactLength -= stepLength;
                remainder += exactLength;
                // Carried fractions add a pixel once they reach 1; continuing the example, the
                // next step is 33 plus 0.667 carried to 1.333, so it becomes 34, and the third is
                // also 34, filling exactly 101.
                if (1 <= remainder)
                {
                    stepLength++;
                    remainder--;
                }
                if (!reverse)
                {
                    cursorY -= stepLength;
                }
                labelY = offsetY + cursorY;
                stepRect = new RectangleRD(scaleX, labelY, scaleWidth, stepLength);
                if (fill != null)
                {
                    fill.Dispose();
                }
                fill = cslyw(fillStyle, palette, steps, fillColor, stepIndex, false, reverse);
                m_viewXY.xmigm = new RectangleRD((int)stepRect.X, (int)stepRect.Y, (int)stepRect.Width, (int)stepRect.Height);
                clipRect = stepRect;
                if (csmgn(legendBox, ref clipRect, false))
                {
                    cslro(fillStyle, stepRect, fill, clipRect);
                    RectangleRD savedStepClip = m_rd.GetClipRect();
                    m_rd.SetClipRect(clipRect);
                    cslrt(series, scaleX, labelY + stepLength, gridWidth, gridHeight, scaleWidth, stepLength, steps, stepIndex, reverse);
                    m_rd.SetClipRect(savedStepClip);
                }
                if (!reverse)
                {
                    cursorY -= separatorHeight;
                }
                else
                {
                    cursorY += stepLength;
                }
                labelY = offsetY + cursorY;
                // Separators are drawn only between steps here; the one at the far end of the
                // scale is added after the loop.
                if (separatorHeight > 0 && stepIndex < count - 1)
                {
                    stepRect = new RectangleRD((int)scaleX, (int)labelY, scaleWidth, separatorHeight);
                    fill.xmhzk = cslsg(series, steps, stepIndex);
                    fill.m_enumStyle = RectFillStyle.ColorOnly;
                    fill.m_enumGradientFillType = GradientFill.Solid;
                    RectangleRD stepSeparatorRect = new RectangleRD(stepRect.X, stepRect.Y, stepRect.Width, stepRect.Height);
                    if (csmgn(legendBox, ref stepSeparatorRect, false))
                    {
                        csmdh(stepRect, fill, true, stepSeparatorRect);
                    }
                }
                labelY = offsetY + cursorY;
                // The label between steps stepIndex-1 and stepIndex is centered on the separator
                // at their boundary.
                label = ryedj.tatwq(series, palette, stepIndex - 1);
                labelRect = rdxnq(label, valueFont);
                if (!reverse)
                {
                    labelY += separatorHeight + stepLength + separatorHeight / 2;
                }
                else
                {
                    labelY += -stepLength + separatorHeight / 2;
                }
                labelRect.Location = new PointFloat((int)labelX, (int)labelY);
                // A boundary label is queued only when cslrs reports no clash with labels already
                // queued and that step's m_bShowLegendLabel is set.
                if (stepIndex < count - 1 && !cslrs(textItems, labelRect))
                {
                    if (steps[stepIndex - 1].m_bShowLegendLabel)
                    {
                        textItems.Add(new ryebv(label, labelRect, false));
                        drawItems.Add(new BatchTextDrawItem(scale, null, label, new PointFloat(labelX, labelY), valueFont, valueColor, Alignment.Near, Alignment.Center, 0.0, ref textItems[textItems.Count - 1].lmaqf));
                    }
                }
                else if (stepIndex == count - 1)
                {
                    // On the last iteration, the boundary label must also clear the rectangle of
                    // the label at the far end of the scale, which is measured here but queued
                    // after the loop.
                    string lastLabel = ryedj.tatwq(series, palette, count - 1);
                    RectangleRD lastLabelRect = rdxnq(lastLabel, valueFont);
                    float lastLabelY = offsetY + top + spacing;
                    if (reverse)
                    {
                        lastLabelY += lastLabelRect.Height / 2;
                    }
                    else
                    {
                        lastLabelY -= lastLabelRect.Height / 2;
                    }
                    lastLabelRect.Location = new PointFloat((int)labelX, (int)lastLabelY);
                    if (steps[stepIndex - 1].m_bShowLegendLabel && !cslrs(textItems, labelRect))
                    {
                        if (!cslrs(new List<ryebv>() { new ryebv(label, labelRect, false) }, lastLabelRect))
                        {
                            textItems.Add(new ryebv(label, labelRect, false));
                            drawItems.Add(new BatchTextDrawItem(scale, null, label, new PointFloat(labelX, labelY), valueFont, valueColor, Alignment.Near, Alignment.Center, 0.0, ref textItems[textItems.Count - 1].lmaqf));
                        }
                    }
                }
                if (reverse)
                {
                    cursorY += separatorHeight;
                }
            }
            // The closing separator sits at the top of the scale, or at the bottom when reversed,
            // using the last step's separator color.
            if (separatorHeight > 0 && 0 < count)
            {
                if (!reverse)
                {
                    stepRect = new RectangleRD((int)scaleX, offsetY + top, scaleWidth, separatorHeight);
                }
                else
                {
                    stepRect = new RectangleRD((int)scaleX, offsetY + top + scaleLength, scaleWidth, separatorHeight);
                }
                fill.xmhzk = cslsg(series, steps, count - 1);
                fill.m_enumStyle = RectFillStyle.ColorOnly;
                fill.m_enumGradientFillType = GradientFill.Solid;
                RectangleRD lastSeparatorRect = new RectangleRD(stepRect.X, stepRect.Y, stepRect.Width, stepRect.Height);
                if (csmgn(legendBox, ref lastSeparatorRect, false))
                {
                    csmdh(stepRect, fill, true, lastSeparatorRect);
                }
            }
            // The last fill is disposed only after the closing separator, which still uses it.
            if (fill != null)
            {
                fill.Dispose();
                fill = null;
            }
            // The frame's extent comes from the last rectangle drawn: its top without reverse, its
            // bottom when reversed.
            if (!reverse)
            {
                scaleTop = stepRect.Y;
                labelY = scaleTop;
            }
            else
            {
                scaleTop += borderWidth;
                scaleBottom = stepRect.Y + stepRect.Height;
                labelY = scaleBottom;
            }
            // The label for the last step is queued with an empty rectangle, so later overlap
            // checks against the list do not test against it.
            if (steps[count - 1].m_bShowLegendLabel)
            {
                label = ryedj.tatwq(series, palette, count - 1);
                labelRect = rdxnq(label, valueFont);
                textItems.Add(new ryebv(label, RectangleRD.Empty, false));
                drawItems.Add(new BatchTextDrawItem(scale, null, label, new PointFloat(labelX, labelY), valueFont, valueColor, Alignment.Near, Alignment.Center, 0.0, ref textItems[textItems.Count - 1].lmaqf));
            }
            // The frame edges lie half the border width outside the scale so the border line is
            // centered on them, and the clip rectangle covers the frame plus one pixel.
            frameTop = scaleTop - borderWidth / 2;
            frameLeft = scaleX - borderWidth / 2;
            frameRight = scaleX + scaleWidth + borderWidth / 2;
            frameBottom = scaleBottom + borderWidth / 2;
            clipRect = new RectangleRD(frameLeft, frameTop, frameRight - frameLeft + 1, frameBottom - frameTop + 1);
            if (csmgn(legendBox, ref clipRect, false))
            {
                RectangleRD savedFrameClip = m_rd.GetClipRect();
                m_rd.SetClipRect(clipRect);
                // The frame is drawn with the border width in the scale's xmidh color, clipped to
                // the legend box and with the saved clip rectangle restored afterward.
                DrawData frameDrawData = m_rd.MakeLineDrawData(new PointFloat[] { new PointFloat(frameLeft - borderWidth / 2, frameTop), new PointFloat(frameRight + borderWidth / 2, frameTop), new PointFloat(frameRight, frameTop), new PointFloat(frameRight, frameBottom), new PointFloat(frameLeft - borderWidth / 2, frameBottom), new PointFloat(frameRight + borderWidth / 2, frameBottom), new PointFloat(frameLeft, frameBottom), new PointFloat(frameLeft, frameTop) }, true, borderWidth, unchecked((LinePattern)(-1)), 1, LineAntialias.None, scale.xmidh.ToArgb(), LineJointMitering.Round, true, false);
                m_rd.DrawWithDrawData(frameDrawData);
                DrawData.Dispose(frameDrawData);
                m_rd.SetClipRect(savedFrameClip);
            }
        }

        /// <summary>
        /// Returns the scale settings of a 3D, XY or polar legend box, and null for any other
        /// legend box type.
        /// </summary>
        private LegendBoxSurfaces GetSurfaceScale(LegendBoxBase legendBox)
        {
            LegendBoxSurfaces scale = null;
            if (legendBox is Arction.Wpf.ChartingMVVM.Views.View3D.LegendBox3D)
            {
                scale = (legendBox as Arction.Wpf.ChartingMVVM.Views.View3D.LegendBox3D).m_legendBoxSurfaceScale;
            }
            else if (legendBox is Arction.Wpf.ChartingMVVM.Views.ViewXY.LegendBoxXY)
            {
                scale = (legendBox as Arction.Wpf.ChartingMVVM.Views.ViewXY.LegendBoxXY).m_legendBoxIntensityScale;
            }
            else if (legendBox is Arction.Wpf.ChartingMVVM.Views.ViewPolar.LegendBoxPolar)
            {
                scale = (legendBox as Arction.Wpf.ChartingMVVM.Views.ViewPolar.LegendBoxPolar).m_scale;
            }
            return scale;
        }
    }
}
