/*
 * Builds the geometry for a series' clip areas: each clip area becomes a screen rectangle made of
 * two triangles, and all of them go to the rendering engine as one triangle draw-data object.
 * X-direction areas become vertical bands spanning the full height of the view, and Y-direction
 * areas become horizontal bands spanning its full width. Area bounds are converted to pixels
 * through the series' X or Y axis, widened by each area's pixel margin, then clamped by
 * ImitateSharpStartAndEndOnExcetionValueRange before any vertices are written.
 */
using System;
using System.Windows.Forms;
using Arction.WinForms.Charting;
using Arction.WinForms.Charting.SeriesXY;
using Arction.WinForms.Charting.Views.ViewXY;
using Arction.RenderingDefinitions;

namespace Arction.WinForms.Charting
{
    public sealed partial class LightningChart : UserControl, IChartNode
    {
        #region Graphics methods

        /// <summary>
        /// Returns null when the series has no clip-area array, lacks an X or Y axis, or has zero
        /// areas; otherwise returns one DrawData with six vertices reserved per collected area.
        /// beginView and endView bound the X conversion, while beginSwap and endSwap are passed to
        /// the Y conversion.
        /// </summary>
        private Arction.RenderingEngine.DrawData GenerateClipBarPieceData(SeriesBaseXY series, double beginView, double endView, float beginSwap, float endSwap)
        {
            series.ChartXtoAxisX();

            ClipArea[] chartXClipAreas = series.m_chartXClipAreas;
            if (chartXClipAreas == null || series.m_axisX == null || series.m_axisY == null)
            {
                return null;
            }
            int totalAreas = chartXClipAreas.Length;
            if (totalAreas == 0)
            {
                return null;
            }

            // Each area contributes two values (begin and end) and stores its margin twice, so
            // arrays twice the area count cover the case where every area goes to one direction;
            // lenX and lenY count the slots actually filled.
            double[] chartX = new double[totalAreas * 2];
            int[] pixelsX = new int[totalAreas * 2];
            double[] chartY = new double[totalAreas * 2];
            int[] pixelsY = new int[totalAreas * 2];
            int lenX = 0;
            int lenY = 0;

            double start, end;
            // Bands reach one pixel past each edge of the view's client rectangle, so a band
            // covers the whole plot height or width.
            float rectY = m_viewXY.ClientRectangle.Top - 1f;
            float rectY2 = m_viewXY.ClientRectangle.Bottom + 1f;
            float rectX = m_viewXY.ClientRectangle.Left - 1f;
            float rectX2 = m_viewXY.ClientRectangle.Right + 1f;

            // Collect area coordinates.
            for (int i = 0; i < totalAreas; i++)
            {
                start = chartXClipAreas[i].Begin;
                end = chartXClipAreas[i].End;
                Arction.WinForms.Charting.SeriesXY.ClipDirection direction = chartXClipAreas[i].ClipDirection;
                ref ClipArea  area = ref chartXClipAreas[i];
                int imargin = area.MarginPixels;
                if (direction == Arction.WinForms.Charting.SeriesXY.ClipDirection.X)
                {
                    // An X area is dropped only when both ends lie before beginView or both lie
                    // after endView; an area that overlaps or straddles the view is kept, e.g.
                    // Begin 5 and End 50 with a view of 10..40.
                    if (start < beginView && end < beginView || start > endView && end > endView)
                    {
                        continue;
                    }
                    else
                    {
                        pixelsX[lenX] = imargin;
                        chartX[lenX++] = start;
                        pixelsX[lenX] = imargin;
                        chartX[lenX++] = end;
                    }
                }
                else if (direction == Arction.WinForms.Charting.SeriesXY.ClipDirection.Y)
                {
                    // Y areas are not tested against any range here; every one of them is
                    // collected.
                    pixelsY[lenY] = imargin;
                    chartY[lenY++] = start;
                    pixelsY[lenY] = imargin;
                    chartY[lenY++] = end;
                }
            }

            float[] xcoords = null;
            float[] ycoords = null;

            // Six vertices per collected area: lenX and lenY are always even, so (lenX + lenY) / 2
            // is the number of collected areas.
            PointFloat[] verts = new PointFloat[(lenX + lenY) / 2 * 6];
            int addIndex = 0;
            if (lenX > 0)
            {
                // Trims the arrays when some areas were skipped or went to the other direction, so
                // the axis converts only filled slots.
                if (lenX != totalAreas * 2)
                {
                    Array.Resize(ref chartX, lenX);
                    Array.Resize(ref pixelsX, lenX);
                }
                // xcoords[i] and xcoords[i + 1] are the pixel positions of one area's begin and
                // end, in the same order as chartX.
                xcoords = series.m_axisX.GetPixelsForValuesBetween(chartX, beginView, endView);
                for (int i = 0; i < lenX; i += 2)
                {
                    int imargin = pixelsX[i];
                    float axisCoordXmin, axisCoordXmax;
                    // Begin may map to the larger pixel, for example when End is below Begin or
                    // the axis runs reversed, so the pair is ordered first; the margin is then
                    // subtracted from the low side and added to the high side, turning pixels 150
                    // and 250 with margin 2 into 148..252.
                    if (xcoords[i] < xcoords[i + 1])
                    {
                        axisCoordXmin = xcoords[i];
                        axisCoordXmin = axisCoordXmin - imargin;
                        axisCoordXmax = xcoords[i + 1];
                        axisCoordXmax = axisCoordXmax + imargin;
                    }
                    else
                    {
                        axisCoordXmin = xcoords[i + 1];
                        axisCoordXmin = axisCoordXmin - imargin;
                        axisCoordXmax = xcoords[i];
                        axisCoordXmax = axisCoordXmax + imargin;
                    }
                    ImitateSharpStartAndEndOnExcetionValueRange(ref axisCoordXmin, ref axisCoordXmax);

                    // After clamping, both ends can collapse onto the same bound when the area
                    // lies wholly beyond it; such empty bands add no vertices.
                    if (axisCoordXmax > axisCoordXmin)
                    {
                        //b1
                        verts[addIndex].X = axisCoordXmin;
                        // Triangle b1-b2-b3 covers the upper-right half and a1-b3-a2 the
                        // lower-left half, sharing the diagonal from (min, rectY) to (max,
                        // rectY2).
                        verts[addIndex++].Y = rectY;
                        //b2
                        verts[addIndex].X = axisCoordXmax;
                        verts[addIndex++].Y = rectY;
                        //b3
                        verts[addIndex].X = axisCoordXmax;
                        verts[addIndex++].Y = rectY2;
                        //a1
                        verts[addIndex].X = axisCoordXmin;
                        verts[addIndex++].Y = rectY;

                        //b3
                        verts[addIndex].X = axisCoordXmax;
                        verts[addIndex++].Y = rectY2;
                        //a2
                        verts[addIndex].X = axisCoordXmin;
                        verts[addIndex++].Y = rectY2;
                    }
                }
            }
            if (lenY > 0)
            {
                if (lenY != totalAreas * 2)
                {
                    Array.Resize(ref chartY, lenY);
                    Array.Resize(ref pixelsY, lenY);
                }
                // Y values are converted with the swap bounds rather than the view range used for
                // X.
                ycoords = series.m_axisY.GetPixelsForValuesBetween(chartY, swapStart: beginSwap, swapEnd: endSwap);
                for (int i = 0; i < lenY; i += 2)
                {
                    int imargin = pixelsY[i];
                    float axisCoordYmin, axisCoordYmax;
                    // Same ordering as for X, so a reversed Y mapping still yields min below max
                    // in pixels.
                    if (ycoords[i] < ycoords[i + 1])
                    {
                        axisCoordYmin = ycoords[i] - imargin;
                        axisCoordYmax = ycoords[i + 1] + imargin;
                    }
                    else
                    {
                        axisCoordYmin = ycoords[i + 1] - imargin;
                        axisCoordYmax = ycoords[i] + imargin;
                    }
                    ImitateSharpStartAndEndOnExcetionValueRange(ref axisCoordYmin, ref axisCoordYmax);
                    if (axisCoordYmax > axisCoordYmin)
                    {
                        //b1
                        verts[addIndex].X = rectX;
                        // Same two-triangle layout, here spanning rectX to rectX2 horizontally
                        // between the two Y pixel positions.
                        verts[addIndex++].Y = axisCoordYmin;
                        //b2
                        verts[addIndex].X = rectX2;
                        verts[addIndex++].Y = axisCoordYmin;
                        //b3
                        verts[addIndex].X = rectX2;
                        verts[addIndex++].Y = axisCoordYmax;
                        //a1
                        verts[addIndex].X = rectX;
                        verts[addIndex++].Y = axisCoordYmin;

                        //b3
                        verts[addIndex].X = rectX2;
                        verts[addIndex++].Y = axisCoordYmax;
                        //a2
                        verts[addIndex].X = rectX;
                        verts[addIndex++].Y = axisCoordYmax;
                    }
                }
            }
            // Length is zero only when no area was collected in either direction.
            if (verts.Length == 0)
            {
                return null;
            }
            Arction.RenderingEngine.DrawData clipArea = null;
            // The rendering engine builds clipArea from the vertex list, and that object is what
            // the caller receives.
            m_rd.MakeTriangleDrawData(ref clipArea, verts, -1, true);
            return clipArea;
        }

        /// <summary>
        /// Pixel values are float, so when value range is too big we should change max value a little (and min value too).
        /// Big value could be <see cref="Arction.WinForms.Charting.Axes.Axis.Minimum"/> or <see cref="Arction.WinForms.Charting.Axes.Axis.Maximum"/>
        /// or value could be a user given pixel value.
        /// </summary>
        private void ImitateSharpStartAndEndOnExcetionValueRange(ref float p0, ref float p1)
        {
            // Each coordinate is clamped on its own into
            // MIN_COORDINATE_ON_CLIP..MAX_COORDINATE_ON_CLIP; the order of the pair is not
            // changed, and two values beyond the same bound end up equal.
            if(p0 < MIN_COORDINATE_ON_CLIP)
            {
                p0 = MIN_COORDINATE_ON_CLIP;
            }
            if(p0 > MAX_COORDINATE_ON_CLIP)
            {
                p0 = MAX_COORDINATE_ON_CLIP;
            }
            if (p1 < MIN_COORDINATE_ON_CLIP)
            {
                p1 = MIN_COORDINATE_ON_CLIP;
            }
            if (p1 > MAX_COORDINATE_ON_CLIP)
            {
                p1 = MAX_COORDINATE_ON_CLIP;
            }
        }

        #endregion
    }
}
