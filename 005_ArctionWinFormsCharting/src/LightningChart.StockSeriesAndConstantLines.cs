/*
 * Prepares and renders stock series and constant lines in the XY view. UpdateStockSeriesData
 * decides, for one render pass, whether a series' cached draw data must be rebuilt or only moved
 * horizontally as a scrolling X axis advances. It then writes the resulting draw data and
 * coordinate arrays back into the series' buffers and records the processed maximum.
 * DrawStockSeries reads those same buffers for the same pass, using the buffer index from uxrwf
 * for pass 0 and single lists otherwise, and draws them or fills candle bodies point by point.
 * DrawConstantLines walks the view's constant-line list, draws each visible line bound to the
 * given X axis in the matching layer, caches its line draw data between calls and can mask it
 * through the stencil. It restores the anti-alias state it found on entry.
 */
using System;
using System.Collections.Concurrent;
using System.ComponentModel.Composition;
using System.Drawing.Drawing2D;
using System.IO;
using System.IO.Compression;
using System.Windows.Forms;
using Arction.ColorGradients;
using Arction.DataMath;
using Arction.DirectX;
using Arction.Geographics;
using Arction.Geographics.Exceptions;
using Arction.Geographics.Projections;
using Arction.Geometry;
using Arction.ImageProcessing;
using Arction.ImageProcessing.Operations;
using Arction.Licensing;
using Arction.RenderingDefinitions;
using Arction.RenderingEngine;
using Arction.RenderingEngine11;
using Arction.RenderingEngine9;
using Arction.SeriesProcessing;
using Arction.Shapefile;
using Arction.SignalProcessing;
using Arction.TransformationAlgorithms;
using Arction.WinForms.Charting.Animator;
using Arction.WinForms.Charting.Annotations;
using Arction.WinForms.Charting.Axes;
using Arction.WinForms.Charting.Axes.Markers;
using Arction.WinForms.Charting.Axes.Scales.SplitScale;
using Arction.WinForms.Charting.Axes.Ticks.Interlacing;
using Arction.WinForms.Charting.Axes.Ticks.Major;
using Arction.WinForms.Charting.Axes.Ticks.Minor;
using Arction.WinForms.Charting.Callouts;
using Arction.WinForms.Charting.Capabilities;
using Arction.WinForms.Charting.DataValidator;
using Arction.WinForms.Charting.DataValidator.StreamingTask;
using Arction.WinForms.Charting.Extensions;
using Arction.WinForms.Charting.LegendBoxing;
using Arction.WinForms.Charting.Levels;
using Arction.WinForms.Charting.LicenseManager;
using Arction.WinForms.Charting.PieChart;
using Arction.WinForms.Charting.SeriesXY;
using Arction.WinForms.Charting.SeriesXYZ;
using Arction.WinForms.Charting.Shapes;
using Arction.WinForms.Charting.Tables;
using Arction.WinForms.Charting.TransFunctions;
using Arction.WinForms.Charting.Views.Animations;
using Arction.WinForms.Charting.Views.Data;
using Arction.WinForms.Charting.Views.ViewMap;
using Arction.WinForms.Charting.Views.ViewMap.CoordinateSystems;
using Arction.WinForms.Charting.Views.ViewMap.LayerBitmap;
using Arction.WinForms.Charting.Views.ViewMap.LayerDLS;
using Arction.WinForms.Charting.Views.ViewMap.LayerDLS.DownloadSegments;
using Arction.WinForms.Charting.Views.ViewMap.LayerDLS.DownloadSegments.Data;
using Arction.WinForms.Charting.Views.ViewMap.LayerDLS.GarbageDisposal;
using Arction.WinForms.Charting.Views.ViewMap.LayerDLS.Sources;
using Arction.WinForms.Charting.Views.ViewMap.LayerDLS.Sources.Task;
using Arction.WinForms.Charting.Views.ViewPolar;
using Arction.WinForms.Charting.Views.ViewRadar;
using Arction.WinForms.Charting.Views.ViewSmith;
using Arction.WinForms.Charting.Views.ViewXY;
using Arction.WinForms.Charting.Views.ViewXYZ;
using Arction.WinForms.Charting.Views.ViewXYZ.Effects;
using Arction.WinForms.Charting.Views.ViewXYZ.Effects.Timelapse;
using Arction.WinForms.Charting.Views.Zoom;
using Color = System.Drawing.Color;
using ColorBlend = System.Drawing.Drawing2D.ColorBlend;
using Path = System.IO.Path;
using Point = System.Drawing.Point;
using Size = System.Drawing.Size;

namespace Arction.WinForms.Charting
{
    public sealed partial class LightningChart : UserControl, IChartNode, IChartNodeInt, IDisposable
    {
        /// <summary>
        /// Refreshes one stock series for a render pass. Pass 0 writes into the buffer picked by
        /// uxrwf (qqged, qqgee, qqgef and qqgej); any other pass writes into the single lists
        /// qqgeg, qqgeh, qqgei and qqgek. minimum and maximum are the visible X range. startValue
        /// can be replaced by qqgep when newer data exists. The final store of maximum into qqgbp
        /// is what the next call measures the scroll distance against, so DrawStockSeries must run
        /// after this for the same pass.
        /// </summary>
        private void UpdateStockSeriesData(Arction.WinForms.Charting.SeriesXY.StockSeries series, double minimum, double maximum, int pass, double startValue)
        {
            // Missing axis references are resolved once through ylogk. If either is still null,
            // the series cannot be placed, so the method returns before touching any buffer or
            // qqgbp.
            if (series.qqffl == null || series.qqffm == null)
            {
                series.ylogk(m_viewXY);
            }
            if (series.qqffl == null || series.qqffm == null)
            {
                return;
            }
            bool shiftOnly = false;
            float shift = 0f;
            Arction.WinForms.Charting.Axes.AxisX axisX = series.qqffl;
            // The per-pass rebuild flag in qqfwg is raised by the axis only for pass 0, and only
            // when qqgtl is not negative. It stays set until a rebuild clears it further down.
            if (axisX.mhwpo(pass) && pass == 0 && !(0 > axisX.qqgtl))
            {
                series.qqfwg[pass] = true;
            }
            bool rebuild = series.qqfwg[pass];
            int bufferIndex = series.uxrwf();
            // For pass 0, a rebuild is forced when qqgee and qqged are both empty, when either
            // holds a null first entry, or when qqget is set and qqgef is empty or null at its
            // head. The two qqget clauses differ only in style, so with qqget any style needs
            // qqgef.
            if (pass == 0)
            {
                if (series.qqgee[bufferIndex].ocxvy.Count + series.qqged[bufferIndex].ocxvy.Count < 1 || (0 < series.qqgee[bufferIndex].ocxvy.Count && (object)series.qqgee[bufferIndex].ocxvy[0] == null || (0 < series.qqged[bufferIndex].ocxvy.Count && (object)series.qqged[bufferIndex].ocxvy[0] == null || (series.qqget && series.m_style == StockStyle.OptimizedCandleStick && (series.qqgef[bufferIndex].ocxvy.Count < 1 || (object)series.qqgef[bufferIndex].ocxvy[0] == null) || series.qqget && series.m_style != StockStyle.OptimizedCandleStick && (series.qqgef[bufferIndex].ocxvy.Count < 1 || (object)series.qqgef[bufferIndex].ocxvy[0] == null)))))
                {
                    rebuild = true;
                }
            }
            else if (series.qqgeh.Count + series.qqgeg.Count < 1 || series.qqget && series.m_style == StockStyle.OptimizedCandleStick && series.qqgei.Count < 1)
            {
                rebuild = true;
            }
            // -1 stays unless the axis has qqgtn set and the series holds points, with qqgdv as
            // the count. In that case the date of the last point (index qqgdv - 1) is converted to
            // an axis value.
            double lastPointValue = -1;
            bool dataBehind = false;
            if (axisX.qqgtn && series.qqgdv > 0)
            {
                lastPointValue = axisX.DateTimeToAxisValue(series.m_aDataPoints[series.qqgdv - 1].Date);
                // qqgep below the last point's value means points exist past what was built. For
                // example, qqgep = 100 and a last point at 105 set dataBehind, and the build
                // restarts from 100.
                if (series.qqgep < lastPointValue)
                {
                    dataBehind = true;
                    startValue = series.qqgep;
                }
            }
            series.qqfem = series.IsHighlighted();
            Arction.RenderingEngine.DrawData firstData, secondData, thirdData;
            Arction.RenderingDefinitions.StockSeriesPointCoordinates[] coordinates;
            // The rebuild branch snapshots qqgep (pass 0) or qqgeq (pass 1) before uxrvy runs and
            // reads it again afterwards. Any change made during the build then shows up as the
            // scroll shift. A pass other than 0 or 1 keeps previousValue at 0.
            if (rebuild | dataBehind)
            {
                series.qqgeu = startValue;
                series.qqfwg[pass] = false;
                int offset = 0;
                double previousValue = 0;
                if (pass == 0)
                {
                    offset = 0;
                    previousValue = series.qqgep;
                }
                else if (pass == 1)
                {
                    offset = 0;
                    previousValue = series.qqgeq;
                }
                double extra = 0;
                // Builds coordinates for the visible range using dsuza and the view's left and
                // right margins. offset and extra are always 0 on this path.
                Arction.RenderingDefinitions.StockSeriesPointCoordinates[] newCoordinates = series.uxrvy(minimum, maximum, dsuza, m_viewXY.m_iMarginLeft, m_viewXY.m_iMarginRight, pass, startValue, offset, extra);
                double currentValue = 0;
                if (pass == 0)
                {
                    currentValue = series.qqgep;
                }
                else
                {
                    currentValue = series.qqgeq;
                }
                // A shift is only produced for a qqgtn axis in Scrolling mode whose previous value
                // is set, i.e. not double.MinValue. mhwpr maps axis values to a coordinate, so if
                // qqgbp maps to 500 and maximum to 480, the shift is 20. Without data behind, the
                // before and after values of qqgep or qqgeq are used instead.
                if (axisX.qqgtn && previousValue != double.MinValue && axisX.m_enumScrollMode == XAxisScrollMode.Scrolling)
                {
                    if (dataBehind)
                    {
                        shift = (axisX.mhwpr(series.qqgbp, false, null) - axisX.mhwpr(maximum, false, null));
                    }
                    else
                    {
                        shift = (axisX.mhwpr(previousValue, false, null) - axisX.mhwpr(currentValue, false, null));
                    }
                }
                // uxrwd receives the new coordinates by reference, and only when uxrvy returned
                // some.
                if (newCoordinates != null)
                {
                    series.uxrwd(pass, ref newCoordinates);
                }
            }
            else if (axisX.qqgtn)
            {
                // No rebuild is needed here. In Scrolling mode the cached data is moved by the
                // distance between the previous and the new maximum, adjusted through khrxp.
                // shiftOnly makes pass 0 reuse the cached data instead of combining it.
                if (axisX.m_enumScrollMode == XAxisScrollMode.Scrolling)
                {
                    shift = (axisX.mhwpr(series.qqgbp, false, null) - axisX.mhwpr(maximum, false, null));
                    shift = khrxp(series, shift);
                }
                shiftOnly = true;
            }
            // Every output starts null, so a branch that produces nothing leaves its buffer
            // untouched in the stores below.
            firstData = null;
            secondData = null;
            thirdData = null;
            coordinates = null;
            if (pass == 0)
            {
                // Only Scrolling mode applies shift to the cached pass 0 data. Both sub-paths end
                // by passing the shift to uxrwj.
                if (axisX.m_enumScrollMode == XAxisScrollMode.Scrolling)
                {
                    // Shift-only path: the cached draw data is moved by shift instead of being
                    // rebuilt. The first coordinate array of this buffer is taken before this
                    // buffer's list is cleared; uxrwk then offsets it, and it is added back
                    // further down.
                    if (shiftOnly)
                    {
                        firstData = m_rd.ShiftDataX(series.qqged[bufferIndex].ocxvy, shift);
                        secondData = m_rd.ShiftDataX(series.qqgee[bufferIndex].ocxvy, shift);
                        thirdData = m_rd.ShiftDataX(series.qqgef[bufferIndex].ocxvy, shift);
                        coordinates = series.qqgej[bufferIndex][0];
                        series.qqgej[bufferIndex].Clear();
                        series.uxrwk(ref coordinates, shift);
                    }
                    else
                    {
                        // When the previous maximum lies beyond the new one, the shift is dropped
                        // to 0 so combined data is not moved backwards. CombineDrawData and uxrwl
                        // merge each list's entries, applying the shift.
                        if (series.qqgbp > maximum)
                        {
                            shift = 0;
                        }
                        firstData = m_rd.CombineDrawData(series.qqged[bufferIndex].ocxvy, shift, true);
                        secondData = m_rd.CombineDrawData(series.qqgee[bufferIndex].ocxvy, shift, true);
                        thirdData = m_rd.CombineDrawData(series.qqgef[bufferIndex].ocxvy, shift, true);
                        coordinates = series.uxrwl(series.qqgej[bufferIndex], shift);
                    }
                    series.uxrwj(shift);
                }
                else
                {
                    // Outside Scrolling mode shift was never assigned and is still 0, so uxrwl
                    // merges the coordinates without offset.
                    firstData = m_rd.CombineDrawData(series.qqged[bufferIndex].ocxvy, false, true);
                    secondData = m_rd.CombineDrawData(series.qqgee[bufferIndex].ocxvy, false, true);
                    thirdData = m_rd.CombineDrawData(series.qqgef[bufferIndex].ocxvy, false, true);
                    coordinates = series.uxrwl(series.qqgej[bufferIndex], shift);
                }
                // iuqir puts the merged or shifted data back into the buffer slot. A null result
                // is skipped, so the buffer keeps what it had.
                if ((object)firstData != null)
                {
                    series.qqged[bufferIndex].iuqir(firstData);
                }
                if ((object)secondData != null)
                {
                    series.qqgee[bufferIndex].iuqir(secondData);
                }
                if ((object)thirdData != null)
                {
                    series.qqgef[bufferIndex].iuqir(thirdData);
                }
                // In the shift-only path qqgej was cleared above, so after this Add it holds
                // exactly the shifted array.
                if (coordinates != null)
                {
                    series.qqgej[bufferIndex].Add(coordinates);
                }
            }
            else
            {
                // Pass 1 has no shift-only branch: even when only a shift was computed, its lists
                // are combined with that shift. Here uxrwj runs before uxrwl, while pass 0 calls
                // it after.
                if (axisX.m_enumScrollMode == XAxisScrollMode.Scrolling)
                {
                    firstData = m_rd.CombineDrawData(series.qqgeg, shift, true);
                    secondData = m_rd.CombineDrawData(series.qqgeh, shift, true);
                    thirdData = m_rd.CombineDrawData(series.qqgei, shift, true);
                    series.uxrwj(shift);
                    coordinates = series.uxrwl(series.qqgek, shift);
                }
                else
                {
                    firstData = m_rd.CombineDrawData(series.qqgeg, false, true);
                    secondData = m_rd.CombineDrawData(series.qqgeh, false, true);
                    thirdData = m_rd.CombineDrawData(series.qqgei, false, true);
                    coordinates = series.uxrwl(series.qqgek, shift);
                }
                // The single lists are appended to with Add, unlike the buffer slots of pass 0,
                // which go through iuqir.
                if ((object)firstData != null)
                {
                    series.qqgeg.Add(firstData);
                }
                if ((object)secondData != null)
                {
                    series.qqgeh.Add(secondData);
                }
                if ((object)thirdData != null)
                {
                    series.qqgei.Add(thirdData);
                }
                if (coordinates != null)
                {
                    series.qqgek.Add(coordinates);
                }
            }
            // Stored even when nothing was rebuilt, so every call measures the shift from the
            // maximum of the call before.
            series.qqgbp = maximum;
        }

        /// <summary>
        /// Draws what UpdateStockSeriesData cached for the same pass and buffer index. Pass 0 reads
        /// the buffer lists at uxrwf's index, other passes read the first entry of the single
        /// lists. It sets the clip first, and with qqget off it fills every body individually.
        /// </summary>
        private void DrawStockSeries(int pass, Arction.WinForms.Charting.SeriesXY.StockSeries series, Arction.RenderingDefinitions.RectangleRD clipRect)
        {
            int bufferIndex;
            // With m_bLimitYToStackSegment and a Stacked or Segmented layout, drawing is limited
            // to the Y axis segment band across the full clip width. clipRect itself is narrowed
            // too, because it is later passed to khrvm. With no layout object, Layered is assumed
            // and the whole clip is used.
            if (series.m_bLimitYToStackSegment)
            {
                float segmentTop = 0;
                float segmentHeight = 0;
                series.qqffm.GetGraphSegmentTopAndHeight(out segmentTop, out segmentHeight);
                YAxesLayout layout = YAxesLayout.Layered;
                if (m_viewXY.m_axisLayout != null)
                {
                    layout = m_viewXY.m_axisLayout.m_YAxesLayout;
                }
                if (layout == YAxesLayout.Stacked || layout == YAxesLayout.Segmented)
                {
                    Arction.RenderingDefinitions.RectangleRD segmentRect = new Arction.RenderingDefinitions.RectangleRD(clipRect.Left, segmentTop, clipRect.Width, segmentHeight);
                    clipRect.Intersect(segmentRect);
                    m_rd.SetClipRect(segmentRect);
                }
                else
                {
                    m_rd.SetClipRect(clipRect);
                }
            }
            else
            {
                m_rd.SetClipRect(clipRect);
            }
            bufferIndex = series.uxrwf();
            // The count checks let an empty buffer or list draw nothing instead of failing on
            // index 0.
            if (pass == 0)
            {
                if (0 < series.qqged.Count && 0 < series.qqged[bufferIndex].ocxvy.Count)
                {
                    m_rd.DrawWithDrawData(series.qqged[bufferIndex].ocxvy[0]);
                }
                if (0 < series.qqgee.Count && 0 < series.qqgee[bufferIndex].ocxvy.Count)
                {
                    m_rd.DrawWithDrawData(series.qqgee[bufferIndex].ocxvy[0]);
                }
            }
            else
            {
                if (0 < series.qqgeg.Count)
                {
                    m_rd.DrawWithDrawData(series.qqgeg[0]);
                }
                if (0 < series.qqgeh.Count)
                {
                    m_rd.DrawWithDrawData(series.qqgeh[0]);
                }
            }
            // With qqget set, CandleStick fills each body from the cached coordinates,
            // OptimizedCandleStick draws the prebuilt qqgef or qqgei data, and other styles draw
            // nothing further.
            if (series.qqget)
            {
                if (series.m_style == StockStyle.CandleStick)
                {
                    Arction.RenderingDefinitions.StockSeriesPointCoordinates[] coordinates = null;
                    // Pass 0 takes the first coordinate array of the current buffer and pass 1 the
                    // first of qqgek. With neither available, nothing is filled.
                    if (pass == 0 && 0 < series.qqgej.Count && 0 < series.qqgej[bufferIndex].Count)
                    {
                        coordinates = series.qqgej[bufferIndex][0];
                    }
                    else if (pass == 1 && 0 < series.qqgek.Count)
                    {
                        coordinates = series.qqgek[0];
                    }
                    if (coordinates == null)
                    {
                        return;
                    }
                    for (int count = coordinates.Length, index = 0; index < count; index++)
                    {
                        Arction.RenderingDefinitions.StockSeriesPointCoordinates point = coordinates[index];
                        // The fill object belongs to the series and is shared by all points. Its
                        // two colours are therefore overridden per point, with qqgel/qqgem for up
                        // bodies and qqgen/qqgeo for down bodies, and restored right after khrvm.
                        Arction.RenderingDefinitions.PointFloat offset = new Arction.RenderingDefinitions.PointFloat(0.5f, 0.5f);
                        Fill fill = (point.CloseAboveOpen ? series.m_fillUp : series.m_fillDown);
                        Arction.RenderingDefinitions.ColorRD savedColor = fill.qqfef;
                        Arction.RenderingDefinitions.ColorRD savedGradientColor = fill.qqfej;
                        fill.qqfef = (point.CloseAboveOpen ? series.qqgel : series.qqgen);
                        fill.qqfej = (point.CloseAboveOpen ? series.qqgem : series.qqgeo);
                        khrvm(point.Range, offset, fill, true, clipRect, 0, series.m_border.Style, (float)series.m_border.m_dWidth, series.m_border.qqfdz, series.m_border.qqfea, series.qqgdk != null);
                        fill.qqfef = savedColor;
                        fill.qqfej = savedGradientColor;
                    }
                    return;
                }
                if (series.m_style == StockStyle.OptimizedCandleStick)
                {
                    if (pass == 0)
                    {
                        if (0 < series.qqgef.Count && 0 < series.qqgef[bufferIndex].ocxvy.Count)
                        {
                            m_rd.DrawWithDrawData(series.qqgef[bufferIndex].ocxvy[0]);
                            return;
                        }
                    }
                    else if (0 < series.qqgei.Count)
                    {
                        m_rd.DrawWithDrawData(series.qqgei[0]);
                        return;
                    }
                }
            }
            else
            {
                // With qqget off, each body gets its own width from qqgev and its own ARGB colours
                // from qqgey/qqgez (up) or qqgfa/qqgfb (down). These arrays are read at the
                // coordinate index, so each needs at least coordinates.Length entries.
                Arction.RenderingDefinitions.StockSeriesPointCoordinates[] coordinates = null;
                if (pass == 0 && 0 < series.qqgej.Count && 0 < series.qqgej[bufferIndex].Count)
                {
                    coordinates = series.qqgej[bufferIndex][0];
                }
                else if (pass == 1 && 0 < series.qqgek.Count)
                {
                    coordinates = series.qqgek[0];
                }
                if (coordinates == null)
                {
                    return;
                }
                for (int count = coordinates.Length, index = 0; index < count; index++)
                {
                    Arction.RenderingDefinitions.StockSeriesPointCoordinates point = coordinates[index];
                    Arction.RenderingDefinitions.PointFloat offset = new Arction.RenderingDefinitions.PointFloat(0.5f, 0.5f);
                    Fill fill = (point.CloseAboveOpen ? series.m_fillUp : series.m_fillDown);
                    Arction.RenderingDefinitions.ColorRD savedColor = fill.qqfef;
                    Arction.RenderingDefinitions.ColorRD savedGradientColor = fill.qqfej;
                    Arction.RenderingDefinitions.RectangleRD rect = coordinates[index].Range;
                    // Re-centres the body on its range at the per-point width. Range X 100 and
                    // width 10 with qqgev 4 gives a centre of 105, X 103 and width 4.
                    rect.X = (rect.X + rect.Width / 2f - series.qqgev[index] / 2f);
                    rect.Width = (float)series.qqgev[index];
                    if (point.CloseAboveOpen)
                    {
                        fill.qqfef = Arction.RenderingDefinitions.ColorRD.FromArgb(series.qqgey[index]);
                        fill.qqfej = Arction.RenderingDefinitions.ColorRD.FromArgb(series.qqgez[index]);
                    }
                    else
                    {
                        fill.qqfef = Arction.RenderingDefinitions.ColorRD.FromArgb(series.qqgfa[index]);
                        fill.qqfej = Arction.RenderingDefinitions.ColorRD.FromArgb(series.qqgfb[index]);
                    }
                    // A highlighted series blends each colour halfway toward dsuyf and bumps dsuyx
                    // when set to Blink, or halfway toward the simple highlight colour otherwise.
                    // qqfem follows the highlight state point by point.
                    if (series.IsHighlighted())
                    {
                        if (series.m_mouseHighlight == Highlight.Blink)
                        {
                            series.qqfem = true;
                            dsuyx++;
                            fill.qqfef = fill.qqfef.CalculateGradient(dsuyf, 50);
                            fill.qqfej = fill.qqfej.CalculateGradient(dsuyf, 50);
                        }
                        else
                        {
                            series.qqfem = true;
                            fill.qqfef = fill.qqfef.CalculateGradient(DefaultColors.SimpleHighlightGradient.xcxbf(), 50);
                            fill.qqfej = fill.qqfej.CalculateGradient(DefaultColors.SimpleHighlightGradient.xcxbf(), 50);
                        }
                    }
                    else
                    {
                        series.qqfem = false;
                    }
                    khrvm(rect, offset, fill, true, clipRect, 0, series.m_border.Style, (float)series.m_border.m_dWidth, series.m_border.qqfdz, series.m_border.qqfea, series.qqgdk != null);
                    fill.qqfef = savedColor;
                    fill.qqfej = savedGradientColor;
                }
            }
        }

        /// <summary>
        /// Draws the constant lines bound to axisX that belong to the given layer. Pass 0 takes
        /// horizontal extents from the axis' qqgtj, other passes from qqgtk. A line's cached draw
        /// data in qqfwn survives between calls unless the axis asks for a rebuild or the highlight
        /// state changes. An empty or null line list returns before any render state is changed.
        /// </summary>
        private void DrawConstantLines(Arction.WinForms.Charting.Axes.AxisX axisX, eexei layer, int pass, Arction.RenderingDefinitions.RectangleRD clipRect)
        {
            if (m_viewXY.m_listConstantLineSeries == null || m_viewXY.m_listConstantLineSeries.Count < 1)
            {
                return;
            }
            // Each line switches anti-aliasing to its own style, so the entry state is saved here
            // and restored at the end.
            bool antiAlias = m_rd.AntiAliasActive();
            float segmentTop = 0;
            float segmentHeight = 0;
            float lineY;
            bool skip = false;
            YAxesLayout layout = YAxesLayout.Layered;
            if (m_viewXY.m_axisLayout != null)
            {
                layout = m_viewXY.m_axisLayout.m_YAxesLayout;
            }
            foreach (ConstantLine line in m_viewXY.m_listConstantLineSeries)
            {
                // Lines with a negative axis index or that are hidden are skipped. For the rest,
                // axes are resolved through ylogk when qqhfh reports them unset. An X assignment
                // rejected by lfmzi throws ChartException, and the Y assignment is only checked
                // for lines on this X axis.
                if (line.m_iAssignXAxisIndex >= 0 && line.m_iAssignYAxisIndex >= 0 && line.m_bVisible)
                {
                    if (!line.qqhfh(m_viewXY))
                    {
                        line.ylogk(m_viewXY);
                    }
                    if (!m_viewXY.lfmzi(line))
                    {
                        throw new ChartException(this, MessageType.InvalidAxisIndexForSeries, "s.AssignXAxis", false);
                    }
                    if ((object)line.qqffl == (object)axisX)
                    {
                        if (!m_viewXY.lfmzj(line))
                        {
                            throw new ChartException(this, MessageType.InvalidAxisIndexForSeries, "s.AssignYAxis", false);
                        }
                        bool drawNow;
                        // Behind lines are drawn only in layer ipmll, other lines only in tilln,
                        // so each line appears in exactly one of those two layers.
                        if (line.m_bIsBehind && layer == eexei.ipmll)
                        {
                            drawNow = true;
                        }
                        else if (!line.m_bIsBehind)
                        {
                            drawNow = layer == eexei.tilln;
                        }
                        else
                        {
                            drawNow = false;
                        }
                        if (drawNow)
                        {
                            Arction.WinForms.Charting.Axes.AxisY axisY = line.qqffm;
                            axisY.GetGraphSegmentTopAndHeight(out segmentTop, out segmentHeight);
                            // qqhfq can set skip, which suppresses drawing. skip is declared
                            // outside the loop and not reset per line.
                            line.qqhfq(ref skip);
                            if (!skip)
                            {
                                // The cached line data is dropped when a shadow is on with
                                // highlighting enabled, when qqfer differs from qqfes, or when the
                                // line is highlighted. That forces the rebuild below, so highlight
                                // colours and widths take effect.
                                if (line.qqfer != ShadowType.Off && line.m_mouseHighlight != Highlight.Off || (line.qqfer != line.qqfes || line.IsHighlighted()))
                                {
                                    Arction.RenderingEngine.DrawData.DisposeAndNull(ref line.qqfwn);
                                }
                                m_rd.EnableAntiAlias(line.m_lineStyle.m_enumAntiAliasing == LineAntialias.Normal);
                                // gap stays -1 unless qqgts points at a valid entry of qqgua, in
                                // which case that entry's gap is used.
                                float gap = -1f;
                                bool reversed = axisX.m_bReversed;
                                if (axisX.qqgts != null && 0 <= axisX.qqgts.acfok)
                                {
                                    gap = (float)axisX.qqgua[axisX.qqgts.acfok].m_dGap;
                                }
                                float leftValue;
                                if (pass != 0)
                                {
                                    leftValue = (line.qqffl.qqgtk.Left);
                                }
                                else
                                {
                                    leftValue = (line.qqffl.qqgtj.Left);
                                }
                                float left = leftValue;
                                float rightValue;
                                if (pass != 0)
                                {
                                    rightValue = (line.qqffl.qqgtk.Right);
                                }
                                else
                                {
                                    rightValue = (line.qqffl.qqgtj.Right);
                                }
                                float right = rightValue;
                                // mhwpo(pass) marks an axis change. It forces a new draw data
                                // build here and its disposal after drawing, so a rebuilt line is
                                // not kept for the next call.
                                bool rebuild = axisX.mhwpo(pass);
                                Arction.RenderingDefinitions.RectangleRD lineClip;
                                if ((object)line.qqfwn == null | rebuild)
                                {
                                    if ((object)line.qqfwn != null)
                                    {
                                        Arction.RenderingEngine.DrawData.DisposeAndNull(ref line.qqfwn);
                                    }
                                    // The line's value is mapped into its Y axis segment and
                                    // rounded to a whole pixel row.
                                    lineY = MathRoutines.RoundToInt(axisY.egjfg(line.m_dValue, segmentTop, segmentHeight));
                                    // While qqgts exists and a rebuild runs, one edge comes from
                                    // qqgts.acfol plus or minus gap, and the other from qqfua
                                    // stored by the previous rebuild, unless qqftz is set.
                                    // Unreversed, acfol.Right 300 and gap 5 give right = 305 and
                                    // store 305 in qqfua. A reversed axis mirrors this on the left
                                    // edge.
                                    if (axisX.qqgts != null && rebuild)
                                    {
                                        if (reversed)
                                        {
                                            if (!line.qqftz)
                                            {
                                                right = line.qqfua;
                                            }
                                            left = (int)(axisX.qqgts.acfol.Left - gap);
                                            line.qqfua = left;
                                        }
                                        else
                                        {
                                            if (!line.qqftz)
                                            {
                                                left = line.qqfua;
                                            }
                                            right = axisX.qqgts.acfol.Right + gap;
                                            line.qqfua = (int)right;
                                        }
                                    }
                                    // Both passes store the same band: from dsuzd, width dsuzc -
                                    // dsuzd - dsuze, height the truncated line width. The top is
                                    // truncated too, so lineY 200 and width 3 give a top of
                                    // (int)198.5 = 198 and a height of 3.
                                    if (pass == 0)
                                    {
                                        line.qqftn = new Arction.RenderingDefinitions.RectangleRD((float)(dsuzd), (float)(int)(lineY - line.m_lineStyle.m_dWidth / 2.0), (float)(dsuzc - dsuzd - dsuze), (float)(int)line.m_lineStyle.m_dWidth);
                                    }
                                    else
                                    {
                                        line.qqftn = new Arction.RenderingDefinitions.RectangleRD((float)(dsuzd), (float)(int)(lineY - line.m_lineStyle.m_dWidth / 2.0), (float)(dsuzc - dsuzd - dsuze), (float)(int)line.m_lineStyle.m_dWidth);
                                    }
                                    // Highlighted lines are built 2 pixels wider with their colour
                                    // blended halfway toward dsuyf (Blink, which also bumps dsuyx)
                                    // or toward the simple highlight colour. Both variants span
                                    // from dsvge to dsuza - dsvgg at lineY.
                                    if (line.IsHighlighted())
                                    {
                                        Arction.RenderingDefinitions.ColorRD highlightColor = ((DefaultColors.SimpleHighlightGradient)).xcxbf();
                                        float extraWidth = 0f;
                                        if (line.m_mouseHighlight == Highlight.Blink)
                                        {
                                            line.qqfem = true;
                                            highlightColor = dsuyf;
                                            dsuyx = dsuyx + 1;
                                            extraWidth = 2.0f;
                                        }
                                        else
                                        {
                                            line.qqfem = true;
                                            highlightColor = ((DefaultColors.SimpleHighlightGradient)).xcxbf();
                                            extraWidth = 2.0f;
                                        }
                                        line.qqfwn = m_rd.MakeLineDrawData(new Arction.RenderingDefinitions.PointFloat[]
                                        {
                                            new Arction.RenderingDefinitions.PointFloat((float)dsvge, lineY),
                                            new Arction.RenderingDefinitions.PointFloat((float)(dsuza - dsvgg), lineY)
                                        }, false, (float)(line.m_lineStyle.m_dWidth + extraWidth), line.m_lineStyle.m_enumPattern, line.m_lineStyle.m_iPatternScale, line.m_lineStyle.m_enumAntiAliasing, line.m_lineStyle.qqfef.CalculateGradient(highlightColor, 50).ToArgb(), line.m_lineStyle.qqfeq, true, false);
                                    }
                                    else
                                    {
                                        line.qqfem = false;
                                        line.qqfwn = m_rd.MakeLineDrawData(new Arction.RenderingDefinitions.PointFloat[]
                                        {
                                            new Arction.RenderingDefinitions.PointFloat((float)dsvge, lineY),
                                            new Arction.RenderingDefinitions.PointFloat((float)(dsuza - dsvgg), lineY)
                                        }, false, (float)line.m_lineStyle.m_dWidth, line.m_lineStyle.m_enumPattern, line.m_lineStyle.m_iPatternScale, line.m_lineStyle.m_enumAntiAliasing, line.m_lineStyle.qqfef.ToArgb(), line.m_lineStyle.qqfeq, true, false);
                                    }
                                }
                                // The line clip keeps clipRect's vertical extent and narrows
                                // horizontally to the computed left and right edges. qqftz is then
                                // cleared, so the next rebuild reads qqfua as its fixed edge.
                                lineClip = clipRect;
                                lineClip.X = left;
                                lineClip.Width = right - left;
                                line.qqftz = false;
                                bool bDifferentStencil = true;
                                // In a Stacked or Segmented layout with m_bLimitYToStackSegment,
                                // the clip is also limited to the Y segment band inside clipRect.
                                // The plain line clip is then not applied.
                                if (line.m_bLimitYToStackSegment)
                                {
                                    if (layout == YAxesLayout.Stacked || layout == YAxesLayout.Segmented)
                                    {
                                        Arction.RenderingDefinitions.RectangleRD segmentClip = new Arction.RenderingDefinitions.RectangleRD(lineClip.Left, segmentTop, lineClip.Width, segmentHeight);
                                        segmentClip.Intersect(clipRect);
                                        m_rd.SetClipRect(segmentClip);
                                        bDifferentStencil = false;
                                    }
                                }
                                if (bDifferentStencil)
                                {
                                    m_rd.SetClipRect(lineClip);
                                }
                                // With qqgdk set, the stencil is cleared at dsvbm and dsvft is
                                // drawn into it. The area built by khrud from the X axis range and
                                // the Y segment is then removed, so the line shows only where the
                                // stencil allows. The temporary draw data is disposed at once, and
                                // the stencil is disabled after drawing.
                                if (line.qqgdk != null)
                                {
                                    m_rd.ClearStencil(dsvbm, 0);
                                    m_rd.DrawDataAsStencil(dsvft);
                                    Arction.RenderingEngine.DrawData stencilData = this.khrud(line, axisX.m_dMinimum, axisX.m_dMaximum, segmentTop, segmentHeight);
                                    m_rd.ClearDataFromStencil(stencilData);
                                    Arction.RenderingEngine.DrawData.Dispose(stencilData);
                                }
                                else
                                {
                                    line.qqgdl = null;
                                }
                                m_rd.DrawWithDrawData(line.qqfwn);
                                if (line.qqgdk != null)
                                {
                                    m_rd.DisableStencil();
                                }
                                if (rebuild)
                                {
                                    Arction.RenderingEngine.DrawData.DisposeAndNull(ref line.qqfwn);
                                }
                            }
                        }
                    }
                }
            }
            // Restores the anti-alias state saved on entry, which any drawn line may have changed.
            m_rd.EnableAntiAlias(antiAlias);
        }
    }
}
