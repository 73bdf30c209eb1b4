/*
 * Holds a grid of intensity values that spans a rectangular X/Y range and draws it in one of two
 * ways. Outside pixel rendering the base class builds an interpolated mesh from grid points, and
 * CalculateRanges gives those points evenly spaced X/Y coordinates. In pixel rendering the grid
 * becomes one texture, one 32-bit texel per cell, stretched over the range. FillDrawData picks the
 * path for each level of detail, fills the texture from colors, palette levels or a tone color,
 * uploads it and records the screen rectangle the series covers. GetNearestDataPoint turns a
 * cursor position into a cell index and offset, which UpdateMouseValue uses to read the value and
 * color under the cursor.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.Serialization;
using Arction.WinForms.Charting.Drawing;
using Arction.WinForms.Charting.SeriesXY;
using Arction.WinForms.Charting.Axes;
using Arction.WinForms.Charting.Views.ViewXY;
using Arction.WinForms.Charting.Annotations;
using Arction.WinForms.Charting.LegendBoxes;
using Arction.WinForms.Charting.Tools;
using Arction.WinForms.Charting.DataCursor;
using Arction.RenderingDefinitions;
using Arction.RenderingEngine;
using System.Linq;
using System.Threading.Tasks;

namespace Arction.WinForms.Charting.SeriesXY
{
    /// <summary>
    /// Intensity grid series.
    /// </summary>
    [Serializable]
    [Description("Intensity grid series.")]
    public class IntensityGridSeries : IntensitySeriesBase, IDataCursor<PointDouble2D>
    {
        #region Constructors

        /// <summary>
        /// IntensityGridSeries constructor
        /// </summary>
        public IntensityGridSeries()
        {
            // Owner and axes are left unset here, so only the shared construction and title setup
            // run.
            Construct();
        }

        /// <summary>
        /// IntensityGridSeries constructor
        /// </summary>
        /// <param name="owner">Owner view.</param>
        /// <param name="axisX">X Axis</param>
        /// <param name="axisY">Y Axis</param>
        public IntensityGridSeries(ViewXY owner, AxisX axisX, AxisY axisY) :
            base(owner)
        {
            // These axis links are read by the pixel texture placement, the update region and the
            // cursor lookup, all of which return early while either link is null.
            m_yAxisLink = axisY;
            m_xAxisLink = axisX;

            Initialize(owner);

            Construct();
        }

        #endregion

        #region Public members

        /// <summary>
        ///  Construct.
        /// </summary>
        protected override void Construct()
        {
            base.Construct();

            // Assigned after base.Construct, so this title text wins over anything the base sets.
            m_title.m_strTitleText = LocalizedStrings.IntensityGridSeries;
        }

        /// <summary>
        /// Resets data and Draw Data's
        /// </summary>
        internal override void FreeDrawData(bool forceFreeAll = false)
        {
            // Besides the base cleanup, a forced free releases the textured draw data of both
            // detail levels and forgets the texture handle.
            if (forceFreeAll)
            {
                DrawData.DisposeAndNull(ref m_drawDataTextured);
                DrawData.DisposeAndNull(ref m_drawDataTexturedEle);
                if (m_drawDataAreaSerieVertexBufferTextured != null) m_drawDataAreaSerieVertexBufferTextured.Dispose();
                if (m_drawDataAreaSerieVertexBufferTextured != null) m_drawDataAreaSerieVertexBufferTextured.Dispose();
                if (m_drawDataAreaSerieVertexBufferTexturedEle != null) m_drawDataAreaSerieVertexBufferTexturedEle.Dispose();
                // A negative handle means no texture, and FillDrawDataPixelRendering rebuilds the
                // texture bytes whenever it sees one.
                m_texture = -1;
            }
            base.FreeDrawData(forceFreeAll);
        }

        /// <summary>
        /// Non-serialized fields are not restored by deserialization, so the update region list is
        /// recreated here; CalculateUpdateRegion returns early while the list is null.
        /// </summary>
        [OnDeserialized]
        protected void OnDeserialized(StreamingContext context)
        {
            m_updateRegions = new List<RectangleRD>();
        }
        #endregion

        #region Public and internal members

        /// <summary>
        /// Sets X/Y range minimum and maximum values.
        /// </summary>
        /// <param name="minX">Minimum X</param>
        /// <param name="maxX">Maximum X</param>
        /// <param name="minY">Minimum Y</param>
        /// <param name="maxY">Maximum Y</param>
        public void SetRangesXY(
            double minX,
            double maxX,
            double minY,
            double maxY)
        {
            // Swaps reversed bounds so the stored minimum never exceeds the maximum; for example,
            // SetRangesXY(10, 0, 5, -5) stores X 0..10 and Y -5..5.
            if (minX > maxX)
            {
                double max = maxX;
                maxX = minX;
                minX = max;
            }

            m_dXMin = minX;
            m_dXMax = maxX;

            if (minY > maxY)
            {
                double max = maxY;
                maxY = minY;
                minY = max;
            }

            m_dYMin = minY;
            m_dYMax = maxY;

            // Only the mesh path reads per-point X/Y; pixel rendering places the texture from the
            // range bounds directly, so recalculation is skipped in that mode.
            if (!m_bPixelRendering)
                CalculateRanges();

            OnSeriesChanged(this, this, SeriesModifiedNotifyEvents.DataChanged);
        }

        /// <summary>
        /// The X/Y extremes are the stored range, not scanned from points; only the value extremes
        /// are found by visiting every cell of m_data. With m_data null it returns false with both
        /// value extremes at 0, even when array data is set.
        /// </summary>
        public override bool GetMinimumsAndMaximums(out double minX, out double maxX, out double minY, out double maxY, out double minValue, out double maxValue)
        {
            minX = this.m_dXMin;
            maxX = this.m_dXMax;
            minY = this.m_dYMin;
            maxY = this.m_dYMax;
            minValue = 0;
            maxValue = 0;

            if (m_data == null)
                return false;

            int iSizeX = m_data.GetLength(0);
            int iSizeY = m_data.GetLength(1);
            // Seeded at opposite extremes so the first cell replaces both; for a grid with a zero
            // dimension no cell is visited and these seeds are returned with true.
            minValue = double.MaxValue;
            maxValue = double.MinValue;

            for (int j = 0; j < iSizeX; j++)
                for (int i = 0; i < iSizeY; i++)
                {
                    var value = m_data[j, i];

                    if (value.Value > maxValue)
                        maxValue = value.Value;
                    if (value.Value < minValue)
                        minValue = value.Value;
                }
            return true;
        }

        /// <summary>
        /// FillDrawData.
        /// </summary>
        internal override void FillDrawData(double minX, double maxX, int iLOD, float fWidth, float fHeight)
        {
            // Pixel rendering builds its own textured draw data; the mesh path instead drops this
            // level's textured draw data and lets the base build the mesh.
            if (m_bPixelRendering)
            {
                FillDrawDataPixelRendering(minX, maxX, iLOD, fWidth, fHeight);
            }
            else
            {
                // Forgetting the handle in mesh mode means a later switch back to pixel rendering
                // rebuilds the texture from scratch.
                m_texture = -1;
                if (iLOD == 0)
                    DrawData.DisposeAndNull(ref m_drawDataTextured);
                else
                    DrawData.DisposeAndNull(ref m_drawDataTexturedEle);
                // m_pixelRenderingDirty is set by the PixelRendering setter; range changes made
                // while in pixel mode skipped CalculateRanges, so the grid point coordinates are
                // refreshed before the base builds the mesh.
                if (m_pixelRenderingDirty)
                    this.CalculateRanges();

                base.FillDrawData(minX, maxX, iLOD, fWidth, fHeight);
            }

            // The screen rectangle is recorded in both modes, and only then is the mode-change
            // flag cleared.
            CalculateUpdateRegion(fWidth, fHeight, minX, maxX, iLOD);
            m_pixelRenderingDirty = false;
        }

        /// <summary>
        /// Dispose.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // The draw data objects are disposed only on an explicit dispose, but the references
            // are cleared and the handle reset in both cases.
            if (disposing)
            {
                DrawData.DisposeAndNull(ref m_drawDataTextured);
                DrawData.DisposeAndNull(ref m_drawDataTexturedEle);
            }
            m_drawDataTextured = null;
            m_drawDataTexturedEle = null;
            m_texture = -1;
            base.Dispose(disposing);
        }
        /// <summary>
        /// Rebuilds the texture bytes only when m_textureDirty is set or no handle exists;
        /// otherwise it reuses m_texture and only recomputes the on-screen quad. It needs at least
        /// one data source and a chart with a render device and XY view.
        /// </summary>
        internal void FillDrawDataPixelRendering(double minX, double maxX, int iLOD, float fWidth, float fHeight)
        {
            if (m_data == null && m_arrayOfDataArrays == null && m_arrayOfColorArrays == null)
                return;
            if (m_chart == null || m_chart.m_rd == null || m_chart.m_viewXY == null)
                return;

            int texture = m_texture;
            bool vertical = m_bVertical;
            int updatedTexture = texture;

            if (m_textureDirty || texture < 0)
            {
                m_textureDirty = false;

                // Four bytes per cell hold one 32-bit int each; a 300 by 200 grid needs 240000
                // bytes. The buffer is kept across calls and reallocated only when the size
                // changes.
                int sizeX = m_iSizeX;
                int sizeY = m_iSizeY;
                var size = 4 * sizeY * sizeX;
                if (this.m_textureBytes == null || this.m_textureBytes.Length!=size)
                    this.m_textureBytes = new byte[size];

                unsafe
                {
                    if (m_fillStyle == IntensityFillStyle.FromSurfacePoints)
                    {
                        if (m_arrayOfColorArrays != null)
                        {
                            // Here each color array is one X column of sizeY entries, copied as a
                            // contiguous run starting at byte 4*sizeY*i, so with sizeY 200 column
                            // 3 starts at byte 2400. The column-major layout is flagged as
                            // vertical, which swaps width and height at upload.
                            if (m_dataOrder == IntensityGridValuesDataOrder.ColumnsRows)
                            {
                                Parallel.For(0, sizeX, Lib.m_parallelOptions, i =>
                                {
                                    // Each parallel iteration pins the buffer itself and writes a
                                    // byte range no other iteration touches.
                                    fixed (byte* textureDataPointer = m_textureBytes)
                                    {
                                        System.Runtime.InteropServices.Marshal.Copy(m_arrayOfColorArrays[i], 0, (IntPtr)(textureDataPointer + (4 * sizeY * i)), sizeY);
                                    }
                                });
                                vertical = true;
                            }
                            else
                            {
                                // Here each color array is one row of sizeX entries, placed at
                                // byte 4*sizeX*i, which gives a row-major texture sizeX wide.
                                Parallel.For(0, sizeY, Lib.m_parallelOptions, i =>
                                {
                                    fixed (byte* textureDataPointer = m_textureBytes)
                                    {
                                        System.Runtime.InteropServices.Marshal.Copy(m_arrayOfColorArrays[i], 0, (IntPtr)(textureDataPointer + (4 * sizeX * i)), sizeX);
                                    }
                                });
                                vertical = false;
                            }
                        }
                        else
                        {
                            // Colors from m_data are written as ARGB ints at 4*(j*sizeX+i), which
                            // is row-major by Y; the loop runs in parallel over columns, and each
                            // column owns its own offsets.
                            Parallel.For(0, sizeX, Lib.m_parallelOptions, i =>
                            {
                            fixed (byte* textureDataPointer = m_textureBytes)
                            {
                                for (var j = 0; j < sizeY; j++)
                                {
                                    // Example: with sizeX 10, cell (i 2, j 3) lands at byte
                                    // 4*(30+2) = 128.
                                    var offset = 4 * (j * sizeX + i);
                                    *(int*)(textureDataPointer + offset) = this.m_data[i, j].Color.ToColorRD().ToArgb();
                                }
                            }
                            });
                            vertical = false;
                        }
                    }
                    else if (m_fillStyle == IntensityFillStyle.Paletted && m_palette.m_steps.Count > 0)
                    {
                        m_minValue = (float)m_palette.m_steps[0].m_dMaxValue;
                        m_maxValue = (float)m_palette.m_steps[m_palette.m_steps.Count - 1].m_dMaxValue;

                        // The levels run 0..16777215 and are written as whole ints into the
                        // texels.
                        const float numberOfValues = 256 * 256 * 256 - 1; // full value range is 24 bits
                        WriteDataFromPalette(m_textureBytes, m_minValue, m_maxValue, numberOfValues, sizeX, sizeY);
                    }
                    else if (m_fillStyle == IntensityFillStyle.Toned)
                    {
                        // Toned mode writes the same tone color into every texel, stepping four
                        // bytes at a time over the whole buffer.
                        fixed (byte* textureDataPointer = m_textureBytes)
                        {
                            int toneColor = m_toneColor.ToArgb();
                            for (var i = 0; i < size; i += 4)
                            {
                                var offset = i;
                                *(int*)(textureDataPointer + offset) = toneColor;
                            }
                        }
                    }
                }
                
                // Level 0 uses m_drawDataTextured and every other level m_drawDataTexturedEle; the
                // vertical flag swaps the dimensions to match a column-major layout.
                if (iLOD == 0)
                {
                    if (vertical)
                        m_chart.m_rd.UpdateIntensityGridPixelTexture(m_drawDataTextured, out updatedTexture, m_iSizeY, m_iSizeX);
                    else
                        m_chart.m_rd.UpdateIntensityGridPixelTexture(m_drawDataTextured, out updatedTexture, m_iSizeX, m_iSizeY);
                } else
                {
                    if (vertical)
                        m_chart.m_rd.UpdateIntensityGridPixelTexture(m_drawDataTexturedEle, out updatedTexture, m_iSizeY, m_iSizeX);
                    else
                        m_chart.m_rd.UpdateIntensityGridPixelTexture(m_drawDataTexturedEle, out updatedTexture, m_iSizeX, m_iSizeY);
                }

                // A non-negative handle from the update means the existing texture is kept and
                // only its bytes replaced; otherwise a new texture is created from the same bytes.
                if (0 <= updatedTexture)
                {
                    if (vertical)
                        m_chart.m_rd.SetTextureBytes(updatedTexture, m_textureBytes, m_iSizeY, m_iSizeX);
                    else
                        m_chart.m_rd.SetTextureBytes(updatedTexture, m_textureBytes, m_iSizeX, m_iSizeY);
                    texture = updatedTexture;
                }
                else
                {
                    // create new textureId
                    if (vertical)
                        texture = m_chart.m_rd.CreateTexture(m_textureBytes, m_iSizeY, m_iSizeX);
                    else
                        texture = m_chart.m_rd.CreateTexture(m_textureBytes, m_iSizeX, m_iSizeY);
                }
                // Stored so later fills with a clean texture skip the byte rebuild and keep the
                // same orientation.
                m_texture = texture;
                m_bVertical = vertical;
            }

            // The quad is placed only after the X axis has rendered at least once, because its
            // last value range and mapping info supply the pixel mapping.
            if (m_xAxisLink != null && m_yAxisLink != null &&
                m_xAxisLink.m_LastValueRange != null && m_xAxisLink.m_LastRenderingMappingInfo != null)
            {
                // Edges are rounded to the nearest pixel with floor(v + 0.5), so 12.4 becomes 12
                // and 12.5 becomes 13.
                float min2 = (float)Math.Floor(m_xAxisLink.mapValueToViewPos(minX, m_xAxisLink.m_LastRenderingMappingInfo.m_fMappingMinEnd
                    , m_xAxisLink.m_LastRenderingMappingInfo.m_fMappingMaxEnd, m_dXMin, m_xAxisLink.m_LastValueRange.m_MaxValue
                    , m_xAxisLink.m_LastRenderingMappingInfo.m_rect.Width, m_xAxisLink.m_LastRenderingMappingInfo.m_rect.Left
                    , m_xAxisLink.m_LastRenderingMappingInfo.m_rect.Right) + 0.5);

                float max3 = (float)Math.Floor(m_xAxisLink.mapValueToViewPos(minX, m_xAxisLink.m_LastRenderingMappingInfo.m_fMappingMinEnd
                    , m_xAxisLink.m_LastRenderingMappingInfo.m_fMappingMaxEnd, m_dXMax, m_xAxisLink.m_LastValueRange.m_MaxValue
                    , m_xAxisLink.m_LastRenderingMappingInfo.m_rect.Width, m_xAxisLink.m_LastRenderingMappingInfo.m_rect.Left
                    , m_xAxisLink.m_LastRenderingMappingInfo.m_rect.Right) + 0.5);

                // The Y edges use the Y axis' current mapping and the same rounding.
                float bottom = (float)Math.Floor(m_yAxisLink.getViewPosByValue(m_dYMin) + 0.5f);
                float num5 = (float)Math.Floor(m_yAxisLink.getViewPosByValue(m_dYMax) + 0.5f);
                // One screen pixel is added to whichever edge has the larger screen coordinate,
                // the right edge and the bottom edge, so the quad also covers the last pixel row
                // and column; axis reversal decides which range end that is.
                if (m_xAxisLink.m_bReversed)
                    min2 += LightningChart.m_fOneScreenPixel;
                else
                    max3 += LightningChart.m_fOneScreenPixel;

                if (m_yAxisLink.m_bReversed)
                    num5 += LightningChart.m_fOneScreenPixel;
                else
                    bottom += LightningChart.m_fOneScreenPixel;

                // The quad combines the texture handle, the four edges, both reversal flags and
                // the layout orientation, written into the draw data of this detail level.
                if (iLOD == 0)
                    m_chart.m_rd.MakeRectangleTextureDrawData(ref m_drawDataTextured, texture, min2, max3, bottom, num5, m_xAxisLink.m_bReversed, m_yAxisLink.m_bReversed, vertical);
                else
                    m_chart.m_rd.MakeRectangleTextureDrawData(ref m_drawDataTexturedEle, texture, min2, max3, bottom, num5, m_xAxisLink.m_bReversed, m_yAxisLink.m_bReversed, vertical);
            }

            if (texture >= 0 && updatedTexture < 0)
                GetRenderDevice().DisposeTexture(texture);

            // Clears this level's flag, which the RangeMaxX setter raises, once its rectangle data
            // has been rebuilt.
            m_newAreaSerieRectDataAdded[iLOD] = false;
        }

        /// <summary>
        /// Writes each cell as an int level: values at or above maxValue get the top level, values
        /// at or below minValue get 0, and values between get (value - minValue) * step, where step
        /// = levels / span. For example, span 0..100 with 16777215 levels gives a step of about
        /// 167772.15, so 50 maps to about 8388607.
        /// </summary>
        private unsafe void WriteDataFromPalette(byte[] bytes, float minValue, float maxValue, float bytesPerValue, int sizeX, int sizeY)
        {
            if (m_chart == null)
                return;

            float oneFValueStep = bytesPerValue / (maxValue - minValue);
            
            if (m_arrayOfDataArrays != null)
            {
                // The top level is span times step, which equals the level count up to float
                // rounding, and it is capped at that count.
                int maxIntValue = (int)((maxValue - minValue) * oneFValueStep);
                if (bytesPerValue < maxIntValue)
                    maxIntValue = (int)bytesPerValue;

                // In column order, array i is X column i. Its sizeY values go to 4*(j*sizeX+i), so
                // the texture stays row-major by Y.
                void WriteColumn(int i)
                {
                    fixed (byte* textureDataPointer = bytes)
                    fixed (double* firstDataValue = m_arrayOfDataArrays[i])
                    {
                        double* dataValuePointer = firstDataValue;
                        for (var j = 0; j < sizeY; j++)
                        {
                            float value = (float)*dataValuePointer++;
                            var offset = 4 * (j * sizeX + i);
                            if (maxValue <= value)
                            {
                                *(int*)(textureDataPointer + offset) = maxIntValue;
                            }
                            else if (value <= minValue)
                            {
                                *(int*)(textureDataPointer + offset) = 0;
                            }
                            else
                            {
                                value -= minValue;
                                value *= oneFValueStep;

                                if (bytesPerValue < value)
                                    value = bytesPerValue;
                                *(int*)(textureDataPointer + offset) = (int)value;
                            }
                        }
                    }
                }

                // In row order, array i is row Y = i. Its sizeX values are written contiguously
                // from byte 4*i*sizeX.
                void WriteRow(int i)
                {
                    fixed (byte* textureDataPointer = bytes)
                    {
                        int rowOffset = 4 * i * sizeX;
                        fixed (double* firstDataValue = m_arrayOfDataArrays[i])
                        {
                            double* dataValuePointer = firstDataValue;
                            for (var j = 0; j < sizeX; j++)
                            {
                                float value = (float)*dataValuePointer++;
                                var offset = rowOffset + 4 * j;
                                if (maxValue <= value)
                                {
                                    *(int*)(textureDataPointer + offset) = maxIntValue;
                                }
                                else if (value <= minValue)
                                {
                                    *(int*)(textureDataPointer + offset) = 0;
                                }
                                else
                                {
                                    value -= minValue;
                                    value *= oneFValueStep;

                                    if (bytesPerValue < value)
                                        value = bytesPerValue;
                                    *(int*)(textureDataPointer + offset) = (int)value;
                                }
                            }
                        }
                    }
                }

                // The work runs in parallel over the outer arrays, and each iteration writes only
                // the texels of its own column or row.
                if(m_dataOrder == IntensityGridValuesDataOrder.ColumnsRows)
                    Parallel.For(0, sizeX, Lib.m_parallelOptions, i => WriteColumn(i));
                else
                    Parallel.For(0, sizeY, Lib.m_parallelOptions, i => WriteRow(i));
            }
            else 
            {
                // With m_data the value is first clamped into the span and then scaled, which
                // gives the same 0 and top-level results as the array paths at the ends.
                Parallel.For(0, sizeX, Lib.m_parallelOptions, i =>
                {
                    fixed (byte* textureDataPointer = bytes)
                    {
                        for (var j = 0; j < sizeY; j++)
                        {
                            float value = (float)this.m_data[i, j].Value;
                            var offset = 4 * (j * sizeX + i);
                            if (value > maxValue)
                            {
                                value = maxValue;
                            }
                            else if (value < minValue)
                            {
                                value = minValue;
                            }

                            float scaledValue = (value - minValue) * oneFValueStep;
                            if (scaledValue > bytesPerValue)
                                scaledValue = bytesPerValue;
                            *(int*)(textureDataPointer + offset) = (int)scaledValue;
                        }
                    }
                });
            }
        }

        /// <summary>
        /// Spreads grid points evenly over the range: column j gets X = min + j*(max - min)/(sizeX
        /// - 1), so the first point sits at the minimum and the last at the maximum. For 0..100
        /// with 5 columns the X values are 0, 25, 50, 75 and 100. A single column or row sits at
        /// the minimum, and only m_data is touched.
        /// </summary>
        internal void CalculateRanges()
        {
            int iSizeX = 0;
            int iSizeY = 0;

            if (m_data != null)
            {
                iSizeX = m_data.GetLength(0);
                iSizeY = m_data.GetLength(1);

                for (int i = 0; i < iSizeY; i++)
                {
                    for (int j = 0; j < iSizeX; j++)
                    {
                        if (iSizeX > 1)
                            m_data[j, i].X = m_dXMin + j * (m_dXMax - m_dXMin) / (iSizeX - 1);
                        else
                            m_data[j, i].X = m_dXMin;

                        if (iSizeY > 1)
                            m_data[j, i].Y = m_dYMin + i * (m_dYMax - m_dYMin) / (iSizeY - 1);
                        else
                            m_data[j, i].Y = m_dYMin;
                    }
                }
            }
        }

        /// <summary>
        /// Converts the two range corners to view coordinates and takes the smaller and larger of
        /// each axis, so reversed axes still yield a rectangle with non-negative width and height.
        /// </summary>
        private void CalculateUpdateRegion(float viewWidth, float viewHeight, double minX, double maxX, int iLOD)
        {
            if (m_chart == null || m_chart.m_viewXY == null || m_xAxisLink == null || m_yAxisLink == null)
                return;

            var ptBegin = this.m_chart.m_viewXY.GetPointAtWorldCoordinatesInViewRectangle(m_dXMin, m_dYMin, viewWidth, viewHeight, m_xAxisLink, m_yAxisLink);
            var ptEnd = this.m_chart.m_viewXY.GetPointAtWorldCoordinatesInViewRectangle(m_dXMax, m_dYMax, viewWidth, viewHeight, m_xAxisLink, m_yAxisLink);

            float left = ptBegin.X;
            if (ptEnd.X < left)
                left = ptEnd.X;
            float top;
            float right = ptBegin.X;
            if (ptEnd.X > right)
                right = ptEnd.X;
            top = ptBegin.Y;
            if (ptEnd.Y < top)
                top = ptEnd.Y;
            float bottom = ptBegin.Y;
            if (ptEnd.Y > bottom)
                bottom = ptEnd.Y;

            var updateRegion = new RectangleRD(left, top, right - left, bottom - top);

            // Level 0 keeps one rectangle per X-axis cache index, appending when the list has no
            // slot for that index yet and overwriting otherwise; the other level keeps a single
            // rectangle in m_updateRegionEle.
            if (iLOD == 0)
            {
                if (m_updateRegions == null)
                    return;

                var regions = m_updateRegions;
                if (regions.Count < m_xAxisLink.m_LastIndexInsideCache + 1)
                    regions.Add(updateRegion);
                else
                    regions[m_xAxisLink.m_LastIndexInsideCache] = updateRegion;
            }
            else
                m_updateRegionEle = updateRegion;
        }

        /// <summary>
        /// Reads the cell index and in-cell offsets left by GetNearestDataPoint; a negative index
        /// means no cell was found, and the previous value and color are kept.
        /// </summary>
        private void UpdateMouseValue()
        {
            if (mouseValuesPixelIndexX < 0 || mouseValuesPixelIndexY < 0)
                return;

            // Pixel rendering shows each cell as a flat block, so its stored value or color is
            // read without interpolation.
            if (m_bPixelRendering)
            {
                var i = mouseValuesPixelIndexX;
                var j = mouseValuesPixelIndexY;

                // Row-ordered arrays are indexed by row first, so the indices swap to let i select
                // the outer array.
                if (this.m_dataOrder == IntensityGridValuesDataOrder.RowsColumns)
                {
                    // reverse
                    i = mouseValuesPixelIndexY;
                    j = mouseValuesPixelIndexX;
                }

                // Array data takes precedence over m_data, and color-only arrays are the last
                // choice; with array data, FromSurfacePoints reads only a color and the other
                // styles read only a value.
                if (m_arrayOfDataArrays != null)
                {
                    if (m_fillStyle == IntensityFillStyle.FromSurfacePoints)
                    {
                        if (m_arrayOfColorArrays != null)
                        {
                            mouseValueColor = (ColorRD)m_arrayOfColorArrays[i][j];
                        }
                    }
                    else
                    {
                        mouseValueValue = m_arrayOfDataArrays[i][j];
                    }
                }
                else if (m_data != null)
                {
                    mouseValueValue = m_data[i, j].Value;
                    mouseValueColor = (ColorRD)m_data[i, j].Color;
                }
                else if (m_arrayOfColorArrays != null)
                {
                    mouseValueColor = (ColorRD)m_arrayOfColorArrays[i][j];
                }
            }
            else
            {
                // In mesh mode the cell's corner indices are x1/x2 and y1/y2, where y1 is the row
                // above the found index; a reversed axis swaps that pair and mirrors the fraction
                // to 1 - t.
                var x1 = mouseValuesPixelIndexX;
                var y1 = mouseValuesPixelIndexY + 1;
                var x2 = mouseValuesPixelIndexX + 1;
                var y2 = mouseValuesPixelIndexY;

                float dx = mouse_dx;
                float dy = mouse_dy;
                // The in-cell offset in pixels is the stored fraction times the cell size, so a
                // 10-pixel cell with fraction 0.3 gives 3.
                float d1to2x = mouse_dx * mouse_vectorTo1PointX;
                float d1to2y = mouse_dy * mouse_vectorTo1PointY;

                // When exactly one axis is reversed, the cell's diagonal appears mirrored on
                // screen, so the triangle split and weight formulas take the other branch.
                bool isReversed = m_xAxisLink.m_bReversed ^ m_yAxisLink.m_bReversed;

                if (m_xAxisLink.m_bReversed)
                {
                    x1 = mouseValuesPixelIndexX + 1;
                    x2 = mouseValuesPixelIndexX;
                    d1to2x = mouse_dx * (1f - mouse_vectorTo1PointX);
                }
                if (m_yAxisLink.m_bReversed)
                {
                    y1 = mouseValuesPixelIndexY;
                    y2 = mouseValuesPixelIndexY + 1;
                    d1to2y = mouse_dy * (1f - mouse_vectorTo1PointY);
                }

                // Corners past the last index are clamped; on a 50-column grid, index 49 gives x2
                // = 50, which becomes 49.
                if (m_iSizeX <= x1) x1 = m_iSizeX - 1;
                if (m_iSizeY <= y1) y1 = m_iSizeY - 1;
                if (m_iSizeX <= x2) x2 = m_iSizeX - 1;
                if (m_iSizeY <= y2) y2 = m_iSizeY - 1;

                int mindex1X = -1;
                int mindex1Y = -1;
                int mindex2X = -1;
                int mindex2Y = -1;
                int mindex3X = -1;
                int mindex3Y = -1;

                double area;
                double area1;
                double area2;
                double area3;

                // We need to define which of the two adjacent triangles that make up a cell the mouse points to
                if (isReversed)
                {
                    // area1 and area2 are signed sub-areas divided by the cell area dx*dy, and
                    // area3 is the remainder, so the three weights always sum to 1. When all three
                    // are non-negative the point lies in the first triangle; otherwise the weights
                    // are recomputed for the second triangle.
                    area = ((dy - 0f) * (dx - 0f));
                    area1 = ((dy - 0f) * (d1to2x - 0f)) / area;
                    area2 = ((0f - dy) * (d1to2x - 0f) + (dx - 0f) * (d1to2y - 0f)) / area;
                    area3 = (1d - area1 - area2);
                    if (0 <= area1 && 0 <= area2 && 0 <= area3)
                    {
                        // inside first triangle
                        mindex1X = x2;
                        mindex1Y = y1;
                        mindex2X = x1;
                        mindex2Y = y1;
                        mindex3X = x1;
                        mindex3Y = y2;
                    }
                    else
                    {
                        // inside second triangle
                        area = (dx - 0f) * (dy - 0f);
                        area1 = (dx - 0f) * (d1to2y - 0f) / area;
                        area2 = (0f - dy) * (d1to2x - dx) / area;
                        area3 = (1d - area1 - area2);

                        mindex1X = x2;
                        mindex1Y = y1;
                        mindex2X = x1;
                        mindex2Y = y2;
                        mindex3X = x2;
                        mindex3Y = y2;
                    }
                }
                else
                {
                    // Same test for the unmirrored diagonal: the first triangle uses corner
                    // (x1,y1) and both y2 corners, and the second uses the y1 corners and (x2,y2).
                    area = (dx * dy);
                    area1 = ((dx - 0f) * (d1to2y - 0f)) / area;
                    area2 = ((0f - dy) * (d1to2x - dx) + (0f - dx) * (d1to2y - 0f)) / area;
                    area3 = (1d - area1 - area2);
                    if (0 <= area1 && 0 <= area2 && 0 <= area3)
                    {
                        // inside first triangle
                        mindex1X = x1;
                        mindex1Y = y1;
                        mindex2X = x1;
                        mindex2Y = y2;
                        mindex3X = x2;
                        mindex3Y = y2;
                    }
                    else
                    {
                        // inside second triangle
                        area1 = ((dy - 0f) * (d1to2x - dx) + (dx - 0f) * (d1to2y - 0f)) / area;
                        area2 = (0f - dy) * (d1to2x - dx) / area;
                        area3 = (1d - area1 - area2);

                        mindex1X = x2;
                        mindex1Y = y1;
                        mindex2X = x1;
                        mindex2Y = y1;
                        mindex3X = x2;
                        mindex3Y = y2;
                    }
                }

                // The value is the weighted sum of the three corner values; weights 0.5, 0.3 and
                // 0.2 on values 10, 20 and 30 give 5 + 6 + 6 = 17.
                mouseValueValue = area1 * m_data[mindex1X, mindex1Y].Value +
                    area2 * m_data[mindex2X, mindex2Y].Value +
                     area3 * m_data[mindex3X, mindex3Y].Value;

                // The color is blended from the same three corners with the same weights.
                mouseValueColor = area1 * m_data[mindex1X, mindex1Y].Color.ToColorRD() +
                    area2 * m_data[mindex2X, mindex2Y].Color.ToColorRD() +
                    area3 * m_data[mindex3X, mindex3Y].Color.ToColorRD();
            }
        }
        #endregion

        #region IDataCursor<PointDouble2D> Member

        /// <summary>
        /// GetNearestDataPoint
        /// </summary>
        PointDouble2D IDataCursor<PointDouble2D>.GetNearestDataPoint(
            PointFloat pointInViewRectangle,
            DataCursor.DataCursor dataCursor,
            out PointFloat pointAtDataLocation,
            out float distance)
        {
            // These defaults, a NaN point and a distance of float.MaxValue, are what callers get
            // whenever the cursor misses the series; distance keeps that value on every path.
            distance = float.MaxValue;
            var topPt = new PointFloat(float.NaN, float.NaN);
            var empty = new PointDouble2D(double.NaN, double.NaN);
            pointAtDataLocation = topPt;

            // The mesh path reads grid point screen positions from pointsForDistanceCheck, so
            // without them there is nothing to measure.
            if (pointsForDistanceCheck == null && !m_bPixelRendering)
                return empty;

            // Figure out the clip area to use.
            ClipArea clipArea;
            if (GetClipAreaToUse(pointInViewRectangle, out clipArea))
                return empty;

            // A negative clip index means the cursor X lies in no clip area of the X axis.
            int clipIndex = m_xAxisLink.GetClipIndexByPosition(pointInViewRectangle.X);
            if (clipIndex < 0)
                return empty;

            AxisApiData xAxisApiData;
            if (!GetAxisApiData(pointInViewRectangle.X, clipIndex, out xAxisApiData))
                return empty;

            OffsetPoint(xAxisApiData, ref pointInViewRectangle);

            var bounds = xAxisApiData.m_rect;

            var xSteps = this.m_iSizeX;
            var ySteps = this.m_iSizeY;

            var reversedX = m_xAxisLink.m_bReversed;
            var reversedY = m_yAxisLink.m_bReversed;

            m_distanceCalculationEnabled = dataCursor.m_bSnapToNearestDataPoint == false;

            if (m_bPixelRendering)
            {
                // In pixel mode the range bounds are mapped to screen, and the lookup fails when
                // both edges lie on the same outside side of the bounds on either axis.
                float xMin = m_xAxisLink.getViewPosByValue(m_dXMin, false, xAxisApiData);
                float xMax = m_xAxisLink.getViewPosByValue(m_dXMax, false, xAxisApiData);

                float yMin = m_yAxisLink.getViewPosByValue(m_dYMin);
                float yMax = m_yAxisLink.getViewPosByValue(m_dYMax);

                // require that range overlaps visible area
                if (xMin <= bounds.X && xMax <= bounds.X || bounds.Right <= xMin && bounds.Right <= xMax)
                    return empty;
                if ((bounds.Bottom <= yMin && bounds.Bottom <= yMax) || (yMin <= bounds.Y && yMax <= bounds.Y))
                    return empty;

                // In the second clip area the range is shifted by the chart's clip pixel shift, in
                // the direction that the X reversal decides.
                if (clipIndex == 1)
                {
                    float pixelFix = m_chart.m_fClipPixelShift;
                    if (reversedX)
                    {
                        xMin += pixelFix;
                        xMax += pixelFix;
                    }
                    else
                    {
                        xMin -= pixelFix;
                        xMax -= pixelFix;
                    }
                }

                // With X reversed, xMin is the right edge. For xMin 400, xMax 100 and 30 columns
                // the cells are 10 px wide; a cursor at 355 gives 45*30/300 = 4.5, truncated to 4,
                // with the cell center at 400 - 40 - 5 = 355.
                if (reversedX)
                {
                    mouse_dx = (xMin - xMax) / m_iSizeX;
                    mouseValuesPixelIndexX = (int)(((xMin - pointInViewRectangle.X) * xSteps) / (xMin - xMax));
                    if (xSteps <= mouseValuesPixelIndexX) mouseValuesPixelIndexX = xSteps - 1;
                    if (mouseValuesPixelIndexX < 0) mouseValuesPixelIndexX = 0;
                    pointAtDataLocation.X = xMin - (mouse_dx * mouseValuesPixelIndexX) - (mouse_dx / 2);
                } else
                {
                    // Unreversed example: xMin 100, xMax 400 and 30 columns; a cursor at 255 gives
                    // 155*30/300 = 15.5, truncated to 15, with the center at 100 + 150 + 5 = 255.
                    mouse_dx = (xMax - xMin) / m_iSizeX;
                    mouseValuesPixelIndexX = (int)((pointInViewRectangle.X - xMin) * xSteps / (xMax - xMin));
                    if (xSteps <= mouseValuesPixelIndexX) mouseValuesPixelIndexX = xSteps - 1;
                    if (mouseValuesPixelIndexX < 0) mouseValuesPixelIndexX = 0;
                    pointAtDataLocation.X = xMin + (mouse_dx * mouseValuesPixelIndexX) + (mouse_dx / 2);
                }

                // The Y index counts cells from the screen edge where the Y minimum sits, which is
                // the top when Y is reversed and the bottom otherwise; the reported point is that
                // cell's center.
                if (reversedY)
                {
                    mouse_dy = (yMax - yMin) / m_iSizeY;
                    mouseValuesPixelIndexY = (int)((pointInViewRectangle.Y - yMin) * ySteps / (yMax - yMin));
                    if (ySteps <= mouseValuesPixelIndexY) mouseValuesPixelIndexY = ySteps - 1;
                    if (mouseValuesPixelIndexY < 0) mouseValuesPixelIndexY = 0;
                    pointAtDataLocation.Y = yMin + (mouse_dy * mouseValuesPixelIndexY) + (mouse_dy / 2);
                }
                else
                {
                    mouse_dy = (yMin - yMax) / m_iSizeY;
                    mouseValuesPixelIndexY = (int)((yMin - pointInViewRectangle.Y) * ySteps / (yMin - yMax));
                    if (ySteps <= mouseValuesPixelIndexY) mouseValuesPixelIndexY = ySteps - 1;
                    if (mouseValuesPixelIndexY < 0) mouseValuesPixelIndexY = 0;
                    pointAtDataLocation.Y = yMin - (mouse_dy * mouseValuesPixelIndexY) - (mouse_dy / 2);
                }

                if (mouseValuesPixelIndexX == xSteps)
                    pointAtDataLocation.X -= mouse_dx;

                if (mouseValuesPixelIndexY == ySteps)
                    pointAtDataLocation.Y += mouse_dy;

                if (dataCursor.m_bSnapToNearestDataPoint)
                {
                    double value;
                    // The cell center is converted back to axis values, with the X position
                    // truncated to a whole pixel for the X axis lookup.
                    m_xAxisLink.getValueByViewPos((int)pointAtDataLocation.X, out value, false);
                    empty.X = value;
                    m_yAxisLink.getValueByViewPos(pointAtDataLocation.Y, out value);
                    empty.Y = value;

                }
                else
                {
                    double value;

                    m_xAxisLink.getValueByViewPos((int)pointAtDataLocation.X, out value, false);
                    empty.X = value;

                    m_yAxisLink.getValueByViewPos(pointAtDataLocation.Y, out value);
                    empty.Y = value;
                }
            }
            else
            {
                // In mesh mode the screen extent comes from the first and last grid points. X is
                // read along the first row and Y along the first column, and reversal picks the
                // ends so that xMin and yMin are always the smaller screen coordinates.
                float xMin = reversedX ? pointsForDistanceCheck[xSteps - 1][0].X : pointsForDistanceCheck[0][0].X;
                float xMax = reversedX ? pointsForDistanceCheck[0][0].X : pointsForDistanceCheck[xSteps - 1][0].X;
                float yMin = reversedY ? pointsForDistanceCheck[0][0].Y : pointsForDistanceCheck[0][ySteps - 1].Y;
                float yMax = reversedY ? pointsForDistanceCheck[0][ySteps - 1].Y : pointsForDistanceCheck[0][0].Y;

                // Make sure that the mouse is inside the measurable part of the series.
                if (xMin <= bounds.X && xMax <= bounds.X || bounds.Right <= xMin && bounds.Right <= xMax)
                    return empty;
                if (bounds.Bottom <= yMin && bounds.Bottom <= yMax || yMin <= bounds.Y && yMax <= bounds.Y)
                    return empty;

                // Indices count the sizeX - 1 intervals between grid points; for 5 points across
                // 100..500 px a cursor at 330 gives 230*4/400 = 2.3, so index 2.
                mouseValuesPixelIndexX = (reversedX) ? (int)((xMax - pointInViewRectangle.X) * (xSteps - 1) / (xMax - xMin)) :
                    (int)((pointInViewRectangle.X - xMin) * (xSteps - 1) / (xMax - xMin));
                mouseValuesPixelIndexY = (reversedY) ? (int)((pointInViewRectangle.Y - yMin) * (ySteps - 1) / (yMax - yMin)) :
                    (int)((yMax - pointInViewRectangle.Y) * (ySteps - 1) / (yMax - yMin));
                if (mouseValuesPixelIndexX < 0) mouseValuesPixelIndexX = 0;
                if (mouseValuesPixelIndexY < 0) mouseValuesPixelIndexY = 0;
                if (xSteps <= mouseValuesPixelIndexX) mouseValuesPixelIndexX = xSteps - 1;
                if (ySteps <= mouseValuesPixelIndexY) mouseValuesPixelIndexY = ySteps - 1;

                mouse_dx = (xMax - xMin) / (m_iSizeX - 1);
                mouse_dy = (yMax - yMin) / (m_iSizeY - 1);

                double x;
                double y;
                // The grid point's screen position is converted to an axis value and back, so
                // pointAtDataLocation lands on the pixel the axis maps that point to.
                if (reversedX)
                    m_xAxisLink.getValueByViewPos((int)(xMax - (mouseValuesPixelIndexX * mouse_dx)), out x, false);
                else
                    m_xAxisLink.getValueByViewPos((int)((mouseValuesPixelIndexX * mouse_dx) + xMin), out x, false);

                if (reversedY)
                    m_yAxisLink.getValueByViewPos((mouseValuesPixelIndexY * mouse_dy) + yMin, out y);
                else
                    m_yAxisLink.getValueByViewPos((yMax - (mouseValuesPixelIndexY * mouse_dy)), out y);

                // calculate exact screen pixel where nearest pixel has been found
                pointAtDataLocation.X = m_xAxisLink.getViewPosByValue(x, false, null);
                pointAtDataLocation.Y = m_yAxisLink.getViewPosByValue(y);

                if (dataCursor.m_bSnapToNearestDataPoint)
                {
                    double valueAxis;
                    m_xAxisLink.getValueByViewPos((int)pointAtDataLocation.X, out valueAxis, false);
                    empty.X = valueAxis;
                    m_yAxisLink.getValueByViewPos(pointAtDataLocation.Y, out valueAxis);
                    empty.Y = valueAxis;
                }
                else
                {
                    // The in-interval fraction is (offset % interval) / interval; an offset of 230
                    // with a 100 px interval gives 0.3, which UpdateMouseValue turns back into
                    // pixels for the triangle weights.
                    if (reversedX)
                        mouse_vectorTo1PointX = (xMax - pointInViewRectangle.X) % mouse_dx / mouse_dx;
                    else
                        mouse_vectorTo1PointX = (pointInViewRectangle.X - xMin) % mouse_dx / mouse_dx;
                    if (reversedY)
                        mouse_vectorTo1PointY = (pointInViewRectangle.Y - yMin) % mouse_dy / mouse_dy;
                    else
                        mouse_vectorTo1PointY = (yMax - pointInViewRectangle.Y) % mouse_dy / mouse_dy;


                    // Without snapping, the cursor is clamped to the series' screen extent, so the
                    // reported position and axis values stay inside the grid.
                    var ptWorkingPosX = pointInViewRectangle.X;
                    var ptWorkingPosY = pointInViewRectangle.Y;

                    if (pointInViewRectangle.X < xMin)
                        ptWorkingPosX = xMin;
                    if (pointInViewRectangle.Y < yMin)
                        ptWorkingPosY = yMin;

                    if (xMax < pointInViewRectangle.X)
                        ptWorkingPosX = xMax;

                    if (yMax < pointInViewRectangle.Y)
                        ptWorkingPosY = yMax;

                    pointAtDataLocation.X = ptWorkingPosX;
                    pointAtDataLocation.Y = ptWorkingPosY;

                    m_xAxisLink.getValueByViewPos((int)pointAtDataLocation.X, out var l, false);
                    empty.X = l;
                    m_yAxisLink.getValueByViewPos(pointAtDataLocation.Y, out l);
                    empty.Y = l;
                }
            }

            // The value and color under the cursor are refreshed from the indices just computed,
            // whether or not the cursor snaps.
            UpdateMouseValue();
            return empty;
        }
        #endregion

        #region Properties
        /// <summary>
        /// Maximum X range value.
        /// </summary>
        [Description("Maximum X range value.")]
        [DefaultValue(typeof(double), "100")]
        public double RangeMaxX
        {
            get
            {
                return m_dXMax;
            }
            set
            {
                // Without data the bound is only stored, with no point recalculation and no change
                // event. Unlike SetRangesXY, nothing is swapped, so a max set below the min stays
                // as given.
                m_dXMax = value;

                if (m_data != null)
                {
                    if (!m_bPixelRendering)
                        this.CalculateRanges();

                    // This setter also flags both detail levels' rectangle data for a rebuild, and
                    // FillDrawDataPixelRendering clears those flags.
                    m_newAreaSerieRectDataAdded[0] = true;
                    m_newAreaSerieRectDataAdded[1] = true;
                    OnSeriesChanged(this, this, SeriesModifiedNotifyEvents.DataChanged);
                }
            }
        }

        /// <summary>
        /// Minimum X range value.
        /// </summary>
        [Description("Minimum X range value.")]
        [DefaultValue(typeof(double), "0")]
        public double RangeMinX
        {
            get
            {
                return m_dXMin;
            }
            set
            {
                // Same rule as RangeMaxX: points are recalculated and the change is raised only
                // once data exists.
                m_dXMin = value;

                if (m_data != null)
                {
                    if (!m_bPixelRendering)
                        this.CalculateRanges();

                    OnSeriesChanged(this, this, SeriesModifiedNotifyEvents.DataChanged);
                }
            }
        }

        /// <summary>
        /// Maximum Y range value.
        /// </summary>
        [Description("Maximum Y range value.")]
        [DefaultValue(typeof(double), "100")]
        public double RangeMaxY
        {
            get
            {
                return m_dYMax;
            }
            set
            {
                // Points are recalculated and the change is raised only once data exists.
                m_dYMax = value;

                if (m_data != null)
                {
                    if (!m_bPixelRendering)
                        this.CalculateRanges();

                    OnSeriesChanged(this, this, SeriesModifiedNotifyEvents.DataChanged);
                }
            }
        }

        /// <summary>
        /// Minimum Y range value.
        /// </summary>
        [Description("Minimum Y range value.")]
        [DefaultValue(typeof(double), "0")]
        public double RangeMinY
        {
            get
            {
                return m_dYMin;
            }
            set
            {
                // Points are recalculated and the change is raised only once data exists.
                m_dYMin = value;

                if (m_data != null)
                {
                    if (!m_bPixelRendering)
                        this.CalculateRanges();

                    OnSeriesChanged(this, this, SeriesModifiedNotifyEvents.DataChanged);
                }
            }
        }

        /// <summary>
        /// Render as non-interpolated bitmap, data point in the middle of each cell
        /// </summary>
        [Description("Render as non-interpolated bitmap, data point in the middle of each cell")]
        [DefaultValue(false)]
        public bool PixelRendering
        {
            get
            {
                return m_bPixelRendering;
            }
            set
            {
                // The texture is marked dirty only when the mode actually changes, while the
                // coordinate refresh flag is set on every assignment.
                m_textureDirty |= (value != m_bPixelRendering);
                m_bPixelRendering = value;
                m_pixelRenderingDirty = true;

                OnSeriesChanged(this, this, SeriesModifiedNotifyEvents.DataChanged);
            }
        }

        /// <summary>
        /// Default range 0..100, matching the DefaultValue attributes on the range properties.
        /// </summary>
        internal double m_dXMin;
        internal double m_dXMax = 100;

        internal double m_dYMin;
        internal double m_dYMax = 100;

        /// <summary>
        /// The mode itself is serialized, while the dirty flags and render objects below are not.
        /// </summary>
        internal bool m_bPixelRendering;

        [NonSerialized]
        internal bool m_pixelRenderingDirty;
        /// <summary>
        /// Level 0 screen rectangles indexed by the X axis' last cache index, filled by
        /// CalculateUpdateRegion.
        /// </summary>
        [NonSerialized]
        internal List<RectangleRD> m_updateRegions = new List<RectangleRD>();

        /// <summary>
        /// Textured quad draw data for level of detail 0; the Ele field serves every other level.
        /// </summary>
        [NonSerialized] internal DrawData m_drawDataTextured;
        [NonSerialized] internal DrawData m_drawDataTexturedEle;

        [NonSerialized] internal TexturedVertexBuffer m_drawDataAreaSerieVertexBufferTextured;
        [NonSerialized] internal TexturedVertexBuffer m_drawDataAreaSerieVertexBufferTexturedEle;

        /// <summary>
        /// Palette span taken from the first and last palette steps during the texture rebuild.
        /// </summary>
        [NonSerialized] internal float m_minValue;
        [NonSerialized] internal float m_maxValue;

        /// <summary>
        /// CPU copy of the texture, 4 bytes per cell, reused between rebuilds while the size stays
        /// the same.
        /// </summary>
        [NonSerialized] private byte[] m_textureBytes;
        /// <summary>
        /// Screen rectangle for the non-zero detail level.
        /// </summary>
        [NonSerialized] internal RectangleRD m_updateRegionEle;
        

        #endregion

        /// <summary>
        /// Sets the new data for the array of values.
        /// 
        /// Default data layout if Columns+Rows (X+Y).
        /// </summary>
        /// <param name="sizeX">X size of the data.</param>
        /// <param name="sizeY">Y size of the data.</param>
        public override void CreateNewDataArray(int sizeX, int sizeY)
        {
            // After the base call, mesh mode spreads the grid points evenly over the current
            // range.
            base.CreateNewDataArray(sizeX, sizeY);

            if (!this.m_bPixelRendering)
                this.CalculateRanges();
        }
    }
}
