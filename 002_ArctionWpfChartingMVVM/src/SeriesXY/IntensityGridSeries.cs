/*
 * Draws a rectangular grid of intensity values between four range corners, either as interpolated
 * data points or, with PixelRendering on, as a texture with one texel per cell. SetRangesXY and
 * the range dependency-property callbacks keep m_dXMin, m_dXMax, m_dYMin and m_dYMax in step with
 * the properties, recompute point coordinates in interpolated mode and flag the series for a
 * redraw. On each screen-coordinate pass, tyqkh either builds or reuses the pixel texture or
 * defers to the base interpolated path, then records the series' screen rectangle for the target
 * buffer. For the data cursor, GetNearestDataPoint finds the cell under the mouse and stores its
 * indices, size and in-cell fractions in shared fields. UpdateCursorValue then reads those fields
 * to pick or interpolate the value and color shown.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Runtime.InteropServices;
using Arction.RenderingEngine;
using Arction.RenderingDefinitions;
using Arction.Wpf.ChartingMVVM.Titles;
using Arction.Wpf.ChartingMVVM.Axes;
using Arction.Wpf.ChartingMVVM.Legend;
using Arction.Wpf.ChartingMVVM.DataCursor;
using Arction.Wpf.ChartingMVVM.SeriesXY;
using Arction.Wpf.ChartingMVVM.Views.ViewXY;

#pragma warning disable 1591

namespace Arction.Wpf.ChartingMVVM.SeriesXY
{
    /// <summary>
    /// Intensity grid series.
    /// </summary>
    [Serializable]
    [Description("Intensity grid series.")]
    public class IntensityGridSeries : IntensitySeriesBase, IDataCursor<PointDouble2D>
    {
        /// <summary>
        /// Set when PixelRendering changes; tyqkh then rebuilds data point coordinates before the
        /// base interpolated pass, and clears the flag after every pass in either mode.
        /// </summary>
        [NonSerialized]
        internal bool m_bCoordinatesDirty;
        /// <summary>
        /// Draw data for buffer index 0; any other buffer index uses m_drawDataSecondary. Both are
        /// rebuilt in tyqkh and released by FreeDrawData and Dispose.
        /// </summary>
        [NonSerialized]
        internal DrawData m_drawDataPrimary;
        [NonSerialized]
        internal DrawData m_drawDataSecondary;
        [NonSerialized]
        internal ryehh m_auxResource;
        [NonSerialized]
        internal ryehh m_auxResource2;
        /// <summary>
        /// Value range that Paletted pixel mode maps onto texel indices, taken from the max value
        /// of the first and last palette steps in UpdatePixelTexture.
        /// </summary>
        [NonSerialized]
        internal float m_fPaletteMin;
        [NonSerialized]
        internal float m_fPaletteMax;
        /// <summary>
        /// Staging buffer for the pixel texture, 4 bytes per cell, kept between passes and
        /// reallocated only when the cell count changes.
        /// </summary>
        [NonSerialized]
        private byte[] m_textureBytes;
        /// <summary>
        /// Screen rectangle computed by UpdateSeriesArea when the buffer index is not 0.
        /// </summary>
        [NonSerialized]
        internal RectangleRD m_secondaryArea;
        /// <summary>
        /// Range corners. Unlike the render caches above they are serialized. The max defaults of
        /// 100 and the implicit min defaults of 0 match the dependency property defaults registered
        /// at the end of the class.
        /// </summary>
        internal double m_dXMin;
        internal double m_dYMin;
        /// <summary>
        /// Mirror of PixelRendering, updated only by OnPixelRenderingChanged and read by every
        /// rendering and cursor path to choose texture or interpolated handling.
        /// </summary>
        internal bool m_bPixelRendering;
        /// <summary>
        /// One screen rectangle per X axis segment index for buffer 0. It is not serialized, so
        /// OnDeserialized recreates it.
        /// </summary>
        [NonSerialized]
        internal List <RectangleRD> m_seriesAreas = new List<RectangleRD>();
        internal double m_dXMax = 100d;
        internal double m_dYMax = 100d;

        /// <summary>
        /// Parameterless constructor, also used by CreateInstanceCore when WPF clones this
        /// Freezable; it sets no axes or owner.
        /// </summary>
        public IntensityGridSeries()
        {
            Construct();
        }

/// <summary>Initializes a new instance of the IntensityGridSeries class.</summary>
/// <param name="owner">The owner of the series.</param>
/// <param name="axisX">The X-axis to which series is bound to.</param>
/// <param name="axisY">The Y-axis to which series is bound to.</param>
public IntensityGridSeries(ViewXY owner, AxisX axisX, AxisY axisY) : base(owner)
        {
            // Stores the Y and X axes that the rest of this class reads as xmiar and xmiaq.
            xmiar = axisY;
            xmiaq = axisX;
            eyyjr(owner);
            Construct();
        }

        /// <summary>
        /// Adds the default title on top of base construction. SetCurrentValue puts the text into
        /// TextProperty without replacing any binding or local value source on it.
        /// </summary>
        protected override void Construct()
        {
            base.Construct();
            
            // default title
            m_title.m_strTitleText = ryehn.relyo(64629);
            m_title.SetCurrentValue(TitleBase.TextProperty, m_title.m_strTitleText);
        }

        /// <summary>
        /// Free graphics related resources.
        /// </summary>
        /// <param name="dispose">Also dispose graphics resources.</param>
        internal override void FreeDrawData(bool dispose=false)
        {
            // Graphics objects are released only when dispose is true. Resetting xmivl to -1 makes
            // UpdatePixelTexture treat the texture as missing and rebuild it on the next
            // pixel-mode pass.
            if (dispose)
            {
                DrawData.DisposeAndNull(ref m_drawDataPrimary);
                DrawData.DisposeAndNull(ref m_drawDataSecondary);
                if (m_auxResource != null)
                {
                    m_auxResource.Dispose();
                }
                if (m_auxResource != null)
                {
                    m_auxResource.Dispose();
                }
                if (m_auxResource2 != null)
                {
                    m_auxResource2.Dispose();
                }
                xmivl = -1;
            }
            base.FreeDrawData(dispose);
        }

        /// <summary>
        /// Binary deserialization runs neither constructors nor field initializers, so the
        /// non-serialized area list would otherwise stay null and UpdateSeriesArea would skip
        /// storing buffer 0 areas.
        /// </summary>
        [OnDeserialized()]
        protected void OnDeserialized(StreamingContext context)
        {
            m_seriesAreas = new List<RectangleRD>();
        }

        /// <summary>
        /// Sets all 4 corners of the data.
        /// Rest of the data points are interpolated from these.
        /// Note that you can use this method also to create a reversed grid,
        /// in case top left has minimum X and maximum Y and bottom right has
        /// maximum X and minimum Y.
        /// </summary>
        /// <param name="minX">Minimum X value of first column.</param>
        /// <param name="maxX">Maximum X value of last column.</param>
        /// <param name="minY">Minimum Y value of first row.</param>
        /// <param name="maxY">Maximum Y value of last row.</param>
        public void SetRangesXY(double minX, double maxX, double minY, double maxY)
        {
            // Each pair is put in ascending order before it is stored. For example,
            // SetRangesXY(100, 0, 50, 10) stores X 0..100 and Y 10..50.
            if (minX > maxX)
            {
                double tmp = maxX;
                maxX = minX;
                minX = tmp;
            }
            this.m_dXMin = minX;
            this.m_dXMax = maxX;
            if (minY > maxY)
            {
                double tmp = maxY;
                maxY = minY;
                minY = tmp;
            }
            this.m_dYMin = minY;
            this.m_dYMax = maxY;

            // The fields are already assigned, so the range callbacks fired by these calls find
            // equal values and return early instead of repeating the coordinate update.
            SetCurrentValue(RangeMinXProperty, m_dXMin);
            SetCurrentValue(RangeMaxXProperty, m_dXMax);
            SetCurrentValue(RangeMinYProperty, m_dYMin);
            SetCurrentValue(RangeMaxYProperty, m_dYMax);

            // Only interpolated mode stores X and Y on each data point. Pixel mode places the
            // texture from the range corners directly.
            if (!m_bPixelRendering)
            {
                UpdateDataPointCoordinates();
            }

            // Raises the same 32u notification that the range callbacks send through ckvgs.
            yspxn(this, this, 32u, "");
        }

        /// <summary>
        /// Returns minimum and maximum values.
        /// </summary>
        /// <returns>false if data array is empty</returns>
        public override bool GetMinimumsAndMaximums(out double minX, out double maxX, 
                                                    out double minY, out double maxY, out double minValue, out double maxValue)
        {
            // The range corners are returned even when there is no data. In that case the value
            // range is reported as 0..0 and the method returns false.
            minX = this.m_dXMin;
            maxX = this.m_dXMax;
            minY = this.m_dYMin;
            maxY = this.m_dYMax;

            minValue = 0;
            maxValue = 0;

            if (m_data == null)
            {
                return false;
            }

            // If m_data has zero columns or rows, the loops do not run and true is returned with
            // minValue = Double.MaxValue and maxValue = Double.MinValue. NaN values fail both
            // comparisons and are skipped.
            int xsize = m_data.GetLength(0);
            int ysize = m_data.GetLength(1);

            minValue = Double.MaxValue;
            maxValue = Double.MinValue;

            IntensityPoint point;

            for (int i = 0; i < xsize; i++)
            {
                for (int j = 0; j < ysize; j++)
                {
                    point = m_data[i, j];

                    if (point.Value > maxValue)
                    {
                        maxValue = point.Value;
                    }

                    if (point.Value < minValue)
                    {
                        minValue = point.Value;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Calculates screen space pixel references for data points.
        /// </summary>
        internal override void tyqkh(double scaleX, double scaleY, int bufferIndex, float offsetX, float offsetY)
        {
            // Pixel mode goes through UpdatePixelTexture alone. The interpolated branch resets
            // xmivl so that a later switch back to pixel mode builds a fresh texture.
            if (m_bPixelRendering)
            {
                UpdatePixelTexture(scaleX, scaleY, bufferIndex, offsetX, offsetY);
            }
            else
            {
                xmivl = -1;
                DrawData drawData;
                // DisposeAndNull takes its argument by ref, so the field is copied to a local,
                // processed and written back. Buffer 0 uses the primary draw data and every other
                // index uses the secondary.
                if (bufferIndex == 0)
                {
                    drawData = m_drawDataPrimary;
                    DrawData.DisposeAndNull(ref drawData);
                    m_drawDataPrimary = drawData;
                }
                else
                {
                    drawData = m_drawDataSecondary;
                    DrawData.DisposeAndNull(ref drawData);
                    m_drawDataSecondary = drawData;
                }

                // After a mode switch the points' X and Y may still hold old values, so they are
                // recomputed before the base class turns them into screen coordinates.
                if (m_bCoordinatesDirty)
                {
                    UpdateDataPointCoordinates();
                }
                base.tyqkh(scaleX, scaleY, bufferIndex, offsetX, offsetY);
            }
            // Runs in both modes so the stored screen rectangle follows the current axis scale and
            // offsets.
            UpdateSeriesArea(offsetX, offsetY, scaleX, scaleY, bufferIndex);

            m_bCoordinatesDirty = false;
        }

        /// <summary>
        /// Draw data is disposed only for an explicit dispose, but both references and the texture
        /// index are reset either way before the base dispose runs.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                DrawData drawData = m_drawDataPrimary;
                DrawData.DisposeAndNull(ref drawData);
                m_drawDataPrimary = drawData;
                drawData = m_drawDataSecondary;
                DrawData.DisposeAndNull(ref drawData);
                m_drawDataSecondary = drawData;
            }
            m_drawDataPrimary = null;
            m_drawDataSecondary = null;
            xmivl = -1;
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the pixel texture of the data and its screen rectangle.
        /// </summary>
        internal unsafe void UpdatePixelTexture(double scaleX, double scaleY, int bufferIndex, float offsetX, float offsetY)
        {
            // Returns when none of the three sources exists: m_data, the double rows in xmitw or
            // the color rows in xmitx. It also returns while the chart's renderer or view is not
            // available.
            if (m_data == null && xmitw == null && xmitx == null)
            {
                return;
            }
            if (xmhzi == null || xmhzi.m_rd == null || xmhzi.m_viewXY == null)
            {
                return;
            }
            // The cached texture index and orientation from the last build. existingTexture starts
            // at the same value and is overwritten by the renderer's out parameter when the
            // texture is rebuilt.
            int textureIndex = xmivl;
            bool transposed = xmivm;
            int existingTexture = textureIndex;
            // Rebuilds only when xmivk is set (OnPixelRenderingChanged sets it) or when no texture
            // exists yet. Otherwise only the screen rectangle below is recomputed.
            if (xmivk || textureIndex < 0)
            {
                xmivk = false;
                int sizeX = this.m_iSizeX;
                int sizeY = this.m_iSizeY;
                int argb;
                // Four bytes per cell. A 300 × 200 grid needs 240,000 bytes.
                int byteCount = 4 * sizeY * sizeX;
                if (m_textureBytes == null || m_textureBytes.Length != byteCount)
                {
                    m_textureBytes = new byte[byteCount];
                }
                if (m_fillStyle == IntensityFillStyle.FromSurfacePoints)
                {
                    if (xmitx != null)
                    {
                        // In ColumnsRows order each xmitx[column] is copied whole as one texture
                        // row of sizeY texels. Column 2 with sizeY = 200 starts at byte 4 × 400 =
                        // 1600. The texture therefore has its axes swapped and is marked as
                        // transposed.
                        if (xmivh == IntensityGridValuesDataOrder.ColumnsRows)
                        {
                            for (int column = 0; column < sizeX; column++)
                            {
                                fixed (byte* bytes = m_textureBytes)
                                {
                                    Marshal.Copy(xmitx[column], 0, (IntPtr)(void*)(bytes + 4 * (sizeY * column)), sizeY);
                                }
                            }
                            transposed = true;
                        }
                        else
                        {
                            // In RowsColumns order each xmitx[row] fills one texture row of sizeX
                            // texels at byte 4 × sizeX × row, which is the untransposed layout.
                            for (int row = 0; row < sizeY; row++)
                            {
                                fixed (byte* bytes = m_textureBytes)
                                {
                                    Marshal.Copy(xmitx[row], 0, (IntPtr)(void*)(bytes + 4 * (sizeX * row)), sizeX);
                                }
                            }
                            transposed = false;
                        }
                    }
                    else
                    {
                        // m_data is indexed [column, row] but written row-major. With sizeX = 10,
                        // column 3 and row 2 go to byte 4 × (2 × 10 + 3) = 92.
                        for (int column = 0; column < sizeX; column++)
                        {
                            fixed (byte* bytes = m_textureBytes)
                            {
                                int offset;
                                for (int row = 0; row < sizeY; row++)
                                {
                                    offset = 4 * (row * sizeX + column);
                                    *(int*)(bytes + offset) = ExtensionsClass.jdoza(m_data[column, row].Color).ToArgb();
                                }
                            }
                        }
                        transposed = false;
                    }
                }
                else if (m_fillStyle == IntensityFillStyle.Paletted && m_palette.xmicd.Count > 0)
                {
                    // Texels hold palette indices, not colors. The value range runs from the first
                    // palette step's max value to the last step's max value, and it is mapped onto
                    // indices 0 to 16777215 (2^24 − 1).
                    m_fPaletteMin = (float)m_palette.xmicd[0].m_dMaxValue;
                    m_fPaletteMax = (float)m_palette.xmicd[m_palette.xmicd.Count - 1].m_dMaxValue;
                    float maxIndex = 16777215f;
                    FillPalettedIndices(m_textureBytes, m_fPaletteMin, m_fPaletteMax, maxIndex, sizeX, sizeY);
                }
                else if (m_fillStyle == IntensityFillStyle.Toned)
                {
                    // Toned mode fills every texel with the single color xmiui.
                    fixed (byte* bytes = m_textureBytes)
                    {
                        argb = xmiui.ToArgb();
                        for (int offset = 0; offset < byteCount; offset += 4)
                        {
                            *(int*)(bytes + offset) = argb;
                        }
                    }
                }
                // Asks the renderer to prepare the draw data of the target buffer for a texture of
                // the given size, with width and height swapped when transposed. The renderer
                // reports any existing texture through existingTexture.
                if (bufferIndex == 0)
                {
                    if (transposed)
                    {
                        xmhzi.m_rd.UpdateIntensityGridPixelTexture(m_drawDataPrimary, out existingTexture, sizeY, sizeX);
                    }
                    else
                    {
                        xmhzi.m_rd.UpdateIntensityGridPixelTexture(m_drawDataPrimary, out existingTexture, sizeX, sizeY);
                    }
                }
                else if (transposed)
                {
                    xmhzi.m_rd.UpdateIntensityGridPixelTexture(m_drawDataSecondary, out existingTexture, sizeY, sizeX);
                }
                else
                {
                    xmhzi.m_rd.UpdateIntensityGridPixelTexture(m_drawDataSecondary, out existingTexture, sizeX, sizeY);
                }
                // A non-negative index means the renderer already has a texture, so the new bytes
                // are uploaded into it. Otherwise a new texture is created from the bytes.
                if (0 <= existingTexture)
                {
                    if (transposed)
                    {
                        xmhzi.m_rd.SetTextureBytes(existingTexture, m_textureBytes, sizeY, sizeX);
                    }
                    else
                    {
                        xmhzi.m_rd.SetTextureBytes(existingTexture, m_textureBytes, sizeX, sizeY);
                    }
                    textureIndex = existingTexture;
                }
                else if (transposed)
                {
                    textureIndex = xmhzi.m_rd.CreateTexture(m_textureBytes, sizeY, sizeX);
                }
                else
                {
                    textureIndex = xmhzi.m_rd.CreateTexture(m_textureBytes, sizeX, sizeY);
                }
                // Caching index and orientation lets the next pass skip the byte rebuild until
                // xmivk is set or xmivl is reset to -1.
                xmivl = textureIndex;
                xmivm = transposed;
            }
            // The rectangle is built only when both axes and the X axis' xmjor and xmjos objects
            // exist. Otherwise the draw data keeps its previous rectangle.
            if (xmiaq != null && xmiar != null && xmiaq.xmjor != null && xmiaq.xmjos != null)
            {
                // X ends go through fpfkw with the segment layout of xmjos. Math.Floor(v + 0.5)
                // rounds to the nearest pixel: 120.5 becomes 121 and 120.4 becomes 120.
                float xStart = (float)Math.Floor((double)xmiaq.fpfkw(scaleX, xmiaq.xmjos.cunxd, xmiaq.xmjos.cunxe, this.m_dXMin, xmiaq.xmjor.uelrp, xmiaq.xmjos.cunxg.Width, xmiaq.xmjos.cunxg.Left, xmiaq.xmjos.cunxg.Right) + 0.5);
                float xEnd = (float)Math.Floor((double)xmiaq.fpfkw(scaleX, xmiaq.xmjos.cunxd, xmiaq.xmjos.cunxe, this.m_dXMax, xmiaq.xmjor.uelrp, xmiaq.xmjos.cunxg.Width, xmiaq.xmjos.cunxg.Left, xmiaq.xmjos.cunxg.Right) + 0.5);
                float yStart = (float)Math.Floor(xmiar.kwhvt(m_dYMin) + 0.5f);
                float yEnd = (float)Math.Floor(xmiar.kwhvt(m_dYMax) + 0.5f);
                // rdxna is added to one end of each axis. For X it goes to xEnd, or to xStart when
                // the axis is reversed. For Y it goes to yStart, or to yEnd when the axis is
                // reversed.
                if (xmiaq.m_bReversed)
                {
                    xStart += LightningChart.rdxna;
                }
                else
                {
                    xEnd += LightningChart.rdxna;
                }
                if (xmiar.m_bReversed)
                {
                    yEnd += LightningChart.rdxna;
                }
                else
                {
                    yStart += LightningChart.rdxna;
                }
                if (bufferIndex == 0)
                {
                    xmhzi.m_rd.MakeRectangleTextureDrawData(ref m_drawDataPrimary, textureIndex, xStart, xEnd, yStart, yEnd, xmiaq.m_bReversed, xmiar.m_bReversed, transposed);
                }
                else
                {
                    xmhzi.m_rd.MakeRectangleTextureDrawData(ref m_drawDataSecondary, textureIndex, xStart, xEnd, yStart, yEnd, xmiaq.m_bReversed, xmiar.m_bReversed, transposed);
                }
            }
            if (0 <= textureIndex && existingTexture < 0)
            {
                ckvgl().DisposeTexture(textureIndex);
            }
            // Clears this buffer's flag in xmiri; the X range callbacks set it for both buffers.
            xmiri[bufferIndex] = false;
        }
        
        /// <summary>
        /// Maps each value linearly onto 0..maxIndex and writes it as an int per texel, always
        /// row-major at 4 × (row × sizeX + column). With a range of 0..100, a value of 50 maps to
        /// roughly half of 16777215.
        /// </summary>
        private unsafe void FillPalettedIndices(byte[] bytes, float minValue, float maxValue, float maxIndex, int sizeX, int sizeY)
        {
            if (xmhzi == null)
            {
                return;
            }
            float scale = maxIndex / (maxValue - minValue);
            if (xmitw != null)
            {
                // The index used for values at or above maxValue: the full range times scale,
                // capped at maxIndex in case float rounding pushes it higher.
                int topIndex = (int)((maxValue - minValue) * scale);
                if (maxIndex < topIndex)
                {
                    topIndex = (int)maxIndex;
                }
                // In ColumnsRows order, xmitw[column][row] is the value of a cell. Values at or
                // above maxValue get topIndex and values at or below minValue get 0. Values in
                // between are scaled and capped at maxIndex.
                if (xmivh == IntensityGridValuesDataOrder.ColumnsRows)
                {
                    for (int column = 0; column < sizeX; column++)
                    {
                        fixed (byte* pixels = bytes)
                        {
                            fixed (double* values = xmitw[column])
                            {
                                int row;
                                for (row = 0; row < sizeY; row++)
                                {
                                    float value = (float)values[row];
                                    int offset = 4 * (row * sizeX + column);
                                    if (maxValue <= value)
                                    {
                                        *(int*)(pixels + offset) = topIndex;
                                        continue;
                                    }
                                    if (value <= minValue)
                                    {
                                        *(int*)(pixels + offset) = 0;
                                        continue;
                                    }
                                    value -= minValue;
                                    value *= scale;
                                    if (maxIndex < value)
                                    {
                                        value = maxIndex;
                                    }
                                    *(int*)(pixels + offset) = (int)value;
                                }
                            }
                        }
                    }
                    return;
                }
                // In RowsColumns order, xmitw[row][column] is read, and rowOffset addresses the
                // start of each texture row.
                for (int row = 0; row < sizeY; row++)
                {
                    fixed (byte* pixels = bytes)
                    {
                        int rowOffset = 4 * row * sizeX;
                        fixed (double* values = xmitw[row])
                        {
                            for (int column = 0; column < sizeX; column++)
                            {
                                float value = (float)values[column];
                                if (maxValue <= value)
                                {
                                    *(int*)(pixels + rowOffset + 4 * column) = topIndex;
                                    continue;
                                }
                                if (value <= minValue)
                                {
                                    *(int*)(pixels + rowOffset + 4 * column) = 0;
                                    continue;
                                }
                                value -= minValue;
                                value *= scale;
                                if (maxIndex < value)
                                {
                                    value = maxIndex;
                                }
                                *(int*)(pixels + rowOffset + 4 * column) = (int)value;
                            }
                        }
                    }
                }
                return;
            }
            // With no xmitw, values come from m_data. They are clamped into the range first and
            // then scaled the same way, so out-of-range values land on 0 or the top index.
            for (int column = 0; column < sizeX; column++)
            {
                fixed (byte* pixels = bytes)
                {
                    for (int row = 0; row < sizeY; row++)
                    {
                        float value = (float)m_data[column, row].Value;
                        int offset = 4 * (row * sizeX + column);
                        if (value > maxValue)
                        {
                            value = maxValue;
                        }
                        else if (value < minValue)
                        {
                            value = minValue;
                        }
                        float index = (value - minValue) * scale;
                        if (index > maxIndex)
                        {
                            index = maxIndex;
                        }
                        *(int*)(pixels + offset) = (int)index;
                    }
                }
            }
        }

        /// <summary>
        /// Spreads the points evenly across the range corners. With 5 columns over 0..100, X
        /// becomes 0, 25, 50, 75 and 100. A single column or row puts every point at the minimum.
        /// </summary>
        internal void UpdateDataPointCoordinates()
        {
            int columns = 0;
            int rows = 0;
            if (this.m_data != null)
            {
                columns = this.m_data.GetLength(0);
                rows = this.m_data.GetLength(1);
                for (int row = 0; row < rows; row++)
                {
                    for (int column = 0; column < columns; column++)
                    {
                        if (columns > 1)
                        {
                            this.m_data[column, row].X = this.m_dXMin + (double)column * (this.m_dXMax - this.m_dXMin) / (double)(columns - 1);
                        }
                        else
                        {
                            this.m_data[column, row].X = this.m_dXMin;
                        }
                        if (rows > 1)
                        {
                            this.m_data[column, row].Y = this.m_dYMin + (double)row * (this.m_dYMax - this.m_dYMin) / (double)(rows - 1);
                        }
                        else
                        {
                            this.m_data[column, row].Y = this.m_dYMin;
                        }
                    }
                }
            }
        }
        
        /// <summary>
        /// Converts both range corners to screen points with bkiyp and keeps the smaller and larger
        /// coordinate per axis, so the rectangle has a non-negative size whichever way the axes
        /// run. Corners (100, 400) and (500, 50) give left 100, top 50, width 400 and height 350.
        /// </summary>
        private void UpdateSeriesArea(float offsetX, float offsetY, double scaleX, double scaleY, int bufferIndex)
        {
            if (xmhzi == null || xmhzi.m_viewXY == null || xmiaq == null || xmiar == null)
            {
                return;
            }
            PointFloat minCorner = xmhzi.m_viewXY.bkiyp(m_dXMin, m_dYMin, offsetX, offsetY, xmiaq, xmiar);
            PointFloat maxCorner = xmhzi.m_viewXY.bkiyp(m_dXMax, m_dYMax, offsetX, offsetY, xmiaq, xmiar);
            float left = minCorner.X;
            if (maxCorner.X < left)
            {
                left = maxCorner.X;
            }
            float right = minCorner.X;
            if (maxCorner.X > right)
            {
                right = maxCorner.X;
            }
            float top = minCorner.Y;
            if (maxCorner.Y < top)
            {
                top = maxCorner.Y;
            }
            float bottom = minCorner.Y;
            if (maxCorner.Y > bottom)
            {
                bottom = maxCorner.Y;
            }
            RectangleRD area = new RectangleRD(left, top, right - left, bottom - top);
            // Buffer 0 keeps one rectangle per X segment index xmjol. Add appends at index Count,
            // so this relies on segments being updated in increasing xmjol order. Other buffers
            // keep a single rectangle.
            if (bufferIndex == 0)
            {
                if (m_seriesAreas == null)
                {
                    return;
                }
                List<RectangleRD> areas = m_seriesAreas;
                if (areas.Count < xmiaq.xmjol + 1)
                {
                    areas.Add(area);
                }
                else
                {
                    areas[xmiaq.xmjol] = area;
                }
            }
            else
            {
                m_secondaryArea = area;
            }
        }

        /// <summary>
        /// Reads the cell indices xmiub and xmiuc, which GetNearestDataPoint sets just before
        /// calling this. A negative index means no cell was chosen.
        /// </summary>
        private void UpdateCursorValue()
        {
            if (xmiub < 0 || xmiuc < 0)
            {
                return;
            }
            // Pixel mode uses the chosen cell as is. For RowsColumns data the outer array index is
            // the row, so the two indices are swapped before the jagged arrays are read.
            if (m_bPixelRendering)
            {
                int column = xmiub;
                int row = xmiuc;
                if (xmivh == IntensityGridValuesDataOrder.RowsColumns)
                {
                    column = xmiuc;
                    row = xmiub;
                }
                // With xmitw present, FromSurfacePoints mode reads only the color from xmitx, and
                // any other fill style reads only the value from xmitw.
                if (xmitw != null)
                {
                    if (m_fillStyle == IntensityFillStyle.FromSurfacePoints)
                    {
                        if (xmitx != null)
                        {
                            xmiua = (ColorRD)xmitx[column][row];
                        }
                    }
                    else
                    {
                        xmitz = xmitw[column][row];
                    }
                }
                else if (m_data != null)
                {
                    xmitz = m_data[column, row].Value;
                    xmiua = (ColorRD)m_data[column, row].Color;
                }
                else if (xmitx != null)
                {
                    xmiua = (ColorRD)xmitx[column][row];
                }
                return;
            }
            // Interpolated mode treats the cell as two triangles and blends three corner points
            // with barycentric weights. The weights come from the in-cell offsets, which are the
            // fractions xmiug and xmiuh times the cell size, mirrored on a reversed axis.
            int col1 = xmiub;
            int row1 = xmiuc + 1;
            int col2 = xmiub + 1;
            int row2 = xmiuc;
            float cellWidth = xmiud;
            float cellHeight = xmiue;
            float offsetX = xmiud * xmiug;
            float offsetY = xmiue * xmiuh;
            // When exactly one axis is reversed, the cell is drawn mirrored, so the triangles are
            // split along the other diagonal.
            bool flipped = xmiaq.m_bReversed ^ xmiar.m_bReversed;
            if (xmiaq.m_bReversed)
            {
                col1 = xmiub + 1;
                col2 = xmiub;
                offsetX = xmiud * (1f - xmiug);
            }
            if (xmiar.m_bReversed)
            {
                row1 = xmiuc;
                row2 = xmiuc + 1;
                offsetY = xmiue * (1f - xmiuh);
            }
            // At the last column or row the neighbor index is clamped onto the cell itself, so
            // reads stay in range.
            if (m_iSizeX <= col1)
            {
                col1 = m_iSizeX - 1;
            }
            if (m_iSizeY <= row1)
            {
                row1 = m_iSizeY - 1;
            }
            if (m_iSizeX <= col2)
            {
                col2 = m_iSizeX - 1;
            }
            if (m_iSizeY <= row2)
            {
                row2 = m_iSizeY - 1;
            }
            int p1Col, p1Row, p2Col, p2Row, p3Col, p3Row;
            double area;
            double weight1, weight2, weight3;
            if (flipped)
            {
                area = cellHeight * cellWidth;
                weight1 = cellHeight * offsetX / area;
                weight2 = (-cellHeight * offsetX + cellWidth * offsetY) / area;
                weight3 = 1d - weight1 - weight2;
                if (0d <= weight1 && 0d <= weight2 && 0d <= weight3)
                {
                    p1Col = col2;
                    p1Row = row1;
                    p2Col = col1;
                    p2Row = row1;
                    p3Col = col1;
                    p3Row = row2;
                }
                else
                {
                    area = cellWidth * cellHeight;
                    weight1 = cellWidth * offsetY / area;
                    weight2 = -cellHeight * (offsetX - cellWidth) / area;
                    weight3 = 1d - weight1 - weight2;
                    p1Col = col2;
                    p1Row = row1;
                    p2Col = col1;
                    p2Row = row2;
                    p3Col = col2;
                    p3Row = row2;
                }
            }
            else
            {
                // With a 10 × 10 cell and offsets (2, 3), the weights are 0.3, (80 − 30) / 100 =
                // 0.5 and 0.2. All are non-negative, so the first triangle is used. With offsets
                // (8, 7), weight2 is −0.5, so the other triangle gives 0.5, 0.2 and 0.3.
                area = cellWidth * cellHeight;
                weight1 = cellWidth * offsetY / area;
                weight2 = (-cellHeight * (offsetX - cellWidth) - cellWidth * offsetY) / area;
                weight3 = 1d - weight1 - weight2;
                if (0d <= weight1 && 0d <= weight2 && 0d <= weight3)
                {
                    p1Col = col1;
                    p1Row = row1;
                    p2Col = col1;
                    p2Row = row2;
                    p3Col = col2;
                    p3Row = row2;
                }
                else
                {
                    weight1 = (cellHeight * (offsetX - cellWidth) + cellWidth * offsetY) / area;
                    weight2 = -cellHeight * (offsetX - cellWidth) / area;
                    weight3 = 1d - weight1 - weight2;
                    p1Col = col2;
                    p1Row = row1;
                    p2Col = col1;
                    p2Row = row1;
                    p3Col = col2;
                    p3Row = row2;
                }
            }
            // The value and color are weighted sums of the three chosen corners, with weights that
            // add up to 1.
            xmitz = weight1 * m_data[p1Col, p1Row].Value + weight2 * m_data[p2Col, p2Row].Value + weight3 * m_data[p3Col, p3Row].Value;
            xmiua = weight1 * ExtensionsClass.jdoza(m_data[p1Col, p1Row].Color) + weight2 * ExtensionsClass.jdoza(m_data[p2Col, p2Row].Color) + weight3 * ExtensionsClass.jdoza(m_data[p3Col, p3Row].Color);
        }

        /// <summary>
        /// Starts with NaN results and returns them unchanged on every early exit: no screen point
        /// grid in xmity outside pixel mode, a true result from tyqkj, no X segment under the
        /// cursor, or no segment from eyykj.
        /// </summary>
        PointDouble2D IDataCursor<PointDouble2D>.GetNearestDataPoint(PointFloat pointPixels, DataCursor.DataCursor dataCursor, out PointFloat dataPointOnScreen, out float distanceToCursor)
        {
            distanceToCursor = float.MaxValue;
            PointFloat pointFloat = new PointFloat(float.NaN, float.NaN);
            PointDouble2D result = new PointDouble2D(double.NaN, double.NaN);
            dataPointOnScreen = pointFloat;
            if (xmity == null && !m_bPixelRendering)
            {
                return result;
            }
            if (tyqkj(pointPixels, out ClipArea clipArea))
            {
                return result;
            }
            int segmentIndex = xmiaq.fpfkq(pointPixels.X);
            if (segmentIndex < 0)
            {
                return result;
            }
            if (!eyykj(pointPixels.X, segmentIndex, out ryecr segment))
            {
                return result;
            }
            tyqiy(segment, ref pointPixels);
            RectangleRD area = segment.cunxg;
            int sizeX = m_iSizeX;
            int sizeY = m_iSizeY;
            bool isReversedX = xmiaq.m_bReversed;
            bool isReversedY = xmiar.m_bReversed;
            // Records whether the cursor follows the mouse freely instead of snapping to the grid.
            xmiuf = !dataCursor.m_bSnapToNearestDataPoint;
            if (m_bPixelRendering)
            {
                // Pixel mode measures cells against the screen positions of the range corners. It
                // returns if the whole range lies on one side of the segment area horizontally or
                // vertically.
                float xMinPixel = xmiaq.fpfkv(m_dXMin, false, segment);
                float xMaxPixel = xmiaq.fpfkv(m_dXMax, false, segment);
                float yMinPixel = xmiar.kwhvt(m_dYMin);
                float yMaxPixel = xmiar.kwhvt(m_dYMax);
                if ((xMinPixel <= area.X && xMaxPixel <= area.X) || (area.Right <= xMinPixel && area.Right <= xMaxPixel))
                {
                    return result;
                }
                if ((area.Bottom <= yMinPixel && area.Bottom <= yMaxPixel) || (yMinPixel <= area.Y && yMaxPixel <= area.Y))
                {
                    return result;
                }
                // For segment 1 both X ends are shifted by invya, in the direction set by the X
                // axis reversal.
                if (segmentIndex == 1)
                {
                    float shift = xmhzi.invya;
                    if (isReversedX)
                    {
                        xMinPixel += shift;
                        xMaxPixel += shift;
                    }
                    else
                    {
                        xMinPixel -= shift;
                        xMaxPixel -= shift;
                    }
                }
                if (isReversedX)
                {
                    xmiud = (xMinPixel - xMaxPixel) / (float)m_iSizeX;
                    // In pixel mode each cell spans an equal share of the range. With range pixels
                    // 300..100 (reversed), 10 columns and the cursor at 155, the cell is 7 and the
                    // reported center is 300 - 20*7 - 10 = 150.
                    xmiub = (int)((xMinPixel - pointPixels.X) * sizeX / (xMinPixel - xMaxPixel));
                    if (sizeX <= xmiub)
                    {
                        xmiub = sizeX - 1;
                    }
                    if (xmiub < 0)
                    {
                        xmiub = 0;
                    }
                    dataPointOnScreen.X = xMinPixel - xmiud * (float)xmiub - xmiud / 2f;
                }
                else
                {
                    // Cell width is span / sizeX. The index is truncated, clamped to 0..sizeX − 1
                    // and reported at the cell center. For range pixels 100..300, 10 columns and
                    // cursor 155: width 20, index 2, center 150.
                    xmiud = (xMaxPixel - xMinPixel) / (float)m_iSizeX;
                    xmiub = (int)((pointPixels.X - xMinPixel) * sizeX / (xMaxPixel - xMinPixel));
                    if (sizeX <= xmiub)
                    {
                        xmiub = sizeX - 1;
                    }
                    if (xmiub < 0)
                    {
                        xmiub = 0;
                    }
                    dataPointOnScreen.X = xMinPixel + xmiud * (float)xmiub + xmiud / 2f;
                }
                if (isReversedY)
                {
                    xmiue = (yMaxPixel - yMinPixel) / (float)m_iSizeY;
                    xmiuc = (int)((pointPixels.Y - yMinPixel) * sizeY / (yMaxPixel - yMinPixel));
                    if (sizeY <= xmiuc)
                    {
                        xmiuc = sizeY - 1;
                    }
                    if (xmiuc < 0)
                    {
                        xmiuc = 0;
                    }
                    dataPointOnScreen.Y = yMinPixel + xmiue * (float)xmiuc + xmiue / 2f;
                }
                else
                {
                    // Without reversal, yMinPixel is the larger coordinate and cells count from
                    // it. For pixels 400..200, 4 rows and cursor 330: height 50, index 1, center
                    // 400 − 50 − 25 = 325.
                    xmiue = (yMinPixel - yMaxPixel) / (float)m_iSizeY;
                    xmiuc = (int)((yMinPixel - pointPixels.Y) * sizeY / (yMinPixel - yMaxPixel));
                    if (sizeY <= xmiuc)
                    {
                        xmiuc = sizeY - 1;
                    }
                    if (xmiuc < 0)
                    {
                        xmiuc = 0;
                    }
                    dataPointOnScreen.Y = yMinPixel - xmiue * (float)xmiuc - xmiue / 2f;
                }
                if (xmiub == sizeX)
                {
                    dataPointOnScreen.X -= xmiud;
                }
                if (xmiuc == sizeY)
                {
                    dataPointOnScreen.Y += xmiue;
                }
                // The screen center of the chosen cell is converted back to axis values to form
                // the result.
                if (dataCursor.m_bSnapToNearestDataPoint)
                {
                    xmiaq.fpfky((int)dataPointOnScreen.X, out var valueX, false);
                    result.X = valueX;
                    xmiar.kwhvm(dataPointOnScreen.Y, out var valueY);
                    result.Y = valueY;
                }
                else
                {
                    xmiaq.fpfky((int)dataPointOnScreen.X, out var valueX, false);
                    result.X = valueX;
                    xmiar.kwhvm(dataPointOnScreen.Y, out var valueY);
                    result.Y = valueY;
                }
            }
            else
            {
                // Interpolated mode takes the screen ends of the grid from the corner points of
                // xmity, chosen by axis reversal. Points sit on cell corners, so sizeX − 1
                // intervals span the grid.
                float firstX = (isReversedX ? xmity[sizeX - 1][0].X : xmity[0][0].X);
                float lastX = (isReversedX ? xmity[0][0].X : xmity[sizeX - 1][0].X);
                float firstY = (isReversedY ? xmity[0][0].Y : xmity[0][sizeY - 1].Y);
                float lastY = (isReversedY ? xmity[0][sizeY - 1].Y : xmity[0][0].Y);
                if ((firstX <= area.X && lastX <= area.X) || (area.Right <= firstX && area.Right <= lastX))
                {
                    return result;
                }
                if ((area.Bottom <= firstY && area.Bottom <= lastY) || (firstY <= area.Y && lastY <= area.Y))
                {
                    return result;
                }
                // With firstX 100, lastX 300, 11 columns and cursor 155: index = 55 × 10 / 200 =
                // 2.75, truncated to 2, and clamped into 0..sizeX − 1 below.
                xmiub = (isReversedX ? ((int)((lastX - pointPixels.X) * (float)(sizeX - 1) / (lastX - firstX))) : ((int)((pointPixels.X - firstX) * (float)(sizeX - 1) / (lastX - firstX))));
                xmiuc = (isReversedY ? ((int)((pointPixels.Y - firstY) * (float)(sizeY - 1) / (lastY - firstY))) : ((int)((lastY - pointPixels.Y) * (float)(sizeY - 1) / (lastY - firstY))));
                if (xmiub < 0)
                {
                    xmiub = 0;
                }
                if (xmiuc < 0)
                {
                    xmiuc = 0;
                }
                if (sizeX <= xmiub)
                {
                    xmiub = sizeX - 1;
                }
                if (sizeY <= xmiuc)
                {
                    xmiuc = sizeY - 1;
                }
                // Spacing between neighboring points in pixels, 20 in the example above. The
                // chosen point's pixel (140 there) is converted to an axis value and back, which
                // gives its exact screen position.
                xmiud = (lastX - firstX) / (float)(m_iSizeX - 1);
                xmiue = (lastY - firstY) / (float)(m_iSizeY - 1);
                double cellX;
                if (isReversedX)
                {
                    xmiaq.fpfky((int)(lastX - (float)xmiub * xmiud), out cellX, false);
                }
                else
                {
                    xmiaq.fpfky((int)((float)xmiub * xmiud + firstX), out cellX, false);
                }
                double cellY;
                if (isReversedY)
                {
                    xmiar.kwhvm(firstY + (float)xmiuc * xmiue, out cellY);
                }
                else
                {
                    xmiar.kwhvm(lastY - (float)xmiuc * xmiue, out cellY);
                }
                dataPointOnScreen.X = xmiaq.fpfkv(cellX, false, null);
                dataPointOnScreen.Y = xmiar.kwhvt(cellY);
                // Snapping reports the axis values of the chosen grid point.
                if (dataCursor.m_bSnapToNearestDataPoint)
                {
                    xmiaq.fpfky((int)dataPointOnScreen.X, out var valueX, false);
                    result.X = valueX;
                    xmiar.kwhvm(dataPointOnScreen.Y, out var valueY);
                    result.Y = valueY;
                }
                else
                {
                    // The free cursor stores the fraction of the cell width and height past the
                    // chosen point that UpdateCursorValue interpolates with. In the example, (155
                    // − 100) % 20 / 20 = 0.75.
                    if (isReversedX)
                    {
                        xmiug = (lastX - pointPixels.X) % xmiud / xmiud;
                    }
                    else
                    {
                        xmiug = (pointPixels.X - firstX) % xmiud / xmiud;
                    }
                    if (isReversedY)
                    {
                        xmiuh = (pointPixels.Y - firstY) % xmiue / xmiue;
                    }
                    else
                    {
                        xmiuh = (lastY - pointPixels.Y) % xmiue / xmiue;
                    }
                    // The reported screen position is the cursor itself, clamped to the grid's
                    // pixel span, and the result is its axis value.
                    float x = pointPixels.X;
                    float y = pointPixels.Y;
                    if (pointPixels.X < firstX)
                    {
                        x = firstX;
                    }
                    if (pointPixels.Y < firstY)
                    {
                        y = firstY;
                    }
                    if (lastX < pointPixels.X)
                    {
                        x = lastX;
                    }
                    if (lastY < pointPixels.Y)
                    {
                        y = lastY;
                    }
                    dataPointOnScreen.X = x;
                    dataPointOnScreen.Y = y;
                    xmiaq.fpfky((int)dataPointOnScreen.X, out var valueX, false);
                    result.X = valueX;
                    xmiar.kwhvm(dataPointOnScreen.Y, out var valueY);
                    result.Y = valueY;
                }
            }
            // Must run after the indices, cell size and fractions above are stored, since it reads
            // them to fill the cursor value and color.
            UpdateCursorValue();
            return result;
        }
        
        /// <summary>
        /// Returns at once when the value equals the field, which is the case when SetRangesXY set
        /// the field first. Otherwise it stores the value, recomputes point coordinates in
        /// interpolated mode and flags both buffers in xmiri before the 32u notice. The 0u notice
        /// is sent in every non-equal case.
        /// </summary>
        internal static void OnRangeMaxXChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            IntensityGridSeries intensityGridSeries = (IntensityGridSeries)d;
            double value = (double)e.NewValue;
            if (intensityGridSeries.m_dXMax == value)
            {
                return;
            }
            intensityGridSeries.m_dXMax = value;
            if (intensityGridSeries.m_data != null)
            {
                if (!intensityGridSeries.m_bPixelRendering)
                {
                    intensityGridSeries.UpdateDataPointCoordinates();
                }
                intensityGridSeries.xmiri[0] = true;
                intensityGridSeries.xmiri[1] = true;
                intensityGridSeries.ckvgs(32u, null);
            }
            intensityGridSeries.ckvgs(0u, null);
        }
        
        internal static void OnRangeMinXChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            IntensityGridSeries intensityGridSeries = (IntensityGridSeries)d;
            double value = (double)e.NewValue;
            if (intensityGridSeries.m_dXMin == value)
            {
                return;
            }
            intensityGridSeries.m_dXMin = value;
            if (intensityGridSeries.m_data != null)
            {
                if (!intensityGridSeries.m_bPixelRendering)
                {
                    intensityGridSeries.UpdateDataPointCoordinates();
                }
                intensityGridSeries.xmiri[0] = true;
                intensityGridSeries.xmiri[1] = true;
                intensityGridSeries.ckvgs(32u, null);
            }
            intensityGridSeries.ckvgs(0u, null);
        }
        
        /// <summary>
        /// Like the X callbacks, this stores the value, recomputes coordinates outside pixel mode
        /// and sends the 32u notice only when data exists, then always sends 0u.
        /// </summary>
        internal static void OnRangeMaxYChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            IntensityGridSeries intensityGridSeries = (IntensityGridSeries)d;
            double value = (double)e.NewValue;
            if (intensityGridSeries.m_dYMax == value)
            {
                return;
            }
            intensityGridSeries.m_dYMax = value;
            if (intensityGridSeries.m_data != null)
            {
                if (!intensityGridSeries.m_bPixelRendering)
                {
                    intensityGridSeries.UpdateDataPointCoordinates();
                }
                intensityGridSeries.ckvgs(32u, null);
            }
            intensityGridSeries.ckvgs(0u, null);
        }
        
        internal static void OnRangeMinYChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            IntensityGridSeries intensityGridSeries = (IntensityGridSeries)d;
            double value = (double)e.NewValue;
            if (intensityGridSeries.m_dYMin == value)
            {
                return;
            }
            intensityGridSeries.m_dYMin = value;
            if (intensityGridSeries.m_data != null)
            {
                if (!intensityGridSeries.m_bPixelRendering)
                {
                    intensityGridSeries.UpdateDataPointCoordinates();
                }
                intensityGridSeries.ckvgs(32u, null);
            }
            intensityGridSeries.ckvgs(0u, null);
        }
        
        /// <summary>
        /// Acts only on a real change. xmivk forces a texture rebuild, and the dirty flag makes the
        /// next interpolated pass recompute point coordinates before drawing.
        /// </summary>
        internal static void OnPixelRenderingChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            IntensityGridSeries intensityGridSeries = (IntensityGridSeries)d;
            bool value = (bool)e.NewValue;
            if (intensityGridSeries.m_bPixelRendering != value)
            {
                intensityGridSeries.xmivk = true;
                intensityGridSeries.m_bPixelRendering = value;
                intensityGridSeries.m_bCoordinatesDirty = true;
                intensityGridSeries.ckvgs(32u, null);
            }
        }

        /// <summary>
        /// Gets or sets maximum X range value.
        /// This is a dependency property.
        /// </summary>
        [Description("Gets or sets maximum X range value. This is a dependency property.")]
        [DefaultValue(typeof(double), "100")]
        public double RangeMaxX
        {
            get
            {
                return (double)GetValue(RangeMaxXProperty);
            }
            set
            {
                // SetValue routes through OnRangeMaxXChanged, which copies the value into m_dXMax.
                // The rendering code reads that field, not this property.
                SetValue(RangeMaxXProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets minimum X range value.
        /// This is a dependency property.
        /// </summary>
        [Description("Gets or sets minimum X range value. This is a dependency property.")]
        [DefaultValue(typeof(double), "0")]
        public double RangeMinX
        {
            get
            {
                return (double)GetValue(RangeMinXProperty);
            }
            set
            {
                SetValue(RangeMinXProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets maximum Y range value.
        /// This is a dependency property.
        /// </summary>
        [Description("Gets or sets maximum Y range value. This is a dependency property.")]
        [DefaultValue(typeof(double), "100")]
        public double RangeMaxY
        {
            get
            {
                return (double)GetValue(RangeMaxYProperty);
            }
            set
            {
                SetValue(RangeMaxYProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets minimum Y range value.
        /// This is a dependency property.
        /// </summary>
        [Description("Gets or sets minimum Y range value. This is a dependency property.")]
        [DefaultValue(typeof(double), "0")]
        public double RangeMinY
        {
            get
            {
                return (double)GetValue(RangeMinYProperty);
            }
            set
            {
                SetValue(RangeMinYProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets if render as non-interpolated bitmap, data point in the middle of each cell.
        /// This is a dependency property.
        /// </summary>
        [Description("Gets or sets if render as non-interpolated bitmap, data point in the middle of each cell. This is a dependency property.")]
        [DefaultValue(false)]
        public bool PixelRendering
        {
            get
            {
                return (bool)GetValue(PixelRenderingProperty);
            }
            set
            {
                // Goes through OnPixelRenderingChanged, which updates m_bPixelRendering and marks
                // the texture and coordinates for rebuilding.
                SetValue(PixelRenderingProperty, value);
            }
        }

        #region Freezable

        /// <summary>
        /// The defaults of 100, 0, 100, 0 and false match the initial field values, so the
        /// callbacks and the fields agree before anything is set.
        /// </summary>
        public static readonly DependencyProperty RangeMaxXProperty = DependencyProperty.Register(ryehn.relyo(64582), typeof(double), typeof(IntensityGridSeries), new PropertyMetadata(100.0, new PropertyChangedCallback(OnRangeMaxXChanged)));
        public static readonly DependencyProperty RangeMinXProperty = DependencyProperty.Register(ryehn.relyo(64588), typeof(double), typeof(IntensityGridSeries), new PropertyMetadata(0.0, new PropertyChangedCallback(OnRangeMinXChanged)));
        public static readonly DependencyProperty RangeMaxYProperty = DependencyProperty.Register(ryehn.relyo(64594), typeof(double), typeof(IntensityGridSeries), new PropertyMetadata(100.0, new PropertyChangedCallback(OnRangeMaxYChanged)));
        public static readonly DependencyProperty RangeMinYProperty = DependencyProperty.Register(ryehn.relyo(64600), typeof(double), typeof(IntensityGridSeries), new PropertyMetadata(0.0, new PropertyChangedCallback(OnRangeMinYChanged)));
        public static readonly DependencyProperty PixelRenderingProperty = DependencyProperty.Register(ryehn.relyo(64558), typeof(bool), typeof(IntensityGridSeries), new PropertyMetadata(false, new PropertyChangedCallback(OnPixelRenderingChanged)));

        /// <summary>
        /// Freezable cloning needs a fresh instance. The parameterless constructor runs Construct,
        /// so the clone starts with the default title before WPF copies property values.
        /// </summary>
        protected override System.Windows.Freezable CreateInstanceCore()
        {
            return (new IntensityGridSeries());
        }

        #endregion
    }
}
