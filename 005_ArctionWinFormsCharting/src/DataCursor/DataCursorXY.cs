/*
 * Finds the data point nearest the mouse across the tracked 2D series of an XY view and builds the
 * draw data that marks it: haircross lines, a tracking point, arrow-shaped value labels on the X
 * and Y axes, and result-table rows. vqkyg runs the search and, when a point is found, calls
 * vqkyl, vqkym and fyfbh to build the marker draw data. It also calls UpdateAxisLabels, which
 * formats the values through FormatCursorValue and builds label geometry, and AddResultTableRows.
 * Results go into the shared qqgmu state object, which vqkyk later reads to draw the labels; vqkyn
 * draws the haircross stored in qqgmq. ylogk must have set m_viewXY before vqkyg runs.
 */
using System;
using System.Globalization;
using Arction.RenderingDefinitions;
using Arction.WinForms.Charting.Views.ViewXY;
using System.Collections.Generic;
using System.ComponentModel;
using Arction.WinForms.Charting.Annotations;
using Arction.WinForms.Charting.DataCursor;
using Arction.WinForms.Charting.Axes;
using Arction.WinForms.Charting.Series3D;
using Arction.RenderingEngine;
using Arction.WinForms.Charting.ElementProperties;
using Arction.WinForms.Charting.SeriesXY;
using Arction.WinForms.Charting.TypeConverters;
using Arction.WinForms.Charting.Views;
using System.Linq;
using eexkz = Arction.Runtime.eexij;

namespace Arction.WinForms.Charting.DataCursor
{
    /// <summary>
    /// DataCursor shows information about the closest data value to the mouse cursor.
    /// </summary>
    [Serializable]
    [TypeConverterAttribute(typeof(GeneralTypeConverter))]
    [DescriptionAttribute("DataCursor shows information about the closest data value to the mouse cursor.")]
    public class DataCursorXY : DataCursor
    {
        /// <summary>
        /// Per-frame cursor state written by vqkyg and UpdateAxisLabels and read by vqkyk and
        /// AddResultTableRows: the winning series (chsvk), the X, Y and tag texts (chsvl, chsvm,
        /// chsvn), measured label rectangles (chsvs, chsvt), vertex arrays and their draw data. It
        /// is not serialized; vqkyh sets it to null and vqkyg recreates it.
        /// </summary>
        [NonSerialized]
        internal eexgi qqgmu;
        [DescriptionAttribute("Tracking point style.")]
        public PointShapeStyle TrackingPointStyle
        {
            get { return this.m_trackingPointStyle; }
            set
            {
                fyfap(value);
                // Same notification call as the LineStyle setter, made after the new value has
                // been passed on.
                xvryd(this, this, 0, "");
            }
        }
        /// <summary>
        /// Style of the haircross lines built in vqkyl; its width, pattern, pattern scale,
        /// anti-aliasing and qqfep are passed to the line draw data. This object owns it and
        /// disposes it when it is replaced or when the cursor is disposed.
        /// </summary>
        internal LineStyle m_lineStyle;
        /// <summary>
        /// qqgpa/qqgpc belong to the X label and qqgpb/qqgpd to the Y label. In UpdateAxisLabels
        /// the second field of each pair drops to the first when the first falls below three
        /// quarters of it, which also refreshes the view's reserved label size; otherwise the
        /// second only grows to follow the first.
        /// </summary>
        [NonSerialized]
        internal int qqgpa;
        [NonSerialized]
        internal int qqgpb;
        [NonSerialized]
        internal int qqgpc;
        [NonSerialized]
        internal int qqgpd;
        /// <summary>
        /// Owning view, set in ylogk only when the owner is a ViewXY. vqkyg enumerates its 2D
        /// series, and UpdateAxisLabels writes label sizes into it.
        /// </summary>
        [NonSerialized]
        private ViewXY m_viewXY;
        /// <summary>
        /// Line style.
        /// </summary>
        [DescriptionAttribute("Line style.")]
        public LineStyle LineStyle
        {
            get { return m_lineStyle; }
            set
            {
                SetLineStyle(value);
                xvryd(this, this, 0, "");
            }
        }
        /// <summary>
        /// DataCursorXY.
        /// </summary>
        public DataCursorXY()
            : this(null) { }
        /// <summary>
        /// Format last chosen for X values. UpdateAxisLabels copies it to the X axis, and
        /// FormatCursorValue reuses it when no value step can be derived.
        /// </summary>
        [NonSerialized]
        private string m_lastFormat = eexkz.snhnm(22945);
        /// <summary>
        /// DataCursorXY.
        /// </summary>
        /// <param name="owner">Owner chart object.</param>
        public DataCursorXY(IChartNode owner)
            : base(owner)
        {
            // Both constructors end here; the parameterless one passes a null owner.
            InitDataCursor();
        }
        private void InitDataCursor()
        {
            qqgmu = new eexgi();

            m_lineStyle = new LineStyle(this);
            // Haircross lines start out dotted.
            this.m_lineStyle.m_enumPattern = LinePattern.Dot;

            PostInit();
        }
        /// <summary>
        /// Re-parents the cursor. The base does its part, m_viewXY becomes the owner when it is a
        /// ViewXY (null otherwise), and the result table is re-attached to this cursor. The
        /// returned flag ORs the base result with the table's, so true from either is reported.
        /// </summary>
        internal override bool ylogk(IChartNodeInt owner)
        {
            bool b = base.ylogk(owner);

            m_viewXY = owner as ViewXY;

            if (m_results != null)
            {
                b |= m_results.ylogk(this);
            }

            return b;
        }
        private void PostInit()
        {
        }
        /// <summary>
        /// Disposes the previous style only when a different instance replaces it. Assigning the
        /// current style again therefore doesn't dispose the object still in use; null is stored as
        /// given.
        /// </summary>
        private void SetLineStyle(LineStyle value)
        {
            if (m_lineStyle != null && m_lineStyle != value)
                m_lineStyle.Dispose();

            m_lineStyle = value;
        }

        #region IDataCursor Members

        /// <summary>
        /// Calls asdio on the state only when freeResources is true, but always drops the
        /// reference; the next vqkyg call creates a fresh one.
        /// </summary>
        internal override void vqkyh(bool freeResources)
        {
            if (freeResources && qqgmu != null)
            {
                qqgmu.asdio();
            }

            qqgmu = null;
        }

        internal override void FreeDrawData(eexep re)
        {
            base.FreeDrawData(re);
        }

        /// <summary>
        /// Label fill color. It starts from white, or from the series' uxrwv color for XY series,
        /// and is blended with the background fill color qqfef at factor 50.0. Alpha 200 is then
        /// applied so the label is partly see-through.
        /// </summary>
        internal override ColorRD vqkyi(ChartNode series)
        {
            ColorRD fillColor = ColorRD.White;

            SeriesBaseXY sXY = series as SeriesBaseXY;
            if (sXY != null)
                fillColor = sXY.uxrwv();

            fillColor = fillColor.CalculateGradient(this.qqfed.m_fillBackground.qqfef, 50.0);
            fillColor = ColorRD.FromArgb(200, fillColor);

            return fillColor;
        }

        /// <summary>
        /// Label text color: the series' uxrws color for XY series, otherwise white.
        /// UpdateAxisLabels stores it in chsvu for vqkyk.
        /// </summary>
        internal override ColorRD vqkyj(ChartNode series)
        {
            ColorRD fillColor = ColorRD.White;

            SeriesBaseXY sXY = series as SeriesBaseXY;
            if (sXY != null)
                fillColor = sXY.uxrws();

            return fillColor;
        }

        /// <summary>
        /// Builds the haircross as eight points. In order they run from the left margin to just
        /// left of the marker and from just right of it to the right margin, then from the top
        /// margin to just above it and from just below it to the bottom margin, leaving a gap where
        /// the tracking point sits.
        /// </summary>
        internal override void vqkyl(IRenderingEngine pCRenderingEngine, PointFloat pos)
        {
            ViewBase view = this.qqfec as ViewBase;
            // Limits sit one pixel inside each margin; with a left margin of 50 the line starts at
            // x = 51. The right and bottom limits come from qqfed's dsuza and dsuyz minus the
            // margins.
            float pXaxisX1 = view.m_iMarginLeft + 1;
            float pYaxisYMax = view.m_iMarginTop + 1;

            float pXaxisX2 = this.qqfed.dsuza - view.m_iMarginRight - 1;
            float pYaxisYMin = this.qqfed.dsuyz - view.m_iMarginBottom - 1;

            // Half the tracking point size sets the gap. A width of 9 gives 4.5, so the horizontal
            // line stops 4.5 px on either side of pos.X.
            float pXOffset = (float)this.m_trackingPointStyle.m_dWidth / 2.0f;
            float pYOffset = (float)this.m_trackingPointStyle.m_dHeight / 2.0f;

            // The result is stored in qqgmq, which vqkyn draws.
            pCRenderingEngine.MakeLineDrawData(ref this.qqgmq,
                                                  new PointFloat[] 
                                                  {
                                                        new PointFloat(pXaxisX1, pos.Y),
                                                        new PointFloat(pos.X - pXOffset, pos.Y),
                                                        new PointFloat(pos.X + pXOffset, pos.Y),
                                                        new PointFloat(pXaxisX2, pos.Y),
                                                        new PointFloat(pos.X, pYaxisYMax),
                                                        new PointFloat(pos.X, pos.Y - pYOffset),
                                                        new PointFloat(pos.X, pos.Y + pYOffset),
                                                        new PointFloat(pos.X, pYaxisYMin),

                                                  },
                                                  true,
                                                  (float)this.m_lineStyle.m_dWidth, this.m_lineStyle.m_enumPattern, this.m_lineStyle.m_iPatternScale, this.m_lineStyle.m_enumAntiAliasing, this.m_lineStyle.qqfep,
                                                  LineJointMitering.Round,
                                                  false, /*If selected*/
                                                  false  /*Plot in integer coordinates*/);
        }

        /// <summary>
        /// Per-frame search for the point nearest mousePos. Returns that point's screen position,
        /// or (NaN, NaN) when no tracked series offers a point in range.
        /// </summary>
        internal override PointFloat vqkyg(IRenderingEngine pCRenderingEngine, PointFloat mousePos, bool plotInIntegerCoordinates)
        {
            // vqkyh may have cleared the state; it is recreated before any result is written to
            // it.
            if (this.qqgmu == null)
            {
                this.qqgmu = new eexgi();
            }

            // Candidates are series that implement IDataCursor<PointDouble2D> and have
            // m_bEnableCursorTracking set.
            IList<IDataCursor<PointDouble2D>> cursorSeries = new List<IDataCursor<PointDouble2D>>();

            foreach (SeriesBaseXY mSerie in this.m_viewXY.GetAll2DSeries())
            {

                IDataCursor<PointDouble2D> sXY = mSerie as IDataCursor<PointDouble2D>;
                if (sXY != null && mSerie.m_bEnableCursorTracking)
                    cursorSeries.Add(sXY);
            }
            // Holds the best distance so far. Starting at float.MaxValue lets the first valid
            // point win.
            float senstivity = float.MaxValue;

            // NaN marks that nothing was found, and the final IsNaN check relies on it. chsvk is
            // reset so the previous frame's series can't carry over.
            PointFloat nearestPos = new PointFloat(float.NaN, float.NaN);
            this.qqgmu.chsvk = null;
            PointDouble2D nearestValue = new PointDouble2D(double.NaN, double.NaN);

            // Series whose point ties the best distance with the same or nearly the same value;
            // they get result-table rows too. The list is cleared whenever a new best is taken.
            List<IDataCursor<PointDouble2D>> othersSeries = new List<IDataCursor<PointDouble2D>>(10);

            foreach (var series in cursorSeries)
            {
                var serieBaseXy = (SeriesBaseXY)series;
                AxisX axisX = serieBaseXy.qqffl;

                eexgc segment = null;
                // When mhwpp is true and mhwpn succeeds for the mouse X, that segment is used, and
                // a null segment skips the series unless it is continuous over scale breaks. In
                // every other case the axis's qqgts segment is used.
                if (axisX.mhwpp() && axisX.mhwpn((int)mousePos.X, 0, out segment))
                {
                    if (segment == null && !serieBaseXy.m_bContinuousOverScaleBreak)
                        continue;
                }
                else
                    segment = axisX.qqgts;

                // Continuous series are searched regardless of segment; others need the mouse
                // inside the segment's acfol rectangle. A null segment only reaches here for
                // continuous series, where the first operand short-circuits.
                if (serieBaseXy.m_bContinuousOverScaleBreak || segment.acfol.Contains(mousePos))
                {
                    float distance;
                    var sXY = series as IDataCursor<PointDouble2D>;
                    PointFloat pos;
                    // GetNearestDataPoint also returns the point's screen position; a NaN Y in the
                    // returned value means the series gave no point.
                    var nv = sXY.GetNearestDataPoint(mousePos, this, out pos, out distance);

                    if (!double.IsNaN(nv.Y))
                    {
                        var stockSerie = series as StockSeries;

                        if (stockSerie != null)
                        {
                            distance = Math.Abs(pos.X - mousePos.X);

                            // For stock series, horizontal distance only decides whether the mouse
                            // is over the item. It must be within half the wider of item and stick
                            // width, using integer division: widths 7 and 1 give (7 + 1) / 2 = 4
                            // px.
                            int width = Math.Max(stockSerie.m_iItemWidth, stockSerie.m_iStickWidth);

                            if (!(distance <= (width + 1) / 2))
                                continue;

                            // The ranking value for stock series is then the squared vertical
                            // distance.
                            distance = (pos.Y - mousePos.Y) * (pos.Y - mousePos.Y);
                        }
                        else
                            distance = MathRoutines.sdaya(pos, mousePos);

                        // A smaller distance skips the tie handling and replaces the best; an
                        // equal one is checked first.
                        if (distance <= senstivity)
                        {
                            if (distance == senstivity)
                            {
                                // Exactly the same value on another series: the best stays and
                                // this series is added as a tie.
                                if (nv.X == nearestValue.X && nv.Y == nearestValue.Y)
                                {
                                    othersSeries.Add(series as IDataCursor<PointDouble2D>);
                                    continue;
                                }

                                // Near-equal test: both absolute differences must be below 1e-6,
                                // that is log10 below -6. Diffs of 1e-7 and 0 give -7 and
                                // -Infinity, so that is a tie; a diff of 0.01 gives -2, and the
                                // later series becomes the best.
                                double diffX = nv.X - nearestValue.X;
                                double diffY = nv.Y - nearestValue.Y;

                                if (diffX < 0.0)
                                    diffX = -1 * diffX;

                                if (diffY < 0.0)
                                    diffY = -1 * diffY;

                                diffX = Math.Log10(diffX);
                                diffY = Math.Log10(diffY);

                                if (diffX < -6.0 && diffY < -6.0)
                                {
                                    othersSeries.Add(series as IDataCursor<PointDouble2D>);
                                    continue;
                                }
                            }

                            // A new best point, so earlier ties no longer apply. With equal
                            // distance but a clearly different value, the later series wins.
                            othersSeries.Clear();

                            nearestPos = pos;
                            senstivity = distance;
                            nearestValue = nv;
                            qqgmu.chsvk = series as SeriesBaseXY;
                        }
                    }
                }
            }

            SeriesBaseXY serieEXY = this.qqgmu.chsvk as SeriesBaseXY;

            // Called even when nothing was found; with a null series it only zeroes the view's
            // label sizes.
            UpdateAxisLabels(pCRenderingEngine, nearestPos, nearestValue, serieEXY);

            // Rows come from the best series first, then from each tied series in the order found.
            if (serieEXY != null)
            {
                AddResultTableRows(serieEXY);
            }

            foreach (var item in othersSeries)
                AddResultTableRows(item as SeriesBaseXY);

            // Marker draw data is built only for a found point. fyfbh runs whatever the show flags
            // are, and vqkyl and vqkym are gated by theirs.
            if (!float.IsNaN(nearestPos.X))
            {
                if (this.m_bShowHaircross)
                    this.vqkyl(pCRenderingEngine, nearestPos);

                if (this.m_bShowTrackingPoint)
                    this.vqkym(pCRenderingEngine, nearestPos);

                this.fyfbh(pCRenderingEngine, nearestPos);
            }

            return nearestPos;
        }

        /// <summary>
        /// Adds one series' rows to the result table through fyfau, using the series' uxrwu tag.
        /// Series that are neither stock nor intensity get the X text, the Y text and, if set, the
        /// tag text. Intensity series get the columns chosen in m_IntensitySeriesCursorData, and
        /// stock series get the fields of the point at qqgdo. Nothing is added when the table is
        /// hidden or the series is null.
        /// </summary>
        private void AddResultTableRows(SeriesBaseXY serieEXY)
        {
            if (serieEXY == null || !this.m_bShowResultTable)
                return;

            List<string> resultText = new List<string>();

            var tag = serieEXY.uxrwu();

            var stockSerie = serieEXY as StockSeries;
            var dataDensity = serieEXY as IntensitySeriesBase;

            if (stockSerie == null && dataDensity == null)
            {
                // resultText is reused and cleared between calls so each fyfau call receives only
                // its own value.
                resultText.Add(this.qqgmu.chsvl);
                this.fyfau(serieEXY, tag, eexkz.snhnm(22947), resultText);
                resultText.Clear();

                resultText.Add(this.qqgmu.chsvm);
                this.fyfau(serieEXY, tag, eexkz.snhnm(22949), resultText);
                resultText.Clear();

                // The tag row appears only when UpdateAxisLabels set tag text (m_bShowTag and a
                // non-null Tag). The row is labelled with m_strTag.
                if (this.qqgmu.chsvn != "")
                {
                    resultText.Add(this.qqgmu.chsvn);
                    this.fyfau(serieEXY, tag, this.m_strTag, resultText);
                    resultText.Clear();
                }
            }

            //DataDensity
            if (dataDensity != null)
            {
                IntensitySeriesCursorData cursorData = dataDensity.m_IntensitySeriesCursorData;

                // No Clear before the X row: the list is empty here because intensity series skip
                // the generic block above.
                if (cursorData.HasFlag(IntensitySeriesCursorData.X))
                {
                    resultText.Add(this.qqgmu.chsvl);
                    this.fyfau(serieEXY, tag, eexkz.snhnm(22947), resultText);
                }

                if (cursorData.HasFlag(IntensitySeriesCursorData.Y))
                {
                    resultText.Clear();

                    resultText.Add(this.qqgmu.chsvm);
                    this.fyfau(serieEXY, tag, eexkz.snhnm(22949), resultText);
                }

                if (cursorData.HasFlag(IntensitySeriesCursorData.Value))
                {
                    resultText.Clear();

                    resultText.Add(dataDensity.qqfyx.ToString());
                    this.fyfau(serieEXY, tag, eexkz.snhnm(22951), resultText);
                }

                // Only paletted and surface-point fills add a color row, written with
                // ToIntegerString; None and Toned add nothing. Every path in this block returns,
                // so the stock block below is not reached from it.
                if (cursorData.HasFlag(IntensitySeriesCursorData.Color))
                {
                    switch (dataDensity.m_fillStyle)
                    {
                        case IntensityFillStyle.None:
                        case IntensityFillStyle.Toned:
                            return;
                        case IntensityFillStyle.Paletted:
                        case IntensityFillStyle.FromSurfacePoints:
                            resultText.Clear();
                            resultText.Add(dataDensity.uxrwv().ToIntegerString());
                            this.fyfau(serieEXY, tag, eexkz.snhnm(23005), resultText);
                            return;


                    }
                    return;
                }
            }

            if (stockSerie != null)
            {
                // No rows are added while qqgdo is negative; otherwise it indexes m_aDataPoints.
                if (0 <= stockSerie.qqgdo)
                {
                    var item = stockSerie.m_aDataPoints[stockSerie.qqgdo];

                    // One numeric format serves open, low, high and close, while volume and
                    // transaction use plain ToString. Rows come in the order date, open, low,
                    // high, close, volume, transaction.
                    var format = eexkz.snhnm(22995);

                    resultText.Clear();

                    // The date uses the X axis's time label format m_strLabelsTimeFormat.
                    resultText.Add(item.Date.ToString(stockSerie.qqffl.m_strLabelsTimeFormat));
                    this.fyfau(serieEXY, tag, eexkz.snhnm(22998), resultText);

                    resultText.Clear();
                    resultText.Add(item.Open.ToString(format));
                    this.fyfau(serieEXY, tag, eexkz.snhnm(22987), resultText);

                    resultText.Clear();
                    resultText.Add(item.Low.ToString(format));
                    this.fyfau(serieEXY, tag, eexkz.snhnm(22976), resultText);

                    resultText.Clear();
                    resultText.Add(item.High.ToString(format));
                    this.fyfau(serieEXY, tag, eexkz.snhnm(22980), resultText);

                    resultText.Clear();
                    resultText.Add(item.Close.ToString(format));
                    this.fyfau(serieEXY, tag, eexkz.snhnm(23033), resultText);

                    resultText.Clear();
                    resultText.Add(item.Volume.ToString());
                    this.fyfau(serieEXY, tag, eexkz.snhnm(23039), resultText);

                    resultText.Clear();
                    resultText.Add(item.Transaction.ToString());
                    fyfau(serieEXY, tag, eexkz.snhnm(23030), resultText);
                }
            }
        }

        /// <summary>
        /// Passed by ref from UpdateAxisLabels to FormatCursorValue. Values holds the axis values
        /// of two adjacent pixels from the latest CoordsToValues call, and Values[0] is the
        /// reference value when a format is derived.
        /// </summary>
        private struct FormatContext
        {
            public DataCursorXY Owner;

            public double[] Values;
        }

        /// <summary>
        /// Formats the nearest point's X and Y into chsvl and chsvm, sets the tag text, and builds
        /// the border and fill draw data of an arrow-shaped label on each axis. Here mousePos is
        /// the nearest point's screen position and nearestPos its data value. Each axis's step is
        /// the value span of one pixel there, so labels show just enough digits.
        /// </summary>
        private void UpdateAxisLabels(IRenderingEngine re, PointFloat mousePos, PointDouble2D nearestPos, ChartNode cursorSeries)
        {
            // Mouse position info
            FormatContext context;
            context.Owner = this;

            var serieBaseXy = cursorSeries as SeriesBaseXY;
            // With no series the view's qqfmd and qqfmc are zeroed and nothing else changes.
            if (serieBaseXy == null)
            {
                this.m_viewXY.qqfmd = 0;
                this.m_viewXY.qqfmc = 0;
                return;
            }

            AxisX axisX = serieBaseXy.qqffl;
            AxisY axisY = serieBaseXy.qqffm;

            context.Values = null;

            // Tag text is cleared on every call and set again below only when tags are shown.
            this.qqgmu.chsvn = "";

            // The X step is half the value span of one pixel. If pixels 100 and 101 map to 2.0 and
            // 2.5 the step is 0.25; a reversed axis gives a negative difference, which is made
            // positive.
            var xvs = new int[] { (int)mousePos.X, (int)mousePos.X + 1 };
            axisX.CoordsToValues(xvs, out context.Values, false);
            double tickXStep = (context.Values[1] - context.Values[0]) / 2;
            if (tickXStep < 0)
                tickXStep = -tickXStep;

            this.qqgmu.chsvl = this.FormatCursorValue(axisX, nearestPos.X, tickXStep, ref this.m_lastFormat, ref context);
            // The chosen X format is written back to the X axis's qqgri; the Y call passes
            // axisY.qqgri by ref, so it updates directly.
            axisX.qqgri = this.m_lastFormat;


            // Horizontal center of the view's qqfll rectangle; it decides whether the Y axis lies
            // left or right of that center.
            int pYaxisY = (int)(this.m_viewXY.qqfll.X + this.m_viewXY.qqfll.Width / 2);

            var yvs = new[] { mousePos.Y, mousePos.Y + 1 };
            axisY.CoordsToValues(yvs, out context.Values, false);
            // Unlike X, the Y step is the full one-pixel span.
            tickXStep = context.Values[1] - context.Values[0];
            if (tickXStep < 0)
                tickXStep = -tickXStep;

            this.qqgmu.chsvm = this.FormatCursorValue(axisY, nearestPos.Y, tickXStep, ref axisY.qqgri, ref context);

            if (this.m_bShowTag && nearestPos.Tag != null)
                this.qqgmu.chsvn = nearestPos.Tag.ToString();

            // With labels off, qqfmf and qqfme are zeroed and no geometry is built. The texts
            // above are still set for the result table.
            if (!m_bShowLabels)
            {
                this.m_viewXY.qqfmf = 0;
                this.m_viewXY.qqfme = 0;
                return;
            }

            // The X text is drawn rotated by -90 degrees in vqkyk, so its measured width runs
            // vertically. Its center therefore sits half a width plus one height from the axis
            // edge.
            this.qqgmu.chsvs = re.MeasureString(this.qqgmu.chsvl, this.qqgmp);
            this.qqgmu.chsvs.X = mousePos.X;

            int mousePosY = (int)(this.m_viewXY.qqfll.Y + this.m_viewXY.qqfll.Height / 2);
            RectangleRD axisXRect = axisX.qqgsj;
            // Screen Y grows downward, so true means the view's vertical center is above the X
            // axis rectangle. The label then grows downward from the rectangle's top; otherwise it
            // grows upward from its bottom.
            bool centerAboveAxis = mousePosY < axisXRect.Y;

            this.qqgmu.chsvs.Y = (centerAboveAxis ? (axisXRect.Y + this.qqgmu.chsvs.Width / 2 + this.qqgmu.chsvs.Height) : (axisXRect.Bottom - this.qqgmu.chsvs.Width / 2 - this.qqgmu.chsvs.Height));

            float borderWidth = (float)m_labelBorderStyle.m_dWidth;

            // The arrow tip touches the axis edge at the point's X.
            PointFloat xJunction = new PointFloat(mousePos.X, centerAboveAxis ? axisXRect.Y : axisXRect.Bottom);

            // X axis tag
            if (axisX.m_bVisible)
            {
                // Size reserved for the X label: two border widths, the text width, 1.5 text
                // heights and 4 px. Width 40, height 12 and border 1 give 2 + 40 + 18 + 4 = 64.
                this.m_viewXY.qqfmc = (int)(borderWidth * 2 + this.qqgmu.chsvs.Width + this.qqgmu.chsvs.Height * 1.5f + 4);
                // Integer math: with qqgpc at 100 the threshold is 75. A qqgpa of 70 resets qqgpc
                // to 70 and copies qqfmc to qqfme; a qqgpa of 80 leaves qqgpc at 100.
                if (this.qqgpa < this.qqgpc * 3 / 4)
                {
                    this.qqgpc = this.qqgpa;
                    this.m_viewXY.qqfme = this.m_viewXY.qqfmc;
                }

                if (this.qqgpc < this.qqgpa)
                    this.qqgpc = this.qqgpa;

                // chsvv holds twelve vertices of the label border for a triangle strip, in
                // inner/outer pairs one border width apart. The pairs run tip (0,1), first
                // shoulder (2,3) half a text height plus 4 px aside, far corner (4,5) a text width
                // plus height away, the other far corner (6,7), the other shoulder (8,9) and back
                // to the tip (10,11).
                if (centerAboveAxis)
                {
                    this.qqgmu.chsvv[0].X = xJunction.X;
                    this.qqgmu.chsvv[0].Y = xJunction.Y + borderWidth;

                    this.qqgmu.chsvv[1] = xJunction;

                    this.qqgmu.chsvv[2].X = xJunction.X + this.qqgmu.chsvs.Height / 2 + 4;
                    this.qqgmu.chsvv[2].Y = xJunction.Y + this.qqgmu.chsvs.Height / 2 + 4 + borderWidth;

                    this.qqgmu.chsvv[3].X = this.qqgmu.chsvv[2].X + borderWidth;
                    this.qqgmu.chsvv[3].Y = this.qqgmu.chsvv[2].Y;

                    this.qqgmu.chsvv[4].X = this.qqgmu.chsvv[2].X;
                    this.qqgmu.chsvv[4].Y = this.qqgmu.chsvv[2].Y + this.qqgmu.chsvs.Width + this.qqgmu.chsvs.Height;

                    this.qqgmu.chsvv[5].X = this.qqgmu.chsvv[3].X;
                    this.qqgmu.chsvv[5].Y = this.qqgmu.chsvv[4].Y + borderWidth;

                    this.qqgmu.chsvv[6].X = this.qqgmu.chsvv[0].X - this.qqgmu.chsvs.Height / 2 - 4;
                    this.qqgmu.chsvv[6].Y = this.qqgmu.chsvv[4].Y;

                    this.qqgmu.chsvv[7].X = this.qqgmu.chsvv[6].X - borderWidth;
                }
                else
                {
                    // Mirror of the branch above, with the label growing upward and the offsets'
                    // signs flipped.
                    this.qqgmu.chsvv[0].X = xJunction.X;
                    this.qqgmu.chsvv[0].Y = xJunction.Y - borderWidth;

                    this.qqgmu.chsvv[1] = xJunction;

                    this.qqgmu.chsvv[2].X = xJunction.X - this.qqgmu.chsvs.Height / 2 - 4;
                    this.qqgmu.chsvv[2].Y = xJunction.Y - this.qqgmu.chsvs.Height / 2 - 4 - borderWidth;

                    this.qqgmu.chsvv[3].X = this.qqgmu.chsvv[2].X - borderWidth;
                    this.qqgmu.chsvv[3].Y = this.qqgmu.chsvv[2].Y;

                    this.qqgmu.chsvv[4].X = this.qqgmu.chsvv[2].X;
                    this.qqgmu.chsvv[4].Y = this.qqgmu.chsvv[2].Y - this.qqgmu.chsvs.Width - this.qqgmu.chsvs.Height;

                    this.qqgmu.chsvv[5].X = this.qqgmu.chsvv[3].X;
                    this.qqgmu.chsvv[5].Y = this.qqgmu.chsvv[4].Y - borderWidth;

                    this.qqgmu.chsvv[6].X = this.qqgmu.chsvv[0].X + this.qqgmu.chsvs.Height / 2 + 4;
                    this.qqgmu.chsvv[6].Y = this.qqgmu.chsvv[4].Y;

                    this.qqgmu.chsvv[7].X = this.qqgmu.chsvv[6].X + borderWidth;
                }

                // The remaining entries derive only from the side-specific points, so one copy
                // serves both orientations.
                this.qqgmu.chsvv[7].Y = this.qqgmu.chsvv[5].Y;

                this.qqgmu.chsvv[8].X = this.qqgmu.chsvv[6].X;
                this.qqgmu.chsvv[8].Y = this.qqgmu.chsvv[2].Y;

                this.qqgmu.chsvv[9].X = this.qqgmu.chsvv[7].X;
                this.qqgmu.chsvv[9].Y = this.qqgmu.chsvv[8].Y;

                this.qqgmu.chsvv[10].X = this.qqgmu.chsvv[0].X;
                this.qqgmu.chsvv[10].Y = this.qqgmu.chsvv[0].Y;

                this.qqgmu.chsvv[11].X = this.qqgmu.chsvv[1].X;
                this.qqgmu.chsvv[11].Y = this.qqgmu.chsvv[1].Y;

                re.MakeTriangleStripDrawData(ref this.qqgmu.chsvq, this.qqgmu.chsvv, m_labelBorderStyle.qqfdz.Color);
                // The fill reuses the inner border points: nine vertices that cover triangles
                // (0,2,4), (0,4,6) and (0,6,8) of the inner outline. The repeated points between
                // them only add duplicate or zero-area triangles.
                this.qqgmu.chsvx[0] = this.qqgmu.chsvv[0];
                this.qqgmu.chsvx[1] = this.qqgmu.chsvv[2];
                this.qqgmu.chsvx[2] = this.qqgmu.chsvv[4];
                this.qqgmu.chsvx[3] = this.qqgmu.chsvv[0];
                this.qqgmu.chsvx[4] = this.qqgmu.chsvv[4];
                this.qqgmu.chsvx[5] = this.qqgmu.chsvv[6];
                this.qqgmu.chsvx[6] = this.qqgmu.chsvv[0];
                this.qqgmu.chsvx[7] = this.qqgmu.chsvv[6];
                this.qqgmu.chsvx[8] = this.qqgmu.chsvv[8];
            }
            else
            {
                this.m_viewXY.qqfmc = 0;
            }

            // The same fill color serves both labels.
            ColorRD fillColor = this.vqkyi(serieBaseXy);

            re.MakeTriangleStripDrawData(ref this.qqgmu.chsvo, this.qqgmu.chsvx, fillColor.Color);

            // Y axis tag
            this.qqgmu.chsvt = re.MeasureString(this.qqgmu.chsvm, this.qqgmp);
            // The Y text is horizontal at the point's Y. For a left axis it starts a text width
            // plus height left of the axis rectangle's right edge; otherwise it starts one text
            // height right of its left edge.
            this.qqgmu.chsvt.Y = mousePos.Y;

            RectangleRD axisYRect = axisY.qqgsj;
            bool axisOnLeft = axisYRect.X < pYaxisY;
            this.qqgmu.chsvt.X = (axisOnLeft ? (axisYRect.Right - this.qqgmu.chsvt.Width - this.qqgmu.chsvt.Height) : axisYRect.X + this.qqgmu.chsvt.Height);

            this.qqgmu.chsvu = vqkyj(serieBaseXy);


            PointFloat yJunction = new PointFloat(axisOnLeft ? axisYRect.Right : axisYRect.X, mousePos.Y);

            if (axisY.m_bVisible)
            {
                // Reserved Y label size, built from the same terms as the X one.
                m_viewXY.qqfmd = (int)(borderWidth * 2 + this.qqgmu.chsvt.Height * 1.5f + this.qqgmu.chsvt.Width + 4);
                if (qqgpb < qqgpd * 3 / 4)
                {
                    qqgpd = qqgpb;
                    m_viewXY.qqfmf = m_viewXY.qqfmd;
                }
                if (qqgpd < qqgpb)
                    qqgpd = qqgpb;

                // Same twelve-vertex border as chsvv, but the arrow points sideways. It opens to
                // the left when the axis lies left of the view's center and to the right
                // otherwise.
                if (axisOnLeft)
                {
                    this.qqgmu.chsvw[0].X = yJunction.X - borderWidth;
                    this.qqgmu.chsvw[0].Y = yJunction.Y;
                    this.qqgmu.chsvw[1] = yJunction;
                    this.qqgmu.chsvw[2].X = yJunction.X - this.qqgmu.chsvt.Height / 2 - 4 - borderWidth;
                    this.qqgmu.chsvw[2].Y = yJunction.Y + this.qqgmu.chsvt.Height / 2 + 4;
                    this.qqgmu.chsvw[3].X = this.qqgmu.chsvw[2].X;
                    this.qqgmu.chsvw[3].Y = this.qqgmu.chsvw[2].Y + borderWidth;
                    this.qqgmu.chsvw[4].X = this.qqgmu.chsvw[2].X - this.qqgmu.chsvt.Width - this.qqgmu.chsvt.Height / 2;
                    this.qqgmu.chsvw[4].Y = this.qqgmu.chsvw[2].Y;
                    this.qqgmu.chsvw[5].X = this.qqgmu.chsvw[4].X - borderWidth;
                    this.qqgmu.chsvw[5].Y = this.qqgmu.chsvw[3].Y;
                    this.qqgmu.chsvw[6].X = this.qqgmu.chsvw[4].X;
                    this.qqgmu.chsvw[6].Y = this.qqgmu.chsvw[0].Y - this.qqgmu.chsvt.Height / 2 - 4;
                    this.qqgmu.chsvw[7].X = this.qqgmu.chsvw[5].X;
                    this.qqgmu.chsvw[7].Y = this.qqgmu.chsvw[6].Y - borderWidth;
                }
                else
                {
                    this.qqgmu.chsvw[0].X = yJunction.X + borderWidth;
                    this.qqgmu.chsvw[0].Y = yJunction.Y;
                    this.qqgmu.chsvw[1] = yJunction;
                    this.qqgmu.chsvw[2].X = yJunction.X + this.qqgmu.chsvt.Height / 2 + 4;
                    this.qqgmu.chsvw[2].Y = yJunction.Y - this.qqgmu.chsvt.Height / 2 - 4;
                    this.qqgmu.chsvw[3].X = this.qqgmu.chsvw[2].X;
                    this.qqgmu.chsvw[3].Y = this.qqgmu.chsvw[2].Y - borderWidth;
                    this.qqgmu.chsvw[4].X = this.qqgmu.chsvw[2].X + this.qqgmu.chsvt.Width + this.qqgmu.chsvt.Height / 2;
                    this.qqgmu.chsvw[4].Y = this.qqgmu.chsvw[2].Y;
                    this.qqgmu.chsvw[5].X = this.qqgmu.chsvw[4].X + borderWidth;
                    this.qqgmu.chsvw[5].Y = this.qqgmu.chsvw[3].Y;
                    this.qqgmu.chsvw[6].X = this.qqgmu.chsvw[4].X;
                    this.qqgmu.chsvw[6].Y = this.qqgmu.chsvw[0].Y + this.qqgmu.chsvt.Height / 2 + 4;
                    this.qqgmu.chsvw[7].X = this.qqgmu.chsvw[5].X;
                    this.qqgmu.chsvw[7].Y = this.qqgmu.chsvw[6].Y + borderWidth;
                }
                // Shared tail for both orientations, closing the strip back at the tip pair.
                this.qqgmu.chsvw[8].X = this.qqgmu.chsvw[2].X;
                this.qqgmu.chsvw[8].Y = this.qqgmu.chsvw[6].Y;
                this.qqgmu.chsvw[9].X = this.qqgmu.chsvw[8].X;
                this.qqgmu.chsvw[9].Y = this.qqgmu.chsvw[7].Y;
                this.qqgmu.chsvw[10] = this.qqgmu.chsvw[0];
                this.qqgmu.chsvw[11] = this.qqgmu.chsvw[1];
                re.MakeTriangleStripDrawData(ref this.qqgmu.chsvr, this.qqgmu.chsvw, m_labelBorderStyle.qqfdz.Color);

                // Fill triangles use the same index pattern as chsvx.
                this.qqgmu.chsvy[0] = this.qqgmu.chsvw[0];
                this.qqgmu.chsvy[1] = this.qqgmu.chsvw[2];
                this.qqgmu.chsvy[2] = this.qqgmu.chsvw[4];
                this.qqgmu.chsvy[3] = this.qqgmu.chsvw[0];
                this.qqgmu.chsvy[4] = this.qqgmu.chsvw[4];
                this.qqgmu.chsvy[5] = this.qqgmu.chsvw[6];
                this.qqgmu.chsvy[6] = this.qqgmu.chsvw[0];
                this.qqgmu.chsvy[7] = this.qqgmu.chsvw[6];
                this.qqgmu.chsvy[8] = this.qqgmu.chsvw[8];

                re.MakeTriangleStripDrawData(ref this.qqgmu.chsvp, this.qqgmu.chsvy, fillColor.Color);
            }
            else
            {
                this.m_viewXY.qqfmd = 0;
            }
        }
        /// <summary>
        /// Draws the haircross built by vqkyl.
        /// </summary>
        internal override void vqkyn(IRenderingEngine pCRenderingEngine)
        {
            pCRenderingEngine.DrawWithDrawData(this.qqgmq);
        }

        /// <summary>
        /// Draws the labels from UpdateAxisLabels in this order: fills, texts, then borders. Each X
        /// or Y part is drawn only if that axis of the current series is visible; with no series,
        /// both count as visible.
        /// </summary>
        internal override void vqkyk(IRenderingEngine pCRenderingEngine)
        {
            var serie = this.qqgmu.chsvk as SeriesBaseXY;

            bool xAxisVisible = true;
            bool yAxisVisible = true;

            if (serie != null)
            {
                xAxisVisible = serie.qqffl.m_bVisible;
                yAxisVisible = serie.qqffm.m_bVisible;
            }

            if (xAxisVisible)
                pCRenderingEngine.DrawWithDrawData(this.qqgmu.chsvo);

            if (yAxisVisible)
                pCRenderingEngine.DrawWithDrawData(this.qqgmu.chsvp);

            if (xAxisVisible)
                pCRenderingEngine.DrawRotatedString(this.qqgmu.chsvl, this.qqgmu.chsvs.Location, new PointFloat(0.5f, 0.5f), this.qqgmp, this.qqgmu.chsvu, -90.0, ref this.qqgmu.chsvs);

            if (yAxisVisible)
                pCRenderingEngine.DrawString(this.qqgmu.chsvm, this.qqgmu.chsvt.Location, this.qqgmp, this.qqgmu.chsvu, Alignment.Near, Alignment.Center);

            if (xAxisVisible)
                pCRenderingEngine.DrawWithDrawData(this.qqgmu.chsvq);

            if (yAxisVisible)
                pCRenderingEngine.DrawWithDrawData(this.qqgmu.chsvr);

        }

        /// <summary>
        /// Returns the display text for value. A custom tick label within ±step wins outright.
        /// Otherwise a format is derived from the step and tightened until value and value + step
        /// print differently, so neighbouring pixels get distinct labels. The format is stored
        /// through lastFormat, except on the custom-label return.
        /// </summary>
        private string FormatCursorValue(AxisBase axis, double value, double step, ref string lastFormat, ref FormatContext context)
        {
            string labelsFormat = axis.qqgri;

            var customLabelFound = false;

            if (axis.m_bCustomTicksEnabled && 0 < axis.qqgqw.Count)
            {
                // The scan starts at the index mdksa returns for the value and stops at the first
                // tick past it. The first tick within range decides, and empty LabelText on it
                // means no custom label. With value 5, step 0.5 and a tick at 5.3, that tick's
                // text is returned.
                for (int index = axis.mdksa(value, axis.qqgqw); index < axis.qqgqw.Count; index++)
                {
                    if (value - step <= axis.qqgqw[index].AxisValue && axis.qqgqw[index].AxisValue <= value + step)
                    {
                        if (string.IsNullOrEmpty(axis.qqgqw[index].LabelText))
                            break;

                        labelsFormat = axis.qqgqw[index].LabelText;
                        customLabelFound = true;
                        break;
                    }
                    if (value < axis.qqgqw[index].AxisValue)
                        break;
                }
            }

            // A custom label is returned as is, without FormatAxisValue.
            if (customLabelFound)
                return labelsFormat;

            // Zero, NaN or infinite steps give no resolution, so m_lastFormat is reused; this
            // field is read here for both axes.
            if ((step == 0.0) || double.IsNaN(step) || double.IsInfinity(step))
                labelsFormat = this.m_lastFormat;
            else
            {
                double stepValue = 0.0;
                // mdksl updates labelsFormat by ref from the step and the first pixel's value.
                axis.mdksl(step, ref labelsFormat, ref stepValue, context.Values[0]);
            }

            // An empty result falls back to mdksb.
            if (string.IsNullOrEmpty(labelsFormat))
                labelsFormat = axis.mdksb();

            // When mdksc is true the value is treated as a date. The loop refines the format while
            // value and value + step print the same in the current culture; count advances only in
            // the last branch, which allows at most four passes through it.
            if (axis.mdksc())
            {
                var count = 0;

                var dateValue = axis.AxisValueToDateTime(value);
                var dateNextValue = axis.AxisValueToDateTime(value + step);


                while (count < 4 && dateValue.ToString(labelsFormat, CultureInfo.CurrentCulture) == dateNextValue.ToString(labelsFormat, CultureInfo.CurrentCulture))
                {
                    var dtFormat = CultureInfo.CurrentCulture.DateTimeFormat;
                    // A format with the short date pattern but no short time pattern gets the
                    // short time pattern and a separator string placed in front.
                    if (labelsFormat.Contains(dtFormat.ShortDatePattern) && !labelsFormat.Contains(dtFormat.ShortTimePattern))
                    {
                        labelsFormat = dtFormat.ShortTimePattern + eexkz.snhnm(23010) + labelsFormat;
                    }
                    else if (labelsFormat.Contains(eexkz.snhnm(23010)) && !labelsFormat.Contains(eexkz.snhnm(23013)))
                    {
                        // Splits on carriage return and rebuilds from the first two pieces,
                        // changing only the first.
                        var format = labelsFormat.Split('\r');
                        var result = format[0];

                        var index2 = result.IndexOf(eexkz.snhnm(22808));
                        if (0 < index2)
                        {
                            result = result.Substring(0, index2 - 1);
                            result = result + eexkz.snhnm(22811);
                            labelsFormat = result + eexkz.snhnm(22802) + format[1];
                        }
                        else
                            labelsFormat = result + eexkz.snhnm(22804) + format[1];
                    }
                    else if (labelsFormat == dtFormat.ShortTimePattern)
                    {
                        int index2 = labelsFormat.IndexOf(eexkz.snhnm(22808));
                        if (0 < index2)
                        {
                            labelsFormat = labelsFormat.Substring(0, index2 - 1);
                            labelsFormat += eexkz.snhnm(22811);
                        }
                        else
                            labelsFormat += eexkz.snhnm(22793);
                    }
                    else
                    {
                        // Formats split by carriage return refine the first piece and rejoin it
                        // with the second. Unless the piece already ends with 'f', the
                        // fractional-seconds specifier, the culture's decimal separator is
                        // appended first.
                        string[] splitted = labelsFormat.Split('\r');
                        if (1 < splitted.Length)
                        {
                            string result = splitted[0];
                            if (result[result.Length - 1] != 'f')
                            {
                                var numProvider = CultureInfo.CurrentCulture.NumberFormat;
                                result += numProvider.NumberDecimalSeparator;
                            }

                            result += eexkz.snhnm(22797);
                            labelsFormat = result + eexkz.snhnm(22802) + splitted[1];
                        }
                        else
                        {
                            // Single-piece formats: cut just before the found marker, append the
                            // separator unless the piece ends in 'f', then add the ending string.
                            var index = labelsFormat.IndexOf(eexkz.snhnm(22808));
                            if (0 < index)
                            {
                                string result = labelsFormat.Substring(0, index - 1);

                                if (result[result.Length - 1] != 'f')
                                {
                                    var numProvider = CultureInfo.CurrentCulture.NumberFormat;
                                    result += numProvider.NumberDecimalSeparator;
                                }
                                labelsFormat = result + eexkz.snhnm(22799);
                            }
                            else if (!labelsFormat.Contains(eexkz.snhnm(23013)))
                            {
                                labelsFormat += eexkz.snhnm(22793);
                            }
                            else
                            {
                                if (labelsFormat[labelsFormat.Length - 1] != 'f')
                                {
                                    var numProvider = CultureInfo.CurrentCulture.NumberFormat;
                                    labelsFormat += numProvider.NumberDecimalSeparator;
                                }
                                labelsFormat += eexkz.snhnm(22797);
                            }
                        }
                        count++;
                    }

                }
            }
            else
            {
                // Numeric formats, unless they contain the 22788 string, are extended until value
                // and value + step print differently. The 22790 string is added once, then the
                // 22840 string on each pass; once the format passes 15 characters the loop stops.
                if (!labelsFormat.Contains(eexkz.snhnm(22788)))
                {
                    while ((value + step).ToString(labelsFormat, CultureInfo.CurrentCulture) == value.ToString(labelsFormat, CultureInfo.CurrentCulture))
                    {
                        if (!labelsFormat.Contains(eexkz.snhnm(22790)))
                            labelsFormat += eexkz.snhnm(22790);
                        labelsFormat += eexkz.snhnm(22840);

                        if (15 < labelsFormat.Length)
                            break;
                    }
                }
            }

            // Written through the ref, so the caller's field or axis property gets the final
            // format.
            lastFormat = labelsFormat;

            // The same format is passed for both format parameters.
            return axis.FormatAxisValue(value, labelsFormat, labelsFormat, true);

        }
        #endregion
        #region IDisposable Members

        /// <summary>
        /// The line style is disposed only on explicit disposal, but the reference is dropped
        /// either way before the base runs.
        /// </summary>
        protected override void Dispose(Boolean disposing)
        {
            if (disposing && m_lineStyle != null)
                m_lineStyle.Dispose();

            m_lineStyle = null;

            base.Dispose(disposing);
        }

        #endregion
        /// <summary>
        /// Gives an empty string in place of the type name that object.ToString would return.
        /// </summary>
        public override string ToString()
        {
            return "";
        }
    }
}
