/*
 * Draws the bar series that belong to one X axis, one Y axis at a time. For each Y axis it
 * collects the visible series bound to that X/Y pair and passes them through khrpf, khrpb and
 * khrpa to build and place the bar items. It then stores the first and last item on the axis.
 * Drawing then runs in passes: shadows for every collected series, then bar rectangles with
 * temporary highlight and sign-dependent gradient changes that are undone afterwards, then each
 * bar's label. Labels of stacked bars are queued and drawn after every series' bars. The dsvhe
 * viewport is shared state, so each step saves it with oawkr and puts it back with oawks.
 */
using System;
using System.Collections.Generic;
using Arction.WinForms.Charting.Axes;
using Arction.WinForms.Charting.SeriesXY;
using Arction.RenderingDefinitions;
using Arction.RenderingEngine;

/*************************************
 * Version 10.5.1
 *************************************/

namespace Arction.WinForms.Charting
{
    #region public class LightningChart
    /// <summary>
    /// Chart control.
    /// </summary>
    public sealed partial class LightningChart : System.Windows.Forms.UserControl, IChartNode, IChartNodeInt, IDisposable
    {
        #region private void _drawTransparentBarsToSurface(AxisX primaryX, RectangleRD graphRect, eexgc customXRange)
        /// <summary>
        /// Renders shadows, bars and labels for every series on primaryX, once per Y axis. When
        /// customXRange is non-null, its acfog/acfoh replace the axis minimum and maximum as the
        /// range passed to khrpf; null keeps the axis range. Gradients are still built from
        /// primaryX's own minimum and maximum. Throws ChartException when a visible series fails
        /// the m_viewXY.lfmzi or lfmzj check.
        /// </summary>
        private void _drawTransparentBarsToSurface(AxisX primaryX, RectangleRD graphRect, eexgc customXRange = null)
        {
            // Both values are overwritten for each Y axis by GetGraphSegmentTopAndHeight before
            // any use.
            float barSegmentGraphHeight = 0;
            float barSegmentGraphTop = 0;

            //Definition of the visible range.
            double viewMinX = primaryX.m_dMinimum;
            double viewMaxX = primaryX.m_dMaximum;

            // The custom range only narrows or moves the range used to build items; clipping still
            // uses graphRect.
            if (customXRange != null)
            {
                viewMinX = customXRange.acfog;
                viewMaxX = customXRange.acfoh;
            }
            
            // A null Y axis list counts as zero axes, so nothing at all is drawn.
            int yAxisCount = m_viewXY.m_listYAxes != null ? m_viewXY.m_listYAxes.Count : 0;

            // Decides whether the viewport is set before or after the gradient mask block in the
            // shadow and bar passes. Both orders end with the same viewport set.
            bool shadowsAreDrawnUnderSeries = (dsvhd.fvyjy != eexem.ovuwo);

            for (int iYAxis = 0; iYAxis < yAxisCount; iYAxis++)
            {
                AxisY axisY = m_viewXY.m_listYAxes[iYAxis];

                // The segment top and height feed the zero baseline, khrpf/khrpa placement,
                // gradients, label anchors and the stacked/segmented clip band.
                axisY.GetGraphSegmentTopAndHeight(out barSegmentGraphTop, out barSegmentGraphHeight);

                List<BarSeries> bars = new List<BarSeries>();
                int barsMaxArrayCount = 0;
                // The value 0 is mapped through egjfg with this axis's segment geometry, and the
                // result is handed to khrpa as the bottom line of the bars.
                float barBottomLine = axisY.egjfg(0d, barSegmentGraphTop, barSegmentGraphHeight);

                bool barsOmitted = false;

                // The whole bar series list is scanned again for each Y axis; a series is kept
                // only on the pass for its own X and Y axis.
                int barCount = m_viewXY.m_listBarSeries != null ? m_viewXY.m_listBarSeries.Count : 0;
                for (int iBar = 0; iBar < barCount; iBar++)
                {
                    BarSeries barSeries = m_viewXY.m_listBarSeries[iBar];

                    if (!barSeries.m_bVisible)
                        continue;

                    // ylogk is run whenever qqhfh reports false, before the axis checks below, so
                    // it also runs for series that end up skipped.
                    if(!barSeries.qqhfh(m_viewXY))
                        barSeries.ylogk(m_viewXY);

                    // An invalid axis binding throws instead of being skipped, and this happens
                    // before the X axis match test.
                    if (!m_viewXY.lfmzi(barSeries))
                        throw new ChartException(this, MessageType.InvalidAxisIndexForSeries, eexkz.snhnm(53340), false);
                    // A series on another X axis is skipped silently; the Y axis check below is
                    // only reached for series on primaryX.
                    if (barSeries.qqffl != primaryX)
                        continue;
                    if (!m_viewXY.lfmzj(barSeries))
                        throw new ChartException(this, MessageType.InvalidAxisIndexForSeries, eexkz.snhnm(53351), false);
                    if (barSeries.qqffm != axisY)
                        continue;

                    // barsOmitted is declared once per Y axis and passed by ref, so each call
                    // receives whatever value the previous series left in it. When it is true
                    // after the call, the series is not collected.
                    barSeries.qqhfq(ref barsOmitted);

                    if (barsOmitted)
                        continue;

                    bars.Add(barSeries);

                    // Keeps the longest value array among the collected series. For example,
                    // series with 5 and 8 values give 8, which khrpf receives as the item count
                    // bound.
                    int arrCount = barSeries.m_aValues.Length;
                    if (arrCount > barsMaxArrayCount)
                        barsMaxArrayCount = arrCount;
                }

                List<eexfl> barItems = new List<eexfl>();
                // khrpf fills barItems for the visible range and returns how many items were
                // produced; that count is passed on to khrpb and khrpa.
                int itemCount = khrpf(bars, barsMaxArrayCount, ref barItems, viewMinX, viewMaxX);
                // The item list is stored on the axis before placement, so khrpa's changes to the
                // items are seen through the axis too.
                axisY.qqguy = barItems;
                // khrpb gets the same customXRange, so the start index agrees with the range used
                // by khrpf.
                int startIndex = khrpb(primaryX, itemCount, barItems, customXRange);
                khrpa(primaryX, barSegmentGraphTop, barSegmentGraphHeight, axisY, startIndex, itemCount, barBottomLine, barItems);

                // Cleared first so that an axis with no items ends with null rather than the items
                // of an earlier render.
                axisY.qqgth = null;
                axisY.qqgti = null;
                if (itemCount > 0)
                {
                    // First and last entries of the list, taken only when itemCount is above zero.
                    axisY.qqgth = barItems[0];
                    axisY.qqgti = barItems[barItems.Count - 1];
                }

                // Graph edges are cached for the shadow culling test and the horizontal label
                // culling test.
                float graphLeft = graphRect.Left;
                float graphRight = graphRect.Right;
                float graphTop = graphRect.Top;
                float graphBottom = graphRect.Bottom;

                // Mask covering graphRect, used with oawjv in every gradient block of the shadow
                // and bar passes.
                eexkt graphAreaMask = dsvhe.oawko(graphRect, 0d, ColorRD.White, ColorRD.White, 0d);

                // Layered is the default when no axis layout object is set; only Stacked and
                // Segmented turn on the per-segment clip band.
                YAxesLayout yAxesLayout = YAxesLayout.Layered;
                if (m_viewXY.m_axisLayout != null)
                    yAxesLayout = m_viewXY.m_axisLayout.m_YAxesLayout;

                // From here on only the series collected for this Y axis are drawn.
                int barCount2 = bars.Count;

                //Draw shadows.
                for (int iBar = 0; iBar < barCount2; iBar++)
                {
                    BarSeries barSeries = bars[iBar];

                    // The gradient is built per series and disposed at the end of the shadow pass,
                    // then built again in the bar pass.
                    eexkt barGradient = null;
                    bool bHasGradient = barSeries.qqgdk != null;
                    if (bHasGradient)
                        barGradient = khsbg(barSeries, primaryX.m_dMinimum, primaryX.m_dMaximum, barSegmentGraphTop, barSegmentGraphHeight);

                    //Do we have element to be drawn?
                    if (barSeries.m_shadow.m_bVisible)
                    {
                        // Viewport saved here and restored after the shadow is drawn, whichever
                        // clip branch is taken below.
                        RectangleRD originalViewport = dsvhe.oawkr();
                        // One shadow rectangle per bar rectangle in qqfug.elxsl. A culled entry
                        // keeps only its width set to 0, so the array stays index-aligned with the
                        // bars.
                        RectangleRD[] shadowRects = new RectangleRD[barSeries.qqfug.elxsl.Count];
                        for (int iRect = 0; iRect < barSeries.qqfug.elxsl.Count; iRect++)
                        {
                            // The cull test uses the union of the bar and its offset copy. For
                            // example, Right = 10, offset X = +5 and graphLeft = 20 give max(15,
                            // 10) = 15 < 20, so the shadow is culled. With offset X = +15 the
                            // result is 25, so it is kept.
                            var rect = barSeries.qqfug.elxsl[iRect];

                            // If the rectangle and its shadow are completely outside the graph rectangle...
                            if (Math.Max(rect.Right + barSeries.m_shadow.m_offset.m_iX, rect.Right) < graphLeft ||
                                graphRight < Math.Min(rect.Left, rect.Left + barSeries.m_shadow.m_offset.m_iX) ||
                                Math.Max(rect.Bottom, rect.Bottom + barSeries.m_shadow.m_offset.m_iY) < graphTop ||
                                graphBottom < Math.Min(rect.Top, rect.Top + barSeries.m_shadow.m_offset.m_iY))
                            {
                                // ...don't draw the shadow rectangle.
                                shadowRects[iRect].Width = 0;
                            }
                            else
                            {
                                // The shadow is the bar rectangle moved by the shadow offset, with
                                // the same size.
                                shadowRects[iRect].X = rect.X + barSeries.m_shadow.m_offset.m_iX;
                                shadowRects[iRect].Y = rect.Y + barSeries.m_shadow.m_offset.m_iY;
                                shadowRects[iRect].Width = rect.Width;
                                shadowRects[iRect].Height = rect.Height;
                            }
                        }

                        // The same shadow color qqfef is passed for all three color arguments,
                        // with the default Direction.
                        eexkt shadowData = dsvhe.oawkx(shadowRects, barSeries.m_shadow.qqfef, barSeries.m_shadow.qqfef,
                            default(Arction.RenderingDefinitions.Direction),
                            0, barSeries.m_shadow.qqfef);
                        // With m_bLimitYToStackSegment in a Stacked or Segmented layout, drawing
                        // is clipped to this axis's band. For example, graphRect from y 0 to 400
                        // and a segment at top 200 with height 150 give a band from y 200 to 350,
                        // cut to graphRect.
                        if (barSeries.m_bLimitYToStackSegment && 
                            (yAxesLayout == YAxesLayout.Stacked || yAxesLayout == YAxesLayout.Segmented))
                        {
                            RectangleRD barSegmentGraphRect = new RectangleRD(graphRect.Left, barSegmentGraphTop, graphRect.Width, barSegmentGraphHeight);
                            barSegmentGraphRect.Intersect(graphRect);
                            // The band is set either before or after the mask and gradient setup,
                            // depending on the flag computed before the axis loop.
                            if(shadowsAreDrawnUnderSeries)
                                dsvhe.oawks(barSegmentGraphRect);
                            if (bHasGradient)
                            {
                                // Gradient setup sequence: oawjy, mask, gradient, oawjz. It is
                                // paired with the oawkb call after drawing.
                                dsvhe.oawjy();
                                dsvhe.oawjv(graphAreaMask);
                                dsvhe.oawka(barGradient);
                                dsvhe.oawjz();
                            }
                            if(!shadowsAreDrawnUnderSeries)
                                dsvhe.oawks(barSegmentGraphRect);
                        }
                        else
                        {
                            // Without the band limit, the shadow is clipped to the whole graph
                            // rectangle.
                            if (shadowsAreDrawnUnderSeries) 
                                dsvhe.oawks(graphRect);
                            if (bHasGradient)
                            {
                                dsvhe.oawjy();
                                dsvhe.oawjv(graphAreaMask);
                                dsvhe.oawka(barGradient);
                                dsvhe.oawjz();
                            }
                            if (!shadowsAreDrawnUnderSeries) 
                                dsvhe.oawks(graphRect);
                        }

                        // Draws the shadow rectangles, then restores the viewport saved before the
                        // shadow block.
                        dsvhe.oawke(shadowData, true);
                        dsvhe.oawks(originalViewport);
                    }
                    else
                    {
                        // When the shadow is not visible, qqfuf is set to null instead.
                        barSeries.qqfuf = null;
                    }

                    // Closes the gradient setup opened in either clip branch, and also runs when
                    // the shadow was invisible.
                    if (bHasGradient)
                        dsvhe.oawkb();

                    if (barGradient != null)
                        barGradient.Dispose();
                }

                //Draw bars.
                {
                    // These five lists are kept parallel: index i in each refers to the same
                    // queued label, and the deferred pass reads them together.
                    List<List<BatchTextDrawItem>> allbartexts = new List<List<BatchTextDrawItem>>();
                    List<BarSeries> barsToBeDrawn = new List<BarSeries>();
                    List<RectangleRD> estimatedBarTextRects = new List<RectangleRD>();
                    List<RectangleRD> clipRects = new List<RectangleRD>();
                    List<bool> skipClippingFlags = new List<bool>();

                    for (int iBar = 0; iBar < barCount2; iBar++)
                    {
                        BarSeries barSeries = bars[iBar];

                        eexkt barGradient = null;
                        bool bHasGradient = barSeries.qqgdk != null;
                        if (bHasGradient)
                            barGradient = khsbg(barSeries, primaryX.m_dMinimum, primaryX.m_dMaximum, barSegmentGraphTop, barSegmentGraphHeight);

                        // Number of computed bar rectangles for this series. Zero skips bar
                        // drawing, and the label loop below then runs no times.
                        int barCount3 = barSeries.qqfug.elxsl.Count;
                        RectangleRD originalViewport = dsvhe.oawkr();
                        if (0 < barCount3)
                        {
                            //Selection: Change color to highlight color
                            bool bHighlight = barSeries.IsHighlighted();

                            // The highlight state is stored on qqfem for this render.
                            if (bHighlight)
                            {
                                barSeries.qqffq.CalculateGradient(ColorRD.Black, 50);
                            }
                            barSeries.qqfem = bHighlight;

                            //Dynamically resize rect array if user has added bars dynamically.
                            while (barSeries.qqfug.elxsn.Count < barCount3)
                                barSeries.qqfug.elxsn.Add(Fill.laajl(barSeries.m_fill, true));

                            //Dynamically resize rect array if user has removed bars dynamically.
                            if (barSeries.qqfug.elxsn.Count > barSeries.qqfug.elxsl.Count)
                            {
                                for (int i = barSeries.qqfug.elxsl.Count; i < barSeries.qqfug.elxsn.Count; i++)
                                {
                                    barSeries.timqf(barSeries.qqfug.elxsl.Count, barSeries.qqfug.elxsn.Count - barSeries.qqfug.elxsl.Count);
                                }
                            }

                            // The original series colors and gradient settings are captured so
                            // highlight tints start from them and can be restored after drawing.
                            int iFillArrayMaxCount = barSeries.qqfug.elxsn.Count;
                            ColorRD originalFillColor = barSeries.m_fill.qqfef;
                            ColorRD originalFillSecondColor = barSeries.m_fill.qqfej;
                            ColorRD originalBitmapFill = barSeries.m_fill.m_bitmapFill.qqfdt;
                            double originalGradDirection = barSeries.m_fill.m_dGradientDirection;
                            GradientFill originalGradFillType = barSeries.m_fill.m_enumGradientFillType;

                            if (bHighlight)
                            {
                                // Blink mode increments dsuyx on every highlighted render and
                                // tints each fill 50 toward dsuyf.
                                if (barSeries.m_mouseHighlight == Highlight.Blink)
                                {
                                    this.dsuyx++;
                                    // All three colors of every fill are tinted, and the gradient
                                    // fill type is reset to the series' value.
                                    for (int i = 0; i < iFillArrayMaxCount; i++)
                                    {
                                        barSeries.qqfug.elxsn[i].qqfef = originalFillColor.CalculateGradient(this.dsuyf, 50);
                                        barSeries.qqfug.elxsn[i].qqfej = originalFillSecondColor.CalculateGradient(this.dsuyf, 50);
                                        barSeries.qqfug.elxsn[i].m_bitmapFill.qqfdt = originalBitmapFill.CalculateGradient(this.dsuyf, 50);
                                        barSeries.qqfug.elxsn[i].m_enumGradientFillType = originalGradFillType;
                                    }
                                }
                                else if (barSeries.m_mouseHighlight == Highlight.Simple)
                                {
                                    // Simple mode tints every fill 50 toward the default simple
                                    // highlight color instead.
                                    for (int i = 0; i < iFillArrayMaxCount; i++)
                                    {
                                        barSeries.qqfug.elxsn[i].qqfef = originalFillColor.CalculateGradient(ExtensionsClass.xcxbf(DefaultColors.SimpleHighlightGradient), 50);
                                        barSeries.qqfug.elxsn[i].qqfej = originalFillSecondColor.CalculateGradient(ExtensionsClass.xcxbf(DefaultColors.SimpleHighlightGradient), 50);
                                        barSeries.qqfug.elxsn[i].m_bitmapFill.qqfdt = originalBitmapFill.CalculateGradient(ExtensionsClass.xcxbf(DefaultColors.SimpleHighlightGradient), 50);
                                        barSeries.qqfug.elxsn[i].m_enumGradientFillType = originalGradFillType;
                                    }
                                }
                            }

                            //Flip gradients vertically when values are below 0.
                            int rectArrayMaxCount = barSeries.qqfug.elxsn.Count;
                            // Per-fill directions are saved so the sign-based flip below can be
                            // undone after drawing.
                            List<double> originalRotationOfBar = null;
                            if (0 < rectArrayMaxCount)
                            {
                                originalRotationOfBar = new List<double>(rectArrayMaxCount);

                                for (int i = 0; i < rectArrayMaxCount; i++)
                                {
                                    originalRotationOfBar.Add(barSeries.qqfug.elxsn[i].m_dGradientDirection);
                                }

                                for (int i = 0; i < rectArrayMaxCount; i++)
                                {
                                    // A negative elxsm value flips the direction, computed from
                                    // the series' own direction rather than the fill's. For
                                    // example, 90 becomes 360 - 90 = 270, and 450 gives 450 % 360
                                    // = 90, so it also becomes 270.
                                    if (barSeries.qqfug.elxsm[i] < 0)
                                        barSeries.qqfug.elxsn[i].m_dGradientDirection = (360 - originalGradDirection % 360);
                                }
                            }

                            /* Draw Bars */
                            if (barSeries.m_bLimitYToStackSegment &&
                                (yAxesLayout == YAxesLayout.Stacked || yAxesLayout == YAxesLayout.Segmented))
                            {
                                RectangleRD barSegmentGraphRect = new RectangleRD(graphRect.Left, barSegmentGraphTop, graphRect.Width, barSegmentGraphHeight);
                                barSegmentGraphRect.Intersect(graphRect);
                                if (shadowsAreDrawnUnderSeries)
                                    dsvhe.oawks(barSegmentGraphRect);
                                if (bHasGradient)
                                {
                                    dsvhe.oawjy();
                                    dsvhe.oawjv(graphAreaMask);
                                    dsvhe.oawka(barGradient);
                                    dsvhe.oawjz();
                                }
                                if (!shadowsAreDrawnUnderSeries)
                                    dsvhe.oawks(barSegmentGraphRect);
                            }
                            else
                            {
                                if (shadowsAreDrawnUnderSeries) 
                                    dsvhe.oawks(graphRect);
                                if (bHasGradient)
                                {
                                    dsvhe.oawjy();
                                    dsvhe.oawjv(graphAreaMask);
                                    dsvhe.oawka(barGradient);
                                    dsvhe.oawjz();
                                }
                                if (!shadowsAreDrawnUnderSeries) 
                                    dsvhe.oawks(graphRect);
                            }
                            // Draws each rectangle with its own fill, alpha 0, the series border
                            // width and qqffq as the border color, without gradientFill.
                            DrawBarRectangles(barSeries.qqfug.elxsl, barSeries.qqfug.elxsn, 0, (float)barSeries.m_dBorderWidth, barSeries.qqffq, false);

                            if (bHasGradient)
                                dsvhe.oawkb();

                            //Set original gradient directions back.
                            if (originalRotationOfBar != null)
                            {
                                for (int i = 0; i < rectArrayMaxCount; i++)
                                {
                                    barSeries.qqfug.elxsn[i].m_dGradientDirection = originalRotationOfBar[i];
                                }
                            }

                            //Set original colors back.
                            if (bHighlight)
                            {
                                barSeries.m_fill.qqfef = originalFillColor;
                                barSeries.m_fill.qqfej = originalFillSecondColor;
                                for (int i = 0; i < iFillArrayMaxCount; i++)
                                {
                                    barSeries.qqfug.elxsn[i].qqfef = originalFillColor;
                                    barSeries.qqfug.elxsn[i].qqfej = originalFillSecondColor;
                                    barSeries.qqfug.elxsn[i].m_bitmapFill.qqfdt = originalBitmapFill;
                                }
                            }
                        }

                        // The gradient is no longer needed for labels; the deferred pass builds
                        // its own.
                        if (barGradient != null)
                            barGradient.Dispose();

                        //Column texts.
                        for (int iRect = 0; iRect < barCount3; iRect++)
                        {
                            RectangleRD columnRect = barSeries.qqfug.elxsl[iRect];

                            //Fetch actual point index. We won't want to calculate barValue range based on visible items.
                            int actualPointIndex = barSeries.qqfug.elxso[iRect];
                            if (actualPointIndex < 0)
                                actualPointIndex = iRect;

                            // A label is only made when the label style is visible and the value's
                            // Text is non-null and non-empty.
                            if (barSeries.m_labelStyle.m_bVisible && barSeries.m_aValues[actualPointIndex].Text != null && 0 < barSeries.m_aValues[actualPointIndex].Text.Length)
                            {
                                SharedFont tFont = barSeries.m_labelStyle.qqfeg;
                                // The measured text rectangle is cached on the value in ucbbm and
                                // measured again only when it is empty or the font size in ucbbn
                                // differs.
                                if (
                                    barSeries.m_aValues[actualPointIndex].ucbbm == RectangleRD.Empty ||
                                    barSeries.m_aValues[actualPointIndex].ucbbn != tFont.Size)
                                {
                                    barSeries.m_aValues[actualPointIndex].ucbbm = dsvcm(barSeries.m_aValues[actualPointIndex].Text, tFont);
                                    barSeries.m_aValues[actualPointIndex].ucbbn = tFont.Size;
                                }

                                RectangleRD textRect = barSeries.m_aValues[actualPointIndex].ucbbm;

                                //Rotated text size fix
                                if (barSeries.m_labelStyle.m_dAngle % 360 != 0)
                                {
                                    float rotX1 = 0, rotY1 = 0, rotX2 = 0, rotY2 = 0;
                                    float dRotationAngleRad = SharpDX.MathUtil.DegreesToRadians((float)barSeries.m_labelStyle.m_dAngle);
                                    Arction.RenderingEngine.RenderingEngineBase.RotateRect(textRect.Width, textRect.Height, dRotationAngleRad, out rotX1, out rotX2, out rotY1, out rotY2);
                                    textRect.Width = rotX1 - rotX2;
                                    textRect.Height = rotY1 - rotY2;
                                }

                                //Base point on which we attach the text
                                int tx = 0;
                                float ty = 0;

                                double barValue = barSeries.m_aValues[actualPointIndex].Value;
                                Alignment enumHorizAlign = Alignment.Center;
                                Alignment enumVertAlign = Alignment.Center;

                                //Additional control
                                bool bWriteToBeginOfArray = false;
                                bool bWriteToBeginOfTextArray = false;

                                // BarCenter anchors at the rounded vertical middle of the bar.
                                if (barSeries.m_labelStyle.m_enumVertAlign == BarsTitleVerticalAlign.BarCenter)
                                {
                                    ty = MathRoutines.RoundToInt(columnRect.Y + columnRect.Height / 2f);
                                    enumVertAlign = Alignment.Center;

                                }
                                else if (barSeries.m_labelStyle.m_enumVertAlign == BarsTitleVerticalAlign.BarTop || barSeries.m_labelStyle.m_enumVertAlign == BarsTitleVerticalAlign.BarBottom)
                                {
                                    // With no stacking or Stack, the label goes to the rect's top
                                    // edge (Y) for BarTop on a non-reversed axis with a value of 0
                                    // or more. The other cases in the table mirror this by axis
                                    // reversal and value sign. For example, BarTop, not reversed
                                    // and value -3 give false, so the label goes to the bottom
                                    // edge. Other stacking modes ignore the sign.
                                    bool bShiftDown = false;
                                    int iDist = barSeries.m_labelStyle.m_iDistance;
                                    float fBorderWidth = (float)barSeries.m_labelStyle.m_border.m_dWidth;
                                    if (m_viewXY.m_barViewOptions.m_enumStacking == BarsStacking.None || m_viewXY.m_barViewOptions.m_enumStacking == BarsStacking.Stack)
                                    {
                                        bShiftDown = (barSeries.m_labelStyle.m_enumVertAlign == BarsTitleVerticalAlign.BarTop && barSeries.qqffm.m_bReversed == false && (0 <= barValue) ||
                                            (barSeries.m_labelStyle.m_enumVertAlign == BarsTitleVerticalAlign.BarTop && barSeries.qqffm.m_bReversed == true && (barValue < 0)) ||
                                            (barSeries.m_labelStyle.m_enumVertAlign == BarsTitleVerticalAlign.BarBottom && barSeries.qqffm.m_bReversed == true && (0 <= barValue)) ||
                                            (barSeries.m_labelStyle.m_enumVertAlign == BarsTitleVerticalAlign.BarBottom && barSeries.qqffm.m_bReversed == false && (barValue < 0))
                                            );
                                    }
                                    else
                                    {
                                        bShiftDown = (barSeries.m_labelStyle.m_enumVertAlign == BarsTitleVerticalAlign.BarTop && barSeries.qqffm.m_bReversed == false) ||
                                            (barSeries.m_labelStyle.m_enumVertAlign == BarsTitleVerticalAlign.BarBottom && barSeries.qqffm.m_bReversed == true);
                                    }

                                    // Any stacking mode other than None queues BarTop/BarBottom
                                    // labels for the deferred pass.
                                    bWriteToBeginOfTextArray = m_viewXY.m_barViewOptions.m_enumStacking != BarsStacking.None;

                                    if (bShiftDown)
                                    {
                                        ty = MathRoutines.RoundToInt(columnRect.Y);
                                    }
                                    else
                                    {
                                        // Anchors at the bottom edge, moved by the text height
                                        // inward or outward, and negates distance and border so
                                        // the steps below move the other way. For example, Y =
                                        // 100, Height = 50, text height 12, inside: ty = 150 - 12
                                        // = 138, iDist 5 becomes -5, and the inside step gives
                                        // 133.
                                        ty = MathRoutines.RoundToInt(columnRect.Y + columnRect.Height);

                                        if (!barSeries.m_labelStyle.m_bOutside)
                                        {
                                            ty -= textRect.Height;
                                        }
                                        else
                                        {
                                            ty += textRect.Height;
                                        }
                                        iDist = -iDist;
                                        fBorderWidth = -fBorderWidth;
                                    }

                                    // Outside labels use Near alignment and move away by the
                                    // distance. Inside labels use Far and move the opposite way.
                                    // An Outer border adds its width too.
                                    if (barSeries.m_labelStyle.m_bOutside)
                                    {
                                        enumVertAlign = Alignment.Near;

                                        ty -= iDist;

                                        if (barSeries.m_labelStyle.m_border.m_style == BorderType.Outer)
                                        {
                                            ty -= (float)(fBorderWidth);
                                        }

                                    }
                                    else
                                    {
                                        enumVertAlign = Alignment.Far;

                                        ty += iDist;

                                        if (barSeries.m_labelStyle.m_border.m_style == BorderType.Outer)
                                        {
                                            ty += (float)(fBorderWidth);
                                        }

                                    }

                                }

                                else if (barSeries.m_labelStyle.m_enumVertAlign == BarsTitleVerticalAlign.StackSegmentTop)
                                {
                                    bWriteToBeginOfArray = true;
                                    ty = barSegmentGraphTop;

                                    if (barSeries.m_labelStyle.m_bOutside)
                                    {
                                        enumVertAlign = Alignment.Near;

                                        ty -= barSeries.m_labelStyle.m_iDistance;

                                        if (barSeries.m_labelStyle.m_border.m_style == BorderType.Outer)
                                        {
                                            ty -= (float)(barSeries.m_labelStyle.m_border.m_dWidth);
                                        }

                                    }
                                    else
                                    {
                                        enumVertAlign = Alignment.Far;
                                        ty += barSeries.m_labelStyle.m_iDistance;

                                        if (barSeries.m_labelStyle.m_border.m_style == BorderType.Outer)
                                        {
                                            ty += (float)(barSeries.m_labelStyle.m_border.m_dWidth);
                                        }
                                    }

                                }

                                else if (barSeries.m_labelStyle.m_enumVertAlign == BarsTitleVerticalAlign.StackSegmentBottom)
                                {
                                    bWriteToBeginOfArray = true;
                                    ty = barSegmentGraphTop + barSegmentGraphHeight;

                                    if (barSeries.m_labelStyle.m_bOutside)
                                    {
                                        enumVertAlign = Alignment.Far;

                                        ty += barSeries.m_labelStyle.m_iDistance;

                                        if (barSeries.m_labelStyle.m_border.m_style == BorderType.Outer)
                                        {
                                            ty += (float)(barSeries.m_labelStyle.m_border.m_dWidth);
                                        }

                                    }
                                    else
                                    {
                                        enumVertAlign = Alignment.Near;
                                        ty -= barSeries.m_labelStyle.m_iDistance;

                                        if (barSeries.m_labelStyle.m_border.m_style == BorderType.Outer)
                                        {
                                            ty -= (float)(barSeries.m_labelStyle.m_border.m_dWidth);
                                        }

                                    }

                                }

                                //// Horizontal
                                if (barSeries.m_labelStyle.m_enumHorizAlign == BarsTitleHorizontalAlign.BarLeft)
                                {
                                    tx = MathRoutines.RoundToInt(columnRect.X);

                                    if (barSeries.m_labelStyle.m_bOutside)
                                    {

                                        enumHorizAlign = Alignment.Near;
                                        tx -= barSeries.m_labelStyle.m_iDistance;

                                        if (barSeries.m_labelStyle.m_border.m_style == BorderType.Outer)
                                        {
                                            tx -= (int)(barSeries.m_labelStyle.m_border.m_dWidth);
                                        }

                                    }
                                    else
                                    {
                                        enumHorizAlign = Alignment.Far;
                                        tx += barSeries.m_labelStyle.m_iDistance;

                                        if (barSeries.m_labelStyle.m_border.m_style == BorderType.Outer)
                                        {
                                            tx += (int)(barSeries.m_labelStyle.m_border.m_dWidth);
                                        }

                                    }
                                }
                                else if (barSeries.m_labelStyle.m_enumHorizAlign == BarsTitleHorizontalAlign.BarCenter)
                                {
                                    // BarCenter anchors at the horizontal middle with Center
                                    // alignment.
                                    tx = MathRoutines.RoundToInt(columnRect.X + columnRect.Width / 2f);

                                    enumHorizAlign = Alignment.Center;

                                }
                                else if (barSeries.m_labelStyle.m_enumHorizAlign == BarsTitleHorizontalAlign.BarRight)
                                {
                                    // BarRight mirrors BarLeft from the right edge.
                                    tx = MathRoutines.RoundToInt(columnRect.X + columnRect.Width);

                                    if (barSeries.m_labelStyle.m_bOutside)
                                    {
                                        enumHorizAlign = Alignment.Far;

                                        tx += barSeries.m_labelStyle.m_iDistance;

                                        if (barSeries.m_labelStyle.m_border.m_style == BorderType.Outer)
                                        {
                                            tx += (int)(barSeries.m_labelStyle.m_border.m_dWidth);
                                        }

                                    }

                                    else
                                    {
                                        enumHorizAlign = Alignment.Near;

                                        tx -= barSeries.m_labelStyle.m_iDistance;

                                        if (barSeries.m_labelStyle.m_border.m_style == BorderType.Outer)
                                        {
                                            tx -= (int)(barSeries.m_labelStyle.m_border.m_dWidth);
                                        }

                                    }
                                }

                                // The user offset is applied last, after all alignment and
                                // distance steps.
                                tx += barSeries.m_labelStyle.m_offset.m_iX;
                                ty += barSeries.m_labelStyle.m_offset.m_iY;

                                // clipRect defaults to dsvhi. For segment-edge labels it instead
                                // holds the current viewport, which is put back after this label
                                // is handled.
                                RectangleRD clipRect = dsvhi;

                                //Will the label and bar need different clipping?
                                if (bWriteToBeginOfArray)
                                {
                                    clipRect = dsvhe.oawkr();
                                    dsvhe.oawks(dsvhi);
                                }
                                else
                                {
                                    // Other labels start with the viewport set to the graph
                                    // rectangle.
                                    dsvhe.oawks(graphRect);
                                }

                                List<BatchTextDrawItem> textsToDraw = new List<BatchTextDrawItem>();
                                RectangleRD textRectEst = barSeries.m_aValues[actualPointIndex].ucbbm;

                                // qqfth is replaced by a fresh measurement for the item
                                // constructor, which takes it by ref, and is restored after the
                                // label is handled.
                                var originalClipRect = barSeries.m_labelStyle.qqfth;
                                barSeries.m_labelStyle.qqfth = dsvcm(barSeries.m_aValues[actualPointIndex].Text, tFont);


                                BatchTextDrawItem labelText = new BatchTextDrawItem(barSeries, null, barSeries.m_aValues[actualPointIndex].Text,
                                    new PointFloat((float)tx, ty), tFont,
                                    barSeries.m_labelStyle.qqfef, enumHorizAlign, enumVertAlign, barSeries.m_labelStyle.m_dAngle, ref barSeries.m_labelStyle.qqfth);
                                labelText.m_rectFTextMeasured = dsvcm(barSeries.m_aValues[actualPointIndex].Text, tFont);

                                // khroz works out the label position from the item, with dsvcm
                                // passed as the text measuring delegate.
                                PointFloat textPos = khroz(labelText, dsvcm);

                                // Bounds are centered on the computed position using the cached
                                // size. For example, position (100, 50) with a 40 x 12 estimate
                                // gives a rectangle at (80, 44) of size 40 x 12.
                                RectangleRD labelTextBounds = new RectangleRD(textPos.X - textRectEst.Width / 2.0f, textPos.Y - textRectEst.Height / 2.0f, textRectEst.Width, textRectEst.Height);
                                // The label is skipped when it lies entirely left or right of the
                                // graph, above 0, or below dsuyz.
                                if (!(labelTextBounds.Right < graphLeft ||
                                    graphRight < labelTextBounds.Left ||
                                    labelTextBounds.Bottom < 0 ||
                                    dsuyz < labelTextBounds.Top))
                                {

                                    // Deferred labels store the series, bounds, clip rectangle and
                                    // flag at the same index in the parallel lists.
                                    if (bWriteToBeginOfTextArray)
                                    {
                                        barsToBeDrawn.Add(barSeries);
                                        estimatedBarTextRects.Add(labelTextBounds);
                                        clipRects.Add(clipRect);
                                        skipClippingFlags.Add(bWriteToBeginOfArray);
                                    }
                                    else
                                    {
                                        // Immediate labels get their background box first, clipped
                                        // to the band cut by the label bounds, or to the label
                                        // bounds alone.
                                        if (barSeries.m_bLimitYToStackSegment &&
                                            (yAxesLayout == YAxesLayout.Stacked || yAxesLayout == YAxesLayout.Segmented))
                                        {
                                            RectangleRD barSegmentGraphRect = new RectangleRD(graphRect.Left, barSegmentGraphTop, graphRect.Width, barSegmentGraphHeight);
                                            barSegmentGraphRect.Intersect(labelTextBounds);
                                            dsvhe.oawks(barSegmentGraphRect);
                                        }
                                        else
                                        {
                                            dsvhe.oawks(labelTextBounds);
                                        }

                                        khsbq(labelTextBounds, new PointFloat(0.5f, 0.5f), barSeries.m_labelStyle.m_fill, !barSeries.m_labelStyle.m_bOutside, m_viewXY.qqfll,
                                            barSeries.m_labelStyle.m_dAngle,
                                            barSeries.m_labelStyle.m_border.m_style, (float)barSeries.m_labelStyle.m_border.m_dWidth, barSeries.m_labelStyle.m_border.qqfdz, barSeries.m_labelStyle.m_border.qqfea);
                                    }

                                    // Shadow text items from aqajm are placed ahead of the label
                                    // in the list.
                                    if (barSeries.m_labelStyle.m_shadow != null)
                                    {
                                        textsToDraw.AddRange(barSeries.m_labelStyle.m_shadow.aqajm(labelText));
                                    }
                                    textsToDraw.Add(labelText);

                                    if (bWriteToBeginOfTextArray)
                                    {
                                        allbartexts.Add(textsToDraw);
                                    }
                                    else
                                    {
                                        // The text viewport is the band in limited stacked or
                                        // segmented layouts. Otherwise it is dsvhi for outside
                                        // labels and graphRect for inside labels.
                                        if (barSeries.m_bLimitYToStackSegment &&
                                            (yAxesLayout == YAxesLayout.Stacked || yAxesLayout == YAxesLayout.Segmented))
                                        {
                                            RectangleRD barSegmentGraphRect = new RectangleRD(graphRect.Left, barSegmentGraphTop, graphRect.Width, barSegmentGraphHeight);
                                            barSegmentGraphRect.Intersect(graphRect);
                                            dsvhe.oawks(barSegmentGraphRect);
                                        }
                                        else
                                        {
                                            if (barSeries.m_labelStyle.m_bOutside)
                                            {
                                                dsvhe.oawks(dsvhi);
                                            }
                                            else
                                            {
                                                dsvhe.oawks(graphRect);
                                            }

                                        }
                                        // oawkq draws the label and its shadow items at once.
                                        dsvhe.oawkq(textsToDraw);
                                    }

                                }

                                // Puts back the qqfth value saved before the item was built.
                                barSeries.m_labelStyle.qqfth = originalClipRect;


                                // Restores the viewport saved in clipRect for segment-edge labels.
                                if (bWriteToBeginOfArray)
                                    dsvhe.oawks(clipRect);
                            }
                        }

                        // Restores the viewport saved before this series' bars and calls
                        // FreeDrawData(false).
                        dsvhe.oawks(originalViewport);
                        barSeries.FreeDrawData(false);
                    }

                    // Queued labels are drawn only after every series' bars and immediate labels.
                    if (0 < barsToBeDrawn.Count)
                    {
                        //Anticipated text rectangle, clip rectangle and text itself.
                        for (int i = 0, l = barsToBeDrawn.Count; i < l; i++)
                        {
                            BarSeries barSeries = barsToBeDrawn[i];
                            RectangleRD textBounds = estimatedBarTextRects[i];
                            List<BatchTextDrawItem> texts = allbartexts[i];
                            bool bSkipClippingFlag = skipClippingFlags[i];
                            RectangleRD clipRect = clipRects[i];

                            eexkt barGradient = null;
                            bool bHasGradient = barSeries.qqgdk != null;
                            // This pass builds the gradient again and masks it with dsvhg instead
                            // of graphAreaMask.
                            if (bHasGradient)
                            {
                                barGradient = khsbg(barSeries, primaryX.m_dMinimum, primaryX.m_dMaximum, barSegmentGraphTop, barSegmentGraphHeight);
                                dsvhe.oawjy();
                                dsvhe.oawjv(dsvhg);
                                dsvhe.oawka(barGradient);
                                dsvhe.oawjz();
                            }

                            // The background box is clipped to the band cut by the stored bounds,
                            // or to the bounds alone.
                            if (barSeries.m_bLimitYToStackSegment &&
                                (yAxesLayout == YAxesLayout.Stacked || yAxesLayout == YAxesLayout.Segmented))
                            {
                                RectangleRD barSegmentGraphRect = new RectangleRD(graphRect.Left, barSegmentGraphTop, graphRect.Width, barSegmentGraphHeight);
                                barSegmentGraphRect.Intersect(textBounds);
                                dsvhe.oawks(barSegmentGraphRect);
                            }
                            else
                            {
                                dsvhe.oawks(textBounds);
                            }

                            // The gradient is handed to DrawData.Dispose right after setup, before
                            // the box and text are drawn; it may be null here.
                            DrawData.Dispose(barGradient);

                            // Same background call as the immediate path, with the stored bounds
                            // in place of freshly computed ones.
                            khsbq(textBounds, new PointFloat(0.5f, 0.5f), barSeries.m_labelStyle.m_fill, !barSeries.m_labelStyle.m_bOutside, m_viewXY.qqfll,
                                barSeries.m_labelStyle.m_dAngle,
                                 barSeries.m_labelStyle.m_border.m_style, (float)barSeries.m_labelStyle.m_border.m_dWidth, barSeries.m_labelStyle.m_border.qqfdz, barSeries.m_labelStyle.m_border.qqfea);

                            // The text viewport is the band or graphRect; the dsvhi choice for
                            // outside labels is not used in this pass.
                            if (barSeries.m_bLimitYToStackSegment &&
                                (yAxesLayout == YAxesLayout.Stacked || yAxesLayout == YAxesLayout.Segmented))
                            {
                                RectangleRD barSegmentGraphRect = new RectangleRD(graphRect.Left, barSegmentGraphTop, graphRect.Width, barSegmentGraphHeight);
                                barSegmentGraphRect.Intersect(graphRect);
                                dsvhe.oawks(barSegmentGraphRect);
                            }
                            else
                            {
                                dsvhe.oawks(graphRect);
                            }

                            dsvhe.oawkq(texts);
                            // Segment-edge labels restore the viewport saved when they were
                            // queued.
                            if (bSkipClippingFlag)
                                dsvhe.oawks(clipRect);

                            if (bHasGradient)
                                dsvhe.oawkb();
                        }
                    }
                }
            }
        }
        #endregion

        #region private void DrawBarRectangles(List<RectangleRD> rects, List<Fill> fills, int desiredAlpha, float desiredBorderWidth, ColorRD desiredBorderColor, bool gradientFill)
        /// <summary>
        /// Draws each rectangle with its matching fill through khsbq, with an Inner border whose
        /// two color arguments are both desiredBorderColor. fills is indexed by rectangle, so it
        /// needs at least rects.Count entries. The viewport read once at entry is passed to every
        /// call.
        /// </summary>
        private void DrawBarRectangles(List<RectangleRD> rects, List<Fill> fills, int desiredAlpha, float desiredBorderWidth,
            ColorRD desiredBorderColor, bool gradientFill)
        {
            int originalListCount = rects.Count;
            RectangleRD originalViewportArea = dsvhe.oawkr();

            // The same half-pixel offset is used for the label background boxes.
            PointFloat rectOffset = new PointFloat(0.5f, 0.5f);
            for (int iRect = 0; iRect < originalListCount; iRect++)
            {
                RectangleRD currRect = rects[iRect];
                Fill currFill = fills[iRect];
                khsbq(currRect, rectOffset, currFill, gradientFill, originalViewportArea, desiredAlpha, BorderType.Inner, desiredBorderWidth,
                    desiredBorderColor, desiredBorderColor);
            }
        }
        #endregion
    }
    #endregion
}
