/*
 * Draws the bar series of the XY view that belong to one X axis. For each Y axis it collects the
 * visible, enabled bar series bound to that axis pair, works out which data indices fall inside
 * the X range, and has CalculateBarRects build the bar rectangles into each series'
 * m_internalInfo. It then draws in three passes: shadows of all collected series, then fills,
 * borders and value labels per series, then the labels that were queued for stacked bar modes.
 * Click areas are applied through the renderer's stencil. The clip rectangle is changed per series
 * and put back to the one found on entry.
 */
using System;
using System.Windows.Forms;
using Arction.RenderingDefinitions;
using Arction.WinForms.Charting.Annotations;
using Arction.WinForms.Charting.Axes;
using Arction.WinForms.Charting.Painting;
using Arction.WinForms.Charting.SeriesXY;
using Arction.WinForms.Charting.Views.ViewXY;

using System.Collections.Generic;
using System.Drawing.Drawing2D;
using Arction.RenderingEngine;
using Arction.WinForms.Charting.Colormaps;
using Arction.WinForms.Charting.Constraints;

namespace Arction.WinForms.Charting
{
    /// <summary>
    /// Chart control.
    /// </summary>
    public sealed partial class LightningChart : UserControl, IChartNode, IChartNodeInt
    {
        
        #region other field
        

        /// <summary>
        /// Draws the bar series bound to axisX, one Y axis at a time. rectInnerBounds is the graph
        /// area used for clipping and culling. When bHighlightChange is true, each series' cached
        /// rectangle lists are cleared before the rectangles are rebuilt. pointLimits, when given,
        /// replaces the X axis minimum and maximum as the interval in which data indices are
        /// chosen.
        /// </summary>
        private void DrawBars(AxisX axisX, RectangleRD rectInnerBounds, bool bHighlightChange,
            IndexRange pointLimits = null
        )
        {
            // Filled by GetGraphSegmentTopAndHeight for each Y axis and used by every clip and
            // label step of that axis.
            float topStart = 0;
            float height = 0;
            double minimum = axisX.m_dMinimum;
            double maximum = axisX.m_dMaximum;
            // With pointLimits, its Begin and End bound the interval instead of the axis range.
            // For example, Begin 10 and End 20 limit the bars to that interval whatever the axis
            // shows.
            if (pointLimits != null)
            {
                minimum = pointLimits.Begin;
                maximum = pointLimits.End;
            }
            // Taken once on entry, so every series and the method as a whole end with this clip
            // rectangle restored.
            RectangleRD orgClipRect = this.m_rd.GetClipRect();
            // A null Y axis list counts as zero axes, so nothing is drawn and no axis state is
            // touched.
            int countYAxes = (this.m_viewXY.m_listYAxes == null) ? 0 : m_viewXY.m_listYAxes.Count;
            for (int iYAxis = 0; iYAxis < countYAxes; ++iYAxis)
            {
                AxisY axisY = m_viewXY.m_listYAxes[iYAxis];
                // topStart and height give this axis' vertical segment. In stacked or segmented
                // layouts this is a slice of the graph, and it bounds the stack-segment clip
                // rectangles used below.
                axisY.GetGraphSegmentTopAndHeight(out topStart, out height);
                List<BarSeries> listBarSeriesToOutput = new List<BarSeries>();
                int maxValueCount = 0;
                // Screen position of the value 0 on this Y axis, passed to CalculateBarRects as
                // the starting edge of the bars.
                float clipLeftStart_TopPos_ToYAxis = axisY.TransformValueToPos(0, topStart, height);
                // Declared once per Y axis and passed by ref, so each UpdateDisabledState call
                // starts from the value the previous series left.
                bool bDisabled = false;

                // Collects the series to draw for this axis pair and finds the longest value array
                // among them.
                int count = (this.m_viewXY.m_listBarSeries == null) ? 0 : this.m_viewXY.m_listBarSeries.Count;
                for (int iSerie = 0; iSerie < count; ++iSerie)
                {
                    BarSeries barSeries = m_viewXY.m_listBarSeries[iSerie];
                    if (barSeries.m_bVisible)
                    {
                        // The click area is recalculated only when the series reports it as out of
                        // date for this view.
                        if (barSeries.IsClipAreaValid(m_viewXY) == false)
                            barSeries.CalculateClipArea(m_viewXY);

                        // Every visible series has its Y axis index checked, even one bound to
                        // another X axis. An invalid index aborts the whole draw with a
                        // ChartException.
                        if (m_viewXY.IsYAxisIndexValid(barSeries) == false)
                            throw new ChartException(this, MessageType.InvalidAxisIndexForSeries, StringTable.Get(44949), false);
                        if (barSeries.m_axisX == axisX)
                        {
                            if (m_viewXY.IsXAxisIndexValid(barSeries) == false)
                                throw new ChartException(this, MessageType.InvalidAxisIndexForSeries, StringTable.Get(45008), false);
                            // A series without a value array is skipped here, so later passes may
                            // index m_aValues without a null check.
                            if (barSeries.m_axisY == axisY && barSeries.m_aValues != null)
                            {
                                barSeries.UpdateDisabledState(ref bDisabled);
                                if (!bDisabled)
                                {
                                    listBarSeriesToOutput.Add(barSeries);
                                    if (bHighlightChange == true)
                                    {
                                        // Clearing the rectangle list and the matching value-index
                                        // list makes the rectangle state start empty before
                                        // CalculateBarRects runs for this axis.
                                        barSeries.RectChanged(rectInnerBounds);
                                        barSeries.m_internalInfo.rectShape_Lists.Clear();
                                        barSeries.m_internalInfo.rectShape_SerieIndicesPerList.Clear();
                                    }

                                    // maxValueCount becomes the longest value array. For example,
                                    // series with 5 and 8 values give 8.
                                    int nValueCount = barSeries.m_aValues.Length;
                                    if (nValueCount > maxValueCount)
                                        maxValueCount = nValueCount;
                                }
                            }

                        }

                    }

                }

                List<ValueIndexItem> listValueIndices = new List<ValueIndexItem>();

                // Picks the value indices that fall between minimum and maximum across the
                // collected series and returns how many there are. The list is also kept on the Y
                // axis as m_aRectClipIndices.
                int countInInterval_ = ManageDataIndicesInInterval(listBarSeriesToOutput, maxValueCount,
                    ref listValueIndices, minimum, maximum);
                axisY.m_aRectClipIndices = listValueIndices;

                // The count returned here, together with the interval indices, tells
                // CalculateBarRects which values to lay out. It writes rectShape_Lists,
                // rectShape_SerieIndicesPerList and related data that the drawing passes read.
                int seriesIndicesLeft = AddXDataPointIndicesToLeft(axisX, countInInterval_, listValueIndices, pointLimits);
                CalculateBarRects(axisX, topStart, height, axisY, seriesIndicesLeft, countInInterval_,
                    clipLeftStart_TopPos_ToYAxis, listValueIndices);

                // Reset first, so the axis exposes null first and last indices whenever no value
                // lies in the interval.
                axisY.m_firstValueIndex = null;
                axisY.m_lastValueIndex = null;
                if (countInInterval_ > 0)
                {
                    axisY.m_firstValueIndex = listValueIndices[0];
                    axisY.m_lastValueIndex = listValueIndices[listValueIndices.Count - 1];
                }

                // Edges of the graph area, used to cull shadows and labels that lie wholly outside
                // it.
                float xStart = rectInnerBounds.Left;
                float xEnd = rectInnerBounds.Right;
                float yTopStart = rectInnerBounds.Top;
                float yBottomEnd = rectInnerBounds.Bottom;

                // Layered is the default when the view has no axis layout object. Only the Stacked
                // and Segmented layouts enable the per-segment clipping below.
                YAxesLayout axisLayout = YAxesLayout.Layered;
                if (m_viewXY.m_axisLayout != null)
                    axisLayout = m_viewXY.m_axisLayout.m_YAxesLayout;

                int countAll = listBarSeriesToOutput.Count;

                // Shadow pass. All shadows of this axis are drawn before any bar, so a shadow
                // never paints over a bar of another series on the same axis.
                for (int iSerie = 0; iSerie < countAll; ++iSerie)
                {

                    BarSeries barSeries = listBarSeriesToOutput[iSerie];
                    barSeries.RectChanged(rectInnerBounds);

                    DrawData drawDataClick1 = null;
                    bool statusIsClick1 = (barSeries.m_clickArea != null);

                    if (statusIsClick1)
                    {
                        // The click-area draw data is built for this series. The stencil is
                        // cleared with dsvbm and value 0, and dsvft is drawn into it. The click
                        // area is removed from the stencil further down, after the clip region has
                        // been drawn into it.
                        drawDataClick1 = MakeClickAreaDrawData(barSeries, minimum, maximum, topStart, height);
                        this.m_rd.ClearStencil(this.dsvbm, 0);
                        this.m_rd.DrawDataAsStencil(this.dsvft);
                    }
                    else barSeries.m_clickAreaRects = null;



                    if (barSeries.m_shadow.m_bVisible)
                    {
                        this.m_rd.SetClipRect(rectInnerBounds);
                        // Without internal info the method returns at once, so the later Y axes
                        // and passes are not drawn and the clip set just above stays in place.
                        if (barSeries.m_internalInfo == null)
                            return;
                        RectangleRD[] rectShape_Shadow =
                            new RectangleRD[barSeries.m_internalInfo.rectShape_Lists.Count];
                        RectangleRD rectShape = new RectangleRD();

                        for (int ix = 0; ix < barSeries.m_internalInfo.rectShape_Lists.Count; ++ix)
                        {
                            rectShape = barSeries.m_internalInfo.rectShape_Lists[ix];

                            // The shadow's reach is the box that holds both the bar and its offset
                            // copy. For example, Left 100, Right 120 and offset X 5 give min 100
                            // and max 125, while offset -5 gives 95 and 120.
                            float max_pos_x = Math.Max(rectShape.Right + barSeries.m_shadow.m_offset.m_iX,
                                rectShape.Right);
                            float min_pos_x =
                                Math.Min(rectShape.Left, rectShape.Left + barSeries.m_shadow.m_offset.m_iX);
                            float max_pos_y = Math.Max(rectShape.Bottom, rectShape.Bottom + barSeries.m_shadow.m_offset.m_iY);
                            float min_pos_y =
                                Math.Min(rectShape.Top, rectShape.Top + barSeries.m_shadow.m_offset.m_iY);

                            // Only shadows whose reach overlaps the graph area are placed. Others
                            // keep a zero width, so the array length still matches the rectangle
                            // list one to one.
                            if (max_pos_x >= xStart &&
                                xEnd >= min_pos_x &&
                                max_pos_y >= yTopStart &&
                                yBottomEnd >= min_pos_y)
                            {
                                rectShape_Shadow[ix].X = rectShape.X + barSeries.m_shadow.m_offset.m_iX;
                                rectShape_Shadow[ix].Y = rectShape.Y + barSeries.m_shadow.m_offset.m_iY;
                                rectShape_Shadow[ix].Width = rectShape.Width;
                                rectShape_Shadow[ix].Height = rectShape.Height;
                            }
                            else
                                rectShape_Shadow[ix].Width = 0;
                        }



                        // The shadow draw data is rebuilt every frame, and the previous buffer is
                        // disposed first so it is not kept alive.
                        DrawData.Dispose(barSeries.m_shadowDrawData);

                        barSeries.m_shadowDrawData =
                            this.m_rd.MakeRectListDrawData(rectShape_Shadow, barSeries.m_shadow.m_colorRD,
                                barSeries.m_shadow.m_colorRD, Direction.TopToBottom, 0f, barSeries.m_shadow.m_colorRD);


                        // With stack-segment limiting in a Stacked or Segmented layout, the clip
                        // spans the full inner width but only this Y axis segment, cut down to the
                        // graph area.
                        if (barSeries.m_bLimitYToStackSegment &&
                            (axisLayout == YAxesLayout.Stacked || axisLayout == YAxesLayout.Segmented))
                        {
                            RectangleRD myClipRect = new RectangleRD(rectInnerBounds.Left,
                                topStart,
                                rectInnerBounds.Width, height);
                            myClipRect.Intersect(rectInnerBounds);
                            this.m_rd.SetClipRect(myClipRect);
                            if (statusIsClick1)
                            {
                                // A white rectangle of the clip region is drawn into the stencil,
                                // then the click area's draw data is cleared from it. The shadow
                                // is drawn with the stencil in this state.
                                DrawData dd = this.m_rd.MakeRectListDrawData(new RectangleRD[] { myClipRect },
                                    ColorRD.White, ColorRD.White, Direction.TopToBottom, 0,
                                    ColorRD.White);
                                this.m_rd.DrawDataAsStencil(dd);
                                this.m_rd.ClearDataFromStencil(drawDataClick1);
                                DrawData.Dispose(dd);
                            }
                        }

                        else
                        {
                            this.m_rd.SetClipRect(rectInnerBounds);
                            if (statusIsClick1)
                            {
                                DrawData dd = this.m_rd.MakeRectListDrawData(new RectangleRD[] { rectInnerBounds },
                                    ColorRD.White, ColorRD.White,
                                    Direction.TopToBottom, 0, ColorRD.White);
                                this.m_rd.DrawDataAsStencil(dd);
                                this.m_rd.ClearDataFromStencil(drawDataClick1);
                                DrawData.Dispose(dd);
                            }
                        }


                        // Drawn under the clip chosen above, then the entry clip is restored
                        // before the next series.
                        this.m_rd.DrawWithDrawData(barSeries.m_shadowDrawData);
                        this.m_rd.SetClipRect(orgClipRect);

                    }
                    else
                    {
                        // With the shadow hidden, any buffer left from an earlier frame is
                        // released and the reference cleared.
                        DrawData.Dispose(barSeries.m_shadowDrawData);
                        barSeries.m_shadowDrawData = null;
                    }

                    // The stencil is turned off only when it was used for this series, and the
                    // click draw data is disposed on every iteration.
                    if (statusIsClick1)
                        this.m_rd.DisableStencil();

                    DrawData.Dispose(drawDataClick1);

                }

                // Queues for labels that are drawn after all bars. The five lists are filled
                // together, one entry per queued label, and are read back by the same index in the
                // final pass. A series appears once for each of its queued labels.
                List<List<BatchTextDrawItem>> list_PointLists =
                    new List<List<BatchTextDrawItem>>();
                List<BarSeries> listBarSeriesWithStacking = new List<BarSeries>();

                List<RectangleRD>
                    list_RectangleRD_CathegoryWithStacks_ = new List<RectangleRD>();


                List<RectangleRD>
                    list_RectangleRD_ClippingBoundsPerSeriesWithStacks_ = new List<RectangleRD>();


                List<bool>
                    list_bool_ClipRectangle_hasToBeChanged = new List<bool>();



                // Bar pass: fills, borders and value labels for each collected series in list
                // order.
                for (int iSerie = 0; iSerie < countAll; ++iSerie)
                {
                    BarSeries barSeries = listBarSeriesToOutput[iSerie];

                    DrawData drawDataClick1 = null;
                    bool statusIsClick1 = (barSeries.m_clickArea != null);
                    if (statusIsClick1)
                    {
                        drawDataClick1 = MakeClickAreaDrawData(barSeries, minimum, maximum, topStart, height);
                    }
                    else
                        barSeries.m_clickAreaRects = null;

                    // Number of bar rectangles CalculateBarRects produced for this series. With
                    // zero, nothing is filled and the label loop below does not run.
                    int count_rectDims = barSeries.m_internalInfo.rectShape_Lists.Count;
                    if (count_rectDims > 0)
                    {
                        // The highlight state is stored on the series and also decides whether the
                        // per-bar fill colours are changed for this frame.
                        bool isHighlighted_ = barSeries.IsHighlighted();
                        barSeries.m_bHighlighted = isHighlighted_;


                        if (barSeries.m_fill.m_enumStyle == RectFillStyle.Bitmap ||
                            barSeries.m_fill.m_enumStyle == RectFillStyle.ColorOverBitmap)
                        {
                            // A GPU texture is created from the bitmap data when the fill has an
                            // image and either no texture index yet (negative) or a texture the
                            // renderer reports as disposed.
                            if (barSeries.m_fill.m_bitmapFill.m_image != null &&
                                (barSeries.m_fill.m_bitmapFill.m_textureIndex < 0 ||
                                 m_rd.IsTextureDisposed(barSeries.m_fill.m_bitmapFill.m_textureIndex)))
                            {
                                barSeries.m_fill.m_bitmapFill.m_textureIndex = m_rd.CreateTexture(
                                    barSeries.m_fill.m_bitmapFill.m_bitmapData, barSeries.m_fill.m_bitmapFill.m_iImageAlpha);
                            }
                        }


                        // Ensures one Fill per bar rectangle, each a duplicate of the series fill.
                        // For example, 3 fills and 5 rectangles add two duplicates. The list never
                        // shrinks here.
                        while (barSeries.m_internalInfo.rectShape_ListsFill.Count < count_rectDims)
                        {

                            barSeries.m_internalInfo.rectShape_ListsFill.Add(Fill.Duplicate(barSeries.m_fill, true));

                        }
                        // Every fill's gradient vertex data is marked dirty each frame, so
                        // gradients are rebuilt for the rectangles just laid out.
                        foreach (Fill fill in barSeries.m_internalInfo.rectShape_ListsFill)
                        {
                            if (fill.m_linearGradientFill != null)
                                fill.m_linearGradientFill.MarkVertexDataDirty();
                            if (fill.m_radialGradientFill != null)
                                fill.m_radialGradientFill.MarkVertexDataDirty();

                        }
                        // When earlier frames left more fills than there are rectangles now,
                        // DetermineRectAreaForStability is called with the rectangle count and the
                        // number of extra fills.
                        if (barSeries.m_internalInfo.rectShape_ListsFill.Count > barSeries.m_internalInfo.rectShape_Lists.Count)
                        {
                            for (int i = barSeries.m_internalInfo.rectShape_Lists.Count;
                                i < barSeries.m_internalInfo.rectShape_ListsFill.Count; ++i)
                            {
                                barSeries.DetermineRectAreaForStability(barSeries.m_internalInfo.rectShape_Lists.Count,
                                    barSeries.m_internalInfo.rectShape_ListsFill.Count -
                                    barSeries.m_internalInfo.rectShape_Lists.Count);

                            }
                        }

                        // The series fill's colours, gradient direction and gradient type are
                        // saved. The per-bar fills are derived from them while highlighted and set
                        // back to them after drawing.
                        int countFill = barSeries.m_internalInfo.rectShape_ListsFill.Count;
                        ColorRD filColOrg = barSeries.m_fill.m_colorRD;
                        ColorRD filGradColOrg = barSeries.m_fill.m_gradientColorRD;
                        ColorRD gradFilAt0 = barSeries.m_fill.m_bitmapFill.m_colorRD;
                        double angleDegsOrg = barSeries.m_fill.m_dGradientDirection;
                        GradientFill gradfilltype = barSeries.m_fill.m_enumGradientFillType;
                        if (isHighlighted_)
                        {
                            // Blink highlight increments dsuyx and gives every per-bar fill colour
                            // a gradient between the original colour and dsuyf at 50. Simple
                            // highlight does the same with a clone of
                            // DefaultColors.SimpleHighlightGradient.
                            if (barSeries.m_mouseHighlight == Highlight.Blink)
                            {
                                this.dsuyx++;
                                for (int fi = 0; fi < countFill; ++fi)
                                {
                                    barSeries.m_internalInfo.rectShape_ListsFill[fi].m_colorRD = filColOrg.CalculateGradient(this.dsuyf, 50);
                                    barSeries.m_internalInfo.rectShape_ListsFill[fi].m_gradientColorRD = filGradColOrg.CalculateGradient(this.dsuyf, 50);
                                    barSeries.m_internalInfo.rectShape_ListsFill[fi].m_bitmapFill.m_colorRD = gradFilAt0.CalculateGradient(this.dsuyf, 50);
                                    barSeries.m_internalInfo.rectShape_ListsFill[fi].m_enumGradientFillType = gradfilltype;

                                }
                            }
                            else if (barSeries.m_mouseHighlight == Highlight.Simple)
                            {
                                for (int fi = 0; fi < countFill; ++fi)
                                {
                                    barSeries.m_internalInfo.rectShape_ListsFill[fi].m_colorRD = filColOrg.CalculateGradient(DefaultColors.SimpleHighlightGradient.Clone(), 50);
                                    barSeries.m_internalInfo.rectShape_ListsFill[fi].m_gradientColorRD = filGradColOrg.CalculateGradient(DefaultColors.SimpleHighlightGradient.Clone(), 50);
                                    barSeries.m_internalInfo.rectShape_ListsFill[fi].m_bitmapFill.m_colorRD = gradFilAt0.CalculateGradient(DefaultColors.SimpleHighlightGradient.Clone(), 50);
                                    barSeries.m_internalInfo.rectShape_ListsFill[fi].m_enumGradientFillType = gradfilltype;

                                }
                            }
                        }
                        int countLists = barSeries.m_internalInfo.rectShape_ListsFill.Count;
                        List<double> aryRatios_ori = null;
                        if (countLists > 0)
                        {
                            // Each fill's gradient direction is saved before any change, so the
                            // loop after drawing can put it back exactly.
                            aryRatios_ori = new List<double>(countLists);
                            for (int ix = 0; ix < countLists; ix++)
                            {
                                aryRatios_ori.Add(barSeries.m_internalInfo.rectShape_ListsFill[ix].m_dGradientDirection);
                            }
                            for (int ix = 0; ix < countLists; ix++)
                            {
                                // For a bar whose direction entry is negative, the gradient angle
                                // is mirrored from the series angle. For example, 90 becomes 270
                                // and 450 becomes 360 - 90 = 270. C# % keeps the sign, so -30
                                // becomes 390.
                                if (barSeries.m_internalInfo.rectShape_ListsDirectionPositive[ix] < 0)
                                {
                                    barSeries.m_internalInfo.rectShape_ListsFill[ix].m_dGradientDirection =
                                        360 - ((angleDegsOrg) % 360);
                                }
                            }
                        }

                        // Same clip rule as in the shadow pass. When a click area exists, the
                        // stencil is reset and the bar rectangles, drawn with the border width,
                        // are written into it before the click area is cleared from it.
                        if (barSeries.m_bLimitYToStackSegment &&
                            (axisLayout == YAxesLayout.Stacked || axisLayout == YAxesLayout.Segmented))
                        {
                            RectangleRD myClipRect = new RectangleRD(rectInnerBounds.Left,
                            topStart,
                            rectInnerBounds.Width, height);
                            myClipRect.Intersect(rectInnerBounds);
                            this.m_rd.SetClipRect(myClipRect);
                            if (statusIsClick1)
                            {
                                this.m_rd.ClearStencil(this.dsvbm, 0);
                                DrawData dd = this.m_rd.MakeRectListDrawData(barSeries.m_internalInfo.rectShape_Lists.ToArray(),
                                    ColorRD.White,
                                    ColorRD.White, Direction.TopToBottom, (float)barSeries.m_dBorderWidth, ColorRD.White);
                                this.m_rd.DrawDataAsStencil(dd);
                                this.m_rd.ClearDataFromStencil(drawDataClick1);
                                DrawData.Dispose(dd);
                            }

                        }
                        else
                        {
                            this.m_rd.SetClipRect(rectInnerBounds);
                            if (statusIsClick1)
                            {
                                this.m_rd.ClearStencil(this.dsvbm, 0);
                                DrawData dd = this.m_rd.MakeRectListDrawData(barSeries.m_internalInfo.rectShape_Lists.ToArray(),
                                    ColorRD.White,
                                    ColorRD.White, Direction.TopToBottom, (float)barSeries.m_dBorderWidth, ColorRD.White);
                                this.m_rd.DrawDataAsStencil(dd);
                                this.m_rd.ClearDataFromStencil(drawDataClick1);
                                DrawData.Dispose(dd);
                            }
                        }

                        // Fills and borders every bar rectangle with its matching per-bar fill.
                        // The click flag is passed on so drawing goes through the stencil set up
                        // above.
                        this.DrawBarRectStyle(barSeries.m_internalInfo.rectShape_Lists,
                            barSeries.m_internalInfo.rectShape_ListsFill,
                            0, (float)barSeries.m_dBorderWidth, barSeries.m_borderColorRD,

                            (statusIsClick1)
                        );

                        if (statusIsClick1)
                        {
                            this.m_rd.DisableStencil();
                        }

                        // Gradient directions are put back so the mirrored angles do not carry
                        // over into the next frame.
                        if (aryRatios_ori != null)
                        {
                            for (int ix = 0; ix < countLists; ix++)
                            {
                                barSeries.m_internalInfo.rectShape_ListsFill[ix].m_dGradientDirection =
                                    aryRatios_ori[ix];
                            }
                        }
                        // The series fill and every per-bar fill get their saved colours back, so
                        // highlight colours last only for this frame.
                        if (isHighlighted_)
                        {
                            barSeries.m_fill.m_colorRD = filColOrg;
                            barSeries.m_fill.m_gradientColorRD = filGradColOrg;
                            for (int fi = 0; fi < countFill; ++fi)
                            {
                                barSeries.m_internalInfo.rectShape_ListsFill[fi].m_colorRD = filColOrg;
                                barSeries.m_internalInfo.rectShape_ListsFill[fi].m_gradientColorRD = filGradColOrg;
                                barSeries.m_internalInfo.rectShape_ListsFill[fi].m_bitmapFill.m_colorRD = gradFilAt0;

                            }
                        }
                    }
                    // Label setup starts from an empty clip. Each label then sets its own clip
                    // depending on its alignment and on stacking.
                    DrawData.Dispose(drawDataClick1);

                    this.m_rd.SetClipRect(RectangleRD.Empty);
                    for (int barLists = 0; barLists < count_rectDims; ++barLists)
                    {
                        RectangleRD rect = barSeries.m_internalInfo.rectShape_Lists[barLists];
                        // The value index behind this rectangle. A negative entry falls back to
                        // the rectangle's position in the list.
                        int dataIndex = barSeries.m_internalInfo.rectShape_SerieIndicesPerList[barLists];
                        if (dataIndex < 0)
                            dataIndex = barLists;
                        if (barSeries.m_labelStyle.m_bVisible && barSeries.m_aValues[dataIndex].Text != null &&
                            barSeries.m_aValues[dataIndex].Text.Length > 0)
                        {
                            SharedFont font = barSeries.m_labelStyle.m_font;
                            // The measured text rectangle is cached on the value and measured
                            // again with dsvcm only when it is still empty or the label font size
                            // has changed since the last measurement.
                            if (barSeries.m_aValues[dataIndex].TextRect
                                == RectangleRD.Empty
                                ||
                                barSeries.m_aValues[dataIndex].m_prevFontSize != font.Size)
                            {
                                barSeries.m_aValues[dataIndex].TextRect =
                                    this.dsvcm(barSeries.m_aValues[dataIndex].Text, font);

                                barSeries.m_aValues[dataIndex].m_prevFontSize = font.Size;
                            }

                            RectangleRD textDimension = barSeries.m_aValues[dataIndex].TextRect;

                            // Rotation is skipped for angles that are whole multiples of 360, such
                            // as 0, 360 or -720. Other angles replace the width and height with
                            // those of the rotated text's bounds.
                            if (barSeries.m_labelStyle.m_dAngle % 360 != 0)
                            {

                                float tmp1, tmp2, tmp3, tmp4;

                                var angle_rad = SharpDX.MathUtil.DegreesToRadians((float)barSeries.m_labelStyle.m_dAngle);
                                //rotate once from upper left point for width and again from lower left point for height: 
                                RenderingEngine.RenderingEngineBase.RotateRect(textDimension.Width, textDimension.Height, angle_rad,
                                    out tmp1, out tmp2, out tmp3, out tmp4);
                                textDimension.Width = tmp1 - tmp2;
                                textDimension.Height = tmp3 - tmp4;
                            }

                            double cVal = barSeries.m_aValues[dataIndex].Value;

                            Alignment horizontalAlignment = Alignment.Center;
                            Alignment vertcalAlignment = Alignment.Center;
                            int posX = 0;
                            float posY = 0;
                            bool flg_outRectangleRD = false;
                            bool flg_changeRectangleRDForLabelBackground = false;

                            // posY and vertcalAlignment come from the vertical alignment mode.
                            // BarCenter puts the label at the bar's middle. For example, Y 40 and
                            // height 60 give 70.
                            if (barSeries.m_labelStyle.m_enumVertAlign == BarsTitleVerticalAlign.BarCenter)
                            {
                                posY = MathRoutines.RoundToInt(rect.Y + rect.Height / 2f);
                                vertcalAlignment = Alignment.Center;
                            }
                            else if (barSeries.m_labelStyle.m_enumVertAlign == BarsTitleVerticalAlign.BarTop ||
                                     barSeries.m_labelStyle.m_enumVertAlign == BarsTitleVerticalAlign.BarBottom)
                            {
                                bool baseAtEnd = false;
                                int distanceY = barSeries.m_labelStyle.m_iDistance;
                                float moveborderY = (float)barSeries.m_labelStyle.m_border.m_dWidth;



                                // baseAtEnd chooses the bar's upper screen edge (rect.Y). With
                                // Regular or Stack stacking this depends on the value's sign and
                                // the axis direction: BarTop on a normal axis with a value of 0 or
                                // more uses the upper edge. In other stacking modes only the
                                // alignment and the axis direction count.
                                if (this.m_viewXY.m_barViewOptions.m_enumStacking == BarsStacking.Regular ||
                                    this.m_viewXY.m_barViewOptions.m_enumStacking == BarsStacking.Stack)
                                {
                                    baseAtEnd = ((barSeries.m_labelStyle.m_enumVertAlign == BarsTitleVerticalAlign.BarTop && !barSeries.m_axisY.m_bReversed
                                                  && 0 <= cVal)
                                                 || (barSeries.m_labelStyle.m_enumVertAlign == BarsTitleVerticalAlign.BarTop && barSeries.m_axisY.m_bReversed &&
                                                     cVal < 0)
                                                 || (barSeries.m_labelStyle.m_enumVertAlign == BarsTitleVerticalAlign.BarBottom && barSeries.m_axisY.m_bReversed &&
                                                     0 <= cVal)
                                                 || (barSeries.m_labelStyle.m_enumVertAlign == BarsTitleVerticalAlign.BarBottom && !barSeries.m_axisY.m_bReversed &&
                                                     cVal < 0));
                                }
                                else
                                {
                                    baseAtEnd = ((barSeries.m_labelStyle.m_enumVertAlign == BarsTitleVerticalAlign.BarTop && !barSeries.m_axisY.m_bReversed)
                                                 || (barSeries.m_labelStyle.m_enumVertAlign == BarsTitleVerticalAlign.BarBottom && barSeries.m_axisY.m_bReversed));
                                }

                                // Any stacking mode other than Regular queues BarTop and BarBottom
                                // labels for the final pass. There their backgrounds and text are
                                // drawn after all bars of this axis.
                                flg_changeRectangleRDForLabelBackground =
                                    this.m_viewXY.m_barViewOptions.m_enumStacking != BarsStacking.Regular;




                                if (baseAtEnd)
                                {
                                    posY = MathRoutines.RoundToInt(rect.Y);
                                }
                                else
                                {
                                    // From the lower edge, an inside label moves up by its height
                                    // and an outside one moves down. Distance and border are
                                    // negated so the shifts below move the other way. For example,
                                    // Y 40, height 60, text 12 and distance 4 inside give 100,
                                    // then 88, then 84.
                                    posY = MathRoutines.RoundToInt(rect.Y + rect.Height);
                                    if (barSeries.m_labelStyle.m_bOutside == false)
                                        posY = posY - textDimension.Height;
                                    else
                                        posY = posY + textDimension.Height;

                                    distanceY = -distanceY;
                                    moveborderY = -moveborderY;
                                }

                                // Outside labels use Near alignment and step away by the distance,
                                // plus the border width when the border is Outer. Inside labels
                                // use Far alignment and step inward.
                                if (barSeries.m_labelStyle.m_bOutside == true)
                                {
                                    vertcalAlignment = Alignment.Near;
                                    posY = posY - distanceY;

                                    if (barSeries.m_labelStyle.m_border.m_style == BorderType.Outer)
                                        posY = posY - moveborderY;
                                }
                                else
                                {
                                    vertcalAlignment = Alignment.Far;
                                    posY = posY + distanceY;

                                    if (barSeries.m_labelStyle.m_border.m_style == BorderType.Outer)
                                        posY = posY + moveborderY;
                                }


                            }
                            else if (barSeries.m_labelStyle.m_enumVertAlign == BarsTitleVerticalAlign.StackSegmentTop)
                            {
                                // Stack-segment alignments anchor to this Y axis segment's top or
                                // bottom edge rather than to the bar, and set flg_outRectangleRD
                                // so the label is drawn without the graph-area clip.
                                flg_outRectangleRD = true;
                                posY = topStart;


                                if (barSeries.m_labelStyle.m_bOutside == true)
                                {
                                    vertcalAlignment = Alignment.Near;
                                    posY = posY - barSeries.m_labelStyle.m_iDistance;

                                    if (barSeries.m_labelStyle.m_border.m_style == BorderType.Outer)
                                        posY = posY - (float)barSeries.m_labelStyle.m_border.m_dWidth;

                                }
                                else
                                {
                                    vertcalAlignment = Alignment.Far;
                                    posY = posY + barSeries.m_labelStyle.m_iDistance;

                                    if (barSeries.m_labelStyle.m_border.m_style == BorderType.Outer)
                                        posY = posY + (float)barSeries.m_labelStyle.m_border.m_dWidth;

                                }
                            }
                            else if (barSeries.m_labelStyle.m_enumVertAlign == BarsTitleVerticalAlign.StackSegmentBottom)
                            {
                                flg_outRectangleRD = true;
                                posY = topStart + height;


                                if (barSeries.m_labelStyle.m_bOutside == true)
                                {
                                    vertcalAlignment = Alignment.Far;
                                    posY = posY + barSeries.m_labelStyle.m_iDistance;

                                    if (barSeries.m_labelStyle.m_border.m_style == BorderType.Outer)
                                        posY = posY + (float)barSeries.m_labelStyle.m_border.m_dWidth;
                                }
                                else
                                {
                                    vertcalAlignment = Alignment.Near;
                                    posY = posY - barSeries.m_labelStyle.m_iDistance;

                                    if (barSeries.m_labelStyle.m_border.m_style == BorderType.Outer)
                                        posY = posY - (float)barSeries.m_labelStyle.m_border.m_dWidth;
                                }
                            }

                            // Horizontal placement follows the same outside/inside scheme. posX is
                            // an int, so the border width is truncated. For example, 1.5 gives 1.
                            if (barSeries.m_labelStyle.m_enumHorizAlign == BarsTitleHorizontalAlign.BarLeft)
                            {
                                posX = MathRoutines.RoundToInt(rect.X);

                                if (barSeries.m_labelStyle.m_bOutside == true)
                                {
                                    horizontalAlignment = Alignment.Near;
                                    posX = posX - barSeries.m_labelStyle.m_iDistance;

                                    if (barSeries.m_labelStyle.m_border.m_style == BorderType.Outer)
                                        posX = posX - (int)barSeries.m_labelStyle.m_border.m_dWidth;

                                }
                                else
                                {
                                    horizontalAlignment = Alignment.Far;
                                    posX = posX + barSeries.m_labelStyle.m_iDistance;

                                    if (barSeries.m_labelStyle.m_border.m_style == BorderType.Outer)
                                        posX = posX + (int)barSeries.m_labelStyle.m_border.m_dWidth;

                                }
                            }
                            else if (barSeries.m_labelStyle.m_enumHorizAlign == BarsTitleHorizontalAlign.BarCenter)
                            {
                                posX = MathRoutines.RoundToInt(rect.X + rect.Width / 2f);
                                horizontalAlignment = Alignment.Center;
                            }
                            else if (barSeries.m_labelStyle.m_enumHorizAlign == BarsTitleHorizontalAlign.BarRight)
                            {
                                posX = MathRoutines.RoundToInt(rect.X + rect.Width);

                                if (barSeries.m_labelStyle.m_bOutside == true)
                                {
                                    horizontalAlignment = Alignment.Far;
                                    posX = posX + barSeries.m_labelStyle.m_iDistance;

                                    if (barSeries.m_labelStyle.m_border.m_style == BorderType.Outer)
                                        posX = posX + (int)barSeries.m_labelStyle.m_border.m_dWidth;
                                }
                                else
                                {
                                    horizontalAlignment = Alignment.Near;
                                    posX = posX - barSeries.m_labelStyle.m_iDistance;

                                    if (barSeries.m_labelStyle.m_border.m_style == BorderType.Outer)
                                        posX = posX - (int)barSeries.m_labelStyle.m_border.m_dWidth;
                                }
                            }
                            // The user offset is added last, after alignment, distance and border
                            // have been applied.
                            posX += barSeries.m_labelStyle.m_offset.m_iX;
                            posY += barSeries.m_labelStyle.m_offset.m_iY;

                            RectangleRD orgClipRectangleRD = RectangleRD.Empty;

                            // Labels anchored to a stack segment save the current clip and clear
                            // it so they may draw outside the graph area. The saved clip is
                            // restored once the label is done.
                            if (flg_outRectangleRD == true)
                            {
                                orgClipRectangleRD = this.m_rd.GetClipRect();
                                this.m_rd.SetClipRect(RectangleRD.Empty);

                            }
                            else
                            {
                                this.m_rd.SetClipRect(rectInnerBounds);
                            }

                            List<BatchTextDrawItem>
                                list_aqhal = new List<BatchTextDrawItem>();

                            var l_stringMeasurementsTextRect_ = barSeries.m_aValues[dataIndex].TextRect;
                            // The measured text rectangle is passed by ref, and the culling
                            // rectangle is built from that variable after the call.
                            var l_batchTextDrawItem_ = new Arction.RenderingDefinitions.BatchTextDrawItem(
                                obj: barSeries,
                                data: null,
                                s: barSeries.m_aValues[dataIndex].Text,
                                location: new PointFloat((float)posX, posY),
                                font: font,
                                textColor: barSeries.m_labelStyle.m_colorRD,
                                horizontalAlignment: (Arction.RenderingDefinitions.Alignment)horizontalAlignment,
                                verticalAlignment: (Arction.RenderingDefinitions.Alignment)vertcalAlignment,
                                angle: barSeries.m_labelStyle.m_dAngle,
                                measurements: ref l_stringMeasurementsTextRect_);

                            // rectDisp_ is the label's unrotated box centred on the point
                            // CalculateLabelCenter returns for the item. It is used both for
                            // culling and for the label background.
                            Arction.RenderingDefinitions.PointFloat labelOffsetFromRotCenter_ =
                                this.CalculateLabelCenter(l_batchTextDrawItem_, this.dsvcm);

                            var rectDisp_ = new Arction.RenderingDefinitions.RectangleRD(
                                labelOffsetFromRotCenter_.X - l_stringMeasurementsTextRect_.Width / 2.0f,
                                labelOffsetFromRotCenter_.Y - l_stringMeasurementsTextRect_.Height / 2.0f,
                                l_stringMeasurementsTextRect_.Width,
                                l_stringMeasurementsTextRect_.Height
                            );

                            // Labels entirely left or right of the graph area, above 0, or below
                            // dsuyz are skipped.
                            if (
                                               (rectDisp_.Right < xStart
                                                || xEnd < rectDisp_.Left
                                                || rectDisp_.Bottom < 0
                                                || this.dsuyz < rectDisp_.Top)
                                                == false)
                            {

                                // Once placed, the item is re-anchored to the box centre with
                                // Center alignment, so the text and its background share one
                                // reference point.
                                l_batchTextDrawItem_.m_pnLocation.X = rectDisp_.X + rectDisp_.Width / 2.0f;
                                l_batchTextDrawItem_.m_pnLocation.Y = rectDisp_.Y + rectDisp_.Height / 2.0f;
                                l_batchTextDrawItem_.m_enumHorizontalAlign = Arction.RenderingDefinitions.Alignment.Center;
                                l_batchTextDrawItem_.m_enumVerticalAlign = Arction.RenderingDefinitions.Alignment.Center;

                                // Queued labels store the series, box, saved clip and clip flag.
                                // The text items are queued below at the same index.
                                if (flg_changeRectangleRDForLabelBackground)
                                {
                                    listBarSeriesWithStacking.Add(barSeries);
                                    list_RectangleRD_CathegoryWithStacks_.Add(rectDisp_);
                                    list_RectangleRD_ClippingBoundsPerSeriesWithStacks_.Add(orgClipRectangleRD);
                                    list_bool_ClipRectangle_hasToBeChanged.Add(flg_outRectangleRD);
                                }
                                else
                                {
                                    // A label drawn at once gets its background under the
                                    // stack-segment clip when limiting applies. This rectangle is
                                    // not intersected with the graph area, unlike the one set just
                                    // before the text.
                                    if (barSeries.m_bLimitYToStackSegment)
                                    {
                                        if (axisLayout == YAxesLayout.Stacked ||
                                            axisLayout == YAxesLayout.Segmented)
                                        {
                                            RectangleRD myClipRect = new RectangleRD(rectInnerBounds.Left,
                                            topStart,
                                            rectInnerBounds.Width, height);
                                            this.m_rd.SetClipRect(myClipRect);
                                        }
                                    }
                                    this.DrawBarLabelBackground(rectDisp_,
                                        new PointFloat(0.5f, 0.5f),
                                        barSeries.m_labelStyle.m_fill,
                                        !barSeries.m_labelStyle.m_bOutside,
                                        this.m_viewXY.m_enableStencil,
                                        barSeries.m_labelStyle.m_dAngle,
                                        barSeries.m_labelStyle.m_border.m_style,
                                        (float)barSeries.m_labelStyle.m_border.m_dWidth,
                                        barSeries.m_labelStyle.m_border.m_colorRD,
                                        barSeries.m_labelStyle.m_border.m_secondaryColorRD,
                                        false
                                    );

                                }

                                if (barSeries.m_labelStyle.m_shadow != null)
                                {
                                    // Shadow items go into the list before the text item, so the
                                    // batch draws them under the text.
                                    list_aqhal.AddRange(barSeries.m_labelStyle.m_shadow.CreateShadowItems(l_batchTextDrawItem_));
                                }

                                list_aqhal.Add(l_batchTextDrawItem_);

                                if (flg_changeRectangleRDForLabelBackground)
                                {

                                    list_PointLists.Add(list_aqhal);
                                }
                                else
                                {
                                    // For text drawn at once, the clip is the stack segment when
                                    // limiting applies. Otherwise an outside label gets an empty
                                    // clip and an inside one keeps the clip set above.
                                    if (barSeries.m_bLimitYToStackSegment &&
                                        (axisLayout == YAxesLayout.Stacked ||
                                         axisLayout == YAxesLayout.Segmented))
                                    {
                                        RectangleRD myClipRect = new RectangleRD(rectInnerBounds.Left,
                                        topStart,
                                        rectInnerBounds.Width, height);
                                        myClipRect.Intersect(rectInnerBounds);
                                        this.m_rd.SetClipRect(myClipRect);
                                    }
                                    else if (barSeries.m_labelStyle.m_bOutside)
                                    {
                                        this.m_rd.SetClipRect(RectangleRD.Empty);

                                    }
                                    this.m_rd.DrawRotatedStringBatch(list_aqhal, false);
                                }
                            }

                            if (flg_outRectangleRD == true)
                                this.m_rd.SetClipRect(orgClipRectangleRD);

                        }
                    }
                    // Each series ends with the entry clip restored, whatever its labels changed.
                    this.m_rd.SetClipRect(orgClipRect);
                }


                // Final pass for queued stacked labels. It runs after every bar of this Y axis is
                // drawn, so these labels and their backgrounds are painted over the bars.
                if (0 < listBarSeriesWithStacking.Count)
                {
                    int countCathegories = listBarSeriesWithStacking.Count;
                    for (int iCat = 0; iCat < countCathegories; ++iCat)
                    {
                        BarSeries barSeries = listBarSeriesWithStacking[iCat];
                        RectangleRD rect = list_RectangleRD_CathegoryWithStacks_[iCat];

                        List<BatchTextDrawItem> localList_i= list_PointLists[iCat]; 

                        bool flg_Stacking = list_bool_ClipRectangle_hasToBeChanged[iCat];

                        RectangleRD rectangleRD_ClipBoundsPerSeries_ = list_RectangleRD_ClippingBoundsPerSeriesWithStacks_[iCat];

                        DrawData drawDataClick1 = null;
                        bool statusIsClick1 = (barSeries.m_clickArea != null);
                        // The click area is rebuilt per label. The stencil is reset, filled with
                        // dsvft and has the click area cleared from it before the background is
                        // drawn with the stencil flag set.
                        if (statusIsClick1)
                        {
                            drawDataClick1 = MakeClickAreaDrawData(barSeries, minimum, maximum, topStart, height);
                            this.m_rd.ClearStencil(this.dsvbm, 0);
                            this.m_rd.DrawDataAsStencil(this.dsvft);
                            this.m_rd.ClearDataFromStencil(drawDataClick1);
                        }
                        else
                            barSeries.m_clickAreaRects = null;

                        // The background is clipped to this axis' segment when limiting applies,
                        // or to the clip saved when the label was queued.
                        if (barSeries.m_bLimitYToStackSegment &&
                            (axisLayout == YAxesLayout.Stacked ||
                             axisLayout == YAxesLayout.Segmented))
                        {
                            RectangleRD myClipRect = new RectangleRD(rectInnerBounds.Left,
                            topStart,
                            rectInnerBounds.Width, height);
                            this.m_rd.SetClipRect(myClipRect);

                        }
                        else
                            this.m_rd.SetClipRect(rectangleRD_ClipBoundsPerSeries_);

                        // Disposed before the background is drawn. The stencil contents written
                        // from it above stay in place until DisableStencil.
                        DrawData.Dispose(drawDataClick1);

                        this.DrawBarLabelBackground(rect,
                            new PointFloat(0.5f, 0.5f),
                            barSeries.m_labelStyle.m_fill,
                            !barSeries.m_labelStyle.m_bOutside,
                            this.m_viewXY.m_enableStencil,
                            barSeries.m_labelStyle.m_dAngle,
                            barSeries.m_labelStyle.m_border.m_style,
                            (float)barSeries.m_labelStyle.m_border.m_dWidth,
                            barSeries.m_labelStyle.m_border.m_colorRD,
                            barSeries.m_labelStyle.m_border.m_secondaryColorRD,
                            statusIsClick1
                        );
                        // Before the text, the segment clip is intersected with the graph area,
                        // matching the clip that labels drawn at once use.
                        if (barSeries.m_bLimitYToStackSegment)
                        {
                            if (axisLayout == YAxesLayout.Stacked ||
                                axisLayout == YAxesLayout.Segmented)
                            {
                                RectangleRD myClipRect = new RectangleRD(rectInnerBounds.Left,
                                topStart,
                                rectInnerBounds.Width, height);
                                myClipRect.Intersect(rectInnerBounds);
                                this.m_rd.SetClipRect(myClipRect);
                            }
                        }
                        this.m_rd.DrawRotatedStringBatch(localList_i, false);

                        // Puts back the clip saved at queue time for labels that were marked as
                        // anchored to a stack segment.
                        if (flg_Stacking == true)
                        {
                            this.m_rd.SetClipRect(rectangleRD_ClipBoundsPerSeries_);
                        }
                        if (statusIsClick1)
                        {
                            this.m_rd.DisableStencil();
                        }

                    }

                }

            }
        }

        #endregion
    }
}
