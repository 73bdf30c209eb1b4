/*
 * Builds renderer draw data (line segments or one batch of colored points) that lays a wireframe
 * grid or a dot grid over a rectangular area of a surface or waterfall series, and picks
 * contour-line and title colors for a series. The two dispatchers copy the caller's line style
 * into a temporary LineStyle, choose a builder by wireframe type, dispose the copy and return the
 * list, or null for the None type. Builders color lines in one of three ways: with the style's
 * fixed color, with a gradient from the palette step before paletteIndex to the step at
 * paletteIndex, or by interpolating across ColorSpectrumArray according to position. Every
 * primitive is produced through m_rd.MakeLineDrawData or m_rd.MakePointDrawData, so m_rd and
 * ColorSpectrumArray are the state these methods share.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Documents;

using Arction.Wpf.ChartingMVVM.Series3D;
using Arction.Wpf.ChartingMVVM.Views.View3D;
using Arction.Wpf.ChartingMVVM.Axes3D;
using Arction.Wpf.ChartingMVVM.Views.ViewXY;
using Arction.Wpf.ChartingMVVM.SeriesXY;
using Arction.Wpf.ChartingMVVM.Axes2D;
using Arction.Wpf.ChartingMVVM.Markers;
using Arction.Wpf.ChartingMVVM.Annotations;
using Arction.Wpf.ChartingMVVM.Labels;
using Arction.Wpf.ChartingMVVM.TableCells;
using Arction.Wpf.ChartingMVVM.Titles;
using Arction.Wpf.ChartingMVVM.Supervise;
using Arction.Wpf.ChartingMVVM.Tools;
using Arction.Wpf.ChartingMVVM.Shapes;
using Arction.Wpf.ChartingMVVM.Heatmaps2D;
using Arction.Wpf.ChartingMVVM.SignalGenerator;
using Arction.Wpf.ChartingMVVM.DataProcessors;

using Arction.RenderingDefinitions;
using Arction.RenderingEngine;
using Arction.DirectX;
using System.Diagnostics.CodeAnalysis;
using System.Diagnostics.Eventing.Reader;
using Arction.RenderingEngine11;
using Arction.RenderingEngine9;
using System.Drawing;
using Size = System.Windows.Size;
using System.Windows.Threading;
using System.Timers;
using System.Xml.Serialization;
using System.ComponentModel.Composition;


namespace Arction.Wpf.ChartingMVVM
{
    /// <summary>
    /// Chart control.
    /// </summary>
    public sealed partial class LightningChart : ContentControl, IWeakEventListener, IChartNode, IChartNodeInt, IDisposable
    {
        #region Methods (10) 

        // Private Methods (10) 

        private List<DrawData> CreateSurfaceWireframeDrawData
             (float left,
            float top,
            float width,
            float height,
            float stepX,
            float stepY, LineStyle lineStyle,
            SurfaceWireframeType3D wireframeType, List<PaletteStep> paletteSteps, int paletteIndex,
            bool usePalette)
        {
            // Work on a detached copy (null parent node) because CreateWireframeDrawData
            // overwrites xmhzk for paletted types; writing to the copy leaves the caller's
            // lineStyle unchanged.
            LineStyle style = new LineStyle((IChartNode)null);
            style.xmhzk = lineStyle.xmhzk;
            style.m_enumPattern = lineStyle.m_enumPattern;
            // xmhzv is not taken from lineStyle here; surface wireframes always get ryeau.dpcxi,
            // while the waterfall dispatcher leaves it at the new style's value.
            style.xmhzv =  ryeau.dpcxi;
            style.m_dWidth = lineStyle.m_dWidth;
            List<DrawData> drawData = null;
            switch (wireframeType)
            {
                case SurfaceWireframeType3D.Dots:
                    // Height is shortened by half a step so the row loop stops one row earlier;
                    // for example height 10 and stepY 4 gives rows y = 0 and 4 instead of 0, 4 and
                    // 8.
                    drawData = CreateDotsDrawData(true, left, top, stepX, stepY, width, height - stepY / 2, wireframeType, style.xmhzk, paletteSteps, paletteIndex, false, false);
                    break;
                case SurfaceWireframeType3D.DotsPalettedByY:
                case SurfaceWireframeType3D.DotsPalettedByValue:
                    // Both paletted dot types pass usePalette on as the gradient flag; plain Dots
                    // above always passes false and colors every dot with the style's xmhzk.
                    drawData = CreateDotsDrawData(true, left, top, stepX, stepY, width, height - stepY / 2, wireframeType, style.xmhzk, paletteSteps, paletteIndex, usePalette, false);
                    break;
                case SurfaceWireframeType3D.DotsSourcePointColored:
                    // Full height is passed because CreateSpectrumDotsDrawData applies the
                    // half-step cut itself in its row bound, giving the same rows as the other dot
                    // types.
                    drawData = CreateSpectrumDotsDrawData(true, left, top, width, height, stepX, stepY);
                    break;
                case SurfaceWireframeType3D.Wireframe:
                case SurfaceWireframeType3D.WireframePalettedByY:
                case SurfaceWireframeType3D.WireframePalettedByValue:
                    // One builder serves all three wireframe types; it turns the palette off for
                    // plain Wireframe by itself.
                    drawData = CreateWireframeDrawData(left, top, width, height, stepX, stepY, wireframeType, paletteSteps, paletteIndex, style, usePalette);
                    break;
                case SurfaceWireframeType3D.WireframeSourcePointColored:
                    drawData = CreateSpectrumWireframeByY(left, top, width, height, stepX, stepY, wireframeType, style);
                    break;
                case SurfaceWireframeType3D.None:
                    //NOP (this function might return a null value)
                    break;
            }
            // The builders hand width, pattern and colors to MakeLineDrawData as values, so the
            // temporary style can be disposed once the list is built.
            style.Dispose();
            return drawData;
        }
        private List<DrawData> CreateWaterfallWireframeDrawData
             (float left,
            float top,
            float width,
            float height,
            float stepX,
            float stepY, LineStyle lineStyle,
            WaterfallWireframeType wireframeType, List<PaletteStep> paletteSteps, int paletteIndex,
            bool usePalette)
        {
            LineStyle style = new LineStyle((IChartNode)null);
            style.xmhzk = lineStyle.xmhzk;
            style.m_enumPattern = lineStyle.m_enumPattern;
            style.m_dWidth = lineStyle.m_dWidth;
            // For this type, paletteIndex must be a valid index into paletteSteps, or the indexer
            // throws before any drawing happens.
            if (wireframeType == WaterfallWireframeType.WireframePalettedByY)
            { style.xmhzk = paletteSteps[paletteIndex].xmhzk; }
            List<DrawData> drawData = null;
            // Waterfall types are mapped onto the surface wireframe types and reuse the same
            // builders; waterfalls have no dot modes.
            switch (wireframeType)
            {
                case WaterfallWireframeType.Wireframe:
                    drawData = CreateWireframeDrawData(left, top, width, height, stepX, stepY, SurfaceWireframeType3D.Wireframe, paletteSteps, paletteIndex,
                            style, usePalette);
                    break;
                case WaterfallWireframeType.WireframePalettedByY:
                    drawData = CreateWireframeDrawData(left, top, width, height, stepX, stepY, SurfaceWireframeType3D.WireframePalettedByY, paletteSteps,
                        paletteIndex, style, usePalette);
                    break;
                case WaterfallWireframeType.WireframeSourcePointColored:
                    drawData = CreateSpectrumWireframeByY(left, top, width, height, stepX, stepY, SurfaceWireframeType3D.WireframeSourcePointColored, style);
                    break;
                case WaterfallWireframeType.None:
                    //NOP (this function might return a null value)
                    break;
            }
            style.Dispose();
            return drawData;
        }
        /// <summary>
        /// Draws a vertical line spanning the full height at each x step, then splits every row
        /// into stepX-long segments, coloring each by its x position across ColorSpectrumArray. The
        /// width is cut into count - 1 bands of size div; j is the current band and mul is the
        /// position inside it as a percentage. Example: width 100 with 5 spectrum colors gives div
        /// 25; at x 30 the band advances to j = 1 with last = 25, and mul = (30 - 25) / 25 * 100 =
        /// 20, so the color is 20 % of the way from entry 1 to entry 2.
        /// </summary>
        private List<DrawData> CreateSpectrumWireframeByX(float left, float top, float width, float height, float stepX, float stepY, SurfaceWireframeType3D wireframeType, LineStyle lineStyle)
        {
            List<DrawData> drawData = new List<DrawData>();
            ColorRD col1 = ColorRD.Red;
            ColorRD col2 = ColorRD.Violet;
            PointFloat[] vertices = new PointFloat[2];
            // Lines start one pixel above the given top and run upward toward top - height.
            top = top - 1;
            int count = ColorSpectrumArray.Length;
            float div = width / (count - 1);
            float last = left;
            int j = 0;
            for (float x = left; x < left + width; x += stepX)
            {
                // The band index moves forward by at most one band per x step.
                if (last + div < x)
                {
                    last += div;
                    j++;
                }
                double mul = (x - last) / div * 100;
                col1 = ColorSpectrumArray[j];
                col2 = ColorSpectrumArray[j + 1];
                vertices[0] = new PointFloat(x, top);
                vertices[1] = new PointFloat(x, top - height);
                drawData.Add(m_rd.MakeLineDrawData(vertices, true, (float)lineStyle.m_dWidth, lineStyle.m_enumPattern, lineStyle.m_iPatternScale, lineStyle.m_enumAntiAliasing, col1.CalculateGradient(col2, mul).ToArgb(), lineStyle.xmhzv, true, false));
            }
            // Rows run from top downward while y stays above top - height, and the band tracking
            // restarts for each row.
            for (float y = top; y > top - height; y -= stepY)
            {
                last = left;
                j = 0;
                for (float x = left; x < left + width; x += stepX)
                {
                    // Pulls the last segment back so it ends exactly at left + width. Example:
                    // left 0, width 100, stepX 30 gives segments starting at 0, 30 and 60, then x
                    // 90 is moved to 70 so that segment covers 70 to 100; the next step reaches
                    // 100 and ends the loop.
                    if (left + width < x + stepX)
                    {
                        x = left + width - stepX;
                    }
                    if (last + div < x)
                    {
                        last += div;
                        j++;
                    }
                    double mul = (x - last) / div * 100;
                    col1 = ColorSpectrumArray[j];
                    col2 = ColorSpectrumArray[j + 1];
                    vertices[0] = new PointFloat(x, y);
                    vertices[1] = new PointFloat(x + stepX, y);
                    drawData.Add(m_rd.MakeLineDrawData(vertices, true, (float)lineStyle.m_dWidth, lineStyle.m_enumPattern, lineStyle.m_iPatternScale, lineStyle.m_enumAntiAliasing, col1.CalculateGradient(col2, mul).ToArgb(), lineStyle.xmhzv, true, false));
                }
            }
            return drawData;
        }
        /// <summary>
        /// Mirror of the by-X builder: a full-width horizontal line at each y step, then vertical
        /// segments stepY long in every column, colored by y position across ColorSpectrumArray.
        /// Here y grows from top to top + height, and the first spectrum entry is at top.
        /// </summary>
        private List<DrawData> CreateSpectrumWireframeByY(float left, float top, float width, float height, float stepX, float stepY, SurfaceWireframeType3D wireframeType, LineStyle lineStyle)
        {
            List<DrawData> drawData = new List<DrawData>();
            ColorRD col1 = ColorRD.Red;
            ColorRD col2 = ColorRD.Violet;
            PointFloat[] vertices = new PointFloat[2];
            int count = ColorSpectrumArray.Length;
            // The height is split into count - 1 bands; mul is the percentage position of y inside
            // band j, as in the by-X version.
            float div = height / (count - 1);
            float last = top;
            int j = 0;
            for (float y = top; y < top + height; y += stepY)
            {
                if (last + div < y)
                {
                    last += div;
                    j++;
                }
                double mul = (y - last) / div * 100;
                col1 = ColorSpectrumArray[j];
                col2 = ColorSpectrumArray[j + 1];
                vertices[0] = new PointFloat(left, y);
                vertices[1] = new PointFloat(left + width, y);
                drawData.Add(m_rd.MakeLineDrawData(vertices, true, (float)lineStyle.m_dWidth, lineStyle.m_enumPattern, lineStyle.m_iPatternScale, lineStyle.m_enumAntiAliasing, col1.CalculateGradient(col2, mul).ToArgb(), lineStyle.xmhzv, true, false));
            }
            for (float x = left; x < left + width; x += stepX)
            {
                last = top;
                j = 0;
                for (float y = top; y < top + height; y += stepY)
                {
                    // Same clamp as in the by-X builder: the last vertical segment in a column is
                    // moved up so it ends exactly at top + height, and the following step ends the
                    // loop.
                    if (top + height < y + stepY)
                    {
                        y = top + height - stepY;
                    }
                    if (last + div < y)
                    {
                        last += div;
                        j++;
                    }
                    double mul = (y - last) / div * 100;
                    col1 = ColorSpectrumArray[j];
                    col2 = ColorSpectrumArray[j + 1];
                    vertices[0] = new PointFloat(x, y);
                    vertices[1] = new PointFloat(x, y + stepY);
                    drawData.Add(m_rd.MakeLineDrawData(vertices, true, (float)lineStyle.m_dWidth, lineStyle.m_enumPattern, lineStyle.m_iPatternScale, lineStyle.m_enumAntiAliasing, col1.CalculateGradient(col2, mul).ToArgb(), lineStyle.xmhzv, true, false));
                }
            }
            return drawData;
        }
        /// <summary>
        /// Builds a single point batch with one dot centered in each grid cell. antal is an upper
        /// estimate of the dot count: (int)(width / stepX + 1) columns times (int)(height / stepY +
        /// 1) rows, each at least 1, so width 10 and stepX 4 count as 3 columns. Slots past the
        /// last filled index j keep their default values and are still passed to MakePointDrawData.
        /// </summary>
        private List<DrawData> CreateDotsDrawData
             (bool vertical, float left,
            float top, float stepX,
            float stepY, float width,
            float height, SurfaceWireframeType3D wireframeType,
            ColorRD dotColor, List<PaletteStep> paletteSteps,
            int paletteIndex, bool gradient, bool ascendingY)
        {
            List<DrawData> drawData = new List<DrawData>();
            // col1 is the palette step at paletteIndex, or opaque red when the index is past the
            // list; col2 is the step before it, or col1 itself when paletteIndex is 0.
            ColorRD col1 = paletteIndex < paletteSteps.Count ? new ColorRD(paletteSteps[paletteIndex].xmhzk.Color) : new ColorRD(255, 255, 0, 0);
            ColorRD col2 = 1 <= paletteIndex ? new ColorRD(paletteSteps[paletteIndex - 1].xmhzk.Color) : col1;
            float steps1 = (int)(width / stepX + 1);
            float steps2 = (int)(height / stepY + 1);
            int antal = (int)(Math.Max(1, steps1) * Math.Max(1, steps2));
            // Only the two paletted dot types keep the caller's gradient flag; every other type
            // forces gradient off.
            switch (wireframeType)
            {
                case SurfaceWireframeType3D.DotsPalettedByY:
                    { } break;
                case SurfaceWireframeType3D.DotsPalettedByValue:
                    { } break;
                default:
                    {
                        gradient = false;
                    }
                    break;
            }
            PointFloat[] points = new PointFloat[antal];
            ColorRD[] colors = new ColorRD[antal];
            ColorRD col = col1;
            // Plain Dots use the passed dotColor; any other type without a gradient uses col1.
            if (wireframeType == SurfaceWireframeType3D.Dots)
            {
                col = dotColor;
            }
            double iSteps = 0;
            int j = 0;
            if (vertical)
            {
                // Columns go from x = width down to 0 inclusive. With a gradient, each column
                // advances mul = 100 * iSteps / steps1 from col2 toward col1; for example steps1 3
                // gives 0, 33.3 and 66.7. Adding half a step centers each dot in its cell.
                for (float x = width; x >= 0; x -= stepX)
                {
                    if (gradient)
                    {
                        double mul = 100d * iSteps / steps1;
                        col = col2.CalculateGradient(col1, mul);
                        iSteps += 1;
                    }
                    for (float y = 0; y < height; y += stepY)
                    {
                        colors[j] = col;
                        points[j++] = new PointFloat(left + x + stepX / 2, top + y + stepY / 2);
                    }
                }
            }
            else
            {
                // Horizontal modes apply the gradient per row instead of per column; ascendingY
                // walks rows from the top, otherwise rows are walked from the bottom up.
                if (ascendingY)
                {
                    for (float y = 0; y < height; y += stepY)
                    {
                        if (gradient)
                        {
                            double mul = 100d * iSteps / steps2;
                            col = col2.CalculateGradient(col1, mul);
                            iSteps += 1;
                        }
                        for (float x = 0; x < width; x += stepX)
                        {
                            colors[j] = col;
                            points[j++] = new PointFloat(left + x + stepX / 2, top + y + stepY / 2);
                        }
                    }
                }
                else
                {
                    // Rows continue while the dot center stays below the top edge. Example: height
                    // 10 and stepY 4 give y = 10 and 6 with centers at top + 8 and top + 4; at y =
                    // 2 the center would be at 0, so the loop stops.
                    for (float y = height; y - stepY / 2 > 0; y -= stepY)
                    {
                        if (gradient)
                        {
                            double mul = 100d * iSteps / steps2;
                            col = col2.CalculateGradient(col1, mul);
                            iSteps += 1;
                        }
                        for (float x = 0; x < width; x += stepX)
                        {
                            colors[j] = col;
                            points[j++] = new PointFloat(left + x + stepX / 2, top + y - stepY / 2);
                        }
                    }
                }
            }
            // All dots go into one draw data item that carries a separate color for each point.
            drawData.Add(m_rd.MakePointDrawData(points, colors));
            return drawData;
        }
        /// <summary>
        /// Uses the same grid sizing as CreateDotsDrawData, but colors each dot from
        /// ColorSpectrumArray by position: by y inside each column in vertical mode, or by x inside
        /// each row otherwise. The band index and last edge restart for every column or row. The
        /// Red and Violet starting values are always overwritten before use.
        /// </summary>
        private List<DrawData> CreateSpectrumDotsDrawData(bool vertical, float left, float top, float width, float height, float stepX, float stepY)
        {
            List<DrawData> drawData = new List<DrawData>();
            ColorRD col1 = ColorRD.Red;
            ColorRD col2 = ColorRD.Violet;
            float steps1 = (int)(width / stepX + 1);
            float steps2 = (int)(height / stepY + 1);
            int antal = (int)(Math.Max(1, steps1) * Math.Max(1, steps2));
            PointFloat[] points = new PointFloat[antal];
            ColorRD[] colors = new ColorRD[antal];
            int j = 0;
            int count = ColorSpectrumArray.Length;
            if (vertical)
            {
                float div = height / (count - 1);
                for (float x = 0; x < width; x += stepX)
                {
                    float last = 0;
                    int i = 0;
                    // Rows whose top lies within half a step of the bottom are skipped, so no dot
                    // center falls past the height.
                    for (float y = 0; y < height - stepY / 2; y += stepY)
                    {
                        if (last + div < y)
                        {
                            last += div;
                            i++;
                        }
                        double mul = (y - last) / div * 100;
                        col1 = ColorSpectrumArray[i];
                        col2 = ColorSpectrumArray[i + 1];
                        colors[j] = col1.CalculateGradient(col2, mul);
                        points[j++] = new PointFloat(left + x + stepX / 2, top + y + stepY / 2);
                    }
                }
            }
            else
            {
                float div = width / (count - 1);
                // Rows are walked from the bottom up and stop once a center would reach the top
                // edge, as in the horizontal dot mode.
                for (float y = height; y - stepY / 2 > 0; y -= stepY)
                {
                    float last = 0;
                    int i = 0;
                    for (float x = 0; x < width; x += stepX)
                    {
                        if (last + div < x)
                        {
                            last += div;
                            i++;
                        }
                        double mul = (x - last) / div * 100;
                        col1 = ColorSpectrumArray[i];
                        col2 = ColorSpectrumArray[i + 1];
                        colors[j] = col1.CalculateGradient(col2, mul);
                        points[j++] = new PointFloat(left + x + stepX / 2, top + y - stepY / 2);
                    }
                }
            }
            drawData.Add(m_rd.MakePointDrawData(points, colors));
            return drawData;
        }
        /// <summary>
        /// Top-down wireframe: a line at each x column from top - 1 up toward top - 1 - height, and
        /// a horizontal line at each y row. With a palette, columns are cut into stepY segments
        /// whose color follows the gradient from previousColor to color, and each row gets the next
        /// gradient value. swapColors reverses the gradient's direction. For paletted types this
        /// method writes color into the passed lineStyle.
        /// </summary>
        private List<DrawData> CreateWireframeTopDownDrawData
             (float left, float top,
            float width, float height,
            float stepX, float stepY,
            SurfaceWireframeType3D wireframeType, List<PaletteStep> paletteSteps,
            int paletteIndex, LineStyle lineStyle,
            bool usePalette, bool swapColors)
        {
            List<DrawData> drawData = new List<DrawData>();
            ColorRD color = paletteSteps.Count > paletteIndex ? paletteSteps[paletteIndex].xmhzk : ColorRD.Red;
            ColorRD previousColor = 1 > paletteIndex ? color : paletteSteps[paletteIndex - 1].xmhzk;
            double iSteps = 0;
            // steps is the gradient denominator; height 100 and stepY 25 give steps 4, so
            // successive segments get mul 0, 25, 50, 75.
            double steps = height / stepY;
            if (wireframeType == SurfaceWireframeType3D.Wireframe)
            {
                // Plain Wireframe ignores the palette and draws every line with the style's own
                // color.
                usePalette = false;
                //color bottom (minimum y)
                color = lineStyle.xmhzk;
            }
            else if (wireframeType == SurfaceWireframeType3D.WireframePalettedByY
                || wireframeType == SurfaceWireframeType3D.WireframePalettedByValue)
            {
                lineStyle.xmhzk = color;
                if (swapColors)
                {
                    ColorRD tmp = color;
                    color = previousColor;
                    previousColor = tmp;
                }
            }
            PointFloat[] points = new PointFloat[2];
            top = top - 1;
            float originalStepY = stepY;
            for (float x = left; x < left + width; x += stepX)
            {
                if (usePalette)
                {
                    iSteps = 0;
                    // When the area is shorter than one step, a single segment covers the whole
                    // height. The shortened stepY stays in effect for all columns and is restored
                    // from originalStepY before the rows are drawn.
                    if (height < stepY)
                    {
                        stepY = height;
                    }
                    bool bKeepLooping = true;
                    for (float y = top; top - height < y & bKeepLooping; y -= stepY)
                    {
                        // Moves the last segment up so it ends exactly at top - height, and stops
                        // after it. Example: top 99 after the shift, height 100, stepY 30 gives
                        // segments 99–69, 69–39 and 39–9, then y 9 is reset to 29 so the final
                        // segment runs 29 to -1 and overlaps the one before it.
                        if (y - stepY < top - height)
                        {
                            y = top - height + stepY;
                            bKeepLooping = false;
                        }
                        double mul = 100d * iSteps / steps;
                        points[0] = new PointFloat(x, y);
                        points[1] = new PointFloat(x, y - stepY);
                        drawData.Add(m_rd.MakeLineDrawData(points, true, (float)lineStyle.m_dWidth, lineStyle.m_enumPattern, lineStyle.m_iPatternScale,
                        lineStyle.m_enumAntiAliasing, previousColor.CalculateGradient(color, mul).ToArgb(), lineStyle.xmhzv, true, false));
                        iSteps += 1;
                    }
                }
                else
                {
                    points[0] = new PointFloat(x, top);
                    points[1] = new PointFloat(x, top - height);
                    drawData.Add(m_rd.MakeLineDrawData(points, true, (float)lineStyle.m_dWidth, lineStyle.m_enumPattern, lineStyle.m_iPatternScale,
                    lineStyle.m_enumAntiAliasing, lineStyle.xmhzk.ToArgb(), lineStyle.xmhzv, true, false));
                }
            }
            iSteps = 0;
            stepY = originalStepY;
            // The strict bound leaves out a row at exactly top - height. With top 99, height 100
            // and stepY 25, rows are drawn at 99, 74, 49 and 24 only.
            for (float y = top; top - height < y; y -= stepY)
            {
                points[0] = new PointFloat(left, y);
                points[1] = new PointFloat(left + width, y);
                if (usePalette)
                {
                    double mul = 100d * iSteps / steps;
                    drawData.Add(m_rd.MakeLineDrawData(points, true, (float)lineStyle.m_dWidth, lineStyle.m_enumPattern, lineStyle.m_iPatternScale,
                   lineStyle.m_enumAntiAliasing, previousColor.CalculateGradient(color, mul).ToArgb(), lineStyle.xmhzv, true, false));
                    iSteps += 1;
                }
                else
                {
                    drawData.Add(m_rd.MakeLineDrawData(points, true, (float)lineStyle.m_dWidth, lineStyle.m_enumPattern, lineStyle.m_iPatternScale,
                    lineStyle.m_enumAntiAliasing, lineStyle.xmhzk.ToArgb(), lineStyle.xmhzv, true, false));
                }
            }
            return drawData;
        }
        /// <summary>
        /// Draws horizontal lines at each y row (marked Z) and vertical lines at each x column
        /// (marked X) over the area from top to top + height. With a palette, every row is cut into
        /// stepX segments whose colors move along the gradient from previousColor to color, and
        /// each column gets one gradient value by its index. steps = width / stepX is the
        /// denominator in both passes.
        /// </summary>
        private List<DrawData> CreateWireframeDrawData
             (float left, float top,
            float width, float height,
            float stepX, float stepY,
            SurfaceWireframeType3D wireframeType, List<PaletteStep> paletteSteps,
            int paletteIndex, LineStyle lineStyle,
            bool usePalette)
        {
            List<DrawData> drawData = new List<DrawData>();
            ColorRD color = paletteSteps.Count > paletteIndex ? paletteSteps[paletteIndex].xmhzk : ColorRD.Red;
            ColorRD previousColor = 1 > paletteIndex ? color : paletteSteps[paletteIndex - 1].xmhzk;
            if (wireframeType == SurfaceWireframeType3D.Wireframe)
            {
                usePalette = false;
                //color bottom (minimum y)
                color = lineStyle.xmhzk;
            }
            else if (wireframeType == SurfaceWireframeType3D.WireframePalettedByY
                || wireframeType == SurfaceWireframeType3D.WireframePalettedByValue)
            {
                // Paletted types store the palette step color in the style, so when usePalette is
                // false their lines are drawn in that palette color rather than the style's
                // original color.
                lineStyle.xmhzk = color;
            }
            PointFloat[] points = new PointFloat[2];
            double iSteps = 0;
            double steps = width / stepX;
            //Z
            for (float y = top; y < top + height; y += stepY)
            {
                if (usePalette)
                {
                    iSteps = 0;
                    // Paletted rows stop one pixel short of the right edge. The last segment is
                    // moved left to end at left + width - 1; for example width 90 and stepX 25
                    // turn x 75 into 64, giving a segment from 64 to 89. mul comes from the
                    // segment count, not from x, so the moved segment still gets the next gradient
                    // value.
                    for (float x = left; x < left + width - 1; x += stepX)
                    {
                        if (left + width - 1 < x + stepX)
                        {
                            x = left + width - stepX - 1;
                        }
                        double mul = 100d * iSteps / steps;
                        points[0] = new PointFloat(x, y);
                        points[1] = new PointFloat(x + stepX, y);
                        drawData.Add(m_rd.MakeLineDrawData(points, true, (float)lineStyle.m_dWidth, lineStyle.m_enumPattern, lineStyle.m_iPatternScale,
                        lineStyle.m_enumAntiAliasing, previousColor.CalculateGradient(color, mul).ToArgb(), lineStyle.xmhzv, true, false));
                        iSteps += 1;
                    }
                }
                else
                {
                    points[0] = new PointFloat(left, y);
                    points[1] = new PointFloat(left + width, y);
                    drawData.Add(m_rd.MakeLineDrawData(points, true, (float)lineStyle.m_dWidth, lineStyle.m_enumPattern, lineStyle.m_iPatternScale,
                    lineStyle.m_enumAntiAliasing, lineStyle.xmhzk.ToArgb(), lineStyle.xmhzv, true, false));
                }
            }
            iSteps = 0;
            steps = width / stepX;
            //X
            for (float x = left; x < left + width; x += stepX)
            {
                points[0] = new PointFloat(x, top);
                points[1] = new PointFloat(x, top + height);
                if (usePalette)
                {
                    double mul = 100d * iSteps / steps;
                    drawData.Add(m_rd.MakeLineDrawData(points, true, (float)lineStyle.m_dWidth, lineStyle.m_enumPattern, lineStyle.m_iPatternScale,
                    lineStyle.m_enumAntiAliasing, previousColor.CalculateGradient(color, mul).ToArgb(), lineStyle.xmhzv, true, false));
                    iSteps += 1;
                }
                else
                {
                    drawData.Add(m_rd.MakeLineDrawData(points, true, (float)lineStyle.m_dWidth, lineStyle.m_enumPattern, lineStyle.m_iPatternScale,
                    lineStyle.m_enumAntiAliasing, lineStyle.xmhzk.ToArgb(), lineStyle.xmhzv, true, false));
                }
            }
            return drawData;
        }
        /// <summary>
        /// Starts from white and tries the series types in the order written; the first match sets
        /// the color, and a series that matches none of them stays white. Branches that switch to
        /// the palette read paletteSteps[paletteIndex] directly, so the index must be valid for
        /// them.
        /// </summary>
        private static ColorRD GetContourLineColor(object series, List<PaletteStep> paletteSteps, int paletteIndex)
        {
            ColorRD color = ColorRD.White;
            if (series is SurfaceMeshSeries3D)
            {
                SurfaceMeshSeries3D meshSeries = series as SurfaceMeshSeries3D;
                color = meshSeries.xmjcy;
                // When tcyyq() returns true, the palette step color replaces the series' xmjcy
                // color.
                if (meshSeries.tcyyq())
                {
                    color = paletteSteps[paletteIndex].xmhzk;
                }
            }
            else if (series is SurfaceGridSeries3D)
            {
                SurfaceGridSeries3D gridSeries = series as SurfaceGridSeries3D;
                color = gridSeries.xmjcy;
                if (gridSeries.tcyyq())
                {
                    color = paletteSteps[paletteIndex].xmhzk;
                }
            }
            else if (series is WaterfallSeries3D)
            {
                WaterfallSeries3D waterfallSeries = series as WaterfallSeries3D;
                color = waterfallSeries.xmjcy;
                // Waterfalls use the palette color only for the FastPalettedZones contour style;
                // any other style keeps xmjcy.
                if (waterfallSeries.m_contourLineStyle == WaterfallContourLineType.FastPalettedZones)
                {
                    color = paletteSteps[paletteIndex].xmhzk;
                }
            }
            else if (series is SurfaceSeries3DBase)
            {
                // Other surface series always use xmjcy, with no palette check.
                color = (series as SurfaceSeries3DBase).xmjcy;
            }
            else if (series is IntensitySeriesBase)
            {
                IntensitySeriesBase intensitySeries = series as IntensitySeriesBase;
                color = intensitySeries.m_contourLineStyle.xmhzk;
                // Intensity series use the palette for both zone fill and paletted lines;
                // otherwise the color comes from the contour line style.
                if (intensitySeries.m_contourLineType == ContourLineTypeXY.FastPalettedZones
                    || intensitySeries.m_contourLineType == ContourLineTypeXY.PalettedLine)
                {
                    color = paletteSteps[paletteIndex].xmhzk;
                }
            }
            return color;
        }
        /// <summary>
        /// Returns the title color for the first matching series type: XY series through wwikp(),
        /// the 3D series through their title's xmhzk, and the intensity layer through m_titleItem.
        /// Any other object, null included, gets defaultColor.
        /// </summary>
        private ColorRD GetSeriesTitleColor(object series, ColorRD defaultColor)
        {
            if (series is SeriesBaseXY)
            {
                return (series as SeriesBaseXY).wwikp();
            }
            else if (series is BarSeries3D)
            {
                return (series as BarSeries3D).m_title.xmhzk;
            }
            else if (series is PointLineSeries3D)
            {
                return (series as PointLineSeries3D).m_title.xmhzk;
            }
            else if (series is SurfaceSeries3DBase)
            {
                return (series as SurfaceSeries3DBase).m_title.xmhzk;
            }
            else if (series is PersistentSeriesRenderingIntensityLayer)
            {
                return (series as PersistentSeriesRenderingIntensityLayer).m_titleItem.xmhzk;
            }
            return defaultColor;
        }

        #endregion 
    }
}
