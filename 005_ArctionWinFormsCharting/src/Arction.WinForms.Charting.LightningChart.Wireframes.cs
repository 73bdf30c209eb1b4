/*
 * Builds the line and dot items (eexkt) that draw a 3D surface's wireframe or dot grid over a
 * rectangle, and fills rectangles with spectrum bands. CreateWireframe copies the caller's style
 * into a temporary LineStyle and, according to the SurfaceWireframeType3D value, hands the work to
 * one of four builders. The spectrum builders color each line segment or dot by its position
 * across ColorSpectrumArray, blending adjacent entries band by band. The palette builders blend
 * from palette step paletteIndex-1 to step paletteIndex, or use one flat color. Lines become one
 * dsvhe.oawki item per segment, while every dot builder returns a single dsvhe.oawlk item holding
 * parallel point and color arrays.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Forms;
using Arction.Licensing;
using Arction.RenderingDefinitions;
using Arction.RenderingEngine;
using System.ComponentModel.Composition.Primitives;
using System.ComponentModel.Composition;

namespace Arction.WinForms.Charting {
    public sealed partial class LightningChart : UserControl, IChartNode, IChartNodeInt, IDisposable {
        #region Private/internal/sealed/static properties, variables

        private List<eexkt> CreateWireframe(
        float x,
        float y,
        float width,
        float height,
        float stepX,
        float stepY,
        LineStyle lineStyle,
        SurfaceWireframeType3D wireframeType,
        List<PaletteStep> paletteSteps,
        int paletteIndex,
        bool paletted
    ) {
            // Only qqfef, pattern and width are copied, qqfeq is forced to eexeg.nyjwf, and
            // anti-aliasing and pattern scale keep the LineStyle(null) defaults, which the
            // wireframe builders then copy into their per-segment styles. CreatePalettedWireframe
            // writes qqfef on the style it receives, so that write lands on this copy and not on
            // the caller's lineStyle.
            LineStyle style = new LineStyle(null);
            style.qqfef = lineStyle.qqfef;
            style.m_enumPattern = lineStyle.m_enumPattern;
            style.qqfeq = eexeg.nyjwf;
            style.m_dWidth = lineStyle.m_dWidth;
            // For None, and for any value no case matches, the method returns null rather than an
            // empty list.
            List<eexkt> items = null;
            switch (wireframeType) {
                case SurfaceWireframeType3D.Dots:
                    // Arguments follow CreatePaletteDots' order, with the steps before the sizes.
                    // Plain dots always get paletted false, and height is cut by half a step so
                    // the dot rows stop short of the top edge.
                    items = CreatePaletteDots(
        true,
        x,
        y,
        stepX,
        stepY,
        width,
        height - stepY / 2f,
        wireframeType,
        style.qqfef,
        paletteSteps,
        paletteIndex,
        false,
        false
    );
                    break;
                case SurfaceWireframeType3D.DotsPalettedByY:
                case SurfaceWireframeType3D.DotsPalettedByValue:
                    // DotsPalettedByValue passes paletted through, but CreatePaletteDots clears it
                    // for every type except DotsPalettedByY, so by-value dots get the flat
                    // colorTo.
                    items = CreatePaletteDots(
        true,
        x,
        y,
        stepX,
        stepY,
        width,
        height - stepY / 2f,
        wireframeType,
        style.qqfef,
        paletteSteps,
        paletteIndex,
        paletted,
        false
    );
                    break;
                case SurfaceWireframeType3D.DotsSourcePointColored:
                    // colorByY is true, so the spectrum runs along Y. The wireframe type and
                    // palette are not used here.
                    items = CreateSpectrumDots(
                        true,
                        x,
                        y,
                        width,
                        height,
                        stepX,
                        stepY);
                    break;
                case SurfaceWireframeType3D.Wireframe:
                case SurfaceWireframeType3D.WireframePalettedByY:
                case SurfaceWireframeType3D.WireframePalettedByValue:
                    items = CreatePalettedWireframe(
                        x,
                        y,
                        width,
                        height,
                        stepX,
                        stepY,
                        wireframeType,
                        paletteSteps,
                        paletteIndex,
                        style,
                        paletted);
                    break;
                case SurfaceWireframeType3D.WireframeSourcePointColored:
                    items = CreateSpectrumWireframe(
                        x,
                        y,
                        width,
                        height,
                        stepX,
                        stepY,
                        wireframeType,
                        style);
                    break;
                case SurfaceWireframeType3D.None:
                    break;
            }
            // Disposed only after every builder has returned its items.
            style.Dispose();
            return items;
        }

        private List<eexkt> CreateSpectrumWireframe(
            float x, float y, float width, float height, float stepX, float stepY, SurfaceWireframeType3D wireframeType, LineStyle lineStyle)
        {
            List<eexkt> items = new List<eexkt>();
            ColorRD colorFrom = ColorRD.Red;
            ColorRD colorTo = ColorRD.Violet;
            PointFloat[] points = new PointFloat[2];
            int spectrumLength = ColorSpectrumArray.Length;
            // The height is split into Length-1 bands, so band i blends entry i into entry i+1.
            // Example: height 100 with 5 entries gives bandHeight 25. With stepY 10, lineY 60
            // falls in band 2 (bandStart 50), so percent = (60-50)/25*100 = 40.
            float bandHeight = height / (spectrumLength - 1);
            float bandStart = y;
            int bandIndex = 0;
            // One full-width horizontal line per row, from y up to but not including y+height.
            for (float lineY = y;
                lineY < y + height;
                lineY += stepY)
            {
                // The band advances by at most one per row, and only once lineY has passed the
                // band's end.
                if (bandStart + bandHeight < lineY)
                {
                    bandStart += bandHeight;
                    bandIndex++;
                }
                double percent = (lineY - bandStart) / bandHeight * 100f;
                colorFrom = ColorSpectrumArray[bandIndex];
                colorTo = ColorSpectrumArray[bandIndex + 1];
                points[0] = new PointFloat(x, lineY);
                points[1] = new PointFloat(x + width, lineY);
                // A new style per line gives each item its own gradient color, while every other
                // setting comes from lineStyle.
                LineStyle style = new LineStyle(null);
                style.qqfef = colorFrom.CalculateGradient(colorTo, percent);
                style.m_enumAntiAliasing = lineStyle.m_enumAntiAliasing;
                style.qqfeq = lineStyle.qqfeq;
                style.m_enumPattern = lineStyle.m_enumPattern;
                style.m_dWidth = lineStyle.m_dWidth;
                style.m_iPatternScale = lineStyle.m_iPatternScale;
                items.Add(dsvhe.oawki(points, true, style, false));
                style.Dispose();
            }
            // Vertical lines are split into stepY-long segments so each segment can take its own
            // color. The band tracking restarts at y for every column.
            for (float lineX = x;
                lineX < x + width;
                lineX += stepX)
            {
                bandStart = y;
                bandIndex = 0;
                for (float segmentY = y;
                    segmentY < y + height;
                    segmentY += stepY)
                {
                    // Pulls the last segment back so it ends exactly at y+height. Example: height
                    // 100 and stepY 30 give segments 0–30, 30–60 and 60–90, then 70–100. After
                    // that, segmentY becomes 100 and the loop ends.
                    if (y + height < segmentY + stepY)
                    {
                        segmentY = y + height - stepY;
                    }
                    if (bandStart + bandHeight < segmentY)
                    {
                        bandStart += bandHeight;
                        bandIndex++;
                    }
                    double segmentPercent = (segmentY - bandStart) / bandHeight * 100f;
                    colorFrom = ColorSpectrumArray[bandIndex];
                    colorTo = ColorSpectrumArray[bandIndex + 1];
                    points[0] = new PointFloat(lineX, segmentY);
                    points[1] = new PointFloat(lineX, segmentY + stepY);
                    LineStyle segmentStyle = new LineStyle(null);
                    segmentStyle.qqfef = colorFrom.CalculateGradient(colorTo, segmentPercent);
                    segmentStyle.m_enumAntiAliasing = lineStyle.m_enumAntiAliasing;
                    segmentStyle.qqfeq = lineStyle.qqfeq;
                    segmentStyle.m_enumPattern = lineStyle.m_enumPattern;
                    segmentStyle.m_dWidth = lineStyle.m_dWidth;
                    segmentStyle.m_iPatternScale = lineStyle.m_iPatternScale;
                    items.Add(dsvhe.oawki(points, true, segmentStyle, false));
                    segmentStyle.Dispose();
                }
            }
            return items;
        }

        private List<eexkt> CreatePalettedWireframe(
            float x, float y, float width, float height, float stepX, float stepY, SurfaceWireframeType3D wireframeType, List<PaletteStep> paletteSteps, int paletteIndex, LineStyle lineStyle, bool paletted)
        {
            List<eexkt> items = new List<eexkt>();
            // paletteIndex must be a valid index into paletteSteps. At index 0 both ends are the
            // same step, so the gradient is flat.
            ColorRD colorTo = paletteSteps[paletteIndex].qqfef;
            ColorRD colorFrom = 1 <= paletteIndex ? paletteSteps[paletteIndex - 1].qqfef : colorTo;
            // A plain wireframe is never paletted and draws every line in the style's own color.
            if (wireframeType == SurfaceWireframeType3D.Wireframe)
            {
                paletted = false;
                colorTo = lineStyle.qqfef;
            }
            else if (wireframeType == SurfaceWireframeType3D.WireframePalettedByY
                || wireframeType == SurfaceWireframeType3D.WireframePalettedByValue)
            {
                // Paletted types set the shared style to the upper step color, which unpaletted
                // rows and columns then use as is.
                lineStyle.qqfef = colorTo;
            }
            PointFloat[] points = new PointFloat[2];
            double segmentIndex = 0;
            // Example: width 100 and stepX 25 give segmentCount 4, so segments 0 to 3 get 0, 25,
            // 50 and 75 percent of the way from colorFrom to colorTo.
            double segmentCount = width / stepX;
            for (float lineY = y;
                lineY < y + height;
                lineY += stepY)
            {
                if (paletted)
                {
                    segmentIndex = 0;
                    // The bound x+width-1 and the clamp below keep the last segment ending one
                    // unit before the right edge. Example: x 0, width 100, stepX 25 gives segments
                    // starting at 0, 25 and 50, then 74–99.
                    for (float segmentX = x;
                        segmentX < x + width - 1;
                        segmentX += stepX)
                    {
                        if (x + width - 1 < segmentX + stepX)
                        {
                            segmentX = x + width - stepX - 1;
                        }
                        double percent = (100f) * segmentIndex / segmentCount;
                        points[0] = new PointFloat(segmentX, lineY);
                        points[1] = new PointFloat(segmentX + stepX, lineY);
                        LineStyle style = new LineStyle(null);
                        style.qqfef = colorFrom.CalculateGradient(colorTo, percent);
                        style.m_enumAntiAliasing = lineStyle.m_enumAntiAliasing;
                        style.qqfeq = lineStyle.qqfeq;
                        style.m_enumPattern = lineStyle.m_enumPattern;
                        style.m_dWidth = lineStyle.m_dWidth;
                        style.m_iPatternScale = lineStyle.m_iPatternScale;
                        items.Add(dsvhe.oawki(points, true, style, false));
                        style.Dispose();
                        segmentIndex++;
                    }
                }
                else
                {
                    // Without palette, each row is a single full-width line sharing lineStyle.
                    points[0] = new PointFloat(x, lineY);
                    points[1] = new PointFloat(x + width, lineY);
                    items.Add(dsvhe.oawki(points, true, lineStyle, false));
                }
            }
            // The column count restarts so the vertical lines repeat the same left-to-right
            // gradient as the row segments.
            segmentIndex = 0;
            segmentCount = width / stepX;
            for (float lineX = x;
                lineX < x + width;
                lineX += stepX)
            {
                points[0] = new PointFloat(lineX, y);
                points[1] = new PointFloat(lineX, y + height);
                // Each paletted column is one full-height line colored by its column index, using
                // the same percent formula as the row segments.
                if (paletted)
                {
                    LineStyle columnStyle = new LineStyle(null);
                    columnStyle.m_enumAntiAliasing = lineStyle.m_enumAntiAliasing;
                    columnStyle.qqfeq = lineStyle.qqfeq;
                    columnStyle.m_enumPattern = lineStyle.m_enumPattern;
                    columnStyle.m_dWidth = lineStyle.m_dWidth;
                    columnStyle.m_iPatternScale = lineStyle.m_iPatternScale;
                    double columnPercent = (100f) * segmentIndex / segmentCount;
                    columnStyle.qqfef = colorFrom.CalculateGradient(colorTo, columnPercent);
                    items.Add(dsvhe.oawki(points, true, columnStyle, false));
                    columnStyle.Dispose();
                    segmentIndex++;
                }
                else
                {
                    items.Add(dsvhe.oawki(points, true, lineStyle, false));
                }
            }
            return items;
        }

        private List<eexkt> CreateSpectrumDots(
        bool colorByY,
        float x,
        float y,
        float width,
        float height,
        float stepX,
        float stepY
    ) {
            List<eexkt> items = new List<eexkt>();
            ColorRD colorFrom = ColorRD.Red;
            ColorRD colorTo = ColorRD.Violet;
            // The array sizes use truncated cell counts plus one, and at least 1 each. The loops
            // may fill fewer slots, and unfilled slots keep their default values. Example: width
            // and height 100, step 25 gives 25 slots. The loops place 4 by 4 = 16 dots, because
            // dotY stops below 87.5.
            var columnCount = (int)(width / stepX + 1f);
            var rowCount = (int)(height / stepY + 1f);
            var pointCount=
                (int)(System.Math.Max(1, columnCount) 
                * System.Math.Max(1, rowCount));
            PointFloat[] points
                = new PointFloat[pointCount];
            ColorRD[] colors
                = new ColorRD[pointCount];
            int pointIndex = 0;
            int spectrumLength = ColorSpectrumArray.Length;
            // When coloring by Y, bands run over the height and restart for each column. Each dot
            // sits at the center of its cell, half a step right of and above the cell's corner.
            if (colorByY)
            {
                float bandHeight = height / (spectrumLength - 1);
                for (float dotX = 0;
                dotX < width;
                dotX += stepX)
                {
                    float bandStart = 0;
                    int bandIndex = 0;
                    for (float dotY = 0;
                    dotY < height - stepY / 2;
                    dotY += stepY)
                    {
                        if (bandStart + bandHeight < dotY)
                        {
                            bandStart += bandHeight;
                            bandIndex++;
                        }
                        double percent = (dotY - bandStart) / bandHeight * 100f;
                        colorFrom = ColorSpectrumArray[bandIndex];
                        colorTo = ColorSpectrumArray[bandIndex + 1];
                        colors[pointIndex]
                            = colorFrom.CalculateGradient(colorTo, percent);
                        points[pointIndex++]
                            = new PointFloat(x + dotX + stepX / 2, y + dotY + stepY / 2);
                    }
                }
            }
            else
            {
                // Otherwise bands run across the width, restarting for each row. Rows go from the
                // top down and end before stepY/2, and dots sit half a step below rowY.
                float bandWidth = width / (spectrumLength - 1);
                for (float rowY = height;
                rowY > stepY / 2;
                rowY -= stepY)
                {
                    float columnBandStart = 0;
                    int columnBandIndex = 0;
                    for (float columnX = 0;
                    columnX < width;
                    columnX += stepX)
                    {
                        if (columnBandStart + bandWidth < columnX)
                        {
                            columnBandStart += bandWidth;
                            columnBandIndex++;
                        }
                        double columnPercent = (columnX - columnBandStart) / bandWidth * 100f;
                        colorFrom = ColorSpectrumArray[columnBandIndex];
                        colorTo = ColorSpectrumArray[columnBandIndex + 1];
                        colors[pointIndex]
                            = colorFrom.CalculateGradient(colorTo, columnPercent);
                        points[pointIndex++] = new PointFloat(x + columnX + stepX / 2, y + rowY - stepY / 2);
                    }
                }
            }
            // All dots form one item, with colors[i] belonging to points[i].
            items.Add(dsvhe.oawlk(points, colors));
            return items;
        }

        private List<eexkt> CreatePaletteDots(bool byColumns, float x, float y, float stepX,

        float stepY, float width, float height, SurfaceWireframeType3D wireframeType,
        ColorRD dotColor, List<PaletteStep> paletteSteps, int paletteIndex, bool paletted, bool ascending) {

            // Same step rule as the wireframe: step paletteIndex-1 to step paletteIndex, or a
            // single color at index 0.
            ColorRD colorTo = paletteSteps[paletteIndex].qqfef;
            ColorRD colorFrom =
                1 <= paletteIndex
                ? paletteSteps[paletteIndex - 1].qqfef
                : colorTo;
            // The counts are truncated to whole numbers but kept as floats. They size the arrays
            // and also serve as percent denominators below.
            float columnCount = (int)(width / stepX + 1);
            float rowCount = (int)(height / stepY + 1);
            var pointCount =
                (int)(Math.Max(1, columnCount) *
                Math.Max(1, rowCount));
            if (wireframeType != SurfaceWireframeType3D.DotsPalettedByY) {
                paletted = false;
            }
            var points = new PointFloat[pointCount];
            var colors = new ColorRD[pointCount];
            // Unpaletted dots share one color: dotColor for plain Dots, otherwise the upper
            // palette step.
            ColorRD color = colorTo;
            if (wireframeType == SurfaceWireframeType3D.Dots) {
                color = dotColor;
            }
            double stepIndex = 0;
            int pointIndex = 0;
            // By columns, columns run from width down to 0 inclusive, and each column's color
            // depends on its order. Example: width 100, stepX 25 gives columnCount 5, so columns
            // 100, 75, 50, 25 and 0 get 0, 20, 40, 60 and 80 percent.
            if (byColumns) {
                for (float columnX = width; columnX >= 0f;
                    columnX -= stepX) {
                    if (paletted) {
                        double columnPercent = 100f * stepIndex / columnCount;
                        color = colorFrom.CalculateGradient
                            (colorTo, columnPercent);
                        stepIndex++;
                    }
                    // With the height CreateWireframe passes (say 87.5 for height 100 and stepY
                    // 25), dots land at 0, 25, 50 and 75. That is 4 per column, matching rowCount
                    // (int)4.5 = 4, so the 20 slots fill exactly.
                    for (float dotY = 0; dotY < height;
                        dotY += stepY) {
                        colors[pointIndex] = color;
                        points[pointIndex++] = new PointFloat
                            (x + columnX + stepX / 2,
                            y + dotY + stepY / 2);
                    }
                }
            } else if (ascending) {
                // The ascending branch walks rows from 0 upward and colors row by row over
                // rowCount, placing dots half a step below rowY.
                for (float rowY = 0; rowY < height;
                    rowY += stepY) {
                    if (paletted) {
                        double rowPercent = 100f * stepIndex / rowCount;
                        color = colorFrom.CalculateGradient
                            (colorTo, rowPercent);
                        stepIndex++;
                    }
                    for (float dotX = 0; dotX < width;
                        dotX += stepX) {
                        colors[pointIndex] = color;
                        points[pointIndex++] = new PointFloat
                            (x + dotX + stepX / 2,
                            y + rowY - stepY / 2);
                    }
                }
            } else {
                // The descending branch walks rows from height down, stopping before stepY/2, with
                // the same row coloring as the ascending branch.
                for (float rowY = height; rowY > stepY / 2;
                    rowY -= stepY) {
                    if (paletted) {
                        double rowPercent = 100f * stepIndex / rowCount;
                        color = colorFrom.CalculateGradient
                            (colorTo, rowPercent);
                        stepIndex++;
                    }
                    for (float dotX = 0; dotX < width;
                        dotX += stepX) {
                        colors[pointIndex] = color;
                        points[pointIndex++] = new PointFloat
                            (x + dotX + stepX / 2,
                            y + rowY - stepY / 2);
                    }
                }
            }
            // Returns a single item holding every dot and its color.
            return new List<eexkt>(1) { dsvhe.oawlk
                (points, colors) };
        }

        private void FillSpectrumRectangle(
            SurfaceFillStyle fillStyle, RectangleRD rect, Fill fill, RectangleRD area)
        {
            // The rectangle is drawn as Length-1 stacked bands, each filled from spectrum entry
            // i+1 (qqfef) to entry i (qqfej). Example: 7 entries and height 120 give six bands of
            // 20. The passed fill is modified and keeps the last band's colors afterwards.
            if (fillStyle == SurfaceFillStyle.FromSurfacePoints)
            {
                float bandHeight = rect.Height / (ColorSpectrumArray.Length - 1);
                float bandY = rect.Y;
                for (int bandIndex = 0; bandIndex < ColorSpectrumArray.Length - 1; bandIndex++)
                {
                    RectangleRD band = new RectangleRD(rect.X, bandY, rect.Width, bandHeight);
                    fill.qqfef = ColorSpectrumArray[bandIndex + 1];
                    fill.qqfej = ColorSpectrumArray[bandIndex];
                    khsbw(band, fill, true);
                    bandY += bandHeight;
                }
            }
            else
            {
                // Any other fill style draws the whole rectangle once with fill as given.
                khsbw(rect, fill, true);
            }
        }

        #endregion
    }
}
