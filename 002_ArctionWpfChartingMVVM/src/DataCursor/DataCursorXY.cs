/*
 * Implements the XY-view data cursor: it finds the data point nearest to a screen coordinate and
 * prepares what is drawn and listed for it. xcnvv gathers the 2D series that take part in cursor
 * tracking, picks the closest point and records its series in the per-cursor state object xmjhw.
 * UpdateLabels then formats that point's X and Y values through FormatCursorValue and builds
 * triangle-strip geometry for the value labels at the axes. AddSeriesResults adds rows for the
 * winner and for any tied series through mwtki. xchuf and xchud only draw the data prepared in
 * xcnvv, so xcnvv must run first on each update.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using Arction.Wpf.ChartingMVVM.Axes;
using Arction.Wpf.ChartingMVVM.SeriesXY;
using Arction.Wpf.ChartingMVVM.TypeConverters;
using Arction.Wpf.ChartingMVVM.Views;
using Arction.Wpf.ChartingMVVM.Views.ViewXY;
using Arction.RenderingDefinitions;
using Arction.RenderingEngine;

namespace Arction.Wpf.ChartingMVVM.DataCursor
{
    /// <summary>
    /// Represents a data cursor for XY-chart.
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(GeneralTypeConverter))]
    [Description("DataCursor shows information about the closest data value to the mouse cursor.")]
    public class DataCursorXY : DataCursor
    {
        /// <summary>
        /// Per-cursor working state: the tracked series (njead), the formatted X, Y and tag strings
        /// (njeae, njeaf, njeag), the measured label rectangles, and the label vertex arrays and
        /// draw data. It is not serialized, and xcnvv recreates it if xcnvw has set it to null.
        /// </summary>
        [NonSerialized]
        internal ryecx xmjhw;

        /// <summary>
        /// Backing field for the LineStyle dependency property; xchue reads width, pattern, pattern
        /// scale and anti-aliasing straight from this field rather than through the property.
        /// </summary>
        internal LineStyle m_lineStyle;

        /// <summary>
        /// xmjkc is compared against xmjke in UpdateLabels: once it drops below three quarters of
        /// xmjke, xmjke follows it down and the view's xmihf takes the current X label size.
        /// Example: xmjke 100 and xmjkc 70 gives 70 &lt; 300/4 = 75, so xmjke becomes 70.
        /// </summary>
        [NonSerialized]
        internal int xmjkc;

        /// <summary>
        /// xmjkd plays the same role for the Y-axis label as xmjkc does for the X-axis label,
        /// paired with xmjkf and the view's xmihg.
        /// </summary>
        [NonSerialized]
        internal int xmjkd;

        /// <summary>
        /// Grows to any larger xmjkc, and drops only when xmjkc falls below three quarters of its
        /// value.
        /// </summary>
        [NonSerialized]
        internal int xmjke;

        /// <summary>
        /// Grows to any larger xmjkd, and drops only when xmjkd falls below three quarters of its
        /// value.
        /// </summary>
        [NonSerialized]
        internal int xmjkf;

        /// <summary>
        /// Set in yspxo when the owner is a ViewXY and null otherwise; xcnvv and UpdateLabels
        /// dereference it, so the cursor must be attached to a ViewXY before tracking runs.
        /// </summary>
        [NonSerialized]
        private ViewXY m_viewXY;

        #region Constructors

        /// <summary>
        /// Creates <see cref="DataCursorXY"/> object. It will not be assigned to any chart node. Use this
        /// constructor for XAML capable purposes.
        /// </summary>
        public DataCursorXY()
            : this(null)
        {
        }

        /// <summary>
        /// The last format chosen for X values, kept between updates and passed by ref into
        /// FormatCursorValue. FormatCursorValue also falls back to it for either axis when the
        /// pixel tolerance is zero, NaN or infinite.
        /// </summary>
        [NonSerialized]
        string m_xValueFormat = ryehn.relyo(82331);

        /// <summary>
        /// Assigns a data cursor for a specific chart node.
        /// </summary>
        /// <param name="owner">An <see cref="IChartNode"/> that this data cursor is to be assigned to.</param>
        public DataCursorXY(IChartNode owner)
            : base(owner)
        {
            // Runs after the base constructor, so the owner is already assigned when the line
            // style and state are created.
            Init();
        }

        /// <summary>
        /// The fields must exist before InitDependencyValues, because that method reads them to
        /// seed the dependency properties. The line style starts with a dotted pattern.
        /// </summary>
        private void Init()
        {
            xmjhw = new ryecx();
            m_lineStyle = new LineStyle(this) { m_enumPattern = LinePattern.Dot };
            InitDependencyValues();
        }

        /// <summary>
        /// Returns true if either the base attach or the results object attach reports true. It
        /// also caches the owner as a ViewXY, or null if the owner is some other node.
        /// </summary>
        internal override bool yspxo(IChartNodeInt owner)
        {
            bool bRet = base.yspxo(owner);

            m_viewXY = owner as ViewXY;

            if (m_results != null)
            {
                bRet |= m_results.yspxo(this);
            }
            return bRet;
        }

        /// <summary>
        /// SetCurrentValue changes the effective property value without replacing a value set
        /// locally or through a binding. Because the same instance is pushed back,
        /// OnLineStyleChanged sees no change and returns early.
        /// </summary>
        private void InitDependencyValues()
        {
            m_lineStyle.btjbk();

            SetCurrentValue(TrackingPointStyleProperty, m_trackingPointStyle);

            SetCurrentValue(LineStyleProperty, m_lineStyle);
        }

        #endregion

        /// <summary>
        /// A different instance replaces and disposes the current one; passing the instance already
        /// held keeps it alive.
        /// </summary>
        private void SetLineStyle(LineStyle lineStyle)
        {
            if (m_lineStyle != null && m_lineStyle != lineStyle)
            {
                m_lineStyle.Dispose();
            }
            m_lineStyle = lineStyle;
        }

        /// <summary>
        /// The state object is released only when disposing, but the field is cleared in both
        /// cases; xcnvv recreates it lazily on the next tracking pass.
        /// </summary>
        internal override void xcnvw(bool disposing)
        {
            if (disposing && xmjhw != null)
            {
                xmjhw.idnns();
            }
            xmjhw = null;
        }

        internal override void FreeDrawData(ryebd drawData)
        {
            base.FreeDrawData(drawData);
        }

        /// <summary>
        /// Label fill color: the series color from veldv (white for non-XY nodes) goes to
        /// CalculateGradient with the chart background fill color and 50, and then gets alpha 200
        /// so the label stays partly transparent.
        /// </summary>
        internal override ColorRD xcnvx(ChartNode node)
        {
            ColorRD colorRD = ColorRD.White;
            SeriesBaseXY seriesBaseXY = node as SeriesBaseXY;
            if (seriesBaseXY != null)
            {
                colorRD = seriesBaseXY.veldv();
            }

            colorRD = colorRD.CalculateGradient(xmhzi.m_fillBackground.xmhzk, 50);
            colorRD = ColorRD.FromArgb(200, colorRD);
            return colorRD;
        }

        /// <summary>
        /// Label text color comes from the series' wwikp; nodes that are not XY series get white.
        /// </summary>
        internal override ColorRD xcnvy(ChartNode node)
        {
            ColorRD result = ColorRD.White;
            SeriesBaseXY seriesBaseXY = node as SeriesBaseXY;
            if (seriesBaseXY != null)
            {
                result = seriesBaseXY.wwikp();
            }
            return result;
        }

        /// <summary>
        /// Builds the hairline draw data into xmjhs, bounded one pixel inside the view margins.
        /// Each arm stops half the tracking-point size short of the cursor point, leaving a gap for
        /// the marker. Example: coord.X 200 and marker width 10 give a horizontal gap from 195 to
        /// 205.
        /// </summary>
        internal override void xchue(IRenderingEngine engine, PointFloat coord)
        {
            ViewBase viewBase = xmhzh as ViewBase;

            float left = viewBase.m_iMarginLeft + 1;
            float top = viewBase.m_iMarginTop + 1;
            float right = xmhzi.rdxkc - viewBase.m_iMarginRight - 1;
            float bottom = xmhzi.rdxkb - viewBase.m_iMarginBottom - 1;
            float halfWidth = (float)m_trackingPointStyle.m_dWidth / 2f;
            float halfHeight = (float)m_trackingPointStyle.m_dHeight / 2f;

            engine.MakeLineDrawData(ref xmjhs, new PointFloat[] { new PointFloat(left, coord.Y), new PointFloat(coord.X - halfWidth, coord.Y), new PointFloat(coord.X + halfWidth, coord.Y), new PointFloat(right, coord.Y), new PointFloat(coord.X, top), new PointFloat(coord.X, coord.Y - halfHeight), new PointFloat(coord.X, coord.Y + halfHeight), new PointFloat(coord.X, bottom) }, true, (float)m_lineStyle.m_dWidth, m_lineStyle.m_enumPattern, m_lineStyle.m_iPatternScale, m_lineStyle.m_enumAntiAliasing, m_lineStyle.xmhzu, LineJointMitering.Inside);
        }

        /// <summary>
        /// Returns the screen position of the nearest tracked data point, or (NaN, NaN) when
        /// nothing qualifies, and prepares labels, result rows and cursor drawing for that point.
        /// </summary>
        internal override PointFloat xcnvv(IRenderingEngine engine, PointFloat coord, bool refresh)
        {
            // Recreated here because xcnvw clears the field when the cursor is released.
            if (xmjhw == null)
            {
                xmjhw = new ryecx();
            }

            // Only series that implement the point-cursor interface and have cursor tracking
            // enabled take part; all others are skipped.
            IList<IDataCursor<PointDouble2D>> trackedSeries = new List<IDataCursor<PointDouble2D>>();
            foreach (SeriesBaseXY seriesItem in m_viewXY.GetAll2DSeries())
            {
                IDataCursor<PointDouble2D> dataCursor = seriesItem as IDataCursor<PointDouble2D>;
                if (dataCursor != null && seriesItem.m_bEnableCursorTracking)
                {
                    trackedSeries.Add(dataCursor);
                }
            }

            // Starts at float.MaxValue so the first qualifying series always wins the first
            // comparison.
            float minDistance = float.MaxValue;
            PointFloat result = new PointFloat(float.NaN, float.NaN);

            // Cleared before the search, so a miss leaves null. UpdateLabels reads that null as
            // "no hit" and zeroes the label sizes.
            xmjhw.njead = null;

            PointDouble2D point = new PointDouble2D(double.NaN, double.NaN);

            // Collects series whose nearest point ties with the winner, so they also get rows in
            // the result table.
            List<IDataCursor<PointDouble2D>> equalSeries = new List<IDataCursor<PointDouble2D>>(10);
            foreach (IDataCursor<PointDouble2D> cursorSeries in trackedSeries)
            {
                SeriesBaseXY seriesBaseXY = cursorSeries as SeriesBaseXY;
                AxisX xAxis = seriesBaseXY.xmiaq;
                ryecr segment = null;

                // When fpfkt is false or fpfkr finds nothing for this pixel column, the axis'
                // xmjos segment is used. Otherwise the segment fpfkr returned is used.
                if (!xAxis.fpfkt() || !xAxis.fpfkr((int)coord.X, 0, out segment))
                {
                    segment = xAxis.xmjos;
                }
                else if (segment == null && !seriesBaseXY.m_bContinuousOverScaleBreak)
                {
                    continue;
                }

                // Series continuous over scale breaks skip the segment containment test; the
                // short-circuit also keeps a null segment from being dereferenced.
                if (seriesBaseXY.m_bContinuousOverScaleBreak || segment.cunxg.Contains(coord))
                {
                    PointFloat nearestCoord;
                    float distance;
                    PointDouble2D nearestDataPoint = cursorSeries.GetNearestDataPoint(coord, this, out nearestCoord, out distance);
                    // A NaN Y means the series offered no usable point near the cursor.
                    if (!double.IsNaN(nearestDataPoint.Y))
                    {
                        // For stock series only the horizontal offset decides whether a bar is
                        // hit, and it must lie within half the wider of item and stick width.
                        // Example: widths 9 and 3 allow (9 + 1) / 2 = 5 pixels by integer
                        // division. The ranking distance then becomes the squared vertical offset.
                        if (cursorSeries is StockSeries)
                        {
                            distance = Math.Abs(nearestCoord.X - coord.X);
                            int stockWidth = Math.Max(((StockSeries)cursorSeries).m_iItemWidth, ((StockSeries)cursorSeries).m_iStickWidth);
                            if (!(distance <= (stockWidth + 1) / 2))
                            {
                                continue;
                            }
                            distance = nearestCoord.Y - coord.Y;
                            distance *= distance;
                        }
                        else
                        {
                            // The distance the series returned is replaced by MathRoutines.inggy
                            // of the two points, so the ranking here does not depend on the
                            // series' own measure.
                            distance = MathRoutines.inggy(nearestCoord, coord);
                        }
                        // "<=" lets a later series at equal distance either join the tie list or
                        // take over as winner.
                        if (distance <= minDistance)
                        {
                            // On an exact distance tie, a series whose nearest point has the same
                            // coordinates as the current winner's only joins equalSeries; the
                            // winner stays.
                            if (distance == minDistance)
                            {
                                if (nearestDataPoint.X == point.X && nearestDataPoint.Y == point.Y)
                                {
                                    equalSeries.Add(cursorSeries);
                                    continue;
                                }

                                // Points that differ in both X and Y by less than 1e-6 also count
                                // as the same point. Example: dx 5e-7 gives Log10 about -6.3. A
                                // zero difference gives negative infinity, which also passes; a
                                // NaN difference fails the test.
                                double dx = nearestDataPoint.X - point.X;
                                double dy = nearestDataPoint.Y - point.Y;
                                if (dx < 0d) dx = -dx;
                                if (dy < 0d) dy = -dy;

                                dx = Math.Log10(dx);
                                dy = Math.Log10(dy);
                                if (dx < -6 && dy < -6)
                                {
                                    equalSeries.Add(cursorSeries);
                                    continue;
                                }
                            }
                            // A closer series, or a tied one at a different point, becomes the new
                            // winner and discards the earlier ties, so among equal distances the
                            // last series checked wins.
                            equalSeries.Clear();
                            result = nearestCoord;
                            minDistance = distance;
                            point = nearestDataPoint;
                            xmjhw.njead = cursorSeries as SeriesBaseXY;
                        }
                    }
                }
            }

            // Track the series closest to result

            var series = xmjhw.njead as SeriesBaseXY;

            // Set results
            UpdateLabels(engine, result, point, series);

            // Add results to findings, if series found
            if (series != null)
                AddSeriesResults(series);

            // Tied series get their rows after the winner's, in the order they were checked.
            foreach (var oSeries in equalSeries)
                AddSeriesResults(oSeries as SeriesBaseXY);

            // Cursor graphics are prepared only for a hit. The hairline and tracking point depend
            // on their flags, while mwtlg is always called here.
            if (!float.IsNaN(result.X))
            {
                if (m_bShowHaircross)
                {
                    xchue(engine, result);
                }
                if (m_bShowTrackingPoint)
                {
                    mwtlf(engine, result);
                }
                mwtlg(engine, result);
            }
            return result;
        }

        // Add data from coords in series to results
        private void AddSeriesResults(SeriesBaseXY series)
        {
            // No rows are produced without a series or while the result table is hidden.
            if (series == null || !m_bShowResultTable)
                return;

            // Gets series results

            List<string> oResults = new List<string>();

            string strSeriesName = series.tyqkf();

            StockSeries oStockSeries = series as StockSeries;
            IntensitySeriesBase oIntensity = series as IntensitySeriesBase;

            // Ordinary series add an X row and a Y row. A tag row follows only if UpdateLabels
            // replaced njeag's initial string with a point tag.
            if (oStockSeries == null && oIntensity == null)
            {
                oResults.Add(xmjhw.njeae);
                mwtki(series, strSeriesName, ryehn.relyo(82329), oResults);
                oResults.Clear();
                oResults.Add(xmjhw.njeaf);
                mwtki(series, strSeriesName, ryehn.relyo(83559), oResults);
                oResults.Clear();
                if (xmjhw.njeag != ryehn.relyo(82329))
                {
                    oResults.Add(xmjhw.njeag);
                    mwtki(series, strSeriesName, m_strTag, oResults);
                    oResults.Clear();
                }
            }

            // Intensity series add only the rows selected by the flags in
            // m_IntensitySeriesCursorData. The list is still empty when the X row is added,
            // because the ordinary-series branch is skipped for intensity series.
            if (oIntensity != null)
            {
                IntensitySeriesCursorData eEnumResultUI = oIntensity.m_IntensitySeriesCursorData;
                if (eEnumResultUI.HasFlag(IntensitySeriesCursorData.X))
                {
                    oResults.Add(xmjhw.njeae);
                    mwtki(series, strSeriesName, ryehn.relyo(82329), oResults);
                }
                if (eEnumResultUI.HasFlag(IntensitySeriesCursorData.Y))
                {
                    oResults.Clear();
                    oResults.Add(xmjhw.njeaf);
                    mwtki(series, strSeriesName, ryehn.relyo(83559), oResults);
                }
                if (eEnumResultUI.HasFlag(IntensitySeriesCursorData.Value))
                {
                    oResults.Clear();
                    oResults.Add(oIntensity.xmitz.ToString());
                    mwtki(series, strSeriesName, ryehn.relyo(83557), oResults);
                }
                if (eEnumResultUI.HasFlag(IntensitySeriesCursorData.Color))
                {
                    // A color row is added only for paletted fills and fills taken from surface
                    // points; None and Toned add nothing.
                    switch (oIntensity.m_fillStyle)
                    {
                        case IntensityFillStyle.None:
                        case IntensityFillStyle.Toned:
                            break;
                        case IntensityFillStyle.FromSurfacePoints:
                        case IntensityFillStyle.Paletted:
                            oResults.Clear();
                            oResults.Add(oIntensity.veldv().ToIntegerString());
                            mwtki(series, strSeriesName, ryehn.relyo(83567), oResults);
                            break;
                    }
                }
            }
            else if (oStockSeries != null)
            {
                // A negative xmiyq means no stock item is selected, so no rows are added.
                // Otherwise it indexes m_aDataPoints directly.
                if (oStockSeries.xmiyq >= 0)
                {
                    StockSeriesData data = oStockSeries.m_aDataPoints[oStockSeries.xmiyq];
                    string strFormatNumber = ryehn.relyo(83561);
                    oResults.Clear();
                    // The date uses the X axis time label format. Open, low, high and close share
                    // one number format, while volume and transaction use default formatting. The
                    // list is cleared before each row so every mwtki call gets exactly one value.
                    oResults.Add(data.Date.ToString(oStockSeries.xmiaq.m_strLabelsTimeFormat));
                    mwtki(series, strSeriesName, ryehn.relyo(83574), oResults);

                    oResults.Clear();
                    oResults.Add(data.Open.ToString(strFormatNumber));
                    mwtki(series, strSeriesName, ryehn.relyo(83569), oResults);

                    oResults.Clear();
                    oResults.Add(data.Low.ToString(strFormatNumber));
                    mwtki(series, strSeriesName, ryehn.relyo(83580), oResults);

                    oResults.Clear();
                    oResults.Add(data.High.ToString(strFormatNumber));
                    mwtki(series, strSeriesName, ryehn.relyo(83576), oResults);

                    oResults.Clear();
                    oResults.Add(data.Close.ToString(strFormatNumber));
                    mwtki(series, strSeriesName, ryehn.relyo(83523), oResults);

                    oResults.Clear();
                    oResults.Add(data.Volume.ToString());
                    mwtki(series, strSeriesName, ryehn.relyo(83533), oResults);

                    oResults.Clear();
                    oResults.Add(data.Transaction.ToString());
                    mwtki(series, strSeriesName, ryehn.relyo(83542), oResults);
                }
            }
        }

        /// <summary>
        /// Formats the hit point's X and Y values for the tracked series' axes and builds the label
        /// callout geometry at those axes. It also publishes label sizes to the view through xmihd,
        /// xmihe, xmihf and xmihg.
        /// </summary>
        private void UpdateLabels(IRenderingEngine engine, PointFloat coord, PointDouble2D dataPoint, ChartNode node)
        {
            AxisValueContext context;
            context.Cursor = this;

            SeriesBaseXY series = node as SeriesBaseXY;

            // With no hit, both label sizes are zeroed and the previous strings and geometry are
            // left in place.
            if (series == null)
            {
                m_viewXY.xmihe = 0;
                m_viewXY.xmihd = 0;
                return;
            }

            AxisX xAxis = series.xmiaq;
            AxisY yAxis = series.xmiar;
            context.Values = null;
            // Reset before formatting, so a stale tag from an earlier point never reaches
            // AddSeriesResults.
            xmjhw.njeag = ryehn.relyo(82329);
            // The X tolerance is half the value span of one pixel column, made positive for
            // reversed axes. Example: pixels 100 and 101 map to 10.0 and 10.2, so the tolerance is
            // 0.1.
            int[] xs = new int[2] { (int)coord.X, (int)coord.X + 1 };
            xAxis.CoordsToValues(xs, out context.Values, false);
            double tolerance = (context.Values[1] - context.Values[0]) / 2.0;
            if (tolerance < 0.0)
            {
                tolerance = -tolerance;
            }
            // The chosen format is cached in m_xValueFormat and copied to the X axis' xmjmi, where
            // the next call starts from it.
            xmjhw.njeae = FormatCursorValue(xAxis, dataPoint.X, tolerance, ref m_xValueFormat, ref context);
            xAxis.xmjmi = m_xValueFormat;
            int centerX = (int)(m_viewXY.xmigm.X + m_viewXY.xmigm.Width / 2f);
            // Unlike X, the Y tolerance is the full one-pixel span. Example: 5.0 and 4.8 give 0.2.
            float[] ys = new float[2] { coord.Y, coord.Y + 1f };
            yAxis.CoordsToValues(ys, out context.Values, false);
            tolerance = (double)context.Values[1] - (double)context.Values[0];
            if (tolerance < 0.0)
            {
                tolerance = -tolerance;
            }
            // The Y format is written straight back into the Y axis' xmjmi through the ref
            // parameter.
            xmjhw.njeaf = FormatCursorValue(yAxis, dataPoint.Y, tolerance, ref yAxis.xmjmi, ref context);
            if (m_bShowTag && dataPoint.Tag != null)
            {
                xmjhw.njeag = dataPoint.Tag.ToString();
            }
            // Even with labels hidden, the formatted strings above are kept for the result table;
            // only the saved sizes xmihg and xmihf are zeroed.
            if (!m_bShowLabels)
            {
                m_viewXY.xmihg = 0;
                m_viewXY.xmihf = 0;
                return;
            }
            // The X label is drawn rotated by -90 degrees in xchud, so its measured width runs
            // along the screen Y direction. That is why the Y offset below uses Width plus Height.
            xmjhw.njeal = engine.MeasureString(xmjhw.njeae, xmjhr);
            xmjhw.njeal.X = coord.X;
            int centerY = (int)(m_viewXY.xmigm.Y + m_viewXY.xmigm.Height / 2f);
            RectangleRD xAxisRect = xAxis.xmjni;
            // The label sits on the side of the X axis area that faces the view's vertical center;
            // screen Y grows downward.
            bool xAxisBelow = centerY < xAxisRect.Y;
            xmjhw.njeal.Y = (xAxisBelow ? ((float)xAxisRect.Y + xmjhw.njeal.Width / 2f + xmjhw.njeal.Height) : ((float)xAxisRect.Bottom - xmjhw.njeal.Width / 2f - xmjhw.njeal.Height));
            float borderWidth = (float)m_labelBorderStyle.m_dWidth;
            PointFloat xAnchor = new PointFloat(coord.X, xAxisBelow ? ((float)xAxisRect.Y) : ((float)xAxisRect.Bottom));
            if (xAxis.m_bVisible)
            {
                // Space reserved for the X label is two borders, the text width, one and a half
                // text heights and 4 pixels. Example: border 1, width 40, height 12 give 2 + 40 +
                // 18 + 4 = 64.
                m_viewXY.xmihd = (int)(borderWidth * 2f + xmjhw.njeal.Width + xmjhw.njeal.Height * 1.5f + 4f);
                if (xmjkc < xmjke * 3 / 4)
                {
                    xmjke = xmjkc;
                    m_viewXY.xmihf = m_viewXY.xmihd;
                }
                if (xmjke < xmjkc)
                {
                    xmjke = xmjkc;
                }
                // The outline is a 12-vertex strip. Vertex 1 is the tip on the axis edge. The
                // callout widens by half the text height plus 4 and runs Width plus Height away
                // from the axis, with border-thick offsets giving the outer edge.
                if (xAxisBelow)
                {
                    xmjhw.njeao[0].X = xAnchor.X;
                    xmjhw.njeao[0].Y = xAnchor.Y + borderWidth;
                    xmjhw.njeao[1] = xAnchor;
                    xmjhw.njeao[2].X = xAnchor.X + xmjhw.njeal.Height / 2f + 4f;
                    xmjhw.njeao[2].Y = xAnchor.Y + xmjhw.njeal.Height / 2f + 4f + borderWidth;
                    xmjhw.njeao[3].X = xmjhw.njeao[2].X + borderWidth;
                    xmjhw.njeao[3].Y = xmjhw.njeao[2].Y;
                    xmjhw.njeao[4].X = xmjhw.njeao[2].X;
                    xmjhw.njeao[4].Y = xmjhw.njeao[2].Y + xmjhw.njeal.Width + xmjhw.njeal.Height;
                    xmjhw.njeao[5].X = xmjhw.njeao[3].X;
                    xmjhw.njeao[5].Y = xmjhw.njeao[4].Y + borderWidth;
                    xmjhw.njeao[6].X = xmjhw.njeao[0].X - xmjhw.njeal.Height / 2f - 4f;
                    xmjhw.njeao[6].Y = xmjhw.njeao[4].Y;
                    xmjhw.njeao[7].X = xmjhw.njeao[6].X - borderWidth;
                }
                else
                {
                    xmjhw.njeao[0].X = xAnchor.X;
                    xmjhw.njeao[0].Y = xAnchor.Y - borderWidth;
                    xmjhw.njeao[1] = xAnchor;
                    xmjhw.njeao[2].X = xAnchor.X - xmjhw.njeal.Height / 2f - 4f;
                    xmjhw.njeao[2].Y = xAnchor.Y - xmjhw.njeal.Height / 2f - 4f - borderWidth;
                    xmjhw.njeao[3].X = xmjhw.njeao[2].X - borderWidth;
                    xmjhw.njeao[3].Y = xmjhw.njeao[2].Y;
                    xmjhw.njeao[4].X = xmjhw.njeao[2].X;
                    xmjhw.njeao[4].Y = xmjhw.njeao[2].Y - xmjhw.njeal.Width - xmjhw.njeal.Height;
                    xmjhw.njeao[5].X = xmjhw.njeao[3].X;
                    xmjhw.njeao[5].Y = xmjhw.njeao[4].Y - borderWidth;
                    xmjhw.njeao[6].X = xmjhw.njeao[0].X + xmjhw.njeal.Height / 2f + 4f;
                    xmjhw.njeao[6].Y = xmjhw.njeao[4].Y;
                    xmjhw.njeao[7].X = xmjhw.njeao[6].X + borderWidth;
                }
                xmjhw.njeao[7].Y = xmjhw.njeao[5].Y;
                xmjhw.njeao[8].X = xmjhw.njeao[6].X;
                xmjhw.njeao[8].Y = xmjhw.njeao[2].Y;
                xmjhw.njeao[9].X = xmjhw.njeao[7].X;
                xmjhw.njeao[9].Y = xmjhw.njeao[8].Y;
                // Vertices 10 and 11 repeat 0 and 1 so the border strip closes back at the tip.
                xmjhw.njeao[10].X = xmjhw.njeao[0].X;
                xmjhw.njeao[10].Y = xmjhw.njeao[0].Y;
                xmjhw.njeao[11].X = xmjhw.njeao[1].X;
                xmjhw.njeao[11].Y = xmjhw.njeao[1].Y;
                engine.MakeTriangleStripDrawData(ref xmjhw.njeaj, xmjhw.njeao, m_labelBorderStyle.xmhze.Color);
                // The fill strip 0, 2, 4, 0, 4, 6, 0, 6, 8 yields triangles (0, 2, 4), (0, 4, 6)
                // and (0, 6, 8) plus degenerate ones, so it fans out from the inner tip vertex.
                xmjhw.njeaq[0] = xmjhw.njeao[0];
                xmjhw.njeaq[1] = xmjhw.njeao[2];
                xmjhw.njeaq[2] = xmjhw.njeao[4];
                xmjhw.njeaq[3] = xmjhw.njeao[0];
                xmjhw.njeaq[4] = xmjhw.njeao[4];
                xmjhw.njeaq[5] = xmjhw.njeao[6];
                xmjhw.njeaq[6] = xmjhw.njeao[0];
                xmjhw.njeaq[7] = xmjhw.njeao[6];
                xmjhw.njeaq[8] = xmjhw.njeao[8];
            }
            else
            {
                m_viewXY.xmihd = 0;
            }
            // One fill color is computed and shared by the X and Y labels.
            ColorRD fillColor = xcnvx(series);
            engine.MakeTriangleStripDrawData(ref xmjhw.njeah, xmjhw.njeaq, fillColor.Color);
            xmjhw.njeam = engine.MeasureString(xmjhw.njeaf, xmjhr);
            xmjhw.njeam.Y = coord.Y;
            RectangleRD yAxisRect = yAxis.xmjni;
            // When the Y axis area starts left of the view's horizontal center, the label and its
            // tip go to the area's right edge; otherwise they go to its left edge.
            bool yAxisRight = yAxisRect.X < centerX;
            xmjhw.njeam.X = (yAxisRight ? ((float)yAxisRect.Right - xmjhw.njeam.Width - xmjhw.njeam.Height) : ((float)yAxisRect.X + xmjhw.njeam.Height));
            xmjhw.njean = xcnvy(series);
            PointFloat yAnchor = new PointFloat(yAxisRight ? yAxisRect.Right : yAxisRect.X, coord.Y);
            if (yAxis.m_bVisible)
            {
                // Space reserved for the Y label is two borders, one and a half text heights, the
                // text width and 4 pixels, and it feeds the same hysteresis as the X label through
                // xmjkd and xmjkf.
                m_viewXY.xmihe = (int)(borderWidth * 2f + xmjhw.njeam.Height * 1.5f + xmjhw.njeam.Width + 4f);
                if (xmjkd < xmjkf * 3 / 4)
                {
                    xmjkf = xmjkd;
                    m_viewXY.xmihg = m_viewXY.xmihe;
                }
                if (xmjkf < xmjkd)
                {
                    xmjkf = xmjkd;
                }
                // The Y callout points horizontally from the anchor on the axis edge and grows
                // away from it by half the text height plus 4, then by the text width plus half
                // the height, with border offsets as for X.
                if (yAxisRight)
                {
                    xmjhw.njeap[0].X = yAnchor.X - borderWidth;
                    xmjhw.njeap[0].Y = yAnchor.Y;
                    xmjhw.njeap[1] = yAnchor;
                    xmjhw.njeap[2].X = yAnchor.X - xmjhw.njeam.Height / 2f - 4f - borderWidth;
                    xmjhw.njeap[2].Y = yAnchor.Y + xmjhw.njeam.Height / 2f + 4f;
                    xmjhw.njeap[3].X = xmjhw.njeap[2].X;
                    xmjhw.njeap[3].Y = xmjhw.njeap[2].Y + borderWidth;
                    xmjhw.njeap[4].X = xmjhw.njeap[2].X - xmjhw.njeam.Width - xmjhw.njeam.Height / 2f;
                    xmjhw.njeap[4].Y = xmjhw.njeap[2].Y;
                    xmjhw.njeap[5].X = xmjhw.njeap[4].X - borderWidth;
                    xmjhw.njeap[5].Y = xmjhw.njeap[3].Y;
                    xmjhw.njeap[6].X = xmjhw.njeap[4].X;
                    xmjhw.njeap[6].Y = xmjhw.njeap[0].Y - xmjhw.njeam.Height / 2f - 4f;
                    xmjhw.njeap[7].X = xmjhw.njeap[5].X;
                    xmjhw.njeap[7].Y = xmjhw.njeap[6].Y - borderWidth;
                }
                else
                {
                    xmjhw.njeap[0].X = yAnchor.X + borderWidth;
                    xmjhw.njeap[0].Y = yAnchor.Y;
                    xmjhw.njeap[1] = yAnchor;
                    xmjhw.njeap[2].X = yAnchor.X + xmjhw.njeam.Height / 2f + 4f;
                    xmjhw.njeap[2].Y = yAnchor.Y - xmjhw.njeam.Height / 2f - 4f;
                    xmjhw.njeap[3].X = xmjhw.njeap[2].X;
                    xmjhw.njeap[3].Y = xmjhw.njeap[2].Y - borderWidth;
                    xmjhw.njeap[4].X = xmjhw.njeap[2].X + xmjhw.njeam.Width + xmjhw.njeam.Height / 2f;
                    xmjhw.njeap[4].Y = xmjhw.njeap[2].Y;
                    xmjhw.njeap[5].X = xmjhw.njeap[4].X + borderWidth;
                    xmjhw.njeap[5].Y = xmjhw.njeap[3].Y;
                    xmjhw.njeap[6].X = xmjhw.njeap[4].X;
                    xmjhw.njeap[6].Y = xmjhw.njeap[0].Y + xmjhw.njeam.Height / 2f + 4f;
                    xmjhw.njeap[7].X = xmjhw.njeap[5].X;
                    xmjhw.njeap[7].Y = xmjhw.njeap[6].Y + borderWidth;
                }
                xmjhw.njeap[8].X = xmjhw.njeap[2].X;
                xmjhw.njeap[8].Y = xmjhw.njeap[6].Y;
                xmjhw.njeap[9].X = xmjhw.njeap[8].X;
                xmjhw.njeap[9].Y = xmjhw.njeap[7].Y;
                // Vertices 10 and 11 repeat the tip pair to close the border strip.
                xmjhw.njeap[10] = xmjhw.njeap[0];
                xmjhw.njeap[11] = xmjhw.njeap[1];
                engine.MakeTriangleStripDrawData(ref xmjhw.njeak, xmjhw.njeap, m_labelBorderStyle.xmhze.Color);
                // The fill fans from vertex 0 in the same way as the X label's fill.
                xmjhw.njear[0] = xmjhw.njeap[0];
                xmjhw.njear[1] = xmjhw.njeap[2];
                xmjhw.njear[2] = xmjhw.njeap[4];
                xmjhw.njear[3] = xmjhw.njeap[0];
                xmjhw.njear[4] = xmjhw.njeap[4];
                xmjhw.njear[5] = xmjhw.njeap[6];
                xmjhw.njear[6] = xmjhw.njeap[0];
                xmjhw.njear[7] = xmjhw.njeap[6];
                xmjhw.njear[8] = xmjhw.njeap[8];
                engine.MakeTriangleStripDrawData(ref xmjhw.njeai, xmjhw.njear, fillColor.Color);
                return;
            }
            // A hidden Y axis reserves no space for the Y label.
            m_viewXY.xmihe = 0;
        }

        /// <summary>
        /// Draws the hairline data that xchue built in xmjhs.
        /// </summary>
        internal override void xchuf(IRenderingEngine engine)
        {
            engine.DrawWithDrawData(xmjhs);
        }

        /// <summary>
        /// Draws the labels in layers: fills first, then text, then borders on top. Each axis'
        /// layers are skipped when that axis of the tracked series is hidden; with no tracked
        /// series, both are drawn.
        /// </summary>
        internal override void xchud(IRenderingEngine engine)
        {
            SeriesBaseXY series = xmjhw.njead as SeriesBaseXY;
            bool showX = true;
            bool showY = true;
            if (series != null)
            {
                showX = series.xmiaq.m_bVisible;
                showY = series.xmiar.m_bVisible;
            }
            if (showX)
            {
                engine.DrawWithDrawData(xmjhw.njeah);
            }
            if (showY)
            {
                engine.DrawWithDrawData(xmjhw.njeai);
            }
            if (showX)
            {
                // The X text is rotated -90 degrees about its own center (0.5, 0.5), and its
                // rectangle is passed by ref to the draw call.
                engine.DrawRotatedString(xmjhw.njeae, xmjhw.njeal.Location, new PointFloat(0.5f, 0.5f), xmjhr, xmjhw.njean, -90.0, ref xmjhw.njeal);
            }
            if (showY)
            {
                engine.DrawString(xmjhw.njeaf, xmjhw.njeam.Location, xmjhr, xmjhw.njean, Alignment.Center, Alignment.Near);
            }
            if (showX)
            {
                engine.DrawWithDrawData(xmjhw.njeaj);
            }
            if (showY)
            {
                engine.DrawWithDrawData(xmjhw.njeak);
            }
        }

        /// <summary>
        /// <see cref="IDisposable.Dispose"/> implementation.
        /// <para />
        /// Releases unmanaged and - optionally - managed resources.
        /// Unsubscribes all subscriptions and releases referenced instances of the class.
        /// After calling this method, any actions to this instance can result in <see cref="ObjectDisposedException"/>.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // The line style is disposed only on explicit disposal, but the reference is dropped
            // in both cases before the base releases its own resources.
            if (disposing && m_lineStyle != null)
            {
                m_lineStyle.Dispose();
            }
            m_lineStyle = null;

            base.Dispose(disposing);
        }

        #region

        /// <summary>
        /// Provides string representation for this object.
        /// </summary>
        public override string ToString()
        {
            return ryehn.relyo(774);
        }

        #endregion

        /// <summary>
        /// Gets and sets tracking point style. This is a dependency property.
        /// </summary>
        [Description("Gets and sets tracking point style. This is a dependency property.")]
        public PointShapeStyle TrackingPointStyle
        {
            // The getter goes through the dependency property system; the drawing code reads the
            // m_trackingPointStyle field instead.
            get { return (PointShapeStyle)GetValue(TrackingPointStyleProperty); }
            set { SetValue(TrackingPointStyleProperty, value); }
        }

        /// <summary>
        /// Gets and sets line style. This is a dependency property.
        /// </summary>
        [Description("Gets and sets line style. This is a dependency property.")]
        public LineStyle LineStyle
        {
            // The setter triggers OnLineStyleChanged, which mirrors the new value into m_lineStyle
            // used for drawing.
            get { return (LineStyle)GetValue(LineStyleProperty); }
            set { SetValue(LineStyleProperty, value); }
        }

        /// <summary>
        /// Setting the same instance again does nothing. A new instance replaces the field, and
        /// ckvgs(0u, null) is then called on the cursor.
        /// </summary>
        internal static void OnLineStyleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            DataCursorXY obj = (DataCursorXY)d;
            LineStyle linestyle = (LineStyle)e.NewValue;
            if (obj.m_lineStyle != null && obj.m_lineStyle == linestyle)
            {
                return;
            }
            obj.m_lineStyle = linestyle;
            obj.ckvgs(0u, null);
        }

        /// <summary>
        /// Registered through ChartNode.ckvgk with a null default; changes go to DataCursor.mwtkt.
        /// </summary>
        public static readonly DependencyProperty TrackingPointStyleProperty = ChartNode.ckvgk<PointShapeStyle, DataCursorXY>(ryehn.relyo(83546), null, DataCursor.mwtkt, null, null);

        /// <summary>
        /// Registered with a null default; OnLineStyleChanged keeps m_lineStyle in sync with the
        /// property.
        /// </summary>
        public static readonly DependencyProperty LineStyleProperty = ChartNode.ckvgk<LineStyle, DataCursorXY>(ryehn.relyo(83511), null, OnLineStyleChanged, null, null);

        /// <summary>
        /// Picks a format fine enough that value and value plus tolerance render differently,
        /// stores it through format, and returns the axis' formatted text. A custom tick label near
        /// the value takes priority.
        /// </summary>
        private string FormatCursorValue(Arction.Wpf.ChartingMVVM.Axes.AxisBase axis, double value, double tolerance, ref string format, ref DataCursorXY.AxisValueContext context)
        {
            // Starts from the format cached on the axis, so a format refined in earlier calls is
            // reused.
            string text = axis.xmjmi;

            bool found = false;

            // The scan starts at the index dcfel returns and stops at the first tick beyond the
            // value, so ticks are expected in ascending order. Example: value 3.02, tolerance 0.05
            // and a tick at 3.0 with a label return that label verbatim.
            if (axis.m_bCustomTicksEnabled && 0 < axis.xmjlw.Count)
            {
                for (int i = axis.dcfel(value, axis.xmjlw); i < axis.xmjlw.Count; i++)
                {
                    if (value - tolerance <= axis.xmjlw[i].AxisValue && axis.xmjlw[i].AxisValue <= value + tolerance)
                    {
                        // An empty label at a matching tick ends the search, and normal formatting
                        // follows.
                        if (string.IsNullOrEmpty(axis.xmjlw[i].LabelText))
                        {
                            break;
                        }
                        text = axis.xmjlw[i].LabelText;
                        found = true;
                        break;
                    }
                    else if (value < axis.xmjlw[i].AxisValue)
                    {
                        break;
                    }
                }
            }

            if (found)
            {
                return text;
            }

            // A degenerate pixel tolerance falls back to the cached X format, even when formatting
            // a Y axis.
            if (tolerance == 0.0 || double.IsNaN(tolerance) || double.IsInfinity(tolerance))
            {
                text = m_xValueFormat;
            }
            else
            {
                double step = 0.0;
                // dcfew derives the format from the tolerance, using the first pixel's value as
                // reference; its step output is discarded.
                axis.dcfew(tolerance, ref text, ref step, context.Values[0]);
            }

            // If no format is found, the axis' default from dcfem is used.
            if (string.IsNullOrEmpty(text))
            {
                text = axis.dcfem();
            }

            // On date-time axes, up to four refinements run while value and value plus tolerance
            // still format to the same text in the current culture. Only the last branch counts
            // toward that limit.
            if (axis.dcfen())
            {
                int attempts = 0;
                DateTime valueTime = axis.AxisValueToDateTime(value);
                DateTime nextTime = axis.AxisValueToDateTime(value + tolerance);
                while (attempts < 4 && valueTime.ToString(text, CultureInfo.CurrentCulture) == nextTime.ToString(text, CultureInfo.CurrentCulture))
                {
                    DateTimeFormatInfo dateTimeFormat = CultureInfo.CurrentCulture.DateTimeFormat;
                    // A date-only format gains the culture's short time pattern in front of it,
                    // joined by a fixed separator.
                    if (text.Contains(dateTimeFormat.ShortDatePattern) && !text.Contains(dateTimeFormat.ShortTimePattern))
                    {
                        text = dateTimeFormat.ShortTimePattern + ryehn.relyo(83512) + text;
                    }
                    else if (text.Contains(ryehn.relyo(83512)) && !text.Contains(ryehn.relyo(83461)))
                    {
                        // The format is treated as two lines split at '\r'. The first line is cut
                        // one character before the marker and given a new ending, then rejoined
                        // with the second line.
                        string[] parts = text.Split('\r');
                        string firstLine = parts[0];
                        int colonIndex = firstLine.IndexOf(ryehn.relyo(83458));
                        if (0 < colonIndex)
                        {
                            firstLine = firstLine.Substring(0, colonIndex - 1) + ryehn.relyo(83471);
                            text = string.Concat(new string[]
                            {
                            firstLine,
                            ryehn.relyo(83464),
                            parts[1]
                            });
                        }
                        else
                        {
                            text = firstLine + ryehn.relyo(83478) + parts[1];
                        }
                    }
                    else if (text == dateTimeFormat.ShortTimePattern)
                    {
                        int colonIndex = text.IndexOf(ryehn.relyo(83458));
                        if (0 < colonIndex)
                        {
                            text = text.Substring(0, colonIndex - 1) + ryehn.relyo(83471);
                        }
                        else
                        {
                            text += ryehn.relyo(83473);
                        }
                    }
                    else
                    {
                        // For two-line formats, a first line not already ending in the
                        // fraction-of-second specifier 'f' gets the culture's decimal separator,
                        // and then more digits are appended.
                        string[] lines = text.Split('\r');
                        if (1 < lines.Length)
                        {
                            string firstLine = lines[0];
                            if (firstLine[firstLine.Length - 1] != 'f')
                            {
                                NumberFormatInfo numberFormat = CultureInfo.CurrentCulture.NumberFormat;
                                firstLine += numberFormat.NumberDecimalSeparator;
                            }
                            firstLine += ryehn.relyo(83485);
                            text = firstLine + ryehn.relyo(83464) + lines[1];
                        }
                        else
                        {
                            // Single-line formats are cut at the marker when present. Otherwise a
                            // suffix is added, with the decimal separator inserted when the format
                            // lacks a trailing 'f'.
                            int colonIndex = text.IndexOf(ryehn.relyo(83458));
                            if (0 < colonIndex)
                            {
                                string prefix = text.Substring(0, colonIndex - 1);
                                if (prefix[prefix.Length - 1] != 'f')
                                {
                                    NumberFormatInfo numberFormat = CultureInfo.CurrentCulture.NumberFormat;
                                    prefix += numberFormat.NumberDecimalSeparator;
                                }
                                text = prefix + ryehn.relyo(83483);
                            }
                            else if (!text.Contains(ryehn.relyo(83461)))
                            {
                                text += ryehn.relyo(83473);
                            }
                            else
                            {
                                if (text[text.Length - 1] != 'f')
                                {
                                    NumberFormatInfo numberFormat = CultureInfo.CurrentCulture.NumberFormat;
                                    text += numberFormat.NumberDecimalSeparator;
                                }
                                text += ryehn.relyo(83485);
                            }
                        }
                        attempts++;
                    }
                }
            }
            else if (!text.Contains(ryehn.relyo(83686)))
            {
                _ = CultureInfo.CurrentCulture.NumberFormat;
                while ((value + tolerance).ToString(text, CultureInfo.CurrentCulture) == value.ToString(text, CultureInfo.CurrentCulture))
                {
                    if (!text.Contains(ryehn.relyo(83684)))
                    {
                        text += ryehn.relyo(83684);
                    }
                    text += ryehn.relyo(83682);
                    if (15 < text.Length)
                    {
                        break;
                    }
                }
            }

            // The chosen format is stored through format and used as both format arguments of
            // FormatAxisValue.
            format = text;
            return axis.FormatAxisValue(value, text, text, true);
        }

        /// <summary>
        /// Carries the cursor and the last CoordsToValues output; FormatCursorValue uses Values[0]
        /// as its reference value. With LayoutKind.Auto the runtime may reorder the fields.
        /// </summary>
        [StructLayout(LayoutKind.Auto)]
        private struct AxisValueContext
        {
            public DataCursorXY Cursor;
            public double[] Values;
        }
    }
}
